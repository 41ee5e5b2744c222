/*
 * Reads letter-of-credit rows for two paged home-screen grids, plus voucher type names, from the
 * company's database. Each public method gets a Database for the company and, when bAuditLog is
 * set, writes an opening audit entry. It then runs one SQL batch holding a paged row query and a
 * count query, maps the first result set into objects, and turns the second into a page count. The
 * audit fields objSecurityLog and objUtilities are instance state. They are filled at the start of
 * a call and reused in that call's finally block. IsSubLedger decides whether vendor names come
 * from mCore_SubLedger or mCore_Account.
 */
using Focus.DatabaseFactory;
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using Focus.Common.BL;
using System.Linq;
using System.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.CreditManagement.DataStructs;
namespace Focus.CreditManagement.BL
{
    public partial class LetterOfCredit : ILetterOfCredit
    {

        /// <summary>
        /// Page size for both paged queries. With zero-based page numbers, page n covers row
        /// numbers n*20+1 through n*20+20.
        /// </summary>
        private int m_RecordsPerPage = 20;


        #region Credit LC

        /// <summary>
        /// Returns one page of letters of credit ordered by iLetterOfCreditId, leaving out rows
        /// with status 5, and sets iTotalPagesCount from the count query. An iLCStatus of -1 means
        /// no extra status filter. On any exception the caller gets null instead of a list.
        /// </summary>
        public List<LetterOfCreditHome> GetLCDataForHomeScreen(int iCompanyId, int iLCStatus, int iPageNo,
            ref int iTotalPagesCount, ref string strErrorMsg)
        {
            List<LetterOfCreditHome> lstHomeObj = new List<LetterOfCreditHome>();

            // objDB is an instance field, so it holds whichever company's database the most recent
            // call asked for.
            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            string strWhereCondition = "";
            int iAuditId = 0;
            // The id returned by this opening UpdateLog call is kept in iAuditId and passed to the
            // second UpdateLog call in the finally block.
            if (bAuditLog)
            {
                objUtilities = new Common.BL.Utilities();
                objSecurityLog = new Common.DataStructs.SecurityLog();
                objSecurityLog.ActionId = LogActions.View;
                objSecurityLog.ActionType = AuditActionType.ColumnDataViewInFocusApplication;
                objSecurityLog.ModuleId = MenuTypes.Credit;
                //Reusing recordId to log LC summary screen
                objSecurityLog.RecordId = iLCStatus;
                objSecurityLog.ScreenId = (int)(eScreenIds.LCSummary);
                objSecurityLog.LogId = iAuditLogId;
                objSecurityLog.Source = iAuditSource;
                
                iAuditId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iAuditId, m_objCalType);
            }

            // The filter is appended after "where iStatusID<>5", so it must begin with "and". For
            // example, status 2 gives "where iStatusID<>5 and iStatusID = 2".
            if (iLCStatus != -1)
            {
                strWhereCondition = "and iStatusID = " + iLCStatus;
            }
            using (DbConnection objConnection = objDB.CreateConnection())
            {
                DbCommand dbCmd;
                LetterOfCreditHome objCreditHomeInstance = new LetterOfCreditHome();
                objConnection.Open();
                try
                {

                    // Reads the Charges preference with field id 0 from the table for the
                    // company's year. Its value becomes the scale when mLCValue is cast. For
                    // example, 2 gives numeric(28,2).
                    string strQuery = string.Format("select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.Charges), 0);

                    int iRoundOff = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQuery));
                    // The vendor join is chosen per call because the account id can point into
                    // either master table, depending on the company's modules.
                    bool blSubLedger = IsSubLedger(iCompanyId, objDB);
                    string sqlstr = "";
                    if (blSubLedger)
                    {
                        sqlstr = string.Format("inner join mCore_SubLedger V on V.iMasterId = LC.iAccountId");
                    }
                    else
                    {
                        sqlstr = string.Format("inner join mCore_Account V on V.iMasterId = LC.iAccountId");
                    }
                    // The inner select numbers the filtered rows by iLetterOfCreditId as seq, and
                    // the outer select keeps seq in (page*20, page*20+20]. For example, iPageNo 2
                    // keeps seq 41 to 60. Placeholders: {0} is the value scale, {1} the status
                    // filter, {2} and {3} the bounds, {4} the vendor join. The account and bank
                    // joins are inner joins, so a letter appears only if all three master rows
                    // exist.
                    string strSQLSTR = string.Format(@"
                    select * from (
                        select row_number()  over(order by iLetterOfCreditId) seq,* from(
                            Select iLetterOfCreditId,sVoucherNo,iDate,sLCNumber,IsNull(sLCDescription,'') sLCDescription,iTransactionType,iAccountId, V.sName Vendor,iIssueingBankId , FrmBank.sName IssuingBankName,
                            iReceivingBankId, ToBank.sName ReceivingBankName, cast(mLCValue as numeric(28,{0})) LCValue ,LC.iStatusID , LC.iAtSightUsanceType
                            from mCore_LetterOfCredit LC
                            {4}
                            inner join mCore_Account ToBank on ToBank.iMasterId = LC.iReceivingBankId
                            inner join mCore_Account FrmBank on FrmBank.iMasterId = LC.iIssueingBankId
                            where iStatusID<>5  {1} )A
                    ) B  where seq > {2} and seq <={3}",iRoundOff,strWhereCondition, iPageNo * m_RecordsPerPage, (iPageNo * m_RecordsPerPage) + m_RecordsPerPage, sqlstr);


                    // Appending the count to the same batch lets one ExecuteReader return two
                    // result sets. The count has no joins, so it counts every row that passes the
                    // status filter.
                    strSQLSTR = strSQLSTR + string.Format(@"
                    Select Count(iLetterOfCreditId) TotalCount from mCore_LetterOfCredit LC
                    where iStatusID<>5  {1} ; ", iRoundOff,strWhereCondition);

                    dbCmd = objDB.GetSqlStringCommand(strSQLSTR);

                    IDataReader objReader = objDB.ExecuteReader(dbCmd);
                    while (objReader.Read())
                    {
                        objCreditHomeInstance = new LetterOfCreditHome();
                        objCreditHomeInstance.VoucherID = (int)objReader["iLetterOfCreditId"];
                        objCreditHomeInstance.VoucherNo = Convert.ToString(objReader["sVoucherNo"]);
                        // Dates are stored as integers and turned into a short date string through
                        // the Date type for the current calendar type m_objCalType.
                        objCreditHomeInstance.Date = new Focus.Common.DataStructs.Date(m_objCalType).IntToDate((int)objReader["iDate"]).ToShortDateString();
                        // A direct string cast, so a NULL sLCNumber would throw here.
                        // sLCDescription is wrapped in IsNull in the query, so it cannot be NULL.
                        objCreditHomeInstance.LCNumber = (string)objReader["sLCNumber"];
                        objCreditHomeInstance.LCDescription = (string)objReader["sLCDescription"];
                        objCreditHomeInstance.TransactionType = Convert.ToInt16(objReader["iTransactionType"]);
                        objCreditHomeInstance.IssuedTo = (int)objReader["iAccountId"];
                        objCreditHomeInstance.Vendor = Convert.ToString(objReader["Vendor"]);
                        objCreditHomeInstance.IssuingBank = (int)objReader["iIssueingBankId"];
                        objCreditHomeInstance.IssuingBankName = Convert.ToString(objReader["IssuingBankName"]);
                        objCreditHomeInstance.ReceivingBank = (int)objReader["iReceivingBankId"];
                        objCreditHomeInstance.ReceivingBankName = Convert.ToString(objReader["ReceivingBankName"]);
                        // The status id is shown by its LCStatus member name. Enum.GetName gives
                        // null for an id that has no member.
                        objCreditHomeInstance.Status = Enum.GetName(typeof(Focus.CreditManagement.DataStructs.LCStatus), Convert.ToInt32(objReader["iStatusID"]));
                        // 0 is shown as At Sight, and any other value as Usance.
                        objCreditHomeInstance.AtsightType = Convert.ToInt32(objReader["iAtSightUsanceType"]) == 0 ? "At Sight" : "Usance";
                        lstHomeObj.Add(objCreditHomeInstance);
                    }

                    // The second result set holds one count row. Pages are ceiling(count / 20).
                    // For example, 41 rows give 2.05, which becomes 3 pages, and 0 rows give 0
                    // pages.
                    if (objReader.NextResult())
                    {
                        while (objReader.Read())
                        {
                            int iTotalCount = Convert.ToInt32(objReader["TotalCount"]);
                            Decimal decimalCount = ((Convert.ToDecimal(Convert.ToInt32(objReader["TotalCount"])) / Convert.ToDecimal(m_RecordsPerPage)));
                            iTotalPagesCount = (int)Math.Ceiling(decimalCount);
                        }
                    }
                    objReader.Close();
                    return lstHomeObj;
                }
                catch (SqlException SqlExcp)
                {
                    objCreditHomeInstance.VoucherID = -1;
                    objCreditHomeInstance.VoucherNo = SqlExcp.ToString();
                    // The catch blocks return null, so callers must handle a null list rather than
                    // an empty one.
                    return null;
                }
                catch (Exception Ex)
                {
                    objCreditHomeInstance.VoucherID = -1;
                    objCreditHomeInstance.VoucherNo = Ex.ToString();
                    return null;
                }
                finally
                {
                    // The finally block runs after both success and failure. It marks the audit
                    // entry as DataView with Result -1 and passes the same iAuditId back to
                    // UpdateLog.
                    if (bAuditLog)
                    {
                        objSecurityLog.ActionType = AuditActionType.DataView;
                        objSecurityLog.Result = -1;

                        iAuditId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iAuditId, m_objCalType);
                    }
                    objConnection.Close();
                }
            }
        }

        /// <summary>
        /// Returns one page of letters for the release screen, joined to their posting details for
        /// the release date and the acceptance PDC transaction id. With iLCStatus -1, only Created,
        /// Amended and Accepted letters are included. Unlike the previous method, a failure returns
        /// the rows mapped so far and puts the exception text in strErrorMsg.
        /// </summary>
        public List<LetterOfCreditHome> GetReleaseLCDataForHomeScreen(int iCompanyId, int iLCStatus, int iPageNo,
            ref int iTotalPagesCount, ref string strErrorMsg)
        {

            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            int iAuditId = 0;
            if (bAuditLog)
            {
                objUtilities = new Common.BL.Utilities();
                objSecurityLog = new Common.DataStructs.SecurityLog();
                objSecurityLog.ActionId = LogActions.View;
                objSecurityLog.ActionType = AuditActionType.ColumnDataViewInFocusApplication;
                objSecurityLog.ModuleId = MenuTypes.Credit;
                // The requested status is stored as the audit record id, as in the summary method.
                objSecurityLog.RecordId = iLCStatus;
                objSecurityLog.ScreenId = (int)(eScreenIds.ReleaseLC); 
                objSecurityLog.LogId = iAuditLogId;
                objSecurityLog.Source = iAuditSource; 

                iAuditId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iAuditId, m_objCalType);
            }

            using (DbConnection objConnection = objDB.CreateConnection())
            {
                DbCommand dbCmd;
                List<LetterOfCreditHome> lstHomeObj = new List<LetterOfCreditHome>();
                LetterOfCreditHome objCreditHomeInstance = new LetterOfCreditHome();

                objConnection.Open();
                string strWhereCondition = "";
                if (iLCStatus != -1)
                {
                    // Here the filter is the whole where clause, because the inner query has no
                    // other condition.
                    strWhereCondition = "where iStatusID = " + iLCStatus;
                }
                else
                {
                    // The default filter is built from LCStatus values, so it follows those enum
                    // members rather than fixed numbers.
                    strWhereCondition = string.Format("where iStatusID in({0},{1},{2}) ", (int)LCStatus.Created, (int)LCStatus.Amended, (int)LCStatus.Accepted);
                }
                
                try
                {
                    bool blSubLedger = IsSubLedger(iCompanyId, objDB);
                    string sqlstr = "";
                    if (blSubLedger)
                    {
                        sqlstr = string.Format("inner join mCore_SubLedger V on V.iMasterId = LC.iAccountId");
                    }
                    else
                    {
                        sqlstr = string.Format("inner join mCore_Account V on V.iMasterId = LC.iAccountId");
                    }
                    // The left join keeps letters that have no posting row, and their release date
                    // and transaction id fall back to 0. distinct removes only fully identical
                    // rows. A letter with several different posting rows appears once for each
                    // different combination, while the count query counts each letter once.
                    // Placeholders: {0} is the where clause, {1} and {2} the page bounds, {3} the
                    // vendor join.
                    string strSQLSTR =string.Format(@"
                    select * 
from 
(
    select row_number()  over(order by iLetterOfCreditId) seq,* from
    (
	    select distinct
	    iLetterOfCreditId,sVoucherNo,isnull(P.iReleasedDate,0) iDate,sLCNumber,IsNull(sLCDescription,'') sLCDescription,
	    iTransactionType,iAccountId, V.sName Vendor,iIssueingBankId,
	    FrmBank.sName IssuingBankName,  isnull(P.iReleasedDate,0) iReleasedDate ,LC.iStatusID , LC.iAtSightUsanceType,
	    isnull(P.iAcceptancePDCTransId,0) iAcceptancePDCTransId
	    from mCore_LetterOfCredit LC 
	    left join  tCore_LCPostingDetails P
	    on LC.iLetterOfCreditId = P.iLCId
        {3}	
	    inner join mCore_Account FrmBank on FrmBank.iMasterId = LC.iIssueingBankId	    
	    {0}) A 
)B

where seq > {1} and seq <={2}", strWhereCondition, iPageNo * m_RecordsPerPage, (iPageNo * m_RecordsPerPage) + m_RecordsPerPage, sqlstr);

        // The count reuses the same where clause but has no joins, so it counts letters, not
        // joined rows.
        strSQLSTR = strSQLSTR + string.Format(@"    
        select Count(iLetterOfCreditId) TotalCount from mCore_LetterOfCredit LC
	    {0}", strWhereCondition);
	    
	    dbCmd = objDB.GetSqlStringCommand(strSQLSTR);

	    IDataReader objReader = objDB.ExecuteReader(dbCmd);
	    while(objReader.Read())
	    {
		    objCreditHomeInstance = new LetterOfCreditHome();
		    objCreditHomeInstance.VoucherID = (int)objReader["iLetterOfCreditId"];
		    objCreditHomeInstance.VoucherNo = Convert.ToString(objReader["sVoucherNo"]);
		    // iDate is the release date from the posting row, so Date and ReleaseDate carry the
		    // same value. A 0 (no posting row) gives an empty string instead of a converted date.
		    objCreditHomeInstance.Date = ((int)objReader["iDate"])==0 ? "" : new Focus.Common.DataStructs.Date(m_objCalType).IntToDate((int)objReader["iDate"]).ToShortDateString();
            objCreditHomeInstance.LCNumber = (string)objReader["sLCNumber"];
            objCreditHomeInstance.LCDescription = (string)objReader["sLCDescription"];
		    objCreditHomeInstance.TransactionType = Convert.ToInt16(objReader["iTransactionType"]);
		    objCreditHomeInstance.IssuedTo = (int)objReader["iAccountId"];
		    objCreditHomeInstance.Vendor = Convert.ToString(objReader["Vendor"]);
		    objCreditHomeInstance.IssuingBank = (int)objReader["iIssueingBankId"];
		    objCreditHomeInstance.IssuingBankName = Convert.ToString(objReader["IssuingBankName"]);
            objCreditHomeInstance.ReleaseDate = ((int)objReader["iReleasedDate"])==0 ? "" : new Focus.Common.DataStructs.Date(m_objCalType).IntToDate((int)objReader["iReleasedDate"]).ToShortDateString();
		    objCreditHomeInstance.Status = Enum.GetName(typeof(Focus.CreditManagement.DataStructs.LCStatus), Convert.ToInt32(objReader["iStatusID"]));
		    objCreditHomeInstance.AtsightType = Convert.ToInt32(objReader["iAtSightUsanceType"]) == 0 ? "At Sight" : "Usance";
            // This is 0 when the letter has no posting row or the posting row has no acceptance
            // PDC transaction.
            objCreditHomeInstance.AcceptancePDCTransId = Convert.ToInt64(objReader["iAcceptancePDCTransId"]);
		    lstHomeObj.Add(objCreditHomeInstance);
	    }

        if (objReader.NextResult())
        {
            while (objReader.Read())
            {
                // Uses the same ceiling rule as the summary method. For example, 20 rows give
                // exactly 1 page and 21 rows give 2 pages.
                Decimal decimalCount = ((Convert.ToDecimal(Convert.ToInt32(objReader["TotalCount"])) / Convert.ToDecimal(m_RecordsPerPage)));
                iTotalPagesCount = (int)Math.Ceiling(decimalCount);
            }
        }
	    objReader.Close();
	    return lstHomeObj;
                }
                catch (Exception Ex)
                {
                    // The list can already hold rows mapped before the failure, so callers should
                    // check strErrorMsg and not only the list.
                    strErrorMsg = Ex.ToString();
                    return lstHomeObj;
                }
                finally
                {
                    // Closes the audit entry the same way as the summary method, whether the query
                    // succeeded or not.
                    if (bAuditLog)
                    {
                        objSecurityLog.ActionType = AuditActionType.DataView;
                        objSecurityLog.Result = -1;

                        iAuditId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iAuditId, m_objCalType);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Looks up names for the given voucher type ids in the year-specific cCore_Vouchers table.
        /// The ids are joined with commas into an IN list, so {3, 7} becomes "in (3,7)". An empty
        /// array gives "in ()", which SQL Server rejects. That error is caught, iErrorNo becomes
        /// -1, and an empty list is returned. Ids with no matching row are simply absent from the
        /// result.
        /// </summary>
        public List<IdNamePair> GetVoucherTypeName(int[] iVoucherTypes, int iCompanyId, ref int iErrorNo,
        ref string strErrorMsg)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            int iAuditId = 0;
            if (bAuditLog)
            {
                objUtilities = new Common.BL.Utilities();
                objSecurityLog = new Common.DataStructs.SecurityLog();
                objSecurityLog.ActionId = LogActions.View;
                objSecurityLog.ActionType = AuditActionType.ColumnDataViewInFocusApplication;
                objSecurityLog.ModuleId = MenuTypes.Credit;
                // Record id 0 is used because the lookup is not about a single letter of credit.
                objSecurityLog.RecordId = 0;
                objSecurityLog.ScreenId = (int)(eScreenIds.ReleaseLC);
                objSecurityLog.LogId = iAuditLogId;
                objSecurityLog.Source = iAuditSource;

                iAuditId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iAuditId, m_objCalType);
            }
            
            List<IdNamePair> lstVoucherName = new List<IdNamePair>();
            IdNamePair objIdNamePair = new IdNamePair();
            using (DbConnection objConnection = objDB.CreateConnection())
            {
                objConnection.Open();
                try
                {
                    DbCommand dbCmd;

                    string strSQLSTR = string.Format(@"
                   select iVoucherType,sName from cCore_Vouchers_{0} where iVoucherType in ({1}) ", FConvert.GetYearId(iCompanyId), string.Join(",", iVoucherTypes));

                    dbCmd = objDB.GetSqlStringCommand(strSQLSTR);
                    IDataReader objReader = objDB.ExecuteReader(dbCmd);
                    while (objReader.Read())
                    {
                        objIdNamePair = new IdNamePair();
                        objIdNamePair.ID = (int)objReader["iVoucherType"];
                        objIdNamePair.Name = Convert.ToString(objReader["sName"]);
                        lstVoucherName.Add(objIdNamePair);
                    }
                    objReader.Close();
                    return lstVoucherName;
                }
                catch (Exception Ex)
                {
                    strErrorMsg = Ex.ToString();
                    iErrorNo = -1;

                    return lstVoucherName;
                }
                finally
                {
                    // Unlike the other two methods, this one sets RecordId to 0 again before the
                    // closing audit update.
                    if (bAuditLog)
                    {
                        objSecurityLog.ActionType = AuditActionType.DataView;
                        objSecurityLog.RecordId = 0;
                        objSecurityLog.Result = -1;

                        iAuditId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iAuditId, m_objCalType);
                    }
                }
            }

        }
        #endregion

        /// <summary>
        /// Reads iModulesImplemented for the company's current year and tests the
        /// AccountsReceivables bit. Both paged queries call it to pick the table that holds vendor
        /// names.
        /// </summary>
        private bool IsSubLedger(int iCompId, Database objDB)
        {

            List<IdNamePair> lstResults = new List<IdNamePair>();
            string strQuery = string.Format("select iModulesImplemented from tCore_Company_Details with(ReadUnCommitted) where iYearId = {0}", FConvert.GetYearId(iCompId));
            int iValue = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQuery));
            // Convert.ToBoolean on the masked integer gives true for any nonzero result, so only
            // the AccountsReceivables bit decides the outcome, whatever other module bits are set.
            bool blSubLeder = Convert.ToBoolean(iValue & (int)Focus.Common.DataStructs.ImplementedModules.AccountsReceivables);
            lstResults.Add(new IdNamePair() { ID = iCompId, Tag = blSubLeder });
            return blSubLeder;
        }
    }
}
