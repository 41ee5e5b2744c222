/*
 * Carries one customer's login record: account type, company, code, id and name, email, login user
 * id, password and sales-order voucher type, plus a Select flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class CustomerDetail
    {
        [DataMember]
        public byte AccountType { get; set; }

        [DataMember]
        public string CompanyName { get; set; }

        [DataMember]
        public string CustomerCode { get; set; }

        [DataMember]
        public int CustomerId { get; set; }

        [DataMember]
        public string CustomerName { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public bool IsPasswordgenerated { get; set; }

        [DataMember]
        public int LoginUserId { get; set; }

        /// <summary>
        /// A plain string data member, so it is included every time this object is serialized.
        /// </summary>
        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public int SOVoucherType { get; set; }

        [DataMember]
        public bool Select { get; set; }
    }
}
