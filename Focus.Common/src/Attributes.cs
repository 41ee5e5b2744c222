namespace Focus.Common
{
    /// <summary>
    /// Attributes: the attribute masters 028's voucher entry screen compares field ids and preferences with; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum Attributes
    {
        CostCentre = 1,
        Currency = 2,
        Project = 3,
    }
}
