namespace DradeVel.DataStructs
{
    /// <summary>
    /// The sub-ledger's tag as a voucher line stores it (tCore_Data_Tags_' iTag{n}): the sub-ledger
    /// master type 50, whose GST fields the bill-to party's are read from when the sub-ledger is on.
    /// </summary>
    public enum SubLedgerFields
    {
        BillToPartSLGSTFieldsMstr = 50
    }
}
