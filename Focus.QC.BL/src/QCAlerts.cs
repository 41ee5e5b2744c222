/*
 * Creates pending-QC alerts for the user accounts linked to a set of employees. SaveQCAlerts
 * drives the flow: it resolves each employee to user ids, reads the header record's document
 * number, builds a message from the test name of each requisition line, and saves one alert per
 * user through Alert.SaveAlert. The employee, due-date and sub-record lists are read by the same
 * index, so they must line up. Most helper errors are logged to a dated text file rather than
 * thrown. The user lookup and the document-number query run outside any try block, so their errors
 * reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common.BL;

using DravaTra.DataStructs;
using Focus.CoreTransaction.DataStructs;
using DravaTra;

using Focus.QC.DataStructs;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Masters;
using Focus.QC.BL;



namespace Focus.QC.BL
{
    public class QCAlerts
    {
        /// <summary>
        /// The name is fixed when the instance is created, so a long-lived instance keeps writing
        /// to the same file after midnight. The year is printed with all its digits: for 5 March
        /// 2024 the name is QualityControl05032024.txt.
        /// </summary>
        string strLogFile = string.Format("QualityControl{0:d2}{1:d2}{2:d2}.txt", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);

        /// <summary>
        /// Returns true when nothing is attempted, which happens when iRecordId is not positive or
        /// the employee list is empty. lstDueDates and lstSubIds need at least as many entries as
        /// lstEmpolyees.
        /// </summary>
        public bool SaveQCAlerts(List<int> lstEmpolyees, List<int> lstDueDates, List<int> lstSubIds, long iRecordId, QCScreen QCScreensName, MenuTypes MenuTypes, AlertPurpose AlertPurpose, Database db, int iCompanyId, bool bTotalCheck = false)
        {
            List<IdNamePair> lstUsers = new List<IdNamePair>();
            bool bAllSaved = true;

            // The lookup runs before the guard below, so it queries the database even when
            // iRecordId is not positive.
            lstUsers = GetEmployeeUsers(lstEmpolyees, db, iCompanyId);

            if (iRecordId > 0 && lstEmpolyees.Count > 0)
            {
                Alert objAlert = new Alert();

                for (int i = 0; i < lstEmpolyees.Count; i++)
                {
                    List<int> lstTemp = new List<int>();

                    // Index i lines up with the employee because GetEmployeeUsers adds exactly one
                    // pair per employee, in input order.
                    lstTemp = ((List<int>)(lstUsers[i].Tag));

                    // The arguments do not change inside the loop, so this repeats the same
                    // document-number query once for each employee.
                    string strRecordName = GetRecordName(iRecordId, QCScreensName,  ref db, iCompanyId);

                    for (int k = 0; k < lstTemp.Count; k++)
                    {
                        AlertDetailsStruct[] AlertDetails = new AlertDetailsStruct[1];

                        AlertDetails[0] = new AlertDetailsStruct();
                        AlertDetails[0].UserId = lstTemp[k];

                        // The employee's integer due date is converted through FDateTime with the
                        // Gregorian calendar to set the alert time.
                        AlertDetails[0].DateTime = new FDateTime(lstDueDates[i], CalendarType.Gregorian).Value;
                        AlertDetails[0].iUserSelectionFlag = 0;

                        // The alert refers to the requisition line (sub record), while Params
                        // below carries the header record id.
                        AlertDetails[0].RecordId = lstSubIds[i];

                        AlertStruct Alert = new AlertStruct();

                        string strAlertmsg = GetAlertMessage(lstSubIds[i], QCScreensName, strRecordName, ref db, iCompanyId);

                        Alert.Message = strAlertmsg;
                        Alert.ModuleId = (int)MenuTypes;

                        // The screen id depends only on bTotalCheck. QCScreensName separately
                        // chooses which header table supplies the message and document number.
                        QCScreen QCSc = bTotalCheck ? QCScreen.TotalCheckPending : QCScreen.TestingPending;


                        Alert.ScreenId = GetScreenTypeId(QCSc);
                        Alert.AlertPurpose = AlertPurpose;

                        string strParamList = GenerateparamList(iRecordId, QCScreensName, strRecordName, ref db);

                        // For TestingPending and TotalCheckPending, GenerateparamList returns the
                        // record id as text. For any other screen it returns empty and this
                        // fallback gives the same id string, so Params always holds iRecordId.
                        Alert.Params = strParamList == "" ? Convert.ToString(iRecordId) : strParamList;

                        Alert.AlertDetails = AlertDetails;
                        string sErrorString = string.Empty;
                        int output = 0;

                        // A failed save makes the result false; the remaining alerts are still
                        // saved.
                        if (!objAlert.SaveAlert(Alert, ref output, ref sErrorString, iCompanyId))
                            bAllSaved = false;
                    }
                }
            }
            return bAllSaved;
        }

        /// <summary>
        /// Always returns exactly one pair per employee, in order, with Tag holding a
        /// List&lt;int&gt; of user ids. A NULL iUserId becomes 1 in SQL. If no user matches, the
        /// list holds the single id 1, so every employee gets at least one alert target.
        /// </summary>
        private List<IdNamePair> GetEmployeeUsers(List<int> lstEmpolyees, Database db, int iCompanyId)
        {
            List<IdNamePair> lstUsers = new List<IdNamePair>();
            for (int i = 0; i < lstEmpolyees.Count; i++)
            {
                string strSQL = string.Format(@"select isnull(iUserId,1) iUserId from mSec_Users where iUserType=1 and iLinkId={0}", lstEmpolyees[i]);
                IDataReader drUser = db.ExecuteReader(CommandType.Text, strSQL);
                List<int> lstTemp = new List<int>();
                while (drUser.Read())
                {
                    lstTemp.Add(Convert.ToInt32(drUser[0]));
                }
                drUser.Close();
                // For example, employee 42 with no matching mSec_Users row yields Tag = [1].
                if (lstTemp.Count > 0)
                {
                    lstUsers.Add(new IdNamePair { ID = lstEmpolyees[i], Tag = lstTemp });
                }
                else
                {
                    lstTemp.Add(1);
                    lstUsers.Add(new IdNamePair { ID = lstEmpolyees[i], Tag = lstTemp });
                }
            }

            return lstUsers;
        }

        /// <summary>
        /// Any screen other than TestingPending, including unlisted values, maps to the
        /// TotalCheckPending id.
        /// </summary>
        private int GetScreenTypeId(QCScreen QCScreensName)
        {
            int iScreenType = 0;

            switch (QCScreensName)
            {
                case QCScreen.TestingPending:
                    {
                        iScreenType = (int)QCScreen.TestingPending;
                    }
                    break;
                case QCScreen.TotalCheckPending:
                default:
                    {
                        iScreenType = (int)QCScreen.TotalCheckPending;
                    }
                    break;
            }
            return iScreenType;
        }

        /// <summary>
        /// Returns an empty string for screens other than the two handled cases.
        /// </summary>
        private string GenerateparamList(long iRecordId, QCScreen QCScreensName, string strRecordName, ref Database db)
        {
            string strParamList = string.Empty;

            try
            {
                switch (QCScreensName)
                {
                    case QCScreen.TestingPending:
                        {
                            strParamList = Convert.ToString(iRecordId);
                        }
                        break;
                    case QCScreen.TotalCheckPending:
                        {
                            strParamList = Convert.ToString(iRecordId);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return strParamList;
            }

            return strParamList;
        }

        /// <summary>
        /// Finds the test definition name for one requisition body line. It joins to the testing
        /// header table for TestingPending and to the total-test header table for
        /// TotalCheckPending, both company-suffixed. For any other screen the message is empty.
        /// </summary>
        private string GetAlertMessage(int iSubRecord, QCScreen QCScreensName, string strRecordName, ref Database db, int iCompanyId)
        {
            string strMessage = string.Empty;
            string strSQL = string.Empty;

            try
            {
                string Testname = string.Empty;
                switch (QCScreensName)
                {
                    case QCScreen.TestingPending:
                        {
                            strSQL = string.Format(@"select distinct TD.sTestName from tQC_TestingHeader{0} TH
                        inner join tQC_RequisitionBody{1} RB on TH.iReqHeaderId=RB.iReqHeaderId
                        inner join mQC_TestDefinitionHeader TD on RB.iTestDefHeaderId=TD.iTestDefHeaderId
                        where RB.iReqBodyId = {2} ", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), iSubRecord);

                            // ExecuteScalar returns null when no row matches, so ToString throws.
                            // The catch below logs the error and the alert is saved with an empty
                            // message.
                            Testname = db.ExecuteScalar(CommandType.Text, strSQL).ToString();
                            strMessage = String.Format("Test Name: {0} is pending for performing ,QC Inspection of previous test Has completed with Document Number: {1}", Testname, strRecordName);
                        }
                        break;
                    case QCScreen.TotalCheckPending:
                        {
                            strSQL = string.Format(@"select distinct TD.sTestName from tQC_TotalTestHeader{0} TH
                        inner join tQC_RequisitionBody{1} RB on TH.iReqHeaderId=RB.iReqHeaderId
                        inner join mQC_TestDefinitionHeader TD on RB.iTestDefHeaderId=TD.iTestDefHeaderId
                        where RB.iReqBodyId =  {2} ", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), iSubRecord);

                            Testname = db.ExecuteScalar(CommandType.Text, strSQL).ToString();
                            strMessage = String.Format("Test Name: {0} is pending for performing ,QC Total Check of previous test Has completed with Document Number: {1}", Testname, strRecordName);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
                return strMessage;
            }

            return strMessage;
        }

        /// <summary>
        /// Only building the SQL text is inside the try block. The query itself runs after it, so a
        /// database error or an empty result propagates to SaveQCAlerts, which does not catch it.
        /// </summary>
        private string GetRecordName(long iRecordId, QCScreen QCScreens, ref Database db, int iCompanyId)
        {
            string strSQL = string.Empty;

            try
            {
                switch (QCScreens)
                {
                    case QCScreen.TestingPending:
                        {
                            strSQL = string.Format(@"select sDocNo from tQC_TestingHeader{0}  where iTestHeaderId={1}", FConvert.GetSuffix(iCompanyId), iRecordId);
                        }
                        break;
                    case QCScreen.TotalCheckPending:
                        {
                            strSQL = string.Format(@"select sDocNo from tQC_TotalTestHeader{0}  where iTotalTestHeaderId={1}", FConvert.GetSuffix(iCompanyId), iRecordId);
                        }
                        break;
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
            }
            // The id column differs by table: iTestHeaderId for testing headers and
            // iTotalTestHeaderId for total-check headers.
            return db.ExecuteScalar(CommandType.Text, strSQL).ToString();
        }

    }
}
