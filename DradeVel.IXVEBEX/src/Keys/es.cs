namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// A grouping key GSTR4OfflineW.QueryLambdas's query lambdas build from a row (GSTIN, InvNo, InvDate, InvValue, PlaceofSupply, ReverseCharge, InvType, Rate): two keys are equal
    /// when every member is, so GroupBy gathers the rows that agree on all of them.
    /// </summary>
    public sealed record es<TGSTIN, TInvNo, TInvDate, TInvValue, TPlaceofSupply, TReverseCharge, TInvType, TRate>(TGSTIN GSTIN, TInvNo InvNo, TInvDate InvDate, TInvValue InvValue, TPlaceofSupply PlaceofSupply, TReverseCharge ReverseCharge, TInvType InvType, TRate Rate);
}
