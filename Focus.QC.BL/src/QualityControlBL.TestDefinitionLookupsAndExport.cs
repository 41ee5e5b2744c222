/*
 * Reads, checks and deletes quality-control test definitions in a per-company database that each
 * call gets from DatabaseFactory.DatabaseWrapper. Deletion first makes sure a definition is not
 * used by requisitions, testing headers or product mappings, then removes child rows before the
 * header row. The lookups cover duplicate test names, stepping to the previous or next definition
 * by id, the header and parameter data used for export, and PRT rows split into consumables and
 * tools. The last pair of methods returns the next QC requisition number, optionally on a Database
 * the caller already holds. Failures inside the try blocks come back as fallback values (false,
 * empty objects, null or a message) instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common.DataStructs;
using Focus.Common;

using Focus.QC.DataStructs;

namespace Focus.QC.BL
{
    public partial class QualityControlBL
    {
        /// <summary>
        /// Deletes each listed test definition in list order and returns true when all are removed.
        /// It stops at the first definition still in use, sets strMsg to a message naming it and
        /// returns false; definitions earlier in the list have already been deleted by then. An
        /// exception also returns false, with its message in strMsg.
        /// </summary>
        public bool DeleteQCTestDefDtlsById(List<IdNamePair> arrTestDefheaderId, ref string strMsg, int iCompanyId)
        {
            Database db;
            DbCommand cmd = null;
            db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            string strQuery = "";
            try
            {
                for (int i = 0; i < arrTestDefheaderId.Count(); i++)
                {
                    // Adds the reference counts from the company-suffixed requisition body and
                    // testing header tables and from the product mapping table; any total above
                    // zero blocks the delete.
                    strQuery = String.Format(@"select sum(Cunt) from (
                                            select Count(*) Cunt from tQC_RequisitionBody{0} where iTestDefHeaderId={1}
                                            Union All
                                            select Count(*) Cunt from tQC_TestingHeader{0} where iTestDefHeaderId={1}
                                            Union All
                                            select Count(*) Cunt from mQC_ProductTestMapping where iTestDefHeaderId={1}) #temp", GetSuffix(iCompanyId), arrTestDefheaderId[i].ID);
                    cmd = db.GetSqlStringCommand(strQuery);
                    // A CommandTimeout of 0 lets the command run with no time limit; every command
                    // in this file sets it.
                    cmd.CommandTimeout = 0;
                    int iRows = Convert.ToInt32(db.ExecuteScalar(cmd));
                    if (iRows <= 0)
                    {

                        string strTestDefExtraHeader = string.Empty;
                        string strTestDefDeaderTag = string.Empty;

                        // The inner string.Format, which has no arguments, turns {{0}} into {0},
                        // so the outer String.Format can then put in the header id.
                        strTestDefDeaderTag = String.Format(string.Format(@"if exists (select name from sys.tables where name = 'mQC_TestDefExtraBody')
                                                Begin
                                                delete from mQC_TestDefExtraBody where iTestDefBodyId in (select iTestDefBodyId from mQC_TestDefinitionBody where iTestDefHeaderId = {{0}})
                                                end "), arrTestDefheaderId[i].ID);
                        // Each optional table is wrapped in an existence check on sys.tables, so
                        // the batch still runs on databases where that table is absent.
                        strTestDefExtraHeader = String.Format(string.Format(@"if exists (select name from sys.tables where name = 'mQC_TestDefExtraHeader')
                                                Begin
                                                delete from mQC_TestDefExtraHeader where iTestDefHeaderId = {{0}};
                                                end "), arrTestDefheaderId[i].ID);
                        strTestDefDeaderTag += String.Format(string.Format(@"   if exists (select name from sys.tables where name = 'mQC_TestDefHeaderTagwiseDetails')
                                                Begin
                                                delete from mQC_TestDefHeaderTagwiseDetails where iTestDefHeaderId = {{0}};
                                                end "), arrTestDefheaderId[i].ID);

                        // Batch order: extra body rows and tagwise details first, then body rows,
                        // then the extra header, and the header row last, so child rows go before
                        // their parent.
                        strQuery = String.Format(@"{1};
                                                delete from mQC_TestDefinitionBody where iTestDefHeaderId={0};
                                                {2};
                                                delete from mQC_TestDefinitionHeader where iTestDefHeaderId={0};", arrTestDefheaderId[i].ID,strTestDefDeaderTag,strTestDefExtraHeader);

                        cmd = db.GetSqlStringCommand(strQuery);
                        cmd.CommandTimeout = 0;
                        int iRowAffected = db.ExecuteNonQuery(cmd);

                        strQuery = string.Empty;
                        // PRT rows for the definition are removed in a separate command after the
                        // main batch.
                        strQuery = String.Format("delete from mQC_TestDefPRT where iTestDefHeaderId = {0}", arrTestDefheaderId[i].ID);
                        cmd = db.GetSqlStringCommand(strQuery);
                        cmd.CommandTimeout = 0;
                        db.ExecuteNonQuery(cmd);

                        // The alert for the definition is removed only when the batch reported
                        // affected rows; the numeric arguments are passed as they stand.
                        if (iRowAffected > 0)
                        {
                            Masters.BL.Alert objAlert = new Masters.BL.Alert();
                            objAlert.DeleteAlert(0, 25, 1, arrTestDefheaderId[i].ID, iCompanyId);

                        }
                    }
                    else
                    {
                        strMsg = "Cannot Delete this Test " + arrTestDefheaderId[i].Name + ", Already in Use";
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
        /// Returns true when at least one definition already has the trimmed name. The name goes in
        /// as a parameter, and the match follows the column's SQL collation. Any exception makes it
        /// return false, the same result as a name that is not found.
        /// </summary>
        public bool CheckTestNameExists(string sTestName, int iCompanyId)
        {
            Database db;
            DbCommand cmd = null;
            db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            try
            {
                string sTrimmedName = sTestName.Trim();
                string strQuery = "select Count(*) from mQC_TestDefinitionHeader where sTestName=@sTestName";
                cmd = db.GetSqlStringCommand(strQuery);
                cmd.CommandTimeout = 0;
                db.AddInParameter(cmd, "@sTestName", DbType.String, sTrimmedName);
                int iRows = Convert.ToInt32(db.ExecuteScalar(cmd));

                if (iRows <= 0)
                    return false;
                else
                    return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Finds the neighbouring definition by id and loads its details through
        /// GetTestDefinitionDtls. bPreviuse selects the previous one, otherwise the next one. An
        /// exception returns an empty list.
        /// </summary>
        public List<TestDefinitionHeader> GetPreviousOrNextIdData(int iCurrentId, bool bPreviuse, int iCompanyId)
        {
            Database db;
            DbCommand cmd = null;
            db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            List<TestDefinitionHeader> DocNo = new List<TestDefinitionHeader>();

            // When the current id is 0 there is nothing after it, so a next request returns the
            // empty list without querying.
            if (iCurrentId == 0 && !bPreviuse)
                return DocNo;

            try
            {
                int iId = 0;

                string strQuery = string.Empty;
                if (!bPreviuse && iCurrentId > 0)
                {
                    // Next: a single row whose id is greater than the current id.
                    strQuery = string.Format(@"select top 1 isnull(iTestDefHeaderId,0) iTestDefHeaderId, sDocNo from mQC_TestDefinitionHeader where iTestDefHeaderId>{0}", iCurrentId);
                }
                else
                {
                    // Previous: the largest id below the current one, or the largest id overall
                    // when the current id is 0. For ids 3, 7 and 9, current 7 gives 3 and current
                    // 0 gives 9. If nothing qualifies, ISNULL yields 0, no header has that id, and
                    // no row comes back.
                    strQuery = string.Format(@"select sDocNo, iTestDefHeaderId from mQC_TestDefinitionHeader where iTestDefHeaderId in(
                                                select ISNULL(max(iTestDefHeaderId), 0) iTestDefHeaderId from mQC_TestDefinitionHeader  where 1=1 {0} )",
                       iCurrentId == 0 ? "" : " and iTestDefHeaderId <" + iCurrentId.ToString());
                }

                cmd = db.GetSqlStringCommand(strQuery);
                cmd.CommandTimeout = 0;

                IDataReader rec = db.ExecuteReader(cmd);
                string strDocNo = string.Empty;

                // If more than one row comes back, the last one read wins; if none does, iId stays
                // 0 and strDocNo stays empty.
                while (rec.Read())
                {
                    strDocNo = rec["sDocNo"].ToString();
                    iId = Convert.ToInt32(rec["iTestDefHeaderId"]);
                }

                rec.Close();

                string strMsg = string.Empty;
                int iTotalRecords = 0;
                // Both results go to GetTestDefinitionDtls with RecordOrder.All and a page value
                // of 0; the strMsg and total-record outputs are ignored here.
                DocNo = GetTestDefinitionDtls(iId, strDocNo, ref strMsg, QC.DataStructs.RecordOrder.All, 0, ref iTotalRecords, iCompanyId);

                return DocNo;
            }
            catch (Exception ex)
            {
                return DocNo;
            }
        }

        /// <summary>
        /// Builds the export object for one definition: header fields first, then its parameter
        /// rows in lstBobyDetailsXL. An exception returns a new, empty TestDefinitionHeaderXL.
        /// </summary>
        public TestDefinitionHeaderXL GetTestDefinitionDataForExport(int iTestHeaderId, int iCompanyId,int InvMasterId)
        {
            try
            {
                Database db;
                db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                IDataReader rec = null;
                DbCommand cmd;

                TestDefinitionHeaderXL objsest = new TestDefinitionHeaderXL();
                string strQuery = string.Empty;
                string strViewName = string.Empty;
                // Row is not a row counter; it becomes the decimal scale in the body query, so
                // specs and tolerance come back with two decimal places (a stored 12.3456 is
                // returned as 12.35).
                int Row = 2;

                if (InvMasterId > 0)
                {
                    // With a positive InvMasterId, the warehouse view name is built as 'v' +
                    // sModule + '_' + sMasterName from cCore_MasterDef; otherwise strViewName
                    // stays empty.
                    strQuery = string.Format(string.Format(@"select 'v' + sModule + '_' + sMasterName as ViewName  from cCore_MasterDef where iMasterTypeId = {0}", InvMasterId));
                    strViewName = Convert.ToString(db.ExecuteScalar(CommandType.Text, strQuery));
                }

                // With no view name, "--" goes at the start of the lines that read the warehouse
                // code and name columns and join the view, so SQL treats the rest of each of those
                // lines as a comment and the query runs without them.
                string comment = strViewName.Length > 0 ? "" : "--";

                strQuery = string.Empty;

                // The employee join is an inner join, so a header whose iAllottedTo matches no
                // employee returns no row. The object then keeps its default header fields, but
                // the body rows are still read.
                strQuery = string.Format(string.Format(@"select iTestDefHeaderId,sDocNo,iDate,sTestName,bTestType,ISNULL(iFailedWarehouse,0) iFailedWarehouse,
                                            ISNULL(iPassedWarehouse,0) iPassedWarehouse,ISNULL(iAllottedTo,0) iAllottedTo,iTestDurationType,
                                            iTestDuration,bReTestApplicable,iSampleSizeType,dSampleSize,iRoundType,mPay_Employee.sName AllotedName,mPay_Employee.sCode AllotedCode
                                            {0} ,Passed.sCode PassedWarehouseCode,Passed.sName PassedWareHouseName,Failed.sCode FailedWarehouseCode,Failed.sName FailedWareHouseName
                                            from mQC_TestDefinitionHeader TestHeader
                                            inner join mPay_Employee on mPay_Employee.iMasterId = TestHeader.iAllottedTo
                                            {1} inner join {2} Passed on Passed.iMasterId = TestHeader.iPassedWarehouse
                                            {3} inner join {4} Failed on Failed.iMasterId = TestHeader.iFailedWarehouse
                                            where TestHeader.iTestDefHeaderId = {5}", comment,comment, strViewName, comment, strViewName, iTestHeaderId));

                cmd = db.GetSqlStringCommand(strQuery.ToString());
                cmd.CommandTimeout = 0;
                rec = db.ExecuteReader(cmd);

                if (rec.Read())
                {
                    objsest.TestDefHeaderId = Convert.ToInt32(rec["iTestDefHeaderId"]);
                    objsest.DocNo = Convert.ToString(rec["sDocNo"]);
                    objsest.iDate = Convert.ToInt32(rec["iDate"]);
                    objsest.TestName = Convert.ToString(rec["sTestName"]);
                    objsest.TestType = Convert.ToByte(rec["bTestType"]);
                    objsest.FailedWarehouse = Convert.ToInt32(rec["iFailedWarehouse"]);
                    objsest.PassedWarehouse = Convert.ToInt32(rec["iPassedWarehouse"]);
                    objsest.AllottedTo = Convert.ToInt32(rec["iAllottedTo"]);
                    objsest.TestDurationType = Convert.ToInt16(rec["iTestDurationType"]);
                    objsest.TestDuration = Convert.ToInt32(rec["iTestDuration"]);
                    objsest.bReTestApplicable = Convert.ToBoolean(rec["bReTestApplicable"]);
                    objsest.iSampleSizeType = Convert.ToByte(rec["iSampleSizeType"]);
                    objsest.SampleSize = Convert.ToDecimal(rec["dSampleSize"]);
                    objsest.iRoundType = Convert.ToInt32(rec["iRoundType"]);
                    // A TestType of 0 is shown as "Sample Check", and any other value as "Total
                    // Check".
                    objsest.TestTypeName = objsest.TestType == 0 ? "Sample Check" : "Total Check";
                    objsest.AllottedToCode = Convert.ToString(rec["AllotedCode"]);
                    objsest.AllottedToName = Convert.ToString(rec["AllotedName"]);
                    // The warehouse columns exist in the result only when the view joins were
                    // kept, so they are read only under the same condition and are empty strings
                    // otherwise.
                    objsest.PassedWarehouseName = strViewName.Length > 0 ? Convert.ToString(rec["PassedWareHouseName"]) : "";
                    objsest.PassedWarehouseCode = strViewName.Length > 0 ? Convert.ToString(rec["PassedWarehouseCode"]) : "";
                    objsest.FailedWarehouseCode = strViewName.Length > 0 ? Convert.ToString(rec["FailedWarehouseCode"]) : "";
                    objsest.FailedWarehouseName = strViewName.Length > 0 ? Convert.ToString(rec["FailedWareHouseName"]) : "";
                }
                rec.Close();

                strQuery = string.Empty;

                // Each body row is joined to its QC parameter for the parameter code and name; a
                // body row with no matching parameter is left out.
                strQuery = string.Format(@"select mQC_TestDefinitionBody.iTestDefBodyId,iParameterId,iResultType,cast(dMinSpec as decimal(18,{1}))dMinSpec,cast(dMaxSpec as decimal(18,{1}))dMaxSpec,
                                            sPassedFrom,sPassedTo,mQC_QCParameters.sName ParameterName,mQC_QCParameters.sCode ParameterCode
                                            ,cast(dTolerance as decimal(18,{1}))dTolerance from mQC_TestDefinitionBody 
                                            inner join mQC_QCParameters on mQC_QCParameters.iMasterId = mQC_TestDefinitionBody.iParameterId where iTestDefHeaderId = {0}", iTestHeaderId, Row);

                cmd = db.GetSqlStringCommand(strQuery);
                cmd.CommandTimeout = 0;
                rec = db.ExecuteReader(cmd);

                List<TestDefinitionBodyXL> objBody = new List<TestDefinitionBodyXL>();

                while (rec.Read())
                {
                    TestDefinitionBodyXL objBodyNew = new TestDefinitionBodyXL();
                    objBodyNew.TestDefBodyId = Convert.ToInt32(rec["iTestDefBodyId"]);
                    objBodyNew.ParameterId = Convert.ToInt32(rec["iParameterId"]);
                    objBodyNew.ParameterCode = Convert.ToString(rec["ParameterCode"]);
                    objBodyNew.ParameterName = Convert.ToString(rec["ParameterName"]);
                    objBodyNew.ResultType = Convert.ToInt32(rec["iResultType"]);
                    objBodyNew.MinSpec = Convert.ToDecimal(rec["dMinSpec"]);
                    objBodyNew.MaxSpec = Convert.ToDecimal(rec["dMaxSpec"]);
                    objBodyNew.PassedFrom = Convert.ToString(rec["sPassedFrom"]);
                    objBodyNew.PassedTo = Convert.ToString(rec["sPassedTo"]);
                    objBodyNew.Tolerance = Convert.ToDecimal(rec["dTolerance"]);
                    objBody.Add(objBodyNew);
                }
                rec.Close();

                objsest.lstBobyDetailsXL = objBody;
                return objsest;
            }
            catch (Exception ex)
            {
                return new TestDefinitionHeaderXL();
            }
        }

        /// <summary>
        /// Returns all PRT rows of a definition. On an exception it logs the message to strLogFile
        /// and returns an empty list.
        /// </summary>
        public List<TestDefPRT> GetTestPRTToolsData(int iTestDefHeaderID, int iCompanyId)
        {
            try
            {
                List<TestDefPRT> lstprt = new List<TestDefPRT>();
                IDataReader rec = null;
                Database db;
                db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                DbCommand cmd;
                string strQuery = string.Format(string.Format(@"select * From mQC_TestDefPRT where iTestDefHeaderId = {0}", iTestDefHeaderID));
                cmd = db.GetSqlStringCommand(strQuery);
                cmd.CommandTimeout = 0;
                rec = db.ExecuteReader(cmd);
                while (rec.Read())
                {
                    TestDefPRT objPRT = new TestDefPRT();
                    objPRT.Id = Convert.ToInt32(rec["iId"]);
                    objPRT.iPRT = Convert.ToInt32(rec["iPRT"]);
                    objPRT.iPRTType = Convert.ToInt32(rec["iPRTType"]);
                    objPRT.iTestDefHeaderId = Convert.ToInt32(rec["iTestDefHeaderId"]);
                    objPRT.sValue = Convert.ToString(rec["sValue"]);
                    // iPRTType 0 marks a consumable, so iPRT is copied into iPRTConsumable; any
                    // other type copies it into iPRTTools, and the other property is not set here.
                    if (objPRT.iPRTType == 0)
                    {
                        objPRT.iPRTConsumable = objPRT.iPRT;
                    }
                    else
                    {
                        objPRT.iPRTTools = objPRT.iPRT;
                    }
                    lstprt.Add(objPRT);
                }
                rec.Close();
                return lstprt;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return new List<TestDefPRT>();
            }
        }

        /// <summary>
        /// Convenience overload that passes no Database, so the other overload opens one for the
        /// company.
        /// </summary>
        public string GetMaxNoForQCRequisition(string strVoucherNo,int iCompanyId)
        {
            return GetMaxNoForQCRequisition(strVoucherNo, iCompanyId, null);
        }
        /// <summary>
        /// Returns the next requisition number as text from the SQL that GetNextOrderNo builds.
        /// Passing db lets a caller run the lookup on a Database it already holds.
        /// </summary>
        public string GetMaxNoForQCRequisition(string strVoucherNo,int iCompanyId,Database db)
        {
            try
            {
                if (db == null)
                    db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                DbCommand cmd = null;
                try
                {
                    string strDocNo = string.Empty;
                    // The requisition header table name carries the company suffix and a
                    // ReadUnCommitted hint, and it is passed with the voucher number and the id
                    // and number columns.
                    string strSqlCmd = GetNextOrderNo(string.Format("tQC_RequisitionHeader{0} with (ReadUnCommitted)", GetSuffix(iCompanyId)), strVoucherNo, "iReqHeaderId, sRequisitionNo");
                    cmd = db.GetSqlStringCommand(strSqlCmd);
                    cmd.CommandTimeout = 0;
                    return Convert.ToString(db.ExecuteScalar(cmd));
                }
                catch(Exception exx)
                {
                    // A failure while building or running the command returns null.
                    return null;
                }
            }
            catch (Exception ex)
            {
                // A failure outside the inner block, such as getting the database, returns the
                // exception message in place of a number, so callers cannot tell the two apart by
                // type alone.
                return (ex.Message);
            }

        }

    }
}
