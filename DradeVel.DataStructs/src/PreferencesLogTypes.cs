namespace DradeVel.DataStructs
{
    /// <summary>
    /// Where an invalid business type was read (InvalidBusinessTypeInvoices.LogType): the voucher's
    /// header is 0, as the queries that fill it select ("0 LogType", 013's BLReturnsOnlineDB.R1CDNRPaymentAndInvalidInvoices, BLGSTR9.GSTR3BData).
    /// </summary>
    public enum PreferencesLogTypes
    {
        Voucher = 0
    }
}
