/*
 * Declares two nested types of the transactions screen: an alignment choice for the form, and a
 * small record pairing a saved flag with a document number.
 */
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using FControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for transactions.xaml
    /// </summary>
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        #region MapEvents

        public enum FormAlign
        {
            Left, Center, Right, Stretch
        }

        struct SaveStatus
        {
            public bool Saved;
            public string DocNo;
        }

        #endregion
    }
}
