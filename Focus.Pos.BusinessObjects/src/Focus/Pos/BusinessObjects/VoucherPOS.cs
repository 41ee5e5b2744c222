/*
 * Packs one POS voucher for data contract transport, with no logic. It holds a header, body and
 * footer lists, deleted and void transaction ids, approvals and applied schemes. Lists and arrays
 * arrive null when the sender leaves them out.
 */
using Focus.Pos.BusinessObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "WCF Service.")]
    [Serializable]
    [DataContract]
    public class VoucherPos
    {
        [DataMember]
        public int iKOTId { get; set; }
        [DataMember]
        public long[] arrDeletedTransIds { get; set; }
        [DataMember]
        public List<VoidDataPos> arrVoidTransIds { get; set; }
        [DataMember]
        public VHeaderPos Header { get; set; }
        [DataMember]
        public List<VBodyPos> arrBody { get; set; }
        [DataMember]
        public List<VFooterPos> arrFooter { get; set; }
        [DataMember]
        public List<ActionsApproved> lstActionsApproved { get; set; }
        [DataMember]
        public CustTransSchemesApplied objCustTransSchemes { get; set; }
        /// <summary>
        /// This is a short, not an enum, so any value deserializes without a check, and this code
        /// defines no meaning for it.
        /// </summary>
        [DataMember]
        public short GetPrintDetailsType { get; set; }
    }
}
