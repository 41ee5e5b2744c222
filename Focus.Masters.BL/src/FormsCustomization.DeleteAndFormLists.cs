/*
 * Deletes one customised form and everything linked to it in a single transaction, and reads form
 * lists, views, view user/role assignments and field links between forms for the customisation
 * screens. Most methods create the m_db database for the company only when it is still null.
 * GetFormsList and GetAllFormsList always replace it, and they also set m_iAtlLang, which
 * GetFormsViewList later reads as the alternate language. Listing runs AllFormsCustomization, then
 * GetFormsList, then, for each form row, GetFormsViewList (which calls GetUserOrRoleIds per view)
 * and GetShowDependenciesDtls. Errors are caught and copied into the ref string, and the method
 * returns a partial or empty result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.ServiceModel;
using System.Reflection;
using System.Linq;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Masters.DataStructs;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.DatabaseFactory;
using Focus.CoreTransaction.DataStructs;

namespace Focus.Masters.BL
{
    public partial class FormsCustomization
    {
        #region Delete Customised Form
        /// <summary>
        /// Returns 1 when the whole delete batch commits. Returns 0 when it reports no affected
        /// rows or throws; in both cases the transaction is rolled back and, on an exception, its
        /// message goes to strErrorMsg.
        /// </summary>
        public int DeleteForm(int iFormId, int iCompanyId, ref string strErrorMsg)
       {

            // An existing m_db is reused as it is, so iCompanyId only chooses the database when
            // none has been created yet.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
           
            int iAffectedRows = 0;
            DbCommand dbCmd = null;
                using (m_dbCon = m_db.CreateConnection())
                {
                    try
                    {
                        m_dbCon.Open();
                        // The SQL batch and the C# commit share this transaction, so any failure
                        // inside the script rolls back every delete made before it, including the
                        // dropped tables.
                        m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);

                        // The script keeps a strict order: unique constraints first, then each
                        // physical table with its field metadata, then authorisation, tabs, menu
                        // rows and their rights and logs, views, and finally the cCore_FormDef
                        // row. Child rows are removed before the rows they refer to.
                        string sSql = string.Format(@"declare @iFormTypeId int
							        Set @iFormTypeId={0}
                                    declare @sTableName  varchar(100)
									declare @iTableID  int
                                    declare @Query varchar(1000)

									declare @sFieldName  varchar(100)
									declare @iFieldId  int

                                    declare @Tables table(id int identity(1,1), iTableId int,sTableName	varchar(100) )
									declare @iTableCount int
									insert into @Tables (iTableId,sTableName )
									select cCore_FormTables.iTableId,sTableName from cCore_FormTables
									where cCore_FormTables.iTabId in( select iTabId from cCore_FormTabs where iFormId={0})
									order by bMainTable asc,iTableType desc
									set @iTableCount= @@Rowcount
                                    
                                    declare @iUCCount int
                                    declare @TablesUC table(id int identity(1,1), iUCId int,sUCName	varchar(100))

                                    insert into @TablesUC (iUCId,sUCName)
	                                    select cCore_FormUniqueConstraints.iConstraintId,cCore_FormUniqueConstraints.sConstraintName from cCore_FormUniqueConstraints
                                    where cCore_FormUniqueConstraints.iFormTypeId={0}
	                                    order by cCore_FormUniqueConstraints.iConstraintId asc
                                    set @iUCCount= @@Rowcount

                                    declare @iUCID  int

                                    while  @iUCCount>0
	                                    begin
	                                    Select @iUCID=iUCId from @TablesUC where id=@iUCCount
	                                    delete from cCore_FormConstraintsFields where iConstraintId=@iUCID
	                                    set @iUCCount=@iUCCount-1
	                                    end
                                    delete from cCore_FormUniqueConstraints where iFormTypeId={0}
                                    
                                    while  @iTableCount>0
									begin
                                        Select @sTableName=sTableName ,@iTableID=iTableId from @Tables where id=@iTableCount

                                        Set @Query = 'drop table ' + @sTableName + ''
                                        exec (@Query)

                                        declare @iFieldsCount int
                                        create table #Fields (id int identity(1,1), iFieldId int,sFieldName	varchar(100) )

									    insert into #Fields(iFieldId,sFieldName )
									    Select cCore_FormFields.iFieldId, cCore_FormFields.sFieldName from cCore_FormFields
									    where  iTableId=@iTableID
									    order by iFieldId desc
									    set @iFieldsCount=@@ROWCOUNT
                                    
                                        while @iFieldsCount>0
									    begin

										    Select @sFieldName=sFieldName ,@iFieldId=iFieldId  from #Fields where id=@iFieldsCount

                                            declare @Role table (iRoleId int )
							                insert into @Role
							                Select iRuleId from cCore_Rules With (ReadUnCommitted)
							                where iLinkType =8 and iLinkTypeId = @iFieldId 
                                    
                                            delete from cCore_ExternalModule where iLinkType = 8 and iLinkTypeId =@iFieldId
                                            delete from cCore_RuleAlert where cCore_RuleAlert.iRuleConditionId  in 
                                                ( Select cCore_RulesConditions.iRuleConditionId from cCore_RulesConditions With (ReadUnCommitted) where iRuleId in ( select iRoleId from @Role))
                                            delete from cCore_RuleConditionalFormating
						                        where cCore_RuleConditionalFormating.iRuleConditionId  in ( Select cCore_RulesConditions.iRuleConditionId from cCore_RulesConditions With (ReadUnCommitted) where iRuleId in ( select iRoleId from @Role))
                                            delete from cCore_RulesConditionsDetails
						                        where cCore_RulesConditionsDetails.iRuleConditionId  in ( Select cCore_RulesConditions.iRuleConditionId from cCore_RulesConditions With (ReadUnCommitted) where iRuleId in ( select iRoleId from @Role))
                                            delete from cCore_RulesConditions where iRuleId in ( select iRoleId from @Role)
                                            delete from cCore_Rules where iRuleId in ( select iRoleId from @Role)
                                            delete from  cCore_FormFieldsFilter where iFieldId=@iFieldId
                                            delete from  cCore_FormFieldsIncrement  where iFieldId=@iFieldId
                                            delete from cCore_FormLanguage where iLinkId=@iFieldId and iLinkTypeId=2
                                            delete from cCore_FormFields where iFieldId=@iFieldId
                                            delete from cCore_Fields where iFieldId=@iFieldId
                                            set @iFieldsCount=@iFieldsCount-1
                                        end
                                        set @iTableCount=@iTableCount-1
                                        drop table #Fields
                                    end

                                    delete from tCore_FormAuthUsers where iAuthId in (select iAuthId from tCore_FormAuth where iFormTypeId = {0})
                                    delete from tCore_FormAuth where iFormTypeId = {0}
                                    delete from cCore_FormTables where iTableId in ( select iTableId from @Tables)
                                    delete from cCore_FormLanguage where iLinkTypeId=4 and iLinkId in (select iTabId from cCore_FormTabs where iFormId = {0})
                                    delete from cCore_FormTabs where iFormId = {0}

                                    delete from tSec_UserLogDetails where iMenuId in (Select iMenuId from mCore_Menu where iTypeId ={0} and iType=30)
                                    delete from tCore_UsageLog where iMenuId in (Select iMenuId from mCore_Menu where iTypeId ={0} and iType=30)
                                  --  delete from tCore_FormAuditLog where iFormTypeId={0}

                                    declare @iMenuID int
							        select @iMenuID=iMenuId from mCore_Menu where iTypeId ={0} and iType=30
		                            delete from cCore_MenuLanguages where iMenuId=@iMenuID
									delete from mSec_MenuSpecificRights where iMenuId=@iMenuID
									delete from mSec_ProfileDetails where iMenuId=@iMenuID	
                                    delete from tSec_ProfileLogDetails where iMenuId=@iMenuID
                                    delete from mSec_RolesExtraRights where iMenuId =@iMenuID		
									delete from mCore_Menu where iMenuId =@iMenuID and iTypeId ={0} and iType=30

                                    delete from cCore_FormLanguage where iLinkId={0} and iLinkTypeId=0
                                    delete from cCore_FormViewUserRoleWise where iViewId in (Select iViewId from cCore_FormView where iFormId={0})
									delete from cCore_FormView where iFormId= {0}
                                    delete from cCore_TreeCustomization where iMasterTypeId = @iFormTypeId and bType = 2 
                                    delete from cCore_FormDef where iFormTypeId={0}", iFormId);

                        // When bWriteLog is set, the full script text is written to DeleteForm.txt
                        // before it runs.
                        if (bWriteLog)
                            FConvert.LogFile("DeleteForm.txt", "Query : " + sSql);

                        dbCmd = m_db.GetSqlStringCommand(sSql);
                        // With SqlClient, the value returned for a multi-statement batch is the
                        // sum of rows reported by its statements. A form with nothing to delete
                        // therefore gives 0.
                        iAffectedRows = m_db.ExecuteNonQuery(dbCmd, m_Trans);

                        // No affected rows is treated as failure: the transaction is undone and 0
                        // is returned without setting strErrorMsg.
                        if (iAffectedRows <= 0)
                        {
                            m_Trans.Rollback();
                            return 0;
                        }

                        m_Trans.Commit();
                    }
                    catch (Exception exc)
                    {
                        strErrorMsg = exc.Message;
                        // m_Trans may still be null if Open or BeginTransaction threw, so the
                        // rollback is guarded.
                        if (m_Trans != null)
                            m_Trans.Rollback();
                        return 0;
                    }
                    finally
                    {
                        // Closes any connection the command holds, then the method's own
                        // connection. The using block disposes m_dbCon afterwards, but the m_dbCon
                        // and m_Trans fields keep referring to these objects.
                        if (dbCmd != null && dbCmd.Connection != null && dbCmd.Connection.State == ConnectionState.Open)
                            dbCmd.Connection.Close();

                        if (m_dbCon.State != ConnectionState.Closed)
                            m_dbCon.Close();
                    }
                }
                return 1;
        }
        #endregion

        #region GetFormLists
        /// <summary>
        /// Returns form type ids with their caption in iLanguageId. When a form has active
        /// authorisation rows of type 6, their count is appended, so a form captioned Orders with 3
        /// such rows comes back as "Orders (3)".
        /// </summary>
        public IdNamePair[] GetFormNameAndFields(int iCompanyId, int iLanguageId,ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }

            DbCommand dbCmd = null;

            List<IdNamePair> lstForm = new List<IdNamePair>();
            try
            {
                // The authorisation table name ends with the year id from FConvert.GetYearId. The
                // left join keeps forms that have no authorisations, and isnull turns their
                // missing count into 0, which adds no suffix. The inner join on cCore_FormLanguage
                // drops any form that has no caption in the requested language.
                string strQuery = string.Format(@"select iFormTypeId,LG.sCaption +case isnull(Auths,0) when 0 then '' else +' ('+cast(Auths as varchar(5))+')' end Alias from cCore_FormDef
												left join (SELECT iDocumentId,count(*) Auths
                                                FROM [dbo].[mCore_Authorization_{1}]   WITH (READUNCOMMITTED) 
                                                WHERE isnull(bMarkDeleted,0)=0 and [iAuthorizationType] = 6
							                    group by iDocumentId) Auths on Auths.iDocumentId =cCore_FormDef.iFormTypeId
												join cCore_FormLanguage LG on LG.iLinkTypeId =0 and LG.iLinkId =cCore_FormDef.iFormTypeId and LG.iLanguageId ={0}", iLanguageId, FConvert.GetYearId(iCompanyId));

                dbCmd = m_db.GetSqlStringCommand(strQuery);

                using (IDataReader dbReader = m_db.ExecuteReader(dbCmd))
                {
                    while (dbReader.Read())
                    {
                        IdNamePair objIdNamePair = new IdNamePair()
                        {
                            ID = Convert.ToInt32(dbReader["iFormTypeId"]),
                            Name = dbReader["Alias"].ToString()
                        };

                        lstForm.Add(objIdNamePair);
                    }
                }
                // On an exception, the rows read so far are still returned and strErrorMsg holds
                // the message.
                return lstForm.ToArray();
            }
            catch (Exception exc)
            {
                strErrorMsg = exc.Message;
                return lstForm.ToArray();
            }
            finally
            {
                if (dbCmd != null && dbCmd.Connection != null && dbCmd.Connection.State == ConnectionState.Open)
                    dbCmd.Connection.Close();
            }
        }

        /// <summary>
        /// Runs pCore_CreateFormDefaultView for one form type inside m_Trans, the class's current
        /// transaction, so it takes part in whatever transaction the caller has open on m_db.
        /// </summary>
        private bool ExecutingCreateInternalViews(int iFormTypeId, int iCompanyId, ref string strErrorMsg)
        {
            DbCommand dbCmd = null;
            try
            {
                dbCmd = m_db.GetStoredProcCommand("pCore_CreateFormDefaultView");
                m_db.AddInParameter(dbCmd, "@iFormTypeId", DbType.Int32, iFormTypeId);

                // Both output parameters are InputOutput and start at 0 and an empty string, so a
                // procedure that sets neither leaves iErrorNo at 0 and counts as success.
                dbCmd.Parameters.Add(AddOutParameter("@iErrorNo", DbType.Int32, 0, ParameterDirection.InputOutput));
                dbCmd.Parameters.Add(AddOutParameter("@sErrorMsg", DbType.String, "", ParameterDirection.InputOutput));
                m_db.ExecuteNonQuery(dbCmd, m_Trans);

                int iErrorNo = Convert.ToInt32(m_db.GetParameterValue(dbCmd, "@iErrorNo"));
                // Only a positive error number means failure, and the procedure's own message is
                // then passed back. Zero or negative values return true.
                if (iErrorNo > 0)
                {
                    strErrorMsg = m_db.GetParameterValue(dbCmd, "@sErrorMsg").ToString();
                    return false;
                }
            }
            catch (Exception exc)
            {
                strErrorMsg = exc.Message;
                return false;
            }
            return true;
        }
        #endregion GetFormLists

        #region All Forms Customization
        /// <summary>
        /// Packs the form list and the views into one ImportExportForm. If either step throws, the
        /// object comes back with whatever was already filled.
        /// </summary>
        public ImportExportForm AllFormsCustomization(ref string strErrorMsg, int iLanguageId, int iCompanyId)
        {
            ImportExportForm formSetup = new ImportExportForm();
            try
            {
                // m_iAtlLang is passed as the alternate language, and GetFormsList stores its
                // argument back into m_iAtlLang, so the current alternate language stays
                // unchanged.
                formSetup.Forms = GetFormsList(ref strErrorMsg,iLanguageId,m_iAtlLang, iCompanyId);
                formSetup.Views = GetFormsAllView(iLanguageId,iCompanyId, ref strErrorMsg);
                return formSetup;
            }
            catch (Exception exc)
            {
                strErrorMsg = exc.Message;
                return formSetup;
            }
        }

        #region GetFormsList
        /// <summary>
        /// Lists forms paired with their default view (cCore_FormView.bDefault = 1), in form type
        /// order. Each row gets its full view list and its field links from nested calls.
        /// </summary>
        public FormDetail[] GetFormsList(ref string strErrorMsg, int iLanguageId,int iAtlLang,int iCompanyId)
        {
            // m_db is always replaced here, so the following calls in this listing use this
            // company's database.
            m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbCommand dbCmd = null;

            List<FormDetail> lstForms = new List<FormDetail>();
            // Stored before querying because GetFormsViewList, called for each row below, reads
            // m_iAtlLang for its alternate-language join.
            m_iAtlLang = iAtlLang;
            try
            {
                // A form appears only if it has captions in both the main and the alternate
                // language, because both language joins are inner. The menu join is a left join,
                // so a form with no iType 30 menu gets 0 for iMenuId and iMenuGroupId.
                string strQuery = string.Format(@"declare @iMainLanguage int
                set @iMainLanguage={0}
                declare @iAltLanguage int
                set @iAltLanguage={1}
                select  iFormTypeId,Main.sCaption,sFormName,cCore_FormView.iViewId,cCore_FormDef.sModule,cCore_FormDef.bDefault,cCore_FormDef.bAllowRevision,isnull(M.iMenuId,0)iMenuId,isnull(M.iMenuGroupId,0)iMenuGroupId
                        from cCore_FormDef With (ReadUncommitted) 
                        inner join cCore_FormView  With (ReadUncommitted) on cCore_FormDef.iFormTypeId= cCore_FormView.iFormId
                        left join mCore_Menu M on M.iTypeId=cCore_FormDef.iFormTypeId and M.iType=30
                        inner join cCore_FormLanguage Main With (ReadUncommitted) on Main.iLinkId =cCore_FormDef.iFormTypeId and Main.iLinkTypeId=0 and Main.iLanguageId=@iMainLanguage
                        inner join cCore_FormLanguage Alt With (ReadUncommitted) on Alt.iLinkId =cCore_FormDef.iFormTypeId and Alt.iLinkTypeId=0 and Alt.iLanguageId=@iAltLanguage
                        where cCore_FormView.bDefault=1 order By iFormTypeId", iLanguageId, m_iAtlLang);
                dbCmd = m_db.GetSqlStringCommand(strQuery);
                using (IDataReader dbReader = m_db.ExecuteReader(dbCmd))
                {
                    while (dbReader.Read())
                    {
                        FormDetail formdetail = new FormDetail();

                        formdetail.FormTypeId = Convert.ToInt32(dbReader["iFormTypeId"]);
                        formdetail.ViewId = Convert.ToInt32(dbReader["iViewId"]);
                        formdetail.Caption = dbReader["sCaption"].ToString();
                        formdetail.FormName = dbReader["sFormName"].ToString();
                        formdetail.Module = dbReader["sModule"].ToString();
                        formdetail.IsDefault = Convert.ToBoolean(dbReader["bDefault"]);
                        formdetail.AllowRevision = Convert.ToBoolean(dbReader["bAllowRevision"]);
                        // The nested calls assign strErrorMsg when they fail, so an earlier
                        // message can be replaced. A failing view lookup leaves FormViews null.
                        formdetail.FormViews = GetFormsViewList(Convert.ToInt32(dbReader["iFormTypeId"]),iCompanyId,iLanguageId, ref strErrorMsg);
                        formdetail.Dependencies = GetShowDependenciesDtls(Convert.ToInt32(dbReader["iFormTypeId"]),iCompanyId, ref strErrorMsg);
                        formdetail.FormMenuId = Convert.ToInt32(dbReader["iMenuId"]);
                        formdetail.MenuUnder = Convert.ToInt32(dbReader["iMenuGroupId"]);
                        lstForms.Add(formdetail);
                    }
                }
                return lstForms.ToArray();
            }
            catch (Exception exc)
            {
                // Appends to any message the nested calls already set, instead of replacing it.
                strErrorMsg = strErrorMsg + Environment.NewLine + exc.Message;
                return lstForms.ToArray();
            }
            finally
            {
                if (dbCmd != null && dbCmd.Connection != null && dbCmd.Connection.State == ConnectionState.Open)
                    dbCmd.Connection.Close();
            }
        }

        /// <summary>
        /// Same query and mapping as GetFormsList, except the filter is cCore_FormDef.bDefault = 1
        /// and not the view's default flag. This yields one FormDetail per view of each such form:
        /// a form with 3 views gives 3 entries that differ in ViewId but carry the same FormViews
        /// and Dependencies.
        /// </summary>
        public FormDetail[] GetAllFormsList(ref string strErrorMsg, int iLanguageId, int iAtlLang, int iCompanyId)
        {
            m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbCommand dbCmd = null;

            List<FormDetail> lstForms = new List<FormDetail>();
            m_iAtlLang = iAtlLang;
            try
            {
                string strQuery = string.Format(@"declare @iMainLanguage int
                set @iMainLanguage={0}
                declare @iAltLanguage int
                set @iAltLanguage={1}
                select  iFormTypeId,Main.sCaption,sFormName,cCore_FormView.iViewId,cCore_FormDef.sModule,cCore_FormDef.bDefault,cCore_FormDef.bAllowRevision,isnull(M.iMenuId,0)iMenuId,isnull(M.iMenuGroupId,0)iMenuGroupId
                        from cCore_FormDef With (ReadUncommitted) 
                        inner join cCore_FormView  With (ReadUncommitted) on cCore_FormDef.iFormTypeId= cCore_FormView.iFormId
                        left join mCore_Menu M on M.iTypeId=cCore_FormDef.iFormTypeId and M.iType=30
                        inner join cCore_FormLanguage Main With (ReadUncommitted) on Main.iLinkId =cCore_FormDef.iFormTypeId and Main.iLinkTypeId=0 and Main.iLanguageId=@iMainLanguage
                        inner join cCore_FormLanguage Alt With (ReadUncommitted) on Alt.iLinkId =cCore_FormDef.iFormTypeId and Alt.iLinkTypeId=0 and Alt.iLanguageId=@iAltLanguage
                        where cCore_formDef.bDefault=1 order By iFormTypeId", iLanguageId, m_iAtlLang);
                dbCmd = m_db.GetSqlStringCommand(strQuery);
                using (IDataReader dbReader = m_db.ExecuteReader(dbCmd))
                {
                    while (dbReader.Read())
                    {
                        FormDetail formdetail = new FormDetail();

                        formdetail.FormTypeId = Convert.ToInt32(dbReader["iFormTypeId"]);
                        formdetail.ViewId = Convert.ToInt32(dbReader["iViewId"]);
                        formdetail.Caption = dbReader["sCaption"].ToString();
                        formdetail.FormName = dbReader["sFormName"].ToString();
                        formdetail.Module = dbReader["sModule"].ToString();
                        formdetail.IsDefault = Convert.ToBoolean(dbReader["bDefault"]);
                        formdetail.AllowRevision = Convert.ToBoolean(dbReader["bAllowRevision"]);
                        formdetail.FormViews = GetFormsViewList(Convert.ToInt32(dbReader["iFormTypeId"]), iCompanyId, iLanguageId, ref strErrorMsg);
                        formdetail.Dependencies = GetShowDependenciesDtls(Convert.ToInt32(dbReader["iFormTypeId"]), iCompanyId, ref strErrorMsg);
                        formdetail.FormMenuId = Convert.ToInt32(dbReader["iMenuId"]);
                        formdetail.MenuUnder = Convert.ToInt32(dbReader["iMenuGroupId"]);
                        lstForms.Add(formdetail);
                    }
                }
                return lstForms.ToArray();
            }
            catch (Exception exc)
            {
                strErrorMsg = strErrorMsg + Environment.NewLine + exc.Message;
                return lstForms.ToArray();
            }
            finally
            {
                if (dbCmd != null && dbCmd.Connection != null && dbCmd.Connection.State == ConnectionState.Open)
                    dbCmd.Connection.Close();
            }
        }
        #endregion GetFormsList

        #region GetFormsViewList
        /// <summary>
        /// Reads every view of one form with its main-language caption and flags. The
        /// alternate-language join uses m_iAtlLang, so a view without a caption in both languages
        /// is left out.
        /// </summary>
        public FormViewDetails[] GetFormsViewList(int iFormID, int iCompanyId,int iLanguageId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }

            DbCommand dbCmd = null;

            List<FormViewDetails> lstFormView = new List<FormViewDetails>();
            try
            {
                // isnull maps missing bAvailInMobileApp and bIsUserOrRole values to 0, so the
                // reads below never meet DBNull.
                string strQry = string.Format(string.Format(@"SELECT iViewId,AL.sCaption Alias,ML.sCaption,bVisible,bDefault,isnull(bAvailInMobileApp,0) as bAvailInMobileApp ,isnull(bIsUserOrRole,0) bIsUserOrRole FROM cCore_FormView MV With (ReadUncommitted) 
                                                join cCore_FormLanguage ML  With (ReadUncommitted) on ML.iLinkId=MV.iViewId and ML.iLinkTypeId=0 and ML.iLanguageId ={0}
                                                join cCore_FormLanguage AL  With (ReadUncommitted) on AL.iLinkId=MV.iViewId and AL.iLinkTypeId=0 and AL.iLanguageId ={1}
                                                where iFormId={2}",iLanguageId, m_iAtlLang, iFormID));
                dbCmd = m_db.GetSqlStringCommand(strQry);

                using (IDataReader drRow = m_db.ExecuteReader(dbCmd))
                {
                while (drRow.Read())
                {
                        FormViewDetails viewdetail = new FormViewDetails();
                            viewdetail.ViewId = Convert.ToInt32(drRow["iViewId"]);
                            viewdetail.Caption = drRow["sCaption"].ToString();
                            viewdetail.IsVisible = Convert.ToBoolean(drRow["bVisible"]);
                            viewdetail.Default = Convert.ToBoolean(drRow["bDefault"]);
                            // A direct cast, not Convert.ToBoolean, so this read needs the column
                            // to come back as a bit value.
                            viewdetail.IsAvlblOnMobile = (bool)drRow["bAvailInMobileApp"];
                            viewdetail.IsUserOrRole = Convert.ToBoolean(drRow["bIsUserOrRole"]);
                            // One extra query per view to fill its user/role id list.
                            viewdetail.UserOrRoleIds = GetUserOrRoleIds(viewdetail.ViewId);
                        lstFormView.Add(viewdetail);
                    }
                }
            }
            catch (Exception exc)
            {
                strErrorMsg = exc.Message;
                // Unlike the other readers here, a failure returns null and not the views read so
                // far.
                return null;
            }
            finally
            {
                if (dbCmd != null && dbCmd.Connection != null && dbCmd.Connection.State == ConnectionState.Open)
                    dbCmd.Connection.Close();
            }
            return lstFormView.ToArray();
        }

        /// <summary>
        /// Returns the user or role ids attached to one view. It uses m_db without a null check, so
        /// an earlier call must have created it.
        /// </summary>
        public int[] GetUserOrRoleIds(int viewId)
        {
            List<int> userOrRolIds = new List<int>();
            try
            {
                string strQry = string.Format("select iUserOrRoleId from cCore_FormViewUserRoleWise where iViewId={0}", viewId);

                using (IDataReader drRow = m_db.ExecuteReader(System.Data.CommandType.Text, strQry))
                {
                    while (drRow.Read())
                    {
                        userOrRolIds.Add(Convert.ToInt32(drRow["iUserOrRoleId"]));
                    }
                }
            }
            catch (Exception)
            {
                return userOrRolIds.ToArray();
            }
            return userOrRolIds.ToArray();
        }
        #endregion GetFormsViewList

        #region GetShowDependencies
        /// <summary>
        /// Fills two lists of field links with iLinkType 1, leaving out the iRowIndex and iHeaderId
        /// fields. arrDependencies holds fields in any form that point at iFormID. Used holds
        /// fields on iFormID's own tabs together with the form each one points at.
        /// </summary>
        public FormDependencies GetShowDependenciesDtls(int iFormID,int iCompanyId, ref string strErrorMsg)
        {
            DbCommand dbCmd = null;
            FormDependencies formDependencies = new FormDependencies();
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }

            try
            {
                {
                    // Here MasterId and LinkMasterName come from the form that contains the field,
                    // because cCore_FormDef is joined through the tab's iFormId. iTableType 0 maps
                    // to Header, 1 to Body and anything else to Footer.
                    string strQry = string.Format(@"SELECT     dbo.cCore_Fields.iFieldId,dbo.cCore_Fields.sCaption AS FieldCaption,dbo.cCore_FormTabs.sCaption AS TabCaption, CASE dbo.cCore_FormTables.iTableType WHEN 0 THEN 'Header' WHEN 1 THEN 'Body' ELSE 'Footer' END AS FieldType, 
                                                    dbo.cCore_FormDef.sFormName LinkFormName,dbo.cCore_FormDef.iFormTypeId
                                                    FROM         dbo.cCore_Fields  With (ReadUncommitted) INNER JOIN
                                                    dbo.cCore_FormFields  With (ReadUncommitted) ON dbo.cCore_Fields.iFieldId = dbo.cCore_FormFields.iFieldId INNER JOIN
                                                    dbo.cCore_FormTables  With (ReadUncommitted) ON dbo.cCore_FormFields.iTableId = dbo.cCore_FormTables.iTableId INNER JOIN
                                                    dbo.cCore_FormTabs  With (ReadUncommitted) ON dbo.cCore_FormTables.iTabId = dbo.cCore_FormTabs.iTabId INNER JOIN
                                                    dbo.cCore_FormDef  With (ReadUncommitted) ON dbo.cCore_FormTabs.iFormId = dbo.cCore_FormDef.iFormTypeId
                                                    WHERE     (dbo.cCore_FormFields.iLinkTypeId = {0} and cCore_FormFields.iLinkType = 1) AND (dbo.cCore_FormFields.sFieldName NOT IN ('iRowIndex', 'iHeaderId'))", iFormID);
                    List<Dependencies> lstDependencies = new List<Dependencies>();
                    dbCmd = m_db.GetSqlStringCommand(strQry);
                    using (IDataReader drRow = m_db.ExecuteReader(dbCmd))
                    {
                        while (drRow.Read())
                        {
                            Dependencies Dependence = new Dependencies()
                            {
                                FieldCaption = drRow["FieldCaption"].ToString(),
                                FieldType = drRow["FieldType"].ToString(),
                                TabName = drRow["TabCaption"].ToString(),
                                MasterId = Convert.ToInt32(drRow["iFormTypeId"]),
                                LinkMasterName = drRow["LinkFormName"].ToString(),
                            };
                            lstDependencies.Add(Dependence);
                        }
                    }
                    formDependencies.arrDependencies = lstDependencies.ToArray();

                    // Here cCore_FormDef is joined on the field's iLinkTypeId, so MasterId and
                    // LinkMasterName name the form being pointed at, while the tab filter keeps
                    // only fields of iFormID.
                    strQry = string.Format(@"SELECT dbo.cCore_Fields.iFieldId,dbo.cCore_Fields.sCaption AS FieldCaption, dbo.cCore_FormTabs.sCaption AS TabCaption, 
                                                        CASE dbo.cCore_FormTables.iTableType WHEN 0 THEN 'Header' WHEN 1 THEN 'Body' ELSE 'Footer' END AS FieldType, dbo.cCore_FormDef.sFormName AS LinkFormName,dbo.cCore_FormDef.iFormTypeId
                                                        FROM dbo.cCore_FormFields  With (ReadUncommitted) INNER JOIN
                                                        dbo.cCore_FormDef  With (ReadUncommitted) ON dbo.cCore_FormFields.iLinkTypeId = dbo.cCore_FormDef.iFormTypeId and cCore_FormFields.iLinkType = 1 INNER JOIN
                                                        dbo.cCore_FormTables  With (ReadUncommitted) ON dbo.cCore_FormFields.iTableId = dbo.cCore_FormTables.iTableId INNER JOIN
                                                        dbo.cCore_FormTabs  With (ReadUncommitted) ON dbo.cCore_FormTables.iTabId = dbo.cCore_FormTabs.iTabId INNER JOIN
                                                        dbo.cCore_Fields  With (ReadUncommitted) ON dbo.cCore_FormFields.iFieldId = dbo.cCore_Fields.iFieldId
                                                        WHERE (dbo.cCore_FormTabs.iFormId = {0}) and dbo.cCore_FormFields.sFieldName not in ('iRowIndex', 'iHeaderId')", iFormID);
                    lstDependencies = new List<Dependencies>();
                    // The second command replaces dbCmd, so the finally block only checks this
                    // second command's connection.
                    dbCmd = m_db.GetSqlStringCommand(strQry);
                    using (IDataReader drRow = m_db.ExecuteReader(dbCmd))
                    {
                        while (drRow.Read())
                        {
                            Dependencies Dependence = new Dependencies()
                            {
                                FieldCaption = drRow["FieldCaption"].ToString(),
                                FieldType = drRow["FieldType"].ToString(),
                                TabName = drRow["TabCaption"].ToString(),
                                MasterId = Convert.ToInt32(drRow["iFormTypeId"]),
                                LinkMasterName = drRow["LinkFormName"].ToString(),
                            };
                            lstDependencies.Add(Dependence);
                        }
                    }
                    formDependencies.Used = lstDependencies.ToArray();
                }
            }
            catch (Exception exc)
            {
                strErrorMsg = exc.Message;
                // If the first query fails, both lists stay unset. If only the second query fails,
                // arrDependencies is already filled and is returned with the error.
                return formDependencies;
            }
            finally
            {
                if (dbCmd != null && dbCmd.Connection != null && dbCmd.Connection.State == ConnectionState.Open)
                    dbCmd.Connection.Close();
            }

            return formDependencies;
        }
        #endregion GetShowDependencies
        #endregion All Forms Customization

    }
}
