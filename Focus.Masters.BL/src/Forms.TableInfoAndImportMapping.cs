/*
 * Reads form table and field definitions, imports batches of forms, and saves or loads
 * advanced-import field mappings for a form type and mapping template. All methods share the
 * partial class's m_db connection, which is created from the company id on first use; GetFieldInfo
 * calls it without that check and so expects GetTableInfo to have set it first. GetTableInfo loads
 * each table with its fields. FormAPIListImporting sets shared import state and then saves forms
 * one at a time. Each method reports errors through a ref string and returns whatever it built
 * before the failure.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using System.Data.Common;
using System.Linq;

namespace Focus.Masters.BL
{
    public partial class Forms
    {
        /// <summary>
        /// Returns one FormTableInfo per table of the form, in the order default tables first, then
        /// ascending table type, then tab id. The query filters cCore_FormTables.iFormId by
        /// iFormTypeId. Errors go into strError, and the tables read so far are still returned.
        /// </summary>
        public FormTableInfo[] GetTableInfo(int iFormTypeId,int iFormId, int iCompanyId, ref string strError)
        {              
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            List<FormTableInfo> lstFormTableInfo = new List<FormTableInfo>();
            FormTableInfo objFormTableInfo = new FormTableInfo();            
            try
            {
                DbCommand command = null;
                IDataReader dReader = null;
                string strQry = string.Empty;
                // The inner join on cCore_FormTabs means a table without a matching tab row is
                // left out. The tab caption becomes TabName.
                strQry = string.Format(@"Select iTableId, sTableName, iTableType,bDefault , cCore_FormTabs.sCaption
                                            from cCore_FormTables   WITH (READUNCOMMITTED) 
                                            inner join cCore_FormTabs  WITH (READUNCOMMITTED)  on cCore_FormTables.iTabId= cCore_FormTabs.iTabId
                                            where iFormId={0}
                                            order by bDefault desc, iTableType asc, cCore_FormTabs.iTabId asc", iFormTypeId);
                command = m_db.GetSqlStringCommand(strQry);
                dReader = m_db.ExecuteReader(command);
                while (dReader.Read())
                {
                    objFormTableInfo = new FormTableInfo();
                    int iTableId = 0;
                    iTableId = Convert.ToInt32(dReader["iTableId"]);
                    objFormTableInfo.TableName = dReader["sTableName"].ToString();
                    objFormTableInfo.TabName = dReader["sCaption"].ToString();
                    objFormTableInfo.TableType = (FormTableType)Convert.ToInt16(dReader["iTableType"]);
                    objFormTableInfo.IsDefault = Convert.ToBoolean(dReader["bDefault"]);
                    // The nested call uses the same m_db. A failure inside it overwrites strError,
                    // but the loop goes on and keeps the table with however many fields were read.
                    objFormTableInfo.FieldInfo = GetFieldInfo(iTableId, iFormId,ref strError);
                    lstFormTableInfo.Add(objFormTableInfo);
                }
                
                dReader.Close();

            }
            catch (Exception Ex)
            {
                // strError holds the full exception text with the stack trace, not just the
                // message. It is only written on failure, so a caller should clear it before the
                // call.
                strError = Ex.ToString();
                if (bWriteLog)
                    FConvert.LogFile("MasterLogAPI.txt", string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "GetTableInfo", "Error : " + Ex.ToString()));
            }

            return lstFormTableInfo.ToArray();
        }
                  

        /// <summary>
        /// Builds the field list for one table, ordered by field id. The iFormId and iRowIndex
        /// columns are left out. Null link columns come back as empty strings.
        /// </summary>
        private FieldInfo[] GetFieldInfo(int iTableId, int iFormId, ref string strError)
        {            
            List<FieldInfo> lstFieldInfo = new List<FieldInfo>();
            try
            {
                FieldInfo objfieldinfo = new FieldInfo();
                DbCommand command = null;
                IDataReader dReader = null;
                string strQry = string.Empty;
                // For a field with iLinkTypeId above zero, the link table name is built from the
                // linked form definition. For example, module "X" and form name "Y" give "sX_Y".
                // Otherwise sExternalTableName is used. The left join keeps fields that have no
                // matching form definition.
                strQry = string.Format(@"Select cCore_FormFields.iFieldId,sFieldName , iDataTypeId, bAuditTrial,sCaption, iBehaviour, bInformationField,isnull(sExternalDisplayMember,'') sExternalDisplayMember,
                                        isnull(sExternalValueMember,'') sExternalValueMember,
                                        isnull( case when isnull(iLinkTypeId ,0)>0 then 's'+cCore_FormDef.sModule+'_'+ cCore_FormDef.sFormName else sExternalTableName end,'') sExternalTableName,isnull(iLinkTypeId,0)iLinkTypeId 
                                        from cCore_FormFields  WITH (READUNCOMMITTED) 
                                        inner join cCore_Fields  WITH (READUNCOMMITTED)  on cCore_FormFields.iFieldId=cCore_Fields.iFieldId
                                        left join cCore_FormDef on cCore_FormFields.iLinkTypeId = cCore_FormDef.iFormTypeId
                                        where iTableId={0} and sFieldName not in('iFormId','iRowIndex')
                                        order by iFieldId", iTableId);
                command = m_db.GetSqlStringCommand(strQry);
                dReader = m_db.ExecuteReader(command);
                while (dReader.Read())
                {                    
                    objfieldinfo = new FieldInfo();
            
                    objfieldinfo.FieldId = Convert.ToInt32(dReader["iFieldId"]);
                    objfieldinfo.FieldName = dReader["sFieldName"].ToString();
                    objfieldinfo.FieldCaption = dReader["sCaption"].ToString();
                    objfieldinfo.DataTypeId = Convert.ToInt32(dReader["iDataTypeId"]);
                    objfieldinfo.AuditTrial = Convert.ToBoolean(dReader["bAuditTrial"]);
                    // A field counts as incremental only when iBehaviour is 0. Every other value
                    // gives false.
                    objfieldinfo.IncrementalField = Convert.ToInt32(dReader["iBehaviour"]) == 0 ? true : false;
                    objfieldinfo.InformationField = Convert.ToBoolean(dReader["bInformationField"]);
                    objfieldinfo.LinkMaster = dReader["sExternalTableName"].ToString();
                    objfieldinfo.LinkDisplayField = dReader["sExternalDisplayMember"].ToString();
                    objfieldinfo.LinkValueField = dReader["sExternalValueMember"].ToString();
                    lstFieldInfo.Add(objfieldinfo);
                }
                dReader.Close();

            }
            catch (Exception Ex)
            {
                strError = Ex.ToString();
                if (bWriteLog)
                    FConvert.LogFile("MasterLogAPI.txt", string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "GetFieldInfo", "Error : " + Ex.ToString()));
            }
           
            return lstFieldInfo.ToArray();
        }
      
        /// <summary>
        /// Imports each FormAPI through SaveForm and returns an id pair for each form saved with an
        /// id above zero. Failed forms are left out of the list. The first element supplies the
        /// revision flag and the form type whose tables are loaded for the whole batch, so an empty
        /// array throws here, before the try.
        /// </summary>
        public List<IdNamePair> FormAPIListImporting(FormAPI[] objFormApi, bool bSearchBy, ref string strImportError, int iCompanyId)
        {
            // These fields are shared state that SaveForm runs under. They must be set before the
            // loop, and the import is marked as not advanced.
            bAdvanceImporting = false;
            m_bAllowRevisions = objFormApi[0].AllowRevision;
            m_bFormSearchType = bSearchBy;
           
            List<IdNamePair> lstIdPair = new List<IdNamePair>();
            m_arrFormTable = GetFormTablesandFields(objFormApi[0].FormTypeId);
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            string strError = string.Empty;
            try
            {
                for (int i = 0; i < objFormApi.Length; i++)
                {
                    // The company id passed to this method replaces any company id set on the
                    // incoming object.
                    objFormApi[i].CompanyId = iCompanyId;
                    int iFormId = SaveForm(objFormApi[i], ref strImportError, iCompanyId);
                    // A saved form gets a pair with an empty name. The strError branch is only
                    // taken when the element is null, and that element was already dereferenced
                    // above.
                    if (iFormId > 0)
                    {
                        IdNamePair objIdpair1 = new IdNamePair();
                        if (objFormApi[i] != null)
                            objIdpair1 = new IdNamePair { ID = iFormId, Name = "" };
                        else
                            objIdpair1 = new IdNamePair { ID = iFormId, Name = strError };
                        lstIdPair.Add(objIdpair1);
                    }
                    else{
                        // The failure is written to AdvancedImportingParent.txt together with the
                        // error text that SaveForm returned.
                        FConvert.LogFile("AdvancedImportingParent.txt", string.Format("Can not Import Name={0} and MasterId={1} at {2}--->Error ---" + strImportError, objFormApi[i].Name, objFormApi[i].FormId, DateTime.Now.ToString()));
                        // strImportError is left as an empty string, so the next form's SaveForm
                        // starts with no earlier error text. The detail stays only in the log
                        // file.
                        strImportError = string.Format("Can not Import Name={0} and MasterId={1} --->Error ---" + strImportError, objFormApi[i].Name, objFormApi[i].FormId); strImportError = "";
                    }                    
                }
            }
            catch (Exception e)
            {
                // An exception stops the loop. Only its message is kept, and the pairs collected
                // up to that form are returned.
                strImportError = e.Message;                
                return lstIdPair;
            }
            return lstIdPair;
        }

        /// <summary>
        /// Replaces the field mapping rows of one template for one form type. When objTemplate.ID
        /// is zero or less, a new template row is created first and its identity value is written
        /// back into objTemplate.ID before the rows are stored. Returns false with the exception
        /// message on any error.
        /// </summary>
        public bool SaveAdvFormMapping(IList<AdvFormImport> advFieldList, IdNamePair objTemplate, int iCompanyId, ref string strErrorMessage)
        {
            DbCommand command = null;
            try
            {
                string strSql = "";
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                // With a positive ID, strSql stays empty and no template row is inserted. The
                // existing template is reused.
                if (objTemplate.ID <= 0)
                {
                    strSql = @"insert into mCore_AdvImportMapping (sMapTemplate) values(@sMapTemplate);
                                             select @@identity ";
                }
                if(strSql.Length>0){
                    command = m_db.GetSqlStringCommand(strSql);
                    m_db.AddInParameter(command, "@sMapTemplate", DbType.String, objTemplate.Name);
                    // @@identity returns the last identity value made in the session and is
                    // converted to the new template id.
                    objTemplate.ID =Convert.ToInt32(m_db.ExecuteScalar(command));
                }
                 // The mapping rows of this template for this form type are deleted before the
                 // new rows are written; other templates keep theirs. The form type comes from the
                 // first element, so an empty list throws and is reported as a failure.
                 strSql = string.Format(@"delete from mCore_AdvImportFormFieldsMapping  where iFormTypeId={0} and iMapId=@iMapId
		                                 ", advFieldList[0].FormTypeId);
                command = m_db.GetSqlStringCommand(strSql);
                m_db.AddInParameter(command, "@iMapId", DbType.Int32, objTemplate.ID);
                m_db.ExecuteNonQuery(command);
             
                // All inserts are sent as one batch command. Numeric values are formatted into the
                // SQL text, while each field name gets its own indexed parameter. For example, two
                // fields give @sMappingFieldName0 and @sMappingFieldName1.
                System.Text.StringBuilder sb= new System.Text.StringBuilder();
                for (int i = 0; i < advFieldList.Count; i++)
                {
                    sb.AppendFormat(@"
                      insert into mCore_AdvImportFormFieldsMapping (iFormTypeId,
		                                    iTabId,
		                                    iTableType,
                                            iFieldId,
                                            sMappingFieldName,iMapId)
		                                    values({0},{1},{2},{3},@sMappingFieldName{4},{5});      "  
                           , advFieldList[i].FormTypeId, advFieldList[i].TabId, advFieldList[i].TableType, advFieldList[i].FieldId, i,objTemplate.ID);
                }
                 command = m_db.GetSqlStringCommand(sb.ToString());
                // The parameters are added in the same index order that the batch text uses, so
                // parameter i holds advFieldList[i].FieldName.
                for (int i = 0; i < advFieldList.Count; i++)
                {
                    m_db.AddInParameter(command, "@sMappingFieldName" + i, DbType.String, advFieldList[i].FieldName);
                }
                m_db.ExecuteNonQuery(command);                

            }
            catch (Exception e)
            {
                strErrorMessage = e.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads the stored mapping rows for one form type and template id, read uncommitted. The
        /// reader is disposed by the using block. On error only the message is kept, and the rows
        /// read so far are returned.
        /// </summary>
        public List<AdvFormImport> GetAdvFormMapping(int iFormTypeId,int iTemplateId, int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbCommand command = null;
            List<AdvFormImport> advFormImportlist = new List<AdvFormImport>();          
            try
            {
                string strSql = string.Format(@"select iFormTypeId,
		        iTabId,
		        iTableType,
                iFieldId,
                sMappingFieldName from mCore_AdvImportFormFieldsMapping With (ReadUncommitted)  where iFormTypeId ={0} and iMapId={1}",iFormTypeId,iTemplateId);
                
                command = m_db.GetSqlStringCommand(strSql);
                using (IDataReader dReader = m_db.ExecuteReader(command))
                {
                while (dReader.Read())
                {
                    AdvFormImport advMaster1 = new AdvFormImport
                    {
                        FormTypeId = Convert.ToInt32(dReader["iFormTypeId"]),
                        TabId = Convert.ToInt32(dReader["iTabId"]),
                        TableType = (int)Convert.ToInt16(dReader["iTableType"]),
                        FieldId = Convert.ToInt32(dReader["iFieldId"]),
                        FieldName = dReader["sMappingFieldName"].ToString()
                    };
                    advFormImportlist.Add(advMaster1);
                }
            }
        }
            catch (Exception e)
            {
                strErrorMsg = e.Message;
            }
            return advFormImportlist;
        }
    }
}
