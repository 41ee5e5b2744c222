/*
 * Holds a company's setup and profile data in one flat object. It covers four flags about database
 * and table existence or creation, the name and code, fiscal, accounting and security integers,
 * password and template strings, postal and phone details, registration numbers and a tax return
 * frequency. Every property passes straight through to a private field with no validation or
 * derived value, so flags start false, ints zero and strings null. Unlike the other business
 * objects here, it carries neither Serializable nor DataContract, so its DataMember marks are the
 * only serialization hints on it.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// No constructor sets defaults, so any value a caller relies on must be assigned explicitly.
    /// </summary>
    public class Company
    {
        #region Private Variables
        /// <summary>
        /// DebuggerBrowsable Never keeps these fields out of debugger variable windows, so each
        /// value appears once, under its property.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Boolean _bIsDatabaseExist;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Boolean _bIsTableExist;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Boolean _bIsCompanyTableCreated;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Boolean _bIsLanguageTableCreated;
        /// <summary>
        /// The s, i and b prefixes on the field names follow the stored type: string, int and
        /// Boolean respectively.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _scompanyname;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _scompanycode;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _ifiscalperiod;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _imonthlyAccount;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _isecuritylevel;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _ssuserpassword;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _stemplate;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _saddress1;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _saddress2;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _scity;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _szipcode;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _scountry;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _sphonenumber1;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _sphonenumber2;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _sfax;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _staxregistrationnumber;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _sexciseregistrationnumber;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _itaxreturnfrequency;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _icreateddate;
        #endregion

        #region Public Properties
        /// <summary>
        /// The four existence and creation flags are independent booleans. Setting IsTableExist to
        /// true, for instance, does not set IsDatabaseExist.
        /// </summary>
        [DataMember]
        public Boolean IsDatabaseExist
        {
            get { return _bIsDatabaseExist; }
            set { _bIsDatabaseExist = value; }
        }
        [DataMember]
        public Boolean IsTableExist
        {
            get { return _bIsTableExist; }
            set { _bIsTableExist = value; }
        }
        [DataMember]
        public Boolean IsCompanyTableCreated
        {
            get { return _bIsCompanyTableCreated; }
            set { _bIsCompanyTableCreated = value; }
        }
        [DataMember]
        public Boolean IsLanguageTableCreated
        {
            get { return _bIsLanguageTableCreated; }
            set { _bIsLanguageTableCreated = value; }
        }
        [DataMember]
        public string CompanyName
        {
            get { return _scompanyname; }
            set { _scompanyname = value; }
        }
        [DataMember]
        public string CompanyCode
        {
            get { return _scompanycode; }
            set { _scompanycode = value; }
        }
        /// <summary>
        /// FiscalPeriod, MonthlyAccount and SecurityLevel are raw ints; this class gives their
        /// values no meaning or range.
        /// </summary>
        [DataMember]
        public int FiscalPeriod
        {
            get { return _ifiscalperiod; }
            set { _ifiscalperiod = value; }
        }
        [DataMember]
        public int MonthlyAccount
        {
            get { return _imonthlyAccount; }
            set { _imonthlyAccount = value; }
        }
        [DataMember]
        public int SecurityLevel
        {
            get { return _isecuritylevel; }
            set { _isecuritylevel = value; }
        }
        /// <summary>
        /// Like every property here, this returns exactly the string that was assigned.
        /// </summary>
        [DataMember]
        public string SUserPassword
        {
            get { return _ssuserpassword; }
            set { _ssuserpassword = value; }
        }
        [DataMember]
        public string Template
        {
            get { return _stemplate; }
            set { _stemplate = value; }
        }
        [DataMember]
        public string Address1
        {
            get { return _saddress1; }
            set { _saddress1 = value; }
        }
        [DataMember]
        public string Address2
        {
            get { return _saddress2; }
            set { _saddress2 = value; }
        }
        [DataMember]
        public string City
        {
            get { return _scity; }
            set { _scity = value; }
        }
        [DataMember]
        public string ZipCode
        {
            get { return _szipcode; }
            set { _szipcode = value; }
        }
        [DataMember]
        public string Country
        {
            get { return _scountry; }
            set { _scountry = value; }
        }
        [DataMember]
        public string PhoneNumber1
        {
            get { return _sphonenumber1; }
            set { _sphonenumber1 = value; }
        }
        [DataMember]
        public string PhoneNumber2
        {
            get { return _sphonenumber2; }
            set { _sphonenumber2 = value; }
        }
        [DataMember]
        public string Fax
        {
            get { return _sfax; }
            set { _sfax = value; }
        }
        /// <summary>
        /// The registration numbers are kept as strings, so leading zeros and letters survive.
        /// </summary>
        [DataMember]
        public string TaxRegistrationNumber
        {
            get { return _staxregistrationnumber; }
            set { _staxregistrationnumber = value; }
        }
        [DataMember]
        public string ExciseRegistrationNumber
        {
            get { return _sexciseregistrationnumber; }
            set { _sexciseregistrationnumber = value; }
        }
        /// <summary>
        /// This is an int code with no range check in this class.
        /// </summary>
        [DataMember]
        public int TaxReturnFrequency
        {
            get { return _itaxreturnfrequency; }
            set { _itaxreturnfrequency = value; }
        }
        /// <summary>
        /// CreatedDate is an int, not a DateTime, so callers must apply the same encoding when they
        /// set it and when they read it.
        /// </summary>
        [DataMember]
        public int CreatedDate
        {
            get { return _icreateddate; }
            set { _icreateddate = value; }
        }
        #endregion
    }
}
