/*
 * Reads and updates inter-company inbox records: rows in the local company's year-suffixed
 * tCore_InboxOutbox tables are joined, by raw T-SQL text, to voucher header, body, product and
 * account tables in the mapped company's database, addressed as "{database}.dbo.".
 * GetInboxTransactions builds one paged query plus a count query and passes both to
 * GetVoucherHeaderData, then turns the total into a page count. FormInboxSearchQuery and
 * FormSortOrder supply the WHERE and ORDER BY fragments spliced into that text. The move methods
 * first rewrite statuses on both sides and then re-read the list. Each database method assigns the
 * shared objDB field for the local company before using it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.DatabaseFactory;
using System.Linq;

namespace Focus.CoreMasters.BL
{
    using Transactions = Focus.CoreMasters.DataStructs.Transactions;
    public partial class DataSyncInboxOutbox : IDataSyncInboxOutbox
    {
        /// <summary>
        /// To get all available Header Inbox transactions with limited data
        /// </summary>
        /// <param name="iCompanyId">Local Company Id</param>
        /// <param name="iMapCompanyId">Sales company Id</param>
        /// <param name="eIOStatus">status enum i.e New inbox,Old inbox,reject, applied and so on</param>
        /// <param name="iPageNo">page number in the pagination</param>
        /// <param name="strSearchText">string that user wants to search for</param>
        /// <param name="eSortColumn">enum of the column names for sorting</param>
        /// <param name="iErrorNo">Error number to be returned to the caller</param>
        /// <param name="sErrorMsg">Error message to be returned to the caller</param>
        /// <returns>Headers with limited values: Ex: Customer, VoucherNo, VoucherType etc.,</returns>
        public Transactions[] GetInboxTransactions_old(int iCompanyId, int iMapCompanyId, InboxOutboxStatus eIOStatus, int iPageNo, string strSearchText, SortColumns eSortColumn, ref int iErrorNo, ref string sErrorMsg)
        {

            // Rows returned by GetVoucherHeaderData; the method returns null when that call
            // returns null.
            List<Transactions> lstTolistTransactions = new List<Transactions>();
            string strMapCompanyDB;     // Database name for Map Company 

            // The mapped company's database name becomes the "{3}.dbo." prefix, so one batch on
            // the local connection can read that company's tables.
            strMapCompanyDB = DatabaseWrapper.GetDataBaseName(Convert.ToInt32(iMapCompanyId));
            // Current year id of the mapped company; it picks the year-suffixed tables
            // (tCore_Data_, tCore_Header_, ...) in that database.
            int iMapCmpYearId = FConvert.GetYearId(iMapCompanyId);

            int iCompYear = FConvert.GetYearId(iCompanyId);
            int iCompYearId;
            for (iCompYearId = 0; iCompYearId < iCompYear; iCompYearId++)
            {
            }

            //create a temp table with result values required and
            // add all items to be displayed from this temp table using linq
            StringBuilder sqlText = new StringBuilder();
            // Placeholders are filled by the string.Format call below: {0} local year, {1} status,
            // {2} page size, {3} mapped database, {4} sort column, {5} mapped company id, {6}
            // mapped year. The script ranks the matching inbox rows in #HeaderIds and walks the
            // ranks one by one, inserting at most one body row (top 1) per header into
            // #VoucherHdr.
            sqlText.Append(@"
            create table #VoucherHdr (iInboxOutboxId int, iVoucherId int, iCode int, iBookNo int, sProduct varchar(256), fQuantity decimal, mRate money,mAmount1 money,mAmount2 money)
            create table #HeaderIds(iHeaderId int, iRank int)
            insert into #HeaderIds
            select iMapHeaderId, ROW_NUMBER() over( order by iInboxOutboxId) as Rank 
            from tCore_InboxOutbox_{0} where iStatus in ({1}) and iCompanyId = {5}

            declare @MinRank as int 
            declare @MaxRank as int 
            declare @HeaderId as int
            set @MinRank = (select top 1 iRank from #HeaderIds order by iRank asc)
            set @MaxRank = (select top 1 iRank from #HeaderIds order by iRank desc)
            while (@MinRank <= @MaxRank)
            begin
            set @HeaderId = (select iHeaderId from #HeaderIds where iRank= @MinRank)
            insert into #VoucherHdr(iInboxOutboxId,iVoucherId, iCode, iBookNo , sProduct, 
						            fQuantity, mRate,mAmount1,mAmount2)
                Select top 1 I.iInboxOutboxId, D.iHeaderId, D.iCode,D.iBookNo,  ISNULL(p.sName,''), 
                ISNULL(Ind.fQuantity,0), ISNULL(Ind.mRate,0) , D.mAmount1,D.mAmount2
                from {3}.dbo.tCore_Data_{6} D left join 
                tCore_InboxOutbox_{0} I on I.iMapHeaderId = D.iHeaderId  and iCompanyId = {5}
                inner join {3}.dbo.tCore_Header_{6} H on H.iHeaderId =  D.iHeaderId 
	            inner join {3}.dbo.cCore_Vouchers_{6} V on  V.iVoucherType = H.iVoucherType 
                left join {3}.dbo.tCore_Indta_{6} Ind on Ind.iBodyId = D.iBodyId left join 
	            {3}.dbo.mCore_Product p on p.iMasterId = Ind.iProduct and p.iStatus <> 5 
                left join {3}.dbo.mCore_Account a on a.iMasterId = D.iCode 
	            left join {3}.dbo.mCore_Account a1 on a1.iMasterId = D.iBookNo
	            where D.iHeaderId = @HeaderId and I.iStatus<>8");
            
            // The search fragment lands inside the per-header select's WHERE, so it decides
            // whether a header contributes a row to #VoucherHdr at all.
            if (strSearchText.Length > 0)
            {
                sqlText.Append(FormInboxSearchQuery(strSearchText));
            }

            // Closes the rank loop, then pages over #VoucherHdr. The account sides follow the sign
            // of mAmount1: with -100, DebitAccount is the iCode name and CreditAccount the iBook
            // name; with +100 they swap; with 0 both show the iBook name.
            sqlText.Append(@"
            set @MinRank = @MinRank+1
                end
                drop table #HeaderIds
            Select  Top {2} * from( 
            select ROW_NUMBER() OVER(ORDER BY {4} desc) Sequence ,isnull(t.iInboxOutboxId,0) InboxOutboxId, t.iVoucherId VoucherId, h.iVoucherType VoucherTypeId, v.sName VoucherType, 
            h.sVoucherNo VoucherNo,h.iDate [Date], t.sProduct Product, t.iCode,t.iBookNo,
            case when mAmount1 <0 then iCode.sName else iBook.sName end as DebitAccount,
            case when mAmount1 >0 then iCode.sName else iBook.sName end as CreditAccount,
            t.fQuantity Quantity,t.mRate Rate, t.mAmount1,t.mAmount2, I.iStatus Status, isnull(I.bError,0) bError from tCore_InboxOutbox_{0} I  left join
            {3}.dbo.tCore_Header_{6} h on h.iHeaderId = I.iMapHeaderId left join
            #VoucherHdr t on t.iInboxOutboxId= I.iInboxOutboxId left join 
            {3}.dbo.mCore_Account iCode on iCode.iMasterId= iCode and iCode.iStatus <> 5 left join
            {3}.dbo.cCore_Vouchers_{6} v on v.iVoucherType = h.iVoucherType left join
            {3}.dbo.mCore_Account iBook on iBook.iMasterId= iBookNo and iBook.iStatus <> 5 
            where isnull(t.iInboxOutboxId ,0)> 0          
            ) As InnerTable where Sequence >");
            // Skips earlier pages and Top {2} limits the rest: page 3 with 20 rows per page keeps
            // Sequence > 40, that is rows 41 to 60.
            sqlText.Append((iPageNo - 1) * iRecordsPerPage);
            sqlText.Append( " order by Sequence asc \n");
            // A second result set carries the total row count of #VoucherHdr, before the temp
            // table is dropped.
            sqlText.Append("select COUNT (*) RecordsCount  from #VoucherHdr \n  drop table #VoucherHdr"); // count query to get total records count
            // The template is formatted only once all fragments are appended, so the search
            // fragment passes through string.Format as well.
            string strSqlText = string.Format(sqlText.ToString(), FConvert.GetYearId(iCompanyId), (int)eIOStatus, iRecordsPerPage, strMapCompanyDB, FormSortOrder(eSortColumn), iMapCompanyId,iMapCmpYearId);

            int iRecordsCount = 0;
            // iRecordsCount is passed by reference together with the error outputs.
            lstTolistTransactions = GetVoucherHeaderData(iCompanyId, strSqlText, ref iRecordsCount, ref iErrorNo, ref sErrorMsg);
            if (lstTolistTransactions != null)
            {
                if (lstTolistTransactions.Count > 0)
                {
                    // On a non-empty result, iErrorNo is overwritten with the page count, so
                    // callers read the number of pages from it on success.
                    iErrorNo = GetPageCount(iRecordsCount);
                }
                return lstTolistTransactions.ToArray();
            }
            return null;
        }
        /// <summary>
        /// Builds one paged SELECT over the inbox rows with the given status, joined to the mapped
        /// company's voucher data, plus a second SELECT that sums the row counts, and runs both
        /// through GetVoucherHeaderData.
        /// </summary>
        public Transactions[] GetInboxTransactions(int iCompanyId, int iMapCompanyId, InboxOutboxStatus eIOStatus, int iPageNo, string strSearchText, SortColumns eSortColumn, ref int iErrorNo, ref string sErrorMsg)
        {
            List<Transactions> lstTolistTransactions = new List<Transactions>();
            string strMapCompanyDB;     // Database name for Map Company 

            strMapCompanyDB = DatabaseWrapper.GetDataBaseName(Convert.ToInt32(iMapCompanyId));
            int iMapCmpYearId = FConvert.GetYearId(iMapCompanyId);
            // Start year for the loop below; it stays 0 only when the status value is 0.
            int iYear = 0;

            int iCompYear = FConvert.GetYearId(iCompanyId);

            // A nonzero status reads only the current year's inbox table; status value 0 reads
            // every year table from 0 to the current one.
            if (eIOStatus != 0)
            {
                iYear = iCompYear;
            }

            StringBuilder sbData = new StringBuilder();
            StringBuilder sbCount = new StringBuilder();

            //create a temp table with result values required and
            // add all items to be displayed from this temp table using linq

            sbData.Append($@"Select  Top {iRecordsPerPage} * from(
                select ROW_NUMBER() OVER(ORDER BY {FormSortOrder(eSortColumn)} desc) Sequence ,* from ( ");

            // Example: current year 3 and status 0 give four blocks (years 0, 1, 2, 3); any other
            // status gives a single block for year 3.
            for (; iYear <= iCompYear; iYear++)
            {
                // Union All goes before every block but the first, which is why it is skipped at
                // year 0. With a nonzero status the loop runs once, so no union is added.
                if (eIOStatus == 0 && iYear > 0)
                {
                    sbData.Append($@" Union All ");
                    sbCount.Append($@" Union All ");
                }

                // One block per year. The im subquery takes the smallest iBodyId of each header,
                // so product, quantity, rate and accounts come from the first body line only and
                // each inbox row yields one row. Only the local inbox table follows iYear; the
                // mapped tables always use iMapCmpYearId. iYearId tags each row with the year
                // table it came from.
                sbData.Append($@"
                Select distinct I.iInboxOutboxId InboxOutboxId, 			
                D.iHeaderId VoucherId, h.iVoucherType VoucherTypeId, V.sName VoucherType, 
                h.sVoucherNo VoucherNo,h.iDate [Date], isnull(p.sName,'') Product, D.iCode,D.iBookNo,
                case when mAmount1 <0 then iCode.sName else iBook.sName end as DebitAccount,
                case when mAmount1 >0 then iCode.sName else iBook.sName end as CreditAccount,
                isnull(Ind.fQuantity,0) Quantity,isnull(Ind.mRate,0) Rate, mAmount1,mAmount2, I.iStatus Status, isnull(I.bError,0) bError, {iYear} iYearId 
                from tCore_InboxOutbox_{iYear} I 
                inner join {strMapCompanyDB}.dbo.tCore_Header_{iMapCmpYearId} h on h.iHeaderId = I.iMapHeaderId 
                inner join
                    (
                    select min(iBodyId) iBodyId, min(iHeaderId) as iHeaderId from {strMapCompanyDB}.dbo.tCore_Data_{iMapCmpYearId}
                    group by iHeaderId
                    ) im on im.iHeaderId=h.iHeaderId
                join {strMapCompanyDB}.dbo.tCore_Data_{iMapCmpYearId} D on D.iBodyId=im.iBodyId                
                inner join {strMapCompanyDB}.dbo.cCore_Vouchers_{iMapCmpYearId} V on  V.iVoucherType = h.iVoucherType 
                left join {strMapCompanyDB}.dbo.tCore_Indta_{iMapCmpYearId} Ind on Ind.iBodyId = D.iBodyId  
                left join {strMapCompanyDB}.dbo.mCore_Product p on p.iMasterId = Ind.iProduct and p.iStatus <> 5 
                left join {strMapCompanyDB}.dbo.mCore_Account iCode on iCode.iMasterId = D.iCode and iCode.iStatus <> 5 
                left join {strMapCompanyDB}.dbo.mCore_Account iBook on iBook.iMasterId = D.iBookNo and iBook.iStatus <> 5 
                where I.iStatus in ({(int)eIOStatus}) and iCompanyId = {iMapCompanyId} and isnull(I.iInboxOutboxId ,0) > 0 ");

                // The search fragment is added to every year block, so the filter holds across the
                // whole union.
                if (strSearchText.Length > 0)
                {
                    sbData.Append(FormInboxSearchQuery(strSearchText));
                }

                // The count reads only the inbox table, filtered by status and company. Search
                // text and the joins do not narrow it.
                sbCount.Append($@" select COUNT (*) RecCount from tCore_InboxOutbox_{iYear} where iStatus in ({(int)eIOStatus}) and iCompanyId = {iMapCompanyId} ");
            }

            // Closes both derived tables; the paging rule is the same as above (page 2 of 20 keeps
            // Sequence > 20).
            sbData.Append($@" ) as aa 
                                        ) As InnerTable where Sequence > {((iPageNo - 1) * iRecordsPerPage)}  order by Sequence asc  ");
            // Second statement: adds up the per-year counts into the single RecordsCount value.
            sbData.Append($@" select sum(RecCount) RecordsCount from ( {sbCount} )ct ");

            string strSqlText = sbData.ToString();                        

            int iRecordsCount = 0;
            // Same result handling as the other listing method: null passes through, and a
            // non-empty list puts the page count in iErrorNo.
            lstTolistTransactions = GetVoucherHeaderData(iCompanyId, strSqlText, ref iRecordsCount, ref iErrorNo, ref sErrorMsg);
            if (lstTolistTransactions != null)
            {
                if (lstTolistTransactions.Count > 0)
                {
                    iErrorNo = GetPageCount(iRecordsCount);
                }
                return lstTolistTransactions.ToArray();
            }
            return null;
        }

        /// <summary>
        /// To form query for Inbox search query
        /// </summary>
        /// <param name="strSearchText">Text that has to be searched in the DB</param>
        /// <returns>Query for inbox search</returns>
        private string FormInboxSearchQuery(string strSearchText)
        {
            // Builds " and (... or ...)" with a case-insensitive LIKE test on each listed column,
            // meant to be appended after an existing WHERE that defines the D, H, V, p, Ind, iCode
            // and iBook aliases.
            StringBuilder sbInboxSearchText = new StringBuilder();
            try
            {
                sbInboxSearchText.Append(" and (lower(D.iHeaderId) like '%{0}%' or ");
                sbInboxSearchText.Append("lower(H.iVoucherType) like '%{0}%' or ");
                sbInboxSearchText.Append("lower(V.sName) like '%{0}%' or ");
                sbInboxSearchText.Append("lower(H.sVoucherNo) like '%{0}%' or ");
                sbInboxSearchText.Append("lower(D.iDueDate) like '%{0}%' or ");
                sbInboxSearchText.Append("lower(p.sName) like '%{0}%' or ");
                sbInboxSearchText.Append("lower(Ind.fQuantity) like '%{0}%' or ");
                sbInboxSearchText.Append("lower(Ind.mRate) like '%{0}%' or ");
                sbInboxSearchText.Append("lower(D.iCode) like '%{0}%' or ");
                sbInboxSearchText.Append("lower(D.iBookNo) like '%{0}%' or ");
                sbInboxSearchText.Append("lower(iCode.sName) like '%{0}%' or ");
                sbInboxSearchText.Append("lower(iBook.sName) like '%{0}%' or ");
                sbInboxSearchText.Append("lower(D.mAmount1) like '%{0}%' or ");
                sbInboxSearchText.Append("lower(D.mAmount2) like '%{0}%')");
                // Search text is lowercased and each single quote is doubled so it stays inside
                // the SQL literal: "O'Brien" becomes like '%o''brien%'.
                return string.Format(sbInboxSearchText.ToString(), strSearchText.ToLower().Replace("'", "''"));
            }
            catch (Exception ) 
            {
                // On any failure, no filter is added and the caller's query runs unfiltered.
                return "";            
            
            }
        }

        /// <summary>
        /// To form query for Header search query
        /// </summary>
        /// <param name="strSearchText">Text that has to be searched in the DB</param>
        /// <returns>Query for header search</returns>
        private string FormHeaderSearchQuery(string strSearchText)
        {
            // Same pattern as the inbox search, but it mixes aliased columns (p, Ind, D, A) with
            // unqualified result names such as DebitAccount, fQuantity and mRate. It fits only a
            // query where all of those names resolve.
            StringBuilder sbHeaderSearchText = new StringBuilder();
            try
            {
                sbHeaderSearchText.Append(" and (lower(p.sName) like '%{0}%' or ");
                sbHeaderSearchText.Append("lower(p.sCode) like '%{0}%' or ");
                sbHeaderSearchText.Append("lower(Ind.fQuantity) like '%{0}%' or ");
                sbHeaderSearchText.Append("lower(D.iCode) like '%{0}%' or ");
                sbHeaderSearchText.Append("lower(D.iBookNo) like '%{0}%' or ");
                sbHeaderSearchText.Append("lower(D.mAmount1) like '%{0}%' or ");
                sbHeaderSearchText.Append("lower(D.mAmount1) like '%{0}%' or ");
                sbHeaderSearchText.Append("lower(D.iDueDate) like '%{0}%' or ");
                sbHeaderSearchText.Append("lower(fQuantity) like '%{0}%' or ");
                sbHeaderSearchText.Append("lower(mRate) like '%{0}%' or ");
                sbHeaderSearchText.Append("lower(iCode) like '%{0}%' or ");
                sbHeaderSearchText.Append("lower(iBookNo) like '%{0}%' or ");
                sbHeaderSearchText.Append("lower(DebitAccount) like '%{0}%' or ");
                sbHeaderSearchText.Append("lower(A.sName) like '%{0}%' or ");
                sbHeaderSearchText.Append("lower(mAmount2) like '%{0}%')");
                // Same quote doubling and lowercasing as in the inbox search.
                return string.Format(sbHeaderSearchText.ToString(), strSearchText.ToLower().Replace("'", "''"));
            }
            catch (Exception) 
            {
                return "";
            }
        }

        /// <summary>
        /// To get column in ascending/descending order
        /// </summary>
        /// <param name="eSortColumns">Sort column for which the order has to be determined</param>
        /// <returns>order by column name </returns>
        private string FormSortOrder(SortColumns eSortColumns)
        {
            // Returns a result-column alias for ORDER BY; callers append "desc" themselves.
            string order = string.Empty;            
            try
            {
                switch (eSortColumns)
                {
                    case SortColumns.VoucherType://VoucherType
                        order = "VoucherType"; 
                        break;
                    case SortColumns.VoucherNo://VoucherNo
                        order = "VoucherNo";
                        break;
                    case SortColumns.Date://Date
                        // Date is bracketed because the result column is aliased [Date].
                        order = "[Date]";
                        return order;
                    default:
                        // Any other enum value sorts by date, so the ORDER BY never gets an empty
                        // column.
                        return "[Date]";
                }
                return order;
            }
            catch (Exception ) 
            {
                return "";
            }
        }

        /// <summary>
        /// To get specific Inbox transactions based on HeaderId and YearIds.
        /// </summary>
        /// <param name="iCompanyId">Local Company Id</param>
        /// <param name="iMapCompanyId">Sales company Id</param>
        /// <param name="lstInboxHeaderAndYearIds">List collection of Header Id and Year Ids</param>
        /// <returns>Specific Inbox headers with limited values: Ex: Customer, VoucherNo, VoucherType etc.,</returns>
        public TransactionDetails[] GetInboxTransactionDetails(int iCompanyId, int iMapCompanyId, List<IdNamePair> lstInboxHeaderAndYearIds)
        {
            // Assigns the shared objDB field to the local company's database before the connection
            // is created from it.
            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbConnection objCon = null; 
            string strMapCompanyDB = DatabaseWrapper.GetDataBaseName(Convert.ToInt32(iMapCompanyId)); // Database name for Map Company 
            List<TransactionDetails> lstTransDetails = new List<TransactionDetails>();
            int iMapCmpYearId = FConvert.GetYearId(iMapCompanyId);

            string sHeaderIds = string.Empty;

             List<int> lstYearIds = new List<int>();
            // Each pair carries a year id in ID and a mapped header id as text in Name; the
            // distinct year ids drive one SELECT per year table.
            lstYearIds = lstInboxHeaderAndYearIds.Select(p => p.ID).ToList();
        lstYearIds=     lstYearIds.Distinct().ToList();

            try
            {
                objCon = objDB.CreateConnection();
                objCon.Open();

                string str = string.Empty;
                for (int i = 0; i < lstYearIds.Count(); i++)
                {

                     // Collects this year's header ids and converts each through Int64, so only
                     // numeric text reaches the IN list. Example: (2,"15"), (2,"16"), (3,"9") give
                     // "15,16" for year 2 and "9" for year 3. Non-numeric text throws and the
                     // method returns null.
                     sHeaderIds = String.Join(",", lstInboxHeaderAndYearIds.Where(q=>q.ID==lstYearIds[i]).Select(p => Convert.ToInt64(p.Name)));

	          		
	          		// Union All joins the per-year selects into one statement.
	          		if(i>0)
                    {
                        str +=" Union All ";
                    }


                    // Unlike the listing queries, body rows are not limited here, so a header with
                    // several body lines yields one row per line. Amount is abs(mAmount1), and the
                    // debit and credit names follow the sign of mAmount1 as in the listings.
                    str += string.Format(@"
                    select I.iInboxOutboxId InboxOutboxId, v.sName VoucherType, I.iMapHeaderId VoucherId, 
                    H.sVoucherNo VoucherNo,H.iDate [Date], ISNULL(p.sName,'') Product, ISNULL(fQuantity,0) Quantity,
                    ISNULL(Ind.mRate,0) Rate ,ISNULL(ID.iCode,0) iCode, ISNULL(ID.iBookNo,0) iBookNo, 
                    case when mAmount1 < 0 then iCode.sName else iBook.sName end DebitAccount,               
                    case when mAmount1 > 0 then iCode.sName else iBook.sName end CreditAccount , I.iStatus, abs(mAmount1) Amount, mAmount2
                    from tCore_InboxOutbox_{0} I left join
                    {2}.dbo.tCore_Data_{3} ID on I.iMapHeaderId= ID.iHeaderId left join	
                    {2}.dbo.tCore_Header_{3} H on H.iHeaderId= I.iMapHeaderId left join
                    {2}.dbo.tCore_Indta_{3} Ind on Ind.iBodyId = ID.iBodyId left join
                    {2}.dbo.cCore_Vouchers_{3} v on v.iVoucherType= H.iVoucherType left join
                    {2}.dbo.mCore_Product p on p.iMasterId=Ind.iProduct and p.iStatus <> 5  left join
                    {2}.dbo.mCore_Account iCode on iCode.iMasterId= iCode and iCode.iStatus <> 5 left join 
                    {2}.dbo.mCore_Account iBook on iBook.iMasterId= iBookNo and iBook.iStatus <> 5 
                    where I.iMapHeaderId in ({1}) and I.iCompanyId = {4}", 
                    lstYearIds[i], sHeaderIds, strMapCompanyDB, iMapCmpYearId, iMapCompanyId);
                }
                IDataReader dr = objDB.ExecuteReader(CommandType.Text, str);
                while (dr.Read())
                {
                    TransactionDetails Transactions = new TransactionDetails();
                    // HeaderId is filled from the inbox row id, not from the mapped voucher header
                    // id.
                    Transactions.HeaderId = Convert.ToInt32(dr["InboxOutboxId"]);
                    Transactions.VoucherNo = dr["VoucherNo"].ToString();
                    Transactions.VoucherType = dr["VoucherType"].ToString();
                    Transactions.Date = Convert.ToInt32(dr["Date"]);
                    Transactions.Product = dr["Product"].ToString();
                    // Quantity is stored as an absolute value, so a negative body quantity reads
                    // as positive.
                    Transactions.Quantity = Math.Abs(Convert.ToDecimal(dr["Quantity"]));
                    Transactions.Rate = Math.Abs(Convert.ToInt32(dr["Rate"]));
                    Transactions.CreditAccount = dr["CreditAccount"].ToString();
                    Transactions.DebitAccount = dr["DebitAccount"].ToString();
                    Transactions.Amount = Convert.ToDecimal(dr["Amount"]);
                    lstTransDetails.Add(Transactions);
                }
                dr.Close();
              
                // The list is created up front, so a successful read returns an array, empty when
                // no rows match.
                if (lstTransDetails != null)
                {
                    return lstTransDetails.ToArray();
                }
                return null;
            }
            catch (Exception ) {
                // Any failure returns null with no error details, since this method has no error
                // outputs.
                return null; 
            }
            finally
            {
                // The connection is closed here on both the success and the failure path.
                if (objCon.State == ConnectionState.Open)
                {
                    objCon.Close();
                }
                
            }
        }

        /// <summary>
        /// To get all the source companies for whom the tartget has any data in Inbox with common year.
        /// Ex: If Target is having inbox data pertaining to FY2012 from source X and source Y. 
        /// He will get X and Y ask output for this function. But for a specific year user has to call this function for that specific year.
        /// </summary>
        /// <param name="iCompanyId">Local Company Id</param>
        /// <param name="iErrorNo">Error number to be returned to the caller</param>
        /// <param name="strErrorMsg">Error message to be returned to the caller</param> 
        /// <returns>Array of Company Id's in the inbox with common year</returns>
        public int[] GetSourceCompaniesList(int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            // Holds one entry per inbox row read, so a company with many rows appears many times.
            List<int> lstcmpIds = new List<int>();
            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            try
            {
                using (DbConnection objDbConnection = objDB.CreateConnection())
                {
                    objDbConnection.Open();

                    // Reads only the current year's inbox table of the local company.
                    string strSql = string.Format(@"select iCompanyId from tCore_InboxOutbox_{0}",
                                     FConvert.GetYearId(iCompanyId));

                    IDataReader iData = objDB.ExecuteReader(CommandType.Text, strSql);
                    while (iData.Read())
                    {
                        lstcmpIds.Add(Convert.ToInt32(iData["iCompanyId"]));
                    }
                    iData.Close();
                    objDbConnection.Close();
                }
                // Success sets iErrorNo to 0 but leaves strErrorMsg unchanged.
                iErrorNo = 0;
                return lstcmpIds.ToArray();

            }
            catch (Exception ex)
            {
                // Failure returns null, with -1 and the exception text as the error outputs.
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// To modify the status of inbox header in inboxoutbox tables
        /// </summary>
        /// <param name="iCompanyId">Local Company Id</param>
        /// <param name="iMapCompanyId">Sales company Id</param>
        /// <param name="strInbxOtbxIds">Inbox Outbox Ids to move to default status or reject status</param>
        /// <param name="bIsReject">Boolean(true/false) if true then headers will be moved to reject status else to default status</param>
        /// <param name="iErrorNo">Error number to be returned to the caller</param>
        /// <param name="sErrorMsg">Error message to be returned to the caller</param>
        /// <returns>Inbox headers with limited values: Ex: Customer, VoucherNo, VoucherType etc.,</returns>
        public Transactions[] MoveToInbxOrRejectInbxTrans1(int iCompanyId, int iMapCompanyId, string strInbxOtbxIds, bool bIsReject, ref int iErrorNo, ref string sErrorMsg) 
        {
            // Assigns the shared objDB field for the local company; both status updates and the
            // re-read below run against it.
            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbConnection objCon = null;     
            List<Transactions> lstTolistTransactions = new List<Transactions>();

            try
            {
                objCon = objDB.CreateConnection();
                objCon.Open();

                string srtMapCompanyDB = DatabaseWrapper.GetDataBaseName(Convert.ToInt32(iMapCompanyId));
                
                /////////    Move to Inbox & Reject Inbox
                string strSql = string.Format(
                    @"update tCore_InboxOutbox_{2} set iStatus={0} where 
                    iInboxOutboxId in ({1});
                    update {3}.dbo.tCore_InboxOutbox_{2} set iStatus = {4} where 
                    iCurrentHeaderId in (select iMapHeaderId from tCore_InboxOutbox_{2} where iInboxOutboxId in ({1}))
                    and iCompanyId = {5}",
                (bIsReject == true) ? Convert.ToInt32(InboxOutboxStatus.RejectedInbox) : Convert.ToInt32(InboxOutboxStatus.Inbox),
                                       string.Join(",", strInbxOtbxIds.Split(',').Select(s => Convert.ToInt64(s.Trim()))), 
                                       FConvert.GetYearId(iCompanyId),                                       
                                       srtMapCompanyDB,
                                        (bIsReject == true) ? Convert.ToInt32(InboxOutboxStatus.RejectedOutbox) : Convert.ToInt32(InboxOutboxStatus.Outbox),
                                       iCompanyId);
                                       
                objDB.ExecuteNonQuery(CommandType.Text, strSql);

                //////     Get all Inbox records for these headers
                string strSql1 = string.Format(@"
                create table #VoucherHdr (iInboxOutboxId int, iVoucherId int, iCode int, iBookNo int, sProduct varchar(256), fQuantity decimal, mRate money,mAmount1 money,mAmount2 money)
                create table #InboxOutboxIds(iInboxOutboxId int, iRank int)
                insert into #InboxOutboxIds
                select iInboxOutboxId, ROW_NUMBER() over( order by iInboxOutboxId) as Rank 
                from tCore_InboxOutbox_{0} where iStatus in ({1},{2})

                declare @MinRank as int 
                declare @MaxRank as int 
                declare @InboxOutboxId as int
                set @MinRank = (select top 1 iRank from #InboxOutboxIds order by iRank asc)
                set @MaxRank = (select top 1 iRank from #InboxOutboxIds order by iRank desc)
                while (@MinRank <= @MaxRank)
                begin
                set @InboxOutboxId = (select iInboxOutboxId from #InboxOutboxIds where iRank= @MinRank)
                insert into #VoucherHdr(iInboxOutboxId,iVoucherId, iCode, iBookNo , sProduct, 
						                fQuantity, mRate,mAmount1,mAmount2)
                    Select top 1 I.iInboxOutboxId, D.iHeaderId, D.iCode,D.iBookNo,  ISNULL(p.sName,''), 
                    ISNULL(Ind.fQuantity,0), ISNULL(Ind.mRate,0) , D.mAmount1,D.mAmount2
                    from {3}.dbo.tCore_Data_{0} D left join 
                    tCore_InboxOutbox_{0} I on I.iMapHeaderId = D.iHeaderId left join
	                {3}.dbo.tCore_Indta_{0} Ind on Ind.iBodyId = D.iBodyId left join 
	                {3}.dbo.mCore_Product p on p.iMasterId = Ind.iProduct and p.iStatus <> 5 
	                where I.iInboxOutboxId = @InboxOutboxId
                    set @MinRank = @MinRank+1
                end
                drop table #InboxOutboxIds

                select iInboxOutboxId InboxOutboxId, VoucherId, D.iVoucherType VoucherTypeId, VoucherType, 
                D.sVoucherNo VoucherNo,D.iCreatedDate [Date],sProduct Product, fQuantity Quantity, mRate Rate, iCode, 
                iBookNo, DebitAccount, A.sName CreditAccount, mAmount1, mAmount2,D.iStatus Status  from 
                (select t.iInboxOutboxId, t.iVoucherId VoucherId, h.iVoucherType, v.sName VoucherType, 
                '' sVoucherNo,I.iCreatedDate, t.sProduct, t.iCode, A.sName DebitAccount,t.iBookNo
                ,t.fQuantity,t.mRate, t.mAmount1,t.mAmount2, I.iStatus from tCore_InboxOutbox_{0} I  left join
                {3}.dbo.tCore_Header_{0} h on h.iHeaderId = I.iMapHeaderId inner join
                #VoucherHdr t on t.iInboxOutboxId= I.iInboxOutboxId left join 
                {3}.dbo.mCore_Account A on A.iMasterId= (case when t.mAmount1<=0 then iCode else iBookNo end) and  A.iStatus <> 5 left join
                {3}.dbo.cCore_Vouchers_{0} v on v.iVoucherType = h.iVoucherType) D left join
                {3}.dbo.mCore_Account A on A.iMasterId= (case when mAmount2<=0 then iCode else iBookNo end) and  A.iStatus <> 5 
                drop table #VoucherHdr ",
                                   FConvert.GetYearId(iCompanyId), Convert.ToInt32(InboxOutboxStatus.Inbox),
                                   Convert.ToInt32(InboxOutboxStatus.RejectedInbox), srtMapCompanyDB);

                // The inner A join picks DebitAccount from iCode when mAmount1 <= 0, otherwise
                // from iBookNo; the outer A join picks CreditAccount the same way from mAmount2.
                int iRecordsCount = 0;
                lstTolistTransactions = GetVoucherHeaderData(iCompanyId, strSql1, ref iRecordsCount, ref iErrorNo, ref sErrorMsg);
                // Error outputs are reset after the read, replacing whatever GetVoucherHeaderData
                // set.
                iErrorNo = 0;
                sErrorMsg = "";
                if (lstTolistTransactions != null) 
                { 
                    return lstTolistTransactions.ToArray(); 
                }
                return null;
            }
            catch (Exception Ex)
            {
                // Failure in the updates or the read returns null with -1 and the exception
                // message.
                iErrorNo = -1;
                sErrorMsg = Ex.Message.ToString();
                return null;
            }
            finally
            {
                // Close Connection
                if (objCon.State == ConnectionState.Open)
                {
                    objCon.Close();
                }
            }
        }

        /// <summary>
        /// Per-year form of the move: pairs carry a year id in ID and a local inbox row id as text
        /// in Name. The statuses are updated year by year, and page 1 of a listing is returned with
        /// the caller's search text and sort column.
        /// </summary>
        public Transactions[] MoveToInbxOrRejectInbxTrans(int iCompanyId, int iMapCompanyId, List<IdNamePair> lstIOAndYearIds, bool bIsReject,
                                                                                                string strSearchText, SortColumns eSortColumn, ref int iErrorNo, ref string sErrorMsg)
        {
            // Assigns the shared objDB field; GetInboxTransactions, called below, runs with the
            // same company id.
            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbConnection objCon = null;
            List<Transactions> lstTolistTransactions = new List<Transactions>();
            string strInbxOtbxIds = string.Empty;

            List<int> lstYearIds = new List<int>();
            // Distinct year ids: one pair of UPDATE statements runs per year.
            lstYearIds = lstIOAndYearIds.Select(p => p.ID).ToList();
            lstYearIds = lstYearIds.Distinct().ToList();
            

            try
            {
                objCon = objDB.CreateConnection();
                objCon.Open();

                string srtMapCompanyDB = DatabaseWrapper.GetDataBaseName(Convert.ToInt32(iMapCompanyId));
                int iMapCmpYearId = FConvert.GetYearId(iMapCompanyId);

                /////////    Move to Inbox & Reject Inbox
                for (int i = 0; i < lstYearIds.Count(); i++)
                {
                    // Example: (4,"101"), (4,"102"), (5,"7") update rows 101 and 102 in
                    // tCore_InboxOutbox_4, then row 7 in tCore_InboxOutbox_5.
                    strInbxOtbxIds = String.Join(",", lstIOAndYearIds.Where(q => q.ID == lstYearIds[i]).Select(p => Convert.ToInt64(p.Name)));

                    // The local table follows the pair's year, while the mapped company's table
                    // always uses that company's current year id ({6}). Otherwise the status
                    // values and matching rule are the same as in MoveToInbxOrRejectInbxTrans1.
                    string strSql = string.Format(
                    @"update tCore_InboxOutbox_{2} set iStatus={0} where 
                        iInboxOutboxId in ({1});
                        update {3}.dbo.tCore_InboxOutbox_{6} set iStatus = {4} where 
                        iCurrentHeaderId in (select iMapHeaderId from tCore_InboxOutbox_{2} where iInboxOutboxId in ({1}))
                        and iCompanyId = {5}",
                    (bIsReject == true) ? Convert.ToInt32(InboxOutboxStatus.RejectedInbox) : Convert.ToInt32(InboxOutboxStatus.Inbox),
                                       strInbxOtbxIds,
                                       lstYearIds[i],                                                                             
                                       srtMapCompanyDB,
                                        (bIsReject == true) ? Convert.ToInt32(InboxOutboxStatus.RejectedOutbox) : Convert.ToInt32(InboxOutboxStatus.Outbox),
                                       iCompanyId, iMapCmpYearId);

                    // Each year's batch runs on its own; years already updated stay changed if a
                    // later one fails.
                    objDB.ExecuteNonQuery(CommandType.Text, strSql);
                }

                // After a reject, the list for status value 0 (all years) is returned; after a
                // restore, the list for RejectedInbox (current year only). Either way the caller
                // gets the view the moved rows left. iErrorNo then holds the page count from that
                // call.
                lstTolistTransactions = GetInboxTransactions(iCompanyId, iMapCompanyId,
                            (bIsReject == true) ? 0 : InboxOutboxStatus.RejectedInbox, 1, strSearchText, eSortColumn, ref iErrorNo, ref sErrorMsg).ToList();

                if (lstTolistTransactions != null)
                {
                    return lstTolistTransactions.ToArray();
                }
                return null;
            }
            catch (Exception Ex)
            {
                // Any failure in the updates or the re-read returns null with -1 and the exception
                // message.
                iErrorNo = -1;
                sErrorMsg = Ex.Message.ToString();
                return null;
            }
            finally
            {
                // Close Connection
                if (objCon.State == ConnectionState.Open)
                {
                    // The connection opened above is closed here on every path where it reached
                    // the open state.
                    objCon.Close();
                }
            }
        }
    }
}
