namespace DradeVel.BL
{
    /// <summary>
    /// Text read from the GST queries as a number. ToD: a product type as its digit, the
    /// product master's iProductType: the queries name 1 "Service" and the others "Goods"
    /// (0); a text that is a number is that number.
    /// </summary>
    public static class StringExtensions
    {
        public static int ToD(this string sValue)
        {
            int iValue;
            if (int.TryParse(sValue, out iValue))
            {
                return iValue;
            }
            return sValue == "Service" ? 1 : 0;
        }
    }
}
