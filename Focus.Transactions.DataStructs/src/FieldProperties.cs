/*
 * Holds one voucher field's settings (type, default, limits, formulas, rounding, account posting,
 * filters and display flags) as get/set properties over private fields. Three constructors fill it
 * from different sources, and each sets its own subset. Members a source lacks keep their
 * defaults, so which members are meaningful depends on the constructor used. The packed screen and
 * layout records carry text in fixed buffers that are decoded and stripped of zero padding. The
 * view's values are copied as they are, with no decoding.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Focus.TranSettings.DataStructs;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using ExternalModules = Focus.TranSettings.DataStructs.ExternalModules;

namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// One common set of field settings, filled from a packed screen record, a packed layout record
    /// or a VWVoucherFields view. A null source leaves DataTypeId at -1 and every other member at
    /// its default.
    /// </summary>
    [Serializable()]
    public partial class FieldProperties
    {
        private int iDataTypeId;
        /// <summary>
        /// Set by the screen and view constructors; the layout constructor leaves it at 0.
        /// </summary>
        private int iColMap;
        private string strDefaultValue;
        private int iFieldId;
        private int iNoDecimal;
        private double dMinimumValue;
        private double dMaximumValue;
        /// <summary>
        /// Filled from the screen buffer or from the view; a layout record leaves it null.
        /// </summary>
        private string strFormula;
        private string strPreload;
        private string strRestrictFormula;
        private byte iRoundOff;
        /// <summary>
        /// Only the view constructor sets the restrict message.
        /// </summary>
        private string strRestrictMessage;
        private byte iAddToNet;
        private byte iAddToStock;
        /// <summary>
        /// The regular expression, error message and variable name are set only from a view.
        /// </summary>
        private string strRegularExpression;
        private string strErrorMessage;
        private string strVariableName;
        private bool bMandatory;
        /// <summary>
        /// Only a view supplies the master type id.
        /// </summary>
        private int iMasterTypeId;
        private bool bReadOnly;
        private int iFieldOrder;
        private int iFormulaBehaviour;
        private int iAcc1;
        private int iAcc2;
        private bool bAllowAcc1;
        private bool bAllowAcc2;
        /// <summary>
        /// Only the view constructor sets the account types; other sources leave both at the enum's
        /// zero value.
        /// </summary>
        private AccountTypes iAcc1Type;
        private AccountTypes iAcc2Type;
        /// <summary>
        /// Copied as given from screen and view records, but inferred from the account ids for a
        /// layout record.
        /// </summary>
        private bool bPostToAccount;
        /// <summary>
        /// Set from layout and view records only.
        /// </summary>
        private int iMasterLink;
        /// <summary>
        /// Only a view supplies filter criteria and rules, and both arrays are shared with that
        /// view.
        /// </summary>
        private FilterCriteria[] arrFilterCriteria;
        private Rules[] arrRules;
        /// <summary>
        /// Set from screen and view records; a layout record leaves it at 0.
        /// </summary>
        private int iApportionOn;
        private string m_strFieldName;
        /// <summary>
        /// Set only from the view constructor; this class holds the reference without reading it.
        /// </summary>
        private object m_objTag;
        /// <summary>
        /// The screen constructor sets this to -1; the other constructors leave it at 0.
        /// </summary>
        private int m_iLinkedToFooter;
        private bool bValuesInBaseCurrency;
        /// <summary>
        /// Set only from a view's iBehaviour.
        /// </summary>
        private byte iFieldBehaviour;
        /// <summary>
        /// Set only from a layout record, by casting its iUnique byte.
        /// </summary>
        private UniqueField m_Unique;
        /// <summary>
        /// Set only from a view's iPosition.
        /// </summary>
        private byte m_iPos;
        /// <summary>
        /// Decimal here, while ScreenFlds holds a double; the value is converted in the screen
        /// constructor.
        /// </summary>
        private decimal m_dRoundOffTo;
        private bool m_bHideFromSummary;
        /// <summary>
        /// Set only from a view's filter condition, which is written straight into the field.
        /// </summary>
        private string m_strFilter;
        /// <summary>
        /// Account1Formula and Account2Formula read and write these fields.
        /// </summary>
        private string m_strDrAcc;
        private string m_strCrAcc;
        /// <summary>
        /// Only a view supplies this flag.
        /// </summary>
        private bool bHidden;


        public string FieldName
        {
            get
            {
                return m_strFieldName;
            }
            set
            {
                m_strFieldName = value;
            }
        }

        public int DataTypeId
        {
            get
            {
                return (iDataTypeId);
            }
            set
            {
                iDataTypeId = value;
            }
        }

        public int ColMap
        {
            get
            {
                return (iColMap);
            }
            set
            {
                iColMap = value;
            }
        }

        public string DefaultValue
        {
            get
            {
                return (strDefaultValue);
            }
            set
            {
                strDefaultValue = value;
            }
        }

        public double MinimumValue
        {
            get
            {
                return (dMinimumValue);
            }
            set
            {
                dMinimumValue = value;
            }
        }

        public double MaximumValue
        {
            get
            {
                return (dMaximumValue);
            }
            set
            {
                dMaximumValue = value;
            }
        }

        public string Formula
        {
            get
            {
                return (strFormula);
            }
            set
            {
                strFormula = value;
            }
        }

        public string Preload
        {
            get
            {
                return (strPreload);
            }
            set
            {
                strPreload = value;
            }
        }

        public string RestrictFormula
        {
            get
            {
                return (strRestrictFormula);
            }
            set
            {
                strRestrictFormula = value;
            }
        }

        public byte RoundOff
        {
            get
            {
                return (iRoundOff);
            }
            set
            {
                iRoundOff = value;
            }
        }

        public string RestrictMessage
        {
            get
            {
                return (strRestrictMessage);
            }
            set
            {
                strRestrictMessage = value;
            }
        }

        public byte AddToNet
        {
            get
            {
                return (iAddToNet);
            }
            set
            {
                iAddToNet = value;
            }
        }

        public byte AddToStock
        {
            get
            {
                return (iAddToStock);
            }
            set
            {
                iAddToStock = value;
            }
        }

        public string RegularExpression
        {
            get
            {
                return (strRegularExpression);
            }
            set
            {
                strRegularExpression = value;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return (strErrorMessage);
            }
            set
            {
                strErrorMessage = value;
            }
        }

        public string VariableName
        {
            get
            {
                return (strVariableName);
            }
            set
            {
                strVariableName = value;
            }
        }

        public bool Mandatory
        {
            get
            {
                return (bMandatory);
            }
            set
            {
                bMandatory = value;
            }
        }

        public int MasterTypeId
        {
            get
            {
                return (iMasterTypeId);
            }
            set
            {
                iMasterTypeId = value;
            }
        }

        public int FieldId
        {
            get
            {
                return (iFieldId);
            }
            set
            {
                iFieldId = value;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return (bReadOnly);
            }
            set
            {
                bReadOnly = value;
            }
        }

        public int FieldOrder
        {
            get
            {
                return (iFieldOrder);
            }
            set
            {
                iFieldOrder = value;
            }
        }

        public int FormulaBehaviour
        {
            get
            {
                return iFormulaBehaviour;
            }
            set
            {
                iFormulaBehaviour = value;
            }
        }

        /// <summary>
        /// Leaves every member at its default, so DataTypeId is 0 rather than the -1 a null source
        /// gives.
        /// </summary>
        public FieldProperties()
        {

        }

        /// <summary>
        /// Account1 holds the source's debit account id, and Account2 holds its credit account id,
        /// in every constructor.
        /// </summary>
        public int Account1
        {
            get
            {
                return (iAcc1);
            }
            set
            {
                iAcc1 = value;
            }
        }

        public AccountTypes Account1Type
        {
            get
            {
                return (iAcc1Type);
            }
            set
            {
                iAcc1Type = value;
            }
        }

        public int Account2
        {
            get
            {
                return (iAcc2);
            }
            set
            {
                iAcc2 = value;
            }
        }

        public AccountTypes Account2Type
        {
            get
            {
                return (iAcc2Type);
            }
            set
            {
                iAcc2Type = value;
            }
        }

        /// <summary>
        /// Set only from a screen record, from AllowDrAcc for Acc1 and AllowCrAcc for Acc2.
        /// </summary>
        public bool AllowAcc1
        {
            get
            {
                return (bAllowAcc1);
            }
            set
            {
                bAllowAcc1 = value;
            }

        }

        public bool AllowAcc2
        {
            get
            {
                return (bAllowAcc2);
            }
            set
            {
                bAllowAcc2 = value;
            }
        }

        public bool PostToAccount
        {
            get
            {
                return (bPostToAccount);
            }
            set
            {
                bPostToAccount = value;
            }
        }

        public FilterCriteria[] FilterCriteria
        {
            get
            {
                return (arrFilterCriteria);
            }

            set
            {
                arrFilterCriteria = value;
            }
        }

        public int MasterLink
        {
            get
            {
                return (iMasterLink);
            }
            set
            {
                iMasterLink = value;
            }
        }

        public Rules[] Rules
        {
            get
            {
                return (arrRules);
            }
            set
            {
                arrRules = value;
            }
        }

        public int ApportionOn
        {
            get
            {
                return (iApportionOn);
            }
            set
            {
                iApportionOn = value;
            }
        }

        public int NoDecimals
        {
            get
            {
                return (iNoDecimal);
            }
            set
            {
                iNoDecimal = value;
            }
        }
        public object Tag
        {
            get
            {
                return m_objTag;
            }
            set
            {
                m_objTag = value;
            }
        }
        public int LinkedToFooter
        {
            get
            {
                return m_iLinkedToFooter;
            }
            set
            {
                m_iLinkedToFooter = value;
            }
        }

        public bool ValueInBaseCurrency
        {
            get
            {
                return bValuesInBaseCurrency;
            }
            set
            {
                bValuesInBaseCurrency = value;
            }
        }

        /// <summary>
        /// An auto-property that only the view constructor sets, sharing the view's array.
        /// </summary>
        public ExternalModules[] ExternalModules { get; set; }

        public byte FieldBehaviour
        {
            get
            {
                return iFieldBehaviour;
            }
            set
            {
                iFieldBehaviour = value;
            }
        }

        public UniqueField Unique
        {
            get
            {
                return m_Unique;
            }
            set
            {
                m_Unique = value;
            }
        }

        public byte Position
        {
            get
            {
                return ( m_iPos);
            }
            set
            {
                m_iPos = value;
            }
        }

        /// <summary>
        /// The screen and view constructors both set this through the property. The screen value
        /// goes through Convert.ToDecimal, and the view value is assigned directly.
        /// </summary>
        public decimal RoundOffTo
        {
            get
            {
                return (m_dRoundOffTo);
            }
            set
            {
              m_dRoundOffTo = value;
            }
        }

        /// <summary>
        /// Screen records supply HideNet, and views supply bHideNetFromSummary. A layout record
        /// leaves this false.
        /// </summary>
        public bool HideFromSummary
        {
            get
            {
                return (m_bHideFromSummary);
            }
            set
            {
                m_bHideFromSummary = value;
            }
        }

        public string Filter
        {
            set
            {
                m_strFilter=value;
            }
            get
            {
                return(m_strFilter);
            }
        }


        /// <summary>
        /// Filled from the screen record's sDrAccVar buffer or from the view's sDrAccVariable.
        /// </summary>
        public string Account1Formula
        {
            get
            {
                return (m_strDrAcc);
            }
            set
            {
                m_strDrAcc = value;
            }
        }

        public string Account2Formula
        {
            get
            {
                return (m_strCrAcc);
            }
            set
            {
                m_strCrAcc = value;
            }
        }
        public bool Hidden
        {
            get
            {
                return (bHidden);
            }
            set
            {
                bHidden = value;
            }
        }

        /// <summary>
        /// Converts a packed screen record. Byte buffers are read as ASCII and char buffers are
        /// used as they are; zero padding is then removed from each.
        /// </summary>
        public FieldProperties(ScreenFlds objField)
        {
            if (objField == null)
            {
                // -1 marks that there was no source record; nothing else is set.
                iDataTypeId = -1;
                return;
            }

            // The preload, formula, restrict formula and account variable buffers below all get
            // the same trim-then-cut clean-up. A buffer of nothing but zero bytes ends up as an
            // empty string.
            iDataTypeId = objField.iDataTypeId;
            iColMap = objField.iColMap;
            iFieldId = objField.iFieldId;
            // Turns a numeric default into text using the current culture; for example, 2.5 may
            // become "2,5" under some cultures.
            strDefaultValue = objField.fDefaultValue.ToString();
            dMinimumValue = objField.dMinimumValue;
            dMaximumValue = objField.dMaximumValue;

            // Encoding.ASCII turns any byte above 127 into '?', so such bytes don't survive
            // decoding.
            strPreload = System.Text.Encoding.ASCII.GetString(objField.sPreload);
            // TrimEnd removes the trailing zero padding. IndexOf then cuts at an inner zero,
            // dropping any text left after an early terminator, such as "ab\0xy" becoming "ab". A
            // zero at index 0 is not cut, because of the > 0 test.
            strPreload = strPreload.TrimEnd('\0');
            int iPos = strPreload.IndexOf('\0');
            if (iPos > 0)
                strPreload = strPreload.Remove(iPos);

            // Same clean-up as the preload: for example, "x+y\0\0" ends as "x+y".
            strFormula = System.Text.Encoding.ASCII.GetString(objField.sFormula);
            strFormula = strFormula.TrimEnd('\0');
            iPos = strFormula.IndexOf('\0');
            if (iPos > 0)
                strFormula = strFormula.Remove(iPos);

            strRestrictFormula = System.Text.Encoding.ASCII.GetString(objField.sRestrictFormula);
            strRestrictFormula = strRestrictFormula.TrimEnd('\0');
            iPos = strRestrictFormula.IndexOf('\0');
            if (iPos > 0)
                strRestrictFormula = strRestrictFormula.Remove(iPos);

            // The rounding and net/stock flags are copied as raw bytes, with no range check.
            iRoundOff = objField.iRoundOff;
            iAddToNet = objField.iAddToNet;
            iAddToStock = objField.iAddToStock;

            bPostToAccount = objField.PostToAccount;
            // Debit maps to Account1 and credit to Account2. The screen record's own PostToAccount
            // flag is kept as given.
            iAcc1 = objField.iDebitAccount;
            iAcc2 = objField.iCreditAccount;
            iFormulaBehaviour = objField.iFormulaBehaviour;

            iApportionOn = objField.iApportion;
            iNoDecimal = objField.iNoDecimal;
            iFieldOrder = objField.iFieldOrder;
          
            bValuesInBaseCurrency = objField.ValueInBase;
            // Convert.ToDecimal throws OverflowException for doubles outside the decimal range,
            // and for NaN or infinity.
            RoundOffTo = Convert.ToDecimal(objField.fRoundOffTo);
            // The screen source gives no footer link, so -1 is stored.
            LinkedToFooter = -1;
            // These allow flags exist only on the screen source; the other constructors leave them
            // false.
            bAllowAcc1 = objField.AllowDrAcc;
            bAllowAcc2 = objField.AllowCrAcc;
            // sCaption comes from VoucherFlds and is cleaned the same way as the other buffers.
            FieldName = new string(objField.sCaption);
            FieldName = FieldName.TrimEnd('\0');
            iPos = FieldName.IndexOf('\0');
            if (iPos > 0)
                FieldName = FieldName.Remove(iPos);
            bMandatory = objField.Mandatory;
            bReadOnly = objField.ReadOnly;
            // The screen record's HideNet flag becomes HideFromSummary.
            HideFromSummary = objField.HideNet;

           // The debit and credit account variables are byte buffers, decoded and cleaned the same
           // way as the formulas.
           Account1Formula = System.Text.Encoding.ASCII.GetString(objField.sDrAccVar);
            Account1Formula = Account1Formula.TrimEnd('\0');
            iPos = Account1Formula.IndexOf('\0');
            if (iPos > 0)
                Account1Formula = Account1Formula.Remove(iPos);

            Account2Formula = System.Text.Encoding.ASCII.GetString(objField.sCrAccVar);
            Account2Formula = Account2Formula.TrimEnd('\0');
            iPos = Account2Formula.IndexOf('\0');
            if (iPos > 0)
                Account2Formula = Account2Formula.Remove(iPos);
        }

        /// <summary>
        /// Converts a packed layout record; ColMap, formulas, messages and rounding stay at their
        /// defaults.
        /// </summary>
        public FieldProperties(LayoutFlds objField)
        {
            if (objField == null)
            {
                iDataTypeId = -1;
                return;
            }

            iDataTypeId = objField.iDataTypeId;
            iFieldId = objField.iFieldId;
            // A layout default is text in a char buffer, unlike the screen record's numeric
            // default, so no culture formatting applies. It gets the same zero clean-up.
            strDefaultValue = new string(objField.sDefaultValue);
            strDefaultValue = strDefaultValue.TrimEnd('\0');
            int iPos = strDefaultValue.IndexOf('\0');
            if (iPos > 0)
                strDefaultValue = strDefaultValue.Remove(iPos);
            dMinimumValue = objField.dMinimumValue;
            dMaximumValue = objField.dMaximumValue;
            bMandatory = objField.Mandatory;

            iAcc1 = objField.iDebitAccount;
            iAcc2 = objField.iCreditAccount;
            // The layout record has no post flag, so posting is inferred. Either account id above
            // zero turns it on; for example, 0 and 15 gives true, and 0 and 0 gives false.
            bPostToAccount = ((iAcc1 > 0) || (iAcc2 > 0));
            iFieldOrder = objField.iFieldOrder;
            // Here the name is an ASCII byte buffer, while the screen record's caption is a char
            // buffer used without encoding.
            FieldName = System.Text.Encoding.ASCII.GetString(objField.sFieldName);
            FieldName = FieldName.TrimEnd('\0');
            iPos = FieldName.IndexOf('\0');
            if (iPos > 0)
                FieldName = FieldName.Remove(iPos);
            // Direct cast; a byte that is not a defined UniqueField is kept as a raw number, not
            // rejected.
            Unique = (UniqueField)objField.iUnique;
            // The master link and decimal count are the layout's remaining copied members.
            // Preload, formulas and messages are not set.
            iMasterLink = objField.iMasterLink;
            iNoDecimal = objField.iNoDecimal;

            bReadOnly = objField.ReadOnly;
        }

        /// <summary>
        /// Copies from a view whose members are already strings, so no padding needs trimming here.
        /// </summary>
        public FieldProperties(Focus.TranSettings.DataStructs.VWVoucherFields objField)
        {
            // The object cast makes this a reference check, bypassing any == operator the view
            // type might define.
            if ((object)objField == null)
            {
                iDataTypeId = -1;
                return;
            }

            iDataTypeId = objField.iDataTypeId;
            Tag = objField.Tag;
            iColMap = objField.iColMap;
            strDefaultValue = objField.sDefaultValue;
            iFieldId = objField.iFieldId;
            FieldName = objField.sFieldName;
            
            dMinimumValue =objField.dMinimumValue;
            dMaximumValue = objField.dMaximumValue;

            // Strings are copied unchanged, so a null in the view stays null here.
            strFormula = objField.sFormula;
            strPreload = objField.sPreload;
            // A non-empty entry validation takes priority over the restrict formula; the restrict
            // message follows the same rule with the validation message.
            strRestrictFormula = !string.IsNullOrEmpty(objField.sEntryValidation) ? objField.sEntryValidation : objField.sRestrictFormula;
           
            iRoundOff = objField.iRoundOff;

            strRestrictMessage = !string.IsNullOrEmpty(objField.sValidationMessage) ? objField.sValidationMessage : objField.sRestrictMessage;
            iAddToNet = objField.iAddToNet;
            iAddToStock = objField.iAddToStock;

            strRegularExpression = objField.sRegularExpression;
            strErrorMessage = objField.sErrorMessage;
            strVariableName = objField.sVariableName;

            bMandatory = objField.bMandatory;
            iMasterTypeId = objField.iMasterTypeId;
            bReadOnly = objField.bReadOnly;
            iFieldOrder = objField.iFieldOrder;
            iFormulaBehaviour =  objField.FormulaBehaviour;

            // Debit and credit account ids go to Account1 and Account2, as in the other
            // constructors.
            iAcc1 = objField.iDebitAccount;
            iAcc2 = objField.iCreditAccount;

            // Account type ids are cast to AccountTypes without checking the range.
            iAcc1Type = (AccountTypes)objField.iDebitAccountType;
            iAcc2Type = (AccountTypes)objField.iCreditAccountType;

            // Unlike the layout case, the post flag is taken from the view and not inferred from
            // the account ids.
            bPostToAccount = objField.bPostToAccount;

            MasterLink = objField.iMasterLink;
            // These arrays are stored by reference, so the view and this object share the same
            // array instances.
            FilterCriteria = objField.ArrFilterCriteria;
            Rules = objField.ArrRules;
            ExternalModules = objField.ArrExternalModules;

            iNoDecimal = objField.iNoDecimal;

            bValuesInBaseCurrency = objField.bValueInBaseCurrency;

            // The view's iBehaviour feeds FieldBehaviour; no other source sets it.
            iFieldBehaviour = objField.iBehaviour;

            Position = objField.iPosition;

            // Assigned without Convert.ToDecimal, unlike in the screen constructor.
            RoundOffTo = objField.fRoundOffTo;

            HideFromSummary = objField.bHideNetFromSummary;

            // Written to the field directly rather than through Filter; the stored value is the
            // same.
            m_strFilter = objField.sFilterCondition;

            Hidden = objField.bHidden;

            iApportionOn = objField.iApportion;

            // The view's account variable strings become Account1Formula and Account2Formula as
            // they are, without trimming.
            Account1Formula = objField.sDrAccVariable;

            Account2Formula = objField.sCrAccVariable;


        }
    }
}
