namespace Focus.Common.DataStructs
{
    public enum DivisionType
    {
        Normal,
        Ledger
    }
}
