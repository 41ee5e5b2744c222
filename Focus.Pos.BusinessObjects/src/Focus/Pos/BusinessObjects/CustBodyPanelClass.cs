/*
 * Defines serializable data-contract types for point-of-sale settings: a set of chosen account ids
 * with lists of candidate accounts, simple bank and category records, configurable body-panel
 * field definitions, and a voucher-type-to-field flag. Bank and Category raise change
 * notifications through their inherited base class. CustBodyPanel implements
 * INotifyPropertyChanged and IDataErrorInfo itself, so a bound view can refresh and validate it.
 * Its Error property walks its own public properties and asks the string indexer for a message on
 * each, so validation rules live only in the indexer. The regular expressions used by the indexer
 * are static and shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using Focus.Common.DataStructs;
namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Holds one chosen account id per posting role, plus lists of accounts that can be offered for
    /// those roles. Although it derives from NotifyPropertyChangedBase, none of its setters raise a
    /// change notification, so a bound view is not told when a value is assigned in code.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PreferencesAccountTab : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Account ids are plain ints with no range check, so an unassigned role stays 0 after
        /// construction.
        /// </summary>
        private int _salesAccnt;
        [DataMember]
        public int SalesAccnt
        {
            get { return _salesAccnt; }
            set { _salesAccnt = value; }
        }

        private int _discAccnt;
        [DataMember]
        public int DiscAccnt
        {
            get { return _discAccnt; }
            set { _discAccnt = value; }
        }

        private int _cashAccnt;
        [DataMember]
        public int CashAccnt
        {
            get { return _cashAccnt; }
            set { _cashAccnt = value; }
        }

        private int _debitAccntForCrditSales;
        [DataMember]
        public int DebitAccntForCrditSales
        {
            get { return _debitAccntForCrditSales; }
            set { _debitAccntForCrditSales = value; }
        }

        private int _debitAccnt;
        [DataMember]
        public int DebitAccnt
        {
            get { return _debitAccnt; }
            set { _debitAccnt = value; }
        }

        private int _couponAccnt;
        [DataMember]
        public int CouponAccnt
        {
            get { return _couponAccnt; }
            set { _couponAccnt = value; }
        }

        /// <summary>
        /// Auto-property with the same contract as the other id fields; it is serialized under its
        /// own property name.
        /// </summary>
        [DataMember]
        public int ManualCreditNoteDebitAccount { get; set; }

        private int _creditCardAccnt;
        [DataMember]
        public int CreditCardAccnt
        {
            get { return _creditCardAccnt; }
            set { _creditCardAccnt = value; }
        }

        private int _suspenseAccnt;
        [DataMember]
        public int SuspenseAccnt
        {
            get { return _suspenseAccnt; }
            set { _suspenseAccnt = value; }
        }

        private int _spldisctAccnt;
        [DataMember]
        public int SplDisctAccnt
        {
            get { return _spldisctAccnt; }
            set { _spldisctAccnt = value; }
        }

        private int _roundoffAccnt;
        [DataMember]
        public int RoundOffAccnt
        {
            get { return _roundoffAccnt; }
            set { _roundoffAccnt = value; }
        }

        private int _taxAccnt;
        [DataMember]
        public int TaxAccnt
        {
            get { return _taxAccnt; }
            set { _taxAccnt = value; }
        }

        private int _salesReturnAccnt;
        [DataMember]
        public int SalesReturnAccnt
        {
            get { return _salesReturnAccnt; }
            set { _salesReturnAccnt = value; }
        }

        private int _exchngeDiffAccnt;
        [DataMember]
        public int ExchngeDiffAccnt
        {
            get { return _exchngeDiffAccnt; }
            set { _exchngeDiffAccnt = value; }
        }

        private int _eodDiffAccnt;
        [DataMember]
        public int EODDiffAccnt
        {
            get { return _eodDiffAccnt; }
            set { _eodDiffAccnt = value; }
        }


        private int _customerAccnt;
        [DataMember]
        public int CustomerAccnt
        {
            get { return _customerAccnt; }
            set { _customerAccnt = value; }
        }

        private int _preOrderAccount;
        [DataMember]
        public int PreOrderAccount
        {
            get { return _preOrderAccount; }
            set { _preOrderAccount = value; }
        }

        private int _pointsAccount;
        [DataMember]
        public int PointsAccount
        {
            get { return _pointsAccount; }
            set { _pointsAccount = value; }
        }
        


        /// <summary>
        /// The account lists have no initializer, so each is null until assigned or deserialized.
        /// Nothing in this class checks that a chosen id appears in any of these lists.
        /// </summary>
        private List<Account> _salesaccounts;
        [DataMember]
        public List<Account> SalesAccounts
        {
            get { return _salesaccounts; }
            set { _salesaccounts = value; }
        }
        private List<Account> _cashaccounts;
        [DataMember]
        public List<Account> CashAccounts
        {
            get { return _cashaccounts; }
            set { _cashaccounts = value; }
        }
        private List<Account> _bankaccounts;
        [DataMember]
        public List<Account> BankAccounts
        {
            get { return _bankaccounts; }
            set { _bankaccounts = value; }
        }
        private List<Account> _cashandbankaccounts;
        [DataMember]
        public List<Account> CashAndBankAccounts
        {
            get { return _cashandbankaccounts; }
            set { _cashandbankaccounts = value; }
        }

        private List<Account> _discountaccounts;
        [DataMember]
        public List<Account> DiscountAccounts
        {
            get { return _discountaccounts; }
            set { _discountaccounts = value; }
        }

        private List<Account> _allaccounts;
        [DataMember]
        public List<Account> AllAccounts
        {
            get { return _allaccounts; }
            set { _allaccounts = value; }
        }

        private List<Account> _salesReturnAndDiscAccounts;
        [DataMember]
        public List<Account> SalesReturnAndDiscAccounts
        {
            get { return _salesReturnAndDiscAccounts; }
            set { _salesReturnAndDiscAccounts = value; }
        }

        private List<Account> _customerAccnts;
        [DataMember]
        public List<Account> CustomerAccnts
        {
            get { return _customerAccnts; }
            set { _customerAccnts = value; }
        }

        private List<Account> _PreOrderAccounts;
        [DataMember]
        public List<Account> PreOrderAccounts
        {
            get { return _PreOrderAccounts; }
            set { _PreOrderAccounts = value; }
        }

        private List<Account> _PointsAccounts;
        [DataMember]
        public List<Account> PointsAccounts
        {
            get { return _PointsAccounts; }
            set { _PointsAccounts = value; }
        }
    }
    /// <summary>
    /// Bank record whose setters each store the value and then raise PropertyChanged with the
    /// property's own name.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Bank : NotifyPropertyChangedBase
    {
        private int _id;
        [DataMember]
        public int ID
        {
            get { return _id; }
            set
            {
                _id = value;
                // The notification comes after the field is written, so a handler that reads ID
                // during the event sees the new value.
                OnPropertyChanged("ID");
            }
        }

        private string _name;
        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        private string _code;
        [DataMember]
        public string Code
        {
            get { return _code; }
            set
            {
                _code = value;
                OnPropertyChanged("Code");
            }
        }

        private string _alias;
        [DataMember]
        public string Alias
        {
            get { return _alias; }
            set
            {
                _alias = value;
                OnPropertyChanged("Alias");
            }
        }

    }
    /// <summary>
    /// Category record. Id, Name, Price and Quantity notify on change; Code, ParentId, ProductId
    /// and ProductName only store the value.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Category : NotifyPropertyChangedBase
    {
        private int _id;
        [DataMember]
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        private string _name;
        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        private string _code;
        [DataMember]
        public string Code
        {
            get { return _code; }
            set
            {
                // Storing Code raises no notification, so a view bound to Code does not refresh
                // when it is set in code.
                _code = value;

            }
        }

        private double _price;
        [DataMember]
        public double Price
        {
            get { return _price; }
            set
            {
                _price = value;
                OnPropertyChanged("Price");
            }
        }


        private int _quantity;
        [DataMember]
        public int Quantity
        {
            get { return _quantity; }
            set
            {
                _quantity = value;
                OnPropertyChanged("Quantity");
            }
        }

        /// <summary>
        /// ParentId, ProductId and ProductName are plain storage with no notification and no
        /// validation.
        /// </summary>
        private int _parentid;
        [DataMember]
        public int ParentId
        {
            get { return _parentid; }
            set { _parentid = value; }
        }

        private int _iProductId;
        [DataMember]
        public int ProductId
        {
            get { return _iProductId; }
            set { _iProductId = value; }
        }

        private string _sProductName;
        [DataMember]
        public string ProductName
        {
            get { return _sProductName; }
            set { _sProductName = value; }
        }
    }
    /// <summary>
    /// One configurable field of a body panel. It raises its own PropertyChanged event and answers
    /// validation queries through IDataErrorInfo, both declared in this class rather than
    /// inherited.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CustBodyPanel : IDataErrorInfo, INotifyPropertyChanged
    {
        private int _iID;
        [DataMember]
        public int ID
        {
            get { return _iID; }
            set
            {
                _iID = value;
                OnPropertyChanged("ID");
            }
        }

        /// <summary>
        /// Auto-property: assigning SequenceNumber raises no PropertyChanged.
        /// </summary>
        [DataMember]
        public int SequenceNumber { get; set; }

        private int _iTemplateID;
        [DataMember]
        public int TemplateID
        {
            get { return _iTemplateID; }
            set
            {
                _iTemplateID = value;
                OnPropertyChanged("TemplateID");
            }
        }


        private int _iTypeID;
        [DataMember]
        public int TypeID
        {
            get { return _iTypeID; }
            set
            {
                _iTypeID = value;
                OnPropertyChanged("TypeID");
            }
        }
        private int _iSerialNumber;
        [DataMember]
        public int SerialNumber
        {
            get { return _iSerialNumber; }
            set
            {
                _iSerialNumber = value;
                OnPropertyChanged("SerialNumber");
            }
        }

        #region PropertyChangingData

        /// <summary>
        /// Static, so each pattern is built once per type and shared by all instances. It accepts
        /// one or more ASCII letters or spaces and nothing else, so "Cash Sales" matches but
        /// "Cash2" or "Café" does not.
        /// </summary>
        private static Regex nameEx = new Regex("^[A-Za-z ]+$");
        /// <summary>
        /// Accepts an unsigned integer with an optional fraction of one or two digits: "12" and
        /// "12.5" match, "12.345", "-3" and ".5" do not.
        /// </summary>
        private static Regex defaultvalueEx = new Regex("^[0-9]+(\\.[0-9]{1,2})?$");
        /// <summary>
        /// Combines the indexer's messages for every public property of this instance into one
        /// comma-separated string; it is an empty string when no property reports a problem.
        /// </summary>
        public string Error
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                // TypeDescriptor returns the runtime properties of this instance, so a property
                // added later is included automatically. Passing "Error" itself to the indexer
                // falls through to the empty string.
                foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this))
                {
                    string error = this[pd.Name];
                    // The indexer signals success with an empty string rather than null, which is
                    // what this comparison depends on.
                    if (error != string.Empty)
                    {
                        // A separator is added only once text already exists: messages "A" then
                        // "B" build "A, B" with no leading comma.
                        sb.Append((sb.Length != 0 ? ", " : "") + error);
                    }
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Returns a validation message for the given column name, or an empty string when that
        /// column is valid or has no rule. Each check returns at once, so at most one message comes
        /// back per call.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "Name")
                {
                    // Null and empty names are caught here before the pattern runs. A name of only
                    // spaces passes this test and also matches the pattern.
                    if (Name == null || Name == string.Empty)
                    {
                        return "Name cannot be null or empty";
                    }
                    else
                    {
                        // Example: "Cash Sales" matches and falls through to the later checks;
                        // "Cash2" fails on the digit and returns the message below.
                        Match matchName = nameEx.Match(Name);
                        if (!matchName.Success)
                        {
                            return "Name may only contain characters or spaces";
                        }
                    }
                }
                // The key "DefaultValue" is answered from the PreloadValue property.
                if (columnName == "DefaultValue")
                {
                    // The number is formatted with the invariant culture so the decimal point is
                    // always '.', as the pattern expects; under a culture using ',' the value 12.5
                    // would otherwise become "12,5" and fail. Negative values and values with more
                    // than two decimal places, such as 0.001, also fail.
                    Match matchValue = defaultvalueEx.Match(PreloadValue.ToString(CultureInfo.InvariantCulture));
                    if (!matchValue.Success)
                    {
                        return "Default Value may only contain numeric or decimal";
                    }
                }
                // A FieldTypeID of 0, the int default, counts as not chosen.
                if (columnName == "FieldTypeID")
                {
                    if (FieldTypeID == 0)
                    {
                        return "Field Type cannot be null or empty";
                    }
                }
                // The key "InputValueID" is answered from OutputCalculationId; a value of 0 counts
                // as missing.
                if (columnName == "InputValueID")
                {
                    if (OutputCalculationId == 0)
                    {
                        return "Input Value cannot be null or empty";
                    }
                }
                // The key "OutputValueID" is answered from EffectOnNetId; a value of 0 counts as
                // missing.
                if (columnName == "OutputValueID")
                {
                    if (EffectOnNetId == 0)
                    {
                        return "Output Value cannot be null or empty";
                    }
                }

                // Any other column name, or a column that passed its check, yields an empty
                // string, never null.
                return "";
            }
        }
        #endregion

        #region PropertyChange events
        /// <summary>
        /// Raised by every notifying setter in this class, with the property name as the argument.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Virtual so a derived class can add work around the notification; handlers run
        /// synchronously on the caller's thread before the setter returns.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
            // With no subscribers the event field is null, so it is checked before invoking.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, args);
            }
        }
        #endregion

        #region Member Variables
        /// <summary>
        /// Name is the only property the indexer validates under its own name; when Name changes, a
        /// binding that validates on data errors re-reads the indexer and shows the new message.
        /// </summary>
        private string _sName;
        [DataMember]
        public string Name
        {
            get { return _sName; }
            set
            {
                _sName = value;
                OnPropertyChanged("Name");
            }
        }


        /// <summary>
        /// Auto-property with no notification, unlike the notifying Name and Alias around it.
        /// </summary>
        [DataMember]
        public string Header { get; set; }
        private string _sAlias;
        [DataMember]
        public string Alias
        {
            get { return _sAlias; }
            set
            {
                _sAlias = value;
                OnPropertyChanged("Alias");
            }
        }
        /// <summary>
        /// Stored as a double; the indexer checks it under the key "DefaultValue" by its
        /// invariant-culture text.
        /// </summary>
        private double _iPreloadValue;
        [DataMember]
        public double PreloadValue
        {
            get { return _iPreloadValue; }
            set
            {
                _iPreloadValue = value;
                OnPropertyChanged("PreloadValue");
            }
        }
        /// <summary>
        /// Validated by the indexer, which treats 0 as not set.
        /// </summary>
        private int _iFieldTypeID;
        [DataMember]
        public int FieldTypeID
        {
            get { return _iFieldTypeID; }
            set
            {
                _iFieldTypeID = value;
                OnPropertyChanged("FieldTypeID");
            }
        }

        private string _sFieldType;
        [DataMember]
        public string FieldType
        {
            get { return _sFieldType; }
            set
            {
                _sFieldType = value;
                OnPropertyChanged("FieldType");
            }
        }
        /// <summary>
        /// Checked by the indexer under the key "InputValueID"; 0 is rejected there.
        /// </summary>
        private int _iOutputCalculationId;
        [DataMember]
        public int OutputCalculationId
        {
            get { return _iOutputCalculationId; }
            set
            {
                _iOutputCalculationId = value;
                OnPropertyChanged("OutputCalculationId");
            }
        }
        private string _sInputValue;
        [DataMember]
        public string InputValue
        {
            get { return _sInputValue; }
            set
            {
                _sInputValue = value;
                OnPropertyChanged("InputValue");
            }
        }
        /// <summary>
        /// Checked by the indexer under the key "OutputValueID"; 0 is rejected there.
        /// </summary>
        private int _iEffectOnNetId;
        [DataMember]
        public int EffectOnNetId
        {
            get { return _iEffectOnNetId; }
            set
            {
                _iEffectOnNetId = value;
                OnPropertyChanged("EffectOnNetId");
            }
        }
        private string _sOutputValue;
        [DataMember]
        public string OutputValue
        {
            get { return _sOutputValue; }
            set
            {
                _sOutputValue = value;
                OnPropertyChanged("OutputValue");
            }
        }
        private int _iVoucherType;
        [DataMember]
        public int VoucherType
        {
            get { return _iVoucherType; }
            set
            {
                _iVoucherType = value;
                OnPropertyChanged("VoucherType");
            }
        }
        private int _iAccountID;
        [DataMember]
        public int AccountID
        {
            get { return _iAccountID; }
            set
            {
                _iAccountID = value;
                OnPropertyChanged("AccountID");
            }
        }

        private string _sAccountName;
        [DataMember]
        public string AccountName
        {
            get { return _sAccountName; }
            set
            {
                _sAccountName = value;
                OnPropertyChanged("AccountName");
            }
        }

        /// <summary>
        /// Enum-typed value kept beside a separate FieldBehaviourText string; this class does not
        /// keep the two in step.
        /// </summary>
        private FieldBehaviour _fieldBehaviour;
        [DataMember]
        public FieldBehaviour FieldBehaviour
        {
            get { return _fieldBehaviour; }
            set
            {
                _fieldBehaviour = value;
                OnPropertyChanged("FieldBehaviour");
            }
        }

        private string _fieldBehaviourtext;
        [DataMember]
        public string FieldBehaviourText
        {
            get { return _fieldBehaviourtext; }
            set
            {
                _fieldBehaviourtext = value;
                OnPropertyChanged("FieldBehaviourText");
            }
        }

        private EffectOnNetERP _effectOnNetERP;
        [DataMember]
        public EffectOnNetERP EffectOnNetERP
        {
            get { return _effectOnNetERP; }
            set
            {
                _effectOnNetERP = value;
                OnPropertyChanged("EffectOnNetERP");
            }
        }

        private int _iColMap;
        [DataMember]
        public int ColMap
        {
            get { return _iColMap; }
            set
            {
                _iColMap = value;
                OnPropertyChanged("ColMap");
            }
        }
        private int _iParentID;
        [DataMember]
        public int ParentID
        {
            get { return _iParentID; }
            set
            {
                _iParentID = value;
                OnPropertyChanged("ParentID");
            }
        }
        private bool _bIsDiscountField;
        [DataMember]
        public bool IsDiscountField
        {
            get { return _bIsDiscountField; }
            set
            {
                _bIsDiscountField = value;
                OnPropertyChanged("IsDiscountField");
            }
        }

        private string _sFormula;
        [DataMember]
        public string Formula
        {
            get { return _sFormula; }
            set
            {
                _sFormula = value;
                OnPropertyChanged("Formula");
            }
        }

        /// <summary>
        /// IsPriceBookValue, IsBatchValue and PriceBookIndex are auto-properties and raise no
        /// PropertyChanged when set.
        /// </summary>
        [DataMember]
        public bool IsPriceBookValue { get; set; }

        [DataMember]
        public bool IsBatchValue { get; set; }

        /// <summary>
        /// Stored as a short, so values outside -32768 to 32767 cannot be held here.
        /// </summary>
        [DataMember]
        public short PriceBookIndex { get; set; }

        private string _PriceBookText;
        [DataMember]
        public string PriceBookText
        {
            get { return _PriceBookText; }
            set
            {
                _PriceBookText = value;
                OnPropertyChanged("PriceBookText");
            }
        }

        [DataMember]
        public int ColumnIndex { get; set; }

        [DataMember]
        public int PreOrderColMap { get; set; }
        [DataMember]
        public int SalesReturnColMap { get; set; }

        /// <summary>
        /// Held as a decimal while PreloadValue is a double; this class converts neither one into
        /// the other.
        /// </summary>
        [DataMember]
        public decimal FieldCalculatedValue { get; set; }

        [DataMember]
        public RoundOffType RoundoffType { get; set; }

        /// <summary>
        /// Paired with RoundoffType; this class only stores both and applies no rounding itself.
        /// </summary>
        [DataMember]
        public decimal RoundoffValue { get; set; }


        /// <summary>
        /// An int kept alongside the string DonotDisplayInOrderTypes below; this class does not
        /// derive either one from the other.
        /// </summary>
        [DataMember]
        public int DonotDisplayInOrderType { get; set; }

        private string _DonotDisplayInOrderTypes;
        [DataMember]
        public string DonotDisplayInOrderTypes
        {
            get { return _DonotDisplayInOrderTypes; }
            set
            {
                _DonotDisplayInOrderTypes = value;
                OnPropertyChanged("DonotDisplayInOrderTypes");
            }
        }

        private string _DonotApplyForItemTypes;
        [DataMember]
        public string DonotApplyForItemTypes
        {
            get { return _DonotApplyForItemTypes; }
            set
            {
                _DonotApplyForItemTypes = value;
                OnPropertyChanged("DonotApplyForItemTypes");
            }
        }

        private string _ExemptFieldsText;
        [DataMember]
        public string ExemptFieldsText
        {
            get { return _ExemptFieldsText; }
            set
            {
                _ExemptFieldsText = value;
                OnPropertyChanged("ExemptFieldsText");
            }
        }

        private string _ExcludeCalculatedValueFieldsText;
        [DataMember]
        public string ExcludeCalculatedValueFieldsText
        {
            get { return _ExcludeCalculatedValueFieldsText; }
            set
            {
                _ExcludeCalculatedValueFieldsText = value;
                OnPropertyChanged("ExcludeCalculatedValueFieldsText");
            }
        }

        /// <summary>
        /// Both id lists have no initializer, so they are null until assigned or deserialized, and
        /// they are not kept in step with ExemptFieldsText or ExcludeCalculatedValueFieldsText.
        /// </summary>
        [DataMember]
        public List<IdNamePair> ExempFieldIds { get; set; }

        [DataMember]
        public List<IdNamePair> ExcludeCalculatedValueFieldIds { get; set; }

        private string _sPreload;
        [DataMember]
        public string Preload
        {
            get { return _sPreload; }
            set
            {
                _sPreload = value;
                OnPropertyChanged("Preload");
            }
        }

        /// <summary>
        /// Stored and notified like Name, but the indexer applies no rule to it.
        /// </summary>
        private string _sNameOld;
        [DataMember]
        public string NameOld
        {
            get { return _sNameOld; }
            set
            {
                _sNameOld = value;
                OnPropertyChanged("NameOld");
            }
        }

        /// <summary>
        /// A byte, so the stored count is limited to 0 through 255.
        /// </summary>
        [DataMember]
        public byte NoOfDecimal { get; set; }
        #endregion

        /// <summary>
        /// StatusBarIndex and StatusBarDisplayIndex have no DataMember attribute, so they are not
        /// part of the data contract and come back as 0 after a round trip through
        /// DataContractSerializer.
        /// </summary>
        public int StatusBarIndex { get; set; }
        public int StatusBarDisplayIndex { get; set; }
    }

    /// <summary>
    /// Plain data-contract record linking a voucher type to a field id with a flag; it has no
    /// change notification or validation.
    /// </summary>
    [Serializable]
    [DataContract]
    public class VoucherTypeFields
    {
        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public string VoucherName { get; set; }

        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public bool FieldExist { get; set; }
    }
} 
