/*
 * Holds one outlet's account preferences as a serializable data object. It carries a key and value
 * pair, integer account ids, lists of Account objects grouped under names such as sales, cash,
 * bank, tax and points, a flag, and the outlet id. There is no logic beyond storing values:
 * callers fill the properties, read them back, and the object moves through data-contract or
 * binary serialization. Only PrefKey and PrefValue raise OnPropertyChanged from the base class, so
 * views bound to the other properties see new values only when they read them again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// DataContract makes DataContractSerializer write only members marked DataMember, which here
    /// means every public property, while Serializable lets formatters that honour it copy the
    /// private fields instead. A new property without DataMember is silently left out of
    /// data-contract output.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PreferencesOutletAccountsTab : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Hiding the backing fields from debugger windows leaves only the public properties
        /// visible while inspecting an instance; every field below follows the same pattern.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _prefkey;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string
            _prefvalue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _salesAccnt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _discAccnt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _cashAccnt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _debitAccntForCrditSales;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _debitAccnt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _couponAccnt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _creditCardAccnt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _suspenseAccnt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _spldisctAccnt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _roundoffAccnt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _taxAccnt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int
            _salesReturnAccnt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int
            _exchngeDiffAccnt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int
            _eodDiffAccnt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int
            _customerAccnt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int
            _preOrderAccount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int
            _pointsAccount;
        /// <summary>
        /// The list fields start as null because nothing in this class creates them, so readers
        /// must allow for null until a caller or deserialization supplies a list.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Account>_salesaccounts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Account>_cashaccounts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Account>_bankaccounts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Account>_cashandbankaccounts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Account>_discountaccounts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Account> _allaccounts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Account>
            _salesReturnAndDiscAccounts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Account> _customerAccnts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Account> _PreOrderAccounts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Account> _PointsAccounts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Account>
            _assestsAndLiablilitesAccounts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Account> _expensesAccounts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Account> _taxpayableAccounts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Account>
            _incomeAndExpensesAccounts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool
            _pickSalesAcntFromProdMaster;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _outletId;

        /// <summary>
        /// Setting PrefKey stores the value and then raises a notice named by the string literal.
        /// Renaming the property without changing that literal leaves listeners watching a name
        /// that no longer exists.
        /// </summary>
        [DataMember]
        public string PrefKey
        {
            get { return _prefkey; }
            set
            {
                _prefkey = value;
                OnPropertyChanged("PrefKey");
            }
        }

        /// <summary>
        /// Same pattern as PrefKey. The notice fires on every set, even when the new value equals
        /// the old one, because nothing compares them first.
        /// </summary>
        [DataMember]
        public string PrefValue
        {
            get { return _prefvalue; }
            set
            {
                _prefvalue = value;
                OnPropertyChanged("PrefValue");
            }
        }

        /// <summary>
        /// This and the following int properties store whatever they are given, with no range check
        /// and no change notice; an id that was never set reads as 0.
        /// </summary>
        [DataMember]
        public int SalesAccnt
        {
            get { return _salesAccnt; }
            set { _salesAccnt = value; }
        }

        [DataMember]
        public int DiscAccnt
        {
            get { return _discAccnt; }
            set { _discAccnt = value; }
        }

        [DataMember]
        public int CashAccnt
        {
            get { return _cashAccnt; }
            set { _cashAccnt = value; }
        }

        [DataMember]
        public int DebitAccntForCrditSales
        {
            get { return _debitAccntForCrditSales; }
            set { _debitAccntForCrditSales = value; }
        }

        /// <summary>
        /// Declared as an auto-property, unlike its neighbours, but it is serialized and read the
        /// same way through DataMember.
        /// </summary>
        [DataMember]
        public int ManualCreditNoteDebitAccount { get; set; }

        [DataMember]
        public int DebitAccnt
        {
            get { return _debitAccnt; }
            set { _debitAccnt = value; }
        }

        [DataMember]
        public int CouponAccnt
        {
            get { return _couponAccnt; }
            set { _couponAccnt = value; }
        }

        [DataMember]
        public int CreditCardAccnt
        {
            get { return _creditCardAccnt; }
            set { _creditCardAccnt = value; }
        }

        [DataMember]
        public int SuspenseAccnt
        {
            get { return _suspenseAccnt; }
            set { _suspenseAccnt = value; }
        }

        [DataMember]
        public int SplDisctAccnt
        {
            get { return _spldisctAccnt; }
            set { _spldisctAccnt = value; }
        }

        [DataMember]
        public int RoundOffAccnt
        {
            get { return _roundoffAccnt; }
            set { _roundoffAccnt = value; }
        }

        [DataMember]
        public int TaxAccnt
        {
            get { return _taxAccnt; }
            set { _taxAccnt = value; }
        }


        /// <summary>
        /// Because no DataMember sets Name or Order, each property's own name becomes its element
        /// name and data-contract output lists members alphabetically. Renaming a property
        /// therefore changes the serialized form that existing data was written with.
        /// </summary>
        [DataMember]
        public int SalesReturnAccnt
        {
            get { return _salesReturnAccnt; }
            set { _salesReturnAccnt = value; }
        }

        [DataMember]
        public int ExchngeDiffAccnt
        {
            get { return _exchngeDiffAccnt; }
            set { _exchngeDiffAccnt = value; }
        }

        [DataMember]
        public int EODDiffAccnt
        {
            get { return _eodDiffAccnt; }
            set { _eodDiffAccnt = value; }
        }

        [DataMember]
        public int CustomerAccnt
        {
            get { return _customerAccnt; }
            set { _customerAccnt = value; }
        }

        [DataMember]
        public int PreOrderAccount
        {
            get { return _preOrderAccount; }
            set { _preOrderAccount = value; }
        }

        [DataMember]
        public int PointsAccount
        {
            get { return _pointsAccount; }
            set { _pointsAccount = value; }
        }

        /// <summary>
        /// The getter hands out the stored list itself, so adding to or clearing the returned list
        /// changes this object's state. The setter keeps the reference it is given rather than a
        /// copy.
        /// </summary>
        [DataMember]
        public List<Account> SalesAccounts 
        {
            get { return _salesaccounts; }
            set { _salesaccounts = value; }
        }

        [DataMember]
        public List<Account> CashAccounts 
        {
            get { return _cashaccounts; }
            set { _cashaccounts = value; }
        }

        [DataMember]
        public List<Account> BankAccounts 
        {
            get { return _bankaccounts; }
            set { _bankaccounts = value; }
        }

        [DataMember]
        public List<Account> CashAndBankAccounts
        {
            get { return _cashandbankaccounts; }
            set { _cashandbankaccounts = value; }
        }

        [DataMember]
        public List<Account> DiscountAccounts 
        {
            get { return _discountaccounts; }
            set { _discountaccounts = value; }
        }

        /// <summary>
        /// Nothing here ties AllAccounts to the narrower lists. Any overlap between them, or any
        /// ordering, depends entirely on whoever assigns them.
        /// </summary>
        [DataMember]
        public List<Account> AllAccounts
        {
            get { return _allaccounts; }
            set { _allaccounts = value; }
        }

        [DataMember]
        public List<Account>
            SalesReturnAndDiscAccounts
        {
            get { return _salesReturnAndDiscAccounts; }
            set { _salesReturnAndDiscAccounts = value; }
        }

        [DataMember]
        public List<Account> CustomerAccnts 
        {
            get { return _customerAccnts; }
            set { _customerAccnts = value; }
        }

        [DataMember]
        public List<Account> PreOrderAccounts
        {
            get { return _PreOrderAccounts; }
            set { _PreOrderAccounts = value; }
        }

        [DataMember]
        public List<Account> PointsAccounts 
        {
            get { return _PointsAccounts; }
            set { _PointsAccounts = value; }
        }

        [DataMember]
        public List<Account>
            AssestsAndLiablilitesAccounts
        {
            get { return _assestsAndLiablilitesAccounts; }
            set { _assestsAndLiablilitesAccounts = value; }
        }
        /// <summary>
        /// Like every list property here, assigning null is accepted and simply stored.
        /// </summary>
        [DataMember]
        public List<Account>
            TaxpayableAccounts
        {
            get { return _taxpayableAccounts; }
            set { _taxpayableAccounts = value; }
        }

        [DataMember]
        public List<Account> ExpensesAccounts
        {
            get { return _expensesAccounts; }
            set { _expensesAccounts = value; }
        }

        [DataMember]
        public List<Account>
            IncomeAndExpensesAccounts
        {
            get { return _incomeAndExpensesAccounts; }
            set { _incomeAndExpensesAccounts = value; }
        }

        /// <summary>
        /// Defaults to false until set; nothing in this class reads the flag or links it to
        /// SalesAccnt or SalesAccounts.
        /// </summary>
        [DataMember]
        public bool
            PickSalesAcntFromProdMaster
        {
            get { return _pickSalesAcntFromProdMaster; }
            set { _pickSalesAcntFromProdMaster = value; }
        }

        /// <summary>
        /// OutletId is an int while OutletIdToCopy below is a string, so comparing or copying
        /// between the two needs an explicit conversion.
        /// </summary>
        [DataMember]
        public int OutletId
        {
            get { return _outletId; }
            set { _outletId = value; }
        }

        /// <summary>
        /// The remaining members are auto-properties. Like the field-backed ids above, they default
        /// to 0 and raise no change notice when set.
        /// </summary>
        [DataMember]
        public int GoodsExchangeAccnt { get; set; }

        [DataMember]
        public int SpoilageAccnt { get; set; }

        [DataMember]
        public int ItemExchangeDiffAccnt { get; set; }

        [DataMember]
        public int PreOrderCustomerAccnt { get; set; }

        [DataMember]
        public int WastageCreditAccnt { get; set; }

        /// <summary>
        /// AccountTag and SellingRateTag are plain ints, stored and serialized exactly like the
        /// account ids; this class attaches no further rule to them.
        /// </summary>
        [DataMember]
        public int AccountTag { get; set; }

        [DataMember]
        public int SellingRateTag { get; set; }

        [DataMember]
        public int EODStockAccnt { get; set; }

        [DataMember]
        public int EODWastageAccnt { get; set; }

        [DataMember]
        public int CashOpeningBalanceAccnt { get; set; }

        [DataMember]
        public int CashInDefaultAccnt { get; set; }

        [DataMember]
        public int CashOutDefaultAccnt { get; set; }

        [DataMember]
        public int CashCollectionDefaultAccnt { get; set; }

        [DataMember]
        public int EPaymentAccnt { get; set; }

        [DataMember]
        public int SodexoAccnt { get; set; }

        [DataMember]
        public int WalletAccnt { get; set; }

        /// <summary>
        /// The last int setting follows the same rules as the others: any value, including
        /// negatives, is stored unchanged.
        /// </summary>
        [DataMember]
        public int CreditSaleDefaultAccount { get; set; }

        /// <summary>
        /// A string rather than an int, so it can hold null, an empty value or text that is not a
        /// number. Any parsing into an outlet id happens outside this class.
        /// </summary>
        [DataMember]
        public string OutletIdToCopy { get; set; }


    }


}
