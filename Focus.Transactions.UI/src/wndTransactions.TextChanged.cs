/*
 * Reacts to an edit in a header text box of the transaction window. It checks whether the value
 * really changed, finds the header field that owns the box, and then runs the reactions tied to
 * that field or to the voucher type. Field-specific steps come first, such as setting the exchange
 * rate, validating a cheque number, picking up rows by invoice number and rebuilding the body from
 * a product structure. General steps follow: regular-expression and mandatory checks, pending
 * links, restrict formulas, external modules, link and info-panel updates, and later header
 * formulas. A failed regular-expression check clears the text and returns before the steps after
 * it.
 */
using System;
using Task = System.Threading.Tasks.Task;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Focus.Common.DataStructs;
using Focus.MRP.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;

using FControls;


namespace Focus.Transactions.UI
{
    public partial class wndTransactions : ITabMdi,ITabClose
    {
        /// <summary>
        /// Handles the change of a header text field.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        public async Task TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The sender is cast to FTextBox and then read through its TextBox base, so the
            // handler expects FTextBox senders only. Any other sender throws InvalidCastException
            // here.
            FTextBox fTextBox = (FTextBox)sender;
            string sText = ((TextBox)fTextBox).Text;
            bool bValueChanged = false;
            // A change counts only when a previous value was recorded and differs from the new
            // text. With no previous value, bValueChanged stays false and every change-dependent step below
            // is skipped.
            if (m_objPrevCellValue != null && m_objPrevCellValue.ToString() != sText.ToString())
            {
                bValueChanged = true;
                // SetDirty is reached only on a real change, so retyping the same text does not
                // call it.
                SetDirty(false);
            }
            // A linear search finds the header field whose Control is this text box. If none
            // matches, headerField and fieldId both stay 0, and every later lookup by headerField
            // reads the first header field.
            int headerField = 0;
            int fieldId = 0;
            for (int i = 0; i < m_lstHeaderFields.Count; i++)
            {
                if (m_lstHeaderFields[i].Control == fTextBox)
                {
                    headerField = i;
                    fieldId = m_lstHeaderFields[i].FieldId;
                    break;
                }
            }
            // A default value that starts with "&" and contains "#" is treated as a variable
            // expression. After a real change the box is refilled from that expression, so the
            // computed value replaces what was typed.
            if (bValueChanged && !string.IsNullOrEmpty(m_lstHeaderFields[headerField].DefaultValue) && m_lstHeaderFields[headerField].DefaultValue.Contains("#") && m_lstHeaderFields[headerField].DefaultValue.StartsWith("&"))
            {
                VariablePar variablePar = new VariablePar();
                // Substring(2) drops the leading "&" and the character after it, and the rest goes
                // to the variable and formula helpers.
                variablePar.Var = m_lstHeaderFields[headerField].DefaultValue.Substring(2);
                int masterTypeIdFromVariable = FConvert.GetMasterTypeIdFromVariable(variablePar.Var);
                string[] variables = new FFormula(GlobalPref.CalType).GetVariables(variablePar.Var, true);
                if (variables != null)
                {
                    // A positive master type id, or exactly one variable, means a single lookup
                    // through GetVariableValue. Several variables with no master type are
                    // evaluated as a whole formula through EvaluateBodyFormula, with -1 as its
                    // second argument. If GetVariables returns null, the box keeps the typed text.
                    if (masterTypeIdFromVariable > 0 || variables.Length == 1)
                    {
                        fTextBox.FText = GetVariableValue(variablePar, 0, null).ToString();
                    }
                    else
                    {
                        fTextBox.FText = EvaluateBodyFormula(m_lstHeaderFields[headerField].DefaultValue.Substring(2), -1).ToString();
                    }
                    ((TextBoxBase)fTextBox).SelectAll();
                }
            }
            // iLastEditRow is read once here and bounds the row loops for the exchange rate and
            // the permit number below. A negative value skips both loops.
            int iLastEditRow = grdBody.GetLastEditRowIndex();
            if (((FrameworkElement)fTextBox).Name == "ExchangeRate")
            {
                // An empty exchange rate is reset to "1" before conversion, so Convert.ToDecimal
                // never sees an empty string here. Other non-numeric text would still throw
                // FormatException.
                if (((TextBox)fTextBox).Text == string.Empty)
                {
                    ((TextBox)fTextBox).Text = "1";
                }
                m_dExchangeRate = Convert.ToDecimal(((TextBox)fTextBox).Text);
                // When GetCurrencyId(0) gives the default currency, the rate is forced back to 1
                // in both the box and m_dExchangeRate, whatever was typed.
                if (Convert.ToInt32(GetCurrencyId(0)) == GlobalPref.DefaultCurrency.CurrencyId)
                {
                    fTextBox.FText = "1";
                    m_dExchangeRate = 1m;
                }
                // Rows are queued in m_lstOpenBillPop only after a real change, outside loading,
                // and when the grid has a bill-wise column. A row is queued when its code or book
                // account is a customer, supplier or duty-taxes account. The loop covers rows 0 to
                // iLastEditRow-1.
                if (bValueChanged && !m_bLoading && m_iBillwiseCol > 0 && iLastEditRow >= 0)
                {
                    for (int i = 0; i < iLastEditRow; i++)
                    {
                        bool isBOnly = false;
                        if (m_lstBodyCodeType.Count > i)
                        {
                            // The lookup takes the first entry whose ID equals the row index, and
                            // its Tag holds the account type. Indexing [0] throws when no entry
                            // has that ID, so the list must hold one for each row it is long
                            // enough to cover.
                            AccountTypes codeAccountType = (AccountTypes)m_lstBodyCodeType.Where((IdNamePair p) => p.ID == i).ToArray<IdNamePair>()[0].Tag;
                            if (codeAccountType == AccountTypes.Customer || codeAccountType == AccountTypes.Supplier || codeAccountType == AccountTypes.DutyTaxes)
                            {
                                isBOnly = true;
                            }
                        }
                        // The book account is checked only when the code account has not already
                        // qualified the row.
                        if (!isBOnly && m_lstBodyBookType.Count > i)
                        {
                            AccountTypes bookAccountType = (AccountTypes)m_lstBodyBookType.Where((IdNamePair p) => p.ID == i).ToArray<IdNamePair>()[0].Tag;
                            if (bookAccountType == AccountTypes.Customer || bookAccountType == AccountTypes.Supplier || bookAccountType == AccountTypes.DutyTaxes)
                            {
                                isBOnly = true;
                            }
                        }
                        // A row index is added only when it is not already present, so repeated
                        // rate changes never queue the same row twice.
                        if (isBOnly && m_lstOpenBillPop.Where((int p) => p == i).ToArray<int>().Length == 0)
                        {
                            m_lstOpenBillPop.Add(i);
                        }
                    }
                }
            }
            else if (bValueChanged && ((FrameworkElement)fTextBox).Name == "sChequeNo" && m_objVoucherSettings.Misc.MaintainChequeSeries)
            {
                // The cheque check runs only when a header field with FieldId 4 exists. Its option
                // control's SelectedID is sent to the server together with the header id and the
                // typed number.
                HeaderFieldProperties[] arrAccountField = m_lstHeaderFields.Where((HeaderFieldProperties p) => p.FieldId == 4).ToArray<HeaderFieldProperties>();
                if (arrAccountField.Length != 0 && !(bool)GlobalPref.CallServeRequest(new object[]
                {
                    TransMethods.BillStyleValidateChequeNo,
                    m_objTrans.Header.HeaderId,
                    ((TextBox)fTextBox).Text,
                    ((FOptionControl)arrAccountField[0].Control).SelectedID
                }).ReturnData)
                {
                    // ReturnData is cast directly to bool. When it is false, the user is warned
                    // and the box is emptied.
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgInvalidCheque"), "Focus9", MessageBoxButton.OK, MessageBoxImage.Hand);
                    ((TextBox)fTextBox).Text = "";
                }
            }
            // The mask 65280 keeps bits 8 to 15 of m_iVoucherType, so voucher types are compared
            // by that group and their low byte is ignored. For example, 1800 & 65280 is 1792, the
            // same group as 1792 itself.
            if ((m_iVoucherType & 65280) == 1792 || (m_iVoucherType & 65280) == 6400)
            {
                // Pickup by invoice number runs only for a non-empty, really changed box named
                // InvoiceNo in any letter case, and only while the transaction is not being
                // edited.
                if (((FrameworkElement)fTextBox).Name.ToLower() == "invoiceno" && ((TextBox)fTextBox).Text != string.Empty && bValueChanged && !m_objTrans.Header.Flags.Editing)
                {
                    Output output = null;
                    // The window is disabled for the blocking server call and enabled again
                    // afterwards, so no other input reaches it while the pickup is fetched.
                    IsEnabled = false;
                    using (new OverrideCursor(Cursors.Wait))
                    {
                        // The server receives the typed number and a flag that is true only for
                        // the 6400 group.
                        output = GlobalPref.CallServeRequest(new object[]
                        {
                            TransMethods.StockPickupTransByDocNo,
                            ((TextBox)fTextBox).Text,
                            (m_iVoucherType & 65280) == 6400
                        });
                    }
                    IsEnabled = true;
                    // A null or empty result leaves both the box and the body as they were.
                    Transaction[] arrTrans = (Transaction[])output.ReturnData;
                    if (arrTrans != null && arrTrans.Length != 0)
                    {
                        // For the 6400 group, every sales line of every match has its Quantity,
                        // BaseQuantity and AlternateQuantity negated before display, so a quantity
                        // of 5 becomes -5. Lines without Sales are left alone.
                        if ((m_iVoucherType & 65280) == 6400)
                        {
                            for (int k = 0; k < arrTrans.Length; k++)
                            {
                                for (int l = 0; l < arrTrans[k].BodyData.Length; l++)
                                {
                                    if (arrTrans[k].BodyData[l].Sales != null)
                                    {
                                        TransSales sales = arrTrans[k].BodyData[l].Sales;
                                        sales.Quantity = sales.Quantity * -1m;
                                        sales.BaseQuantity = sales.BaseQuantity * -1m;
                                        sales.AlternateQuantity = sales.AlternateQuantity * -1m;
                                    }
                                }
                            }
                        }
                        // A single match is loaded straight away. Several matches are listed in a
                        // selection dialog, and only the chosen one is loaded.
                        if (arrTrans.Length == 1)
                        {
                            // Text that already contains ':' is kept as typed. Otherwise the box
                            // is rewritten to the part of the matched DocNo after its prefix.
                            if (!((TextBox)fTextBox).Text.Contains(":"))
                            {
                                int iDashIndex = 0;
                                // The scan walks backwards from just before the typed text to find
                                // the dash that ends the prefix. The text is then replaced by
                                // everything after the dash and the character that follows it.
                                // Example: DocNo "S- 12" with typed "12" gives a start of 5-2-2=1
                                // and finds '-' at 1. Remove(0,3) leaves "12". If no dash is
                                // found, iDashIndex stays 0 and the first two characters are removed.
                                for (int m = arrTrans[0].Header.DocNo.Length - ((TextBox)fTextBox).Text.Length - 2; m >= 0; m--)
                                {
                                    if (arrTrans[0].Header.DocNo[m] == '-')
                                    {
                                        iDashIndex = m;
                                        break;
                                    }
                                }
                                ((TextBox)fTextBox).Text = arrTrans[0].Header.DocNo.Remove(0, iDashIndex + 2);
                            }
                            // m_bPasteFromClipboard is true only while DisplayBodyData loads the
                            // picked-up rows, and it is reset straight after.
                            m_bPasteFromClipboard = true;
                            if (arrTrans[0].BodyData != null)
                            {
                                // BillwiseData is cleared on every picked-up row, so bill
                                // references of the source document are not carried into this one.
                                for (int n = 0; n < arrTrans[0].BodyData.Length; n++)
                                {
                                    arrTrans[0].BodyData[n].BillwiseData = null;
                                }
                            }
                            using (new OverrideCursor(Cursors.Wait))
                            {
                                await DisplayBodyData(arrTrans[0].BodyData, 0, false, CallingDisplayFrom.LoadLinkFromHeader, LinkField.NA, 0);
                            }
                            m_bPasteFromClipboard = false;
                        }
                        else
                        {
                            List<string> lstDocNos = new List<string>();
                            for (int iMatch = 0; iMatch < arrTrans.Length; iMatch++)
                            {
                                lstDocNos.Add(arrTrans[iMatch].Header.DocNo);
                            }
                            // The dialog lists each match's DocNo in the same order as arrTrans,
                            // so SelectedIndex indexes arrTrans directly.
                            Focus.Transactions.UI.VoucherPopups.wndOptions wndOptions = new Focus.Transactions.UI.VoucherPopups.wndOptions(lstDocNos, GlobalPref.GetResourceValueResx("SelectInvoice"));
                            wndOptions.ShowDialog();
                            // Cancelling the dialog leaves the typed text and the body unchanged.
                            if (wndOptions.DialogResult == true)
                            {
                                // Here the prefix ends at the last dash in DocNo, and that dash
                                // and the character after it are removed. Example: in "AB-C- 42"
                                // the last dash is at 4, and Remove(0,6) leaves "42". With no
                                // dash, LastIndexOf returns -1 and only the first character is
                                // removed.
                                int iLastDashIndex = arrTrans[wndOptions.SelectedIndex].Header.DocNo.LastIndexOf("-");
                                ((TextBox)fTextBox).Text = arrTrans[wndOptions.SelectedIndex].Header.DocNo.Remove(0, iLastDashIndex + 2);
                                if (arrTrans[wndOptions.SelectedIndex].BodyData != null)
                                {
                                    for (int iBodyRow = 0; iBodyRow < arrTrans[wndOptions.SelectedIndex].BodyData.Length; iBodyRow++)
                                    {
                                        arrTrans[wndOptions.SelectedIndex].BodyData[iBodyRow].BillwiseData = null;
                                    }
                                }
                                using (new OverrideCursor(Cursors.Wait))
                                {
                                    await DisplayBodyData(arrTrans[wndOptions.SelectedIndex].BodyData, 0, false, CallingDisplayFrom.LoadLinkFromHeader, LinkField.NA, 0);
                                }
                            }
                        }
                    }
                    arrTrans = null;
                }
            }
            // The rebuild for FieldId 9 needs a real change to non-blank text, and the two values
            // must differ as numbers, not just as text. A change from "10" to "10.00" is skipped,
            // while a blank previous value always counts. Both texts go through Convert.ToDecimal,
            // so non-numeric input throws FormatException.
            if (m_lstHeaderFields[headerField].FieldId == 9 && bValueChanged && !string.IsNullOrWhiteSpace(sText) && (string.IsNullOrWhiteSpace(m_objPrevCellValue.ToString()) || Convert.ToDecimal(m_objPrevCellValue.ToString()) != Convert.ToDecimal(sText.ToString())))
            {
                // Both lookups are indexed with [0] below. A field with FieldId 8 must exist,
                // since it supplies SelectedProductId, and a field with FieldId 167 must exist
                // whenever bBomParameter is true.
                HeaderFieldProperties[] arrProductField = m_lstHeaderFields.Where((HeaderFieldProperties p) => p.FieldId == 8).ToArray<HeaderFieldProperties>();
                HeaderFieldProperties[] arrBomParameterField = m_lstHeaderFields.Where((HeaderFieldProperties p) => p.FieldId == 167).ToArray<HeaderFieldProperties>();
                // When TransGeneral preference 14 is set, the WithParameter server methods are
                // used and the FieldId 167 control's SelectedID is sent as BOMParameter.
                bool bBomParameter = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.TransGeneral, 14));
                // A value above m_dMaxIssueRct is capped at it. For example, with a maximum of
                // 100, typing 150 sets the box to "100".
                if (Convert.ToDecimal(((TextBox)fTextBox).Text) > m_dMaxIssueRct)
                {
                    fTextBox.FText = m_dMaxIssueRct.ToString();
                }
                // prodPreferences carries the quantity decimals and the default currency's
                // round-off settings, and it is sent only with the ProdStruct requests.
                ProdPreferences prodPreferences = new ProdPreferences();
                prodPreferences.DecimalsInQty = GlobalPref.Pref.DecimalsInQty;
                prodPreferences.GeneralRoundOff = GlobalPref.DefaultCurrency.GeneralRoundOff;
                prodPreferences.RoundingType = (RoundingType)GlobalPref.DefaultCurrency.RoundingType;
                // When m_dMaxIssueRct is zero or negative, nothing is loaded, and only the cap
                // above applies.
                if (m_dMaxIssueRct > 0m)
                {
                    SetSummaryInfo(0m, -1, false);
                    Output bomOutput = null;
                    List<TransBody> lstBomRows = new List<TransBody>();
                    TimeSpan timeSpan = default(TimeSpan);
                    FConvert.LogFile("MRP1.Log", string.Format("Before Loading BOM Data : {0}", DateTime.Now));
                    using (new OverrideCursor(Cursors.Wait))
                    {
                        // isProductionDateTypeNew is true for the 6656 and 6912 groups and for
                        // voucher type 1056 exactly. It selects BOMDetails requests, which return
                        // a ProductionReturnData, over ProdStruct requests, which return an object
                        // array.
                        bool isProductionDateTypeNew = (m_iVoucherType & 65280) == 6656 || (m_iVoucherType & 65280) == 6912 || m_iVoucherType == 1056;
                        // isStandAloneBomWise is sent only with BOMDetails requests and is true
                        // for voucher types 1056 to 1059.
                        bool isStandAloneBomWise = m_iVoucherType == 1056 || m_iVoucherType == 1057 || m_iVoucherType == 1058 || m_iVoucherType == 1059;
                        long SelectedProductId = ((FOptionControl)arrProductField[0].Control).SelectedIdLong;
                        int BOMParameter = 0;
                        if (bBomParameter)
                        {
                            BOMParameter = ((FOptionControl)arrBomParameterField[0].Control).SelectedID;
                        }
                        // lstCustomRate passes the values of TransGeneral preferences 17 and 3,
                        // each tagged with its own id, to every BOMDetails request.
                        List<IdNamePair> lstCustomRate = new List<IdNamePair>();
                        IdNamePair item = new IdNamePair();
                        item.ID = 17;
                        item.Tag = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.TransGeneral, 17);
                        lstCustomRate.Add(item);
                        IdNamePair item2 = new IdNamePair();
                        item2.ID = 3;
                        item2.Tag = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.TransGeneral, 3);
                        lstCustomRate.Add(item2);
                        // For a saved transaction (HeaderId above zero) with preference 16
                        // positive, lstProdOutPutCostingPerData is rebuilt from body rows that
                        // carry an "MRPCostingPerc" extra, keeping each row's product and
                        // percentage. Otherwise the field keeps its earlier list, and that list is
                        // what the ProdStruct requests receive.
                        if (m_objTrans.Header.HeaderId > 0 && Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.TransGeneral, 16) > 0)
                        {
                            lstProdOutPutCostingPerData = new List<ProdOutPutCostingPerData>();
                            for (int iBodyRow = 0; iBodyRow < m_objTrans.BodyData.Length; iBodyRow++)
                            {
                                if (m_objTrans.BodyData[iBodyRow].BodyExtra != null && m_objTrans.BodyData[iBodyRow].BodyExtra.Length != 0)
                                {
                                    IdNamePair idNamePair = m_objTrans.BodyData[iBodyRow].BodyExtra.Where((IdNamePair p) => p.Name == "MRPCostingPerc").FirstOrDefault<IdNamePair>();
                                    if (idNamePair != null)
                                    {
                                        lstProdOutPutCostingPerData.Add(new ProdOutPutCostingPerData
                                        {
                                            iProductId = m_objTrans.BodyData[iBodyRow].Sales.Product,
                                            dCostPercentageMod = Convert.ToDecimal(idNamePair.Tag),
                                            bMainOutPut = false,
                                            dCostPercentageOrg = 0m,
                                            sProductCode = "",
                                            sProductName = ""
                                        });
                                    }
                                }
                            }
                        }
                        // decmSCrapValue stays 0 unless the first request for the 2816 group
                        // returns rows.
                        decimal decmSCrapValue = 0m;
                        // In the 2816 group, a first call adds its rows with negated quantity, and
                        // their gross values are summed as decmSCrapValue. The second call below
                        // appends its rows after them, so lstBomRows holds both sets in that order.
                        if ((m_iVoucherType & 65280) == 2816)
                        {
                            if (!bBomParameter)
                            {
                                bomOutput = GlobalPref.CallServeRequest(new object[]
                                {
                                    TransMethods.BOMDetails,
                                    SelectedProductId,
                                    Convert.ToDecimal(((TextBox)fTextBox).Text),
                                    lstCustomRate,
                                    isStandAloneBomWise
                                });
                            }
                            else
                            {
                                bomOutput = GlobalPref.CallServeRequest(new object[]
                                {
                                    TransMethods.BOMDetailsWithParameter,
                                    SelectedProductId,
                                    BOMParameter,
                                    Convert.ToDecimal(((TextBox)fTextBox).Text),
                                    lstCustomRate,
                                    isStandAloneBomWise
                                });
                            }
                            // The returned rows are added to lstBomRows only when the first call
                            // returned data.
                            if (bomOutput.ReturnData != null)
                            {
                                objProductionRetData = (ProductionReturnData)bomOutput.ReturnData;
                                lstBomRows.AddRange(objProductionRetData.arrTransBody);
                                // Only Quantity is negated on these rows, while OrigGross is
                                // summed as returned. Example: rows with gross 30 and 20 give
                                // decmSCrapValue 50.
                                for (int iScrapRow = 0; iScrapRow < lstBomRows.Count; iScrapRow++)
                                {
                                    TransSales scrapSales = lstBomRows[iScrapRow].Sales;
                                    scrapSales.Quantity = scrapSales.Quantity * -1m;
                                    decmSCrapValue += lstBomRows[iScrapRow].Sales.OrigGross;
                                }
                            }
                        }
                        // Two flags choose the second request. Without parameters it is BOMDetails
                        // when isProductionDateTypeNew is true and ProdStructDetails otherwise.
                        // With parameters it is BOMDetailsWithParameter or
                        // ProdStructDetailsWithParameter on the same rule.
                        if (!bBomParameter)
                        {
                            if (isProductionDateTypeNew)
                            {
                                bomOutput = GlobalPref.CallServeRequest(new object[]
                                {
                                    TransMethods.BOMDetails,
                                    SelectedProductId,
                                    Convert.ToDecimal(((TextBox)fTextBox).Text),
                                    lstCustomRate,
                                    isStandAloneBomWise
                                });
                            }
                            else
                            {
                                prodPreferences.ProdOutPutCostingPercentages = lstProdOutPutCostingPerData;
                                bomOutput = GlobalPref.CallServeRequest(new object[]
                                {
                                    TransMethods.ProdStructDetails,
                                    SelectedProductId,
                                    Convert.ToDecimal(((TextBox)fTextBox).Text),
                                    prodPreferences
                                });
                            }
                        }
                        else if (isProductionDateTypeNew)
                        {
                            bomOutput = GlobalPref.CallServeRequest(new object[]
                            {
                                TransMethods.BOMDetailsWithParameter,
                                SelectedProductId,
                                BOMParameter,
                                Convert.ToDecimal(((TextBox)fTextBox).Text),
                                lstCustomRate,
                                isStandAloneBomWise
                            });
                        }
                        else
                        {
                            prodPreferences.ProdOutPutCostingPercentages = lstProdOutPutCostingPerData;
                            bomOutput = GlobalPref.CallServeRequest(new object[]
                            {
                                TransMethods.ProdStructDetailsWithParameter,
                                SelectedProductId,
                                BOMParameter,
                                Convert.ToDecimal(((TextBox)fTextBox).Text),
                                prodPreferences
                            });
                        }
                        // When the second request returns nothing, no body rows are shown, even if
                        // the first 2816 request returned rows. Only the opening SetSummaryInfo
                        // call has run in that case.
                        if (bomOutput.ReturnData != null)
                        {
                            // Elapsed times are measured from the dtStart field, not from the
                            // start of this method, so each logged figure is cumulative.
                            timeSpan = DateTime.Now - dtStart;
                            FConvert.LogFile("MRP1.Log", string.Format("Bom Data Loaded : {0}\r\n                                                               Total Time for Body Data Prepared : {1} ", DateTime.Now, timeSpan.TotalSeconds));
                            TransBody[] arrTransbody = null;
                            // BOMDetails results are a ProductionReturnData whose arrTransBody is
                            // appended. ProdStruct results are an object array holding the rows at
                            // index 0 and a ProductionOrderHeader at index 1.
                            if (isProductionDateTypeNew)
                            {
                                objProductionRetData = (ProductionReturnData)bomOutput.ReturnData;
                                lstBomRows.AddRange(((ProductionReturnData)bomOutput.ReturnData).arrTransBody);
                                arrTransbody = lstBomRows.ToArray();
                                for (int iNewRow = 0; iNewRow < arrTransbody.Length; iNewRow++)
                                {
                                    // Only BOMDetails rows are rounded here, including any rows
                                    // from the first 2816 request. The rate uses the default
                                    // currency's round-off, the quantity is rounded to
                                    // DecimalsInQty places, and gross is recomputed from both.
                                    // Example: with 2 decimals and a rounded rate of 10, a
                                    // quantity of 3.14159 becomes 3.14 and gross becomes 31.40.
                                    arrTransbody[iNewRow].Sales.OrigRate = FConvert.RoundOff(arrTransbody[iNewRow].Sales.OrigRate, GlobalPref.DefaultCurrency.GeneralRoundOff, (RoundingType)GlobalPref.DefaultCurrency.RoundingType);
                                    arrTransbody[iNewRow].Sales.Quantity = Math.Round(arrTransbody[iNewRow].Sales.Quantity, (int)GlobalPref.Pref.DecimalsInQty);
                                    arrTransbody[iNewRow].Sales.OrigGross = arrTransbody[iNewRow].Sales.OrigRate * arrTransbody[iNewRow].Sales.Quantity;
                                }
                            }
                            else
                            {
                                objProductionHeader = new ProductionOrderHeader();
                                object[] arrProdResult = (object[])bomOutput.ReturnData;
                                // With parameters, index 0 holds a ProductionReturnData, and
                                // without them it holds a TransBody array. objProductionRetData is
                                // not assigned in this branch.
                                if (bBomParameter)
                                {
                                    ProductionReturnData productionReturnData = (ProductionReturnData)arrProdResult[0];
                                    lstBomRows.AddRange(productionReturnData.arrTransBody);
                                }
                                else
                                {
                                    lstBomRows.AddRange(((TransBody[])arrProdResult[0]).ToArray<TransBody>());
                                }
                                arrTransbody = lstBomRows.ToArray();
                                objProductionHeader = (ProductionOrderHeader)arrProdResult[1];
                            }
                            // The scrap total is moved onto the last row. Its rate becomes the
                            // total divided by its quantity, so its gross comes back to about that
                            // total. Example: a total of 120 on a last row with quantity 4 gives
                            // rate 30 and gross 120. A zero quantity there throws
                            // DivideByZeroException.
                            if (decmSCrapValue != 0m)
                            {
                                arrTransbody[arrTransbody.Length - 1].Sales.OrigRate = decmSCrapValue / arrTransbody[arrTransbody.Length - 1].Sales.Quantity;
                                arrTransbody[arrTransbody.Length - 1].Sales.OrigGross = arrTransbody[arrTransbody.Length - 1].Sales.OrigRate * arrTransbody[arrTransbody.Length - 1].Sales.Quantity;
                            }
                            // InvTag, FATag, Code and Book are copied from the existing body rows
                            // by position, but only when the new row count equals the old one.
                            // Otherwise the new rows keep what the server returned.
                            if (m_objTrans.BodyData != null && arrTransbody.Length == m_objTrans.BodyData.Length)
                            {
                                for (int iCarryRow = 0; iCarryRow < arrTransbody.Length; iCarryRow++)
                                {
                                    arrTransbody[iCarryRow].InvTag = m_objTrans.BodyData[iCarryRow].InvTag;
                                    arrTransbody[iCarryRow].FATag = m_objTrans.BodyData[iCarryRow].FATag;
                                    arrTransbody[iCarryRow].Code = m_objTrans.BodyData[iCarryRow].Code;
                                    arrTransbody[iCarryRow].Book = m_objTrans.BodyData[iCarryRow].Book;
                                }
                            }
                            timeSpan = DateTime.Now - dtStart;
                            FConvert.LogFile("MRP1.Log", string.Format("Body Data Prepared : {0}\r\n                                                               Total Time for Body Data Prepared : {1} ", DateTime.Now, timeSpan.TotalSeconds));
                            // The new rows replace m_objTrans.BodyData before PrefetchMasters and
                            // the display run.
                            m_objTrans.BodyData = arrTransbody;
                            await PrefetchMasters();
                            timeSpan = DateTime.Now - dtStart;
                            FConvert.LogFile("MRP1.Log", string.Format("Prefetch Masters data done : {0}\r\n                                                               Total Time for Prefetch Masters data: {1} ", DateTime.Now, timeSpan.TotalSeconds));
                            using (new OverrideCursor(Cursors.Wait))
                            {
                                // Unlike the invoice pickup, these rows are displayed with
                                // CallingDisplayFrom.Display and LinkField.Amount.
                                await DisplayBodyData(arrTransbody, 0, true, CallingDisplayFrom.Display, LinkField.Amount, 0);
                            }
                            timeSpan = DateTime.Now - dtStart;
                            FConvert.LogFile("MRP1.Log", string.Format("Display Body data  done : {0}\r\n                                                               Total Time for Display Body data : {1} ", DateTime.Now, timeSpan.TotalSeconds));
                            // SetSummaryInfo and grdBody.RefreshTotals run after the display, so
                            // the summary and totals reflect the new rows.
                            SetSummaryInfo(0m, -1, false);
                            timeSpan = DateTime.Now - dtStart;
                            FConvert.LogFile("MRP1.Log", string.Format("After Set Summary Info : {0}\r\n                                                               Total Time for Set Summary Info : {1} ", DateTime.Now, timeSpan.TotalSeconds));
                            grdBody.RefreshTotals();
                            timeSpan = DateTime.Now - dtStart;
                            FConvert.LogFile("MRP1.Log", string.Format("After Refresh Total : {0}\r\n                                                               Total Time for Refresh Totals : {1} ", DateTime.Now, timeSpan.TotalSeconds));
                            arrTransbody = null;
                        }
                    }
                }
            }
            // Emptying the PermitNo box after a real change resets the tax code of rows 0 to
            // iLastEditRow-1 through GetTaxCode. This needs a tax-code column.
            if (((FrameworkElement)fTextBox).Name.ToLower() == "permitno" && bValueChanged && m_iTaxCodeCol > 0 && fTextBox.FText == "" && iLastEditRow >= 0)
            {
                for (int iTaxRow = 0; iTaxRow < iLastEditRow; iTaxRow++)
                {
                    grdBody.SetCellText(iTaxRow, (int)m_iTaxCodeCol, GetTaxCode(iTaxRow), true);
                }
            }
            // The pattern is checked on every call, changed or not, against the text as it stands
            // after the steps above. An empty box also fails when the pattern does not accept
            // empty text. On failure the field's ErrorMessage is shown, the box is cleared, and
            // the method returns, skipping the mandatory check and everything after it.
            if (!string.IsNullOrEmpty(m_lstHeaderFields[headerField].RegularExpression) && !Regex.IsMatch(((TextBox)fTextBox).Text, m_lstHeaderFields[headerField].RegularExpression))
            {
                FMessageBox.Show(m_lstHeaderFields[headerField].ErrorMessage, GlobalPref.GetResourceValueResx("Regexfailed"), MessageBoxButton.OK, MessageBoxImage.Hand);
                ((TextBox)fTextBox).Text = "";
                return;
            }
            // For a mandatory field, the error provider shows a message while the trimmed text is
            // empty and clears it otherwise, so whitespace alone still counts as empty.
            if (m_lstHeaderFields[headerField].Mandatory)
            {
                if (((TextBox)fTextBox).Text.Trim() == string.Empty)
                {
                    objFErrorProvider.SetError(fTextBox, GlobalPref.GetResourceValueResx("ValueMandatory"));
                }
                else
                {
                    objFErrorProvider.SetError(fTextBox, "");
                }
            }
            // Each body column whose FieldProperties has FieldId 35 is checked for a link
            // definition that loads from this header field.
            for (int iCol = 0; iCol < grdBody.Columns.Count; iCol++)
            {
                if ((grdBody.Columns[iCol].Tag as FieldProperties).FieldId == 35)
                {
                    FieldProperties fieldProperties = grdBody.Columns[iCol].Tag as FieldProperties;
                    LinkDefinition linkDefinition = (LinkDefinition)fieldProperties.Tag;
                    // MasterLink holds the master id in its low 16 bits and a structure type in
                    // its top byte. Example: 0x02001234 gives iLinkMasterId 4660 (0x1234) and
                    // structType 2, and the id is passed negated.
                    int iLinkMasterId = fieldProperties.MasterLink & 65535;
                    byte structType = (byte)((fieldProperties.MasterLink & 4278190080L) >> 24);
                    // Pending documents are loaded only when the link's LoadField equals this
                    // field's id and LoadPendingDoc is 1. The box's current text is passed along.
                    if (linkDefinition != null && linkDefinition.LoadField == fieldId && linkDefinition.LoadPendingDoc == 1)
                    {
                        await LoadPendingLinks(linkDefinition.LinkId, -iLinkMasterId, structType, null, linkDefinition, ((TextBox)fTextBox).Text, false);
                    }
                }
            }
            if (!string.IsNullOrEmpty(m_lstHeaderFields[headerField].RestrictFormula))
            {
                string sRestrictFormula = m_lstHeaderFields[headerField].RestrictFormula.Trim();
                // A restrict formula without '?' is wrapped as a conditional, so "Qty>5" becomes
                // "Qty>5?1:0" and a true condition evaluates to 1.
                if (!sRestrictFormula.Contains('?'))
                {
                    sRestrictFormula = string.Format("{0}?1:0", sRestrictFormula);
                }
                // A positive result only shows RestrictMessage, and the entered value is kept.
                if (EvaluateBodyFormula(sRestrictFormula, 0) > 0m)
                {
                    FMessageBox.Show(m_lstHeaderFields[headerField].RestrictMessage, GlobalPref.GetResourceValueResx("EntryRestrict"), MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            // The conditions short-circuit, so CallExternalModuleOnField runs only when external
            // modules are on, the window is not loading, and the field has a module with OnEvent
            // 1. ProcessAfterExternalModule follows only when that call returns true.
            if (m_bExternalModules && !m_bLoading && m_lstHeaderFields[headerField].ExternalModules != null && m_lstHeaderFields[headerField].ExternalModules.Length != 0 && m_lstHeaderFields[headerField].ExternalModules.Where((ExternalModules p) => p.OnEvent == 1).ToArray<ExternalModules>().Length != 0 && CallExternalModuleOnField(FieldExternalModuleEvents.AfterValChange, m_lstHeaderFields[headerField].FieldId, m_lstHeaderFields[headerField].FieldName, 0))
            {
                await ProcessAfterExternalModule(false, true);
            }
            if (!m_bLoading)
            {
                // Link value changes are checked for this field's id on every call outside
                // loading, even when the text did not change.
                CheckForLinkValueChanges(fieldId, -1, 0);
            }
            if (m_arrVWInfoPanel != null)
            {
                // The info panel is refreshed for this field only when m_arrVWInfoPanel has been
                // set.
                SetInfoPanelValues(m_lstHeaderFields[headerField].FieldId, 0);
            }
            if (!m_bLoading && !m_bResetting)
            {
                // Only header fields after this one in list order are re-evaluated, and only the
                // read-only or hidden ones. Fields placed earlier are not recomputed from this
                // change.
                for (int iNextField = headerField + 1; iNextField < m_lstHeaderFields.Count; iNextField++)
                {
                    if (m_lstHeaderFields[iNextField].ReadOnly || m_lstHeaderFields[iNextField].Hidden)
                    {
                        CheckAndEvaluateHeaderFormula(m_lstHeaderFields[iNextField], true);
                    }
                }
            }
        }
    }
}
