/*
 * Provides data access for a master-customization class: a global search through a stored
 * procedure, a pending receivable total read from per-year tables, and loading and saving of
 * advanced master import field mappings. Each method creates the shared m_db from the company id
 * only when it is still null, so the first call fixes the database that later calls reuse. Errors
 * are not thrown to callers: the exception message goes into the ref string and a default value is
 * returned. Saving runs in a set order: create the template if needed, delete that template's
 * existing field rows, then insert the new list.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Focus.Masters.DataStructs;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;

#endregion

namespace Focus.Masters.BL
{
    public partial class MasterCustomization
    {
        /// <summary>
        /// Rows are read by position: column 0 is the master name, 1 the name, 2 the code, and 3
        /// the record id. MasterTypeId is copied from the argument, not read from the result.
        /// </summary>
        public IList<GlobalSearch> GetGlobalSearchResult(int iMasterTypeId,string searchKey,ref string strErrorMessage, int iCompanyId)
        {
            // If m_db is already set, iCompanyId is ignored here and the earlier database is used.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbCommand objCmd = null;
            IList<GlobalSearch> objGlobalSearchs = new List<GlobalSearch>();
            try
            {
                objCmd = m_db.GetStoredProcCommand("pCore_GetGlobalSearchResult");
                m_db.AddInParameter(objCmd, "@iMasterTypeId", DbType.Int32, iMasterTypeId);
                m_db.AddInParameter(objCmd, "@SearchKey", DbType.String, searchKey);
                GlobalSearch obj = null;
                using (IDataReader ObjDataReader = m_db.ExecuteReader(objCmd))
                {
                    while (ObjDataReader.Read())
                    {

                        obj = new GlobalSearch();
                        obj.MasterTypeId = iMasterTypeId;
                        obj.MasterName = Convert.ToString(ObjDataReader[0]);
                        obj.Name = Convert.ToString(ObjDataReader[1]);
                        obj.Code= Convert.ToString(ObjDataReader[2]);
                        // Convert.ToInt32 throws on DBNull, while Convert.ToString gives an empty
                        // string. A null record id ends the read, and the list keeps only the rows
                        // added before it.
                        obj.RecordId = Convert.ToInt32(ObjDataReader[3]);
                        objGlobalSearchs.Add(obj);
                        
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMessage = ex.Message;
                
            }
            // After a failure this still returns the rows read so far, which may be an empty list.
            return objGlobalSearchs;
        }

        public decimal GetAmountReceivableDueW(ref string strErrorMsg, int iCompanyId)
        {
            // The year id only chooses which year's table pair the query reads.
            int iYearId = FConvert.GetYearId(iCompanyId);
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbCommand objCmd = null;
            try
            {
                string strSql = "";
                // Table names cannot be parameters, so the year id is formatted into them; year 3
                // reads tCore_Refrn_3 joined to tCore_Data_3. Rows count when they are negative
                // with iRefType below 2 or positive with iRefType 2. The abs applies to the whole
                // sum: -150.25 and -49.75 sum to -200 and return 200.00. No matching rows gives 0.
                strSql = string.Format(@"select cast(abs(isnull(sum(mBaseAmount), 0)) as decimal(18,2)) mPendingAmt from tCore_Refrn_{0}  With (ReadUncommitted) 
                                            inner join tCore_Data_{0}  With (ReadUncommitted)  on tCore_Data_{0}.iBodyId=tCore_Refrn_{0}.iBodyId
                                            where  ((mBaseAmount < 0 and iRefType <2 ) or 
                                            (mBaseAmount > 0 and iRefType =2))", iYearId);


                object objResult = new object();
                objCmd = m_db.GetSqlStringCommand(strSql);
                objResult = m_db.ExecuteScalar(objCmd);
                // ExecuteScalar can give null for no row or DBNull for a SQL NULL, and both become
                // 0.
                return (objResult != DBNull.Value && objResult != null) ? Convert.ToDecimal(objResult) : 0;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                
                // A failure also returns 0, so callers must check strErrorMsg to tell it from a
                // real zero.
                return 0;
            }
            finally
            {
                if (objCmd != null && objCmd.Connection != null && objCmd.Connection.State == ConnectionState.Open)
                    objCmd.Connection.Close();
            }
        }

        /// <summary>
        /// Returns the field rows for one master type and one template, where iTemplateId is
        /// matched against iMapId. Columns are read by name, so they do not depend on the select
        /// order.
        /// </summary>
        public List<AdvMasterImport> GetAdvMasterMapping(int iMasterTypeId,int iTemplateId, int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbCommand objCmd = null;
            List<AdvMasterImport> FieldList = new List<AdvMasterImport>();
            try
            {
                string strSql = string.Format(@"select iMasterTypeId,
		        iTabId,
		        bBody,
                iFieldId,
                sMappingFieldName from mCore_AdvImportMasterFieldsMapping With (ReadUncommitted)  where iMasterTypeId ={0} and iMapId={1}", iMasterTypeId,iTemplateId);

                objCmd = m_db.GetSqlStringCommand(strSql);
                using (IDataReader ObjDataReader = m_db.ExecuteReader(objCmd))
                {
                    while (ObjDataReader.Read())
                    {
                        
                        AdvMasterImport Fields = new AdvMasterImport()
                        {
                            MasterTypeId = Convert.ToInt32(ObjDataReader["iMasterTypeId"]),
                            TabId = Convert.ToInt32(ObjDataReader["iTabId"]),
                            IsBody = Convert.ToBoolean(ObjDataReader["bBody"]),
                            FieldId = Convert.ToInt32(ObjDataReader["iFieldId"]),
                            FieldName = ObjDataReader["sMappingFieldName"].ToString()
                        };
                        FieldList.Add(Fields);
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                
            }
            // If no row matches, this returns an empty list, not null.
            return FieldList;
        }

        public bool SaveAdvMasterMapping(IList<AdvMasterImport> advFieldList,IdNamePair objTemplate, int iCompanyId, ref string strErrorMessage)
        {
            DbCommand objCmd = null;
            try
            {
                string sql = "";

                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                // A template with ID above zero keeps an empty sql string, so the insert block
                // below is skipped and the existing ID is used.
                if (objTemplate.ID <= 0)
                {
                    sql = @"insert into mCore_AdvImportMapping (sMapTemplate) values(@sMapTemplate);
                                             select @@identity ";
                }

                if (sql.Length > 0)
                {
                    objCmd = m_db.GetSqlStringCommand(sql);
                    m_db.AddInParameter(objCmd, "@sMapTemplate", DbType.String, objTemplate.Name ?? "");
                    // The identity value from the template insert becomes objTemplate.ID, which
                    // the delete and inserts below use as iMapId.
                    objTemplate.ID = Convert.ToInt32(m_db.ExecuteScalar(objCmd));
                }
                #region Field_Delete

                // advFieldList[0] requires a non-empty list. An empty list throws here, which the
                // catch turns into false. The delete filters on both iMasterTypeId and iMapId.
                sql = string.Format(@"delete from mCore_AdvImportMasterFieldsMapping  where iMasterTypeId={0} and iMapId=@iMapId
		                                 ", advFieldList[0].MasterTypeId);
                
                // The delete runs before the inserts, so the list replaces every stored field for
                // that master type and template. The master type is taken from the first element
                // only.
                objCmd = m_db.GetSqlStringCommand(sql);
                m_db.AddInParameter(objCmd, "@iMapId", DbType.Int32, objTemplate.ID);
                m_db.ExecuteNonQuery(objCmd);

                #endregion

                #region Field_Insert
                // All inserts go into one batch. Numbers are formatted inline, IsBody becomes 1 or
                // 0 through Convert.ToByte, and each field name gets its own numbered parameter.
                // Two fields give @sMappingFieldName0 and @sMappingFieldName1.
                StringBuilder sb1 = new StringBuilder();
                
               for (int i = 0; i < advFieldList.Count; i++) 
                {
                    sb1.AppendFormat(@"
                      insert into mCore_AdvImportMasterFieldsMapping (iMasterTypeId,
		                                    iTabId,
		                                    bBody,
                                            iFieldId,
                                            sMappingFieldName,iMapId)
		                                    values({0},{1},{2},{3},@sMappingFieldName{4},{5});      ",
                          advFieldList[i].MasterTypeId, advFieldList[i].TabId, Convert.ToByte(advFieldList[i].IsBody), advFieldList[i].FieldId, i,objTemplate.ID);
                }
                

                objCmd = m_db.GetSqlStringCommand(sb1.ToString());
                // These parameter names must use the same index i as the placeholders built above,
                // or the batch refers to undefined parameters.
                for (int i = 0; i < advFieldList.Count; i++)
                {
                    // A null FieldName is stored as an empty string.
                    m_db.AddInParameter(objCmd, "@sMappingFieldName" + i, DbType.String, advFieldList[i].FieldName ?? "");
                }
                m_db.ExecuteNonQuery(objCmd);
                #endregion
            }
            catch (Exception ex)
            {
                strErrorMessage = ex.Message;
                // Any failure, including the empty list case noted above, returns false with the
                // message set.
                return false;
            }
            return true;
        }
    }
}
