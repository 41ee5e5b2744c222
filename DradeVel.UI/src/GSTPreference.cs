namespace DradeVel.UI
{
    /// <summary>
    /// The GST preferences ClsDradeVel reads from the GST category; no source gives their ids: numbered in order.
    /// </summary>
    public enum GSTPreference
    {
        GstFreeFormCurrency = 0
    }
}
