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
		/// Fills the adjusted base, invoice and local amounts on the tag-wise breakup rows from the
		/// pending bills that share each row's tag. It always returns true, including when an
		/// exception is caught and its message shown.
		/// </summary>
		private bool CheckAdjustmentAmountWithBreakupByTag()
		{
            try
            {
				// A zero amount to adjust skips all work and counts as success. Text that cannot
				// be parsed as a decimal throws, and the catch below shows the message.
				if(Convert.ToDecimal(this.tbAmountToAdjustInBaseCurrencyValue.Text) == 0)
				{
					return (true);
				}

				// The grid's data source must be an object array. OfType drops any entry that is
				// not a BillAdjustment, so the indexes here follow only the rows that survive that
				// filter.
				m_arrBreakupByTag = ((object[])this.fgTagWiseBreakUp.DataSource).OfType<BillAdjustment>().ToArray();
				BillAdjustment[] arrPendingBills = m_lstPendingBills.ToArray();

				for(int i = 0; i < m_arrBreakupByTag.Length; i++)
				{
					int iTagId = m_arrBreakupByTag[i].iTag;

					decimal mAmountAdjustedByBillWise = 0;
                  
					for(int j = 0; j < arrPendingBills.Length; j++)
					{
						if(arrPendingBills[j].iTag == iTagId)
						{
							// Each bill contributes both of its adjusted base amounts,
							// mAAIDBaseCurrency and mAAdIDBaseCurrency, so this total counts both
							// kinds of adjustment on that bill.
							mAmountAdjustedByBillWise += arrPendingBills[j].mAAIDBaseCurrency + arrPendingBills[j].mAAdIDBaseCurrency;
						}
					}

					m_arrBreakupByTag[i].mAAIDBaseCurrency = mAmountAdjustedByBillWise;
					// Invoice currency is base × the tag's conversion rate and is not rounded
					// here. For example, 100 × 1.25 gives 125.
					m_arrBreakupByTag[i].mAAIDInvoiceCurrency = mAmountAdjustedByBillWise * m_arrBreakupByTag[i].mBATDConversionRate;
                    // Local currency comes from the invoice amount, not the base amount. It is
                    // invoice × local rate, rounded with the tag's own round-off, rounding type
                    // and decimal count. For example, 125 × 2 gives 250 before rounding.
                    m_arrBreakupByTag[i].mAAIDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_arrBreakupByTag[i].mAAIDInvoiceCurrency * m_arrBreakupByTag[i].mBATDLocalConversionRate, Convert.ToDouble(m_arrBreakupByTag[i].dLocalGeneralRoundOff),m_arrBreakupByTag[i].iLocalRoundingType,Convert.ToInt32(m_arrBreakupByTag[i].iLocalNoOfDecimals)));

				}

				// Assigning the array back to the grid is what makes the recalculated amounts
				// appear on screen.
				this.fgTagWiseBreakUp.DataSource = m_arrBreakupByTag;

				return (true);
			}
			catch(Exception exp)
			{
				System.Windows.MessageBox.Show(exp.Message);
			}

            return true;
		}

		/// <summary>
		/// Checks whether the bill-wise adjustments for the tag of the pending bill at iRowIndex
		/// fit within that tag's breakup amount. It updates the first breakup row with that tag
		/// either way. It returns false only when the adjustments exceed the breakup amount. It
		/// returns true when they fit, when the amount to adjust is zero, or when an exception is
		/// caught.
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

				// iRowIndex indexes the pending-bill list in its current order. An index out of
				// range throws, and the catch turns that into a message and a true result.
				int iTagId = arrPendingBills[iRowIndex].iTag;

				decimal mAmountToadjustByTag = 0;

				for(int i = 0; i < m_arrBreakupByTag.Length; i++)
				{
					if(m_arrBreakupByTag[i].iTag == iTagId)
					{
						// One tag can have more than one breakup row, so the allowed amount is the
						// sum of the base currency amounts on every matching row.
						mAmountToadjustByTag += m_arrBreakupByTag[i].mBATDBaseCurrency;
					}
				}

				decimal mAmountAdjustedByBillWise = 0;

				for(int j = 0; j < arrPendingBills.Length; j++)
				{
					if(arrPendingBills[j].iTag == iTagId)
					{
						mAmountAdjustedByBillWise += arrPendingBills[j].mAAIDBaseCurrency + arrPendingBills[j].mAAdIDBaseCurrency;
					}
				}

				// When the breakup amount for the tag covers everything adjusted bill-wise for
				// that tag, the tag row takes the bill-wise total and the method reports success.
				// Otherwise it writes a reduced figure to the tag row and returns false.
				if(mAmountToadjustByTag >= mAmountAdjustedByBillWise)
				{
					// Only the first breakup row with the matching tag gets the new figures
					// because of the break. Any later rows with the same tag keep their old
					// adjusted amounts.
					for(int i = 0; i < m_arrBreakupByTag.Length; i++)
					{
						if(m_arrBreakupByTag[i].iTag == iTagId)
						{
							m_arrBreakupByTag[i].mAAIDBaseCurrency = mAmountAdjustedByBillWise;
							m_arrBreakupByTag[i].mAAIDInvoiceCurrency = mAmountAdjustedByBillWise * m_arrBreakupByTag[i].mBATDConversionRate;
                            m_arrBreakupByTag[i].mAAIDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_arrBreakupByTag[i].mAAIDInvoiceCurrency * m_arrBreakupByTag[i].mBATDLocalConversionRate, Convert.ToDouble(m_arrBreakupByTag[i].dLocalGeneralRoundOff), m_arrBreakupByTag[i].iLocalRoundingType, Convert.ToInt32(m_arrBreakupByTag[i].iLocalNoOfDecimals)));
							// Native currency is the base amount divided by the bill filter rate,
							// rounded to the transaction currency's decimals. For example, 500 /
							// 50 gives 10. A rate of zero throws inside the try, so the message is
							// shown and the method returns true.
							m_arrBreakupByTag[i].mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(mAmountAdjustedByBillWise / m_objBillFilter.dRate, Convert.ToDouble(m_TransactionCurrency.GeneralRoundOff), m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));

							break;
						}
					}

					this.fgTagWiseBreakUp.DataSource = m_arrBreakupByTag;

					return (true);
				}
				else
				{
					// The total is reset here, so the tag row gets the amount summed from the
					// other rows of the same tag, leaving out the row being edited at iRowIndex.
					mAmountAdjustedByBillWise = 0;

					for(int i = 0; i < arrPendingBills.Length; i++)
					{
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

					// The reduced figures are written back to the grid before false is returned,
					// so the breakup grid already shows them when the caller sees the failure.
					this.fgTagWiseBreakUp.DataSource = m_arrBreakupByTag;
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
		/// Rebuilds every column of the installment grid from scratch. Columns are bound by
		/// DataPropertyname to BillAdjustment members. After the columns are built, it wires the
		/// cell handlers and binds m_arrInstallments.
		/// </summary>
		private void CreateInstallmentGridColumns()
		{
			try
			{
				// Clearing first keeps repeated calls from stacking duplicate columns.
				this.fgInstallment.Columns.Clear();

				GridColumnDetails objCol0 = new GridColumnDetails();
				objCol0.Hidden = true;
				objCol0.DataType = ColumnDataType.ttInt;
				objCol0.HeaderText = GlobalPref.GetResourceValueResx("colCode"); 
				objCol0.DataPropertyname = "iCode";
				objCol0.Name = "iCode";
				objCol0.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objCol0);

				GridColumnDetails objCol1 = new GridColumnDetails();
				objCol1.Hidden = true;
				objCol1.DataType = ColumnDataType.ttInt;
				objCol1.HeaderText = GlobalPref.GetResourceValueResx("colRefID"); 
				objCol1.DataPropertyname = "iBodyId";
				objCol1.Name = "iBodyId";
				objCol1.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objCol1);

				GridColumnDetails objCol2 = new GridColumnDetails();
				objCol2.Hidden = true;
				objCol2.DataType = ColumnDataType.ttLong;
				objCol2.HeaderText = GlobalPref.GetResourceValueResx("colRef"); 
				objCol2.DataPropertyname = "iRef";
				objCol2.Name = "iRef";
				objCol2.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objCol2);

				GridColumnDetails objCol3 = new GridColumnDetails();
				objCol3.Hidden = true;
				objCol3.DataType = ColumnDataType.ttSmallInt;
				objCol3.HeaderText = GlobalPref.GetResourceValueResx("colRefType"); 
				objCol3.DataPropertyname = "iRefType";
				objCol3.Name = "iRefType";
				objCol3.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objCol3);

				GridColumnDetails objCol4 = new GridColumnDetails();
				objCol4.Hidden = true;
				objCol4.DataType = ColumnDataType.ttInt;
				objCol4.HeaderText = GlobalPref.GetResourceValueResx("colCurrency");
				objCol4.DataPropertyname = "iCurrencyId";
				objCol4.Name = "iCurrencyId";
				objCol4.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objCol4);

				GridColumnDetails objCol5 = new GridColumnDetails();
				objCol5.Hidden = true;
				objCol5.DataType = ColumnDataType.ttInt;
				objCol5.HeaderText = GlobalPref.GetResourceValueResx("colARTag"); 
				objCol5.DataPropertyname = "iARTag";
				objCol5.Name = "iARTag";
				objCol5.Hidden = true;
				objCol5.DataType = ColumnDataType.ttInt;

				this.fgInstallment.AddColumnToGrid(objCol5);

				GridColumnDetails objCol6 = new GridColumnDetails();
				objCol6.Hidden = true;
				objCol6.DataType = ColumnDataType.ttInt;
				objCol6.HeaderText = GlobalPref.GetResourceValueResx("colAPTag"); 
				objCol6.DataPropertyname = "iAPTag";
				objCol6.Name = "iAPTag";
				objCol6.Hidden = true;
				objCol6.DataType = ColumnDataType.ttInt;

				this.fgInstallment.AddColumnToGrid(objCol6);

				GridColumnDetails objCol7 = new GridColumnDetails();
				objCol7.HeaderText = GlobalPref.GetResourceValueResx("colDocumentNo"); 
				objCol7.DataPropertyname = "sReference";
				objCol7.Name = "sReference";
				objCol7.Width = 150;
				objCol7.ReadOnly = true;
				objCol7.Hidden = true;
				objCol7.DataType = ColumnDataType.ttInt;

				this.fgInstallment.AddColumnToGrid(objCol7);

				GridColumnDetails objCol8 = new GridColumnDetails();
				objCol8.HeaderText = GlobalPref.GetResourceValueResx("colDueDate"); 
				objCol8.DataPropertyname = "dDueDate";
				objCol8.Name = "dDueDate";
				objCol8.ColumnType = GridColumnType.Date;
				objCol8.DataType = ColumnDataType.ttInt;
				objCol8.ReadOnly = false;
				objCol8.Width = 150;

				this.fgInstallment.AddColumnToGrid(objCol8);

				GridColumnDetails objCol9 = new GridColumnDetails();
				objCol9.HeaderText = this.m_strNewRefTagName; 
				objCol9.ColumnType = GridColumnType.Option;
				objCol9.DisplayColumn = "sName";
				objCol9.PrimaryColumn = "iMasterId";
				objCol9.DataPropertyname = "iTag";
				objCol9.OptType = OptionControlType.seloptControl;
				objCol9.DataType = ColumnDataType.ttInt;
				objCol9.MasterTypeId = m_iNewRefMasterTypeId;
				objCol9.Name = "iTag";
				objCol9.Width = 150;
				objCol9.ReadOnly = true;
				objCol9.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objCol9);

				GridColumnDetails objCol10 = new GridColumnDetails();
				objCol10.HeaderText = GlobalPref.GetResourceValueResx("colAccount"); 
				objCol10.ColumnType = GridColumnType.Option;
				objCol10.DisplayColumn = "sName";
				objCol10.PrimaryColumn = "iMasterId";
				objCol10.DataPropertyname = "iAccount";
				objCol10.OptType = OptionControlType.seloptControl;
				objCol10.DataType = ColumnDataType.ttInt;
				objCol10.MasterTypeId = 1;
				objCol10.Name = "iAccount";
				objCol10.Width = 150;
				objCol10.ReadOnly = true;

				// The account column is shown only when new references are tracked per account. It
				// is not customizable, so the user cannot bring it back through column settings.
				if(!this.m_bAccountNewRef)
				{
					objCol10.Hidden = true;
				}
		

				objCol10.Customizable = false;

				this.fgInstallment.AddColumnToGrid(objCol10);
				
				GridColumnDetails objCol11 = new GridColumnDetails();
				objCol11.HeaderText = GlobalPref.GetResourceValueResx("colProduct");
				objCol11.ColumnType = GridColumnType.Option;
				objCol11.DisplayColumn = "sName";
				objCol11.PrimaryColumn = "iMasterId";
				objCol11.DataPropertyname = "iProduct";
				objCol11.OptType = OptionControlType.seloptControl;
				objCol11.DataType = ColumnDataType.ttInt;
				objCol11.MasterTypeId = 2;
				objCol11.Name = "iProduct";
				objCol11.Width = 150;
				objCol11.ReadOnly = true;

				if(!this.m_bProductNewRef)
				{
					objCol11.Hidden = true;
				}
	
				objCol11.Customizable = false;

				this.fgInstallment.AddColumnToGrid(objCol11);

                GridColumnDetails objCol12 = new GridColumnDetails();
                objCol12.DataType = ColumnDataType.ttNumeric;
                objCol12.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                objCol12.DataPropertyname = "mBATDConversionRate";
                objCol12.Width = 150;
                objCol12.ColumnType = GridColumnType.Textbox;
                objCol12.ReadOnly = true;
                objCol12.Name = "mBATDConversionRate";
                objCol12.Hidden = true;
				objCol12.Precision = 10;

				// The conversion rate column is shown only when the document is not
				// base-currency-only, or when it is kept in invoice currency.
				if(!this.m_bBaseCurrencyOnly || this.bMaintainInInvoiceCurrency )
				{
					objCol12.Hidden = false;
				}

                this.fgInstallment.AddColumnToGrid(objCol12);

				GridColumnDetails objCol20 = new GridColumnDetails();
				objCol20.DataType = ColumnDataType.ttNumeric;
				objCol20.HeaderText = GlobalPref.GetResourceValueResx("lblTransactionCurrency");
				objCol20.DataPropertyname = "mBATDBillCurrency";
				objCol20.Width = 150;
				objCol20.ColumnType = GridColumnType.Textbox;
				objCol20.ShowTotal = true;
				objCol20.ReadOnly = true;
				objCol20.Name = "mBATDBillCurrency";
				objCol20.Hidden = false;
				objCol20.Precision = m_iPrecision;

				// In those multi-currency cases the transaction currency amount becomes editable.
				// The base amount column below is then locked, so only one of the two can be typed
				// into.
				if(!this.m_bBaseCurrencyOnly || this.bMaintainInInvoiceCurrency)
				{
					objCol20.Hidden = false;
					objCol20.ReadOnly = false;
				}
				
				this.fgInstallment.AddColumnToGrid(objCol20);

				GridColumnDetails objCol13 = new GridColumnDetails();
				objCol13.DataType = ColumnDataType.ttNumeric;
				objCol13.HeaderText = GlobalPref.GetResourceValueResx("colBaseCurrency");
				objCol13.DataPropertyname = "mBATDBaseCurrency";
				objCol13.Width = 150;
				objCol13.ColumnType = GridColumnType.Textbox;
                objCol13.ReadOnly = false;
                objCol13.Name = "mBATDBaseCurrency";
                objCol13.Hidden = false;
				objCol13.ShowTotal = true;
				objCol13.Precision = DecimalPrecisionVal.GetDecimalPrescison();
					

				if(!this.m_bBaseCurrencyOnly || this.bMaintainInInvoiceCurrency )
				{
					objCol13.ReadOnly = true;
				}
					
				this.fgInstallment.AddColumnToGrid(objCol13);

				
				GridColumnDetails objCol14 = new GridColumnDetails();
				objCol14.ColumnType = GridColumnType.Option;
				objCol14.OptType = OptionControlType.optControl;
				objCol14.DataType = ColumnDataType.ttInt;
				objCol14.HeaderText = GlobalPref.GetResourceValueResx("colCurrency"); 
				objCol14.DataPropertyname = "iLocalCurrencyId";
				objCol14.Name = "iLocalCurrencyId";
				objCol14.Hidden = true;
				objCol14.TableView = "vCore_CurrencyExchange";
				objCol14.PrimaryColumn = "iCurrencyId";
				objCol14.DisplayColumn = "sCurrencyCode";
				objCol14.Width = 50;

				this.fgInstallment.AddColumnToGrid(objCol14);

				GridColumnDetails objCol21 = new GridColumnDetails();
				objCol21.DataType = ColumnDataType.ttNumeric;
				objCol21.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
				objCol21.DataPropertyname = "mBATDLocalConversionRate";
				objCol21.Width = 150;
				objCol21.ColumnType = GridColumnType.Textbox;
				objCol21.ReadOnly = true;
				objCol21.Name = "mBATDLocalConversionRate";
				objCol21.Hidden = true;
				objCol21.Precision = 10;

				this.fgInstallment.AddColumnToGrid(objCol21);

				GridColumnDetails objCol22 = new GridColumnDetails();
				objCol22.DataType = ColumnDataType.ttNumeric;
				objCol22.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency"); 
				objCol22.DataPropertyname = "mBATDLocalCurrency";
				objCol22.Width = 150;
				objCol22.ColumnType = GridColumnType.Textbox;
				objCol22.ReadOnly = true;
				objCol22.Name = "mBATDLocalCurrency";
				objCol22.ShowTotal = true;
				objCol22.Precision = m_iLocalPrecision;

				// The local currency column needs both local currency in use and a positive
				// m_iFATagId before it is shown.
				if(this.bUseLocalCurrency && this.m_iFATagId > 0)
				{
					objCol22.Hidden = false;
				}
				else
				{
					objCol22.Hidden = true;
                }
				// This replaces the m_iLocalPrecision set above, so the local currency's own
				// decimal count decides the precision.
				objCol22.Precision = m_LocalCurrency.NoofDecimals;
                this.fgInstallment.AddColumnToGrid(objCol22);
				
				GridColumnDetails objCol23 = new GridColumnDetails();
				objCol23.DataType = ColumnDataType.ttNumeric;
				objCol23.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
				objCol23.DataPropertyname = "mBAIDConversionRate";
				objCol23.Width = 150;
				objCol23.ColumnType = GridColumnType.Textbox;
				objCol23.ReadOnly = true;
				objCol23.Name = "mBAIDConversionRate";
				objCol23.Hidden = true;
				objCol23.Precision = 10;

				this.fgInstallment.AddColumnToGrid(objCol23);

				GridColumnDetails objCol24 = new GridColumnDetails();
				objCol24.DataType = ColumnDataType.ttNumeric;
				objCol24.HeaderText = GlobalPref.GetResourceValueResx("colInvoiceCurrency"); 
				objCol24.DataPropertyname = "mBAIDInvoiceCurrency";
				objCol24.Width = 150;
				objCol24.ColumnType = GridColumnType.Textbox;
				objCol24.ReadOnly = true;
				objCol24.ShowTotal = true;
				objCol24.Name = "mBAIDInvoiceCurrency";
				objCol24.Hidden = true;
				objCol24.Precision = m_iPrecision;

				this.fgInstallment.AddColumnToGrid(objCol24);

				GridColumnDetails objCol25 = new GridColumnDetails();
				objCol25.DataType = ColumnDataType.ttNumeric;
				objCol25.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
				objCol25.DataPropertyname = "mBAIDLocalConversionRate";
				objCol25.Width = 150;
				objCol25.ColumnType = GridColumnType.Textbox;
				objCol25.ReadOnly = true;
				objCol25.Name = "mBAIDLocalConversionRate";
				objCol25.Hidden = true;
				objCol25.Precision = 10;

				this.fgInstallment.AddColumnToGrid(objCol25);

				GridColumnDetails objCol26 = new GridColumnDetails();
				objCol26.DataType = ColumnDataType.ttNumeric;
				objCol26.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency"); 
				objCol26.DataPropertyname = "mBAIDLocalCurrency";
				objCol26.Width = 150;
				objCol26.ColumnType = GridColumnType.Textbox;
				objCol26.ReadOnly = true;
				objCol26.Name = "mBAIDLocalCurrency";
				objCol26.ShowTotal = true;
				objCol26.Hidden = true;
				objCol26.Precision = m_LocalCurrency.NoofDecimals;

				this.fgInstallment.AddColumnToGrid(objCol26);

				GridColumnDetails objCol27 = new GridColumnDetails();
				objCol27.DataType = ColumnDataType.ttNumeric;
				objCol27.DataPropertyname = "mAAIDBaseCurrency";
				objCol27.Width = 150;
				objCol27.ColumnType = GridColumnType.Textbox;
				objCol27.ReadOnly = true;
				objCol27.ShowTotal = true;
				objCol27.Name = "mAAIDBaseCurrency";
				objCol27.Hidden = true;
				objCol27.Precision = DecimalPrecisionVal.GetDecimalPrescison();


				this.fgInstallment.AddColumnToGrid(objCol27);

				GridColumnDetails objCol28 = new GridColumnDetails();
				objCol28.DataType = ColumnDataType.ttNumeric;
				objCol28.HeaderText = GlobalPref.GetResourceValueResx("colInvoiceCurrency");  
				objCol28.DataPropertyname = "mAAIDInvoiceCurrency"; 
				objCol28.Width = 150;
				objCol28.ColumnType = GridColumnType.Textbox;
				objCol28.ReadOnly = true;
				objCol28.ShowTotal = false;
                objCol28.Name = "mAAIDInvoiceCurrency";
				objCol28.Precision = m_iPrecision;
				objCol28.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objCol28);

				GridColumnDetails objCol29 = new GridColumnDetails();
				objCol29.DataType = ColumnDataType.ttNumeric;
				objCol29.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency"); 
				objCol29.DataPropertyname = "mAAIDLocalCurrency";
				objCol29.Width = 150;
				objCol29.ColumnType = GridColumnType.Textbox;
				objCol29.ReadOnly = true;
				objCol29.Name = "mAAIDLocalCurrency";
				objCol29.ShowTotal = true;
				objCol29.Hidden = true;
				objCol29.Precision = m_LocalCurrency.NoofDecimals;

				this.fgInstallment.AddColumnToGrid(objCol29);

				GridColumnDetails objCol30 = new GridColumnDetails();
				objCol30.DataType = ColumnDataType.ttNumeric;
				objCol30.DataPropertyname = "mAAdIDBaseCurrency";
				objCol30.Width = 150;
				objCol30.ColumnType = GridColumnType.Textbox;
				objCol30.ReadOnly = true;
				objCol30.ShowTotal = false;
				objCol30.Precision = DecimalPrecisionVal.GetDecimalPrescison();
				objCol30.Name = "mAAdIDBaseCurrency";
				objCol30.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objCol30);

				GridColumnDetails objCol31 = new GridColumnDetails();
				objCol31.DataType = ColumnDataType.ttNumeric;
				objCol31.HeaderText = GlobalPref.GetResourceValueResx("colInvoiceCurrency");
				objCol31.DataPropertyname = "mAAdIDInvoiceCurrency";
				objCol31.Width = 150;
				objCol31.ColumnType = GridColumnType.Textbox;
				objCol31.ReadOnly = true;
				objCol31.Name = "mAAdIDInvoiceCurrency";
				objCol31.ShowTotal = false;
				objCol31.Hidden = true;
				objCol31.Precision = m_iPrecision;

				this.fgInstallment.AddColumnToGrid(objCol31);

				GridColumnDetails objCol32 = new GridColumnDetails();
				objCol32.DataType = ColumnDataType.ttNumeric;
				objCol32.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
				objCol32.DataPropertyname = "mAAdIDLocalCurrency";
				objCol32.Width = 150;
				objCol32.ColumnType = GridColumnType.Textbox;
				objCol32.ReadOnly = true;
                objCol32.Name = "mAAdIDLocalCurrency";
				objCol32.ShowTotal = true;
				objCol32.Precision = m_LocalCurrency.NoofDecimals;
				objCol32.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objCol32);

				GridColumnDetails objCol33 = new GridColumnDetails();
				objCol33.DataType = ColumnDataType.ttNumeric;
				objCol33.HeaderText = GlobalPref.GetResourceValueResx("colmNativeCurrency"); 
				objCol33.DataPropertyname = "mNativeCurrency";
				objCol33.Width = 90;
				objCol33.ColumnType = GridColumnType.Textbox;
				objCol33.ReadOnly = true;
				objCol33.ShowTotal = true;
				objCol33.Name = "mNativeCurrency";
				objCol33.Precision = m_TransactionCurrency.NoofDecimals;
				objCol33.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objCol33);

				GridColumnDetails objCol34 = new GridColumnDetails();
				objCol34.DataType = ColumnDataType.ttNumeric;
				objCol34.HeaderText = GlobalPref.GetResourceValueResx("colExchangeDifference"); 
				objCol34.DataPropertyname = "mExchangeDifference";
				objCol34.Width = 150;
				objCol34.ColumnType = GridColumnType.Textbox;
				objCol34.ReadOnly = true;
				objCol34.Name = "mExchangeDifference";
				objCol34.ShowTotal = false;
				objCol34.Hidden = true;
				objCol34.Precision = DecimalPrecisionVal.GetDecimalPrescison();

				this.fgInstallment.AddColumnToGrid(objCol34);

				GridColumnDetails objCol35 = new GridColumnDetails();
				objCol35.DataType = ColumnDataType.ttNumeric;
				objCol35.HeaderText = GlobalPref.GetResourceValueResx("colLocalExchangeDifference"); 
				objCol35.DataPropertyname = "mLocalExchangeDiff";
				objCol35.Width = 90;
				objCol35.ColumnType = GridColumnType.Textbox;
				objCol35.ReadOnly = true;
				objCol35.Name = "mLocalExchangeDiff";
				objCol35.ShowTotal = true;
				objCol35.Hidden = true;
				objCol35.Precision =DecimalPrecisionVal.GetDecimalPrescison();

				this.fgInstallment.AddColumnToGrid(objCol35);

				GridColumnDetails objCol36 = new GridColumnDetails();
				objCol36.DataType = ColumnDataType.ttNumeric;
				objCol36.HeaderText = GlobalPref.GetResourceValueResx("colNarration");
				objCol36.DataPropertyname = "sNarration";
				objCol36.Width = 250;
				objCol36.ColumnType = GridColumnType.Default;
				objCol36.Name = "sNarration";
				objCol36.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objCol36);

				GridColumnDetails objCol37 = new GridColumnDetails();
				objCol37.Hidden = true;
				objCol37.DataType = ColumnDataType.ttSmallInt;
				objCol37.HeaderText = GlobalPref.GetResourceValueResx("colYearId"); 
				objCol37.DataPropertyname = "iYearId";
				objCol37.Name = "iRefType";
				objCol37.Hidden = true;

				this.fgInstallment.AddColumnToGrid(objCol37);

				GridColumnDetails Con1 = new GridColumnDetails();
				Con1.DataType = ColumnDataType.ttNumeric;
				Con1.HeaderText = "OriginalAmount";
				Con1.DataPropertyname = "OriginalAmount";
				Con1.Width = 150;
				Con1.ColumnType = GridColumnType.Textbox;
				Con1.ReadOnly = true;
				Con1.Name = "OriginalAmount";
				Con1.ShowTotal = true;
				Con1.Hidden = true;
				Con1.Precision = DecimalPrecisionVal.GetDecimalPrescison();

				this.fgInstallment.AddColumnToGrid(Con1);

				GridColumnDetails Con2 = new GridColumnDetails();
				Con2.DataType = ColumnDataType.ttNumeric;
				Con2.HeaderText = "Adjusted Amount";
				Con2.DataPropertyname = "dPreviousAdjustedAmount";
				Con2.Width = 90;
				Con2.ColumnType = GridColumnType.Textbox;
				Con2.ReadOnly = true;
				Con2.Name = "dPreviousAdjustedAmount";
				Con2.ShowTotal = true;
				Con2.Precision = DecimalPrecisionVal.GetDecimalPrescison();
				// Con2 and Con3 both show the previous adjusted amount. Exactly one of them is
				// visible: the base figure, or the transaction currency figure when the document
				// is kept in invoice currency.
				Con2.Hidden = this.bMaintainInInvoiceCurrency;
				Con2.Sort = true;
				Con2.ColumnAlignment = ColumnAlignment.MiddleCenter;

				this.fgInstallment.AddColumnToGrid(Con2);

				GridColumnDetails Con3 = new GridColumnDetails();
				Con3.DataType = ColumnDataType.ttNumeric;
				Con3.HeaderText = "Adjusted Amount";
				Con3.DataPropertyname = "dPreviousAdjustedAmountTC";
				Con3.Width = 90;
				Con3.ColumnType = GridColumnType.Textbox;
				Con3.ReadOnly = true;
				Con3.Name = "dPreviousAdjustedAmountTC";
				Con3.ShowTotal = true;
				Con3.Precision = m_iPrecision;
				Con3.Hidden = !this.bMaintainInInvoiceCurrency;
				Con3.Sort = true;
				Con3.ColumnAlignment = ColumnAlignment.MiddleCenter;

				this.fgInstallment.AddColumnToGrid(Con3);

				// The handlers are added each time this method runs. Calling it again attaches
				// them again, and each cell event then fires the handler once per attachment.
				this.fgInstallment.CellLeave += new FControls.FGrid.CellLeaveEventHandler(fgInstallment_CellLeave);
				this.fgInstallment.CellEnter += new FControls.FGrid.CellEnterEventHandler(fgInstallment_CellEnter);

				this.fgInstallment.RowHeaderVisible = true;
				this.fgInstallment.ShowSerialNumber = true;
                // The data source is set after all the columns are added, so the binding finds
                // every named column.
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
		/// Entering any cell loads the earlier adjustment vouchers for that row's reference. It
		/// then shows the two panels that display them.
		/// </summary>
		private void fgInstallment_CellEnter(object Sndr, FControls.FGrid.CellEnterEventArgs e)
		{
			List<long> pendingRef = new List<long>();
			// The reference comes from the hidden iRef column. Text that does not convert to a
			// long throws here, because this handler has no catch.
			pendingRef.Add(Convert.ToInt64(this.fgInstallment.GetText(e.RowIndex, "iRef")));
			this.GetAlreadyAjustmentVouchers(pendingRef.ToArray());
			grdAdjDisplay.Visibility = Visibility.Visible;
			grdAdjustedGrid.Visibility = Visibility.Visible;
		}

		#endregion
	}
}
