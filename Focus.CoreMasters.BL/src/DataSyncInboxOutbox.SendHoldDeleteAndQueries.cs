/*
 * Manages the outbox side of inter-company data sync. It sends selected inbox/outbox rows to
 * mapped companies, holds, releases or rejects them, builds and reads outbox listing queries, and
 * expands a user's role masters. The sync rows live in year-suffixed tables named
 * tCore_InboxOutbox_{year}. Callers pass IdNamePair lists where ID is the year id and Name is the
 * inbox/outbox id, so the public methods group ids by year and run one statement per table. Every
 * id list goes through ToSafeIdList before being formatted into SQL, and after each update the
 * public methods reload the listing through GetOutboxTransactions so the caller gets the refreshed
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using System.Data.Common;
using Focus.DatabaseFactory;

namespace Focus.CoreMasters.BL
{
    using Transactions = Focus.CoreMasters.DataStructs.Transactions;
    public partial class DataSyncInboxOutbox : IDataSyncInboxOutbox
    {
        //1.Send Transaction to Mapped company 
        public Transactions[] SendTransactionToMapComp(int iCompanyId, int iDestCompanyId, int iUserId, List<IdNamePair> lstInbxOutbxAndYearIds, string strSearchText, SortColumns eSortColumn, ref int iErrorNo, ref string strErrorMsg)
        {
            // The shared objDB field is pointed at the caller's company database; each public
            // method here reassigns it on entry, and so does GetVoucherHeaderData.
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection tConn = null;
            string query = string.Empty;
            string strInbxOtbxIds = string.Empty;

            List<int> lstYearIds = new List<int>();

            // Each pair carries the year id in ID and an inbox/outbox id in Name, so the distinct
            // year ids decide which year-suffixed tables are queried.
            lstYearIds = lstInbxOutbxAndYearIds.Select(p => p.ID).ToList();

            //getting distinct YearIds
            lstYearIds = lstYearIds.Distinct().ToList();

            List<IOVoucherHeader> lstHeaders = new List<IOVoucherHeader>();
            List<Transactions> lstTran = new List<Transactions>();
            string str = string.Empty;
            try
            {
                for (int i = 0; i < lstYearIds.Count(); i++)
                {
                    // Cleared per year so headers read from one year's table are not sent again
                    // while the next year is processed.
                    lstHeaders.Clear();
                    // Joins the Name values belonging to this year and keeps only numeric ones;
                    // e.g. pairs (3,"10"), (3,"11"), (4,"12") give "10,11" for year 3 and "12" for
                    // year 4.
                    strInbxOtbxIds = ToSafeIdList(string.Join(",", lstInbxOutbxAndYearIds.Where(q => q.ID == lstYearIds[i]).Select(p => p.Name)));

                    // Only rows whose iStatus is 1 are picked up; ids in the list with any other
                    // status are skipped without an error.
                    str = string.Format(@"
                    select iInboxOutboxId, iCompanyId, iCurrentHeaderId, iMapHeaderId, tCore_InboxOutbox_{0}.iCreatedDate,
                    iStatus from tCore_InboxOutbox_{0}
                    where  iStatus=1 and iInboxOutboxId in ({1})", lstYearIds[i], strInbxOtbxIds);

                    tConn = objDB.CreateConnection();
                    IDataReader drReader = objDB.ExecuteReader(CommandType.Text, str);
                    while (drReader.Read())
                    {
                        IOVoucherHeader iohdr = new IOVoucherHeader
                        {
                            InboxOutboxId = Convert.ToInt32(drReader["iInboxOutboxId"]),
                            CompanyId = Convert.ToInt32(drReader["iCompanyId"]),
                            CurrentVchrHeaderId = Convert.ToInt32(drReader["iCurrentHeaderId"]),
                            MapVchrHeaderId = Convert.ToInt32(drReader["iMapHeaderId"]),
                            CreatedDate = Convert.ToInt32(drReader["iCreatedDate"]),
                            Status = (int)Convert.ToInt16(drReader["iStatus"])
                        };
                        lstHeaders.Add(iohdr);
                    }
                    drReader.Close();
                    tConn.Close();

                    int iCurrentCompyYrId = FConvert.GetYearId(iCompanyId);
                    // Shifts the company id by the distance between the current year and the row's
                    // year; e.g. iCompanyId 205, current year id 5 and row year 3 give 205 - (5 -
                    // 3) = 203.
                    int iTargetCmpId = iCompanyId - (iCurrentCompyYrId - lstYearIds[i]);
                    //Insert Transaction into mapped company
                    for (int j = 0; j < lstHeaders.Count; j++)
                    {

                        // The header's own CompanyId is passed as the database to write to, and
                        // iTargetCmpId becomes the iCompanyId stored in that row. A positive
                        // return (new or existing row id) marks the source row Sent; -1 leaves its
                        // status unchanged.
                        if (InsertToMappedCompanyIO(iTargetCmpId, lstHeaders[j].CompanyId, lstHeaders[j]) > 0)
                        {
                            UpdateIOStatus(iTargetCmpId, lstHeaders[j].InboxOutboxId, InboxOutboxStatus.Sent);
                        }
                    }
                }

                //Getting the data after INSERT/UPDATE
                lstTran = GetOutboxTransactions(iCompanyId, iDestCompanyId, iUserId, InboxOutboxStatus.Pending, (int)TransactionType.Normal, strSearchText, eSortColumn, ref iErrorNo, ref strErrorMsg).ToList();
                if (iErrorNo >= 0)
                    return lstTran.ToArray();
                else
                    return null;
            }
            catch (Exception ex)
            {
                // An exception ends the whole batch, but inserts committed by
                // InsertToMappedCompanyIO in earlier iterations are not rolled back.
                iErrorNo = -1;
                strErrorMsg = ex.Message.ToString();
                return null;
            }
        }

        //InsertVchrdetails
        private int InsertVchrDtlsToMappedCompany(int iSourceCompanyId, int iTargetCompanyId, IOVoucherHeader objVchrHeader)
        {
            DbConnection tConn = null;
            DbTransaction tTrans = null;
            // Uses a database object local to this method for the target company, so the shared
            // objDB field is left as it was.
            Database objMappedDB = DatabaseWrapper.GetDatabase(iTargetCompanyId);
            try
            {
                int iInboxOutboxId = 0;
                string str = string.Empty;
                string query = string.Empty;

                tConn = objMappedDB.CreateConnection();

                tConn.Open();
                // The existence check and the insert or update run in one ReadCommitted
                // transaction on this connection.
                tTrans = tConn.BeginTransaction(IsolationLevel.ReadCommitted);

                // There are three outcomes. With no row for this source company and map header, it
                // inserts one with iCurrentHeaderId 0 and status 0 and returns the new identity.
                // If a row with a current header and InboxOutboxError status exists, it resets the
                // status to 0 and returns that id. Otherwise it returns -2. The status filter
                // after the final select sits inside an SQL comment, so that select ignores
                // status.
                str = string.Format(@"  
                    
                    if not exists (select * from tCore_InboxOutbox_{0} where iCompanyId={1} and iMapHeaderId={3})               
                    begin              
                        insert into tCore_InboxOutbox_{0} (iCompanyId,iCurrentHeaderId,iMapHeaderId,iCreatedDate,iStatus,bError)
                        values({1}, {2}, {3}, {4},{5},0); select SCOPE_IDENTITY() iInboxOutboxId
                    end
                    else
                    Begin
                        if exists (select iInboxOutboxId from tCore_InboxOutbox_{0} where iCompanyId = {1} and iMapHeaderId = {3} and iCurrentHeaderId > 0 and iStatus = {6})
                        begin
                            update tCore_InboxOutbox_{0} set iStatus = {5} where iCompanyId = {1} and iMapHeaderId = {3}
	                        select iInboxOutboxId from tCore_InboxOutbox_{0} where iCompanyId = {1} and iMapHeaderId = {3} and iCurrentHeaderId > 0 --and iStatus = {6};
                        end
                        else
                        begin
	                        select -2 iInboxOutboxId;
                        end
                    End;
                    ", FConvert.GetYearId(iTargetCompanyId)
                     , iSourceCompanyId, 0, objVchrHeader.CurrentVchrHeaderId, objVchrHeader.CreatedDate, 0, (int)InboxOutboxStatus.InboxOutboxError);

                // If several rows are returned, the loop keeps the last id read.
                IDataReader drReader = objMappedDB.ExecuteReader(tTrans, CommandType.Text, str);
                while (drReader.Read())
                {
                    iInboxOutboxId = Convert.ToInt32(drReader["iInboxOutboxId"]);
                }
                drReader.Close();

                tTrans.Commit();

                return iInboxOutboxId;
            }
            catch (Exception e1)
            {
                // Any failure rolls back and returns -1, so callers can tell an exception (-1)
                // from an existing entry (-2) and a row id (positive).
                tTrans.Rollback();
                return -1;
            }
            finally
            {
                // Closes the connection whether the transaction was committed or rolled back.
                if (tConn.State == ConnectionState.Open)
                {
                    tConn.Close();
                }
            }
        }

        //InsertIO
        private int InsertToMappedCompanyIO(int iSourceCompanyId, int iTargetCompanyId, IOVoucherHeader objVchrHeader)
        {
            DbConnection tConn = null;
            DbTransaction tTrans = null;
            // Opens the database of iTargetCompanyId; in SendTransactionToMapComp that is the
            // header's CompanyId.
            Database objMappedDB = DatabaseWrapper.GetDatabase(iTargetCompanyId);
            try
            {

                int iInboxOutboxId = 0;
                string str = string.Empty;
                string query = string.Empty;

                tConn = objMappedDB.CreateConnection();

                tConn.Open();
                tTrans = tConn.BeginTransaction(IsolationLevel.ReadCommitted);

                // Rows with iStatus 8 are ignored in every branch. With no other row, it inserts
                // one with iCurrentHeaderId 0 and status 0 and returns the identity. Otherwise, if
                // an InboxOutboxError row with a current header exists, every non-8 row for the
                // pair is reset to status 0. In both cases the existing id is returned, so an
                // entry already present counts as a positive result for the caller.
                str = string.Format(@"  
                    
                    if not exists (select * from tCore_InboxOutbox_{0} where iCompanyId={1} and iMapHeaderId={3} and iStatus <>8)               
                    begin              
                        insert into tCore_InboxOutbox_{0} (iCompanyId,iCurrentHeaderId,iMapHeaderId,iCreatedDate,iStatus,bError)
                        values({1}, {2}, {3}, {4},{5},0); select SCOPE_IDENTITY() iInboxOutboxId
                    end
                    else
                    Begin
                        if exists (select iInboxOutboxId from tCore_InboxOutbox_{0} where iCompanyId = {1} and iMapHeaderId = {3} and iCurrentHeaderId > 0 and iStatus = {6})
                        begin
	                        update tCore_InboxOutbox_{0} set iStatus = {5} where iCompanyId = {1} and iMapHeaderId = {3} and iStatus<>8;
                        end  
                        select iInboxOutboxId from tCore_InboxOutbox_{0} where iCompanyId = {1} and iMapHeaderId = {3} and iStatus<>8;                      
                    End;
                    ", FConvert.GetYearId(iTargetCompanyId)
                     , iSourceCompanyId, 0, objVchrHeader.CurrentVchrHeaderId, objVchrHeader.CreatedDate, 0, (int)InboxOutboxStatus.InboxOutboxError);

                IDataReader drReader = objMappedDB.ExecuteReader(tTrans, CommandType.Text, str);
                while (drReader.Read())
                {
                    // With more than one non-8 row for the same company and map header, the id of
                    // the last row read is returned.
                    iInboxOutboxId = Convert.ToInt32(drReader["iInboxOutboxId"]);
                }
                drReader.Close();

                tTrans.Commit();

                return iInboxOutboxId;
            }
            catch (Exception e1)
            {
                // An exception rolls back the transaction and returns -1, which
                // SendTransactionToMapComp treats as not sent.
                tTrans.Rollback();
                return -1;
            }
            finally
            {
                if (tConn.State == ConnectionState.Open)
                {
                    tConn.Close();
                }
            }
        }

        //2.Hold/UnHold Transaction
        public Transactions[] HoldUnholdOutboxTransactions1(int iCompanyId, int iDestCompanyId, string strInbxOtbxIds, bool bIsHold, ref int iErrorNo, ref string sErrorMsg)
        {
            // Single-year variant: all ids are assumed to be in the table of iCompanyId's current
            // year.
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection tConn = null;
            List<Transactions> lstTran = new List<Transactions>();

            try
            {
                tConn = objDB.CreateConnection();
                tConn.Open();

                // Hold sets Held and release sets Pending; the ids are filtered to numbers before
                // being placed in the IN list.
                string str = string.Format(@"update tCore_InboxOutbox_{2} set iStatus={0} where 
                iInboxOutboxId in ({1})", (bIsHold == true ? (int)InboxOutboxStatus.Held : (int)InboxOutboxStatus.Pending), ToSafeIdList(strInbxOtbxIds), FConvert.GetYearId(iCompanyId));

                objDB.ExecuteNonQuery(CommandType.Text, str);

                // The reload lists both Pending and Held rows for the destination company, using
                // the query text built by GetQueryForOutboxVoucherHeader.
                string strOutboxQuery = GetQueryForOutboxVoucherHeader(string.Format(@"{0},{1}", (int)InboxOutboxStatus.Pending, (int)InboxOutboxStatus.Held), iCompanyId, iDestCompanyId);
                IDataReader drReader = objDB.ExecuteReader(CommandType.Text, strOutboxQuery);

                while (drReader.Read())
                {
                    // Rate is read through Convert.ToInt32, so a fractional rate is rounded to an
                    // integer.
                    Transactions oitem = new Transactions
                    {
                        IsChecked = false,
                        InboxOutboxId = Convert.ToInt32(drReader["InboxOutboxId"]),
                        HeaderId = Convert.ToInt32(drReader["VoucherId"]),
                        VoucherNo = drReader["VoucherNo"].ToString(),
                        VoucherType = drReader["VoucherType"].ToString(),
                        Date = Convert.ToInt32(drReader["Date"]),
                        Product = drReader["Product"].ToString(),
                        Quantity = Convert.ToDecimal(drReader["Quantity"]),
                        Rate = Convert.ToInt32(drReader["Rate"]),
                        CreditAccount = drReader["CreditAccount"].ToString(),
                        DebitAccount = drReader["DebitAccount"].ToString(),
                        More = "more..",
                        Status = Convert.ToInt32(drReader["Status"])
                    };


                    lstTran.Add(oitem);
                }

                drReader.Close();
                tConn.Close();

                // The error fields are reset only on success; the catch path sets -1 and the
                // exception message.
                iErrorNo = 0;
                sErrorMsg = "";

                return lstTran.ToArray();
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                sErrorMsg = ex.Message.ToString();
                return null;
            }
        }
        /// <summary>
        /// Multi-year variant: ids are grouped by the year id in each pair and updated in that
        /// year's table, then the listing is reloaded with search and sort.
        /// </summary>
        public Transactions[] HoldUnholdOutboxTransactions(int iCompanyId, int iDestCompanyId, int iUserId, List<IdNamePair> lstIOAndYearIds, bool bIsHold, string strSearchText, SortColumns eSortColumn, ref int iErrorNo, ref string sErrorMsg)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            List<Transactions> lstTransactions = new List<Transactions>();
            string strInbxOtbxIds = "";

            //getting YearIds
            List<int> lstYearIds = new List<int>();

            lstYearIds = lstIOAndYearIds.Select(p => p.ID).ToList();

            //getting distinct YearIds
            lstYearIds = lstYearIds.Distinct().ToList();
            try
            {
                using (DbConnection tConn = objDB.CreateConnection()) tConn.Open();
                //loop on each year used to update IO as per yearId
                for (int i = 0; i < lstYearIds.Count(); i++)
                {
                    // Same per-year grouping and numeric filtering as in SendTransactionToMapComp.
                    strInbxOtbxIds = ToSafeIdList(string.Join(",", lstIOAndYearIds.Where(q => q.ID == lstYearIds[i]).Select(p => p.Name)));

                    string str = string.Format(@"update tCore_InboxOutbox_{2} set iStatus={0} where 
                iInboxOutboxId in ({1})", (bIsHold == true ? (int)InboxOutboxStatus.Held : (int)InboxOutboxStatus.Pending), strInbxOtbxIds, lstYearIds[i]);

                    objDB.ExecuteNonQuery(CommandType.Text, str);
                }

                // After holding, the still Pending rows are returned; after releasing, the still
                // Held rows are returned.
                return GetOutboxTransactions(iCompanyId, iDestCompanyId, iUserId, (bIsHold == true ? InboxOutboxStatus.Pending : InboxOutboxStatus.Held), (int)TransactionType.Normal, strSearchText, eSortColumn, ref iErrorNo, ref sErrorMsg).ToList().ToArray();
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                sErrorMsg = ex.Message.ToString();
                return null;
            }
        }


        //3.Delete Rejected Transactions
        public Transactions[] DeleteRejectedTransactions(int iCompanyId, int iDestCompanyId, int iUserId, string strInbxOtbxIds, InboxOutboxStatus eIOStatus, string strSearchText, SortColumns eSortColumn, ref int iErrorNo, ref string sErrorMsg)
        {
            // Rows are not removed; their status is set to Rejected in the table of iCompanyId's
            // current year.
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            List<Transactions> lstTransactions = new List<Transactions>();
            try
            {
                using (DbConnection tConn = objDB.CreateConnection()) tConn.Open();

                string str = string.Format(@"update tCore_InboxOutbox_{2} set iStatus={0} where 
                iInboxOutboxId in ({1})", (int)InboxOutboxStatus.Rejected, ToSafeIdList(strInbxOtbxIds), FConvert.GetYearId(iCompanyId));

                objDB.ExecuteNonQuery(CommandType.Text, str);


                // The reload uses the status the caller passes in eIOStatus, not Rejected.
                lstTransactions = GetOutboxTransactions(iCompanyId, iDestCompanyId, iUserId, eIOStatus, (int)TransactionType.Normal, strSearchText, eSortColumn, ref iErrorNo, ref sErrorMsg).ToList();
                return lstTransactions.ToArray();
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                sErrorMsg = ex.Message.ToString();
                return null;
            }
        }

        //*Get Role Masters
        public List<IdNamePair> RoleMasters(int UserId, string strActionTypeFilter, Database objDb, int iCompId)
        {
            #region Get RoleMasters
            int j = 0;
            int k = 0;
            string strQuery = null;
            List<string> lstEmployee = null;
            List<IdNamePair> lstRolemstrs = null;
            List<IdNamePair> lstMergedRolemstrs = null;

            DbCommand cmdCmd = null;
            IDataReader drRead = null;
            // Only users with an id above 1 are looked up; for any other id the method returns
            // null, because lstMergedRolemstrs is never created.
            if (UserId > 1)
            {
                // The first column joins 'vr', the module, '_' and the master name, and is aliased
                // sMasterName; the recursive query below uses it as the table to read.
                strQuery = string.Format(@"SELECT 'vr'+sModule+'_'+sMasterName[sMasterName],iMasterId,cCore_MasterDef.iMasterTypeId FROM 
                mSec_RolesMasters
                JOIN mSec_RoleHeader ON mSec_RolesMasters.iRoleId = mSec_RoleHeader.iRoleId
                JOIN mSec_Users_Roles ON mSec_Users_Roles.iERPRole =  mSec_RoleHeader.iRoleId
                JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = mSec_RolesMasters.iMasterTypeId
                WHERE iUserId = {0}", UserId);

                if (!string.IsNullOrEmpty(strActionTypeFilter))
                {
                    // The optional iType filter is reduced to numeric ids before being appended.
                    strQuery += string.Format(" AND iType IN ({0})", ToSafeIdList(strActionTypeFilter));
                }

                cmdCmd = objDb.GetSqlStringCommand(strQuery);

                drRead = objDb.ExecuteReader(cmdCmd);
                lstMergedRolemstrs = new List<IdNamePair>();

                lstRolemstrs = new List<IdNamePair>();

                while (drRead.Read())
                {
                    // Each row becomes ID = granted master id, Name = the built table name, Tag =
                    // master type id.
                    lstRolemstrs.Add(new IdNamePair(
                        Convert.ToInt32(drRead["iMasterId"])
                      , Convert.ToString(drRead["sMasterName"])
                      , Convert.ToInt32(drRead["iMasterTypeId"])));
                }

                drRead.Close();

                for (j = 0; j < lstRolemstrs.Count; j++)
                {
                    strQuery = string.Format(
                        @"SELECT iFieldId FROM cCore_MasterFields 
                        WHERE 
                        iTableId IN
                        (
	                        SELECT iTableId
	                        FROM cCore_MasterTables 
	                        JOIN cCore_MasterTabs ON cCore_MasterTabs.iTabId = cCore_MasterTables.iTabId
	                        JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = cCore_MasterTabs.iMasterId
	                        WHERE  cCore_MasterDef.iMasterTypeId = {0}
	                        AND bMainTable = 1
                        ) 
                        and sFieldName = 'sName'",
                        lstRolemstrs[j].Tag);


                    cmdCmd = objDb.GetSqlStringCommand(strQuery);

                    // Starts at the granted master with iTreeId 0, follows iParentId links
                    // downward, and keeps only rows with bGroup 0, so a granted group expands to
                    // its leaf masters.
                    strQuery = string.Format(
                        @"WITH RecursionCTE (iMasterId, iParentId, bGroup)  AS  
                    (   SELECT iMasterId, iParentId, bGroup
                        FROM {0}
                        WHERE iMasterId = {1} AND iTreeId = 0
                        UNION ALL  
                        SELECT R1.iMasterId, R1.iParentId, R1.bGroup
                        FROM {0} AS R1
                        JOIN RecursionCTE AS R2 ON R1.iParentId = R2.iMasterId
                    )SELECT iMasterId  FROM RecursionCTE WHERE bGroup = 0 ", lstRolemstrs[j].Name, lstRolemstrs[j].ID);

                    cmdCmd = objDb.GetSqlStringCommand(strQuery);

                    drRead = objDb.ExecuteReader(cmdCmd);
                    lstEmployee = new List<string>();
                    while (drRead.Read())
                    {
                        lstEmployee.Add(Convert.ToString(drRead["iMasterId"]));
                    }

                    drRead.Close();

                    // If the walk finds no leaf, the granted master id itself is used.
                    if (lstEmployee.Count == 0)
                    {
                        lstEmployee.Add(lstRolemstrs[j].ID.ToString());
                    }
                    // ID is replaced by the master type id held in Tag, so entries are merged by
                    // type from here on.
                    lstRolemstrs[j].ID = Convert.ToInt32(lstRolemstrs[j].Tag);
                    // Example: master type 7 granted via master 10 (leaves 11, 12) and master 20
                    // (no leaves) ends as one entry with ID 7 and Tag "11,12,20".
                    for (k = 0; k < lstMergedRolemstrs.Count; k++)
                    {
                        if (lstMergedRolemstrs[k].ID == lstRolemstrs[j].ID)
                        {
                            lstMergedRolemstrs[k].Tag = string.Format("{0},{1}", lstMergedRolemstrs[k].Tag, string.Join(",", lstEmployee.ToArray()));
                            break;
                        }
                    }
                    // k equals the count only when the search ran without a break, meaning no
                    // entry for this type exists yet.
                    if (k >= lstMergedRolemstrs.Count)
                    {
                        lstMergedRolemstrs.Add(
                            new IdNamePair(lstRolemstrs[j].ID, lstRolemstrs[j].Name,
                            (object)string.Join(",", lstEmployee.ToArray())));
                    }
                }
            }
            #endregion

            // Null when UserId is 1 or less, otherwise one entry per master type.
            return lstMergedRolemstrs;
        }

        //Get Query for Header
        private string GetQueryForOutboxVoucherHeader(string strIOStatusIds, int iCompanyId, int iDestCompanyId)
        {
            // {0} is iCompanyId's year id, {1} the status list and {2} the destination company.
            // Matching rows are ranked so the loop visits each; with none, @MinRank and @MaxRank
            // are NULL, the loop is skipped and the result is empty. Each voucher adds a single
            // data line (top 1), only while its row's status is not 8. The debit account is iCode
            // when mAmount1 <= 0, else iBookNo; credit applies the same test to mAmount2. Accounts
            // and products with iStatus 5 are left out by the join conditions.
            return string.Format(
            @"
            create table #VoucherHdr (iVoucherId int, iCode int, iBookNo int, sProduct varchar(256), 
            fQuantity decimal, mRate money,mAmount1 money,mAmount2 money, iInboxOutboxId int)
            create table #InboxOutboxIds(iInboxOutboxId int, iVoucherId int, iRank int)
            insert into #InboxOutboxIds
            select iInboxOutboxId, iCurrentHeaderId, ROW_NUMBER() over( order by iInboxOutboxId) as Rank from tCore_InboxOutbox_{0} 
            where iStatus in ({1}) and iCompanyId = {2}
            declare @MinRank as int 
            declare @MaxRank as int 
            declare @InboxOutboxId as int
            declare @VoucherId as int

            set @MinRank = (select top 1 iRank from #InboxOutboxIds order by iRank asc)
            set @MaxRank = (select top 1 iRank from #InboxOutboxIds order by iRank desc)
            while (@MinRank <= @MaxRank)
            begin
            set @InboxOutboxId = (select iInboxOutboxId from #InboxOutboxIds where iRank = @MinRank)
            set @VoucherId = (select iVoucherId from #InboxOutboxIds where iRank = @MinRank)

            insert into #VoucherHdr(iVoucherId, iCode, iBookNo , sProduct, fQuantity, mRate,mAmount1,mAmount2,iInboxOutboxId)
                Select top 1 tCore_Data_{0}.iHeaderId, tCore_Data_{0}.iCode, tCore_Data_{0}.iBookNo, ISNULL(mCore_Product.sName,''), ISNULL(fQuantity,0),
                ISNULL(mRate,0) , mAmount1,mAmount2, @InboxOutboxId  from tCore_Data_{0} left join tCore_Indta_{0}
                on tCore_Data_{0}.iBodyId= tCore_Indta_{0}.iBodyId left join mCore_Product
                on mCore_Product.iMasterId = iProduct and mCore_Product.iStatus <> 5 left join tCore_InboxOutbox_{0} I
                on I.iInboxOutboxId = @InboxOutboxId where tCore_Data_{0}.iHeaderId =  @VoucherId AND I.iStatus <>8
                set @MinRank = @MinRank+1
            end

            drop table #InboxOutboxIds         

            select distinct D.iInboxOutboxId InboxOutboxId, iHeaderId VoucherId, VoucherTypeId, 
            VoucherType, D.sVoucherNo VoucherNo,D.iDate [Date],sProduct Product, fQuantity Quantity, mRate Rate, 
            iCode, iBookNo, DebitAccount, A.sName CreditAccount, mAmount1, mAmount2, I.iStatus Status  from 
            (select h.iHeaderId, h.iVoucherType VoucherTypeId, v.sName VoucherType, h.sVoucherNo,h.iDate, 
            t.sProduct, t.iCode, A.sName DebitAccount,t.iBookNo
            ,t.fQuantity,t.mRate, mAmount1,mAmount2, iInboxOutboxId  from tCore_Header_{0} h inner join
            #VoucherHdr t on t.iVoucherId= h.iHeaderId left join 
            mCore_Account A on A.iMasterId= (case when t.mAmount1<=0 then iCode else iBookNo end) and A.iStatus <> 5 left join
            cCore_Vouchers_{0} v on v.iVoucherType = h.iVoucherType) D left join
            mCore_Account A on A.iMasterId= (case when mAmount2<=0 then iCode else iBookNo end) and A.iStatus <> 5 left join
            tCore_InboxOutbox_{0} I on I.iInboxOutboxId=D.iInboxOutboxId

            drop table #VoucherHdr

            --Declare @VchrId as int
            --Declare Vchr_cursor cursor for
            --select iVoucherId from tCore_InboxOutbox_{1} where iStatus in ({0})
            --Open Vchr_cursor
            --Fetch next from Vchr_cursor into @VchrId
            --While @@FETCH_STATUS=0
            --begin
            --insert into #VoucherHdr(iVoucherId, iCode, iBookNo , sProduct, fQuantity, mRate,mAmount1,mAmount2)
            --    Select top 1 tCore_Data_{1}.iHeaderId, tCore_Data_{1}.iCode, tCore_Data_{1}.iBookNo, ISNULL(mCore_Product.sName,''), ISNULL(fQuantity,0),
            --    ISNULL(mRate,0) , mAmount1,mAmount2  from tCore_Data_{1} left join tCore_Indta_{1}
            --    on tCore_Data_{1}.iBodyId= tCore_Indta_{1}.iBodyId left join mCore_Product
            --    on mCore_Product.iMasterId = iProduct and mCore_Product.iStatus <> 5 where tCore_Data_{1}.iHeaderId = @VchrId
            --    fetch next from Vchr_cursor into @VchrId
            --end
            --close Vchr_cursor
            --deallocate Vchr_cursor ", FConvert.GetYearId(iCompanyId), strIOStatusIds, iDestCompanyId);
        }

        //Get Oubox transactions
        private List<Transactions> GetVoucherHeaderData(int iCompanyId, string strQuery, ref int iRecordsCount, ref int iErrorNo, ref string strErrorMsg)
        {
            // Runs a prebuilt query whose first result set must supply every column read below,
            // including VoucherTypeId, bError and iYearId.
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection tConn = null;
            List<Transactions> lstTransactions = new List<Transactions>();
            try
            {
                tConn = objDB.CreateConnection();
                tConn.Open();

                IDataReader drReader = objDB.ExecuteReader(CommandType.Text, strQuery);

                while (drReader.Read())
                {
                    // Quantity and Rate are stored as absolute values, and Rate is also rounded to
                    // an integer by Convert.ToInt32.
                    Transactions oitem = new Transactions
                    {
                        IsChecked = false,
                        InboxOutboxId = Convert.ToInt32(drReader["InboxOutboxId"]),
                        HeaderId = Convert.ToInt32(drReader["VoucherId"]),
                        VoucherNo = drReader["VoucherNo"].ToString(),
                        VoucherTypeId = Convert.ToInt32(drReader["VoucherTypeId"]),
                        VoucherType = drReader["VoucherType"].ToString(),
                        Date = Convert.ToInt32(drReader["Date"]),
                        Product = drReader["Product"].ToString(),
                        Quantity = Math.Abs(Convert.ToDecimal(drReader["Quantity"])),
                        Rate = Math.Abs(Convert.ToInt32(drReader["Rate"])),
                        CreditAccount = drReader["CreditAccount"].ToString(),
                        DebitAccount = drReader["DebitAccount"].ToString(),
                        More = "more..",
                        Status = Convert.ToInt32(drReader["Status"]),
                        IsError = Convert.ToBoolean(drReader["bError"]),
                        YearId = Convert.ToInt32(drReader["iYearId"])
                    };


                    lstTransactions.Add(oitem);
                }
                //Getting RecordsCount
                if (drReader.NextResult() && drReader.Read())
                {
                    iRecordsCount = Convert.ToInt32(drReader["RecordsCount"]);
                }

                drReader.Close();


                // On success only the message is cleared; iErrorNo keeps whatever value the caller
                // passed in.
                strErrorMsg = "";

                return lstTransactions;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                // Closes the connection on both the success and the exception path.
                if (tConn.State == ConnectionState.Open)
                {
                    tConn.Close();
                }
            }
        }

        //Get Page Count
        private int GetPageCount(int iRecordsCount)
        {
            try
            {
                // Rounds up using the iRecordsPerPage field; e.g. 45 records at 20 per page gives
                // 2.25, so 3 pages, and 0 records give 0.
                return (int)Math.Ceiling(Convert.ToDecimal(iRecordsCount) / Convert.ToDecimal(iRecordsPerPage));

            }
            catch (Exception e1)
            {
                // Any exception, such as division by a zero iRecordsPerPage, yields 0 pages.
                return 0;
            }
        }

        //Keeps only numeric ids of a comma separated list
        private static string ToSafeIdList(string strIds)
        {
            // A null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(strIds))
                return strIds;

            List<string> lstIds = new List<string>();
            foreach (string strId in strIds.Split(','))
            {
                int iId;
                // Entries are trimmed and rewritten in canonical form; e.g. "12, 5x, 007,,-3"
                // becomes "12,7,-3".
                if (int.TryParse(strId.Trim(), out iId))
                    lstIds.Add(iId.ToString());
            }
            // Returns an empty string when no entry parses as an integer.
            return string.Join(",", lstIds);
        }
    }
}
