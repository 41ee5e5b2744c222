/*
 * Builds an Excel workbook from the rows selected in the bulk e-way bill grid, using a template
 * workbook. GetFGridVoucherData reads the selected grid rows into EWayBillExcelJSON items.
 * GenerateEWBExcel matches the rows that still lack an e-way bill number against the
 * lstEWayBillExcelJSONData field by voucher type and invoice number, and copies the grid's
 * transport details onto the matching items. The business layer then prepares the JSON and Excel
 * data: a reported error log is shown instead of exporting, otherwise, after the user confirms,
 * the rows become outward and inward sheet rows written into a copy of EWB_Preparation_Tool.xlsm
 * under EWaybill\Excel, which is then opened. EWBExcelTaxRate fills the combined tax rate column.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FControls;
using System.Threading;
using DradeVel.DataStructs;
using DradeVel.BL;
using DradeVel.Help;
using Focus.Common.DataStructs;

namespace DradeVel.UI
{
    public partial class grdEWayBill : Grid
    {
        #region Methods
              
        /// <summary>
        /// Generate bulk e-way bill excel file.
        /// Then generate bulk e-way bill json file.
        /// </summary>
        /// <param name="lstEWayBillGridData">List of generated e-way bill data list.</param>
        /// <param name="sErrMsg">Error message string.</param>
        private void GenerateEWBExcel(List<EWayBillExcelJSON> lstEWayBillGridData, ref string sErrMsg)
        {
            // Any exception from the steps below ends in the catch block, which copies the message
            // into sErrMsg and shows it; nothing is rethrown. A null argument list throws on the
            // first Count check and ends there too.
            try
            {
                // Both the grid selection and the lstEWayBillExcelJSONData field must hold rows;
                // if either is empty the method returns without doing anything and shows no
                // message.
                if (lstEWayBillGridData.Count > 0 && lstEWayBillExcelJSONData.Count > 0)
                {
                    // Gathers the matched field entries in grid order. An entry is added once per
                    // matching grid row, so two selected rows with the same voucher type and
                    // invoice number add the same entries twice.
                    List<EWayBillExcelJSON> lstEWBResponseJSON = new List<EWayBillExcelJSON>();
                        foreach (EWayBillExcelJSON objEWaybill in lstEWayBillGridData)
                        {
                            // Only grid rows without an e-way bill number take part; rows that
                            // already carry one are skipped entirely.
                            if (string.IsNullOrWhiteSpace(objEWaybill.EWayBillNo))
                            {
                                // Matching needs both voucher type and invoice number to be equal;
                                // a grid row with no match adds nothing. The matched items are the
                                // same objects held in lstEWayBillExcelJSONData, because their
                                // members are assigned inside foreach, so the assignments below
                                // also change that field's entries.
                                List<EWayBillExcelJSON> lstEWBResponse = lstEWayBillExcelJSONData.Where(x => x.VType == objEWaybill.VType && x.InvNo==objEWaybill.InvNo).ToList();

                                foreach (EWayBillExcelJSON objRes in lstEWBResponse)
                                    {
                                        string sTransDate = string.Empty;
                                        // A positive iTransDate is the transport document date
                                        // kept as an integer; zero or a negative value falls back
                                        // to today's date.
                                        if (objEWaybill.iTransDate > 0)
                                        {
                                            // The integer is turned into a date by
                                            // objDt.IntToDateTime and written as dd/MM/yyyy with
                                            // the invariant culture, so the separator is '/'
                                            // whatever the machine's regional settings.
                                            sTransDate = Convert.ToDateTime(objDt.IntToDateTime(objEWaybill.iTransDate)).ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                        }
                                        else
                                        {
                                        sTransDate = System.DateTime.Now.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                        }                                   

                                        // Grid values replace what the matched entry held: vehicle
                                        // number, transport document number and date, and the
                                        // e-way bill number, which is blank here because of the
                                        // check above.
                                        objRes.VehicleNo = objEWaybill.VehicleNo;
                                        objRes.TransDocNo = objEWaybill.TransDocNo;
                                        objRes.TransDate = sTransDate;
                                        objRes.EWayBillNo = objEWaybill.EWayBillNo;
                                    }
                                    // Concat followed by ToList builds a new list each time,
                                    // appending this grid row's matches after those of earlier
                                    // rows.
                                    lstEWBResponseJSON = lstEWBResponseJSON.Concat(lstEWBResponse).ToList();
                                }
                        }
                        // When no selected grid row found a match, the method ends here without a
                        // message.
                        if (lstEWBResponseJSON.Count > 0)
                    {
                        if (lstEWBResponseJSON.Count > 0)
                        {
                            // These locals only receive the ref outputs of the business layer call
                            // below.
                            string sBulkJSONFilePath = string.Empty;
                            string sErrorLogFilePath = string.Empty;
                            bool isCancelExtendedVehicleUpdate = false;

                            // The business layer gets the merged rows and the product-name
                            // checkbox state. Its returned list holds the rows used for the Excel
                            // step, and a non-empty sErrorLogFilePath diverts to the error log
                            // instead.
                            List<EWayBillExcelJSON> lstSuccessfull = objBLEWaybill.GenerateJSONandExcelData(lstEWBResponseJSON, chkProductName.IsChecked.Value, true, ref sBulkJSONFilePath, ref sErrorLogFilePath, ref isCancelExtendedVehicleUpdate,true);
                            // When the business layer wrote an error log, that log is shown and no
                            // Excel file is produced, even if the returned list holds successful
                            // rows.
                            if (!string.IsNullOrWhiteSpace(sErrorLogFilePath))
                            {
                                // The displayed log name embeds today's date in ddMMyyyy form.
                                string FileName = "EWaybillUpload_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
                                ShowErrorLog(FileName, sErrorLogFilePath);

                            }
                            else
                            {
                                // A null result ends the method silently. An empty but non-null
                                // list still shows the prompt, but then nothing is written.
                                if (lstSuccessfull != null)
                                {
                                    FDtlsMessgebox ms = new FDtlsMessgebox();
                                    ms.AddOption("Ok", "It will export to Excel");
                                    ms.AddOption("Cancel", "Return to screen");
                                    ms.Show("Bulk E-Way Bill Excel Upload", " Do you want to export data to the Excel?", " Else Select Cancel", false, true);

                                    // Only option index 0, the first option added (Ok), leads to
                                    // the export; any other value returns to the screen with
                                    // nothing written.
                                    int selectedRowIndex = ms.SelectedOption;
                                    if (selectedRowIndex == 0)
                                    {
                                        if (lstSuccessfull.Count > 0)
                                        {
                                            // The sheet header is taken from the first successful
                                            // row alone; company details on later rows are not
                                            // consulted for it.
                                            EWayBillExcelHeader objHeader = new EWayBillExcelHeader();
                                            objHeader.GSTIN = lstSuccessfull[0].PrefGSTIN;
                                            objHeader.LegalName = lstSuccessfull[0].PrefCompName;
                                            objHeader.Address = lstSuccessfull[0].PrefAddress1;
                                            objHeader.Place = lstSuccessfull[0].PrefCity;
                                            // The state is cut after the first '-', so a value
                                            // such as '27-Maharashtra' gives 'Maharashtra'. With
                                            // no '-', IndexOf returns -1, the start index becomes
                                            // 0 and the whole name is kept. Unlike the State
                                            // columns of the rows, this header value is not
                                            // uppercased.
                                            objHeader.State = string.IsNullOrWhiteSpace(lstSuccessfull[0].PrefStateName) ? "" : lstSuccessfull[0].PrefStateName.Substring(lstSuccessfull[0].PrefStateName.IndexOf("-") + 1);
                                            objHeader.PinCode = lstSuccessfull[0].PrefPIN;


                                            List<EWayBillExcel> lstOutward = new List<EWayBillExcel>();
                                            List<EWayBillExcel> lstInward = new List<EWayBillExcel>();

                                            // A checked box leaves the Product and Description
                                            // columns empty; an unchecked box fills both with the
                                            // row's product value. The two branches differ only in
                                            // those two columns.
                                            if (chkProductName.IsChecked.Value)
                                            {
                                                // Outward rows put the Pref party (the same party as
                                                // the sheet header) in the From columns and the
                                                // customer in the To columns. Unit and the state
                                                // names keep only the text after the first '-'. The
                                                // second OrderBy replaces the first as the primary
                                                // key. Because LINQ OrderBy is a stable sort, the
                                                // result is ordered by padded DocNo, and rows with
                                                // equal DocNo stay in padded DocDate order.
                                                lstOutward = lstSuccessfull.Where(x => x.SupplyType == "Outward")
                                                        .Select(x => new EWayBillExcel
                                                        {
                                                           
                                                            SupplyType = x.SupplyType,
                                                            SubType = x.SubType,
                                                            DocType = x.DocType,
                                                            DocNo = x.InvNo,
                                                            DocDate = x.InvDate,
                                                            From_OtherPartyName = x.PrefCompName,
                                                            From_GSTIN = x.PrefGSTIN,
                                                            From_Address1 = x.PrefAddress1,
                                                            From_Address2 = x.PrefAddress2,
                                                            From_Place = x.PrefCity,
                                                            From_PinCode = x.PrefPIN,
                                                            From_State = string.IsNullOrWhiteSpace(x.PrefStateName) ? "" : x.PrefStateName.Substring(x.PrefStateName.IndexOf("-") + 1).ToUpper(),

                                                            To_OtherPartyName = x.CustName,
                                                            To_GSTIN = x.CustGSTIN,
                                                            To_Address1 = x.CustAddress1,
                                                            To_Address2 = x.CustAddress2,
                                                            To_Place = x.CustCity,
                                                            To_PinCode = x.CustPIN,
                                                            To_State = string.IsNullOrWhiteSpace(x.CustState) ? "" : x.CustState.Substring(x.CustState.IndexOf("-") + 1).ToUpper(),
                                                            Product = "",
                                                            Description = "",
                                                            HSN = (x.HSN),
                                                            Unit = string.IsNullOrWhiteSpace(x.Units) ? "" : x.Units.Substring(x.Units.IndexOf("-") + 1),
                                                            Qty = x.Quantity,
                                                            AssessbleValue = x.TaxableValue,
                                                            TaxRate = EWBExcelTaxRate(x),
                                                            CGSTAmount = x.CGSTAmount,
                                                            SGSTAmount = x.SGSTAmount,
                                                            IGSTAmount = x.IGSTAmount,
                                                            CessAmount = x.CessAmount,
                                                            TransMode = x.TransMode,
                                                            DistanceKM = x.ApproxKM,
                                                            TransName = x.TransName,
                                                            TransId = x.TransId,
                                                            TransDocNo = x.TransDocNo,
                                                            TransDate = x.TransDate,
                                                            VehicleNo = x.VehicleNo
                                                        }).OrderBy(x => PadNumbers(x.DocDate)).OrderBy(x => PadNumbers(x.DocNo)).ToList();

                                                // Inward rows swap the parties: the customer goes in
                                                // the From columns and the Pref party in the To
                                                // columns. The mapping and ordering are otherwise
                                                // the same as for outward rows. SupplyType must
                                                // equal 'Inward' exactly, since the comparison is
                                                // case-sensitive.
                                                lstInward = lstSuccessfull.Where(x => x.SupplyType == "Inward")
                                                        .Select(x => new EWayBillExcel
                                                        {
                                                            SupplyType = x.SupplyType,
                                                            SubType = x.SubType,
                                                            DocType = x.DocType,
                                                            DocNo = x.InvNo,
                                                            DocDate = x.InvDate,
                                                            From_OtherPartyName = x.CustName,
                                                            From_GSTIN = x.CustGSTIN,
                                                            From_Address1 = x.CustAddress1,
                                                            From_Address2 = x.CustAddress2,
                                                            From_Place = x.CustCity,
                                                            From_PinCode = x.CustPIN,
                                                            From_State = string.IsNullOrWhiteSpace(x.CustState) ? "" : x.CustState.Substring(x.CustState.IndexOf("-") + 1).ToUpper(),

                                                            To_OtherPartyName = x.PrefCompName,
                                                            To_GSTIN = x.PrefGSTIN,
                                                            To_Address1 = x.PrefAddress1,
                                                            To_Address2 = x.PrefAddress2,
                                                            To_Place = x.PrefCity,
                                                            To_PinCode = x.PrefPIN,
                                                            To_State = string.IsNullOrWhiteSpace(x.PrefStateName) ? "" : x.PrefStateName.Substring(x.PrefStateName.IndexOf("-") + 1).ToUpper(),
                                                            Product = "",
                                                            Description = "",
                                                            HSN = (x.HSN),
                                                            Unit = string.IsNullOrWhiteSpace(x.Units) ? "" : x.Units.Substring(x.Units.IndexOf("-") + 1),
                                                            Qty = x.Quantity,
                                                            AssessbleValue = x.TaxableValue,
                                                            TaxRate = EWBExcelTaxRate(x),
                                                            CGSTAmount = x.CGSTAmount,
                                                            SGSTAmount = x.SGSTAmount,
                                                            IGSTAmount = x.IGSTAmount,
                                                            CessAmount = x.CessAmount,
                                                            TransMode = x.TransMode,
                                                            DistanceKM = x.ApproxKM,
                                                            TransName = x.TransName,
                                                            TransId = x.TransId,
                                                            TransDocNo = x.TransDocNo,
                                                            TransDate = x.TransDate,
                                                            VehicleNo = x.VehicleNo
                                                        }).OrderBy(x => PadNumbers(x.DocDate)).OrderBy(x => PadNumbers(x.DocNo)).ToList();
                                            }
                                            else
                                            {
                                                // Same outward mapping as in the checked branch,
                                                // except that Product and Description both take the
                                                // row's product value.
                                                lstOutward = lstSuccessfull.Where(x => x.SupplyType == "Outward")
                                                        .Select(x => new EWayBillExcel
                                                        {
                                                            SupplyType = x.SupplyType,
                                                            SubType = x.SubType,
                                                            DocType = x.DocType,
                                                            DocNo = x.InvNo,
                                                            DocDate = x.InvDate,
                                                            From_OtherPartyName = x.PrefCompName,
                                                            From_GSTIN = x.PrefGSTIN,
                                                            From_Address1 = x.PrefAddress1,
                                                            From_Address2 = x.PrefAddress2,
                                                            From_Place = x.PrefCity,
                                                            From_PinCode = x.PrefPIN,
                                                            From_State = string.IsNullOrWhiteSpace(x.PrefStateName) ? "" : x.PrefStateName.Substring(x.PrefStateName.IndexOf("-") + 1).ToUpper(),

                                                            To_OtherPartyName = x.CustName,
                                                            To_GSTIN = x.CustGSTIN,
                                                            To_Address1 = x.CustAddress1,
                                                            To_Address2 = x.CustAddress2,
                                                            To_Place = x.CustCity,
                                                            To_PinCode = x.CustPIN,
                                                            To_State = string.IsNullOrWhiteSpace(x.CustState) ? "" : x.CustState.Substring(x.CustState.IndexOf("-") + 1).ToUpper(),
                                                            Product = x.Product,
                                                            Description = x.Product,
                                                            HSN = (x.HSN),
                                                            Unit = string.IsNullOrWhiteSpace(x.Units) ? "" : x.Units.Substring(x.Units.IndexOf("-") + 1),
                                                            Qty = x.Quantity,
                                                            AssessbleValue = x.TaxableValue,
                                                            TaxRate = EWBExcelTaxRate(x),
                                                            CGSTAmount = x.CGSTAmount,
                                                            SGSTAmount = x.SGSTAmount,
                                                            IGSTAmount = x.IGSTAmount,
                                                            CessAmount = x.CessAmount,
                                                            TransMode = x.TransMode,
                                                            DistanceKM = x.ApproxKM,
                                                            TransName = x.TransName,
                                                            TransId = x.TransId,
                                                            TransDocNo = x.TransDocNo,
                                                            TransDate = x.TransDate,
                                                            VehicleNo = x.VehicleNo
                                                        }).OrderBy(x => PadNumbers(x.DocDate)).OrderBy(x => PadNumbers(x.DocNo)).ToList();

                                                // Inward counterpart of the query above, with the
                                                // parties swapped and the product values filled.
                                                lstInward = lstSuccessfull.Where(x => x.SupplyType == "Inward")
                                                        .Select(x => new EWayBillExcel
                                                        {
                                                            SupplyType = x.SupplyType,
                                                            SubType = x.SubType,
                                                            DocType = x.DocType,
                                                            DocNo = x.InvNo,
                                                            DocDate = x.InvDate,
                                                            From_OtherPartyName = x.CustName,
                                                            From_GSTIN = x.CustGSTIN,
                                                            From_Address1 = x.CustAddress1,
                                                            From_Address2 = x.CustAddress2,
                                                            From_Place = x.CustCity,
                                                            From_PinCode = x.CustPIN,
                                                            From_State = string.IsNullOrWhiteSpace(x.CustState) ? "" : x.CustState.Substring(x.CustState.IndexOf("-") + 1).ToUpper(),

                                                            To_OtherPartyName = x.PrefCompName,
                                                            To_GSTIN = x.PrefGSTIN,
                                                            To_Address1 = x.PrefAddress1,
                                                            To_Address2 = x.PrefAddress2,
                                                            To_Place = x.PrefCity,
                                                            To_PinCode = x.PrefPIN,
                                                            To_State = string.IsNullOrWhiteSpace(x.PrefStateName) ? "" : x.PrefStateName.Substring(x.PrefStateName.IndexOf("-") + 1).ToUpper(),
                                                            Product = x.Product,
                                                            Description = x.Product,
                                                            HSN = (x.HSN),
                                                            Unit = string.IsNullOrWhiteSpace(x.Units) ? "" : x.Units.Substring(x.Units.IndexOf("-") + 1),
                                                            Qty = x.Quantity,
                                                            AssessbleValue = x.TaxableValue,
                                                            TaxRate = EWBExcelTaxRate(x),
                                                            CGSTAmount = x.CGSTAmount,
                                                            SGSTAmount = x.SGSTAmount,
                                                            IGSTAmount = x.IGSTAmount,
                                                            CessAmount = x.CessAmount,
                                                            TransMode = x.TransMode,
                                                            DistanceKM = x.ApproxKM,
                                                            TransName = x.TransName,
                                                            TransId = x.TransId,
                                                            TransDocNo = x.TransDocNo,
                                                            TransDate = x.TransDate,
                                                            VehicleNo = x.VehicleNo
                                                        }).OrderBy(x => PadNumbers(x.DocDate)).OrderBy(x => PadNumbers(x.DocNo)).ToList();
                                            }



                                            // Outward rows come first and inward rows after them,
                                            // and the sheet data keeps that order.
                                            List<EWayBillExcel> lstConsolidated = new List<EWayBillExcel>();

                                            if (lstOutward.Count > 0)
                                            {
                                                lstConsolidated = lstConsolidated.Concat(lstOutward).ToList();
                                            }

                                            if (lstInward.Count > 0)
                                            {
                                                lstConsolidated = lstConsolidated.Concat(lstInward).ToList();
                                            }

                                            string sFilePath = string.Empty;

                                            // If no row has a SupplyType of exactly 'Outward' or
                                            // 'Inward', nothing is written and no message is
                                            // shown.
                                            if (lstConsolidated.Count > 0)
                                            {
                                                string sBasePath = AppDomain.CurrentDomain.BaseDirectory.ToString();
                                                // The template folder sits under the application's
                                                // base directory. The log name for the template
                                                // writer carries the current time of day as HHmmss.
                                                string sExcelFolPath = sBasePath + "GST Template";
                                                string sLogFileName = "eWayBill_" + DateTime.Now.ToString("HHmmss") + ".log";

                                                // A missing template folder or template file each
                                                // show an error and return before any output folder
                                                // is created.
                                                if (Directory.Exists(sExcelFolPath))
                                                {

                                                    // The workbook must be named
                                                    // EWB_Preparation_Tool.xlsm inside the GST Template
                                                    // folder; the filled workbook goes to a separate
                                                    // folder under EWaybill.
                                                    string sEWayBillFilePath = sExcelFolPath + @"\EWB_Preparation_Tool.xlsm";

                                                    if (File.Exists(sEWayBillFilePath))
                                                    {
                                                        //Create EWaybill folder to save excel file
                                                        string sCreateFolPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "EWaybill";
                                                        // EWaybill and then its Excel subfolder are each
                                                        // created only when absent, one level at a time.
                                                        if (!Directory.Exists(sCreateFolPath))
                                                        {
                                                            Directory.CreateDirectory(sCreateFolPath);
                                                        }
                                                        sCreateFolPath = sCreateFolPath + @"\Excel";
                                                        if (!Directory.Exists(sCreateFolPath))
                                                        {
                                                            Directory.CreateDirectory(sCreateFolPath);
                                                        }

                                                        // The combined rows become a DataTable through
                                                        // objBLGen.ToDataTable, the form the template writer
                                                        // takes.
                                                        DataTable dtGrdEWayBill = objBLGen.ToDataTable<EWayBillExcel>(lstConsolidated);
                                                        // The output name uses the time of day to the
                                                        // second; a run at 14:05:09 writes
                                                        // eWayBill_140509.xlsm into EWaybill\Excel.
                                                        sFilePath = sCreateFolPath + @"\" + "eWayBill_" + DateTime.Now.ToString("HHmmss") + ".xlsm";

                                                        // The template path, target path, header, table and
                                                        // log name go to UploadDataToExcelTemplate. Its
                                                        // boolean result alone decides whether success is
                                                        // reported.
                                                        bool isDone = UploadDataToExcelTemplate(sEWayBillFilePath, sFilePath, objHeader, dtGrdEWayBill, sLogFileName);

                                                        // A fixed 200 ms pause on the calling thread comes
                                                        // before the result check and the file existence
                                                        // test.
                                                        Thread.Sleep(200);
                                                        // A false result shows nothing further here.
                                                        if (isDone)
                                                        {
                                                            FMessageBox.Show("Exported successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                                            // The workbook is started only if the file exists on
                                                            // disk, so the success message can appear without
                                                            // the workbook opening.
                                                            if (File.Exists(sFilePath))
                                                            {
                                                              Process.Start(sFilePath);
                                                            }

                                                         }
                                                    }
                                                    else
                                                    {
                                                        FMessageBox.Show("E-Way Bill upload template file (EWB_Preparation_Tool.xlsm) does not exists in GST Template folder.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                        return;
                                                    }
                                                }
                                                else
                                                {
                                                    FMessageBox.Show("GST Template folder does not exists in focus folder.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // sErrMsg carries the message back to the caller, in addition to the message box.
                sErrMsg = ex.Message;
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Tax rate column of the e-way bill Excel rows: SGST, CGST, IGST and cess rates joined
        /// with "+", each written without trailing zeros and with "." as the decimal separator.
        /// </summary>
        private static string EWBExcelTaxRate(EWayBillExcelJSON x)
        {
            // G29 drops trailing zeros. SGST 9.00, CGST 9.00, IGST 0 and Cess 0 give '9+9+0+0',
            // and a rate of 2.50 is written as '2.5'. The order is always SGST, CGST, IGST, then
            // Cess.
            return Convert.ToDecimal(x.SGST).ToString("G29", System.Globalization.CultureInfo.InvariantCulture) + "+" + Convert.ToDecimal(x.CGST).ToString("G29", System.Globalization.CultureInfo.InvariantCulture) + "+" + Convert.ToDecimal(x.IGST).ToString("G29", System.Globalization.CultureInfo.InvariantCulture) + "+" + Convert.ToDecimal(x.Cess).ToString("G29", System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Get voucher data from grid to an List and return list
        /// </summary>
        private List<EWayBillExcelJSON> GetFGridVoucherData(ref string sErrorMsg)
        {
            // On any exception the error is logged with a timestamp, shown, and null is returned.
            // Callers therefore have to handle a null result as well as an empty list.
            try
            {
                List<EWayBillExcelJSON> lstEWayBillGridData = new List<EWayBillExcelJSON>();

                // The wait cursor is restored when the using block disposes it, including when a
                // grid read throws.
                using (new OverrideCursor(Cursors.Wait))
                {                   
                    // Rows are read by index from 0 up to GridRows minus one.
                    for (int i = 0; i < fgBulkEWayBill.GridRows; i++)
                    {
                        string sId = Convert.ToString(fgBulkEWayBill.GetText(i, "iSId"));
                        int iReasonUpdateVeh = 0;
                        int iCancelResason = 0;
                        int iExtendValidityReason = 0;
                        int iRemDist = 0;
                        string sTransporterId = string.Empty;
                        string sTripsheetno = string.Empty;

                        // The first row with a blank iSId ends the scan. Because this is break and
                        // not continue, selected rows below a blank row are not collected.
                        if (string.IsNullOrWhiteSpace(sId.Trim()))
                        {
                            break;
                        }
                      
                            // Only rows whose Select cell reads 'true' in any letter case are
                            // collected.
                            if (Convert.ToString(fgBulkEWayBill.GetText(i, "Select")).ToLower().Equals("true"))
                            {
                            // transdate format for IRP
                            string sTransDate = System.DateTime.Now.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                            // The transport date defaults to today in dd/MM/yyyy and is replaced
                            // by the grid's integer date only when that value is positive. The raw
                            // integer is also stored in iTransDate for GenerateEWBExcel, which
                            // repeats the same choice.
                            if (Convert.ToInt32(fgBulkEWayBill.GetValue(i, "iTransDocDate")) > 0)
                            {
                                sTransDate = Convert.ToDateTime(objDt.IntToDateTime(Convert.ToInt32(fgBulkEWayBill.GetValue(i, "iTransDocDate")))).ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                            }
                            // The vehicle-update, cancel and extend-validity reasons, the
                            // remaining distance, the transporter id and the tripsheet number are
                            // read only when iSendMsgType is 2; otherwise they stay 0 or empty.
                            // These numeric cells go through Convert.ToInt32, so non-numeric text
                            // throws and the whole read returns null.
                            if(objGSTEWayBill.iSendMsgType==2)
                            {
                                iReasonUpdateVeh = Convert.ToInt32(fgBulkEWayBill.GetValue(i, "UpdateVehicleReason"));
                                iCancelResason = Convert.ToInt32(fgBulkEWayBill.GetValue(i, "CancelReason"));
                                iExtendValidityReason = Convert.ToInt32(fgBulkEWayBill.GetValue(i, "ExtendValidityReason"));
                                iRemDist = Convert.ToInt32(fgBulkEWayBill.GetText(i, "RemaingDistance"));
                                sTransporterId = Convert.ToString(fgBulkEWayBill.GetText(i, "transporterId"));
                                sTripsheetno= Convert.ToString(fgBulkEWayBill.GetText(i, "TripsheetNo"));
                            }
                            // Each item carries the invoice number and voucher type that
                            // GenerateEWBExcel uses for matching, together with the transport
                            // details, the e-way bill number and the header id.
                            lstEWayBillGridData.Add(new EWayBillExcelJSON { 
                                InvNo = Convert.ToString(fgBulkEWayBill.GetText(i, "sInvoiceNo")),
                                VType = Convert.ToInt32(fgBulkEWayBill.GetText(i, "iVType")),
                                VehicleNo = Convert.ToString(fgBulkEWayBill.GetText(i, "sVehicleNo")),
                                TransDocNo = Convert.ToString(fgBulkEWayBill.GetText(i, "sTransDocNo")),
                                TransDate = sTransDate,
                                iTransDate = Convert.ToInt32(fgBulkEWayBill.GetValue(i, "iTransDocDate")),
                                EWayBillNo = Convert.ToString(fgBulkEWayBill.GetText(i, "sEWBNo")),
                                iHeaderId = Convert.ToInt32(fgBulkEWayBill.GetText(i, "iHeaderId")),
                                UpdateVehicleReason = iReasonUpdateVeh,
                                CancelReason = iCancelResason,
                                ExtendValidityReason = iExtendValidityReason,
                                RemaingDistance = iRemDist, 
                                TransId=  sTransporterId,
                                TripsheetNo= sTripsheetno   
                            });
                        }
                    }
                }

                // The list is empty when no row is selected or when the first row has a blank
                // iSId.
                return lstEWayBillGridData;
            }
            catch (Exception ex)
            {
                // The log line names the class and method so the entry in Focus8GSTUI.log can be
                // traced to this grid read.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] GetFGridVoucherData : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // Null here is distinct from an empty list: it signals a failed read, not an empty
                // selection.
                return null;
            }
            
        }
        #endregion
    }
}
