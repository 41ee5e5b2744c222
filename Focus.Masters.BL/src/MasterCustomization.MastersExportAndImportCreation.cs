using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Masters.BL
{
    /// <summary>
    /// Members of the masters import/export (the MasterCustomization.Import* pieces) that no piece holds: the
    /// export of chosen master types, the views of every master, the creation of the imported
    /// master types, their tabs and tables and their fields in the import's transaction, the
    /// reports attached to a master and a master's info panel.
    /// </summary>
    public partial class MasterCustomization
    {
        /// <summary>
        /// The chosen master types of a company as the import reads them: the customisation of those
        /// marked IsMasterSetting (with the master types their fields link to, unless
        /// bIsWithoutDep), the views of those marked IsViews and the authorization flows of those
        /// marked IsAutherization. Read through an instance of that company, so this instance's
        /// database stays as it is.
        /// </summary>
        public MasterImportExportData GetMastersExport(int iUserID, MasterExport[] arrMasterExport, int iLanguageId, int iCompanyId, ref string strErrorMsg, bool bIsWithoutDep = false)
        {
            MasterImportExportData objDetails = new MasterImportExportData { Masters = new Master[0], Views = new MasterViewDetails[0], OtherMaster = new OtherMaster[0] };
            try
            {
                MasterCustomization objSource = new MasterCustomization(iCompanyId);
                int[] arrMasterTypes = (objSource.GetMastersIdName(iCompanyId, iLanguageId, ref strErrorMsg) ?? new IdNamePair[0]).Select(p => p.ID).ToArray();
                List<int> lstIds = arrMasterExport.Where(p => p.IsMasterSetting).Select(p => p.MasterTypeID).Distinct().ToList();
                List<Master> lstMasters = new List<Master>();
                for (int i = 0; i < lstIds.Count; i++)
                {
                    Master objMaster = objSource.GetMasterCustomizationDtls(iUserID, lstIds[i], iCompanyId, iLanguageId, iLanguageId, ref strErrorMsg, ExModType.Update);
                    if (objMaster == null)
                        continue;
                    lstMasters.Add(objMaster);
                    if (bIsWithoutDep)
                        continue;
                    // the master types its fields link to come along (they are created first on import)
                    foreach (FieldsDtls objField in objMaster.GetFieldsDtls())
                    {
                        if (objField.linkMasterID > 0 && arrMasterTypes.Contains(objField.linkMasterID) && !lstIds.Contains(objField.linkMasterID))
                            lstIds.Add(objField.linkMasterID);
                    }
                }
                objDetails.Masters = lstMasters.OrderBy(p => p.MasterTypeId).ToArray();

                int[] arrViewMasters = arrMasterExport.Where(p => p.IsViews).Select(p => p.MasterTypeID).Distinct().ToArray();
                if (arrViewMasters.Length > 0)
                {
                    objDetails.Views = objSource.GetAllMastersViewCustomization(ref strErrorMsg, iLanguageId, iLanguageId, iCompanyId)
                        .Where(p => arrViewMasters.Contains(p.MasterTypeId))
                        .Select(p => new MasterViewDetails { ViewId = p.ViewId, MasterTypeId = p.MasterTypeId, OldMasterTypeId = p.MasterTypeId, IsDefault = p.IsDefault, Caption = p.Caption })
                        .ToArray();
                }

                int[] arrAuthMasters = arrMasterExport.Where(p => p.IsAutherization).Select(p => p.MasterTypeID).Distinct().ToArray();
                if (arrAuthMasters.Length > 0)
                {
                    Authorization objAuth = new Authorization();
                    List<AuthorizationMasterTrans> lstFlows = new List<AuthorizationMasterTrans>();
                    foreach (int iMasterTypeId in arrAuthMasters)
                    {
                        DataTable dtFlows = ParameterizedSql.Table(objSource.m_db, null, "select iAuthorizationId from mCore_Authorization_0 With (ReadUncommitted) where isnull(bMarkDeleted,0)=0 and iAuthorizationType=@p0 and iDocumentId=@p1",
                            (int)AuthorizationTypes.Masters, iMasterTypeId);
                        foreach (DataRow dr in dtFlows.Rows)
                        {
                            int iErrorNo = 0;
                            lstFlows.Add(objAuth.GetAuthorizationFlow(Convert.ToInt32(dr["iAuthorizationId"]), iCompanyId, AuthorizationTypes.Masters, ref iErrorNo, ref strErrorMsg));
                        }
                    }
                    objDetails.AuthorizationDetails = lstFlows.ToArray();
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
            }
            return objDetails;
        }

        /// <summary>
        /// Every view of every master type (cCore_MasterView): per view a Master holding the master
        /// type, its name and module, the view id and the view's caption in the language (the
        /// alternate language's as Alias); IsDefault marks the master's default view.
        /// </summary>
        private Master[] GetAllMastersViewCustomization(ref string strErrorMsg, int iLanguageId, int iAltLanguageId, int iCompanyId)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            List<Master> lstViews = new List<Master>();
            try
            {
                DataTable dt = ParameterizedSql.Table(m_db, null, @"select V.iViewId, V.iMasterId, D.sMasterName, D.sModule, isnull(V.bDefault,0) bDefault,
                                    isnull(L.sCaption, V.sCaption) sCaption, isnull(A.sCaption, isnull(L.sCaption, V.sCaption)) sAlias
                                from cCore_MasterView V With (ReadUncommitted)
                                join cCore_MasterDef D With (ReadUncommitted) on D.iMasterTypeId = V.iMasterId
                                left join cCore_MasterLanguage L With (ReadUncommitted) on L.iLinkTypeId = 1 and L.iLinkId = V.iViewId and L.iLanguageId = @p0
                                left join cCore_MasterLanguage A With (ReadUncommitted) on A.iLinkTypeId = 1 and A.iLinkId = V.iViewId and A.iLanguageId = @p1
                                order by V.iMasterId, V.iViewId", iLanguageId, iAltLanguageId);
                foreach (DataRow dr in dt.Rows)
                {
                    lstViews.Add(new Master
                    {
                        ViewId = Convert.ToInt32(dr["iViewId"]),
                        MasterTypeId = Convert.ToInt32(dr["iMasterId"]),
                        MasterName = Convert.ToString(dr["sMasterName"]),
                        Module = Convert.ToString(dr["sModule"]),
                        IsDefault = Convert.ToBoolean(dr["bDefault"]),
                        Caption = Convert.ToString(dr["sCaption"]),
                        Alias = Convert.ToString(dr["sAlias"])
                    });
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
            }
            return lstViews.ToArray();
        }

        /// <summary>
        /// First step of the import (in its transaction): each imported master type takes the id
        /// of the company's master of the same name and module, or is created (InsertMasterDef,
        /// under the menu of the name it was under, else its menu id, at the end of that menu).
        /// The ids its view and the fields linking to it carry are changed to the new ones (all at
        /// once, so a new id equal to another master's old id is not changed twice).
        /// </summary>
        private bool CreateAllMasters(MasterImportExportData objMasterImportExportData, Master[] arrExistingMasters, int iCompanyId, ref string strErrorMsg, ref DbTransaction objTrans)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            try
            {
                Dictionary<int, int> dicNewIds = new Dictionary<int, int>();
                foreach (Master objMaster in objMasterImportExportData.Masters)
                {
                    Master objExisting = arrExistingMasters == null ? null : arrExistingMasters.FirstOrDefault(p => p.MasterName == objMaster.MasterName && p.Module == objMaster.Module);
                    int iOldId = objMaster.MasterTypeId;
                    if (objExisting != null)
                    {
                        objMaster.MasterTypeId = objExisting.MasterTypeId;
                        objMaster.ViewId = objExisting.ViewId;
                    }
                    else
                    {
                        int iMenuUnder = ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, objTrans, "select top 1 iMenuId from mCore_Menu where sMenuName = @p0", objMaster.MenuUnderName ?? ""));
                        if (iMenuUnder == 0)
                            iMenuUnder = objMaster.MenuUnder;
                        int iMenuIndex = ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, objTrans, "select isnull(max(iMenuIndex),0) + 1 from mCore_Menu where iMenuGroupId = @p0", iMenuUnder));
                        MasterDef objDef = new MasterDef
                        {
                            MasterName = objMaster.MasterName,
                            Module = objMaster.Module,
                            Caption = objMaster.Caption,
                            Alias = objMaster.Alias,
                            IsDefault = objMaster.IsDefault,
                            AllowRivisions = objMaster.AllowRevision,
                            SearchBy = objMaster.SearchBy
                        };
                        objMaster.MasterTypeId = InsertMasterDef(objDef, iMenuUnder, iMenuIndex, objTrans);
                        objMaster.ViewId = ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, objTrans, "select top 1 iViewId from cCore_MasterView where iMasterId = @p0 and bDefault = 1", objMaster.MasterTypeId));
                    }
                    if (iOldId != objMaster.MasterTypeId)
                        dicNewIds[iOldId] = objMaster.MasterTypeId;
                }
                foreach (Master objMaster in objMasterImportExportData.Masters)
                {
                    foreach (Fields objField in (objMaster.Tabs ?? new Tabs[0]).SelectMany(p => p.Tables ?? new Tables[0]).SelectMany(p => p.Fields ?? new Fields[0]))
                    {
                        if (objField.LinkMasterId > 0 && dicNewIds.ContainsKey(objField.LinkMasterId))
                        {
                            objField.OldLinkMasterId = objField.LinkMasterId;
                            objField.LinkMasterId = dicNewIds[objField.LinkMasterId];
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The tabs of an imported master (in the import's transaction): a tab whose name the
        /// master's existing tabs hold takes that tab's id, another is created (cCore_MasterTabs,
        /// its captions, its security action as CreateMasterTabNew writes them); each of its tables
        /// takes the id of the existing tab's table of the same kind (header/body, main), else is
        /// created through SaveMasterTableNew. The old tab id is kept in OldTabId. A failure leaves
        /// its message in strErrorMsg. bUpdateExisting is passed false by the import and not read.
        /// </summary>
        private void CreateTabs(Tabs[] arrTabs, Tabs[] arrExistingTabs, int iMasterTypeId, ref string strErrorMsg, int iCompanyId, ref DbTransaction objTrans, bool bUpdateExisting)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            m_Trans = objTrans;
            try
            {
                foreach (Tabs objTab in arrTabs ?? new Tabs[0])
                {
                    Tabs objExistingTab = arrExistingTabs == null ? null : arrExistingTabs.FirstOrDefault(p => p.TabName == objTab.TabName);
                    objTab.OldTabId = objTab.TabId;
                    if (objExistingTab != null)
                    {
                        objTab.TabId = objExistingTab.TabId;
                    }
                    else
                    {
                        objTab.TabId = Convert.ToInt32(ParameterizedSql.Scalar(m_db, objTrans, @"declare @iTabId int
                            insert into cCore_MasterTabs (sTabName, sCaption, iMasterId, iTabType, iTabSequence)
                                select @p0, @p1, @p2, @p3, isnull(max(iTabSequence),0) + 1 from cCore_MasterTabs where iMasterId = @p2
                            set @iTabId = @@identity
                            insert into cCore_MasterLanguage (iLinkTypeId, iLinkId, iLanguageId, sCaption)
                                select 4, @iTabId, iLanguageId, case bDefault when 1 then @p1 else @p4 end from cCore_LanguageSupported With (ReadUncommitted)
                            insert into mSec_Actions
                                select @iTabId + 10000, replace(@p1, ' ', ''), @p1 where @iTabId + 10000 not in (select iActionId from mSec_Actions)
                            insert into mSec_MenuSpecificRights
                                select iMenuId, @iTabId + 10000 from mCore_Menu where iType = 0 and iTypeId = @p2
                                and @iTabId + 10000 not in (select iActionId from mSec_MenuSpecificRights)
                            select @iTabId",
                            objTab.TabName ?? "", objTab.TabCaption ?? "", iMasterTypeId, objTab.TabType, string.IsNullOrEmpty(objTab.Alias) ? (objTab.TabCaption ?? "") : objTab.Alias));
                    }
                    foreach (Tables objTable in objTab.Tables ?? new Tables[0])
                    {
                        Tables objExistingTable = objExistingTab == null || objExistingTab.Tables == null ? null
                            : objExistingTab.Tables.FirstOrDefault(p => p.TableType == objTable.TableType && p.MainTable == objTable.MainTable);
                        if (objExistingTable != null)
                        {
                            objTable.TableId = objExistingTable.TableId;
                            objTable.TableName = objExistingTable.TableName;
                            continue;
                        }
                        int iTableId = 0;
                        string strTableName = string.Empty;
                        if (!SaveMasterTableNew(iMasterTypeId, objTab.TabId, objTable.TableType, objTable.IsDefault, ref iTableId, ref strTableName, ref strErrorMsg))
                        {
                            if (strErrorMsg == "")
                                strErrorMsg = "Table of tab " + objTab.TabCaption + " not saved";
                            return;
                        }
                        objTable.TableId = iTableId;
                        objTable.TableName = strTableName;
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
            }
        }

        /// <summary>
        /// The fields of the imported masters, once their tabs and tables have their ids (in the
        /// import's transaction): a field whose name the existing master holds takes its ids
        /// (listed in lstFieldtoUpdate1; it is not changed), another is saved as a new field
        /// through SaveField (listed in lstNewFieldCreated1; its old id stays in OldFieldId). Then
        /// the increment parts naming an imported field are pointed at its new id and the new
        /// fields' increments are written again with them.
        /// </summary>
        private bool CreatingFieldsAfterSavingAllMaster(MasterImportExportData objMasterImportExportData, Master[] arrExistingMasters, ref string strErrorMsg, int iCompanyId, ref DbTransaction objTrans)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            m_Trans = objTrans;
            lstNewFieldCreated1.Clear();
            lstFieldtoUpdate1.Clear();
            try
            {
                foreach (Master objMaster in objMasterImportExportData.Masters)
                {
                    Master objExisting = arrExistingMasters == null ? null : arrExistingMasters.FirstOrDefault(p => p.MasterName == objMaster.MasterName && p.Module == objMaster.Module);
                    Fields[] arrExistingFields = objExisting == null ? new Fields[0]
                        : (objExisting.Tabs ?? new Tabs[0]).SelectMany(p => p.Tables ?? new Tables[0]).SelectMany(p => p.Fields ?? new Fields[0]).ToArray();
                    foreach (Tabs objTab in objMaster.Tabs ?? new Tabs[0])
                    {
                        foreach (Tables objTable in objTab.Tables ?? new Tables[0])
                        {
                            foreach (Fields objField in objTable.Fields ?? new Fields[0])
                            {
                                Fields objExistingField = arrExistingFields.FirstOrDefault(p => p.FieldName == objField.FieldName);
                                if (objExistingField != null)
                                {
                                    objField.FieldId = objExistingField.FieldId;
                                    objField.FieldViewId = objExistingField.FieldViewId;
                                    lstFieldtoUpdate1.Add(objField);
                                    continue;
                                }
                                if (objTable.TableId == 0)
                                    continue;
                                objField.FieldId = 0;
                                objField.FieldViewId = 0;
                                AddField objAddField = new AddField
                                {
                                    FieldsDetails = objField,
                                    MasterName = objMaster.MasterName,
                                    MasterTypeId = objMaster.MasterTypeId,
                                    TabCaption = objTab.TabCaption,
                                    TabId = objTab.TabId,
                                    TableId = objTable.TableId,
                                    TableName = objTable.TableName,
                                    TableType = objTable.TableType,
                                    ViewId = objMaster.ViewId
                                };
                                if (!SaveField(ref objAddField, ref strErrorMsg, iCompanyId, false))
                                {
                                    strErrorMsg = strErrorMsg + Environment.NewLine + "Error from :Creating Field " + objField.FieldName;
                                    return false;
                                }
                                lstNewFieldCreated1.Add(objField);
                            }
                        }
                    }
                }
                if (!CreateOrModifyIncreamental(objMasterImportExportData, iCompanyId, ref strErrorMsg))
                    return false;
                foreach (Fields objField in lstNewFieldCreated1.Where(p => p.Behaviour == (int)FieldType.Increment && p.FieldIncrement != null))
                {
                    ParameterizedSql.Execute(m_db, m_Trans, "delete from cCore_MasterFieldsIncrement where iFieldId = @p0", objField.FieldId);
                    foreach (FieldIncrement objIncrement in objField.FieldIncrement)
                    {
                        DbCommand dbCmd = m_db.GetStoredProcCommand("pCore_SaveMasterFieldsIncrement");
                        m_db.AddInParameter(dbCmd, "@iFieldId", DbType.Int32, objField.FieldId);
                        m_db.AddInParameter(dbCmd, "@iSeq", DbType.Byte, objIncrement.Sequence);
                        m_db.AddInParameter(dbCmd, "@iType", DbType.Byte, objIncrement.Type);
                        m_db.AddInParameter(dbCmd, "@iTypeID", DbType.Int32, objIncrement.TypeID);
                        m_db.AddInParameter(dbCmd, "@sValue", DbType.String, objIncrement.Value);
                        m_db.AddInParameter(dbCmd, "@iStartPos", DbType.Byte, objIncrement.StartPosition);
                        m_db.AddInParameter(dbCmd, "@iNumChars", DbType.Byte, objIncrement.NumberOfChars);
                        dbCmd.Parameters.Add(AddOutParameter("@sErrorMsg", DbType.String, string.Empty, ParameterDirection.InputOutput));
                        dbCmd.Parameters.Add(AddOutParameter("@iErrorNo", DbType.Int32, 0, ParameterDirection.InputOutput));
                        m_db.ExecuteNonQuery(dbCmd, m_Trans);
                        if (Convert.ToInt32(m_db.GetParameterValue(dbCmd, "@iErrorNo")) > 0)
                        {
                            strErrorMsg = m_db.GetParameterValue(dbCmd, "@sErrorMsg").ToString();
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Links the imported reports to a master type (cCore_MasterReportsLink of the company's
        /// year, the table GetReportsAttached reads), in the import's transaction; the ones linked
        /// already are left. The user is the one the export named; the link table keeps none.
        /// </summary>
        private bool SaveSelectedMasterReportImport(ReportsAttchedOnMaster objReportsAttached, int iMasterTypeId, int iUserId, int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            try
            {
                string strTable = "cCore_MasterReportsLink_" + FConvert.GetYearId(iCompanyId);
                foreach (int iReportId in objReportsAttached.ReportsIds.Distinct())
                {
                    ParameterizedSql.Execute(m_db, m_Trans, string.Format(@"if not exists (select 1 from {0} where iMasterTypeId = @p0 and iReportId = @p1)
                            insert into {0} (iMasterTypeId, iReportId) values (@p0, @p1)", strTable), iMasterTypeId, iReportId);
                }
                return true;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Saves a master's info panel (cCore_MasterInfoPanels, as GetInfoPanels reads it): a new
        /// one when PanelId names no panel, else that panel; then its fields
        /// (cCore_MasterInfoPanelFields) or, for a panel built from variables (Buildfrom 3), its
        /// variables (cCore_InfoPanelVariables), replaced. The panel id, 0 with the message when
        /// it is not saved.
        /// </summary>
        public int SaveInfoPanel(InfoPanel objInfoPanel, ref string strErrorMsg, int iCompanyId)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            int iPanelId = 0;
            string strError = ParameterizedSql.InTransaction(m_db, objTran =>
            {
                object[] arrValues = { objInfoPanel.PanelName ?? "", objInfoPanel.Desc ?? "", objInfoPanel.MasterTypeId, (int)objInfoPanel.PanelType, objInfoPanel.Time,
                                       objInfoPanel.RecordChange, (int)objInfoPanel.Buildfrom, objInfoPanel.Query ?? "", objInfoPanel.Url ?? "", objInfoPanel.RowSpan, objInfoPanel.TypeID, objInfoPanel.PanelId };
                if (ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, objTran, "select count(*) from cCore_MasterInfoPanels where iPanelId = @p0", objInfoPanel.PanelId)) == 0)
                {
                    iPanelId = ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, objTran, @"insert into cCore_MasterInfoPanels (sPanelName, sDesc, iMasterTypeId, iPanelType, iTime, bRecordChange, iBuildfrom, sQuery, sUrl, iRowSpan, iTypeId)
                            values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10); select @@identity", arrValues));
                }
                else
                {
                    ParameterizedSql.Execute(m_db, objTran, @"update cCore_MasterInfoPanels set sPanelName = @p0, sDesc = @p1, iMasterTypeId = @p2, iPanelType = @p3, iTime = @p4, bRecordChange = @p5,
                            iBuildfrom = @p6, sQuery = @p7, sUrl = @p8, iRowSpan = @p9, iTypeId = @p10 where iPanelId = @p11", arrValues);
                    iPanelId = objInfoPanel.PanelId;
                }
                if (objInfoPanel.Buildfrom == 3)
                {
                    ParameterizedSql.Execute(m_db, objTran, "delete from cCore_InfoPanelVariables where iPanelId = @p0", iPanelId);
                    foreach (VariableDtls objVariable in objInfoPanel.VariableColumns ?? new VariableDtls[0])
                        ParameterizedSql.Execute(m_db, objTran, "insert into cCore_InfoPanelVariables (sCaption, sValue, iPanelId) values (@p0, @p1, @p2)", objVariable.Caption ?? "", objVariable.VariableName ?? "", iPanelId);
                }
                else
                {
                    ParameterizedSql.Execute(m_db, objTran, "delete from cCore_MasterInfoPanelFields where iIndoPanelID = @p0", iPanelId);
                    foreach (InfoPanelFields objField in objInfoPanel.FieldsColumns ?? new InfoPanelFields[0])
                        ParameterizedSql.Execute(m_db, objTran, "insert into cCore_MasterInfoPanelFields (sFieldName, sCaption, iSeq, iIndoPanelID) values (@p0, @p1, @p2, @p3)", objField.FieldName ?? "", objField.Caption ?? "", (int)objField.Sequence, iPanelId);
                }
            });
            if (strError.Length > 0)
            {
                strErrorMsg = strError;
                return 0;
            }
            return iPanelId;
        }
    }
}
