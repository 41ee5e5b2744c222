/*
 * Reads budget revision data for the revise-budget screens of the Budget class, and builds the
 * HTML body of a budget authorization request. The grid and home-screen readers build their SQL
 * text at run time. The grid reader first reads the year's Budgets preferences to learn which
 * master types, if any, are set as Tag1 to Tag3, then joins or leaves out those masters. Both
 * readers use the shared field m_objDB and create it from the company id when it is still null;
 * the field list opens its own database object, and the token builder expects m_objDB to be set
 * already. The public methods do not throw to the caller: they put the exception message in the
 * ref error string and return null. When auditing is on, the home-screen reader writes an audit
 * entry before the read and updates that same entry to Error if the read does not finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.ServiceModel;
using System.Transactions;

namespace Focus.CoreTransaction.BL
{
    using Focus.Common;
    using Focus.Common.BL;
    using Focus.Common.DataStructs;
    using Focus.CoreMasters.DataStructs;
    using Focus.CoreTransaction.DataStructs;
    using Focus.DatabaseFactory;
    using Focus.RD.BL;
    using Focus.RD.DataStructs;
    using Focus.TranSettings.BL;
    using Focus.TranSettings.DataStructs;
    using Focus.Transactions.BL;
    using Focus.Transactions.DataStructs;
    using Microsoft.Practices.EnterpriseLibrary.Data;

    public partial class Budget : IBudget
    {
        #region AddEdit Budget & Revision

        /// <summary>
        /// This is used to append Revise Budget Details in grid for EDIT mode
        /// </summary>
        public List<ReviseBudgetViewGridDetails> GetAddEditBudgetBodyDetailsForAppend(int iCompanyId, int RevisionId, int iTag1, int iTag2, Focus.CoreTransaction.DataStructs.ReviseBudgetType objrevisetype, ref string strError, int iUserId, int iTag3 = 0, int iAccount = 0, int iProduct = 0)
        {
            // The shared m_objDB field is filled lazily from the company id, so later methods in
            // the class that rely on it use the same handle.
            if (m_objDB == null)
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1);
            }
            // Returned empty, not null, when RevisionId is zero or less, because the query below
            // runs only for a positive revision.
            List<ReviseBudgetViewGridDetails> lstrevisebudget = new List<ReviseBudgetViewGridDetails>();
            DbCommand objCmd = null;
            string strResultQuery = string.Empty;
            try
            {
                string strMasterName = string.Empty;
                string strMasterName3 = string.Empty;
                string strMasterName2 = string.Empty;
                string tag1 = string.Empty;
                string tag2 = string.Empty;
                string tag3 = string.Empty;
                // The preference table name carries the year id, so the tag setting comes from the
                // current year's Budgets preferences. When no row exists, the null result converts
                // to 0 and the tag counts as unset.
                string strMst = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(Budgets.Tag1));
                int iTag1Id = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strMst));
                if (iTag1Id > 0)
                {
                    // The master table name is built as 'm' + module + '_' + master name and is
                    // used only in the join text below.
                    strMst = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iTag1Id);
                    strMasterName = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strMst));
                    // This is an inner join, so detail rows whose Tag1 master row is missing, or
                    // has iStatus 5, drop out of the grid.
                    tag1 = string.Format(" join {0} Tag1 on Tag1.iMasterId = D.iTag1 and Tag1.iStatus<>5 ", strMasterName);
                    // strMasterName is reused here: after the join is built, it is overwritten
                    // with the select-list text for Tag1, which fills the query's first slot.
                    strMasterName = " D.iTag1, Tag1.sName Tag1Name , ";
                }
                else
                {
                    // With no Tag1 configured, the select list still yields iTag1 and Tag1Name
                    // columns as constants, so the reader loop can read them without checking the
                    // preference again.
                    strMasterName = " 0 iTag1, '' Tag1Name,  ";
                }
                // Tag2 and Tag3 follow the same steps as Tag1, each producing its own join and its
                // own select fragment, with the same reuse of the name variable.
                strMst = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(Budgets.Tag2));
                int iTag2Id = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strMst));
                if (iTag2Id > 0)
                {
                    strMst = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iTag2Id);
                    strMasterName2 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strMst));
                    tag2 = string.Format(" join {0} Tag2 on Tag2.iMasterId = D.iTag2 and Tag2.iStatus<>5 ", strMasterName2);
                    strMasterName2 = " D.iTag2, Tag2.sName Tag2Name , ";
                }
                else
                {
                    strMasterName2 = " 0 iTag2, '' Tag2Name,  ";
                }
                strMst = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(Budgets.Tag3));
                int iTag3Id = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strMst));
                if (iTag3Id > 0)
                {
                    strMst = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iTag3Id);
                    strMasterName3 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strMst));
                    tag3 = string.Format(" join {0} Tag3 on Tag3.iMasterId = D.iTag3 and Tag3.iStatus<>5 ", strMasterName3);
                    strMasterName3 = " D.iTag3, Tag3.sName Tag3Name, ";
                }
                else
                {
                    strMasterName3 = " 0 iTag3, '' Tag3Name, ";
                }
                // A RevisionId of zero or less skips the query entirely and leaves the list empty.
                if (RevisionId > 0)
                {
                    // Slots 0 to 2 take the three tag select fragments and slots 3 to 5 the three
                    // tag joins. The texts from GroupWiseFilterCondition and
                    // MasterRestrictionCondition go straight after the revision filter, against
                    // alias D. Budget type and split type come from the confirmed budget row that
                    // the detail points to. The product and account joins are inner joins too.
                    strResultQuery = string.Format(@"select D.iReviseDetailId,D.iAccountId,A.sName Account,D.iProductId,P.sName Product,{0}{1} 
                                        {2} D.fQuantity,D.fValue,cbd.iBudgetType,cbd.iSplitType,D.iStatus from mCore_ReviseBudget_Details D
                                     join mCore_ConfirmedBudget_Details cbd on cbd.iBudgetConfirmId=D.iBudgetConfirmId
                                 {3}
                                 {4}
                                 {5}
                                 join mCore_Product P on P.iMasterId=D.iProductId
                                 join mCore_Account A on A.iMasterId=D.iAccountId
                    where D.iReviseId ={6} and D.iStatus <> 5
                     {7}
                     {8}"
                    , strMasterName
                    , strMasterName2
                    , strMasterName3
                    , tag1
                    , tag2
                    , tag3
                    , RevisionId
                    , GroupWiseFilterCondition(iTag1, iTag2, iTag3, iProduct, iAccount, iCompanyId, "D")
                    , MasterRestrictionCondition(iUserId, iCompanyId, "D"));


                    // The reader yields one row per revise detail that passed every join and
                    // filter.
                    objCmd = m_objDB.GetSqlStringCommand(strResultQuery);
                    IDataReader implementedRoles = m_objDB.ExecuteReader(objCmd);
                    ReviseBudgetViewGridDetails objrevisebudgetdetails = null;
                    while (implementedRoles.Read())
                    {
                        objrevisebudgetdetails = new ReviseBudgetViewGridDetails();
                        // BudgetConfirmId is filled from iReviseDetailId, not from the confirmed
                        // budget id, and that same value is what GetSplitReviseBudget receives
                        // below.
                        objrevisebudgetdetails.BudgetConfirmId = Convert.ToInt32(implementedRoles["iReviseDetailId"]);
                        objrevisebudgetdetails.AccountId = Convert.ToInt32(implementedRoles["iAccountId"]);
                        objrevisebudgetdetails.Account = Convert.ToString(implementedRoles["Account"]);
                        objrevisebudgetdetails.ProductId = Convert.ToInt32(implementedRoles["iProductId"]);
                        objrevisebudgetdetails.Product = Convert.ToString(implementedRoles["Product"]);
                        objrevisebudgetdetails.Tag1 = Convert.ToInt32(implementedRoles["iTag1"]);
                        objrevisebudgetdetails.Tag1Name = Convert.ToString(implementedRoles["Tag1Name"]);
                        objrevisebudgetdetails.Tag2 = Convert.ToInt32(implementedRoles["iTag2"]);
                        objrevisebudgetdetails.Tag2Name = Convert.ToString(implementedRoles["Tag2Name"]);
                        objrevisebudgetdetails.Tag3 = Convert.ToInt32(implementedRoles["iTag3"]);
                        objrevisebudgetdetails.Tag3Name = Convert.ToString(implementedRoles["Tag3Name"]);
                        objrevisebudgetdetails.Quantity = Convert.ToDecimal(implementedRoles["fQuantity"]);
                        // Only the value is rounded to two places; quantity is kept as read. For
                        // example, 1250.6789 becomes 1250.68.
                        objrevisebudgetdetails.BudgetValue = Math.Round(Convert.ToDecimal(implementedRoles["fValue"]), 2);
                        objrevisebudgetdetails.BudgetType = Convert.ToByte(implementedRoles["iBudgetType"]);
                        objrevisebudgetdetails.SplitType = Convert.ToByte(implementedRoles["iSplitType"]);
                        // Only statuses 0, 1 and 2 get a name; any other value leaves StatusName
                        // unset. The query already excludes status 5.
                        if (Convert.ToByte(implementedRoles["iStatus"]) == 0)
                        {
                            objrevisebudgetdetails.StatusName = "Pending";
                        }
                        else if (Convert.ToByte(implementedRoles["iStatus"]) == 1)
                        {
                            objrevisebudgetdetails.StatusName = "Authorized";
                        }
                        else if (Convert.ToByte(implementedRoles["iStatus"]) == 2)
                        {
                            objrevisebudgetdetails.StatusName = "Rejected";
                        }
                        // Split data is fetched with a separate call for each detail row, so a
                        // grid of N rows makes N further calls while the reader is still open.
                        objrevisebudgetdetails.DbSplit = GetSplitReviseBudget(iCompanyId, objrevisebudgetdetails.BudgetConfirmId, iUserId, ref strError, false, objrevisebudgetdetails.SplitType);
                        lstrevisebudget.Add(objrevisebudgetdetails);
                    }
                    implementedRoles.Close();
                }

            }
            catch (Exception exc)
            {
                // Any failure, including one raised by GetSplitReviseBudget, discards the rows
                // already read and returns null, with the message in strError.
                strError = exc.Message;
                return null;
            }
            return lstrevisebudget;
        }

        /// <summary>
        /// Returns one summary row per budget and revision for the home screen of the given revise
        /// type. It covers only budgets whose iValidFrom and iValidTo equal ValidFrom and validTo
        /// exactly, and only revisions created between the filter's Date and EndDate, both ends
        /// included.
        /// </summary>
        public List<ReviseBudgetHomeScreen> LoadReviseBudgetHomeScreen(int BudgetId, BudgetFilter objBudgetFilter, int iCompanyId, Focus.CoreTransaction.DataStructs.ReviseBudgetType objreviseType, int ValidFrom,int validTo, ref string strError)
        {
            if (m_objDB == null)
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1);
            }
            DbCommand objCmd = null;
            string strResultQuery = string.Empty;
            ReviseBudgetHomeScreen objrevisehomescreen = new ReviseBudgetHomeScreen();
            List<ReviseBudgetHomeScreen> lstRevisedetails = new List<ReviseBudgetHomeScreen>();
            int iLogRecordId = 0;
            bool bSuccess = false;
            // When auditing is on, a View entry marked Success is written before the query, using
            // the shared objUtilities and objSecurityLog fields. The revise type is its RecordId.
            // The returned record id is kept so that the finally block updates this same entry.
            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.View;
                objSecurityLog.ActionType = AuditActionType.Success;
                objSecurityLog.ModuleId = MenuTypes.Transaction;
                objSecurityLog.RecordId = (int)objreviseType;
                objSecurityLog.ScreenId = 9;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.Source = iActionSource;
                // Filter dates are logged only when positive, so an unset date leaves IntVal or
                // LongVal untouched.
                if (objBudgetFilter.Date > 0)
                {
                    objSecurityLog.IntVal = objBudgetFilter.Date;
                }
                if (objBudgetFilter.EndDate > 0)
                {
                    objSecurityLog.LongVal = objBudgetFilter.EndDate;
                }
                iLogRecordId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogRecordId, m_objCalType);
            }
            try
            {
                // An EndDate of 0 is replaced with today's date in the class calendar before
                // querying. This happens after the audit entry is written, so that entry still has
                // no end date.
                if (objBudgetFilter.EndDate == 0)
                {
                    objBudgetFilter.EndDate = new Date().GetToday(m_objCalType).Value;
                }
                // Standard revisions have iType 0. Only confirmed details flagged bNew=1 count,
                // and quantity and value are plain sums over the revision's detail rows.
                if (objreviseType == Focus.CoreTransaction.DataStructs.ReviseBudgetType.StandardBudget)
                {
                    strResultQuery = string.Format(@"select b.iBudgetId,Rbd.iReviseId,b.sPlanName,Rb.iReviseNo,u.sLoginName,rb.iCreatedDate,sum(Rbd.fQuantity) as TotalQuantity,sum(Rbd.fValue) as TotalValue from mCore_Budget b 
                          inner join mCore_Budget_Revisions bd on bd.iBudgetId=b.iBudgetId 
                          inner join mCore_ConfirmedBudget_Details cd on cd.iRevisionId=bd.iRevisionId and cd.bNew=1
                          inner join mCore_ReviseBudget_Details Rbd on Rbd.iBudgetConfirmId=cd.iBudgetConfirmId 
                          inner join mCore_ReviseBudget rb on rb.iReviseId=Rbd.iReviseId  
                           inner join mSec_Users u on u.iUserId=rb.iCreatedby
                          where Rb.iType=0 and b.iValidFrom={0} and b.iValidTo ={1} and Rbd.iStatus<>5 and Rb.iCreatedDate Between {2} And {3} 
 ", ValidFrom, validTo, objBudgetFilter.Date, objBudgetFilter.EndDate);
                }
                else if (objreviseType == Focus.CoreTransaction.DataStructs.ReviseBudgetType.ReduceBudget)
                {
                    // Reduce revisions have iType 1, and each column is split by sign. For
                    // example, detail values +100, -40 and +20 give TotalValue 120 and
                    // TotalReducedValue -40. Quantities are split the same way.
                    strResultQuery = string.Format(@"select B.iBudgetId,Rbd.iReviseId, b.sPlanName,Rb.iReviseNo,u.sLoginName,rb.iCreatedDate,sum(case when Rbd.fValue>0 then Rbd.fValue else 0 end) as TotalValue,sum(case when Rbd.fQuantity>0 then Rbd.fQuantity else 0 end) as TotalQuantity,sum(case when Rbd.fValue<0 then Rbd.fValue else 0 end) as TotalReducedValue,sum(case when Rbd.fQuantity<0 then Rbd.fQuantity else 0 end) as TotalReducedQuantity from mCore_ReviseBudget Rb 
                              inner join mCore_ReviseBudget_Details Rbd on Rbd.iReviseId=Rb.iReviseId 
                              inner join mCore_ConfirmedBudget_Details cd on cd.iBudgetConfirmId=rbd.iBudgetConfirmId
                              inner join mCore_Budget_Revisions Br on Br.iRevisionId=cd.iRevisionId
                              inner Join mCore_Budget B on B.iBudgetId=Br.iBudgetId
                              inner join mCore_Account a on a.iMasterId=cd.iAccountId 
                              inner join mCore_Product P on cd.iProductId=p.iMasterId
  inner join mSec_Users u on u.iUserId=rb.iCreatedby
                         Where Rb.iType=1 and B.iValidFrom={0} and B.iValidTo ={1} and Rbd.iStatus<>5 and Rb.iCreatedDate Between {2} And {3} 
", ValidFrom, validTo, objBudgetFilter.Date, objBudgetFilter.EndDate);
                }
                else if (objreviseType == Focus.CoreTransaction.DataStructs.ReviseBudgetType.AddBudgetType)
                {
                    // Add revisions have iType 2 and count only detail rows that point back to a
                    // main confirmed budget through iMainBudgetConfirmId greater than 0.
                    strResultQuery = string.Format(@"select B.iBudgetId,Rbd.iReviseId, b.sPlanName,Rb.iReviseNo,u.sLoginName,rb.iCreatedDate,sum(Rbd.fValue) as TotalValue,sum(Rbd.fQuantity) as TotalQuantity from mCore_ReviseBudget Rb 
                              inner join mCore_ReviseBudget_Details Rbd on Rbd.iReviseId=Rb.iReviseId 
                              inner join mCore_ConfirmedBudget_Details cd on cd.iBudgetConfirmId=rbd.iBudgetConfirmId
                              inner join mCore_Budget_Revisions Br on Br.iRevisionId=cd.iRevisionId
                              inner Join mCore_Budget B on B.iBudgetId=Br.iBudgetId
  inner join mSec_Users u on u.iUserId=rb.iCreatedby                          
Where Rb.iType=2  and B.iValidFrom={0} and B.iValidTo ={1} and Rbd.iStatus<>5 and Rb.iCreatedDate Between {2} And {3} and rbd.iMainBudgetConfirmId>0
                   ", ValidFrom, validTo, objBudgetFilter.Date, objBudgetFilter.EndDate);
                }
                // The optional budget filter must be appended before the GROUP BY, which has to
                // end the text. A BudgetId of 0 or less lists every budget in the period.
                if (BudgetId > 0)
                {
                    strResultQuery = strResultQuery + string.Format(" And b.iBudgetId={0} ", BudgetId);
                }
                // Grouping by budget and revision turns, for example, a revision with three detail
                // rows into one home-screen row carrying their totals.
                strResultQuery = strResultQuery + @"group by  b.iBudgetId,Rbd.iReviseId,b.sPlanName,Rb.iReviseNo,u.sLoginName,rb.iCreatedDate";
                objCmd = m_objDB.GetSqlStringCommand(strResultQuery);
                IDataReader implementedRoles = m_objDB.ExecuteReader(objCmd);
                while (implementedRoles.Read())
                {
                    objrevisehomescreen = new ReviseBudgetHomeScreen();
                    objrevisehomescreen.PlanName = Convert.ToString(implementedRoles["sPlanName"]);
                    objrevisehomescreen.BudgetId = Convert.ToInt32(implementedRoles["iBudgetId"]);
                    objrevisehomescreen.ReviseId = Convert.ToInt32(implementedRoles["iReviseId"]);
                    objrevisehomescreen.RevisionBy = Convert.ToString(implementedRoles["sLoginName"]);
                    // Revision dates are kept as the integer date values stored in the table.
                    objrevisehomescreen.RevisionDate = Convert.ToInt32(implementedRoles["iCreatedDate"]);
                    objrevisehomescreen.RevisionNo = Convert.ToInt32(implementedRoles["iReviseNo"]);
                    objrevisehomescreen.Quantity = Convert.ToDecimal(implementedRoles["TotalQuantity"]);
                    objrevisehomescreen.Value = Convert.ToDecimal(implementedRoles["TotalValue"]);
                    // The reduced totals exist only in the reduce query's select list, so they are
                    // read for that type alone.
                    if (objreviseType == Focus.CoreTransaction.DataStructs.ReviseBudgetType.ReduceBudget)
                    {
                        objrevisehomescreen.ReduceQuantity = Convert.ToDecimal(implementedRoles["TotalReducedQuantity"]);
                        objrevisehomescreen.ReduceValue = Convert.ToDecimal(implementedRoles["TotalReducedValue"]);
                    }
                    lstRevisedetails.Add(objrevisehomescreen);
                }
                implementedRoles.Close();
                // bSuccess is set only after the reader is closed, so any exception thrown earlier
                // leaves it false for the finally block.
                bSuccess = true;

            }
            catch (Exception exc)
            {
                // Returning here still runs the finally block, which rewrites the audit entry as
                // an error.
                strError = exc.Message;
                return null;
            }
            finally
            {
                // When the read did not complete, the action is logged again with Error and
                // result -1.
                if (bAuditLog && !bSuccess)
                {
                    objSecurityLog.ActionType = AuditActionType.Error;
                    objSecurityLog.Result = -1;
                    iLogRecordId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogRecordId, m_objCalType);
                }
            }
            return lstRevisedetails;
        }

        /// <summary>
        /// Builds the list of fields offered for revise-budget views, each with a fixed id and a
        /// data type. Ids 15 to 17 are added only for the tags that are configured, so ids 1 to 14
        /// and 18 to 25 keep the same meaning whatever the tag setup.
        /// </summary>
        public List<IdNamePair> GetReviseBudgetFields(int iCompanyId, ref string strErrorMsg)
        {
            try
            {
                // A local database object is used instead of m_objDB, so this method neither needs
                // nor fills the shared field.
                Database database = null;
                database = DatabaseWrapper.GetDatabase(iCompanyId, -1);
                DbConnection objConn = database.CreateConnection();
                objConn.Open();
                string strTag1 = string.Empty;
                string strTag2 = string.Empty;
                string strTag3 = string.Empty;
                string strMst = string.Empty;

                strMst = string.Format(@"select iValue from cCore_PreferenceVal_{0} with (readuncommitted) where iCategory = {1} and iFieldId = {2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(Budgets.Tag1));
                int iTag1Id = Convert.ToInt32(database.ExecuteScalar(CommandType.Text, strMst));
                if (iTag1Id > 0)
                {
                    // Only sMasterName is read, without the module prefix, because here it becomes
                    // the display name of the tag field rather than a table name.
                    strMst = string.Format(@"Select sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}", iTag1Id);
                    strTag1 = Convert.ToString(database.ExecuteScalar(CommandType.Text, strMst));
                }
                strMst = string.Format(@"select iValue from cCore_PreferenceVal_{0} with (readuncommitted) where iCategory = {1} and iFieldId = {2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(Budgets.Tag2));
                int iTag2Id = Convert.ToInt32(database.ExecuteScalar(CommandType.Text, strMst));
                if (iTag2Id > 0)
                {
                    strMst = string.Format(@"Select sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}", iTag2Id);
                    strTag2 = Convert.ToString(database.ExecuteScalar(CommandType.Text, strMst));
                }
                strMst = string.Format(@"select iValue from cCore_PreferenceVal_{0} with (readuncommitted) where iCategory = {1} and iFieldId = {2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(Budgets.Tag3));
                int iTag3Id = Convert.ToInt32(database.ExecuteScalar(CommandType.Text, strMst));
                if (iTag3Id > 0)
                {
                    strMst = string.Format(@"Select sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}", iTag3Id);
                    strTag3 = Convert.ToString(database.ExecuteScalar(CommandType.Text, strMst));
                }
                // The lookups above go through the database object, not through objConn.
                objConn.Close();
                List<IdNamePair> ReviseFields = new List<IdNamePair>();
                ReviseFields.Add(new IdNamePair() { ID = 1, Name = "Budget Plan", Tag = MasterDataType.String });
                ReviseFields.Add(new IdNamePair() { ID = 2, Name = "Valid From", Tag = MasterDataType.Date });
                ReviseFields.Add(new IdNamePair() { ID = 3, Name = "Valid To", Tag = MasterDataType.Date });
                ReviseFields.Add(new IdNamePair() { ID = 4, Name = "Screen Type", Tag = MasterDataType.String });
                ReviseFields.Add(new IdNamePair() { ID = 5, Name = "Account Name", Tag = MasterDataType.String });
                ReviseFields.Add(new IdNamePair() { ID = 6, Name = "Product Name", Tag = MasterDataType.String });
                ReviseFields.Add(new IdNamePair() { ID = 7, Name = "Budget Value", Tag = MasterDataType.Currency });
                ReviseFields.Add(new IdNamePair() { ID = 8, Name = "Budget Quantity", Tag = MasterDataType.Currency });
                ReviseFields.Add(new IdNamePair() { ID = 9, Name = "Budget Type", Tag = MasterDataType.String });
                ReviseFields.Add(new IdNamePair() { ID = 10, Name = "Last Updated Date", Tag = MasterDataType.DateTime });
                ReviseFields.Add(new IdNamePair() { ID = 11, Name = "Version", Tag = MasterDataType.Number });
                ReviseFields.Add(new IdNamePair() { ID = 12, Name = "Created Date", Tag = MasterDataType.DateTime });
                ReviseFields.Add(new IdNamePair() { ID = 13, Name = "Status", Tag = MasterDataType.String });
                ReviseFields.Add(new IdNamePair() { ID = 14, Name = "Narration", Tag = MasterDataType.String });
                // For example, with only Tag2 configured, the ids run 1 to 14, then 16, then 18 to
                // 25, so callers must match fields by id, not by position.
                if (iTag1Id > 0)
                {
                    ReviseFields.Add(new IdNamePair() { ID = 15, Name = strTag1, Tag = MasterDataType.String });
                }
                if (iTag2Id > 0)
                {
                    ReviseFields.Add(new IdNamePair() { ID = 16, Name = strTag2, Tag = MasterDataType.String });
                }
                if (iTag3Id > 0)
                {
                    ReviseFields.Add(new IdNamePair() { ID = 17, Name = strTag3, Tag = MasterDataType.String });
                }
                // The total, add, reduce, sender and revision number fields always follow the tag
                // fields.
                ReviseFields.Add(new IdNamePair() { ID = 18, Name = "Total Value", Tag = MasterDataType.Currency });
                ReviseFields.Add(new IdNamePair() { ID = 19, Name = "Total Quantity", Tag = MasterDataType.Currency });
                ReviseFields.Add(new IdNamePair() { ID = 20, Name = "TotalAdd Value", Tag = MasterDataType.Currency });
                ReviseFields.Add(new IdNamePair() { ID = 21, Name = "TotalAdd Quantity", Tag = MasterDataType.Currency });
                ReviseFields.Add(new IdNamePair() { ID = 22, Name = "TotalReduce Value", Tag = MasterDataType.Currency });
                ReviseFields.Add(new IdNamePair() { ID = 23, Name = "TotalReduce Quantity", Tag = MasterDataType.Currency});
                ReviseFields.Add(new IdNamePair() { ID = 24, Name = "Request sent By", Tag = MasterDataType.String });
                ReviseFields.Add(new IdNamePair() { ID = 25, Name = "Revision No", Tag = MasterDataType.String });
                return ReviseFields;
            }
            catch (Exception exc)
            {
                // On any failure, no partial list is returned: the caller gets null and the
                // message.
                strErrorMsg = exc.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns a full HTML document asking for authorization of one budget item. It can carry
        /// Approve and Reject links holding an encrypted token for the user, revision or revise id,
        /// detail and type. It uses m_objDB directly, so the field must already be set by the
        /// caller.
        /// </summary>
        private string getAuthToken(BudgetAuth objBudgetAuth, string sEmailId, string sUrl, string strMessage, int iUserId, int iCompanyId, byte iType)
        {
            bool isEmailAuthorization = false;
            bool isUserAuthorization = false;
            string message = null;
            string actions = null;
            string result = null;
            string resultQuery = null;
            string tokenText = null;
            DbCommand objCmd = null;
            IDataReader implementedRoles = null;
            AuthorizationTokenData token = null;
          

            // Token rows are keyed by user, revision, detail and type, so repeated requests for
            // the same item reuse the stored token id instead of adding a row.
            resultQuery = string.Format(@"SELECT iTokenId FROM cCore_BudgetAuthToken 
                WHERE iUserId = {0} AND iRevisionId = {1} AND iDetailId = {2} AND iType = {3}", iUserId, objBudgetAuth.RevisonReviseId, objBudgetAuth.DetailId, iType);
            implementedRoles = m_objDB.ExecuteReader(CommandType.Text, resultQuery);
            token = new AuthorizationTokenData();
            if (implementedRoles.Read())
            {
                token.TokenId = Convert.ToInt32(implementedRoles["iTokenId"]);
                token.UserId = iUserId;
                token.CompanyId = iCompanyId;
            }
            implementedRoles.Close();
            // A TokenId still 0 after the lookup is treated as no existing row, and a new one is
            // inserted.
            if (token.TokenId == 0)
            {
                // New tokens start with bAuthorized 0. Single quotes in the e-mail are doubled so
                // that the literal stays intact, and SELECT @@IDENTITY returns the new id in the
                // same batch.
                resultQuery = string.Format(@"INSERT INTO cCore_BudgetAuthToken (iType, iRevisionId, iDetailId, iUserId, sEmail, bAuthorized)
                                                VALUES({0},{1}, {2}, {3}, '{4}', 0);SELECT @@IDENTITY", iType, objBudgetAuth.RevisonReviseId, objBudgetAuth.DetailId, iUserId, (sEmailId ?? string.Empty).Replace("'", "''"));
                objCmd = m_objDB.GetSqlStringCommand(resultQuery);
                token.TokenId = Convert.ToInt32(m_objDB.ExecuteScalar(objCmd));
                token.UserId = iUserId;
                token.CompanyId = iCompanyId;
            }
            // The token object is serialized to bytes, base64 encoded and then encrypted. The
            // result is the text the links carry in sParam.
            tokenText = Convert.ToBase64String(FConvert.ObjectToByteArray(token));
            tokenText = Focus.Common.DataStructs.Encryption.Encrypt(tokenText.ToCharArray());
            // Without a base URL a default local address is used. The callback path is appended in
            // either case, so a supplied sUrl needs its trailing slash.
            if (string.IsNullOrEmpty(sUrl))
            {
                sUrl = "http://localhost/focus8W/";
            }
            sUrl += "Budgeting/Budget/CallBudgetAuthorization";
            if (string.IsNullOrEmpty(strMessage))
            {
                strMessage = "Authorization required for the budget";
            }
            // Two switches decide whether links are shown: a company preference from the year's
            // preference table, and the user's bEmailAuthPermission, which counts as 0 when null.
            resultQuery = string.Format(@"SELECT iValue FROM cCore_PreferenceVal_{0} WHERE iCategory = {1} AND iFieldId = {2}", FConvert.GetYearId(iCompanyId), 4, 37);
            isEmailAuthorization = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, resultQuery)) > 0;
            resultQuery = string.Format(@"SELECT ISNULL(bEmailAuthPermission,0) FROM mSec_Users WHERE iUserId = {0}", iUserId);
            isUserAuthorization = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, resultQuery)) > 0;
            // Links appear when the preference is off, or when it is on and the user has
            // permission. For example, with the preference on and permission 0, actions stays
            // null, which string.Format renders as empty, so the mail has no buttons.
            if (!isEmailAuthorization || (isEmailAuthorization && isUserAuthorization))
            {
                // Both links call the same callback with the same token and differ only in the
                // trailing ?1 for Approve or ?2 for Reject.
                actions = string.Format(@"<table>
                                                    <tbody>
                                                        <tr>
                                                            <td style='background-color: green; padding-left:30px; padding-right:30px; padding-top:5px; padding-bottom:5px;'>
                                                                <a href='{0}?sParam={1}?1' style='color:black;'>Approve</a>
                                                            </td>
                                                            <td style='width:100px'></td>
                                                            <td style='background-color: red; padding-left:30px; padding-right:30px; padding-top:5px; padding-bottom:5px;'>
                                                                <a href='{0}?sParam={1}?2' style='color:black;'>Reject</a>
                                                            </td>
                                                        </tr>
                                                    </tbody>
                                                </table>", sUrl, tokenText);
            }
            // A message that is already a full HTML page gets the heading and links inserted
            // before its last closing body and html tags, and then a doctype prefix.
            if (strMessage.StartsWith("<html>"))
            {
                message = string.Format(@"<h4>Authorization required for the budget</h4><br>
                                {0}", actions);
                int iBodyTagEndIndex = strMessage.LastIndexOf("</body></html>");
                // LastIndexOf gives -1 when the closing tags are missing, and index 0 is also
                // excluded; in both cases the page is kept unchanged apart from the doctype.
                if (iBodyTagEndIndex > 0 && iBodyTagEndIndex < strMessage.Length)
                {
                    strMessage = strMessage.Insert(iBodyTagEndIndex, message);
                }
                result = strMessage;
                result= result.Insert(0, "<!DOCTYPE html>");
            }
            else
            {
                // Plain text becomes the heading, with its CRLF line breaks turned into br tags,
                // followed by the links.
                message = string.Format(@"<h4>{1}</h4><br>
                                               {0}", actions, strMessage.Replace("\r\n", "<br/>"));
                // The CSS braces are doubled because the template passes through string.Format;
                // the body receives slot 2, the message built above.
                result = string.Format(@"<!DOCTYPE html>
                <html>
            	    <head>
            		    <title>Focus8Web</title>
                        <style>
            		    a {{
            			    display: inline-block;
            			    text-decoration: none;
            		    }}
            	        </style>
            	    </head>
            	    <body>
                        {2}
            	    </body>
                </html>", sUrl, tokenText, message);
            }
            return result;
        }
        #endregion
    }
}
