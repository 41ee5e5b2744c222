/*
 * Deletes QC sample-check test records and reads QC requisition test state, always against
 * company-suffixed tables named through GetSuffix or FConvert.GetSuffix and a Database obtained
 * per call from DatabaseWrapper.GetDatabase(iCompanyId). Each delete first reads the owning
 * requisition's bClose flag and refuses when it is set. The single-id and by-ids deletes read the
 * test's requisition body and product before deleting, then use GetNextRequisitionBodyId to find
 * the next test in sequence, mark that test's open alerts OverDue and remove the alert tied to the
 * deleted test. The read methods report per-test status, step to the previous or next testing
 * header, list tests with no testing or total-test header yet, and tell whether a requisition has
 * any such header.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.QC.DataStructs;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.CoreTransaction.DataStructs;
using Focus.Masters.BL;

namespace Focus.QC.BL
{
    public partial class QualityControlBL
    {


        /// <summary>
        /// Deletes one testing header and its body and extra rows. Returns false with strMsg set
        /// when the requisition is closed or any call throws. Otherwise it returns true, including
        /// when the delete batch affects no rows, in which case no alert is touched.
        /// </summary>
        public bool DeleteQCSampleCheckData(int TestHeaderId, int iRequistionId, ref string strMsg, int iCompanyId)
        {
            Database database;
            DbCommand dbCmd = null;

            database = DatabaseWrapper.GetDatabase(iCompanyId);
            String strQuery = string.Empty;

            try
            {
                // If no requisition header matches, ExecuteScalar returns null and
                // Convert.ToInt32(null) is 0, so the requisition counts as open. A bClose of true
                // converts to 1 and blocks the delete.
                strQuery = string.Format("select bClose from tQC_RequisitionHeader{0} where iReqHeaderId={1}", GetSuffix(iCompanyId), iRequistionId);

                dbCmd = database.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;

                if (Convert.ToInt32(database.ExecuteScalar(dbCmd)) <= 0)
                {
                    strQuery = string.Empty;
                    // The requisition body and product are read here, before the delete batch,
                    // because the testing header row that holds them is gone afterwards. A missing
                    // header gives a null scalar, which converts to 0.
                    strQuery = string.Format(string.Format(@"select iReqBodyId from tQC_TestingHeader{0} where iTestHeaderId = {1}"
                                                    , GetSuffix(iCompanyId), TestHeaderId));
                    int reqBodyId = Convert.ToInt32(database.ExecuteScalar(CommandType.Text, strQuery));

                    strQuery = string.Empty;
                    strQuery = string.Format(string.Format(@"select iProductId from tQC_TestingHeader{0} where iTestHeaderId = {1}"
                                                    , GetSuffix(iCompanyId), TestHeaderId));
                    int productId = Convert.ToInt32(database.ExecuteScalar(CommandType.Text, strQuery));

                    strQuery = string.Empty;
                    string testingExtraBodySuffix = string.Empty;
                    string testingExtraHeaderSuffix = string.Empty;

               
                    // The sys.tables check lets the batch run for companies whose extra-body table
                    // does not exist. The delete finds its rows through tQC_TestingBody, so it
                    // must run before those body rows are deleted.
                    testingExtraBodySuffix = string.Format(string.Format(@"if exists (select name from sys.tables where name = 'tQC_TestingExtraBody{0}')
                                                Begin
                                                delete from tQC_TestingExtraBody{1} where iTestBodyId in (select iTestBodyId from tQC_TestingBody{2} where iTestHeaderId = {3})
                                                end "
                                                    , FConvert.GetSuffix(iCompanyId),FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), TestHeaderId));

                                               

                    // Same existence guard for the extra-header table, keyed directly by the test
                    // header id.
                    testingExtraHeaderSuffix = string.Format(string.Format(@"if exists (select name from sys.tables where name = 'tQC_TestingExtraHeader{0}')
                                                Begin
                                                delete from tQC_TestingExtraHeader{1} where iTestHeaderId = {2};
                                                end "
                                                    , FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), TestHeaderId));




                    strQuery = string.Empty;
                    // Statement order matters. The extra body goes first while the body rows it is
                    // joined through still exist, then the body, then the extra header, and the
                    // header last.
                    strQuery = string.Format(@"{2};
                                                 delete from tQC_TestingBody{0} where iTestHeaderId={1};
                                                {3};
                                                 delete from tQC_TestingHeader{0} where iTestHeaderId={1};"
                                                , GetSuffix(iCompanyId), TestHeaderId, testingExtraBodySuffix, testingExtraHeaderSuffix);

                    dbCmd = database.GetSqlStringCommand(strQuery);
                    dbCmd.CommandTimeout = 0;

                    // ExecuteNonQuery reports the rows affected across the whole batch. Any
                    // positive total, for example 3 body rows plus 1 header, starts the alert
                    // handling below.
                    if (Convert.ToInt32(database.ExecuteNonQuery(dbCmd)) > 0)
                    {
                        // No following test gives 0, so the alert update is skipped.
                        int newiReqBodyId = GetNextRequisitionBodyId(database, reqBodyId, productId, iCompanyId);
                        if (newiReqBodyId > 0)
                        {
                            strQuery = string.Empty;

                            // The next body's test definition decides which alert screen to look
                            // at. A true bTestType gives TotalSampleCheck and false gives
                            // RandomsampleCheck. A null scalar converts to false.
                            strQuery = strQuery = string.Format(string.Format(@"select bTestType from mQC_TestDefinitionHeader where iTestDefHeaderId = (select iTestDefHeaderId from tQC_RequisitionBody{0} where iReqBodyId = {1})"
                                                    , GetSuffix(iCompanyId), newiReqBodyId));

                            bool bTestType = Convert.ToBoolean(database.ExecuteScalar(CommandType.Text, strQuery));

                            int iScreenId = (bTestType == true) ? (int)AlertTypes.TotalSampleCheck : (int)AlertTypes.RandomsampleCheck;

                            strQuery = string.Empty;
                            // Collects alerts in module 25 for the chosen screen whose record is
                            // the next requisition body and whose status is neither 2 nor 5. One
                            // row comes back per alert-detail match, so an alert with several
                            // users appears once per user.
                            strQuery = string.Format(string.Format(@"SELECT mCore_Alert.iAlertId,iUserId FROM mCore_Alert
                                                    INNER JOIN mCore_AlertDetails ON mCore_Alert.iAlertId=mCore_AlertDetails.iAlertId and iStatus not in (2,5) AND iModuleId=25 and iScreenId = {0}
                                                    AND iRecordId= {1}"
                                                    , iScreenId, newiReqBodyId));

                            IDataReader reader = database.ExecuteReader(CommandType.Text, strQuery);
                            List<IdNamePair> alertIds = new List<IdNamePair>();
                            while (reader.Read())
                            {
                                // IdNamePair is reused here, with ID holding the alert id and Tag
                                // holding the user id that UpdateAlertStatus needs.
                                alertIds.Add(new IdNamePair() { ID = Convert.ToInt32(reader["iAlertId"]), Tag = Convert.ToInt32(reader["iUserId"]) });
                            }
                            reader.Close();
                            if (alertIds != null && alertIds.Count > 0)
                            {
                                for (int i = 0; i < alertIds.Count; i++)
                                {
                                    Alert alert = new Alert();
                                    // Each collected alert and user pair is set to OverDue, one
                                    // Alert instance per pair.
                                    alert.UpdateAlertStatus(AlertStatus.OverDue, Convert.ToInt32(alertIds[i].Tag), Convert.ToInt32(alertIds[i].ID), iCompanyId);

                                }

                            }
                        }

                        Alert alerts = new Alert();
                        // Runs whenever the batch deleted rows, whether or not a next test was
                        // found. It passes the deleted test header id as the record along with the
                        // fixed values 0, 25 and 4.
                        alerts.DeleteAlert(0, 25, 4, TestHeaderId, iCompanyId);
                      

                    }
                }
                else
                {
                    strMsg = "Cannot Delete this Sample check,Requisition Already Closed..";
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the queries or alert calls lands here. Statements already
                // executed, including a completed delete batch, are not undone by this method.
                strMsg = ex.Message;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Deletes a list of sample checks one header at a time, using each item's ReqHeaderId for
        /// the closed check and its TestHeaderId for the deletes. Unlike the other deletes, it
        /// touches neither the extra tables nor the alerts. The loop stops at the first closed
        /// requisition and returns false, and items deleted before that stay deleted. An empty list
        /// returns true.
        /// </summary>
        public bool DeleteQCSampleCheckData(List<QcSampleCheckHeader> lstQcSampleCheckHeader, ref string strMsg, int iCompanyId)
        {
            Database database;
            DbCommand dbCmd = null;

            database = DatabaseWrapper.GetDatabase(iCompanyId);
            String strQuery = string.Empty;

            try
            {
                for (int i = 0; i < lstQcSampleCheckHeader.Count(); i++)
                {
                    strQuery = string.Format("select bClose from tQC_RequisitionHeader{0} where iReqHeaderId={1}", GetSuffix(iCompanyId), lstQcSampleCheckHeader[i].ReqHeaderId);

                    dbCmd = database.GetSqlStringCommand(strQuery);
                    dbCmd.CommandTimeout = 0;

                    if (Convert.ToInt32(database.ExecuteScalar(dbCmd)) <= 0)
                    {
                        // Sample-check values are keyed by testing body ids, so they are removed
                        // through tQC_TestingBody before the body rows are deleted in the next
                        // batch.
                        strQuery = string.Format(@"delete from tQC_SampleCheckBodyValue{0} where iQCSampleCheckBodyId in 
                            (select iTestBodyId from tQC_TestingBody{0} where iTestHeaderId={1})", FConvert.GetSuffix(iCompanyId), lstQcSampleCheckHeader[i].TestHeaderId);
                        dbCmd = database.GetSqlStringCommand(strQuery);
                        dbCmd.CommandTimeout = 0;
                        database.ExecuteNonQuery(dbCmd);

                        // Body rows are deleted before their header. The affected-row count is
                        // ignored here, so a missing header still counts as success.
                        strQuery = string.Format(@"delete from tQC_TestingBody{0} where iTestHeaderId={1};
                                                       delete from tQC_TestingHeader{0} where iTestHeaderId={1};",
                                                        GetSuffix(iCompanyId), lstQcSampleCheckHeader[i].TestHeaderId);
                        dbCmd = database.GetSqlStringCommand(strQuery);
                        dbCmd.CommandTimeout = 0;
                        database.ExecuteNonQuery(dbCmd);
                    }
                    else
                    {
                        // DocNo names the blocking document in the message, and the loop ends
                        // here.
                        strMsg = "Cannot Delete,Requisition Already Closed for the Document No.." + lstQcSampleCheckHeader[i].DocNo;
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes sample checks given as IdNamePair, where ID is the testing header id and Name is
        /// the document number used in the error message. For each item it combines the list
        /// overload's value delete with the single-id method's extra-table deletes and alert
        /// handling, and it stops at the first closed requisition.
        /// </summary>
        public bool DeleteQCSampleCheckDataByIds(List<IdNamePair> lstQcSampleCheckHeaderIds, ref string strMsg, int iCompanyId)
        {
            Database database;
            DbCommand dbCmd = null;

            database = DatabaseWrapper.GetDatabase(iCompanyId);
            String strQuery = string.Empty;

            try
            {
                for (int i = 0; i < lstQcSampleCheckHeaderIds.Count(); i++)
                {
                    // The requisition is found through the testing header itself. If that header
                    // no longer exists, the subquery is empty, the scalar is null and converts to
                    // 0, and the item is treated as open.
                    strQuery = string.Format("select bClose from tQC_RequisitionHeader{0} where iReqHeaderId in (select iReqHeaderId from tQC_TestingHeader{0} where iTestHeaderId={1})", GetSuffix(iCompanyId), lstQcSampleCheckHeaderIds[i].ID);

                    dbCmd = database.GetSqlStringCommand(strQuery);
                    dbCmd.CommandTimeout = 0;

                    if (Convert.ToInt32(database.ExecuteScalar(dbCmd)) <= 0)
                    {
                        strQuery = string.Empty;
                        // As in the single-id delete, the requisition body and product must be
                        // read before the batch removes the header.
                        strQuery = string.Format(string.Format(@"select iReqBodyId from tQC_TestingHeader{0} where iTestHeaderId = {1}"
                                                        , GetSuffix(iCompanyId), lstQcSampleCheckHeaderIds[i].ID));
                        int reqBodyId = Convert.ToInt32(database.ExecuteScalar(CommandType.Text, strQuery));

                        strQuery = string.Empty;
                        strQuery = string.Format(string.Format(@"select iProductId from tQC_TestingHeader{0} where iTestHeaderId = {1}"
                                                        , GetSuffix(iCompanyId), lstQcSampleCheckHeaderIds[i].ID));
                        int productId = Convert.ToInt32(database.ExecuteScalar(CommandType.Text, strQuery));

                        string testingExtraBodySuffix = string.Empty;
                        string testingExtraHeaderSuffix = string.Empty;


                        testingExtraBodySuffix = string.Format(string.Format(@"if exists (select name from sys.tables where name = 'tQC_TestingExtraBody{0}')
                                                Begin
                                                delete from tQC_TestingExtraBody{1} where iTestBodyId in (select iTestBodyId from tQC_TestingBody{2} where iTestHeaderId = {3})
                                                end "
                                                    , FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), lstQcSampleCheckHeaderIds[i].ID));



                        testingExtraHeaderSuffix = string.Format(string.Format(@"if exists (select name from sys.tables where name = 'tQC_TestingExtraHeader{0}')
                                                Begin
                                                delete from tQC_TestingExtraHeader{1} where iTestHeaderId = {2};
                                                end "
                                                    , FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), lstQcSampleCheckHeaderIds[i].ID));

                        strQuery = string.Empty;
                        // Order for one header: extra body, then sample-check values, then body
                        // (the first two both select through body rows), then extra header, then
                        // header.
                        strQuery = string.Format(@"{2};
                                                 delete from tQC_SampleCheckBodyValue{0} where iQCSampleCheckBodyId in 
                                                 (select iTestBodyId from tQC_TestingBody{0} where iTestHeaderId={1});
                                                 delete from tQC_TestingBody{0} where iTestHeaderId={1};
                                                {3};
                                                 delete from tQC_TestingHeader{0} where iTestHeaderId={1};"
                                                    , GetSuffix(iCompanyId), lstQcSampleCheckHeaderIds[i].ID, testingExtraBodySuffix, testingExtraHeaderSuffix);

                        dbCmd = database.GetSqlStringCommand(strQuery);
                        dbCmd.CommandTimeout = 0;

                        if (Convert.ToInt32(database.ExecuteNonQuery(dbCmd)) > 0)
                        {
                            // The next test in sequence is looked up with the values read before
                            // the delete. A result of 0 means no later test exists, and the
                            // overdue update is skipped.
                            int newiReqBodyId = GetNextRequisitionBodyId(database, reqBodyId, productId, iCompanyId);
                            if (newiReqBodyId > 0)
                            {
                                strQuery = string.Empty;
                                strQuery = strQuery = string.Format(string.Format(@"select bTestType from mQC_TestDefinitionHeader where iTestDefHeaderId = (select iTestDefHeaderId from tQC_RequisitionBody{0} where iReqBodyId = {1})"
                                                        , GetSuffix(iCompanyId), newiReqBodyId));

                                bool bTestType = Convert.ToBoolean(database.ExecuteScalar(CommandType.Text, strQuery));

                                // Same mapping as the single-id delete: true gives
                                // TotalSampleCheck and false gives RandomsampleCheck.
                                int iScreenId = (bTestType == true) ? (int)AlertTypes.TotalSampleCheck : (int)AlertTypes.RandomsampleCheck;


                                strQuery = string.Empty;
                                strQuery = string.Format(string.Format(@"SELECT mCore_Alert.iAlertId,iUserId FROM mCore_Alert
                                                    INNER JOIN mCore_AlertDetails ON mCore_Alert.iAlertId=mCore_AlertDetails.iAlertId and iStatus not in (2,5) AND iModuleId=25 and iScreenId = {0}
                                                    AND iRecordId= {1}"
                                                    , iScreenId, newiReqBodyId));

                                // The reader is closed before the alert updates run. j is used for
                                // this loop because i still indexes the outer list.
                                IDataReader reader = database.ExecuteReader(CommandType.Text, strQuery);
                                List<IdNamePair> alertIds = new List<IdNamePair>();
                                while (reader.Read())
                                {
                                    alertIds.Add(new IdNamePair() { ID = Convert.ToInt32(reader["iAlertId"]), Tag = Convert.ToInt32(reader["iUserId"]) });
                                }
                                reader.Close();
                                if (alertIds != null && alertIds.Count > 0)
                                {
                                    for (int j = 0; j < alertIds.Count; j++)
                                    {
                                        Alert alert = new Alert();
                                        alert.UpdateAlertStatus(AlertStatus.OverDue, Convert.ToInt32(alertIds[j].Tag), Convert.ToInt32(alertIds[j].ID), iCompanyId);

                                    }

                                }
                            }

                            Alert alerts = new Alert();
                            // Removes the alert tied to this item's deleted header before the loop
                            // moves to the next item.
                            alerts.DeleteAlert(0, 25, 4, lstQcSampleCheckHeaderIds[i].ID, iCompanyId);


                        }
                    }
                    else
                    {
                        // Name carries the document number for this message. Items processed
                        // before this one keep their deletions.
                        strMsg = "Cannot Delete,Requisition Already Closed for the Document No.." + lstQcSampleCheckHeaderIds[i].Name;
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = ex.Message;
                return false;
            }
            return true;
        }



        /// <summary>
        /// Returns the request body with the lowest iSequence above the sequence of reqBodyId,
        /// within reqBodyId's requisition and for productId. Example: with sequences 1, 2 and 3
        /// and reqBodyId at 2, it returns the row at 3. With no following test the scalar is null,
        /// which converts to 0.
        /// </summary>
        private int GetNextRequisitionBodyId(Database database, int reqBodyId, int productId, int iCompanyId)
        {
            // iSequence comes from mQC_ProductTestMapping, so the order is the product's test
            // order, not the order of the requisition body. If two rows share the next sequence
            // value, the query does not fix which one top 1 returns.
            string strQuery = string.Format(string.Format(@"select top 1  iReqBodyId from tQC_RequisitionBody{0} ReqBody
                                                inner join mQC_ProductTestMapping MAP on ReqBody.iTestDefHeaderId=MAP.iTestDefHeaderId
                                                inner join mQC_TestDefinitionHeader TDH on TDH.iTestDefHeaderId=ReqBody.iTestDefHeaderId
                                                where iSequence > 
                                                (select iSequence from tQC_RequisitionBody{1} req
                                                inner join mQC_ProductTestMapping MAP on req.iTestDefHeaderId=MAP.iTestDefHeaderId
                                                where iReqBodyId = {2} and MAP.iProductId = {3} ) and MAP.iProductId = {3}
                                                and ReqBody.iReqHeaderId = (select iReqHeaderId from tQC_RequisitionBody{1} where iReqBodyId = {2}) order by iSequence asc"
                                                        , GetSuffix(iCompanyId), GetSuffix(iCompanyId), reqBodyId, productId));
            return Convert.ToInt32(database.ExecuteScalar(CommandType.Text, strQuery));
        }

        /// <summary>
        /// Returns one row per requisition-body test that is mapped to the requisition's product,
        /// combined with any testing header for that test. Failures return an empty list, so
        /// callers see an error the same way as a requisition with no tests.
        /// </summary>
        public List<QcRequistionTestStatus> GetQcRequistionTestStatusData(int RequistionId, int iCompanyId)
        {
            Database database;
            DbCommand dbCmd = null;
            IDataReader reader = null;

            database = DatabaseWrapper.GetDatabase(iCompanyId);
            List<QcRequistionTestStatus> lstQcRequistionTestStatus = new List<QcRequistionTestStatus>();
            String strQuery = string.Empty;

            try
            {

                // The grouped subquery yields one row per distinct document and final result for a
                // test, so a test with two testing headers produces two status rows. Tests without
                // a header get an empty TestingNo, a result of 0 and bQCDone 0. A null bClose
                // reads as 0.
                strQuery = string.Format(@" select reqh.iReqHeaderId,reqh.sRequisitionNo, def.iTestDefHeaderId,def.sTestName, def.bTestType,map.bMandatory,isnull(sch.sDocNO,'') TestingNo,
                            isnull(sch.iFinalResult,0) iFinalResult,case when isnull(sch.iTestDefHeaderId,-1)=-1 then 0 else 1 end bQCDone,isnull(reqh.bClose,0) bRequiitionClosed,
                            isnull( def.iFailedWarehouse,0)   iFailedWarehouse, isnull(def.iPassedWarehouse,0) iPassedWarehouse,isnull(def.bReTestApplicable,0) bReTestApplicable,isnull(def.bQCTagWiseDetails,0) bQCTagWiseDetails
                            from tQC_RequisitionHeader{0}
                            reqh
                            inner join tQC_RequisitionBody{0}
                            reqb on reqb.iReqHeaderId = reqh.iReqHeaderId
                            inner join mQC_TestDefinitionHeader def on reqb.iTestDefHeaderId = def.iTestDefHeaderId
                            inner join mQC_ProductTestMapping map on  map.iTestDefHeaderId = reqb.iTestDefHeaderId and map.iproductid=reqh.iproductid
                            left join (select iTestDefHeaderId,iReqHeaderId,sDocNo,iFinalResult from  tQC_TestingHeader{0} Group by iReqHeaderId,iTestDefHeaderId,sDocNo,iFinalResult ) sch on sch.iReqHeaderId=reqh.iReqHeaderId 
                            and sch.iTestDefHeaderId=def.iTestDefHeaderId
                            where reqh.iReqHeaderId ={1}", GetSuffix(iCompanyId), RequistionId);


                dbCmd = database.GetSqlStringCommand(strQuery);
                reader = database.ExecuteReader(dbCmd);

                while (reader.Read())
                {
                    QcRequistionTestStatus qcRequistionTestStatus = new QcRequistionTestStatus();
                    qcRequistionTestStatus.ReqHeaderId = Convert.ToInt32(reader["iReqHeaderId"]);
                    qcRequistionTestStatus.TestDefHeaderId = Convert.ToInt32(reader["iTestDefHeaderId"]);
                    qcRequistionTestStatus.IsMandatory = Convert.ToBoolean(reader["bMandatory"]);
                    qcRequistionTestStatus.iResult = Convert.ToInt32(reader["iFinalResult"]);
                    qcRequistionTestStatus.SampleOrTotalCheckNo = Convert.ToString(reader["TestingNo"]);
                    // bQCDone is an int from the CASE and bRequiitionClosed is a bit.
                    // Convert.ToByte turns both into 0 or 1, and only 1 maps to true.
                    qcRequistionTestStatus.bQCDone = (Convert.ToByte(reader["bQCDone"]) == 1 ? true : false);
                    qcRequistionTestStatus.bRequiitionClosed = (Convert.ToByte(reader["bRequiitionClosed"]) == 1 ? true : false);
                    qcRequistionTestStatus.iFailedWarehouse= Convert.ToInt32(reader["iFailedWarehouse"]);
                    qcRequistionTestStatus.iPassedWarehouse = Convert.ToInt32(reader["iPassedWarehouse"]);
                    qcRequistionTestStatus.bReTestApplicable = Convert.ToBoolean(reader["bReTestApplicable"]);
                    qcRequistionTestStatus.bQCTagWiseDetails = Convert.ToBoolean(reader["bQCTagWiseDetails"]);
                    lstQcRequistionTestStatus.Add(qcRequistionTestStatus);
                }

                reader.Close();

                return lstQcRequistionTestStatus;
            }
            catch (Exception e)
            {
                return new List<QcRequistionTestStatus>();
            }
        }


        /// <summary>
        /// Returns the full sample-check data for a neighbouring testing header. With bPreviuse
        /// false and a current id above 0 it moves to a higher id; otherwise it moves to a lower
        /// id, or to the latest header when the current id is 0. A nonzero iEmployeeId limits the
        /// choice to headers whose requisition body for the same test is allotted to that employee.
        /// </summary>
        public List<QcSampleCheckHeader> GetPreviousOrNextIdSampleCheckData(int iCurrentId, bool bPreviuse, int iCompanyId, int iEmployeeId = 0)
        {
            Database database;
            DbCommand dbCmd = null;

            database = DatabaseWrapper.GetDatabase(iCompanyId);
            List<QcSampleCheckHeader> lstQcSampleCheckHeader = new List<QcSampleCheckHeader>();
            // With no current record there is nothing to step forward from, so an empty list is
            // returned without a query.
            if (iCurrentId == 0 && !bPreviuse)
            {
                return lstQcSampleCheckHeader;
            }
            try
            {
                int id = 0;
                String strQuery = string.Empty;

                if (!bPreviuse && iCurrentId > 0)
                {
                    if (iEmployeeId == 0)
                    {
                        // Without an employee filter this takes one header with an id above the
                        // current one.
                        strQuery = string.Format("select top 1 isnull(iTestHeaderId,0) iTestHeaderId, sDocNo from tQC_TestingHeader{1} where iTestHeaderId>{0}", iCurrentId, GetSuffix(iCompanyId));
                    }
                    else
                    {
                        // The CASE makes the allotment filter match any allotment when iEmployeeId
                        // is negative. For example, 7 keeps only rows allotted to 7. Headers
                        // without a matching requisition-body row fail the comparison and are
                        // dropped. Ordering by id ascending makes top 1 the smallest higher id.
                        strQuery = string.Format(@"select top 1 sDocNo,th.iTestHeaderId from  tQC_TestingHeader{0} th 
                                                    left  join (select isnull( iAllotedTo,0) iAllotedTo,iReqHeaderId,iTestDefHeaderId from tQC_RequisitionBody{0}
                                                    group by iAllotedTo,iReqHeaderId,iTestDefHeaderId) ReqBodyUser on ReqBodyUser.iReqHeaderId=th.iReqHeaderId and 
                                                    ReqBodyUser.iTestDefHeaderId=th.iTestDefHeaderId 
                                                    where th.iTestHeaderId > {1} and 
                                                    ReqBodyUser.iAllotedTo= Case when {2} > 0 then {2} else  ReqBodyUser.iAllotedTo end order by th.iTestHeaderId"
                                                    , GetSuffix(iCompanyId), iCurrentId, iEmployeeId);
                    }
                }
                else
                {
                    if (iEmployeeId == 0)
                    {
                        // With current id 10 the inner query returns the highest id below 10. With
                        // current id 0 no condition is added and the newest header is returned. If
                        // nothing qualifies, ISNULL gives 0 and the outer select matches no
                        // header.
                        strQuery = string.Format(@"select sDocNo, iTestHeaderId from tQC_TestingHeader{1} where iTestHeaderId in(
                                                select ISNULL(max(iTestHeaderId), 0) iTestHeaderId from tQC_TestingHeader{1}  where 1=1 {0} )"
                                                , iCurrentId == 0 ? "" : " and iTestHeaderId <" + iCurrentId.ToString(), GetSuffix(iCompanyId));
                    }
                    else
                    {
                        if (iCurrentId > 0)
                        {
                            // Descending order makes top 1 the highest id below the current one
                            // among headers allotted to the employee.
                            strQuery = string.Format(@"select top 1 sDocNo,th.iTestHeaderId from  tQC_TestingHeader{0} th 
                                                    left  join (select isnull( iAllotedTo,0) iAllotedTo,iReqHeaderId,iTestDefHeaderId from tQC_RequisitionBody{0}
                                                    group by iAllotedTo,iReqHeaderId,iTestDefHeaderId) ReqBodyUser on ReqBodyUser.iReqHeaderId=th.iReqHeaderId and 
                                                    ReqBodyUser.iTestDefHeaderId=th.iTestDefHeaderId 
                                                    where th.iTestHeaderId < {1} and 
                                                    ReqBodyUser.iAllotedTo= Case when {2} > 0 then {2} else  ReqBodyUser.iAllotedTo end order by th.iTestHeaderId desc"
                                                    , GetSuffix(iCompanyId), iCurrentId, iEmployeeId);
                        }
                        else
                        {
                            // This branch has no current id, so it takes the latest header allotted
                            // to the employee. iCurrentId is passed as an argument but not used.
                            strQuery = string.Format(@"select top 1 sDocNo,th.iTestHeaderId from  tQC_TestingHeader{0} th 
                                                    left  join (select isnull( iAllotedTo,0) iAllotedTo,iReqHeaderId,iTestDefHeaderId from tQC_RequisitionBody{0}
                                                    group by iAllotedTo,iReqHeaderId,iTestDefHeaderId) ReqBodyUser on ReqBodyUser.iReqHeaderId=th.iReqHeaderId and 
                                                    ReqBodyUser.iTestDefHeaderId=th.iTestDefHeaderId 
                                                    where th.iTestHeaderId <= (select max(iTestHeaderId) from tQC_TestingHeader{0}) and 
                                                    ReqBodyUser.iAllotedTo= Case when {2} > 0 then {2} else  ReqBodyUser.iAllotedTo end order by th.iTestHeaderId desc"
                                                    , GetSuffix(iCompanyId), iCurrentId, iEmployeeId);
                        }

                    }
                }

                dbCmd = database.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                IDataReader reader = database.ExecuteReader(dbCmd);
                string strDocNo = string.Empty;

                // When no row is found, id stays 0 and strDocNo stays empty, and both are still
                // passed on to GetQCSampleCheckData.
                if (reader.Read())
                {
                    strDocNo = reader["sDocNo"].ToString();
                    id = Convert.ToInt32(reader["iTestHeaderId"]);
                }
                reader.Close();

                String strErrMsg = string.Empty;
                int TotalCount = 0;
                // Loading the chosen header's data is delegated to GetQCSampleCheckData. The error
                // text and total count it returns are discarded here.
                lstQcSampleCheckHeader = GetQCSampleCheckData(id, strDocNo, ref strErrMsg, RecordOrder.List, 0, ref TotalCount, iCompanyId, 0);
                return lstQcSampleCheckHeader;
            }
            catch (Exception e)
            {
                // Returns the list as it stands, which is empty when the failure happens before or
                // inside GetQCSampleCheckData.
                return lstQcSampleCheckHeader;
            }
        }

        /// <summary>
        /// Lists the requisition's tests that are mapped to its product and have neither a testing
        /// header nor a total-test header, ordered by product sequence and then by mandatory flag.
        /// Because of the null filter, bQCDone is 0 on every returned row. This method has no
        /// try/catch, so query errors reach the caller.
        /// </summary>
        public List<QCTestSequence> GetNotCompletedTestsBySequence(int iReqId, int iCompanyId)
        {
            Database database = DatabaseWrapper.GetDatabase(iCompanyId);

            List<QCTestSequence> lstTestSequence = new List<QCTestSequence>();

            // A missing sequence becomes 0, so unsequenced tests sort first. Ordering bMandatory
            // ascending puts optional tests before mandatory ones at the same sequence.
            String strQuery = string.Format(@"Select iReqBodyId,b.iTestDefHeaderId,a.sTestName, H.iProductId,isnull(Map.iSequence,0) iSequence ,Map.bMandatory,
                                            case when isnull(sch.iTestDefHeaderId,-1)=-1 then 0 else 1 end bQCDone,a.bTestType
                                            from tQC_RequisitionBody{0} as b 
                                            inner join tQC_RequisitionHeader{1} H on H.iReqHeaderId=b.iReqHeaderId
                                            inner join mQC_TestDefinitionHeader as a On a.iTestDefHeaderId=b.iTestDefHeaderId  
                                            inner join mQC_ProductTestMapping Map on Map.iTestDefHeaderId=b.iTestDefHeaderId and Map.iProductId=H.iProductId 
                                            left join (
                                            select iTestDefHeaderId,iReqHeaderId from  tQC_TestingHeader{2} Group by iReqHeaderId,iTestDefHeaderId
                                            union all
                                            select iTestDefHeaderId,iReqHeaderId from  tQC_TotalTestHeader{3} Group by iReqHeaderId,iTestDefHeaderId 
                                            ) sch  
		                                    on sch.iReqHeaderId=b.iReqHeaderId  and sch.iTestDefHeaderId=b.iTestDefHeaderId 
                                            where b.iReqHeaderId={4} and sch.iTestDefHeaderId is null
                                            order by iSequence,bMandatory "
                                            , GetSuffix(iCompanyId), GetSuffix(iCompanyId)
                                            , GetSuffix(iCompanyId), GetSuffix(iCompanyId)
                                            , iReqId);

            IDataReader reader = database.ExecuteReader(CommandType.Text, strQuery);
            while (reader.Read())
            {
                QCTestSequence Sequence = new QCTestSequence();
                Sequence.ReqBodyId = Convert.ToInt32(reader["iReqBodyId"]);
                Sequence.TestDefHeaderId = Convert.ToInt32(reader["iTestDefHeaderId"]);
                Sequence.sTesNumber = Convert.ToString(reader["sTestName"]);
                Sequence.iProductId = Convert.ToInt32(reader["iProductId"]);
                Sequence.iSequence = Convert.ToInt32(reader["iSequence"]);
                Sequence.IsMandatory = Convert.ToBoolean(reader["bMandatory"]);
                Sequence.bQCDone = Convert.ToBoolean(reader["bQCDone"]);
                // bTestType is a bit column read as a bool, and Convert.ToInt16 stores it as 1 or
                // 0.
                Sequence.bTestType = Convert.ToInt16(reader["bTestType"]);
                lstTestSequence.Add(Sequence);
            }
            reader.Close();
            return lstTestSequence;
        }

        /// <summary>
        /// Returns true only when the requisition has no testing header and no total-test header.
        /// For example, one testing header and no total-test headers sum to 1, which gives false.
        /// Errors are not caught here.
        /// </summary>
        public bool CheckMultipleTestsStatusForQtySplit(int iReqHeaderId, int iCompanyId)
        {
            Database database = DatabaseWrapper.GetDatabase(iCompanyId);

            string strQuery = string.Format(@"SELECT
                                            (SELECT COUNT(*) FROM tQC_TestingHeader{0} WHERE iReqHeaderId = {1}) +
                                            (SELECT COUNT(*) from tQC_TotalTestHeader{2} WHERE iReqHeaderId = {3})
                                            AS SumCount",
                                            FConvert.GetSuffix(iCompanyId), iReqHeaderId, FConvert.GetSuffix(iCompanyId), iReqHeaderId);

            DbCommand dbCmd = database.GetSqlStringCommand(strQuery);
            dbCmd.CommandTimeout = 0;

            if (Convert.ToInt32(database.ExecuteScalar(dbCmd)) != 0)
            {
                return false;
            }
            return true;
        }
    }
}
