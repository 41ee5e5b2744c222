/*
 * Carries one batch line of an inventory transaction: batch key and number, quantity, manufacture,
 * expiry and purchase dates, rate with its base and local values, reservation details, bin
 * quantities and an alternate quantity. Properties read and write private fields with no checks,
 * except that BatchNo turns null into an empty string. The default constructor only seeds the
 * manufacture and expiry dates. Two positional constructors fill batch data, or batch data plus
 * reservation data. The copy constructor copies field by field and shares reference-typed members
 * with its source.
 */
using System;
using Focus.Common.DataStructs;

namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// With DataContractAttribute on the class, DataContractSerializer writes only members marked
    /// DataMember, so the private fields travel through the marked properties. The Serializable
    /// attribute covers formatters that write the fields themselves.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class BatchData
    {

        /// <summary>
        /// Has no DataMember attribute, so a data-contract round trip leaves it at 0 on the
        /// receiving side. Only the long constructor and the copy constructor set it.
        /// </summary>
        public int ResHeaderId
        {
            get
            {
                return this.m_iResHeaderId;
            }
            set
            {
                this.m_iResHeaderId = value;
            }
        }

		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool FromReservation
		{
			get
			{
				return this.m_bFromReservation;
			}
			set
			{
				this.m_bFromReservation = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public int					InvTagId
		{
			get
			{
				return this.m_iInvTagId;
			}
			set
			{
				this.m_iInvTagId = value;
			}
		}



		[System.Runtime.Serialization.DataMemberAttribute()]
		public int					BodyId	//gets or sets Body Id in InvBodyDetails based on which this object is loaded
		{
			get
			{
				return this.m_iBodyId;
			}
			set
			{
				this.m_iBodyId = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public long					BatchId		//gets or sets Id of this batch i.e. key
		{
			get
			{
				return this.m_iBatchId;
			}
			set
			{
				this.m_iBatchId = value;
			}
		}


		[System.Runtime.Serialization.DataMemberAttribute()]
		public string				BatchNo
		{
			get
			{
				// Null is mapped to an empty string here, so readers never see null. The copy
				// constructor and data-contract serialization both read through this getter, so a
				// null number becomes "" in a copy or on the wire.
				if(this.m_strBatchNo == null)
					return "";
				return this.m_strBatchNo;
			}
			set
			{
				this.m_strBatchNo = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public decimal				Qty
		{
			get
			{
				return this.m_dQty;
			}
			set
			{
				this.m_dQty = value;
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public Date				MfgDate
		{
			get
			{
				return this.m_iMfgDate;
			}
			set
			{
				this.m_iMfgDate = value;
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public Date				ExpDate
		{
			get
			{
				return this.m_iExpDate;
			}
			set
			{
				this.m_iExpDate = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public decimal				BatchRate
		{
			get
			{
				return this.m_dRate;
			}
			set
			{
				this.m_dRate = value;
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public decimal				Value1
		{
			get
			{
				return this.m_dValue1;
			}
			set
			{
				this.m_dValue1 = value;
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public decimal				Value2
		{
			get
			{
				return this.m_dValue2;
			}
			set
			{
				this.m_dValue2 = value;
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public long					IReservationId
		{
			get
			{
				return this.m_iReservationId;
			}
			set
			{
				this.m_iReservationId = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public decimal				ResQuantity
		{
			get
			{
				return this.m_dResQuantity;
			}
			set
			{
				this.m_dResQuantity = value;
			}
		}

		/// <summary>
		/// Stores the array reference as given, and neither the setter nor any constructor
		/// duplicates it. Every BatchData sharing the array sees changes to its elements. It is
		/// null unless a caller supplies bins.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public BinsQuantity[]		ArrBinData
		{
			get
			{
				return this.m_arrBinData;
			}
			set
			{
				this.m_arrBinData = value;
			}
		}
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AllocationTagId
        {
            get
            {
                return this.m_iAllocationTagId;
            }
            set
            {
                this.m_iAllocationTagId = value;
            }
        }

        /// <summary>
        /// Stays null after the default constructor, and after the long constructor when its
        /// optional argument is omitted. MfgDate and ExpDate differ: the default constructor seeds
        /// them.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Date PurchaseDate
        {
            get
            {
                return this.m_iPurchaseDate;
            }
            set
            {
                this.m_iPurchaseDate = value;
            }
        }  
        /// <summary>
        /// No constructor sets this, and the copy constructor does not carry it over, so a copy
        /// holds 0 until it is assigned.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int iRowNo
        {
            get
            {
                return this.m_iRowNo;
            }
            set
            {
                this.m_iRowNo = value;
            }
        }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal dAltQty
        {
            get
            {
                return this.m_dAltQty;
            }
            set
            {
                this.m_dAltQty = value;
            }
        }


		// Constructor
		public BatchData()
		{
			// Gives both dates a Gregorian Date built from 0 so they are not null after default
			// construction. PurchaseDate is left null.
			this.MfgDate  = new Date(0, CalendarType.Gregorian);
			this.ExpDate = new Date(0, CalendarType.Gregorian);
		}

		/// <summary>
		/// Sets the batch fields only. BodyId, InvTagId, reservation data, bins, tags and
		/// PurchaseDate keep their defaults. The dates are stored as passed, so null arguments
		/// leave null dates, unlike the default constructor.
		/// </summary>
		public BatchData(long iBatchId,
                         string strBatchNo,
                         decimal dQty,
                         Date iMfgDate,
                         Date iExpDate,
                         decimal dRate,
                         decimal dVal1,
                         decimal dVal2,
                         decimal dAltQty = 0)
		{
			this.m_iBatchId				= iBatchId;
			this.m_strBatchNo			= strBatchNo;
			this.m_dQty					= dQty;
			this.m_iMfgDate				= iMfgDate;
			this.m_iExpDate				= iExpDate;
			this.m_dRate				= dRate;
			this.m_dValue1				= dVal1;
			this.m_dValue2				= dVal2;
            this.m_dAltQty              = dAltQty;
        }

        /// <summary>
        /// Adds reservation, bin, allocation tag, reservation header and purchase date data to the
        /// batch fields. BodyId, InvTagId and iRowNo are not set here and stay 0.
        /// </summary>
        public BatchData(long iBatchId, string strBatchNo, decimal dQty, Date iMfgDate, Date iExpDate, decimal dRate, decimal dVal1, decimal dVal2, bool bFromReservation, long iReservationId, decimal dResQuantity, BinsQuantity[] ArrBinData = null,int AllocationTagId=0,int iResHeaderId=0, Date iPurchaseDate=null, decimal dAltQty = 0)
		{
			this.m_iBatchId				= iBatchId;
			this.m_strBatchNo			= strBatchNo;
			this.m_dQty					= dQty;
			this.m_iMfgDate				= iMfgDate;
			this.m_iExpDate				= iExpDate;
			this.m_dRate				= dRate;
			this.m_dValue1				= dVal1;
			this.m_dValue2				= dVal2;
			this.m_bFromReservation		= bFromReservation;
			this.m_iReservationId		= iReservationId;
			this.m_dResQuantity			= dResQuantity;
            this.m_arrBinData           = ArrBinData;
            this.m_iAllocationTagId     = AllocationTagId;
            this.m_iResHeaderId         = iResHeaderId;
            this.m_iPurchaseDate        = iPurchaseDate;
            this.m_dAltQty              = dAltQty;
		}

        /// <summary>
        /// Builds a shallow copy: numeric and flag fields are duplicated, while the Date objects
        /// and the bin array are shared with obj. A null obj raises NullReferenceException at the
        /// first read.
        /// </summary>
        public BatchData(BatchData obj)
		{
			this.m_iBodyId				= obj.BodyId;
			this.m_iBatchId				= obj.BatchId;
			this.m_strBatchNo			= obj.BatchNo;
			this.m_dQty					= obj.Qty;
			this.m_iMfgDate				= obj.MfgDate;
			this.m_iExpDate				= obj.ExpDate;
			this.m_dRate				= obj.BatchRate;
			this.m_dValue1				= obj.Value1;
			this.m_dValue2				= obj.Value2;
			this.m_iInvTagId			= obj.InvTagId;
			this.m_bFromReservation		= obj.FromReservation;
			this.m_iReservationId		= obj.IReservationId;
			this.m_dResQuantity			= obj.ResQuantity;
            this.m_arrBinData           = obj.ArrBinData;
            this.m_iAllocationTagId     = obj.AllocationTagId;
            this.m_iResHeaderId         = obj.ResHeaderId;
            this.m_iPurchaseDate        = obj.m_iPurchaseDate;
            this.m_dAltQty              = obj.m_dAltQty;
        }

		#region Private member variables

        private int m_iResHeaderId;
        private bool m_bFromReservation;
        private int                 m_iInvTagId;
        private int					m_iBodyId;				//Body Id in InvBodyDetails based on which this object is loaded
		private long				m_iBatchId;				//Id of this batch i.e. key
		private string				m_strBatchNo;			//BatchNo generated (per itemm, warehouse per grid)
		private decimal				m_dQty;					//1>0-return 2<0-issue
		private Date				m_iMfgDate;				//Mfg Date
		private Date				m_iExpDate;				//Exp Date
		private decimal				m_dRate;				//Rate/Cost per item
		private decimal				m_dValue1;				//Base  Value (Qty * ToBaseMultiplier * Rate)
		private decimal				m_dValue2;				//Local Value (Qty * ToBaseMultiplier * Rate * CurrencyMultiplier)
		private long				m_iReservationId;		// ReservationId
		private decimal				m_dResQuantity;			// Reserved Quantity to consume
		private BinsQuantity[]		m_arrBinData;
        private int m_iAllocationTagId;
        private Date m_iPurchaseDate;  
        private int m_iRowNo;
        private decimal             m_dAltQty;
		#endregion
    }
}
