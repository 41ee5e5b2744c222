namespace Focus.Common.DataStructs
{
    /// <summary>
    /// TranFields: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum TranFields
    {
        Book = 1,
        Code = 2,
        DocID = 3,
        InvTag = 4,
        InvTag2 = 5,
    }
}
