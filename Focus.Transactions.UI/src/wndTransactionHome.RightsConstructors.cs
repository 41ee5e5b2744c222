namespace Focus.Transactions.UI
{
    /// <summary>
    /// The voucher type's tab as the entry window FVWindow opens it: with the rights the menu
    /// grants (handed to each voucher entry it shows; without them the entry looks up the menu
    /// permissions itself).
    /// </summary>
    public partial class wndTransactionHome
    {
        private int[] m_arrActionArray;

        public wndTransactionHome(int iVoucherType, int[] arrActionArray) : this(iVoucherType)
        {
            m_arrActionArray = arrActionArray;
            if (arrActionArray != null)
                Screen.SecurityRights = arrActionArray;
        }

        /// <summary>
        /// As opened from an alert (FVWindow.OpenAlert passes 1); nothing reads the value.
        /// </summary>
        public wndTransactionHome(int iVoucherType, int[] arrActionArray, byte byOpenFrom) : this(iVoucherType, arrActionArray)
        {
        }
    }
}
