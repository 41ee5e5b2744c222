namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// One e-way bill of a consolidated bill (trip sheet) request: its number.
    /// </summary>
    public class TripSheetEwbBill
    {
        public string ewbNo { get; set; }
    }
}
