/*
 * Raises an MRP production order and supports the planning steps around it.
 * MRPRaiseProductionOrder opens one connection and one transaction. It runs a single SQL batch
 * that picks the next order id and order number and inserts the order header and its main-product
 * body row. It then copies BOM tag values onto the order, records the stock reservation when one
 * is given, raises the issue to production and links the production request. Helpers receive the
 * same Database and DbTransaction by ref, so their writes commit or roll back with the order. The
 * remaining methods recompute a due date from a parent order's start, explode a BOM and attach
 * default routings, and compute free stock per line.
 */
#region USING DIRECTIVES

using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;


using Focus.DatabaseFactory;

using Focus.Common.DataStructs;
using Focus.MRP.DataStructs;
using DravaTra.DataStructs;

using Focus.CoreMasters.BL;
using Focus.Masters.BL;
using Focus.QC.DataStructs;
using Focus.QC.BL;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;

#endregion

namespace DravaTra.BL
{
    #region MRPProcess CLASS
    public partial class MRPProcess
    {

        #region MRP Class Members

        /// <summary>
        /// This function is to create production order first and then create an entry to stock reservation table
        /// </summary>
        /// <param name="lstProductionOrder">production orders to raise</param>
        /// <param name="lstStockReservations">stock reservations of the production request</param> 
        /// <returns>id of the production order, -1 if it was not saved, 0 on error</returns>
        public long MRPRaiseProductionOrder(List<MRPProductionOrder> lstProductionOrder, List<MRPStockReservation> lstStockReservations, List<MRPIssueToProduction> lstIssueToProduction, ref string strProdOrderNo, int iCompanyID, int iLoginId, int iMRPType = 1)
        {
            // Only element 0 of lstProductionOrder and lstStockReservations is read. The result is
            // the new header id after commit, -1 when the transaction was rolled back by a failed
            // check, or 0 when an exception was caught and logged. An empty lstProductionOrder
            // throws inside the try, so it returns 0.
            DbTransaction sqlTran = null;
            DbConnection sqlConn = null;

            Database db;
            // The database is chosen per company, and the same company suffix is formatted into
            // every table name below.
            db = DatabaseWrapper.GetDatabase(iCompanyID);

            DbCommand sqlCmd = null;

            IDataReader dr;
            string strSql = string.Empty;
            string strProdOrderNoPrefix = string.Empty;
            // dbconnection and sqlConn are the same connection object, so the using block disposes
            // it even when a return happens inside the try.
            using (DbConnection dbconnection = sqlConn = db.CreateConnection())
            {
                try
                {
                    sqlConn.Open();
                    // The batch's number lookups also use READUNCOMMITTED hints, so rows written
                    // by other open transactions count when the next id and number are chosen.
                    sqlTran = sqlConn.BeginTransaction(IsolationLevel.ReadUncommitted);

                    // Both stay 0 if the batch returns no row. A 0 body id makes the commit check
                    // fail, which rolls back and returns -1.
                    long iId = 0; long iPOBodydId = 0;
                    MRPOrdersToRaise objOrderToRaise = new MRPOrdersToRaise();
                    // GetPOSeries gets only the main order id and product. It returns the series
                    // prefix and, through strBlockNo, the increment pattern that the batch uses
                    // for zero padding.
                    objOrderToRaise.iMainProdId = (long)lstProductionOrder[0].MainProdID;
                    objOrderToRaise.iProductID = lstProductionOrder[0].ProductID;
                    string strBlockNo = "";
                    strProdOrderNo = GetPOSeries(objOrderToRaise, false, 0, iCompanyID, ref strBlockNo);



                    // The id is one past the highest low 32 bits of iProdOrderId among rows whose
                    // id divided by 0xFFFFFFFF equals the company's iLocationId, so ids 1 to 7 at
                    // location 0 give 8. The new header's sRefOrderNo is copied from the row whose
                    // id is the passed MainProdID, and stays empty when no such row exists.
                    strSql = string.Format(@" declare   @ID AS BIGINT=0 , @ProductionOrderNo AS VARCHAR(50), @PONO VARCHAR(50) = @POSeries,  @ProductionOrderBodyID INT=0 
	                                    IF @ID=0      
	                                    BEGIN   
							                DECLARE @iYearId INT = 0
							                DECLARE @refOrderNo VARCHAR(max) = ''
                                            declare @IncrementDefault varchar(20)=@IncrementSeries
                                            declare @IncrementGeneratedVal nvarchar(10)=''
							                DECLARE  @iLocation  INT  = 0,@iProdOrderId BIGINT = 0
							                SELECT @iLocation = iLocationId FROM mCore_Company
							                SELECT @iProdOrderId = ISNULL(MAX(iProdOrderId & 0xffffffff), 0) + 1 FROM tMrp_ProdOrder{0}
							                WHERE (iProdOrderId / 0xFFFFFFFF) =  @iLocation 

							                SET @ID=@iProdOrderId

		                                    DECLARE @Flag BIT,@StrQuery VARCHAR(max) = ''
		                                    SET @Flag=1

							                IF ltrim(isnull(@PONO,''))=''
							                BEGIN
								                SET @ProductionOrderNo='PO'
							                END
							                ELSE
							                BEGIN
								                SET @ProductionOrderNo = @PONO
							                End 
							
							                SELECT TOP 1 @ProductionOrderNo= sProdOrderNo  FROM (
				                            SELECT TOP 1 1 AS IncId,substring(sProdOrderNo,1,len(@ProductionOrderNo))+ 
				                            CAST( max(Convert(int,substring(sProdOrderNo,len(@ProductionOrderNo)+1, len(sProdOrderNo))))+1 AS VARCHAR(50)) sProdOrderNo
				                            FROM tMrp_ProdOrder{0} WITH (READUNCOMMITTED) WHERE  substring(sProdOrderNo,1,len(@ProductionOrderNo)) = @ProductionOrderNo
				                            --and LEN(ProductionOrderNo )<=len(@ProductionOrderNo)+2 
				                            and LEN(sProdOrderNo )<=len(@ProductionOrderNo)+LEN(sProdOrderNo )
				                            and sProdOrderNo not like ( @ProductionOrderNo +'%-%')
				                            and (ISNUMERIC( substring(sProdOrderNo,len( @ProductionOrderNo)+1,len(sProdOrderNo))))=1
				                            GROUP  BY substring(sProdOrderNo,1,len(@ProductionOrderNo))
				                            UNION all
				                            SELECT 2,@ProductionOrderNo +'1'
				                            ) A ORDER BY IncId ASC
		                                    WHILE @Flag=1
		                                    BEGIN

                                            --added for POseries Generation Based on no of Inc Value 
                                                    declare @TempInc varchar(10)=''
						                            set @IncrementGeneratedVal=SUBSTRING(@ProductionOrderNo,len(@PONO)+1,len(@ProductionOrderNo)- len(@PONO))
							                        set @TempInc='1'+SUBSTRING(@IncrementDefault,2,len(@IncrementDefault))
							                        if (len( @IncrementDefault)>1 and convert(int, @IncrementGeneratedVal)<convert(int,@TempInc))
							                        BEGIN
								                        declare @PostFixOrder varchar(50)
								                        set @PostFixOrder=SUBSTRING(@ProductionOrderNo,len(@ProductionOrderNo)+1,len(@ProductionOrderNo))
								                            if(len(@IncrementDefault)> len( @PostFixOrder))
								                            BEGIN
									                            set @PostFixOrder = CONVERT(int, '1'+ convert(varchar(10),@IncrementDefault))+convert(int, @IncrementGeneratedVal)
									                            set @PostFixOrder=SUBSTRING(@PostFixOrder,2,len(@PostFixOrder))
								                            END
							                        set @ProductionOrderNo=@PONO+CONVERT(varchar(100),@PostFixOrder)
							                        END
                                            --End for POseries Generation Based on no of Inc Value 

								                IF EXISTS (SELECT * FROM tMrp_ProdOrder{0} WITH (READUNCOMMITTED) WHERE sProdOrderNo = @ProductionOrderNo)
			                                    BEGIN
				                                    SET @ProductionOrderNo='PO'
				                                 SELECT TOP 1 @ProductionOrderNo= sProdOrderNo FROM (
                                                    SELECT TOP 1 1 AS IncId,substring(sProdOrderNo,1,len(@ProductionOrderNo))+ 
                                                    CAST( max(Convert(INT,substring(sProdOrderNo,len(@ProductionOrderNo)+1, len(sProdOrderNo))))+1 AS VARCHAR(50)) sProdOrderNo
                                                    FROM tMrp_ProdOrder{0} WITH (READUNCOMMITTED) WHERE  substring(sProdOrderNo,1,len(@ProductionOrderNo)) = @ProductionOrderNo
                                                    and LEN(sProdOrderNo )<=len(@ProductionOrderNo)+LEN(sProdOrderNo )
                                                    and sProdOrderNo not like ( @ProductionOrderNo +'%-%')
                                                    and (ISNUMERIC( substring(sProdOrderNo,len( @ProductionOrderNo)+1,len(sProdOrderNo))))=1
                                                    GROUP  BY substring(sProdOrderNo,1,len(@ProductionOrderNo))
                                                    UNION all
                                                    SELECT 2,@ProductionOrderNo +'1'
                                                    ) A ORDER BY IncId ASC
				                                    IF Not EXISTS (SELECT * FROM tMrp_ProdOrder{0} WITH (READUNCOMMITTED) WHERE sProdOrderNo = @ProductionOrderNo)
						                                SET @Flag=0
			                                    END
			                                    ELSE	
			                                    BEGIN
				                                    SET @Flag=0

			                                    END
		                                    END  
							                    DECLARE @iProductionIncharge INT =0
							                    DECLARE @iProcurementIncharge INT=0
								                DECLARE @iMainProdId BIGINT= 0
								                SELECT @iMainProdId = iProdOrderId FROM tMrp_ProdOrder{0} WITH (READUNCOMMITTED) WHERE iProdOrderId = (Select iMainProdId From tMrp_ProdOrder{0} WITH(READUNCOMMITTED) WHERE iProdOrderId =@ID)
								                SELECT @refOrderNo=sRefOrderNo FROM  tMrp_ProdOrder{0} WHERE iProdOrderId={10}

								                INSERT INTO tMrp_ProdOrder{0} 
								                (iProdOrderId,sProdOrderNo,sRefOrderNo,iType,fScrapQuantity,iDate,iStartDate,iEndDate,iDueDate,iSchedulingType,iPriority,iMRPController
								                ,iStockType,bCapacityRequirmentCheck,bConsiderBreak,bAutoSchedule,sRemarks,iOrderStatus,iMainProdId,iScheduleId,iRoutingId,bPosted,bCancelled
								                ,iVaraintId,bBackFlush,bMRPDone,iPDRID,bTrial,bSuspended,bOutSource,iVendorId,bRollBack,iWareHouseId,iActualStartDate,iActualEndDate,sBatchNo
								                ,iRecievingWarehouseId,iCreatedDate,iCreatedTime,iModifiedDate,iModifiedTime,bModifiedDiffLoc,iSyncReceivedDate,iEditingLocation,iIssueType,iMPRProdOrderNo,iCreatedBy,bMRPOrder,iMRPType) 

								                VALUES (@iProdOrderId,@ProductionOrderNo,@refOrderNo,{1},{3},{26},{4},{5},
								                {6},{7},{8},0,0,0,0,0,'',{9},{10},{11},{12},0,0,{13},{14},{15},{16},0,0,
								               {17},{18},0,{19},{4},{5},'',{19},{23},{24},0,
								                0,0,null,@iLocation,0,@iProdOrderId,{25},1,{27})
								                INSERT INTO tMrp_ProdOrderBody{0} 
								                (iProdOrderId,iItem,iUnit,fQuantity,fQtyProduced,fSafetyStockQty,bMainProduct,sRemarks,iConvertedFlag,iPurchaseTypeId,fQCRejectedQty,fQCConsumeQty
								                ,fTolerancePerc,fActualRaisedQty) 
								                VALUES(@iProdOrderId,{20},0,{2},0,{21},1,'',0,0,0,0,0,{2})
								                SET @ProductionOrderBodyID=@@Identity

								                select @ID Id,@ProductionOrderBodyID POBodydId,@ProductionOrderNo PONO
	                                    END      
                                        ",
                                        FConvert.GetSuffix(iCompanyID),
                                        lstProductionOrder[0].Type,
                                        lstProductionOrder[0].PenQuantity,
                                        lstProductionOrder[0].ScrapQuantity,
                                        new FDateTime(lstProductionOrder[0].OrderStartDt, MRPGlobal.m_objCalType).Value,
                                        new FDateTime(lstProductionOrder[0].OrderEndDt, MRPGlobal.m_objCalType).Value,
                                        Date.DateToInt(lstProductionOrder[0].DueDate), Convert.ToInt32(lstProductionOrder[0].SchedulingType),
                                        lstProductionOrder[0].Priority, Convert.ToInt32(lstProductionOrder[0].OrderStatus), lstProductionOrder[0].MainProdID,
                                        lstProductionOrder[0].iScheduleId, lstProductionOrder[0].iRoutingID, lstProductionOrder[0].VariantID, lstProductionOrder[0].BackFlush ? 1 : 0, lstProductionOrder[0].MRPDone,
                                        lstProductionOrder[0].PDRID, lstProductionOrder[0].OutSource ? 1 : 0, Convert.ToInt32(lstProductionOrder[0].VendorID),
                                        lstProductionOrder[0].WarehouseID, lstProductionOrder[0].ProductID, Convert.ToDecimal(lstProductionOrder[0].SafetyStockQty),
                                        strProdOrderNo, new Date().GetToday(MRPGlobal.m_objCalType).Value, (int)Time.Now, iLoginId,
                                        Date.DateToInt(lstProductionOrder[0].Date), iMRPType, strBlockNo
                                        );

                    // Only the table suffix and the scalar order fields are formatted into the
                    // text. The series prefix and the increment pattern go in as parameters.
                    sqlCmd = db.GetSqlStringCommand(strSql);
                    // A timeout of 0 lets the batch run without a time limit.
                    sqlCmd.CommandTimeout = 0;
                    sqlCmd.CommandType = CommandType.Text;
                    // A blank @POSeries falls back to 'PO'. The next number is the prefix plus one
                    // more than the highest numeric suffix among numbers that start with the
                    // prefix and contain no hyphen, so PO7 and PO12 give PO13, and no match gives
                    // the prefix plus '1'. If that number already exists, the prefix becomes 'PO'
                    // and the next 'PO' number is taken. The loop stops once the candidate is
                    // absent from the table.
                    db.AddInParameter(sqlCmd, "@POSeries", DbType.String, strProdOrderNo ?? string.Empty);
                    // When @IncrementSeries is longer than one character and the generated suffix
                    // is below '1' followed by the pattern's remaining characters, the suffix is
                    // padded. With pattern '0001' and suffix 13, the limit is 1001. The batch
                    // computes 10001 + 13 = 10014 and drops the leading digit, giving '0014', so
                    // the number becomes prefix plus '0014'.
                    db.AddInParameter(sqlCmd, "@IncrementSeries", DbType.String, strBlockNo ?? string.Empty);

                    // The header stores start and end dates also as the actual dates, stores the
                    // warehouse also as the receiving warehouse, and is flagged bMRPOrder=1. The
                    // body row is marked as the main product, with PenQuantity as both fQuantity
                    // and fActualRaisedQty. The batch returns the id, the body identity from
                    // @@Identity and the final number.
                    dr = db.ExecuteReader(sqlCmd, sqlTran);



                    // strProdOrderNo is overwritten with the number actually stored, so the caller
                    // gets the final number rather than the series prefix GetPOSeries returned.
                    if (dr.Read())
                    {
                        iId = Convert.ToInt64(dr["Id"]);
                        iPOBodydId = Convert.ToInt64(dr["POBodydId"]);
                        strProdOrderNo = Convert.ToString(dr["PONO"]);
                    }
                    // The reader must be closed before the next command runs on the same
                    // connection and transaction.
                    dr.Close();


                    // Copies iTagId and iTagValue from the BOM header of the order's variant onto
                    // the new order. Nothing changes when the variant has no BOM header row.
                    strSql = string.Format(@"update prod set iTagFilterId=h.iTagId ,iTagFilterValue=h.iTagValue
                                                    from tMrp_ProdOrder{0} prod 
                                                    inner join  mMRP_BomVariantHeader V  on prod.iVaraintId=v.iVariantId
                                                    inner join mMRP_BomHeader H on H.iBomId=V.iBomId 
                                                    where v.iVariantId ={1} and iProdOrderId={2}", FConvert.GetSuffix(iCompanyID), lstProductionOrder[0].VariantID, iId);
                    sqlCmd = db.GetSqlStringCommand(strSql);
                    sqlCmd.CommandType = CommandType.Text;
                    db.ExecuteNonQuery(sqlCmd, sqlTran);

                    strSql = string.Empty;


                    // Decides, together with the body id, whether the transaction commits.
                    bool RaiseIssue;
                    //****************************************Insert Stock Reservation Entries***************************************//
                    if (lstStockReservations.Count > 0)
                    {
                        // Setting iReserveID to the body id makes the mMRP_StkReserve row below
                        // point at the new production order line.
                        lstStockReservations[0].iReserveID = iPOBodydId; //For production order
                        Focus.Transactions.BL.Transactions objStockReserve = new Focus.Transactions.BL.Transactions();
                        int iErrorRow = 0;
                        string strErrMGs = string.Empty;
                        // A single reservation is built for the produced product. Its total is the
                        // order's pending quantity, while its one detail line carries the
                        // reservation's own quantity.
                        Reservations[] objReservations = new Reservations[1];
                        objReservations[0] = new StockReservationList();
                        objReservations[0].ProductId = lstProductionOrder[0].ProductID;
                        objReservations[0].Quantity = (decimal)lstProductionOrder[0].PenQuantity;
                        objReservations[0].ReserveType = 2;
                        objReservations[0].InvTagId = 0;
                        ((StockReservationList)objReservations[0]).StockList = new List<StockReservationDetails>();
                        StockReservationDetails objStockReserveDetails = new StockReservationDetails();
                        objStockReserveDetails.DocumentId = lstStockReservations[0].iReserveBy;
                        objStockReserveDetails.IsReserveOrRelease = false;
                        objStockReserveDetails.ReserveQty = (decimal)lstStockReservations[0].dQuantity;
                        objStockReserveDetails.InvTagId = 0;
                        // FullFillTransId ties the reservation detail to the new body row.
                        objStockReserveDetails.FullFillTransId = iPOBodydId;
                        objReservations[0].iType = 11;
                        ((StockReservationList)objReservations[0]).StockList.Add(objStockReserveDetails);
                        objReservations[0].ReqTransactionId = lstStockReservations[0].iReserveBy;

                        objReservations[0].ResDocType = ResDocType.ProductionReservation;
                        bool invok = false;
                        List<IdNamepair> dslLineLIDs = new List<IdNamepair>();
                        if (objReservations[0].ResDocType == ResDocType.ProductionReservation)
                        {
                            // SavePDRStockReservationLink fills dslLineLIDs with line ids. When it
                            // returns false, SaveStockReservation is skipped, but the
                            // mMRP_StkReserve insert still runs.
                            invok = SavePDRStockReservationLink(objReservations[0], iCompanyID, ref db, ref sqlTran, ref iErrorRow, ref strErrMGs, ref dslLineLIDs);

                        }
                        if (invok)
                        {
                            // Each detail's DocumentId is replaced by the line id at the same
                            // index, so dslLineLIDs needs at least as many entries as StockList,
                            // which holds one here. ReqTransactionId ends as the last line id.
                            for (int i = 0; i < ((StockReservationList)objReservations[0]).StockList.Count; i++)
                            {
                                ((StockReservationList)objReservations[0]).StockList[i].DocumentId = dslLineLIDs[i].LID;
                                objReservations[0].ReqTransactionId = dslLineLIDs[i].LID;
                            }
                            // A failed reservation rolls the order back.
                            bool ok = objStockReserve.SaveStockReservation(objReservations, iCompanyID, ref db, ref sqlTran, ref iErrorRow, ref strErrMGs);
                            // A failed save exits here with -1 before the issue to production is
                            // raised.
                            if (!ok) { sqlTran.Rollback(); return -1; }
                        }
                        // The quantity is stored negated, so a dQuantity of 25 is written as -25.
                        // iLocation is fixed at 0, and iReserveDate comes from GetDateCal.
                        strSql = string.Format(@"INSERT INTO mMRP_StkReserve{0}(iReservType,iDocumentType,iReserveBy,iReserveID,iProductID,fQuantity,iDate,iReserveType,bReservationType,
                        iWareHouseID,iLocation,iReserveDate)        
		                VALUES ({1},{2},{3},{4},{5},-({6}),{7},{8},{9},{10},0,{11})", FConvert.GetSuffix(iCompanyID), lstStockReservations[0].iReserveType,
                                             lstStockReservations[0].iDocumentType, lstStockReservations[0].iReserveBy,
                                             Convert.ToInt32(lstStockReservations[0].iReserveID), lstStockReservations[0].iProductID,
                                             Convert.ToDecimal(lstStockReservations[0].dQuantity), lstStockReservations[0].iDate,
                                             lstStockReservations[0].iReserveType, lstStockReservations[0].iReservationType,
                                             lstStockReservations[0].iWarehouseID, GetDateCal());
                        sqlCmd = db.GetSqlStringCommand(strSql);
                        sqlCmd.CommandTimeout = 0;
                        sqlCmd.CommandType = CommandType.Text;
                        int iRowsAffect = Convert.ToInt32(db.ExecuteNonQuery(sqlCmd, sqlTran));
                        // ***************************************************Raise Issue To Production***************************************//

                    }



                    // The issue to production is raised whether or not reservations exist. Next,
                    // UpdatePDRProdOrderId runs only when a reservation exists, because && stops
                    // at a zero count; it links the request in iReserveBy to the new order id.
                    RaiseIssue = MRPRaiseIssueToProduction(lstIssueToProduction, ref db, ref sqlTran, iCompanyID);

                    // ***************************************************update PDRProductionId on production request  ***************************************//
                    bool POUpdateID = lstStockReservations.Count > 0 && UpdatePDRProdOrderId(iId, lstStockReservations[0].iReserveBy, ref db, ref sqlTran, iCompanyID);

                    // The transaction commits only with a positive body id and a successful issue.
                    // For example, body id 42 with RaiseIssue true commits and returns the id,
                    // while either failing rolls back and returns -1.
                    if (iPOBodydId > 0 & RaiseIssue)
                    {
                        sqlTran.Commit();
                    }
                    else
                    {
                        sqlTran.Rollback();
                        return -1;
                    }

                    // The number itself reaches the caller through the ref parameter, not through
                    // this return value.
                    return iId;
                }
                catch (SqlException sqlex)
                {
                    // SQL errors roll back all of this method's writes, log the message and return
                    // 0, which tells them apart from the -1 of a failed check.
                    sqlTran.Rollback();
                    string errorMessage = sqlex.Message;
                    FConvert.LogFile(strLogFile, sqlex.Message);
                    return 0;
                }
                catch (Exception excep)
                {
                    // Covers every other failure, such as indexing element 0 of an empty list,
                    // with the same rollback and 0 result.
                    sqlTran.Rollback();
                    string errorMessage = excep.Message;
                    FConvert.LogFile(strLogFile, excep.Message);
                    return 0;
                }
                finally
                {
                    // Closes the connection before the using block disposes it.
                    sqlConn.Close();
                    // sqlCmd is still null when the failure happens before the first command is
                    // built, so it is only closed when it exists and has a connection.
                    if (sqlCmd != null && sqlCmd.Connection != null && sqlCmd.Connection.State == ConnectionState.Open)
                        sqlCmd.Connection.Close();
                }

            }

        }

        /// <summary>
        /// This function is to update the due date of a production order from the start date of its parent production order less the production lead time
        /// </summary>
        /// <param name="db">Database</param>
        /// <param name="Trans">DbTransaction</param>
        /// <param name="sqlCmd">DbCommand</param>
        /// <param name="ID">long</param>
        /// <param name="iCompanyID">int</param>
        private void UpdateDuedateForChildProductionOrder(ref Database db, ref DbTransaction Trans, DbCommand sqlCmd, long ID, int iCompanyID)
        {

            // Any exception is swallowed, so a failed lookup or update leaves the due date
            // unchanged without a signal. The sqlCmd argument is only reused as a local variable.
            try
            {
                // Reads the production lead time, start date and scheduling type of the
                // main-product line for orders that appear as iMainProdId in the hierarchy of ID.
                // The lead time comes from the product's replenishment detail row 0.
                string sqlSelect = string.Format(@"select isnull(sProductionLeadTime,0) sProductionLeadTime ,  iStartDate,iSchedulingType from tMrp_ProdOrder{0} 
                                inner join tMrp_ProdOrderBody{0} on tMrp_ProdOrder{0}.iProdOrderId=tMrp_ProdOrderBody{0}.iProdOrderId and bMainProduct=1
                                inner join muCore_Product on tMrp_ProdOrderBody{0}.iItem=muCore_Product.iMasterId
								inner join muCore_Product_Replenishment on muCore_Product_Replenishment.iMasterId=muCore_Product.iMasterId
								inner join muCore_Product_Replenishment_Details on muCore_Product_Replenishment_Details.iMasterId=muCore_Product_Replenishment.iMasterId and iRowIndex=0
                                where 
                                tMrp_ProdOrder{0}.iProdOrderId  in (select iMainProdId from dbo.fnMR_GetCompleteProductionOrderHierarchy{0}({1}) where Master_Id={1} )", FConvert.GetSuffix(iCompanyID), ID);
                sqlCmd = db.GetSqlStringCommand(sqlSelect);

                sqlCmd.CommandTimeout = 0;
                sqlCmd.CommandType = CommandType.Text;
                IDataReader dr = db.ExecuteReader(sqlCmd, Trans);
                long iStartDate = 0;
                int iProductionLeadTime = 0;
                int iSchedulingType = 0;
                // Only the first row is used if the hierarchy yields several.
                if (dr.Read())
                {
                    iProductionLeadTime = Convert.ToInt32(dr[0]);
                    iStartDate = Convert.ToInt64(dr[1]);
                    iSchedulingType = Convert.ToInt32(dr[2]);
                }
                dr.Close();
                // The due date changes only when a start date is known and the scheduling type is
                // 1.
                if (iStartDate > 0 && iSchedulingType == 1)
                {

                    FDateTime objical = new FDateTime(Convert.ToInt64(iStartDate), MRPGlobal.m_objCalType);
                    // The lead time is subtracted in days, so a lead time of 3 puts the due date
                    // three days before the parent's start.
                    objical = objical.Add(-iProductionLeadTime, AddDateTime.Days);
                    // The calendar value is converted to the int date form stored in iDueDate.
                    int idate = objical.LongToInt(objical.Value);
                    sqlSelect = string.Format("update tMrp_ProdOrder{0} set iDueDate={1} where iProdOrderId={2}", FConvert.GetSuffix(iCompanyID), idate, ID);
                    sqlCmd = db.GetSqlStringCommand(sqlSelect);
                    sqlCmd.CommandTimeout = 0;
                    sqlCmd.CommandType = CommandType.Text;
                    db.ExecuteNonQuery(sqlCmd, Trans);
                }
            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// This function is to MRP  validaiton and explod the BOM with Alternative
        /// </summary>
        /// <param name="iProductID">ProductID</param>
        /// <param name="iVariantID">VariantID</param>
        /// <param name="iQty">Qty</param>
        /// <param name="AlternateFlag">Alternate</param>
        /// <param name="iParentId">iParentId</param>
        /// <param name="iChildId">iChildId</param>
        /// <param name="dtBOMDate">Date</param>
        /// <param name="iCompanyID">iCompanyID</param>
        /// <returns>List<MRPExplodeBOM></returns>
        public List<MRPExplodeBOM> MRPGetBOMExplodedWithAlternative(long iProductID, long iVariantID, double iQty,
            double dActualQty, long iLevel, bool AlternateFlag, int iParentId, int iChildId, int dtBOMDate, bool blnConsiderDate, bool bTrial, int iCompanyID, bool bAllowToSelectOutputItemAsInputBomProduct = false)
        {

            // Failures are logged, not thrown. If the explosion itself throws, the caller gets the
            // empty list created below. If a routing lookup throws, the caller gets the rows as
            // filled so far.
            Database db;
            IDataReader dr = null;
            DbCommand sqlCmd = null;
            List<MRPExplodeBOM> lstExplodeBOM = new List<MRPExplodeBOM>();
            List<MRPExplodeBOM> lstExplodeBOMExcuted = new List<MRPExplodeBOM>();
            try
            {
                db = DatabaseWrapper.GetDatabase(iCompanyID);
                // Only the product, variant, actual quantity, trial flag as 0/1, company and
                // output-item flag reach the explosion, and ids and quantity are narrowed to int
                // and decimal.
                lstExplodeBOMExcuted = GetBOMExplodedData((int)iProductID, (int)iVariantID, (decimal)dActualQty, Convert.ToInt32(bTrial), iCompanyID, bAllowToSelectOutputItemAsInputBomProduct);
                for (int i = 0; i < lstExplodeBOMExcuted.Count; i++)
                {
                    // Rows without a variant keep whatever routing id the explosion gave them.
                    if (lstExplodeBOMExcuted[i].iVariantId > 0)
                    {
                        // Picks the highest routing id marked bSetAsDefault for the variant, or 0
                        // when none exists.
                        string strsql = string.Format(@"select isnull(max( iRoutingId),0) iRoutingId from mMRP_RoutingHeader
                                                inner join mMRP_BomVariantHeader on mMRP_RoutingHeader.iBomId=mMRP_BomVariantHeader.iVariantId
                                                inner join mMRP_BomHeader on  mMRP_BomVariantHeader.iBomId=mMRP_BomHeader.iBomId and mMRP_RoutingHeader.bSetAsDefault=1
                                                where mMRP_BomVariantHeader.iVariantId={0}", lstExplodeBOMExcuted[i].iVariantId);

                        sqlCmd = db.GetSqlStringCommand(strsql);
                        sqlCmd.CommandTimeout = 0;
                        sqlCmd.CommandType = CommandType.Text;
                        // The lookup runs outside any transaction on its own connection.
                        int iRoutingID = Convert.ToInt32(db.ExecuteScalar(sqlCmd));
                        lstExplodeBOMExcuted[i].iRoutingId = iRoutingID;
                    }
                }


            }
            catch (Exception e)
            {
                FConvert.LogFile(strLogFile, e.Message);
            }
            finally
            {
            }
            return lstExplodeBOMExcuted;
        }


        /// <summary>
        /// Overwrites dQuantity on each element of the list it receives and returns that same list.
        /// </summary>
        public List<StockStruct> GetAvalableStockToReserve(List<StockStruct> lstStockStruct, int iCompanyId)
        {
            Focus.Transactions.BL.Transactions objStockReserve = new Focus.Transactions.BL.Transactions();
            for (int i = 0; i < lstStockStruct.Count; i++)
            {
                decimal dQuantity = 0.000m;//out 
                decimal dStockRate = 0.00m;//out 
                decimal dBaseRate = 0.00m;//out 

                // GetStock writes the on-hand quantity into dQuantity. The stock and base rates it
                // also returns are not kept.
                objStockReserve.GetStock(lstStockStruct[i].iProductId, lstStockStruct[i].iDate, ref dQuantity,
                       ref dStockRate, false, lstStockStruct[i].iWareHouseId, lstStockStruct[i].iDepId,
                       ref dBaseRate, 0, 0, lstStockStruct[i].iBatchId, iCompanyId, lstStockStruct[i].iUseId, null, true, false);
                // Reserved quantity is looked up for the same product, date, warehouse and use id.
                decimal dReserved = objStockReserve.GetReservedQty(lstStockStruct[i].iProductId, lstStockStruct[i].iDate, lstStockStruct[i].iWareHouseId, iCompanyId, lstStockStruct[i].iUseId, 0);
                // Free stock is on-hand minus reserved, so 100 minus 30 gives 70. The value is not
                // clamped and goes negative when reservations exceed stock.
                dQuantity = dQuantity - dReserved;
                lstStockStruct[i].dQuantity = dQuantity;

            }
            return lstStockStruct;
        }

        #endregion


#endregion
    }
}
