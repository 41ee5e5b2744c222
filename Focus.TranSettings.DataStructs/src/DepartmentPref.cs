namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The department settings 028's bill adjustment reads (PreferenceCategories.Departments): the business tag, the tag 026's AutoAdjustBills reads as field 0.
    /// </summary>
    public enum DepartmentPref
    {
        Business = 0,
    }
}
