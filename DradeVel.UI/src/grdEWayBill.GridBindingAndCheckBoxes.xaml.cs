/*
 * Fills the bulk e-way bill grid from a list of e-way bill rows, writing one grid row per item and
 * picking column contents by voucher type, send mode (iSendMsgType) and transaction type. Small
 * helpers check whether a grid column holds any value, count rows whose check-box column reads
 * "true", and clear a check-box column. A header check box placed on the grid sets or clears the
 * "Select" cell of every filled row, treating the first row with a blank serial number as the end
 * of the data. InitializeRibbon builds the toolbar, whose buttons depend on iSendMsgType.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DradeVel.BL;
using DradeVel.DataStructs;
using System.Globalization;
using Focus.Common.DataStructs;
using System.Linq;
using Newtonsoft.Json;
using System.Dynamic;
using Newtonsoft.Json.Converters;
using FControls;
using System.Data;
using DradeVel.Help;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdEWayBill.xaml
    /// </summary>
    public partial class grdEWayBill : Grid
    {
        /// <summary>
        /// Item i goes into grid row i, and rows are overwritten rather than cleared first, so
        /// leftover cells from an earlier, longer load are not removed here. An empty list writes
        /// nothing. Any exception stops the loop, is logged and is shown in a message box, and rows
        /// written before the failure stay in the grid.
        /// </summary>
        private void BindEWayBillFGrid(List<EWayBillExcelJSON> lstBodyTemp)
        {
            try
            {
                // The wait cursor is shown for the whole load and restored when the using block
                // disposes the override, including when an exception leaves the block.
                using (new OverrideCursor(Cursors.Wait))
                {
                    if (lstBodyTemp.Count > 0)
                    {
                        for (int i = 0; i < lstBodyTemp.Count; i++)
                        {
                            bool isPOS = false;
                            string sErrorMsg = string.Empty;
                            // The voucher-type lookup runs once for every item. isPOS becomes true
                            // only when the item's VType is among the returned IDs, and stays
                            // false when the lookup returns null.
                            List<IdNamePair> lstTypes = objBLGen.GetVTypesByBaseVType("2560,1280,768,2304,7936,8192", ref sErrorMsg, 0);

                            if (lstTypes != null)
                            {
                                if (lstTypes.Where(x => x.ID == lstBodyTemp[i].VType).Count() > 0)
                                {
                                    isPOS = true;
                                }
                            }

                            // Rows 0 to 17 are expected to exist already, so a row is appended
                            // only from index 18 onward. For example, 20 items append two rows,
                            // for i = 18 and i = 19, before their cells are written.
                            if (i > 17)
                            {
                                fgBulkEWayBill.AddRowToGrid();
                            }

                            // The serial number is 1-based (row 0 shows 1). The check-box handlers
                            // treat a blank iSId as the end of the filled rows, so every bound row
                            // must get this cell.
                            fgBulkEWayBill.SetCellText(i, "iSId", i + 1);
                            fgBulkEWayBill.SetCellText(i, "sSupplyType", lstBodyTemp[i].SupplyType);
                            fgBulkEWayBill.SetCellText(i, "sSubType", lstBodyTemp[i].SubType);
                            fgBulkEWayBill.SetCellText(i, "sTransactionType", lstBodyTemp[i].TransactionType);
                            fgBulkEWayBill.SetCellText(i, "sVoucherType", lstBodyTemp[i].VName);
                            fgBulkEWayBill.SetCellText(i, "sInvoiceNo", lstBodyTemp[i].InvNo);
                            fgBulkEWayBill.SetCellText(i, "sInvDate", lstBodyTemp[i].InvDate);

                            // For the matched voucher types the place of supply comes from
                            // PrefStateName; for all others it comes from the customer's state.
                            if(isPOS)
                            {
                                fgBulkEWayBill.SetCellText(i, "sPOS", lstBodyTemp[i].PrefStateName);
                            }
                            else
                            {
                                fgBulkEWayBill.SetCellText(i, "sPOS", lstBodyTemp[i].CustState);
                            }
                            fgBulkEWayBill.SetCellText(i, "sToGSTIN", lstBodyTemp[i].CustGSTIN);
                            // Amounts are converted to decimal and formatted with two decimals
                            // under the invariant culture, so the separator is always a dot
                            // whatever the machine's locale. For example, 1234.5 becomes
                            // "1234.50".
                            fgBulkEWayBill.SetCellText(i, "dTaxableValue", Convert.ToDecimal(lstBodyTemp[i].TaxableValue).ToString("F02", CultureInfo.InvariantCulture));
                            fgBulkEWayBill.SetCellText(i, "dCGST", Convert.ToDecimal(lstBodyTemp[i].CGSTAmount).ToString("F02", CultureInfo.InvariantCulture));
                            fgBulkEWayBill.SetCellText(i, "dSGST", Convert.ToDecimal(lstBodyTemp[i].SGSTAmount).ToString("F02", CultureInfo.InvariantCulture));
                            fgBulkEWayBill.SetCellText(i, "dIGST", Convert.ToDecimal(lstBodyTemp[i].IGSTAmount).ToString("F02", CultureInfo.InvariantCulture));
                            fgBulkEWayBill.SetCellText(i, "dCess", Convert.ToDecimal(lstBodyTemp[i].CessAmount).ToString("F02", CultureInfo.InvariantCulture));
                            fgBulkEWayBill.SetCellText(i, "sTransMode", lstBodyTemp[i].TransMode);
                            fgBulkEWayBill.SetCellText(i, "sTransName", lstBodyTemp[i].TransName);
                            fgBulkEWayBill.SetCellText(i, "sVehicleNo", lstBodyTemp[i].VehicleNo);
                            fgBulkEWayBill.SetCellText(i, "sTransDocNo", lstBodyTemp[i].TransDocNo);
                            fgBulkEWayBill.SetCellText(i, "iTransDocDate", lstBodyTemp[i].iTransDate);
                            fgBulkEWayBill.SetCellText(i, "sEWBNo", lstBodyTemp[i].EWayBillNo);
                            fgBulkEWayBill.SetCellText(i, "iHeaderId", Convert.ToInt32(lstBodyTemp[i].iHeaderId).ToString());
                            fgBulkEWayBill.SetCellText(i, "iVType", Convert.ToInt32(lstBodyTemp[i].VType).ToString());
                            // The same e-way bill number is written to both sEWBNo and
                            // sEWBOriginalNo when the row is loaded.
                            fgBulkEWayBill.SetCellText(i, "sEWBOriginalNo", lstBodyTemp[i].EWayBillNo);
                            fgBulkEWayBill.SetCellText(i, "dOtherCharges", lstBodyTemp[i].OtherValueCalcValue);
                            fgBulkEWayBill.SetCellText(i, "dCessNonAdVolValue", lstBodyTemp[i].CesNonAdValCalcValue);

                            // Reason codes, distances, status dates, trip sheet and transporter
                            // columns are filled only when iSendMsgType is 2.
                            if (objGSTEWayBill.iSendMsgType == 2)
                            {
                                // EWBReason ranges choose the column: 1–4 go to
                                // UpdateVehicleReason, 5–8 to CancelReason, and 9–13 to
                                // ExtendValidityReason; any other value fills none of them. The
                                // stored code is the second character of the matching lstReason
                                // name, parsed as an integer, so a name whose second character is
                                // '3' stores 3. If no entry matches, indexing the empty list
                                // throws. If that character is not a digit, the conversion throws.
                                // Either exception reaches the catch block below.
                                if (lstBodyTemp[i].EWBReason >= 1 && lstBodyTemp[i].EWBReason <= 4)
                                {
                                    fgBulkEWayBill.SetCellText(i, "UpdateVehicleReason", Convert.ToInt32(lstReason.Where(x => x.ID == lstBodyTemp[i].EWBReason).ToList()[0].Name.Substring(1, 1)));
                                }
                                else if (lstBodyTemp[i].EWBReason >= 5 && lstBodyTemp[i].EWBReason <= 8)
                                {
                                    fgBulkEWayBill.SetCellText(i, "CancelReason", Convert.ToInt32(lstReason.Where(x => x.ID == lstBodyTemp[i].EWBReason).ToList()[0].Name.Substring(1, 1)));
                                }
                                else if (lstBodyTemp[i].EWBReason >= 9 && lstBodyTemp[i].EWBReason <= 13)
                                {
                                    // Codes 11 and 13 get the fixed values 5 and 99 without a
                                    // lookup; only codes 9, 10 and 12 read lstReason.
                                    if (lstBodyTemp[i].EWBReason == 11)
                                    {
                                        fgBulkEWayBill.SetCellText(i, "ExtendValidityReason", 5);
                                    }
                                    else if (lstBodyTemp[i].EWBReason == 13)
                                    {
                                        fgBulkEWayBill.SetCellText(i, "ExtendValidityReason", 99);
                                    }
                                    else
                                    {
                                        fgBulkEWayBill.SetCellText(i, "ExtendValidityReason", Convert.ToInt32(lstReason.Where(x => x.ID == lstBodyTemp[i].EWBReason).ToList()[0].Name.Substring(1, 1)));
                                    }
                                }
                                fgBulkEWayBill.SetCellText(i, "RemaingDistance", lstBodyTemp[i].RemaingDistance);
                                fgBulkEWayBill.SetCellText(i, "EWBGenDt", lstBodyTemp[i].EWBGenDt);
                                fgBulkEWayBill.SetCellText(i, "EWBValiduptoDt", lstBodyTemp[i].EWBValiduptoDt);
                                fgBulkEWayBill.SetCellText(i, "EWBCancelDt", lstBodyTemp[i].EWBCancelDt);
                                fgBulkEWayBill.SetCellText(i, "EWBRejectDt", lstBodyTemp[i].EWBRejectDt);
                                fgBulkEWayBill.SetCellText(i, "TripsheetNo", lstBodyTemp[i].TripsheetNo);
                                fgBulkEWayBill.SetCellText(i, "TripsheetDt", lstBodyTemp[i].TripsheetDt);
                                fgBulkEWayBill.SetCellText(i, "transporterId", lstBodyTemp[i].TransId);
                            }

                            //Additional Details
                            if (lstBodyTemp[i].TransactionType != "Regular")
                            {
                                if (lstBodyTemp[i].TransactionType == "Bill To-Ship To" || lstBodyTemp[i].TransactionType == "Combination of 2 and 3")
                                {
                                    fgBulkEWayBill.SetCellText(i, "iShipToState", lstBodyTemp[i].iShipToState);
                                    fgBulkEWayBill.SetCellText(i, "sShipToState", lstBodyTemp[i].sShipToState);
                                    fgBulkEWayBill.SetCellText(i, "sShipToCity", lstBodyTemp[i].sShipToCity);
                                    fgBulkEWayBill.SetCellText(i, "sShipToPin", lstBodyTemp[i].sShipToPin);
                                }
                                if (lstBodyTemp[i].TransactionType == "Bill From-Ship From" || lstBodyTemp[i].TransactionType == "Combination of 2 and 3")
                                {
                                    fgBulkEWayBill.SetCellText(i, "iDispatchFromState", lstBodyTemp[i].iDispatchFromState);
                                    fgBulkEWayBill.SetCellText(i, "sDispatchFromState", lstBodyTemp[i].sDispatchFromState);
                                    fgBulkEWayBill.SetCellText(i, "sDispatchFromCity", lstBodyTemp[i].sDispatchFromCity);
                                    fgBulkEWayBill.SetCellText(i, "sDispatchFromPin", lstBodyTemp[i].sDispatchFromPin);
                                }
                            }
                            fgBulkEWayBill.SetCellText(i, "SubTypeCode", Convert.ToString(lstBodyTemp[i].SubTypeCode));
                            fgBulkEWayBill.SetCellText(i, "IRNNumber", Convert.ToString(lstBodyTemp[i].IRNNumber));
                            fgBulkEWayBill.SetCellText(i, "AckNo", Convert.ToString(lstBodyTemp[i].AckNo));
                            fgBulkEWayBill.SetCellText(i, "AckDt", Convert.ToString(lstBodyTemp[i].AckDt));
                            fgBulkEWayBill.SetCellText(i, "EInvEnabled", Convert.ToString(lstBodyTemp[i].EInvEnabled));
                            fgBulkEWayBill.SetCellText(i, "SubSupplyDescription", Convert.ToString(lstBodyTemp[i].SubSupplyDescription));
                            fgBulkEWayBill.SetCellText(i, "BusinessType", Convert.ToString(lstBodyTemp[i].sBType));

                            string serrMsg = "";
                            // A new BLEInvoice is created for each item, and the product types are
                            // looked up by company, voucher type and invoice number.
                            List<int> lstProductTypes = new DradeVel.BL.BLEInvoice().GetProductsType(iCompId, lstBodyTemp[i].VType, lstBodyTemp[i].InvNo, ref serrMsg);
                            if (lstProductTypes != null && lstProductTypes.Count > 0)
                            {
                                // ServiceItemsOnly is set to "1" only when the list contains at
                                // least one 1 and no 0. For example, {1, 1} sets it, while {1, 0}
                                // and {2} leave the cell untouched rather than clearing it.
                                if (lstProductTypes.Where(x => x == 1).Count() > 0 && lstProductTypes.Where(x => x == 0).Count() <= 0)
                                {
                                    fgBulkEWayBill.SetCellText(i, "ServiceItemsOnly", "1");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The error is logged with a timestamp and the method name before the message box
                // is shown.
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] BindEWayBillFGrid : " + e.Message);
                FMessageBox.Show(e.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Returns false at the first row whose cell in the column is non-blank. Null, empty and
        /// whitespace-only values all count as empty, and a grid with zero rows returns true.
        /// </summary>
        private bool IsEmptyFGrid(string dataPropertyName, FControls.FGrid fGrid)
        {
            for (int iRow = 0; iRow < fGrid.GridRows; iRow++)
            {
                string sValue = Convert.ToString(fGrid.GetText(iRow, dataPropertyName));
                if (!string.IsNullOrWhiteSpace(sValue))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The comparison lowercases the cell text first, so "True" and "TRUE" are both counted.
        /// Any other text, including "1", is not counted.
        /// </summary>
        private int GetFGridCheckBoxCheckedCount(string checkboxDataPropertyName, FGrid fGrid)
        {
            int iCount = 0;
            for (int iRow = 0; iRow < fGrid.GridRows; iRow++)
            {
                string val = Convert.ToString(fGrid.GetText(iRow, checkboxDataPropertyName));
                if (val.ToLower().Equals("true"))
                {
                    iCount++;
                }
            }
            return iCount;
        }

        /// <summary>
        /// Every row's cell in the column is set to false. Row 0 is written once more after the
        /// loop, so it is set even when GridRows is 0.
        /// </summary>
        private void ResetFGridCheckBoxCheckedRows(string checkboxDataPropertyName, FGrid fGrid)
        {
            for (int iRow = 0; iRow < fGrid.GridRows; iRow++)
            {
                fGrid.SetCellText(iRow, checkboxDataPropertyName, false);
            }

            fGrid.SetCellText(0, checkboxDataPropertyName, false);

        }

        /// <summary>
        /// The select-all check box is created in code and added as a child of the grid, placed at
        /// the top left with a 40-pixel left margin. Its Checked and Unchecked events are wired to
        /// the handlers below, which write the grid's "Select" column.
        /// </summary>
        private void AddCheckEAll()
        {
            chkE = new System.Windows.Controls.CheckBox();
            chkE.Visibility = System.Windows.Visibility.Visible;
            chkE.HorizontalAlignment = HorizontalAlignment.Left;
            chkE.VerticalAlignment = VerticalAlignment.Top;
            chkE.Name = "Select";
            chkE.Margin = new Thickness() { Left = 40, Top = 5, Right = 0, Bottom = 0 };
            fgBulkEWayBill.Children.Add(chkE);
            chkE.Checked += ChkE_Checked;
            chkE.Unchecked += ChkE_Unchecked;
        }

        /// <summary>
        /// Clears "Select" (writes 0) row by row from the top and returns at the first row with a
        /// blank iSId. Rows below such a gap are left unchanged.
        /// </summary>
        private void ChkE_Unchecked(object sender, RoutedEventArgs e)
        {
            for (int iRow = 0; iRow < fgBulkEWayBill.GridRows; iRow++)
            {
                if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(iRow, "iSId"))))
                {
                    return;
                }
                fgBulkEWayBill.SetCellText(iRow, "Select", 0);
            }
        }

        /// <summary>
        /// Mirror of the unchecked handler: writes 1 to "Select" for each row up to the first row
        /// with a blank iSId.
        /// </summary>
        private void ChkE_Checked(object sender, RoutedEventArgs e)
        {
            for (int iRow = 0; iRow < fgBulkEWayBill.GridRows; iRow++)
            {
                if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(iRow, "iSId"))))
                {
                    return;
                }
                fgBulkEWayBill.SetCellText(iRow, "Select", 1);
            }
        }

        /// <summary>
        /// Builds a single tab. The index returned by AddTab is passed to every group and button so
        /// they land on that tab. Any exception is shown in a message box first and then logged.
        /// </summary>
        private void InitializeRibbon()
        {
            try
            {
                int iEInvTab = RBTabeWayBill.AddTab("BulkEWayBill");

                //Refresh
                int iGroup = RBTabeWayBill.AddGroup("Refresh", 1, 1, false, iEInvTab);
                // Refresh is never disabled here, so it is usable as soon as the toolbar appears.
                RBTabeWayBill.AddImageandTextButton("Refresh", "btnRefresh", iGroup, "/DradeVel.BL;component/Images/Refresh.png", 0, 0, 1, 1, 25, enumTextImageRelation.TextAboveImage, false, false, iEInvTab);

                //JSON
                iGroup = RBTabeWayBill.AddGroup("JSON", 1, 1, false, iEInvTab);
                RBTabeWayBill.AddImageandTextButton("Export to JSON", "btnJSON", iGroup, "/DradeVel.BL;component/Images/Export.png", 0, 0, 1, 1, 30, enumTextImageRelation.TextAboveImage, false, false, iEInvTab);

                //Print
                if (objGSTEWayBill.iSendMsgType == 2)
                {
                    // When iSendMsgType is 2, Print and Online eWay Bill groups are added and the
                    // Update group is not; in every other mode only Update is added.
                    iGroup = RBTabeWayBill.AddGroup("Print", 1, 1, false, iEInvTab);
                    RBTabeWayBill.AddImageandTextButton("Print", "btnPrint", iGroup, "/DradeVel.BL;component/Images/Generate.png", 0, 0, 1, 2, 30, enumTextImageRelation.TextAboveImage, false, false, iEInvTab);
                    //Online eWayBill
                    iGroup = RBTabeWayBill.AddGroup("EWBAPI", 1, 1, false, iEInvTab);
                    RBTabeWayBill.AddImageandTextButton("Online eWay Bill", "btnEWBAPI", iGroup, "/DradeVel.BL;component/Images/Generate.png", 0, 0, 1, 2, 30, enumTextImageRelation.TextAboveImage, false, false, iEInvTab);


                }
                else
                {
                    //Others
                    iGroup = RBTabeWayBill.AddGroup("Update", 1, 1, false, iEInvTab);
                    RBTabeWayBill.AddImageandTextButton("Update", "btnUpdate", iGroup, "/DradeVel.BL;component/Images/Modify.png", 0, 0, 1, 1, 20, enumTextImageRelation.TextAboveImage, false, false, iEInvTab);
                }


                // Close is added last, after the mode-specific groups, and is never disabled here.
                iGroup = RBTabeWayBill.AddGroup("Close", 1, 2, false, iEInvTab);
                RBTabeWayBill.AddImageandTextButton("Close", "btnClose", iGroup, "/DradeVel.BL;component/Images/Exit.png", 0, 0, 1, 2, 30, enumTextImageRelation.TextAboveImage, false, false, iEInvTab);

                // The tab is converted to a toolbar only after every group and button has been
                // added.
                RBTabeWayBill.ConvertToToolBar();
                RBTabeWayBill.Title = "  Bulk eWay Bill";

                // Export, Print, Update and Online buttons start disabled, leaving only Refresh
                // and Close enabled after this method.
                RBTabeWayBill.DisableButton("btnExcel");
                RBTabeWayBill.DisableButton("btnJSON");
                RBTabeWayBill.DisableButton("btnPrint");
                RBTabeWayBill.DisableButton("btnUpdate");
                RBTabeWayBill.DisableButton("btnEWBAPI");

            }
            catch (Exception exc)
            {
                FMessageBox.Show(exc.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] InitializeRibbon : " + exc.Message);
            }
        }
    }
}
