/*
 * Holds one scheme's header for serialization and data binding: its name and type, date and time
 * bounds kept as ints, weekday, outlet, member type and salesman restrictions, status flags and
 * audit stamps. Properties with an explicit backing field mostly store the value and then call the
 * base OnPropertyChanged with their own name. The restriction lists, the Outlets, MemberTypeIdsStr
 * and SalesmanIdsStr strings, and all auto-properties only store the value. Validation goes
 * through IDataErrorInfo: the indexer answers for one property name, and Error asks it about every
 * property and joins the answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// A scheme definition limited by dates, times, weekdays, outlets, member types and salesmen.
    /// IDataErrorInfo exposes its validation messages to bound views.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SchemeHeader : NotifyPropertyChangedBase, IDataErrorInfo
    {
        /// <summary>
        /// Every public property here carries [DataMember] except SchemeTypeIDEnum, Error and the
        /// indexer, so DataContractSerializer writes all the stored state. The auto-properties in
        /// this block raise no change notification.
        /// </summary>
        [DataMember]
        public long SyncReceivedDate { get; set; }
        [DataMember]
        public int EditingLocation { get; set; }
        [DataMember]
        public bool EditedFrom { get; set; }

        [DataMember]
        public long ClosingDate { get; set; }

        [DataMember]
        public int InvoiceDateInt { get; set; }

        [DataMember]
        public int ModifiedBy { get; set; }

        [DataMember]
        public bool PreOrderScheme { get; set; }
        [DataMember]
        public bool PurchaseScheme { get; set; }
        [DataMember]
        public bool LogQueryWhileSync { get; set; }
        /// <summary>
        /// Record is set either directly or through UpdateRecordStatus, and neither path notifies
        /// bound views.
        /// </summary>
        [DataMember]
        public RecordStatus Record { get; set; }

        /// <summary>
        /// Private helper that assigns Record.
        /// </summary>
        private void UpdateRecordStatus(RecordStatus value)
        {
            this.Record = value;
        }

        [DataMember]
        public bool DoNotApply { get; set; }

        #region Variables

        /// <summary>
        /// The backing fields marked this way are hidden from debugger variable windows, so only
        /// their properties show there. _FromDateInt through _iToTimeInt lack the attribute and
        /// still appear.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iSchemeTypeID;
        /// <summary>
        /// Date and time bounds are stored as ints, like the other *Int and long date members, not
        /// as DateTime.
        /// </summary>
        private int _FromDateInt;
        private int _ToDateInt;
        private int _FromTimeInt;
        private int _iToTimeInt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _schemesdays;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<SchemeWeekdays> _weekdays;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<SchemeOutlets> _outletsList;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int iOutletId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _outlets;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<SchemeMemberType> _MemberTypeList;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _MemberTypeIdsStr;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<SchemeSaleman> _SalesmanList;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _SalesmanIdsStr;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iLocationId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iStatusId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iFromScreen;
        #endregion

        #region Properties
        [DataMember]
        public int ID
        {
            get { return _iID; }
            set { _iID = value; OnPropertyChanged("ID"); }
        }

        [DataMember]
        public string Name
        {
            get { return _sName; }
            set { _sName = value; OnPropertyChanged("Name"); }
        }

        /// <summary>
        /// The setter raises "SchemeTypeID" but not "SchemeTypeIDEnum", so a view bound to the enum
        /// form is not told when the type changes.
        /// </summary>
        [DataMember]
        public Int16 SchemeTypeID
        {
            get { return _iSchemeTypeID; }
            set { _iSchemeTypeID = value; OnPropertyChanged("SchemeTypeID"); }
        }

        /// <summary>
        /// A cast of the stored short with no [DataMember], so it is recomputed after
        /// deserialization and never sent. A number with no matching enum member still casts
        /// without error.
        /// </summary>
        public SchemeCalculationTypes SchemeTypeIDEnum
        {
            get { return (SchemeCalculationTypes)_iSchemeTypeID; }
        }
        /// <summary>
        /// No setter checks that FromDateInt is not after ToDateInt or that the times are ordered,
        /// and the indexer validates none of these four values.
        /// </summary>
        [DataMember]
        public int FromDateInt
        {
            get { return _FromDateInt; }
            set { _FromDateInt = value; OnPropertyChanged("FromDateInt"); }
        }

        [DataMember]
        public int ToDateInt
        {
            get { return _ToDateInt; }
            set { _ToDateInt = value; OnPropertyChanged("ToDateInt"); }
        }

        [DataMember]
        public int FromTimeInt
        {
            get { return _FromTimeInt; }
            set { _FromTimeInt = value; OnPropertyChanged("FromTimeInt"); }
        }

        [DataMember]
        public int ToTimeInt
        {
            get { return _iToTimeInt; }
            set { _iToTimeInt = value; OnPropertyChanged("ToTimeInt"); }
        }

        [DataMember]
        public string SchemesDays
        {
            get { return _schemesdays; }
            set { _schemesdays = value; OnPropertyChanged("SchemesDays"); }
        }

        [DataMember]
        public List<SchemeWeekdays> Weekdays
        {
            get { return _weekdays; }
            // Replacing the list raises no notification, and a plain List<T> raises none when
            // items are added or removed.
            set { _weekdays = value; }
        }

        /// <summary>
        /// Each restriction is kept both as a list of link objects and as a string form (Outlets,
        /// MemberTypeIdsStr, SalesmanIdsStr). The class does not keep the two forms in step.
        /// </summary>
        [DataMember]
        public List<SchemeOutlets> OutletsList
        {
            get { return _outletsList; }
            set { _outletsList = value; }
        }

        /// <summary>
        /// OutletId notifies on change, while the Outlets string and OutletsList below do not.
        /// </summary>
        [DataMember]
        public int OutletId
        {
            get { return this.iOutletId; }
            set { iOutletId = value; OnPropertyChanged("OutletId"); }
        }
        [DataMember]
        public string Outlets
        {
            get { return _outlets; }
            set { _outlets = value; }
        }

        [DataMember]
        public string OutletName { get; set; }

        [DataMember]
        public List<SchemeMemberType> MemberTypeList
        {
            get { return _MemberTypeList; }
            set { _MemberTypeList = value; }
        }

        [DataMember]
        public string MemberTypeIdsStr
        {
            get { return _MemberTypeIdsStr; }
            set { _MemberTypeIdsStr = value; }
        }

        [DataMember]
        public List<SchemeSaleman> SalesmanList
        {
            get { return _SalesmanList; }
            set { _SalesmanList = value; }
        }
        [DataMember]
        public string SalesmanIdsStr
        {
            get { return _SalesmanIdsStr; }
            set { _SalesmanIdsStr = value; }
        }

        [DataMember]
        public int CreatedBy { get; set; }


        [DataMember]
        public int LocationId
        {
            get { return _iLocationId; }
            set { _iLocationId = value; OnPropertyChanged("LocationId"); }
        }

        [DataMember]
        public Int16 StatusId
        {
            get { return _iStatusId; }
            set { _iStatusId = value; OnPropertyChanged("StatusId"); }
        }
        [DataMember]
        public long CreatedDate { get; set; }
        [DataMember]
        public long ModifiedDate { get; set; }

        /// <summary>
        /// A FromScreen of 2 turns off the scheme type check in the indexer. The check reads
        /// FromScreen only when it is asked, and this setter raises only "FromScreen". A bound
        /// view's SchemeTypeID error therefore stays as it was until SchemeTypeID itself raises a
        /// change again.
        /// </summary>
        [DataMember]
        public short FromScreen
        {
            get
            {
                return this._iFromScreen;
            }
            set
            {
                this._iFromScreen = value;
                OnPropertyChanged("FromScreen");
            }
        }

        #endregion

        /// <summary>
        /// Joins every non-empty per-property message with ", ". For example, if two checks fail,
        /// the result is "msg1, msg2". If none fail, the result is "".
        /// </summary>
        public string Error
        {
            get
            {
                StringBuilder error = new StringBuilder();
                // iterate over all of the properties
                // of this object - aka self
                foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(this))
                {
                    // TypeDescriptor.GetProperties also returns Error and every other public
                    // property. The indexer answers "" for any name except Name and SchemeTypeID,
                    // so at most two messages can appear.
                    string propertyError = this[prop.Name];
                    // The indexer always returns a non-null string, so comparing with string.Empty
                    // is enough to skip properties that passed.
                    if (propertyError != string.Empty)
                    {
                        error.Append((error.Length != 0 ? ", " : "") + propertyError);
                    }
                }

                return error.ToString();
            }
        }

        public string this[string columnName]
        {
            get
            {
                // IsNullOrWhiteSpace means a name of only spaces counts as missing. The name
                // comparison is case-sensitive, so "name" would not match and would return "".
                if (columnName == "Name" && string.IsNullOrWhiteSpace(this.Name))
                {
                    return "Please enter scheme name";
                }

                // A scheme type of 0 counts as unselected, except when FromScreen is 2, where the
                // check is skipped.
                if (columnName == "SchemeTypeID" && this.SchemeTypeID == 0 && this.FromScreen != 2)
                {
                    return "Please select scheme type";
                }

                // An empty string means no error. Error relies on this to skip the property.
                return "";
            }
        }

        private DateTime GetDate(string value)
        {
            // The fallback is read before parsing, so any failure returns the time of the call
            // rather than a fixed default.
            DateTime dDefaultDate = DateTime.Now;
            try
            {
                // A null value or a string with fewer than three slash parts throws here or on the
                // indexing below. The bare catch turns that into the DateTime.Now fallback.
                string[] parts = value.Split(new[] { '/' });

                string day = parts[1];
                string month = parts[0];
                string year = parts[2];

                // The first two parts swap places, so "a/b/c" becomes "b/a/c". Convert.ToDateTime
                // then parses that with the current culture, so the result depends on the
                // machine's date format.
                dDefaultDate = Convert.ToDateTime(day + "/" + month + "/" + year);

                return dDefaultDate;
            }
            catch
            {
                return dDefaultDate;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bInactive;
        /// <summary>
        /// Inactive notifies on change, unlike DoNotApply, which is a separate auto-property.
        /// </summary>
        [DataMember]
        public bool Inactive
        {
            get
            {
                return this._bInactive;
            }
            set
            {
                this._bInactive = value;
                this.OnPropertyChanged("Inactive");
            }
        }
    }
}
