/*
 * Stores and reads the customer accounts assigned to a bank account for PDC discounting, and
 * breaks a workflow's voucher-type link graph into start-to-end chains. Every query runs as a
 * parameterized command on m_db, which is fetched for the company only while it is still null.
 * Errors come back as a message instead of being thrown. The chain analysis fills lstFromTo and
 * lstTo, picks the start edges and hands each one to CreateLantebexTree, which walks depth-first
 * through the shared LstOrignal, mFlag and LstFinalFlows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreMasters.DataStructs;
using Focus.DatabaseFactory;

namespace Focus.CoreMasters.BL
{
    public partial class WorkFlow : IWorkFlow
    {        
        bool bWriteLog = Common.DataStructs.FConvert.ContainsLog();
        /// <summary>
        /// Sends one batch with one insert per array element. SET XACT_ABORT ON inside the explicit
        /// transaction makes a failing insert roll back the whole batch. Returns true only for a
        /// positive affected-row count. An empty array sends just begin and commit, inserts nothing
        /// and returns false.
        /// </summary>
        public bool SaveAssignPDCDiscount1(int BankAccountId, PDCCustomerDiscount[] arrPDCCustomerDiscount, ref string strErrorMessage, int iCompanyId)
        {
            DbCommand idbCmd = null;
            string strSqlQuery = string.Empty;            
            try
            {                
                if (null == m_db)
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                strSqlQuery = "set xact_abort on; begin tran; ";
                for (int i = 0; i < arrPDCCustomerDiscount.Length; i++)
                {
                    // Parameter names carry the element index so each row gets its own pair. For
                    // two entries the batch uses @CustomerAccountId0, @CustomerLimit0,
                    // @CustomerAccountId1 and @CustomerLimit1, and all rows share @BankAccountId.
                    strSqlQuery += string.Format("insert into tCore_AssignPDCDiscountDetails values (@BankAccountId,@CustomerAccountId{0},@CustomerLimit{0})", i);
                }
                strSqlQuery += " commit tran;";
                idbCmd = m_db.GetSqlStringCommand(strSqlQuery);
                m_db.AddInParameter(idbCmd, "@BankAccountId", DbType.Int32, BankAccountId);
                for (int i = 0; i < arrPDCCustomerDiscount.Length; i++)
                {
                    m_db.AddInParameter(idbCmd, "@CustomerAccountId" + i, DbType.Int32, arrPDCCustomerDiscount[i].CustomerAccountId);
                    m_db.AddInParameter(idbCmd, "@CustomerLimit" + i, DbType.Decimal, arrPDCCustomerDiscount[i].CustomerLimit);
                }
                int iRetVal = Convert.ToInt32(m_db.ExecuteNonQuery(idbCmd));
                if (iRetVal > 0 && iRetVal != -1)
                {
                    strErrorMessage = "";
                    return true;
                }
                else
                {
                    strErrorMessage = "Record Cant be inserted";
                    return false;
                }
            }
            catch (Exception ex)
            {
                strErrorMessage = ex.Message;
                return false;
            }
            finally
            {
                if (idbCmd != null && idbCmd.Connection != null && idbCmd.Connection.State == ConnectionState.Open)
                {
                    idbCmd.Connection.Close();
                }
            }
        }
        /// <summary>
        /// Joins each assignment row to the account master, so every row carries the bank account's
        /// PDC discounted account. Returns an empty array when nothing is assigned, and null with
        /// the message set on any error.
        /// </summary>
        public PDCCustomerDiscount[] GetAssignPDCDiscount(int BankAccountId, ref string strErrorMessage, int iCompanyId)
        {
            DbCommand idbCmd = null;
            string strSqlQuery = string.Empty;
            List<PDCCustomerDiscount> lstPdcCustomerDiscount = new List<PDCCustomerDiscount>();
            try
            {
                if (null == m_db)
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                strSqlQuery = "";                
                strSqlQuery = @"
                select  a.iBankActId, a.iCustomerActId, a.fLimit, a.bDontAllowCustomerLimit, t.iPDCDiscountedAC from muCore_Account t join
                 tCore_AssignPDCDiscountDetails a on t.iMasterId = a.iBankActId
                 where a.iBankActId=@BankAccountId
                 ";
                idbCmd = m_db.GetSqlStringCommand(strSqlQuery);
                m_db.AddInParameter(idbCmd, "@BankAccountId", DbType.Int32, BankAccountId);
                PDCCustomerDiscount objPdcCustomerDiscount;
                IDataReader dr = m_db.ExecuteReader(idbCmd);
                while (dr.Read())
                {
                    objPdcCustomerDiscount = new PDCCustomerDiscount();
                    objPdcCustomerDiscount.BankAccountId = Convert.ToInt32(dr["iBankActId"]);
                    objPdcCustomerDiscount.CustomerAccountId = Convert.ToInt32(dr["iCustomerActId"]);
                    objPdcCustomerDiscount.CustomerLimit = Convert.ToDecimal(dr["flimit"]);
                    // The direct cast and the Convert calls throw on a database NULL, so one NULL
                    // in these columns makes the whole call return null.
                    objPdcCustomerDiscount.dontAllowCustomerLimit = (bool)dr["bDontAllowCustomerLimit"];
                    objPdcCustomerDiscount.DiscountedAC = Convert.ToInt32(dr["iPDCDiscountedAC"]);
                    lstPdcCustomerDiscount.Add(objPdcCustomerDiscount);
                }
                dr.Close();
                return lstPdcCustomerDiscount.ToArray();
            }
            catch (Exception ex)
            {
                strErrorMessage =ex.Message;
                return null;
            }
            finally
            {
                if (idbCmd != null && idbCmd.Connection != null && idbCmd.Connection.State == ConnectionState.Open)
                {
                    idbCmd.Connection.Close();
                }
            }
        }
        /// <summary>
        /// Returns one LinkChain per path found from a start voucher type to one with no further
        /// links, numbered from 1. It returns null on error.
        /// </summary>
        public LinkChain[] GetLinkChainAnalysisFlows(int iWorkflowId, ref string strErrorMessage, int iCompanyId)
        {
            DbCommand idbCmd = null;
            // These lists and LstFinalFlows are rebuilt on each call, so edges from an earlier
            // workflow are not reused.
            lstFromTo = new List<IdNamePair1>();
            lstTo = new List<IdNamePair1>();
            List<Linkflows> objLstLinkflows = null;
            List<LinkChain> objLstLinkchain = new List<LinkChain>();
            try
            {
                if (null == m_db)
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);

                // Each row is one link edge. Column 0 is the source voucher type, 1 the target, 2
                // the target's name and 3 the source's name.
                String strSqlQuery = @"
                    select distinct  FL.iVoucherType iParent,TL.iVoucherType iMasterId,TV.sName, FV.sName from mCore_LinkPath_0 LP
                    join mCore_LinkNodes_0 FL on FL.iLinkId = LP.iFromLinkId
                    join mCore_LinkNodes_0 TL on TL.iLinkId = LP.iToLinkId
                    join cCore_Vouchers_0 FV on FV.iVoucherType = FL.iVoucherType
                    join cCore_Vouchers_0 TV on TV.iVoucherType = TL.iVoucherType
                    where iWorkFlowId = @WorkflowId";
                idbCmd = m_db.GetSqlStringCommand(strSqlQuery);
                m_db.AddInParameter(idbCmd, "@WorkflowId", DbType.Int32, iWorkflowId);

                IDataReader dr = m_db.ExecuteReader(idbCmd);
                while (dr.Read())
                {
                    lstTo.Add(new IdNamePair1 { ID = Convert.ToInt32(dr[1]) });
                    lstFromTo.Add(new IdNamePair1 { ID = Convert.ToInt32(dr[0]), Tag = Convert.ToInt32(dr[1]), FName = Convert.ToString(dr[3]), TName = Convert.ToString(dr[2]) });
                }
                dr.Close();
                LstFinalFlows = new List<IdNamePair1[]>();
                // A start is a voucher type that appears as a source but never as a target. With
                // edges 1 to 2, 2 to 3 and 1 to 4, the sources are {1, 2} and the targets {2, 3,
                // 4}. So only 1 starts, and arrData holds the edges 1 to 2 and 1 to 4.
                int[] arrOnlyToLink = lstFromTo.Select(p => p.ID).Distinct().ToArray().Except(lstTo.Select(p => p.ID).ToArray()).ToArray();
                IdNamePair1[] arrData = lstFromTo.Where(p => arrOnlyToLink.Contains(p.ID)).ToArray();
                for (int i = 0; i < arrData.Length; i++)
                {
                    // Must be false at each start. A true flag would make the first loop pass read
                    // arrData[-1].
                    mFlag = false;
                    CreateLantebexTree(arrData[i]);
                }
                for (int i = 0; i < LstFinalFlows.Count; i++)
                {
                    objLstLinkflows = new List<Linkflows>();
                    int ii = 0;
                    foreach (IdNamePair1 item in LstFinalFlows[i])
                    {
                        // FlowSeq numbers the edges inside a chain and Sequence numbers the chain
                        // itself, both from 1.
                        objLstLinkflows.Add(new Linkflows { FlowSeq = ii + 1, Sequence = i + 1, ToFrom = item.ID, ToLink = item.Tag, FromVoucherName = item.FName, ToVoucherName = item.TName });
                        ii++;
                    }
                    objLstLinkchain.Add(new LinkChain { Sequence = i + 1, Flows = objLstLinkflows.ToArray() });
                }
            }            
            catch (Exception ex)
            {
                strErrorMessage = ex.Message;
                return null;
            }
            finally
            {
                if (idbCmd != null && idbCmd.Connection != null && idbCmd.Connection.State == ConnectionState.Open)
                {
                    idbCmd.Connection.Close();
                }
            }
            return objLstLinkchain.ToArray();
        }

        // Forward Flow Check
        private List<IdNamePair1> lstTo = new List<IdNamePair1>();
        private List<IdNamePair1> lstFromTo = new List<IdNamePair1>();
        /// <summary>
        /// Holds the edges of the path being walked. It is cleared each time a path ends.
        /// </summary>
        private List<IdNamePair1> LstOrignal = new List<IdNamePair1>();
        private List<IdNamePair1[]> LstFinalFlows = new List<IdNamePair1[]>();
        /// <summary>
        /// Adds the edge to the current path, then follows each edge leaving its target that is not
        /// already on the path. When none remain, it stores the path, clears it and sets mFlag.
        /// </summary>
        public void CreateLantebexTree(IdNamePair1 iChildId)
        {
            List<IdNamePair1> arrData = new List<IdNamePair1>();
            LstOrignal.Add(iChildId);
            arrData = lstFromTo.Where(p => p.ID == iChildId.Tag && !LstOrignal.Contains(p)).ToList();
            if (arrData.Count == 0)
            {
                LstFinalFlows.Add(LstOrignal.ToArray());
                LstOrignal.Clear();
                mFlag = true;
                return;
            }
            else
            {
                for (int i = 0; i < arrData.Count; i++)
                {
                    if (mFlag == true)
                    {
                        // Restores the prefix after a sibling branch has ended and cleared the
                        // path. With edges 1 to 2, 2 to 3 and 2 to 5, the walk stores the path
                        // 1-2, 2-3 and clears it. It then puts 1-2 back before following 2 to 5.
                        LstOrignal.AddRange(arrData[i - 1].Reverse);
                        mFlag = false;
                    }
                    // Saves the path leading up to this edge so that a later sibling can restore
                    // it.
                    arrData[i].Reverse = new List<IdNamePair1>();
                    arrData[i].Reverse.AddRange(LstOrignal);
                    CreateLantebexTree(arrData[i]);
                }
            }
        }
    }
}
