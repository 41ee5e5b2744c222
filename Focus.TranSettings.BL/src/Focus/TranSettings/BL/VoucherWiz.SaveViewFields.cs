/*
 * Saves one voucher view inside a single database transaction. A new view is inserted and receives
 * its identity id. An existing view is updated, and its roles, users, fields and the
 * external-module rows linked to those fields are deleted first. Roles, users and fields are then
 * inserted again from the passed object, and each field gets a new identity id on which its
 * external modules and filter conditions are keyed. Everything commits or rolls back together, and
 * the caller gets the view id and name, -1 with the error message, or 0 when no view id was
 * obtained.
 */
#region Using

using System;
using System.Data;
using System.Xml.Serialization;
using System.Text;
using System.Data.Common;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using System.ServiceModel;
using Focus.Common.DataStructs;
#endregion

namespace Focus.TranSettings.BL
{
    public partial class VoucherWiz : FBase, IVoucherWiz
    {
        /// <summary>
        /// Saves Voucher View fields
        /// </summary>

        public IdNamePair SaveVoucherViewFields(Focus.TranSettings.DataStructs.VWViews m_Views, int iVoucherType, int iComp)
        {
            // Returns IdNamePair(iViewId, sViewName) on success, IdNamePair(-1, message) on any
            // exception, and IdNamePair(0, sViewName) when the view id is 0 after the first phase.
            // All commands share con and trans, so no write is committed until the commit near the
            // end.
            Database objDB = null;
            DbTransaction trans = null;
            DbCommand cmd = null;
            DbConnection con = null;

            IDataReader reader = null;
            string sQuery = null, sViewFieldCol = null;

            // Suffix derived from the company id and appended to every cCore_Voucher... table name
            // in the queries below; cCore_ExternalModule is used without it.
            string sThousandString = FConvert.GetSuffix(iComp);

            StringBuilder sbViewFldIds = null;

            // iRoleCnt is reused, first as the index over roles and users and later as the running
            // calling order for external modules.
            short iCtrs = 0;
            int iCnt = 0;
            short iRoleCnt = 0;


            try
            {
                // The database is obtained, the connection opened and the transaction begun in
                // this order; trans stays null if any of these fails, which the catch block checks
                // before rolling back.
                objDB = DatabaseWrapper.GetDatabase(iComp, -1, false);
                con = objDB.CreateConnection();

                con.Open();

                trans = con.BeginTransaction();

                sQuery = string.Empty;
                // bNew chooses the path: insert a header row, or update the header and clear
                // everything that hangs off it.
                if (m_Views.bNew)
                {
                    // The trailing SELECT @@IDENTITY makes ExecuteScalar return the id generated
                    // by this insert. The view name is passed as parameter @sViewName, and a null
                    // name is stored as an empty string.
                    sQuery = string.Format(@"INSERT INTO cCore_VoucherViews{5}(iVoucherType,sViewName,iOption,bAllowEntryManually,iLoadDocFrom) VALUES ({0},{1},{2},{3},{4});SELECT @@IDENTITY",
                    iVoucherType,
                    "@sViewName",
                    m_Views.iOption,
                    ToDbBool(m_Views.bAllowEntryManually),
                    m_Views.iLoadDocFrom,
                    sThousandString
                    );
                    cmd = objDB.GetSqlStringCommand(sQuery);
                    objDB.AddInParameter(cmd, "@sViewName", DbType.String, m_Views.sViewName == null ? "" : m_Views.sViewName);
                    // Writes the new id back onto m_Views, so the child inserts below and the
                    // returned pair use it; a null scalar converts to 0, which leads to the
                    // rollback further down.
                    m_Views.iViewId = Convert.ToInt32(objDB.ExecuteScalar(cmd, trans));
                }
                else
                {
                    // The other header values are formatted straight into the statement; only the
                    // name is a parameter.
                    sQuery = string.Format(@"UPDATE cCore_VoucherViews{5} SET iOption = {0}, bAllowEntryManually = {1}, iLoadDocFrom = {2}, sViewName = {3} WHERE iViewId = {4}",
                        m_Views.iOption,
                        ToDbBool(m_Views.bAllowEntryManually),
                        m_Views.iLoadDocFrom,
                        "@sViewName",
                        m_Views.iViewId,
                        sThousandString
                        );
                    cmd = objDB.GetSqlStringCommand(sQuery);
                    objDB.AddInParameter(cmd, "@sViewName", DbType.String, m_Views.sViewName == null ? "" : m_Views.sViewName);
                    objDB.ExecuteNonQuery(cmd, trans);

                    // Role and user links are deleted rather than compared, because the loops
                    // below insert the full current lists again.
                    sQuery = string.Format(@"DELETE FROM cCore_VoucherViewRoles{0} WHERE iViewId = {1}",
                        sThousandString,
                        m_Views.iViewId);

                    cmd = objDB.GetSqlStringCommand(sQuery);
                    objDB.ExecuteNonQuery(cmd, trans);

                    sQuery = string.Format(@"DELETE FROM cCore_VoucherViewUsers{0} WHERE iViewId = {1}",
                        sThousandString,
                        m_Views.iViewId);

                    cmd = objDB.GetSqlStringCommand(sQuery);
                    objDB.ExecuteNonQuery(cmd, trans);

                    // Existing field ids are read before the fields are deleted, because the
                    // external-module rows refer to them through iLinkTypeId and would be left
                    // behind once the fields get new ids.
                    sQuery = string.Format(@"SELECT iViewFieldId FROM cCore_VoucherViewFields{0}  with (ReadUncommitted) WHERE iViewId={1}",sThousandString,m_Views.iViewId);
                    cmd = objDB.GetSqlStringCommand(sQuery);
                    reader = objDB.ExecuteReader(cmd,trans);
                    sbViewFldIds = new StringBuilder() { Length = 0 };
                    sViewFieldCol = string.Empty;
                    // Builds a comma-separated list, e.g. field ids 10, 11 and 14 give "10,11,14"
                    // for the IN clause below.
                    while (reader.Read())
                    {
                        if (sbViewFldIds.Length > 0)
                            sbViewFldIds.Append(',');
                        sbViewFldIds.Append(reader["iViewFieldId"].ToString());
                    }
                    // The reader is closed before the next command runs, since a SQL Server
                    // connection without multiple active result sets can't run another command
                    // while a reader is open on it.
                    reader.Close();
                    // When the view had no fields the list is empty and this delete is skipped, so
                    // no empty IN () clause is ever sent.
                    if (sbViewFldIds.Length > 0)
                    {
                        sViewFieldCol = sbViewFldIds.ToString();
                        sbViewFldIds.Length = 0;
                        // Link type 8 is the value the module inserts below use with iLinkTypeId,
                        // so only module rows of that type tied to this view's old fields are
                        // removed.
                        sQuery = string.Format(@"DELETE FROM cCore_ExternalModule WHERE (iLinkType=8 AND iLinkTypeId IN ({0}))", sViewFieldCol);
                        cmd = objDB.GetSqlStringCommand(sQuery);
                        objDB.ExecuteNonQuery(cmd, trans);
                    }

                    // The fields are deleted last, after their ids were read and their module rows
                    // removed.
                    sQuery = string.Format(@"DELETE FROM cCore_VoucherViewFields{0} WHERE iViewId={1}", sThousandString,m_Views.iViewId);

                    cmd = objDB.GetSqlStringCommand(sQuery);
                    objDB.ExecuteNonQuery(cmd, trans);
                }

                // iViewId is 0 when the insert returned no id or an update was passed with id 0;
                // nothing below runs then, and the transaction is rolled back.
                if (m_Views.iViewId != 0)
                {

                    if (m_Views.ArrRoles != null && m_Views.ArrRoles.Length != 0)
                    {
                        for (iRoleCnt = 0; iRoleCnt < m_Views.ArrRoles.Length; iRoleCnt++)
                        {
                            // Only positive ids are linked. Zero or negative entries are skipped
                            // without error, here and in ArrUsers below.
                            if (m_Views.ArrRoles[iRoleCnt] > 0)
                            {
                                sQuery = string.Format(@"INSERT INTO cCore_VoucherViewRoles{0}( iViewId, iRoleId) VALUES ( {1}, {2} )",sThousandString,
                                                        m_Views.iViewId,
                                                        m_Views.ArrRoles[iRoleCnt]);
                                cmd = objDB.GetSqlStringCommand(sQuery);
                                objDB.ExecuteNonQuery(cmd, trans);
                            }
                        }
                    }

                    if (m_Views.ArrUsers != null && m_Views.ArrUsers.Length != 0)
                    {
                        for (iRoleCnt = 0; iRoleCnt < m_Views.ArrUsers.Length; iRoleCnt++)
                        {
                            if (m_Views.ArrUsers[iRoleCnt] > 0)
                            {
                                sQuery = string.Format(@"INSERT INTO cCore_VoucherViewUsers{0}(iViewId,iUserId) VALUES ({1},{2})",sThousandString,
                            m_Views.iViewId,
                            m_Views.ArrUsers[iRoleCnt]);
                                cmd = objDB.GetSqlStringCommand(sQuery);
                                objDB.ExecuteNonQuery(cmd, trans);
                            }
                        }
                    }


                    // A null or empty ArrFields leaves the view with no fields, since on the
                    // update path the old ones are already deleted.
                    if (m_Views.ArrFields != null && m_Views.ArrFields.Length != 0)
                    {

                        for (iCtrs = 0; iCtrs < m_Views.ArrFields.Length; iCtrs++)
                        {
                            // iFieldOrder is the array position plus one, so the first field gets
                            // order 1, and {40} is the table suffix. The argument at {14} is null,
                            // which string.Format writes as empty text, so "{14}{15}" becomes just
                            // the master type id and the 39 values line up with the 39 columns. An
                            // iMasterTypeId of -1 is stored as 0.
                            sQuery = string.Format(@"INSERT INTO cCore_VoucherViewFields{40} (iViewId,iFieldOrder,iFieldId,sCaption,
                                                       iFieldBehaviour,iDataTypeId,iMaxSize,sDefaultValue,iDisplayControlType,
                                                       iCalenderType,iNoDecimal,bDefault,dMinimumValue,dMaximumValue,
                                                       iMasterTypeId,sPreload,sRestrictFormula,iRoundOff,sRestrictMessage,
                                                       iApportion,sGroupName,sEntryValidation,sValidationMessage,sToolTip,sBannerText,
                                                       sRegularExpression,sErrorMessage,iColSpan,iRowSpan,iCharacterCasing,
                                                       iTextAlign,biFont,iBackColor,bExternalModuleAttached,bRuleAttached, bMandatory, 
                                                       iColumnWidth, bClearDate, bHideNet) VALUES 
                                                       ({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14}{15},
                                                       {16},{17},{18},{19},{20},{21},{22},{23},{24},{25},{26}
                                                       ,{27},{28},{29},{30},{31},{32},{33},{34},{35}, {36}, {37}, {38}, {39});SELECT @@IDENTITY",
                                                                    m_Views.iViewId,
                                                                    (iCtrs + 1),
                                                                    m_Views.ArrFields[iCtrs].iFieldId,
                                                                    "@sCaption",
                                                                    m_Views.ArrFields[iCtrs].iFieldBehaviour,
                                                                    m_Views.ArrFields[iCtrs].iDataTypeId,
                                                                    m_Views.ArrFields[iCtrs].iMaxSize,
                                                                    "@sDefaultValue",
                                                                    m_Views.ArrFields[iCtrs].iDisplayControlType,
                                                                    m_Views.ArrFields[iCtrs].iCalenderType,
                                                                    m_Views.ArrFields[iCtrs].iNoDecimal,
                                                                    m_Views.ArrFields[iCtrs].bDefault ? 1 : 0,
                                                                    m_Views.ArrFields[iCtrs].dMinimumValue,
                                                                    m_Views.ArrFields[iCtrs].dMaximumValue,
                                                                    null,
                                                                    m_Views.ArrFields[iCtrs].iMasterTypeId == -1 ? 0 : m_Views.ArrFields[iCtrs].iMasterTypeId,
                                                                    "@sPreload",
                                                                    "@sRestrictFormula",
                                                                    m_Views.ArrFields[iCtrs].iRoundOff,
                                                                    "@sRestrictMessage",
                                                                    m_Views.ArrFields[iCtrs].iApportion,
                                                                    "@sGroupName",
                                                                    "@sEntryValidation",
                                                                    "@sValidationMessage",
                                                                    "@sToolTip",
                                                                    "@sBannerText",
                                                                    "@sRegularExpression",
                                                                    "@sErrorMessage",
                                                                    m_Views.ArrFields[iCtrs].iColSpan,
                                                                    m_Views.ArrFields[iCtrs].iRowSpan,
                                                                    m_Views.ArrFields[iCtrs].iCharacterCasing,
                                                                    m_Views.ArrFields[iCtrs].iTextAlign,
                                                                    "@biFont",
                                                                    m_Views.ArrFields[iCtrs].iBackColor,
                                                                    m_Views.ArrFields[iCtrs].bExternalModuleAttached ? 1 : 0,
                                                                    m_Views.ArrFields[iCtrs].bRuleAttached ? 1 : 0,
                                                                    m_Views.ArrFields[iCtrs].bMandatory ? 1 : 0,
                                                                    m_Views.ArrFields[iCtrs].iColumnWidth,
                                                                    m_Views.ArrFields[iCtrs].bClearDate ? 1 : 0,
                                                                    m_Views.ArrFields[iCtrs].bHideNetFromSummary ? 1 : 0,
                                                                    sThousandString
                                                                    );
                            cmd = objDB.GetSqlStringCommand(sQuery);
                            // Null strings are stored as empty text and a null font as an empty
                            // byte array, so every parameter named in the statement receives a
                            // value.
                            objDB.AddInParameter(cmd, "@sCaption", DbType.String, m_Views.ArrFields[iCtrs].sCaption == null ? "" : m_Views.ArrFields[iCtrs].sCaption);
                            objDB.AddInParameter(cmd, "@sDefaultValue", DbType.String, m_Views.ArrFields[iCtrs].sDefaultValue == null ? "" : m_Views.ArrFields[iCtrs].sDefaultValue);
                            objDB.AddInParameter(cmd, "@sPreload", DbType.String, m_Views.ArrFields[iCtrs].sPreload == null ? "" : m_Views.ArrFields[iCtrs].sPreload);
                            objDB.AddInParameter(cmd, "@sRestrictFormula", DbType.String, m_Views.ArrFields[iCtrs].sRestrictFormula == null ? "" : m_Views.ArrFields[iCtrs].sRestrictFormula);
                            objDB.AddInParameter(cmd, "@sRestrictMessage", DbType.String, m_Views.ArrFields[iCtrs].sRestrictMessage == null ? "" : m_Views.ArrFields[iCtrs].sRestrictMessage);
                            objDB.AddInParameter(cmd, "@sGroupName", DbType.String, m_Views.ArrFields[iCtrs].sGroupName == null ? "" : m_Views.ArrFields[iCtrs].sGroupName);
                            objDB.AddInParameter(cmd, "@sEntryValidation", DbType.String, m_Views.ArrFields[iCtrs].sEntryValidation == null ? "" : m_Views.ArrFields[iCtrs].sEntryValidation);
                            objDB.AddInParameter(cmd, "@sValidationMessage", DbType.String, m_Views.ArrFields[iCtrs].sValidationMessage == null ? "" : m_Views.ArrFields[iCtrs].sValidationMessage);
                            objDB.AddInParameter(cmd, "@sToolTip", DbType.String, m_Views.ArrFields[iCtrs].sToolTip == null ? "" : m_Views.ArrFields[iCtrs].sToolTip);
                            objDB.AddInParameter(cmd, "@sBannerText", DbType.String, m_Views.ArrFields[iCtrs].sBannerText == null ? "" : m_Views.ArrFields[iCtrs].sBannerText);
                            objDB.AddInParameter(cmd, "@sRegularExpression", DbType.String, m_Views.ArrFields[iCtrs].sRegularExpression == null ? "" : m_Views.ArrFields[iCtrs].sRegularExpression);
                            objDB.AddInParameter(cmd, "@sErrorMessage", DbType.String, m_Views.ArrFields[iCtrs].sErrorMessage == null ? "" : m_Views.ArrFields[iCtrs].sErrorMessage);
                            objDB.AddInParameter(cmd, "@biFont", DbType.Binary, m_Views.ArrFields[iCtrs].biFont == null ? new byte[0] : m_Views.ArrFields[iCtrs].biFont);

                            // The new identity becomes the field's iViewFieldId, on which the
                            // external-module and filter-condition rows below are keyed.
                            m_Views.ArrFields[iCtrs].iViewFieldId = Convert.ToInt32(objDB.ExecuteScalar(cmd, trans));

                            if (m_Views.ArrFields[iCtrs].ArrRules != null && m_Views.ArrFields[iCtrs].ArrRules.Length != 0)
                            {
                                // Rules are saved with the view id and company only; this call is
                                // given neither trans nor con.
                                SaveMasterRules(null, m_Views.ArrFields[iCtrs].ArrRules, m_Views.iViewId, iComp);
                            }
                            if (m_Views.ArrFields[iCtrs].ArrExternalModules != null && m_Views.ArrFields[iCtrs].ArrExternalModules.Length != 0)
                            {
                                // iRoleCnt restarts at 0 for each field and counts only non-null
                                // modules, so calling orders have no gaps: entries [A, null, B]
                                // are stored with orders 1 and 2.
                                for (iCnt = 0, iRoleCnt = 0; iCnt < m_Views.ArrFields[iCtrs].ArrExternalModules.Length; iCnt++)
                                {
                                    if (m_Views.ArrFields[iCtrs].ArrExternalModules[iCnt] != null)
                                    {
                                        iRoleCnt++;
                                        // Each module row is linked with type 8 to the field's new
                                        // iViewFieldId, which is the pair the earlier delete on
                                        // the update path matches.
                                        sQuery = string.Format(@" INSERT INTO cCore_ExternalModule (iOnEvent,sButton,iModuleType,sModuleName,sClassName,sFunctionName,iCallingOrder,iLinkType,iLinkTypeId) VALUES ({0},{1},{2},{3},{4},{5},{6},{7},{8})",
                                    m_Views.ArrFields[iCtrs].ArrExternalModules[iCnt].OnEvent,
                                    "@sButton",
                                    m_Views.ArrFields[iCtrs].ArrExternalModules[iCnt].ModuleType,
                                    "@sModuleName",
                                    "@sClassName",
                                    "@sFunctionName",
                                    iRoleCnt,
                                    8,
                                    m_Views.ArrFields[iCtrs].iViewFieldId);

                                        cmd = objDB.GetSqlStringCommand(sQuery);
                                        // ToSqlText turns null captions and names into empty
                                        // strings before they become parameters.
                                        objDB.AddInParameter(cmd, "@sButton", DbType.String, ToSqlText(m_Views.ArrFields[iCtrs].ArrExternalModules[iCnt].ButtonCaption));
                                        objDB.AddInParameter(cmd, "@sModuleName", DbType.String, ToSqlText(m_Views.ArrFields[iCtrs].ArrExternalModules[iCnt].ModuleName));
                                        objDB.AddInParameter(cmd, "@sClassName", DbType.String, ToSqlText(m_Views.ArrFields[iCtrs].ArrExternalModules[iCnt].ClassName));
                                        objDB.AddInParameter(cmd, "@sFunctionName", DbType.String, ToSqlText(m_Views.ArrFields[iCtrs].ArrExternalModules[iCnt].FunctionName));
                                        objDB.ExecuteNonQuery(cmd, trans);
                                    }
                                }
                            }
                        }

                        //End of Saving Voucher ViewFields

                        //Save the Filter criteria details
                        if (m_Views.ArrFields != null && m_Views.ArrFields.Length != 0)
                        {
                            // Errors while saving filter conditions reach the outer catch, so the
                            // whole save rolls back and the caller receives the failure result.
                            for (int iFieldCtr = 0; iFieldCtr < m_Views.ArrFields.Length; iFieldCtr++)
                            {
                                // Filter conditions are written in a second pass over the fields,
                                // after every field already has its new iViewFieldId. A field
                                // whose iFieldId is 35 gets no filter handling here.
                                if (m_Views.ArrFields[iFieldCtr].iFieldId != 35)
                                {
                                    // For non-body fields of data type 12 the id is masked to its
                                    // low 24 bits, e.g. 16777221 & 16777215 = 5, on the object in
                                    // memory.
                                    if (!m_Views.ArrFields[iFieldCtr].bBody && m_Views.ArrFields[iFieldCtr].iDataTypeId == 12)
                                        m_Views.ArrFields[iFieldCtr].iFieldId = m_Views.ArrFields[iFieldCtr].iFieldId & 16777215;

                                    // Clears any filter rows already stored under this view-field
                                    // id before the current criteria are inserted.
                                    sQuery = string.Format("Delete from cCore_VoucherFilterConditionDetails{0} where iField = {1}", sThousandString,m_Views.ArrFields[iFieldCtr].iViewFieldId);
                                    cmd = objDB.GetSqlStringCommand(sQuery);
                                    objDB.ExecuteNonQuery(cmd, trans);
                                    if (m_Views.ArrFields[iFieldCtr].ArrFilterCriteria != null && m_Views.ArrFields[iFieldCtr].ArrFilterCriteria.Length != 0)
                                    {
                                        for (int iCriteriaCount = 0; iCriteriaCount < m_Views.ArrFields[iFieldCtr].ArrFilterCriteria.Length; iCriteriaCount++)
                                        {
                                            // When FilterFieldID is positive, its number replaces
                                            // the FilterField text, e.g. FilterFieldID 42 stores
                                            // "42"; otherwise the existing FilterField text is
                                            // kept. The criteria object itself is changed, not
                                            // only the value written.
                                            m_Views.ArrFields[iFieldCtr].ArrFilterCriteria[iCriteriaCount].FilterField = m_Views.ArrFields[iFieldCtr].ArrFilterCriteria[iCriteriaCount].FilterFieldID > 0 ? m_Views.ArrFields[iFieldCtr].ArrFilterCriteria[iCriteriaCount].FilterFieldID.ToString() : m_Views.ArrFields[iFieldCtr].ArrFilterCriteria[iCriteriaCount].FilterField;
                                            // The insert names no columns, so the eight values
                                            // must match the table's column order; {8} is the
                                            // table suffix, and the three text values are
                                            // parameters.
                                            sQuery = string.Format(@"insert into cCore_VoucherFilterConditionDetails{8} 
                                values({0},{1},{2},{3},{4},{5},{6},{7})",
                                                m_Views.ArrFields[iFieldCtr].iViewFieldId,
                                                m_Views.ArrFields[iFieldCtr].ArrFilterCriteria[iCriteriaCount].FilterOnColumnValue,
                                                "@sFilterOnColumn",
                                                m_Views.ArrFields[iFieldCtr].ArrFilterCriteria[iCriteriaCount].OperatorID,
                                                m_Views.ArrFields[iFieldCtr].ArrFilterCriteria[iCriteriaCount].CompareWith,
                                                "@sFilterField",
                                                "@sLinkField",
                                                m_Views.ArrFields[iFieldCtr].ArrFilterCriteria[iCriteriaCount].Conjunction,sThousandString);

                                            cmd = objDB.GetSqlStringCommand(sQuery);
                                            objDB.AddInParameter(cmd, "@sFilterOnColumn", DbType.String, ToSqlText(m_Views.ArrFields[iFieldCtr].ArrFilterCriteria[iCriteriaCount].FilterOnColumn));
                                            objDB.AddInParameter(cmd, "@sFilterField", DbType.String, ToSqlText(m_Views.ArrFields[iFieldCtr].ArrFilterCriteria[iCriteriaCount].FilterField));
                                            objDB.AddInParameter(cmd, "@sLinkField", DbType.String, ToSqlText(m_Views.ArrFields[iFieldCtr].ArrFilterCriteria[iCriteriaCount].LinkField));
                                            objDB.ExecuteNonQuery(cmd, trans);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The commit is reached only when a view id exists and every step above
                    // succeeded; any exception skips it and goes to the catch.
                    trans.Commit();
                }
                else
                {
                    // This also undoes the deletes made on the update path, and the returned id is
                    // forced to 0.
                    trans.Rollback();
                    m_Views.iViewId = 0;
                }
            }
            catch (Exception e)
            {
                // The error is logged with the current time, kept in m_strCatchException, and
                // returned as the name of an IdNamePair with id -1, which callers can tell apart
                // from 0 and from a real id.
                FConvert.LogFile("VoucherWizard.txt", string.Format("Save voucher view fields:\t{0}\t{1}", System.DateTime.Now, e.Message));
                m_strCatchException = e.Message;
                // trans is null when the failure came while getting the database, opening the
                // connection or beginning the transaction.
                if (trans != null)
                    trans.Rollback();
                return new IdNamePair(-1, e.Message);
            }
            finally
            {
                // Runs on every path, including the return from the catch, so the connection is
                // closed whether the save committed, rolled back or failed.
                if (con != null && con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }

            // The name returned is the one on the object, which may be null even though an empty
            // string was stored.
            return new IdNamePair(m_Views.iViewId, m_Views.sViewName);

        }

        /// <summary>
        /// Turns null into an empty string and anything else into its ToString text, e.g. a null
        /// ButtonCaption is stored as "".
        /// </summary>
        private static string ToSqlText(object value)
        {
            return value == null ? "" : value.ToString();
        }

        /// <summary>
        /// Returns true when mCore_Company has a bit column named bIsMongoDBEnable and the value
        /// read from it is 1. When that column is absent, the batch selects 0 and the result is
        /// false.
        /// </summary>
        public bool IsMongoEnabled(ref Database objDB)
        {
            // The schema check matches the column by name, table and bit type; a null flag value
            // counts as 0 through isnull.
            string sQry = string.Empty;
            sQry = string.Format(@"if exists( SELECT table_name
            FROM INFORMATION_SCHEMA.COLUMNS where data_type = 'bit' and column_name='bIsMongoDBEnable' 
            and table_name='mCore_Company') 
            begin
              select isnull(bIsMongoDBEnable,0) from mCore_Company
            end
            else
            begin
	            select 0
            end");

            // ExecuteScalar reads the first column of the first row. A bit value converts to 0 or
            // 1, and a null result, such as when mCore_Company has no rows, converts to 0.
            byte iYrs = Convert.ToByte(objDB.ExecuteScalar(CommandType.Text, sQry));
            if (iYrs == 1)
            {
                // When the first read gave 1, the flag is read again with a plain select, and that
                // second value decides the result.
                sQry = string.Format(@"select isnull(bIsMongoDBEnable,0) from mCore_Company");
                iYrs = Convert.ToByte(objDB.ExecuteScalar(CommandType.Text, sQry));
            }
            // Any nonzero byte counts as enabled.
            return iYrs > 0;
        }
    }
}
