/*
 * Holds one bill row for a reprint list, serialized as a DataContract and also marked
 * Serializable. Most properties are plain get/set pairs. Only IsSelForPrint raises a change
 * notification through NotifyPropertyChangedBase, so a bound view refreshes when the print
 * selection changes but not when any other field is reassigned.
 */
using System;
using System.Runtime.Serialization;
using Focus.Entity;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Bill that need to be reprinted
    /// </summary>
    [Serializable]
    [DataContract]
    public class ReprintBill: NotifyPropertyChangedBase
    {
        #region Private Members
        /// <summary>
        /// These backing fields carry no DataMember attribute, so the DataContract serializer
        /// reaches them only through their properties, while Serializable-style serialization
        /// copies the fields themselves.
        /// </summary>
        private int _serialno;
        private bool _isSelForPrint;
        private string _billnumber, _membername, _transactionid;
        private decimal _billamount;
        private int _memberId;
        #endregion Private Members

        #region public Members


        [DataMember]
        public int SerialNo
        {
            get { return _serialno; }
            set { _serialno = value; }
        }

        [DataMember]
        public string TransactionId
        {
            get { return _transactionid; }
            set { _transactionid = value; }
        }

        [DataMember]
        public string BillNumber
        {
            get { return _billnumber; }
            set { _billnumber = value; }
        }

        /// <summary>
        /// The bill date is held twice, as an int and as a string. Nothing in this class derives
        /// one from the other, so each is set separately.
        /// </summary>
        [DataMember]
        public int BillDateInt { get; set; }

		[DataMember]
		public string ActualBillNumber { get; set; }

        [DataMember]
        public string BillDateString { get; set; }

        [DataMember]
        public string MemberName
        {
            get { return _membername; }
            set { _membername = value; }
        }

        [DataMember]
        public int MemberId
        {
            get { return _memberId; }
            set { _memberId = value; }
        }

        [DataMember]
        public decimal BillAmount
        {
            get { return _billamount; }
            set { _billamount = value; }
        }

        [DataMember]
        public decimal BillPointEarned { get; set; }

        [DataMember]
        public bool IsSelForPrint
        {
            get { return _isSelForPrint; }
            // The notification is raised on every assignment, even when the value is unchanged,
            // and only after the field is stored so listeners read the new value.
            set
            {
                _isSelForPrint = value;
                OnPropertyChanged("IsSelForPrint");

            }
        }

        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public decimal AcquiredPoints { get; set; }
        [DataMember]
        public decimal RedemedPoints { get; set; }
        [DataMember]
        public decimal OpeningPoints { get; set; }
        [DataMember]
        public decimal Balance { get; set; }
        [DataMember]
        public decimal ExpiredPoints { get; set; }
        [DataMember]
        public string TableName { get; set; }
        [DataMember]
        public int EmployeeId { get; set; }
        [DataMember]
        public string EmployeeName { get; set; }
        
		[DataMember]
		public int YearId { get; set; }

		[DataMember]
		public string Items { get; set; }

		[DataMember]
		public int PreOrderStatus { get; set; }

		[DataMember]
		public string PreOrderStatusString { get; set; }

        #endregion
    }
}
