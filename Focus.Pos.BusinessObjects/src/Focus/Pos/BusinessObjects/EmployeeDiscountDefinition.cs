/*
 * Holds one employee discount definition for transfer through the data contract: the employee,
 * discount type and maximum discount, audit and sync fields, a start and end date kept in both
 * string and integer form, and a restriction type with its name. Only the properties with
 * hand-written setters report changes through OnPropertyChanged; the auto-properties change
 * without any notification.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class EmployeeDiscountDefinition : INotifyPropertyChanged
    {
        #region Constructor
        public EmployeeDiscountDefinition()
            : base()
        {
        }
        #endregion

        #region Private Members
        /// <summary>
        /// These backing fields are not data members themselves. The data contract reaches them
        /// through their properties, so deserialization runs the setters and raises
        /// PropertyChanged.
        /// </summary>
        private bool _Deleted;
        private string strStartDate;
        private string strEndDate;
        private int _iStartDate;
        private int _iEndDate;
        private int iRestrictionType;
        private string sRestrictionTypeName;
        #endregion

        #region Public Properties
        /// <summary>
        /// Auto-properties such as this one raise no PropertyChanged, so a bound view will not see
        /// later changes to them.
        /// </summary>
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public int EmployeeId { get; set; }
        [DataMember]
        public string EmployeeName { get; set; }
        [DataMember]
        public byte DiscountTypeId { get; set; }
        [DataMember]
        public string DiscountTypeName { get; set; }
        [DataMember]
        public decimal MaximumDiscountAllowed { get; set; }
        [DataMember]
        public bool Deleted
        {
            // The setter below notifies on every assignment, even when the new value equals the
            // old one.
            get { return _Deleted; }
            set
            {
                _Deleted = value;
                OnPropertyChanged("Deleted");
            }
        }
        [DataMember]
        public int Status { get; set; }
        [DataMember]
        public int CreatedBy { get; set; }
        [DataMember]
        public int ModifiedBy { get; set; }
        [DataMember]
        public long CreatedDate { get; set; }
        [DataMember]
        public long ModifiedDate { get; set; }
        [DataMember]
        public int LocationId { get; set; }
        [DataMember]
        public int EditingLocation { get; set; }
        [DataMember]
        public bool EditedFrom { get; set; }
        [DataMember]
        public long SyncReceivedDate { get; set; }
        [DataMember]
        public int SourceId { get; set; }
        [DataMember]
        public long ClosingDate { get; set; }
        /// <summary>
        /// The string dates and the integer StartDate and EndDate are separate fields. Nothing here
        /// keeps them in step, so a caller changing one form must also set the other.
        /// </summary>
        [DataMember]
        public string sStartDate
        {
            get { return strStartDate; }
            set 
            {
                strStartDate = value;
                OnPropertyChanged("sStartDate");
            }
        }
        [DataMember]
        public string sEndDate
        {
            get { return strEndDate; }
            set
            {
                strEndDate = value;
                OnPropertyChanged("sEndDate");
            }
        }
        [DataMember]
        public int StartDate
        {
            get { return _iStartDate; }
            set
            {
                _iStartDate = value;
                OnPropertyChanged("iStartDate");
            }
        }
        [DataMember]
        public int EndDate
        {
            get { return _iEndDate; }
            set
            {
                _iEndDate = value;
                OnPropertyChanged("iEndDate");
            }
        }
        [DataMember]
        public int RestrictionType {
            // RestrictionTypeName is stored on its own and is not derived from this value; callers
            // set both.
            get { return iRestrictionType; }
            set
            {
                iRestrictionType = value;
                OnPropertyChanged("RestrictionType");
            }
        }
        [DataMember]
        public string RestrictionTypeName {
            get { return sRestrictionTypeName; }
            set
            {
                sRestrictionTypeName = value;
                OnPropertyChanged("RestrictionTypeName");
            }
        }

        #endregion

        #region Public Events

        /// <summary>
        /// The event is not a data member, so subscribers are not carried across serialization.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Protected Methods
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);

            // The event is null when no handler is attached, for example during deserialization,
            // and invoking it then would throw NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, args);
            }
        }
        #endregion
    }
}
