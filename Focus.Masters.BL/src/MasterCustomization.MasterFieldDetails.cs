/*
 * Reads the stored definition of one master field and builds a Fields object from it, adding its
 * filter criteria, mandatory companion fields, increment segments, external modules, rules and
 * language details. GetMasterField runs one SQL batch, reads only its first row, and calls the
 * private helpers while that reader is still open. All helpers share the class-level m_db.
 * GetMasterField and getMandatoryValues create it for the given company when it is unset, while
 * the others expect it to be set already. Each helper closes its command's connection in a finally
 * block and returns null on any failure instead of throwing.
 */
#region NameSpaces
using System;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data;
using System.Collections.Generic;
using Focus.Masters.DataStructs;
using Focus.Common.BL;
using Focus.DatabaseFactory;
#endregion
namespace Focus.Masters.BL
{
    #region MasterCustomizationclass
    /// <summary>
    /// Class: MasterCustomization
    /// </summary>
    public partial class MasterCustomization
    {
        /// <summary>
        /// Gets a master field
        /// </summary>
        /// <param name="iFieldId"></param>
        /// <param name="iLanguageId"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public Fields GetMasterField(int iFieldId, int iLanguageId, int iCompanyId, ref string strErrorMsg)
        {
            // The database is created from iCompanyId only when no earlier call on this instance
            // has set m_db. Once it is set, later calls reuse it whatever company they pass, and
            // GetFilterCriteria relies on it having been set here before it is called below.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            // Declared outside the try so the finally block can reach its connection. When the
            // increment query runs, this variable is pointed at that second command.
            System.Data.Common.DbCommand m_objCmd = null;
            // Created up front, so a field id that matches no row still returns a Fields object
            // holding its default values. Null is returned only when an exception is caught.
            Fields MasterField = new Fields();
            string _sQuery;
            try
            {
                // Language and field id are declared as T-SQL variables at the top of the batch
                // and used by the joins and the where clause. Because the joins are inner, a row
                // comes back only when the field has a caption in cCore_MasterLanguage for the
                // requested language, a cCore_Fields entry, a view field row, a table and a tab.
                // For a linked master, the left join supplies that master's table name, so a table
                // named Foo gives sExternalTableName vFoo, value member iMasterId and display
                // member sName.
                _sQuery = "declare @iLang int" + "\r\n" +
                            "set @iLang=" + iLanguageId.ToString() + "\r\n" +
                            "declare @iFieldId int" + "\r\n" +
                            "set @iFieldId=" + iFieldId + "\r\n" +
                            "\r\n" +
                            "Select   cCore_MasterFields.iFieldId" + "\r\n" +
                            ", cCore_MasterViewFields.iFieldViewId--need" + "\r\n" +
                            ", cCore_MasterFields.sFieldName" + "\r\n" +
                            ", cCore_Fields.sCaption" + "\r\n" +
                            ", cCore_MasterLanguage.sCaption as Alias--need" + "\r\n" +
                            ", cCore_Fields.iDataTypeId" + "\r\n" +
                            ", cCore_MasterFields.iMaxSize " + "\r\n" +
                            ", cCore_MasterFields.sDefaultValue" + "\r\n" +
                            ", cCore_MasterFields.iDisplayControlType" + "\r\n" +
                            ", cCore_MasterFields.bDefault" + "\r\n" +
                            ", cCore_MasterFields.bMandatory" + "\r\n" +
                            ",isnull(cCore_MasterFields.bMandatoryinRevision,0) bMandatoryinRevision" + "\r\n" +
                            ", isnull(cCore_MasterFields.iLinkMasterId,0) iLinkMasterId" + "\r\n" +
                            ", case when isnull(cCore_MasterFields.iLinkMasterId,0) =0 " + "\r\n" +
                            "       then isnull(cCore_MasterFields.sExternalTableName,'') " + "\r\n" +
                            "\t   else 'v'+MasterTables.sTableName end sExternalTableName" + "\r\n" +
                            ", case when isnull(cCore_MasterFields.iLinkMasterId,0) =0 " + "\r\n" +
                            "  then isnull(cCore_MasterFields.sExternalValueMember,'') " + "\r\n" +
                            "  else 'iMasterId' end sExternalValueMember" + "\r\n" +
                            ", case when isnull(cCore_MasterFields.iLinkMasterId,0) =0 " + "\r\n" +
                            "  then isnull(cCore_MasterFields.sExternalDisplayMember,'') " + "\r\n" +
                            "  else'sName' end sExternalDisplayMember" + "\r\n" +
                            ", ISNULL(cCore_MasterFields.sMandatoryFields,'')sMandatoryFields" + "\r\n" +
                            ", cCore_MasterFields.sFilterCondition" + "\r\n" +
                            ", cCore_MasterFields.sVariableName" + "\r\n" +
                            ", cCore_MasterFields.sToolTip" + "\r\n" +
                            ", cCore_MasterFields.sBannerText" + "\r\n" +
                            ", cCore_MasterFields.sRegularExpression" + "\r\n" +
                            ", cCore_MasterFields.sErrorMessage" + "\r\n" +
                            ", ISNULL(cCore_MasterFields.iFieldOrder,0)iFieldOrder" + "\r\n" +
                            ", cCore_MasterFields.bReadOnly" + "\r\n" +
                            ", cCore_MasterFields.bInformationField" + "\r\n" +
                            ", cCore_MasterFields.bCopyfromParent" + "\r\n" +
                            ", cCore_MasterFields.bHidden" + "\r\n" +
                            ", cCore_MasterFields.bHiddenInGroup" + "\r\n" +
                            ", cCore_MasterFields.bMandatoryInGroup" + "\r\n" +
                            ", cCore_MasterFields.bSpellCheck" + "\r\n" +
                            ", cCore_MasterFields.bAuditTrial" + "\r\n" +
                            ", cCore_MasterFields.bNotAvailableForReports" + "\r\n" +
                            ", cCore_MasterFields.bMergeField" + "\r\n" +
                            ", cCore_MasterFields.bMassUpdate" + "\r\n" +
                            ", cCore_MasterFields.bIncludeInQuickCreate" + "\r\n" +
                            ", cCore_MasterFields.bCannotBeExported" + "\r\n" +
                            ", cCore_MasterFields.bCannotBeImported" + "\r\n" +
                            ", cCore_MasterFields.iBehaviour" + "\r\n" +
                            ", cCore_MasterFields.bWordWrap" + "\r\n" +
                            ", cCore_MasterFields.iScrollBar" + "\r\n" +
                            ", cCore_MasterFields.dMaximumValue" + "\r\n" +
                            ", cCore_MasterFields.dMinimumValue" + "\r\n" +
                            ", cCore_MasterFields.iColumnSpan" + "\r\n" +
                            ", cCore_MasterFields.iRowSpan" + "\r\n" +
                            ", cCore_MasterFields.iCharacterCasing" + "\r\n" +
                            ", cCore_MasterFields.iTextAlign" + "\r\n" +
                            ", cCore_MasterFields.biFont" + "\r\n" +
                            ", cCore_MasterFields.sBackColor" + "\r\n" +
                            ", isnull(cCore_MasterFields.bExternalModuleAttached,0) as bExternalModuleAttachedOnField" + "\r\n" +
                            ", isnull( cCore_MasterFields.bRuleAttached,0) as bRuleAttachedOnField" + "\r\n" +
                            ", isnull(cCore_MasterFields.bExternalModuleAttached,0) as bExternalModuleAttachedOnViewField" + "\r\n" +
                            ", isnull(cCore_MasterFields.bRuleAttached,0) as bRuleAttachedOnViewField" + "\r\n" +
                            ", isnull(cCore_MasterFields.iIntervalValue,0) as iIntervalValue" + "\r\n" +
                            ", cCore_MasterFields.bInternalStdField,cCore_MasterTabs.iMasterId as iMasterTypeId" + "\r\n" +
                            ", isnull(cCore_MasterFields.bAllowAsParameter,0) as bAllowAsParameter" + "\r\n" +
                            ", isnull(cCore_MasterFields.bPartOfDeliveryAddress,0) as bPartOfDeliveryAddress" + "\r\n" +
                            ", isnull(cCore_MasterFields.bPartOfBillingAddress,0) as bPartOfBillingAddress" + "\r\n" +
                            ", isnull(cCore_MasterFields.iIncludeGroup,0) as iIncludeGroup" + "\r\n" +
                            ",isnull(cCore_MasterFields.bAvailableinCustomerPortal,0) bAvailableinCustomerPortal" + "\r\n" +
                            ",isnull(cCore_MasterFields.bEditableinCustomerPortal,0) bEditableinCustomerPortal" + "\r\n" +
                            ",isnull(bDonotAllowSearch,0) bDonotAllowSearch," + "\r\n" +
                            "isNull(bSendAlert,0) bSendAlert, IsNull(iNoOfDays,0) iNoOfDays, IsNull(iRecurrenceType,0) iRecurrenceType," + "\r\n" +
                            "    isNull(iAlertType,0) iAlertType, isNull(iTemplateId,0) iTemplateId,isNull(iUserOrRoleSelectionFlag,0)iUserOrRoleSelectionFlag," + "\r\n" +
                            "    isNull(iUserOrRoleId,0)iUserOrRoleId, isNull(sUserOrRoleId,'')sUserOrRoleId" + "\r\n" +
                            "\tfrom cCore_MasterFields  WITH (READUNCOMMITTED) " + "\r\n" +
                            "\tinner join cCore_MasterLanguage   WITH (READUNCOMMITTED) on cCore_MasterLanguage.iLinkId =cCore_MasterFields.iFieldId and iLinkTypeId=" + (Int32)MasterOperations.LanguageLinkType.FIELDS + " and iLanguageId=@iLang" + "\r\n" +
                            "\tinner join cCore_Fields   WITH (READUNCOMMITTED) on cCore_Fields.iFieldId =cCore_MasterFields.iFieldId" + "\r\n" +
                            "\tinner join cCore_MasterViewFields   WITH (READUNCOMMITTED) on  cCore_MasterFields.iFieldId =cCore_MasterViewFields.iFieldId" + "\r\n" +
                            "\tleft outer join (Select sTableName,cCore_MasterTabs.iTabId,cCore_MasterTabs.iMasterId from cCore_MasterTables   WITH (READUNCOMMITTED) " + "\r\n" +
                            "\tinner join cCore_MasterTabs   WITH (READUNCOMMITTED) on cCore_MasterTables.iTabId= cCore_MasterTabs.iTabId)" + "\r\n" +
                            "\tMasterTables on cCore_MasterFields.iLinkMasterId=MasterTables.iMasterId" + "\r\n" +
                            "\tinner join cCore_MasterTables   WITH (READUNCOMMITTED) on cCore_MasterFields.iTableId=cCore_MasterTables.iTableId" + "\r\n" +
                            "\tinner join cCore_MasterTabs   WITH (READUNCOMMITTED) on cCore_MasterTables.iTabId= cCore_MasterTabs.iTabId" + "\r\n" +
                            "\twhere cCore_MasterFields.iFieldId =@iFieldId  order by iFieldOrder";

                m_objCmd = m_db.GetSqlStringCommand(_sQuery);
                // The using block disposes the reader before the finally block checks the
                // connection.
                using (IDataReader _dr = m_db.ExecuteReader(m_objCmd))
                {
                    // Only the first row is read. The ordering column comes from
                    // cCore_MasterFields and is the same on every row of one field, so when a
                    // field has several view field rows, the server decides which one is used.
                    if (_dr.Read())
                    {
                        MasterField.FieldId = Convert.ToInt32(_dr["iFieldId"]);
                        // Filter criteria are loaded while the main reader is still open. A
                        // failure inside GetFilterCriteria leaves FilterCriteria null without
                        // failing this method.
                        if (MasterField.FieldId > 0)
                        {
                            MasterField.FilterCriteria = GetFilterCriteria(MasterField.FieldId);
                        }
                        MasterField.FieldViewId = Convert.ToInt32(_dr["iFieldViewId"]);
                        MasterField.MasterTypeId = Convert.ToInt32(_dr["iMasterTypeId"]);
                        MasterField.FieldName = _dr["sFieldName"].ToString();
                        MasterField.FieldCaption = _dr["sCaption"].ToString();
                        // Fields named iCreatedBy or iModifiedBy get DataTypeId 0, whatever
                        // cCore_Fields stores for them.
                        if (MasterField.FieldName == "iCreatedBy" || MasterField.FieldName == "iModifiedBy")
                            MasterField.DataTypeId = 0;
                        else
                            MasterField.DataTypeId = Convert.ToInt32(_dr["iDataTypeId"]);
                        MasterField.MaxSize = Convert.ToInt32(_dr["iMaxSize"]);
                        MasterField.DisplayControlId = Convert.ToInt32(_dr["iDisplayControlType"]);
                        // Columns selected without isnull, such as bDefault and bMandatory, make
                        // Convert.ToBoolean throw InvalidCastException when they hold NULL. The
                        // catch then returns null, with the message in strErrorMsg.
                        MasterField.IsDefault = Convert.ToBoolean(_dr["bDefault"]);
                        MasterField.IsMandatory = Convert.ToBoolean(_dr["bMandatory"]);
                        MasterField.MandatoryRevision = Convert.ToBoolean(_dr["bMandatoryinRevision"]);
                        MasterField.LinkMasterId = Convert.ToInt32(_dr["iLinkMasterId"]);
                        // These three values come from the case expressions in the query, so they
                        // already point at the linked master's view, iMasterId and sName whenever
                        // LinkMasterId is non-zero.
                        MasterField.LinkMaster = _dr["sExternalTableName"].ToString();
                        MasterField.LinkValueField = _dr["sExternalValueMember"].ToString();
                        MasterField.LinkDisplayField = _dr["sExternalDisplayMember"].ToString();
                        MasterField.MandatoryFields = _dr["sMandatoryFields"].ToString();
                        // ToString on a DBNull column gives an empty string, so nullable text
                        // columns such as sFilterCondition or sToolTip become empty rather than
                        // null.
                        MasterField.WhereCondition = _dr["sFilterCondition"].ToString();
                        MasterField.Variable = _dr["sVariableName"].ToString();
                        MasterField.ToolTip = _dr["sToolTip"].ToString();
                        MasterField.BannerText = _dr["sBannerText"].ToString();
                        MasterField.RegularExpression = _dr["sRegularExpression"].ToString();
                        MasterField.ErrorMessage = _dr["sErrorMessage"].ToString();
                        MasterField.DefaultValue = _dr["sDefaultValue"].ToString();
                        MasterField.FieldOrder = Convert.ToInt32(_dr["iFieldOrder"]);
                        MasterField.ReadOnly = Convert.ToBoolean(_dr["bReadOnly"]);
                        MasterField.InformationField = Convert.ToBoolean(_dr["bInformationField"]);
                        MasterField.CopyFromParent = Convert.ToBoolean(_dr["bCopyFromParent"]);
                        MasterField.IsHidden = Convert.ToBoolean(_dr["bHidden"]);
                        MasterField.HiddenInGroup = Convert.ToBoolean(_dr["bHiddenInGroup"]);
                        MasterField.MandatoryInGroup = Convert.ToBoolean(_dr["bMandatoryInGroup"]);
                        MasterField.SpellCheck = Convert.ToBoolean(_dr["bSpellCheck"]);
                        MasterField.AuditTrial = Convert.ToBoolean(_dr["bAuditTrial"]);
                        MasterField.NotAvailableForReports = Convert.ToBoolean(_dr["bNotAvailableForReports"]);
                        MasterField.MergeField = Convert.ToBoolean(_dr["bMergeField"]);
                        MasterField.MassUpdate = Convert.ToBoolean(_dr["bMassUpdate"]);
                        MasterField.IncludeInQuickCreate = Convert.ToBoolean(_dr["bIncludeInQuickCreate"]);
                        MasterField.CannotBeExported = Convert.ToBoolean(_dr["bCannotBeExported"]);
                        MasterField.CannotBeImported = Convert.ToBoolean(_dr["bCannotBeImported"]);
                        MasterField.AllowAsParameter = Convert.ToBoolean(_dr["bAllowAsParameter"]);
                        MasterField.Behaviour = Convert.ToInt32(_dr["iBehaviour"]);
                        MasterField.PartOfDeliveryAddress = Convert.ToBoolean(_dr["bPartOfDeliveryAddress"]);
                        MasterField.PartOfBillingAddress = Convert.ToBoolean(_dr["bPartOfBillingAddress"]);
                        // Convert.ToByte throws OverflowException for values outside 0 to 255,
                        // which ends in the catch and a null result.
                        MasterField.IncludeGroups = Convert.ToByte(_dr["iIncludeGroup"]);
                        // The comma separated names in sMandatoryFields are resolved against
                        // LinkMasterId, not the field's own master type. A failure inside the
                        // helper leaves MandatoryValues null without failing this method.
                        MasterField.MandatoryValues = getMandatoryValues(_dr["sMandatoryFields"].ToString(), iCompanyId, MasterField.LinkMasterId);
                        MasterField.AvailableinCustomerPortal = Convert.ToBoolean(_dr["bAvailableinCustomerPortal"]);
                        MasterField.EditableinCustomerPortal = Convert.ToBoolean(_dr["bEditableinCustomerPortal"]);
                        MasterField.DonotAllowSearch = Convert.ToBoolean(_dr["bDonotAllowSearch"]);
                        // Increment segments are read only when Behaviour equals the INCREMENT
                        // value. For every other behaviour, FieldIncrement keeps the default the
                        // Fields type gives it.
                        if (MasterField.Behaviour == (Int32)FocusEnums.Misc.FieldBehaviour.INCREMENT)
                        {
                            List<FieldIncrement> FieldIncList = new List<FieldIncrement>();
                            // The query has no order by, so segments come back in no stated order.
                            // Each one carries its own position in Sequence.
                            _sQuery = string.Format(@"select iFieldId,iSeq,iType,iTypeID,sValue,iStartPos,iNumChars from 
                                                         dbo.cCore_MasterFieldsIncrement With (ReadUncommitted)  where iFieldId={0}", MasterField.FieldId);
                            m_objCmd = m_db.GetSqlStringCommand(_sQuery);
                            using (IDataReader _dr1 = m_db.ExecuteReader(m_objCmd))
                            {
                                while (_dr1.Read())
                                {
                                    // iSeq, iType, iStartPos and iNumChars are narrowed to byte,
                                    // so a value above 255 throws and sends the whole call to the
                                    // catch. OldFieldID is filled from the same iTypeId column as
                                    // TypeID.
                                    FieldIncrement Temp = new FieldIncrement { FieldID = Convert.ToInt32(_dr1["iFieldId"]), Sequence = Convert.ToByte(_dr1["iSeq"]), Type = Convert.ToByte(_dr1["iType"]), TypeID = Convert.ToInt32(_dr1["iTypeId"]), Value = _dr1["sValue"].ToString(), StartPosition = Convert.ToByte(_dr1["iStartPos"]), NumberOfChars = Convert.ToByte(_dr1["iNumChars"]),OldFieldID=Convert.ToInt32(_dr1["iTypeId"]) };
                                    FieldIncList.Add(Temp);
                                }
                            }
                            // If the field has no increment rows, this is an empty array, not
                            // null.
                            MasterField.FieldIncrement = FieldIncList.ToArray();
                        }
                        MasterField.WordWrap = Convert.ToBoolean(_dr["bWordWrap"]);
                        MasterField.ScrollBar = Convert.ToByte(_dr["iScrollBar"]);
                        MasterField.MinVal = Convert.ToDouble(_dr["dMinimumValue"]);
                        MasterField.MaxVal = Convert.ToDouble(_dr["dMaximumValue"]);
                        MasterField.ColumnSpan = Convert.ToInt32(_dr["iColumnSpan"]);
                        MasterField.RowSpan = Convert.ToInt32(_dr["iRowSpan"]);
                        MasterField.CharacterCasing = Convert.ToInt32(_dr["iCharacterCasing"]);
                        MasterField.TextAlign = Convert.ToInt32(_dr["iTextAlign"]);
                        // The as cast leaves Font null when biFont is NULL, because DBNull is not
                        // a byte array.
                        MasterField.Font = _dr["biFont"] as byte[];
                        MasterField.BackColor = _dr["sBackColor"].ToString();
                        MasterField.ExternalModuleAttachedOnField = Convert.ToBoolean(_dr["bExternalModuleAttachedOnField"]);
                        // External modules are fetched only when the flag is set: by field link
                        // type, from the master form source, scoped to the view field id read
                        // above. strErrorMsg is passed on to that call by reference.
                        if (MasterField.ExternalModuleAttachedOnField)
                        {
                            MasterField.ExternalModules = GetExternalModules(MasterOperations.ExternalModuleLinkTypes.FIELD, MasterField.FieldId, MasterOperations.ExternalModuleLinkSource.MASTERFORM, MasterField.FieldViewId, ref strErrorMsg, ExModType.ALL);
                        }
                        MasterField.RuleAttachedOnField = Convert.ToBoolean(_dr["bRuleAttachedOnField"]);
                        // Rules are loaded only when the flag is set. They are keyed by the
                        // requested iFieldId, which equals FieldId for any row that reaches this
                        // point.
                        if (MasterField.RuleAttachedOnField)
                        {
                            MasterField.Rules = GetRule(MasterOperations.RuleLinkType.FIELD, iFieldId, MasterOperations.RuleSource.MASTERFORM, 0, ref strErrorMsg);
                        }

                        MasterField.ExternalModuleAttachedOnViewField = Convert.ToBoolean(_dr["bExternalModuleAttachedOnViewField"]);
                        MasterField.RuleAttachedOnViewField = Convert.ToBoolean(_dr["bRuleAttachedOnViewField"]);
                        // iIntervalValue is wrapped in isnull in the query, so a missing value
                        // reads as 0 here.
                        MasterField.IntervalValue = Convert.ToInt32(_dr["iIntervalValue"]);
                        MasterField.InternalStdField = Convert.ToBoolean(_dr["bInternalStdField"]);
                        // Alias is the caption for the requested language from
                        // cCore_MasterLanguage, while FieldCaption came from cCore_Fields.
                        MasterField.Alias = _dr["Alias"].ToString();
                        MasterField.SendDateAlert = Convert.ToBoolean(_dr["bSendAlert"]);
                        MasterField.NoOfDays = Convert.ToInt32(_dr["iNoOfDays"]);
                        // The recurrence type, alert type and selection flag are narrowed to
                        // 16-bit values; anything outside that range throws into the catch.
                        MasterField.AlertRecurrenceType = Convert.ToInt16(_dr["iRecurrenceType"]);
                        MasterField.AlertType = Convert.ToInt16(_dr["iAlertType"]);
                        MasterField.TemplateId = Convert.ToInt32(_dr["iTemplateId"]);
                        MasterField.UserOrRoleId = Convert.ToInt32(_dr["iUserOrRoleId"]);
                        MasterField.UserOrRoleIdVals = Convert.ToString(_dr["sUserOrRoleId"]);
                        MasterField.UserOrRoleSelectionFlag = Convert.ToInt16(_dr["iUserOrRoleSelectionFlag"]);
                        // Language details are loaded last, after every column of the current row
                        // has been read. strErrorMsg is again passed by reference.
                        MasterField.LanguageDtls = getLanguageDtls(MasterOperations.LanguageLinkType.FIELDS, MasterField.FieldId, iCompanyId, ref strErrorMsg);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including one in the nested increment query, discards the partly
                // filled object. The caller gets null and only the exception message.
                strErrorMsg = e.Message;
                return null;
            }
            finally
            {
                // Closes the connection only when one is attached and still open.
                if (m_objCmd != null && m_objCmd.Connection != null && m_objCmd.Connection.State == ConnectionState.Open)
                    m_objCmd.Connection.Close();
            }
            return MasterField;
        }
        /// <summary>
        /// Gets mandatory values
        /// </summary>
        /// <param name="str"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="iMasterTypeId"></param>
        /// <returns></returns>
        private FieldsDtls[] getMandatoryValues(string str, int iCompanyId, int iMasterTypeId)
        {
            // Same lazy creation as in GetMasterField. The helper builds an IN list from the comma
            // separated field names and reads each match into a FieldsDtls entry.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            System.Data.Common.DbCommand m_objCmd = null;
            try
            {
                // For example, str "sName,sCode" splits into two names and the loop builds
                // 'sName','sCode',. Single quotes inside a name are doubled so each literal stays
                // closed.
                string[] sFieldList = str.Split(',');
                StringBuilder sFieldName = new StringBuilder();
                for (int k = 0; k < str.Split(',').Length; k++)
                {
                    sFieldName.Append("'" + sFieldList[k].ToString().Replace("'", "''") + "',");
                }
                // Removes the trailing comma left by the loop. Split always yields at least one
                // piece, so the builder is never empty here, and an empty str is sent as in ('').
                sFieldName.Remove(sFieldName.Length - 1, 1);
                // Rows are matched on both field name and master id. Names with no matching row
                // produce no entry, so the result can be shorter than the input list.
                string Query = string.Format("select * from vmuCore_MasterFields  With (ReadUncommitted)  where sFieldName in ({0}) and iMasterId={1}", sFieldName.ToString(), iMasterTypeId.ToString());
                m_objCmd = m_db.GetSqlStringCommand(Query);
                List<FieldsDtls> FieldDetails = new List<FieldsDtls>();
                using (IDataReader _dr = m_db.ExecuteReader(m_objCmd))
                {
                    while (_dr.Read())
                    {
                        // Values are converted directly, so a NULL in an integer column such as
                        // iLinkMasterId or iDataTypeId throws and the method returns null.
                        FieldsDtls Temp = new FieldsDtls { FieldId = Convert.ToInt32(_dr["iFieldId"]), Caption = _dr["sCaption"].ToString(), FieldName = _dr["sFieldName"].ToString(), DefaultValue = _dr["sDefaultValue"].ToString(), DataType = Convert.ToInt32(_dr["iDataTypeId"]), linkMasterID = Convert.ToInt32(_dr["iLinkMasterId"]), DisplayMenmber = _dr["sExternalDisplayMember"].ToString(), ValueMember = _dr["sExternalValueMember"].ToString(), TableName = _dr["sExternalTableName"].ToString() };
                        FieldDetails.Add(Temp);
                    }
                }
                return FieldDetails.ToArray();
            }
            catch (Exception)
            {
                // The exception is dropped, so a null result marks a failure, while an empty array
                // means nothing matched.
                return null;
            }
            finally
            {
                if (m_objCmd != null && m_objCmd.Connection != null && m_objCmd.Connection.State == ConnectionState.Open)
                    m_objCmd.Connection.Close();
            }
        }

        /// <summary>
        /// Reads the filter rows attached to one field from cCore_MasterFieldsFilter. It uses m_db
        /// without creating it; when m_db is unset, the null reference is caught and null is
        /// returned.
        /// </summary>
        private Focus.Masters.DataStructs.FilterCriteria[] GetFilterCriteria(int FieldID)
        {
            List<Focus.Masters.DataStructs.FilterCriteria> FilterCriteriaList = new List<Focus.Masters.DataStructs.FilterCriteria>();
            System.Data.Common.DbCommand m_objCmd = null;
            try
            {

                // The field id is appended as text, and rows come back in no stated order.
                string Query = "select sFilterOnColumnName,iFilterOnColumn,iOperator,iCompareWith,iFilterField,sLinkField,iConjunction from dbo.cCore_MasterFieldsFilter With (ReadUncommitted)  where iFieldId=" + FieldID.ToString();
                m_objCmd = m_db.GetSqlStringCommand(Query);
                using (IDataReader _dr = m_db.ExecuteReader(m_objCmd))
                {
                    while (_dr.Read())
                    {
                        // iOperator is read as a 16-bit value and widened to int, and iCompareWith
                        // is narrowed to byte. A NULL or out-of-range value in any converted
                        // column throws into the catch.
                        Focus.Masters.DataStructs.FilterCriteria FilterCriteria = new Focus.Masters.DataStructs.FilterCriteria { FilterOnColumnValue = Convert.ToInt32(_dr["iFilterOnColumn"]), FilterOnColumn = Convert.ToString(_dr["sFilterOnColumnName"]), OperatorID = (Int32)Convert.ToInt16(_dr["iOperator"]), CompareWith = Convert.ToByte(_dr["iCompareWith"]), FilterFieldID = Convert.ToInt32(_dr["iFilterField"]), LinkField = _dr["sLinkField"].ToString(), Conjunction = Convert.ToInt32(_dr["iConjunction"]) };
                        FilterCriteriaList.Add(FilterCriteria);
                    }
                }
                // An empty array means the field has no filter rows; null means the query or a
                // conversion failed.
                return FilterCriteriaList.ToArray();

            }
            catch
            {
                return null;
            }
            finally
            {
                if (m_objCmd != null && m_objCmd.Connection != null && m_objCmd.Connection.State == ConnectionState.Open)
                    m_objCmd.Connection.Close();
            }
        }
        /// <summary>
        /// Returns the fields configured for one info panel by matching the panel id against the
        /// iIndoPanelID column. Like the other helpers, it needs m_db to be set already and returns
        /// null on any failure.
        /// </summary>
        private InfoPanelFields[] getInfoPanelFields(int iPanelId)
        {
            List<InfoPanelFields> InfoPanelField = new List<InfoPanelFields>();
            System.Data.Common.DbCommand m_objCmd = null;
            try
            {
                string Query = "";
                Query = "select sFieldName,sCaption,iSeq from dbo.cCore_MasterInfoPanelFields With (ReadUncommitted)  where iIndoPanelID=" + iPanelId.ToString();
                m_objCmd = m_db.GetSqlStringCommand(Query);
                using (IDataReader _dr = m_db.ExecuteReader(m_objCmd))
                {
                    while (_dr.Read())
                    {
                        // iSeq is narrowed to byte, so a sequence above 255 makes the method
                        // return null.
                        InfoPanelFields Temp = new InfoPanelFields { FieldName = _dr["sFieldName"].ToString(), Caption = _dr["sCaption"].ToString(), Sequence = Convert.ToByte(_dr["iSeq"]) };
                        InfoPanelField.Add(Temp);
                    }
                }
                return InfoPanelField.ToArray();
            }
            catch
            {
                return null;
            }
            finally
            {
                if (m_objCmd != null && m_objCmd.Connection != null && m_objCmd.Connection.State == ConnectionState.Open)
                    m_objCmd.Connection.Close();
            }
        }
        /// <summary>
        /// Reads the variables of one info panel, mapping sValue to Code and sCaption to Caption.
        /// Every column is selected, but only those two are used.
        /// </summary>
        private VariableDtls[] getInfoPanelVariables(int iPanelId)
        {
            System.Data.Common.DbCommand m_objCmd = null;
            List<VariableDtls> Variables = new List<VariableDtls>();
            try
            {
                string Query = "";
                Query = "select * from cCore_InfoPanelVariables With (ReadUncommitted)  where iPanelId=" + iPanelId.ToString();
                m_objCmd = m_db.GetSqlStringCommand(Query);
                // A timeout of 0 lets this query run with no time limit, unlike the other queries
                // here, which keep the provider's default.
                m_objCmd.CommandTimeout = 0;
                using (IDataReader _dr = m_db.ExecuteReader(m_objCmd))
                {
                    while (_dr.Read())
                    {
                        VariableDtls Temp = new VariableDtls { Code = _dr["sValue"].ToString(), Caption = _dr["sCaption"].ToString() };
                        Variables.Add(Temp);
                    }
                }
                // An empty array means the panel has no variables, while null signals a failed
                // query or read.
                return Variables.ToArray();

            }
            catch
            {
                return null;
            }
            finally
            {
                if (m_objCmd != null && m_objCmd.Connection != null && m_objCmd.Connection.State == ConnectionState.Open)
                    m_objCmd.Connection.Close();
            }
        }
        #endregion
    }
}
