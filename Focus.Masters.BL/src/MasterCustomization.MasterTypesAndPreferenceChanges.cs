using System;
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
    /// Members of the master customisation that the settings (030: preferences, voucher wizard)
    /// call and no piece holds: creating a master type, deleting a rule, relinking the masters'
    /// tag fields after a tag preference changed, the item master's QC fields, the sub-ledger
    /// master (through the masters import) and the credit-limit tab of the account master.
    /// </summary>
    public partial class MasterCustomization
    {
        /// <summary>
        /// Creates a master type: its definition (cCore_MasterDef), caption and alias, default view,
        /// menu entry under the given menu at the given index, its tables (m{Module}_{Name} with
        /// name, code, group and status; its Language and TreeDetails tables, the root row 0), its
        /// General tab with the header table (SaveTab), then its internal views. A master of that
        /// name and module that exists already sets bIsExist and gives 0; otherwise the new master
        /// type id (0 with strErrorMsg when it fails).
        /// </summary>
        public int SaveMaster(MasterDef objMasterDef, int iMenuUnder, int iMenuIndex, ref bool bIsExist, int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            try
            {
                string strMasterName = (objMasterDef.MasterName ?? "").Replace(" ", "");
                string strModule = objMasterDef.Module ?? "Core";
                if (Convert.ToInt32(ParameterizedSql.Scalar(m_db, null, "select count(*) from cCore_MasterDef where sMasterName = @p0 and sModule = @p1", strMasterName, strModule)) > 0)
                {
                    bIsExist = true;
                    return 0;
                }
                int iMasterTypeId = 0;
                strErrorMsg = ParameterizedSql.InTransaction(m_db, objTran =>
                {
                    iMasterTypeId = InsertMasterDef(objMasterDef, iMenuUnder, iMenuIndex, objTran);
                });
                if (strErrorMsg.Length > 0)
                {
                    return 0;
                }
                int iTabId = 0;
                if (SaveTab(0, iMasterTypeId, "General", "General", ref iTabId, 0, "", "", "", ref strErrorMsg, iCompanyId, false, true) == 0)
                {
                    return 0;
                }
                m_Trans = null;
                if (!ExecutingCreateInternalViews(iMasterTypeId, iCompanyId, ref strErrorMsg))
                {
                    return 0;
                }
                return iMasterTypeId;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Writes a new master type in the caller's transaction: its definition (cCore_MasterDef),
        /// caption/alias, default view, menu entry, and its m{Module}_{Name}, Language and
        /// TreeDetails tables with the root row. Gives the new master type id. (SaveMaster and the
        /// masters import, MasterCustomization.ImportMasters' CreateAllMasters, create master types through it.)
        /// </summary>
        private int InsertMasterDef(MasterDef objMasterDef, int iMenuUnder, int iMenuIndex, DbTransaction objTran)
        {
            string strMasterName = (objMasterDef.MasterName ?? "").Replace(" ", "");
            string strModule = objMasterDef.Module ?? "Core";
            string strTable = string.Format("m{0}_{1}", strModule, strMasterName);
            string strCaption = objMasterDef.Caption ?? strMasterName;
            int iMasterTypeId = Convert.ToInt32(ParameterizedSql.Scalar(m_db, objTran, "select isnull(max(iMasterTypeId),0) + 1 from cCore_MasterDef"));
            ParameterizedSql.Execute(m_db, objTran, "insert into cCore_MasterDef (iMasterTypeId, sMasterName, sModule, bDefault, bAllowRevision, bSearchBy) values (@p0, @p1, @p2, @p3, @p4, @p5)",
                iMasterTypeId, strMasterName, strModule, objMasterDef.IsDefault, objMasterDef.AllowRivisions, objMasterDef.SearchBy);
            ParameterizedSql.Execute(m_db, objTran, "insert into cCore_MasterLanguage (iLinkId, iLinkTypeId, iLanguageId, sCaption) values (@p0, 0, 0, @p1)",
                iMasterTypeId, string.IsNullOrEmpty(objMasterDef.Alias) ? strCaption : objMasterDef.Alias);
            ParameterizedSql.Execute(m_db, objTran, "insert into cCore_MasterView (iMasterId, sCaption, bDefault) values (@p0, @p1, 1)", iMasterTypeId, strCaption);
            int iMenuId = Convert.ToInt32(ParameterizedSql.Scalar(m_db, objTran, "select isnull(max(iMenuId),0) + 1 from mCore_Menu"));
            ParameterizedSql.Execute(m_db, objTran, "insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, iMenuGroupId, iType, iTypeId, bGroup) values (@p0, @p1, @p2, @p3, @p4, 0, @p5, 0)",
                iMenuId, "mnu" + strMasterName, strCaption, iMenuIndex, iMenuUnder, iMasterTypeId);
            ParameterizedSql.Execute(m_db, objTran, "insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values (@p0, 0, @p1)", iMenuId, strCaption);
            ParameterizedSql.Execute(m_db, objTran, @"declare @Query nvarchar(max)
                    set @Query = 'create table ' + QUOTENAME(@p0) + ' (iMasterId int NOT NULL constraint ' + QUOTENAME('PK_' + @p0) + ' primary key, sName nvarchar(100) NULL, sCode nvarchar(50) NULL, bGroup bit NOT NULL default 0, iStatus int NOT NULL default 0, bDoNotRestrict bit NULL)
                        insert into ' + QUOTENAME(@p0) + ' (iMasterId, sName, sCode) values (0, '''', '''')
                        create table ' + QUOTENAME(@p0 + 'Language') + ' (iMasterId int NOT NULL, iLanguageId int NOT NULL, sName nvarchar(100) NULL, constraint ' + QUOTENAME('PK_' + @p0 + 'Language') + ' primary key (iMasterId, iLanguageId))
                        create table ' + QUOTENAME(@p0 + 'TreeDetails') + ' (iMasterId int NOT NULL, iParentId int NULL, iTreeId int NOT NULL, iSequence int NOT NULL default 0, constraint ' + QUOTENAME('PK_' + @p0 + 'TreeDetails') + ' primary key (iMasterId, iTreeId))
                        insert into ' + QUOTENAME(@p0 + 'TreeDetails') + ' (iMasterId, iParentId, iTreeId, iSequence) values (0, null, 0, 0)'
                    exec (@Query)", strTable);
            return iMasterTypeId;
        }

        /// <summary>
        /// Deletes a rule: its conditions (pCore_DeleteRuleCondition, with their details,
        /// formatting and alerts) and the rule, in one transaction. 1 when deleted, 0 with
        /// strErrorMsg when not.
        /// </summary>
        public int DeleteRule(int iRuleId, int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            using (m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    if (DeleteRuleUnderTrans(iRuleId, ref strErrorMsg) == 0)
                    {
                        m_Trans.Rollback();
                        return 0;
                    }
                    m_Trans.Commit();
                    return 1;
                }
                catch (Exception ex)
                {
                    strErrorMsg = ex.Message;
                    if (m_Trans != null && m_Trans.Connection != null)
                        m_Trans.Rollback();
                    return 0;
                }
                finally
                {
                    if (m_dbCon.State != ConnectionState.Closed)
                        m_dbCon.Close();
                }
            }
        }

        /// <summary>
        /// A rule's conditions (pCore_DeleteRuleCondition) and the rule deleted under m_Trans, which
        /// the caller commits or rolls back. 1 when deleted, 0 with strErrorMsg when a condition
        /// is not.
        /// </summary>
        private int DeleteRuleUnderTrans(int iRuleId, ref string strErrorMsg)
        {
            DataTable dtConditions = ParameterizedSql.Table(m_db, m_Trans, "select iRuleConditionId from cCore_RulesConditions where iRuleId = @p0", iRuleId);
            foreach (DataRow dr in dtConditions.Rows)
            {
                DbCommand dbcmd = m_db.GetStoredProcCommand("pCore_DeleteRuleCondition");
                m_db.AddInParameter(dbcmd, "@iRuleConditionId", DbType.Int32, Convert.ToInt32(dr["iRuleConditionId"]));
                dbcmd.Parameters.Add(AddOutParameter("@iErrorNo", DbType.Int32, 0, ParameterDirection.InputOutput));
                m_db.ExecuteNonQuery(dbcmd, m_Trans);
                if (Convert.ToInt32(m_db.GetParameterValue(dbcmd, "@iErrorNo")) > 0)
                {
                    strErrorMsg = "While Deleting Rule Conditions \n ";
                    return 0;
                }
            }
            ParameterizedSql.Execute(m_db, m_Trans, "delete from cCore_Rules where iRuleId = @p0", iRuleId);
            return 1;
        }

        /// <summary>
        /// After a tag preference changed (start-up tags, module settings, fixed-asset tags): the
        /// masters' fields that hold a tag (iFaTag: the start-up FA tag, preference field 0;
        /// iInvTag: the inventory tag, field 1) link to the master type the preference now names,
        /// and the internal views of the masters holding them are rebuilt.
        /// </summary>
        public bool UpdateMasterLinkonPreferanceChange(int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            string strSuffix = FConvert.GetSuffix(iCompanyId);
            object[,] arrTagFields = { { "iFaTag", 0 }, { "iInvTag", 1 } };
            try
            {
                for (int i = 0; i < arrTagFields.GetLength(0); i++)
                {
                    int iTagMaster = Convert.ToInt32(ParameterizedSql.Scalar(m_db, null, string.Format("select isnull(max(iValue),0) from cCore_PreferenceVal{0} where iCategory = @p0 and iFieldId = @p1", strSuffix),
                        (int)Focus.TranSettings.DataStructs.PreferenceCategories.StartUp, arrTagFields[i, 1]));
                    if (iTagMaster <= 0)
                    {
                        continue;
                    }
                    DataTable dtMasters = ParameterizedSql.Table(m_db, null, @"select distinct Tab.iMasterId from cCore_MasterFields F
                            join cCore_MasterTables T on T.iTableId = F.iTableId join cCore_MasterTabs Tab on Tab.iTabId = T.iTabId
                            where F.sFieldName = @p0 and isnull(F.iLinkMasterId,0) <> @p1", arrTagFields[i, 0], iTagMaster);
                    ParameterizedSql.Execute(m_db, null, "update cCore_MasterFields set iLinkMasterId = @p1 where sFieldName = @p0", arrTagFields[i, 0], iTagMaster);
                    m_Trans = null;
                    foreach (DataRow dr in dtMasters.Rows)
                    {
                        if (!ExecutingCreateInternalViews(Convert.ToInt32(dr["iMasterId"]), iCompanyId, ref strErrorMsg))
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// When the QC product-formula preference is switched on, the item master's QCProductFormula
        /// field takes each item's QCExcempt value (the two hold the same values; the formula reads
        /// the former).
        /// </summary>
        public bool UpdateItemMasterOnPrefChangeQC(ref string strErrorMsg, int iCompanyId)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            try
            {
                string strQuery = @"select T.sTableName from cCore_MasterFields F join cCore_MasterTables T on T.iTableId = F.iTableId
                        join cCore_MasterTabs Tab on Tab.iTabId = T.iTabId where Tab.iMasterId = @p0 and F.sFieldName = @p1";
                string strFormulaTable = Convert.ToString(ParameterizedSql.Scalar(m_db, null, strQuery, (int)MasterType.Product, "QCProductFormula"));
                string strExemptTable = Convert.ToString(ParameterizedSql.Scalar(m_db, null, strQuery, (int)MasterType.Product, "QCExcempt"));
                if (strFormulaTable.Length == 0 || strExemptTable.Length == 0)
                {
                    return true;
                }
                ParameterizedSql.Execute(m_db, null, string.Format("update F set F.[QCProductFormula] = E.[QCExcempt] from {0} F join {1} E on E.iMasterId = F.iMasterId",
                    QuoteCustomizationTable(strFormulaTable), QuoteCustomizationTable(strExemptTable)));
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Imports the sub-ledger master (mCore_SubLedger, whose credit limits 011's credit
        /// management reads when the sub-ledger is on) through the masters import
        /// (ImportComplateMasters, with the caller's re-index flag): a master of its own with the
        /// General tab and its header table, in the menu group of the account master. An existing
        /// one is kept (the import maps onto it). Then its internal views are built.
        /// </summary>
        public bool ImportSubLedgerMaster(int iCompanyId, ref string strErrorMsg, bool bIsFromReindex)
        {
            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                int iMenuUnder = ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, null, "select top 1 iMenuGroupId from mCore_Menu where iType = 0 and iTypeId = @p0", (int)MasterType.Account));
                Master objSubLedger = new Master
                {
                    MasterName = "SubLedger",
                    Module = "Core",
                    Caption = "Sub Ledger",
                    Alias = "Sub Ledger",
                    IsDefault = true,
                    MenuUnder = iMenuUnder,
                    Tabs = new[] { new Tabs { TabName = "General", TabCaption = "General", Tables = new[] { new Tables { IsDefault = true, TableType = false, Fields = new Fields[0] } } } }
                };
                MasterImportExportData objData = new MasterImportExportData { Masters = new[] { objSubLedger } };
                if (ImportComplateMasters(objData, 1, 0, 0, iCompanyId, 0, ref strErrorMsg, bIsFromReindex) == 0)
                {
                    return false;
                }
                m_Trans = null;
                return ExecutingCreateInternalViews(objSubLedger.MasterTypeId, iCompanyId, ref strErrorMsg);
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The credit-limit tab of the account master (or of the sub-ledger master): its rows
        /// (muCore_Account_CreditLimit_Details / muCore_SubLedger_CreditLimit_Details, as the credit
        /// management reads them) hold the FA tag (iCLFATag, linked to the FA tag master), the
        /// credit limit (fCLCreditLimit) and the credit days (iCLCreditDays).
        /// </summary>
        public bool CreateCreditLimitTabInAccountMaster(ref string strErrorMsg, int iCompanyId, bool bSubLedger)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            try
            {
                int iMasterTypeId = bSubLedger
                    ? Convert.ToInt32(ParameterizedSql.Scalar(m_db, null, "select isnull(max(iMasterTypeId),0) from cCore_MasterDef where sModule = 'Core' and sMasterName = 'SubLedger'"))
                    : (int)MasterType.Account;
                if (iMasterTypeId <= 0)
                {
                    strErrorMsg = "Sub ledger master not found";
                    return false;
                }
                int iFATagMaster = Convert.ToInt32(ParameterizedSql.Scalar(m_db, null, string.Format("select isnull(max(iValue),0) from cCore_PreferenceVal{0} where iCategory = @p0 and iFieldId = 0", FConvert.GetSuffix(iCompanyId)),
                    (int)Focus.TranSettings.DataStructs.PreferenceCategories.StartUp));
                ExtraField[] arrFields =
                {
                    new ExtraField { FieldName = "iCLFATag", FieldCaption = "FA Tag", DataTypeId = 12, LinkMasterId = iFATagMaster },
                    new ExtraField { FieldName = "fCLCreditLimit", FieldCaption = "Credit Limit", DataTypeId = (int)DataType.Amount },
                    new ExtraField { FieldName = "iCLCreditDays", FieldCaption = "Credit Days", DataTypeId = (int)Focus.TranSettings.DataStructs.ExtraFieldType.Int }
                };
                foreach (ExtraField objField in arrFields)
                {
                    objField.MasterTypeId = iMasterTypeId;
                    objField.TabCaption = "Credit Limit";
                    objField.TableType = true;
                    objField.Alias = objField.FieldCaption;
                    if (!CreateExtraField(objField, ref strErrorMsg, iCompanyId))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Quotes a table name as a SQL identifier (brackets, closing ones doubled).
        /// </summary>
        private static string QuoteCustomizationTable(string strName)
        {
            return "[" + (strName ?? "").Replace("]", "]]") + "]";
        }
    }
}
