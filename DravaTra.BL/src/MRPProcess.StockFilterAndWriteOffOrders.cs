/*
 * Keeps per-product warehouse filter lists for the MRP stock screens, copies production order
 * start dates into the due dates of orders in a hierarchy, and lists reserved stock tied to open
 * production orders within a due-date window. Each method gets its company database from
 * DatabaseWrapper.GetDatabase, builds SQL text with String.Format and reads rows through an
 * IDataReader that it closes before returning. The Get and Save filter methods share the
 * cMRP_MRPScreensStocksFilterWareHouseList table: Save replaces one product's rows, and Get reads
 * them back. Table names in the other two methods carry the company suffix from
 * FConvert.GetSuffix.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

using Focus.Common.DataStructs;
using DravaTra.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Masters.DataStructs;
using Focus.RD.DataStructs;
using Focus.QC.DataStructs;

using Focus.TranSettings.BL;

using Focus.DatabaseFactory;

using Focus.Transactions.BL;

using Microsoft.Practices.EnterpriseLibrary.Data;
using System.IO.Compression;
#endregion

namespace DravaTra.BL
{
    public partial class MRPProcess
    {

        /// <summary>
        /// Returns warehouse id, warehouse name and product id for the product's saved filter. Tag
        /// holds the product id of the rows actually returned, so a Tag that differs from
        /// iProductId shows the fallback set was used.
        /// </summary>
        public List<IdNamePair> GetMRPStockFilterInvtagsData(int iProductId, int iCompanyId)
        {
            List<IdNamePair> lstMrpStockFilterInvtagsData = new List<IdNamePair>();
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            // When the product has no rows, the else branch returns the set of whichever product
            // owns the row with the highest id. For example, if product 5 has none and that row
            // belongs to product 3, product 3's warehouses come back. The inner join drops rows
            // whose warehouse has no mCore_Warehouse entry.
            IDataReader dr = db.ExecuteReader(CommandType.Text, String.Format(@"declare @iProductId int={0}
                                                                    if exists (select * from cMRP_MRPScreensStocksFilterWareHouseList where iProductId=@iProductId)
                                                                    begin
                                                                    select a.iWarehouseId,b.sName,a.iProductId from cMRP_MRPScreensStocksFilterWareHouseList A
                                                                    inner join mCore_Warehouse B on A.iWarehouseId=b.iMasterId
                                                                    where iProductId=@iProductId
                                                                    end
                                                                    else
                                                                    begin
                                                                    select a.iWarehouseId,b.sName,a.iProductId from cMRP_MRPScreensStocksFilterWareHouseList A
                                                                    inner join mCore_Warehouse B on A.iWarehouseId=b.iMasterId
                                                                    where iProductId=(select top 1 iProductId from cMRP_MRPScreensStocksFilterWareHouseList order by id desc)
                                                                    end", iProductId));

            // Columns are read by position: 0 is the warehouse id, 1 its name, 2 the product id.
            while (dr.Read())
            {
                lstMrpStockFilterInvtagsData.Add(new IdNamePair()
                {
                    ID = Convert.ToInt32(dr[0]),
                    Name = Convert.ToString(dr[1]),
                    Tag = Convert.ToString(dr[2])
                });
            }

            dr.Close();
            return lstMrpStockFilterInvtagsData;
        }

        /// <summary>
        /// Replaces the product's warehouse list with the IDs in lstWareHouseList; only each
        /// entry's ID is stored. Each statement runs on its own, so an exception after the delete
        /// leaves the old rows gone and only the inserts made so far in place, and false is
        /// returned. An empty list clears the product's rows, after which Get falls back to the
        /// latest product's list.
        /// </summary>
        public bool SaveMRPStockFilterInvtagsData(List<IdNamePair> lstWareHouseList, int iProductId, int iCompanyId)
        {
            try
            {
              
                List<IdNamePair> lstMrpStockFilterInvtagsData = new List<IdNamePair>();
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);
                // Removing the existing rows first makes the inserts below the product's complete
                // list rather than additions to it.
                int iCount = db.ExecuteNonQuery(CommandType.Text, String.Format(@"if exists (select * from cMRP_MRPScreensStocksFilterWareHouseList where iProductId={0})
                                                                    begin
                                                                    delete from cMRP_MRPScreensStocksFilterWareHouseList where iProductId={1}
                                                                    end
                                                                    ", iProductId,iProductId));
                // One insert runs per entry, so an ID listed twice is inserted twice.
                for (int i = 0; i < lstWareHouseList.Count; i++)
                {
                    iCount = db.ExecuteNonQuery(CommandType.Text, String.Format(@"insert into cMRP_MRPScreensStocksFilterWareHouseList (iProductId,iWarehouseId) values ({0},{1})", iProductId, lstWareHouseList[i].ID));
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including a null list, ends here without logging and is reported
                // only as false.
                return false;
            }
            
        }



        /// <summary>
        /// Reads every row of the order hierarchy for the main production order whose iMainProdId
        /// is non-zero, paired with the start date of the order that iMainProdId names. It then
        /// writes that start date into the Master_Id order's iDueDate. For example, a row with
        /// Master_Id 12 and iMainProdId 10 sets order 12's due date to order 10's start date. An
        /// empty hierarchy updates nothing; the method returns true in every case that does not
        /// throw.
        /// </summary>
        public bool UpdateSfgDuedates(int iMainProductonOrderId, int iCompanyId)
        {
            // The suffix selects the company's tMrp_ProdOrder table and hierarchy function, and
            // the same value is used in both places.
            string suffix = FConvert.GetSuffix(iCompanyId);
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            IDataReader dr = db.ExecuteReader(CommandType.Text, String.Format(@"select Master_Id,ProdOrder.iStartDate from   dbo.fnMR_GetCompleteProductionOrderHierarchy{0}({1}) A
	                                                                inner join tMrp_ProdOrder{2} ProdOrder on ProdOrder.iProdOrderId=A.iMainProdId
	                                                                where A.iMainProdId<>0", suffix, iMainProductonOrderId, suffix));
            // LID carries the order to update, and Name carries the start date as text until the
            // update loop converts it back.
            List<IdNamepair> lstProdIds = new List<IdNamepair>();
            while (dr.Read())
            {
                lstProdIds.Add(new IdNamepair()
                {
                    LID = Convert.ToInt64(dr[0]),
                    Name = Convert.ToString(dr[1])
                });
            }
            dr.Close();
            if (lstProdIds.Count > 0)
            {
                for (int i = 0; i < lstProdIds.Count; i++)
                {
                    // The stored start value goes through FDateTime.LongToInt under the global
                    // calendar type, and the result is written as iDueDate.
                    FDateTime objStrtDateTime = new FDateTime(Convert.ToInt64(lstProdIds[i].Name), MRPGlobal.m_objCalType);
                    int iCount = db.ExecuteNonQuery(CommandType.Text, String.Format("update tMrp_ProdOrder{0} set iDueDate={1} where iProdOrderId={2}", suffix, objStrtDateTime.LongToInt(Convert.ToInt64(lstProdIds[i].Name)), lstProdIds[i].LID));
                }

            }
            return true;
        }

        /// <summary>
        /// Returns reserved stock rows (res.iType 11) whose fulfilling line is the main-product
        /// body of a production order with status 3 or less. The order's due date must lie between
        /// iStartDate and iDueDate inclusive, and its item must be in iProductId. The first branch
        /// covers requirements from core transactions (iResDocType 0); the second covers PIO
        /// details (iResDocType 1) and fills voucher type 0 and a blank voucher number. Errors are
        /// logged and an empty list is returned.
        /// </summary>
        public List<WriteOffProductionOrders> GetWriteOffProductionOrders(int iStartDate, int iDueDate, int[] iProductId, string sExludevoucherTypes,
            List<FocusTags> lstTags, int iFATag, int iInvTag, int iCompanyId)
        {
            Database db;
            DbCommand dbCmd = null;
            string strRefQry = string.Empty;

            db = DatabaseWrapper.GetDatabase(iCompanyId);
            // A null iProductId throws here, before the try block, so the exception reaches the
            // caller.
            string strProductIds = string.Join(",", iProductId);
            List<WriteOffProductionOrders> lstData = new List<WriteOffProductionOrders>();

            try
            {
                string sVoucherTypeView = string.Empty, sVoucherType = string.Empty, sPoFATag = string.Empty
                , sPoTags = string.Empty, sFATag = string.Empty, sTagsTables = string.Empty, sSuffix = string.Empty;
                sSuffix = FConvert.GetSuffix(iCompanyId);
                // Tags with FieldValue of 0 or less are skipped. The FA and inventory tags compare
                // directly against iFaTag and iInvTag; any other master type adds a join to the
                // tags table once and compares column iTag followed by the type number. For
                // example, tags {type 5, value 7} and {iFATag, value 3} give " And iTag5 = 7 And
                // PIODetails.iFaTag = 3" with one tMrp_PIOTags join.
                if (lstTags != null && lstTags.Count > 0)
                {
                    for (int i = 0; i < lstTags.Count; i++)
                    {
                        if (lstTags[i].FieldValue <= 0)
                            continue;
                        if (lstTags[i].iMasterType == iFATag)
                            sPoFATag += string.Format(" And PIODetails.iFaTag = {0}", lstTags[i].FieldValue);
                        else if (lstTags[i].iMasterType == iInvTag)
                            sPoFATag += string.Format(" And PIODetails.iInvTag = {0}", lstTags[i].FieldValue);
                        else
                        {
                            if (!sPoTags.Contains("tMrp_PIOTags"))
                                sPoTags = string.Format("Inner Join tMrp_PIOTags{0} Tags on PIODetails.iId = Tags.iPIODetailId ", sSuffix);
                            sPoFATag += string.Format(" And iTag{0} = {1}", lstTags[i].iMasterType, lstTags[i].FieldValue);
                        }
                    }
                    // The same filters are built against tData and tCore_Data_Tags for the
                    // core-transaction branch.
                    for (int i = 0; i < lstTags.Count; i++)
                    {
                        if (lstTags[i].FieldValue <= 0)
                            continue;
                        if (lstTags[i].iMasterType == iFATag)
                            sFATag += string.Format(" And tData.iFaTag = {0}", lstTags[i].FieldValue);
                        else if (lstTags[i].iMasterType == iInvTag)
                            sFATag += string.Format(" And tData.iInvTag = {0}", lstTags[i].FieldValue);
                        else
                        {
                            if (!sTagsTables.Contains("tCore_Data_Tags"))
                                sTagsTables = string.Format("Inner Join tCore_Data_Tags{0} Tags on tData.iBodyId = Tags.iBodyId ", sSuffix);
                            sFATag += string.Format(" And iTag{0} = {1}", lstTags[i].iMasterType, lstTags[i].FieldValue);
                        }
                    }
                }
                // Keeps only entries that parse as integers, so " 12, ,abc,15" becomes "12,15". A
                // null string throws and ends in the catch block.
                sExludevoucherTypes = string.Join(",", sExludevoucherTypes.Split(',')
                    .Select(v => v.Trim())
                    .Where(v => { int iType; return int.TryParse(v, out iType); }));
                // The exclusion is placed at position {4}, which only the first branch of the
                // union uses, so PIO-based rows are never filtered by voucher type.
                if (sExludevoucherTypes.Length > 0)
                {
                    sVoucherType = "and iVoucherType not in (" + sExludevoucherTypes + ")";
                }
                // With an empty product array the string stays empty, leaving "and iItem" with no
                // condition; the query then fails and the catch returns an empty list.
                if (strProductIds.Length>0)
                {
                    strProductIds = "in (" + strProductIds + ")";
                }
                // Positions {2} and {10} set @iDueDate and @iStartDate for both branches. Because
                // the joins keep only iOrderStatus of 3 or less, the 'Finished' label is never
                // produced. Rows from both branches are merged with union all and ordered by
                // iReqTransactionId.
                strRefQry = string.Format(@"declare @iDueDate int ={2}
                                           declare @iStartDate int ={10}
                            declare @sExcluedeVouchertypes nvarchar(1000)='{1}'
                             	--declare @iItem int ={3}
                            select a.iReqTransactionId, a.iVoucherType, a.sVoucherNo, iResDocType, ReservedQty,ProdOrder.iProdOrderId,ProdOrder.sProdOrderNo,ProdOrder.iDueDate,ProdOrder.sRefOrderNo,
                            ProdOrder.iOrderStatus,ProdOrder.bMRPDone,ProdOrderBody.fQuantity,ProdOrderBody.iItem
                            ,case when ProdOrder.iOrderStatus in (0,1) then 'Not Released Order'
                            when ProdOrder.iOrderStatus=2 then 'Released order'
                            when ProdOrder.iOrderStatus=3 then 'Work In Progress'
                            when ProdOrder.iOrderStatus= 4 then 'Finished'
                            else 'Cancelled'  end sOrderStatus,a.iFullfillTransId
                            from tMrp_ProdOrder{0} ProdOrder
                            inner join tMrp_ProdOrderBody{0} ProdOrderBody on ProdOrder.iProdOrderId=ProdOrderBody.iProdOrderId and bMainProduct=1 and iOrderStatus<=3
                            inner join 
                            (select body.iProdOrderId,res.iReqTransactionId,Header.iVoucherType,Header.sVoucherNo ,iResDocType,res.fQuantity ReservedQty,res.iFullfillTransId from tCore_ReservedStock{0}  res
                            inner join tMrp_ProdOrderBody{0} body on res.iFullfillTransId=body.iMasterID
                            inner join tCore_Data{0} tData on tData.iTransactionId=res.iReqTransactionId
                            inner join tCore_Header{0} Header on  tData.iHeaderId=Header.iHeaderId 
                            {7} {8}
                            where iResDocType=0 and res.iType=11 ) a on a.iProdOrderId=ProdOrder.iProdOrderId
                            where   iDueDate between @iStartDate and  @iDueDate  and iItem {9}
                            {4}

                            union all
                            select a.iReqTransactionId, a.iVoucherType, a.sVoucherNo,iResDocType, ReservedQty,ProdOrder.iProdOrderId,ProdOrder.sProdOrderNo,ProdOrder.iDueDate,ProdOrder.sRefOrderNo,
                            ProdOrder.iOrderStatus,ProdOrder.bMRPDone,ProdOrderBody.fQuantity,ProdOrderBody.iItem  
                            ,case when ProdOrder.iOrderStatus in (0,1) then 'Not Released Order'
                            when ProdOrder.iOrderStatus=2 then 'Released order'
                            when ProdOrder.iOrderStatus=3 then 'Work In Progress'
                            when ProdOrder.iOrderStatus= 4 then 'Finished'
                            else 'Cancelled'  end sOrderStatus,a.iFullfillTransId
                            from tMrp_ProdOrder{0} ProdOrder
                            inner join tMrp_ProdOrderBody{0} ProdOrderBody on ProdOrder.iProdOrderId=ProdOrderBody.iProdOrderId and bMainProduct=1 and iOrderStatus<=3
                            inner join 
                            (select body.iProdOrderId,res.iReqTransactionId,0 iVoucherType,'' sVoucherNo,iResDocType,res.fQuantity ReservedQty,res.iFullfillTransId from tCore_ReservedStock{0}  res
                            inner join tMrp_ProdOrderBody{0} body on res.iFullfillTransId=body.iMasterID
                            inner join tMrp_PIODetails{0} PIODetails on PIODetails.iId=res.iReqTransactionId
                            inner join tMrp_PIO{0} Header on  PIODetails.iPIOId=Header.iPIOId 
                            {5} {6}
                            
                            where iResDocType=1 and res.iType=11 ) a on a.iProdOrderId=ProdOrder.iProdOrderId
                            where  iDueDate between @iStartDate and  @iDueDate and iItem {9}
                            order by  iReqTransactionId",FConvert.GetSuffix(iCompanyId),sExludevoucherTypes,iDueDate,iProductId,sVoucherType,sPoTags,sPoFATag,sTagsTables,sFATag,strProductIds,iStartDate);
                dbCmd = db.GetSqlStringCommand(strRefQry);
                IDataReader dr = db.ExecuteReader(dbCmd);
                while (dr.Read())
                {
                    WriteOffProductionOrders objData = new WriteOffProductionOrders();
                    objData.iReqTransactionId = Convert.ToInt64(dr["iReqTransactionId"]);
                    objData.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                    objData.iResDocType = Convert.ToInt32(dr["iResDocType"]);
                    // If ReservedQty holds fractions, Convert.ToInt32 rounds to the nearest whole
                    // number with midpoints to even, so 2.5 becomes 2.
                    objData.ReservedQty = Convert.ToInt32(dr["ReservedQty"]);
                    objData.iProdOrderId = Convert.ToInt64(dr["iProdOrderId"]);
                    objData.sProdOrderNo = Convert.ToString(dr["sProdOrderNo"]);
                    objData.iDueDate = Convert.ToInt32(dr["iDueDate"]);
                    objData.sRefOrderNo = Convert.ToString(dr["sRefOrderNo"]);
                    objData.iOrderStatus = Convert.ToInt32(dr["iOrderStatus"]);
                    objData.fQuantity = Convert.ToDecimal(dr["fQuantity"]);
                    // Both fields start from the order body quantity, so the starting value is
                    // kept alongside fQuantity.
                    objData.fOriginalQuantity = Convert.ToDecimal(dr["fQuantity"]);
                    objData.iItem = Convert.ToInt32(dr["iItem"]);
                    objData.sOrderStatus = Convert.ToString(dr["sOrderStatus"]);
                    // iFullfillTransId is the production order body's iMasterID, through the join
                    // inside each branch.
                    objData.iProductionOrderBodyId = Convert.ToInt32(dr["iFullfillTransId"]);
                    objData.sVoucherNo = Convert.ToString(dr["sVoucherNo"]);
                    lstData.Add(objData);
                }
                dr.Close();
                // OrderBy is stable, so rows that share an iReqTransactionId keep the order the
                // reader returned them in.
                lstData = lstData.OrderBy(p => p.iReqTransactionId).ToList();
                return lstData;
            }
            catch (Exception ex)
            {
                // A failed query returns the same empty list as a query with no matches; only the
                // log file tells the two apart.
                FConvert.LogFile(this.strLogFile, ex.Message);
                return new List<WriteOffProductionOrders>();
            }
        }

    }
}
