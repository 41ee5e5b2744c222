namespace DradeVel.DataStructs
{
    /// <summary>
    /// The GSTR-2 sections that 016's GSTR2AW.cs filters its section mappings and rows by. B2B, B2C,
    /// IMP and Reverse Charge (UR Dealer) are the section names cGST_Sections holds (013's
    /// BLPreferences.EWayBillSettings lists them) and the rows' BusinessType carries; the notes and nil sections have
    /// no one name there: CDN and NIL, the GSTR-2 tables' own short names (080's CDNRG2Js, NILG2Js),
    /// in capitals, as the code matches them against capitalised section names.
    /// </summary>
    public static class GSTR2
    {
        public const string B2BSec = "B2B";
        public const string B2CSec = "B2C";
        public const string CDNSec = "CDN";
        public const string IMPSec = "IMP";
        public const string NillSec = "NIL";
        public const string RCMInWardSec = "Reverse Charge (UR Dealer)";
    }
}
