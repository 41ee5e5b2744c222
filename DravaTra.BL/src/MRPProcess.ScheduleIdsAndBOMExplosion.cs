/*
 * Writes scheduling results back to production orders and builds a multi-level bill-of-materials
 * explosion, and also reads extra BOM body fields. MRPUpdateScheduleHierarchyID walks the schedule
 * rows and calls UpdateScheduleId once per order, which runs three UPDATE statements against
 * company-suffixed tables. GetBOMExplodedData reads the output rows of a variant, then appends the
 * input rows found by the recursive GetBOMDetails, which scales quantities level by level and
 * descends into every component that has its own BOM. The two methods share the
 * lstProductDuplicteSFGs and bProductExistsInBOM fields: GetBOMExplodedData resets them and
 * GetBOMDetails fills them, so the explosion must start from GetBOMExplodedData. Failures are
 * logged to strLogFile and reported as -1 or null.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DravaTra.DataStructs;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using Focus.MRP.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Linq;
#endregion

namespace DravaTra.BL
{
    public partial class MRPProcess
    {
        #region Update Schedule HierarchyId

        /// <summary>
        /// Applies each schedule row through UpdateScheduleId. There is no catch here, so any
        /// exception from the Convert calls reaches the caller. The id and vendor values must fit
        /// in an int, because Convert.ToInt32 throws an OverflowException otherwise.
        /// </summary>
        public int MRPUpdateScheduleHierarchyID(List<MRPProductionOrderDetailsForSchedule> lstPODetailsForSchedule, int iCompanyId)
        {
            // Stays 0 when the list is empty.
            int iRowsAffected = 0;
            for (int i = 0; i < lstPODetailsForSchedule.Count; i++)
            {
                // Each order is updated with its own calls. A -1 from one order does not stop the
                // loop, and every iteration overwrites the previous count.
                iRowsAffected = UpdateScheduleId((long)Convert.ToInt32((lstPODetailsForSchedule[i].iProdOrderId)),
                                                 (long)Convert.ToInt32(lstPODetailsForSchedule[i].ScheduleID),
                                                 Convert.ToInt32(lstPODetailsForSchedule[i].iOrderStartDate),
                                                 Convert.ToInt32(lstPODetailsForSchedule[i].iOrderEndDate),
                                                 Convert.ToBoolean(lstPODetailsForSchedule[i].bOutSource),
                                                 Convert.ToInt32(lstPODetailsForSchedule[i].iVendorID),
                                                 Convert.ToInt16(lstPODetailsForSchedule[i].iScheduleType),
                                                 iCompanyId);

            }
            // The result reflects only the last order in the list, not a total.
            return iRowsAffected;
        }
        /// <summary>
        /// Runs three statements for one production order. The header gets the schedule id,
        /// converted dates, outsource flag, vendor and scheduling type. The matching stock
        /// reservation gets the end date, and the dependent requirements get the start date as
        /// their due date. The statements are not joined in a shared transaction, so a failure in a
        /// later statement leaves the earlier updates applied and returns -1.
        /// </summary>
        public int UpdateScheduleId(long iProductionOrderId, long iScheduleID, int iProductionStartDate, int iProductionEndDate, bool bOutSource, int iVendorId, short iScheduleType, int iCompanyId)
        {
            try
            {
                // Every table name below has FConvert.GetSuffix(iCompanyId) appended, so each
                // company's tables are addressed separately.
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);
                int iRowsAffected = -1;
                // The header stores objStart.Value and objEnd.Value, which are built with the
                // calendar type in MRPGlobal.m_objCalType. The reservation and requirement updates
                // below use the raw integers instead.
                FDateTime objStart = new FDateTime(iProductionStartDate, MRPGlobal.m_objCalType);
                FDateTime objEnd = new FDateTime(iProductionEndDate, MRPGlobal.m_objCalType);
                // The placeholders are not in order: {6} is the table suffix and {7} the
                // scheduling type. The bool is written as 1 or 0 because all values are formatted
                // directly into the SQL text.
                string strQuery = String.Format("Update tmrp_ProdOrder{6} Set iScheduleId={0}, iStartDate={1}, iEndDate={2},bOutSource = {3},iVendorId = {4},iSchedulingType={7} Where iProdOrderId={5}", iScheduleID, objStart.Value, objEnd.Value, bOutSource ? 1 : 0, iVendorId, iProductionOrderId,FConvert.GetSuffix(iCompanyId),iScheduleType);
                DbCommand dbCmd = db.GetSqlStringCommand(strQuery);
                iRowsAffected = db.ExecuteNonQuery(dbCmd);

                strQuery = "";
                // Only reservations of type 3 with bReservationType = 1 are moved. The subquery is
                // compared with =, so an order with more than one body row makes SQL Server raise
                // an error, which the catch turns into -1 after the header update.
                strQuery = String.Format("Update mMRP_StkReserve{2} Set iDate = {0} Where iReserveType = 3 and iReserveID = (select iMasterID from tMrp_ProdOrderBody{2} where iProdOrderId={1}) and bReservationType = 1", iProductionEndDate, iProductionOrderId,FConvert.GetSuffix(iCompanyId));
                dbCmd = db.GetSqlStringCommand(strQuery);
                // Overwrites the header count, so the method reports the reservation rows.
                iRowsAffected = db.ExecuteNonQuery(dbCmd);

                // The due date is quoted as a string. The text after -- is a SQL comment, so only
                // iProdOrderId filters the rows.
                strQuery = String.Format("Update tmrp_dependentrequirements{2} Set iDueDate = '{0}' where iProdOrderId = {1} --And isnull(iFromProcess,0) = 0", iProductionStartDate, iProductionOrderId,FConvert.GetSuffix(iCompanyId));
                dbCmd = db.GetSqlStringCommand(strQuery);
                // Its row count is discarded.
                db.ExecuteNonQuery(dbCmd);

                // This can be 0 when no reservation matched, even though the header row was
                // updated.
                return iRowsAffected;
            }
            catch (Exception e)
            {
                FConvert.LogFile(strLogFile, e.Message);
                return -1;
            }
        }
        #endregion
        #region OldMethods

        /// <summary>
        /// Returns the variant's output rows followed by the full input explosion, or null on any
        /// failure. Output rows are scaled per BOM size: dQty = fQty / BOMSize and fTotalQty = dQty
        /// × dActualQty. For example, a BOM size of 10 with an output fQty of 10 and an actual
        /// quantity of 25 gives dQty 1 and a total of 25. By-products, meaning outputs that are not
        /// the main one, are included with bBIProduct set.
        /// </summary>
        public List<MRPExplodeBOM> GetBOMExplodedData(int iProductId, int iVariantId, decimal dActualQty, int iTrial, int iCompanyId,bool bAllowToSelectOutputItemAsInputBomProduct = false)
        {
            // Clears the product tracker that GetBOMDetails fills during recursion. If this were
            // skipped, products from a previous explosion would block expansion.
            lstProductDuplicteSFGs = new List<int>();
            bProductExistsInBOM = false;            
            try
            {
                DbCommand dbCmd = null;
                List<MRPExplodeBOM> lstBom = new List<MRPExplodeBOM>();
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);

                // Reads preference category 20, field 36, which decides whether warehouses are
                // resolved from the BOM. A missing row makes ExecuteScalar return null, and
                // Convert.ToBoolean turns that into false.
                string strComQry = string.Format("Select iValue from cCore_PreferenceVal{0}  with (ReadUncommitted) where iCategory={1} and iFieldId={2}", FConvert.GetSuffix(iCompanyId), 20, 36);

                bool bLoadwarehousefromBOM = Convert.ToBoolean(db.ExecuteScalar(CommandType.Text, strComQry));

                // @BOMSize comes from the main output row. If the variant has none, the divisions
                // yield NULL, and Convert.ToDecimal on DBNull throws, so the method returns null.
                // A BOM size of zero raises a divide-by-zero error in SQL. Top-level rows are
                // fixed at parent 0, child 1, level 0 and bSelect 0. The total cost here is rate ×
                // fQty and is not scaled by the actual quantity.
                string strQuery = string.Format(@"Declare  @ActualQty DECIMAL(20,9) = {0},@ParentId INT = 0, @ChildId INT = 1, 
                                    @iProductId INT = {1} ,@bTrail BIT = {2} ,@varientId INT ={3},@iLevel INT =0
                                    declare @BOMSize DECIMAL(20,9)
                                    select @BOMSize=fQty from mMrp_BOMBody where iVariantId=@varientId and bInput=0 and bMainOutPut=1
	
                                    SELECT 
                                    0 bSelect,
                                    vmCore_Product.iMasterId iProductId,
                                    iDefaultReplenishmentName sReplenishmentType, 
                                    vmCore_Product.sName sProductName,
                                    vmCore_Product.sCode sProductCode,
                                    fQty/@BOMSize dQty,
                                    mMrp_BOMBody.fRate CostPrice,
                                    mMrp_BOMBody.fRate*fQty TotalCostPrice
                                    ,(fQty/@BOMSize)*@ActualQty fTotalQty,
                                    0 ParentProductId,
                                    iAlternateOf,
                                    CASE WHEN vmCore_Product.iBOM > 0 THEN 1 ELSE 0 End IsParent,
                                    iProductTypeName sProductType,
                                    vmCore_Product.iBOM iVariantId,
                                    Case when vmCore_Product.iBOM > 0 Then 'Production' Else '' End sProductionType,
                                    @ParentId iParentId,
                                    @ChildId iChild,
                                    bRoundOff,
                                    CASE WHEN @bTrail = 0 THEN dScrapPerc ELSE dTrailScrapPerc END dScrapPercentage,
                                    iProcureType,
                                    @iLevel iLevel,
                                    iUnit,
                                    iBomBodyId,
                                    case when mMrp_BOMBody.bInput=0 And bMainOutPut = 0 then 1 else 0 end bBIProduct,
                                    vmCore_Units.sName sUnit,isnull(mMrp_BOMBody.iInvTagValue,0) iInvTagValue
                                    FROM mMrp_BOMBody 
                                    inner join mMrp_BOMVariantHeader ON mMrp_BOMVariantHeader.iVariantId=mMrp_BOMBody.iVariantId And bInput = 0
                                    join vmCore_Product ON vmCore_Product.iMasterId= mMrp_BOMBody.iProductId And vmCore_Product.iTreeId = 0
                                    left join vmCore_Units on vmCore_Units.iMasterId=mMrp_BOMBody.iUnit
                                    WHERE mMrp_BOMVariantHeader.iVariantId=@varientId   ",dActualQty,iProductId,iTrial,iVariantId
                                    );

                dbCmd = db.GetSqlStringCommand(strQuery);
                // Each row becomes one MRPExplodeBOM. A product without a BOM has a null iBOM,
                // which is mapped to variant 0.
                IDataReader reader = db.ExecuteReader(dbCmd);             

                while (reader.Read())
                {
                    MRPExplodeBOM objBom = new MRPExplodeBOM()
                    {
                        bSelect = Convert.ToBoolean(reader["bSelect"]),
                        iProduct = Convert.ToInt32(reader["iProductId"]),
                        sReplenishmentType = Convert.ToString(reader["sReplenishmentType"]),
                        sProductName = Convert.ToString(reader["sProductName"]),
                        sProductCode = Convert.ToString(reader["sProductCode"]),
                        dQuantity = Convert.ToDecimal(reader["dQty"]),
                        dCostPrice = Convert.ToDecimal(reader["CostPrice"]),
                        dTotalCostPrice = Convert.ToDecimal(reader["TotalCostPrice"]),
                        dTotalQuantity = Convert.ToDecimal(reader["fTotalQty"]),
                        iParentProductID = Convert.ToInt32(reader["ParentProductId"]),
                        iAlternateOf = Convert.ToInt32(reader["iAlternateOf"]),
                        bIsParent = Convert.ToBoolean(reader["IsParent"]),
                        sProductType = Convert.ToString(reader["sProductType"]),
                        iVariantId = reader["iVariantId"] == DBNull.Value ? 0 : Convert.ToInt32(reader["iVariantId"]),
                        sProductionType = Convert.ToString(reader["sProductionType"]),
                        iParentID = Convert.ToInt32(reader["iParentId"]),
                        iChildID = Convert.ToInt32(reader["iChild"]),
                        bRoundOff = Convert.ToBoolean(reader["bRoundOff"]),
                        dScrapPercentage = Convert.ToDecimal(reader["dScrapPercentage"]),
                        iProcureType = Convert.ToInt32(reader["iProcureType"]),
                        iBOMLevel = Convert.ToInt32(reader["iLevel"]),
                        iUnitId = Convert.ToInt32(reader["iUnit"]),
                        iBomBodyId = Convert.ToInt32(reader["iBomBodyId"]),
                        bBIProduct = Convert.ToBoolean(reader["bBIProduct"]),
                        sUnit = Convert.ToString(reader["sUnit"]),
                        iInvTagValue = Convert.ToInt32(reader["iInvTagValue"]),
                    };
                    lstBom.Add(objBom);
                }
                // The reader is closed before GetBOMDetails issues its own queries on the same
                // Database.
                reader.Close();
                // The top-level rows use child number 1, so numbering for the inputs continues
                // from 2. The counter is passed by ref so that every nested call advances the same
                // counter.
                int iChildNo = 2;
                // Parent number 1 ties the inputs to the top-level rows, and level 0 makes the
                // inputs level 1. If GetBOMDetails returns null after its own error, AddRange
                // throws, and this method also returns null.
                lstBom.AddRange(GetBOMDetails(iProductId, iVariantId, dActualQty, iTrial, 1, ref iChildNo, 0, iCompanyId,db,bLoadwarehousefromBOM,bAllowToSelectOutputItemAsInputBomProduct));
                return lstBom;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Depth-first explosion of one variant's input rows. Each row is followed in the result by
        /// the rows of its own sub-BOM, so the list reads as an indented tree. The running child
        /// counter numbers the rows uniquely across all levels. The method returns null when any
        /// query at this level or below fails.
        /// </summary>
        private List<MRPExplodeBOM> GetBOMDetails(int iProductId, int iVariantId, decimal dActualQty,
                                                      int iTrial, int iParentNo, ref int iChildNo, int iLevel, int iCompanyId, Database db, bool bLoadwarehousefromBOM =false,bool bAllowToSelectOutputItemAsInputBomProduct=false)
        {
            try
            {
                // The list is never trimmed, so it holds every product exploded so far in this
                // run, not only the ancestors of the current row.
                lstProductDuplicteSFGs.Add(iProductId);                
                string sStyle = "";
                // Builds iChildNo + 2 spaces to prefix product names. For example, a counter of 2
                // gives 4 spaces. The indent follows the running counter, not the BOM level.
                for (int i = 0; i < iChildNo + 2; i++)
                {
                    sStyle = sStyle + "0";
                }
                sStyle = sStyle.Replace("0", " ");
                List<MRPExplodeBOM> lstExplodeBom = new List<MRPExplodeBOM>();
                // Recursive calls pass the same Database, so this lookup only runs when a caller
                // passes null.
                if (db == null)
                {
                    db = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                // Total per row: with scrap type 0, (fQty + fQty × scrap / 100) × ratio. Otherwise
                // fQty × ratio + scrap × ratio. Here ratio = ActualQty / BOMSize, and a
                // fixed-quantity row uses ratio 1, or plain fQty for the second type. Trial runs
                // use dTrailScrapPerc. For example, fQty 2, scrap 5, BOM size 10 and actual 30
                // give a ratio of 3 and (2 + 0.1) × 3 = 6.3. With the second type and scrap 0.5
                // the result is 2 × 3 + 0.5 × 3 = 7.5. The cost is rate × that total. Inner joins
                // on units and warehouse drop rows lacking either.
                string strQuery = String.Format(@"Declare  @ActualQty DECIMAL(20,9) = {0},@ParentId INT = {1}, @ChildId INT = {2}, @iProductId INT = {3} ,@bTrail BIT = {4} ,@varientId INT ={5}
                                    ,@iLevel INT = {6}
                                    declare @BOMSize DECIMAL(20,9)
                                    select @BOMSize=fQty from mMrp_BOMBody where iVariantId=@varientId and bInput=0 and bMainOutPut=1
					
                                    Select 
                                    1 bSelect,
                                    vmCore_Product.iMasterId iProductId,
                                    iDefaultReplenishmentName sReplenishmentType, 
                                    vmCore_Product.sName sProductName,
                                    vmCore_Product.sCode sProductCode,
                                    fQty/@BOMSize dQty,
                                    mMrp_BOMBody.fRate CostPrice,
                                   		mMrp_BOMBody.fRate*Cast((case when isnull(mMrp_BOMBody.iScrapType,0) = 0 then (((
		                                  dbo.mMrp_BOMBody.fQty *(case @bTrail  when 0 then dbo.mMrp_BOMBody.dScrapPerc else dbo.mMrp_BOMBody.dTrailScrapPerc end )/100) 
		                                +  dbo.mMrp_BOMBody.fQty ) * ISNULL(case when bFixedQty =1 then 1 else (@ActualQty/ @BOMSize) end, 1))   
		                              Else 
									  case when  bFixedQty =1 then dbo.mMrp_BOMBody.fQty *1
									  else 
									  case when @bTrail = 0  then  isnull(dbo.mMrp_BOMBody.fQty * (@ActualQty/ @BOMSize),1)+  (dbo.mMrp_BOMBody.dScrapPerc*(@ActualQty/ @BOMSize))
									  else  isnull(dbo.mMrp_BOMBody.fQty * (@ActualQty/ @BOMSize),1)+  (dbo.mMrp_BOMBody.dTrailScrapPerc*(@ActualQty/ @BOMSize)) end
									   end
									   End ) as DECIMAL(28,9)) TotalCostPrice,
                                    --mMrp_BOMBody.fRate*fQty TotalCostPrice,

                                   --Cast((case when isnull(mMrp_BOMBody.iScrapType,0) = 0 then (((
		                             -- dbo.mMrp_BOMBody.fQty *(case @bTrail  when 0 then dbo.mMrp_BOMBody.dScrapPerc else dbo.mMrp_BOMBody.dTrailScrapPerc end )/100) 
		                               --  +  dbo.mMrp_BOMBody.fQty ) * ISNULL(case when bFixedQty =1 then 1 else (@ActualQty/ @BOMSize) end, 1))   
		                                 --  Else 
		                                  --  (dbo.mMrp_BOMBody.fQty * ISNULL((case when bFixedQty =1 then 1 else (@ActualQty/ @BOMSize) end ) , 1))   End ) as DECIMAL(20,9))AS fTotalQty,

                                    Cast((case when isnull(mMrp_BOMBody.iScrapType,0) = 0 then (((
		                                  dbo.mMrp_BOMBody.fQty *(case @bTrail  when 0 then dbo.mMrp_BOMBody.dScrapPerc else dbo.mMrp_BOMBody.dTrailScrapPerc end )/100) 
		                                +  dbo.mMrp_BOMBody.fQty ) * ISNULL(case when bFixedQty =1 then 1 else (@ActualQty/ @BOMSize) end, 1))   
		                              Else 
									  case when  bFixedQty =1 then dbo.mMrp_BOMBody.fQty *1
									  else 
									  case when @bTrail = 0  then  isnull(dbo.mMrp_BOMBody.fQty * (@ActualQty/ @BOMSize),1)+  (dbo.mMrp_BOMBody.dScrapPerc*(@ActualQty/ @BOMSize))
									  else  isnull(dbo.mMrp_BOMBody.fQty * (@ActualQty/ @BOMSize),1)+  (dbo.mMrp_BOMBody.dTrailScrapPerc*(@ActualQty/ @BOMSize)) end
									   end
									   End ) as DECIMAL(28,9))AS fTotalQty,

                                    @iProductId ParentProductId,
                                    iAlternateOf,
                                    CASE WHEN vmCore_Product.iBOM > 0 THEN 1 ELSE 0 End IsParent,
                                    iProductTypeName sProductType,
                                    vmCore_Product.iBOM iVariantId,
                                    Case when vmCore_Product.iBOM > 0 Then 'Production' Else '' End sProductionType,
                                    @ParentId iParentId,
                                    @ChildId + (ROW_NUMBER() OVER (ORDER BY (SELECT NULL))) iChild,
                                    bRoundOff,
                                    CASE WHEN @bTrail = 0 THEN dScrapPerc ELSE dTrailScrapPerc END dScrapPercentage,
                                    iProcureType,
                                    @iLevel+1 iLevel,
                                    iUnit,
                                    iBomBodyId,
                                    case when mMrp_BOMBody.bInput=0 And bMainOutPut = 0 then 1 else 0 end bBIProduct,
                                    vmCore_Units.sName sUnit,isnull( mMrp_BOMBody.iRowIndex,0) iRowIndex,isnull(mMrp_BOMBody.iInvTagValue,0) iInvTagValue
                                    ,vmCore_Warehouse.bGroup
                                    --,case when vmCore_Warehouse.bGroup>0 then	(SELECT  CAST(Master_Id AS VARCHAR(10)) + ','
                                    --FROM    fMRP_GetWarehouseHierarchy(mMrp_BOMBody.iInvTagValue) 
                                    --FOR     XML PATH('')) else CAST( isnull(mMrp_BOMBody.iInvTagValue,0)AS VARCHAR(10)) end sInvTagValues 
                                    FROM mMrp_BOMBody                 
                                    join vmCore_Product ON vmCore_Product.iMasterId= mMrp_BOMBody.iProductId And vmCore_Product.iTreeId = 0
                                    join vmCore_Units on vmCore_Units.iMasterId=mMrp_BOMBody.iUnit     
                                    join vmCore_Warehouse on vmCore_Warehouse.iMasterId=mMrp_BOMBody.iInvTagValue
                                    where mMrp_BOMBody.iVariantId = @varientId And bInput = 1 order by mMrp_BOMBody.iVariantId, isnull( mMrp_BOMBody.iRowIndex,0)", dActualQty
                                                              , iParentNo, iChildNo, iProductId, iTrial, iVariantId, iLevel
                                    );

                // Rows come back in row-index order, which fixes the sibling order and the
                // numbering.
                IDataReader reader = db.ExecuteReader(CommandType.Text, strQuery);

                while (reader.Read())
                {
                    // iChildID is taken from the C# counter rather than the SQL iChild column,
                    // because only the counter stays unique across recursive calls.
                    MRPExplodeBOM objBom = new MRPExplodeBOM()
                    {
                        bSelect = Convert.ToBoolean(reader["bSelect"]),
                        iProduct = Convert.ToInt32(reader["iProductId"]),
                        sReplenishmentType = Convert.ToString(reader["sReplenishmentType"]),
                        sProductName = sStyle + Convert.ToString(reader["sProductName"]),
                        sProductCode = Convert.ToString(reader["sProductCode"]),
                        dQuantity = Convert.ToDecimal(reader["dQty"]),
                        dCostPrice = Convert.ToDecimal(reader["CostPrice"]),
                        dTotalCostPrice = Convert.ToDecimal(reader["TotalCostPrice"]),
                        dTotalQuantity = Convert.ToDecimal(reader["fTotalQty"]),
                        iParentProductID = Convert.ToInt32(reader["ParentProductId"]),
                        iAlternateOf = Convert.ToInt32(reader["iAlternateOf"]),
                        bIsParent = Convert.ToBoolean(reader["IsParent"]),
                        sProductType = Convert.ToString(reader["sProductType"]),
                        iVariantId = reader["iVariantId"] == DBNull.Value ? 0 : Convert.ToInt32(reader["iVariantId"]),
                        sProductionType = Convert.ToString(reader["sProductionType"]),
                        iParentID = Convert.ToInt32(reader["iParentId"]),
                        iChildID =iChildNo+1,
                        bRoundOff = Convert.ToBoolean(reader["bRoundOff"]),
                        dScrapPercentage = Convert.ToDecimal(reader["dScrapPercentage"]),
                        iProcureType = Convert.ToInt32(reader["iProcureType"]),
                        iBOMLevel = Convert.ToInt32(reader["iLevel"]),
                        iUnitId = Convert.ToInt32(reader["iUnit"]),
                        iBomBodyId = Convert.ToInt32(reader["iBomBodyId"]),
                        bBIProduct = Convert.ToBoolean(reader["bBIProduct"]),
                        sUnit = Convert.ToString(reader["sUnit"]),
                        iInvTagValue = Convert.ToInt32(reader["iInvTagValue"]),
                        bInvGroup=Convert.ToBoolean(reader["bGroup"])
                    };
                    // The list is always created, so it is empty rather than null when warehouses
                    // are not loaded from the BOM.
                    objBom.lstInvTagValues = new List<int>();

                    if(bLoadwarehousefromBOM)
                    {
                        // A group warehouse is expanded to every id returned by
                        // fMRP_GetWarehouseHierarchy, while a plain warehouse contributes only its
                        // own id.
                        if(objBom.bInvGroup == true)
                        {
                            // The where clause after -- is commented out in SQL, so all hierarchy
                            // rows are taken.
                            strQuery = string.Format("Select Master_Id From fMRP_GetWarehouseHierarchy({0})  --where TreeId =1", objBom.iInvTagValue);

                            var readerWarehouses = db.ExecuteReader(CommandType.Text, strQuery);

                            while (readerWarehouses.Read())
                            {
                                objBom.lstInvTagValues.Add(Convert.ToInt32(readerWarehouses[0]));                                
                            }
                            readerWarehouses.Close();
                        }
                        else
                        {
                            objBom.lstInvTagValues.Add(objBom.iInvTagValue);
                        }
                    }

                    lstExplodeBom.Add(objBom);
                    // The counter advances before any recursion, so descendants are numbered after
                    // their parent. For example, with the counter at 2 this row gets 3, its two
                    // children get 4 and 5, and the next sibling gets 6.
                    iChildNo = objBom.iChildID;

                    // Service items are forced to Purchase and variant 0. Because the object is
                    // already in the list, the changes show there too, and variant 0 skips the
                    // explosion below.
                    if (objBom.sProductType == "Service")
                    {
                        objBom.iVariantId = 0;
                        objBom.iRoutingId = 0;
                        objBom.sReplenishmentType = "Purchase";
                        objBom.bIsParent = false;
                    }
                    if (objBom.iVariantId > 0)
                    {
                        // Only with this flag is a component already exploded earlier in this run
                        // left unexpanded. Its own row stays in the list.
                        if (bAllowToSelectOutputItemAsInputBomProduct)
                        {
                            if (lstProductDuplicteSFGs != null && lstProductDuplicteSFGs.Count > 0)
                            {
                                // The field keeps the result of the last check made anywhere in
                                // the recursion.
                                bProductExistsInBOM = lstProductDuplicteSFGs.Contains(objBom.iProduct);
                                if (bProductExistsInBOM)
                                {
                                    continue;
                                }
                            }
                        }

                        // The row's total quantity becomes the next level's actual quantity, so
                        // quantities multiply down the tree. For example, a parent total of 6.3
                        // with a sub-BOM size of 1 and a component fQty of 2, with no scrap, gives
                        // 12.6.
                        lstExplodeBom.AddRange(GetBOMDetails(objBom.iProduct, objBom.iVariantId, objBom.dTotalQuantity, iTrial, objBom.iChildID, ref iChildNo, objBom.iBOMLevel, iCompanyId, db, bLoadwarehousefromBOM, bAllowToSelectOutputItemAsInputBomProduct));
                    }
                }
                // Closed only after all children, including their recursive explosions, have been
                // read.
                reader.Close();
                return lstExplodeBom;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Returns one pair per BOM body row per extra body field of types 1 or 6. In each pair,
        /// Name is the field Id as text, ExtraInfo the variable name, ID the body row id, and Tag
        /// the stored value. For example, 2 fields and 3 body rows give 6 pairs. The list is empty
        /// when no such fields are defined, and null on error.
        /// </summary>
        public List<IdNamePair> GetBOMBodyExtraFieldsData(int iVarientId, int iCompanyId)
        {
            try
            {
                var extraFields = new List<IdNamePair>();
                var lstExtraFields = new List<IdNamePair>();
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);
                string strQuery = "select sVariableName,sName,Id from mMRP_ExtraFields where bHeader= 0 and iFieldType in (1,6)";

                IDataReader reader = db.ExecuteReader(CommandType.Text, strQuery);

                while (reader.Read())
                {
                    IdNamePair objField = new IdNamePair()
                    {
                        Name = Convert.ToString(reader["sName"]),
                        ExtraInfo = Convert.ToString(reader["sVariableName"]),
                        ID=Convert.ToInt32(reader["Id"])
                    };
                    extraFields.Add(objField);
                }
                reader.Close();

                // Without any field definitions there are no columns to select, so the second
                // query is skipped.
                if (extraFields.Count > 0)
                {
                    // The sName values are used as column names of mMRP_BomExtraBody, both here
                    // and as reader keys below.
                    string fields = "iBomBodyId," + string.Join(",", extraFields.Select(p => p.Name).ToArray());
                    strQuery = "";
                    strQuery = string.Format("select {0} from mMRP_BomExtraBody where iBomBodyId  in (select iBomBodyId from mMRP_BOMBody where iVariantId ={1})", fields, iVarientId);

                    reader = db.ExecuteReader(CommandType.Text, strQuery);
                    while (reader.Read())
                    {
                        IdNamePair objFieldValue = null;
                        for (int i = 0; i < extraFields.Count; i++)
                        {
                            objFieldValue = new IdNamePair();
                            objFieldValue.Name = extraFields[i].ID.ToString();
                            objFieldValue.ExtraInfo = extraFields[i].ExtraInfo;
                            objFieldValue.ID = Convert.ToInt32(reader["iBomBodyId"]);
                            // A NULL value becomes a boxed 0. Any other value is kept with its
                            // database type.
                            objFieldValue.Tag = reader[extraFields[i].Name] == DBNull.Value ? 0 : reader[extraFields[i].Name];
                            lstExtraFields.Add(objFieldValue);
                        }
                    }
                    reader.Close();
                }
                return lstExtraFields;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Returns the caption, variable name and header flag of one extra field, with the flag
        /// boxed in Tag. The result is null when the id matches nothing or on error, and if several
        /// rows match, the last one read wins.
        /// </summary>
        public IdNamePair GetBOMExtraFieldDetails(int iFieldId, int iCompanyId)
        {
            try
            {
                IdNamePair objFld = null;
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);
                string strQuery = string.Format("select sCaption,sVariableName,bHeader from mMRP_ExtraFields where Id = {0}", iFieldId);

                IDataReader reader = db.ExecuteReader(CommandType.Text, strQuery);

                while (reader.Read())
                {
                    IdNamePair objField = new IdNamePair()
                    {
                        Name = Convert.ToString(reader["sCaption"]),
                        ExtraInfo = Convert.ToString(reader["sVariableName"]),
                        ID = iFieldId,
                        Tag= Convert.ToBoolean(reader["bHeader"])
                    };
                    objFld = objField;
                }
                reader.Close();

                return objFld;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return null;
            }
        }
        #endregion       
    }
}
