/*
 * Loads, edits, checks, saves and deletes provisional assessment records with their product lists,
 * fills a capital goods tax grid, and opens a voucher field mapping window. Records flow from
 * objBLPref into fgProvAssessment through BindProvAsstDataToFGrid, come back out through
 * GetProvAsstCheckedRowData into the form controls on edit, and return through IsValidProvAsstData
 * and SaveProvAsstData to objBLPref. iPubProvAssId is the shared state: the New handler sets it to
 * -1, and the Edit handler sets it to the id of the loaded record. The header record must be saved
 * first, because its returned id is what the checked items of listviewProvAssProducts are stored
 * under. Every business call gets iCompId and reports failures through the shared sError field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;


namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdPreferences.xaml
    /// </summary>
    public partial class grdPreferences : Grid
    {



        /// <summary>
        /// Collects the grid rows that carry both a date above zero and a non-empty percentage, and
        /// builds one ITConCapitalGoods per row. Rows missing either value are skipped without
        /// notice. If any conversion throws, the method shows and logs the error and returns null
        /// rather than a partial list, so callers must check for null as well as for an empty list.
        /// </summary>
        private List<ITConCapitalGoods> GetEligibleCapitalGoodsData()
        {
            List<ITConCapitalGoods> lstEligibleCapitalGoods = new List<ITConCapitalGoods>();
            try
            {
                for (int i = 0; i < fgEligibleCapitalGoodsTaxes.GridRows; i++)
                {
                    // Both conditions must hold. For example, a row with Wefdt 0 and fPerofTax
                    // "5.00" is left out, and so is a row with a date but an empty percentage.
                    if (Convert.ToInt32(fgEligibleCapitalGoodsTaxes.GetValue(i, "Wefdt")) > 0 &&
                        !string.IsNullOrEmpty(fgEligibleCapitalGoodsTaxes.GetText(i, "fPerofTax").ToString()))
                    {
                        int wefdt       = fgEligibleCapitalGoodsTaxes.GetValue(i, "Wefdt");
                        double fPerofTax = Convert.ToDouble(fgEligibleCapitalGoodsTaxes.GetText(i, "fPerofTax"));
                        int iITCId       = Convert.ToInt32(fgEligibleCapitalGoodsTaxes.GetText(i, "iITCId"));
                        lstEligibleCapitalGoods.Add(new ITConCapitalGoods { iITCId = iITCId, Wefdt = wefdt, fPerofTax = fPerofTax });
                    } 
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] GetEligibleCapitalGoodsData : " + ex.Message);
                // Null tells the caller that reading failed, which is different from an empty list
                // meaning no rows qualified.
                return null;
            }
            return lstEligibleCapitalGoods;
        }




        #region Eligible Capital Goods

        /// <summary>
        /// Rebuilds the capital goods grid from the business layer, writing one row per returned
        /// record in the order they are returned.
        /// </summary>
        private void BindDGVITCOnCapitalGoods()
        {
            try
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    // Columns are recreated before filling, so values from an earlier bind do not
                    // stay behind in the rows being rewritten.
                    CreateColumnsForEligibleCapitalGoodsTaxesGrid();
                    // Null means the fetch failed and sError holds the reason. An empty list
                    // simply leaves the freshly created grid blank.
                    List<ITConCapitalGoods> lstCapitalGoods = objBLPref.GetITCOnCapitalGoods(iCompId, ref sError);
                    if (lstCapitalGoods != null)
                    {
                        if (lstCapitalGoods.Count() > 0)
                        {
                            int i = 0;
                            foreach (ITConCapitalGoods list in lstCapitalGoods)
                            {
                                // Rows 0 to 13 are written without adding a row, so a new row is
                                // appended only from the fifteenth record on. For example, 16
                                // records cause two appends, at i = 14 and i = 15.
                                if (i > 13)
                                {
                                    fgEligibleCapitalGoodsTaxes.AddRowToGrid();
                                }
                                fgEligibleCapitalGoodsTaxes.SetCellText(i, "iCDId", Convert.ToString(list.iCDId));
                                fgEligibleCapitalGoodsTaxes.SetCellText(i, "iITCId", Convert.ToInt32(list.iITCId));
                                // The stored integer date is turned into display form here, and
                                // the percentage is written with two decimals in invariant
                                // culture, so 5 shows as "5.00" whatever the machine's locale is.
                                fgEligibleCapitalGoodsTaxes.SetCellText(i, "Wefdt", objBLDateTime.IntToDate(Convert.ToInt32(list.Wefdt)));
                                fgEligibleCapitalGoodsTaxes.SetCellText(i, "fPerofTax", Convert.ToDouble(list.fPerofTax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                i++;
                            }
                        }
                    }
                    else
                    {
                        // A failed fetch is only logged, and no message box is shown to the user.
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] BindDGVITCOnCapitalGoods : GetITCOnCapitalGoods - " + sError);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] BindDGVITCOnCapitalGoods : " + ex.Message);
            }
        }

        #endregion




        #region Provisional Assessment
        /// <summary>
        /// Returns false at the first row whose cell text is non-empty. A grid with no rows counts
        /// as empty.
        /// </summary>
        private bool IsEmptyFGrid(string dataPropertyName, FGrid fGrid)
        {
            for (int i = 0; i < fGrid.GridRows; i++)
            {
                string cellValue = Convert.ToString(fGrid.GetText(i, dataPropertyName));
                if (!string.IsNullOrEmpty(cellValue))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Counts the rows whose checkbox cell reads "true" in any letter case. Every other value,
        /// including empty, counts as unchecked.
        /// </summary>
        private int GetFGridCheckBoxCheckedCount(string checkboxDataPropertyName, FGrid fGrid)
        {
            int iCheckedCount = 0;
            for (int i = 0; i < fGrid.GridRows; i++)
            {
                string cellValue = Convert.ToString(fGrid.GetText(i, checkboxDataPropertyName));
                if (cellValue.ToLower().Equals("true"))
                {
                    iCheckedCount = iCheckedCount + 1;
                }
            }
            return iCheckedCount;
        }
        /// <summary>
        /// Unchecks the given checkbox column in every row. The Edit handler uses it when more than
        /// one row was checked.
        /// </summary>
        private void ResetFGridCheckBoxCheckedRows(string checkboxDataPropertyName, FGrid fGrid)
        {
            for (int i = 0; i < fGrid.GridRows; i++)
            {
                fGrid.SetCellText(i, checkboxDataPropertyName, false);
            }
        }
        /// <summary>
        /// Uses the same case-insensitive "true" test as the count helper, so the number of ids it
        /// returns matches that count. The id cell of each checked row is converted to int.
        /// </summary>
        private List<int> GetFGridCheckedIdList(string checkboxDataPropertyName, string idDataPropertyName, FGrid fGrid)
        {
            List<int> lstIdList = new List<int>();
            for (int i = 0; i < fGrid.GridRows; i++)
            {
                string cellValue = Convert.ToString(fGrid.GetText(i, checkboxDataPropertyName));
                if (cellValue.ToLower().Equals("true"))
                {
                    lstIdList.Add(Convert.ToInt32(fGrid.GetText(i, idDataPropertyName)));
                }
            }
            return lstIdList;
        }
        #region Provisional Assessment

        private void ftxtProvAssOrderNo_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Adds the product picked in foptProduct to the product list view, marked as checked. A
        /// group product is expanded into its child products instead. Products already in the list
        /// are not added a second time.
        /// </summary>
        private void btnProvAssAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A SelectedID of zero or below means nothing is picked, so the handler stops here
                // and leaves the list unchanged.
                if (foptProduct.SelectedID <= 0)
                {
                    FMessageBox.Show("Product selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    foptProduct.Focus1();
                    return;
                }

                bool bShowError = false;
                List<ProvAsstProducts> lstChildProducts = new List<ProvAsstProducts>();
                List<ProvAsstProducts> listReceipts = new List<ProvAsstProducts>();
                // The current items are copied into a new list, and the view is then given that
                // list as its ItemsSource. This way the earlier entries stay when the view is
                // rebound below.
                if (listviewProvAssProducts.Items.Count > 0)
                {
                    foreach (object itm in listviewProvAssProducts.Items)
                    {
                        listReceipts.Add((ProvAsstProducts)itm);
                    }
                }

                // The first entry of MandatoryValues set to "True" sends the selection down the
                // group path, where its child products are fetched and added in place of the
                // selection itself.
                if (((string[])foptProduct.MandatoryValues)[0].Equals("True"))
                {
                    lstChildProducts = objBLPref.GetGroupProducts(iCompId, foptProduct.SelectedID, ref sError);
                    if (lstChildProducts.Count > 0)
                    {
                        int iIsLedgerExist = 0;
                        // Only children whose iMasterId is not yet listed are appended. For
                        // example, if the list holds 5 and 7 and the children are 5, 7 and 9, only
                        // 9 is added, iIsLedgerExist becomes 1, and no error is raised.
                        for (int i = 0; i < lstChildProducts.Count; i++)
                        {
                            //Check if Data already existed in List
                            if (listReceipts.Where(x => x.iMasterId == lstChildProducts[i].iMasterId).Count() <= 0)
                            {
                                iIsLedgerExist = iIsLedgerExist + 1;
                                listReceipts.Add(new ProvAsstProducts
                                {
                                    IsChecked = true,
                                    iMasterId = lstChildProducts[i].iMasterId,
                                    sName = lstChildProducts[i].sName
                                });
                            }
                        }
                        // When every child was already listed, the duplicate message is shown
                        // instead of rebinding.
                        if (iIsLedgerExist == 0)
                        {
                            bShowError = true;
                        }
                    }
                    else
                    {
                        // A group with no children is only logged. The list is then rebound
                        // unchanged, and no message is shown.
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] btnProvAssAdd_Click : GetGroupProducts - " + sError);
                    }
                }
                else
                {
                    //Check if Data already existed in List
                    if (listReceipts.Where(x => x.iMasterId == foptProduct.SelectedID).Count() <= 0)
                    {
                        // A single product uses the picker's text as its display name.
                        listReceipts.Add(new ProvAsstProducts
                        {
                            IsChecked = true,
                            iMasterId = foptProduct.SelectedID,
                            sName = foptProduct.Text
                        });
                    }
                    else
                    {
                        bShowError = true;
                    }
                }

                // The view is rebound only when something new was added, or when the group had no
                // children. On a duplicate, the existing ItemsSource is left as it is.
                if (!bShowError)
                {
                    if (listReceipts != null)
                    {
                        if (listReceipts.Count > 0)
                        {
                            listviewProvAssProducts.ItemsSource = listReceipts;
                            listviewProvAssProducts.SelectedValuePath = "iMasterId";
                            listviewProvAssProducts.DisplayMemberPath = "sName";
                        }
                    }
                }
                else
                {
                    FMessageBox.Show("Product(s) already existed in List.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                // The picker is cleared on every path that does not throw, so each Add starts from
                // an empty selection.
                foptProduct.SelectedID = 0;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] btnProvAssAdd_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Clears the product list view and, for a positive iPAId, fills it with the products
        /// returned by GetProductsNotinPAP for that record. An iPAId of zero or below leaves the
        /// view empty.
        /// </summary>
        private void BindProvAsstListofProducts(int iPAId)
        {
            try
            {
                foptProduct.SelectedID = 0;
                // ItemsSource is set to null before Items.Clear because WPF does not allow Items
                // to be changed directly while an ItemsSource is bound.
                listviewProvAssProducts.ItemsSource = null;
                listviewProvAssProducts.Items.Clear();

                // Null from the business layer is shown to the user with sError, while an empty
                // list just leaves the view empty.
                if (iPAId > 0)
                {
                    List<ProvAsstProducts> lstReceipts = new List<ProvAsstProducts>();
                    lstReceipts = objBLPref.GetProductsNotinPAP(iCompId, iPAId, ref sError);
                    if (lstReceipts != null)
                    {
                        if (lstReceipts.Count > 0)
                        {
                            listviewProvAssProducts.ItemsSource = lstReceipts;
                            listviewProvAssProducts.SelectedValuePath = "iMasterId";
                            listviewProvAssProducts.DisplayMemberPath = "sName";
                        }
                    }
                    else
                    {
                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] BindProvAsstListofProducts : " + ex.Message);
            }
        }

        /// <summary>
        /// Puts the form into new-entry mode: no record id, an empty order number, and the extend
        /// checkbox unchecked and disabled. Save and Edit both call it to reset the form.
        /// </summary>
        private void btnProvAssNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The value -1 is passed as iPAId on the next save, and Edit replaces it with the
                // id of the loaded record.
                iPubProvAssId = -1;
                ftxtProvAssOrderNo.Text = string.Empty;

                EnableDisableProvAssessmentTabItems(false, true, true);
                chkExtendProvAssessment.IsEnabled = false;
                chkExtendProvAssessment.IsChecked = false;
                EnableDisableExtendProvAssessmentTabItems(false, true);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] btnProvAssNew_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure, showing its message and
        /// moving focus to the control involved. Any exception also counts as invalid.
        /// </summary>
        private bool IsValidProvAsstData()
        {
            try
            {
                //Validations
                if (chkProvAssessment.IsChecked == false)
                {
                    FMessageBox.Show("Provisional Assessment selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    chkProvAssessment.Focus();
                    return false;
                }

                if (string.IsNullOrEmpty(ftxtProvAssOrderNo.Text))
                {
                    FMessageBox.Show("Order No is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    ftxtProvAssOrderNo.Focus();
                    return false;
                }

                // The Date values are compared as integers, so a W.E.F equal to W.E.T passes and
                // only a later W.E.F is rejected.
                if (fdtpProvAssWef.Date > fdtpProvAssWet.Date)
                {
                    FMessageBox.Show("Provisional Assessment W.E.F must not exceeds W.E.T.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    fdtpProvAssWef.Focus();
                    return false;
                }

                if (listviewProvAssProducts.Items.Count <= 0 || !IsCheckedProvAsstProducts())
                {
                    FMessageBox.Show("List of Products selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    foptProduct.Focus1();
                    return false;
                }

                // The extended date range is checked only when extension is turned on. Otherwise
                // its pickers are ignored.
                if (chkExtendProvAssessment.IsChecked == true)
                {
                    if (fdtpExtendProvAssWef.Date > fdtpExtendProvAssWet.Date)
                    {
                        FMessageBox.Show("Extended Provisional Assessment W.E.F must not exceeds W.E.T.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        fdtpExtendProvAssWef.Focus();
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] IsValidProvAsstData : " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the header record from the form controls, then its checked products under the
        /// returned id. It returns true only when both steps succeed. Failed validation falls
        /// through to the final return false.
        /// </summary>
        private bool SaveProvAsstData()
        {
            try
            {
                //Save Provisional Assessment data in database
                if (IsValidProvAsstData())
                {
                    using (new OverrideCursor(Cursors.Wait))
                    {
                        bool bRetval = false;
                        int iRetId = -1;
                        ProvAsst objData = new ProvAsst();
                        // -1 after New, or the edited record's id after Edit.
                        objData.iPAId = iPubProvAssId;
                        objData.iCDId = iPublicCDID;
                        objData.bProvAsst = (bool)chkProvAssessment.IsChecked;
                        objData.sOrderNo = ftxtProvAssOrderNo.Text;
                        objData.iOrderDate = fdtpProvAssOrderDate.Date;
                        objData.iProvAsstWef = fdtpProvAssWef.Date;
                        objData.iProvAsstWet = fdtpProvAssWet.Date;
                        objData.bExtendProvAsst = (bool)chkExtendProvAssessment.IsChecked;
                        // When extension is off, the extended dates are not copied and keep the
                        // default values of a new ProvAsst.
                        if ((bool)chkExtendProvAssessment.IsChecked)
                        {
                            objData.iExtProvAsstWef = fdtpExtendProvAssWef.Date;
                            objData.iExtProvAsstWet = fdtpExtendProvAssWet.Date;
                        }

                        // A result above zero counts as success. iRetId receives the saved
                        // record's id, which is passed to the products save.
                        int iRet = objBLPref.SaveProvAsst(iCompId, objData, ref iRetId, ref sError);
                        if (iRet > 0)
                        {
                            // Reset before the products save, so the form no longer points at the
                            // edited record even if that second step fails.
                            iPubProvAssId = -1;
                            bRetval = SaveProvAsstProductsList(iRetId);
                        }
                        else
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        return bRetval;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] SaveProvAsstData : " + ex.Message);
                return false;
            }
            // Reached only when IsValidProvAsstData returned false.
            return false;
        }

        /// <summary>
        /// On a successful save, resets the form through the New handler and reloads the records
        /// grid, so the saved record shows up and the editing fields start empty.
        /// </summary>
        private void btnProvAssSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool bRetval = SaveProvAsstData();
                if (bRetval)
                {
                    FMessageBox.Show("Provisonal Assesment data saved successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                    // Reuses the New handler to reset the form fields and the tab item states.
                    btnProvAssNew_Click(sender, e);
                    BindProvAsstDataToFGrid();
                    EnableDisableProvAssessmentTabItems(false, true, true);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] btnProvAssSave_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Sends only the checked items of the product list to the business layer, each one reduced
        /// to its master id plus the header id iPAId.
        /// </summary>
        private bool SaveProvAsstProductsList(int iPAId)
        {
            try
            {
                List<ProvAsstProducts> lstProvAstProducts = new List<ProvAsstProducts>();
                if (listviewProvAssProducts.Items.Count > 0)
                {
                    //Create List object (IsChecked == true)
                    foreach (object itm in listviewProvAssProducts.Items)
                    {
                        ProvAsstProducts objData = new ProvAsstProducts();
                        objData = (ProvAsstProducts)itm;
                        // Unchecked items are dropped. If none are checked, no call is made and
                        // the method still returns true.
                        if (objData.IsChecked)
                        {
                            lstProvAstProducts.Add(new ProvAsstProducts
                            {
                                iMasterId = objData.iMasterId,
                                iPAId = iPAId
                            });
                        }
                    }

                    //save product data
                    if (lstProvAstProducts.Count > 0)
                    {
                        // A result of zero or below is a failure, and sError is shown.
                        int iRet = objBLPref.SaveProvAsstProducts(iCompId, lstProvAstProducts, iPAId, ref sError);
                        if (iRet <= 0)
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] SaveProvAsstProductsList : " + ex.Message);
                return false;
            }
            // An empty list view also lands here and counts as success.
            return true;
        }

        /// <summary>
        /// Recreates the records grid columns and writes one row per stored provisional assessment,
        /// with integer dates turned into display text.
        /// </summary>
        private void BindProvAsstDataToFGrid()
        {
            try
            {
                CreateColumnsForProvAssessmentFGrid();
                string sCheckDefaultConstraints = "";
                // The empty string and 0 are passed to GetProvAsst as they stand. A null result
                // means the fetch failed.
                List<ProvAsst> lstProvAsstList = objBLPref.GetProvAsst(iCompId, sCheckDefaultConstraints, 0, ref sError);
                if (lstProvAsstList != null)
                {
                    using (new OverrideCursor(Cursors.Wait))
                    {
                        if (lstProvAsstList.Count() > 0)
                        {
                            int i = 0;
                            foreach (ProvAsst list in lstProvAsstList)
                            {
                                // Rows 0 to 8 are written without adding a row, so a row is
                                // appended only from the tenth record on. For example, 12 records
                                // cause appends at i = 9, 10 and 11.
                                if (i > 8)
                                {
                                    fgProvAssessment.AddRowToGrid();
                                }
                                fgProvAssessment.SetCellText(i, "iPAId", Convert.ToInt32(list.iPAId));
                                fgProvAssessment.SetCellText(i, "iCDId", Convert.ToInt32(list.iCDId));
                                fgProvAssessment.SetCellText(i, "bProvAsst", Convert.ToString(list.bProvAsst));
                                fgProvAssessment.SetCellText(i, "sOrderNo", Convert.ToString(list.sOrderNo));
                                fgProvAssessment.SetCellText(i, "iOrderDate", objBLDateTime.IntToDate(Convert.ToInt32(list.iOrderDate)));
                                fgProvAssessment.SetCellText(i, "iProvAsstWef", objBLDateTime.IntToDate(Convert.ToInt32(list.iProvAsstWef)));
                                fgProvAssessment.SetCellText(i, "iProvAsstWet", objBLDateTime.IntToDate(Convert.ToInt32(list.iProvAsstWet)));

                                // The extended columns are filled only for records with extension
                                // on. Other rows keep the empty cells from the freshly created
                                // columns.
                                if (list.bExtendProvAsst)
                                {
                                    fgProvAssessment.SetCellText(i, "bExtendProvAsst", Convert.ToString(list.bExtendProvAsst));
                                    fgProvAssessment.SetCellText(i, "iExtProvAsstWef", objBLDateTime.IntToDate(Convert.ToInt32(list.iExtProvAsstWef)));
                                    fgProvAssessment.SetCellText(i, "iExtProvAsstWet", objBLDateTime.IntToDate(Convert.ToInt32(list.iExtProvAsstWet)));
                                }
                                i++;
                            }
                        }
                    }
                }
                else
                {
                    //Disable Provisional Assessment Grid tab.
                    EnableDisableProvAssessmentTabItems(false, true, true);
                    // A failed fetch disables the tab items and is logged without a message box.
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [GST Preferences] BindProvAsstDataToFGrid() : " + sError);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] BindProvAsstDataToFGrid : " + ex.Message);
            }
        }

        /// <summary>
        /// Returns true at the first checked item of the product list view, and false when the view
        /// is empty or nothing in it is checked.
        /// </summary>
        private bool IsCheckedProvAsstProducts()
        {
            if (listviewProvAssProducts.Items.Count > 0)
            {
                //Create List object (IsChecked == true)
                foreach (object itm in listviewProvAssProducts.Items)
                {
                    ProvAsstProducts objData = (ProvAsstProducts)itm;
                    if (objData.IsChecked)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Deletes every checked row of the records grid after the user confirms. The checked iPAId
        /// values are sent in one business call.
        /// </summary>
        private void btnProvAssDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The grid counts as empty when no row has an iPAId, and then nothing is deleted.
                if (!IsEmptyFGrid("iPAId", fgProvAssessment))
                {
                    if (GetFGridCheckBoxCheckedCount("Select", fgProvAssessment) > 0)
                    {
                        List<int> lstCheckedIdList = GetFGridCheckedIdList("Select", "iPAId", fgProvAssessment);
                        if (lstCheckedIdList.Count > 0)
                        {
                            FDtlsMessgebox dtlsMsgBox = new FDtlsMessgebox();
                            dtlsMsgBox.AddOption("Ok", "It will delete the selected Row");
                            dtlsMsgBox.AddOption("Cancel", "Return to screen");
                            dtlsMsgBox.Show("Vocuher Mapping deletion warning!",
                            " Would you like to delete the selected Row.", " Else Select Cancel", false, true);
                            // Option 0 is Ok and option 1 is Cancel, in the order they were added.
                            // Any value other than 0 leaves the data untouched.
                            int userOption = dtlsMsgBox.SelectedOption; //Ok = 0, Cancel = 1
                            if (userOption == 0)
                            {
                                // The ids are joined into one comma-separated string. For example,
                                // [3, 8] becomes "3,8".
                                string sPAId = string.Join(",", lstCheckedIdList);
                                int retval = objBLPref.DeleteProvAsst(iCompId, sPAId, iPublicCDID.ToString(), ref sError);
                                if (retval > 0)
                                {
                                    FMessageBox.Show("Data deleted successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                    BindProvAsstDataToFGrid();
                                }
                                else
                                {
                                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] btnProvAssDelete_Click : DeleteProvAsst - " + sError);
                                }

                            }
                        }
                    }
                    else
                    {
                        FMessageBox.Show("Please check atleast one checkbox to delete.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    FMessageBox.Show("No data found.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                    fgProvAssessment.Focus();
                    return;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] btnProvAssDelete_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Loads the one checked row of the records grid into the form for editing, then loads that
        /// record's products and reloads the grid.
        /// </summary>
        private void btnProvAssEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsEmptyFGrid("iPAId", fgProvAssessment))
                {
                    int iFGCheckedCount = GetFGridCheckBoxCheckedCount("Select", fgProvAssessment);
                    // Exactly one row must be checked. Zero only shows a message, while more than
                    // one also unchecks every row so the user starts again.
                    if (iFGCheckedCount == 0)
                    {
                        FMessageBox.Show("Please check atleast one checkbox to edit.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    else if (iFGCheckedCount > 1)
                    {
                        FMessageBox.Show("Too many checked rows to edit. Please check only one checkbox to edit.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        ResetFGridCheckBoxCheckedRows("Select", fgProvAssessment);
                        fgProvAssessment.Focus();
                        return;
                    }

                    // The form is reset before loading, so no field from an earlier edit stays
                    // behind.
                    btnProvAssNew_Click(sender, e);//Reset
                    using (new OverrideCursor(Cursors.Wait))
                    {
                        List<ProvAsst> lstData = GetProvAsstCheckedRowData();
                        if (lstData.Count > 0)
                        {
                            EnableDisableProvAssessmentTabItems(true, false, true);
                            chkExtendProvAssessment.IsEnabled = true;

                            // Fields are filled only when both ids are positive. Otherwise the
                            // form stays in the state the reset left it in.
                            if ((lstData[0].iPAId > 0) && (lstData[0].iCDId > 0))
                            {
                                chkProvAssessment.IsChecked = lstData[0].bProvAsst;
                                ftxtProvAssOrderNo.Text = lstData[0].sOrderNo;
                                fdtpProvAssOrderDate.Date = Convert.ToInt32(lstData[0].iOrderDate);
                                fdtpProvAssWef.Date = Convert.ToInt32(lstData[0].iProvAsstWef);
                                fdtpProvAssWet.Date = Convert.ToInt32(lstData[0].iProvAsstWet);

                                chkExtendProvAssessment.IsChecked = lstData[0].bExtendProvAsst;
                                if (lstData[0].bExtendProvAsst)
                                {
                                    EnableDisableExtendProvAssessmentTabItems(true, false);
                                    fdtpExtendProvAssWef.Date = Convert.ToInt32(lstData[0].iExtProvAsstWef);
                                    fdtpExtendProvAssWet.Date = Convert.ToInt32(lstData[0].iExtProvAsstWet);
                                }
                                else
                                {
                                    fdtpExtendProvAssWef.Date = 0; fdtpExtendProvAssWet.Date = 0;
                                }

                                // Setting this id makes the next save carry the edited record's
                                // iPAId instead of -1.
                                iPubProvAssId = lstData[0].iPAId;
                                BindProvAsstListofProducts(iPubProvAssId);
                            }
                        }
                        // The grid is reloaded whether or not a row was loaded, which also
                        // recreates its columns and clears the Select checkbox.
                        BindProvAsstDataToFGrid();
                        ftxtProvAssOrderNo.Focus();
                    }
                }
                else
                {
                    FMessageBox.Show("No data found.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                    fgProvAssessment.Focus(); return;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] btnProvAssEdit_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Reads every row whose Select cell reads "true" back into ProvAsst objects. Display dates
        /// are turned back into integers with StringToIntDate, which reverses the IntToDate used
        /// when the grid was filled.
        /// </summary>
        private List<ProvAsst> GetProvAsstCheckedRowData()
        {
            try
            {
                List<ProvAsst> lstProvAsst = new List<ProvAsst>();
                for (int i = 0; i < fgProvAssessment.GridRows; i++)
                {
                    string sSelectedRow = Convert.ToString(fgProvAssessment.GetText(i, "Select"));
                    // Uses the same case-insensitive "true" test as the checkbox count helper.
                    if (sSelectedRow.ToLower().Equals("true"))
                    {
                        //if checkbox is on --> add to list
                        lstProvAsst.Add(new ProvAsst
                        {
                            iPAId = Convert.ToInt32(fgProvAssessment.GetText(i, "iPAId")),
                            iCDId = Convert.ToInt32(fgProvAssessment.GetText(i, "iCDId")),
                            bProvAsst = Convert.ToBoolean(fgProvAssessment.GetText(i, "bProvAsst")),
                            sOrderNo = Convert.ToString(fgProvAssessment.GetText(i, "sOrderNo")),
                            iOrderDate = objBLDateTime.StringToIntDate(Convert.ToString(fgProvAssessment.GetText(i, "iOrderDate"))),
                            iProvAsstWef = objBLDateTime.StringToIntDate(Convert.ToString(fgProvAssessment.GetText(i, "iProvAsstWef"))),
                            iProvAsstWet = objBLDateTime.StringToIntDate(Convert.ToString(fgProvAssessment.GetText(i, "iProvAsstWet"))),
                            bExtendProvAsst = Convert.ToBoolean(fgProvAssessment.GetText(i, "bExtendProvAsst")),
                            iExtProvAsstWef = objBLDateTime.StringToIntDate(Convert.ToString(fgProvAssessment.GetText(i, "iExtProvAsstWef"))),
                            iExtProvAsstWet = objBLDateTime.StringToIntDate(Convert.ToString(fgProvAssessment.GetText(i, "iExtProvAsstWet")))
                        });
                    }
                }
                return lstProvAsst;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] GetProvAsstCheckedRowData : " + ex.Message);
                return null;
            }
        }
        #endregion Provisional Assessment


        #endregion Provisional Assessment



        /// <summary>
        /// Opens the voucher field mapping window for a new entry, passing true and an empty string
        /// array.
        /// </summary>
        private void btnVMNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                wndVoucherFieldsMapping wnd = new wndVoucherFieldsMapping(true, new string[0]);
                // ShowDialog blocks until the window closes, so the rebind below picks up whatever
                // the window saved.
                wnd.ShowDialog();
                BindVoucherMappingFGrid();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] btnVMNew_Click : " + ex.Message);
            }
        }
    }
}
