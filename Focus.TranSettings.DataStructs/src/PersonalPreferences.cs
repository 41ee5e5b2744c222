namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The personal preferences' fields 008's cheque discounting reads: the PDC voucher type. No
    /// source gives the id.
    /// </summary>
    public enum PersonalPreferences
    {
        PDC
    }
}
