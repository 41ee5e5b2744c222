/*
 * Decides which credit-limit authorization definition applies to each requested customer credit
 * limit, and enforces per-approver limits on how many approvals, and how much credit, an approver
 * may give within a period. GetCreditLimitUsersForAlert matches each request against authorization
 * definitions, either by a fixed value band or by a percentage band above the customer's current
 * limit, and records the approval level and approver list on the request. RestrictionConditions
 * and RestrictionConditionsNew narrow a definition's approver list to users who are still under
 * their count and value limits. ApprovalRestrictions checks the same limits for a single approver.
 * Every limit check turns a frequency code into an integer date window through GetFrequencyDates,
 * then queries tCore_CreditLimitAuthUsers joined with mCore_DefineCreditLimitByFATag. The two
 * Update methods write approval status inside a DbTransaction supplied by the caller.
 */
using System;
using System.Data.Common;
using System.Linq.Expressions;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Masters.BL;
using Focus.CreditManagement.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Transactions.BL;


namespace Focus.CreditManagement.BL
{
    public partial class ManageCredit : IManageCredit
    {
        #region Credit Limit Approval Change 03-12-2013  
        /// <summary>
        /// Sets the approval status of one credit limit definition row. When TransactionId is
        /// positive, the row must also belong to that transaction; zero or a negative value drops
        /// that condition and matches on account and id alone. The statement is only executed and
        /// its affected row count is not checked, so an id that matches nothing changes nothing.
        /// </summary>
        private void UpdateMainCreditLimitStatus(ref Database objDB, ref DbTransaction objTrans, int ApprovedStatus, int AccountId, int CreditLimitId, long TransactionId)
        {
            string strQuery = string.Empty;
            if (TransactionId > 0)
            {
                strQuery = string.Format(@"update mCore_DefineCreditLimitByFATag
                                               set iApprovalStatus={0} where iAccountId={1} and iId={2} and iTransactionId={3} ", ApprovedStatus, AccountId, CreditLimitId, TransactionId);
            }
            else
            {
                strQuery = string.Format(@"update mCore_DefineCreditLimitByFATag
                                               set iApprovalStatus={0} where iAccountId={1} and iId={2} ", ApprovedStatus, AccountId, CreditLimitId);
            }
            // Runs on objTrans, so this update commits or rolls back together with the caller's
            // other work in the same transaction.
            objDB.ExecuteNonQuery(objTrans, CommandType.Text, strQuery);
        }

        /// <summary>
        /// Records one approver's decision on a credit limit request and stamps it with the current
        /// day. The limit queries below filter on iAuthDate, so this stamp decides which period the
        /// approval is counted in.
        /// </summary>
        private void UpdateUserWiseCreditLimitStatus(ref Database objDB, ref DbTransaction objTrans, int ApprovedStatus, int UserId, int CreditLimitId)
        {
            string strQuery = string.Empty;
            strQuery = string.Format(@"update tCore_CreditLimitAuthUsers
                                               set iStatus={0},iAuthDate={1},iAuthTime={2} where iUserId={3} and iId={4} ", ApprovedStatus, Date.DateToInt(DateTime.Now), Date.DateToInt(DateTime.Now), UserId, CreditLimitId);
            objDB.ExecuteNonQuery(objTrans, CommandType.Text, strQuery);
        }  

        /// <summary>
        /// Matches each request in lstCreditLimit to the first authorization definition that fits.
        /// Returns one IdNamePair per matched request, with ID set to the definition's
        /// CreditAuthorizationId and Tag holding the definition itself. Matched requests get
        /// AuthLevelId and AuthUsers filled in; unmatched requests, and requests with no flow, get
        /// AuthLevelId 0. On any exception the message is logged and copied to strErrorMessage, and
        /// null is returned, so callers must tell null (failure) apart from an empty list (nothing
        /// matched).
        /// </summary>
        public List<IdNamePair> GetCreditLimitUsersForAlert(ref DbTransaction objtrans,int iCompanyId, ref List<CreditLimit> lstCreditLimit, int AccountId, int TreeId, bool bDefineCreditLimitbyFATag, bool bAllowCreditLimitAuthCustomer, ref string strErrorMessage)
        {            
            short FlowId = 0;
            // objDB is a class field: it is created on first use for this company and reused by
            // later calls on the same instance.
            if (objDB == null)
            {
                objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            FlowId = 0;
            List<IdNamePair> ListUserId = new List<IdNamePair>();
            IdNamePair objIdName = null;               
            List<CreditApprovalDefinition> ListCreditAuthorization = null;
            // The year id is needed only by the email alert sent when a new request matches a
            // definition.
            int YearId = FConvert.GetYearId(iCompanyId);
            DbConnection objConn = null;
            try
            {
                objConn = objDB.CreateConnection();
                objConn.Open();
                string strQuery = "";

                for (int i = 0; i < lstCreditLimit.Count; i++)
                {
                    // The flow id is narrowed to short, and that narrowed value is written back to
                    // the request once a flow is found.
                    FlowId = (short)lstCreditLimit[i].CreditLimitAuthFlowId;
                    objIdName = new IdNamePair();
                    // Stored so that, after the definitions loop, the code can tell whether this
                    // request added an entry. Each request adds at most one entry, because every
                    // match breaks out of the loop.
                    int iMatchedBefore = ListUserId.Count;

                    if (FlowId > 0)
                    {
                        // Definitions are reloaded only when no cached definition carries this
                        // FlowId, so consecutive requests on the same flow share one load. A
                        // request on a different flow replaces the whole cache.
                        if (ListCreditAuthorization == null || ListCreditAuthorization.Count() <= 0 || (from itm in ListCreditAuthorization where itm.FlowId == FlowId select itm).Count() <= 0)
                        {
                            ListCreditAuthorization = GetCreditLimitAuthorizations(iCompanyId, FlowId, ref strErrorMessage);
                        }
                        lstCreditLimit[i].CreditLimitAuthFlowId = FlowId;
                        // Definitions are tried in list order and the first one that fits wins, so
                        // the order returned by GetCreditLimitAuthorizations decides which level
                        // applies when bands overlap.
                        for (int j = 0; j < ListCreditAuthorization.Count; j++)
                        {
                            // Percentage definitions state their band relative to the customer's
                            // existing limit, not as absolute amounts.
                            if (ListCreditAuthorization[j].IsValueInPercentage == true)
                            {
                                // If the requested credit days exceed the definition's CreditDays,
                                // this definition is skipped; equal days still qualify.
                                if (lstCreditLimit[i].UserCreditDays > ListCreditAuthorization[j].CreditDays)
                                {
                                    continue;
                                }

                                // Base limit without FA tags: the account's fCreditLimit from the
                                // table named by strSubLedgerAccount. With FA tags: the per-tag
                                // limit from the sub-ledger or the account credit limit details
                                // table, chosen by m_bSubLedger.
                                if (!bDefineCreditLimitbyFATag)
                                    strQuery = string.Format(@"select fCreditLimit from {0} where iMasterId={1}", strSubLedgerAccount, AccountId);
                                else
                                {
                                    if (m_bSubLedger)
                                        strQuery = string.Format(@"select fCLCreditLimit from  muCore_SubLedger_CreditLimit_Details where iMasterId ={0}
                                        and iCLFATag = {1}", AccountId, lstCreditLimit[i].FATagId);
                                    else
                                        strQuery = string.Format(@"select fCLCreditLimit from  muCore_Account_CreditLimit_Details where iMasterId ={0}
                                        and iCLFATag = {1}", AccountId, lstCreditLimit[i].FATagId);
                                }
                                // When the query returns no row, ExecuteScalar yields null and
                                // Convert.ToDecimal turns it into 0, which leads to the
                                // no-base-limit branch below.
                                decimal DecCreditLimit = Convert.ToDecimal(objDB.ExecuteScalar(CommandType.Text, strQuery));
                                decimal DecUserCreidtLimit = 0;
                                // Takes the highest user limit that is active and currently
                                // effective for the account (and for the tag when FA tags are
                                // used). Only rows not tied to a transaction, whose WefDate to
                                // WetDate range contains today, are considered. isnull keeps a
                                // found row from yielding a null value.
                                if (!bDefineCreditLimitbyFATag)
                                    strQuery = string.Format(@"select top 1 isnull(dUserCreditLimit,0) dUserCreditLimit from mCore_DefineCreditLimitByFATag with (readuncommitted) where  iAccountId={0} and iApprovalStatus={1}  and isnull(iTransactionId,0)=0 and  WefDate<={2} and WetDate>={2} order by dUserCreditLimit desc", AccountId, Convert.ToInt16(Status.Active), Date.DateToInt(DateTime.Now));
                                else
                                    strQuery = string.Format(@"select top 1 isnull(dUserCreditLimit,0) dUserCreditLimit from mCore_DefineCreditLimitByFATag with (readuncommitted) where  iAccountId={0} and iApprovalStatus={1} and iFATagId={3}  and isnull(iTransactionId,0)=0 and  WefDate<={2} and WetDate>={2} order by dUserCreditLimit desc", AccountId, Convert.ToInt16(Status.Active), Date.DateToInt(DateTime.Now), lstCreditLimit[i].FATagId);

                                DecUserCreidtLimit = Convert.ToDecimal(objDB.ExecuteScalar(CommandType.Text, strQuery));

                                // The larger of the master limit and the approved user limit
                                // becomes the base for the percentage band.
                                if (DecUserCreidtLimit > DecCreditLimit)
                                    DecCreditLimit = DecUserCreidtLimit;

                                if (DecCreditLimit > 0)
                                {
                                    // Each band bound is the base raised by its percentage, and
                                    // both bounds are inclusive. Example: a base of 100000 with
                                    // PercentageFrom 10 and PercentageTo 25 gives 110000 to
                                    // 125000. A request of 120000 matches; a request of 130000
                                    // moves on to the next definition.
                                    decimal DecValueFrom = (DecCreditLimit * ListCreditAuthorization[j].PercentageFrom) / 100 + DecCreditLimit;
                                    decimal DecValueTo = (DecCreditLimit * ListCreditAuthorization[j].PercentageTo) / 100 + DecCreditLimit;
                                    if (lstCreditLimit[i].UserCreditLimit < DecValueFrom || lstCreditLimit[i].UserCreditLimit > DecValueTo)
                                    {
                                        continue;
                                    }
                                    // objIdName was created once for this request; it is filled
                                    // and added at most once because of the break that follows.
                                    objIdName.ID = ListCreditAuthorization[j].CreditAuthorizationId;
                                    objIdName.Tag = ListCreditAuthorization[j];
                                    ListUserId.Add(objIdName);

                                    lstCreditLimit[i].AuthLevelId = ListCreditAuthorization[j].ApprovalLevel;
                                    // ToList gives the request its own list of approver ids,
                                    // separate from the definition's array.
                                    lstCreditLimit[i].AuthUsers = ListCreditAuthorization[j].RestrictedUsers.ToList();

                                    // The alert email is sent only for a new request
                                    // (CreditLimitId 0) whose definition has a received-mail
                                    // template. Evaluating an existing request again therefore
                                    // does not send it again.
                                    if (ListCreditAuthorization[j].ReceivedEmailTemplateId > 0 && lstCreditLimit[i].CreditLimitId == 0)
                                    {
                                        CreditLimitEmailAlerts(ListCreditAuthorization[j], lstCreditLimit[i].UserId, YearId, iCompanyId, ref strErrorMessage);
                                    }
                                    break;
                                }
                                else
                                {
                                    // With no positive base there is nothing to take a percentage
                                    // of. The error is recorded and no further definitions are
                                    // tried for this request, but later requests are still
                                    // processed.
                                    strErrorMessage = "No Base Credit Limit found for the customer ";
                                    break;
                                }
                            }

                            else
                            {
                                // Fixed-value definitions need credit days no higher than
                                // CreditDays and a requested limit between FromValue and ToValue
                                // inclusive. A miss moves on to the next definition without any
                                // message.
                                if ((lstCreditLimit[i].UserCreditDays <= ListCreditAuthorization[j].CreditDays) && ((lstCreditLimit[i].UserCreditLimit >= ListCreditAuthorization[j].FromValue) && (lstCreditLimit[i].UserCreditLimit <= ListCreditAuthorization[j].ToValue)))
                                {
                                    objIdName.ID = ListCreditAuthorization[j].CreditAuthorizationId;
                                    objIdName.Tag = ListCreditAuthorization[j];
                                    ListUserId.Add(objIdName);

                                    lstCreditLimit[i].AuthLevelId = ListCreditAuthorization[j].ApprovalLevel;
                                    lstCreditLimit[i].AuthUsers = ListCreditAuthorization[j].RestrictedUsers.ToList();

                                    if (ListCreditAuthorization[j].ReceivedEmailTemplateId > 0 && lstCreditLimit[i].CreditLimitId == 0)
                                    {
                                        CreditLimitEmailAlerts(ListCreditAuthorization[j], lstCreditLimit[i].UserId, YearId, iCompanyId, ref strErrorMessage);
                                    }

                                    break;
                                }
                            }
                        }


                        // This tests whether the current item added an entry. An unmatched item
                        // has its AuthLevelId reset, whatever earlier items matched.
                        if (ListUserId != null && ListUserId.Count == iMatchedBefore)
                        {
                            lstCreditLimit[i].AuthLevelId = 0;
                        }

                    }

                    else
                    {
                        // Requests with no flow are cleared, so no flow or approval level from
                        // earlier processing is carried over.
                        lstCreditLimit[i].CreditLimitAuthFlowId = 0;
                        lstCreditLimit[i].AuthLevelId = 0;
                    }
                }

                return ListUserId;
            }
            catch (Exception ex)
            {
                // The log entry, strErrorMessage and the null result are the only signs of
                // failure; any requests already updated in lstCreditLimit keep their changes.
                FConvert.LogFile("CreditLimitAuth.txt", "GetCreditLimitUsersForAlert" + ex.Message.ToString());
                strErrorMessage = ex.Message;
                return null;
            }
            finally
            {
                if (objConn != null)
                    objConn.Dispose();
            }
        }

        /// <summary>
        /// Narrows objCreditApprovalDefinition.RestrictedUsers in a chain of four stages: overall
        /// count limit, per-customer count limit, overall value limit, then per-customer value
        /// limit. Each stage reads the list left by the previous one, so it sees only the users who
        /// survived. The chain starts only when an overall count limit, its frequency and a
        /// non-empty user list are all set; otherwise nothing is filtered and the result is true. A
        /// stage that leaves nobody returns false. A stage that is not configured ends the chain
        /// with true, keeping the list narrowed so far.
        /// </summary>
        bool RestrictionConditions(ref Database objDB, CreditLimit objCreditLimit, ref CreditApprovalDefinition objCreditApprovalDefinition)
        {
            int FromDate = 0, ToDate = 0;
            List<int> ListUsers = new List<int>();
            if (objCreditApprovalDefinition.NoAuthAllowedOverAll > 0 && objCreditApprovalDefinition.RestrictedUsers != null && objCreditApprovalDefinition.RestrictedUsers.Count() > 0 && objCreditApprovalDefinition.FrequencyOverAll > 0)
            {
                GetFrequencyDates(ref FromDate, ref ToDate, objCreditApprovalDefinition.FrequencyOverAll);
                ListUsers = FilteredUsers(ref objDB, objCreditLimit, objCreditApprovalDefinition, FromDate, ToDate, true);
                if (ListUsers != null && ListUsers.Count() > 0)
                {
                    // Written back through ref, so the caller's definition keeps the narrowed list
                    // even when a later stage returns false.
                    objCreditApprovalDefinition.RestrictedUsers = ListUsers.ToArray();

                    if (objCreditApprovalDefinition.NoAuthAllowedPerCustomer > 0 && objCreditApprovalDefinition.FrequencyPerCustomer > 0)
                    {
                        FromDate = 0; ToDate = 0;
                        GetFrequencyDates(ref FromDate, ref ToDate, objCreditApprovalDefinition.FrequencyPerCustomer);
                        ListUsers = FilteredUsers(ref objDB, objCreditLimit, objCreditApprovalDefinition, FromDate, ToDate, false);
                        if (ListUsers != null && ListUsers.Count() > 0)
                        {
                            objCreditApprovalDefinition.RestrictedUsers = ListUsers.ToArray();

                            if (objCreditApprovalDefinition.MaxValueOverAll > 0 && objCreditApprovalDefinition.FrequencyMaxValueOverAll > 0)
                            {
                                FromDate = 0; ToDate = 0;
                                GetFrequencyDates(ref FromDate, ref ToDate, objCreditApprovalDefinition.FrequencyMaxValueOverAll);
                                ListUsers = FilteredValueUsers(ref objDB, objCreditLimit, objCreditApprovalDefinition, FromDate, ToDate, true);
                                if (ListUsers != null && ListUsers.Count() > 0)
                                {
                                    objCreditApprovalDefinition.RestrictedUsers = ListUsers.ToArray();

                                    if (objCreditApprovalDefinition.MaxValueCustomer > 0 && objCreditApprovalDefinition.FrequencyMaxValueCustomer > 0)
                                    {
                                        FromDate = 0; ToDate = 0;
                                        GetFrequencyDates(ref FromDate, ref ToDate, objCreditApprovalDefinition.FrequencyMaxValueCustomer);
                                        ListUsers = FilteredValueUsers(ref objDB, objCreditLimit, objCreditApprovalDefinition, FromDate, ToDate, false);
                                        if (ListUsers != null && ListUsers.Count() > 0)
                                        {
                                            objCreditApprovalDefinition.RestrictedUsers = ListUsers.ToArray();
                                            return true;
                                        }
                                        else
                                            return false;
                                    }
                                }
                                else
                                    return false;
                            }

                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Applies the same four filters as RestrictionConditions, but each stage runs on its own
        /// when configured, so skipping one stage does not stop the later ones. Each configured
        /// stage still filters the users left by earlier stages. Returns true only if at least one
        /// approver remains in RestrictedUsers at the end; when no stage is configured, that
        /// depends only on the list passed in. Any exception, including one from database access,
        /// gives false.
        /// </summary>
        bool RestrictionConditionsNew(ref Database objDB, CreditLimit objCreditLimit, ref CreditApprovalDefinition objCreditApprovalDefinition)
        {
            int FromDate = 0, ToDate = 0;
            List<int> ListUsers = new List<int>();
            try
            {
                // The user list is not checked for emptiness first. A null list makes the filter
                // throw, and the catch turns that into false.
                if (objCreditApprovalDefinition.NoAuthAllowedOverAll > 0 && objCreditApprovalDefinition.FrequencyOverAll > 0)
                {
                    GetFrequencyDates(ref FromDate, ref ToDate, objCreditApprovalDefinition.FrequencyOverAll);
                    ListUsers = FilteredUsers(ref objDB, objCreditLimit, objCreditApprovalDefinition, FromDate, ToDate, true);
                    if (ListUsers != null && ListUsers.Count() > 0)
                    {
                        objCreditApprovalDefinition.RestrictedUsers = ListUsers.ToArray();                          
                    }
                    else
                    {
                        return false;
                    }
                }
                if (objCreditApprovalDefinition.NoAuthAllowedPerCustomer > 0 && objCreditApprovalDefinition.FrequencyPerCustomer > 0)
                {
                    FromDate = 0; ToDate = 0;
                    GetFrequencyDates(ref FromDate, ref ToDate, objCreditApprovalDefinition.FrequencyPerCustomer);
                    ListUsers = FilteredUsers(ref objDB, objCreditLimit, objCreditApprovalDefinition, FromDate, ToDate, false);
                    if (ListUsers != null && ListUsers.Count() > 0)
                    {
                        objCreditApprovalDefinition.RestrictedUsers = ListUsers.ToArray();
                    }
                    else
                    {
                        return false;
                    }

                }

                if (objCreditApprovalDefinition.MaxValueOverAll > 0 && objCreditApprovalDefinition.FrequencyMaxValueOverAll > 0)
                {
                    FromDate = 0; ToDate = 0;
                    GetFrequencyDates(ref FromDate, ref ToDate, objCreditApprovalDefinition.FrequencyMaxValueOverAll);
                    ListUsers = FilteredValueUsers(ref objDB, objCreditLimit, objCreditApprovalDefinition, FromDate, ToDate, true);
                    if (ListUsers != null && ListUsers.Count() > 0)
                    {
                        objCreditApprovalDefinition.RestrictedUsers = ListUsers.ToArray();
                    }
                    else
                    {
                        return false;
                    }

                }
                // This stage tests only MaxValueCustomer. If FrequencyMaxValueCustomer is outside
                // 1 to 4, GetFrequencyDates leaves both dates at 0 and the query window is 0 to 0.
                if (objCreditApprovalDefinition.MaxValueCustomer > 0)
                {
                    FromDate = 0; ToDate = 0;
                    GetFrequencyDates(ref FromDate, ref ToDate, objCreditApprovalDefinition.FrequencyMaxValueCustomer);
                    ListUsers = FilteredValueUsers(ref objDB, objCreditLimit, objCreditApprovalDefinition, FromDate, ToDate, false);
                    if (ListUsers != null && ListUsers.Count() > 0)
                    {
                        objCreditApprovalDefinition.RestrictedUsers = ListUsers.ToArray();
                    }
                    else
                    {
                        return false;
                    }
                }
                // Covers the case where no stage ran: an empty or null approver list still yields
                // false.
                if (objCreditApprovalDefinition.RestrictedUsers != null && objCreditApprovalDefinition.RestrictedUsers.Count() > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Turns a frequency code into an inclusive window of integer dates around today: 1 is the
        /// week from Monday to Sunday, 2 the calendar month, 3 the half month, 4 the calendar year.
        /// Any other code leaves FromDate and ToDate unchanged, which is why callers reset them to
        /// 0 first.
        /// </summary>
        void GetFrequencyDates(ref int FromDate, ref int ToDate, short FrequncyInput)
        {

            if (FrequncyInput == 1)
            {

                var weekStart = GetStartDateofWeek(DateTime.Now);
                // weekStart keeps today's time of day, and adding six days reaches the Sunday of
                // the same week.
                DateTime dtWeekEnd = weekStart.AddDays(6);

                FromDate = Date.DateToInt(weekStart);
                ToDate = Date.DateToInt(dtWeekEnd);


            }
            if (FrequncyInput == 2)
            {

                DateTime dtMonthStart = new FDateTime(DateTime.Now.Year, DateTime.Now.Month, 1, CalendarType.Gregorian).DateTime;
                // DaysInMonth gives the last day of the month, so the window ends correctly in
                // months of 28 to 31 days.
                int daysInmonth = DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month);

                DateTime dtMonthEnd = new FDateTime(DateTime.Now.Year, DateTime.Now.Month, daysInmonth, CalendarType.Gregorian).DateTime;
                FromDate = Date.DateToInt(dtMonthStart);
                ToDate = Date.DateToInt(dtMonthEnd);


            }
            if (FrequncyInput == 3)
            {
                DateTime dtToday = DateTime.Now;
                // Days 1 to 15 fall in the first half. From day 16 the window runs to the month's
                // last day; for example, day 20 of a 30-day month gives 16 to 30.
                if (dtToday.Day < 16)
                {
                    DateTime dtStart1To15 = new DateTime(dtToday.Year, dtToday.Month, 1);
                    DateTime dtEnd1To15 = new DateTime(dtToday.Year, dtToday.Month, 15);
                    FromDate = Date.DateToInt(dtStart1To15);
                    ToDate = Date.DateToInt(dtEnd1To15);
                }

                else
                {
                    DateTime dtStart16To31 = new DateTime(dtToday.Year, dtToday.Month, 16);
                    int daysInmonth = DateTime.DaysInMonth(dtToday.Year, dtToday.Month);
                    DateTime dtEnd16To31 = new DateTime(dtToday.Year, dtToday.Month, daysInmonth);
                    FromDate = Date.DateToInt(dtStart16To31);
                    ToDate = Date.DateToInt(dtEnd16To31);
                }


            }
            if (FrequncyInput == 4)
            {
                DateTime dtNow = DateTime.Now;
                var startDate = new DateTime(dtNow.Year, 1, 1);
                FromDate = Date.DateToInt(startDate);
                // Adding one year to 1 January and then subtracting one day lands on 31 December
                // of the current year.
                DateTime EndDate = startDate.AddYears(1);
                EndDate = EndDate.AddDays(-1);
                ToDate = Date.DateToInt(EndDate);
            }

        }

        /// <summary>
        /// Checks whether one approver may authorize a further CreditLimitRequested for AccountId.
        /// It tests, in order, the overall count, per-customer count, overall value and
        /// per-customer value limits, each over its own period. The first limit that fails sets
        /// strErrorMsg and returns false, and later checks are not run. An exception returns false
        /// and leaves strErrorMsg as it was.
        /// </summary>
        bool ApprovalRestrictions(ref Database objDB, int UserId, int AccountId, decimal CreditLimitRequested, CreditApprovalDefinition objCreditApprovalDefinition, ref string strErrorMsg)
        {
            int FromDate = 0, ToDate = 0;
            try
            {
                if (objCreditApprovalDefinition.NoAuthAllowedOverAll > 0 && objCreditApprovalDefinition.FrequencyOverAll > 0)
                {
                    GetFrequencyDates(ref FromDate, ref ToDate, objCreditApprovalDefinition.FrequencyOverAll);
                    if (!AuthorizationCountRestriction(ref objDB, UserId, AccountId, objCreditApprovalDefinition, FromDate, ToDate, true))
                    {
                        strErrorMsg = "No of Authorizations Over All limit have been exhausted";
                        return false;
                    }

                }
                if (objCreditApprovalDefinition.NoAuthAllowedPerCustomer > 0 && objCreditApprovalDefinition.FrequencyPerCustomer > 0)
                {
                    FromDate = 0; ToDate = 0;
                    GetFrequencyDates(ref FromDate, ref ToDate, objCreditApprovalDefinition.FrequencyPerCustomer);
                    if (!AuthorizationCountRestriction(ref objDB, UserId, AccountId, objCreditApprovalDefinition, FromDate, ToDate, false))
                    {
                        strErrorMsg = "No of Authorizations per customer limit have been exhausted";
                        return false;
                    }


                }

                if (objCreditApprovalDefinition.MaxValueOverAll > 0 && objCreditApprovalDefinition.FrequencyMaxValueOverAll > 0)
                {
                    FromDate = 0; ToDate = 0;
                    GetFrequencyDates(ref FromDate, ref ToDate, objCreditApprovalDefinition.FrequencyMaxValueOverAll);
                    if (!MaxValueCheckRestriction(ref objDB, UserId, AccountId, CreditLimitRequested, objCreditApprovalDefinition, FromDate, ToDate, true))
                    {
                        strErrorMsg = "Maximum Value Over All approval has reached";
                        return false;
                    }
                }
                // Only MaxValueCustomer is tested here. A frequency outside 1 to 4 leaves the
                // window at 0 to 0.
                if (objCreditApprovalDefinition.MaxValueCustomer > 0)
                {
                    FromDate = 0; ToDate = 0;
                    GetFrequencyDates(ref FromDate, ref ToDate, objCreditApprovalDefinition.FrequencyMaxValueCustomer);
                    if (!MaxValueCheckRestriction(ref objDB, UserId, AccountId, CreditLimitRequested, objCreditApprovalDefinition, FromDate, ToDate, false))
                    {
                        strErrorMsg = "Maximum Value for approval for this custmer has reached";
                        return false;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// For each user in RestrictedUsers, counts the approved definitions (iApprovalStatus 1)
        /// that user authorized between FromDate and ToDate. The count covers all accounts when
        /// IsOverAll is set, or only objCreditLimit.AccountId otherwise. It is compared with
        /// NoAuthAllowedOverAll or NoAuthAllowedPerCustomer. One query runs per user, and kept
        /// users stay in their input order.
        /// </summary>
        List<int> FilteredUsers(ref Database objDB, CreditLimit objCreditLimit, CreditApprovalDefinition objCreditApprovalDefinition, int FromDate, int ToDate, bool IsOverAll)
        {
            string strQuery = string.Empty;
            int inocnt = 0;
            List<int> ListUsers = new List<int>();
            for (int i = 0; i < objCreditApprovalDefinition.RestrictedUsers.Length; i++)
            {

                if (IsOverAll)
                {
                    strQuery = string.Format(@"select count(*) AuthCount from tCore_CreditLimitAuthUsers U 
                                      join mCore_DefineCreditLimitByFATag T on T.iId=U.iId
                                      where  T.iApprovalStatus=1 and U.iUserId={0} and U.iAuthDate between {1} and {2}", objCreditApprovalDefinition.RestrictedUsers[i], FromDate, ToDate);
                }
                else
                {
                    strQuery = string.Format(@"select count(*) AuthCount from tCore_CreditLimitAuthUsers U 
                                      join mCore_DefineCreditLimitByFATag T on T.iId=U.iId
                                      where  T.iApprovalStatus=1 and  T.iAccountId={0} and U.iUserId={1} and U.iAuthDate between {2} and {3}", objCreditLimit.AccountId, objCreditApprovalDefinition.RestrictedUsers[i], FromDate, ToDate);
                }
                // count(*) always returns one row, so the scalar is never null here.
                inocnt = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQuery));

                // With UserSelection set, any user whose count exceeds the limit makes the whole
                // method return null, which callers treat as no approver at all. A count equal to
                // the limit is kept. Example: with a limit of 5, counts 4 and 5 keep both users,
                // while counts 4 and 6 return null.
                if (objCreditApprovalDefinition.UserSelection)
                {
                    if (IsOverAll)
                    {
                        if (objCreditApprovalDefinition.NoAuthAllowedOverAll < inocnt)
                        {
                            return null;
                        }
                        else
                        {
                            ListUsers.Add(objCreditApprovalDefinition.RestrictedUsers[i]);
                        }
                    }
                    else
                    {
                        if (objCreditApprovalDefinition.NoAuthAllowedPerCustomer < inocnt)
                        {
                            return null;
                        }
                        else
                        {
                            ListUsers.Add(objCreditApprovalDefinition.RestrictedUsers[i]);
                        }
                    }
                }
                else
                {
                    // Without UserSelection, users are dropped one by one and only those strictly
                    // below the limit stay: with a limit of 5, a count of 4 stays and a count of 5
                    // is dropped. If nobody stays, an empty list is returned.
                    if (objCreditApprovalDefinition.UserSelection == false)
                    {
                        if (IsOverAll)
                        {
                            if (objCreditApprovalDefinition.NoAuthAllowedOverAll > inocnt)
                            {
                                ListUsers.Add(objCreditApprovalDefinition.RestrictedUsers[i]);
                            }
                        }
                        else
                        {
                            if (objCreditApprovalDefinition.NoAuthAllowedPerCustomer > inocnt)
                            {
                                ListUsers.Add(objCreditApprovalDefinition.RestrictedUsers[i]);
                            }
                        }
                    }
                }
            }
            return ListUsers;
        }

        /// <summary>
        /// Works like FilteredUsers, but sums the dUserCreditLimit of the definitions each user
        /// authorized (iStatus 1 on the user row) in the window, overall or for the account. The
        /// sum is compared with MaxValueOverAll or MaxValueCustomer.
        /// </summary>
        List<int> FilteredValueUsers(ref Database objDB, CreditLimit objCreditLimit, CreditApprovalDefinition objCreditApprovalDefinition, int FromDate, int ToDate, bool IsOverAll)
        {
            string strQuery = string.Empty;
            decimal decTotalValue = 0;
            List<int> ListUsers = new List<int>();
            for (int i = 0; i < objCreditApprovalDefinition.RestrictedUsers.Length; i++)
            {
                if (IsOverAll)
                {
                    // Because of the group by, a user with no matching rows produces no row at
                    // all. ExecuteScalar then returns null, and Convert.ToDecimal gives a total of
                    // 0 rather than a database null.
                    strQuery = string.Format(@" select sum(T.dUserCreditLimit) TotalLimit from tCore_CreditLimitAuthUsers U 
                                join mCore_DefineCreditLimitByFATag T on T.iId=U.iId
                                where  U.iUserId={0}  and U.iAuthDate  between {1} and {2} and U.iStatus=1 
                                group by U.iUserId", objCreditApprovalDefinition.RestrictedUsers[i], FromDate, ToDate);
                }
                else
                {
                    strQuery = string.Format(@"select sum(T.dUserCreditLimit) TotalLimit from tCore_CreditLimitAuthUsers U 
                                join mCore_DefineCreditLimitByFATag T on T.iId=U.iId
                                where  U.iUserId={0} and T.iAccountId={1} and U.iAuthDate  between {2} and {3} and U.iStatus=1 
                                group by U.iUserId", objCreditApprovalDefinition.RestrictedUsers[i], objCreditLimit.AccountId, FromDate, ToDate);
                }
                decTotalValue = Convert.ToDecimal(objDB.ExecuteScalar(CommandType.Text, strQuery));
                // Under both UserSelection values a user is kept only while the total is strictly
                // below the maximum. With UserSelection set, the first user at or above the
                // maximum makes the whole result null. Example: with a maximum of 500000, a total
                // of 500000 is not below it.
                if (objCreditApprovalDefinition.UserSelection)
                {
                    if (IsOverAll)
                    {
                        if (objCreditApprovalDefinition.MaxValueOverAll > decTotalValue)
                        {
                            ListUsers.Add(objCreditApprovalDefinition.RestrictedUsers[i]);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        if (objCreditApprovalDefinition.MaxValueCustomer > decTotalValue)
                        {
                            ListUsers.Add(objCreditApprovalDefinition.RestrictedUsers[i]);
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                else
                {
                    if (objCreditApprovalDefinition.UserSelection == false)
                    {
                        if (IsOverAll)
                        {
                            if (objCreditApprovalDefinition.MaxValueOverAll > decTotalValue)
                            {
                                ListUsers.Add(objCreditApprovalDefinition.RestrictedUsers[i]);
                            }
                        }
                        else
                        {
                            if (objCreditApprovalDefinition.MaxValueCustomer > decTotalValue)
                            {
                                ListUsers.Add(objCreditApprovalDefinition.RestrictedUsers[i]);
                            }
                        }
                    }
                }
            }
            return ListUsers;
        }

        /// <summary>
        /// Says whether one user may authorize one more request. It counts the user's
        /// authorizations marked iStatus 1 in the window, either overall or for AccountId. Under
        /// either UserSelection value the answer is true only while the count is below the limit:
        /// with a limit of 3, counts 0 to 2 allow and a count of 3 refuses.
        /// </summary>
        bool AuthorizationCountRestriction(ref Database objDB, int UserId, int AccountId, CreditApprovalDefinition objCreditApprovalDefinition, int FromDate, int ToDate, bool IsOverAll)
        {
            string strQuery = string.Empty;
            int inocnt = 0;
            if (IsOverAll)
            {
                strQuery = string.Format(@"select count(*) AuthCount from tCore_CreditLimitAuthUsers U 
                                      join mCore_DefineCreditLimitByFATag T on T.iId=U.iId
                                      where U.iStatus=1 and U.iUserId={0} and U.iAuthDate between {1} and {2}", UserId, FromDate, ToDate);
            }
            else
            {
                strQuery = string.Format(@"select count(*) AuthCount from tCore_CreditLimitAuthUsers U 
                                      join mCore_DefineCreditLimitByFATag T on T.iId=U.iId
                                      where  U.iStatus=1 and  T.iAccountId={0} and U.iUserId={1} and U.iAuthDate between {2} and {3}", AccountId, UserId, FromDate, ToDate);
            }
            // count(*) always yields a row, so the conversion never sees null.
            inocnt = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQuery));

            if (objCreditApprovalDefinition.UserSelection)
            {
                if (IsOverAll)
                {
                    if (objCreditApprovalDefinition.NoAuthAllowedOverAll <= inocnt)
                    {
                        return false;
                    }
                    return true;

                }
                else
                {
                    if (objCreditApprovalDefinition.NoAuthAllowedPerCustomer <= inocnt)
                    {
                        return false;
                    }
                    return true;
                }

            }
            else
            {
                if (objCreditApprovalDefinition.UserSelection == false)
                {
                    if (IsOverAll)
                    {
                        if (objCreditApprovalDefinition.NoAuthAllowedOverAll > inocnt)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (objCreditApprovalDefinition.NoAuthAllowedPerCustomer > inocnt)
                        {
                            return true;
                        }

                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds CreditLimitRequested to the value the user has already authorized in the window,
        /// and allows the request while that sum does not exceed the maximum. This holds under both
        /// UserSelection values. Example: with a maximum of 1000000 and 700000 already authorized,
        /// a request of 300000 is allowed and 300001 is refused.
        /// </summary>
        bool MaxValueCheckRestriction(ref Database objDB, int UserId, int AccountId, decimal CreditLimitRequested, CreditApprovalDefinition objCreditApprovalDefinition, int FromDate, int ToDate, bool IsOverAll)
        {
            string strQuery = string.Empty;
            decimal decTotalValue = 0;
            if (IsOverAll)
            {
                strQuery = string.Format(@" select sum(T.dUserCreditLimit) TotalLimit from tCore_CreditLimitAuthUsers U 
                                join mCore_DefineCreditLimitByFATag T on T.iId=U.iId
                                where  U.iUserId={0}  and U.iAuthDate  between {1} and {2} and U.iStatus=1 
                                group by U.iUserId", UserId, FromDate, ToDate);
            }
            else
            {
                strQuery = string.Format(@"select sum(T.dUserCreditLimit) TotalLimit from tCore_CreditLimitAuthUsers U 
                                join mCore_DefineCreditLimitByFATag T on T.iId=U.iId
                                where  U.iUserId={0} and T.iAccountId={1} and U.iAuthDate  between {2} and {3} and U.iStatus=1 
                                group by U.iUserId", UserId, AccountId, FromDate, ToDate);
            }
            // With no matching rows the group by returns no row, so the already-authorized value
            // becomes 0 and only the requested amount is compared.
            decTotalValue = Convert.ToDecimal(objDB.ExecuteScalar(CommandType.Text, strQuery));

            decTotalValue = decTotalValue + CreditLimitRequested;
            if (objCreditApprovalDefinition.UserSelection)
            {
                if (IsOverAll)
                {
                    if (objCreditApprovalDefinition.MaxValueOverAll >= decTotalValue)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    if (objCreditApprovalDefinition.MaxValueCustomer >= decTotalValue)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else
            {
                if (objCreditApprovalDefinition.UserSelection == false)
                {
                    if (IsOverAll)
                    {
                        if (objCreditApprovalDefinition.MaxValueOverAll >= decTotalValue)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (objCreditApprovalDefinition.MaxValueCustomer >= decTotalValue)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;

        }

        /// <summary>
        /// Moves date back to the Monday of its week, keeping the time of day. DayOfWeek numbers
        /// Sunday 0 to Saturday 6, so (dow + 6) % 7 is the number of days since Monday: Wednesday
        /// (3) gives 2, Monday gives 0, and Sunday gives 6, which places Sunday at the end of the
        /// week that began six days earlier.
        /// </summary>
        public DateTime GetStartDateofWeek(DateTime date)
        {
            byte intdow = (byte)date.DayOfWeek;
            date = date.AddDays(-((intdow + 6) % 7)); // Start from Monday
            return date;
        }
  #endregion
    }
}
