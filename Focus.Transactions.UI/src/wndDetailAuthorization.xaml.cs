/*
 * Shows the approval history of one document header as a stacked list of text rows. When the
 * window loads, it builds a map of label keys to localized texts. It then asks the RD service for
 * the history detail of iHeaderId with that map and passes any entries it gets to SetData. SetData
 * rebuilds the grid from scratch, giving each entry a block of 24-pixel text rows followed by a
 * thin black separator.
 */
using FControls;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using Focus.Transactions.DataStructs;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndDetailAuthorization.xaml
    /// </summary>
    public partial class wndDetailAuthorization : FPopupWindow
    {
        public wndDetailAuthorization()
        {
            InitializeComponent();            
        }

        #region Public Properties
        /// <summary>
        /// Header whose history is fetched; it must be set before the window loads, since the fetch
        /// runs only in the Loaded handler.
        /// </summary>
        public int iHeaderId { get; set; }
        #endregion Public Properties
        
        #region Private Methods
        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Each key is paired with its localized text, and the whole map is passed to the
            // history fetch together with the header id and the calendar type.
            Dictionary<string, string> arrLocale = new Dictionary<string, string>();
            arrLocale.Add("lblCreatedBy", General.GetResourceValueResx("lblCreatedBy"));
            arrLocale.Add("lblModifiedBy", General.GetResourceValueResx("lblModifiedBy"));
            arrLocale.Add("lblCreatedDate", General.GetResourceValueResx("lblCreatedDate"));
            arrLocale.Add("lblModifiedDate", General.GetResourceValueResx("lblModifiedDate"));
            arrLocale.Add("lblRejectedDate", General.GetResourceValueResx("lblRejectedDate"));
            arrLocale.Add("lblApprovalDate", General.GetResourceValueResx("lblApprovalDate"));
            arrLocale.Add("lblRemarks", General.GetResourceValueResx("lblRemarks"));
            arrLocale.Add("lblLevel", General.GetResourceValueResx("lblLevel"));
            ApprovalHistoryDetail[] arrAuthHistory = (ApprovalHistoryDetail[])GlobalPref.CallServeRequestRD(RDMethods.FetchAuthHistoryDetail, iHeaderId, arrLocale, null, GlobalPref.CalType);
            if (arrAuthHistory != null && arrAuthHistory.Length > 0)
            {
                SetData(arrAuthHistory);
            }
        }

        private void SetData(ApprovalHistoryDetail[] oData)
        {
            // Clearing the children and row definitions first lets SetData run again without
            // stacking old rows under new ones.
            grdDetailAuth.Children.Clear();
            grdDetailAuth.RowDefinitions.Clear();
            if (oData != null && oData.Length > 0)
            {
                RowDefinition oRow = null;
                TextBlock txtlabel = null;

                for (int i = 0; i < oData.Length; i++)
                {

                    // Every entry starts with a user row; the date and remarks rows are added only
                    // when those strings are non-empty.
                    txtlabel = getText(oData[i].User);
                    AddRowToGrid(oRow, txtlabel);

                    if (!string.IsNullOrEmpty(oData[i].Date))
                    {
                        txtlabel = getText(oData[i].Date);
                        AddRowToGrid(oRow, txtlabel);
                    }

                    if (!string.IsNullOrEmpty(oData[i].Remarks))
                    {
                        txtlabel = getText(oData[i].Remarks);
                        AddRowToGrid(oRow, txtlabel);
                    }

                    // Status is cast to byte and formatted through the _AuthStatus enum, so it
                    // prints as the enum member's name, or as the number when no member matches.
                    // Entries with a negative Level get no status row.
                    if (oData[i].Level >= 0)
                    {
                        txtlabel = getText(string.Format("{0}", (_AuthStatus)(byte)oData[i].Status));
                        AddRowToGrid(oRow, txtlabel);
                    }

                    StackPanel stp = new StackPanel();
                    stp.Width = 350;
                    stp.Height = 1;
                    stp.Background = new SolidColorBrush(Colors.Black);
                    stp.Orientation = Orientation.Horizontal;

                    // The separator gets its own 2-pixel row holding a 1-pixel black bar 350 wide,
                    // which closes off each entry.
                    oRow = new RowDefinition();
                    oRow.Height = new GridLength(2);
                    grdDetailAuth.RowDefinitions.Add(oRow);
                    Grid.SetRow(stp, grdDetailAuth.RowDefinitions.Count - 1);
                    grdDetailAuth.Children.Add(stp);
                }
            }
        }

        private TextBlock getText(string sText)
        {
            TextBlock txtlabel = new TextBlock()
            {
                Text = sText,
                FontWeight = FontWeights.Normal,
                Margin = new Thickness(25, 0, 0, 0)
            };
            return txtlabel;
        }

        /// <summary>
        /// Appends a 24-pixel row and places the text in it, using the last row index at that
        /// moment. The oRow argument is replaced inside, so the caller's variable is left
        /// unchanged.
        /// </summary>
        private void AddRowToGrid(RowDefinition oRow, TextBlock txtlabel)
        {
            oRow = new RowDefinition();
            oRow.Height = new GridLength(24);
            grdDetailAuth.RowDefinitions.Add(oRow);
            Grid.SetRow(txtlabel, grdDetailAuth.RowDefinitions.Count - 1);
            grdDetailAuth.Children.Add(txtlabel);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }        
        #endregion Private Methods
    }    
}
