/*
 * Defines a packed record of layout-field settings that extends VoucherFlds and can be marshalled
 * to or from native memory as one contiguous block. Numeric settings, one Flag bit set and a run
 * of fixed-size byte and two-byte character buffers are laid out in declaration order with no
 * padding. The read-only bool properties each test one bit of Flag and take no space in the
 * marshalled layout, since only fields are laid out. Changing a field's order, type or SizeConst
 * changes the byte layout that every native counterpart expects.
 */
using System;
using System.Runtime.InteropServices;

namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// Pack = 1 removes alignment padding, so the short iFieldOrder sits directly after the ten
    /// single-byte fields, and the doubles that follow need not start on an eight-byte boundary.
    /// </summary>
    [Serializable(), StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class LayoutFlds: VoucherFlds
    {
        public int iMaxSize;
        public int iMasterLink;

        public byte iDisplayControlType;
        public byte iCalenderType;
        public byte iNoDecimal;
        public byte iBehaviour;
        public byte iScrollBar;
        public byte iColSpan;
        public byte iRowSpan;
        public byte iCharacterCasing;
        public byte iTextAlign;
        public byte iUnique;
        public short iFieldOrder;

        [MarshalAs(UnmanagedType.R8)]
        public double dMinimumValue;
        [MarshalAs(UnmanagedType.R8)]
        public double dMaximumValue;

        public int iDebitAccount;
        public int iCreditAccount;
        public int iBackColor;
        public int iIntervalValue;
        public int iFieldId;
        /// <summary>
        /// Flag holds the bits behind every bool property below. There are no setters, so a flag is
        /// changed by writing this field. Bits 0x1 through 0x10000 are read here, and the same bit
        /// means something else in ScreenFlds: 0x4 is Hidden here but PostToAccount there.
        /// </summary>
        public Int32 Flag;
        public int iPos;

        /// <summary>
        /// Byte arrays are laid out as single bytes, 60 here, while the char arrays below take two
        /// bytes per element, so the 256 chars of sDefaultValue occupy 512 bytes inline.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60, ArraySubType = UnmanagedType.I1)]
        public byte[] sFieldName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256, ArraySubType = UnmanagedType.I2)]
        public char[] sDefaultValue;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100, ArraySubType = UnmanagedType.I2)]
        public char[] sGroupName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255, ArraySubType = UnmanagedType.I2)]
        public char[] sValidationMessage;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100, ArraySubType = UnmanagedType.I2)]
        public char[] sToolTip;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100, ArraySubType = UnmanagedType.I2)]
        public char[] sBannerText;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255, ArraySubType = UnmanagedType.I2)]
        public char[] sRegularExpression;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100, ArraySubType = UnmanagedType.I2)]
        public char[] sErrorMessage;
        /// <summary>
        /// sFilterCondition is the largest buffer, at 1024 two-byte elements, or 2048 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024, ArraySubType = UnmanagedType.I2)]
        public char[] sFilterCondition;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100, ArraySubType = UnmanagedType.I1)]
        public byte[] sEntryValidation;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100, ArraySubType = UnmanagedType.I1)]
        public byte[] sExternalTableName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60, ArraySubType = UnmanagedType.I1)]
        public byte[] sExternalValueMember;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60, ArraySubType = UnmanagedType.I1)]
        public byte[] sExternalDisplayMember;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60, ArraySubType = UnmanagedType.I1)]
        public byte[] sMandatoryFields;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20, ArraySubType = UnmanagedType.I1)]
        public byte[] sVariableName;

        /// <summary>
        /// For example, with Flag = 0x12 only Default (0x2) and Mandatory (0x10) read true, and
        /// every other property reads false because its bit is clear.
        /// </summary>
        public bool Header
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

        public bool Hidden
        {
            get
            {
                return ((Flag & 0x4) > 0);
            }
        }

        public bool ReadOnly
        {
            get
            {
                return ((Flag & 0x8) > 0);
            }
        }

        public bool Mandatory
        {
            get
            {
                return ((Flag & 0x10) > 0);
            }
        }

        public bool InfoFld
        {
            get
            {
                return ((Flag & 0x20) > 0);
            }
        }

        public bool SpellCheck
        {
            get
            {
                return ((Flag & 0x40) > 0);
            }
        }

        public bool AuditTrial
        {
            get
            {
                return ((Flag & 0x80) > 0);
            }
        }

        public bool NAForReports
        {
            get
            {
                return ((Flag & 0x100) > 0);
            }
        }

        public bool Merge
        {
            get
            {
                return ((Flag & 0x200) > 0);
            }
        }

        public bool MassUpdate
        {
            get
            {
                return ((Flag & 0x400) > 0);
            }
        }

        public bool CantExport
        {
            get
            {
                return ((Flag & 0x800) > 0);
            }
        }

        public bool CantImport
        {
            get
            {
                return ((Flag & 0x1000) > 0);
            }
        }

        public bool WordWrap
        {
            get
            {
                return ((Flag & 0x2000) > 0);
            }
        }

        public bool ExternalModule
        {
            get
            {
                return ((Flag & 0x4000) > 0);
            }
        }

        public bool RuleAttached
        {
            get
            {
                return ((Flag & 0x8000) > 0);
            }
        }

        /// <summary>
        /// ClearDate reads 0x10000, the highest bit used in this class.
        /// </summary>
        public bool ClearDate
        {
            get
            {
                return ((Flag & 0x10000) > 0);
            }
        }
    }
}
