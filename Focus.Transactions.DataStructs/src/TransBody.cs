/*
 * Carries one row of a voucher as a data contract: account and book, tags, currency, amount pairs,
 * optional inventory data, bill adjustments, links and flags. PostInto writes Amounts[0],
 * OriginalAmounts[0], the tags and Sales to the database and writes the generated ids back.
 * LoadVoucherById fills these members again, setting the second amount entry to the negation of
 * the first. The default constructor sets two-entry amount arrays, a rate of 1 and non-null Flags.
 * The copy constructor rebuilds arrays and nested objects, except HirePurchaseData, which stays
 * shared, and the ExchangeRate setter is the only accessor that changes the value it is given.
 */
namespace Focus.Transactions.DataStructs
{
    using Focus.Common.DataStructs;
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// One line item of a transaction. The copy constructor builds fresh arrays and nested objects
    /// so edits to the copy do not reach the source.
    /// </summary>
    [Serializable, DataContract]
    public partial class TransBody
    {
        /// <summary>
        /// Non-null after the default constructor; PostInto reads a null Flags as neither
        /// suspension set.
        /// </summary>
        private BodyFlags m_objFlags;

        // Fields
        private TransSales m_Sales;
        /// <summary>
        /// Set from the generated iBodyId when the row is posted or loaded; the inventory row is
        /// keyed on it.
        /// </summary>
        private int m_iBodyId;
        /// <summary>
        /// Set from the generated iTransactionId; this row's links, and other vouchers' links
        /// through iRefId, refer to it.
        /// </summary>
        private long m_iTransactionId;
        /// <summary>
        /// Must be above 0 unless the row has a product, or ValidateVoucher refuses the voucher.
        /// </summary>
        private int m_iCode;
        /// <summary>
        /// Stored as iBookNo; it is 0 for a row posted to one account with a signed amount.
        /// </summary>
        private int m_iBookNo;
        private int m_iFaTag;
        private int m_iInvTag;
        private Focus.Common.DataStructs.IdNamePair[] m_arrTags;
        private Focus.Common.DataStructs.IdNamePair[] m_arrBodyExtra;
        private Focus.Common.DataStructs.IdNamePair[] m_arrAppropriation;
        private int m_iCurrencyId;
        /// <summary>
        /// Only ever set through ExchangeRate, which keeps it above 0.
        /// </summary>
        private decimal m_dExchgRate;
        /// <summary>
        /// Starts at 0 and, unlike m_dExchgRate, is stored without any normalisation.
        /// </summary>
        private decimal m_dLocalExchgRate = 0;
        /// <summary>
        /// Entry [0] is stored as mAmount1; a load sets [1] to minus [0].
        /// </summary>
        private decimal[] m_arrAmount;
        /// <summary>
        /// Entry [0] is stored as mAmount2; PostInto falls back to m_dOriginalAmount only when this
        /// array is null or empty.
        /// </summary>
        private decimal[] m_arrOriginalAmount;
        private decimal m_dAmount3;
        private decimal m_dTransAmount3;
        private decimal m_dOriginalAmount;
        /// <summary>
        /// Stored and loaded as iDueDate.
        /// </summary>
        private int m_iDueDate = 0;
        private _RowType m_RowType;
        private _AuthStatus m_AuthStatus;
        private BillAdjustment[] m_arrBillAdj;
        private HPData m_objHirePurchaseData;

        //Fields
        private short m_iSequence;

        // Fields
        private int m_iMainBodyId;
        /// <summary>
        /// Each entry becomes one tCore_Links row keyed by this row's transaction id; null means
        /// the row has no links.
        /// </summary>
        private DataLink[] m_arrLinks;
        /// <summary>
        /// The initializer runs in both constructors, so even a copy made from a null source has a
        /// default instance here.
        /// </summary>
        private LocalCurrencyData m_objLocalCurrencyData = new LocalCurrencyData();

        // Methods
        public TransBody()
        {
            // Amounts and OriginalAmounts are fixed at two entries; the copy constructor reads [0]
            // and [1] from both.
            this.m_arrAmount = new decimal[2];
            this.m_arrOriginalAmount = new decimal[2];
            // Tags starts empty, while BodyExtra, Appropriation, Links, BillwiseData and Sales
            // stay null.
            this.m_arrTags = new Focus.Common.DataStructs.IdNamePair[0];
            this.m_iDueDate = 0;
            // Rate 1 means no conversion until a currency is set.
            this.m_dExchgRate = decimal.One;
            this.m_dLocalExchgRate = 0;
            // New rows start authorized; callers must set another status explicitly.
            this.AuthStatus = _AuthStatus.Authorized;
            this.m_objFlags = new BodyFlags();
            // Replaces the instance created by the field initializer with another default one.
            this.m_objLocalCurrencyData = new LocalCurrencyData();
        }

        /// <summary>
        /// A null source leaves every field at its type default: arrays are null and ExchangeRate
        /// is 0, unlike the default constructor.
        /// </summary>
        public TransBody(TransBody obj)
        {
            // Returns before any assignment, so only the field initializers apply:
            // LocalCurrencyData is a default instance and DueDate is 0, while the arrays and Flags
            // stay null.
            if(obj == null)
                return;

            // TransSales is copied even when obj.Sales is null, so its constructor must accept
            // null.
            this.Sales = new TransSales(obj.Sales);
            // Ids are copied as they are, so the copy refers to the same stored row until a post
            // writes new ids into it.
            this.TransactionId = obj.TransactionId;
            this.BodyId = obj.BodyId;
            this.Sequence = obj.Sequence;
            this.FATag = obj.FATag;
            this.InvTag = obj.InvTag;
            this.Code = obj.Code;
            this.Book = obj.Book;
            this.CurrencyId = obj.CurrencyId;
            // Goes through the setter, so a source rate of 0 or less becomes 1 in the copy.
            this.ExchangeRate = obj.ExchangeRate;
            // Null Tags in the source leaves Tags null here.
            if (obj.Tags != null)
            {
                this.Tags = new Focus.Common.DataStructs.IdNamePair[obj.Tags.Length];
                for (int i = 0; i < obj.Tags.Length; i++)
                {
                    // Each IdNamePair is rebuilt from ID, Name and Tag; an empty source array
                    // gives an empty copy.
                    this.Tags[i] = new Focus.Common.DataStructs.IdNamePair(obj.Tags[i].ID, obj.Tags[i].Name, obj.Tags[i].Tag);
                }
            }
            if (obj.BodyExtra != null)
            {
                this.BodyExtra = new Focus.Common.DataStructs.IdNamePair[obj.BodyExtra.Length];
                for (int j = 0; j < obj.BodyExtra.Length; j++)
                {
                    this.BodyExtra[j] = new Focus.Common.DataStructs.IdNamePair(obj.BodyExtra[j].ID, obj.BodyExtra[j].Name, obj.BodyExtra[j].Tag);
                }
            }
            // Throws if the source Amounts or OriginalAmounts is null or shorter than two entries.
            this.Amounts = new decimal[2];
            this.Amounts[0] = obj.Amounts[0];
            this.Amounts[1] = obj.Amounts[1];
            this.OriginalAmounts = new decimal[2];
            this.OriginalAmounts[0] = obj.OriginalAmounts[0];
            this.OriginalAmounts[1] = obj.OriginalAmounts[1];
            this.Amount3 = obj.Amount3;
            this.TransAmount3 = obj.TransAmount3;
            this.OrigAmount = obj.OrigAmount;
            this.DueDate = obj.DueDate;
            this.RowType = obj.RowType;
            // BodyFlags is copied even when obj.Flags is null, so its constructor must accept
            // null.
            this.Flags = new BodyFlags(obj.Flags);
            this.AuthStatus = obj.AuthStatus;
            this.MainBodyId = obj.MainBodyId;
            // A null source LocalCurrencyData yields zeroed amounts with rate 0.
            this.m_objLocalCurrencyData = new LocalCurrencyData(obj.LocalCurrencyData);
            // Copied as is, with no normalisation.
            this.LocalExchangeRate = obj.LocalExchangeRate;
            if (obj.BillwiseData != null)
            {
                this.BillwiseData = new BillAdjustment[obj.BillwiseData.Length];
                for(int i = 0 ; i< obj.BillwiseData.Length ; i++)
                {
                    // Each adjustment goes through BillAdjustment's copy constructor; a null
                    // source array leaves the copy's BillwiseData null.
                    this.BillwiseData[i] = new BillAdjustment(obj.BillwiseData[i]);
                }
            }
            // Hire-purchase data is assigned by reference, not copied, so both rows share the same
            // instance.
            this.HirePurchaseData = obj.HirePurchaseData;

            if (obj.Links != null)
            {
                // Each link goes through DataLink's copy constructor, so link edits on the copy
                // stay on the copy.
                this.Links = new DataLink[obj.Links.Length];
                for(int z = 0 ; z < obj.Links.Length ; z++)
                    this.Links[z] = new DataLink(obj.Links[z]);
            }
            // An empty Appropriation array is not copied and leaves the field null.
            if (obj.Appropriation != null && obj.Appropriation.Length>0)
            {
                this.Appropriation = new Focus.Common.DataStructs.IdNamePair[obj.Appropriation.Length];
                for (int i = 0; i < obj.Appropriation.Length; i++)
                {
                    this.Appropriation[i] = new Focus.Common.DataStructs.IdNamePair(obj.Appropriation[i].ID, obj.Appropriation[i].Name, obj.Appropriation[i].Tag);
                }
            }
        }

        // Properties
        [DataMember]
        public TransSales Sales
        {
            // Null unless set. The row counts as a product row only when Sales is non-null with
            // Product above 0, which decides the inventory insert, QC and validation.
            get
            {
                return m_Sales;
            }
            set
            {
                this.m_Sales = value;
            }
        }

        [DataMember]
        public long TransactionId
        {
            get
            {
                return this.m_iTransactionId;
            }
            set
            {
                this.m_iTransactionId = value;
            }
        }

        [DataMember]
        public int BodyId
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
        
        //Properties
        [DataMember]
        public short Sequence
        {
            // Filled from iSequence on load; PostInto numbers rows by their position in BodyData
            // and does not read this value.
            get
            {
                return this.m_iSequence;
            }
            set
            {
                this.m_iSequence = value;
            }
        }

        [DataMember]
        public int FATag
        {
            get
            {
                return this.m_iFaTag;
            }
            set
            {
                this.m_iFaTag = value;
            }
        }

        [DataMember]
        public int InvTag
        {
            get
            {
                return this.m_iInvTag;
            }
            set
            {
                this.m_iInvTag = value;
            }
        }

        [DataMember]
        public int Code
        {
            get
            {
                return this.m_iCode;
            }
            set
            {
                this.m_iCode = value;
            }
        }

        [DataMember]
        public int Book
        {
            get
            {
                return this.m_iBookNo;
            }
            set
            {
                this.m_iBookNo = value;
            }
        }

        [DataMember]
        public int CurrencyId
        {
            get
            {
                return this.m_iCurrencyId;
            }
            set
            {
                this.m_iCurrencyId = value;
            }
        }

        [DataMember]
        public decimal ExchangeRate
        {
            get
            {
                return this.m_dExchgRate;
            }
            // Zero or negative rates become 1, e.g. setting 0 stores 1, so a rate can never be
            // used to zero an amount.
            set
            {
                this.m_dExchgRate = (value > 0) ? value : decimal.One;
            }
        }

        [DataMember]
        public decimal LocalExchangeRate
        {
            get
            {
                return this.m_dLocalExchgRate; 
            }
            // Unlike ExchangeRate, any value is stored here, including 0 and negatives.
            set
            {
                    this.m_dLocalExchgRate = value;
            }
        }

        [DataMember]
        public Focus.Common.DataStructs.IdNamePair[] Tags
        {
            get
            {
                return this.m_arrTags;
            }
            set
            {
                this.m_arrTags = value;
            }
        }
        [DataMember]
        public Focus.Common.DataStructs.IdNamePair[] BodyExtra
        {
            get
            {
                return this.m_arrBodyExtra;
            }
            set
            {
                this.m_arrBodyExtra = value;
            }
        }

        [DataMember]
        public Focus.Common.DataStructs.IdNamePair[] Appropriation
        {
            get
            {
                return this.m_arrAppropriation;
            }
            set
            {
                this.m_arrAppropriation = value;
            }
        }

        /// <summary>
        /// The setter takes any array, null or any length. PostInto copes with null or empty, but
        /// the copy constructor needs at least two entries.
        /// </summary>
        [DataMember]
        public decimal[] Amounts
        {
            get
            {
                return this.m_arrAmount;
            }
            set
            {
                this.m_arrAmount = value;
            }
        }

        [DataMember]
        public decimal[] OriginalAmounts
        {
            get
            {
                return this.m_arrOriginalAmount;
            }
            set
            {
                this.m_arrOriginalAmount = value;
            }
        }


        [DataMember]
        public decimal Amount3
        {
            get
            {
                return this.m_dAmount3;
            }
            set
            {
                this.m_dAmount3 = value;
            }
        }

        [DataMember]
        public decimal TransAmount3
        {
            get
            {
                return this.m_dTransAmount3;
            }
            set
            {
                this.m_dTransAmount3 = value;
            }
        }

        [DataMember]
        public decimal OrigAmount
        {
            get
            {
                return this.m_dOriginalAmount;
            }
            set
            {
                this.m_dOriginalAmount = value;
            }
        }

        [DataMember]
        public int DueDate
        {
            get
            {
                return this.m_iDueDate;
            }
            set
            {
                this.m_iDueDate = value;
            }
        }

        [DataMember]
        public _RowType RowType
        {
            get
            {
                return this.m_RowType;
            }
            set
            {
                this.m_RowType = value;
            }
        }

        [DataMember]
        public _AuthStatus AuthStatus
        {
            get
            {
                return this.m_AuthStatus;
            }
            set
            {
                this.m_AuthStatus = value;
            }
        }

        [DataMember]
        public BillAdjustment[] BillwiseData
        {
            get
            {
                return this.m_arrBillAdj;
            }
            set
            {
                this.m_arrBillAdj = value;
            }
        }

        [DataMember]
        public HPData HirePurchaseData
        {
            get
            {
                return this.m_objHirePurchaseData;
            }
            set
            {
                this.m_objHirePurchaseData = value;
            }
        }

        [DataMember]
        public DataLink[] Links
        {
            get
            {
                return this.m_arrLinks;
            }
            set
            {
                this.m_arrLinks = value;
            }
        }

        [DataMember]
        public BodyFlags Flags
        {
            get
            {
                return this.m_objFlags;
            }
            // Accepts null; PostInto then treats both suspensions as false.
            set
            {
                this.m_objFlags = value;
            }
        }

        [DataMember]
        public LocalCurrencyData LocalCurrencyData
        {
            get
            {
                return this.m_objLocalCurrencyData;
            }
            // Accepts null, though both constructors leave an instance here.
            set
            {
                this.m_objLocalCurrencyData = value;
            }
        }

        [DataMember]
        public int MainBodyId
        {
            get
            {
                return this.m_iMainBodyId;
            }
            set
            {
                this.m_iMainBodyId = value;
            }
        }
} 
}
