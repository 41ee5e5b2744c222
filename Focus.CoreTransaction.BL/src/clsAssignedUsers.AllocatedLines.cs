/*
 * Lists voucher body lines for user allocation by building one SQL query, running it and mapping
 * each row to an AllocatedLine. With bAllocated set, it returns quantities already allocated to
 * users; otherwise it returns each line's quantity still left to allocate. The voucher type is
 * reduced to an AllocationType, which picks the select, the joins and the grouping. Filters on
 * voucher type, header, voucher number, user and group pick id are then added to a shared
 * where-clause. Table names are suffixed with the company's year id, and any failure comes back as
 * a null list with the text in strErrorMsg.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace Focus.CoreTransaction.BL
{
    public partial class clsAssignedUsers : iAllocatedUsers
    {
        #region Allocate

        /// <summary>
        /// These two codes are matched whole, so the high-byte masking is skipped for them. The
        /// arithmetic shows why: 9985 &amp; 0xff00 is 9984, so without the skip a QC section
        /// receipt would fall into the stock receival case.
        /// </summary>
        private const int iStockReceivalVoucherType = 9984;
        private const int iQCSectionReceiptVoucherType = 9985;

        /// <summary>
        /// bAllocated chooses between the two query families. iStatus is used only by the allocated
        /// queries; the unallocated strings have no {1} placeholder. iUserId also filters only in
        /// allocated mode. The result is an empty list when no row matches, and null after any
        /// exception.
        /// </summary>
        public List<AllocatedLine> GetAllocatedLines(int iVoucherType, string sVoucherNo, int iHeaderId, int iUserId, AllocationStatus iStatus, int iCompanyId, String sGroupId, bool bAllocated, ref String strErrorMsg)
        {
            List<AllocatedLine> lstAllocated;
            AllocatedLine objUser;
            // A voucher type that matches no case in the switch below keeps this PutAway default.
            AllocationType iAllocationType = AllocationType.PutAway;

            try
            {
                // The year id is written into every table name as the {0} suffix, so all joins
                // read the same year's tables.
                int iYearId = FConvert.GetYearId(iCompanyId);
                objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                using (DbConnection oConnection = objDB.CreateConnection())
                {
                    int iType = iVoucherType;
                    if (iVoucherType != iQCSectionReceiptVoucherType && iVoucherType != iStockReceivalVoucherType)
                    {
                        // Keeps only the high byte, so every type in one family maps to one case.
                        // For example, 0x1A05 becomes 0x1A00. The switch cases are masked the same
                        // way so that they compare equal.
                        iType = (int)(iVoucherType & 0xff00);
                    }
                    switch (iType)
                    {
                        case ((int)VoucherTypes.Material_Receipt & 0xff00):
                            iAllocationType = AllocationType.Receiving;
                            break;
                        case ((int)VoucherTypes.Rework & 0xff00):
                            iAllocationType = AllocationType.Rework;
                            break;
                        case ((int)VoucherTypes.Put_Away & 0xff00):
                            iAllocationType = AllocationType.PutAway;
                            break;
                        case ((int)VoucherTypes.Material_Consumption & 0xff00):
                            iAllocationType = AllocationType.Picking;
                            break;
                        case ((int)VoucherTypes.Replenish & 0xff00):
                            iAllocationType = AllocationType.Translation;
                            break;
                        case iStockReceivalVoucherType:
                            iAllocationType = AllocationType.StockReceival;
                            break;
                        case iQCSectionReceiptVoucherType:
                            iAllocationType = AllocationType.QCSectionReceipt;
                            break;
                        case ((int)VoucherTypes.QCClearance & 0xff00):
                            iAllocationType = AllocationType.QC;
                            break;
                    }


                    lstAllocated = new List<AllocatedLine>();

                    StringBuilder strSql = new StringBuilder();
                    StringBuilder strWhere = new StringBuilder();
                    // Unless the year's database is in memory, a read-uncommitted table hint is
                    // placed after the AUD alias. It fills placeholder {2} or {3}, depending on
                    // the branch.
                    string sMyDb = IsMemoryDb(FConvert.GetYearId(iCompanyId)) ? " " : " with (ReadUncommitted) ";
                    if (bAllocated)
                    {
                        if (iAllocationType == AllocationType.PutAway)
                        {
                            // Allocated PutAway has no destination-line join, so ToBodyId is the
                            // constant 0. XFactor is the base-per-unit ratio, and a ratio of sums
                            // is unchanged when join rows repeat. For example, allocations of 24
                            // against a line of 24 base / 2 units give XFactor 12 and Qty 2.
                            strSql.Append(string.Format(@"
                        select distinct CD.iBodyId,AUD.iAllocatedUserId,AUD.iBinId,0 ToBodyId,isnull(AUD.iToBinId,0) iToBinId,CH.iHeaderId
                        --,case when AUD.dConfirmedQty=AUD.dAllocatedQty then AUD.dAllocatedQty else AUD.dAllocatedQty-AUD.dConfirmedQty end Qty 
                        ", iYearId));
                            strSql.Append(string.Format(@" , Sum(AUD.dAllocatedQty) BaseQty
                        ,(sum(I.fQuantityInBase)/sum(I.fQuantity)) as XFactor
                        ,sum(AUD.dAllocatedQty)/(sum(I.fQuantityInBase)/sum(I.fQuantity)) Qty ", iYearId));
                            strSql.Append(string.Format(@"                        
                        from tCore_AllocateUserDetails_{0} AUD {2}
                        inner join tCore_Header_{0} CH  on CH.iHeaderId=AUD.iHeaderId 
                        inner join tCore_Data_{0} CD  on AUD.iTransactionId=CD.iTransactionId
                        join tCore_Indta_{0} I on I.iBodyId=CD.iBodyId                        
                        --left join tCore_Data_{0} CD2  on AUD.iToTransactionId=CD2.iTransactionId
                        --left join (select distinct sGroupPickId,iHeaderId from tCore_AllocateUser_{0} ) AU on AU.iHeaderId=AUD.iHeaderId
                        where AUD.iAllocatedUserId > 0 and AUD.iStatus={1} ", iYearId, Convert.ToInt16(iStatus), sMyDb));
                        }
                        else if (iAllocationType == AllocationType.Picking)
                        {
                            strSql.Append(string.Format(@"
                        select distinct CD.iBodyId,AUD.iAllocatedUserId,AUD.iBinId,isnull(CD2.iBodyId,0) ToBodyId,isnull(AUD.iToBinId,0) iToBinId,CH.iHeaderId
                        --,case when AUD.dConfirmedQty=AUD.dAllocatedQty then AUD.dAllocatedQty else AUD.dAllocatedQty-AUD.dConfirmedQty end Qty 
                        ", iYearId));
                            // Picking aggregates with Avg instead of Sum, so identical rows
                            // repeated by the bin joins do not raise the quantity. If a group
                            // holds several different allocation rows, though, the result is their
                            // mean rather than their total.
                            strSql.Append(string.Format(@" , Avg(AUD.dAllocatedQty) BaseQty
                        ,(Avg(I.fQuantityInBase)/Avg(I.fQuantity)) as XFactor
                        ,Avg(AUD.dAllocatedQty)/(Avg(I.fQuantityInBase)/Avg(I.fQuantity)) Qty, sk.iSkidId ", iYearId));
                            // The sk subquery is an inner join on bin rows with negative quantity,
                            // matched on the allocation's destination bin and destination body.
                            // Allocations without such a row are dropped, and iSkidId comes from
                            // the matching row.
                            strSql.Append(string.Format(@"                        
                        from tCore_AllocateUserDetails_{0} AUD {2}
                        inner join tCore_Header_{0} CH  on CH.iHeaderId=AUD.iHeaderId 
                        inner join tCore_Data_{0} CD  on AUD.iTransactionId=CD.iTransactionId
                        join tCore_Bins_{0} B on B.iBodyId=CD.iBodyId
                        join tCore_Bins_{0} B2 on B2.iBodyId=CD.iMainBodyId
                        join tCore_Indta_{0} I on I.iBodyId=CD.iBodyId                        
                        left join tCore_Data_{0} CD2  on AUD.iToTransactionId=CD2.iTransactionId
                        left join (select distinct sGroupPickId,iHeaderId from tCore_AllocateUser_{0} ) AU on AU.iHeaderId=AUD.iHeaderId
                        join (Select iBodyId, iBin, iSkidId from tCore_Bins_{0} where fQuantity<0) sk on isnull(AUD.iToBinId,0)= sk.iBin and isnull(CD2.iBodyId,0)=sk.iBodyId
                        where AUD.iAllocatedUserId > 0 and AUD.iStatus={1} ", iYearId, Convert.ToInt16(iStatus), sMyDb));
                        }
                        else
                        {
                            // Other allocation types use the picking shape without the bin and
                            // skid joins, and they sum quantities like PutAway. Both this query
                            // and the picking query join AU, so a group pick filter can apply.
                            strSql.Append(string.Format(@"
                        select distinct CD.iBodyId,AUD.iAllocatedUserId,AUD.iBinId,isnull(CD2.iBodyId,0) ToBodyId,isnull(AUD.iToBinId,0) iToBinId,CH.iHeaderId
                        --,case when AUD.dConfirmedQty=AUD.dAllocatedQty then AUD.dAllocatedQty else AUD.dAllocatedQty-AUD.dConfirmedQty end Qty 
                        ", iYearId));
                            strSql.Append(string.Format(@" , Sum(AUD.dAllocatedQty) BaseQty
                        ,(sum(I.fQuantityInBase)/sum(I.fQuantity)) as XFactor
                        ,sum(AUD.dAllocatedQty)/(sum(I.fQuantityInBase)/sum(I.fQuantity)) Qty ", iYearId));
                            strSql.Append(string.Format(@"                        
                        from tCore_AllocateUserDetails_{0} AUD {2}
                        inner join tCore_Header_{0} CH  on CH.iHeaderId=AUD.iHeaderId 
                        inner join tCore_Data_{0} CD  on AUD.iTransactionId=CD.iTransactionId                        
                        join tCore_Indta_{0} I on I.iBodyId=CD.iBodyId                        
                        left join tCore_Data_{0} CD2  on AUD.iToTransactionId=CD2.iTransactionId
                        left join (select distinct sGroupPickId,iHeaderId from tCore_AllocateUser_{0} ) AU on AU.iHeaderId=AUD.iHeaderId                        
                        where AUD.iAllocatedUserId > 0 and AUD.iStatus={1} ", iYearId, Convert.ToInt16(iStatus), sMyDb));
                        }
                    }
                    else
                    {
                        if (iAllocationType == AllocationType.PutAway)
                        {
                            // Unallocated PutAway subtracts all allocations of the line, whatever
                            // their status, from its base quantity. ISNULL turns a line with no
                            // allocation into a full remainder. For example, base 100 with
                            // allocations of 30 and 20 gives BaseQty 50; with 10 units, XFactor is
                            // 10 and Qty is 5.
                            strSql.Append(string.Format(@"                        
                        select CD.iBodyId, 0 iAllocatedUserId, 0 iBinId,0 ToBodyId,0 iToBinId,CH.iHeaderId
                        ,I.fQuantityInBase- sum(ISNULL(AUD.dAllocatedQty,0))BaseQty
                        ,(I.fQuantityInBase/I.fQuantity) as XFactor
                        ,(I.fQuantityInBase- sum(ISNULL(AUD.dAllocatedQty,0)))/(I.fQuantityInBase/I.fQuantity) Qty
                        from tCore_Header_{0} CH 
                        join tCore_Data_{0} CD  on CH.iHeaderId=CD.iHeaderId 
                        join tCore_Indta_{0} I on I.iBodyId=CD.iBodyId                        
                        left join tCore_AllocateUserDetails_{0} AUD {2} on AUD.iTransactionId=CD.iTransactionId
                        where CD.iBodyId>0 ", iYearId, Convert.ToInt16(iStatus), sMyDb));
                        }
                        else if (iAllocationType == AllocationType.Picking)
                        {
                            // Unallocated picking takes the from bin from the line's own bins row
                            // and the to bin from its main body's bins row. Here the hint fills
                            // {3}. For a line with no allocation, ISNULL makes the sk join match
                            // only a bins row whose iBin and iBodyId are both 0.
                            strSql.Append(string.Format(@"                        
                       select CD.iBodyId, 0 iAllocatedUserId, B.iBin iBinId,0 ToBodyId,B2.iBin iToBinId,CH.iHeaderId
                        ,I.fQuantityInBase- Avg(ISNULL(AUD.dAllocatedQty,0))BaseQty
                        ,(I.fQuantityInBase/I.fQuantity) as XFactor
                        ,(I.fQuantityInBase- Avg(ISNULL(AUD.dAllocatedQty,0)))/(I.fQuantityInBase/I.fQuantity) Qty
                        , sk.iSkidId
                        from tCore_Header_{0} CH 
                        join tCore_Data_{0} CD  on CH.iHeaderId=CD.iHeaderId 
						join tCore_Bins_{0} B on B.iBodyId=Cd.iBodyId
						join tCore_Bins_{0} B2 on B2.iBodyId=Cd.iMainBodyId
                        join tCore_Indta_{0} I on I.iBodyId=CD.iBodyId                        
                        left join tCore_AllocateUserDetails_{0} AUD {3} on AUD.iTransactionId=CD.iTransactionId
                        left join tCore_Data_{0} CD2  on AUD.iToTransactionId=CD2.iTransactionId
                        join (Select iBodyId, iBin, iSkidId from tCore_Bins_{0} where fQuantity<0) sk on isnull(AUD.iToBinId,0)= sk.iBin and isnull(CD2.iBodyId,0)=sk.iBodyId
                        where CD.iBodyId>0  ", iYearId, Convert.ToInt16(iStatus), iAllocationType == AllocationType.Picking ? 1 : 0, sMyDb));
                        }
                        else
                        {
                            // This query has the same bin columns as picking but no
                            // destination-line or skid join, and it sums allocations as PutAway
                            // does.
                            strSql.Append(string.Format(@"                        
                       select CD.iBodyId, 0 iAllocatedUserId, B.iBin iBinId,0 ToBodyId,B2.iBin iToBinId,CH.iHeaderId
                        ,I.fQuantityInBase- sum(ISNULL(AUD.dAllocatedQty,0))BaseQty
                        ,(I.fQuantityInBase/I.fQuantity) as XFactor
                        ,(I.fQuantityInBase- sum(ISNULL(AUD.dAllocatedQty,0)))/(I.fQuantityInBase/I.fQuantity) Qty                        
                        from tCore_Header_{0} CH 
                        join tCore_Data_{0} CD  on CH.iHeaderId=CD.iHeaderId 
						join tCore_Bins_{0} B on B.iBodyId=Cd.iBodyId
						join tCore_Bins_{0} B2 on B2.iBodyId=Cd.iMainBodyId
                        join tCore_Indta_{0} I on I.iBodyId=CD.iBodyId                        
                        left join tCore_AllocateUserDetails_{0} AUD {3} on AUD.iTransactionId=CD.iTransactionId                        
                        where CD.iBodyId>0 ", iYearId, Convert.ToInt16(iStatus), iAllocationType == AllocationType.Picking ? 1 : 0, sMyDb));
                        }

                    }

                    // Both branches filter on the full, unmasked voucher type, so only the exact
                    // type given is listed. A type of zero or less adds no voucher type filter.
                    if (iVoucherType > 0 && iVoucherType != iQCSectionReceiptVoucherType && iVoucherType != iStockReceivalVoucherType)
                    {
                        strWhere.Append(string.Format(@" and CH.iVoucherType={0} ", iVoucherType, 0xff00));
                    }
                    else if (iVoucherType == iQCSectionReceiptVoucherType || iVoucherType == iStockReceivalVoucherType)
                    {
                        strWhere.Append(string.Format(@" and CH.iVoucherType={0} ", iVoucherType, 0xff00));
                    }

                    // A header id of zero or less leaves the query across all headers of the
                    // voucher type.
                    if (iHeaderId > 0)
                    {
                        strWhere.Append(string.Format(@" and CH.iHeaderId={0}", iHeaderId));
                    }

                    // An empty voucher number adds no filter. This condition must stay in step
                    // with the one that adds @sVoucherNo below, or the command would fail for lack
                    // of the parameter. A null sVoucherNo throws here.
                    if (sVoucherNo.Length > 0)
                    {
                        strWhere.Append(@" and CH.sVoucherNo=@sVoucherNo");
                    }
                    // The user filter applies only in allocated mode. Here & on two bools gives
                    // the same result as &&, but both sides are always evaluated.
                    if (iUserId > 0 & bAllocated)
                    {
                        strWhere.Append(string.Format(@" and AUD.iAllocatedUserId={0}", iUserId));
                    }

                    // A blank or whitespace-only group id adds no filter. The condition uses the
                    // AU alias, which only the allocated Picking and allocated other-type queries
                    // join.
                    if (sGroupId != null && sGroupId.Trim() != "")
                    {
                        strWhere.Append(@" and AU.sGroupPickId=@sGroupPickId");
                    }

                    // The where-clause has to come before the group by appended next, so the order
                    // of these appends matters.
                    strSql.Append(strWhere.ToString());
                    if (!bAllocated)
                    {
                        if (iAllocationType != AllocationType.QC)
                        {
                            // QC lines are listed even when their quantity is zero or negative;
                            // every other type keeps only lines with a positive quantity.
                            strSql.Append(string.Format(@" and I.fQuantity > 0 "));
                        }
                        if (iAllocationType == AllocationType.PutAway)
                        {
                            // Each group by lists the non-aggregated columns of its own select.
                            // Changing a select column means changing the matching grouping.
                            strSql.Append(string.Format(@" group by CD.iBodyId,I.fQuantityInBase,CH.iHeaderId,I.fQuantity "));
                        }
                        else if (iAllocationType == AllocationType.Picking)
                        {
                            strSql.Append(string.Format(@" group by CD.iBodyId,I.fQuantityInBase,CH.iHeaderId, B.iBin, B2.iBin,I.fQuantity, sk.iSkidId  "));
                        }
                        else
                        {
                            strSql.Append(string.Format(@" group by CD.iBodyId,I.fQuantityInBase,CH.iHeaderId, B.iBin, B2.iBin,I.fQuantity  "));
                        }

                    }
                    else
                    {
                        if (iAllocationType == AllocationType.PutAway)
                        {
                            // Allocated rows are grouped per body, user, from bin, to bin and
                            // header, so each user gets one line per bin pair.
                            strSql.Append(string.Format(@" group by CD.iBodyId,AUD.iAllocatedUserId,AUD.iBinId,AUD.iToBinId,CH.iHeaderId "));
                        }
                        else if (iAllocationType == AllocationType.Picking)
                        {
                            strSql.Append(string.Format(@" group by CD.iBodyId,AUD.iAllocatedUserId,AUD.iBinId,CD2.iBodyId,AUD.iToBinId,CH.iHeaderId, sk.iSkidId  "));
                        }
                        else
                        {
                            strSql.Append(string.Format(@" group by CD.iBodyId,AUD.iAllocatedUserId,AUD.iBinId,CD2.iBodyId,AUD.iToBinId,CH.iHeaderId  "));
                        }                        
                    }

                    objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                    // The command is built from the finished SQL text. Only the voucher number and
                    // group id are passed as parameters; the numeric filters are formatted into
                    // the text.
                    DbCommand oCommand = objDB.GetSqlStringCommand(strSql.ToString());
                    if (sVoucherNo.Length > 0)
                    {
                        objDB.AddInParameter(oCommand, "@sVoucherNo", DbType.String, sVoucherNo);
                    }
                    if (sGroupId != null && sGroupId.Trim() != "")
                    {
                        objDB.AddInParameter(oCommand, "@sGroupPickId", DbType.String, sGroupId.Trim());
                    }
                    // Convert.ToInt32 and Convert.ToDecimal throw on a DBNull column. Such an
                    // error ends in the catch block, and no partial list is returned.
                    IDataReader reader = objDB.ExecuteReader(oCommand);
                    while (reader.Read())
                    {

                        objUser = new AllocatedLine();
                        objUser.BodyId = Convert.ToInt32(reader["iBodyId"]);
                        objUser.UserId = Convert.ToInt32(reader["iAllocatedUserId"]);
                        objUser.BinId = Convert.ToInt32(reader["iBinId"]);
                        objUser.UnAllocatdBodyId = Convert.ToInt32(reader["ToBodyId"]);
                        objUser.UnAllocatdBinId = Convert.ToInt32(reader["iToBinId"]);
                        objUser.HeaderId = Convert.ToInt32(reader["iHeaderId"]);

                        objUser.BaseQty = Convert.ToDecimal(reader["BaseQty"]);
                        objUser.XFactor = Convert.ToDecimal(reader["XFactor"]);
                        objUser.Qty = Convert.ToDecimal(reader["Qty"]);
                        // Only the picking queries select iSkidId, so other types must not read
                        // it. Both the from and the to skid take the same value.
                        if (iAllocationType == AllocationType.Picking)
                        {
                            objUser.FromSkidId = Convert.ToInt32(reader["iSkidId"]);
                            objUser.ToSkidId = Convert.ToInt32(reader["iSkidId"]);
                        }

                        lstAllocated.Add(objUser);
                    }
                    reader.Close();

                    return lstAllocated;
                }
            }
            catch (Exception ex)
            {
                // Every error, whether from SQL, conversion or a null argument, is reported this
                // way, so callers must check for a null result before using the list.
                strErrorMsg = ex.ToString();
                return null;
            }
        }
        #endregion
    }
}
