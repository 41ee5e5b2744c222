using System;

namespace DradeVel.BL
{
    /// <summary>
    /// The GST module's stored date-times (session creation, expiry and last access of the GST
    /// network session, the returns API log): a DateTime as whole seconds since 1 January 1970,
    /// so that an expiry compares with the current time as numbers.
    /// </summary>
    public partial class UpdateDatabase
    {
        private static readonly DateTime EPOCH = new DateTime(1970, 1, 1);

        public static long DateTimeToInt(DateTime dtDate)
        {
            return (long)(dtDate - EPOCH).TotalSeconds;
        }
    }
}
