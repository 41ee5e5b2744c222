/*
 * A WPF user control that shows two sets of named figures, a detailed set and a summary set, as
 * bordered grids of labels and swaps between them with a fade-and-blur transition when clicked.
 * The DetailMode and SummaryMode dependency properties store their arrays and drop any labels
 * already built. On the first Loaded event, LoadGrid builds the detail grid and then the summary
 * grid, so the summary grid ends up showing. SetValue writes numbers into the value labels that
 * were built, formatted with a culture taken from the application preference. The arrays must be
 * set before the control loads, or before Reload is called, for any labels to exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Focus.Common.DataStructs;
using Transitionals;
using Transitionals.Controls;
using Transitionals.Transitions;
using System.Globalization;

namespace FControls
{
    /// <summary>
	/// Interaction logic for VoucherInfoPanel.xaml
	/// </summary>

    public partial class VoucherInfoPanel : UserControl
    {
        #region Delegates

        /// <summary>
        /// Signature of the ControlLoaded event, which is raised after both grids are built.
        /// </summary>
        public delegate void LoadedEventHandler(object sender, LoadedEventArgs e);

        #endregion

        #region Constructor

        /// <summary>
        /// One record per value label built, holding a reference to that label. A non-empty list
        /// also tells LoadUniformGrid that the grid is already built.
        /// </summary>
        List<SummaryInfoData> m_lstDetailCtrl = new List<SummaryInfoData>();
        List<SummaryInfoData> m_lstSummaryCtrl = new List<SummaryInfoData>();
        /// <summary>
        /// Keeps UserControl_Loaded from building twice, because WPF raises Loaded again each time
        /// the control re-enters the visual tree.
        /// </summary>
        bool m_bLoaded = false;
        Grid grdDetailed = new Grid();
        Grid grdSummary = new Grid();
        SummaryInfoData[] arrDetailMode, arrSummary;
        TransitionElement TransitionBox = new TransitionElement();
        FadeAndBlurTransition flip = new FadeAndBlurTransition();
        /// <summary>
        /// Heights applied by Toggle. Each one is filled from the build of the opposite grid, and
        /// Toggle reads them in the matching crossed way.
        /// </summary>
        double m_grdSummaryHeight, m_grdDetailHeight;
        CultureInfo m_objCulture;

        public VoucherInfoPanel()
        {
            // The transition is assigned before InitializeComponent. grdMain exists only after
            // InitializeComponent, so the box is added to it afterwards.
            TransitionBox.Transition = flip;
            this.InitializeComponent();

            TransitionBox.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(TransitionBox_PreviewMouseLeftButtonDown);
            grdMain.Children.Add(TransitionBox);

            if (Application.Current != null && Application.Current.Properties["Pref"] != null)
            {
                // A NumericSeparator of 0 selects hi-IN grouping. With 2 decimals, 1234567.5
                // becomes "12,34,567.50"; any other value gives en-US, "1,234,567.50".
                string strCulture = ((GeneralPreference)Application.Current.Properties["Pref"]).NumericSeparator == 0 ? "hi-IN" : "en-US";
                m_objCulture = new CultureInfo(strCulture);
            }
            else
            {
                // Without a running application or a "Pref" entry, en-US formatting is used.
                m_objCulture = new CultureInfo("en-US");
            }
        }

        #endregion

        #region Event Handlers

        #region TransitionBox_PreviewMouseLeftButtonDown

        void TransitionBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {}

        #endregion

        #region DetailedPropertyChanged

        /// <summary>
        /// The backing array is stored and the old controls are dropped; the grid is not rebuilt until LoadGrid runs.
        /// </summary>
        protected static void DetailedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as VoucherInfoPanel).arrDetailMode = (SummaryInfoData[])e.NewValue;
            (sender as VoucherInfoPanel).m_lstDetailCtrl.Clear();
            (sender as VoucherInfoPanel).grdDetailed.Children.Clear();
        }

        #endregion

        #region SummaryPropertyChanged

        /// <summary>
        /// Same as the detail callback, for the summary array: the new array is stored and the old
        /// labels are cleared until the next build.
        /// </summary>
        protected static void SummaryPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as VoucherInfoPanel).arrSummary = (SummaryInfoData[])e.NewValue;
            (sender as VoucherInfoPanel).m_lstSummaryCtrl.Clear();
            (sender as VoucherInfoPanel).grdSummary.Children.Clear();
        }

        #endregion

        #region LoadUniformGrid

        /// <summary>
        /// Builds either the detail grid or the summary grid. Each item gets three cells: a name
        /// label, a value label and a one-pixel separator. At most five items fit in a row.
        /// </summary>
        private void LoadUniformGrid(bool bDetailed)
        {
            //If already loaded close the function.
            if (bDetailed && m_lstDetailCtrl.Count > 0) return;
            else if (!bDetailed && m_lstSummaryCtrl.Count > 0) return;

            // i is the cell column and j is the cell row within grdInner.
            int i = 0, j = 0;

            Grid grdInner = new Grid();
            RowDefinition row;
            ColumnDefinition column;
            SummaryInfoData[] arrData = bDetailed ? arrDetailMode : arrSummary;
            string strPrefix = bDetailed ? "Dtl" : "Summ";

            // A null array leaves nothing built, and the control's height is left as it was.
            if (arrData == null)
            {
                return;
            }

            // Rows are only defined when more than five items must wrap. With five items or fewer,
            // everything sits in one implicit row.
            if (arrData.Length > 5)
            {
                row = new RowDefinition();
                row.Height = new GridLength(24, GridUnitType.Auto);
                grdInner.RowDefinitions.Add(row);
            }

            Border brdr = new Border();

            for (int k = 0; k < arrData.Length; k++)
            {
                for (int l = 0; l < 3; l++)
                {
                    column = new ColumnDefinition();

                    Label lbl = new Label();

                    if (l == 0)
                    {
                        lbl.Content = arrData[k].Name + " :";

                        // The Auto unit makes the name column size to its content.
                        column.Width = new GridLength(lbl.Content.ToString().Length * 8, GridUnitType.Auto);

                        if (arrData[k].Effect == 0) lbl.Foreground = System.Windows.Media.Brushes.DarkGreen;
                        else if (arrData[k].Effect == 1) lbl.Foreground = System.Windows.Media.Brushes.Red;
                    }
                    else if (l == 1)
                    {
                        // Value labels are named by prefix and index, for example "Dtl3". SetValue
                        // finds them through the list records, not by this name.
                        lbl.Name = strPrefix + k.ToString();
                        lbl.FontWeight = FontWeights.Bold;
                        // Initial text is zero with the item's decimal count. For example,
                        // "{0:f2}" gives 0.00 in the current thread culture.
                        lbl.Content = string.Format("{0:f" + arrData[k].NoDecimals + "}", decimal.Zero);
                        column.Width = new GridLength(120);

                        if (bDetailed)
                            m_lstDetailCtrl.Add(new SummaryInfoData(arrData[k].ID, arrData[k].Name, decimal.Zero, arrData[k].NoDecimals, lbl));
                        else
                            m_lstSummaryCtrl.Add(new SummaryInfoData(arrData[k].ID, arrData[k].Name, decimal.Zero, arrData[k].NoDecimals, lbl));

                        if (arrData[k].Effect == 0) lbl.Foreground = System.Windows.Media.Brushes.DarkGreen;
                        else if (arrData[k].Effect == 1) lbl.Foreground = System.Windows.Media.Brushes.Red;
                    }
                    else if (l == 2)
                    {
                        lbl.Content = "";
                        lbl.Background = System.Windows.Media.Brushes.DarkGray;
                        lbl.Width = 1;
                        column.Width = new GridLength(10);
                    }

                    // Caps the grid at 15 column definitions, which is five items of three cells
                    // each.
                    if (grdInner.ColumnDefinitions.Count < (5 * 3))
                    {
                        grdInner.ColumnDefinitions.Add(column);
                    }

                    grdInner.Children.Add(lbl);

                    Grid.SetColumn(lbl, i);
                    Grid.SetRow(lbl, j);

                    i += 1;
                    // Wraps to a new row after every 15 cells. With 7 items (21 cells), one row is
                    // added up front and a second after cell 15, so there are 2 rows and the
                    // height is 56. With 10 items, a third, empty row is added after cell 30.
                    if ((i % 15 == 0) && (arrData.Length > 5))
                    {
                        j += 1;
                        i = 0;

                        row = new RowDefinition();
                        row.Height = new GridLength(24, GridUnitType.Auto);
                        grdInner.RowDefinitions.Add(row);
                    }
                }

                // The single border wraps grdInner. An empty array leaves the border childless,
                // and the height becomes 28.
                brdr.BorderThickness = new Thickness(1);
                brdr.BorderBrush = this.TryFindResource("brushStatusPanelBorder") as SolidColorBrush;
                brdr.Child = grdInner;
            }

            // Whichever grid is built last becomes the visible content, and its Name is what
            // Toggle checks.
            if (bDetailed)
            {
                grdDetailed.Children.Add(brdr);
                grdDetailed.Name = "Detail";
                TransitionBox.Content = grdDetailed;
            }
            else
            {
                grdSummary.Children.Add(brdr);
                grdSummary.Name = "Summary";
                TransitionBox.Content = grdSummary;
            }

            // The height is 28 per defined row, or 28 when there are no row definitions.
            TransitionBox.Height = (grdInner.RowDefinitions.Count > 0 ? grdInner.RowDefinitions.Count * 28 : 28);
            grdMain.Height = TransitionBox.Height;

            if (bDetailed)
                m_grdSummaryHeight = TransitionBox.Height;
            else
                m_grdDetailHeight = TransitionBox.Height;
        }

        #endregion

        #region LoadGrid

        /// <summary>
        /// Loads the detailed and summarized arrays into uniform grids.
        /// </summary>
        private void LoadGrid()
        {
            LoadUniformGrid(true);
            LoadUniformGrid(false);
        }

        #endregion

        #endregion

        #region Public Members

        #region DetailMode

        public SummaryInfoData[] DetailMode
        {
            get { return (SummaryInfoData[])this.GetValue(DetailedProperty); }
            set
            {
                this.SetValue(DetailedProperty, value);
            }
        }

        #endregion

        #region SummaryMode

        public SummaryInfoData[] SummaryMode
        {
            get { return (SummaryInfoData[])this.GetValue(SummaryProperty); }
            set { this.SetValue(SummaryProperty, value); }
        }

        #endregion

        #region SetValue

        /// <summary>
        /// Writes dVal into the first value label whose record matches both strText and iId.
        /// Nothing happens if the grid has not been built or nothing matches. The number uses N
        /// formatting with the item's decimal count and the culture chosen in the constructor.
        /// </summary>
        public void SetValue(bool bSummary, int iId, string strText, decimal dVal)
        {
            SummaryInfoData[] arrTemp = null;

            if (bSummary)
            {
                arrTemp = m_lstSummaryCtrl.Where(p => p.Name == strText && p.ID == iId).ToArray();
            }
            else
            {
                arrTemp = m_lstDetailCtrl.Where(p => p.Name == strText && p.ID == iId).ToArray();
            }

            if (arrTemp.Length > 0)
            {
                (arrTemp[0].Tag as Label).Content = Convert.ToDecimal(dVal).ToString(string.Format("N{0}", arrTemp[0].NoDecimals), m_objCulture);
            }
        }

        #endregion

        #region Reload

        /// <summary>
        /// Rebuilds only the grids whose label lists were cleared by a property change. Grids that
        /// are already built return at once.
        /// </summary>
        public void Reload()
        {
            LoadGrid();
        }

        #endregion

        #endregion

        #region Events

        #region ControlLoaded

        public event LoadedEventHandler ControlLoaded;

        public class LoadedEventArgs : EventArgs
        {
        }

        /// <summary>
        /// Raises ControlLoaded and ignores any exception a handler throws.
        /// </summary>
        public void OnControlLoaded(LoadedEventArgs e)
        {
            if (ControlLoaded != null)
            {
                try
                {
                    ControlLoaded(this, e);
                }
                catch { }
            }
        }

        #endregion

        #endregion

        #region Event Handlers

        #region UserControl_Loaded

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The grids are built on the first load only. Later rebuilds go through Reload.
            if (m_bLoaded) return;
            m_bLoaded = true;

            // Load the detailed and summary grids
            LoadGrid();

            if (ControlLoaded != null)
            {
                // Raised directly with the Loaded sender rather than through OnControlLoaded, so
                // exceptions from handlers are not caught here.
                ControlLoaded(sender, new LoadedEventArgs());
            }
        }

        #endregion

        #region grdMain_PreviewMouseLeftButtonUp

        private void grdMain_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Toggle();
        }

        #endregion

        #region Toggle

        /// <summary>
        /// Swaps between the summary grid and the detail grid. It stays on the current grid if the
        /// other array is null or empty. Toggling before any grid is built does nothing.
        /// </summary>
        public void Toggle()
        {
            if (TransitionBox.Content == null)
                return;

            string strControlName = (TransitionBox.Content as Grid).Name;

            if (strControlName == "Summary")
                if (arrDetailMode == null || arrDetailMode.Length == 0)
                    return;

            if (strControlName == "Detail")
                if (arrSummary == null || arrSummary.Length == 0)
                    return;

            TransitionBox.Content = strControlName == "Detail" ? grdSummary : grdDetailed;
            // When moving to the summary grid, m_grdDetailHeight is applied, which LoadUniformGrid
            // filled from the summary build. The reverse holds for the detail grid.
            TransitionBox.Height = grdMain.Height = strControlName == "Detail" ? m_grdDetailHeight : m_grdSummaryHeight;
        }

        #endregion

        #endregion

#region Dependency properties
        /// <summary>
        /// Detailed property of vouchers initializer in V.Info panel of voucher entry screen.
        /// </summary>
        public static readonly DependencyProperty DetailedProperty = DependencyProperty.Register("DetailMode", typeof(SummaryInfoData[]), typeof(VoucherInfoPanel), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(DetailedPropertyChanged)));

        /// <summary>
        /// Summary property of vouchers initializer in V.Info panel on voucher entry screen
        /// </summary>
        public static readonly DependencyProperty SummaryProperty = DependencyProperty.Register("SummaryMode", typeof(SummaryInfoData[]), typeof(VoucherInfoPanel), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(SummaryPropertyChanged)));
#endregion
    }
}
