using System.Windows;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// A message the bill adjustment windows show the user.
    /// </summary>
    public static class FocusTransactionsMessageBox
    {
        public static void ShowMessage(string strMessage)
        {
            MessageBox.Show(strMessage);
        }
    }
}
