namespace Focus.RD.DataStructs
{
    /// <summary>
    /// How a number's sign shows (RDConversion.ApplyNumericProperties): Positive, the number as
    /// it is, a minus before a negative one.
    /// </summary>
    public enum Sign
    {
        Positive
    }
}
