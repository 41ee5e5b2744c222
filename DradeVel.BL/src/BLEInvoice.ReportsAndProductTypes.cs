/*
 * Builds e-invoice and e-way bill report rows, a supply category label and per-voucher product
 * values by composing SQL text and running it through _BLReg.GetData. The two report methods walk
 * every database (one built from the company code when blyteversion is set, otherwise the list
 * from GetFocusDatabases) and every year suffix from 0 up to the year id. They gather rows from
 * the cGST_EInvoiceData tables into one list. Into a second list they gather vouchers whose header
 * data holds an e-way bill number but which have no e-invoice record, and they append that list at
 * the end. GetTransCategory turns a header's SupplyNoteType code into a text label, while
 * GetNilNonGSTExempt and GetProductsType return distinct product values for the lines of one
 * voucher. Every method catches exceptions, writes the message to Focus8GSTBL.log and returns what
 * it had gathered up to that point.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Focus.GSTN;
using TelsaRix.Schema;
using Focus.Transactions.BL;
using System.Transactions;

namespace DradeVel.BL
{
    public partial class BLEInvoice
    {
        /// <summary>
        /// Rows are not merged or summed. One voucher type can appear many times, once per
        /// database, year suffix, status group and UNION branch, so callers must add up GENeInvoice
        /// and CANeInvoice themselves. Errors that GetData reports go into the local strErr.
        /// strError is set only in the catch.
        /// </summary>
        public List<EInvoiceDashboardReport> GetEInvoiceDataReport(Int32 iCompid, long FYstartDate, long FYendDate, bool blyteversion, ref string strError)
        {
            List<EInvoiceDashboardReport> vReport = new List<EInvoiceDashboardReport>();
            List<EInvoiceDashboardReport> vReportEwbOnly = new List<EInvoiceDashboardReport>();
            try
            {
                string strErr = string.Empty;
                string strSQL = string.Empty;
                // Year suffixes run from 0 to iYearId inclusive. For example, an iYearId of 2
                // queries the tables ending in _0, _1 and _2.
                int iYearId = FConvert.GetYearId(iCompid);
                List<string> dbs = new List<string>();
                if (blyteversion)
                {
                    string ssCompCode = FConvert.CompanyCodeFromId(iCompid);
                    dbs.Add("Elvavio" + ssCompCode);
                }
                else
                {
                    dbs = GetFocusDatabases(iCompid);
                }

                foreach (string db in dbs)
                {
                    for (int i = 0; i <= iYearId; i++)
                    {
                        // Finds voucher types whose GST section has bEWaybill=1. The join keeps
                        // only types that are also defined in that year's vouchers table. Each
                        // type found drives one e-way-bill-only query below.
                        strSQL = "select distinct CS.iVoucherType from " + db + ".dbo.cGST_Sections_" + i + " CS JOIN " + db + ".dbo.cCore_Vouchers_" + i + " CV ON CV.iVoucherType = CS.iVoucherType where bEWaybill=1";
                        DataSet dsEwbVouTyp = _BLReg.GetData(strSQL, ref strErr, iCompid);
                        if (dsEwbVouTyp != null)
                        {
                            // Only the table count is checked here. With zero rows the date lookup
                            // still runs, but the loop over voucher types does nothing.
                            if (dsEwbVouTyp.Tables.Count > 0)
                            {
                                DateTime dtnow = DateTime.Now;
                                // Builds a zero-padded day/month/year string from today's date and
                                // parses it back. For example, 5 March 2024 becomes "05/03/2024",
                                // so the integer date depends only on day, month and year.
                                string strCurrDate = (dtnow.Day.ToString().Length == 1 ? "0" + dtnow.Day.ToString() : dtnow.Day.ToString()) + "/" + (dtnow.Month.ToString().Length == 1 ? "0" + dtnow.Month.ToString() : dtnow.Month.ToString()) + "/" + dtnow.Year.ToString();
                                dtnow = (DateTime)_BLDate.StringToDate(strCurrDate);
                                // This fixed value is the lower bound of the header iDate range in
                                // the e-way-bill-only query. The upper bound is iCurrDate.
                                int iFY1StandardDate = 132385281;
                                // This is today's integer date by default. It is replaced below
                                // when the year's e-invoice table has an e-way bill generation
                                // date.
                                int iCurrDate = _BLDate.DateToInt(dtnow);
                                
                                // This takes the text before the first space of the earliest e-way
                                // bill generation date, which is the date part. The ordering is on
                                // the parsed date, with unparseable values placed last.
                                strSQL = "select TOP 1 CASE WHEN (ISNULL(sEWayBillGenDt, '') <> '') THEN (SUBSTRING(sEWayBillGenDt,1,CHARINDEX(' ',sEWayBillGenDt))) ELSE '' END as sEWayBillGenDt from " + db + ".dbo.cGST_EInvoiceData_" + i + " where ISNULL(sEWayBillGenDt,'') <> '' order by ISNULL(CASE WHEN CHARINDEX('/',sEWayBillGenDt) > 0 THEN TRY_CONVERT(date, LEFT(sEWayBillGenDt, CHARINDEX(' ', sEWayBillGenDt + ' ') - 1), 103) ELSE TRY_CONVERT(date, LEFT(sEWayBillGenDt, CHARINDEX(' ', sEWayBillGenDt + ' ') - 1)) END, '99991231') asc";
                                DataSet dsdtdate = _BLReg.GetData(strSQL, ref strErr, iCompid);
                                if (dsdtdate != null)
                                {
                                    if (dsdtdate.Tables.Count > 0 && dsdtdate.Tables[0].Rows.Count > 0)
                                    {
                                        // The SQL substring runs up to and including the first
                                        // space. A stored value with no space gives an empty
                                        // string, and then today's date stays as the upper bound.
                                        string sMinEwbsDt = Convert.ToString(dsdtdate.Tables[0].Rows[0]["sEWayBillGenDt"]);
                                        if (!string.IsNullOrWhiteSpace(sMinEwbsDt))
                                        {
                                            // A value containing "/" is read as day/month/year.
                                            // Otherwise it is split on "-" and read as
                                            // year-month-day.
                                            string[] saMinEwbsDt = sMinEwbsDt.Contains("/") ? sMinEwbsDt.Split(new string[] { "/" }, StringSplitOptions.None) : sMinEwbsDt.Split(new string[] { "-" }, StringSplitOptions.None);
                                            string strMinEwbsdt = "";
                                            if (sMinEwbsDt.Contains("/"))
                                            {
                                                // Pads single-digit day and month. For example,
                                                // "7/4/2023" becomes "07/04/2023".
                                                strMinEwbsdt = (saMinEwbsDt[0].Length == 1 ? "0" + saMinEwbsDt[0] : saMinEwbsDt[0]) + "/" + (saMinEwbsDt[1].Length == 1 ? "0" + saMinEwbsDt[1] : saMinEwbsDt[1]) + "/" + saMinEwbsDt[2];
                                            }
                                            else
                                            {
                                                // Reorders the dash form into day/month/year. For
                                                // example, "2023-4-7" becomes "07/04/2023", which is
                                                // the form StringToDate is given.
                                                strMinEwbsdt = (saMinEwbsDt[2].Length == 1 ? "0" + saMinEwbsDt[2] : saMinEwbsDt[2]) + "/" + (saMinEwbsDt[1].Length == 1 ? "0" + saMinEwbsDt[1] : saMinEwbsDt[1]) + "/" + saMinEwbsDt[0];
                                            }
                                            DateTime DtminEwbsDt = (DateTime)_BLDate.StringToDate(strMinEwbsdt);
                                            // The upper bound becomes the day before the earliest
                                            // e-way bill date. If that date is 07/04/2023, headers
                                            // dated up to 06/04/2023 inclusive are counted,
                                            // because the query uses BETWEEN.
                                            DtminEwbsDt = DtminEwbsDt.AddDays(-1);
                                            iCurrDate = _BLDate.DateToInt(DtminEwbsDt);
                                        }
                                    }
                                }

                                // Each e-way-bill voucher type has its own header data table,
                                // tCore_HeaderData{type}_{year}. That table supplies the
                                // EWaybillNo column.
                                for (int j = 0; j < dsEwbVouTyp.Tables[0].Rows.Count; j++)
                                {
                                    int iVoucherType = Convert.ToInt32(dsEwbVouTyp.Tables[0].Rows[j]["iVoucherType"]);
                                    strSQL = " SELECT a.iVoucherType,a.sName,a.GENeInvoice,a.CANeInvoice FROM (";
                                    // The inner query counts headers with an e-way bill number,
                                    // grouped by the matching e-invoice status. When the left join
                                    // finds no e-invoice row for the same voucher number and type,
                                    // the status is -1. The outer filter keeps only that -1 group,
                                    // so the count covers vouchers with no e-invoice record.
                                    // CANeInvoice is always 0 here.
                                    strSQL = strSQL + " SELECT header.iVoucherType,CV.sName,count(*)as GENeInvoice,0 CANeInvoice,isnull(CE.iStatus,-1) iStatus";
                                    strSQL = strSQL + " FROM " + db + ".dbo.tCore_Header_" + i + " header";
                                    // Although theader is left-joined, the WHERE test on
                                    // theader.EWaybillNo drops headers that have no header data
                                    // row.
                                    strSQL = strSQL + " JOIN " + db + ".dbo.cCore_Vouchers_" + i + " CV ON CV.iVoucherType = header.iVoucherType LEFT JOIN " + db + ".dbo.tCore_HeaderData" + iVoucherType + "_" + i + " theader ON theader.iHeaderId = header.iHeaderId";
                                    strSQL = strSQL + " LEFT JOIN " + db + ".dbo.cGST_EInvoiceData_" + i + " CE ON (CE.sVoucherNo = header.sVoucherNo and CE.iVoucherType = header.iVoucherType) ";
                                    strSQL = strSQL + " WHERE header.iVoucherType = " + iVoucherType + " AND (header.iDate between " + iFY1StandardDate + " and " + iCurrDate + ") AND (ISNULL(theader.EWaybillNo,'') <> '') group by header.iVoucherType,CV.sName,CE.iStatus";
                                    strSQL += " )a where a.iStatus=-1";
                                    DataSet DsDTE = _BLReg.GetData(strSQL, ref strErr, iCompid);
                                    if (DsDTE != null)
                                    {
                                        if (DsDTE.Tables.Count > 0)
                                        {
                                            for (int k = 0; k < DsDTE.Tables[0].Rows.Count; k++)
                                            {
                                                DataRow dr = DsDTE.Tables[0].Rows[k];
                                                EInvoiceDashboardReport CatStruct = new EInvoiceDashboardReport();
                                                CatStruct.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                                                CatStruct.sVoucherName = Convert.ToString(dr["sName"]);
                                                CatStruct.GENeInvoice = Convert.ToInt32(dr["GENeInvoice"]);
                                                CatStruct.CANeInvoice = Convert.ToInt32(dr["CANeInvoice"]);
                                                // These rows go into a separate list, which is
                                                // appended after all regular rows once every
                                                // database and year has been read.
                                                vReportEwbOnly.Add(CatStruct);
                                            }
                                        }
                                    }
                                }

                            }
                        }

                        // There are three branches joined by UNION ALL. This first branch takes
                        // e-invoice rows whose acknowledgement date, converted by the database's
                        // fCore_DateTimeToInt, lies in FYstartDate..FYendDate. Grouping by iStatus
                        // makes each count(*) a per-status count: status 1 counts as generated,
                        // status 2 or 3 counts as cancelled, and any other status gives a row of
                        // zeros.
                        strSQL = "select CE.iVoucherType,CV.sName,case when (iStatus = 1) then count(*) else 0  end GENeInvoice,case when (iStatus = 2 OR iStatus = 3) then count(*) else 0 end CANeInvoice from " +  db + ".dbo.cGST_EInvoiceData_" + i + " CE join " +  db + ".dbo.cCore_Vouchers_" + i + " CV on CV.iVoucherType = CE.iVoucherType where " +  db + ".[dbo].[fCore_DateTimeToInt](sEInvAckDt) between " + FYstartDate + " and " + FYendDate + " group by CE.iVoucherType,iStatus,CV.sName";
                        strSQL += " UNION ALL (";
                        // The second branch counts e-way bills generated through e-invoice rows
                        // (iGenType = 1). It rebuilds the generation date from fixed positions:
                        // characters 7–10, then 4–5, then 1–2. For example, "07/04/2023 10:15"
                        // gives "2023-04-07". count(iEWayBillStatus) counts only non-null
                        // statuses, with one row per status.
                        strSQL = strSQL + " select CE.iVoucherType,CV.sName,count(iEWayBillStatus) GENeInvoice,0 CANeInvoice from " +  db + ".dbo.cGST_EInvoiceData_" + i + " CE join " +  db + ".dbo.cCore_Vouchers_" + i + " CV on CV.iVoucherType = CE.iVoucherType where CE.iGenType = 1 and " +  db + ".[dbo].[fCore_DateTimeToInt]((CASE WHEN (ISNULL(sEWayBillGenDt, '') <> '') THEN (SUBSTRING(sEWayBillGenDt,7,4)) ELSE '' END) + '-' + CASE WHEN (ISNULL(sEWayBillGenDt, '') <> '') THEN (SUBSTRING(sEWayBillGenDt,4,2)) ELSE '' END + '-' + (CASE WHEN (ISNULL(sEWayBillGenDt, '') <> '') THEN (SUBSTRING(sEWayBillGenDt,1,2)) ELSE '' END)) between " + FYstartDate + " and " + FYendDate + " group by CE.iVoucherType,iEWayBillStatus,CV.sName)";
                        strSQL += " UNION ALL (";
                        // The third branch counts deleted e-way bill records linked by iEInvoiceId
                        // as generated, and it has no date filter. ReadUncommitted lets it read
                        // without waiting on locks, which includes rows not yet committed.
                        strSQL = strSQL + " select CE.iVoucherType,CV.sName,count(CED.iEWayBillStatus) GENeInvoice,0 CANeInvoice from " +  db + ".dbo.cGST_EInvoiceData_" + i + " CE join " +  db + ".dbo.cCore_Vouchers_" + i + " CV on CV.iVoucherType = CE.iVoucherType  join " +  db + ".dbo.cGST_EWayBillDeleteData_" + i + " CED with(ReadUncommitted) on CED.iEInvoiceId = CE.iId where CE.iGenType = 1 group by CE.iVoucherType,CED.iEWayBillStatus,CV.sName)";

                        DataSet dse = _BLReg.GetData(strSQL, ref strErr, iCompid);

                        if (dse != null)
                        {
                            if (dse.Tables.Count > 0)
                            {
                                for (int k = 0; k < dse.Tables[0].Rows.Count; k++)
                                {
                                    DataRow dr = dse.Tables[0].Rows[k];
                                    EInvoiceDashboardReport CatStruct = new EInvoiceDashboardReport();
                                    CatStruct.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                                    CatStruct.sVoucherName = Convert.ToString(dr["sName"]);
                                    CatStruct.GENeInvoice = Convert.ToInt32(dr["GENeInvoice"]);
                                    CatStruct.CANeInvoice = Convert.ToInt32(dr["CANeInvoice"]);
                                    vReport.Add(CatStruct);
                                }
                            }
                        }
                    }
                }

                if (vReportEwbOnly != null && vReportEwbOnly.Count > 0)
                {
                    // Regular rows come first, followed by the e-way-bill-only rows.
                    vReport = vReport.Concat(vReportEwbOnly).ToList();
                }

                return vReport;
            }
            catch (Exception ex)
            {
                // When an exception is thrown, the rows gathered so far are returned without the
                // e-way-bill-only list being appended.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetEInvoiceDataReport : " + ex.Message + Environment.NewLine);
                strError = ex.Message;
                return vReport;
            }
        }

        /// <summary>
        /// Gives one row per document for a single voucher type. E-invoice rows keep their stored
        /// iStatus. E-way bill rows get iStatus 9, with iRegenstatus 1 when a delete record exists
        /// and 0 otherwise. Deleted e-way bill records get iStatus 9 with iRegenstatus 2. Vouchers
        /// with an e-way bill but no e-invoice record get iStatus -1, and their iId is left at its
        /// default.
        /// </summary>
        public List<EInvoiceDataReport> GetEInvoiceDetailReport(Int32 iCompid, int iVoucherType, long FYstartDate, long FYendDate, bool blyteversion, ref string strError)
        {
            List<EInvoiceDataReport> vReport = new List<EInvoiceDataReport>();
            List<EInvoiceDataReport> vReportEwbOnly = new List<EInvoiceDataReport>();
            try
            {
                string strErr = string.Empty;
                string strSQL = string.Empty;
                // The year count comes from GetiYearID.iYearID here, not from FConvert.GetYearId
                // as in the summary report.
                int iYearId = GetiYearID.iYearID;
                List<string> dbs = new List<string>();
                if (blyteversion)
                {
                    string ssCompCode = FConvert.CompanyCodeFromId(iCompid);
                    dbs.Add("Elvavio" + ssCompCode);
                }
                else
                {
                    dbs = GetFocusDatabases(iCompid);
                }

                foreach (string db in dbs)
                {
                    for (int i = 0; i <= iYearId; i++)
                    {
                        // Because of the filter on iVoucherType, this returns at most one row: the
                        // requested type, and only if its section has bEWaybill=1.
                        strSQL = "select distinct CS.iVoucherType from " + db + ".dbo.cGST_Sections_" + i + " CS JOIN " + db + ".dbo.cCore_Vouchers_" + i + " CV ON CV.iVoucherType = CS.iVoucherType where bEWaybill=1 AND CV.iVoucherType=" + iVoucherType;
                        DataSet dsEwbVouTyp = _BLReg.GetData(strSQL, ref strErr, iCompid);
                        if (dsEwbVouTyp != null)
                        {
                            if (dsEwbVouTyp.Tables.Count > 0)
                            {
                                DateTime dtnow = DateTime.Now;
                                string strCurrDate = (dtnow.Day.ToString().Length == 1 ? "0" + dtnow.Day.ToString() : dtnow.Day.ToString()) + "/" + (dtnow.Month.ToString().Length == 1 ? "0" + dtnow.Month.ToString() : dtnow.Month.ToString()) + "/" + dtnow.Year.ToString();
                                dtnow = (DateTime)_BLDate.StringToDate(strCurrDate);
                                int iFY1StandardDate = 132385281;
                                int iCurrDate = _BLDate.DateToInt(dtnow);
                                
                                // This is the same earliest e-way bill date lookup as in
                                // GetEInvoiceDataReport, and it narrows the header date range in
                                // the same way.
                                strSQL = "select TOP 1 CASE WHEN (ISNULL(sEWayBillGenDt, '') <> '') THEN (SUBSTRING(sEWayBillGenDt,1,CHARINDEX(' ',sEWayBillGenDt))) ELSE '' END as sEWayBillGenDt from " + db + ".dbo.cGST_EInvoiceData_" + i + " where ISNULL(sEWayBillGenDt,'') <> '' order by ISNULL(CASE WHEN CHARINDEX('/',sEWayBillGenDt) > 0 THEN TRY_CONVERT(date, LEFT(sEWayBillGenDt, CHARINDEX(' ', sEWayBillGenDt + ' ') - 1), 103) ELSE TRY_CONVERT(date, LEFT(sEWayBillGenDt, CHARINDEX(' ', sEWayBillGenDt + ' ') - 1)) END, '99991231') asc";
                                DataSet dsdtdate = _BLReg.GetData(strSQL, ref strErr, iCompid);
                                if (dsdtdate != null)
                                {
                                    if (dsdtdate.Tables.Count > 0 && dsdtdate.Tables[0].Rows.Count > 0)
                                    {
                                        string sMinEwbsDt = Convert.ToString(dsdtdate.Tables[0].Rows[0]["sEWayBillGenDt"]);
                                        if (!string.IsNullOrWhiteSpace(sMinEwbsDt))
                                        {
                                            string[] saMinEwbsDt = sMinEwbsDt.Contains("/") ? sMinEwbsDt.Split(new string[] { "/" }, StringSplitOptions.None) : sMinEwbsDt.Split(new string[] { "-" }, StringSplitOptions.None);
                                            string strMinEwbsdt = "";
                                            if (sMinEwbsDt.Contains("/"))
                                            {
                                                strMinEwbsdt = (saMinEwbsDt[0].Length == 1 ? "0" + saMinEwbsDt[0] : saMinEwbsDt[0]) + "/" + (saMinEwbsDt[1].Length == 1 ? "0" + saMinEwbsDt[1] : saMinEwbsDt[1]) + "/" + saMinEwbsDt[2];
                                            }
                                            else
                                            {
                                                strMinEwbsdt = (saMinEwbsDt[2].Length == 1 ? "0" + saMinEwbsDt[2] : saMinEwbsDt[2]) + "/" + (saMinEwbsDt[1].Length == 1 ? "0" + saMinEwbsDt[1] : saMinEwbsDt[1]) + "/" + saMinEwbsDt[0];
                                            }
                                            DateTime DtminEwbsDt = (DateTime)_BLDate.StringToDate(strMinEwbsdt);
                                            DtminEwbsDt = DtminEwbsDt.AddDays(-1);
                                            iCurrDate = _BLDate.DateToInt(DtminEwbsDt);
                                        }
                                    }
                                }

                                for (int j = 0; j < dsEwbVouTyp.Tables[0].Rows.Count; j++)
                                {
                                    int iVoucherTyp = Convert.ToInt32(dsEwbVouTyp.Tables[0].Rows[j]["iVoucherType"]);
                                    strSQL = "SELECT a.iVoucherType,a.sName,a.sVoucherNo,a.sEInvAckNo,a.sEInvAckDt,a.iStatus,0 iRegenstatus FROM (";
                                    // The header data's EWaybillNo and EWBGenDt are placed in the
                                    // acknowledgement number and date columns, so these rows fill
                                    // the same EInvoiceDataReport fields as e-invoice rows.
                                    strSQL = strSQL + " SELECT header.iVoucherType,CV.sName,header.sVoucherNo,theader.EWaybillNo sEInvAckNo,theader.EWBGenDt sEInvAckDt,isnull(CE.iStatus,-1) iStatus";
                                    strSQL = strSQL + " FROM " + db + ".dbo.tCore_Header_" + i + " header";
                                    strSQL = strSQL + " JOIN " + db + ".dbo.cCore_Vouchers_" + i + " CV ON CV.iVoucherType = header.iVoucherType JOIN " + db + ".dbo.tCore_HeaderData" + iVoucherTyp + "_" + i + " theader ON theader.iHeaderId = header.iHeaderId";
                                    strSQL = strSQL + " Left Join " + db + ".dbo.cGST_EInvoiceData_" + i + " CE ON (CE.sVoucherNo = header.sVoucherNo and CE.iVoucherType = CV.iVoucherType) ";
                                    // There is no GROUP BY, so each qualifying header gives its
                                    // own row.
                                    strSQL = strSQL + " WHERE header.iVoucherType = " + iVoucherTyp + " AND (header.iDate between " + iFY1StandardDate + " and " + iCurrDate + ") AND (ISNULL(theader.EWaybillNo,'') <> '')";
                                    strSQL += " )a where a.iStatus=-1";
                                    DataSet DsDTE = _BLReg.GetData(strSQL, ref strErr, iCompid);
                                    if (DsDTE != null)
                                    {
                                        if (DsDTE.Tables.Count > 0)
                                        {
                                            for (int k = 0; k < DsDTE.Tables[0].Rows.Count; k++)
                                            {
                                                DataRow dr = DsDTE.Tables[0].Rows[k];
                                                EInvoiceDataReport CatStruct = new EInvoiceDataReport();
                                                CatStruct.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                                                CatStruct.sVoucherName = Convert.ToString(dr["sName"]);
                                                CatStruct.sVoucherNo = Convert.ToString(dr["sVoucherNo"]);
                                                CatStruct.sEInvAckNo = Convert.ToString(dr["sEInvAckNo"]);
                                                CatStruct.sEInvAckDt = Convert.ToString(dr["sEInvAckDt"]);
                                                CatStruct.iStatus = Convert.ToInt32(dr["iStatus"]);
                                                CatStruct.iRegenstatus = Convert.ToInt32(dr["iRegenstatus"]);
                                                vReportEwbOnly.Add(CatStruct);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The first branch returns e-invoice rows of the requested type whose
                        // acknowledgement date lies in the given range. iRegenstatus is fixed at
                        // 0.
                        strSQL = "select iId,CE.iVoucherType,CV.sName,sVoucherNo,sEInvAckNo,sEInvAckDt,iStatus,0 iRegenstatus from " + db + ".dbo.cGST_EInvoiceData_" + i + " CE join " + db + ".dbo.cCore_Vouchers_" + i + " CV on CV.iVoucherType = CE.iVoucherType where CE.iVoucherType=" + iVoucherType + " and " + db + ".[dbo].[fCore_DateTimeToInt](sEInvAckDt) between " +  FYstartDate + " and " + FYendDate;
                        strSQL += " UNION ALL (";
                        // The left join to the delete data can repeat an e-invoice row once per
                        // delete record. DISTINCT collapses those repeats, and iRegenstatus
                        // becomes 1 when any delete record exists.
                        strSQL = strSQL + "select distinct CE.iId,CE.iVoucherType,CV.sName,sVoucherNo,CE.sEWayBillNo sEInvAckNo,CE.sEWayBillGenDt sEInvAckDt,9 as iStatus,CASE WHEN (ISNULL(CED.iEInvoiceId, 0) != 0) THEN 1 ELSE 0 END as iRegenstatus from " +  db + ".dbo.cGST_EInvoiceData_" + i + " CE join " +  db + ".dbo.cCore_Vouchers_" + i + " CV on CV.iVoucherType = CE.iVoucherType left join " + db + ".dbo.cGST_EWayBillDeleteData_" + i + " CED with(ReadUncommitted) on CED.iEInvoiceId = CE.iId where CE.iVoucherType=" + iVoucherType + " and CE.iGenType = 1 and " +  db + ".[dbo].[fCore_DateTimeToInt]((CASE WHEN (ISNULL(CE.sEWayBillGenDt, '') <> '') THEN (SUBSTRING(CE.sEWayBillGenDt,7,4)) ELSE '' END) + '-' + CASE WHEN (ISNULL(CE.sEWayBillGenDt, '') <> '') THEN (SUBSTRING(CE.sEWayBillGenDt,4,2)) ELSE '' END + '-' + (CASE WHEN (ISNULL(CE.sEWayBillGenDt, '') <> '') THEN (SUBSTRING(CE.sEWayBillGenDt,1,2)) ELSE '' END)) between " +  FYstartDate + " and " + FYendDate + " )";
                        strSQL += " UNION ALL (";
                        // This gives one row per deleted e-way bill record, carrying the old e-way
                        // bill number and date. iId comes from CED.iEInvoiceId, so it equals the
                        // iId of its parent row in the previous branch. No date filter applies.
                        strSQL = strSQL + "select CED.iEInvoiceId,CE.iVoucherType,CV.sName,sVoucherNo,CED.sEWayBillNo sEInvAckNo,CED.sEWayBillGenDt sEInvAckDt,9 as iStatus,2 iRegenstatus from " +  db + ".dbo.cGST_EInvoiceData_" + i + " CE join " +  db + ".dbo.cCore_Vouchers_" + i + " CV on CV.iVoucherType = CE.iVoucherType join " +  db + ".dbo.cGST_EWayBillDeleteData_" + i + " CED with(ReadUncommitted) on CED.iEInvoiceId = CE.iId where CE.iVoucherType=" + iVoucherType + " and CE.iGenType = 1 )";

                        DataSet dse = _BLReg.GetData(strSQL, ref strErr, iCompid);

                        if (dse != null)
                        {
                            if (dse.Tables.Count > 0)
                            {
                                for (int k = 0; k < dse.Tables[0].Rows.Count; k++)
                                {
                                    DataRow dr = dse.Tables[0].Rows[k];
                                    EInvoiceDataReport CatStruct = new EInvoiceDataReport();
                                    // Only rows from this query set iId. Rows from the
                                    // e-way-bill-only list keep the default value.
                                    CatStruct.iId = Convert.ToInt32(dr["iId"]);
                                    CatStruct.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                                    CatStruct.sVoucherName = Convert.ToString(dr["sName"]);
                                    CatStruct.sVoucherNo = Convert.ToString(dr["sVoucherNo"]);
                                    CatStruct.sEInvAckNo = Convert.ToString(dr["sEInvAckNo"]);
                                    CatStruct.sEInvAckDt = Convert.ToString(dr["sEInvAckDt"]);
                                    CatStruct.iStatus = Convert.ToInt32(dr["iStatus"]);
                                    CatStruct.iRegenstatus = Convert.ToInt32(dr["iRegenstatus"]);
                                    vReport.Add(CatStruct);
                                }
                            }
                        }
                    }
                }

                if (vReportEwbOnly != null && vReportEwbOnly.Count > 0)
                {
                    vReport = vReport.Concat(vReportEwbOnly).ToList();
                }

                return vReport;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetEInvoiceDetailReport : " + ex.Message + Environment.NewLine);
                strError = ex.Message;
                return vReport;
            }
        }

        /// <summary>
        /// Returns "B2B", "B2CS", "B2CL", "EXPWP", "EXPWOP", "SEZWP", "SEZWOP" or "DEXP" for
        /// SupplyNoteType 1 to 8. It returns an empty string for null, 0 or any other code, when no
        /// header row is found, when the field is missing, or when an exception is thrown.
        /// </summary>
        public string GetTransCategory(Int32 iCompanyId, Int32 iHeaderId, Int32 iVoucherType)
        {
            string sError = string.Empty;
            string CategoryType = string.Empty;

            try
            {
                StringBuilder strSQL = new StringBuilder();
                int iYearId = FConvert.GetYearId(iCompanyId);

                // The SupplyNoteType field is confirmed on the voucher before the query is built,
                // so a missing column returns "" instead of failing in SQL.
                if (!_BLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "SupplyNoteType", 1, ref sError))
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetCreditDebitNoteData : Header Supply Note Type field not created");
                    return "";
                }

                // Table names carry no database prefix, so the query runs against whatever
                // database GetData uses for this company. The year suffix comes from
                // FConvert.GetYearId.
                strSQL.AppendFormat("SELECT CASE WHEN (ISNULL(theader.SupplyNoteType,0) = 1) THEN 'B2B' WHEN (ISNULL(theader.SupplyNoteType,0) = 2) THEN 'B2CS' WHEN (ISNULL(theader.SupplyNoteType,0) = 3) THEN 'B2CL' WHEN (ISNULL(theader.SupplyNoteType,0) = 4) THEN 'EXPWP' WHEN (ISNULL(theader.SupplyNoteType,0) = 5) THEN 'EXPWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 6) THEN 'SEZWP' WHEN (ISNULL(theader.SupplyNoteType,0) = 7) THEN 'SEZWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 8) THEN 'DEXP' ELSE '' END as NoteSupplyType from tCore_HeaderData{0}_{1} theader", iVoucherType, iYearId);
                strSQL.AppendFormat(" WHERE theader.iHeaderId = {0}", iHeaderId);

                string sSQLheader = strSQL.ToString();


                DataSet dsLed = _BLReg.GetData(sSQLheader, ref sError, iCompanyId);

                // Logic for Headers
                if (dsLed != null)
                {
                    if (dsLed.Tables.Count > 0)
                    {
                        for (int i = 0; i < dsLed.Tables[0].Rows.Count; i++)
                        {
                            DataRow dr = dsLed.Tables[0].Rows[i];
                            
                            // The loop keeps the label from the last row. With the iHeaderId
                            // filter, normally only one row is expected.
                            CategoryType = Convert.ToString(dr["NoteSupplyType"]);
                        }
                    }
                }

                return CategoryType;
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetCreditDebitNoteData -  " + Ex.Message);
                return CategoryType;
            }
        }

        /// <summary>
        /// Returns the distinct ProductCategory values of the products on the voucher named by type
        /// and number. bCNDN decides where the product comes from: when it is false, the product is
        /// tCore_Indta.iProduct; when it is true, it is the Item column of the type's own body
        /// table, tCore_Data{type}_{year}. strError is not assigned; failures are only logged.
        /// </summary>
        public List<int> GetNilNonGSTExempt(Int32 iCompanyId, bool bCNDN, int iVType, string sVoucherNo, ref string strError)
        {
            List<int> lstItm = new List<int>();
            try
            {
                string sError = string.Empty;
                int iYearId = FConvert.GetYearId(iCompanyId);
                StringBuilder strSQL = new StringBuilder();

                strSQL.AppendFormat(" SELECT DISTINCT product.ProductCategory");
                strSQL.AppendFormat(" FROM tCore_Header_{0} header", iYearId);
                strSQL.AppendFormat(" JOIN tCore_Data_{0} data ON data.iHeaderId = header.iHeaderId", iYearId);
                if (!bCNDN)
                {
                    strSQL.AppendFormat(" JOIN tCore_Indta_{0} indta ON indta.iBodyId = data.iBodyId", iYearId);
                    strSQL.AppendFormat(" JOIN vmCore_Product product ON product.iMasterId = indta.iProduct", iYearId);
                }
                else
                {
                    strSQL.AppendFormat(" JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = data.iBodyId", iVType, iYearId);
                    strSQL.AppendFormat(" JOIN vmCore_Product product ON product.iMasterId = tbody.Item");
                }
                // Doubling single quotes keeps a voucher number such as O'Neil/1 inside the string
                // literal. A null voucher number becomes an empty string.
                strSQL.AppendFormat(" WHERE header.iVoucherType = {0} AND header.sVoucherNo = '{1}'", iVType, (sVoucherNo ?? string.Empty).Replace("'", "''"));

                string sSQLheader = strSQL.ToString();

                DataSet dsLed = _BLReg.GetData(sSQLheader, ref sError, iCompanyId);

                // Logic for Headers
                if (dsLed != null)
                {
                    // Tables[0] is read without checking the table count. A dataset with no tables
                    // throws, and the catch then returns an empty list.
                    if (dsLed.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < dsLed.Tables[0].Rows.Count; i++)
                        {
                            // A null ProductCategory makes Convert.ToInt32 throw. The list then
                            // keeps only the values added before that row.
                            lstItm.Add(Convert.ToInt32(dsLed.Tables[0].Rows[i]["ProductCategory"]));
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetNilNonGSTExempt -  " + Ex.Message);

            }
            return lstItm;
        }
        /// <summary>
        /// Returns the distinct 0/1 ProdType flags for the lines of one voucher, so the result is
        /// empty, a single value, or both 0 and 1 in any order. Which rule sets a flag to 1 depends
        /// on IsItemtypeHSNcodeEnabled.
        /// </summary>
        public List<int> GetProductsType(Int32 iCompanyId, int iVType, string sVoucherNo, ref string strError)
        {
            List<int> lstItm = new List<int>();
            try
            {
                string sError = string.Empty;
                int iYearId = FConvert.GetYearId(iCompanyId);
                StringBuilder strSQL = new StringBuilder();
                if (_BLGen.IsItemtypeHSNcodeEnabled(iCompanyId))
                {
                    // CHARINDEX returning 1 means the HSN/SAC code starts with "99". For example,
                    // "998314" gives 1, while "8471" and "1999" give 0. An empty code also gives
                    // 0.
                    strSQL.AppendFormat("SELECT DISTINCT CASE WHEN (CHARINDEX('99', (ISNULL(product.HSNSAC, ''))) = 1) THEN 1 ELSE 0 END as ProdType");
                }
                else
                {
                    // Without the HSN setting, the flag is 1 only when the product's iProductType
                    // is 1.
                    strSQL.AppendFormat("SELECT DISTINCT CASE WHEN (product.iProductType = 1) THEN 1 ELSE 0 END as ProdType");
                }
                strSQL.AppendFormat(" FROM tCore_Header_{0} header", iYearId);
                strSQL.AppendFormat(" JOIN tCore_Data_{0} data ON data.iHeaderId = header.iHeaderId", iYearId);
                strSQL.AppendFormat(" JOIN tCore_Indta_{0} indta ON indta.iBodyId = data.iBodyId", iYearId);
                strSQL.AppendFormat(" JOIN vmCore_Product product ON product.iMasterId = indta.iProduct", iYearId);
                // The voucher number is quoted with single quotes doubled, the same way as in
                // GetNilNonGSTExempt.
                strSQL.AppendFormat(" WHERE header.iVoucherType = {0} AND header.sVoucherNo = '{1}'", iVType, (sVoucherNo ?? string.Empty).Replace("'", "''"));

                string sSQLheader = strSQL.ToString();

                DataSet dsLed = _BLReg.GetData(sSQLheader, ref sError, iCompanyId);

                // Logic for Headers
                if (dsLed != null)
                {
                    // As above, Tables[0] is read directly. If it is missing, the catch logs the
                    // error and an empty list is returned.
                    if (dsLed.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < dsLed.Tables[0].Rows.Count; i++)
                        {
                            lstItm.Add(Convert.ToInt32(dsLed.Tables[0].Rows[i]["ProdType"]));
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetProductsType -  " + Ex.Message);

            }
            return lstItm;
        }

    }
}
