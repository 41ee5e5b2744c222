namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The screens a popup's OK hands its values to (010's PDC conversion names the PDC screen).
    /// No source gives the numbers: numbered from 0.
    /// </summary>
    public enum FIntializeLedgerOpBalScreens
    {
        PDCScreen,
    }
}
