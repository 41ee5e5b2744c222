namespace Focus.Common.DataStructs
{
    /// <summary>
    /// ExternalCallMethods: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum ExternalCallMethods
    {
        GetScalarValue = 1,
    }
}
