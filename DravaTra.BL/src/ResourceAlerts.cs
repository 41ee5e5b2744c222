/*
 * Builds and saves MRP alerts for production order release, issue, receipt and BOM authorisation,
 * and reads and writes the skill and employee allocations kept per production order. The public
 * entry points collect employees from the skill allocation tables and due dates into parallel
 * lists. Private overloads then add sub-record IDs and a screen and hand everything to
 * SaveProductionAlerts. That method maps each employee to user IDs through GetEmployeeUsers and
 * saves one alert per user, with its text from GetAlertMessage and its screen ID from
 * GetScreenTypeId. The only state shared across calls is the log file name, and most methods open
 * their own Database from the company ID. Errors are mostly logged and turned into false, empty or
 * partial results instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using DravaTra.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreMasters.BL;
using Focus.Masters.BL;
using Focus.Security.BL;
using Focus.CoreTransaction.DataStructs;
using Focus.Transactions.BL;

namespace DravaTra.BL
{
    /// <summary>
    /// Holds no per-call state, so any method can be called on its own; the instance only carries
    /// the log file name that every catch block writes to.
    /// </summary>
    public class ResourceAlerts
    {
        /// <summary>
        /// Built once when the instance is created: day and month are padded to two digits and the
        /// year prints in full, in day-month-year order, so a long-lived instance keeps writing to
        /// the file named for the day it was created.
        /// </summary>
        private string strLogFile = string.Format("MRPAlerts{0:d2}{1:d2}{2:d2}.txt", DateTime.Now.Day,
                                    DateTime.Now.Month, DateTime.Now.Year);

        /// <summary>
        /// Core save routine: lstEmpolyees, lstDueDates and lstSubIds are parallel lists indexed by
        /// the same i, so the date and sub-record lists must be at least as long as the employee
        /// list. For example, 2 employees that map to 3 users each give 6 SaveAlert calls, each
        /// alert carrying one detail row. It returns true whenever it finishes, including when
        /// nothing was saved.
        /// </summary>
        private bool SaveProductionAlerts(List<Int32> lstEmpolyees, List<Int32> lstDueDates, List<Int32> lstSubIds,
            long iRecordId, MRPScreens MRPScreensName, MenuTypes MenuTypes, AlertPurpose AlertPurpose, Database db, int iCompanyId, int iMenuActions = 0)
        {
            List<IdNamePair> lstEmplooyeUsers = new List<IdNamePair>();
            // Resolved before the guard below, so the user lookups run even when iRecordId or the
            // employee list stops any alert from being saved.
            lstEmplooyeUsers = GetEmployeeUsers(lstEmpolyees, MRPScreensName, db, iCompanyId, iMenuActions);

            // A non-positive record ID or an empty employee list skips all saving, and the method
            // still reports true.
            if (iRecordId > 0 && lstEmpolyees.Count > 0)
            {
                Alert objAlert = new Alert();
                for (int i = 0; i < lstEmpolyees.Count; i++)
                {
                    // Works because GetEmployeeUsers adds exactly one entry per input employee, in
                    // input order, in every branch, so position i here is employee i.
                    IdNamePair objIdNamePair = lstEmplooyeUsers[i];
                    // Every branch of GetEmployeeUsers stores a List<int> of user IDs in Tag,
                    // which this cast depends on.
                    List<Int32> _lstUsers = (List<Int32>)objIdNamePair.Tag;
                    // The name depends only on the record and the screen, so every employee gets
                    // the same value; GetRecordName does not catch errors from running its query,
                    // so those leave this method and reach the caller's catch.
                    string strRecordName = GetRecordName(iRecordId, MRPScreensName, ref db, iCompanyId);
                    for (int j = 0; j < _lstUsers.Count; j++)
                    {
                        // Each alert targets one user; the due date is read from the int in
                        // lstDueDates[i] as a Gregorian date, and RecordId takes the sub-record ID
                        // at the same index.
                        AlertDetailsStruct[] oAlertDetails ={ new AlertDetailsStruct() { UserId = _lstUsers[j] , DateTime = new FDateTime(lstDueDates[i], CalendarType.Gregorian).Value, 
                        iUserSelectionFlag = 0,RecordId=lstSubIds[i]} };
                        AlertStruct oAlert = new AlertStruct();
                        // The text depends only on record, screen, name and action, so every user
                        // of every employee receives the same message.
                        string strMessage = GetAlertMessage(iRecordId, MRPScreensName, strRecordName, ref db, iCompanyId, iMenuActions);
                        oAlert.Message = strMessage;
                        oAlert.ModuleId = (int)MenuTypes;
                        // Screens missing from GetScreenTypeId's switch give 0 here.
                        oAlert.ScreenId = GetScreenTypeId(MRPScreensName);
                        oAlert.AlertPurpose = AlertPurpose;
                        var strParams = GenerateparamList(iRecordId, MRPScreensName, strRecordName, ref db);
                        // An empty result from GenerateparamList is replaced by the record ID, so
                        // Params ends up as the record ID as text whichever screen is used.
                        oAlert.Params = strParams == "" ? Convert.ToString(iRecordId) : strParams;
                        oAlert.AlertDetails = oAlertDetails;
                        string strError = string.Empty;
                        int iAlertId = 0;
                        objAlert.SaveAlert(oAlert, ref iAlertId, ref strError, iCompanyId);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns one IdNamePair per input employee, with ID set to the employee and Tag set to a
        /// List&lt;int&gt; of user IDs to alert. The user IDs come from menu-action rights for the
        /// screens listed here, and from users linked to the employee for every other screen. When
        /// no user is found, the list holds only user 1.
        /// </summary>
        public List<IdNamePair> GetEmployeeUsers(List<Int32> lstEmpolyees, MRPScreens mRPScreensName, Database db, int iCompanyId, int iMenuActions = 0)
        {
            List<IdNamePair> lstEmplooyeUsers = new List<IdNamePair>();

            // Both BOM screens share this branch; SaveBOMAlert chooses between them by the same
            // module check that is repeated inside the loop below.
            if (mRPScreensName == MRPScreens.MRP_BOM_AUTHORISATION || mRPScreensName == MRPScreens.MRP_MRP_SETTINGS)
            {
                for (int j = 0; j < lstEmpolyees.Count; j++)
                {
                    // iModulesImplemented is read as a bit mask of the company's modules for the
                    // current year; each flag is tested with a bitwise AND, so a value with
                    // neither MRP bit set makes both tests false.
                    var iModulesImplemented = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, "select iModulesImplemented from tCore_Company_Details where iYearId = " + FConvert.GetYearId(iCompanyId)));
                    var bMRP = (iModulesImplemented & (int)CompanyDetails.MRP) > 0;
                    var bMRP8 = (iModulesImplemented & (int)CompanyDetails.MRP8) > 0;
                    // Rights come from the PRODUCTION_ORDER menu when either MRP module bit is
                    // set, and from the CREATE_PRODUCTION_ORDER entry of MRPMenuMasters when
                    // neither is.
                    int iResult = (int)MenuMasters.PRODUCTION_ORDER;

                    if (!bMRP && !bMRP8)
                    {
                        iResult = (int)MRPMenuMasters.CREATE_PRODUCTION_ORDER;
                    }

                    var objUser = new Users();

                    // These three lookups use only the menu, the action and the company, not
                    // lstEmpolyees[j], so every employee in this branch gets the same user list.
                    var intUserForrelease = objUser.GetUsersForMenuAction(iResult, (int)Actions.RELEASE, iCompanyId, db);
                    var intUserForIssue = objUser.GetUsersForMenuAction(iResult, (int)Actions.ISSUE, iCompanyId, db);
                    var intUserForProduction = objUser.GetUsersForMenuAction(iResult, (int)Actions.PRODUCTION, iCompanyId, db);
                    List<int> lstIds = new List<int>();

                    // A null result becomes an empty array so that the AddRange calls below do not
                    // throw.
                    intUserForrelease = intUserForrelease == null ? new int[] { } : intUserForrelease;
                    intUserForIssue = intUserForIssue == null ? new int[] { } : intUserForIssue;
                    intUserForProduction = intUserForProduction == null ? new int[] { } : intUserForProduction;

                    // An action of 0 merges the users of all three actions; a single action takes
                    // only its own list, and any other value leaves the list empty, which falls
                    // through to the user-1 fallback.
                    if (iMenuActions == 0)
                    {
                        lstIds.AddRange((intUserForrelease));
                        lstIds.AddRange((intUserForIssue));
                        lstIds.AddRange((intUserForProduction));

                    }
                    else if (iMenuActions == (int)Actions.RELEASE)
                    {
                        lstIds.AddRange((intUserForrelease));
                    }
                    else if (iMenuActions == (int)Actions.ISSUE)
                    {
                        lstIds.AddRange((intUserForIssue));
                    }
                    else if (iMenuActions == (int)Actions.PRODUCTION)
                    {
                        lstIds.AddRange((intUserForProduction));
                    }
                    // Removes users found under more than one action, so a user with both release
                    // and issue rights is alerted once.
                    lstIds = lstIds.Distinct().ToList();


                    if (lstIds != null && lstIds.Count > 0)
                    {
                        lstEmplooyeUsers.Add(new IdNamePair() { ID = lstEmpolyees[j], Tag = lstIds.Distinct().ToList() });
                    }
                    else
                    {
                        // With no user found, user ID 1 becomes the single recipient, so every
                        // employee still yields an entry and the index pairing in
                        // SaveProductionAlerts holds.
                        lstIds.Add(1);
                        lstEmplooyeUsers.Add(new IdNamePair() { ID = lstEmpolyees[j], Tag = lstIds });
                    }
                }
            }
            else if (mRPScreensName == MRPScreens.MRPASSESTALLOCTION)
            {
                // This branch and the next four share one pattern: users holding APPROVE_RELEASE
                // on the screen's own menu, taken only when iMenuActions is 0 or VIEW, with user 1
                // as the fallback.
                for (int j = 0; j < lstEmpolyees.Count; j++)
                {
                    var objUser = new Users();
                    // Users with APPROVE_RELEASE on the asset division menu; as above, the lookup
                    // does not depend on the employee, so every entry gets the same list.
                    int[] intUsersForForecast = objUser.GetUsersForMenuAction((int)MRPMenuMasters.AssetDivision, (int)Actions.APPROVE_RELEASE, iCompanyId, db);
                    List<int> lstIds = new List<int>();
                    intUsersForForecast = intUsersForForecast == null ? new int[] { } : intUsersForForecast;

                    // Both 0 and VIEW take the same list; any other action leaves it empty and
                    // triggers the fallback.
                    if (iMenuActions == 0)
                    {
                        lstIds.AddRange((intUsersForForecast));
                    }
                    else if (iMenuActions == (int)Actions.VIEW)
                    {
                        lstIds.AddRange((intUsersForForecast));
                    }
                    lstIds = lstIds.Distinct().ToList();

                    if (lstIds != null && lstIds.Count > 0)
                    {
                        lstEmplooyeUsers.Add(new IdNamePair() { ID = lstEmpolyees[j], Tag = lstIds.Distinct().ToList() });
                    }
                    else
                    {
                        // No rights holders, or an action other than 0 or VIEW, leaves user 1 as
                        // the only recipient.
                        lstIds.Add(1);
                        lstEmplooyeUsers.Add(new IdNamePair() { ID = lstEmpolyees[j], Tag = lstIds });
                    }
                }

            }
            else if (mRPScreensName == MRPScreens.MRPLABOURALLOCTION)
            {
                for (int j = 0; j < lstEmpolyees.Count; j++)
                {
                    var objUser = new Users();
                    // Same pattern as the asset branch, keyed on the MRPLABOUR menu.
                    int[] intUsersForForecast = objUser.GetUsersForMenuAction((int)MRPMenuMasters.MRPLABOUR, (int)Actions.APPROVE_RELEASE, iCompanyId, db);
                    List<int> lstIds = new List<int>();
                    intUsersForForecast = intUsersForForecast == null ? new int[] { } : intUsersForForecast;

                    if (iMenuActions == 0)
                    {
                        lstIds.AddRange((intUsersForForecast));
                    }
                    else if (iMenuActions == (int)Actions.VIEW)
                    {
                        lstIds.AddRange((intUsersForForecast));
                    }
                    lstIds = lstIds.Distinct().ToList();

                    if (lstIds != null && lstIds.Count > 0)
                    {
                        lstEmplooyeUsers.Add(new IdNamePair() { ID = lstEmpolyees[j], Tag = lstIds.Distinct().ToList() });
                    }
                    else
                    {
                        lstIds.Add(1);
                        lstEmplooyeUsers.Add(new IdNamePair() { ID = lstEmpolyees[j], Tag = lstIds });
                    }
                }

            }
            else if (mRPScreensName == MRPScreens.MRPTOOLALLOCTION)
            {
                for (int j = 0; j < lstEmpolyees.Count; j++)
                {
                    var objUser = new Users();
                    // Same pattern as the asset branch, keyed on the MRPTOOL menu.
                    int[] intUsersForForecast = objUser.GetUsersForMenuAction((int)MRPMenuMasters.MRPTOOL, (int)Actions.APPROVE_RELEASE, iCompanyId, db);
                    List<int> lstIds = new List<int>();
                    intUsersForForecast = intUsersForForecast == null ? new int[] { } : intUsersForForecast;

                    if (iMenuActions == 0)
                    {
                        lstIds.AddRange((intUsersForForecast));
                    }
                    else if (iMenuActions == (int)Actions.VIEW)
                    {
                        lstIds.AddRange((intUsersForForecast));
                    }
                    lstIds = lstIds.Distinct().ToList();

                    if (lstIds != null && lstIds.Count > 0)
                    {
                        lstEmplooyeUsers.Add(new IdNamePair() { ID = lstEmpolyees[j], Tag = lstIds.Distinct().ToList() });
                    }
                    else
                    {
                        lstIds.Add(1);
                        lstEmplooyeUsers.Add(new IdNamePair() { ID = lstEmpolyees[j], Tag = lstIds });
                    }
                }

            }
            else if (mRPScreensName == MRPScreens.MRPMATERIALAVAILABILITY)
            {
                for (int j = 0; j < lstEmpolyees.Count; j++)
                {
                    var objUser = new Users();
                    // Same pattern as the asset branch, keyed on the material availability menu.
                    int[] intUsersForForecast = objUser.GetUsersForMenuAction((int)MRPMenuMasters.MRPMATERIALAVAILABILITY, (int)Actions.APPROVE_RELEASE, iCompanyId, db);
                    List<int> lstIds = new List<int>();
                    intUsersForForecast = intUsersForForecast == null ? new int[] { } : intUsersForForecast;

                    if (iMenuActions == 0)
                    {
                        lstIds.AddRange((intUsersForForecast));
                    }
                    else if (iMenuActions == (int)Actions.VIEW)
                    {
                        lstIds.AddRange((intUsersForForecast));
                    }
                    lstIds = lstIds.Distinct().ToList();

                    if (lstIds != null && lstIds.Count > 0)
                    {
                        lstEmplooyeUsers.Add(new IdNamePair() { ID = lstEmpolyees[j], Tag = lstIds.Distinct().ToList() });
                    }
                    else
                    {
                        lstIds.Add(1);
                        lstEmplooyeUsers.Add(new IdNamePair() { ID = lstEmpolyees[j], Tag = lstIds });
                    }
                }

            }
            else if (mRPScreensName == MRPScreens.MRPCAPACITYAVAILABILITY)
            {
                for (int j = 0; j < lstEmpolyees.Count; j++)
                {
                    var objUser = new Users();
                    // Same pattern as the asset branch, keyed on the capacity availability menu.
                    int[] intUsersForForecast = objUser.GetUsersForMenuAction((int)MRPMenuMasters.MRPCAPACITYAVAILABILITY, (int)Actions.APPROVE_RELEASE, iCompanyId, db);
                    List<int> lstIds = new List<int>();
                    intUsersForForecast = intUsersForForecast == null ? new int[] { } : intUsersForForecast;

                    if (iMenuActions == 0)
                    {
                        lstIds.AddRange((intUsersForForecast));
                    }
                    else if (iMenuActions == (int)Actions.VIEW)
                    {
                        lstIds.AddRange((intUsersForForecast));
                    }
                    lstIds = lstIds.Distinct().ToList();

                    if (lstIds != null && lstIds.Count > 0)
                    {
                        lstEmplooyeUsers.Add(new IdNamePair() { ID = lstEmpolyees[j], Tag = lstIds.Distinct().ToList() });
                    }
                    else
                    {
                        lstIds.Add(1);
                        lstEmplooyeUsers.Add(new IdNamePair() { ID = lstEmpolyees[j], Tag = lstIds });
                    }
                }

            }
            else
            {
                // Every other screen, including the production request, order and receipt screens
                // used by this file's alerts, alerts the users linked to each employee.
                for (int j = 0; j < lstEmpolyees.Count; j++)
                {
                    // Finds users of type 1 whose iLinkId is the employee ID; a null iUserId is
                    // read as 1, the same ID used by the empty-result fallback.
                    string strSQl = string.Format("select isnull(iUserId,1) iUserId from mSec_Users where iUserType=1 and iLinkId={0}", lstEmpolyees[j]);
                    IDataReader idrd = db.ExecuteReader(CommandType.Text, strSQl);
                    List<int> lstIds = new List<int>();
                    // One employee can be linked to several users, and each one is collected.
                    while (idrd.Read())
                    {
                        lstIds.Add(Convert.ToInt32(idrd[0]));
                    }
                    idrd.Close();
                    if (lstIds.Count > 0)
                    {
                        lstEmplooyeUsers.Add(new IdNamePair() { ID = lstEmpolyees[j], Tag = lstIds });
                    }
                    else
                    {
                        // An employee without a linked user is mapped to user 1.
                        lstIds.Add(1);
                        lstEmplooyeUsers.Add(new IdNamePair() { ID = lstEmpolyees[j], Tag = lstIds });

                    }
                }
            }
            return lstEmplooyeUsers;
        }

        /// <summary>
        /// Maps a screen to the fixed screen ID stored on the alert; the two BOM screens map to
        /// different IDs, which is the only difference between them along the alert path.
        /// </summary>
        private int GetScreenTypeId(MRPScreens mRPScreensName)
        {
            int iScreenTypeId = 0;

            // Any screen not listed, including the allocation and availability screens, falls
            // through and returns 0.
            switch (mRPScreensName)
            {
                case MRPScreens.MRPRESOURCEASSESMENT:
                    iScreenTypeId = 14;
                    break;
                case MRPScreens.MRP_BOM_AUTHORISATION:
                    iScreenTypeId = 11;
                    break;
                case MRPScreens.MRP_ROUTING:
                    iScreenTypeId = 21;
                    break;
                case MRPScreens.MRPPRODUCTIONPLANNING:
                    iScreenTypeId = 5;
                    break;
                case MRPScreens.MRP_PRODUCTIONREQUEST:
                    iScreenTypeId = 7;
                    break;
                case MRPScreens.MRPOPERATIONCONSUMPTION:
                    iScreenTypeId = 16;
                    break;
                case MRPScreens.MRP_PRODUCTIONORDER:
                    iScreenTypeId = 17;
                    break;
                case MRPScreens.MRP_MULTINIVELOPERATIONAL:
                    iScreenTypeId = 18;
                    break;
                case MRPScreens.MRP_MRP_SETTINGS:
                    iScreenTypeId = 19;
                    break;
            }

            return iScreenTypeId;
        }


        /// <summary>
        /// For the listed screens the parameter string is the record ID as text, and for others it
        /// is empty; callers substitute the record ID when it is empty, so the stored result is the
        /// same either way.
        /// </summary>
        private string GenerateparamList(long iRecordId, MRPScreens mRPScreensName, string strRecordName, ref Database db)
        {

            string strParams = string.Empty;
            string strQuery = string.Empty;
            try
            {
                switch (mRPScreensName)
                {
                    case MRPScreens.MRP_PRODUCTIONREQUEST:
                        strParams = Convert.ToString(iRecordId);
                        break;
                    case MRPScreens.MRP_PRODUCTIONORDER:
                        strParams = Convert.ToString(iRecordId);
                        break;
                    case MRPScreens.MRP_MULTINIVELOPERATIONAL:
                        strParams = Convert.ToString(iRecordId);
                        break;
                    case MRPScreens.MRP_BOM_AUTHORISATION:
                    case MRPScreens.MRP_MRP_SETTINGS:
                        strParams = Convert.ToString(iRecordId);
                        break;
                }
                return strParams;
            }
            catch (Exception ex)
            {
                // Errors are logged to the instance's log file, and the value built so far,
                // normally empty, is returned.
                FConvert.LogFile(strLogFile, ex.Message);
                return strParams;
            }
        }


        /// <summary>
        /// Builds the alert text for a screen, looking up the record's name when the caller passes
        /// an empty one. Screens not listed, and BOM actions not listed, give an empty message. Any
        /// exception is logged and the message built so far is returned.
        /// </summary>
        private string GetAlertMessage(long iRecordId, MRPScreens mRPScreensName, string strRecordName, ref Database db, int iCompanyId, int iMenuActions = 0)
        {
            string strAlertMessage = string.Empty;
            string strQuery = string.Empty;
            try
            {
                switch (mRPScreensName)
                {
                    case MRPScreens.MRP_PRODUCTIONREQUEST:
                        // RaiseAlertForLoginUsers passes an empty name and so triggers this
                        // lookup, while SaveProductionAlerts passes the result of GetRecordName
                        // and skips it.
                        if (strRecordName == string.Empty)
                        {
                            // The suffix from FConvert.GetSuffix is appended to the order table
                            // name; the same lookup is repeated for the issue and receipt screens
                            // below.
                            strQuery = string.Format("select sProdOrderNo from tMrp_ProdOrder{0}  with (readuncommitted) where iProdOrderId= {1}",
                                                      FConvert.GetSuffix(iCompanyId), iRecordId);
                            strRecordName = db.ExecuteScalar(CommandType.Text, strQuery).ToString();
                        }
                        // The three production screens differ only in the verb: released for the
                        // request screen, issued for the order screen and receipts for the
                        // multilevel screen.
                        strAlertMessage = string.Format("Production Order Released for Production Order Number:  {0} ", strRecordName);
                        break;
                    case MRPScreens.MRP_PRODUCTIONORDER:
                        if (strRecordName == string.Empty)
                        {
                            strQuery = string.Format("select sProdOrderNo from tMrp_ProdOrder{0}  with (readuncommitted) where iProdOrderId= {1}",
                                                            FConvert.GetSuffix(iCompanyId), iRecordId);
                            strRecordName = db.ExecuteScalar(CommandType.Text, strQuery).ToString();
                        }
                        strAlertMessage = string.Format("Production Order Issued for Production Order Number:  {0} ", strRecordName);
                        break;
                    case MRPScreens.MRP_MULTINIVELOPERATIONAL:
                        if (strRecordName == string.Empty)
                        {
                            strQuery = string.Format("select sProdOrderNo from tMrp_ProdOrder{0}  with (readuncommitted) where iProdOrderId= {1}",
                                                             FConvert.GetSuffix(iCompanyId), iRecordId);
                            strRecordName = db.ExecuteScalar(CommandType.Text, strQuery).ToString();
                        }
                        strAlertMessage = string.Format("Production Order Receipts for Production Order Number:  {0} ", strRecordName);
                        break;
                    case MRPScreens.MRP_BOM_AUTHORISATION:
                    case MRPScreens.MRP_MRP_SETTINGS:
                        // Only the pending message, for action 0, looks up the BOM name; the
                        // propagate, authorise and reject messages use the name exactly as passed
                        // in.
                        if (iMenuActions == 0)
                        {
                            if (strRecordName == string.Empty)
                            {
                                strQuery = string.Format("select sName from mMRP_BomHeader with (readuncommitted) where iBomId = {0}", iRecordId);
                                strRecordName = db.ExecuteScalar(CommandType.Text, strQuery).ToString();
                            }
                            strAlertMessage = string.Format("BOM Authorisation is Pending for the BOM Name {0} ", strRecordName);
                        }
                        else if (iMenuActions == (int)Actions.BOM_PROPAGATE)
                        {
                            // With an empty strRecordName, these three messages end with a blank
                            // name, because no lookup is made for them.
                            strAlertMessage = string.Format("BOM Authorisation and Propagate is Completed for the BOM Name {0} ", strRecordName);
                        }
                        else if (iMenuActions == (int)Actions.AUTHORIZE)
                        {
                            strAlertMessage = string.Format("BOM Authorised for the BOM Name {0} ", strRecordName);
                        }
                        else if (iMenuActions == (int)Actions.REJECT)
                        {
                            strAlertMessage = string.Format("BOM Authorisation Rejected for the BOM Name {0} ", strRecordName);
                        }
                        break;
                }

                // An unmatched screen or BOM action returns the empty string set at the start.
                return strAlertMessage;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return strAlertMessage;
            }
        }


        /// <summary>
        /// Chooses the name query by screen: the production order number for the three production
        /// screens and the BOM name for both BOM screens.
        /// </summary>
        private string GetRecordName(long iRecordId, MRPScreens MRPScreens, ref Database db, int iCompanyId)
        {
            string strQuery = string.Empty;

            try
            {
                // Only building the query is inside the try; running it on the line after the
                // catch is not, so database errors propagate to the caller.
                switch (MRPScreens)
                {
                    case MRPScreens.MRP_PRODUCTIONREQUEST:
                        strQuery = string.Format("select sProdOrderNo from tMrp_ProdOrder{0}  with (readuncommitted) where iProdOrderId= {1}",
                                                  FConvert.GetSuffix(iCompanyId), iRecordId);
                        break;
                    case MRPScreens.MRP_PRODUCTIONORDER:
                        strQuery = string.Format("select sProdOrderNo from tMrp_ProdOrder{0}  with (readuncommitted) where iProdOrderId= {1}",
                                                 FConvert.GetSuffix(iCompanyId), iRecordId);
                        break;
                    case MRPScreens.MRP_MULTINIVELOPERATIONAL:
                        strQuery = string.Format("select sProdOrderNo from tMrp_ProdOrder{0}  with (readuncommitted) where iProdOrderId= {1}",
                                                 FConvert.GetSuffix(iCompanyId), iRecordId);
                        break;
                    case MRPScreens.MRP_BOM_AUTHORISATION:
                    case MRPScreens.MRP_MRP_SETTINGS:
                        strQuery = string.Format("select sName from mMRP_BomHeader with (readuncommitted) where iBomId = {0}", iRecordId);
                        break;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
            }
            // A row that exists yields its first column as text.
            var strQueryResult = db.ExecuteScalar(CommandType.Text, strQuery).ToString();
            return strQueryResult;
        }

        /// <summary>
        /// Returns the distinct employees allocated in the skill tables to a record on one of the
        /// four listed screens. The header row holds the record and the screen, and the detail rows
        /// hold the employees. On any exception it logs and returns the employees read so far.
        /// </summary>
        public int[] GetEmployeesForAlerts(long iRecordId, MRPScreens mRPScreensName, int iCompanyId, Database db = null)
        {
            // The callers in this file pass no Database, so the company database is opened here.
            if (db == null) db = DatabaseWrapper.GetDatabase(iCompanyId);

            List<Int32> returnValue = new List<Int32>();
            string strQuery = string.Empty;
            try
            {
                switch (mRPScreensName)
                {
                    case MRPScreens.MRP_PRODUCTIONREQUEST:
                        // The screen is matched by its enum value against iScreenId, so
                        // allocations saved under another screen for the same record are not
                        // returned; distinct keeps each employee once even when they are allocated
                        // on several nodes.
                        strQuery = string.Format(@"select distinct iEmployee  from tMRP_AllocationSkillHeader{2} header
                        inner join tMRP_AllocationSkillDetails{2} Body on
                        header.id = Body.iSkillHeaderId where iRecordId = {0} and iScreenId = {1}",
                               iRecordId, (int)mRPScreensName, FConvert.GetSuffix(iCompanyId));
                        break;
                    case MRPScreens.MRPOPERATIONCONSUMPTION:
                        strQuery = string.Format(@"select distinct iEmployee  from tMRP_AllocationSkillHeader{2} header
                        inner join tMRP_AllocationSkillDetails{2} Body on
                        header.id = Body.iSkillHeaderId where iRecordId = {0} and iScreenId = {1}",
                               iRecordId, (int)mRPScreensName, FConvert.GetSuffix(iCompanyId));
                        break;
                    case MRPScreens.MRP_PRODUCTIONORDER:
                        strQuery = string.Format(@"select distinct iEmployee  from tMRP_AllocationSkillHeader{2} header
                        inner join tMRP_AllocationSkillDetails{2} Body on
                        header.id = Body.iSkillHeaderId where iRecordId = {0} and iScreenId = {1}",
                              iRecordId, (int)mRPScreensName, FConvert.GetSuffix(iCompanyId));
                        break;
                    case MRPScreens.MRP_MULTINIVELOPERATIONAL:
                        strQuery = string.Format(@"select distinct iEmployee  from tMRP_AllocationSkillHeader{2} header
                        inner join tMRP_AllocationSkillDetails{2} Body on
                        header.id = Body.iSkillHeaderId where iRecordId = {0} and iScreenId = {1}",
                              iRecordId, (int)mRPScreensName, FConvert.GetSuffix(iCompanyId));
                        break;
                }

                // Each row's first column is one employee ID.
                var idrdEmployee = db.ExecuteReader(CommandType.Text, strQuery);
                while (idrdEmployee.Read())
                {
                    returnValue.Add(Convert.ToInt32(idrdEmployee[0]));
                }
                idrdEmployee.Close();
            }
            catch (Exception ex)
            {
                // A failure midway returns the IDs already read, which can be fewer than the
                // allocation holds.
                FConvert.LogFile(strLogFile, ex.Message);
                return returnValue.ToArray();
            }

            return returnValue.ToArray();

        }

        /// <summary>
        /// Raises a BOM alert through the same path as production alerts, using a single pseudo
        /// employee 1 whose entry GetEmployeeUsers fills from menu-action rights rather than from
        /// the employee. The action in iMenuActions chooses both the recipients and the message,
        /// with 0 meaning authorisation pending. Returns false only when an exception reaches the
        /// catch.
        /// </summary>
        internal bool SaveBOMAlert(int iBomId, int iCompanyId, int iMenuActions = 0)
        {
            try
            {
                List<int> lstEmployees = new List<int>();
                // The BOM screens resolve users by rights and ignore the employee value, so one
                // entry is enough to send one alert per user found.
                lstEmployees.Add(1);

                List<int> lstDueDates = new List<int>();
                // The due date is today, converted by Date.DateToInt into the int form that
                // SaveProductionAlerts turns back into a date.
                lstDueDates.Add(Date.DateToInt(System.DateTime.Now));

                List<int> lstSubRecordIds = new List<int>();
                // The BOM ID also serves as the sub-record ID, so each alert detail carries the
                // BOM ID.
                lstSubRecordIds.Add(iBomId);

                long iRecordId = iBomId;

                MRPScreens MRPScreensName = MRPScreens.MRP_BOM_AUTHORISATION;

                Database db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

                // Same module bit test as in GetEmployeeUsers; when neither MRP bit is set, the
                // settings screen is used, which changes only the screen ID on the alert.
                var iModulesImplemented = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, "select iModulesImplemented from tCore_Company_Details where iYearId = " + FConvert.GetYearId(iCompanyId)));
                var bMRP = (iModulesImplemented & (int)CompanyDetails.MRP) > 0;
                var bMRP8 = (iModulesImplemented & (int)CompanyDetails.MRP8) > 0;

                if (!bMRP && !bMRP8)
                    MRPScreensName = MRPScreens.MRP_MRP_SETTINGS;

                MenuTypes MenuTypes = MenuTypes.MRP;

                AlertPurpose AlertPurpose = Focus.Common.DataStructs.AlertPurpose.Normal;

                // A second Database is opened for the save, and the one above is used only for the
                // module lookup.
                Database dbResult = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

                bool blnResult = SaveProductionAlerts(lstEmployees, lstDueDates, lstSubRecordIds, iRecordId,
                    MRPScreensName, MenuTypes, AlertPurpose, dbResult, iCompanyId, iMenuActions);
                return blnResult;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Sends an alert straight to the given user IDs with no employee-to-user mapping, using
        /// one alert per user, the given due date and a sub-record ID of 0. There is no catch here,
        /// so an exception from GetDatabase or SaveAlert reaches the caller, while message and
        /// parameter errors are logged inside their helpers.
        /// </summary>
        public bool RaiseAlertForLoginUsers(int[] lstUserIds, long iProductionOrderId, int iDueDate, MRPScreens MRPScreensName, int iCompanyId)
        {
            Database db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            for (int j = 0; j < lstUserIds.Length; j++)
            {
                string strRecordName = string.Empty;
                // RecordId is 0 because these alerts point at the order as a whole and not at a
                // sub-record.
                AlertDetailsStruct[] oAlertDetails ={ new AlertDetailsStruct() { UserId = lstUserIds[j] , DateTime = new FDateTime(iDueDate, CalendarType.Gregorian).Value, 
                    iUserSelectionFlag = 0,RecordId=0} };
                AlertStruct oAlert = new AlertStruct();
                // strRecordName is empty, so GetAlertMessage looks the name up again for each
                // user; the default action of 0 gives the pending text for BOM screens.
                string strMessage = GetAlertMessage(iProductionOrderId, MRPScreensName, strRecordName, ref db, iCompanyId);
                oAlert.Message = strMessage;
                oAlert.ModuleId = (int)MenuTypes.MRP;
                oAlert.ScreenId = GetScreenTypeId(MRPScreensName);
                oAlert.AlertPurpose = Focus.Common.DataStructs.AlertPurpose.Normal;
                var strParams = GenerateparamList(iProductionOrderId, MRPScreensName, strRecordName, ref db);
                oAlert.Params = strParams == "" ? Convert.ToString(iProductionOrderId) : strParams;
                oAlert.AlertDetails = oAlertDetails;
                string strError = string.Empty;
                int iAlertId = 0;
                Alert objAlert = new Alert();
                objAlert.SaveAlert(oAlert, ref iAlertId, ref strError, iCompanyId);
            }


            // Returns true whenever the loop completes, including for an empty user array.
            return true;
        }


        /// <summary>
        /// Alerts the employees allocated to a production order on the request screen that the
        /// order was released, using the order's start date as the due date. Returns false if any
        /// step throws.
        /// </summary>
        public bool SaveReleasePOAlert(long iProductionOrderId, int iCompanyId)
        {
            try
            {
                List<int> lstEmployeesDate = new List<int>();
                Database db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                // The start date is stored as a long on the company-suffixed order table.
                string strQuery = string.Format("select iStartDate from tMrp_ProdOrder{1} where iProdOrderId={0}", iProductionOrderId,
                                               FConvert.GetSuffix(iCompanyId));
                var iStartDate = Convert.ToInt64(db.ExecuteScalar(CommandType.Text, strQuery));
                // Converts the stored long date into the int form that SaveProductionAlerts later
                // reads as a Gregorian date.
                var iDueDate = new FDateTime(iStartDate, MRPGlobal.m_objCalType).LongToInt(iStartDate);
                // Only employees allocated under the production request screen for this order are
                // alerted.
                int[] lstEmployeesId = GetEmployeesForAlerts(iProductionOrderId, MRPScreens.MRP_PRODUCTIONREQUEST, iCompanyId);
                // One due date per employee keeps the lists parallel; with 3 employees this builds
                // [d, d, d], all equal to the start date.
                for (int count = 0; count < lstEmployeesId.Count(); count++)
                {
                    lstEmployeesDate.Add(iDueDate);
                }
                // With no allocated employees, both lists are empty and SaveProductionAlerts saves
                // nothing but still returns true.
                return SaveReleasePOAlert(lstEmployeesId.ToList(), lstEmployeesDate, iProductionOrderId, iCompanyId);
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Completes the release alert with fixed settings: the request screen, the MRP module,
        /// normal purpose and action 0.
        /// </summary>
        private bool SaveReleasePOAlert(List<Int32> lstEmpolyees, List<Int32> lstDueDates, long iProductionOrderId, int iCompanyId)
        {
            try
            {
                // SaveProductionAlerts reads lstSubIds[i] for every employee, so a list of zeros
                // of the same length is built to keep every index in range.
                List<int> lstEmptyDue = new List<int>();
                for (int i = 0; i < lstEmpolyees.Count; i++)
                {
                    lstEmptyDue.Add(0);
                }

                long iRecordId = iProductionOrderId;

                // The request screen gives the released message and, in GetEmployeeUsers, the
                // users linked to each employee.
                MRPScreens MRPScreensName = MRPScreens.MRP_PRODUCTIONREQUEST;
                MenuTypes MenuTypes = MenuTypes.MRP;
                AlertPurpose AlertPurpose = Focus.Common.DataStructs.AlertPurpose.Normal;
                Database db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                bool blnResult = SaveProductionAlerts(lstEmpolyees, lstDueDates, lstEmptyDue, iRecordId,
                                        MRPScreensName, MenuTypes, AlertPurpose, db, iCompanyId, 0);

                return blnResult;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Alerts the employees allocated to a production order that material was issued, when
        /// bIssues is true, or that receipts were posted, when it is false, with today as the due
        /// date. Returns false if any step throws.
        /// </summary>
        public bool SaveIssuesAndReceptsAlert(long iProductionOrderId, bool bIssues, int iCompanyId)
        {
            try
            {
                List<int> lstEmployeesDate = new List<int>();
                // Today is turned into an FDateTime long value, which is then converted to the int
                // date the alert lists carry.
                long lUpdatedDate = new FDateTime(DateTime.Now, CalendarType.Gregorian).Value;
                int iUpdatedDate = new FDateTime(lUpdatedDate, MRPGlobal.m_objCalType).LongToInt(lUpdatedDate);
                MRPScreens mrpScreen = MRPScreens.MRPNone;
                // The screen chosen here has to match the one the private overload chooses from
                // the same flag, since it selects the employees while that one selects the
                // message.
                if (bIssues)
                    mrpScreen = MRPScreens.MRP_PRODUCTIONORDER;
                else
                    mrpScreen = MRPScreens.MRP_MULTINIVELOPERATIONAL;
                // Only employees allocated under the chosen screen for this order are alerted.
                int[] lstEmployeesId = GetEmployeesForAlerts(iProductionOrderId, mrpScreen, iCompanyId);
                for (int count = 0; count < lstEmployeesId.Count(); count++)
                {
                    lstEmployeesDate.Add(iUpdatedDate);
                }
                // bIssues is passed on so that the overload derives the same screen and so the
                // matching issued or receipts message.
                return SaveIssuesAndReceptsAlert(lstEmployeesId.ToList(), lstEmployeesDate, iProductionOrderId, iCompanyId, bIssues);
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Mirrors the private release overload but takes its screen from bIssues: the order screen
        /// for issues and the multilevel screen for receipts.
        /// </summary>
        private bool SaveIssuesAndReceptsAlert(List<Int32> lstEmpolyees, List<Int32> lstDueDates, long iProductionOrderId, int iCompanyId, bool bIssues)
        {
            try
            {
                // Zero sub-record IDs, one per employee, keep the parallel lists aligned for
                // SaveProductionAlerts.
                List<int> lstEmptyDue = new List<int>();
                for (int i = 0; i < lstEmpolyees.Count; i++)
                {
                    lstEmptyDue.Add(0);
                }

                long iRecordId = iProductionOrderId;
                MRPScreens MRPScreensName = MRPScreens.MRPNone;
                if (bIssues)
                    MRPScreensName = MRPScreens.MRP_PRODUCTIONORDER;
                else
                    MRPScreensName = MRPScreens.MRP_MULTINIVELOPERATIONAL;
                MenuTypes MenuTypes = MenuTypes.MRP;
                AlertPurpose AlertPurpose = Focus.Common.DataStructs.AlertPurpose.Normal;
                Database db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                bool blnResult = SaveProductionAlerts(lstEmpolyees, lstDueDates, lstEmptyDue, iRecordId,
                                        MRPScreensName, MenuTypes, AlertPurpose, db, iCompanyId, 0);

                return blnResult;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns a two-slot array: slot 0 holds the routing processes of every order in the
        /// production hierarchy, and slot 1 holds the skill and employee allocations for those
        /// orders.
        /// </summary>
        public object[] GetProcessDetails(int iProductionOrderId, int iCompanyId)
        {
            // The catch returns this array as filled so far, so after an early failure one or both
            // slots can be null and callers should check them.
            object[] objProcessDetails = new object[2];
            List<ProductionOrderProcesses> lstProductionOrderProcesses = new List<ProductionOrderProcesses>();
            List<AllocateSkillsAndEmployees> lstAllocateSkillsAndEmployees = new List<AllocateSkillsAndEmployees>();
            Database db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                string strSQL = "";
                // Orders come from fMrp_GetCompleteProductionHierarchy for the given order, read
                // through its Master_Id column. Each is joined through its routing to the routing
                // nodes and their process masters, giving one distinct row per order, node and
                // process.
                strSQL = string.Format(@"select distinct ProdOrder.iProdOrderId,ProdOrder.sProdOrderNo,Nodes.iBodyId, Process.iMasterId ProcessId,Process.sName ProcessName from tMrp_ProdOrder{0}  ProdOrder 
                                    inner join mMRP_RoutingHeader Routing on  ProdOrder.iRoutingId=Routing.iRoutingId
                                    inner join mMRP_RoutingNodes Nodes  on Nodes.iHeaderId=Routing.iRoutingId
                                    inner join mMrp_Process Process on Process.iMasterId=Nodes.iProcessId
                                    where ProdOrder.iProdOrderId in (select Master_Id from  dbo.fMrp_GetCompleteProductionHierarchy{1}({2}))",
                                    FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), iProductionOrderId);
                IDataReader idrd = db.ExecuteReader(CommandType.Text, strSQL);
                while (idrd.Read())
                {
                    ProductionOrderProcesses oProductionOrderProcesses = new ProductionOrderProcesses();
                    oProductionOrderProcesses.iProductionOrderId = Convert.ToInt64(idrd["iProdOrderId"]);
                    oProductionOrderProcesses.sProductionOrderNo = Convert.ToString(idrd["sProdOrderNo"]);
                    oProductionOrderProcesses.iBodyId = Convert.ToInt32(idrd["iBodyId"]);
                    oProductionOrderProcesses.iProcessId = Convert.ToInt32(idrd["ProcessId"]);
                    oProductionOrderProcesses.sProcessName = Convert.ToString(idrd["ProcessName"]);
                    lstProductionOrderProcesses.Add(oProductionOrderProcesses);
                }
                idrd.Close();
                // Set before the second query runs, so this slot survives a failure in that query.
                objProcessDetails[0] = lstProductionOrderProcesses;
                //For Getting employees skills
                strSQL = "";
                // The first half takes allocations saved against a routing, using the MRP_ROUTING
                // screen and the routing ID as the header record, and applies them to every
                // hierarchy order that uses that routing. The second half takes allocations saved
                // against the order itself on the request screen. Both match the detail's
                // iSubRecordId to the routing node's iBodyId, and union all keeps an employee who
                // is allocated at both levels twice.
                strSQL = string.Format(@"select distinct tMrp_ProdOrder{0}.iProdOrderId,mMRP_RoutingHeader.iRoutingId,mMRP_RoutingNodes.iBodyId,mMRP_RoutingNodes.iProcessId,SkillDetails.iSkillType,
                                            SkillDetails.iEmployee from  tMRP_AllocationSkillHeader{0} SkillHeader
                                            inner join tMRP_AllocationSkillDetails{0}  SkillDetails on SkillHeader.id = SkillDetails.iSkillHeaderId
                                            inner join mMRP_RoutingHeader on mMRP_RoutingHeader.iRoutingId = SkillHeader.iRecordId
                                            inner join tMrp_ProdOrder{0} on tMrp_ProdOrder{0}.iRoutingId = mMRP_RoutingHeader.iRoutingId
                                            inner join mMRP_RoutingNodes on mMRP_RoutingNodes.iHeaderId = tMrp_ProdOrder{0}.iRoutingId and mMRP_RoutingNodes.iBodyId = SkillDetails.iSubRecordId
                                            where SkillHeader.iScreenId in ({2})  and tMrp_ProdOrder{0}.iProdOrderId  in (select Master_Id from fMrp_GetCompleteProductionHierarchy{0}({1}))
                                            union all
                                            select distinct tMrp_ProdOrder{0}.iProdOrderId,tMrp_ProdOrder{0}.iRoutingId,mMRP_RoutingNodes.iBodyId,mMRP_RoutingNodes.iProcessId,SkillDetails.iSkillType,
                                            SkillDetails.iEmployee 
                                            from  tMRP_AllocationSkillHeader{0} SkillHeader
                                            inner join tMRP_AllocationSkillDetails{0}  SkillDetails on SkillHeader.id = SkillDetails.iSkillHeaderId
                                            inner join tMrp_ProdOrder{0} on tMrp_ProdOrder{0}.iProdOrderId = SkillHeader.iRecordId
                                            inner join mMRP_RoutingNodes on mMRP_RoutingNodes.iHeaderId = tMrp_ProdOrder{0}.iRoutingId and mMRP_RoutingNodes.iBodyId = SkillDetails.iSubRecordId
                                            where SkillHeader.iScreenId in ({3})  and tMrp_ProdOrder{0}.iProdOrderId  in (select Master_Id from fMrp_GetCompleteProductionHierarchy{0}({1}))",
                                          FConvert.GetSuffix(iCompanyId), iProductionOrderId, (int)MRPScreens.MRP_ROUTING, (int)MRPScreens.MRP_PRODUCTIONREQUEST);

                idrd = db.ExecuteReader(CommandType.Text, strSQL);
                while (idrd.Read())
                {
                    AllocateSkillsAndEmployees oAllocateSkillsAndEmployees = new AllocateSkillsAndEmployees();
                    oAllocateSkillsAndEmployees.iProductionOrderId = Convert.ToInt64(idrd["iProdOrderId"]);
                    oAllocateSkillsAndEmployees.iRoutingId = Convert.ToInt32(idrd["iRoutingId"]);
                    oAllocateSkillsAndEmployees.iBodyId = Convert.ToInt32(idrd["iBodyId"]);
                    oAllocateSkillsAndEmployees.iProcessId = Convert.ToInt32(idrd["iProcessId"]);
                    oAllocateSkillsAndEmployees.iSkillType = Convert.ToInt32(idrd["iSkillType"]);
                    oAllocateSkillsAndEmployees.iEmployeeId = Convert.ToInt32(idrd["iEmployee"]);
                    lstAllocateSkillsAndEmployees.Add(oAllocateSkillsAndEmployees);
                }
                idrd.Close();
                // Both slots are filled only when both queries succeed.
                objProcessDetails[1] = lstAllocateSkillsAndEmployees;
                return objProcessDetails;
            }
            catch (Exception ex)
            {
                // Exceptions here are not logged; the partly filled array is returned.
                return objProcessDetails;
            }
        }

        /// <summary>
        /// Reads skill and employee allocations for a production order as seen from one screen.
        /// Routing-level allocations are always included, and order-level allocations are taken
        /// from the screens listed by GetScreenIds. Exceptions are not logged, and the rows read so
        /// far are returned.
        /// </summary>
        public List<AllocateSkillsAndEmployees> GetEmployeesSkillsDetails(long iProductionOrderId, int iProcessBodyId, MRPScreens MRPScreen, int iCompanyId)
        {
            List<AllocateSkillsAndEmployees> lstAllocateSkillsAndEmployees = new List<AllocateSkillsAndEmployees>();
            Database db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                //For Getting employees skills
                string strGetScreenIds = GetScreenIds(MRPScreen);
                string strSQL = string.Empty;
                // The request screen covers the whole hierarchy under the order and does not
                // narrow the rows to iProcessBodyId; the other screens cover only the given order.
                if (MRPScreen == MRPScreens.MRP_PRODUCTIONREQUEST)
                {
                    // Same union as the second query in GetProcessDetails, except that the
                    // order-level screens come from GetScreenIds, which for the request screen is
                    // just that screen.
                    strSQL = string.Format(@"select distinct tMrp_ProdOrder{0}.iProdOrderId,mMRP_RoutingHeader.iRoutingId,mMRP_RoutingNodes.iBodyId,mMRP_RoutingNodes.iProcessId,SkillDetails.iSkillType,
                                            SkillDetails.iEmployee from  tMRP_AllocationSkillHeader{0} SkillHeader
                                            inner join tMRP_AllocationSkillDetails{0}  SkillDetails on SkillHeader.id = SkillDetails.iSkillHeaderId
                                            inner join mMRP_RoutingHeader on mMRP_RoutingHeader.iRoutingId = SkillHeader.iRecordId
                                            inner join tMrp_ProdOrder{0} on tMrp_ProdOrder{0}.iRoutingId = mMRP_RoutingHeader.iRoutingId
                                            inner join mMRP_RoutingNodes on mMRP_RoutingNodes.iHeaderId = tMrp_ProdOrder{0}.iRoutingId and mMRP_RoutingNodes.iBodyId = SkillDetails.iSubRecordId
                                            where SkillHeader.iScreenId in ({2})  and tMrp_ProdOrder{0}.iProdOrderId  in (select Master_Id from fMrp_GetCompleteProductionHierarchy{0}({1}))
                                            union all
                                            select distinct tMrp_ProdOrder{0}.iProdOrderId,tMrp_ProdOrder{0}.iRoutingId,mMRP_RoutingNodes.iBodyId,mMRP_RoutingNodes.iProcessId,SkillDetails.iSkillType,
                                            SkillDetails.iEmployee 
                                            from  tMRP_AllocationSkillHeader{0} SkillHeader
                                            inner join tMRP_AllocationSkillDetails{0}  SkillDetails on SkillHeader.id = SkillDetails.iSkillHeaderId
                                            inner join tMrp_ProdOrder{0} on tMrp_ProdOrder{0}.iProdOrderId = SkillHeader.iRecordId
                                            inner join mMRP_RoutingNodes on mMRP_RoutingNodes.iHeaderId = tMrp_ProdOrder{0}.iRoutingId and mMRP_RoutingNodes.iBodyId = SkillDetails.iSubRecordId
                                            where SkillHeader.iScreenId in ({3})  and tMrp_ProdOrder{0}.iProdOrderId  in (select Master_Id from fMrp_GetCompleteProductionHierarchy{0}({1}))",
                                          FConvert.GetSuffix(iCompanyId), iProductionOrderId, (int)MRPScreens.MRP_ROUTING, strGetScreenIds);
                }
                else
                {
                    // The routing half, screen {4}, returns every node of the order's routing,
                    // while the order half, screens {2}, is narrowed to the node whose body ID is
                    // iProcessBodyId. For the multilevel screen, {2} expands to the request, order
                    // and multilevel screen IDs, so allocations saved at earlier stages are
                    // included.
                    strSQL = string.Format(@"select distinct tMrp_ProdOrder{0}.iProdOrderId,mMRP_RoutingHeader.iRoutingId,mMRP_RoutingNodes.iBodyId,mMRP_RoutingNodes.iProcessId,SkillDetails.iSkillType,
                                            SkillDetails.iEmployee from  tMRP_AllocationSkillHeader{0} SkillHeader
                                            inner join tMRP_AllocationSkillDetails{0}  SkillDetails on SkillHeader.id = SkillDetails.iSkillHeaderId
                                            inner join mMRP_RoutingHeader on mMRP_RoutingHeader.iRoutingId = SkillHeader.iRecordId
                                            inner join tMrp_ProdOrder{0} on tMrp_ProdOrder{0}.iRoutingId = mMRP_RoutingHeader.iRoutingId
                                            inner join mMRP_RoutingNodes on mMRP_RoutingNodes.iHeaderId = tMrp_ProdOrder{0}.iRoutingId and mMRP_RoutingNodes.iBodyId = SkillDetails.iSubRecordId
                                            where SkillHeader.iScreenId in ({4})  and tMrp_ProdOrder{0}.iProdOrderId  in ({1})
                                            union all
                                            select distinct tMrp_ProdOrder{0}.iProdOrderId,tMrp_ProdOrder{0}.iRoutingId,mMRP_RoutingNodes.iBodyId,mMRP_RoutingNodes.iProcessId,SkillDetails.iSkillType,
                                            SkillDetails.iEmployee 
                                            from  tMRP_AllocationSkillHeader{0} SkillHeader
                                            inner join tMRP_AllocationSkillDetails{0}  SkillDetails on SkillHeader.id = SkillDetails.iSkillHeaderId
                                            inner join tMrp_ProdOrder{0} on tMrp_ProdOrder{0}.iProdOrderId = SkillHeader.iRecordId
                                            inner join mMRP_RoutingNodes on mMRP_RoutingNodes.iHeaderId = tMrp_ProdOrder{0}.iRoutingId and mMRP_RoutingNodes.iBodyId = SkillDetails.iSubRecordId
                                            where SkillHeader.iScreenId in ({2})  and tMrp_ProdOrder{0}.iProdOrderId  in ({1}) and SkillDetails.iSubRecordId in ({3})",
                                          FConvert.GetSuffix(iCompanyId), iProductionOrderId, strGetScreenIds, iProcessBodyId, (int)MRPScreens.MRP_ROUTING);
                }


                // Columns are read by name and must match the aliases in both query forms.
                IDataReader idrd = db.ExecuteReader(CommandType.Text, strSQL);
                while (idrd.Read())
                {
                    AllocateSkillsAndEmployees oAllocateSkillsAndEmployees = new AllocateSkillsAndEmployees();
                    oAllocateSkillsAndEmployees.iProductionOrderId = Convert.ToInt64(idrd["iProdOrderId"]);
                    oAllocateSkillsAndEmployees.iRoutingId = Convert.ToInt32(idrd["iRoutingId"]);
                    oAllocateSkillsAndEmployees.iBodyId = Convert.ToInt32(idrd["iBodyId"]);
                    oAllocateSkillsAndEmployees.iProcessId = Convert.ToInt32(idrd["iProcessId"]);
                    oAllocateSkillsAndEmployees.iSkillType = Convert.ToInt32(idrd["iSkillType"]);
                    oAllocateSkillsAndEmployees.iEmployeeId = Convert.ToInt32(idrd["iEmployee"]);
                    lstAllocateSkillsAndEmployees.Add(oAllocateSkillsAndEmployees);
                }
                idrd.Close();
                return lstAllocateSkillsAndEmployees;
            }
            catch (Exception ex)
            {
                // Exceptions here are not logged; the rows read so far are returned.
                return lstAllocateSkillsAndEmployees;
            }
        }

        /// <summary>
        /// Builds the comma-separated list of screen IDs whose order-level allocations count for a
        /// screen; each stage adds its own ID to those of the earlier stages, and unlisted screens
        /// give an empty string.
        /// </summary>
        private string GetScreenIds(MRPScreens mRPScreen)
        {
            string strResultIds = string.Empty;
            switch (mRPScreen)
            {
                case MRPScreens.MRP_PRODUCTIONREQUEST:
                    strResultIds = Convert.ToString((int)MRPScreens.MRP_PRODUCTIONREQUEST);
                    break;
                case MRPScreens.MRP_PRODUCTIONORDER:
                    // The string plus char concatenation yields text such as "a,b", which goes
                    // straight into a SQL IN list.
                    strResultIds = Convert.ToString((int)MRPScreens.MRP_PRODUCTIONREQUEST) + ',' + Convert.ToString((int)MRPScreens.MRP_PRODUCTIONORDER);
                    break;
                case MRPScreens.MRP_MULTINIVELOPERATIONAL:
                    strResultIds = Convert.ToString((int)MRPScreens.MRP_PRODUCTIONREQUEST) + ',' + Convert.ToString((int)MRPScreens.MRP_PRODUCTIONORDER) + ',' + Convert.ToString((int)MRPScreens.MRP_MULTINIVELOPERATIONAL);
                    break;
                case MRPScreens.MRPOPERATIONCONSUMPTION:
                    strResultIds = Convert.ToString((int)MRPScreens.MRPOPERATIONCONSUMPTION);
                    break;
            }
            return strResultIds;
        }

        /// <summary>
        /// Reports whether the employee view has an iSkillType column, and returns false if the
        /// check throws.
        /// </summary>
        public bool CheckSkillFieldExistsInEmp(int iCompanyId)
        {
            Database db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            bool bExists = false;
            try
            {
                string strSQL = "";
                // Counts matching rows in INFORMATION_SCHEMA.COLUMNS, which gives 0 when the
                // column is missing.
                strSQL = "SELECT Count(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'vmPay_Employee' AND COLUMN_NAME = 'iSkillType'";
                // Convert.ToBoolean maps a count of 0 to false and any other count to true.
                bExists = Convert.ToBoolean(
                    db.ExecuteScalar(CommandType.Text, strSQL));
                return bExists;
            }
            catch (Exception ex)
            {
                return bExists;
            }
        }
        /// <summary>
        /// Saves a batch of skill allocations under one header per record and screen, creating that
        /// header on first use, and adds only the detail rows not already present. Returns false
        /// for a null or empty list or on error.
        /// </summary>
        public bool SaveEmployeesSkillsDetails(List<AllocateSkillsAndEmployees> lstAllocateSkillsAndEmployees, int iCompanyId, MRPScreens MRPScreen)
        {
            Database db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            bool bInserted = false;
            string strSql = string.Empty;
            try
            {
                // A null or empty list skips all database work and returns false.
                if (lstAllocateSkillsAndEmployees != null && lstAllocateSkillsAndEmployees.Count > 0)
                {
                    strSql = "";
                    // The header's record is item 0's iProductionOrderId, so the batch is expected
                    // to belong to one record. An insert stores 0 as dQuantity and returns
                    // @@Identity, while an update adds 0 and so leaves the quantity unchanged;
                    // either branch returns the header ID as the single scalar.
                    strSql = string.Format(@"if not exists (select * from tMRP_AllocationSkillHeader{0} where iRecordId = {1} And iScreenId = {3})
                                                    begin
                	                                    insert into tMRP_AllocationSkillHeader{0} (iRecordId,iScreenId,dQuantity,sRemarks) values ({1},{3},{2},'')
                	                                    select @@Identity
                                                    end
                                                    else
                                                    begin
                	                                    update	tMRP_AllocationSkillHeader{0} set dQuantity = dQuantity + {2},	sRemarks = '' where iRecordId = {1} And iScreenId = {3}
                	                                    select id from tMRP_AllocationSkillHeader{0} where iRecordId = {1} And iScreenId = {3}
                                                    end",
                                                    FConvert.GetSuffix(iCompanyId),
                                                    lstAllocateSkillsAndEmployees[0].iProductionOrderId,
                                                    0, (int)MRPScreen);


                    // The scalar from whichever branch ran is the header ID that every detail row
                    // below refers to.
                    long SkillHeaderId = Convert.ToInt64(
                        db.ExecuteScalar(CommandType.Text, strSql));

                    for (int i = 0; i < lstAllocateSkillsAndEmployees.Count; i++)
                    {
                        strSql = "";
                        // A row is inserted only when the same header, node, skill type and
                        // employee are not already stored, so saving the same list again adds
                        // nothing.
                        strSql = string.Format(@"if not exists (select * from tMRP_AllocationSkillDetails{0} where iSkillHeaderId = {1} And iSubRecordId = {2}  And iSkillType = {3}  And iEmployee = {4})
                                                    begin
                	                                    insert into tMRP_AllocationSkillDetails{0} (iSkillHeaderId,iSubRecordId,iSkillType,iEmployee)values ({1},{2},{3},{4})
                                                    end",
                                                    FConvert.GetSuffix(iCompanyId),
                                                     SkillHeaderId,
                                                    lstAllocateSkillsAndEmployees[i].iBodyId,
                                                    lstAllocateSkillsAndEmployees[i].iSkillType,
                                                    lstAllocateSkillsAndEmployees[i].iEmployeeId);

                        // bInserted is reassigned on every pass, so the final value reflects only
                        // the last detail statement; Convert.ToBoolean of the affected-row count
                        // is false only for 0.
                        bInserted = Convert.ToBoolean(
                            db.ExecuteNonQuery(CommandType.Text, strSql));
                    }
                }
                // On an exception, the catch logs it and returns the flag as last set, even if
                // some rows were already written.
                return bInserted;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return bInserted;
            }
        }
    }
}
