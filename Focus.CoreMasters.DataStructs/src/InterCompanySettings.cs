/*
 * Defines a serializable settings record keyed by InterCompanySettingId that ties a company to a
 * voucher type, account, product and two tag ids. VoucherDetails repeats the voucher type, product
 * and tag ids and adds Code and BookNo.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable]
    [DataContract]
    public class InterCompanySettings
    {
        [DataMember]
        public int InterCompanySettingId { get; set; }

        [DataMember]
        public int CompanyId { get; set; }

        [DataMember]
        public int VoucherTypeId { get; set; }

        [DataMember]
        public int AccountId { get; set; }

        [DataMember]
        public int ProductId { get; set; }

        [DataMember]
        public int InvTag { get; set; }

        [DataMember]
        public int FATag { get; set; }
    }

    /// <summary>
    /// Has no [Serializable] or [DataContract] attribute, so binary serialization rejects it.
    /// </summary>
    public class VoucherDetails
    {
        public int VoucherTypeId { get; set; }

        public int Code { get; set; }
        public int BookNo { get; set; }
        public int ProductId { get; set; }
        public int InvTag { get; set; }
        public int FATag { get; set; }
    }   
}
