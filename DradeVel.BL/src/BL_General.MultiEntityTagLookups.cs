/*
 * Business-layer lookups that read company, master-definition and tag-master records by building
 * SQL text and running it through objBLreg.GetData, then shaping the first row or all rows into
 * return values. Most tag lookups first resolve the tag's master table with GetMasterTableName and
 * select from it by iMasterId. Several then climb through iParentId, re-querying each ancestor
 * until a non-blank value is found, a row with nonzero bGroup ends the loop, or the parent id
 * drops to zero. Failures are not thrown: GetData errors and caught exceptions go to a log file
 * and into the ref strErr parameter, and the method returns null, 0, -1 or an empty value
 * depending on its return type. The instance members error and sError serve as the shared error
 * slot handed to GetData.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;



namespace DradeVel.BL
{
    public partial class BL_General
    {
        /// <summary>
        /// Maps a company id to the id in the company details table that has the same company code
        /// and year id, both derived from the given id through FConvert. Returns 0 when no row
        /// matches, when GetData returns null or when an exception is caught. Only the first
        /// matching row is read.
        /// </summary>
        public int GetCompanyId_FromCodeYearId(int CompanyId)
        {
            int iCompanyId = 0;
            // These two conversions run before the try block, so an exception they raise reaches
            // the caller instead of being logged.
            string sCompanyCode = FConvert.CompanyCodeFromId(CompanyId);
            int iYearId = FConvert.GetYearId(CompanyId);
            string Errstr = string.Empty;

            try
            {
                // Single quotes in the company code are doubled so the value stays one T-SQL
                // string literal, and a null code becomes an empty string. The year id is an int
                // and goes in as is. The inner joins keep only companies that have license link,
                // product license and license company-details rows.
                string strQuery = string.Format(@"select tcd.iCompanyId CompanyId from Focus8Erp.dbo.tCore_Company_Details tcd 
                                                join Focus8Erp.dbo.mCore_Company mc on tcd.iCompanyId=mc.iCompanyId 
                                                join Focus8Erp.dbo.mLMM_CompanyLicenseLink mcl on mc.iCompanyKey=mcl.iCompanyKey
                                                join Focus8Erp.dbo.mLMM_ProductLicense mlp on mcl.iCdId=mlp.iCdId 
                                                join Focus8Erp.dbo.mLMM_CompanyDetails mld on  mld.iCompanyKey=mc.iCompanyKey
                                                where tcd.sCompanyCode='{0}' and tcd.iYearId={1}", (sCompanyCode ?? string.Empty).Replace("'", "''"), iYearId);
                // The third argument is the company id passed to GetData; the queries in this file
                // that are not tied to a tag's company pass 0.
                DataSet ds = objBLreg.GetData(strQuery, ref Errstr, 0);
                if (ds != null)
                {
                    // With several matches across the joins, the first row returned wins.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iCompanyId = Convert.ToInt32(ds.Tables[0].Rows[0]["CompanyId"]);
                    }
                }
                else
                {
                    // A null DataSet with empty error text is not logged and falls through to the
                    // final return of 0.
                    if (!string.IsNullOrEmpty(Errstr))
                    {
                        FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + "BLGeneral:[GetCompanyId_FromCodeYearId] :"+ Errstr);
                        return iCompanyId;
                    }
                }
            }
            catch(Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + "BLGeneral:[GetCompanyId_FromCodeYearId] :" + ex.Message);
                return iCompanyId;
            }
            return iCompanyId;
        }


        /// <summary>
        /// Lists Core-module master types with their language-0 caption, leaving out any type id
        /// listed in the current year's preference table under category 0 and field 0. DISTINCT
        /// removes duplicate rows the view join can produce. If an exception occurs partway through
        /// the loop, the entries added so far are returned.
        /// </summary>
        public List<FCoreMaster> GetFCoreMasters()
        {
            List<FCoreMaster> Core = new List<FCoreMaster>();
            try
            {
                string Errstr = string.Empty;
                // The preference table name is built by appending the year id from GetiYearID; for
                // example, year 3 gives cCore_PreferenceVal_3.
                string sQuery = "select distinct cv.iMasterTypeId,cv.sMasterName,vm.sCaption from cCore_MasterDef cv " +
                                "join v_MasterDef vm on vm.iMasterTypeId = cv.iMasterTypeId " +
                                "where cv.sModule='Core' and cv.iMasterTypeId NOT IN (select iValue from cCore_PreferenceVal_" + GetiYearID.iYearID.ToString() + " where iCategory = 0 and iFieldId = 0) and vm.iLanguageId=0";
                DataSet ds = objBLreg.GetData(sQuery, ref Errstr, 0);
                // Rows are read only when GetData returned at least one table.
                if(ds.Tables.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        Core.Add(new FCoreMaster()
                        {
                            iMasterTypeId = Convert.ToInt32(ds.Tables[0].Rows[i]["iMasterTypeId"]),
                            sMasterName = Convert.ToString(ds.Tables[0].Rows[i]["sMasterName"]),
                            sCaption = Convert.ToString(ds.Tables[0].Rows[i]["sCaption"])
                        });
                    }
                }
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetFCoreMasters : " + Ex.Message);                
            }
            return Core;
        }

        /// <summary>
        /// Lists every master definition joined to its view row by id, with module name and no
        /// module or language filter. A master with several view rows appears once per row. GetData
        /// errors go to the shared sError field, and a null DataSet yields an empty list.
        /// </summary>
        public List<FCoreMaster> GetFConfigureMasters()
        {
            List<FCoreMaster> Core = new List<FCoreMaster>();
            try
            {
                string Errstr = string.Empty;
                string sQuery = "select md.iMasterTypeId,md.sMasterName,mv.sCaption,md.sModule from cCore_MasterDef md " +
                                "JOIN cCore_MasterView mv ON mv.iMasterId = md.iMasterTypeId";
                DataSet Ds = objBLreg.GetData(sQuery, ref sError, 0);
                if(Ds != null)
                {
                    for (int i = 0; i < Ds.Tables[0].Rows.Count; i++)
                    {
                        FCoreMaster coreMasters = new FCoreMaster();
                        DataRow Dr = Ds.Tables[0].Rows[i];
                        coreMasters.iMasterTypeId = Convert.ToInt32(Dr["iMasterTypeId"]);
                        coreMasters.sCaption = Convert.ToString(Dr["sCaption"]);
                        coreMasters.sMasterName = Convert.ToString(Dr["sMasterName"]);
                        coreMasters.sModule = Convert.ToString(Dr["sModule"]);
                        Core.Add(coreMasters);
                    }
                }
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetFConfigureMasters : " + Ex.Message);
            }
            return Core;
        }

        /// <summary>
        /// Reads one column from the master table of tag iTag for one master id. Returns the first
        /// row's value, string.Empty when no row matches, or null with strErr set when GetData
        /// fails or throws. A database NULL comes back as an empty string through Convert.ToString.
        /// </summary>
        public string GetMasterTagFieldValue(int iCompId, int iTag, int iMasterId, string sColumn, ref string strErr)
        {
            try
            {
                string sMasterTableName = GetMasterTableName(iCompId, iTag, ref error);
                // The table and column names are concatenated in as identifiers, so sColumn must
                // name an existing column of that table. For example, table mTag, column Code and
                // id 12 give: select mTag.Code FieldValue from mTag where iMasterId = 12.
                string strSql = "select " + sMasterTableName + "." + sColumn + " FieldValue from " + sMasterTableName + " where iMasterId = " + iMasterId.ToString() + "";
                DataSet Ds = objBLreg.GetData(strSql, ref error, iCompId);
                if (Ds != null)
                { if (Ds.Tables[0].Rows.Count > 0) return Convert.ToString(Ds.Tables[0].Rows[0]["FieldValue"]); }
                else { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterTagFieldValue : GetData - " + error); strErr = error; return null; }
            }
            catch (Exception Ex) { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterTagFieldValue : " + Ex.Message); strErr = Ex.Message; return null; }
            return string.Empty;
        }

        /// <summary>
        /// Same lookup as GetMasterTagFieldValue, but it takes the table name directly and queries
        /// with company id 0. sStateColumn works in both directions: an empty string means read
        /// only sColumn; otherwise it names a second column, and on a hit it is overwritten with
        /// that column's value from the first row.
        /// </summary>
        public string GetMasterTagFieldValueByTblName(string sMTName,int iMasterId,string sColumn,ref string sStateColumn, ref string strErr)
        {
            try
            {
                string strSql=string.Empty;
                if(sStateColumn== "")
                {
                    strSql = "select " + sMTName + "." + sColumn + " FieldValue from " + sMTName + " where iMasterId = " + iMasterId.ToString() + "";
                }
                else
                {
                    strSql = "select " + sMTName + "." + sColumn + " FieldValue," + sMTName + "." + sStateColumn + " StateName from " + sMTName + " where iMasterId = " + iMasterId.ToString() + "";
                }
                DataSet Ds = objBLreg.GetData(strSql, ref error, 0);
                if (Ds != null)
                {
                    if (Ds.Tables[0].Rows.Count > 0)
                    {
                        // The branch depends on sStateColumn as it was passed in, because the
                        // parameter is overwritten only inside the else branch.
                        if(sStateColumn=="")
                        {
                            return Convert.ToString(Ds.Tables[0].Rows[0]["FieldValue"]);
                        }
                        else
                        {
                            sStateColumn = Convert.ToString(Ds.Tables[0].Rows[0]["StateName"]);
                            return Convert.ToString(Ds.Tables[0].Rows[0]["FieldValue"]);
                        }
                    }
                }
                else { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterTagFieldValue : GetData - " + error); strErr = error; return null; }
            }
            catch (Exception Ex) { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterTagFieldValue : " + Ex.Message); strErr = Ex.Message; return null; }
            return string.Empty;
        }

        /// <summary>
        /// Returns the GSTIN column of the tag master row with the given id. Only that row is
        /// checked, not its parents. A missing row or a blank or NULL GSTIN gives string.Empty, and
        /// GetData failures or exceptions return null with strErr set.
        /// </summary>
        public string GetGSTIN(int iCompId, int iTag, int iMasterId, ref string strErr)
        {
            try
            {
                string sMasterTableName = GetMasterTableName(iCompId, iTag, ref error);
                string strSql = "select " + sMasterTableName + ".GSTIN from " + sMasterTableName + " where " + sMasterTableName + ".iMasterId=" + iMasterId.ToString() + "";
                DataSet Ds = objBLreg.GetData(strSql, ref error, iCompId);
                if (Ds != null)
                {
                    if (Ds.Tables[0].Rows.Count > 0)
                    {
                        // Column 0 is GSTIN, the only column selected. An empty value falls
                        // through to the final string.Empty.
                        if(Convert.ToString(Ds.Tables[0].Rows[0][0]) != "")
                        {
                            return Convert.ToString(Ds.Tables[0].Rows[0][0]);
                        }
                    }
                }
                else { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetGSTIN : GetData - " + error); strErr = error; return null; }
            }
            catch (Exception Ex) { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetGSTIN : " + Ex.Message); strErr = Ex.Message; return null; }
            return string.Empty;
        }
        /// <summary>
        /// Same pattern as GetGSTIN applied to the CompanyName column: the first row's value when
        /// non-empty, string.Empty otherwise, and null with strErr on failure.
        /// </summary>
        public string GetTagCompanyName(int iCompId, int iTag, int iMasterId ,ref string strErr)
        {
            try
            {
                string sMasterTableName = GetMasterTableName(iCompId, iTag, ref error);
                
                string strSql = "select " + sMasterTableName + ".CompanyName from " + sMasterTableName + " where " + sMasterTableName + ".iMasterId=" + iMasterId.ToString() + "";
                DataSet Ds = objBLreg.GetData(strSql, ref error, iCompId);
                if (Ds != null)
                {
                    if (Ds.Tables[0].Rows.Count > 0)
                    {
                        if (Convert.ToString(Ds.Tables[0].Rows[0][0]) != "")
                        {
                            return Convert.ToString(Ds.Tables[0].Rows[0][0]);
                        }
                    }
                }
                else { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetTagCompanyName : GetData - " + error); strErr = error; return null; }
            }
            catch (Exception Ex) { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetGSTIN : " + Ex.Message); strErr = Ex.Message; return null; }
            return string.Empty;
        }

        /// <summary>
        /// Returns the first row's GSTIN as stored, even an empty string, without checking for
        /// blanks or climbing to parents. Returns string.Empty when no row exists and null with
        /// strErr on failure.
        /// </summary>
        public string GetMultiEnityTagGSTIN(int iCompId, int iTag, int iMasterId, ref string strErr)
        {
            try
            {
                string sMasterTableName = GetMasterTableName(iCompId, iTag, ref error);
                string strSql = "select " + sMasterTableName + ".GSTIN from " + sMasterTableName + " where iMasterId = " + iMasterId.ToString() + "";
                DataSet Ds = objBLreg.GetData(strSql, ref error, iCompId);
                if (Ds != null)
                { if (Ds.Tables[0].Rows.Count > 0) return Convert.ToString(Ds.Tables[0].Rows[0][0]); }
                else { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagGSTIN : GetData - " + error); strErr = error; return null; }
            }
            catch (Exception Ex) { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagGSTIN : " + Ex.Message); strErr = Ex.Message; return null; }
            return string.Empty;
        }
        /// <summary>
        /// Finds a tag master's GSTIN by climbing its parent chain. Each pass reads the current row
        /// and returns a non-blank GSTIN at once. Otherwise the row's bGroup and iParentId decide
        /// whether to go on, and the loop continues only while that row has bGroup 0. Example: row
        /// 40 has a blank GSTIN, bGroup 0 and parent 7; row 7 has a GSTIN, so the second pass
        /// returns it together with row 7's turnover values.
        /// </summary>
        public string GetMultiEnityTagGSTINIsGroup(int iCompId, int iTag, int iMasterId, ref bool sGroup,ref decimal ATOLastFY, ref decimal ATOAprJune2017, ref string strErr)
        {
            try
            {
                int iGroup = 0;
                string strGSTIN = string.Empty;
                string sMasterTableName = GetMasterTableName(iCompId, iTag, ref error);
                while (iGroup == 0)
                {
                    // ISNULL turns a missing GSTIN, parent, turnover or company name into '' or 0,
                    // so the conversions below never see DBNull. bGroup is read without ISNULL,
                    // and a NULL there makes Convert.ToInt32 throw into the catch.
                    string strSql = "select ISNULL(GSTIN,'') GSTIN,ISNULL(iParentId,0) iParentId,bGroup,ISNULL(ATOLastFY,0) ATOLastFY,ISNULL(ATOAprJune2017,0) ATOAprJune2017,ISNULL(CompanyName,'')CompanyName from " + sMasterTableName + " where iMasterId = " + iMasterId.ToString() + "";
                    DataSet Ds = objBLreg.GetData(strSql, ref error, iCompId);
                    if (Ds != null)
                    {
                        if (Ds.Tables[0].Rows.Count > 0)
                        {
                            
                            // The ref turnover values are cleared before each row is read. After
                            // any conversion they hold the values of the last row visited, and a
                            // failing conversion leaves 0.
                            ATOLastFY = 0;
                            ATOAprJune2017 = 0;

                            strGSTIN = Convert.ToString(Ds.Tables[0].Rows[0]["GSTIN"]);
                            
                            ATOLastFY =  Convert.ToDecimal(Ds.Tables[0].Rows[0]["ATOLastFY"]);
                            ATOAprJune2017 =  Convert.ToDecimal(Ds.Tables[0].Rows[0]["ATOAprJune2017"]);

                            if (!string.IsNullOrWhiteSpace(strGSTIN)) { return strGSTIN; }
                            else
                            {
                                // sGroup is written only for rows whose GSTIN is blank. A nonzero
                                // bGroup ends the loop, and the method then returns string.Empty.
                                iGroup = Convert.ToInt32(Ds.Tables[0].Rows[0]["bGroup"]);
                                sGroup = Convert.ToBoolean(Ds.Tables[0].Rows[0]["bGroup"]);
                                iMasterId = Convert.ToInt32(Ds.Tables[0].Rows[0]["iParentId"]);
                                // A parent id of 0 or less means the top of the chain was reached
                                // without a GSTIN.
                                if (iMasterId <= 0) return string.Empty;
                            }
                        }
                        else return string.Empty;

                    }
                    else { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagGSTINIsGroup : GetData - " + error); strErr = error; return null; }
                }
            }
            catch (Exception Ex) { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagGSTINIsGroup : " + Ex.Message); strErr = Ex.Message; return null; }
            return string.Empty;
        }

        /// <summary>
        /// Reads TypeofTaxpayers from the tag master row itself, with no parent climb, and maps
        /// NULL to 0. A missing row, a GetData failure and an exception also return 0; only the
        /// last two set strErr.
        /// </summary>
        public int GetMultiEnityTagTypeOfTaxpayer(int iCompId, int iTag, int iMasterId, ref string strErr)
        {
            try
            {
                string strGSTIN = string.Empty;
                int iTypeofTaxpayers = 0;
                
                string sMasterTableName = GetMasterTableName(iCompId, iTag, ref error);

                string strSql = "select ISNULL(GSTIN,'') GSTIN,ISNULL(iParentId,0) iParentId,bGroup,ISNULL(TypeofTaxpayers,0) TypeofTaxpayers from " + sMasterTableName + " where iMasterId = " + iMasterId.ToString() + "";
                DataSet Ds = objBLreg.GetData(strSql, ref error, iCompId);
                if (Ds != null)
                {
                    if (Ds.Tables[0].Rows.Count > 0)
                    {
                        iTypeofTaxpayers = Convert.ToInt32(Ds.Tables[0].Rows[0]["TypeofTaxpayers"]);
                        return iTypeofTaxpayers;
                    }
                    else
                        return 0;
                }
                else { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagGSTINIsGroup : GetData - " + error); strErr = error; return 0; }                
            }
            catch (Exception Ex) { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagGSTINIsGroup : " + Ex.Message); strErr = Ex.Message; return 0; }
        }

        /// <summary>
        /// Climbs the parent chain like GetMultiEnityTagGSTINIsGroup, but for OLDGSTIN. iOLDState
        /// is set from every row read, so it ends as the OLDState of the row that supplied the
        /// result, or of the last row visited. Rows with iStatus 1 or 5 are filtered out, so such a
        /// row ends the search with string.Empty as if it did not exist.
        /// </summary>
        public string GetMETagOLDGSTINState(int iCompId, int iTag, int iMasterId, ref int iOLDState, ref string strErr)
        {
            string strGSTIN = "";
            try
            {
                int iGroup = 0;
                string sMasterTableName = GetMasterTableName(iCompId, iTag, ref error);
                // bGroup is stored before the OLDGSTIN check, so a group row still returns its own
                // OLDGSTIN when it has one. Only a blank group row ends the loop.
                while (iGroup == 0)
                {
                    // The LEFT JOIN to vmCore_State adds no selected columns and keeps every tag
                    // row that passes the filter. OLDState itself comes from the tag row.
                    string strSql = "select ISNULL(tag.iParentId,0) iParentId,tag.bGroup,ISNULL(tag.OLDGSTIN,'') OLDGSTIN,ISNULL(tag.OLDState,0) OLDState from " + sMasterTableName + " tag LEFT JOIN vmCore_State ON tag.OLDState = vmCore_State.iMasterId where tag.iMasterId = " + iMasterId.ToString() + " and (tag.iStatus <> 1 and tag.iStatus <> 5)";
                    DataSet Ds = objBLreg.GetData(strSql, ref error, iCompId);
                    if (Ds != null)
                    {
                        if (Ds.Tables[0].Rows.Count > 0)
                        {
                            iGroup = Convert.ToInt32(Ds.Tables[0].Rows[0]["bGroup"]);
                            strGSTIN = Convert.ToString(Ds.Tables[0].Rows[0]["OLDGSTIN"]);
                            iOLDState = Convert.ToInt32(Ds.Tables[0].Rows[0]["OLDState"]);

                            if (!string.IsNullOrWhiteSpace(strGSTIN)) { return strGSTIN; }
                            else
                            {
                                iMasterId = Convert.ToInt32(Ds.Tables[0].Rows[0]["iParentId"]);
                                if (iMasterId <= 0) return string.Empty;
                            }
                        }
                        else return string.Empty;

                    }
                    else { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMETagOLDGSTINState : GetData - " + error); strErr = error; return strGSTIN; }
                }
            }
            catch (Exception Ex) { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMETagOLDGSTINState : " + Ex.Message); strErr = Ex.Message; return strGSTIN; }
            return strGSTIN;
        }

        /// <summary>
        /// Returns TypeofTaxpayers of the nearest row in the parent chain whose GSTIN is non-blank,
        /// and hands back that row's GSTIN and turnover values through the ref parameters. -1 means
        /// not found. If a row has a blank GSTIN, nonzero bGroup and a positive parent id, the loop
        /// ends and that row's own TypeofTaxpayers is returned.
        /// </summary>
        public int GetMETagTypeofTaxpayersGSTIN(int iCompId, int iTag, int iMasterId, ref string GSTIN , ref string strErr, ref decimal ATOLastFY, ref decimal ATOAprJune2017)
        {
            try
            {
                int iTypeofTaxpayers = -1;
                int iGroup = 0;
                string sMasterTableName = GetMasterTableName(iCompId, iTag, ref error);
                while (iGroup == 0)
                {
                    // ISNULL maps a missing TypeofTaxpayers to -1, the same value the method uses
                    // for not found, so a NULL type on the chosen row reads as not found.
                    string strSql = "select ISNULL(GSTIN,'') GSTIN,ISNULL(iParentId,0) iParentId,bGroup,ISNULL(TypeofTaxpayers,-1) TypeofTaxpayers,ISNULL(ATOLastFY,0) ATOLastFY,ISNULL(ATOAprJune2017,0) ATOAprJune2017 from " + sMasterTableName + " where iMasterId = " + iMasterId.ToString() + "";
                    DataSet Ds = objBLreg.GetData(strSql, ref error, iCompId);
                    if (Ds != null)
                    {
                        if (Ds.Tables[0].Rows.Count > 0)
                        {
                            iTypeofTaxpayers = Convert.ToInt32(Ds.Tables[0].Rows[0]["TypeofTaxpayers"]);
                            iGroup = Convert.ToInt32(Ds.Tables[0].Rows[0]["bGroup"]);

                            GSTIN = Convert.ToString(Ds.Tables[0].Rows[0]["GSTIN"]);
                            
                            ATOLastFY = Convert.ToDecimal(Ds.Tables[0].Rows[0]["ATOLastFY"]);

                            ATOAprJune2017 = Convert.ToDecimal(Ds.Tables[0].Rows[0]["ATOAprJune2017"]);

                            if (!string.IsNullOrWhiteSpace(GSTIN)) { return iTypeofTaxpayers; }
                            else
                            {
                                iMasterId = Convert.ToInt32(Ds.Tables[0].Rows[0]["iParentId"]);
                                // A parent id of 0 or less, a missing row, a GetData failure and
                                // an exception all give -1. Only the last two set strErr.
                                if (iMasterId <= 0) return -1;
                            }
                        }
                        else
                        {
                            return -1;
                        }

                    }
                    else { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagGSTINTypeofTaxpayers : GetData - " + error); strErr = error; return -1; }
                }
                return iTypeofTaxpayers;
            }
            catch (Exception Ex) { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagGSTINTypeofTaxpayers : " + Ex.Message); strErr = Ex.Message; return -1; }
        }

        /// <summary>
        /// Climbs the parent chain to the nearest row with a non-blank GSTIN and returns that row's
        /// CompanyName, which may itself be empty. A blank-GSTIN group row, a missing row or a
        /// parent id of 0 or less gives string.Empty. Failures give null with strErr set.
        /// </summary>
        public string GetMultiEnityTagGSTINIsGroupCmpName(int iCompId, int iTag, int iMasterId, ref string strErr)
        {
            try
            {
                string strCmpName = "";

                string sMasterTableName = GetMasterTableName(iCompId, iTag, ref error);
                int iGroup = 0;
                string strGSTIN = string.Empty;
                while (iGroup == 0)
                {
                    string strSql = "select ISNULL(GSTIN,'') GSTIN,ISNULL(iParentId,0) iParentId,bGroup,ISNULL(CompanyName,'')CompanyName from " + sMasterTableName + " where iMasterId = " + iMasterId.ToString() + "";
                    DataSet Ds = objBLreg.GetData(strSql, ref error, iCompId);
                    if (Ds != null)
                    {
                        if (Ds.Tables[0].Rows.Count > 0)
                        {
                            strGSTIN = Convert.ToString(Ds.Tables[0].Rows[0]["GSTIN"]);
                            strCmpName = Convert.ToString(Ds.Tables[0].Rows[0]["CompanyName"]);

                            // The GSTIN decides where the climb stops, but the company name is
                            // what is returned.
                            if (!string.IsNullOrWhiteSpace(strGSTIN)) { return strCmpName; }
                            else
                            {
                                iGroup = Convert.ToInt32(Ds.Tables[0].Rows[0]["bGroup"]);
                                iMasterId = Convert.ToInt32(Ds.Tables[0].Rows[0]["iParentId"]);
                                if (iMasterId <= 0) return string.Empty;
                            }
                        }
                        else return string.Empty;

                    }
                    else { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagGSTINIsGroup : GetData - " + error); strErr = error; return null; }
                }
            }
            catch (Exception Ex) { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagGSTINIsGroup : " + Ex.Message); strErr = Ex.Message; return null; }
            return string.Empty;
        }

        /// <summary>
        /// Climbs the parent chain until a row has a non-blank CompanyName and returns that name. A
        /// nonzero bGroup on a blank row ends the loop with string.Empty.
        /// </summary>
        public string GetMultiEnityTagCompanyName(int iCompId, int iTag, int iMasterId, ref bool sGroup, ref string strErr)
        {
            try
            {
                string sMasterTableName = GetMasterTableName(iCompId, iTag, ref error);
                int iGroup = 0;
                string strCompanyName = string.Empty;
                while (iGroup == 0)
                {
                    string strSql = "select ISNULL(CompanyName,'') CompanyName,ISNULL(iParentId,0) iParentId,bGroup from " + sMasterTableName + " where iMasterId = " + iMasterId.ToString() + "";
                    DataSet Ds = objBLreg.GetData(strSql, ref error, iCompId);
                    if (Ds != null)
                    {
                        if (Ds.Tables[0].Rows.Count > 0)
                        {
                            strCompanyName = Convert.ToString(Ds.Tables[0].Rows[0]["CompanyName"]);
                            if (!string.IsNullOrWhiteSpace(strCompanyName)) { return strCompanyName; }
                            else
                            {
                                iGroup = Convert.ToInt32(Ds.Tables[0].Rows[0]["bGroup"]);
                                // sGroup becomes true whenever a blank name forces a step upward,
                                // whatever that row's bGroup holds. It stays unchanged when the
                                // first row already has a name.
                                sGroup = true;
                                iMasterId = Convert.ToInt32(Ds.Tables[0].Rows[0]["iParentId"]);
                                if (iMasterId <= 0) return string.Empty;
                            }
                        }
                        else return string.Empty;
                    }
                    else { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagCompanyName : GetData - " + error); strErr = error; return null; }
                }
            }
            catch (Exception Ex) { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagCompanyName : " + Ex.Message); strErr = Ex.Message; return null; }
            return string.Empty;
        }

        /// <summary>
        /// Returns the state TIN of a tag master when it is above 0. sGroup mirrors the bGroup of
        /// each row read. The loop runs only while bGroup is 0, and icnt bounds it. Rows with
        /// iStatus 1 or 5, missing rows and failures give 0; a group row without a positive TIN
        /// returns the non-positive value read.
        /// </summary>
        public int GetMultiEnityTagStateIsGroup(int iCompId, int iTag, int iMasterId, ref bool sGroup, ref string strErr)
        {
            try
            {
                int iGroup = 0;
                int iMasterIDold = 0;
                int iMultiEntityId = 0;
                string sMasterTableName = GetMasterTableName(iCompId, iTag, ref error);
                int icnt = 0;
                while (iGroup == 0)
                {
                    // The state id in the tag's StateName column is joined to vmCore_State, and
                    // the TIN is returned under the alias StateName. The CASE turns an empty TIN
                    // into 0 and ISNULL turns an unmatched state into 0. A TIN that is not numeric
                    // makes Convert.ToInt32 throw into the catch.
                    string strSql = "select ISNULL(tag.iParentId,0) iParentId,tag.bGroup,isnull(case when (ISNULL(vmCore_State.TIN,0))='' then 0 else ISNULL(vmCore_State.TIN,0) end, 0) as StateName from " + sMasterTableName + " tag LEFT JOIN vmCore_State ON tag.StateName = vmCore_State.iMasterId where tag.iMasterId = " + iMasterId.ToString() + " and (tag.iStatus <> 1 and tag.iStatus <> 5)";
                    DataSet Ds = objBLreg.GetData(strSql, ref error, iCompId);
                    if (Ds != null)
                    {
                        if (Ds.Tables[0].Rows.Count > 0)
                        {
                            iGroup = Convert.ToInt32(Ds.Tables[0].Rows[0]["bGroup"]);
                            sGroup = Convert.ToBoolean(Ds.Tables[0].Rows[0]["bGroup"]);
                            iMultiEntityId = Convert.ToInt32(Ds.Tables[0].Rows[0]["iParentId"]);
                            iMasterIDold = Convert.ToInt32(Ds.Tables[0].Rows[0]["StateName"]);
                            if (iMasterIDold > 0)
                            {
                                return iMasterIDold;
                            }
                            // icnt counts passes without a positive TIN. It reaches 20 on the 21st
                            // pass, which then returns the non-positive value.
                            if (icnt == 20)
                            {
                                return iMasterIDold;
                            }
                            icnt++;                           
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagStateIsGroup : GetData - " + error); strErr = error; return 0; }
                }
                return iMasterIDold;
            }
            catch (Exception Ex) { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagStateIsGroup : " + Ex.Message); strErr = Ex.Message; return 0; }
        }

        /// <summary>
        /// Returns the ancestors of a tag master, excluding the starting id, each as a MultiEntity
        /// with only iMasterId set. An empty list means no ancestors were found. null means iTag
        /// was 0 or less or the lookup failed.
        /// </summary>
        public List<MultiEntity> GetMultiEnityTagParentId(int iCompId, int iTag, int iMasterId, ref string strErr)
        {
            List<MultiEntity> multiEntities = new List<MultiEntity>();
            try
            {
                if (iTag <= 0) { return null; }
                string sMasterTableName = GetMasterTableName(iCompId, iTag, ref error);
                // Rows with iMasterId above 0 are copied into a table variable. The recursive CTE
                // then starts from @iMasterId and repeatedly joins the row whose id equals the
                // current ParentID. Example: 40 has parent 7 and 7 has parent 0; the CTE yields 40
                // and 7, and the final filter drops 40, leaving 7. A chain deeper than SQL
                // Server's default recursion limit of 100 makes the query fail.
                string strSql = "DECLARE @iMasterId INT=" + iMasterId.ToString() + " DECLARE @tbl TABLE(iMasterId INT,sName VARCHAR(200),ParentID INT) INSERT INTO @tbl(iMasterId,sName,ParentID) select iMasterId,sName,iParentId from " + sMasterTableName + " where (iMasterId > 0) ;WITH CTE AS( SELECT tbl.iMasterId, tbl.sName, tbl.ParentID FROM @tbl AS tbl WHERE tbl.iMasterId=@iMasterId UNION ALL SELECT tbl.iMasterId, tbl.sName, tbl.ParentID FROM @tbl AS tbl JOIN CTE ON CTE.ParentID=tbl.iMasterId) SELECT * FROM CTE WHERE NOT CTE.iMasterId=@iMasterId";
                DataSet Ds = objBLreg.GetData(strSql, ref error, iCompId);
                if (Ds != null)
                {
                    if (Ds.Tables[0].Rows.Count > 0)
                    {
                        int cnt = 0;
                        for (int i = 0; i < Ds.Tables[0].Rows.Count; i++)
                        {
                            MultiEntity multiEntity = new MultiEntity();
                            multiEntity.iMasterId=Convert.ToInt32(Ds.Tables[0].Rows[i]["iMasterId"]);
                            multiEntities.Add(multiEntity);
                        }
                    }
                }
                else { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagIsGroup : GetData - " + error); strErr = error; return null; }
            }
            catch (Exception Ex) { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagIsGroup : " + Ex.Message); strErr = Ex.Message; return null; }
            return multiEntities;
        }

        /// <summary>
        /// Returns the given tag master and its descendants down to five levels as a
        /// comma-separated string of positive ids, for example "12,15,31". An empty string means
        /// nothing matched. null means iTag was 0 or less or the lookup failed.
        /// </summary>
        public string GetMultiEnityTagIsGroup(int iCompId, int iTag, int iMasterId, ref string strErr)
        {
            string sValue = string.Empty;
            try
            {
                if (iTag <= 0) { return null; }
                string sMasterTableName = GetMasterTableName(iCompId, iTag, ref error);
                // bm is a child of m2, and cm through gm are bm's parent, grandparent and so on. A
                // bm row is kept when its own id or any of those five ancestors equals iMasterId.
                // DISTINCT lists each id once, and an unmatched bm becomes 0.
                string strSql = "select DISTINCT CASE WHEN (bm.iMasterId IS NULL) THEN 0 ELSE bm.iMasterId END as iMasterId from " + sMasterTableName + " m2 left join " + sMasterTableName + " bm on m2.iMasterId=isnull(bm.iParentId ,0) left join " + sMasterTableName + " cm on cm.iMasterId=isnull(bm.iParentId ,0) left join " + sMasterTableName + " dm on dm.iMasterId=isnull(cm.iParentId ,0) left join " + sMasterTableName + " em on em.iMasterId=isnull(dm.iParentId ,0) left join " + sMasterTableName + " fm on fm.iMasterId=isnull(em.iParentId ,0) left join " + sMasterTableName + " gm on gm.iMasterId=isnull(fm.iParentId ,0) where (isnull(bm.iMasterId,0)=" + iMasterId.ToString() + " or isnull(cm.iMasterId,0)=" + iMasterId.ToString() + " or  isnull(dm.iMasterId,0)=" + iMasterId.ToString() + " or isnull(em.iMasterId,0)=" + iMasterId.ToString() + " or isnull(fm.iMasterId,0)=" + iMasterId.ToString() + " or isnull(gm.iMasterId,0)=" + iMasterId.ToString() + ")";
                DataSet Ds = objBLreg.GetData(strSql, ref error, iCompId);
                if (Ds != null)
                {
                        if (Ds.Tables[0].Rows.Count > 0)
                        {
                            int cnt = 0;
                            for (int i = 0; i < Ds.Tables[0].Rows.Count; i++)
                            {
                                // The parameter iMasterId is reused to hold each row's id, because
                                // it is no longer needed once the query text has been built. Ids
                                // of 0 from unmatched joins are skipped.
                                iMasterId= Convert.ToInt32(Ds.Tables[0].Rows[i]["iMasterId"]);
                                if(iMasterId > 0)
                                {
                                    // cnt puts a comma before every id except the first.
                                    sValue = sValue + (cnt>0?",":"") + iMasterId.ToString();
                                    cnt++;
                                }
                                
                            }
                        }
                }
                else { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagIsGroup : GetData - " + error); strErr = error; return null; }
            }
            catch (Exception Ex) { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagIsGroup : " + Ex.Message); strErr = Ex.Message; return null; }
            return sValue;
        }

        /// <summary>
        /// Reads the tag master row's StateName column and returns it when positive. A missing row,
        /// a GetData failure and an exception give 0. When the row read has nonzero bGroup, the
        /// loop ends and the last StateName read is returned.
        /// </summary>
        public int GetMEPOSMasterId(int iCompId, int iTag, int iMasterId, ref string strErr)
        {
            try
            {
                int iGroup = 0;
                int iMasterIDold = 0;
                int iMultiEntityId = 0;
                string sMasterTableName = GetMasterTableName(iCompId, iTag, ref error);
                while (iGroup == 0)
                {
                    // Unlike GetMultiEnityTagStateIsGroup, this reads the StateName column
                    // directly, with no join to vmCore_State and no iStatus filter.
                    string strSql = "select ISNULL(iParentId,0) iParentId,bGroup,ISNULL(StateName,0) StateName from " + sMasterTableName + " where iMasterId = " + iMasterId.ToString() + "";
                    DataSet Ds = objBLreg.GetData(strSql, ref error, iCompId);
                    if (Ds != null)
                    {
                        if (Ds.Tables[0].Rows.Count > 0)
                        {
                            iMultiEntityId = Convert.ToInt32(Ds.Tables[0].Rows[0]["iParentId"]);
                            iGroup = Convert.ToInt32(Ds.Tables[0].Rows[0]["bGroup"]);
                            iMasterIDold = Convert.ToInt32(Ds.Tables[0].Rows[0]["StateName"]);
                            if (iMasterIDold > 0)
                            {
                                return iMasterIDold;
                            }
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMEPOSMasterId : GetData - " + error); strErr = error; return 0; }
                }
                return iMasterIDold;
            }
            catch (Exception Ex) { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMEPOSMasterId : " + Ex.Message); strErr = Ex.Message; return 0; }
        }

        /// <summary>
        /// Resolves the table name (errors go to the shared sError field), gets the state code text
        /// from GetMultipleEntityStateCode and parses it as an int. TryParse sets iState to 0 when
        /// parsing fails, so non-numeric or empty text returns 0. An exception returns -1 with
        /// strErr set.
        /// </summary>
        public int GetMultiEnityTagPlaceofSupply(int iCompId, int iTag, int iMasterId, ref string strErr)
        {
            int iState = -1;
            try
            {
                string sMasterTableName = GetMasterTableName(iCompId, iTag, ref sError);
                string strPlaceofsup = GetMultipleEntityStateCode(sMasterTableName, iMasterId);
                if(int.TryParse(strPlaceofsup, out iState))
                {

                }
                return iState;
            }
            catch (Exception Ex) { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagGSTIN : " + Ex.Message); strErr = Ex.Message; return -1; }
        }
    }
}
