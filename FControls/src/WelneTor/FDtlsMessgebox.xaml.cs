/*
 * Shows a modal dialog with a caption, message, help text and one clickable row per option added
 * through AddOption, then reports which row was picked. Options must be added before Show, because
 * Show builds the rows from the stored list and then blocks in ShowDialog. A click stores the
 * row's index and closes the window. Any other close leaves SelectedOption at -1 through the
 * Closing handler.
 */
using FControls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media.Animation;

namespace WelneTor
{
    /// <summary>
    /// Interaction logic for FDtlsMessgebox.xaml
    /// </summary>
    public partial class FDtlsMessgebox : FPopupWindow
    {
        /// <summary>
        /// Holds the picked row index, or -1 after any other close; it reads 0 before the first
        /// close.
        /// </summary>
        int m_iSelectedOption;
        public FDtlsMessgebox()
        {
            InitializeComponent();
            // This handler is what turns a close by title bar or Cancel into -1.
            this.Closing += new System.ComponentModel.CancelEventHandler(FDtlsMessgebox_Closing);
        }

        void FDtlsMessgebox_Closed(object sender, EventArgs e)
        {
            
        }

        void FDtlsMessgebox_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            m_iSelectedOption = -1;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            m_iSelectedOption = -1;
            this.Close();
        }

        /// <summary>
        /// Rows are numbered by their order here. Show does not clear the list, so each AddOption
        /// adds a row for every later Show.
        /// </summary>
        List<CHeaderMessage> m_lstCHeaderMessage = new List<CHeaderMessage>();
        public void Show(String Caption, String Messege, String HelpText ,bool ShowButton,bool ShowIcon)
        {
            // Each entry becomes a control in row i, tagged i. For example, the third option added
            // gets Tag 2, so clicking it makes SelectedOption 2.
            for (int i = 0; i < m_lstCHeaderMessage.Count; i++)
            {
                

                COptionMessageCtrl opt = new COptionMessageCtrl(m_lstCHeaderMessage[i]);
                if (ShowIcon)
                    opt.ImgIcon.Visibility = System.Windows.Visibility.Visible;
                else
                    opt.ImgIcon.Visibility = System.Windows.Visibility.Collapsed;
                opt.Margin = new System.Windows.Thickness(8, 2, 8, 2);
                Grid.SetRow(opt, i);
                opt.Tag = i;
                // This overload picks an option when the mouse button is released.
                opt.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(bt_MouseLeftButtonDown);
                grdContainer.Children.Add(opt);

            }
            this.Title = Caption;
            this.lblMessge.Text = Messege;
            this.lblMessgeHelp.Text = HelpText;
            if (ShowButton)
                btnCancel.Visibility = System.Windows.Visibility.Visible;
            else
                btnCancel.Visibility = System.Windows.Visibility.Collapsed;
            // ShowDialog blocks until the window closes, so SelectedOption is final when Show
            // returns.
            this.ShowDialog();
            
        }
        public void Show(String Caption, String Messege, String HelpText)
        {
            // This overload always hides icons and Cancel, and it reacts to the mouse press rather
            // than the release.
            bool ShowButton = false;
            bool ShowIcon = false;
            for (int i = 0; i < m_lstCHeaderMessage.Count; i++)
            {


                COptionMessageCtrl opt = new COptionMessageCtrl(m_lstCHeaderMessage[i]);
                if (ShowIcon)
                    opt.ImgIcon.Visibility = System.Windows.Visibility.Visible;
                else
                    opt.ImgIcon.Visibility = System.Windows.Visibility.Collapsed;
                opt.Margin = new System.Windows.Thickness(8, 2, 8, 2);
                Grid.SetRow(opt, i);
                opt.Tag = i;
                opt.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(bt_MouseLeftButtonDown);
                grdContainer.Children.Add(opt);

            }
            this.Title = Caption;
            this.lblMessge.Text = Messege;
            this.lblMessgeHelp.Text = HelpText;
            if (ShowButton)
                btnCancel.Visibility = System.Windows.Visibility.Visible;
            else
                btnCancel.Visibility = System.Windows.Visibility.Collapsed;
            this.ShowDialog();

        }

        public int SelectedOption
        {
            get { return m_iSelectedOption; }
        }

        void bt_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)sender;
            // Tag holds the row index that was set in Show.
            m_iSelectedOption = Convert.ToInt32(fe.Tag);
            // Detaching first stops the Closing handler from overwriting the index with -1.
            // Re-attaching afterwards keeps later closes reporting -1.
            this.Closing -= new System.ComponentModel.CancelEventHandler(FDtlsMessgebox_Closing);
            this.Close();
            this.Closing += new System.ComponentModel.CancelEventHandler(FDtlsMessgebox_Closing);
        }


        /// <summary>
        /// Must be called before Show, since the rows are built only when Show runs.
        /// </summary>
        public void AddOption(String Option, String Messege)
        {
            m_lstCHeaderMessage.Add(new CHeaderMessage(Option, Messege));
        }

      
    }
}
