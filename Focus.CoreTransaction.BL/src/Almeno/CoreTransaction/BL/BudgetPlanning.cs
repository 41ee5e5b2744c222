/*
 * Records how much of a confirmed budget one transaction uses, writing it into per-year tables for
 * four checking stages: pre-committed, committed, spent and return. SaveAdvBudget first looks for
 * the budget that covers the input's account, product and tags at the voucher date. If there is
 * none, it deletes the transaction's row for that stage and stops. Otherwise it inserts or updates
 * that row, keyed by iTransId. Committed and spent rows point to a parent one stage earlier
 * through iBaseTransId, so saving them totals the sibling rows and writes capped dQtyUsed and
 * dAmtUsed onto that parent. Every write runs on the caller's database and transaction, so commit
 * and rollback stay with the caller.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Transactions.DataStructs;



namespace Focus.CoreTransaction.BL
{
    public partial class BudgetPlanning : IBudgetPlanning
    {
        #region SaveAdvBudget

        /// <summary>
        /// Returns true when the stage row was written or removed, and false if any step threw. A
        /// null objDB is replaced through the ref parameter, so the caller gets back the database
        /// that was used. objBudgetInput.ProductId and, for product-0 budgets, Qty are changed on
        /// the caller's object.
        /// </summary>
        public Boolean SaveAdvBudget(BudgetInput objBudgetInput, BudgetCheckingType objBudgetCheckingType, ref Database objDB, ref DbTransaction objTrans, Int32 iCompanyId)
        {
            // Holds the statement built most recently, so the catch block can log it.
            String sSQL = "";
            // Take each IsNull(Sum(...),0) result read below. Those queries always return exactly
            // one row, so each read loop runs once, and a transaction with no linked rows yields 0
            // rather than leaving an earlier total in place.
            Decimal qty = 0;
            Decimal amt = 0;

            // The year id is used as the table suffix, so year 5 selects
            // tCore_PreCommittedBudget_5, tCore_CommittedBudget_5 and so on.
            Int32 iYearId = FConvert.GetYearId(iCompanyId);
            // Opening the database here lets the method run without a supplied connection; the ref
            // parameter hands it back to the caller.
            if (objDB == null)
                objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {

                #region Edit/Update

                // Finds the latest revision of an active budget covering the account, the three
                // tags and the voucher date. A budget for the exact product is preferred over a
                // product-0 one, because iProductId sorts descending before the revision.
                sSQL = string.Format(@" Select  Top 1 iProductId, fQuantity,fValue,a.iValidFrom,a.iValidTo   
                                                   From    mCore_Budget a with (readuncommitted) Join 
                                                           (Select Max(iRevisionId) iRevisionId,iBudgetid From mCore_Budget_Revisions with (readuncommitted)
								   group by iBudgetid) b on b.iBudgetId =a.iBudgetId join 
                                                           mCore_ConfirmedBudget_Details c with (readuncommitted) on c.iRevisionId =b.iRevisionId
                                                   where   iAccountId = {0} and iProductId in ({1},0) and iTag1 = {2} and iTag2 = {3} and 
                                                           iTag3 = {4} and {5} between a.iValidFrom and a.iValidTo and bActive = 1  
                                                   Order By iProductId Desc, b.iRevisionId desc", objBudgetInput.AccountId, objBudgetInput.ProductId, objBudgetInput.Tag1Id, objBudgetInput.Tag2Id, objBudgetInput.Tag3Id, objBudgetInput.VDate);
                // When query logging is switched on, the budget lookup is written to
                // SaveBudgetQuery.log before it runs.
                if (bWriteQuery)
                {
                    FConvert.LogFile("SaveBudgetQuery.log", string.Format("{0} - {1} ", "Budget-", sSQL));
                }
                DbCommand objCmd = objDB.GetSqlStringCommand(sSQL);
                // This lookup runs without the caller's transaction, and the reader is closed
                // right after its single row is read, before any write starts.
                IDataReader objBudgetReader = objDB.ExecuteReader(objCmd);
                Boolean isRecord = false;
                // Only the first row matters: because of the sort order, it is the exact product
                // budget if one exists, else the product-0 one.
                if (objBudgetReader.Read())
                {
                    isRecord = true;
                    // Replaces the input's product with the matched budget's product. A line whose
                    // product has only an account-level budget is therefore stored with product 0,
                    // and every later filter on iProduct uses 0.
                    objBudgetInput.ProductId = Convert.ToInt32(objBudgetReader["iProductId"]);
                }
                objBudgetReader.Close();
                // No covering budget: any row stored earlier for this transaction in the stage
                // table is removed, so an edited voucher that moved off budget stops counting.
                // This outcome is still reported as success.
                if (!isRecord)
                {
                    // The four stage tables share the iTransId key; only the stage name and the
                    // year suffix differ between them.
                    if (objBudgetCheckingType == BudgetCheckingType.PreCommitted)
                    {
                        sSQL = string.Format(@" Delete From tCore_PreCommittedBudget_{0} Where  iTransId ={1}", iYearId, objBudgetInput.TransId);
                    }
                    else if (objBudgetCheckingType == BudgetCheckingType.Committed)
                    {
                        sSQL = string.Format(@" Delete From tCore_CommittedBudget_{0} Where  iTransId ={1}", iYearId, objBudgetInput.TransId);
                    }
                    else if (objBudgetCheckingType == BudgetCheckingType.Spent)
                    {
                        sSQL = string.Format(@" Delete From tCore_SpentBudget_{0} Where  iTransId ={1}", iYearId, objBudgetInput.TransId);
                    }
                    else if (objBudgetCheckingType == BudgetCheckingType.Return)
                    {
                        sSQL = string.Format(@" Delete From tCore_ReturnBudget_{0} Where  iTransId ={1}", iYearId, objBudgetInput.TransId);
                    }
                    objCmd = objDB.GetSqlStringCommand(sSQL);
                    // The delete runs on the caller's transaction, so it is undone if the caller
                    // rolls back.
                    Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));
                    if (!objBudgetReader.IsClosed)
                    {
                        objBudgetReader.Close();
                    }

                    return true;
                }
                // A product-0 budget tracks amount only, so quantity is zeroed before it is stored
                // or used in any cap.
                if (objBudgetInput.ProductId == 0)
                {
                    objBudgetInput.Qty = 0;
                }
                // Pre-committed is the first stage; its row has no base transaction, and its used
                // columns are filled by later committed rows.
                if (objBudgetCheckingType == BudgetCheckingType.PreCommitted)
                {
                    sSQL = string.Format(@" Select Count(*) From tCore_PreCommittedBudget_{0} with (readuncommitted) 
                                                Where  iTransId ={1}", iYearId, objBudgetInput.TransId);
                    objCmd = objDB.GetSqlStringCommand(sSQL);
                    // Inserts when no row exists for the transaction yet, with used quantity and
                    // amount starting at 0; otherwise updates the row in place.
                    if (Convert.ToInt32(objDB.ExecuteScalar(objCmd)) == 0)
                    {
                        sSQL = string.Format(@" Insert Into tCore_PreCommittedBudget_{0}
                                                          (iTransId,iAccountId,iProduct,iTag1,iTag2,iTag3,dQty,dAmt,dQtyUsed,dAmtUsed,bRejected) 
                                                          Values({1},{2},{3},{4},{5},{6},{7},{8},0,0,{9})", iYearId, objBudgetInput.TransId,
                                                              objBudgetInput.AccountId, objBudgetInput.ProductId, objBudgetInput.Tag1Id, objBudgetInput.Tag2Id, objBudgetInput.Tag3Id, objBudgetInput.Qty, objBudgetInput.Amount, objBudgetInput.bRejected ? 1 : 0);
                        objCmd = objDB.GetSqlStringCommand(sSQL);
                        Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));
                    }
                    else
                    {
                        // On edit, the used values are kept only as far as the new totals allow.
                        // For quantity, new 5 with used 8 gives 5, and new 10 with used 8 keeps 8.
                        // For amount, new -100 with used -150 gives -100, and new -200 with used
                        // -150 keeps -150, stored negative.
                        sSQL = string.Format(@" Update tCore_PreCommittedBudget_{0}
                                                       Set iAccountId = {1},iProduct ={2},iTag1 ={3},iTag2 ={4},iTag3 ={5},dQty ={6},dAmt={7} ,
                                                           dQtyUsed = Case when abs({6}) < abs(dQtyUsed) then {6} else abs(dQtyUsed) end,
                                                           dAmtUsed = Case when abs({7}) < abs(dAmtUsed) then {7} else -abs(dAmtUsed) end ,
                                                           bRejected = {9}
                                                Where  iTransId = {8}", iYearId, objBudgetInput.AccountId,
                                                        objBudgetInput.ProductId, objBudgetInput.Tag1Id, objBudgetInput.Tag2Id, objBudgetInput.Tag3Id, objBudgetInput.Qty, objBudgetInput.Amount, objBudgetInput.TransId, objBudgetInput.bRejected ? 1 : 0);
                        objCmd = objDB.GetSqlStringCommand(sSQL);
                        Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));
                    }
                    // When this pre-committed transaction is opened by a link, its usage is
                    // rebuilt from the committed rows that name it as their base.
                    if (objBudgetInput.bOpenLink)
                    {
                        // Sums across every committed row on this base, whatever account or tags
                        // they carry.
                        sSQL = string.Format(@" Select Isnull(Sum(dQty),0) Qty , IsNull(Sum(dAmt),0) dAmt From tCore_CommittedBudget_{0} with (readuncommitted) 
                                        Where  iBaseTransId = {1}", iYearId, objBudgetInput.TransId);
                        objCmd = objDB.GetSqlStringCommand(sSQL);
                        IDataReader objPreCommittedBudgetReader = objDB.ExecuteReader(objCmd);
                        while (objPreCommittedBudgetReader.Read())
                        {
                            qty = Convert.ToDecimal(objPreCommittedBudgetReader["Qty"]);
                            amt = Convert.ToDecimal(objPreCommittedBudgetReader["dAmt"]);
                        }
                        objPreCommittedBudgetReader.Close();
                        // Usage is capped at the row's own totals. With dQty 10, a linked quantity
                        // of 4 gives 4 and 12 gives 10. With dAmt -500, a linked amount of 300
                        // gives -300 and 700 keeps -500.
                        sSQL = string.Format(@" Update tCore_PreCommittedBudget_{0}
                                               Set dQtyUsed = Case when dQty > {1} then {1} else dQty end,
                                                   dAmtUsed = Case when abs(dAmt) > {2} then -{2} else dAmt end  
                                        Where  iTransId = {3}", iYearId, qty, Math.Abs(amt), objBudgetInput.TransId);
                        objCmd = objDB.GetSqlStringCommand(sSQL);
                        Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));
                    }
                    else if (objBudgetInput.bCloseLink && objBudgetInput.bOpenCloseLinkManually)
                    {
                        // A manual close marks the whole pre-committed row as consumed, with used
                        // equal to total.
                        sSQL = string.Format(@" Update tCore_PreCommittedBudget_{0}
                                                    Set dQtyUsed = dQty,
                                                    dAmtUsed = dAmt  Where  iTransId = {3}", iYearId, qty, Math.Abs(amt), objBudgetInput.TransId);
                        objCmd = objDB.GetSqlStringCommand(sSQL);
                        Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));
                    }
                }
                else if (objBudgetCheckingType == BudgetCheckingType.Committed)
                {
                    // Committed rows also store iBaseTransId, the pre-committed transaction they
                    // draw on. An update may move the row to another base.
                    sSQL = string.Format(@" Select Count(*) From tCore_CommittedBudget_{0} with (readuncommitted) Where iTransId ={1}", iYearId, objBudgetInput.TransId);
                    objCmd = objDB.GetSqlStringCommand(sSQL);
                    if (Convert.ToInt32(objDB.ExecuteScalar(objCmd)) == 0)
                    {
                        sSQL = string.Format(@" Insert Into tCore_CommittedBudget_{0}
                                                                (iTransId,iBaseTransId,iAccountId,iProduct,iTag1,iTag2,iTag3,dQty,dAmt,dQtyUsed,dAmtUsed,bRejected) 
                                                                 Values({1},{2},{3},{4},{5},{6},{7},{8},{9},0,0,{10})"
                                                                 , iYearId, objBudgetInput.TransId, objBudgetInput.BaseTransId, objBudgetInput.AccountId, objBudgetInput.ProductId, objBudgetInput.Tag1Id, objBudgetInput.Tag2Id, objBudgetInput.Tag3Id, objBudgetInput.Qty, objBudgetInput.Amount, objBudgetInput.bRejected ? 1 : 0);
                        objCmd = objDB.GetSqlStringCommand(sSQL);
                        Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));
                    }
                    else
                    {
                        // The same used-value trimming as the pre-committed update applies, and
                        // iBaseTransId and the rejected flag are refreshed too.
                        sSQL = string.Format(@" Update tCore_CommittedBudget_{0} 
                                                       Set iAccountId = {1},iProduct ={2},iTag1 ={3},iTag2 ={4},iTag3 ={5},dQty ={6},dAmt={7},
                                                                 dQtyUsed = Case when abs({6}) < abs(dQtyUsed) then {6} else abs(dQtyUsed) end,
                                                           dAmtUsed = Case when abs({7}) < abs(dAmtUsed) then {7} else -abs(dAmtUsed) end ,
                                                           iBaseTransId = {9},bRejected = {10}
                                                Where  iTransId = {8}", iYearId, objBudgetInput.AccountId,
                                                        objBudgetInput.ProductId, objBudgetInput.Tag1Id, objBudgetInput.Tag2Id, objBudgetInput.Tag3Id, objBudgetInput.Qty, objBudgetInput.Amount, objBudgetInput.TransId, objBudgetInput.BaseTransId, objBudgetInput.bRejected ? 1 : 0);
                        objCmd = objDB.GetSqlStringCommand(sSQL);
                        Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));
                    }
                    // With a base set, the two negated tests let this step run unless the link is
                    // manual with close or open set. It totals all committed rows on the same
                    // base, including the one just saved, and writes the capped total onto the
                    // base's pre-committed row.
                    if (objBudgetInput.BaseTransId > 0)
                    {
                        if (!(objBudgetInput.bOpenCloseLinkManually &&
                            objBudgetInput.bCloseLink))
                        {
                            if (!(objBudgetInput.bOpenCloseLinkManually &&
                                objBudgetInput.bOpenLink))
                            {
                                // This read runs without the caller's transaction, unlike the
                                // writes around it.
                                sSQL = string.Format(@" Select Isnull(Sum(dQty),0) Qty , IsNull(Sum(dAmt),0) dAmt From tCore_CommittedBudget_{0} with (readuncommitted) 
                                                Where  iBaseTransId = {1}", iYearId, objBudgetInput.BaseTransId);
                                objCmd = objDB.GetSqlStringCommand(sSQL);
                                IDataReader objPreCommittedBudgetReader = objDB.ExecuteReader(objCmd);
                                while (objPreCommittedBudgetReader.Read())
                                {
                                    qty = Convert.ToDecimal(objPreCommittedBudgetReader["Qty"]);
                                    amt = Convert.ToDecimal(objPreCommittedBudgetReader["dAmt"]);
                                }
                                objPreCommittedBudgetReader.Close();
                                // Only the base row with this line's account, product and tags is
                                // changed. Against dAmt -500, a linked total of 300 gives -300 and
                                // 700 gives -500; quantity is capped at dQty the same way.
                                sSQL = string.Format(@" Update  tCore_PreCommittedBudget_{0} 
                                                        Set dQtyUsed = Case when {1} > dQty then dQty else {1} end ,
                                                            dAmtUsed = Case When {2} > ABS(dAmt) then -abs(dAmt) else -{2} end 
                                                where    iTransId={3} and iAccountId ={4} and iProduct ={5} and iTag1 ={6} and iTag2 ={7} and iTag3 ={8}", iYearId,
                                                        qty, Math.Abs(amt), objBudgetInput.BaseTransId, objBudgetInput.AccountId, objBudgetInput.ProductId, objBudgetInput.Tag1Id, objBudgetInput.Tag2Id, objBudgetInput.Tag3Id);
                                objCmd = objDB.GetSqlStringCommand(sSQL);
                                Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));
                            }
                        }
                    }
                    // Runs after the capped step above, so on a non-manual close the base row's
                    // capped values are replaced by full consumption.
                    if (objBudgetInput.bCloseLink)
                    {

                        // A manual close consumes this committed row itself, while an automatic
                        // close consumes its pre-committed base row instead.
                        if (objBudgetInput.bOpenCloseLinkManually)
                        {
                            sSQL = string.Format(@" Update tCore_CommittedBudget_{0}
                                                        Set dQtyUsed = dQty , dAmtUsed = dAmt  Where  iTransId = {1}", iYearId, objBudgetInput.TransId);
                            objCmd = objDB.GetSqlStringCommand(sSQL);
                            Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));
                        }
                        else
                        {
                            // Used equals total here, so a later manual-open recompute of the base
                            // skips these columns because they match their totals.
                            sSQL = string.Format(@" Update tCore_PreCommittedBudget_{0}
                                                        Set dQtyUsed = dQty , dAmtUsed = dAmt  Where  iTransId = {1}", iYearId, objBudgetInput.BaseTransId);
                            objCmd = objDB.GetSqlStringCommand(sSQL);
                            Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));
                        }
                    }
                    else if (objBudgetInput.bOpenLink && objBudgetInput.bOpenCloseLinkManually)
                    {
                        // Manual open runs in two steps: this committed row's usage is rebuilt
                        // from the spent rows that point at it, then the base pre-committed row is
                        // rebuilt from all committed rows on the base. This read runs on the
                        // transaction, so it sees rows written earlier in it.
                        sSQL = string.Format(@" Select Isnull(Sum(dQty),0) Qty , IsNull(Sum(dAmt),0) dAmt From tCore_SpentBudget_{0} with (readuncommitted) 
                                                Where  iBaseTransId = {1}", iYearId, objBudgetInput.TransId);
                        objCmd = objDB.GetSqlStringCommand(sSQL);
                        IDataReader objCommittedBudgetReader = objDB.ExecuteReader(objCmd, objTrans);
                        while (objCommittedBudgetReader.Read())
                        {
                            qty = Convert.ToDecimal(objCommittedBudgetReader["Qty"]);
                            amt = Convert.ToDecimal(objCommittedBudgetReader["dAmt"]);
                        }
                        objCommittedBudgetReader.Close();
                        // The cap keeps the row's own amount when the spent total exceeds it.
                        // Against dAmt -500, a total of 300 gives -300 and 700 gives -500.
                        sSQL = string.Format(@" Update  tCore_CommittedBudget_{0} 
                                                        Set dQtyUsed = Case when {1} > dQty then dQty else {1} end ,
                                                        dAmtUsed = Case When {2} > ABS(dAmt) then dAmt else -{2} end 
                                                where    iTransId = {3} and iAccountId = {4} and iProduct = {5} and iTag1 = {6} and iTag2 = {7} and iTag3 = {8}", iYearId,
                                                qty, Math.Abs(amt), objBudgetInput.TransId, objBudgetInput.AccountId, objBudgetInput.ProductId, objBudgetInput.Tag1Id, objBudgetInput.Tag2Id, objBudgetInput.Tag3Id);
                        objCmd = objDB.GetSqlStringCommand(sSQL);
                        Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));

                        // The committed total is re-read after the update above, and the shared
                        // qty and amt are overwritten with it.
                        sSQL = string.Format(@" Select Isnull(Sum(dQty),0) Qty , IsNull(Sum(dAmt),0) dAmt From tCore_CommittedBudget_{0} with (readuncommitted) 
                                                Where  iBaseTransId = {1}", iYearId, objBudgetInput.BaseTransId);
                        objCmd = objDB.GetSqlStringCommand(sSQL);
                        IDataReader objPreCommittedBudgetReader = objDB.ExecuteReader(objCmd);
                        while (objPreCommittedBudgetReader.Read())
                        {
                            qty = Convert.ToDecimal(objPreCommittedBudgetReader["Qty"]);
                            amt = Convert.ToDecimal(objPreCommittedBudgetReader["dAmt"]);
                        }
                        objPreCommittedBudgetReader.Close();
                        // Columns that already equal their totals, meaning fully consumed by an
                        // earlier close, are left as they are; only partly used values are
                        // recomputed.
                        sSQL = string.Format(@" Update  tCore_PreCommittedBudget_{0} 
                                                        Set dQtyUsed = Case when dQtyUsed<>dQty then 
                                                                    Case when {1} > dQty then dQty else {1} end else dQtyUsed end,
                                                            dAmtUsed = Case when dAmtUsed<>dAmt then 
                                                                        Case When {2} > ABS(dAmt) then -abs(dAmt) else -{2} end  else dAmtUsed end
                                                where    iTransId={3} and iAccountId ={4} and iProduct ={5} and iTag1 ={6} and iTag2 ={7} and iTag3 ={8}", iYearId,
                                                        qty, Math.Abs(amt), objBudgetInput.BaseTransId, objBudgetInput.AccountId, objBudgetInput.ProductId, objBudgetInput.Tag1Id, objBudgetInput.Tag2Id, objBudgetInput.Tag3Id);
                        objCmd = objDB.GetSqlStringCommand(sSQL);
                        Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));
                    }
                    else if (objBudgetInput.bOpenLink && (!objBudgetInput.bOpenCloseLinkManually))
                    {
                        // Automatic open rebuilds the base pre-committed row from all committed
                        // rows on the base.
                        sSQL = string.Format(@" Select Isnull(Sum(dQty),0) Qty , IsNull(Sum(dAmt),0) dAmt From tCore_CommittedBudget_{0} with (readuncommitted) 
                                                    Where  iBaseTransId = {1}", iYearId, objBudgetInput.BaseTransId);
                        objCmd = objDB.GetSqlStringCommand(sSQL);
                        IDataReader objCommittedBudgetReader = objDB.ExecuteReader(objCmd);
                        while (objCommittedBudgetReader.Read())
                        {
                            qty = Convert.ToDecimal(objCommittedBudgetReader["Qty"]);
                            amt = Convert.ToDecimal(objCommittedBudgetReader["dAmt"]);
                        }
                        objCommittedBudgetReader.Close();
                        // This update matches on iTransId only, not on account, product or tags,
                        // and uses the same caps as the pre-committed open link.
                        sSQL = string.Format(@" Update tCore_PreCommittedBudget_{0}
                                                       Set dQtyUsed = Case when dQty > {1} then {1} else dQty end,
                                                           dAmtUsed = Case when abs(dAmt) > {2} then -{2} else dAmt end  
                                                Where  iTransId = {3}", iYearId, qty, Math.Abs(amt), objBudgetInput.BaseTransId);
                        objCmd = objDB.GetSqlStringCommand(sSQL);
                        Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));
                    }
                }
                else if (objBudgetCheckingType == BudgetCheckingType.Spent)
                {
                    // Spent rows have no used columns; they hold only quantity, amount and the
                    // committed transaction they draw on.
                    sSQL = string.Format(@" Select Count(*) From tCore_SpentBudget_{0} with (readuncommitted) Where iTransId ={1}", iYearId, objBudgetInput.TransId);
                    objCmd = objDB.GetSqlStringCommand(sSQL);
                    if (Convert.ToInt32(objDB.ExecuteScalar(objCmd)) == 0)
                    {
                        // Only the statement text is chosen here; the single execute below runs
                        // either the insert or the update.
                        sSQL = string.Format(@" Insert Into tCore_SpentBudget_{0}
                                                                (iTransId,iBaseTransId,iAccountId,iProduct,iTag1,iTag2,iTag3,dQty,dAmt,bRejected) 
                                                                 Values({1},{2},{3},{4},{5},{6},{7},{8},{9},{10})", iYearId, objBudgetInput.TransId, objBudgetInput.BaseTransId, objBudgetInput.AccountId, objBudgetInput.ProductId, objBudgetInput.Tag1Id, objBudgetInput.Tag2Id, objBudgetInput.Tag3Id, objBudgetInput.Qty, objBudgetInput.Amount, objBudgetInput.bRejected ? 1 : 0);
                    }
                    else
                    {
                        // Editing a spent row may move it to another committed base; nothing here
                        // rewrites the previous base's usage.
                        sSQL = string.Format(@" Update tCore_SpentBudget_{0}
                                                       Set iAccountId = {1},iProduct ={2},iTag1 ={3},iTag2 ={4},iTag3 ={5},dQty ={6},dAmt={7} ,iBaseTransId = {9}
                                                Where  iTransId = {8}", iYearId, objBudgetInput.AccountId,
                                                    objBudgetInput.ProductId, objBudgetInput.Tag1Id, objBudgetInput.Tag2Id, objBudgetInput.Tag3Id, objBudgetInput.Qty, objBudgetInput.Amount, objBudgetInput.TransId, objBudgetInput.BaseTransId);
                    }
                    objCmd = objDB.GetSqlStringCommand(sSQL);
                    Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));
                    // This uses the same gating as the committed stage. With a base and no manual
                    // open or close, the total of all spent rows on the base becomes the base
                    // committed row's usage, matched on account, product and tags.
                    if (objBudgetInput.BaseTransId > 0)
                    {
                        if (!(objBudgetInput.bOpenCloseLinkManually &&
                            objBudgetInput.bCloseLink))
                        {
                            if (!(objBudgetInput.bOpenCloseLinkManually && objBudgetInput.bOpenLink))
                            {
                                sSQL = string.Format(@" Select Isnull(Sum(dQty),0) Qty , IsNull(Sum(dAmt),0) dAmt From tCore_SpentBudget_{0} with (readuncommitted) 
                                                Where  iBaseTransId = {1}", iYearId, objBudgetInput.BaseTransId);
                                objCmd = objDB.GetSqlStringCommand(sSQL);
                                // This read runs on the caller's transaction, so the spent row
                                // just written is included in the total.
                                IDataReader objPreCommittedBudgetReader = objDB.ExecuteReader(objCmd, objTrans);
                                while (objPreCommittedBudgetReader.Read())
                                {
                                    qty = Convert.ToDecimal(objPreCommittedBudgetReader["Qty"]);
                                    amt = Convert.ToDecimal(objPreCommittedBudgetReader["dAmt"]);
                                }
                                objPreCommittedBudgetReader.Close();
                                // Against committed dAmt -500, a spent total of 300 gives -300 and
                                // 700 keeps -500; quantity is capped at dQty.
                                sSQL = string.Format(@" Update  tCore_CommittedBudget_{0} 
                                                        Set dQtyUsed = Case when {1} > dQty then dQty else {1} end ,
                                                        dAmtUsed = Case When {2} > ABS(dAmt) then dAmt else -{2} end 
                                                where    iTransId = {3} and iAccountId = {4} and iProduct = {5} and iTag1 = {6} and iTag2 = {7} and iTag3 = {8}", iYearId,
                                                qty, Math.Abs(amt), objBudgetInput.BaseTransId, objBudgetInput.AccountId, objBudgetInput.ProductId, objBudgetInput.Tag1Id, objBudgetInput.Tag2Id, objBudgetInput.Tag3Id);
                                objCmd = objDB.GetSqlStringCommand(sSQL);
                                Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));
                            }
                        }
                    }
                    // An automatic close marks the base committed row fully consumed. It runs
                    // after the capped update, so full consumption wins.
                    if (!objBudgetInput.bOpenCloseLinkManually &&
                            objBudgetInput.bCloseLink)
                    {
                        sSQL = string.Format(@" Update tCore_CommittedBudget_{0}
                                                        Set dQtyUsed = dQty , dAmtUsed = dAmt  Where  iTransId = {1}", iYearId, objBudgetInput.BaseTransId);
                        objCmd = objDB.GetSqlStringCommand(sSQL);
                        Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));
                    }
                    else if (objBudgetInput.bOpenLink && (!objBudgetInput.bOpenCloseLinkManually))
                    {
                        // Automatic open rebuilds the base committed row from every spent row on
                        // the base, whatever account or tags they carry.
                        sSQL = string.Format(@" Select Isnull(Sum(dQty),0) Qty , IsNull(Sum(dAmt),0) dAmt From tCore_SpentBudget_{0} with (readuncommitted) 
                                                Where  iBaseTransId = {1}", iYearId, objBudgetInput.BaseTransId);
                        objCmd = objDB.GetSqlStringCommand(sSQL);
                        IDataReader objCommittedBudgetReader = objDB.ExecuteReader(objCmd);
                        while (objCommittedBudgetReader.Read())
                        {
                            qty = Convert.ToDecimal(objCommittedBudgetReader["Qty"]);
                            amt = Convert.ToDecimal(objCommittedBudgetReader["dAmt"]);
                        }
                        objCommittedBudgetReader.Close();
                        // Capped as elsewhere: with dQty 10, a spent quantity of 4 gives 4 and 12
                        // gives 10, and the amount is stored negative.
                        sSQL = string.Format(@" Update tCore_CommittedBudget_{0}
                                                       Set dQtyUsed = Case when dQty > {1} then {1} else dQty end,
                                                           dAmtUsed = Case when abs(dAmt) > {2} then -{2} else dAmt end  
                                                Where  iTransId = {3}", iYearId, qty, Math.Abs(amt), objBudgetInput.BaseTransId);
                        objCmd = objDB.GetSqlStringCommand(sSQL);
                        Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));
                    }
                }
                else if (objBudgetCheckingType == BudgetCheckingType.Return)
                {
                    // Return rows are only inserted or updated; no parent row's usage changes for
                    // this stage.
                    sSQL = string.Format(@" Select Count(*) From tCore_ReturnBudget_{0} with (readuncommitted) Where iTransId ={1}", iYearId, objBudgetInput.TransId);
                    objCmd = objDB.GetSqlStringCommand(sSQL);
                    if (Convert.ToInt32(objDB.ExecuteScalar(objCmd)) == 0)
                    {
                        sSQL = string.Format(@" Insert Into tCore_ReturnBudget_{0}
                                                                (iTransId,iBaseTransId,iAccountId,iProduct,iTag1,iTag2,iTag3,dQty,dAmt) 
                                                                 Values({1},{2},{3},{4},{5},{6},{7},{8},{9})", iYearId, objBudgetInput.TransId, objBudgetInput.BaseTransId, objBudgetInput.AccountId, objBudgetInput.ProductId, objBudgetInput.Tag1Id, objBudgetInput.Tag2Id, objBudgetInput.Tag3Id, objBudgetInput.Qty, objBudgetInput.Amount);
                    }
                    else
                    {
                        sSQL = string.Format(@" Update tCore_ReturnBudget_{0}
                                                       Set iAccountId = {1},iProduct ={2},iTag1 ={3},iTag2 ={4},iTag3 ={5},dQty ={6},dAmt={7} ,iBaseTransId = {9}
                                                Where  iTransId = {8}", iYearId, objBudgetInput.AccountId,
                                                    objBudgetInput.ProductId, objBudgetInput.Tag1Id, objBudgetInput.Tag2Id, objBudgetInput.Tag3Id, objBudgetInput.Qty, objBudgetInput.Amount, objBudgetInput.TransId, objBudgetInput.BaseTransId);
                    }
                    // One execute runs whichever statement was chosen above, on the caller's
                    // transaction.
                    objCmd = objDB.GetSqlStringCommand(sSQL);
                    Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));
                }
                // Reached once a covering budget was found and the chosen stage's statements have
                // run.
                return true;

                #endregion
            }
            catch (Exception)
            {
                // The statement logged is the one built most recently before the exception. The
                // method returns false without rolling back, because the transaction belongs to
                // the caller.
                FConvert.LogFile("SaveBudgetQuery.log", string.Format("{0} - {1} ", "Budget-", sSQL));
                return false;
            }
        }

        #endregion


    }
}
