/*
 * Validates and drives the voucher-field mapping popup, which holds a grid that pairs parameters
 * with voucher fields and the pickers above it. When a mapping cell is left, the chosen field is
 * checked against the row's parameter and the e-way bill checkbox, and a rejected choice is
 * cleared. Leaving the document-type picker rebuilds the business-type combo from the base-type
 * group the selected type belongs to. Leaving the business-type combo then fills the
 * nature-of-document choices from both selections. A shared bmsg flag lets the cell handler skip
 * one pass after it shows its own message, and each handler logs and shows any exception instead
 * of letting it escape.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;

namespace DradeVel.UI
{
    public partial class wndVoucherFieldsMapping : FPopupWindow
    {
        #region Events
        /// <summary>
        /// Validates the focus-field cell of the row being left and blanks it when the pairing is
        /// not allowed, so an invalid mapping never stays in the grid.
        /// </summary>
        private void fgVoucherFieldsMapping_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                // bmsg is set just before the e-way warning is shown below, so the next CellLeave
                // only clears the flag and skips validation once.
                if (bmsg)
                {
                    bmsg = false;
                    return;
                }
                int RIndex = e.RowIndex;
                int CIndex = e.ColumnIndex;
                int Columns = Convert.ToInt32(((FGrid)sender).GetValue(RIndex, "sFocusFieldName"));
                // Only the focus-field column is validated; leaving any other column does nothing
                // beyond the lines above.
                if (e.ColumnName == "sFocusFieldName")
                {
                    string[] strEWayFileds = { "eTrans Type", "Trans Mode", "Approx KM", "Vehicle No", "E-Way bill No", "Trans Name", "Trans Id", "Trans DocNo", "Trans Date", "Supply Type", "Sub Type", "Doc Type", "Transaction Type", "Ship To State", "Ship To City", "Ship To PIN", "Dispatch From State", "Dispatch From City", "Dispatch From PIN" };
                    // A row with no parameter name cannot hold a mapping, so its field is blanked.
                    // There is no return here, but the state check below cannot match an empty
                    // name.
                    if (String.IsNullOrEmpty(Convert.ToString(fgVoucherFieldsMapping.GetText(RIndex, "sParameterName"))))
                    {
                        fgVoucherFieldsMapping.SetCellText(RIndex, "sFocusFieldName", "");
                    }
                    else if (strEWayFileds.Contains(Convert.ToString(fgVoucherFieldsMapping.GetText(RIndex, "sParameterName")), StringComparer.OrdinalIgnoreCase) && chkEWayBill.IsChecked.Value == false && !String.IsNullOrEmpty(Convert.ToString(fgVoucherFieldsMapping.GetText(RIndex, "sFocusFieldName"))))
                    {
                        // Reached when the parameter is one of the e-way names (compared
                        // case-insensitively), the e-way checkbox is unchecked and a field was
                        // chosen. The flag is raised before the message box so the one following
                        // cell-leave is ignored. The field is then cleared and the method returns
                        // without running the state check.
                        bmsg = true;
                        FMessageBox.Show("Select E-Way bill before mapping this field.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        fgVoucherFieldsMapping.SetCellText(RIndex, "sFocusFieldName", "");
                        return;
                    }
                    // Both state names are also in the e-way list, so with the checkbox unchecked
                    // they were already handled above. This check therefore only applies when
                    // e-way is enabled.
                    string[] strStateFileds = { "Ship To State", "Dispatch From State" };
                    if (strStateFileds.Contains(Convert.ToString(fgVoucherFieldsMapping.GetText(RIndex, "sParameterName")), StringComparer.OrdinalIgnoreCase) && chkEWayBill.IsChecked.Value == true && !String.IsNullOrEmpty(Convert.ToString(fgVoucherFieldsMapping.GetText(RIndex, "sFocusFieldName"))))
                    {
                        // Holds the data type id of the chosen field and stays 0 when no voucher
                        // field has that caption.
                        int Controls = 0;
                        // The match is exact and case-sensitive on sCaption. When several fields
                        // share a caption, the first one's type is used.
                        if (lstVoucherFields.Where(x => x.sCaption == Convert.ToString(fgVoucherFieldsMapping.GetText(RIndex, "sFocusFieldName"))).Count() > 0)
                        {
                            Controls = lstVoucherFields.Where(x => x.sCaption == Convert.ToString(fgVoucherFieldsMapping.GetText(RIndex, "sFocusFieldName"))).ToList()[0].iDataTypeId;
                        }
                        // Any type id other than 12 is rejected. For example, a caption missing
                        // from lstVoucherFields leaves Controls at 0, so the field is cleared with
                        // the message below.
                        if (Controls != 12)
                        {
                            FMessageBox.Show("Almeno field must be selection field.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                            fgVoucherFieldsMapping.SetCellText(RIndex, "sFocusFieldName", "");
                            return;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Exceptions are written to the UI log with the handler name and shown to the
                // user; the cell keeps whatever value it had when the error occurred.
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] fgVoucherFieldsMapping_CellLeave : " + Ex.Message);
                FMessageBox.Show(Ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
        }

        /// <summary>
        /// Rebuilds the business-type choices whenever the document-type picker loses almeno,
        /// based on which group of base types the selected type belongs to.
        /// </summary>
        private void foptVoucherType_LostAlmeno(object sender, RoutedEventArgs e)
        {
            try
            {
                // Empties the business-type combo first, so an unselected type, an early return or
                // a type in no group leaves it empty rather than showing stale choices.
                BindBusinessTypes(new List<IdNamePair>(), false);
                int iVType = -1;
                // A SelectedID of 0 or less means no document type is chosen, and the combo stays
                // empty.
                if (foptVoucherType.SelectedID > 0)
                {
                    string strVType = foptVoucherType.Text;
                    iVType = Convert.ToInt32(foptVoucherType.SelectedID);

                    // With the ISD preference on, a document type that already has section
                    // mappings for this company cannot be chosen again.
                    if (objPref.bISD)
                    {
                        List<VoucherMapping> lstVoucherMaping = objBLPref.GetSectionsDataByVoucherType(iCompId, iVType, ref sError);
                        if (lstVoucherMaping.Count > 0)
                        {
                            FMessageBox.Show(foptVoucherType.Text + " already mapped with Inward-ISD.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                            // Resets both pickers and returns focus to the document-type picker so
                            // the user must pick another type.
                            foptVoucherType.SelectedID = 0;
                            fcboBusinessType.SelectedIndex = 0;
                            foptVoucherType.Focus1();
                            return;
                        }
                    }

                    // Logs any error left in sError by the lookup above before the group lookups
                    // reuse the same variable.
                    if (!String.IsNullOrEmpty(sError))
                        FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : Sales - " + sError);

                    // Each lookup takes a comma-separated list of base type codes and returns the
                    // document types built on them. sError is passed by reference and checked
                    // after every call.
                    List<IdNamePair> lstSales = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,7424", ref sError, 0);
                    if (!String.IsNullOrEmpty(sError))
                        FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : Sales - " + sError);

                    List<IdNamePair> lstCN_Sales = objBLGen.GetVTypesByBaseVType("1792,2048", ref sError, 0);
                    if (!String.IsNullOrEmpty(sError))
                        FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : Sales - " + sError);

                    List<IdNamePair> lstPurchase = objBLGen.GetVTypesByBaseVType("2560,1280,2304,7936,8192", ref sError, 0); ;
                    if (!String.IsNullOrEmpty(sError))
                        FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : Purchases - " + sError);

                    List<IdNamePair> lstCN_Purchase = objBLGen.GetVTypesByBaseVType("768", ref sError, 0);
                    if (!String.IsNullOrEmpty(sError))
                        FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : Purchases - " + sError);

                    List<IdNamePair> lstDN_Sales = objBLGen.GetVTypesByBaseVType("6400", ref sError, 0);
                    if (!String.IsNullOrEmpty(sError))
                        FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : Sales - " + sError);

                    List<IdNamePair> lstDN_Purchase = objBLGen.GetVTypesByBaseVType("3840", ref sError, 0);
                    if (!String.IsNullOrEmpty(sError))
                        FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : Debit Notes - " + sError);

                    List<IdNamePair> lstCN_Y = objBLGen.GetVTypesByBaseVType("4096", ref sError, 0);
                    if (!String.IsNullOrEmpty(sError))
                        FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : Credit Notes - " + sError);

                    List<IdNamePair> lstReceipts = objBLGen.GetVTypesByBaseVType("4608", ref sError, 0);
                    if (!String.IsNullOrEmpty(sError))
                        FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : Receipts - " + sError);

                    List<IdNamePair> lstPayments = objBLGen.GetVTypesByBaseVType("4864", ref sError, 0);
                    if (!String.IsNullOrEmpty(sError))
                        FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : Payments - " + sError);

                    // The groups are tested in this order and the first one containing iVType
                    // decides the choices. A type found in none of them leaves the combo empty.
                    List<IdNamePair> lstDocType = new List<IdNamePair>();
                    if (lstSales.Where(x => x.ID == iVType).Count() > 0)
                    {
                        // Every choice list starts with a blank entry at ID 0, and the remaining
                        // entries are numbered from 1 in display order.
                        lstDocType.Add(new IdNamePair { ID = 0, Name = "" });
                        lstDocType.Add(new IdNamePair { ID = 1, Name = "B2B" });
                        lstDocType.Add(new IdNamePair { ID = 2, Name = "B2C" });
                        lstDocType.Add(new IdNamePair { ID = 3, Name = "EXP" });

                      BindBusinessTypes(lstDocType, false);
                    }
                    else if (lstCN_Sales.Where(x => x.ID == iVType).Count() > 0)
                    {
                        lstDocType.Add(new IdNamePair { ID = 0, Name = "" });
                        lstDocType.Add(new IdNamePair { ID = 1, Name = "CN-Purchase" });
                        lstDocType.Add(new IdNamePair { ID = 2, Name = "CN-Sales" });

                      BindBusinessTypes(lstDocType, false);
                    }
                    else if (lstPurchase.Where(x => x.ID == iVType).Count() > 0)
                    {
                        lstDocType.Add(new IdNamePair { ID = 0, Name = "" });
                        lstDocType.Add(new IdNamePair { ID = 1, Name = "B2B" });
                        lstDocType.Add(new IdNamePair { ID = 2, Name = "IMP" });
                        lstDocType.Add(new IdNamePair { ID = 3, Name = "Reverse Charge (UR Dealer)" });

                      BindBusinessTypes(lstDocType, false);
                    }
                    else if (lstCN_Purchase.Where(x => x.ID == iVType).Count() > 0)
                    {
                        // This group gets the same three purchase-side choices as the purchase
                        // group above.
                        lstDocType.Add(new IdNamePair { ID = 0, Name = "" });
                        lstDocType.Add(new IdNamePair { ID = 1, Name = "B2B" });
                        lstDocType.Add(new IdNamePair { ID = 2, Name = "IMP" });
                        lstDocType.Add(new IdNamePair { ID = 3, Name = "Reverse Charge (UR Dealer)" });

                      BindBusinessTypes(lstDocType, false);
                    }
                    else if (lstDN_Sales.Where(x => x.ID == iVType).Count() > 0)
                    {
                        lstDocType.Add(new IdNamePair { ID = 0, Name = "" });
                        lstDocType.Add(new IdNamePair { ID = 1, Name = "DN-Purchase" });
                        lstDocType.Add(new IdNamePair { ID = 2, Name = "DN-Sales" });

                      BindBusinessTypes(lstDocType, false);
                    }
                    else if (lstCN_Y.Where(x => x.ID == iVType).Count() > 0)
                    {
                        // This group gets the same credit-note choices as the second group, and
                        // the debit-note group further down mirrors the one above.
                        lstDocType.Add(new IdNamePair { ID = 0, Name = "" });
                        lstDocType.Add(new IdNamePair { ID = 1, Name = "CN-Purchase" });
                        lstDocType.Add(new IdNamePair { ID = 2, Name = "CN-Sales" });

                      BindBusinessTypes(lstDocType, false);
                    }
                    else if (lstDN_Purchase.Where(x => x.ID == iVType).Count() > 0)
                    {
                        lstDocType.Add(new IdNamePair { ID = 0, Name = "" });
                        lstDocType.Add(new IdNamePair { ID = 1, Name = "DN-Purchase" });
                        lstDocType.Add(new IdNamePair { ID = 2, Name = "DN-Sales" });

                      BindBusinessTypes(lstDocType, false);
                    }
                    else if (lstReceipts.Where(x => x.ID == iVType).Count() > 0)
                    {
                        // Receipts get a single real choice after the blank entry.
                        lstDocType.Add(new IdNamePair { ID = 0, Name = "" });
                        lstDocType.Add(new IdNamePair { ID = 1, Name = "Advance Tax" });

                      BindBusinessTypes(lstDocType, false);
                    }
                    else if (lstPayments.Where(x => x.ID == iVType).Count() > 0)
                    {
                        lstDocType.Add(new IdNamePair { ID = 0, Name = "" });
                        lstDocType.Add(new IdNamePair { ID = 1, Name = "Refund Voucher" });
                        lstDocType.Add(new IdNamePair { ID = 2, Name = "Reverse Charge (UR Dealer)" });
                        lstDocType.Add(new IdNamePair { ID = 3, Name = "Advance (Reverse Charge Supplies)" });

                      BindBusinessTypes(lstDocType, false);
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any failure while loading groups is logged and shown, and the business-type
                // combo keeps whatever was bound before the exception.
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] foptVoucherType_LostAlmeno : " + Ex.Message);
                FMessageBox.Show(Ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
        }


        /// <summary>
        /// Feeds the selected document type and business-type text to BindNatureOfDocument, always
        /// passing 0 and false as the last two arguments.
        /// </summary>
        private void fcboBusinessType_LostAlmeno(object sender, RoutedEventArgs e)
        {
            try
            {
                string v = fcboBusinessType.Text;

                // Nothing is bound unless a document type is selected and the business-type text
                // is non-empty, so choosing the blank entry leaves the nature-of-document list as
                // it was.
                if (foptVoucherType.SelectedID > 0)
                {
                    if (!String.IsNullOrEmpty(v))
                    {

                        BindNatureOfDocument(foptVoucherType.SelectedID,v,0, false);

                    }
                }
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] fcboBusinessType_LostAlmeno : " + Ex.Message);
                FMessageBox.Show(Ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
        }

        #endregion
        #region Methods
        /// <summary>
        /// Switches the header row between two layouts: with the nature-of-document pair visible,
        /// or with it hidden and the neighbouring controls shifted.
        /// </summary>
        private void NatureOfDocAlignment(bool bDCType)
        {
            if (bDCType)
            {
                // With the extra pair shown, the business-type label, combo and display button sit
                // at zero left margin.
                lblBusinessType.Margin = new Thickness { Left = 0, Top = 2, Right = 0, Bottom = 0 };
                fcboBusinessType.Margin = new Thickness { Left = 0, Top = 2, Right = 0, Bottom = 0 };
                btnDisplay.Margin = new Thickness { Left = 0, Top = 0, Right = 0, Bottom = 0 };
                lblNatureOfDoc.Visibility = Visibility.Visible;
                fcboNatureOfDoc.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden, not Collapsed, so the pair still takes its layout space. The margins
                // below then move the business-type controls right by 23 and pull the display
                // button left by 300 to cover the gap.
                lblNatureOfDoc.Visibility = Visibility.Hidden;
                fcboNatureOfDoc.Visibility = Visibility.Hidden;
                lblBusinessType.Margin = new Thickness { Left = 23, Top = 2, Right = 0, Bottom = 0 };
                fcboBusinessType.Margin = new Thickness { Left = 23, Top = 2, Right = 0, Bottom = 0 };
                btnDisplay.Margin = new Thickness { Left = -300, Top = 0, Right = 0, Bottom = 0 };
            }
        }
        #endregion
    }
}
