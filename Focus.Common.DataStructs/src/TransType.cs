namespace Focus.Common.DataStructs
{
    /// <summary>
    /// TransType: the names 028's voucher entry screen uses; no source gives their numbers: the debit and credit slots of a row's amounts (Amounts[0] is the debit side), the others numbered on.
    /// </summary>
    public enum TransType
    {
        Debit = 0,
        Credit = 1,
        TranAccounts = 2,
        TranCurrentStock = 3,
    }
}
