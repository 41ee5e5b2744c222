namespace Focus.GSTN.API
{
    /// <summary>
    /// The GST network's fixed values the program sends.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The return a GST return call is for (the callers pass 1 for GSTR-1, 2 for GSTR-2A,
        /// 3 for GSTR-3B, 9 for GSTR-9 and 10 for GSTR-9A).
        /// </summary>
        public enum GSTReturnMasterIds
        {
            GSTR1 = 1,
            GSTR2A = 2,
            GSTR3B = 3,
            GSTR9 = 9,
            GSTR9A = 10
        }
    }
}
