/*
 * Tag-wise breakup rows in fgTagWiseBreakUp are kept in step with the bill-wise amounts adjusted
 * in m_lstPendingBills, and a single edited bill is checked against its tag's breakup limit. Each
 * sync reads the breakup grid's data source into the shared m_arrBreakupByTag array. For each tag
 * it totals what the bills adjust, and fills the base, invoice and local (plus, for the single-row
 * check, native) amounts, then rebinds the array to the grid. CreateInstallmentGridColumns defines
 * the installment grid's columns from the currency flags, binds m_arrInstallments and hooks cell
 * events. Entering an installment row loads earlier adjustment vouchers for its reference.
 * Exceptions inside the try blocks show in a message box instead of propagating.
 */
using System;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;
using System.Linq;

using FControls;
using Focus.Export;
using Focus.Common.DataStructs;
using Focus.Common.Constants;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;

namespace Focus.Transactions.UI
{
	/// <summary>
	/// Interaction logic for wndAdjustmentByBill.xaml
	/// </summary>
	public partial class wndAdjustmentByBill : FPopupWindow
	{
		#region ===========INTERNALS==========

		/// <summary>
		/// Recomputes every tag-wise breakup row from the bills and reports success. It returns
		/// true on every path, including after a caught exception, so callers cannot use the result
		/// to reject input.
		/// </summary>
		private bool CheckAdjustmentAmountWithBreakupByTag()
		{
            try
            {
				// A zero amount to adjust skips the whole sync and leaves the breakup grid as it
				// is. Convert.ToDecimal throws on blank or non-numeric text, which lands in the
				// catch below: a message box is shown and true is returned.
				if(Convert.ToDecimal(this.tbAmountToAdjustInBaseCurrencyValue.Text) == 0)
				{
					return (true);
				}

				// The breakup grid's data source is expected to be an object array; OfType keeps
				// only BillAdjustment rows and silently drops anything else. The field is replaced
				// on each call, so it always reflects the grid's current rows.
				m_arrBreakupByTag = ((object[])this.fgTagWiseBreakUp.DataSource).OfType<BillAdjustment>().ToArray();
				BillAdjustment[] arrPendingBills = m_lstPendingBills.ToArray();

				// For each breakup row, every pending bill carrying the same iTag is summed. Two
				// breakup rows with the same tag therefore both receive the same full total.
				for(int i = 0; i < m_arrBreakupByTag.Length; i++)
				{
					int iTagId = m_arrBreakupByTag[i].iTag;

					decimal mAmountAdjustedByBillWise = 0;
                  
					for(int j = 0; j < arrPendingBills.Length; j++)
					{
						if(arrPendingBills[j].iTag == iTagId)
						{
							// A bill's contribution is the sum of its two base-currency adjusted
							// figures. For example, bills of 100 + 20 and 50 + 0 on one tag give
							// 170.
							mAmountAdjustedByBillWise += arrPendingBills[j].mAAIDBaseCurrency + arrPendingBills[j].mAAdIDBaseCurrency;
						}
					}

					// The base total drives the other two currencies. With a conversion rate of 2,
					// the 170 above becomes 340 in invoice currency. A local rate of 0.5 turns
					// that into 170 in local currency, rounded by the row's own local round-off,
					// rounding type and decimals. The invoice figure is left unrounded.
					m_arrBreakupByTag[i].mAAIDBaseCurrency = mAmountAdjustedByBillWise;
					m_arrBreakupByTag[i].mAAIDInvoiceCurrency = mAmountAdjustedByBillWise * m_arrBreakupByTag[i].mBATDConversionRate;
                    m_arrBreakupByTag[i].mAAIDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_arrBreakupByTag[i].mAAIDInvoiceCurrency * m_arrBreakupByTag[i].mBATDLocalConversionRate, Convert.ToDouble(m_arrBreakupByTag[i].dLocalGeneralRoundOff),m_arrBreakupByTag[i].iLocalRoundingType,Convert.ToInt32(m_arrBreakupByTag[i].iLocalNoOfDecimals)));

				}

				// Reassigning the data source pushes the updated rows back so the grid shows the
				// new totals.
				this.fgTagWiseBreakUp.DataSource = m_arrBreakupByTag;

				return (true);
			}
			catch(Exception exp)
			{
				// After the message box, execution falls through to the final return true.
				System.Windows.MessageBox.Show(exp.Message);
			}

            return true;
		}

		/// <summary>
		/// Checks one edited bill row, given by its index in m_lstPendingBills, against the breakup
		/// limit of that bill's tag. It returns true when the tag's bill-wise total fits within the
		/// breakup base amount and false when it exceeds it. In both cases the first breakup row
		/// for the tag is refreshed. The zero-amount shortcut and the exception path also return
		/// true.
		/// </summary>
		private bool CheckAdjustmentAmountWithBreakupAmount(int iRowIndex)
		{
            try
            {
                if (Convert.ToDecimal(this.tbAmountToAdjustInBaseCurrencyValue.Text) == 0)
				{
					return (true);
				}

				m_arrBreakupByTag = ((object[])this.fgTagWiseBreakUp.DataSource).OfType<BillAdjustment>().ToArray();
				BillAdjustment[] arrPendingBills = m_lstPendingBills.ToArray();

				// iRowIndex indexes the pending-bill list, not the breakup grid. An index outside
				// the list throws, and the catch turns that into a message box and a true result.
				int iTagId = arrPendingBills[iRowIndex].iTag;

				// The limit is the sum of mBATDBaseCurrency over all breakup rows with this tag.
				decimal mAmountToadjustByTag = 0;

				for(int i = 0; i < m_arrBreakupByTag.Length; i++)
				{
					if(m_arrBreakupByTag[i].iTag == iTagId)
					{
						mAmountToadjustByTag += m_arrBreakupByTag[i].mBATDBaseCurrency;
					}
				}

				// Bill-wise total for the tag, including the edited row, computed the same way as
				// in CheckAdjustmentAmountWithBreakupByTag.
				decimal mAmountAdjustedByBillWise = 0;

				for(int j = 0; j < arrPendingBills.Length; j++)
				{
					if(arrPendingBills[j].iTag == iTagId)
					{
						mAmountAdjustedByBillWise += arrPendingBills[j].mAAIDBaseCurrency + arrPendingBills[j].mAAdIDBaseCurrency;
					}
				}

				// Equality counts as fitting. With a limit of 1000 and bills of 600 and 400 on the
				// tag, this branch is taken and 1000 is written to the breakup row.
				if(mAmountToadjustByTag >= mAmountAdjustedByBillWise)
				{
					// Only the first breakup row with the tag is written, because of the break.
					// Any further rows with the same tag keep their old adjusted amounts even
					// though they were counted in the limit.
					for(int i = 0; i < m_arrBreakupByTag.Length; i++)
					{
						if(m_arrBreakupByTag[i].iTag == iTagId)
						{
							m_arrBreakupByTag[i].mAAIDBaseCurrency = mAmountAdjustedByBillWise;
							m_arrBreakupByTag[i].mAAIDInvoiceCurrency = mAmountAdjustedByBillWise * m_arrBreakupByTag[i].mBATDConversionRate;
                            m_arrBreakupByTag[i].mAAIDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_arrBreakupByTag[i].mAAIDInvoiceCurrency * m_arrBreakupByTag[i].mBATDLocalConversionRate, Convert.ToDouble(m_arrBreakupByTag[i].dLocalGeneralRoundOff), m_arrBreakupByTag[i].iLocalRoundingType, Convert.ToInt32(m_arrBreakupByTag[i].iLocalNoOfDecimals)));
							// Native amount is the base total divided by m_objBillFilter.dRate,
							// rounded with the transaction currency's settings. A dRate of zero
							// throws on division, which is caught, so the method shows the message
							// and returns true.
							m_arrBreakupByTag[i].mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(mAmountAdjustedByBillWise / m_objBillFilter.dRate, Convert.ToDouble(m_TransactionCurrency.GeneralRoundOff), m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));

							break;
						}
					}

					this.fgTagWiseBreakUp.DataSource = m_arrBreakupByTag;

					return (true);
				}
				else
				{
					// Over the limit: the breakup row is rebuilt without the edited bill, so it
					// shows only what the other bills on the tag adjust. With a limit of 1000,
					// bills of 600 and 500 where the 500 row was edited give 1100. That exceeds
					// 1000, so 600 is written and false is returned.
					mAmountAdjustedByBillWise = 0;

					for(int i = 0; i < arrPendingBills.Length; i++)
					{
						// The edited row is excluded by its position i, which matches iRowIndex
						// because arrPendingBills is built from m_lstPendingBills in list order.
						if(arrPendingBills[i].iTag == iTagId && iRowIndex != i)
						{
							mAmountAdjustedByBillWise += arrPendingBills[i].mAAIDBaseCurrency + arrPendingBills[i].mAAdIDBaseCurrency;
						}
					}

					for(int i = 0; i < m_arrBreakupByTag.Length; i++)
					{
						if(m_arrBreakupByTag[i].iTag == iTagId)
						{
							m_arrBreakupByTag[i].mAAIDBaseCurrency = mAmountAdjustedByBillWise;
							m_arrBreakupByTag[i].mAAIDInvoiceCurrency = mAmountAdjustedByBillWise * m_arrBreakupByTag[i].mBATDConversionRate;
                            m_arrBreakupByTag[i].mAAIDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_arrBreakupByTag[i].mAAIDInvoiceCurrency * m_arrBreakupByTag[i].mBATDLocalConversionRate, Convert.ToDouble(m_arrBreakupByTag[i].dLocalGeneralRoundOff), m_arrBreakupByTag[i].iLocalRoundingType, Convert.ToInt32(m_arrBreakupByTag[i].iLocalNoOfDecimals)));
							m_arrBreakupByTag[i].mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(mAmountAdjustedByBillWise / m_objBillFilter.dRate,Convert.ToDouble(m_TransactionCurrency.GeneralRoundOff),m_TransactionCurrency.RoundingType,m_TransactionCurrency.NoofDecimals));

							break;
						}
					}

					this.fgTagWiseBreakUp.DataSource = m_arrBreakupByTag;
					// False tells the caller the edited bill's amount does not fit the tag's
					// breakup; this method does not reset the bill row itself.
					return (false);
				}
			}
			catch(Exception exp)
			{
				System.Windows.MessageBox.Show(exp.Message);
			}

            return true;
		}

		/// <summary>
		/// Rebuilds the installment grid's full column set, binds m_arrInstallments, and attaches
		/// the cell events. Which amount columns are visible or editable depends on
		/// m_bBaseCurrencyOnly, bMaintainInInvoiceCurrency, bUseLocalCurrency, m_iFATagId and the
		/// new-reference account/product flags, so those must be set before this runs. Any
		/// exception is shown in a message box and leaves the grid partly built.
		/// </summary>
		private void CreateInstallmentGridColumns()
		{
			try
			{
				// Existing columns are removed first, so the column order below is the grid's
				// order on every call.
				this.fgInstallment.Columns.Clear();

				// The leading key columns are all hidden; they carry the row's identifiers and
				// references through the grid without showing them.
				GridColumnDetails objColCode = new GridColumnDetails();
				objColCode.Hidden = true;
				objColCode.DataType = ColumnDataType.ttInt;
				objColCode.HeaderText = GlobalPref.GetResourceValueResx("colCode"); 
				objColCode.DataPropertyname = "iCode";
				objColCode.Name = "iCode";
				objColCode.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objColCode);

				GridColumnDetails objColBodyId = new GridColumnDetails();
				objColBodyId.Hidden = true;
				objColBodyId.DataType = ColumnDataType.ttInt;
				objColBodyId.HeaderText = GlobalPref.GetResourceValueResx("colRefID"); 
				objColBodyId.DataPropertyname = "iBodyId";
				objColBodyId.Name = "iBodyId";
				objColBodyId.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objColBodyId);

				GridColumnDetails objColRef = new GridColumnDetails();
				objColRef.Hidden = true;
				objColRef.DataType = ColumnDataType.ttLong;
				objColRef.HeaderText = GlobalPref.GetResourceValueResx("colRef"); 
				objColRef.DataPropertyname = "iRef";
				objColRef.Name = "iRef";
				objColRef.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objColRef);

				GridColumnDetails objColRefType = new GridColumnDetails();
				objColRefType.Hidden = true;
				objColRefType.DataType = ColumnDataType.ttSmallInt;
				objColRefType.HeaderText = GlobalPref.GetResourceValueResx("colRefType"); 
				objColRefType.DataPropertyname = "iRefType";
				objColRefType.Name = "iRefType";
				objColRefType.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objColRefType);

				GridColumnDetails objColCurrencyId = new GridColumnDetails();
				objColCurrencyId.Hidden = true;
				objColCurrencyId.DataType = ColumnDataType.ttInt;
				objColCurrencyId.HeaderText = GlobalPref.GetResourceValueResx("colCurrency");
				objColCurrencyId.DataPropertyname = "iCurrencyId";
				objColCurrencyId.Name = "iCurrencyId";
				objColCurrencyId.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objColCurrencyId);

				GridColumnDetails objColARTag = new GridColumnDetails();
				objColARTag.Hidden = true;
				objColARTag.DataType = ColumnDataType.ttInt;
				objColARTag.HeaderText = GlobalPref.GetResourceValueResx("colARTag"); 
				objColARTag.DataPropertyname = "iARTag";
				objColARTag.Name = "iARTag";
				objColARTag.Hidden = true;
				objColARTag.DataType = ColumnDataType.ttInt;

				this.fgInstallment.AddColumnToGrid(objColARTag);

				GridColumnDetails objColAPTag = new GridColumnDetails();
				objColAPTag.Hidden = true;
				objColAPTag.DataType = ColumnDataType.ttInt;
				objColAPTag.HeaderText = GlobalPref.GetResourceValueResx("colAPTag"); 
				objColAPTag.DataPropertyname = "iAPTag";
				objColAPTag.Name = "iAPTag";
				objColAPTag.Hidden = true;
				objColAPTag.DataType = ColumnDataType.ttInt;

				this.fgInstallment.AddColumnToGrid(objColAPTag);

				GridColumnDetails objColReference = new GridColumnDetails();
				objColReference.HeaderText = GlobalPref.GetResourceValueResx("colDocumentNo"); 
				objColReference.DataPropertyname = "sReference";
				objColReference.Name = "sReference";
				objColReference.Width = 150;
				objColReference.ReadOnly = true;
				objColReference.Hidden = true;
				objColReference.DataType = ColumnDataType.ttInt;

				this.fgInstallment.AddColumnToGrid(objColReference);

				// The due date is the one column here set explicitly editable from the start.
				GridColumnDetails objColDueDate = new GridColumnDetails();
				objColDueDate.HeaderText = GlobalPref.GetResourceValueResx("colDueDate"); 
				objColDueDate.DataPropertyname = "dDueDate";
				objColDueDate.Name = "dDueDate";
				objColDueDate.ColumnType = GridColumnType.Date;
				objColDueDate.DataType = ColumnDataType.ttInt;
				objColDueDate.ReadOnly = false;
				objColDueDate.Width = 150;

				this.fgInstallment.AddColumnToGrid(objColDueDate);

				// The tag column's header and master type come from the window's new-reference
				// settings. As an option column it stores iMasterId and displays sName, and it
				// stays hidden and read-only.
				GridColumnDetails objColTag = new GridColumnDetails();
				objColTag.HeaderText = this.m_strNewRefTagName; 
				objColTag.ColumnType = GridColumnType.Option;
				objColTag.DisplayColumn = "sName";
				objColTag.PrimaryColumn = "iMasterId";
				objColTag.DataPropertyname = "iTag";
				objColTag.OptType = OptionControlType.seloptControl;
				objColTag.DataType = ColumnDataType.ttInt;
				objColTag.MasterTypeId = m_iNewRefMasterTypeId;
				objColTag.Name = "iTag";
				objColTag.Width = 150;
				objColTag.ReadOnly = true;
				objColTag.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objColTag);

				GridColumnDetails objColAccount = new GridColumnDetails();
				objColAccount.HeaderText = GlobalPref.GetResourceValueResx("colAccount"); 
				objColAccount.ColumnType = GridColumnType.Option;
				objColAccount.DisplayColumn = "sName";
				objColAccount.PrimaryColumn = "iMasterId";
				objColAccount.DataPropertyname = "iAccount";
				objColAccount.OptType = OptionControlType.seloptControl;
				objColAccount.DataType = ColumnDataType.ttInt;
				objColAccount.MasterTypeId = 1;
				objColAccount.Name = "iAccount";
				objColAccount.Width = 150;
				objColAccount.ReadOnly = true;

				// The account column is shown only when m_bAccountNewRef is set. Customizable
				// false applies either way.
				if(!this.m_bAccountNewRef)
				{
					objColAccount.Hidden = true;
				}
		

				objColAccount.Customizable = false;

				this.fgInstallment.AddColumnToGrid(objColAccount);
				
				GridColumnDetails objColProduct = new GridColumnDetails();
				objColProduct.HeaderText = GlobalPref.GetResourceValueResx("colProduct");
				objColProduct.ColumnType = GridColumnType.Option;
				objColProduct.DisplayColumn = "sName";
				objColProduct.PrimaryColumn = "iMasterId";
				objColProduct.DataPropertyname = "iProduct";
				objColProduct.OptType = OptionControlType.seloptControl;
				objColProduct.DataType = ColumnDataType.ttInt;
				objColProduct.MasterTypeId = 2;
				objColProduct.Name = "iProduct";
				objColProduct.Width = 150;
				objColProduct.ReadOnly = true;

				// Same rule for the product column, driven by m_bProductNewRef.
				if(!this.m_bProductNewRef)
				{
					objColProduct.Hidden = true;
				}
	
				objColProduct.Customizable = false;

				this.fgInstallment.AddColumnToGrid(objColProduct);

                GridColumnDetails objColBATDConversionRate = new GridColumnDetails();
                objColBATDConversionRate.DataType = ColumnDataType.ttNumeric;
                objColBATDConversionRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                objColBATDConversionRate.DataPropertyname = "mBATDConversionRate";
                objColBATDConversionRate.Width = 150;
                objColBATDConversionRate.ColumnType = GridColumnType.Textbox;
                objColBATDConversionRate.ReadOnly = true;
                objColBATDConversionRate.Name = "mBATDConversionRate";
                objColBATDConversionRate.Hidden = true;
				objColBATDConversionRate.Precision = 10;

				// The conversion rate is shown whenever amounts are not held in base currency
				// only, or the document is kept in invoice currency.
				if(!this.m_bBaseCurrencyOnly || this.bMaintainInInvoiceCurrency )
				{
					objColBATDConversionRate.Hidden = false;
				}

                this.fgInstallment.AddColumnToGrid(objColBATDConversionRate);

				GridColumnDetails objColBATDBillCurrency = new GridColumnDetails();
				objColBATDBillCurrency.DataType = ColumnDataType.ttNumeric;
				objColBATDBillCurrency.HeaderText = GlobalPref.GetResourceValueResx("lblTransactionCurrency");
				objColBATDBillCurrency.DataPropertyname = "mBATDBillCurrency";
				objColBATDBillCurrency.Width = 150;
				objColBATDBillCurrency.ColumnType = GridColumnType.Textbox;
				objColBATDBillCurrency.ShowTotal = true;
				objColBATDBillCurrency.ReadOnly = true;
				objColBATDBillCurrency.Name = "mBATDBillCurrency";
				objColBATDBillCurrency.Hidden = false;
				objColBATDBillCurrency.Precision = m_iPrecision;

				// Under the same condition the transaction-currency amount becomes editable.
				// Otherwise it is visible but read-only.
				if(!this.m_bBaseCurrencyOnly || this.bMaintainInInvoiceCurrency)
				{
					objColBATDBillCurrency.Hidden = false;
					objColBATDBillCurrency.ReadOnly = false;
				}
				
				this.fgInstallment.AddColumnToGrid(objColBATDBillCurrency);

				GridColumnDetails objColBATDBaseCurrency = new GridColumnDetails();
				objColBATDBaseCurrency.DataType = ColumnDataType.ttNumeric;
				objColBATDBaseCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBaseCurrency");
				objColBATDBaseCurrency.DataPropertyname = "mBATDBaseCurrency";
				objColBATDBaseCurrency.Width = 150;
				objColBATDBaseCurrency.ColumnType = GridColumnType.Textbox;
                objColBATDBaseCurrency.ReadOnly = false;
                objColBATDBaseCurrency.Name = "mBATDBaseCurrency";
                objColBATDBaseCurrency.Hidden = false;
				objColBATDBaseCurrency.ShowTotal = true;
				objColBATDBaseCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
					

				// Editability switches to the other amount: the base-currency column is editable
				// only when the bill-currency column is not. Exactly one of the two is open for
				// entry under any combination of the flags.
				if(!this.m_bBaseCurrencyOnly || this.bMaintainInInvoiceCurrency )
				{
					objColBATDBaseCurrency.ReadOnly = true;
				}
					
				this.fgInstallment.AddColumnToGrid(objColBATDBaseCurrency);

				
				// Hidden lookup column resolving the local currency id through the
				// vCore_CurrencyExchange view: it stores iCurrencyId and displays sCurrencyCode.
				GridColumnDetails objColLocalCurrencyId = new GridColumnDetails();
				objColLocalCurrencyId.ColumnType = GridColumnType.Option;
				objColLocalCurrencyId.OptType = OptionControlType.optControl;
				objColLocalCurrencyId.DataType = ColumnDataType.ttInt;
				objColLocalCurrencyId.HeaderText = GlobalPref.GetResourceValueResx("colCurrency"); 
				objColLocalCurrencyId.DataPropertyname = "iLocalCurrencyId";
				objColLocalCurrencyId.Name = "iLocalCurrencyId";
				objColLocalCurrencyId.Hidden = true;
				objColLocalCurrencyId.TableView = "vCore_CurrencyExchange";
				objColLocalCurrencyId.PrimaryColumn = "iCurrencyId";
				objColLocalCurrencyId.DisplayColumn = "sCurrencyCode";
				objColLocalCurrencyId.Width = 50;

				this.fgInstallment.AddColumnToGrid(objColLocalCurrencyId);

				GridColumnDetails objColBATDLocalConversionRate = new GridColumnDetails();
				objColBATDLocalConversionRate.DataType = ColumnDataType.ttNumeric;
				objColBATDLocalConversionRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
				objColBATDLocalConversionRate.DataPropertyname = "mBATDLocalConversionRate";
				objColBATDLocalConversionRate.Width = 150;
				objColBATDLocalConversionRate.ColumnType = GridColumnType.Textbox;
				objColBATDLocalConversionRate.ReadOnly = true;
				objColBATDLocalConversionRate.Name = "mBATDLocalConversionRate";
				objColBATDLocalConversionRate.Hidden = true;
				objColBATDLocalConversionRate.Precision = 10;

				this.fgInstallment.AddColumnToGrid(objColBATDLocalConversionRate);

				GridColumnDetails objColBATDLocalCurrency = new GridColumnDetails();
				objColBATDLocalCurrency.DataType = ColumnDataType.ttNumeric;
				objColBATDLocalCurrency.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency"); 
				objColBATDLocalCurrency.DataPropertyname = "mBATDLocalCurrency";
				objColBATDLocalCurrency.Width = 150;
				objColBATDLocalCurrency.ColumnType = GridColumnType.Textbox;
				objColBATDLocalCurrency.ReadOnly = true;
				objColBATDLocalCurrency.Name = "mBATDLocalCurrency";
				objColBATDLocalCurrency.ShowTotal = true;
				objColBATDLocalCurrency.Precision = m_iLocalPrecision;

				// The local-currency amount is shown only when local currency is in use and
				// m_iFATagId is positive. With m_iFATagId at zero it stays hidden even if
				// bUseLocalCurrency is true.
				if(this.bUseLocalCurrency && this.m_iFATagId > 0)
				{
					objColBATDLocalCurrency.Hidden = false;
				}
				else
				{
					objColBATDLocalCurrency.Hidden = true;
                }
				// This assignment comes after the one above, so the column's effective precision
				// is the local currency's number of decimals.
				objColBATDLocalCurrency.Precision = m_LocalCurrency.NoofDecimals;
                this.fgInstallment.AddColumnToGrid(objColBATDLocalCurrency);
				
				GridColumnDetails objColBAIDConversionRate = new GridColumnDetails();
				objColBAIDConversionRate.DataType = ColumnDataType.ttNumeric;
				objColBAIDConversionRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
				objColBAIDConversionRate.DataPropertyname = "mBAIDConversionRate";
				objColBAIDConversionRate.Width = 150;
				objColBAIDConversionRate.ColumnType = GridColumnType.Textbox;
				objColBAIDConversionRate.ReadOnly = true;
				objColBAIDConversionRate.Name = "mBAIDConversionRate";
				objColBAIDConversionRate.Hidden = true;
				objColBAIDConversionRate.Precision = 10;

				this.fgInstallment.AddColumnToGrid(objColBAIDConversionRate);

				GridColumnDetails objColBAIDInvoiceCurrency = new GridColumnDetails();
				objColBAIDInvoiceCurrency.DataType = ColumnDataType.ttNumeric;
				objColBAIDInvoiceCurrency.HeaderText = GlobalPref.GetResourceValueResx("colInvoiceCurrency"); 
				objColBAIDInvoiceCurrency.DataPropertyname = "mBAIDInvoiceCurrency";
				objColBAIDInvoiceCurrency.Width = 150;
				objColBAIDInvoiceCurrency.ColumnType = GridColumnType.Textbox;
				objColBAIDInvoiceCurrency.ReadOnly = true;
				objColBAIDInvoiceCurrency.ShowTotal = true;
				objColBAIDInvoiceCurrency.Name = "mBAIDInvoiceCurrency";
				objColBAIDInvoiceCurrency.Hidden = true;
				objColBAIDInvoiceCurrency.Precision = m_iPrecision;

				this.fgInstallment.AddColumnToGrid(objColBAIDInvoiceCurrency);

				GridColumnDetails objColBAIDLocalConversionRate = new GridColumnDetails();
				objColBAIDLocalConversionRate.DataType = ColumnDataType.ttNumeric;
				objColBAIDLocalConversionRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
				objColBAIDLocalConversionRate.DataPropertyname = "mBAIDLocalConversionRate";
				objColBAIDLocalConversionRate.Width = 150;
				objColBAIDLocalConversionRate.ColumnType = GridColumnType.Textbox;
				objColBAIDLocalConversionRate.ReadOnly = true;
				objColBAIDLocalConversionRate.Name = "mBAIDLocalConversionRate";
				objColBAIDLocalConversionRate.Hidden = true;
				objColBAIDLocalConversionRate.Precision = 10;

				this.fgInstallment.AddColumnToGrid(objColBAIDLocalConversionRate);

				GridColumnDetails objColBAIDLocalCurrency = new GridColumnDetails();
				objColBAIDLocalCurrency.DataType = ColumnDataType.ttNumeric;
				objColBAIDLocalCurrency.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency"); 
				objColBAIDLocalCurrency.DataPropertyname = "mBAIDLocalCurrency";
				objColBAIDLocalCurrency.Width = 150;
				objColBAIDLocalCurrency.ColumnType = GridColumnType.Textbox;
				objColBAIDLocalCurrency.ReadOnly = true;
				objColBAIDLocalCurrency.Name = "mBAIDLocalCurrency";
				objColBAIDLocalCurrency.ShowTotal = true;
				objColBAIDLocalCurrency.Hidden = true;
				objColBAIDLocalCurrency.Precision = m_LocalCurrency.NoofDecimals;

				this.fgInstallment.AddColumnToGrid(objColBAIDLocalCurrency);

				// The adjusted-amount columns below are all hidden. They are written by
				// CheckAdjustmentAmountWithBreakupByTag and CheckAdjustmentAmountWithBreakupAmount
				// logic and feed the row totals. Conversion-rate columns use 10 decimals, base
				// amounts use the global decimal precision, invoice amounts m_iPrecision, and
				// local amounts the local currency's decimals.
				GridColumnDetails objColAAIDBaseCurrency = new GridColumnDetails();
				objColAAIDBaseCurrency.DataType = ColumnDataType.ttNumeric;
				objColAAIDBaseCurrency.DataPropertyname = "mAAIDBaseCurrency";
				objColAAIDBaseCurrency.Width = 150;
				objColAAIDBaseCurrency.ColumnType = GridColumnType.Textbox;
				objColAAIDBaseCurrency.ReadOnly = true;
				objColAAIDBaseCurrency.ShowTotal = true;
				objColAAIDBaseCurrency.Name = "mAAIDBaseCurrency";
				objColAAIDBaseCurrency.Hidden = true;
				objColAAIDBaseCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();


				this.fgInstallment.AddColumnToGrid(objColAAIDBaseCurrency);

				GridColumnDetails objColAAIDInvoiceCurrency = new GridColumnDetails();
				objColAAIDInvoiceCurrency.DataType = ColumnDataType.ttNumeric;
				objColAAIDInvoiceCurrency.HeaderText = GlobalPref.GetResourceValueResx("colInvoiceCurrency");  
				objColAAIDInvoiceCurrency.DataPropertyname = "mAAIDInvoiceCurrency"; 
				objColAAIDInvoiceCurrency.Width = 150;
				objColAAIDInvoiceCurrency.ColumnType = GridColumnType.Textbox;
				objColAAIDInvoiceCurrency.ReadOnly = true;
				objColAAIDInvoiceCurrency.ShowTotal = false;
                objColAAIDInvoiceCurrency.Name = "mAAIDInvoiceCurrency";
				objColAAIDInvoiceCurrency.Precision = m_iPrecision;
				objColAAIDInvoiceCurrency.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objColAAIDInvoiceCurrency);

				GridColumnDetails objColAAIDLocalCurrency = new GridColumnDetails();
				objColAAIDLocalCurrency.DataType = ColumnDataType.ttNumeric;
				objColAAIDLocalCurrency.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency"); 
				objColAAIDLocalCurrency.DataPropertyname = "mAAIDLocalCurrency";
				objColAAIDLocalCurrency.Width = 150;
				objColAAIDLocalCurrency.ColumnType = GridColumnType.Textbox;
				objColAAIDLocalCurrency.ReadOnly = true;
				objColAAIDLocalCurrency.Name = "mAAIDLocalCurrency";
				objColAAIDLocalCurrency.ShowTotal = true;
				objColAAIDLocalCurrency.Hidden = true;
				objColAAIDLocalCurrency.Precision = m_LocalCurrency.NoofDecimals;

				this.fgInstallment.AddColumnToGrid(objColAAIDLocalCurrency);

				GridColumnDetails objColAAdIDBaseCurrency = new GridColumnDetails();
				objColAAdIDBaseCurrency.DataType = ColumnDataType.ttNumeric;
				objColAAdIDBaseCurrency.DataPropertyname = "mAAdIDBaseCurrency";
				objColAAdIDBaseCurrency.Width = 150;
				objColAAdIDBaseCurrency.ColumnType = GridColumnType.Textbox;
				objColAAdIDBaseCurrency.ReadOnly = true;
				objColAAdIDBaseCurrency.ShowTotal = false;
				objColAAdIDBaseCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
				objColAAdIDBaseCurrency.Name = "mAAdIDBaseCurrency";
				objColAAdIDBaseCurrency.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objColAAdIDBaseCurrency);

				GridColumnDetails objColAAdIDInvoiceCurrency = new GridColumnDetails();
				objColAAdIDInvoiceCurrency.DataType = ColumnDataType.ttNumeric;
				objColAAdIDInvoiceCurrency.HeaderText = GlobalPref.GetResourceValueResx("colInvoiceCurrency");
				objColAAdIDInvoiceCurrency.DataPropertyname = "mAAdIDInvoiceCurrency";
				objColAAdIDInvoiceCurrency.Width = 150;
				objColAAdIDInvoiceCurrency.ColumnType = GridColumnType.Textbox;
				objColAAdIDInvoiceCurrency.ReadOnly = true;
				objColAAdIDInvoiceCurrency.Name = "mAAdIDInvoiceCurrency";
				objColAAdIDInvoiceCurrency.ShowTotal = false;
				objColAAdIDInvoiceCurrency.Hidden = true;
				objColAAdIDInvoiceCurrency.Precision = m_iPrecision;

				this.fgInstallment.AddColumnToGrid(objColAAdIDInvoiceCurrency);

				GridColumnDetails objColAAdIDLocalCurrency = new GridColumnDetails();
				objColAAdIDLocalCurrency.DataType = ColumnDataType.ttNumeric;
				objColAAdIDLocalCurrency.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
				objColAAdIDLocalCurrency.DataPropertyname = "mAAdIDLocalCurrency";
				objColAAdIDLocalCurrency.Width = 150;
				objColAAdIDLocalCurrency.ColumnType = GridColumnType.Textbox;
				objColAAdIDLocalCurrency.ReadOnly = true;
                objColAAdIDLocalCurrency.Name = "mAAdIDLocalCurrency";
				objColAAdIDLocalCurrency.ShowTotal = true;
				objColAAdIDLocalCurrency.Precision = m_LocalCurrency.NoofDecimals;
				objColAAdIDLocalCurrency.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objColAAdIDLocalCurrency);

				// Native amounts round to the transaction currency's decimals, matching the
				// rounding used when mNativeCurrency is computed in
				// CheckAdjustmentAmountWithBreakupAmount.
				GridColumnDetails objColNativeCurrency = new GridColumnDetails();
				objColNativeCurrency.DataType = ColumnDataType.ttNumeric;
				objColNativeCurrency.HeaderText = GlobalPref.GetResourceValueResx("colmNativeCurrency"); 
				objColNativeCurrency.DataPropertyname = "mNativeCurrency";
				objColNativeCurrency.Width = 90;
				objColNativeCurrency.ColumnType = GridColumnType.Textbox;
				objColNativeCurrency.ReadOnly = true;
				objColNativeCurrency.ShowTotal = true;
				objColNativeCurrency.Name = "mNativeCurrency";
				objColNativeCurrency.Precision = m_TransactionCurrency.NoofDecimals;
				objColNativeCurrency.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objColNativeCurrency);

				GridColumnDetails objColExchangeDifference = new GridColumnDetails();
				objColExchangeDifference.DataType = ColumnDataType.ttNumeric;
				objColExchangeDifference.HeaderText = GlobalPref.GetResourceValueResx("colExchangeDifference"); 
				objColExchangeDifference.DataPropertyname = "mExchangeDifference";
				objColExchangeDifference.Width = 150;
				objColExchangeDifference.ColumnType = GridColumnType.Textbox;
				objColExchangeDifference.ReadOnly = true;
				objColExchangeDifference.Name = "mExchangeDifference";
				objColExchangeDifference.ShowTotal = false;
				objColExchangeDifference.Hidden = true;
				objColExchangeDifference.Precision = DecimalPrecisionVal.GetDecimalPrescison();

				this.fgInstallment.AddColumnToGrid(objColExchangeDifference);

				GridColumnDetails objColLocalExchangeDiff = new GridColumnDetails();
				objColLocalExchangeDiff.DataType = ColumnDataType.ttNumeric;
				objColLocalExchangeDiff.HeaderText = GlobalPref.GetResourceValueResx("colLocalExchangeDifference"); 
				objColLocalExchangeDiff.DataPropertyname = "mLocalExchangeDiff";
				objColLocalExchangeDiff.Width = 90;
				objColLocalExchangeDiff.ColumnType = GridColumnType.Textbox;
				objColLocalExchangeDiff.ReadOnly = true;
				objColLocalExchangeDiff.Name = "mLocalExchangeDiff";
				objColLocalExchangeDiff.ShowTotal = true;
				objColLocalExchangeDiff.Hidden = true;
				objColLocalExchangeDiff.Precision =DecimalPrecisionVal.GetDecimalPrescison();

				this.fgInstallment.AddColumnToGrid(objColLocalExchangeDiff);

				GridColumnDetails objColNarration = new GridColumnDetails();
				objColNarration.DataType = ColumnDataType.ttNumeric;
				objColNarration.HeaderText = GlobalPref.GetResourceValueResx("colNarration");
				objColNarration.DataPropertyname = "sNarration";
				objColNarration.Width = 250;
				objColNarration.ColumnType = GridColumnType.Default;
				objColNarration.Name = "sNarration";
				objColNarration.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objColNarration);

				GridColumnDetails objColYearId = new GridColumnDetails();
				objColYearId.Hidden = true;
				objColYearId.DataType = ColumnDataType.ttSmallInt;
				objColYearId.HeaderText = GlobalPref.GetResourceValueResx("colYearId"); 
				objColYearId.DataPropertyname = "iYearId";
				objColYearId.Name = "iRefType";
				objColYearId.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objColYearId);

				// Hidden, but with ShowTotal set, so its total is still available on the grid.
				GridColumnDetails objColOriginalAmount = new GridColumnDetails();
				objColOriginalAmount.DataType = ColumnDataType.ttNumeric;
				objColOriginalAmount.HeaderText = "OriginalAmount";
				objColOriginalAmount.DataPropertyname = "OriginalAmount";
				objColOriginalAmount.Width = 150;
				objColOriginalAmount.ColumnType = GridColumnType.Textbox;
				objColOriginalAmount.ReadOnly = true;
				objColOriginalAmount.Name = "OriginalAmount";
				objColOriginalAmount.ShowTotal = true;
				objColOriginalAmount.Hidden = true;
				objColOriginalAmount.Precision = DecimalPrecisionVal.GetDecimalPrescison();

				this.fgInstallment.AddColumnToGrid(objColOriginalAmount);

				GridColumnDetails objColPreviousAdjustedAmount = new GridColumnDetails();
				objColPreviousAdjustedAmount.DataType = ColumnDataType.ttNumeric;
				objColPreviousAdjustedAmount.HeaderText = "Adjusted Amount";
				objColPreviousAdjustedAmount.DataPropertyname = "dPreviousAdjustedAmount";
				objColPreviousAdjustedAmount.Width = 90;
				objColPreviousAdjustedAmount.ColumnType = GridColumnType.Textbox;
				objColPreviousAdjustedAmount.ReadOnly = true;
				objColPreviousAdjustedAmount.Name = "dPreviousAdjustedAmount";
				objColPreviousAdjustedAmount.ShowTotal = true;
				objColPreviousAdjustedAmount.Precision = DecimalPrecisionVal.GetDecimalPrescison();
				// objColPreviousAdjustedAmount and objColPreviousAdjustedAmountTC both show the previous adjusted amount. Exactly one of them is
				// visible: the base figure, or the transaction currency figure when the document
				// is kept in invoice currency.
				objColPreviousAdjustedAmount.Hidden = this.bMaintainInInvoiceCurrency;
				// Both adjusted-amount columns are sortable and centre-aligned, so switching which
				// one is visible keeps the same behaviour.
				objColPreviousAdjustedAmount.Sort = true;
				objColPreviousAdjustedAmount.ColumnAlignment = ColumnAlignment.MiddleCenter;

				this.fgInstallment.AddColumnToGrid(objColPreviousAdjustedAmount);

				GridColumnDetails objColPreviousAdjustedAmountTC = new GridColumnDetails();
				objColPreviousAdjustedAmountTC.DataType = ColumnDataType.ttNumeric;
				objColPreviousAdjustedAmountTC.HeaderText = "Adjusted Amount";
				objColPreviousAdjustedAmountTC.DataPropertyname = "dPreviousAdjustedAmountTC";
				objColPreviousAdjustedAmountTC.Width = 90;
				objColPreviousAdjustedAmountTC.ColumnType = GridColumnType.Textbox;
				objColPreviousAdjustedAmountTC.ReadOnly = true;
				objColPreviousAdjustedAmountTC.Name = "dPreviousAdjustedAmountTC";
				objColPreviousAdjustedAmountTC.ShowTotal = true;
				objColPreviousAdjustedAmountTC.Precision = m_iPrecision;
				objColPreviousAdjustedAmountTC.Hidden = !this.bMaintainInInvoiceCurrency;
				objColPreviousAdjustedAmountTC.Sort = true;
				objColPreviousAdjustedAmountTC.ColumnAlignment = ColumnAlignment.MiddleCenter;

				this.fgInstallment.AddColumnToGrid(objColPreviousAdjustedAmountTC);

				// Each call adds another subscription. Calling this method again without removing
				// the earlier ones makes CellLeave and CellEnter run once per call.
				this.fgInstallment.CellLeave += new FControls.FGrid.CellLeaveEventHandler(fgInstallment_CellLeave);
				this.fgInstallment.CellEnter += new FControls.FGrid.CellEnterEventHandler(fgInstallment_CellEnter);

				this.fgInstallment.RowHeaderVisible = true;
				this.fgInstallment.ShowSerialNumber = true;
                // All columns are defined before the installment array is bound, so the rows bind
                // to the finished column set. Users cannot add or delete rows.
                this.fgInstallment.DataSource = m_arrInstallments;
				this.fgInstallment.AlternateRowsBackColor = System.Windows.Media.Brushes.Beige;
				this.fgInstallment.AllowUserToAddRows = false;
				this.fgInstallment.AllowUserToDeleteRows = false;
			}
			catch(Exception exp)
			{
				System.Windows.MessageBox.Show(exp.Message);
			}
		}
		/// <summary>
		/// When a cell is entered, the earlier adjustment vouchers for that row's reference are
		/// loaded, and the two adjustment panels are made visible.
		/// </summary>
		private void fgInstallment_CellEnter(object Sndr, FControls.FGrid.CellEnterEventArgs e)
		{
			List<long> pendingRef = new List<long>();
			// The row's hidden iRef column is converted to a long and passed as a one-element
			// array. There is no try/catch here, so a value that cannot convert throws out of the
			// event handler.
			pendingRef.Add(Convert.ToInt64(this.fgInstallment.GetText(e.RowIndex, "iRef")));
			this.GetAlreadyAjustmentVouchers(pendingRef.ToArray());
			// The panels are revealed after the vouchers are requested, and they stay visible;
			// nothing in this handler hides them again.
			grdAdjDisplay.Visibility = Visibility.Visible;
			grdAdjustedGrid.Visibility = Visibility.Visible;
		}

		#endregion
	}
}
