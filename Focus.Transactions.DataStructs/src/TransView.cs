/*
 * TransView describes a voucher view through auto-properties: ids, a name, a base voucher, four
 * byte flags and a summary bool. Its two filter arrays are exposed both as DataMember properties
 * and as public fields, so callers can reach the same arrays either way.
 */
using System;
using System.Runtime.Serialization;
using Focus.TranSettings.DataStructs;

namespace Focus.Transactions.DataStructs
{
    [Serializable]
    [DataContract]
    public class TransView
    {
        [DataMember]
        public int iViewId
        {
            get;
            set;
        }

        [DataMember]
        public int iVoucherType
        {
            get;
            set;
        }

        [DataMember]
        public string sViewName
        {
            get;
            set;
        }

        [DataMember]
        public int iBaseVoucher
        {
            get;
            set;
        }

        [DataMember]
        public VWVoucherTriggersFilter[] ArrVoucherTriggersFilter
        {
            get
            {
                return this.m_arrVoucherTriggersFilter;
            }
            set
            {
                this.m_arrVoucherTriggersFilter = value;
            }
        }

        [DataMember]
        public Focus.RD.DataStructs._Filter[] ArrFilter
        {
            get
            {
                return this.m_arrFilter;
            }
            set
            {
                this.m_arrFilter = value;
            }
        }

        /// <summary>
        /// These four byte flags are stored as given, with no range check.
        /// </summary>
        [DataMember]
        public byte iAuthorized
        {
            get;
            set;
        }

        [DataMember]
        public byte iChecked
        {
            get;
            set;
        }

        [DataMember]
        public byte iQCDone
        {
            get;
            set;
        }

        [DataMember]
        public byte iSuspend
        {
            get;
            set;
        }

        [DataMember]
        public bool bSummary
        {
            get;
            set;
        }

        /// <summary>
        /// The field is public but not marked DataMember, so data contract serialization writes it
        /// once, through ArrVoucherTriggersFilter. Binary serialization writes the field itself.
        /// Both arrays are null until assigned.
        /// </summary>
        public VWVoucherTriggersFilter[] m_arrVoucherTriggersFilter;
        public Focus.RD.DataStructs._Filter[] m_arrFilter;
}
}
