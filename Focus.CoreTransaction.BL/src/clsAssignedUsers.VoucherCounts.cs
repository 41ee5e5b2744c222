/*
 * Counts vouchers per requested voucher type by building T-SQL batches, running them against the
 * company database and returning one row set for each requested type, in request order. For
 * unallocated counts it first reads existing allocation quantities, then queries candidate
 * transaction, bin and quantity rows, and keeps those no allocation fully covers. The kept ids go
 * into a comma list, which is loaded into a #Table temp table and joined into a count of distinct
 * headers. For allocated counts it joins the allocation table filtered by status and user instead.
 * GetVouchersCountsWithStatus calls GetVouchersCounts once per entry, and every query goes through
 * the shared objDB field set at the start of each call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreMasters.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.RD.DataStructs;

namespace Focus.CoreTransaction.BL
{
    public partial class clsAssignedUsers : iAllocatedUsers
    {
        /// <summary>
        /// Returns one element per entry of VoucherType, in the same order, each an array of rows
        /// shaped [RowsCount, iVoucherType, sName]. Astatus and iUserId filter only when bAllocated
        /// is true, iBinId filters only when it is above zero, and bConsiderTodayDate drops
        /// vouchers dated after today. Any exception sets strErrorMsg to the full exception text
        /// and returns null, so results already gathered for earlier types are lost.
        /// </summary>
        public object[][] GetVouchersCounts(int[] VoucherType, AllocationStatus Astatus, bool bAllocated, int iUserId, int iCompanyId, int iBinId,bool bConsiderTodayDate,ref string strErrorMsg)
        {
            try
            {

                // Writes the entry log line; the finally block writes the exit line, so both
                // appear even when the method fails.
                FConvert.LogFile("MobileMethodLog.txt", "GetVouchersCount Entered : " + System.DateTime.Now.ToString());

                // Gets one entry per VoucherType element, including skipped ones, so callers can
                // match results to requests by position.
                List<object[]> lstVoucherDetails = new List<object[]>();
                List<object[]> lstRowDetails;
                StringBuilder sbTranIDS = new StringBuilder();
                AllocationType aType = new AllocationType();

                // objDB is a member field, not a local, so anything else on this instance that
                // uses it sees the database chosen here.
                objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                // Only a default case exists, so every company id takes the same path.
                switch (iCompanyId)
                {
                    default:
                        using (DbConnection oCon = objDB.CreateConnection())
                        {
                            // YearId is appended to table names such as tCore_Header_{0}, so it
                            // selects which year's tables the queries read.
                            int YearId = FConvert.GetYearId(iCompanyId);
                            List<AllocateUserTableDetails> lst = new List<AllocateUserTableDetails>();
                            List<AllocateUserTableDetails> lstRes = new List<AllocateUserTableDetails>();
                            // Holds a table hint that is spliced in after the allocation table
                            // names in the queries below.
                            string IsMemoryDbReadUncommited = " ";

                            // A memory database gets no hint; otherwise the with (ReadUncommitted)
                            // hint lets SQL Server read without waiting on locks, at the cost of
                            // seeing uncommitted rows.
                            if (IsMemoryDb(FConvert.GetYearId(iCompanyId)))
                            {
                                IsMemoryDbReadUncommited = " ";
                            }
                            else
                            {
                                IsMemoryDbReadUncommited = " with (ReadUncommitted) ";
                            }

                            for (int i = 0; i < VoucherType.Length; i++)
                            {
                                List<AllocateUserTableDetails> lstTranBin;
                                // Gets a fresh row list for each requested type so the results of
                                // one type never mix into another.
                                lstRowDetails = new List<object[]>();

                                int iVoucherType;
                                iVoucherType = VoucherType[i];
                                // Masks every code to its high byte except the two exact codes.
                                // For example 9473 (0x2501) & 0xFF00 gives 9472, while 9985 stays
                                // 9985; masking it would give 9984 and merge it with the other
                                // exact code.
                                if (VoucherType[i] != 9985 && VoucherType[i] != 9984)
                                    iVoucherType = VoucherType[i] & 0xFF00; // this is for mobile

                                // A code whose masked value falls under 100, such as 50 (50 &
                                // 0xFF00 = 0), adds an empty array so result positions stay
                                // aligned with the request.
                                if (iVoucherType < 100) // to skip invalid voucher types... 
                                {
                                    lstVoucherDetails.Add(lstRowDetails.ToArray());
                                    continue;
                                }
                                // The chosen AllocationType decides below which joins, selected
                                // columns, quantity filters and bin filters each query uses.
                                switch (iVoucherType)
                                {
                                    case 8960:
                                        aType = AllocationType.ALLUNACCVOUCHERS;
                                        break;
                                    case 12032:
                                        aType = AllocationType.SALESMAN_SALES;
                                        break;
                                    case 11008:
                                        aType = AllocationType.Sales_Delivery;
                                        break;
                                    case 9472:
                                        aType = AllocationType.Sales;
                                        break;
                                    case 10496:
                                        aType = AllocationType.Pos;
                                        break;
                                    case 9984:
                                        aType = AllocationType.PosEntry;
                                        break;
                                    case 9985:
                                        aType = AllocationType.Production;
                                        break;
                                    case 11520:
                                        aType = AllocationType.Material_Issue;
                                        break;
                                }

                                lstTranBin = new List<AllocateUserTableDetails>();
                                // For unallocated counts, existing allocations are loaded so
                                // candidates already fully allocated can be dropped.
                                // Sales_Delivery skips this because its ids come from a stored
                                // procedure further down.
                                if (!bAllocated)
                                {
                                    if (aType != AllocationType.Sales_Delivery)
                                    {
                                        string strQry = string.Empty;
                                        // This query fetches the allocation rows of the current
                                        // voucher type on each pass of the loop, and its rows are
                                        // appended to lst each time.
                                        strQry = string.Format(@"select iTransactionId,iBinId,iToBinId,isnull(sum(dAllocatedQty),0) dAllocatedQty,iVoucherType 
                                                from tCore_AllocateUserDetails_0 {1}
                                                join tCore_Header_0  on tCore_AllocateUserDetails_0.iHeaderId=tCore_Header_0.iHeaderId
                                                where 
                                                iVoucherType in ({0}) and istatus <=3 group by iTransactionId,iBinId,iToBinId,iVoucherType  ", iVoucherType, IsMemoryDbReadUncommited);
                                        // Sums the allocated quantity per transaction, source bin,
                                        // target bin and type, and isnull turns an empty sum into
                                        // 0. Only rows with istatus 3 or below count.
                                        IDataReader drs = objDB.ExecuteReader(System.Data.CommandType.Text, strQry);
                                        AllocateUserTableDetails objAllDetails = new AllocateUserTableDetails();
                                        while (drs.Read())
                                        {
                                            objAllDetails = new AllocateUserTableDetails();
                                            objAllDetails.TransactionId = Convert.ToInt64(drs["iTransactionId"]);
                                            objAllDetails.Quantity = Convert.ToDecimal(drs["dAllocatedQty"]);
                                            objAllDetails.FromBin = Convert.ToInt32(drs["iBinId"]);
                                            objAllDetails.ToBin = Convert.ToInt32(drs["iToBinId"]);
                                            objAllDetails.VoucherType = Convert.ToInt32(drs["iVoucherType"]);
                                            lst.Add(objAllDetails);
                                        }
                                        // The reader is closed before the next command runs on the
                                        // same database.
                                        drs.Close();
                                        // Because lst keeps rows from earlier loop passes, this
                                        // filter narrows the comparison set to the type being
                                        // processed.
                                        lstRes = lst.Where(p => p.VoucherType == iVoucherType).ToList();
                                    }

                                // Builds the candidate query for every allocated call and for
                                // unallocated calls other than Sales_Delivery.
                                if (bAllocated || aType != AllocationType.Sales_Delivery)
                                {
                                    // Resets the id list per type so ids from an earlier type
                                    // never reach this type's #Table.
                                    sbTranIDS = new StringBuilder();
                                    StringBuilder sbTrInn = new StringBuilder();
                                    // Fills the table variable @tabTransIds with transactions
                                    // whose links under this type's link id net to zero: base link
                                    // values minus non-base values sum to 0. These count as
                                    // already consumed and are excluded by the AA join below.
                                    sbTrInn.Append(string.Format(@" 
                            --This is commented 
                            Declare @tabTransIds as table(iTransactionId bigint,iBodyId int)
                            insert into @tabTransIds 
                            select iTransactionId,iBodyId from tCore_Data_0 D 
                            join tCore_Header_0 H  on D.iHeaderId=H.iHeaderId
                            join 
                            (
                            select irefid--,sum(case when bBase = 1 then fValue else -fValue end)  
                            from tCore_Links_0 L 
                            where iLinkId = {1}
                            group by iRefId
                            having sum(case when bBase = 1 then fValue else -fValue end)=0
                            ", FConvert.GetYearId(iCompanyId), GetLinkIdForVoucherType(iVoucherType)));
                                    // For these types, transactions with a closed base link are
                                    // added through the union as well.
                                    if (aType == AllocationType.ALLUNACCVOUCHERS || aType == AllocationType.PosEntry || aType == AllocationType.Sales_Delivery)
                                    {
                                        sbTrInn.Append(string.Format(@" union	select iRefId from tCore_Links_0  where iLinkId={1} and bBase=1 and bClosed=1
                            ", FConvert.GetYearId(iCompanyId), GetLinkIdForVoucherType(iVoucherType)));
                                    }
                                    // Closes derived table A, which matches link reference ids to
                                    // transaction ids.
                                    sbTrInn.Append(string.Format(@" )A on A.iRefId=D.iTransactionId
                            --where iVoucherType={1} 
                            ", FConvert.GetYearId(iCompanyId), iVoucherType));
                                    // Also marks rows whose iMainBodyId points to a body already
                                    // in @tabTransIds. This goes only one level deep, since the
                                    // insert reads the table once.
                                    if (aType == AllocationType.Sales || aType == AllocationType.PosEntry || aType == AllocationType.Production || aType == AllocationType.Pos || aType == AllocationType.Sales_Delivery || aType == AllocationType.SALESMAN_SALES)
                                    {
                                        sbTrInn.Append(string.Format(@" 
                        --Inserting Positive transactionIds which are completed by using Negative completed transactionids. So that they should be considered as completed
                        insert into @tabTransIds
                        --select itransactionid,ibodyid from tCore_Data_{0}   where iMainBodyId in (select ibodyid from @tabTransIds )
                        select tCore_Data_{0}.iTransactionId,tCore_Data_{0}.iBodyId  from tCore_Data_{0}   inner join @tabTransIds a on tCore_Data_{0}.iMainBodyId=a.iBodyId
                        ", FConvert.GetYearId(iCompanyId)));
                                    }

                                    // Every branch yields the same four columns (iTransactionId,
                                    // iBin, iBin2, fQuantity) because the reader loop below reads
                                    // them by name.
                                    if (aType == AllocationType.ALLUNACCVOUCHERS)
                                    {
                                        // Has no bin join, so both bins come back as 0 and the
                                        // quantity is the base-unit quantity.
                                        sbTrInn.Append(string.Format(@"Select distinct CD.iTransactionId, 0 iBin, 0 iBin2,CI.fQuantityInBase fQuantity from tCore_Header_{0} CH  inner join 
                                               tCore_Data_{0} CD  on CH.iHeaderId=CD.iHeaderId inner join 
                                               tCore_Indta_{0} CI  on CI.iBodyId=CD.iBodyId 
                                               left join @tabTransIds AA on AA.iTransactionId=CD.iTransactionId ", YearId));
                                    }
                                    else if (aType == AllocationType.Material_Issue || aType == AllocationType.SALESMAN_SALES)
                                    {
                                        // Reads only the source bin and returns 0 as the target
                                        // bin.
                                        sbTrInn.Append(string.Format(@"Select distinct CD.iTransactionId, B.iBin, 0 iBin2,CI.fQuantityInBase fQuantity from tCore_Header_{0} CH  inner join 
                                               tCore_Data_{0} CD  on CH.iHeaderId=CD.iHeaderId inner join 
                                               tCore_Bins_{0} B  on  b.iBodyId=CD.iBodyId  left join 
                                               tCore_Indta_{0} CI  on CI.iBodyId=CD.iBodyId 
                                               left join @tabTransIds AA on AA.iTransactionId=CD.iTransactionId ", YearId));
                                    }
                                    else
                                    {
                                        // Takes the target bin and quantity from the row of the
                                        // body this row was made from (iMainBodyId), using abs so
                                        // a negative source quantity compares as positive.
                                        sbTrInn.Append(string.Format(@"Select distinct CD.iTransactionId, B.iBin, B2.iBin iBin2,abs(B2.fQuantity)fQuantity from tCore_Header_{0} CH  inner join 
                                               tCore_Data_{0} CD  on CH.iHeaderId=CD.iHeaderId inner join 
                                               tCore_Bins_{0} B  on  b.iBodyId=CD.iBodyId   join 
                                               tCore_Indta_{0} CI  on CI.iBodyId=CD.iBodyId inner JOIN
                                               tCore_Bins_{0} B2  on  B2.iBodyId=CD.iMainBodyId 
                                               left join @tabTransIds AA on AA.iTransactionId=CD.iTransactionId ", YearId));
                                    }


                                    // The left join plus AA.iTransactionId IS NULL removes every
                                    // transaction listed in @tabTransIds, and only rows with
                                    // iAuthStatus = 1 are kept.
                                    if (iVoucherType == 9985 || iVoucherType == 9984)
                                        sbTrInn.Append(string.Format(@" WHERE CH.iVoucherType = ({0}) and CD.iAuthStatus = 1 AND AA.iTransactionId  IS  NULL ", iVoucherType, 0xFF00));
                                    else
                                        sbTrInn.Append(string.Format(@" WHERE CH.iVoucherType = ({0}) and CD.iAuthStatus = 1 AND AA.iTransactionId  IS  NULL ", iVoucherType, 0xFF00));

                                    if (aType == AllocationType.Sales || aType == AllocationType.PosEntry || aType == AllocationType.Production || aType == AllocationType.Pos || aType == AllocationType.Sales_Delivery || aType == AllocationType.SALESMAN_SALES)
                                    {
                                        // These types count only lines with a positive quantity.
                                        sbTrInn.Append(string.Format(@" and CI.fQuantity > 0 "));
                                    }
                                    // The bin filter applies to B2, which only the last select
                                    // shape joins. The types excluded here use the other shapes,
                                    // where B2 does not exist.
                                    if (iBinId > 0 && bAllocated == false && aType != AllocationType.ALLUNACCVOUCHERS && aType != AllocationType.Material_Issue && aType != AllocationType.SALESMAN_SALES)
                                    {
                                        sbTrInn.Append(string.Format(" and B2.iBin = {0} ", iBinId));
                                    }

                                    DbCommand command = objDB.GetSqlStringCommand(sbTrInn.ToString());
                                    // A timeout of 0 lets the command run without a time limit.
                                    command.CommandTimeout = 0;

                                    IDataReader dr = objDB.ExecuteReader(command);
                                    // Logs the executed SQL followed by the status, for tracing
                                    // bin-filter results.
                                    FConvert.LogFile("MobileMethodLogCountBinFilter.txt", sbTrInn.ToString() + Convert.ToString(Astatus));
                                    AllocateUserTableDetails objAlloc = new AllocateUserTableDetails();

                                    while (dr.Read())
                                    {
                                        objAlloc = new AllocateUserTableDetails();
                                        objAlloc.TransactionId = Convert.ToInt64(dr["iTransactionId"]);
                                        objAlloc.FromBin = Convert.ToInt32(dr["iBin"]);
                                        objAlloc.ToBin = Convert.ToInt32(dr["iBin2"]);
                                        objAlloc.Quantity = Convert.ToDecimal(dr["fQuantity"]);
                                        lstTranBin.Add(objAlloc);
                                    }
                                    dr.Close();
                                    // A candidate is kept unless some allocation row has the same
                                    // transaction, source bin and target bin with at least the
                                    // candidate's quantity. For example, a candidate of 10 against
                                    // an allocation of 6 is kept, while an allocation of 10 or 12
                                    // drops it.
                                    for (int x = 0; x < lstTranBin.Count; x++)
                                    {
                                        if (lstRes.FindIndex(p => p.TransactionId == lstTranBin[x].TransactionId && p.FromBin == lstTranBin[x].FromBin && p.ToBin == lstTranBin[x].ToBin && lstTranBin[x].Quantity <= p.Quantity) == -1)  // to get the rows only which doenst in Alloceted rows or Qty is less than Allocated Qty
                                        {
                                            // Builds a comma-separated id list that can repeat an
                                            // id when a transaction has several bin rows. The
                                            // final count uses count(distinct CH.iHeaderId), so
                                            // repeats do not inflate it.
                                            if (sbTranIDS.Length < 1)
                                                sbTranIDS.Append(string.Format(" {0}", lstTranBin[x].TransactionId));
                                            else
                                                sbTranIDS.Append(string.Format(" ,{0}", lstTranBin[x].TransactionId));
                                        }
                                    }
                                }
                                }

                                #region Filteration

                                //filter by pending/partial/complete => Build a Condiation for Order Transaction Ids..
                                StringBuilder sbTran = new StringBuilder();
                                // For allocated counts, limits transactions to those with an
                                // allocation row in the requested status and, when iUserId is
                                // positive, allocated to that user.
                                if (bAllocated)
                                {
                                    sbTran = sbTran.Append(string.Concat(" and CD.iTransactionId in (select distinct iTransactionId from tCore_AllocateUserDetails_", YearId, " ", IsMemoryDbReadUncommited, "  where iStatus in (", Convert.ToInt16(Astatus), ") "));
                                    if (iUserId > 0)
                                    {
                                        sbTran = sbTran.Append(string.Concat(" and iAllocatedUserId= ", Convert.ToInt32(iUserId), " "));
                                    }
                                    sbTran = sbTran.Append(" )");
                                }
                                // AUD is the alias of the allocation subquery joined later, so
                                // this clause works only together with that join.
                                if (iBinId > 0 && bAllocated == true)
                                {
                                    sbTran = sbTran.Append(string.Format(" and AUD.iToBinId = {0} ", iBinId));
                                }
                                // AA is the @tabTransIds join added later for these two types, so
                                // this clause removes consumed transactions from their count.
                                if (bAllocated == false)
                                {
                                    if ((aType == AllocationType.Material_Issue || aType == AllocationType.SALESMAN_SALES))
                                    {
                                        sbTran.Append(" AND AA.iTransactionId  IS  NULL   ");
                                    }
                                }
                                #endregion



                                StringBuilder sbTranIds = new StringBuilder();

                                #region temp table creation
                                // This batch declares its own @tabTransIds with only a transaction
                                // id column. It runs as a separate command, so it does not clash
                                // with the earlier declaration.
                                if (aType == AllocationType.Material_Issue || aType == AllocationType.SALESMAN_SALES)
                                {
                                    sbTranIds.Append(string.Format(@" Declare @tabTransIds as table(iTransactionId bigint)
                            insert into @tabTransIds 
                            select iTransactionId from tCore_Data_0 D 
                            join tCore_Header_0 H  on D.iHeaderId=H.iHeaderId
                            join 
                            (
                             select irefid--,sum(case when bBase = 1 then fValue else -fValue end)  
                             from tCore_Links_0 L 
                             where iLinkId = {2}
                             group by iRefId
                             having sum(case when bBase = 1 then fValue else -fValue end)=0
                            )A on A.iRefId=D.iTransactionId
                            where iVoucherType={1} 
                            ", FConvert.GetYearId(iCompanyId), iVoucherType, GetLinkIdForVoucherType(iVoucherType)));
                                }


                                // Unallocated Sales_Delivery ids come from the per-year stored
                                // procedure, called with the unmasked VoucherType[i] and its link
                                // id rather than the masked value.
                                if (bAllocated == false && aType == AllocationType.Sales_Delivery)
                                {
                                    sbTranIds.Append(string.Format(@"IF OBJECT_ID('tempdb..#Table') IS NOT NULL DROP TABLE #Table
                            Create Table #Table(Id bigint)

                            insert into #Table(Id )
                            exec pCore_GetAllocationTransactionIds_{0} {1} , {2}
                            ", YearId, GetLinkIdForVoucherType(VoucherType[i]), VoucherType[i]));
                                }
                                else if (bAllocated == false)
                                {
                                    // Other unallocated types load the comma list built above into
                                    // #Table by splitting it with fCore_GetTableFromString.
                                    sbTranIds.Append(string.Format(@"
                                            IF OBJECT_ID('tempdb..#Table') IS NOT NULL DROP TABLE #Table
                                            Create table #Table(Id bigint)
                                            insert into #Table 
                                            Select value from [dbo].[fCore_GetTableFromString]('{1}',',') ", YearId, sbTranIDS.ToString()));
                                }




                                #endregion Temp table Creation

                                // Counts distinct headers per voucher type and attaches the
                                // voucher name from cCore_Vouchers.
                                sbTranIds.Append(string.Format(@" Select count(distinct CH.iHeaderId) RowsCount,CH.iVoucherType,cCore_Vouchers_{0}.sName from tCore_Header_{0} CH  inner join 
                                               tCore_Data_{0} CD  on CH.iHeaderId=CD.iHeaderId inner join 
                                               cCore_Vouchers_{0} with (ReadUncommitted) on cCore_Vouchers_{0}.iVoucherType= CH.iVoucherType inner join 
                                               --vCore_TranData_{0} on vCore_TranData_{0}.iBodyId=CD.iBodyId left join 
                                               tCore_Indta_{0} CI  on CI.iBodyId=CD.iBodyId  ", YearId));
                                // Unallocated counts include only transactions whose ids were
                                // placed in #Table.
                                if (bAllocated != true)
                                {
                                    sbTranIds.Append(string.Format(@" inner join #Table TB on CD.iTransactionId=TB.Id  ", FConvert.GetYearId(iCompanyId)));
                                }


                                if (bAllocated == true)
                                {
                                    // The allocated join first excludes statuses 4 and 5, then
                                    // also requires the status to equal Astatus.
                                    sbTranIds.Append(string.Format(@" inner join 
                                               (select distinct iTransactionId,iBinId,iToBinId,iToTransactionId,iAllocatedUserId 
                                               from tCore_AllocateUserDetails_{0} {1} where iStatus not in (4,5)", YearId, IsMemoryDbReadUncommited));
                                    if (iUserId > 0)
                                    {
                                        sbTranIds.Append(string.Format(" and iAllocatedUserId ={0} ", iUserId));
                                    }

                                    sbTranIds.Append(string.Format(" and iStatus = (" + Convert.ToInt16(Astatus) + ") "));

                                    sbTranIds.Append(string.Format(" )AUD on AUD.iTransactionId=CD.iTransactionId ", YearId, iUserId));
                                    // Unless COMPLETED is requested, transactions with a closed
                                    // base link are found here and removed by closetrans.
                                    if (Astatus != AllocationStatus.COMPLETED)
                                    {
                                        sbTranIds.Append(string.Format(@" left join (select iRefId from tCore_Links_0  where iLinkId ={1}
                            and bBase = 1 and bClosed = 1) CloseTransIds on CloseTransIds.iRefId = CD.iTransactionId  ", YearId, GetLinkIdForVoucherType(iVoucherType)));
                                    }
                                }
                                string closetrans = "";
                                if (bAllocated && Astatus != AllocationStatus.COMPLETED)
                                {
                                    closetrans = " and CloseTransIds.iRefId  IS  NULL  ";
                                }

                                // For unallocated counts with a user, this reads the default
                                // inventory tag preference and the user mapped through mSec_Users.
                                // If that user's role masters include the default tag, the count
                                // is limited to that tag.
                                if (!bAllocated && iUserId > 0)
                                {
                                    string strCat = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(TranSettings.DataStructs.PreferenceCategories.Inventory_DefaultTags), Convert.ToInt32(Tags.DefaultTagForInventoryVouchers_For_Mobile_Operations));
                                    // Convert.ToInt32 turns a null scalar into 0, so a missing
                                    // preference row gives tag id 0.
                                    int iDefaultTag = Convert.ToInt32(objDB.ExecuteScalar(System.Data.CommandType.Text, strCat));

                                    strCat = string.Format(@"select top 1  ISNULL(iUserId, 0) from mSec_Users where iUserType = 1 
                            and iLinkId = {0} and iStatus!= 5 ", iUserId);
                                    // When no mapped user row exists the result is 0, and the tag
                                    // filter is skipped.
                                    int iUserMID = Convert.ToInt32(objDB.ExecuteScalar(System.Data.CommandType.Text, strCat));
                                    if (iUserMID > 0)
                                    {
                                        List<FieldData> lstFD = new List<FieldData>();
                                        PDCToVoucherConversion TVC = new PDCToVoucherConversion();
                                        List<IdNamePair> lstExistingTags;

                                        lstExistingTags = TVC.CheckRoleMasters(iUserMID, "1,3,5,7", ref lstFD, objDB, iCompanyId);
                                        if (lstExistingTags != null && lstExistingTags.Count > 0)
                                        {
                                            foreach (IdNamePair ID in lstExistingTags)
                                            {
                                                if (ID.ID == iDefaultTag)
                                                {
                                                    // The list is the tag id plus 0, so rows with no
                                                    // inventory tag are still counted. Each matching
                                                    // role tag appends its own AND clause.
                                                    closetrans += string.Format(" And CD.iInvTag In ({1})", FConvert.GetYearId(iCompanyId), string.Concat(ID.Tag, ",0"));
                                                }
                                            }
                                        }
                                    }
                                }

                                if (aType == AllocationType.Material_Issue || aType == AllocationType.SALESMAN_SALES)
                                {
                                    sbTranIds.Append(string.Format(@" left JOIN @tabTransIds AA ON AA.iTransactionId =CD.iTransactionId  ", YearId));
                                }
                                // The final filter requires non-suspended headers, authorized rows
                                // and the voucher type, then adds the status and bin clauses from
                                // sbTran and the closed-link or tag clauses from closetrans.
                                if (iVoucherType == 9985 || iVoucherType == 9984)
                                    sbTranIds.Append(string.Format(@" WHERE CH.bSuspended = 0 {3} and CD.iAuthStatus = 1 and CH.iVoucherType IN ({0}) {1} ", iVoucherType, sbTran.ToString(), 0xFF00, closetrans));
                                else
                                    sbTranIds.Append(string.Format(@" WHERE CH.bSuspended = 0 {3} and CD.iAuthStatus = 1 and CH.iVoucherType IN ({0}) {1} ", iVoucherType, sbTran.ToString(), 0xFF00, closetrans));

                                // The quantity > 0 rule applies to unallocated counts of every
                                // type except 11520, the code mapped to Material_Issue.
                                if (bAllocated == false && iVoucherType != 11520)
                                {
                                    sbTranIds.Append(string.Format(@" and CI.fQuantity > 0 "));
                                }


                                // Uses dbo.DateToInt so the integer iDate can be compared with
                                // today's date.
                                if (bConsiderTodayDate == true)
                                    sbTranIds.Append(string.Format(@" and  CH.iDate <= dbo.DateToInt(GETDATE()) "));

                                sbTranIds.Append(string.Format(@" Group By CH.iVoucherType,cCore_Vouchers_{0}.sName", YearId));

                                // Runs when the count query returned no rows, or when more than
                                // one voucher definition matches the masked code. It then returns
                                // a second result set that lists the matching definitions with a
                                // count of 0.
                                sbTranIds.Append(string.Format(@" if(@@ROWCOUNT<=0 or (Select count(*) from cCore_Vouchers_{0} WHERE iVoucherType&{2} IN ({1}))>1)
                        begin Select 0 RowsCount,  iVoucherType,cCore_Vouchers_{0}.sName from cCore_Vouchers_{0} WHERE iVoucherType&{2} IN ({1})
                        end ", YearId, iVoucherType, 0xFF00));


                                /*Dropping tables*/
                                if (bAllocated == false)
                                {
                                    // Drops #Table at the end of the batch, but only when the
                                    // batch created it.
                                    sbTranIds.Append(string.Format(@" drop table #Table ", YearId));
                                }

                                DbCommand cmdTranIds = objDB.GetSqlStringCommand(sbTranIds.ToString());
                                FConvert.LogFile("MobileMethodLogCount.txt", sbTranIds.ToString() + Convert.ToString(Astatus));
                                cmdTranIds.CommandTimeout = 0;
                                IDataReader dr1 = objDB.ExecuteReader(cmdTranIds);

                                // Copies each row of the first result set whole, as object arrays
                                // sized to the column count.
                                while (dr1.Read())
                                {

                                    object[] objDetails1 = new object[dr1.FieldCount];
                                    dr1.GetValues(objDetails1);
                                    lstRowDetails.Add(objDetails1);
                                }
                                // Adds rows from the fallback set only for voucher types not
                                // already present in column 1. For example, if the count set has
                                // 9472 with 5 and the fallback has 9472 and 9473 with 0, only the
                                // 9473 row is added.
                                if (dr1.NextResult())
                                {
                                    while (dr1.Read())
                                    {
                                        object[] objDetails2 = new object[dr1.FieldCount];
                                        dr1.GetValues(objDetails2);
                                        if (lstRowDetails.Where(p => Convert.ToInt32(p[1]) == Convert.ToInt32(objDetails2[1])).Count() <= 0)
                                        {
                                            lstRowDetails.Add(objDetails2);
                                        }
                                    }
                                }
                                // Stores this type's rows at the position matching the request.
                                lstVoucherDetails.Add(lstRowDetails.ToArray());

                                dr1.Close();
                            }

                        }
                        // The return sits inside the default case, which every company id reaches.
                        return lstVoucherDetails.ToArray();
                }

            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, is returned through strErrorMsg,
                // and the return value is null.
                strErrorMsg = ex.ToString();
                return null;
            }
            finally
            {
                FConvert.LogFile("MobileMethodLog.txt", "GetVouchersCount Exit : " + System.DateTime.Now.ToString());
            }
        }


        /// <summary>
        /// Fills the Data of each VoucherInf with GetVouchersCounts, using that entry's voucher
        /// types, status and allocated flag plus the shared user, company, bin and date arguments.
        /// The same array is returned, filled in place.
        /// </summary>
        public Focus.CoreTransaction.DataStructs.VoucherInf[] GetVouchersCountsWithStatus(Focus.CoreTransaction.DataStructs.VoucherInf[] arrVoucherInf, int iUserId, int iCompanyId, int iBinId, bool bConsiderTodayDate, ref string strErrorMsg)
        {
            try
            {
                FConvert.LogFile("GetVouchersCountsWithStatus.txt", "GetVouchersCountsWithStatus Entered : " + System.DateTime.Now.ToString());
                // vouchInf refers to the caller's array, not a copy, so the caller sees the filled
                // Data even without using the return value.
                Focus.CoreTransaction.DataStructs.VoucherInf[] vouchInf = arrVoucherInf;
                for (int i = 0; i < arrVoucherInf.Count(); i++)
                {
                    // GetVouchersCounts catches its own exceptions, so a failing entry gets null
                    // Data and the loop continues; strErrorMsg keeps the last error written.
                    vouchInf[i].Data = GetVouchersCounts(arrVoucherInf[i].VoucherType, arrVoucherInf[i].Astatus, arrVoucherInf[i].Allocated, iUserId, iCompanyId, iBinId, bConsiderTodayDate, ref strErrorMsg);
                }
                return vouchInf;

            }
            catch (Exception ex)
            {
                // Only failures outside the per-entry calls reach here, such as a null
                // arrVoucherInf.
                strErrorMsg = ex.ToString();
                return null;
            }
            finally
            {
                FConvert.LogFile("GetVouchersCountsWithStatus.txt", "GetVouchersCountsWithStatus Exit : " + System.DateTime.Now.ToString());
            }
        }
    }
}
