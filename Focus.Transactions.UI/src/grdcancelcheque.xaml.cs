/*
 * Lets a user cancel one unused cheque number of a bank account. When the bank picker loses focus,
 * opBank_LostFocus fetches the account's cheque series and keeps the bounds of the first active
 * one in m_FromChequeNo and m_ToChequeNo. When the cheque box loses focus,
 * txtChequeNumber_LostFocus checks the number against those bounds and asks the server whether it
 * is in use. Only a free number enables the Cancel button, and btnCancel_Click sends the account
 * and number saved by that check. Before any series is loaded both bounds are 0, so only the text
 * "0" passes the range test.
 */
using System;
using FControls;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.TranSettings.DataStructs;
using System.Data.SqlTypes;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for grdCancelCheque.xaml
    /// </summary>
    public partial class grdCancelCheque : Grid, ITabMdi
    {
        /// <summary>
        /// Account id taken in txtChequeNumber_LostFocus; btnCancel_Click sends it, and
        /// opBank_LostFocus compares against it to decide whether the Cancel button must be
        /// disabled.
        /// </summary>
        int m_iAccountId = 0;
        /// <summary>
        /// Inclusive bounds of the active series, set by opBank_LostFocus and reset to 0 when the
        /// bank picker loses focus again.
        /// </summary>
        int m_FromChequeNo = 0;
        int m_ToChequeNo = 0;
        /// <summary>
        /// Trimmed cheque text from the last check; btnCancel_Click sends this value, not the live
        /// text box.
        /// </summary>
        string m_strChequeNumber = string.Empty;

        public grdCancelCheque()
        {
            InitializeComponent();

            //Filtered the bank Account 
            opBank.Filter = string.Format("a.iAccountType={0}", 2);

        }

        /// <summary>
        /// Both ends of the range count, so with From 100 and To 150, numbers 100 and 150 both pass
        /// while 99 and 151 fail. Text that is not a whole number within Int32 returns false.
        /// </summary>
        private bool ValidateChequeNo(string strChequeNo)
        {
            int iChequeNo;
            // TryParse rejects empty, decimal and out-of-range text, so "12a" or "3000000000"
            // returns false before the range test.
            if (!int.TryParse(strChequeNo, out iChequeNo))
            {
                return false;
            }
            if (iChequeNo >= m_FromChequeNo && iChequeNo <= m_ToChequeNo)    //Validate no Series Wise
            {
                return true;
            }
            return false;
        }

        private void CreateColumnsRgrid()
        {

        }

        private void Clear()
        {       
            txtChequeNumber.Text = string.Empty;
            opBank.SelectedID = -1;
            btnCancel.IsEnabled = false;
            m_FromChequeNo = 0;
            lblChequeSeries.Content = string.Empty;
        }

        private void txtChequeNumber1_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void txtChequeNumber_LostFocus(object sender, RoutedEventArgs e)
        {
            int iResult = 0;
            m_strChequeNumber = txtChequeNumber.Text.Trim();
            // Disabled first so every failing path below leaves it off; only the free-number
            // branch turns it back on and returns early.
            btnCancel.IsEnabled = false;
            m_iAccountId = opBank.SelectedID;

            if (m_iAccountId > 0 && m_strChequeNumber != string.Empty)
            {
                if (ValidateChequeNo(m_strChequeNumber))
                {
                    //Checking ChequeNo Used in Transaction 
                    iResult = (int)GlobalPref.CallServeRequest(TransMethods.IsChequeNoInTransaction, m_strChequeNumber, m_iAccountId).ReturnData;

                    // Server codes are read as: 0 free, -2 already cancelled, -1 lookup error, 1
                    // or more in use by a transaction; any other negative, such as -5, gets the
                    // lookup-error message from the final branch.
                    if (iResult == 0)
                    {
                        btnCancel.IsEnabled = true;
                        return;
                    }
                    else if (iResult == -2)
                    {
                        General.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Error, "Cheque number has been canceled");
                    }
                    else if (iResult == -1)
                    {
                        General.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Error, "Error while getting cheque no data, see ChequeLog file for more detail.");
                    }
                    else
                    {
                        General.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Error, iResult >= 1 ? "Cheque number is used in transaction" : "Error while getting cheque no data, see ChequeLog file for more detail.");
                    }
                    btnCancel.IsEnabled = false;
                }
                else //Cheque no is not in range of cheque no defined
                {
                    General.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Error, "Cheque number is not in range of cheuqe series");
                }
            }
            else
            {
                General.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Error, "Account and Cheque number mut not be empty");
            }
        }

        /// <summary>
        /// Cancel Cheque number
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is sent until a cheque number has been checked at least once.
            if (m_strChequeNumber != string.Empty)
            {
                if ((bool)GlobalPref.CallServeRequest(TransMethods.SaveCancelCheque, m_iAccountId, m_strChequeNumber).ReturnData)
                {
                    General.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Success, "Data saved successfully");
                    // Clear empties the inputs and disables Cancel, so the same number cannot be
                    // sent twice in a row.
                    Clear();
                }
                else
                {
                    General.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Error, "Error occured while saving");
                }
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The casts need this grid to sit directly inside an FMDITabItem whose parent is an
            // FMDITab; any other host throws InvalidCastException.
            FMDITabItem tabForm = (FControls.FMDITabItem)this.Parent;
            ((FMDITab)((FMDITabItem)this.Parent).Parent).RemoveTabItem(tabForm);
            // Underscores in the tab header are turned into spaces and the text is trimmed before
            // it is passed on.
            GlobalPref.StatusBar.OpenDocument(tabForm.Header.ToString().Replace('_', ' ').Trim(), true);
        }

        #region ITabMdi Members

        public event Focus.Common.DataStructs.Closing CloseInitiated;

        public event Focus.Common.DataStructs.Stretching StretchInitiated;

        public string UniqueTabName
        {
            
            get { return "wndBarCodeGenerator"; }
        }

        public string Title
        {
            get
            {
                return "Bar Code Definition";
            }
            set
            {
            }
        }
        #endregion

        private void opBank_LostFocus(object sender, RoutedEventArgs e)
        {
            Focus.Transactions.DataStructs.ChequeSeriesDefinition objchqdefn = null;

            // Bounds and label are reset before the lookup, so an account with no active series
            // leaves 0 to 0 and an empty label.
            m_FromChequeNo = m_ToChequeNo = 0;
            lblChequeSeries.Content = string.Empty;
            // Cancel stays enabled only while the picker still holds the account that the last
            // cheque check used.
            if (opBank.SelectedID != m_iAccountId)
            {
                btnCancel.IsEnabled = false;
            }

            if (opBank.SelectedID > 0)
            {
                objchqdefn = (Focus.Transactions.DataStructs.ChequeSeriesDefinition)GlobalPref.CallServeRequest(TransMethods.GetChequeSeries, opBank.SelectedID).ReturnData;
                if (objchqdefn != null && objchqdefn.ChequeSeries != null && objchqdefn.ChequeSeries.Length > 0)
                {
                    // The first active series in array order is used and the loop stops; any later
                    // active series is ignored.
                    for (int iChequeSeriesNo = 0; iChequeSeriesNo < objchqdefn.ChequeSeries.Length; iChequeSeriesNo++)
                    {
                        if (objchqdefn.ChequeSeries[iChequeSeriesNo].Active == true)
                        {
                            // From and To go through Convert.ToInt32, so text that is not a whole
                            // number throws here.
                            m_FromChequeNo = Convert.ToInt32(objchqdefn.ChequeSeries[iChequeSeriesNo].From);
                            m_ToChequeNo = Convert.ToInt32(objchqdefn.ChequeSeries[iChequeSeriesNo].To);

                            lblChequeSeries.Content = string.Format("From : {0} To {1}", m_FromChequeNo, m_ToChequeNo);
                            break;
                        }
                    }

                    // An empty label after the loop means no series was marked active.
                    if (lblChequeSeries.Content.ToString() == string.Empty)
                    {
                        General.StatusBar.SetMessage(FStatusControl.ImageType.Error, "No active cheque series defined");
                    }
                }
                else
                {
                    General.StatusBar.SetMessage(FStatusControl.ImageType.Error, "No cheque series defined");
                }
            }
        }
    }
}
