using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DradeVel.BL
{
    /// <summary>
    /// The GSTR-2B statement read from the GST portal's Excel download (015's GSTR-2B screen and
    /// 032's GSTR-2B actions), into the rows the reconciliation reads as it reads the JSON download.
    /// </summary>
    public partial class BLGSTR2B
    {
        /// <summary>
        /// Reads the portal's GSTR-2B workbook: the GSTIN and the period (MMyyyy, the last month a
        /// quarter's tax period names, as GetRetPeriod gives it) from the "Read me" sheet's Financial
        /// Year, Tax Period and GSTIN; the ITC summary rows of the "ITC Available" and "ITC not
        /// available" sheets in sheet order (the order GetExcelITCSummary takes them by position);
        /// and the documents of the section sheets B2B, B2BA, B2B-CDNR, B2B-CDNRA, ISD, ISDA, IMPG
        /// and IMPGSEZ (the sections the JSON path reads) as GSTR2Report rows filled as the JSON
        /// path fills them. Columns are found by their headings. A missing read-me, ITC or B2B sheet,
        /// a missing GSTIN or period, or a sheet without the headings it is read by sets
        /// isExcelTemplateNotmatch; a workbook that cannot be read gives the reason in ErrMsg.
        /// </summary>
        public GSTR2BExcelData GetExcelData(string sDateOption, string sFilePath, ref bool isExcelTemplateNotmatch)
        {
            GSTR2BExcelData objExcelData = new GSTR2BExcelData();
            objExcelData.ITCData = new List<G2BITCData>();
            objExcelData.Data = new List<GSTR2Report>();
            try
            {
                using (XLWorkbook wb = new XLWorkbook(sFilePath))
                {
                    IXLWorksheet wsReadMe = GetExcelSheet(wb, "Read me");
                    IXLWorksheet wsITCAvbl = GetExcelSheet(wb, "ITC Available");
                    IXLWorksheet wsITCNotAvbl = GetExcelSheet(wb, "ITC not available");
                    if (wsReadMe == null || wsITCAvbl == null || wsITCNotAvbl == null || GetExcelSheet(wb, "B2B") == null)
                    {
                        isExcelTemplateNotmatch = true;
                        return objExcelData;
                    }

                    objExcelData.GSTIN = GetExcelLabelValue(wsReadMe, "GSTIN");
                    objExcelData.ReturnPeriod = GetExcelRetPeriod(GetExcelLabelValue(wsReadMe, "Financial Year"), GetExcelLabelValue(wsReadMe, "Tax Period"));
                    if (string.IsNullOrWhiteSpace(objExcelData.GSTIN) || string.IsNullOrWhiteSpace(objExcelData.ReturnPeriod)
                        || !ReadExcelITCSummary(wsITCAvbl, true, objExcelData.ITCData) || !ReadExcelITCSummary(wsITCNotAvbl, false, objExcelData.ITCData))
                    {
                        isExcelTemplateNotmatch = true;
                        return objExcelData;
                    }

                    foreach (string sSection in new[] { "B2B", "B2BA", "B2B-CDNR", "B2B-CDNRA", "ISD", "ISDA", "IMPG", "IMPGSEZ" })
                    {
                        IXLWorksheet ws = GetExcelSheet(wb, sSection);
                        if (ws != null && !ReadExcelSection(ws, sSection, objExcelData.ReturnPeriod, objExcelData.Data))
                        {
                            isExcelTemplateNotmatch = true;
                            return objExcelData;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                objExcelData.ErrMsg = e.Message;
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR2B : GetExcelData : " + e.Message);
            }
            return objExcelData;
        }

        // A heading or sheet name as letters and digits only, lower case ("Integrated Tax (₹)" → "integratedtax").
        private static string ExcelKey(string sText)
        {
            return new string((sText ?? string.Empty).Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();
        }

        private IXLWorksheet GetExcelSheet(XLWorkbook wb, string sName)
        {
            return wb.Worksheets.FirstOrDefault(x => ExcelKey(x.Name) == ExcelKey(sName));
        }

        // The first non-empty cell right of the cell holding the label.
        private string GetExcelLabelValue(IXLWorksheet ws, string sLabel)
        {
            IXLCell cellLabel = ws.CellsUsed().FirstOrDefault(x => ExcelKey(x.GetString()) == ExcelKey(sLabel));
            if (cellLabel == null)
            {
                return string.Empty;
            }
            IXLCell cellValue = ws.Row(cellLabel.Address.RowNumber).CellsUsed().FirstOrDefault(x => x.Address.ColumnNumber > cellLabel.Address.ColumnNumber && x.GetString().Trim() != "");
            return cellValue == null ? string.Empty : cellValue.GetString().Trim();
        }

        /// <summary>
        /// The period (MMyyyy) of a financial year ("2023-24") and a tax period naming a month
        /// ("April") or a quarter's months ("April - June", the last one taken): April to December
        /// in the year's first calendar year, January to March in the next. Empty when either is
        /// not understood.
        /// </summary>
        private string GetExcelRetPeriod(string sFinancialYear, string sTaxPeriod)
        {
            System.Text.RegularExpressions.Match mYear = System.Text.RegularExpressions.Regex.Match(sFinancialYear ?? string.Empty, @"\d{4}");
            if (!mYear.Success)
            {
                return string.Empty;
            }
            int iFromYear = Convert.ToInt32(mYear.Value);
            int iMonth = 0;
            string[] arrMonths = CultureInfo.InvariantCulture.DateTimeFormat.MonthNames;
            foreach (string sWord in (sTaxPeriod ?? string.Empty).Split(' ', '-', '/', ',', '(', ')'))
            {
                string sKey = sWord.Trim().ToLowerInvariant();
                for (int m = 0; m < 12 && sKey.Length >= 3; m++)
                {
                    if (arrMonths[m].ToLowerInvariant().StartsWith(sKey))
                    {
                        iMonth = m + 1;
                    }
                }
            }
            if (iMonth == 0)
            {
                return string.Empty;
            }
            return iMonth.ToString("00") + (iMonth >= 4 ? iFromYear : iFromYear + 1).ToString();
        }

        /// <summary>
        /// An ITC summary sheet's rows that carry amounts (the part titles carry none), in sheet
        /// order, as G2BITCData rows with the statement's amounts in JSON*. False when the sheet has
        /// no heading row with Heading and the four tax columns.
        /// </summary>
        private bool ReadExcelITCSummary(IXLWorksheet ws, bool bITCAvbl, List<G2BITCData> lstITCData)
        {
            IXLRow rowHead = ws.RowsUsed().FirstOrDefault(r => r.CellsUsed().Any(c => ExcelKey(c.GetString()) == "heading"));
            if (rowHead == null)
            {
                return false;
            }
            Func<string, int> fnColumn = sKey =>
            {
                IXLCell cell = rowHead.CellsUsed().FirstOrDefault(c => ExcelKey(c.GetString()).Contains(sKey));
                return cell == null ? 0 : cell.Address.ColumnNumber;
            };
            int iSlNo = fnColumn("sno"), iHeading = fnColumn("heading"), iIGST = fnColumn("integratedtax"), iCGST = fnColumn("centraltax"), iSGST = fnColumn("stateuttax"), iCess = fnColumn("cess");
            if (iIGST == 0 || iCGST == 0 || iSGST == 0 || iCess == 0)
            {
                return false;
            }
            foreach (IXLRow row in ws.RowsUsed().Where(r => r.RowNumber() > rowHead.RowNumber()))
            {
                string sHeading = row.Cell(iHeading).GetString().Trim();
                if (sHeading == "" || !new[] { iIGST, iCGST, iSGST, iCess }.Any(c => IsExcelNumber(row.Cell(c))))
                {
                    continue;
                }
                lstITCData.Add(new G2BITCData
                {
                    bITCAvbl = bITCAvbl,
                    SlNo = iSlNo == 0 ? "" : row.Cell(iSlNo).GetString().Trim(),
                    Heading = sHeading,
                    JSONIGST = GetExcelAmount(row.Cell(iIGST)),
                    JSONCGST = GetExcelAmount(row.Cell(iCGST)),
                    JSONSGST = GetExcelAmount(row.Cell(iSGST)),
                    JSONCess = GetExcelAmount(row.Cell(iCess))
                });
            }
            return true;
        }

        /// <summary>
        /// A section sheet's documents as GSTR2Report rows, one per row that names a document and
        /// holds an amount. Its heading rows are found by the supplier's (or ISD's, or for IMPG the
        /// port code's) heading; an amendment sheet repeats the document's headings, the first
        /// being the original document's and the last the revised one's. False when a heading the
        /// section is read by is missing.
        /// </summary>
        private bool ReadExcelSection(IXLWorksheet ws, string sSection, string sRetPeriod, List<GSTR2Report> lstData)
        {
            bool bISD = sSection.StartsWith("ISD");
            bool bIMPG = sSection.StartsWith("IMPG");
            bool bNotes = sSection.Contains("CDNR");
            bool bAmended = sSection.EndsWith("A");
            string sKeyHeading = bISD ? "gstinofisd" : sSection == "IMPG" ? "portcode" : "gstinofsupplier";

            IXLCell cellKey = ws.CellsUsed().Where(c => c.Address.RowNumber <= 20).FirstOrDefault(c => ExcelKey(c.GetString()).Contains(sKeyHeading));
            if (cellKey == null)
            {
                return false;
            }
            // The heading rows: the key's row, one above it (parent headings) and up to two below it
            // (sub-headings), ending before the first row holding a number (the first document).
            int iKeyRow = cellKey.Address.RowNumber;
            int iFirstRow = Math.Max(1, iKeyRow - 1);
            int iLastRow = iKeyRow + 2;
            IXLRow rowFirstNumber = ws.RowsUsed().FirstOrDefault(r => r.RowNumber() > iKeyRow && r.CellsUsed().Any(c => IsExcelNumber(c)));
            if (rowFirstNumber != null && rowFirstNumber.RowNumber() <= iLastRow)
            {
                iLastRow = rowFirstNumber.RowNumber() - 1;
            }
            List<IXLCell> lstHeadCells = ws.CellsUsed().Where(c => c.Address.RowNumber >= iFirstRow && c.Address.RowNumber <= iLastRow).ToList();
            // The columns whose heading holds (or, bExact, is) the key, left to right.
            Func<string, bool, List<int>> fnColumns = (sKey, bExact) => lstHeadCells.Where(c => bExact ? ExcelKey(c.GetString()) == sKey : ExcelKey(c.GetString()).Contains(sKey))
                .Select(c => c.Address.ColumnNumber).Distinct().OrderBy(c => c).ToList();

            string sDocNo = bISD ? "documentnumber" : bNotes ? "notenumber" : bIMPG ? "number" : "invoicenumber";
            string sDocDate = bISD ? "documentdate" : bNotes ? "notedate" : bIMPG ? "date" : "invoicedate";
            string sDocType = bISD ? "documenttype" : bNotes ? "notetype" : "invoicetype";
            List<int> lstDocNo = fnColumns(sDocNo, bIMPG);
            List<int> lstDocDate = fnColumns(sDocDate, bIMPG);
            if (bIMPG)
            {
                // the bill of entry's number and date, under its own heading or named in full
                lstDocNo = lstDocNo.Union(fnColumns("billofentrynumber", false)).OrderBy(c => c).ToList();
                lstDocDate = lstDocDate.Union(fnColumns("billofentrydate", false)).OrderBy(c => c).ToList();
            }
            List<int> lstDocType = fnColumns(sDocType, false);
            if (bISD)
            {
                // the original invoice an ISD credit note refers to is a column of its own
                lstDocNo = lstDocNo.Except(fnColumns("originalinvoicenumber", false)).ToList();
                lstDocDate = lstDocDate.Except(fnColumns("originalinvoicedate", false)).ToList();
            }

            int iGSTIN = fnColumns(bISD ? "gstinofisd" : "gstinofsupplier", false).FirstOrDefault();
            int iName = fnColumns("tradelegalname", false).FirstOrDefault();
            int iValue = fnColumns(bNotes ? "notevalue" : "invoicevalue", false).FirstOrDefault();
            int iTaxable = fnColumns("taxablevalue", false).FirstOrDefault();
            int iIGST = fnColumns("integratedtax", false).FirstOrDefault();
            int iCGST = fnColumns("centraltax", false).FirstOrDefault();
            int iSGST = fnColumns("stateuttax", false).FirstOrDefault();
            int iCess = fnColumns("cess", false).FirstOrDefault();
            int iRate = fnColumns("rate", true).FirstOrDefault();
            int iRevChrg = fnColumns("reversecharge", false).FirstOrDefault();
            int iITCAvbl = fnColumns(bISD ? "eligibilityofitc" : "itcavailability", false).FirstOrDefault();
            int iReason = fnColumns("reason", false).FirstOrDefault();
            int iOrgInvNo = fnColumns("originalinvoicenumber", false).FirstOrDefault();
            int iOrgInvDate = fnColumns("originalinvoicedate", false).FirstOrDefault();
            int iRefDate = fnColumns("referencedate", false).FirstOrDefault();
            int iPortCode = fnColumns("portcode", false).FirstOrDefault();
            int iAmended = fnColumns("amended", false).FirstOrDefault();

            List<int> lstRequired = new List<int> { lstDocNo.LastOrDefault(), lstDocDate.LastOrDefault(), iIGST, iCess };
            if (bIMPG)
            {
                lstRequired.AddRange(new[] { iTaxable, iPortCode });
            }
            else
            {
                lstRequired.AddRange(new[] { iGSTIN, iName, iCGST, iSGST, iITCAvbl, lstDocType.LastOrDefault() });
            }
            if (sSection == "IMPGSEZ")
            {
                lstRequired.AddRange(new[] { iGSTIN, iName });
            }
            if (!bIMPG && !bISD)
            {
                lstRequired.AddRange(new[] { iValue, iTaxable, iRevChrg });
            }
            if (lstRequired.Contains(0) || (bAmended && (lstDocNo.Count < 2 || lstDocDate.Count < 2)) || (bNotes && bAmended && lstDocType.Count < 2) || (bISD && bAmended && lstDocType.Count < 2))
            {
                return false;
            }

            int iDocNo = lstDocNo.Last(), iDocDate = lstDocDate.Last();
            List<int> lstAmounts = new[] { iTaxable, iIGST, iCGST, iSGST, iCess }.Where(c => c > 0).ToList();
            foreach (IXLRow row in ws.RowsUsed().Where(r => r.RowNumber() > iLastRow))
            {
                Func<int, string> fnText = c => c == 0 ? null : row.Cell(c).GetString().Trim();
                string sDocNoValue = fnText(iDocNo);
                if (string.IsNullOrEmpty(sDocNoValue) || !lstAmounts.Any(c => IsExcelNumber(row.Cell(c))))
                {
                    continue;
                }
                Func<int, decimal> fnAmount = c => c == 0 ? 0 : GetExcelAmount(row.Cell(c));
                GSTR2Report objRow = new GSTR2Report
                {
                    ReturnPeriod = sRetPeriod,
                    InvNo = sDocNoValue,
                    InvDate = GetExcelDate(row.Cell(iDocDate)),
                    TaxableValue = fnAmount(iTaxable),
                    IGST = fnAmount(iIGST),
                    Cess = fnAmount(iCess)
                };
                if (bIMPG)
                {
                    // imports carry no supplier GSTIN outside SEZ and are always treated as ITC available
                    objRow.IMPRefDt = iRefDate == 0 ? null : GetExcelDate(row.Cell(iRefDate));
                    objRow.PortCode = fnText(iPortCode);
                    objRow.IMPIsamd = IsExcelYes(fnText(iAmended)) ? 1 : 0;
                    objRow.BusinessType = sSection == "IMPG" ? "IMP" : "SEZ";
                    objRow.iITCAvbl = 1;
                    if (sSection == "IMPGSEZ")
                    {
                        objRow.GSTIN = fnText(iGSTIN);
                        objRow.CustomerVendor = fnText(iName);
                    }
                    lstData.Add(objRow);
                    continue;
                }

                objRow.GSTIN = fnText(iGSTIN);
                objRow.CustomerVendor = fnText(iName);
                objRow.DocType = fnText(lstDocType.Last());
                objRow.CGST = fnAmount(iCGST);
                objRow.SGST = fnAmount(iSGST);
                objRow.iITCAvbl = IsExcelYes(fnText(iITCAvbl)) ? 1 : 0;
                objRow.BusinessType = sSection == "B2B-CDNR" ? "CDNR" : sSection == "B2B-CDNRA" ? "CDNRA" : sSection;
                if (bISD)
                {
                    objRow.OriginalInvNo = fnText(iOrgInvNo);
                    objRow.OriginalInvDate = iOrgInvDate == 0 ? null : GetExcelDate(row.Cell(iOrgInvDate));
                    if (bAmended)
                    {
                        objRow.ISDOriginalDocType = fnText(lstDocType.First());
                        objRow.ISDOriginalInvNo = fnText(lstDocNo.First());
                        objRow.ISDOriginalInvDate = GetExcelDate(row.Cell(lstDocDate.First()));
                    }
                    lstData.Add(objRow);
                    continue;
                }

                objRow.InvValue = fnAmount(iValue);
                objRow.Rate = fnAmount(iRate);
                objRow.iRevChrg = IsExcelYes(fnText(iRevChrg)) ? 1 : 0;
                string sReason = iReason == 0 ? "" : fnText(iReason);
                // the download's reason codes as the JSON path names them
                if (sReason == "P")
                {
                    sReason = "POS and supplier state are same but recipient state is different";
                }
                else if (sReason == "C")
                {
                    sReason = "Return filed post annual cut-off";
                }
                objRow.ITCReason = objRow.iITCAvbl == 0 ? sReason : "";
                if (bAmended)
                {
                    objRow.OriginalInvNo = fnText(lstDocNo.First());
                    objRow.OriginalInvDate = GetExcelDate(row.Cell(lstDocDate.First()));
                    if (bNotes)
                    {
                        objRow.OriginalDocType = fnText(lstDocType.First());
                    }
                }
                lstData.Add(objRow);
            }
            return true;
        }

        private bool IsExcelYes(string sText)
        {
            return !string.IsNullOrEmpty(sText) && sText.Trim().StartsWith("Y", StringComparison.OrdinalIgnoreCase);
        }

        private bool IsExcelNumber(IXLCell cell)
        {
            decimal dValue;
            return cell.DataType == XLDataType.Number || decimal.TryParse(cell.GetString().Replace(",", "").Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out dValue);
        }

        private decimal GetExcelAmount(IXLCell cell)
        {
            if (cell.DataType == XLDataType.Number)
            {
                return Convert.ToDecimal(cell.GetDouble());
            }
            decimal dValue;
            decimal.TryParse(cell.GetString().Replace(",", "").Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out dValue);
            return dValue;
        }

        // A date as the JSON download writes it (dd-MM-yyyy); a text the known forms do not read stays as it is.
        private string GetExcelDate(IXLCell cell)
        {
            DateTime dtValue;
            if (cell.DataType == XLDataType.DateTime)
            {
                return cell.GetDateTime().ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
            }
            string sText = cell.GetString().Trim();
            if (DateTime.TryParseExact(sText, new[] { "dd/MM/yyyy", "dd-MM-yyyy", "dd-MMM-yyyy", "dd-MMM-yy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtValue))
            {
                return dtValue.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
            }
            return sText;
        }
    }
}
