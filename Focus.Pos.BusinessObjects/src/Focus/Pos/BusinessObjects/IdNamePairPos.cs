/*
 * A general-purpose bindable item pairing a numeric ID with a Name. It also carries code, alias,
 * check and enable flags, quantity, card and bank charge settings, paging counts and contact
 * address parts. Most setters backed by named fields store the value and then call
 * OnPropertyChanged with the property's own name. Image, OutputProductName, BankAccountId and
 * CardType do not, nor does any auto-property. DataContractSerializer assigns [DataMember]
 * properties through their setters, so deserializing an instance also runs those OnPropertyChanged
 * calls.
 */
using System;


using System.Runtime.Serialization;




using System.Diagnostics;


namespace Focus.Pos.BusinessObjects

{
	[Serializable]

	[DataContract]

	public class IdNamePairPos : NotifyPropertyChangedBase

	{

		/// <summary>
		/// These fields are hidden from the debugger; the Contact Person fields further down lack
		/// the attribute and do show.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private int iId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private string sName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private bool check;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private bool _Disabled;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private string sCode;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private string sAlias;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

        private double iQuantity;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private byte[] image;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private string sOutputProductName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private int _BankAccountId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private short _cardType;

		

		[DataMember]

		public int ID

		{

			get { return iId; }

			// Each notifying setter passes its property name, not its field name.
			// RedeemDiscVchrAfterNoOfDays, for example, passes that name although its field is
			// iRedeemAfterNoOfDays.
			set { iId = value; OnPropertyChanged("ID"); }

		}

		/// <summary>
		/// StringID is independent of ID: setting one leaves the other unchanged, and StringID
		/// raises no notification.
		/// </summary>
		[DataMember]

		public string StringID { get; set; }

		[DataMember]

		public string Name

		{

			get { return sName; }

			set { sName = value; OnPropertyChanged("Name"); }

		}

		[DataMember]

		public string Code

		{

			get { return sCode; }

			set { sCode = value; OnPropertyChanged("Code"); }

		}

		[DataMember]

		public string Alias
		{

			get { return sAlias; }

			set { sAlias = value; OnPropertyChanged("Alias"); }

		}

		[DataMember]

		public bool Checked

		{

			get { return check; }

			set { check = value; OnPropertyChanged("Checked"); }

		}

		/// <summary>
		/// Enable returns and stores the _Disabled field unchanged, with no inversion: a true set
		/// through Enable reads back as true.
		/// </summary>
		[DataMember]

		public bool Enable

		{

			get { return _Disabled; }

			set { _Disabled = value; OnPropertyChanged("Enable"); }

		}
        /// <summary>
        /// A double backed by iQuantity, so fractional quantities such as 1.5 are kept exactly as
        /// set.
        /// </summary>
        [DataMember]

        public double Quantity

        {

            get { return iQuantity; }

            set { iQuantity = value; OnPropertyChanged("Quantity"); }

        }

		[DataMember]
        public int ProductMake { get; set; }

		/// <summary>
		/// Stores the array reference as given, without copying, and raises no notification.
		/// Changing the array's bytes afterwards changes what this object holds.
		/// </summary>
		[DataMember]

		public byte[] Image

		{

			get { return image; }

			set { image = value; }

		}

        [DataMember]

        public string OutputProductName
        {

            get { return sOutputProductName; }

            set { sOutputProductName = value; }

        }
        [DataMember]

        public int BankAccountId
        {

            get { return _BankAccountId; }

            set { _BankAccountId = value; }

        }
        /// <summary>
        /// CardCharges is decimal while Value is double. Neither is linked to PaymentChargesType or
        /// CardChargesAccountId here, and nothing in this class applies a charge.
        /// </summary>
        [DataMember]

        public decimal CardCharges { get; set; }
        [DataMember]
        public int CardChargesAccountId { get; set; }
        /// <summary>
        /// Count and RecordPerPage are carried on each item; nothing here ties them to how many
        /// items exist.
        /// </summary>
        [DataMember]

        public int Count { get; set; }

        [DataMember]

        public int RecordPerPage { get; set; }

        [DataMember]

        public string ExtraData { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public int SourceId { get; set; }

        [DataMember]

        public double Value { set; get; }

        [DataMember]

        public string BankAccountName { set; get; }

        [DataMember]

        public int PaymentChargesType { set; get; }

        [DataMember]

        public short CardType
        {

            get { return _cardType; }

            set { _cardType = value; }

        }

        #region Contact Person

        private string sAddress;

        private string sNearestLandMark;

        private string sMobileNo;

        private string sNameOfAddress;

        [DataMember]

        public string Address
        {

            get { return sAddress; }

            set { sAddress = value; OnPropertyChanged("Address"); }

        }

        [DataMember]

        public string NearestLandMark
        {

            get { return sNearestLandMark; }

            set { sNearestLandMark = value; OnPropertyChanged("NearestLandMark"); }

        }

        [DataMember]

        public string MobileNo
        {

            get { return sMobileNo; }

            set { sMobileNo = value; OnPropertyChanged("MobileNo"); }

        }

        [DataMember]

        public string NameOfAddress
        {

            get { return sNameOfAddress; }

            set { sNameOfAddress = value; OnPropertyChanged("NameOfAddress"); }

        }
        #endregion Contact Person

        [DataMember]

        public int OrderSource { get; set; }

        /// <summary>
        /// FullAddress has no [DataMember], so DataContractSerializer drops it. Nothing here builds
        /// it from FlatNo, BuildingNo, StreetNo, BlockNo or AreaName, so callers must set it
        /// themselves.
        /// </summary>
        private string sFullAddress;

        public string FullAddress
        {

            get { return sFullAddress; }

            set { sFullAddress = value; OnPropertyChanged("FullAddress"); }

        }

        private string sFlatNo;

        [DataMember]
        public string FlatNo
        {

            get { return sFlatNo; }

            set { sFlatNo = value; OnPropertyChanged("FlatNo"); }

        }

        private string sBuildingNo;

        [DataMember]
        public string BuildingNo
        {

            get { return sBuildingNo; }

            set { sBuildingNo = value; OnPropertyChanged("BuildingNo"); }

        }


        private string sStreetNo;

        [DataMember]
        public string StreetNo
        {

            get { return sStreetNo; }

            set { sStreetNo = value; OnPropertyChanged("StreetNo"); }

        }


        private string sBlockNo;

        [DataMember]
        public string BlockNo
        {

            get { return sBlockNo; }

            set { sBlockNo = value; OnPropertyChanged("BlockNo"); }

        }

        /// <summary>
        /// Area is an auto-property with no notification, while AreaName notifies; the two are set
        /// separately.
        /// </summary>
        [DataMember]
        public int Area { get; set; }


        private string sAreaName;

        [DataMember]
        public string AreaName
        {

            get { return sAreaName; }

            set { sAreaName = value; OnPropertyChanged("AreaName"); }

        }

        private int iRedeemAfterNoOfDays;

        [DataMember]
        public int RedeemDiscVchrAfterNoOfDays
        {

            get { return iRedeemAfterNoOfDays; }

            set { iRedeemAfterNoOfDays = value; OnPropertyChanged("RedeemDiscVchrAfterNoOfDays"); }

        }
        /// <summary>
        /// Leaves every field at its default, so ID is 0 and Name is null.
        /// </summary>
        public IdNamePairPos()

		{

		}

        /// <summary>
        /// Assigns through the properties, so the ID and Name setters' OnPropertyChanged calls run.
        /// this.Name is needed because the parameter Name hides the property.
        /// </summary>
        public IdNamePairPos(int Id, string Name)
        {
            ID = Id;
            this.Name = Name;
        }
	}

}
