/*
 * Posts inter-company vouchers and lists inbox/outbox entries from year-suffixed tables such as
 * tCore_InboxOutbox_{year}, tCore_Header_{year} and tCore_Data_{year}. GetOutboxTransactions
 * builds one paged SQL batch that returns one summary row per voucher, then a total count in a
 * second result set. GetOutboxTransactionDetails fetches the body rows of chosen vouchers, grouped
 * by year. InterCompanyPosting posts a voucher's item rows, and UpdatePostedStatus marks an entry
 * as downloaded under its new header id. Each query method sets the shared objDB field from the
 * company id, opens its own connection and closes it in finally.
 */
namespace Focus.CoreMasters.BL
{
    using Focus.Common.DataStructs;
    using Focus.CoreMasters.DataStructs;
    using Focus.DatabaseFactory;
    using Focus.Transactions.DataStructs;
    using Focus.TranSettings.DataStructs;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Text;

    public partial class DataSyncInboxOutbox : IDataSyncInboxOutbox
    {
        /// <summary>
        /// Posts the transaction through the Transactions business object and returns its
        /// VoucherPostStatus. On an exception it returns null with iErrorNo -1 and the exception
        /// text in strErrorMsg.
        /// </summary>
        public VoucherPostStatus InterCompanyPosting(int iLoginCompanyId, int iFromCompanyId, Transactions objPostingVchersHeader
            , Transaction objTransaction, int iUserId, int iLogId, int iLanguageId, ref int iErrorNo, ref string strErrorMsg)
        {
            List<string> lstPdfpath = new List<string>();
            VoucherPostStatus VchrPostStatus = null;
            try
            {
                Output output = new Output();
                // destYear is iLoginCompanyId minus the gap between the company's current year id
                // and the header's YearId. Example: login company 5, current year id 3 and header
                // year 2 give 5 - (3 - 2) = 4.
                int destYear = iLoginCompanyId - (FConvert.GetYearId(iLoginCompanyId) - objPostingVchersHeader.YearId);
                FConvert.LogFile(m_strLogFileName, "PostVoucher method called::");
                Focus.Transactions.BL.Transactions objTransactions = new Focus.Transactions.BL.Transactions();
                objTransactions.bInfPresent = m_bInfPresent;
                // Only item body rows are kept, and the filtered array replaces
                // objTransaction.BodyData, so the caller's object is changed too.
                var objbody = objTransaction.BodyData.Where(p => p.RowType == _RowType.Item).ToArray();
                objTransaction.BodyData = objbody;
                VchrPostStatus = objTransactions.PostVoucher(objTransaction, iLogId, destYear, iUserId, ref strErrorMsg,false,false,0);

                return VchrPostStatus;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Marks one entry in the current year's inbox/outbox table as Downloaded, records
        /// iMapHeaderId as its current header and clears bError. Rows whose iStatus is 8 are left
        /// as they are. The affected row count is not checked, so an id that matches nothing still
        /// returns true.
        /// </summary>
        public bool UpdatePostedStatus(int iCompanyId, int iInboxOutboxId, int iMapHeaderId, ref int iErrorNo, ref string strErrorMsg)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
          
            DbConnection objDbConn = null;

            try
            {
                objDbConn = objDB.CreateConnection();
                objDbConn.Open();

                string strCommText = string.Format(@"update tCore_InboxOutbox_{0} set iStatus={1}, iCurrentHeaderId ={2} , bError = 0 where 
                iInboxOutboxId = {3} and iStatus <> 8", FConvert.GetYearId(iCompanyId), (int)InboxOutboxStatus.Downloaded, iMapHeaderId, iInboxOutboxId);
                objDB.ExecuteNonQuery(CommandType.Text, strCommText);

                iErrorNo = 0;
                strErrorMsg = "";

                return true;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return false;
            }
            finally
            {
                if (objDbConn.State == ConnectionState.Open)
                {
                    objDbConn.Close();
                }
            }

        }

        /// <summary>
        /// Returns one summary row per outbox entry for iDestCompanyId with status Dirty, Resolved,
        /// Modified or RepostingRequired, from the current year's tables, without paging. The batch
        /// ranks matching entries by id, then loops rank by rank, copying a single body row of each
        /// voucher into #VoucherHdr. It finally joins that table to header, voucher type and
        /// accounts.
        /// </summary>
        public Transactions[] GetOutboxTransactions1(int iCompanyId, int iDestCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
           
            DbConnection objDbConn = null;
            List<Transactions> objTransactions = new List<Transactions>();
            try
            {
                objDbConn = objDB.CreateConnection();
                objDbConn.Open();

                // Debit is the iCode account when mAmount1 is zero or negative and the iBookNo
                // account otherwise; credit applies the same rule to mAmount2. Accounts and
                // products with iStatus 5 are left out of the joins.
                string strCommText = string.Format(@"
                create table #VoucherHdr (iVoucherId int, iCode int, iBookNo int, sProduct varchar(256), 
                fQuantity decimal, mRate money,mAmount1 money,mAmount2 money, iInboxOutboxId int)
                create table #InboxOutboxIds(iInboxOutboxId int, iVoucherId int, iRank int)
                insert into #InboxOutboxIds
                select iInboxOutboxId, iCurrentHeaderId, ROW_NUMBER() over( order by iInboxOutboxId) as Rank from tCore_InboxOutbox_{0}
                where iStatus in ({1},{2},{3},{5}) and iCompanyId = {4}
                declare @MinRank as int 
                declare @MaxRank as int 
                declare @InboxOutboxId as int
                Declare @VoucherId as int
    
                set @MinRank = (select top 1 iRank from #InboxOutboxIds order by iRank asc)
                set @MaxRank = (select top 1 iRank from #InboxOutboxIds order by iRank desc)
                while (@MinRank <= @MaxRank)
                begin
                set @InboxOutboxId = (select iInboxOutboxId from #InboxOutboxIds where iRank= @MinRank)
                set @VoucherId = (select iVoucherId from #InboxOutboxIds where iRank= @MinRank)

                insert into #VoucherHdr(iVoucherId, iCode, iBookNo , sProduct, fQuantity, mRate,mAmount1,mAmount2, iInboxOutboxId)
                    Select top 1 tCore_Data_{0}.iHeaderId, tCore_Data_{0}.iCode, tCore_Data_{0}.iBookNo, 
                    ISNULL(mCore_Product.sName,''), ISNULL(fQuantity,0),
                    ISNULL(mRate,0) , mAmount1,mAmount2,@InboxOutboxId  from tCore_Data_{0} left join tCore_Indta_{0}
                    on tCore_Data_{0}.iBodyId= tCore_Indta_{0}.iBodyId left join mCore_Product
                    on mCore_Product.iMasterId = iProduct and mCore_Product.iStatus <> 5  
                    where tCore_Data_{0}.iHeaderId = @VoucherId
                    set @MinRank = @MinRank+1
                end

                drop table #InboxOutboxIds  

                select distinct D.iInboxOutboxId InboxOutboxId, iHeaderId VoucherId, VoucherTypeId, 
                VoucherType, D.sVoucherNo VoucherNo,D.iDate [Date],sProduct Product, fQuantity Quantity, mRate Rate, 
                iCode, iBookNo, DebitAccount, A.sName CreditAccount, mAmount1, mAmount2, I.iStatus Status  from 
                (select h.iHeaderId,h.iVoucherType VoucherTypeId, v.sName VoucherType, h.sVoucherNo,h.iDate, 
                t.sProduct, t.iCode, A.sName DebitAccount,t.iBookNo
                ,t.fQuantity,t.mRate, mAmount1,mAmount2, iInboxOutboxId from tCore_Header_{0} h inner join
                #VoucherHdr t on t.iVoucherId= h.iHeaderId left join 
                mCore_Account A on A.iMasterId= (case when t.mAmount1<=0 then iCode else iBookNo end) and A.iStatus <> 5 left join
                cCore_Vouchers_{0} v on v.iVoucherType = h.iVoucherType) D left join
                mCore_Account A on A.iMasterId= (case when mAmount2<=0 then iCode else iBookNo end) and A.iStatus <> 5 left join
                tCore_InboxOutbox_{0} I on I.iInboxOutboxId = D.iInboxOutboxId

                drop table #VoucherHdr
                --Declare @VchrId as int
                --Declare Vchr_cursor cursor for
                --select iVoucherId from tCore_InboxOutbox_{0} where iStatus in (1,4,2)
                --Open Vchr_cursor
                --Fetch next from Vchr_cursor into @VchrId
                --While @@FETCH_STATUS=0
                --begin
                --insert into #VoucherHdr(iVoucherId, iCode, iBookNo , sProduct, fQuantity, mRate,mAmount1,mAmount2)
                --    Select top 1 tCore_Data_{0}.iHeaderId, tCore_Data_{0}.iCode, tCore_Data_{0}.iBookNo, ISNULL(mCore_Product.sName,''), ISNULL(fQuantity,0),
                --    ISNULL(mRate,0) , mAmount1,mAmount2  from tCore_Data_{0} left join tCore_Indta_{0}
                --    on tCore_Data_{0}.iBodyId= tCore_Indta_{0}.iBodyId left join mCore_Product
                --     on mCore_Product.iMasterId = iProduct and mCore_Product.iStatus <> 5 where tCore_Data_{0}.iHeaderId = @VchrId
                --    fetch next from Vchr_cursor into @VchrId
                --end
                --close Vchr_cursor
                --deallocate Vchr_cursor ", FConvert.GetYearId(iCompanyId), (int)InboxOutboxStatus.Dirty, (int)InboxOutboxStatus.Resolved, (int)InboxOutboxStatus.Modified, iDestCompanyId, (int)InboxOutboxStatus.RepostingRequired);
                IDataReader objIData = objDB.ExecuteReader(CommandType.Text, strCommText);
                while (objIData.Read())
                {
                    // Quantity and Rate are shown as absolute values. Rate first passes through
                    // Convert.ToInt32, which rounds to a whole number with ties to even, so 12.5
                    // becomes 12 and -3.7 becomes 4.
                    Transactions objTransaction = new Transactions()
                    {
                        IsChecked = false,

                        InboxOutboxId = Convert.ToInt32(objIData["InboxOutboxId"]),
                        HeaderId = Convert.ToInt32(objIData["VoucherId"]),
                        VoucherNo = objIData["VoucherNo"].ToString(),
                        VoucherType = objIData["VoucherType"].ToString(),
                        Date = Convert.ToInt32(objIData["Date"]),
                        Product = objIData["Product"].ToString(),
                        Quantity = Math.Abs(Convert.ToDecimal(objIData["Quantity"])),
                        Rate = Math.Abs(Convert.ToInt32(objIData["Rate"])),
                        CreditAccount = objIData["CreditAccount"].ToString(),
                        DebitAccount = objIData["DebitAccount"].ToString(),
                        More = "more..",
                        Status = Convert.ToInt32(objIData["Status"]),
                        VoucherTypeId = Convert.ToInt32(objIData["VoucherTypeId"])
                    };
                    objTransactions.Add(objTransaction);
                }
                objIData.Close();

                iErrorNo = 0;
                strErrorMsg = "";
                // The list is never null here, so no matches give an empty array rather than null.
                if (objTransactions != null)
                {
                    return objTransactions.ToArray();
                }
                return null;
            }
            catch (Exception ex)
            {
                // Any failure, including one in the SQL batch, returns null with iErrorNo -1 and
                // the exception text.
                iErrorNo = -1;
                strErrorMsg = ex.Message.ToString();
                return null;
            }
            finally
            {
                if (objDbConn.State == ConnectionState.Open)
                {
                    objDbConn.Close();
                }
            }
        }

        /// <summary>
        /// Paged listing for a single status eIOStatus, current year only. The format placeholders
        /// are {0} year id, {1} status, {2} page size, {3} destination company and {4} the sort
        /// expression from FormSortOrder.
        /// </summary>
        public Transactions[] GetOutboxTransactions_old(int iCompanyId, int iDestCompanyId, InboxOutboxStatus eIOStatus, int iPageNo
            , string strSearchText, SortColumns eSortColumn,ref int iErrorNo, ref string strErrorMsg)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            int recordsCount = 0;
            DbConnection objDbConn = null;
            List<Transactions> objTransactions = new List<Transactions>();
            try
            {
                objDbConn = objDB.CreateConnection();
                objDbConn.Open();

                StringBuilder sbRecordsCount = new StringBuilder();
                sbRecordsCount.Append(@"
                create table #VoucherHdr (iVoucherId int, iCode int, iBookNo int, sProduct varchar(256), 
                fQuantity decimal, mRate money,mAmount1 money,mAmount2 money, iInboxOutboxId int)
                create table #InboxOutboxIds(iInboxOutboxId int, iVoucherId int, iRank int)
                insert into #InboxOutboxIds
                select iInboxOutboxId, iCurrentHeaderId, ROW_NUMBER() over( order by iInboxOutboxId) as Rank from tCore_InboxOutbox_{0}
                where iStatus in ({1}) and iCompanyId = {3}
                declare @MinRank as int 
                declare @MaxRank as int 
                declare @InboxOutboxId as int
                Declare @VoucherId as int
    
                set @MinRank = (select top 1 iRank from #InboxOutboxIds order by iRank asc)
                set @MaxRank = (select top 1 iRank from #InboxOutboxIds order by iRank desc)
                while (@MinRank <= @MaxRank)
                begin
                set @InboxOutboxId = (select iInboxOutboxId from #InboxOutboxIds where iRank= @MinRank)
                set @VoucherId = (select iVoucherId from #InboxOutboxIds where iRank= @MinRank)

                insert into #VoucherHdr(iVoucherId, iCode, iBookNo , sProduct, fQuantity, mRate,mAmount1,mAmount2, iInboxOutboxId)
                    Select top 1 D.iHeaderId, D.iCode, D.iBookNo, 
                    ISNULL(p.sName,''), ISNULL(fQuantity,0),
                    ISNULL(mRate,0) , mAmount1,mAmount2,@InboxOutboxId  from tCore_Data_{0} D 
                    inner join tCore_Header_{0} H on H.iHeaderId =  D.iHeaderId 
	                inner join cCore_Vouchers_{0} V on  V.iVoucherType = H.iVoucherType 
                    left join tCore_Indta_{0} Ind on D.iBodyId= Ind.iBodyId 
                    left join mCore_Product p on p.iMasterId = iProduct and p.iStatus <> 5
                    left join mCore_Account a on a.iMasterId = D.iCode 
	                left join mCore_Account a1 on a1.iMasterId = D.iBookNo  
                    where D.iHeaderId = @VoucherId ");
                if (strSearchText.Length > 0)
                {
                    // The search condition is added inside the loop's insert, so it decides which
                    // vouchers reach #VoucherHdr and therefore also the count in the second result
                    // set.
                    sbRecordsCount.Append(FormInboxSearchQuery(strSearchText));
                }
                sbRecordsCount.Append(@"
                    set @MinRank = @MinRank+1
                end

                drop table #InboxOutboxIds  ");

                sbRecordsCount.Append(" Select  Top {2} * from( ");

                // Debit is the iCode account when mAmount1 is negative, and the book account
                // otherwise. Credit is the iCode account when mAmount1 is positive. Example:
                // mAmount1 = -100 gives debit iCode and credit iBookNo; mAmount1 = 0 names the
                // book account on both sides.
                string strViewColms = @"
                
                select distinct t.iInboxOutboxId InboxOutboxId, ROW_NUMBER() OVER(ORDER BY {4} desc) Sequence ,h.iHeaderId VoucherId,h.iVoucherType VoucherTypeId, v.sName VoucherType, 
                h.sVoucherNo VoucherNo,h.iDate [Date], 
                t.sProduct Product, t.iCode, t.iBookNo,
                case when mAmount1 < 0 then iCode.sName else iBook.sName end DebitAccount,               
                case when mAmount1 > 0 then iCode.sName else iBook.sName end CreditAccount ,
                t.fQuantity Quantity,t.mRate Rate, mAmount1,mAmount2 , I.iStatus Status, isnull(I.bError,0) bError  from tCore_Header_{0} h inner join
                #VoucherHdr t on t.iVoucherId= h.iHeaderId left join 
                mCore_Account iCode on iCode.iMasterId= iCode and iCode.iStatus <> 5 left join
                cCore_Vouchers_{0} v on v.iVoucherType = h.iVoucherType left join
                mCore_Account iBook on iBook.iMasterId= iBookNo and iBook.iStatus <> 5 left join
                tCore_InboxOutbox_{0} I on I.iInboxOutboxId = t.iInboxOutboxId
               ";

                sbRecordsCount.Append(strViewColms);

                // Rows are numbered by the sort order, descending, and the page keeps those after
                // (iPageNo - 1) * iRecordsPerPage, capped by Top at iRecordsPerPage. Example: 20
                // per page and page 3 keep sequences 41 to 60.
                sbRecordsCount.Append(@"  ) As InnerTable where Sequence > ");
                sbRecordsCount.Append((iPageNo - 1) * iRecordsPerPage);

                sbRecordsCount.Append("order by Sequence asc \n");

                // The second result set counts the vouchers collected; it is read after NextResult
                // to work out the page count.
                sbRecordsCount.Append("select COUNT (*) RecordsCount  from #VoucherHdr \n drop table #VoucherHdr");

                string strCommText = string.Format(sbRecordsCount.ToString(), FConvert.GetYearId(iCompanyId), (int)eIOStatus, iRecordsPerPage,iDestCompanyId, FormSortOrder(eSortColumn));

                IDataReader objIData = objDB.ExecuteReader(CommandType.Text, strCommText);
                while (objIData.Read())
                {
                    Transactions objTransaction = new Transactions()
                    {
                        IsChecked = false,

                        InboxOutboxId = Convert.ToInt32(objIData["InboxOutboxId"]),
                        HeaderId = Convert.ToInt32(objIData["VoucherId"]),
                        VoucherNo = objIData["VoucherNo"].ToString(),
                        VoucherType = objIData["VoucherType"].ToString(),
                        Date = Convert.ToInt32(objIData["Date"]),
                        Product = objIData["Product"].ToString(),
                        Quantity = Math.Abs(Convert.ToDecimal(objIData["Quantity"])),
                        Rate = Math.Abs(Convert.ToInt32(objIData["Rate"])),
                        CreditAccount = objIData["CreditAccount"].ToString(),
                        DebitAccount = objIData["DebitAccount"].ToString(),
                        More = "more..",
                        Status = Convert.ToInt32(objIData["Status"]),
                        VoucherTypeId = Convert.ToInt32(objIData["VoucherTypeId"]),
                        IsError = Convert.ToBoolean(objIData["bError"])
                    };
                    objTransactions.Add(objTransaction);
                }

                if (objIData.NextResult())
                {
                    if (objIData.Read())
                    {
                        recordsCount = Convert.ToInt32(objIData["RecordsCount"]);
                    }
                }

                objIData.Close();

                iErrorNo = 0;
                strErrorMsg = "";
                if (objTransactions != null)
                {
                    if (objTransactions.Count > 0)
                    {
                        // When rows come back, iErrorNo carries the page count from GetPageCount
                        // instead of 0; an empty page leaves it at 0.
                        iErrorNo = GetPageCount(recordsCount);
                    }
                    return objTransactions.ToArray();
                }
                return null;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.Message.ToString();
                return null;
            }
            finally
            {
                if (objDbConn.State == ConnectionState.Open)
                {
                    objDbConn.Close();
                }
            }
        }

        /// <summary>
        /// Paged outbox listing for one status, limited by the user's inventory-tag rights. Each
        /// voucher contributes only its lowest-iBodyId data row. Every row carries its iYearId,
        /// matching the year and header pairs that GetOutboxTransactionDetails takes.
        /// </summary>
        public Transactions[] GetOutboxTransactions(int iCompanyId, int iDestCompanyId,int iUserId, InboxOutboxStatus eIOStatus, int iPageNo
            , string strSearchText, SortColumns eSortColumn, ref int iErrorNo, ref string strErrorMsg)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            int recordsCount = 0;
            DbConnection objDbConn = null;
            List<Transactions> objTransactions = new List<Transactions>();
            try
            {
                objDbConn = objDB.CreateConnection();
                objDbConn.Open();
                int iYearId = 0;
                int iMaxYear = FConvert.GetYearId(iCompanyId);
                string strInvTag = string.Empty;
                string strPrefQuery = string.Format(@"select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", iYearId, Convert.ToInt32(PreferenceCategories.Tags), Convert.ToInt32(Tags.RestrictUserAction));
                Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strPrefQuery));

                //checking preference to allow only vouchers of his invTag
                strPrefQuery = string.Format(@"select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", iYearId, Convert.ToInt32(PreferenceCategories.Tags), Convert.ToInt32(Tags.RestrictTags));
                // Preferences are read from the year-0 table because iYearId is still 0 at this
                // point.
                int iInvTag = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strPrefQuery));
                List<IdNamePair> lstInvTags = RoleMasters(iUserId, "1,3,5,7", this.objDB, iCompanyId);
                if (lstInvTags != null && lstInvTags.Count > 0)
                {
                    // When one of the user's RoleMasters entries has the ID chosen by
                    // RestrictTags, rows are limited to the D.iInvTag values listed in that
                    // entry's Tag. If several match, the last one wins; with none, no tag filter
                    // is added.
                    foreach (IdNamePair invTag in lstInvTags)
                    {
                        if (invTag.ID == iInvTag)
                        {
                            strInvTag = string.Format(" And D.iInvTag In ({1})", iInvTag, invTag.Tag);
                        }
                    }
                }
                // Only Dirty scans the older year tables; every other status starts the loop at
                // the current year.
                if (eIOStatus != InboxOutboxStatus.Dirty)
                {
                    iYearId = iMaxYear;
                }
                StringBuilder sbRecordsCount = new StringBuilder();
                StringBuilder sbSelectQuery = new StringBuilder();
                sbRecordsCount.Append(string.Format(@"Select  Top {0} * from(
                select ROW_NUMBER() OVER(ORDER BY {1} desc) Sequence ,* from ( ", iRecordsPerPage, FormSortOrder(eSortColumn)));
                // Example: a current year id of 2 with Dirty gives three selects, for years 0, 1
                // and 2, joined by Union All, plus three count queries that are summed. Any other
                // status gives one of each, for year 2.
                for (; iYearId <= iMaxYear; iYearId++)
                {
                    if (eIOStatus == InboxOutboxStatus.Dirty && iYearId > 0)
                    {
                        sbRecordsCount.Append(" Union All ");
                        sbSelectQuery.Append(@" Union All ");
                    }
                    // The inner group takes min(iBodyId) per header, so each voucher appears once,
                    // through its first data row. The search text and tag filter are applied
                    // inside each year's select.
                    sbRecordsCount.Append(string.Format(@"
                    Select  distinct I.iInboxOutboxId InboxOutboxId, h.iHeaderId VoucherId,h.iVoucherType VoucherTypeId, v.sName VoucherType, 
                    h.sVoucherNo VoucherNo,h.iDate [Date], 
                    isnull(p.sName,'') Product, D.iCode, D.iBookNo,
                    case when mAmount1 < 0 then iCode.sName else iBook.sName end DebitAccount,               
                    case when mAmount1 > 0 then iCode.sName else iBook.sName end CreditAccount ,
                    isnull(Ind.fQuantity,0) Quantity,isnull(Ind.mRate,0) Rate, mAmount1,mAmount2 , I.iStatus Status, isnull(I.bError,0) bError, {0} iYearId 
                    from tCore_InboxOutbox_{0} I 
                    inner join tCore_Header_{0} H on H.iHeaderId = I.iCurrentHeaderId
                    inner join
                    (
                    select min(iBodyId) iBodyId, min(iHeaderId) as iHeaderId from tCore_Data_{0}
                    group by iHeaderId
                    ) im on im.iHeaderId=h.iHeaderId
                    join tCore_Data_{0} D on D.iBodyId=im.iBodyId
                    inner join cCore_Vouchers_{0} V on  V.iVoucherType = H.iVoucherType 
                    left join tCore_Indta_{0} Ind on D.iBodyId= Ind.iBodyId 
                    left join mCore_Product p on p.iMasterId = iProduct and p.iStatus <> 5
                    left join mCore_Account iCode on iCode.iMasterId = D.iCode 
                    left join mCore_Account iBook on iBook.iMasterId = D.iBookNo
                    where I.iStatus in ({1}) and iCompanyId = {2} {3}", iYearId, (int)eIOStatus, iDestCompanyId, strInvTag));
                    if (strSearchText.Length > 0)
                    {
                        sbRecordsCount.Append(FormInboxSearchQuery(strSearchText));
                    }
                    // The per-year counts filter only on status and destination company, so
                    // RecordsCount is the total for that status even when a search or tag filter
                    // narrows the listed rows.
                    sbSelectQuery.Append(string.Format(@" select COUNT (*) RecCount from tCore_InboxOutbox_{0} where iStatus in ({1}) and iCompanyId = {2}", iYearId, (int)eIOStatus, iDestCompanyId));
                }

                // The union is numbered by the sort order, and the page keeps Top iRecordsPerPage
                // rows after (iPageNo - 1) * iRecordsPerPage. Example: 20 per page and page 2 keep
                // sequences 21 to 40.
                sbRecordsCount.Append(string.Format(@" ) as aa 
                                        ) As InnerTable where Sequence > {0}  order by Sequence asc  ",(iPageNo - 1) * iRecordsPerPage));

                sbRecordsCount.Append(string.Format(@" select sum(RecCount) RecordsCount from ( {0} )ct ", sbSelectQuery));

                string strSQLQueryCommand = sbRecordsCount.ToString();

                IDataReader objIData = objDB.ExecuteReader(CommandType.Text, strSQLQueryCommand);
                while (objIData.Read())
                {
                    // Rate stays decimal here and only loses its sign.
                    Transactions objTransaction = new Transactions()
                    {
                        IsChecked = false,

                        InboxOutboxId = Convert.ToInt32(objIData["InboxOutboxId"]),
                        HeaderId = Convert.ToInt32(objIData["VoucherId"]),
                        VoucherNo = objIData["VoucherNo"].ToString(),
                        VoucherType = objIData["VoucherType"].ToString(),
                        Date = Convert.ToInt32(objIData["Date"]),
                        Product = objIData["Product"].ToString(),
                        Quantity = Math.Abs(Convert.ToDecimal(objIData["Quantity"])),
                        Rate = Math.Abs(Convert.ToDecimal(objIData["Rate"])),
                        CreditAccount = objIData["CreditAccount"].ToString(),
                        DebitAccount = objIData["DebitAccount"].ToString(),
                        More = "more..",
                        Status = Convert.ToInt32(objIData["Status"]),
                        VoucherTypeId = Convert.ToInt32(objIData["VoucherTypeId"]),
                        IsError = Convert.ToBoolean(objIData["bError"]),
                        YearId = Convert.ToInt32(objIData["iYearId"])
                    };
                    objTransactions.Add(objTransaction);
                }

                if (objIData.NextResult())
                {
                    if (objIData.Read())
                    {
                        recordsCount = Convert.ToInt32(objIData["RecordsCount"]);
                    }
                }

                objIData.Close();

                iErrorNo = 0;
                strErrorMsg = "";
                if (objTransactions != null)
                {
                    if (objTransactions.Count > 0)
                    {
                        // When rows come back, iErrorNo holds the page count; it stays 0 for an
                        // empty page and is -1 after an exception.
                        iErrorNo = GetPageCount(recordsCount);
                    }
                    return objTransactions.ToArray();
                }
                return null;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.Message.ToString();
                return null;
            }
            finally
            {
                if (objDbConn.State == ConnectionState.Open)
                {
                    objDbConn.Close();
                }
            }
        }

        /// <summary>
        /// Fetches every body row of the chosen vouchers. Each IdNamePair holds a year id in ID and
        /// a header id as text in Name. Pairs are grouped by year, and each year gets one select,
        /// joined with Union All. Example: (2,"10"), (2,"11") and (3,"7") give year 2 with
        /// iHeaderId in (10,11), then year 3 with iHeaderId in (7). Any failure returns null with
        /// no error detail.
        /// </summary>
        public TransactionDetails[] GetOutboxTransactionDetails(int iCompanyId, List<IdNamePair> lstOutboxHeaderAndYearIds)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection objDbConn = null;
            List<TransactionDetails> objTransactions = new List<TransactionDetails>();
            string strHeaderIds = string.Empty;
            List<int> lstYearIds = new List<int>();
            lstYearIds = lstOutboxHeaderAndYearIds.Select(p => p.ID).ToList();
            // The distinct year ids decide how many selects are built.
            lstYearIds = lstYearIds.Distinct().ToList();
            try
            {
                objDbConn = objDB.CreateConnection();
                objDbConn.Open();
                string strCommText = string.Empty;
                for (int i = 0; i < lstYearIds.Count; i++)
                {
                    strHeaderIds = string.Join(",", lstOutboxHeaderAndYearIds.Where(q => q.ID == lstYearIds[i]).Select(p =>
                    {
                        int iHeaderId;
                        // A Name that is not a whole number becomes 0 in the id list.
                        return int.TryParse(p.Name, out iHeaderId) ? iHeaderId.ToString() : "0";
                    }));
                    if (i > 0)
                        strCommText += " Union All ";
                    // Uses the same debit and credit rule on mAmount1 as the listing; Amount is
                    // abs(mAmount1), so every amount is positive.
                    strCommText += string.Format(@"
                select  h.iHeaderId HeaderId, v.sName VoucherType, h.sVoucherNo VoucherNo, h.iDate [Date],
		        isnull(p.sName,'') Product, isnull(id.fQuantity,0) Quantity, isnull(id.mRate,0) Rate, 
                case when mAmount1 < 0 then iCode.sName else iBook.sName end DebitAccount,               
                case when mAmount1 > 0 then iCode.sName else iBook.sName end CreditAccount ,
                abs(mAmount1) Amount--, mAmount2,iCode, iBookNo
                from tCore_Data_{1} d left join
		        tCore_Indta_{1} id on d.iBodyId= id.iBodyId inner join		
		        tCore_Header_{1} h on h.iHeaderId= d.iHeaderId  inner join
                cCore_Vouchers_{1} v on v.iVoucherType=h.iVoucherType left join
                mCore_Product p on p.iMasterId= id.iProduct and p.iStatus <> 5 left join 
                mCore_Account iCode on iCode.iMasterId= iCode and iCode.iStatus <> 5 left join
                mCore_Account iBook on iBook.iMasterId= iBookNo and iBook.iStatus <> 5
                where h.iHeaderId in ({0})  
                ", strHeaderIds, lstYearIds[i]);
                }
                IDataReader objIData = objDB.ExecuteReader(CommandType.Text, strCommText);
                while (objIData.Read())
                {
                    TransactionDetails objTransaction = new TransactionDetails()
                    {
                        HeaderId = Convert.ToInt32(objIData["HeaderId"]),
                        VoucherNo = objIData["VoucherNo"].ToString(),
                        VoucherType = objIData["VoucherType"].ToString(),
                        Date = Convert.ToInt32(objIData["Date"]),
                        Product = objIData["Product"].ToString(),
                        Quantity = Math.Abs(Convert.ToDecimal(objIData["Quantity"])),
                        Rate = Math.Abs(Convert.ToInt32(objIData["Rate"])),
                        CreditAccount = objIData["CreditAccount"].ToString(),
                        DebitAccount = objIData["DebitAccount"].ToString(),
                        Amount = Convert.ToDecimal(objIData["Amount"])
                    };
                    objTransactions.Add(objTransaction);
                }
                objIData.Close();
                if (objTransactions != null)
                {
                    return objTransactions.ToArray();
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (objDbConn.State == ConnectionState.Open)
                {
                    objDbConn.Close();
                }
            }
        }
    }
}
