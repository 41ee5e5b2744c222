/*
 * Reads and writes a company's questionnaire setup: the questions of each profile, the scored
 * answer ranges (details) of each question, and the point bands (results) of each profile. Each
 * public method gets the company's Database from DatabaseWrapper and keeps it in the shared objDB
 * field, which the private helpers IsColumnOfTable and GetQuestionIdByName read, so those helpers
 * only work after a public method has set it. Read methods turn reader rows into Questions,
 * FieldStruct or QuestionnaireResult arrays. Save methods call stored procedures that answer
 * through @iErrorNo and @sErrorMsg output parameters. Exceptions are not passed on: they set
 * iErrorNo to -1 and strErrorMsg to the exception text. ExportQuestionnaire collects every
 * question, detail and band into one array, ImportQuestionnaire replays such an array inside one
 * transaction, and two static helpers move arrays to and from XML files.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.Data.Common;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Masters.DataStructs;
using Focus.DatabaseFactory;
using System.Text;

using Focus.Common.DataStructs;

namespace Focus.CoreMasters.BL
{
    /// <summary>
    /// Class Questionnaire
    /// </summary>
    public class Questionnaire : IQuestionnaire
    {
        #region Declarations

        /// <summary>
        /// Nothing in this class assigns this public field; ImportQuestionnaire passes its current
        /// value to FDateTime.NowLong.
        /// </summary>
        public CalendarType m_objCalType;
        /// <summary>
        /// Shared by every method. Most public methods replace it on each call, deleteQuestion and
        /// ImportQuestionnaire set it back to null when they finish, and ExportQuestionnaire and
        /// ImportQuestionnaire fetch a new one only when it is null.
        /// </summary>
        Database objDB = null;
        /// <summary>
        /// Held as a field so the transaction opened at the start of ImportQuestionnaire stays
        /// reachable across its loop and its catch block.
        /// </summary>
        DbTransaction m_Trans;

        #endregion Declarations

        /// <summary>
        /// Function to Get Questionnaire Info
        /// </summary>
        /// <param name="iProfileID">iProfileID</param>
        /// <param name="iErrorNo">iErrorNo</param>
        /// <param name="strErrorMsg">strErrorMsg</param>
        /// <param name="iCompanyID">iCompanyID</param>
        /// <returns>object</returns>
        public Questions[] getQuestions(byte iProfileID, ref int iErrorNo, ref string strErrorMsg, int iCompanyID)
        {

            // The success path never writes iErrorNo or strErrorMsg, so callers must set them to
            // their success values before the call.
            objDB = DatabaseWrapper.GetDatabase(iCompanyID);
            DbConnection deConnection = null;
            List<Questions> lstQuestion = new List<Questions>();
            Questions objQuestion;
            string strSQLQuery = string.Empty;

            try
            {
                // The using block disposes the connection when the block ends; the finally block
                // also closes it if it is still open.
                using (deConnection = objDB.CreateConnection())
                {
                    deConnection.Open();
                    // Returns each distinct question of the profile. The left join keeps questions
                    // whose field id matches no master field, and their caption comes back empty.
                    // The profile id is a byte, so the text joined into the query is a number from
                    // 0 to 255; for example, profile 3 ends the query with "WHERE iProfileId = 3".
                    strSQLQuery = "  SELECT DISTINCT iQuestionId ,sQuestion, Case When iSnULL(iFieldType,0) = 0 THEN   vmuCore_MasterFields.sCaption ELSE  '' END sCaption,mCore_QuestionnaireSetup.iFieldId" +
                                    "\r\n                                    FROM mCore_QuestionnaireSetup  " +
									"\r\n\t\t\t\t\t\t\t\t\tLEFT join vmuCore_MasterFields on vmuCore_MasterFields.iFieldId =mCore_QuestionnaireSetup.iFieldId" +
                                    "\r\n                                    WHERE iProfileId = " + iProfileID + "";
                    IDataReader drQueInfo = objDB.ExecuteReader(CommandType.Text, strSQLQuery);
                    while (drQueInfo.Read())
                    {
                        objQuestion = new Questions();
                        // The id is converted through its string form, so a null column becomes an
                        // empty string and the conversion throws, which sends control to the catch
                        // block.
                        objQuestion.QuestionId = Convert.ToInt32(drQueInfo["iQuestionId"].ToString());
                        objQuestion.Question = drQueInfo["sQuestion"].ToString();
                        objQuestion.FieldName = drQueInfo["sCaption"].ToString();
                        // An empty caption means the question is not tied to a master field
                        // (iFieldType other than 0), so the name comes from the VariableName
                        // description of iFieldId instead.
                        if (objQuestion.FieldName == string.Empty)
                        {
                            objQuestion.FieldName = EnumUtils.DescriptionOf((VariableName)Convert.ToInt32(drQueInfo["iFieldId"]));
                        }
                        lstQuestion.Add(objQuestion);
                    }
                    drQueInfo.Close();
                    drQueInfo.Dispose();
                    // The query has no ORDER BY, so the array keeps whatever row order the
                    // database returns.
                    return lstQuestion.ToArray();
                }
            }
            catch (Exception ex)
            {
                // On failure the questions read before the error are still returned, together with
                // iErrorNo -1 and the full exception text.
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return lstQuestion.ToArray();
            }
            finally
            {
                objQuestion = null;
                if (deConnection.State != ConnectionState.Closed)
                {
                    deConnection.Close();
                }
                strSQLQuery = null;
            }
        }

        /// <summary>
        /// Lists the rows of a master table as answer choices. Each row becomes a Questions whose
        /// TextValue1 holds the display column, and the value column is selected but not copied
        /// into the result.
        /// </summary>
        public Questions[] getMasterItems(string sMasterTableName, string sValueFieldName, string sDisplayFieldName, ref int iErrorNo, ref string strErrorMsg, int iCompanyID)
        {

            objDB = DatabaseWrapper.GetDatabase(iCompanyID);
            DbConnection deConnection = null;
            List<Questions> lstQuestion = new List<Questions>();
            Questions objQuestion;
            string strSQLQuery = string.Empty;

            try
            {
                using (deConnection = objDB.CreateConnection())
                {
                    deConnection.Open();
                    // Table and column names cannot be sent as parameters, so both are checked
                    // against the schema before being joined into the SQL text.
                    if (!IsColumnOfTable(sMasterTableName, sValueFieldName) || !IsColumnOfTable(sMasterTableName, sDisplayFieldName))
                    {
                        // The exception is caught below like any database error, so the caller
                        // receives null with iErrorNo -1.
                        throw new ArgumentException("Invalid master table or field name.");
                    }
                    // For example, table mItem with value column iId and display column sName
                    // gives " Select iId,sName from mItem".
                    strSQLQuery = " Select " + sValueFieldName + "," + sDisplayFieldName + " from " + sMasterTableName;
                    IDataReader drMasterItem = objDB.ExecuteReader(CommandType.Text, strSQLQuery.ToString());
                    while (drMasterItem.Read())
                    {
                        objQuestion = new Questions();
                        // The column is looked up by the caller's name, which the schema check
                        // above has already matched to the table.
                        objQuestion.TextValue1 = drMasterItem[sDisplayFieldName].ToString();
                        lstQuestion.Add(objQuestion);
                    }
                    drMasterItem.Close();
                    drMasterItem.Dispose();
                    return lstQuestion.ToArray();
                }
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                // Unlike getQuestions, a failure here returns null rather than the rows read so
                // far.
                return null;
            }
            finally
            {
                strSQLQuery = null;
                objQuestion = null;
                if (deConnection.State != ConnectionState.Closed)
                {
                    deConnection.Close();
                }

            }
        }


        /// <summary>
        /// Returns true only when the table exists and has the named column; an unknown table makes
        /// OBJECT_ID null, so the result is 0.
        /// </summary>
        private bool IsColumnOfTable(string sTableName, string sColumnName)
        {
            // COL_LENGTH is null when the column is missing, so both checks must pass to give 1.
            // The names are sent as parameters, and the method uses the objDB field, which the
            // calling method sets first.
            DbCommand dbCmd = objDB.GetSqlStringCommand("SELECT CASE WHEN OBJECT_ID(@sTableName) IS NOT NULL AND COL_LENGTH(@sTableName, @sColumnName) IS NOT NULL THEN 1 ELSE 0 END");
            objDB.AddInParameter(dbCmd, "@sTableName", DbType.String, sTableName);
            objDB.AddInParameter(dbCmd, "@sColumnName", DbType.String, sColumnName);
            return Convert.ToInt32(objDB.ExecuteScalar(dbCmd)) == 1;
        }

        /// <summary>
        /// Despite its name, this method filters by language id. It lists the fields of master 1
        /// with their captions in that language, leaving out the iMasterId and iRowIndex fields.
        /// </summary>
        public FieldStruct[] getFieldDetailsByProfileID(byte iLanguageId, ref int iErrorNo, ref string strErrorMsg, int iCompanyID)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyID);
            DbConnection deConnection = null;
            List<FieldStruct> lstFieldDetails = new List<FieldStruct>();
            string strSQLQuery = string.Empty;
            try
            {
                using (deConnection = objDB.CreateConnection())
                {
                    deConnection.Open();
                    // A field is returned only when every inner join matches: language caption,
                    // field, master field, table and tab. The isnull calls turn missing link data
                    // into empty strings or 0, so the conversions below never see DBNull in those
                    // columns.
                    strSQLQuery = string.Format(@"SELECT     dbo.cCore_Fields.iDataTypeId, dbo.cCore_MasterLanguage.sCaption AS Caption, dbo.cCore_Fields.iFieldId, isnull(dbo.cCore_MasterFields.sDefaultValue,'') sDefaultValue, 
                                                  isnull(dbo.cCore_MasterFields.iLinkMasterId,0) iLinkMasterId, isnull(dbo.cCore_MasterFields.sExternalTableName,'') sExternalTableName, isnull(dbo.cCore_MasterFields.sExternalValueMember, '') sExternalValueMember,
                                                  isnull(dbo.cCore_MasterFields.sExternalDisplayMember,'') sExternalDisplayMember
                                                FROM         dbo.cCore_MasterLanguage INNER JOIN
                                                  dbo.cCore_MasterTabs INNER JOIN
                                                  dbo.cCore_MasterTables ON dbo.cCore_MasterTabs.iTabId = dbo.cCore_MasterTables.iTabId INNER JOIN
                                                  dbo.cCore_Fields INNER JOIN
                                                  dbo.cCore_MasterFields ON dbo.cCore_Fields.iFieldId = dbo.cCore_MasterFields.iFieldId ON dbo.cCore_MasterTables.iTableId = dbo.cCore_MasterFields.iTableId ON 
                                                  dbo.cCore_MasterLanguage.iLinkId = dbo.cCore_Fields.iFieldId
                                                WHERE     (dbo.cCore_MasterLanguage.iLanguageId = {0}) AND (dbo.cCore_MasterTabs.iMasterId = 1) AND cCore_MasterFields.sFieldName <> 'iMasterId' and cCore_MasterFields.sFieldName <> 'iRowIndex'", iLanguageId);

                    IDataReader drMasterFields = objDB.ExecuteReader(CommandType.Text, strSQLQuery.ToString());
                    while (drMasterFields.Read())
                    {
                        FieldStruct objfieldstruct = new FieldStruct();
                        objfieldstruct.FieldId = Convert.ToInt32(drMasterFields["iFieldId"].ToString());
                        objfieldstruct.Caption = drMasterFields["Caption"].ToString();
                        // Unlike iFieldId, this column is converted without going through a
                        // string; a null value still becomes 0 through Convert.ToInt32.
                        objfieldstruct.DataType = Convert.ToInt32(drMasterFields["iDataTypeId"]);
                        objfieldstruct.MasterTableName = drMasterFields["sExternalTableName"].ToString();
                        objfieldstruct.LinkMasterId = Convert.ToInt32(drMasterFields["iLinkMasterId"]);
                        objfieldstruct.DisplayFieldName = drMasterFields["sExternalDisplayMember"].ToString();
                        objfieldstruct.ValueFieldName = drMasterFields["sExternalValueMember"].ToString();
                        objfieldstruct.DefaultValue = drMasterFields["sDefaultValue"].ToString();
                        lstFieldDetails.Add(objfieldstruct);
                    }
                    drMasterFields.Close();
                    drMasterFields.Dispose();
                    return lstFieldDetails.ToArray();
                }
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                // A failure returns the fields read so far, with iErrorNo -1.
                return lstFieldDetails.ToArray();
            }
            finally
            {
                strSQLQuery = null;
                if (deConnection.State != ConnectionState.Closed)
                {
                    deConnection.Close();
                }
                // strSQLQuery is cleared both before and after the close; it is already null by
                // this point.
                strSQLQuery = null;
            }
        }

        /// <summary>
        /// Returns the answer ranges of one question, decoded by data type, followed by one empty
        /// entry that callers receive as the last element.
        /// </summary>
        public Questions[] getQuestionnaireSetUpDetails(int iQuestionId, ref int iErrorNo, ref string strErrorMsg, int iCompanyID)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyID);
            DbConnection deConnection = null;
            List<Questions> listQuestionDetails = new List<Questions>();
            string strSQLQuery = string.Empty;

            try
            {
                using (deConnection = objDB.CreateConnection())
                {
                    deConnection.Open();
                    // A question with iFieldType 0 takes its data type from cCore_Fields, and any
                    // other field type is read as type 6, so its ranges are decoded as decimals.
                    // Because both joins are inner joins, a question whose field id has no
                    // cCore_Fields row returns no stored details.
                    strSQLQuery = @"
                                SELECT iQuestionDetailId,[sValue1],[sValue2],[fPoints],[sRemarks],case mCore_QuestionnaireSetup.iFieldType when 0 then cCore_Fields.iDataTypeId else 6 end iDataTypeId
                                FROM [dbo].mCore_QuestionnaireSetupDetails 
                                join mCore_QuestionnaireSetup on mCore_QuestionnaireSetup.iQuestionId =mCore_QuestionnaireSetupDetails.iQuestionId
                                join cCore_Fields on cCore_Fields.iFieldId =mCore_QuestionnaireSetup.iFieldId
                                where mCore_QuestionnaireSetupDetails.iQuestionId = " + iQuestionId + "";
                    IDataReader drQuestionDetails = objDB.ExecuteReader(CommandType.Text, strSQLQuery);
                    while (drQuestionDetails.Read())
                    {
                        Questions objQuestionDetails = new Questions();
                        objQuestionDetails.QuestionDetailId = Convert.ToInt32(drQuestionDetails["iQuestionDetailId"].ToString());
                        // For example, type 3 with sValue1 "10" and sValue2 "20" sets NumValue1 to
                        // 10 and NumValue2 to 20. A type that no branch lists, such as 7 or 10,
                        // leaves every value field at its default, and only Points and Remarks are
                        // filled.
                        objQuestionDetails.DataTypeId = Convert.ToInt32(drQuestionDetails["iDataTypeId"]);
                        // Types 0, 2, 8 and 9 hold a single text answer, so sValue2 is not read
                        // for them.
                        if ((objQuestionDetails.DataTypeId == 0) || (objQuestionDetails.DataTypeId == 2) || (objQuestionDetails.DataTypeId == 8) || (objQuestionDetails.DataTypeId == 9))
                        {
                            objQuestionDetails.TextValue1 = drQuestionDetails["sValue1"].ToString();
                        }
                        else if ((objQuestionDetails.DataTypeId == 1) || (objQuestionDetails.DataTypeId == 13) || (objQuestionDetails.DataTypeId == 3) || (objQuestionDetails.DataTypeId == 4) || (objQuestionDetails.DataTypeId == 5) || (objQuestionDetails.DataTypeId == 11))
                        {
                            // A stored value that is not an integer makes the conversion throw,
                            // and the catch block then returns the details read so far.
                            objQuestionDetails.NumValue1 = Convert.ToInt32(drQuestionDetails["sValue1"]);
                            objQuestionDetails.NumValue2 = Convert.ToInt32(drQuestionDetails["sValue2"]);
                        }
                        else if (objQuestionDetails.DataTypeId == 6)
                        {
                            // Type 6 is also the type given to every question not tied to a master
                            // field, as set in the query above.
                            objQuestionDetails.DecValue1 = Convert.ToDecimal(drQuestionDetails["sValue1"]);
                            objQuestionDetails.DecValue2 = Convert.ToDecimal(drQuestionDetails["sValue2"]);
                        }
                        else if ((objQuestionDetails.DataTypeId == 14)||(objQuestionDetails.DataTypeId==12))
                        {
                            // Types 12 and 14 keep a single integer and leave NumValue2 at its
                            // default.
                            objQuestionDetails.NumValue1 = Convert.ToInt32(drQuestionDetails["sValue1"]);
                        }

                        // Points is converted through its string form, so a null fPoints becomes
                        // an empty string and throws.
                        objQuestionDetails.Points = Convert.ToDecimal(drQuestionDetails["fPoints"].ToString());
                        objQuestionDetails.Remarks = drQuestionDetails["sRemarks"].ToString();
                        listQuestionDetails.Add(objQuestionDetails);
                    }
                    // Unlike the other readers, this reader is closed but not disposed.
                    drQuestionDetails.Close();
                    // An empty entry is always appended after the stored rows, so the result is
                    // never empty and its last element carries no detail id.
                    Questions objQuestionDetailsNone = new Questions();
                    listQuestionDetails.Add(objQuestionDetailsNone);

                    return listQuestionDetails.ToArray();
                }
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                // A failure returns only the rows read so far; the empty trailing entry is added
                // only on success.
                return listQuestionDetails.ToArray();
            }
            finally
            {
                if (deConnection.State != ConnectionState.Closed)
                {
                    deConnection.Close();
                }
                strSQLQuery = null;
            }
        }

        /// <summary>
        /// Returns the point bands of one profile, with an empty band appended after the stored
        /// ones.
        /// </summary>
        public QuestionnaireResult[] getQuestionnaireResult(byte iProfileID, ref int iErrorNo, ref string strErrorMsg, int iCompanyID)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyID);
            DbConnection deConnection = null;
            List<QuestionnaireResult> lstResult = new List<QuestionnaireResult>();
            string strSQLQuery = string.Empty;
            try
            {
                using (deConnection = objDB.CreateConnection())
                {
                    deConnection.Open();
                    // The isnull calls turn missing ids and points into 0. A null sRemarks becomes
                    // an empty string through DBNull.ToString.
                    strSQLQuery = @" SELECT isnull(iResultId,0) as iResultId ,isnull(fFromPoint,0) as fFromPoint,isnull(fToPoint,0) as fToPoint,sRemarks  
                                    FROM mCore_QuestionnaireSetupResult 
                                    where iProfileId = " + iProfileID + "";

                    IDataReader drQuestionnaireResult = objDB.ExecuteReader(CommandType.Text, strSQLQuery.ToString());
                    while (drQuestionnaireResult.Read())
                    {
                        QuestionnaireResult objResult = new QuestionnaireResult();
                        // ResultId is converted to a byte here, so an id above 255 throws and the
                        // list returned holds only the bands read before it.
                        objResult.ResultId = Convert.ToByte(drQuestionnaireResult["iResultId"].ToString());
                        objResult.FromPoint = Convert.ToDecimal(drQuestionnaireResult["fFromPoint"].ToString());
                        // ToPoint is converted without a string step, unlike FromPoint; both see 0
                        // rather than null because of the isnull in the query.
                        objResult.ToPoint = Convert.ToDecimal(drQuestionnaireResult["fToPoint"]);
                        objResult.Remarks = drQuestionnaireResult["sRemarks"].ToString();
                        lstResult.Add(objResult);
                    }
                    drQuestionnaireResult.Close();
                    drQuestionnaireResult.Dispose();
                    // An empty band is appended after the stored bands, so callers always receive
                    // at least one element.
                    QuestionnaireResult objResultNone = new QuestionnaireResult();
                    lstResult.Add(objResultNone);
                    return lstResult.ToArray();
                }
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                // As in the other readers, a failure returns the bands read so far, without the
                // trailing empty band.
                return lstResult.ToArray();
            }
            finally
            {
                if (deConnection.State != ConnectionState.Closed)
                {
                    deConnection.Close();
                }
                strSQLQuery = null;
            }
        }

        /// <summary>
        /// Function to Write format To XML
        /// </summary>
        /// <typeparam name="T">Type Parameter</typeparam>
        /// <param name="objStructure">MetaDataTablesStruct[]</param>
        /// <param name="sFilePath">string</param>
        /// <returns>bool</returns>
        public static bool WriteToXML<T>(object objStructure, string sFilePath)
        {
            // The file is created or overwritten before serialization, so a failure can leave a
            // partial file behind.
            StreamWriter STWriter = new StreamWriter(sFilePath);
            try
            {
                // objStructure must actually be a T: the cast on the next line throws
                // InvalidCastException otherwise, and the method returns false.
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                xmlSerializer.Serialize(STWriter, (T)objStructure);
                STWriter.Close();
                // The writer is closed only on success; the catch block disposes it instead, so
                // the file handle is released on both paths.
                return (true);
            }
            catch (Exception)
            {
                STWriter.Dispose();
                // The exception is discarded, so callers only learn that the write failed, not
                // why.
                return (false);
            }
        }

        /// <summary>
        /// Function to XML De Serializer
        /// </summary>
        /// <typeparam name="T">Type Parameter</typeparam>
        /// <param name="strImportFileName">string</param>
        /// <param name="strErrorMsg">string</param>
        /// <returns>object</returns>
        public static object XMLDeSerializer<T>(string strImportFileName, ref string strErrorMsg)
        {
            try
            {

                // A missing file returns null with the error message left unchanged.
                if (File.Exists(strImportFileName) == false)
                {
                    return null;
                }
                // The whole file is read into a string first and then parsed from memory, so the
                // file is not held open while it is deserialized.
                XmlSerializer XMLSerializer = new XmlSerializer(typeof(T));
                StringReader STReader = new StringReader(File.ReadAllText(strImportFileName));
                XmlTextReader XmlReader = new XmlTextReader(STReader);
                // DTDs are refused and no external resolver is set, so the import file cannot pull
                // in outside entities.
                XmlReader.DtdProcessing = DtdProcessing.Prohibit;
                XmlReader.XmlResolver = null;
                // The result is returned as an object, and callers cast it to T themselves.
                var oT = XMLSerializer.Deserialize(XmlReader);
                XmlReader.Close();
                STReader.Close();
                // A successful read clears any earlier message, so an empty string after a
                // non-null result means success.
                strErrorMsg = "";
                return oT;
            }
            catch (Exception ex)
            {
                // Only the exception message is kept here, not the full ToString text that the
                // database methods store.
                strErrorMsg = ex.Message;
                return null;
            }
        }


        /// <summary>
        /// Saves one question through a stored procedure and then, on success, saves its answer
        /// ranges using FieldDataTypeId to decide how each range value is encoded.
        /// </summary>
        public void saveQuestion(int iQuestionId, byte byProfileId, String strQuestionDesc, int iFieldId, int FieldDataTypeId, byte iFieldType, Questions[] objQuestionStruct, ref int iErrorNo, ref String strErrorMsg, int iCompanyId)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection deConnection = null;
            try
            {
                using (deConnection = objDB.CreateConnection())
                {
                    deConnection.Open();
                    // ImportQuestionnaire calls the same procedure with the same parameter list.
                    DbCommand dbCmd = objDB.GetStoredProcCommand("pCore_saveQuestionnaireSetupQuestion");
                    objDB.AddInParameter(dbCmd, "@iQuestionId", DbType.Int32, iQuestionId);
                    objDB.AddInParameter(dbCmd, "@iProfileId", DbType.Int16, byProfileId);
                    objDB.AddInParameter(dbCmd, "@sQuestion", DbType.String, strQuestionDesc);
                    objDB.AddInParameter(dbCmd, "@iFieldId", DbType.Int32, iFieldId);
                    objDB.AddInParameter(dbCmd, "@iFieldType", DbType.Byte, iFieldType);
                    // The value passed with an output parameter is only its starting value; the
                    // procedure sets the value that is read back after execution.
                    objDB.AddParameter(dbCmd, "@iErrorNo", DbType.Int32, ParameterDirection.Output, "@iErrorNo", DataRowVersion.Current, iErrorNo);
                    objDB.AddParameter(dbCmd, "@sErrorMsg", DbType.String, 500, ParameterDirection.Output, true, 0, 0, "@sErrorMsg", DataRowVersion.Current, strErrorMsg);
                    // The procedure returns the saved question id as a scalar; a new question
                    // passed in with id 0 gets its real id here before its details are saved.
                    iQuestionId = Convert.ToInt32(objDB.ExecuteScalar(dbCmd));

                    // These outputs are read after ExecuteScalar has finished, so they hold
                    // whatever the procedure set.
                    iErrorNo = Convert.ToInt16(dbCmd.Parameters["@iErrorNo"].Value);
                    strErrorMsg = Convert.ToString(dbCmd.Parameters["@sErrorMsg"].Value);

                    // Details are saved only when the procedure reports success with error number
                    // 1.
                    if (iErrorNo == 1)
                    {
                        // SaveQuestionDetails overwrites iErrorNo and strErrorMsg with the result
                        // of each detail it writes, so after this call they describe the last
                        // detail saved, not the question.
                        SaveQuestionDetails(objDB, iQuestionId, objQuestionStruct, FieldDataTypeId, ref iErrorNo, ref strErrorMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
            }
            finally
            {
                // The finally block closes the connection on both the success and the error path;
                // the using block has already disposed it.
                if (deConnection.State != ConnectionState.Closed)
                {
                    deConnection.Close();
                }
            }
        }

        /// <summary>
        /// Deletes the listed bands of a profile and then saves each band in objResultList through
        /// a stored procedure, one call per band.
        /// </summary>
        public void saveQuestionnaireResult(Byte iProfileId,int[] arrDelResult, QuestionnaireResult[] objResultList, ref int iErrorNo, ref string strErrorMsg, int iCompanyID)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyID);
            DbConnection deConnection = null;
            DbCommand dbCmd = null;
            try
            {
                using (deConnection = objDB.CreateConnection())
                {
                    // A null arrDelResult makes the Select call throw before any delete runs, and
                    // the catch block reports it as error -1.
                    deConnection.Open();
                    // An empty delete list gives an empty string, so no DELETE is run for it.
                    string strResultIds = string.Join(",", arrDelResult.Select(p => p.ToString()).ToArray());
                    if (strResultIds.Length > 0)
                    {
                        // The ids are integers, so the joined text holds only digits, minus signs
                        // and commas; for example, ids 3 and 7 give "where iResultId in (3,7)".
                        string sqlDelete = string.Format("DELETE FROM mCore_QuestionnaireSetupResult where iResultId in ({0}) ", strResultIds);
                        // The delete is not part of a transaction with the saves below, so it
                        // stays in effect even if a later save fails.
                        objDB.ExecuteNonQuery(CommandType.Text, sqlDelete);
                    }
                    // Each band is saved with its own call, and the error outputs are overwritten
                    // on each pass, so only the last band's result reaches the caller.
                    for (int i = 0; i < objResultList.Length; i++)
                    {
                        // A new command is built for each band so the parameters of one band are
                        // never added on top of another's.
                        dbCmd = objDB.GetStoredProcCommand("pCore_saveQuestionnaireResult");
                        // The profile id passed to this method is sent for every band, whatever
                        // ProfileId each band object holds.
                        objDB.AddInParameter(dbCmd, "@iResultID", DbType.Int32, objResultList[i].ResultId);
                        objDB.AddInParameter(dbCmd, "@iProfileID", DbType.Int16, iProfileId);
                        objDB.AddInParameter(dbCmd, "@fFromPoint", DbType.Decimal, objResultList[i].FromPoint);
                        objDB.AddInParameter(dbCmd, "@fToPoint", DbType.Decimal, objResultList[i].ToPoint);
                        objDB.AddInParameter(dbCmd, "@sRemarks", DbType.String, objResultList[i].Remarks);
                        objDB.AddParameter(dbCmd, "@iErrorNo", DbType.Int32, ParameterDirection.Output, "@iErrorNo", DataRowVersion.Current, iErrorNo);
                        objDB.AddParameter(dbCmd, "@sErrorMsg", DbType.String, 500, ParameterDirection.Output, true, 0, 0, "@sErrorMsg", DataRowVersion.Current, strErrorMsg);
                        objDB.ExecuteNonQuery(dbCmd);
                        iErrorNo = Convert.ToInt16(dbCmd.Parameters["@iErrorNo"].Value);
                        strErrorMsg = Convert.ToString(dbCmd.Parameters["@sErrorMsg"].Value);
                    }
                }
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
            }
            finally
            {
                // dbCmd is declared outside the try block only so that it can be cleared here.
                dbCmd = null;
                if (deConnection.State != ConnectionState.Closed)
                {
                    deConnection.Close();
                }
            }
        }

        /// <summary>
        /// Deletes one question and its details with a single SQL batch and reports success as
        /// error number 1.
        /// </summary>
        public void deleteQuestion(int iQuestionId, ref int iErrorNo, ref string strErrorMsg, int iCompanyID)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyID);
            DbConnection connection = null;
            string strSQLQuery = string.Empty;
            // This method sets error number 1 itself, the value the save procedures return for
            // success, because the batch below has no output parameters.
            iErrorNo = 1;
            try
            {
                // This connection is not in a using block; the finally block is what closes it.
                connection = objDB.CreateConnection();
                connection.Open();
                // Details are deleted before the question row so no detail is left pointing to a
                // removed question; an id that does not exist changes nothing.
                strSQLQuery = string.Format(@" IF EXISTS (SELECT iQuestionId from mCore_QuestionnaireSetup where iQuestionId = {0} ) BEGIN DELETE FROM mCore_QuestionnaireSetupDetails where iQuestionId = {0} DELETE FROM mCore_QuestionnaireSetup where iQuestionId = {0}  END ", iQuestionId);
                objDB.ExecuteNonQuery(CommandType.Text, strSQLQuery);
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
            }
            finally
            {
                if (connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }
                strSQLQuery = null;
                // Clearing objDB means GetQuestionIdByName and IsColumnOfTable cannot run until
                // another public method sets it again.
                objDB = null;
            }
        }

        /// <summary>
        /// Saves each answer range for a question; the data type decides whether the from and to
        /// values are text, integers or decimals, all sent as strings.
        /// </summary>
        private void SaveQuestionDetails(Database objDB, Int32 iQuestionID, Questions[] objQuestionStruct, int FieldDataTypeId, ref int iErrorNo, ref string sErrorMsg)
        {
            // dbCmd is declared outside the loop so that the finally block can clear it.
            DbCommand dbCmd = null;
            try
            {
                // Each detail gets its own command, and the error outputs are overwritten on each
                // pass that executes, so only the last executed detail's result reaches the
                // caller.
                for (int i = 0; i < objQuestionStruct.Length; i++)
                {
                    // This method uses the Database passed in, not the objDB field, and it
                    // executes each command without a transaction.
                    dbCmd = objDB.GetStoredProcCommand("pCore_saveQuestionDetails");
                    objDB.AddInParameter(dbCmd, "@iQuestionID", DbType.Int32, iQuestionID);
                    objDB.AddInParameter(dbCmd, "@iQuestionDetailID", DbType.Int32, objQuestionStruct[i].QuestionDetailId);

                    // Single-value types send an empty to-value.
                    if (FieldDataTypeId == 0 || FieldDataTypeId == 2 || FieldDataTypeId == 8 || FieldDataTypeId == 9)
                    {
                        // TextValue1 is sent as it is; the to-value is always an empty string for
                        // these types.
                        objDB.AddInParameter(dbCmd, "@sFromValue", DbType.String, objQuestionStruct[i].TextValue1);
                        objDB.AddInParameter(dbCmd, "@sToValue", DbType.String, "");
                    }
                    else if (FieldDataTypeId == 1 || FieldDataTypeId==13 || FieldDataTypeId == 3 || FieldDataTypeId == 4 || FieldDataTypeId == 5 || FieldDataTypeId == 11)
                    {
                        // Integers are sent as text; for example, NumValue1 5 and NumValue2 10 go
                        // as "5" and "10", which getQuestionnaireSetUpDetails later converts back
                        // with Convert.ToInt32.
                        objDB.AddInParameter(dbCmd, "@sFromValue", DbType.String, objQuestionStruct[i].NumValue1.ToString());
                        objDB.AddInParameter(dbCmd, "@sToValue", DbType.String, objQuestionStruct[i].NumValue2.ToString());
                    }
                    else if (FieldDataTypeId == 6)
                    {
                        // Decimal.ToString uses the current culture, so the decimal separator in
                        // the stored text follows the culture of the process that saves it.
                        objDB.AddInParameter(dbCmd, "@sFromValue", DbType.String, objQuestionStruct[i].DecValue1.ToString());
                        objDB.AddInParameter(dbCmd, "@sToValue", DbType.String, objQuestionStruct[i].DecValue2.ToString());
                    }
                    else if (FieldDataTypeId == 14 || FieldDataTypeId == 12)
                    {
                        // Here the integer itself is passed under DbType.String, and the to-value
                        // is sent empty.
                        objDB.AddInParameter(dbCmd, "@sFromValue", DbType.String, objQuestionStruct[i].NumValue1);
                        objDB.AddInParameter(dbCmd, "@sToValue", DbType.String, "");
                    }

                    // When FieldDataTypeId matches none of the branches above, the command has no
                    // from or to parameters, and only points, remarks and the outputs are added.
                    objDB.AddInParameter(dbCmd, "@fPoints", DbType.Decimal, objQuestionStruct[i].Points);
                    objDB.AddInParameter(dbCmd, "@sRemarks", DbType.String, objQuestionStruct[i].Remarks);
                    // The error outputs are added even when the command is later skipped; a
                    // skipped detail leaves iErrorNo and sErrorMsg as they were.
                    objDB.AddParameter(dbCmd, "@iErrorNo", DbType.Int32, ParameterDirection.Output, "@iErrorNo", DataRowVersion.Current, iErrorNo);
                    objDB.AddParameter(dbCmd, "@sErrorMsg", DbType.String, 500, ParameterDirection.Output, true, 0, 0, "@sErrorMsg", DataRowVersion.Current, sErrorMsg);
                    // Nothing is written while the question id is 0.
                    if (iQuestionID != 0)
                    {
                        // A range with zero points is skipped unless the type is 2, 8 or 9, so
                        // zero-point numeric ranges are never stored.
                        if ((objQuestionStruct[i].Points != 0) || (FieldDataTypeId == 8 || FieldDataTypeId == 9 || FieldDataTypeId == 2))
                        {
                            objDB.ExecuteNonQuery(dbCmd);
                            iErrorNo = Convert.ToInt16(dbCmd.Parameters["@iErrorNo"].Value);
                            sErrorMsg = Convert.ToString(dbCmd.Parameters["@sErrorMsg"].Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                // An exception stops the loop, so details after the failing one are not saved, and
                // those before it stay saved.
                sErrorMsg = ex.ToString();
            }
            finally
            {
                dbCmd = null;
            }
        }
		
		#region Export

        /// <summary>
        /// Exports every question with its details; all result bands of every profile are attached
        /// to the first question only, which the import relies on.
        /// </summary>
        public Questions[] ExportQuestionnaire(int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            // objResult is reused for each question row that is read.
            Questions objResult;
            List<Questions> lstLeads = new List<Questions>();
            List<QuestionnaireDetails> lstLeadsDetails = new List<QuestionnaireDetails>();
            List<QuestionnaireResult> lstResults = new List<QuestionnaireResult>();
            // When an earlier call has left objDB set, that Database is reused and iCompanyId is
            // ignored.
            if (objDB == null)
            {
                objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbConnection objConnection = null;
            string strSQLQuery = string.Empty;
            try
            {

                using (objConnection = objDB.CreateConnection())
                {
                    objConnection.Open();
                    // Reads every question of every profile without a filter, so the export covers
                    // the whole company database.
                    strSQLQuery = " SELECT iQuestionId,iProfileId,sQuestion,iFieldId,iFieldType from mCore_QuestionnaireSetup ";
                    IDataReader drCoreQuestionare = objDB.ExecuteReader(CommandType.Text, strSQLQuery);
                    while (drCoreQuestionare.Read())
                    {
                        objResult = new Questions();
                        objResult.QuestionId = Convert.ToInt32(drCoreQuestionare["iQuestionId"].ToString());
                        objResult.ProfileId = Convert.ToByte(drCoreQuestionare["iProfileId"].ToString());
                        objResult.Question = drCoreQuestionare["sQuestion"].ToString();
                        objResult.FieldID = Convert.ToInt32(drCoreQuestionare["iFieldId"].ToString());
                        objResult.FieldType = Convert.ToByte(drCoreQuestionare["iFieldType"].ToString());

                        lstLeads.Add(objResult);
                    }
                    drCoreQuestionare.Close();
                    // Details are read with one query per question.
                    if (lstLeads != null && lstLeads.Count > 0)
                    {
                        // The ReadUncommitted hint reads without waiting on locks, so the export
                        // can include rows from transactions that have not committed.
                        string strSQLQDetails = string.Format(@"Select iQuestionDetailId,iQuestionId,sValue1,sValue2,fPoints,sRemarks from mCore_QuestionnaireSetupDetails With (ReadUncommitted) ");
                        for (int i = 0; i < lstLeads.Count; i++)
                        {
                            StringBuilder sbSql = new StringBuilder();
                            // For example, question 12 appends " where iQuestionId=12" to the
                            // shared detail query.
                            sbSql.Append(string.Format("{0} where iQuestionId={1}", strSQLQDetails, lstLeads[i].QuestionId));
                            using (IDataReader rdr = objDB.ExecuteReader(CommandType.Text, sbSql.ToString()))
                            {
                                // A fresh list is made for each question so that no two questions
                                // share the same detail list object.
                                lstLeadsDetails = new List<QuestionnaireDetails>();
                                while (rdr.Read())
                                {
                                    lstLeadsDetails.Add(new QuestionnaireDetails
                                    {
                                        QuestionDetailId = Convert.ToInt32(rdr["iQuestionDetailId"]),
                                        QuestionId = Convert.ToInt32(rdr["iQuestionId"]),
                                        TextValue1 = Convert.ToString(rdr["sValue1"]),
                                        TextValue2 = Convert.ToString(rdr["sValue2"]),
                                        Points = Convert.ToDecimal(rdr["fPoints"]),
                                        Remarks = Convert.ToString(rdr["sRemarks"])
                                    });
                                }
                                rdr.Close();
                            }

                            lstLeads[i].lstQuestionDetails = lstLeadsDetails;
                        }
                    }
                    // Bands of every profile are read in a single query, each keeping its own
                    // ProfileId.
                    string strSQLQResults = string.Format(@"Select iResultId,iProfileId,fFromPoint,fToPoint,sRemarks from mCore_QuestionnaireSetupResult With (ReadUncommitted) ");
                    using (IDataReader rdr = objDB.ExecuteReader(CommandType.Text, strSQLQResults.ToString()))
                    {
                        lstResults = new List<QuestionnaireResult>();
                        while (rdr.Read())
                        {
                            lstResults.Add(new QuestionnaireResult
                            {
                                ResultId = Convert.ToInt32(rdr["iResultId"]),
                                ProfileId = Convert.ToByte(rdr["iProfileId"]),
                                FromPoint = Convert.ToDecimal(rdr["fFromPoint"]),
                                ToPoint = Convert.ToDecimal(rdr["fToPoint"]),
                                Remarks = Convert.ToString(rdr["sRemarks"])
                            });
                        }
                        rdr.Close();
                    }
                    // An empty question table makes this index throw, and the error path returns
                    // an empty array.
                    lstLeads[0].lstQuestionResult = lstResults;
                    return lstLeads.ToArray();
                }
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                // On failure the questions read so far are returned, possibly without details or
                // bands.
                return lstLeads.ToArray();
            }
            finally
            {
                if (objConnection != null)
                {
                    // Dispose is used here instead of the Close in the other methods; the using
                    // block has already disposed it on the normal path.
                    objConnection.Dispose();
                }
            }
        }
		
		#endregion Export

        #region Import

        /// <summary>
        /// Import Questionnaire
        /// </summary>
        /// <param name="arrQuestions">Questions</param>
        /// <param name="iCompanyId">int</param>
        /// <param name="iErrorNo">int</param>
        /// <param name="strErrorMsg">string</param>
        public void ImportQuestionnaire(Questions[] arrQuestions, int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            // Like the export, this reuses an objDB left set by an earlier call and fetches the
            // company's Database only when it is null.
            if (objDB == null)
            {
                objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbConnection dbConn = null;

            try
            {
                // dbConn is assigned again inside the loop, so after the loop the finally block
                // closes the last connection opened rather than this one.
                dbConn = objDB.CreateConnection();
                dbConn.Open();
                // The transaction belongs to this first connection; the saves below run on it,
                // so rollback and commit here undo or cover them.
                m_Trans = dbConn.BeginTransaction(IsolationLevel.ReadCommitted);
                DbCommand objDBCommand = objDB.DbProviderFactory.CreateCommand();
                objDBCommand.CommandType = CommandType.Text;
                FDateTime objFDateTime = new FDateTime();
                objFDateTime.NowLong(m_objCalType);
                int iQuestionId = 0;
                // Questions are saved in array order, and every question must succeed before the
                // commit at the end.
                for (int i = 0; i < arrQuestions.Length; i++)
                {
                    Questions objQuestions = arrQuestions[i];
                    // This lookup by name is overwritten by the save result below, so it does not
                    // decide the id used.
                    iQuestionId = GetQuestionIdByName(objQuestions.Question);
                    using (dbConn = objDB.CreateConnection())
                    {
                        dbConn.Open();
                        // A new command is built for each question so its parameters do not carry
                        // over from the one before.
                        DbCommand dbCmd = objDB.GetStoredProcCommand("pCore_saveQuestionnaireSetupQuestion");
                        // The exported QuestionId is sent unchanged, so the procedure decides
                        // whether it updates that id or inserts.
                        objDB.AddInParameter(dbCmd, "@iQuestionId", DbType.Int32, arrQuestions[i].QuestionId);
                        objDB.AddInParameter(dbCmd, "@iProfileId", DbType.Int16, arrQuestions[i].ProfileId);
                        objDB.AddInParameter(dbCmd, "@sQuestion", DbType.String, arrQuestions[i].Question);
                        objDB.AddInParameter(dbCmd, "@iFieldId", DbType.Int32, arrQuestions[i].FieldID);
                        objDB.AddInParameter(dbCmd, "@iFieldType", DbType.Byte, arrQuestions[i].FieldType);
                        objDB.AddParameter(dbCmd, "@iErrorNo", DbType.Int32, ParameterDirection.Output, "@iErrorNo", DataRowVersion.Current, iErrorNo);
                        objDB.AddParameter(dbCmd, "@sErrorMsg", DbType.String, 500, ParameterDirection.Output, true, 0, 0, "@sErrorMsg", DataRowVersion.Current, strErrorMsg);
                        // The id returned by the procedure is the one that details are linked to
                        // and the one the checks after this block test.
                        iQuestionId = Convert.ToInt32(objDB.ExecuteScalar(dbCmd, m_Trans));

                        iErrorNo = Convert.ToInt16(dbCmd.Parameters["@iErrorNo"].Value);
                        strErrorMsg = Convert.ToString(dbCmd.Parameters["@sErrorMsg"].Value);

                        if (iErrorNo == 1)
                        {
                            // A question with a null detail list throws here, and the catch block
                            // rolls back the whole import.
                            for (int d = 0; d < objQuestions.lstQuestionDetails.Count; d++)
                            {

                                dbCmd = objDB.GetStoredProcCommand("pCore_saveQuestionDetails");
                                objDB.AddInParameter(dbCmd, "@iQuestionID", DbType.Int32, iQuestionId);
                                objDB.AddInParameter(dbCmd, "@iQuestionDetailID", DbType.Int32, objQuestions.lstQuestionDetails[d].QuestionDetailId);

                                // iFieldType is taken from the question, so it is the same for
                                // every detail of that question.
                                byte iFieldType = objQuestions.FieldType;

                                // The exported text values are sent unchanged, with no type switch
                                // as in SaveQuestionDetails, so values come back in the same form
                                // they were stored in.
                                objDB.AddInParameter(dbCmd, "@sFromValue", DbType.String, objQuestions.lstQuestionDetails[d].TextValue1);
                                objDB.AddInParameter(dbCmd, "@sToValue", DbType.String, objQuestions.lstQuestionDetails[d].TextValue2);
                                objDB.AddInParameter(dbCmd, "@fPoints", DbType.Decimal, objQuestions.lstQuestionDetails[d].Points);
                                objDB.AddInParameter(dbCmd, "@sRemarks", DbType.String, objQuestions.lstQuestionDetails[d].Remarks);
                                objDB.AddParameter(dbCmd, "@iErrorNo", DbType.Int32, ParameterDirection.Output, "@iErrorNo", DataRowVersion.Current, iErrorNo);
                                objDB.AddParameter(dbCmd, "@sErrorMsg", DbType.String, 500, ParameterDirection.Output, true, 0, 0, "@sErrorMsg", DataRowVersion.Current, strErrorMsg);
                                // Details are linked to the id just returned by the save.
                                if (iQuestionId != 0)
                                {
                                    // The point filter tests the question's FieldType, not a data
                                    // type as in SaveQuestionDetails.
                                    if ((objQuestions.lstQuestionDetails[d].Points != 0) || (iFieldType == 8 || iFieldType == 9 || iFieldType == 2))
                                    {
                                        // Each detail runs in the import transaction, so a later
                                        // rollback also removes the details.
                                        objDB.ExecuteNonQuery(dbCmd, m_Trans);
                                        iErrorNo = Convert.ToInt16(dbCmd.Parameters["@iErrorNo"].Value);
                                        strErrorMsg = Convert.ToString(dbCmd.Parameters["@sErrorMsg"].Value);
                                    }
                                }
                            }
                        }
                    }
                    // A save that returns no positive id stops the import; earlier questions are
                    // undone with the transaction.
                    if (iQuestionId <= 0)
                    {
                        strErrorMsg = "Error in Questionnaire ";
                        m_Trans.Rollback(); return;
                    }
                    // A positive id with any non-blank message also rolls back, so every save in
                    // this import must return an empty message to succeed. This test runs after
                    // the detail saves, which overwrite the message.
                    if (iQuestionId > 0 && strErrorMsg.Trim().Length > 0)
                    {
                        m_Trans.Rollback(); return;
                    }
                    // Result bands travel with the first question only, matching how the export
                    // stores them.
                    if (i == 0)
                    {
                        DbCommand dbCmdResult = null;
                        using (dbConn = objDB.CreateConnection())
                        {
                            dbConn.Open();
                            // The first question must carry a non-null band list, otherwise this
                            // loop throws and the import is rolled back.
                            for (int d = 0; d < objQuestions.lstQuestionResult.Count; d++)
                            {

                                dbCmdResult = objDB.GetStoredProcCommand("pCore_saveQuestionnaireResult");
                                objDB.AddInParameter(dbCmdResult, "@iResultID", DbType.Int32, objQuestions.lstQuestionResult[d].ResultId);
                                // Bands are saved under the first question's ProfileId, not under
                                // the ProfileId each band was exported with.
                                objDB.AddInParameter(dbCmdResult, "@iProfileID", DbType.Int16, objQuestions.ProfileId);
                                objDB.AddInParameter(dbCmdResult, "@fFromPoint", DbType.Decimal, objQuestions.lstQuestionResult[d].FromPoint);
                                objDB.AddInParameter(dbCmdResult, "@fToPoint", DbType.Decimal, objQuestions.lstQuestionResult[d].ToPoint);
                                objDB.AddInParameter(dbCmdResult, "@sRemarks", DbType.String, objQuestions.lstQuestionResult[d].Remarks);
                                objDB.AddParameter(dbCmdResult, "@iErrorNo", DbType.Int32, ParameterDirection.Output, "@iErrorNo", DataRowVersion.Current, iErrorNo);
                                objDB.AddParameter(dbCmdResult, "@sErrorMsg", DbType.String, 500, ParameterDirection.Output, true, 0, 0, "@sErrorMsg", DataRowVersion.Current, strErrorMsg);
                                // A band whose procedure reports an error does not stop this loop;
                                // only the messages of the last band remain, and the commit below
                                // still runs.
                                objDB.ExecuteNonQuery(dbCmdResult, m_Trans);
                                iErrorNo = Convert.ToInt16(dbCmdResult.Parameters["@iErrorNo"].Value);
                                strErrorMsg = Convert.ToString(dbCmdResult.Parameters["@sErrorMsg"].Value);
                            }
                        }
                    }
                }
                // The commit runs only after every question, detail and band has been processed
                // without an early return.
                m_Trans.Commit();
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                // Any exception, including a null detail or band list, undoes everything written
                // in this import.
                m_Trans.Rollback();
            }
            finally
            {
                if (dbConn.State != ConnectionState.Closed)
                {
                    dbConn.Close();
                }
                // objDB is cleared after each import, so the next export or import fetches the
                // Database again.
                objDB = null;
            }
        }
        /// <summary>
        /// Matches question text without regard to case and returns the first id found, or 0 when
        /// none matches.
        /// </summary>
        private int GetQuestionIdByName(string Question)
        {
            // Both sides are upper-cased, so "Age?" matches "AGE?"; the ReadUncommitted hint lets
            // the lookup read without waiting on locks.
            var strSQLQuery = "Select iQuestionId from mCore_QuestionnaireSetup with (ReadUncommitted) where Upper(sQuestion)=Upper(@sQuestion)";
            DbCommand dbCmd = objDB.GetSqlStringCommand(strSQLQuery);
            objDB.AddInParameter(dbCmd, "@sQuestion", DbType.String, Question);
            // ExecuteScalar returns the first column of the first row, so when several questions
            // share the same text only one id comes back.
            object objResult = objDB.ExecuteScalar(dbCmd);
            // ExecuteScalar gives null for no row and DBNull for a null column; both mean no
            // match.
            if (objResult != DBNull.Value && objResult != null)
            {
                return Convert.ToInt32(objResult);
            }
            return 0;
        }
        #endregion Import
    }
}
