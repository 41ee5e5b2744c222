namespace DradeVel.BL
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (PlaceofSupply, EcomType, Rate, EcomTIN, Document):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed record cq<TPlaceofSupply, TEcomType, TRate, TEcomTIN, TDocument>(TPlaceofSupply PlaceofSupply, TEcomType EcomType, TRate Rate, TEcomTIN EcomTIN, TDocument Document);
}
