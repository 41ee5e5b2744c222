/*
 * Bundles credit sale rows for import or export: a header list, a body list and one string, all
 * DataMembers that serialize alongside whatever ImportExportBase contributes.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Focus.Entity;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class CreditSaleImportExport:ImportExportBase
    {
        [DataMember]
        public List<CreditSaleHeader> CreditSaleHeader { get; set; }

        [DataMember]
        public List<CreditSaleBody> CreditSaleBody { get; set; }

        [DataMember]
        public string MasterFromCreditSale { get; set; }

    }
}
