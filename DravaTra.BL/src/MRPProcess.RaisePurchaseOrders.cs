/*
 * Raises MRP production orders for a batch of planned orders, along with any stock reservations
 * linked to them, in a single database transaction. For each order, an SQL script picks a free
 * order number, inserts the header and main-product body rows, and returns the new ids. A second
 * statement then copies the BOM tag filter onto the header. Reservations go through the
 * transactions library, and negative rows are written to the stock-reserve table. The batch is
 * committed only if the last reservation insert affected rows; routing ids are then updated
 * outside the transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using DravaTra.DataStructs;
using Focus.TranSettings.BL;
using Focus.QC.BL;
using Focus.QC.DataStructs;
using Focus.Transactions.BL;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using TransactionData = Focus.Transactions.BL.Transactions;

namespace DravaTra.BL
{
    public partial class MRPProcess
    {
        #region Methods
        /// <summary>
        /// Returns the same list with iMainProdId, sProductionOrderNo and sStatus filled in, or
        /// null if anything fails. The list items are changed in place as each order is raised, so
        /// on a null result the caller's objects may still hold ids and "Raised" statuses from a
        /// rolled-back run. iMRPType is written to the header's iMRPType column and iUserId to
        /// iCreatedBy.
        /// </summary>
        public List<MRPOrdersToRaise> MRPRaisePO(List<MRPOrdersToRaise> lstOrders, int iCompanyId, int iUserId = 0, int iMRPType = 1)
        {

            // Declared outside the using/try so the catch can roll back and the finally can close
            // the connection through the last command.
            DbTransaction trans = null;
            DbConnection conn = null;
            DbCommand cmd = null;
            Database database = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            string strerrMsg = string.Empty;
            string strMsg = string.Empty;
            int iProductionOrderBodyId = 0;
            // Holds the rows affected by the most recent mMRP_StkReserve insert only; its final
            // value alone decides commit or rollback.
            int iStockReservationSaved = 0;

            using (conn = database.CreateConnection())

                try
                {
                    conn.Open();
                    // Every order, reservation and ledger insert runs on this one transaction, so
                    // a failure on any order undoes the orders raised before it.
                    trans = conn.BeginTransaction(IsolationLevel.ReadUncommitted);

                    for (int iOrderCount = 0; iOrderCount < lstOrders.Count(); iOrderCount++)
                    {
                        string strPOSeries = string.Empty;
                        string strRefDocNo = "";
                        // Returns the number prefix for the order and, through the ref argument, a
                        // value that the script uses as @IncrementDefault to pad the numeric
                        // suffix.
                        strPOSeries = GetPOSeries(lstOrders[iOrderCount], false, 0, iCompanyId, ref strRefDocNo, 0);
                        // The script chooses the order number first: the prefix is @sPOSeries, or
                        // 'PO' when that is blank. It takes the highest numeric, hyphen-free
                        // suffix already used with that prefix and adds one, or uses prefix+'1'
                        // when none exists. If that number is taken, the loop retries with the
                        // 'PO' prefix until an unused number is found.
                        strMsg = string.Empty;
                        // Padding example: with @IncrementDefault '0001' and a generated suffix of
                        // 5, @TempInc is '1001'. Because 5 < 1001 and the default is longer than
                        // the suffix, 10001+5 = 10006, and dropping the first digit gives
                        // prefix+'0006'. The header id is MAX(iProdOrderId)+1, or 1 on an empty
                        // table. Scrap quantity is the quantity times the percentage argument
                        // divided by 100, which is 0 with the 0 passed here. The script returns a
                        // single row with the number, header id and body identity.
                        strMsg = string.Format(@" 
                        --added for POseries Generation Based on no of Inc Value 
                        declare @IncrementDefault varchar(20)=@sIncrementDefault
						declare @IncrementGeneratedVal nvarchar(10)=''
						DECLARE  @POSeriesPrefix AS VARCHAR(50)=@sPOSeries
                        
                        DECLARE  @ProductID AS INT ={1}-- 
                        DECLARE  @PONO AS VARCHAR(50)=@sPOSeries
                        DECLARE  @BackFlush AS BIT ={3} --
                        DECLARE  @sProdOrderNo VARCHAR(50)=''
                        Declare  @ProductionOrderBodyID as int=0  
                        DECLARE  @ProdID AS INT=0
                        DECLARE @ID BIGINT 
                        DECLARE @iYearId INT = 0
                        DECLARE  @iLocation  INT  = 0,@iProdOrderId BIGINT = 0
                        SELECT @iLocation = iLocationId FROM mCore_Company
                        SELECT @iProdOrderId = ISNULL(MAX(iProdOrderId & 0xffffffff), 0) + 1 FROM tMrp_ProdOrder{0}
                        WHERE (iProdOrderId / 0xFFFFFFFF) =  @iLocation 				           
                        DECLARE @Flag BIT
                        SET @Flag=1
                        IF (ISNULL(@BackFlush,0)=0)
                        BEGIN
	                        SELECT @BackFlush= CASE WHEN isnull(sFlushing,0)= 2 THEN 1 ELSE 0 END FROM vMRP_Products WHERE MasterId=@ProductID
                        END
                        DECLARE @Condition NVARCHAR(100)
                        SET @Condition=''
                        IF ltrim(isnull(@PONO,''))=''
                        BEGIN
	                        SET @sProdOrderNo='PO'					
                        END
                        ELSE
                        BEGIN
	                        SET @sProdOrderNo = @PONO
                        END 
                        SELECT TOP 1 @sProdOrderNo= sProdOrderNo FROM (
                        SELECT TOP 1 1 AS IncId,substring(sProdOrderNo,1,len(@sProdOrderNo))+ 
                        CAST( max(Convert(INT,substring(sProdOrderNo,len(@sProdOrderNo)+1, len(sProdOrderNo))))+1 AS VARCHAR(50)) sProdOrderNo
                        FROM tMrp_ProdOrder{0} WHERE  substring(sProdOrderNo,1,len(@sProdOrderNo)) = @sProdOrderNo
                        and LEN(sProdOrderNo )<=len(@sProdOrderNo)+LEN(sProdOrderNo )
                        and sProdOrderNo not like ( @sProdOrderNo +'%-%')
                        and (ISNUMERIC( substring(sProdOrderNo,len( @sProdOrderNo)+1,len(sProdOrderNo))))=1
                        GROUP  BY substring(sProdOrderNo,1,len(@sProdOrderNo))
                        UNION all
                        SELECT 2,@sProdOrderNo +'1'
                        ) A ORDER BY IncId ASC
                        WHILE @Flag=1
                        BEGIN
                             --added for POseries Generation Based on no of Inc Value 
                              declare @TempInc varchar(10)=''
						      set @IncrementGeneratedVal=SUBSTRING(@sProdOrderNo,len(@POSeriesPrefix)+1,len(@sProdOrderNo)- len(@POSeriesPrefix))
							  set @TempInc='1'+SUBSTRING(@IncrementDefault,2,len(@IncrementDefault))
							  if (len( @IncrementDefault)>1 and convert(int, @IncrementGeneratedVal)<convert(int,@TempInc))
							  BEGIN
								  declare @PostFixOrder varchar(50)
								  set @PostFixOrder=SUBSTRING(@sProdOrderNo,len(@POSeriesPrefix)+1,len(@sProdOrderNo))
								     if(len(@IncrementDefault)> len( @PostFixOrder))
								      BEGIN
									       set @PostFixOrder = CONVERT(int, '1'+ convert(varchar(10),@IncrementDefault))+convert(int, @IncrementGeneratedVal)
									       set @PostFixOrder=SUBSTRING(@PostFixOrder,2,len(@PostFixOrder))
								      END
							   set @sProdOrderNo=@POSeriesPrefix+CONVERT(varchar(100),@PostFixOrder)
							  END
                              --End for POseries Generation Based on no of Inc Value 

	                        IF EXISTS (SELECT * FROM tMrp_ProdOrder{0} WHERE sProdOrderNo = @sProdOrderNo)
	                        BEGIN						
		                        SET @sProdOrderNo='PO'
                                SELECT TOP 1 @sProdOrderNo= sProdOrderNo FROM (
                                SELECT TOP 1 1 AS IncId,substring(sProdOrderNo,1,len(@sProdOrderNo))+ 
                                CAST( max(Convert(INT,substring(sProdOrderNo,len(@sProdOrderNo)+1, len(sProdOrderNo))))+1 AS VARCHAR(50)) sProdOrderNo
                                FROM tMrp_ProdOrder{0} WHERE  substring(sProdOrderNo,1,len(@sProdOrderNo)) = @sProdOrderNo
                                and LEN(sProdOrderNo )<=len(@sProdOrderNo)+LEN(sProdOrderNo )
                                and sProdOrderNo not like ( @sProdOrderNo +'%-%')
                                and (ISNUMERIC( substring(sProdOrderNo,len( @sProdOrderNo)+1,len(sProdOrderNo))))=1
                                GROUP  BY substring(sProdOrderNo,1,len(@sProdOrderNo))
                                UNION all
                                SELECT 2,@sProdOrderNo +'1'
                                ) A ORDER BY IncId ASC
		                        IF Not EXISTS (SELECT * FROM tMrp_ProdOrder{0} WHERE sProdOrderNo = @sProdOrderNo)
			                        SET @Flag=0						
	                        END
	                        ELSE
	                        BEGIN
		                        SET @Flag=0
	                        END
                        END
                        DECLARE @iProductionIncharge INT =0
                        DECLARE @iProcurementIncharge INT =0      
			
                        SET @ID=(SELECT count(*) iRowCount FROM tMrp_ProdOrder{0})
	                        IF @ID>0
	                        BEGIN
			                        SET @ID=(SELECT max(isnull(iProdOrderId,0))+1 FROM tMrp_ProdOrder{0})
	                        END
	                        ELSE
	                        BEGIN
			                        SET @ID=1
	                        END				
									
	                        INSERT INTO tMrp_ProdOrder{0}
	                        (iProdOrderId,sProdOrderNo,sRefOrderNo,iType,fScrapQuantity,iDate,iStartDate,iEndDate,iDueDate,iSchedulingType,iPriority,iMRPController,
	                        iStockType,bCapacityRequirmentCheck,bConsiderBreak,bAutoSchedule,
	                        sRemarks,iOrderStatus,iMainProdId,iScheduleId,iRoutingId,bPosted,bCancelled
	                        ,iVaraintId,bBackFlush,bMRPDone,iPDRID,bTrial,bSuspended,bOutSource,iVendorId,bRollBack,iWareHouseId,iActualStartDate,iActualEndDate,sBatchNo,iRecievingWarehouseId,
	                        iCreatedDate,iCreatedTime,iModifiedDate,iModifiedTime,bModifiedDiffLoc,iSyncReceivedDate,iEditingLocation,iIssueType,iMPRProdOrderNo,iCreatedBy,bMRPOrder,iMRPType) 
	                        VALUES(@ID,@sProdOrderNo,@sRefOrderNo,{5}, {6} * {7}/100,{8},{9},{10},{11}
	                        ,{24} --iSchedulingType
	                        ,{12}
	                        ,0 --iMRPController
	                        ,0 --iStockType
	                        ,0 --bCapacityRequirmentCheck
	                        ,0 --bConsiderBreak
	                        ,0 --bAutoSchedule
	                        ,''--sRemarks
	                        ,{13}
                            ,{14}
	                        ,{23} --iScheduleId
	                        ,0 --iRoutingId
	                        ,0 --bPosted
	                        ,0 --bCancelled
	                        ,{15},@BackFlush
                            ,{16}--MRPDone
	                        ,0 --iPDRID
	                        ,{17}
	                        ,0 --bSuspended
	                        ,{18},{19}
	                        ,0 --bRollBack
	                        ,{20},{9},{10}
	                        ,'' --sBatchNo
	                        ,{21}
	                        ,{26} --need to add DateTime.Now/Date
	                        ,{27} --need to add DateTime.Now/Time
	                        ,0--iModifiedDate
	                        ,0 --iModifiedTime
	                        ,0 --bModifiedDiffLoc
 	                        ,null --iSyncReceivedDate
	                        ,@iLocation
	                        ,0 --iIssueType
	                        ,@ID--iMPRProdOrderNo
                            ,{28},1,{29}
	                        )     
	                        SET	@ProdID=@ID
	                        IF @@error = 0            
	                        BEGIN            
			                        DECLARE @ToleranceQty DECIMAL(20,9)=0
			                        SELECT @ToleranceQty =0
		                        INSERT INTO tMrp_ProdOrderBody{0}
		                        (iProdOrderId,iItem,iUnit,fQuantity,fQtyProduced,fSafetyStockQty,bMainProduct,sRemarks,iConvertedFlag,iPurchaseTypeId,fQCRejectedQty
		                        ,fTolerancePerc,fActualRaisedQty)
		                        VALUES(@ID,{1}
		                        ,{30} --iUnit
		                        ,{6}
		                        ,0 --fQtyProduced
		                        ,{22}
		                        ,1 --bMainProduct
		                        ,''--sRemarks
		                        ,0 --iConvertedFlag
		                        ,0 --iPurchaseTypeId
		                        ,0 --fQCRejectedQty
		                        ,@ToleranceQty,{6})
		                        SET @ProductionOrderBodyID = @@IDENTITY  
						
	                        END
	                        SET	@ProdID=@ID
	                        select @sProdOrderNo ProductionOrderNo, @ProdID ProdId,@ProductionOrderBodyID ProductionOrderBodyId",
                            FConvert.GetSuffix(iCompanyId),
                                lstOrders[iOrderCount].iProductID,
                                    strPOSeries,
                                      (lstOrders[iOrderCount].bBackFlush == true ? 1 : 0),
                                        lstOrders[iOrderCount].sDocumentNo,
                                        0,
                                        lstOrders[iOrderCount].dQuantity, 
                                        0,
                                        lstOrders[iOrderCount].iDate,
                                        new FDateTime(lstOrders[iOrderCount].iProductionStartDate, MRPGlobal.m_objCalType).Value,
                                        new FDateTime(lstOrders[iOrderCount].iProductionEndDate, MRPGlobal.m_objCalType).Value,
                                        lstOrders[iOrderCount].iDueDate,
                                        1,
                                        0,
                                        lstOrders[iOrderCount].iMainProdId,
                                        lstOrders[iOrderCount].iVariantID,
                                        0,
                                        (lstOrders[iOrderCount].bTrialPO == true ? 1 : 0),
                                        (lstOrders[iOrderCount].bOutSource == true ? 1 : 0),
                                        lstOrders[iOrderCount].iVendorID,
                                        lstOrders[iOrderCount].iBaseWareHouseId,
                                        0,
                                        0,
                                        lstOrders[iOrderCount].ScheduleId,
                                        lstOrders[iOrderCount].iScheduleType,
                                        strRefDocNo,
                                        new Date().GetToday(MRPGlobal.m_objCalType).Value,
                                        (int)Time.Now,
                                        iUserId, iMRPType, lstOrders[iOrderCount].iUnitID
                                        );


                        // The series, reference number and increment default travel as parameters;
                        // every other value is formatted directly into the script text.
                        cmd = database.GetSqlStringCommand(strMsg);
                        cmd.CommandType = CommandType.Text;
                        database.AddInParameter(cmd, "@sPOSeries", DbType.String, strPOSeries ?? string.Empty);
                        database.AddInParameter(cmd, "@sRefOrderNo", DbType.String, lstOrders[iOrderCount].sDocumentNo ?? string.Empty);
                        database.AddInParameter(cmd, "@sIncrementDefault", DbType.String, strRefDocNo ?? string.Empty);

                        // The script ends with one SELECT, so a single Read is enough to pick up
                        // the new ids.
                        var reader = database.ExecuteReader(cmd, trans);
                        if (reader.Read())
                        {
                            // Body id comes from @@IDENTITY after the body insert; it becomes the
                            // FullFillTransId and iReserveID of this order's reservations.
                            iProductionOrderBodyId = Convert.ToInt32(reader["ProductionOrderBodyId"]);
                            // iMainProdId is overwritten with the new header id; the tag update
                            // below and UpdateRoutingIdforPO both key on it.
                            lstOrders[iOrderCount].iMainProdId = Convert.ToInt64(reader["ProdId"]);
                            lstOrders[iOrderCount].sProductionOrderNo = Convert.ToString(reader["ProductionOrderNo"]);
                            lstOrders[iOrderCount].sStatus = "Raised";
                        }
                        // The reader must be closed before the next command runs on the same
                        // connection and transaction.
                        reader.Close();

                        //update tag filter
                        strMsg = string.Format(@"update prod set iTagFilterId=h.iTagId ,iTagFilterValue=h.iTagValue
                                                    from tMrp_ProdOrder{0} prod 
                                                    inner join  mMRP_BomVariantHeader V  on prod.iVaraintId=v.iVariantId
                                                    inner join mMRP_BomHeader H on H.iBomId=V.iBomId 
                                                    where v.iVariantId ={1} and iProdOrderId={2}", FConvert.GetSuffix(iCompanyId),
                                                                  lstOrders[iOrderCount].iVariantID,
                                                                    lstOrders[iOrderCount].iMainProdId);

                        // Copies iTagId and iTagValue from the BOM header, reached through the
                        // order's variant, onto the new production order header.
                        cmd = database.GetSqlStringCommand(strMsg);
                        cmd.CommandType = CommandType.Text;
                        database.ExecuteNonQuery(cmd, trans);

                        // A missing body id rolls back the whole batch, including orders raised
                        // earlier in the loop, and returns null.
                        if (iProductionOrderBodyId <= 0)
                        {
                            trans.Rollback();
                            return null;
                        }

                        //stock reservation for production
                        int iBitFlag = 1;
                        // Reservations are made only for orders carrying transaction quantities;
                        // an order without them adds no rows and does not change
                        // iStockReservationSaved.
                        if (lstOrders[iOrderCount].lstTransQty != null && lstOrders[iOrderCount].lstTransQty.Count() > 0)
                        {
                            // Reserve type written to the mMRP_StkReserve ledger rows, separate
                            // from the ReserveType of 2 set on the reservation objects.
                            int iReserveType = 3;
                            // One transactions-library instance saves every reservation for this
                            // order.
                            TransactionData obj = new TransactionData();
                            for (int i = 0; i < lstOrders[iOrderCount].lstTransQty.Count; i++)
                            {
                                // Passed by ref to the save calls, which may set them; fresh per
                                // transaction line.
                                var iWarehouseId = 0;
                                string sLocation = string.Empty;

                                Focus.Transactions.DataStructs.Reservations iReservation = new Focus.Transactions.DataStructs.Reservations();

                                // The base instance is replaced by a StockReservationList, and the
                                // casts through object give access to its StockList.
                                iReservation = new Focus.Transactions.DataStructs.StockReservationList();
                                iReservation.ProductId = lstOrders[iOrderCount].iProductID;
                                // Quantity is the whole order quantity, while each detail's
                                // ReserveQty is the individual transaction line's quantity.
                                iReservation.Quantity = Convert.ToDecimal(lstOrders[iOrderCount].dQuantity);
                                iReservation.ReserveType = 2;
                                iReservation.InvTagId = 0;
                                ((Focus.Transactions.DataStructs.StockReservationList)(object)iReservation).StockList = new List<Focus.Transactions.DataStructs.StockReservationDetails>();

                                var stkRes = new Focus.Transactions.DataStructs.StockReservationDetails();
                                stkRes.DocumentId = lstOrders[iOrderCount].lstTransQty[i].iTransactionID;
                                stkRes.IsReserveOrRelease = false;
                                stkRes.ReserveQty = Convert.ToDecimal(lstOrders[iOrderCount].lstTransQty[i].iQty);
                                // Links the reserved stock to the production order body just
                                // inserted.
                                stkRes.FullFillTransId = iProductionOrderBodyId;
                                stkRes.InvTagId = 0;
                                ((Focus.Transactions.DataStructs.StockReservationList)(object)iReservation).StockList.Add(stkRes);

                                iReservation.ReqTransactionId = lstOrders[iOrderCount].lstTransQty[i].iTransactionID;

                                iReservation.iType = 11;

                                // Document type 4 follows the PDR path, which first creates
                                // document links; all other types are saved directly.
                                if (lstOrders[iOrderCount].lstTransQty[i].iDocumentType != 4)
                                {
                                    // A line document type of 0 reserves against PO; otherwise the
                                    // order-level iDocumentType picks INT for 1 and SO for
                                    // anything else.
                                    iReservation.ResDocType = lstOrders[iOrderCount].lstTransQty[i].iDocumentType == 0 ? Focus.Common.DataStructs.ResDocType.PO :
                                                              lstOrders[iOrderCount].iDocumentType == 1 ? Focus.Common.DataStructs.ResDocType.INT : Focus.Common.DataStructs.ResDocType.SO;

                                    // Saved inside the batch transaction; a false result rolls
                                    // back everything and returns null.
                                    bool bSaveStkRes = obj.SaveStockReservation(new Focus.Transactions.DataStructs.Reservations[] { iReservation },
                                                                                iCompanyId,
                                                                                ref database, ref trans, ref iWarehouseId, ref sLocation);
                                    if (!bSaveStkRes) { trans.Rollback(); return null; }
                                }
                                else
                                {
                                    iReservation.ResDocType = Focus.Common.DataStructs.ResDocType.PDR;

                                    // Starts false, so if the PDR link save does not succeed this
                                    // line is skipped with no reservation and no rollback.
                                    bool bSaveStkRes = false;
                                    List<IdNamepair> lstDocumentTranLink = new List<IdNamepair>();
                                    if (iReservation.ResDocType == Focus.Common.DataStructs.ResDocType.PDR)
                                        bSaveStkRes = SavePDRStockReservationLink(iReservation, iCompanyId, ref database,
                                                                                  ref trans, ref iWarehouseId, ref sLocation,
                                                                                  ref lstDocumentTranLink);
                                    if (bSaveStkRes)
                                    {
                                        // Each stock detail's DocumentId is replaced by the link
                                        // at the same index, so the link list needs at least as
                                        // many entries as StockList. ReqTransactionId ends up as
                                        // the last link's LID.
                                        for (int j = 0; j < ((Focus.Transactions.DataStructs.StockReservationList)(object)iReservation).StockList.Count; j++)
                                        {
                                            ((Focus.Transactions.DataStructs.StockReservationList)(object)iReservation).StockList[j].DocumentId =
                                                                lstDocumentTranLink[j].LID;
                                            iReservation.ReqTransactionId = lstDocumentTranLink[j].LID;
                                        }
                                        // Second save for the PDR path, now pointing at the linked
                                        // documents, in the same transaction.
                                        bSaveStkRes = obj.SaveStockReservation(new Focus.Transactions.DataStructs.Reservations[] { iReservation },
                                                                               iCompanyId, ref database, ref trans, ref iWarehouseId,
                                                                               ref sLocation);
                                        if (!bSaveStkRes) { trans.Rollback(); return null; }
                                    }
                                }

                            }


                            // Writes one ledger row per transaction line, with iReservType 1, the
                            // line's document type and id, and the body id as iReserveID.
                            for (int i = 0; i < lstOrders[iOrderCount].lstTransQty.Count; i++)
                            {
                                strMsg = string.Empty;
                                // Quantity is stored negated, so a line of 5 becomes -(5). The
                                // date is the production start date as an integer, warehouse is -1
                                // and location 0.
                                strMsg = string.Format(@" INSERT INTO mMRP_StkReserve{10}(iReservType,iDocumentType,iReserveBy,iReserveID,iProductID,fQuantity,iDate,iReserveType,bReservationType,iWareHouseID,iLocation,iReserveDate)        
		                        VALUES (1,{0},{1},{2},{3},-({4}),{5},{6},{7},{8},{9},{11})",
                                            lstOrders[iOrderCount].lstTransQty[i].iDocumentType,
                                            lstOrders[iOrderCount].lstTransQty[i].iTransactionID,
                                                iProductionOrderBodyId,
                                                  lstOrders[iOrderCount].iProductID,
                                                   lstOrders[iOrderCount].lstTransQty[i].iQty,
                                                   Date.DateToInt(new FDateTime(lstOrders[iOrderCount].iProductionStartDate, MRPGlobal.m_objCalType).DateTime),
                                                   iReserveType, iBitFlag, -1, 0, FConvert.GetSuffix(iCompanyId), GetDateCal());

                                cmd = database.GetSqlStringCommand(strMsg);
                                // A zero timeout lets the insert run without a time limit.
                                cmd.CommandTimeout = 0;
                                cmd.CommandType = CommandType.Text;

                                // Overwritten on every pass, so only the last insert of the last
                                // order that had lines reaches the commit check.
                                iStockReservationSaved = Convert.ToInt32(database.ExecuteNonQuery(cmd, trans));
                            }

                        }



                    }
                    // A batch where no order carried transaction quantities leaves this at 0 and
                    // is rolled back with a null result.
                    if (iStockReservationSaved > 0)
                    {
                        trans.Commit();
                        // Runs after commit on its own commands without the transaction, so its
                        // updates are not undone with the batch.
                        UpdateRoutingIdforPO(lstOrders, iCompanyId);
                        return lstOrders;
                    }
                    else
                    {
                        trans.Rollback();
                        return null;
                    }
                }
                catch (Exception exe)
                {
                    // Any exception undoes the batch; only the message is logged, and the caller
                    // gets null.
                    trans.Rollback();
                    strerrMsg = exe.Message;
                    FConvert.LogFile(strLogFile, exe.Message);
                    return null;
                }
                finally
                {
                    // Closes the connection through the last command if it is still open; the
                    // using block also disposes it.
                    if (cmd != null && cmd.Connection != null && cmd.Connection.State == ConnectionState.Open)
                        cmd.Connection.Close();
                }


        }
        /// <summary>
        /// For Updating RoutingId for PO
        /// </summary>
        private void UpdateRoutingIdforPO(List<MRPOrdersToRaise> lstOrders, int iCompanyId)
        {
            // Gets its own database object and runs outside MRPRaisePO's transaction, keyed on the
            // iMainProdId values filled in during raising.
            Database database = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbCommand cmd = null;
            string strErrMsg = string.Empty;
            for (int iCount = 0; iCount < lstOrders.Count; iCount++)
            {
                // Orders with no routing id (zero or less) are skipped.
                if (lstOrders[iCount].iRoutingId > 0)
                {
                    // Statements accumulate in strErrMsg, so each execution repeats all earlier
                    // updates: with three routed orders the commands run 1, 2 and 3 updates in
                    // turn.
                    strErrMsg = strErrMsg + "\n" + string.Format(@" update tMrp_ProdOrder{2} set iRoutingId =
                            {0}
                            where iProdOrderId ={1};", lstOrders[iCount].iRoutingId,
                                    lstOrders[iCount].iMainProdId,
                                      FConvert.GetSuffix(iCompanyId));

                    cmd = database.GetSqlStringCommand(strErrMsg);
                    cmd.CommandTimeout = 0;
                    // Runs without a transaction; each call commits on its own.
                    database.ExecuteNonQuery(cmd);
                }
            }

        }
        #endregion Methods
    }
}
