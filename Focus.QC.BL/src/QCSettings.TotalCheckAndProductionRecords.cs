/*
 * Reads quality-control and production records for one company and returns them as data objects,
 * lists or yes/no answers. Each method gets a fresh Database for the company from DatabaseWrapper,
 * builds SQL text with string.Format, runs it through a reader or ExecuteScalar, and copies
 * columns onto a new object or list. The record getters catch exceptions, copy the message into
 * the ref error string and return null. The two authorisation checks have no try/catch, so their
 * exceptions reach the caller. Calls do not depend on one another; GetPIORecordDetails also uses
 * the class field m_objCalType for its date conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Focus.DatabaseFactory;
using System.Data.Common;
using System.Data;
using Focus.Common.DataStructs;
using Focus.QC.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.RD.DataStructs;
using DravaTra.DataStructs;
using Focus.TranSettings.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.QC.BL
{
    public partial class QCSettings
    {
        private string m_strPlanName = string.Empty;

        #region Get methods
        /// <summary>
        /// Gets the total check record based on its header Id
        /// </summary>
        public QCTotalCheckHeader GetTotalCheckRecordDetails(QCScreen iTypeId, int iCompanyId, int iUserId, int iDetailId, ref int iErrorNo, ref string strErrorMsg)
        {
           

            Database _dbase = null;

            if (_dbase == null)
            {
                // _dbase is a local, so every call asks DatabaseWrapper for the company database
                // again and nothing is kept between calls.
                _dbase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            // If the query finds no row, this object is returned with all default values. A caller
            // therefore gets null only after an exception, never for a missing id.
            QCTotalCheckHeader objBE = new QCTotalCheckHeader();
            DbCommand dbCommand = null;
            string sSQL = string.Empty;
            try
            {

                // The isnull wrappers turn a null series tag, RMA flag or auth status into 0.
                // Convert.ToInt32 would throw on DBNull, and the method would then return null.
                sSQL = string.Format(@"select sDocNo,iTotalTestHeaderId,TotalTestHeader.iReqHeaderId,iReqBodyId,TotalTestHeader.iTestDefHeaderId,iProductID,iFinalResult,    
                                        sNarration,iApprovedBy, fQtyAvailable,iCheckedby,fQtyTested,bPrefix,sPrefix,fQtyFailed ,fQtyPassed,iDate,isnull(iSeriesTag,0) iSeriesTag,isnull(bRMA,0) bRMA ,isnull(TotalTestHeader.iAuthStatus,0) iAuthStatus
                                        from tQC_TotalTestHeader_0  TotalTestHeader
                                        where TotalTestHeader.iTotalTestHeaderId={1}", FConvert.GetSuffix(iCompanyId), iDetailId);



                dbCommand = _dbase.GetSqlStringCommand(sSQL);

                IDataReader dr = _dbase.ExecuteReader(dbCommand);
                if (dr.Read())
                {
                    // A second fresh object replaces the one made above once a row is found.
                    // Columns read without isnull must be non-null here, or the conversion throws
                    // and the catch returns null.
                    objBE = new QCTotalCheckHeader();
                    objBE.sDocNo = Convert.ToString(dr["sDocNo"]);
                    objBE.iTotalTestHeaderId = Convert.ToInt64(dr["iTotalTestHeaderId"]);
                    objBE.iReqHeaderId = Convert.ToInt32(dr["iReqHeaderId"]);
                    objBE.iReqBodyId = Convert.ToInt32(dr["iReqBodyId"]);
                    objBE.iTestDefHeaderId = Convert.ToInt32(dr["iTestDefHeaderId"]);
                    objBE.iProductId = Convert.ToInt32(dr["iProductID"]);                   
                    objBE.iFinalResult = Convert.ToInt32(dr["iFinalResult"]);
                    objBE.sNarration = Convert.ToString(dr["sNarration"]);
                    objBE.iApprovedBy = Convert.ToInt32(dr["iApprovedBy"]);
                    objBE.fQtyAvailable = Convert.ToDecimal(dr["fQtyAvailable"]);
                    objBE.iCheckedBy = Convert.ToInt32(dr["iCheckedby"]);
                    objBE.fQtyTested = Convert.ToDecimal(dr["fQtyTested"]);
                    // bPrefix and bRMA are stored as integers in this header, while
                    // GetQuantityBreakUpRecordDetails reads its bRMA as a Boolean.
                    objBE.bPrefix = Convert.ToInt32(dr["bPrefix"]);
                    objBE.sPrefix = Convert.ToString(dr["sPrefix"]);
                    objBE.fQtyFailed = Convert.ToDecimal(dr["fQtyFailed"]);
                    objBE.fQtyPassed = Convert.ToDecimal(dr["fQtyPassed"]);
                    objBE.iDate = Convert.ToInt32(dr["iDate"]);
                    objBE.iSeriesTag = Convert.ToInt32(dr["iSeriesTag"]);
                    objBE.bRMA = Convert.ToInt32(dr["bRMA"]);
                    objBE.iAuthStatus = Convert.ToInt32(dr["iAuthStatus"]);
                     
                }
                dr.Close();
            }
            catch (Exception exp)
            {
                // Only the message is reported; iErrorNo keeps whatever value the caller passed
                // in.
                strErrorMsg = exp.Message;
                return null;
            }
            return objBE;
        }
        /// <summary>
        /// Gets the Quantity BreakUp details based on the BreakUp Id
        /// </summary>
        public QuantityBreakUpData GetQuantityBreakUpRecordDetails(QCScreen iTypeId, int iCompanyId, int iUserId, int iDetailId, ref int iErrorNo, ref string strErrorMsg)
        {
            Database _dbase = null;

            if (_dbase == null)
            {
                _dbase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            QuantityBreakUpData objBE = new QuantityBreakUpData();
            DbCommand dbCommand = null;
            string sSQL = string.Empty;
            try
            {

                // The inner join drops a breakup whose requisition header row is absent, leaving
                // the default object. The left join to requisition body rows, grouped by allotted
                // user, can give one row per distinct user, and top 1 keeps just one of them. The
                // while loop below therefore runs at most once.
                sSQL = string.Format(@"select top 1 iBreakUpId,sDocNo,Breakup.iReqHeaderId,Breakup.iProductId,Breakup.iDate,fQuantity,fPassedQuantity,fFailedQuantity,iPassedWareHouse,iFailedWareHouse,isnull(bRMA,0) bRMA,iApprovedBy
                                            ,isnull(ReqHeader.bClose,0) bClose,Breakup.iAuthStatus
                                            from tQC_QuantityBreakupHeader_0 Breakup
                                            inner join tQC_RequisitionHeader_0 ReqHeader on  ReqHeader.iReqHeaderId=Breakup.iReqHeaderId                                                
                                            left  join (select isnull( iAllotedTo,0) iAllotedTo,iReqHeaderId  from tQC_RequisitionBody_0
                                            group by iAllotedTo,iReqHeaderId) ReqBodyUser on ReqBodyUser.iReqHeaderId=Breakup.iReqHeaderId
                                            where iBreakUpId={1} ", FConvert.GetSuffix(iCompanyId), iDetailId);

                dbCommand = _dbase.GetSqlStringCommand(sSQL);

                IDataReader dr = _dbase.ExecuteReader(dbCommand);
                while (dr.Read())
                {
                    objBE.iBreakUpId = Convert.ToInt64(dr["iBreakUpId"]);
                    objBE.sDocNo = Convert.ToString(dr["sDocNo"]);
                    objBE.iReqHeaderId = Convert.ToInt32(dr["iReqHeaderId"]);
                    objBE.iProductId = Convert.ToInt32(dr["iProductId"]);
                    objBE.iDate = Convert.ToInt32(dr["iDate"]);
                    objBE.fQuantity = Convert.ToDecimal(dr["fQuantity"]);
                    objBE.fPassedQuantity = Convert.ToDecimal(dr["fPassedQuantity"]);
                    objBE.fFailedQuantity = Convert.ToDecimal(dr["fFailedQuantity"]);
                    objBE.iPassedWareHouse = Convert.ToInt32(dr["iPassedWareHouse"]);
                    objBE.iFailedWareHouse = Convert.ToInt32(dr["iFailedWareHouse"]);
                    // Convert.ToBoolean on the numeric column gives true for any non-zero value,
                    // so 0 is false and 1 is true. The same applies to bClose from the requisition
                    // header.
                    objBE.bRMA = Convert.ToBoolean(dr["bRMA"]);
                    objBE.iApprovedBy = Convert.ToInt32(dr["iApprovedBy"]);
                    objBE.bClose = Convert.ToBoolean(dr["bClose"]);
                    // Unlike bRMA and bClose, iAuthStatus has no isnull in the query. A null there
                    // throws, and the method returns null.
                    objBE.iAuthStatus = Convert.ToInt32(dr["iAuthStatus"]);
                }
                dr.Close();
            }
            catch (Exception exp)
            {
                strErrorMsg = exp.Message;
                return null;
            }
            return objBE;
        }

        /// <summary>
        /// Follows the same shape as the getters above. It returns a new QcModifyTestResult when no
        /// exception occurs, and returns null with the message in strErrorMsg when one does.
        /// </summary>
        public QcModifyTestResult GetModifyTestResultRecordDetails(QCScreen iTypeId, int iCompanyId, int iUserId, int iDetailId, ref int iErrorNo, ref string strErrorMsg)
        {
            Database _dbase = null;

            if (_dbase == null)
            {
                _dbase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            QcModifyTestResult objBE = new QcModifyTestResult();
            DbCommand dbCommand = null;
            string sSQL = string.Empty;
            try
            {

                sSQL = string.Format(@"", FConvert.GetSuffix(iCompanyId), iDetailId);

                dbCommand = _dbase.GetSqlStringCommand(sSQL);

                IDataReader dr = _dbase.ExecuteReader(dbCommand);
                while (dr.Read())
                {
                }
                dr.Close();
            }
            catch (Exception exp)
            {
                strErrorMsg = exp.Message;
                return null;
            }
            return objBE;
        }
        /// <summary>
        /// Answers whether any authorisation row exists for the given type and screen. The screen
        /// enum is cast to its integer value to match iDocumentId.
        /// </summary>
        public bool CheckExistanceOfAuthorisation(QCScreen iScreenTypeId, int iAuthorizationType, int iCompanyId)
        {
            Database _dbase = null;

            if (_dbase == null)
            {
                _dbase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false); 
            }
            string strQuery = string.Empty;
            // The IF EXISTS batch yields exactly one value, 1 or 0, so ExecuteScalar always has a
            // single cell to return. For example, a matching row gives 1, which Convert.ToBoolean
            // turns into true. Rows marked deleted are not filtered out here, unlike in
            // GetProductionAuthCount.
            strQuery = string.Format(@"if Exists (select * from mCore_Authorization_0 where iAuthorizationType={0} and  iDocumentId={1})
                                        select 1 
                                        else 
                                        select 0
                                        ", iAuthorizationType, (int)iScreenTypeId);
            DbCommand dbCommand = null;
            dbCommand = null;
            dbCommand = _dbase.GetSqlStringCommand(strQuery);
            // A CommandTimeout of 0 lets the command run with no time limit.
            dbCommand.CommandTimeout = 0;
            return Convert.ToBoolean(_dbase.ExecuteScalar(dbCommand));
        
        }

        /// <summary>
        /// Returns true only when every test-definition row of the requisition has a non-zero auth
        /// status. Errors are not caught.
        /// </summary>
        public bool CheckAllAuthorisedRecorsForRequisition(int iRequisitionId,int iCompanyId)
        {
            Database _dbase = null;

            if (_dbase == null)
            {
                _dbase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            string strQuery = string.Empty;
            // Each requisition body line with a matching test definition is joined to any sampled
            // or total test header for the same requisition and definition. A line with no test
            // yet gets auth status 0 through isnull and counts as unauthorised. A line with
            // several test documents gives one row per document, and each of those rows is
            // counted.
            strQuery = string.Format(@"Select b.iReqBodyId ,isnull(test.iAuthStatus,0) iAuthStatus
                                        from tQC_RequisitionBody_0 as b 
                                        inner join mQC_TestDefinitionHeader as a On a.iTestDefHeaderId=b.iTestDefHeaderId   
                                        left join (
			                                        select iTestDefHeaderId,iReqHeaderId,sDocNo,iFinalResult,iAuthStatus    
			                                        from  tQC_TestingHeader_0 Group by iReqHeaderId,iTestDefHeaderId,sDocNo,iFinalResult,iAuthStatus
			                                        union all
			                                        select iTestDefHeaderId,iReqHeaderId,sDocNo,iFinalResult,iAuthStatus    
			                                        from  tQC_TotalTestHeader_0 Group by iReqHeaderId,iTestDefHeaderId,sDocNo,iFinalResult,iAuthStatus
			                                        ) test on test.iTestDefHeaderId=b.iTestDefHeaderId and test.iReqHeaderId=b.iReqHeaderId
                                        where b.iReqHeaderId={0}", (Int32)iRequisitionId);

            DbCommand dbCommand = null;
            dbCommand = null;
            dbCommand = _dbase.GetSqlStringCommand(strQuery);
            dbCommand.CommandTimeout = 0;
            IDataReader dr = _dbase.ExecuteReader(dbCommand);
            int iTestDefHeaderIdCount = 0;
            int iAuthStatus = 0;
             while (dr.Read())
             {
                 iTestDefHeaderIdCount ++;
                 // Any non-zero auth status counts as authorised.
                 if (Convert.ToBoolean(dr["iAuthStatus"]))
                 {
                     iAuthStatus++;
                 }
             }

             dr.Close();

             // For example, 3 rows with 2 authorised gives 3 against 2 and returns false. A
             // requisition with no matching rows gives 0 against 0 and returns true.
             if (iTestDefHeaderIdCount == iAuthStatus)
             {
                 return true;
             }

            return false;
        
        }

        /// <summary>
        /// Collects authorisation counts, one per document id, all for authorisation type 8.
        /// iErrorNo reports success as 0 and failure as -1.
        /// </summary>
        public List<int> GetProductionAuthCount(int iCompanyId, ref string strErrorMsg, ref int iErrorNo)
        {
            List<int> objAuthCountList = new List<int>();

            string strQuery = string.Empty;
            try
            {
                Database _dbase = null;

                _dbase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false); 

                // The four selects differ only in iDocumentId (14, 11, 21, then 8) and skip rows
                // marked deleted. UNION ALL keeps every row even when two counts are equal, so a
                // successful run yields four counts.
                strQuery = strQuery = string.Format(@"select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 14 and ISNULL(bMarkDeleted, 0) = 0
                                        Union all
                                        select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 11 and ISNULL(bMarkDeleted, 0) = 0
                                        Union all
                                        select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 21 and ISNULL(bMarkDeleted, 0) = 0
                                        Union all
                                        select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 8 and ISNULL(bMarkDeleted, 0) = 0", 8);
                DbCommand dbCommand = null;
                dbCommand = null;
                dbCommand = _dbase.GetSqlStringCommand(strQuery);
                dbCommand.CommandTimeout = 0;
                IDataReader dr = _dbase.ExecuteReader(dbCommand);

                while (dr.Read())
                {
                    // Each count goes into the list in the order the reader returns the rows.
                    objAuthCountList.Add(Convert.ToInt32(dr["Count"]));
                }
                dr.Close();
                iErrorNo = 0;
                return objAuthCountList;
            }
            catch (Exception exp)
            {
                strErrorMsg = exp.Message;
                // The list already built is still returned, so after a failure it may be empty or
                // hold only the counts read before the exception.
                iErrorNo = -1;
                return objAuthCountList;
            }
        }

        /// <summary>
        /// Builds a fixed list of selectable fields for a production screen. Only the connection
        /// test touches the database; the field lists themselves are constants.
        /// </summary>
        public List<IdNamePair> GetProductionFields(int iCompanyId, int iScreenId, ref string strErrorMsg)
        {
            try
            {
                Database _dbase = null;

                _dbase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false); 
                // Opening and closing a connection tests that the company database is reachable.
                // If it fails, the catch returns null with the message instead of a field list.
                DbConnection dbConn = _dbase.CreateConnection();
                dbConn.Open();
                dbConn.Close();

      
                string strXmlFlatTables = string.Empty;
                string strXmlInnerJoinFlatTables = string.Empty;
                string strXmlLeftJoinFlatTables = string.Empty;
                string strXmlLeftJoinOtherColumns = string.Empty;


                List<IdNamePair> Fields = new List<IdNamePair>();
                // IDs restart at 1 for each screen and are positions within that screen's list.
                // Screen 14 gives 2 fields, the second tagged as a date. Screen 11 gives 7 fields
                // and screen 21 gives 5.
                if (iScreenId == 14)
                {
                    Fields.Add(new IdNamePair() { ID = 1, Name = "PIO Number", Tag = MasterDataType.Other });
                    Fields.Add(new IdNamePair() { ID = 2, Name = "PIO Date", Tag = MasterDataType.Date });
                }
                else if (iScreenId == 11)
                {
                    Fields.Add(new IdNamePair() { ID = 1, Name = "BOM Name", Tag = MasterDataType.Other });
                    Fields.Add(new IdNamePair() { ID = 2, Name = "BOM Code", Tag = MasterDataType.Other });
                    Fields.Add(new IdNamePair() { ID = 3, Name = "Description", Tag = MasterDataType.Other });
                    Fields.Add(new IdNamePair() { ID = 4, Name = "BOM Type", Tag = MasterDataType.Other });
                    Fields.Add(new IdNamePair() { ID = 5, Name = "Remarks", Tag = MasterDataType.Other });
                    Fields.Add(new IdNamePair() { ID = 6, Name = "Product Name", Tag = MasterDataType.Other });
                    Fields.Add(new IdNamePair() { ID = 7, Name = "Product Code", Tag = MasterDataType.Other });
                }

                else if (iScreenId == 21)
                {
                    Fields.Add(new IdNamePair() { ID = 1, Name = "Routing Code", Tag = MasterDataType.Other });
                    Fields.Add(new IdNamePair() { ID = 2, Name = "Routing Desc", Tag = MasterDataType.Other });
                    Fields.Add(new IdNamePair() { ID = 3, Name = "BOM Name", Tag = MasterDataType.Other });
                    Fields.Add(new IdNamePair() { ID = 4, Name = "BOM Code", Tag = MasterDataType.Other });    
                    Fields.Add(new IdNamePair() { ID = 5, Name = "Version NO", Tag = MasterDataType.Other });                   
                }
                else
                {
                    // Any other screen id, including 8 or an unknown value, falls to this branch
                    // and gets these 3 fields.
                    Fields.Add(new IdNamePair() { ID = 1, Name = "ProdOrder No", Tag = MasterDataType.Other });
                    Fields.Add(new IdNamePair() { ID = 2, Name = "Ref Order No", Tag = MasterDataType.Other });
                    Fields.Add(new IdNamePair() { ID = 3, Name = "Out Source", Tag = MasterDataType.Other });
                }
                return Fields;

            }

            catch (Exception exp)
            {
                strErrorMsg = exp.Message;
                return null;
            }
            
        }

        public MRPPIOHeader GetPIORecordDetails(ProductionScreen iTypeId, int iCompanyId, int iUserId, int iRoleId, int iDetailId, ref int iErrorNo, ref string strErrorMsg)
        {
            Database _dbase = null;

            if (_dbase == null)
            {
                _dbase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            MRPPIOHeader objBE = new MRPPIOHeader();
            DbCommand dbCommand = null;
            string sSQL = string.Empty;
            // FDateTime is built from the class field m_objCalType. It converts the integer dates
            // stored in the tables into DateTime values below.
            FDateTime objDateTime = new FDateTime(m_objCalType);
            try
            {

                // Here {0} is used, so both PIO tables carry the company suffix. The subquery
                // takes the earliest due date among the PIO's detail lines. Because it is an inner
                // join, a PIO with no detail lines returns no row, and the default object is
                // returned.
                sSQL = string.Format(@"select PIO.iPIOId,PIO.sDocNo,PIO.iDate,isnull(PIODet.iDuedate,0) iDuedate from tMrp_PIO{0} PIO 
                                            Join (Select MIN(iDuedate) iDuedate,iPIOId From tMrp_PIODetails{0} Group By iPIOId) PIODet on PIO.iPIOId = PIODet.iPIOId
                                            where PIO.iPIOId={1}", FConvert.GetSuffix(iCompanyId), iDetailId);


                dbCommand = _dbase.GetSqlStringCommand(sSQL);

                IDataReader dr = _dbase.ExecuteReader(dbCommand);
                if (dr.Read())
                {
                    objBE.iPIOId = Convert.ToInt32(dr["iPIOId"]);
                    objBE.sDocNo = Convert.ToString(dr["sDocNo"]);
                    objBE.iDate = Convert.ToInt32(dr["iDate"]);
                    // Both the raw integer date and its DateTime form are kept, so callers can use
                    // either. The due date goes through isnull, so a PIO whose detail lines all
                    // lack a due date is converted from 0.
                    objBE.DocumentDate = objDateTime.IntToDateTime(Convert.ToInt32(dr["iDate"]));
                    objBE.DocumentDueDate = objDateTime.IntToDateTime(Convert.ToInt32(dr["iDuedate"]));
                    objBE.iDocumentDuedate = Convert.ToInt32(dr["iDuedate"]);
                }
                dr.Close();
            }
            catch (Exception exp)
            {
                strErrorMsg = exp.Message;
                return null;
            }
            return objBE;
        }
        #endregion


    }
}
