#region Using Directives:
using Focus.Common;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.CreditManagement.DataStructs;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;

#endregion

namespace Focus.CreditManagement.BL
{
    /// <summary>
    /// This Business Logic Layer Class defines methods 
    /// </summary>
    public class FinanceTerms : IFinanceTerms
    {
        #region Variables:

        // Object of Database classes
        private Database m_objDB = DatabaseWrapper.GetDatabase(0, -1, false);
        // Object of DbConnection class
        private DbConnection m_Connection;
        // Property to access the CalendarType
        public CalendarType m_objCalType;
        // Path of the temporary xml file
        private string FILEPATH = string.Format("{0}FinanceTermsData.xml", Path.GetTempPath());

        #endregion


        // Method defined to add/edit Finance Terms record in database
        /// <summary>
        /// This method is defined to Add/Edit Finance Terms in database
        /// </summary>
        /// <param name="iCompanyId">Company Id</param>
        /// <param name="LogId">Log Id</param>
        /// <param name="ActionSrc">ActionSource</param>
        /// <param name="objFinanceTerms">Structure of type FinanceTermsStruct as ref parameter containing returned finance terms information</param>        
        /// <param name="iErrorNo">Int as out parameter</param>
        /// <param name="strErrorMsg">String as out parameter</param>
        #region Save FinanceTerms
        public void saveFinanceTerms(int iCompanyId, int LogId, ActionSource ActionSrc, ref FinanceTermsStruct objFinanceTerms, ref int iErrorNo, ref string strErrorMsg)
        {
            // Get database instance for the given company Id
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            // Variable declaration
            DbTransaction dbTransaction = null;
            // The connection is opened before the try block, so a failure to open it throws to the
            // caller without an audit entry or an error code.
            DbConnection con = m_objDB.CreateConnection();
            DbCommand DbCmd = null;

            // Open the connection
            con.Open();

            // Screen 2 marks the save screen in the audit log. The start entry is written before
            // any database work, so a process start is recorded even when the save later fails.
            SecurityLog oSecurityLog = new SecurityLog();
            oSecurityLog.ModuleId = MenuTypes.CreditManagement;
            oSecurityLog.ScreenId = 2;
            oSecurityLog.RecordId = objFinanceTerms.FinanceTermId;
            oSecurityLog.Source = ActionSrc;
            oSecurityLog.LogId = LogId;
            oSecurityLog.ActionType = AuditActionType.Insert;
            oSecurityLog.ActionId = LogActions.ProcessStarted;

            Utilities utils = new Utilities();

            // The id returned here is passed back in the finally block so the end entry is paired
            // with this start entry.
            int LogIdProcessStarted = utils.UpdateLog(oSecurityLog, iCompanyId,0,m_objCalType);

            // Every statement below runs on dbTransaction. The helper methods report failure
            // through iErrorNo rather than by throwing, so the check after the branches decides
            // between commit and rollback.
            try
            {
                // Begin the transaction
                dbTransaction = con.BeginTransaction(IsolationLevel.ReadCommitted);

                // Variable declaration
                string strSql = string.Empty;
                // This holds the header id for the detail rows and for the reload after commit. On
                // insert it comes from the new identity; on update it is the caller's id.
                int FinanceTermId = 0;

                // If the finance term Id is 0 then perform Insert operation
                if (objFinanceTerms.FinanceTermId == 0)
                {
                    // SQL statement to Add record to mCore_FinanceTerms table
                    strSql = string.Format("INSERT INTO mCore_FinanceTerms (sFinanceCode, bPostInterest, iVoucherTypeId, " +
                        "iInterestCalculation, iInterestCalculationMethod, iApplyFrom,bMarkDelete,iLocationId," +
                        "bEditedFrom,iCreatedDate,iModifiedDate,iSyncReceivedDate,iEditingLocation) VALUES (@sFinanceCode, {1}, " +
                        "{2}, {3}, {4},{5},0,{6},'{7}',{8},{9},{10},{11});" +
                        "SELECT @@IDENTITY;",
                        SentenceValidate.GetValidatedString(Convert.ToString(objFinanceTerms.FinanceCode)), Convert.ToByte(objFinanceTerms.PostInterest),
                        objFinanceTerms.VoucherTypeId, objFinanceTerms.InterestCalculation, objFinanceTerms.InterestCalculationMethod, objFinanceTerms.ApplyFrom,
                        objFinanceTerms.LocationId, objFinanceTerms.EditedFrom, objFinanceTerms.CreatedDate, objFinanceTerms.ModifiedDate, objFinanceTerms.SyncReceivedDate, objFinanceTerms.EditingLocation);

                    // The code is sent twice: formatted into the text and as @sFinanceCode. The
                    // statement only reads the parameter, so quotes in the code cannot break the
                    // SQL.
                    DbCmd = m_objDB.GetSqlStringCommand(strSql);
                    m_objDB.AddInParameter(DbCmd, "@sFinanceCode", DbType.String, SentenceValidate.GetValidatedString(Convert.ToString(objFinanceTerms.FinanceCode)));

                    // Execute scalar
                    FinanceTermId = Convert.ToInt32(m_objDB.ExecuteScalar(DbCmd, dbTransaction));
                    // The new id is written back before the details are saved, so the caller's
                    // struct carries it even if a detail insert then fails and the transaction is
                    // rolled back.
                    objFinanceTerms.FinanceTermId = FinanceTermId;
                    // The details are inserted inside the same transaction, and each row gets its
                    // new detail id. If any row fails, the whole term insert is rolled back by the
                    // iErrorNo check below.
                    SaveFinanceTermsDetails(ref dbTransaction, FinanceTermId, objFinanceTerms.PostInterest, ref objFinanceTerms.LstFinanceTermDetails, ref iErrorNo, ref strErrorMsg);

                }
                // Statement to Update Finance Term and post interest
                else
                {
                    // Removed detail rows are soft-deleted before the header update. That runs on
                    // its own connection and transaction, so it is not undone if this save later
                    // rolls back.
                    if (objFinanceTerms.LstFTDeletedIds.Count > 0)
                    {
                        // deleteFinanceTerms declares its own local database object, so its
                        // finally block does not null the m_objDB field this method still needs.
                        // It does reassign the shared m_Connection field.
                        deleteFinanceTerms(iCompanyId, LogId, ActionSrc, objFinanceTerms.FinanceTermId, objFinanceTerms.LstFTDeletedIds, ref iErrorNo, ref strErrorMsg);
                        // A -2 (term in use) or -1 from the delete counts as a save failure in
                        // the iErrorNo check. deleteFinanceTerms sets iErrorNo to 1 first and
                        // leaves it there on success, which must not force a rollback.
                        if (iErrorNo == 1)
                        {
                            iErrorNo = 0;
                            strErrorMsg = "";
                        }
                    }

                    // The placeholders are out of order: {5} is the term id and {6} is ApplyFrom.
                    // Keep the argument list in step if columns are added. The modified date is
                    // stamped here from the calendar type rather than taken from the struct.
                    strSql = string.Format("UPDATE mCore_FinanceTerms SET sFinanceCode = @sFinanceCode, bPostInterest = {1}, " +
                        "iVoucherTypeId = {2}, iInterestCalculation = {3}, " +
                        "iInterestCalculationMethod = {4},iApplyFrom = {6}  , iModifiedDate={7} WHERE iFinanceTermId = {5};",
                        SentenceValidate.GetValidatedString(Convert.ToString(objFinanceTerms.FinanceCode)), Convert.ToByte(objFinanceTerms.PostInterest), objFinanceTerms.VoucherTypeId,
                        objFinanceTerms.InterestCalculation, objFinanceTerms.InterestCalculationMethod, objFinanceTerms.FinanceTermId, objFinanceTerms.ApplyFrom, new FDateTime().NowLong(m_objCalType));

                    // The code is bound as a parameter, the same as on the insert path.
                    DbCmd = m_objDB.GetSqlStringCommand(strSql);
                    m_objDB.AddInParameter(DbCmd, "@sFinanceCode", DbType.String, SentenceValidate.GetValidatedString(Convert.ToString(objFinanceTerms.FinanceCode)));

                    // Execute non query
                    m_objDB.ExecuteNonQuery(DbCmd, dbTransaction);
                    // The header id does not change on update. It is copied so the commit and
                    // reload steps share one variable with the insert path.
                    FinanceTermId = objFinanceTerms.FinanceTermId;
                    // New rows are inserted and editable rows are updated. Rows flagged as having
                    // posted interest are skipped, and rows missing from the list are left as they
                    // are.
                    UpdateFinanceTermDetails(ref dbTransaction, objFinanceTerms.PostInterest, FinanceTermId, objFinanceTerms.LstFinanceTermDetails, ref iErrorNo, ref strErrorMsg);
                }

                // This check also sees any nonzero iErrorNo the caller passed in, because nothing
                // in this method resets it first. Callers should pass 0.
                if (iErrorNo != 0)
                {
                    // Rollback the transaction
                    dbTransaction.Rollback();
                }
                else
                {
                    // Commit the transaction
                    dbTransaction.Commit();
                    // The details are reloaded after commit so the caller gets database ids and
                    // the current posted-interest flags. The reload runs outside the transaction
                    // on the m_objDB field, which must still be set at this point.
                    objFinanceTerms.FinanceTermId = FinanceTermId;
                    // A reload failure sets iErrorNo to -1 even though the save has already been
                    // committed.
                    objFinanceTerms.LstFinanceTermDetails = GetFinanceTermDetails(iCompanyId, objFinanceTerms.FinanceTermId, ref iErrorNo, ref strErrorMsg);
                }

            }
            catch (Exception Ex)
            {
                // An error has occured
                iErrorNo = -1;
                // The full exception text, with its stack, goes to the caller. Other methods in
                // this class return only the message.
                strErrorMsg = Ex.ToString();

                // The transaction is begun inside the try block, so any exception raised after
                // BeginTransaction still has a transaction to roll back.
                dbTransaction.Rollback();
            }
            finally
            {
                // The process-end entry is always written, on success and on failure, against the
                // start entry id.
                oSecurityLog.ActionType = AuditActionType.Save;
                oSecurityLog.ActionId = LogActions.ProcessEnded;
                utils.UpdateLog(oSecurityLog, iCompanyId, LogIdProcessStarted,m_objCalType);

                // Close the connection
                if (con != null) con.Close();
                // The field is cleared after each public call. Every public method fetches the
                // database again for its own company id, so one call never reuses another
                // company's database.
                m_objDB = null;
            }
        }
        #endregion

        /// <summary> 
        /// This method is defined to fetch details of Finance Terms as a structure
        /// </summary>
        /// <param name="iCompanyId">Company Id</param>
        /// <param name="LogId">Log Id</param>
        /// <param name="ActionSrc">ActionSource</param>
        /// <param name="iFinanceTermID">ID of Finance Terms</param>        
        /// <param name="iErrorNo">Int as out parameter</param>
        /// <param name="strErrorMsg">String as out parameter</param>
        /// <returns>Returns details of Finance Terms as a structure</returns>
        #region Get a Finance Term
        public FinanceTermsStruct getFinanceTermsAndDetails(int iCompanyId, int LogId, ActionSource ActionSrc, int iFinanceTermID, ref int iErrorNo, ref string strErrorMsg)
        {

            // Declare and instantiate FinanceTermsStruct
            FinanceTermsStruct objFinanceTermsStruct = new FinanceTermsStruct();

            // Get database instance for the given company Id
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            // Screen 1 is the one shared by the fetch and delete paths in the audit log.
            SecurityLog oSecurityLog = new SecurityLog();
            oSecurityLog.ModuleId = MenuTypes.CreditManagement;
            oSecurityLog.ScreenId = 1;
            oSecurityLog.RecordId = iFinanceTermID;
            oSecurityLog.Source = ActionSrc;
            oSecurityLog.LogId = LogId;
            oSecurityLog.ActionType = AuditActionType.Insert;
            oSecurityLog.ActionId = LogActions.FetchContrainerDetails;

            Utilities utils = new Utilities();

            // The start entry is written before the connection opens, so a failed fetch still
            // leaves a paired start and end entry.
            int LogIdProcessStarted = utils.UpdateLog(oSecurityLog, iCompanyId, 0,m_objCalType);
            try
            {
                // SQL to fetch the Finance Term details
                m_Connection = m_objDB.CreateConnection();
                // This connection only keeps a session open. The reader below is run through the
                // database object, which manages its own connection.
                m_Connection.Open();

                // The id is an int, so formatting it straight into the SQL text yields only
                // digits.
                string sSql = string.Format("SELECT iFinanceTermId, sFinanceCode, iVoucherTypeId, " +
                    "bPostInterest, iInterestCalculation, iInterestCalculationMethod,iApplyFrom FROM mCore_FinanceTerms " +
                    "WHERE iFinanceTermId = {0};", iFinanceTermID);

                // The query filters on the key, so at most one row is expected. If nothing
                // matches, the loop body never runs and a default struct is returned with iErrorNo
                // unchanged, so callers should check FinanceTermId for 0.
                IDataReader objIDataReader = m_objDB.ExecuteReader(CommandType.Text, sSql);

                // Read the Finance Term details
                while (objIDataReader.Read())
                {
                    objFinanceTermsStruct.FinanceTermId = Convert.ToInt32(objIDataReader["iFinanceTermId"]);
                    objFinanceTermsStruct.FinanceCode = objIDataReader["sFinanceCode"].ToString();
                    objFinanceTermsStruct.VoucherTypeId = Convert.ToInt16(objIDataReader["iVoucherTypeId"]);
                    objFinanceTermsStruct.PostInterest = Convert.ToBoolean(objIDataReader["bPostInterest"]);
                    objFinanceTermsStruct.InterestCalculation = Convert.ToInt16(objIDataReader["iInterestCalculation"]);
                    objFinanceTermsStruct.InterestCalculationMethod = Convert.ToInt16(objIDataReader["iInterestCalculationMethod"]);
                    // A null ApplyFrom in the database is replaced by today's date in the current
                    // calendar type, so the struct always carries a date value.
                    objFinanceTermsStruct.ApplyFrom = Convert.ToInt32((objIDataReader["iApplyFrom"] == DBNull.Value ? new Date().GetToday(m_objCalType).Value : objIDataReader["iApplyFrom"]));
                    // The details come from a separate query per header row. Only rows that are
                    // not soft-deleted and whose accounts exist and do not have status 5 are
                    // returned.
                    objFinanceTermsStruct.LstFinanceTermDetails = GetFinanceTermDetails(iCompanyId, objFinanceTermsStruct.FinanceTermId, ref iErrorNo, ref strErrorMsg);
                }

                // Release the resource
                objIDataReader.Dispose();
            }
            catch (Exception Ex)
            {
                // An error has occured
                iErrorNo = -1;
                // On error the partly filled struct is still returned, so callers must check
                // iErrorNo before using it.
                strErrorMsg = Ex.ToString();
            }
            finally
            {
                oSecurityLog.ActionType = AuditActionType.Save;
                oSecurityLog.ActionId = LogActions.FetchContrainerDetails;
                utils.UpdateLog(oSecurityLog, iCompanyId, LogIdProcessStarted,m_objCalType);

                // Close the connection
                if (m_Connection != null) m_Connection.Close();
                m_objDB = null;
            }

            // Return the structure
            return objFinanceTermsStruct;
        }
        #endregion

        #region DeleteFinanceDetails
        /// <summary>
        /// The detail row is removed outright, not flagged with bMarkDelete the way
        /// deleteFinanceTerms does it.
        /// </summary>
        public void deleteFinanceTermDetails(int iCompanyId, int LogId, ActionSource ActionSrc, int iFinanceTermDetailsId, ref int iErrorNo, ref string sErrorMsg)
        {
            // Get database instance for the given company Id
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            SecurityLog oSecurityLog = new SecurityLog();
            oSecurityLog.ModuleId = MenuTypes.CreditManagement;
            oSecurityLog.ScreenId = 1;
            oSecurityLog.RecordId = iFinanceTermDetailsId;
            oSecurityLog.Source = ActionSrc;
            oSecurityLog.LogId = LogId;
            oSecurityLog.ActionType = AuditActionType.Insert;
            oSecurityLog.ActionId = LogActions.DeleteGridDetails;

            Utilities utils = new Utilities();

            // The paired start and end entries use the detail row id as the record id.
            int LogIdProcessStarted = utils.UpdateLog(oSecurityLog, iCompanyId, 0,m_objCalType);

            using (DbConnection con = m_objDB.CreateConnection())
            {
                // Open the connection
                con.Open();

                try
                {
                    // SQL statement to delete the corresponding row 
                    // from the finance term details table
                    string sSql = string.Format("DELETE FROM mCore_FinanceTermsDetails WHERE iMasterId = {0}", iFinanceTermDetailsId);

                    // On success iErrorNo holds the number of rows deleted, so 0 means no row had
                    // that id.
                    iErrorNo = m_objDB.ExecuteNonQuery(CommandType.Text, sSql);
                }
                catch (Exception ex)
                {
                    sErrorMsg = ex.Message;
                    // A failure also leaves iErrorNo at 0, so callers have to tell it apart from
                    // "nothing deleted" by checking sErrorMsg.
                    iErrorNo = 0;
                }
                finally
                {
                    oSecurityLog.ActionType = AuditActionType.Save;
                    oSecurityLog.ActionId = LogActions.DeleteGridDetails;
                    utils.UpdateLog(oSecurityLog, iCompanyId, LogIdProcessStarted,m_objCalType);


                    // Close the connection
                    if (con.State != ConnectionState.Closed) con.Close();
                }
            }
        }
        #endregion

        #region DeleteFinanceTerms
        /// <summary> 
        /// This method is defined to delete Finance Terms from database
        /// </summary>
        /// <param name="iCompanyId">Company Id</param>
        /// <param name="LogId">Log Id</param>
        /// <param name="ActionSrc">ActionSource</param>
        /// <param name="iFinanceTermId">Id of Finance Term</param>
        /// <param name="lstSelectedFtDtlIds">Ids of the selected Finance Term details</param>
        /// <param name="iErrorNo">Int as out parameter</param>
        /// <param name="sErrorMsg">String as out parameter</param>
        public void deleteFinanceTerms(int iCompanyId, int LogId, ActionSource ActionSrc, int iFinanceTermId, List<string> lstSelectedFtDtlIds, ref int iErrorNo, ref string sErrorMsg)
        {
            // Variable declaration
            Database m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbTransaction dbTransaction = null;
            string sSql = "";
            // This starts at 1, not 0. A caller reading it after a soft delete that worked sees 1,
            // because the success path never resets it.
            iErrorNo = 1;
            SecurityLog oSecurityLog = new SecurityLog();
            oSecurityLog.ModuleId = MenuTypes.CreditManagement;
            oSecurityLog.ScreenId = 1;
            oSecurityLog.RecordId = iFinanceTermId;
            oSecurityLog.Source = ActionSrc;
            oSecurityLog.LogId = LogId;
            oSecurityLog.ActionType = AuditActionType.Insert;
            oSecurityLog.ActionId = LogActions.DeleteGridDetails;

            Utilities utils = new Utilities();

            int LogIdProcessStarted = utils.UpdateLog(oSecurityLog, iCompanyId, 0,m_objCalType);

            try
            {
                // The usage check runs on its own connection before any transaction begins, so
                // nothing is locked between the check and the update.
                bool? IsUsed = CheckFinanceTermsUsedInTransaction(iCompanyId, iFinanceTermId, ref iErrorNo, ref sErrorMsg);

                // Both a failed check (null) and a term in use (true) take the refusal branch. A
                // null check result therefore ends with -2, overwriting the -1 the check set.
                if (IsUsed != null && IsUsed == false)
                {
                    // Get database instance for the given company Id
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                    // Create and assign the DbConnection 
                    m_Connection = m_objDB.CreateConnection();
                    // Open the connection
                    m_Connection.Open();

                    // Begin transaction
                    dbTransaction = m_Connection.BeginTransaction();

                    // Set the flag bMarkDelete so that the corresponding rows 
                    // in the finance details and finance term table are not shown in the UI
                    if (lstSelectedFtDtlIds.Count <= 0)
                    {
                        // With no detail ids selected, the whole term goes: all its detail rows
                        // and the header are flagged in one batch, inside one transaction.
                        sSql = string.Format("update mCore_FinanceTermsDetails set bMarkDelete = 1 WHERE iFinanceTermId = {0}; update mCore_FinanceTerms set bMarkDelete = 1 WHERE iFinanceTermId = {0};", iFinanceTermId);
                        m_objDB.ExecuteNonQuery(dbTransaction, CommandType.Text, sSql.ToString());
                        // Commit transaction
                        dbTransaction.Commit();
                    }
                    else
                    {
                        // Each id is converted to int before the join, so a non-numeric id throws
                        // FormatException and is handled by the catch below. The iFinanceTermId
                        // filter limits the flag to rows of this term even if an id belongs to
                        // another term.
                        sSql = string.Format("update mCore_FinanceTermsDetails set bMarkDelete = 1 WHERE iFinanceTermId = {0} and iMasterId in ({1}); ", iFinanceTermId, string.Join(",", lstSelectedFtDtlIds.Select(id => Convert.ToInt32(id)).ToArray()));
                        m_objDB.ExecuteNonQuery(dbTransaction, CommandType.Text, sSql.ToString());
                        // Commit transaction
                        dbTransaction.Commit();
                    }

                }
                else
                {
                    // Finance term is in use
                    iErrorNo = -2;
                    // This is a resource key for the UI, not display text.
                    sErrorMsg = "msgPostInterestExists_FT";
                }


            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                sErrorMsg = ex.Message.ToString();
                // The rollback runs only when a transaction has begun. An exception from
                // the usage check itself is caught inside that method and never gets here.
                if (dbTransaction != null) dbTransaction.Rollback();
            }
            finally
            {
                oSecurityLog.ActionType = AuditActionType.Save;
                oSecurityLog.ActionId = LogActions.DeleteGridDetails;
                utils.UpdateLog(oSecurityLog, iCompanyId, LogIdProcessStarted,m_objCalType);
                // Close the connection
                if (m_Connection != null) m_Connection.Close();
                // The local database object and m_Connection are released here. The shared
                // m_Connection field is closed but not set to null.
                sSql = null;
                m_objDB = null;
            }
        }
        #endregion

        #region ExportFinanceTermsDataToXML
        // Method to export the FinanceTerms data to XML file
        /// <summary> 
        /// This method is defined to export the FinanceTerms data to XML file
        /// </summary>
        /// <param name="iCompanyId">Company Id</param>
        /// <param name="iStartDate">Date as Start Date</param>
        /// <param name="iEndDate">Date as End Date</param>
        /// <param name="iErrorNo">Int as out parameter</param>
        /// <param name="strErrorMsg">String as out parameter</param>
        /// <returns>Returns XML data to be exported</returns>
        public string ExportFinanceTermsDataToXML(int iCompanyId, int iStartDate, int iEndDate, ref int iErrorNo, ref string strErrorMsg)
        {
            // Variable declaration
            int m_iErrorno = 1;
            // Callers receive an empty string whenever the XML block below is skipped.
            string m_strXmlData = string.Empty;

            // Create the xml file for the given path
            XmlWriter oXmlWriter = XmlWriter.Create(FILEPATH);

            // Write the document to the xml file
            oXmlWriter.WriteStartDocument();

            // Write the element to the xml file
            oXmlWriter.WriteStartElement("FinanceTerms");

            // Write the end element to the xml file
            oXmlWriter.WriteEndElement();

            // Close the xml write 
            oXmlWriter.Close();

            // m_iErrorno is set to 1 above and never changed, so this branch does not run and only
            // the temporary file is written.
            if (m_iErrorno == 0)
            {
                // Read the document from the given path
                XmlDocument XmlDoc = new XmlDocument();
                try
                {
                    // The file in the shared temp folder has a fixed name, so concurrent exports
                    // overwrite each other's file.
                    XmlDoc.Load(FILEPATH);
                }
                catch (XmlException ex)
                {
                    // Assigning error to errmsg
                    strErrorMsg = ex.Message;
                }

                // Create StringWriter object 
                StringWriter StrWriter = new StringWriter();

                // Create XmlTextWriter object to write into StringWriter
                XmlTextWriter XmlTxtWriter = new XmlTextWriter(StrWriter);

                // Write the XmlDocument object to the XmlTextWriter
                XmlDoc.WriteTo(XmlTxtWriter);

                // The text is taken before the writers close. XmlDocument.WriteTo does not flush
                // the XmlTextWriter, so content still buffered in the writer may be missing from
                // this string.
                m_strXmlData = StrWriter.ToString();

                // Close the Writers
                XmlTxtWriter.Close();
                StrWriter.Close();
            }

            // Return the xml data
            return m_strXmlData;
        }
        #endregion

        #region ImportFinanceTermsFromXML
        // Method to import the FinanceTerms from XML file
        /// <summary> 
        /// This method is defined to import the FinanceTerms from XML file
        /// </summary>
        /// <param name="strFinanceTermsXML">Finance Terms XML</param>
        /// <param name="iCompanyId">Company Id</param>
        /// <param name="iErrorNo">Int as out parameter</param>
        /// <param name="strErrorMsg">String as out parameter</param>
        public void ImportFinanceTermsFromXML(string strFinanceTermsXML, int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            // Variable declarations
            XmlDocument XmlDoc = new XmlDocument();

            // Exit when the given xml is empty
            if ((strFinanceTermsXML == null) || (strFinanceTermsXML.Length == 0)) return;

            // Instantiate the XmlDocument from given string
            XmlDocument objXMlDocument = CreateXmlDocFromString(strFinanceTermsXML);

            // if document is null then exit from the method
            if (objXMlDocument == null) return;

            // Save the xml doc to the given path
            objXMlDocument.Save(FILEPATH);

            // Bind the data from xml file to XmlDocument
            XDocument xDoc = XDocument.Load(FILEPATH);

            // Instantiate the LINQ structure
            List<FinanceTerms> lstFinanceTerms = new List<FinanceTerms>();
        }
        #endregion

        // Method defined to update Finance Terms Location
        /// <summary> 
        /// Method defined to update Finance Terms Location
        /// </summary>
        /// <param name="iLocationId">Location Id</param>
        /// <param name="iCompanyId">Company Id</param>
        /// <param name="iErrorNo">Int as out parameter</param>
        /// <param name="strErrorMsg">String as out parameter</param> 

        #region UpdateFinanceTermsLocation
        public void UpdateFinanceTermsLocations(int iLocationId, int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            // Variable Declaration
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            // This local hides the m_Connection field, so this method never touches the connection
            // other calls hold.
            DbConnection m_Connection = null;

            try
            {
                // Create the Db connection and open it
                m_Connection = m_objDB.CreateConnection();
                // The update below runs through the database object, not on this connection, so
                // this connection only adds a session.
                m_Connection.Open();

                // Nothing in this method resets iErrorNo on success, so callers should pass it in
                // as 0.
                string strSql = string.Empty;

                // SQL statement to Update Finance Term
                strSql = string.Format("UPDATE mCore_FinanceTerms SET iLocationId = {0} WHERE ISNULL(iLocationId,0) = 0;", iLocationId);

                // Execute as non query
                m_objDB.ExecuteNonQuery(CommandType.Text, strSql);

                // Close the connection
                m_Connection.Close();
            }
            catch (Exception Ex)
            {
                // Close the connection
                if (m_Connection != null)
                    if (m_Connection.State == ConnectionState.Open) m_Connection.Close();

                // On failure the connection was closed above. No rows are changed if the single
                // statement fails.
                strErrorMsg = Ex.Message;
                // Unlike the other methods in this class, this one writes no audit log entries.
                iErrorNo = -1;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// This method is private and defined to import the finance terms xml data
        /// </summary>
        /// <param name="strXML">Xml sring</param>
        private XmlDocument CreateXmlDocFromString(string strXML)
        {
            // Instantiate the XmlDocument object
            XmlDocument xmlDoc = new XmlDocument();

            // Any parse error returns null instead of throwing. The caller treats null as "no
            // valid document" and exits quietly.
            try
            {
                // Instantiate the memory stream from the 
                MemoryStream MemStr = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(strXML));
                // Cleanout the stream
                MemStr.Flush();
                // Set the Position
                MemStr.Position = 0;
                // Load the xml document
                xmlDoc.Load(MemStr);
                // release the Memorystream
                MemStr.Close();


            }
            catch
            {
                // All exceptions map to null, so a bad encoding and malformed XML look the same to
                // the caller.
                return null;
            }

            // return the xml doc
            return xmlDoc;
        }

        /// <summary> 
        /// This method is defined to add Finance Term details
        /// </summary>
        /// <param name="dbTransaction">DbTransaction as ref parameter</param>
        /// <param name="iFinanceTermId">Id of Finance Term</param>
        /// <param name="bPostInterest">PostInterest</param>
        /// <param name="listFinanceTermDet">List of type FinanceTermsDetails as referece parameter containing Finance Terms information</param>
        /// <param name="iErrorNo">Int as out parameter</param>
        /// <param name="strErrorMsg">String as out parameter</param>
        private void SaveFinanceTermsDetails(ref DbTransaction dbTransaction, int iFinanceTermId, bool bPostInterest, ref List<FinanceTermsDetails> listFinanceTermDet, ref int iErrorNo, ref string strErrorMsg)
        {
            // Errors are reported through iErrorNo and not thrown. The loop stops at the first
            // failing row, and earlier inserts stay in the caller's transaction until it is rolled
            // back.
            try
            {
                // Variable declaration
                String strSql = String.Empty;
                // The detail rows rely on the m_objDB field set by the public caller and must run
                // before that field is cleared.
                DbCommand DbCmd = null;


                //Specify a loop which adds the Finance Term details record in the database

                for (int index = 0; index < listFinanceTermDet.Count; index++)
                {
                    // SQL statement to add Finance Term Details to database

                    strSql = string.Format("INSERT INTO mCore_FinanceTermsDetails      " +
                                            "(iFinanceTermId, sDescription, dMinimumAmount, iGracePeriod, iInterestPeriod,      " +
                                            "dInterestRate, iInterestAccount,dAdditionalCharges, iAdditionalChargesAccount,       " +
                                            "bConfirmBeforePosting,iApplyFrom,bPostInterest,iInterestCalculationMethod,bMarkDelete," +
                                            "iLocationId,bEditedFrom,iCreatedDate,iModifiedDate,iSyncReceivedDate,iEditingLocation)      " +
                                            "VALUES      " +
                                            "({0} ,@sDescription,{2},{3},{4},{5},{6},{7},{8},{9},{10},'{11}',{12},0,{13},'{14}',{15},{16},{17},{18});" +
                                            "SELECT @@IDENTITY;",
                                            iFinanceTermId, SentenceValidate.GetValidatedString(Convert.ToString(listFinanceTermDet[index].Description)), listFinanceTermDet[index].MinimumAmount, listFinanceTermDet[index].GracePeriod, listFinanceTermDet[index].InterestPeriod,
                                            (listFinanceTermDet[index].IsPostInterest) ? listFinanceTermDet[index].InterestRate : 0, (listFinanceTermDet[index].IsPostInterest) ? listFinanceTermDet[index].InterestAccount : 0,
                                            listFinanceTermDet[index].AdditionalCharges, listFinanceTermDet[index].AdditionalChargesAccount, Convert.ToByte(listFinanceTermDet[index].ConfirmBeforePosting), listFinanceTermDet[index].ApplyFrom, listFinanceTermDet[index].IsPostInterest, listFinanceTermDet[index].InterestCalculationMethod,
                                            listFinanceTermDet[index].LocationId, listFinanceTermDet[index].EditedFrom, listFinanceTermDet[index].CreatedDate, listFinanceTermDet[index].ModifiedDate,
                                            listFinanceTermDet[index].SyncReceivedDate, listFinanceTermDet[index].EditingLocation);


                    DbCmd = m_objDB.GetSqlStringCommand(strSql);

                    // Description is bound from the raw value, while the formatted copy passes
                    // through the validator first. The statement reads only the parameter, so the
                    // raw text is what gets stored.
                    m_objDB.AddInParameter(DbCmd, "@sDescription", DbType.String);
                    m_objDB.SetParameterValue(DbCmd, "@sDescription", listFinanceTermDet[index].Description);
                    // Execute the command
                    listFinanceTermDet[index].FinanceTermDetailsId = Convert.ToInt32(m_objDB.ExecuteScalar(DbCmd, dbTransaction));
                }
            }
            catch (Exception Ex)
            {
                // The error is only recorded here. The caller sees -1 and rolls back the whole
                // transaction.
                iErrorNo = -1;
                strErrorMsg = Ex.ToString();
            }

        }

        /// <summary> 
        /// This method is defined to get the Finance-Term details
        /// </summary>
        /// <param name="iCompanyId">Company Id</param>
        /// <param name="iFinanceTermId">Id of Finance Term</param>
        /// <param name="iErrorNo">Int as out parameter</param>
        /// <param name="strErrorMsg">String as out parameter</param>
        /// <returns>Returns the Finance-Term details</returns>
        private List<FinanceTermsDetails> GetFinanceTermDetails(int iCompanyId, int iFinanceTermId, ref int iErrorNo, ref string strErrorMsg)
        {
            // Variable declaration
            List<FinanceTermsDetails> listFinanceTermDetStruct = new List<FinanceTermsDetails>();

            // This method uses the m_objDB field and no transaction, so it reads only committed
            // data and fails if the field has been cleared.
            try
            {
                // SQL statement to fetch finance term details
                string strSql = string.Format("SELECT mCore_FinanceTermsDetails.iMasterId,sDescription,dMinimumAmount,iGracePeriod,\r\n                                            iInterestPeriod, iInterestPeriod,dInterestRate, iInterestAccount,\r\n                                            iAdditionalChargesAccount, dAdditionalCharges,\r\n                                            bConfirmBeforePosting, \r\n                                            (SELECT CASE COUNT(*) \r\n\t                                                WHEN 0 THEN 0\r\n\t                                                ELSE 1 END \r\n                                             FROM tCore_PostInterestDetails_{1} WHERE iFinanceTermDetailsId = mCore_FinanceTermsDetails.iMasterId) as bFlag,\r\n                                            IsNull(iApplyFrom, dbo.DateToInt( dbo.fCore_GetDate())) iApplyFrom ,IsNull(bPostInterest,0) bPostInterest,IsNull(iInterestCalculationMethod,0)  iInterestCalculationMethod\r\n                                             FROM mCore_FinanceTermsDetails \r\n                                            INNER JOIN mCore_Account A1 ON A1.iMasterId = iInterestAccount AND A1.iStatus <> 5\r\n                                            INNER JOIN mCore_Account A2 ON A2.iMasterId = iAdditionalChargesAccount AND A2.iStatus <> 5\r\n                                            WHERE iFinanceTermId= {0} and isnull(bMarkDelete,0) = 0", iFinanceTermId, FConvert.GetYearId(iCompanyId));
                // The per-year table is chosen by the company's current year id, so bFlag reflects
                // posted interest in that year only.
                IDataReader objIDataReader = m_objDB.ExecuteReader(CommandType.Text, strSql);

                // Reads the finance term details
                while (objIDataReader.Read())
                {
                    FinanceTermsDetails objFinanceTermDetStruc = new FinanceTermsDetails();

                    // Column names must match the aliases in the SQL above, for example bFlag,
                    // iApplyFrom and bPostInterest.
                    objFinanceTermDetStruc.FinanceTermDetailsId = Convert.ToInt32(objIDataReader["iMasterId"]);
                    objFinanceTermDetStruc.Description = objIDataReader["sDescription"].ToString();
                    objFinanceTermDetStruc.MinimumAmount = Convert.ToDecimal(objIDataReader["dMinimumAmount"]);
                    objFinanceTermDetStruc.GracePeriod = Convert.ToInt32(objIDataReader["iGracePeriod"]);
                    objFinanceTermDetStruc.InterestPeriod = Convert.ToInt32(objIDataReader["iInterestPeriod"]);
                    objFinanceTermDetStruc.InterestRate = Convert.ToDecimal(objIDataReader["dInterestRate"]);
                    objFinanceTermDetStruc.InterestAccount = Convert.ToInt32(objIDataReader["iInterestAccount"]);
                    objFinanceTermDetStruc.AdditionalChargesAccount = Convert.ToInt32(objIDataReader["iAdditionalChargesAccount"]);
                    objFinanceTermDetStruc.AdditionalCharges = Convert.ToDecimal(objIDataReader["dAdditionalCharges"]);
                    objFinanceTermDetStruc.ConfirmBeforePosting = Convert.ToBoolean(objIDataReader["bConfirmBeforePosting"]);
                    // UpdateFlag is true when the row already has posted interest.
                    // UpdateFinanceTermDetails uses it to skip such rows.
                    objFinanceTermDetStruc.UpdateFlag = Convert.ToBoolean(objIDataReader["bFlag"]);
                    // These three columns are wrapped in IsNull in the SQL, so null values do not
                    // reach the conversions. ApplyFrom defaults to today, the others to 0.
                    objFinanceTermDetStruc.ApplyFrom = Convert.ToInt32(objIDataReader["iApplyFrom"]);
                    objFinanceTermDetStruc.IsPostInterest = Convert.ToBoolean(objIDataReader["bPostInterest"]);
                    objFinanceTermDetStruc.InterestCalculationMethod = Convert.ToInt32(objIDataReader["iInterestCalculationMethod"]);
                    listFinanceTermDetStruct.Add(objFinanceTermDetStruc);
                }

                // Release the resource
                objIDataReader.Dispose();
            }
            catch (Exception Ex)
            {
                // The rows read before the failure are still returned alongside the error.
                iErrorNo = -1;
                strErrorMsg = Ex.ToString();
            }

            // Without a matching row the result is an empty list, never null.
            return listFinanceTermDetStruct;
        }


        /// <summary>
        /// This method is defined to update Finance-Term details
        /// </summary>
        /// <param name="dbTransaction">DbTransaction</param>
        /// <param name="bPostInterest">PostInterest</param>
        /// <param name="iFinanceTermId">Id of Finance Term</param>
        /// <param name="listFinanceTermDet">List of type FinanceTermsDetails containing Finance-Term information</param>
        /// <param name="iErrorNo">Int as out parameter</param>
        /// <param name="strErrorMsg">String as out parameter</param>
        private void UpdateFinanceTermDetails(ref DbTransaction dbTransaction, bool bPostInterest, int iFinanceTermId, List<FinanceTermsDetails> listFinanceTermDet, ref int iErrorNo, ref string strErrorMsg)
        {
            // Errors are reported through iErrorNo. The caller rolls back the whole save if any
            // row fails.
            try
            {
                // Variable declaration
                DbCommand DbCmd = null;
                String strSql = string.Empty;

                //Specify a loop which updates the Finance Term details in the database

                for (int index = 0; index < listFinanceTermDet.Count; index++)
                {
                    // A detail id of 0 marks a new row from the UI, inserted under this term.
                    if (listFinanceTermDet[index].FinanceTermDetailsId == 0)
                    {
                        // SQL statement to add Finance Term Details to database
                        strSql = string.Format("INSERT INTO mCore_FinanceTermsDetails      " +
                                                "(iFinanceTermId, sDescription, dMinimumAmount, iGracePeriod, iInterestPeriod,      " +
                                                "dInterestRate, iInterestAccount,dAdditionalCharges, iAdditionalChargesAccount,       " +
                                                "bConfirmBeforePosting,iApplyFrom,bPostInterest,iInterestCalculationMethod,bMarkDelete)      " +
                                                "VALUES      " +
                                                "({0} ,@sDescription,{2},{3},{4},{5},{6},{7},{8},{9},{10},'{11}',{12},0);" +
                                                "SELECT @@IDENTITY;",
                                                iFinanceTermId, listFinanceTermDet[index].Description, listFinanceTermDet[index].MinimumAmount, listFinanceTermDet[index].GracePeriod, listFinanceTermDet[index].InterestPeriod,
                                                (listFinanceTermDet[index].IsPostInterest) ? listFinanceTermDet[index].InterestRate : 0, (listFinanceTermDet[index].IsPostInterest) ? listFinanceTermDet[index].InterestAccount : 0,
                                                listFinanceTermDet[index].AdditionalCharges, listFinanceTermDet[index].AdditionalChargesAccount, Convert.ToByte(listFinanceTermDet[index].ConfirmBeforePosting), listFinanceTermDet[index].ApplyFrom, listFinanceTermDet[index].IsPostInterest, listFinanceTermDet[index].InterestCalculationMethod);

                        // Unlike SaveFinanceTermsDetails, this insert leaves out the location,
                        // sync and audit date columns, so those keep their database defaults.
                        DbCmd = m_objDB.GetSqlStringCommand(strSql);

                        m_objDB.AddInParameter(DbCmd, "@sDescription", DbType.String);
                        m_objDB.SetParameterValue(DbCmd, "@sDescription", listFinanceTermDet[index].Description);
                        // Execute the command
                        listFinanceTermDet[index].FinanceTermDetailsId = Convert.ToInt32(m_objDB.ExecuteScalar(DbCmd, dbTransaction));
                    }
                    else if (!listFinanceTermDet[index].UpdateFlag)
                    {
                        // SQL statement to update the records in the database
                        strSql = string.Format("UPDATE mCore_FinanceTermsDetails SET      " +
                                                "sDescription = @sDescription, dMinimumAmount = {2}, " +
                                                "iGracePeriod = {3}, iInterestPeriod = {4},      " +
                                                "dInterestRate = {5}, iInterestAccount = {6},dAdditionalCharges = {7}, " +
                                                "iAdditionalChargesAccount = {8}, bConfirmBeforePosting = {9} , iApplyFrom= {10}, bPostInterest='{11}'," +
                                                "iInterestCalculationMethod={12} WHERE iMasterId = {0};",
                                                listFinanceTermDet[index].FinanceTermDetailsId, listFinanceTermDet[index].Description, listFinanceTermDet[index].MinimumAmount, listFinanceTermDet[index].GracePeriod, listFinanceTermDet[index].InterestPeriod,
                                                (listFinanceTermDet[index].IsPostInterest) ? listFinanceTermDet[index].InterestRate : 0, (listFinanceTermDet[index].IsPostInterest) ? listFinanceTermDet[index].InterestAccount : 0,
                                                listFinanceTermDet[index].AdditionalCharges, listFinanceTermDet[index].AdditionalChargesAccount, Convert.ToByte(listFinanceTermDet[index].ConfirmBeforePosting), listFinanceTermDet[index].ApplyFrom, listFinanceTermDet[index].IsPostInterest, listFinanceTermDet[index].InterestCalculationMethod);

                        // The term id is not part of the WHERE clause. A detail id alone picks the
                        // row.
                        DbCmd = m_objDB.GetSqlStringCommand(strSql);

                        m_objDB.AddInParameter(DbCmd, "@sDescription", DbType.String);
                        m_objDB.SetParameterValue(DbCmd, "@sDescription", listFinanceTermDet[index].Description);
                        // Execute the command
                        m_objDB.ExecuteNonQuery(DbCmd, dbTransaction);
                    }
                }
            }
            catch (Exception Ex)
            {
                // A failure on one row ends the loop, and the caller's rollback also undoes rows
                // already written.
                iErrorNo = -1;
                strErrorMsg = Ex.ToString();
            }

        }


        /// <summary>
        /// This method checks whether Finance Term is Used in Transactions
        /// </summary>
        /// <param name="iCompanyId">Company Id</param>
        /// <param name="iFTId">Finance Term Id</param>
        /// <param name="iErrorNo">Int as out parameter</param>
        /// <param name="strErrorMsg">String as out parameter</param>
        /// <returns>Returns true if exists, otherwise returns false</returns>
        public bool? CheckFinanceTermsUsedInTransaction(int iCompanyId, int iFTId, ref int iErrorNo, ref string strErrorMsg)
        {
            // Variable Declaration
            Database m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            // This local hides the m_Connection field, so a call from deleteFinanceTerms does not
            // replace the field that method opens next.
            DbConnection m_Connection = null;

            string strSql = string.Empty;
            try
            {
                // Create the Db connection and open it
                m_Connection = m_objDB.CreateConnection();
                m_Connection.Open();

                // The term id is checked first against account finance charge terms, then against
                // the current year's posted-interest rows of its detail rows. It returns 1 when either matches. When
                // neither does, the batch returns 0.
                strSql = string.Format("if exists(select iFinanceChargeTerms from vmCore_Account where iFinanceChargeTerms={0})\r\n                           select 1 as FinanceChargeTermId\r\n                           else if exists(select iPostInterestId from tCore_PostInterestDetails_{1} where iFinanceTermDetailsId in (select iMasterId from mCore_FinanceTermsDetails where iFinanceTermId={0}))\r\n                            select 1 as FinanceChargeTermId\r\n                            select 0 as FinanceChargeTermId;", iFTId, FConvert.GetYearId(iCompanyId));


                // The reader runs through the database object, not on the connection opened above.
                IDataReader resultIDataReader = m_objDB.ExecuteReader(CommandType.Text, strSql);
                bool IsUsed = false;

                // Read the result
                while (resultIDataReader.Read())
                {
                    // The value from the last row read wins. When a match is found the batch
                    // returns one row, so the result is 1.
                    IsUsed = Convert.ToBoolean(resultIDataReader["FinanceChargeTermId"]);
                }
                resultIDataReader.Close();
                resultIDataReader.Dispose();

                // true means the term is referenced and must not be deleted, false means it is
                // free to delete. null means the check itself failed.
                return IsUsed;
            }
            catch (Exception Ex)
            {
                // An error has occured
                iErrorNo = -1;
                strErrorMsg = Ex.ToString();
                // null, not false, so callers refuse the delete when the check could not run.
                return null;
            }
            finally
            {
                // Close the connection
                if (m_Connection.State != ConnectionState.Closed) m_Connection.Close();

                // m_Connection is always assigned before the try block exits, unless
                // CreateConnection threw. In that case the State access here throws
                // NullReferenceException from the finally block.
                strSql = null;
                m_objDB = null;
            }
        }
        #endregion
    }
}
