namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Which edition of the program runs (application property "Exetype"): the client, the POS
    /// editions, the lite editions, or a run that restores a sample company.
    /// </summary>
    public enum ExeType
    {
        Client,
        Focusnxt,
        F_POS,
        F_POSMunger,
        F_POSReport,
        PosLite,
        RetailLite,
        RestaurantLite,
        RestoreDemoCompany,
        RestoreSchoolCompany,
        TestRun
    }
}
