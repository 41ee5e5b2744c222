/*
 * Turns save-result codes into user messages, runs the save call on a progress worker, and
 * computes due dates and body formula values. It also loads an existing voucher by number into the
 * screen. LoadVoucher rebuilds the grid and fetches the transaction asynchronously. It then
 * branches on the returned HeaderId, where 0, -1 and -2 each reset the screen, and checks view
 * rights before DisplayTransactionObj fills the screen. DisplayTransactionObj restores applied
 * schemes, the version pager, voucher settings, free-quantity rows and approval buttons. All of
 * these methods read and replace the shared m_objTrans, and the save path reports back through
 * m_objReturn and m_bSavingFinished.
 */
using System;
using Task = System.Threading.Tasks.Task;
using System.Linq;
using System.Data;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Controls;

using FControls;

using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Common.UI;

using static Focus.Conn.Connection;

using Focus.TranSettings.DataStructs;


using Focus.Transactions.DataStructs;

using Focus.Masters.UI;
using Focus.RD.DataStructs;

using Transitionals;
using Transitionals.Controls;



namespace Focus.Transactions.UI
{
	public partial class wndTransactions : Grid, ITabMdi, ITabClose
	{
		/// <summary>
		/// Maps a MessagesToUI code to display text by switch. Most codes read a localized resource
		/// through GlobalPref.GetResourceValueResx, while some return fixed English text. Every
		/// branch assigns strMessage, and any code without a case, including unexpected ones, gets
		/// the generic save-error text from default.
		/// </summary>
		private string GetMessageString(MessagesToUI Message)
		{
			string strMessage = string.Empty;
			switch (Message)
			{
				case MessagesToUI.ApprovalForNegativeCash:
					strMessage = GlobalPref.GetResourceValueResx("msgNegativeCashApproval");
					break;

				case MessagesToUI.WarnForNegativeCash:
					strMessage = GlobalPref.GetResourceValueResx("msgNegativeCashWarn");
					break;

				case MessagesToUI.StopForNegativeCash:
					strMessage = GlobalPref.GetResourceValueResx("msgNegativeCashStop");
					break;

				case MessagesToUI.ApprovalForCLExceeded:
					strMessage = GlobalPref.GetResourceValueResx("msgCreditLimitExceededApproval");
					break;

				case MessagesToUI.WarnForCLExceeded:
					strMessage = GlobalPref.GetResourceValueResx("msgCreditLimitExceededWarn");
					break;

				case MessagesToUI.StopForCLExceeded:
					strMessage = GlobalPref.GetResourceValueResx("msgCreditLimitExceededStop");
					break;

				case MessagesToUI.ApprovalForOverdueBills:
					strMessage = GlobalPref.GetResourceValueResx("msgOverDueBillsApproval");
					break;
				// This case and several later ones (production, skid, barcode, rights) return
				// literal strings, so they are not looked up in the resource file and are not
				// translated.
				case MessagesToUI.Approvalforqtyexceedingcheck: 
					strMessage = "This Production order is already, the current issues will make the quantity issues in excess , Do you want to continue?";
					break;
				case MessagesToUI.WarnForOverdueBills:
					strMessage = GlobalPref.GetResourceValueResx("msgOverDueBillsWarn");
					break;

				case MessagesToUI.StopForOverdueBills:
					strMessage = GlobalPref.GetResourceValueResx("msgOverDueBillsStop");
					break;

				case MessagesToUI.ApprovalForNegativeStock:
					strMessage = GlobalPref.GetResourceValueResx("msgNegativeStockApproval");
					break;

				case MessagesToUI.WarnForNegativeStock:
					strMessage = GlobalPref.GetResourceValueResx("msgNegativeStockWarn");
					break;

				case MessagesToUI.StopForNegativeStock:
					strMessage = GlobalPref.GetResourceValueResx("msgNegativeStockStop");
					break;

				case MessagesToUI.ApprovalForReorder:
					strMessage = GlobalPref.GetResourceValueResx("msgReorderApproval");
					break;

				case MessagesToUI.WarnForReorder:
					strMessage = GlobalPref.GetResourceValueResx("msgReorderWarn");
					break;

				case MessagesToUI.StopForReorder:
					strMessage = GlobalPref.GetResourceValueResx("msgReorderStop");
					break;

				case MessagesToUI.LCError:
					strMessage = GlobalPref.GetResourceValueResx("msgLCError");
					break;

				case MessagesToUI.BudgetAmountNotDefined:
					strMessage = GlobalPref.GetResourceValueResx("msgBudgetNotDefined");
					break;

				case MessagesToUI.ApprovalForNegativeBudget:
					strMessage = GlobalPref.GetResourceValueResx("msgNegativeBudgetApproval");
					break;

				case MessagesToUI.WarnForNegativeBudget:
					strMessage = GlobalPref.GetResourceValueResx("msgNegativeBudgetWarn");
					break;

				case MessagesToUI.StopForNegativeBudget:
					strMessage = GlobalPref.GetResourceValueResx("msgNegativeBudgetStop");
					break;

				case MessagesToUI.DuplicateBatch:
					strMessage = GlobalPref.GetResourceValueResx("msgDuplicateBatch");
					break;

				case MessagesToUI.NoCOGSAccount:
					strMessage = GlobalPref.GetResourceValueResx("msgNoCogsAccount");
					break;

				case MessagesToUI.BaseNotFoundForCogs:
					strMessage = GlobalPref.GetResourceValueResx("msgBaseNotFoundForCogs");
					break;

				case MessagesToUI.LinkedQtyExhausted:
					strMessage = GlobalPref.GetResourceValueResx("msgLinkExhausted");
					break;

				case MessagesToUI.LinkedToleranceQtyExhausted:
					strMessage = GlobalPref.GetResourceValueResx("msgLinkToleranceExhausted");
					break;

				case MessagesToUI.BaseAlreadyLinked:
					strMessage = GlobalPref.GetResourceValueResx("msgBaseAlreadyLinked");
					break;

				case MessagesToUI.TagMissingForRequisiteJob:
					strMessage = GlobalPref.GetResourceValueResx("msgTagMissing");
					break;

				case MessagesToUI.FutureTransactionFound:
					strMessage = GlobalPref.GetResourceValueResx("msgNoFutureTrans");
					break;

				case MessagesToUI.CannotAddAfterV9Date:
					strMessage = GlobalPref.GetResourceValueResx("msgCannotAddAfter");
					break;

				case MessagesToUI.CannotEditAfterV9Date:
					strMessage = GlobalPref.GetResourceValueResx("msgCannotEditAfter");
					break;

				case MessagesToUI.CannotAddAfterCutoffDate:
					strMessage = GlobalPref.GetResourceValueResx("msgCannotAddAfterCutoff");
					break;

				case MessagesToUI.CannotEditAfterCutoffDate:
					strMessage = GlobalPref.GetResourceValueResx("msgCannotEditAfterCutoff");
					break;

				case MessagesToUI.DocDateCantBePrior:
					strMessage = GlobalPref.GetResourceValueResx("msgDocDateCantBePrior");
					break;

				case MessagesToUI.RMAUsedInOtherDocument:
					strMessage = GlobalPref.GetResourceValueResx("msgRMAUsedInOther");
					break;

				case MessagesToUI.BatchUsedInOtherDocument:
					strMessage = GlobalPref.GetResourceValueResx("msgBatchUsedInOther");
					break;

				case MessagesToUI.CannotSuspendBillsAdjusted:
					strMessage = GlobalPref.GetResourceValueResx("msgCantSuspendBillsAdj");
					break;

				case MessagesToUI.CannotModifyBillsAdjusted:
					strMessage = GlobalPref.GetResourceValueResx("msgCantModBillsAdj");
					break;

				case MessagesToUI.PartyBillsAdjusted:
					strMessage = GlobalPref.GetResourceValueResx("msgPartyBillsAdj");
					break;

				case MessagesToUI.CannotChangeAccountType:
					strMessage = GlobalPref.GetResourceValueResx("msgAccountTypeNoChange");
					break;

				case MessagesToUI.BillsAdjustedInOtherLoc:
					strMessage = GlobalPref.GetResourceValueResx("msgBillsAdjOtherLoc");
					break;

				case MessagesToUI.PartyBillsLimitReached:
					strMessage = GlobalPref.GetResourceValueResx("msgDemoTransLimit");
					break;

				case MessagesToUI.FoundAdjustmentsInOtherDept:
					strMessage = GlobalPref.GetResourceValueResx("msgDeptBillsAdj");
					break;


				case MessagesToUI.WriteLocked:
					strMessage = GlobalPref.GetResourceValueResx("msgWriteLock");
					break;

				case MessagesToUI.BatchEditNotAvailable:
					strMessage = GlobalPref.GetResourceValueResx("msgBatchNotAvailable");
					break;

				case MessagesToUI.RMAEditNotAvailable:
					strMessage = GlobalPref.GetResourceValueResx("msgRMANotAvailable");
					break;

				case MessagesToUI.RMANotUnqiue:
					strMessage = GlobalPref.GetResourceValueResx("msgRMANotUnique");
					break;

				case MessagesToUI.DrCrRequiredPopulationFailed:
					strMessage = GlobalPref.GetResourceValueResx("msgDrCrRequiredFailed");
					break;

				case MessagesToUI.LinkBaseDocIsClosed:
					strMessage = GlobalPref.GetResourceValueResx("msgLinkBaseClosed");
					break;

				case MessagesToUI.UniqueConstraintViolated:
					strMessage = GlobalPref.GetResourceValueResx("msgUniqueConstraintViolated");
					break;

				case MessagesToUI.Production_QCPresent:
					strMessage = "An error occurred while raising QC.";
					break;

				case MessagesToUI.Production_DocDateCannotBePriorSO:
					strMessage = "Document date cannot be prior to base document.";
					break;

				case MessagesToUI.EditingRightsMissing:
					strMessage = "You do not have editing rights for this document.";
					break;

				case MessagesToUI.BinUsedInOtherDocument:
					strMessage = GlobalPref.GetResourceValueResx("msgBinUsedInOther");
					break;

				case MessagesToUI.DuplicateDocNo:
					strMessage = "Duplicate document no. generated. Please retry.";
					break;

				case MessagesToUI.DocAlreadyExists:
					strMessage = "This document has already been amended.";
					break;

				case MessagesToUI.DSkidCapacityExceeded:
					strMessage = "Skid capacity exceeded. Change the skid or reduce quantity.";
					break;

				case MessagesToUI.DSkidUsedAlready:
					strMessage = "This skid has already been used, and, cannot be changed.";
					break;

				case MessagesToUI.DItemDeleteIssue:
					strMessage = "The item has been used in production order, and, cannot be changed.";
					break;

				case MessagesToUI.DecreaseDisAllowedInProductionOrder:
                   strMessage = "This item has been planned in production order. Quantity cannot be decreased.";
                    break;
                case MessagesToUI.P_SkidsDuplicate:
					strMessage = "Saving this document will make skids duplicate.";
					break;

				case MessagesToUI.ItemsRefStoredProcFailed:
					strMessage = "Failed to save references, refer log file for details.";
					break;

				case MessagesToUI.ItemsResvStoredProcFailed:
					strMessage = "Failed to save reservation, refer log file for details.";
					break;

				case MessagesToUI.VoucherAmtMismatch:
					strMessage = "Voucher amount is not matching with bill amount.";
					break;

				case MessagesToUI.AccInterface:
					strMessage = "Accounting tag must be enabled.";
					break;

				case MessagesToUI.CannotChangeTag:
					strMessage = GlobalPref.GetResourceValueResx("msgCannotChangeTag");
					break;

				case MessagesToUI.CurrencyCantBeChanged:
					strMessage = "Currency cannot be changed as bills are adjusted against this document.";
					break;

				case MessagesToUI.InventorySusResponse:
					strMessage = "Editing this document will cause inventory to suspend and the batch will go negative. It cannot be edited.";
					break;
				case MessagesToUI.ProductionOrderQuantity:
                     strMessage = "Selected Production Order Issued Quantity is less the reciving Quantity, Voucher Cannot be Saved";
                    break;
				case MessagesToUI.IsClosedPurchaseOrder:
                    strMessage = "Selected Production Order is Already closed";
                    break;

				case MessagesToUI.DuplicateBarcode:
					strMessage = "Cannot insert duplicate barcode in Item, Voucher Cannot be Saved";
					break;

				case MessagesToUI.NoAddRights:
					strMessage = "You do not have add rights.";
					break;

				// The fallback for any code not listed above, so adding an enum member without a
				// case here shows this generic message.
				default:
					strMessage = "Error in saving document. Please refer log.";
					break;
			}

			return strMessage;
		}

		#region Transaction Methods

		#region Save Methods

		/// <summary>
		/// Runs on the save progress worker. It copies the applied schemes onto the transaction so
		/// they are sent with it, then calls the server to create the transaction or a new version,
		/// and leaves the server reply in m_objReturn for whoever waits on m_bSavingFinished.
		/// </summary>
		private void objProgSave_OnProgressWork(object sender, EventArgs e)
		{
			// The schemes have to be attached before the server request below; assigning them
			// afterwards would not include them in the saved transaction.
			m_objTrans.SchemeApplied = m_Schemes.GetTransSchemesApplied(0);

			// The flag is cleared before the server calls and set again only after NewTrans or
			// NewTransVersion returns; if a call throws, it stays false.
			m_bSavingFinished = false;
			if (!m_objTrans.Header.Flags.AlreadyLoaded && m_bVersion)
			{
				// Invoked to avoid 'batch changed after loading' error when versioning

				GlobalPref.CallServeRequest(TransMethods.DelBatchVersioned, m_objTrans.Header.HeaderId);
			}
			// m_bVersion selects NewTransVersion instead of NewTrans; both receive the same
			// transaction, log id and trigger array.
			m_objReturn = GlobalPref.CallServeRequest(m_bVersion ? TransMethods.NewTransVersion : TransMethods.NewTrans, m_objTrans, GlobalPref.LogId, m_arrTriggers);
			m_bSavingFinished = true;
		}

		#endregion Save Methods

		/// <summary>
		/// Inward documents read the default purchase unit column and all other documents the
		/// default sales unit column.
		/// </summary>
		private string GetUnitColName()
		{
			return m_bInwardsDoc ? "iDefaultPurchaseUnit" : "iDefaultSalesUnit";
		}

		/// <summary>
		/// Adds a payment term to the voucher date according to iDueDateType: 0 days, 1 weeks, 2
		/// months, 3 next given weekday, 4 given day of month, 5 end of month. Any other type
		/// returns dtVoucher unchanged.
		/// </summary>
		private Date GetDueDate(Date dtVoucher, int iDueDateType, int iDueDateValue)
		{
			switch (iDueDateType)
			{
				case 0://Days
					// The + operator on Date adds days, so a value of 30 gives a date 30 days
					// after the voucher.
					dtVoucher += iDueDateValue;
					break;
				case 1://Weeks
					// Weeks are converted to days, for example 2 weeks adds 14 days.
					dtVoucher += iDueDateValue * 7;
					break;
				case 2://Month
					dtVoucher = dtVoucher.Add(iDueDateValue, DateAdd.Month);
					break;
				case 3://Weekday
					// Finds the voucher's weekday and moves forward to iDueDateValue, never
					// staying on the same day. With weekday 2: a value of 5 adds 3 days, a value
					// of 2 adds 7 days, and a value of 1 adds 7 - (2 - 1) = 6 days.
					int weekday = (int)(new Date(GlobalPref.CalType).IntToDate((int)dtVoucher).DayOfWeek);

					if (iDueDateValue > weekday) dtVoucher += iDueDateValue - weekday;
					else if (iDueDateValue == weekday) dtVoucher += 7;
					else dtVoucher += 7 - (weekday - iDueDateValue);
					break;
				case 4://Date
					// Due on a given day of the month. If that day is still ahead this month, the
					// date moves to it, clamped to the month's last day. For example, day 10 with
					// value 25 in a 30-day month gives day 25, and value 31 gives day 30. The same
					// day moves one month on, and a day already passed moves to that day in the
					// next month.
					int iLastDay = dtVoucher.LastDayOfMonth();

					if (dtVoucher.Day < iDueDateValue)
						if (iDueDateValue <= iLastDay) dtVoucher.Day = dtVoucher.Day + (iDueDateValue - dtVoucher.Day);
						else dtVoucher.Day = dtVoucher.Day + (iLastDay - dtVoucher.Day);
					else if (dtVoucher.Day == iDueDateValue)
						dtVoucher = dtVoucher.Add(1, DateAdd.Month);
					else
					{
						// Next month's last day is recomputed because the target day must be
						// clamped against that month. For example, day 20 with value 31, moving
						// into a 28-day month, gives day 28.
						dtVoucher = dtVoucher.Add(1, DateAdd.Month);
						iLastDay = dtVoucher.LastDayOfMonth();
						dtVoucher = new Date(dtVoucher.Year, dtVoucher.Month, (iDueDateValue <= iLastDay) ? iDueDateValue : iLastDay, GlobalPref.CalType);
					}
					break;
				case 5://End of Month
					// Keeps year and month and sets the day to that month's last day.
					dtVoucher = new Date(dtVoucher.Year, dtVoucher.Month, dtVoucher.LastDayOfMonth(), GlobalPref.CalType);
					break;
			}

			return dtVoucher;
		}

		/// <summary>
		/// Evaluates a row formula for iRowIndex, with values supplied through
		/// objFormula_ValueNeeded. Empty input, non-finite results, exponent-notation results,
		/// decimal.MaxValue and any exception all return zero, so a zero result does not tell an
		/// error apart from a real zero.
		/// </summary>
		private decimal EvaluateBodyFormula(string strFormula, int iRowIndex)
		{
			if (string.IsNullOrEmpty(strFormula)) return decimal.Zero;
			try
			{
				FFormula objFormula = new FFormula(GlobalPref.CalType);
				objFormula.RowIndex = iRowIndex;
				// A new FFormula is created per call, so the handler is attached to an object that
				// is discarded after this evaluation.
				objFormula.ValueNeeded += new FFormula.ValueNeededHandler(objFormula_ValueNeeded);

				// One leading '&' and then one leading '#' are removed in that order: "&#x"
				// becomes "x", but "#&x" becomes "&x".
				if (strFormula.StartsWith("&")) strFormula = strFormula.Substring(1);
				if (strFormula.StartsWith("#")) strFormula = strFormula.Substring(1);

				string strResult = objFormula.Result(strFormula, true);
				// Results in exponent form such as "1E+20" are treated as unusable and give zero
				// rather than being parsed.
				if (strResult == "NaN" || strResult.Contains("Infinity") || strResult.Contains("E+") || strResult.Contains("E-")) return decimal.Zero;
				if (Convert.ToDecimal(strResult) == decimal.MaxValue) return decimal.Zero;
				return Convert.ToDecimal(strResult);
			}
			catch (Exception)
			{ return decimal.Zero; }
		}

		/// <summary>
		/// Rebuilds the body grid only when it already has columns; a grid that was never built is
		/// left for its normal setup.
		/// </summary>
		private void ReInitializeGrid()
		{
			if (grdBody.Columns.Count > 0)
			{
				// Re-Init Body Grid

				grdBody.Columns.Clear();

				// Detaching the handlers before InitializeGrid matters, because C# runs a handler
				// once for each time it is subscribed.
				grdBody.CellEnter -= grdBody_CellEnter;
				grdBody.ForcedCellEnter -= grdBody_ForcedCellEnter;
				grdBody.CellLeave -= grdBody_CellLeave;
				grdBody.RowDeleting -= grdBody_RowDeleting;
				grdBody.RowFilling -= new FGrid.RowFillingEventHandler(GrdBody_RowFilling);
				grdBody.RowDeleted -= grdBody_RowDeleted;
				grdBody.RowInserted -= grdBody_RowInserted;
				grdBody.EditingMaster -= grdBody_EditingMaster;
				grdBody.CalculateTotal -= grdBody_CalculateTotal;
				grdBody.MasterReportOpening -= grdBody_MasterReportOpening;
				grdBody.GotFocus -= GrdBody_GotFocus;
				grdBody.PopupDeleting -= GrdBody_PopupDeleting;

				InitializeGrid();
			}
		}

		/// <summary>
		/// Loads the voucher numbered strVoucherNo into this screen. An empty number does nothing.
		/// m_objTrans must already exist, because its HeaderId and AlreadyLoaded flag are passed to
		/// the loader.
		/// </summary>
		public async Task LoadVoucher(string strVoucherNo)
		{
			if (string.IsNullOrEmpty(strVoucherNo)) return;

			// The grid is rebuilt before the load so that columns from the previous document do
			// not remain.
			ReInitializeGrid();

			try
			{
				// The screen is disabled during the load; if the load throws, the catch below
				// enables it again.
				IsEnabled = false;
				// The wait cursor stays up for the whole awaited load and is restored when the
				// using block ends.
				using (new OverrideCursor(Cursors.Wait))
				{
					m_objTrans = await General.LoadVoucherAsync(m_iVoucherType, strVoucherNo, m_objTrans.Header.HeaderId, !m_objTrans.Header.Flags.AlreadyLoaded);
				}
				IsEnabled = true;

				// A null result shows an error in the status bar, puts an empty Transaction in
				// place so later code has an object to read, and resets the screen.
				if (m_objTrans == null)
				{
					GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, GlobalPref.GetResourceValueResx("ErrorLoadingVoucher"), "");
					if (m_objTrans == null) m_objTrans = new Transaction();
					await ResetScreen(true, true, false);
					return;
				}

				// HeaderId 0, -1 and -2 are returned instead of a document: 0 resets the screen
				// quietly, -1 shows the msgReadLock message, and -2 shows msgNoAccess. Each case
				// stops editing.
				if (m_objTrans.Header.HeaderId == 0)
				{
					await ResetScreen(false, true, false);
					m_objTrans.Header.Flags.Editing = false;
					return;
				}
				else if (m_objTrans.Header.HeaderId == -1)
				{
					FMessageBox.Show(GlobalPref.GetResourceValueResx("msgReadLock"), GlobalPref.GetResourceValueResx("ErrorLoadingVoucher"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
					await ResetScreen(true, true, false);
					m_objTrans.Header.Flags.Editing = false;
					return;
				}
				else if (m_objTrans.Header.HeaderId == -2)
				{
					FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoAccess"), GlobalPref.GetResourceValueResx("ErrorLoadingVoucher"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
					await ResetScreen(true, true, false);
					m_objTrans.Header.Flags.Editing = false;
					return;
				}
				else
				{
					// Remembers whether the document was suspended when it was loaded.
					m_bPrevSuspended = m_objTrans.Header.Flags.Suspended;

					// A document entered by another user can only be viewed when the rights
					// include ModificationOnly; user id 1 skips this check. Without the right, a
					// message is shown and the screen is reset.
					if (m_objTrans.Header.EnteredBy != GlobalPref.iUserId && GlobalPref.iUserId != 1)
					{
						int[] iNoViewRights = m_arrSecurityRights.Where(p => p == (int)SecurityOptions.ModificationOnly).ToArray();
						if (iNoViewRights.Length == 0)
						{
							FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoViewRights"), "Valdetra", MessageBoxButton.OK, MessageBoxImage.Warning);
							await ResetScreen(true, true, false);
							return;
						}
					}

					// The document number box is rewritten only when it is empty or differs from
					// the loaded number, and m_strOldVoucherNo keeps the same value.
					if (txtDocNo.Text == string.Empty || txtDocNo.Text != m_objTrans.Header.DocNo)
					{
						m_strOldVoucherNo = txtDocNo.Text = m_objTrans.Header.DocNo;
					}

					await DisplayTransactionObj();

					// Show Sales/Purchase return in -ve
					if (!FConvert.IsItTransfer(m_iVoucherType) && m_objTrans.BodyData[0].Sales != null && !m_bInwardsDoc)
					{
						// Applies only to outward, non-transfer documents whose first row has
						// sales data; BodyData[0] throws on an empty body and the catch below
						// handles it. Each row with sales data has Quantity, BaseQuantity and
						// AlternateQuantity negated.
						for (int i = 0; i < m_objTrans.BodyData.Length; i++)
						{
							if (m_objTrans.BodyData[i].Sales != null)
							{
								// For deliveries, a negative Quantity is negated twice, so
								// Quantity ends as the negative of its size: 5 becomes -5, and -5
								// becomes 5 and then -5 again. BaseQuantity is negated only once.
								if ((m_iVoucherType & Vouchers.All) == Vouchers.Delivery && m_objTrans.BodyData[i].Sales.Quantity < decimal.Zero)
								{
									m_objTrans.BodyData[i].Sales.Quantity *= decimal.MinusOne;
									m_objTrans.BodyData[i].Sales.AlternateQuantity *= decimal.MinusOne;
								}

								m_objTrans.BodyData[i].Sales.Quantity *= decimal.MinusOne;
								m_objTrans.BodyData[i].Sales.BaseQuantity *= decimal.MinusOne;
								m_objTrans.BodyData[i].Sales.AlternateQuantity *= decimal.MinusOne;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// On any exception, the screen is enabled again and only the message is traced;
				// the screen is not reset.
				IsEnabled = true;
				General.TraceError(ex.Message);
			}
			finally { }
		}

		/// <summary>
		/// Resets the screen and restores voucher-level state from m_objTrans: schemes, version
		/// pager and settings. When bLoaded is set, it also prefetches masters, records
		/// free-quantity rows, renders the transaction and sets the approval buttons.
		/// </summary>
		private async Task DisplayTransactionObj()
		{
			await ResetScreen(false, false, false);

			if (m_objTrans.SchemeApplied != null)
			{
				int iTag = 0;
				// Invoicing preference 15 picks which tag of the first row gives the price
				// category: the inventory tag, the FA tag, or the matching entry in Tags. With
				// several matches the last one wins, and with none iTag stays 0.
				int iPriceCategoryPref = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Invoicing, 15);
				if (iPriceCategoryPref == GlobalPref.Pref.InvTag) iTag = (int)m_objTrans.BodyData[0].InvTag;
				else if (iPriceCategoryPref == GlobalPref.Pref.FATag) iTag = (int)m_objTrans.BodyData[0].FATag;
				else
				{
					for (int i = 0; i < m_objTrans.BodyData[0].Tags.Length; i++)
					{
						if (m_objTrans.BodyData[0].Tags[i].ID == iPriceCategoryPref) iTag = Convert.ToInt32(m_objTrans.BodyData[0].Tags[i].Tag);
					}
				}
				// Applied schemes are reloaded only when the voucher's scheme setting is present
				// and enabled.
				if (m_objVoucherSettings.VoucherScheme != null && m_objVoucherSettings.VoucherScheme.bEnableScheme)
				{
					m_Schemes.LoadTransSchemesApplied(m_objTrans.SchemeApplied, iTag, m_objTrans.BodyData[0].Book, m_objTrans.Header.Date);
				}
			}

			// The Save Version button is enabled only when the rights include Versioning.
			int[] iVersionRights = m_arrSecurityRights.Where(p => p == (int)SecurityOptions.Versioning).ToArray();
			if (iVersionRights.Length != 0) rbnTrans.EnableButton("btn_SaveVersion");

			// The pager shows one page per saved version plus the current document. For example, 2
			// versions give 3 pages, with page 3, the current document, selected.
			if (m_objTrans.Header.Versions != null && m_objTrans.Header.Versions.Length != 0)
			{
				m_lstVersion = m_objTrans.Header.Versions.ToList();
				m_lstVersion.Sort();

				rvPager.Visibility = Visibility.Visible;
				rvPager.NoofPages = m_objTrans.Header.Versions.Length + 1;
				rvPager.SelectedPage = m_objTrans.Header.Versions.Length + 1;
				rvPager.StartNmuber = 1;
			}
			else
			{
				rvPager.Visibility = Visibility.Collapsed;
				if (m_lstVersion != null) m_lstVersion.Clear();
			}

			m_objTrans.Header.Flags.Editing = true;
			// Voucher settings are fetched once and kept. m_bOnSaveBillwise is set when UpdateFA
			// is on and the voucher is a sales, purchase or sales return type, compared after
			// masking with Vouchers.All.
			if (m_objVoucherSettings == null)
			{
				m_bSalesType = FConvert.IsItSales(m_iVoucherType);
				var objOutput = GlobalPref.CallServeRequest(TransMethods.GetVoucherSetting, m_iVoucherType);
				m_objVoucherSettings = ((VWVoucherSettings)objOutput.ReturnData);

				m_bOnSaveBillwise = (m_objVoucherSettings.Misc.UpdateFA
					&& (m_bSalesType || ((m_iVoucherType & Vouchers.All) == Vouchers.Purchase)
					|| ((m_iVoucherType & Vouchers.All) == Vouchers.SalesReturn)));
			}

			// The bills adjusted against this document are taken from the first body row.
			if (m_bOnSaveBillwise) m_arrBillAdjusted = m_objTrans.BodyData[0].BillwiseData;

			// Until bLoaded is set, the method stops here, so masters, free rows, rendering and
			// approval buttons are not handled.
			if (!bLoaded) return;

			// Free Schemes

			m_bLoading = true;
			// m_bLoading is set before the prefetch and cleared only after the grid has been laid
			// out.
			await PrefetchMasters();

			try
			{
				int iBodyIndex = 0;
				// iCounter counts Account rows seen so far, starting at -1. For example, the rows
				// Account, free item, Account, free item give free-row IDs 0 and 1, and a free row
				// before any account row gets -1. m_lstFreeRows is appended to, not cleared here.
				int iCounter = -1;
				for (; iBodyIndex < m_objTrans.BodyData.Length; iBodyIndex++)
				{
					if (m_objTrans.BodyData[iBodyIndex].RowType == _RowType.Account) iCounter++;

					if (m_objTrans.BodyData[iBodyIndex].Flags.FreeQty && m_objTrans.BodyData[iBodyIndex].Sales != null)
					{
						// Tag holds SchemeSource and SchemeBodyId, and Name holds the scheme id as
						// text.
						int[] iTagNos = { m_objTrans.BodyData[iBodyIndex].Sales.SchemeSource, m_objTrans.BodyData[iBodyIndex].Sales.SchemeBodyId };
						m_lstFreeRows.Add(new IdNamePair { ID = iCounter, Name = m_objTrans.BodyData[iBodyIndex].Sales.SchemeId.ToString(), Tag = iTagNos });
					}
				}

				// The ribbon is disabled while the transaction renders. Any exception from
				// rendering is swallowed, and finally enables the ribbon again either way.
				rbnTrans.IsEnabled = false;
				await DisplayTransaction();
			}
			catch (Exception) { }
			finally { rbnTrans.IsEnabled = true; }

			// Forces the grid to lay out and redraw after the bulk fill.
			grdBody.UpdateLayout();
			grdBody.InvalidateVisual();
			m_bLoading = false;

			// Authorize, Reject and Stop are offered only when approval data exists and the
			// document is not write-locked, and each one also needs its own right. Otherwise all
			// three are disabled.
			if (m_objTrans.AuthData != null && m_objTrans.AuthData.Length != 0 && !m_objTrans.Header.Flags.WriteLocked)
			{
				int[] iApproveRights = m_arrSecurityRights.Where(p => p == (int)SecurityOptions.Approval).ToArray();
				if (iApproveRights.Length != 0) rbnTrans.EnableButton("btn_Authorize");

				int[] iRejectRights = m_arrSecurityRights.Where(p => p == (int)SecurityOptions.Reject).ToArray();
				if (iRejectRights.Length != 0) rbnTrans.EnableButton("btn_Reject");

				int[] iStopRights = m_arrSecurityRights.Where(p => p == (int)SecurityOptions.StopBill).ToArray();
				if (iStopRights.Length != 0) rbnTrans.EnableButton("btn_Stop");
			}
			else
			{
				rbnTrans.DisableButton("btn_Authorize");
				rbnTrans.DisableButton("btn_Reject");
				rbnTrans.DisableButton("btn_Stop");
			}

			// Selects the document number text so that typing replaces it at once.
			txtDocNo.SelectAll();
		}

        #endregion Transaction Methods
    }
}
