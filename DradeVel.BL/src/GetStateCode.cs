namespace DradeVel.BL
{
    /// <summary>
    /// The state code of a place of supply, as the GSTR-1 screen (015's grdMainGSTR1.SaveJson) puts it
    /// into a section's pos.
    /// </summary>
    public static class GetStateCode
    {
        /// <summary>
        /// The place of supply as the returns' queries give it (dbo.fGST_GetPOS: the two-digit code,
        /// a hyphen and the name, e.g. "29-Karnataka") cut to its code, as 016's web GSTR-1 cuts
        /// its pos; a blank value or one of two characters or fewer is returned as it is.
        /// </summary>
        public static string StateCode(string sPlaceofSupply)
        {
            if (!string.IsNullOrWhiteSpace(sPlaceofSupply) && sPlaceofSupply.Trim().Length > 2)
            {
                return sPlaceofSupply.Trim().Remove(2);
            }
            return sPlaceofSupply;
        }
    }
}
