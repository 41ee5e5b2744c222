using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A recurring journal template: the voucher type, the account and contra account, its header and body tags and its lines (ValueId 1: the lines' values are percentages of the posted amount).
    /// </summary>
    [Serializable, DataContract]
    public class CreateTemplate
    {
        [DataMember]
        public int TemplateId { get; set; }

        [DataMember]
        public string TemplateNo { get; set; }

        [DataMember]
        public int VoucherTypeId { get; set; }

        [DataMember]
        public int ValueId { get; set; }

        [DataMember]
        public int AccountId { get; set; }

        [DataMember]
        public int ContraAccountId { get; set; }

        [DataMember]
        public List<CTTags> CTTags { get; set; }

        [DataMember]
        public List<CTTags[]> CTBodyTags { get; set; }

        [DataMember]
        public CreateTemplateDetails[] CreateTemplateDetails { get; set; }
    }
}
