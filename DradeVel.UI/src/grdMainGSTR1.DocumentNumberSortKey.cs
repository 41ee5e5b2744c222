namespace DradeVel.UI
{
    /// <summary>
    /// The members of the GSTR-1 screen that its pieces call and no piece holds.
    /// </summary>
    public partial class grdMainGSTR1 : System.Windows.Controls.Grid
    {
        /// <summary>
        /// The sort key of the document numbers its lists order by, as the returns windows sort
        /// theirs (grdEWayBill.PadNumbers: every run of digits padded to ten places).
        /// </summary>
        public static string PadNumbers(string input)
        {
            return grdEWayBill.PadNumbers(input);
        }
    }
}
