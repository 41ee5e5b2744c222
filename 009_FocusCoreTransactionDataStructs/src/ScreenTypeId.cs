namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Jumps from 2 to 5, so 3 and 4 are undefined.
    /// </summary>
    public enum ScreenTypeId
    {
        BankReconcilation,
        BankReconcilationImport,
        CustomerReconcilation,
        BankDeposit = 5,
        OnlineBRS = 6
    }
}
