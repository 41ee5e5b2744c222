/*
 * Builds and runs one dynamic SQL batch that lists transaction lines for user allocation, either
 * lines still pending or lines already allocated, for one voucher type and an optional document.
 * The allocation type is mapped to a body type that decides whether bin tables are joined, which
 * fixed columns are selected and which default grid rows are seeded. Lines whose links already net
 * to zero are gathered first into a table variable and excluded from the main query. For pending
 * lists, each returned row is then checked on its own against its allocated total, and only rows
 * not yet fully covered are kept. The rows come back as object arrays on a single result element,
 * with grid header settings attached when asked for.
 */
#region Imports
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Net.Mail;
using System.Text;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.TranSettings.DataStructs;
using System.Transactions;
using Focus.TranSettings.BL;
#endregion Imports

namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// This BL is used to handle with Transactions
    /// </summary>

    public partial class clsAssignedUsers : iAllocatedUsers
    {
        /// <summary>
        /// Returns a one-element list whose DataArray holds every kept row as an object array in
        /// select order, or null when any step throws. bAllocated switches between reading
        /// quantities from the allocation details table and working out what is still open from
        /// body and bin rows. Every table name carries the company's year id, so the year tables
        /// must exist for that company.
        /// </summary>
        public List<AllocationLineWise> GetAllocationLineWiseDetailsForCarton(int iVoucherType, int iHeaderId, 
            bool bAllocated, AllocationType AUType, bool bCustomizationData, AllocationDataFilter ADF, int iCompanyId, string strErrorMsg,int iLanguageId)
        {
            try
            {
                // The database handle is taken for the company and reused for every command below,
                // including the per-row checks in the pending filter.
                objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

                using (objDB.CreateConnection())
                {
                    int iYearId = FConvert.GetYearId(iCompanyId);
                    // PickList is the body type used when AUType matches none of the cases below.
                    AllocationTypeBody abN = AllocationTypeBody.PickList; //Default

                    // Maps each allocation type to the body type of the same name; the body type's
                    // numeric value later serves as the screen type id in
                    // cCore_AllocateUserCustomization.
                    switch (AUType)
                    {
                        case AllocationType.PickList:
                            abN = AllocationTypeBody.PickList;
                            break;
                        case AllocationType.PutAway:
                            abN = AllocationTypeBody.PutAway;
                            break;
                        case AllocationType.PickListSR:
                            abN = AllocationTypeBody.PickListSR;
                            break;
                        case AllocationType.PickPackItemWise:
                            abN = AllocationTypeBody.PickPackItemWise;
                            break;
                        case AllocationType.PutAwayBody:
                            abN = AllocationTypeBody.PutAwayBody;
                            break;
                        case AllocationType.MoveBody:
                            abN = AllocationTypeBody.MoveBody;
                            break;
                        case AllocationType.ReplenishmentBody:
                            abN = AllocationTypeBody.ReplenishmentBody;
                            break;
                        case AllocationType.LotDispatch:
                            abN = AllocationTypeBody.LotDispatch;
                            break;
                        case AllocationType.REPutAwayItemWise:
                            abN = AllocationTypeBody.REPutAwayItemWise;
                            break;

                    }

                    // sbIndexQuery becomes the whole batch: the table-variable setup, the select
                    // list, the extra field columns, then sbSqlString (FROM and WHERE) and
                    // sbSelect (GROUP BY), joined in that order near the end.
                    System.Text.StringBuilder sbIndexQuery = new System.Text.StringBuilder();

                    System.Text.StringBuilder sbSqlString = new System.Text.StringBuilder();
                    string letNullcolumns = string.Empty;
                    System.Text.StringBuilder sbSelect = new System.Text.StringBuilder();
                    string letNullcolumnsForSelect = string.Empty;
                    // The result list is filled with exactly one element further down.
                    List<AllocationLineWise> lstAllocationLineWise = new List<AllocationLineWise>();
                    objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

                    AllocationLineWise ObjAllocationLineWise;

                    int iYear = FConvert.GetYearId(iCompanyId);
                    // The preference value with field id 0 becomes iRoundOff, the scale of every
                    // decimal(18,n) cast in the select lists.
                    string sPoolStock = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Preference), 0);
                    int iRoundOff = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sPoolStock));

                    // When IsMemoryDb reports true for the year the table hint is left out;
                    // otherwise allocation details are read with ReadUncommitted, so rows still
                    // being written by other sessions can be seen.
                    string sMemoryTableNoLock = IsMemoryDb(FConvert.GetYearId(iCompanyId)) ? " " : " with (ReadUncommitted) ";
                    string sHeaderFilter = "";
                    // The header filter is used only for a positive id; zero lists lines from
                    // every document.
                    if (iHeaderId > 0)
                    {
                        sHeaderFilter = string.Format(" and D.iHeaderId={0} ", iHeaderId);
                    }

                    // lLinkId decides which link rows in tCore_Links mark a transaction line as
                    // consumed.
                    long lLinkId = GetLinkIdForVoucherType(iVoucherType);

                    // Fills @tabTransIds with lines whose link rows for this link id net to zero,
                    // base rows counting positive and the others negative. Example: a base of 10
                    // consumed by rows of 6 and 4 sums to 10 - 6 - 4 = 0, so the line counts as
                    // done and is excluded at the end of the WHERE clause.
                    sbIndexQuery.Append(string.Format(@" Declare @tabTransIds as table(iTransactionId bigint,iBodyId int)
                    insert into @tabTransIds 
                    select iTransactionId,iBodyId   from tCore_Data_{0} D 
                    join tCore_Header_{0} H on D.iHeaderId=H.iHeaderId
                    join 
                    (
	                    select irefid--,sum(case when bBase = 1 then fValue else -fValue end)  
	                    from tCore_Links_{0} L 
	                    where iLinkId = {1}
	                    group by iRefId
	                    having sum(case when bBase = 1 then fValue else -fValue end)=0", FConvert.GetYearId(iCompanyId),
                                        lLinkId)); //Picklist and SalesReturn allocation are complete only when they were auto generated by the system

                    // For these three types a line also counts as done once its base link row is
                    // closed, whatever balance remains.
                    if ((AUType == AllocationType.PickList) || (AUType == AllocationType.ReplenishmentBody) || (AUType == AllocationType.PickListSR))
                    {
                        sbIndexQuery.Append(string.Format(@" union	select iRefId from tCore_Links_{0} where iLinkId={1} and bBase=1 and bClosed=1
                        ", FConvert.GetYearId(iCompanyId),
                                        lLinkId));
                    }
                    // Closes the derived table and joins it on transaction id; the voucher-type
                    // text sits after a SQL line comment, so only the header filter on the next
                    // line takes effect.
                    sbIndexQuery.Append(string.Format(@" )A on A.iRefId=D.iTransactionId --where iVoucherType={1} 
                                                            {2} ", FConvert.GetYearId(iCompanyId), iVoucherType, sHeaderFilter));
                    // For bin moving types, lines whose iMainBodyId points at a body already in
                    // @tabTransIds are added too, so a follow-on line is treated as done once its
                    // source line is.
                    if ((AUType == AllocationType.MoveBody) || (AUType == AllocationType.ReplenishmentBody) || (AUType == AllocationType.LotDispatch) ||
                        (AUType == AllocationType.PutAwayBody) || (AUType == AllocationType.PickListSR) || (AUType == AllocationType.PutAway))
                    {
                        sbIndexQuery.Append(string.Format(@" 
                        --Inserting Positive transactionIds which are completed by using Negative completed transactionids. So that they should be considered as completed
                        insert into @tabTransIds
                        --select itransactionid,ibodyid from tCore_Data_{0}  where iMainBodyId in (select ibodyid from @tabTransIds )
                        --select tCore_Data_{0}.iTransactionId,tCore_Data_{0}.iBodyId  from tCore_Data_{0}  inner join @tabTransIds a on tCore_Data_{0}.iMainBodyId=a.iBodyId
                        select D.iTransactionId,D.iBodyId  from tCore_Data_{0} D  inner join @tabTransIds a on D.iMainBodyId=a.iBodyId {1}
                        ", FConvert.GetYearId(iCompanyId), sHeaderFilter));
                    }
                    // Records whether tCore_Bins B2 is part of the FROM clause; the skid and bin
                    // filters below are added only when it is.
                    bool bBinJoined = false;
                    // These body types carry from and to bins, so their select lists have fourteen
                    // fixed columns, index 0 to 13, with the from bin at 8 and the to bin at 10;
                    // the per-row check later reads those positions.
                    if ((abN == AllocationTypeBody.PickListSR) || (abN == AllocationTypeBody.MoveBody) || (abN == AllocationTypeBody.PutAway) 
                        || (abN==AllocationTypeBody.ReplenishmentBody)|| (abN == AllocationTypeBody.LotDispatch) || (abN == AllocationTypeBody.REPutAwayItemWise)
                        || (abN == AllocationTypeBody.PutAwayBody))
                    {
                        if (bAllocated)//if already allocated, then we need details from allocated transactions table
                        {
                            // Among the bin types, PickListSR, ReplenishmentBody and LotDispatch
                            // put the product name at index 4; the other types put the carton
                            // there.
                            if ((abN == AllocationTypeBody.PickListSR) || (abN == AllocationTypeBody.PickPackItemWise) || (abN == AllocationTypeBody.PickList) || (abN == AllocationTypeBody.ReplenishmentBody)
                                        || (abN == AllocationTypeBody.LotDispatch))
                            {
                                // The allocated quantity per line is the allocated sum when it
                                // equals the confirmed sum, otherwise allocated minus confirmed,
                                // made absolute. Example: allocated 10 and confirmed 4 gives 6;
                                // allocated 5 and confirmed 5 gives 5.
                                sbIndexQuery.Append(string.Format(@"
                            select D.iTransactionId,H.iHeaderId,iProduct,P.sCode,P.sName,cast(abs(
                            (case when ISNULL(sum(AD.dAllocatedQty),0)=ISNULL(sum(AD.dConfirmedQty),0) then ISNULL(sum(AD.dAllocatedQty),0)
							else ISNULL(sum(AD.dAllocatedQty),0)-ISNULL(sum(AD.dConfirmedQty),0) end)) as decimal(18,{0})) fQuantityInBase,0 AllocatedUserId
                            , T.iUnit iUnit, isnull(AD.iBinId,0) iBin,M2.sCode sCodeTo,isnull(AD.iToBinId,0) iBinTo, M.sCode sCode
                            , isnull(dbo.fn_GetBinIdforTransactionId_{1}(D.iTransactionId,0,1),0) iToTransactionId
                            ,(T.fQuantityInBase/T.fQuantity) as XFactor ", iRoundOff, FConvert.GetYearId(iCompanyId)));
                                // The GROUP BY has to list every column of the select above that
                                // is not aggregated; extra field columns are appended to it later.
                                sbSelect.Append(" group by D.iTransactionId,H.iHeaderId,iProduct,P.sCode,P.sName, T.iUnit,AD.iBinId,M2.sCode,AD.iToBinId,M.sCode, T.fQuantityInBase, T.fQuantity  ");
                            }
                            else if ((abN != AllocationTypeBody.PickListSR) || (abN != AllocationTypeBody.PickList))
                            {
                                // Same shape as the branch above but with the carton from
                                // vCore_TranData at index 4; the column order has to stay
                                // identical so indexes 8 and 10 still hold the bins.
                                sbIndexQuery.Append(string.Format(@"
                            select D.iTransactionId,H.iHeaderId,iProduct,P.sCode,vCore_TranData_{1}.sCarton,cast(abs(
                            (case when ISNULL(sum(AD.dAllocatedQty),0)=ISNULL(sum(AD.dConfirmedQty),0) then ISNULL(sum(AD.dAllocatedQty),0)
							else ISNULL(sum(AD.dAllocatedQty),0)-ISNULL(sum(AD.dConfirmedQty),0) end)) as decimal(18,{0})) fQuantityInBase,0 AllocatedUserId
                            , T.iUnit iUnit, isnull(AD.iBinId,0) iBin,M2.sCode sCodeTo,isnull(AD.iToBinId,0) iBinTo, M.sCode sCode
                            , isnull(dbo.fn_GetBinIdforTransactionId_{1}(D.iTransactionId,0,1),0) iToTransactionId 
                            ,(T.fQuantityInBase/T.fQuantity) as XFactor ", iRoundOff, FConvert.GetYearId(iCompanyId), bAllocated ? " isnull(AD.iAllocatedUserId,0) " : " 0 "));
                                // The carton is added to the grouping because it is selected
                                // without aggregation.
                                sbSelect.Append(string.Format(" group by D.iTransactionId,H.iHeaderId,iProduct,P.sCode,P.sName, T.iUnit,AD.iBinId,M2.sCode,AD.iToBinId,M.sCode, T.fQuantityInBase, T.fQuantity,vCore_TranData_{0}.sCarton   ", iYear));
                            }
                        }
                        else //if pending(not allocated), then we need details from calculated from body and control tables 
                        {
                            // For pending lines the open quantity is the main-body bin quantity
                            // minus what is already allocated, both taken as absolute values.
                            // Example: B2.fQuantity of -12 with 5 allocated gives 12 - 5 = 7.
                            if ((abN == AllocationTypeBody.PickListSR) || (abN == AllocationTypeBody.PickPackItemWise) || (abN == AllocationTypeBody.PickList) || (abN == AllocationTypeBody.ReplenishmentBody) || (abN == AllocationTypeBody.LotDispatch))
                            {
                                sbIndexQuery.Append(string.Format(@"
                            select D.iTransactionId,H.iHeaderId,iProduct,P.sCode,P.sName,
                            cast((abs(B2.fQuantity)- abs(ISNULL(sum(AD.dAllocatedQty),0)))as decimal(18,{0})) fQuantityInBase,0 AllocatedUserId
                            , T.iUnit iUnit, isnull(B.iBin,0) iBin,M2.sCode sCodeTo,isnull(B2.iBin,0) iBinTo, M.sCode sCode
                            , isnull(dbo.fn_GetBinIdforTransactionId_{1}(D.iTransactionId,0,1),0) iToTransactionId 
                            ,(T.fQuantityInBase/T.fQuantity) as XFactor ", iRoundOff, FConvert.GetYearId(iCompanyId)));

                                // B2.fQuantity is grouped because it is used outside the
                                // aggregate.
                                sbSelect.Append(" group by D.iTransactionId,H.iHeaderId,iProduct,P.sCode,P.sName, T.iUnit,B2.fQuantity,B.iBin,M2.sCode,B2.iBin,M.sCode, T.fQuantityInBase, T.fQuantity  ");

                            }
                            else
                            {
                                // For carton types the open quantity starts from the line's own
                                // bin row B instead of the main-body row, and the allocated sum is
                                // subtracted as it stands.
                                sbIndexQuery.Append(string.Format(@"
                            select D.iTransactionId,H.iHeaderId,iProduct,P.sCode,vCore_TranData_{1}.sCarton as sCarton,
                            cast((abs(B.fQuantity)- ISNULL(sum(AD.dAllocatedQty),0))as decimal(18,{0})) fQuantityInBase,0 AllocatedUserId
                            , T.iUnit iUnit, isnull(B.iBin,0) iBin,M2.sCode sCodeTo,isnull(B2.iBin,0) iBinTo, M.sCode sCode
                            , isnull(dbo.fn_GetBinIdforTransactionId_{1}(D.iTransactionId,0,1),0) iToTransactionId
                            ,(T.fQuantityInBase/T.fQuantity) as XFactor ", iRoundOff, FConvert.GetYearId(iCompanyId), bAllocated ? " isnull(AD.iAllocatedUserId,0) " : " 0 "));
                                // B.fQuantity joins the grouping for the same reason.
                                sbSelect.Append(string.Format(" group by D.iTransactionId,H.iHeaderId,iProduct,P.sCode,P.sName, T.iUnit,B.fQuantity,B.iBin,M2.sCode,B2.iBin,M.sCode, T.fQuantityInBase, T.fQuantity,vCore_TranData_{0}.sCarton  ", iYear));
                            }
                        }
                        if (bAllocated)
                        {
                            // Allocated lines take their bins from the allocation details row;
                            // because bAllocated is true here, the {3} placeholder yields an inner
                            // join, so only lines with allocation rows remain.
                            sbSqlString.Append(string.Format(@"    From    tCore_Header_{0} H   inner Join                         
                        tCore_Data_{0} D  on  H.iHeaderId = D.iHeaderId and D.iAuthStatus=1                        
                        inner join tCore_Indta_{0} T  on  T.iBodyId =D.iBodyId
                        inner join vmCore_Product P on P.iMasterId=T.iProduct   and P.iTreeId=0                     
                        left join vCore_TranData_{0} on vCore_TranData_{0}.iBodyId=D.iBodyId                         
                        {3} tCore_AllocateUserDetails_{0} AD {4} on AD.iTransactionId=D.iTransactionId 
                        left JOIN mCore_Bins M on M.iMasterId=AD.iBinId
                        left JOIN mCore_Bins M2 on M2.iMasterId=AD.iToBinId
                         ", iYear, iVoucherType, iHeaderId, bAllocated ? " inner join " : " left join ", sMemoryTableNoLock));

                        }
                        else
                        {
                            // Pending lines join their own bin row B and the source line's bin row
                            // B2 through iMainBodyId, and left join allocation details, so lines
                            // without any allocation still appear with a null sum.
                            sbSqlString.Append(string.Format(@"    From    tCore_Header_{0} H   inner Join                         
                        tCore_Data_{0} D  on  H.iHeaderId = D.iHeaderId and D.iAuthStatus=1                        
                        inner join tCore_Bins_{0} B   on B.iBodyId=D.iBodyId
                        inner join tCore_Indta_{0} T  on  T.iBodyId =D.iBodyId
                        inner join vmCore_Product P on P.iMasterId=T.iProduct   and P.iTreeId=0                     
                        left join vCore_TranData_{0} on vCore_TranData_{0}.iBodyId=D.iBodyId 
                        left JOIN mCore_Bins M on M.iMasterId=B.iBin
                        left join tCore_Bins_{0} B2   on  B2.iBodyId=D.iMainBodyId 
                        left JOIN mCore_Bins M2 on M2.iMasterId=B2.iBin
                        {3} tCore_AllocateUserDetails_{0} AD {4} on AD.iTransactionId=D.iTransactionId 
                         ", iYear, iVoucherType, iHeaderId, bAllocated ? " inner join " : " left join ", sMemoryTableNoLock));
                            // This is the only path that joins B2, so only it enables the skid and
                            // bin filters.
                            bBinJoined = true;
                            // The appended text extends the ON clause of the allocation details
                            // join, so it has to come before the WHERE below; outside
                            // REPutAwayItemWise and PutAway, only allocation rows for the same
                            // from and to bins are summed.
                            if ((abN!=AllocationTypeBody.REPutAwayItemWise) && (abN != AllocationTypeBody.PutAway))
                            {
                                sbSqlString.Append(" and AD.iBinId=B.iBin and AD.iToBinId=B2.iBin and B2.iBin= AD.iToBinId ");
                            }
                        }

                        // Leaves out suspended and cancelled documents and keeps only rows with
                        // itype 0.
                        sbSqlString.Append(string.Format(@" where   H.bSuspended = 0 and D.itype=0  and H.bCancelled=0  
                             "));
                        // Isnull turns a missing allocation row into status 0, so lines with no
                        // allocation pass both status filters.
                        if (bAllocated)
                        {
                            sbSqlString.Append(string.Format(@" and Isnull(AD.iStatus,0) not in (3,4,5) 
                             "));//Partially or fully received or Completed.
                        }
                        else
                        {
                            sbSqlString.Append(string.Format(@" and Isnull(AD.iStatus,0) not in (4,5) 
                             "));//Partially or fully received
                        }
                        // Pending lines need a positive bin quantity, except for
                        // REPutAwayItemWise, which also lists lines whose bin quantity is zero or
                        // negative.
                        if (!((abN == AllocationTypeBody.REPutAwayItemWise) || (bAllocated)))
                        {
                            sbSqlString.Append(" and B.fQuantity > 0 ");
                        }
                    }
                    else
                    {
                        // Types without bins (PickList, PickPackItemWise and the fallback) select
                        // nine fixed columns, index 0 to 8, with XFactor last.
                        if (bAllocated)//if already allocated, then we need details from allocated transactions table
                        {
                            // Same allocated-minus-confirmed rule as in the bin branch, but the
                            // cast sits inside each case arm and no absolute value is taken.
                            sbIndexQuery.Append(string.Format(@"
                        select D.iTransactionId,H.iHeaderId,iProduct,P.sCode,vCore_TranData_{1}.sCarton as sCarton, case when ISNULL(sum(AD.dAllocatedQty),0)=ISNULL(sum(AD.dConfirmedQty),0) then cast(ISNULL(sum(AD.dAllocatedQty),0)as decimal(18,{0}))
							else cast(ISNULL(sum(AD.dAllocatedQty),0)-ISNULL(sum(AD.dConfirmedQty),0)as decimal(18,{0})) end fQuantityInBase,0 AllocatedUserId, T.iUnit iUnit
                        ,(T.fQuantityInBase/T.fQuantity) as XFactor ", iRoundOff, iYear));
                        }
                        else
                        {
                            // The open quantity is the line's base quantity minus the allocated
                            // sum. Example: a base of 20 with 8 allocated gives 12.
                            sbIndexQuery.Append(string.Format(@"
                        select D.iTransactionId,H.iHeaderId,iProduct,P.sCode,vCore_TranData_{1}.sCarton as sCarton, cast( cast(fQuantityInBase as decimal(18,{0}))- ISNULL(sum(AD.dAllocatedQty),
                        0)as decimal(18,{0})) fQuantityInBase,0 AllocatedUserId, T.iUnit iUnit,(T.fQuantityInBase/T.fQuantity) as XFactor ", iRoundOff, iYear));
                        }
                        // Here the status test sits in the ON clause of the left join, so a line
                        // keeps its row when its allocations are excluded by status, and its
                        // allocated sum then counts only rows of the allowed statuses.
                        sbSqlString.Append(string.Format(@"    from tCore_Data_{0} D                         
                        Join tCore_Indta_{0} T On T.iBodyId =D.iBodyId  
                        join tCore_Header_{0} H On H.iHeaderId =D.iHeaderId 
                        inner join vmCore_Product P on P.iMasterId=T.iProduct and P.iTreeId=0
                        left join vCore_TranData_{0} on vCore_TranData_{0}.iBodyId=D.iBodyId
                        left join tCore_AllocateUserDetails_{0} AD {4} on AD.iTransactionId=D.iTransactionId {3}
                        where  H.bSuspended = 0 and H.bCancelled=0 and D.iAuthStatus=1 ", iYear, iVoucherType, iHeaderId, bAllocated ? "and AD.iStatus not in (3,4,5) " : " and AD.iStatus not in (4,5) ", sMemoryTableNoLock));


                        // The grouping lists the quantity and carton columns used outside
                        // aggregates, followed later by any extra field columns.
                        sbSelect.Append(string.Format(" group by D.iTransactionId,H.iHeaderId,iProduct,P.sCode,P.sName, T.iUnit,fQuantityInBase, T.fQuantityInBase, T.fQuantity,vCore_TranData_{0}.sCarton  ", iYear));
                    }


                    //if iVoucherType is equal to Zero, we are not adding the filter of vouchertype
                    if (iVoucherType > 0 && iVoucherType != 9985 && iVoucherType != 9984)
                    {
                        // Both branches append the same filter, so in effect it applies for any
                        // positive voucher type, and zero or a negative value lists every voucher
                        // type.
                        sbSqlString.Append(string.Format(" and iVoucherType =({0})", iVoucherType, 65280));
                    }
                    else if (iVoucherType == 9985 || iVoucherType == 9984)
                    {
                        sbSqlString.Append(string.Format(" and iVoucherType =({0})", iVoucherType, 65280));
                    }
                    // The header filter is applied again here to the main query, apart from the
                    // one inside @tabTransIds.
                    if (iHeaderId > 0)
                    {
                        sbSqlString.Append(string.Format(" and H.iHeaderId ={0}", iHeaderId));
                    }
                    if (bAllocated)//if already allocated
                    {
                        // Allocated lines must have a positive user id and at least one allocation
                        // row whose status is not 3, 4 or 5.
                        sbSqlString.Append(string.Format(" and AD.iAllocatedUserId>0 and  D.iTransactionId in (select iTransactionId from tCore_AllocateUserDetails_{0} {1} where iStatus not in (3,4,5))", iYear, sMemoryTableNoLock));
                    }
                    else //if not allocated
                    {
                        if ((abN == AllocationTypeBody.PickPackItemWise))
                        {
                            // For PickPackItemWise, a pending line is dropped as soon as any
                            // allocation row exists for it, whatever its quantity or status.
                            sbSqlString.Append(string.Format(" and D.iTransactionId not in (select iTransactionId from tCore_AllocateUserDetails_{0} {1} )", iYear, sMemoryTableNoLock));
                        }
                    }
                    // The user and bin-side filters refer to AD and B2. Only the pending bin
                    // join has B2, so the skid and bin filters apply there alone.
                    if (ADF.iUserId > 0)
                    {
                        // Numeric filters are written into the text as integers, and zero or below
                        // leaves a filter out. On pending lists this user filter also removes
                        // lines with no allocation row, because their AD columns are null.
                        sbSqlString.Append(" and AD.iAllocatedUserId = " + ADF.iUserId + " ");
                    }
                    if (ADF.iProductId > 0)
                    {
                        sbSqlString.Append(" and T.iProduct = " + ADF.iProductId + " ");
                    }
                    if (ADF.iAccountId > 0)
                    {
                        sbSqlString.Append(" and D.iBookNo = " + ADF.iAccountId + " ");
                    }
                    if (ADF.sVoucherNo != null && ADF.sVoucherNo.Trim() != "")
                    {
                        // The voucher number is sent as the @sVoucherNo parameter added just
                        // before execution; null, empty or whitespace-only input adds no filter.
                        sbSqlString.Append(" and H.sVoucherNo = @sVoucherNo ");
                    }
                    if (ADF.iSkidId > 0 && bBinJoined)
                    {
                        // A bin row without a skid compares as 0, so it never matches a positive
                        // skid id.
                        sbSqlString.Append(" and ( isnull(B2.iSkidId,0) = " + ADF.iSkidId + " ) ");
                    }
                    if (ADF.iBinId > 0 && bBinJoined)
                    {
                        sbSqlString.Append(" and ( isnull(B2.iBin,0) = " + ADF.iBinId + " ) ");
                    }
                    // Appended last, so every path excludes the lines gathered in @tabTransIds at
                    // the top of the batch.
                    sbSqlString.Append(" and  D.iTransactionId   not in (select iTransactionId from @tabTransIds)  ");

                    #region Grid Customization Handling

                    List<GridCustomization> lstBodyCustomization = null;

                    List<GridCustomization> lstTreeCustomizationBody = new List<GridCustomization>();
                    //voucher wiz voucher fields from cCore_voucherFields
                    VoucherWiz vw = new VoucherWiz();
                    VWVoucherFields[] arVWVoucherFields = null;
                    // Voucher fields are fetched once and used both to build extra query columns
                    // and to give data types to the grid headers.
                    arVWVoucherFields = vw.GetDocFields(iVoucherType, iCompanyId, 0,iLanguageId);

                    // Keeps only voucher fields whose iFieldId has the 16777216 bit set; only
                    // these are matched against grid field names below.
                    arVWVoucherFields = arVWVoucherFields.Where(p => (p.iFieldId&16777216)>0).ToArray();

                    StringBuilder sbDefaultGridCustomization = new StringBuilder();
                    string sDefaultGridCustomization = "";
                    // Seeds default grid rows only when the screen type has none yet, so existing
                    // rows are never overwritten. Screen types 12 to 17 get bin columns at indexes
                    // 8 to 12; the other screen types get XFactor at index 8.
                    sDefaultGridCustomization = string.Format(@"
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

                        if({0}in(12,13,14,15,16,17))--for sales return picklist , putAway , move and Replinishment bin is considered
                            begin
                            insert into cCore_AllocateUserCustomization values({0},null,'iBin','Bin Id',0,8)
                            insert into cCore_AllocateUserCustomization values({0},null,'sBin','From Bin',150,9)
                            insert into cCore_AllocateUserCustomization values({0},null,'iBinTo','Bin Id',0,10)
                            insert into cCore_AllocateUserCustomization values({0},null,'sBinTo','To Bin',150,11)
                            insert into cCore_AllocateUserCustomization values({0},null,'iToTransactionId','To TransactionId',0,12)
                        end
                        else
                        begin
                            insert into cCore_AllocateUserCustomization values({0},null,'XFactor','XFactor',0,8)                            
                            --insert into cCore_AllocateUserCustomization values({0},null,'VoucherQty','VoucherQty',0,9)
                        end


                    end ", Convert.ToInt16(abN));
                    // Runs before the grid read below, so a screen type used for the first time
                    // already has rows to read.
                    objDB.ExecuteNonQuery(CommandType.Text, sDefaultGridCustomization);
                    if (lstBodyCustomization == null)
                    {
                        StringBuilder sbGrid = new StringBuilder();
                        // Only rows past the fixed columns are read: indexes above 13 for bin
                        // screens and above 8 for the others, so each row read here becomes an
                        // extra column after the fixed select list.
                        if ((abN == AllocationTypeBody.PickListSR) || (abN == AllocationTypeBody.PutAway) || (abN == AllocationTypeBody.MoveBody) || (abN == AllocationTypeBody.ReplenishmentBody)
                            || (abN == AllocationTypeBody.LotDispatch) || (abN == AllocationTypeBody.PutAwayBody) || (abN == AllocationTypeBody.REPutAwayItemWise))
                        {
                            sbGrid.Append(string.Format("select iScreenTypeId,isnull(iFieldId,0)iFieldId,sFieldName,sHeaderText,iWidth,iColumnIndex from cCore_AllocateUserCustomization where iColumnIndex > 13 and iScreenTypeId =" + Convert.ToInt16(abN) + "", string.Empty));

                        }
                        else
                        {
                            sbGrid.Append(string.Format("select iScreenTypeId,isnull(iFieldId,0)iFieldId,sFieldName,sHeaderText,iWidth,iColumnIndex from cCore_AllocateUserCustomization where iColumnIndex > 8 and iScreenTypeId =" + Convert.ToInt16(abN) + "", string.Empty));

                        }
                        // Each customization row becomes a selected GridCustomization with field
                        // id, name and caption; the reader is closed before the main query opens
                        // its own.
                        System.Data.IDataReader dr = objDB.ExecuteReader(CommandType.Text, sbGrid.ToString());
                        lstBodyCustomization = new List<GridCustomization>();
                        while (dr.Read())
                        {
                            GridCustomization obj = new GridCustomization();
                            obj.FieldId = Convert.ToInt32(dr["iFieldId"]);
                            obj.FieldName = Convert.ToString(dr["sFieldName"]);
                            obj.IsSelected = true;
                            obj.Caption = Convert.ToString(dr["sHeaderText"]);
                            lstBodyCustomization.Add(obj);
                        }
                        dr.Close();

                    }
                    // Each customization field adds one column after the fixed ones, taken either
                    // from the voucher data view or as a placeholder constant.
                    if (lstBodyCustomization != null)
                    {
                        for (int i = 0; i < lstBodyCustomization.Count; i++)
                        {
                            GridCustomization objGF = lstBodyCustomization[i];
                            // sCarton is passed over because the carton types already select it as
                            // a fixed column.
                            if (!(objGF.FieldName == "sCarton"))
                            {
                                // A field found among the voucher fields is read from
                                // vCore_TranData and also added to the GROUP BY, which the
                                // aggregating query needs for every plain column.
                                if (arVWVoucherFields.Where(p => p.sFieldName == objGF.FieldName).Count() >= 1)
                                {
                                    letNullcolumns = letNullcolumns + string.Format(",vCore_TranData_{0}.", iYear) + objGF.FieldName;
                                    sbSelect.Append(string.Format(",vCore_TranData_{0}.", iYear) + objGF.FieldName);
                                    letNullcolumnsForSelect = letNullcolumnsForSelect + string.Format(",vCore_TranData_{0}.", iYear) + objGF.FieldName + " as " + objGF.FieldName;
                                }
                                else
                                {
                                    // This branch runs only when no voucher field matched, so
                                    // FirstOrDefault yields 0 and the field becomes a blank string
                                    // column; the other cases would give 0. The placeholder still
                                    // adds a column to every row.
                                    byte iDataTypeId = arVWVoucherFields.Where(p => p.sFieldName == objGF.FieldName).Select(p => p.iDataTypeId).FirstOrDefault();
                                    switch (iDataTypeId)
                                    {
                                        case 0:
                                            letNullcolumnsForSelect = letNullcolumnsForSelect + ",' ' as " + objGF.FieldName;
                                            break;
                                        case 8:
                                            letNullcolumnsForSelect = letNullcolumnsForSelect + ",' ' as " + objGF.FieldName;
                                            break;
                                        case 10:
                                            letNullcolumnsForSelect = letNullcolumnsForSelect + ",' ' as " + objGF.FieldName;
                                            break;
                                        default:
                                            letNullcolumnsForSelect = letNullcolumnsForSelect + ",0 as " + objGF.FieldName;
                                            break;
                                    }
                                    continue;
                                }
                            }
                        }
                    }
                    // The extra columns follow the fixed select list and come before the FROM
                    // text, so their positions start right after the fixed ones.
                    sbIndexQuery.Append(letNullcolumnsForSelect.ToString());

                    #endregion
                    // The FROM and WHERE text goes next, and the GROUP BY with its extra columns
                    // comes last.
                    sbIndexQuery.Append(sbSqlString.ToString());


                    sbIndexQuery.Append(sbSelect.ToString());

                    List<object[]> lstObject = new List<object[]>();
                    List<object[]> lstObjectSel = new List<object[]>();

                    // Only the voucher number travels as a parameter; every other value is already
                    // written into the command text.
                    DbCommand dbCommand = objDB.GetSqlStringCommand(sbIndexQuery.ToString());
                    if (ADF.sVoucherNo != null && ADF.sVoucherNo.Trim() != "")
                    {
                        objDB.AddInParameter(dbCommand, "@sVoucherNo", DbType.String, ADF.sVoucherNo);
                    }
                    IDataReader reader = objDB.ExecuteReader(dbCommand);


                    while (reader.Read())
                    {
                        // Each row is copied into its own object array in select order, so
                        // positions here match the fixed columns chosen above.
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        lstObject.Add(values);
                    }
                    reader.Close();
                    // Only pending lists are checked row by row; allocated lists keep every row as
                    // read.
                    if (!(bAllocated))
                    {
                        System.Text.StringBuilder sbFilter = new System.Text.StringBuilder();
                        for (int i = 0; i < lstObject.Count; i++)
                        {
                            sbFilter = new System.Text.StringBuilder();
                            // @IndQty holds the quantity the line needs, at scale 3 whatever
                            // iRoundOff is.
                            sbFilter.Append(string.Format(@"
                                Declare @IndQty decimal(18,3) ", string.Empty));
                            int iExistsResult = 0;
                            if ((abN == AllocationTypeBody.PickListSR) || (abN == AllocationTypeBody.MoveBody) || (abN == AllocationTypeBody.ReplenishmentBody) || (abN == AllocationTypeBody.LotDispatch)
                                || (abN == AllocationTypeBody.PutAwayBody))
                            {
                                // For bin moving types the quantity needed is the absolute
                                // main-body bin quantity for the row's from bin (index 8) and to
                                // bin (index 10). If the DISTINCT subquery returns more than one
                                // value, SQL Server raises an error and the outer catch returns
                                // null.
                                sbFilter.Append(string.Format(@"
                                set @IndQty=(Select distinct abs(B2.fQuantity)fQuantity from tCore_Header_{0} CH inner join 
                                tCore_Data_{0} CD on CH.iHeaderId=CD.iHeaderId inner join 
                                tCore_Bins_{0} B on  b.iBodyId=CD.iBodyId  left join 
                                tCore_Indta_{0} CI on CI.iBodyId=CD.iBodyId inner JOIN
                                tCore_Bins_{0} B2 on  B2.iBodyId=CD.iMainBodyId
                                where CD.iTransactionId={1} and B.iBin={2} and B2.iBin={3}) "
                                    , iYear, Convert.ToInt64(lstObject[i][0]), Convert.ToInt32(lstObject[i][8]), Convert.ToInt32(lstObject[i][10])));
                                // HAVING without GROUP BY treats all matching allocation rows as
                                // one group. When the allocated sum has reached @IndQty a count
                                // comes back; otherwise no row comes back, ExecuteScalar gives
                                // null and Convert.ToInt32 makes it 0. Example: a need of 10 with
                                // 6 allocated gives 0, so the row is kept; 10 allocated over two
                                // rows gives 2, so it is dropped.
                                sbFilter.Append(string.Format(@" select count(*) from tCore_AllocateUserDetails_{0} {5} where iTransactionId ={1} and iBinId ={2} and iToBinId={3} having @IndQty<=isnull(sum(dAllocatedQty),0) ;"
                                    , iYear, Convert.ToInt64(lstObject[i][0]), Convert.ToInt32(lstObject[i][8]), Convert.ToInt32(lstObject[i][10]), Convert.ToDecimal(lstObject[i][5]), sMemoryTableNoLock));

                                iExistsResult = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sbFilter.ToString()));
                            }
                            else if ((abN == AllocationTypeBody.REPutAwayItemWise) || (abN == AllocationTypeBody.PutAway))
                            {

                                // For PutAway and REPutAwayItemWise the need is the line's base
                                // quantity at its from bin, and allocations are matched on the
                                // from bin only.
                                sbFilter.Append(string.Format(@"
                                set @IndQty=(Select distinct CI.fQuantityInBase fQuantity from tCore_Header_{0} CH inner join 
                                tCore_Data_{0} CD on CH.iHeaderId=CD.iHeaderId inner join 
                                tCore_Bins_{0} B on  b.iBodyId=CD.iBodyId  left join 
                                tCore_Indta_{0} CI on CI.iBodyId=CD.iBodyId 
                                where CD.iTransactionId={1} and B.iBin={2}) "
                                   , iYear, Convert.ToInt64(lstObject[i][0]), Convert.ToInt32(lstObject[i][8]), Convert.ToInt32(lstObject[i][10])));
                                sbFilter.Append(string.Format(@" select count(*) from tCore_AllocateUserDetails_{0} {5} where iTransactionId ={1} and iBinId ={2} having @IndQty<=isnull(sum(dAllocatedQty),0) ;"
                                    , iYear, Convert.ToInt64(lstObject[i][0]), Convert.ToInt32(lstObject[i][8]), Convert.ToInt32(lstObject[i][10]), Convert.ToDecimal(lstObject[i][5]), sMemoryTableNoLock));

                                iExistsResult = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sbFilter.ToString()));
                            }
                            else
                            {
                                // Types without bins compare the line's base quantity with all
                                // allocation rows of the transaction.
                                sbFilter.Append(string.Format(@"
                                set @IndQty=(Select distinct CI.fQuantityInBase fQuantity 
								from tCore_Header_{0} CH inner join 
                                tCore_Data_{0} CD on CH.iHeaderId=CD.iHeaderId inner join 
                                tCore_Indta_{0} CI on CI.iBodyId=CD.iBodyId 
                                where CD.iTransactionId={1}) "
                                    , iYear, Convert.ToInt64(lstObject[i][0])));
                                // With no allocation rows at all, count(*) is 0 even when the
                                // HAVING test holds, so a line needing 0 is still kept; a null
                                // @IndQty fails the test and the row is kept as well.
                                sbFilter.Append(string.Format(@" select count(*) from tCore_AllocateUserDetails_{0} {3} where iTransactionId ={1} having @IndQty<=isnull(sum(dAllocatedQty),0) ;"
                                    , iYear, Convert.ToInt64(lstObject[i][0]), Convert.ToDecimal(lstObject[i][5]), sMemoryTableNoLock));

                                iExistsResult = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sbFilter.ToString()));
                            }


                            // Kept rows are those whose allocations do not yet cover the quantity
                            // needed.
                            if (iExistsResult == 0)
                            {
                                lstObjectSel.Add(lstObject[i]);
                            }
                        }
                    }
                    else
                    {
                        lstObjectSel = lstObject;
                    }
                    // The result always holds exactly one AllocationLineWise; the rows and the
                    // grid headers are both stored on this first element.
                    ObjAllocationLineWise = new AllocationLineWise();
                    lstAllocationLineWise.Add(ObjAllocationLineWise);

                    lstAllocationLineWise[0].DataArray = lstObjectSel.ToArray();
                    // Grid headers are loaded only on request, reading every customization row of
                    // the screen type in column index order.
                    if (bCustomizationData)
                    {
                        #region Grid Header Customization

                        StringBuilder sbGridHeaders = new StringBuilder();
                        sbGridHeaders.Append(string.Format("select iScreenTypeId,isnull(iFieldId,0)iFieldId,sFieldName,sHeaderText,iWidth,iColumnIndex from cCore_AllocateUserCustomization where iScreenTypeId ="
                            + Convert.ToInt16(abN) + " order by iColumnIndex"));


                        DbCommand cmd = objDB.GetSqlStringCommand(sbGridHeaders.ToString());
                        IDataReader sqlReader = objDB.ExecuteReader(cmd);
                        while (sqlReader.Read())
                        {
                            // When a field name repeats, only the first row seen is kept, which is
                            // the one with the lowest column index.
                            if (lstTreeCustomizationBody.FindAll(p => p.FieldName == Convert.ToString(sqlReader["sFieldName"])).Count < 1)
                            {
                                GridCustomization objTreeCustomization = new GridCustomization();
                                objTreeCustomization.Exist = true;
                                objTreeCustomization.FieldId = Convert.ToInt32(sqlReader["iFieldId"]);
                                objTreeCustomization.FieldName = Convert.ToString(sqlReader["sFieldName"]);
                                objTreeCustomization.HeaderText = Convert.ToString(sqlReader["sHeaderText"]);
                                // A null width or column index from the table becomes 0.
                                objTreeCustomization.Width = sqlReader["iWidth"] == null || sqlReader["iWidth"] == DBNull.Value ? 0 : Convert.ToInt32(sqlReader["iWidth"]);
                                objTreeCustomization.ColumnIndex = sqlReader["iColumnIndex"] == null || sqlReader["iColumnIndex"] == DBNull.Value ? 0 : Convert.ToInt32(sqlReader["iColumnIndex"]);
                                // Fields not among the filtered voucher fields get data type 0.
                                byte iDataTypeId = arVWVoucherFields.Where(p => p.sFieldName == objTreeCustomization.FieldName).Select(p => p.iDataTypeId).FirstOrDefault();
                                objTreeCustomization.DataType = iDataTypeId;
                                lstTreeCustomizationBody.Add(objTreeCustomization);
                            }
                        }

                        sqlReader.Close();

                        if (lstAllocationLineWise == null || lstAllocationLineWise.Count <= 0)
                        {

                            AllocationLineWise objReturn = new AllocationLineWise();
                            lstAllocationLineWise.Add(objReturn);
                        }
                        lstAllocationLineWise[0].lstTreeCustomizationBody = lstTreeCustomizationBody;

                        #endregion
                    }
                    return lstAllocationLineWise;
                }

            }
            catch (Exception ex)
            {
                // Any exception, including SQL errors raised by the generated text, ends in a null
                // return.
                strErrorMsg = ex.Message;
                return null;
            }
        }
    }
}
