namespace TelbeDex
{
    /// <summary>
    /// The member of EItems (031) that the e-invoice import reads: the item's HSN code, as the
    /// signed invoice's item list gives it (HsnCd), by which the items are matched to products.
    /// </summary>
    public partial class EItems
    {
        public string HSN { get; set; }
    }
}
