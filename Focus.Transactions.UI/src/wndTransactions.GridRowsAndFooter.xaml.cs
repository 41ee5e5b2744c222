/*
 * Handles the transaction window's body-grid events and its footer. Opening a master report from
 * the grid builds up to two filters from the current row and raises a ShowReport event. Row
 * inserts and deletes keep m_objTrans.BodyData in step with the grid, and void or suspended rows
 * are kept out of the gross and quantity totals. CreateFooterControl builds labels, decimal text
 * boxes and optional debit and credit ledger pickers, and records each field in m_lstFooterFields,
 * which the focus handlers search to find the field's settings. txtFooter_GotFocus stores the
 * box's text in m_objPrevCellValue, and txtFooter_LostFocus compares against it to decide whether
 * the value changed.
 */
namespace Focus.Transactions.UI
{
	using System;
	using CompareWith = Focus.Common.DataStructs.CompareWith;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Controls;
	using System.Windows;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Media.Animation;
	
	using FControls;
	using Focus.Common.DataStructs;
	using Focus.Conn;
	using Focus.Transactions.DataStructs;
	using Focus.TranSettings.DataStructs;
    using Focus.RD.DataStructs;
	using Focus.Masters.DataStructs;
	using Focus.TranSettings.UI;
	using Focus.Printing.UI;
	using Focus.Export;
    using Focus.CoreMasters.DataStructs;
	using Focus.Synchronization.DataStructs;
	
    /// <summary>
    /// Interaction logic for wndTransactions.xaml
    /// </summary>
        public partial class wndTransactions : Grid, ITabMdi, ITabClose
        {
        private void grdBody_MasterReportOpening(object sender, FGrid.MasterEditEventArgs e)
        {
            if (m_objVoucherSettings.VoucherReports == null)
                return;
            // Only the first report whose master id matches is used, even if several match.
            VoucherReport[] arrVouReport = m_objVoucherSettings.VoucherReports.Where(p => p.iMasterId == e.MasterTypeId).ToArray();
            if (arrVouReport.Length == 0)
                return;

            List<_Filter> lstFilter = new List<_Filter>();

            int iFilterId = 0, iFilterId2 = 0;
            // Each filter id that is greater than zero adds one equality filter; a filter id of
            // zero or less adds nothing.
            iFilterId = arrVouReport[0].iFilter1;
            if (iFilterId > 0)
            {
                _Filter objFil = new _Filter();
                objFil.CompareWith = CompareWith.Value;
                objFil.Conjuction = Conjuction.None;
                objFil.Operator = Operator.Equal;
                objFil.DataType = MasterDataType.varchar;
                // The body database id and the filter id are OR-ed into one sub-parent key, so the
                // filter id must fit in bits that Databases.Body leaves free.
                objFil.SubParentId = ((int)Databases.Body | iFilterId);
                Output e1 = GlobalPref.CallServeRequest(TransMethods.GetMasterFieldId, iFilterId);
                objFil.FieldId = Convert.ToInt32(e1.ReturnData);
				// Filter id 1 takes the else branch: it compares the row's Book and replaces the
				// sub-parent key with R_BookType.
				if (iFilterId != 1)
				{
					if (iFilterId == GlobalPref.Pref.FATag)
						objFil.CompareValue = m_objTrans.BodyData[grdBody.CurrentRowIndex].FATag.ToString();
					else if (iFilterId == GlobalPref.Pref.InvTag)
						objFil.CompareValue = m_objTrans.BodyData[grdBody.CurrentRowIndex].InvTag.ToString();
					else if (iFilterId == 2)
						objFil.CompareValue = m_objTrans.BodyData[grdBody.CurrentRowIndex].Sales.Product.ToString();
					else if (m_objTrans.BodyData[grdBody.CurrentRowIndex].Tags != null)
					{
						for (int i = 0; i < m_objTrans.BodyData[grdBody.CurrentRowIndex].Tags.Length; i++)
						{
							if (m_objTrans.BodyData[grdBody.CurrentRowIndex].Tags[i].ID == iFilterId)
							{
								objFil.CompareValue = m_objTrans.BodyData[grdBody.CurrentRowIndex].Tags[i].Tag.ToString();
								break;
							}
						}
					}
					// When Tags is null or no tag has this id, the filter is still added, with
					// CompareValue left as the new _Filter set it.
					lstFilter.Add(objFil);
				}
				else
				{
					objFil.CompareValue = m_objTrans.BodyData[grdBody.CurrentRowIndex].Book.ToString();
					objFil.SubParentId = (int)Databases.R_BookType;
					lstFilter.Add(objFil);
				}

            }

            iFilterId2 = arrVouReport[0].iFilter2;
            if (iFilterId2 > 0)
            {
                // A second filter with the same id as the first is skipped, so one condition is
                // never added twice.
                if (iFilterId2 != iFilterId)
                {
                    _Filter objFil = new _Filter();
                    objFil.CompareWith = CompareWith.Value;
                    // The second filter is joined with AND only when the first was added;
                    // otherwise it is the list's only entry.
                    objFil.Conjuction = lstFilter.Count == 0 ? Conjuction.None : Conjuction.AND;
                    objFil.Operator = Operator.Equal;
                    objFil.DataType = MasterDataType.varchar;
                    objFil.SubParentId = ((int)Databases.Body | iFilterId2);
                    Output e1 = GlobalPref.CallServeRequest(TransMethods.GetMasterFieldId, iFilterId2);
                    objFil.FieldId = Convert.ToInt32(e1.ReturnData);
                    if (iFilterId2 != 1)
                    {
                        if (iFilterId2 == GlobalPref.Pref.FATag)
                            objFil.CompareValue = m_objTrans.BodyData[grdBody.CurrentRowIndex].FATag.ToString();
                        else if (iFilterId2 == GlobalPref.Pref.InvTag)
                            objFil.CompareValue = m_objTrans.BodyData[grdBody.CurrentRowIndex].InvTag.ToString();
                        else if (iFilterId2 == 2)
                            objFil.CompareValue = m_objTrans.BodyData[grdBody.CurrentRowIndex].Sales.Product.ToString();
                        else if (m_objTrans.BodyData[grdBody.CurrentRowIndex].Tags != null)
                        {
                            for (int i = 0; i < m_objTrans.BodyData[grdBody.CurrentRowIndex].Tags.Length; i++)
                            {
                                if (m_objTrans.BodyData[grdBody.CurrentRowIndex].Tags[i].ID == iFilterId2)
                                {
                                    objFil.CompareValue = m_objTrans.BodyData[grdBody.CurrentRowIndex].Tags[i].Tag.ToString();
                                    break;
                                }
                            }
                        }
                        lstFilter.Add(objFil);
                    }
                    else
                    {
                        objFil.SubParentId = (int)Databases.R_BookType;
                        objFil.CompareValue = m_objTrans.BodyData[grdBody.CurrentRowIndex].Book.ToString();
                        lstFilter.Add(objFil);
                    }

                }
            }

            IdNamePair ainp = new IdNamePair();
            ainp.ID = arrVouReport[0].iReportId;
            // The report receives a three-slot array: the selected master as a one-item ComboData
            // list, the filters, and the voucher date.
            ainp.Tag = new object[3];
			(ainp.Tag as object[])[0] = new ComboData[] { new ComboData() { ID = e.MasterId, Name = e.Name } };
            (ainp.Tag as object[])[1] = lstFilter.ToArray();
            (ainp.Tag as object[])[2] = dtDate.Date;

            GlobalPref.AppEvents.OnApplicationEvents(new ApplicationEventsArgs(AplicationEvents.ShowReport, ainp));
        }

        private void grdBody_RowDeleted(object sender, FGrid.RowDeletingEventArgs e)
        {
			// Any deletion marks the voucher dirty before the set handling below runs.
			SetDirty(false);
			
			// While a set deletion is pending, this deletes the first grid row recorded for that
			// set; once none is listed, the pending id is reset to -1.
			if (m_iDeleteSetId != -1)
			{
                // Each pair's Name holds its set id as text, so a Name that is not numeric makes
                // Convert.ToInt32 throw here.
                IdNamePair[] arrpairs = m_lstSetIds.Where(p => Convert.ToInt32(p.Name) == m_iDeleteSetId).ToArray();
				if (arrpairs.Length > 0)
					grdBody.DeleteRow(arrpairs[0].ID);
				else
					m_iDeleteSetId = -1;
			}
				
			// Only the high byte of the voucher type is tested, so 0x0B05 & 0xFF00 gives 0x0B00
			// and the received rate is recalculated.
			if ((m_iVoucherType & 0xFF00) == 0x0B00) CalculateReceivedRate();
			// During an explicit delete, the totals and summary refresh is skipped for each row.
			if (!m_bExplicitlyDeleting)
			{
				grdBody.RefreshTotals();
				SetSummaryInfo(0, -1, false);
			}
		}

		private void grdBody_RowInserted(object sender, FGrid.RowInsertEventArgs e)
		{
			int iPrevRowPos = e.RowIndex;
			
			// The indices are shifted from the row before the new one, before BodyData gets its
			// blank entry.
			IncrementIndices(iPrevRowPos - 1, 1, 0);
			
            // Rows of every type are kept; the blank TransBody goes before the Body row that held
            // the grid's index (GetStructIndex), or at the end when no Body row is left at or after it.
            List<TransBody> lstBodyData = m_objTrans.BodyData.ToList();
			lstBodyData.Insert(e.RowIndex < lstBodyData.Count(p => p.RowType == _RowType.Body) ? GetStructIndex(e.RowIndex) : lstBodyData.Count, new TransBody());
			// BodyData is replaced by a new array, so code holding the old array does not see the
			// inserted row.
			m_objTrans.BodyData = lstBodyData.ToArray();
		}

		private void grdBody_CalculateTotal(object sender, FGrid.CalcTotalEventArgs e)
		{
			// Only the gross and quantity columns are checked; every other column keeps the grid's
			// default.
			if (e.ColumnIndex == m_iGrossCol || e.ColumnIndex == m_iQtyCol)
			{
				if (m_objTrans.BodyData == null) return;
                {
                    int iGridRow = -1;
					// Grid rows count only Body entries, so with BodyData [Body, Other, Body] and
					// RowIndex 1, the match is at index 2.
					for(int i = 0; i < m_objTrans.BodyData.Length; i++)
					{
			            // A null entry before the matching row stops the walk and excludes the row
			            // from the total.
			            if (m_objTrans.BodyData[i] == null)
			            {
			                e.Calculate = false;
			                return;
			            }
			            if (m_objTrans.BodyData[i].RowType == _RowType.Body) iGridRow++;

			            if (iGridRow == e.RowIndex)
			            {
			                if (m_objTrans.BodyData[i].Flags.Void)
			                {
			                    e.Calculate = false;
			                    return;
			                }
			                // A row with FA suspended is excluded only once it is authorized;
			                // otherwise the row is counted.
			                if (m_objTrans.BodyData[i].Flags.SuspendFA && m_objTrans.BodyData[i].AuthStatus == _AuthStatus.Authorized)
			                {
			                    e.Calculate = false;
			                }
			                // When no entry matches RowIndex, the loop ends and Calculate is left
			                // as the grid set it.
			                return;
			            }
			        }
                }
			}
		}

		#region (Footer)

        private void CreateFooterControl()
        {
			// The field list is cleared first, so it only holds the fields built by this call.
			m_lstFooterFields.Clear();
            if (m_arrFields == null) return;
			
			// Footer fields are the voucher fields whose id has bit 0x8000000 set; the account
			// picker entries that follow an amount field are counted too.
			VWVoucherFields[] arrfields = m_arrFields.Where(p => (p.iFieldId & 0x8000000) == 0x8000000).ToArray();
			
			int iAllRecords = arrfields.Length;
			// Two fields share a row, and one row already exists in the layout: for 5 fields,
			// Ceiling(2.5) - 1 = 2, so two auto rows and two 5-pixel spacers are added.
			int iFooterRowCount = iAllRecords == 0 ? 0 : Convert.ToInt32(Math.Ceiling(iAllRecords / 2.00)) - 1;
			
			for (int i = 0; i < iFooterRowCount; i++)
			{
				RowDefinition row = new RowDefinition();
				row.Height = new GridLength(0, GridUnitType.Auto);
				grdFooter.RowDefinitions.Add(row);
				row = new RowDefinition();
				row.Height = new GridLength(5);
				grdFooter.RowDefinitions.Add(row);
			}
			
			// The toggle button spans every footer row and spacer: with 2 extra rows it spans 2 *
			// 2 + 2 = 6 rows.
			Grid.SetRowSpan(btnToggleState, ((iFooterRowCount) * 2) + 2);
			
			System.Windows.Controls.Label lbl;
 			FTextBox txt;
			
			int iRow = 0;
			
			// Placement starts at row 1, column 1. The second slot on a row is column 6, and each
			// value control sits two columns right of its label.
			int iFldRow = 1;
			int iFldCol = 1;
			
			for (iRow = 0 ; iRow < arrfields.Length; iRow++)
			{
				lbl = new System.Windows.Controls.Label();
				
				lbl.Content = arrfields[iRow].sCaption;
				
				lbl.Visibility = arrfields[iRow].bHidden ? Visibility.Hidden : Visibility.Visible;
				
				
				// The font is stored as a serialized FontClass. Weight 1 is bold; style 1 is
				// italic and 2 is oblique; any other value gives the regular or normal look.
				if (arrfields[iRow].biFont != null && arrfields[iRow].biFont.Length > 0)
				{
					FontClass f = FConvert.ByteArrayToObject(arrfields[iRow].biFont) as FontClass;
					
					lbl.FontFamily = new FontFamily(f.FontFamily);
					lbl.FontSize = f.FontSize;
					lbl.FontWeight = f.FontWeight == 1 ? FontWeights.Bold : FontWeights.Regular;
					lbl.FontStyle = f.FontStyle == 1 ? FontStyles.Italic : f.FontStyle == 2 ? FontStyles.Oblique : FontStyles.Normal;
					lbl.Foreground = new SolidColorBrush() { Color = generalMethods.ConvertToColor( f.Foreground ) };
					lbl.Background = new SolidColorBrush() { Color = generalMethods.ConvertToColor( f.Background ) };
				}
				
				// The label always takes the current slot, even for a hidden field, and the next
				// visible field reuses that slot.
				Grid.SetRow(lbl, iFldRow); Grid.SetColumn(lbl, iFldCol);
				grdFooter.Children.Add(lbl);
				
				txt = new FTextBox();
                txt.MaxHeight = 10;
				txt.TextBoxType = FTextBox.FTextBoxType.Decimal;
				txt.DecimalPrecision = arrfields[iRow].iNoDecimal;
				txt.MinValue = arrfields[iRow].dMinimumValue;
				txt.MaxValue = arrfields[iRow].dMaximumValue;
				
				txt.FText = arrfields[iRow].sDefaultValue;

				txt.GotFocus += new RoutedEventHandler(txtFooter_GotFocus);
				txt.LostFocus += new RoutedEventHandler(txtFooter_LostFocus);
				
				txt.IsMandatory = arrfields[iRow].bMandatory;
				txt.IsEnabled = !arrfields[iRow].bReadOnly;
				txt.Visibility = arrfields[iRow].bHidden ? Visibility.Hidden : Visibility.Visible;
				
				// The text box keeps its label in Tag.
				txt.Tag = lbl;

                if (arrfields[iRow].dMinimumValue != 0 || arrfields[iRow].dMaximumValue != 0)
				{
					txt.MinValue = arrfields[iRow].dMinimumValue;
					txt.MaxValue = arrfields[iRow].dMaximumValue;
				}
				
				// A hidden field's box is parked at row 1, column 1, and it does not advance the
				// position.
				Grid.SetRow(txt, arrfields[iRow].bHidden ? 1 : iFldRow); Grid.SetColumn(txt, arrfields[iRow].bHidden ? 1 : iFldCol + 2 );
				grdFooter.Children.Add(txt);
				if (!arrfields[iRow].bHidden)
				{
					// After a field is placed in column 6, the position wraps to column 1 two rows
					// down, which skips the spacer row.
					iFldCol  = iFldCol == 1 ? 6 : 1;
					if (iFldCol == 1) iFldRow += 2;
				}
				//
				FOptionControl optD = null, optC = null;
				// For an account-posting field, the entries right after it define the debit and
				// credit pickers. iExtraTake counts those entries so the loop skips them instead
				// of making them text boxes.
				int iExtraTake = 0;
				//
				if (arrfields[iRow].bPostToAccount)
				{
			    	if (arrfields[iRow].bAllowDebitAccount)
			    	{
			    		iExtraTake++;
						lbl = new System.Windows.Controls.Label();
						
						lbl.Content = arrfields[iRow + 1].sCaption;
						
						Grid.SetRow(lbl, iFldRow); Grid.SetColumn(lbl, iFldCol);
						grdFooter.Children.Add(lbl);
						
						optD = new FOptionControl();
						optD.OptionType = OptionControlType.Master;
						optD.MasterTypeId = 1;
						optD.GotFocus += new RoutedEventHandler(optFooter_GotFocus);
                        optD.Tag = (String)arrfields[iRow + 1].sDefaultValue;
						//Load default account
						if (!String.IsNullOrEmpty(arrfields[iRow + 1].sDefaultValue) && FConvert.IsNumeric(arrfields[iRow + 1].sDefaultValue))
						{
							// A numeric default on the picker entry is stored as the debit
							// account id.
							arrfields[iRow].iDebitAccount = Convert.ToInt32(arrfields[iRow + 1].sDefaultValue);
						}
						// Bit 2048 of the voucher's misc flags turns off the picker's restriction.
						if ((m_objVoucherSettings.Misc.MiscFlag & 2048UL) > 0) optD.UseRestriction = false;
						// The label carries the ledger database id and its picker for the click
						// handler. It is shown bold and reacts to mouse enter and leave.
						lbl.Tag = new IdNamePair((int)Databases.Ledger, optD);
						lbl.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(lblGeneric_MouseLeftButtonDown);
						
						optD.IsEnabled = !arrfields[iRow + 1].bReadOnly;
						optD.Visibility = arrfields[iRow + 1].bHidden ? Visibility.Hidden : Visibility.Visible;
						
						lbl.MouseEnter += new System.Windows.Input.MouseEventHandler(lblGeneric_MouseEnter);
						lbl.MouseLeave += new System.Windows.Input.MouseEventHandler(lblGeneric_MouseLeave);
						// Class to open master for editing
						lbl.FontWeight = FontWeights.Bold;
						
						optD.Tag = lbl; 
						Grid.SetRow(optD, arrfields[iRow + 1].bHidden ? 1 : iFldRow); Grid.SetColumn(optD, arrfields[iRow + 1].bHidden ? 1 : iFldCol + 2 );
						grdFooter.Children.Add(optD);

						if (!arrfields[iRow + 1].bHidden)
						{
							iFldCol  = iFldCol == 1 ? 6 : 1;
							if (iFldCol == 1) iFldRow += 2;
						}
			    	}
			    	//
			    	if (arrfields[iRow].bAllowCreditAccount)
			    	{
			    		// The credit entry follows the debit entry when both are allowed: for an
			    		// amount field at 3, debit is 4 and credit is 5.
			    		int iSelectedRow = arrfields[iRow].bAllowDebitAccount ? iRow + 2 : iRow + 1;
			    		
				    	iExtraTake++;
						lbl = new System.Windows.Controls.Label();
						lbl.Content = arrfields[iSelectedRow].sCaption;
						
						Grid.SetRow(lbl, iFldRow); Grid.SetColumn(lbl, iFldCol);
						grdFooter.Children.Add(lbl);
						
						optC = new FOptionControl();
						optC.IsEnabled = !arrfields[iSelectedRow].bReadOnly;
                        optC.Visibility = arrfields[iSelectedRow].bHidden ? Visibility.Hidden : Visibility.Visible;
						optC.OptionType = OptionControlType.Master;
						optC.MasterTypeId = 1;
                        optC.Tag = (String)arrfields[iSelectedRow].sDefaultValue;
						//Load default account
						if (!String.IsNullOrEmpty(arrfields[iSelectedRow].sDefaultValue) && FConvert.IsNumeric(arrfields[iSelectedRow].sDefaultValue))
						{
							// A numeric default on the credit entry is stored as the amount
							// field's credit account id.
							arrfields[iRow].iCreditAccount = Convert.ToInt32(arrfields[iSelectedRow].sDefaultValue);
						}
						optC.GotFocus += new RoutedEventHandler(optFooter_GotFocus);
						if ((m_objVoucherSettings.Misc.MiscFlag & 2048UL) > 0) optC.UseRestriction = false;
						lbl.Tag = new IdNamePair((int)Databases.Ledger, optC);
						lbl.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(lblGeneric_MouseLeftButtonDown);
						
						lbl.MouseEnter += new System.Windows.Input.MouseEventHandler(lblGeneric_MouseEnter);
						lbl.MouseLeave += new System.Windows.Input.MouseEventHandler(lblGeneric_MouseLeave);
						// Class to open master for editing
						lbl.FontWeight = FontWeights.Bold;
						
						optC.Tag = lbl; 
						Grid.SetRow(optC, arrfields[iRow].bHidden ? 1 : iFldRow); Grid.SetColumn(optC, arrfields[iRow].bHidden ? 1 : iFldCol + 2 );
						grdFooter.Children.Add(optC);
						if (!arrfields[iRow].bHidden)
						{
							iFldCol  = iFldCol == 1 ? 6 : 1;
							if (iFldCol == 1) iFldRow += 2;
						}
			    	}
			    }
				
				// A picker that is not allowed is passed as null, so CtrlAcc1 and CtrlAcc2 can
				// each be null.
				m_lstFooterFields.Add(new FooterFieldProperties(arrfields[iRow], txt, optD, optC));
				// With both pickers, iRow moves ahead by 2 here and by 1 more in the loop, so a
				// field at 3 is followed by the field at 6.
				iRow += iExtraTake;
			}
			
			
			// Row 4 of the screen grid starts at 61 pixels when there are extra footer rows,
			// otherwise 32. It can grow to 32 pixels per row, so 2 extra rows allow 96.
			grdScreen.RowDefinitions[4].Height = new GridLength(iFooterRowCount > 0 ? 61 : 32);
			grdScreen.RowDefinitions[4].MaxHeight = (iFooterRowCount + 1) * 32;
        }
		//
		
	    private void optFooter_GotFocus(object sender, RoutedEventArgs e)
	    {
			m_objLastControl = (FOptionControl)sender; // has to be a optionControl
			
			FOptionControl objOption = sender as FOptionControl;
			// The picker's Tag holds its label, so the default comes from the picker's own field
			// entry: the debit entry follows the amount field, the credit entry follows the
			// debit entry when there is one.
			string sDefValue = null;
			// The owning footer field is the one holding this picker as either its debit or its
			// credit control.
			FooterFieldProperties objFooter = m_lstFooterFields.FirstOrDefault(p => p.CtrlAcc1 == objOption || p.CtrlAcc2 == objOption);
			if (objFooter != null)
			{
				VWVoucherFields[] arrfields = m_arrFields.Where(p => (p.iFieldId & 0x8000000) == 0x8000000).ToArray();
				// The footer array is rebuilt with the same filter CreateFooterControl used, so
				// the picker entries again follow their amount field.
				int iField = Array.FindIndex(arrfields, p => p.iFieldId == objFooter.FieldId);
				sDefValue = arrfields[iField + ((objOption == objFooter.CtrlAcc2 && objFooter.CtrlAcc1 != null) ? 2 : 1)].sDefaultValue;
			}
			
			// A default is applied only when the picker has nothing selected, so a user's choice
			// is never overwritten.
			if (!string.IsNullOrEmpty(sDefValue) && objOption.SelectedID <= 0)
			{
				// A default that starts with # is evaluated as a body formula with row -1; the
				// result becomes the selected id.
				if (sDefValue.StartsWith("#"))
				{
					VariablePar objVar = new VariablePar();
					objVar.Var = sDefValue.Substring(1);
					objOption.SelectedID = Convert.ToInt32(EvaluateBodyFormula(objVar.Var, -1));
				}
				else if (FConvert.IsNumeric(sDefValue))
				{
					objOption.SelectedID = Convert.ToInt32(sDefValue);
				}
			}
	    }
		//
		
		private async void txtFooter_LostFocus(object sender, RoutedEventArgs e)
		{
			FControls.FTextBox objText = (FControls.FTextBox)sender;
            object txtVal = ((TextBox)objText).Text;
            bool bValChanged = false;
			// The text saved on focus is taken before any preload writes to the box, so a
			// preloaded value counts as a change here.
			if (m_objPrevCellValue.ToString() != txtVal.ToString())
			{
				bValChanged = true;
				
		   		SetDirty(false);
				SetSummaryInfo(0, -1, false);
			}
			// If the box is not in the list, index 0 is used, and the first footer field's
			// settings are applied.
			int iCurFooterField = 0;
			for (int i = 0; i < m_lstFooterFields.Count; i++)
			{
				if (m_lstFooterFields[i].TextControl == objText)
				{
					iCurFooterField = i;
					break;
				}
			}
			
			
			if (m_lstFooterFields[iCurFooterField].Mandatory)
			{
				// A blank mandatory box gets an error mark; an empty message clears it once the
				// box has text.
				if (((TextBox)objText).Text.Trim() == string.Empty)
					objFErrorProvider.SetError(objText, "Value Mandatory");
				else
					objFErrorProvider.SetError(objText, "");
			}
			
			if (!string.IsNullOrEmpty(m_lstFooterFields[iCurFooterField].RestrictFormula))
			{
				string sFormula = m_lstFooterFields[iCurFooterField].RestrictFormula.Trim();
				// A restriction without a ternary is wrapped so that it yields 1 when true: "A>B"
				// becomes "A>B?1:0". A positive result only shows the message and leaves the value
				// as entered.
				if (!sFormula.Contains("?")) sFormula = string.Format("{0}?1:0", sFormula);
				if (EvaluateBodyFormula(sFormula, 0) > 0)
				{
					FMessageBox.Show(m_lstFooterFields[iCurFooterField].RestrictMessage, GlobalPref.GetResourceValueResx("EntryRestrict"), MessageBoxButton.OK, MessageBoxImage.Hand);
				}
			}
			
			string sVal = Convert.ToString(txtVal);
			// An empty box is treated as 0 for the range checks.
			if (sVal == "") sVal = "0";
			double dVal = Convert.ToDouble(sVal);
			// A bound of 0 means no bound. With a minimum of 5 and an entry of 3, the box is set
			// to "5".
			if (m_lstFooterFields[iCurFooterField].MinimumValue != 0 && dVal < m_lstFooterFields[iCurFooterField].MinimumValue)
			{
				objText.FText = m_lstFooterFields[iCurFooterField].MinimumValue.ToString();
			}
			if (m_lstFooterFields[iCurFooterField].MaximumValue != 0 && dVal > m_lstFooterFields[iCurFooterField].MaximumValue)
			{
				objText.FText = m_lstFooterFields[iCurFooterField].MaximumValue.ToString();
			}
			
			// Rules run only when the value changed and at least one rule refers to this field.
			if (bValChanged && m_objVoucherSettings.ArrVoucherRules != null && 
			   m_objVoucherSettings.ArrVoucherRules.Length > 0 && IsFieldInRule(m_objVoucherSettings.ArrVoucherRules, m_lstFooterFields[iCurFooterField].FieldId))
			{
				Rules[] arrRules = null;

				// The rules used are active and run on leave: edit rules while the header is being
				// edited, new-record rules otherwise.
				if (m_objTrans.Header.Flags.Editing)
					arrRules = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onLeave && p.Edit && p.IsRuleActive).ToArray();
				else
					arrRules = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onLeave && p.NewRecord && p.IsRuleActive).ToArray();

				// A voucher that already has a header id is limited to rules that also allow
				// editing.
				if (m_objTrans.Header.HeaderId > 0)
					arrRules = arrRules.Where(p => p.Edit).ToArray();

				List<Rules> lstRules = new List<Rules>();
				for (int r = 0; r < arrRules.Length; r++)
				{
					if (IsFieldInRule(new Rules[] { arrRules[r] }, m_lstFooterFields[iCurFooterField].FieldId))
					{
						lstRules.Add(arrRules[r]);
					}
				}

				if (lstRules.Count > 0)
				{
                    // The rules receive the text read when focus left, before any range clamping
                    // above.
                    ApplyRule(lstRules.ToArray(), txtVal.ToString(), true, false, 0, false);
				}
			}
			
			if (m_bExternalModules)
			{
				// External modules do not run while the window is loading.
				if (!m_bLoading && m_lstFooterFields[iCurFooterField].ExternalModules != null && m_lstFooterFields[iCurFooterField].ExternalModules.Length > 0 &&
					m_lstFooterFields[iCurFooterField].ExternalModules.Where(p => p.OnEvent == (int)FieldExternalModuleEvents.LostFocus).ToArray().Length > 0)
				{
					m_bExernalModuleCalling = true;
                    if (CallExternalModuleOnField(FieldExternalModuleEvents.LostFocus, m_lstFooterFields[iCurFooterField].FieldId, m_lstFooterFields[iCurFooterField].FieldName,0))
					{
						// m_bLoading is set during the redisplay, and the dirty flag and grid cell
						// saved here are restored afterwards, so reloading neither marks the
						// voucher dirty nor moves the cursor.
						m_bLoading = true;
						int iPrevRow = grdBody.CurrentRowIndex;
						int iPrevCol = grdBody.CurrentColumnIndex;
						bool bOldStat = m_bDirty;
						
						m_bExernalModuleCalling = true; //For process after external modules are  called
						await DisplayTransaction();
						m_bExernalModuleCalling = false; //For process after external modules are  called
						
						m_bDirty = bOldStat;
		    			m_bLoading = false;

						// For sales vouchers that are neither inward nor transfers, every row's
						// quantity, base quantity and batch quantity have their sign flipped after
						// the redisplay.
						if (m_objTrans.BodyData != null && m_objTrans.BodyData.Length > 0 && m_bSalesType && 
						    !FConvert.IsItInwardVoucher(m_iVoucherType) && !FConvert.IsItTransfer(m_iVoucherType))
						{
							for (int iSR = 0; iSR < m_objTrans.BodyData.Length; iSR++)
							{
								if (m_objTrans.BodyData[iSR].Sales != null)
								{
									m_objTrans.BodyData[iSR].Sales.Quantity *= -1;
									m_objTrans.BodyData[iSR].Sales.BaseQuantity *= -1;
									
									if (m_objTrans.BodyData[iSR].Sales.BatchNo != null)
									{
										m_objTrans.BodyData[iSR].Sales.BatchNo.Qty *= -1;
									}
								}
							}
						}
							
						// Focus goes back to the grid cell that was current before the external
						// module ran.
						grdBody.FocusCell(iPrevRow, iPrevCol);
				    	grdBody.UpdateLayout();
				    	grdBody.InvalidateVisual();
		    		}
				}
			}
		}
		
		private async void txtFooter_GotFocus(object sender, RoutedEventArgs e)
		{
			// Entering any footer box expands the footer first.
			MaximizeFooter(true);
			m_objLastControl = (FControls.FTextBox)sender; // has to be a textbox
			FControls.FTextBox objText = (FControls.FTextBox)sender; 
            // This text is the baseline txtFooter_LostFocus compares against to decide whether the
            // value changed.
            m_objPrevCellValue = ((TextBox)objText).Text;
			
			int iCurFooterField = 0;
			for (int i = 0; i < m_lstFooterFields.Count; i++)
			{
				if (m_lstFooterFields[i].TextControl == objText)
				{
					iCurFooterField = i;
					break;
				}
			}
			
		
			if (!string.IsNullOrEmpty(m_lstFooterFields[iCurFooterField].Preload))
			{
				string sVal = ((TextBox)objText).Text.Trim(); sVal = sVal == string.Empty ? "0" : sVal;
				// A preload starting with & is evaluated on every focus; any other preload fills
				// the box only when it is empty or zero.
				if (m_lstFooterFields[iCurFooterField].Preload.StartsWith("&") || Convert.ToDouble(sVal) == 0)
				{
					decimal dFinalValue = EvaluateBodyFormula(m_lstFooterFields[iCurFooterField].Preload, 0);
					// The stored rounding choice is one below the RoundingType value: a setting of
					// 0 is passed as 1.
					dFinalValue = FConvert.RoundOff(dFinalValue, m_lstFooterFields[iCurFooterField].RoundOffTo, 
					                                (RoundingType)(m_lstFooterFields[iCurFooterField].RoundOff + 1));
					objText.FText = dFinalValue.ToString();
				}
			}
			
			
			
			if (m_bExternalModules)
			{
				if (m_lstFooterFields[iCurFooterField].ExternalModules != null && m_lstFooterFields[iCurFooterField].ExternalModules.Length > 0 &&
					m_lstFooterFields[iCurFooterField].ExternalModules.Where(p => p.OnEvent == (int)FieldExternalModuleEvents.GotFocus).ToArray().Length > 0)
				{
                    // When the GotFocus module reports success, the follow-up processing is
                    // awaited, so the text is selected only after it finishes.
                    if (CallExternalModuleOnField(FieldExternalModuleEvents.GotFocus, m_lstFooterFields[iCurFooterField].FieldId, 
                                                  m_lstFooterFields[iCurFooterField].FieldName, 0))
					{
						await ProcessAfterExternalModule(false, true);
		    		}
				}
			}
			
			((TextBox)objText).SelectAll();
		}
		#endregion (Footer) --------------
		}
}
