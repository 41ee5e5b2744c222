namespace Focus.Common.DataStructs
{
    /// <summary>
    /// FieldBehaviours: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum FieldBehaviours
    {
        PasswordChar = 1,
        ReadOnly = 2,
    }
}
