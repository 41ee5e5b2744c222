/*
 * Deposit printing choice: None is 0, all deposits 1, selected deposits 2.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum PrintDepositType
    { 
        None,
        PrintAllDeposit,
        PrintSelectedDeposit
    }
}
