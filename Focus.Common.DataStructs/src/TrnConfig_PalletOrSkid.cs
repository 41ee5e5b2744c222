namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The palletizing mode a POS configuration stores (PosConfiguration.PalletizingMode): skids
    /// or pallets; any value other than Skid is shown as Pallet. No source gives the values.
    /// </summary>
    public enum TrnConfig_PalletOrSkid
    {
        Pallet,
        Skid
    }
}
