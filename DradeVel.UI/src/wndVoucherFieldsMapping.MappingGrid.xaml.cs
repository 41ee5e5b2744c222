/*
 * Fills a GST field-mapping grid for one voucher type and reads the user's edits back into mapping
 * records. BindVoucherMappingFGrid loads voucher fields, GST parameters and saved mappings from
 * objBLPref. It builds a caption lookup (lstReportBody), writes the saved rows first and then the
 * still-unmapped GST parameters after them, or falls back to account mappings when no section
 * details are saved. GetFGridVoucherFieldsMapping walks the grid rows, turns each parameter name
 * into a stored field name, and returns either account-only records or full records checked for
 * duplicate focus fields. Both methods share fgVoucherFieldsMapping, iCompId and the sError field,
 * and both catch exceptions, log them and show them in a message box instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using System.IO.Compression;
namespace DradeVel.UI
{
    public partial class wndVoucherFieldsMapping : FPopupWindow
    {
        /// <summary>
        /// Rebuilds the grid for iVoucherType and sBtype, so it must run after objBLPref, objBLGen
        /// and iCompId are set. Every data call writes into the shared sError field, so the text
        /// shown in a message box is whatever the last call left there.
        /// </summary>
        private void BindVoucherMappingFGrid(int iVoucherType, string sBtype)
        {
            try
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    //Headings
                    CreateColumnsForVoucherFieldsMappingFGrid(iVoucherType,sBtype,false);

                    List<GSTRReportBody> lstReportBody = new List<GSTRReportBody>();
                    
                    // Database voucher fields give, for each caption, the stored field name,
                    // position, data type id and field id that the later lookups match against.
                    List<ClsVoucherFields> lstVoucherFields = objBLPref.GetVoucherFieldsByVoucherTypeFrmDb(iCompId, iVoucherType, ref sError);
                    if (!string.IsNullOrEmpty(sError))
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] BindVoucherMappingFGrid : GetVoucherFieldsByVoucherTypeFrmDb - " + sError);
                    // Get GST fields based on Doc Type
                    List<IDNameTag> lstGSTFileds = objBLPref.GetGSTFields(iCompId, sBtype, iVoucherType, ref sError);
                    // Only a null GST field list stops the binding here; errors from the other
                    // calls are logged and binding goes on with what was returned.
                    if (lstGSTFileds == null)
                    {
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] BindVoucherMappingFGrid : GetGSTFields - " + sError);
                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    // Voucher types found among those returned for base type "4864" keep only the
                    // document-type GST fields; all other types also get lstGSTShipFileds
                    // appended.
                    if (objBLGen.GetVTypesByBaseVType("4864", ref sError).Where(x => x.ID == iVoucherType).Count() <= 0)
                    {
                        lstGSTFileds = lstGSTFileds.Concat(lstGSTShipFileds).ToList();
                    }
                    // The service-side field list decides which database captions enter
                    // lstReportBody, so a database field whose caption is absent here is not
                    // offered by caption.
                    VWVoucherFields[] arrVoucherFields = objBLPref.GetVoucherFields(iCompId, iVoucherType, ref sError);
                    if (!string.IsNullOrEmpty(sError))
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] BindVoucherMappingFGrid : GetVoucherFields - " + sError);
                    if (arrVoucherFields!=null)
                    {
                        // Each service field adds at most one body entry, built from the first
                        // database field with the same caption, with iHBSFM holding that field's
                        // position.
                        foreach (VWVoucherFields dt in arrVoucherFields)
                        {
                            if (lstVoucherFields.Count > 0)
                            {
                                List<ClsVoucherFields> lstNDimValues = lstVoucherFields.Where(x => x.sCaption == dt.sCaption).ToList();
                                if (lstNDimValues.Count > 0)
                                {
                                    lstReportBody.Add(new GSTRReportBody() { sColumn = lstNDimValues[0].sFieldName, sCaption = dt.sCaption, iHBSFM = lstNDimValues[0].iFieldPosition });
                                }
                            }
                        }
                    }else
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] BindVoucherMappingFGrid : Empty DocFields from service call. ");
                    // Fields with data type id 5 are added a second time, keyed by their numeric
                    // field id in sColumn and with iHBSFM set to 5, which the iHBSFM checks
                    // further down tell apart from position-based entries.
                    List<ClsVoucherFields> lstEwayBill = lstVoucherFields.Where(x => x.iDataTypeId == 5).ToList();
                    foreach (ClsVoucherFields dt in lstEwayBill)
                        lstReportBody.Add(new GSTRReportBody() { sColumn = Convert.ToString(dt.iFieldId), sCaption = dt.sCaption, iHBSFM = dt.iDataTypeId });

                    // A null result means the saved section details could not be read; that case
                    // clears the grid and shows sError at the end of this method.
                    List<GSTFieldsMapping> lstGFMData = objBLPref.GetSectionDetailsbyVType(iCompId, iVoucherType, sBtype, ref sError);
                   
                    if (lstGFMData != null)
                    {
                        if (lstGFMData.Count() > 0)
                        {
                            // Keeps only saved rows whose parameter is a current GST field tag and
                            // that have a Focus field, plus the EWayBillVehicleNo row whatever its
                            // field.
                            lstGFMData = lstGFMData.Where(y => lstGSTFileds.Any(x => x.Tag == y.sParameterName && !string.IsNullOrEmpty(y.sFocusFieldName)) || y.sParameterName== "EWayBillVehicleNo").ToList();
                            // r ends up as the number of saved rows written, so the unmapped GST
                            // fields are appended just below them.
                            int r = 0;

                            // The increment sets r to the new i after each pass; for example,
                            // three saved rows leave r at 3, while an empty list leaves r at 0.
                            for (int i = 0; i < lstGFMData.Count; i++, r = i)
                            {
                                // Rows 0 to 8 are written without adding a row; from index 9 on, a
                                // row is appended before it is filled.
                                if (i > 8)
                                    fgVoucherFieldsMapping.AddRowToGrid();

                                if (!string.IsNullOrEmpty(lstGFMData[i].sFocusFieldName) && lstGFMData[i].sFocusFieldName.Contains("Inp"))
                                {
                                    string sFieldName = lstGFMData[i].sFocusFieldName;
                                    // Cuts the name at the last "Inp", so "FreightInp" becomes
                                    // "Freight" and "AInpBInp" becomes "AInpB". The Contains check
                                    // is case-sensitive, so "inp" is left alone.
                                    sFieldName = sFieldName.Substring(0, sFieldName.LastIndexOf("Inp"));
                                    lstGFMData[i].sFocusFieldName = sFieldName;
                                }
                                // The EWayBillVehicleNo row is shown under the name "VehicleNo",
                                // which is the name the GST field filter below looks for.
                                if (lstGFMData[i].sParameterName == "EWayBillVehicleNo")
                                {
                                    fgVoucherFieldsMapping.SetCellText(i, "sParameterName", "VehicleNo");
                                }else
                                fgVoucherFieldsMapping.SetCellText(i, "sParameterName", lstGFMData[i].sParameterName);
                                fgVoucherFieldsMapping.SetCellText(i, "sFocusFieldName", lstGFMData[i].sFocusFieldName);
                                fgVoucherFieldsMapping.SetCellText(i, "iDebitAcct", lstGFMData[i].iDrAccount);
                                fgVoucherFieldsMapping.SetCellText(i, "iCreditAcct",lstGFMData[i].iCrAccount);
                                // When the Focus field matches a body caption with iHBSFM below 2,
                                // the cell shows the saved sColumn instead of the caption. A match
                                // on a data-type-5 entry keeps the caption that was already
                                // written.
                                if (lstReportBody.Where(x => x.sCaption == lstGFMData[i].sFocusFieldName && x.iHBSFM < 2).Count() > 0)
                                    fgVoucherFieldsMapping.SetCellText(i, "sFocusFieldName", lstGFMData[i].sColumn);
                                else if (lstReportBody.Where(x => x.sCaption == lstGFMData[i].sFocusFieldName && x.iHBSFM==5).Count() > 0)
                                    fgVoucherFieldsMapping.SetCellText(i, "sFocusFieldName", lstGFMData[i].sFocusFieldName);
                            }
                            // Removes GST fields already written above so no parameter appears
                            // twice. "VehicleNo" is dropped when the loop above already wrote
                            // it as the EWayBillVehicleNo row.
                            lstGSTFileds = lstGSTFileds.Where(y => !lstGFMData.Any(x => x.sParameterName == y.Tag && !string.IsNullOrEmpty(x.sFocusFieldName)) && !(y.Tag == "VehicleNo" && lstGFMData.Any(x => x.sParameterName == "EWayBillVehicleNo"))).ToList();
                            // The remaining GST fields continue from row r, so they never
                            // overwrite the saved rows written above.
                            for (int i = 0; i < lstGSTFileds.Count; i++)
                            {
                                if ((i + r) > 8)
                                    fgVoucherFieldsMapping.AddRowToGrid();
                                fgVoucherFieldsMapping.SetCellText(i + r, "sParameterName", lstGSTFileds[i].Tag);
                                // Only the first body entry with a matching caption is used; a GST
                                // field with no match keeps an empty Focus field cell.
                                if (lstReportBody.Where(x => x.sCaption == lstGSTFileds[i].Name).Count() > 0)
                                {
                                    List<GSTRReportBody> lstInvBody = lstReportBody.Where(x => x.sCaption == lstGSTFileds[i].Name).ToList();
                                    fgVoucherFieldsMapping.SetCellText(i + r, "sFocusFieldName", lstInvBody[0].sColumn);
                                }
                            }
                        }
                        else
                        {
                            // With no saved section details, account mappings are loaded instead
                            // and filtered to the current GST field tags.
                            lstGFMData = objBLPref.GetVoucherMappingAccountsData(iCompId, iVoucherType, sBtype, ref sError);
                            if (lstGFMData != null)
                            {
                                if (lstGFMData.Count() > 0)
                                {
                                    lstGFMData = lstGFMData.Where(y => lstGSTFileds.Any(x => x.Tag == y.sParameterName)).ToList();
                                    for (int i = 0; i < lstGFMData.Count; i++)
                                    {
                                        // These rows start at index 0 and only set the parameter
                                        // name and the debit and credit accounts.
                                        if (i > 8)
                                            fgVoucherFieldsMapping.AddRowToGrid();
                                        fgVoucherFieldsMapping.SetCellText(i, "sParameterName", lstGFMData[i].sParameterName);
                                        fgVoucherFieldsMapping.SetCellText(i, "iDebitAcct", lstGFMData[i].iDrAccount);
                                        fgVoucherFieldsMapping.SetCellText(i, "iCreditAcct", lstGFMData[i].iCrAccount);
                                    }
                                }
                            }
                            if (lstReportBody != null)
                            {
                                // This loop also starts at row 0, so the parameter cells written
                                // above are replaced by GST field tags in lstGSTFileds order,
                                // while their account cells stay as they were.
                                for (int i = 0; i < lstGSTFileds.Count; i++)
                                {
                                    if (i > 8)
                                        fgVoucherFieldsMapping.AddRowToGrid();
                                    fgVoucherFieldsMapping.SetCellText(i, "sParameterName", lstGSTFileds[i].Tag);
                                    // condition added for if E-Way Bill field Data Type is changed.
                                    if (lstGSTFileds[i].Name == "E-Way bill No")
                                    {
                                        // For the e-way bill field, a caption match is tried
                                        // first. If there is none, a body entry whose sColumn
                                        // equals the tag is used, which covers the data-type-5
                                        // entries keyed by field id.
                                        if (lstReportBody.Where(x => x.sCaption == lstGSTFileds[i].Name).Count() > 0)
                                        {
                                            List<GSTRReportBody> lstNDimsValue = lstReportBody.Where(x => x.sCaption == lstGSTFileds[i].Name).ToList();
                                            fgVoucherFieldsMapping.SetCellText(i, "sFocusFieldName", lstNDimsValue[0].sColumn);
                                        }
                                        else if (lstReportBody.Where(x => x.sColumn == lstGSTFileds[i].Tag).Count() > 0)
                                        {
                                            fgVoucherFieldsMapping.SetCellText(i, "sFocusFieldName", lstReportBody.Where(x => x.sColumn == lstGSTFileds[i].Tag).ToList()[0].sColumn);
                                        }
                                    }
                                    else if (lstReportBody.Where(x => x.sCaption == lstGSTFileds[i].Name).Count() > 0)
                                    {
                                        List<GSTRReportBody> lstNDimsValue = lstReportBody.Where(x => x.sCaption == lstGSTFileds[i].Name).ToList();
                                        fgVoucherFieldsMapping.SetCellText(i, "sFocusFieldName", lstNDimsValue[0].sColumn);
                                    }
                                }
                            }
                            else
                            {
                                CreateColumnsForVoucherFieldsMappingFGrid(iVoucherType, sBtype, false);
                                FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // A null result from the section-details call clears the grid back to bare
                        // columns before sError is shown.
                        CreateColumnsForVoucherFieldsMappingFGrid(iVoucherType, sBtype, false);
                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null list returned by a data call, ends up
                // here and leaves the grid partly filled.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] BindVoucherMappingFGrid : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Converts the grid rows into mapping records for the voucher type chosen in
        /// foptVoucherType. It returns null after a duplicate-field warning or an exception, so
        /// callers must check for null before saving.
        /// </summary>
        List<GSTFieldsMapping> GetFGridVoucherFieldsMapping(bool bAccts = false)
        {
            List<GSTFieldsMapping> lst = new List<GSTFieldsMapping>();
            try
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    // The database fields map grid captions back to stored field names and
                    // data-type-5 field ids, the reverse of the lookup used when binding.
                    List<ClsVoucherFields> lstVoucherFields = objBLPref.GetVoucherFieldsByVoucherTypeFrmDb(iCompId, foptVoucherType.SelectedID, ref sError);
                    if (!string.IsNullOrEmpty(sError))
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] GetFGridVoucherFieldsMapping : GetVoucherFieldsByVoucherTypeFrmDb - " + sError);

                    for (int r = 0; r < fgVoucherFieldsMapping.GridRows; r++)
                    {
                        string sParameterName = string.Empty; string sFocusFieldName = string.Empty; string sColumn = string.Empty;
                        // Rows with an empty parameter cell are skipped, which covers the blank
                        // rows the grid starts with.
                        if (!string.IsNullOrEmpty(Convert.ToString(fgVoucherFieldsMapping.GetText(r, "sParameterName"))))
                        {
                            // In account mode the Focus field is ignored and every named row
                            // yields only its parameter and the two account values.
                            if (bAccts)
                            {
                                sParameterName = fgVoucherFieldsMapping.GetText(r, "sParameterName").ToString();
                                lst.Add(new GSTFieldsMapping()
                                {
                                    sParameterName = sParameterName,
                                    iDrAccount = fgVoucherFieldsMapping.GetValue(r, "iDebitAcct"),
                                    iCrAccount = fgVoucherFieldsMapping.GetValue(r, "iCreditAcct")
                                });
                            }
                            else
                            {
                                sParameterName = fgVoucherFieldsMapping.GetText(r, "sParameterName").ToString();
                                // Rows without a Focus field are kept only for these seven
                                // parameters, so they can still carry accounts; any other row
                                // without one is dropped.
                                if (!string.IsNullOrEmpty(Convert.ToString(fgVoucherFieldsMapping.GetText(r, "sFocusFieldName"))) || (sParameterName == "Taxable Value" || sParameterName == "Round Off" || sParameterName == "Other Charges" || sParameterName == "Discount" || sParameterName == "Cess Non-Advol" || sParameterName == "State Cess Rate" || sParameterName == "State Cess Non-Advol"))
                                {
                                    sFocusFieldName = Convert.ToString(fgVoucherFieldsMapping.GetText(r, "sFocusFieldName"));
                                    // sColumn starts as the displayed Focus field text and is
                                    // replaced only for data-type-5 matches below.
                                    sColumn = Convert.ToString(fgVoucherFieldsMapping.GetText(r, "sFocusFieldName")); 
                                    if (!string.IsNullOrEmpty(sParameterName) && (!string.IsNullOrEmpty(sFocusFieldName) || (sParameterName == "Taxable Value" || sParameterName== "Round Off" || sParameterName== "Other Charges" || sParameterName== "Discount" || sParameterName== "Cess Non-Advol" || sParameterName== "State Cess Rate" || sParameterName== "State Cess Non-Advol")))
                                    {
                                        // condition added for if E-Way Bill field Data Type is changed.
                                        if (sParameterName == "E-Way bill No")
                                        {
                                            if (lstVoucherFields.Where(x => x.sCaption == sParameterName).Count() > 0)
                                            {
                                                List<ClsVoucherFields> lstNDimsValue = lstVoucherFields.Where(x => x.sCaption == sParameterName).ToList();
                                                // Removing spaces, "-", "/" and "_" from the stored
                                                // field name gives the parameter key; for example,
                                                // "E-Way_No" would become "EWayNo".
                                                sParameterName = lstNDimsValue[0].sFieldName.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                                            }
                                            else if (lstVoucherFields.Where(x => x.sCaption == sColumn).Count() > 0)
                                            {
                                                sParameterName = lstVoucherFields.Where(x => x.sCaption == sColumn).ToList()[0].sFieldName.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                                            }
                                        }
                                        else if (lstVoucherFields.Where(x => x.sCaption == sParameterName).Count() > 0)
                                        {
                                            // A caption match on a data-type-5 field stores that
                                            // field's numeric id as sColumn and keeps the grid
                                            // caption, stripped, as the parameter.
                                            if (lstVoucherFields.Where(x => x.sCaption == sParameterName && x.iDataTypeId == 5).Count() > 0)
                                            {
                                                List<ClsVoucherFields> lstNDimsValue = lstVoucherFields.Where(x => x.sCaption == sParameterName && x.iDataTypeId == 5).ToList();
                                                sColumn = Convert.ToString(lstNDimsValue[0].iFieldId);
                                                sParameterName = sParameterName.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                                            }
                                            else
                                            {
                                                // Otherwise the first matching field's stored name,
                                                // stripped, is used; the outer check already ensures
                                                // this list is not empty.
                                                List<ClsVoucherFields> lstNDimsValue = lstVoucherFields.Where(x => x.sCaption == sParameterName).ToList();
                                                if (lstNDimsValue.Count > 0)
                                                {
                                                    sParameterName = lstNDimsValue[0].sFieldName.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                                                }
                                                else
                                                {
                                                    sParameterName = sParameterName.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Parameters with no matching voucher field are
                                            // stripped directly; for example, "Cess Non-Advol"
                                            // becomes "CessNonAdvol".
                                            sParameterName = sParameterName.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                                        }

                                        // sTableName is always empty here, and both account values
                                        // are read with GetValue rather than as text.
                                        lst.Add(new GSTFieldsMapping()
                                        {
                                            sTableName = "",
                                            sColumn = sColumn,
                                            sParameterName = sParameterName,
                                            sFocusFieldName = sFocusFieldName,
                                            iDrAccount = fgVoucherFieldsMapping.GetValue(r, "iDebitAcct"),
                                            iCrAccount = fgVoucherFieldsMapping.GetValue(r, "iCreditAcct")
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
                // The duplicate check is only done for full mappings, since account-only records
                // have no Focus field.
                if (!bAccts)
                {
                    HashSet<string> hashset = new HashSet<string>();
                    // HashSet.Add returns false for a name already seen, so the second and later
                    // rows using the same Focus field count as duplicates. Empty names are
                    // excluded even though they are added to the set.
                    var duplicates = lst.Where(x => hashset.Add(x.sFocusFieldName) == false && !string.IsNullOrEmpty(x.sFocusFieldName));
                    if (duplicates.Count() > 0)
                    {
                        FMessageBox.Show("Focus fields are mapped multiple times.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        // Returning null instead of a partial list means nothing is saved while
                        // one Focus field is mapped to more than one parameter.
                        return null;
                    }
                }
                return lst;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] GetFGridVoucherFieldsMapping : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }
    }
}
