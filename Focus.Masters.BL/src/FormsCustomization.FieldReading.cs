/*
 * Loads form-field definitions from the database into FormFields objects. It reads either every
 * field of one table or one field by id, and builds the rule tree for a field. GetFields and
 * GetFormField each build a SQL string, open a reader on the shared m_db and map each row column
 * by column. For each field they then run further lookups: filter criteria, auto-number increment
 * parts when the behaviour is 5, and language details. GetFormField also loads external modules,
 * rules and the field mapping. GetFormField creates m_db when it is missing, while GetFields needs
 * it already set. The three methods signal failure by returning null, and when an exception is
 * caught they put its message into strErrorMsg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Masters.DataStructs;
using Focus.DatabaseFactory;

namespace Focus.Masters.BL
{
    /// <summary>
    /// To do the  forms customisation in Focus. 
    /// </summary>
    public partial class FormsCustomization
    {

        /// <summary>
        /// To get the fields information of a form.
        /// </summary>
        /// <param name="iTableId">To filter the fields which are only belongs to this table</param>
        /// <param name="iViewId">not used here. So write anything else like 0 or -1</param>
        /// <param name="iLanguageId">Based on this language value the caption and font info can be retrived</param>
        /// <param name="strErrorMsg"></param>
        /// <returns>List of FormFields type array </returns>
        private FormFields[] GetFields(int iTableId, int iViewId, int iLanguageId, int iCompanyId, ref string strErrorMsg)
        {
            // dbCommand is declared outside the try so that the finally block can still reach it
            // after an exception. It is reassigned for each increment query, so it ends up holding
            // the last command created.
            DbCommand dbCommand=null;

            // Rows are added in the order the query returns them, which is iFieldOrder order. The
            // list is only turned into an array once every row has been read without an exception.
            List<FormFields> FieldsGetFields = new List<FormFields>();
            // Everything from building the query to the last language lookup runs inside this try.
            // A failure at any point, in the main query or in any per-field lookup, ends the whole
            // call with null.
            try
            {

                // Placeholder {0} is the table id, {2} the requested language and {3} m_iAtlLang;
                // {1} is filled with iViewId but never appears in the text. Both language joins
                // are inner joins, so a field with no caption row in either language is left out
                // of the result.
                string strQuery = string.Format(@" Select   cCore_FormFields.iFieldId,cCore_FormFields.sFieldName,
                                                    ML.sCaption,AL.sCaption as Alias, cCore_Fields.iDataTypeId, cCore_FormFields.iMaxSize ,isnull(cCore_FormFields.sDefaultValue, '') sDefaultValue, 
                                                    cCore_FormFields.iDisplayControlType,cCore_FormFields.bDefault, cCore_FormFields.bMandatory,isnull(cCore_FormFields.bMandatoryinRevision,0) bMandatoryinRevision ,
                                                    isnull(cCore_FormFields.sExternalTableName,'') sExternalTableName, 
                                                    isnull(cCore_FormFields.sExternalValueMember,'') sExternalValueMember, 
                                                    isnull(cCore_FormFields.sExternalDisplayMember,'')  sExternalDisplayMember, 
                                                    ISNULL(cCore_FormFields.sMandatoryFields,'')sMandatoryFields,
                                                    cCore_FormFields.sVariableName, cCore_FormFields.sToolTip,  cCore_FormFields.sBannerText,
                                                    cCore_FormFields.sRegularExpression, cCore_FormFields.sErrorMessage, 
                                                    ISNULL(cCore_FormFields.iFieldOrder,0)iFieldOrder,
                                                    cCore_FormFields.bReadOnly, cCore_FormFields.bInformationField, cCore_FormFields.bHidden, 
                                                    cCore_FormFields.bSpellCheck,cCore_FormFields.bAuditTrial,cCore_FormFields.bNotAvailableForReports,
                                                    cCore_FormFields.bMergeField, cCore_FormFields.bMassUpdate,cCore_FormFields.bIncludeInQuickCreate,
                                                    cCore_FormFields.bCannotBeExported,cCore_FormFields.bCannotBeImported,cCore_FormFields.iBehaviour,
                                                    isnull(cCore_FormFields.bWordWrap,0)bWordWrap, cCore_FormFields.iScrollBar, 	cCore_FormFields.dMaximumValue,
                                                    cCore_FormFields.dMinimumValue,
                                                    isnull(cCore_FormFields.iCharacterCasing,0)iCharacterCasing,
                                                    isnull(cCore_FormFields.iTextAlign,0)iTextAlign,
                                                    cCore_FormFields.biFont, isnull(cCore_FormFields.sBackColor,'')sBackColor,
                                                    isnull(cCore_FormFields.bExternalModuleAttached,0) as bExternalModuleAttachedOnField,
                                                    isnull( cCore_FormFields.bRuleAttached,0) as bRuleAttachedOnField,
                                                    isnull(cCore_FormFields.bExternalModuleAttached,0) as bExternalModuleAttachedOnViewField, 
                                                    isnull(cCore_FormFields.bRuleAttached,0) as bRuleAttachedOnViewField,
                                                    cCore_FormFields.bInternalStdField,cCore_FormFields.bSendAlert,cCore_FormFields.iNoOfDays,cCore_FormFields.iRecurrenceType,
                                                    cCore_FormFields.iAlertType,cCore_FormFields.iTemplateId,cCore_FormTabs.iFormId as iFormTypeId, isNull(cCore_FormFields.iLinkTypeId,0) as iLinkTypeId
                                                    from cCore_FormFields  WITH (READUNCOMMITTED) 
                                                    inner join cCore_FormLanguage ML   WITH (READUNCOMMITTED) on ML.iLinkId =cCore_FormFields.iFieldId and ML.iLinkTypeId=2 and ML.iLanguageId={2}
													inner join cCore_FormLanguage AL   WITH (READUNCOMMITTED) on AL.iLinkId =cCore_FormFields.iFieldId and AL.iLinkTypeId=2 and AL.iLanguageId={3}
                                                    inner join cCore_Fields   WITH (READUNCOMMITTED) on cCore_Fields.iFieldId =cCore_FormFields.iFieldId
                                                    --inner join cCore_FormViewFields   WITH (READUNCOMMITTED) on  cCore_FormFields.iFieldId =cCore_FormViewFields.iFieldId
                                                    inner join cCore_FormTables   WITH (READUNCOMMITTED) on cCore_FormFields.iTableId=cCore_FormTables.iTableId
                                                    inner join cCore_FormTabs   WITH (READUNCOMMITTED) on cCore_FormTables.iTabId= cCore_FormTabs.iTabId
                                                    where cCore_FormFields.iTableId= {0} order by iFieldOrder", iTableId.ToString(), iViewId.ToString(), iLanguageId.ToString(), m_iAtlLang);

                // GetFields never creates m_db itself, so the instance must already hold a
                // database. If m_db is null, this call throws, the catch runs, and the method
                // returns null with the exception text in strErrorMsg.
                dbCommand = m_db.GetSqlStringCommand(strQuery);
                // The using block disposes the reader when the loop ends or when an exception
                // leaves it. Every nested increment reader is opened and disposed inside one turn
                // of this loop.
                using (IDataReader rea = m_db.ExecuteReader(dbCommand))
                {
                    // Each call to Read moves to the next field row. A table with no fields skips
                    // the loop entirely and reaches the final return with an empty list.
                    while (rea.Read())
                    {

                        // A new FormFields is created for each row, so any property this loop does
                        // not set keeps the type's default for that field.
                        FormFields frmFld = new FormFields();
                        // Convert.ToInt32 throws on DBNull. A row without a field id would
                        // therefore fail the whole call rather than being skipped.
                        frmFld.FieldId = Convert.ToInt32(rea["iFieldId"]);

                        // Filter criteria are looked up only for positive ids. For zero or
                        // negative ids FilterCriteria keeps its default value.
                        if (frmFld.FieldId > 0)
                        {
                            frmFld.FilterCriteria = GetFilterCriteria(frmFld.FieldId);
                        }

                        // iFormTypeId comes from cCore_FormTabs.iFormId, reached through the
                        // field's table and that table's tab. This gives the form that owns the
                        // field's table.
                        frmFld.FormId = Convert.ToInt32(rea["iFormTypeId"]);
                        frmFld.FieldName = Convert.ToString(rea["sFieldName"]);
                        // The caption is taken from the ML join, which uses the language passed in
                        // as iLanguageId.
                        frmFld.FieldCaption = Convert.ToString(rea["sCaption"]);
                        // The audit columns iCreatedBy and iModifiedBy always get DataTypeId 0,
                        // whatever cCore_Fields says, so later type checks such as the date-alert
                        // test never match them.
                        if (frmFld.FieldName == "iCreatedBy" || frmFld.FieldName == "iModifiedBy") frmFld.DataTypeId = 0;
                        else
                            frmFld.DataTypeId = Convert.ToInt32(rea["iDataTypeId"]);
                        // The columns read with Convert.ToInt32 or Convert.ToBoolean are not
                        // wrapped in isnull in this query. A null in any of them throws
                        // InvalidCastException, and the method returns null.
                        frmFld.MaxSize = Convert.ToInt32(rea["iMaxSize"]);
                        frmFld.DisplayControlId = Convert.ToInt32(rea["iDisplayControlType"]);
                        frmFld.IsDefault = Convert.ToBoolean(rea["bDefault"]);
                        frmFld.IsMandatory = Convert.ToBoolean(rea["bMandatory"]);
                        frmFld.MandatoryRevision = Convert.ToBoolean(rea["bMandatoryinRevision"]);
                        // sMandatoryFields is wrapped in ISNULL in the query, so a missing value
                        // becomes an empty string here.
                        frmFld.MandatoryFields = Convert.ToString(rea["sMandatoryFields"]);
                        frmFld.Variable = Convert.ToString(rea["sVariableName"]);
                        frmFld.ToolTip = Convert.ToString(rea["sToolTip"]);
                        frmFld.BannerText = Convert.ToString(rea["sBannerText"]);
                        frmFld.RegularExpression = Convert.ToString(rea["sRegularExpression"]);
                        frmFld.ErrorMessage = Convert.ToString(rea["sErrorMessage"]);
                        // iLinkTypeId is wrapped in isNull in the SQL, so a field with no link
                        // type gets linkMasterID 0 rather than an exception.
                        frmFld.linkMasterID = Convert.ToInt32(rea["iLinkTypeId"]);
                        frmFld.TableName = Convert.ToString(rea["sExternalTableName"]);
                        // For data types 3, 4 and 5 the stored default is rewritten as integer
                        // text. For every other type the default is kept as text; the SQL has
                        // already turned null into an empty string.
                        if ((new List<int> { 3, 4, 5 }).Contains(frmFld.DataTypeId))
                        {
                            int defVal;
                            // The query already wraps sDefaultValue in isnull, so this DBNull
                            // branch and the empty-string branch below both lead to a default of
                            // "0".
                            if (rea["sDefaultValue"] == System.DBNull.Value)
                            {
                                defVal = 0;
                            }
                            else if (Convert.ToString(rea["sDefaultValue"]) == "")
                            {
                                defVal = 0;
                            }
                            else
                            {
                                // A non-empty default is parsed as an integer. For example, "007"
                                // becomes 7 and is stored back as "7". A non-numeric default such
                                // as "abc" throws FormatException, and the whole call returns
                                // null.
                                defVal = Convert.ToInt32(rea["sDefaultValue"] == DBNull.Value ? (object)0 : (object)rea["sDefaultValue"]);
                            }
                            // DefaultValue is always a string, even after it has been normalised
                            // to an integer.
                            frmFld.DefaultValue = defVal.ToString();
                        }
                        else frmFld.DefaultValue = Convert.ToString(rea["sDefaultValue"]);
                        // iFieldOrder is wrapped in ISNULL in the query, so a field with no order
                        // counts as 0, both here and in the ORDER BY.
                        frmFld.FieldOrder = Convert.ToInt32(rea["iFieldOrder"]);
                        frmFld.ReadOnly = Convert.ToBoolean(rea["bReadOnly"]);
                        frmFld.InformationField = Convert.ToBoolean(rea["bInformationField"]);
                        frmFld.IsHidden = Convert.ToBoolean(rea["bHidden"]);
                        frmFld.SpellCheck = Convert.ToBoolean(rea["bSpellCheck"]);
                        frmFld.AuditTrial = Convert.ToBoolean(rea["bAuditTrial"]);
                        frmFld.NotAvailableForReports = Convert.ToBoolean(rea["bNotAvailableForReports"]);
                        frmFld.CannotBeExported = Convert.ToBoolean(rea["bCannotBeExported"]);
                        frmFld.CannotBeImported = Convert.ToBoolean(rea["bCannotBeImported"]);
                        // Behaviour must be read before the check below, because its value decides
                        // whether the increment query runs for this row.
                        frmFld.Behaviour = Convert.ToInt32(rea["iBehaviour"]);
                        // Auto-numbered fields (behaviour 5) run one extra query per row while the
                        // outer reader is still open. dbCommand is reassigned here, so the finally
                        // block only sees the last command created.
                        if (frmFld.Behaviour == 5)
                        {
                            // get increment information
                            List<FieldIncrement> lstIncrement = new List<FieldIncrement>();
                            // FieldId is an int, so the formatted query holds only its digits.
                            // This query has no ORDER BY, so the parts come back in the server's
                            // order; each part carries its own Sequence value.
                            string strIncrmnt = string.Format(@"select iFieldId,iSeq,iType,iTypeID,sValue,iStartPos,iNumChars from 
                                                         dbo.cCore_FormFieldsIncrement With (ReadUncommitted)  where iFieldId={0}", frmFld.FieldId);
                            dbCommand = m_db.GetSqlStringCommand(strIncrmnt);
                            // The inner reader is disposed at the end of this using block, before
                            // the outer loop moves on to the next field.
                            using (IDataReader incmntRea = m_db.ExecuteReader(dbCommand))
                            {

                                while (incmntRea.Read())
                                {
                                    // Convert.ToByte throws OverflowException for values outside 0
                                    // to 255. A Sequence, Type, StartPosition or NumberOfChars of
                                    // 300 would fail the whole call. TypeID and OldFieldID are
                                    // both filled from iTypeId.
                                    FieldIncrement fieldIncrmnt = new FieldIncrement
                                    {
                                        FieldID = Convert.ToInt32(incmntRea["iFieldId"]),
                                        Sequence = Convert.ToByte(incmntRea["iSeq"]),
                                        Type = Convert.ToByte(incmntRea["iType"]),
                                        TypeID = Convert.ToInt32(incmntRea["iTypeId"]),
                                        Value = Convert.ToString(incmntRea["sValue"]),
                                        StartPosition = Convert.ToByte(incmntRea["iStartPos"]),
                                        NumberOfChars = Convert.ToByte(incmntRea["iNumChars"]),
                                        OldFieldID = Convert.ToInt32(incmntRea["iTypeId"])
                                    };
                                    lstIncrement.Add(fieldIncrmnt);
                                }
                                // An auto-numbered field with no increment rows gets an empty
                                // array, not null.
                                frmFld.FieldIncrement = lstIncrement.ToArray();
                            }
                        }
                        // bWordWrap, iCharacterCasing and iTextAlign are wrapped in isnull in this
                        // query, so they come through as 0 when empty. dMinimumValue,
                        // dMaximumValue and iScrollBar are not wrapped, so null values in those
                        // columns throw.
                        frmFld.WordWrap = Convert.ToBoolean(rea["bWordWrap"]);
                        frmFld.ScrollBar = Convert.ToByte(rea["iScrollBar"]);
                        frmFld.MinVal = Convert.ToDouble(rea["dMinimumValue"]);
                        frmFld.MaxVal = Convert.ToDouble(rea["dMaximumValue"]);
                        frmFld.CharacterCasing = Convert.ToInt32(rea["iCharacterCasing"]);
                        frmFld.TextAlign = Convert.ToInt32(rea["iTextAlign"]);
                        // The "as" cast gives null for DBNull, so a field with no stored font has
                        // Font null, not an empty array.
                        frmFld.Font = rea["biFont"] as byte[];
                        // sBackColor is wrapped in isnull in the query, so a field with no colour
                        // gets an empty string.
                        frmFld.BackColor = Convert.ToString(rea["sBackColor"]);
                        // Both attached flags are wrapped in isnull in the query, so missing
                        // values read as false. In this method the flags are only stored; no
                        // external modules or rules are loaded.
                        frmFld.ExternalModuleAttachedOnField = Convert.ToBoolean(rea["bExternalModuleAttachedOnField"]);
                        frmFld.RuleAttachedOnField = Convert.ToBoolean(rea["bRuleAttachedOnField"]);
         
                        // Alert settings are read only for data types 4, 17, 18 and 19. For all
                        // other types these properties keep the defaults of a new FormFields.
                        if (frmFld.DataTypeId == 4 || frmFld.DataTypeId == 17 || frmFld.DataTypeId == 18 || frmFld.DataTypeId == 19)
                        {
                            // A null bSendAlert counts as false; the null check must come first,
                            // because Convert.ToBoolean throws on DBNull.
                            frmFld.SendDateAlert = (rea["bSendAlert"] != DBNull.Value) && Convert.ToBoolean(rea["bSendAlert"]);
                            // A null value for the number of days becomes 0, the same as the other
                            // alert columns.
                            frmFld.NoOfDays = rea["iNoOfDays"] == DBNull.Value ? 0 : Convert.ToInt32(rea["iNoOfDays"]);
                            // The int is cast to short unchecked, so values outside the short
                            // range wrap instead of throwing; for example, 40000 becomes -25536.
                            frmFld.AlertRecurrenceType = rea["iRecurrenceType"] == DBNull.Value ? (short)0 : (short)Convert.ToInt32(rea["iRecurrenceType"]);
                            frmFld.AlertType = rea["iAlertType"] == DBNull.Value ? (short)0 : (short)Convert.ToInt32(rea["iAlertType"]);
                            // A null template id becomes 0. It is read with Convert.ToInt32, so
                            // unlike the two short casts above, it does not wrap.
                            frmFld.TemplateId = rea["iTemplateId"] == DBNull.Value ? 0 : Convert.ToInt32(rea["iTemplateId"]);

                        }
                        // bInternalStdField is not wrapped in isnull, so a null here throws and
                        // the call returns null.
                        frmFld.InternalStdField = Convert.ToBoolean(rea["bInternalStdField"]);

                        // Language details use link type 2, the same link type as the caption
                        // joins above.
                        frmFld.LanguageDtls = getLanguageDtls(2, frmFld.FieldId, iCompanyId, ref strErrorMsg);
                        // A field is added only after all of its lookups have finished. When an
                        // exception occurs, the catch drops the whole list, including the rows
                        // already added.
                        FieldsGetFields.Add(frmFld);
                    }

                }

            }
            catch (Exception ex)
            {
                // Any exception, including one from a single bad row, gives null instead of the
                // rows read so far. Callers must check for null and read strErrorMsg.
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                // The reader's using block has already run. This closes a connection left open on
                // the last command, and only if there is one.
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == ConnectionState.Open)
                    dbCommand.Connection.Close();
            }
            // A table with no matching fields gives an empty array, not null.
            return FieldsGetFields.ToArray();

        }

        /// <summary>
        /// To get a field infomation
        /// </summary>
        /// <param name="iFieldId">Used to get that particular field</param>
        /// <param name="iLanguageId">Used to get caption in that particular language</param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public FormFields GetFormField(int iFieldId, int iLanguageId, int iCompanyId, ref string strErrorMsg)
        {
            // m_db is created on first use for iCompanyId, so this method also works when the
            // instance has no database yet.
            if (m_db == null)
            {
                // m_db is created only when it is null. Once set, it is kept for later calls on
                // this instance, even if those calls pass a different iCompanyId.
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }

            // As in GetFields, the command is declared outside the try so the finally block can
            // close its connection. Here too it ends up holding the last command created.
            DbCommand dbCommand=null;
            // If no row matches, this default instance is returned with FieldId 0, not null. A
            // null return therefore means an error, and FieldId 0 means the field was not found.
            FormFields frmFld = new FormFields();
            // Any exception from the query, the mapping or the nested lookups returns null. Rows
            // that are found but only partly filled are never returned.
            try
            {
                // Here the caption comes from cCore_Fields and only Alias comes from the language
                // table. The tabs join is inner, so a field whose table has no tab row is not
                // found.
                string strField = string.Format(@"declare @iLang int
                                                    set @iLang={1}
                                                    declare @iFieldId int
                                                    set @iFieldId={0}

                                                    Select   cCore_FormFields.iFieldId
                                                   -- , cCore_FormViewFields.iFieldViewId--need
                                                    , cCore_FormFields.sFieldName
                                                    , cCore_Fields.sCaption
                                                    , cCore_FormLanguage.sCaption as Alias--need
                                                    , cCore_Fields.iDataTypeId
                                                    , cCore_FormFields.iMaxSize 
                                                    , cCore_FormFields.sDefaultValue
                                                    , cCore_FormFields.iDisplayControlType
                                                    , cCore_FormFields.bDefault
                                                    , cCore_FormFields.bMandatory
                                                    , isnull(cCore_FormFields.iLinkTypeId,0) iLinkTypeId
                                                    ,isnull(cCore_FormFields.iLinkType,0) iLinkType
                                                    , cCore_FormFields.sMandatoryFields
                                                    ,isnull(cCore_FormFields.bMandatoryinRevision,0) bMandatoryinRevision
                                                    , isnull(cCore_FormFields.sExternalTableName,'') sExternalTableName
                                                    , isnull(cCore_FormFields.sExternalValueMember,'') sExternalValueMember
                                                    , isnull(cCore_FormFields.sExternalDisplayMember,'') sExternalDisplayMember
                                                    ,cCore_FormFields.sFormula
                                                    , cCore_FormFields.sVariableName
                                                    , cCore_FormFields.sToolTip
                                                    , cCore_FormFields.sBannerText
                                                    , cCore_FormFields.sRegularExpression
                                                    , cCore_FormFields.sErrorMessage
                                                    , ISNULL(cCore_FormFields.iFieldOrder,0)iFieldOrder
                                                    , cCore_FormFields.bReadOnly
                                                    , cCore_FormFields.bInformationField
                                                    , cCore_FormFields.bHidden
                                                    , cCore_FormFields.bSpellCheck
                                                    , cCore_FormFields.bAuditTrial
                                                    , cCore_FormFields.bNotAvailableForReports
                                                    , cCore_FormFields.bIncludeInQuickCreate
                                                    , cCore_FormFields.bCannotBeExported
                                                    , cCore_FormFields.bCannotBeImported
                                                    , cCore_FormFields.iBehaviour
                                                    , cCore_FormFields.bWordWrap
                                                    , cCore_FormFields.iScrollBar
                                                    , cCore_FormFields.dMaximumValue
                                                    , cCore_FormFields.dMinimumValue
                                                    , cCore_FormFields.iCharacterCasing
                                                    , cCore_FormFields.iTextAlign
                                                    , cCore_FormFields.biFont
                                                    , cCore_FormFields.sBackColor
                                                    , isnull(cCore_FormFields.bExternalModuleAttached,0) as bExternalModuleAttachedOnField
                                                    , isnull( cCore_FormFields.bRuleAttached,0) as bRuleAttachedOnField
                                                    , cCore_FormFields.bInternalStdField,cCore_FormFields.bSendAlert,
                                                    cCore_FormFields.iNoOfDays,cCore_FormFields.iRecurrenceType,
                                                    cCore_FormFields.iAlertType,cCore_FormFields.iTemplateId,
                                                    cCore_FormTabs.iFormId as iFormTypeId, IsNull(cCore_FormFields.iUserOrRoleSelectionFlag,0) iUserOrRoleSelectionFlag,
                                                    IsNull(cCore_FormFields.sUserOrRoleId,'') sUserOrRoleId
	                                                    from cCore_FormFields  WITH (READUNCOMMITTED) 
	                                                    inner join cCore_FormLanguage   WITH (READUNCOMMITTED) on cCore_FormLanguage.iLinkId =cCore_FormFields.iFieldId and cCore_FormLanguage.iLinkTypeId=2 and iLanguageId=@iLang
	                                                    inner join cCore_Fields   WITH (READUNCOMMITTED) on cCore_Fields.iFieldId =cCore_FormFields.iFieldId
	                                                   -- inner join cCore_FormViewFields   WITH (READUNCOMMITTED) on  cCore_FormFields.iFieldId =cCore_FormViewFields.iFieldId
	                                                    left outer join (Select sTableName,cCore_FormTabs.iTabId,cCore_FormTabs.iFormId from cCore_FormTables   WITH (READUNCOMMITTED) 
	                                                    inner join cCore_FormTabs   WITH (READUNCOMMITTED) on cCore_FormTables.iTabId= cCore_FormTabs.iTabId)
	                                                    FormTables on cCore_FormFields.iLinkTypeId=FormTables.iFormId
	                                                    inner join cCore_FormTables   WITH (READUNCOMMITTED) on cCore_FormFields.iTableId=cCore_FormTables.iTableId
	                                                    inner join cCore_FormTabs   WITH (READUNCOMMITTED) on cCore_FormTables.iTabId= cCore_FormTabs.iTabId
	                                                    where cCore_FormFields.iFieldId =@iFieldId  order by iFieldOrder", iFieldId,iLanguageId.ToString());

                // The field id is formatted straight into the declare block, and the language is
                // formatted from its string form. The command holds the whole batch as one text
                // command.
                dbCommand = m_db.GetSqlStringCommand(strField);
                using (IDataReader rea = m_db.ExecuteReader(dbCommand))
                {
                    // Only the first row is used. If the joins produce more than one row for the
                    // field, the rest are ignored.
                    if (rea.Read())
                    {
                        // From here on, frmFld is filled in place. If an exception is thrown
                        // partway through, the catch returns null and the partly filled object is
                        // dropped.
                        frmFld.FieldId = Convert.ToInt32(rea["iFieldId"]);

                        if (frmFld.FieldId > 0)
                        {
                            // As in GetFields, filter criteria are loaded only for positive ids.
                            frmFld.FilterCriteria = GetFilterCriteria(frmFld.FieldId);
                        }

                        // The form id comes from the tab of the field's own table, through the
                        // inner joins, not from the left-joined FormTables set.
                        frmFld.FormId = Convert.ToInt32(rea["iFormTypeId"]);
                        // ToString on DBNull gives an empty string, so null text columns become ""
                        // here instead of throwing.
                        frmFld.FieldName = rea["sFieldName"].ToString();
                        frmFld.FieldCaption = rea["sCaption"].ToString();
                        // The audit columns get DataTypeId 0 here as well, so the alert block
                        // below never runs for them.
                        if (frmFld.FieldName == "iCreatedBy" || frmFld.FieldName == "iModifiedBy") frmFld.DataTypeId = 0;
                        else
                            frmFld.DataTypeId = Convert.ToInt32(rea["iDataTypeId"]);
                        // In this query, iMaxSize, iDisplayControlType and the b-flags are not
                        // wrapped in isnull. A null in any of them throws, and the method returns
                        // null.
                        frmFld.MaxSize = Convert.ToInt32(rea["iMaxSize"]);
                        frmFld.DisplayControlId = Convert.ToInt32(rea["iDisplayControlType"]);
                        frmFld.IsDefault = Convert.ToBoolean(rea["bDefault"]);
                        frmFld.IsMandatory = Convert.ToBoolean(rea["bMandatory"]);
                        frmFld.MandatoryRevision = Convert.ToBoolean(rea["bMandatoryinRevision"]);
                        // iLinkType and iLinkTypeId are wrapped in isnull in the SQL, so both are
                        // 0 when empty. GetFields does not read LinkType or LinkTypeId.
                        frmFld.LinkType = Convert.ToInt32(rea["iLinkType"]);
                        frmFld.LinkTypeId = Convert.ToInt32(rea["iLinkTypeId"]);
                        frmFld.MandatoryFields = rea["sMandatoryFields"].ToString();
                        // sFormula is selected only in this query. Fields loaded through GetFields
                        // keep the default sFormula.
                        frmFld.sFormula = rea["sFormula"].ToString();
                        frmFld.Variable = rea["sVariableName"].ToString();
                        frmFld.ToolTip = rea["sToolTip"].ToString();
                        frmFld.BannerText = rea["sBannerText"].ToString();
                        frmFld.RegularExpression = rea["sRegularExpression"].ToString();
                        frmFld.ErrorMessage = rea["sErrorMessage"].ToString();
                        // In this method the default value is kept as text for every data type.
                        frmFld.DefaultValue = rea["sDefaultValue"].ToString();
                        frmFld.FieldOrder = Convert.ToInt32(rea["iFieldOrder"]);
                        frmFld.ReadOnly = Convert.ToBoolean(rea["bReadOnly"]);
                        frmFld.InformationField = Convert.ToBoolean(rea["bInformationField"]);
                        frmFld.IsHidden = Convert.ToBoolean(rea["bHidden"]);
                        frmFld.SpellCheck = Convert.ToBoolean(rea["bSpellCheck"]);
                        frmFld.AuditTrial = Convert.ToBoolean(rea["bAuditTrial"]);
                        frmFld.NotAvailableForReports = Convert.ToBoolean(rea["bNotAvailableForReports"]);
                        frmFld.CannotBeExported = Convert.ToBoolean(rea["bCannotBeExported"]);
                        frmFld.CannotBeImported = Convert.ToBoolean(rea["bCannotBeImported"]);
                        // Behaviour is read before the increment check below, just as in
                        // GetFields.
                        frmFld.Behaviour = Convert.ToInt32(rea["iBehaviour"]);
                        // Convert.ToInt16 throws OverflowException outside -32768..32767, and the
                        // catch then turns that into a null result.
                        frmFld.UserOrRoleSelectionFlag = Convert.ToInt16(rea["iUserOrRoleSelectionFlag"]);
                        // sUserOrRoleId is wrapped in IsNull in the SQL, so it is an empty string
                        // when nothing is stored.
                        frmFld.UserOrRoleIdVals = Convert.ToString(rea["sUserOrRoleId"]);
                        if (frmFld.Behaviour == 5)
                        {
                            // get increment information
                            List<FieldIncrement> lstIncrement = new List<FieldIncrement>();
                            // This is the same increment query as in GetFields, built from the
                            // field id that was just read.
                            string strIncrmnt = string.Format(@"select iFieldId,iSeq,iType,iTypeID,sValue,iStartPos,iNumChars from 
                                                         dbo.cCore_FormFieldsIncrement With (ReadUncommitted)  where iFieldId={0}", frmFld.FieldId);
                            dbCommand = m_db.GetSqlStringCommand(strIncrmnt);
                            using (IDataReader incmntRea = m_db.ExecuteReader(dbCommand))
                            {

                                while (incmntRea.Read())
                                {
                                    // Byte conversions here throw outside 0 to 255, and that ends
                                    // the call with null. TypeID and OldFieldID both take iTypeId.
                                    FieldIncrement fieldIncrmnt = new FieldIncrement
                                    {
                                        FieldID = Convert.ToInt32(incmntRea["iFieldId"]),
                                        Sequence = Convert.ToByte(incmntRea["iSeq"]),
                                        Type = Convert.ToByte(incmntRea["iType"]),
                                        TypeID = Convert.ToInt32(incmntRea["iTypeId"]),
                                        Value = incmntRea["sValue"].ToString(),
                                        StartPosition = Convert.ToByte(incmntRea["iStartPos"]),
                                        NumberOfChars = Convert.ToByte(incmntRea["iNumChars"]),
                                        OldFieldID = Convert.ToInt32(incmntRea["iTypeId"])
                                    };
                                    lstIncrement.Add(fieldIncrmnt);
                                }
                                // The increment parts are set only when the behaviour is 5.
                                // Otherwise FieldIncrement keeps its default.
                                frmFld.FieldIncrement = lstIncrement.ToArray();
                            }
                        }
                        // Unlike GetFields, this query does not wrap bWordWrap, iCharacterCasing
                        // or iTextAlign in isnull. A null in any of them throws
                        // InvalidCastException, and the call returns null.
                        frmFld.WordWrap = Convert.ToBoolean(rea["bWordWrap"]);
                        frmFld.ScrollBar = Convert.ToByte(rea["iScrollBar"]);
                        frmFld.MinVal = Convert.ToDouble(rea["dMinimumValue"]);
                        frmFld.MaxVal = Convert.ToDouble(rea["dMaximumValue"]);
                        frmFld.CharacterCasing = Convert.ToInt32(rea["iCharacterCasing"]);
                        frmFld.TextAlign = Convert.ToInt32(rea["iTextAlign"]);
                        // The "as" cast turns a null font into a null Font, just as in GetFields.
                        frmFld.Font = rea["biFont"] as byte[];
                        // A null background colour becomes an empty string, because ToString is
                        // called on DBNull.
                        frmFld.BackColor = rea["sBackColor"].ToString();
                        frmFld.ExternalModuleAttachedOnField = Convert.ToBoolean(rea["bExternalModuleAttachedOnField"]);
                        // External modules are fetched only when the flag is set. Otherwise
                        // ExternalModules keeps its default.
                        if (frmFld.ExternalModuleAttachedOnField)
                        {
                            // Any message from GetExternalModules is written through the same
                            // strErrorMsg reference. It can replace an earlier message even when
                            // this method goes on to return the field.
                            frmFld.ExternalModules = GetExternalModules(10, frmFld.FieldId, 3, 0, iCompanyId, ref strErrorMsg, ExModType.Core);
                        }
                        frmFld.RuleAttachedOnField = Convert.ToBoolean(rea["bRuleAttachedOnField"]);
                        // Rules are fetched only when the flag is set. GetRule can return null
                        // both when there are no rules and on error.
                        if (frmFld.RuleAttachedOnField)
                        {
                            // iFieldId is passed here rather than frmFld.FieldId. The two are
                            // equal, because the query filters on iFieldId.
                            frmFld.Rules = GetRule(10, iFieldId, 3, 0, ref strErrorMsg);
                        }
                        // As in GetFields, alert settings are read only for data types 4, 17, 18
                        // and 19. Nulls become 0 or false.
                        if (frmFld.DataTypeId == 4 || frmFld.DataTypeId == 17 || frmFld.DataTypeId == 18 || frmFld.DataTypeId == 19)
                        {
                            frmFld.SendDateAlert = (rea["bSendAlert"] != DBNull.Value) && Convert.ToBoolean(rea["bSendAlert"]);
                            frmFld.NoOfDays = rea["iNoOfDays"] == DBNull.Value ? 0 : Convert.ToInt32(rea["iNoOfDays"]);
                            // The int is cast to short without a range check, so a value such as
                            // 40000 wraps to -25536 rather than throwing.
                            frmFld.AlertRecurrenceType = rea["iRecurrenceType"] == DBNull.Value ? (short)0 : (short)Convert.ToInt32(rea["iRecurrenceType"]);
                            frmFld.AlertType = rea["iAlertType"] == DBNull.Value ? (short)0 : (short)Convert.ToInt32(rea["iAlertType"]);
                            frmFld.TemplateId = rea["iTemplateId"] == DBNull.Value ? 0 : Convert.ToInt32(rea["iTemplateId"]);

                        }
                        frmFld.InternalStdField = Convert.ToBoolean(rea["bInternalStdField"]);

                        // Language details use link type 2, matching the caption join in the
                        // query.
                        frmFld.LanguageDtls = getLanguageDtls(2, frmFld.FieldId, iCompanyId, ref strErrorMsg);
                        // The field mapping is loaded last, after all other properties are filled.
                        frmFld.FieldMap = getFromexmapping(0, frmFld.FieldId, iCompanyId, ref strErrorMsg);
                    }
                    
                }

            }
            catch (Exception ex)
            {
                // Only the exception message is kept. The exception type and stack trace are
                // dropped.
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                // Closes the connection of the last command used, if it is still open, on both the
                // success and the error path.
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == ConnectionState.Open)
                    dbCommand.Connection.Close();
            }
                // When no row matches, the default object is returned with FieldId 0.
                return frmFld;
            
        }

        /// <summary>
        /// Returns null when no rule is found and also when any step fails. Only strErrorMsg tells
        /// the two apart.
        /// </summary>
        private Rules[] GetRule(int iLinkTypeField, int iFieldId, int iLinkTypeViewField, int iFieldViewId, ref string strErrorMsg)
        {
            // This empty list is replaced straight away by the result of GetRuleList. It only
            // serves as the initial value of the variable.
            List<Rules> lstRule = new List<Rules>();
            try
            {
                // GetRuleList receives the same four link arguments. If it returns null, reading
                // Count below throws inside the try, and the call returns null.
                lstRule = GetRuleList(iLinkTypeField, iFieldId, iLinkTypeViewField, iFieldViewId, ref strErrorMsg);
                // A field with no rules gets null, not an empty array, and strErrorMsg is left as
                // GetRuleList set it.
                if (lstRule.Count == 0)
                    return null;
                // Each rule is filled in place, so the objects in the returned array are the same
                // ones that GetRuleList produced.
                for (int i = 0; i < lstRule.Count; i++)
                {
                    // Each rule gets its body, and each body entry then needs three more lookups
                    // by RuleConditionId, so the number of queries grows with the total number of
                    // body entries.
                    lstRule[i].RuleBody = GetRuleBody(Convert.ToInt32(lstRule[i].RuleId), ref strErrorMsg);
                    // If GetRuleBody gives null, reading Length throws inside the try, and the
                    // whole call returns null.
                    for (int j = 0; j < lstRule[i].RuleBody.Length; j++)
                    {
                        // All three lookups run for a body entry before any of them is checked,
                        // and each one is keyed by the same RuleConditionId.
                        lstRule[i].RuleBody[j].RuleCondition = GetRuleCondition(lstRule[i].RuleBody[j].RuleConditionId, ref strErrorMsg);
                        lstRule[i].RuleBody[j].RuleFormatting = GetRuleFormatting(lstRule[i].RuleBody[j].RuleConditionId, ref strErrorMsg);
                        lstRule[i].RuleBody[j].RuleAlertBody = GetRuleAlertBody(lstRule[i].RuleBody[j].RuleConditionId, ref strErrorMsg);
                        // A null from any of the three lookups drops every rule built so far and
                        // makes the whole call return null.
                        if (lstRule[i].RuleBody[j].RuleCondition == null || lstRule[i].RuleBody[j].RuleFormatting == null || lstRule[i].RuleBody[j].RuleAlertBody == null)
                            return null;
                    }
                }
            }
            catch (Exception excpFrmFld)
            {
                // An exception anywhere in the loops, including a null RuleBody, is caught here
                // and gives null with its message.
                strErrorMsg = excpFrmFld.Message;
                return null;
            }
            // The array is returned only when every rule and every body entry has its condition,
            // formatting and alert body.
            return lstRule.ToArray();
        }

    }
}
