/*
 * Holds one bill for a bulk e-way bill file as a flat set of properties with a nested list of
 * goods lines. No validation attributes apply here: dates and codes are plain strings, and the
 * numeric fields are value types.
 */
using System.Collections.Generic;

namespace TelsaRix.Schema.Models.EWaybill
{
    /// <summary>
    /// One bill of the bulk e-way bill file: document, parties, transport, totals and its goods lines.
    /// </summary>
    public class BillList
    {
        public string userGstin { get; set; }
        public string supplyType { get; set; }
        public string subSupplyType { get; set; }
        public string subSupplyDesc { get; set; }
        public string docType { get; set; }
        /// <summary>
        /// transType and the pincode and state code fields are int, so a bill built without them
        /// reads 0 rather than missing, and 0 cannot be told apart from an unset value.
        /// </summary>
        public int transType { get; set; }
        public string docNo { get; set; }
        public string docDate { get; set; }
        public string fromGstin { get; set; }
        public string fromTrdName { get; set; }
        public string fromAddr1 { get; set; }
        public string fromAddr2 { get; set; }
        public string fromPlace { get; set; }
        public int fromPincode { get; set; }
        public int fromStateCode { get; set; }
        public int actualFromStateCode { get; set; }
        public string toGstin { get; set; }
        public string toTrdName { get; set; }
        public string toAddr1 { get; set; }
        public string toAddr2 { get; set; }
        public string toPlace { get; set; }
        public int toPincode { get; set; }
        public int toStateCode { get; set; }
        public int actualToStateCode { get; set; }
        public string transMode { get; set; }
        public string transporterName { get; set; }
        public string transporterId { get; set; }
        public string transDocNo { get; set; }
        public string transDocDate { get; set; }
        public string vehicleNo { get; set; }
        public int transDistance { get; set; }
        public string vehicleType { get; set; }
        public string mainHsnCode { get; set; }
        /// <summary>
        /// Amounts are decimal, which keeps values such as 0.1 exact when several totals are added
        /// together.
        /// </summary>
        public decimal totalValue { get; set; }
        public decimal TotNonAdvolVal { get; set; }
        public decimal OthValue { get; set; }
        public decimal totInvValue { get; set; }
        public decimal cgstValue { get; set; }
        public decimal sgstValue { get; set; }
        public decimal igstValue { get; set; }
        public decimal cessValue { get; set; }
        /// <summary>
        /// itemList is null until assigned, so code that walks the goods lines has to allow for a
        /// bill without a list.
        /// </summary>
        public List<ItemList> itemList { get; set; }
    }
}
