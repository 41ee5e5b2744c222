/*
 * Builds the lists of voucher fields a user can map, and reads and writes the saved field mappings
 * for each voucher type and section name. Each SQL statement is assembled as text, and every
 * per-year table or procedure name gets a year id appended. The field readers classify each row by
 * a computed iFieldPosition code and turn it into a descriptor: the source table, its key, the
 * join table and an iHBSFM category. The save methods first delete every detail row of a section
 * and then write each mapping again through a stored procedure. If no vehicle-number column was
 * mapped and e-way bill settings exist, they finally call SaveVehicleNoInSectionDtls.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Documents;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Doubles every single quote so the value stays inside one quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil. A null value passes through as null.
        /// </summary>
        /// <summary>
        /// Lists every field that can be mapped for one voucher type, plus the Core masters. Index
        /// 0 of the result is a blank placeholder row, so callers that bind the list to a picker
        /// get an empty first choice. Returns null and sets strError when the query fails.
        /// </summary>
        public List<ClsVoucherFields> GetVoucherFieldsByVoucherTypeFrmDb(int iCompId, int iVoucherType, ref string strError)
        {
            // The list only receives rows when the query returns at least one; an empty result
            // comes back as an empty list with no placeholder row.
            List<ClsVoucherFields> lstFM = new List<ClsVoucherFields>();
            try
            {
                string sSql = string.Empty;
                string sError = string.Empty;
                // The company's year id is appended to the per-year table names, for example
                // cCore_VoucherFields_ followed by that id.
                int iYear = FConvert.GetYearId(iCompId);
                // Three sources are combined with UNION ALL. Screen fields get position 2 (body)
                // or 3 (footer) and data type 30. Voucher fields get position 0 (header, bHeader
                // not 0) or 1 (body). Core masters other than Units and Bins get position 80 and
                // data type 5. The outer filter drops only rows that have caption 'Vehicle No' and
                // data type 12. Ordering by position and then id lists header fields first and
                // masters last.
                sSql = "select * from (select b.iColMap iFieldId,sCaption as sFieldName, sCaption,case when bFooter = 0 then 2 else 3 end iFieldPosition,30 as iDataTypeId " +
                                    "from cCore_Fields a  join cCore_VoucherScreenFields_" + iYear.ToString() + " b on a.iFieldId = b.iUniqueId where iVoucherType = " + iVoucherType.ToString() + " " +
                                    "union all " +
                                    "select v.iFieldId iFieldId,v.sFieldName, f.sCaption, case when v.bHeader = 0 then 1 else 0 end iFieldPosition,iDataTypeId " +
                                    "from cCore_VoucherFields_" + iYear.ToString() + " v " +
                                    "inner join cCore_Fields f on v.iUniqueId = f.iFieldId " +
                                    "where iVoucherType = " + iVoucherType.ToString() + " " +
                                    "union all " +
                                        "select iMasterTypeId iFieldId,sMasterName as sFieldName, sMasterName as sCaption, 80 iFieldPosition, 5 iDataTypeId " +
                                        "from cCore_MasterDef " +
                                        "where sModule = 'Core' and (sMasterName <> 'Units' AND sMasterName <> 'Bins'))t " +
                                    "where(t.sCaption != 'Vehicle No' or t.iDataTypeId != 12) " +
                                    "order by iFieldPosition, iFieldId";
                // A null DataSet signals a failed query, with the message in sError; an empty
                // table is not treated as a failure.
                DataSet ds = objBLReg.GetData(sSql, ref sError, iCompId);
                if (ds != null)
                {
                    // The blank row is added only when there is real data, so a caller can tell
                    // "no fields" (Count 0) from "fields found" (Count of rows plus 1).
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // Every column of the blank row is zero or empty, so a picker bound to
                        // this list shows an empty first entry.
                        lstFM.Add(new ClsVoucherFields() { iFieldId = 0, sFieldName = "", sCaption = "", iFieldPosition = 0, iDataTypeId = 0 });
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            lstFM.Add(new ClsVoucherFields() { iFieldId = Convert.ToInt32(dr["iFieldId"]), sFieldName = Convert.ToString(dr["sFieldName"]), sCaption = Convert.ToString(dr["sCaption"]), iFieldPosition = Convert.ToInt32(dr["iFieldPosition"]), iDataTypeId = Convert.ToInt32(dr["iDataTypeId"]) });
                        }
                    }
                }
                else
                {
                    // The query failure is written to the shared log and passed back through
                    // strError; null tells the caller that no list exists.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherFieldsByVoucherTypeFrmDb : GetData - " + sError);
                    strError = sError;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherFieldsByVoucherTypeFrmDb : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return lstFM;
        }

        /// <summary>
        /// Turns a voucher type's header, body, body-screen and footer-screen fields into report
        /// column descriptors, ordered by position and then field id. Core masters and the
        /// vehicle-number filter are not part of this query. Returns null and sets strError on
        /// failure, and an empty list when no rows match.
        /// </summary>
        public List<GSTRReportBody> GetVoucherFieldsByVoucherType(int iCompId, int iVoucherType, ref string strError)
        {
            List<GSTRReportBody> lstFM = new List<GSTRReportBody>();
            try
            {
                int iYear = FConvert.GetYearId(iCompId);
                string sSql = string.Empty;
                string sError = string.Empty;
                // The same position codes as the picker query: 0 header, 1 body, 2 body screen
                // field, 3 footer screen field. Without the master branch, no row here has
                // position 80.
                sSql = "select * from (select b.iColMap iFieldId,sCaption as sFieldName, sCaption,case when bFooter = 0 then 2 else 3 end iFieldPosition,30 as iDataTypeId " +
                                  "from cCore_Fields a  join cCore_VoucherScreenFields_" + iYear.ToString() + " b " +
                                  "on a.iFieldId = b.iUniqueId where iVoucherType = " + iVoucherType.ToString() + " " +
                                  "union all " +
                                  "select v.iFieldId iFieldId,v.sFieldName, f.sCaption, case when v.bHeader = 0 then 1 else 0 end iFieldPosition,iDataTypeId " +
                                  "from cCore_VoucherFields_" + iYear.ToString() + " v " +
                                  "inner join cCore_Fields f on v.iUniqueId = f.iFieldId where iVoucherType = " + iVoucherType.ToString() + " " +
                                  ")t order by iFieldPosition, iFieldId";
                DataSet ds = objBLReg.GetData(sSql, ref sError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            // Each position code picks a fixed set of source table, key, join
                            // table and iHBSFM. A row whose code is not 0 to 3 would be skipped.
                            if (Convert.ToInt32(dr["iFieldPosition"]) == 0)
                            {
                                // Header fields keep their stored field name as the column and are
                                // keyed by iHeaderId, with iHBSFM 1.
                                lstFM.Add(new GSTRReportBody() { sCaption = Convert.ToString(dr["sCaption"]), sColumn = Convert.ToString(dr["sFieldName"]), sTableName = "tCore_HeaderData-_", sTablePkey = "iHeaderId", sJoinTableName = "tCore_Header_", sJoinPKey = "iHeaderId", iHBSFM = 1 });
                            }
                            else if (Convert.ToInt32(dr["iFieldPosition"]) == 1)
                            {
                                // Body fields are keyed by iBodyId, with iHBSFM 2.
                                lstFM.Add(new GSTRReportBody() { sCaption = Convert.ToString(dr["sCaption"]), sColumn = Convert.ToString(dr["sFieldName"]), sTableName = "tCore_Data-_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBodyId", iHBSFM = 2 });
                            }
                            else if (Convert.ToInt32(dr["iFieldPosition"]) == 2)
                            {
                                // Screen fields have no stored column name, so the column is built
                                // from the mapped number. For example, iColMap 7 gives "mInput7".
                                lstFM.Add(new GSTRReportBody() { sCaption = Convert.ToString(dr["sCaption"]), sColumn = "mInput" + Convert.ToString(dr["iFieldId"]), sTableName = "tCore_IndtaBodyScreenData_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBodyId", iHBSFM = 3 });
                            }
                            else if (Convert.ToInt32(dr["iFieldPosition"]) == 3)
                            {
                                // Footer screen fields also use the mInput column form, but they
                                // are keyed by header id, with iHBSFM 4.
                                lstFM.Add(new GSTRReportBody() { sCaption = Convert.ToString(dr["sCaption"]), sColumn = "mInput" + Convert.ToString(dr["iFieldId"]), sTableName = "tCore_IndtaFooterScreenData_", sTablePkey = "iHeaderId", sJoinTableName = "tCore_HeaderData-_", sJoinPKey = "iHeaderId", iHBSFM = 4 });
                            }
                        }
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherFieldsByVoucherType : GetData - " + sError);
                    strError = sError;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherFieldsByVoucherType : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return lstFM;
        }

        /// <summary>
        /// Builds GSTFieldsMapping descriptors from the same three-part query as the picker list,
        /// core masters included. Header, body and screen rows are handled as in
        /// GetVoucherFieldsByVoucherType, and master rows become iHBSFM 5. Returns null with
        /// strError on failure.
        /// </summary>
        public List<GSTFieldsMapping> GetVoucherFieldsByVoucherType_(int iCompId, int iVoucherType, ref string strError)
        {
            List<GSTFieldsMapping> lstFM = new List<GSTFieldsMapping>();
            try
            {
                int iYear = FConvert.GetYearId(iCompId);
                string sSql = string.Empty;
                string sError = string.Empty;
                // The same position codes apply here as well: 0, 1, 2 and 3 for voucher and screen
                // fields, and 80 for Core masters. Caption 'Vehicle No' rows with data type 12 are
                // excluded.
                sSql = "select * from (select b.iColMap iFieldId,sCaption as sFieldName, sCaption,case when bFooter = 0 then 2 else 3 end iFieldPosition,30						 as iDataTypeId " +
                        "from cCore_Fields a  " +
                            "join cCore_VoucherScreenFields_" + iYear.ToString() + " b on a.iFieldId = b.iUniqueId " +
                            "where iVoucherType = " + iVoucherType.ToString() + " " +
                        "union all " +
                        "select v.iFieldId iFieldId,v.sFieldName, f.sCaption, " +
                            "case when v.bHeader = 0 then 1 else 0 end iFieldPosition,iDataTypeId " +
                            "from cCore_VoucherFields_" + iYear.ToString() + " v " +
                            "inner join cCore_Fields f on v.iUniqueId = f.iFieldId " +
                            "where iVoucherType = " + iVoucherType.ToString() + " " +
                        "union all select iMasterTypeId iFieldId,sMasterName as sFieldName, sMasterName as sCaption, " +
                            "80 iFieldPosition, 5 iDataTypeId from cCore_MasterDef " +
                            "where sModule = 'Core' " +
                            "and (sMasterName <> 'Units' AND sMasterName <> 'Bins'))t " +
                    "where(t.sCaption != 'Vehicle No' or t.iDataTypeId != 12) " +
                    "order by iFieldPosition, iFieldId";
                DataSet ds = objBLReg.GetData(sSql, ref sError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            if (Convert.ToInt32(dr["iFieldPosition"]) == 0)
                            {
                                lstFM.Add(new GSTFieldsMapping() { sFocusFieldName = Convert.ToString(dr["sCaption"]), sColumn = Convert.ToString(dr["sFieldName"]), sTableName = "tCore_HeaderData-_", sTablePkey = "iHeaderId", sJoinTableName = "tCore_Header_", sJoinPKey = "iHeaderId", iHBSFM = 1 });
                            }
                            else if (Convert.ToInt32(dr["iFieldPosition"]) == 1)
                            {
                                lstFM.Add(new GSTFieldsMapping() { sFocusFieldName = Convert.ToString(dr["sCaption"]), sColumn = Convert.ToString(dr["sFieldName"]), sTableName = "tCore_Data-_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBodyId", iHBSFM = 2 });
                            }
                            else if (Convert.ToInt32(dr["iFieldPosition"]) == 2)
                            {
                                lstFM.Add(new GSTFieldsMapping() { sFocusFieldName = Convert.ToString(dr["sCaption"]), sColumn = "mInput" + Convert.ToString(dr["iFieldId"]), sTableName = "tCore_IndtaBodyScreenData_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBodyId", iHBSFM = 3 });
                            }
                            else if (Convert.ToInt32(dr["iFieldPosition"]) == 3)
                            {
                                // In this method the footer screen fields join to tCore_Header_ on
                                // iHeaderId.
                                lstFM.Add(new GSTFieldsMapping() { sFocusFieldName = Convert.ToString(dr["sCaption"]), sColumn = "mInput" + Convert.ToString(dr["iFieldId"]), sTableName = "tCore_IndtaFooterScreenData_", sTablePkey = "iHeaderId", sJoinTableName = "tCore_Header_", sJoinPKey = "iHeaderId", iHBSFM = 4 });
                            }
                            else if(Convert.ToInt32(dr["iFieldPosition"]) == 80)
                            {
                                // A master row's column holds its master type id. Its table name
                                // is vmCore_ followed by the master's name, so a master named Item
                                // would read from vmCore_Item and be keyed by iMasterId, with no
                                // join.
                                lstFM.Add(new GSTFieldsMapping() { sFocusFieldName = Convert.ToString(dr["sCaption"]), sColumn = Convert.ToString(dr["iFieldId"]), sTableName = "vmCore_"+ Convert.ToString(dr["sCaption"]), sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                            }
                        }
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherFieldsByVoucherType_ : GetData - " + sError);
                    strError = sError;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherFieldsByVoucherType_ : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return lstFM;
        }

        /// <summary>
        /// Reads the saved mapping details of one section, identified by voucher type and section
        /// name, together with any matching debit and credit accounts. Returns an empty list when
        /// nothing is saved, and null with strError when the query fails.
        /// </summary>
        public List<GSTFieldsMapping> GetSectionDetailsbyVType(int iCompId, int iVType, string sBType, ref string strError,string sCondition="")
        {
            List<GSTFieldsMapping> lstFM = new List<GSTFieldsMapping>();
            GSTFieldsMapping mpObj = new GSTFieldsMapping();
            try
            {
                string sSql = string.Empty;
                string sError = string.Empty;
                // The year comes from GetiYearID.iYearID rather than from the company id, so the
                // tables read are those of the year held there.
                int iYear = GetiYearID.iYearID;
                // The left join keeps detail rows that have no account row for the same section
                // and parameter; their account columns come back empty.
                sSql = "SELECT * FROM cGST_Sections_" + iYear.ToString() + " s join cGST_Sectiondetails_" + iYear.ToString() + " sd on s.iSId=sd.iSId " +
                    "left join cGST_SectionAccountdetails_" + iYear.ToString() + " sad on (s.iSId=sad.iSId and sd.sParameterName=sad.sParameterName) " +
                    "WHERE s.iVoucherType=" + iVType.ToString() + " and s.sSectionName='" + EscapeSqlLiteral(sBType) + "'";
                // Text in sCondition is appended after " and " exactly as given, so it must be a
                // valid SQL predicate and may use the aliases s, sd and sad.
                if (!string.IsNullOrWhiteSpace(sCondition))
                {
                    sSql += " and "+ sCondition;
                }

                DataSet ds = objBLReg.GetData(sSql, ref sError, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        mpObj = new GSTFieldsMapping();
                        DataRow dr = ds.Tables[0].Rows[i];
                        mpObj.iSDId = Convert.ToInt32(dr["iSDId"]);
                        mpObj.iSId = Convert.ToInt32(dr["iSId"]);
                        mpObj.sParameterName = Convert.ToString(dr["sParameterName"]);
                        mpObj.sFocusFieldName = Convert.ToString(dr["sFocusFieldName"]);
                        mpObj.sColumn = Convert.ToString(dr["sColumn"]);
                        mpObj.sTableName = Convert.ToString(dr["sTableName"]);
                        mpObj.sTablePkey = Convert.ToString(dr["sTablePkey"]);
                        mpObj.sJoinTableName = Convert.ToString(dr["sJoinTableName"]);
                        mpObj.sJoinPKey = Convert.ToString(dr["sJoinPKey"]);
                        // An empty account column is one with no left-join match or a null value;
                        // it is stored as -1 rather than 0.
                        mpObj.iDrAccount = Convert.ToString(dr["iDrAccount"]) == "" ? -1 : Convert.ToInt32(dr["iDrAccount"]);
                        mpObj.iCrAccount = Convert.ToString(dr["iCrAccount"]) == "" ? -1 : Convert.ToInt32(dr["iCrAccount"]);
                        mpObj.iHBSFM = Convert.ToString(dr["iHBSFM"]) == "" ? 0 : Convert.ToInt32(dr["iHBSFM"]);
                        // A missing iHBSFM becomes 0 and a missing bCustField becomes false, so an
                        // incomplete row still yields a descriptor.
                        mpObj.bCustField = Convert.ToString(dr["bCustField"]) == "" ? false : Convert.ToBoolean(dr["bCustField"]);
                        lstFM.Add(mpObj);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionDetailsbyVType : GetData - " + sError);
                    strError = sError;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionDetailsbyVType : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return lstFM;
        }

        /// <summary>
        /// Reads the mapping details of one section together with its account rows. Unlike
        /// GetSectionDetailsbyVType, this uses an inner join, so a section with no account rows
        /// returns an empty list. Returns null with strError when the query fails.
        /// </summary>
        public List<GSTFieldsMapping> GetVoucherMappingDatabyVType(int iCompId, int iVType, string sBType, ref string strError)
        {
            List<GSTFieldsMapping> lstFM = new List<GSTFieldsMapping>();
            GSTFieldsMapping mpObj = new GSTFieldsMapping();
            try
            {
                string sSql = string.Empty;
                string sError = string.Empty;
                int iYear = GetiYearID.iYearID;
                // The account table is joined on iSId alone. A section with two account rows
                // therefore returns each detail row twice, once with each account pair.
                sSql = "SELECT * FROM cGST_Sections_" + iYear.ToString() + " s join " +
                    " cGST_Sectiondetails_" + iYear.ToString() + " sd on s.iSId=sd.iSId join " +
                    " cGST_SectionAccountdetails_" + iYear.ToString() + " sa on s.iSId = sa.iSId " +
                    " WHERE s.iVoucherType=" + iVType.ToString() + " and s.sSectionName='" + EscapeSqlLiteral(sBType) + "'";
                DataSet ds = objBLReg.GetData(sSql, ref sError, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        mpObj = new GSTFieldsMapping();
                        DataRow dr = ds.Tables[0].Rows[i];
                        // A null id becomes 0. The account columns below are converted without
                        // such a guard.
                        mpObj.iSDId = string.IsNullOrEmpty(Convert.ToString(dr["iSDId"])) ? 0 : Convert.ToInt32(dr["iSDId"]);
                        mpObj.iSId = string.IsNullOrEmpty(Convert.ToString(dr["iSId"])) ? 0 : Convert.ToInt32(dr["iSId"]);
                        mpObj.sParameterName = Convert.ToString(dr["sParameterName"]);
                        mpObj.sFocusFieldName = Convert.ToString(dr["sFocusFieldName"]);
                        mpObj.sColumn = Convert.ToString(dr["sColumn"]);
                        mpObj.sTableName = Convert.ToString(dr["sTableName"]);
                        mpObj.sTablePkey = Convert.ToString(dr["sTablePkey"]);
                        mpObj.sJoinTableName = Convert.ToString(dr["sJoinTableName"]);
                        mpObj.sJoinPKey = Convert.ToString(dr["sJoinPKey"]);
                        mpObj.iDrAccount = Convert.ToInt32(dr["iDrAccount"]);
                        mpObj.iCrAccount = Convert.ToInt32(dr["iCrAccount"]);
                        mpObj.iHBSFM = Convert.ToString(dr["iHBSFM"]) == "" ? 0 : Convert.ToInt32(dr["iHBSFM"]);
                        mpObj.bCustField = Convert.ToString(dr["bCustField"]) == "" ? false : Convert.ToBoolean(dr["bCustField"]);
                        lstFM.Add(mpObj);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherMappingDatabyVType : GetData - " + sError);
                    strError = sError;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherMappingDatabyVType : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return lstFM;
        }

        /// <summary>
        /// Lists the debit and credit account pairs saved per parameter for one section, without
        /// its field details. Returns an empty list when none are saved, and null with strError
        /// when the query fails.
        /// </summary>
        public List<GSTFieldsMapping> GetVoucherMappingAccountsData(int iCompId, int iVType, string sBType, ref string strError)
        {
            List<GSTFieldsMapping> lstFM = new List<GSTFieldsMapping>();
            GSTFieldsMapping mpObj = new GSTFieldsMapping();
            try
            {
                string sSql = string.Empty;
                string sError = string.Empty;
                int iYear = GetiYearID.iYearID;
                // Only the id, parameter and account columns are selected, so the returned
                // descriptors carry just iSAId, iSId, sParameterName and the two accounts.
                sSql = "SELECT s.iSId,s.iVoucherType,sa.iSAId,sa.sParameterName,sa.iDrAccount,sa.iCrAccount FROM cGST_Sections_" + iYear.ToString() + " s join cGST_SectionAccountdetails_" + iYear.ToString() +
                    " sa on s.iSId=sa.iSId WHERE s.iVoucherType=" + iVType.ToString() + " and s.sSectionName='" + EscapeSqlLiteral(sBType) + "'";
                DataSet ds = objBLReg.GetData(sSql, ref sError, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        mpObj = new GSTFieldsMapping();
                        DataRow dr = ds.Tables[0].Rows[i];
                        mpObj.iSAId = Convert.ToInt32(dr["iSAId"]);
                        mpObj.iSId = Convert.ToInt32(dr["iSId"]);
                        mpObj.sParameterName = Convert.ToString(dr["sParameterName"]);
                        mpObj.iDrAccount = Convert.ToInt32(dr["iDrAccount"]);
                        mpObj.iCrAccount = Convert.ToInt32(dr["iCrAccount"]);
                        lstFM.Add(mpObj);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherMappingAccountsData : GetData - " + sError);
                    strError = sError;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherMappingAccountsData : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return lstFM;
        }

        /// <summary>
        /// Saves the section header through SaveVoucherMapping, then replaces all of that section's
        /// detail rows with the entries in lstFM. Returns the result of the last detail write, -1
        /// on any failure (with strError set), and 0 when lstFM is empty.
        /// </summary>
        public int SaveGSTFieldsMappingData(int iCompanyId, int iVoucherType, string sBType, int iNatureOfDocument, bool bBTypeselection, bool bCreateExtrafieldsIndiffTab, bool bEWaybill, bool bValidateGSTIN, List<GSTFieldsMapping> lstFM, ref string strError)
        {
            int iResult = 0;
            try
            {
                string sSql = string.Empty;
                string sError = string.Empty;
                int iYear = FConvert.GetYearId(iCompanyId);
                int iSId = 0;
                int iSDId = 0;
                int iHBSFM = 0;
                string sOperation = string.Empty;
                DataSet ds = null;
                string sParameterName = string.Empty;
                string sFocusFieldName = string.Empty;
                string sColumn = string.Empty;
                string sTableName = string.Empty;
                string sTablePkey = string.Empty;
                string sJoinTableName = string.Empty;
                string sJoinPKey = string.Empty;
                bool bCustField = false;
                // SaveVoucherMapping returns the section id that every detail row below is keyed
                // to; zero or less stops the save before anything is deleted.
                iSId = SaveVoucherMapping(iCompanyId, iVoucherType, sBType, iNatureOfDocument, bBTypeselection, bCreateExtrafieldsIndiffTab, bEWaybill, bValidateGSTIN, lstFM, ref sError);
                if (iSId <= 0)
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveGSTFieldsMappingData : SaveVoucherMapping - " + sError);
                    strError = sError;
                    return -1;
                }
                // Every existing detail row of the section is removed first, so the loop rewrites
                // the full mapping. A delete error is only logged, and the loop still runs.
                sSql = "delete from cGST_Sectiondetails_" + iYear.ToString() + " where iSId = " + iSId.ToString();
                int i = objBLReg.GetExecute(sSql, ref sError, iCompanyId);
                // An error is detected by a non-empty sError, not by the row count in i.
                if (!string.IsNullOrEmpty(sError))
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveGSTFieldsMappingData : GetExecute_Delete - " + sError);
                }
                bool isSave = true;
                for (int iMapping = 0; iMapping < lstFM.Count; iMapping++)
                {
                    iSDId = lstFM[iMapping].iSDId;
                    sParameterName = lstFM[iMapping].sParameterName;
                    sFocusFieldName = lstFM[iMapping].sFocusFieldName;
                    sColumn = lstFM[iMapping].sColumn;
                    sTableName = lstFM[iMapping].sTableName;
                    sTablePkey = lstFM[iMapping].sTablePkey;
                    sJoinTableName = lstFM[iMapping].sJoinTableName;
                    sJoinPKey = lstFM[iMapping].sJoinPKey;
                    iHBSFM = lstFM[iMapping].iHBSFM;
                    bCustField = lstFM[iMapping].bCustField;
                    // A VehicleNo parameter is saved under the name EWayBillVehicleNo. Once such
                    // an entry has a column, isSave is cleared, which skips the vehicle-number
                    // step after the loop.
                    if (sParameterName == "VehicleNo")
                    {
                        sParameterName = "EWayBillVehicleNo";
                        if (!string.IsNullOrEmpty(sColumn) || sColumn == "VehicleNo")
                        {
                            isSave = false;
                        }
                    }
                    // Whether a mapping is written depends only on this query returning a DataSet;
                    // its rows are not read.
                    sSql = "select * from cGST_Sectiondetails_" + iYear.ToString() + " where iSId=" + iSId.ToString()
                        + " and sParameterName='" + EscapeSqlLiteral(sParameterName) + "' and sFocusFieldName = '" + EscapeSqlLiteral(sFocusFieldName) + "'";
                    ds = objBLReg.GetData(sSql, ref sError, iCompanyId);
                    // When GetData returns null, nothing is written for this entry, and iResult
                    // keeps its previous value. On the first entry that value is 0, so the check
                    // below then returns -1.
                    if (ds != null)
                    {
                        // An entry that already carries a detail id is sent as an update under
                        // that same id. Entries with id 0 or less are inserted under a newly
                        // allocated id.
                        if (iSDId > 0) //update
                        {
                            sOperation = "update";
                        }
                        else //insert
                        {
                            sOperation = "insert";
                            // get_max_id supplies the id for the new row in this year's detail
                            // table.
                            iSDId = objBLGen.get_max_id(iCompanyId, "iSDId", "cGST_Sectiondetails_" + iYear.ToString());
                            // The procedure is asked whether the chosen field is a custom one. If
                            // it returns no row, or a blank bCustField, the flag from the caller's
                            // entry is kept.
                            sSql = "EXEC pGST_GetCustData_" + iYear.ToString() + " @sFocusFieldName = '" + EscapeSqlLiteral(sFocusFieldName) + "', @sErrorMsg = ''";
                            ds = objBLReg.GetData(sSql, ref sError, iCompanyId);
                            if (ds != null)
                            {
                                if (ds.Tables[0].Rows.Count > 0)
                                {
                                    // A blank value leaves bCustField unchanged; any other value
                                    // is converted to a boolean.
                                    if (Convert.ToString(ds.Tables[0].Rows[0]["bCustField"]) != "")
                                        bCustField = Convert.ToBoolean(ds.Tables[0].Rows[0]["bCustField"]);
                                }
                            }
                            else
                            {
                                strError = sError;
                                return -1;
                            }
                        }
                        // Every string argument is passed through EscapeSqlLiteral. bCustField is
                        // sent as the text True or False, which SQL Server converts to a bit
                        // value.
                        sSql = "EXEC pGST_Sectiondetails_" + iYear.ToString() + " @sOperation='" + sOperation + "', @iSDId= "
                            + iSDId.ToString() + ",@iSId= " + iSId.ToString() + ",@sParameterName= '" + EscapeSqlLiteral(sParameterName)
                            + "',@sFocusFieldName= '" + EscapeSqlLiteral(sFocusFieldName) + "', @sColumn= '" + EscapeSqlLiteral(sColumn) + "',@sTableName='" + EscapeSqlLiteral(sTableName)
                            + "', @sTablePkey='" + EscapeSqlLiteral(sTablePkey) + "', @sJoinTableName='" + EscapeSqlLiteral(sJoinTableName) + "', @sJoinPKey='" + EscapeSqlLiteral(sJoinPKey)
                            + "', @iHBSFM = " + iHBSFM.ToString() + ", @bCustField = '" + bCustField.ToString() + "', @sErrorMsg = ''";
                        // iResult is overwritten on each pass, so the method's final return value
                        // reflects only the last entry written.
                        iResult = objBLReg.GetExecute(sSql, ref sError, iCompanyId);
                    }
                    // The first entry that fails stops the loop. Entries already written stay
                    // saved, and the rest are not written.
                    if (iResult <= 0)
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveGSTFieldsMappingData : GetData - " + sError);
                        strError = sError;
                        return -1;
                    }
                }
                // This step runs only when no vehicle-number entry had a column mapped.
                if (isSave)
                {
                    GSTEWayBill ob = GetEWayBill(iCompanyId, ref sError);
                    if (ob != null)
                    {
                        // An iEWId greater than 0 means e-way bill settings exist, and only then
                        // is a vehicle-number detail row added for the section.
                        if(ob.iEWId > 0)
                        {
                            // A failure here is logged and copied to strError, but the method
                            // still returns the positive result of the detail writes.
                            bool bTemp = SaveVehicleNoInSectionDtls(iCompanyId, iSId, iVoucherType, ref sError);
                            if(!bTemp)
                            {
                                strError = sError;
                                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveGSTFieldsMappingData : " + sError);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveGSTFieldsMappingData : " + ex.Message);
                strError = ex.Message;
                return -1;
            }
            // With an empty lstFM, the loop never runs, and the initial 0 is returned after the
            // delete.
            return iResult;
        }
        
        /// <summary>
        /// Rewrites the detail rows of an existing section whose id the caller already has. It does
        /// not save the section header first, and otherwise follows the same steps and return
        /// values as SaveGSTFieldsMappingData.
        /// </summary>
        public int SaveGSTFieldsMappingDataReindex(int iCompanyId, int iSId, int iVoucherType, string sBType, int iNatureOfDocument, List<GSTFieldsMapping> lstFM, ref string strError)
        {
            int iResult = 0;
            try
            {
                string sSql = string.Empty;
                string sError = string.Empty;
                int iYear = FConvert.GetYearId(iCompanyId);
                int iSDId = 0;
                int iHBSFM = 0;
                string sOperation = string.Empty;
                DataSet ds = null;
                string sParameterName = string.Empty;
                string sFocusFieldName = string.Empty;
                string sColumn = string.Empty;
                string sTableName = string.Empty;
                string sTablePkey = string.Empty;
                string sJoinTableName = string.Empty;
                string sJoinPKey = string.Empty;
                bool bCustField = false;
                
                // All current detail rows of the given section are deleted before the list is
                // written again. A delete error is only logged.
                sSql = "delete from cGST_Sectiondetails_" + iYear.ToString() + " where iSId = " + iSId.ToString();
                int iRes = objBLReg.GetExecute(sSql, ref sError, iCompanyId);
                if (!string.IsNullOrEmpty(sError))
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveGSTFieldsMappingDataReindex : GetExecute_Delete - " + sError);
                }
                bool isSave = true;
                // Each entry goes through the same steps as in SaveGSTFieldsMappingData: rename
                // VehicleNo, check the query, choose update or insert, look up the custom-field
                // flag, then run the procedure.
                for (int iMapping = 0; iMapping < lstFM.Count; iMapping++)
                {
                    iSDId = lstFM[iMapping].iSDId;
                    sParameterName = lstFM[iMapping].sParameterName;
                    sFocusFieldName = lstFM[iMapping].sFocusFieldName;
                    sColumn = lstFM[iMapping].sColumn;
                    sTableName = lstFM[iMapping].sTableName;
                    sTablePkey = lstFM[iMapping].sTablePkey;
                    sJoinTableName = lstFM[iMapping].sJoinTableName;
                    sJoinPKey = lstFM[iMapping].sJoinPKey;
                    iHBSFM = lstFM[iMapping].iHBSFM;
                    bCustField = lstFM[iMapping].bCustField;
                    // As in the main save, a mapped vehicle-number column clears isSave and so
                    // skips the later vehicle-number step.
                    if (sParameterName == "VehicleNo")
                    {
                        sParameterName = "EWayBillVehicleNo";
                        if (!string.IsNullOrEmpty(sColumn) || sColumn == "VehicleNo")
                        {
                            isSave = false;
                        }
                    }
                    sSql = "select * from cGST_Sectiondetails_" + iYear.ToString() + " where iSId=" + iSId.ToString()
                        + " and sParameterName='" + EscapeSqlLiteral(sParameterName) + "' and sFocusFieldName = '" + EscapeSqlLiteral(sFocusFieldName) + "'";
                    ds = objBLReg.GetData(sSql, ref sError, iCompanyId);
                    if (ds != null)
                    {
                        // A positive detail id from the caller means update, otherwise a new id is
                        // allocated and the row is inserted.
                        if (iSDId > 0) //update
                        {
                            sOperation = "update";
                        }
                        else //insert
                        {
                            sOperation = "insert";
                            iSDId = objBLGen.get_max_id(iCompanyId, "iSDId", "cGST_Sectiondetails_" + iYear.ToString());
                            sSql = "EXEC pGST_GetCustData_" + iYear.ToString() + " @sFocusFieldName = '" + EscapeSqlLiteral(sFocusFieldName) + "', @sErrorMsg = ''";
                            ds = objBLReg.GetData(sSql, ref sError, iCompanyId);
                            if (ds != null)
                            {
                                if (ds.Tables[0].Rows.Count > 0)
                                {
                                    if (Convert.ToString(ds.Tables[0].Rows[0]["bCustField"]) != "")
                                        bCustField = Convert.ToBoolean(ds.Tables[0].Rows[0]["bCustField"]);
                                }
                            }
                            else
                            {
                                // If the custom-field lookup fails, the method stops with -1 and
                                // sets strError from sError, without writing to the log.
                                strError = sError;
                                return -1;
                            }
                        }
                        sSql = "EXEC pGST_Sectiondetails_" + iYear.ToString() + " @sOperation='" + sOperation + "', @iSDId= "
                            + iSDId.ToString() + ",@iSId= " + iSId.ToString() + ",@sParameterName= '" + EscapeSqlLiteral(sParameterName)
                            + "',@sFocusFieldName= '" + EscapeSqlLiteral(sFocusFieldName) + "', @sColumn= '" + EscapeSqlLiteral(sColumn) + "',@sTableName='" + EscapeSqlLiteral(sTableName)
                            + "', @sTablePkey='" + EscapeSqlLiteral(sTablePkey) + "', @sJoinTableName='" + EscapeSqlLiteral(sJoinTableName) + "', @sJoinPKey='" + EscapeSqlLiteral(sJoinPKey)
                            + "', @iHBSFM = " + iHBSFM.ToString() + ", @bCustField = '" + bCustField.ToString() + "', @sErrorMsg = ''";
                        iResult = objBLReg.GetExecute(sSql, ref sError, iCompanyId);
                    }
                    if (iResult <= 0)
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveGSTFieldsMappingDataReindex : GetData - " + sError);
                        strError = sError;
                        return -1;
                    }
                }
                // The vehicle-number detail is added for the given section only when no vehicle
                // column was mapped and the e-way bill settings have an id above 0.
                if (isSave)
                {
                    GSTEWayBill ob = GetEWayBill(iCompanyId, ref sError);
                    if (ob != null)
                    {
                        if (ob.iEWId > 0)
                        {
                            bool bTemp = SaveVehicleNoInSectionDtls(iCompanyId, iSId, iVoucherType, ref sError);
                            if (!bTemp)
                            {
                                strError = sError;
                                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveGSTFieldsMappingDataReindex : " + sError);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveGSTFieldsMappingDataReindex : " + ex.Message);
                strError = ex.Message;
                return -1;
            }
            // The value returned is the result of the last detail write, or 0 when lstFM is empty.
            return iResult;
        }
    }
}
