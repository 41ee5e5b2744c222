namespace DradeVel.IXVEBEX
{
    public partial class GSTR4OfflineW
    {
        /// <summary>
        /// Releases an Excel object of the GSTR-4 template upload (GSTR4OfflineW.ExcelTemplateUpload calls it; no
        /// GSTR4OfflineW piece holds it), as the other W classes' ReleaseComObject does: until the
        /// count reaches zero, any exception ignored.
        /// </summary>
        public void ReleaseComObject(object reference)
        {
            try
            {
                while (System.Runtime.InteropServices.Marshal.ReleaseComObject(reference) > 0)
                {
                }
            }
            catch { }
        }
    }
}
