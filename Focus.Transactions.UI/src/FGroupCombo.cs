using System.Windows.Controls;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// A combo of master groups on the voucher entry's host form: the keys typed into it go on to
    /// the form while the form holds the focus.
    /// </summary>
    public class FGroupCombo : ComboBox
    {
    }
}
