/*
 * Runs the level-wise authorization of buying and selling price book rows, where a row is one
 * price book id and sequence number. GetPricebookAuthorization calls GetNextLevel, which stores
 * the next unprocessed level in m_iLevel, and then CheckNextLevel, which reads m_iLevel.
 * CheckNextLevel loads the authorization definition and tests each detail's date window, time
 * window and filter against the row. For each match it writes the row's iAuthStatus, records the
 * level and its users in tCore_PriceBookAuth and tCore_PriceBookAuthUsers, and sends alerts, SMS
 * and email; with no match it moves up a level and recurses. The methods share m_objDB, m_iLevel,
 * m_iApplicableLevel and bLevelAvailable. UpdateAlertStatus marks alerts read, and
 * GetPricebookFilterFields lists the filterable columns.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;

using Focus.Common.DataStructs;
using Focus.DatabaseFactory;

using Focus.CoreMasters.DataStructs;
using cm = Focus.CoreMasters.BL;
using tm = Focus.Transactions.BL;
using Focus.TranSettings.BL;

using Focus.Masters.BL;
using mDS=Focus.Masters.DataStructs;

using Focus.TranSettings.DataStructs;

using tmcr = Focus.CoreTransaction.DataStructs;


#endregion

namespace Focus.CoreMasters.BL
{
    public partial class PriceBook : IPriceBook
    {

        #region Update and Read Alert Status


        /// <summary>
        /// Marks price book authorization alerts as read once the given user, or the role resolved
        /// from them, has no pending (iStatus 0) entry left at this price book row. When bRole is
        /// true, iUserId already holds a role id and is used as the role directly. Any exception is
        /// copied into strError and the shared transaction is rolled back, so the caller must not
        /// keep using Trans after an error.
        /// </summary>
        void UpdateAlertStatus(ref string strError, PriceBookAuth objPriceBookAuth, int iUserId, int iCompanyId, ref DbTransaction Trans, bool bRole)
        {
            try
            {
                // Opens the company database only when no earlier call in this instance has set
                // m_objDB.
                if (m_objDB == null)
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                int iRoleId = 0;
                // The role id is needed because approver rows may be stored against a role rather
                // than a user.
                if (!bRole)
                {
                    iRoleId = new MasterCommon(iCompanyId).GetRoleId(iUserId); 
                }
                else
                {
                    iRoleId = iUserId;
                }
                string strQuery = string.Empty;
                // Counts pending rows for this type, price book and sequence. The CASE is
                // evaluated per row: a row with bRole 0 is compared with iUserId, and a row with
                // bRole 1 is compared with iRoleId.
                strQuery = string.Format(@"select count(*) from tCore_PriceBookAuth
                                        JOIN  tCore_PriceBookAuthUsers ON tCore_PriceBookAuth.iAuthId =tCore_PriceBookAuthUsers.iAuthId
                                        WHERE bPriceBookTypeId = {0} AND iPriceBookId = {1} AND iSequenceNumber = {2} 
                                        AND tCore_PriceBookAuthUsers.iStatus = {3} AND 
                                            tCore_PriceBookAuthUsers.iRoleOrUserId = Case when bRole = 0 then {4} else {5} end
                                        ", 
                                        (int)(objPriceBookAuth.ePbType), objPriceBookAuth.PricebookId, objPriceBookAuth.SequenceNo, 0, iUserId, iRoleId);

                DbCommand DBCmd = null;
                DBCmd = m_objDB.GetSqlStringCommand(strQuery);
                                
                // A non-zero count means an entry for this user or role is still pending, so the
                // alerts are left untouched.
                if (Convert.ToInt32(m_objDB.ExecuteScalar(DBCmd, Trans)) == 0)
                {

                    // Reads bRole from the matching approver row to decide whether the alerts
                    // belong to a whole role or to one user. If no row matches, ExecuteScalar
                    // returns null, Convert.ToBoolean(null) gives false, and the single-user
                    // branch runs.
                    strQuery = string.Format(@"select bRole from tCore_PriceBookAuthUsers
                    join tCore_PriceBookAuth on tCore_PriceBookAuth.iAuthId =  tCore_PriceBookAuthUsers.iAuthId
                    where tCore_PriceBookAuth.bPriceBookTypeId = {0} AND tCore_PriceBookAuth.iPriceBookId = {1} 
                        AND iSequenceNumber = {2} AND tCore_PriceBookAuthUsers.iRoleOrUserId = Case when bRole = 0 then {3} else {4} end ",
                                            (int)(objPriceBookAuth.ePbType), objPriceBookAuth.PricebookId, objPriceBookAuth.SequenceNo, iUserId, iRoleId);

                    DBCmd = null;
                    DBCmd = m_objDB.GetSqlStringCommand(strQuery);
                    // Role branch: the alert of every user who holds the role is marked read.
                    if (Convert.ToBoolean(m_objDB.ExecuteScalar(DBCmd, Trans)))
                    {
                        List<int> lstUserId = new List<int>();
                        strQuery = string.Format(@"select iUserId from mSec_Users_Roles With (ReadUncommitted) 
                                        where iYearId = 0 AND iERPRole = {0}", iRoleId);
                        DBCmd = null;
                        DBCmd = m_objDB.GetSqlStringCommand(strQuery);
                        DBCmd.CommandTimeout = 0;

                        // The reader is drained into a list and closed before any alert update, so
                        // no reader stays open on the connection while the updates run.
                        IDataReader drUserList = m_objDB.ExecuteReader(DBCmd, Trans);
                        while (drUserList.Read())
                        {
                            lstUserId.Add(Convert.ToInt32(drUserList[0]));
                        }
                        if (drUserList != null && !drUserList.IsClosed)
                        {
                            drUserList.Close();
                        }
                        for (int i = 0; i < lstUserId.Count; i++)
                        {
                            // The screen id depends on bPBAuthType (buying or selling), and the
                            // record id is the field iPriceBookAuthId.
                            new Alert().UpdateAlertStatus(AlertStatus.Read, lstUserId[i], (int)AlertModule.PriceBook, (bPBAuthType == PriceBookType.Buying)?(int)TransactionPages.PricebookAuthorizationBuying:(int)TransactionPages.PricebookAuthorizationSelling, iPriceBookAuthId, iCompanyId, AlertPurpose.Update);
                        }
                    }
                    else
                    {
                        // User branch: finds this user's update-purpose alerts for the price book
                        // authorization screen and record. Each alert carries serialized data in
                        // biData.
                        strQuery = string.Format(@"Select biData,mCore_Alert.iAlertId From mCore_AlertDetails inner join 
                               mCore_Alert on mCore_Alert.iAlertId =mCore_AlertDetails.iAlertId  
                        Where  iScreenId= {0} and iRecordId={1} and  iModuleId= {2} and mCore_AlertDetails.iUserId={3} and mCore_Alert.iPurposeId = {4}", (bPBAuthType == PriceBookType.Buying) ? (int)TransactionPages.PricebookAuthorizationBuying : (int)TransactionPages.PricebookAuthorizationSelling
                            , iPriceBookAuthId, (int)AlertModule.PriceBook, iUserId, (int)AlertPurpose.Update);

                        DBCmd = null;
                        DBCmd = m_objDB.GetSqlStringCommand(strQuery);
                        DBCmd.CommandTimeout = 0;

                        IDataReader drData = m_objDB.ExecuteReader(DBCmd, Trans);
                        int iAlertId = 0;

                        while (drData.Read())
                        {
                            // biData deserializes to a List<int> whose second item is the sequence
                            // number the alert was raised for. The list must therefore hold at
                            // least two items. When several rows match, the last one read wins;
                            // when none matches, iAlertId stays 0.
                            object obj = ByteArrayToObject((byte[])drData["biData"]);
                            List<int> objt = new List<int>();
                            objt = (List<int>)obj;
                            if (objt[1] == objPriceBookAuth.SequenceNo)
                            {
                                iAlertId = Convert.ToInt32(drData["iAlertId"]);
                            }
                        }
                        drData.Close();
                        //Update Status  
                        strQuery = string.Format(@" Update mCore_AlertDetails set iStatus={0} 
                                    From   mCore_AlertDetails inner join 
                                           mCore_Alert on mCore_Alert.iAlertId =mCore_AlertDetails.iAlertId  
                                    Where  mCore_Alert.iAlertId = {1}", (int)AlertStatus.Read, iAlertId);
                        // The status update runs inside Trans, so it commits or rolls back
                        // together with the caller's work.
                        m_objDB.ExecuteNonQuery(Trans, CommandType.Text, strQuery);

                    }
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                Trans.Rollback();
            }
        }
        #endregion  

        #region PricebookFilter


        /// <summary>
        /// function for Get PriceBook Filter Fields with its values;
        /// </summary>
        /// <param name="iCompanyId">current company</param>
        /// <returns></returns>
        public List<IdNamePair> GetPricebookFilterFields(int iCompanyID,PriceBookType ePbType)
        {
            // bUniqueEven is fixed to true, so the preference query selects only rows whose
            // iFieldId is even (iFieldId % 2 = 0).
            bool bUniqueEven = true;
            // Unlike the other methods here, this one replaces m_objDB on every call instead of
            // reusing an existing instance.
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyID);
            using (DbConnection objConnection = m_objDB.CreateConnection())
            {
                objConnection.Open();
            }
            List<IdNamePair> lstPreference = new List<IdNamePair>();
            IdNamePair objIdNamePair;
            // The preference table name ends with the current year id from FConvert.GetYearId.
            // Each row becomes an IdNamePair holding the field id in ID and the text value in Tag.
            string strPreferenceQuery = string.Format(@"select iFieldId,sValue  from cCore_PreferenceText_{1}  where iCategory=16 and iFieldId % 2 = {0}", bUniqueEven ? 0 : 1, FConvert.GetYearId(iCompanyID));
            IDataReader dr = m_objDB.ExecuteReader(CommandType.Text, strPreferenceQuery.ToString());
            while (dr.Read())
            {
                objIdNamePair = new IdNamePair();
                objIdNamePair.ID = Convert.ToInt32(dr["iFieldId"]);
                objIdNamePair.Tag = Convert.ToString(dr["sValue"]);
                lstPreference.Add(objIdNamePair);
            }
            dr.Close();
            List<IdNamePair> lstColumns = new List<IdNamePair>();
            try
            {
                // In each column entry, ID is the e_PBAuthorizationFilter value, Name is its enum
                // name, and Tag is the column it maps to in the price book details table.
                // ProductName is added without a Tag.
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.PriceBookName, Name = e_PBAuthorizationFilter.PriceBookName.ToString(), Tag = "iPriceBookId" });
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.ProductCode, Name = e_PBAuthorizationFilter.ProductCode.ToString(), Tag = "iProductId" });
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.ProductName, Name = e_PBAuthorizationFilter.ProductName.ToString() });
                // Account code and account name map to the same column: iVendorTagId for buying
                // price books and iAccountId for selling ones.
                if (ePbType == PriceBookType.Buying)
                {
                    lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.AccountCode, Name = e_PBAuthorizationFilter.AccountCode.ToString(), Tag = "iVendorTagId" });
                    lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.AccountName, Name = e_PBAuthorizationFilter.AccountName.ToString(), Tag = "iVendorTagId" });
                }
                else
                {
                    lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.AccountCode, Name = e_PBAuthorizationFilter.AccountCode.ToString(), Tag = "iAccountId" });
                    lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.AccountName, Name = e_PBAuthorizationFilter.AccountName.ToString(), Tag = "iAccountId" });
                }
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.Unit, Name = e_PBAuthorizationFilter.Unit.ToString(), Tag = "iUnit" });
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.Currency, Name = e_PBAuthorizationFilter.Currency.ToString(), Tag = "iCurrency" });
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.Tag, Name = e_PBAuthorizationFilter.Tag.ToString(), Tag = "iTagId" });
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.StartDate, Name = e_PBAuthorizationFilter.StartDate.ToString(), Tag = "iStartDate" });
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.EndDate, Name = e_PBAuthorizationFilter.EndDate.ToString(), Tag = "iEndDate" });             
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.MinQty, Name = e_PBAuthorizationFilter.MinQty.ToString(), Tag = "fMinQty" });
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.MaxQty, Name = e_PBAuthorizationFilter.MaxQty.ToString(), Tag = "fMaxQty" });
                // Rate maps to fVal0 and Val1 to Val13 map to fVal1 to fVal13, so each Val number
                // matches its column suffix.
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.Rate, Name = e_PBAuthorizationFilter.Rate.ToString(), Tag = "fVal0" });
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.Val1, Name = e_PBAuthorizationFilter.Val1.ToString(), Tag = "fVal1" });
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.Val2, Name = e_PBAuthorizationFilter.Val2.ToString(), Tag = "fVal2" }); 
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.Val3, Name = e_PBAuthorizationFilter.Val3.ToString(), Tag = "fVal3" }); 
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.Val4, Name = e_PBAuthorizationFilter.Val4.ToString(), Tag = "fVal4" }); 
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.Val5, Name = e_PBAuthorizationFilter.Val5.ToString(), Tag = "fVal5" }); 
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.Val6, Name = e_PBAuthorizationFilter.Val6.ToString(), Tag = "fVal6" }); 
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.Val7, Name = e_PBAuthorizationFilter.Val7.ToString(), Tag = "fVal7" }); 
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.Val8, Name = e_PBAuthorizationFilter.Val8.ToString(), Tag = "fVal8" }); 
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.Val9, Name = e_PBAuthorizationFilter.Val9.ToString(), Tag = "fVal9" }); 
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.Val10, Name = e_PBAuthorizationFilter.Val10.ToString(), Tag = "fVal10" }); 
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.Val11, Name = e_PBAuthorizationFilter.Val11.ToString(), Tag = "fVal11" }); 
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.Val12, Name = e_PBAuthorizationFilter.Val12.ToString(), Tag = "fVal12" }); 
                lstColumns.Add(new IdNamePair() { ID = (int)e_PBAuthorizationFilter.Val13, Name = e_PBAuthorizationFilter.Val13.ToString(), Tag = "fVal13" });             
                return lstColumns;
            }
            catch (Exception)
            {
                // The bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }
        #endregion


        #region AuthorizationPricebook


        /// <summary>
        /// function for the Aithorization existance 
        /// </summary>
        /// <param name="iCompanyId">current company</param>
        /// <param name="ePbType"> pricebook type</param>
        /// <returns></returns>
        private bool AuthorizationExists(int iCompanyId, PriceBookType ePbType)
        {
            object objval = null;
            // Looks for an active, not-deleted authorization of type 3 whose document id equals
            // the numeric price book type. ExecuteScalar returns null when no row exists, and that
            // makes the method return false.
            string strAuthorizationExists = string.Format(@" Select iAuthorizationId from mCore_Authorization_0  With (ReadUncommitted) 
                    where iAuthorizationType=3 and iDocumentId={0} and isnull(bMarkDeleted,0)=0 and bActive=1 ", (int)ePbType);
            DbCommand DBCmd = null;
            if (m_objDB == null)
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DBCmd = (DbCommand)m_objDB.DbProviderFactory.CreateCommand();
            DBCmd = m_objDB.GetSqlStringCommand(strAuthorizationExists);
            DBCmd.CommandTimeout = 0;
            objval = m_objDB.ExecuteScalar(DBCmd);

            // Both null (no rows) and DBNull (a null column value) count as no authorization.
            if (objval != null && objval != DBNull.Value)
                return true;
            else
                return false;
        }


        /// <summary>
        ///  function for check the pricebook authorization if exists
        /// </summary>
        /// <param name="iCompanyId">current company</param>
        /// <returns></returns>
        public void GetPricebookAuthorization(int iCompanyId,PriceBookAuth objPriceBookAuth, ref DbTransaction Trans, ref int iErrorNo, ref string strError)
        {
            try
            {
                // Records which price book is being authorized so that other members of the class
                // can use the id.
                m_iNewPricebookId = objPriceBookAuth.PricebookId;
                
                // The order matters: GetNextLevel sets m_iLevel, which CheckNextLevel reads. If
                // GetNextLevel fails, it only sets strError, and CheckNextLevel still runs with
                // whatever m_iLevel held before.
                GetNextLevel(iCompanyId, objPriceBookAuth, ref Trans, ref strError);
                CheckNextLevel(iCompanyId, objPriceBookAuth, ref Trans, ref iErrorNo, ref strError);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        
        /// <summary>
        /// function for getting next level to aithorize level wise
        /// </summary>
        /// <param name="iCompanyId">current company</param>
        /// <returns></returns>
        private void GetNextLevel(int iCompanyId, PriceBookAuth objPriceBookAuth, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                int iRetVal = 0;
                string strSql = "";
                // Returns one more than the highest level already recorded for this row through
                // tCore_PriceBookAuth. For example, if levels 0 and 1 are recorded, it returns 2.
                // With no recorded levels, max() is NULL and isnull turns the result into 0. The
                // table suffix comes from iRetVal, which is 0.
                strSql = string.Format(@" Select isnull(max(iLevel)+1,0) iLevel from mCore_AuthorizationDetails_{2} with (readuncommitted)
                                                        inner join tCore_PriceBookAuth with (readuncommitted) on mCore_AuthorizationDetails_{2}.iAuthorizationDetailId=tCore_PriceBookAuth.iAuthNodeId
                                                        where bPriceBookTypeId={0} and iPriceBookId={1} and iSequenceNumber = {3}
                                                        ", (int)objPriceBookAuth.ePbType, objPriceBookAuth.PricebookId, iRetVal, objPriceBookAuth.SequenceNo);
                DbCommand DBCmd = null;
                if (m_objDB == null)
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                DBCmd = (DbCommand)m_objDB.DbProviderFactory.CreateCommand();
                DBCmd = m_objDB.GetSqlStringCommand(strSql);
                DBCmd.CommandTimeout = 0;
                // The query runs without Trans. The readuncommitted hints let it see rows written
                // but not yet committed in the caller's transaction.
                m_iLevel = Convert.ToInt32(m_objDB.ExecuteScalar(DBCmd));
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }
       

        /// <summary>
        /// function for Checking next level is there or not
        /// </summary>
        /// <param name="iCompanyId">current company</param>
        /// <returns></returns>
        private int CheckNextLevel(int iCompanyId, PriceBookAuth objPriceBookAuth, ref DbTransaction Trans, ref int iErrorNo, ref string strError)
        {
            int iLevelId = 0;
            // Picks the details table from the type: selling rows use the selling table, and every
            // other type uses the buying table.
            string spricebookdetails = objPriceBookAuth.ePbType == PriceBookType.Selling ? "mCore_SellingPriceBookDetails" : "mCore_BuyingPriceBookDetails";

            try
            {
                // The flag is reset on every call, including recursive ones, so each level starts
                // as unmatched.
                bLevelAvailable = false;
                if (m_objDB == null)
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                mDS.AuthorizationMasterTrans objmAuthorizationMasterTrans = new mDS.AuthorizationMasterTrans();

                //call function from masterdlib with all the parameter and get authorization     number of level , each condition authorization will be added     
                Int32 iDocumentTypeId = (int)e_DocumentType.PriceBook;

                // The Authorization object is given the current level through m_iLevel before
                // GetAuthorization is called. GetAuthorization may return null.
                Authorization objAuthorization = new Authorization(m_iPBModifiedDate);
                objAuthorization.m_iLevel = m_iLevel;
                objmAuthorizationMasterTrans = objAuthorization.GetAuthorization(iDocumentTypeId, (int)objPriceBookAuth.ePbType, objPriceBookAuth.PricebookId, 0, iCompanyId, ref   iErrorNo, ref strError);
                // Only on the first level is the row's status first set to the definition's
                // KeepUnpostedInitialStatus. It is then set to Completed if the definition is
                // missing or has no details.
                if (m_iLevel == 0)
                {
                    // KeepUnpostedInitialStatus is applied only when GetAuthorization returns an
                    // authorization.
                    if (objmAuthorizationMasterTrans != null)
                    {
                        objPriceBookAuth.Status = objmAuthorizationMasterTrans.KeepUnpostedInitialStatus;
                        AuthorizePricebookStatus(iCompanyId, objPriceBookAuth, ref Trans, ref strError);
                    }
                    if (objmAuthorizationMasterTrans == null || objmAuthorizationMasterTrans.AuthorizationDetails == null || objmAuthorizationMasterTrans.AuthorizationDetails.Length == 0)
                    {
                        //Authorization is Approved                 
                        if (m_iLevel == 0)
                        {
                            objPriceBookAuth.Status = (int)AuthorizationStatus.Completed;
                            AuthorizePricebookStatus(iCompanyId, objPriceBookAuth, ref Trans, ref strError);
                        }
                    }
                }
                // At any level, a missing definition or an empty detail list marks the row
                // Completed. The recursion further down only runs when details exist, so this is
                // also where the level walk ends.
                if (objmAuthorizationMasterTrans == null || objmAuthorizationMasterTrans.AuthorizationDetails == null || objmAuthorizationMasterTrans.AuthorizationDetails.Length == 0)
                {
                    //Authorization is Approved                 
                    objPriceBookAuth.Status = (int)AuthorizationStatus.Completed;
                    AuthorizePricebookStatus(iCompanyId, objPriceBookAuth, ref Trans, ref strError);
                }
                if (objmAuthorizationMasterTrans != null)
                {
                    FFormula objFFormula = new FFormula(m_objCalType);

                    //Check for condition in Authorization table with each condition to get level of Authorization 
                    if (objmAuthorizationMasterTrans.AuthorizationDetails != null && objmAuthorizationMasterTrans.AuthorizationDetails.Length != 0)
                    {
                        //Loop Authorization Detail to get the appropriate condition work for which level
                        for (int i = 0; i < objmAuthorizationMasterTrans.AuthorizationDetails.Length; i++)
                        {
                            int iStartDate = 0;
                            int iEndDate = 0;
                            //get Pb start,end date

                            string strSql = string.Format(@"select iStartDate,iEndDate from {0} with (readuncommitted) where iPricebookId = {1} and iSequenceNumber = {2} ", spricebookdetails, objPriceBookAuth.PricebookId, objPriceBookAuth.SequenceNo);
                            IDataReader dr = m_objDB.ExecuteReader(CommandType.Text, strSql);
                            while (dr.Read())
                            {
                                iStartDate = Convert.ToInt32(dr["iStartDate"]);
                                iEndDate = Convert.ToInt32(dr["iEndDate"]);
                            }
                            dr.Close();
                            
                            //get input date & time
                            long InputFromDateTime = 0;
                            long InputToDateTime = 0;
                            int iCurrentTime = 0;
                            // The current clock time is converted to the same integer form as
                            // FromTime and ToTime so they can be compared directly.
                            iCurrentTime = Focus.Common.DataStructs.Time.TimeToInt(DateTime.Now);

                            // A detail without a time range gets the full day, 00:00:00 to
                            // 23:59:59. The detail object is changed in place, so later readers of
                            // it see these values.
                            if (!objmAuthorizationMasterTrans.AuthorizationDetails[i].TimeRange)
                            {
                                objmAuthorizationMasterTrans.AuthorizationDetails[i].FromTime = (int)new Focus.Common.DataStructs.Time(0, 0, 0);
                                objmAuthorizationMasterTrans.AuthorizationDetails[i].ToTime = (int)new Focus.Common.DataStructs.Time(23, 59, 59);
                            }

                            // A zero FromDate or ToDate means that end is open, and its combined
                            // date-time stays 0.
                            if (objmAuthorizationMasterTrans.AuthorizationDetails[i].FromDate > 0)
                            {
                                InputFromDateTime = new FDateTime(objmAuthorizationMasterTrans.AuthorizationDetails[i].FromDate, objmAuthorizationMasterTrans.AuthorizationDetails[i].FromTime, m_objCalType).Value;
                            }

                            if (objmAuthorizationMasterTrans.AuthorizationDetails[i].ToDate > 0)
                            {
                                InputToDateTime = new FDateTime(objmAuthorizationMasterTrans.AuthorizationDetails[i].ToDate, objmAuthorizationMasterTrans.AuthorizationDetails[i].ToTime, m_objCalType).Value;
                            }
                            // The price book period covers its whole start day through the last
                            // second of its end day.
                            long PriceBookStartDateTime = new FDateTime(iStartDate, (int)new Focus.Common.DataStructs.Time(0, 0, 0), m_objCalType).Value;
                            long PriceBookEndDateTime = new FDateTime(iEndDate, (int)new Focus.Common.DataStructs.Time(23, 59, 59), m_objCalType).Value;

                            // Because && binds tighter than ||, a detail matches when it has no
                            // dates, or when its from or to point falls inside the price book
                            // period. For example, with a period from the 1st to the 31st, a
                            // detail from the 25th to the 5th of the next month matches through
                            // its from point. A detail that starts before the period and ends
                            // after it matches neither point.
                            if (InputFromDateTime == 0 && InputToDateTime == 0 || ((InputFromDateTime >= PriceBookStartDateTime && InputFromDateTime <= PriceBookEndDateTime) || (InputToDateTime >= PriceBookStartDateTime && InputToDateTime <= PriceBookEndDateTime)))
                            {
                                // Time ranges are checked against the current clock time, not
                                // against the price book dates.
                                if (!objmAuthorizationMasterTrans.AuthorizationDetails[i].TimeRange || ((iCurrentTime >= objmAuthorizationMasterTrans.AuthorizationDetails[i].FromTime) && (iCurrentTime <= objmAuthorizationMasterTrans.AuthorizationDetails[i].ToTime)))
                                {
                                    // A detail with no filter condition is skipped entirely, so it
                                    // can never select a level.
                                    if (objmAuthorizationMasterTrans.AuthorizationDetails[i].FilterCondition != null)
                                    {
                                        // The filter is converted to a WHERE string, and the
                                        // detail matches when at least one details row satisfies
                                        // it together with this price book id and sequence.
                                        string strFilter = FConvert.GetFilterString(objmAuthorizationMasterTrans.AuthorizationDetails[i].FilterCondition);
                                        //Authorization not Approved & matches conditions
                                        if (EvaluateCondition(iCompanyId, objPriceBookAuth, strFilter, ref strError) > 0)
                                        {
                                            // The status is written first. AuthorizationDetailsId
                                            // is then set because CheckLevelAlreadyInserted looks
                                            // the level up by that id.
                                            objPriceBookAuth.Status = objmAuthorizationMasterTrans.AuthorizationDetails[i].Status;
                                            AuthorizePricebookStatus(iCompanyId, objPriceBookAuth, ref Trans, ref strError);

                                            objPriceBookAuth.AuthorizationDetailsId = objmAuthorizationMasterTrans.AuthorizationDetails[i].AuthorizationDetailId;

                                            // If this level was recorded before,
                                            // CheckLevelAlreadyInserted resets its entries to
                                            // pending, and no new rows or notifications are
                                            // produced.
                                            if (!CheckLevelAlreadyInserted(iCompanyId, objPriceBookAuth, ref strError, ref Trans))
                                            {
                                                iLevelId = objmAuthorizationMasterTrans.AuthorizationDetails[i].AuthorizationDetailId;
                                                objPriceBookAuth.AuthorizationDetailsId = iLevelId;
                                                // The level's header row is inserted with status 0
                                                // (pending). The row's iAuthStatus is then set to
                                                // the detail's status.
                                                objPriceBookAuth.Status = 0;

                                                // inserting the pricebok authorization
                                                int iPricebookAuth = InsertPricebookAuth(objPriceBookAuth, ref Trans, ref strError);

                                                objPriceBookAuth.Status = objmAuthorizationMasterTrans.AuthorizationDetails[i].Status;
                                                AuthorizePricebookStatus(iCompanyId, objPriceBookAuth, ref Trans, ref strError);

                                                // One approver row is inserted per user selection.
                                                // Each entry's UserSelectionFlagId decides whether
                                                // its UserId or its RoleId is stored. The bRole
                                                // column, however, comes from the detail-wide
                                                // UserSelectionFlag.
                                                for (int j = 0; j < objmAuthorizationMasterTrans.AuthorizationDetails[i].ListAuthorizationUserSelection.Count; j++)
                                                {
                                                    int iRoleOrUserId = 0;
                                                    iRoleOrUserId = ((objmAuthorizationMasterTrans.AuthorizationDetails[i].ListAuthorizationUserSelection[j].UserSelectionFlagId) == (int)e_UserSelectionFlag.User) ? objmAuthorizationMasterTrans.AuthorizationDetails[i].ListAuthorizationUserSelection[j].UserId : objmAuthorizationMasterTrans.AuthorizationDetails[i].ListAuthorizationUserSelection[j].RoleId;
                                                    InsertPricebookAuthUsers(iPricebookAuth, Convert.ToBoolean(objmAuthorizationMasterTrans.AuthorizationDetails[i].UserSelectionFlag), iRoleOrUserId, ref Trans, ref strError);

                                                    // m_iApplicableLevel is how SetEmailSMSAndAlerts
                                                    // learns which detail to notify for. It must be set
                                                    // before that call.
                                                    m_iApplicableLevel = i;
                                                    // GetUserList expands the selected user or role into
                                                    // the list of recipients for the current year.
                                                    List<IdNamePair> lstUserList = objAuthorization.GetUserList((UserType)(byte)objmAuthorizationMasterTrans.AuthorizationDetails[m_iApplicableLevel].UserSelectionFlag, iRoleOrUserId, Convert.ToInt32(FConvert.GetYearId(iCompanyId)));
                                                    SetEmailSMSAndAlerts(iCompanyId, objPriceBookAuth, ref iErrorNo, ref strError, lstUserList, objmAuthorizationMasterTrans.AuthorizationDetails[m_iApplicableLevel], j);
                                                }
                                            }
                                            // The flag is set even when the level already existed,
                                            // which stops the move to the next level.
                                            bLevelAvailable = true;
                                        }
                                          
                                    }
                                }
                            }
                        }
                        // When no detail matched at this level, m_iLevel moves up by one and the
                        // whole check repeats. The deeper call's result becomes this call's
                        // result.
                        if (!bLevelAvailable)
                        {
                            m_iLevel = m_iLevel + 1;
                            iLevelId = CheckNextLevel(iCompanyId, objPriceBookAuth, ref Trans, ref iErrorNo, ref strError);
                        }
                    }
                }
                // iLevelId holds the AuthorizationDetailId of the last newly inserted matching
                // detail, or 0 when nothing new was inserted.
                return iLevelId;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return iLevelId;
            }
        }

        /// <summary>
        /// Sends alerts, SMS and email for one user selection of the applicable detail. It reloads
        /// the authorization definition and picks the detail by m_iApplicableLevel and the
        /// selection by iUserLoop, so both must be valid indexes into that definition.
        /// </summary>
        private void SetEmailSMSAndAlerts(int iCompanyId, PriceBookAuth objPriceBookAuth, ref int iErrorNo, ref string strError, List<IdNamePair> lstUserList, mDS.AuthorizationDetails objAuthorizationDetails, int iUserLoop)
        {
            mDS.AuthorizationMasterTrans objmAuthorizationMasterTrans = new Authorization(m_iPBModifiedDate).GetAuthorization((int)e_DocumentType.PriceBook, (int)objPriceBookAuth.ePbType, objPriceBookAuth.PricebookId, 0, iCompanyId, ref   iErrorNo, ref strError);
            // The preference read depends on the price book type. Its value is passed to every
            // template sender as iInvTag.
            int iInvTag = new Focus.Common.BL.COptionbase().GetPreferenceValue((byte)0, (objPriceBookAuth.ePbType == PriceBookType.Buying) ? 5 : 4, iCompanyId);

            // A positive alert template id sends a templated alert. Otherwise a plain text alert
            // naming the price book is sent.
            if (objmAuthorizationMasterTrans.AuthorizationDetails[m_iApplicableLevel].ReceivedAlertTemplateId > 0)
            {
                SendAlertOfSpecificTemplete(iCompanyId, objPriceBookAuth, objmAuthorizationMasterTrans.AuthorizationDetails[m_iApplicableLevel].ReceivedAlertTemplateId, objmAuthorizationMasterTrans.AuthorizationDetails[m_iApplicableLevel].ListAuthorizationUserSelection[iUserLoop].UserId, lstUserList, 0, AlertPurpose.Update, ref strError, iInvTag);
            }
            else
            {
                string sMessage = "Pricebook needs your authorization. Pricebook Name : " + objPriceBookAuth.PricebookName ?? "";
                SendAlerts(iCompanyId, objPriceBookAuth, sMessage, lstUserList, 0, AlertPurpose.Update);
            }

            //// Here we will send  Sms
            if (objmAuthorizationMasterTrans.AuthorizationDetails[m_iApplicableLevel].ReceivedSmsTemplateId > 0)
            {
                SendSMSOfSpecificTemplete(iCompanyId, objPriceBookAuth, objmAuthorizationMasterTrans.AuthorizationDetails[m_iApplicableLevel].ReceivedSmsTemplateId, objmAuthorizationMasterTrans.AuthorizationDetails[m_iApplicableLevel].ListAuthorizationUserSelection[iUserLoop].UserId, lstUserList, 0, AlertPurpose.Update, ref strError, iInvTag);
            }

            if (objmAuthorizationMasterTrans.AuthorizationDetails[m_iApplicableLevel].ReceivedEmailTemplateId > 0)
            {
                SMTPSettings objSMTP = new Focus.TranSettings.BL.Preference().LoadMailSettings(iCompanyId);

                SendEmailOfSpecificTemplete(iCompanyId, objPriceBookAuth, objmAuthorizationMasterTrans.AuthorizationDetails[m_iApplicableLevel].ReceivedEmailTemplateId, objmAuthorizationMasterTrans.AuthorizationDetails[m_iApplicableLevel].ListAuthorizationUserSelection[iUserLoop].UserId, lstUserList, objSMTP, ref strError, iInvTag);
            }
        }

        /// <summary>
        /// function for Authorizing the pricebook if next level of authorization is not aviable then 
        /// authorize the pricebook
        /// </summary>
        /// <param name="iCompanyId">current company</param>
        /// <returns></returns>
        private bool AuthorizePricebookStatus(int iCompanyId, PriceBookAuth objPriceBookAuth, ref DbTransaction Trans, ref string strError)
        {

            try
            {
                // Writes objPriceBookAuth.Status into iAuthStatus for this row inside Trans.
                // m_objDB must already be set, because this method does not open it. It returns
                // false and fills strError on failure.
                string spricebookdetails = objPriceBookAuth.ePbType == PriceBookType.Selling ? "mCore_SellingPriceBookDetails" : "mCore_BuyingPriceBookDetails";
                string strQuery = string.Format(@" update {0} set iAuthStatus={1} where iPriceBookId = {2} and iSequenceNumber in ({3}) ",spricebookdetails, objPriceBookAuth.Status, objPriceBookAuth.PricebookId, objPriceBookAuth.SequenceNo);
                
                DbCommand DBCmd = null;
                DBCmd = m_objDB.GetSqlStringCommand(strQuery);

                DBCmd.CommandTimeout = 0;

                m_objDB.ExecuteNonQuery(DBCmd, Trans);
                return true;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// function for pricebook(selling / buying) authorization condition evaluation 
        /// authorize the pricebook
        /// </summary>
        /// <param name="iCompanyId">current company</param>
        /// <returns></returns>
        private int EvaluateCondition(int iCompanyId, PriceBookAuth objPriceBookAuth, string strConditionQuery, ref string strError)
        {
            try
            {
                string spricebookdetails = objPriceBookAuth.ePbType == PriceBookType.Selling ? "mCore_SellingPriceBookDetails" : "mCore_BuyingPriceBookDetails";
                string strQuery = "";
                // Builds a count over the price book details table, so the result is the number of
                // matching rows for this price book and sequence.
                strQuery = string.Format(@"SELECT Count(*) from {0} With (ReadUncommitted) ", spricebookdetails);
                if (strConditionQuery.Trim().Length > 0)
                {
                    // The filter is expected to begin with "WHERE ". Adding an opening parenthesis
                    // there, and closing it after the filter, keeps an OR inside the filter from
                    // escaping the id and sequence restriction. For example, "WHERE fVal0 > 10 OR
                    // fMinQty < 5" becomes "... WHERE (fVal0 > 10 OR fMinQty < 5) and iPriceBookId
                    // = 7 and iSequenceNumber = 2".
                    strConditionQuery = strConditionQuery.Replace("WHERE ", "WHERE (");
                    strQuery = string.Format(@"{0} {1}) and iPriceBookId = {2} and iSequenceNumber = {3}", strQuery, strConditionQuery, objPriceBookAuth.PricebookId, objPriceBookAuth.SequenceNo);
                }
                else
                {
                    // With an empty filter, the count is simply whether the row exists.
                    strQuery = string.Format("{0} where iPriceBookId = {1} and iSequenceNumber = {2}", strQuery, objPriceBookAuth.PricebookId, objPriceBookAuth.SequenceNo);
                }
                DbCommand DBCmd = null;
                DBCmd = m_objDB.DbProviderFactory.CreateCommand();
                DBCmd = m_objDB.GetSqlStringCommand(strQuery);
                DBCmd.CommandTimeout = 0;
                // The count runs without Trans. An error returns 0, which the caller treats as no
                // match.
                return Convert.ToInt32(m_objDB.ExecuteScalar(DBCmd));
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return 0;
            }
        }


        /// <summary>
        /// function for check Authorization level is  aireday inserted
        /// </summary>
        /// <param name="iCompanyId">current company</param>
        /// <returns></returns>
        private bool CheckLevelAlreadyInserted(int iCompanyId, PriceBookAuth objPriceBookAuth, ref string strError, ref DbTransaction Trans)
        {
            try
            {
                string SQLQuery = string.Empty;
                // Yields 1 when a header row already exists for this authorization node, type,
                // price book and sequence, and 0 otherwise.
                SQLQuery = string.Format(@"Select case when COUNT(*)>0 then 1 else 0 end  from tCore_PriceBookAuth with (ReadUncommitted) where  iAuthNodeId={0} and bPriceBookTypeId={1} and iPriceBookId={2} and iSequenceNumber = {3}", objPriceBookAuth.AuthorizationDetailsId, (int)objPriceBookAuth.ePbType, objPriceBookAuth.PricebookId, objPriceBookAuth.SequenceNo);
                DbCommand DBCmd = null;
                DBCmd = m_objDB.GetSqlStringCommand(SQLQuery);
                DBCmd.CommandTimeout = 0;

                bool iStatus = Convert.ToBoolean(m_objDB.ExecuteScalar(DBCmd));
                // When the level already exists, its header and approver rows are reset to pending
                // before true is returned.
                if (iStatus)
                {
                    UpdateStatusIfLevelAlreadyExist(objPriceBookAuth.AuthorizationDetailsId.ToString(), objPriceBookAuth, ref strError, ref Trans);
                }
                return iStatus;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                // On error, false is returned, which makes the caller treat the level as new.
                return false;
            }
        }


        /// <summary>
        /// function for update status if authorization level is aireday inserted
        /// </summary>
        /// <returns></returns>
        private void UpdateStatusIfLevelAlreadyExist(string striAuthorizationDetailId, PriceBookAuth objPriceBookAuth, ref string strError, ref DbTransaction Trans)
        {
            try
            {
                string strSql = string.Empty;
                // The id string is placed inside in(...), so a comma-separated list of ids would
                // reset several levels at once.
                strSql = string.Format(@"update tCore_PriceBookAuth 
                                                set iStatus=0
                                                where iAuthNodeId in({0})
                                                and bPriceBookTypeId = {1} and iPriceBookId = {2} and iSequenceNumber = {3}", striAuthorizationDetailId, (int)objPriceBookAuth.ePbType, objPriceBookAuth.PricebookId, objPriceBookAuth.SequenceNo);
                DbCommand DBCmd = null;
                DBCmd = null;
                DBCmd = m_objDB.GetSqlStringCommand(strSql);
                DBCmd.CommandTimeout = 0;

                m_objDB.ExecuteNonQuery(DBCmd, Trans);

                // The approver rows are reset through their header rows, which are matched with
                // the same node, type, price book and sequence filter.
                strSql = string.Format(@"update tCore_PriceBookAuthUsers set iStatus=0
                                                where iAuthId in (select iAuthId from tCore_PriceBookAuth  With (ReadUncommitted) where iAuthNodeId in({0})
                                                and bPriceBookTypeId = {1} and iPriceBookId = {2} and iSequenceNumber = {3})", striAuthorizationDetailId, (int)objPriceBookAuth.ePbType, objPriceBookAuth.PricebookId, objPriceBookAuth.SequenceNo);


                DBCmd = null;
                DBCmd = m_objDB.GetSqlStringCommand(strSql);
                DBCmd.CommandTimeout = 0;
                m_objDB.ExecuteNonQuery(DBCmd, Trans);

            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }


        /// <summary>
        /// function for inserting pricebook Authorization
        /// </summary>
        /// <returns></returns>
        private int InsertPricebookAuth(PriceBookAuth objPricebookAuth, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                int iAuthId = 0;
                string strSql = "";
                // The insert and the identity lookup run in one batch, so the new iAuthId comes
                // back from the same ExecuteScalar. isnull turns a null identity into 0.
                strSql = string.Format("Insert Into tCore_PriceBookAuth (iAuthNodeId,bPriceBookTypeId,iPriceBookId,iSequenceNumber,iStatus) values ({0},{1},{2},{3},{4}); " +
                     " Select isnull(@@Identity,0) iAuthId ", objPricebookAuth.AuthorizationDetailsId, (int)objPricebookAuth.ePbType, objPricebookAuth.PricebookId, objPricebookAuth.SequenceNo, objPricebookAuth.Status);
                DbCommand DBCmd = null;
                DBCmd = (DbCommand)m_objDB.DbProviderFactory.CreateCommand();
                DBCmd = (DbCommand)m_objDB.GetSqlStringCommand(strSql);
                DBCmd.CommandTimeout = 0;
                iAuthId = Convert.ToInt32(m_objDB.ExecuteScalar(DBCmd, Trans));
                return iAuthId;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                // On error, 0 is returned as the auth id, and the message goes to strError.
                return 0;
            }
        }

        /// <summary>
        /// function for inserting Authorization Users
        /// </summary>
        /// <param name="iAuthId">authorization id</param>
        /// <param name="bRole">flag whether user/role</param>
        /// <param name="iRoleOrUserId">user or role id</param>
        /// <returns></returns>
        private void InsertPricebookAuthUsers(int iAuthId, bool bRole, int iRoleOrUserId, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                string strSql = "";
                // Each approver row starts as pending (status 0) with zero authorization date and
                // time, which means no decision has been made yet. bRole is stored as 1 or 0.
                strSql = string.Format("Insert Into tCore_PriceBookAuthUsers (iAuthId, bRole, iRoleOrUserId, iStatus, iAuthDate, iAuthTime) values ({0},{1},{2},0,0,0) ", iAuthId, bRole ? 1 : 0, iRoleOrUserId);
                DbCommand DBCmd = null;
                DBCmd = (DbCommand)m_objDB.DbProviderFactory.CreateCommand();
                DBCmd = (DbCommand)m_objDB.GetSqlStringCommand(strSql);
                DBCmd.CommandTimeout = 0;
                iAuthId = Convert.ToInt32(m_objDB.ExecuteNonQuery(DBCmd, Trans));
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        private void SendSMSOfSpecificTemplete(int iCompanyId, PriceBookAuth objPriceBookAuth, int iTemplateId, int iUserId, List<IdNamePair> lstUserList, int iUserSelectionFlag, AlertPurpose eAlertPurpose, ref string strError, int iInvTag)
        {
            int iMax = 0;
            // Collects the price book fields with their data for the given iInvTag. That field
            // data and the template id are passed to MasterCustomization.GetTemplateMessage for
            // the given user. iMax is filled by reference.
            HeaderGroup[] headerGroup = GetPricebookFieldsWithData(iCompanyId, objPriceBookAuth, iInvTag,ref iMax,ref strError).ToArray() ;
            MasterCustomization objMasterCustomization = new MasterCustomization();
            objMasterCustomization.GetTemplateMessage(iTemplateId, headerGroup, iUserId, iCompanyId, ref strError);
        }
        #endregion




    }
}
