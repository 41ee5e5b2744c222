namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (PlaceofSupply, Rate, SupplyType):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed record PlaceRateSupplyKey<TPlaceofSupply, TRate, TSupplyType>(TPlaceofSupply PlaceofSupply, TRate Rate, TSupplyType SupplyType);
}
