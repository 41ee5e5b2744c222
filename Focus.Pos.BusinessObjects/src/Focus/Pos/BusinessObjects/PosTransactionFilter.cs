using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
	[Serializable]
	[DataContract]
	public class PosTransactionFilter
    {
        /// <summary>
        /// Every field is a value type with default zero or false except the voucher type array and
        /// voucher number, which stay null until set.
        /// </summary>
        private int _outletId;
        private int _memberId;
        private int _fromDate;
        private int _toDate;
        /// <summary>
        /// VoucherType is an array that allows several voucher types in one filter; it stays null
        /// if nothing assigns it.
        /// </summary>
        private int[] _voucherType;
        private string _voucherNumber;
        private int _flag;
        private bool _IsFromReprintBill;

        /// <summary>
        ///   Outlet Id
        ///</summary>
        [DataMember]
		public int OutletId
		{
			get { return _outletId; }
            set { _outletId = value; }
        }
        /// <summary>
        ///   Member Id
        ///</summary>
        [DataMember]
		public int MemberId
		{
			get { return _memberId; }
            set { _memberId = value; }
        }
        /// <summary>
        ///   User Id
        ///</summary>
        [DataMember]
        public int UserId{ get; set; }

        /// <summary>
        ///   From Date
        ///</summary>
        [DataMember]
		public int FromDate
		{
			get { return _fromDate; }
            set { _fromDate = value; }
        }
        /// <summary>
        ///   To Date
        ///</summary>
        [DataMember]
		public int ToDate
		{
			get { return _toDate; }
            set { _toDate = value; }
        }
        /// <summary>
        ///   Voucher Type
        ///</summary>
        [DataMember]
		public int[] VoucherType
		{
			// Returns the stored array itself, so editing its elements changes this filter.
			get { return _voucherType; }
            set { _voucherType = value; }
        }
        /// <summary>
        ///   Voucher Number
        ///</summary>
        [DataMember]
		public string VoucherNumber
		{
			get { return _voucherNumber; }
            set { _voucherNumber = value; }
        }
        /// <summary>
        /// Flag for Sales/Member Sales Summary
        ///</summary>
        [DataMember]
		public int Flag
		{
			get { return _flag; }
            set { _flag = value; }
        }

        /// <summary>
        /// Call From Screen
        ///</summary>
        [DataMember]
        public FromScreen Screen { get; set; }

        /// <summary>
        /// Pos Module Type
        ///</summary>
        [DataMember]
        public ModuleType PosModuleType { get; set; }

        /// <summary>
        /// SearchBasedOn
        ///</summary>
        [DataMember]
        public sbyte SearchBasedOn { get; set; }

        /// <summary>
        /// Backed by a plain field with no other logic, so it reads false until a caller sets it.
        /// </summary>
        [DataMember]
		public bool IsFromReprintBill
		{
			get { return _IsFromReprintBill; }
            set { _IsFromReprintBill = value; }
        }
        /// <summary>
        /// TranscationDate
        ///</summary>
        [DataMember]
        public long TransactionDate{ get; set; }
        /// <summary>
        /// TransactionTime
        ///</summary>
        [DataMember]
        public long  TransactionTime { get; set; }

        /// <summary>
        /// Get EOD Bills based on PosSetting.ShowBillsEODInReprint
        ///</summary>
        [DataMember]
        public bool ShowBillsEODInReprint { get; set; }
        /// <summary>
        ///  CounterId
        ///</summary>
        [DataMember]
        public int CounterId { get; set; }

        /// <summary>
        ///  IsForSalesReturn
        ///</summary>
        [DataMember]
        public bool IsForSalesReturn { get; set; }

        /// <summary>
        ///  EmployeeId
        ///</summary>
        [DataMember]
        public int EmployeeId { get; set; }

        /// <summary>
        ///  AppendSalesman
        ///</summary>
        [DataMember]
        public bool AppendSalesman { get; set; }
        /// <summary>
        /// MemberSelectionLineWise
        /// </summary>
        [DataMember]
        public bool MemberSelectionLineWise { get; set; }
        /// <summary>
        ///  SalesReturnVoucherAbbr
        ///</summary>
        [DataMember]
        public string SalesReturnVoucherAbbr { get; set; }
    }

}
