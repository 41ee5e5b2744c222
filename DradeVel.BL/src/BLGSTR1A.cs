/*
 * Builds SQL over the voucher header, line, tax and account tables for voucher types 3328 and
 * 3332, and returns the results either as report objects or as raw DataTables. GetSEDatesQry turns
 * a month-and-year string into an inclusive integer date range, and GetTagQry builds an optional
 * tag condition. Both are spliced into the WHERE clause of the list-returning methods. Every query
 * runs through the shared BL_Registry instance for the given company id, and stored integer dates
 * are turned back into display text through the shared BL_DateTime instance. Failures are written
 * to Focus8GSTBL.log, and the list and table methods report exceptions through the ref error
 * string and return null.
 */
namespace DradeVel.BL
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Focus.Common.DataStructs;
    using DradeVel.DataStructs;
    using Focus.TranSettings.BL;
    using System.Linq;
    using System.Web;
    using System.Globalization;
    /// <summary>
    /// Apart from the two helper objects below, the class keeps no fields, so each call builds its
    /// query and result from its arguments alone.
    /// </summary>
    public class BLGSTR1A
    {
        /// <summary>
        /// Converts between date strings, Date values and the integers stored in h.iDate; it is
        /// used both to build the query range and to format each voucher date for display.
        /// </summary>
        BL_DateTime objBLDt = new BL_DateTime();
        /// <summary>
        /// Runs the SQL text against the database of the company given by iCompId, returning a
        /// DataSet or null and passing a message back through its ref argument.
        /// </summary>
        BL_Registry objBLReg = new BL_Registry();
        /// <summary>
        /// Turns text such as "March2024" into the first and last day of that month as stored
        /// integer dates, joined by " and " so the result can follow a SQL BETWEEN.
        /// </summary>
        public string GetSEDatesQry(string sDate)
        {
            string sDateQry = string.Empty;
            try
            {
                // The last four characters are the year. Math.Max stops Substring and Remove from
                // getting a negative index on input shorter than four characters. In that case the
                // month part becomes empty, ParseExact throws, and the catch returns an empty
                // string.
                int iYear = Convert.ToInt32(sDate.Substring(Math.Max(0, sDate.Length - 4)));
                // The month must be a full month name in the current culture; "March" under an
                // English culture gives 3, and any other text throws.
                int iMonth = DateTime.ParseExact(sDate.Remove(Math.Max(0, sDate.Length - 4)), "MMMM", System.Globalization.CultureInfo.CurrentCulture).Month;
                // The last day accounts for leap years: February 2024 gives 29 and February 2023
                // gives 28.
                int iSEDate = DateTime.DaysInMonth(iYear, iMonth);
                // Day, month and year are joined with no zero padding, e.g. "01-3-2024" and later
                // "31-3-2024", so StringToDate has to accept single-digit months.
                string sFDate = "01-" + iMonth.ToString() + "-" + iYear.ToString();
                Date FDate = objBLDt.StringToDate(sFDate);
                int iFDate = objBLDt.DateToInt(FDate);

                string sEDate = iSEDate.ToString() + "-" + iMonth.ToString() + "-" + iYear.ToString();
                Date EDate = objBLDt.StringToDate(sEDate);
                int iEDate = objBLDt.DateToInt(EDate);

                // For "March2024" this yields the integer for 1 March and the integer for 31
                // March; because BETWEEN is inclusive, vouchers on both end days are included.
                sDateQry = iFDate.ToString() + " and " + iEDate.ToString();
               

            }
            catch (Exception exc)
            {
                // The returned text stays empty after any failure, so callers must check it before
                // placing it after "between" in a query.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1A] GetSEDatesQry : " + exc.Message);
            }
            return sDateQry;
        }

        /// <summary>
        /// Returns one report row per voucher line of type 3328. sSEDate must be the text from
        /// GetSEDatesQry, and sTagQry the text from GetTagQry. sCustFilterQry is added unchanged
        /// right after the date range, so it must be empty or begin with its own connector such as
        /// " and ".
        /// </summary>
        public List<MainGSTR1AReport> GetDradeVelR1AData(int iCompId, string sSEDate, int itag, string sTagQry, string sCustFilterQry, ref string strError)
        {
            string sErrMsg = string.Empty;
            List<MainGSTR1AReport> objlistinvoice = new List<MainGSTR1AReport>();
            MainGSTR1AReport mainGSTR1A = new MainGSTR1AReport();

            try
            {
                // Inner joins drop any line that lacks a tax row, header status row, account or
                // product record. Status codes 1 to 3 and business types 0 to 4 are mapped to the
                // labels shown here; any other code gives NULL.
                string sQry = @"select cv.sName as Vouchertype,h.sVoucherNo as VNo,h.iDate as VDate,TIN.mGross as InvValue,
                                CASE WHEN THD.SIStatus = Null THEN '' when THD.SIStatus = 1 THEN 'Un-Synced' when THD.SIStatus = 2 THEN 'Synced' when THD.SIStatus = 3 THEN 'Filed' END  as Status,
                                CASE WHEN ua.BusinessTypes=0 THEN '' WHEN ua.BusinessTypes=1 THEN 'B2B' WHEN ua.BusinessTypes=2 THEN 'B2C'  WHEN ua.BusinessTypes=3 THEN 'EXP'
                                WHEN ua.BusinessTypes=4 THEN 'IMP' END as BusinessTypes,
                                TBD.CGST as CGST,TBD.SGST as SGST,TBD.IGST as IGST,TBD.Cess as Cess,a.sName as CustomerVendor,ua.GSTIN as GSTIN,
                                (TBD.CGST +TBD.SGST +TBD.IGST+TBD.Cess) as TaxableValue 
                                from tCore_Header_0 h 
                                Inner Join cCore_Vouchers_0 cv on h.iVouchertype=cv.iVoucherType 
                                Inner Join tCore_Data_0 d on d.iHeaderId=h.iHeaderId
                                Inner join tCore_indta_0 TIN on TIN.iBodyId=d.iBodyId 
                                Inner join tCore_HeaderData3328_0 THD on THD.iHeaderId=h.iHeaderId
                                Inner join tCore_Data3328_0 TBD on TBD.iBodyId=d.iBodyId
                                Inner join vmCore_Account a on a.iMasteriD=d.iBookNo
                                Inner join muCore_Account ua on ua.iMasterid=a.iMasterId
                                Inner Join muCore_Product up on up.iMasterId=TIN.iProduct ";
                // Order matters: the range must follow "between" directly, and the custom filter
                // is appended after it before the tag condition.
                sQry = sQry + " where h.iVoucherType = 3328 and h.iDate between " + sSEDate + " " + sCustFilterQry + " ";

                // GetTagQry returns a single space when no tag is chosen; that trims to empty, so
                // nothing is added. A chosen tag adds text such as " and d.iFaTag  = 5 ".
                sQry += sTagQry.Trim() != "" ? " and " + sTagQry.Trim() + " " : "";

                


                // If GetData returns null, the method skips the loop and returns the empty list
                // without logging.
                DataSet dataSet = objBLReg.GetData(sQry, ref sErrMsg, iCompId);
                if (dataSet != null)
                {
                    // With zero rows, whatever message GetData set is logged, and the empty list
                    // is still returned.
                    if (dataSet.Tables[0].Rows.Count > 0)
                    {
                        for (int n = 0; n < dataSet.Tables[0].Rows.Count; n++)
                        {
                            mainGSTR1A = new MainGSTR1AReport();
                            mainGSTR1A.VType = Convert.ToString(dataSet.Tables[0].Rows[n]["VoucherType"]);
                            mainGSTR1A.VNo = Convert.ToString(dataSet.Tables[0].Rows[n]["VNo"]);
                            
                            // iDate is stored as an integer; it goes through IntToDate, and the
                            // Date's own ToString supplies the display text.
                            int iVDate = Convert.ToInt32(dataSet.Tables[0].Rows[n]["VDate"]);
                            Date objDate = objBLDt.IntToDate(iVDate);
                            mainGSTR1A.VDate = objDate.ToString();

                            mainGSTR1A.GSTIN = Convert.ToString(dataSet.Tables[0].Rows[n]["GSTIN"]);
                            mainGSTR1A.CustomerVendor = Convert.ToString(dataSet.Tables[0].Rows[n]["CustomerVendor"]);
                            mainGSTR1A.BusinessType = Convert.ToString(dataSet.Tables[0].Rows[n]["BusinessTypes"]);
                            mainGSTR1A.InvValue = Convert.ToDecimal(dataSet.Tables[0].Rows[n]["InvValue"]);
                            mainGSTR1A.Status = Convert.ToString(dataSet.Tables[0].Rows[n]["Status"]);
                            mainGSTR1A.CGST = Convert.ToDecimal(dataSet.Tables[0].Rows[n]["CGST"]);
                            mainGSTR1A.SGST = Convert.ToDecimal(dataSet.Tables[0].Rows[n]["SGST"]);
                            mainGSTR1A.IGST = Convert.ToDecimal(dataSet.Tables[0].Rows[n]["IGST"]);
                            mainGSTR1A.Cess = Convert.ToDecimal(dataSet.Tables[0].Rows[n]["Cess"]);
                            // TaxAmount is summed in code, e.g. CGST 9 + SGST 9 + IGST 0 + Cess 0
                            // = 18. TaxableValue is read from the query, which adds the same four
                            // columns.
                            mainGSTR1A.TaxAmount = mainGSTR1A.CGST + mainGSTR1A.SGST + mainGSTR1A.IGST + mainGSTR1A.Cess;
                            mainGSTR1A.TaxableValue = Convert.ToDecimal(dataSet.Tables[0].Rows[n]["TaxableValue"]);
                            objlistinvoice.Add(mainGSTR1A);
                        }
                    }
                    else
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1A] GetDradeVelR1AData : GetData - " + sErrMsg);
                    }

                }
                return objlistinvoice;
            }
            catch (Exception exc)
            {
                // Any exception, including Convert.ToDecimal or Convert.ToInt32 throwing on a NULL
                // column, discards the rows built so far: strError gets the message and null is
                // returned.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1A] GetDradeVelR1AData : " + exc.Message);
                strError = exc.Message;
                return null;
            }

        }

        /// <summary>
        /// Returns one row per voucher of type 3332, grouped by voucher name, number, date, status,
        /// account and GSTIN, with amounts summed over its lines. BusinessType is fixed to "B2B",
        /// and no tag condition is applied.
        /// </summary>
        public List<MainGSTR1AReport> GetGSTR1AData(int iCompId, string sSEDate, string sCustFilterQry, ref string strError)
        {
            string sErrMsg = string.Empty;
            List<MainGSTR1AReport> objlistinvoice = new List<MainGSTR1AReport>();
            MainGSTR1AReport mainGSTR1A = new MainGSTR1AReport();

            try
            {
                // Status codes 4 to 7 map to the single letters shown; the same rule applies to
                // sCustFilterQry as in GetDradeVelR1AData, since it follows the range and precedes
                // "group by".
                string sQry = @"select cv.sName as Vouchertype,h.sVoucherNo as VNo,h.iDate as VDate,sum(TIN.mGross) as InvValue,
                                    CASE WHEN THD.SIStatus = Null THEN '' when THD.SIStatus = 1 THEN 'Un-Synced' when THD.SIStatus = 2 THEN 'Synced' when THD.SIStatus = 3 THEN 'Filed' 
                                    when THD.SIStatus = 4 THEN 'A' when THD.SIStatus = 5 THEN 'R' when THD.SIStatus = 6 THEN 'M' when THD.SIStatus = 7 THEN 'N' END  as Status,
                                    'B2B' as BusinessTypes,sum(TBD.CGST) as CGST,sum(TBD.SGST) as SGST,sum(TBD.IGST) as IGST,sum(TBD.Cess) as Cess,a.sName as CustomerVendor,ua.GSTIN as GSTIN,
                                    sum(TBD.CGST +TBD.SGST +TBD.IGST+TBD.Cess) as TaxableValue 
                                     from tCore_Header_0 h 
                                    Join cCore_Vouchers_0 cv on h.iVouchertype=cv.iVoucherType 
                                    Join tCore_Data_0 d on d.iHeaderId=h.iHeaderId
                                    join tCore_indta_0 TIN on TIN.iBodyId=d.iBodyId 
                                    join tCore_HeaderData3332_0 THD on THD.iHeaderId=h.iHeaderId
                                    join tCore_Data3332_0 TBD on TBD.iBodyId=d.iBodyId
                                    join vmCore_Account a on a.iMasteriD=d.iBookNo
                                    join muCore_Account ua on ua.iMasterid=a.iMasterId
                                    Inner Join muCore_Product up on up.iMasterId=TIN.iProduct
                                    where h.iVoucherType=3332 and h.iDate between  " + sSEDate + " " + sCustFilterQry + " group by cv.sName,h.sVoucherNo,h.iDate,THD.SIStatus,a.sName,ua.GSTIN";
                // Here a null DataSet is logged, while zero rows simply return the empty list.
                DataSet dataSet = objBLReg.GetData(sQry, ref sErrMsg, iCompId);
                if (dataSet != null)
                {
                    if (dataSet.Tables[0].Rows.Count > 0)
                    {
                        for (int n = 0; n < dataSet.Tables[0].Rows.Count; n++)
                        {
                            // Values are per-voucher totals: a voucher with two lines of gross 100
                            // and 50 yields InvValue 150.
                            mainGSTR1A = new MainGSTR1AReport();
                            mainGSTR1A.VType = Convert.ToString(dataSet.Tables[0].Rows[n]["VoucherType"]);
                            mainGSTR1A.VNo = Convert.ToString(dataSet.Tables[0].Rows[n]["VNo"]);
                            
                            int iVDate = Convert.ToInt32(dataSet.Tables[0].Rows[n]["VDate"]);
                            Date objDate = objBLDt.IntToDate(iVDate);
                            mainGSTR1A.VDate = objDate.ToString();

                            mainGSTR1A.GSTIN = Convert.ToString(dataSet.Tables[0].Rows[n]["GSTIN"]);
                            mainGSTR1A.CustomerVendor = Convert.ToString(dataSet.Tables[0].Rows[n]["CustomerVendor"]);
                            mainGSTR1A.BusinessType = Convert.ToString(dataSet.Tables[0].Rows[n]["BusinessTypes"]);
                            mainGSTR1A.InvValue = Convert.ToDecimal(dataSet.Tables[0].Rows[n]["InvValue"]);
                            mainGSTR1A.Status = Convert.ToString(dataSet.Tables[0].Rows[n]["Status"]);
                            mainGSTR1A.CGST = Convert.ToDecimal(dataSet.Tables[0].Rows[n]["CGST"]);
                            mainGSTR1A.SGST = Convert.ToDecimal(dataSet.Tables[0].Rows[n]["SGST"]);
                            mainGSTR1A.IGST = Convert.ToDecimal(dataSet.Tables[0].Rows[n]["IGST"]);
                            mainGSTR1A.Cess = Convert.ToDecimal(dataSet.Tables[0].Rows[n]["Cess"]);
                            mainGSTR1A.TaxAmount = mainGSTR1A.CGST + mainGSTR1A.SGST + mainGSTR1A.IGST + mainGSTR1A.Cess;
                            mainGSTR1A.TaxableValue = Convert.ToDecimal(dataSet.Tables[0].Rows[n]["TaxableValue"]);
                            objlistinvoice.Add(mainGSTR1A);
                        }
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1A] GetGSTR1AData : GetData - " + sErrMsg);
                }
                return objlistinvoice;
            }
            catch (Exception exc)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1A] GetGSTR1AData : " + exc.Message);
                strError = exc.Message;
                return null;
            }

        }

        /// <summary>
        /// Returns the raw line-level table for voucher type 3332 over all dates, including item
        /// name and HSN/SAC code. On success it returns that table; otherwise strError is set and
        /// null is returned.
        /// </summary>
        public DataTable GetGSTR1A(int iCompId, ref string strError)
        {
            string sErrMsg = string.Empty;
            DataTable dt = new DataTable();
            try
            {
                // Sorting by length before text gives a numeric-like order for voucher numbers:
                // "9" comes before "10", whereas plain text order would put "10" first.
                string sQry = @"Select cv.sName as Vtype, h.sVoucherNo as VNo, h.iDate as VDate,  
                                ua.GSTIN as GSTIN, a.sName as CustomerVendor,p.sName Item,up.hsn_sc as HSNSAC,
                                CASE WHEN ua.BusinessTypes = Null THEN '' when ua.BusinessTypes= 0 THEN '' when ua.BusinessTypes = 1 THEN 'B2B' 
                                when ua.BusinessTypes = 2 THEN 'B2C' when ua.BusinessTypes = 3 THEN 'EXP' when ua.BusinessTypes = 4 THEN 'IMP' END  as BusinessTypes, 
                                TIN.mGross as InvValue,TBD.CGST as CGST,TBD.SGST as SGST,TBD.IGST as IGST,TBD.Cess as Cess,(TBD.CGST +TBD.SGST +TBD.IGST+TBD.Cess) as TaxableValue 
                                from  tCore_Header_0 h 
                                Join cCore_Vouchers_0 cv on h.iVouchertype=cv.iVoucherType 
                                Join tCore_Data_0 d on d.iHeaderId=h.iHeaderId
                                join tCore_indta_0 TIN on TIN.iBodyId=d.iBodyId 
                                join tCore_Data3332_0 TBD on TBD.iBodyId=d.iBodyId
                                join vmCore_Account a on a.iMasteriD=d.iBookNo
                                join muCore_Account ua on ua.iMasterid=a.iMasterId
                                Inner Join mCore_Product p on p.iMasterId=TIN.iProduct
                                Inner Join muCore_Product up on up.iMasterId=TIN.iProduct
                                where   h.iVoucherType=3332 
                                order by h.iVoucherType,len(h.sVoucherNo),h.sVoucherNo";
                DataSet dataSet = objBLReg.GetData(sQry, ref sErrMsg, iCompId);
                if (dataSet != null)
                {
                    // Only the first table of the DataSet is returned; an empty table is a normal
                    // result.
                    dt = dataSet.Tables[0];
                }
                else
                {
                    strError = sErrMsg;
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1A] GetGSTR1A : GetData - " + sErrMsg);
                    return null;
                }
                return dt;
            }
            catch (Exception exc)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1A] GetGSTR1A : " + exc.Message);
                strError = exc.Message;
                return null;
            }

        }

        /// <summary>
        /// Same columns, sort order and error handling as GetGSTR1A, but for voucher type 3328,
        /// with tax amounts taken from tCore_Data3328_0.
        /// </summary>
        public DataTable GetFocus(int iCompId, ref string strError)
        {
            string sErrMsg = string.Empty;
            DataTable dt = new DataTable();
            try
            {
                string sQry = @"Select cv.sName as Vtype, h.sVoucherNo as VNo, h.iDate as VDate,  
                                ua.GSTIN as GSTIN, a.sName as CustomerVendor,p.sName Item,up.hsn_sc as HSNSAC,
                                CASE WHEN ua.BusinessTypes = Null THEN '' when ua.BusinessTypes= 0 THEN '' when ua.BusinessTypes = 1 THEN 'B2B' 
                                when ua.BusinessTypes = 2 THEN 'B2C' when ua.BusinessTypes = 3 THEN 'EXP' when ua.BusinessTypes = 4 THEN 'IMP' END  as BusinessTypes, 
                                TIN.mGross as InvValue,TBD.CGST as CGST,TBD.SGST as SGST,TBD.IGST as IGST,TBD.Cess as Cess,(TBD.CGST +TBD.SGST +TBD.IGST+TBD.Cess) as TaxableValue 
                                from  tCore_Header_0 h 
                                Join cCore_Vouchers_0 cv on h.iVouchertype=cv.iVoucherType 
                                Join tCore_Data_0 d on d.iHeaderId=h.iHeaderId
                                join tCore_indta_0 TIN on TIN.iBodyId=d.iBodyId 
                                join tCore_Data3328_0 TBD on TBD.iBodyId=d.iBodyId
                                join vmCore_Account a on a.iMasteriD=d.iBookNo
                                join muCore_Account ua on ua.iMasterid=a.iMasterId
                                Inner Join mCore_Product p on p.iMasterId=TIN.iProduct
                                Inner Join muCore_Product up on up.iMasterId=TIN.iProduct
                                where   h.iVoucherType=3328 
                                order by h.iVoucherType,len(h.sVoucherNo),h.sVoucherNo";
                DataSet dataSet = objBLReg.GetData(sQry, ref sErrMsg, iCompId);
                if (dataSet != null)
                {
                    dt = dataSet.Tables[0];
                }
                else
                {
                    strError = sErrMsg;
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1A] GetFocus : GetData - " + sErrMsg);
                    return null;
                }
                return dt;
            }
            catch (Exception exc)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1A] GetFocus : " + exc.Message);
                strError = exc.Message;
                return null;
            }

        }


        /// <summary>
        /// Builds the tag condition used by GetDradeVelR1AData. Any iTag of 0 or more filters
        /// d.iFaTag by iTagValue, e.g. iTag 0 and iTagValue 5 give " d.iFaTag  = 5 ". A negative
        /// iTag gives a single space. No leading "and" is included, because the caller adds it.
        /// </summary>
        public string GetTagQry(int iTag, int iTagValue)
        {
            string sTagQry = string.Empty;
            try
            {
                sTagQry = " " + (iTag > -1 ? "d.iFaTag  = " + iTagValue.ToString() + " " : "");

            }
            catch (Exception exc)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1A] GetTagQry : " + exc.Message);
            }
            return sTagQry;
        }
    }
}
