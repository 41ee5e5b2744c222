/*
 * Writes and reads the form-customisation metadata behind a form's fields, tabs, rules, unique
 * constraints, external modules, field mappings and filter criteria, and adds each new field as a
 * column to the form's table. Every write runs through the shared m_db database and, for most
 * helpers, the shared m_Trans transaction. The entry points that own a transaction (SaveField,
 * SaveTab, SaveRules, AddUniqueConstraints) open their own connection at read-uncommitted
 * isolation and commit only when every step succeeded. Failures are reported as false or 0
 * together with the text in a ref error string, never as a thrown exception, except where
 * SaveRules lets one pass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Masters.BL
{
    /// <summary>
    /// The private helpers of the form customisation that its pieces (018) call and no piece
    /// holds: a field's save (its cCore_Fields/cCore_FormFields rows, captions, the column in the
    /// form's table and revision table, increments, filters, mappings, rules, external modules),
    /// the import's updates of a form, tab and field, tabs and their order, rules, unique
    /// constraints, external modules, the external-module mappings and the filter criteria.
    /// </summary>
    public partial class FormsCustomization
    {
        /// <summary>
        /// Adds a field to a form table in its own transaction (UpdateRevisionFlag calls it with
        /// none open). Failure is reported through strErrorMsg, which the caller checks.
        /// </summary>
        private bool SaveField(ref AddFormField objAddField, ref string strErrorMsg, int iCompanyId)
        {
            // m_db is created lazily from the company id and then reused by every later helper in
            // this class for the life of the instance.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            // SaveImportField points m_Trans at the new transaction so that the mapping, rule and
            // external-module helpers join it; the caller's value is kept here and put back in the
            // finally block.
            DbTransaction objOldTrans = m_Trans;
            using (DbConnection objCon = m_db.CreateConnection())
            {
                objCon.Open();
                // A fresh connection and transaction belong to this call alone, so the field rows,
                // the altered table column and its dependants are committed or rolled back
                // together.
                DbTransaction objTrans = objCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                try
                {
                    string strError = "";
                    // A true result is not enough on its own: any text left in strError is also
                    // treated as a failure, so a step that reported a message rolls back the whole
                    // field.
                    bool bSaved = SaveImportField(ref objAddField, ref strError, iCompanyId, objTrans);
                    if (!bSaved || strError.Trim().Length > 0)
                    {
                        objTrans.Rollback();
                        // When the helper gave no text, for example when it returned false without
                        // a message, the caller still gets a non-empty strErrorMsg, because
                        // strErrorMsg is what it checks.
                        strErrorMsg = strError.Trim().Length > 0 ? strError : "Field not saved";
                        return false;
                    }
                    objTrans.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    // Any exception, including one thrown by Commit itself, rolls back and hands
                    // only the exception text to the caller.
                    objTrans.Rollback();
                    strErrorMsg = ex.Message;
                    return false;
                }
                finally
                {
                    // Without this restore, m_Trans would still hold the transaction that was just
                    // committed or rolled back, and later helpers that read m_Trans would run
                    // against a finished transaction.
                    m_Trans = objOldTrans;
                }
            }
        }

        /// <summary>
        /// Adds a field to a form table inside the caller's transaction: the field rows, its
        /// captions, the column in the table (and in the revision table when the form keeps
        /// revisions), then its increments, filters, mappings, rules and external modules, and the
        /// form's internal views. The new field id is written back into the field.
        /// </summary>
        private bool SaveImportField(ref AddFormField objAddField, ref string strErrorMsg, int iCompanyId, DbTransaction objTrans)
        {
            // The field itself is changed in place: it receives the new FieldId, and its
            // field-owned mappings receive that id too, so the caller sees the saved ids
            // afterwards.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            FormFields objField = objAddField.FieldsDetails;
            try
            {
                // Setting m_Trans is what puts AddFieldMap, AddRules and AddExternalModule inside
                // objTrans. It is left set on return, and SaveField is the one that restores the
                // caller's value.
                m_Trans = objTrans;
                // One batch does all the table work. It finds the table name and the form through
                // the table's tab, then stops with 0 before inserting anything when the table
                // already has a field of that name. Otherwise the new id is the highest id at or
                // above 300001 plus one, with 300000 used when none exists: with no such rows the
                // id is 300001, and after 300004 it is 300005. Each supported language gets a
                // caption row holding the default caption. The batch ends by returning the new id.
                string strQuery = @"declare @iFieldId int, @iFormTypeId int, @sTableName varchar(200), @bAllowRevision bit, @DataType varchar(50), @Query nvarchar(max)
select @sTableName = T.sTableName, @iFormTypeId = TB.iFormId from cCore_FormTables T inner join cCore_FormTabs TB on T.iTabId = TB.iTabId where T.iTableId = @iTableId
select @bAllowRevision = isnull(bAllowRevision, 0) from cCore_FormDef where iFormTypeId = @iFormTypeId
if exists (select * from cCore_FormFields where iTableId = @iTableId and sFieldName = @sFieldName)
begin
    select 0
    return
end
select @iFieldId = isnull(max(iFieldId), 300000) + 1 from cCore_Fields where iFieldId >= 300001
insert into cCore_Fields (iFieldId, sCaption, iDataTypeId, iModuleType) values (@iFieldId, @sCaption, @iDataTypeId, 17)
insert into cCore_FormFields (iFieldId, iTableId, sFieldName, iMaxSize, sDefaultValue, iDisplayControlType, bDefault, dMinimumValue, dMaximumValue,
    sToolTip, sBannerText, sRegularExpression, sErrorMessage, iLinkTypeId, sExternalTableName, sExternalValueMember, sExternalDisplayMember, sMandatoryFields,
    sVariableName, bHidden, bReadOnly, bMandatory, bMandatoryinRevision, bInformationField, bSpellCheck, bAuditTrial, bNotAvailableForReports, bMergeField,
    bMassUpdate, bIncludeInQuickCreate, bCannotBeExported, bCannotBeImported, iFieldOrder, iBehaviour, bWordWrap, iScrollBar, iCharacterCasing, iTextAlign,
    biFont, sBackColor, bExternalModuleAttached, bRuleAttached, iLinkType, bSendAlert, iNoOfDays, iRecurrenceType, iAlertType, iTemplateId, sFormula,
    iUserOrRoleSelectionFlag, sUserOrRoleId, bInternalStdField)
values (@iFieldId, @iTableId, @sFieldName, @iMaxSize, @sDefaultValue, @iDisplayControlType, @bDefault, @dMinimumValue, @dMaximumValue,
    @sToolTip, @sBannerText, @sRegularExpression, @sErrorMessage, @iLinkTypeId, @sExternalTableName, @sExternalValueMember, @sExternalDisplayMember, @sMandatoryFields,
    @sVariableName, @bHidden, @bReadOnly, @bMandatory, @bMandatoryinRevision, @bInformationField, @bSpellCheck, @bAuditTrial, @bNotAvailableForReports, 0,
    0, 0, @bCannotBeExported, @bCannotBeImported, @iFieldOrder, @iBehaviour, @bWordWrap, @iScrollBar, @iCharacterCasing, @iTextAlign,
    @biFont, @sBackColor, @bExternalModuleAttached, @bRuleAttached, @iLinkType, @bSendAlert, @iNoOfDays, @iRecurrenceType, @iAlertType, @iTemplateId, @sFormula,
    @iUserOrRoleSelectionFlag, @sUserOrRoleId, @bInternalStdField)
insert into cCore_FormLanguage (iLinkTypeId, iLinkId, iLanguageId, sCaption) select 2, @iFieldId, iLanguageId, @sCaption from cCore_LanguageSupported
if @iDataTypeId in (0, 8) set @DataType = ' nvarchar(' + cast(case when @iMaxSize > 0 then @iMaxSize else 50 end as varchar(15)) + ') '
else if @iDataTypeId in (1, 4, 5, 9, 12, 14, 17, 18, 19, 21) set @DataType = ' int '
else if @iDataTypeId = 2 set @DataType = ' bit '
else if @iDataTypeId in (3, 13) set @DataType = ' bigint '
else if @iDataTypeId = 6 set @DataType = ' [decimal] (28, ' + cast(@iMaxSize as varchar(15)) + ') '
else if @iDataTypeId in (7, 10) set @DataType = ' varbinary(max) '
else if @iDataTypeId = 11 set @DataType = ' timestamp '
else if @iDataTypeId = 15 set @DataType = ' smallint '
else if @iDataTypeId = 16 set @DataType = ' tinyint '
else set @DataType = ' nvarchar(100) '
if not exists (select * from sys.columns where object_id = object_id(@sTableName) and name = @sFieldName)
begin
    set @Query = 'alter table ' + quotename(@sTableName) + ' add ' + quotename(@sFieldName) + @DataType + ' null'
    exec (@Query)
end
declare @sRevisionTableName varchar(200)
set @sRevisionTableName = 'sr' + substring(@sTableName, 2, len(@sTableName))
if @bAllowRevision = 1 and exists (select * from sys.tables where name = @sRevisionTableName)
    and not exists (select * from sys.columns where object_id = object_id(@sRevisionTableName) and name = @sFieldName)
begin
    set @Query = 'alter table ' + quotename(@sRevisionTableName) + ' add ' + quotename(@sFieldName) + @DataType + ' null'
    exec (@Query)
end
select @iFieldId";
                DbCommand dbCmd = m_db.GetSqlStringCommand(strQuery);
                // A timeout of 0 means no limit, because the batch may alter a large table and its
                // revision table.
                dbCmd.CommandTimeout = 0;
                // The table id decides which physical table and form are used; the form's
                // bAllowRevision, read as 0 when null, decides whether the revision table gets the
                // column as well.
                m_db.AddInParameter(dbCmd, "@iTableId", DbType.Int32, objAddField.TableId);
                // The field name becomes the column name in both tables. It is bracketed with
                // quotename, and the ALTER is skipped when sys.columns already lists a column of
                // that name, so an existing column is kept and only the metadata rows are added.
                m_db.AddInParameter(dbCmd, "@sFieldName", DbType.String, objField.FieldName ?? "");
                m_db.AddInParameter(dbCmd, "@sCaption", DbType.String, objField.FieldCaption ?? "");
                // The SQL type of the new column follows this id: 0 or 8 gives nvarchar, 2 bit, 3
                // or 13 bigint, 6 decimal, 7 or 10 varbinary(max), 11 timestamp, 15 smallint, 16
                // tinyint, the listed ids int, and any other id nvarchar(100).
                m_db.AddInParameter(dbCmd, "@iDataTypeId", DbType.Int32, objField.DataTypeId);
                // Max size sets the nvarchar length, with 50 used when it is 0 or less, so type 0
                // with size 0 gives nvarchar(50). For type 6 it is the decimal scale, so size 4
                // gives decimal(28, 4).
                m_db.AddInParameter(dbCmd, "@iMaxSize", DbType.Int32, objField.MaxSize);
                m_db.AddInParameter(dbCmd, "@sDefaultValue", DbType.String, objField.DefaultValue ?? "");
                m_db.AddInParameter(dbCmd, "@iDisplayControlType", DbType.Int32, objField.DisplayControlId);
                m_db.AddInParameter(dbCmd, "@bDefault", DbType.Boolean, objField.IsDefault);
                // The revision table name is 'sr' followed by the table name without its first
                // character, so a table tOrders gives srOrders. The column is added there only
                // when that table exists and lacks the column.
                m_db.AddInParameter(dbCmd, "@dMinimumValue", DbType.Double, objField.MinVal);
                m_db.AddInParameter(dbCmd, "@dMaximumValue", DbType.Double, objField.MaxVal);
                m_db.AddInParameter(dbCmd, "@sToolTip", DbType.String, objField.ToolTip ?? "");
                m_db.AddInParameter(dbCmd, "@sBannerText", DbType.String, objField.BannerText ?? "");
                m_db.AddInParameter(dbCmd, "@sRegularExpression", DbType.String, objField.RegularExpression ?? "");
                m_db.AddInParameter(dbCmd, "@sErrorMessage", DbType.String, objField.ErrorMessage ?? "");
                m_db.AddInParameter(dbCmd, "@iLinkTypeId", DbType.Int32, objField.LinkTypeId);
                m_db.AddInParameter(dbCmd, "@sExternalTableName", DbType.String, objField.ExternalTableName ?? "");
                m_db.AddInParameter(dbCmd, "@sExternalValueMember", DbType.String, objField.ValueMember ?? "");
                m_db.AddInParameter(dbCmd, "@sExternalDisplayMember", DbType.String, objField.DisplayMenmber ?? "");
                m_db.AddInParameter(dbCmd, "@sMandatoryFields", DbType.String, objField.MandatoryFields ?? "");
                m_db.AddInParameter(dbCmd, "@sVariableName", DbType.String, objField.Variable ?? "");
                m_db.AddInParameter(dbCmd, "@bHidden", DbType.Boolean, objField.IsHidden);
                m_db.AddInParameter(dbCmd, "@bReadOnly", DbType.Boolean, objField.ReadOnly);
                m_db.AddInParameter(dbCmd, "@bMandatory", DbType.Boolean, objField.IsMandatory);
                m_db.AddInParameter(dbCmd, "@bMandatoryinRevision", DbType.Boolean, objField.MandatoryRevision);
                m_db.AddInParameter(dbCmd, "@bInformationField", DbType.Boolean, objField.InformationField);
                m_db.AddInParameter(dbCmd, "@bSpellCheck", DbType.Boolean, objField.SpellCheck);
                m_db.AddInParameter(dbCmd, "@bAuditTrial", DbType.Boolean, objField.AuditTrial);
                // bMergeField, bMassUpdate and bIncludeInQuickCreate are not parameters: the
                // insert always writes 0 to those three columns.
                m_db.AddInParameter(dbCmd, "@bNotAvailableForReports", DbType.Boolean, objField.NotAvailableForReports);
                m_db.AddInParameter(dbCmd, "@bCannotBeExported", DbType.Boolean, objField.CannotBeExported);
                m_db.AddInParameter(dbCmd, "@bCannotBeImported", DbType.Boolean, objField.CannotBeImported);
                m_db.AddInParameter(dbCmd, "@iFieldOrder", DbType.Int32, objField.FieldOrder);
                m_db.AddInParameter(dbCmd, "@iBehaviour", DbType.Int32, objField.Behaviour);
                m_db.AddInParameter(dbCmd, "@bWordWrap", DbType.Boolean, objField.WordWrap);
                m_db.AddInParameter(dbCmd, "@iScrollBar", DbType.Int32, (int)objField.ScrollBar);
                m_db.AddInParameter(dbCmd, "@iCharacterCasing", DbType.Int32, objField.CharacterCasing);
                m_db.AddInParameter(dbCmd, "@iTextAlign", DbType.Int32, objField.TextAlign);
                // A missing font or back colour is stored as NULL rather than as an empty value.
                m_db.AddInParameter(dbCmd, "@biFont", DbType.Binary, objField.Font == null ? (object)DBNull.Value : objField.Font);
                m_db.AddInParameter(dbCmd, "@sBackColor", DbType.String, string.IsNullOrEmpty(objField.BackColor) ? (object)DBNull.Value : objField.BackColor);
                m_db.AddInParameter(dbCmd, "@bExternalModuleAttached", DbType.Boolean, objField.ExternalModuleAttachedOnField);
                m_db.AddInParameter(dbCmd, "@bRuleAttached", DbType.Boolean, objField.RuleAttachedOnField);
                m_db.AddInParameter(dbCmd, "@iLinkType", DbType.Int32, objField.LinkType);
                m_db.AddInParameter(dbCmd, "@bSendAlert", DbType.Boolean, objField.SendDateAlert);
                m_db.AddInParameter(dbCmd, "@iNoOfDays", DbType.Int32, objField.NoOfDays);
                m_db.AddInParameter(dbCmd, "@iRecurrenceType", DbType.Int16, objField.AlertRecurrenceType);
                m_db.AddInParameter(dbCmd, "@iAlertType", DbType.Int16, objField.AlertType);
                m_db.AddInParameter(dbCmd, "@iTemplateId", DbType.Int32, objField.TemplateId);
                m_db.AddInParameter(dbCmd, "@sFormula", DbType.String, objField.sFormula ?? "");
                m_db.AddInParameter(dbCmd, "@iUserOrRoleSelectionFlag", DbType.Int16, objField.UserOrRoleSelectionFlag);
                m_db.AddInParameter(dbCmd, "@sUserOrRoleId", DbType.String, objField.UserOrRoleIdVals ?? "");
                m_db.AddInParameter(dbCmd, "@bInternalStdField", DbType.Boolean, objField.InternalStdField);
                // A result of 0 or less means the batch ended at the duplicate-name check, before
                // any row or column was written.
                int iFieldId = ParameterizedSql.ToInt(m_db.ExecuteScalar(dbCmd, objTrans));
                if (iFieldId <= 0)
                {
                    // The message is appended to whatever is already in strErrorMsg, so an import
                    // can collect one line per rejected field.
                    strErrorMsg = strErrorMsg + Environment.NewLine + "Field '" + objField.FieldName + "' already exists";
                    return false;
                }
                // Both the field object and m_iCurrentFieldID carry the new id from here on.
                objField.FieldId = iFieldId;
                m_iCurrentFieldID = iFieldId;

                // The imported or given captions of other languages replace the default caption.
                if (objField.LanguageDtls != null)
                {
                    // Only languages that already have a row, which the batch created for each
                    // supported language, are updated; an entry with an empty caption keeps the
                    // default caption.
                    foreach (FormLanguageDtls objLang in objField.LanguageDtls)
                    {
                        if (objLang == null || string.IsNullOrEmpty(objLang.Caption))
                            continue;
                        ParameterizedSql.Execute(m_db, objTrans, "update cCore_FormLanguage set sCaption = @p0 where iLinkTypeId = 2 and iLinkId = @p1 and iLanguageId = @p2",
                            objLang.Caption, iFieldId, objLang.LanguageId);
                    }
                }
                // Behaviour 5 is auto-numbering: its parts in cCore_FormFieldsIncrement, as UpdateField writes them.
                if (objField.Behaviour == 5 && objField.FieldIncrement != null)
                {
                    foreach (FieldIncrement objInc in objField.FieldIncrement)
                    {
                        // Sequence, type, start position and character count are cast to int
                        // before they are stored, and a null value is written as an empty string.
                        ParameterizedSql.Execute(m_db, objTrans, "INSERT INTO cCore_FormFieldsIncrement (iFieldId,iSeq,iType,iTypeID,sValue,iStartPos,iNumChars) VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6)",
                            iFieldId, (int)objInc.Sequence, (int)objInc.Type, objInc.TypeID, objInc.Value ?? "", (int)objInc.StartPosition, (int)objInc.NumberOfChars);
                    }
                }
                // The filter criteria are written with the new field id before the mappings; a
                // false result leaves SaveField to roll back everything written so far.
                if (!SaveFilterCriteria(objField.FilterCriteria, iFieldId, ref strErrorMsg, ref objTrans))
                {
                    return false;
                }
                if (objField.FieldMap != null && objField.FieldMap.Length > 0)
                {
                    // Only field-owned mappings (ModuleId 0) take the new field id. AddFieldMap
                    // keys those by FieldId, so without this step they would be written under the
                    // id the import carried. Mappings of a module keep their own FieldId.
                    foreach (FormsExMapping objMap in objField.FieldMap)
                    {
                        if (objMap != null && objMap.ModuleId == 0)
                            objMap.FieldId = iFieldId;
                    }
                    if (!AddFieldMap(objField.FieldMap))
                        return false;
                }
                // Rules and external modules are saved only when both the data and the attached
                // flag are present; data with the flag off is ignored.
                if (objField.Rules != null && objField.RuleAttachedOnField)
                {
                    if (!AddRules(objField.Rules, iFieldId, ref strErrorMsg, true))
                        return false;
                }
                if (objField.ExternalModules != null && objField.ExternalModuleAttachedOnField)
                {
                    // The field id is the link id and 10 the link type, so any earlier external
                    // modules of type Forms with the same id and link type are replaced.
                    if (!AddExternalModule(objField.ExternalModules, iFieldId, 10, ref strErrorMsg, ExModType.Forms))
                        return false;
                }
                // The form is looked up again, within the same transaction, so that its internal
                // views can be rebuilt now that they must include the new column.
                int iFormTypeId = ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, objTrans,
                    "select TB.iFormId from cCore_FormTables T inner join cCore_FormTabs TB on T.iTabId = TB.iTabId where T.iTableId = @p0", objAddField.TableId));
                // A table whose form cannot be found (result 0 or less) skips the view rebuild
                // instead of failing.
                if (iFormTypeId > 0 && !ExecutingCreateInternalViews(iFormTypeId, iCompanyId, ref strErrorMsg))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                strErrorMsg = strErrorMsg + Environment.NewLine + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The import's update of an existing field (matched by name) inside the import's
        /// transaction: its attributes, caption and data type, and its captions per language.
        /// </summary>
        private bool UpdateImportField(FormFields objField, ref string strErrorMsg, int iLanguageId, int iAltLanguageId, int iCompanyId, DbTransaction objTrans)
        {
            try
            {
                // Only metadata is written: the cCore_FormFields attributes and the caption and
                // data type in cCore_Fields. The table column is not altered here, and flags such
                // as spell check, audit trail or revision-mandatory are left as they were.
                ParameterizedSql.Execute(m_db, objTrans, @"update cCore_FormFields set iMaxSize=@p1, sDefaultValue=@p2, iDisplayControlType=@p3, dMinimumValue=@p4, dMaximumValue=@p5,
sToolTip=@p6, sBannerText=@p7, sRegularExpression=@p8, sErrorMessage=@p9, iLinkTypeId=@p10, sExternalTableName=@p11, sExternalValueMember=@p12,
sExternalDisplayMember=@p13, sMandatoryFields=@p14, iFieldOrder=@p15, bHidden=@p16, bReadOnly=@p17, bMandatory=@p18, bInformationField=@p19,
bCannotBeExported=@p20, bCannotBeImported=@p21, iBehaviour=@p22, iLinkType=@p23, sFormula=@p24
where iFieldId=@p0
update cCore_Fields set sCaption=@p25, iDataTypeId=@p26 where iFieldId=@p0",
                    objField.FieldId, objField.MaxSize, objField.DefaultValue ?? "", objField.DisplayControlId, objField.MinVal, objField.MaxVal,
                    objField.ToolTip ?? "", objField.BannerText ?? "", objField.RegularExpression ?? "", objField.ErrorMessage ?? "", objField.LinkTypeId,
                    objField.ExternalTableName ?? "", objField.ValueMember ?? "", objField.DisplayMenmber ?? "", objField.MandatoryFields ?? "",
                    objField.FieldOrder, objField.IsHidden, objField.ReadOnly, objField.IsMandatory, objField.InformationField,
                    objField.CannotBeExported, objField.CannotBeImported, objField.Behaviour, objField.LinkType, objField.sFormula ?? "",
                    objField.FieldCaption ?? "", objField.DataTypeId);
                // Link type 2 marks field captions, the same value SaveImportField writes.
                UpdateImportCaption(2, objField.FieldId, objField.FieldCaption, objField.LanguageDtls, iLanguageId, iAltLanguageId, objTrans);
                return true;
            }
            catch (Exception ex)
            {
                strErrorMsg = strErrorMsg + Environment.NewLine + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The import's update of an existing form (matched by caption and name) inside the
        /// import's transaction: its settings in cCore_FormDef and its caption.
        /// </summary>
        private bool UpdateImportForm(FormDetail objForm, string strFormName, string strCaption, int iLanguageId, int iAltLanguageId, ref string strErrorMsg, int iCompanyId, DbTransaction objTrans)
        {
            try
            {
                // A null HTML value is stored as an empty string. The form's name is not written
                // by this update.
                ParameterizedSql.Execute(m_db, objTrans, "update cCore_FormDef set bAllowRevision=@p1, bAllowSave=@p2, bOpenFromMenu=@p3, SaveAsHTML=@p4 where iFormTypeId=@p0",
                    objForm.FormTypeId, objForm.AllowRevision, objForm.AllowSave, objForm.OpenFromMenu, objForm.HTML ?? "");
                // Link type 0 marks form captions, which take the given per-language captions when
                // the form has them.
                UpdateImportCaption(0, objForm.FormTypeId, strCaption, objForm.LanguageDtls, iLanguageId, iAltLanguageId, objTrans);
                return true;
            }
            catch (Exception ex)
            {
                strErrorMsg = strErrorMsg + Environment.NewLine + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The import's update of an existing tab (matched by caption): name, caption, hidden flag
        /// and its caption in the language.
        /// </summary>
        private bool UpdateImportTabCaption(int iTabId, string strCaption, string strName, int iLanguageId, int iAltLanguageId, ref string strErrorMsg, int iCompanyId, DbTransaction objTrans, bool bIsHidden)
        {
            try
            {
                // The tab's name and caption columns are set together; a null name or caption
                // becomes an empty string.
                ParameterizedSql.Execute(m_db, objTrans, "update cCore_FormTabs set sTabName=@p1, sCaption=@p2, IsHidden=@p3 where iTabId=@p0",
                    iTabId, strName ?? "", strCaption ?? "", bIsHidden);
                // Tabs pass no per-language captions, so the one caption is written for the
                // language and the alternate language.
                UpdateImportCaption(4, iTabId, strCaption, null, iLanguageId, iAltLanguageId, objTrans);
                return true;
            }
            catch (Exception ex)
            {
                strErrorMsg = strErrorMsg + Environment.NewLine + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// A form, field or tab caption (link type 0, 2 or 4) in cCore_FormLanguage: the given
        /// captions per language, else the caption in the language and the alternate language.
        /// </summary>
        private void UpdateImportCaption(int iLinkTypeId, int iLinkId, string strCaption, FormLanguageDtls[] arrLanguages, int iLanguageId, int iAltLanguageId, DbTransaction objTrans)
        {
            // Each pair is a language id and the caption for it; the list is built first so that
            // both sources go through the same delete-and-insert below.
            List<KeyValuePair<int, string>> lstCaptions = new List<KeyValuePair<int, string>>();
            // Given per-language captions take precedence, and strCaption is then ignored even
            // when it differs.
            if (arrLanguages != null && arrLanguages.Length > 0)
            {
                foreach (FormLanguageDtls objLang in arrLanguages)
                    if (objLang != null)
                        lstCaptions.Add(new KeyValuePair<int, string>(objLang.LanguageId, objLang.Caption));
            }
            else
            {
                // For example, language 1 with alternate 1 writes one row, while alternate 2
                // writes the same caption a second time under language 2.
                lstCaptions.Add(new KeyValuePair<int, string>(iLanguageId, strCaption));
                if (iAltLanguageId != iLanguageId)
                    lstCaptions.Add(new KeyValuePair<int, string>(iAltLanguageId, strCaption));
            }
            foreach (KeyValuePair<int, string> objCaption in lstCaptions)
            {
                // A language not listed in cCore_LanguageSupported is skipped silently. For a
                // supported one the old row is deleted before the insert, so repeated imports
                // leave exactly one caption per link and language, and a null caption is stored as
                // an empty string.
                ParameterizedSql.Execute(m_db, objTrans, @"if exists (select * from cCore_LanguageSupported where iLanguageId=@p2)
begin
delete from cCore_FormLanguage where iLinkTypeId=@p0 and iLinkId=@p1 and iLanguageId=@p2
insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption) values (@p0,@p1,@p2,@p3)
end", iLinkTypeId, iLinkId, objCaption.Key, objCaption.Value ?? "");
            }
        }

        /// <summary>
        /// Adds a tab (and its three tables) to a form in a transaction of its own, as
        /// SaveImportTab builds it. A tab name the form already has gives "Tab already exist" and
        /// 0; otherwise the new tab id, also written into iTabid.
        /// </summary>
        private int SaveTab(int iFormTypeId, string strCaption, string strName, ref int iTabid, int iTabType, ref string strErrorMsg, int iCompanyId, bool bIsHidden = false)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            // The caller's m_dbCon is kept because the tab save sets a connection of its own into
            // m_dbCon, and the finally block must put the caller's value back.
            DbConnection objOldCon = m_dbCon;
            try
            {
                using (DbConnection objCon = m_db.CreateConnection())
                {
                    objCon.Open();
                    DbTransaction objTrans = objCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    // Only the tab name is checked, and only within the same form; two forms may
                    // each have a tab of the same name.
                    if (ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, objTrans, "select count(*) from cCore_FormTabs where iFormId=@p0 and sTabName=@p1", iFormTypeId, strName ?? "")) > 0)
                    {
                        objTrans.Rollback();
                        strErrorMsg = "Tab already exist";
                        return 0;
                    }
                    string strError = "";
                    // The tab id comes back through m_iImportiTabId. Resetting it first means a
                    // tab saved earlier cannot make a failed save look successful.
                    m_iImportiTabId = 0;
                    // Failure is a false result, any error text, or no positive tab id; any one of
                    // them rolls back the tab and its tables.
                    if (!SaveImportTab(iFormTypeId, strCaption, strName, ref iTabid, iTabType, ref strError, iCompanyId, objTrans, bIsHidden) || strError.Length > 0 || m_iImportiTabId <= 0)
                    {
                        objTrans.Rollback();
                        strErrorMsg = strErrorMsg + strError;
                        return 0;
                    }
                    objTrans.Commit();
                    // On success the id is given back in two ways: through iTabid and as the
                    // return value. Every failure returns 0.
                    iTabid = m_iImportiTabId;
                    return iTabid;
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = strErrorMsg + Environment.NewLine + ex.Message;
                return 0;
            }
            finally
            {
                // SaveImportTab opens a connection of its own in m_dbCon: closed, and the caller's put back.
                if (m_dbCon != null && m_dbCon != objOldCon)
                    m_dbCon.Dispose();
                m_dbCon = objOldCon;
            }
        }

        /// <summary>
        /// A form's tab id by the tab's name (the "General" tab a new form is created with).
        /// </summary>
        private int GetTabId(int iFormTypeId, string strTabName, int iCompanyId, DbTransaction objTrans, ref string strErrorMsg)
        {
            try
            {
                // An error gives 0 and replaces strErrorMsg with the exception text rather than
                // appending to it.
                return ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, objTrans, "select iTabId from cCore_FormTabs where iFormId=@p0 and sTabName=@p1", iFormTypeId, strTabName ?? ""));
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// A tab's table id by its type (0 main, 1 rows, 2 footer).
        /// </summary>
        private int GetTableId(int iTabId, int iTableType, int iCompanyId, DbTransaction objTrans, ref string strErrorMsg)
        {
            try
            {
                // There is one table per tab and type, so the first column of the result is the
                // table's id. Errors give 0 with the message.
                return ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, objTrans, "select iTableId from cCore_FormTables where iTabId=@p0 and iTableType=@p1", iTabId, iTableType));
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Saves the tabs' new sequence under m_Trans.
        /// </summary>
        private bool TabOrderUpdate(TabsOrder[] arrTabsOrder, ref string strErrorMsg)
        {
            try
            {
                // Each entry is written separately under m_Trans, so a failure partway leaves the
                // earlier sequences in that transaction for the caller to commit or roll back.
                foreach (TabsOrder obj in arrTabsOrder)
                {
                    ParameterizedSql.Execute(m_db, m_Trans, "update dbo.cCore_FormTabs set iTabSequence=@p0 where iTabId=@p1", obj.Sequence, obj.TabId);
                }
                return true;
            }
            catch (Exception ex)
            {
                // A null array fails here as well: the foreach throws, and the exception text is
                // returned with false.
                strErrorMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Saves rules in a transaction of their own (the import calls it with no transaction);
        /// the caller's m_Trans is kept.
        /// </summary>
        private bool SaveRules(Rules[] arrRules, int iLinkTypeId, int iCompanyId, ref string strErrorMsg, int iFormTypeId)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            using (DbConnection objCon = m_db.CreateConnection())
            {
                objCon.Open();
                // The caller's m_Trans is not touched; MasterCustomization gets this transaction
                // directly, together with the form type id.
                DbTransaction objTrans = objCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                // The bIsFromImport argument is always true here. Commit happens only on a true
                // result; an exception from AddRules leaves this method without a commit.
                bool bSaved = new MasterCustomization().AddRules(m_db, objTrans, arrRules, iLinkTypeId, ref strErrorMsg, true, iFormTypeId);
                if (bSaved)
                    objTrans.Commit();
                else
                    objTrans.Rollback();
                return bSaved;
            }
        }

        /// <summary>
        /// Saves rules (cCore_Rules and their bodies, through the masters' rule procedures) under
        /// m_Trans; the caller commits or rolls back.
        /// </summary>
        private bool AddRules(Rules[] arrRules, int iLinkTypeId, ref string strErrorMsg, bool bIsFromImport)
        {
            // The form type id is always passed as 0 here, in contrast to SaveRules, and the
            // caller's m_Trans carries the work.
            return new MasterCustomization().AddRules(m_db, m_Trans, arrRules, iLinkTypeId, ref strErrorMsg, bIsFromImport, 0);
        }

        /// <summary>
        /// Deletes a rule removed in the form's rule editor under m_Trans: its conditions through
        /// pCore_DeleteRuleCondition, then the rule. 1 when deleted, 0 on failure.
        /// </summary>
        private int DeleteRuleWhileUpdating(int iRuleId, int iCompanyId, ref string strErrorMsg)
        {
            // iCompanyId is not used; m_db and m_Trans must already be set by the caller.
            return new MasterCustomization().DeleteRule(m_db, m_Trans, iRuleId, ref strErrorMsg);
        }

        /// <summary>
        /// Replaces the external modules of a form (link type 8), form view (10) or field (10) for
        /// the module type: the old rows are deleted, the array is inserted with its index as the
        /// module id (pCore_SaveExternalModule), under m_Trans when one is open.
        /// </summary>
        private bool AddExternalModule(FormsExternalModule[] arrExternalModules, int iLinkTypeId, byte iLinkType, ref string strErrorMsg, ExModType objExModType = 0)
        {
            // A transaction that has been committed or rolled back reports no connection. It is
            // then ignored, and each statement below runs on its own and commits at once.
            DbTransaction objTrans = (m_Trans != null && m_Trans.Connection != null) ? m_Trans : null;
            try
            {
                // The delete runs before the null check, so a null array clears the existing
                // modules for this link and module type. ISNULL makes rows with no module type
                // count as type 0.
                ParameterizedSql.Execute(m_db, objTrans, "delete from cCore_ExternalModule where iLinkTypeId=@p0 and iLinkType=@p1 and ISNULL(iExModType,0)=@p2",
                    iLinkTypeId, (int)iLinkType, (int)(byte)objExModType);
                if (arrExternalModules == null)
                    return true;
                // The array index becomes the module id, so with three modules they are saved as
                // 0, 1 and 2 in array order. The earlier rows were deleted, which keeps these ids
                // unique for the link.
                for (int i = 0; i < arrExternalModules.Length; i++)
                {
                    DbCommand dbcmd = m_db.GetStoredProcCommand("pCore_SaveExternalModule");
                    m_db.AddInParameter(dbcmd, "@iModuleId", DbType.Int32, i);
                    m_db.AddInParameter(dbcmd, "@iOnEvent", DbType.Int32, arrExternalModules[i].OnEvent);
                    m_db.AddInParameter(dbcmd, "@sButton", DbType.String, arrExternalModules[i].ButtonCaption);
                    m_db.AddInParameter(dbcmd, "@iModuleType", DbType.Byte, arrExternalModules[i].ModuleType);
                    m_db.AddInParameter(dbcmd, "@sModuleName", DbType.String, arrExternalModules[i].ModuleName);
                    m_db.AddInParameter(dbcmd, "@sClassName", DbType.String, arrExternalModules[i].ClassName);
                    m_db.AddInParameter(dbcmd, "@sFunctionName", DbType.String, arrExternalModules[i].FunctionName);
                    m_db.AddInParameter(dbcmd, "@iCallingOrder", DbType.Byte, arrExternalModules[i].CallingOrder);
                    m_db.AddInParameter(dbcmd, "@iLinkTypeId", DbType.Int32, iLinkTypeId);
                    m_db.AddInParameter(dbcmd, "@iLinkType", DbType.Byte, iLinkType);
                    m_db.AddInParameter(dbcmd, "@iAvailableIn", DbType.Byte, arrExternalModules[i].AvailableIn);
                    m_db.AddInParameter(dbcmd, "@iExModType", DbType.Byte, (byte)objExModType);
                    m_db.AddInParameter(dbcmd, "@iExecuteOnServer", DbType.Boolean, arrExternalModules[i].ExecuteOnServer);
                    // The procedure reports its own errors through these two in/out parameters
                    // rather than by throwing.
                    dbcmd.Parameters.Add(AddOutParameter("@iErrorNo", DbType.Int32, 0, ParameterDirection.InputOutput));
                    dbcmd.Parameters.Add(AddOutParameter("@sErrorMsg", DbType.String, "", ParameterDirection.InputOutput));
                    // With no usable transaction each procedure call commits by itself, so a
                    // failure partway leaves the earlier modules saved and the old ones already
                    // deleted.
                    if (objTrans != null)
                        m_db.ExecuteNonQuery(dbcmd, objTrans);
                    else
                        m_db.ExecuteNonQuery(dbcmd);
                    // Any error number above 0 stops the loop at that module and replaces
                    // strErrorMsg with the procedure's text.
                    if (Convert.ToInt32(m_db.GetParameterValue(dbcmd, "@iErrorNo")) > 0)
                    {
                        strErrorMsg = m_db.GetParameterValue(dbcmd, "@sErrorMsg").ToString();
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception appends its text to strErrorMsg, while a procedure error replaces
                // it.
                strErrorMsg += System.Environment.NewLine + ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The mappings in cCore_FormsExMapping of a trigger or external module (iModuleId) or of
        /// a form field (iFormFieldId); the other key is 0.
        /// </summary>
        private FormsExMapping[] getFromexmapping(int iModuleId, int iFormFieldId, int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            List<FormsExMapping> lstMapping = new List<FormsExMapping>();
            try
            {
                // The read runs outside any transaction with a read-uncommitted hint, so it can
                // see rows that an open save has not committed yet.
                DataTable dt = ParameterizedSql.Table(m_db, null, @"select iModuleId, iType, iTypeId, iFieldId, iMappingType, iMapFieldId, sValue from cCore_FormsExMapping With (ReadUncommitted)
where iModuleId=@p0 and iFormFieldId=@p1", iModuleId, iFormFieldId);
                foreach (DataRow dr in dt.Rows)
                {
                    lstMapping.Add(new FormsExMapping
                    {
                        ModuleId = ParameterizedSql.ToInt(dr["iModuleId"]),
                        Type = (byte)ParameterizedSql.ToInt(dr["iType"]),
                        TypeId = ParameterizedSql.ToInt(dr["iTypeId"]),
                        FieldId = ParameterizedSql.ToInt(dr["iFieldId"]),
                        MappingType = (byte)ParameterizedSql.ToInt(dr["iMappingType"]),
                        MapFieldId = ParameterizedSql.ToInt(dr["iMapFieldId"]),
                        Value = Convert.ToString(dr["sValue"])
                    });
                }
            }
            catch (Exception ex)
            {
                // An error returns null, while no matching rows return an empty array; callers can
                // tell the two apart.
                strErrorMsg = ex.Message;
                return null;
            }
            return lstMapping.ToArray();
        }

        /// <summary>
        /// Writes mappings into cCore_FormsExMapping under m_Trans. A mapping of a trigger or
        /// external module (ModuleId set) goes in with iFormFieldId 0 (UpdateFormInfo deletes a
        /// form's trigger rows first); a field's own mapping (ModuleId 0) replaces that field's
        /// earlier rows and is keyed by the field (iFormFieldId = FieldId), as getFromexmapping
        /// reads it back.
        /// </summary>
        private bool AddFieldMap(FormsExMapping[] arrMapping)
        {
            try
            {
                // setCleared ensures a field's old rows are deleted once per call. Two mappings
                // for field 300005 in one array both survive: the first clears and inserts, the
                // second only inserts.
                HashSet<int> setCleared = new HashSet<int>();
                foreach (FormsExMapping objMap in arrMapping)
                {
                    if (objMap == null)
                        continue;
                    // A field-owned mapping is keyed by its own field; a module's mapping always
                    // gets iFormFieldId 0.
                    int iFormFieldId = objMap.ModuleId == 0 ? objMap.FieldId : 0;
                    // Module mappings are never deleted here, so calling this twice for the same
                    // module adds its rows again.
                    if (objMap.ModuleId == 0 && setCleared.Add(iFormFieldId))
                    {
                        ParameterizedSql.Execute(m_db, m_Trans, "delete from cCore_FormsExMapping where iModuleId=0 and iFormFieldId=@p0", iFormFieldId);
                    }
                    // Type and mapping type are cast to int before they are stored, and a null
                    // value is written as an empty string.
                    ParameterizedSql.Execute(m_db, m_Trans, @"insert into cCore_FormsExMapping (iModuleId, iFormFieldId, iType, iTypeId, iFieldId, iMappingType, iMapFieldId, sValue)
values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)", objMap.ModuleId, iFormFieldId, (int)objMap.Type, objMap.TypeId, objMap.FieldId, (int)objMap.MappingType, objMap.MapFieldId, objMap.Value ?? "");
                }
                return true;
            }
            catch (Exception ex)
            {
                // The failure goes only to the log file and not into any error string, so the
                // caller sees just false.
                FConvert.LogFile("FormLogBC.txt", "AddFieldMap: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Saves a form's unique constraints and their fields in a transaction of their own:
        /// a constraint with an id is renamed, a new one inserted; its field rows are replaced.
        /// 1 when all are saved, 0 with the message otherwise.
        /// </summary>
        private int AddUniqueConstraints(UniqueConstraints[] arrUniqueConstraints, int iFormTypeId, ref string strErrorMsg)
        {
            // A null array counts as success, and nothing is read or written.
            if (arrUniqueConstraints == null)
                return 1;
            // The work runs in InTransaction's own transaction, not under m_Trans; its result is
            // the error text, and an empty string is treated as success.
            string strError = ParameterizedSql.InTransaction(m_db, objTrans =>
            {
                foreach (UniqueConstraints objConstraint in arrUniqueConstraints)
                {
                    if (objConstraint == null)
                        continue;
                    // An id is reused only when the row exists in this same form; an unknown id,
                    // or one that belongs to another form, is inserted as a new constraint
                    // instead.
                    if (objConstraint.ConstraintId > 0 && ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, objTrans,
                        "select count(*) from cCore_FormUniqueConstraints where iConstraintId=@p0 and iFormTypeId=@p1", objConstraint.ConstraintId, iFormTypeId)) > 0)
                    {
                        ParameterizedSql.Execute(m_db, objTrans, "update cCore_FormUniqueConstraints set sConstraintName=@p1, iTabId=@p2, iTableType=@p3 where iConstraintId=@p0",
                            objConstraint.ConstraintId, objConstraint.ConstraintName ?? "", objConstraint.TabId, (int)objConstraint.TableType);
                    }
                    else
                    {
                        // The new identity is written back into the constraint object, so the
                        // field rows below and the caller both use the real id.
                        objConstraint.ConstraintId = ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, objTrans,
                            "insert into cCore_FormUniqueConstraints (sConstraintName, iFormTypeId, iTabId, iTableType) values (@p0, @p1, @p2, @p3) select scope_identity()",
                            objConstraint.ConstraintName ?? "", iFormTypeId, objConstraint.TabId, (int)objConstraint.TableType));
                    }
                    // The field rows are always replaced, never merged: old rows are deleted
                    // first, so a constraint with a null field list ends up with no fields.
                    ParameterizedSql.Execute(m_db, objTrans, "delete from cCore_FormConstraintsFields where iConstraintId=@p0", objConstraint.ConstraintId);
                    if (objConstraint.ConstraintFields == null)
                        continue;
                    foreach (ConstraintFields objField in objConstraint.ConstraintFields)
                    {
                        ParameterizedSql.Execute(m_db, objTrans, "insert into cCore_FormConstraintsFields (iConstraintId, iFieldId) values (@p0, @p1)", objConstraint.ConstraintId, objField.FieldId);
                    }
                }
            });
            // The text returned by InTransaction is appended to strErrorMsg, and 0 tells the
            // caller that none of the constraints were kept.
            if (strError.Length > 0)
            {
                strErrorMsg = strErrorMsg + Environment.NewLine + strError;
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// A form's unique constraints with their fields (name and table).
        /// </summary>
        private UniqueConstraints[] GetUniqueConstraints(int iFormTypeId, ref string strErrorMsg)
        {
            try
            {
                List<UniqueConstraints> lstConstraints = new List<UniqueConstraints>();
                // One extra query per constraint reads its fields, joined through cCore_FormFields
                // to the table that holds each field.
                DataTable dt = ParameterizedSql.Table(m_db, null, "select iConstraintId, sConstraintName, iTabId, iTableType from cCore_FormUniqueConstraints With (ReadUncommitted) where iFormTypeId=@p0", iFormTypeId);
                foreach (DataRow dr in dt.Rows)
                {
                    UniqueConstraints objConstraint = new UniqueConstraints
                    {
                        ConstraintId = ParameterizedSql.ToInt(dr["iConstraintId"]),
                        ConstraintName = Convert.ToString(dr["sConstraintName"]),
                        TabId = ParameterizedSql.ToInt(dr["iTabId"]),
                        TableType = (byte)ParameterizedSql.ToInt(dr["iTableType"])
                    };
                    List<ConstraintFields> lstFields = new List<ConstraintFields>();
                    // A constraint field whose form field or table row no longer exists drops out
                    // of the inner joins and is not returned.
                    DataTable dtFields = ParameterizedSql.Table(m_db, null, @"select CF.iFieldId, FF.sFieldName, T.sTableName, T.bMainTable from cCore_FormConstraintsFields CF With (ReadUncommitted)
inner join cCore_FormFields FF With (ReadUncommitted) on CF.iFieldId = FF.iFieldId
inner join cCore_FormTables T With (ReadUncommitted) on T.iTableId = FF.iTableId where CF.iConstraintId=@p0", objConstraint.ConstraintId);
                    foreach (DataRow drField in dtFields.Rows)
                    {
                        // A NULL bMainTable is read as false.
                        lstFields.Add(new ConstraintFields
                        {
                            FieldId = ParameterizedSql.ToInt(drField["iFieldId"]),
                            FieldName = Convert.ToString(drField["sFieldName"]),
                            TableName = Convert.ToString(drField["sTableName"]),
                            IsMainTable = drField["bMainTable"] != DBNull.Value && Convert.ToBoolean(drField["bMainTable"])
                        });
                    }
                    objConstraint.ConstraintFields = lstFields.ToArray();
                    lstConstraints.Add(objConstraint);
                }
                return lstConstraints.ToArray();
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// The filter rows of a field (cCore_FormFieldsFilter, as SaveFilterCriteria writes them);
        /// null on error.
        /// </summary>
        private FilterCriteria[] GetFilterCriteria(int iFieldId)
        {
            try
            {
                List<FilterCriteria> lstCriteria = new List<FilterCriteria>();
                // Rows are returned in the order the query gives them, with no sort applied.
                DataTable dt = ParameterizedSql.Table(m_db, null, "select sFilterOnColumnName,iFilterOnColumn,iOperator,iCompareWith,iFilterField,sLinkField,iConjunction from dbo.cCore_FormFieldsFilter With (ReadUncommitted) where iFieldId=@p0", iFieldId);
                foreach (DataRow dr in dt.Rows)
                {
                    lstCriteria.Add(new FilterCriteria
                    {
                        FilterOnColumnValue = ParameterizedSql.ToInt(dr["iFilterOnColumn"]),
                        FilterOnColumn = Convert.ToString(dr["sFilterOnColumnName"]),
                        OperatorID = ParameterizedSql.ToInt(dr["iOperator"]),
                        CompareWith = ParameterizedSql.ToInt(dr["iCompareWith"]),
                        FilterFieldID = ParameterizedSql.ToInt(dr["iFilterField"]),
                        LinkField = Convert.ToString(dr["sLinkField"]),
                        Conjunction = ParameterizedSql.ToInt(dr["iConjunction"])
                    });
                }
                return lstCriteria.ToArray();
            }
            catch
            {
                // Any error is swallowed and gives null, with no message; callers must check for
                // null and not just for an empty array.
                return null;
            }
        }

        /// <summary>
        /// A stored procedure's in/out parameter; output strings get room for their text.
        /// </summary>
        private DbParameter AddOutParameter(string strParamName, DbType dbtType, object objValue, ParameterDirection pdDirection)
        {
            // The parameter comes from m_db's provider factory, so it matches the provider that
            // runs the command.
            DbParameter dbParam = m_db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = strParamName;
            dbParam.DbType = dbtType;
            dbParam.Value = objValue;
            // A string output needs a size to carry text back; 1000 characters is reserved only
            // for @sErrorMsg, and other names keep the provider's default size.
            if (strParamName == "@sErrorMsg")
                dbParam.Size = 1000;
            dbParam.Direction = pdDirection;
            return dbParam;
        }
    }
}
