using System;

namespace FControls
{
    /// <summary>
    /// FPageNavigation's piece: the names the voucher entry screen's version pager uses (the number
    /// of pages, the page shown, the number the first page is counted from).
    /// </summary>
    public partial class FPageNavigation
    {
        public int NoofPages
        {
            get { return Convert.ToInt32(TotalPage); }
            set { TotalPage = Convert.ToUInt32(Math.Max(value, 0)); }
        }

        public int SelectedPage
        {
            get { return Convert.ToInt32(CurrentPage); }
            set { CurrentPage = Convert.ToUInt32(Math.Max(value, 0)); }
        }

        /// <summary>
        /// The number the first page is counted from.
        /// </summary>
        public int StartNmuber { get; set; }
    }
}
