/*
 * Two print-shaped holders. EWayBillConsolidatePrint carries one header plus a list of
 * ConsolidatedItemDetails rows, and every scalar in both classes is a string, so numbers and dates
 * are held as text.
 */
using System.Collections.Generic;

namespace DradeVel.DataStructs
{
    public class EWayBillConsolidatePrint
    {
        public string ConsolidatedEWayBillNo { get; set; }
        public string Date { get; set; }
        public string TransporterID { get; set; }
        public string VehicleNo { get; set; }
        public string From { get; set; }
        public string Mode { get; set; }
        /// <summary>
        /// ItemDetails has no initializer, so it is null until assigned, and callers must create
        /// the list before adding rows.
        /// </summary>
        public List<ConsolidatedItemDetails> ItemDetails { get; set; }
    }

    public class ConsolidatedItemDetails
    {
        public string EWaybillNoDate { get; set; }
        public string EWaybillBy { get; set; }
        public string DocumentNoDate { get; set; }
        /// <summary>
        /// Value is text, not a number, so no amount formatting or arithmetic happens here.
        /// </summary>
        public string Value { get; set; }
        public string To { get; set; }
        public string ValidTillDate { get; set; }
    }
}
