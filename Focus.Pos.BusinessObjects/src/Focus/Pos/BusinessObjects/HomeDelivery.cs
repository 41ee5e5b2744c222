/*
 * Holds the delivery details attached to one transaction: voucher, address, who is to deliver and
 * who delivered, delivery outlet, order status, scheduled and actual times, and audit and sync
 * stamps. It is a plain data object, and none of its setters call OnPropertyChanged. Only
 * [DataMember] members cross a DataContractSerializer boundary, so DeliveryDateTime and the split
 * Int32 date and time parts are lost there. [Serializable] binary serialization keeps every field.
 */
using System;




using System.Xml.Serialization;

using System.Diagnostics;

using System.Runtime.Serialization;



namespace Focus.Pos.BusinessObjects

{
	/// <summary>

	/// Summary description for HomeDelivery.

	/// </summary>

	[Serializable]

	[DataContract]

	public class HomeDelivery : NotifyPropertyChangedBase

	{

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private int _iId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private Int64 _TransactionId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private string _sVoucherNo;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private string _sAddress;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private bool? _bPaymentOnDelvry;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private int _iDeliveryBy;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private string _sDeliveryByName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private int _iMemberId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private int _iDeliveredBy;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private bool _bIsDeliverd;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private string _sRemarks;

        /// <summary>
        /// MemberDet and NonMemberDet are public fields rather than properties. [DataMember] works
        /// on fields too, so both are transferred, and both stay null unless assigned.
        /// </summary>
        [DataMember]

        public MemberRecord MemberDet;

        [DataMember]
        public MemberRecord NonMemberDet;


		[DataMember]

		public int ID

		{

			get { return _iId; }

			set { _iId = value; }

		}

		[DataMember]

		public Int64 TransactionId

		{

			get { return _TransactionId; }

			set { _TransactionId = value; }

		}

		[DataMember]

		public string VoucherNo

		{

			get { return _sVoucherNo; }

			set { _sVoucherNo = value; }

		}

		[DataMember]

		public string Address

		{

			get { return _sAddress; }

			set { _sAddress = value; }

		}

		/// <summary>
		/// Nullable, so it has three states: readers must treat null as distinct from false.
		/// </summary>
		[DataMember]

		public bool? PaymentOnDelvry

		{

			get { return _bPaymentOnDelvry; }

			set { _bPaymentOnDelvry = value; }

		}

		[DataMember]

		public int DeliveryBy

		{

			get { return _iDeliveryBy; }

			set { _iDeliveryBy = value; }

		}

		[DataMember]

		public string DeliveryByName
        {

			get { return _sDeliveryByName; }

			set { _sDeliveryByName = value; }

		}

		[DataMember]

		public int MemberID

		{

			get { return _iMemberId; }

			set { _iMemberId = value; }

		}

		[DataMember]

		public int DeliveredBy

		{

			get { return _iDeliveredBy; }

			set { _iDeliveredBy = value; }

		}

		/// <summary>
		/// Unlike DeliveryByName, this is an auto-property with no named backing field among those
		/// above.
		/// </summary>
		[DataMember]

		public string DeliveredByName
        {

			get ;set;

		}

		[DataMember]

		public bool IsDelivered

		{

			get { return _bIsDeliverd; }

			set { _bIsDeliverd = value; }

		}

		[DataMember]

		public string Remarks

		{

			get { return _sRemarks; }

			set { _sRemarks = value; }

		}

        [DataMember]
        public int OutletId { get; set; }

        [DataMember]
        public int DeliveryOutletId { get; set; }

        [DataMember]
        public string DeliveryOutletName { get; set; }

        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public int iOrderStatus { get; set; }

        /// <summary>
        /// DeliveryDateTime and the four Int32 parts below have no [DataMember], so a
        /// DataContractSerializer round trip leaves them null or zero. Only DeliveryDateTimeInt and
        /// DeliveredDateTimeInt travel.
        /// </summary>
        public string DeliveryDateTime { get; set; }

        [DataMember]
        public Int64 DeliveryDateTimeInt { get; set; }

        [DataMember]
        public Int64 DeliveredDateTimeInt { get; set; }

        [DataMember]
        public string AlternateAddress { get; set; }
        
        /// <summary>
        /// Nothing here derives these parts from DeliveryDateTimeInt or DeliveredDateTimeInt; they
        /// are filled separately.
        /// </summary>
        public Int32 DeliveryDate { get; set; }

        public Int32 DeliveryTime { get; set; }

        public Int32 DeliveredDate { get; set; }

        public Int32 DeliveredTime { get; set; }

        #region Synchronize Related Properties

        /// <summary>
        /// These hold creation, modification and sync stamps as plain numbers and flags; on a fresh
        /// instance all of them are zero or false.
        /// </summary>
        [DataMember]
        public int CreatedBy { get; set; }

        [DataMember]
        public int ModifiedBy { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public Int64 CreatedDate { get; set; }

        [DataMember]
        public Int64 ModifiedDate { get; set; }

        [DataMember]
        public bool EditedFrom { get; set; }

        [DataMember]
        public Int64 SyncReceivedDate { get; set; }

        [DataMember]
        public Int32 EditingLocation { get; set; }

        #endregion Synchronize Related Properties

        /// <summary>
        /// A numeric value and a separate name, each set independently.
        /// </summary>
        [DataMember]
        public int DeliverTimeInterval { get; set; }
        
        [DataMember]
        public string DeliverTimeIntervalName { get; set; }
		
		/// <summary>
		/// Does no initialization, so every reference member starts null and every number at zero.
		/// </summary>
		public HomeDelivery()

		{

		}

	}

}
