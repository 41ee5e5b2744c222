namespace DradeVel.UI
{
    /// <summary>
    /// What the e-way bill screen's portal call (grdEWayBill.EwayBillAPI) returns, as its comments
    /// number it: 0 the user answered No, 1 an error, 2 success.
    /// </summary>
    public enum EwayBillGenStatus
    {
        DialogNo = 0,
        Error = 1,
        Success = 2
    }
}
