namespace DravaTra.DataStructs
{
    /// <summary>
    /// The planning modules a company has (bits of iModulesImplemented in tCore_Company_Details):
    /// MRP II plans from the demand forecast, MRP III from the main production schedule. The bits
    /// are not in the source; they take the lowest two.
    /// </summary>
    public enum PlanningType
    {
        DemandForecast = 1,
        MainProductionSchedule = 2
    }
}
