/*
 * Builds a read-only two-column table of labels and values inside the grdAccounts grid from a
 * LineInfo, showing a voucher line's transaction id and link details. The parameterized
 * constructor empties the grid declared in XAML and sets a 180-pixel label column and a 150-pixel
 * value column. It then adds auto-height rows one at a time as it places each label/value pair, so
 * the row definitions and the row indexes passed to Grid.SetRow must stay in step. Labels come
 * from GlobalPref resource lookups and are bold, while values are plain. A LinkStatus of 0 yields
 * two rows; any other status adds base, consumed and status rows, and a nonempty ClosedBy adds two
 * more, for at most seven rows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common.UI;
using Focus.Conn;

namespace Focus.Transactions.UI.VoucherPopups
{
    /// <summary>
    /// Interaction logic for LineDetailsPopup.xaml
    /// </summary>
    public partial class LineDetailsPopup : Grid
    {
        /// <summary>
        /// Only loads the XAML layout, so grdAccounts keeps whatever the markup declares and no
        /// LineInfo data is shown.
        /// </summary>
        public LineDetailsPopup()
        {
            InitializeComponent();
        }

        public LineDetailsPopup(LineInfo objInfo)
        {
            InitializeComponent();
            // Clearing children and both definition collections drops any markup-declared content,
            // so the row and column indexes set below start from row 0, column 0.
            grdAccounts.Children.Clear();
            grdAccounts.RowDefinitions.Clear();
            grdAccounts.ColumnDefinitions.Clear();

            grdAccounts.ColumnDefinitions.Add(
                new ColumnDefinition() { Width = new GridLength(180, GridUnitType.Pixel) });
            grdAccounts.ColumnDefinitions.Add(
                new ColumnDefinition() { Width = new GridLength(150, GridUnitType.Pixel) });

            // With GridUnitType.Auto the row height follows its content rather than the number
            // passed in.
            grdAccounts.RowDefinitions.Add(
                new RowDefinition() { Height = new GridLength(24, GridUnitType.Auto)});
            grdAccounts.RowDefinitions.Add(
                new RowDefinition() { Height = new GridLength(24, GridUnitType.Auto) });

            // The one variable is reused for every cell. Each assignment creates a new TextBlock
            // that becomes its own grid child, so reassigning it leaves earlier cells untouched.
            TextBlock _textBox = new TextBlock();
            _textBox.Text = GlobalPref.GetResourceValueResx("TransactionID");
            _textBox.FontWeight = FontWeights.Bold;
            _textBox.HorizontalAlignment = HorizontalAlignment.Left;
            Grid.SetRow(_textBox, 0);
            Grid.SetColumn(_textBox, 0);
            grdAccounts.Children.Add(_textBox);

            _textBox = new TextBlock();
            _textBox.Text = objInfo.TransactionId.ToString();
            _textBox.HorizontalAlignment = HorizontalAlignment.Left;
            Grid.SetRow(_textBox, 0);
            Grid.SetColumn(_textBox, 1);
            grdAccounts.Children.Add(_textBox);

            _textBox = new TextBlock();
            _textBox.Text = GlobalPref.GetResourceValueResx("Link Info");
            _textBox.FontWeight = FontWeights.Bold;
            _textBox.HorizontalAlignment = HorizontalAlignment.Left;
            Grid.SetRow(_textBox, 1);
            Grid.SetColumn(_textBox, 0);
            grdAccounts.Children.Add(_textBox);

            // When LinkStatus is 0, a single bold "Undefined" value fills row 1 and the grid stays
            // at two rows.
            if (objInfo.LinkStatus == 0)
            {
                _textBox = new TextBlock();
                _textBox.Text = GlobalPref.GetResourceValueResx("Undefined");
                _textBox.FontWeight = FontWeights.Bold;
                _textBox.HorizontalAlignment = HorizontalAlignment.Left;
                Grid.SetRow(_textBox, 1);
                Grid.SetColumn(_textBox, 1);
                grdAccounts.Children.Add(_textBox);
            }
            else
            {

                // Each pair in this branch is preceded by a RowDefinitions.Add, so row N exists
                // before cells are placed in it. WPF puts a cell whose row index is past the last
                // definition into the last row, so skipping an Add would stack cells on top of
                // each other.
                grdAccounts.RowDefinitions.Add(
                new RowDefinition() { Height = new GridLength(24, GridUnitType.Auto) });

                _textBox = new TextBlock();
                _textBox.Text = GlobalPref.GetResourceValueResx("Base value");
                _textBox.FontWeight = FontWeights.Bold;
                _textBox.HorizontalAlignment = HorizontalAlignment.Left;
                Grid.SetRow(_textBox, 2);
                Grid.SetColumn(_textBox, 0);
                grdAccounts.Children.Add(_textBox);

                _textBox = new TextBlock();
                // The format string is "N" followed by DecimalsInQty. For example, with
                // DecimalsInQty 2 the format is "N2", and a Base of 1234.5 renders as "1,234.50"
                // under a culture that groups with commas.
                _textBox.Text = objInfo.Base.ToString(string.Format("N{0}", GlobalPref.Pref.DecimalsInQty)); ;
                _textBox.HorizontalAlignment = HorizontalAlignment.Left;
                Grid.SetRow(_textBox, 2);
                Grid.SetColumn(_textBox, 1);
                grdAccounts.Children.Add(_textBox);
                grdAccounts.RowDefinitions.Add(
                            new RowDefinition() { Height = new GridLength(24, GridUnitType.Auto) });

                _textBox = new TextBlock();
                _textBox.Text = GlobalPref.GetResourceValueResx("Consumed value");
                _textBox.FontWeight = FontWeights.Bold;
                _textBox.HorizontalAlignment = HorizontalAlignment.Left;
                Grid.SetRow(_textBox, 3);
                Grid.SetColumn(_textBox, 0);
                grdAccounts.Children.Add(_textBox);

                _textBox = new TextBlock();
                _textBox.Text = objInfo.Consumed.ToString(string.Format("N{0}", GlobalPref.Pref.DecimalsInQty));
                _textBox.HorizontalAlignment = HorizontalAlignment.Left;
                Grid.SetRow(_textBox, 3);
                Grid.SetColumn(_textBox, 1);
                grdAccounts.Children.Add(_textBox);

                grdAccounts.RowDefinitions.Add(
                            new RowDefinition() { Height = new GridLength(24, GridUnitType.Auto) });

                _textBox = new TextBlock();
                _textBox.Text = GlobalPref.GetResourceValueResx("Link status");
                _textBox.FontWeight = FontWeights.Bold;
                _textBox.HorizontalAlignment = HorizontalAlignment.Left;
                Grid.SetRow(_textBox, 4);
                Grid.SetColumn(_textBox, 0);
                grdAccounts.Children.Add(_textBox);

                _textBox = new TextBlock();
                // Status 1 shows OPEN. Any other nonzero status shows CLOSED when ClosedBy is null
                // or empty, and "Manually closed" otherwise; for example, status 2 with ClosedBy
                // "" gives CLOSED. These three strings are literals, not resource lookups.
                _textBox.Text = objInfo.LinkStatus == 1 ? 
                        "OPEN" :
                        (string.IsNullOrEmpty(objInfo.ClosedBy)?"CLOSED":"Manually closed");
                _textBox.HorizontalAlignment = HorizontalAlignment.Left;
                Grid.SetRow(_textBox, 4);
                Grid.SetColumn(_textBox, 1);
                grdAccounts.Children.Add(_textBox);

                // Uses the same ClosedBy test as the status text, so "Manually closed" always
                // comes with the Closed by and Closed on rows, which fill rows 5 and 6.
                if (!string.IsNullOrEmpty(objInfo.ClosedBy))
                {
                    grdAccounts.RowDefinitions.Add(
                                new RowDefinition() { Height = new GridLength(24, GridUnitType.Auto) });

                    _textBox = new TextBlock();
                    _textBox.Text = GlobalPref.GetResourceValueResx("Closed by");
                    _textBox.FontWeight = FontWeights.Bold;
                    _textBox.HorizontalAlignment = HorizontalAlignment.Left;
                    Grid.SetRow(_textBox, 5);
                    Grid.SetColumn(_textBox, 0);
                    grdAccounts.Children.Add(_textBox);

                    _textBox = new TextBlock();
                    _textBox.Text = objInfo.ClosedBy;
                    _textBox.HorizontalAlignment = HorizontalAlignment.Left;
                    Grid.SetRow(_textBox, 5);
                    Grid.SetColumn(_textBox, 1);
                    grdAccounts.Children.Add(_textBox);

                    // The displayed text is the string form of a Date built from CloseDate and
                    // GlobalPref.CalType, joined to CloseTime by a single space, so those two
                    // types' ToString results decide the final format.
                    string sCloseDateTime = new Date(objInfo.CloseDate, GlobalPref.CalType) + " " + objInfo.CloseTime;
                    grdAccounts.RowDefinitions.Add(
                                new RowDefinition() { Height = new GridLength(24, GridUnitType.Auto) });

                    _textBox = new TextBlock();
                    _textBox.Text = GlobalPref.GetResourceValueResx("Closed on");
                    _textBox.FontWeight = FontWeights.Bold;
                    _textBox.HorizontalAlignment = HorizontalAlignment.Left;
                    Grid.SetRow(_textBox, 6);
                    Grid.SetColumn(_textBox, 0);
                    grdAccounts.Children.Add(_textBox);

                    _textBox = new TextBlock();
                    _textBox.Text = sCloseDateTime;
                    _textBox.HorizontalAlignment = HorizontalAlignment.Left;
                    Grid.SetRow(_textBox, 6);
                    Grid.SetColumn(_textBox, 1);
                    grdAccounts.Children.Add(_textBox);

                }


            }

        }
    }
}
