/*
 * Adjusts the references (bills) of one voucher grid row against the bill-wise data already held
 * for the voucher. It works for the current row and for rows preserved from it when their book or
 * code account is a Debtor, Employee or Staff account. It builds one BillAdjustment per such row
 * and adds the bills already stored for this row and for other rows on the same account. It passes
 * all of this to AdjustmentBill.AdjustBill and writes the result back into the grid and into the
 * shared lists m_lstBillwiseData, m_lstCurrencyExchange, m_lstBodyCodeType and m_lstAccoutToPost.
 * For credit/debit notes and VAT vouchers the result may split the row into extra duplicated rows,
 * one per adjusted bill or group of bills. When a needed column (exchange difference, local
 * exchange difference or discount) is missing, it can create that column on the server, reset the
 * screen and stop without storing the adjustment.
 */
using System;
using Task = System.Threading.Tasks.Task;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Focus.Common.DataStructs;
using Focus.Common.UI;
using Focus.CoreMasters.DataStructs;
using Focus.Export;
using Focus.Security.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using FControls;
using Microsoft.Win32;

namespace Focus.Transactions.UI
{
	/// <summary>
	/// Interaction logic for wndTransactions.xaml
	/// </summary>
	public partial class wndTransactions : Grid, ITabMdi, ITabClose
	{
	
		/// <summary>
		/// iRowIndex is the grid row and iColIndex the column the call came from. When iColIndex is
		/// left of m_iAmountCol, the amount comes from the adjustment rather than from the grid.
		/// iBodyId picks the loaded row whose saved exchange rate is compared. bForce makes the
		/// call use CallingType.VoucherSave instead of the voucher's ARAPBillAdj setting.
		/// </summary>
		private async Task AdjustBill(int iRowIndex, int iColIndex, int iBodyId, bool bForce)
		{
			Focus.Common.DataStructs.Output dtpResult;
			int iBodyIndex;
			int iEx;
			decimal dROffDiff;
			decimal dGainLoss;
			decimal dTemp;
			decimal dExchRate;
			decimal dAmount;
			decimal dBalAmount;

			int iDropPos;
			int iBodyCounter;
			int iLastCounter;
			int iBillType;
			int iBillIndex;
			int iLayoutIndex;
			int iExchDiffCol;
			int iLocalExchDiffCol;
			int iVatCol;
			int iTaxCodeCol;
			int iNoOfApplicableBills;
			List<BillAdjustment> lstNativeCurrency;

			bool bExchangeChanged = false;
			bool bIsDr = false;
			bool bIsCr = false;
			bool bIsDrCrChange = false, bIsCodeChange = false;
			bool bDebit = false;
			AdjustmentBill objAdjustmentBills;
			AccountTypes eBillType = AccountTypes.Debtor;

			bool bInvoiceApplicable, bAccountApplicable;
			List<Focus.Transactions.DataStructs.BillAdjustment> lstAllBills;

			// A voucher flagged CantEdit is left untouched, except while it is being loaded.
			if (m_objTrans.Header.Flags.CantEdit && !m_bLoading)
				return;
			
			// These run before any read of m_objTrans.BodyData, and everything below indexes
			// BodyData through the struct index from GetStructIndex.
			FillData( false, true, -1, true);
			FillFinal( false );

			// Maps the grid row to its index in m_objTrans.BodyData; all reads of the current row
			// below use this index, not iRowIndex.
			iBodyIndex = GetStructIndex( iRowIndex );
			objAdjustmentBills = new AdjustmentBill();
			bInvoiceApplicable = false;
			bAccountApplicable = false;
			lstAllBills = new List<BillAdjustment>();

			// The AR and AP preference values are compared with the InvTag and FATag ids to learn
			// where a row keeps its tag value: in InvTag, in FATag, or as an entry of the Tags
			// list.
			int iARTag = GlobalPref.Preferences.GetValue(PreferenceCategories.DefaultVoucherParams, ( int )DefaultVoucherParams.AR);
			int iAPTag = GlobalPref.Preferences.GetValue(PreferenceCategories.DefaultVoucherParams, (int)DefaultVoucherParams.AP);

			// AR applies when the row holds a positive value in the field the AR tag maps to, or
			// when its Tags list has an entry whose ID equals the AR tag. These flags come from
			// the current row only but are applied to every row collected below.
			if( iARTag == GlobalPref.Pref.InvTag && m_objTrans.BodyData[ iBodyIndex ].InvTag > 0 )
				bInvoiceApplicable = true;
			else if( iARTag == GlobalPref.Pref.FATag && m_objTrans.BodyData[ iBodyIndex ].FATag > 0 )
				bInvoiceApplicable = true;
			else if( m_objTrans.BodyData[ iBodyIndex ].Tags != null )
				bInvoiceApplicable = m_objTrans.BodyData[ iBodyIndex ].Tags.Where( X => X.ID == iARTag ).ToArray().Length > 0;
			else
				bInvoiceApplicable = false;

			// As with the AR check, a row with no tag list is not AP-applicable.
			if( iAPTag == GlobalPref.Pref.InvTag && m_objTrans.BodyData[ iBodyIndex ].InvTag > 0 )
				bAccountApplicable = true;
			else if( iAPTag == GlobalPref.Pref.FATag && m_objTrans.BodyData[ iBodyIndex ].FATag > 0 )
				bAccountApplicable = true;
			else if( m_objTrans.BodyData[ iBodyIndex ].Tags != null )
				bAccountApplicable = m_objTrans.BodyData[ iBodyIndex ].Tags.Where( X => X.ID == iAPTag ).ToArray().Length > 0;
			else
				bAccountApplicable = false;

			dAmount = 0;
			bExchangeChanged = false;

			GlobalPref.Preferences.GetValue(PreferenceCategories.DefaultVoucherParams, 11);
			
			// Collects the current row when it is a New row, plus every FromPreserved row whose
			// MainBodyId equals iRowIndex (the grid row, not the struct index).
			for( int iCounter = 0; iCounter < m_objTrans.BodyData.Length; iCounter++ )
			{
				if ((iCounter == iBodyIndex && m_objTrans.BodyData[iCounter].RowType == _RowType.New)
				    ||
				    (m_objTrans.BodyData[iCounter].RowType == _RowType.FromPreserved && m_objTrans.BodyData[iCounter].MainBodyId == iRowIndex))
				{
					// bIsDr checks the book side's account type and bIsCr the code side's. Either
					// being Debtor, Employee or Staff makes the row a bill row.
					bIsDr = m_lstBookTypes[ iCounter ] == AccountTypes.Debtor ||
							  m_lstBookTypes[ iCounter ] == AccountTypes.Employee ||
							  m_lstBookTypes[ iCounter ] == AccountTypes.Staff;
					
					bIsCr = m_lstCodeTypes[ iCounter ] == AccountTypes.Debtor ||
							  m_lstCodeTypes[ iCounter ] == AccountTypes.Employee ||
							  m_lstCodeTypes[ iCounter ] == AccountTypes.Staff;
					
					// The loop overwrites bIsDr and bIsCr for each row, so the current row's
					// values are kept here and restored after the loop.
					if (iCounter == iBodyIndex)
					{
						bIsDrCrChange = bIsDr;
						bIsCodeChange = bIsCr;
					}
					
					// Book side wins when both qualify, and the last qualifying row sets
					// eBillType.
					if (bIsDr)
						eBillType = m_lstBookTypes[ iCounter ];
					else if (bIsCr)
						eBillType = m_lstCodeTypes[ iCounter ];
					
					if (bIsDr | bIsCr)
					{
						BillAdjustment objBill = new BillAdjustment();
						objBill.dDueDate = m_objTrans.BodyData[ iCounter ].DueDate;
						// When the code side qualifies the bill carries the Book account,
						// otherwise the Code account. OriginalAmounts and Amounts use slot 0 in
						// the first case and slot 1 in the second.
						objBill.iAccount = bIsCr ? m_objTrans.BodyData[iCounter].Book : m_objTrans.BodyData[iCounter].Code;
						objBill.iCurrencyId = m_objTrans.BodyData[ iCounter ].CurrencyId;
						objBill.mBATDBillCurrency = objBill.mBAIDInvoiceCurrency = m_objTrans.BodyData[ iCounter ].OriginalAmounts[ bIsCr ? 0 : 1 ];
						// Overwritten for each bill, so after the loop it tells whether the last
						// collected bill had a positive original amount. For payment vouchers this
						// value is passed to AdjustBill.
						bExchangeChanged = objBill.mBAIDInvoiceCurrency > 0;
						objBill.mBATDBaseCurrency = m_objTrans.BodyData[ iCounter ].Amounts[ bIsCr ? 0 : 1 ];
						// Voucher and invoice rates start equal; AdjustBill gets both pairs from
						// the same row rate.
						objBill.mBATDConversionRate = objBill.mBAIDConversionRate = m_objTrans.BodyData[ iCounter ].ExchangeRate; 
						objBill.mBATDLocalConversionRate = objBill.mBAIDLocalConversionRate = m_objTrans.BodyData[ iCounter ].LocalExchangeRate;
					
						if( m_bSalesType && m_objTrans.BodyData[ iCounter ].Sales != null )
							objBill.iProduct = m_objTrans.BodyData[ iCounter ].Sales.Product;

						// The AR tag value comes from FATag, from InvTag, or from the Tag of the
						// first Tags entry whose ID matches, in the same order as the
						// applicability test.
						if( bInvoiceApplicable )
						{
							if (iARTag == GlobalPref.Pref.FATag)
								objBill.iARTag = m_objTrans.BodyData[iCounter].FATag;
							else if (iARTag == GlobalPref.Pref.InvTag)
								objBill.iARTag = m_objTrans.BodyData[iCounter].InvTag;
							else
								objBill.iARTag = (Int32)(m_objTrans.BodyData[iCounter].Tags.Where(X => X.ID == iARTag).ToArray())[0].Tag;
						}

						if (bAccountApplicable)
						{
							if (iAPTag == GlobalPref.Pref.FATag)
								objBill.iAPTag = m_objTrans.BodyData[iCounter].FATag;
							else if (iAPTag == GlobalPref.Pref.InvTag)
								objBill.iAPTag = m_objTrans.BodyData[iCounter].InvTag;
							else
								objBill.iAPTag = (Int32)(m_objTrans.BodyData[iCounter].Tags.Where(X => X.ID == iAPTag).ToArray())[0].Tag;
						}
						
						objBill.iBodyId = m_objTrans.BodyData[iCounter].BodyId;
						lstAllBills.Add(objBill);
					}
				}
			}

			// Restores the current row's flags, which choose the account (Book when bIsDr, else
			// Code) compared and passed below.
			bIsDr = bIsDrCrChange;
			bIsCr = bIsCodeChange;

			// Clears CurrentRow on every stored bill so that only this row's bills are flagged
			// when they are marked again at the next step.
			for( int iV1 = 0; iV1 < m_lstBillwiseData.Count; iV1++ )
				if( ( Focus.Transactions.DataStructs.BillAdjustment[] )m_lstBillwiseData[ iV1 ].Tag != null )
					for( int iBody = 0; iBody < ( ( Focus.Transactions.DataStructs.BillAdjustment[] )m_lstBillwiseData[ iV1 ].Tag ).Length; iBody++)
						( ( Focus.Transactions.DataStructs.BillAdjustment[] )m_lstBillwiseData[ iV1 ].Tag )[ iBody ].CurrentRow = false;

			// Receipt is negative if amount sign is -ve
			int iAmountSign = 0;
			if (m_iAmountCol > 0)
				iAmountSign = Math.Sign(Convert.ToDecimal(grdBody.GetText(iRowIndex, m_iAmountCol)));

			// A missing amount column or a zero amount counts as positive. For example, an amount
			// of -250 gives -1, and the stored billwise amounts are written with that sign.
			if (iAmountSign == 0)
				iAmountSign = 1;
			
			bool bCalAdjustedExchAccount = false;
			// Existing billwise entries for this row. Whether any exist decides, after the
			// adjustment, between adding a new entry and updating the old one.
			IdNamePair[] iRowWith12 = m_lstBillwiseData.Where(X => X.ID == iRowIndex).ToArray();
			// With no bill rows collected, AdjustBill is not called.
			if( lstAllBills.Count > 0 )
			{
				List<BillAdjustment> lstCurrentRowNewBillwiseDetails = new List<BillAdjustment>();
				BillAdjustment[] objOld = null;

				// This row's earlier bills go first in the list passed to AdjustBill and are
				// flagged CurrentRow.
				if( iRowWith12.Length  != 0 )
					objOld = ( Focus.Transactions.DataStructs.BillAdjustment[] )iRowWith12[ 0 ].Tag;
					
				if( objOld != null)
				{
					for( int iV1 = 0; iV1 < objOld.Length; iV1++ )
						objOld[ iV1 ].CurrentRow = true;
						
					lstCurrentRowNewBillwiseDetails = objOld.ToList();
				}

				// Bills stored for other rows are added when their first bill's iCode equals this
				// row's account, so AdjustBill sees what the rest of the voucher has already
				// adjusted on that account.
				for( int iV1 = 0; iV1 < m_lstBillwiseData.Count; iV1++ )
					if( m_lstBillwiseData[ iV1 ].ID != iRowIndex )
					{
						BillAdjustment[] objOldBill = m_lstBillwiseData[ iV1 ].Tag as BillAdjustment[];
						
						if( objOldBill != null &&  objOldBill.Length != 0)
							if( objOldBill[ 0 ].iCode == ( bIsDr ? m_objTrans.BodyData[ iBodyIndex ].Book : m_objTrans.BodyData[ iBodyIndex ].Code ) )
								lstCurrentRowNewBillwiseDetails.AddRange( objOldBill );
					}

				string sNarration = string.Empty;

				// The narration field id is NarrationFieldId ORed with tdtd_Narration when a
				// header field named dtd_narrationtag exists, otherwise with tam_Narration. Its
				// value, if any, is sent as the narration.
				if( m_objVoucherSettings.Misc.NarrationFieldId > 0 )
				{
					IdNamePair[] objNarration = { new IdNamePair { ID = ( m_lstHeaderFields.Where( X => X.FieldName.ToLower().Equals( "dtd_narrationtag" ) ).ToArray().Length > 0 ) ? m_objVoucherSettings.Misc.NarrationFieldId | GlobalPref.tdtd_Narration : m_objVoucherSettings.Misc.NarrationFieldId | GlobalPref.tam_Narration } };
					GetFieldValues( ref objNarration, false, false);

					if( objNarration[ 0 ].Tag != null )
						sNarration = Convert.ToString( objNarration[ 0 ].Tag );
				}

				TransactionRights objTransRight = ( TransactionRights )Application.Current.Properties[ "TransRights" ];

				bool bIsMaintainInExchangeRateChange = false;

				// True when the row's rate differs from the rate it had when loaded; only checked
				// for an existing body id.
				if( iBodyId > 0 && m_lstLoadedData.Count > 0 )
				{
					LoadedData[] objLData = m_lstLoadedData.Where( X => X.BodyId == iBodyId ).ToArray();

					if( objLData.Length != 0 )
						bIsMaintainInExchangeRateChange = objLData[ 0 ].ExchRate != m_objTrans.BodyData[ iBodyIndex ].ExchangeRate;
				}

				// For voucher types whose high byte is PaymentVoucher or Payment, the sign
				// argument is bExchangeChanged. Other types pass m_bNegative, inverted when the
				// code side is the bill side. iColIndex < m_iAmountCol tells AdjustBill the call
				// came from a column before the amount.
				bool bAdjusted = objAdjustmentBills.AdjustBill( lstAllBills.ToArray(), lstCurrentRowNewBillwiseDetails.ToArray(), bForce ? CallingType.VoucherSave : ( CallingType )m_objVoucherSettings.Misc.ARAPBillAdj, ( ReferenceType ) m_objVoucherSettings.Misc.ARAPOptions, m_objTrans.Header.Date, m_objTrans.Header.CreatedTime, m_bSalesType, ( bIsDr ? m_objTrans.BodyData[ iBodyIndex ].Book : m_objTrans.BodyData[ iBodyIndex ].Code ), m_objTrans.Header.HeaderId, ( m_objVoucherSettings.Inventory.InventoryFlag & (uint )InventoryFlags.SubjectToInspection ) != 0, ( ( m_iVoucherType & 0xFF00 ) == ( int ) VTTYPE.PaymentVoucher )||( ( m_iVoucherType & 0xFF00 ) == ( int ) VTTYPE.Payment)? bExchangeChanged : bIsCr ? !m_bNegative : m_bNegative, objTransRight.AllowOnAccount, m_objTrans.Header.DocNo, m_objTrans.BodyData[ iBodyIndex ].FATag, ( VTTYPE ) ( m_iVoucherType & 0xFF00 ), eBillType, iColIndex < m_iAmountCol ,sNarration, string.Empty, ( double )m_dGeneralRoundOff, m_iRoundingType, false, bIsMaintainInExchangeRateChange);

				// The message is shown but processing goes on when bAdjusted is true.
				if( objAdjustmentBills.TagChanged )
					FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCannotChangeTag"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);

				if( bAdjusted )
				{
					#region Post Exchange Rate Difference

					// Rate used to bring native amounts into voucher currency. It stays 1 when
					// bills are kept in invoice currency. Otherwise it is m_dExchangeRate when
					// positive, else this row's entry in m_lstCurrencyExchange.
					dExchRate = 1;

					if( !objAdjustmentBills.MaintainInInvoiceCurrency )
					{
						if( m_dExchangeRate > 0 )
							dExchRate = m_dExchangeRate;
						else if( m_lstCurrencyExchange.Count > 0 )
							for( int iTemp = 0; iTemp < m_lstCurrencyExchange.Count; iTemp++ )
								if( m_lstCurrencyExchange[ iTemp ].ID == iRowIndex )
								{
									dExchRate = System.Convert.ToDecimal( m_lstCurrencyExchange[ iTemp ].Tag );
									break;
								}
					}

					// With an on-account or on-advance-account bill, or a call from before the
					// amount column, the amount is AdjustBill's dAmount, e.g. 700 at rate 3.5
					// gives 200. Otherwise the amount already typed in the grid is kept.
					if( objAdjustmentBills.AdjustedBills.Where( X => X.iKind == ReferenceDetailsKind.OnAccount || X.iKind == ReferenceDetailsKind.OnAdvAccount ).ToArray().Length > 0 || iColIndex < m_iAmountCol )
					{
						dAmount = objAdjustmentBills.dAmount;

						if (objAdjustmentBills.MaintainInInvoiceCurrency)
							dExchRate = 1;
						else
							dAmount /= dExchRate;
					}
					else
					{
						iEx = 0;

						// Without an amount column, the debit column is used when it is non-zero,
						// otherwise the credit column.
						if( m_iAmountCol > 0 )
							iEx = m_iAmountCol;
						else
						{
							if (m_iDebitCol > 0)
								bDebit = Convert.ToDecimal(grdBody.GetText(iRowIndex, m_iDebitCol)) != 0;

							if (bDebit)
								iEx = m_iDebitCol;
							else
								iEx = m_iCreditCol;
						}

						dAmount = System.Convert.ToDecimal( grdBody.GetText( iRowIndex, iEx ) );
					}
					
					SetDirty( false );
					// The row no longer counts as lacking a reference, so it leaves the open-bill
					// list and loses its highlight.
					m_lstOpenBillPop.Remove( iRowIndex );
					grdBody.ClearMarkings( new int[] { iRowIndex } );		//To clear the background color to indicate reference is not specified.

					iExchDiffCol = -1;
					iLocalExchDiffCol = -1;

					if (m_objVoucherSettings.Misc.PostExchangeRate )
					{
						// iExchDiffCol is a position in m_lstLayoutColIndex, not a grid column
						// index; the grid column is looked up through that list when writing.
						for( iLayoutIndex = 0; iLayoutIndex < m_lstLayoutColIndex.Count; iLayoutIndex++ )
						{
							if( grdBody.Columns[ m_lstLayoutColIndex[ iLayoutIndex ] ].Name == "fExchRateDiff" )
							{
								iExchDiffCol = iLayoutIndex;
								break;
							}
						}

						// The loop ran to the end without finding the column. On Yes, the field is
						// created on the server and added to the grid, and the screen is reset.
						// The method then returns without storing this adjustment. On No, or when
						// the server returns 0, posting goes on without the column.
						if( iLayoutIndex == m_lstLayoutColIndex.Count )
						{
							var res = FMessageBox.Show( GlobalPref.GetResourceValueResx("msgExchDiffNotFound"), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.YesNo, MessageBoxImage.Error );

							if( res == MessageBoxResult.Yes )
							{
								dtpResult = global::Focus.Conn.Connection.CallServeRequest( ServiceType.Transactions, new object[] { TransMethods.AddVoucherHeaderDetail, new VWVoucherFields() { bBody = true, iDataTypeId = ( byte )DataTypes.GridDecimal, sFieldName = "fExchRateDiff", sCaption = "Exchange Diff", iNoDecimal = 4, bReadOnly = true, iVoucherType = m_iVoucherType, sColumnToType = "decimal(18,7)" }, true } );

								if( System.Convert.ToUInt32( dtpResult.ReturnData ) > 0 )
								{
									GridColumnDetails dgcd = new GridColumnDetails
									{
										Name = "fExchRateDiff",
										HeaderText = "Exchange Diff",
										ColumnType = GridColumnType.Decimal,
										DataType = ColumnDataType.Double,
										ReadOnly = true,
										Precision =
											GlobalPref.DefaultCurrency.NoofDecimals
									};

									VWVoucherFields vvfTemp = new VWVoucherFields
									{
										bBody = true,
										sFieldName = "fExchRateDiff",
										sCaption = "Exchange Diff",
										iDataTypeId = ( byte )DataTypes.GridDecimal,
										iFieldId = Convert.ToInt32( dtpResult.ReturnData ) | GlobalPref.tam_Body,
										iRoundOff = 4
									};

									// The new grid column's field id is the server's id ORed with
									// tam_Body, marking it a body field.
									dgcd.Tag = new FieldProperties( vvfTemp );
									grdBody.AddColumnToGrid( dgcd );
									m_lstLayoutColIndex.Add( grdBody.Columns.Count - 1 );
									grdBody.DataBind();
									await ResetScreen( true, true, false );
									return;
								}
							}
						}

						// The exchange differences of all adjusted bills are summed into the
						// current row only.
						if( iExchDiffCol >= 0 )
						{
							dTemp = 0;
							for( int iTemp = 0; iTemp < objAdjustmentBills.AdjustedBills.Length; iTemp++ )
								dTemp += objAdjustmentBills.AdjustedBills[ iTemp ].mExchangeDifference;

							grdBody.SetCellText( iRowIndex, m_lstLayoutColIndex[ iExchDiffCol ], Convert.ToString( dTemp ) );
						}

						// Post Local Exchange Difference

						if( GlobalPref.Preferences.GetValue(PreferenceCategories.GeneralLedger, (int)GeneralLedgerPref.EnableLocalCurrency) == ( int ) LocalCurrency.InPlaceLocal )
						{
							// Only when local currency is kept in place: same lookup and creation
							// as above, for the local exchange difference.
							for( iLayoutIndex = 0; iLayoutIndex < m_lstLayoutColIndex.Count; iLayoutIndex++ )
							{
								if( grdBody.Columns[ m_lstLayoutColIndex[ iLayoutIndex ] ].Name == "fLocalExchRateDiff" )
								{
									iLocalExchDiffCol = iLayoutIndex;
									break;
								}
							}

							if( iLayoutIndex == m_lstLayoutColIndex.Count )
							{
								var res = FMessageBox.Show( GlobalPref.GetResourceValueResx("msgExchDiffNotFound"), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.YesNo, MessageBoxImage.Error );

								if( res == MessageBoxResult.Yes )
								{
									dtpResult = global::Focus.Conn.Connection.CallServeRequest( ServiceType.Transactions, new object[] { TransMethods.AddVoucherHeaderDetail, new VWVoucherFields() { bBody = true, iDataTypeId = ( byte )DataTypes.GridDecimal, sFieldName = "fLocalExchRateDiff", sCaption = "Local Exchange Diff", iNoDecimal = 4, bReadOnly = true, iVoucherType = m_iVoucherType, sColumnToType = "decimal(18,7)" }, true } );

									if( System.Convert.ToUInt32( dtpResult.ReturnData ) > 0 )
									{
										GridColumnDetails dgcd = new GridColumnDetails
										{
											Name = "fLocalExchRateDiff",
											HeaderText = "Local Exchange Diff",
											ColumnType = GridColumnType.Decimal,
											DataType = ColumnDataType.Double,
											ReadOnly = true,
											Precision =
												GlobalPref.DefaultCurrency.NoofDecimals
										};

										VWVoucherFields vvfTemp = new VWVoucherFields
										{
											bBody = true,
											sFieldName = "fLocalExchRateDiff",
											sCaption = "Local Exchange Diff",
											iDataTypeId = ( byte )DataTypes.GridDecimal,
											iFieldId = Convert.ToInt32( dtpResult.ReturnData ) | GlobalPref.tam_Body,
											iRoundOff = 4
										};

										dgcd.Tag = new FieldProperties( vvfTemp );
										grdBody.AddColumnToGrid( dgcd );
										m_lstLayoutColIndex.Add( grdBody.Columns.Count - 1 );
										grdBody.DataBind();
										await ResetScreen( true, true, false );
										return;
									}
								}
							}

							if( iLocalExchDiffCol >= 0 )
							{
								dTemp = 0;
								for( int iTemp = 0; iTemp < objAdjustmentBills.AdjustedBills.Length; iTemp++ )
									dTemp += objAdjustmentBills.AdjustedBills[ iTemp ].mLocalExchangeDiff;

								grdBody.SetCellText( iRowIndex, m_lstLayoutColIndex[ iLocalExchDiffCol ], Convert.ToString( dTemp ) );
							}
						}
					}

					#endregion

					#region Post VAT

					// Only voucher types whose high byte (m_iVoucherType & 0xFF00) is one of these
					// five types get the VAT and row-splitting treatment.
					if( ( m_iVoucherType & 0xFF00 ) == ( int ) VTTYPE.CreditNote ||
						(m_iVoucherType & 0xFF00) == (int)VTTYPE.DebitNote ||
						(m_iVoucherType & 0xFF00) == (int)VTTYPE.SalesVat ||
						(m_iVoucherType & 0xFF00) == (int)VTTYPE.PurchaseVat ||
						(m_iVoucherType & 0xFF00) == (int)VTTYPE.FixedAssetVat		)
					{
						iNoOfApplicableBills = objAdjustmentBills.AdjustedBills.Length;

						if( m_objVoucherSettings.Misc.PostVAT )
						{
							iVatCol = -1;
							iTaxCodeCol = -1;
							dGainLoss = 0;

							// Unlike iExchDiffCol, these hold grid column indices. The loop stops
							// early only once both are found with values above 0.
							for( iBillIndex = 0; iBillIndex < m_lstLayoutColIndex.Count; iBillIndex++ )
							{
								FieldProperties fp1 = ( FieldProperties )grdBody.Columns[ m_lstLayoutColIndex[ iBillIndex ] ].Tag;

								if( fp1.FieldName.ToLower() == "taxcode")
									iTaxCodeCol = m_lstLayoutColIndex[ iBillIndex ];

								if( fp1.FieldName == "VAT" )
									iVatCol = m_lstLayoutColIndex[ iBillIndex ];

								if( iTaxCodeCol > 0 && iVatCol > 0 )
									break;
							}

							iDropPos = 0;
							// A first bill that is a new reference carries no VAT on this row.
							if( objAdjustmentBills.AdjustedBills[ 0 ].iRefType == (byte)ReferenceType.NewRef )
								grdBody.SetCellText( iRowIndex, iVatCol, 0 );

							iBillType = -1;

							if( m_iDebitCol > 0)
								bDebit = Convert.ToDecimal(grdBody.GetText(iRowIndex, m_iDebitCol)) != 0;

							// The tax code cell's value; rows whose value equals any of the listed
							// flags are not split or re-priced.
							iDropPos = grdBody.GetValue( iRowIndex, iTaxCodeCol );
							if( iDropPos != ( int ) GridColFlags.DIS_AS_BILL_REF && iDropPos != ( int ) GridColFlags.DIS_AS_TRAN_REF && iDropPos != ( int ) GridColFlags.INIT_AS_DEBIT && iDropPos != ( int ) GridColFlags.INIT_AS_CREDIT && iDropPos != ( int ) InvoiceType.JournalInvoice && iDropPos != ( int ) GridColFlags.ALLOW_DUPLICATE_ROW )
							{
								// A first bill with reference type below NewRef sets this row's
								// amount to its native amount divided by the rate. For the listed
								// tax codes VAT is taken out of that amount as inclusive: 1050 at
								// rate 1 and 5% gives 1050 × 5 / 105 = 50.
								if( objAdjustmentBills.AdjustedBills[ 0 ].iRefType < ( int ) ReferenceType.NewRef )
								{
									if( iDropPos == (int)GridColFlags.SALES_RETURN || 
										iDropPos == ( int ) InvoiceType.ExempRelSales || 
										iDropPos == (int)InvoiceType.ExempRelPurchase ||
										iDropPos == ( int ) GridColFlags.PURCHASE ||
										iDropPos == (int)InvoiceType.ReverseChargeSales ||
										iDropPos == (int)InvoiceType.ReverseChargePurchase ||
										iDropPos == (int)GridColFlags.CN_APPLICABLE_FOR_GTA)
									{
										decimal dVatPerc = 0;
										
										if( IsVatApplicable( iRowIndex ) )
											dVatPerc = iDropPos >= (int)GridColFlags.PURCHASE && iDropPos <= (int)GridColFlags.CN_APPLICABLE_FOR_GTA ? 5 : m_dVATPerc;
										 
										grdBody.SetCellText( iRowIndex, iVatCol, objAdjustmentBills.AdjustedBills[ 0 ].mNativeCurrency / dExchRate * dVatPerc /
																						   ( 100 + dVatPerc ) );
									}

									if( m_iAmountCol > 0 )
										grdBody.SetCellText(iRowIndex, m_iAmountCol, objAdjustmentBills.AdjustedBills[ 0 ].mNativeCurrency / dExchRate);
									else if(bDebit)
										grdBody.SetCellText(iRowIndex, m_iDebitCol, objAdjustmentBills.AdjustedBills[ 0 ].mNativeCurrency / dExchRate);
									else
										grdBody.SetCellText(iRowIndex, m_iCreditCol, objAdjustmentBills.AdjustedBills[ 0 ].mNativeCurrency / dExchRate);

									// iBillType records how many leading bills got their own row
									// (0 means one, 1 means two). dGainLoss being non-zero means
									// the first row was filled.
									iBillType = 0;
									dGainLoss = objAdjustmentBills.AdjustedBills[ 0 ].mNativeCurrency / dExchRate;
								}

								// A second bill below NewRef gets its own row. When the first row
								// was filled, the row is duplicated below and the copy inherits
								// the currency exchange entry and body code type of iRowIndex.
								// Otherwise the second bill is written into iRowIndex itself.
								if( iNoOfApplicableBills > 1 && objAdjustmentBills.AdjustedBills[ 1 ].iRefType < ( int ) ReferenceType.NewRef )
								{
									if( dGainLoss != 0 )
									{
										grdBody.DuplicateRows( iRowIndex );
										grdBody.SetCellText( iRowIndex + 1, 0, 0 );
										IncrementIndices(iRowIndex, 1, 0);

										if( m_iCurrencyCol > 0 )
										{
											for (int iCurIndex = 0; iCurIndex < m_lstCurrencyExchange.Count; iCurIndex++)
												if (m_lstCurrencyExchange[iCurIndex].ID == iRowIndex)
												{
													IdNamePair objAdditonal = new IdNamePair
													{
														ID = iRowIndex + 1,
														Name = m_lstCurrencyExchange[iCurIndex].Name,
														Tag = m_lstCurrencyExchange[iCurIndex].Tag
													};

													m_lstCurrencyExchange.Add(objAdditonal);
													break;
												}
										}

										m_lstBodyCodeType.Add( new IdNamePair( iRowIndex + 1, m_lstBodyCodeType.Where( X => X.ID == iRowIndex ).ToArray()[ 0 ].Tag ) );
									}

									// Here VAT is split only for SALES_RETURN and PURCHASE, a
									// narrower set than for the first bill.
									iDropPos = grdBody.GetValue( iRowIndex, iTaxCodeCol );
									if( iDropPos == ( int ) GridColFlags.SALES_RETURN || iDropPos == ( int ) GridColFlags.PURCHASE )
									{
										dTemp = 0;

										if( IsVatApplicable( iRowIndex ) )
											dTemp = iDropPos >= ( int )GridColFlags.PURCHASE && iDropPos <= ( int )GridColFlags.CN_APPLICABLE_FOR_GTA ? 5 : m_dVATPerc;

										grdBody.SetCellText( iRowIndex + ( dGainLoss != 0 ? 1 : 0 ), iVatCol, objAdjustmentBills.AdjustedBills[ 1 ].mNativeCurrency / dExchRate * dTemp /
																						   ( 100 + dTemp ) );
									}

									if( m_iAmountCol > 0 )
										grdBody.SetCellText(iRowIndex + (dGainLoss != 0 ? 1 : 0), m_iAmountCol, objAdjustmentBills.AdjustedBills[ 1 ].mNativeCurrency / dExchRate);
									else if(bDebit)
										grdBody.SetCellText(iRowIndex + (dGainLoss != 0 ? 1 : 0), m_iDebitCol, objAdjustmentBills.AdjustedBills[ 1 ].mNativeCurrency / dExchRate);
									else
										grdBody.SetCellText(iRowIndex + (dGainLoss != 0 ? 1 : 0), m_iCreditCol, objAdjustmentBills.AdjustedBills[ 1 ].mNativeCurrency / dExchRate);

									iBillType = 1;

									if (dGainLoss == 0)
										dGainLoss = objAdjustmentBills.AdjustedBills[ 1 ].mNativeCurrency / dExchRate;

									// Marks that bills were spread over several rows. This changes
									// how billwise data is stored below and triggers
									// SetSummaryInfo at the end.
									bCalAdjustedExchAccount = true;

									// The current row's entry keeps only the first bill, and its
									// Name becomes the amount cell times the sign, or dAmount
									// without an amount column.
									for( iBodyCounter = 0; iBodyCounter < m_lstBillwiseData.Count; iBodyCounter++ )
										if( m_lstBillwiseData[ iBodyCounter ].ID == iRowIndex )
										{
											m_lstBillwiseData[ iBodyCounter ].Tag = new BillAdjustment[] { objAdjustmentBills.AdjustedBills[ 0 ] };
											
											if(m_iAmountCol > 0)
												Convert.ToDecimal(grdBody[ iRowIndex, m_iAmountCol ]);
											else if(bDebit)
												Convert.ToDecimal(grdBody[ iRowIndex, m_iDebitCol ]);
											else
												Convert.ToDecimal(grdBody[ iRowIndex, m_iCreditCol ]);

											m_lstBillwiseData[ iBodyCounter ].Name = ( m_iAmountCol > 0 ? Convert.ToDecimal( grdBody[ iRowIndex, m_iAmountCol ] ) * iAmountSign : dAmount ).ToString();
											break;
										}

									// The second row's entry holds the second bill with amount
									// |native / rate| × sign, and its billwise cell shows that
									// bill.
									m_lstBillwiseData.Add( new IdNamePair( iRowIndex + 1, ( Math.Abs( objAdjustmentBills.AdjustedBills[ 1 ].mNativeCurrency / dExchRate ) * iAmountSign ).ToString(), new BillAdjustment[] { objAdjustmentBills.AdjustedBills[ 1 ] } ) );
									grdBody.SetCellText( iRowIndex + 1, m_iBillwiseCol, FormBillwiseString(new BillAdjustment[] { objAdjustmentBills.AdjustedBills[ 1 ] } ) );
								}

								// Bills after the ones given their own rows are grouped into one
								// more duplicated row. Only Adjust-flagged bills add to its
								// amount. With iBillType 1 and 4 bills, bills 2 and 3 go to row
								// iRowIndex + 2.
								if( dGainLoss != 0 && iBillType >= 0 && iNoOfApplicableBills > ( iBillType + 1 ) )
								{
									bCalAdjustedExchAccount = true;
									lstNativeCurrency = new List<BillAdjustment>();
									dBalAmount = 0;

									for( iLastCounter = iBillType+1; iLastCounter < iNoOfApplicableBills; iLastCounter++ )
									{
										lstNativeCurrency.Add( objAdjustmentBills.AdjustedBills[ iLastCounter ] );

										if( objAdjustmentBills.AdjustedBills[ iLastCounter ].iFlag == AdjustmentFlag.Adjust )
											dBalAmount += objAdjustmentBills.AdjustedBills[ iLastCounter ].mNativeCurrency / dExchRate;
									}

									grdBody.DuplicateRows( iRowIndex + iBillType );
									grdBody.SetCellText( iRowIndex + iBillType + 1, 0, 0 );

									// Exchange differences were summed onto iRowIndex earlier.
									// Once split, those cells are zeroed on the rows written so
									// far. The check is > 0 on the layout position.
									if( iExchDiffCol > 0 )
									{
										grdBody.SetCellText( iRowIndex, m_lstLayoutColIndex[ iExchDiffCol ], 0 );

										if( iBillType == 1 )
											grdBody.SetCellText( iRowIndex + 1, m_lstLayoutColIndex[ iExchDiffCol ], 0 );

										if( iLocalExchDiffCol > 0)
										{
											grdBody.SetCellText( iRowIndex, m_lstLayoutColIndex[ iLocalExchDiffCol ], 0 );

											if( iBillType == 1 )
												grdBody.SetCellText( iRowIndex + 1, m_lstLayoutColIndex[ iLocalExchDiffCol ], 0 );
										}
									}

									if( iVatCol > 0 )
										grdBody.SetCellText( iRowIndex + iBillType + 1, iVatCol, 0 );

									if(m_iAmountCol > 0)
										grdBody.SetCellText(iRowIndex + iBillType + 1, m_iAmountCol, dBalAmount);
									else if(bDebit)
										grdBody.SetCellText(iRowIndex + iBillType + 1, m_iDebitCol, dBalAmount);
									else
										grdBody.SetCellText(iRowIndex + iBillType + 1, m_iCreditCol, dBalAmount);

									// The copy sits right after row iRowIndex + iBillType, so
									// indices from there are moved by one.
									IncrementIndices(iRowIndex + iBillType, 1, 0);

									if (m_iCurrencyCol > 0)
									{
										for (int iLCounter = 0; iLCounter < m_lstCurrencyExchange.Count; iLCounter++)
											if (m_lstCurrencyExchange[iLCounter].ID == iRowIndex)
											{
												IdNamePair objAdditonal = new IdNamePair
												{
													ID = iRowIndex + iBillType + 1,
													Name = m_lstCurrencyExchange[iLCounter].Name,
													Tag = m_lstCurrencyExchange[iLCounter].Tag
												};

												m_lstCurrencyExchange.Add(objAdditonal);
												break;
											}
									}
									
									m_lstBodyCodeType.Add(new IdNamePair(iRowIndex + iBillType + 1, m_lstBodyCodeType.Where(X => X.ID == iRowIndex).ToArray()[0].Tag));

									// When two bills had their own rows, the current row's entry
									// was already trimmed above; this covers the one-row case.
									if( iBillType == 0 )
									{
										for( int iLCounter = 0; iLCounter < m_lstBillwiseData.Count; iLCounter++ )
											if( m_lstBillwiseData[ iLCounter ].ID == iRowIndex )
											{
												m_lstBillwiseData[ iLCounter ].Tag = new BillAdjustment[] { objAdjustmentBills.AdjustedBills[ 0 ] };

												if(m_iAmountCol > 0)
													dTemp = Convert.ToDecimal(grdBody[ iRowIndex, m_iAmountCol ]);
												else if(bDebit)
													dTemp = Convert.ToDecimal(grdBody[ iRowIndex, m_iDebitCol ]);
												else
													dTemp = Convert.ToDecimal(grdBody[ iRowIndex, m_iCreditCol ]);

												m_lstBillwiseData[ iLCounter ].Name = ( dTemp * iAmountSign ).ToString();
												break;
											}
									}

									m_lstBillwiseData.Add( new IdNamePair( iRowIndex + iBillType + 1, ( Math.Abs( dBalAmount ) * iAmountSign ).ToString(), lstNativeCurrency.ToArray() ) );
									grdBody.SetCellText( iRowIndex + iBillType + 1, m_iBillwiseCol, FormBillwiseString(lstNativeCurrency.ToArray()));
								}
							}
						}

						// The discount cell is cleared first, then refilled with the total of
						// discount-flagged bills.
						if( m_iRctDiscountCol > 0 )
							grdBody.SetCellText( iRowIndex, m_iRctDiscountCol, 0 );

						dROffDiff = 0;

						for( int iV1 = 0; iV1 < iNoOfApplicableBills; iV1++ )
						{
							// A non-zero discount bill with no discount column offers to create
							// fDiscount. As with the exchange columns, creation resets the screen
							// and returns before anything is stored.
							if( m_iRctDiscountCol == -1 && objAdjustmentBills.AdjustedBills[ iV1 ].mNativeCurrency != 0 && objAdjustmentBills.AdjustedBills[ iV1 ].iFlag == AdjustmentFlag.AdjustDiscount)
							{
								var res = FMessageBox.Show( GlobalPref.GetResourceValueResx("msgDiscNotFound"), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.YesNo, MessageBoxImage.Error );

								if( res == MessageBoxResult.Yes )
								{
									dtpResult = global::Focus.Conn.Connection.CallServeRequest( ServiceType.Transactions, new object[] { TransMethods.AddVoucherHeaderDetail, new VWVoucherFields() { bBody = true, iDataTypeId = ( byte )DataTypes.GridDecimal, sFieldName = "fDiscount", sCaption = "Discount", iNoDecimal = 4, bReadOnly = true, iVoucherType = m_iVoucherType, sColumnToType = "decimal(18,7)" }, true } );

									if( System.Convert.ToUInt32( dtpResult.ReturnData ) > 0 )
									{
										GridColumnDetails dgcd = new GridColumnDetails
										{
											Name = "fDiscount",
											HeaderText = "Discount",
											ColumnType = GridColumnType.Decimal,
											DataType = ColumnDataType.Double,
											ReadOnly = true,
											Precision =
												GlobalPref.DefaultCurrency.NoofDecimals
										};

										VWVoucherFields vvfTemp = new VWVoucherFields
										{
											bBody = true,
											iDataTypeId = ( byte )DataTypes.GridDecimal,
											sFieldName = "fDiscount",
											sCaption = "Discount",
											iFieldId = Convert.ToInt32( dtpResult.ReturnData ) | GlobalPref.tam_Body,
											iRoundOff = 4
										};

										dgcd.Tag = new FieldProperties( vvfTemp );
										grdBody.AddColumnToGrid( dgcd );
										m_lstLayoutColIndex.Add( grdBody.Columns.Count - 1 );
										m_iRctDiscountCol = Convert.ToInt16( grdBody.Columns.Count - 1 );
										grdBody.DataBind();
										await ResetScreen( true, true, false );
										return;
									}
								}
							}
                            
							// Discount amounts are summed in native currency, without dividing by
							// the rate.
							if( objAdjustmentBills.AdjustedBills[ iV1 ].iFlag == AdjustmentFlag.AdjustDiscount)
								dROffDiff += objAdjustmentBills.AdjustedBills[ iV1 ].mNativeCurrency;

							// Records each bill's pay account against the row. An existing entry
							// is updated only for a positive iPayAccountId. When the loop finds no
							// match, including every bill with a non-positive id, a new entry is
							// appended.
							int i = 0;
							for (; i < m_lstAccoutToPost.Count; i++)
								if( m_lstAccoutToPost[ i ].ID == iRowIndex && objAdjustmentBills.AdjustedBills[ iV1 ].iPayAccountId > 0 )
								{
									m_lstAccoutToPost[ i ].Tag = objAdjustmentBills.AdjustedBills[ iV1 ].iPayAccountId;
									break;
								}
                            
							if( i == m_lstAccoutToPost.Count )
								m_lstAccoutToPost.Add( new IdNamePair( iRowIndex, objAdjustmentBills.AdjustedBills[ iV1 ].iPayAccountId ) );
						}

						if( m_iRctDiscountCol > 0)
							grdBody.SetCellText( iRowIndex, m_iRctDiscountCol, dROffDiff );
					}

					#endregion

					// A single bill not spread over rows puts |dAmount| with the row's sign into
					// the amount column.
					if (lstAllBills.Count == 1 && !bCalAdjustedExchAccount && m_iAmountCol > 0)
						grdBody.SetCellText(iRowIndex, m_iAmountCol, Math.Abs(dAmount) * iAmountSign );

					// After a split only the first bill remains, so the storing loops below handle
					// iRowIndex alone; the other rows were stored above.
					if (bCalAdjustedExchAccount)
						objAdjustmentBills.AdjustedBills = new BillAdjustment[] { objAdjustmentBills.AdjustedBills[0] };
				}
				else
					return;
			}

			// No earlier entry for this row: one is added.
			if(iRowWith12.Length == 0)
			{
				if(!bCalAdjustedExchAccount)
				{
					// Bills kept in invoice currency are rounded with the voucher's round-off when
					// there is no currency column and the voucher rate is not 1, since the amount
					// is then in foreign currency. All other cases use the default currency's
					// round-off.
					if(objAdjustmentBills.AdjustedBills[ 0 ].MaintainInInviceCurrency)
					{
						if( m_iCurrencyCol < 0 && m_dExchangeRate != 1 )	// possible case of other currency trans. where multicurcol is not present
							dAmount = FRoundOff( dAmount, m_dGeneralRoundOff, GlobalPref.DefaultCurrency.RoundingType );
						else
							dAmount = FRoundOff( dAmount, GlobalPref.DefaultCurrency.GeneralRoundOff, GlobalPref.DefaultCurrency.RoundingType );
					}
					else
						dAmount = FRoundOff( dAmount, GlobalPref.DefaultCurrency.GeneralRoundOff, GlobalPref.DefaultCurrency.RoundingType );

					m_lstBillwiseData.Add( new IdNamePair( iRowIndex, ( m_iAmountCol > 0 ? Math.Abs(dAmount) * iAmountSign : dAmount).ToString(), objAdjustmentBills.AdjustedBills ) );
				}
				else
					for( int iV1 = 0; iV1 < objAdjustmentBills.AdjustedBills.Length; iV1++ )
					{
						decimal dTemp2;

						dTemp2 = 0;
						if(m_iAmountCol > 0)
							dTemp2 = Convert.ToDecimal( grdBody[ iRowIndex + iV1, m_iAmountCol ] );
						else if(bDebit)
							dTemp2 = Convert.ToDecimal( grdBody[ iRowIndex + iV1, m_iDebitCol ] );
						else
							dTemp2 = Convert.ToDecimal( grdBody[ iRowIndex + iV1, m_iCreditCol ] );

						m_lstBillwiseData.Add( new IdNamePair( iRowIndex + iV1, ( dTemp2 * iAmountSign ).ToString(), new BillAdjustment[] { objAdjustmentBills.AdjustedBills[ iV1 ] } ) );

						if (iV1 > 0)
							grdBody.SetCellText(iRowIndex+iV1, m_iBillwiseCol, FormBillwiseString(m_lstBillwiseData[m_lstBillwiseData.Count - 1].Tag as BillAdjustment[]));
					}
			}
			else
			{
				// An earlier entry for this row is overwritten in place, with the same rounding as
				// above when not split.
				for( int iV1 = 0; iV1 < m_lstBillwiseData.Count; iV1++ )
					if( m_lstBillwiseData[ iV1 ].ID == iRowIndex )
					{
						if(!bCalAdjustedExchAccount)
						{
							if (objAdjustmentBills.AdjustedBills[0].MaintainInInviceCurrency)
							{
								if (m_iCurrencyCol < 0 && m_dExchangeRate != 1)		// possible case of other currency trans. where multicurcol is not present
									dAmount = FRoundOff(dAmount, m_dGeneralRoundOff, GlobalPref.DefaultCurrency.RoundingType);
								else
									dAmount = FRoundOff(dAmount, GlobalPref.DefaultCurrency.GeneralRoundOff, GlobalPref.DefaultCurrency.RoundingType);
							}
							else
								dAmount = FRoundOff(dAmount, GlobalPref.DefaultCurrency.GeneralRoundOff, GlobalPref.DefaultCurrency.RoundingType);

							m_lstBillwiseData[ iV1 ].Tag = objAdjustmentBills.AdjustedBills;
							m_lstBillwiseData[ iV1 ].Name = ( m_iAmountCol > 0 ? Math.Abs(dAmount) * iAmountSign : dAmount ).ToString();
							break;
						}
						else
						{
							// Split case: the entry keeps the first bill and its value is re-read
							// from the amount cell. Any further bills get entries for the
							// following rows.
							m_lstBillwiseData[ iV1 ].Tag = new BillAdjustment[] { objAdjustmentBills.AdjustedBills[0]};
							m_lstBillwiseData[ iV1 ].Name = (m_iAmountCol > 0 ? Convert.ToDecimal( grdBody[ iRowIndex, m_iAmountCol ] ) * iAmountSign : dAmount).ToString();

							for( int iB = 1; iB < objAdjustmentBills.AdjustedBills.Length; iB++ )
							{
								m_lstBillwiseData.Add( new IdNamePair( iRowIndex + iB, (m_iAmountCol > 0 ? Convert.ToDecimal( grdBody[ iRowIndex + iB, m_iAmountCol ]) * iAmountSign : dAmount ).ToString(), new BillAdjustment[] { objAdjustmentBills.AdjustedBills[ iB ] } ) );

								if (iB > 0)
									grdBody.SetCellText(iRowIndex + iB, m_iBillwiseCol, FormBillwiseString(m_lstBillwiseData[m_lstBillwiseData.Count - 1].Tag as BillAdjustment[]));
							}

							break;
						}
					}
			}

			if( iColIndex != ( grdBody.Columns.Count - 1 ) ) // If the tab key pressed from AmtCell, then the grid need to navigate to the next cell. 
			{
				grdBody.RaiseEvent( new KeyEventArgs( Keyboard.PrimaryDevice, PresentationSource.FromVisual( grdBody ), 0, Key.Tab ) { RoutedEvent = Keyboard.PreviewKeyDownEvent } );
			}

			// The summary is refreshed only when rows were added by splitting.
			if(bCalAdjustedExchAccount)
				SetSummaryInfo(decimal.Zero, -1, false);
		}
	}
}
