/*
 * Reads GST new-return data from stored procedures, saves and reloads a form grid, and writes
 * portal upload JSON files. The query methods build EXEC or SELECT text, run it through objBLReg
 * for a company id, map the result tables onto typed lists with objBLgen.ConvertToList, and return
 * null on failure. SaveGSTNormalForm sends the grid rows as one XML literal, and
 * GetNGREditFieldData reads rows back by form type, period and tag. The three Generate methods
 * build schema objects section by section from in-memory lists, serialize them with
 * JavaScriptSerializer and overwrite the target file. Every database call passes the instance
 * field sError by reference.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Xml.Linq;
using TelsaRix.Schema;
using TelsaRix.Schema.Models.NewReturns;

namespace DradeVel.BL
{
    /// <summary>
    /// Apart from the two helper objects and sError, the class keeps no state between calls, so one
    /// instance can serve several calls in turn. No method clears sError when it starts. After a
    /// call, the field holds whatever the helper call or the last catch block put there.
    /// </summary>
    public class BLNewGSTReturn
    {
        #region GSTR2Returns
        /// <summary>
        /// Every database call in this class goes through this object. GetData returns result sets
        /// and GetExecute runs the save. Each call receives the company id and sError by reference.
        /// </summary>
        private BL_Registry objBLReg = new BL_Registry();
        /// <summary>
        /// Only its generic ConvertToList is used here. It turns one DataTable into a List of the
        /// requested row type, and every list in the returned tuples and in the edit data comes
        /// from it.
        /// </summary>
        private BL_General objBLgen = new BL_General();
        /// <summary>
        /// Shared error text. The helper calls receive it by ref and the catch blocks assign
        /// ex.Message to it. SaveGSTNormalForm and GetNGREditFieldData copy it into the caller's
        /// strError when a call fails.
        /// </summary>
        private string sError = string.Empty;

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal in the query
        /// strings built below. A null input returns null, and concatenating null adds nothing, so
        /// it becomes ''.
        /// </summary>
        private static string SqlText(string sValue)
        {
            // For example, A'B becomes A''B, which SQL Server reads back as the single value A'B
            // inside the quoted literal. Every other character passes through unchanged.
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Runs pGST_NGR_GetANX1Data and maps its first five result sets, in order, onto the five
        /// tuple items. The procedure must return at least five tables; the count check below only
        /// proves there is one.
        /// </summary>
        public Tuple<List<Annexure1TableSummary>, List<ExclusionData>, List<Annexure1Summary>,List<Annexure1TableSummary>,List<Annexure1TableSummary>> GetANX1ANX2Data(int iCompId,int iTypeofReturn,int iAnnexure,int iReportType,int iTypeofTaxpayer, int iTag, int iTagMasterId ,string sDate, int iPrefPOSCode, int iShipAddIsASeperateMaster, ref string strError)
        {
            DataTable dtbl = new DataTable();
            // Everything from building the query to mapping the tables is inside this try. A
            // thrown GetData, a missing table and any exception from ConvertToList therefore all
            // end in the same null return.
            try
            {
                // Integers are written into the query directly. sDate is quoted and escaped
                // through SqlText, and iTagMasterId is sent as a quoted string. The year comes
                // from GetiYearID rather than from a parameter.
                string strSearchQuery = "EXEC [pGST_NGR_GetANX1Data] @iTypeofReturn = " + iTypeofReturn.ToString() + ",@iAnnexure = " + iAnnexure.ToString() + ",@iReportType = " + iReportType.ToString() + ",@iTypeofTaxpayer = " + iTypeofTaxpayer.ToString() + ",@iYearId =" + GetiYearID.iYearID + ",@iTag=" + iTag.ToString() + ",@iTagMasterId='"+ iTagMasterId.ToString()+ "',@sDate='"+ SqlText(sDate) + "',@iPrefPOSCode="+ iPrefPOSCode.ToString() + ",@iShipAddIsASeperateMaster="+ iShipAddIsASeperateMaster.ToString();
                // iCompId only chooses the target for GetData and is not part of the query text.
                // sError goes by reference, so the helper's message is there for the log line in
                // the else branch.
                DataSet dsP = objBLReg.GetData(strSearchQuery, ref sError, iCompId);

                // A null DataSet or one with no tables means GetData failed. GetData has already
                // put its message into the sError field, which is logged here.
                if (dsP != null && dsP.Tables.Count > 0)
                {
                    // Tables are read by position. Table 0 goes to Item1, table 1 to Item2 as
                    // exclusion data, table 2 to Item3 as the summary, and tables 3 and 4 to Item4
                    // and Item5. If the procedure returns, say, three tables, Tables[3] throws
                    // IndexOutOfRangeException. The catch below logs it and the method returns
                    // null, the same result as a failed query.
                    Tuple<List<Annexure1TableSummary>, List<ExclusionData>, List<Annexure1Summary>, List<Annexure1TableSummary>, List<Annexure1TableSummary>> tuple = new Tuple<List<Annexure1TableSummary>, List<ExclusionData>, List<Annexure1Summary>, List<Annexure1TableSummary>, List<Annexure1TableSummary>>(objBLgen.ConvertToList<Annexure1TableSummary>(dsP.Tables[0]), objBLgen.ConvertToList<ExclusionData>(dsP.Tables[1]), objBLgen.ConvertToList<Annexure1Summary>(dsP.Tables[2]), objBLgen.ConvertToList<Annexure1TableSummary>(dsP.Tables[3]), objBLgen.ConvertToList<Annexure1TableSummary>(dsP.Tables[4]));

                    return tuple;
                }
                else
                {
                    // On failure the method returns null. Callers must test for null before
                    // reading any tuple item.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLNewGSTReturn] GetANX1ANX2Data Query: " + sError);
                    return null;
                }
            }
            catch (Exception ex)
            {
                // The log text of an exception has no Query: marker. That separates it in the log
                // from a failed GetData, which the else branch handles.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLNewGSTReturn] GetANX1ANX2Data : " + ex.Message);
                // From here on the shared field holds the exception text, replacing any message
                // GetData may have written.
                sError = ex.Message;
                // Null is the only failure signal, so the return value cannot tell an exception
                // from a failed query.
                return null;
            }
        }

        /// <summary>
        /// Same shape as GetANX1ANX2Data, but it calls pGST_NGR_GetANX1ReturnsData. Five result
        /// sets are expected in the same order.
        /// </summary>
        public Tuple<List<Annexure1TableSummary>, List<ExclusionData>, List<Annexure1Summary>, List<Annexure1TableSummary>, List<Annexure1TableSummary>> GetANX1ANX2ReturnsData(int iCompId, int iTypeofReturn, int iAnnexure, int iReportType, int iTypeofTaxpayer, int iTag, int iTagMasterId, string sDate, int iPrefPOSCode, int iShipAddIsASeperateMaster, ref string strError)
        {
            DataTable dtbl = new DataTable();
            try
            {
                // The parameter list is identical to the query in GetANX1ANX2Data; only the
                // procedure name differs. If either procedure gains a required parameter, its EXEC
                // text must change too or the call fails. The year id is read from GetiYearID when
                // the method runs.
                string strSearchQuery = "EXEC [pGST_NGR_GetANX1ReturnsData] @iTypeofReturn = " + iTypeofReturn.ToString() + ",@iAnnexure = " + iAnnexure.ToString() + ",@iReportType = " + iReportType.ToString() + ",@iTypeofTaxpayer = " + iTypeofTaxpayer.ToString() + ",@iYearId =" + GetiYearID.iYearID + ",@iTag=" + iTag.ToString() + ",@iTagMasterId='" + iTagMasterId.ToString() + "',@sDate='" + SqlText(sDate) + "',@iPrefPOSCode=" + iPrefPOSCode.ToString() + ",@iShipAddIsASeperateMaster=" + iShipAddIsASeperateMaster.ToString();
                DataSet dsP = objBLReg.GetData(strSearchQuery, ref sError, iCompId);

                // As in GetANX1ANX2Data, one table is enough to pass this test. The five indexed
                // reads in the next statement are what require all five result sets.
                if (dsP != null && dsP.Tables.Count > 0)
                {
                    // The mapping by position is the same as in GetANX1ANX2Data. Result sets after
                    // the fifth, if any, are loaded into the DataSet but never mapped.
                    Tuple<List<Annexure1TableSummary>, List<ExclusionData>, List<Annexure1Summary>, List<Annexure1TableSummary>, List<Annexure1TableSummary>> tuple = new Tuple<List<Annexure1TableSummary>, List<ExclusionData>, List<Annexure1Summary>, List<Annexure1TableSummary>, List<Annexure1TableSummary>>(objBLgen.ConvertToList<Annexure1TableSummary>(dsP.Tables[0]), objBLgen.ConvertToList<ExclusionData>(dsP.Tables[1]), objBLgen.ConvertToList<Annexure1Summary>(dsP.Tables[2]), objBLgen.ConvertToList<Annexure1TableSummary>(dsP.Tables[3]), objBLgen.ConvertToList<Annexure1TableSummary>(dsP.Tables[4]));

                    return tuple;
                }
                else
                {
                    // The log entry carries this method's own name, so failures of the two
                    // procedures can be told apart in the shared Focus8GSTBL.log file.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLNewGSTReturn] GetANX1ANX2ReturnsData Query: " + sError);
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLNewGSTReturn] GetANX1ANX2ReturnsData : " + ex.Message);
                sError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Reads the same procedure as GetANX1ANX2Data but maps only the first three result sets.
        /// Any further tables are ignored.
        /// </summary>
        public Tuple<List<Annexure1TableSummary>, List<ExclusionData>, List<Annexure1Summary>> GetGSTNormalData(int iCompId, int iTypeofReturn, int iAnnexure, int iReportType, int iTypeofTaxpayer, int iTag, int iTagMasterId, string sDate, int iPrefPOSCode, int iShipAddIsASeperateMaster, ref string strError)
        {
            DataTable dtbl = new DataTable();
            try
            {
                // Same procedure and parameters as GetANX1ANX2Data. The two methods differ only in
                // how many of the returned tables they map.
                string strSearchQuery = "EXEC [pGST_NGR_GetANX1Data] @iTypeofReturn = " + iTypeofReturn.ToString() + ",@iAnnexure = " + iAnnexure.ToString() + ",@iReportType = " + iReportType.ToString() + ",@iTypeofTaxpayer = " + iTypeofTaxpayer.ToString() + ",@iYearId =" + GetiYearID.iYearID + ",@iTag=" + iTag.ToString() + ",@iTagMasterId='" + iTagMasterId.ToString() + "',@sDate='" + SqlText(sDate) + "',@iPrefPOSCode=" + iPrefPOSCode.ToString() + ",@iShipAddIsASeperateMaster=" + iShipAddIsASeperateMaster.ToString();
                DataSet dsP = objBLReg.GetData(strSearchQuery, ref sError, iCompId);

                // A DataSet with one or two tables passes this test. Tables[1] or Tables[2] then
                // throws inside the try, and the method returns null.
                if (dsP != null && dsP.Tables.Count > 0)
                {
                    // Only tables 0 to 2 are mapped. A procedure that returns exactly three result
                    // sets works here, but the same procedure makes GetANX1ANX2Data return null,
                    // because that method also indexes tables 3 and 4.
                    Tuple<List<Annexure1TableSummary>, List<ExclusionData>, List<Annexure1Summary>> tuple = new Tuple<List<Annexure1TableSummary>, List<ExclusionData>, List<Annexure1Summary>>(objBLgen.ConvertToList<Annexure1TableSummary>(dsP.Tables[0]), objBLgen.ConvertToList<ExclusionData>(dsP.Tables[1]), objBLgen.ConvertToList<Annexure1Summary>(dsP.Tables[2]));

                    return tuple;
                }
                else
                {
                    // A null or table-less DataSet is logged with whatever message GetData left in
                    // sError, and the caller receives null.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLNewGSTReturn] GetGSTNormalData Query: " + sError);
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLNewGSTReturn] GetGSTNormalData : " + ex.Message);
                sError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Three-table counterpart of GetANX1ANX2ReturnsData, using pGST_NGR_GetANX1ReturnsData.
        /// </summary>
        public Tuple<List<Annexure1TableSummary>, List<ExclusionData>, List<Annexure1Summary>> GetGSTNormalReturnsData(int iCompId, int iTypeofReturn, int iAnnexure, int iReportType, int iTypeofTaxpayer, int iTag, int iTagMasterId, string sDate, int iPrefPOSCode, int iShipAddIsASeperateMaster, ref string strError)
        {
            DataTable dtbl = new DataTable();
            try
            {
                // Same parameters as the other three queries, sent to the returns-data procedure.
                // The result has the three-table shape of GetGSTNormalData.
                string strSearchQuery = "EXEC [pGST_NGR_GetANX1ReturnsData] @iTypeofReturn = " + iTypeofReturn.ToString() + ",@iAnnexure = " + iAnnexure.ToString() + ",@iReportType = " + iReportType.ToString() + ",@iTypeofTaxpayer = " + iTypeofTaxpayer.ToString() + ",@iYearId =" + GetiYearID.iYearID + ",@iTag=" + iTag.ToString() + ",@iTagMasterId='" + iTagMasterId.ToString() + "',@sDate='" + SqlText(sDate) + "',@iPrefPOSCode=" + iPrefPOSCode.ToString() + ",@iShipAddIsASeperateMaster=" + iShipAddIsASeperateMaster.ToString();
                DataSet dsP = objBLReg.GetData(strSearchQuery, ref sError, iCompId);

                if (dsP != null && dsP.Tables.Count > 0)
                {
                    // Tables 0, 1 and 2 feed Item1, Item2 and Item3 in that order. If the
                    // procedure reorders its result sets, each table is mapped into a different
                    // list.
                    Tuple<List<Annexure1TableSummary>, List<ExclusionData>, List<Annexure1Summary>> tuple = new Tuple<List<Annexure1TableSummary>, List<ExclusionData>, List<Annexure1Summary>>(objBLgen.ConvertToList<Annexure1TableSummary>(dsP.Tables[0]), objBLgen.ConvertToList<ExclusionData>(dsP.Tables[1]), objBLgen.ConvertToList<Annexure1Summary>(dsP.Tables[2]));

                    return tuple;
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLNewGSTReturn] GetGSTNormalReturnsData Query: " + sError);
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLNewGSTReturn] GetGSTNormalReturnsData : " + ex.Message);
                sError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Loads receipts and payments data from pGST_NGR_GetReceiptsPaymentsData into the same
        /// three-list shape as GetGSTNormalData, and returns null on failure. It takes no
        /// iShipAddIsASeperateMaster argument, and its query sends no such parameter.
        /// </summary>
        public Tuple<List<Annexure1TableSummary>, List<ExclusionData>, List<Annexure1Summary>> GetGSTAdvancesAdjustmentsData(int iCompId, int iTypeofReturn, int iAnnexure, int iReportType, int iTypeofTaxpayer, int iTag, int iTagMasterId, string sDate, int iPrefPOSCode, ref string strError)
        {
            DataTable dtbl = new DataTable();
            try
            {
                // The parameter list ends at @iPrefPOSCode. Integer arguments are written as bare
                // digits, while iTagMasterId and sDate are quoted, as in the other queries.
                string strSearchQuery = "EXEC [pGST_NGR_GetReceiptsPaymentsData] @iTypeofReturn = " + iTypeofReturn.ToString() + ",@iAnnexure = " + iAnnexure.ToString() + ",@iReportType = " + iReportType.ToString() + ",@iTypeofTaxpayer = " + iTypeofTaxpayer.ToString() + ",@iYearId =" + GetiYearID.iYearID + ",@iTag=" + iTag.ToString() + ",@iTagMasterId='" + iTagMasterId.ToString() + "',@sDate='" + SqlText(sDate) + "',@iPrefPOSCode=" + iPrefPOSCode.ToString();
                DataSet dsP = objBLReg.GetData(strSearchQuery, ref sError, iCompId);

                // Only a null DataSet or one with zero tables takes the else branch. A DataSet
                // with one or two tables fails on indexing and ends in the catch.
                if (dsP != null && dsP.Tables.Count > 0)
                {
                    // Tables 0 to 2 are mapped by position, as in GetGSTNormalData, so the
                    // procedure's result sets must come back in that order.
                    Tuple<List<Annexure1TableSummary>, List<ExclusionData>, List<Annexure1Summary>> tuple = new Tuple<List<Annexure1TableSummary>, List<ExclusionData>, List<Annexure1Summary>>(objBLgen.ConvertToList<Annexure1TableSummary>(dsP.Tables[0]), objBLgen.ConvertToList<ExclusionData>(dsP.Tables[1]), objBLgen.ConvertToList<Annexure1Summary>(dsP.Tables[2]));

                    return tuple;
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLNewGSTReturn] GetGSTAdvancesAdjustmentsData Query: " + sError);
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLNewGSTReturn] GetGSTAdvancesAdjustmentsData : " + ex.Message);
                sError = ex.Message;
                // The message reaches only the log and the sError field before null is returned.
                return null;
            }
        }

        /// <summary>
        /// Serialises the grid rows to XML and passes them to pGST_NewGSTReturns. It returns the id
        /// the procedure reports, or -1 on any failure, with the message in strError.
        /// </summary>
        public int SaveGSTNormalForm(int iCompId, string sFormType, string sYear, int iTag, long iFromDate, long iToDate, List<DGVGSTNormalForm> lstData, ref string strError)
        {
            // GetExecute overwrites this before it is tested, so the initial 0 is never returned.
            // The method returns either a positive id or -1.
            int ReturnID = 0;
            try
            {
                // objRate holds the whole XML tree. For example, two rows with SNO 1 and 2 become
                // a GSTNormalForm element containing two Table elements with SNO="1" and SNO="2".
                // An empty lstData gives a bare <GSTNormalForm />, which is still sent. A null
                // lstData, or a row whose SNO is null, throws ArgumentNullException while the tree
                // is built, and the catch returns -1.
                XElement objRate;
                // Each row becomes one <Table> element. Blank or null amounts are written as
                // "0.00", so the procedure never receives an empty attribute. Non-blank values are
                // passed through as typed.
                objRate = new XElement("GSTNormalForm",
                                                from NGRData in lstData
                                                select new XElement("Table",
                                                new XAttribute("SNO", NGRData.SNO),
                                                new XAttribute("TaxableValue", string.IsNullOrEmpty(NGRData.TaxableValue) ? "0.00" : NGRData.TaxableValue),
                                                new XAttribute("CGST", string.IsNullOrEmpty(NGRData.CGST) ? "0.00" : NGRData.CGST),
                                                new XAttribute("SGST", string.IsNullOrEmpty(NGRData.SGST) ? "0.00" : NGRData.SGST),
                                                new XAttribute("IGST", string.IsNullOrEmpty(NGRData.IGST) ? "0.00" : NGRData.IGST),
                                                new XAttribute("Cess", string.IsNullOrEmpty(NGRData.Cess) ? "0.00" : NGRData.Cess),
                                                new XAttribute("InterestCGST", string.IsNullOrEmpty(NGRData.InterestCGST) ? "0.00" : NGRData.InterestCGST),
                                                new XAttribute("InterestSGST", string.IsNullOrEmpty(NGRData.InterestSGST) ? "0.00" : NGRData.InterestSGST),
                                                new XAttribute("InterestIGST", string.IsNullOrEmpty(NGRData.InterestIGST) ? "0.00" : NGRData.InterestIGST),
                                                new XAttribute("InterestCess", string.IsNullOrEmpty(NGRData.InterestCess) ? "0.00" : NGRData.InterestCess),
                                                new XAttribute("LateFeeCGST", string.IsNullOrEmpty(NGRData.LateFeeCGST) ? "0.00" : NGRData.LateFeeCGST),
                                                new XAttribute("LateFeeSGST", string.IsNullOrEmpty(NGRData.LateFeeSGST) ? "0.00" : NGRData.LateFeeSGST),
                                                new XAttribute("TaxCess", string.IsNullOrEmpty(NGRData.TaxCess) ? "0.00" : NGRData.TaxCess),
                                                new XAttribute("Interest", string.IsNullOrEmpty(NGRData.Interest) ? "0.00" : NGRData.Interest),
                                                new XAttribute("LateFee", string.IsNullOrEmpty(NGRData.LateFee) ? "0.00" : NGRData.LateFee),
                                                new XAttribute("Tax", string.IsNullOrEmpty(NGRData.Tax) ? "0.00" : NGRData.Tax),
                                                new XAttribute("Penalty", string.IsNullOrEmpty(NGRData.Penalty) ? "0.00" : NGRData.Penalty),
                                                new XAttribute("Fee", string.IsNullOrEmpty(NGRData.Fee) ? "0.00" : NGRData.Fee),
                                                new XAttribute("Other", string.IsNullOrEmpty(NGRData.Other) ? "0.00" : NGRData.Other),
                                                new XAttribute("TaxAlreadyPaidRC", string.IsNullOrEmpty(NGRData.TaxAlreadyPaidRC) ? "0.00" : NGRData.TaxAlreadyPaidRC),
                                                new XAttribute("TaxAlreadyPaidOtherRC", string.IsNullOrEmpty(NGRData.TaxAlreadyPaidOtherRC) ? "0.00" : NGRData.TaxAlreadyPaidOtherRC),
                                                new XAttribute("AdjNegtiveRC", string.IsNullOrEmpty(NGRData.AdjNegtiveRC) ? "0.00" : NGRData.AdjNegtiveRC),
                                                new XAttribute("AdjNegtiveOtherRC", string.IsNullOrEmpty(NGRData.AdjNegtiveOtherRC) ? "0.00" : NGRData.AdjNegtiveOtherRC),
                                                new XAttribute("InvoiceValue", string.IsNullOrEmpty(NGRData.InvoiceValue) ? "0.00" : NGRData.InvoiceValue)
                                                ));

                // The whole XML document is embedded as a quoted literal. SqlText escapes any
                // single quotes it contains so the literal stays closed.
                string strSearchQuery = "EXEC pGST_NewGSTReturns @sFormType = '" + SqlText(sFormType) + "',@sYear= '" + SqlText(sYear) + "',@iFromDatep= " + iFromDate + ",@iToDatep= " + iToDate + ",@iTag = " + iTag + ",@InRateDetails= '" + SqlText(objRate.ToString()) + "', @sErrorMsg =''";

                // The query carries the XML, the escaped form type and year, both date numbers as
                // written, and the tag. GetExecute's int result is taken as the saved id, and any
                // message from it arrives in sError.
                ReturnID = objBLReg.GetExecute(strSearchQuery, ref sError, iCompId);
                // Zero and negative results are both treated as failure. The caller sees -1
                // whatever the procedure returned.
                if (!(ReturnID > 0))
                {
                    // Only this path copies sError to the caller. A failed execution that throws
                    // nothing is not logged, unlike the exception path below.
                    strError = sError;
                    return -1;
                }
                return ReturnID;
            }
            catch (Exception ex)
            {
                // Exceptions from building the XML or from GetExecute are logged here and reach
                // the caller through strError.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLNewGSTReturn] SaveGSTNormalForm : " + ex.Message);
                strError = ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Loads previously saved rows for one form type, period and tag. An empty list means
        /// nothing was saved. Null means the query failed, and strError is set in that case.
        /// </summary>
        public List<DGVGSTNormalForm> GetNGREditFieldData(int iCompId, string sFormType, long iVSDate, long iVEDate, int iTag, ref string strError)
        {
            // On a successful query the mapped list replaces this empty list in full.
            List<DGVGSTNormalForm> lstReturnData = new List<DGVGSTNormalForm>();
            try
            {
                // Every column is selected, and ConvertToList maps the columns onto
                // DGVGSTNormalForm. The dates and the tag are compared as exact integers, so the
                // caller must pass the stored values exactly. A value that differs by one matches
                // nothing and gives an empty list.
                string strSearchQuery = "select * from tGST_NewGSTReturns " +
                                        "where sFormType = '" + SqlText(sFormType) + "' and iFromDate = " + iVSDate + " and iToDate = " + iVEDate + " and iTag = " + iTag;

                DataSet ds = objBLReg.GetData(strSearchQuery, ref sError, iCompId);

                // Only null is checked here. A DataSet with no tables makes Tables[0] throw
                // IndexOutOfRangeException, and the catch turns that into a null return with the
                // exception text in strError.
                if (ds != null)
                {
                    lstReturnData = objBLgen.ConvertToList<DGVGSTNormalForm>(ds.Tables[0]);
                }
                else
                {
                    // A null return with the helper's message in strError means the query failed.
                    // It is distinct from an empty list, which means the query found no saved
                    // rows.
                    strError = sError;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLNewGSTReturn] GetNGREditFieldData : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return lstReturnData;
        }

        /// <summary>
        /// Builds the portal upload JSON and writes it to FileName. TypeofReturn 1 writes the
        /// NormalANX1 layout from sales-side rows. TypeofReturn 2 writes the NormalANX2 layout from
        /// PurB2B, EXPSEZ and DE rows. An empty input list returns false. Any other TypeofReturn
        /// returns true without writing a file. Exceptions are not caught here.
        /// </summary>
        public bool GenerateJsonForAnx1(string sComapnyName, List<Annexure1TableSummary> lstTableSummary, int TypeofReturn,int iPrefPlaceofSupply,string sGSTIN,string FileName,string sRetPrd)
        {
           
            // The list must not be null; Count() is called on it before any other check.
            if (lstTableSummary.Count() > 0)
            {
                // The ANX1 file is built in three stages. Rows are filtered by NRBusinessType and
                // each section is grouped into an intermediate list; those lists are then turned
                // into schema objects; finally the object is serialized and written. GroupBy keeps
                // groups in the order their keys first appear, so the grouped lists follow the
                // input row order, and the previous-row checks in the second stage depend on that
                // order.
                if (TypeofReturn == 1)
                {
                    // Intermediate lists, one per section, typed with the Excel layouts. The JSON
                    // stage below reads only these lists and never lstTableSummary itself.
                    List<ANX1ExcelB2CInvoices> lstANX1B2CInvoices = new List<ANX1ExcelB2CInvoices>();
                    List<ANX1ExcelB2BInvoices> lstANX1B2BInvoices = new List<ANX1ExcelB2BInvoices>();
                    List<ANX1ExcelEXPInvoices> lstANX1EXPInvoices = new List<ANX1ExcelEXPInvoices>();
                    List<ANX1ExcelSEZInvoices> lstANX1SEZInvoices = new List<ANX1ExcelSEZInvoices>();
                    List<ANX1ExcelDEInvoices> lstANX1SDEInvoices = new List<ANX1ExcelDEInvoices>();
                    List<ANX1ExcelREVInvoices> lstANX1REVInvoices = new List<ANX1ExcelREVInvoices>();
                    List<ANX1ExcelIMPSInvoices> lstANX1IMPSInvoices = new List<ANX1ExcelIMPSInvoices>();
                    List<ANX1ExcelIMPGInvoices> lstANX1IMPGInvoices = new List<ANX1ExcelIMPGInvoices>();
                    List<ANX1ExcelIMPGSEZInvoices> lstANX1IMPGSEZInvoices = new List<ANX1ExcelIMPGSEZInvoices>();
                    List<ANX1ExcelEcomInvoices> lstANX1EcomInvoices = new List<ANX1ExcelEcomInvoices>();

                    #region Normal Returns Filing JSon
                    #region B2C
                    // Rows are routed to sections by the exact NRBusinessType text. A row whose
                    // type matches no section is left out of the file.
                    List<Annexure1TableSummary> lstB2C = lstTableSummary.Where(x => x.NRBusinessType == "B2C").ToList();
                    // Credit notes are negated in place, so the caller's row objects are changed.
                    // Calling this twice on the same list would flip them back. For example, a
                    // credit note with TaxableValue "100.00" becomes "-100.00" before grouping, so
                    // it reduces the B2C total.
                    lstB2C.ForEach(x => {
                        // The match is exact and case-sensitive, so credit note, or Credit Note
                        // with a trailing space, is not negated.
                        if (x.DocumentType == "Credit Note")
                        {
                            // Parsing and formatting use the current culture. A null amount
                            // converts to 0 and is written back as 0. An empty text throws
                            // FormatException, and nothing in this method catches it, so the
                            // caller receives the exception and no file is written.
                            x.TaxableValue = Convert.ToString(Convert.ToDecimal(x.TaxableValue) * (-1));
                            x.Integratedtax = Convert.ToString(Convert.ToDecimal(x.Integratedtax) * (-1));
                            x.Centraltax = Convert.ToString(Convert.ToDecimal(x.Centraltax) * (-1));
                            x.StateUTtax = Convert.ToString(Convert.ToDecimal(x.StateUTtax) * (-1));
                            x.Cess = Convert.ToString(Convert.ToDecimal(x.Cess) * (-1));
                        }
                        else if (x.DocumentType == "Debit Note")
                        {
                            // Multiplying by 1 leaves the amount unchanged but re-renders it
                            // through decimal. Convert.ToDecimal throws on a blank or non-numeric
                            // value, for debit notes just as for credit notes.
                            x.TaxableValue = Convert.ToString(Convert.ToDecimal(x.TaxableValue) * (1));
                            x.Integratedtax = Convert.ToString(Convert.ToDecimal(x.Integratedtax) * (1));
                            x.Centraltax = Convert.ToString(Convert.ToDecimal(x.Centraltax) * (1));
                            x.StateUTtax = Convert.ToString(Convert.ToDecimal(x.StateUTtax) * (1));
                            x.Cess = Convert.ToString(Convert.ToDecimal(x.Cess) * (1));
                        }

                    });
                    // B2C rows are totalled per place of supply, IGST flag and rate. Blank amounts
                    // count as 0. For example, two rows at POS "27-..." and 18% with taxable
                    // values 100 and 50 give one entry with 150.
                    lstANX1B2CInvoices = lstB2C
                    .GroupBy(x => new { x.NRBusinessType, x.PlaceofSupply, x.IGSTAct, x.Rate })
                    .Select(z => new ANX1ExcelB2CInvoices
                    {
                        PlaceofSupply = z.Key.PlaceofSupply,
                        DiffTaxRate = string.Empty,
                        IsIGST = z.Key.IGSTAct,
                        Rate = Convert.ToDouble(z.Key.Rate),
                        TaxableValue = z.Sum(k => (string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue))),
                        IGST = z.Sum(k => (string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax))),
                        CGST = z.Sum(k => (string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDouble(k.Centraltax))),
                        SGST = z.Sum(k => (string.IsNullOrEmpty(k.StateUTtax) ? 0 : Convert.ToDouble(k.StateUTtax))),
                        Cess = z.Sum(k => (string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)))

                    }).ToList();
                    #endregion

                    #region B2B(Invoices)
                    List<Annexure1TableSummary> lstB2B = lstTableSummary.Where(x => x.NRBusinessType == "SalB2B").ToList();
                    // Count() runs before the null test. Where already returns a non-null list, so
                    // the null test has no effect.
                    if (lstB2B.Count() > 0 && lstB2B != null)
                    {

                        // InvoiceValue is part of the key, so every row of one document carries
                        // the same DocValue. Lines with a different HSN or rate become separate
                        // entries for that document.
                        lstANX1B2BInvoices = lstB2B
                        .GroupBy(x => new { x.GSTIN, x.DocumentType, x.DocumentNumber, x.Documentdate, x.InvoiceValue, x.PlaceofSupply, x.IGSTAct, x.HSN, x.Rate })
                        .Select(z => new ANX1ExcelB2BInvoices
                        {
                            GSTIN = z.Key.GSTIN,
                            LegalName = sComapnyName,
                            DocType = z.Key.DocumentType,
                            DocNo = z.Key.DocumentNumber,
                            DocDate = z.Key.Documentdate,
                            DocValue = Convert.ToDouble(z.Key.InvoiceValue),
                            PlaceofSupply = z.Key.PlaceofSupply,
                            DiffTaxRate = string.Empty,
                            IsIGST = z.Key.IGSTAct,
                            HSNCode = z.Key.HSN,
                            Rate = Convert.ToDouble(z.Key.Rate),
                            TaxableValue = z.Sum(k => (string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue))),
                            IGST = z.Sum(k => (string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax))),
                            CGST = z.Sum(k => (string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDouble(k.Centraltax))),
                            SGST = z.Sum(k => (string.IsNullOrEmpty(k.StateUTtax) ? 0 : Convert.ToDouble(k.StateUTtax))),
                            Cess = z.Sum(k => (string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)))

                        }).ToList();
                    }
                    #endregion

                    #region EXP
                    // Export rows carry no GSTIN or place of supply in their key. Instead the key
                    // adds export type, port code and shipping bill details. Only IGST and Cess
                    // are summed, so any CGST or SGST on these rows is not read.
                    List<Annexure1TableSummary> lstEXP = lstTableSummary.Where(x => x.NRBusinessType == "EXP").ToList();
                    if (lstEXP.Count() > 0 && lstEXP != null)
                    {
                        lstANX1EXPInvoices = lstEXP
                        .GroupBy(x => new { x.DocumentType, x.DocumentNumber, x.Documentdate, x.InvoiceValue, x.ExportType, x.PortCode, x.ShippingBillNumber, x.ShippingBilldate, x.HSN, x.Rate })
                        .Select(z => new ANX1ExcelEXPInvoices
                        {
                            DocType = z.Key.DocumentType,
                            DocNo = z.Key.DocumentNumber,
                            DocDate = z.Key.Documentdate,
                            DocValue = Convert.ToDouble(z.Key.InvoiceValue),
                            ExportType = z.Key.ExportType,
                            PortCode = z.Key.PortCode,
                            ShippingBillNo = z.Key.ShippingBillNumber,
                            ShippingBillDate = z.Key.ShippingBilldate,
                            HSNCode = z.Key.HSN,
                            Rate = Convert.ToDouble(z.Key.Rate),
                            TaxableValue = z.Sum(k => (string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue))),
                            IGST = z.Sum(k => (string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax))),
                            Cess = z.Sum(k => (string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)))

                        }).ToList();
                    }
                    #endregion
                    #region EXPSEZ
                    // PaymentType depends on exact text. An ExportType equal to SEZ supplies with
                    // payment gives WPAY. Anything else, including a blank value or a different
                    // spelling, gives WOPAY.
                    List<Annexure1TableSummary> lstEXPSEZ = lstTableSummary.Where(x => x.NRBusinessType == "EXPSEZ").ToList();
                    if (lstEXPSEZ.Count() > 0 && lstEXPSEZ != null)
                    {
                        lstANX1SEZInvoices = lstEXPSEZ
                        .GroupBy(x => new { x.GSTIN, x.DocumentType, x.DocumentNumber, x.Documentdate, x.InvoiceValue, x.PlaceofSupply, x.ExportType, x.HSN, x.Rate })
                        .Select(z => new ANX1ExcelSEZInvoices
                        {
                            GSTIN = z.Key.GSTIN,
                            LegalName = sComapnyName,
                            DocType = z.Key.DocumentType,
                            DocNo = z.Key.DocumentNumber,
                            DocDate = z.Key.Documentdate,
                            DocValue = Convert.ToDouble(z.Key.InvoiceValue),
                            PlaceofSupply = z.Key.PlaceofSupply,
                            PaymentType = z.Key.ExportType == "SEZ supplies with payment" ? "WPAY" : "WOPAY",
                            DiffTaxRate = string.Empty,
                            ClaimRefund = string.Empty,
                            HSNCode = z.Key.HSN,
                            Rate = Convert.ToDouble(z.Key.Rate),
                            TaxableValue = z.Sum(k => (string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue))),
                            IGST = z.Sum(k => (string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax))),
                            Cess = z.Sum(k => (string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)))

                        }).ToList();
                    }
                    #endregion
                    #region DE
                    // Deemed-export rows use the same grouping key and sums as SalB2B, with
                    // ClaimRefund added as an empty field.
                    List<Annexure1TableSummary> lstDE = lstTableSummary.Where(x => x.NRBusinessType == "DE").ToList();
                    if (lstDE.Count() > 0 && lstDE != null)
                    {
                        lstANX1SDEInvoices = lstDE
                        .GroupBy(x => new { x.GSTIN, x.DocumentType, x.DocumentNumber, x.Documentdate, x.InvoiceValue, x.PlaceofSupply, x.IGSTAct, x.HSN, x.Rate })
                        .Select(z => new ANX1ExcelDEInvoices
                        {
                            GSTIN = z.Key.GSTIN,
                            LegalName = sComapnyName,
                            DocType = z.Key.DocumentType,
                            DocNo = z.Key.DocumentNumber,
                            DocDate = z.Key.Documentdate,
                            DocValue = Convert.ToDouble(z.Key.InvoiceValue),
                            PlaceofSupply = z.Key.PlaceofSupply,
                            DiffTaxRate = string.Empty,
                            IsIGST = z.Key.IGSTAct,
                            ClaimRefund = string.Empty,
                            HSNCode = z.Key.HSN,
                            Rate = Convert.ToDouble(z.Key.Rate),
                            TaxableValue = z.Sum(k => (string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue))),
                            IGST = z.Sum(k => (string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax))),
                            CGST = z.Sum(k => (string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDouble(k.Centraltax))),
                            SGST = z.Sum(k => (string.IsNullOrEmpty(k.StateUTtax) ? 0 : Convert.ToDouble(k.StateUTtax))),
                            Cess = z.Sum(k => (string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)))

                        }).ToList();
                    }
                    #endregion
                    #region RCM
                    // Reverse-charge rows have no document fields in their key. All documents
                    // sharing a supplier, place of supply, document type, IGST flag, HSN and rate
                    // are therefore merged into one total.
                    List<Annexure1TableSummary> lstRCM = lstTableSummary.Where(x => x.NRBusinessType == "RCM").ToList();
                    if (lstRCM.Count() > 0 && lstRCM != null)
                    {
                        // SupplyType compares the first two characters of the place of supply with
                        // iPrefPlaceofSupply padded to two digits. For example, with
                        // iPrefPlaceofSupply 7 the code is 07, so a POS of 07-... gives
                        // Intra-State and 27-... gives Inter-State. A preference of 100 or more
                        // formats to three digits and never matches. A POS shorter than two
                        // characters throws ArgumentOutOfRangeException.
                        lstANX1REVInvoices = lstRCM
                        .GroupBy(x => new { x.GSTIN, x.PlaceofSupply, x.DocumentType, x.IGSTAct, x.HSN, x.Rate })
                        .Select(z => new ANX1ExcelREVInvoices
                        {
                            GSTIN = z.Key.GSTIN,
                            LegalName = sComapnyName,
                            PlaceofSupply = z.Key.PlaceofSupply,
                            DiffTaxRate = string.Empty,
                            IsIGST = z.Key.IGSTAct,
                            SupplyType = z.Key.PlaceofSupply.Substring(0, 2) == iPrefPlaceofSupply.ToString("00") ? "Intra-State" : "Inter-State",
                            HSNCode = z.Key.HSN,
                            Rate = Convert.ToDouble(z.Key.Rate),
                            TaxableValue = z.Sum(k => (string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue))),
                            IGST = z.Sum(k => (string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax))),
                            CGST = z.Sum(k => (string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDouble(k.Centraltax))),
                            SGST = z.Sum(k => (string.IsNullOrEmpty(k.StateUTtax) ? 0 : Convert.ToDouble(k.StateUTtax))),
                            Cess = z.Sum(k => (string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)))

                        }).ToList();
                    }
                    #endregion
                    #region IMPS
                    // Import-of-services rows are totalled per place of supply, HSN and rate only.
                    // No supplier or document details are kept.
                    List<Annexure1TableSummary> lstIMPS = lstTableSummary.Where(x => x.NRBusinessType == "IMPS").ToList();
                    if (lstIMPS.Count() > 0 && lstIMPS != null)
                    {
                        lstANX1IMPSInvoices = lstIMPS
                        .GroupBy(x => new { x.PlaceofSupply, x.HSN, x.Rate })
                        .Select(z => new ANX1ExcelIMPSInvoices
                        {

                            PlaceofSupply = z.Key.PlaceofSupply,
                            HSNCode = z.Key.HSN,
                            Rate = Convert.ToDouble(z.Key.Rate),
                            TaxableValue = z.Sum(k => (string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue))),
                            IGST = z.Sum(k => (string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax))),
                            Cess = z.Sum(k => (string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess))),

                        }).ToList();
                    }
                    #endregion
                    #region IMPG
                    // Bills of entry are keyed by port, number, date, value, place of supply, HSN
                    // and rate. DocumentType is set to the fixed text Bill of Entry for every
                    // group, whatever the row held.
                    List<Annexure1TableSummary> lstIMPG = lstTableSummary.Where(x => x.NRBusinessType == "IMPG").ToList();
                    if (lstIMPG.Count() > 0 && lstIMPG != null)
                    {
                        // BillofEntryValue is copied here as text. It is converted to decimal only
                        // in the JSON stage, where an empty value throws.
                        lstANX1IMPGInvoices = lstIMPG
                        .GroupBy(x => new { x.PortCode, x.BillNumber, x.Billofentrydate, x.Billofentryvalue, x.PlaceofSupply, x.HSN, x.Rate })
                        .Select(z => new ANX1ExcelIMPGInvoices
                        {

                            DocumentType = "Bill of Entry",
                            PortCode = z.Key.PortCode,
                            BillofEntryNumber = z.Key.BillNumber,
                            BillofEntryDate = z.Key.Billofentrydate,
                            BillofEntryValue = z.Key.Billofentryvalue,
                            PlaceofSupply = z.Key.PlaceofSupply,
                            HSNCode = z.Key.HSN,
                            Rate = Convert.ToDouble(z.Key.Rate),
                            TaxableValue = z.Sum(k => (string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue))),
                            IGST = z.Sum(k => (string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax))),
                            Cess = z.Sum(k => (string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess))),

                        }).ToList();
                    }
                    #endregion
                    #region Impgsez
                    // SEZ import rows keep the supplier GSTIN and document type in their key.
                    // Their IGST and Cess totals go to IGSTPaid and CessPaid, which the JSON stage
                    // writes as igst and cess.
                    List<Annexure1TableSummary> lstIMPGSEZ = lstTableSummary.Where(x => x.NRBusinessType == "IMPGSEZ").ToList();
                    if (lstIMPGSEZ.Count() > 0 && lstIMPGSEZ != null)
                    {
                        lstANX1IMPGSEZInvoices = lstIMPGSEZ

                        .GroupBy(x => new { x.GSTIN, x.DocumentType, x.PortCode, x.BillNumber, x.Billofentrydate, x.Billofentryvalue, x.PlaceofSupply, x.HSN, x.Rate })
                        .Select(z => new ANX1ExcelIMPGSEZInvoices
                        {
                            GSTIN = z.Key.GSTIN,
                            LegalName = sComapnyName,
                            DocType = z.Key.DocumentType,
                            PortCode = z.Key.PortCode,
                            BillofEntryNumber = z.Key.BillNumber,
                            BillofEntryDate = z.Key.Billofentrydate,
                            BillofEntryValue = z.Key.Billofentryvalue,
                            PlaceofSupply = z.Key.PlaceofSupply,
                            HSNCode = z.Key.HSN,
                            Rate = Convert.ToDouble(z.Key.Rate),
                            TaxableValue = z.Sum(k => (string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue))),
                            IGSTPaid = z.Sum(k => (string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax))),
                            CessPaid = z.Sum(k => (string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess))),

                        }).ToList();
                    }
                    #endregion
                    #region Ecom Supplies
                    List<Annexure1TableSummary> lstEcom = lstTableSummary.Where(x => x.NRBusinessType == "EcomSales").ToList();
                    // ValSuppliesmade and ValSuppliesreturns are set to empty strings here, so the
                    // JSON stage writes 0 for sup and supr on every e-commerce entry.
                    if (lstEcom.Count() > 0 && lstEcom != null)
                    {
                        // E-commerce rows are totalled per operator GSTIN, document type and rate.
                        // The net value is the sum of InvoiceValue, not of taxable value.
                        lstANX1EcomInvoices = lstEcom
                       .GroupBy(x => new { x.EcommerceGSTIN, x.DocumentType, x.Rate })
                       .Select(z => new ANX1ExcelEcomInvoices
                       {
                           GSTINeCom = z.Key.EcommerceGSTIN,
                           LegalName = sComapnyName,
                           ValSuppliesmade = string.Empty,
                           ValSuppliesreturns = string.Empty,
                           NetValofSupplies = z.Sum(k => (string.IsNullOrEmpty(k.InvoiceValue) ? 0 : Convert.ToDouble(k.InvoiceValue))),
                           IGST = z.Sum(k => (string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax))),
                           CGST = z.Sum(k => (string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDouble(k.Centraltax))),
                           SGST = z.Sum(k => (string.IsNullOrEmpty(k.StateUTtax) ? 0 : Convert.ToDouble(k.StateUTtax))),
                           Cess = z.Sum(k => (string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)))

                       }).ToList();
                    }
                    #endregion

                    #region Final Content set for JSON
                    // The ANX1 root object. Each section list built below is assigned to its
                    // property when that section's loop ends, and the whole object is serialized
                    // at the end.
                    TelsaRix.Schema.Models.NewReturns.NormalANX1 objANX1NormalFiling = new TelsaRix.Schema.Models.NewReturns.NormalANX1();
                    // A section whose intermediate list is empty still has its list assigned, so
                    // it serializes as an empty array and is not left out.
                    List<B2C_Data> lstb2c_Data = new List<B2C_Data>();
                    List<B2B_Data> lstb2b_Data = new List<B2B_Data>();
                    List<Expwp_Data> lstexpwp_Data = new List<Expwp_Data>();
                    List<Expwop_Data> lstexpwop_Data = new List<Expwop_Data>();
                    List<SEZwp_Data> lstsezwp_Data = new List<SEZwp_Data>();
                    List<SEZwop_Data> lstsezwop_Data = new List<SEZwop_Data>();
                    List<DE_Data> lstde_Data = new List<DE_Data>();
                    List<Rev_Data> lstrev_Data = new List<Rev_Data>();
                    List<Imps_Data> lstimps_Data = new List<Imps_Data>();
                    List<Impg_Data> lstimpg_Data = new List<Impg_Data>();
                    List<Impgsez_Data> lstimpgsez_Data = new List<Impgsez_Data>();
                    List<Mis_Data> lstmis_Data = new List<Mis_Data>();
                    List<Ecom_Data> lstecom_Data = new List<Ecom_Data>();

                    // The header carries the filer's GSTIN and return period exactly as passed in.
                    // Neither is validated here.
                    objANX1NormalFiling.gstin = sGSTIN;
                    objANX1NormalFiling.rtnprd = sRetPrd;

                    #region B2C Json data
                    // Holds the place of supply of the last b2c entry opened. It is cleared and
                    // reused later for the import-of-services section.
                    string plsofsup = "";
                    List<string> lstB2CPOS = new List<string>();
                    // A new b2c entry starts only when the place of supply differs from the
                    // previous row. Every grouped row with that place is then collected as an
                    // item. If the same place appears again after a different one, it is skipped,
                    // because its items were already collected.
                    foreach (var itemb2c in lstANX1B2CInvoices)
                    {
                        // A new entry object is created for every grouped row. It is added only
                        // when its place of supply is new; otherwise it is discarded.
                        B2C_Data objb2cdata = new B2C_Data();
                        if (plsofsup != itemb2c.PlaceofSupply && !lstB2CPOS.Contains(itemb2c.PlaceofSupply))
                        {
                            plsofsup = itemb2c.PlaceofSupply;
                            lstB2CPOS.Add(plsofsup);
                            // flag and rfndelg are empty strings on every b2c entry.
                            objb2cdata.flag = "";
                            // The differential percentage is a fixed 0.65 for every entry written
                            // in this method.
                            objb2cdata.diffprcnt = Convert.ToDecimal(0.65);
                            // sec7act is the first character of the IGST-act text. Substring
                            // throws if that text is empty.
                            objb2cdata.sec7act = itemb2c.IsIGST.Substring(0, 1);
                            // The JSON position code is the part before the first '-'. For
                            // example, "27-..." gives "27". A value without '-' is used whole.
                            string[] plsofsups = itemb2c.PlaceofSupply.Split('-');
                            objb2cdata.pos = plsofsups[0];
                            objb2cdata.rfndelg = "";
                            List<ExcludeHSNItemDetails> lstExcludeHSNItemDetails = new List<ExcludeHSNItemDetails>();
                            // Every grouped row with this exact place-of-supply text becomes one
                            // item. For example, POS 27-X with rates 5 and 18 gives one b2c entry
                            // holding two items.
                            foreach (var item in lstANX1B2CInvoices.Where(x => x.PlaceofSupply == plsofsup))
                            {
                                ExcludeHSNItemDetails objitemdetails = new ExcludeHSNItemDetails();
                                // The grouping sums amounts as double, and they are converted to
                                // decimal here. Convert.ToDecimal(double) keeps at most 15
                                // significant digits. For example, a double sum of 0.1 and 0.2,
                                // held as 0.30000000000000004, is written as 0.3.
                                objitemdetails.txval = Convert.ToDecimal(item.TaxableValue);
                                objitemdetails.rate = Convert.ToDecimal(item.Rate);
                                objitemdetails.igst = Convert.ToDecimal(item.IGST);
                                objitemdetails.sgst = Convert.ToDecimal(item.SGST);
                                objitemdetails.cgst = Convert.ToDecimal(item.CGST);
                                objitemdetails.cess = Convert.ToDecimal(item.Cess);
                                lstExcludeHSNItemDetails.Add(objitemdetails);
                            }
                            // Within one place, the items follow grouped order, one for each pair
                            // of IGST flag and rate, since those are the remaining keys of the B2C
                            // grouping. The entry's sec7act comes from the first of these rows
                            // only.
                            objb2cdata.items = lstExcludeHSNItemDetails;
                            lstb2c_Data.Add(objb2cdata);
                        }
                    }
                    objANX1NormalFiling.b2c = lstb2c_Data;
                    #endregion
                    #region B2B Json data
                    // sGSTINFind tracks the counterparty being written, and DocNo the last
                    // document number written. DocNo is shared with the later document-based
                    // sections, and each of them resets it before use.
                    string sGSTINFind = "";
                    string DocNo = "";
                    foreach (var itemsb2b in lstANX1B2BInvoices)
                    {
                        // Each counterparty GSTIN is written once. Later rows for a GSTIN already
                        // in the list are skipped, because all its documents were gathered when it
                        // first appeared.
                        if (lstb2b_Data.Any(x => x.ctin == itemsb2b.GSTIN))
                        {
                            continue;
                        }
                        else if (sGSTINFind != itemsb2b.GSTIN)
                        {
                            // Opens the entry for a GSTIN seen for the first time. The nested
                            // loops below then gather every grouped line for that GSTIN.
                            B2B_Data objb2bdata = new B2B_Data();
                            sGSTINFind = itemsb2b.GSTIN;
                            objb2bdata.ctin = itemsb2b.GSTIN;
                            List<B2B_Document_Data> lstb2b_Document_Data = new List<B2B_Document_Data>();

                            // DocNo is not reset per GSTIN. A document whose number equals the
                            // last number of the previous supplier fails the DocNo check and is
                            // not written.
                            foreach (var itemsb2b1 in lstANX1B2BInvoices.Where(x => x.GSTIN == sGSTINFind))
                            {
                                // A list is allocated for each grouped line but used only when
                                // that line starts a new document. Skipped lines discard it.
                                List<ItemDetails> lstb2b_ItemDetails = new List<ItemDetails>();

                                // Within one supplier, a document number already added is skipped.
                                // Lines for that number were collected together below.
                                if (lstb2b_Document_Data.Any(x => x.doc.num == itemsb2b1.DocNo))
                                {
                                    continue;
                                }

                                else if (DocNo != itemsb2b1.DocNo)
                                {
                                    DocNo = itemsb2b1.DocNo;
                                    B2B_Document_Data objb2b_Document_Data = new B2B_Document_Data();

                                    // Document types are cut to their first character, so for
                                    // example "Credit Note" becomes "C". Types sharing a first
                                    // letter are therefore indistinguishable in the file.
                                    objb2b_Document_Data.doctyp = itemsb2b1.DocType.Substring(0, 1);
                                    // flag and rfndelg are empty on every B2B document, and
                                    // diffprcnt takes the same fixed value as in B2C.
                                    objb2b_Document_Data.flag = "";
                                    objb2b_Document_Data.diffprcnt = Convert.ToDecimal(0.65);
                                    // sec7act is the first character of this line's IGST-act text.
                                    // An empty text throws ArgumentOutOfRangeException, and the
                                    // exception leaves the method.
                                    objb2b_Document_Data.sec7act = itemsb2b1.IsIGST.Substring(0, 1);
                                    objb2b_Document_Data.rfndelg = "";
                                    string[] plsofsups = itemsb2b1.PlaceofSupply.Split('-');
                                    // pos is the code before the first '-' in the place of supply.
                                    // A null place of supply throws NullReferenceException at
                                    // Split.
                                    objb2b_Document_Data.pos = plsofsups[0];


                                    Document_Details objb2b_Document_Details = new Document_Details();
                                    // The number and the date are copied as stored text, with no
                                    // conversion of the date format.
                                    objb2b_Document_Details.num = itemsb2b1.DocNo;
                                    objb2b_Document_Details.dt = itemsb2b1.DocDate;
                                    // The document value is the DocValue of this line. Each line
                                    // already holds the full invoice value.
                                    objb2b_Document_Details.val = Convert.ToDecimal(itemsb2b1.DocValue);
                                    objb2b_Document_Data.doc = objb2b_Document_Details;

                                    // Each grouped line of this document becomes one item. For
                                    // example, an invoice with HSN 1001 at 5 percent and at 18
                                    // percent gives one document with two items, each with its own
                                    // taxable value and taxes.
                                    foreach (var itemb2b in lstANX1B2BInvoices.Where(x => x.DocNo == DocNo && x.GSTIN == sGSTINFind))
                                    {

                                        ItemDetails objb2b_ItemDetails = new ItemDetails();
                                        objb2b_ItemDetails.hsn = itemb2b.HSNCode;
                                        objb2b_ItemDetails.txval = Convert.ToDecimal(itemb2b.TaxableValue);
                                        objb2b_ItemDetails.rate = Convert.ToDecimal(itemb2b.Rate);
                                        objb2b_ItemDetails.igst = Convert.ToDecimal(itemb2b.IGST);
                                        objb2b_ItemDetails.sgst = Convert.ToDecimal(itemb2b.SGST);
                                        objb2b_ItemDetails.cgst = Convert.ToDecimal(itemb2b.CGST);
                                        objb2b_ItemDetails.cess = Convert.ToDecimal(itemb2b.Cess);
                                        lstb2b_ItemDetails.Add(objb2b_ItemDetails);
                                    }

                                    objb2b_Document_Data.items = lstb2b_ItemDetails;
                                    lstb2b_Document_Data.Add(objb2b_Document_Data);


                                }
                            }
                            objb2bdata.docs = lstb2b_Document_Data;
                            lstb2b_Data.Add(objb2bdata);

                        }

                    }
                    objANX1NormalFiling.b2b = lstb2b_Data;

                    #endregion
                    #region Export with Payment Json Data
                    // Both export sections below are built from the same list of export rows. Rows
                    // are not split by payment type first.
                    string sDocType = "";

                    // Export documents are organised by document type rather than by counterparty.
                    // The first row of each type opens a pass that writes every document of that
                    // type, one entry per number.
                    foreach (var itemsexpwp in lstANX1EXPInvoices)
                    {
                        if (lstexpwp_Data.Any(x => x.doctyp == itemsexpwp.DocType.Substring(0, 1)))
                        {
                            continue;
                        }
                        else
                        {
                            // Compares the full DocType with the type of the previous pass. For
                            // example, with rows typed Invoice, Invoice and Debit Note in grouped
                            // order, the first Invoice row opens a pass that writes every Invoice
                            // document. The second is skipped by the first-letter test above, and
                            // the Debit Note row opens a second pass.
                            if (sDocType != itemsexpwp.DocType)
                            {
                                sDocType = itemsexpwp.DocType;
                                DocNo = "";
                                // Documents of one type are collected in a single pass. DocNo is
                                // cleared first so the first document of each type is never
                                // mistaken for the previous one.
                                foreach (var itemsexpwp1 in lstANX1EXPInvoices.Where(x => x.DocType == sDocType))
                                {
                                    List<InterItemDetails> lstexpwp_ItemDetails = new List<InterItemDetails>();
                                    // For entries added during the current pass, the doctyp
                                    // compared here is still the full text, because shortening
                                    // happens only after the pass ends.
                                    if (lstexpwp_Data.Any(x => x.doc.num == itemsexpwp1.DocNo && x.doctyp == sDocType))
                                    {
                                        continue;
                                    }
                                    else if (DocNo != itemsexpwp1.DocNo)
                                    {
                                        Expwp_Data objexpwpdata = new Expwp_Data();
                                        DocNo = itemsexpwp1.DocNo;
                                        // doctyp starts as the full DocType so the duplicate test
                                        // above can compare it with sDocType during the pass. The
                                        // ForEach after the pass cuts it to one character.
                                        objexpwpdata.doctyp = itemsexpwp1.DocType;
                                        objexpwpdata.flag = "";
                                        objexpwpdata.rfndelg = "";
                                        Document_Details objexpwp_Document_Details = new Document_Details();
                                        objexpwp_Document_Details.num = itemsexpwp1.DocNo;
                                        objexpwp_Document_Details.dt = itemsexpwp1.DocDate;
                                        // Export documents take DocValue from the first grouped
                                        // line only, as B2B does.
                                        objexpwp_Document_Details.val = Convert.ToDecimal(itemsexpwp1.DocValue);
                                        objexpwpdata.doc = objexpwp_Document_Details;

                                        // The shipping bill number, port code and date of an
                                        // export document come from its first grouped line.
                                        Shipping_Details objexpwp_ItemDetails = new Shipping_Details();
                                        objexpwp_ItemDetails.num = itemsexpwp1.ShippingBillNo;
                                        objexpwp_ItemDetails.pcode = itemsexpwp1.PortCode;
                                        objexpwp_ItemDetails.dt = itemsexpwp1.ShippingBillDate;
                                        objexpwpdata.sb = objexpwp_ItemDetails;

                                        // Items are every grouped line with this number and type,
                                        // one for each pair of HSN and rate, each with IGST and
                                        // Cess.
                                        foreach (var item in lstANX1EXPInvoices.Where(x => x.DocNo == DocNo && x.DocType == sDocType))
                                        {
                                            InterItemDetails objb2b_ItemDetails = new InterItemDetails();
                                            objb2b_ItemDetails.hsn = item.HSNCode;
                                            objb2b_ItemDetails.txval = Convert.ToDecimal(item.TaxableValue);
                                            objb2b_ItemDetails.rate = Convert.ToDecimal(item.Rate);
                                            objb2b_ItemDetails.igst = Convert.ToDecimal(item.IGST);
                                            objb2b_ItemDetails.cess = Convert.ToDecimal(item.Cess);
                                            lstexpwp_ItemDetails.Add(objb2b_ItemDetails);
                                        }

                                        objexpwpdata.items = lstexpwp_ItemDetails;
                                        lstexpwp_Data.Add(objexpwpdata);
                                    }
                                }
                            }
                            // Document types are cut to their first letter after each pass. The
                            // skip test above compares the first letter of DocType, so it matches
                            // entries that have already been shortened.
                            lstexpwp_Data.ForEach(x => x.doctyp = x.doctyp.Substring(0, 1));
                        }

                    }
                    objANX1NormalFiling.expwp = lstexpwp_Data;

                    #endregion
                    #region Export without Payment Json Data
                    sDocType = "";

                    // Second pass over the same export list with the same per-type logic. It
                    // differs from the with-payment pass only in writing TaxableItemDetails, which
                    // carry no tax amounts.
                    foreach (var itemsexpwop in lstANX1EXPInvoices)
                    {
                        if (lstexpwop_Data.Any(x => x.doctyp == itemsexpwop.DocType.Substring(0, 1)))
                        {
                            continue;

                        }
                        else
                        {
                            if (sDocType != itemsexpwop.DocType)
                            {
                                sDocType = itemsexpwop.DocType;
                                DocNo = "";
                                foreach (var itemsexpwop1 in lstANX1EXPInvoices.Where(x => x.DocType == sDocType))
                                {
                                    List<TaxableItemDetails> lstexpwop_ItemDetails = new List<TaxableItemDetails>();

                                    if (lstexpwop_Data.Any(x => x.doc.num == itemsexpwop1.DocNo && x.doctyp == sDocType))
                                    {
                                        continue;
                                    }
                                    else if (DocNo != itemsexpwop1.DocNo)
                                    {
                                        Expwop_Data objexpwopdata = new Expwop_Data();
                                        DocNo = itemsexpwop1.DocNo;
                                        objexpwopdata.doctyp = itemsexpwop1.DocType;
                                        objexpwopdata.flag = "";
                                        objexpwopdata.rfndelg = "";
                                        Document_Details objexpwop_Document_Details = new Document_Details();
                                        objexpwop_Document_Details.num = itemsexpwop1.DocNo;
                                        objexpwop_Document_Details.dt = itemsexpwop1.DocDate;
                                        objexpwop_Document_Details.val = Convert.ToDecimal(itemsexpwop1.DocValue);
                                        objexpwopdata.doc = objexpwop_Document_Details;

                                        Shipping_Details objexpwop_ItemDetails = new Shipping_Details();
                                        objexpwop_ItemDetails.num = itemsexpwop1.ShippingBillNo;
                                        objexpwop_ItemDetails.pcode = itemsexpwop1.PortCode;
                                        objexpwop_ItemDetails.dt = itemsexpwop1.ShippingBillDate;
                                        objexpwopdata.sb = objexpwop_ItemDetails;

                                        // Only HSN, taxable value and rate are copied from each
                                        // line. The IGST and Cess totals of export lines are not
                                        // written in this section.
                                        foreach (var item in lstANX1EXPInvoices.Where(x => x.DocNo == DocNo && x.DocType == sDocType))
                                        {
                                            TaxableItemDetails objb2b_ItemDetails = new TaxableItemDetails();
                                            objb2b_ItemDetails.hsn = item.HSNCode;
                                            objb2b_ItemDetails.txval = Convert.ToDecimal(item.TaxableValue);
                                            objb2b_ItemDetails.rate = Convert.ToDecimal(item.Rate);
                                            lstexpwop_ItemDetails.Add(objb2b_ItemDetails);
                                        }

                                        objexpwopdata.items = lstexpwop_ItemDetails;
                                        lstexpwop_Data.Add(objexpwopdata);
                                    }
                                }
                            }
                            // The same first-letter shortening as in the with-payment section, run
                            // after each pass.
                            lstexpwop_Data.ForEach(x => x.doctyp = x.doctyp.Substring(0, 1));

                        }

                    }
                    objANX1NormalFiling.expwop = lstexpwop_Data;


                    #endregion
                    #region SEZ with payment
                    // Both SEZ sections below read the full SEZ list. PaymentType is not checked,
                    // so each SEZ document appears in both sezwp and sezwop.
                    sGSTINFind = "";
                    // Cleared together with sGSTINFind, so the SEZ sections do not start from the
                    // last export document number.
                    DocNo = "";
                    foreach (var itemssezwp in lstANX1SEZInvoices)
                    {
                        if (lstsezwp_Data.Any(x => x.ctin == itemssezwp.GSTIN))
                        {
                            continue;
                        }
                        else if (sGSTINFind != itemssezwp.GSTIN)
                        {
                            // Opens one sezwp entry per SEZ counterparty. The nested loop gathers
                            // its documents, keyed by number within that GSTIN.
                            SEZwp_Data objsezwp_Data = new SEZwp_Data();
                            sGSTINFind = itemssezwp.GSTIN;
                            objsezwp_Data.ctin = itemssezwp.GSTIN;
                            List<SEZwp_Document_Data> objsezwp_Document_Data = new List<SEZwp_Document_Data>();

                            foreach (var itemssezwp1 in lstANX1SEZInvoices.Where(x => x.GSTIN == sGSTINFind))
                            {
                                List<InterItemDetails> lstsezwppay_ItemDetails = new List<InterItemDetails>();

                                if (objsezwp_Document_Data.Any(x => x.doc.num == itemssezwp1.DocNo))
                                {
                                    continue;
                                }
                                else if (DocNo != itemssezwp1.DocNo)
                                {
                                    DocNo = itemssezwp1.DocNo;
                                    SEZwp_Document_Data objb2b_Document_Data = new SEZwp_Document_Data();
                                    // A with-payment SEZ document gets diffprcnt, doctyp, pos and
                                    // an empty clmrfnd, but no sec7act.
                                    objb2b_Document_Data.diffprcnt = Convert.ToDecimal(0.65);
                                    objb2b_Document_Data.doctyp = itemssezwp1.DocType.Substring(0, 1);
                                    objb2b_Document_Data.flag = "";
                                    objb2b_Document_Data.rfndelg = "";
                                    string[] plsofsups = itemssezwp1.PlaceofSupply.Split('-');
                                    objb2b_Document_Data.pos = plsofsups[0];
                                    objb2b_Document_Data.clmrfnd = "";

                                    Document_Details objb2b_Document_Details = new Document_Details();
                                    objb2b_Document_Details.num = itemssezwp1.DocNo;
                                    objb2b_Document_Details.dt = itemssezwp1.DocDate;
                                    // The value is the DocValue of this line, which holds the full
                                    // invoice value.
                                    objb2b_Document_Details.val = Convert.ToDecimal(itemssezwp1.DocValue);
                                    objb2b_Document_Data.doc = objb2b_Document_Details;

                                    // Lines are matched by number and GSTIN, and each one becomes
                                    // an item with HSN, taxable value, rate, IGST and Cess.
                                    foreach (var itemssezwppay in lstANX1SEZInvoices.Where(x => x.DocNo == DocNo && x.GSTIN == sGSTINFind))
                                    {
                                        InterItemDetails objb2b_ItemDetails = new InterItemDetails();
                                        objb2b_ItemDetails.hsn = itemssezwppay.HSNCode;
                                        objb2b_ItemDetails.txval = Convert.ToDecimal(itemssezwppay.TaxableValue);
                                        objb2b_ItemDetails.rate = Convert.ToDecimal(itemssezwppay.Rate);
                                        objb2b_ItemDetails.igst = Convert.ToDecimal(itemssezwppay.IGST);
                                        objb2b_ItemDetails.cess = Convert.ToDecimal(itemssezwppay.Cess);
                                        lstsezwppay_ItemDetails.Add(objb2b_ItemDetails);
                                    }

                                    objb2b_Document_Data.items = lstsezwppay_ItemDetails;
                                    objsezwp_Document_Data.Add(objb2b_Document_Data);
                                }
                            }
                            objsezwp_Data.docs = objsezwp_Document_Data;
                            lstsezwp_Data.Add(objsezwp_Data);
                        }

                    }
                    objANX1NormalFiling.sezwp = lstsezwp_Data;
                    #endregion
                    #region SEZ without payment
                    // Both trackers are reset, so this pass starts fresh in the same way as the
                    // with-payment pass.
                    sGSTINFind = "";
                    DocNo = "";
                    foreach (var itemssezwop in lstANX1SEZInvoices)
                    {
                        if (lstsezwop_Data.Any(x => x.ctin == itemssezwop.GSTIN))
                        {
                            continue;
                        }
                        else if (sGSTINFind != itemssezwop.GSTIN)
                        {
                            SEZwop_Data objsezwop_Data = new SEZwop_Data();
                            List<SEZwop_Document_Data> objsezwop_Document_Data = new List<SEZwop_Document_Data>();
                            sGSTINFind = itemssezwop.GSTIN;
                            objsezwop_Data.ctin = itemssezwop.GSTIN;

                            foreach (var itemssezwop1 in lstANX1SEZInvoices.Where(x => x.GSTIN == sGSTINFind))
                            {
                                // The without-payment variant carries only HSN, taxable value and
                                // rate per item. No tax amounts are written.
                                List<TaxableItemDetails> lstsezwoppay_ItemDetails = new List<TaxableItemDetails>();

                                if (objsezwop_Document_Data.Any(x => x.doc.num == itemssezwop1.DocNo))
                                {
                                    continue;
                                }
                                else if (DocNo != itemssezwop1.DocNo)
                                {
                                    DocNo = itemssezwop1.DocNo;
                                    SEZwop_Document_Data objb2b_Document_Data = new SEZwop_Document_Data();
                                    // A without-payment document has doctyp, flag, rfndelg and
                                    // pos, but no diffprcnt or clmrfnd, unlike the with-payment
                                    // one.
                                    objb2b_Document_Data.doctyp = itemssezwop1.DocType.Substring(0, 1);
                                    objb2b_Document_Data.flag = "";
                                    objb2b_Document_Data.rfndelg = "";
                                    string[] plsofsups = itemssezwop1.PlaceofSupply.Split('-');
                                    objb2b_Document_Data.pos = plsofsups[0];

                                    Document_Details objb2b_Document_Details = new Document_Details();
                                    objb2b_Document_Details.num = itemssezwop1.DocNo;
                                    objb2b_Document_Details.dt = itemssezwop1.DocDate;
                                    objb2b_Document_Details.val = Convert.ToDecimal(itemssezwop1.DocValue);
                                    objb2b_Document_Data.doc = objb2b_Document_Details;

                                    // Collects the taxable lines of this document for this GSTIN.
                                    // The taxes summed in the grouping are not copied.
                                    foreach (var itemssezwoppay in lstANX1SEZInvoices.Where(x => x.DocNo == DocNo && x.GSTIN == sGSTINFind))
                                    {
                                        TaxableItemDetails objb2b_ItemDetails = new TaxableItemDetails();
                                        objb2b_ItemDetails.hsn = itemssezwoppay.HSNCode;
                                        objb2b_ItemDetails.txval = Convert.ToDecimal(itemssezwoppay.TaxableValue);
                                        objb2b_ItemDetails.rate = Convert.ToDecimal(itemssezwoppay.Rate);
                                        lstsezwoppay_ItemDetails.Add(objb2b_ItemDetails);
                                    }

                                    objb2b_Document_Data.items = lstsezwoppay_ItemDetails;
                                    objsezwop_Document_Data.Add(objb2b_Document_Data);
                                }
                            }
                            objsezwop_Data.docs = objsezwop_Document_Data;
                            lstsezwop_Data.Add(objsezwop_Data);
                        }

                    }
                    objANX1NormalFiling.sezwop = lstsezwop_Data;
                    #endregion
                    #region DE
                    // Deemed exports follow the B2B pattern: one entry per counterparty GSTIN, and
                    // one document per number within it.
                    sGSTINFind = "";
                    DocNo = "";
                    foreach (var itemsde in lstANX1SDEInvoices)
                    {
                        if (lstde_Data.Any(x => x.ctin == itemsde.GSTIN))
                        {
                            continue;
                        }
                        else if (sGSTINFind != itemsde.GSTIN)
                        {
                            DE_Data objde_Data = new DE_Data();
                            List<DE_Document_Data> objde_Document_Data = new List<DE_Document_Data>();
                            sGSTINFind = itemsde.GSTIN;
                            objde_Data.ctin = itemsde.GSTIN;

                            foreach (var itemsde1 in lstANX1SDEInvoices.Where(x => x.GSTIN == sGSTINFind))
                            {
                                List<ItemDetails> lstde_Data_ItemDetails = new List<ItemDetails>();

                                if (objde_Document_Data.Any(x => x.doc.num == itemsde1.DocNo))
                                {
                                    continue;
                                }
                                else if (DocNo != itemsde1.DocNo)
                                {
                                    DocNo = itemsde1.DocNo;
                                    DE_Document_Data objde_Document_Data1 = new DE_Document_Data();
                                    // A deemed-export document gets every field set for a B2B
                                    // document, plus an empty clmrfnd.
                                    objde_Document_Data1.doctyp = itemsde1.DocType.Substring(0, 1);
                                    objde_Document_Data1.flag = "";
                                    objde_Document_Data1.diffprcnt = Convert.ToDecimal(0.65);
                                    objde_Document_Data1.sec7act = itemsde1.IsIGST.Substring(0, 1);
                                    objde_Document_Data1.rfndelg = "";
                                    string[] plsofsups = itemsde1.PlaceofSupply.Split('-');
                                    objde_Document_Data1.pos = plsofsups[0];
                                    objde_Document_Data1.clmrfnd = "";

                                    Document_Details objde_Document_Details = new Document_Details();
                                    objde_Document_Details.num = itemsde1.DocNo;
                                    objde_Document_Details.dt = itemsde1.DocDate;
                                    // Deemed-export values are taken from this line in the same
                                    // way as B2B.
                                    objde_Document_Details.val = Convert.ToDecimal(itemsde1.DocValue);
                                    objde_Document_Data1.doc = objde_Document_Details;

                                    // Items carry IGST, SGST, CGST and Cess, the same set as B2B.
                                    foreach (var itemsdepay in lstANX1SDEInvoices.Where(x => x.DocNo == DocNo && x.GSTIN == sGSTINFind))
                                    {
                                        ItemDetails objde_Data_ItemDetails = new ItemDetails();
                                        objde_Data_ItemDetails.hsn = itemsdepay.HSNCode;
                                        objde_Data_ItemDetails.txval = Convert.ToDecimal(itemsdepay.TaxableValue);
                                        objde_Data_ItemDetails.rate = Convert.ToDecimal(itemsdepay.Rate);
                                        objde_Data_ItemDetails.igst = Convert.ToDecimal(itemsdepay.IGST);
                                        objde_Data_ItemDetails.sgst = Convert.ToDecimal(itemsdepay.SGST);
                                        objde_Data_ItemDetails.cgst = Convert.ToDecimal(itemsdepay.CGST);
                                        objde_Data_ItemDetails.cess = Convert.ToDecimal(itemsdepay.Cess);
                                        lstde_Data_ItemDetails.Add(objde_Data_ItemDetails);
                                    }

                                    objde_Document_Data1.items = lstde_Data_ItemDetails;
                                    objde_Document_Data.Add(objde_Document_Data1);
                                }

                            }
                            objde_Data.docs = objde_Document_Data;
                            lstde_Data.Add(objde_Data);
                        }

                    }
                    objANX1NormalFiling.de = lstde_Data;


                    #endregion
                    #region Reverse Charge
                    // Tracks the supplier of the previous reverse-charge row written. It is
                    // separate from sGSTIN, which is the filer's own GSTIN.
                    string GSTIN = "";
                    foreach (var itemsrev in lstANX1REVInvoices)
                    {
                        // The entry and its document list are created before the filer-GSTIN test,
                        // so a skipped row only discards them.
                        Rev_Data objrev_Data = new Rev_Data();
                        List<Rev_Document_Data> objrev_Document_Data = new List<Rev_Document_Data>();
                        // Each reverse-charge entry carries the supplier's GSTIN as ctin. Rows
                        // whose supplier GSTIN equals the filer's GSTIN are skipped.
                        objrev_Data.ctin = itemsrev.GSTIN;
                        // Every reverse-charge entry is typed G, whatever the rows hold.
                        objrev_Data.type = "G";

                        List<ItemDetails> lstrev_ItemDetails = new List<ItemDetails>();
                        if (sGSTIN == itemsrev.GSTIN)
                        {
                            continue;
                        }
                        else if (GSTIN != itemsrev.GSTIN)
                        {
                            // Each entry written holds exactly one document. That document's pos
                            // and sec7act come from this first row of the supplier, and its items
                            // are every grouped row with the same GSTIN.
                            GSTIN = itemsrev.GSTIN;

                            Rev_Document_Data objrev_Document_Data1 = new Rev_Document_Data();
                            objrev_Document_Data1.diffprcnt = Convert.ToDecimal(0.65);
                            objrev_Document_Data1.sec7act = itemsrev.IsIGST.Substring(0, 1);
                            objrev_Document_Data1.rfndelg = "";
                            objrev_Document_Data1.flag = "";
                            string[] plsofsups = itemsrev.PlaceofSupply.Split('-');
                            objrev_Document_Data1.pos = plsofsups[0];
                            // RCM grouping merges documents, so each item here is a total per HSN
                            // and rate for the supplier, not a single invoice line. For example,
                            // two invoices at 18 percent with the same HSN, document type and POS
                            // give one item with their combined taxable value.
                            foreach (var itemsrevpay in lstANX1REVInvoices.Where(x => x.GSTIN == GSTIN))
                            {
                                ItemDetails objrev_ItemDetails = new ItemDetails();
                                objrev_ItemDetails.hsn = itemsrevpay.HSNCode;
                                objrev_ItemDetails.txval = Convert.ToDecimal(itemsrevpay.TaxableValue);
                                objrev_ItemDetails.rate = Convert.ToDecimal(itemsrevpay.Rate);
                                objrev_ItemDetails.igst = Convert.ToDecimal(itemsrevpay.IGST);
                                objrev_ItemDetails.sgst = Convert.ToDecimal(itemsrevpay.SGST);
                                objrev_ItemDetails.cgst = Convert.ToDecimal(itemsrevpay.CGST);
                                objrev_ItemDetails.cess = Convert.ToDecimal(itemsrevpay.Cess);
                                lstrev_ItemDetails.Add(objrev_ItemDetails);
                            }

                            objrev_Document_Data1.items = lstrev_ItemDetails;
                            objrev_Document_Data.Add(objrev_Document_Data1);

                            objrev_Data.docs = objrev_Document_Data;
                            lstrev_Data.Add(objrev_Data);
                        }
                    }
                    objANX1NormalFiling.rev = lstrev_Data;

                    #endregion
                    #region Imps Doman and SEZ
                    // Reused from the B2C section and cleared, so the import-of-services pass
                    // starts with no previous place of supply.
                    plsofsup = "";
                    List<string> lstIMPSPOS = new List<string>();
                    foreach (var itemsimps in lstANX1IMPSInvoices)
                    {
                        Imps_Data objimps = new Imps_Data();
                        // Import-of-services entries are opened once per place of supply, in the
                        // same way as B2C.
                        if (plsofsup != itemsimps.PlaceofSupply && !lstIMPSPOS.Contains(itemsimps.PlaceofSupply))
                        {
                            plsofsup = itemsimps.PlaceofSupply;
                            lstIMPSPOS.Add(plsofsup);
                            objimps.flag = "";
                            objimps.rfndelg = "";
                            string[] plsofsups = itemsimps.PlaceofSupply.Split('-');
                            objimps.pos = plsofsups[0];
                            List<InterItemDetails> lstimps_ItemDetails = new List<InterItemDetails>();
                            // Every grouped row with this place of supply becomes an item with
                            // HSN, taxable value, rate, IGST and Cess.
                            foreach (var item in lstANX1IMPSInvoices.Where(x => x.PlaceofSupply == plsofsup))
                            {
                                InterItemDetails objitemdetails = new InterItemDetails();
                                objitemdetails.hsn = item.HSNCode;
                                objitemdetails.txval = Convert.ToDecimal(item.TaxableValue);
                                objitemdetails.rate = Convert.ToDecimal(item.Rate);
                                objitemdetails.igst = Convert.ToDecimal(item.IGST);
                                objitemdetails.cess = Convert.ToDecimal(item.Cess);
                                lstimps_ItemDetails.Add(objitemdetails);

                            }
                            objimps.items = lstimps_ItemDetails;
                            lstimps_Data.Add(objimps);
                        }

                    }
                    objANX1NormalFiling.imps = lstimps_Data;

                    #endregion
                    #region Impg
                    // Holds the full place-of-supply text of the last import-of-goods entry
                    // written.
                    string sPOS = "";
                    foreach (var itemsimpg in lstANX1IMPGInvoices)
                    {
                        // Created for each row. It is used only when a new place-of-supply entry
                        // is opened and is otherwise discarded.
                        List<Impg_Document_Data> lstimpg_Document_Data = new List<Impg_Document_Data>();
                        // The test compares the full place-of-supply text with pos values that
                        // already hold only the code before '-'. It matches only when the text has
                        // no '-'.
                        if (lstimpg_Data.Any(x => x.pos == itemsimpg.PlaceofSupply))
                        {
                            continue;
                        }
                        else
                        {
                            Impg_Data objimpg = new Impg_Data();
                            string[] plsofsups = itemsimpg.PlaceofSupply.Split('-');
                            objimpg.pos = plsofsups[0];

                            // The previous-row test compares full place-of-supply texts, so
                            // consecutive rows for one place in grouped order open only one entry.
                            if (sPOS != itemsimpg.PlaceofSupply)
                            {
                                sPOS = itemsimpg.PlaceofSupply;

                                // One document is written per bill of entry for this place of
                                // supply. Each document receives only its own bill's lines.
                                foreach (var bill in lstANX1IMPGInvoices.Where(x => x.PlaceofSupply == sPOS).GroupBy(x => x.BillofEntryNumber))
                                {
                                    // Each bill of entry takes its header fields (document type,
                                    // number, date and value) from its first row.
                                    var item = bill.First();
                                    Impg_Document_Data objimpg_Document_Data = new Impg_Document_Data();
                                    objimpg_Document_Data.flag = "";
                                    // doctyp starts as Bill of Entry, the fixed text set in the
                                    // grouping. The ForEach after the bill loop cuts it to B.
                                    objimpg_Document_Data.doctyp = item.DocumentType;
                                    BillEntry_Details objimpg_BillEntry_Details = new BillEntry_Details();
                                    objimpg_BillEntry_Details.num = item.BillofEntryNumber;
                                    objimpg_BillEntry_Details.dt = item.BillofEntryDate;
                                    // BillofEntryValue is still text at this point. An empty value
                                    // throws FormatException, while null becomes 0.
                                    objimpg_BillEntry_Details.val = Convert.ToDecimal(item.BillofEntryValue);
                                    objimpg_Document_Data.boe = objimpg_BillEntry_Details;


                                    List<InterItemDetails> lstimpg_ItemDetails = new List<InterItemDetails>();
                                    foreach (var items in bill)
                                    {

                                        InterItemDetails objitemdetails_Data = new InterItemDetails();
                                        objitemdetails_Data.hsn = items.HSNCode;
                                        objitemdetails_Data.txval = Convert.ToDecimal(items.TaxableValue);
                                        objitemdetails_Data.rate = Convert.ToDecimal(items.Rate);
                                        objitemdetails_Data.igst = Convert.ToDecimal(items.IGST);
                                        objitemdetails_Data.cess = Convert.ToDecimal(items.Cess);
                                        lstimpg_ItemDetails.Add(objitemdetails_Data);
                                    }


                                    objimpg_Document_Data.items = lstimpg_ItemDetails;
                                    lstimpg_Document_Data.Add(objimpg_Document_Data);
                                }
                                objimpg.docs = lstimpg_Document_Data;
                                lstimpg_Data.Add(objimpg);
                            }
                            // Shortens every doctyp in every entry to its first character. Entries
                            // already shortened stay unchanged on later passes.
                            lstimpg_Data.ForEach(x => x.docs.ForEach(y => y.doctyp = y.doctyp.Substring(0, 1)));

                        }

                    }
                    objANX1NormalFiling.impg = lstimpg_Data;

                    #endregion
                    #region Impgsez
                    string BillofEntryNumber = "";
                    // One impgsez entry is added per supplier GSTIN. Nothing is added when there
                    // are no SEZ import rows.
                    foreach (string sSezGSTIN in lstANX1IMPGSEZInvoices.Select(x => x.GSTIN).Distinct())
                    {
                    Impgsez_Data objimpgsez = new Impgsez_Data();
                    List<Impgsez_Document_Data> lstimpgsez_Data_Document = new List<Impgsez_Document_Data>();

                    objimpgsez.ctin = sSezGSTIN;
                    // Cleared for each supplier, so the first bill of a new supplier is never
                    // compared with the previous supplier's last bill.
                    BillofEntryNumber = "";
                    foreach (var itemsimpgsez in lstANX1IMPGSEZInvoices.Where(x => x.GSTIN == sSezGSTIN))
                    {
                        List<InterItemDetails> lstimpgsez_ItemDetails = new List<InterItemDetails>();
                        // Bills of entry are unique by number. All rows with that number become
                        // the items of one document.
                        if (lstimpgsez_Data_Document.Any(x => x.boe.num == itemsimpgsez.BillofEntryNumber))
                        {
                            continue;
                        }
                        else if (BillofEntryNumber != itemsimpgsez.BillofEntryNumber)
                        {
                            BillofEntryNumber = itemsimpgsez.BillofEntryNumber;
                            Impgsez_Document_Data objimpg_Document_Data = new Impgsez_Document_Data();
                            // For SEZ imports, doctyp is the first character of the row's own
                            // document type, whereas the IMPG section starts from a fixed text.
                            objimpg_Document_Data.doctyp = itemsimpgsez.DocType.Substring(0, 1);
                            objimpg_Document_Data.flag = "";
                            objimpg_Document_Data.rfndelg = "";
                            string[] plsofsups = itemsimpgsez.PlaceofSupply.Split('-');
                            objimpg_Document_Data.pos = plsofsups[0];


                            BillEntry_Details objBillEntry_Details = new BillEntry_Details();
                            objBillEntry_Details.num = itemsimpgsez.BillofEntryNumber;
                            objBillEntry_Details.dt = itemsimpgsez.BillofEntryDate;
                            objBillEntry_Details.val = Convert.ToDecimal(itemsimpgsez.BillofEntryValue);
                            objimpg_Document_Data.boe = objBillEntry_Details;
                            // Items are matched by bill number and supplier, so lines of one bill
                            // with a different HSN or rate each become an item. IGSTPaid and
                            // CessPaid fill igst and cess.
                            foreach (var items in lstANX1IMPGSEZInvoices.Where(x => x.BillofEntryNumber == BillofEntryNumber && x.GSTIN == sSezGSTIN))
                            {

                                InterItemDetails objitemdetails_Data = new InterItemDetails();
                                objitemdetails_Data.hsn = items.HSNCode;
                                objitemdetails_Data.txval = Convert.ToDecimal(items.TaxableValue);
                                objitemdetails_Data.rate = Convert.ToDecimal(items.Rate);
                                objitemdetails_Data.igst = Convert.ToDecimal(items.IGSTPaid);
                                objitemdetails_Data.cess = Convert.ToDecimal(items.CessPaid);
                                lstimpgsez_ItemDetails.Add(objitemdetails_Data);

                            }
                            objimpg_Document_Data.items = lstimpgsez_ItemDetails;
                            lstimpgsez_Data_Document.Add(objimpg_Document_Data);

                        }

                    }

                    objimpgsez.docs = lstimpgsez_Data_Document;
                    lstimpgsez_Data.Add(objimpgsez);
                    }
                    objANX1NormalFiling.impgsez = lstimpgsez_Data;
                    #endregion
                    #region Ecom Supply Filing
                    List<Ecom_Data> lstecom_JSon = new List<Ecom_Data>();
                    // One e-commerce entry is written per grouped row. The grouping key includes
                    // document type and rate, so an operator GSTIN with two rates appears as two
                    // entries with the same etin.
                    foreach (var itemsecom in lstANX1EcomInvoices)
                    {
                        Ecom_Data objecom = new Ecom_Data();
                        objecom.etin = itemsecom.GSTINeCom;
                        // Blank operator values are written as 0 rather than failing conversion.
                        objecom.sup = Convert.ToDecimal(string.IsNullOrEmpty(itemsecom.ValSuppliesmade) ? "0" : itemsecom.ValSuppliesmade);
                        objecom.supr = Convert.ToDecimal(string.IsNullOrEmpty(itemsecom.ValSuppliesreturns) ? "0" : itemsecom.ValSuppliesreturns);
                        // nsup is the InvoiceValue total from the grouping, converted from double
                        // to decimal.
                        objecom.nsup = Convert.ToDecimal(itemsecom.NetValofSupplies);
                        objecom.igst = Convert.ToDecimal(itemsecom.IGST);
                        objecom.sgst = Convert.ToDecimal(itemsecom.SGST);
                        objecom.cgst = Convert.ToDecimal(itemsecom.CGST);
                        objecom.cess = Convert.ToDecimal(itemsecom.Cess);
                        lstecom_JSon.Add(objecom);
                    }
                    objANX1NormalFiling.ecom = lstecom_JSon;

                    // JavaScriptSerializer limits output to 2,097,152 characters by default. A
                    // larger return throws InvalidOperationException, and the exception is not
                    // caught in this method.
                    var serializerJson = new JavaScriptSerializer();
                    var testAnx1 = serializerJson.Serialize(objANX1NormalFiling);


                    // StreamWriter creates or overwrites FileName and writes UTF-8. The JSON is
                    // followed by a newline.
                    using (StreamWriter stramWtr = new StreamWriter(FileName))
                    {
                        stramWtr.WriteLine(testAnx1);
                    }


                    #endregion
                    #endregion
                    #endregion


                }

                else if (TypeofReturn == 2)
                {
                    #region Reconclie details JSOn
                    // The ANX2 layout sends only document identity (type, number and date) per
                    // counterparty, with empty action, checksum and ITC fields. Amounts are not
                    // included.
                    List<ANX1ExcelB2BInvoices> lstANX1B2BInvoices = new List<ANX1ExcelB2BInvoices>();
                    // The ANX2 branch uses three sections. It rebuilds its own intermediate lists
                    // from lstTableSummary with the same grouping as ANX1, but only each line's
                    // GSTIN, type, number and date reach the file.
                    List<ANX1ExcelSEZInvoices> lstANX1SEZInvoices = new List<ANX1ExcelSEZInvoices>();
                    List<ANX1ExcelDEInvoices> lstANX1SDEInvoices = new List<ANX1ExcelDEInvoices>();

                    #region B2B(Invoices)
                    // ANX2 B2B uses the purchase-side type "PurB2B", not the "SalB2B" used for
                    // ANX1.
                    List<Annexure1TableSummary> lstB2B = lstTableSummary.Where(x => x.NRBusinessType == "PurB2B").ToList();
                    if (lstB2B.Count() > 0 && lstB2B != null)
                    {

                        lstANX1B2BInvoices = lstB2B
                        .GroupBy(x => new { x.GSTIN, x.DocumentType, x.DocumentNumber, x.Documentdate, x.InvoiceValue, x.PlaceofSupply, x.IGSTAct, x.HSN, x.Rate })
                        .Select(z => new ANX1ExcelB2BInvoices
                        {
                            GSTIN = z.Key.GSTIN,
                            LegalName = sComapnyName,
                            DocType = z.Key.DocumentType,
                            DocNo = z.Key.DocumentNumber,
                            DocDate = z.Key.Documentdate,
                            DocValue = Convert.ToDouble(z.Key.InvoiceValue),
                            PlaceofSupply = z.Key.PlaceofSupply,
                            DiffTaxRate = string.Empty,
                            IsIGST = z.Key.IGSTAct,
                            HSNCode = z.Key.HSN,
                            Rate = Convert.ToDouble(z.Key.Rate),
                            TaxableValue = z.Sum(k => (string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue))),
                            IGST = z.Sum(k => (string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax))),
                            CGST = z.Sum(k => (string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDouble(k.Centraltax))),
                            SGST = z.Sum(k => (string.IsNullOrEmpty(k.StateUTtax) ? 0 : Convert.ToDouble(k.StateUTtax))),
                            Cess = z.Sum(k => (string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)))

                        }).ToList();
                    }
                    #endregion
                    #region SEZ
                    // SEZ rows are selected by the same EXPSEZ type as in ANX1.
                    List<Annexure1TableSummary> lstEXPSEZ = lstTableSummary.Where(x => x.NRBusinessType == "EXPSEZ").ToList();
                    if (lstEXPSEZ.Count() > 0 && lstEXPSEZ != null)
                    {
                        lstANX1SEZInvoices = lstEXPSEZ
                        .GroupBy(x => new { x.GSTIN, x.DocumentType, x.DocumentNumber, x.Documentdate, x.InvoiceValue, x.PlaceofSupply, x.ExportType, x.HSN, x.Rate })
                        .Select(z => new ANX1ExcelSEZInvoices
                        {
                            GSTIN = z.Key.GSTIN,
                            LegalName = sComapnyName,
                            DocType = z.Key.DocumentType,
                            DocNo = z.Key.DocumentNumber,
                            DocDate = z.Key.Documentdate,
                            DocValue = Convert.ToDouble(z.Key.InvoiceValue),
                            PlaceofSupply = z.Key.PlaceofSupply,
                            PaymentType = z.Key.ExportType == "SEZ supplies with payment" ? "WPAY" : "WOPAY",
                            DiffTaxRate = string.Empty,
                            ClaimRefund = string.Empty,
                            HSNCode = z.Key.HSN,
                            Rate = Convert.ToDouble(z.Key.Rate),
                            TaxableValue = z.Sum(k => (string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue))),
                            IGST = z.Sum(k => (string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax))),
                            Cess = z.Sum(k => (string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)))

                        }).ToList();
                    }
                    #endregion
                    #region DE
                    // Deemed-export rows use the DE type, which ANX1 also uses.
                    List<Annexure1TableSummary> lstDE = lstTableSummary.Where(x => x.NRBusinessType == "DE").ToList();
                    if (lstDE.Count() > 0 && lstDE != null)
                    {
                        lstANX1SDEInvoices = lstDE
                        .GroupBy(x => new { x.GSTIN, x.DocumentType, x.DocumentNumber, x.Documentdate, x.InvoiceValue, x.PlaceofSupply, x.IGSTAct, x.HSN, x.Rate })
                        .Select(z => new ANX1ExcelDEInvoices
                        {
                            GSTIN = z.Key.GSTIN,
                            LegalName = sComapnyName,
                            DocType = z.Key.DocumentType,
                            DocNo = z.Key.DocumentNumber,
                            DocDate = z.Key.Documentdate,
                            DocValue = Convert.ToDouble(z.Key.InvoiceValue),
                            PlaceofSupply = z.Key.PlaceofSupply,
                            DiffTaxRate = string.Empty,
                            IsIGST = z.Key.IGSTAct,
                            ClaimRefund = string.Empty,
                            HSNCode = z.Key.HSN,
                            Rate = Convert.ToDouble(z.Key.Rate),
                            TaxableValue = z.Sum(k => (string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue))),
                            IGST = z.Sum(k => (string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax))),
                            CGST = z.Sum(k => (string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDouble(k.Centraltax))),
                            SGST = z.Sum(k => (string.IsNullOrEmpty(k.StateUTtax) ? 0 : Convert.ToDouble(k.StateUTtax))),
                            Cess = z.Sum(k => (string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)))

                        }).ToList();
                    }
                    #endregion
                    #region Final Content
                    // Root of the ANX2 file. Besides the header fields, only b2b, sezwp, sezwop
                    // and de are assigned below.
                    TelsaRix.Schema.Models.NewReturns.NormalANX2 objANX1NormalFiling = new TelsaRix.Schema.Models.NewReturns.NormalANX2();
                    List<B2B_A2Data> lstb2b_Data = new List<B2B_A2Data>();
                    List<Sezwp_A2Data> lstsezwp_Data = new List<Sezwp_A2Data>();
                    List<Sezwop_A2Data> lstsezwop_Data = new List<Sezwop_A2Data>();
                    List<De_A2Data> lstde_Data = new List<De_A2Data>();

                    objANX1NormalFiling.gstin = sGSTIN;
                    objANX1NormalFiling.rtnprd = sRetPrd;
                    #region B2B Json data
                    string GSTIN = "";
                    foreach (var itemsb2b in lstANX1B2BInvoices)
                    {
                        // Allocated for each row and used only when a new counterparty is written.
                        List<A2Doc> lstb2b_A2Doc = new List<A2Doc>();
                        // A counterparty GSTIN is written once. All its documents are added when
                        // it first appears.
                        if (lstb2b_Data.Any(x => x.ctin == itemsb2b.GSTIN))
                        {
                            continue;
                        }
                        else                        
                        {
                            B2B_A2Data objb2bdata = new B2B_A2Data();
                            objb2bdata.ctin = itemsb2b.GSTIN;                            

                            // GSTIN is compared with the previous row only, so a GSTIN that is not
                            // yet in the list but equals the previous row is not added here.
                            if(GSTIN != itemsb2b.GSTIN)
                            {
                                GSTIN = itemsb2b.GSTIN;
                                // Each grouped line of the GSTIN becomes one A2Doc holding the
                                // first letter of its document type, its number and its date.
                                foreach (var itemsb2b1 in lstANX1B2BInvoices.Where(x => x.GSTIN == GSTIN))
                                {
                                    A2Doc objb2b_A2Doc = new A2Doc();
                                    // action, chksum and itcent are sent as empty strings on every
                                    // ANX2 document.
                                    objb2b_A2Doc.doctyp = itemsb2b1.DocType.Substring(0, 1);
                                    objb2b_A2Doc.action = "";
                                    objb2b_A2Doc.chksum = "";
                                    objb2b_A2Doc.itcent = "";

                                    A2Document_Details objb2b_Document_Details = new A2Document_Details();
                                    objb2b_Document_Details.num = itemsb2b1.DocNo;
                                    objb2b_Document_Details.dt = itemsb2b1.DocDate;
                                    objb2b_A2Doc.doc = objb2b_Document_Details;

                                    lstb2b_A2Doc.Add(objb2b_A2Doc);
                                }
                                
                                objb2bdata.docs = lstb2b_A2Doc;
                                lstb2b_Data.Add(objb2bdata);
                            }
                        }

                    }
                    objANX1NormalFiling.b2b = lstb2b_Data;
                    #endregion
                    #region SEZ with payment
                    // Cleared so the SEZ pass does not compare its first GSTIN with the last B2B
                    // counterparty.
                    GSTIN = "";
                    // The ANX2 SEZ sections, like the ANX1 ones, both read the full SEZ list
                    // without regard to PaymentType.
                    foreach (var itemssezwp in lstANX1SEZInvoices)
                    {
                        List<A2Doc> lstsezwp_A2Doc = new List<A2Doc>();
                        // SEZ and DE counterparties are checked against their own section's list,
                        // so each GSTIN is written once per section.
                        if (lstsezwp_Data.Any(x => x.ctin == itemssezwp.GSTIN))
                        {
                            continue;
                        }
                        else
                        {
                            Sezwp_A2Data objsezwp_Data = new Sezwp_A2Data();
                            objsezwp_Data.ctin = itemssezwp.GSTIN;
                            if(GSTIN != itemssezwp.GSTIN)
                            {
                                GSTIN = itemssezwp.GSTIN;
                                foreach (var itemssezwp1 in lstANX1SEZInvoices.Where(x => x.GSTIN == GSTIN))
                                {
                                    A2Doc objsezwp_A2Doc = new A2Doc();
                                    objsezwp_A2Doc.doctyp = itemssezwp1.DocType.Substring(0, 1);
                                    objsezwp_A2Doc.action = "";
                                    objsezwp_A2Doc.chksum = "";
                                    objsezwp_A2Doc.itcent = "";

                                    A2Document_Details objsezwp_Document_Details = new A2Document_Details();
                                    objsezwp_Document_Details.num = itemssezwp1.DocNo;
                                    objsezwp_Document_Details.dt = itemssezwp1.DocDate;
                                    objsezwp_A2Doc.doc = objsezwp_Document_Details;

                                    lstsezwp_A2Doc.Add(objsezwp_A2Doc);

                                }
                                objsezwp_Data.docs = lstsezwp_A2Doc;
                                lstsezwp_Data.Add(objsezwp_Data);
                            }                            
                        }

                    }
                    objANX1NormalFiling.sezwp = lstsezwp_Data;
                    #endregion
                    #region SEZ without payment
                    // Reset so the without-payment pass starts with no previous counterparty.
                    GSTIN = "";
                    foreach (var itemssezwop in lstANX1SEZInvoices)
                    {
                        List<A2Doc> lstsezwop_A2Doc = new List<A2Doc>();
                        if (lstsezwop_Data.Any(x => x.ctin == itemssezwop.GSTIN))
                        {
                            continue;
                        }
                        else
                        {
                            Sezwop_A2Data objsezwop_Data = new Sezwop_A2Data();
                           
                            objsezwop_Data.ctin = itemssezwop.GSTIN;

                            if(GSTIN != itemssezwop.GSTIN)
                            {
                                GSTIN = itemssezwop.GSTIN;
                                foreach (var itemssezwop1 in lstANX1SEZInvoices.Where(x => x.GSTIN == GSTIN))
                                {
                                    A2Doc objsezwop_A2Doc = new A2Doc();
                                    objsezwop_A2Doc.doctyp = itemssezwop1.DocType.Substring(0, 1);
                                    objsezwop_A2Doc.action = "";
                                    objsezwop_A2Doc.chksum = "";
                                    objsezwop_A2Doc.itcent = "";

                                    A2Document_Details objsezwop_Document_Details = new A2Document_Details();
                                    objsezwop_Document_Details.num = itemssezwop1.DocNo;
                                    objsezwop_Document_Details.dt = itemssezwop1.DocDate;
                                    objsezwop_A2Doc.doc = objsezwop_Document_Details;

                                    lstsezwop_A2Doc.Add(objsezwop_A2Doc);
                                }
                                objsezwop_Data.docs = lstsezwop_A2Doc;
                                lstsezwop_Data.Add(objsezwop_Data);
                            }                            
                        }

                    }
                    objANX1NormalFiling.sezwop = lstsezwop_Data;
                    #endregion
                    #region DE
                    // Reset for the deemed-export pass in the same way.
                    GSTIN = "";
                    foreach (var itemsde in lstANX1SDEInvoices)
                    {
                        List<A2Doc> lstde_A2Doc = new List<A2Doc>();
                        if (lstde_Data.Any(x => x.ctin == itemsde.GSTIN))
                        {
                            continue;
                        }
                        else 
                        {
                            De_A2Data objde_Data = new De_A2Data();
                            objde_Data.ctin = itemsde.GSTIN;
                            if(GSTIN != itemsde.GSTIN)
                            {
                                GSTIN = itemsde.GSTIN;

                                // Every grouped DE line of this counterparty becomes an A2Doc with
                                // type letter, number and date. Amounts are not read.
                                foreach (var itemsde1 in lstANX1SDEInvoices.Where(x => x.GSTIN == GSTIN))
                                {
                                    A2Doc objde_A2Doc = new A2Doc();
                                    objde_A2Doc.doctyp = itemsde1.DocType.Substring(0, 1);
                                    objde_A2Doc.action = "";
                                    objde_A2Doc.chksum = "";
                                    objde_A2Doc.itcent = "";

                                    A2Document_Details objde_Document_Details = new A2Document_Details();
                                    objde_Document_Details.num = itemsde1.DocNo;
                                    objde_Document_Details.dt = itemsde1.DocDate;
                                    objde_A2Doc.doc = objde_Document_Details;

                                    lstde_A2Doc.Add(objde_A2Doc);                                    
                                }
                                objde_Data.docs = lstde_A2Doc;
                                lstde_Data.Add(objde_Data);
                            }                            
                        }

                    }
                    objANX1NormalFiling.de = lstde_Data;


                    #endregion
                    // Serialized with the same default JavaScriptSerializer limits as the ANX1
                    // file.
                    var serializerJson = new JavaScriptSerializer();
                    var testAnx1 = serializerJson.Serialize(objANX1NormalFiling);


                    // The file at FileName is created or overwritten. Nothing is written unless
                    // every section above finished.
                    using (StreamWriter stramWtr = new StreamWriter(FileName))
                    {
                        stramWtr.WriteLine(testAnx1);
                    }
                    #endregion
                    #endregion

                }

            }
            else
            {
                // An empty summary list gives false and no file, whatever TypeofReturn is.
                return false;
            }

            // Reached after writing for TypeofReturn 1 and 2, and also for any other value, in
            // which case nothing was written.
            return true;
        }

        /// <summary>
        /// Writes the payment JSON from rows with SNO "1", "2" and "3", which are mapped to nonrev,
        /// rev and itc in that order. An empty list returns false. A missing row, a duplicate SNO,
        /// a non-numeric amount or a write error is caught and also returns false.
        /// </summary>
        public bool GenerateJsonForNormalPMT(List<DGVGSTNormalForm>lstdata,string sGSTIN,string FileName,string sRetPrd)
        {
            // The list must not be null; Count() is called before the try block.
            if (lstdata.Count() > 0)
            {
                // Everything from the row lookups to the file write is inside this try, so any
                // failure gives false, with no message and no log entry.
                try
                {
                    // The first SingleOrDefault result replaces this initial instance before it is
                    // ever read.
                    DGVGSTNormalForm objNormalFormData = new DGVGSTNormalForm();
                    #region Normal PMT
                    NormalPMT objPMTData = new NormalPMT();
                    Table3 objPMTtble3 = new Table3();

                    // The header GSTIN and return period are copied as passed.
                    objPMTData.gstin = sGSTIN;
                    objPMTData.rtnprd = sRetPrd;

                    Nonrev nonrev = new Nonrev();
                    // SingleOrDefault throws if two rows share the SNO and returns null if none
                    // does. Either case ends in the catch below.
                    objNormalFormData = lstdata.Where(x => x.SNO == "1").SingleOrDefault();
                    // Convert.ToDecimal on a string returns 0 for null but throws FormatException
                    // for an empty text. A blank cell in row 1 therefore makes the method return
                    // false, while a null value is written as 0.
                    nonrev.igst = Convert.ToDecimal(objNormalFormData.Integratedtax);
                    nonrev.cgst = Convert.ToDecimal(objNormalFormData.Centraltax);
                    nonrev.sgst = Convert.ToDecimal(objNormalFormData.StateUTtax);
                    nonrev.cess = Convert.ToDecimal(objNormalFormData.Cess);

                    Nonrev rev = new Nonrev();
                    // Row 2 feeds rev through the same Nonrev shape. The lookup is by exact text,
                    // so an SNO written as 02, or as 2 with a space, does not match; the null
                    // result then throws and the method returns false.
                    objNormalFormData = lstdata.Where(x => x.SNO == "2").SingleOrDefault();
                    rev.igst = Convert.ToDecimal(objNormalFormData.Integratedtax);
                    rev.cgst = Convert.ToDecimal(objNormalFormData.Centraltax);
                    rev.sgst = Convert.ToDecimal(objNormalFormData.StateUTtax);
                    rev.cess = Convert.ToDecimal(objNormalFormData.Cess);

                    Nonrev itc = new Nonrev();
                    // Row 3 feeds itc. Rows with any other SNO in the list are ignored.
                    objNormalFormData = lstdata.Where(x => x.SNO == "3").SingleOrDefault();
                    itc.igst = Convert.ToDecimal(objNormalFormData.Integratedtax);
                    itc.cgst = Convert.ToDecimal(objNormalFormData.Centraltax);
                    itc.sgst = Convert.ToDecimal(objNormalFormData.StateUTtax);
                    itc.cess = Convert.ToDecimal(objNormalFormData.Cess);

                    // Whenever a file is written, table3 holds these three blocks.
                    objPMTtble3.nonrev = nonrev;
                    objPMTtble3.rev = rev;
                    objPMTtble3.itc = itc;

                    objPMTData.table3 = objPMTtble3;
                    var serializerJson = new JavaScriptSerializer();
                    var testPMT = serializerJson.Serialize(objPMTData);

                    // The file is written only after all three rows have converted. A failure
                    // before this point leaves any existing file at FileName unchanged.
                    using (StreamWriter stramWtr = new StreamWriter(FileName))
                    {
                        stramWtr.WriteLine(testPMT);
                    }
                    #endregion

                }
                catch (Exception)
                {
                    // The exception is discarded, so the caller cannot tell a missing row from a
                    // write error.
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the main-return JSON from fixed SNO rows of each table list. Only certain rows
        /// are read from each table: 3A row 8; 3C rows 3, 4 and 5; 3D rows 1 to 4; 4A rows 4, 10
        /// and 11; 4B rows 2 to 5; 4E rows 1 and 2; and 6 rows 1 to 4. A missing or duplicated row,
        /// a null list or an unparsable amount makes the method return false.
        /// </summary>
        public bool GenerateJsonForNormalRET(GSTNormalFormDataList objNormalFormData, string sGSTIN, string FileName,string sRetPrd)
        {


            // Only the container is checked for null. A null table list inside it makes Where
            // throw ArgumentNullException, which the catch turns into false.
            if (objNormalFormData != null)
            {
                try
                {
                    // Each table below reads fixed SNO rows by exact text and converts their
                    // amounts. The first row that is missing, duplicated or unparsable ends the
                    // method with false.
                    NormalRET1 objnormalRET1 = new NormalRET1();
                    objnormalRET1.gstin = sGSTIN;
                    objnormalRET1.rtnprd = sRetPrd;
                    // isnil and reset are always sent empty.
                    objnormalRET1.isnil = "";
                    objnormalRET1.reset = "";
                    DGVGSTNormalForm objdata = new DGVGSTNormalForm();
                    #region Table3A             
                    // Row 8 of table 3A becomes priorliab. No other 3A row is read.
                    objdata = objNormalFormData.lstTbl_3A.Where(x => x.SNO == "8").SingleOrDefault();
                    Tbl3a objTbl3a = new Tbl3a();
                    TTax objTTax = new TTax();
                    // A null amount converts to 0. An empty text throws FormatException, which
                    // ends the method with false.
                    objTTax.txval = Convert.ToDecimal(objdata.TaxableValue);
                    objTTax.igst = Convert.ToDecimal(objdata.Integratedtax);
                    objTTax.cgst = Convert.ToDecimal(objdata.Centraltax);
                    objTTax.sgst = Convert.ToDecimal(objdata.StateUTtax);
                    objTTax.cess = Convert.ToDecimal(objdata.Cess);
                    objTbl3a.priorliab = objTTax;
                    Expliab objExpliab3a = new Expliab();
                    // The export-liability block is always zero in tables 3A and 3C. Only the
                    // listed rows feed real amounts.
                    objExpliab3a.txval = 0;
                    objExpliab3a.igst = 0;
                    objExpliab3a.cess = 0;
                    objTbl3a.expliab = objExpliab3a;
                    objnormalRET1.tbl3a = objTbl3a;
                    #endregion

                    #region Table3C
                    Tbl3c objTbl3c = new Tbl3c();
                    // Rows 3, 4 and 5 of table 3C fill advrec, advadj and rdctn, in that order.
                    objdata = objNormalFormData.lstTbl_3C.Where(x => x.SNO == "3").SingleOrDefault();
                    TTax objadvreq = new TTax();
                    objadvreq.txval = Convert.ToDecimal(objdata.TaxableValue);
                    objadvreq.igst = Convert.ToDecimal(objdata.Integratedtax);
                    objadvreq.cgst = Convert.ToDecimal(objdata.Centraltax);
                    objadvreq.sgst = Convert.ToDecimal(objdata.StateUTtax);
                    objadvreq.cess = Convert.ToDecimal(objdata.Cess);
                    objTbl3c.advrec = objadvreq;
                    objdata = objNormalFormData.lstTbl_3C.Where(x => x.SNO == "4").SingleOrDefault();
                    TTax objadvadj = new TTax();
                    objadvadj.txval = Convert.ToDecimal(objdata.TaxableValue);
                    objadvadj.igst = Convert.ToDecimal(objdata.Integratedtax);
                    objadvadj.cgst = Convert.ToDecimal(objdata.Centraltax);
                    objadvadj.sgst = Convert.ToDecimal(objdata.StateUTtax);
                    objadvadj.cess = Convert.ToDecimal(objdata.Cess);
                    objTbl3c.advadj = objadvadj;
                    objdata = objNormalFormData.lstTbl_3C.Where(x => x.SNO == "5").SingleOrDefault();
                    TTax objReduction = new TTax();
                    objReduction.txval = Convert.ToDecimal(objdata.TaxableValue);
                    objReduction.igst = Convert.ToDecimal(objdata.Integratedtax);
                    objReduction.cgst = Convert.ToDecimal(objdata.Centraltax);
                    objReduction.sgst = Convert.ToDecimal(objdata.StateUTtax);
                    objReduction.cess = Convert.ToDecimal(objdata.Cess);
                    objTbl3c.rdctn = objReduction;
                    Expliab objExpliab = new Expliab();
                    objExpliab.txval = 0;
                    objExpliab.igst = 0;
                    objExpliab.cess = 0;
                    objTbl3c.expliab = objExpliab;
                    objnormalRET1.tbl3c = objTbl3c;
                    #endregion
                    #region Table3D
                    // 3D rows 1 to 4 map in order to expnil, nongst, revnet and impgsez, and each
                    // block holds only txval.
                    Tbl3d objTbl3d = new Tbl3d();
                    T3dTax objT3dTax = new T3dTax();
                    // Table 3D takes only the taxable value of each row. A missing row throws on
                    // the property access and is caught below.
                    objT3dTax.txval = Convert.ToDecimal(objNormalFormData.lstTbl_3D.Where(x => x.SNO == "1").SingleOrDefault().TaxableValue);
                    objTbl3d.expnil = objT3dTax;
                    objT3dTax = new T3dTax();
                    objT3dTax.txval = Convert.ToDecimal(objNormalFormData.lstTbl_3D.Where(x => x.SNO == "2").SingleOrDefault().TaxableValue);
                    objTbl3d.nongst = objT3dTax;
                    objT3dTax = new T3dTax();
                    objT3dTax.txval = Convert.ToDecimal(objNormalFormData.lstTbl_3D.Where(x => x.SNO == "3").SingleOrDefault().TaxableValue);
                    objTbl3d.revnet = objT3dTax;
                    objT3dTax = new T3dTax();
                    objT3dTax.txval = Convert.ToDecimal(objNormalFormData.lstTbl_3D.Where(x => x.SNO == "4").SingleOrDefault().TaxableValue);
                    objTbl3d.impgsez = objT3dTax;

                    objnormalRET1.tbl3d = objTbl3d;
                    #endregion
                    #region Table4A
                    Tbl4a objTbl4a = new Tbl4a();
                    // 4A rows 4, 10 and 11 map to elgcrdt, provcrdt and itcadj. The rows in
                    // between are not read.
                    objdata = objNormalFormData.lstTbl_4A.Where(x => x.SNO == "4").SingleOrDefault();
                    TTax objTTax4A = new TTax();
                    objTTax4A.txval = Convert.ToDecimal(objdata.TaxableValue);
                    objTTax4A.igst = Convert.ToDecimal(objdata.Integratedtax);
                    objTTax4A.cgst = Convert.ToDecimal(objdata.Centraltax);
                    objTTax4A.sgst = Convert.ToDecimal(objdata.StateUTtax);
                    objTTax4A.cess = Convert.ToDecimal(objdata.Cess);
                    objTbl4a.elgcrdt = objTTax4A;
                    objdata = objNormalFormData.lstTbl_4A.Where(x => x.SNO == "10").SingleOrDefault();
                    TTax objTTax4APrivison = new TTax();
                    objTTax4APrivison.txval = Convert.ToDecimal(objdata.TaxableValue);
                    objTTax4APrivison.igst = Convert.ToDecimal(objdata.Integratedtax);
                    objTTax4APrivison.cgst = Convert.ToDecimal(objdata.Centraltax);
                    objTTax4APrivison.sgst = Convert.ToDecimal(objdata.StateUTtax);
                    objTTax4APrivison.cess = Convert.ToDecimal(objdata.Cess);
                    objTbl4a.provcrdt = objTTax4APrivison;
                    objdata = objNormalFormData.lstTbl_4A.Where(x => x.SNO == "11").SingleOrDefault();
                    TTax objTTax4Aitcadj = new TTax();
                    objTTax4Aitcadj.txval = Convert.ToDecimal(objdata.TaxableValue);
                    objTTax4Aitcadj.igst = Convert.ToDecimal(objdata.Integratedtax);
                    objTTax4Aitcadj.cgst = Convert.ToDecimal(objdata.Centraltax);
                    objTTax4Aitcadj.sgst = Convert.ToDecimal(objdata.StateUTtax);
                    objTTax4Aitcadj.cess = Convert.ToDecimal(objdata.Cess);
                    objTbl4a.itcadj = objTTax4Aitcadj;

                    objnormalRET1.tbl4a = objTbl4a;
                    #endregion
                    #region Table4B
                    Tbl4b objTbl4b = new Tbl4b();
                    // 4B rows 2 to 5 map in order to itcrevinv, inelgcredits, itcrev and
                    // itcrevoth.
                    objdata = objNormalFormData.lstTbl_4B.Where(x => x.SNO == "2").SingleOrDefault();
                    TTax objTTax4B = new TTax();
                    objTTax4B.txval = Convert.ToDecimal(objdata.TaxableValue);
                    objTTax4B.igst = Convert.ToDecimal(objdata.Integratedtax);
                    objTTax4B.cgst = Convert.ToDecimal(objdata.Centraltax);
                    objTTax4B.sgst = Convert.ToDecimal(objdata.StateUTtax);
                    objTTax4B.cess = Convert.ToDecimal(objdata.Cess);
                    objTbl4b.itcrevinv = objTTax4B;
                    objdata = objNormalFormData.lstTbl_4B.Where(x => x.SNO == "3").SingleOrDefault();
                    TTax objTTax4Bavlcrdt = new TTax();
                    objTTax4Bavlcrdt.txval = Convert.ToDecimal(objdata.TaxableValue);
                    objTTax4Bavlcrdt.igst = Convert.ToDecimal(objdata.Integratedtax);
                    objTTax4Bavlcrdt.cgst = Convert.ToDecimal(objdata.Centraltax);
                    objTTax4Bavlcrdt.sgst = Convert.ToDecimal(objdata.StateUTtax);
                    objTTax4Bavlcrdt.cess = Convert.ToDecimal(objdata.Cess);
                    objTbl4b.inelgcredits = objTTax4Bavlcrdt;

                    objdata = objNormalFormData.lstTbl_4B.Where(x => x.SNO == "4").SingleOrDefault();
                    TTax objTTax4Bavlcrdtrsvd = new TTax();
                    objTTax4Bavlcrdtrsvd.txval = Convert.ToDecimal(objdata.TaxableValue);
                    objTTax4Bavlcrdtrsvd.igst = Convert.ToDecimal(objdata.Integratedtax);
                    objTTax4Bavlcrdtrsvd.cgst = Convert.ToDecimal(objdata.Centraltax);
                    objTTax4Bavlcrdtrsvd.sgst = Convert.ToDecimal(objdata.StateUTtax);
                    objTTax4Bavlcrdtrsvd.cess = Convert.ToDecimal(objdata.Cess);
                    objTbl4b.itcrev = objTTax4Bavlcrdtrsvd;
                    objdata = objNormalFormData.lstTbl_4B.Where(x => x.SNO == "5").SingleOrDefault();
                    TTax objTTax4BPrivision = new TTax();
                    objTTax4BPrivision.txval = Convert.ToDecimal(objdata.TaxableValue);
                    objTTax4BPrivision.igst = Convert.ToDecimal(objdata.Integratedtax);
                    objTTax4BPrivision.cgst = Convert.ToDecimal(objdata.Centraltax);
                    objTTax4BPrivision.sgst = Convert.ToDecimal(objdata.StateUTtax);
                    objTTax4BPrivision.cess = Convert.ToDecimal(objdata.Cess);
                    objTbl4b.itcrevoth = objTTax4BPrivision;
                    objnormalRET1.tbl4b = objTbl4b;
                    #endregion
                    #region Table4ITC
                    Tbl4itc objTbl4itc = new Tbl4itc();
                    // The tbl4itc block is read from the 4E list, not from a list named after it.
                    objdata = objNormalFormData.lstTbl_4E.Where(x => x.SNO == "1").SingleOrDefault();
                    TTax objTTax4ItcCG = new TTax();
                    objTTax4ItcCG.txval = Convert.ToDecimal(objdata.TaxableValue);
                    objTTax4ItcCG.igst = Convert.ToDecimal(objdata.Integratedtax);
                    objTTax4ItcCG.cgst = Convert.ToDecimal(objdata.Centraltax);
                    objTTax4ItcCG.sgst = Convert.ToDecimal(objdata.StateUTtax);
                    objTTax4ItcCG.cess = Convert.ToDecimal(objdata.Cess);
                    objTbl4itc.itccg = objTTax4ItcCG;

                    // Row 2 of 4E fills itccs, after row 1 filled itccg.
                    objdata = objNormalFormData.lstTbl_4E.Where(x => x.SNO == "2").SingleOrDefault();
                    TTax objTTax4Itccs = new TTax();
                    objTTax4Itccs.txval = Convert.ToDecimal(objdata.TaxableValue);
                    objTTax4Itccs.igst = Convert.ToDecimal(objdata.Integratedtax);
                    objTTax4Itccs.cgst = Convert.ToDecimal(objdata.Centraltax);
                    objTTax4Itccs.sgst = Convert.ToDecimal(objdata.StateUTtax);
                    objTTax4Itccs.cess = Convert.ToDecimal(objdata.Cess);
                    objTbl4itc.itccs = objTTax4Itccs;
                    objnormalRET1.tbl4itc = objTbl4itc;
                    #endregion
                    #region Table6
                    Tbl6 objTbl6= new Tbl6();
                    // Table 6 rows carry no taxable value, so only the four tax amounts are
                    // copied. Row 1 fills intrlatefiling.
                    objdata = objNormalFormData.lstTbl_6.Where(x => x.SNO == "1").SingleOrDefault();
                    T6Tax objT6Tax1 = new T6Tax();
                    objT6Tax1.igst = Convert.ToDecimal(objdata.Integratedtax);
                    objT6Tax1.cgst = Convert.ToDecimal(objdata.Centraltax);
                    objT6Tax1.sgst = Convert.ToDecimal(objdata.StateUTtax);
                    objT6Tax1.cess = Convert.ToDecimal(objdata.Cess);
                    objTbl6.intrlatefiling = objT6Tax1;

                    // The late-report and rejection interest blocks are always written as zero.
                    T6Tax objT6Tax2 = new T6Tax();
                    objT6Tax2.igst = 0;
                    objT6Tax2.cgst = 0;
                    objT6Tax2.sgst = 0;
                    objT6Tax2.cess = 0;
                    objTbl6.intrlatereport = objT6Tax2;

                    T6Tax objT6Tax3 = new T6Tax();
                    objT6Tax3.igst = 0;
                    objT6Tax3.cgst = 0;
                    objT6Tax3.sgst = 0;
                    objT6Tax3.cess = 0;
                    objTbl6.intrreja = objT6Tax3;

                    // Rows 2 and 3 fill intritcrev and intrrev, and row 4 fills the single
                    // othrliab entry below.
                    objdata = objNormalFormData.lstTbl_6.Where(x => x.SNO == "2").SingleOrDefault();
                    T6Tax objT6Tax4 = new T6Tax();
                    objT6Tax4.igst = Convert.ToDecimal(objdata.Integratedtax);
                    objT6Tax4.cgst = Convert.ToDecimal(objdata.Centraltax);
                    objT6Tax4.sgst = Convert.ToDecimal(objdata.StateUTtax);
                    objT6Tax4.cess = Convert.ToDecimal(objdata.Cess);
                    objTbl6.intritcrev = objT6Tax4;

                    objdata = objNormalFormData.lstTbl_6.Where(x => x.SNO == "3").SingleOrDefault();
                    T6Tax objT6Tax5 = new T6Tax();
                    objT6Tax5.igst = Convert.ToDecimal(objdata.Integratedtax);
                    objT6Tax5.cgst = Convert.ToDecimal(objdata.Centraltax);
                    objT6Tax5.sgst = Convert.ToDecimal(objdata.StateUTtax);
                    objT6Tax5.cess = Convert.ToDecimal(objdata.Cess);
                    objTbl6.intrrev = objT6Tax5;

                    objdata = objNormalFormData.lstTbl_6.Where(x => x.SNO == "4").SingleOrDefault();
                    // othrliab is a list in the JSON, but it always holds exactly one entry, taken
                    // from row 4.
                    List<T6Tax> objT6Taxothrliablities = new List<T6Tax>();
                    T6Tax objT6Taxothrliablities1 = new T6Tax();
                    objT6Taxothrliablities1.igst = Convert.ToDecimal(objdata.Integratedtax);
                    objT6Taxothrliablities1.cgst = Convert.ToDecimal(objdata.Centraltax);
                    objT6Taxothrliablities1.sgst = Convert.ToDecimal(objdata.StateUTtax);
                    objT6Taxothrliablities1.cess = Convert.ToDecimal(objdata.Cess);
                    objT6Taxothrliablities.Add(objT6Taxothrliablities1);
                    objTbl6.othrliab = objT6Taxothrliablities;

                    objnormalRET1.tbl6 = objTbl6;
                    #endregion
                    var serializerJson = new JavaScriptSerializer();
                    var testRetrunFiling = serializerJson.Serialize(objnormalRET1);

                    // The file is overwritten each time. Nothing is written if any earlier step
                    // threw.
                    using (StreamWriter stramWtr = new StreamWriter(FileName))
                    {
                        stramWtr.WriteLine(testRetrunFiling);
                    }
                }
                catch (Exception)
                {
                    // Returns false without logging, and the message of the failing step is
                    // discarded.
                    return false;

                }
            }
            else
            {
                return false;
            }
            // Reached only after the file has been written.
            return true;
        }

        #endregion

    }
}
