/*
 * Loads the quality-control documents that are still awaiting approval by a given user, for one of
 * several QC screens, and returns them as QualityControlApproveDetails rows. The method resolves
 * the user's role, builds a screen-specific SQL query that matches pending approval entries either
 * to that role or to the user directly, and runs it through the shared m_objDB database. Each
 * result row is copied into a list item. A security log entry is written before the query and
 * updated after a successful read. On any exception the error text goes to strErrorMsg and the
 * caller gets null instead of a list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using Focus.QC.DataStructs;
using Focus.Common.BL;
using DravaTra.DataStructs;
using Focus.Common.DataStructs;


namespace Focus.QC.BL
{
    public partial class QCSettings
    {
        /// <summary>
        /// Returns the pending-approval list for the screen in iTypeId, an empty list when no rows
        /// match, or null when any step throws. iErrorNo is not assigned here, so callers only see
        /// strErrorMsg on failure. iReviseId is not read in this method.
        /// </summary>
        public List<QualityControlApproveDetails> GetQualityControlScreenWiseApproveDetails(MRPScreens iTypeId, int iCompanyId, int iUserId, int iReviseId, ref Int32 iErrorNo, ref string strErrorMsg)
        {

            // m_objDB is an instance field shared by the other QCSettings members. It is created
            // from iCompanyId only when still null, so once set it is reused on later calls
            // whatever company id they pass.
            if (m_objDB == null)
                m_objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            // The result list is created before the try block so that the code after the catch can
            // return it. An exception returns null before it is ever returned.
            List<QualityControlApproveDetails> objQualityControlWeb = new List<QualityControlApproveDetails>();
            DbCommand cmd = null;
            string strSQL = string.Empty;
            Utilities objUtil = new Utilities();

            // The same SecurityLog object and the id returned by the first UpdateLog call are
            // reused after the query, so both log updates go to one entry.
            SecurityLog objSecurityLog = new SecurityLog();
            int iSecrtyLogId = 0;
            try
            {
                string sTypeHeader = string.Empty;
                string sTypeDetail = string.Empty;
                string sJoinHeader = string.Empty;
                string sJoinDetail = string.Empty;
                string sOrderBy = string.Empty;
                string strDateFilter = string.Empty;
                string stTypeHeaderDate = string.Empty;
                string stTypeLocation = string.Empty;
                string stTypeVoucherType = "";
                string stAssetName = "";
                string stRoleUser = "";

                Utilities objUtility = new Utilities();
                // The first log write is marked as an Update. The entry id starts at 0 and is
                // replaced by the id UpdateLog returns.
                objSecurityLog.ActionId = LogActions.GetScreenWiseApproveDetails;
                objSecurityLog.ActionType = AuditActionType.Update;
                objSecurityLog.IntVal = 0;
                objSecurityLog.LogId = this.LogId;
                objSecurityLog.ModuleId = MenuTypes.Master;
                objSecurityLog.ScreenId = 18;
                objSecurityLog.Source = iActionSource;
                objSecurityLog.RecordId = 0;
                iSecrtyLogId = objUtility.UpdateLog(objSecurityLog, iCompanyId, iSecrtyLogId, this.m_objCalType);

      

                int iRoleId = 0;


                // The role id is needed because an approval entry can target either a role or a
                // single user. The query's CASE on bRole picks which of the two ids to compare
                // with iRoleOrUserId.
                iRoleId = new Focus.Masters.BL.MasterCommon(iCompanyId).GetRoleId(iUserId);

                // Only the first three screens get a query. QualityFeedback, QualityGradeUpgrade,
                // QualityAlert and any other value leave strSQL unchanged.
                switch (iTypeId)
                {
                    case MRPScreens.QcSetting:
                         // {0} is the user id and {1} is the role id. For user 7 with role 3, the
                         // filter becomes iRoleOrUserId = Case When bRole = 1 then 3 else 7 end,
                         // so a role-based row matches 3 and a user-based row matches 7. Only
                         // entries with iStatus=0 are returned. The join also fixes the
                         // screen-type id in tCore_QualityControlAuth to the constant shown. The
                         // readuncommitted hint lets the read go ahead without waiting on locks
                         // held by other transactions.
                         strSQL = string.Format(@"select iTestDefHeaderId as documentId,sDocNo as documentNo,iDate as date,iQualityControlScreenTypeId,dSampleSize as quantity,
                                                tCore_QualityControlAuth.iAuthId,iAuthNodeId,mSec_Users.iUserId,sUserName 
                                                from mQC_TestDefinitionHeader with (readuncommitted)
                                                JOIN [tCore_QualityControlAuth] ON [tCore_QualityControlAuth].iDocumentId=mQC_TestDefinitionHeader.iTestDefHeaderId and [tCore_QualityControlAuth].iQualityControlScreenTypeId=9
                                                JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId
                                                --join mFixA_FixedAsset on mFixA_FixedAsset.iMasterId=mQC_TestDefinitionHeader.iAssetId
                                                JOIN mSec_Users on mSec_Users.iUserId=mQC_TestDefinitionHeader.iUserId
                                                Where tCore_QualityControlAuthUser.iStatus=0 
                                                and tCore_QualityControlAuthUser.iRoleOrUserId= Case When bRole = 1 then {1} else {0} end --and mQC_TestDefinitionHeader.iStatus!=5 ",
                                        iUserId, iRoleId);
                        break;
                    case MRPScreens.RequisitionForQC:
                        // Requisition documents use the same approval joins with a different fixed
                        // screen-type id. They also join product, voucher type and transaction
                        // header data, so a requisition with no matching row in any of these inner
                        // joins is left out. The user and role ids are inserted in the same
                        // {0}/{1} order as the other queries.
                        strSQL = string.Format(@"select iReqHeaderId  as documentId,sRequisitionNo as documentNo,tQC_RequisitionHeader_0.iDate as date,iQualityControlScreenTypeId,dQtyAvailable as quantity,tCore_QualityControlAuth.iAuthId,iAuthNodeId,mSec_Users.iUserId,sUserName 
                                                    ,cCore_Vouchers_0.sName sVoucherName,tCore_Header_0.sVoucherNo,vCore_Product.sName sProductName,vCore_Product.sCode sProductCode
                                                    from tQC_RequisitionHeader_0 with (readuncommitted)
                                                    inner join vCore_Product on vCore_Product.iMasterId=tQC_RequisitionHeader_0.iProductId
                                                    JOIN [tCore_QualityControlAuth] ON [tCore_QualityControlAuth].iDocumentId=tQC_RequisitionHeader_0.iReqHeaderId and [tCore_QualityControlAuth].iQualityControlScreenTypeId=11
                                                    JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId

                                                    JOIN mSec_Users on mSec_Users.iUserId=tQC_RequisitionHeader_0.iUserId
                                                    inner join cCore_Vouchers_0 on cCore_Vouchers_0.iVoucherType=tQC_RequisitionHeader_0.iDocType
                                                    inner join tCore_Data_0  on tCore_Data_0.iTransactionId= tQC_RequisitionHeader_0.iTransactionId
                                                    inner join tCore_Header_0 on tCore_Header_0.iHeaderId=tCore_Data_0.iHeaderId
                                                    where tCore_QualityControlAuthUser.iStatus=0 
                                                    and tCore_QualityControlAuthUser.iRoleOrUserId= Case When bRole = 1 then {1} else {0} end --and mFixA_AssetChgValHeader_0.iStatus!=5 ",
                                        iUserId, iRoleId);
                        break;
                    case MRPScreens.TestingForQC:
                        // Testing documents are joined back to their requisition and their test
                        // definition. A test whose requisition or test definition row is missing
                        // does not appear. The CASE turns a null or zero bTestType into the
                        // sample-check label and any other value into the total-check label.
                        strSQL = string.Format(@"select iTestHeaderId as documentId,tQC_TestingHeader_0.sDocNo as documentNo,tQC_TestingHeader_0.iDate as date,iQualityControlScreenTypeId,dQtyTested as quantity,tCore_QualityControlAuth.iAuthId,iAuthNodeId,mSec_Users.iUserId,sUserName 
                                                    ,tQC_RequisitionHeader_0.sRequisitionNo,vCore_Product.sName sProductName,vCore_Product.sCode sProductCode,mQC_TestDefinitionHeader.sTestName, case when isnull(mQC_TestDefinitionHeader.bTestType,0)=0 then 'Sample Check' Else 'Total Check' end TestType,mQC_TestDefinitionHeader.dSampleSize from tQC_TestingHeader_0 with (readuncommitted)
                                                    inner join tQC_RequisitionHeader_0 on tQC_RequisitionHeader_0.iReqHeaderId=tQC_TestingHeader_0.iReqHeaderId
                                                    inner join vCore_Product on vCore_Product.iMasterId=tQC_TestingHeader_0.iProductId
                                                    inner join mQC_TestDefinitionHeader on mQC_TestDefinitionHeader.iTestDefHeaderId=tQC_TestingHeader_0.iTestDefHeaderId
                                                    JOIN [tCore_QualityControlAuth] ON [tCore_QualityControlAuth].iDocumentId=tQC_TestingHeader_0.iTestHeaderId and [tCore_QualityControlAuth].iQualityControlScreenTypeId=12
                                                    JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId
                                                    JOIN mSec_Users on mSec_Users.iUserId=tQC_TestingHeader_0.iUserId
                                                    where tCore_QualityControlAuthUser.iStatus=0 and tCore_QualityControlAuthUser.iRoleOrUserId= Case When bRole = 1 then {1} else {0} end --and mFixA_AssetChgValHeader_0.iStatus!=5 ",
                                     iUserId, iRoleId);
                        break;
                    // These cases add no query text, so strSQL keeps the value it had when the
                    // method started.
                    case MRPScreens.QualityFeedback:
                        break;
                    case MRPScreens.QualityGradeUpgrade:
                        break;
                    case MRPScreens.QualityAlert:
                        break;
                    default:
                        break;
                }

                // The query is plain text with the two integer ids already formatted into it, so
                // no command parameters are added.
                cmd = m_objDB.GetSqlStringCommand(strSQL);
                IDataReader dr;

                // The reader stays open while the branches below read it. Each branch closes it
                // after its last row.
                dr = m_objDB.ExecuteReader(cmd);

                // Every branch below copies the same nine columns in the same way. Any extra
                // columns a query selects, such as product or voucher names, are not copied into
                // the result.
                if (iTypeId == MRPScreens.QcSetting)
                {
                    while (dr.Read())
                    {
                        QualityControlApproveDetails objQualityControl = new QualityControlApproveDetails();
                        // Convert.ToInt32 throws on a DBNull value, so a null in any numeric
                        // column ends the loop in the catch block and the method returns null.
                        objQualityControl.documentId = Convert.ToInt32(dr["documentId"]);
                        objQualityControl.documentNo = dr["documentNo"].ToString();
                        // The date column is copied as a plain integer, with no conversion to a
                        // DateTime.
                        objQualityControl.date = Convert.ToInt32(dr["date"]);
                        objQualityControl.QCScreenTypeId = Convert.ToInt16(dr["iQualityControlScreenTypeId"]);
                        // When the source value is a decimal, Convert.ToInt32 rounds to the
                        // nearest integer, with ties going to the even number. For example, a
                        // sample size of 2.5 becomes 2 and 3.5 becomes 4.
                        objQualityControl.quantity = Convert.ToInt32(dr["quantity"]);
                        // Convert.ToInt16 on the screen type throws OverflowException for values
                        // outside the Int16 range, and that exception is caught below.
                        objQualityControl.AuthId = Convert.ToInt32(dr["iAuthId"]);
                        objQualityControl.AuthNodeId = Convert.ToInt32(dr["iAuthNodeId"]);
                        objQualityControl.UserId = Convert.ToInt32(dr["iUserId"]);
                        // ToString on a DBNull user name does not throw, unlike the numeric
                        // conversions above.
                        objQualityControl.UserName = dr["sUserName"].ToString();
                        objQualityControlWeb.Add(objQualityControl);
                    }
                    // Closing the reader here, before any log update runs, frees the connection
                    // for the UpdateLog call that follows.
                    dr.Close();
                }
                else if (iTypeId == MRPScreens.RequisitionForQC)
                {
                    while (dr.Read())
                    {
                        QualityControlApproveDetails objQualityControl = new QualityControlApproveDetails();
                        objQualityControl.documentId = Convert.ToInt32(dr["documentId"]);
                        objQualityControl.documentNo = dr["documentNo"].ToString();
                        objQualityControl.date = Convert.ToInt32(dr["date"]);
                        objQualityControl.QCScreenTypeId = Convert.ToInt16(dr["iQualityControlScreenTypeId"]);
                        objQualityControl.quantity = Convert.ToInt32(dr["quantity"]);
                        objQualityControl.AuthId = Convert.ToInt32(dr["iAuthId"]);
                        objQualityControl.AuthNodeId = Convert.ToInt32(dr["iAuthNodeId"]);
                        objQualityControl.UserId = Convert.ToInt32(dr["iUserId"]);
                        objQualityControl.UserName = dr["sUserName"].ToString();
                        objQualityControlWeb.Add(objQualityControl);
                    }
                    dr.Close();
                }
                else if (iTypeId == MRPScreens.TestingForQC)
                {
                    while (dr.Read())
                    {
                        QualityControlApproveDetails objQualityControl = new QualityControlApproveDetails();
                        objQualityControl.documentId = Convert.ToInt32(dr["documentId"]);
                        objQualityControl.documentNo = dr["documentNo"].ToString();
                        objQualityControl.date = Convert.ToInt32(dr["date"]);
                        objQualityControl.QCScreenTypeId = Convert.ToInt16(dr["iQualityControlScreenTypeId"]);
                        objQualityControl.quantity = Convert.ToInt32(dr["quantity"]);
                        objQualityControl.AuthId = Convert.ToInt32(dr["iAuthId"]);
                        objQualityControl.AuthNodeId = Convert.ToInt32(dr["iAuthNodeId"]);
                        objQualityControl.UserId = Convert.ToInt32(dr["iUserId"]);
                        objQualityControl.UserName = dr["sUserName"].ToString();
                        objQualityControlWeb.Add(objQualityControl);
                    }
                    dr.Close();
                }
                else if (iTypeId == MRPScreens.QualityFeedback)
                {
                    while (dr.Read())
                    {
                        QualityControlApproveDetails objQualityControl = new QualityControlApproveDetails();
                        objQualityControl.documentId = Convert.ToInt32(dr["documentId"]);
                        objQualityControl.documentNo = dr["documentNo"].ToString();
                        objQualityControl.date = Convert.ToInt32(dr["date"]);
                        objQualityControl.QCScreenTypeId = Convert.ToInt16(dr["iQualityControlScreenTypeId"]);
                        objQualityControl.quantity = Convert.ToInt32(dr["quantity"]);
                        objQualityControl.AuthId = Convert.ToInt32(dr["iAuthId"]);
                        objQualityControl.AuthNodeId = Convert.ToInt32(dr["iAuthNodeId"]);
                        objQualityControl.UserId = Convert.ToInt32(dr["iUserId"]);
                        objQualityControl.UserName = dr["sUserName"].ToString();
                        objQualityControlWeb.Add(objQualityControl);
                    }
                    dr.Close();
                }
                else if (iTypeId == MRPScreens.QualityGradeUpgrade)
                {
                    while (dr.Read())
                    {
                        QualityControlApproveDetails objQualityControl = new QualityControlApproveDetails();
                        objQualityControl.documentId = Convert.ToInt32(dr["documentId"]);
                        objQualityControl.documentNo = dr["documentNo"].ToString();
                        objQualityControl.date = Convert.ToInt32(dr["date"]);
                        objQualityControl.QCScreenTypeId = Convert.ToInt16(dr["iQualityControlScreenTypeId"]);
                        objQualityControl.quantity = Convert.ToInt32(dr["quantity"]);
                        objQualityControl.AuthId = Convert.ToInt32(dr["iAuthId"]);
                        objQualityControl.AuthNodeId = Convert.ToInt32(dr["iAuthNodeId"]);
                        objQualityControl.UserId = Convert.ToInt32(dr["iUserId"]);
                        objQualityControl.UserName = dr["sUserName"].ToString();
                        objQualityControlWeb.Add(objQualityControl);
                    }
                    dr.Close();
                }
                else
                {
                    while (dr.Read())
                    {
                        QualityControlApproveDetails objQualityControl = new QualityControlApproveDetails();
                        objQualityControl.documentId = Convert.ToInt32(dr["documentId"]);
                        objQualityControl.documentNo = dr["documentNo"].ToString();
                        objQualityControl.date = Convert.ToInt32(dr["date"]);
                        objQualityControl.QCScreenTypeId = Convert.ToInt16(dr["iQualityControlScreenTypeId"]);
                        objQualityControl.quantity = Convert.ToInt32(dr["quantity"]);
                        objQualityControl.AuthId = Convert.ToInt32(dr["iAuthId"]);
                        objQualityControl.AuthNodeId = Convert.ToInt32(dr["iAuthNodeId"]);
                        objQualityControl.UserId = Convert.ToInt32(dr["iUserId"]);
                        objQualityControl.UserName = dr["sUserName"].ToString();
                        objQualityControlWeb.Add(objQualityControl);
                    }
                    dr.Close();
                }
                
                    
            }
            catch (Exception ex)
            {
                // Only the exception message is passed back. Returning from inside the catch skips
                // the second log update, so a failed read leaves the log entry with its first,
                // Update-type values.
                strErrorMsg = ex.Message;
                return null;
            }
            // objSecurityLog is assigned before the try block, so this check is always true when
            // control reaches it.
            if (objSecurityLog != null)
            {
                Utilities objUtility = new Utilities();
                objSecurityLog.ActionId = LogActions.GetScreenWiseApproveDetails;
                objSecurityLog.ActionType = AuditActionType.Select;
                // The second write passes the id from the first call and changes the action type
                // to Select, so the same log entry records that the read finished.
                iSecrtyLogId = objUtility.UpdateLog(objSecurityLog, iCompanyId, iSecrtyLogId, this.m_objCalType);
            }
            // The caller gets an empty list, not null, when the query succeeds but returns no
            // rows.
            return objQualityControlWeb;
        }
    }
}
