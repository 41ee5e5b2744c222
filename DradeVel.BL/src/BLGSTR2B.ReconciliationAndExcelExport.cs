using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace DradeVel.BL
{
    /// <summary>
    /// The members of BLGSTR2B that its pieces call and no piece holds: the ITC summary's default
    /// rows, the reconciliation of book vouchers with the GSTR-2B statement, the search of the
    /// financial year for statement documents not found in the period, and the check log.
    /// </summary>
    public partial class BLGSTR2B
    {
        /// <summary>
        /// The ITC summary's rows, once with ITC available (bITCAvbl true) and once not available,
        /// in the order the screen shows them: sections 1 to 6 (Part A, the first 20 rows) and 7,
        /// Others (Part B). A section's heading row has iId the section number; its child rows have
        /// iId 0 and iParentId the section number, as the summaries select them. The headings are
        /// the texts the summaries compare.
        /// </summary>
        public List<G2BITCData> GetITCSummaryDefaultValues()
        {
            List<G2BITCData> lstRows = new List<G2BITCData>();
            foreach (bool bAvbl in new[] { true, false })
            {
                AddITCSection(lstRows, bAvbl, 1, "I", "B2B", "All other ITC - Supplies from registered persons other than reverse charge",
                    new[] { "B2B - Invoices", "B2B - Credit notes", "B2B - Invoices (Amendment)", "B2B - Credit notes (Amendment)" });
                AddITCSection(lstRows, bAvbl, 2, "II", "ISD", "Inward Supplies from ISD",
                    new[] { "ISD - Invoices", "ISD - Invoices (Amendment)" });
                AddITCSection(lstRows, bAvbl, 3, "III", "B2B", "Inward Supplies liable for reverse charge",
                    new[] { "B2B - Invoices", "B2B - Credit notes", "B2B - Invoices (Amendment)", "B2B - Credit notes (Amendment)" });
                AddITCSection(lstRows, bAvbl, 4, "IV", "IMPG", "Import of Goods",
                    new[] { "IMPG - Import of goods from overseas", "IMPGSEZ - Inward supplies of goods received from SEZ", "IMPG (Amendment)", "IMPGSEZ (Amendment)" });
                AddITCSection(lstRows, bAvbl, 5, "V", "IMPS", "Import of Services", new string[0]);
                AddITCSection(lstRows, bAvbl, 6, "VI", "URD", "Inward Supplies from URD (RCM)", new string[0]);
                // Part B of the statement numbers its one section I.
                AddITCSection(lstRows, bAvbl, 7, "I", "B2B", "Others",
                    new[] { "B2B - Debit notes", "B2B - Debit notes (Reverse charge)", "B2B - Debit notes (Amendment)", "B2B - Debit notes (Reverse charge) (Amendment)", "ISD - Debit notes", "ISD - Debit notes (Amendment)" });
            }
            return lstRows;
        }

        private void AddITCSection(List<G2BITCData> lstRows, bool bAvbl, int iSection, string sSlNo, string sReportType, string sHeading, string[] arrChildren)
        {
            lstRows.Add(new G2BITCData { bITCAvbl = bAvbl, SlNo = sSlNo, iId = iSection, iParentId = 0, bHeader = true, Heading = sHeading, ReportType = sReportType });
            foreach (string sChild in arrChildren)
            {
                // An amendment row is reported under Amendments (invoices) or CDNR(A) (notes).
                string sChildType = sReportType;
                if (sChild.Contains("(Amendment)"))
                {
                    sChildType = sChild.Contains("notes") ? "CDNR(A)" : "Amendments";
                }
                else if (sChild.StartsWith("ISD"))
                {
                    sChildType = "ISD";
                }
                lstRows.Add(new G2BITCData { bITCAvbl = bAvbl, SlNo = "", iId = 0, iParentId = iSection, bHeader = false, Heading = sChild, ReportType = sChildType });
            }
        }

        /// <summary>
        /// Matches one pass's statement rows (lstJson) with its book rows (lstFocus). A statement
        /// document pairs with a book voucher of the same document number and the same supplier
        /// (GSTIN, or only its PAN when the settings reconcile by PAN): it is Matched when date and
        /// amounts agree within the settings' tolerances, else Partial Matched with the differing
        /// cells flagged and the reason given. A statement document without such a voucher pairs,
        /// failing that, with a voucher of the same number from another supplier (Mismatched, the
        /// GSTIN flagged) or of the same supplier, date and taxable value under another number
        /// (Probable Matched, the bill number flagged); one without any is Not Available in the
        /// accounts. Each book voucher pairs once.
        /// bProbable: the pass reports the pairs found without a same-number voucher of the same
        /// supplier (Mismatched, Probable Matched) and not the others, unless bAllResults asks for
        /// all (a pass that runs alone, the ECO pass). bISD: ISD documents carry tax only, so their
        /// taxable and invoice values are not compared.
        /// </summary>
        internal G2BITC GetReconcilationData(bool bProbable, bool bISD, RecoSettings objRecoPref, List<GSTR2Report> lstFocus, List<GSTR2Report> lstJson, bool bAllResults)
        {
            G2BITC objReco = new G2BITC();
            objReco.MatchedData = new List<GSTR2Report>();
            objReco.PartialMatchedData = new List<GSTR2Report>();
            objReco.ProbableMatchedData = new List<GSTR2Report>();
            objReco.MismatchedData = new List<GSTR2Report>();
            objReco.NotAvailableAcctsData = new List<GSTR2Report>();

            if (lstJson == null || lstJson.Count <= 0)
            {
                return objReco;
            }
            if (lstFocus == null)
            {
                lstFocus = new List<GSTR2Report>();
            }
            if (objRecoPref == null)
            {
                objRecoPref = new RecoSettings();
            }

            bool bByPAN = Convert.ToInt32(objRecoPref.ReconcilePAN) == 1;
            bool bNumberPairs = !bProbable || bAllResults;
            bool bOtherPairs = bProbable;
            HashSet<GSTR2Report> lstUsed = new HashSet<GSTR2Report>();
            List<GSTR2Report> lstUnpaired = new List<GSTR2Report>();

            foreach (GSTR2Report objJson in lstJson)
            {
                GSTR2Report objBook = lstFocus.FirstOrDefault(x => !lstUsed.Contains(x) && SameDocNo(x.InvNo, objJson.InvNo) && SameSupplier(x.GSTIN, objJson.GSTIN, bByPAN));
                if (objBook == null)
                {
                    lstUnpaired.Add(objJson);
                    continue;
                }

                lstUsed.Add(objBook);
                SetStatementValues(objBook, objJson);
                objBook.bGSTNColor = !SameSupplier(objBook.GSTIN, objJson.GSTIN, false);
                List<string> lstReasons = new List<string>();
                if (!SameDate(objBook.InvDate, objJson.InvDate))
                {
                    objBook.bBillDateColor = true;
                    lstReasons.Add("changed Date");
                }
                if (CompareAmounts(objBook, objJson, objRecoPref, bISD))
                {
                    lstReasons.Add("changed Tax Values/Invoice Value");
                }
                objBook.MismatchReason = string.Join(", ", lstReasons);

                if (bNumberPairs)
                {
                    if (lstReasons.Count > 0 || objBook.bGSTNColor)
                    {
                        objReco.PartialMatchedData.Add(objBook);
                    }
                    else
                    {
                        objReco.MatchedData.Add(objBook);
                    }
                }
            }

            foreach (GSTR2Report objJson in lstUnpaired)
            {
                GSTR2Report objBook = lstFocus.FirstOrDefault(x => !lstUsed.Contains(x) && SameDocNo(x.InvNo, objJson.InvNo));
                if (objBook != null)
                {
                    lstUsed.Add(objBook);
                    SetStatementValues(objBook, objJson);
                    objBook.bGSTNColor = true;
                    objBook.MismatchReason = "Not Relealted to Company GSTIN";
                    if (bOtherPairs)
                    {
                        objReco.MismatchedData.Add(objBook);
                    }
                    continue;
                }

                decimal dTolerance = Tolerance(objRecoPref.TaxableValue);
                objBook = lstFocus.FirstOrDefault(x => !lstUsed.Contains(x) && SameSupplier(x.GSTIN, objJson.GSTIN, bByPAN) && SameDate(x.InvDate, objJson.InvDate)
                    && (bISD || Math.Abs(x.TaxableValue - objJson.TaxableValue) <= dTolerance));
                if (objBook != null)
                {
                    lstUsed.Add(objBook);
                    SetStatementValues(objBook, objJson);
                    objBook.bBillNoColor = true;
                    if (bOtherPairs)
                    {
                        objReco.ProbableMatchedData.Add(objBook);
                    }
                    continue;
                }

                if (bNumberPairs)
                {
                    objReco.NotAvailableAcctsData.Add(objJson);
                }
            }

            return objReco;
        }

        /// <summary>
        /// The statement's side of a paired book voucher: its number and supplier, and its ITC
        /// availability, which only the statement gives.
        /// </summary>
        private void SetStatementValues(GSTR2Report objBook, GSTR2Report objJson)
        {
            objBook.JsonBillNo = objJson.InvNo;
            objBook.JsonGSTIN = objJson.GSTIN;
            if (string.IsNullOrEmpty(objBook.BillNo))
            {
                objBook.BillNo = objBook.InvNo;
                objBook.BillDate = objBook.InvDate;
            }
            if (string.IsNullOrEmpty(objBook.BusinessType))
            {
                objBook.BusinessType = objJson.BusinessType;
            }
            objBook.iITCAvbl = objJson.iITCAvbl;
            objBook.ITCReason = objJson.ITCReason;
        }

        /// <summary>
        /// Flags each amount of the voucher that differs from the statement's by more than its
        /// tolerance; true when any does. The tax heads are compared when the voucher carries tax
        /// (the invoice-wise book rows carry only the taxable value).
        /// </summary>
        private bool CompareAmounts(GSTR2Report objBook, GSTR2Report objJson, RecoSettings objRecoPref, bool bISD)
        {
            if (!bISD)
            {
                objBook.bTaxableColor = Math.Abs(objBook.TaxableValue - objJson.TaxableValue) > Tolerance(objRecoPref.TaxableValue);
                objBook.bInvValueColor = Math.Abs(objBook.InvValue - objJson.InvValue) > Tolerance(objRecoPref.TaxableValue);
            }
            if ((objBook.CGST + objBook.SGST + objBook.IGST + objBook.Cess) != 0)
            {
                objBook.bCGSTColor = Math.Abs(objBook.CGST - objJson.CGST) > Tolerance(objRecoPref.CGST);
                objBook.bSGSTColor = Math.Abs(objBook.SGST - objJson.SGST) > Tolerance(objRecoPref.SGST);
                objBook.bIGSTColor = Math.Abs(objBook.IGST - objJson.IGST) > Tolerance(objRecoPref.IGST);
                objBook.bCessColor = Math.Abs(objBook.Cess - objJson.Cess) > Tolerance(objRecoPref.Cess);
            }
            return objBook.bTaxableColor || objBook.bInvValueColor || objBook.bCGSTColor || objBook.bSGSTColor || objBook.bIGSTColor || objBook.bCessColor;
        }

        // A setting below zero (-1, not configured) allows no difference.
        private decimal Tolerance(decimal dSetting)
        {
            return dSetting < 0 ? 0 : dSetting;
        }

        private bool SameDocNo(string sBookNo, string sJsonNo)
        {
            if (string.IsNullOrWhiteSpace(sBookNo) || string.IsNullOrWhiteSpace(sJsonNo))
            {
                return false;
            }
            return string.Equals(sBookNo.Trim(), sJsonNo.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The same supplier: the same GSTIN, or by PAN (the GSTIN's 3rd to 12th characters) when
        /// the settings reconcile by PAN.
        /// </summary>
        private bool SameSupplier(string sBookGSTIN, string sJsonGSTIN, bool bByPAN)
        {
            string sBook = (sBookGSTIN ?? string.Empty).Trim().ToUpperInvariant();
            string sJson = (sJsonGSTIN ?? string.Empty).Trim().ToUpperInvariant();
            if (sBook == sJson)
            {
                return true;
            }
            return bByPAN && sBook.Length == 15 && sJson.Length == 15 && sBook.Substring(2, 10) == sJson.Substring(2, 10);
        }

        private bool SameDate(string sBookDate, string sJsonDate)
        {
            string[] arrFormats = { "dd-MM-yyyy", "dd/MM/yyyy", "yyyy-MM-dd", "dd-MMM-yyyy" };
            DateTime dtBook, dtJson;
            if (DateTime.TryParseExact((sBookDate ?? string.Empty).Trim(), arrFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtBook)
                && DateTime.TryParseExact((sJsonDate ?? string.Empty).Trim(), arrFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtJson))
            {
                return dtBook.Date == dtJson.Date;
            }
            return string.Equals((sBookDate ?? string.Empty).Trim(), (sJsonDate ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The statement documents not found among the period's vouchers (lstNotAvailable) are
        /// looked for among the vouchers of the rest of the financial year (sSEDates, the range the
        /// caller built): the year's vouchers are read as the period's are (reco type 1, no
        /// statement), invoice-wise, and those of the documents' numbers or suppliers are
        /// reconciled with them as the period is. The vouchers found are flagged as of another
        /// period (reason Prior) and returned in FocusData; the documents still without a voucher
        /// in NotAvailableAcctsData.
        /// </summary>
        private G2BITC GetNotAvailableDatafromFYCloseOpenEnded(int iCompanyId, int iYearId, bool bNewGST, RecoSettings objRecoPref, GSTPreferences objPref, string sInvs, string sEuroScripInvs, string sAllInvs, string sDate, List<string> lstReturnPeriod, string sSEDates, string sTagQry, GSTR1Filter _Filter, int iEnableCrDrBodyFldsQuery, int iAggregateTurnover, GSTR2ForPeriod _GSTR2ForPeriod, List<GSTR2Report> lstNotAvailable, ref string sError)
        {
            G2BITC objResult = new G2BITC();
            objResult.MatchedData = new List<GSTR2Report>();
            objResult.PartialMatchedData = new List<GSTR2Report>();
            objResult.ProbableMatchedData = new List<GSTR2Report>();
            objResult.MismatchedData = new List<GSTR2Report>();
            objResult.NotAvailableAcctsData = new List<GSTR2Report>();
            objResult.FocusData = new List<GSTR2Report>();

            try
            {
                if (lstNotAvailable == null || lstNotAvailable.Count <= 0 || string.IsNullOrWhiteSpace(sAllInvs))
                {
                    return objResult;
                }

                string sYearLog = string.Empty;
                G2BITC objYear = GetGSTR2BData(iCompanyId, iYearId, 1, -1, objPref, string.Empty, sDate, lstReturnPeriod, sSEDates, sTagQry, _Filter, iEnableCrDrBodyFldsQuery, iAggregateTurnover, _GSTR2ForPeriod, false, null, null, ref sYearLog);
                if (objYear == null || objYear.AvailableAcctsData == null || objYear.AvailableAcctsData.Count <= 0)
                {
                    objResult.NotAvailableAcctsData = lstNotAvailable;
                    return objResult;
                }

                bool bIgnoreSpecialChar = objRecoPref != null && Convert.ToInt32(objRecoPref.IgnoreSpecialChar) == 1;
                List<GSTR2Report> lstYear = objYear.AvailableAcctsData.GroupBy(l => new { l.ReportType, l.DocType, l.DocType2, l.InvNo, l.InvDate, l.GSTIN, l.GSTState, l.CustomerVendor, l.InvValue, l.OriginalInvNo, l.OriginalInvDate, l.StateCode, l.iRevChrg, l.iState })
                    .Select(l => new GSTR2Report
                    {
                        ReturnPeriod = l.First().ReturnPeriod,
                        ReportType = l.Key.ReportType,
                        DocType = l.Key.DocType,
                        DocType2 = l.Key.DocType2,
                        InvNo = (bIgnoreSpecialChar && !string.IsNullOrEmpty(l.Key.InvNo)) ? new string(l.Key.InvNo.Where(char.IsLetterOrDigit).ToArray()) : l.Key.InvNo,
                        InvDate = l.Key.InvDate,
                        GSTIN = l.Key.GSTIN,
                        GSTState = l.Key.GSTState,
                        CustomerVendor = l.Key.CustomerVendor,
                        InvValue = l.Key.InvValue,
                        OriginalInvNo = l.Key.OriginalInvNo,
                        OriginalInvDate = l.Key.OriginalInvDate,
                        StateCode = l.Key.StateCode,
                        iRevChrg = l.Key.iRevChrg,
                        iState = l.Key.iState,
                        TaxableValue = l.Sum(y => y.TaxableValue)
                    }).ToList();

                lstYear = lstYear.Where(x => lstNotAvailable.Any(y => SameDocNo(x.InvNo, y.InvNo) || SameSupplier(x.GSTIN, y.GSTIN, false))).ToList();

                G2BITC objSameNo = GetReconcilationData(false, false, objRecoPref, lstYear, lstNotAvailable, false);
                G2BITC objOthers = GetReconcilationData(true, false, objRecoPref, lstYear, lstNotAvailable, false);

                objResult.MatchedData = objSameNo.MatchedData;
                objResult.PartialMatchedData = objSameNo.PartialMatchedData;
                objResult.NotAvailableAcctsData = objSameNo.NotAvailableAcctsData;
                objResult.ProbableMatchedData = objOthers.ProbableMatchedData;
                objResult.MismatchedData = objOthers.MismatchedData;
                objResult.FocusData = objResult.MatchedData.Concat(objResult.PartialMatchedData).Concat(objResult.ProbableMatchedData).Concat(objResult.MismatchedData).ToList();
                objResult.FocusData.ForEach(x =>
                {
                    x.bDiffMonthColor = true;
                    x.MismatchReason = string.IsNullOrEmpty(x.MismatchReason) ? "Prior" : "Prior, " + x.MismatchReason;
                });
            }
            catch (Exception ex)
            {
                sError = ex.Message;
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR2B : GetNotAvailableDatafromFYCloseOpenEnded : " + ex.Message);
            }
            return objResult;
        }

        /// <summary>
        /// Writes the GSTR-2B check errors to the log file of that name (the GST log folder, as
        /// the other returns' upload logs) and returns its path; an empty log writes nothing and
        /// returns an empty string.
        /// </summary>
        public string ShowErrorLog(string sLogFileName, string sTransactionsLog)
        {
            if (string.IsNullOrEmpty(sTransactionsLog))
            {
                return string.Empty;
            }
            _BLGen.GSTRUploadLog("GSTR2B Report", sTransactionsLog, sLogFileName);
            return AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog" + "\\" + sLogFileName;
        }
        /// <summary>
        /// The name the GSTR-2B report prints for the GSTIN it runs for: with a multi-entity tag
        /// set in the GST preferences, the company name of the tag's master (iMultiTag), else the
        /// preferences' company name, as the GSTR-2A and new-returns screens take it. An empty tag
        /// name gives an empty string.
        /// </summary>
        public string GetGSTINCompanyName(int iCompanyId, int iMultiTag)
        {
            string sCompanyName = string.Empty;
            try
            {
                string sError = string.Empty;
                GSTPreferences objPref = _BLPref.GetPreferencesDetails(iCompanyId, FConvert.GetYearId(iCompanyId), ref sError);
                if (objPref == null)
                {
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR2B : GetGSTINCompanyName : " + sError);
                    return sCompanyName;
                }
                if (objPref.iCDId > 0 && objPref.iTag > -1)
                {
                    bool bGroup = false;
                    sCompanyName = _BLGen.GetMultiEnityTagCompanyName(iCompanyId, objPref.iTag, iMultiTag, ref bGroup, ref sError);
                    return string.IsNullOrEmpty(sCompanyName) ? string.Empty : sCompanyName;
                }
                return objPref.sCompanyName;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR2B : GetGSTINCompanyName : " + ex.Message);
                return sCompanyName;
            }
        }

        /// <summary>
        /// The GSTR-2B reconciliation exported into a copy of the report template (sTemplatePath)
        /// saved as sFilePath: the first sheet gets the heading (company, GSTIN, period and year)
        /// and the ITC summary rows, available then not available (heading, book and statement
        /// IGST/CGST/SGST/cess; for a quarter the three months' rows follow under their month);
        /// each result list goes to the sheet of the screen's tab name (Matched, Partial Matched,
        /// Probable Matched, Mismatched, Not Available in Accounts, Available in Accounts, Others),
        /// made when the template has none, under its column headings after the sheet's used rows.
        /// False with the reason in sMessage when the copy or the workbook fails.
        /// </summary>
        public bool UploadDataToExcelTemplate(string sDateOption, string sTemplatePath, string sFilePath, G2BITC objG2B, string sCompanyName, string sGSTIN, string sYear, string sPeriodName, ref string sMessage)
        {
            try
            {
                if (objG2B == null)
                {
                    sMessage = "No GSTR2B data to export.";
                    return false;
                }
                File.Copy(sTemplatePath, sFilePath, true);
                using (XLWorkbook objWorkbook = new XLWorkbook(sFilePath))
                {
                    IXLWorksheet objSummary = objWorkbook.Worksheets.Count > 0 ? objWorkbook.Worksheet(1) : objWorkbook.Worksheets.Add("ITC Summary");
                    int iRow = NextExcelRow(objSummary);
                    objSummary.Cell(iRow, 1).Value = sCompanyName;
                    objSummary.Cell(iRow + 1, 1).Value = "GSTIN : " + sGSTIN;
                    objSummary.Cell(iRow + 2, 1).Value = sDateOption + " : " + sPeriodName + " " + sYear;
                    iRow += 4;
                    iRow = WriteITCRows(objSummary, iRow, "ITC Available", objG2B.G2BITCAvailable);
                    iRow = WriteITCRows(objSummary, iRow, "ITC Not Available", objG2B.G2BITCNotAvailable);
                    if (sDateOption == "Quarterly")
                    {
                        iRow = WriteITCRows(objSummary, iRow, "Month 1 - ITC Available", objG2B.G2BM1ITCAvailable);
                        iRow = WriteITCRows(objSummary, iRow, "Month 1 - ITC Not Available", objG2B.G2BM1ITCNotAvailable);
                        iRow = WriteITCRows(objSummary, iRow, "Month 2 - ITC Available", objG2B.G2BM2ITCAvailable);
                        iRow = WriteITCRows(objSummary, iRow, "Month 2 - ITC Not Available", objG2B.G2BM2ITCNotAvailable);
                        iRow = WriteITCRows(objSummary, iRow, "Month 3 - ITC Available", objG2B.G2BM3ITCAvailable);
                        WriteITCRows(objSummary, iRow, "Month 3 - ITC Not Available", objG2B.G2BM3ITCNotAvailable);
                    }

                    WriteRecoRows(objWorkbook, "Matched", objG2B.MatchedData);
                    WriteRecoRows(objWorkbook, "Partial Matched", objG2B.PartialMatchedData);
                    WriteRecoRows(objWorkbook, "Probable Matched", objG2B.ProbableMatchedData);
                    WriteRecoRows(objWorkbook, "Mismatched", objG2B.MismatchedData);
                    WriteRecoRows(objWorkbook, "Not Available in Accounts", objG2B.NotAvailableAcctsData);
                    WriteRecoRows(objWorkbook, "Available in Accounts", objG2B.AvailableAcctsData);
                    WriteRecoRows(objWorkbook, "Others", objG2B.OthersData);
                    objWorkbook.Save();
                }
                return true;
            }
            catch (Exception ex)
            {
                sMessage = ex.Message;
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR2B : UploadDataToExcelTemplate : " + ex.Message);
                return false;
            }
        }

        private int NextExcelRow(IXLWorksheet objSheet)
        {
            IXLRow objLast = objSheet.LastRowUsed();
            return objLast == null ? 1 : objLast.RowNumber() + 2;
        }

        private int WriteITCRows(IXLWorksheet objSheet, int iRow, string sTitle, List<G2BITCData> lstRows)
        {
            if (lstRows == null || lstRows.Count <= 0)
            {
                return iRow;
            }
            objSheet.Cell(iRow, 1).Value = sTitle;
            string[] arrHeads = { "Sl No", "Heading", "IGST (Accounts)", "IGST (GSTR2B)", "CGST (Accounts)", "CGST (GSTR2B)", "SGST (Accounts)", "SGST (GSTR2B)", "Cess (Accounts)", "Cess (GSTR2B)" };
            for (int c = 0; c < arrHeads.Length; c++)
            {
                objSheet.Cell(iRow + 1, c + 1).Value = arrHeads[c];
            }
            iRow += 2;
            foreach (G2BITCData objRow in lstRows)
            {
                objSheet.Cell(iRow, 1).Value = objRow.SlNo;
                objSheet.Cell(iRow, 2).Value = objRow.Heading;
                decimal[] arrAmounts = { objRow.AcctsIGST, objRow.JSONIGST, objRow.AcctsCGST, objRow.JSONCGST, objRow.AcctsSGST, objRow.JSONSGST, objRow.AcctsCess, objRow.JSONCess };
                for (int c = 0; c < arrAmounts.Length; c++)
                {
                    objSheet.Cell(iRow, c + 3).Value = arrAmounts[c];
                }
                iRow++;
            }
            return iRow + 1;
        }

        private void WriteRecoRows(XLWorkbook objWorkbook, string sSheetName, List<GSTR2Report> lstRows)
        {
            IXLWorksheet objSheet;
            if (!objWorkbook.TryGetWorksheet(sSheetName, out objSheet))
            {
                objSheet = objWorkbook.Worksheets.Add(sSheetName);
            }
            int iRow = NextExcelRow(objSheet);
            string[] arrHeads = { "GSTIN", "Supplier", "Voucher No", "Voucher Date", "Bill No", "Bill Date", "GSTR2B Bill No", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST", "Cess", "Reverse Charge", "ITC Available", "Reason" };
            for (int c = 0; c < arrHeads.Length; c++)
            {
                objSheet.Cell(iRow, c + 1).Value = arrHeads[c];
            }
            if (lstRows == null)
            {
                return;
            }
            foreach (GSTR2Report objRow in lstRows)
            {
                iRow++;
                object[] arrValues = { objRow.GSTIN, objRow.CustomerVendor, objRow.InvNo, objRow.InvDate, objRow.BillNo, objRow.BillDate, objRow.JsonBillNo, objRow.InvValue, objRow.TaxableValue,
                    objRow.IGST, objRow.CGST, objRow.SGST, objRow.Cess, objRow.iRevChrg == 1 ? "Y" : "N", objRow.iITCAvbl == 1 ? "Y" : "N", objRow.MismatchReason ?? objRow.ITCReason };
                for (int c = 0; c < arrValues.Length; c++)
                {
                    objSheet.Cell(iRow, c + 1).Value = arrValues[c];
                }
            }
        }
    }
}
