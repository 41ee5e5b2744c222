namespace Focus.Transactions.UI
{
    /// <summary>
    /// The bill adjustment's installment frequencies (wndBillAdjustment's recurrence combo);
    /// no source gives the numbers: numbered in order.
    /// </summary>
    public static class AppEnums
    {
        public enum enumInstallmentFrequency
        {
            Monthly,
            BiMonthly,
            Quarterly,
            HalfYearly,
            Yearly,
        }
    }
}
