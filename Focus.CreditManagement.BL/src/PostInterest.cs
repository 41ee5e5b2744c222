/*
 * Computes interest and additional charges on overdue bills of the accounts linked to a finance
 * term. It records each charge as a row in the per-year tCore_PostInterestDetails_N tables and
 * posts an accounting voucher for it. AutoPostInterestCalculation reads the term's accounts and
 * detail tiers, fetches bills and their adjustments through GetCustomerPendingBill, and groups
 * them. It passes each chargeable group to InsertToIntermediateTableNPostInterest, which prices it
 * with InterestAmount, guards against duplicates and inserts the row. When no confirmation is
 * required, that method posts at once through FillHeaderDetails, FillBodyDetails and
 * BillWiseDataFilling. Rows that wait for confirmation are listed by GetPostInterestDetails,
 * posted by PostInterestToCustomers and marked by PostInterestForCustomers, and all of these share
 * the m_objDB and m_objCalType fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data;
using Focus.Common.DataStructs;
using Focus.CreditManagement.DataStructs;
using Focus.Common.BL;
using Focus.DatabaseFactory;
using Focus.Masters.BL;
using Focus.Transactions.BL;
using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;


namespace Focus.CreditManagement.BL
{
    /// <summary>
    /// Most public entry points resolve the company database into m_objDB before doing any work.
    /// GetCustomerPendingBill and BillWiseDataFilling do not resolve it themselves; they read
    /// whatever m_objDB the last entry point set. For that reason one instance should carry one
    /// company's run at a time.
    /// </summary>
    public class PostInterest : IPostInterest
    {
        /// <summary>
        /// This calendar is used for every date conversion and for every "today" lookup in the
        /// class. The class reads it but never assigns it, so callers must set it before calling
        /// any method that works with dates.
        /// </summary>
        public CalendarType m_objCalType;
        /// <summary>
        /// Holds the company database handle. GetPostInterestDetails, PostInterestForCustomers,
        /// both auto-calculation methods, InsertToIntermediateTableNPostInterest and
        /// PostInterestToCustomers all reassign it. GetCustomerPendingBill and BillWiseDataFilling
        /// only read it, so they depend on one of those methods having run first.
        /// </summary>
        Database m_objDB;
        #region Constructor
        /// <summary>
        /// The constructor sets nothing. m_objDB stays null and m_objCalType keeps its default
        /// value until a method or the caller assigns them.
        /// </summary>
        public PostInterest()
        {

        }
        #endregion
        
        #region Method to get PostInterest
        /// <summary>
        /// Lists charge rows from every year table up to the current year, tagging each row with
        /// its YearId. A status of 2 returns both posted and unposted rows, and a customer id of -1
        /// returns all accounts.
        /// </summary>
        public PostInterestStruct[] GetPostInterestDetails(int iDueDate, int LogId, ActionSource ActionSrc, bool bCustomerSelection, int iCustomerId, Int16 iPostStatus, int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            // The database is resolved per call from the company id, so one instance can serve
            // different companies across successive calls.
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection cn = null;
            IDataReader objReader = null;
            String strQuery = string.Empty;
            // The current year id is both the highest table suffix to query and the value written
            // into each row's YearId column, which the caller later hands back as the pair's Tag.
            int iYear = FConvert.GetYearId(iCompanyId);
            int i = 0;

            //Preparing security log structure
            SecurityLog SecLog = new SecurityLog();

            SecLog.ModuleId = MenuTypes.Credit_Management;
            SecLog.ScreenId = (int)Screen.PostInterest;
            SecLog.RecordId = iCustomerId;
            SecLog.Source = ActionSrc;
            SecLog.LogId = LogId;
            SecLog.ActionType = AuditActionType.Insert;
            SecLog.ActionId = LogActions.PostInterestView;

            Utilities objUtilities = new Utilities();
            // UpdateLog runs before the try block. If the log write throws, the exception reaches
            // the caller instead of being turned into the ref error parameters.
            int iSecLog = objUtilities.UpdateLog(SecLog, iCompanyId, 0, m_objCalType);

            try
            {
                // The connection is opened and closed here, but the query itself runs through
                // m_objDB.ExecuteReader, which is not handed this connection.
                cn = m_objDB.CreateConnection();
                cn.Open();

                // The loop includes the current year itself (<=), so year tables 0 through iYear
                // are all queried. UNION ALL is added between parts only.
                for (; i <= iYear; i++)
                {
                    // The placeholders are: {0} the due-date upper bound, {1} the post status (2
                    // means both), {2} the account (-1 means all) and {3} the year suffix. For
                    // example, with iYear 2, iDueDate 500, status 0 and customer -1, the text
                    // becomes three SELECTs over _0, _1 and _2 that keep unposted rows due on or
                    // before 500 for every account.
                    strQuery += string.Format(@"SELECT iPostInterestId, iAccountId, iFinanceTermDetailsId, iTransactionId, dInterestAmt,
                                            iDueDate, bPostStatus, dAdditionalChargeAmt, Acc.sName, FTD.sDescription, FTD.iInterestAccount,
                                            FTD.iAdditionalChargesAccount, FT.iVoucherTypeId, Acc.iAccountType, {3} YearId FROM tCore_PostInterestDetails_{3} PID
                                            JOIN mCore_Account Acc ON Acc.iMasterId = iAccountId
                                            JOIN mCore_FinanceTermsDetails FTD ON PID.iFinanceTermDetailsId = FTD.iMasterId
                                            JOIN mCore_FinanceTerms FT ON FT.iFinanceTermId = FTD.iFinanceTermId
                                            WHERE iDueDate <= {0} AND (bPostStatus = {1} OR {1} = 2) AND (iAccountId = {2} OR {2} = -1) ",
                                                iDueDate, iPostStatus, iCustomerId,i);
                    // The separator is appended after every part except the one for the current
                    // year, so the text never ends in a dangling UNION ALL.
                    if (i < iYear)
                    {
                        strQuery += " Union All ";
                    }
                }
                i = iYear;

                // All year tables are read in one round trip. The column aliases used by the
                // mapping below must match the names in every SELECT part.
                objReader = m_objDB.ExecuteReader(CommandType.Text, strQuery);

                List<PostInterestStruct> PostIntrDtls = new List<PostInterestStruct>();

                while (objReader.Read())
                {
                    // Each row becomes one struct. A stored due date of 0 is shown as today's date
                    // in the current calendar, so the screen never displays a zero date.
                    PostIntrDtls.Add(new PostInterestStruct
                    {
                        AccountId = Convert.ToInt32(objReader["iAccountId"]),
                        AccountName = Convert.ToString(objReader["sName"]),
                        PostInterestId = Convert.ToInt32(objReader["iPostInterestId"]),
                        FinanceTermDetailsId = Convert.ToInt32(objReader["iFinanceTermDetailsId"]),
                        VoucherTypeId = Convert.ToInt32(objReader["iVoucherTypeId"]),
                        DueDate = Convert.ToInt32(objReader["iDueDate"]) == 0 ? new Date().GetToday(m_objCalType).Value : Convert.ToInt32(objReader["iDueDate"]),
                        InterestDesc = Convert.ToString(objReader["sDescription"]),
                        InterestAccountId = Convert.ToInt32(objReader["iInterestAccount"]),
                        InterestAmt = Convert.ToDecimal(objReader["dInterestAmt"]),
                        AdditionalChargeAccId = Convert.ToInt32(objReader["iAdditionalChargesAccount"]),
                        AdditionalChargesAmt = Convert.ToDecimal(objReader["dAdditionalChargeAmt"]),
                        PostStatus = Convert.ToBoolean(objReader["bPostStatus"]),
                        TransactionId = Convert.ToInt64(objReader["iTransactionId"]),
                        AccountType = (AccountTypes)Convert.ToInt32(objReader["iAccountType"]),
                        YearId = Convert.ToInt32(objReader["YearId"])
                    });
                }

                objReader.Close();
                cn.Close();

                // When no row matches, the result is an empty array rather than null.
                return PostIntrDtls.ToArray();
            }
            catch (Exception ex)
            {
                // The error number is set to -1 and the exception message is passed back. Callers
                // must check iErrorNo, because the returned array still has one element.
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                // On failure, returns a single empty struct instead of an empty array, with the
                // error placed in the ref parameters.
                return new PostInterestStruct[] { new PostInterestStruct() };
            }
        }
        #endregion

        #region Method to Post Charges
        /// <summary>
        /// Marks rows as posted and stores their voucher header id. The Tag of each pair selects
        /// the year table, Name carries the header id, and ID carries the row id. All updates are
        /// sent as one batch.
        /// </summary>
        public void PostInterestForCustomers(List<IdNamePair> arrPostInterestIds, int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            // The updates use the company database resolved here. The connection opened below is
            // not passed to ExecuteNonQuery.
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection cn = null;
            String strQuery = String.Empty;
            try
            {

                cn = m_objDB.CreateConnection();
                cn.Open();

                // Each pair adds one UPDATE statement to the batch. For example, ID 7, Name "1201"
                // and Tag 1 yield an update of tCore_PostInterestDetails_1 that sets bPostStatus
                // to 1 and iInterestHeaderId to 1201 where iPostInterestId is 7. A Name that is
                // not an integer makes Convert.ToInt32 throw, so the catch runs and no update is
                // sent.
                for (int i = 0; i < arrPostInterestIds.Count; i++)
                {
                    strQuery += string.Format(@"UPDATE tCore_PostInterestDetails_{0} SET bPostStatus = 1,iInterestHeaderId ={1}  WHERE iPostInterestId in ({2})",(int)arrPostInterestIds[i].Tag, (Convert.ToInt32(arrPostInterestIds[i].Name)), arrPostInterestIds[i].ID);
                }

                // The whole batch runs as a single command, so a failure in any statement lands in
                // the catch below.
                m_objDB.ExecuteNonQuery(CommandType.Text, strQuery);

                cn.Close();
            }
            catch (Exception ex)
            {
                // Errors go to the ref parameters only. The method itself returns nothing, so
                // callers must check iErrorNo.
                iErrorNo = -1;
                strErrorMsg = ex.Message;
            }
        }
        #endregion
        #region working method
        /// <summary>
        /// Older variant that uses a single ApplyFrom and a day-by-day walk for open entries.
        /// </summary>
        public bool AutoPostInterestCalculation_old(int iCompanyId, int iLoginId, int iLogId, int iFinanceChargeTermId, int iUserId)
        {
            // Today is read once here. The open-entry walk compares against this fixed value,
            // while the closed-entry loop reads today again on each pass.
            int iToday = new Date().GetToday(m_objCalType).Value;
            
            FConvert.LogFile("FinanceTerms.txt", string.Format("AutoPostIntreset-Log:\t{0}\t INFO:{1}\t ", System.DateTime.Now, "Start Auto Post Interest Calculation;"));


            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection objCon = null;
            IDataReader dr = null;
            String strQuery = string.Empty;


            try
            {

                // This connection exists only so the finally block can close it. Every query in
                // the method goes through m_objDB directly.
                objCon = m_objDB.CreateConnection();
                objCon.Open();

                /* get accounts for this finance terms */
                strQuery = string.Format("SELECT iMasterId FROM muCore_Account_Settings WHERE iFinanceChargeTerms = {0}", iFinanceChargeTermId);

                dr = m_objDB.ExecuteReader(CommandType.Text, strQuery);
                List<int> lstAccount = new List<int>();
                while (dr.Read())
                {
                    lstAccount.Add(Convert.ToInt32(dr["iMasterId"]));
                }
                dr.Close();
                dr.Dispose();
                
                //Checking whether account Exist or not 
                if(lstAccount.Count == 0)
                {
                    FConvert.LogFile("FinanceTerms.txt", "No Accounts with this Finance Term Id->" + iFinanceChargeTermId);
                    return false;
                }
                FConvert.LogFile("FinanceTerms.txt", "Read Account;");

                /* get FinanceTerm Details */
                FinanceTermsStruct objFinanceTerm = new FinanceTermsStruct();

                // One command returns two result sets. The first is the term header row and the
                // second is its detail rows, one per MinimumAmount tier.
                strQuery = string.Format(@"
                        SELECT iFinanceTermId, sFinanceCode, bPostInterest, iVoucherTypeId, iInterestCalculation, 
                        iInterestCalculationMethod,iApplyFrom FROM mCore_FinanceTerms WHERE iFinanceTermId = {0};

                        SELECT iFinanceTermId, iMasterId, sDescription, dMinimumAmount, iGracePeriod, iInterestPeriod,
                        dInterestRate, iInterestAccount, dAdditionalCharges, iAdditionalChargesAccount,bConfirmBeforePosting 
                        FROM mCore_FinanceTermsDetails
                        WHERE iFinanceTermId = {0};", iFinanceChargeTermId);


                dr = m_objDB.ExecuteReader(CommandType.Text, strQuery);

                // If the header row is missing, objFinanceTerm keeps its default values, so
                // InterestCalculation is not 1 and every group takes the closed-entry path.
                if (dr.Read())
                {
                    objFinanceTerm.FinanceTermId = Convert.ToInt32(dr["iFinanceTermId"]);
                    objFinanceTerm.InterestCalculation = Convert.ToInt32(dr["iInterestCalculation"]);
                    objFinanceTerm.InterestCalculationMethod = Convert.ToInt32(dr["iInterestCalculationMethod"]);
                    objFinanceTerm.VoucherTypeId = Convert.ToInt32(dr["iVoucherTypeId"]);
                    objFinanceTerm.PostInterest = Convert.ToBoolean(dr["bPostInterest"]);
                    
                    
                        objFinanceTerm.ApplyFrom = Convert.ToInt32(dr["iApplyFrom"] != DBNull.Value ? dr["iApplyFrom"] : 0);

                   
                   
                    
                }

                // LstFinanceTermDetails is created only when the second result set exists. The
                // threshold checks below depend on it being non-null.
                if (dr.NextResult())
                {
                    objFinanceTerm.LstFinanceTermDetails = new List<FinanceTermsDetails>();

                    while (dr.Read())
                    {
                        objFinanceTerm.LstFinanceTermDetails.Add(new FinanceTermsDetails
                        {
                            FinanceTermDetailsId = Convert.ToInt32(dr["iMasterId"]),
                            Description = dr["sDescription"].ToString(),
                            MinimumAmount = Convert.ToDecimal(dr["dMinimumAmount"]),
                            GracePeriod = Convert.ToInt32(dr["iGracePeriod"]),
                            InterestPeriod = Convert.ToInt32(dr["iInterestPeriod"]),
                            InterestRate = Convert.ToDecimal(dr["dInterestRate"]),
                            InterestAccount = Convert.ToInt32(dr["iInterestAccount"]),
                            AdditionalCharges = Convert.ToDecimal(dr["dAdditionalCharges"]),
                            AdditionalChargesAccount = Convert.ToInt32(dr["iAdditionalChargesAccount"]),
                            ConfirmBeforePosting = Convert.ToBoolean(dr["bConfirmBeforePosting"])
                        });
                    }
                }


                dr.Close();
                dr.Dispose();
                FConvert.LogFile("FinanceTerms.txt", "Read FinanceTerm Details;");

                string strDueDateQuery = string.Empty;
                int iDueDate = 0;
                decimal dPeniality;
                dPeniality = 0;
                List<long> lstRef = new List<long>();
                FinanceTermsDetails objFtDetails = null;
                int iPostingDate = 0;


                FConvert.LogFile("FinanceTerms.txt", "Account Loop Start;");
                for (int j = 0; j < lstAccount.Count; j++)
                {
                    List<PendingBills> lstPendingBills = new List<PendingBills>();

                    List<PendingBills> lstPendingBillsRef = new List<PendingBills>();


                    // Returns the earliest due date stored for the account in the current year's
                    // charge table. isnull turns "no rows" into 0.
                    strDueDateQuery = string.Format("select isnull(min(iDueDate),0) DueDate from tCore_PostInterestDetails_{0} where iAccountId={1}", FConvert.GetYearId(iCompanyId), lstAccount[j]);

                    iDueDate = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strDueDateQuery));

                    int iAccTyPeId = 0;
                    // Bills are fetched from the term's ApplyFrom onward. The next date is 0, so
                    // there is no upper bound. The out list receives the adjustments against those
                    // bills.
                    lstPendingBills = GetCustomerPendingBill(lstAccount[j], iCompanyId, objFinanceTerm.ApplyFrom, out lstPendingBillsRef, 0, out iAccTyPeId);
                    // A null list means the bill query threw. The account is then skipped, with
                    // nothing logged beyond what was logged before.
                    if (lstPendingBills != null)
                    {
                        FConvert.LogFile("FinanceTerms.txt", string.Format("Read Pending Bills of Acc {0}({1});",lstAccount[j],lstPendingBills.Count));



                        // Groups bills by due date. Each group gives its date, its net due amount,
                        // its highest transaction id, and the account and ref of its first bill.
                        var lstBillGroups = lstPendingBills.GroupBy(p => p.DueDate).Select(g => new { maxDueDate = g.Max(d => d.DueDate), totalpayment = g.Sum(d => d.DueAmount), max = g.Max(m => m.TransactionId), acid = g.First().AccountId, Ref = g.First().Ref });
                        FConvert.LogFile("FinanceTerms.txt", "Pending Bills Loop start;");
                        foreach (var item in lstBillGroups)
                        {
                            // Collects the refs of all bills at this group's due date. Only
                            // adjustments against these refs are added to the net below.
                            lstRef = lstPendingBills.Where(p => p.DueDate == item.maxDueDate).Select(p => p.Ref).ToList();


                            // At least one detail row must have a MinimumAmount no greater than
                            // the group's absolute total, or the group is skipped.
                            if (objFinanceTerm.LstFinanceTermDetails.OrderByDescending(p => p.MinimumAmount).Where(p => p.MinimumAmount <= Math.Abs(item.totalpayment)).Count() > 0)
                            {
                                objFtDetails = objFinanceTerm.LstFinanceTermDetails.OrderByDescending(p => p.MinimumAmount).Where(p => p.MinimumAmount <= Math.Abs(item.totalpayment)).First();
                                // The first candidate posting date is the due date plus the grace
                                // period plus one day.
                                iPostingDate = (int)(new Date(item.maxDueDate, this.m_objCalType).Add((objFtDetails.GracePeriod + 1), DateAdd.Day));

                                if ((objFinanceTerm.InterestCalculation == 1))
                                { //open entry

                                    FConvert.LogFile("FinanceTerms.txt", "Open Entries");
                                    // The walk steps through due date + grace + 1, then every
                                    // InterestPeriod days after that, and acts only on the step
                                    // that lands exactly on today. For example, a due date of day
                                    // 1, grace 4 and period 10 give steps on days 6, 16, 26 and so
                                    // on. The walk advances only when InterestPeriod is positive.
                                    while (iPostingDate <= iToday)
                                    {
                                        
                                        if (iToday == iPostingDate)
                                        {

                                     // The net is the bills at this due date plus the adjustments
                                     // against their refs dated before today. A negative net is
                                     // what leads to an insert.
                                     dPeniality = lstPendingBills.Where(p => p.DueDate == item.maxDueDate).Sum(p => p.DueAmount);
                                             dPeniality += lstPendingBillsRef.Where(p => lstRef.Contains(p.Ref) && p.DueDate < iToday).Sum(p => p.DueAmount);
                                            // break leaves the while loop, not the foreach. A zero
                                            // or positive net therefore ends the walk for this
                                            // group, and the next group is processed.
                                            if (dPeniality >= decimal.Zero)
                                            {
                                                break; // to next item
                                            }
                                            

                                            PendingBills oPendingBill = new PendingBills
                                            {
                                                DueDate = item.maxDueDate,
                                                TransactionId = item.max,
                                                AccountId = lstAccount[j],
                                                AccountType = (AccountTypes)iAccTyPeId
                                            };

                                            
                                            int iPostInterestId = 0;
                                            iPostInterestId = InsertToIntermediateTableNPostInterest(iCompanyId, objFinanceTerm, objFtDetails,
                                                                          oPendingBill, lstAccount[j], iPostingDate, dPeniality, iToday, iUserId,iLogId, iLoginId);
                                            
                                            FConvert.LogFile("FinanceTerms.txt", "Post INterest Id:" + iPostInterestId);
                                            // After a successful insert the walk ends. Otherwise
                                            // the next step moves iPostingDate past today, so the
                                            // loop ends on its own anyway.
                                            if (iPostInterestId > 0)
                                            {
                                                break; // to next item
                                            }
                                        }

                                        iPostingDate = (int)(new Date(iPostingDate, this.m_objCalType).Add(objFtDetails.InterestPeriod, DateAdd.Day));
                                    }


                                }
                                else
                                { //closed entry

                                    
                                    FConvert.LogFile("FinanceTerms.txt", "Closed Entries");
                                    FConvert.LogFile("FinanceTerms.txt", "Post Interest Id -- Posting Date");
                                    // Closed entries visit every step from the first posting date
                                    // up to today. Each step can insert its own row, so past
                                    // periods that were missed are charged as well.
                                    while (iPostingDate <= new Date().GetToday(this.m_objCalType).Value)
                                    {
                                        // This sum covers every bill of the account due before the
                                        // step date, not only this group's bills. The adjustments,
                                        // however, are limited to this group's refs.
                                        dPeniality = lstPendingBills.Where(p => p.DueDate < iPostingDate).Sum(p => p.DueAmount);
                                        dPeniality += lstPendingBillsRef.Where(p => lstRef.Contains(p.Ref) && p.DueDate < iPostingDate).Sum(p => p.DueAmount);
                                        // A positive net skips this step and moves one interest
                                        // period forward.
                                        if (dPeniality > decimal.Zero)
                                        {
                                            FConvert.LogFile("FinanceTerms.txt", "No Pending Amount for Acc:" + lstAccount[j]);
                                            iPostingDate = (int)(new Date(iPostingDate, this.m_objCalType).Add(objFtDetails.InterestPeriod, DateAdd.Day));
                                            continue;
                                        }

                                        // Even with a zero net, the step still posts when the term
                                        // has a nonzero additional charge. A zero net with no
                                        // additional charge only advances.
                                        if (dPeniality != decimal.Zero || objFtDetails.AdditionalCharges!= decimal.Zero)
                                        {
                                            PendingBills oPendingBill = new PendingBills
                                            {
                                                DueDate = item.maxDueDate,
                                                TransactionId = item.max,
                                                AccountId = lstAccount[j]
                                            };

                                            int iPostInterestId = 0;

                                            iPostInterestId = InsertToIntermediateTableNPostInterest(iCompanyId, objFinanceTerm, objFtDetails,
                                                                      oPendingBill, lstAccount[j], iPostingDate, dPeniality, iToday, iUserId,iLogId,iLoginId);
                                            
                                            FConvert.LogFile("FinanceTerms.txt", string.Format("{0}  --- {1}",iPostInterestId,  iPostingDate));


                                            // Both outcomes advance by exactly one period. The
                                            // continue only skips the identical advance at the end
                                            // of the loop body.
                                            if (iPostInterestId <= 0)
                                            {
                                                iPostingDate = (int)(new Date(iPostingDate, this.m_objCalType).Add(objFtDetails.InterestPeriod, DateAdd.Day));
                                                continue;
                                            }
                                        }
                                        iPostingDate = (int)(new Date(iPostingDate, this.m_objCalType).Add(objFtDetails.InterestPeriod, DateAdd.Day));
                                    }
                                }
                            }
                        }
                        FConvert.LogFile("FinanceTerms.txt", "---");

                    }


                }

                // true means the run finished without an exception. It does not mean that any row
                // was inserted.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining accounts. It is logged with the method label,
                // and the method returns false.
                FConvert.LogFile("FinanceTerms.txt", string.Format("AutoPostIntreset-Log:\t{0}\t ERROR:{1}\t BLMethod:{2},", DateTime.Now, ex.Message, "AutoPostIntreset"));
                return false;
            }
            finally
            {
                // The connection is closed here on every path, including the early return when no
                // accounts are found.
                if (objCon.State == ConnectionState.Open)
                {
                    objCon.Close();
                }
            }


        }
        #endregion
        # region Working method
        /// <summary>
        /// Runs interest calculation for one finance term across all accounts linked to it. It
        /// returns false when no account is linked or when an exception occurs, and true otherwise.
        /// When bIsAutoPostInterest is set, the company id is moved past closed companies before
        /// any bills are read.
        /// </summary>
        public bool AutoPostInterestCalculation(int iCompanyId, int iLoginId, int iLogId, int iFinanceChargeTermId, int iUserId,bool bIsAutoPostInterest)
        {

            FConvert.LogFile("FinanceTerms.txt", string.Format("AutoPostIntreset-Log:\t{0}\t INFO:{1}\t ", System.DateTime.Now, "Start Auto Post Interest Calculation;"));


            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection objCon = null;
            IDataReader dr = null;
            String strQuery = string.Empty;

            // Today is read once and used for the open-entry posting-day check. The closed-entry
            // loop reads today again on each pass.
            int iToday = new Date().GetToday(m_objCalType).Value;

            try
            {

                // This connection is only opened here and closed in finally. Every query goes
                // through m_objDB.
                objCon = m_objDB.CreateConnection();
                objCon.Open();

                /* get accounts for this finance terms */
                strQuery = string.Format("SELECT iMasterId FROM muCore_Account_Settings WHERE iFinanceChargeTerms = {0}", iFinanceChargeTermId);

                dr = m_objDB.ExecuteReader(CommandType.Text, strQuery);
                List<int> lstAccount = new List<int>();
                // The flag tracks whether any row was read, which is the same as the account list
                // being non-empty.
                bool isAccountExist = false;
                while (dr.Read())
                {
                    isAccountExist = true;
                    lstAccount.Add(Convert.ToInt32(dr["iMasterId"]));
                }
                dr.Close();
                dr.Dispose();

                if (!isAccountExist)
                {
                    FConvert.LogFile("FinanceTerms.txt", "No Accounts with this Finance Term Id->" + iFinanceChargeTermId);
                    return false;
                }
                FConvert.LogFile("FinanceTerms.txt", "Read Account;");

                /* get FinanceTerm Details */
                FinanceTermsStruct objFinanceTerm = new FinanceTermsStruct();

                // Here each detail row also carries its own ApplyFrom, post flag and calculation
                // method. InterestAmount reads these per-row values, not the header's.
                strQuery = string.Format(@"
                        SELECT iFinanceTermId, sFinanceCode, bPostInterest, iVoucherTypeId, iInterestCalculation, 
                        iInterestCalculationMethod,iApplyFrom FROM mCore_FinanceTerms WHERE iFinanceTermId = {0};

                        SELECT iFinanceTermId, iMasterId, sDescription, dMinimumAmount, iGracePeriod, iInterestPeriod,
                        dInterestRate, iInterestAccount, dAdditionalCharges, iAdditionalChargesAccount,bConfirmBeforePosting ,
                        iApplyFrom,bPostInterest,iInterestCalculationMethod
                        FROM mCore_FinanceTermsDetails
                        WHERE iFinanceTermId = {0};", iFinanceChargeTermId);


                // Both result sets come back on one reader. A DBNull iApplyFrom on a detail row
                // makes Convert.ToInt32 throw, which sends the run to the catch and a false
                // result.
                dr = m_objDB.ExecuteReader(CommandType.Text, strQuery);

                if (dr.Read())
                {
                    objFinanceTerm.FinanceTermId = Convert.ToInt32(dr["iFinanceTermId"]);
                    objFinanceTerm.InterestCalculation = Convert.ToInt32(dr["iInterestCalculation"]);
                    objFinanceTerm.InterestCalculationMethod = Convert.ToInt32(dr["iInterestCalculationMethod"]);
                    objFinanceTerm.VoucherTypeId = Convert.ToInt32(dr["iVoucherTypeId"]);
                    objFinanceTerm.PostInterest = Convert.ToBoolean(dr["bPostInterest"]);
                    // A null header ApplyFrom is read as 0. The tier loop below uses the detail
                    // rows' ApplyFrom values instead.
                    objFinanceTerm.ApplyFrom = Convert.ToInt32(dr["iApplyFrom"] != DBNull.Value ? dr["iApplyFrom"] : 0);
                }

                if (dr.NextResult())
                {
                    objFinanceTerm.LstFinanceTermDetails = new List<FinanceTermsDetails>();

                    while (dr.Read())
                    {
                        objFinanceTerm.LstFinanceTermDetails.Add(new FinanceTermsDetails
                        {
                            FinanceTermDetailsId = Convert.ToInt32(dr["iMasterId"]),
                            Description = dr["sDescription"].ToString(),
                            MinimumAmount = Convert.ToDecimal(dr["dMinimumAmount"]),
                            GracePeriod = Convert.ToInt32(dr["iGracePeriod"]),
                            InterestPeriod = Convert.ToInt32(dr["iInterestPeriod"]),
                            InterestRate = Convert.ToDecimal(dr["dInterestRate"]),
                            InterestAccount = Convert.ToInt32(dr["iInterestAccount"]),
                            AdditionalCharges = Convert.ToDecimal(dr["dAdditionalCharges"]),
                            AdditionalChargesAccount = Convert.ToInt32(dr["iAdditionalChargesAccount"]),
                            ConfirmBeforePosting = Convert.ToBoolean(dr["bConfirmBeforePosting"]),
                            ApplyFrom = Convert.ToInt32(dr["iApplyFrom"]),
                            IsPostInterest = Convert.ToBoolean(dr["bPostInterest"]),
                            InterestCalculationMethod = Convert.ToInt32(dr["iInterestCalculationMethod"])
                        });
                    }

                }


                dr.Close();
                dr.Dispose();
                FConvert.LogFile("FinanceTerms.txt", "Read FinanceTerm Details;");

                string strDueDateQuery = string.Empty;
                int iDueDate = 0;
                decimal dPeniality;
                dPeniality = 0;
                List<long> lstRef = new List<long>();
                FinanceTermsDetails objFtDetails = null;
              

                FConvert.LogFile("FinanceTerms.txt", "Account Loop Start;");

                #region Skip closed companies
                Database objCompanyDB = DatabaseWrapper.GetDatabase(iCompanyId);
                Utilities _objCompany = new Utilities();
                // The closed check runs against the requested company first. The account list and
                // detail rows above were already read from that company's database.
                bool IsCompanyClosed = _objCompany.IsCompanyClosed(iCompanyId, objCompanyDB);

                // For automatic runs, moves to the next company id while the current one is
                // closed. The account list and finance terms were already read from the first
                // company.
                if (bIsAutoPostInterest)
                {
                    // This loop has no upper bound. It ends only when IsCompanyClosed returns
                    // false for some later id.
                    while (IsCompanyClosed)
                    {
                        // Each step re-resolves m_objDB for the next company id. All later bill
                        // queries and inserts therefore go to the first company found open.
                        iCompanyId = iCompanyId + 1;
                        m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                        IsCompanyClosed = _objCompany.IsCompanyClosed(iCompanyId, m_objDB);
                    }
                }
                #endregion

                // For every account, every ApplyFrom tier is processed. Each tier fetches and
                // charges its own slice of bills.
                for (int j = 0; j < lstAccount.Count; j++)
                {
                    List<PendingBills> lstPendingBills = new List<PendingBills>();
                    
                    int iPostingDate = 0;
                    List<PendingBills> lstPendingBillsRef = new List<PendingBills>();


                    // The detail rows are ordered and grouped by ApplyFrom. Each group's ApplyFrom
                    // is the lower due-date bound for its bills, and the next group's ApplyFrom is
                    // the upper bound, so each bill is charged under one tier only.
                    objFinanceTerm.LstFinanceTermDetails = objFinanceTerm.LstFinanceTermDetails.OrderBy(p => p.ApplyFrom).ToList();

                    // The keys come out in ascending order because the list was sorted first.
                    // Index i and i + 1 are therefore consecutive tier boundaries.
                    IEnumerable<IGrouping<int, FinanceTermsDetails>> FinanceTermDtlsGroupByApplyFrom = objFinanceTerm.LstFinanceTermDetails.GroupBy(p => p.ApplyFrom);

                    for (int i = 0; i < FinanceTermDtlsGroupByApplyFrom.Count(); i++)
                    {
                        // The posting date is reset for each tier so that no value carries over
                        // from the previous tier.
                        iPostingDate = 0;

                        // Selects the detail rows of tier i. For example, with ApplyFrom keys 0,
                        // 100 and 250, i = 1 selects the rows keyed 100, and the bill query below
                        // covers due dates from 100 up to but not including 250.
                        List<FinanceTermsDetails> lstFinanceTermslst = objFinanceTerm.LstFinanceTermDetails.Where(p => p.ApplyFrom == FinanceTermDtlsGroupByApplyFrom.ToList()[i].Key).ToList();


                        strDueDateQuery = string.Format("select isnull(min(iDueDate),0) DueDate from tCore_PostInterestDetails_{0} where iAccountId={1}", FConvert.GetYearId(iCompanyId), lstAccount[j]);

                        // Returns the earliest stored due date for the account in the current year
                        // table, or 0 when there is none.
                        iDueDate = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strDueDateQuery));

                        int iAccTyPeId = 0;

                        // The last ApplyFrom group passes 0 as the next date, which leaves the
                        // due-date range open-ended.
                        lstPendingBills = GetCustomerPendingBill(lstAccount[j], iCompanyId, FinanceTermDtlsGroupByApplyFrom.ToList()[i].Key, out lstPendingBillsRef, i < FinanceTermDtlsGroupByApplyFrom.Count() - 1 ? FinanceTermDtlsGroupByApplyFrom.ToList()[i + 1].Key : 0, out iAccTyPeId);
                        // A null list means the bill query threw. The tier is skipped and the loop
                        // moves on to the next one.
                        if (lstPendingBills != null)
                        {
                            FConvert.LogFile("FinanceTerms.txt", string.Format("Read Pending Bills of Acc {0}({1});", lstAccount[j], lstPendingBills.Count));

                            // Bills are grouped by due date and voucher class (iVoucherType &
                            // 0xff00). The key ANDs the two values instead of combining them, so
                            // bills with different dates or classes can share one group. Each
                            // group reports its latest due date, its summed due amount and its
                            // highest transaction id.
                            var lstBillGroups = lstPendingBills.GroupBy(p => p.DueDate &( p.VoucherTypeId & 0xff00)).Select(g => new {
                                maxDueDate = g.Max(d => d.DueDate),
                                totalpayment = g.Sum(d => d.DueAmount),
                                max = g.Max(m => m.TransactionId),
                                acid = g.First().AccountId,
                                Ref = g.First().Ref,
                                VoucherTypeId = g.First().VoucherTypeId
                            })
                            .ToList();

                            FConvert.LogFile("FinanceTerms.txt", "Pending Bills Loop start;");

                            foreach (var item in lstBillGroups)
                            {
                                // Reset for each group so that a group that fails the threshold
                                // check does not keep an earlier group's date.
                                iPostingDate = 0;

                                // Refs are collected by due date alone, so bills of another
                                // voucher class with the same due date add their adjustments too.
                                lstRef = lstPendingBills.Where(p => p.DueDate == item.maxDueDate).Select(p => p.Ref).ToList();


                                // When no detail row's threshold is reached, the group gets no
                                // charge.
                                if (lstFinanceTermslst.Where(p => p.MinimumAmount <= Math.Abs(item.totalpayment)).OrderByDescending(p => p.MinimumAmount).Count() > 0)
                                {
                                    // Picks the detail row with the highest MinimumAmount that the
                                    // group's absolute total still reaches. For example, with
                                    // thresholds 0, 1000 and 5000 and a total of -3200, the 1000
                                    // row applies.
                                    objFtDetails = lstFinanceTermslst.Where(p => p.MinimumAmount <= Math.Abs(item.totalpayment)).OrderByDescending(p => p.MinimumAmount).First();

                                    // The first posting date is the day after the grace period
                                    // ends. A due date of the 10th with 5 grace days gives a first
                                    // posting on the 16th.
                                    iPostingDate = (int)(new Date(item.maxDueDate, this.m_objCalType).Add((objFtDetails.GracePeriod + 1), DateAdd.Day));

                                    // An InterestCalculation of 1 takes the open-entry path. Any
                                    // other value, including the default 0 from a missing header
                                    // row, takes the closed-entry path.
                                    if ((objFinanceTerm.InterestCalculation == 1))
                                    { //open entry

                                        FConvert.LogFile("FinanceTerms.txt", "Open Entries");


                                        bool isToday = false;
                                        // Today counts as a posting day when it equals the first
                                        // posting date, or when the difference between today and
                                        // that date is a whole number of interest periods. For
                                        // example, with a period of 10, a difference of 20
                                        // qualifies and 25 does not. A first posting date still in
                                        // the future never qualifies.
                                        if (iPostingDate <= iToday)
                                        {
                                            if (iPostingDate == iToday)
                                            {
                                                isToday = true;
                                            }
                                            else if ((new Date().GetToday(this.m_objCalType) - new Date(iPostingDate, this.m_objCalType)) % objFtDetails.InterestPeriod == 0)
                                            {
                                                isToday = true;
                                                // Moving the posting date to today makes the row's
                                                // due date, and the day count that InterestAmount
                                                // uses, reflect today rather than the first posting
                                                // date.
                                                iPostingDate = iToday;
                                            }
                                            else
                                            {
                                                isToday = false;
                                            }
                                        }


                                        if (isToday)
                                        {
                                            // The net covers bills at the group's latest due date
                                            // that share its voucher class, plus the adjustments
                                            // against the collected refs dated before today.
                                            dPeniality = lstPendingBills.Where(p => p.DueDate == item.maxDueDate & (p.VoucherTypeId & 0xff00) == (item.VoucherTypeId & 0xff00)).Sum(p => p.DueAmount);
                                            dPeniality += lstPendingBillsRef.Where(p => lstRef.Contains(p.Ref) && p.DueDate < iToday).Sum(p => p.DueAmount);

                                            // Sign check by voucher class. A purchase group is
                                            // skipped when the net is zero or positive, and a
                                            // taxable-sales group is skipped when the net is zero
                                            // or negative. Groups of any other class always go on
                                            // to insert.
                                            if ((item.VoucherTypeId & 0xff00) == (int)VoucherTypes.Purchases && dPeniality >= decimal.Zero || (item.VoucherTypeId & 0xff00) == (int)VoucherTypes.TaxableSales && dPeniality <= decimal.Zero)
                                            {
                                                continue; // to next item
                                            }

                                            PendingBills oPendingBill = new PendingBills
                                            {
                                                DueDate = item.maxDueDate,
                                                TransactionId = item.max,
                                                AccountId = lstAccount[j],
                                                AccountType = (AccountTypes)iAccTyPeId
                                            };


                                            
                                            int iPostInterestId = 0;
                                            // The returned id is used only for logging here. Both
                                            // outcomes continue to the next group, so each group
                                            // yields at most one open-entry row per run.
                                            iPostInterestId = InsertToIntermediateTableNPostInterest(iCompanyId, objFinanceTerm, objFtDetails,
                                                                          oPendingBill, lstAccount[j], iPostingDate, dPeniality, iToday, iUserId, iLogId, iLoginId);

                                            FConvert.LogFile("FinanceTerms.txt", "Post INterest Id:" + iPostInterestId);
                                            if (iPostInterestId > 0)
                                            {
                                                continue; // to next item
                                            }
                                            continue;
                                        }

                                        
                                        // A positive InterestPeriod just means today is not a
                                        // posting day, so the loop moves to the next group. A zero
                                        // or negative period stops processing for all remaining
                                        // groups of this ApplyFrom tier.
                                        if (objFtDetails.InterestPeriod > 0)
                                        {
                                            continue;
                                            
                                        }

                                        FConvert.LogFile("FinanceTerms.txt", string.Format("Interest Period ({0}) is Invalid for FinanceTermDetailsId: {1}", objFtDetails.InterestPeriod, objFtDetails.FinanceTermDetailsId));
                                        break;



                                    }
                                    else
                                    { //closed entry


                                        FConvert.LogFile("FinanceTerms.txt", "Closed Entries");
                                        FConvert.LogFile("FinanceTerms.txt", "Post Interest Id -- Posting Date");
                                        // Closed entries step from the first posting date up to
                                        // today, one interest period at a time. Each date with a
                                        // non-positive net, or a nonzero additional charge, may
                                        // insert one row. This loop needs InterestPeriod to be
                                        // positive, or it never advances.
                                        while (iPostingDate <= new Date().GetToday(this.m_objCalType).Value)
                                        {
                                            // This sum covers every bill in the tier due before
                                            // the step date, not only this group's bills. The
                                            // adjustments are limited to this group's refs.
                                            dPeniality = lstPendingBills.Where(p => p.DueDate < iPostingDate).Sum(p => p.DueAmount);
                                            dPeniality += lstPendingBillsRef.Where(p => lstRef.Contains(p.Ref) && p.DueDate < iPostingDate).Sum(p => p.DueAmount);
                                            // A positive net outstanding is treated as nothing to
                                            // charge on this date. Only zero or negative nets
                                            // reach the insert.
                                            if (dPeniality > decimal.Zero)
                                            {
                                                FConvert.LogFile("FinanceTerms.txt", "No Pending Amount for Acc:" + lstAccount[j]);
                                                iPostingDate = (int)(new Date(iPostingDate, this.m_objCalType).Add(objFtDetails.InterestPeriod, DateAdd.Day));
                                                continue;
                                            }

                                            // A zero net still posts when the detail row has a
                                            // nonzero additional charge. Otherwise the step only
                                            // advances.
                                            if (dPeniality != decimal.Zero || objFtDetails.AdditionalCharges != decimal.Zero)
                                            {
                                                
                                                // The account type is passed along so that
                                                // FillBodyDetails can choose debit or credit signs
                                                // for Journal vouchers.
                                                PendingBills oPendingBill = new PendingBills
                                                {
                                                    DueDate = item.maxDueDate,
                                                    TransactionId = item.max,
                                                    AccountId = lstAccount[j],
                                                    AccountType = (AccountTypes)iAccTyPeId
                                                };

                                                int iPostInterestId = 0;

                                                iPostInterestId = InsertToIntermediateTableNPostInterest(iCompanyId, objFinanceTerm, objFtDetails,
                                                                          oPendingBill, lstAccount[j], iPostingDate, dPeniality, iToday, iUserId, iLogId, iLoginId);

                                                FConvert.LogFile("FinanceTerms.txt", string.Format("{0}  --- {1}", iPostInterestId, iPostingDate));


                                                // Both outcomes advance by one period. The continue
                                                // only skips the identical advance at the end of the
                                                // loop body.
                                                if (iPostInterestId <= 0)
                                                {
                                                    iPostingDate = (int)(new Date(iPostingDate, this.m_objCalType).Add(objFtDetails.InterestPeriod, DateAdd.Day));
                                                    continue;
                                                }
                                            }
                                            iPostingDate = (int)(new Date(iPostingDate, this.m_objCalType).Add(objFtDetails.InterestPeriod, DateAdd.Day));
                                        }
                                    }
                                }
                            }
                            FConvert.LogFile("FinanceTerms.txt", "---");
                        }
                    }

                }

                // true means every account and tier finished without an exception, whether or not
                // any row was inserted.
                return true;
            }
            catch (Exception ex)
            {
                // An exception at any point abandons the remaining accounts. It is logged, and the
                // method returns false.
                FConvert.LogFile("FinanceTerms.txt", string.Format("AutoPostIntreset-Log:\t{0}\t ERROR:{1}\t BLMethod:{2},", DateTime.Now, ex.Message, "AutoPostIntreset"));
                return false;
            }
            finally
            {
                // The finally block closes the connection on every path, including the early
                // return when no accounts exist.
                if (objCon.State == ConnectionState.Open)
                {
                    objCon.Close();
                }
            }


        }

        #endregion
        #region Method to Insert Data tp Intermediate table and based on setting Post
        /// <summary>
        /// Older variant that reads the calculation method from the term header instead of the
        /// detail row, and guards duplicates only in the current year's table.
        /// </summary>
        public int InsertToIntermediateTableNPostInterest_old(int iCompanyId, FinanceTermsStruct objFinanceTerm, FinanceTermsDetails objFTDtl,
            PendingBills item, int iAccountId, int iPostingDate, decimal dPendingAmt, int iToday, int iUserId, int iLogId, int iLoginId)
        {
            try
            {
                
                decimal interesetAmt;
                interesetAmt = 0;

                // The calculation method and the post flag come from the term header here. Method
                // 2 is pro rata and method 1 is a flat rate; any other value leaves the amount at
                // 0.
                if (objFinanceTerm.InterestCalculationMethod == 2)
                {
                    if (objFinanceTerm.PostInterest)
                    {
                        // The day count runs from the bill's due date to the posting date. For
                        // example, a due date of day 10 and a posting date of day 40 give 30.
                        int PostingDate = (int)((new Date(m_objCalType).IntToDate(iPostingDate) - new Date(m_objCalType).IntToDate(item.DueDate)).Days);

                        if(objFTDtl.InterestPeriod != 0)
                        interesetAmt = Math.Abs(dPendingAmt) * PostingDate * objFTDtl.InterestRate / (objFTDtl.InterestPeriod * 100);
                    else
                        interesetAmt =0;
                }
                }
                else if (objFinanceTerm.InterestCalculationMethod == 1)
                {

                    interesetAmt = Math.Abs(dPendingAmt) * objFTDtl.InterestRate / 100;
                }

                PendingBills oPendingBillsTemp = new PendingBills();
                
                int iPostInterestId = 0;

                // The row is inserted only when the current year table has no row with the same
                // transaction, account and due date. SCOPE_IDENTITY then returns the new id.
                string strQuery = string.Format(@"
                                                if not exists(select * from tCore_PostInterestDetails_{7} where iTransactionId= {2} and iAccountId={0} and iDueDate = {4})
                                                begin
                                                INSERT INTO tCore_PostInterestDetails_{7}(iAccountId, iFinanceTermDetailsId, 
                                                iTransactionId, dInterestAmt, iDueDate, bPostStatus,dAdditionalChargeAmt)
                                                VALUES({0}, {1}, {2}, {3}, {4}, {5}, {6}); select SCOPE_IDENTITY(); end ",
                                        iAccountId, 
                                        objFTDtl.FinanceTermDetailsId, 
                                        item.TransactionId, 
                                        interesetAmt,
                                        iPostingDate, 
                                        Convert.ToByte(false) ,
                                        objFTDtl.AdditionalCharges,
                                         FConvert.GetYearId(iCompanyId)
                                            );

                // When the guard finds a match, no scalar comes back and the conversion yields 0.
                iPostInterestId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));


                if (iPostInterestId <= 0)
                {
                    return iPostInterestId;
                }


               

                // Without confirmation the voucher is posted at once, using the header's voucher
                // type and dated on the posting date.
                if (!objFTDtl.ConfirmBeforePosting)
                {
                    Focus.Transactions.BL.Transactions objTransBL = new Focus.Transactions.BL.Transactions();
                    Transaction objTransaction = new Transaction();
                    objTransaction.Header = FillHeaderDetails(objFinanceTerm.VoucherTypeId, iPostingDate, iUserId);
                    List<TransBody> objTransBody = new List<TransBody>();
                    oPendingBillsTemp.AccountId = item.AccountId;
                    objTransBody = FillBodyDetails(objFinanceTerm.VoucherTypeId, item, interesetAmt, objFTDtl.AdditionalCharges, objFTDtl, iCompanyId);
                    objTransaction.BodyData = objTransBody.ToArray();
                    string strErrorMsg = string.Empty;
                    VoucherPostStatus voucherPostStatus = objTransBL.PostVoucher(objTransaction, iLogId, iCompanyId, iLoginId, ref strErrorMsg, false, false, 0);
                    
                    // The Posted flag is formatted into the statement as the text True or False,
                    // which SQL Server converts to a bit.
                    strQuery = string.Format(@"update tCore_PostInterestDetails_{0} 
                                                                    set bPostStatus = '{1}' where iPostInterestId = {2}", FConvert.GetYearId(iCompanyId),
                                                                    voucherPostStatus.Posted, iPostInterestId);

                    m_objDB.ExecuteNonQuery(CommandType.Text, strQuery);
                }

                return iPostInterestId;

            }
            catch (Exception ex)
            {
                // Any error is logged under this method's name. The method returns 0, which
                // callers treat as "not inserted".
                FConvert.LogFile("FinanceTerms.txt", string.Format("AutoPostIntreset-Log:\t{0}\t ERROR:{1}\t BLMethod:{2},", DateTime.Now, ex.Message, MethodBase.GetCurrentMethod().Name));
                return 0;
            }

        }
        #endregion
        #region Method to Insert Data tp Intermediate table and based on setting Post
        /// <summary>
        /// This is a pure calculation with no database access. It returns 0 for calculation methods
        /// other than 1 and 2, and also for method 2 when IsPostInterest is false.
        /// </summary>
        private static decimal InterestAmount(FinanceTermsDetails objFTDtl, PendingBills item, int iPostingDate, decimal dPendingAmt, CalendarType objCalType)
        {
            decimal interesetAmt;
            interesetAmt = 0;

            // Method 2 charges interest pro rata for the days since the bill's due date. 1000
            // outstanding, 45 days, a rate of 12 and a period of 30 give 1000*45*12/(30*100) =
            // 180. Method 1 charges a flat percentage: 1000 at 12 gives 120.
            if (objFTDtl.InterestCalculationMethod == 2)
            {
                if (objFTDtl.IsPostInterest)
                {
                    // The day count runs from the bill's due date to the posting date, as whole
                    // days, so posting 30 days after the due date gives 30.
                    int PostingDate = (int)((new Date(objCalType).IntToDate(iPostingDate) - new Date(objCalType).IntToDate(item.DueDate)).Days);

                    // A zero period would divide by zero, so it yields no interest.
                    if (objFTDtl.InterestPeriod != 0)
                        interesetAmt = Math.Abs(dPendingAmt) * PostingDate * objFTDtl.InterestRate / (objFTDtl.InterestPeriod * 100);
                    else
                        interesetAmt = 0;
                }
            }
            else if (objFTDtl.InterestCalculationMethod == 1)
            {

                // The flat rate ignores both the day count and the interest period.
                interesetAmt = Math.Abs(dPendingAmt) * objFTDtl.InterestRate / 100;
            }
            return interesetAmt;
        }

        public int InsertToIntermediateTableNPostInterest(int iCompanyId, FinanceTermsStruct objFinanceTerm, FinanceTermsDetails objFTDtl,
            PendingBills item, int iAccountId, int iPostingDate, decimal dPendingAmt, int iToday, int iUserId, int iLogId, int iLoginId)
        {
            try
            {

                // The amount is computed first because it is part of both the duplicate guard and
                // the stale-row check below.
                decimal interesetAmt = InterestAmount(objFTDtl, item, iPostingDate, dPendingAmt, m_objCalType);

                PendingBills oPendingBillsTemp = new PendingBills();

                int iPostInterestId = 0;

                int iYear = 0;
                // The current year id is the highest suffix in the duplicate union, and it is the
                // only table that is deleted from and inserted into.
                int iLen = FConvert.GetYearId(iCompanyId);
                string strQuery = string.Empty;

                // The database is re-resolved here, so this method also works when it is called
                // directly and not from the auto-calculation loop.
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);

                // Builds a UNION ALL of matching rows across every year table from 0 to the
                // current one. The insert below uses it as an "if not exists" guard, so the same
                // account, detail, date and amount is never recorded twice.
                for (; iYear <= iLen; iYear++)
                {
                    strQuery += string.Format(@"
select * from tCore_PostInterestDetails_{0} where iAccountId = {1} and iFinanceTermDetailsId = {2}
                and iDueDate = {3} and dInterestAmt = {4} ", iYear, iAccountId, objFTDtl.FinanceTermDetailsId, iPostingDate, interesetAmt);
                    if (iYear < iLen)
                    {
                        strQuery += " Union all ";
                    }
                }

                // The same transactions object both deletes a superseded voucher and posts the new
                // one.
                Focus.Transactions.BL.Transactions objTransBL = new Focus.Transactions.BL.Transactions();


                int HeaderId = 0;

                //Checking for records of the same due date with a different interest amount and deleting them.
                string strMultiQuery = string.Format(@"select iInterestHeaderId from tCore_PostInterestDetails_{0} where iAccountId = {1} and iFinanceTermDetailsId = {2}
                and iDueDate = {3} and dInterestAmt <> {4};
                Delete from tCore_PostInterestDetails_{0} where iAccountId = {1} and iFinanceTermDetailsId = {2}
                and iDueDate = {3} and dInterestAmt <> {4};", iLen, iAccountId, objFTDtl.FinanceTermDetailsId, iPostingDate, interesetAmt);

                // ExecuteScalar returns the first header id from the SELECT. The DELETE in the
                // same batch still runs, and a null or absent header converts to 0.
                HeaderId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strMultiQuery));

                // A header id of 0 means the replaced row was never posted, or that no row was
                // replaced, so there is no voucher to delete. The stale rows are already deleted
                // by the batch above, whatever the voucher delete reports.
                if (HeaderId > 0)
                {
                    VoucherDeleteStatus objDeleteStatus = objTransBL.DeleteVoucherById(objFinanceTerm.VoucherTypeId, HeaderId, iLogId, iCompanyId, iUserId);
                    FConvert.LogFile("FinanceTerms.txt", string.Format("AutoPostIntreset-Log:\t{0}\t INFO: Deleting previous interest Voucher HeaderId: {1} ,\t  Delete Status: {2} \t BLMethod:{3},", DateTime.Now, HeaderId, objDeleteStatus.Deleted, MethodBase.GetCurrentMethod().Name));
                }

                // Placeholder {8} embeds the union of SELECTs built above. For example, with year
                // id 2, the INSERT runs only when none of the tables _0, _1 and _2 holds a row
                // with the same account, detail id, due date and amount.
                strQuery = string.Format(@"
                if not exists({8})
                begin
                
                INSERT INTO tCore_PostInterestDetails_{7}(iAccountId, iFinanceTermDetailsId, 
                iTransactionId, dInterestAmt, iDueDate, bPostStatus,dAdditionalChargeAmt)
                VALUES({0}, {1}, {2}, {3}, {4}, {5}, {6}); select SCOPE_IDENTITY(); 
                end ",
                                        iAccountId, 
                                        objFTDtl.FinanceTermDetailsId, 
                                        item.TransactionId, 
                                        interesetAmt,
                                        iPostingDate, 
                                        Convert.ToByte(false) ,
                                        objFTDtl.AdditionalCharges,
                                        iLen,
                                        strQuery
                                            );

                // SCOPE_IDENTITY is returned only when the row was inserted. A duplicate returns
                // nothing, which converts to 0, and callers treat values of 0 or less as not
                // inserted.
                iPostInterestId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));


                // An id of 0 or less returns at once without posting, so a row that is already
                // recorded is never posted again.
                if (iPostInterestId <= 0)
                {
                    return iPostInterestId;
                }




                // Without confirmation the voucher is posted at once, and the row's status and
                // header id are updated from the result. Otherwise the row waits for manual
                // posting through PostInterestToCustomers.
                if (!objFTDtl.ConfirmBeforePosting)
                {
                  
                    Transaction objTransaction = new Transaction();
                    // The voucher is dated on the posting date and uses the term header's voucher
                    // type. That type also selects the body layout in FillBodyDetails.
                    objTransaction.Header = FillHeaderDetails(objFinanceTerm.VoucherTypeId, iPostingDate, iUserId);
                    List<TransBody> objTransBody = new List<TransBody>();
                    oPendingBillsTemp.AccountId = item.AccountId;

                    objTransBody = FillBodyDetails(objFinanceTerm.VoucherTypeId, item, interesetAmt, objFTDtl.AdditionalCharges, objFTDtl, iCompanyId);
                    objTransaction.BodyData = objTransBody.ToArray();
                    string strErrorMsg = string.Empty;
                    // The error message passed by reference is not read afterward. The outcome is
                    // taken only from the returned status.
                    VoucherPostStatus voucherPostStatus = objTransBL.PostVoucher(objTransaction, iLogId, iCompanyId, iUserId, ref strErrorMsg, false, false, 0);

                    // The row is updated with the posted flag and the header id from the result. A
                    // failed post leaves the flag false, and the header id is whatever the status
                    // object holds.
                    strQuery = string.Format(@"update tCore_PostInterestDetails_{0} 
                    set bPostStatus = '{1}', iInterestHeaderId = {2} where iPostInterestId = {3}", FConvert.GetYearId(iCompanyId),
                                                                    voucherPostStatus.Posted, voucherPostStatus.HeaderId, iPostInterestId);

                    m_objDB.ExecuteNonQuery(CommandType.Text, strQuery);
                }

                return iPostInterestId;

            }
            catch (Exception ex)
            {
                // Any error is logged, and the method returns 0. An exception after the insert
                // leaves the inserted row unposted.
                FConvert.LogFile("FinanceTerms.txt", string.Format("AutoPostIntreset-Log:\t{0}\t ERROR:{1}\t BLMethod:{2},", DateTime.Now, ex.Message, MethodBase.GetCurrentMethod().Name));
                return 0;
            }

        }
        #endregion

        #region  Method to get customer pending Bill/Adjustment
        /// <summary>
        /// Returns the bills (ref types 0 and 1) of the account's voucher class whose due dates lie
        /// in [iApplyingDate, iNextApplyingDate), from the current year and from opening-balance
        /// years. The out parameter receives adjustments against those refs. Both results are null
        /// on error, and the ref list is null when no bills are found.
        /// </summary>
        public List<PendingBills> GetCustomerPendingBill(int iCustomerId, int iCompanyId, int iApplyingDate,out List<PendingBills> lstPendingBillsRef,int iNextApplyingDate,out int iAccountTypeId)
        {
            List<PendingBills> lstPendingBills = new List<PendingBills>();
            List<PendingBills> lstPendingBillsRefTemp = new List<PendingBills>();

            string strAccountType = string.Format(@"select iAccountType from mCore_Account where iMasterId={0}", iCustomerId);
            // The account type is read before the try block. A failure here propagates to the
            // caller instead of producing null results.
            int iAccountType = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strAccountType));
            iAccountTypeId = iAccountType;

            // An empty string leaves the upper due-date bound out of the query.
            string strNextApplyingDate = iNextApplyingDate == 0 ? "" : string.Format(" and b.iDueDate<{0}", iNextApplyingDate);

            try
            {
                /* get pending bill for account */
                string strQuery = string.Empty;
                IDataReader dr;

                // Holds the voucher class values for the IN list in the query, as a single number
                // or a comma-separated pair.
                string voucherPref ;
                // Debtors are matched against taxable sales and creditors against purchases. Any
                // other account type takes both classes.
                switch (iAccountType) {
                    case (int)AccountTypes.Debtors:
                        voucherPref = ((int)VoucherTypes.TaxableSales).ToString();
                        break;
                    case (int)AccountTypes.Creditors:
                        voucherPref = ((int)VoucherTypes.Purchases).ToString();
                        break;
                    default:
                        voucherPref = ((int)VoucherTypes.Purchases) + "," + ((int)VoucherTypes.TaxableSales);
                        break;
                            
                 }

                // The using block disposes this connection, but the reader comes from
                // m_objDB.ExecuteReader and is closed separately below.
                using (DbConnection objCon = m_objDB.CreateConnection())
                {
                    objCon.Open();

                    // The placeholders are: {0} the current year id, {1} the account, {2} the
                    // lower due-date bound, {3} the voucher class list and {4} the optional upper
                    // bound. When the year id is above 0, dynamic SQL also builds SELECTs from
                    // opening-balance references for each distinct iYearId. Only ref types 0 and 1
                    // are kept, and the final SELECT orders by due date and then ref.
                    strQuery = @"
                            declare @Query varchar(max)
                            declare @InnerQuery varchar(max)
                            set @Query=''
                            set @InnerQuery=''                    
                            if({0}>0)
                            begin
                                declare @Table table (id int identity(1,1), iYearId tinyint)
                                declare @iYearId tinyint,@RowCount int, @Loop int
                                Set @Loop=1
                                insert into @Table (iYearId)
                                Select distinct iYearId from tCore_RefrnOb_{0}
                                Set @RowCount=@@RowCount
                                
                                while @Loop<=@RowCount
                                begin
                                Select @iYearId =iYearId  from @Table where id =@Loop
        
                                Set @InnerQuery= @InnerQuery+ '
                                        Select a.iBodyId,iTransactionId,iRef,iRefType,mBaseAmount,iYearId, sReference, h.iVoucherType,b.iDueDate DueDate ,h.iHeaderId
        		                        from tCore_RefrnOb_'+ cast(@iYearId+1 as varchar(3))+' a
        		                        join tCore_Data_'+ cast(@iYearId as varchar(3))+' b  on a.iBodyId=b.iBodyId
        		                        join tCore_Header_'+ cast(@iYearId as varchar(3))+' h  on h.iHeaderId= b.iHeaderId 
        		                        where a.iCode={1} and b.iDueDate>={2} {4} and iRefType in(0,1) and h.iVoucherType & 0xff00 in ({3}) --order by 8,2
        		                        ' 
                                    if(@Loop<@RowCount)        
        		                    set  @InnerQuery= @InnerQuery+ '   union all    ' 
                                Set @Loop=@Loop+1
                                end
                            end
                            Set @Query=@InnerQuery + '
                                        Select a.iBodyId,a.iRef,a.iRefType,a.mBaseAmount,1 iYearId ,v.sAbbr+'':''+h.sVoucherNo sReference, h.iVoucherType,b.iDueDate DueDate , iTransactionId,h.iHeaderId
                                        from tCore_Refrn_{0} a
                                        join tCore_Data_{0} b  on a.iBodyId=b.iBodyId
                                        join tCore_Header_{0} h  on h.iHeaderId= b.iHeaderId  
                                        join cCore_Vouchers_{0} v on v.iVoucherType= h.iVoucherType 		
                                        where a.iCode={1} and b.iDueDate>={2}  {4}  and iRefType in(0,1) and h.iVoucherType & 0xff00 in ({3}) order by 8,2' 
                            exec (@Query)
                                ";

                                // For example, year 2, customer 55, applying date 100 and next
                                // date 250 give "b.iDueDate>=100 and b.iDueDate<250" in each
                                // SELECT.
                                strQuery = string.Format(strQuery,FConvert.GetYearId(iCompanyId), iCustomerId,iApplyingDate, voucherPref, strNextApplyingDate);
                
                    dr = m_objDB.ExecuteReader(CommandType.Text, strQuery);
                    // Only the first result set is read. Each row keeps its signed base amount, so
                    // bills and credits can offset each other in the callers' sums.
                    while (dr.Read())
                    {
                        lstPendingBills.Add(new PendingBills
                        {
                            AccountId = iCustomerId,
                            DueDate = Convert.ToInt32(dr["DueDate"]),
                            DueAmount = Convert.ToDecimal(dr["mBaseAmount"]),
                            VoucherId = Convert.ToInt32(dr["iHeaderId"]),
                            TransactionId = Convert.ToInt64(dr["iTransactionId"]),
                            Ref = Convert.ToInt64(dr["iRef"]),
                            RefType = Convert.ToInt32(dr["iRefType"]),
                            VoucherTypeId = Convert.ToInt32(dr["iVoucherType"])
                        });
                    }

                    dr.Close();
                    dr.Dispose();
                }
                // The caller still receives a non-null empty list, so grouping produces no groups
                // and nothing is charged.
                if (lstPendingBills.Count <= 0)
                {
                    lstPendingBillsRef = null;
                    return lstPendingBills;
                }

                using (DbConnection objCon = m_objDB.CreateConnection())
                {
                    objCon.Open();

                    // This query has the same structure but filters by the collected refs and
                    // keeps only ref types outside 0 and 1. It has no voucher class filter. The
                    // template has no {4} placeholder, so adjustments have no upper due-date
                    // bound.
                    strQuery = @"
                            declare @Query varchar(max)
                            declare @InnerQuery varchar(max)
                            set @Query=''
                            set @InnerQuery=''                    
                            if({0}>0)
                            begin
                                declare @Table table (id int identity(1,1), iYearId tinyint)
                                declare @iYearId tinyint,@RowCount int, @Loop int
                                Set @Loop=1
                                insert into @Table (iYearId)
                                Select distinct iYearId from tCore_RefrnOb_{0}
                                Set @RowCount=@@RowCount
                                
                                while @Loop<=@RowCount
                                begin
                                Select @iYearId =iYearId  from @Table where id =@Loop
        
                                Set @InnerQuery= @InnerQuery+ '
                                        Select a.iBodyId,iTransactionId,iRef,iRefType,mBaseAmount,iYearId, sReference, h.iVoucherType,b.iDueDate DueDate ,h.iHeaderId
        		                        from tCore_RefrnOb_'+ cast(@iYearId+1 as varchar(3))+' a
        		                        join tCore_Data_'+ cast(@iYearId as varchar(3))+' b  on a.iBodyId=b.iBodyId
        		                        join tCore_Header_'+ cast(@iYearId as varchar(3))+' h  on h.iHeaderId= b.iHeaderId 
        		                        where a.iCode={1} and b.iDueDate>={2} and iRef in({3}) and iRefType not in(0,1) --order by 8,2
        		                        ' 
                                if(@Loop<@RowCount)        
        		                    set  @InnerQuery= @InnerQuery+ '   union all    '  
                                Set @Loop=@Loop+1
                                end
                            end
                            Set @Query=@InnerQuery + '                					
	                                    Select a.iBodyId,a.iRef,a.iRefType,a.mBaseAmount,1 iYearId ,v.sAbbr+'':''+h.sVoucherNo sReference, h.iVoucherType,b.iDueDate DueDate , iTransactionId,h.iHeaderId
	                                    from tCore_Refrn_{0} a
	                                    join tCore_Data_{0} b  on a.iBodyId=b.iBodyId
	                                    join tCore_Header_{0} h  on h.iHeaderId= b.iHeaderId  
	                                    join cCore_Vouchers_{0} v on v.iVoucherType= h.iVoucherType 		
	                                    where a.iCode={1} and b.iDueDate>={2} and iRef in({3}) and iRefType not in(0,1) order by 8,2' 
                            exec (@Query)
                                ";

                                // The second query pulls the adjustments (ref types other than 0
                                // and 1) against the refs found above. It runs only when there is
                                // at least one bill, so the IN list is never empty.
                                strQuery = string.Format(strQuery, FConvert.GetYearId(iCompanyId), iCustomerId, iApplyingDate,
                                string.Join(",", lstPendingBills.Select(q => Convert.ToString(q.Ref)).ToArray()), strNextApplyingDate);



                    dr = m_objDB.ExecuteReader(CommandType.Text, strQuery);
                    while (dr.Read())
                    {
                        lstPendingBillsRefTemp.Add(new PendingBills
                        {
                            AccountId = iCustomerId,
                            DueDate = Convert.ToInt32(dr["DueDate"]),
                            DueAmount = Convert.ToDecimal(dr["mBaseAmount"]),
                            VoucherId = Convert.ToInt32(dr["iHeaderId"]),
                            TransactionId = Convert.ToInt64(dr["iTransactionId"]),
                            Ref = Convert.ToInt64(dr["iRef"]),
                            RefType = Convert.ToInt32(dr["iRefType"]),
                            VoucherTypeId = Convert.ToInt32(dr["iVoucherType"])
                        });
                    }

                    dr.Close();
                    dr.Dispose();
                }
                // The out list is assigned only after both queries succeed, so callers never see a
                // partly filled adjustment list.
                lstPendingBillsRef = lstPendingBillsRefTemp;
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                // Both results become null together, and callers skip the account or tier when the
                // bill list is null.
                lstPendingBillsRef = null;
                return null;
            }

            return lstPendingBills;
        }
        #endregion

        #region Fill header details
        /// <summary>
        /// Vouchers update financial accounts only, not inventory.
        /// </summary>
        private TransHeader FillHeaderDetails(int iVoucherType, int iDate, int iUserId)
        {
            TransHeader objHeader = new TransHeader();
            VoucherFlags objFlags = new VoucherFlags { UpdateInv = false, UpdateFA = true };
            objHeader.Flags = objFlags;
            objHeader.VoucherType = iVoucherType;
            // The voucher date is the int-encoded date given by the caller. The time is taken from
            // the current clock.
            objHeader.Date = iDate;
            objHeader.Time = Time.TimeToInt(DateTime.Now);
            objHeader.EnteredBy = iUserId;
            return objHeader;
        }
        #endregion

        #region Fill Body Details
        private List<TransBody> FillBodyDetails(int iVoucherType, PendingBills objPendingBills, decimal dIntrestAmt, decimal dAdditionalChargesAmt, FinanceTermsDetails objFTDetails, int iCompanyId)
        {
            List<TransBody> lstBody = new List<TransBody>();
            decimal[] decOriginalAmounts;

            // This local shadows the field, so the FA tag lookup uses the company database passed
            // in. BillWiseDataFilling, called below, still uses the field.
            Database m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);

            String strQuery = String.Format("select iFaTag from tCore_Data_{0} where iTransactionId = {1}", FConvert.GetYearId(iCompanyId), objPendingBills.TransactionId);

            // The FA tag is copied from the source bill's data row in the current year table. A
            // missing row converts to 0.
            int iFaTag = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

            // Each line pairs the party account with the charge account so the amounts balance.
            // For Journal vouchers the sign follows the account type: creditors are credited and
            // other accounts are debited with the charge.
            switch (iVoucherType & 0xff00)
            {
                // Journal
                case (int)VoucherTypes.Journal:
                    //Entering Additional charges.
                    if (dAdditionalChargesAmt != decimal.Zero)
                    {
                        decOriginalAmounts = new decimal[2];
                        TransBody objTransBody = new TransBody();
                        objTransBody.Code = objPendingBills.AccountId;
                        objTransBody.Book = (int)BookTypes.Accounts;

                        if (objPendingBills.AccountType == AccountTypes.Creditors)
                        {
                            decOriginalAmounts[0] = -dAdditionalChargesAmt;
                            // Index 1 always carries the negation of index 0.
                            decOriginalAmounts[1] = decOriginalAmounts[0] * -1;
                        }
                        else
                        {
                            decOriginalAmounts[0] = dAdditionalChargesAmt;
                            decOriginalAmounts[1] = decOriginalAmounts[0] * -1;
                        }

                        objTransBody.OriginalAmounts = decOriginalAmounts;

                        // Bill-wise data goes only on the party account line. The line for the
                        // charge account carries none.
                        objTransBody.BillwiseData = new BillAdjustment[] { BillWiseDataFilling(iCompanyId, objTransBody.Code, objTransBody.Book, dAdditionalChargesAmt, 0, objPendingBills.DueDate) };
                        objTransBody.DueDate = objPendingBills.DueDate;
                        objTransBody.FATag = iFaTag;
                        lstBody.Add(objTransBody);

                        TransBody objTransBody1 = new TransBody();
                        decimal[] decOriginalAmounts1 = new decimal[2];

                        objTransBody1.Code = objFTDetails.AdditionalChargesAccount;
                        objTransBody1.Book = (int)BookTypes.Accounts;


                        if (objPendingBills.AccountType == AccountTypes.Creditors)
                        {
                            decOriginalAmounts1[0] = dAdditionalChargesAmt;
                            decOriginalAmounts1[1] = decOriginalAmounts1[0] * -1;
                        }
                        else
                        {
                            decOriginalAmounts1[0] = -dAdditionalChargesAmt;
                            decOriginalAmounts1[1] = decOriginalAmounts1[0] * -1;
                        }

                        objTransBody1.OriginalAmounts = decOriginalAmounts1;
                        objTransBody1.Amounts = decOriginalAmounts1;

        

                        objTransBody1.DueDate = objPendingBills.DueDate;
                        objTransBody1.FATag = iFaTag;
                        lstBody.Add(objTransBody1);
                    }
                    //Entering Interest.
                    if (dIntrestAmt != decimal.Zero)
                    {
                        TransBody objTransBody = new TransBody();
                        decOriginalAmounts = new decimal[2];
                        objTransBody.Code = objPendingBills.AccountId;
                        objTransBody.Book = (int)BookTypes.Accounts;
                        // For example, an interest of 50 gives a debtor's line [50, -50] and an
                        // interest account line [-50, 50]. For a creditor both lines are reversed.
                        if (objPendingBills.AccountType == AccountTypes.Creditors)
                        {
                            decOriginalAmounts[0] = -dIntrestAmt;
                            decOriginalAmounts[1] = decOriginalAmounts[0] * -1;
                        }
                        else
                        {
                            decOriginalAmounts[0] = dIntrestAmt;
                            decOriginalAmounts[1] = decOriginalAmounts[0] * -1;
                        }
                        objTransBody.OriginalAmounts = decOriginalAmounts;
                        objTransBody.Amounts = decOriginalAmounts;


                        objTransBody.BillwiseData = new BillAdjustment[] { BillWiseDataFilling(iCompanyId, objTransBody.Code, objTransBody.Book, dIntrestAmt, 0, objPendingBills.DueDate) };
                        objTransBody.DueDate = objPendingBills.DueDate;
                        objTransBody.FATag = iFaTag;
                        lstBody.Add(objTransBody);

                        TransBody objTransBody1 = new TransBody();
                        decimal[] decOriginalAmounts1 = new decimal[2];
                        objTransBody1.Code = objFTDetails.InterestAccount;
                        objTransBody1.Book = (int)BookTypes.Accounts;
                        
                        if (objPendingBills.AccountType == AccountTypes.Creditors)
                        {
                            decOriginalAmounts1[0] = dIntrestAmt;
                            decOriginalAmounts1[1] = decOriginalAmounts1[0] * -1;
                        }
                        else
                        {
                            decOriginalAmounts1[0] = -dIntrestAmt;
                            decOriginalAmounts1[1] = decOriginalAmounts1[0] * -1;
                        }
                        objTransBody1.OriginalAmounts = decOriginalAmounts1;
                        objTransBody1.Amounts = decOriginalAmounts1;


                        objTransBody1.DueDate = objPendingBills.DueDate;
                        objTransBody1.FATag = iFaTag;
                        lstBody.Add(objTransBody1);
                    }
                    break;
                // Debit notes use one line per charge. Code is the party account and Book is the
                // charge account, with amounts [-x, x] and OrigAmount |x|; a charge of 30 gives
                // [-30, 30] and 30.
                case (int)VoucherTypes.DebitNotet:
                        if (dAdditionalChargesAmt != decimal.Zero)
                        {
                            decOriginalAmounts = new decimal[2];
                            TransBody objTransBody = new TransBody();
                            objTransBody.Code = objPendingBills.AccountId;
                            objTransBody.Book = objFTDetails.AdditionalChargesAccount;


                            decOriginalAmounts[0] = -dAdditionalChargesAmt;
                            decOriginalAmounts[1] = decOriginalAmounts[0] * -1;


                            objTransBody.OriginalAmounts = decOriginalAmounts;
                            objTransBody.Amounts = decOriginalAmounts;
                            objTransBody.OrigAmount = System.Math.Abs(decOriginalAmounts[0]);


                            objTransBody.BillwiseData = new BillAdjustment[] { BillWiseDataFilling(iCompanyId, objTransBody.Code, objTransBody.Book, dAdditionalChargesAmt, 0, objPendingBills.DueDate) };
                            objTransBody.DueDate = objPendingBills.DueDate;
                            objTransBody.FATag = iFaTag;
                            lstBody.Add(objTransBody);
                        }
                        if (dIntrestAmt != decimal.Zero)
                        {
                            decimal[] decInterestOriginalAmounts = new decimal[2];
                            TransBody objTransBodyInterest = new TransBody();
                            objTransBodyInterest.Code = objPendingBills.AccountId;
                            objTransBodyInterest.Book = objFTDetails.InterestAccount;

                            decInterestOriginalAmounts[0] = -dIntrestAmt;
                            decInterestOriginalAmounts[1] = decInterestOriginalAmounts[0] * -1;
                            objTransBodyInterest.OriginalAmounts = decInterestOriginalAmounts;
                            objTransBodyInterest.Amounts = decInterestOriginalAmounts;
                            objTransBodyInterest.OrigAmount = System.Math.Abs(decInterestOriginalAmounts[0]);


                            objTransBodyInterest.BillwiseData = new BillAdjustment[] { BillWiseDataFilling(iCompanyId, objTransBodyInterest.Code, objTransBodyInterest.Book, dIntrestAmt, 0, objPendingBills.DueDate) };

                            objTransBodyInterest.DueDate = objPendingBills.DueDate;
                            objTransBodyInterest.FATag = iFaTag;
                            lstBody.Add(objTransBodyInterest);
                        }
                        break;

                // In receipts, the additional-charge line has the charge account as Code and the
                // party as Book, while the interest line has the party as Code and the interest
                // account as Book. Bill-wise data is filled with Book first, so it becomes the
                // entry's code.
                case (int)VoucherTypes.Receipt:

                        if (dAdditionalChargesAmt != decimal.Zero)
                        {
                            TransBody objTransBody = new TransBody();
                            decOriginalAmounts = new decimal[2];
                            objTransBody.Code = objFTDetails.AdditionalChargesAccount;
                            objTransBody.Book = objPendingBills.AccountId;
                            decOriginalAmounts[0] = dAdditionalChargesAmt * -1;
                            decOriginalAmounts[1] = decOriginalAmounts[0] * -1;
                            objTransBody.OriginalAmounts = decOriginalAmounts;
                            objTransBody.Amounts = decOriginalAmounts;


                            objTransBody.BillwiseData = new BillAdjustment[] { BillWiseDataFilling(iCompanyId, objTransBody.Book, objTransBody.Code, dAdditionalChargesAmt, 0, objPendingBills.DueDate) };
                            objTransBody.FATag = iFaTag;
                            lstBody.Add(objTransBody);
                        }
                        if (dIntrestAmt != decimal.Zero)
                        {
                            TransBody objTransBody = new TransBody();
                            decOriginalAmounts = new decimal[2];
                            objTransBody.Code = objPendingBills.AccountId;
                            objTransBody.Book = objFTDetails.InterestAccount;
                            decOriginalAmounts[0] = dIntrestAmt * -1;
                            decOriginalAmounts[1] = decOriginalAmounts[0] * -1;
                            objTransBody.OriginalAmounts = decOriginalAmounts;
                            objTransBody.Amounts = decOriginalAmounts;


                            objTransBody.BillwiseData = new BillAdjustment[] { BillWiseDataFilling(iCompanyId, objTransBody.Book, objTransBody.Code, dIntrestAmt, 0, objPendingBills.DueDate) };
                            objTransBody.FATag = iFaTag;
                            lstBody.Add(objTransBody);
                        }
                        break;
                // Credit notes put the charge account in Code and the party in Book, with the
                // positive amount first. A charge of 30 gives [30, -30].
                case (int)VoucherTypes.CreditNote:

                        if (dAdditionalChargesAmt != decimal.Zero)
                        {
                            TransBody objTransBody = new TransBody();
                            decOriginalAmounts = new decimal[2];
                            objTransBody.Code = objFTDetails.AdditionalChargesAccount;
                            objTransBody.Book = objPendingBills.AccountId;
                            decOriginalAmounts[0] = dAdditionalChargesAmt;
                            decOriginalAmounts[1] = decOriginalAmounts[0] * -1;
                            objTransBody.OriginalAmounts = decOriginalAmounts;
                            objTransBody.Amounts = decOriginalAmounts;


                            objTransBody.BillwiseData = new BillAdjustment[] { BillWiseDataFilling(iCompanyId, objTransBody.Book, objTransBody.Code, dAdditionalChargesAmt, 0, objPendingBills.DueDate) };
                            objTransBody.FATag = iFaTag;
                            lstBody.Add(objTransBody);
                        }
                        if (dIntrestAmt != decimal.Zero)
                        {
                            TransBody objTransBody = new TransBody();
                            decOriginalAmounts = new decimal[2];
                            objTransBody.Code = objFTDetails.InterestAccount;
                            objTransBody.Book = objPendingBills.AccountId;
                            decOriginalAmounts[0] = dIntrestAmt;
                            decOriginalAmounts[1] = decOriginalAmounts[0] * -1;
                            objTransBody.OriginalAmounts = decOriginalAmounts;
                            objTransBody.Amounts = decOriginalAmounts;


                            objTransBody.BillwiseData = new BillAdjustment[] { BillWiseDataFilling(iCompanyId, objTransBody.Book, objTransBody.Code, dIntrestAmt, 0, objPendingBills.DueDate) };
                            objTransBody.FATag = iFaTag;
                            lstBody.Add(objTransBody);
                        }

                        break;

                // Voucher classes not listed here produce an empty body.
                default:

                   
                    break;

            }

            // The list may be empty when both amounts are zero or when the voucher class has no
            // case here.
            return lstBody;
        }
        #endregion

        #region BillAdjustment
        /// <summary>
        /// Enter billwise details
        /// </summary>
        public BillAdjustment BillWiseDataFilling(int iCompanyId,
            int iCode,
            int iBookNo,
            decimal dAdditionalChargesAmt,
            int iInvoiceCurrency,
            int iDueDate)
        {
            // The adjustment carries no reference text, body, ref or product. Only the code,
            // account, due date, amount, sign and currency are filled in from the inputs.
            BillAdjustment BillTemp = new BillAdjustment();
            BillTemp.sReference = "";
            BillTemp.iBodyId = 0;
            BillTemp.iRefType = 0;
            BillTemp.iRef = 0;
            BillTemp.iCode = iCode;
            

            int iMode = iDueDate;
            BillTemp.dDueDate = iMode;


            BillTemp.iTag = 0;
            BillTemp.iAccount = iBookNo;

            BillTemp.iProduct = 0; ;
            BillTemp.sNarration = "";

            // A zero amount is flagged as negative as well.
            if (dAdditionalChargesAmt <= decimal.Zero)
            {
                BillTemp.NegetiveAmount = true;
            }
            else
            {
                BillTemp.NegetiveAmount = false;

            }

            bool iMaintain = false;


            int iInvoicecur = 0;
            string strInvoiceCurr = String.Format("select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}",
                                 FConvert.GetYearId(iCompanyId),
                                 PreferenceTypeConstants.CreditManagement,
                                 12);
            // Reads preference field 12 of the CreditManagement category as a flag. A missing row
            // converts to false.
            iMaintain = Convert.ToBoolean(m_objDB.ExecuteScalar(CommandType.Text, strInvoiceCurr));

            string strQuery = String.Empty;
            strQuery = String.Format("select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}",
                     FConvert.GetYearId(iCompanyId),
                     PreferenceTypeConstants.Account,
                     10);
            // Reads preference field 10 of the Account category as the fallback currency id. A
            // missing row converts to 0.
            iInvoicecur = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));


            // The amount is stored unsigned, and NegetiveAmount carries the sign. A charge of -40
            // is stored as 40 with the flag set.
            BillTemp.mBATDBaseCurrency = Convert.ToDecimal(Math.Abs(dAdditionalChargesAmt));
            BillTemp.MaintainInInviceCurrency = iMaintain;
            // When the preference to keep amounts in invoice currency is on, the passed currency
            // is used. Otherwise the account preference currency is used.
            BillTemp.iCurrencyId = iMaintain ? iInvoiceCurrency : iInvoicecur;
            return BillTemp;
        }
        #endregion

        #region Method to Post Voucher
        private void PostVoucher(int iVoucherType,
                                       PendingBills objPendingBills, decimal dIntrestAmt, FinanceTermsDetails[] objFTDetails, int iToday, int iUserId)
        {
            try
            {
                switch (iVoucherType)
                {
                    case (int)VoucherTypes.Journal:
                        break;
                    case (int)VoucherTypes.CreditNote:
                        break;
                    case (int)VoucherTypes.Receipt:
                        {
                            Transaction objTransaction = new Transaction();
                            objTransaction.Header = FillHeaderDetails(iVoucherType, iToday, iUserId);
                            List<TransBody> objTransBody = new List<TransBody>();
                            objTransaction.BodyData = objTransBody.ToArray();
                            String strErrorMsg = string.Empty;
                           
                        }
                        break;
                    default:
                        break;

                }

            }
            catch (Exception ex)
            {

                ex.ToString();

            }


        }
        #endregion
        #region Method to PostInterestToCustomers
        /// <summary>
        /// Posts each selected row as a voucher dated today. A successful post returns (row id,
        /// header id, year) for PostInterestForCustomers to mark. A failed post records the row's
        /// index in lstFailedRows and keeps the message. Unselected rows are skipped.
        /// </summary>
        public List<IdNamePair> PostInterestToCustomers(int iCompanyId, int LogId, ActionSource ActionSrc, Focus.CreditManagement.DataStructs.PostInterestStruct[] arrPostInterestDet, ref List<int> lstFailedRows,int iLoginId,int iLogid, ref String strErrorMsg)
        {
            // Collects one pair per successful post. The caller hands these pairs to
            // PostInterestForCustomers, which marks the rows.
            List<IdNamePair> lstHeaderIds = new List<IdNamePair>();
            //Preparing security log structure
            SecurityLog SecLog = new SecurityLog();

            SecLog.ModuleId = MenuTypes.Credit_Management;
            SecLog.ScreenId = (int)Screen.PostInterest;
            SecLog.RecordId = 0;
            SecLog.Source = ActionSrc;
            SecLog.LogId = LogId;
            SecLog.ActionType = AuditActionType.Insert;
            SecLog.ActionId = LogActions.PostInterest;

            Utilities objUtilities = new Utilities();
            // The log entry is written before the try block and before any posting, so it is
            // recorded even when nothing is selected.
            int iSecLog = objUtilities.UpdateLog(SecLog, iCompanyId, 0, m_objCalType);

            try
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                List<Focus.CreditManagement.DataStructs.PostInterestStruct> InterestTemp = new List<Focus.CreditManagement.DataStructs.PostInterestStruct>();

                int iCount = 0;
                foreach (Focus.CreditManagement.DataStructs.PostInterestStruct item in arrPostInterestDet)
                {
                    // InterestTemp collects the rows that are unselected and the rows that failed.
                    // It is not part of the return value.
                    if (!item.Select) { InterestTemp.Add(item); }
                    else
                    {
                        Transaction objTransaction = new Transaction();
                        // The voucher is dated today rather than on the row's due date, and
                        // iLoginId is recorded as the entering user.
                        objTransaction.Header = FillHeaderDetails(item.VoucherTypeId, (new Date().GetToday(m_objCalType).Value), iLoginId);
                        List<TransBody> objTransBody = new List<TransBody>();
                        PendingBills oPendingBillsTemp = new PendingBills { AccountType = item.AccountType, AccountId = item.AccountId, DueDate = item.DueDate, TransactionId = item.TransactionId};
                        // Only the two account ids are filled in. FillBodyDetails reads nothing
                        // else from the detail object.
                        FinanceTermsDetails objFTDTL = new FinanceTermsDetails { AdditionalChargesAccount = item.AdditionalChargeAccId, InterestAccount = item.InterestAccountId };

                        objTransBody = FillBodyDetails(item.VoucherTypeId, oPendingBillsTemp, item.InterestAmt, item.AdditionalChargesAmt, objFTDTL,iCompanyId);
                        objTransaction.BodyData = objTransBody.ToArray();
                        VoucherPostStatus ovoucherPostStatus = null;


                        // strErrorMsg is passed by reference into every post, so it ends up
                        // holding the message from the last call that set it.
                        ovoucherPostStatus = new Focus.Transactions.BL.Transactions().PostVoucher(objTransaction, iLogid, iCompanyId, iLoginId, ref strErrorMsg, false, false,0);

                        if (ovoucherPostStatus != null && ovoucherPostStatus.Posted)
                        {
                            // The Tag carries the row's YearId, so PostInterestForCustomers
                            // updates the year table the row came from.
                            lstHeaderIds.Add(new IdNamePair { ID = item.PostInterestId, Name = ovoucherPostStatus.HeaderId.ToString(), Tag = item.YearId });
                        }
                        else
                        {
                            InterestTemp.Add(item);
                            // The failed row's index is added to the caller's list. Posting goes
                            // on with the remaining rows.
                            lstFailedRows.Add(iCount);
                            strErrorMsg = ovoucherPostStatus.Messages[0].ToString();
                        }
                    }
                    // iCount is the row's position in the input array, counting unselected rows
                    // too.
                    iCount++;
                }
                return lstHeaderIds;

            }
            catch (Exception ex)
            {

                ex.Message.ToString();
                // On an exception, the pairs gathered so far are still returned. Rows that were
                // posted before the failure can therefore still be marked.
                return lstHeaderIds;
            }
        }
        #endregion
    }
}
