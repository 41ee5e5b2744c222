/*
 * Saves one record of a configurable form type. A single public entry point finds the form's
 * physical table, checks the request, adds status and audit fields, and writes the main, header,
 * body and footer tables inside one database transaction. Instance fields such as m_db,
 * m_objFormAPI, iFormTypeId, m_arrFormTable, m_dbCon and m_Trans carry state from the lookup and
 * check helpers to the write helpers, so the order of calls in SaveForm matters. After the data
 * commits, a second transaction covers authorization status, and then optional auto-authorization
 * and an external-module hook run. Smaller helpers read the default language, fill in missing body
 * table names, and find or check a record id by name.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Focus.Masters.DataStructs;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;

using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Masters.BL
{
    public partial class Forms
    {
        /// <summary>
        /// Returns the saved record id on success, or -1 with strError set when a check or write
        /// fails. It returns 0 when an exception reaches the outer catch. If the inner catch
        /// handles an exception, the method still returns iFormId, which may be nonzero, and
        /// strError holds the message. strError is read through Trim() and Length, so callers must
        /// pass a non-null string, normally empty.
        /// </summary>
        public int SaveForm(FormAPI objFormAPI, ref string strError, int iCompanyId)
        {
            try
            {


                if (bWriteLog)
                    FConvert.LogFile(string.Format("{0}FormLog.txt", strCompCode), string.Format("Form -Log:\t{0}\t METHOD:{1} \t  API Version 1", DateTime.Now, "InsertMAPIHeaderTablesData"));

                // Language ids and the form type id go into instance fields because the helpers
                // called later read them there. GetFormInfo may overwrite iFormTypeId.
                m_iLanguageId = objFormAPI.LanguageId;
                m_iAltLanguageId = objFormAPI.AlternateLanguageId;
                // GetDefaultLangId returns 0 when no language is flagged as default or the query
                // fails.
                m_iDefLangId = GetDefaultLangId(iCompanyId);
                iFormTypeId = objFormAPI.FormTypeId;



                
                
                if (bWriteLog)
                {
                    FConvert.LogFile(string.Format("{0}FormLog.txt", strCompCode), string.Format("Form -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "SaveForm", "---------------------------New Record -----------------------------" + objFormAPI.Name.ToString()));
                    FConvert.LogFile(string.Format("{0}FormLog.txt", strCompCode), string.Format("Form -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "InsertFormMainTableData", "On Enter FormId=" + objFormAPI.FormId));
                    FConvert.LogFile(string.Format("{0}FormLog.txt", strCompCode), string.Format("Form -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "InsertFormMainTableData", "On Enter Name=" + objFormAPI.Name.ToString()));
                }
                if (objFormAPI != null)
                {
                    if (objFormAPI.Alias == null)
                    {
                        objFormAPI.Alias = "";
                    }
                }
                // The Database object is cached on the instance and reused by every helper in this
                // class that checks m_db for null.
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                }

                int iFormId = 0;
                m_objFormAPI = objFormAPI;
                m_iCompanyId = iCompanyId;
                // First guess at the physical table name. For example, module "Crm" and form
                // "Lead" give "sCrm_Lead", and an empty module gives "s_Lead". GetFormInfo
                // replaces this with the name built from cCore_FormDef when a definition row
                // matches.
                string FormTableName = "s" + objFormAPI.ModuleName + "_" + objFormAPI.FormName;
                // The "Core" default applies only to the module used for the definition lookup.
                // The table name guess above still uses the raw module.
                string FormModuleName = objFormAPI.ModuleName == "" ? "Core" : objFormAPI.ModuleName;
                bool bIsNewRecord = false;

                // With bAdvanceImporting set, the name guess above is used as is, and
                // m_arrFormTable must already hold the table layout, because neither is reloaded
                // here or inside the transaction.
                if (!bAdvanceImporting)
                {
                    GetFormInfo(ref FormTableName, FormModuleName, objFormAPI.FormTypeId, ref strError);
                }

                // The caller must identify the form by a positive type id or a non-blank name. A
                // type id of 0 with a blank name is rejected.
                if (objFormAPI.FormTypeId <= 0 && objFormAPI.FormName.Trim().Length == 0)
                {
                    strError = "Form Type Id or Form Name is Mandatory";
                    return -1;
                }

                if (objFormAPI.FormTypeId > 0)
                {
                    if (string.IsNullOrEmpty(FormTableName))
                    {
                        strError = "No Form Exist with this Form Type Id i.e" + objFormAPI.FormTypeId;
                        return -1;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(FormTableName))
                    {
                        strError = "No Form Exist with this Form Name i.e" + objFormAPI.FormName;
                        return -1;
                    }
                    // When only a name was given, the type id comes from GetFormInfo's write to
                    // the iFormTypeId field. It is copied into the request so that later helpers
                    // receiving objFormAPI see the resolved id.
                    if (iFormTypeId > 0)
                    {
                        m_objFormAPI.FormTypeId = objFormAPI.FormTypeId = iFormTypeId;
                    }
                    else
                    {
                        strError = "No Form Exist with this Form Name i.e" + objFormAPI.FormName;
                        return -1;
                    }
                }

                m_StrMainTableName = FormTableName;
                // GetFormInfo reports database errors through strError instead of throwing, so a
                // failed lookup stops the save here.
                if (strError.Trim().Length > 0)
                {
                    return -1;
                }
                // Body tables without a name are resolved once the form type id is known, because
                // the later body save matches tables by name.
                SetFormBodyTableNames(ref objFormAPI, iCompanyId);
                // The next sequence number is one more than the current maximum. For example, a
                // maximum of 41 gives 42, and an empty table gives 1 through IsNull. It is read
                // outside the transaction with ReadUncommitted. The table name is bracket-quoted
                // because it comes partly from request input.
                string strSql = string.Format("Select IsNull(MAX(iSequenceNo),0)+1 from {0}  With (ReadUncommitted)", QuoteTableName(FormTableName));
                objFormAPI.SequenceNo = Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text, strSql));

                // This has to follow the sequence assignment, because it copies SequenceNo into
                // the header row together with status, creator and modifier.
                AddMainTableFields();
                if (strError.Trim().Length > 0)
                {
                    return -1;
                }
                FormUniqueConstraints[] arrFormUnique;
                UniqueConstraintsReturnMessege returnMessage;
                if (!bAdvanceImporting)
                {
                    // Unique constraint definitions for this form type. An error in loading them
                    // aborts the save before any write.
                    arrFormUnique = GetUniqueConstraintsMAPI(objFormAPI, ref strError);
                    if (strError.Length > 0)
                    {
                        return -1;
                    }

                    // During import, a record already stored under the same name (status below 5)
                    // is targeted, so the import updates it instead of inserting a duplicate. When
                    // no record matches, FormId stays 0 and a new record is inserted.
                    if (objFormAPI.Importing)
                    {
                        objFormAPI.FormId = GetFormId(objFormAPI.Name, FormTableName, iCompanyId);
                    }
                     // The current FormId is passed so the check can tell the record being edited
                     // apart from another record holding the same value.
                     returnMessage = CheckUniqueContraints(arrFormUnique, objFormAPI.FormId, objFormAPI.FormTypeId, iCompanyId);
                   
                    if (returnMessage.ErrorMessege != null && returnMessage.ErrorMessege.Length > 0)
                    {

                        strError = returnMessage.ErrorMessege;
                        return -1;
                    }
                    // Exist with no error message still blocks the save. The error text then falls
                    // back to naming the conflicting field.
                    if (returnMessage.Exist)
                    {
                        strError = returnMessage.ErrorMessege != null && returnMessage.ErrorMessege != "" ? returnMessage.ErrorMessege : "Unique constraint Exists on -->" + returnMessage.FieldName;
                        returnMessage.Save = false;
                        return -1;
                    }

                }

                using (m_dbCon = m_db.CreateConnection())
                {
                    try
                    {
                        m_dbCon.Open();
                        // Every write up to the first Commit shares this transaction. Helpers use
                        // the m_Trans and m_dbCon fields instead of receiving them as parameters.
                        m_Trans = m_dbCon.BeginTransaction();



                        if (objFormAPI != null)
                        {
                            if (strError.Trim().Length > 0)
                            {
                                count++;
                                m_Trans.Rollback();
                                return -1;
                            }
                            if (!bAdvanceImporting)
                            {
                                // Loads the tables and fields of the form type. The filters below
                                // split them into main header, other header, body and footer
                                // tables. arrMainTable[0] assumes the layout contains at least one
                                // main header table.
                                m_arrFormTable = GetFormTablesandFields(objFormAPI.FormTypeId);
                            }
                            FormEntryTable[] arrMainTable = m_arrFormTable.Where(p => p.TableType == Enums.FormTableType.Header && p.MainTable).ToArray();

                            // A FormId of 0 marks a new record. Otherwise the request edits the
                            // record with that id.
                            if (objFormAPI.FormId == 0)  //new
                            {
                                bIsNewRecord = true;
                                iFormId = InsertFormMainTableData(objFormAPI, ref strError, FormTableName, arrMainTable[0]);

                                if (strError.Trim().Length > 0)
                                {
                                    m_Trans.Rollback();
                                    return -1;
                                }
                            }
                            else
                            {
                                bIsNewRecord = false;
                                iFormId = objFormAPI.FormId;
                                // The revision flag is stored on the instance for the helpers. The
                                // revision row is written before the main table update.
                                bCreateNewRevision = objFormAPI.CreateNewRevision;
                                if (objFormAPI.CreateNewRevision)
                                {
                                    FDateTime objTime = new FDateTime();
                                    long time = objTime.NowLong(m_objCalType);

                                    InsertFormRevisionData(iFormTypeId, objFormAPI.FormId, objFormAPI.RevisionDate);
                                }
                                if (bWriteLog) FConvert.LogFile(string.Format("{0}FormLog.txt", strCompCode), string.Format("Form -Log:\t{0}\t METHOD:{1} \t  FormId-:{2}", DateTime.Now, "SaveForm", "Inside Update Condition "));
                                UpdateMAPIMainTableData(objFormAPI, ref strError, FormTableName, iCompanyId, arrMainTable[0], FormTableName);
                                if (strError.Trim().Length > 0)
                                {
                                    m_Trans.Rollback();
                                    return -1;
                                }
                            }



                            // Non-main header tables all draw from the same header row. Each
                            // table's FormFields selects the fields it writes, and isEditMode
                            // (FormId nonzero) picks between update and insert.
                            FormEntryTable[] arrHeaderTable = m_arrFormTable.Where(p => p.TableType == Enums.FormTableType.Header && !p.MainTable).ToArray();

                            #region HeaderTable
                            //Save Header Tables
                            if (objFormAPI.HeaderData != null && arrHeaderTable != null && arrHeaderTable.Length > 0)
                            {
                                bool isEditMode = objFormAPI.FormId == 0 ? false : true;
                                if (arrHeaderTable != null && arrHeaderTable.Length > 0)
                                {
                                    for (int i = 0; i < arrHeaderTable.Length; i++)
                                    {
                                        // The helper returns its error text instead of using a ref
                                        // parameter. The first table that fails rolls back all
                                        // writes made so far in this transaction.
                                        strError = InsertFormHeaderTablesData(arrHeaderTable[i].FormFields, objFormAPI.HeaderData.MAPIDataRow.Fields.ToList(), iFormId, isEditMode, objFormAPI.FormTypeId, iCompanyId);
                                        if (strError.Trim().Length > 0)
                                        {
                                            if (bWriteLog) FConvert.LogFile(string.Format("{0}FormLog.txt", strCompCode), string.Format("Form -Log:\t{0}\t METHOD:{1} \t  Error Message-:{2}", DateTime.Now, "InsertFormHeaderTablesData", strError.ToString()));
                                            m_Trans.Rollback();
                                            return -1;
                                        }

                                    }
                                }
                            }
                            #endregion

                            #region Body Data

                            FormEntryTable[] arrBodyTable = m_arrFormTable.Where(p => p.TableType == Enums.FormTableType.Body).ToArray();
                            if (objFormAPI.BodyData != null && arrBodyTable != null && arrBodyTable.Length > 0)
                            {
                                // Every body table is passed in one call. Edit mode again comes
                                // from whether the request carried a FormId.
                                SaveBodyData(arrBodyTable, objFormAPI.BodyData, ref strError, (objFormAPI.FormId == 0 ? false : true), iFormId, objFormAPI.FormTypeId, iCompanyId);
                                if (strError.Trim().Length > 0)
                                {
                                    if (bWriteLog) FConvert.LogFile(string.Format("{0}FormLog.txt", strCompCode), string.Format("Form -Log:\t{0}\t METHOD:{1} \t  Error Message-:{2}", DateTime.Now, "InsertFormBodyTablesData", strError.ToString()));
                                    m_Trans.Rollback();
                                    return -1;
                                }
                            }
                            #endregion body data

                            FormEntryTable[] arrFooterTable = m_arrFormTable.Where(p => p.TableType == Enums.FormTableType.Footer).ToArray();

                            // SAVE FOOTER TABLES HERE
                            if (objFormAPI.FooterData != null && arrFooterTable != null && arrFooterTable.Length > 0)
                            {
                                bool isEditMode = objFormAPI.FormId == 0 ? false : true;
                                if (arrFooterTable != null && arrFooterTable.Length > 0)
                                {
                                    for (int i = 0; i < arrFooterTable.Length; i++)
                                    {
                                        // Footer tables reuse the header table writer, with the
                                        // footer row as the source of field values.
                                        strError = InsertFormHeaderTablesData(arrFooterTable[i].FormFields, objFormAPI.FooterData.MAPIDataRow.Fields.ToList(), iFormId, isEditMode, objFormAPI.FormTypeId, iCompanyId);
                                        if (strError.Trim().Length > 0)
                                        {
                                            if (bWriteLog) FConvert.LogFile(string.Format("{0}FormLog.txt", strCompCode), string.Format("Form -Log:\t{0}\t METHOD:{1} \t  Error Message-:{2}", DateTime.Now, "InsertFormHeaderTablesData", strError.ToString()));
                                            m_Trans.Rollback();
                                            return -1;
                                        }

                                    }
                                }
                            }

                            // Handle For Called forms From Pronghorn 23- Apr - 2015
                            {
                                // Mapping rows in tCore_FormsMappingDetails link this record to
                                // other forms, masters or vouchers. Each row triggers
                                // UpdateFormMapping. When there are no rows, ExFormSaving runs
                                // once instead.
                                FormEntryTable[] arrMappedTable = m_arrFormTable.Where(p => p.TableType == Enums.FormTableType.Header && p.MainTable).ToArray();
                                // Get FFM Form Id from Mapped Table
                                string strSelect = string.Format("select iMappedFormId,iMappedMasterId,iMappedVoucherId from tCore_FormsMappingDetails where iFormId={0} and iFormTypeId={1}", iFormId, objFormAPI.FormTypeId);
                                DbCommand sqlCmd = m_db.GetSqlStringCommand(strSelect);
                                int iCount = 0;
                                // The using statement covers the whole while loop, so the reader
                                // is disposed after the last row or after an early return on
                                // error.
                                using (IDataReader dataReader = m_db.ExecuteReader(sqlCmd))
                                while (dataReader.Read())
                                {
                                    int iMappedFormId = Convert.ToInt32(dataReader["iMappedFormId"]);
                                    int iMappedMasterId = Convert.ToInt32(dataReader["iMappedMasterId"]);
                                    int iMappedVoucherId = Convert.ToInt32(dataReader["iMappedVoucherId"]);

                                    if (bWriteLog)
                                        FConvert.LogFile("Triggers.txt", string.Format("Update Form Triggers : Before UpdateFormMapping() Method Start at {0} for {2}th loop",
                                            DateTime.Now, strError, iCount));
                                    UpdateFormMapping(objFormAPI, arrMappedTable[0], iCompanyId, iFormId, objFormAPI.FormTypeId, iMappedFormId, iMappedMasterId, iMappedVoucherId, ref strError);
                                    if (strError.Trim().Length > 0)
                                    {
                                        m_Trans.Rollback();
                                        if (bWriteLog) FConvert.LogFile("Triggers.txt", string.Format("Update Form Triggers : After UpdateFormMapping Error Message - {1} at {0} for {2}th loop", DateTime.Now, strError, iCount));
                                        return -1;
                                    }
                                    if (bWriteLog)
                                        FConvert.LogFile("Triggers.txt", string.Format("Update Form Triggers : After UpdateFormMapping() Method End at {0} for {2}th loop",
                                            DateTime.Now, strError, iCount));

                                    iCount++;
                                }
                                // iCount counts the mapping rows processed. Zero means the record
                                // has no mapping, so only the direct save hook runs.
                                if (iCount == 0)
                                {
                                    // if mapping not exists on table then save directly means not mapped with any forms like action 
                                    // Update Form Exit
                                    if (bWriteLog)
                                        FConvert.LogFile("Triggers.txt", string.Format("Save Form Triggers : Before ExFormSaving() Method Start at {0}",
                                            DateTime.Now, strError));
                                    ExFormSaving(objFormAPI, arrMappedTable[0], iCompanyId, iFormId, objFormAPI.FormTypeId, ref strError);
                                    if (strError.Trim().Length > 0)
                                    {
                                        m_Trans.Rollback();
                                        if (bWriteLog) FConvert.LogFile("Triggers.txt", string.Format("Save Form Triggers : After ExFormSaving Error Message - {1} at {0}", DateTime.Now, strError));
                                        return -1;
                                    }
                                    if (bWriteLog)
                                        FConvert.LogFile("Triggers.txt", string.Format("Save Form Triggers : After ExFormSaving() Method End at {0}",
                                            DateTime.Now, strError));

                                }
                            }

                            // The form data is committed here, and a new transaction opens for
                            // authorization. Errors from this point on cannot undo the saved
                            // record data.
                            m_Trans.Commit();
                            m_Trans = m_dbCon.BeginTransaction();

                            bool IsAuthorizationCommitted = false;
                            // A new record goes through the authorization workflow when its form
                            // type defines one. Otherwise it is marked Active at once, both in the
                            // form status and in the CRM status.
                            if (bIsNewRecord)
                            {
                                if (AuthorizationExists(objFormAPI.FormTypeId))
                                {

                                    int iNewSerialNo = 0;
                                    GetFormAuthorization(objFormAPI.FormTypeId, iFormId,
                                            iCompanyId, ref m_Trans, ref iNewSerialNo, ref strError, 0);

                                    // This flag triggers the auto-authorization check after the
                                    // second commit.
                                    IsAuthorizationCommitted = true;
                                }
                                else
                                {
                                    SetFormAuthStatus(iFormId, (int)FormStatus.Active, iCompanyId, ref m_Trans, ref strError);
                                    UpdateCRMAuthStatus(objFormAPI.FormTypeId, iFormId, (int)FormStatus.Active, ref m_Trans, ref strError);

                                }
                            }
                            // An edit of a form type that has authorization reworks the earlier
                            // authorization log and transaction-log state through the two calls
                            // below.
                            if (!bIsNewRecord && AuthorizationExists(objFormAPI.FormTypeId))
                            {
                              
                                //************* Start :  Undo Authorization  *************

                                //to modify previous authorization log entries
                                CheckAndInsertRecordForUndoFormAuth(objFormAPI.FormTypeId,
                                    new FDateTime().LongToInt(new FDateTime().NowLong(m_objCalType)), objFormAPI.FormId, iCompanyId, ref strError);

                                // To reset record in Transaction log table
                                UndoAuthorizationOnEditing(objFormAPI.FormTypeId, objFormAPI.FormId, iCompanyId);

                                //*************  End :  Undo Authorization *************
                            }




                            // The second transaction commits only when no authorization step
                            // reported an error. A rollback here leaves the committed form data in
                            // place.
                            if (strError.Length == 0)
                            {
                                m_Trans.Commit();
                            }
                            else
                            {
                                m_Trans.Rollback();
                            }

                            // Auto-authorization runs after the commit, and only for new records
                            // in the workflow whose saving user qualifies under
                            // AuthStatusForUserId.
                            if (IsAuthorizationCommitted == true)
                            {
                                if (AuthStatusForUserId(objFormAPI.UserId, objFormAPI.FormTypeId, iFormId, iCompanyId))
                                {
                                    int iSerialNo = 0;
                                    int[] iFormIdArr = new int[1];
                                    iFormIdArr[0] = iFormId;
                                    SetFormAuthorizationStatus(objFormAPI.FormTypeId, iFormIdArr, (int)Enums.FormAuthStatus.Authorised, objFormAPI.UserId, iCompanyId, ref iSerialNo, ref strError, true, "");
                                }
                            }

                            // The external-module hook runs last, after both commits. An error it
                            // writes to strError does not change the returned id.
                            ExecuteExternalModuleonSave(objFormAPI.FormTypeId, iFormId, ref strError);
                        }
                    }
                    catch (Exception objEx)
                    {
                        // m_Trans may be the first or the second transaction here, depending on
                        // where the exception was thrown. Only the current one is rolled back.
                        if (bWriteLog) FConvert.LogFile(string.Format("{0}FormLog.txt", strCompCode), string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Error Message-:{2}", DateTime.Now, "InsertMAPIHeaderTablesData", objEx.ToString()));

                        m_Trans.Rollback();
                        strError = objEx.Message;
                    }
                    finally
                    {
                        // The connection is closed explicitly. The surrounding using statement
                        // also disposes it when the block ends.
                        if (m_dbCon != null && m_dbCon.State == ConnectionState.Open)
                        {
                            m_dbCon.Close();
                        }
                    }
                }
                return iFormId;
            }
            catch (Exception objException)
            {
                // This log is written whether or not bWriteLog is set, and the caller sees 0
                // instead of -1.
                FConvert.LogFile(string.Format("{0}FormLog.txt", strCompCode), string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "SaveForm", objException.ToString()));
                return 0;
            }
        }

        /// <summary>
        /// Uses SQL Server identifier quoting. For example, sCrm_Lead becomes [sCrm_Lead], and a ]
        /// inside the name is doubled, so the name cannot break out of the identifier in dynamic
        /// SQL.
        /// </summary>
        private static string QuoteTableName(string strTableName)
        {
            return new SqlCommandBuilder().QuoteIdentifier(strTableName);
        }

        /// <summary>
        /// Reads the language flagged bDefault=1. ExecuteScalar gives the first row's value. If no
        /// row exists, the result is null and Convert.ToByte turns it into 0. Any exception also
        /// yields 0. A CommandTimeout of 0 removes the time limit.
        /// </summary>
        byte GetDefaultLangId(int iCompanyId)
        {
            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                string strSql = "select iLanguageId  from cCore_LanguageSupported With (ReadUncommitted) where bDefault=1";
                DbCommand dbCommand = null;
                dbCommand = m_db.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;
                dbCommand = m_db.GetSqlStringCommand(strSql);
                dbCommand.CommandTimeout = 0;
                return Convert.ToByte(m_db.ExecuteScalar(dbCommand));
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// For each body table sent without a name, finds the table in this form type's layout that
        /// holds a field from the table's last row. Tables with no rows are skipped. The method
        /// needs objFormAPI.FormTypeId to be resolved already.
        /// </summary>
        void SetFormBodyTableNames(ref FormAPI objFormAPI, int iCompanyId)
        {
            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                DbCommand dbCommand = null;
                string strCmd = "";
                for (int i = 0; i < objFormAPI.BodyData.BodyTables.Count; i++)
                {
                    if (objFormAPI.BodyData.BodyTables[i].TableName == "")
                    {
                        int iRowCount = objFormAPI.BodyData.BodyTables[i].GetRowCount();
                        if (iRowCount > 0)
                        {
                            // Takes the first field other than iFormId and iRowIndex. For example,
                            // a row with iFormId, iRowIndex and sItem looks up sItem. If a row has
                            // only those two fields, First throws, the catch below ends the loop,
                            // and the remaining tables keep empty names.
                            string sFieldName = objFormAPI.BodyData.BodyTables[i].MAPIDataRow[iRowCount - 1].Fields.Where(s => s.Name != "iFormId" && s.Name != "iRowIndex").First().Name;
                            strCmd = string.Format(@"Select sTableName, sFieldName from cCore_FormTabs
                                inner join cCore_FormTables on cCore_FormTabs.iTabId=cCore_FormTables.iTabId
                                inner join cCore_FormFields on cCore_FormFields.iTableId=cCore_FormTables.iTableId
                                where iFormId={0} and sFieldName=@FieldName", objFormAPI.FormTypeId);
                            dbCommand = m_db.GetSqlStringCommand(strCmd);
                            m_db.AddInParameter(dbCommand, "@FieldName", DbType.String, sFieldName);
                            // If the field occurs in several tables of the form, the first row
                            // returned decides the name. If there is no match, Convert.ToString of
                            // null gives an empty string, so the name stays empty.
                            objFormAPI.BodyData.BodyTables[i].TableName = Convert.ToString(m_db.ExecuteScalar(dbCommand));
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Gets the form's table name and revision setting
        /// </summary>
        /// <param name="strFormName"></param>
        /// <param name="strModuleName"></param>
        /// <param name="iFormTypeId"></param>
        void GetFormInfo(ref string strFormName, string strModuleName, int iFormTypeId, ref string strErrorMessege)
        {
            // With a type id of 0, the form is looked up by name and module using parameters.
            // Otherwise it is looked up by id. When a row is found, the iFormTypeId field, the ref
            // table name and m_bAllowRevisions are overwritten. When nothing matches, all three
            // keep their earlier values.
            DbCommand dbCommandProc = null;
            IDataReader dReader = null;

            try
            {
                string strSql = "";
                if (iFormTypeId == 0)
                {
                    strSql = @" Select iFormTypeId,'s'+sModule+'_'+sFormName as FormName ,bAllowRevision
				                          from cCore_FormDef  With (ReadUncommitted) where sFormName=@FormName and sModule=@ModuleName";
                }
                else
                {
                    strSql = string.Format(@" Select iFormTypeId,'s'+sModule+'_'+sFormName as FormName ,bAllowRevision
				                          from cCore_FormDef With (ReadUncommitted) where iFormTypeId={0}", iFormTypeId);
                }

                dbCommandProc = m_db.GetSqlStringCommand(strSql);
                if (iFormTypeId == 0)
                {
                    // The form name is the text after the first underscore of the guessed table
                    // name. For example, "sCrm_Lead" gives "Lead".
                    m_db.AddInParameter(dbCommandProc, "@FormName", DbType.String, strFormName.Substring(strFormName.IndexOf('_') + 1));
                    m_db.AddInParameter(dbCommandProc, "@ModuleName", DbType.String, strModuleName);
                }
                dReader = m_db.ExecuteReader(dbCommandProc);
                // If several rows match, the last one read wins, because each row overwrites the
                // same fields.
                while (dReader.Read())
                {
                    this.iFormTypeId = Convert.ToInt32(dReader["iFormTypeId"]);
                    strFormName = dReader["FormName"].ToString();
                    m_bAllowRevisions = Convert.ToBoolean(dReader["bAllowRevision"]);
                }
                dReader.Close();
            }
            catch (Exception ex)
            {
                strErrorMessege = ex.Message;
            }
        }

        /// <summary>
        /// Appends status, creator, modifier and sequence number to the header row, so they are
        /// saved with the main table data. HeaderData must be non-null when m_objFormAPI is set.
        /// </summary>
        void AddMainTableFields()
        {
            if (m_objFormAPI != null)
            {
                m_objFormAPI.HeaderData.MAPIDataRow.AddField("iStatus", m_objFormAPI.Status);
                m_objFormAPI.HeaderData.MAPIDataRow.AddField("iCreatedBy", m_objFormAPI.UserId);
                m_objFormAPI.HeaderData.MAPIDataRow.AddField("iModifiedBy", m_objFormAPI.ModifiedUserId);
                m_objFormAPI.HeaderData.MAPIDataRow.AddField("iSequenceNo", m_objFormAPI.SequenceNo);
            }
        }

        /// <summary>
        /// Finds a record by name with a case-insensitive match, ignoring rows with iStatus of 5 or
        /// more. It returns the first match's id, or 0 when none matches or the query fails.
        /// </summary>
        public int GetFormId(string strName, string strTableName, int iCompanyId)
        {
            int iFormId = 0;
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCommand = null;
            try
            {
                string strSql = "";
                dbCommand = m_db.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;

                strSql = string.Format("Select Top 1 iFormId from {0} With (ReadUncommitted)  where Upper(sName) =Upper(@Param0) and iStatus<5", QuoteTableName(strTableName));
                dbCommand = m_db.GetSqlStringCommand(strSql);
                m_db.AddInParameter(dbCommand, "@Param0", DbType.String, strName);
                dbCommand.CommandTimeout = 0;
                Object iForm = m_db.ExecuteScalar(dbCommand);
                iFormId = (iForm == DBNull.Value || iForm == null) ? 0 : Convert.ToInt32(iForm);
            }
            catch (Exception)
            {
                return iFormId;
            }
            return iFormId;
        }

        /// <summary>
        /// Reports whether a different live record (iStatus below 5) already uses this name. For
        /// example: a match of 7 with iFormId 7 gives false (the same record); 7 with iFormId 3
        /// gives true; 7 with iFormId 0 gives true; no match gives false. A negative iFormId with a
        /// match also gives false, and any exception gives false.
        /// </summary>
        public bool CheckFormNameExist(string strName, string strTableName, int iFormId, int iCompanyId)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            bool Ifind = false;
            DbCommand dbCommand = null;
            try
            {
                string strSql = "";
                dbCommand = m_db.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;

                strSql = string.Format("Select Top 1 iFormId from {0} With (ReadUncommitted)  where Upper(sName) =Upper(@Param0) and iStatus<5", QuoteTableName(strTableName));
                dbCommand = m_db.GetSqlStringCommand(strSql);
                m_db.AddInParameter(dbCommand, "@Param0", DbType.String, strName);
                dbCommand.CommandTimeout = 0;
                Object iForm = m_db.ExecuteScalar(dbCommand);
                // A null or DBNull result counts as no match (0). This makes the id comparison
                // below the only test.
                int ifId = (iForm == DBNull.Value || iForm == null) ? 0 : Convert.ToInt32(iForm);
                if (ifId == iFormId)
                    Ifind = false;
                else if (ifId != iFormId && iFormId > 0 && ifId > 0)
                {
                    Ifind = true;
                }
                else if (iFormId == 0 && ifId > 0)
                    Ifind = true;


            }
            catch (Exception)
            {
                return false;
            }
            return Ifind;
        }
    }
}
