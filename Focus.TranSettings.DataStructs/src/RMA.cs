namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the RMA category; no source gives the numbers, numbered in order.
    /// </summary>
    public enum RMA
    {
        ShowRMAB4,
        RMASupport,
        RMAOnAltQty,
        /// <summary>008's day-end asks whether RMA is on: the RMA support setting.</summary>
        Activate = RMASupport
    }
}
