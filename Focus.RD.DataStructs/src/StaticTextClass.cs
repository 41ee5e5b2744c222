namespace Focus.RD.DataStructs
{
    /// <summary>
    /// How a report cell shows a number: with how many decimals, and whether its digits are
    /// grouped with commas (RDConversion.ApplyNumericProperties).
    /// </summary>
    public class StaticTextClass
    {
        public byte DecimalInColumn { get; set; }

        public bool InsertComma { get; set; }
    }
}
