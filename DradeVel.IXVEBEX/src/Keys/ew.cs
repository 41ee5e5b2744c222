namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// A grouping key GSTR4OfflineW.QueryLambdas's query lambdas build from a row (InvNo, InvDate, PlaceofSupply, SupplyType, Rate, InvValue): two keys are equal
    /// when every member is, so GroupBy gathers the rows that agree on all of them.
    /// </summary>
    public sealed record ew<TInvNo, TInvDate, TPlaceofSupply, TSupplyType, TRate, TInvValue>(TInvNo InvNo, TInvDate InvDate, TPlaceofSupply PlaceofSupply, TSupplyType SupplyType, TRate Rate, TInvValue InvValue);
}
