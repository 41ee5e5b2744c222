/*
 * Creates or updates one authorization flow record and its related rows in tables whose names end
 * with a year suffix, all inside one transaction opened for each call. SaveAuthorizationFlow picks
 * an audit screen from the flow type, may write an entry log, and loads the stored state of an
 * existing flow. It then runs type-specific checks that count pending authorization rows, and a
 * positive count stops the write. When the checks pass, it inserts or updates the header,
 * deactivates sibling flows for some types, rewrites the account-type list and passes the detail
 * rows to SaveAuthorizationFlowDetails, then commits or rolls back on that result. Errors come
 * back through the ref iErrorNo and strErrorMsg arguments, and the finally block closes the
 * connection, clears the database handle and writes the exit log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.CoreTransaction.DataStructs;
using System.Linq;

namespace Focus.Masters.BL
{
    public partial class Authorization
    {
        public int m_iCompanyId = 0;
        /// <summary>
        /// Holds the transaction begun in SaveAuthorizationFlow. It is a field rather than a local,
        /// so other members of this partial class can reach it, and the finally block does not
        /// clear it.
        /// </summary>
        private DbTransaction m_Trans = null;
        /// <summary>
        /// Database handle resolved from the company id on first use. The finally block of
        /// SaveAuthorizationFlow sets it back to null, so each save resolves the handle again for
        /// the company id it is given.
        /// </summary>
        private Database m_db = null;
        /// <summary>
        /// Set only through the int constructor; SaveAuthorizationFlow does not read it.
        /// </summary>
        private int m_iRecordModifiedDate = 0;
        //For Auditing
        /// <summary>
        /// Audit log id we are updating audit log and also saving log here
        /// </summary>
        public int iLogId = 0;
        /// <summary>
        /// When true, SaveAuthorizationFlow writes a Log_Entry record before its work and a
        /// Log_Exit record in its finally block, using iLogId and iAuditSource.
        /// </summary>
        public bool bAuditLog = false;
        public ActionSource iAuditSource;
        /// <summary>
        /// Both are created only inside the bAuditLog branch and are read again in the finally
        /// block under the same flag, so that flag must not change while a save is running.
        /// </summary>
        private Common.BL.Utilities objUtilities = null;
        private SecurityLog objSecurityLog = null;
        /// <summary>
        /// Calendar passed to FDateTime.NowLong for the created/modified stamp and to both audit
        /// log updates.
        /// </summary>
        public CalendarType m_objCalType;
        public List<AuthEsclationData> m_lstAuthEsclationData = null;
        public int m_iMasterTypeId = 0;
        private int m_iNewlyCreatedMasterId = 0;
        string strMasterName = "";
        public int m_iLevel = 0;
        bool bLevelAvailable = false;
        string striMasterIds = "";
        MasterCustomization objMasterCustomization = new MasterCustomization();

        public Authorization()
        {
        }


        /// <summary>
        /// Keeps a record-modified date on the instance; the default constructor leaves it at zero.
        /// </summary>
        public Authorization(int RecordModifiedDate)
        {
            m_iRecordModifiedDate = RecordModifiedDate;
        }

        /// <summary>
        /// Saves one authorization flow: an AuthorizationId of zero means insert, and a positive id
        /// means update of that row. After an insert, objAuthorization.AuthorizationId holds the
        /// new identity. A refused change sets iErrorNo to -1 and puts a message key in
        /// strErrorMsg. isFromWeb is only passed on to SaveAuthorizationFlowDetails.
        /// </summary>
        public void SaveAuthorizationFlow(int iCompanyId, AuthorizationMasterTrans objAuthorization, ref int iErrorNo,
            ref string strErrorMsg, bool isFromWeb = false)
        {
            if (m_db == null)
            {
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            }
            // Maps the flow type to the audit screen: 1 master, 2 purchase, 3 price book, 4
            // budget, 5 fixed asset. Type 6 and any other value leave the screen id at 0.
            int iActionType = 0;
            if (objAuthorization.AuthorizationType == 2)
            {
                iActionType = (int)enmMenuScreensForAddEditAudit.PurchaseAuthorisationFlow;
            }
            else if (objAuthorization.AuthorizationType == 1)
            {
                iActionType = (int)enmMenuScreensForAddEditAudit.MasterAuthorisationFlow;
            }
            else if (objAuthorization.AuthorizationType == 3)
            {
                iActionType = (int)enmMenuScreensForAddEditAudit.PriceBookAuthorizationFlow;
            }
            else if (objAuthorization.AuthorizationType == 4)
            {
                iActionType = (int)enmMenuScreensForAddEditAudit.BudgetAuthorizationFlow;
            }
            else if (objAuthorization.AuthorizationType == 5)
            {
                iActionType = (int)enmMenuScreensForAddEditAudit.FixedAssetAuthorizationFlow;
            }
            int iTranCount = 0;
            // The entry log is written before the connection opens, with RecordId 0 because an
            // inserted flow has no id yet. The count it returns is handed back on the exit call.
            if (bAuditLog)
            {
                objUtilities = new Common.BL.Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.Add;
                objSecurityLog.ActionType = AuditActionType.Log_Entry;
                // The same SecurityLog object is reused for the exit record in the finally block,
                // so both records share LogId, ModuleId and ScreenId.
                objSecurityLog.LogId = iLogId;
                objSecurityLog.ModuleId = MenuTypes.Masters;
                objSecurityLog.RecordId = 0;
                objSecurityLog.ScreenId = iActionType;
                objSecurityLog.Source = iAuditSource;
                iTranCount = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iTranCount, m_objCalType);
            }
            DbConnection DbCon = null;
            DbCommand Dcmd = null;
            // Tracks insert versus update for SaveAudit; each path below sets it again.
            bool bIsInserted = true;
            try
            {
                // Stored state of the flow, used for the audit comparison and for the old
                // effective date in the generic transaction check. It stays a blank object for new
                // flows and is read before the transaction begins.
                AuthorizationMasterTrans objAuthorizationOld = new AuthorizationMasterTrans();
                if (objAuthorization.AuthorizationId > 0)
                {
                    objAuthorizationOld = GetAuthorizationFlow(objAuthorization.AuthorizationId, iCompanyId, (AuthorizationTypes)objAuthorization.AuthorizationType, ref iErrorNo, ref strErrorMsg,
                          false);
                }
                // Only purchase flows (type 2) use the financial year as the table suffix, and
                // every other type uses 0. A master flow, for example, reads and writes
                // mCore_Authorization_0 and mCore_AuthorizationDetails_0.
                int iYear = objAuthorization.AuthorizationType == 2 ? FConvert.GetYearId(iCompanyId) : 0;
                DbCon = m_db.CreateConnection();
                DbCon.Open();
                // The header, sibling, account-type and detail writes run on this transaction with
                // read-uncommitted isolation. The count queries go through m_db.ExecuteScalar
                // without the transaction argument.
                m_Trans = DbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                Dcmd = m_db.DbProviderFactory.CreateCommand();
                Dcmd.CommandType = CommandType.Text;
                string sSQLSelect = "";
                //Date&time conversion
                long iCreatedModifiedDate = new FDateTime().NowLong(m_objCalType);
                int iAuthId = 0;

                //Validation
                if (objAuthorization.AuthorizationId == 0 && objAuthorization.Active == true)
                {
                    // Master flows count pending, not-inactive rows in tCore_MasterAuth, joined
                    // through the detail node to the flow header.
                    if (objAuthorization.AuthorizationType == 1)
                    {
                        sSQLSelect = string.Format(@"select count(*) from tCore_MasterAuth A WITH (READUNCOMMITTED)
						inner join mCore_AuthorizationDetails_{0} D WITH (READUNCOMMITTED) on D.iAuthorizationDetailId=A.iAuthNodeId
						inner join mCore_Authorization_{0} M WITH (READUNCOMMITTED) on M.iAuthorizationId=D.iAuthorizationId
						where M.bActive=1 and M.iDocumentId={1} and A.iStatus=0 and isnull(M.bMarkDeleted,0)=0 and iEffectiveDate = {2} and A.bInActive=0"
                            , iYear, objAuthorization.DocumentId, objAuthorization.EffectiveDate);
                        object objCnt = m_db.ExecuteScalar(CommandType.Text, sSQLSelect);
                        // A DBNull result counts as zero, and any count above zero blocks with the
                        // activation message key.
                        int iCnt = Convert.ToInt32(objCnt == System.DBNull.Value ? 0 : m_db.ExecuteScalar(CommandType.Text, sSQLSelect));
                        if (iCnt > 0)
                        {
                            strErrorMsg = "msgBL_CannotActivethisAuthorization";
                            iErrorNo = -1;
                            return;
                        }
                    }
                    else
                    {
                        // Other types first load the id of an active flow for the document into
                        // @AuthId. They then count unapproved rows (iAuthStatus 0) in the
                        // transaction authorization table whose header voucher type equals the
                        // document, joined through the data and header rows.
                        sSQLSelect = string.Format(@"
                                        declare @AuthId int
                                        select @AuthId=iAuthorizationId from mCore_Authorization_{1}  WITH (READUNCOMMITTED)  where iDocumentId={0} and bActive =1
                                        select count(*) from tCore_TransAuth_{1}  WITH (READUNCOMMITTED) 
                                        join tCore_Data_{1}  ON tCore_Data_{1}.iBodyId = tCore_TransAuth_{1}.iBodyId
                                        join tCore_Header_{1}   ON tCore_Header_{1}.iHeaderId = tCore_Data_{1}.iHeaderId
                                        join mCore_Authorization_{1}  WITH (READUNCOMMITTED) ON mCore_Authorization_{1}.iDocumentId = tCore_Header_{1}.iVoucherType
                                        where iAuthStatus = 0 and mCore_Authorization_{1}.iAuthorizationId =@AuthId
                                        and  isnull(mCore_Authorization_{1}.bMarkDeleted,0)=0 and mCore_Authorization_{1}.iEffectiveDate = {2}"
                            , objAuthorization.DocumentId, iYear, objAuthorization.EffectiveDate);
                        object objCnt = m_db.ExecuteScalar(CommandType.Text, sSQLSelect);
                        int iCnt = Convert.ToInt32(objCnt == System.DBNull.Value ? 0 : m_db.ExecuteScalar(CommandType.Text, sSQLSelect));
                        if (iCnt > 0)
                        {
                            strErrorMsg = "msgBL_CannotActivethisAuthorization";
                            iErrorNo = -1;
                            return;
                        }
                    }
                }
                StringBuilder sbSQLCommand = new StringBuilder();
                if (objAuthorization.AuthorizationId == 0)
                {
                    bIsInserted = true;
                    // Placeholder {0} never appears in the SQL text because the name travels as
                    // the @Param0 parameter. {16} is the year suffix, {17} the first-level flag
                    // and {18} the effective date, which is why those arguments come out of column
                    // order. The trailing select of @@Identity lets ExecuteScalar return the new
                    // id, with isnull turning a missing identity into 0.
                    sSQLSelect = string.Format(@"INSERT INTO mCore_Authorization_{16}
                                                (sAuthorizationName
                                                ,iAuthorizationType
                                                ,iDocumentId
                                                ,bActive
                                                ,iKeepUnpostedInitialStatus 
                                                ,bKeepUnpostedInitialSuspendCreditLimit
                                                ,iKeepUnpostedFinalStatus 
                                                ,iKeepUnpostedInitialRejection
                                                ,iCreatedBy
                                                ,iModifiedBy
                                                ,iModifiedDate
                                                ,iCreatedDate
                                                ,iLocationId
                                                ,bEditedFrom
                                                ,bActionOnInitialRejectionSuspendedVendorData
                                                ,bActionOnInitialRejectionSuspendedMrpData
                                                ,bAlwaysauthorizationstartsfromfirstlevel
                                                ,iEffectiveDate
                                                )                    
                                                VALUES    
                                                (@Param0
                                                ,{1}
                                                ,{2} 
                                                ,{3}
                                                ,{4}
                                                ,{5}
                                                ,{6}
                                                ,{7}
                                                ,{8}
                                                ,{9}
                                                ,{10}
                                                ,{11}
                                                ,{12}
                                                ,{13}
                                                ,{14}
                                                ,{15}
                                                ,{17}
                                                ,{18}
                                                );
                                                Select isnull(@@Identity,0) MasterId "
                        , objAuthorization.AuthorizationName
                        , objAuthorization.AuthorizationType
                        , objAuthorization.DocumentId
                        , objAuthorization.Active == true ? 1 : 0
                        , objAuthorization.KeepUnpostedInitialStatus
                        , objAuthorization.KeepUnpostedInitialSuspendCreditLimit == true ? 1 : 0
                        , objAuthorization.KeepUnpostedFinalStatus
                        , objAuthorization.KeepUnpostedInitialRejection
                        , objAuthorization.CreatedBy
                        , objAuthorization.ModifiedBy
                        , iCreatedModifiedDate
                        , iCreatedModifiedDate
                        , objAuthorization.LocationId
                        , objAuthorization.EditedFrom == true ? 1 : 0
                        , objAuthorization.ActionOnInitialRejectionSuspendedVendorData == true ? 1 : 0
                        , objAuthorization.ActionOnInitialRejectionSuspendedMrpData == true ? 1 : 0
                        , iYear
                        , objAuthorization.Alwaysauthorizationstartsfromfirstlevel == true ? 1 : 0, objAuthorization.EffectiveDate);
                    Dcmd.CommandText = sSQLSelect.ToString();
                    m_db.AddInParameter(Dcmd, "@Param0", DbType.String, objAuthorization.AuthorizationName);

                    // The new id is written back into the request object, so the later steps and
                    // the caller see the saved id.
                    iAuthId = Convert.ToInt32(m_db.ExecuteScalar(Dcmd, m_Trans));
                    objAuthorization.AuthorizationId = iAuthId;
                    // Budget and purchase flows get an audit-details row; the second argument is 0
                    // here and 1 on the update path.
                    if (objAuthorization.AuthorizationType == (int)AuthorizationTypes.BudgetAuth ||
                        objAuthorization.AuthorizationType == (int)AuthorizationTypes.PurchaseAuth)
                    {
                        InsertAuthorizationAuditDetails(ref m_db, iAuthId, 0, objAuthorization.CreatedBy, ref strErrorMsg, iCompanyId);
                    }
                }
                else
                {
                    // On update, each type runs its own pending-work check before the header is
                    // touched.
                    bIsInserted = false;
                    if (objAuthorization.AuthorizationType == 1)
                    {
                        string sMasterType = "";
                        // The master table name comes from the socket master definition when the
                        // socket is in use and masters are enabled on it. Otherwise it is built
                        // from cCore_MasterDef as 'm' + module + '_' + master name; module Core
                        // and master Account, for example, give mCore_Account.
                        if ((Focus.Pronghorn.BL.ProngHorn.USESOCKET(iCompanyId)) && (Focus.Pronghorn.BL.ProngHorn.GetSocketFlag(iCompanyId).MastersEnabled))
                        {
                            var master = Focus.Pronghorn.BL.ProngHorn.LoadMasterDefSocket(objAuthorization.DocumentId, iCompanyId);
                            sMasterType = master.Table;
                        }
                        else
                        {
                            string sHelpSql = "";
                            sHelpSql = string.Format("select 'm'+sModule+'_'+sMasterName sMasterName from cCore_MasterDef  With (ReadUncommitted) where iMasterTypeId={0}", objAuthorization.DocumentId);
                            object oHelp = m_db.ExecuteScalar(CommandType.Text, sHelpSql);
                            sMasterType = Convert.ToString(oHelp == System.DBNull.Value ? 0 : m_db.ExecuteScalar(CommandType.Text, sHelpSql));
                        }

                        // Table hint for the join on the master table: Product and Chart of
                        // Accounts are joined without READUNCOMMITTED, and all other masters with
                        // it.
                        string sNolocks = string.Empty;
                        if (objAuthorization.DocumentId != (int)MastersType.Product
                            && objAuthorization.DocumentId != (int)MastersType.ChartofAccounts)
                        {
                            sNolocks = " WITH (READUNCOMMITTED) ";
                        }

                        // Counts pending, not-inactive master authorization rows for this document
                        // and effective date whose master record is not in status 5. Any hit
                        // refuses the change.
                        sSQLSelect = string.Format(@"select count(*) from tCore_MasterAuth A  WITH (READUNCOMMITTED) 
						inner join mCore_AuthorizationDetails_{0} D   WITH (READUNCOMMITTED) on D.iAuthorizationDetailId=A.iAuthNodeId
						inner join mCore_Authorization_{1} M  WITH (READUNCOMMITTED)  on M.iAuthorizationId=D.iAuthorizationId
                                            join {2} Mas {3} on Mas.iMasterId=A.iMasterId and Mas.iStatus<>5
						where M.bActive=1 and M.iDocumentId={4} and A.iStatus=0 and isnull(M.bMarkDeleted,0)=0 and M.iEffectiveDate = {5} and A.bInActive=0",
                            iYear, iYear, sMasterType, sNolocks, objAuthorization.DocumentId, objAuthorization.EffectiveDate);
                        object objCnt = m_db.ExecuteScalar(CommandType.Text, sSQLSelect);
                        int iCnt = Convert.ToInt32(objCnt == System.DBNull.Value ? 0 : m_db.ExecuteScalar(CommandType.Text, sSQLSelect));
                        if (iCnt > 0)
                        {
                            // Even when the change is refused, UpdateTemplateandUserDetails runs
                            // and the transaction commits, so its changes are kept while the
                            // header and details stay as they were.
                            UpdateTemplateandUserDetails(objAuthorization, iYear);

                            strErrorMsg = "msgBL_CannotInActiveorModifythisAuthorization";
                            iErrorNo = -1;
                            m_Trans.Commit();
                            return;
                        }
                        // Second master check: if DeleteMasterAuthValidation returns true for the
                        // detail ids being deleted, the save is refused with the same
                        // commit-and-return steps.
                        if (DeleteMasterAuthValidation(ref m_db, objAuthorization.AuthorizationId, objAuthorization.DeletedAuthorizationDetailsIds, iYear, false))
                        {
                            UpdateTemplateandUserDetails(objAuthorization, iYear);

                            strErrorMsg = "msgBL_CannotModifythisAuthorization";
                            iErrorNo = -1;
                            m_Trans.Commit();
                            return;
                        }
                    }
                    else if (objAuthorization.AuthorizationType == 4)
                    {
                        // The budget check counts pending tCore_BudgetAuth rows under any active,
                        // non-deleted flow for the document. The AuthorizationId argument fills
                        // {0}, which the text does not use, so pending rows of other flows for the
                        // same document count too.
                        sSQLSelect = string.Format(@"select count(*) from tCore_BudgetAuth  WITH (READUNCOMMITTED) 
                                            join mCore_AuthorizationDetails_{1} MD   WITH (READUNCOMMITTED) on MD.iAuthorizationDetailId=tCore_BudgetAuth.iAuthNodeId
                                            join mCore_Authorization_{1} M   WITH (READUNCOMMITTED) on M.iAuthorizationId=MD.iAuthorizationId                                            
                                            where tCore_BudgetAuth.iStatus = 0 and M.bActive =1
                                            and  isnull(M.bMarkDeleted,0)=0 and M.iDocumentId={2} "
                        , objAuthorization.AuthorizationId, iYear, objAuthorization.DocumentId);
                        object objCnt = m_db.ExecuteScalar(CommandType.Text, sSQLSelect);
                        int iCnt = Convert.ToInt32(objCnt == System.DBNull.Value ? 0 : m_db.ExecuteScalar(CommandType.Text, sSQLSelect));
                        if (iCnt > 0)
                        {
                            UpdateTemplateandUserDetails(objAuthorization, iYear);

                            // The message key depends on the requested state: keeping the flow
                            // active gives the modify key, and deactivating it gives the
                            // inactivate-or-modify key.
                            if (objAuthorization.Active) strErrorMsg = "msgBL_CannotModifythisAuthorization";
                            else strErrorMsg = "msgBL_CannotInActiveorModifythisAuthorization";
                            iErrorNo = -1;
                            m_Trans.Commit();
                            if (objAuthorization.AuthorizationId > 0)
                            {
                                // A refused budget change still writes an audit record after the
                                // commit; the price book, form and fixed asset refusals below do
                                // not.
                                SaveAudit(iCompanyId, objAuthorization, objAuthorizationOld, false, false, ref iErrorNo, ref strErrorMsg);
                            }
                            return;
                        }
                    }
                    else if (objAuthorization.AuthorizationType == 3)
                    {
                        // The price book, form (type 6) and fixed asset checks share one shape.
                        // Each counts pending rows in its own table that are linked to this exact
                        // flow id, active, not deleted, and for the document.
                        sSQLSelect = string.Format(@"select count(*) from tCore_PriceBookAuth  WITH (READUNCOMMITTED) 
                                            join mCore_AuthorizationDetails_{1} MD   WITH (READUNCOMMITTED) on MD.iAuthorizationDetailId=tCore_PriceBookAuth.iAuthNodeId
                                            join mCore_Authorization_{1} M   WITH (READUNCOMMITTED) on M.iAuthorizationId=MD.iAuthorizationId                                            
                                            where tCore_PriceBookAuth.iStatus = 0 and M.iAuthorizationId={0} and M.bActive =1
                                            and  isnull(M.bMarkDeleted,0)=0 and M.iDocumentId={2}
											and M.iAuthorizationId={0}"
                        , objAuthorization.AuthorizationId, iYear, objAuthorization.DocumentId);
                        object objCnt = m_db.ExecuteScalar(CommandType.Text, sSQLSelect);
                        int iCnt = Convert.ToInt32(objCnt == System.DBNull.Value ? 0 : m_db.ExecuteScalar(CommandType.Text, sSQLSelect));
                        if (iCnt > 0)
                        {
                            UpdateTemplateandUserDetails(objAuthorization, iYear);

                            if (objAuthorization.Active) strErrorMsg = "msgBL_CannotModifythisAuthorization";
                            else strErrorMsg = "msgBL_CannotInActiveorModifythisAuthorization";
                            iErrorNo = -1;
                            m_Trans.Commit();
                            return;
                        }
                    }
                    else if (objAuthorization.AuthorizationType == 6)
                    {
                        sSQLSelect = string.Format(@"select count(*) from tCore_FormAuth  WITH (READUNCOMMITTED) 
                                            join mCore_AuthorizationDetails_{1} MD   WITH (READUNCOMMITTED) on MD.iAuthorizationDetailId=tCore_FormAuth.iAuthNodeId
                                            join mCore_Authorization_{1} M   WITH (READUNCOMMITTED) on M.iAuthorizationId=MD.iAuthorizationId                                            
                                            where tCore_FormAuth.iStatus = 0 and M.iAuthorizationId={0} and M.bActive =1
                                            and  isnull(M.bMarkDeleted,0)=0 and M.iDocumentId={2}
											and M.iAuthorizationId={0}"
                        , objAuthorization.AuthorizationId, iYear, objAuthorization.DocumentId);
                        object objCnt = m_db.ExecuteScalar(CommandType.Text, sSQLSelect);
                        int iCnt = Convert.ToInt32(objCnt == System.DBNull.Value ? 0 : m_db.ExecuteScalar(CommandType.Text, sSQLSelect));
                        if (iCnt > 0)
                        {
                            UpdateTemplateandUserDetails(objAuthorization, iYear);

                            if (objAuthorization.Active) strErrorMsg = "msgBL_CannotModifythisAuthorization";
                            else strErrorMsg = "msgBL_CannotInActiveorModifythisAuthorization";
                            iErrorNo = -1;
                            m_Trans.Commit();
                            return;
                        }
                    }
                    else if (objAuthorization.AuthorizationType == 5)
                    {
                        sSQLSelect = string.Format(@"select count(*) from tCore_FixAssetAuth  WITH (READUNCOMMITTED) 
                                            join mCore_AuthorizationDetails_{1} MD   WITH (READUNCOMMITTED) on MD.iAuthorizationDetailId=tCore_FixAssetAuth.iAuthNodeId
                                            join mCore_Authorization_{1} M   WITH (READUNCOMMITTED) on M.iAuthorizationId=MD.iAuthorizationId                                            
                                            where tCore_FixAssetAuth.iStatus = 0 and M.iAuthorizationId={0} and M.bActive =1
                                            and  isnull(M.bMarkDeleted,0)=0 and M.iDocumentId={2}
											and M.iAuthorizationId={0}"
                        , objAuthorization.AuthorizationId, iYear, objAuthorization.DocumentId);
                        object objCnt = m_db.ExecuteScalar(CommandType.Text, sSQLSelect);
                        int iCnt = Convert.ToInt32(objCnt == System.DBNull.Value ? 0 : m_db.ExecuteScalar(CommandType.Text, sSQLSelect));
                        if (iCnt > 0)
                        {
                            UpdateTemplateandUserDetails(objAuthorization, iYear);

                            if (objAuthorization.Active) strErrorMsg = "msgBL_CannotModifythisAuthorization";
                            else strErrorMsg = "msgBL_CannotInActiveorModifythisAuthorization";
                            iErrorNo = -1;
                            m_Trans.Commit();
                            return;
                        }
                    }
                    else
                    {
                        //Validation updated
                        sSQLSelect = string.Format(@"
                                            declare @Authstate bit
                                            select @Authstate=bActive from mCore_Authorization_{1} where iDocumentId={0} and iAuthorizationId = {2}
											select @Authstate"
                        , objAuthorization.DocumentId, iYear, objAuthorization.AuthorizationId);
                        object objFlag = m_db.ExecuteScalar(CommandType.Text, sSQLSelect);
                        bool Flag = Convert.ToBoolean(objFlag == System.DBNull.Value ? 0 : m_db.ExecuteScalar(CommandType.Text, sSQLSelect));
                        string ss = string.Empty;
                        // The extra filter is empty for active flows, so pending rows under any
                        // active flow for the document block the save. When the flow is being
                        // deactivated, the filter narrows the count to this flow.
                        if (objAuthorization.Active)
                        {
                            ss = "";
                        }
                        else
                        {
                            ss = "and M.iAuthorizationId ={0}";
                        }

                        // Two-stage format: the inner call fills {0}-{12} with the year, {13} with
                        // the document, {14} with the filter and {15} with the old effective date.
                        // The outer call then fills the {0} left inside the filter, so
                        // deactivating flow 42 makes it 'and M.iAuthorizationId =42'. The '--'
                        // join line is an SQL comment and does not run.
                        sSQLSelect = string.Format(string.Format(@"select count(*) from tCore_TransAuth_{0}  WITH (READUNCOMMITTED) 
                                            join mCore_AuthorizationDetails_{1} MD   WITH (READUNCOMMITTED) on MD.iAuthorizationDetailId=tCore_TransAuth_{2}.iAuthNodeId
                                            join mCore_Authorization_{3} M  WITH (READUNCOMMITTED)  on M.iAuthorizationId=MD.iAuthorizationId                                            
                                            join tCore_Data_{4}  ON tCore_Data_{5}.iBodyId = tCore_TransAuth_{6}.iBodyId
                                            join tCore_Header_{7}   ON tCore_Header_{8}.iHeaderId = tCore_Data_{9}.iHeaderId
                                            --join mCore_Authorization_{10}  WITH (READUNCOMMITTED)  on mCore_Authorization_{11}.iDocumentId = tCore_Header_{12}.iVoucherType
                                            where iAuthStatus = 0 and M.bActive =1
                                            and  isnull(M.bMarkDeleted,0)=0 and M.iDocumentId={13}
											{14} and M.iEffectiveDate = {15}",
                            iYear, iYear, iYear, iYear, iYear, iYear, iYear, iYear, iYear, iYear, iYear, iYear, iYear,
                            objAuthorization.DocumentId, ss, objAuthorizationOld.EffectiveDate),
                        objAuthorization.AuthorizationId);
                        object objCnt = m_db.ExecuteScalar(CommandType.Text, sSQLSelect);
                        int iCnt = Convert.ToInt32(objCnt == System.DBNull.Value ? 0 : m_db.ExecuteScalar(CommandType.Text, sSQLSelect));
                        if (iCnt > 0)
                        {
                            UpdateTemplateandUserDetails(objAuthorization, iYear);

                            if (objAuthorization.Active) strErrorMsg = "msgBL_CannotModifythisAuthorization";
                            else strErrorMsg = "msgBL_CannotInActiveorModifythisAuthorization";
                            iErrorNo = -1;
                            m_Trans.Commit();
                            if (objAuthorization.AuthorizationId > 0)
                            {
                                // As in the budget branch, a refused change here is audited after
                                // the commit.
                                SaveAudit(iCompanyId, objAuthorization, objAuthorizationOld, false, false, ref iErrorNo, ref strErrorMsg);
                            }
                            return;
                        }
                    }
                    // The update keeps the created-by and created-date values, and the two
                    // ActionOnInitialRejection flags are written only on insert. The name again
                    // goes through @Param0, and {12} picks the row.
                    sSQLSelect = string.Format(@" UPDATE mCore_Authorization_{13}
                                                SET sAuthorizationName = @Param0    
                                                ,iAuthorizationType = {1}
                                                ,iDocumentId = {2}
                                                ,bActive = {3}
                                                ,iKeepUnpostedInitialStatus  = {4} 
                                                ,[bKeepUnpostedInitialSuspendCreditLimit] = {5}
                                                ,[iKeepUnpostedFinalStatus] = {6}  
                                                ,[iKeepUnpostedInitialRejection] = {7}
                                                ,iModifiedBy={8}
                                                ,iModifiedDate={9}
                                                ,iLocationId={10}
                                                ,bEditedFrom={11}
                                                ,bAlwaysauthorizationstartsfromfirstlevel={14}
                                                ,iEffectiveDate={15}
                                                WHERE iAuthorizationId  = {12}  ",
                            objAuthorization.AuthorizationName,
                            objAuthorization.AuthorizationType,
                            objAuthorization.DocumentId,
                            objAuthorization.Active == true ? 1 : 0,
                            objAuthorization.KeepUnpostedInitialStatus,
                            objAuthorization.KeepUnpostedInitialSuspendCreditLimit == true ? 1 : 0,
                            objAuthorization.KeepUnpostedFinalStatus,
                            objAuthorization.KeepUnpostedInitialRejection,
                            objAuthorization.ModifiedBy,
                            iCreatedModifiedDate,
                            objAuthorization.LocationId,
                            objAuthorization.EditedFrom == true ? 1 : 0,
                            objAuthorization.AuthorizationId,
                            iYear, objAuthorization.Alwaysauthorizationstartsfromfirstlevel == true ? 1 : 0, objAuthorization.EffectiveDate);
                    Dcmd.CommandText = sSQLSelect.ToString();
                    m_db.AddInParameter(Dcmd, "@Param0", DbType.String, objAuthorization.AuthorizationName);
                    m_db.ExecuteNonQuery(Dcmd, m_Trans);
                    iAuthId = objAuthorization.AuthorizationId;
                    if (objAuthorization.AuthorizationType == (int)AuthorizationTypes.BudgetAuth ||
                        objAuthorization.AuthorizationType == (int)AuthorizationTypes.PurchaseAuth)
                    {
                        InsertAuthorizationAuditDetails(ref m_db, iAuthId, 1, objAuthorization.CreatedBy, ref strErrorMsg, iCompanyId);
                    }

                    //Delete Authordetails
                    MarkDeleteAuthorizationDetails(objAuthorization.DeletedAuthorizationDetailsIds, ref strErrorMsg, iYear);
                }

                //To make the active=0 of other auth nodes with same type
                if (objAuthorization.AuthorizationType != (int)AuthorizationTypes.MasterAuth
                    && objAuthorization.AuthorizationType != (int)AuthorizationTypes.PurchaseAuth
                    && objAuthorization.AuthorizationType != (int)AuthorizationTypes.PriceBookAuth)
                {
                    if (objAuthorization.Active)
                    {
                        sbSQLCommand.Append(string.Format(@"  UPDATE mCore_Authorization_{3}  set bActive = 0 
                        where iAuthorizationId <> {0} 
                        AND [iDocumentId] = {1} AND iAuthorizationType =  {2}", objAuthorization.AuthorizationId,
                        objAuthorization.DocumentId, objAuthorization.AuthorizationType, iYear));

                        // The command object is reused, so only CommandText changes. The @Param0
                        // parameter added earlier stays attached, but this text does not reference
                        // it.
                        Dcmd.CommandText = sbSQLCommand.ToString();
                        m_db.ExecuteNonQuery(Dcmd, m_Trans);
                    }
                }
                // A zero or negative id means the insert returned no identity. The method then
                // returns with the save-error key without setting iErrorNo, and the finally block
                // closes the connection.
                if (iAuthId <= 0)
                {
                    strErrorMsg = "msgBL_ErrorinSavingAuthorizaton";
                    return;
                }
                if (iAuthId > 0)
                {
                    // saving authorization account type details
                    sbSQLCommand = new StringBuilder();
                    // Account types are replaced as a whole: all rows for this flow are deleted,
                    // then one insert per selected value is batched into a single command. With
                    // AccountTypeSelected [3, 7], two insert statements run, and a null array
                    // leaves the flow with none.
                    sbSQLCommand.Append(string.Format("delete from mCore_AuthorizationAccountTypeDetails_{1} where iAuthorizationId={0}", objAuthorization.AuthorizationId, iYear));
                    Dcmd.CommandText = sbSQLCommand.ToString();
                    m_db.ExecuteNonQuery(Dcmd, m_Trans);
                    //Updating Authorization Account Type Details

                    sbSQLCommand = new StringBuilder();
                    if (objAuthorization.AccountTypeSelected != null)
                    {
                        for (int iCount = 0; iCount < objAuthorization.AccountTypeSelected.Length; iCount++)
                        {
                            sbSQLCommand.Append(string.Format("insert into mCore_AuthorizationAccountTypeDetails_{2} values({0},{1}) "
                                , objAuthorization.AuthorizationId, objAuthorization.AccountTypeSelected[iCount], iYear));
                        }
                        // An empty array builds no SQL, so no command is sent.
                        if (sbSQLCommand.Length > 0)
                        {
                            Dcmd.CommandText = sbSQLCommand.ToString();
                            m_db.ExecuteNonQuery(Dcmd, m_Trans);
                        }
                    }

                    //Authorization Details(Master Authorizations) save
                    SaveAuthorizationFlowDetails(iAuthId, objAuthorization.AuthorizationDetails, iYear, ref strErrorMsg, objAuthorization.AuthorizationType, isFromWeb);
                    if (strErrorMsg.Trim().Length > 0)
                    {
                        m_Trans.Rollback();
                    }
                    else
                    {
                        m_Trans.Commit();
                    }

                    // Purchase and budget flows are audited with the old and new state after the
                    // transaction ends, whether it committed or rolled back. bIsInserted tells
                    // SaveAudit which path ran.
                    if (objAuthorization.AuthorizationType == (int)AuthorizationTypes.PurchaseAuth ||
                        objAuthorization.AuthorizationType == (int)AuthorizationTypes.BudgetAuth)
                    {
                        if (objAuthorization.AuthorizationId > 0)
                        {
                            SaveAudit(iCompanyId, objAuthorization, objAuthorizationOld, true, bIsInserted, ref iErrorNo, ref strErrorMsg);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any exception sets iErrorNo to -1 and stores the full exception text as the
                // message. The rollback is guarded because the transaction may already have been
                // committed or rolled back by then.
                iErrorNo = -1;
                strErrorMsg = Ex.ToString();
                try
                {
                    if (m_Trans != null)
                    {
                        m_Trans.Rollback();
                    }
                }
                catch (Exception)
                {
                    // The transaction was already completed; the original error is kept.
                }
            }
            finally
            {
                // Cleanup runs on every exit, including the early returns above.
                Dcmd = null;
                if (DbCon != null && DbCon.State != ConnectionState.Closed)
                {
                    DbCon.Close();
                }
                // Clearing the handle makes the next call resolve the database from its own
                // company id.
                m_db = null;
                // The exit log carries the saved flow id, which after an insert is the new
                // identity. Result is set to -1 only when strErrorMsg is exactly empty.
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = AuditActionType.Log_Exit;
                    objSecurityLog.RecordId = objAuthorization.AuthorizationId;
                    if (strErrorMsg == string.Empty)
                    {
                        objSecurityLog.Result = -1;
                    }
                    iTranCount = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iTranCount, m_objCalType);
                }
            }
        }
    }
}
