/*
 * Defines a packed record of screen-field settings that extends VoucherFlds and marshals as one
 * contiguous block in declaration order. It holds account and formatting numbers, a Flag bit set,
 * default and range values as doubles, and fixed-size formula, text and account-variable buffers.
 * The bool properties are read-only views of single Flag bits and add nothing to the marshalled
 * layout. Its field order and flag bits differ from LayoutFlds, so a value taken from one record
 * cannot be read through the other's members.
 */
using System;
using System.Runtime.InteropServices;

namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// With Pack = 1 nothing is padded: the five single-byte fields from iNoDecimal to iPosition
    /// take five bytes, so iFieldId starts right after them instead of moving to a four-byte
    /// boundary.
    /// </summary>
    [Serializable(), StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class ScreenFlds : VoucherFlds
    {
        public int iColMap;
        public int iApportion;
        public int iDebitAccount;
        public int iCreditAccount;
        public int iBackColor;
        public int iFormulaBehaviour;
        public int iColumnWidth;

        /// <summary>
        /// Flag backs every bool property below, with no checks on its value. Bits 0x1 through
        /// 0x40000 are read, so a value such as 0x60 makes both Hidden (0x20) and ReadOnly (0x40)
        /// true.
        /// </summary>
        public Int32 Flag;

        /// <summary>
        /// All four doubles are marshalled as eight-byte R8 values. fDefaultValue is a number here,
        /// whereas LayoutFlds keeps its default as a character buffer.
        /// </summary>
        [MarshalAs(UnmanagedType.R8)]
        public double fDefaultValue;
        [MarshalAs(UnmanagedType.R8)]
        public double dMinimumValue;
        [MarshalAs(UnmanagedType.R8)]
        public double dMaximumValue;
        [MarshalAs(UnmanagedType.R8)]
        public double fRoundOffTo;

        public byte iNoDecimal;
        public byte iRoundOff;
        public byte iAddToNet;
        public byte iAddToStock;

        public byte iPosition;

        public int iFieldId;

        /// <summary>
        /// The three formula-related buffers each reserve 1024 single bytes inline, 3072 bytes
        /// together.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024, ArraySubType = UnmanagedType.I1)]
        public byte[] sFormula;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024, ArraySubType = UnmanagedType.I1)]
        public byte[] sPreload;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024, ArraySubType = UnmanagedType.I1)]
        public byte[] sRestrictFormula;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20, ArraySubType = UnmanagedType.I1)]
        public byte[] sVariableName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255, ArraySubType = UnmanagedType.I1)]
        public byte[] sRegularExpression;

        /// <summary>
        /// Char buffers use two-byte elements, so sRestrictMessage takes 2048 bytes, double the
        /// byte-sized sFormula with the same SizeConst.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024, ArraySubType = UnmanagedType.I2)]
        public char[] sRestrictMessage;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100, ArraySubType = UnmanagedType.I2)]
        public char[] sToolTip;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100, ArraySubType = UnmanagedType.I2)]
        public char[] sBannerText;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100, ArraySubType = UnmanagedType.I2)]
        public char[] sErrorMessage;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100, ArraySubType = UnmanagedType.I1)]
        public byte[] sDrAccVar;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100, ArraySubType = UnmanagedType.I1)]
        public byte[] sCrAccVar;

        /// <summary>
        /// iFieldOrder is the last field here, whereas LayoutFlds places it among its byte fields,
        /// so its offset differs between the two records.
        /// </summary>
        public short iFieldOrder;

        /// <summary>
        /// Footer uses bit 0x1, the bit LayoutFlds reads as Header.
        /// </summary>
        public bool Footer
        {
            get
            {
                return ((Flag & 0x1) > 0);
            }
        }

        public bool Default
        {
            get
            {
                return ((Flag & 0x2) > 0);
            }
        }

        public bool PostToAccount
        {
            get
            {
                return ((Flag & 0x4) > 0);
            }
        }

        public bool AllowDrAcc
        {
            get
            {
                return ((Flag & 0x8) > 0);
            }
        }

        public bool AllowCrAcc
        {
            get
            {
                return ((Flag & 0x10) > 0);
            }
        }

        public bool Hidden
        {
            get
            {
                return ((Flag & 0x20) > 0);
            }
        }

        public bool ReadOnly
        {
            get
            {
                return ((Flag & 0x40) > 0);
            }
        }

        public bool Mandatory
        {
            get
            {
                return ((Flag & 0x80) > 0);
            }
        }

        public bool InfoFld
        {
            get
            {
                return ((Flag & 0x100) > 0);
            }
        }

        public bool AuditTrial
        {
            get
            {
                return ((Flag & 0x200) > 0);
            }
        }

        public bool NAForReport
        {
            get
            {
                return ((Flag & 0x400) > 0);
            }
        }

        public bool Merge
        {
            get
            {
                return ((Flag & 0x800) > 0);
            }
        }

        public bool MassUpdate
        {
            get
            {
                return ((Flag & 0x1000) > 0);
            }
        }

        public bool CantExport
        {
            get
            {
                return ((Flag & 0x2000) > 0);
            }
        }

        public bool CantImport
        {
            get
            {
                return ((Flag & 0x4000) > 0);
            }
        }

        public bool ExternalModAttached
        {
            get
            {
                return ((Flag & 0x8000) > 0);
            }
        }

        public bool RuleAttached
        {
            get
            {
                return ((Flag & 0x10000) > 0);
            }
        }

        public bool ValueInBase
        {
            get
            {
                return ((Flag & 0x20000) > 0);
            }
        }

        public bool HideNet
        {
            get
            {
                return ((Flag & 0x40000) > 0);
            }
        }

    }
}
