namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// The screen of the credit-management service an alert belongs to (AlertStruct.ScreenId): the
    /// credit-limit requests. No source gives the id: numbered in order.
    /// </summary>
    public enum ModuleScreen
    {
        CreditLimit = 1
    }
}
