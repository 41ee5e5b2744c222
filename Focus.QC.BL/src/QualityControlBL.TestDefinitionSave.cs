/*
 * Saves a test definition and all its child rows in one transaction that this method owns. The
 * header is written first so its id is known. Each parameter row is then inserted or updated under
 * that id, and the ids are collected. Those ids decide which stored parameter rows survive the
 * delete step. Tag-wise and PRT rows are always cleared and written again from the given lists.
 * Approval is recorded before the commit, so a failure anywhere rolls back the whole definition.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.QC.DataStructs;

namespace Focus.QC.BL
{
    public partial class QualityControlBL
    {
        /// <summary>
        /// Saves a QC test definition in one transaction: its header (new, or the stored one
        /// updated by id), its parameter rows (updated by id or added; rows of the definition the
        /// list no longer holds are removed with their extra fields), and its tag-wise details and
        /// PRT tools (replaced by the given ones), as GetTestDefinitionDtls reads them back.
        /// Returns the definition's id, or 0 with the error in strMsg.
        /// </summary>
        public int SaveQCTestDefDtls(TestDefinitionHeader objHeader, ref string strMsg, int iCompanyId)
        {
            // The database is fetched outside the try block. A failure here propagates to the
            // caller instead of coming back as 0 with strMsg.
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbConnection cn = null;
            // Trans stays null until it is begun and is reset after commit. The catch uses this to
            // decide whether a rollback is still needed.
            DbTransaction Trans = null;
            try
            {
                cn = db.CreateConnection();
                cn.Open();
                Trans = cn.BeginTransaction();
                DbCommand cmd;
                // A TestDefHeaderId of 0 means a new definition. Either statement ends in a
                // select, so ExecuteScalar yields the header id.
                if (objHeader.TestDefHeaderId == 0)
                {
                    cmd = db.GetSqlStringCommand(@"insert into mQC_TestDefinitionHeader (sDocNo,iDate,sTestName,bTestType,bIgnoreDocType,iDocType,iFailedWarehouse,dSampleSize,iPassedWarehouse,
                        iAllottedTo,iTestDurationType,iTestDuration,bReTestApplicable,iSampleSizeType,iSeriesTag,iRoundType,bConsumeDuringTest,bReUseSampleInTests,
                        bAllowUserToCheckAllSampleQuantity,bQCTagWiseDetails,iUserId)
                        values (@sDocNo,@iDate,@sTestName,@bTestType,@bIgnoreDocType,@iDocType,@iFailedWarehouse,@dSampleSize,@iPassedWarehouse,
                        @iAllottedTo,@iTestDurationType,@iTestDuration,@bReTestApplicable,@iSampleSizeType,@iSeriesTag,@iRoundType,@bConsumeDuringTest,@bReUseSampleInTests,
                        @bAllowUserToCheckAllSampleQuantity,@bQCTagWiseDetails,@iUserId);
                        select cast(scope_identity() as int)");
                }
                else
                {
                    cmd = db.GetSqlStringCommand(@"update mQC_TestDefinitionHeader set sDocNo=@sDocNo,iDate=@iDate,sTestName=@sTestName,bTestType=@bTestType,bIgnoreDocType=@bIgnoreDocType,
                        iDocType=@iDocType,iFailedWarehouse=@iFailedWarehouse,dSampleSize=@dSampleSize,iPassedWarehouse=@iPassedWarehouse,iAllottedTo=@iAllottedTo,
                        iTestDurationType=@iTestDurationType,iTestDuration=@iTestDuration,bReTestApplicable=@bReTestApplicable,iSampleSizeType=@iSampleSizeType,
                        iSeriesTag=@iSeriesTag,iRoundType=@iRoundType,bConsumeDuringTest=@bConsumeDuringTest,bReUseSampleInTests=@bReUseSampleInTests,
                        bAllowUserToCheckAllSampleQuantity=@bAllowUserToCheckAllSampleQuantity,bQCTagWiseDetails=@bQCTagWiseDetails
                        where iTestDefHeaderId=@iTestDefHeaderId;
                        select @iTestDefHeaderId");
                    db.AddInParameter(cmd, "@iTestDefHeaderId", DbType.Int32, objHeader.TestDefHeaderId);
                }
                db.AddInParameter(cmd, "@sDocNo", DbType.String, objHeader.DocNo ?? string.Empty);
                db.AddInParameter(cmd, "@iDate", DbType.Int32, objHeader.Date);
                db.AddInParameter(cmd, "@sTestName", DbType.String, objHeader.TestName ?? string.Empty);
                // bTestType and bIgnoreDocType are bound as Int16 values, not as booleans.
                db.AddInParameter(cmd, "@bTestType", DbType.Int16, objHeader.TestType);
                db.AddInParameter(cmd, "@bIgnoreDocType", DbType.Int16, objHeader.IgnoreDocType);
                db.AddInParameter(cmd, "@iDocType", DbType.Int32, objHeader.DocType);
                db.AddInParameter(cmd, "@iFailedWarehouse", DbType.Int32, objHeader.FailedWarehouse);
                db.AddInParameter(cmd, "@dSampleSize", DbType.Decimal, objHeader.SampleSize);
                db.AddInParameter(cmd, "@iPassedWarehouse", DbType.Int32, objHeader.PassedWarehouse);
                db.AddInParameter(cmd, "@iAllottedTo", DbType.Int32, objHeader.AllottedTo);
                db.AddInParameter(cmd, "@iTestDurationType", DbType.Int16, objHeader.TestDurationType);
                db.AddInParameter(cmd, "@iTestDuration", DbType.Int32, objHeader.TestDuration);
                db.AddInParameter(cmd, "@bReTestApplicable", DbType.Boolean, objHeader.bReTestApplicable);
                db.AddInParameter(cmd, "@iSampleSizeType", DbType.Int32, objHeader.iSampleSizeType);
                db.AddInParameter(cmd, "@iSeriesTag", DbType.Int32, objHeader.iSeriesTag);
                db.AddInParameter(cmd, "@iRoundType", DbType.Int32, objHeader.iRoundType);
                db.AddInParameter(cmd, "@bConsumeDuringTest", DbType.Boolean, objHeader.bConsumeDuringTest);
                db.AddInParameter(cmd, "@bReUseSampleInTests", DbType.Boolean, objHeader.bReUseSampleInTests);
                db.AddInParameter(cmd, "@bAllowUserToCheckAllSampleQuantity", DbType.Boolean, objHeader.bAllowUserToCheckAllSampleQuantity);
                db.AddInParameter(cmd, "@bQCTagWiseDetails", DbType.Boolean, objHeader.bQCTagWiseDetails);
                // iUserId is bound for both statements, but only the insert writes it, so an
                // update leaves the stored user unchanged.
                db.AddInParameter(cmd, "@iUserId", DbType.Int32, objHeader.iUserId);
                // The id is written back to objHeader so that body rows, deletes, approval and the
                // caller all use the same id.
                objHeader.TestDefHeaderId = Convert.ToInt32(db.ExecuteScalar(cmd, Trans));

                // Holds the id of every parameter row saved in this call, new or updated, so the
                // delete below spares them.
                List<int> lstBodyIds = new List<int>();
                // A null parameter list is treated as empty. This leaves lstBodyIds empty and
                // strKeep blank, so every stored parameter row of the definition is deleted.
                foreach (TestDefinitionBody objBody in objHeader.lstBobyDetails ?? new List<TestDefinitionBody>())
                {
                    if (objBody.TestDefBodyId == 0)
                    {
                        cmd = db.GetSqlStringCommand(@"insert into mQC_TestDefinitionBody (iTestDefHeaderId,iParameterId,iResultType,dMinSpec,dMaxSpec,sPassedFrom,sPassedTo,
                            sGradeCFrom,sGradeCTo,sGradeBFrom,sGradeBTo,sGradeAFrom,sGradeATo,dTolerance)
                            values (@iTestDefHeaderId,@iParameterId,@iResultType,@dMinSpec,@dMaxSpec,@sPassedFrom,@sPassedTo,
                            @sGradeCFrom,@sGradeCTo,@sGradeBFrom,@sGradeBTo,@sGradeAFrom,@sGradeATo,@dTolerance);
                            select cast(scope_identity() as int)");
                    }
                    else
                    {
                        // The update also resets iTestDefHeaderId, so a row id from another
                        // definition is moved under this header.
                        cmd = db.GetSqlStringCommand(@"update mQC_TestDefinitionBody set iTestDefHeaderId=@iTestDefHeaderId,iParameterId=@iParameterId,iResultType=@iResultType,
                            dMinSpec=@dMinSpec,dMaxSpec=@dMaxSpec,sPassedFrom=@sPassedFrom,sPassedTo=@sPassedTo,sGradeCFrom=@sGradeCFrom,sGradeCTo=@sGradeCTo,
                            sGradeBFrom=@sGradeBFrom,sGradeBTo=@sGradeBTo,sGradeAFrom=@sGradeAFrom,sGradeATo=@sGradeATo,dTolerance=@dTolerance
                            where iTestDefBodyId=@iTestDefBodyId;
                            select @iTestDefBodyId");
                        db.AddInParameter(cmd, "@iTestDefBodyId", DbType.Int32, objBody.TestDefBodyId);
                    }
                    db.AddInParameter(cmd, "@iTestDefHeaderId", DbType.Int32, objHeader.TestDefHeaderId);
                    db.AddInParameter(cmd, "@iParameterId", DbType.Int32, objBody.ParameterId);
                    db.AddInParameter(cmd, "@iResultType", DbType.Int32, objBody.ResultType);
                    db.AddInParameter(cmd, "@dMinSpec", DbType.Decimal, objBody.MinSpec);
                    db.AddInParameter(cmd, "@dMaxSpec", DbType.Decimal, objBody.MaxSpec);
                    db.AddInParameter(cmd, "@sPassedFrom", DbType.String, objBody.PassedFrom ?? string.Empty);
                    db.AddInParameter(cmd, "@sPassedTo", DbType.String, objBody.PassedTo ?? string.Empty);
                    db.AddInParameter(cmd, "@sGradeCFrom", DbType.String, objBody.GradeCFrom ?? string.Empty);
                    db.AddInParameter(cmd, "@sGradeCTo", DbType.String, objBody.GradeCTo ?? string.Empty);
                    db.AddInParameter(cmd, "@sGradeBFrom", DbType.String, objBody.GradeBFrom ?? string.Empty);
                    db.AddInParameter(cmd, "@sGradeBTo", DbType.String, objBody.GradeBTo ?? string.Empty);
                    db.AddInParameter(cmd, "@sGradeAFrom", DbType.String, objBody.GradeAFrom ?? string.Empty);
                    db.AddInParameter(cmd, "@sGradeATo", DbType.String, objBody.GradeATo ?? string.Empty);
                    db.AddInParameter(cmd, "@dTolerance", DbType.Decimal, objBody.Tolerance);
                    // The saved id is written back to the row, so the caller's list holds the
                    // stored ids after the save.
                    objBody.TestDefBodyId = Convert.ToInt32(db.ExecuteScalar(cmd, Trans));
                    lstBodyIds.Add(objBody.TestDefBodyId);
                }

                // The parameter rows the definition no longer holds go, with their extra fields
                // (the extra table exists only where extra fields were made, as the delete reads it).
                string strKeep = lstBodyIds.Count > 0 ? string.Format(" and iTestDefBodyId not in ({0})", string.Join(",", lstBodyIds)) : string.Empty;
                // If rows 5 and 9 are kept, strKeep is " and iTestDefBodyId not in (5,9)", so only
                // this definition's other rows go. Extra-field rows are deleted first, while their
                // parameter rows still exist for the subquery to find. The if exists guards only
                // that first delete; the other three always run. Tag-wise and PRT rows are cleared
                // outright because the loops below write them all again.
                cmd = db.GetSqlStringCommand(string.Format(@"if exists (select name from sys.tables where name = 'mQC_TestDefExtraBody')
                    delete from mQC_TestDefExtraBody where iTestDefBodyId in (select iTestDefBodyId from mQC_TestDefinitionBody where iTestDefHeaderId = @iTestDefHeaderId{0});
                    delete from mQC_TestDefinitionBody where iTestDefHeaderId = @iTestDefHeaderId{0};
                    delete from mQC_TestDefHeaderTagwiseDetails where iTestDefHeaderId = @iTestDefHeaderId;
                    delete from mQC_TestDefPRT where iTestDefHeaderId = @iTestDefHeaderId;", strKeep));
                db.AddInParameter(cmd, "@iTestDefHeaderId", DbType.Int32, objHeader.TestDefHeaderId);
                db.ExecuteNonQuery(cmd, Trans);

                // Tag-wise rows are written only when the flag is set and the array is present.
                // Otherwise the definition keeps none, since the delete above has already cleared
                // them.
                if (objHeader.bQCTagWiseDetails && objHeader.arrQCTestDefHeaderTagwiseDetails != null)
                {
                    foreach (QCTestDefHeaderTagwiseDetails objTag in objHeader.arrQCTestDefHeaderTagwiseDetails)
                    {
                        cmd = db.GetSqlStringCommand(@"insert into mQC_TestDefHeaderTagwiseDetails (iTestDefHeaderId,iAllottedTo,iTagValue,iFailedWareHouse,iPassedWareHouse)
                            values (@iTestDefHeaderId,@iAllottedTo,@iTagValue,@iFailedWareHouse,@iPassedWareHouse)");
                        db.AddInParameter(cmd, "@iTestDefHeaderId", DbType.Int32, objHeader.TestDefHeaderId);
                        db.AddInParameter(cmd, "@iAllottedTo", DbType.Int32, objTag.iAllottedTo);
                        db.AddInParameter(cmd, "@iTagValue", DbType.Int32, objTag.iTagValue);
                        db.AddInParameter(cmd, "@iFailedWareHouse", DbType.Int32, objTag.iFailedWareHouse);
                        db.AddInParameter(cmd, "@iPassedWareHouse", DbType.Int32, objTag.iPassedWareHouse);
                        db.ExecuteNonQuery(cmd, Trans);
                    }
                }

                // A PRT row keeps one id: the consumable's for type 0, the tool's otherwise, as the
                // load splits it.
                foreach (TestDefPRT objPRT in objHeader.lstPRTDetails ?? new List<TestDefPRT>())
                {
                    // Each PRT row is a plain insert with no id returned, because all earlier rows
                    // of this definition were deleted above.
                    cmd = db.GetSqlStringCommand(@"insert into mQC_TestDefPRT (iTestDefHeaderId,iPRT,iPRTType,sValue) values (@iTestDefHeaderId,@iPRT,@iPRTType,@sValue)");
                    db.AddInParameter(cmd, "@iTestDefHeaderId", DbType.Int32, objHeader.TestDefHeaderId);
                    db.AddInParameter(cmd, "@iPRT", DbType.Int32, objPRT.iPRTType == 0 ? objPRT.iPRTConsumable : objPRT.iPRTTools);
                    db.AddInParameter(cmd, "@iPRTType", DbType.Int32, objPRT.iPRTType);
                    // A null value is stored as an empty string.
                    db.AddInParameter(cmd, "@sValue", DbType.String, objPRT.sValue ?? string.Empty);
                    db.ExecuteNonQuery(cmd, Trans);
                }

                string strError = string.Empty;
                // Approval is recorded in the same transaction. The save throws only when the call
                // fails and also returns a message.
                if (!new QCSettings().SaveQualityControlAuthorization(iCompanyId, QCScreen.TestDefinition, objHeader.TestDefHeaderId, objHeader.DocNo, ref strError, Trans) && !string.IsNullOrEmpty(strError))
                    throw new Exception(strError);

                Trans.Commit();
                // Trans is cleared after commit so the catch cannot roll back work that is already
                // committed.
                Trans = null;
                return objHeader.TestDefHeaderId;
            }
            catch (Exception ex)
            {
                // Any failure before commit rolls back the header, parameter, tag-wise and PRT
                // writes together.
                if (Trans != null)
                    Trans.Rollback();
                FConvert.LogFile(strLogFile, ex.Message);
                // Failure is reported as a return of 0 with the message in strMsg. On success
                // strMsg is left as the caller passed it.
                strMsg = ex.Message;
                return 0;
            }
            finally
            {
                if (cn != null && cn.State == ConnectionState.Open)
                    cn.Close();
            }
        }
    }
}
