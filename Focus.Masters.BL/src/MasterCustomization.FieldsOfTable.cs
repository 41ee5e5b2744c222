/*
 * Loads the field definitions of one master table as laid out in one view, and returns them as
 * Fields objects sorted by field order. A single joined query supplies each field's metadata, its
 * caption in the requested language, an alias caption in the alternate language held in
 * m_iAtlLang, its data type, a default value that can be overridden per view, and the linked
 * master table. Each row is then completed through other methods of the class (GetFilterCriteria,
 * getMandatoryValues, getLanguageDtls). Fields with increment behaviour also get their segments
 * from a second query. Failures are not thrown: the caller gets null and the message in
 * strErrorMsg. Shared instance state read here is m_db, m_iAtlLang, m_iYearId and
 * m_IsFromMasterExport.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections.Generic;
using Focus.Masters.DataStructs;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using Focus.Common.BL;

namespace Focus.Masters.BL
{
public partial class MasterCustomization
    {
        /// <summary>
        /// Returns the fields of table iTableId that appear in view iViewId. Captions are in
        /// iLanguageId. iCompanyId is passed on to the mandatory-value and language-detail lookups.
        /// On any exception it returns null and sets strErrorMsg; with no matching rows it returns
        /// an empty array.
        /// </summary>
        private Fields[] GetFields(int iTableId, int iViewId, int iLanguageId, int iCompanyId, ref string strErrorMsg)
        {
            // Kept outside the try so the finally block can reach the connection of the command
            // last created.
            DbCommand cmd = null;
            List<Fields> _fldsAy = new List<Fields>();
            try
            {

                // The placeholders are {0} table, {1} view, {2} caption language and {3} alias
                // language. Because the joins are inner joins, a field is dropped if it has no
                // view-field row for this view or lacks a caption row in either language. A
                // non-zero iLinkMasterId replaces the stored external lookup with the linked
                // master's main table: 'v' plus its table name (main table T gives vT), value
                // column iMasterId and display column sName. Otherwise the stored names are used,
                // with null read as ''. The view-level sDefaultValue wins over the field-level
                // one.
                string sSql = string.Format(@" Select   cCore_MasterFields.iFieldId,cCore_MasterViewFields.iFieldViewId, cCore_MasterFields.sFieldName,
                                                    ML.sCaption,AL.sCaption as Alias, cCore_Fields.iDataTypeId, cCore_MasterFields.iMaxSize ,isnull(cCore_MasterViewFields.sDefaultValue, cCore_MasterFields.sDefaultValue) sDefaultValue, 
                                                    cCore_MasterFields.iDisplayControlType,cCore_MasterFields.bDefault, cCore_MasterFields.bMandatory,isnull(cCore_MasterFields.bMandatoryinRevision,0) bMandatoryinRevision ,
                                                    isnull(cCore_MasterFields.iLinkMasterId,0) iLinkMasterId, 
                                                    case when isnull(cCore_MasterFields.iLinkMasterId,0) =0 then isnull(cCore_MasterFields.sExternalTableName,'') else
                                                    'v'+MasterTables.sTableName end sExternalTableName, 
                                                    case when isnull(cCore_MasterFields.iLinkMasterId,0) =0 then isnull(cCore_MasterFields.sExternalValueMember,'') else
                                                    'iMasterId' end sExternalValueMember, 
                                                    case when isnull(cCore_MasterFields.iLinkMasterId,0) =0 then isnull(cCore_MasterFields.sExternalDisplayMember,'') else
                                                    'sName' end sExternalDisplayMember, 
                                                    ISNULL(cCore_MasterFields.sMandatoryFields,'')sMandatoryFields,
                                                    cCore_MasterFields.sFilterCondition, 
                                                    cCore_MasterFields.sVariableName, cCore_MasterFields.sToolTip,  cCore_MasterFields.sBannerText,
                                                    cCore_MasterFields.sRegularExpression, cCore_MasterFields.sErrorMessage, 
                                                    ISNULL(cCore_MasterFields.iFieldOrder,0)iFieldOrder,
                                                    cCore_MasterFields.bReadOnly, cCore_MasterFields.bInformationField,cCore_MasterFields.bCopyfromParent, 
                                                    cCore_MasterFields.bHidden, cCore_MasterFields.bHiddenInGroup,cCore_MasterFields.bMandatoryInGroup,
                                                    cCore_MasterFields.bSpellCheck,cCore_MasterFields.bAuditTrial,cCore_MasterFields.bNotAvailableForReports,
                                                    cCore_MasterFields.bMergeField, cCore_MasterFields.bMassUpdate,cCore_MasterFields.bIncludeInQuickCreate,
                                                    cCore_MasterFields.bCannotBeExported,cCore_MasterFields.bCannotBeImported,cCore_MasterFields.iBehaviour,
                                                    isnull(cCore_MasterFields.bWordWrap,0)bWordWrap, cCore_MasterFields.iScrollBar, 	cCore_MasterFields.dMaximumValue,
                                                    cCore_MasterFields.dMinimumValue,
                                                    isnull(cCore_MasterFields.iColumnSpan,0)iColumnSpan,isnull(cCore_MasterFields.iRowSpan,0)iRowSpan, isnull(cCore_MasterFields.iCharacterCasing,0)iCharacterCasing,
                                                    isnull(cCore_MasterFields.iTextAlign,0)iTextAlign,
                                                    cCore_MasterFields.biFont, isnull(cCore_MasterFields.sBackColor,'')sBackColor,
                                                    isnull(cCore_MasterFields.bExternalModuleAttached,0) as bExternalModuleAttachedOnField,
                                                    isnull( cCore_MasterFields.bRuleAttached,0) as bRuleAttachedOnField,
                                                    isnull(cCore_MasterFields.bExternalModuleAttached,0) as bExternalModuleAttachedOnViewField, 
                                                    isnull(cCore_MasterFields.bRuleAttached,0) as bRuleAttachedOnViewField,isnull(cCore_MasterFields.iIntervalValue,0) as iIntervalValue,
                                                    cCore_MasterFields.bInternalStdField,cCore_MasterTabs.iMasterId as iMasterTypeId,isnull(cCore_MasterFields.bAllowAsParameter,0) as bAllowAsParameter,isnull(cCore_MasterFields.bPartOfDeliveryAddress,0) as bPartOfDeliveryAddress,
                                                    isnull(cCore_MasterFields.bPartOfBillingAddress,0) as bPartOfBillingAddress,isnull(cCore_MasterFields.iIncludeGroup,0) as iIncludeGroup,isnull(bAvailableinCustomerPortal,0)bAvailableinCustomerPortal,
                                                    isnull(bEditableinCustomerPortal,0)bEditableinCustomerPortal, isnull(bDonotAllowSearch,0) bDonotAllowSearch,
                                                    isNull(bSendAlert,0) bSendAlert, IsNull(iNoOfDays,0) iNoOfDays, IsNull(iRecurrenceType,0) iRecurrenceType,
                                                    isNull(iAlertType,0) iAlertType, isNull(iTemplateId,0) iTemplateId,isNull(iUserOrRoleSelectionFlag,0)iUserOrRoleSelectionFlag,isNull(iUserOrRoleId,0)iUserOrRoleId
                                                    from cCore_MasterFields  WITH (READUNCOMMITTED) 
                                                    inner join cCore_MasterLanguage ML   WITH (READUNCOMMITTED) on ML.iLinkId =cCore_MasterFields.iFieldId and ML.iLinkTypeId=2 and ML.iLanguageId={2}
													inner join cCore_MasterLanguage AL   WITH (READUNCOMMITTED) on AL.iLinkId =cCore_MasterFields.iFieldId and AL.iLinkTypeId=2 and AL.iLanguageId={3}
                                                    inner join cCore_Fields   WITH (READUNCOMMITTED) on cCore_Fields.iFieldId =cCore_MasterFields.iFieldId
                                                    inner join cCore_MasterViewFields   WITH (READUNCOMMITTED) on  cCore_MasterFields.iFieldId =cCore_MasterViewFields.iFieldId
                                                    left outer join (Select sTableName,cCore_MasterTabs.iTabId,cCore_MasterTabs.iMasterId from cCore_MasterTables   WITH (READUNCOMMITTED) 
                                                    inner join cCore_MasterTabs   WITH (READUNCOMMITTED) on cCore_MasterTables.iTabId= cCore_MasterTabs.iTabId
                                                    where cCore_MasterTables.bMainTable=1)
                                                    MasterTables on cCore_MasterFields.iLinkMasterId=MasterTables.iMasterId
                                                    inner join cCore_MasterTables   WITH (READUNCOMMITTED) on cCore_MasterFields.iTableId=cCore_MasterTables.iTableId
                                                    inner join cCore_MasterTabs   WITH (READUNCOMMITTED) on cCore_MasterTables.iTabId= cCore_MasterTabs.iTabId
                                                    where cCore_MasterFields.iTableId= {0} AND cCore_MasterViewFields.iViewId= {1} order by iFieldOrder", iTableId.ToString(), iViewId.ToString(), iLanguageId.ToString(), m_iAtlLang);


                 // The reader sits in a using block, so it is disposed even when a conversion
                 // below throws.
                 cmd = m_db.GetSqlStringCommand(sSql);
                using (IDataReader dr = m_db.ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        Fields _fld = new Fields();
                        _fld.FieldId = Convert.ToInt32(dr["iFieldId"]);
						// Filter criteria are fetched only for positive field ids. Other rows
						// leave FilterCriteria at its default.
						if(_fld.FieldId > 0)
                        {
							_fld.FilterCriteria = GetFilterCriteria(_fld.FieldId);
						}
                        _fld.FieldViewId = Convert.ToInt32(dr["iFieldViewId"]);
                        _fld.MasterTypeId = Convert.ToInt32(dr["iMasterTypeId"]);
                        _fld.FieldName = Convert.ToString(dr["sFieldName"]);
                        _fld.FieldCaption = Convert.ToString(dr["sCaption"]);
                        // The creator and modifier columns are always given data type 0, whatever
                        // cCore_Fields holds for them.
                        if (_fld.FieldName == "iCreatedBy" || _fld.FieldName == "iModifiedBy")
                            _fld.DataTypeId = 0;
                        else
                            _fld.DataTypeId = Convert.ToInt32(dr["iDataTypeId"]);
                        _fld.MaxSize = Convert.ToInt32(dr["iMaxSize"]);
                        _fld.DisplayControlId = Convert.ToInt32(dr["iDisplayControlType"]);
                        _fld.IsDefault = Convert.ToBoolean(dr["bDefault"]);
                        _fld.IsMandatory = Convert.ToBoolean(dr["bMandatory"]);
                        _fld.MandatoryRevision = Convert.ToBoolean(dr["bMandatoryinRevision"]);
                        _fld.LinkMasterId = Convert.ToInt32(dr["iLinkMasterId"]);
                        _fld.LinkMaster = Convert.ToString(dr["sExternalTableName"]);
                        // A linked table name ending in "_0" gets the current year id put in. With
                        // m_iYearId 5, for example, "Tbl_0" becomes "Tbl_5". An empty name is left
                        // as is.
                        if (_fld.LinkMaster?.Length > 0)
                        {
                            if (_fld.LinkMaster.EndsWith("_0"))
                            {
                                _fld.LinkMaster = _fld.LinkMaster.Replace("_0", "_" + m_iYearId);
                            }
                        }
                        _fld.LinkValueField = Convert.ToString(dr["sExternalValueMember"]);
                        _fld.LinkDisplayField = Convert.ToString(dr["sExternalDisplayMember"]);
                        _fld.MandatoryFields = Convert.ToString(dr["sMandatoryFields"]);
                        _fld.WhereCondition = Convert.ToString(dr["sFilterCondition"]);
                        _fld.Variable = Convert.ToString(dr["sVariableName"]);
                        _fld.ToolTip = Convert.ToString(dr["sToolTip"]);
                        _fld.BannerText = Convert.ToString(dr["sBannerText"]);
                        _fld.RegularExpression = Convert.ToString(dr["sRegularExpression"]);
                        _fld.ErrorMessage = Convert.ToString(dr["sErrorMessage"]);
                        // Data types 3, 4 and 5 keep their default as the numeric ID of a
                        // DateTimeDefaultValues member, not as literal text.
                        if ((new int[] { 3, 4, 5 }).Contains(_fld.DataTypeId))
                        {
                            //DateTimeDefaultValues
                            int objValue = 0;
                            // A null or empty stored default counts as ID 0. Text that is not
                            // numeric makes Convert.ToInt32 throw, and the catch below then fails
                            // the whole call.
                            if (dr["sDefaultValue"] == DBNull.Value)
                            {
                                objValue = 0;
                            }
                            else if(Convert.ToString(dr["sDefaultValue"]) == "")
                            {
                                objValue = 0;
                            }
                            else
                            {
                                objValue = Convert.ToInt32(dr["sDefaultValue"] == DBNull.Value ? 0 : dr["sDefaultValue"]);
                            }

                            // When not exporting, the stored ID is turned into the matching enum
                            // member's Name. During a master export, or when no member has that
                            // ID, DefaultValue is left unset for these types.
                            if(!m_IsFromMasterExport && EnumUtils.GetEnumMembers((DateTimeDefaultValues)0, true).Where(p => p.ID == objValue).Count() > 0)
                                _fld.DefaultValue = EnumUtils.GetEnumMembers((DateTimeDefaultValues)0, true).Where(p => p.ID == objValue).First().Name;
                        }
                        else
                            _fld.DefaultValue = Convert.ToString(dr["sDefaultValue"]);
                        _fld.FieldOrder = Convert.ToInt32(dr["iFieldOrder"]);
                        _fld.ReadOnly = Convert.ToBoolean(dr["bReadOnly"]);
                        _fld.InformationField = Convert.ToBoolean(dr["bInformationField"]);
                        _fld.CopyFromParent = Convert.ToBoolean(dr["bCopyFromParent"]);
                        _fld.IsHidden = Convert.ToBoolean(dr["bHidden"]);
                        _fld.HiddenInGroup = Convert.ToBoolean(dr["bHiddenInGroup"]);
                        _fld.MandatoryInGroup = Convert.ToBoolean(dr["bMandatoryInGroup"]);
                        _fld.SpellCheck = Convert.ToBoolean(dr["bSpellCheck"]);
                        _fld.AuditTrial = Convert.ToBoolean(dr["bAuditTrial"]);
                        _fld.NotAvailableForReports = Convert.ToBoolean(dr["bNotAvailableForReports"]);
                        _fld.MergeField = Convert.ToBoolean(dr["bMergeField"]);
                        _fld.MassUpdate = Convert.ToBoolean(dr["bMassUpdate"]);
                        _fld.IncludeInQuickCreate = Convert.ToBoolean(dr["bIncludeInQuickCreate"]);
                        _fld.CannotBeExported = Convert.ToBoolean(dr["bCannotBeExported"]);
                        _fld.CannotBeImported = Convert.ToBoolean(dr["bCannotBeImported"]);
                        _fld.AllowAsParameter = Convert.ToBoolean(dr["bAllowAsParameter"]);
                        _fld.Behaviour = Convert.ToInt32(dr["iBehaviour"]);
                        _fld.PartOfDeliveryAddress = Convert.ToBoolean(dr["bPartOfDeliveryAddress"]);
                        _fld.PartOfBillingAddress = Convert.ToBoolean(dr["bPartOfBillingAddress"]);
                        // The Convert.ToByte calls for iIncludeGroup and iScrollBar throw
                        // OverflowException above 255. The catch turns that into a null result for
                        // the whole table.
                        _fld.IncludeGroups = Convert.ToByte(dr["iIncludeGroup"]);
                        _fld.AvailableinCustomerPortal = Convert.ToBoolean(dr["bAvailableinCustomerPortal"]);
                        _fld.EditableinCustomerPortal = Convert.ToBoolean(dr["bEditableinCustomerPortal"]);
                        _fld.DonotAllowSearch = Convert.ToBoolean(dr["bDonotAllowSearch"]);
                        // The raw sMandatoryFields text is resolved together with the company and
                        // the linked master id, so that the field carries its mandatory values,
                        // not just the stored string.
                        _fld.MandatoryValues = getMandatoryValues(Convert.ToString(dr["sMandatoryFields"]), iCompanyId, _fld.LinkMasterId);
                        // Only increment-behaviour fields load their segments. The rows for this
                        // field id come back in no set order, since the query has no ORDER BY.
                        if (_fld.Behaviour == (int)FieldBehaviour.Increment)
                        {
                            List<FieldIncrement> DefaultOptionsAy = new List<FieldIncrement>();
                            string sQuery = string.Format(@"select iFieldId,iSeq,iType,iTypeID,sValue,iStartPos,iNumChars from 
                                                         dbo.cCore_MasterFieldsIncrement With (ReadUncommitted)  where iFieldId={0}", _fld.FieldId);

                            // cmd is reassigned here. From now on the finally block sees this
                            // increment command, not the main query's command.
                            cmd = m_db.GetSqlStringCommand(sQuery);
                            using (IDataReader dr1 = m_db.ExecuteReader(cmd))
                            {
                                while (dr1.Read())
                                {
                                    // Each segment row maps one to one onto a FieldIncrement.
                                    // OldFieldID is filled from iTypeId, the same source as
                                    // TypeID. The iSeq, iType, iStartPos and iNumChars values must
                                    // fit in a byte or the conversion throws.
                                    var dr11 = new FieldIncrement
                                    {
                                        FieldID = Convert.ToInt32(dr1["iFieldId"]),
                                        Sequence = Convert.ToByte(dr1["iSeq"]),
                                        Type = Convert.ToByte(dr1["iType"]),
                                        TypeID = Convert.ToInt32(dr1["iTypeId"]),
                                        Value = Convert.ToString(dr1["sValue"]),
                                        StartPosition = Convert.ToByte(dr1["iStartPos"]),
                                        NumberOfChars = Convert.ToByte(dr1["iNumChars"]),
                                        OldFieldID = Convert.ToInt32(dr1["iTypeId"])
                                    };
                                    DefaultOptionsAy.Add(dr11);
                                }
                            }
                            // For fields that are not increment fields, FieldIncrement stays at
                            // its default.
                            _fld.FieldIncrement = DefaultOptionsAy.ToArray();
                        }
                        _fld.WordWrap = Convert.ToBoolean(dr["bWordWrap"]);
                        _fld.ScrollBar = Convert.ToByte(dr["iScrollBar"]);
                        _fld.MinVal = Convert.ToDouble(dr["dMinimumValue"]);
                        _fld.MaxVal = Convert.ToDouble(dr["dMaximumValue"]);
                        _fld.ColumnSpan = Convert.ToInt32(dr["iColumnSpan"]);
                        _fld.RowSpan = Convert.ToInt32(dr["iRowSpan"]);
                        _fld.CharacterCasing = Convert.ToInt32(dr["iCharacterCasing"]);
                        _fld.TextAlign = Convert.ToInt32(dr["iTextAlign"]);
                        // The as-cast yields null for a DBNull font, where a Convert call would
                        // throw.
                        _fld.Font = dr["biFont"] as byte[];
                        _fld.BackColor = Convert.ToString(dr["sBackColor"]);
                        // These two flags and the two view-field flags below come from query
                        // columns built from the same cCore_MasterFields columns, so each field
                        // flag and its view counterpart always match here.
                        _fld.ExternalModuleAttachedOnField = Convert.ToBoolean(dr["bExternalModuleAttachedOnField"]);
                        _fld.RuleAttachedOnField = Convert.ToBoolean(dr["bRuleAttachedOnField"]);

                        _fld.ExternalModuleAttachedOnViewField = Convert.ToBoolean(dr["bExternalModuleAttachedOnViewField"]);
                        _fld.RuleAttachedOnViewField = Convert.ToBoolean(dr["bRuleAttachedOnViewField"]);
                        _fld.IntervalValue = Convert.ToInt32(dr["iIntervalValue"]);
                        _fld.InternalStdField = Convert.ToBoolean(dr["bInternalStdField"]);
                        // Alias is the caption in the alternate language m_iAtlLang, joined
                        // separately from the main caption.
                        _fld.Alias = Convert.ToString(dr["Alias"]);
                        _fld.SendDateAlert = Convert.ToBoolean(dr["bSendAlert"]);
                        _fld.NoOfDays = Convert.ToInt32(dr["iNoOfDays"]);
                        // The recurrence and alert type columns are read as 16-bit values; they
                        // default to 0 in the query when null.
                        _fld.AlertRecurrenceType = Convert.ToInt16(dr["iRecurrenceType"]);
                        _fld.AlertType = Convert.ToInt16(dr["iAlertType"]);
                        _fld.TemplateId = Convert.ToInt32(dr["iTemplateId"]);
                        // getLanguageDtls receives strErrorMsg by reference. A message it sets
                        // stays in place even though loading goes on and a non-null array is
                        // returned.
                        _fld.LanguageDtls = getLanguageDtls((int)CaptionTypes.FormField, _fld.FieldId, iCompanyId, ref strErrorMsg);
                        // Fields are added in reader order, which follows iFieldOrder from the
                        // ORDER BY.
                        _fldsAy.Add(_fld);
                    }
                  
                }

            }
            catch (Exception ex)
            {
                // Fields collected before the failure are discarded. The caller can tell failure
                // from an empty table only by the null return.
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                // The connection is closed only if the command still has one and it is open. The
                // check runs on cmd, which holds the command created most recently.
                if (cmd != null && cmd.Connection != null && cmd.Connection.State == ConnectionState.Open)
                    cmd.Connection.Close();
            }
            // The result is a new array built from the list, in iFieldOrder order. It is empty,
            // not null, when the table has no fields in the view.
            return _fldsAy.ToArray();
        }



    }
}
