/*
 * Maintains the cheque number series defined for one selected bank account. Choosing an account
 * loads its series from the server into an in-memory list, which the grid mirrors; Add/Remove edit
 * that list and Save sends the whole list back in one request. Clicking a grid row copies it into
 * the From/To/Used fields, so the next Add updates that row instead of appending a new one. At
 * most one series is meant to be marked as in use, and the user is asked to confirm before another
 * series loses that mark.
 */
namespace Focus.Transactions.UI
{
	/// <summary>
	/// Interaction logic for wndDefineChequeSeries.xaml
	/// </summary>
	
	#region Namespace Inclusions
	
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using FControls;
	using WelneTor;
	using Focus.Common.DataStructs;
	using Focus.Transactions.DataStructs;
	
	#endregion

	public partial class wndDefineChequeSeries : Grid
    {
		#region private memebers

		//*************************************************
		// Private variable declarations 
		//*************************************************	
		
		private List<ChequeSeries> m_arrChequeSeries;

		/// <summary>
		/// Start of the series chosen when the account was loaded: the active series, or the last
		/// one if none is active. It is set only in GetChequeSeriesDetails, so grid edits do not
		/// change it, and an account with no series leaves the earlier account's value in place.
		/// </summary>
		private int m_FromChequeNo;

		/// <summary>
		/// End of the same series as m_FromChequeNo; it is read only by btnChequeDetail_Click.
		/// </summary>
		private int m_ToChequeNo;

		#endregion
		
		#region Initializer

        /// <summary>
        /// Initializes a new instance of the <see cref="wndDefineChequeSeries"/> class.
        /// </summary>
		public wndDefineChequeSeries()
		{
            this.InitializeComponent();
		}

        #endregion

        #region Control Events

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
		}

        /// <summary>
        /// To Retrieve Cheque series Details From DB
        /// </summary>
        /// <param name="iMasterId"></param>
		private void GetChequeSeriesDetails(int iMasterId)
		{
			int i = 0;
			bool isactive = false;

			ChequeSeriesDefinition Ccdefination;

			// A fresh list is built on every load, so rows edited for a previously selected
			// account are dropped.
			m_arrChequeSeries = new List<ChequeSeries>();

			// The request takes the account from optAccount.SelectedID rather than from iMasterId.
			Ccdefination = (ChequeSeriesDefinition)GlobalPref.CallServeRequest(TransMethods.GetChequeSeriesDetailsByAccountId,
				optAccount.SelectedID).ReturnData;

			if (Ccdefination !=
				null && Ccdefination.ChequeSeries != null && Ccdefination.ChequeSeries.Length != 0)
			{
				for (i = 0; i < Ccdefination.ChequeSeries.Length; i++)
				{
					if (Ccdefination.ChequeSeries[i].Active == true)
					{
						isactive = true;
						break;
					}
				}
				// When the loop finds no active series it exits with i equal to Length, so
				// stepping back one selects the last series. For example, with 3 series and none
				// active, i ends at 3 and becomes 2.
				if (isactive == false)
				{
					i = i - 1;
				}

				// From and To are stored as text, so this throws if the server returns a value
				// that is not a whole number.
				m_FromChequeNo = Convert.ToInt32(Ccdefination.ChequeSeries[i].From);
				m_ToChequeNo = Convert.ToInt32(Ccdefination.ChequeSeries[i].To);
				
				m_arrChequeSeries.AddRange
					(Ccdefination.ChequeSeries);
			}

			// This runs even when nothing was returned, so the grid is redrawn from the empty
			// list.
			RefreshSeries();
		}

        /// <summary>
        /// To Check whether if there is any Currently used Cheque series or not , 
        /// if there is any we are updating it as false 
        /// </summary>
        /// <returns></returns>
        private bool CheckUsedCheque()
        {
            int i;
            
            bool check = false;
            FDtlsMessgebox flg;

            ChequeSeries c = new ChequeSeries();

            for (i = 0; i < m_arrChequeSeries.Count; i++)
            {
                if (m_arrChequeSeries[i].Active == true)
                {
                    check = true;
                }

            }
            // Returns true only after the user accepts and every series has been cleared, which
            // lets the caller mark its own row as the single active one. Cancel returns false. Any
            // other choice falls through to the final return false.
            if (check == true)	// if there us any currently used cheque then Print a Warning Message to deactivate that 
            {
                flg = new FDtlsMessgebox();
                flg.AddOption("OK", "It will update currently used cheque series as false");
                flg.AddOption("Cancel", "It will retrun false");
				flg.Show("Focus", "Are you sure", "you want to update currently used cheque series", true, true);
                switch (flg.SelectedOption)
                {
                    case 0:
                        for (i = 0; i < m_arrChequeSeries.Count; i++)
                        {
                            m_arrChequeSeries[i].Active = false;
                        
                        }
                        return true;

                    case 1:
                        flg.Close();
                       return false;

                }
            }
            else
            {
                // With no series active there is nothing to confirm, so the checkbox state decides
                // the result.
                check = (chkUsed.IsChecked == true);
               return check ;
            }
            return false;
        }
        
        
        /// <summary>
        /// To Refresh the Cheque Series Grid
        /// </summary>
		private void RefreshSeries()
		{
			int i;

			// The grid is cleared and then rebuilt row by row from m_arrChequeSeries, so the list
			// is the source of truth for what is shown.
			rgrdChequeSeries.DataSource = null;
			for (i = 0; i < m_arrChequeSeries.Count; i++)
			{
				rgrdChequeSeries.AddRows(1);
				rgrdChequeSeries.SetCellText(i, 0, m_arrChequeSeries[i].From);
				rgrdChequeSeries.SetCellText(i, 1, m_arrChequeSeries[i].To);
				rgrdChequeSeries.SetCellText(i, 2, (m_arrChequeSeries[i].Active == true) ? "True" : "");
			}
			rgrdChequeSeries.RefreshGrid();
			// If the grid still has no data source after the refresh, Remove is disabled. Nothing
			// here enables it again; only account selection does.
			if (rgrdChequeSeries.DataSource == null)
			{
				btnRemove.IsEnabled = false;
			}
		}

        /// <summary>
        /// To Save Cheque Series Details
        /// </summary>
		private void SaveChequeSeries()
		{
			ChequeSeriesDefinition cc = new ChequeSeriesDefinition();

			cc.AccountId = optAccount.SelectedID;

			cc.ChequeSeries = m_arrChequeSeries.ToArray();
			// ReturnData is cast straight to bool, so a null or non-bool reply throws. Success and
			// failure both reset the form, which discards the unsaved list.
			if ((bool)GlobalPref.CallServeRequest(TransMethods.SetChequeSeriesDetailsByAccountId, cc).ReturnData == true)
			{
				General.ShowMessage(GlobalPref.GetResourceValueResx("DataSavedSucessfully"));
				ResetForm();
			}
			else
			{
				General.TraceError("Error occured while saving");
				ResetForm();
			}
		}

        /// <summary>
        /// To Delete Cheque series Details
        /// </summary>
		private void DeleteChequeSeries()
		{
			// Deletes all series for the account in one request, without reference to the grid
			// list.
			if ((bool)GlobalPref.CallServeRequest(TransMethods.DeletedChequeSeriesDetailsByAccountId, optAccount.SelectedID).ReturnData == true)
			{
				General.ShowMessage(GlobalPref.GetResourceValueResx("DataDeletedSuccessfully"));
				ResetForm();
			}
			else
			{
				General.TraceError("Error occured while deleting");
				ResetForm();
			}
		}

        /// <summary>
        /// To have strict check on series number.
        /// </summary>
        /// <returns></returns>
		private bool ValidateSeriesNumer()
		{
			int i = 0;
			int j = 0;
			int z = 0;
			int k = 0;

			if (optAccount.SelectedID <= -1)
			{
				General.TraceError("Select atleast a account");
				optAccount.Focus();
				return false;
			}
			else
			{
				if (txtTo.Text.Length == 0 || txtFrom.Text.Length == 0 || !int.TryParse(txtFrom.Text, out i) || !int.TryParse(txtTo.Text, out j))
				{
					General.TraceError("Enter series number");
					return false;
				}

				// Equal bounds are rejected as well, so From 100 and To 100 fails; each series
				// covers at least two numbers.
				if (j <= i)
				{
					General.TraceError("To series number can not be less than the From series number");
					txtTo.Text = string.Empty;
					txtTo.Focus();
					return false;
				}
			}
			// The row currently selected in the grid is skipped, so editing a series is not
			// rejected for overlapping its own old range.
			k = Convert.ToInt32(rgrdChequeSeries.CurrentRowIndex);
			for (z = 0; z < m_arrChequeSeries.Count; z++)
			{
				if (k != z)
				{
					// With an existing series 100–150: new 140–200 fails because From falls inside
					// it, new 50–120 fails because To falls inside it, new 50–200 fails because it
					// encloses it, and 151–200 passes.
					if (i >= Convert.ToInt32(m_arrChequeSeries[z].From) &&
						i <= Convert.ToInt32(m_arrChequeSeries[z].To))
					{
						General.TraceError("Cheque series no already using");
						return false;
					}
					if ((j >= Convert.ToInt32(m_arrChequeSeries[z].From) &&
						j <= Convert.ToInt32(m_arrChequeSeries[z].To)) ||
						(i <= Convert.ToInt32(m_arrChequeSeries[z].From) &&
						j >= Convert.ToInt32(m_arrChequeSeries[z].To)))
					{
						General.TraceError("Cheque series no already using");
						return false;
					}
				}
			}
			return true;
		}
		
        /// <summary>
        /// To Clear all entered data in the control .
        /// </summary>
		private void ClearForm()
		{
			txtFrom.Text = string.Empty;
			txtTo.Text = string.Empty;
			chkUsed.IsChecked = false;
		}

        /// <summary>
        /// To Reset the WhoLE Form
        /// </summary>
		private void ResetForm()
		{
			// Resetting sets no account and disables Save, Delete and Remove until an account is
			// chosen again.
			optAccount.SelectedID = -1;
			txtFrom.Text = string.Empty;
			txtTo.Text = string.Empty;
			chkUsed.IsChecked = false;
			rgrdChequeSeries.DataSource = null;
			btnRemove.IsEnabled = false;
			btnDelete.IsEnabled = false;
			btnSave.IsEnabled = false;
		}

        /// <summary>
        /// Loading items in the Option control once Account has been selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="o"></param>
		private void optAccount_SelectedIDChanged(object sender, OptionArgs o)
		{
			// The input fields are cleared before the early return, so deselecting an account
			// still empties them.
			ClearForm();
			if (optAccount.SelectedID == -1)
			{
				return;
			}
			GetChequeSeriesDetails(optAccount.SelectedID);
			btnDelete.IsEnabled = true;
			btnRemove.IsEnabled = true;
			btnSave.IsEnabled = true;
            btnChequeDetail.IsEnabled = true;
		}

        /// <summary>
        /// To Add series details in the grid when we click on the Add button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void btnAdd_Click(object sender, RoutedEventArgs e)
		{
			int iRow;
			int intlength = 0;

			ChequeSeries c = null;

			iRow = Convert.ToInt32(rgrdChequeSeries.CurrentRowIndex);
			
			if (rgrdChequeSeries.DataSource != null)
			{
				// The last valid row index, taken from the grid's data source; it stays 0 when the
				// grid has no data source.
				intlength = (rgrdChequeSeries.DataSource as object[]).Length - 1;
			}
			
			if (ValidateSeriesNumer() == true)
			{
				c = new ChequeSeries();

				// A selected row inside the grid means the fields came from UpdateCurrentRowData,
				// so that list entry is changed in place; otherwise a new series is appended.
				if (iRow != -1 && iRow <= intlength)
				{
					m_arrChequeSeries[iRow].From = txtFrom.Text;
					m_arrChequeSeries[iRow].To = txtTo.Text;
				    if (chkUsed.IsChecked == true)
				    {
				        // CheckUsedCheque may clear Active on every series, including this one, so
				        // this assignment has to come after that call for this row to keep the
				        // flag.
				        m_arrChequeSeries[iRow].Active =
				            CheckUsedCheque();
				    }
				    else
				        m_arrChequeSeries[iRow].Active = false;
				}
					
				else
				{
					c.From = txtFrom.Text;
					c.To = txtTo.Text;

				    if (chkUsed.IsChecked == true)
				    {
				        c.Active =
				            CheckUsedCheque();
				    }
				
					else
						c.Active = (chkUsed.IsChecked == true) ? true : false;

				    m_arrChequeSeries.Add(c);
				}
				
				RefreshSeries();
				ClearForm();
			}
		}
        
        /// <summary>
        /// To remove cheque series details.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void Remove_Click(object sender, RoutedEventArgs e)
		{
			int iRow;

			iRow = Convert.ToInt32(rgrdChequeSeries.CurrentRowIndex);
			// The index comes from the grid, so it matches the list position only because
			// RefreshSeries builds rows in list order.
			if (iRow != -1 && rgrdChequeSeries.DataSource != null)
			{
				m_arrChequeSeries.RemoveAt(iRow);
			}
			RefreshSeries();
		}
		
		/// <summary>
		/// To Review the Details in the cheque book with the cheque no
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnChequeDetail_Click(object sender, RoutedEventArgs e)
		{
			// Unlike Save and Delete, which accept any ID above -1, this requires an ID of at
			// least 1.
			if (optAccount.SelectedID > 0)
			{
				wndUsedUn_usedChequeNo wnd1 = new wndUsedUn_usedChequeNo();
                wnd1.AccountId = optAccount.SelectedID;
                // Passes the range captured at load time, not the fields or grid as edited since
                // then.
                wnd1.FromChequeNo = m_FromChequeNo;
                wnd1.ToChequeNo = m_ToChequeNo;
				wnd1.ShowDialog();
			}
		}
		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			if (optAccount.SelectedID > -1)
			{
				SaveChequeSeries();
			}
			else
			{
				General.TraceError("Select atleast one bank account");
				optAccount.Focus();
			}
		}

		private void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			if (optAccount.SelectedID > -1)
			{
				DeleteChequeSeries();
			}
		}

		private void txtTo_LostFocus(object sender, RoutedEventArgs e)
		{
		}

		private void rgrdChequeSeries_RowClick(object sender, RGrid.RowClickEventArgs e)
		{
			UpdateCurrentRowData(e.RowIndex);
		}

		private void rgrdChequeSeries_CellClick(object sender, RGrid.CellClickEventArgs e)
		{
			UpdateCurrentRowData(e.RowIndex);
		}

		private void UpdateCurrentRowData(int iRowIndex)
		{
			// Row indexes outside the list, such as -1 when nothing is selected, are ignored and
			// leave the fields unchanged.
			if (iRowIndex > -1 && iRowIndex < m_arrChequeSeries.Count)
			{
				txtFrom.Text = m_arrChequeSeries[iRowIndex].From.ToString();
				txtTo.Text = m_arrChequeSeries[iRowIndex].To.ToString();
				chkUsed.IsChecked = m_arrChequeSeries[iRowIndex].Active;
			}
		}

        /// <summary>
        /// To reset the whole form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            ResetForm();
        }
        /// <summary>
        /// To close the current tab.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Assumes the view sits directly inside an FMDITabItem whose parent is an FMDITab; any
            // other parent makes a cast fail.
            FMDITabItem myParentTab = (FMDITabItem)this.Parent;
            FMDITab myLinesTab = (FMDITab)myParentTab.Parent;
            myLinesTab.RemoveTabItem(myParentTab);
            // The status bar is given the tab header with underscores turned into spaces and
            // trimmed.
            GlobalPref.StatusBar.OpenDocument(myParentTab.Header.ToString().Replace('_', ' ').Trim(), true);
        }
	#endregion

	#region class:-RecurringJournalDetails
	//---------------------------------------------------------------
	// class : RecurringJournalDetails
	// Purpose : Structure to hold the recurring journal details
	//---------------------------------------------------------------
	private class RecurringJournalDetails
	{
		/// <summary>
		/// Dates, posting value, reverse and frequency are held as plain ints; the properties have
		/// no checks, so they keep whatever the caller assigns.
		/// </summary>
		public int RecurringJournalDetailsId
		{ get; set; }
		public int StartingDate
		{ get; set; }
		public int EndingDate { get; set; }
		public string Description { get; set; }
		public int PostingValue { get; set; }
		public double Amount { get; set; }
		public int RecurringFreqTypeId { get; set; }
		public int RecurringFreqTypeValue { get; set; }
		public int Reverse { get; set; }
		public int VoucherTypeId { get; set; }
		public int VoucherId { get; set; }
		public bool ConfirmBeforePosting { get; set; }
		public bool GenerationFlag { get; set; }
	}

	#endregion
	}
}
