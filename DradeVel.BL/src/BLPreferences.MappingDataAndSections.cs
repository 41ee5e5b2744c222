/*
 * Reads GST section definitions and their field mappings from tables whose names end in a year id,
 * and turns each result row into a VoucherMapping or GSTFieldsMapping object. Every method builds
 * a SQL string, runs it through objBLReg.GetData for the given company, and copies named columns
 * from the first table of the returned DataSet into new objects. The section readers differ only
 * in their WHERE filters and joins, while the mapping readers join cGST_Sections to
 * cGST_Sectiondetails on iSId and return one entry per detail row. Exceptions are logged to
 * Focus8GSTBL.log, copied into strError and turned into a null result, so callers must check for
 * null before using a list.
 */
#region NameSpaces
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
#endregion //NameSpaces

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        #region Get Purchase Types
        /// <summary>
        /// Method to get the sections of purchase voucher types.
        /// </summary>
        /// <param name="strError"></param>
        /// <returns>List<VoucherMapping></returns>
        public List<VoucherMapping> GetPurchaseVTypesClassData(int iCompId, ref string strError)
        {
            // The list is created before the try block so that a query matching no rows still
            // returns an empty list, which callers can tell apart from the null returned on
            // failure.
            List<VoucherMapping> objCnvmLst = new List<VoucherMapping>();
            try
            {
                string Query = string.Empty;
                // This first instance is never added; each loop pass replaces it with a fresh
                // object, so no two list entries share one instance.
                VoucherMapping objCnvm = new VoucherMapping();
                // The mask keeps bits 8 to 15 of iVoucherType and drops the low byte before the IN
                // test. For example, 2561 & 0xff00 gives 2560, which is in the list, so that row
                // is kept; 2816 & 0xff00 gives 2816, which is not, so that row is dropped. The
                // table suffix comes from GetiYearID.iYearID, so year 5 reads cGST_Sections_5.
                string strQry = "select * from cGST_Sections_" + GetiYearID.iYearID.ToString() + " where (iVoucherType&0xff00) in (2560,1280,768,6400,2304,7936,8192)";
                // GetData takes Query by ref; when it returns null, the text left in Query is what
                // gets logged and handed back as strError.
                DataSet dsCnvmpdata = objBLReg.GetData(strQry, ref Query, iCompId);

                // A null DataSet means the query failed, not that it found nothing; zero rows
                // still take this branch and give an empty list.
                if (dsCnvmpdata != null)
                {
                    // Only Tables[0] is read. A DataSet with no tables would throw here and end in
                    // the catch block with a null result.
                    for (int i = 0; i < dsCnvmpdata.Tables[0].Rows.Count; i++)
                    {
                        objCnvm = new VoucherMapping();
                        DataRow dr = dsCnvmpdata.Tables[0].Rows[i];
                        // Convert.ToInt32 and Convert.ToBoolean throw on DBNull, so one row with a
                        // NULL in an int or bit column aborts the whole call with null.
                        // Convert.ToString turns DBNull into an empty string instead.
                        objCnvm.iSId = Convert.ToInt32(dr["iSId"]);
                        objCnvm.sRetrunName = Convert.ToString(dr["sRetrunName"]);
                        objCnvm.sSectionName = Convert.ToString(dr["sSectionName"]);
                        objCnvm.iNatureOfDocument = Convert.ToInt32(dr["iNatureOfDocument"]);
                        objCnvm.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        // The three flag columns are read as booleans; any value Convert.ToBoolean
                        // cannot handle ends the call in the catch block.
                        objCnvm.bBTypeselection = Convert.ToBoolean(dr["bBTypeselection"]);
                        objCnvm.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(dr["bCreateExtrafieldsIndiffTab"]);
                        objCnvm.bEWaybill = Convert.ToBoolean(dr["bEWaybill"]);
                        objCnvmLst.Add(objCnvm);
                    }
                }
                else
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsData : GetData - " + Query);
                    // On a failed GetData the caller gets GetData's own message rather than an
                    // exception message, and no list.
                    strError = Query;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a conversion error partway through the rows, discards the
                // rows already read; the caller never gets a partial list.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsData : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return objCnvmLst;
        }
        #endregion //Get purchases
        #region Voucher Mapping Data by VType and Btype
        /// <summary>
        /// To GetVoucherMappingData.
        /// </summary>
        /// <param name="iVType"></param>
        /// <param name="sBType"></param>
        /// <param name="strError"></param>
        /// <returns>List<GSTFieldsMapping></returns>
        public List<GSTFieldsMapping> GetVoucherMappingDatabyVtBt(int iCompId, int iVType, string sBType, ref string strError)
        {
            // Unlike the section readers, these mapping readers return this empty list, with
            // strError untouched, when GetData returns null, so null from them means only that an
            // exception was caught.
            List<GSTFieldsMapping> objCnvmLst = new List<GSTFieldsMapping>();
            GSTFieldsMapping objCnvm = new GSTFieldsMapping();
            try
            {
                string Query = string.Empty;
                // iYearId holds the same value as GetiYearID.iYearID, so both joined tables use
                // one year suffix.
                int iYearId = GetiYearID.iYearID;
                string strQry = string.Empty;
                // With iVType 1280 and year 5 this reads cGST_Sections_5 joined to
                // cGST_Sectiondetails_5 where iVoucherType = 1280. Under SQL comparison rules a
                // NULL iNatureOfDocument makes the <> 2 test unknown, so such sections are left
                // out as well as those equal to 2.
                strQry = "SELECT * FROM cGST_Sections_" + GetiYearID.iYearID.ToString() + " s join  cGST_Sectiondetails_" + iYearId.ToString() + " sd on s.iSId=sd.iSId WHERE s.iVoucherType=" + iVType.ToString() + " and (s.iNatureOfDocument <> 2)";
                // A null or empty sBType adds no section filter, so details of every section for
                // that voucher type come back together.
                if (!string.IsNullOrEmpty(sBType))
                {
                    // Single quotes are doubled before the name goes into the literal, so a value
                    // such as O'Neil is sent as 'O''Neil'.
                    strQry = strQry + " and s.sSectionName='" + sBType.Replace("'", "''") + "'";
                }
                // The query runs against the company given by iCompId; the year is not taken from
                // the company here.
                DataSet dsCnvmpdata = objBLReg.GetData(strQry, ref Query, iCompId);
                if (dsCnvmpdata != null)
                {
                    // Each detail row becomes its own entry, so a section with three detail rows
                    // gives three entries carrying the same iSId.
                    for (int i = 0; i < dsCnvmpdata.Tables[0].Rows.Count; i++)
                    {
                        objCnvm = new GSTFieldsMapping();
                        DataRow dr = dsCnvmpdata.Tables[0].Rows[i];
                        objCnvm.iSDId = Convert.ToInt32(dr["iSDId"]);
                        objCnvm.iSId = Convert.ToInt32(dr["iSId"]);
                        objCnvm.sParameterName = Convert.ToString(dr["sParameterName"]);
                        objCnvm.sFocusFieldName = Convert.ToString(dr["sFocusFieldName"]);
                        objCnvm.sColumn = Convert.ToString(dr["sColumn"]);
                        objCnvm.sTableName = Convert.ToString(dr["sTableName"]);
                        objCnvm.sTablePkey = Convert.ToString(dr["sTablePkey"]);
                        objCnvm.sJoinTableName = Convert.ToString(dr["sJoinTableName"]);
                        objCnvm.sJoinPKey = Convert.ToString(dr["sJoinPKey"]);
                        // A NULL iHBSFM throws here and the whole call returns null;
                        // GetVoucherMappingDataByRetrunName reads the same column with a guard
                        // that maps it to 0.
                        objCnvm.iHBSFM = Convert.ToInt32(dr["iHBSFM"]);
                        objCnvm.bCustField = Convert.ToBoolean(dr["bCustField"]);
                        objCnvmLst.Add(objCnvm);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text goes both to the log and to strError; the rows already read
                // are thrown away.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherMappingDatabyVtBt : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return objCnvmLst;
        }

        /// <summary>
        /// To GetVoucherMappingData with Year.
        /// </summary>
        /// <param name="iVType"></param>
        /// <param name="sBType"></param>
        /// <param name="strError"></param>
        /// <returns>List<GSTFieldsMapping></returns>
        public List<GSTFieldsMapping> GetVoucherMappingDatabyVtBt(int iCompId, int iVType, string sBType, int iYearId, ref string strError)
        {
            // Same contract as the overload without a year: an empty list when GetData returns
            // null, null only after a caught exception.
            List<GSTFieldsMapping> objCnvmLst = new List<GSTFieldsMapping>();
            GSTFieldsMapping objCnvm = new GSTFieldsMapping();
            try
            {
                string Query = string.Empty;
                string strQry = string.Empty;
                // The sections table always takes GetiYearID.iYearID while only the details table
                // takes the iYearId argument; with a current year of 5 and an argument of 4 this
                // joins cGST_Sections_5 to cGST_Sectiondetails_4.
                strQry = "SELECT * FROM cGST_Sections_" + GetiYearID.iYearID.ToString() + " s join  cGST_Sectiondetails_" + iYearId.ToString() + " sd on s.iSId=sd.iSId WHERE s.iVoucherType=" + iVType.ToString() + " and (s.iNatureOfDocument <> 2)";
                if (!string.IsNullOrEmpty(sBType))
                {
                    // The name filter behaves as in the other overloads: skipped when sBType is
                    // null or empty, quotes doubled otherwise.
                    strQry = strQry + " and s.sSectionName='" + sBType.Replace("'", "''") + "'";
                }
                DataSet dsCnvmpdata = objBLReg.GetData(strQry, ref Query, iCompId);
                if (dsCnvmpdata != null)
                {
                    for (int i = 0; i < dsCnvmpdata.Tables[0].Rows.Count; i++)
                    {
                        objCnvm = new GSTFieldsMapping();
                        DataRow dr = dsCnvmpdata.Tables[0].Rows[i];
                        objCnvm.iSDId = Convert.ToInt32(dr["iSDId"]);
                        objCnvm.iSId = Convert.ToInt32(dr["iSId"]);
                        objCnvm.sParameterName = Convert.ToString(dr["sParameterName"]);
                        objCnvm.sFocusFieldName = Convert.ToString(dr["sFocusFieldName"]);
                        objCnvm.sColumn = Convert.ToString(dr["sColumn"]);
                        objCnvm.sTableName = Convert.ToString(dr["sTableName"]);
                        objCnvm.sTablePkey = Convert.ToString(dr["sTablePkey"]);
                        objCnvm.sJoinTableName = Convert.ToString(dr["sJoinTableName"]);
                        objCnvm.sJoinPKey = Convert.ToString(dr["sJoinPKey"]);
                        objCnvm.iHBSFM = Convert.ToInt32(dr["iHBSFM"]);
                        // Columns are read by name, and under select * the names come from both
                        // joined tables; a column missing from the result throws and ends in the
                        // catch block.
                        objCnvm.bCustField = Convert.ToBoolean(dr["bCustField"]);
                        objCnvmLst.Add(objCnvm);
                    }
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherMappingDatabyVtBt : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return objCnvmLst;
        }

        /// <summary>
        /// To GetVoucherMappingData.
        /// </summary>
        /// <param name="iVType"></param>
        /// <param name="sBType"></param>
        /// <param name="strError"></param>
        /// <returns>List<GSTFieldsMapping></returns>
        public List<GSTFieldsMapping> GetVoucherMappingDatabyVtBt(int iVType, string sBType, string sCondition, ref string strError, int iCompId = 0)
        {
            // Here iCompId is last and optional, so calls that leave it out pass company 0 to
            // GetData.
            List<GSTFieldsMapping> objCnvmLst = new List<GSTFieldsMapping>();
            GSTFieldsMapping objCnvm = new GSTFieldsMapping();
            try
            {
                string Query = string.Empty;
                int iYearId = GetiYearID.iYearID;
                string strQry = string.Empty;
                // Only the eleven detail columns the loop reads are selected, so the result no
                // longer carries the section columns that select * returns in the other overloads.
                strQry = "SELECT sd.iSDId,sd.iSId,sd.sParameterName,sd.sFocusFieldName,sd.sColumn,sd.sTableName,sd.sTablePkey,sd.sJoinTableName,sd.sJoinPKey,sd.iHBSFM,sd.bCustField FROM cGST_Sections_" + GetiYearID.iYearID.ToString() + " s join  cGST_Sectiondetails_" + iYearId.ToString() + " sd on s.iSId=sd.iSId WHERE s.iVoucherType=" + iVType.ToString() + " and (s.iNatureOfDocument <> 2)";
                if (!string.IsNullOrEmpty(sBType))
                {
                    strQry = strQry + " and s.sSectionName='" + sBType.Replace("'", "''") + "'";
                }
                // sCondition is appended verbatim after " and ", so it must be a complete SQL
                // predicate that may use the aliases s and sd; for example "sd.bCustField = 1"
                // ends the query with "and sd.bCustField = 1".
                if (!string.IsNullOrEmpty(sCondition))
                {
                    // The extra predicate follows the section-name filter, and both are joined by
                    // and, so every added condition narrows the result further.
                    strQry = strQry + " and " + sCondition;
                }
                // GetData receives whatever iCompId holds, including the default of 0 when the
                // caller left it out.
                DataSet dsCnvmpdata = objBLReg.GetData(strQry, ref Query, iCompId);
                if (dsCnvmpdata != null)
                {
                    for (int i = 0; i < dsCnvmpdata.Tables[0].Rows.Count; i++)
                    {
                        objCnvm = new GSTFieldsMapping();
                        DataRow dr = dsCnvmpdata.Tables[0].Rows[i];
                        objCnvm.iSDId = Convert.ToInt32(dr["iSDId"]);
                        objCnvm.iSId = Convert.ToInt32(dr["iSId"]);
                        objCnvm.sParameterName = Convert.ToString(dr["sParameterName"]);
                        objCnvm.sFocusFieldName = Convert.ToString(dr["sFocusFieldName"]);
                        objCnvm.sColumn = Convert.ToString(dr["sColumn"]);
                        objCnvm.sTableName = Convert.ToString(dr["sTableName"]);
                        objCnvm.sTablePkey = Convert.ToString(dr["sTablePkey"]);
                        objCnvm.sJoinTableName = Convert.ToString(dr["sJoinTableName"]);
                        objCnvm.sJoinPKey = Convert.ToString(dr["sJoinPKey"]);
                        // As in the other overloads, a NULL iHBSFM or bCustField throws rather
                        // than defaulting.
                        objCnvm.iHBSFM = Convert.ToInt32(dr["iHBSFM"]);
                        objCnvm.bCustField = Convert.ToBoolean(dr["bCustField"]);
                        objCnvmLst.Add(objCnvm);
                    }
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherMappingDatabyVtBt : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return objCnvmLst;
        }


        /// <summary>
        /// To GetVoucherMappingDatabyVtBtEINVEWB.
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="iVType"></param>
        /// <param name="sBType"></param>
        /// <param name="strError"></param>
        /// <returns>List<GSTFieldsMapping></returns>
        public List<GSTFieldsMapping> GetVoucherMappingDatabyVtBtEINVEWB(int iCompanyId, int iVType, string sBType, ref string strError)
        {
            List<GSTFieldsMapping> objCnvmLst = new List<GSTFieldsMapping>();
            GSTFieldsMapping objCnvm = new GSTFieldsMapping();
            try
            {
                string Query = string.Empty;
                // The details table year comes from FConvert.GetYearId for iCompanyId, while the
                // sections table in the query below still uses GetiYearID.iYearID, so the two
                // suffixes can differ.
                int iYearId = Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId);
                string strQry = string.Empty;
                // Besides the voucher type and nature filters, only sections with bEWaybill = 1
                // are joined, so details of sections without that flag never appear.
                strQry = "SELECT sd.iSDId,sd.iSId,sd.sParameterName,sd.sFocusFieldName,sd.sColumn,sd.sTableName,sd.sTablePkey,sd.sJoinTableName,sd.sJoinPKey,sd.iHBSFM,sd.bCustField FROM cGST_Sections_" + GetiYearID.iYearID.ToString() + " s join  cGST_Sectiondetails_" + iYearId.ToString() + " sd on s.iSId=sd.iSId WHERE s.iVoucherType=" + iVType.ToString() + " and (s.bEWaybill = 1) and (s.iNatureOfDocument <> 2)";
                // The token CNDNSales is matched exactly and case-sensitively and expands to both
                // CN-Sales and DN-Sales; any other non-empty value is treated as one literal
                // section name.
                if (sBType == "CNDNSales")
                {
                    strQry += " and s.sSectionName IN ('CN-Sales','DN-Sales')";
                }
                else if (!string.IsNullOrEmpty(sBType))
                {
                    // Reached only when sBType is non-empty and not CNDNSales; quotes are doubled
                    // as in the other readers.
                    strQry = strQry + " and s.sSectionName='" + sBType.Replace("'", "''") + "'";
                }
                // The same company id that picked the year above is passed to GetData.
                DataSet dsCnvmpdata = objBLReg.GetData(strQry, ref Query, iCompanyId);
                if (dsCnvmpdata != null)
                {
                    for (int i = 0; i < dsCnvmpdata.Tables[0].Rows.Count; i++)
                    {
                        objCnvm = new GSTFieldsMapping();
                        DataRow dr = dsCnvmpdata.Tables[0].Rows[i];
                        objCnvm.iSDId = Convert.ToInt32(dr["iSDId"]);
                        objCnvm.iSId = Convert.ToInt32(dr["iSId"]);
                        objCnvm.sParameterName = Convert.ToString(dr["sParameterName"]);
                        objCnvm.sFocusFieldName = Convert.ToString(dr["sFocusFieldName"]);
                        objCnvm.sColumn = Convert.ToString(dr["sColumn"]);
                        objCnvm.sTableName = Convert.ToString(dr["sTableName"]);
                        objCnvm.sTablePkey = Convert.ToString(dr["sTablePkey"]);
                        objCnvm.sJoinTableName = Convert.ToString(dr["sJoinTableName"]);
                        objCnvm.sJoinPKey = Convert.ToString(dr["sJoinPKey"]);
                        objCnvm.iHBSFM = Convert.ToInt32(dr["iHBSFM"]);
                        objCnvm.bCustField = Convert.ToBoolean(dr["bCustField"]);
                        objCnvmLst.Add(objCnvm);
                    }
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherMappingDatabyVtBtEINVEWB : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return objCnvmLst;
        }
        #endregion //Voucher Mapping data by VType and Btype

        #region Voucher Mapping Data by RetrunName

        /// <summary>
        /// To GetVoucherMappingData.
        /// </summary>
        /// <param name="sRetrunName"></param>
        /// <param name="strError"></param>
        /// <returns>List<GSTFieldsMapping></returns>
        public List<GSTFieldsMapping> GetVoucherMappingDataByRetrunName(int iCompId, string sRetrunName, ref string strError)
        {
            List<GSTFieldsMapping> objCnvmLst = new List<GSTFieldsMapping>();
            GSTFieldsMapping objCnvm = new GSTFieldsMapping();
            try
            {
                string Query = string.Empty;
                int iYearId = GetiYearID.iYearID;
                // Both tables use the same year. A null sRetrunName becomes an empty string, so
                // the query then matches only sections whose return name is an empty string; no
                // section-name or voucher-type filter is applied.
                string strQry = "SELECT * FROM cGST_Sections_" + iYearId.ToString() + " s join  cGST_Sectiondetails_" + iYearId.ToString() + " sd on s.iSId=sd.iSId WHERE s.sRetrunName = '" + (sRetrunName ?? string.Empty).Replace("'", "''") + "' and (s.iNatureOfDocument <> 2)";
                DataSet dsCnvmpdata = objBLReg.GetData(strQry, ref Query, iCompId);
                if (dsCnvmpdata != null)
                {
                    for (int i = 0; i < dsCnvmpdata.Tables[0].Rows.Count; i++)
                    {
                        objCnvm = new GSTFieldsMapping();
                        DataRow dr = dsCnvmpdata.Tables[0].Rows[i];
                        objCnvm.iSDId = Convert.ToInt32(dr["iSDId"]);
                        objCnvm.iSId = Convert.ToInt32(dr["iSId"]);
                        objCnvm.sParameterName = Convert.ToString(dr["sParameterName"]);
                        objCnvm.sFocusFieldName = Convert.ToString(dr["sFocusFieldName"]);
                        objCnvm.sColumn = Convert.ToString(dr["sColumn"]);
                        objCnvm.sTableName = Convert.ToString(dr["sTableName"]);
                        objCnvm.sTablePkey = Convert.ToString(dr["sTablePkey"]);
                        objCnvm.sJoinTableName = Convert.ToString(dr["sJoinTableName"]);
                        objCnvm.sJoinPKey = Convert.ToString(dr["sJoinPKey"]);
                        // Convert.ToString turns DBNull into an empty string, so a NULL iHBSFM
                        // becomes 0 here instead of throwing; the other int and bool columns are
                        // still read without a guard.
                        objCnvm.iHBSFM = Convert.ToString(dr["iHBSFM"]) == "" ? 0 : Convert.ToInt32(dr["iHBSFM"]);
                        objCnvm.bCustField = Convert.ToBoolean(dr["bCustField"]);
                        objCnvmLst.Add(objCnvm);
                    }
                }
                else
                {
                    // This failure path returns GetData's message without writing a log entry;
                    // only the catch block logs.
                    strError = Query;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Rows converted before the exception are discarded and the caller receives null.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherMappingDataByRetrunName : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return objCnvmLst;
        }

        #endregion //Voucher Mapping data by RetrunName
        #region Get Sections all
        /// <summary>
        /// Method to GetSections.
        /// </summary>
        /// <param name="strError"></param>
        /// <returns>List<VoucherMapping></returns>
        public List<VoucherMapping> GetSectionsDataByRetrunName(int iCompId, ref string strError)
        {
            List<VoucherMapping> objCnvmLst = new List<VoucherMapping>();
            try
            {
                string Query = string.Empty;
                VoucherMapping objCnvm = new VoucherMapping();
                // No return name is taken or filtered on; every section whose iNatureOfDocument is
                // set and not 2 is returned.
                string strQry = "select * from cGST_Sections_" + GetiYearID.iYearID.ToString() + " where (iNatureOfDocument <> 2)";
                DataSet dsCnvmpdata = objBLReg.GetData(strQry, ref Query, iCompId);

                // Null from GetData means failure and yields a null list with strError set; zero
                // rows yield an empty list.
                if (dsCnvmpdata != null)
                {
                    for (int i = 0; i < dsCnvmpdata.Tables[0].Rows.Count; i++)
                    {
                        objCnvm = new VoucherMapping();
                        DataRow dr = dsCnvmpdata.Tables[0].Rows[i];
                        objCnvm.iSId = Convert.ToInt32(dr["iSId"]);
                        objCnvm.sRetrunName = Convert.ToString(dr["sRetrunName"]);
                        objCnvm.sSectionName = Convert.ToString(dr["sSectionName"]);
                        objCnvm.iNatureOfDocument = Convert.ToInt32(dr["iNatureOfDocument"]);
                        objCnvm.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        objCnvm.bBTypeselection = Convert.ToBoolean(dr["bBTypeselection"]);
                        objCnvm.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(dr["bCreateExtrafieldsIndiffTab"]);
                        objCnvm.bEWaybill = Convert.ToBoolean(dr["bEWaybill"]);
                        objCnvmLst.Add(objCnvm);
                    }
                }
                else
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsData : GetData - " + Query);
                    strError = Query;
                    return null;
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsData : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return objCnvmLst;
        }

        /// <summary>
        /// Runs the same query and row mapping as GetSectionsDataByRetrunName and differs only in
        /// the tag written to the log.
        /// </summary>
        public List<VoucherMapping> GetGSTR1ReportSectionsData(int iCompId, ref string strError)
        {
            List<VoucherMapping> objCnvmLst = new List<VoucherMapping>();
            try
            {
                string Query = string.Empty;
                VoucherMapping objCnvm = new VoucherMapping();
                // Same filter as above: all sections of the current year whose iNatureOfDocument
                // is non-NULL and not 2.
                string strQry = "select * from cGST_Sections_" + GetiYearID.iYearID.ToString() + " where (iNatureOfDocument <> 2)";
                DataSet dsCnvmpdata = objBLReg.GetData(strQry, ref Query, iCompId);

                if (dsCnvmpdata != null)
                {
                    for (int i = 0; i < dsCnvmpdata.Tables[0].Rows.Count; i++)
                    {
                        objCnvm = new VoucherMapping();
                        DataRow dr = dsCnvmpdata.Tables[0].Rows[i];
                        objCnvm.iSId = Convert.ToInt32(dr["iSId"]);
                        objCnvm.sRetrunName = Convert.ToString(dr["sRetrunName"]);
                        objCnvm.sSectionName = Convert.ToString(dr["sSectionName"]);
                        objCnvm.iNatureOfDocument = Convert.ToInt32(dr["iNatureOfDocument"]);
                        objCnvm.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        objCnvm.bBTypeselection = Convert.ToBoolean(dr["bBTypeselection"]);
                        objCnvm.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(dr["bCreateExtrafieldsIndiffTab"]);
                        objCnvm.bEWaybill = Convert.ToBoolean(dr["bEWaybill"]);
                        objCnvmLst.Add(objCnvm);
                    }
                }
                else
                {
                    // The log entry here is tagged GetGSTR1ReportSectionsData, which tells this
                    // reader's failures apart from the one above.
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetGSTR1ReportSectionsData : GetData - " + Query);
                    strError = Query;
                    return null;
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetGSTR1ReportSectionsData : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return objCnvmLst;
        }

        /// <summary>
        /// Returns only the eight named sections listed in the query, for the current year, with
        /// the same null-on-failure contract as the other section readers.
        /// </summary>
        public List<VoucherMapping> GetSectionsDataforExcelUpload(int iCompId, ref string strError)
        {
            List<VoucherMapping> objCnvmLst = new List<VoucherMapping>();
            try
            {
                string Query = string.Empty;
                VoucherMapping objCnvm = new VoucherMapping();
                int yearId = GetiYearID.iYearID;
                // Names are compared as exact strings, so a section stored under any other
                // spelling, such as CN Sales without the hyphen, is not returned.
                string strQry = string.Format("select iSId,sRetrunName,sSectionName,iVoucherType,iNatureOfDocument,bBTypeselection,bCreateExtrafieldsIndiffTab,bEWaybill from cGST_Sections_{0} where sSectionName IN ('B2B','B2C','EXP','Refund Voucher','Reverse Charge (UR Dealer)','Advance Tax','CN-Sales','DN-Sales') and(iNatureOfDocument <> 2)", yearId);
                DataSet dsCnvmpdata = objBLReg.GetData(strQry, ref Query, iCompId);

                if (dsCnvmpdata != null)
                {
                    for (int i = 0; i < dsCnvmpdata.Tables[0].Rows.Count; i++)
                    {
                        objCnvm = new VoucherMapping();
                        DataRow dr = dsCnvmpdata.Tables[0].Rows[i];
                        objCnvm.iSId = Convert.ToInt32(dr["iSId"]);
                        objCnvm.sRetrunName = Convert.ToString(dr["sRetrunName"]);
                        objCnvm.sSectionName = Convert.ToString(dr["sSectionName"]);
                        objCnvm.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        // Convert.ToString turns DBNull into an empty string, and that case is
                        // mapped to 0 before Convert.ToInt32 runs, so this column cannot throw on
                        // NULL.
                        objCnvm.iNatureOfDocument = Convert.ToInt32(string.IsNullOrEmpty(Convert.ToString(dr["iNatureOfDocument"])) ? 0 : dr["iNatureOfDocument"]);
                        objCnvm.bBTypeselection = Convert.ToBoolean(dr["bBTypeselection"]);
                        objCnvm.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(dr["bCreateExtrafieldsIndiffTab"]);
                        objCnvm.bEWaybill = Convert.ToBoolean(dr["bEWaybill"]);
                        objCnvmLst.Add(objCnvm);
                    }
                }
                else
                {
                    // As in the other section readers, a null DataSet yields null and GetData's
                    // message, without a log entry.
                    strError = Query;
                    return null;
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsDataforExcelUpload : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return objCnvmLst;
        }

        /// <summary>
        /// Adds bValidateGSTIN to the usual section fields and keeps only sections whose voucher
        /// type has a matching row in the vouchers table of the same year.
        /// </summary>
        public List<VoucherMapping> GetSectionsDataforGSTR4(int iCompId, ref string strError)
        {
            List<VoucherMapping> objCnvmLst = new List<VoucherMapping>();
            try
            {
                string Query = string.Empty;
                VoucherMapping objCnvm = new VoucherMapping();
                int yearId = GetiYearID.iYearID;
                // The join to cCore_Vouchers_{0} drops sections whose iVoucherType has no voucher
                // row, and a voucher type matching several voucher rows returns the same section
                // once per match.
                string strQry = string.Format(@"select s.iSId,s.sRetrunName,s.sSectionName,s.iVoucherType,s.iNatureOfDocument,s.bBTypeselection,s.bCreateExtrafieldsIndiffTab,s.bEWaybill,s.bValidateGSTIN from cGST_Sections_{0} s JOIN cCore_Vouchers_{0} v ON s.iVoucherType = v.iVoucherType where s.sSectionName IN ('B2B', 'B2C', 'IMP', 'Advance Tax', 'Reverse Charge (UR Dealer)', 'CN-Sales', 'CN-Purchase', 'DN-Purchase', 'DN-Sales', 'Advance (Reverse Charge Supplies)') and (iNatureOfDocument <> 2)", yearId);
                DataSet dsCnvmpdata = objBLReg.GetData(strQry, ref Query, iCompId);

                if (dsCnvmpdata != null)
                {
                    for (int i = 0; i < dsCnvmpdata.Tables[0].Rows.Count; i++)
                    {
                        objCnvm = new VoucherMapping();
                        DataRow dr = dsCnvmpdata.Tables[0].Rows[i];
                        objCnvm.iSId = Convert.ToInt32(dr["iSId"]);
                        objCnvm.sRetrunName = Convert.ToString(dr["sRetrunName"]);
                        objCnvm.sSectionName = Convert.ToString(dr["sSectionName"]);
                        objCnvm.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        // A NULL iNatureOfDocument becomes 0 here rather than throwing, through
                        // the same empty-string check as in the Excel upload reader.
                        objCnvm.iNatureOfDocument = Convert.ToInt32(string.IsNullOrEmpty(Convert.ToString(dr["iNatureOfDocument"])) ? 0 : dr["iNatureOfDocument"]);
                        objCnvm.bBTypeselection = Convert.ToBoolean(dr["bBTypeselection"]);
                        objCnvm.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(dr["bCreateExtrafieldsIndiffTab"]);
                        objCnvm.bEWaybill = Convert.ToBoolean(dr["bEWaybill"]);
                        // bValidateGSTIN is read only by this reader; a NULL there throws and the
                        // whole call returns null.
                        objCnvm.bValidateGSTIN = Convert.ToBoolean(dr["bValidateGSTIN"]);
                        objCnvmLst.Add(objCnvm);
                    }
                }
                else
                {
                    strError = Query;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // The log tag here is GetSectionsDataforExcelUpload, so entries from this method
                // appear under that name in Focus8GSTBL.log.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsDataforExcelUpload : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return objCnvmLst;
        }

        /// <summary>
        /// Method to GetSections.
        /// </summary>
        /// <param name="strError"></param>
        /// <returns>List<VoucherMapping></returns>
        public List<VoucherMapping> GetSectionsDataforEwayBill(int iCompId, ref string strError)
        {
            List<VoucherMapping> objCnvmLst = new List<VoucherMapping>();
            try
            {
                string Query = string.Empty;
                VoucherMapping objCnvm = new VoucherMapping();
                int yearId = GetiYearID.iYearID;

                // Joins the vouchers table the same way as the GSTR4 reader, so sections without a
                // matching voucher type are dropped and duplicates follow the number of matching
                // voucher rows. The nine names cover both sales and purchase notes, exports and
                // imports.
                string strQry = string.Format(@"select s.iSId,s.sRetrunName,s.sSectionName,s.iVoucherType,s.iNatureOfDocument,s.bBTypeselection,s.bCreateExtrafieldsIndiffTab,s.bEWaybill from cGST_Sections_{0} s JOIN cCore_Vouchers_{0} v ON v.iVoucherType = s.iVoucherType where s.sSectionName IN('B2B', 'B2C', 'EXP', 'IMP', 'Reverse Charge (UR Dealer)', 'CN-Sales', 'DN-Sales', 'CN-Purchase', 'DN-Purchase') and (s.iNatureOfDocument <> 2)", yearId);
                DataSet dsCnvmpdata = objBLReg.GetData(strQry, ref Query, iCompId);

                if (dsCnvmpdata != null)
                {
                    for (int i = 0; i < dsCnvmpdata.Tables[0].Rows.Count; i++)
                    {
                        objCnvm = new VoucherMapping();
                        DataRow dr = dsCnvmpdata.Tables[0].Rows[i];
                        objCnvm.iSId = Convert.ToInt32(dr["iSId"]);
                        objCnvm.sRetrunName = Convert.ToString(dr["sRetrunName"]);
                        objCnvm.sSectionName = Convert.ToString(dr["sSectionName"]);
                        objCnvm.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        // NULL in iNatureOfDocument becomes 0 instead of throwing.
                        objCnvm.iNatureOfDocument = Convert.ToInt32(string.IsNullOrEmpty(Convert.ToString(dr["iNatureOfDocument"])) ? 0 : dr["iNatureOfDocument"]);
                        objCnvm.bBTypeselection = Convert.ToBoolean(dr["bBTypeselection"]);
                        objCnvm.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(dr["bCreateExtrafieldsIndiffTab"]);
                        objCnvm.bEWaybill = Convert.ToBoolean(dr["bEWaybill"]);
                        objCnvmLst.Add(objCnvm);
                    }
                }
                else
                {
                    // A failed GetData returns null with its message in strError and writes no log
                    // entry.
                    strError = Query;
                    return null;
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsDataforEwayBill : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return objCnvmLst;
        }
        /// <summary>
        /// Reads only the seven named sections directly from the sections table, with no join to
        /// the vouchers table, so sections are returned whether or not their voucher type has
        /// voucher rows.
        /// </summary>
        public List<VoucherMapping> GetSectionsDataforGSTR2ExcelUpload(int iCompId, ref string strError)
        {
            List<VoucherMapping> objCnvmLst = new List<VoucherMapping>();
            try
            {
                string Query = string.Empty;
                VoucherMapping objCnvm = new VoucherMapping();
                int yearId = GetiYearID.iYearID;
                // Exact-name filter; sections with NULL iNatureOfDocument are excluded by the <> 2
                // test under SQL comparison rules.
                string strQry = string.Format(@"select iSId,sRetrunName,sSectionName,iVoucherType,iNatureOfDocument,bBTypeselection,bCreateExtrafieldsIndiffTab,bEWaybill from cGST_Sections_{0} where sSectionName IN ('B2B', 'IMP', 'Reverse Charge (UR Dealer)', 'Advance Tax', 'CN-Purchase', 'DN-Purchase', 'Advance (Reverse Charge Supplies)') and(iNatureOfDocument <> 2)", yearId);
                DataSet dsCnvmpdata = objBLReg.GetData(strQry, ref Query, iCompId);

                if (dsCnvmpdata != null)
                {
                    for (int i = 0; i < dsCnvmpdata.Tables[0].Rows.Count; i++)
                    {
                        objCnvm = new VoucherMapping();
                        DataRow dr = dsCnvmpdata.Tables[0].Rows[i];
                        objCnvm.iSId = Convert.ToInt32(dr["iSId"]);
                        objCnvm.sRetrunName = Convert.ToString(dr["sRetrunName"]);
                        objCnvm.sSectionName = Convert.ToString(dr["sSectionName"]);
                        objCnvm.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        // Same guard as the other Excel and GSTR readers: an empty string from a
                        // NULL column becomes 0.
                        objCnvm.iNatureOfDocument = Convert.ToInt32(string.IsNullOrEmpty(Convert.ToString(dr["iNatureOfDocument"])) ? 0 : dr["iNatureOfDocument"]);
                        objCnvm.bBTypeselection = Convert.ToBoolean(dr["bBTypeselection"]);
                        objCnvm.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(dr["bCreateExtrafieldsIndiffTab"]);
                        objCnvm.bEWaybill = Convert.ToBoolean(dr["bEWaybill"]);
                        objCnvmLst.Add(objCnvm);
                    }
                }
                else
                {
                    strError = Query;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Failures here are logged under the GetSectionsDataforExcelUpload tag and
                // reported through strError with a null result.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsDataforExcelUpload : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            // Reached only when GetData succeeded and every row converted; the list may be empty.
            return objCnvmLst;
        }
        #endregion //Get Sections
    }
}
