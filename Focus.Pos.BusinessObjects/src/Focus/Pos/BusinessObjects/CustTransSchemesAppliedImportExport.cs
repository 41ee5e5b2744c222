/*
 * Bundles scheme-application data for import or export on top of ImportExportBase. It holds
 * transaction ids, a list of CustTransSchemesApplied, several XML payloads kept as plain strings
 * and a FromERPSync flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class CustTransSchemesAppliedImportExport : ImportExportBase
    {
        /// <summary>
        /// TransactionIDs is separate from the TransactionId on each list item, and nothing here
        /// keeps the two consistent.
        /// </summary>
        [DataMember]
        public long[] TransactionIDs { get; set; }

        [DataMember]
        public List<CustTransSchemesApplied> CustTransSchemesAppliedList { get; set; }

        /// <summary>
        /// The XML strings are carried as given; nothing here parses them.
        /// </summary>
        [DataMember]
        public string XMLStringSchemes { get; set; }

        [DataMember]
        public string XMLStringFreeSchemes { get; set; }

        [DataMember]
        public string XMLStringSchemesDiscounts { get; set; }

        [DataMember]
        public string XMLStringDiscountVoucher { get; set; }

        [DataMember]
        public string XMLStringGiftVoucher { get; set; }

        [DataMember]
        public string XMLStringMasters { get; set; }

        [DataMember]
        public string XMLStringSets { get; set; }

        [DataMember]
        public bool FromERPSync { get; set; }

    }
}
