namespace DradeVel.UI
{
    /// <summary>
    /// The GSTR-1 offline upload window's member its pieces call and no piece holds: the release of
    /// the template upload's Excel objects.
    /// </summary>
    public partial class wndGSTR1ExcelCSVJSON
    {
        /// <summary>
        /// Releases an Excel object of the template upload (UploadDataToExcelTemplate), as the W
        /// classes' ReleaseComObject does: until the count reaches zero, any exception ignored.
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
