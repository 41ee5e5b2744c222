/*
 * Saves and reads price books, where the flag bFlag chooses between the buying tables (true) and
 * the selling tables (false). SavePriceBook opens a connection and a ReadCommitted transaction. It
 * rejects a duplicate abbreviation, then inserts or updates the header and detail rows through
 * helper methods that report the sequence numbers they touched, and commits. On the same
 * connection it then runs further transactions that set up authorization for those rows and can
 * approve them at once for the saving user. GetPriceBookDetails builds one SQL batch with
 * role-based filters that returns a page of up to 15 detail rows plus a total count, then marks
 * whether any rows await the user's approval. Both methods reset the shared fields m_objDB,
 * objUtilities and objSecurityLog, and report failure through the ref parameters iErrorNo and
 * strErrorMsg rather than by throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using System.Linq;
using Focus.RD.DataStructs;
using Focus.Common;
using Focus.Common.BL;
using Focus.TranSettings.DataStructs;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Masters.BL;
using Focus.TranSettings.BL;
using Focus.Pronghorn.BL;

namespace Focus.CoreMasters.BL
{
    public partial class PriceBook : IPriceBook
    {

        #region Variables declaration and initialisation
        public int m_iNewPricebookId = 0;
        private int m_iLevel;
        bool bLevelAvailable = false;
        private int m_iApplicableLevel;
        /// <summary>
        /// iAuditSource, iLogId and bAuditLog are read by both methods: bAuditLog turns audit
        /// logging on, and the other two are copied into every SecurityLog entry written.
        /// </summary>
        public ActionSource iAuditSource;
        public int iLogId;
        public bool bAuditLog;
        /// <summary>
        /// Created again at the start of each method when bAuditLog is true, and reused in that
        /// method's finally block to write the closing entry, so calls on one instance share them.
        /// </summary>
        Utilities objUtilities;
        SecurityLog objSecurityLog;
        /// <summary>
        /// Calendar type passed to every UpdateLog call and used to compute today's date when
        /// saving.
        /// </summary>
        public CalendarType m_objCalType;
        /// <summary>
        /// Reassigned at the start of both methods from DatabaseWrapper.GetDatabase for the given
        /// company.
        /// </summary>
        private Database m_objDB = null;
        PriceBookType bPBAuthType;
        int iPriceBookAuthId;
        /// <summary>
        /// Set to today's date, as an int from Date.GetToday, just before the save transaction
        /// commits.
        /// </summary>
        int m_iPBModifiedDate;
        #endregion

        #region SavePriceBook
        /// <param name="objPriceBookHeader">object of class having master level properties</param>
        /// <param name="iCompanyId">Company Id</param>
        /// <param name="strErrorMsg">Error message</param>
        /// <param name="iErrorNo">error id</param>
        /// <summary>
        /// This method is used to save price books info in master and detail tables
        /// </summary>
        public void SavePriceBook(int iCompanyId, ref int iErrorNo, ref string strErrorMsg, PriceBookHeader objPriceBookHeader, bool bFlag)
        {
            // This runs before the try block, so a failure here reaches the caller as an exception
            // instead of through iErrorNo.
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            int iYearId = 0;
            string strQueryGetCompany = string.Empty;
            DbTransaction trans = null;
            DbConnection con = null;
            bool IsNew = false;
            // SeqNum collects the sequence numbers of newly saved detail rows, and ModifiedSeqNum
            // those of edited rows. Both are filled by the save helpers and later drive the
            // authorization steps.
            List<int> SeqNum = new List<int>();
            List<int> ModifiedSeqNum = new List<int>();
            bool IsAuthorizationSet = false;
            DbCommand cmd = null;
            // One command object serves the duplicate check on either path; @Param0 is added to it
            // exactly once before it runs.
            cmd = m_objDB.DbProviderFactory.CreateCommand();
            cmd.CommandType = CommandType.Text;
            int iRecordCount = 0;

            #region Security Logging Start
            // The first audit entry is written as an error and rewritten as a success in the
            // finally block, so a crash between the two leaves the error entry in place.
            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.Save;
                objSecurityLog.ActionType = AuditActionType.Error;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.ModuleId = MenuTypes.Masters;
                objSecurityLog.RecordId = 0;
                objSecurityLog.ScreenId = (bFlag) ? 13 : 7;  //ScreenId 13 for buying pricebook and 7 for selling Pricebook
                objSecurityLog.Source = iAuditSource;
                // UpdateLog returns a record count that is passed back into the closing UpdateLog
                // call.
                iRecordCount = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iRecordCount, m_objCalType);
            }
            #endregion Security Logging End

            try
            {                
                con = m_objDB.CreateConnection();
                con.Open();
                trans = con.BeginTransaction(IsolationLevel.ReadCommitted);
                // Reads the preference with category 4 and field 10 from the year-specific
                // preference table named with GetYearId. The value becomes iYearId for saving
                // detail rows, and isnull turns a null value into 0.
                strQueryGetCompany = String.Format("select isnull(iValue,0)  from cCore_PreferenceVal_{0}  With (ReadUncommitted) where iCategory = 4 AND iFieldId =10", Convert.ToInt32(FConvert.GetYearId(iCompanyId)));
                iYearId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQueryGetCompany));
                
                
                // A PriceBookId of zero or less marks a new price book; any positive id is treated
                // as an edit.
                if (objPriceBookHeader.PriceBookId <= 0)
                {
                    IsNew = true;
                    #region Duplicate Check
                    // A non-blank abbreviation must not match any non-deleted header of the same
                    // type. A blank one is replaced by the trimmed name, and that replacement is
                    // not checked for duplicates.
                    if (objPriceBookHeader.sAbbr.Trim() != "")
                    {
                        // Only placeholder {1}, the table name, appears in the template, and the
                        // abbreviation goes through @Param0. For example, bFlag true queries
                        // mCore_BuyingPriceBookHeader.
                        string strQuery = string.Format("select count(*) from {1} where sAbbr=@Param0 and bMarkDeleted =0 ", objPriceBookHeader.sAbbr, bFlag ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader");
                        m_objDB.AddInParameter(cmd, "@Param0", DbType.String, objPriceBookHeader.sAbbr);
                        cmd.CommandText = strQuery;
                        if (Convert.ToInt32(m_objDB.ExecuteScalar(cmd)) > 0)
                        {
                            strErrorMsg = "Price book abbrevation already exists.";
                            iErrorNo = -1;
                            // Rolls back and closes before the early return; the finally block
                            // still runs and writes the closing audit entry.
                            trans.Rollback();
                            con.Close();
                            return;
                        }
                    }
                    else
                    {
                        objPriceBookHeader.sAbbr = objPriceBookHeader.PriceBookName.Trim();
                    }
                    #endregion
                    // The new header id is written back into objPriceBookHeader, so the detail
                    // rows, the authorization records and the audit record id all use it.
                    objPriceBookHeader.PriceBookId = SavePriceBookHeader(trans, objPriceBookHeader.PriceBookName.Trim(),
                        objPriceBookHeader.CustomizeDisplay, objPriceBookHeader.Active, objPriceBookHeader.LocationId,
                        false, bFlag, ref iErrorNo, ref strErrorMsg, objPriceBookHeader.sAbbr);

                    SavePriceBookDetails(trans, objPriceBookHeader.PriceBookId, objPriceBookHeader.PBDetails, bFlag, 1, objPriceBookHeader,
                        objPriceBookHeader.LocationId, iYearId, iCompanyId,
                        ref iErrorNo, ref strErrorMsg, ref SeqNum);                    

                    // The helpers report failure only through iErrorNo, so a non-zero value
                    // discards the header insert together with the details.
                    if (iErrorNo != 0)
                    {
                        trans.Rollback();
                        con.Close();
                        return;
                    }
                }
                else
                {
                    IsNew = false;
                    #region Duplicate Check
                    if (objPriceBookHeader.sAbbr.Trim() != "")
                    {
                        // Excludes the book being edited, so saving a book with its own unchanged
                        // abbreviation is not reported as a duplicate.
                        string strQuery = string.Format("select count(*) from {1} where iPriceBookId<>{2} and bMarkDeleted =0 and sAbbr=@Param0", objPriceBookHeader.sAbbr, bFlag ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader", objPriceBookHeader.PriceBookId);
                        m_objDB.AddInParameter(cmd, "@Param0", DbType.String, objPriceBookHeader.sAbbr);
                        cmd.CommandText = strQuery;
                        if (Convert.ToInt32(m_objDB.ExecuteScalar(cmd)) > 0)
                        {
                            strErrorMsg = "Price book abbrevation already exists.";
                            iErrorNo = -1;
                            trans.Rollback();
                            con.Close();
                            return;
                        }
                    }
                    else
                    {
                        objPriceBookHeader.sAbbr = objPriceBookHeader.PriceBookName.Trim();
                    }
                    #endregion

                    // The transaction is passed by ref, so this helper may replace it. It fills
                    // SeqNum with added rows and ModifiedSeqNum with changed rows.
                    UpdateHeaderAndSavePriceBookDetails(ref trans, objPriceBookHeader,
                        objPriceBookHeader.PBDetails,
                        ref iErrorNo, ref strErrorMsg, bFlag, objPriceBookHeader.LocationId, iYearId, ref SeqNum, ref ModifiedSeqNum);                                       
                }

                // Commits only when the header and detail steps left iErrorNo at 0; otherwise
                // everything is rolled back below.
                if (iErrorNo == 0)
                {
                    m_iPBModifiedDate = (int)new Date().GetToday(m_objCalType);
                    trans.Commit();
                    // The authorization work for a new book, or for an edit that added rows, runs
                    // only when authorization is configured for that price book type. It runs in a
                    // new transaction on the same, still-open connection.
                    if (IsNew || SeqNum.Count() > 0)
                    {
                        if (AuthorizationExists(iCompanyId, (bFlag) ? PriceBookType.Buying : PriceBookType.Selling))
                        {
                            DbTransaction authTran = con.BeginTransaction(IsolationLevel.ReadCommitted);
                            PriceBookAuth objPriceBookAuth = new PriceBookAuth {PricebookId = objPriceBookHeader.PriceBookId, ePbType = (bFlag) ? PriceBookType.Buying : PriceBookType.Selling, PricebookName = objPriceBookHeader.PriceBookName };
                            // One PriceBookAuth object is reused and only SequenceNo changes, so
                            // SeqNum [4, 5] gives two GetPricebookAuthorization calls. A failure
                            // in either sets iErrorNo and rolls back both.
                            for (int i = 0; i < SeqNum.Count; i++)
                            {
                                objPriceBookAuth.SequenceNo = SeqNum[i];
                                GetPricebookAuthorization(iCompanyId, objPriceBookAuth, ref authTran, ref iErrorNo, ref strErrorMsg);
                            }
                            // Set once the loop has run, whatever iErrorNo holds, so the
                            // auto-approval check below can still take place.
                            IsAuthorizationSet = true;
                            if (iErrorNo == 0)
                            {
                                authTran.Commit();
                            }
                            else
                            {
                                authTran.Rollback();
                            }
                        }
                    }
                    else if (!IsNew || ModifiedSeqNum.Count() > 0)
                    {
                        DbTransaction trnEditUndo = con.BeginTransaction(IsolationLevel.ReadCommitted);
                        PriceBookAuth objPriceBookAuthUndo = new PriceBookAuth {
                            PricebookId = objPriceBookHeader.PriceBookId,
                            ePbType = (bFlag) ? PriceBookType.Buying : PriceBookType.Selling,
                            PricebookName = objPriceBookHeader.PriceBookName
                        };
                        for (int i = 0; i < ModifiedSeqNum.Count; i++)
                        {
                            objPriceBookAuthUndo.SequenceNo = ModifiedSeqNum[i];
                            // Each edited row first has its existing authorization undone, and
                            // only a return of 0 from UndoAuthorizationOnEditing leads to
                            // requesting authorization again. The undo call is not given
                            // trnEditUndo.
                            if (UndoAuthorizationOnEditing(iCompanyId, objPriceBookAuthUndo, ref iErrorNo, ref strErrorMsg) == 0)
                            {
                            GetPricebookAuthorization(iCompanyId, objPriceBookAuthUndo, ref trnEditUndo, ref iErrorNo, ref strErrorMsg);
                        }
                        }
                        IsAuthorizationSet = true;
                        if (iErrorNo == 0)
                        {
                            trnEditUndo.Commit();
                        }
                        else
                        {
                            trnEditUndo.Rollback();
                        }
                    }
                    // Runs only after one of the authorization branches, and only when
                    // AuthStatusForUserId holds for the saving user and this book.
                    if (IsAuthorizationSet && AuthStatusForUserId(bFlag, objPriceBookHeader.PriceBookId, objPriceBookHeader.iUserId, iCompanyId)) //Approve by default by login user
                    {
                        // One comment is needed per sequence number, so the comment array is sized
                        // from the sequence array passed below. For example, a new book with 3
                        // rows produces 3 comments and SeqNum's 3 numbers.
                        int[] arrSeqNum = (IsNew || SeqNum.Count() > 0) ? SeqNum.ToArray() : ModifiedSeqNum.ToArray();
                        string[] comment = new string[arrSeqNum.Length];
                        for (int i = 0; i < comment.Length; i++)
                        {
                            // Every row gets the same fixed comment text.
                            comment[i] = "User login";
                        }
                        // The sequence numbers match the branch taken above: SeqNum after a new
                        // book or added rows, ModifiedSeqNum after a plain edit.
                        SetAuthorizationStatus((bFlag) ? PriceBookType.Buying : PriceBookType.Selling, objPriceBookHeader.PriceBookId, 1, objPriceBookHeader.iUserId, iCompanyId, 
                            ref iErrorNo, ref strErrorMsg, comment, arrSeqNum, String.Empty);
                    }
                }
                else
                {
                    // A helper error after the header or detail step leaves nothing saved.
                    trans.Rollback();
                }

                // The connection is closed before the socket notification below, so that step does
                // not hold it open.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                // The reload is sent only when the company uses the socket and the price book flag
                // is enabled. It is sent after a failed save as well as after a successful one.
                if (ProngHorn.USESOCKET(iCompanyId) && ProngHorn.GetSocketFlag(iCompanyId).PriceBookEnabled)
                {
                    ProngHorn.ReloadSettingsSocket(48, iCompanyId);
                }
                // The finally block still runs after this return and writes the closing audit
                // entry.
                return;
            }
            catch (Exception Ex)
            {
                // Exceptions are written to PriceBookLog.txt and turned into iErrorNo -1 with the
                // exception message, so the caller never sees them thrown.
                Common.DataStructs.FConvert.LogFile("PriceBookLog.txt", string.Format("SavePriceBook : {0} : {1} : {2}", DateTime.Now, Ex.Message, ""));
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                strErrorMsg = Ex.Message;
                iErrorNo = -1;
                return;
            }
            finally
            {
                // Checks State first, so closing here after a close in the try or catch block does
                // nothing more.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }

                #region Security Logging Start
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = AuditActionType.Success;
                    // The record id is the header id at this point, which stays at its incoming
                    // value if the method failed before the insert.
                    objSecurityLog.RecordId = objPriceBookHeader.PriceBookId;
                    // Result is set to -1 only when no error message was set, which compares
                    // against an empty string, not null.
                    if (strErrorMsg == string.Empty)
                        objSecurityLog.Result = -1;
                    iRecordCount = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iRecordCount, m_objCalType);
                }
                #endregion Security Logging End
            }
        }
        #endregion

        #region GetPriceBookDetails
        
        /// <summary>
        /// Gets all price book details
        /// </summary>
        /// <returns>Price book detail rows</returns>
        public PriceBookDetails[] GetPriceBookDetails(int iCompanyId, ref int iErrorNo, ref string strErrorMsg, int iPriceBookId, int iProductId,
            int iAccountId, int iTagId, int iStartDate, int iEndDate, int iCurrencyId, bool bActive, bool bFlag, int iInvTag,
            int iStartRowIndex, int iLaguageId, int iUserId, bool bLoadGroupData = false)
        {
            // Created before the try block, so the catch can return whatever rows were read before
            // a failure.
            DbConnection conn = null;
            List<PriceBookDetails> lstPBDetails = new List<PriceBookDetails>();
            int iRecordCount = 0;

            #region Security Logging Start
            // Logs a view of the requested price book, with the same error-then-success pattern as
            // the save.
            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.View;
                objSecurityLog.ActionType = AuditActionType.Error;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.ModuleId = MenuTypes.Masters;
                objSecurityLog.RecordId = iPriceBookId;
                objSecurityLog.ScreenId = (bFlag) ? 13 : 7;
                objSecurityLog.Source = iAuditSource;
                iRecordCount = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iRecordCount, m_objCalType);
            }
            #endregion Security Logging End
            try
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                conn = m_objDB.CreateConnection();
                conn.Open();
                string query = string.Empty;
                string strMastQry = string.Empty;
                string strTagTable = string.Empty;
                // A positive iInvTag names a master type. Its table name is built as 'm' + sModule
                // + '_' + sMasterName, so module X and master Y give mX_Y. That table is
                // inner-joined to drop rows whose tag has iStatus 5.
                if (iInvTag > 0)
                {
                    strMastQry = string.Format("Select 'm'+sModule+'_'+sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}", iInvTag);
                    strTagTable = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strMastQry));
                    query = string.Format("INNER JOIN {0} I ON I.iMasterId = Det.iTagId AND I.iStatus <> 5", strTagTable);
                }
                else
                {
                    query = string.Empty;
                }
                string PriceBookHeaderTable = bFlag ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader";
                string PriceBookDetailTable = bFlag ? "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails";
                // Buying detail rows key on the vendor tag column and selling detail rows on the
                // account column. The same name is used in the SQL and to read the reader column.
                string AccountTag = bFlag ? "iVendorTagId" : "iAccountId";
                string strRoleWhereCondition = string.Empty;
                string Qry = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Inventory), Convert.ToInt32(Tags.Tag));
                // The Inventory preference for Tags.Tag holds a master type id, which is compared
                // with role rights below to recognise the account or vendor tag master.
                int iAccountTag = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, Qry));
                List<FieldData> lstFieldDataElement = new List<FieldData>();
                // Each master right adds an IN or NOT IN filter on the matching detail column. The
                // inventory tag is checked before the account tag, so if both ids are equal only
                // the tag filter is added. For example, ID 2 with Exclude false and Tag "10,12"
                // adds " And Det.iProductId IN (10,12)".
                List<MasterRights> lstMastAccRight = CheckRoleMasters(iUserId, "1,3,5,7", ref lstFieldDataElement,m_objDB, iCompanyId);
                if (lstMastAccRight != null && lstMastAccRight.Count > 0)
                {
                    foreach (MasterRights objMstAccRights in lstMastAccRight)
                    {
                        string sAccessRights = (objMstAccRights.Exclude == false) ? "IN" : "NOT IN";
                        if (objMstAccRights.ID == iInvTag)
                        {
                            strRoleWhereCondition += string.Format(" And Det.iTagId {0} ({1})", sAccessRights, objMstAccRights.Tag);
                        }
                        else if (objMstAccRights.ID == iAccountTag)
                        {
                            if (bFlag) strRoleWhereCondition += string.Format(" And Det.iVendorTagId {0} ({1})", sAccessRights, objMstAccRights.Tag);
                            else strRoleWhereCondition += string.Format(" And Det.iAccountId {0} ({1})", sAccessRights, objMstAccRights.Tag);
                        }
                        else if (objMstAccRights.ID == 2) //Product/Service
                        {
                            strRoleWhereCondition += string.Format(" And Det.iProductId {0} ({1})", sAccessRights, objMstAccRights.Tag);
                        }
                        else if (objMstAccRights.ID==11)
                        {
                            strRoleWhereCondition += String.Format(" And Det.iUnit {0} ({1})", sAccessRights, objMstAccRights.Tag);
                        }
                    }
                }

                string groupFilter = string.Empty;
                string productFilter = string.Empty;
                // With group loading, the product's group filter string is split on commas by
                // fCore_fnDStringToTable and inner-joined to the product column. Otherwise
                // productFilter matches one product, and -1 or 0 match all; with iProductId 0, "0
                // = 0" is true for every row.
                if (bLoadGroupData && iProductId > 0)
                {
                    string strXmlString = MasterGroupFilterCondition(2, iProductId);
                    groupFilter = String.Format(" Inner Join fCore_fnDStringToTable('{0}',',') dataTable On dataTable.value = Det.iProductId", strXmlString);
                }
                else
                {
                    productFilter = String.Format("AND (Det.iProductId = {0} or {0} = -1 or {0} = 0)", iProductId);
                }
                // The batch pages with SET ROWCOUNT. The first SELECT stops after iStartRowIndex
                // rows in ascending sequence order, leaving @first_SequenceNumber at the sequence
                // number of that row (1-based). The second SELECT returns at most 15 rows from
                // there on, and the third counts all matching rows with no limit. For example,
                // iStartRowIndex 16 returns rows 16 to 30. The placeholders are {13} for role
                // filters, {15} for joins, {16} for the product filter and {9} for bActive as 0 or
                // 1; a start date of 0 disables the date filter.
                string strQuery = string.Format(@"
                                                  DECLARE @first_SequenceNumber int;
                                                  SET ROWCOUNT {11};

                                                  SELECT @first_SequenceNumber = iSequenceNumber
                                                  FROM {0} Det with (readuncommitted)
                                                  INNER JOIN {1} Header with (readuncommitted) ON Header.iPriceBookId = Det.iPriceBookId {15}
                                                  WHERE (Det.iPriceBookId= {3})      
                                                  {16}      
                                                  AND (Det.{2} = {5} or {5} = -1 or {5} = 0)      
                                                  AND (Det.iTagId = {6} or {6} = -1 or {6} = 0)      
                                                  AND (Det.iCurrency = {14} or {14} = -1 or {14} = 0)
                                                  AND (Det.iStartDate >= {7} or {7} = 0 or {7} is null)                                                          
                                                  AND Header.bActive = {9} AND Det.bMarkDeleted = 0 {13} ORDER BY iSequenceNumber ASC;

                                                  SET ROWCOUNT 15;
                                                  
                                                  SELECT iSequenceNumber, Det.iPriceBookId, iProductId, {2}, iTagId, 
                                                  iCurrency, iStartDate, iEndDate, fMinQty, fMaxQty, iUnit, ISNULL(fVal0, 0) AS fVal0, 
                                                  ISNULL(fVal1, 0) AS fVal1, ISNULL(fVal2, 0) AS  fVal2, ISNULL(fVal3, 0) AS fVal3, 
                                                  ISNULL(fVal4, 0) AS fVal4, ISNULL(fVal5, 0) AS fVal5, ISNULL(fVal6, 0) AS fVal6, 
                                                  ISNULL(fVal7, 0) AS fVal7, ISNULL(fVal8, 0) AS fVal8, ISNULL(fVal9, 0) AS fVal9, 
                                                  ISNULL(fVal10, 0) AS fVal10, ISNULL(fVal11, 0) AS fVal11, ISNULL(fVal12, 0) AS fVal12,
                                                  ISNULL(fVal13, 0) AS fVal13,ISNULL(Det.iLocationId, 0) AS iLocationId,ISNULL(PL.sName,'') as Alias,
                                                  ISNULL(Det.iCreatedBy,0) as CreatedBy,ISNULL(Det.iModifiedBy,0) as ModifiedBy, IsNull(Det.iAuthStatus,1) as iAuthStatus
                                                  FROM {0} Det with (readuncommitted)
                                                  INNER JOIN {1} Header with (readuncommitted) ON Header.iPriceBookId = Det.iPriceBookId                                                  
                                                  inner JOIN mCore_ProductLanguage PL with (readuncommitted) ON Det.iProductId = PL.iMasterId AND PL.iLanguageId={12}  {15}                                                
                                                  WHERE (Det.iPriceBookId= {3}) AND iSequenceNumber >= @first_SequenceNumber     
                                                  {16}     
                                                  AND (Det.{2} = {5} or {5} = -1 or {5} = 0)      
                                                  AND (Det.iTagId = {6} or {6} = -1 or {6} = 0)  
                                                  AND (Det.iCurrency = {14} or {14} = -1 or {14} = 0)
                                                  AND (Det.iStartDate >= {7} or {7} = 0 or {7} is null)                                                          
                                                  AND Header.bActive = {9} AND Det.bMarkDeleted = 0 {13} ORDER BY iSequenceNumber ASC
                                                  
                                                  SET ROWCOUNT 0;

                                                  SELECT COUNT(*) [TotalRows]
                                                  FROM {0} Det with (readuncommitted)
                                                  INNER JOIN {1} Header with (readuncommitted) ON Header.iPriceBookId = Det.iPriceBookId {15}
                                                  WHERE (Det.iPriceBookId= {3})      
                                                 {16}     
                                                  AND (Det.{2} = {5} or {5} = -1 or {5} = 0)      
                                                  AND (Det.iTagId = {6} or {6} = -1 or {6} = 0)    
                                                  AND (Det.iCurrency = {14} or {14} = -1 or {14} = 0)        
                                                  AND (Det.iStartDate >= {7} or {7} = 0 or {7} is null)                                                          
                                                  AND Header.bActive = {9} AND Det.bMarkDeleted = 0 {13} ;", PriceBookDetailTable, PriceBookHeaderTable,
                AccountTag, iPriceBookId, iProductId, iAccountId, iTagId, iStartDate, iEndDate, Convert.ToByte(bActive),
                strTagTable, iStartRowIndex, iLaguageId, strRoleWhereCondition, iCurrencyId, query + groupFilter, productFilter);

                SqlCommand Cmd = new SqlCommand();
                // A CommandTimeout of 0 lets the batch run with no time limit.
                Cmd.CommandTimeout = 0;
                Cmd.CommandType = CommandType.Text;
                Cmd.CommandText = strQuery;
                IDataReader dr = m_objDB.ExecuteReader(Cmd);
                // Reads the first result set, the page of rows. The variable-assigning SELECT
                // returns no rows, and nullable amount and audit columns were already turned into
                // defaults in SQL.
                while (dr.Read())
                {
                    lstPBDetails.Add(new PriceBookDetails()
                    {
                        SequenceNumber = Convert.ToInt32(dr["iSequenceNumber"]),
                        PriceBookId = Convert.ToInt32(dr["iPriceBookId"]),
                        ProductId = Convert.ToInt32(dr["iProductId"]),
                        AccountId = Convert.ToInt32(dr[AccountTag]),
                        CurrencyId = Convert.ToInt32(dr["iCurrency"]),
                        TagId = Convert.ToInt32(dr["iTagId"]),
                        StartDate = Convert.ToInt32(dr["iStartDate"]),
                        EndDate = Convert.ToInt32(dr["iEndDate"]),
                        MinQty = Convert.ToDecimal(dr["fMinQty"]),
                        MaxQty = Convert.ToDecimal(dr["fMaxQty"]),
                        UnitId = Convert.ToInt32(dr["iUnit"]),
                        Val0 = Convert.ToDecimal(dr["fVal0"]),
                        Val1 = Convert.ToDecimal(dr["fVal1"]),
                        Val2 = Convert.ToDecimal(dr["fVal2"]),
                        Val3 = Convert.ToDecimal(dr["fVal3"]),
                        Val4 = Convert.ToDecimal(dr["fVal4"]),
                        Val5 = Convert.ToDecimal(dr["fVal5"]),
                        Val6 = Convert.ToDecimal(dr["fVal6"]),
                        Val7 = Convert.ToDecimal(dr["fVal7"]),
                        Val8 = Convert.ToDecimal(dr["fVal8"]),
                        Val9 = Convert.ToDecimal(dr["fVal9"]),
                        Val10 = Convert.ToDecimal(dr["fVal10"]),
                        Val11 = Convert.ToDecimal(dr["fVal11"]),
                        Val12 = Convert.ToDecimal(dr["fVal12"]),
                        Val13 = Convert.ToDecimal(dr["fVal13"]),
                        LocatoinId = Convert.ToInt16(dr["iLocationId"]),
                        Alias = Convert.ToString(dr["Alias"]),
                        CreatedBy = Convert.ToInt32(dr["CreatedBy"]),
                        ModifiedBy = Convert.ToInt32(dr["ModifiedBy"]),
                        AuthStatus = Convert.ToInt16(dr["iAuthStatus"])
                    });
                }

                // The next result set is the total count. When the page is empty, a blank element
                // is added only to carry TotalRows, so a search with no matches returns one empty
                // row with TotalRows 0.
                if (dr.NextResult())
                {
                    if (dr.Read())
                    {
                        if (lstPBDetails.Count == 0)
                        {
                            lstPBDetails.Add(new PriceBookDetails());
                        }
                        lstPBDetails[0].TotalRows = Convert.ToInt32(dr["TotalRows"]);
                    }
                }
                dr.Close();
                MasterCommon objMasterCommon = new MasterCommon(iCompanyId);
                // The role id lets an authorizer entry match either this user directly or this
                // user's role, depending on bRole.
                int iRoleId = objMasterCommon.GetRoleId(iUserId);
                // Counts rows of this book still awaiting authorization (iAuthStatus 0) where this
                // user or their role has a pending entry (iStatus 0). bPriceBookTypeId is 1 for
                // selling and 0 for buying.
                string sqlQuery = String.Format(@"SELECT count(*)  FROM {0} Det with (readuncommitted)
                                                INNER JOIN {1} Header with (readuncommitted) ON Header.iPriceBookId = Det.iPriceBookId  
                                                Inner Join tCore_PriceBookAuth PBAuth On PBAuth.iPriceBookId = Header.iPriceBookId and PBAuth.iSequenceNumber = Det.iSequenceNumber 
	                                            Inner Join tCore_PriceBookAuthUsers PBAuthUsers On PBAuthUsers.iAuthId=PBAuth.iAuthId                                                
                                                WHERE (Det.iPriceBookId= {2})  and PBAuthUsers.iRoleOrUserId = (Case when PBAuthUsers.bRole = 0 then {3} else {4} end)     
                                                AND  iAuthStatus = 0 and PBAuthUsers.iStatus=0 and bPriceBookTypeId = {5} ", PriceBookDetailTable, PriceBookHeaderTable, iPriceBookId, iUserId, iRoleId, (!bFlag)?1:0);
                
                SqlCommand command = new SqlCommand();
                command.CommandTimeout = 0;
                command.CommandType = CommandType.Text;
                command.CommandText = sqlQuery;

                int iCount = Convert.ToInt32(m_objDB.ExecuteScalar(command));
                // The pending flag is kept only on the first element, the same element that
                // carries TotalRows.
                if (iCount > 0)
                    lstPBDetails[0].IsPending = true;
                else
                    lstPBDetails[0].IsPending = false;
                conn.Close();
                return lstPBDetails.ToArray();

            }
            catch (Exception Ex)
            {
                // On failure, the rows read so far are still returned, together with iErrorNo -1
                // and the exception message.
                Common.DataStructs.FConvert.LogFile("PriceBookLog.txt", string.Format("GetPriceBookDetails : {0} : {1} : {2}", DateTime.Now, Ex.Message, ""));
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                strErrorMsg = Ex.Message;
                iErrorNo = -1;
                return lstPBDetails.ToArray();
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }

                #region Security Logging Start
                // Closes the view audit entry with success, setting Result to -1 only when no
                // error message was set.
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = AuditActionType.Success;
                    if (strErrorMsg == string.Empty)
                        objSecurityLog.Result = -1;
                    iRecordCount = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iRecordCount, m_objCalType);
                }
                #endregion Security Logging End
            }
        }
        #endregion
    }
}
