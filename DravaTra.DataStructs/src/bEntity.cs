using System;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Conversions of entity codes: an enum value as its number.
    /// </summary>
    public static class bEntity
    {
        public static int ToInteger(Enum eValue)
        {
            return Convert.ToInt32(eValue);
        }
    }
}
