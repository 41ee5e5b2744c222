namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// A grouping key GSTR4OfflineW.QueryLambdas's query lambdas build from a row (InvNo, InvDate, InvValue, PlaceofSupply, Rate): two keys are equal
    /// when every member is, so GroupBy gathers the rows that agree on all of them.
    /// </summary>
    public sealed record et<TInvNo, TInvDate, TInvValue, TPlaceofSupply, TRate>(TInvNo InvNo, TInvDate InvDate, TInvValue InvValue, TPlaceofSupply PlaceofSupply, TRate Rate);
}
