/*
 * Ten members numbered by position, from Ledger as 0 to Unit as 9; reordering them renumbers them.
 */
namespace Focus.Common.DataStructs
{
    public enum CommonGroup
    {
        Ledger,
        User,
        LC,
        Currency,
        Bin,
        PaymentTerms,
        PRODORDERTYPE,
        ProductionProcess,
        Product,
        Unit
    }
}
