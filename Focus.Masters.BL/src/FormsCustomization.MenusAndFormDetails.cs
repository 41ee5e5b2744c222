/*
 * Maintains menu entries for customized forms and reads a form's full definition back from the
 * database. The menu methods build T-SQL batches that take new ids from the highest existing menu
 * id in a range, then insert rows into the menu table, its per-language captions and, for groups,
 * menu rights; DeleteGroupMenu removes those three kinds of rows for one id. GetFormDetails loads
 * the form header, then walks down through GetTabs, GetTables and field retrieval to build a
 * nested tree, attaching rules and external modules when asked. All methods share the lazily
 * created m_db, and GetTabs reads the alternate language that GetFormDetails stores in m_iAtlLang,
 * so that value must be set first. Caught exceptions are not rethrown, and most methods copy their
 * message into the ref error string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
namespace Focus.Masters.BL
{
    /// <summary>
    /// To save, delete and retrieve form customization details and their menu entries
    /// </summary>
    public partial class FormsCustomization
    {
        private bool SaveFormMenuItem(string strCaption, string strName, int iMenuUnder,string sMenuUnderName,string sMenuUserCaption,int iTypeId,int iCompanyId, ref string strErrorMsg, ref DbTransaction ObjTran, int iLang = 0, int iAltLang = 0, string sAlias="")
        {
            DbCommand ObjCmd = null;
            try
            {
                string strSql = "";
                // m_db is created on first use for the given company and then kept on the
                // instance, so later calls reuse it whatever iCompanyId they pass.
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                // The first half of the batch resolves the parent. With a non-empty
                // @pMenuUnderName, the parent caption is @pMenuUserCaption, or the name minus
                // 'mnu' when that is empty ('mnuReports' gives 'Reports'). If no menu has that
                // name, a group row is inserted at one above the highest id below 500, with index
                // 20 under group 1000, and its caption is copied for every row of
                // cCore_LanguageSupported. With an empty name, the name is looked up from the menu
                // whose id is iMenuUnder.
                strSql = string.Format(@"  Declare @sMenuUnderName varchar(60), @iMenuGroupId int, @sMenuUnderCaption varchar(60), @iMenuIndex int
                                                    Set @sMenuUnderName = @pMenuUnderName
                                                    Set @sMenuUnderCaption = @pMenuUserCaption
                                                    if @sMenuUnderName<>''
                                                    begin
	                                                    declare @MenuUnderCaption varchar(50)
	                                                    if @sMenuUnderCaption=''
		                                                    set @MenuUnderCaption=REPLACE(@sMenuUnderName,'mnu','')
	                                                    else
		                                                    set @MenuUnderCaption=@sMenuUnderCaption
	                                                    if not exists (select * from mCore_Menu where sMenuName =@sMenuUnderName)
	                                                    begin
	                                                        declare @iMenuId1 nVarchar(30)
	                                                        Select @iMenuId1=max(iMenuId)+1 from mCore_Menu With (ReadUncommitted) where iMenuId < 500
						                                                        insert into mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup)
							                                                        values (@iMenuId1,@sMenuUnderName,@MenuUnderCaption,20,1000,30,0,1)
						                                                    insert into  cCore_MenuLanguages
						                                                    SELECT @iMenuId1,iLanguageId,@MenuUnderCaption FROM cCore_LanguageSupported 
	                                                    end
                                                    end
                                                    else
                                                    begin
	                                                    select @sMenuUnderName=sMenuName from mCore_Menu where iMenuId={2} 
                                                    end

                                                    if @sMenuUnderName is not null
						                                                    select @iMenuGroupId=iMenuId  from mCore_Menu where sMenuName=@sMenuUnderName
                                                    declare @iMenuId int
						                        declare @RowCount int

						                        set @iMenuId=0
		         						                        Select @iMenuId= isnull(MAX(iMenuId),1000)+1 from mCore_Menu where iMenuId>1000 and iMenuId<2000
						                        if @iMenuId is null
						                        begin
						                        set @iMenuId =1
						                        end
						                        if {2} =0
						                        begin
						                            set @iMenuGroupId =null
						                        end
                                                    else
                                                    begin
                                                        set @iMenuGroupId = {2}
                                                    end
						                        if @iMenuGroupId<>null
						                        begin
								                        declare @countMenu int
								                        select @countMenu=count(*) from mCore_Menu where iMenuId={2}
								                        if @countMenu=0
										                        set @iMenuGroupId=1000
						                        end
						                        if not exists(Select * from mCore_Menu where iType = 30 and iTypeId={6})
						                        begin
								                        select @iMenuIndex=isnull(Max(iMenuIndex),0)+1 from  mCore_Menu where iMenuGroupId=@iMenuGroupId
								                        insert into mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup)
								                        values (@iMenuId,'mnu'+@pName,@pCaption,@iMenuIndex,@iMenuGroupId,30,{6},0)
						                        end
						                        insert into cCore_MenuLanguages (iMenuId,iLanguageId,sCaption) values(@iMenuId,{3},@pCaption)
                                                    if {3}<>{4}
                                                    begin								
                                                    insert into cCore_MenuLanguages (iMenuId,iLanguageId,sCaption) values(@iMenuId,{4},@pCaption)
                                                    end
						                        set @RowCount=@@rowcount
						                        update mCore_Menu set iMenuIndex=iMenuIndex+1 where iMenuIndex >= @iMenuIndex+1 and iMenuId <> @iMenuId and iMenuGroupId=@iMenuGroupId
						                        update cCore_MenuLanguages set sCaption=@pCaption where iMenuId=cast(@iMenuId as nVarchar(10)) and iLanguageId=0
						                        Select @iMenuId",
                                                   strCaption, strName, iMenuUnder, iLang, iAltLang, sMenuUnderName,iTypeId, sMenuUserCaption);
                // In the second half, the new id is one above the highest id strictly between 1000
                // and 2000, so 1007 gives 1008 and no such row gives 1001. The group id found by
                // name is then replaced by iMenuUnder, or by null when iMenuUnder is 0. The form's
                // row, named 'mnu' plus the name, is inserted only if no row has iType 30 with
                // this iTypeId. It goes one past the group's highest index, so items at 1 to 4
                // give 5. A null group matches no row, which gives index 1.
                ObjCmd = m_db.GetSqlStringCommand(strSql);
                // Caption, name, parent name and parent caption are bound to the @p names in the
                // batch. iMenuUnder, both language ids and iTypeId are formatted into the text as
                // {2}, {3}, {4} and {6}. Null strings are sent as empty strings, so a missing user
                // caption still falls back to the caption derived from the parent name.
                m_db.AddInParameter(ObjCmd, "@pCaption", DbType.String, strCaption ?? "");
                m_db.AddInParameter(ObjCmd, "@pName", DbType.String, strName ?? "");
                m_db.AddInParameter(ObjCmd, "@pMenuUnderName", DbType.String, sMenuUnderName ?? "");
                m_db.AddInParameter(ObjCmd, "@pMenuUserCaption", DbType.String, sMenuUserCaption ?? "");

                // Captions are inserted for iLang, and for iAltLang as well when the two differ;
                // then the language 0 caption for the new id is updated to the caption. The shift
                // update moves later items in the same group up by one. When the form row already
                // existed, @iMenuIndex was never set, so that update matches nothing.
                // ExecuteScalar runs the batch with m_Trans and returns the selected id; 0 or less
                // gives false.
                int iCount = Convert.ToInt32(m_db.ExecuteScalar(ObjCmd, m_Trans));
                if (iCount <= 0)
                    return false;
            }
            catch (Exception ex)
            {
                // Any failure, including an error raised inside the batch, becomes false with the
                // exception text in strErrorMsg.
                strErrorMsg = ex.Message;
                return false;
            }
            return true;
        }
        #region Miscellaneous functions

        /// <summary>
        /// Saves a specified Menu Item
        /// </summary>
        /// <param name="strCaption">Input of the menu item to be saved</param>
        /// <param name="iMenuIndex">Input of the menu index of the menu items highest level group. Will be 0 if the menu to be saved is a group</param>
        /// <param name="iMenuUnder">Input of the menu index of the menu items highest level group</param>
        /// <param name="iLanguageId">Input of the menu item's Language</param>
        /// <param name="iCompanyId">Input Company ID</param>
        /// <param name="strErrorMsg">Input and output of the error message. If this function fails, this will be the reason for the error</param>
        /// <returns>Returns integer value, i.e. 1 if this function has executed successfully</returns>
        public int SaveGroupMenuItem(string strCaption, int iMenuIndex, int iMenuUnder, int iLanguageId, int iCompanyId, ref string strErrorMsg)
        {
            DbCommand ObjCmd = null;
            try 
	        {
                string strSql = "";
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                // A caption already used in the requested language blocks the save. The check
                // counts rows in cCore_MenuLanguages with that exact caption and iLanguageId, with
                // the caption bound as a parameter.
                strSql = string.Format("select count(*) from cCore_MenuLanguages where sCaption=@sCaption and iLanguageId ={1}", strCaption,iLanguageId);
                ObjCmd= m_db.GetSqlStringCommand(strSql);
                m_db.AddInParameter(ObjCmd, "@sCaption", DbType.String, strCaption ?? "");
                object Retvalue = m_db.ExecuteScalar(ObjCmd);
                // count(*) comes back as a boxed int, so the direct cast holds. Any match returns
                // 0 with the message key msgMenuAlreadyExist in strErrorMsg rather than readable
                // text.
                if (  (int)Retvalue > 0)
                {
                    strErrorMsg = "msgMenuAlreadyExist";
                    return 0;
                }
                // The menu name is the result of FConvert.GetValidName with underscores stripped.
                // If it yields 'Sales_Reports', the stored name becomes 'mnuSalesReports'.
                string sMenuName = FConvert.GetValidName(strCaption).Replace("_", "").ToString();
                // When nothing is left, the next id below 500 is used as the name text, so with
                // 212 as the highest such id the name becomes 'mnu213'.
                if (sMenuName.Length == 0)
                {
                    strSql = string.Format(@"Select max(iMenuId)+1 from mCore_Menu With (ReadUncommitted) where iMenuId < 500");
                    ObjCmd = m_db.GetSqlStringCommand(strSql);
                    object Value = m_db.ExecuteScalar(ObjCmd);
                    sMenuName = Value.ToString();
                }
                // The batch inserts only when no menu has this name. The group row takes the next
                // id below 500, the given index and parent, iType 30 and bGroup 1. It is followed
                // by a caption row for every supported language and a rights row with action 1,
                // and the batch selects 1. An existing name selects 0 and writes nothing. Of the
                // format arguments, only {2} and {3} (iMenuIndex and iMenuUnder) appear in the
                // text.
                strSql = string.Format(@"
                declare @iMenuId int

                set @iMenuId=0
                if not exists (select * from mCore_Menu With (ReadUncommitted)  where sMenuName =@sMenuName)
                begin
                Select @iMenuId=max(iMenuId)+1 from mCore_Menu With (ReadUncommitted) where iMenuId < 500
                                insert into mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup)
		                                values (@iMenuId,@sMenuName,@sCaption,{2},{3},30,0,1)
                                    insert into  cCore_MenuLanguages
                                    SELECT @iMenuId,iLanguageId,@sCaption FROM cCore_LanguageSupported 
                          insert into  mSec_MenuSpecificRights (iMenuId, iActionId) VALUES (@iMenuId,1)
                select 1
                end
                else
                select 0
                ", "mnu" + sMenuName,
                  strCaption,
                  iMenuIndex,
                  iMenuUnder,
                  iLanguageId);
                 ObjCmd = m_db.GetSqlStringCommand(strSql);
                 m_db.AddInParameter(ObjCmd, "@sMenuName", DbType.String, "mnu" + sMenuName);
                 m_db.AddInParameter(ObjCmd, "@sCaption", DbType.String, strCaption ?? "");
                 object Retvalue1 = m_db.ExecuteScalar(ObjCmd);
             }
             catch (Exception ex)
             {
                 strErrorMsg = ex.Message;
                 return 0;
             }
             finally
             {
                 // The finally block closes the command's connection if it is still open, on both
                 // the success and the failure paths.
                 if (ObjCmd != null && ObjCmd.Connection != null
                     && ObjCmd.Connection.State == System.Data.ConnectionState.Open) ObjCmd.Connection.Close();
             }
            return 1;
        }
        #endregion
        /// <summary>
        /// Deletes a Group Menu Item
        /// </summary>
        /// <param name="iMenuId">Input of the menu items Id</param>
        /// <param name="iCompanyId">Input Company ID</param>
        /// <param name="strErrorMsg">Input and output of the error message. If this function fails, this will be the reason for the error</param>
        /// <returns>Returns integer value, i.e. 1 if this function has executed successfully</returns>
        public int DeleteGroupMenu(int iMenuId, int iCompanyId, ref string strErrorMsg)
        {
            DbCommand ObjCmd = null;
            try
            {
                string strSql = "";
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                // Caption rows and rights rows are deleted before the menu row itself, all in one
                // batch keyed on iMenuId, which is formatted into the text as an integer.
                strSql = string.Format(@"delete from cCore_MenuLanguages  WHERE iMenuId={0}
                                                delete from mSec_MenuSpecificRights  WHERE iMenuId={0}
                                                delete from mCore_Menu where iMenuId={0}",iMenuId);
                ObjCmd = m_db.GetSqlStringCommand(strSql);
                int iReturn = m_db.ExecuteNonQuery(ObjCmd);
                // ExecuteNonQuery reports the rows affected by the batch, so 0 means none of the
                // three deletes matched, for example an id found in no table. The method then
                // returns 0 without setting strErrorMsg.
                if (iReturn == 0)
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return 0;
            }
            finally
            {
                if (ObjCmd != null && ObjCmd.Connection != null
                    && ObjCmd.Connection.State == System.Data.ConnectionState.Open) ObjCmd.Connection.Close();
            }
            return 1;
        }

        /// <summary>
        /// Retrieves the full definition of a form with its tabs, tables and fields
        /// </summary>
        /// <param name="iFormTypeId"></param>
        /// <param name="iUserId"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="iLanguageId"></param>
        /// <param name="bRuleRequired"></param>
        /// <param name="bExtRequired"></param>
        /// <param name="strErrorMsg"></param>
        /// <param name="iAltLanguageId"></param>
        /// <param name="objExModType"></param>
        /// <returns></returns>
        public FormDetail GetFormDetails(int iFormTypeId, int iUserId, int iCompanyId, int iLanguageId, bool bRuleRequired, bool bExtRequired, ref string strErrorMsg,int iAltLanguageId, ExModType objExModType = ExModType.None)
        {
            FormDetail objFormDtls = new FormDetail();
            // The alternate language is stored on the instance because GetTabs, called below,
            // reads m_iAtlLang for its alias captions instead of taking it as an argument.
            m_iAtlLang = iAltLanguageId;
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbCommand ObjCmd = null;
            try
            {
                // The header query joins the form definition to its default view and to its
                // link-type-0 caption in iLanguageId. It then left-joins the iType 30 menu row for
                // this form, that row's parent group and the parent's caption. A form with no menu
                // row yields iMenuId and iMenuGroupId of 0.
                string strSql = string.Format(@" Select  cCore_FormDef.iFormTypeId,cCore_FormView.iViewId, cCore_FormDef.sFormName, isnull(dbo.mCore_Menu.iMenuId,0)iMenuId, 
                                                        cCore_FormView.sCaption,cCore_FormLanguage.sCaption as Alias,  
                                                        sModule,cCore_FormDef.bDefault,cCore_FormDef.bAllowRevision, isnull(dbo.mCore_Menu.iMenuGroupId,0)iMenuGroupId,
	                                                    isnull(GM.sMenuName,'')sMenuUserName,isnull(GM.sMenuName,'')sMenuName,replace(LT.sCaption,'_','')sMenuUnderCaption,
                                                        cCore_FormDef.bAllowSave,cCore_FormDef.bOpenFromMenu,cCore_FormDef.SaveAsHTML
                                                        from cCore_FormDef   WITH (READUNCOMMITTED) 
                                                        inner join cCore_FormView  WITH (READUNCOMMITTED)  on cCore_FormDef.iFormTypeId= cCore_FormView.iFormId
                                                        inner join cCore_FormLanguage  WITH (READUNCOMMITTED)  on cCore_FormLanguage.iLinkId =cCore_FormDef.iFormTypeId 
                                                        and cCore_FormView.bDefault=1 and iLinkTypeId=0 and iLanguageId={1}
                                                        left join dbo.mCore_Menu  WITH (READUNCOMMITTED)  on dbo.mCore_Menu.iTypeId= cCore_FormDef.iFormTypeId and iType=30        
	                                                    left join  mCore_Menu GM  WITH (READUNCOMMITTED)  on GM.iMenuId = mCore_Menu.iMenuGroupId
	                                                    left join  cCore_MenuLanguages LT  WITH (READUNCOMMITTED)  on LT.iMenuId = mCore_Menu.iMenuGroupId and LT.iLanguageId={1}
                                                        where cCore_FormDef.iFormTypeId={0} and cCore_FormView.bDefault=1", iFormTypeId.ToString(), iLanguageId.ToString());

                ObjCmd = m_db.GetSqlStringCommand(strSql);
                using (IDataReader objReader = m_db.ExecuteReader(ObjCmd))
                {
                    // If several rows match, later rows overwrite the fields. If none match, the
                    // object keeps its defaults, but the lookups below still run with the passed
                    // id.
                    while (objReader.Read())
                    {
                        // iFormTypeId is reassigned from the row, so every later lookup uses the
                        // id as stored.
                        objFormDtls.FormTypeId = iFormTypeId = Convert.ToInt32(objReader["iFormTypeId"]);
                        objFormDtls.FormName = objReader["sFormName"].ToString();
                        objFormDtls.Caption = objReader["sCaption"].ToString();
                        objFormDtls.Module = objReader["sModule"].ToString();
                        objFormDtls.IsDefault = Convert.ToBoolean(objReader["bDefault"]);
                        objFormDtls.AllowRevision = Convert.ToBoolean(objReader["bAllowRevision"]);
                        objFormDtls.MenuUnder = Convert.ToInt32(objReader["iMenuGroupId"]);
                        objFormDtls.OpenFromMenu = Convert.ToBoolean(objReader["bOpenFromMenu"]);
                        objFormDtls.AllowSave = Convert.ToBoolean(objReader["bAllowSave"]);
                        objFormDtls.HTML = objReader["SaveAsHTML"].ToString();
                        // The form's captions in all languages, its view list and its dependencies
                        // are each loaded per row by a separate call, and each receives
                        // strErrorMsg by ref.
                        objFormDtls.LanguageDtls = getLanguageDtls(0, Convert.ToInt32(objReader["iFormTypeId"]), iCompanyId, ref strErrorMsg);
                        objFormDtls.FormViews = GetFormsViewList(Convert.ToInt32(objReader["iFormTypeId"]), iCompanyId, iLanguageId, ref strErrorMsg);
                        objFormDtls.Dependencies = GetShowDependenciesDtls(Convert.ToInt32(objReader["iFormTypeId"]), iCompanyId, ref strErrorMsg);
                        objFormDtls.FormMenuId=Convert.ToInt32(objReader["iMenuId"]);
                        objFormDtls.VariableName = "";
                    }
                }

                // Form-level rules and external modules are fetched only on request, both with 8
                // and the form id, while unique constraints and triggers are always loaded.
                if (bRuleRequired)
                {

                    objFormDtls.Rules = GetRule(8, iFormTypeId, 1, 0, ref strErrorMsg);

                }
                if (bExtRequired)
                {
                    objFormDtls.ExternalModules = GetExternalModules(8, iFormTypeId, 1, 0, iCompanyId, ref strErrorMsg, objExModType);
                }
                objFormDtls.UniqueConstraints = GetUniqueConstraints(iFormTypeId, ref strErrorMsg);
                objFormDtls.Triggers = GetTriggers(iFormTypeId, ref strErrorMsg);

                objFormDtls.Tabs = GetTabs(iFormTypeId, iLanguageId, iCompanyId, ref strErrorMsg);

                // Tabs, then each tab's tables, then each table's fields are fetched one query at
                // a time. A form with 3 tabs of 2 tables each costs 3 table queries and 6 field
                // queries on top of the tab query.
                for (int i = 0; i < objFormDtls.Tabs.Length; i++)
                {
                    // GetTables returns null when its query fails. The Length access below then
                    // throws, and the catch ends the walk with the tree filled up to that point.
                    objFormDtls.Tabs[i].Tables = GetTables(objFormDtls.Tabs[i].TabId, ref strErrorMsg);

                    for (int j = 0; j < objFormDtls.Tabs[i].Tables.Length; j++)
                    {
                        objFormDtls.Tabs[i].Tables[j].Fields = GetFields(
                            objFormDtls.Tabs[i].Tables[j].TableId, 0, iLanguageId, iCompanyId, ref strErrorMsg);

                        for (int k = 0; k < objFormDtls.Tabs[i].Tables[j].Fields.Length; k++)
                        {
                            // Field-level rules and external modules use 10 with the field id.
                            // They are fetched only when the field reports one attached and the
                            // matching flag was passed.
                            if (objFormDtls.Tabs[i].Tables[j].Fields[k].RuleAttachedOnField == true)
                            {
                                if (bRuleRequired)
                                {

                                    objFormDtls.Tabs[i].Tables[j].Fields[k].Rules = GetRule(10,
                                        objFormDtls.Tabs[i].Tables[j].Fields[k].FieldId, 3, 0, ref strErrorMsg);

                                }
                            }
                            if (objFormDtls.Tabs[i].Tables[j].Fields[k].ExternalModuleAttachedOnField == true)
                            {
                                if (bExtRequired)
                                {
                                    objFormDtls.Tabs[i].Tables[j].Fields[k].ExternalModules = GetExternalModules(10,
                                        objFormDtls.Tabs[i].Tables[j].Fields[k].FieldId, 3, 0, iCompanyId, ref strErrorMsg, objExModType);

                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // On failure the partially filled object is still returned, so callers must check
                // strErrorMsg rather than test for null.
                strErrorMsg = ex.Message;
                return objFormDtls;
            }
            finally
            {
                if (ObjCmd != null && ObjCmd.Connection != null
                    && ObjCmd.Connection.State == System.Data.ConnectionState.Open) ObjCmd.Connection.Close();
            }
            return objFormDtls; //FormDetail is a DataStructure
        }
        /// <summary>
        /// Returns an array of all tabs of this FormID with their language captions
        /// </summary>
        /// <param name="iFormTypeId"></param>
        /// <param name="iLanguageId"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public FormTabs[] GetTabs(int iFormTypeId,  int iLanguageId,int iCompanyId, ref string strErrorMsg)
        {
            DbCommand ObjCmd = null;
            List<FormTabs> objTabList = new List<FormTabs>();
            try
            {

                // Each tab needs a link-type-4 caption row in iLanguageId and another in the
                // alternate language from m_iAtlLang, because both are inner joins; a tab missing
                // either is left out. Rows come in iTabSequence order. The left-joined derived
                // table lists tab-type-2 tabs that have fields other than iFormId and iRowIndex.
                string strSql = string.Format(@"Select cCore_FormTabs.iTabId,  cCore_FormTabs.sTabName,
                                                ML.sCaption,AL.sCaption as Alias, cCore_FormTabs.iTabType, isnull(ML.iLinkId,0)iLinkMasterId,isnull(IsHidden,0)IsHidden
                                                from cCore_FormTabs  WITH (READUNCOMMITTED) 
                                                inner join cCore_FormLanguage ML   WITH (READUNCOMMITTED) on ML.iLinkId =cCore_FormTabs.iTabId and ML.iLinkTypeId=4 and ML.iLanguageId={1}
                                                inner join cCore_FormLanguage AL   WITH (READUNCOMMITTED) on AL.iLinkId =cCore_FormTabs.iTabId and AL.iLinkTypeId=4 and AL.iLanguageId={2}
                                                left join (Select cCore_FormTabs.iTabId, iLinkTypeId from 
                                                cCore_FormTabs  WITH (READUNCOMMITTED)  inner join 
                                                cCore_FormTables   WITH (READUNCOMMITTED) on cCore_FormTabs.iTabId= cCore_FormTables.iTabId
                                                inner join cCore_FormFields   WITH (READUNCOMMITTED) on cCore_FormTables.iTableId= cCore_FormFields.iTableId
                                                where iTabType=2 and cCore_FormFields.sFieldName not in ('iFormId', 'iRowIndex')) LinkFieldTable on cCore_FormTabs.iTabId= LinkFieldTable.iTabId
                                                where cCore_FormTabs.iFormId={0} order by iTabSequence", iFormTypeId.ToString(), iLanguageId.ToString(),m_iAtlLang);

                // m_db is used here without a null check, so it must already be set, as
                // GetFormDetails ensures before calling.
                ObjCmd = m_db.GetSqlStringCommand(strSql);
                using (IDataReader objReader = m_db.ExecuteReader(ObjCmd))
                {
                    while (objReader.Read())
                    {
                        // IsHidden is turned from null into 0 in SQL, so a missing value reads as
                        // false. The per-language caption list is fetched with link type 4 for
                        // each tab.
                        FormTabs objTab = new FormTabs
                        {
                            TabId = Convert.ToInt32(objReader["iTabId"]),
                            TabName = objReader["sTabName"].ToString(),
                            TabCaption = objReader["sCaption"].ToString(),
                            TabType = Convert.ToInt32(objReader["iTabType"]),
                            IsHidden = Convert.ToBoolean(objReader["IsHidden"]),
                            LanguageDtls = getLanguageDtls(4, Convert.ToInt32(objReader["iTabId"]), iCompanyId, ref strErrorMsg)
                        };

                        objTabList.Add(objTab);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (ObjCmd != null && ObjCmd.Connection != null
                    && ObjCmd.Connection.State == System.Data.ConnectionState.Open) ObjCmd.Connection.Close();
            }

            // The empty catch swallows any error without touching strErrorMsg. A failure therefore
            // returns the tabs read before it, possibly none.
            return objTabList.ToArray();
        }

        /// <summary>
        /// Gets all the tables in a tab
        /// </summary>
        /// <param name="iTabid">Input of the tab's Id (whose tables are to be retrieved)</param>
        /// <param name="strErrorMsg">Input and output of the error message. If this function fails, this will be the reason for the error</param>
        /// <returns>Returns an Array of values of type FormTables</returns>
        private FormTables[] GetTables(int iTabid, ref string strErrorMsg)
        {
            DbCommand ObjCmd = null;
            List<FormTables> objTablesList = new List<FormTables>();
           
            try
            {
                // A tab's tables are ordered by iTableType, which is read as Int16 and cast to
                // FormTableType.
                string strSql = string.Format(@"select cCore_FormTables.iTableId, cCore_FormTables.sTableName,
                                                    cCore_FormTables.iTableType, cCore_FormTables.bDefault, cCore_FormTables.bMainTable
                                                    from cCore_FormTables With (ReadUncommitted) 
                                                    where cCore_FormTables.iTabId={0} order by iTableType", iTabid);

                ObjCmd = m_db.GetSqlStringCommand(strSql);
                using (IDataReader objReader = m_db.ExecuteReader(ObjCmd))
                {
                    while (objReader.Read())
                    {
                        FormTables objTable = new FormTables
                        {
                            TableId = Convert.ToInt32(objReader["iTableId"]),
                            TableName = objReader["sTableName"].ToString(),
                            TableType = (FormTableType)Convert.ToInt16(objReader["iTableType"]),
                            IsDefault = Convert.ToBoolean(objReader["bDefault"]),
                            MainTable = Convert.ToBoolean(objReader["bMainTable"])
                        };
                        objTablesList.Add(objTable);

                    }


                }
            }
            catch (Exception ex)
            {
                // Unlike GetTabs, a failure here returns null with the message in strErrorMsg
                // instead of a partial array.
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                if (ObjCmd != null && ObjCmd.Connection != null
                    && ObjCmd.Connection.State == System.Data.ConnectionState.Open) ObjCmd.Connection.Close();
            }

            return objTablesList.ToArray();
        }
        /// <summary>
        /// Reads every caption row for one linked item and link type. GetFormDetails calls it with
        /// 0 and the form id, GetTabs with 4 and a tab id. Each row becomes a language id and
        /// caption pair.
        /// </summary>
        public FormLanguageDtls[] getLanguageDtls(int iTypeId, int iLinkId, int iCompanyId, ref string strErrorMsg)
        {
            // It can be called directly, so unlike GetTables it creates m_db itself when needed.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbCommand ObjCmd = null;
            try
            {
                var strSql = string.Format("  select iLinkTypeId,iLinkId,iLanguageId,sCaption from cCore_FormLanguage With (ReadUncommitted)  where iLinkTypeId={0} and iLinkId={1}",
                    iTypeId.ToString(), iLinkId.ToString());

                List<FormLanguageDtls> currList = new List<FormLanguageDtls>();
                ObjCmd = m_db.GetSqlStringCommand(strSql);
                // The reader is disposed by using. There is no finally that closes the command's
                // connection, as the other methods here have.
                using (IDataReader objReader = m_db.ExecuteReader(ObjCmd))
                {
                    while (objReader.Read())
                    {
                        FormLanguageDtls objTable = new FormLanguageDtls
                        {
                            LanguageId = Convert.ToInt32(objReader["iLanguageId"]),
                            Caption = objReader["sCaption"].ToString()
                        };
                        currList.Add(objTable);
                    }
                }
                return currList.ToArray();
            }
            catch (Exception ex)
            {
                // The error is appended to any earlier text rather than replacing it, so several
                // failures within one GetFormDetails call build up into one message. Returning
                // null leaves the caller's LanguageDtls property null.
                strErrorMsg = strErrorMsg + ex.Message;
                return null;
            }
        }
    }
}
