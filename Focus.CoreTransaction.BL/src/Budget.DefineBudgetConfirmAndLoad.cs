/*
 * Loads a budget plan's latest revision, copies detail rows between revisions, and confirms
 * revision rows, all through SQL text run on the shared m_objDB database and, for writes, the
 * shared m_Trans transaction. LoadDefinedBudgets reads the plan header and its highest revision,
 * then fills that revision's rows through LoadBudgetDetails. LoadBudgetDetails joins up to three
 * configured tag masters and attaches each row's split data through GetSplitDefineBudget.
 * SaveDefineBudgetConfirmation later passes that split data to InsertConfirmDetails and marks each
 * confirmed source row. SaveRestrictedBudgetData carries the rows of a previous revision that are
 * not being edited into the current revision, after two duplicate checks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreTransaction.DataStructs;
using System.Data.Common;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using System.Linq;
using System.Globalization;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;

namespace Focus.CoreTransaction.BL
{
    public partial class Budget : IBudget
    {
        /// <summary>
        /// Finds rows with no product (ProductId 0) and returns a description of every row sharing
        /// the first such row's Tag1, Tag2, Tag3 and AccountId combination. Returns null when no
        /// product-less row shares its combination, on null or empty input, and on any exception.
        /// Example: rows (A1,T1,P0) and (A1,T1,P5) give two strings; rows (A1,T1,P0) and (A2,T1,P5)
        /// give null.
        /// </summary>
        private List<string> BudgetRowDetailsProductValidation(List<BudgetDetails> lstDetails, ref string strError)
        {
            try
            {
                List<BudgetDetails> lst = null;
                List<string> lstExistingCombination = new List<string>();
                // Only the empty-input branch clears strError; the other paths leave it as the
                // caller passed it.
                if (lstDetails != null && lstDetails.Count > 0)
                {

                    //get those rows of whihc product was not selected
                    lst = lstDetails.Where(s => s.ProductId == 0).ToList();

                    if (lst != null && lst.Count > 0)
                    {
                        string strCombination = string.Empty;
                        for (int l = 0; l < lst.Count; l++)
                        {
                            strCombination = string.Join(",", lst[l].Tag1.ToString(), lst[l].Tag2.ToString(), lst[l].Tag3.ToString(), lst[l].AccountId.ToString()); ;
                            // iterate this combination with whole list
                            if (lstDetails.Where(s => s.Tag1 == lst[l].Tag1 && s.Tag2 == lst[l].Tag2 && s.Tag3 == lst[l].Tag3 && s.AccountId == lst[l].AccountId).Count() > 1)
                            {
                                // Returns on the first candidate, so only the rows of one
                                // combination are reported. The candidate row is always in
                                // lstDetails, so this branch is taken only when another row shares
                                // its combination. string.Join uses the product text as the separator,
                                // so for product "P1" the result is "Account=>A1product=>P1Tag
                                // 1=>...".
                                return lstDetails.Where(s => s.Tag1 == lst[l].Tag1 && s.Tag2 == lst[l].Tag2 && s.Tag3 == lst[l].Tag3 && s.AccountId == lst[l].AccountId).ToList().Select(s => string.Join("product=>" + s.Product, "Account=>" + s.Account, "Tag 1=>" + s.Tag1Name, "Tag2=>" + s.Tag2Name, "Tag3=>" + s.Tag3Name)).ToList();
                            }

                        }
                    }
                    // Reached when every product-less row is the only row of its combination, or
                    // when no row has ProductId 0.
                    return null;
                }
                else
                {
                    strError = string.Empty;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed, and callers test the result with ?.Count > 0, so a
                // null here counts as passing validation.
                return null;
            }
        }
        /// <summary>
        /// Builds one list from the BudgetDetails lists held in each pair's Tag, followed by
        /// lstDetails, so the product validation can see rows of other plans alongside the current
        /// rows. When lstPlanWiseRowCombination is null or empty, the result is an empty list, not
        /// lstDetails.
        /// </summary>
        private List<BudgetDetails> GetCombinedLstDetails(List<IdNamePair> lstPlanWiseRowCombination, List<BudgetDetails> lstDetails)
        {
            List<BudgetDetails> lst = new List<BudgetDetails>();
            if (lstPlanWiseRowCombination != null && lstPlanWiseRowCombination.Count > 0)
            {
                for (int i = 0; i < lstPlanWiseRowCombination.Count; i++)
                {
                    // Each non-null Tag is cast to List<BudgetDetails> and only non-empty lists
                    // are added.
                    if (lstPlanWiseRowCombination[i].Tag != null && (lstPlanWiseRowCombination[i].Tag as List<BudgetDetails>).Count > 0)
                    {
                        lst.AddRange(lstPlanWiseRowCombination[i].Tag as List<BudgetDetails>);
                    }
                }
                // lstDetails goes in last, after every plan-wise list, and only inside this
                // branch.
                lst.AddRange(lstDetails);
            }
            return lst;
        }
        /// <summary>
        /// Keeps only the comma-separated entries that parse as an int after trimming, and rejoins
        /// them with commas. Example: " 12, x,7" becomes "12,7". The result is placed straight into
        /// a "not in (...)" clause.
        /// </summary>
        private static string ToSafeIdList(string strIds)
        {
            if (string.IsNullOrEmpty(strIds))
            {
                // Null or empty input is returned unchanged rather than filtered.
                return strIds;
            }
            int iId;
            return string.Join(",", strIds.Split(',').Select(s => s.Trim()).Where(s => int.TryParse(s, out iId)));
        }
        /// <summary>
        /// Copies, in one insert-select statement, every detail row of PreviousRevisionId whose
        /// iBudgetDetailId is not in DetailIds into CurrentRevisioId. It runs inside m_Trans,
        /// returns true on success, and returns false with the exception message otherwise.
        /// </summary>
        private bool SaveRestrictedBudgetDataOld(int BudgetId, int CurrentRevisioId, int PreviousRevisionId, string DetailIds, ref string strErrorMsg)
        {
            try
            {
                DbCommand cmd = null;
                string strQuery = string.Empty;
                strQuery = string.Format(@"insert into mCore_Budget_Details (iRevisionId,iBudgetType,iAccountId,iProductId,iTag1,iTag2,iTag3,
                                           fQuantity,fValue,iStatus,iSplitType)
							select {0} ,iBudgetType,iAccountId,iProductId,iTag1,iTag2,iTag3,
                                           fQuantity,fValue,iStatus,iSplitType from mCore_Budget_Details where iBudgetDetailId not in ({1})
                                            and mCore_Budget_Details.iRevisionId={2}", CurrentRevisioId, ToSafeIdList(DetailIds), PreviousRevisionId);
                cmd = m_objDB.GetSqlStringCommand(strQuery);
                // Runs in m_Trans, so the copy commits or rolls back with the rest of the caller's
                // work.
                m_objDB.ExecuteNonQuery(cmd, m_Trans);
                return true;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Carries forward the rows of PreviousRevisionId that are not listed in DetailIds into
        /// CurrentRevisioId, one insert per row. Before inserting, it rejects the whole set when a
        /// product-less combination is duplicated, and rejects a row that
        /// CheckSamePlanWiseCombination reports as already present in another plan. Returns true
        /// when there was nothing to copy or every row was inserted. Returns false with strErrorMsg
        /// set otherwise.
        /// </summary>
        private bool SaveRestrictedBudgetData(int BudgetId, int CurrentRevisioId, int PreviousRevisionId, string DetailIds, List<IdNamePair> lstPlanWiseRowCombination, ref string strErrorMsg)
        {
            try
            {
                List<string> restictedLstDetails = new List<string>();
                string strBudgetName = string.Empty;
                // get all previous details which created on same date
                DbCommand cmd = null;
                string strQuery = string.Empty;
                // The first selected column is the literal CurrentRevisioId and is never read
                // back. isnull gives a missing creator 1 and a missing spill-over 0, so the
                // Convert calls below do not meet DBNull in those two columns.
                strQuery = string.Format(@"select {0} ,iBudgetType,iAccountId,iProductId,iTag1,iTag2,iTag3,
                                           fQuantity,fValue,iStatus,iSplitType,isnull(iCreatedBy,1) iCreatedBy,isnull(iSpillOver,0) iSpillOver from mCore_Budget_Details With (ReadUncommitted) where iBudgetDetailId not in ({1})
                                            and mCore_Budget_Details.iRevisionId ={2}", CurrentRevisioId, ToSafeIdList(DetailIds), PreviousRevisionId);
                cmd = m_objDB.GetSqlStringCommand(strQuery);
                // This read is not passed m_Trans, and the query uses ReadUncommitted.
                IDataReader reader = m_objDB.ExecuteReader(cmd);
                List<BudgetDetails> lstDetails = new List<BudgetDetails>();
                BudgetDetails objBudgetDetail = null;
                // Kept parallel to lstDetails: index j in both lists refers to the same source
                // row, so both lists must grow together inside the loop.
                List<int> lstCreatedBy = new List<int>();
                while (reader.Read())
                {
                    objBudgetDetail = new BudgetDetails();
                    objBudgetDetail.BudgetType = Convert.ToByte(reader["iBudgetType"]);
                    objBudgetDetail.AccountId = Convert.ToInt32(reader["iAccountId"]);
                    objBudgetDetail.ProductId = Convert.ToInt32(reader["iProductId"]);
                    objBudgetDetail.Tag1 = Convert.ToInt32(reader["iTag1"]);
                    objBudgetDetail.Tag2 = Convert.ToInt32(reader["iTag2"]);
                    objBudgetDetail.Tag3 = Convert.ToInt32(reader["iTag3"]);
                    objBudgetDetail.Quantity = Convert.ToDecimal(reader["fQuantity"]);
                    objBudgetDetail.Value = Convert.ToDecimal(reader["fValue"]);
                    objBudgetDetail.Status = Convert.ToByte(reader["iStatus"]);
                    objBudgetDetail.SplitType = Convert.ToByte(reader["iSplitType"]);
                    // Convert.ToInt16 throws for a creator id above 32767, which lands in the
                    // catch below and returns false with the message.
                    lstCreatedBy.Add(Convert.ToInt16(reader["iCreatedBy"]));
                    objBudgetDetail.SpillOver = Convert.ToByte(reader["iSpillOver"]);
                    lstDetails.Add(objBudgetDetail);
                }
                // The reader is closed before any insert, so the inserts below do not share the
                // command with an open reader.
                reader.Close();
                // With no rows to carry forward, nothing is validated or inserted and the method
                // returns true.
                if (lstDetails != null && lstDetails.Count > 0)
                {
                    List<BudgetDetails> lstcombinedLstDetails = null;
                    if (lstPlanWiseRowCombination != null && lstPlanWiseRowCombination.Count > 0)
                    {
                        lstcombinedLstDetails = GetCombinedLstDetails(lstPlanWiseRowCombination, lstDetails);
                    }
                    //one combination should not have null product id
                    if (BudgetRowDetailsProductValidation(lstcombinedLstDetails != null && lstcombinedLstDetails.Count > 0 ? lstcombinedLstDetails : lstDetails, ref strErrorMsg)?.Count > 0)
                    {
                        // Replaces any text the validation left in strErrorMsg with a fixed
                        // message.
                        strErrorMsg = strErrorMsg = "same combination of tags and account column in grid was found having no product selected ";
                        return false;
                    }
                    bool bIsExist = false;
                    // Rows are inserted one at a time. When a later row fails, the earlier inserts
                    // have already run in m_Trans, and their fate rests on how the caller ends
                    // that transaction.
                    for (int j = 0; j < lstDetails.Count; j++)
                    {
                        bIsExist = false;
                        if (lstPlanWiseRowCombination != null && lstPlanWiseRowCombination.Count > 0 && lstDetails != null && lstDetails.Count > 0)
                        {
                            // Besides the yes/no answer, this call fills strBudgetName, which the
                            // error message below uses.
                            bIsExist = CheckSamePlanWiseCombination(lstPlanWiseRowCombination, lstDetails[j], BudgetId, ref strBudgetName);
                        }
                        if (!bIsExist)
                        {
                            // BudgetType is read from the database above. Decimal values are
                            // formatted with the invariant culture, so the decimal separator is
                            // always a point in
                            // this statement.
                            strQuery = string.Format(CultureInfo.InvariantCulture, @"insert into mCore_Budget_Details (iRevisionId,iBudgetType,iAccountId,iProductId,iTag1,iTag2,iTag3,
                                           fQuantity,fValue,iStatus,iSplitType,iCreatedBy,iSpillOver) values ({0},{1},{2},
                                            {3},{4},{5},{6},{7},
                                            {8},{9},{10},{11},{12})",
                                            CurrentRevisioId, lstDetails[j].BudgetType, lstDetails[j].AccountId, lstDetails[j].ProductId,
                                            lstDetails[j].Tag1, lstDetails[j].Tag2, lstDetails[j].Tag3, lstDetails[j].Quantity,
                                            lstDetails[j].Value, lstDetails[j].Status, lstDetails[j].SplitType, lstCreatedBy[j], lstDetails[j].SpillOver);
                            cmd = m_objDB.GetSqlStringCommand(strQuery);
                            m_objDB.ExecuteNonQuery(cmd, m_Trans);
                        }
                        else
                        {
                            // Stops at the first row found in another plan; the rows after it are
                            // not inserted.
                            strErrorMsg = "same row was found in " + strBudgetName + "  plan saved on the same date ";
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure in the read, the validation or an insert ends here with the
                // exception text as the error.
                strErrorMsg = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Confirms every detail row of every revision in objDefineBudget. Each row is copied into
        /// a ConfimedBudgetDetails, written by InsertConfirmDetails in m_Trans, and then its
        /// mCore_Budget_Details row is set to the Confirm status. strError must be non-null on
        /// entry, because its Length is read after each insert. Returns true only when the last row
        /// processed was saved with no error text.
        /// </summary>
        public bool SaveDefineBudgetConfirmation(int iCompanyId, DefineBudget objDefineBudget, ref string strError)
        {
            bool sSaved = false;
            if (objDefineBudget.lstDefineBudgetRevision != null && objDefineBudget.lstDefineBudgetRevision.Count > 0)
            {
                for (int i = 0; i < objDefineBudget.lstDefineBudgetRevision.Count; i++)
                {


                    // A revision without details ends the whole run with an error, even when
                    // earlier revisions have already been processed in m_Trans.
                    if (objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails != null && objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails.Count > 0)
                    {
                        for (int j = 0; j < objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails.Count; j++)
                        {
                            // Only these fields are copied. BudgetDetailId is used afterward to
                            // find the source row, and DbSplit is passed to the insert separately.
                            ConfimedBudgetDetails objBudgetConfirm = new ConfimedBudgetDetails();
                            objBudgetConfirm.BudgetType = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetType;
                            objBudgetConfirm.AccountId = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].AccountId;
                            objBudgetConfirm.ProductId = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].ProductId;
                            objBudgetConfirm.Tag1 = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag1;
                            objBudgetConfirm.Tag2 = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag2;
                            objBudgetConfirm.Tag3 = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag3;
                            objBudgetConfirm.Quantity = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Quantity;
                            objBudgetConfirm.Value = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Value;
                            objBudgetConfirm.SplitType = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].SplitType;
                            objBudgetConfirm.SpillOver = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].SpillOver;
                            // iBudgetAuthId is instance state, overwritten with the current
                            // revision id before each row's insert.
                            iBudgetAuthId = objDefineBudget.lstDefineBudgetRevision[i].RevisionId;
                            // m_Trans is passed by ref, so the call may replace the transaction
                            // this method and later statements use.
                            sSaved = InsertConfirmDetails(iCompanyId, objBudgetConfirm, ref m_Trans, ref strError, false, true, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].DbSplit);
                            // A row is marked Confirm only when the insert reported success and
                            // left strError empty.
                            if (sSaved && strError.Length == 0)
                            {
                                // The update filters on both the detail id and the revision id, so
                                // only that row of that revision changes.
                                string strBudgetQuery = string.Format(@"update mCore_Budget_Details set iStatus={0} where iBudgetDetailId={1} and iRevisionId={2}",
                                    (byte)_AuthReviseStatus.Confirm, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetDetailId, objDefineBudget.lstDefineBudgetRevision[i].RevisionId);
                                DbCommand cmdBudget = m_objDB.GetSqlStringCommand(strBudgetQuery);
                                m_objDB.ExecuteNonQuery(cmdBudget, m_Trans);
                            }
                            // A failure stops the run only when it comes with error text. A false
                            // result with an empty strError lets the loop carry on, and the final
                            // check then decides.
                            if (!sSaved && strError.Length > 0)
                            {
                                return false;
                            }
                        }
                    }

                    else
                    {
                        strError = "No Budget Details  Found to Confirm";
                        return false;
                    }
                }
                // sSaved holds only the last row's result, so this outcome reflects the final
                // insert plus any error text still set.
                if (sSaved && strError.Length == 0)
                {
                    return true;
                }

                else
                {
                    return false;
                }
            }
            else
            {
                strError = "No Revision Found to Confirm";
                return false;
            }
        }
        /// <summary>
        /// Returns the plan header, its highest-numbered revision with that revision's rows, a flag
        /// and message key when the revision already has pending authorisations or confirmed rows,
        /// and the revision's attached file names. bConfirm makes the rows come from the confirmed
        /// table. A BudgetId of 0 or below gives a DefineBudget with only defaults. Failures return
        /// null with strError set, and strError must be non-null, because the finally block reads
        /// its Length.
        /// </summary>
        public DefineBudget LoadDefinedBudgets(int iCompanyId, int BudgetId, ref string strError, int iUserId, bool bConfirm = false)
        {
            // The database is created on first use, so this method can run before any other call
            // has set m_objDB.
            if (m_objDB == null)
            {
                m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbCommand cmd = null;
            string strQuery = string.Empty;
            DefineBudget objBudget = new DefineBudget();
            int iLogResult = 0;
            // With audit logging on, one log call is made before the work and another in the
            // finally block. iLogResult from the first call is passed into the second.
            if (bAuditLog)
            {
                objUtilities = new Focus.Common.BL.Utilities();
                objSecurityLog = new Focus.Common.DataStructs.SecurityLog();
                objSecurityLog.ActionId = LogActions.View;
                objSecurityLog.ActionType = AuditActionType.Control;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.ModuleId = MenuTypes.CoreTransaction;
                objSecurityLog.RecordId = BudgetId;
                // The screen id records whether the budget was opened for confirmation or for
                // revision.
                objSecurityLog.ScreenId = bConfirm 
                    ? (int)ReviseBudgetType.Confirm 
                    : (int)ReviseBudgetType.Revise;
                objSecurityLog.Source = iActionSource;
                iLogResult = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogResult, m_objCalType);
            }
            try
            {
                // Nothing is queried for a non-positive BudgetId, and the empty objBudget is
                // returned with no error.
                if (BudgetId > 0)
                {
                    strQuery = string.Format(@"select isnull(sPlanName,'') sPlanName,iValidFrom,iValidTo from mCore_Budget where iBudgetId={0}", BudgetId);
                    cmd = m_objDB.GetSqlStringCommand(strQuery);
                    IDataReader readerpalnName = m_objDB.ExecuteReader(cmd);
                    // When several header rows match, the last one read wins. When none match,
                    // objBudget.BudgetId is never set, and the revision lookup below uses that
                    // unset value.
                    while (readerpalnName.Read())
                    {
                        objBudget.BudgetId = BudgetId;
                        objBudget.PlanName = Convert.ToString(readerpalnName["sPlanName"]);
                        objBudget.ValidFrom = Convert.ToInt32(readerpalnName["iValidFrom"]);
                        objBudget.ValidTo = Convert.ToInt32(readerpalnName["iValidTo"]);
                    }
                    readerpalnName.Close();

                    // The highest iRevisionId is taken as the current revision. isnull turns "no
                    // revisions" into 0, which the check below rejects.
                    strQuery = string.Format("select isnull(max(iRevisionId),0) iRevisionId from mCore_Budget_Revisions where iBudgetId={0}", objBudget.BudgetId);
                    cmd = m_objDB.GetSqlStringCommand(strQuery);
                    int RevisionId = Convert.ToInt32(m_objDB.ExecuteScalar(cmd));
                    if (RevisionId <= 0)
                    {
                        strError = "No Revisions were found for this budget";
                        // Returning here still runs the finally block, which logs this error text.
                        return null;
                    }

                    // Reads the header of the revision just found; the loop keeps the last row in
                    // objBudgetRevision.
                    strQuery = string.Format("select top 1 iRevisionId,sRevisionNo,iCreatedDate,iDate,bConfirm,sRemarks from mCore_Budget_Revisions where iBudgetId={0} and iRevisionId={1}",
                                        BudgetId, RevisionId);
                    cmd = m_objDB.GetSqlStringCommand(strQuery);
                    IDataReader reader = m_objDB.ExecuteReader(cmd);
                    DefineBudgetRevision objBudgetRevision = null;
                    List<DefineBudgetRevision> lstBudgetRev = new List<DefineBudgetRevision>();
                    while (reader.Read())
                    {
                        objBudgetRevision = new DefineBudgetRevision();
                        objBudgetRevision.RevisionId = Convert.ToInt32(reader["iRevisionId"]);
                        objBudgetRevision.RevisionNo = Convert.ToString(reader["sRevisionNo"]);
                        objBudgetRevision.CreatedDate = Convert.ToInt32(reader["iCreatedDate"]);
                        objBudgetRevision.Date= Convert.ToInt32(reader["iDate"]);
                        objBudgetRevision.Confirm = Convert.ToBoolean(reader["bConfirm"]);
                        objBudgetRevision.Remarks = Convert.ToString(reader["sRemarks"]);
                        lstBudgetRev.Add(objBudgetRevision);
                    }
                    reader.Close();
                    //get all budget details
                    objBudgetRevision.lstBudgetDetails = LoadBudgetDetails(objBudgetRevision.RevisionId, bConfirm, iCompanyId, iUserId).ToList();
                    objBudget.lstDefineBudgetRevision = lstBudgetRev;

                    // Counts authorisation entries of the Revise type for this revision whose
                    // iStatus is not 1. Any such entry takes precedence over the confirmed-row
                    // check.
                    strQuery = string.Format(@"select COUNT(*) From tCore_BudgetAuth A
                                join mCore_Budget_Revisions R on R.iRevisionId = A.iRevisonReviseId
                                join mCore_Budget B on B.iBudgetId = R.iBudgetId
                                where B.iBudgetId = {0} and A.bBudgetTypeId = {1} and R.iRevisionId = {2}
                                and A.iStatus<>1", BudgetId, (byte)ReviseBudgetType.Revise, objBudgetRevision.RevisionId);
                    cmd = m_objDB.GetSqlStringCommand(strQuery);
                    int iCount = Convert.ToInt32(m_objDB.ExecuteScalar(cmd));
                    if (iCount > 0)
                    {
                        objBudget.IsAuthExist = true;
                        // The message is stored as a key, not as display text.
                        objBudget.AuthOrConfirmMsg = "msgModifyAuth";
                    }
                    else if (iCount == 0)
                    {
                        // Checked only when no authorisation entry was counted. Any confirmed row
                        // for the revision sets the flag with the confirm message key.
                        strQuery = string.Format(@"select COUNT(*) from mCore_ConfirmedBudget_Details  C
                                    join mCore_Budget_Revisions R on R.iRevisionId=C.iRevisionId
                                    join mCore_Budget B on B.iBudgetId = R.iBudgetId
                                    where B.iBudgetId = {0}  and C.iRevisionId = {1}", BudgetId, objBudgetRevision.RevisionId);
                        cmd = m_objDB.GetSqlStringCommand(strQuery);
                        iCount = Convert.ToInt32(m_objDB.ExecuteScalar(cmd));
                        if (iCount > 0)
                        {
                            objBudget.IsAuthExist = true;
                            objBudget.AuthOrConfirmMsg = "msgModifyConfirm";
                        }
                    }
                    if (objBudget.lstDefineBudgetRevision != null && objBudget.lstDefineBudgetRevision.Count>0)
                    {
                        // File names are looked up with the Define screen type, whichever mode
                        // bConfirm selects.
                        objBudget.AttachedFiles = GetBudgetFileNames(objBudget.lstDefineBudgetRevision[0].RevisionId, ReviseBudgetType.Define);
                    }
                   
                }
                return objBudget;
            }
            catch (Exception ex)
            {
                // The exception text goes to strError, and the finally block then logs it instead
                // of the success text.
                strError = ex.Message;
                return null;
            }
            finally
            {
                if (bAuditLog)
                {
                    // The second log entry reuses the same SecurityLog object, changing its action
                    // type to View and its record id to the loaded budget id.
                    objSecurityLog.ActionType = AuditActionType.View;
                    objSecurityLog.RecordId = objBudget.BudgetId;
                    objSecurityLog.StringVal = strError.Length > 0 ? strError : "Define Budget loaded";
                    if(strError==string.Empty)
                    {
                        // Result is set to -1 only when no error text is present; otherwise it
                        // keeps the value it already had.
                        objSecurityLog.Result = -1;
                    }
                    iLogResult = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogResult, m_objCalType);
                }
            }
        }
        /// <summary>
        /// Returns the FileName values stored for one revision and screen type, read without locks,
        /// in reader order. An empty list means no files were found.
        /// </summary>
        public List<string> GetBudgetFileNames(int ReviseId, ReviseBudgetType screenType)
        {
            List<string> lstBudget = new List<string>();
            DbCommand cmd = null;
            string strQuery = "";
            strQuery = string.Format("select FileName from mCore_BudgetFileDetails with (readuncommitted) where iReviseId={0} and iBudgetType={1}", ReviseId, (byte)screenType);
            cmd = m_objDB.GetSqlStringCommand(strQuery);
            IDataReader reader = m_objDB.ExecuteReader(cmd);
            while (reader.Read())
            {
                lstBudget.Add(reader["FileName"].ToString());
            }
            reader.Close();
            return lstBudget;
        }
        /// <summary>
        /// Loads one revision's detail rows with account, product and tag codes and names, from the
        /// confirmed table when bConfirm is true and from the budget table otherwise. For each of
        /// the three tags, the budget preferences decide whether a master table is joined. Each row
        /// also gets its split data from GetSplitDefineBudget.
        /// </summary>
        public IEnumerable<BudgetDetails> LoadBudgetDetails(int RevisionId, bool bConfirm, int iCompanyId, int iUserId)
        {
            string strTag1Table = string.Empty;
            string strTag2Table = string.Empty;
            string strTag3Table = string.Empty;
            string strTag1Query = string.Empty;
            string strTag2Query = string.Empty;
            string strTag3Query = string.Empty;
            string strTag1Cond = string.Empty;
            string strTag2Cond = string.Empty;
            string strTag3Cond = string.Empty;
            string strError = string.Empty;
            // Reads from the preference table of the company's current year, named with the suffix
            // from FConvert.GetYearId.
            string strGetQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", Common.DataStructs.FConvert.GetYearId(iCompanyId), (int)Focus.TranSettings.DataStructs.PreferenceCategories.BudgetMaster, (int)Budgets.Tag1);
            // When no preference row exists, ExecuteScalar returns null and Convert.ToInt32 gives
            // 0, so the tag is treated as not configured.
            int iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strGetQuery));
            if (iMasterTypeId > 0)
            {
                // Builds the master table name as "m", then sModule, "_" and sMasterName. The
                // result is placed straight into the join text below.
                strGetQuery = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                strTag1Table = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strGetQuery));
                // This is an inner join, so a detail row whose iTag1 has no master row with
                // iStatus other than 5 is left out of the result.
                strTag1Cond = string.Format(" join {0} Tag1 on Tag1.iMasterId = D.iTag1 and Tag1.iStatus<>5 ", strTag1Table);
                // Each tag fragment ends in a comma, so the three fragments chain directly before
                // fQuantity in the select list.
                strTag1Query = @" iTag1, Tag1.sName Tag1Name ,Tag1.sCode Tag1Code ,";
            }
            else
            {
                // The constant columns keep the reader's column names the same whether or not the
                // tag is configured. For example, with no Tag2 master, every row reads iTag2 = 0
                // and an empty Tag2Name.
                strTag1Query = @" 0 iTag1, '' Tag1Name,'' Tag1Code  ,";
            }

            strGetQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", Common.DataStructs.FConvert.GetYearId(iCompanyId), (int)Focus.TranSettings.DataStructs.PreferenceCategories.BudgetMaster, (int)Budgets.Tag2);
            iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strGetQuery));
            if (iMasterTypeId > 0)
            {
                strGetQuery = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                strTag2Table = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strGetQuery));
                strTag2Cond = string.Format(" join {0} Tag2 on Tag2.iMasterId = D.iTag2 and Tag2.iStatus<>5 ", strTag2Table);
                strTag2Query = @" iTag2, Tag2.sName Tag2Name ,Tag2.sCode Tag2Code ,";
            }
            else
            {
                strTag2Query = @" 0 iTag2, '' Tag2Name,'' Tag2Code  ,";
            }

            strGetQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", Common.DataStructs.FConvert.GetYearId(iCompanyId), (int)Focus.TranSettings.DataStructs.PreferenceCategories.BudgetMaster, (int)Budgets.Tag3);
            iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strGetQuery));
            if (iMasterTypeId > 0)
            {
                strGetQuery = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                strTag3Table = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strGetQuery));
                strTag3Cond = string.Format(" join {0} Tag3 on Tag3.iMasterId = D.iTag3 and Tag3.iStatus<>5 ", strTag3Table);
                strTag3Query = @" iTag3, Tag3.sName Tag3Name,Tag3.sCode Tag3Code ,";
            }
            else
            {
                strTag3Query = @" 0 iTag3, '' Tag3Name,'' Tag3Code, ";
            }
            DbCommand cmd = null;
            string strQuery = "";
            // Each query joins product and account rows and excludes those with iStatus 5. The
            // MasterRestrictionCondition text for alias "D" is appended after the revision filter.
            if (!bConfirm)
            {
                strQuery = string.Format(@"select  iBudgetDetailId,iBudgetType,iAccountId,A.sCode Account,A.sName AccountName,iProductId,P.sCode Product,P.sName ProductName,{0}{1} 
                                        {2} fQuantity,fValue,D.iStatus,iSplitType,isnull(iSpillOver,0) iSpillOver  from mCore_Budget_Details  D
                                 {3}
                                 {4}
                                 {5}
                                 join mCore_Product P on P.iMasterId=D.iProductId
                                 join mCore_Account A on A.iMasterId=D.iAccountId
                                where D.iRevisionId={6} {7}
                                and A.iStatus <>5 and P.iStatus<>5 and D.iStatus<>5",
                                strTag1Query, strTag2Query, strTag3Query, strTag1Cond, strTag2Cond, strTag3Cond, RevisionId, MasterRestrictionCondition(iUserId, iCompanyId, "D"));
            }
            else
            {
                // Confirmed rows expose iBudgetConfirmId under the name iBudgetDetailId, keep only
                // bActive = 1 rows and select no iStatus column.
                strQuery = string.Format(@"select  iBudgetConfirmId iBudgetDetailId,iBudgetType,iAccountId,A.sCode Account,A.sName AccountName,iProductId,P.sCode Product,P.sName ProductName,{0}{1} 
                                        {2} fQuantity,fValue,iSplitType,isnull(iSpillOver,0) iSpillOver from mCore_ConfirmedBudget_Details  D
                                 {3}
                                 {4}
                                 {5}
                                 join mCore_Product P on P.iMasterId=D.iProductId
                                 join mCore_Account A on A.iMasterId=D.iAccountId
                                where D.iRevisionId={6} {7}
                                and A.iStatus <>5 and P.iStatus<>5 and D.bActive=1",
                                 strTag1Query, strTag2Query, strTag3Query, strTag1Cond, strTag2Cond, strTag3Cond, RevisionId, MasterRestrictionCondition(iUserId, iCompanyId, "D"));

            }
            cmd = m_objDB.GetSqlStringCommand(strQuery);
            IDataReader reader = m_objDB.ExecuteReader(cmd);
            BudgetDetails objDetailBudget = null;
            List<BudgetDetails> lstDetails = new List<BudgetDetails>();
            while (reader.Read())
            {
                objDetailBudget = new BudgetDetails();
                objDetailBudget.BudgetDetailId = Convert.ToInt32(reader["iBudgetDetailId"]);
                objDetailBudget.BudgetType = Convert.ToByte(reader["iBudgetType"]);
                objDetailBudget.AccountId = Convert.ToInt32(reader["iAccountId"]);
                objDetailBudget.Account = Convert.ToString(reader["Account"]);
                objDetailBudget.AccountName = Convert.ToString(reader["AccountName"]);
                objDetailBudget.Product = Convert.ToString(reader["Product"]);
                objDetailBudget.ProductName = Convert.ToString(reader["ProductName"]);
                objDetailBudget.ProductId = Convert.ToInt32(reader["iProductId"]);
                objDetailBudget.Tag1 = Convert.ToInt32(reader["iTag1"]);
                objDetailBudget.Tag1Name = Convert.ToString(reader["Tag1Name"]);
                objDetailBudget.Tag1Code = Convert.ToString(reader["Tag1Code"]);
                objDetailBudget.Tag2 = Convert.ToInt32(reader["iTag2"]);
                objDetailBudget.Tag2Name = Convert.ToString(reader["Tag2Name"]);
                objDetailBudget.Tag2Code = Convert.ToString(reader["Tag2Code"]);
                objDetailBudget.Tag3 = Convert.ToInt32(reader["iTag3"]);
                objDetailBudget.Tag3Name = Convert.ToString(reader["Tag3Name"]);
                objDetailBudget.Tag3Code = Convert.ToString(reader["Tag3Code"]);
                objDetailBudget.Quantity = Convert.ToDecimal(reader["fQuantity"]);
                objDetailBudget.Value = Convert.ToDecimal(reader["fValue"]);
                // iStatus is read only in the non-confirm query, because the confirmed query does
                // not return it. In confirm mode, Status keeps whatever value a new BudgetDetails
                // holds.
                if (!bConfirm)
                {
                    objDetailBudget.Status = Convert.ToByte(reader["iStatus"]);
                }
                // Any status outside the four named cases is shown as Pending.
                switch ((_AuthStatus)objDetailBudget.Status)
                {
                    case _AuthStatus.Pending:
                        objDetailBudget.StatusName = "Pending";
                        break;
                    case _AuthStatus.Authorized:
                        objDetailBudget.StatusName = "Authorized";
                        break;
                    case _AuthStatus.Rejected:
                        objDetailBudget.StatusName = "Rejected";
                        break;
                    case _AuthStatus.Stopped:
                        objDetailBudget.StatusName = "Stopped";
                        break;
                    default:
                        objDetailBudget.StatusName = "Pending";
                        break;
                }
                objDetailBudget.SplitType = Convert.ToByte(reader["iSplitType"]);
                objDetailBudget.SpillOver = Convert.ToByte(reader["iSpillOver"]);
                // This runs once per row while the reader is still open. In confirm mode, the id
                // passed is the confirmed row id. Any error text from the call stays in the local
                // strError and is not passed back.
                objDetailBudget.DbSplit = GetSplitDefineBudget(iCompanyId, objDetailBudget.BudgetDetailId, iUserId, (BudgetSplitType)objDetailBudget.SplitType, ref strError);
                lstDetails.Add(objDetailBudget);
            }
            // The reader is closed only after every row has been read. An exception while reading
            // leaves it to the caller's handling.
            reader.Close();
            return lstDetails;
        }
    }
}
