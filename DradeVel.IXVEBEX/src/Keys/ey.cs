namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// A grouping key GSTR4OfflineW.QueryLambdas's query lambdas build from a row (PlaceofSupply, Rate, SupplyType): two keys are equal
    /// when every member is, so GroupBy gathers the rows that agree on all of them.
    /// </summary>
    public sealed record ey<TPlaceofSupply, TRate, TSupplyType>(TPlaceofSupply PlaceofSupply, TRate Rate, TSupplyType SupplyType);
}
