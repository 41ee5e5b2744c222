/*
 * Loads and saves quality-control records for one company database: quantity breakup documents
 * with their test results, machine breakdown entries, requisition field settings and voucher extra
 * fields. It also builds the SQL text that works out the next running order number. Each public
 * method gets its own `Database` from `DatabaseWrapper` for the given company id and builds its
 * SQL as text. Table names get a suffix either from the private `GetSuffix` helper (based on the
 * year id) or from `FConvert.GetSuffix`, and the two are not interchangeable. The methods share no
 * instance state. Several of them catch every exception and return a default value (0, an empty
 * object, an empty list, `""` or `null`), so callers cannot tell a failure from an empty result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.QC.DataStructs;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.OleDb;
using System.Data.SqlTypes;
using System.Data.Common;
using Focus.CoreTransaction.DataStructs;
using DravaTra.DataStructs;
using Focus.Masters.DataStructs;
using Focus.RD.DataStructs;

namespace Focus.QC.BL
{
    public partial class QualityControlBL
    {
        /// <summary>
        /// Returns a two-element array: element 0 is a `QuantityBreakUpData` and element 1 is a
        /// `TotalCheckTestsData`, so callers must cast by position. The first batch reads the
        /// breakup document by number. The second batch uses the requisition and product ids found
        /// in the first batch to read the test results. There is no try/catch here, so database or
        /// conversion errors reach the caller.
        /// </summary>
        public object[] LoadQuantityBreakUpData(string sDocNo, int iCompanyId, int iEmployeeId = 0)
        {
            DbConnection DBConnection = null;
            IDataReader dataReader = null;
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            QuantityBreakUpData objbreakupdata = new QuantityBreakUpData();
            TotalCheckTestsData objtotalchecktestsdata = new TotalCheckTestsData();
            DbCommand objCommand = null;
            object[] Obj = new object[2];
            // These locals carry the requisition header id and product id from the first batch
            // into the second. If no header row matches, both stay 0 and the second batch runs
            // with 0 for both.
            long ReqHeaderId = (long)0;
            int iProductId = 0;
            string SufixCompanyId = FConvert.GetSuffix(iCompanyId);
            using (DBConnection = db.CreateConnection())
            {
                DBConnection.Open();
                // This batch returns three result sets: the breakup header, its piece rows and its
                // reason split rows, all matched on the document number. The `{0}` argument is not
                // referenced. When iEmployeeId is above 0, only headers whose requisition has a
                // body row allotted to that employee pass. When it is 0, the CASE compares
                // `iAllotedTo` with itself, which always holds because `isnull` makes the column
                // non-null. The filter sits on the left-joined column, so a header with no
                // requisition body row returns nothing.
                string sqlCommand = string.Format(string.Format(@"declare  @sDocNo varchar(30)=@DocNo
                                                select top 1 iBreakUpId,sDocNo,Breakup.iReqHeaderId,Breakup.iProductId,Breakup.iDate,fQuantity,fPassedQuantity,fFailedQuantity,iPassedWareHouse,iFailedWareHouse,isnull(bRMA,0) bRMA,iApprovedBy
                                                ,isnull(ReqHeader.bClose,0) bClose,Breakup.iAuthStatus
                                                from tQC_QuantityBreakupHeader{1} Breakup
                                                inner join tQC_RequisitionHeader{2} ReqHeader on  ReqHeader.iReqHeaderId=Breakup.iReqHeaderId                                                
                                                left  join (select isnull( iAllotedTo,0) iAllotedTo,iReqHeaderId  from tQC_RequisitionBody{3}
                                                group by iAllotedTo,iReqHeaderId) ReqBodyUser on ReqBodyUser.iReqHeaderId=Breakup.iReqHeaderId
                                                where sDocNo=@sDocNo  and ReqBodyUser.iAllotedTo= Case when {4} > 0 then {5} else  ReqBodyUser.iAllotedTo end

                                                select iBodyId,iHeaderId,sPieceNumber,iResult from tQC_QuantityBreakupBody{6}
                                                where iHeaderId in (select iBreakUpId from tQC_QuantityBreakupHeader{7} where sDocNo=@sDocNo)

                                                select  id,iHeaderId,iReasonId,dSplitQuantity,sRMA,isnull(iWarehouse,0) iWarehouse from tQC_QuantityBreakupReasons{8}
                                                where iHeaderId in (select iBreakUpId from tQC_QuantityBreakupHeader{9} where sDocNo=@sDocNo)
                                                ", sDocNo, GetSuffix(iCompanyId), GetSuffix(iCompanyId), GetSuffix(iCompanyId),
                                                     iEmployeeId, iEmployeeId, GetSuffix(iCompanyId), GetSuffix(iCompanyId), GetSuffix(iCompanyId), GetSuffix(iCompanyId)));

                objCommand = db.GetSqlStringCommand(sqlCommand);
                objCommand.CommandTimeout = 0;
                // A null document number is sent as an empty string rather than as a database
                // null.
                db.AddInParameter(objCommand, "@DocNo", DbType.String, sDocNo ?? string.Empty);
                dataReader = db.ExecuteReader(objCommand);
                // `top 1` means this loop runs at most once. With no matching row,
                // `objbreakupdata` keeps its default field values.
                while (dataReader.Read())
                {
                    objbreakupdata.iBreakUpId = Convert.ToInt64(dataReader["iBreakUpId"]);
                    objbreakupdata.sDocNo = Convert.ToString(dataReader["sDocNo"]);
                    objbreakupdata.iReqHeaderId = Convert.ToInt32(dataReader["iReqHeaderId"]);
                    // The id is read with `Convert.ToInt32` and widened to long, so a stored value
                    // beyond the int range throws here.
                    ReqHeaderId = Convert.ToInt32(dataReader["iReqHeaderId"]);
                    objbreakupdata.iProductId = Convert.ToInt32(dataReader["iProductId"]);
                    iProductId = Convert.ToInt32(dataReader["iProductId"]);
                    objbreakupdata.iDate = Convert.ToInt32(dataReader["iDate"]);
                    objbreakupdata.fQuantity = Convert.ToDecimal(dataReader["fQuantity"]);
                    objbreakupdata.fPassedQuantity = Convert.ToDecimal(dataReader["fPassedQuantity"]);
                    objbreakupdata.fFailedQuantity = Convert.ToDecimal(dataReader["fFailedQuantity"]);
                    objbreakupdata.iPassedWareHouse = Convert.ToInt32(dataReader["iPassedWareHouse"]);
                    objbreakupdata.iFailedWareHouse = Convert.ToInt32(dataReader["iFailedWareHouse"]);
                    objbreakupdata.bRMA = Convert.ToBoolean(dataReader["bRMA"]);
                    objbreakupdata.iApprovedBy = Convert.ToInt32(dataReader["iApprovedBy"]);
                    objbreakupdata.bClose = Convert.ToBoolean(dataReader["bClose"]);
                    // Extra-field values are fetched once per header row with the fixed selectors
                    // 11, 14 and 9. The test-definition extras are keyed by the breakup id, not by
                    // a test definition id.
                    objbreakupdata.arrReqHeaderExtra = GetExtraFieldsData(11, objbreakupdata.iReqHeaderId, true, iCompanyId).ToArray();
                    objbreakupdata.arrQuantityBreakupHeaderExtra = GetExtraFieldsData(14, objbreakupdata.iBreakUpId, true, iCompanyId).ToArray();
                    objbreakupdata.arrTestDefHeaderExtra = GetExtraFieldsData(9, objbreakupdata.iBreakUpId, true, iCompanyId).ToArray();
                    objbreakupdata.iAuthStatus = Convert.ToInt32(dataReader["iAuthStatus"]);
                }
                // Each list is assigned only when its result set exists. If `NextResult` returns
                // false, the property keeps whatever value the data object was created with.
                if (dataReader.NextResult())
                {
                    List<QuantityBreakUpBody> List_QuantityBreakUpBody = new List<QuantityBreakUpBody>();
                    while (dataReader.Read())
                    {
                        QuantityBreakUpBody objQuantityBreakupBody = new QuantityBreakUpBody();
                        objQuantityBreakupBody.iHeaderId = Convert.ToInt32(dataReader["iHeaderId"]);
                        objQuantityBreakupBody.sPieceNumber = Convert.ToString(dataReader["sPieceNumber"]);
                        // `Convert.ToByte` throws `OverflowException` for result codes outside
                        // 0–255. `iBodyId` is selected but not copied.
                        objQuantityBreakupBody.iResult = Convert.ToByte(dataReader["iResult"]);
                        List_QuantityBreakUpBody.Add(objQuantityBreakupBody);
                    }
                    objbreakupdata.lstQuantityBreakUpBody = List_QuantityBreakUpBody;
                }
                if (dataReader.NextResult())
                {
                    List<QuantityBreakUpQuantities> List_Quantitybreakupquantity = new List<QuantityBreakUpQuantities>();
                    while (dataReader.Read())
                    {
                        QuantityBreakUpQuantities objQuantitybreakupquantity = new QuantityBreakUpQuantities();
                        // The columns are renamed on the way in: `iReasonId` goes to
                        // `iStandardReson` and `dSplitQuantity` goes to `dQSplityQuantity`. The
                        // warehouse is 0 when the stored value is null.
                        objQuantitybreakupquantity.Id = Convert.ToInt32(dataReader["id"]);
                        objQuantitybreakupquantity.IHeaderId = Convert.ToInt64(dataReader["iHeaderId"]);
                        objQuantitybreakupquantity.iStandardReson = Convert.ToInt32(dataReader["iReasonId"]);
                        objQuantitybreakupquantity.dQSplityQuantity = Convert.ToDecimal(dataReader["dSplitQuantity"]);
                        objQuantitybreakupquantity.sRMA = Convert.ToString(dataReader["sRMA"]);
                        objQuantitybreakupquantity.iFailedWarehouse = Convert.ToInt32(dataReader["iWarehouse"]);
                        List_Quantitybreakupquantity.Add(objQuantitybreakupquantity);
                    }
                    objbreakupdata.lstQuantityBreakUpQuantities = List_Quantitybreakupquantity;
                }
                dataReader.Close();
                // This batch returns three result sets for the same requisition and product: each
                // total test with its definition name, then one row per test, piece and result,
                // then the passed and failed warehouse defaults. The join to the body-value table
                // only keeps pieces that have at least one value row; the `group by` then
                // collapses their multiple value rows into one. The warehouse defaults come from
                // the test definition with the highest id among the requisition's rows.
                sqlCommand = string.Format(string.Format(@"select TotalHeader.iTotalTestHeaderId,TotalHeader.iTestDefHeaderId,TestHeader.sTestName from tQC_TotalTestHeader{0} TotalHeader 
                                                inner join mQC_TestDefinitionHeader TestHeader on  TestHeader.iTestDefHeaderId = TotalHeader.iTestDefHeaderId
                                                where TotalHeader.iReqHeaderId = {1} and TotalHeader.iProductId = {2}

                                                select TotalHeader.iTotalTestHeaderId, TotalHeader.iTestDefHeaderId,TestBody.sPieceNo,TestBody.iResult
                                                from tQC_TotalTestHeader{3} TotalHeader
                                                inner join tQC_TotalTestBody{4} TestBody on TestBody.iTotalTestHeaderId = TotalHeader.iTotalTestHeaderId
                                                inner join tQC_TotalTestBodyValue{5} TestBodyValues on TestBodyValues.iQCTotalTestBodyId = TestBody.iBodyId
                                                where TotalHeader.iReqHeaderId = {6} and TotalHeader.iProductId = {7}
                                                group by TotalHeader.iTotalTestHeaderId,TotalHeader.iTestDefHeaderId,TestBody.sPieceNo,TestBody.iResult

                                                select isnull(iPassedWarehouse,0) iPassedWarehouse,isnull(iFailedWarehouse,0)  iFailedWarehouse from mQC_TestDefinitionHeader 
                                                inner join 
                                                (
                                                select max(iTestDefHeaderId) iTestDefHeaderId,H.iReqHeaderId  from tQC_RequisitionHeader{8} H
                                                inner join tQC_RequisitionBody{9} B on H.iReqHeaderId=B.iReqHeaderId
                                                group by H.iReqHeaderId ) C on mQC_TestDefinitionHeader.iTestDefHeaderId=C.iTestDefHeaderId
                                                and c.iReqHeaderId={10}
                                                ", SufixCompanyId, ReqHeaderId, iProductId, GetSuffix(iCompanyId), GetSuffix(iCompanyId), GetSuffix(iCompanyId), ReqHeaderId, iProductId
                                                     , GetSuffix(iCompanyId), GetSuffix(iCompanyId), ReqHeaderId));
                objCommand = db.GetSqlStringCommand(sqlCommand);
                objCommand.CommandTimeout = 0;
                // This command has no parameters; the ids are written straight into the SQL text
                // above.
                dataReader = db.ExecuteReader(objCommand);
                List<TestsData> List_TestsData = new List<TestsData>();
                while (dataReader.Read())
                {
                    TestsData objTestsData = new TestsData();

                    objTestsData.sTestName = Convert.ToString(dataReader["sTestName"]);
                    objTestsData.iTotalTestHeaderId = Convert.ToInt64(dataReader["iTotalTestHeaderId"]);
                    objTestsData.iTestDefHeaderId = Convert.ToInt32(dataReader["iTestDefHeaderId"]);

                    List_TestsData.Add(objTestsData);
                }
                objtotalchecktestsdata.lstTestsData = List_TestsData;
                if (dataReader.NextResult())
                {
                    List<TestsBodyData> List_TestsBodyData = new List<TestsBodyData>();
                    while (dataReader.Read())
                    {
                        TestsBodyData objTestsBodyData = new TestsBodyData();
                        objTestsBodyData.sPieceNo = Convert.ToString(dataReader["sPieceNo"]);
                        objTestsBodyData.iTotalTestHeaderId = Convert.ToInt64(dataReader["iTotalTestHeaderId"]);
                        objTestsBodyData.iTestDefHeaderId = Convert.ToInt32(dataReader["iTestDefHeaderId"]);
                        objTestsBodyData.iResult = Convert.ToByte(dataReader["iResult"]);
                        
                        List_TestsBodyData.Add(objTestsBodyData);
                    }
                    objtotalchecktestsdata.lstTestsBodyData = List_TestsBodyData;
                }
                if (dataReader.NextResult())
                {
                    // Only the first row of the warehouse set is read, by column position: 0 is
                    // passed and 1 is failed. With no row, both warehouse fields keep their
                    // defaults.
                    if (dataReader.Read())
                    {
                        objtotalchecktestsdata.iPassedWareHouse = Convert.ToInt32(dataReader[0]);
                        objtotalchecktestsdata.iFailedWareHouse = Convert.ToInt32(dataReader[1]);
                    }
                }
                dataReader.Close();
            }
            Obj[0] = objbreakupdata;
            Obj[1] = objtotalchecktestsdata;
            return Obj;
        }

        /// <summary>
        /// Saves each item in order. An item with `id &gt; 0` updates its row. Any other item is
        /// inserted, but only if no existing breakdown on the same work center already covers its
        /// start moment. Each item runs as its own command with no transaction, so items saved
        /// before a rejection stay saved.
        /// </summary>
        public int SaveQCMachineBreakDown(QCBreakDownData[] arrQCBreakDownData, int iUser, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand objCommand = null;
            // The return value is one of: -1 for an empty array, 99 for a rejected overlap, 0 for
            // any exception, or otherwise the affected-row count of the last command run. An
            // update that matches no row also returns 0, the same as a failure.
            int result = -1;
            try
            {
                string sqlCommand = string.Empty;

                for (int i = 0; i < arrQCBreakDownData.Length; i++)
                {
                    if (arrQCBreakDownData[i].id > 0)
                    {

                        // Argument 10 (the remarks) is not a placeholder here; the remarks go in
                        // as the `@sRemarks` parameter added below. The modified date and time are
                        // taken from the current day in the company's calendar type and the
                        // current time.
                        sqlCommand = String.Format(@"update tQC_MachineBreakdown{0} set iWorkCenterId={1},iStartDate={2},iStartTime={3},iEndDate={4},iEndTime={5},
                                                  iModifiedDate={6},iModifiedTime={7},iModifiedBy={8},sRemarks=@sRemarks,iShiftId={11} where id={9}", FConvert.GetSuffix(iCompanyId), arrQCBreakDownData[i].iWorkcenter, arrQCBreakDownData[i].iStartDate, arrQCBreakDownData[i].iStartTime, arrQCBreakDownData[i].iEndDate, arrQCBreakDownData[i].iEndTime, new Date().GetToday(GetCalType(iCompanyId)).Value, (int)Time.Now, iUser, arrQCBreakDownData[i].id, arrQCBreakDownData[i].sRemarks, arrQCBreakDownData[i].iShiftId);

                    }
                    else
                    {
                        // The date and time integers are turned into datetimes with
                        // `dbo.IntDateTimeToGregDate`. The check counts existing breakdowns on the
                        // same work center whose start-to-end span contains the new start; the new
                        // end is computed but not compared. For example, an existing 10:00–12:00
                        // entry blocks a new entry starting at 11:00, but not one running from
                        // 09:00 to 13:00.
                        sqlCommand = String.Format(@"declare @iStartDate int = {0},@iEndDate int = {1},@iStartTime int = {2},@iEndTime int = {3}, @iWorkCenterId int = {4}
                                                   declare @StartDateTime datetime = dbo.IntDateTimeToGregDate(@iStartDate,@iStartTime)
                                                   declare @EndDateTime datetime = dbo.IntDateTimeToGregDate(@iEndDate,@iEndTime)
                                                   select COUNT(*) from tQC_MachineBreakdown{5} where iWorkCenterId = @iWorkCenterId and
                                                   @StartDateTime between  dbo.IntDateTimeToGregDate(iStartDate,iStartTime) and dbo.IntDateTimeToGregDate(iEndDate,iEndTime)", arrQCBreakDownData[i].iStartDate, arrQCBreakDownData[i].iEndDate, arrQCBreakDownData[i].iStartTime, arrQCBreakDownData[i].iEndTime, arrQCBreakDownData[i].iWorkcenter, FConvert.GetSuffix(iCompanyId));
                        objCommand = db.GetSqlStringCommand(sqlCommand);
                        objCommand.CommandTimeout = 0;
                        if (Convert.ToInt32(db.ExecuteScalar(objCommand)) == 0)
                        {
                            sqlCommand = string.Empty;
                            // New rows get modified date 0, modified time 0 and modified-by -1,
                            // which mark them as never modified. Argument 9 (the remarks) is again
                            // passed by parameter, not formatted in.
                            sqlCommand = string.Format(@"insert into tQC_MachineBreakdown{0} (iWorkCenterId,iStartDate,iStartTime,iEndDate,iEndTime,iCreatedDate,iCreatedTime,iCreatedBy,sRemarks,iModifiedDate,iModifiedTime,iModifiedBy,iShiftId )
	                                                   values ({1},{2},{3},{4},{5},{6},{7},{8},@sRemarks,0,0,-1,{10})", FConvert.GetSuffix(iCompanyId), arrQCBreakDownData[i].iWorkcenter, arrQCBreakDownData[i].iStartDate, arrQCBreakDownData[i].iStartTime, arrQCBreakDownData[i].iEndDate, arrQCBreakDownData[i].iEndTime, new Date().GetToday(GetCalType(iCompanyId)).Value, (int)Time.Now, iUser, arrQCBreakDownData[i].sRemarks, arrQCBreakDownData[i].iShiftId);
                        }
                        else
                        {
                            // Returning here skips the remaining items in the array.
                            return 99;
                        }

                    }


                    objCommand = db.GetSqlStringCommand(sqlCommand);
                    objCommand.CommandTimeout = 0;
                    // Both the update and the insert text use `@sRemarks`. A null remark is stored
                    // as an empty string.
                    db.AddInParameter(objCommand, "@sRemarks", DbType.String, arrQCBreakDownData[i].sRemarks ?? string.Empty);
                    // `result` is overwritten on each pass, so earlier items' row counts are lost.
                    // For example, two successful updates return 1, not 2.
                    result = db.ExecuteNonQuery(objCommand);

                }
                return result;
            }
            catch (Exception)
            {
                return 0;
            }

        }

        #region  LoadQCMachineBreakDownData

        /// <summary>
        /// Reads one breakdown by id for editing. If there is no such row or any error occurs, a
        /// fresh object with default values is returned. The created and modified columns are
        /// selected but not copied into the result.
        /// </summary>
        public QCBreakDownData LoadQCMachineBreakDownData(int Id, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand objCommand = null;
            QCBreakDownData obj_QCBreakDownData = new QCBreakDownData();
            try
            {
                string sqlCommand = string.Empty;
                sqlCommand = String.Format(@"select id, iWorkCenterId,iStartDate,iStartTime,iEndDate,iEndTime,iCreatedDate,iModifiedDate,iCreatedTime,
	            iModifiedTime,iCreatedBy,iModifiedBy,sRemarks,isnull(iShiftId,0) iShiftId  from tQC_MachineBreakdown{0} where id={1}", FConvert.GetSuffix(iCompanyId), Id);

                objCommand = db.GetSqlStringCommand(sqlCommand);
                objCommand.CommandTimeout = 0;
                // The `using` covers only the `if` statement that follows, so the reader is
                // disposed after at most one row is read.
                using (IDataReader reader = db.ExecuteReader(objCommand))
                if (reader.Read())
                {
                    obj_QCBreakDownData.id = Convert.ToInt32(reader["id"]);
                    obj_QCBreakDownData.iWorkcenter = Convert.ToInt32(reader["iWorkCenterId"]);
                    obj_QCBreakDownData.iStartDate = Convert.ToInt32(reader["iStartDate"]);
                    obj_QCBreakDownData.iStartTime = Convert.ToInt32(reader["iStartTime"]);
                    obj_QCBreakDownData.iEndDate = Convert.ToInt32(reader["iEndDate"]);
                    obj_QCBreakDownData.iEndTime = Convert.ToInt32(reader["iEndTime"]);
                    obj_QCBreakDownData.sRemarks = Convert.ToString(reader["sRemarks"]);
                    obj_QCBreakDownData.iShiftId = Convert.ToInt32(reader["iShiftId"]);

                }
                return obj_QCBreakDownData;
            }

            catch (Exception)
            {
                return obj_QCBreakDownData;
            }
        }
        #endregion

        #region  PrintQCMachineBreakDownData

        /// <summary>
        /// Reads one breakdown by id for printing. It adds the shift name and the login names of
        /// the creator and last modifier. With no row or on error, a default object is returned.
        /// </summary>
        public QCBreakDownData PrintQCMachineBreakDownData(int Id, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand objCommand = null;
            QCBreakDownData obj_QCBreakDownData = new QCBreakDownData();
            try
            {
                string sqlCommand = string.Empty;
                // Left joins keep the row when the shift or user is missing; `isnull` then yields
                // empty strings. A row inserted with modified-by -1 gets an empty modifier name
                // unless a user with id -1 exists.
                sqlCommand = String.Format(@"select id,iWorkCenterId,iStartDate,iStartTime,iEndDate,iEndTime,A.sRemarks,
                                            A.iCreatedDate,A.iCreatedTime,isnull(createdUser.sLoginName,'') CreatedBy,A.iModifiedDate,
                                            A.iModifiedTime,	isnull(ModifiedUser.sLoginName,'') ModifiedBy,isnull(mCal_ShiftHeader.sShiftName,'') sShiftName
                                            from tQC_MachineBreakdown{0} A     
                                            left join mCal_ShiftHeader on A.iShiftId= mCal_ShiftHeader.iShiftId                                           
                                            left join mSec_Users createdUser on createdUser.iUserId=A.iCreatedBy
                                            left join mSec_Users ModifiedUser on ModifiedUser.iUserId=A.iModifiedBy where id={1}", FConvert.GetSuffix(iCompanyId), Id);

                objCommand = db.GetSqlStringCommand(sqlCommand);
                objCommand.CommandTimeout = 0;
                using (IDataReader reader = db.ExecuteReader(objCommand))
                if (reader.Read())
                {
                    obj_QCBreakDownData.id = Convert.ToInt32(reader["id"]);
                    obj_QCBreakDownData.iWorkcenter = Convert.ToInt32(reader["iWorkCenterId"]);
                    obj_QCBreakDownData.iStartDate = Convert.ToInt32(reader["iStartDate"]);
                    obj_QCBreakDownData.iStartTime = Convert.ToInt32(reader["iStartTime"]);
                    obj_QCBreakDownData.iEndDate = Convert.ToInt32(reader["iEndDate"]);
                    obj_QCBreakDownData.iEndTime = Convert.ToInt32(reader["iEndTime"]);
                    obj_QCBreakDownData.sRemarks = Convert.ToString(reader["sRemarks"]);
                    obj_QCBreakDownData.iCreatedDate = Convert.ToInt32(reader["iCreatedDate"]);
                    obj_QCBreakDownData.iCreatedTime = Convert.ToInt32(reader["iCreatedTime"]);
                    // `iCreatedBy` and `iModifiedBy` receive login names here, not numeric ids.
                    obj_QCBreakDownData.iCreatedBy = Convert.ToString(reader["CreatedBy"]);
                    obj_QCBreakDownData.iModifiedDate = Convert.ToInt32(reader["iModifiedDate"]);
                    obj_QCBreakDownData.iModifiedTime = Convert.ToInt32(reader["iModifiedTime"]);
                    obj_QCBreakDownData.iModifiedBy = Convert.ToString(reader["ModifiedBy"]);
                    obj_QCBreakDownData.sShiftName = Convert.ToString(reader["sShiftName"]);

                }
                return obj_QCBreakDownData;
            }

            catch (Exception)
            {
                return obj_QCBreakDownData;
            }
        }

        #endregion PrintQCMachineBreakDownData

        /// <summary>
        /// Produces "_" followed by the company's year id; for example, year id 3 gives "_3". This
        /// is distinct from `FConvert.GetSuffix`, and the tables above use one or the other.
        /// </summary>
        private string GetSuffix(int iCompanyId)
        {
            return string.Format("_{0}", FConvert.GetYearId(iCompanyId));
        }
        /// <summary>
        /// Builds the query that gets the next orderno from the maintable
        /// </summary>
        /// <param name="sTableName">Maintable</param>
        /// <param name="sVoucherNo">Maximum voucherno</param>
        /// <param name="sFields">VoucherNo field name</param>
        /// <returns>Returns the query that generates the orderno</returns>
        public string GetNextOrderNo(string sTableName, string sVoucherNo, string sFields)
        {


            // Only an empty string becomes "1". A null passes through and is turned into an empty
            // literal below, which makes the script fall back to the last order number stored in
            // the table. Single quotes are doubled so the value stays one SQL string literal.
            // `sTableName` and `sFields` are inserted as given, and `sFields` must produce an id
            // column and an order-number column to fill `@MainTable`.
            if (sVoucherNo == string.Empty)
            {
                sVoucherNo = "1";
            }

            // The script splits the order number at the start position returned by
            // `dbo.fQC_GetLastNumericStartPosition` into a series and a number. It scans all rows
            // with that series and a positive numeric tail and keeps the highest number. For
            // example, with "INV7" and "INV12" stored and a split at position 4: passing "INV5"
            // gives "INV13", passing "INV12" gives "INV13", and passing "INV20" is returned
            // unchanged because no stored number reaches it. On an empty table or an unknown
            // series, an extra `Select` runs first, so the batch can return more than one result
            // set.
            return string.Format(@"
            Declare @OrderNo as nvarchar(100) = '{1}'
            set @OrderNo = rtrim(ltrim(isnull(@OrderNo, '')))
            declare @MainTable table(ID int, OrderNo varchar(100))
            ---------------------------------------------------------------------------------------------------------- -
            --Region To Be Modified--
            ---------------------------------------------------------------------------------------------------------- -
            insert @MainTable Select {2} From {0}
            ---------------------------------------------------------------------------------------------------------- -
            --End of Region--
            ---------------------------------------------------------------------------------------------------------- -
            declare @StartPos as int
            set @StartPos = dbo.fQC_GetLastNumericStartPosition(@OrderNo)
            --If no numeric character is found in the table
            if @StartPos = 0
            begin
                --If series is only passed as parameter
                if isnull(@OrderNo, '') <> ''
                begin
                    --Only series is passed as parameter
                    set @StartPos = len(@OrderNo) + 1
                end
                --If empty orderno is passed as parameter
                else      
                begin
                    select top 1 @OrderNo = OrderNo from @MainTable order by ID desc
                      --If no records exists in that table
                    if isnull(@OrderNo, '') = ''
                    begin
                        Set @OrderNo = '1'
                        Select @OrderNo
                    end
                    set @StartPos = dbo.fQC_GetLastNumericStartPosition(@OrderNo)
                end
            end
            declare @Series as varchar(100)
            --Find the series of the order no
            set @Series = SubString(@OrderNo, 1, @StartPos - 1)--abs(@StartPos - 1))      
            declare @MaxID as int
            declare @MaxOrderNo as varchar(100)
            declare @rowCount as int
            --CREATE a temporary table to store the values
            declare @tmpTable Table(id int identity(1, 1), OrderID int, OrderNo varchar(20))      
            insert @tmpTable
            select ID, OrderNo from @MainTable where
             OrderNo like @Series+'%' and
             IsNumeric(Substring(OrderNo, @StartPos, len(OrderNo))) = 1 and
             Convert(int, Substring(OrderNo, @StartPos, len(OrderNo))) > 0
             select @rowCount = Count(*) from @tmpTable
             --If Series is not found in the table so return Series + 1
             if @rowCount = 0
             begin
                set @StartPos = dbo.fQC_GetLastNumericStartPosition(@OrderNo)
                if @StartPos = 0

                    set @OrderNo = @OrderNo + '1'

                Select @OrderNo

            end
            declare @Increment as int

            declare @ResultNo as int
            declare @ResultOrderNo as varchar(20)
            declare @No as int

            declare @NewResult as bit
            set @NewResult = 0
            set @Increment = 1
            --Consider that the OrderNo is the maximum order no
            set @ResultOrderNo = @OrderNo
            set @ResultNo = Convert(int, SubString(@OrderNo, @StartPos, len(@OrderNo)))
            while @Increment <= @rowCount
            begin
                select @MaxOrderNo = OrderNo from @tmpTable where id = @Increment
                if IsNumeric(@MaxOrderNo) = 1

                    set @No = Convert(int, @MaxOrderNo)    
                else    

                    set @No = Convert(int, SubString(@MaxOrderNo, @StartPos, len(@MaxOrderNo)))

                if @ResultNo <= @No
                begin
                    set @ResultNo = @No
                    set @ResultOrderNo = @MaxOrderNo
                    set @NewResult = 1
                end
                set @Increment = @Increment + 1
            end
            set @Series = SubString(@ResultOrderNo, 1, @StartPos - 1)
            set @No = Convert(int, SubString(@ResultOrderNo, @StartPos, Len(@ResultOrderNo)))
            --Check whether the passed number with the series is the maximum number
            if @NewResult = 1

                set @ResultOrderNo = IsNull(@Series, '') + Convert(varchar, IsNull(@No, 0) + 1)
            set @OrderNo = IsNull(@ResultOrderNo, '')
            Select @OrderNo", sTableName, (sVoucherNo ?? string.Empty).Replace("'", "''"), sFields);
        }

        /// <summary>
        /// Returns `sAbbr:base:1` for the voucher type when the preference stored at category 19,
        /// field 19 converts to true. For example, abbreviation "SO" and base "100" give
        /// "SO:100:1". When the preference is false, when it cannot be converted, or on any error,
        /// the result is an empty string.
        /// </summary>
        public string GetVoucherPrefix(string sBaseVoucherNo, int iVoucherType, int iCompanyId, Database db)
        {
            try
            {
                // The suffix used here is the year-based one from `GetSuffix`.
                string strSqlCommand = string.Format("SELECT iValue FROM cCore_PreferenceVal{0} WHERE iCategory = {1} AND iFieldId = {2}", GetSuffix(iCompanyId), 19, 19);
                if (Convert.ToBoolean(db.ExecuteScalar(CommandType.Text, strSqlCommand)))
                {
                    strSqlCommand = string.Format("select sAbbr+':'+@sBaseVoucherNo+':1' from cCore_Vouchers{0} where iVoucherType={1}", GetSuffix(iCompanyId), iVoucherType);
                    DbCommand objCommand = db.GetSqlStringCommand(strSqlCommand);
                    // A null base number is sent as an empty string, so the result still has both
                    // colons.
                    db.AddInParameter(objCommand, "@sBaseVoucherNo", DbType.String, sBaseVoucherNo ?? string.Empty);
                    return Convert.ToString(db.ExecuteScalar(objCommand));
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Reads the customization fields for a screen and splits them into product-level and
        /// voucher-level settings. Unlike the other loaders, it returns `null` on any exception
        /// rather than an empty object.
        /// </summary>
        public RequisionSettings LoadRequisionSetting(int iProductId, int iScreenId, int iVoucherType, int iCompanyId)
        {
            RequisionSettings objRequsionSet = new RequisionSettings();
            List<RequisionSettingDetails> lstProductSettings = new List<RequisionSettingDetails>();
            List<RequisionSettingDetails> lstVoucherSettings = new List<RequisionSettingDetails>();
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand objCommand = null;

            try
            {
                IDataReader reader;
                // The filter keeps fields with no voucher type (null or 0) as well as fields for
                // the requested voucher type. For example, with iVoucherType 5, rows typed 0, null
                // or 5 are read.
                string strSql = string.Format("select id,sFieldName,sCaption,iFieldId,iScreenId,isnull(iVoucherType,0) iVoucherType,isnull(bshowInalert,0) bshowInalert,isnull(iDataTyape,0) iDataTyape from mQC_ProdCustomizationFields where iScreenId = {0} and ( isnull(iVoucherType,0) = 0 or isnull(iVoucherType,0) = {1})", iScreenId, iVoucherType);
                objCommand = db.GetSqlStringCommand(strSql);
                objCommand.CommandTimeout = 0;
                reader = db.ExecuteReader(objCommand);
                while (reader.Read())
                {
                    RequisionSettingDetails objSetting = new RequisionSettingDetails();
                    objSetting.iFieldId = Convert.ToInt32(reader["iFieldId"]);
                    objSetting.sCaption = Convert.ToString(reader["sCaption"]);
                    objSetting.sFieldName = Convert.ToString(reader["sFieldName"]);
                    objSetting.bShowInAlert = Convert.ToBoolean(reader["bshowInalert"]);
                    objSetting.iDataType = Convert.ToInt32(reader["iDataTyape"]);
                    // Every loaded setting is marked active here; the table has no status column
                    // in this query.
                    objSetting.bStatus = true;
                    // A row's list is chosen by its own voucher type: rows typed above 0 go to the
                    // voucher list, and 0 or null go to the product list.
                    if (Convert.ToInt32(reader["iVoucherType"]) > 0)
                    {
                        lstVoucherSettings.Add(objSetting);
                    }
                    else
                    {
                        lstProductSettings.Add(objSetting);
                    }
                }
                // The reader is closed only on this success path; an exception thrown while
                // reading skips this line.
                reader.Close();
                objRequsionSet.lstProductSettings = lstProductSettings;
                objRequsionSet.lstVoucherSettings = lstVoucherSettings;
            }
            catch (Exception)
            {
                return null;
            }
            return objRequsionSet;
        }

        /// <summary>
        /// Lists the voucher fields for a voucher type as id/name pairs, with `iUniqueId` carried
        /// in `Tag`. On any error, an empty list is returned, so a failure looks the same as a type
        /// with no fields.
        /// </summary>
        public List<Focus.Common.DataStructs.IdNamePair> LoadExtraFields(int iVoucherType, int iCompanyId)
        {
            try
            {
                List<Focus.Common.DataStructs.IdNamePair> lstExtraFields = new List<Focus.Common.DataStructs.IdNamePair>();
                System.Data.Common.DbCommand objCommand = null;
                System.Data.IDataReader dr = null;
                Database db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                // `with (ReadUncommitted)` reads without waiting on locks, so rows from
                // transactions that are not yet committed can appear.
                string sqlCommand = string.Format(string.Format("select iFieldId,sFieldName,iUniqueId from cCore_VoucherFields{0} with (ReadUncommitted) where iVoucherType = {1}", Common.DataStructs.FConvert.GetSuffix(iCompanyId), iVoucherType));

                objCommand = db.GetSqlStringCommand(sqlCommand);
                objCommand.CommandTimeout = 0;
                dr = db.ExecuteReader(objCommand);

                while (dr.Read())
                {
                    Focus.Common.DataStructs.IdNamePair obj = new Common.DataStructs.IdNamePair();
                    obj.ID = Convert.ToInt32(dr["iFieldId"]);
                    obj.Name = dr["sFieldName"].ToString();
                    // `Tag` holds the unique id as a boxed int, so callers need to unbox it back
                    // to int.
                    obj.Tag = Convert.ToInt32(dr["iUniqueId"]);
                    lstExtraFields.Add(obj);
                }
                dr.Close();
                return lstExtraFields;
            }
            catch (Exception)
            {
                return new List<Focus.Common.DataStructs.IdNamePair>();

            }
        }
    }
}
