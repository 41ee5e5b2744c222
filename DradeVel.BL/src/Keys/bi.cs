namespace DradeVel.BL
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (RefAdjVType, RefAdjNo):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed record bi<TRefAdjVType, TRefAdjNo>(TRefAdjVType RefAdjVType, TRefAdjNo RefAdjNo);
}
