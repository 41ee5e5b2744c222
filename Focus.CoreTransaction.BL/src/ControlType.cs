namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// The module a budget alert is saved and completed under: the budget module (28, MenuTypes.Budget,
    /// the id the alerts store).
    /// </summary>
    public enum ControlType
    {
        Budget = 28
    }
}
