/*
 * Carries one row of the authorization audit trail: the voucher and the authorization flow, each
 * by id and name, with who changed it and when, both in raw and display form.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// One authorization flow of a voucher changed in a period, for the audit trail.
    /// </summary>
    [Serializable, DataContract]
    public class AuditTrailDefinition
    {
        [DataMember]
        public int VoucherId { get; set; }
        [DataMember]
        public string VoucherName { get; set; }
        [DataMember]
        public int AuthorizationId { get; set; }
        [DataMember]
        public string AuthorizationName { get; set; }
        [DataMember]
        public int iModifiedBy { get; set; }
        [DataMember]
        public string sModifiedBy { get; set; }
        /// <summary>
        /// Date held as a long beside its display string sModifiedDate; the two are set separately
        /// and nothing here keeps them in step.
        /// </summary>
        [DataMember]
        public long iModifiedDate { get; set; }
        [DataMember]
        public string sModifiedDate { get; set; }
        [DataMember]
        public byte Status { get; set; }
    }
}
