namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// TransactionPref: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum TransactionPref
    {
        CalculateDueDays = 1,
        PickDueDaysFrom = 2,
        // the master type 028's VAT return screen lists the accounts of; numbered on
        MasterType = 3,
    }
}
