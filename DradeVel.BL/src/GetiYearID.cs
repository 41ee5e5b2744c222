namespace DradeVel.BL
{
    /// <summary>
    /// The accounting year id of the open company: the suffix of the year tables
    /// (cGST_Sections_{iYearID}, cCore_Vouchers_{iYearID}, …) that the GST module reads.
    /// </summary>
    public static class GetiYearID
    {
        public static int iYearID;
    }
}
