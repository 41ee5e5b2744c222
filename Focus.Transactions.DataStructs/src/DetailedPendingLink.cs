/*
 * DetailedPendingLink carries a pending amount, together with its voucher number, a TransBody
 * body, a RefId and an Extra amount, through pass-through properties marked DataMember. It has no
 * constructor, so a new instance starts with both decimals at 0, RefId at 0, and VoucherNo and
 * BodyData null until they are assigned.
 */
namespace Focus.Transactions.DataStructs
{
    using System;
    using System.Runtime.Serialization;

    [Serializable, DataContract]
    public class DetailedPendingLink
    {
        // Fields
        private decimal m_dPendingVal;
        private TransBody m_objBody;
        private string m_strVoucherNo;
        private long m_iRefId;
        private decimal m_dExtra;

        // Properties
        [DataMember]
        public decimal PendingValue
        {
            get
            {
                return this.m_dPendingVal;
            }
            set
            {
                this.m_dPendingVal = value;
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

        /// <summary>
        /// The getter returns m_objBody as stored, with no check, so it can be null.
        /// </summary>
        [DataMember]
        public TransBody BodyData
        {
            get
            {
                return this.m_objBody;
            }
            set
            {
                this.m_objBody = value;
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

        [DataMember]
        public decimal Extra
        {
            get
            {
                return this.m_dExtra;
            }
            set
            {
                this.m_dExtra = value;
            }
        }
    }
}
