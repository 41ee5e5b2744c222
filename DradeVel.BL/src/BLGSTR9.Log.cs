namespace DradeVel.BL
{
    /// <summary>
    /// The GSTR-9 log that 015's GSTR-9 screen writes and opens (no piece holds it), as
    /// BLGSTR1's GSTR1UploadLogOpen and BLGSTR4's GSTR4UploadLogOpen.
    /// </summary>
    public partial class BLGSTR9
    {
        /// <summary>
        /// The GSTR-9 log (BL_General's return upload log, titled GSTR9), opened when bOPen is set.
        /// </summary>
        public void GSTR9LogOpen(string sMessage, string sFileName, bool bOPen)
        {
            objBLGen.GSTRUploadLogOpen("GSTR9", sMessage, sFileName, bOPen);
        }
    }
}
