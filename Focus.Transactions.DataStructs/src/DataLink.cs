/*
 * DataLink stores one link entry, with its base transaction, voucher type and number, used value,
 * link id and RefId, in private fields behind pass-through properties. The copy constructor gives
 * a new instance with the same values. CompareTo orders instances by RefId alone, and any failure
 * in the comparison collapses to -1.
 */
namespace Focus.Transactions.DataStructs
{
    using System;
    using System.Runtime.Serialization;

    [Serializable, DataContract]
    public partial class DataLink
    {
        // Fields
        private long m_iBaseTransactionId;
        private int m_iVoucherType;
        private string m_strVoucherNo;
        private decimal m_dUsedValue;
        /// <summary>
        /// Setting it to 0 here gives the same value as the default, so both constructors start
        /// LinkId at 0 unless a value is copied.
        /// </summary>
        private int m_iLinkId = 0;
        private long m_iRefId;

        // Methods
        public DataLink()
        {
        }

        /// <summary>
        /// The copy reads the properties or fields of obj directly, so a null obj throws
        /// NullReferenceException. Strings are immutable, so sharing VoucherNo with the source is
        /// harmless.
        /// </summary>
        public DataLink(DataLink obj)
        {
            this.BaseTransactionId = obj.BaseTransactionId;
            this.VoucherType = obj.VoucherType;
            this.VoucherNo = obj.VoucherNo;
            this.m_dUsedValue = obj.m_dUsedValue;
            this.m_iRefId = obj.m_iRefId;
            this.m_iLinkId = obj.LinkId;
        }

        // Properties
        [DataMember]
        public long BaseTransactionId
        {
            get
            {
                return this.m_iBaseTransactionId;
            }
            set
            {
                this.m_iBaseTransactionId = value;
            }
        }

        [DataMember]
        public int VoucherType
        {
            get
            {
                return this.m_iVoucherType;
            }
            set
            {
                this.m_iVoucherType = value;
            }
        }

        [DataMember]
        public string VoucherNo
        {
            get
            {
                return this.m_strVoucherNo;
            }
            set
            {
                this.m_strVoucherNo = value;
            }
        }

        [DataMember]
        public decimal UsedValue
        {
            get
            {
                return this.m_dUsedValue;
            }
            set
            {
                this.m_dUsedValue = value;
            }
        }

        [DataMember]
        public int LinkId
        {
            get
            {
                return this.m_iLinkId;
            }
            set
            {
                this.m_iLinkId = value;
            }
        }

        [DataMember]
        public long RefId
        {
            get
            {
                return this.m_iRefId;
            }
            set
            {
                this.m_iRefId = value;
            }
        }

        /// <summary>
        /// The comparison uses RefId only, so two links that differ in every other field but share
        /// a RefId compare as 0. For example, a RefId of 5 against 9 gives a negative result.
        /// </summary>
        public int CompareTo(object data2)
        {
            try
            {
                DataLink link = (DataLink)data2;
                long refId = this.RefId;
                long linkRefId = link.RefId;
                return refId.CompareTo(linkRefId);
            }
            catch
            {
                // If data2 is not a DataLink, the cast throws. If it is null, reading link.RefId
                // throws. Either way the method returns -1, so this instance sorts before an
                // argument that cannot be compared.
                return -1;
            }
        }
} 
}
