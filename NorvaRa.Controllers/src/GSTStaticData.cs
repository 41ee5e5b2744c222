namespace NorvaRa.Controllers
{
    /// <summary>
    /// The GST preferences' fixed kinds that the controllers compare with (no source holds them).
    /// </summary>
    public static class GSTStaticData
    {
        /// <summary>
        /// A voucher mapping's nature of document (iNatureOfDocument of cGST_Sections_): the
        /// desktop's same e-way bill trigger check (ClsDradeVel.TriggersAndGSTNSending, GSTPreferences) skips exports as
        /// iNatureOfDocument 2.
        /// </summary>
        public enum NatureOfProcess
        {
            Export = 2
        }
    }
}
