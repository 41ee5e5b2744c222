/*
 * Builds and runs one dynamic SQL query that returns the lines of one voucher type that are either
 * already allocated to users or still open for allocation, reading the year-specific tables chosen
 * by the company's year id. A preamble first fills a table variable with transactions whose links
 * net to zero; for some types it also adds their derived lines. A select, FROM/WHERE and GROUP BY
 * chosen by allocation type and the allocated flag follow, and the collected transactions are
 * excluded. When customization is requested, default grid columns are seeded, extra voucher
 * columns are added and the layout is returned. Open rows are each rechecked against allocation
 * totals, and all rows go into one AllocationLineWise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using System.Linq;

namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// Represents the methods used for assigning transaction lines to users
    /// </summary>
    public partial class clsAssignedUsers : iAllocatedUsers
    {

        /// <summary>
        /// Gets the allocation line wise details.
        /// </summary>
        /// <param name="iVoucherType">Type of the voucher.</param>
        /// <param name="iHeaderId">The i header id.</param>
        /// <param name="bAllocated">if set to <c>true</c> [b allocated].</param>
        /// <param name="AUType">Type of the AU.</param>
        /// <param name="bCustomizationData">if set to <c>true</c> [b customization data].</param>
        /// <param name="ADF">The ADF.</param>
        /// <param name="iCompanyId">The i company id.</param>
        /// <param name="strErrorMsg">The string error message.</param>
        /// <param name="iLanguageId"></param>
        /// <returns></returns>
        public List<AllocationLineWise> GetAllocationLineWiseDetails(int iVoucherType, int iHeaderId, bool bAllocated,
            AllocationType AUType, bool bCustomizationData, AllocationDataFilter ADF, int iCompanyId,
            string strErrorMsg, int iLanguageId)
        {
            // Every step below runs inside this try; on any exception the message is assigned to
            // strErrorMsg and the method returns null instead of throwing.
            try
            {
                // objDB is not a local variable, so the database object chosen here stays on the
                // instance after the call and every query in this method runs through it.
                objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                // The connection created here is disposed when this block ends; all commands below
                // are issued through objDB inside it.
                using (objDB.CreateConnection())
                {
                    // The year id is the suffix of every year-specific table used below
                    // (tCore_Data_, tCore_Bins_, tCore_AllocateUserDetails_ and so on), so all
                    // queries read the same year's tables.
                    int iYearId = Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId);

                    AllocationTypeBody iTransType;
                    // Maps the requested type onto the body enum that shapes the query; its
                    // numeric value is also used as iScreenTypeId in
                    // cCore_AllocateUserCustomization. Any value not listed falls back to
                    // PickList.
                    switch (AUType)
                    {
                        case AllocationType.PickList:
                            iTransType = AllocationTypeBody.PickList;
                            break;
                        case AllocationType.SOPick:
                            iTransType = AllocationTypeBody.SOPick;
                            break;
                        case AllocationType.PutAway:
                            iTransType = AllocationTypeBody.PutAway;
                            break;
                        case AllocationType.Move:
                            iTransType = AllocationTypeBody.Move;
                            break;
                        case AllocationType.FIFO:
                            iTransType = AllocationTypeBody.FIFO;
                            break;
                        case AllocationType.Replinish:
                            iTransType = AllocationTypeBody.Replinish;
                            break;
                        case AllocationType.QC:
                            iTransType = AllocationTypeBody.QC;
                            break;
                        case AllocationType.PO_DirectAssignment:
                            iTransType = AllocationTypeBody.PO_DirectAssignment;
                            break;
                        case AllocationType.Cancel:
                            iTransType = AllocationTypeBody.Cancel;
                            break;
                        default:
                            iTransType = AllocationTypeBody.PickList;
                            break;
                    }

                    // sbQry holds the preamble and select list, sbQryWhere the FROM, joins and
                    // WHERE, and sbQryGroupBy the GROUP BY; they are joined in that order, with
                    // strSelect inserted after the select list.
                    StringBuilder sbQry = new StringBuilder();
                    StringBuilder sbQryWhere = new StringBuilder();
                    StringBuilder sbQryGroupBy = new StringBuilder();
                    string strSelect = string.Empty;
                    DbCommand objdbCmd;
                    List<AllocationLineWise> objALWList = new List<AllocationLineWise>();
                    objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                    AllocationLineWise objAllocationLineWise = new AllocationLineWise();
                    int iAcYear = Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId);
                    // Reads preference value iFieldId 0 of the general category; it becomes the
                    // scale n of every decimal(18,n) cast in the select. For example, 3 gives
                    // decimal(18,3). When no row comes back, ExecuteScalar yields null and
                    // Convert.ToInt32 turns it into 0.
                    string sStr = "select iValue from cCore_PreferenceVal_" + Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId) + " where iCategory =" + Convert.ToInt32(PreferenceCategories.General) + " and iFieldId =" + 0 + ";";
                    int iQuantityRoundoff = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sStr));
                      //If connection points to mm database then do not add "with (ReadUnCommitted)" in the query
                    string strReadUnCommitted = IsMemoryDb(Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId)) ? " " : " with (ReadUncommitted) ";
                    // Narrows the completed-transaction preamble to one header; it stays empty
                    // when iHeaderId is 0 or negative, so every header is scanned.
                    string restrictHeaderId = "";
                    if (iHeaderId > 0)
                    {
                        restrictHeaderId = string.Format(" and D.iHeaderId={0} ", iHeaderId);
                    }
                    // The link id selects the rows of tCore_Links_{year} that belong to this
                    // voucher type's links.
                    long iLinkId = GetLinkIdForVoucherType(iVoucherType);
                    // Preamble: fills @tabTransIds with every line whose link rows net to zero,
                    // where base rows add fValue and other rows subtract it. A base of 10 consumed
                    // by 4 and 6 nets to 0 and is collected; a base of 10 consumed by 4 nets to 6
                    // and is not. Derived table A is left open here and closed by a later append.
                    sbQry.Append(string.Format(" Declare @tabTransIds as table(iTransactionId bigint,iBodyId int)\r\n                    insert into @tabTransIds \r\n                    select iTransactionId,iBodyId   from tCore_Data_{0} D \r\n                    join tCore_Header_{0} H on D.iHeaderId=H.iHeaderId\r\n                    join \r\n                    (\r\n\t                    select irefid--,sum(case when bBase = 1 then fValue else -fValue end)  \r\n\t                    from tCore_Links_{0} L \r\n\t                    where iLinkId = {1}\r\n\t                    group by iRefId\r\n\t                    having sum(case when bBase = 1 then fValue else -fValue end)=0"
                        , Focus.Common.DataStructs.FConvert.GetYearId(
                        iCompanyId), iLinkId));
                    // For PickList, QC and PutAway, base link rows flagged bClosed also count as
                    // completed; they are added as a union inside derived table A.
                    switch (AUType)
                    {
                        case AllocationType.PickList:
                        case AllocationType.QC:
                        case AllocationType.PutAway:
                            sbQry.Append(string.Format(" union\tselect iRefId from tCore_Links_{0} where iLinkId={1} and bBase=1 and bClosed=1\r\n                        ", Focus.Common.DataStructs.FConvert.GetYearId(
                        iCompanyId), iLinkId));
                            break;
                    }
                    // Closes derived table A and joins it on transaction id. The text after -- is
                    // a SQL comment up to the line break, so only the header restriction on the
                    // next line takes effect.
                    sbQry.Append(string.Format(" )A on A.iRefId=D.iTransactionId --where iVoucherType={1} \r\n                                                            {2} ", Focus.Common.DataStructs.FConvert.GetYearId(
                        iCompanyId), iVoucherType, restrictHeaderId));

                    // For these types, lines whose iMainBodyId points at a collected body line are
                    // added to @tabTransIds as well, so lines derived from completed lines are
                    // also treated as completed.
                    if (AUType == AllocationType.Replinish || AUType == AllocationType.QC || AUType == AllocationType.PO_DirectAssignment || AUType == AllocationType.FIFO || AUType == AllocationType.PutAway || AUType == AllocationType.SOPick)
                    {
                        sbQry.Append(string.Format(" \r\n                        --Inserting Positive transactionIds which are completed by using Negative completed transactionids. So that they should be considered as completed\r\n                        insert into @tabTransIds\r\n                        --select itransactionid,ibodyid from tCore_Data_{0}  where iMainBodyId in (select ibodyid from @tabTransIds )\r\n                        --select tCore_Data_{0}.iTransactionId,tCore_Data_{0}.iBodyId  from tCore_Data_{0}  inner join @tabTransIds a on tCore_Data_{0}.iMainBodyId=a.iBodyId\r\n                        select D.iTransactionId,D.iBodyId  from tCore_Data_{0} D  inner join @tabTransIds a on D.iMainBodyId=a.iBodyId {1}\r\n                        ",
                        iAcYear, restrictHeaderId));

                    }

                    // This branch reads bins and returns bin columns: from the allocation rows
                    // when allocated, from tCore_Bins when open. PickList and Move take the
                    // simpler select in the else branch.
                    if (iTransType == AllocationTypeBody.PutAway || iTransType == AllocationTypeBody.Replinish ||
                        iTransType == AllocationTypeBody.QC || iTransType == AllocationTypeBody.PO_DirectAssignment ||
                        iTransType == AllocationTypeBody.FIFO || iTransType == AllocationTypeBody.Cancel ||
                        iTransType == AllocationTypeBody.SOPick)
                    {
                        // Allocated rows show the outstanding allocation as an absolute value. If
                        // the allocated and confirmed sums are equal, the full allocated sum is
                        // shown; otherwise allocated minus confirmed. For example, 10 allocated
                        // and 4 confirmed gives 6; 10 allocated and 10 confirmed gives 10.
                        if (bAllocated)
                        {
                            // Later code reads rows by position, so the column order here must
                            // hold: 0 transaction id, 5 quantity, 8 from bin, 10 to bin, 13
                            // XFactor. The seeded customization columns use the same indexes.
                            if (iTransType == AllocationTypeBody.PutAway || iTransType == AllocationTypeBody.QC ||
                                iTransType == AllocationTypeBody.PO_DirectAssignment)
                            {
                                sbQry.Append(string.Format(@"
                        select D.iTransactionId,H.iHeaderId,iProduct,P.sCode,P.sName,cast(abs(
                        (case when ISNULL(sum(AD.dAllocatedQty),0)=ISNULL(sum(AD.dConfirmedQty),0) then ISNULL(sum(AD.dAllocatedQty),0)
						else ISNULL(sum(AD.dAllocatedQty),0)-ISNULL(sum(AD.dConfirmedQty),0) end)) as decimal(18,{0})) fQuantityInBase,0 AllocatedUserId
                        , T.iUnit iUnit, isnull(AD.iBinId,0) iBin,M2.sCode sCodeTo,isnull(AD.iToBinId,0) iBinTo, M.sCode sCode
                        , isnull(dbo.fn_GetBinIdforTransactionId_{1}(D.iTransactionId,0,1),0) iToTransactionId
                        ,(T.fQuantityInBase/T.fQuantity) as XFactor ",
                          iQuantityRoundoff, iYearId));
                                // The GROUP BY lists every non-aggregated select column, including
                                // the AD bin pair, so the allocation sums are taken per
                                // transaction and per from/to bin pair.
                                sbQryGroupBy.Append(" group by D.iTransactionId,H.iHeaderId,iProduct,P.sCode,P.sName, T.iUnit,AD.iBinId,M2.sCode,AD.iToBinId,M.sCode, T.fQuantityInBase, T.fQuantity  ");
                            }
                            else
                            {
                                // This has the same column shape and positions as the branch
                                // above; it is used for Replinish, FIFO, Cancel and SOPick.
                                sbQry.Append(string.Format(@"
                        select D.iTransactionId,H.iHeaderId,iProduct,P.sCode,P.sName,cast(abs(
                        (case when ISNULL(sum(AD.dAllocatedQty),0)=ISNULL(sum(AD.dConfirmedQty),0) then ISNULL(sum(AD.dAllocatedQty),0)
						else ISNULL(sum(AD.dAllocatedQty),0)-ISNULL(sum(AD.dConfirmedQty),0) end)) as decimal(18,{0})) fQuantityInBase,0 AllocatedUserId
                        , T.iUnit iUnit, isnull(AD.iBinId,0) iBin,M2.sCode sCodeTo,isnull(AD.iToBinId,0) iBinTo, M.sCode sCode
                        , isnull(dbo.fn_GetBinIdforTransactionId_{1}(D.iTransactionId,0,1),0) iToTransactionId 
                        ,(T.fQuantityInBase/T.fQuantity) as XFactor ",
                         iQuantityRoundoff, iYearId, bAllocated ? " isnull(AD.iAllocatedUserId,0) " : " 0 "));
                                sbQryGroupBy.Append(" group by D.iTransactionId,H.iHeaderId,iProduct,P.sCode,P.sName, T.iUnit,AD.iBinId,M2.sCode,AD.iToBinId,M.sCode, T.fQuantityInBase, T.fQuantity   ");
                            }

                        }
                        else
                        {
                            // Open quantity is the bin quantity minus what is already allocated.
                            // For PutAway, QC and PO_DirectAssignment it comes from B2, the bin
                            // row of the main body line, with both sides taken as absolutes: a B2
                            // quantity of -8 with 3 allocated gives 5.
                            if (iTransType == AllocationTypeBody.PutAway || iTransType == AllocationTypeBody.QC ||
                                iTransType == AllocationTypeBody.PO_DirectAssignment)
                            {
                                sbQry.Append(string.Format(@"
                        select D.iTransactionId,H.iHeaderId,iProduct,P.sCode,P.sName,
                        cast((abs(B2.fQuantity)- abs(ISNULL(sum(AD.dAllocatedQty),0)))as decimal(18,{0})) fQuantityInBase,0 AllocatedUserId
                        , T.iUnit iUnit, isnull(B.iBin,0) iBin,M2.sCode sCodeTo,isnull(B2.iBin,0) iBinTo, M.sCode sCode
                        , isnull(dbo.fn_GetBinIdforTransactionId_{1}(D.iTransactionId,0,1),0) iToTransactionId 
                        ,(T.fQuantityInBase/T.fQuantity) as XFactor ",
                         iQuantityRoundoff, iYearId));
                                // B2.fQuantity is grouped because it appears outside an aggregate
                                // in the open quantity expression.
                                sbQryGroupBy.Append(" group by D.iTransactionId,H.iHeaderId,iProduct,P.sCode,P.sName, T.iUnit,B2.fQuantity,B.iBin,M2.sCode,B2.iBin,M.sCode, T.fQuantityInBase, T.fQuantity  ");
                            }
                            else
                            {
                                // For the other bin types the quantity comes from the line's own
                                // bin row B, and the allocated sum is subtracted without abs. For
                                // example, B.fQuantity 8 with 3 allocated gives 5.
                                sbQry.Append(string.Format(@"
                        select D.iTransactionId,H.iHeaderId,iProduct,P.sCode,P.sName,
                        cast((abs(B.fQuantity)- ISNULL(sum(AD.dAllocatedQty),0))as decimal(18,{0})) fQuantityInBase,0 AllocatedUserId
                        , T.iUnit iUnit, isnull(B.iBin,0) iBin,M2.sCode sCodeTo,isnull(B2.iBin,0) iBinTo, M.sCode sCode
                        , isnull(dbo.fn_GetBinIdforTransactionId_{1}(D.iTransactionId,0,1),0) iToTransactionId
                        ,(T.fQuantityInBase/T.fQuantity) as XFactor ",
                                iQuantityRoundoff, iYearId, bAllocated ? " isnull(AD.iAllocatedUserId,0) " : " 0 "));
                                sbQryGroupBy.Append(" group by D.iTransactionId,H.iHeaderId,iProduct,P.sCode,P.sName, T.iUnit,B.fQuantity,B.iBin,M2.sCode,B2.iBin,M.sCode, T.fQuantityInBase, T.fQuantity  ");
                            }
                        }

                        // The allocated FROM takes both bins from the allocation row itself
                        // through mCore_Bins. Because the join-kind argument is " inner join "
                        // here, only lines with allocation rows remain.
                        if (bAllocated)
                        {
                            sbQryWhere.Append(string.Format(@"    From    tCore_Header_{0} H   inner Join                         
                        tCore_Data_{0} D  on  H.iHeaderId = D.iHeaderId and D.iAuthStatus=1                        
                        inner join tCore_Indta_{0} T  on  T.iBodyId =D.iBodyId
                        inner join vmCore_Product P on P.iMasterId=T.iProduct   and P.iTreeId=0                     
                        left join vCore_TranData_{0} on vCore_TranData_{0}.iBodyId=D.iBodyId                         
                        {3} tCore_AllocateUserDetails_{0} AD {4} on AD.iTransactionId=D.iTransactionId 
                        left JOIN mCore_Bins M on M.iMasterId=AD.iBinId
                        left JOIN mCore_Bins M2 on M2.iMasterId=AD.iToBinId
                         ", iYearId, iVoucherType, iHeaderId,
                                bAllocated ? " inner join " : " left join ", strReadUnCommitted));
                        }
                        else
                        {
                            // Open lines keep lines with no allocation yet through a left join; B2
                            // is the bin row of the main body line, read from the current year's
                            // bin table.
                            sbQryWhere.Append(string.Format(@"    From    tCore_Header_{0} H   inner Join                         
                        tCore_Data_{0} D  on  H.iHeaderId = D.iHeaderId and D.iAuthStatus=1                        
                        inner join tCore_Bins_{0} B   on B.iBodyId=D.iBodyId
                        inner join tCore_Indta_{0} T  on  T.iBodyId =D.iBodyId
                        inner join vmCore_Product P on P.iMasterId=T.iProduct   and P.iTreeId=0                     
                        left join vCore_TranData_{0} on vCore_TranData_{0}.iBodyId=D.iBodyId 
                        left JOIN mCore_Bins M on M.iMasterId=B.iBin
                        left join tCore_Bins_{0} B2   on  B2.iBodyId=D.iMainBodyId 
                        left JOIN mCore_Bins M2 on M2.iMasterId=B2.iBin
                        {3} tCore_AllocateUserDetails_{0} AD {4} on AD.iTransactionId=D.iTransactionId 
                         ", iYearId, iVoucherType, iHeaderId,
                                bAllocated ? " inner join " : " left join ", strReadUnCommitted));
                            // This text is appended right after the AD join, so it becomes part of
                            // that join's ON clause. Only allocation rows matching the line's from
                            // and to bins are summed; Cancel and SOPick skip it and sum across all
                            // bins.
                            if (iTransType != AllocationTypeBody.Cancel && iTransType != AllocationTypeBody.SOPick)
                            {
                                sbQryWhere.Append(" and AD.iBinId=B.iBin and AD.iToBinId=B2.iBin and B2.iBin= AD.iToBinId ");
                            }
                        }
                        // Suspended and cancelled headers are excluded, and only body rows with
                        // itype 0 are kept.
                        sbQryWhere.Append(string.Format(@" where   H.bSuspended = 0 and D.itype=0  and H.bCancelled=0  
                             "));
                        // The allocated view drops allocation rows with status 3, 4 or 5; the open
                        // view drops only 4 and 5. Isnull turns a missing allocation from the left
                        // join into status 0, so open lines with no allocation still pass.
                        if (bAllocated)
                        {
                            sbQryWhere.Append(string.Format(@" and Isnull(AD.iStatus,0) not in (3,4,5) 
                             "));
                        }
                        else
                        {
                            sbQryWhere.Append(string.Format(@" and Isnull(AD.iStatus,0) not in (4,5) 
                             "));
                        }
                        // Open lines other than Cancel need a positive bin quantity; Cancel lines
                        // keep zero or negative bins.
                        if (iTransType != AllocationTypeBody.Cancel && !bAllocated)
                        {
                            sbQryWhere.Append(" and B.fQuantity > 0 ");
                        }
                    }
                    else
                    {
                        // PickList and Move return no bin columns. The row is the first eight
                        // columns plus XFactor at index 8, which matches the seeded layout's
                        // non-bin branch.
                        if (bAllocated)
                        {
                            sbQry.Append(string.Format(@"
                        select D.iTransactionId,H.iHeaderId,iProduct,P.sCode,P.sName, case when ISNULL(sum(AD.dAllocatedQty),0)=ISNULL(sum(AD.dConfirmedQty),0) then cast(ISNULL(sum(AD.dAllocatedQty),0)as decimal(18,{0}))
						else cast(ISNULL(sum(AD.dAllocatedQty),0)-ISNULL(sum(AD.dConfirmedQty),0)as decimal(18,{0})) end fQuantityInBase,0 AllocatedUserId, T.iUnit iUnit
                        ,(T.fQuantityInBase/T.fQuantity) as XFactor ",
                          iQuantityRoundoff));

                        }
                        else
                        {
                            // Open quantity is the line's base quantity cast to the scale, minus
                            // the allocated sum. For example, 12.5 with 4 allocated gives 8.5 at
                            // scale 1 or more.
                            sbQry.Append(string.Format(@"
                        select D.iTransactionId,H.iHeaderId,iProduct,P.sCode,P.sName, cast( cast(fQuantityInBase as decimal(18,{0}))- ISNULL(sum(AD.dAllocatedQty),
                        0)as decimal(18,{0})) fQuantityInBase,0 AllocatedUserId, T.iUnit iUnit,(T.fQuantityInBase/T.fQuantity) as XFactor ", iQuantityRoundoff));
                        }

                        // Here the status filter ({3}) goes into the AD join's ON clause rather
                        // than into WHERE. A line whose allocations all have excluded statuses
                        // therefore still appears, with a null allocation sum.
                        sbQryWhere.Append(string.Format(@"    from tCore_Data_{0} D                         
                        Join tCore_Indta_{0} T On T.iBodyId =D.iBodyId  
                        join tCore_Header_{0} H On H.iHeaderId =D.iHeaderId 
                        inner join vmCore_Product P on P.iMasterId=T.iProduct and P.iTreeId=0
                        left join vCore_TranData_{0} on vCore_TranData_{0}.iBodyId=D.iBodyId
                        left join tCore_AllocateUserDetails_{0} AD {4} on AD.iTransactionId=D.iTransactionId {3}
                        where  H.bSuspended = 0 and H.bCancelled=0 and D.iAuthStatus=1 ", iYearId, iVoucherType, iHeaderId,
                                                bAllocated ? "and AD.iStatus not in (3,4,5) " : " and AD.iStatus not in (4,5) ",
                                                strReadUnCommitted));

                        // The bare fQuantityInBase is grouped because the open select uses it
                        // outside an aggregate.
                        sbQryGroupBy.Append(" group by D.iTransactionId,H.iHeaderId,iProduct,P.sCode,P.sName, T.iUnit,fQuantityInBase, T.fQuantityInBase, T.fQuantity  ");
                    }

                    // Voucher types above zero, and the BinTransfer and ReplinishMentRequest
                    // types, get an equality filter on iVoucherType. Any other value leaves the
                    // voucher type unfiltered.
                    if (iVoucherType > 0 && iVoucherType != (int)VoucherTypes.BinTransfer && iVoucherType != (int)VoucherTypes.ReplinishMentRequest)
                    {
                        sbQryWhere.Append(string.Format(" and iVoucherType =({0})", iVoucherType, (int)UserRight.Assign));
                    }
                    else if (iVoucherType == (int)VoucherTypes.BinTransfer || iVoucherType == (int)VoucherTypes.ReplinishMentRequest)
                    {
                        sbQryWhere.Append(string.Format(" and iVoucherType =({0})", iVoucherType, (int)UserRight.Assign));
                    }
                    if (iHeaderId > 0)
                    {
                        sbQryWhere.Append(string.Format(" and H.iHeaderId ={0}", iHeaderId));
                    }

                    // An allocated line needs an assigned user above zero and at least one
                    // allocation row for the transaction with a status other than 3, 4 or 5.
                    if (bAllocated)
                    {
                        sbQryWhere.Append(string.Format(" and AD.iAllocatedUserId>0 and  D.iTransactionId in (select iTransactionId from tCore_AllocateUserDetails_{0} {1} where iStatus not in (3,4,5))", iYearId, strReadUnCommitted));
                    }
                    else
                    {
                        // Open Move lines are those with no allocation row at all, whatever its
                        // status.
                        if (iTransType == AllocationTypeBody.Move)
                        {
                            sbQryWhere.Append(string.Format(" and D.iTransactionId not in (select iTransactionId from tCore_AllocateUserDetails_{0} {1} )", iYearId, strReadUnCommitted));
                        }
                    }
                    // Each ADF filter applies only when it is positive, so 0 means no filter. In
                    // the open view the user filter also drops lines without an allocation,
                    // because a null user id never equals the given id.
                    if (ADF.iUserId > 0)
                    {
                        sbQryWhere.Append(" and AD.iAllocatedUserId = " + ADF.iUserId + " ");
                    }
                    if (ADF.iProductId > 0)
                    {
                        sbQryWhere.Append(" and T.iProduct = " + ADF.iProductId + " ");
                    }

                    if (ADF.iAccountId > 0)
                    {
                        // The account filter is matched against D.iBookNo.
                        sbQryWhere.Append(" and D.iBookNo = " + ADF.iAccountId + " ");
                    }
                    // A null, empty or whitespace voucher number adds no filter. Otherwise the
                    // number is matched exactly through the @sVoucherNo parameter, which is added
                    // just before execution.
                    bool bFilterVoucherNo = ADF.sVoucherNo != null && ADF.sVoucherNo.Trim() != "";
                    if (bFilterVoucherNo)
                    {
                        sbQryWhere.Append(" and H.sVoucherNo = @sVoucherNo ");
                    }
                    // Because the switch above sets iTransType to one of its listed values, this
                    // flag is true exactly when the open, bin-aware FROM with B2 was built.
                    bool bBinJoined = !bAllocated && iTransType != AllocationTypeBody.PickList && iTransType != AllocationTypeBody.Move;
                    if (ADF.iSkidId > 0 && bBinJoined)
                    {
                        // B2 only exists in the open bin join, so these filters apply only
                        // there.
                        sbQryWhere.Append(" and ( isnull(B2.iSkidId,0) = " + ADF.iSkidId + " ) ");
                    }
                    if (ADF.iBinId > 0 && bBinJoined)
                    {
                        sbQryWhere.Append(" and ( isnull(B2.iBin,0) = " + ADF.iBinId + " ) ");
                    }
                    // Drops every transaction collected in @tabTransIds by the preamble, so
                    // completed lines never appear in either view.
                    sbQryWhere.Append(" and  D.iTransactionId   not in (select iTransactionId from @tabTransIds)  ");


                    //To take customized grid
                    List<GridCustomization> LgridCustomizationBody = null;
                    // Holds the column layout returned to the caller, with one entry per field
                    // name.
                    List<GridCustomization> treecustomizedFields = new List<GridCustomization>();

                    VoucherWiz objVoucherWiz = new VoucherWiz();
                    VWVoucherFields[] objVWVoucherFields = null;
                    StringBuilder sbSqlCus = new StringBuilder();
                    // Customization path: only voucher fields whose iFieldId has the 16777216 bit
                    // set are kept. These filtered fields decide which extra columns can be read
                    // from vCore_TranData.
                    if (bCustomizationData)
                    {
                        objVWVoucherFields = objVoucherWiz.GetDocFields(iVoucherType, iCompanyId, 0, iLanguageId);
                        objVWVoucherFields = objVWVoucherFields.Where(p => (p.iFieldId & 16777216) > 0).ToArray();
                        string sSqlinsert = "";
                        // Seeds the default columns for this screen type only when it has none, so
                        // repeat calls leave them unchanged. Their iColumnIndex values mirror the
                        // select's column positions: bin types get bin columns at 8 to 13, others
                        // get XFactor at 8.
                        sSqlinsert = string.Format(@"
                    if(select count(*) from cCore_AllocateUserCustomization where iScreenTypeId={0})<=0
                    begin
                        insert into cCore_AllocateUserCustomization values({0},null,'iTransactionId','Transaction Id',0,0)                        
                        insert into cCore_AllocateUserCustomization values({0},null,'iHeaderId','Header Id',0,1)
                        insert into cCore_AllocateUserCustomization values({0},null,'iProductId','Product Id',0,2) 
                        insert into cCore_AllocateUserCustomization values({0},null,'sProduct','Product code',170,3)
                        insert into cCore_AllocateUserCustomization values({0},null,'sProductName','Product name',170,4)
                        insert into cCore_AllocateUserCustomization values({0},null,'Quantity','Quantity',100,5)
                        insert into cCore_AllocateUserCustomization values({0},null,'AllocatedUserId','Assigned To',150,6)
                        insert into cCore_AllocateUserCustomization values({0},null,'iUnitId','Unit',100,7)                        
                        --insert into cCore_AllocateUserCustomization values({0},null,'sCarton','Carton',100,8)


                        if({0}in(12,13,14,15,16,17,19))--for sales return picklist , putAway , move and Replinishment bin is considered
                            begin
                            insert into cCore_AllocateUserCustomization values({0},null,'iBin','Bin Id',0,8)
                            insert into cCore_AllocateUserCustomization values({0},null,'sBin','From Bin',150,9)
                            insert into cCore_AllocateUserCustomization values({0},null,'iBinTo','Bin Id',0,10)
                            insert into cCore_AllocateUserCustomization values({0},null,'sBinTo','To Bin',150,11)
                            insert into cCore_AllocateUserCustomization values({0},null,'iToTransactionId','To TransactionId',0,12)
                            insert into cCore_AllocateUserCustomization values({0},null,'XFactor','XFactor',0,13)  
                            --insert into cCore_AllocateUserCustomization values({0},null,'VoucherQty','VoucherQty',0,14)
                        end
                        else
                        begin
                            insert into cCore_AllocateUserCustomization values({0},null,'XFactor','XFactor',0,8)                            
                            --insert into cCore_AllocateUserCustomization values({0},null,'VoucherQty','VoucherQty',0,9)
                        end


                    end ", Convert.ToInt16(iTransType));
                        // The seeding runs before the layout is read, so the reads below always
                        // see at least the default rows.
                        objDB.ExecuteNonQuery(CommandType.Text, sSqlinsert);

                        if (LgridCustomizationBody == null)
                        {
                            // Only rows beyond the default columns are extra fields to append to
                            // the select: index above 13 for the bin types, above 8 otherwise.
                            if (iTransType == AllocationTypeBody.PutAway || iTransType == AllocationTypeBody.Replinish ||
                                iTransType == AllocationTypeBody.QC || iTransType == AllocationTypeBody.PO_DirectAssignment ||
                                iTransType == AllocationTypeBody.FIFO || iTransType == AllocationTypeBody.Cancel ||
                                iTransType == AllocationTypeBody.SOPick)
                            {
                                sbSqlCus.Append(@"select iScreenTypeId,isnull(iFieldId,0)iFieldId,sFieldName,sHeaderText,iWidth,iColumnIndex from cCore_AllocateUserCustomization where iColumnIndex > 13 and iScreenTypeId =" + Convert.ToInt16(iTransType) + "");
                            }
                            else
                            {
                                sbSqlCus.Append(@"select iScreenTypeId,isnull(iFieldId,0)iFieldId,sFieldName,sHeaderText,iWidth,iColumnIndex from cCore_AllocateUserCustomization where iColumnIndex > 8 and iScreenTypeId =" + Convert.ToInt16(iTransType) + "");
                            }

                            // Each layout row becomes a GridCustomization used below to extend the
                            // select list and the GROUP BY.
                            IDataReader sqlReaderCutomization = objDB.ExecuteReader(CommandType.Text, sbSqlCus.ToString());
                            LgridCustomizationBody = new List<GridCustomization>();
                            while (sqlReaderCutomization.Read())
                            {
                                GridCustomization objGF = new GridCustomization();
                                objGF.FieldId = Convert.ToInt32(sqlReaderCutomization["iFieldId"]);
                                objGF.FieldName = Convert.ToString(sqlReaderCutomization["sFieldName"]);
                                objGF.IsSelected = true;
                                objGF.Caption = Convert.ToString(sqlReaderCutomization["sHeaderText"]);
                                LgridCustomizationBody.Add(objGF);
                            }
                            sqlReaderCutomization.Close();
                        }


                        if (LgridCustomizationBody != null)
                        {
                            // A customized field found among the filtered voucher fields is
                            // selected from vCore_TranData_{year} under its own name and added to
                            // the GROUP BY. Otherwise a placeholder column of that name is
                            // selected so the column count still matches the layout.
                            for (int k = 0; k < LgridCustomizationBody.Count; k++)
                            {
                                GridCustomization objGF = LgridCustomizationBody[k];
                                if (objVWVoucherFields.Where(p => p.sFieldName == objGF.FieldName).Count() >= 1)
                                {
                                    sbQryGroupBy.Append(string.Format(",vCore_TranData_{0}.", iYearId) + objGF.FieldName);
                                    strSelect = strSelect + string.Format(",vCore_TranData_{0}.", iYearId) + objGF.FieldName + " as " + objGF.FieldName;
                                }
                                else
                                {
                                    //Fields missing from the voucher get a placeholder value depending on their data type.
                                    byte iDataType = objVWVoucherFields.Where(p => p.sFieldName == objGF.FieldName).Select(p => p.iDataTypeId).FirstOrDefault();
                                    // Data types 0, 8 and 10 get a one-space text placeholder; any
                                    // other type gets 0.
                                    switch (iDataType)
                                    {
                                        case 0:
                                        case 8:
                                        case 10:
                                            strSelect = strSelect + ",' ' as " + objGF.FieldName;
                                            break;
                                        default:
                                            strSelect = strSelect + ",0 as " + objGF.FieldName;
                                            break;
                                    }
                                }

                            }

                        }
                    }



                    // strSelect starts with a comma, so it extends the select list before the FROM
                    // text. It is empty when no customization was requested.
                    sbQry.Append(strSelect.ToString());
                    sbQry.Append(sbQryWhere.ToString());
                    sbQry.Append(sbQryGroupBy.ToString());


                    List<object[]> objULDataArray = new List<object[]>();
                    List<object[]> fdl = new List<object[]>();
                    // A CommandTimeout of 0 lets the command run with no time limit.
                    objdbCmd = objDB.GetSqlStringCommand(sbQry.ToString());
                    objdbCmd.CommandTimeout = 0;
                    if (bFilterVoucherNo)
                    {
                        objDB.AddInParameter(objdbCmd, "@sVoucherNo", DbType.String, ADF.sVoucherNo);
                    }
                    // Each row is copied into an object array, so later steps work by column
                    // position, not by name.
                    IDataReader sqlReader = objDB.ExecuteReader(objdbCmd);

                    while (sqlReader.Read())
                    {
                        object[] datavalues = new object[sqlReader.FieldCount];
                        sqlReader.GetValues(datavalues);
                        objULDataArray.Add(datavalues);
                    }

                    sqlReader.Close();
                    // Open lines are rechecked one at a time with a scalar query, to drop lines
                    // that are already fully allocated.
                    if (!bAllocated)//No need to check this condition for allocated products
                    {
                        //If available qty is less than transaction qty then the details will be sent for deletion while saving
                        StringBuilder sb = new StringBuilder();
                        for (int iLine = 0; iLine < objULDataArray.Count; iLine++)
                        {
                            sb = new StringBuilder();
                            sb.Append(string.Format(@"
                                Declare @IndQty decimal(18,3) "));
                            // The count query returns a row only when the HAVING test passes, that
                            // is, when the allocated sum has reached @IndQty. With no row,
                            // ExecuteScalar gives null and iQty stays 0, so the line is kept. For
                            // example, @IndQty 10 with 6 allocated keeps the line; 10 allocated
                            // returns the row count and drops it.
                            int iQty = 0;
                            if (iTransType == AllocationTypeBody.PutAway || iTransType == AllocationTypeBody.Replinish
                                || iTransType == AllocationTypeBody.QC || iTransType == AllocationTypeBody.PO_DirectAssignment
                                || iTransType == AllocationTypeBody.FIFO)
                            {
                                // The required quantity is the main line's B2 bin quantity for
                                // this row's from bin (index 8) and to bin (index 10). Only
                                // allocation rows for that same bin pair are summed.
                                sb.Append(string.Format(@"
                                set @IndQty=(Select distinct abs(B2.fQuantity)fQuantity from tCore_Header_{0} CH inner join 
                                tCore_Data_{0} CD on CH.iHeaderId=CD.iHeaderId inner join 
                                tCore_Bins_{0} B on  b.iBodyId=CD.iBodyId  left join 
                                tCore_Indta_{0} CI on CI.iBodyId=CD.iBodyId inner JOIN
                                tCore_Bins_{0} B2 on  B2.iBodyId=CD.iMainBodyId
                                where CD.iTransactionId={1} and B.iBin={2} and B2.iBin={3}) ",
                                    iYearId, Convert.ToInt64(objULDataArray[iLine][0]),
                                    Convert.ToInt32(objULDataArray[iLine][8]), Convert.ToInt32(objULDataArray[iLine][10]))); //Qty is taken from the source location

                                sb.Append(string.Format(" select count(*) from tCore_AllocateUserDetails_{0} {5} where iTransactionId ={1} and iBinId ={2} and iToBinId={3} having @IndQty<=isnull(sum(dAllocatedQty),0) ;",
                                    iYearId, Convert.ToInt64(objULDataArray[iLine][0]),
                                    Convert.ToInt32(objULDataArray[iLine][8]), Convert.ToInt32(objULDataArray[iLine][10]),
                                    Convert.ToDecimal(objULDataArray[iLine][5]), strReadUnCommitted));
                                iQty = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sb.ToString()));
                            }
                            else
                            {
                                // Cancel and SOPick use the line's own base quantity and match
                                // only the from bin. abs lets negative quantities compare by size.
                                if (iTransType == AllocationTypeBody.Cancel || iTransType == AllocationTypeBody.SOPick)
                                {
                                    sb.Append(string.Format(@"
                                set @IndQty=(Select distinct CI.fQuantityInBase fQuantity from tCore_Header_{0} CH inner join 
                                tCore_Data_{0} CD on CH.iHeaderId=CD.iHeaderId inner join 
                                tCore_Bins_{0} B on  b.iBodyId=CD.iBodyId  left join 
                                tCore_Indta_{0} CI on CI.iBodyId=CD.iBodyId 
                                where CD.iTransactionId={1} and B.iBin={2}) ",
                                        iYearId, Convert.ToInt64(objULDataArray[iLine][0]),
                                        Convert.ToInt32(objULDataArray[iLine][8]),
                                        Convert.ToInt32(objULDataArray[iLine][10])));
                                    sb.Append(string.Format(" select count(*) from tCore_AllocateUserDetails_{0} {5} where iTransactionId ={1} and iBinId ={2} having abs(@IndQty) <=isnull(sum(dAllocatedQty),0) ;",
                                        iYearId, Convert.ToInt64(objULDataArray[iLine][0]),
                                        Convert.ToInt32(objULDataArray[iLine][8]), Convert.ToInt32(objULDataArray[iLine][10]),
                                        Convert.ToDecimal(objULDataArray[iLine][5]), strReadUnCommitted));
                                    iQty = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sb.ToString()));
                                }
                                else
                                {
                                    // PickList and Move rows carry no bin columns, so the check
                                    // uses the whole transaction's base quantity against every
                                    // allocation row for it.
                                    sb.Append(string.Format(@"
                                set @IndQty=(Select distinct CI.fQuantityInBase fQuantity 
								from tCore_Header_{0} CH inner join 
                                tCore_Data_{0} CD on CH.iHeaderId=CD.iHeaderId inner join 
                                tCore_Indta_{0} CI on CI.iBodyId=CD.iBodyId 
                                where CD.iTransactionId={1}) ",
                                        iYearId, Convert.ToInt64(objULDataArray[iLine][0])));
                                    sb.Append(string.Format(" select count(*) from tCore_AllocateUserDetails_{0} {3} where iTransactionId ={1} having @IndQty<=isnull(sum(dAllocatedQty),0) ;",
                                        iYearId, Convert.ToInt64(objULDataArray[iLine][0]),
                                        Convert.ToDecimal(objULDataArray[iLine][5]), strReadUnCommitted));
                                    iQty = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sb.ToString()));
                                }

                            }
                            // Only lines that are still not fully allocated reach the returned
                            // data.
                            if (iQty == 0)
                            {
                                fdl.Add(objULDataArray[iLine]);
                            }
                        }
                    }
                    else
                    {
                        // Allocated rows are returned without a recheck.
                        fdl = objULDataArray;
                    }

                    // The result list holds one AllocationLineWise whose DataArray carries every
                    // returned row.
                    objALWList.Add(objAllocationLineWise);
                    objALWList[0].DataArray = fdl.ToArray();
                    if (bCustomizationData)
                    {

                        sbSqlCus = new StringBuilder();
                        // Reads the full layout, default columns included, in column order for the
                        // caller's grid.
                        sbSqlCus.Append(@"select iScreenTypeId,isnull(iFieldId,0)iFieldId,sFieldName,sHeaderText,iWidth,iColumnIndex from cCore_AllocateUserCustomization where iScreenTypeId =" + Convert.ToInt16(iTransType) + " order by iColumnIndex");

                        objdbCmd = objDB.GetSqlStringCommand(sbSqlCus.ToString());
                        sqlReader = objDB.ExecuteReader(objdbCmd);

                        while (sqlReader.Read())
                        {
                            // When field names repeat, the first row read is kept; given the ORDER
                            // BY, that is the one with the lowest column index.
                            if (treecustomizedFields.FindAll(p => p.FieldName == Convert.ToString(sqlReader["sFieldName"])).Count < 1)
                            {
                                GridCustomization objTreeCustomization = new GridCustomization();
                                objTreeCustomization.Exist = true;
                                objTreeCustomization.FieldId = Convert.ToInt32(sqlReader["iFieldId"]);
                                objTreeCustomization.FieldName = Convert.ToString(sqlReader["sFieldName"]);
                                objTreeCustomization.HeaderText = Convert.ToString(sqlReader["sHeaderText"]);
                                // A missing width or column index becomes 0.
                                objTreeCustomization.Width = sqlReader["iWidth"] == null || sqlReader["iWidth"] == System.DBNull.Value ? 0 : Convert.ToInt32(sqlReader["iWidth"]);
                                objTreeCustomization.ColumnIndex = sqlReader["iColumnIndex"] == null || sqlReader["iColumnIndex"] == System.DBNull.Value ? 0 : Convert.ToInt32(sqlReader["iColumnIndex"]);
                                // The data type comes from the filtered voucher field with the
                                // same name. It is 0 when no such field exists, as for the default
                                // columns.
                                int iDataType = objVWVoucherFields.Where(p => p.sFieldName == objTreeCustomization.FieldName).Select(p => p.iDataTypeId).FirstOrDefault();
                                objTreeCustomization.DataType = iDataType;
                                treecustomizedFields.Add(objTreeCustomization);
                            }
                        }
                        sqlReader.Close();

                        if (objALWList == null || objALWList.Count <= 0)
                        {
                            AllocationLineWise alw = new AllocationLineWise();
                            objALWList.Add(alw);
                        }
                        // The layout is attached to the same single element that carries the rows.
                        objALWList[0].lstTreeCustomizationBody = treecustomizedFields;

                    }

                    return objALWList;
                }
            }
            catch (Exception ex)
            {
                // On failure no partial result is returned; the caller gets null.
                strErrorMsg = ex.Message;
                return null;
            }
        }


    }
}
