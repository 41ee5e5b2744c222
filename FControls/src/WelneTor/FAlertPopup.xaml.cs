/*
 * Shows a stack of dismissible text notices inside the grdMain grid, one row per notice. ShowAlert
 * builds each notice as a bordered grid holding an optional bold title, an underlined clickable
 * text and a close button. It places the notice in the next row and starts a timer that removes it
 * after INTERVAL seconds. Closing by button or by timer follows the same steps: remove the child
 * at the notice's index, shift the stored indices and row numbers of later notices down by one,
 * drop the row definition and decrement m_iCurrentRow. Each change then animates grdMain's height
 * to m_iCurrentRow times m_dHeight, and clicking a notice's text raises HyperLinkClick.
 */
using FControls;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Size = System.Windows.Size;

namespace WelneTor
{
    /// <summary>
    /// Interaction logic for FAlertPopup.xaml
    /// </summary>
    public partial class FAlertPopup : UserControl
    {
        Grid grdconteiner = null;
        /// <summary>
        /// Shared by every instance because it is static; UserControl_Loaded replaces it with the
        /// control's Width, and ShowAlert wraps any text measured wider than it.
        /// </summary>
        static double m_dThresholdWidth = 250;
        /// <summary>
        /// Lifetime of each notice in seconds for the DispatcherTimer in ShowAlert; dt_Tick
        /// compares the timer interval against this many ticks.
        /// </summary>
        const int INTERVAL = 5;
        /// <summary>
        /// Only the objTag of the most recent ShowAlert call is kept, because each call overwrites
        /// it.
        /// </summary>
        private object m_tag;
        public object TagObject
        {
            get
            {
                return this.m_tag;
            }
        }
        public UIElement PlacementTarget { get; set; }
        /// <summary>
        /// Height allotted per notice when BeginAnimation computes the target height of grdMain.
        /// </summary>
        private Double m_dHeight = 60;
        /// <summary>
        /// m_iCurrentRow is both the number of notices shown and the row index the next notice
        /// takes; both close paths decrement it, but never below zero.
        /// </summary>
        int i, m_iCurrentRow;

        public FAlertPopup()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Because the field is static, the Width of the most recently loaded instance becomes
            // the wrap threshold for all instances.
            m_dThresholdWidth = Width;
        }

        public void ShowAlert(string strTitle, string strText, object objTag)
        {
            this.m_tag = objTag;
            // Each notice gets its own Auto-height row in grdMain, so the row count tracks the
            // notice count.
            RowDefinition objRow = new RowDefinition();
            objRow.Height = new GridLength(0, GridUnitType.Auto);
            grdMain.RowDefinitions.Add(objRow);
            TextBlock txtHeader = null;
            if (!string.IsNullOrEmpty(strTitle))
            {
                txtHeader = new TextBlock();
                txtHeader.FontWeight = FontWeights.DemiBold;
                txtHeader.VerticalAlignment = VerticalAlignment.Bottom;
                txtHeader.Text = strTitle;
            }

            Size objSize = MeasureString(strText);
            // Example: with a threshold of 250 and a measured width of 620, iRowCount is 2 plus 1
            // for the remainder, so 3, and a 90-character text gets two line breaks inserted at
            // positions 30 and 60 of the growing string; the popup then becomes 300 wide. Narrower
            // text keeps one line, and the popup takes its measured width plus 50.
            if (objSize.Width > m_dThresholdWidth)
            {
                int iRowCount = (int)(objSize.Width / m_dThresholdWidth) + (objSize.Width % m_dThresholdWidth == 0 ? 0 : 1);
                int iSplitWidth = strText.Length / iRowCount;
                for (int j = 1; j < iRowCount; j++)
                {
                    strText = strText.Insert(j * iSplitWidth, "\r\n");
                }
                Width = m_dThresholdWidth + 50;
            }
            else
                Width = objSize.Width + 50;


            TextBlock txtLink = new TextBlock();
            txtLink.VerticalAlignment = VerticalAlignment.Top;
            txtLink.Text = strText;
            txtLink.TextWrapping = TextWrapping.Wrap;
            txtLink.Cursor = System.Windows.Input.Cursors.Hand;
            txtLink.TextDecorations = TextDecorations.Underline;
            txtLink.Foreground = Brushes.Blue;
            // Text clicks are forwarded through txtLink_MouseDown to HyperLinkClick subscribers.
            txtLink.MouseDown += new System.Windows.Input.MouseButtonEventHandler(txtLink_MouseDown);
            Button btnClose = new Button();
            btnClose.Height = 20;
            btnClose.Width = 20;
            btnClose.Background = Brushes.Transparent;
            btnClose.BorderBrush = Brushes.Transparent;
            btnClose.BorderThickness = new Thickness(0);
            btnClose.Click += new RoutedEventHandler(btnclose_Click);
            // The tag equals both the row and the grdMain child index, which btnclose_Click relies
            // on; both close paths decrement it for later notices so it stays in step.
            btnClose.Tag = m_iCurrentRow; //// Keep track of index
            btnClose.VerticalAlignment = VerticalAlignment.Top;
            btnClose.HorizontalAlignment = HorizontalAlignment.Right;

            //// Add image
            BitmapImage myImage = new BitmapImage();
            myImage.BeginInit();
            // The icon shows only if this resource is built into the FControls assembly.
            myImage.UriSource = new Uri("pack://application:,,,/FControls;component/Resources/g_close.png");
            myImage.EndInit();

            Image myImg = new Image();
            myImg.Source = myImage;
            btnClose.Content = myImg;
            
            //// Create grid conteiner and add Textbox and close button in it
            grdconteiner = new Grid();
            // Width was just set above, so the inner grid matches the popup width.
            grdconteiner.Width = this.Width;

            if (!string.IsNullOrEmpty(strTitle))
            {
                RowDefinition rd = new RowDefinition();
                rd.Height = new GridLength(20, GridUnitType.Pixel);
                rd = new RowDefinition();
                grdconteiner.RowDefinitions.Add(rd);
            }
            RowDefinition row = new RowDefinition();
            row.Height = new GridLength(5, GridUnitType.Pixel);
            row = new RowDefinition();
            grdconteiner.RowDefinitions.Add(row);
            row.Height = new GridLength(1, GridUnitType.Star);
            row = new RowDefinition();
            grdconteiner.RowDefinitions.Add(row);
            row.Height = new GridLength(5, GridUnitType.Pixel);
            row = new RowDefinition();
            grdconteiner.RowDefinitions.Add(row);

            // Five columns result: 5, 24 and 5 pixels, then a star column at index 3 for the text
            // and a 20-pixel column at index 4 for the close button.
            ColumnDefinition col = new ColumnDefinition();
            col = new ColumnDefinition();
            col.Width = new GridLength(5, GridUnitType.Pixel);
            grdconteiner.ColumnDefinitions.Add(col);

            col = new ColumnDefinition();
            col.Width = new GridLength(24, GridUnitType.Pixel);
            grdconteiner.ColumnDefinitions.Add(col);

            col = new ColumnDefinition();
            col.Width = new GridLength(5, GridUnitType.Pixel);
            grdconteiner.ColumnDefinitions.Add(col);

            col = new ColumnDefinition();
            col.Width = new GridLength(1, GridUnitType.Star);
            grdconteiner.ColumnDefinitions.Add(col);

            col = new ColumnDefinition();
            col.Width = new GridLength(20, GridUnitType.Pixel);
            grdconteiner.ColumnDefinitions.Add(col);

            if (!string.IsNullOrEmpty(strTitle))
            {
                Grid.SetRow(txtHeader, 0);
                Grid.SetColumn(txtHeader, 3);
                grdconteiner.Children.Add(txtHeader);
                Grid.SetRow(txtLink, 1);
                Grid.SetColumn(txtLink, 3);
                grdconteiner.Children.Add(txtLink);
            }
            else
            {
                Grid.SetRow(txtLink, 0);
                Grid.SetColumn(txtLink, 3);
                grdconteiner.Children.Add(txtLink);
            }
            // The close button must remain the container's last child, because btnclose_Click and
            // closepop find it at Children.Count - 1 to renumber its Tag.
            Grid.SetRow(btnClose, 0);
            Grid.SetColumn(btnClose, 4);
            grdconteiner.Children.Add(btnClose);

            //// Add border
            grdconteiner.Background = Brushes.White;
            Border bd = new Border();
            bd.BorderThickness = new Thickness(1.5);
            bd.BorderBrush = Brushes.Gray;
            bd.Child = grdconteiner;
            bd.Tag = m_iCurrentRow;
            Grid grdBorder = new Grid();
            grdBorder.Children.Add(bd);
            grdMain.Children.Add(grdBorder);
            // The post-increment places this notice in the current row and advances the counter
            // before BeginAnimation, so the target height includes the new notice.
            Grid.SetRow(grdBorder, m_iCurrentRow++);

            BeginAnimation();

            //// Hide popup after 5secs
            DispatcherTimer dt = new DispatcherTimer() {
                Interval = TimeSpan.FromSeconds(INTERVAL),
                Tag = grdBorder
            };

            // The timer's Tag holds grdBorder, so dt_Tick can find the notice by reference even
            // after earlier closes have shifted its index.
            dt.Tick += new EventHandler(dt_Tick);
            dt.Start();

        }

        private void btnclose_Click(object sender, RoutedEventArgs e)
        {
            // Assumes grdMain holds only notice grids in row order, so the Tag is also the child
            // index.
            int k = Convert.ToInt32((sender as Button).Tag); ////Get iIndex
            grdMain.Children.RemoveAt(k);
            // Each later notice moves up one slot: its close button Tag drops by one and its
            // Grid.Row is reset to its new child position. Example: closing index 1 of 3 leaves
            // the old index 2 at index 1 with Tag 1.
            for (int i = k; i < grdMain.Children.Count; i++)
            {
                Grid objGrd = grdMain.Children[i] as Grid;
                Int32 h = Convert.ToInt32((((objGrd.Children[0] as Border).Child as Grid).Children[((objGrd.Children[0] as Border).Child as Grid).Children.Count - 1] as Button).Tag); ////Get iIndex
                (((objGrd.Children[0] as Border).Child as Grid).Children[((objGrd.Children[0] as Border).Child as Grid).Children.Count - 1] as Button).Tag = h - 1;
                Grid.SetRow(grdMain.Children[i] as Grid, i);//get the row index from its reletive position.

            }
            // Removing row k keeps exactly one row definition per remaining notice.
            grdMain.RowDefinitions.RemoveAt(k);

            if (m_iCurrentRow > 0)
            {
                m_iCurrentRow--;
            }
            // Animates grdMain to the new, smaller total height.
            BeginAnimation();
        }

        void txtLink_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Nothing happens if no handler is attached; handlers receive the clicked TextBlock as
            // sender.
            if (HyperLinkClick != null)
            {
                HyperLinkClick(sender, e);
            }
        }

        void dt_Tick(object sender, EventArgs e)
        {
            // The interval set in ShowAlert is 5 seconds, far more than 5 ticks, so this test
            // passes for those timers.
            if ((sender as DispatcherTimer).Interval >= TimeSpan.FromTicks(INTERVAL))
            {
                // Closes this timer's own notice if it is still shown. The timer is
                // then stopped, so each timer removes at most one notice.
                int iIndex = grdMain.Children.IndexOf((sender as DispatcherTimer).Tag as UIElement);
                // IndexOf returns -1 when the close button has already removed this notice, and
                // then nothing is closed.
                if (iIndex >= 0)
                    closepop(iIndex);
                (sender as DispatcherTimer).Stop();
            }
        }

        private void closepop(int this_row)
        {
            int m = this_row;
            // Guards against an empty grid; the steps below match btnclose_Click, with this_row
            // taken from the timer's lookup instead of a button Tag.
            if (grdMain.Children.Count > 0)
            {
                grdMain.Children.RemoveAt(m);
                for (int i = m; i < grdMain.Children.Count; i++)
                {
                    Grid objGrd = grdMain.Children[i] as Grid;
                    Int32 h = Convert.ToInt32((((objGrd.Children[0] as Border).Child as Grid).Children[((objGrd.Children[0] as Border).Child as Grid).Children.Count - 1] as Button).Tag); ////Get iIndex
                    (((objGrd.Children[0] as Border).Child as Grid).Children[((objGrd.Children[0] as Border).Child as Grid).Children.Count - 1] as Button).Tag = h - 1;
                    Grid.SetRow(grdMain.Children[i] as Grid, i);//get the row index from its reletive position.

                }
                grdMain.RowDefinitions.RemoveAt(m);

                if (m_iCurrentRow > 0)
                {
                    m_iCurrentRow--;
                }
                BeginAnimation();
            }
        }

        private void BeginAnimation()
        {

            DoubleAnimation da = new DoubleAnimation();
            // Starting from ActualHeight lets a new animation continue from the height a running
            // one has reached.
            da.From = grdMain.ActualHeight;
            // Example: three notices give a target of 3 * 60 = 180.
            da.To = m_iCurrentRow * m_dHeight;
            da.Duration = TimeSpan.FromSeconds(0.5);
            Storyboard sb = new Storyboard();
            sb.Children.Add(da);

            i = i + 1;
            // sb.Begin(grdMain) resolves this target name in grdMain's name scope.
            Storyboard.SetTargetName(da, "grdMain");
            Storyboard.SetTargetProperty(da, new PropertyPath(Grid.HeightProperty));
            sb.Begin(grdMain);
        }

        private Size MeasureString(string strText)
        {
            // Measures the text as a single line in Segoe UI at size 12.
            FormattedText ft = new FormattedText(strText, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(new FontFamily("Segoe UI"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), 12, Brushes.Black);

            // Adds 20 of padding with a floor of 100, and the height is fixed at 25. Example: a
            // 40-wide text gives 100, and a 300-wide text gives 320.
            return new Size(ft.Width + 20 < 100 ? 100 : ft.Width + 20, 25);
        }

        /// <summary>
        /// Raised from txtLink_MouseDown on a mouse press over any notice's text.
        /// </summary>
        public event Click HyperLinkClick;


    }
}
