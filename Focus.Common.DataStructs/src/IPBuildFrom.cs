namespace Focus.Common.DataStructs
{
    /// <summary>
    /// IPBuildFrom: how an info panel is built; the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum IPBuildFrom
    {
        FromProcedure = 1,
    }
}
