using Focus.GSTN.API;

namespace DradeVel.BL
{
    /// <summary>
    /// The member of BLEWaybill that its callers use and no piece of 013 holds.
    /// </summary>
    public partial class BLEWaybill
    {
        /// <summary>
        /// The taxpayer's address the GST access point is told: the program's setting
        /// (GSTNConstants.publicip).
        /// </summary>
        public static string Getpublicip()
        {
            return GSTNConstants.publicip;
        }
    }
}
