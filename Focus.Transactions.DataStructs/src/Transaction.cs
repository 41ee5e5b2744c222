/*
 * Holds one whole voucher as a serializable data contract: each private field backs one
 * [DataMember] property whose getter and setter only read or assign it, with no check or copy.
 * Readers and serializers reach every part through these properties.
 */
namespace Focus.Transactions.DataStructs
{
    using Focus.Common.DataStructs;
    using Focus.Pos.BusinessObjects;

    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A whole voucher: header, body rows, footer, authorization and scheme data, sent as one
    /// contract.
    /// </summary>
    [Serializable, DataContract]
    public partial class Transaction
    { 
        // Fields
        private AuthData[] m_arrAuthData;
        /// <summary>
        /// Pre-filled by the constructor, but the Header setter accepts any value, including null,
        /// so callers cannot rely on it staying non-null.
        /// </summary>
        private TransHeader m_objHeader;
        private HPData m_objHPData;        
        private FooterData[] m_arrFooterData;
        /// <summary>
        /// Extra header values as id and name pairs, stored in whatever order and length the caller
        /// supplied.
        /// </summary>
        private Focus.Common.DataStructs.IdNamePair[] m_arrHeaderExtra;
        private Focus.Common.DataStructs.IdNamePair[] m_arrHeaderDocs;
        /// <summary>
        /// Array of body rows kept by reference, so a caller changing an element after assigning it
        /// also changes this voucher.
        /// </summary>
        private TransBody[] m_arrBody;
        /// <summary>
        /// Scheme details; it stays null unless a caller assigns it.
        /// </summary>
        private CustTransSchemesApplied m_objScheme;

        // Methods
        public Transaction()
        {
            // Only Header is created; BodyData, Footer, AuthData and the other arrays stay null
            // until set, so readers must check for null.
            this.m_objHeader = new TransHeader();
        }

        // Properties
        [DataMember]
        public TransHeader Header
        {
            get
            {
                return m_objHeader;
            }
            set
            {
                // Replaces the default header outright; fields of the old header are not carried
                // over.
                this.m_objHeader = value;
            }
        }
        
        [DataMember]
        public Focus.Common.DataStructs.IdNamePair[] HeaderExtra
        {
            get
            {
                return this.m_arrHeaderExtra;
            }
            set
            {
                this.m_arrHeaderExtra = value;
            }
        }

        [DataMember]
        public Focus.Common.DataStructs.IdNamePair[] HeaderDocs
        {
            get
            {
                return this.m_arrHeaderDocs;
            }
            set
            {
                this.m_arrHeaderDocs = value;
            }
        }
        
        /// <summary>
        /// Separate from the HirePurchaseData on each TransBody; the two are not kept in sync here.
        /// </summary>
        [DataMember]
        public HPData HirePurchaseData
        {
            get
            {
                return this.m_objHPData;
            }
            set
            {
                this.m_objHPData = value;
            }
        }

        [DataMember]
        public TransBody[] BodyData
        {
            get
            {
                return m_arrBody;
            }
            set
            {
                // Stores the caller's array itself, not a copy, so the array object the getter
                // returns is the one assigned here.
                this.m_arrBody = value;
            }
        }
        
        [DataMember]
        public FooterData[] Footer
        {
            get
            {
                return this.m_arrFooterData;
            }
            set
            {
                // Same as BodyData: the footer array is shared with the caller, not copied.
                this.m_arrFooterData = value;
            }
        }
       
        [DataMember]
        public AuthData[] AuthData
        {
            get
            {
                return this.m_arrAuthData;
            }
            set
            {
                this.m_arrAuthData = value;
            }
        }

        [DataMember]
        public CustTransSchemesApplied SchemeApplied
        {
            get
            {
                return this.m_objScheme;
            }
            set
            {
                // Assigned as given, with no check against the body rows or footer.
                this.m_objScheme = value;
            }
        }
} 
}
