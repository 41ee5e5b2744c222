/*
 * Re-saves the rows of a budget revision after a rejection, all inside one database transaction.
 * For each detail row it may check for a duplicate and insert a new confirmed-budget row (add
 * mode, rows without an id only). It then inserts a revise-budget row linked to that confirmed id
 * and saves its split details. Next it either sends the row through the budget authorization setup
 * or, when none is configured, writes it straight back into the confirmed-budget tables. State is
 * shared with the helpers it calls through instance fields: the database object, the connection,
 * the transaction passed by ref, and the flags bLastRow, bChkAuth and iBudgetAuthId.
 */
#region Using .NET Libraries
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.DatabaseFactory;
using Focus.Common.DataStructs;

using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;

using Focus.Transactions.DataStructs;

using Focus.Masters.DataStructs;

using Focus.CoreTransaction.DataStructs;

using Focus.RD.DataStructs;

using Focus.Common;

using Focus.Printing;
using System.ServiceModel;
using Focus.CoreMasters.DataStructs;
#endregion

#region Namespace Focus.CoreTransaction.BL
namespace Focus.CoreTransaction.BL
{
    #region Class Budget
    /// <summary>
    /// Budget business logic.
    /// </summary>
    public partial class Budget : IBudget
    {
        #region Resave AddEditRejection (Focus8)
        /// <summary>
        /// Resave Added/Edit /rejection
        /// </summary>
        public bool ReSaveAddEditOnRejection(int iCompanyId, int iReviseId, DefineBudgetRevision objDefineBudgetRevision, bool IsEdit, int iUserId, ref string strErrorMsg)
        {
            // m_objDB is an instance field kept across calls, so only the first call on a Budget
            // object resolves the company database; later calls reuse it even when iCompanyId
            // differs.
            if (m_objDB == null)
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbCommand objCommand = null;
            string strSQL = string.Empty;

            try
            {
                // The connection is stored in m_dbCon and disposed by the using block when control
                // leaves it, including the early returns and an exception that reaches the catch
                // below.
                m_dbCon = m_objDB.CreateConnection();
                using (m_dbCon)
                {
                    m_dbCon.Open();
                    // Every insert and update for every row shares this one transaction, including
                    // those made by helpers that receive m_Trans by ref, so the commit at the end
                    // covers all rows. Read-uncommitted isolation lets the duplicate count also
                    // see rows written by other open transactions.
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);

                    // An empty lstBudgetDetails skips the loop and commits an empty transaction,
                    // returning true when strErrorMsg is empty. A null list throws, and the catch
                    // turns that into a false result.
                    for (int index = 0; index < objDefineBudgetRevision.lstBudgetDetails.Count; index++)
                    {

                        // A new confirmed row is created only in add mode and only for rows with
                        // no confirmed id yet (BudgetDetailId 0). In edit mode, or for rows that
                        // already carry an id, that id is reused for the revise row below.
                        if (!IsEdit && objDefineBudgetRevision.lstBudgetDetails[index].BudgetDetailId == 0)
                        {
                            // Counts existing confirmed rows linked to a revise row with the same
                            // budget type, account, product and three tags, ignoring revise rows
                            // whose iStatus is 2 or 5.
                            strSQL = "SELECT count(*) FROM  mCore_ConfirmedBudget_Details \r\n                                        join mCore_ReviseBudget_Details on mCore_ReviseBudget_Details.iBudgetConfirmId = mCore_ConfirmedBudget_Details.iBudgetConfirmId\r\n                                                    where iBudgetType =@iBudgetType\r\n                                                    and\tmCore_ConfirmedBudget_Details.iAccountId=@iAccountId\r\n                                                    and\tmCore_ConfirmedBudget_Details.iProductId=@iProductId\r\n                                                    and\tmCore_ConfirmedBudget_Details.iTag1=@iTag1\r\n                                                    and\tmCore_ConfirmedBudget_Details.iTag2=@iTag2\r\n                                                    and\tmCore_ConfirmedBudget_Details.iTag3=@iTag3\r\n                                                    and iStatus not in (2,5)";

                            objCommand = m_objDB.GetSqlStringCommand(strSQL);
                            m_objDB.AddInParameter(objCommand, "@iBudgetType", DbType.Int32, Convert.ToInt32(objDefineBudgetRevision.lstBudgetDetails[index].BudgetType));
                            m_objDB.AddInParameter(objCommand, "@iAccountId", DbType.Int32, objDefineBudgetRevision.lstBudgetDetails[index].AccountId);
                            m_objDB.AddInParameter(objCommand, "@iProductId", DbType.Int32, objDefineBudgetRevision.lstBudgetDetails[index].ProductId);
                            m_objDB.AddInParameter(objCommand, "@iTag1", DbType.Int32, objDefineBudgetRevision.lstBudgetDetails[index].Tag1);
                            m_objDB.AddInParameter(objCommand, "@iTag2", DbType.Int32, objDefineBudgetRevision.lstBudgetDetails[index].Tag2);
                            m_objDB.AddInParameter(objCommand, "@iTag3", DbType.Int32, objDefineBudgetRevision.lstBudgetDetails[index].Tag3);
                            // Any match stops the whole save. The message names the 1-based row,
                            // so the third entry (index 2) reports row (3), and nothing written
                            // for earlier rows survives the rollback.
                            if (Convert.ToInt32(m_objDB.ExecuteScalar(objCommand, m_Trans)) > 0)
                            {
                                strErrorMsg = string.Format("Dupliacte entry found at row ({0})", (index + 1));
                                m_Trans.Rollback();
                                return false;
                            }
                            // Reads a revision id from a revise row joined to a confirmed row
                            // flagged bNew 1 and bActive 0, then inserts the new confirmed row
                            // with those same flags. With no match the declared variable stays
                            // NULL and is stored as NULL; with several matches the last value read
                            // wins. isnull(@@Identity,0) yields the generated id, or 0.
                            strSQL = "declare @iRevisionId int\r\n                                            select @iRevisionId=iRevisionId from mCore_ReviseBudget_Details\r\n                                            join (select * from mCore_ConfirmedBudget_Details where bNew =1 and bActive =0) CC on CC.iBudgetConfirmId =mCore_ReviseBudget_Details.iBudgetConfirmId\r\n                                            where iReviseId =@iReviseId\r\n                                            insert into mCore_ConfirmedBudget_Details (iRevisionId,iBudgetType,iAccountId,iProductId,iTag1,iTag2,iTag3,fQuantity,fValue,iSplitType,bNew,bActive)\r\n                                            values(@iRevisionId,@iBudgetType,@iAccountId,\r\n                                                    @iProductId,\r\n                                                    @iTag1,\r\n                                                    @iTag2,\r\n                                                    @iTag3,\r\n                                                    @fQuantity,\r\n                                                    @fValue,@iSplitType,1,0)\r\n                                                    Select isnull(@@Identity,0) iCopnfirmDetailsId";
                            objCommand = m_objDB.GetSqlStringCommand(strSQL);
                            // This lookup filters on objDefineBudgetRevision.RevisionId, while the
                            // revise row inserted below uses the iReviseId argument.
                            m_objDB.AddInParameter(objCommand, "@iReviseId", DbType.Int32, objDefineBudgetRevision.RevisionId);
                            m_objDB.AddInParameter(objCommand, "@iBudgetType", DbType.Int32, Convert.ToInt32(objDefineBudgetRevision.lstBudgetDetails[index].BudgetType));
                            m_objDB.AddInParameter(objCommand, "@iAccountId", DbType.Int32, objDefineBudgetRevision.lstBudgetDetails[index].AccountId);
                            m_objDB.AddInParameter(objCommand, "@iProductId", DbType.Int32, objDefineBudgetRevision.lstBudgetDetails[index].ProductId);
                            m_objDB.AddInParameter(objCommand, "@iTag1", DbType.Int32, objDefineBudgetRevision.lstBudgetDetails[index].Tag1);
                            m_objDB.AddInParameter(objCommand, "@iTag2", DbType.Int32, objDefineBudgetRevision.lstBudgetDetails[index].Tag2);
                            m_objDB.AddInParameter(objCommand, "@iTag3", DbType.Int32, objDefineBudgetRevision.lstBudgetDetails[index].Tag3);
                            m_objDB.AddInParameter(objCommand, "@fQuantity", DbType.Decimal, objDefineBudgetRevision.lstBudgetDetails[index].Quantity);
                            m_objDB.AddInParameter(objCommand, "@fValue", DbType.Decimal, objDefineBudgetRevision.lstBudgetDetails[index].Value);
                            m_objDB.AddInParameter(objCommand, "@iSplitType", DbType.Int32, Convert.ToInt32(objDefineBudgetRevision.lstBudgetDetails[index].SplitType));
                            int iNewDetailId = Convert.ToInt32(m_objDB.ExecuteScalar(objCommand, m_Trans));

                            // A zero result leaves BudgetDetailId at 0, so the revise row below is
                            // then linked to confirmed id 0.
                            if (iNewDetailId > 0)
                            {
                                objDefineBudgetRevision.lstBudgetDetails[index].BudgetDetailId = iNewDetailId;
                            }

                        }
                        // Every revise row is inserted with iStatus 0 and iMainBudgetConfirmId 0.
                        // It is linked to the confirmed id now held in BudgetDetailId, whether
                        // that came from the caller or was just generated above.
                        strSQL = "insert into mCore_ReviseBudget_Details (iReviseId,iBudgetConfirmId,iAccountId,iProductId,iTag1,iTag2,iTag3,fQuantity,fValue,iStatus,iMainBudgetConfirmId)\r\n\t\t\t\t\t                values( @iReviseId,@iBudgetConfirmId,\r\n                                                    @iAccountId,\r\n                                                    @iProductId,\r\n                                                    @iTag1,\r\n                                                    @iTag2,\r\n                                                    @iTag3,\r\n                                                    @fQuantity,\r\n                                                    @fValue,0,0)\r\n                                    Select isnull(@@Identity,0) iReviseDetailId";
                        objCommand = m_objDB.GetSqlStringCommand(strSQL);
                        m_objDB.AddInParameter(objCommand, "@iReviseId", DbType.Int32, iReviseId);
                        m_objDB.AddInParameter(objCommand, "@iBudgetConfirmId", DbType.Int32, objDefineBudgetRevision.lstBudgetDetails[index].BudgetDetailId);
                        m_objDB.AddInParameter(objCommand, "@iAccountId", DbType.Int32, objDefineBudgetRevision.lstBudgetDetails[index].AccountId);
                        m_objDB.AddInParameter(objCommand, "@iProductId", DbType.Int32, objDefineBudgetRevision.lstBudgetDetails[index].ProductId);
                        m_objDB.AddInParameter(objCommand, "@iTag1", DbType.Int32, objDefineBudgetRevision.lstBudgetDetails[index].Tag1);
                        m_objDB.AddInParameter(objCommand, "@iTag2", DbType.Int32, objDefineBudgetRevision.lstBudgetDetails[index].Tag2);
                        m_objDB.AddInParameter(objCommand, "@iTag3", DbType.Int32, objDefineBudgetRevision.lstBudgetDetails[index].Tag3);
                        m_objDB.AddInParameter(objCommand, "@fQuantity", DbType.Decimal, objDefineBudgetRevision.lstBudgetDetails[index].Quantity);
                        m_objDB.AddInParameter(objCommand, "@fValue", DbType.Decimal, objDefineBudgetRevision.lstBudgetDetails[index].Value);
                        int iReviseDetailId = Convert.ToInt32(m_objDB.ExecuteScalar(objCommand, m_Trans));
                        // Split details are saved only when the revise insert returned an id,
                        // keyed by both the confirmed id and the new revise detail id. A failure
                        // sets strErrorMsg, which makes the final check roll back instead of
                        // commit.
                        if (iReviseDetailId > 0)
                        {
                            if (!SaveSplitDetails(objDefineBudgetRevision, objDefineBudgetRevision.lstBudgetDetails[index].DbSplit, objDefineBudgetRevision.lstBudgetDetails[index].SplitType, ref m_Trans, objDefineBudgetRevision.lstBudgetDetails[index].BudgetDetailId, iReviseDetailId, IsEdit))
                            {
                                strErrorMsg = "Error in split details on rejected saving";
                                m_Trans.Rollback();
                            }
                        }
                        string strBudgetAStr = string.Empty;
                        // Add authorization is requested in add mode and Edit authorization in
                        // edit mode.
                        int iAuthType = (!IsEdit) ? ((int)Authorizations.Add) : ((int)Authorizations.Edit);
                        int iYearId = FConvert.GetYearId(iCompanyId);
                        // iMonthId starts at 0 and is passed by ref into GetBudgetAuthorization,
                        // which may change it.
                        int iMonthId = 0;
                        // The by-account authorization setup is read again for every row.
                        // strErrorMsg is read through Length here and at the end, so callers must
                        // pass a non-null string.
                        List<AuthorizationDetails> ObjAuthDetails = GetBudgetAuthDetails(iCompanyId, BudgetScreenType.ByAccount, ref strErrorMsg);
                        // A non-empty setup with no error sends the row through authorization.
                        // Otherwise the else branch below writes it straight to the confirmed
                        // tables.
                        if (ObjAuthDetails != null && ObjAuthDetails.Count > 0 && strErrorMsg.Length == 0)
                        {
                            // bLastRow is an instance flag set only while the final row is
                            // handled, before the authorization call; this method never sets it
                            // back to false.
                            if (index == objDefineBudgetRevision.lstBudgetDetails.Count - 1)
                            {
                                bLastRow = true;
                            }
                            // The request describes the revise detail just inserted:
                            // RevisonReviseId is the iReviseId argument and DetailId is the new
                            // revise detail id, with the revision number in the text passed
                            // alongside.
                            BudgetAuth objBudgetAuth = new BudgetAuth();
                            objBudgetAuth.BudgetType = true;
                            objBudgetAuth.RevisonReviseId = iReviseId;
                            objBudgetAuth.DetailId = iReviseDetailId;
                            objBudgetAuth.ScreenType = ReviseBudgetType.None;
                            strBudgetAStr = "Add / Edit Budget Revision No =" + objDefineBudgetRevision.RevisionNo;
                            GetBudgetAuthorization(iCompanyId, objBudgetAuth, ref  m_Trans, ref iMonthId, ref  strErrorMsg, strBudgetAStr, iAuthType);
                            // Any message from the authorization call rolls back every row written
                            // so far and ends the save.
                            if (strErrorMsg.Length > 0)
                            {
                                m_Trans.Rollback();
                                return false;
                            }
                            // bChkAuth is an instance flag that this method only reads. When it is
                            // true after the authorization call, the confirmed tables are updated
                            // for this row now; when false, the row keeps only the records written
                            // above.
                            if (bChkAuth)
                            {
                                //Need To Update into mCore_ConfirmedBudget_Details
                                ConfimedBudgetDetails objConfimedbudgetDetails = new ConfimedBudgetDetails();
                                // BudgetConfirmId carries the confirmed id and BudgetDetailId
                                // carries the revise detail id; the remaining fields are copied
                                // from the row.
                                objConfimedbudgetDetails.BudgetConfirmId = objDefineBudgetRevision.lstBudgetDetails[index].BudgetDetailId;
                                objConfimedbudgetDetails.BudgetDetailId = iReviseDetailId;
                                objConfimedbudgetDetails.Quantity = objDefineBudgetRevision.lstBudgetDetails[index].Quantity;
                                objConfimedbudgetDetails.AccountId = objDefineBudgetRevision.lstBudgetDetails[index].AccountId;
                                objConfimedbudgetDetails.ProductId = objDefineBudgetRevision.lstBudgetDetails[index].ProductId;
                                objConfimedbudgetDetails.Tag1 = objDefineBudgetRevision.lstBudgetDetails[index].Tag1;
                                objConfimedbudgetDetails.Tag2 = objDefineBudgetRevision.lstBudgetDetails[index].Tag2;
                                objConfimedbudgetDetails.Tag3 = objDefineBudgetRevision.lstBudgetDetails[index].Tag3;
                                objConfimedbudgetDetails.Value = objDefineBudgetRevision.lstBudgetDetails[index].Value;
                                objConfimedbudgetDetails.BudgetType = objDefineBudgetRevision.lstBudgetDetails[index].BudgetType;
                                // Add mode sets iBudgetAuthId to the revision id before calling
                                // UpdateConfirmDetails with both flags true, then calls
                                // SaveSplitDetailsinConfirm. Edit mode calls UpdateConfirmDetails
                                // with false as its first flag, then UpdateSplitDetailsinConfirm.
                                if (!IsEdit)
                                {
                                    iBudgetAuthId = objDefineBudgetRevision.RevisionId;
                                    UpdateConfirmDetails(iCompanyId, objConfimedbudgetDetails, ref m_Trans, ref strErrorMsg, true, true);
                                    iBudgetAuthId = objDefineBudgetRevision.RevisionId;
                                    UpdateConfirmDetails(iCompanyId, objConfimedbudgetDetails, ref m_Trans, ref strErrorMsg, true, true);
                                    // A split failure in either mode sets strErrorMsg, so the
                                    // final check after the loop takes the rollback path.
                                    if (!SaveSplitDetailsinConfirm(objDefineBudgetRevision, objDefineBudgetRevision.lstBudgetDetails[index].DbSplit, objDefineBudgetRevision.lstBudgetDetails[index].SplitType, ref m_Trans, objConfimedbudgetDetails.BudgetConfirmId, false))
                                    {
                                        strErrorMsg = "Error in saving split confirm details on Rejecton";
                                        m_Trans.Rollback();
                                    }
                                }
                                else
                                {
                                    UpdateConfirmDetails(iCompanyId, objConfimedbudgetDetails, ref m_Trans, ref strErrorMsg, false, true);
                                    if (!UpdateSplitDetailsinConfirm(objDefineBudgetRevision, objDefineBudgetRevision.lstBudgetDetails[index].DbSplit, objDefineBudgetRevision.lstBudgetDetails[index].SplitType, ref m_Trans, objConfimedbudgetDetails.BudgetConfirmId, true))
                                    {
                                        strErrorMsg = "Error in updating split confirm details on Rejecton";
                                        m_Trans.Rollback();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With no authorization setup, the two not-found messages are cleared
                            // so a missing setup does not block the save. Any other message stays;
                            // the row is still written, but the final check then rolls the
                            // transaction back.
                            if (strErrorMsg == "Authorization not found" || strErrorMsg == "Authorization Details not found")
                            {
                                strErrorMsg = "";
                            }
                            // This is the same record as in the authorized path, applied at once
                            // because no authorization step is involved.
                            ConfimedBudgetDetails objConfimedbudgetDetails = new ConfimedBudgetDetails();
                            objConfimedbudgetDetails.BudgetConfirmId = objDefineBudgetRevision.lstBudgetDetails[index].BudgetDetailId;
                            objConfimedbudgetDetails.BudgetDetailId = iReviseDetailId;
                            objConfimedbudgetDetails.Quantity = objDefineBudgetRevision.lstBudgetDetails[index].Quantity;
                            objConfimedbudgetDetails.AccountId = objDefineBudgetRevision.lstBudgetDetails[index].AccountId;
                            objConfimedbudgetDetails.ProductId = objDefineBudgetRevision.lstBudgetDetails[index].ProductId;
                            objConfimedbudgetDetails.Tag1 = objDefineBudgetRevision.lstBudgetDetails[index].Tag1;
                            objConfimedbudgetDetails.Tag2 = objDefineBudgetRevision.lstBudgetDetails[index].Tag2;
                            objConfimedbudgetDetails.Tag3 = objDefineBudgetRevision.lstBudgetDetails[index].Tag3;
                            objConfimedbudgetDetails.Value = objDefineBudgetRevision.lstBudgetDetails[index].Value;
                            objConfimedbudgetDetails.BudgetType = objDefineBudgetRevision.lstBudgetDetails[index].BudgetType;
                            // In add mode the confirmed row is updated before its splits. In edit
                            // mode UpdateSplitDetailsinConfirm runs first and UpdateConfirmDetails
                            // follows, with false as its first flag.
                            if (!IsEdit)
                            {
                                iBudgetAuthId = objDefineBudgetRevision.RevisionId;
                                UpdateConfirmDetails(iCompanyId, objConfimedbudgetDetails, ref m_Trans, ref strErrorMsg, true, true);
                                if (!SaveSplitDetailsinConfirm(objDefineBudgetRevision, objDefineBudgetRevision.lstBudgetDetails[index].DbSplit, objDefineBudgetRevision.lstBudgetDetails[index].SplitType, ref m_Trans, objConfimedbudgetDetails.BudgetConfirmId, false))
                                {
                                    strErrorMsg = "Error in saving split confirm details on Rejected saving";
                                    m_Trans.Rollback();
                                }
                            }
                            else
                            {
                                if (!UpdateSplitDetailsinConfirm(objDefineBudgetRevision, objDefineBudgetRevision.lstBudgetDetails[index].DbSplit, objDefineBudgetRevision.lstBudgetDetails[index].SplitType, ref m_Trans, objConfimedbudgetDetails.BudgetConfirmId, true))
                                {
                                    strErrorMsg = "Error in updating split confirm details on Rejected";
                                    m_Trans.Rollback();
                                }
                                UpdateConfirmDetails(iCompanyId, objConfimedbudgetDetails, ref m_Trans, ref strErrorMsg, false, true);
                            }
                        }
                    }

                    // Commit needs strErrorMsg to be empty after all rows. Any message left by a
                    // helper or a failed step rolls everything back and returns false, even when
                    // no step returned early.
                    if (strErrorMsg.Length == 0 && m_Trans != null)
                    {
                        m_Trans.Commit();
                    }
                    else
                    {
                        m_Trans.Rollback();
                        return false;
                    }
                }
            }
            catch (Exception expErr)
            {
                // Exceptions from the database or from null input are reported through strErrorMsg
                // and a false result. The using block has already disposed the connection by the
                // time this runs.
                strErrorMsg = expErr.Message;
                return false;
            }
            // True is reached only after the commit above.
            return true;
        }
        #endregion       
    }
    #endregion
}
#endregion
