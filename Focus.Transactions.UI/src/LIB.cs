using System;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The bill adjustment windows' conversions of a control's text or tag: nothing (null or
    /// blank text, as a tag not yet set) reads as 0.
    /// </summary>
    public static class LIB
    {
        public static decimal ConvertToDecimal(object objValue)
        {
            if (objValue == null || objValue.ToString().Trim() == string.Empty)
                return 0;
            return Convert.ToDecimal(objValue);
        }

        public static int ConvertToInt(object objValue)
        {
            if (objValue == null || objValue.ToString().Trim() == string.Empty)
                return 0;
            return Convert.ToInt32(objValue);
        }

        public static short ConvertToInt16(object objValue)
        {
            if (objValue == null || objValue.ToString().Trim() == string.Empty)
                return 0;
            return Convert.ToInt16(objValue);
        }
    }
}
