namespace Focus.Common.DataStructs
{
    /// <summary>
    /// FieldProp: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum FieldProp
    {
        AllocType = 1,
        IssueFrom = 2,
        Warehouse = 3,
        Warehouse2 = 4,
    }
}
