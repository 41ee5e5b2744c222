namespace Focus.Transactions.BL
{
    /// <summary>
    /// The forms whose preferences the business logic reads by name: a form's number is the
    /// preference category it keeps them under (auto-adjusting bills: 3, the bill-wise
    /// preferences AutoAdjustBills reads).
    /// </summary>
    public static class FormControls
    {
        public enum FormName
        {
            AutoAdjustBills = 3
        }
    }
}
