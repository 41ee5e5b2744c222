/*
 * Saves master field customizations to the database and reorders fields and tabs. SaveField sends
 * every field setting to pCore_SaveMasterField and reads back the saved field and view ids and an
 * error code. It then rewrites increment segments and, for import saves, language captions. For
 * configurator saves it adds rules and external modules and rebuilds the master's internal views.
 * SaveField, FieldOrderUpdate and TabOrderUpdate run inside the shared m_Trans and never commit or
 * roll it back, while SaveExtrafieldPropsAndFormatting opens its own connection and transaction in
 * m_dbCon and m_Trans, overwriting those fields, and commits them itself.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Masters.DataStructs;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.Pronghorn.BL;

namespace Focus.Masters.BL
{
    public partial class MasterCustomization
    {
        ///<summary>
        /// Function for Save Field Customization
        ///</summary>
        public bool SaveField(ref AddField objAddField, ref string strErrorMsg,int iCompanyId, bool SavefromIE)
        {
            // One variable is reused for each command in turn: the main procedure call, the
            // increment delete and inserts, and the language batch.
            DbCommand dbCmd = null;
            try
            {
                dbCmd = m_db.GetStoredProcCommand("pCore_SaveMasterField");
                // A CommandTimeout of 0 makes ADO.NET wait without limit for the procedure to
                // finish.
                dbCmd.CommandTimeout=0;

                // Field and view ids are InputOutput: the ids currently on the object go in, and
                // the ids the procedure settles on are read back after execution and written onto
                // the object.
                dbCmd.Parameters.Add(AddOutParameter("@iFieldId", System.Data.DbType.Int32, objAddField.FieldsDetails.FieldId, ParameterDirection.InputOutput));
                dbCmd.Parameters.Add(AddOutParameter("@iFieldViewId", System.Data.DbType.Int32, objAddField.FieldsDetails.FieldViewId, ParameterDirection.InputOutput));
                 m_db.AddInParameter(dbCmd, "@iTableId", System.Data.DbType.Int32, objAddField.TableId);
                 m_db.AddInParameter(dbCmd, "@sFieldName", System.Data.DbType.String, objAddField.FieldsDetails.FieldName);
                 m_db.AddInParameter(dbCmd, "@sCaption", System.Data.DbType.String, objAddField.FieldsDetails.FieldCaption);
                
                 // With at least two language entries the second entry's caption is chosen, else
                 // the main caption; for example LanguageDtls of length 2 gives
                 // LanguageDtls[1].Caption, while null or length 1 gives FieldCaption.
                 string sFieldDesc="";
                 if (objAddField.FieldsDetails.LanguageDtls != null && objAddField.FieldsDetails.LanguageDtls.Length > 1)
                 {
                     sFieldDesc = objAddField.FieldsDetails.LanguageDtls[1].Caption;
                 }
                 else
                     sFieldDesc = objAddField.FieldsDetails.FieldCaption;


                 // For hyperlink fields the link properties are overwritten here, before the
                 // @iLinkMasterId to @sExternalDisplayMember parameters are added below, so this
                 // block must stay above them.
                 if (Convert.ToInt32(objAddField.FieldsDetails.DataTypeId) == Convert.ToInt32(MasterDataType.Hyperlink))
                 {
                     objAddField.FieldsDetails.LinkValueField = "iMasterId";
                     // GetMasterNameByID returns 'm'+module+'_'+name, so module "Core" and name
                     // "Item" give "mCore_Item" and LinkMaster "vmCore_Item". An empty name leaves
                     // LinkMaster empty, and any message the lookup wrote is wiped just below.
                     string strName = GetMasterNameByID(objAddField.FieldsDetails.LinkMasterId,iCompanyId, ref strErrorMsg);
                     objAddField.FieldsDetails.LinkMaster = strName == "" ? "" : ("v" + strName);

                     //To clear old messages in string strErrorMsg
                     strErrorMsg = ""; 
                     objAddField.FieldsDetails.LinkDisplayField ="sName";
                 }
                 m_db.AddInParameter(dbCmd, "@sAlias", System.Data.DbType.String, objAddField.FieldsDetails.Alias);
                 m_db.AddInParameter(dbCmd, "@iDataTypeId", System.Data.DbType.Int32, objAddField.FieldsDetails.DataTypeId);
                 // MaxSize and MinVal go through Convert, so a value that cannot convert throws
                 // and ends in the catch; MaxVal is passed as it stands.
                 m_db.AddInParameter(dbCmd, "@iMaxSize", System.Data.DbType.Int32, Convert.ToInt32(objAddField.FieldsDetails.MaxSize));
                 m_db.AddInParameter(dbCmd, "@sDefaultValue", System.Data.DbType.String, objAddField.FieldsDetails.DefaultValue);
                 m_db.AddInParameter(dbCmd, "@iDisplayControlType", System.Data.DbType.Int32, objAddField.FieldsDetails.DisplayControlId);
                 m_db.AddInParameter(dbCmd, "@bDefault", System.Data.DbType.Boolean, objAddField.FieldsDetails.IsDefault);
                 m_db.AddInParameter(dbCmd, "@dMinimumValue", System.Data.DbType.Double, Convert.ToDouble(objAddField.FieldsDetails.MinVal));
                 m_db.AddInParameter(dbCmd, "@dMaximumValue", System.Data.DbType.Double, objAddField.FieldsDetails.MaxVal);
                 m_db.AddInParameter(dbCmd, "@sToolTip", System.Data.DbType.String, objAddField.FieldsDetails.ToolTip);
                 m_db.AddInParameter(dbCmd, "@sBannerText", System.Data.DbType.String, objAddField.FieldsDetails.BannerText);
                 m_db.AddInParameter(dbCmd, "@sRegularExpression", System.Data.DbType.String, objAddField.FieldsDetails.RegularExpression);
                 m_db.AddInParameter(dbCmd, "@sErrorMessage", System.Data.DbType.String, objAddField.FieldsDetails.ErrorMessage);
                 m_db.AddInParameter(dbCmd, "@iLinkMasterId", System.Data.DbType.Int32, objAddField.FieldsDetails.LinkMasterId);
                 m_db.AddInParameter(dbCmd, "@sExternalTableName", System.Data.DbType.String, objAddField.FieldsDetails.LinkMaster);
                 m_db.AddInParameter(dbCmd, "@sExternalValueMember", System.Data.DbType.String, objAddField.FieldsDetails.LinkValueField);
                 m_db.AddInParameter(dbCmd, "@sExternalDisplayMember", System.Data.DbType.String, objAddField.FieldsDetails.LinkDisplayField);
                 m_db.AddInParameter(dbCmd, "@sFilterCondition", System.Data.DbType.String, objAddField.FieldsDetails.WhereCondition);
                 // A null Variable is sent as an empty string rather than as null.
                 m_db.AddInParameter(dbCmd, "@sVariableName", System.Data.DbType.String, objAddField.FieldsDetails.Variable == null ? "" : objAddField.FieldsDetails.Variable);
                 m_db.AddInParameter(dbCmd, "@bHidden", System.Data.DbType.Boolean, objAddField.FieldsDetails.IsHidden);
                 m_db.AddInParameter(dbCmd, "@bReadOnly", System.Data.DbType.Boolean, objAddField.FieldsDetails.ReadOnly);
                 m_db.AddInParameter(dbCmd, "@bMandatory", System.Data.DbType.Boolean, objAddField.FieldsDetails.IsMandatory);
                 m_db.AddInParameter(dbCmd, "@bMandatoryinRevision", System.Data.DbType.Boolean, objAddField.FieldsDetails.MandatoryRevision);
                 m_db.AddInParameter(dbCmd, "@bInformationField", System.Data.DbType.Boolean, objAddField.FieldsDetails.InformationField);
                 m_db.AddInParameter(dbCmd, "@bCopyfromParent", System.Data.DbType.Boolean, objAddField.FieldsDetails.CopyFromParent);
                 m_db.AddInParameter(dbCmd, "@bHiddenInGroup", System.Data.DbType.Boolean, objAddField.FieldsDetails.HiddenInGroup);
                 m_db.AddInParameter(dbCmd, "@bMandatoryInGroup", System.Data.DbType.Boolean, objAddField.FieldsDetails.MandatoryInGroup);
                 m_db.AddInParameter(dbCmd, "@bSpellCheck", System.Data.DbType.Boolean, objAddField.FieldsDetails.SpellCheck);
                 m_db.AddInParameter(dbCmd, "@bAuditTrial", System.Data.DbType.Boolean, objAddField.FieldsDetails.AuditTrial);
                 m_db.AddInParameter(dbCmd, "@bNotAvailableForReports", System.Data.DbType.Boolean, objAddField.FieldsDetails.NotAvailableForReports);
                 m_db.AddInParameter(dbCmd, "@bMergeField", System.Data.DbType.Boolean, objAddField.FieldsDetails.MergeField);
                 m_db.AddInParameter(dbCmd, "@bMassUpdate", System.Data.DbType.Boolean, objAddField.FieldsDetails.MassUpdate);
                 m_db.AddInParameter(dbCmd, "@bIncludeInQuickCreate", System.Data.DbType.Boolean, objAddField.FieldsDetails.IncludeInQuickCreate);
                
                 m_db.AddInParameter(dbCmd, "@bCannotBeExported", System.Data.DbType.Boolean, objAddField.FieldsDetails.CannotBeExported);
                 m_db.AddInParameter(dbCmd, "@bCannotBeImported", System.Data.DbType.Boolean, objAddField.FieldsDetails.CannotBeImported);
                 
                 
                 
                 m_db.AddInParameter(dbCmd, "@iFieldOrder", System.Data.DbType.Int32, objAddField.FieldsDetails.FieldOrder);
                 m_db.AddInParameter(dbCmd, "@iBehaviour", System.Data.DbType.Int32, objAddField.FieldsDetails.Behaviour);

                  m_db.AddInParameter(dbCmd, "@bWordWrap", System.Data.DbType.Boolean, objAddField.FieldsDetails.WordWrap);
                  m_db.AddInParameter(dbCmd, "@iScrollBar", System.Data.DbType.Int32, objAddField.FieldsDetails.ScrollBar);
                  m_db.AddInParameter(dbCmd, "@iColumnSpan", System.Data.DbType.Int32, objAddField.FieldsDetails.ColumnSpan);
                  m_db.AddInParameter(dbCmd, "@iRowSpan", System.Data.DbType.Int32, objAddField.FieldsDetails.RowSpan);
                  m_db.AddInParameter(dbCmd, "@iCharacterCasing", System.Data.DbType.Int32, objAddField.FieldsDetails.CharacterCasing);
                  m_db.AddInParameter(dbCmd, "@iTextAlign", System.Data.DbType.Int32, objAddField.FieldsDetails.TextAlign);
                  m_db.AddInParameter(dbCmd, "@biFont", System.Data.DbType.Binary, objAddField.FieldsDetails.Font);
                  // An empty BackColor is sent as null. BackColor is read for its Length, so a
                  // null BackColor throws here and the method returns false from the catch.
                  m_db.AddInParameter(dbCmd, "@sBackColor", System.Data.DbType.String, objAddField.FieldsDetails.BackColor.Length==0?null:objAddField.FieldsDetails.BackColor);
                  m_db.AddInParameter(dbCmd, "@sMandatoryFields", System.Data.DbType.String, objAddField.FieldsDetails.MandatoryFields);
                  m_db.AddInParameter(dbCmd, "@bExternalModuleAttached", System.Data.DbType.Boolean, objAddField.FieldsDetails.ExternalModuleAttachedOnField);
                  m_db.AddInParameter(dbCmd, "@bRuleAttached", System.Data.DbType.Boolean, objAddField.FieldsDetails.RuleAttachedOnField);
                 
                  m_db.AddInParameter(dbCmd, "@iIntervalValue", System.Data.DbType.Int32, objAddField.FieldsDetails.IntervalValue);
                  // Fields saved through this method are always marked as not internal standard
                  // fields.
                  m_db.AddInParameter(dbCmd, "@bInternalStdField", System.Data.DbType.Boolean, false);

                  m_db.AddInParameter(dbCmd, "@bAllowAsParameter", System.Data.DbType.Boolean, objAddField.FieldsDetails.AllowAsParameter);
                  m_db.AddInParameter(dbCmd, "@bPartOfDeliveryAddress", System.Data.DbType.Boolean, objAddField.FieldsDetails.PartOfDeliveryAddress);
                  m_db.AddInParameter(dbCmd, "@bPartOfBillingAddress", System.Data.DbType.Boolean, objAddField.FieldsDetails.PartOfBillingAddress);
                  m_db.AddInParameter(dbCmd, "@iIncludeGroup", System.Data.DbType.Int32, objAddField.FieldsDetails.IncludeGroups);
                  // The value sent for @bAvailableinCustomerPortal is declared as Int32, unlike
                  // the Boolean flags around it.
                  m_db.AddInParameter(dbCmd, "@bAvailableinCustomerPortal", System.Data.DbType.Int32, objAddField.FieldsDetails.AvailableinCustomerPortal);
                  m_db.AddInParameter(dbCmd, "@bEditableinCustomerPortal", System.Data.DbType.Boolean, objAddField.FieldsDetails.EditableinCustomerPortal);
                  m_db.AddInParameter(dbCmd, "@bDonotAllowSearch", System.Data.DbType.Boolean, objAddField.FieldsDetails.DonotAllowSearch);

                  m_db.AddInParameter(dbCmd, "@bSendDateAlert", System.Data.DbType.Boolean, objAddField.FieldsDetails.SendDateAlert);
                  m_db.AddInParameter(dbCmd, "@iNoOfDays", System.Data.DbType.Int32, objAddField.FieldsDetails.NoOfDays);
                  m_db.AddInParameter(dbCmd, "@iAlertRecurrenceType", System.Data.DbType.Int16, objAddField.FieldsDetails.AlertRecurrenceType);
                  m_db.AddInParameter(dbCmd, "@iAlertType", System.Data.DbType.Int16, objAddField.FieldsDetails.AlertType);
                  m_db.AddInParameter(dbCmd, "@iTemplateId", System.Data.DbType.Int32, objAddField.FieldsDetails.TemplateId);
                  m_db.AddInParameter(dbCmd, "@iUserOrRoleSelectionFlag", System.Data.DbType.Int16, objAddField.FieldsDetails.UserOrRoleSelectionFlag);
                  m_db.AddInParameter(dbCmd, "@iUserOrRoleId", System.Data.DbType.Int32, objAddField.FieldsDetails.UserOrRoleId);
                  m_db.AddInParameter(dbCmd, "@sUserOrRoleId", System.Data.DbType.String, objAddField.FieldsDetails.UserOrRoleIdVals);

                 

                 // These outputs are seeded with 0 or "" so the procedure can return into them;
                 // AddOutParameter gives @sModule and @sVariable fixed sizes so string values come
                 // back.
                 dbCmd.Parameters.Add(AddOutParameter("@iMasterTypeId", System.Data.DbType.Int32, 0, ParameterDirection.InputOutput));
                 dbCmd.Parameters.Add(AddOutParameter("@bTableType", System.Data.DbType.Int32, 0, ParameterDirection.InputOutput));

                 dbCmd.Parameters.Add(AddOutParameter("@sModule", System.Data.DbType.String, "", ParameterDirection.InputOutput));
                 dbCmd.Parameters.Add(AddOutParameter("@sVariable", System.Data.DbType.String, "", ParameterDirection.InputOutput));

                 // The error pair is read after execution: @iErrorNo decides whether the save
                 // continues, and @sErrorMsg supplies the text.
                 dbCmd.Parameters.Add(AddOutParameter("@iErrorNo", System.Data.DbType.Int32, 0, ParameterDirection.InputOutput));
                 dbCmd.Parameters.Add(AddOutParameter("@sErrorMsg", System.Data.DbType.String, "", ParameterDirection.InputOutput));
                
                 // Runs inside the caller's m_Trans, so nothing is committed until the caller
                 // commits.
                 m_db.ExecuteNonQuery(dbCmd, m_Trans);

                 // The master type id returned by the procedure is kept for rebuilding internal
                 // views at the end; that happens only when it is above 0.
                 int iTableId = Convert.ToInt32(m_db.GetParameterValue(dbCmd, "@iMasterTypeId"));

                 int iError = Convert.ToInt32(m_db.GetParameterValue(dbCmd, "@iErrorNo"));
                 // An error number of 0 or less continues. Error 1 clears strErrorMsg and also
                 // continues. Any other positive number appends a newline and the procedure's
                 // message to whatever strErrorMsg held, then returns false; for example error 2
                 // with an empty strErrorMsg yields NewLine followed by the message.
                 if (iError > 0)
                 {
                     if (iError == 1)
                     {
                         strErrorMsg = "";
                     }
                     else
                     {
                         strErrorMsg = strErrorMsg + Environment.NewLine + m_db.GetParameterValue(dbCmd, "@sErrorMsg").ToString();
                         return false;
                     }
                 }

                 // For an import save the incoming ids are copied to OldFieldId and OldFieldViewId
                 // before being replaced, so the object carries both the old and the new ids
                 // afterwards.
                 if (SavefromIE)
                 {
                     objAddField.FieldsDetails.OldFieldId = objAddField.FieldsDetails.FieldId;
                       objAddField.FieldsDetails.OldFieldViewId = objAddField.FieldsDetails.FieldViewId;
                 }

                 objAddField.FieldsDetails.FieldId = Convert.ToInt32(m_db.GetParameterValue(dbCmd, "@iFieldId"));
                 objAddField.FieldsDetails.FieldViewId = Convert.ToInt32(m_db.GetParameterValue(dbCmd, "@iFieldViewId"));
                // The shared m_iCurrentFieldID is updated to the saved id, or to 0 when the
                // procedure returned none.
                m_iCurrentFieldID = objAddField.FieldsDetails.FieldId;
                 
                 // A zero field id from the procedure returns false with no new error text, and
                 // all later steps are skipped.
                 if (objAddField.FieldsDetails.FieldId == 0)
                 {
                     return false;
                 }

                     // For increment fields the existing segment rows are deleted and then
                     // re-inserted one per entry, so the saved set always replaces the old one. A
                     // null or empty FieldIncrement leaves the field with no segments.
                     if (objAddField.FieldsDetails.Behaviour == (int)FieldType.Increment)
                     {
                         string sQry = string.Format("DELETE FROM cCore_MasterFieldsIncrement WHERE iFieldId={0}", objAddField.FieldsDetails.FieldId);
                         dbCmd = m_db.GetSqlStringCommand(sQry);
                         m_db.ExecuteNonQuery(dbCmd, m_Trans);

                         if (objAddField.FieldsDetails.FieldIncrement != null && objAddField.FieldsDetails.FieldIncrement.Length > 0)
                         {
                             for (int i = 0; i < objAddField.FieldsDetails.FieldIncrement.Length; i++)
                             {
                                 dbCmd = m_db.GetStoredProcCommand("pCore_SaveMasterFieldsIncrement");
                                 m_db.AddInParameter(dbCmd, "@iFieldId", System.Data.DbType.Int32, objAddField.FieldsDetails.FieldId);
                                 // Sequence, Type, StartPosition and NumberOfChars are sent as
                                 // DbType.Byte, an unsigned 8-bit type, so their values must lie
                                 // between 0 and 255.
                                 m_db.AddInParameter(dbCmd, "@iSeq", System.Data.DbType.Byte, objAddField.FieldsDetails.FieldIncrement[i].Sequence);
                                 m_db.AddInParameter(dbCmd, "@iType", System.Data.DbType.Byte, objAddField.FieldsDetails.FieldIncrement[i].Type);
                                 m_db.AddInParameter(dbCmd, "@iTypeID", System.Data.DbType.Int32, objAddField.FieldsDetails.FieldIncrement[i].TypeID);
                                 m_db.AddInParameter(dbCmd, "@sValue", System.Data.DbType.String, objAddField.FieldsDetails.FieldIncrement[i].Value);
                                 m_db.AddInParameter(dbCmd, "@iStartPos", System.Data.DbType.Byte, objAddField.FieldsDetails.FieldIncrement[i].StartPosition);
                                 m_db.AddInParameter(dbCmd, "@iNumChars", System.Data.DbType.Byte, objAddField.FieldsDetails.FieldIncrement[i].NumberOfChars);
                                 // Each segment gets a fresh command with its own output pair. The
                                 // first positive @iErrorNo replaces strErrorMsg and returns
                                 // false, while segments already written stay in the open
                                 // transaction.
                                 dbCmd.Parameters.Add(AddOutParameter("@sErrorMsg", System.Data.DbType.String, string.Empty, ParameterDirection.InputOutput));
                                 dbCmd.Parameters.Add(AddOutParameter("@iErrorNo", System.Data.DbType.Int32, 0, ParameterDirection.InputOutput));
                                 int iRetval = m_db.ExecuteNonQuery(dbCmd, m_Trans);
                                 int iNewErrorNo = Convert.ToInt32(m_db.GetParameterValue(dbCmd, "@iErrorNo"));
                                 if (iNewErrorNo > 0)
                                 {
                                     strErrorMsg = m_db.GetParameterValue(dbCmd, "@sErrorMsg").ToString();
                                     return false;
                                 }
                             }
                         }
                     }

                    
                     string sIELangQry = "";
                     // For import saves one SQL batch is built with a block per language entry.
                     // Each block acts only if the language is listed in cCore_LanguageSupported,
                     // then replaces the caption rows for link type 2 keyed by FieldId and link
                     // type 3 keyed by FieldViewId.
                     if (SavefromIE)
                     {
                         sIELangQry = "";
                         if (objAddField.FieldsDetails.LanguageDtls != null)
                            {
                                for (int i = 0; i < objAddField.FieldsDetails.LanguageDtls.Length; i++)
                                {
                                    // The entry's index i becomes the parameter suffix, so two
                                    // entries use @sCaption0 and @sCaption1; FieldId, LanguageID
                                    // and FieldViewId are written straight into the SQL text.
                                    sIELangQry = sIELangQry + string.Format(@"
                            if exists (select iLanguageId  from cCore_LanguageSupported  With (ReadUncommitted) where iLanguageId ={1})
                            begin
                            delete from cCore_MasterLanguage where iLanguageId={1} and iLinkTypeId=2 and iLinkId={0}
                            insert into cCore_MasterLanguage(iLinkTypeId, iLinkId, iLanguageId, sCaption) values(2,{0},{1},@sCaption{2})

                            delete from cCore_MasterLanguage where iLanguageId={1} and iLinkTypeId=3 and iLinkId={3}
                            insert into cCore_MasterLanguage(iLinkTypeId, iLinkId, iLanguageId, sCaption) values(3,{3},{1},@sCaption{2})

                            end ;
                            ", objAddField.FieldsDetails.FieldId, objAddField.FieldsDetails.LanguageDtls[i].LanguageID, i, objAddField.FieldsDetails.FieldViewId);
                                }
                            dbCmd = m_db.GetSqlStringCommand(sIELangQry);
                            for (int i = 0; i < objAddField.FieldsDetails.LanguageDtls.Length; i++)
                            {
                                // Parameter names must match the @sCaption{i} placeholders built
                                // above, index for index. A null caption is bound as an empty
                                // string.
                                m_db.AddInParameter(dbCmd, "@sCaption" + i, System.Data.DbType.String, objAddField.FieldsDetails.LanguageDtls[i].Caption ?? "");
                            }
                            m_db.ExecuteNonQuery(dbCmd, m_Trans);
                         }
                     }

                     int lFieldId = 0;
                     lFieldId = objAddField.FieldsDetails.FieldId;

                     //configurator coneversion insertions only-Start
                     if (!SavefromIE)
                     {
                         // Rules are added only for configurator saves, and only when the field is
                         // flagged as having rules and Rules is not null; a failure returns false
                         // with the message AddRules set.
                         if (objAddField.FieldsDetails.Rules != null && objAddField.FieldsDetails.RuleAttachedOnField)
                         {
                             bool AddRuleResult = AddRules(objAddField.FieldsDetails.Rules, lFieldId, ref strErrorMsg, SavefromIE, objAddField.MasterTypeId);
                             if (!AddRuleResult)
                             {
                                 return false;
                             }
                         }
                     }


                     //Add Field Attachments
                     if (!SavefromIE)
                     {
                         // External modules follow the same gating as rules, using the attachment
                         // flag and a non-null list, and are added with the literal 2 and
                         // ExModType.Extended; a failure returns false.
                         if (objAddField.FieldsDetails.ExternalModules != null && objAddField.FieldsDetails.ExternalModuleAttachedOnField)
                         {
                             bool AddExModResult = AddExternalModule(objAddField.FieldsDetails.ExternalModules, lFieldId, 2, ref strErrorMsg,ExModType.Extended);
                             if (!AddExModResult)
                             {
                                 return false;
                             }
                         }
                     }
                     //configurator insertions only-End



                 #region 'Updation'

                     if (!SavefromIE && iTableId>0)
                     {
                         // Internal views for the returned master type are rebuilt after
                         // configurator saves. A failure is only logged to ExtraFieldCreation.txt,
                         // and SaveField still returns true.
                         if (!ExecutingCreateInternalViews(iTableId, iCompanyId, ref strErrorMsg))
                         {
                             FConvert.LogFile("ExtraFieldCreation.txt", "InternalViews after field creation-> " + strErrorMsg);
                         }
                     }

                 #endregion

                    // True means every step succeeded inside m_Trans; the caller still has to
                    // commit.
                    return true;
             }
             catch (Exception ex)
             {
                 // Any exception is turned into its message and false; rolling back the shared
                 // transaction is left to the caller.
                 strErrorMsg = ex.Message;
                 return false;

             }
        }



        /// <summary>
        /// Updates a field's flags and layout values in place, in a transaction of its own. It
        /// creates m_db for the company when none exists and resets biFont to null and sBackColor
        /// to '' on both tables. Increment segments are rewritten as in SaveField, and the method
        /// returns true only after the commit.
        /// </summary>
        public bool SaveExtrafieldPropsAndFormatting(Fields objFields,int FieldId, int iCompanyId, ref string strErrorMsg)
        {
            DbCommand dbCmd = null;
            // m_db is created only when it is still null, so an existing database object for
            // another company would be reused as it is.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
                
            // The new connection is stored in both the local and the shared m_dbCon, and the using
            // block disposes it when the method leaves.
            using (DbConnection dbCon = m_dbCon = m_db.CreateConnection())
            {
            try
            {
                m_dbCon.Open();

                // ReadUncommitted is used for this transaction, and it replaces whatever m_Trans
                // held before.
                m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);


                   // Booleans are written into the SQL text as 1 or 0, so IsHidden true gives
                   // bHidden=1; integer values and FieldId are written as they stand.
                   string sSqlQry = string.Format(@"update cCore_MasterFields set bHidden={0},
                              bReadOnly={1},bMandatory={2},bInformationField={3},
                              bCopyfromParent={4},bHiddenInGroup={5},
                              bMandatoryInGroup={6},bSpellCheck={7},bAuditTrial={8},
                              bNotAvailableForReports={9},bMergeField={10},bMassUpdate={11},bIncludeInQuickCreate={12},
                              bCannotBeExported={13},
                              bCannotBeImported={14},
                              bPartOfDeliveryAddress={15},
                              bPartOfBillingAddress={16},
                              bMandatoryinRevision={17},
                              iIncludeGroup={18},
                              iBehaviour={19},bWordWrap={20},
                              iColumnSpan={21},iRowSpan={22},iCharacterCasing={23},iTextAlign={24},biFont=null,sBackColor=''
                              where iFieldId={25}", 
                              objFields.IsHidden == true ? 1 : 0, objFields.ReadOnly == true ? 1 : 0, objFields.IsMandatory == true ? 1 : 0, objFields.InformationField == true ? 1 : 0, 
                              objFields.CopyFromParent == true ? 1 : 0, objFields.HiddenInGroup == true ? 1 : 0,
                              objFields.MandatoryInGroup == true ? 1 : 0, objFields.SpellCheck == true ? 1 : 0, objFields.AuditTrial == true ? 1 : 0,
                              objFields.NotAvailableForReports == true ? 1 : 0, objFields.MergeField == true ? 1 : 0, objFields.MassUpdate == true ? 1 : 0, objFields.IncludeInQuickCreate == true ? 1 : 0, 
                              objFields.CannotBeExported == true ? 1 : 0,
                              objFields.CannotBeImported == true ? 1 : 0,
                              objFields.PartOfDeliveryAddress == true ? 1 : 0,
                              objFields.PartOfBillingAddress == true ? 1 : 0,
                              objFields.MandatoryRevision == true ? 1 : 0,
                              objFields.IncludeGroups,
                              objFields.Behaviour,objFields.WordWrap==true?1:0,objFields.ColumnSpan,objFields.RowSpan,objFields.CharacterCasing,objFields.TextAlign, FieldId);
                

                dbCmd = m_db.GetSqlStringCommand(sSqlQry);
                m_db.ExecuteNonQuery(dbCmd, m_Trans);

                // The view table gets a subset of the same values, and every
                // cCore_MasterViewFields row with this iFieldId is updated.
                sSqlQry = string.Format(@"update cCore_MasterViewFields set bHidden={0},
                              bReadOnly={1},bMandatory={2},bHiddenInGroup={3},
                              bMandatoryInGroup={4},
                              bMandatoryinRevision={5},
                              iColumnSpan={6},iRowSpan={7},iCharacterCasing={8},iTextAlign={9},biFont=null,sBackColor=''
                              where iFieldId={10}",
                              objFields.IsHidden == true ? 1 : 0, objFields.ReadOnly == true ? 1 : 0, objFields.IsMandatory == true ? 1 : 0, 
                              objFields.HiddenInGroup == true ? 1 : 0,
                              objFields.MandatoryInGroup == true ? 1 : 0,  
                              objFields.MandatoryRevision == true ? 1 : 0, 
                               objFields.ColumnSpan, objFields.RowSpan, objFields.CharacterCasing, objFields.TextAlign,FieldId);


                dbCmd = m_db.GetSqlStringCommand(sSqlQry);
                m_db.ExecuteNonQuery(dbCmd, m_Trans);

                // Increment segments are replaced by a delete and then one procedure call per
                // entry, with the same byte ranges as in SaveField.
                if (objFields.Behaviour == (int)FieldType.Increment)
                {
                    string sQry = string.Format("DELETE FROM cCore_MasterFieldsIncrement WHERE iFieldId={0}", FieldId);
                    dbCmd = m_db.GetSqlStringCommand(sQry);
                    m_db.ExecuteNonQuery(dbCmd, m_Trans);

                    if (objFields.FieldIncrement != null && objFields.FieldIncrement.Length > 0)
                    {
                        for (int i = 0; i < objFields.FieldIncrement.Length; i++)
                        {
                            dbCmd = m_db.GetStoredProcCommand("pCore_SaveMasterFieldsIncrement");
                            m_db.AddInParameter(dbCmd, "@iFieldId", System.Data.DbType.Int32, FieldId);
                            m_db.AddInParameter(dbCmd, "@iSeq", System.Data.DbType.Byte, objFields.FieldIncrement[i].Sequence);
                            m_db.AddInParameter(dbCmd, "@iType", System.Data.DbType.Byte, objFields.FieldIncrement[i].Type);
                            m_db.AddInParameter(dbCmd, "@iTypeID", System.Data.DbType.Int32, objFields.FieldIncrement[i].TypeID);
                            m_db.AddInParameter(dbCmd, "@sValue", System.Data.DbType.String, objFields.FieldIncrement[i].Value);
                            m_db.AddInParameter(dbCmd, "@iStartPos", System.Data.DbType.Byte, objFields.FieldIncrement[i].StartPosition);
                            m_db.AddInParameter(dbCmd, "@iNumChars", System.Data.DbType.Byte, objFields.FieldIncrement[i].NumberOfChars);
                            dbCmd.Parameters.Add(AddOutParameter("@sErrorMsg", System.Data.DbType.String, string.Empty, ParameterDirection.InputOutput));
                            dbCmd.Parameters.Add(AddOutParameter("@iErrorNo", System.Data.DbType.Int32, 0, ParameterDirection.InputOutput));
                            int iRetval = m_db.ExecuteNonQuery(dbCmd, m_Trans);
                            int iNewErrorNo = Convert.ToInt32(m_db.GetParameterValue(dbCmd, "@iErrorNo"));
                            if (iNewErrorNo > 0)
                            {
                                strErrorMsg = m_db.GetParameterValue(dbCmd, "@sErrorMsg").ToString();
                                // Returning here skips the commit and the rollback in the catch;
                                // the finally block still closes the connection.
                                return false;
                            }
                        }
                    }
                }
                

                

                // The commit comes only after both updates and all segment inserts have succeeded.
                m_Trans.Commit();
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                // Rollback runs only while the transaction is still bound to a connection, because
                // Rollback on a completed transaction throws.
                if(m_Trans != null && m_Trans.Connection != null)
                    m_Trans.Rollback();
                return false;
            }
            finally
            {
                // The connection is closed on every path through m_dbCon, so that field must still
                // point to this connection when the finally block runs.
                if (m_dbCon.State != ConnectionState.Closed) m_dbCon.Close();
            }
            }

            // Reached only after the commit and the close, so true means the changes were stored.
            return true;

        }
        /// <summary>
        /// Returns the master's table name from one of two sources. When the socket layer is on for
        /// this company with masters enabled, and no company is being created, the Table from the
        /// socket's master definition is returned, and exceptions in that branch are not caught
        /// here. Otherwise cCore_MasterDef is queried for 'm'+sModule+'_'+sMasterName. A missing
        /// row or a NULL value gives "" through Convert.ToString, and an exception sets strError
        /// and returns "".
        /// </summary>
        public string GetMasterNameByID(int iMasterTypeId,int iCompanyId, ref string strError)
        {
            string strName = "";
            if (ProngHorn.USESOCKET(iCompanyId) && ProngHorn.GetSocketFlag(iCompanyId).MastersEnabled && !m_IsFromCreateCompany)
            {
                MasterDefRec SocketMasterTypeRec = ProngHorn.LoadMasterDefSocket(iMasterTypeId, iCompanyId);
                return SocketMasterTypeRec.Table;
            }
            else
            {
                try
                {

                    DbCommand dbCmd;
                    string sQry = "";
                    // iMasterTypeId is formatted into the query text, and the query reads without
                    // taking shared locks.
                    sQry = string.Format("select 'm'+sModule+'_'+sMasterName sMasterName from cCore_MasterDef  With (ReadUncommitted)   where iMasterTypeId={0}", iMasterTypeId);
                    dbCmd = m_db.GetSqlStringCommand(sQry);
                    strName = Convert.ToString(m_db.ExecuteScalar(dbCmd));
                    return strName;

                }
                catch (Exception ex)
                {
                    strError = ex.Message;
                    return "";
                }

            }
        }

        /// <summary>
        /// Updating field order of new sequence
        /// </summary>
        private bool FieldOrderUpdate(FieldOrder[] arrFieldOrder, int iMasterTypeId, ref string strErrorMsg)
        {
            // For each entry both field tables get the new order. If the master also has a field
            // whose name is this field's name plus "Name", that field is placed right after it;
            // for example "Customer" at 5 moves "CustomerName" to 6. Lookups are limited to
            // iMasterId equal to iMasterTypeId.
            DbCommand dbCmd = null;
            try
            {
                // Entries are applied in array order inside m_Trans. An empty array returns true,
                // and the first exception stops the loop with earlier updates still in the
                // transaction.
                foreach (FieldOrder obj in arrFieldOrder)
                {
                   // Update Lookup Name Fields as well ,if exists 
                    string sQry = string.Format(@"update dbo.cCore_MasterFields set iFieldOrder={0} where iFieldId={1};
                                                        update cCore_MasterViewFields set iFieldOrder={0} where iFieldId={1}
                                                        if exists (Select iFieldId from vmuCore_MasterFields  With (ReadUncommitted) where sFieldName in(
                                                                    Select sFieldName+'Name' from vmuCore_MasterFields  With (ReadUncommitted) where iFieldId={1} and iMasterId={2}) and iMasterId={2})
                                                        begin
                                                            update dbo.cCore_MasterFields set iFieldOrder={0}+1 where iFieldId in(                                                        
                                                            Select iFieldId from vmuCore_MasterFields  With (ReadUncommitted) where sFieldName in(
                                                            Select sFieldName+'Name' from vmuCore_MasterFields  With (ReadUncommitted) where iFieldId={1} and iMasterId={2}) and iMasterId={2})
                                                            
                                                            update dbo.cCore_MasterViewFields set iFieldOrder={0}+1 where iFieldId in(                                                        
                                                            Select iFieldId from vmuCore_MasterFields With (ReadUncommitted)  where sFieldName in(
                                                            Select sFieldName+'Name' from vmuCore_MasterFields With (ReadUncommitted)  where iFieldId={1} and iMasterId={2}) and iMasterId={2})
                                                        end
                                                        
", obj.Sequence, obj.FieldId, iMasterTypeId);
                    dbCmd = m_db.GetSqlStringCommand(sQry);
                    int iRetVal = m_db.ExecuteNonQuery(dbCmd, m_Trans);
                }
                return true;

            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return false;

            }
            finally 
            {
            }

        }

        /// <summary>
        /// Updating Tab order of new sequence
        /// </summary>
        private bool TabOrderUpdate(TabsOrder[] arrTabsOrder, ref string strErrorMsg)
        {
            // Writes each tab's sequence into cCore_MasterTabs inside m_Trans. Entries are applied
            // in array order, an empty array returns true, and the first exception returns false
            // with its message.
            DbCommand dbCmd = null;
            try
            {
                foreach (TabsOrder obj in arrTabsOrder)
                {
                    string sQry = string.Format("update dbo.cCore_MasterTabs set iTabSequence={0} where iTabId={1}", obj.Sequence, obj.TabId);
                    dbCmd = m_db.GetSqlStringCommand(sQry);
                    int iRetVal = m_db.ExecuteNonQuery(dbCmd, m_Trans);
                }
                return true;

            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return false;

            }
            finally
            {
             }

        }

        ///<summary>
        /// Function for Add Out parameter with all respective values
        ///</summary>
        private DbParameter AddOutParameter(string strParamName, DbType dbtType, object objValue, ParameterDirection pdDirection)
        {
            DbParameter dbParam;
            // The parameter is created from m_db's provider factory, so m_db must be set before
            // any command here is built.
            dbParam = m_db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = strParamName;
            dbParam.DbType = dbtType;
            dbParam.Value = objValue;
            // Output strings need a fixed size to return a value, so @sErrorMsg may return up to
            // 1000 characters, @sModule up to 10 and @sVariable up to 100. Any other name keeps
            // the provider's default size.
            if (strParamName == "@sErrorMsg")
                dbParam.Size = 1000;
            else if (strParamName == "@sModule")
                dbParam.Size = 10;
            else if (strParamName == "@sVariable")
                dbParam.Size = 100;


            // The caller chooses the direction; every call in this class passes InputOutput, so
            // the seeded value is both sent and overwritten with what the procedure returns.
            dbParam.Direction = pdDirection;
            return dbParam;
        }
    }

}
