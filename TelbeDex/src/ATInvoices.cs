namespace TelbeDex
{
    /// <summary>
    /// The advance section's names the GSTR-1 screen reads: the place of supply (as 016's web
    /// GSTR-1 gives the advances' pos), the advance and its IGST (as it and the screen's
    /// own advance section read them) and whether the row is a revision.
    /// </summary>
    public partial class ATInvoices
    {
        public string PosCode { get => PlaceofSupply; set => PlaceofSupply = value; }
        public double GrossAdvAdjusted { get => NetAmount; set => NetAmount = value; }
        public double IGST { get => IGSTAmount; set => IGSTAmount = value; }
        public bool RevisedInvoice { get; set; }
    }
}
