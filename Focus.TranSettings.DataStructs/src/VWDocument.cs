/*
 * Gathers a document's masters, its account and product dependency masters, filter settings, name
 * and alias into one data contract. The three arrays stay null when absent.
 */
using Focus.Common.DataStructs;
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWDocument
    {

        [DataMember]
        public VWVoucherMasters[] VoucherMasters { get; set; }

        /// <summary>
        /// Depandency is spelled this way in both property names and is also the serialized name,
        /// so renaming either property would stop data written under the current name from
        /// matching.
        /// </summary>
        [DataMember]
        public IdNamePair[] AccountDepandencyMaster { get; set; }

        [DataMember]
        public IdNamePair[] ProductDepandencyMaster { get; set; }

        [DataMember]
        public int WorkFlowVoucher { get; set; }

        [DataMember]
        public int MenuGroupId { get; set; }

        [DataMember]
        public int AccountFilterMaster { get; set; }

        [DataMember]
        public string AccountFilterField { get; set; }

        [DataMember]
        public int ProductFilterMaster { get; set; }

        [DataMember]
        public string ProductFilterField { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int AltLanguageId { get; set; }

        [DataMember]
        public string Alias { get; set; }
    }
}
