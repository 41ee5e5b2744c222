/*
 * Describes one linked transaction as a data contract. Private fields hold most values and public
 * properties only pass them through, with three further auto-properties at the end. Only the
 * properties carry DataMember, so DataContractSerializer writes property names such as
 * TransactionId, not field names. Formatters that follow Serializable would instead write the
 * private fields.
 */
using System;
using System.Runtime.Serialization;
using Focus.RD.DataStructs;

namespace Focus.Transactions.DataStructs
{
    [Serializable]
    [DataContract]
    public class Links
    {
        private long iTransId;
        private Int32 m_Date;
        private Int32 iYearId;
        private string sVoucherType;
        private string sParticulars;
        private decimal dValue;
        private decimal dSuspended;
        /// <summary>
        /// Each field is read and written only through its matching property, so the two always
        /// hold the same value.
        /// </summary>
        private decimal dExtra;
        private long iRefId;

        [DataMember]
        public long TransactionId
        {
            get { return iTransId; }
            set { iTransId = value; }
        }

        [DataMember]
        public Int32 TransactionDate
        {
            get { return m_Date; }
            set { m_Date = value; }
        }

        [DataMember]
        public Int32 YearId
        {
            get { return iYearId; }
            set { iYearId = value; }
        }

        [DataMember]
        public string VoucherType
        {
            get { return sVoucherType; }
            set { sVoucherType = value; }
        }

        [DataMember]
        public decimal Value
        {
            get { return dValue; }
            set { dValue = value; }
        }

        [DataMember]
        public decimal Suspended
        {
            get { return dSuspended; }
            set { dSuspended = value; }
        }

        [DataMember]
        public string Particulars
        {
            get { return sParticulars; }
            set { sParticulars = value; }
        }

        [DataMember]
        public long RefId
        {
            get { return iRefId; }
            set { iRefId = value; }
        }

        [DataMember]
        public decimal Extra
        {
            get { return dExtra; }
            set { dExtra = value; }
        }

        /// <summary>
        /// These three auto-properties have no named backing field, unlike the members above.
        /// </summary>
        [DataMember]
        public Boolean IsClosed { get; set; }

        [DataMember]
        public String Status { get; set; }

        /// <summary>
        /// An object array, so non-primitive element types must be known to the serializer.
        /// </summary>
        [DataMember]
        public object[] ExtraCust { get; set; }
    }
}
