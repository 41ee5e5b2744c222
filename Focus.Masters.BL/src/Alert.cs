/*
 * Stores and reads per-user on-screen alerts in a company's database, with one mCore_Alert header
 * per alert (module, screen, message, serialized parameters, purpose, year, display date) and one
 * mCore_AlertDetails row per recipient carrying record, user or role, status, time and snooze.
 * SaveAlert writes the header and its details in one transaction, and the update and delete
 * methods later change a detail's status or snooze or remove a whole alert. Every read resolves
 * the user's ERP role through GetRoleId first, because a detail whose iUserSelectionFlag is set
 * stores a role id in iUserId instead of a user id. Most reads keep only New or Open details whose
 * display date has come, turn stored ticks into text with the shared m_objCalType, and rebuild
 * Params from the stored bytes through ByteArrayToObject. The GetAlerts overloads,
 * GetAlertModules, GetAlertApprovalsCount, GetAlertPurposeList and GetAlertsPurposeWise then
 * group, count or list these rows for the alert panels.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common;
using Focus.Pronghorn.BL;

namespace Focus.Masters.BL
{
    public class Alert : IAlert
    {
        /// <summary>
        /// Module ids as stored in mCore_Alert.iModuleId; the module grouping in the language
        /// overload of GetAlerts labels any module id it does not match as module 10, the extra
        /// masters.
        /// </summary>
        private const int iExtraMasterModuleId = 10;
        private const int iCreditManagementModuleId = 11;
        /// <summary>
        /// The migration module id has the same value, 11, as iCreditManagementModuleId, so the
        /// duplicate guard in SaveAlert fires for any alert of module 11 with screen 9.
        /// </summary>
        private const int iMigrationModuleId = 11;
        private const int iMigrationDataEntityScreenId = 9;
        /// <summary>
        /// Matured PDC alerts, module 15, are shown together with transactions: GetAlerts merges
        /// them into the Transactions group and GetAlertModules adds their count to other modules.
        /// </summary>
        private const int iMaturedPdcModuleId = 15;
        private const int iFixedAssetModuleId = 18;
        private const int iMrpModuleId = 20;
        private const int iWmsModuleId = 23;
        private const int iBudgetingModuleId = 28;

        /// <summary>
        /// The calendar that every conversion between stored date values and text uses here;
        /// callers set it before reading, otherwise it keeps the enum's default.
        /// </summary>
        public CalendarType m_objCalType;

        /// <summary>
        /// Inserts the header, then one detail per AlertDetails entry, in a single transaction, and
        /// returns true only when both parts are committed. AlertDetails must hold at least one
        /// entry, because the role lookup calls First() on it. On any exception the message goes to
        /// strErrorMsg and the transaction is rolled back.
        /// </summary>
        public bool SaveAlert(AlertStruct objAlert, ref int iErrorNo, ref string strErrorMsg, int iCompanyId)
        {
            Database m_Db = null;
            bool blnReturn = false;

            m_Db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            DbTransaction DbTrans = null;
            using (DbConnection dbConnection = m_Db.CreateConnection())
            {
                try
                {
                    string strExeQuery = string.Empty;
                    dbConnection.Open();
                    // Header and details share this transaction, so either the whole alert is
                    // committed or none of it is.
                    DbTrans = dbConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                    string strAlertCondition = string.Empty;

                    // The trailing select @@IDENTITY returns the new iAlertId to ExecuteScalar.
                    // The year comes from FConvert.GetYearId, and a DisplayDate of 0 makes the
                    // reading queries show the alert at once, since they accept iDisplayDate = 0
                    // or iDisplayDate <= today.
                    strExeQuery = string.Format("insert into mCore_Alert(iModuleId,iScreenId,sMessage,biData,iPurposeId,iYearId,iDisplayDate) " +
                                                "values({0},{1},@sMessage,@biData,{2},{3},{4}) select @@IDENTITY "
                                                , objAlert.ModuleId
                                                , objAlert.ScreenId
                                                , (byte)objAlert.AlertPurpose
                                                , FConvert.GetYearId(iCompanyId)
                                                , objAlert.DisplayDate);
                   
                    // For migration data-entity alerts the insert is wrapped in "if not exists …
                    // begin … end", keyed on the first detail's RecordId. For a record that
                    // already has such an alert, neither the insert nor the identity select runs,
                    // ExecuteScalar returns null, Convert.ToInt32 turns that into 0, and the
                    // method rolls back and returns false.
                    if (objAlert.ModuleId == iMigrationModuleId && objAlert.ScreenId == iMigrationDataEntityScreenId && objAlert.AlertDetails.Length > 0)
                    {
                        strAlertCondition = string.Format("if not exists (select a.iAlertId from mCore_Alert a" + 
                                        " inner join mCore_AlertDetails d on a.iAlertId = d.iAlertId" + 
                                        " where a.iModuleId = {0} and a.iScreenId = {1} and iRecordId ={2}) begin "
                                        , iMigrationModuleId, iMigrationDataEntityScreenId, objAlert.AlertDetails[0].RecordId);
                        strExeQuery = strAlertCondition + strExeQuery + " end ";
                    }

                    // Only the message and the serialized parameters go in as parameters; the
                    // numeric values are formatted into the SQL text.
                    DbCommand objDbCmd = m_Db.GetSqlStringCommand(strExeQuery);
                    // Params is serialized with BinaryFormatter through ObjectToByteArray, so its
                    // type must be serializable; a null Params gives null bytes.
                    m_Db.AddInParameter(objDbCmd, "@biData", DbType.Binary, ObjectToByteArray(objAlert.Params));
                    // A null message is stored as an empty string.
                    m_Db.AddInParameter(objDbCmd, "@sMessage", DbType.String, objAlert.Message ?? string.Empty);


                    // The identity select runs inside the transaction; Convert.ToInt32 of a null
                    // result gives 0, which the check below treats as nothing inserted.
                    int iAlertId = System.Convert.ToInt32(m_Db.ExecuteScalar(objDbCmd, DbTrans));
                    int iRoleId = 0;
                    // The role of the first detail's user stands in for every detail that has
                    // iUserSelectionFlag set. GetRoleId opens its own connection, so it reads
                    // outside this transaction.
                    iRoleId = GetRoleId(objAlert.AlertDetails.First().UserId, iCompanyId);

                    if (iAlertId > 0)
                    {
                        int iResult = 0;
                        for (int i = 0; i < objAlert.AlertDetails.Count(); i++)
                        {
                            // Each detail starts in status New, with iDateTime and iSnooze both
                            // set to the detail's DateTime. Because the readers require iSnooze <
                            // now, a detail dated in the future stays hidden until that moment.
                            strExeQuery = string.Format(@"insert into mCore_AlertDetails(iAlertId,iRecordId,iUserId,iStatus,iDateTime,iSnooze,iUserSelectionFlag)
                            values({0},{1},{2},{3},{4},{5},{6})",
                            iAlertId,
                            objAlert.AlertDetails[i].RecordId,
                            (objAlert.AlertDetails[i].iUserSelectionFlag == 0) ? objAlert.AlertDetails[i].UserId : iRoleId,
                            (short)AlertStatus.New,
                            objAlert.AlertDetails[i].DateTime,
                            objAlert.AlertDetails[i].DateTime,
                            objAlert.AlertDetails[i].iUserSelectionFlag
                            );


                            // iResult is overwritten on each pass, so only the last detail's
                            // affected-row count decides between commit and rollback.
                            iResult = System.Convert.ToInt32(m_Db.ExecuteNonQuery(DbTrans, CommandType.Text, strExeQuery));
                        }
                        if (iResult > 0)
                        { 
                            DbTrans.Commit();
                            dbConnection.Close();
                            blnReturn = true;
                        }
                        else
                        {
                            DbTrans.Rollback();
                            dbConnection.Close();
                            blnReturn = false;
                        }
                    }
                    else
                    {
                        // A zero id, as when the migration guard skipped the insert, rolls back
                        // the empty transaction.
                        DbTrans.Rollback();
                        blnReturn = false;
                    }
                    return blnReturn;
                }
                catch(Exception Ex)
                {
                    // The full exception text, stack included, goes back to the caller; the
                    // transaction is then rolled back.
                    strErrorMsg = Ex.ToString();
                    DbTrans.Rollback();
                    return false;
                }
                finally
                {
                    // On the commit and rollback paths above the connection is already closed, so
                    // this only disposes and closes when the method left early, as after the
                    // rollback for a zero id or after an exception.
                    if (dbConnection != null && dbConnection.State == ConnectionState.Open)
                    {
                        DbTrans.Dispose();
                        dbConnection.Close();
                    }
                }
            }

        }

        /// <summary>
        /// Returns the user's iERPRole for the company's current year. isnull gives 0 for a null
        /// role, and no row at all makes ExecuteScalar return null, which Convert.ToInt32 also
        /// turns into 0. The readers compare this role id with iUserId on details whose
        /// iUserSelectionFlag is set.
        /// </summary>
        private int GetRoleId(int iUserId,int iCompanyId)
        {
            Database m_Db = null;
            DbCommand dbCmd = null;

            m_Db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            string strExeQuery = string.Format(@"select isnull(iERPRole, 0) iERPRole from mSec_Users_Roles  With (ReadUncommitted) 
                                            where iUserId = {0} and iYearId = {1}", iUserId, FConvert.GetYearId(iCompanyId));

            dbCmd = m_Db.GetSqlStringCommand(strExeQuery);
            int iResult = System.Convert.ToInt32(m_Db.ExecuteScalar(dbCmd));

            return iResult;
        }

        /// <summary>
        /// Returns the user's visible alerts, numbered from 1 in reader order, and adds one
        /// AlertTypes per purpose to lstAlertTypes. Returns null on any error.
        /// </summary>
        public List<OnScreenAlerts> GetAlerts(int iUserId, int iCompanyId, ref List<AlertTypes> lstAlertTypes)
        {
            Database m_Db = null;
            
            m_Db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            using (DbConnection dbConnection = m_Db.CreateConnection())
            {
                try
                {
                    // lnToday, the current time as FDateTime ticks, is compared with iSnooze, so a
                    // snoozed alert reappears only once its snooze time has passed. The display
                    // date is compared instead with today's date value from Date().GetToday.
                    long lnToday = new FDateTime().NowLong(m_objCalType);
                    int iRoleId = 0;
                    iRoleId = GetRoleId(iUserId, iCompanyId);

                    string exeQuery = string.Empty;
                    // A detail belongs to the user when its flag is 0 or null and iUserId is the
                    // user, or when the flag is set and iUserId is the user's role; only New and
                    // Open details are read.
                    exeQuery = string.Format(@"
                    select mCore_AlertDetails.iAlertId as iAlertId,isnull(sMessage,'') as sMessage,iDateTime as iDateTime,
                    iModuleId,iScreenId,biData,iSnooze as iSnooze, isnull(iPurposeId,0) iPurposeId, iStatus
                    from mCore_Alert inner join mCore_AlertDetails on mCore_Alert.iAlertId=mCore_AlertDetails.iAlertId 
                    where iUserId= case when isnull(iUserSelectionFlag,0)= 0 then {0} else {1} end and iStatus in({3},{4}) 
                    and iSnooze<{2} and (iDisplayDate = 0 or iDisplayDate <= {5})", iUserId, iRoleId, lnToday, (short)AlertStatus.Open, (short)AlertStatus.New, new Date().GetToday(m_objCalType).Value);

                    List<OnScreenAlerts> alerts = new List<OnScreenAlerts>();
                    // This ExecuteReader overload takes no connection of its own, so the reader
                    // runs apart from dbConnection; the reader is closed by hand below.
                    IDataReader reader = m_Db.ExecuteReader(CommandType.Text, exeQuery);
                    int i = 1;
                    while (reader.Read())
                    {
                        OnScreenAlerts alert = new OnScreenAlerts();
                        alert.Index = i;
                        alert.Message = Convert.ToString(reader["sMessage"]);
                        alert.AlertId = Convert.ToInt32(reader["iAlertId"]);
                        // iDateTime is stored as ticks and shown as FDateTime text in the shared
                        // calendar.
                        alert.DateTime = (new FDateTime(Convert.ToInt64(reader["iDateTime"]), m_objCalType)).ToString();
                        alert.ModuleId = Convert.ToInt32(reader["iModuleId"]);
                        alert.ScreenId = Convert.ToInt32(reader["iScreenId"]);
                        alert.Snooze = Convert.ToString(reader["iSnooze"]);
                        alert.Purpose = (AlertPurpose)(Convert.ToByte(reader["iPurposeId"]));
                        alert.Status = Convert.ToByte(reader["iStatus"]);
                        // A null biData leaves Params null; otherwise the bytes are deserialized
                        // back into the object that SaveAlert stored.
                        if (reader["biData"] != DBNull.Value)
                            alert.Params = ByteArrayToObject((byte[])reader["biData"]);
                        alerts.Add(alert);
                        i++;
                    }
                    reader.Close();
                    reader.Dispose();


                    // Purpose groups are built only when the user has at least one alert;
                    // otherwise lstAlertTypes is left as passed.
                    if (alerts.Count > 0)
                    {
                        // Purposes are read from every alert whose display date has come, not only
                        // the user's, so a purpose may get an empty Alerts list and an empty
                        // NewCount.
                        exeQuery = string.Format(@"select distinct isnull(iPurposeId,0) iPurposeId from mCore_Alert where iDisplayDate = 0 or iDisplayDate <= {0}", new Date().GetToday(m_objCalType).Value);
                        reader = m_Db.ExecuteReader(CommandType.Text, exeQuery);
                        while (reader.Read())
                        {
                            AlertTypes objAlertType = new AlertTypes();
                            objAlertType.sAlertPurpose = ((AlertPurpose)Convert.ToByte(reader["iPurposeId"])).ToString();
                            objAlertType.AlertPurpose = (AlertPurpose)Convert.ToByte(reader["iPurposeId"]);
                            objAlertType.Alerts = alerts.Where(p => p.Purpose == objAlertType.AlertPurpose).ToList();
                            // NewCount is "(n)", where n counts the group's New alerts, or empty
                            // when there are none; for example, 3 New and 2 Open gives "(3)".
                            objAlertType.NewCount = objAlertType.Alerts.Where(p => p.Status == (short)AlertStatus.New).Count() > 0 ? "(" + objAlertType.Alerts.Where(p => p.Status == (short)AlertStatus.New).Count() + ")" : "";
                            lstAlertTypes.Add(objAlertType);
                        }
                        reader.Close();
                        reader.Dispose();

                    }

                    return alerts;
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    return null;
                }
                finally
                {
                    if (dbConnection != null && dbConnection.State == ConnectionState.Open)
                    {
                        dbConnection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the user's New and Open alerts whose display date has come, snoozed ones
        /// included, and appends to lstAlertModules one group per module holding per-screen
        /// AlertTypes with localized names. Returns null on any error, with lstAlertModules
        /// possibly filled in part.
        /// </summary>
        public List<OnScreenAlerts> GetAlerts(int iUserId, int iCompanyId, int iLanguageId, ref List<AlertModules> lstAlertModules)
        {
            Database m_Db = null;

            m_Db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            using (DbConnection dbConnection = m_Db.CreateConnection())
            {
                try
                {
                    long lnToday = new FDateTime().NowLong(m_objCalType);
                    int iRoleId = 0;
                    iRoleId = GetRoleId(iUserId, iCompanyId);

                    string exeQuery = string.Empty;
                    // The snooze condition sits after "--", so SQL reads it as a comment and
                    // snoozed alerts are listed too; a null purpose reads as ForYourApproval.
                    // iYearId and iRecordId are also read, because the screen groups below match
                    // on year.
                    exeQuery = string.Format(@"
                    select mCore_AlertDetails.iAlertId as iAlertId,isnull(sMessage,'') as sMessage,iDateTime as iDateTime,
                    iModuleId,iScreenId,biData,iSnooze as iSnooze, isnull(iPurposeId,{5}) iPurposeId, iStatus, iYearId, iRecordId
                    from mCore_Alert inner join mCore_AlertDetails on mCore_Alert.iAlertId=mCore_AlertDetails.iAlertId 
                    where iUserId= case when isnull(iUserSelectionFlag,0)= 0 then {0} else {1} end and iStatus in({3},{4}) 
                    and (iDisplayDate = 0 or iDisplayDate <= {6})--and iSnooze<{2} ",
                    iUserId, iRoleId, lnToday, (short)AlertStatus.Open, (short)AlertStatus.New, (short)AlertPurpose.ForYourApproval, new Date().GetToday(m_objCalType).Value);

                    List<OnScreenAlerts> alerts = new List<OnScreenAlerts>();
                    IDataReader reader = m_Db.ExecuteReader(CommandType.Text, exeQuery);
                    int i = 1;
                    while (reader.Read())
                    {
                        OnScreenAlerts alert = new OnScreenAlerts();
                        alert.Index = i;
                        alert.Message = Convert.ToString(reader["sMessage"]);
                        alert.AlertId = Convert.ToInt32(reader["iAlertId"]);
                        alert.DateTime = (new FDateTime(Convert.ToInt64(reader["iDateTime"]), m_objCalType)).ToString();
                        alert.ModuleId = Convert.ToInt32(reader["iModuleId"]);
                        alert.ScreenId = Convert.ToInt32(reader["iScreenId"]);
                        alert.Snooze = Convert.ToString(reader["iSnooze"]);
                        alert.Purpose = (AlertPurpose)(Convert.ToByte(reader["iPurposeId"]));
                        alert.Status = Convert.ToByte(reader["iStatus"]);
                        alert.iYearId = Convert.ToInt32(reader["iYearId"]);
                        alert.RecordId = Convert.ToInt32(reader["iRecordId"]);
                        if (reader["biData"] != DBNull.Value)
                            alert.Params = ByteArrayToObject((byte[])reader["biData"]);
                        alerts.Add(alert);
                        i++;
                    }
                    reader.Close();
                    reader.Dispose();


                    if (alerts.Count > 0)
                    {
                        // Six parts in a union name each screen group for the user: core masters
                        // from the master caption in the given language; matured PDC alerts on
                        // screen 0 of this or an earlier year as "Convert Matured PDC"; extra
                        // master screen 12 as inter-company transactions; credit management, WMS,
                        // budgeting, production order, fixed asset and MRP screens from their menu
                        // caption with underscores removed; extra master screens 7 and 13 as
                        // seller and buyer price books; and current-year vouchers from the
                        // voucher's name in the language, or its plain name. Placeholder {0}, the
                        // current year id, is also the suffix of the voucher tables.
                        exeQuery = string.Format(@"
                        select iModuleId, iScreenId, cCore_MasterLanguage.sCaption Name , '' ResourceName, isnull(iPurposeId,{9}) iPurposeId, mCore_Alert.iYearId from mCore_Alert
                        inner join mCore_AlertDetails ON mCore_AlertDetails.iAlertId = mCore_Alert.iAlertId AND mCore_AlertDetails.iStatus in({4},{5})
                        left join cCore_MasterDef on cCore_MasterDef.iMasterTypeId= mCore_Alert.iScreenId 
                        left join cCore_MasterLanguage on cCore_MasterLanguage.iLinkId = cCore_MasterDef.iMasterTypeId and cCore_MasterLanguage.iLanguageId = {18} and iLinkTypeId = 0
                        where mCore_Alert.iModuleId in ({1})
                        and iUserId= case when isnull(iUserSelectionFlag,0)= 0 then {6} else {7} end and (iDisplayDate = 0 or iDisplayDate <= {17}) --and iSnooze<{8}
                        group by iModuleId, iScreenId,cCore_MasterLanguage.sCaption ,isnull(iPurposeId,{9}), mCore_Alert.iYearId
                        union all
                        select iModuleId, iScreenId, 'Convert Matured PDC' Name, 'lblConvertMaturedPDC' ResourceName, isnull(iPurposeId,{9}) iPurposeId, mCore_Alert.iYearId from mCore_Alert
                        inner join mCore_AlertDetails ON mCore_AlertDetails.iAlertId = mCore_Alert.iAlertId AND mCore_AlertDetails.iStatus in({4},{5})
                        where mCore_Alert.iModuleId in ({3}) and iScreenId = 0 and iYearId <= {0}
                        and iUserId= case when isnull(iUserSelectionFlag,0)= 0 then {6} else {7} end  and (iDisplayDate = 0 or iDisplayDate <= {17}) --and iSnooze<{8}
                        group by iModuleId, iScreenId,isnull(iPurposeId,{9}), mCore_Alert.iYearId
                        union all
                        select iModuleId, iScreenId, 'InterCompanyTransactions' Name , 'mnuInterCompanyTransactions' ResourceName ,isnull(iPurposeId,{9}) iPurposeId, mCore_Alert.iYearId from mCore_Alert
                        inner join mCore_AlertDetails ON mCore_AlertDetails.iAlertId = mCore_Alert.iAlertId AND mCore_AlertDetails.iStatus in({4},{5})
                        where mCore_Alert.iModuleId in ({10})  and mCore_Alert.iScreenId = 12
                        and iUserId= case when isnull(iUserSelectionFlag,0)= 0 then {6} else {7} end and (iDisplayDate = 0 or iDisplayDate <= {17}) --and iSnooze<{8}
                        group by iModuleId, iScreenId,isnull(iPurposeId,{9}), mCore_Alert.iYearId
                        union all
                        select iModuleId, iScreenId, Replace(sCaption,'_','') Name ,'' ResourceName, isnull(iPurposeId,{9}) iPurposeId, mCore_Alert.iYearId from mCore_Alert
                        inner join mCore_Menu On mCore_Menu.iType=iModuleId and mCore_Menu.iTypeId=iScreenId
                        left join cCore_MenuLanguages on cCore_MenuLanguages.iMenuId = mCore_Menu.iMenuId and cCore_MenuLanguages.iLanguageId = {18}
                        inner join mCore_AlertDetails ON mCore_AlertDetails.iAlertId = mCore_Alert.iAlertId AND mCore_AlertDetails.iStatus in({4},{5})
                        where mCore_Alert.iModuleId in ({11},{12},{13},{14},{15},{16})
                        and iUserId= case when isnull(iUserSelectionFlag,0)= 0 then {6} else {7} end and (iDisplayDate = 0 or iDisplayDate <= {17}) --and iSnooze<{8}
                        group by iModuleId, iScreenId,isnull(iPurposeId,{9}),sCaption, mCore_Alert.iYearId
                        union all
                        select iModuleId, iScreenId, (Case when mCore_Alert.iScreenId = 7 then 'Seller Pricebook' else 'Buyer Pricebook' end) Name ,
                        (Case when mCore_Alert.iScreenId = 7 then 'mnuSellerPriceWindow' else 'mnuBuyerPriceWindow' end) ResourceName , isnull(iPurposeId,{9}) iPurposeId, mCore_Alert.iYearId from mCore_Alert
                        inner join mCore_AlertDetails ON mCore_AlertDetails.iAlertId = mCore_Alert.iAlertId AND mCore_AlertDetails.iStatus in({4},{5})
                        where mCore_Alert.iModuleId in ({10}) and mCore_Alert.iScreenId in (13,7)
                        and iUserId= case when isnull(iUserSelectionFlag,0)= 0 then {6} else {7} end and (iDisplayDate = 0 or iDisplayDate <= {17}) --and iSnooze<{8}
                        group by iModuleId, iScreenId,isnull(iPurposeId,{9}), mCore_Alert.iYearId
                        union all
                        select iModuleId, iScreenId,case when isnull(cCore_VouchersLanguage_{0}.sVoucherName,'') = '' then cCore_Vouchers_{0}.sName else isnull(cCore_VouchersLanguage_{0}.sVoucherName,'') end,
                        '' ResourceName, isnull(iPurposeId,{9}) iPurposeId, mCore_Alert.iYearId from mCore_Alert
                        inner join mCore_AlertDetails ON mCore_AlertDetails.iAlertId = mCore_Alert.iAlertId AND mCore_AlertDetails.iStatus in({4},{5})
                        inner join cCore_Vouchers_{0} on cCore_Vouchers_{0}.iVoucherType= mCore_Alert.iScreenId 
                        left join cCore_VouchersLanguage_{0} on cCore_VouchersLanguage_{0}.iVoucherId = cCore_Vouchers_{0}.iVoucherType and cCore_VouchersLanguage_{0}.iLanguageId = {18}
                        where mCore_Alert.iModuleId in ({2}) and iUserId= case when isnull(iUserSelectionFlag,0)= 0 then {6} else {7} end and (iDisplayDate = 0 or iDisplayDate <= {17}) --and iSnooze<{8} 
                        and iYearId = {0}
                        group by iModuleId, iScreenId,sName,isnull(cCore_VouchersLanguage_{0}.sVoucherName,'') ,isnull(iPurposeId,{9}), mCore_Alert.iYearId
                        "
                        , FConvert.GetYearId(iCompanyId)
                        , (int)MenuTypes.CoreMaster
                        , (int)MenuTypes.Transactions
                        , iMaturedPdcModuleId
                        , (short)AlertStatus.New
                        , (short)AlertStatus.Open
                        , iUserId
                        , iRoleId
                        , lnToday
                        , (int)AlertPurpose.ForYourApproval
                        , iExtraMasterModuleId
                        , iCreditManagementModuleId
                        , iWmsModuleId
                        , iBudgetingModuleId
                        , (int)MenuTypes.ProductionOrder
                        , iFixedAssetModuleId
                        , iMrpModuleId
                        , new Date().GetToday(m_objCalType).Value
                        , iLanguageId);
                        reader = m_Db.ExecuteReader(CommandType.Text, exeQuery);
                        List<AlertTypes> lstAlertTypes = new List<AlertTypes>();
                        // Each row is one group of module, screen, purpose and year, holding the
                        // already read alerts that match all four.
                        while (reader.Read())
                        {
                            AlertTypes objAlertType = new AlertTypes();
                            objAlertType.ScreenName = Convert.ToString(reader["Name"]);
                            objAlertType.ScreenResourceName = Convert.ToString(reader["ResourceName"]);
                            objAlertType.AlertPurpose = (AlertPurpose)Convert.ToByte(reader["iPurposeId"]);
                            objAlertType.ModuleId = Convert.ToInt32(reader["iModuleId"]);
                            objAlertType.ScreenId = Convert.ToInt32(reader["iScreenId"]);
                            objAlertType.iYearId = Convert.ToInt32(reader["iYearId"]);
                            // & here is the non-short-circuit AND; all four comparisons must hold
                            // for an alert to join the group.
                            objAlertType.Alerts = alerts.Where(p => p.Purpose == objAlertType.AlertPurpose & p.ModuleId == objAlertType.ModuleId & p.ScreenId == objAlertType.ScreenId & p.iYearId == objAlertType.iYearId).ToList();
                            objAlertType.NewCount = objAlertType.Alerts.Where(p => p.Status == (short)AlertStatus.New).Count() > 0 ? "(" + objAlertType.Alerts.Where(p => p.Status == (short)AlertStatus.New).Count() + ")" : "";
                            objAlertType.sAlertPurpose = objAlertType.AlertPurpose.ToString();
                            // The group's caption is built from its screen name, purpose and
                            // module by GetAlertPurpostText.
                            objAlertType.AlertPurposeText = GetAlertPurpostText(objAlertType);
                            lstAlertTypes.Add(objAlertType);
                        }
                        reader.Close();
                        reader.Dispose();

                        // Distinct module ids in the order they first appear; each yields at most
                        // one AlertModules appended to the ref list, which may already hold
                        // entries from the caller.
                        List<int> iModuleIds = lstAlertTypes.Select(p => p.ModuleId).Distinct().ToList();

                        for (int i1 = 0; i1 < iModuleIds.Count; i1++)
                        {
                            AlertModules objModule = new AlertModules();
                            objModule.ModuleId = iModuleIds[i1];
                            objModule.ModuleName = ((MenuTypes)objModule.ModuleId).ToString();

                            // The core master group takes only core master screens and has no
                            // check for an earlier entry.
                            if (objModule.ModuleId == (int)MenuTypes.CoreMaster)
                            {
                                objModule.AlertTypes = lstAlertTypes.Where(p => p.ModuleId == objModule.ModuleId).ToList();
                                objModule.ModuleId = iModuleIds[i1];
                                objModule.ModuleResourceName = "msgMasters";
                            }
                            else if (objModule.ModuleId == (int)MenuTypes.Transactions || objModule.ModuleId == iMaturedPdcModuleId)
                                if (lstAlertModules.Where(p => p.ModuleId == (int)MenuTypes.Transactions || p.ModuleId == iMaturedPdcModuleId).ToList().Count > 0)
                                    continue;
                                else
                                {
                                    objModule.ModuleId = (int)MenuTypes.Transactions;
                                    objModule.ModuleName = ((MenuTypes)MenuTypes.Transactions).ToString();
                                    objModule.ModuleResourceName = "lblTransactions";
                                    objModule.AlertTypes = lstAlertTypes.Where(p => p.ModuleId == objModule.ModuleId || p.ModuleId == iMaturedPdcModuleId).ToList();
                                }
                            else if (objModule.ModuleId == iCreditManagementModuleId)
                                if (lstAlertModules.Where(p => p.ModuleId == iCreditManagementModuleId).ToList().Count > 0)
                                    continue;
                                else
                                {
                                    objModule.ModuleId = iCreditManagementModuleId;
                                    objModule.ModuleName = ((MenuTypes)iCreditManagementModuleId).ToString();
                                    objModule.ModuleResourceName = "CreditManagement";
                                    objModule.AlertTypes = lstAlertTypes.Where(p => p.ModuleId == objModule.ModuleId || p.ModuleId == iCreditManagementModuleId).ToList();
                                }
                            else if (objModule.ModuleId == iWmsModuleId)
                                if (lstAlertModules.Where(p => p.ModuleId == iWmsModuleId).ToList().Count > 0)
                                    continue;
                                else
                                {
                                    objModule.ModuleId = iWmsModuleId;
                                    objModule.ModuleName = ((MenuTypes)iWmsModuleId).ToString();
                                    objModule.ModuleResourceName = "cbiWms";
                                    objModule.AlertTypes = lstAlertTypes.Where(p => p.ModuleId == objModule.ModuleId || p.ModuleId == iWmsModuleId).ToList();
                                }
                            else if (objModule.ModuleId == iBudgetingModuleId)
                                if (lstAlertModules.Where(p => p.ModuleId == iBudgetingModuleId).ToList().Count > 0)
                                    continue;
                                else
                                {
                                    objModule.ModuleId = iBudgetingModuleId;
                                    objModule.ModuleName = ((MenuTypes)iBudgetingModuleId).ToString();
                                    objModule.ModuleResourceName = "lblBudgeting";
                                    objModule.AlertTypes = lstAlertTypes.Where(p => p.ModuleId == objModule.ModuleId || p.ModuleId == iBudgetingModuleId).ToList();
                                }
                            else if (objModule.ModuleId == (int)MenuTypes.ProductionOrder)
                                if (lstAlertModules.Where(p => p.ModuleId == (int)MenuTypes.ProductionOrder).ToList().Count > 0)
                                    continue;
                                else
                                {
                                    objModule.ModuleId = (int)MenuTypes.ProductionOrder;
                                    objModule.ModuleName = ((MenuTypes)MenuTypes.ProductionOrder).ToString();
                                    objModule.ModuleResourceName = "grpQualityControl";
                                    objModule.AlertTypes = lstAlertTypes.Where(p => p.ModuleId == objModule.ModuleId || p.ModuleId == (int)MenuTypes.ProductionOrder).ToList();
                                }
                            else if (objModule.ModuleId == iMrpModuleId)
                                if (lstAlertModules.Where(p => p.ModuleId == iMrpModuleId).ToList().Count > 0)
                                    continue;
                                else
                                {
                                    objModule.ModuleId = iMrpModuleId;
                                    objModule.ModuleName = ((MenuTypes)iMrpModuleId).ToString();
                                    objModule.ModuleResourceName = "grpMRP";
                                    objModule.AlertTypes = lstAlertTypes.Where(p => p.ModuleId == objModule.ModuleId || p.ModuleId == iMrpModuleId).ToList();
                                }
                            else if (objModule.ModuleId == iFixedAssetModuleId)
                                if (lstAlertModules.Where(p => p.ModuleId == iFixedAssetModuleId).ToList().Count > 0)
                                    continue;
                                else
                                {
                                    objModule.ModuleId = iFixedAssetModuleId;
                                    objModule.ModuleName = ((MenuTypes)iFixedAssetModuleId).ToString();
                                    objModule.ModuleResourceName = "mnuFixedAsset";
                                    objModule.AlertTypes = lstAlertTypes.Where(p => p.ModuleId == objModule.ModuleId || p.ModuleId == iFixedAssetModuleId).ToList();
                                }
                            else
                            {
                                objModule.ModuleId = iExtraMasterModuleId;
                                objModule.ModuleName = ((MenuTypes)iExtraMasterModuleId).ToString();
                                objModule.ModuleResourceName = "lblExtraMasters";
                                objModule.AlertTypes = lstAlertTypes.Where(p => p.ModuleId == objModule.ModuleId || p.ModuleId == iExtraMasterModuleId).ToList();
                            }


                            // The module count adds up the numbers inside each screen's NewCount:
                            // "(3)", "" and "(2)" give 5, shown as "(5)", while a total of 0 shows
                            // as an empty string.
                            objModule.Count = objModule.AlertTypes.Sum(p => Convert.ToInt32(p.NewCount.Length > 0 ? p.NewCount.Replace("(", "").Replace(")", "") : "0")).ToString();
                            objModule.Count = Convert.ToInt32(objModule.Count) > 0 ? "(" + objModule.Count + ")" : "";

                            lstAlertModules.Add(objModule);


                        }

                    }

                    return alerts;
                }
                catch (Exception ex)
                {
                    // Errors are swallowed and null is returned; module groups added before the
                    // error stay in the ref list.
                    ex.ToString();
                    return null;
                }
                finally
                {
                    if (dbConnection != null && dbConnection.State == ConnectionState.Open)
                    {
                        dbConnection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a group's caption. For a screen name "X": an information alert of any module
        /// gives "X Information"; a matured PDC group gives "Xs"; an approval alert in transactions
        /// or core masters gives "X(s) Require Approval"; any other case gives "X(s) to " followed
        /// by the purpose's enum name.
        /// </summary>
        public string GetAlertPurpostText(AlertTypes objAlertType)
        {
            string alertName = string.Empty;

            try
            {
                // The information check comes first, so it wins over the module checks below.
                if (objAlertType.AlertPurpose == AlertPurpose.ForYourInformation)
                {
                    alertName = string.Format("{0} Information", objAlertType.ScreenName);
                }
                else if (objAlertType.ModuleId == iMaturedPdcModuleId)
                {
                    alertName = string.Format("{0}s", objAlertType.ScreenName);
                }
                else if (objAlertType.ModuleId == (int)MenuTypes.Transactions || objAlertType.ModuleId == (int)MenuTypes.CoreMaster)
                {
                    if (objAlertType.AlertPurpose == AlertPurpose.ForYourApproval)
                    {
                        alertName = string.Format("{0}(s) Require Approval", objAlertType.ScreenName);
                    }
                    else
                    {
                        alertName = string.Format("{0}(s) to {1}", objAlertType.ScreenName, objAlertType.AlertPurpose);
                    }
                }
                else
                {
                    alertName = string.Format("{0}(s) to {1}", objAlertType.ScreenName, objAlertType.AlertPurpose);
                }

                return alertName;
            }
            catch (Exception ex)
            {
                // On an error the caption built so far, possibly empty, is returned.
                return alertName;
            }
        }

        /// <summary>
        /// Sets the status of this user's detail rows of one alert and moves their snooze forward
        /// but never back: with a stored snooze of 500 and an iSnooze of 300 the value stays 500,
        /// while 700 replaces it. The rows are matched on the stored iUserId, so a role-targeted
        /// row is hit only when the role id is passed.
        /// </summary>
        public bool UpdateAlertSnooze(long iSnooze, int iAlertId, int iUserId, AlertStatus AlertStatus, int iCompanyId)
        {
            Database m_Db = null;
            m_Db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbTransaction DbTrans = null;
            using (DbConnection dbConnection = m_Db.CreateConnection())
            {
                try
                {
                    string exeQuery = string.Empty;
                    dbConnection.Open();
                    DbTrans = dbConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                    int iResult = 0;

                    exeQuery = string.Format(@"update mCore_AlertDetails set iSnooze= case when iSnooze>{0} then iSnooze else {0} end,iStatus={3} where iAlertId={1} and iUserId={2}", iSnooze, iAlertId, iUserId, (int)AlertStatus);
                    iResult = System.Convert.ToInt32(m_Db.ExecuteNonQuery(DbTrans, CommandType.Text, exeQuery));
                    // ExecuteNonQuery's count is never negative here, so the update commits even
                    // when no row matched, and the method returns true.
                    if (iResult >= 0)
                    {
                        DbTrans.Commit();
                        dbConnection.Close();
                        return true;
                    }
                    DbTrans.Rollback();
                    dbConnection.Close();
                    return false;
                }
                catch (Exception ex)
                {
                    // An exception rolls back and returns false, without passing any message out.
                    ex.ToString();                    
                    DbTrans.Rollback();
                    return false;
                }
                finally
                {
                    if (dbConnection != null && dbConnection.State == ConnectionState.Open)
                    {
                        DbTrans.Dispose();
                        dbConnection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the status of one alert. For an information alert only this user's detail row
        /// changes; for any other purpose every recipient's row of the alert changes, so one user's
        /// action closes it for all.
        /// </summary>
        public bool UpdateAlertStatus(AlertStatus iStatus, int iUserId, int iAlertId, int iCompanyId)
        {
            Database m_Db = null;
            m_Db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbTransaction DbTrans = null;
            using (DbConnection dbConnection = m_Db.CreateConnection())
            {
                try
                {
                    string exeQuery = string.Empty;
                    dbConnection.Open();
                    DbTrans = dbConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                    int iResult = 0;

                    exeQuery = string.Format("select iPurposeId from mCore_Alert where iAlertId ={0} ", iAlertId);
                    // The purpose is read inside the transaction and unboxed straight to
                    // AlertPurpose; a missing alert makes ExecuteScalar return null, the unboxing
                    // throws, and the catch returns false.
                    AlertPurpose iPurposeId = (AlertPurpose)m_Db.ExecuteScalar(DbTrans, CommandType.Text, exeQuery);

                    string strCondition = string.Empty;
                    if (iPurposeId == AlertPurpose.ForYourInformation) strCondition = string.Format("and iUserId={0}", iUserId);
                    
                    exeQuery = string.Format("update mCore_AlertDetails set iStatus={0} where iAlertId={1}  {2}",(int)iStatus, iAlertId,strCondition);
                    iResult = System.Convert.ToInt32(m_Db.ExecuteNonQuery(DbTrans, CommandType.Text, exeQuery));
                    // As in UpdateAlertSnooze, zero matched rows still commits and returns true.
                    if (iResult >= 0)
                    {
                        DbTrans.Commit();
                        return true;
                    }
                    DbTrans.Rollback();
                    return false;
                }
                catch (Exception ex)
                {
                    ex.ToString();    
                    DbTrans.Rollback();
                    return false;
                }
                finally
                {
                    if (dbConnection != null && dbConnection.State == ConnectionState.Open)
                    {
                        DbTrans.Dispose();
                        dbConnection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the company's database and hands off to the overload that takes a Database, so
        /// callers that already hold one can share it.
        /// </summary>
        public bool UpdateAlertStatus(AlertStatus iStatus, int iUserId, int iModuleId, int iScreenId, int iRecordId, int iCompanyId, AlertPurpose eAlertPurpose)
        {
            Database m_Db = null;
            m_Db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            return UpdateAlertStatus(iStatus, iUserId, iModuleId, iScreenId, iRecordId, m_Db, eAlertPurpose);
        }

        /// <summary>
        /// Sets the status of the user's detail rows for one record of one module and screen,
        /// limited to alerts of the given purpose. It runs without a transaction and returns true
        /// on any row count, 0 included, and false only on an exception.
        /// </summary>
        public bool UpdateAlertStatus(AlertStatus iStatus, int iUserId, int iModuleId, int iScreenId, int iRecordId, Database m_Db, AlertPurpose eAlertPurpose)
        {
            try
            {
                string exeQuery = string.Empty;
                int iResult = 0;

                exeQuery = string.Format(" Update mCore_AlertDetails set iStatus={0} " +
                                    @"From   mCore_AlertDetails inner join 
                                           mCore_Alert on mCore_Alert.iAlertId =mCore_AlertDetails.iAlertId  
                                    Where  iScreenId= {1} and iRecordId={2} and  iModuleId= {3} and mCore_AlertDetails.iUserId={4} and mCore_Alert.iPurposeId = {5}",
                                    (int)iStatus, iScreenId, iRecordId, iModuleId, iUserId, (int)eAlertPurpose);

                iResult = System.Convert.ToInt32(m_Db.ExecuteNonQuery(CommandType.Text, exeQuery));
                if (iResult >= 0)
                {
                    return true;
                }
            }
            catch(Exception ex)
            {
                ex.ToString();
            }
            return false;
        }

        /// <summary>
        /// Same update as the overload above but without the purpose filter, so alerts of every
        /// purpose for that record and user change. Errors are swallowed, and the caller gets no
        /// result.
        /// </summary>
        public void UpdateAlertStatus(AlertStatus iStatus, int iUserId, int iModuleId, int iScreenId, int iRecordId, Database m_Db)
        {
            using (DbConnection dbConnection = m_Db.CreateConnection())
            {
                try
                {
                    string exeQuery = string.Empty;
                    dbConnection.Open();
                    int iResult = 0;

                    exeQuery = string.Format(" Update mCore_AlertDetails set iStatus={0} " +
                                    @"From   mCore_AlertDetails inner join 
                                           mCore_Alert on mCore_Alert.iAlertId =mCore_AlertDetails.iAlertId  
                                    Where  iScreenId= {1} and iRecordId={2} and  iModuleId= {3} and mCore_AlertDetails.iUserId={4} ",
                                    (int)iStatus, iScreenId, iRecordId, iModuleId, iUserId);


                    iResult = System.Convert.ToInt32(m_Db.ExecuteNonQuery(CommandType.Text, exeQuery));
                }
                catch (Exception ex)
                {
                    ex.ToString();
                   
                }
            }
        }

        /// <summary>
        /// Serializes the alert parameters with BinaryFormatter for the biData column; null gives
        /// null, and an object that is not serializable throws, which SaveAlert's catch turns into
        /// false.
        /// </summary>
        public static byte[]  ObjectToByteArray(object obj)
        {
            if (obj == null)
                return null;

            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            formatter.Serialize(ms, obj);
            return ms.ToArray();
        }

        /// <summary>
        /// Rebuilds an object from biData; null or empty bytes give null. The stream is rewound to
        /// position 0 after writing, because Deserialize reads from the current position, which the
        /// write left at the end.
        /// </summary>
        public static object ByteArrayToObject(byte[] arrBytes)
        {
            Object obj = null;
            if (arrBytes != null && arrBytes.Length > 0)
            {
                MemoryStream memStream = new MemoryStream();
                BinaryFormatter binForm = new BinaryFormatter();
                memStream.Write(arrBytes, 0, arrBytes.Length);
                memStream.Seek(0, SeekOrigin.Begin);
                obj = (Object)binForm.Deserialize(memStream);
            }
            return obj;

        }

        /// <summary>
        /// Reads one alert for one user by alert id, whatever its status, snooze or display date.
        /// With no matching row it returns a blank OnScreenAlerts; on an error it sets iErrorNo to
        /// -1, puts the message in strErrorMsg and returns what it has.
        /// </summary>
        public OnScreenAlerts GetAlertDetails(int iCompanyId, int iUserId, int iAlertId, ref int iErrorNo, ref string strErrorMsg)
        {
            OnScreenAlerts alert = new OnScreenAlerts();
            Database m_Db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection dbConnection = m_Db.CreateConnection();
            iErrorNo = 0;
            string strQuery = string.Empty;
            try
            {
                dbConnection.Open();

                // The detail is matched on the stored iUserId, so for a role-targeted alert the
                // caller must pass the role id.
                string exeQuery = string.Format(@"select mCore_Alert.iAlertId, iModuleId, iScreenId, biData, sMessage, iPurposeId, iUserId, 
                         iRecordId, iStatus, iDateTime, iSnooze, iUserSelectionFlag from mCore_Alert inner join 
                            mCore_AlertDetails on mCore_AlertDetails.iAlertId = mCore_Alert.iAlertId
                            where mCore_Alert.iAlertId = {0} and mCore_AlertDetails.iUserId = {1}", 
                            iAlertId, iUserId);

                IDataReader reader = m_Db.ExecuteReader(CommandType.Text, exeQuery);
                int i = 1;
                while (reader.Read())
                {
                    // Each row replaces the alert, so when several detail rows match, the last one
                    // read wins.
                    alert = new OnScreenAlerts();
                    alert.Index = i;
                    alert.Message = Convert.ToString(reader["sMessage"]);
                    alert.AlertId = Convert.ToInt32(reader["iAlertId"]);
                    alert.DateTime = (new FDateTime(Convert.ToInt64(reader["iDateTime"]), m_objCalType)).ToString();
                    alert.ModuleId = Convert.ToInt32(reader["iModuleId"]);
                    alert.ScreenId = Convert.ToInt32(reader["iScreenId"]);
                    alert.Snooze = Convert.ToString(reader["iSnooze"]);
                    alert.Purpose = (AlertPurpose)(Convert.ToByte(reader["iPurposeId"]));
                    alert.Status = Convert.ToByte(reader["iStatus"]);
                    alert.RecordId = Convert.ToInt32(reader["iRecordId"]);
                    if (reader["biData"] != DBNull.Value)
                        alert.Params = ByteArrayToObject((byte[])reader["biData"]);
                    i++;
                }
                reader.Close();
                reader.Dispose();
                dbConnection.Close();
                return alert;
            }
            catch (Exception Ex)
            {
                iErrorNo = -1;
                strErrorMsg = Ex.Message;
                return alert;
            }
        }

        /// <summary>
        /// Returns the user's visible, unsnoozed alerts with the same filter as the first overload,
        /// without grouping; GetAlertModules counts from this list. Returns null on any error.
        /// </summary>
        public List<OnScreenAlerts> GetAlerts(int iUserId, int iCompanyId)
        {
            Database m_Db = null;

            m_Db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            using (DbConnection dbConnection = m_Db.CreateConnection())
            {
                try
                {
                    long lnToday = new FDateTime().NowLong(m_objCalType);
                    int iRoleId = 0;
                    iRoleId = GetRoleId(iUserId, iCompanyId);

                    string exeQuery = string.Empty;
                    exeQuery = string.Format(@"select mCore_AlertDetails.iAlertId as iAlertId,isnull(sMessage,'') as sMessage,iDateTime as iDateTime,iModuleId,iScreenId,biData,iSnooze as iSnooze, isnull(iPurposeId,0) iPurposeId, iStatus
                    from mCore_Alert inner join mCore_AlertDetails on mCore_Alert.iAlertId=mCore_AlertDetails.iAlertId 
                    where iUserId= case when isnull(iUserSelectionFlag,0)= 0 then {0} else {1} end and iStatus in({3},{4}) and iSnooze<{2} 
                    and (iDisplayDate = 0 or iDisplayDate <= {5})", iUserId, iRoleId, lnToday, (short)AlertStatus.Open, (short)AlertStatus.New, new Date().GetToday(m_objCalType).Value);

                    List<OnScreenAlerts> alerts = new List<OnScreenAlerts>();
                    IDataReader reader = m_Db.ExecuteReader(CommandType.Text, exeQuery);
                    int i = 1;
                    while (reader.Read())
                    {
                        OnScreenAlerts alert = new OnScreenAlerts();
                        alert.Index = i;
                        alert.Message = Convert.ToString(reader["sMessage"]);
                        alert.AlertId = Convert.ToInt32(reader["iAlertId"]);
                        alert.DateTime = (new FDateTime(Convert.ToInt64(reader["iDateTime"]), m_objCalType)).ToString();
                        alert.ModuleId = Convert.ToInt32(reader["iModuleId"]);
                        alert.ScreenId = Convert.ToInt32(reader["iScreenId"]);
                        alert.Snooze = Convert.ToString(reader["iSnooze"]);
                        alert.Purpose = (AlertPurpose)(Convert.ToByte(reader["iPurposeId"]));
                        alert.Status = Convert.ToByte(reader["iStatus"]);
                        if (reader["biData"] != DBNull.Value)
                            alert.Params = ByteArrayToObject((byte[])reader["biData"]);
                        alerts.Add(alert);
                        i++;
                    }
                    reader.Close();
                    reader.Dispose();

                    return alerts;
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    return null;
                }
                finally
                {
                    if (dbConnection != null && dbConnection.State == ConnectionState.Open)
                    {
                        dbConnection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Lists each module, matured PDC excluded, in which the user has visible, unsnoozed
        /// alerts, with a count taken from GetAlerts. An error, including a null list from
        /// GetAlerts, leaves the message in strErrorMsg and returns the modules built so far.
        /// </summary>
        public List<AlertModules> GetAlertModules(int iCompanyId, int iUserId, ref string strErrorMsg)
        {
            List<AlertModules> lstAlertModules = new List<AlertModules>();
            try
            { 
              List<OnScreenAlerts> getAlerts = GetAlerts(iUserId, iCompanyId);
              long lnToday = new FDateTime().NowLong(m_objCalType);
              int iRoleId = GetRoleId(iUserId, iCompanyId);
              Database m_Db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
              // The placeholder order differs from the other queries: {5} is the current time for
              // the snooze check and {6} is today's date for the display check.
              string strWhereQry = string.Format(@"select distinct iModuleId from mCore_Alert 
                left join mCore_AlertDetails on mCore_AlertDetails.iAlertId = mCore_Alert.iAlertId 
                where iModuleId<>{0} and iUserId = case when isnull(iUserSelectionFlag,0)= 0 then {1} else {2} end and iStatus in({3},{4}) and iSnooze<{5} 
                and (iDisplayDate = 0 or iDisplayDate <= {6})", iMaturedPdcModuleId, iUserId, iRoleId, (short)AlertStatus.Open, (short)AlertStatus.New, lnToday, new Date().GetToday(m_objCalType).Value);

              IDataReader idrMenus = m_Db.ExecuteReader(CommandType.Text, strWhereQry);
              while (idrMenus.Read())
              {
                AlertModules objModule = new AlertModules();
                objModule.ModuleId =  Convert.ToInt32(idrMenus["iModuleId"]);
                objModule.ModuleName = ((MenuTypes)objModule.ModuleId).ToString();
                // Core masters count only their own alerts; every other module adds the matured
                // PDC alerts to its own. For example, 2 transaction, 1 matured PDC and 3 WMS
                // alerts give counts "3" and "4".
                objModule.Count = objModule.ModuleId == (int)MenuTypes.CoreMaster ? getAlerts.Where(p => p.ModuleId == objModule.ModuleId).Count().ToString()
                    : getAlerts.Where(p => p.ModuleId == objModule.ModuleId | p.ModuleId == iMaturedPdcModuleId).Count().ToString();
                lstAlertModules.Add(objModule);
              }
              idrMenus.Close();
              idrMenus.Dispose();
            }
            catch (Exception ex)
            {
              strErrorMsg = ex.Message;
            } 
            return lstAlertModules;
        }

        /// <summary>
        /// Returns two counts of the user's visible, unsnoozed alerts, split on purpose id 2: index
        /// 0 counts details of any other purpose, index 1 those with purpose 2. Returns null on an
        /// error, with the message in strErrorMsg.
        /// </summary>
        public int[] GetAlertApprovalsCount(int iCompanyId, int iUserId, ref string strErrorMsg)
        {
            int[] arrCount = new int[2];
            try
            {
                Database m_Db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

                long lnToday = new FDateTime().NowLong(m_objCalType);
                int iRoleId = GetRoleId(iUserId, iCompanyId);

                // Both selects run as one batch; the reader reads the first result set and then
                // moves to the second with NextResult.
                string strWhereQry = string.Format(@"
                select count(mCore_AlertDetails.iAlertId) as AlertCount
                from mCore_Alert inner join mCore_AlertDetails on mCore_Alert.iAlertId=mCore_AlertDetails.iAlertId 
                where iUserId= case when isnull(iUserSelectionFlag,0)= 0 then {0} else {1} end and iStatus in({3},{4}) 
                and iSnooze<{2} and iPurposeId != {5} and (iDisplayDate = 0 or iDisplayDate <= {6});
                
                select count(mCore_AlertDetails.iAlertId) as ApprovalCount
                from mCore_Alert inner join mCore_AlertDetails on mCore_Alert.iAlertId=mCore_AlertDetails.iAlertId 
                where iUserId= case when isnull(iUserSelectionFlag,0)= 0 then {0} else {1} end and iStatus in({3},{4}) 
                and iSnooze<{2} and iPurposeId = {5} and (iDisplayDate = 0 or iDisplayDate <= {6});", iUserId, iRoleId, lnToday, (short)AlertStatus.Open, (short)AlertStatus.New, 2, new Date().GetToday(m_objCalType).Value);
                IDataReader iDataReader = m_Db.ExecuteReader(CommandType.Text, strWhereQry);
                while (iDataReader.Read())
                {
                    arrCount[0] = Convert.ToInt32(iDataReader["AlertCount"]); 
                }
                if (iDataReader.NextResult())
                {
                     if(iDataReader.Read())
                     {
                         arrCount[1] = Convert.ToInt32(iDataReader["ApprovalCount"]);
                     }
                }
                iDataReader.Close();
                iDataReader.Dispose();
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
            return arrCount;
        }

        /// <summary>
        /// Counts the user's visible, unsnoozed alerts per module, screen and purpose, for core
        /// masters, transactions and matured PDC only. iNotifyType 0 keeps every purpose except
        /// ForYourApproval; any other value keeps only ForYourApproval. A null purpose counts as
        /// ForYourApproval in both cases.
        /// </summary>
        public List<AlertCategories> GetAlertPurposeList(int iCompanyId, int iUserId, int iNotifyType, ref string strErrorMsg)
        {
            List<AlertCategories> lstAlertCategories = new List<AlertCategories>();
            try
            {
                long lnToday = new FDateTime().NowLong(m_objCalType);
                int iRoleId = GetRoleId(iUserId, iCompanyId);

                Database m_Db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

                string exeQuery = string.Empty;
                string strWhereCondition = string.Empty;
                if (iNotifyType == 0)
                {
                    strWhereCondition = string.Format(" isnull(iPurposeId,{0}) ! = {0}", (int)AlertPurpose.ForYourApproval);
                }
                else strWhereCondition = string.Format(" isnull(iPurposeId,{0}) = {0}", (int)AlertPurpose.ForYourApproval);

                // Masters are named from cCore_MasterDef.sMasterName; transactions take the
                // voucher name of the current year's voucher table, suffix {0}, while matured PDC
                // groups are named "Convert Matured PDC".
                exeQuery = string.Format(@"
                        select count(*) AlertCount, iModuleId, iScreenId, cCore_MasterDef.sMasterName Name ,isnull(iPurposeId,{9}) iPurposeId from mCore_Alert
                        inner join mCore_AlertDetails ON mCore_AlertDetails.iAlertId = mCore_Alert.iAlertId AND mCore_AlertDetails.iStatus in({4},{5})
                        left join cCore_MasterDef on cCore_MasterDef.iMasterTypeId= mCore_Alert.iScreenId where mCore_Alert.iModuleId in ({1})
                        and iUserId= case when isnull(iUserSelectionFlag,0)= 0 then {6} else {7} end  and iSnooze<{8} 
                        and (iDisplayDate = 0 or iDisplayDate <= {11}) and {10}
                        group by iModuleId, iScreenId,sMasterName,isnull(iPurposeId,{9})
                        union all
                        select count(*) AlertCount, iModuleId, iScreenId,  (case when iModuleId = {3} then 'Convert Matured PDC' else cCore_Vouchers_{0}.sName end) Name, isnull(iPurposeId,{9}) iPurposeId from mCore_Alert
                        inner join mCore_AlertDetails ON mCore_AlertDetails.iAlertId = mCore_Alert.iAlertId AND mCore_AlertDetails.iStatus in({4},{5})
                        left join cCore_Vouchers_{0} on cCore_Vouchers_{0}.iVoucherType= mCore_Alert.iScreenId where mCore_Alert.iModuleId in ({2},{3})
                        and iUserId= case when isnull(iUserSelectionFlag,0)= 0 then {6} else {7} end  and iSnooze<{8} 
                        and (iDisplayDate = 0 or iDisplayDate <= {11}) and {10}
                        group by iModuleId, iScreenId,sName,isnull(iPurposeId,{9})"
                        , FConvert.GetYearId(iCompanyId)
                        , (int)MenuTypes.CoreMaster
                        , (int)MenuTypes.Transactions
                        , iMaturedPdcModuleId
                        , (short)AlertStatus.New
                        , (short)AlertStatus.Open
                        , iUserId
                        , iRoleId
                        , lnToday
                        , (int)AlertPurpose.ForYourApproval,
                        strWhereCondition
                        ,new Date().GetToday(m_objCalType).Value);

                IDataReader reader = m_Db.ExecuteReader(CommandType.Text, exeQuery);
                while (reader.Read())
                {
                    AlertCategories objAlertCategory = new AlertCategories();
                    objAlertCategory.ScreenName = Convert.ToString(reader["Name"]);
                    objAlertCategory.AlertPurpose = (AlertPurpose)Convert.ToByte(reader["iPurposeId"]);
                    objAlertCategory.ModuleId = Convert.ToInt32(reader["iModuleId"]);
                    objAlertCategory.ScreenId = Convert.ToInt32(reader["iScreenId"]);
                    objAlertCategory.sAlertPurpose = objAlertCategory.AlertPurpose.ToString();
                    // The count stays a string, as the category list carries it.
                    objAlertCategory.Count = (reader["AlertCount"]).ToString();
                    lstAlertCategories.Add(objAlertCategory);

                }
                reader.Close();
                reader.Dispose();

                return lstAlertCategories;
            }
            catch (Exception ex)
            {
                // On an error the message goes to strErrorMsg and the categories read so far are
                // returned.
                strErrorMsg = ex.Message;
                return lstAlertCategories;
            }
        }

        /// <summary>
        /// Returns the table name of a master type. When sockets are in use and masters are enabled
        /// for them, it takes the table from the socket's master definition. Otherwise it builds
        /// the name as 'm' + module + '_' + master name, so module "Core" with master "Account"
        /// gives "mCore_Account". An unknown type gives "".
        /// </summary>
        public string GetMasterNameByMasterTypeId(int iMasterTypeId, int iCompanyId, ref string strError)
        {
            string strMaster = "";
            if (ProngHorn.USESOCKET(iCompanyId) && ProngHorn.GetSocketFlag(iCompanyId).MastersEnabled)
            {
                Focus.Common.DataStructs.MasterDefRec rec = ProngHorn.LoadMasterDefSocket(iMasterTypeId, iCompanyId);
                strMaster = rec.Table;
            }
            else
            {
                try
                {
                    Database m_dbCommon = null;
                    DbCommand dbCmd = null;

                    m_dbCommon = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                    dbCmd = null;

                    string exeQuery = string.Format(@" Select 'm'+sModule+'_'+sMasterName as MasterName 
				                                          from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId={0}", iMasterTypeId);
                    dbCmd = m_dbCommon.GetSqlStringCommand(exeQuery);

                    object objMaster = m_dbCommon.ExecuteScalar(dbCmd);

                    strMaster = (objMaster != DBNull.Value && objMaster != null) ? Convert.ToString(objMaster) : "";
                }
                catch (Exception ex)
                {
                    // Only this SQL path reports errors through strError; the name then stays "".
                    strError = ex.Message;
                }
            }
            return strMaster;
            
        }

        /// <summary>
        /// Lists the user's visible, unsnoozed alerts of one category, with the name, code and
        /// created date of each alert's record.
        /// </summary>
        public List<OnScreenAlerts> GetAlertsPurposeWise(int iCompanyId, int iUserId, AlertCategories objAlertType, ref string strErrorMsg)
        {
            List<OnScreenAlerts> lstAlertCategories = new List<OnScreenAlerts>();
            try
            {
                Database m_Db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

                long lnToday = new FDateTime().NowLong(m_objCalType);

                int iRoleId = GetRoleId(iUserId, iCompanyId);

                string exeQuery = string.Empty;
                string strJoin = string.Empty;
                string strfeilds = string.Empty;

                if (objAlertType.ModuleId == (int)MenuTypes.CoreMaster)
                {
                    // A master category joins the master's own table on iMasterId; if the table
                    // name comes back empty, the join is not valid SQL, and the catch below
                    // returns an empty list.
                    string strMasterName = GetMasterNameByMasterTypeId(objAlertType.ScreenId, iCompanyId, ref strErrorMsg);
                    strfeilds = @",TableName.sName Name, TableName.sCode Code, dbo.fCore_IntToDateTime( TableName.iCreatedDate )CreatedDate";
                    strJoin = string.Format(@" inner join {0} TableName on mCore_AlertDetails.iRecordId=TableName.iMasterId ",strMasterName);

                }
                else if (objAlertType.ModuleId == (int)MenuTypes.Transactions || objAlertType.ModuleId == iMaturedPdcModuleId)
                {
                    // Transactions and matured PDC join the voucher header and voucher tables with
                    // the fixed suffix 0, and the code reads as the voucher abbreviation, a colon
                    // and the voucher number.
                    strfeilds = @",cCore_Vouchers_0.sName Name, cCore_Vouchers_0.sAbbr +':'+ TableName.sVoucherNo Code, dbo.IntToDate( TableName.iDate )CreatedDate";
                    strJoin = string.Format(@"  inner join tCore_Header_0 TableName on mCore_AlertDetails.iRecordId=TableName.iHeaderId
					 inner join cCore_Vouchers_0 on TableName.iVoucherType=cCore_Vouchers_0.iVoucherType ",0);
                        

                }
                else
                {
                    // Other modules need no join, and name, code and date come back empty.
                    strfeilds = string.Format(@",'' Name, '' Code,  '' CreatedDate");
                    strJoin = string.Format(@"");
                }
                exeQuery = string.Empty;
                // The inner joins drop alerts whose record is missing from the joined table. The
                // purpose is compared without isnull, so a null purpose never matches here even
                // though the select list reads it as ForYourApproval.
                exeQuery = string.Format(@"select mCore_AlertDetails.iAlertId as iAlertId,isnull(sMessage,'') as sMessage,
                    iDateTime as iDateTime,iModuleId,iScreenId,biData,iSnooze as iSnooze, isnull(iPurposeId,{5}) iPurposeId, mCore_AlertDetails.iStatus,
                    mCore_AlertDetails.iRecordId {10}
                     from mCore_Alert inner join mCore_AlertDetails on mCore_Alert.iAlertId=mCore_AlertDetails.iAlertId 
                     {9}
                     where mCore_AlertDetails.iUserId= case when isnull(iUserSelectionFlag,0)= 0 then {0} else {1} end and mCore_AlertDetails.iStatus in({3},{4}) and iSnooze<{2}
                     and iModuleId = {6} and iScreenId = {7} and iPurposeId = {8} and (iDisplayDate = 0 or iDisplayDate <= {11})", iUserId, iRoleId, lnToday, (short)AlertStatus.Open, (short)AlertStatus.New, (short)AlertPurpose.ForYourApproval, objAlertType.ModuleId, objAlertType.ScreenId, (int)objAlertType.AlertPurpose, strJoin, strfeilds,new Date().GetToday(m_objCalType).Value);
                // The full query text is appended to MobileAlertLog.txt before it runs.
                FConvert.LogFile("MobileAlertLog.txt", exeQuery);

                IDataReader reader = m_Db.ExecuteReader(CommandType.Text, exeQuery);
                int i = 1;
                while (reader.Read())
                {
                    OnScreenAlerts alert = new OnScreenAlerts();
                    alert.Index = i;
                    alert.Message = Convert.ToString(reader["sMessage"]);
                    alert.AlertId = Convert.ToInt32(reader["iAlertId"]);
                    alert.DateTime = (new FDateTime(Convert.ToInt64(reader["iDateTime"]), m_objCalType)).ToString();
                    alert.ModuleId = Convert.ToInt32(reader["iModuleId"]);
                    alert.ScreenId = Convert.ToInt32(reader["iScreenId"]);
                    alert.RecordId = Convert.ToInt32(reader["iRecordId"]);
                    alert.Snooze = Convert.ToString(reader["iSnooze"]);
                    alert.Purpose = (AlertPurpose)(Convert.ToByte(reader["iPurposeId"]));
                    alert.Status = Convert.ToByte(reader["iStatus"]);                    
                    alert.Name = Convert.ToString(reader["Name"]);
                    alert.Code = Convert.ToString(reader["Code"]);
                    alert.CreatedDateTime = Convert.ToString(reader["CreatedDate"]);

                    if (reader["biData"] != DBNull.Value)
                        alert.Params = ByteArrayToObject((byte[])reader["biData"]);
                    lstAlertCategories.Add(alert);
                    i++;
                }
                reader.Close();
                reader.Dispose();

                return lstAlertCategories;
            }
            catch (Exception se)
            {
                 // The error message goes to the same log file, and the alerts read before the
                 // error are returned.
                 FConvert.LogFile("MobileAlertLog.txt", se.Message);
                return lstAlertCategories;
            }
        }

        /// <summary>
        /// Deletes one alert, header and details, found by module, screen and record. iUserId is
        /// passed to the format but has no placeholder in it, so the lookup does not depend on the
        /// user.
        /// </summary>
        public bool DeleteAlert(int iUserId, int iModuleId, int iScreenId, int iRecordId, int iCompanyId)
        {
            Database m_Db = null;
            m_Db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbTransaction DbTrans = null;
            using (DbConnection dbConnection = m_Db.CreateConnection())
            {
                try
                {
                    string exeQuery = string.Empty;
                    dbConnection.Open();
                    DbTrans = dbConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                    int iResult = 0;

                    // top 1 picks a single alert, so when several alerts cover the same record
                    // only one of them is removed per call.
                    string strSelectQuery = string.Format(@" Select top 1 mCore_AlertDetails.iAlertId From mCore_AlertDetails Inner join 
                                                           mCore_Alert on mCore_Alert.iAlertId =mCore_AlertDetails.iAlertId  
                                                           Where  iScreenId= {0} and iRecordId={1} and  iModuleId= {2}", iScreenId, iRecordId, iModuleId, iUserId);
                    // The lookup runs outside the transaction; with no match the id is 0, the
                    // deletes below touch nothing, and the method still returns true.
                    int ialertId = Convert.ToInt32(m_Db.ExecuteScalar(CommandType.Text, strSelectQuery));

                    // Both deletes run in one batch inside the transaction, details first and then
                    // the header, so they are committed together.
                    exeQuery = string.Format(@" Delete from mCore_AlertDetails Where iAlertId = {0} ;
                                                Delete from mCore_Alert Where iAlertId = {0} ", ialertId);
                    iResult = System.Convert.ToInt32(m_Db.ExecuteNonQuery(DbTrans, CommandType.Text, exeQuery));
                    if (iResult >= 0)
                    {
                        DbTrans.Commit();
                        return true;
                    }
                    DbTrans.Rollback();
                    return false;
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    DbTrans.Rollback();
                    return false;
                }
                finally
                {
                    if (dbConnection != null && dbConnection.State == ConnectionState.Open)
                    {
                        DbTrans.Dispose();
                        dbConnection.Close();
                    }
                }
            }
        }
    }

}
