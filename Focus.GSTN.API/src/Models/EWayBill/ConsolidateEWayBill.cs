using System.Collections.Generic;

namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The request that consolidates e-way bills into one trip sheet (sent as JSON, request id
    /// GENCEWB): the place and state the goods leave from, the vehicle and transport, and the bills.
    /// </summary>
    public class ConsolidateEWayBill
    {
        public string fromPlace { get; set; }
        public int fromState { get; set; }
        public string vehicleNo { get; set; }
        public string transMode { get; set; }
        public string transDocNo { get; set; }
        public string transDocDate { get; set; }
        public List<TripSheetEwbBill> tripSheetEwbBills { get; set; }
    }
}
