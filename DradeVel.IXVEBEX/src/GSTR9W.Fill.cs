/*
 * Reads a period's vouchers section by section into one GSTR9Sources bundle, then turns that
 * bundle into the annual-return tables, either once for the whole period or twelve times, one per
 * month. The string-date overloads convert their dates through DateFromText and hand off to the
 * integer-date overloads. Those call LoadGSTR9Sources and then GSTR9Tables or GSTR9MonthlyTables.
 * LoadGSTR9Sources adds the GSTR-3B ITC lines and the saved figures only when it is asked for the
 * year's figures. The monthly path loads once and splits the loaded rows by their RMonth text; it
 * does not query again for each month. Failures are logged and reported through the Error
 * reference and are not thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The annual return (GSTR-9) filled from the period's vouchers: the web page's refresh and
    /// monthly comparison (032's GSTController.GSTR9) and 015's GSTR-9 screen (its refresh and
    /// monthly comparison call the forms with the period as dates and pass the screen's own HSN
    /// summary). The vouchers are read as GSTR9AW.FillGSTR9AData reads them, per section the
    /// preferences map for GSTR-9.
    /// </summary>
    public partial class GSTR9W
    {
        public LstGSTR9 FillGSTR9Data(int iCompanyId, string fcboYear, GSTPreferences objPref, int foptMultyEntiyTag, string FromDate, string Todate, bool bInwardHSNFY, ref string Error, int iStartYearInt, int iEndYearInt)
        {
            // Both date texts go through DateFromText, and null is passed for the HSN-list
            // function, so only callers of the integer overload can supply one.
            return FillGSTR9Data(iCompanyId, objPref, foptMultyEntiyTag, DateFromText(FromDate), DateFromText(Todate), bInwardHSNFY, iStartYearInt, iEndYearInt, null, ref Error);
        }

        public LstGSTR9 FillGSTR9Data(int iCompanyId, GSTPreferences objPref, int foptMultyEntiyTag, int iFromDate, int iToDate, bool bInwardHSNFY, int iStartYearInt, int iEndYearInt, Func<List<GSTR9HSN>, List<GSTR9HSN>> fnHSNList, ref string Error)
        {
            try
            {
                // Passing true for bYearFigures also loads the GSTR-3B ITC lines and the saved
                // GSTR-9 figures, which the monthly path leaves out.
                GSTR9Sources objSrc = LoadGSTR9Sources(iCompanyId, objPref, foptMultyEntiyTag, iFromDate, iToDate, bInwardHSNFY, iStartYearInt, iEndYearInt, true, ref Error);
                // A null bundle means either no sections or no vouchers, and it is still answered
                // with the empty grids from DataLoadintoGridsBeforeButtonclick. The caller
                // therefore always receives a LstGSTR9, and only Error says why it is empty.
                return objSrc == null ? DataLoadintoGridsBeforeButtonclick() : GSTR9Tables(objSrc, fnHSNList);
            }
            catch (Exception ex)
            {
                // An exception is logged with its message only and copied to Error, and the same
                // empty grids are returned, so a failure and an empty period differ only in the
                // Error text.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9W] FillGSTR9Data :" + ex.Message);
                Error = ex.Message;
                return DataLoadintoGridsBeforeButtonclick();
            }
        }

        /// <summary>
        /// The monthly comparison workbook (ExportToExcelMonthly): its path, or the reason none was made.
        /// </summary>
        public string FillGSTR9MonthlyData(int iCompanyId, string fcboYear, GSTPreferences objPref, string sPrefGSTIN, string sMultiCompanyName, int foptMultyEntiyTag, string FromDate, string Todate, LstGSTR9 lstTotalGSTR9, bool bInwardHSNFY, int iStartYearInt, int iEndYearInt)
        {
            // sError collects the load's reason; when the monthly tables come back null it becomes
            // this method's return value instead of a workbook path.
            string sError = string.Empty;
            GSTR9DataListM lstData = FillGSTR9MonthlyData(iCompanyId, objPref, foptMultyEntiyTag, DateFromText(FromDate), DateFromText(Todate), bInwardHSNFY, iStartYearInt, iEndYearInt, null, ref sError);
            if (lstData == null)
            {
                return sError;
            }
            // lstTotalGSTR9, the year's tables supplied by the caller, goes to the workbook
            // together with the twelve monthly sets.
            return ExportToExcelMonthly(fcboYear, sPrefGSTIN, sMultiCompanyName, lstData, lstTotalGSTR9);
        }

        /// <summary>
        /// The tables month by month (April to March, each keyed by its month name as the monthly
        /// workbooks read them), from the vouchers of the month; the entered figures and the
        /// GSTR-3B lines are the year's and stay out of the months. Null when nothing was read
        /// (the reason in Error).
        /// </summary>
        public GSTR9DataListM FillGSTR9MonthlyData(int iCompanyId, GSTPreferences objPref, int foptMultyEntiyTag, int iFromDate, int iToDate, bool bInwardHSNFY, int iStartYearInt, int iEndYearInt, Func<List<GSTR9HSN>, List<GSTR9HSN>> fnHSNList, ref string Error)
        {
            try
            {
                // Passing false for bYearFigures means the ITC lines and entered figures are not
                // loaded, which suits the monthly tables that never show them.
                GSTR9Sources objSrc = LoadGSTR9Sources(iCompanyId, objPref, foptMultyEntiyTag, iFromDate, iToDate, bInwardHSNFY, iStartYearInt, iEndYearInt, false, ref Error);
                // Unlike the yearly overload, a failed or empty load gives null here, not empty
                // grids, and the string overload above turns that null into its error text.
                return objSrc == null ? null : GSTR9MonthlyTables(objSrc, fnHSNList);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9W] FillGSTR9MonthlyData :" + ex.Message);
                Error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Splits the loaded sources into twelve month slices and runs each slice through
        /// GSTR9Tables. Each table's grid for the month is appended to that table's list, so every
        /// list ends up holding one labelled entry per month.
        /// </summary>
        public GSTR9DataListM GSTR9MonthlyTables(GSTR9Sources objSrc, Func<List<GSTR9HSN>, List<GSTR9HSN>> fnHSNList)
        {
            // Every list is created before the loop, so each one ends with exactly twelve entries
            // in April-to-March order, including months that had no vouchers.
            GSTR9DataListM lstData = new GSTR9DataListM
            {
                lst4 = new List<GSTR9DGV>(), lst5 = new List<GSTR9DGV>(), lst6 = new List<GSTR9DGV>(), lst7 = new List<GSTR9DGV>(), lst8 = new List<GSTR9DGV>(),
                lst9 = new List<GSTR9DGV>(), lst10 = new List<GSTR9DGV>(), lst14 = new List<GSTR9DGV>(), lst15 = new List<GSTR9DGV>(), lst16 = new List<GSTR9DGV>(),
                lst19 = new List<GSTR9DGV>(), lstHSNInward = new List<GSTR9DGV>(), lstHSNOutward = new List<GSTR9DGV>()
            };
            // iMonth runs from 4 to 15 so that the year starts at April; the values 13, 14 and 15
            // stand for January to March.
            for (int iMonth = 4; iMonth < 16; iMonth++)
            {
                // Maps the running index back to a calendar month: 4 gives 4, 12 gives 12, 13
                // gives ((13-1)%12)+1 = 1, and 15 gives 3.
                int iCalendarMonth = ((iMonth - 1) % 12) + 1;
                // RMonth is text, so a row whose month is blank or not a whole number fails
                // TryParse and lands in no month, even though it was loaded for the period.
                Func<string, bool> InMonth = s => { int i; return int.TryParse(s, out i) && i == iCalendarMonth; };
                // Only the five voucher-based lists are copied into the month's slice; the ITC and
                // saved-figure lists are not carried over.
                GSTR9Sources objMonth = new GSTR9Sources
                {
                    lstSalesPurchase = objSrc.lstSalesPurchase.Where(x => InMonth(x.RMonth)).ToList(),
                    lstReturns = objSrc.lstReturns.Where(x => InMonth(x.RMonth)).ToList(),
                    lstRctPmts = objSrc.lstRctPmts.Where(x => InMonth(x.RMonth)).ToList(),
                    lstHSN = objSrc.lstHSN.Where(x => InMonth(x.RMonth)).ToList(),
                    lstSelfInvoices = objSrc.lstSelfInvoices.Where(x => InMonth(x.RMonth)).ToList()
                };
                // Each month goes through the same GSTR9Tables and the same fnHSNList as the whole
                // period.
                LstGSTR9 objG9 = GSTR9Tables(objMonth, fnHSNList);
                // GetMonthFromApr receives the running index from 4 to 15, not the calendar month,
                // so the label depends on that index.
                string sMonth = objBLGen.GetMonthFromApr(iMonth);
                // Wraps one grid with this month's label; all thirteen entries added for the month
                // share that label.
                Func<List<DGVGSTR9>, GSTR9DGV> Month = l => new GSTR9DGV { sMonth = sMonth, lstG9 = l };
                lstData.lst4.Add(Month(objG9.gvPTII4));
                lstData.lst5.Add(Month(objG9.gvPTII5));
                lstData.lst6.Add(Month(objG9.gvPTIII6));
                lstData.lst7.Add(Month(objG9.gvPTIII7));
                lstData.lst8.Add(Month(objG9.gvPTIII8));
                lstData.lst9.Add(Month(objG9.gvPTIV9));
                lstData.lst10.Add(Month(objG9.gvPTV10));
                lstData.lst14.Add(Month(objG9.gvPTV14));
                lstData.lst15.Add(Month(objG9.gvPTVI15));
                lstData.lst16.Add(Month(objG9.gvPTVI16));
                lstData.lst19.Add(Month(objG9.gvPTVI19));
                // The outward HSN list takes the gvPTVI17 grid and the inward list takes gvPTVI18.
                lstData.lstHSNOutward.Add(Month(objG9.gvPTVI17));
                lstData.lstHSNInward.Add(Month(objG9.gvPTVI18));
            }
            return lstData;
        }

        /// <summary>
        /// The period's vouchers, self invoices and, with bYearFigures (the months leave them out),
        /// GSTR-3B ITC lines and entered figures; null when none was found ("No data found." in
        /// Error) or the sections could not be read.
        /// </summary>
        public GSTR9Sources LoadGSTR9Sources(int iCompanyId, GSTPreferences objPref, int foptMultyEntiyTag, int iFromDate, int iToDate, bool bInwardHSNFY, int iStartYearInt, int iEndYearInt, bool bYearFigures, ref string Error)
        {
            // The loops below call AddRange on the bundle's lists without creating them, so they
            // rely on GSTR9Sources creating its lists.
            GSTR9Sources objSrc = new GSTR9Sources();
            // sError is a member, not the Error parameter. Every section query below reports into
            // it, and only this failure and the final "No data found." are copied to Error.
            List<VoucherMapping> lVALL = objBLPref.GetSectionsDataforGSTR9(iCompanyId, ref sError);
            if (lVALL == null)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9W] LoadGSTR9Sources :" + sError);
                Error = sError;
                return null;
            }
            // Both filters are "from and to" fragments for a BETWEEN clause. For example,
            // iFromDate 100 and iToDate 200 give "100 and 200".
            string sFilter = iFromDate.ToString() + " and " + iToDate.ToString();
            // The financial-year filter is built from the start and end year integers and is used
            // only for the inward HSN query.
            string sFYFilter = iStartYearInt.ToString() + " and " + iEndYearInt.ToString();
            // iyes is 1 only when sub-ledgers are enabled on GST. It is passed to the
            // sales-purchase, return and receipt-payment queries and to the GSTR-3B query.
            int iyes = objBLGen.IsSubLedgerEnabledOnGST(iCompanyId) ? 1 : 0;
            foreach (VoucherMapping _Vm in lVALL.Where(x => x.iVType <= 2))
            {
                // Once any sales or purchase section's voucher type fails the master-50 check,
                // iyes drops to 0. It stays 0 for every later section, including the returns and
                // receipts read afterwards, so the order of the sections affects what those
                // queries receive.
                if (iyes == 1 && !objBLGen.IsMasterEnabledOnVoucher(iCompanyId, _Vm.iVoucherType, 50))
                {
                    iyes = 0;
                }
                // Rows turns a null table into an empty list, so a failed section query adds
                // nothing and does not throw; its reason stays only in sError.
                objSrc.lstSalesPurchase.AddRange(Rows<GSTR9SalesPurchase>(objBLG9.GetSalesPurchases(iCompanyId, iyes, 0, sFilter, objPref.iTag, foptMultyEntiyTag, _Vm, 0, 0, ref sError)));
            }
            // && binds tighter than ||, so this selects types above 2 up to 6, plus type 9.
            foreach (VoucherMapping _Vm in lVALL.Where(x => x.iVType > 2 && x.iVType <= 6 || x.iVType == 9))
            {
                objSrc.lstReturns.AddRange(Rows<GSTR9Returns>(objBLG9.GetReturns(iCompanyId, iyes, 0, sFilter, objPref.iTag, foptMultyEntiyTag, _Vm, 0, 0, 0, ref sError)));
            }
            foreach (VoucherMapping _Vm in lVALL.Where(x => x.iVType == 7 || x.iVType == 8))
            {
                objSrc.lstRctPmts.AddRange(Rows<GSTR9RctPmts>(objBLG9.GetRctPmts(iCompanyId, iyes, 0, sFilter, objPref.iTag, foptMultyEntiyTag, _Vm, ref sError)));
                // The name test is exact and case-sensitive, so only a section named exactly
                // "Advance Tax" triggers the second read.
                if (_Vm.sSectionName == "Advance Tax")
                {
                    // The advances adjusted, read as the same section under its ADJ name.
                    VoucherMapping objAdj = new VoucherMapping { iVType = _Vm.iVType, iVoucherType = _Vm.iVoucherType, sSectionName = "Advance Tax ADJ", bBTypeselection = _Vm.bBTypeselection, iVMCount = _Vm.iVMCount };
                    // The copied mapping keeps the original's type, voucher type, B-type selection
                    // and count, so the only change in the query is the section name.
                    objSrc.lstRctPmts.AddRange(Rows<GSTR9RctPmts>(objBLG9.GetRctPmts(iCompanyId, iyes, 0, sFilter, objPref.iTag, foptMultyEntiyTag, objAdj, ref sError)));
                }
            }
            foreach (VoucherMapping _Vm in lVALL.Where(x => x.iVType <= 6 || x.iVType == 9))
            {
                // The inward HSN summary covers the financial year when bInwardHSNFY is set.
                string sHSNFilter = bInwardHSNFY && _Vm.sRetrunName == "Inward" ? sFYFilter : sFilter;
                // HSN rows come from every section of type 6 or below and from type 9, but never
                // from the receipt and payment types 7 and 8.
                objSrc.lstHSN.AddRange(Rows<GSTR9HSN>(objBLG9.GetHSNData(iCompanyId, 0, sHSNFilter, objPref.iTag, foptMultyEntiyTag, _Vm, objPref.bReportUOM, 0, ref sError)));
            }
            // Self invoices are read only when a voucher type with the abbreviation "RCM" exists.
            // A result of 0 or below leaves lstSelfInvoices as GSTR9Sources created it.
            int iRVCHCharge = objBLGen.GetVoucherTypebyAbbr(iCompanyId, "RCM");
            if (iRVCHCharge > 0)
            {
                string sGrpTag = objBLGen.GetMultiEnityTagIsGroup(iCompanyId, objPref.iTag, foptMultyEntiyTag, ref sError);
                // A group tag that is non-null but empty falls back to the selected entity tag
                // itself.
                if (sGrpTag != null && string.IsNullOrEmpty(sGrpTag))
                {
                    sGrpTag = foptMultyEntiyTag.ToString();
                }
                // The filter is SQL text built from the year's header table name, the RCM voucher
                // type and the same date range as the other queries.
                string sFiltr = "tCore_Header_" + GetiYearID.iYearID + ".iVoucherType = " + iRVCHCharge + " AND tCore_Header_" + GetiYearID.iYearID + ".iDate BETWEEN " + sFilter;
                // The entity clause is added only when the preference tag is positive; otherwise
                // self invoices of every entity tag are read.
                if (objPref.iTag > 0)
                {
                    sFiltr += " AND data.iFaTag  IN (" + sGrpTag + ") ";
                }
                objSrc.lstSelfInvoices = Rows<SelfInvoices>(objBLG9.GetSelfInvoices(iCompanyId, sFiltr, objPref.bReportUOM, ref sError));
            }
            if (bYearFigures)
            {
                // A null from FillGSTR3BData becomes an empty list, so the yearly tables never
                // receive a null lstITC.
                objSrc.lstITC = objBLG9.FillGSTR3BData(iCompanyId, iyes, iFromDate, iToDate, objPref, foptMultyEntiyTag, iStartYearInt, iEndYearInt) ?? new List<GST3BITC>();
                // Saved figures are read under the key "GSTR9" for the exact date range. A failed
                // read is logged and replaced by an empty list, so it does not stop the load.
                objSrc.lstSaved = objBLG9.GetGSTR9Data(iCompanyId, "GSTR9", iFromDate, iToDate, ref sError);
                if (objSrc.lstSaved == null)
                {
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9W] GetGSTR9Data : " + sError);
                    objSrc.lstSaved = new List<GSTR9Data>();
                }
            }
            // HSN rows, ITC lines and saved figures are not counted here, so a period that has
            // only those is still reported as "No data found.".
            if (objSrc.lstSalesPurchase.Count == 0 && objSrc.lstReturns.Count == 0 && objSrc.lstRctPmts.Count == 0 && objSrc.lstSelfInvoices.Count == 0)
            {
                Error = "No data found.";
                return null;
            }
            return objSrc;
        }

        private List<T> Rows<T>(DataTable dt)
        {
            return dt == null ? new List<T>() : objBLGen.ConvertToList<T>(dt);
        }

        /// <summary>
        /// Replacing "/" with "-" means StringToDate sees only one separator style. The parsed date
        /// is then turned into the integer form that the queries compare against.
        /// </summary>
        private int DateFromText(string sDate)
        {
            return objBLDt.DateToInt(objBLDt.StringToDate(sDate.Replace("/", "-")));
        }
    }
}
