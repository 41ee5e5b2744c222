/*
 * Bundles a bill print header, its body lines and footer with name-value lists for tax summary,
 * body custom fields and header extra fields. It also carries denomination and GST summary lists.
 * It only holds data, and every member is null until assigned.
 */
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class BillPrinting
    {
        [DataMember]
        public BillPrintHeader Header { get; set; }

        [DataMember]
        public List<BillPrintingBody> Body { get; set; }

        [DataMember]
        public BillPrintingFooter Footer { get; set; }

        [DataMember]
        public List<IdNamePair> TaxCodeSummaryFieldValues { set; get; }

        [DataMember]
        public List<IdNamePair> BodyCustFieldValues { set; get; }

        [DataMember]
        public List<IdNamePair> HeaderExtraFieldValues { set; get; }

        /// <summary>
        /// Kept apart from HeaderExtraFieldValues; the class does not derive one list from the
        /// other.
        /// </summary>
        [DataMember]
        public List<IdNamePair> HeaderExtraFieldValuesForPrint { set; get; }

        [DataMember]
        public List<BillPrintDenomination> DenominationDetailsForPrint { set; get; }

        [DataMember]
        public List<BillPrintDenomination> CashCollectionDenominationDetails { set; get; }

        [DataMember]
        public List<GSTSummary> GSTSummaryFieldValues { set; get; }

    }
}
