namespace DradeVel.UI
{
    /// <summary>
    /// The GST menu ids ClsDradeVel.CheckConditions tests (FWindow passes them): GSTR-1 and GSTR-1A the sales
    /// mapping check (104, 105), GSTR-2 the purchase mapping check (106), GSTR-4 the saved preferences (110),
    /// as the web part's BLGeneralW.CheckConditions numbers the same checks.
    /// </summary>
    public enum gridType
    {
        GSTR1 = 104,
        GSTR1A = 105,
        GSTR2 = 106,
        GSTR4 = 110
    }
}
