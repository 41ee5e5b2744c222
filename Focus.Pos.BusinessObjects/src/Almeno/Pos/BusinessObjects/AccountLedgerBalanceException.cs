/*
 * Byte-sized codes for the exception, if any, on a ledger balance.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum AccountLedgerBalanceException : byte
    {
        None,
        MemberExpiry,
        MemberCardExpiry
    }

}
