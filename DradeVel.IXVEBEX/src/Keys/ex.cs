namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// A grouping key GSTR4OfflineW.QueryLambdas's query lambdas build from a row (InvNo, InvDate, iPlaceofSupply, sply_ty, InvValue, Rate): two keys are equal
    /// when every member is, so GroupBy gathers the rows that agree on all of them.
    /// </summary>
    public sealed record ex<TInvNo, TInvDate, TiPlaceofSupply, Tsply_ty, TInvValue, TRate>(TInvNo InvNo, TInvDate InvDate, TiPlaceofSupply iPlaceofSupply, Tsply_ty sply_ty, TInvValue InvValue, TRate Rate);
}
