/*
 * Works on the transaction body grid: it checks and removes empty rows, finds tag values, texts
 * and mandatory values for a row, picks the start date for due dates, closes the screen, shifts
 * row-keyed side lists after rows are inserted, prefetches master values for loaded body data, and
 * decides whether VAT applies. The methods share the column indices m_iItemCol, m_iCodeCol,
 * m_iBookCol, m_iUnitCol and m_iSkidCol, where a value of 0 or less means that column is absent.
 * They also share the tag column list m_lstTagsColIndex and the header field list
 * m_lstHeaderFields. GetTagValue, GetTagText and GetMandatoryValFromTag look at header fields
 * first and then at grid tag columns, each with its own special cases for tag 1 and tag 2.
 */
using System;
using DataType = Focus.Common.DataStructs.DataType;
using Task = System.Threading.Tasks.Task;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using FControls;
using System.Windows.Documents;
using System.Windows.Input;
using Microsoft.Win32;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Security.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Conn;
using Focus.RD.DataStructs;
using Focus.TranSettings.DataStructs;

namespace Focus.Transactions.UI
{
	public partial class wndTransactions
	{
		/// <summary>
		/// When an item column exists, a row is valid exactly when its item cell has text.
		/// Otherwise, if tag columns exist, the row is valid only if some non-tag column from index
		/// 1 onward has text, so a row holding only tag values counts as empty. When there is
		/// neither an item column nor tag columns, every row is valid.
		/// </summary>
		private bool IsRowValid(int iRow)
		{
			// The item column alone decides, and the tag scan below is never reached.
			if (m_iItemCol > 0)
			{
				if (grdBody.GetText(iRow, m_iItemCol) ==null)
				{
					return false;
				}
				else
				{
					return true;
				}
			}

			if(m_lstTagsColIndex.Count > 0 )
			{
				int iCol = 1;

				// The scan starts at column 1, so column 0 is never looked at, and it stops at the
				// first non-tag cell that has text.
				for (; iCol < grdBody.Columns.Count; iCol++)
				{
					if (!m_lstTagsColIndex.Contains(iCol))
					{
						if (grdBody.GetText(iRow, iCol) != null)
						{
							break;
						}
					}
				}

				// If the loop ran to the end, every non-tag cell was null. Example: with 5 columns
				// and tags at 2 and 3, null cells at 1 and 4 leave iCol at 5, so the row is
				// invalid.
				if (iCol == grdBody.Columns.Count)
				{
					return false;
				}

				return true;
			}

			return true;
		}

		/// <summary>
		/// Deletes the rows that fail the same tests as IsRowValid, starting one row above the last
		/// edited row and working back to row 0. Going backwards keeps the indices of rows not yet
		/// visited stable, because DeleteRow moves the later rows up.
		/// </summary>
		private void RemoveInvalidRow(bool bFilling = false)
		{
			// The last edited row itself is not checked. If that index minus one is negative there
			// is nothing to scan.
			int iRow = grdBody.GetLastEditRowIndex() - 1;

            if (iRow < 0) 
            {
                return;
            }
          
            bool bDeleted = false;
            int iDeletedRow = -1;
            
            for (; iRow >= 0; iRow--)
            {
                if (m_lstTagsColIndex.Count > 0)
                {
                    int iCol = 1;

                    for (; iCol < grdBody.Columns.Count; iCol++)
                    {
                        if (!m_lstTagsColIndex.Contains(iCol))
                        {
                            if (grdBody.GetText(iRow, iCol) != null)
                            {
                                break;
                            }
                        }
                    }

                    if (iCol == grdBody.Columns.Count)
                    {
                        iDeletedRow = iRow;
                        // m_bExplicitlyDeleting is true only while DeleteRow runs and is cleared
                        // right after the call.
                        m_bExplicitlyDeleting = true;
                        grdBody.DeleteRow(iRow);
                        m_bExplicitlyDeleting=false;
                        bDeleted = true;

                        // After the delete, the row that moved into index iRow has already been
                        // passed over by this downward loop. Skipping the item check here stops
                        // that row from being tested and deleted by mistake.
                        continue;
                    }
                }

                // The item test still runs for rows that passed the tag scan, so a row with some
                // non-tag text but no item is also removed.
                if (m_iItemCol > 0 && grdBody.GetText(iRow, m_iItemCol) == null)
                {
                    bDeleted = true;
                    iDeletedRow = iRow;
                    m_bExplicitlyDeleting = true;
                    grdBody.DeleteRow(iRow);
                    m_bExplicitlyDeleting = false;
                }
            }

            if ((bDeleted))
            {
                // Because the loop runs downwards, iDeletedRow ends as the lowest deleted index.
                // Example: if rows 4 and 2 are deleted, focus moves to row 3 and stays in the
                // current column.
                if (iDeletedRow >= 0) 
                {
                    grdBody.SetFocusToCell(iDeletedRow + 1, grdBody.CurrentColumnIndex);
                }
            }

            // Totals are not refreshed while bFilling is true.
            if (bDeleted && !bFilling)
            {
                grdBody.RefreshTotals();
            }
		}

        /// <summary>
        /// Finds the master id for tag iTag on a row, returning 0 when nothing is found. Tag 1 and
        /// tag 2 on sales types have their own rules. The inventory tag on transfer vouchers checks
        /// the body location batch setting. Other cases use header tag fields, then grid tag
        /// columns, then the unit column for tag 11. A tag-1 or transfer case that finds nothing
        /// goes on to the general lookup.
        /// </summary>
        private int GetTagValue(int iRow, int iTag,bool bBook = true)
        {
			// Header tag fields are master-typed fields with a positive master type. Account and
			// product group are left out because tag 1 handles them on its own.
			var objTagLst = m_lstHeaderFields.Where(p => p.DataTypeId == (short)DataType.Master 
													 && p.MasterTypeId > 0 
									 				 && p.FieldId != (int)HeaderFields.Account 
													 && p.FieldId != (int)HeaderFields.ProductGroup).ToArray(); //header tags

			// With bBook false, tag 1 takes the account header field's selection, then the row's
			// code column, then 0, and never reaches the general lookup.
			if (iTag == 1 && !bBook)
			{
				var objTagLstHeader = m_lstHeaderFields.Where(p => p.FieldId == (int)HeaderFields.Account);
				if (objTagLstHeader.Count() > 0)
				{
					return ((FOptionControl)objTagLstHeader.ToList()[0].Control).SelectedID;
				}

				if (m_iCodeCol > 0)
				{
					return grdBody.GetValue(iRow, m_iCodeCol);
				}

				return 0;
			}
			else if (iTag == 1)
			{
				// With bBook true the order is the product group header, the account header, the
				// row's book column if its value is positive, and then the row's code column.
				var objTagLstHeaderGrp = m_lstHeaderFields.Where(p => p.FieldId == (int)HeaderFields.ProductGroup);
				if (objTagLstHeaderGrp.Count() > 0)
				{
					return ((FOptionControl)objTagLstHeaderGrp.ToList()[0].Control).SelectedID;
				}

				var objTagLstHeader = m_lstHeaderFields.Where(p => p.FieldId == (int)HeaderFields.Account);
				if (objTagLstHeader.Count() > 0)
				{
					return ((FOptionControl)objTagLstHeader.ToList()[0].Control).SelectedID;
				}

				var bookVal = 0;

				if (m_iBookCol > 0)
				{
					bookVal = grdBody.GetValue(iRow, m_iBookCol);
				}

				// A book value of 0 counts as unset, so the code column is used instead.
				if (bookVal > 0)
				{
					return bookVal;
				}

				if (m_iCodeCol > 0)
				{
					return grdBody.GetValue(iRow, m_iCodeCol);
				}
			}
        
			else if (iTag == 2 && m_bSalesType && m_iItemCol > 0)
			{
				// On sales-type vouchers with an item column, tag 2 is the row's item.
				return grdBody.GetValue(iRow, m_iItemCol);
			}
			
			// For the inventory tag on transfer vouchers: when a body location batch header
			// exists, combo index 0 reads from the header tag fields and any other index reads
			// from the row's tag columns. When that header is missing, a ToTag header field is
			// used first, then the tag columns.
			if (iTag == GlobalPref.Pref.InvTag && Common.DataStructs.FConvert.IsItTransfer(m_iVoucherType))
			{
				var objTagLstBodyLocBatch = m_lstHeaderFields.Where(p => p.FieldId == (int)HeaderFields.BodyLocationBatch).ToArray();
				if (objTagLstBodyLocBatch.Length > 0)
				{
					if (((FComboBox)objTagLstBodyLocBatch[0].Control).SelectedIndex == 0)
					{
						if (objTagLst.Length > 0)
						{
							for (int i = 0; i < objTagLst.Length; i++)
							{
								if (objTagLst[i].MasterTypeId == iTag)
								{
									return ((FOptionControl)objTagLst[i].Control).SelectedID;
								}
							}
						}
					}
					else
					{
						for (int i = 0; i < m_lstTagsColIndex.Count; i++)
						{
							if (grdBody.Columns[m_lstTagsColIndex[i]].MasterTypeId == iTag)
							{
								return grdBody.GetValue(iRow, m_lstTagsColIndex[i]);
							}
						}
					}
				}
				else
				{
					var objTagLstHeaderDest = m_lstHeaderFields.Where(p => p.FieldId == (int)HeaderFields.ToTag).ToArray();
					if (objTagLstHeaderDest.Length > 0)
					{
						return ((FOptionControl)objTagLstHeaderDest[0].Control).SelectedID;
					}

					for (int i = 0; i < m_lstTagsColIndex.Count; i++)
					{
						if (grdBody.Columns[m_lstTagsColIndex[i]].MasterTypeId == iTag)
						{
							return grdBody.GetValue(iRow, m_lstTagsColIndex[i]);
						}
					}
				}
			}
            
			// This is the general lookup, also reached when the special cases above found nothing.
			HeaderFieldProperties[] arrTagList;

            int iDefaultTag = 0;

			arrTagList = objTagLst.ToArray();

			if (arrTagList.Length > 0)
			{
				for (int i = 0; i < arrTagList.Length; i++)
				{
					if (arrTagList[i].MasterTypeId == iTag)
					{
						// A header field whose FieldId has the DefaultTag flag returns its value
						// at once. Other matching fields only record their selection, so when none
						// is flagged the last matching field's value is the one kept.
						if ((arrTagList[i].FieldId & (int)FieldFlag.DefaultTag) > 0)
						{
							return ((FOptionControl)arrTagList[i].Control).SelectedID;
						}
						else
						{
							iDefaultTag = ((FOptionControl)arrTagList[i].Control).SelectedID;
						}
					}
				}
			}
            
			// Grid tag columns, and then the unit column for tag 11, are checked only when the
			// header value is 0 or less.
			if (iDefaultTag <= 0)
            {
                for (int i = 0; i < m_lstTagsColIndex.Count; i++)
                {
                    if (grdBody.Columns[m_lstTagsColIndex[i]].MasterTypeId == iTag)
                    {
                        return grdBody.GetValue(iRow, m_lstTagsColIndex[i]);
                    }
                }

                if (iTag == 11)
                {
                    if (m_iUnitCol > 0)
                    {
                        return grdBody.GetValue(iRow, m_iUnitCol);
                    }
                    
                }
            }

            return iDefaultTag;
        }

        /// <summary>
        /// Returns the display text for tag iTag on a row. It tries the item column for tag 2 on
        /// sales types, then the first header tag field of that master type, then the row's tag
        /// column. It has none of GetTagValue's tag 1, transfer, default-flag or unit rules.
        /// </summary>
        private string GetTagText(int iRow, int iTag)
        {
			var objTagLst = m_lstHeaderFields.Where(p => p.DataTypeId == (short)DataType.Master 
													     && p.MasterTypeId > 0
													     && p.FieldId != (int)HeaderFields.Account 
														 && p.FieldId != (int)HeaderFields.ProductGroup); //header tags

			if (iTag == 2 && m_bSalesType && m_iItemCol > 0)
			{
				return grdBody.GetText(iRow, m_iItemCol).ToString();
			}

			HeaderFieldProperties[] arrTagList = objTagLst.ToArray();

			if (arrTagList.Length > 0)
			{
				for (int i = 0; i < arrTagList.Length; i++)
				{
					if (arrTagList[i].MasterTypeId == iTag)
					{
						return ((FOptionControl)arrTagList[i].Control).Text;
					}
				}
			}

			for (int i = 0; i < m_lstTagsColIndex.Count; i++)
			{
				if (grdBody.Columns[m_lstTagsColIndex[i]].MasterTypeId == iTag)
				{
					object objText = grdBody.GetText(iRow, m_lstTagsColIndex[i]);
					if (objText != null)
					{
						return objText.ToString();
					}

					// A matching tag column with a null cell returns "" right away and does not go
					// on to later columns.
					return "";
				}
			}

			return "";
        }

		/// <summary>
		/// Returns the named mandatory value of the master behind tag iTag. It uses the same order
		/// as GetTagText, but header fields flagged NonValidating are skipped. Grid values are
		/// returned as strings, and "" is returned when nothing matches.
		/// </summary>
		private object GetMandatoryValFromTag(int iRow, int iTag, string strMandatoryField)
		{
			var objTagLst = m_lstHeaderFields.Where(p => p.DataTypeId == (short)DataType.Master 
													     && p.MasterTypeId > 0 
													     && p.FieldId != (int)HeaderFields.Account
													     && p.FieldId != (int)HeaderFields.ProductGroup
														 && ((p.FieldId & (int)FieldFlag.NonValidating) == 0)); //header tags

			if (iTag == 2 && m_bSalesType && m_iItemCol > 0)
			{
				return grdBody.GetMandatoryValues(m_iItemCol, strMandatoryField);
			}

			HeaderFieldProperties[] arrTagList = objTagLst.ToArray();

			if (arrTagList.Length > 0)
			{
				for (int i = 0; i < arrTagList.Length; i++)
				{
					if (arrTagList[i].MasterTypeId == iTag)
					{
						return ((FOptionControl)arrTagList[i].Control).GetMandatoryValue(strMandatoryField);
					}
				}

			}

			for (int i = 0; i < m_lstTagsColIndex.Count; i++)
			{
				if (grdBody.Columns[m_lstTagsColIndex[i]].MasterTypeId == iTag)
				{
					object objText = grdBody.GetMandatoryValues(m_lstTagsColIndex[i], strMandatoryField);
					if(objText != null)
					{
						return objText.ToString();
					}

					return "";
				}
			}

			return "";
		}

		/// <summary>
		/// Returns the document date unless an LR date source exists and the
		/// InvoiceDateTypeForDueDate preference equals 1. In that case the LR date header field is
		/// used first, then the current row's LR date cell if it is not null. Every result is built
		/// in the GlobalPref.CalType calendar.
		/// </summary>
		private Date GetStartDateForDueDate()
		{
			// The document date is returned when both indices are -1, meaning there is no LR date
			// header field and no LR date column.
			if (m_iLRDate == -1 && m_iLRDateCol == -1)
			{
				return new Date(dtDate.Date, GlobalPref.CalType);
			}

			if (Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.InvoiceTaxInformation, (int)InvoiceTaxInformationPrefKeys.InvoiceDateTypeForDueDate) == 1)
			{
				if (m_iLRDate >= 0)
				{
					// m_iLRDate is an index into m_lstHeaderFields, and that field's control is
					// used as a date picker.
					return new Date(((FDateTimePicker)m_lstHeaderFields[m_iLRDate].Control).Date, GlobalPref.CalType);
				}
				else if (grdBody[grdBody.CurrentRowIndex, m_iLRDateCol] != null)
				{
					return new Date(grdBody.GetValue(grdBody.CurrentRowIndex, m_iLRDateCol), GlobalPref.CalType);
				}
			}

			return new Date(dtDate.Date, GlobalPref.CalType);
		}

		/// <summary>
		/// When CloseInitiated has subscribers, the event is raised and nothing else is done.
		/// Otherwise the screen closes according to what hosts it: an MDI tab item, a popup window,
		/// or a Window that holds the parent Grid.
		/// </summary>
		private void CloseScreen(bool bReset)
		{
			if (CloseInitiated != null)
			{
                CloseInitiated(this, new EventArgs());
			}
			else
			{
                if (this.Parent is FMDITabItem)
				{
                    FMDITab objTab = (FMDITab)((FMDITabItem)Parent).Parent;
                    objTab.RemoveTabItem((FMDITabItem)Parent);

                    // The header text has underscores replaced with spaces and is trimmed before
                    // being passed to the status bar's OpenDocument.
                    if (((FMDITabItem)Parent).Header != null)
					{
                        GlobalPref.StatusBar.OpenDocument(((FMDITabItem)Parent).Header.ToString().Replace('_', ' ').Trim(), true);
					}
				}
				else if (this.Parent is FControls.FPopupWindow)
				{
					(this.Parent as FControls.FPopupWindow).Close();
				}
                else
                {
                    ((this.Parent as Grid).Parent as Window).Close();
                }
			}
		}

		/// <summary>
		/// Shifts the row-keyed side lists after iLength rows are inserted after iRow, so each
		/// entry still points at the same row. Only IDs greater than iRow move. Example: with iRow
		/// 3 and iLength 2, ID 5 becomes 7 while ID 3 stays the same. A new list keyed by row needs
		/// its own loop here.
		/// </summary>
		private void IncrementIndices(int iRow, int iLength, int iListId = 0)
		{
			for (int i = 0; i < m_lstUnitConversion.Count; i++)
			{
				if (m_lstUnitConversion[i].ID > iRow)
				{
					m_lstUnitConversion[i].ID += iLength;
				}
			}

			for (int i = 0; i < m_lstCurrencyExchange.Count; i++)
			{
				if (m_lstCurrencyExchange[i].ID > iRow)
				{
					m_lstCurrencyExchange[i].ID += iLength;
				}
			}

            for (int i = 0; i < m_lstDueDates.Count; i++)
            {
                if (m_lstDueDates[i].ID > iRow)
                {
                    m_lstDueDates[i].ID += iLength;
                }
            }

            for (int i = 0; i < m_lstBodyCodeType.Count; i++)
            {
                if (m_lstBodyCodeType[i].ID > iRow)
                {
                    m_lstBodyCodeType[i].ID += iLength;
                }
            }

            for (int i = 0; i < m_lstBodyBookType.Count; i++)
            {
                if (m_lstBodyBookType[i].ID > iRow)
                {
                    m_lstBodyBookType[i].ID += iLength;
                }
			}

			for (int i = 0; i < m_lstInvBatches.Count; i++)
			{
				if (m_lstInvBatches[i].ID > iRow)
				{
					m_lstInvBatches[i].ID += iLength;
				}
			}

			for (int i = 0; i < m_lstRMANos.Count; i++)
			{
				if (m_lstRMANos[i].ID > iRow)
				{
					m_lstRMANos[i].ID += iLength;
				}
			}

			for (int i = 0; i < m_lstBins.Count; i++)
			{
				if (m_lstBins[i].ID > iRow)
				{
					m_lstBins[i].ID += iLength;
				}
			}

			for (int i = 0; i < m_lstBins2.Count; i++)
			{
				if (m_lstBins2[i].ID > iRow)
				{
					m_lstBins2[i].ID += iLength;
				}
			}

			for (int i = 0; i < m_lstAccoutToPost.Count; i++)
			{
				if (m_lstAccoutToPost[i].ID > iRow)
				{
					m_lstAccoutToPost[i].ID += iLength;
				}
			}

			for (int i = 0; i < m_lstLinks.Count; i++)
			{
				if (m_lstLinks[i].ID > iRow)
				{
					m_lstLinks[i].ID += iLength;
				}
			}

			for (int i = 0; i < m_lstSetIds.Count; i++)
			{
				if (m_lstSetIds[i].ID > iRow)
				{
					m_lstSetIds[i].ID += iLength;
				}
			}

			for (int i = 0; i < m_lstBillwiseData.Count; i++)
			{
				if (m_lstBillwiseData[i].ID > iRow)
				{
					m_lstBillwiseData[i].ID += iLength;
				}
			}

			for (int i = 0; i < m_lstNoRma.Count; i++)
			{
				if (m_lstNoRma[i].ID > iRow)
				{
					m_lstNoRma[i].ID += iLength;
				}
			}
            
            for (int i = 0; i < m_lstProdBinCapacity.Count; i++)
            {
                if (m_lstProdBinCapacity[i].ID > iRow)
                {
                    m_lstProdBinCapacity[i].ID += iLength;
                }
            }

            for (int i = 0; i < m_lstNoBins.Count; i++)
            {
                if (m_lstNoBins[i].ID > iRow)
                {
                    m_lstNoBins[i].ID += iLength;
                }
            }

            for (int i = 0; i < m_lstNoWHBins.Count; i++)
            {
                if (m_lstNoWHBins[i].ID > iRow)
                {
                    m_lstNoWHBins[i].ID += iLength;
                }
            }

            for (int i = 0; i < m_lstNoWH2Bins.Count; i++)
            {
                if (m_lstNoWH2Bins[i].ID > iRow)
                {
                    m_lstNoWH2Bins[i].ID += iLength;
                }
            }

            for (int i = 0; i < m_lstNoBatches.Count; i++)
            {
                if (m_lstNoBatches[i].ID > iRow)
                {
                    m_lstNoBatches[i].ID += iLength;
                }
            }

            for (int i = 0; i < m_lstNoExpiry.Count; i++)
            {
                if (m_lstNoExpiry[i].ID > iRow)
                {
                    m_lstNoExpiry[i].ID += iLength;
                }
            }

			for (int i = 0; i < m_lstAppropriation.Count; i++)
			{
				if (m_lstAppropriation[i].ID > iRow)
				{
					m_lstAppropriation[i].ID += iLength;
				}
			}

			// The reservation and relative allocation lists are not shifted when iListId is the
			// Journal grid id. Every other list is shifted whatever iListId is.
			if (iListId != (int)GridListId.Journal)
			{
				for (int i = 0; i < m_lstReservation.Count; i++)
				{
					if (m_lstReservation[i].ID > iRow)
					{
						m_lstReservation[i].ID += iLength;
					}
				}
			}

			if (iListId != (int)GridListId.Journal)
			{
				for (int i = 0; i < m_lstRelAllocation.Count; i++)
				{
					if (m_lstRelAllocation[i].ID > iRow)
					{
						m_lstRelAllocation[i].ID += iLength;
					}
				}
			}

            for (int i = 0; i < m_lstRelease.Count; i++)
            {
                if (m_lstRelease[i].ID > iRow)
                {
                    m_lstRelease[i].ID += iLength;
                }
            }

			for (int i = 0; i < m_lstMaxQtyForLink.Count; i++)
			{
				if (m_lstMaxQtyForLink[i].ID > iRow)
				{
					m_lstMaxQtyForLink[i].ID += iLength;
				}
			}

			// m_lstOpenBillPop holds plain row indices, not objects with an ID, so the values are
			// shifted directly.
			for (int i = 0; i < m_lstOpenBillPop.Count; i++)
			{
				if (m_lstOpenBillPop[i] > iRow)
				{
					m_lstOpenBillPop[i] += iLength;
				}
			}

			for (int i = 0; i < m_lstFreeRows.Count; i++)
			{
				if (m_lstFreeRows[i].ID > iRow)
				{
					m_lstFreeRows[i].ID += iLength;
				}
			}
		}

        /// <summary>
        /// Prepares the grid for a loaded transaction. If there is more body data than grid rows,
        /// the grid is enlarged and rebound; it never shrinks here. Master values are then
        /// prefetched column by column: products for the item column, codes and books from item
        /// rows, unit data from the server, each tag column, and skid ids.
        /// </summary>
        private async Task PrefetchMasters()
        {
            if (m_objTrans.BodyData.Length > grdBody.GridRows)
            {
                grdBody.GridRows = m_objTrans.BodyData.Length;
                grdBody.DataBind();
            }

			if (m_iItemCol > 0)
			{
			    // Product ids come only from rows that have Sales data, and duplicates are kept,
			    // unlike the code and book lists below.
			    var lstLinks = new List<int>();

			    for (int i = 0; i < m_objTrans.BodyData.Length; i++)
			    {
				    if (m_objTrans.BodyData[i].Sales != null)
				    {
					    lstLinks.Add(m_objTrans.BodyData[i].Sales.Product);
				    }
			    }
            
			    await grdBody.PrefetchValuesAsync(m_iItemCol, lstLinks);
			}

			if (m_iCodeCol > 0)
			{
                var lstSetIds = new List<int>();

                for (int i = 0; i < m_objTrans.BodyData.Length; i++)
                {
                    // Only Item-type rows give codes, and each code is added once.
                    if (m_objTrans.BodyData[i].RowType == _RowType.Item && !lstSetIds.Contains(m_objTrans.BodyData[i].Code))
                    {
                        lstSetIds.Add(m_objTrans.BodyData[i].Code);
                    }
                }

                await grdBody.PrefetchValuesAsync(m_iCodeCol, lstSetIds);
            }

			if (m_iBookCol > 0)
			{
                var lstBookCol = new List<int>();
                for (int i = 0; i < m_objTrans.BodyData.Length; i++)
                {
                    if (m_objTrans.BodyData[i].RowType == _RowType.Item && !lstBookCol.Contains(m_objTrans.BodyData[i].Book))
                    {
                        lstBookCol.Add(m_objTrans.BodyData[i].Book);
                    }
                }

                await grdBody.PrefetchValuesAsync(m_iBookCol, lstBookCol);
            }

            if(m_iUnitCol > 0 )
			{
				// Each unit request pairs the unit id with its product id, which is stored in Tag.
				var lUnits = new List<IdNamePair>();

				for (int i = 0; i < m_objTrans.BodyData.Length; i++)
				{
					if (m_objTrans.BodyData[i].Sales != null)
					{
						lUnits.Add(new IdNamePair()
						{
							ID = m_objTrans.BodyData[i].Sales.Unit,
							Tag = m_objTrans.BodyData[i].Sales.Product,
						});
					}

				}

                Output objOutputUnit = null;
                // The wait cursor is shown only while the server call runs.
                using (new OverrideCursor(Cursors.Wait))
                {
                    objOutputUnit = GlobalPref.CallServeRequestCommon(new object[] { CommonMethods.GetUnitData, lUnits.ToArray(), GlobalPref.LanguageId });
                }

                if (objOutputUnit != null && objOutputUnit.ReturnData != null)
                {
                    m_arrUnitData = objOutputUnit.ReturnData as string[];

                    // A reply whose first string starts with "~" is an error. The text after the
                    // "~" is shown as a status bar warning and m_arrUnitData is set to null.
                    if (m_arrUnitData.Length > 0 && m_arrUnitData[0].StartsWith("~"))
                    {
                        GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Warning, m_arrUnitData[0].Substring(1), "");
                        m_arrUnitData = null;
                    }
                }
			}

            // Each body row adds at most one id per tag column. FA and inventory tags come from
            // their own fields. Other master types come from the row's Tags entry whose ID matches
            // the column's master type, with the value in its Tag, and rows without such an entry
            // add nothing.
            for (int i = 0; i < m_lstTagsColIndex.Count; i++)
            {
                List<int> lstTags = new List<int>();

                for (int j = 0; j < m_objTrans.BodyData.Length; j++)
                {
                    if (grdBody.Columns[m_lstTagsColIndex[i]].MasterTypeId == GlobalPref.Pref.FATag)
                    {
                        lstTags.Add(m_objTrans.BodyData[j].FATag);
                    }
                    else if (grdBody.Columns[m_lstTagsColIndex[i]].MasterTypeId == GlobalPref.Pref.InvTag)
                    {
                        lstTags.Add(m_objTrans.BodyData[j].InvTag);
                    }
                    else
                    {
                        var lstItems = m_objTrans.BodyData[j].Tags.Where(p => p.ID == grdBody.Columns[m_lstTagsColIndex[i]].MasterTypeId).ToArray();

                        if (lstItems.Length > 0)
                        {
                            lstTags.Add((int)lstItems[0].Tag);
                        }
                    }
                }

                if (lstTags.Count > 0)
                {
                    grdBody.PrefetchValues(m_lstTagsColIndex[i], lstTags);
                }
			}

			// Skids are not prefetched on transfer vouchers. The option control's Filter is set to
			// empty for the prefetch, so the filter does not apply to it, and is then put back.
			if (m_iSkidCol > 0 && !Common.DataStructs.FConvert.IsItTransfer(m_iVoucherType))
			{
				List<int> lstSkidIds = new List<int>();

				for (int j = 0; j < m_objTrans.BodyData.Length; j++)
				{
					if (m_objTrans.BodyData[j].Sales != null &&
						m_objTrans.BodyData[j].Sales.BinsData != null &&
						m_objTrans.BodyData[j].Sales.BinsData.Length > 0)
					{
						for (int k = 0; k < m_objTrans.BodyData[j].Sales.BinsData.Length; k++)
						{
							lstSkidIds.Add(m_objTrans.BodyData[j].Sales.BinsData[k].SkidId);
						}
					}
				}

				if (lstSkidIds.Count > 0)
				{
					string strFilter = grdBody.GetOptionControl(m_iSkidCol).Filter;
					grdBody.GetOptionControl(m_iSkidCol).Filter = "";
					grdBody.PrefetchValues(m_iSkidCol, lstSkidIds);
					grdBody.GetOptionControl(m_iSkidCol).Filter = strFilter;
				}
			}
        }

		/// <summary>
		/// Returns false only when the country code is "OMN". That happens when the document date
		/// is before a fixed cutoff date, or when the FA tag is configured and its master's
		/// iVATDate_Val gives a later date than the document date. For every other country it
		/// returns true.
		/// </summary>
		private bool IsVatApplicable(int iRowIndex)
		{
			if (GlobalPref.Country == "OMN")
			{
				if (this.dtDate.Date < new Date(2021, 04, 16, GlobalPref.CalType).Value)
				{
					return false;
				}
				else
				{
					if (GlobalPref.Pref.FATag > 0)
					{
						var objMandatoryValue = GetMandatoryValFromTag(iRowIndex, GlobalPref.Pref.FATag, "iVATDate_Val");
						// A null or empty mandatory value leaves ivalue at 0, which skips the per-tag date
						// check.
						int ivalue = 0;
						if (objMandatoryValue != null && objMandatoryValue.ToString() != "")
							ivalue = Convert.ToInt32(objMandatoryValue);

						// A positive value is turned into a Date in the GlobalPref.CalType
						// calendar. If the document date is earlier than that Date, VAT does not
						// apply to the row.
						if (ivalue > 0 && this.dtDate.Date < new Date(ivalue, GlobalPref.CalType).Value)
						{
							return false;
						}

					}
				}
			}
			return true;
		}

	}
}
