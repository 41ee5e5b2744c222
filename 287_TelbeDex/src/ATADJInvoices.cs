namespace TelbeDex
{
    /// <summary>
    /// The advance section's names the GSTR-1 screen reads: the place of supply (as 016's web
    /// GSTR-1 gives the advances' pos) and whether the row is a revision.
    /// </summary>
    public partial class ATADJInvoices
    {
        public string PosCode { get => PlaceofSupply; set => PlaceofSupply = value; }
        public bool RevisedInvoice { get; set; }
    }
}
