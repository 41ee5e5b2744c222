namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The request that regenerates a consolidated e-way bill (trip sheet) for a new vehicle (sent
    /// as JSON, request id REGENTRIPSHEET): the trip sheet, the new vehicle and transport, where it
    /// leaves from, and the reason code and remark of the vehicle change.
    /// </summary>
    public class RegenConsolEWB
    {
        public long tripSheetNo { get; set; }
        public string vehicleNo { get; set; }
        public string fromPlace { get; set; }
        public int fromState { get; set; }
        public string transMode { get; set; }
        public string transDocNo { get; set; }
        public string transDocDate { get; set; }
        public int reasonCode { get; set; }
        public string reasonRem { get; set; }
    }
}
