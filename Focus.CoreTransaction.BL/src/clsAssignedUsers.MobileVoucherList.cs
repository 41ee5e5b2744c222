/*
 * Builds and runs one large SQL batch that returns a page of vouchers for mobile allocation
 * screens. It lists either vouchers that still have quantity left to allocate (bAllocated false)
 * or vouchers already allocated to users with a given AllocationStatus. It first reads
 * quantity-decimal and tag preferences and maps the child voucher type to an AllocationType. For
 * pending lists it then collects the ids of transactions that still have unallocated quantity and
 * loads them into a #Table temp table that the main query joins. The select columns, HAVING,
 * WHERE/GROUP BY and joins are each chosen by allocation type and bAllocated, so these pieces must
 * stay consistent with each other. Rows come back as raw object arrays, together with the linked
 * voucher types that share the target type's high byte.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Text;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common;
using Focus.Common.BL;
using Focus.Common.DataStructs;

using Focus.CoreMasters.DataStructs;
using Focus.CoreMasters.BL;

using Focus.Masters.DataStructs;
using Focus.Masters.BL;

using Focus.TranSettings.DataStructs;

using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;

namespace Focus.CoreTransaction.BL
{
    public partial class clsAssignedUsers : iAllocatedUsers
    {
        /// <summary>
        /// Returns null on any failure and puts the exception text in strErrorMsg. iNoOfRowsInPage
        /// above zero turns on paging with a 1-based iPageNo. iBinId and iHeaderId above zero
        /// narrow the result, and bConsiderTodayDate drops vouchers dated after today. The same
        /// inputs drive every branch below, so a change to one branch usually needs matching
        /// changes in the select, GROUP BY and join text.
        /// </summary>
        public MobileVoucherList GetMobileVoucherList(int iBaseChildVoucherType, int iTargetVoucherType, int iColumnCount, int iNoOfRowsInPage, int iPageNo, AllocationStatus AllocStatus, bool bAllocated, int iUserId, int iCompanyId, ref string strErrorMsg, int iLanguageId, int iBinId, int iHeaderId, bool bConsiderTodayDate)
        {
            // Entry and exit timestamps go to MobileMethodLog.txt. The finally block writes the
            // exit line on both success and failure, so the two lines always pair up.
            FConvert.LogFile("MobileMethodLog.txt", "GetMobileVoucherList Entered : " + DateTime.Now.ToString());
            MobileVoucherList data = new MobileVoucherList();
            // objDB is a class field, not a local. Every query in this method runs through this
            // per-company database, so concurrent calls on the same instance share and overwrite
            // it.
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            // Each result row is kept as an object array, in the column order of the SELECT built
            // below. The list is copied into data.Data after the queries finish.
            List<object[]> lstAllocateDetails = new List<object[]>();
            List<object[]> lstLinkedVoucherType = new List<object[]>();
            try
            {
                // YearId picks the year-suffixed tables such as tCore_Header_{YearId}. Some fixed
                // queries below name the _0 tables directly instead.
                int YearId = FConvert.GetYearId(iCompanyId);
                // The connection created here is disposed when the block ends. The queries run
                // through objDB's own execute methods, not through this connection object.
                using (objDB.CreateConnection())
                {
                // The quantity preference (field 0) gives the decimal places used in every
                // decimal(18,n) cast below; a value of 3 yields decimal(18,3). Convert.ToInt32
                // turns a null scalar (no row) into 0.
                String sqlStr = string.Format("select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Quantity), 0);
                Int32 iQtyDecimals = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sqlStr));
                String strTagTable = "";
                // Tags preference field 1 holds a tag id. When it is positive, its master table
                // name is resolved and later used as the WH table in the Inspection joins.
                sqlStr = string.Format("select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.TAGS), 1);
                Int32 iTagId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sqlStr));
                String tag = iTagId > 0 ? GetTagTableName(iTagId, iCompanyId, ref strTagTable).Trim() : "";
                // Tags preference field 16 holds the container tag id. iContTagId above zero moves
                // StockReceipt into its own branch, which reads Inv.sCode from the resolved table
                // through B.iAllocTag. strTagTable is passed by ref and rewritten by each
                // GetTagTableName call.
                sqlStr = string.Format("select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.TAGS), 16);
                Int32 iContTagId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sqlStr));
                String container = iTagId > 0 ? GetTagTableName(iContTagId, iCompanyId, ref strTagTable).Trim() : "";
                // When IsMemoryDb is true for the year, the ReadUncommitted hint is left out.
                // Otherwise it is inserted after the allocation-detail table names wherever
                // {Nolock} appears.
                String Nolock = IsMemoryDb(FConvert.GetYearId(iCompanyId)) ? " " : " with (ReadUncommitted) ";
                AllocationType enmAllocationType = AllocationType.Invoice;
                // StockReceipt and DebitNote are matched by their full value. Every other type is
                // reduced to its high byte by masking with 0xFF00, so for example 0x2301 becomes
                // 0x2300 and then matches the family constant in the switch.
                int iOldAllocationType = iBaseChildVoucherType;
                if (iBaseChildVoucherType == ((Int32)Vouchers.StockReceipt) || iBaseChildVoucherType == ((Int32)Vouchers.DebitNote))
                    iOldAllocationType = iBaseChildVoucherType;
                else
                    iOldAllocationType = iBaseChildVoucherType & 0xFF00;
                // Maps the voucher family to the allocation flow as the names pair up below. A
                // type not listed keeps the Invoice default set above.
                switch (iOldAllocationType)
                {
                    case ((Int32)Vouchers.GoodsReceiptNote):
                        enmAllocationType = AllocationType.Invoice;
                        break;
                    case ((Int32)Vouchers.StockDelivery):
                        enmAllocationType = AllocationType.StockDelivery;
                        break;
                    case ((Int32)Vouchers.Inspection):
                        enmAllocationType = AllocationType.Inspection;
                        break;
                    case ((Int32)Vouchers.PurchaseInvoice):
                        enmAllocationType = AllocationType.StockReceipt;
                        break;
                    case ((Int32)Vouchers.DeliveryNote):
                        enmAllocationType = AllocationType.PickList;
                        break;
                    case ((Int32)Vouchers.StockReceipt):
                        enmAllocationType = AllocationType.Receipt;
                        break;
                    case ((Int32)Vouchers.DebitNote):
                        enmAllocationType = AllocationType.DebitNote;
                        break;
                    case ((Int32)Vouchers.StockIssue):
                        enmAllocationType = AllocationType.StockIssue;
                        break;
                }
                // exceptionTagValue later carries the WHERE and GROUP BY text. sfilterCondition
                // carries the positive-quantity filter.
                string exceptionTagValue = String.Empty;
                string sfilterCondition = string.Empty;
                string sJoin = String.Empty;
                string sCon = string.Empty;
                // Holds the pending transaction ids as text, in the form " 12 ,15 ,20". When it
                // stays empty on a pending list, the query is forced to return nothing for every
                // type except Inspection.
                StringBuilder sblistOfTransQuery = new StringBuilder();
                // Holds one entry per candidate voucher line, with its bins and quantity. These
                // entries are compared against the already-allocated totals in lstDetails.
                List<Focus.CoreTransaction.DataStructs.AllocateUserTableDetails> lstTranBin = new List<AllocateUserTableDetails>();
                // Returns 1 when the header-data table for this voucher type (for example
                // tCore_HeaderData5_0 for type 5, year 0) has a Customers column. The result only
                // decides which account join Inspection uses.
                String query = string.Format("if not exists (Select name from sys.columns where object_id = (select object_id from sys.tables where name = 'tCore_HeaderData{1}_{0}') And name = 'Customers')\r\n" +
                                                    "Begin SELECT 0 End ELSE BEGIN SELECT 1 END", YearId, iBaseChildVoucherType);
                bool bCustomerHeaderField = Convert.ToBoolean(objDB.ExecuteScalar(CommandType.Text, query));
                // Pending path: works out which transactions still have quantity left to allocate
                // before the main query is built.
                if (bAllocated == false)
                {
                    AllocateUserTableDetails Alloc = new AllocateUserTableDetails();
                    List<AllocateUserTableDetails> lstDetails = new List<AllocateUserTableDetails>();
                    // Inspection skips this step, so lstDetails stays empty and every Inspection
                    // candidate line counts as pending. Its ids come from a stored procedure
                    // later.
                    if (enmAllocationType != AllocationType.Inspection)
                    {
                        string str = string.Empty;
                        // Totals allocated quantity per transaction and from/to bin pair, for
                        // headers of this voucher type, leaving out allocation rows with status 4
                        // or 5. abs makes the totals positive so they compare directly with line
                        // quantities.
                        str = string.Format("select iTransactionId,iBinId,iToBinId,abs(isnull(sum(dAllocatedQty),0)) dAllocatedQty\r\n" +
                                                    "from tCore_AllocateUserDetails_0  {1}\r\n" +
                                                    "join tCore_Header_0  on tCore_AllocateUserDetails_0.iHeaderId=tCore_Header_0.iHeaderId\r\n\t\t\t\t\t\t" +
                                                    "where iVoucherType={0} and istatus not in (4,5) group by iTransactionId,iBinId,iToBinId ", iBaseChildVoucherType, Nolock);
                        // Readers are closed explicitly right after reading, before the next
                        // command runs on objDB.
                        IDataReader dr = objDB.ExecuteReader(CommandType.Text, str);
                        while (dr.Read())
                        {
                            Alloc = new AllocateUserTableDetails();
                            Alloc.TransactionId = Convert.ToInt64(dr["iTransactionId"]);
                            Alloc.Quantity = Convert.ToDecimal(dr["dAllocatedQty"]);
                            Alloc.FromBin = Convert.ToInt32(dr["iBinId"]);
                            Alloc.ToBin = Convert.ToInt32(dr["iToBinId"]);
                            lstDetails.Add(Alloc);
                        }
                        dr.Close();
                    }
                    // Invoice uses one fixed batch. It first fills #tabTransIds with lines whose
                    // link value (base minus consumed) is still positive and whose link is open,
                    // plus child lines whose iMainBodyId points at them. It then returns distinct
                    // transaction ids whose line is not base-closed and whose quantity exceeds the
                    // quantity allocated at status 3 or below. For example, a line of 10 with 4
                    // allocated is returned; with 10 allocated it is not.
                    if (bAllocated == false && enmAllocationType == AllocationType.Invoice)
                    {
                        String sqlStr1 = string.Empty;
                        sqlStr1 = string.Format(" \r\n                        IF OBJECT_ID('tempdb..#tabTransIds') IS NOT NULL DROP TABLE #tabTransIds\r\n\t\t\t\t\t\tCreate table #tabTransIds (iTransactionId bigint,iBodyId int)\r\n                    insert into #tabTransIds \r\n" +
                           "                    select iTransactionId,iBodyId from tCore_Data_0 D \r\n                    --join tCore_Header_0 H on D.iHeaderId=H.iHeaderId\r\n" +
                           "                    join \r\n                    (\r\n\t                    select irefid--,sum(case when bBase = 1 then fValue else -fValue end)  \r\n\t                    from tCore_Links_0 L \r\n\t                    where iLinkId = 587211776\r\n\t                    group by iRefId\r\n\t                    having sum(case when bBase = 1 then fValue else -fValue end)>0)A" +
                           " on  A.iRefId=D.iTransactionId   \r\n                         join (select iRefId from tCore_Links_0 where iLinkId=587211776 and bClosed=0\r\n\t\t\t\t\t\t                              )Link on Link.iRefId=D.iTransactionId --where iVoucherType=8960 \r\n\r\n" +
                           "\t\t\t\t\tinsert  #tabTransIds  (iTransactionId,iBodyId )\r\n\t\t\t        select D.iTransactionId,D.iBodyId  from dbo.tCore_Data_0 D  \r\n" +
                           "\t\t\t        inner join #tabTransIds a on D.iMainBodyId=a.iBodyId  \r\n\r\n\t\t\t\t\t--contains pending vouchers\r\n\t\t\t\t\t--select * from #tabTransIds\r\n\r\n" +
                            "\t\t\t\t\tSelect distinct Transactions.iTransactionId\r\n\t\t\t        from (\r\n\t\t\t        Select distinct CD.iTransactionId, 0 iBin, 0 iBin2, cast(abs(CI.fQuantityInBase) as decimal(18,7)) fQuantity   \r\n\t\t\t        from dbo.tCore_Header_0 CH   \r\n" +
                            "\t\t\t        inner join   \r\n                                                    dbo.tCore_Data_0 CD  on CH.iHeaderId=CD.iHeaderId --and CH.iDate>132319233  \r\n" +
                            "\t\t            --inner join   \r\n                                                   -- dbo.tCore_Bins_0 B  on  B.iBodyId=CD.iBodyId  inner JOIN  \r\n                                                    --dbo.tCore_Bins_0 B2   on  B2.iBodyId=CD.iMainBodyId   \r\n" +
                            "                                                    join dbo.tCore_Indta_0 CI  on CI.iBodyId=CD.iBodyId  \r\n                                                    join #tabTransIds AA on AA.iBodyId=CD.iTransactionId                                                                                               \r\n" +
                            "\t\t\t        left join (select tCore_AllocateUserDetails_0.iTransactionId, 0 iBinId,0 iToBinId,abs(isnull(sum(dAllocatedQty),0)) dAllocatedQty  \r\n                                                        from dbo.tCore_AllocateUserDetails_0 \r\n" +
                            "\t\t\t\t\t\t\t\t\t\t\t\t        join dbo.tCore_Header_0  on tCore_AllocateUserDetails_0.iHeaderId=tCore_Header_0.iHeaderId  \r\n                    where iVoucherType = 8960  and   \r\n                    iStatus <=3 group by tCore_AllocateUserDetails_0.iTransactionId) AllocatedDetails on  \r\n                    AllocatedDetails.iTransactionId= CD.iTransactionId \r\n\t\t\t\t\t--and AllocatedDetails.iBinId=B.iBin and AllocatedDetails.iToBinId= B2.iBin  \r\n  \r\n" +
                            "                    left join (select iRefId from dbo.tCore_Data_0  D join dbo.tCore_Links_0 L on D.iTransactionId=L.iRefId  \r\n                    where iLinkId =587211776  \r\n                    and bBase = 1 and bClosed = 1)CloseTransIds on CloseTransIds.iRefId = CD.iTransactionId  \r\n" +
                            "               \r\n                    WHERE   \r\n                    CH.iVoucherType = 8960   \r\n                    and CloseTransIds.iRefId  IS  NULL  \r\n" +
                            "                    and CI.fQuantity > 0 and isnull(CI.fQuantity,0)>isnull(AllocatedDetails.dAllocatedQty,0)  \r\n                    --and (AllocatedDetails.iTransactionId is null )  --or AllocatedDetails.iBinId is null or AllocatedDetails.iToBinId is null\r\n" +
                            "\t\t\t        ) Transactions\r\n\t\t\t        left join (select a.iTransactionId,0 iBinId, 0 iToBinId,sum(dAllocatedQty) dAllocatedQty\r\n" +
                            "\t\t\t\t        from dbo.tCore_AllocateUserDetails_0 a\r\n" +
                            "\t\t\t\t        join dbo.tCore_Header_0 h on a.iHeaderId=h.iHeaderId\r\n\t\t\t\t        where iVoucherType=8960 \r\n" +
                            "\t\t\t\t        and istatus <=3 \r\n\t\t\t\t        group by A.iTransactionId\r\n\t\t\t        ) AllocQty on Transactions.iTransactionId= AllocQty.iTransactionId \r\n\t\t\t\t\t--and Transactions.iBin= AllocQty.iBinId \r\n" +
                            "\t\t\t         and Transactions.fQuantity<= isnull(AllocQty.dAllocatedQty ,0) \r\n\t\t\t\t\t --and Transactions.iBin2= AllocQty.iToBinId ", iQtyDecimals, Nolock, iBaseChildVoucherType);
                        // CommandTimeout 0 lets the batch run without a time limit.
                        IDbCommand cmd0 = objDB.GetSqlStringCommand(sqlStr1);
                        cmd0.CommandTimeout = 0;
                        IDataReader dr = objDB.ExecuteReader(cmd0);
                        while (dr.Read())
                        {
                            // The first id is written without a comma and later ones with a
                            // leading comma. fCore_GetTableFromString later splits this text on
                            // ','.
                            if (sblistOfTransQuery.Length <= 0)
                                sblistOfTransQuery.Append(string.Format(" {0}", Convert.ToInt64(dr["iTransactionId"])));
                            else
                                sblistOfTransQuery.Append(string.Format(" ,{0}", Convert.ToInt64(dr["iTransactionId"])));
                        }
                        dr.Close();
                    }
                    else
                    {
                        // Non-Invoice types: builds the set of completed transactions whose linked
                        // value nets to zero (base minus consumed equals 0). The link id comes
                        // from GetLinkIdForVoucherType for this voucher type.
                        FConvert.LogFile("MobileMethodLog.txt", "GetMobileVoucherList Entered : Loaded user table " + DateTime.Now.ToString());
                        sblistOfTransQuery = new StringBuilder();
                        StringBuilder strQuery = new StringBuilder();
                        strQuery.Append(string.Format(" Declare @tabTransIds as table(iTransactionId bigint,iBodyId int)\r\n                            insert into @tabTransIds \r\n                            select iTransactionId,iBodyId  from tCore_Data_0 D \r\n                            join tCore_Header_0 H  on D.iHeaderId=H.iHeaderId\r\n                            join \r\n                            (\r\n\t                            select irefid--,sum(case when bBase = 1 then fValue else -fValue end)  \r\n\t                            from tCore_Links_0 L \r\n\t                            where iLinkId = {1}\r\n\t                            group by iRefId\r\n\t                            having sum(case when bBase = 1 then fValue else -fValue end)=0\r\n                            ", YearId, GetLinkIdForVoucherType(iBaseChildVoucherType)));
                        // For Receipt and Inspection, transactions with a closed base link also
                        // count as completed, even when their linked value has not netted to zero.
                        if (enmAllocationType == AllocationType.Invoice || enmAllocationType == AllocationType.Receipt || enmAllocationType == AllocationType.Inspection)
                            strQuery.Append(string.Format(" union\r\n\t\t\t\t\t\t        select iRefId from tCore_Links_0  where iLinkId={1} and bBase=1 and bClosed=1\r\n                                ", YearId, GetLinkIdForVoucherType(iBaseChildVoucherType)));
                        strQuery.Append(string.Format(")A on A.iRefId=D.iTransactionId --where iVoucherType={1} \r\n                            ", YearId, iBaseChildVoucherType));
                        // For these types, lines whose iMainBodyId points at a completed line are
                        // added to the completed set. A line finished through a linked
                        // counter-entry is then excluded too.
                        if (enmAllocationType == AllocationType.StockReceipt || enmAllocationType == AllocationType.Receipt || enmAllocationType == AllocationType.StockIssue || enmAllocationType == AllocationType.DebitNote || enmAllocationType == AllocationType.PickList || enmAllocationType == AllocationType.Inspection || enmAllocationType == AllocationType.StockDelivery)
                        {
                            strQuery.Append(string.Format(" \r\n                                --Inserting Positive transactionIds which are completed by using Negative completed transactionids. So that they should be considered as completed\r\n                                insert into @tabTransIds\r\n                                --select itransactionid,ibodyid from tCore_Data_{0}   where iMainBodyId in (select ibodyid from @tabTransIds )\r\n                                select tCore_Data_{0}.iTransactionId,tCore_Data_{0}.iBodyId  from tCore_Data_{0}   inner join @tabTransIds a on tCore_Data_{0}.iMainBodyId=a.iBodyId\r\n                                ", YearId));
                        }
                        // Chooses the candidate-line query. Invoice reports no bins and the base
                        // quantity. StockIssue and StockDelivery report the line's own bin B and
                        // the absolute base quantity. The rest report bin B plus the parent line's
                        // bin B2, with abs(B2.fQuantity) as the quantity.
                        if (enmAllocationType == AllocationType.Invoice)
                        {
                            strQuery.Append(string.Format("Select distinct CD.iTransactionId, 0 iBin, 0 iBin2,CI.fQuantityInBase fQuantity from tCore_Header_{0} CH  inner join \r\n                                               tCore_Data_{0} CD  on CH.iHeaderId=CD.iHeaderId inner join \r\n                                               tCore_Indta_{0} CI  on CI.iBodyId=CD.iBodyId\r\n                                                left join @tabTransIds AA on AA.iTransactionId=CD.iTransactionId ", YearId));
                        }
                        else if (enmAllocationType == AllocationType.StockIssue || enmAllocationType == AllocationType.StockDelivery)
                        {
                            strQuery.Append(string.Format("Select distinct CD.iTransactionId, B.iBin, 0 iBin2, abs(CI.fQuantityInBase)fQuantity from tCore_Header_{0} CH  inner join \r\n                                               tCore_Data_{0} CD  on CH.iHeaderId=CD.iHeaderId inner join \r\n                                               tCore_Bins_{0} B  on  b.iBodyId=CD.iBodyId  join \r\n                                               tCore_Indta_{0} CI  on CI.iBodyId=CD.iBodyId                                                 \r\n                                    left join @tabTransIds AA on AA.iTransactionId=CD.iTransactionId ", YearId));
                        }
                        else
                        {
                            strQuery.Append(string.Format("Select distinct CD.iTransactionId, B.iBin, B2.iBin iBin2,abs(B2.fQuantity)fQuantity from tCore_Header_{0} CH  inner join \r\n                                               tCore_Data_{0} CD  on CH.iHeaderId=CD.iHeaderId inner join \r\n                                               tCore_Bins_{0} B  on  b.iBodyId=CD.iBodyId  join \r\n                                               tCore_Indta_{0} CI  on CI.iBodyId=CD.iBodyId inner JOIN\r\n                                                tCore_Bins_{0} B2   on  B2.iBodyId=CD.iMainBodyId\r\n                                    left join @tabTransIds AA on AA.iTransactionId=CD.iTransactionId ", YearId));
                        }
                        // Keeps authorised lines of this voucher type that are not in the
                        // completed set. The left join followed by IS NULL acts as an anti-join.
                        strQuery.Append(string.Format(" WHERE CH.iVoucherType ={0} and CD.iAuthStatus = 1 AND AA.iTransactionId  IS  NULL  ", iBaseChildVoucherType));
                        // These types keep only positive-quantity lines. StockIssue keeps lines of
                        // either sign, and its quantity was already made absolute.
                        if (enmAllocationType == AllocationType.StockReceipt || enmAllocationType == AllocationType.Receipt || enmAllocationType == AllocationType.DebitNote || enmAllocationType == AllocationType.PickList || enmAllocationType == AllocationType.Inspection || enmAllocationType == AllocationType.StockDelivery)
                        {
                            strQuery.Append(string.Format(" and CI.fQuantity > 0 "));
                        }
                        IDbCommand cmd0 = objDB.GetSqlStringCommand(strQuery.ToString());
                        cmd0.CommandTimeout = 0;
                        FConvert.LogFile("MobileMethodLog.txt", "GetMobileVoucherList Entered : Before Loading Data of Bins and TransIds " + DateTime.Now.ToString());
                        IDataReader dr = objDB.ExecuteReader(CommandType.Text, strQuery.ToString());
                        while (dr.Read())
                        {
                            Alloc = new AllocateUserTableDetails();
                            Alloc.TransactionId = Convert.ToInt64(dr["iTransactionId"]);
                            Alloc.FromBin = Convert.ToInt32(dr["iBin"]);
                            Alloc.ToBin = Convert.ToInt32(dr["iBin2"]);
                            Alloc.Quantity = Convert.ToDecimal(dr["fQuantity"]);
                            lstTranBin.Add(Alloc);
                        }
                        dr.Close();
                        FConvert.LogFile("MobileMethodLog.txt", "GetMobileVoucherList Entered : After Collecting Data of Bins and TransIds " + DateTime.Now.ToString());
                        FConvert.LogFile("MobileMethodLog.txt", "GetMobileVoucherList started : checking binwise qty " + DateTime.Now.ToString());
                        // A line is pending unless an allocation total exists for the same
                        // transaction, from bin and to bin that is at least the line quantity. For
                        // example, a line of 10 in bins (3,7) with 6 allocated on (3,7) is
                        // pending; with 10 allocated it is skipped. A transaction spread over
                        // several bins can be appended more than once; the later distinct insert
                        // removes the repeats.
                        for (int i = 0; i < lstTranBin.Count; i++)
                        {
                            if (lstDetails.FindIndex(p => p.TransactionId == lstTranBin[i].TransactionId && p.FromBin == lstTranBin[i].FromBin && p.ToBin == lstTranBin[i].ToBin && lstTranBin[i].Quantity <= p.Quantity) == -1)
                            {
                                if (sblistOfTransQuery.Length < 1)
                                    sblistOfTransQuery.Append(string.Format(" {0}", lstTranBin[i].TransactionId));
                                else
                                    sblistOfTransQuery.Append(string.Format(" ,{0}", lstTranBin[i].TransactionId));
                            }
                        }
                        FConvert.LogFile("MobileMethodLog.txt", "GetMobileVoucherList completed : checking binwise qty " + DateTime.Now.ToString());
                    }
                }
                FConvert.LogFile("MobileMethodLog.txt", "GetMobileVoucherList Entered : Created trans Ids " + DateTime.Now.ToString());
                // strFilteredTransIds holds the temp-table preamble placed before the main SELECT
                // in the same batch. aggregate holds the HAVING clause.
                StringBuilder strFilteredTransIds = new StringBuilder();
                StringBuilder aggregate = new StringBuilder();
                // Pending Inspection fills #Table from pCore_GetAllocationTransactionIds_{YearId},
                // called with the link id and voucher type, rather than from the id list built
                // above.
                if (bAllocated == false && enmAllocationType == AllocationType.Inspection)
                {
                    strFilteredTransIds.Append(string.Format("IF OBJECT_ID('tempdb..#Table') IS NOT NULL DROP TABLE #Table\r\n                            Create Table #Table(Id bigint)\r\n\r\n                            insert into #Table(Id )\r\n                            exec pCore_GetAllocationTransactionIds_{0} {1} , {2}\r\n                            ", YearId, GetLinkIdForVoucherType(iBaseChildVoucherType), iBaseChildVoucherType));
                }
                else if (bAllocated == false && sblistOfTransQuery.ToString() != "")
                {
                    strFilteredTransIds.Append(string.Format(" \r\n                                            IF OBJECT_ID('tempdb..#Table') IS NOT NULL DROP TABLE #Table\r\n                                            Create table #Table(Id bigint)\r\n                                            insert into #Table \r\n                                            Select distinct value from [dbo].[fCore_GetTableFromString]('{1}',',') ", YearId, sblistOfTransQuery.ToString()));
                }
                // Rows are read back positionally as object arrays, so the column order set by
                // each branch below is what callers see. The constant sequence column always comes
                // first.
                String select = strFilteredTransIds.ToString() + " select 0 sequence, ";
                // Invoice columns add vendor name with the PO number, the linked voucher as
                // "abbr:number", and gate and vendor ids and codes. Allocated Qty divides the
                // allocated base quantity by the base-per-unit factor: 12 allocated, with sums of
                // 24 base and 2 units (factor 12), gives 1. Pending Qty is (abs(base sum) -
                // allocated) / factor.
                if (enmAllocationType == AllocationType.Invoice)
                {
                    if (bAllocated == true)
                    {
                        select += string.Concat("isnull(AU.bLineWiseAllocation,0) bLineWiseAllocation, CH.iHeaderId, CH.sVoucherNo, CH.iDate ExpectedRecDate, cast(ISNULL(sum(CAST(AUD.dAllocatedQty as decimal(18,", iQtyDecimals, "))),0)/",
                            "(sum(CAST(CI.fQuantityInBase as decimal(18,", iQtyDecimals, ")))/sum(cast(CI.fQuantity as decimal(18,", iQtyDecimals, ")))) as decimal(18,", iQtyDecimals, ")) Qty, isnull(AU.iAllocatedUserId,0) iAllocatedUserId,0 iOldAllocatedUserId ,isnull('','')sName,"
                         + "isnull(isnull(SU1.sUserName,SU1.sLoginName),'') CreatedBy,isnull(SU2.sUserName,'') ModifiedBy,isnull(AU.iPriority,0) Priority, isnull(A.sName,'')+', '+ ISNULL(ASNH.PONO,'') sName2,isnull(V.sAbbr+':'+T.sVoucherNo,'')  sVoucherNo2, isnull(Tags.iTag1007,0) iGateId, ISNULL(Gate.sCode,'') GateCode,CD.iBookNo VendorId,ISNULL(A.sCode,'')   VendorCode ");
                        // Allocated lists keep only vouchers with some allocated quantity.
                        aggregate.Append(
                        " having ISNULL(sum(AUD.dAllocatedQty),0) >0 ");
                    }
                    else
                    {
                        select += string.Concat("isnull(AU.bLineWiseAllocation,0) bLineWiseAllocation, CH.iHeaderId, CH.sVoucherNo, CH.iDate ExpectedRecDate, cast((isnull(abs(sum(CI.fQuantityInBase)),0) - ISNULL(sum(AUD.dAllocatedQty),0))/" +
                            "(sum(CI.fQuantityInBase)/sum(CI.fQuantity)) as decimal(18,", iQtyDecimals, ")) Qty, isnull(AU.iAllocatedUserId,0) iAllocatedUserId,0 iOldAllocatedUserId,isnull('','')sName,"
                        + "isnull(isnull(SU1.sUserName,SU1.sLoginName),'') CreatedBy,isnull(SU2.sUserName,isnull(SU2.sLoginName,'')) ModifiedBy,isnull(AU.iPriority,0) Priority,A.sName +', '+ ISNULL(ASNH.PONO,'') sName2,isnull(V.sAbbr+':'+T.sVoucherNo,'')  sVoucherNo2, isnull(Tags.iTag1007,0) iGateId, ISNULL(Gate.sCode,'') GateCode,CD.iBookNo VendorId,ISNULL(A.sCode,'')   VendorCode ");
                        // Pending lists keep only vouchers whose remaining base quantity, rounded
                        // to iQtyDecimals, is above zero.
                        aggregate.Append(
                        string.Concat(" having cast(isnull(abs(sum(CI.fQuantityInBase)),0) as decimal(18,", iQtyDecimals, "))- ISNULL(sum(AUD.dAllocatedQty),0) >0 "));
                    }
                }
                else if (enmAllocationType == AllocationType.StockIssue || enmAllocationType == AllocationType.Receipt || enmAllocationType == AllocationType.DebitNote || enmAllocationType == AllocationType.PickList || (iContTagId <= 0 && enmAllocationType == AllocationType.StockReceipt))
                {
                    // StockIssue also returns CustomerId and the account name. These rely on the
                    // mCore_Account join added for StockIssue and on CD.iBookNo and A.sName in its
                    // GROUP BY.
                    if (enmAllocationType == AllocationType.StockIssue)
                    {
                        if (bAllocated == true)
                        {
                            select += string.Concat("isnull(AU.bLineWiseAllocation,0) bLineWiseAllocation, CH.iHeaderId, CH.sVoucherNo, CH.iDate ExpectedRecDate, cast(ISNULL(sum(CAST(AUD.dAllocatedQty as decimal(18,", iQtyDecimals, "))),0)/",
                                "(sum(CAST(CI.fQuantityInBase as decimal(18,", iQtyDecimals, ")))/sum(cast(CI.fQuantity as decimal(18,", iQtyDecimals, ")))) as decimal(18,", iQtyDecimals, ")) Qty, isnull(AU.iAllocatedUserId,0) iAllocatedUserId,0 iOldAllocatedUserId ,isnull('','')sName,"
                             + "isnull(isnull(SU1.sUserName,SU1.sLoginName),'') CreatedBy,isnull(SU2.sUserName,'') ModifiedBy,isnull(AU.iPriority,0) Priority,CD.iBookNo CustomerId, A.sName ");
                            aggregate.Append(
                            " having ISNULL(sum(AUD.dAllocatedQty),0) >0 ");
                        }
                        else
                        {
                            select += string.Concat("isnull(AU.bLineWiseAllocation,0) bLineWiseAllocation, CH.iHeaderId, CH.sVoucherNo, CH.iDate ExpectedRecDate, cast((isnull(abs(sum(B.fQuantity)),0) - ISNULL(sum(AUD.dAllocatedQty),0))/" +
                                "(sum(CI.fQuantityInBase)/sum(CI.fQuantity)) as decimal(18,", iQtyDecimals, ")) Qty, isnull(AU.iAllocatedUserId,0) iAllocatedUserId,0 iOldAllocatedUserId,isnull('','')sName,"
                            + "isnull(isnull(SU1.sUserName,SU1.sLoginName),'') CreatedBy,isnull(SU2.sUserName,isnull(SU2.sLoginName,'')) ModifiedBy,isnull(AU.iPriority,0) Priority,CD.iBookNo CustomerId, A.sName");
                            aggregate.Append(
                            string.Concat(" having cast(isnull(abs(sum(B.fQuantity)),0) as decimal(18,", iQtyDecimals, "))- ISNULL(sum(AUD.dAllocatedQty),0) >0 "));
                        }
                    }
                    else if (bAllocated == true)
                    {
                        select += string.Concat("isnull(AU.bLineWiseAllocation,0) bLineWiseAllocation, CH.iHeaderId, CH.sVoucherNo, CH.iDate ExpectedRecDate, cast(ISNULL(sum(CAST(AUD.dAllocatedQty as decimal(18,", iQtyDecimals, "))),0)/",
                            "(sum(CAST(CI.fQuantityInBase as decimal(18,", iQtyDecimals, ")))/sum(cast(CI.fQuantity as decimal(18,", iQtyDecimals, ")))) as decimal(18,", iQtyDecimals, ")) Qty, isnull(AU.iAllocatedUserId,0) iAllocatedUserId,0 iOldAllocatedUserId ,isnull('','')sName,"
                         + "isnull(isnull(SU1.sUserName,SU1.sLoginName),'') CreatedBy,isnull(SU2.sUserName,'') ModifiedBy,isnull(AU.iPriority,0) Priority ");
                        aggregate.Append(
                        " having ISNULL(sum(AUD.dAllocatedQty),0) >0 ");
                    }
                    else
                    {
                        select += string.Concat("isnull(AU.bLineWiseAllocation,0) bLineWiseAllocation, CH.iHeaderId, CH.sVoucherNo, CH.iDate ExpectedRecDate, cast((isnull(abs(sum(B.fQuantity)),0) - ISNULL(sum(AUD.dAllocatedQty),0))/" +
                            "(sum(CI.fQuantityInBase)/sum(CI.fQuantity)) as decimal(18,", iQtyDecimals, ")) Qty, isnull(AU.iAllocatedUserId,0) iAllocatedUserId,0 iOldAllocatedUserId,isnull('','')sName,"
                        + "isnull(isnull(SU1.sUserName,SU1.sLoginName),'') CreatedBy,isnull(SU2.sUserName,isnull(SU2.sLoginName,'')) ModifiedBy,isnull(AU.iPriority,0) Priority");
                        aggregate.Append(
                        string.Concat(" having cast(isnull(abs(sum(B.fQuantity)),0) as decimal(18,", iQtyDecimals, "))- ISNULL(sum(AUD.dAllocatedQty),0) >0 "));
                    }
                }
                else if (enmAllocationType == AllocationType.StockDelivery)
                {
                    if (bAllocated == true)
                    {
                        select += string.Concat("isnull(AU.bLineWiseAllocation,0) bLineWiseAllocation, CH.iHeaderId, CH.sVoucherNo, CH.iDate ExpectedRecDate, cast(ISNULL(sum(CAST(AUD.dAllocatedQty as decimal(18,", iQtyDecimals, "))),0)/",
                            "(sum(CAST(CI.fQuantityInBase as decimal(18,", iQtyDecimals, ")))/sum(cast(CI.fQuantity as decimal(18,", iQtyDecimals, ")))) as decimal(18,", iQtyDecimals, ")) Qty, isnull(AU.iAllocatedUserId,0) iAllocatedUserId,0 iOldAllocatedUserId ,isnull('','')sName,"
                         + "isnull(isnull(SU1.sUserName,SU1.sLoginName),'') CreatedBy,isnull(SU2.sUserName,'') ModifiedBy,isnull(AU.iPriority,0) Priority,isnull(A.sName,'') sName2 ");
                        aggregate.Append(
                        " having ISNULL(sum(AUD.dAllocatedQty),0) >0 ");
                    }
                    else
                    {
                        select += string.Concat("isnull(AU.bLineWiseAllocation,0) bLineWiseAllocation, CH.iHeaderId, CH.sVoucherNo, CH.iDate ExpectedRecDate, cast((isnull(abs(sum(B.fQuantity)),0) - ISNULL(sum(AUD.dAllocatedQty),0))/" +
                            "(sum(CI.fQuantityInBase)/sum(CI.fQuantity)) as decimal(18,", iQtyDecimals, ")) Qty, isnull(AU.iAllocatedUserId,0) iAllocatedUserId,0 iOldAllocatedUserId,isnull('','')sName,"
                        + "isnull(isnull(SU1.sUserName,SU1.sLoginName),'') CreatedBy,isnull(SU2.sUserName,isnull(SU2.sLoginName,'')) ModifiedBy,isnull(AU.iPriority,0) Priority,isnull(A.sName,'') sName2 ");
                        aggregate.Append(
                        string.Concat(" having cast(isnull(abs(sum(B.fQuantity)),0) as decimal(18,", iQtyDecimals, "))- ISNULL(sum(AUD.dAllocatedQty),0) >0 "));
                    }
                }
                else if (enmAllocationType == AllocationType.Inspection)
                {
                    if (bAllocated == true)
                    {
                        select += string.Concat("isnull(AU.bLineWiseAllocation,0) bLineWiseAllocation, CH.iHeaderId, CH.sVoucherNo, CH.iDate ExpectedRecDate, cast(ISNULL(sum(CAST(AUD.dAllocatedQty as decimal(18,", iQtyDecimals, "))),0)/",
                            "(sum(CAST(CI.fQuantityInBase as decimal(18,", iQtyDecimals, ")))/sum(cast(CI.fQuantity as decimal(18,", iQtyDecimals, ")))) as decimal(18,", iQtyDecimals, ")) Qty, isnull(AU.iAllocatedUserId,0) iAllocatedUserId,0 iOldAllocatedUserId ,isnull('','')sName,"
                         + "isnull(isnull(SU1.sUserName,SU1.sLoginName),'') CreatedBy,isnull(SU2.sUserName,'') ModifiedBy,isnull(AU.iPriority,0) Priority,isnull(A.sName,'') sName2,isnull(T.SalesOrderNo,'')  sVoucherNo2, ISNULL(AU.sGroupPickId,'') sGroupPickId, CD.iInvTag, WH.sCode  ");
                        aggregate.Append(
                        " having ISNULL(sum(AUD.dAllocatedQty),0) >0 ");
                    }
                    else
                    {
                        select += string.Concat("isnull(AU.bLineWiseAllocation,0) bLineWiseAllocation, CH.iHeaderId, CH.sVoucherNo, CH.iDate ExpectedRecDate, cast((isnull(abs(sum(B2.fQuantity)),0) - ISNULL(sum(AUD.dAllocatedQty),0))/" +
                            "(sum(CI.fQuantityInBase)/sum(CI.fQuantity)) as decimal(18,", iQtyDecimals, ")) Qty, isnull(AU.iAllocatedUserId,0) iAllocatedUserId,0 iOldAllocatedUserId,isnull('','')sName,"
                        + "isnull(isnull(SU1.sUserName,SU1.sLoginName),'') CreatedBy,isnull(SU2.sUserName,isnull(SU2.sLoginName,'')) ModifiedBy,isnull(AU.iPriority,0) Priority,A.sName sName2,isnull(T.SalesOrderNo,'')  sVoucherNo2, ISNULL(AU.sGroupPickId,'') sGroupPickId, CD.iInvTag, WH.sCode  ");
                        aggregate.Append(
                        string.Concat(" having cast(isnull(abs(sum(B2.fQuantity)),0) as decimal(18,", iQtyDecimals, "))- ISNULL(sum(AUD.dAllocatedQty),0) >0 "));
                    }
                }
                else if (enmAllocationType == AllocationType.StockReceipt && iContTagId > 0)
                {
                    if (bAllocated == true)
                    {
                        select += string.Concat("isnull(AU.bLineWiseAllocation,0) bLineWiseAllocation, CH.iHeaderId, CH.sVoucherNo, CH.iDate ExpectedRecDate, cast(ISNULL(sum(CAST(AUD.dAllocatedQty as decimal(18,", iQtyDecimals, "))),0)/",
                            "(sum(CAST(CI.fQuantityInBase as decimal(18,", iQtyDecimals, ")))/sum(cast(CI.fQuantity as decimal(18,", iQtyDecimals, ")))) as decimal(18,", iQtyDecimals, ")) Qty, isnull(AU.iAllocatedUserId,0) iAllocatedUserId,0 iOldAllocatedUserId ,isnull('','')sName,"
                         + "isnull(isnull(SU1.sUserName,SU1.sLoginName),'') CreatedBy,isnull(SU2.sUserName,'') ModifiedBy,isnull(AU.iPriority,0) Priority, Inv.sCode ");
                        aggregate.Append(
                        " having ISNULL(sum(AUD.dAllocatedQty),0) >0 ");
                    }
                    else
                    {
                        select += string.Concat("isnull(AU.bLineWiseAllocation,0) bLineWiseAllocation, CH.iHeaderId, CH.sVoucherNo, CH.iDate ExpectedRecDate, cast((isnull(abs(sum(B.fQuantity)),0) - ISNULL(sum(AUD.dAllocatedQty),0))/" +
                            "(sum(CI.fQuantityInBase)/sum(CI.fQuantity)) as decimal(18,", iQtyDecimals, ")) Qty, isnull(AU.iAllocatedUserId,0) iAllocatedUserId,0 iOldAllocatedUserId,isnull('','')sName,"
                        + "isnull(isnull(SU1.sUserName,SU1.sLoginName),'') CreatedBy,isnull(SU2.sUserName,isnull(SU2.sLoginName,'')) ModifiedBy,isnull(AU.iPriority,0) Priority, Inv.sCode ");
                        aggregate.Append(
                        string.Concat(" having cast(isnull(abs(sum(B.fQuantity)),0) as decimal(18,", iQtyDecimals, "))- ISNULL(sum(AUD.dAllocatedQty),0) >0 "));
                    }
                }
                else
                {
                    if (bAllocated == true)
                    {
                        select += string.Concat("isnull(AU.bLineWiseAllocation,0) bLineWiseAllocation, CH.iHeaderId, CH.sVoucherNo, CH.iDate ExpectedRecDate, cast(ISNULL(sum(CAST(AUD.dAllocatedQty as decimal(18,", iQtyDecimals, "))),0)/",
                            "(sum(CAST(CI.fQuantityInBase as decimal(18,", iQtyDecimals, ")))/sum(cast(CI.fQuantity as decimal(18,", iQtyDecimals, ")))) as decimal(18,", iQtyDecimals, ")) Qty, isnull(AU.iAllocatedUserId,0) iAllocatedUserId,0 iOldAllocatedUserId ,isnull('','')sName,"
                         + "isnull(isnull(SU1.sUserName,SU1.sLoginName),'') CreatedBy,isnull(SU2.sUserName,'') ModifiedBy,isnull(AU.iPriority,0) Priority ");
                        aggregate.Append(
                        " having ISNULL(sum(AUD.dAllocatedQty),0) >0 ");
                    }
                    else
                    {
                        select += string.Concat("isnull(AU.bLineWiseAllocation,0) bLineWiseAllocation, CH.iHeaderId, CH.sVoucherNo, CH.iDate ExpectedRecDate, cast((isnull(abs(sum(B2.fQuantity)),0) - ISNULL(sum(AUD.dAllocatedQty),0))/" +
                            "(sum(CI.fQuantityInBase)/sum(CI.fQuantity)) as decimal(18,", iQtyDecimals, ")) Qty, isnull(AU.iAllocatedUserId,0) iAllocatedUserId,0 iOldAllocatedUserId,isnull('','')sName,"
                        + "isnull(isnull(SU1.sUserName,SU1.sLoginName),'') CreatedBy,isnull(SU2.sUserName,isnull(SU2.sLoginName,'')) ModifiedBy,isnull(AU.iPriority,0) Priority ");
                        aggregate.Append(
                        string.Concat(" having cast(isnull(abs(sum(B2.fQuantity)),0) as decimal(18,", iQtyDecimals, "))- ISNULL(sum(AUD.dAllocatedQty),0) >0 "));
                    }
                }
                // Reset here because the variable is reused for the WHERE/GROUP BY text. Its empty
                // value is substituted as {2} in that text.
                exceptionTagValue = "";
                // Positive-quantity filter for these types. Invoice and StockIssue lines of any
                // sign stay in.
                if (enmAllocationType == AllocationType.StockReceipt || enmAllocationType == AllocationType.Receipt || enmAllocationType == AllocationType.DebitNote || enmAllocationType == AllocationType.PickList || enmAllocationType == AllocationType.Inspection || enmAllocationType == AllocationType.StockDelivery)
                {
                    sfilterCondition = " and CI.fQuantity > 0 ";
                }
                StringBuilder sbfilterCondition = new StringBuilder();
                // For allocated lists, only the quantity filter is added here. The status filter
                // is applied through the AAA join further down.
                if (bAllocated == true)
                {
                    sbfilterCondition.Append(string.Format(" {1}", FConvert.GetYearId(iCompanyId), sfilterCondition, Convert.ToInt16(AllocStatus), Nolock));
                }
                else if (sblistOfTransQuery.ToString().Trim() == "")
                {
                    if (enmAllocationType == AllocationType.Inspection && bAllocated == false)
                    {
                        sbfilterCondition.Append(string.Format(" {1} ", sblistOfTransQuery.ToString(), sfilterCondition));
                    }
                    else
                    {
                        sbfilterCondition.Append(string.Format(" and 0=1 {1} ", sblistOfTransQuery.ToString(), sfilterCondition));
                    }
                }
                else
                {
                    sbfilterCondition.Append(string.Format(" {0} ", sfilterCondition));
                }
                // Compares against AUD.iToBinId. On pending lists AUD is left-joined, so lines
                // without a matching allocation row have a null there and fall out when a bin is
                // given.
                if (iBinId > 0)
                {
                    sbfilterCondition.Append(string.Format(" and AUD.iToBinId = {0}", iBinId));
                }
                if (iHeaderId > 0)
                {
                    sbfilterCondition.Append(string.Format(" and CH.iHeaderId = {0}", iHeaderId));
                }
                // Compares the integer CH.iDate with today's date converted by dbo.DateToInt, so
                // future-dated vouchers are dropped.
                if (bConsiderTodayDate)
                {
                    sbfilterCondition.Append(string.Format(" and  CH.iDate <= dbo.DateToInt(GETDATE()) "));
                }
                string closedFormAndCondition = "";
                // Excludes transactions whose base link is closed. This relies on the
                // CloseTransIds join added under the same condition below, so both conditions must
                // change together.
                if (bAllocated && AllocStatus != AllocationStatus.COMPLETED)//V2-776
                    closedFormAndCondition = " and CloseTransIds.iRefId  IS  NULL  ";
                // For pending lists with a user, lines are limited to the inventory tags that the
                // user's role allows. The value read from mSec_Users (a user id of type 1 linked
                // to iUserId, not status 5) is passed to CheckRoleMasters as iUserType. When no
                // such user exists, no tag limit is added.
                if (bAllocated == false && iUserId > 0)
                {
                    String strInvTagQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.TAGS), Convert.ToInt32(Focus.TranSettings.DataStructs.Tags.InventoryTag));
                    int iUserBasedStockTransfer = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strInvTagQuery));
                    String strUserTypeQuery = string.Format("select top 1  ISNULL(iUserId, 0) from mSec_Users where iUserType = 1 \r\n                            and iLinkId = {0} and iStatus!= 5 ", iUserId);
                    int iUserType = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strUserTypeQuery));
                    if (iUserType > 0)
                    {
                        List<Focus.Common.DataStructs.FieldData> lstfields = new List<Focus.Common.DataStructs.FieldData>();
                        PDCToVoucherConversion clspdcvou = new PDCToVoucherConversion();
                        List<IdNamePair> lstIds = clspdcvou.CheckRoleMasters(iUserType, "1,3,5,7", ref lstfields, objDB, iCompanyId);
                        if (lstIds != null && lstIds.Count > 0)
                        {
                            foreach (IdNamePair IDNM in lstIds)
                            {
                                // Only the role master whose ID equals the inventory tag
                                // preference adds a filter. A Tag of 4,9 yields "In (4,9,0)"; the
                                // appended 0 also keeps lines with no inventory tag.
                                if (IDNM.ID == iUserBasedStockTransfer)
                                {
                                    closedFormAndCondition += string.Format(" And CD.iInvTag In ({1})", FConvert.GetYearId(iCompanyId), IDNM.Tag + ",0"); //V2-331
                                }
                            }
                        }
                    }
                }
                // Each GROUP BY must list every non-aggregated column of the matching select
                // branch above, so adding a column there means adding it here too. Every type
                // except Invoice also requires CD.itype=0.
                if (enmAllocationType == AllocationType.Invoice)
                {
                    exceptionTagValue = string.Format(" WHERE CH.bSuspended = 0 {4} and CD.iAuthStatus = 1 and CH.iVoucherType IN ({0}) {1}{2}  group by CH.sVoucherNo,CH.iDate,CH.iHeaderId,AU.iAllocatedUserId,SU1.sUserName, SU2.sUserName,SU1.sLoginName,  SU2.sLoginName,bLineWiseAllocation,AU.iPriority,A.sName,T.sVoucherNo,V.sAbbr,Tags.iTag1007,Gate.sCode,CD.iBookNo,A.sCode,ASNH.PONO  ", iBaseChildVoucherType, sbfilterCondition.ToString(), exceptionTagValue, ((Int32)Vouchers.All), closedFormAndCondition);
                }
                else if (enmAllocationType == AllocationType.Inspection)
                {
                    exceptionTagValue = string.Format(" WHERE CH.bSuspended = 0 {4} and CD.iAuthStatus = 1 and CH.iVoucherType IN ({0}) and CD.itype=0 {1}{2}  group by CH.sVoucherNo,CH.iDate,CH.iHeaderId,AU.iAllocatedUserId,SU1.sUserName, SU2.sUserName,SU1.sLoginName,  SU2.sLoginName,bLineWiseAllocation,AU.iPriority,A.sName,T.SalesOrderNo,AU.sGroupPickId, CD.iInvTag, WH.sCode     ", iBaseChildVoucherType, sbfilterCondition.ToString(), exceptionTagValue, ((Int32)Vouchers.All), closedFormAndCondition);
                }
                else if (enmAllocationType == AllocationType.StockDelivery)
                {
                    exceptionTagValue = string.Format(" WHERE CH.bSuspended = 0 {4} and CD.iAuthStatus = 1 and CH.iVoucherType IN ({0}) and CD.itype=0 {1}{2}  group by CH.sVoucherNo,CH.iDate,CH.iHeaderId,AU.iAllocatedUserId,SU1.sUserName, SU2.sUserName,SU1.sLoginName,  SU2.sLoginName,bLineWiseAllocation,AU.iPriority,A.sName     ", iBaseChildVoucherType, sbfilterCondition.ToString(), exceptionTagValue, ((Int32)Vouchers.All), closedFormAndCondition);
                }
                else if (enmAllocationType == AllocationType.StockReceipt && iContTagId > 0)
                {
                    exceptionTagValue = string.Format(" WHERE CH.bSuspended = 0 {4} and CD.iAuthStatus = 1 and CH.iVoucherType IN ({0}) and CD.itype=0 {1}{2}  group by CH.sVoucherNo,CH.iDate,CH.iHeaderId,AU.iAllocatedUserId,SU1.sUserName, SU2.sUserName,SU1.sLoginName,  SU2.sLoginName,bLineWiseAllocation,AU.iPriority, Inv.sCode  ", iBaseChildVoucherType, sbfilterCondition.ToString(), exceptionTagValue, ((Int32)Vouchers.All), closedFormAndCondition);
                }
                else if (enmAllocationType == AllocationType.StockIssue)
                {
                    exceptionTagValue = string.Format(" WHERE CH.bSuspended = 0 {4} and CD.iAuthStatus = 1 and CH.iVoucherType IN ({0}) and CD.itype=0 {1}{2}  group by CH.sVoucherNo,CH.iDate,CH.iHeaderId,AU.iAllocatedUserId,SU1.sUserName, SU2.sUserName,SU1.sLoginName,  SU2.sLoginName,bLineWiseAllocation,AU.iPriority,CD.iBookNo,A.sName  ", iBaseChildVoucherType, sbfilterCondition.ToString(), exceptionTagValue, ((Int32)Vouchers.All), closedFormAndCondition);
                }
                else
                {
                    exceptionTagValue = string.Format(" WHERE CH.bSuspended = 0 {4} and CD.iAuthStatus = 1 and CH.iVoucherType IN ({0}) and CD.itype=0 {1}{2}  group by CH.sVoucherNo,CH.iDate,CH.iHeaderId,AU.iAllocatedUserId,SU1.sUserName, SU2.sUserName,SU1.sLoginName,  SU2.sLoginName,bLineWiseAllocation,AU.iPriority  ", iBaseChildVoucherType, sbfilterCondition.ToString(), exceptionTagValue, ((Int32)Vouchers.All), closedFormAndCondition);
                }
                select += sJoin;
                // Base FROM for every branch: header, line data and inventory data of the year
                // tables.
                String strSelectQueries = select + string.Format(" FROM tCore_Header_{0} CH  inner join tCore_Data_{0} CD  on CH.iHeaderId=CD.iHeaderId join tCore_Indta_{0} CI  on CI.iBodyId=CD.iBodyId \r\n                        --left join vCore_TranData_{0} on vCore_TranData_{0}.iBodyId=CD.iBodyId \r\n                        ", YearId);
                // Restricts pending lists to the ids in #Table. The conditions mirror the ones
                // that created #Table in the preamble.
                if (bAllocated == false && sblistOfTransQuery.ToString() != "")
                {
                    strSelectQueries += string.Format(" inner join #Table TB on CD.iTransactionId=TB.Id  ", YearId);
                }
                else if (bAllocated == false && enmAllocationType == AllocationType.Inspection)
                {
                    strSelectQueries += string.Format(" inner join #Table TB on CD.iTransactionId=TB.Id  ", YearId);
                }
                // Allocated lists keep only transactions that have allocation detail rows in the
                // requested status, passed as its numeric value.
                if (bAllocated == true)
                    strSelectQueries += string.Format(" join (select iTransactionId from tCore_AllocateUserDetails_0  {3}  where iStatus in ({2}) {1} ) AAA on AAA.iTransactionId=CD.iTransactionId   ", YearId, "", Convert.ToInt16(AllocStatus), Nolock);
                // Supplies the CloseTransIds alias used by the "IS NULL" condition built earlier,
                // so that closed transactions drop out of allocated lists that are not COMPLETED.
                if (bAllocated && AllocStatus != AllocationStatus.COMPLETED)
                    strSelectQueries += string.Format(" left join (select iRefId from tCore_Links_0  where iLinkId ={1}\r\n                        and bBase = 1 and bClosed = 1) CloseTransIds on CloseTransIds.iRefId = CD.iTransactionId  ", YearId, GetLinkIdForVoucherType(iBaseChildVoucherType));
                // Invoice inner-joins its header-data table, so a voucher without a row there is
                // not listed.
                if (enmAllocationType == AllocationType.Invoice)
                {
                    strSelectQueries += string.Format("    inner join tCore_HeaderData{1}_{0} ASNH on ASNH.iHeaderId = CH.iHeaderId ", YearId, iBaseChildVoucherType);
                }
                // Pending non-Invoice, non-Inspection lists join the line's own bin B. Pending
                // Inspection joins the parent line's bin B2. Allocated lists get no bin join here.
                if (bAllocated == false && enmAllocationType != AllocationType.Inspection && enmAllocationType != AllocationType.Invoice)
                {
                    strSelectQueries += string.Format(" left join tCore_Bins_{0} B  on B.iBodyId=CD.iBodyId  ", YearId);
                }
                else if (bAllocated == false && enmAllocationType != AllocationType.Invoice)
                {
                    strSelectQueries += string.Format(" left join tCore_Bins_{0} B2  on B2.iBodyId=CD.iMainBodyId ", YearId);
                }
                // AU is the header-level assignment with iStatus 0. It is inner-joined on
                // allocated lists, so only assigned headers appear, and left-joined on pending
                // lists. AUD totals allocated quantity per transaction, bin pair and target
                // transaction; its ON clause follows the status filters.
                strSelectQueries += string.Format(" {1} tCore_AllocateUser_{0} AU on AU.iHeaderId=CH.iHeaderId and AU.iStatus=0 {1} (select distinct iTransactionId,iBinId,iToBinId,iToTransactionId, sum(dAllocatedQty) dAllocatedQty from tCore_AllocateUserDetails_{0} {2}\r\n                         ", YearId, bAllocated == true ? " inner join " : " left join ", Nolock);
                // Allocated lists that are not COMPLETED ignore statuses 3, 4 and 5. All other
                // lists ignore 4 and 5, and COMPLETED then narrows to status 3 only.
                if (bAllocated && AllocStatus != AllocationStatus.COMPLETED)
                    strSelectQueries += string.Format("  where iStatus not in (3,4,5) ");
                else
                    strSelectQueries += string.Format("  where iStatus not in (4,5) ");
                if (bAllocated == true && AllocStatus == AllocationStatus.COMPLETED)
                    strSelectQueries += string.Format("  and iStatus in (3) ");
                // With a user given, allocated lists count only that user's allocation rows.
                // Because AUD is inner-joined here, vouchers allocated only to other users drop
                // out.
                if (bAllocated == true && iUserId > 0)//V2-331
                    strSelectQueries += string.Format(" and iAllocatedUserId ={0} ", iUserId);//V2-331
                strSelectQueries += string.Format("   group by  iTransactionId,iBinId,iToBinId,iToTransactionId )   AUD on AUD.iTransactionId=CD.iTransactionId    ", YearId);
                // Pending lists match allocations per bin so that each bin's allocations are
                // subtracted from that bin's quantity. Inspection matches the parent-line bin to
                // AUD.iToBinId; the others match the own bin to AUD.iBinId.
                if (bAllocated == false && enmAllocationType == AllocationType.Inspection)
                {
                    strSelectQueries += string.Format(" and B2.iBin = AUD.iToBinId  ", YearId);
                }
                else if (bAllocated == false && enmAllocationType != AllocationType.Inspection && enmAllocationType != AllocationType.Invoice)
                {
                    strSelectQueries += string.Format(" and B.iBin = AUD.iBinId  ", YearId);
                }
                if (enmAllocationType == AllocationType.Invoice)
                {
                    // T lists the linked voucher of each transaction through links whose reference
                    // differs from the transaction itself. It is joined by AUD.iToTransactionId on
                    // allocated lists and by header on pending lists. The vendor account is
                    // inner-joined, and the voucher abbreviation, the tags and the gate master are
                    // left-joined.
                    strSelectQueries += string.Format(" left join (Select isnull(LinkHeader.sVoucherNo, '') sVoucherNo, Data.iTransactionId, LinkHeader.iVoucherType, Header.iHeaderId\r\n                        from tCore_Data_{0} Data  left join tCore_Links_{0} Link  on Data.iTransactionId = Link.iTransactionId and Link.iTransactionId <> Link.iRefId\r\n                        left join tCore_Data_{0} LinkData  on Link.iRefId = LinkData.iTransactionId\r\n                        left join tCore_Header_{0} Header  on Data.iHeaderId = Header.iHeaderId\r\n                        left join tCore_Header_{0} LinkHeader  on LinkData.iHeaderId = LinkHeader.iHeaderId\r\n                        where Header.iVoucherType = {1} and LinkHeader.iVoucherType is not null ) T {3} \r\n                        inner join mCore_Account A on CD.iBookNo=A.iMasterId\r\n                        left join cCore_Vouchers_{0} V on V.iVoucherType=T.iVoucherType                        \r\n                        left join tCore_Data_Tags_{0} Tags on Tags.iBodyId= CD.iBodyId \r\n                        left join vmWms_Gate Gate on Gate.iMasterId=Tags.iTag1007 ", YearId, iBaseChildVoucherType, "", bAllocated == true ? " on T.iTransactionId = AUD.iToTransactionId " : " on T.iHeaderId = CH.iHeaderId ");
                }
                else if (enmAllocationType == AllocationType.Inspection && bCustomerHeaderField)
                {
                    strSelectQueries += string.Format(" {2} tCore_HeaderData{1}_{0} T with (ReadUncommitted) On T.iHeaderId = CH.iHeaderId                       \r\n                        inner join mCore_Account A on T.Customers=A.iMasterId\r\n                        inner join {4} WH on WH.iMasterId=CD.iInvTag\r\n                         ", YearId, iBaseChildVoucherType, bAllocated == true ? " inner join " : " left join ", ((Int32)Vouchers.Inspection), tag);
                }
                else if (enmAllocationType == AllocationType.Inspection)
                {
                    strSelectQueries += string.Format(" {2} tCore_HeaderData{1}_{0} T with (ReadUncommitted) On T.iHeaderId = CH.iHeaderId                       \r\n                        inner join mCore_Account A on CD.iBookNo=A.iMasterId\r\n                        inner join {4} WH on WH.iMasterId=CD.iInvTag\r\n                         ", YearId, iBaseChildVoucherType, bAllocated == true ? " inner join " : " left join ", ((Int32)Vouchers.Inspection), tag);
                }
                else if (enmAllocationType == AllocationType.StockIssue)
                {
                    strSelectQueries += string.Format("                        \r\n                        inner join mCore_Account A on CD.iBookNo=A.iMasterId  ");
                }
                else if (enmAllocationType == AllocationType.StockReceipt && iContTagId > 0)
                {
                    // Allocated lists join bin B here, since the earlier bin join only runs for
                    // pending lists. Inv.sCode needs B.iAllocTag.
                    if (bAllocated == true)
                        strSelectQueries += string.Format(" join                            \r\n                            tCore_Bins_{0} B on B.iBodyId=CD.iBodyId ", YearId);
                    strSelectQueries += string.Format(" {2}                         \r\n                        {4} Inv on Inv.iMasterId=B.iAllocTag\r\n                         ", YearId, iOldAllocationType, bAllocated == true ? " inner join " : " left join ", ((Int32)Vouchers.Inspection), container);
                }
                else if (enmAllocationType == AllocationType.StockDelivery)
                {
                    strSelectQueries += string.Format(" inner join mCore_Account A on CD.iBookNo=A.iMasterId ");
                }
                // COMPLETED lists require both creator and modifier users to exist. Otherwise both
                // are optional. A null creator or modifier is compared as 0 and only matches a
                // user row with id 0.
                if (bAllocated == true && AllocStatus == AllocationStatus.COMPLETED)
                    strSelectQueries += " join mSec_Users SU1 on ISNULL(SU1.iUserId,0)= isnull(AU.iCreatedBy ,0) join mSec_Users SU2 on ISNULL(SU2.iUserId, 0) = isnull(AU.iModifiedBy, 0) ";
                else
                    strSelectQueries += " left join mSec_Users SU1 on ISNULL(SU1.iUserId,0)= isnull(AU.iCreatedBy ,0) left join mSec_Users SU2 on ISNULL(SU2.iUserId, 0) = isnull(AU.iModifiedBy, 0)  ";
                // Order matters here: WHERE and GROUP BY first, then HAVING, then paging.
                strSelectQueries += exceptionTagValue;
                strSelectQueries += sCon;
                strSelectQueries += aggregate;
                // iPageNo is 1-based and decremented before use. The OFFSET product is evaluated
                // by SQL: page 3 with 20 rows gives OFFSET 2*20 = 40 ROWS, FETCH NEXT 20. Page 0
                // gives a negative offset, which the server rejects, and the catch then returns
                // null. With no paging, rows come back unordered.
                if (iNoOfRowsInPage > 0)
                {
                    iPageNo--;
                    strSelectQueries += " order by AU.iPriority desc,CH.iDate  desc OFFSET " + iPageNo + "*" + iNoOfRowsInPage + " ROWS FETCH NEXT " + iNoOfRowsInPage + " ROWS ONLY; ";
                }
                // #Table is dropped at the end of the same batch, under the same conditions that
                // created it.
                if (bAllocated == false && sblistOfTransQuery.ToString() != "")
                {
                    strSelectQueries += " IF OBJECT_ID('tempdb..#Table') IS NOT NULL DROP TABLE #Table ";
                }
                else if (bAllocated == false && enmAllocationType == AllocationType.Inspection)
                {
                    strSelectQueries += " IF OBJECT_ID('tempdb..#Table') IS NOT NULL DROP TABLE #Table ";
                }
                // Logs the full query text together with the status so that a failing list can be
                // rerun by hand.
                FConvert.LogFile("MobileMethodLogQuery.txt", strSelectQueries + Convert.ToString(AllocStatus));
                FConvert.LogFile("MobileMethodLog.txt", "GetMobileVoucherList Entered : Before exec " + DateTime.Now.ToString());
                IDbCommand cmd = objDB.GetSqlStringCommand(strSelectQueries);
                cmd.CommandTimeout = 0;
                // The preamble, the select and the drop run as one command, so the #Table created
                // at the start is visible to the select that follows.
                IDataReader drVouchers = objDB.ExecuteReader(cmd);
                FConvert.LogFile("MobileMethodLog.txt", "GetMobileVoucherList Entered : After exec " + DateTime.Now.ToString());
                while (drVouchers.Read())
                {
                    // GetValues copies each column into the array. Database nulls stay
                    // DBNull.Value, so consumers must check for it.
                    Object[] items = new Object[drVouchers.FieldCount];
                    drVouchers.GetValues(items);
                    lstAllocateDetails.Add(items);
                }
                drVouchers.Close();
                StringBuilder exceptionTagValueLink = new StringBuilder();
                // Finds the link paths from the base voucher type whose linked type has the same
                // high byte as the target type. For example, a target of 0x2301 masks to 0x2300
                // and matches any linked type 0x23xx.
                exceptionTagValueLink.Append(string.Format("SELECT LinkVoucherId,LinkVoucherName,iLinkPathId from vmCore_Links_{0} where BaseVoucherId = {1} and LinkVoucherId&0xff00={2}&0xff00 ", YearId, iBaseChildVoucherType, iTargetVoucherType));
                cmd = objDB.GetSqlStringCommand(exceptionTagValueLink.ToString());
                IDataReader dr2 = objDB.ExecuteReader(cmd);
                while (dr2.Read())
                {
                    Object[] items = new Object[dr2.FieldCount];
                    dr2.GetValues(items);
                    lstLinkedVoucherType.Add(items);
                }
                dr2.Close();
                }
                // Both arrays may be empty. A null return means an error, not an empty list.
                data.Data = lstAllocateDetails.ToArray();
                data.DataLinkedVoucherTypes = lstLinkedVoucherType.ToArray();
                return data;
            }
            catch (Exception exp)
            {
                // The message includes the exception type and stack trace. Callers must test for
                // null before reading Data.
                strErrorMsg = exp.ToString();
                return null;
            }
            finally
            {
                // Runs on both the success path and the error path, after the return value has
                // been decided.
                FConvert.LogFile("MobileMethodLog.txt", "GetMobileVoucherList Exit : " + DateTime.Now.ToString());
            }
        }
    }
}
