using System.Windows.Input;

namespace DradeVel.UI
{
    /// <summary>
    /// The GSTR-4 offline upload window's members its pieces call and no piece holds (.3, which
    /// holds a PadNumbers, is another window's code and stays out): the Esc key, the sort key of
    /// its query lambdas and the release of the template upload's Excel objects.
    /// </summary>
    public partial class wndGSTR4ExcelCSVJSON
    {
        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Pads every run of digits to ten places, as the returns windows sort their document
        /// numbers and dates (grdEWayBill's).
        /// </summary>
        public static string PadNumbers(string input)
        {
            return grdEWayBill.PadNumbers(input);
        }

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
