/*
 * Loads the saved budget rows of one revision for a subtree of the chart of accounts, and builds
 * the SQL that produces them. GetBudgetRevisionDetail first runs a recursive query that collects
 * the selected expense and revenue accounts plus all their descendants as a comma-separated id
 * list. It passes that list to GetSavedBudgetDetailsQueryByRevisionId, which reads preferences and
 * the accounting date and returns one large query joining budgets with current-year and
 * previous-year actuals. Each result row becomes a BudgetPlanningDetails, and a monthly or weekly
 * row gets its split values from one further query. Both public methods set the shared objDB field
 * for the same company, and the query builder uses the instance calendar type m_objCalType for its
 * date arithmetic.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.CoreTransaction.DataStructs;
using Focus.TranSettings.DataStructs;


namespace Focus.CoreTransaction.BL
{
	public partial class BudgetPlanning :IBudgetPlanning
	{
		#region Public method(s)
		/// <summary>
		/// Returns the list in the row order of the built query, or null if any step throws.
		/// iArrGroupId needs at least two entries when bReport is false and at least four when it
		/// is true, because indices 2 and 3 are read then. A shorter array throws inside the try
		/// and yields null.
		/// </summary>
		public List<BudgetPlanningDetails> GetBudgetRevisionDetail(int iRevisionId,bool bReport, int[] iArrGroupId,int iAccountingDate,int iBudgetTagId,int iCompanyId,bool bYear)
		{
			IDataReader dr = null;
			IDataReader budgetPlanDetailsDataReader = null;
			IDataReader dr1 = null;
			try
			{
				// iArrGroupId[0]-Expense Acc Id , iArrGroupId[1]-Revenue Acc Id 
				// iArrGroupId[2]-Expense Report Id ,iArrGroupId[3]-Revenue Report Id

				int iExpenseAccId =0,iRevenueAccId=0;

				// The report flag picks which pair of group ids defines the account subtree. The
				// same flag later selects report or non-report budget revisions in the query.
				if (!bReport)
				{
					iExpenseAccId = iArrGroupId[0];
					iRevenueAccId = iArrGroupId[1];
				}
				else
				{
					iExpenseAccId = iArrGroupId[2];
					iRevenueAccId = iArrGroupId[3];
				}

				string strCondition = string.Empty;

				// Builds the anchor filter of the recursive query. For example, expense id 10 with
				// revenue id 0 gives " and (mCore_Account.iMasterId = 10)", and ids 10 and 20 give
				// an or of both. When neither id is positive the string stays empty, so every
				// account of tree 0 whose iStatus is not 5 becomes an anchor.
				if (iExpenseAccId > 0 && iRevenueAccId <= 0)
					strCondition += string.Format(" and (mCore_Account.iMasterId = {0})", iExpenseAccId);
				else if (iExpenseAccId <= 0 && iRevenueAccId > 0)
					strCondition += string.Format(" and (mCore_Account.iMasterId = {0})", iRevenueAccId);
				else if (iExpenseAccId > 0 && iRevenueAccId > 0)
					strCondition += string.Format(" and (mCore_Account.iMasterId = {0} or mCore_Account.iMasterId = {1})", iExpenseAccId, iRevenueAccId);

				// objDB is an instance field. GetSavedBudgetDetailsQueryByRevisionId reassigns it
				// for the same company before the later commands in this method run.
				objDB = DatabaseWrapper.GetDatabase(iCompanyId);
				objDB.CreateConnection();

				StringBuilder sb = new StringBuilder();
				// The anchor part picks the filtered accounts in tree 0 whose iStatus is not 5.
				// The recursive part keeps adding accounts whose iParentId is an id already
				// collected, so the result is those accounts plus every descendant. Without an
				// anchor filter an account can appear both as an anchor and as a descendant, so
				// ids may repeat. They end up in an IN list, where repeats do not change the
				// match.
				string query = string.Format(@"
                    WITH RecursionCTE (iMasterId, iParentId, bGroup)  AS  
                    (   SELECT mCore_Account.iMasterId, isnull(mCore_AccountTreeDetails.iParentId,0) iParentId, bGroup FROM mCore_Account 
	                    inner JOIN mCore_AccountTreeDetails WITH (ReadUnCommitted) on mCore_Account.iMasterId=ISNULL(mCore_AccountTreeDetails.iMasterId,0)
                        WHERE mCore_AccountTreeDetails.iTreeId = 0 and iStatus <> 5 {0}
                        UNION ALL  
                        SELECT R1.iMasterId, R1.iParentId, R1.bGroup
                        FROM (SELECT mCore_Account.iMasterId, isnull(mCore_AccountTreeDetails.iParentId,0) iParentId, bGroup FROM mCore_Account 
	                    inner JOIN mCore_AccountTreeDetails WITH (ReadUnCommitted) on mCore_Account.iMasterId=ISNULL(mCore_AccountTreeDetails.iMasterId,0)
                        WHERE mCore_AccountTreeDetails.iTreeId = 0 and iStatus <> 5 and mCore_Account.iMasterId <> 0) R1 
                        JOIN RecursionCTE AS R2 ON R1.iParentId = R2.iMasterId
                    )SELECT iMasterId  FROM RecursionCTE WHERE iMasterId > 0 Order By iMasterId", strCondition);


				DbCommand cmd = objDB.GetSqlStringCommand(query);
				// A CommandTimeout of zero makes the command wait without a time limit.
				cmd.CommandTimeout = 0;
				dr = objDB.ExecuteReader(cmd);

				// Collects the ids as text, each followed by a comma.
				while (dr.Read())
				{
					sb.Append(dr[0].ToString());
					sb.Append(",");
				}

				// Drops the trailing comma: ids 5 and 7 give "5,7," of length 4, and Substring(0,
				// 3) yields "5,7". If the query returned no rows the builder is empty, so
				// Substring gets a length of -1 and throws, and the catch returns null.
				string strAccountId = sb.ToString().Substring(0, sb.Length - 1);
				dr.Close();
				// The report flag is passed as 1 or 0, and the builder writes it into the bReport
				// comparison against budget revisions.
				string strBudgetDetailsByRevisionIdQuery = GetSavedBudgetDetailsQueryByRevisionId(strAccountId, iRevisionId,iCompanyId,Convert.ToInt16(bReport==true?1:0),iBudgetTagId,bYear);

				cmd = objDB.GetSqlStringCommand(strBudgetDetailsByRevisionIdQuery);
				cmd.CommandTimeout = 0;
				// This reader stays open while the loop below opens another reader for each
				// monthly or weekly row on the same objDB.
				budgetPlanDetailsDataReader = objDB.ExecuteReader(cmd);
				List<BudgetPlanningDetails> lstBudgetDetails = new List<BudgetPlanningDetails>();
				while (budgetPlanDetailsDataReader.Read())
				{
					BudgetPlanningDetails objdetails = new BudgetPlanningDetails();
					objdetails.BudgetPlanDetailsId = Convert.ToInt32(budgetPlanDetailsDataReader["BDetailsId"]);
					objdetails.RevisionId = Convert.ToInt32(budgetPlanDetailsDataReader["iRevisionId"]);
					objdetails.MasterId = Convert.ToInt32(budgetPlanDetailsDataReader["iMasterId"]);
					objdetails.ParentId = Convert.ToInt32(budgetPlanDetailsDataReader["iParentId"]);
					objdetails.Account = Convert.ToString(budgetPlanDetailsDataReader["Account"]);
					objdetails.AccountTypeId = Convert.ToInt32(budgetPlanDetailsDataReader["iAccountTypeId"]);
					// The iType column holds the text label made by the query's CASE. A null or 0
					// type becomes Yearly, 1 becomes Monthly and anything else becomes Weekly, so
					// the comparisons below match those exact strings.
					objdetails.SplitType =  Convert.ToString(budgetPlanDetailsDataReader["iType"]);
					objdetails.IsGroup = Convert.ToBoolean(budgetPlanDetailsDataReader["bGroup"]);
					objdetails.LastYearActualValue = Convert.ToDecimal(budgetPlanDetailsDataReader["LastYearActualQty"]);
					objdetails.LastYearBudgetValue = Convert.ToDecimal(budgetPlanDetailsDataReader["LastYearBudgetQty"]);
					objdetails.ThisYearActualValue = Convert.ToDecimal(budgetPlanDetailsDataReader["ThisYearActualQty"]);
					objdetails.ThisYearBudgetValue = Convert.ToDecimal(budgetPlanDetailsDataReader["ThisYearBudgetQty"]);
					objdetails.Value = Convert.ToDecimal(budgetPlanDetailsDataReader["Value"]);
					objdetails.Level =  Convert.ToInt32(budgetPlanDetailsDataReader["iLevel"]);
					
					List<decimal> objSplitValue = new List<decimal>();
					List<int> objBudgetDate = new List<int>();
					// An account with no saved budget row gets 0 from IsNull in the query and
					// keeps empty split arrays.
					if (objdetails.BudgetPlanDetailsId > 0)
					{
						string strSplitDetailQuery = string.Empty;

						// Monthly and weekly splits are kept in separate tables keyed by the
						// details id. Each row read adds one value and its budget date at the same
						// index, so SplitValue and BudgetDate stay parallel.
						if (objdetails.SplitType == "Monthly")
						{
							strSplitDetailQuery = string.Format(@"select iBPDetailsId,mValue,iBudgetDate from tCore_BPMonthlyDetails 
				                                                    where iBPDetailsId = {0}", objdetails.BudgetPlanDetailsId);
						}
						else if (objdetails.SplitType == "Weekly")
						{
							strSplitDetailQuery = string.Format(@"select iBPDetailsId,mValue,iBudgetDate from tCore_BPWeeklyDetails 
				                                                    where iBPDetailsId = {0}", objdetails.BudgetPlanDetailsId);
						}
						else if (objdetails.SplitType == "Yearly")
						{
							// A yearly budget has no split table, so no query runs and the arrays
							// stay empty.
							strSplitDetailQuery = string.Empty;
						}

						if (strSplitDetailQuery != string.Empty)
						{
							cmd = objDB.GetSqlStringCommand(strSplitDetailQuery);
							// This command keeps the provider's default timeout, unlike the two
							// main queries. Its reader is closed before the next outer row, so
							// only one split reader is open at a time.
							dr1 = objDB.ExecuteReader(cmd);
							while (dr1.Read())
							{
								decimal mvalue;
								mvalue = 0;
								int budgetDate = 0;
								mvalue = Convert.ToDecimal(dr1["mValue"]);
								budgetDate = Convert.ToInt32(dr1["iBudgetDate"]);
								objSplitValue.Add(mvalue);
								objBudgetDate.Add(budgetDate);
							}
							dr1.Close();
						}

					}
					// The arrays are assigned even when empty, so callers get zero-length arrays
					// rather than null for yearly or unsaved rows.
					objdetails.SplitValue = objSplitValue.ToArray() ;
					objdetails.BudgetDate = objBudgetDate.ToArray();

					lstBudgetDetails.Add(objdetails);
				}

				budgetPlanDetailsDataReader.Close();
				// On an exception the catch returns null and the finally block closes any reader
				// that is still open.
				cmd.Connection.Close();
				return lstBudgetDetails;

			}
			catch (Exception)
			{
				// Any failure, including a database error or the empty-id case above, reaches the
				// caller only as null. Callers must therefore tell null apart from an empty list.
				return null;
			}
			finally
			{
				// Readers are closed innermost first. The IsClosed checks skip readers already
				// closed on the normal path.
				if (dr1 != null && !dr1.IsClosed)
					dr1.Close();
				if (budgetPlanDetailsDataReader != null && !budgetPlanDetailsDataReader.IsClosed)
					budgetPlanDetailsDataReader.Close();
				if (dr != null && !dr.IsClosed)
					dr.Close();
			}
		}

		/// <summary>
		/// Returns SQL text only: it runs scalar lookups to shape the query but does not run the
		/// final query itself. Values are placed by string.Format, so strAccountId is first reduced
		/// to digits, commas and minus signs. Year-specific tables are named by suffixing the year
		/// id, so year id 3 uses tCore_Data_3 and tCore_Data_2 for the previous year.
		/// </summary>
		public string GetSavedBudgetDetailsQueryByRevisionId(string strAccountId, int iRevisionId,int iCompanyId,short iReportType,int iBudgetTagId,bool bYear)
		{
			strAccountId = SanitizeIdList(strAccountId);
			objDB = DatabaseWrapper.GetDatabase(iCompanyId);

			// The year id is the table suffix for this year's data, and minus one it is the suffix
			// for the previous year. A value of 0 or less leaves out every previous-year part of
			// the query.
			short iYearId = FConvert.GetYearId(iCompanyId);
			
			StringBuilder sbdata = new StringBuilder();
			int iDocBookId, iFATag, iINVTag;
			// Reads the Budgets DOCBOOK preference value. It is compared below with the accounting
			// and inventory tag preferences to decide how transactions are filtered by budget tag.
			string strQuery = string.Format(@"select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.BUDGETS), Convert.ToInt32(Budgets.DOCBOOK));

			iDocBookId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQuery));


			strQuery = string.Format(@"select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.TAGS), Convert.ToInt32(Tags.ACCOUNTING));
			iFATag = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQuery));

			// The company's accounting date for this year id anchors the date range of the
			// actuals.
			strQuery = string.Format(@"select iAccountingDate  from tCore_Company_Details with (readuncommitted) where iYearId= {0} ;", iYearId);
			int iAccrountingDate = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQuery));
			int iStartDate = 0;
			int iEndDate = 0;
			
			// With bYear, the range is the year after the accounting date: it starts one year
			// after the accounting date and ends one year after that minus a day. Without bYear,
			// the range starts on the accounting date itself. For example, an accounting date D
			// gives D+1 year through D+2 years−1 day with bYear, and D through D+1 year−1 day
			// without it.
			if (bYear == true)
			{
				Date objLastYearDate = new Date(iAccrountingDate, this.m_objCalType) ;
				 Date objStartDate =objLastYearDate.Add(1, DateAdd.Year);
				Date objEndDate =objStartDate.Add(1, DateAdd.Year).Add(-1,DateAdd.Day);
				iStartDate = Date.DateToInt((DateTime)objStartDate);
				iEndDate = Date.DateToInt((DateTime)objEndDate);
			}
			else
			{
				iStartDate = iAccrountingDate;
				Date objEndDate =new Date(iAccrountingDate, this.m_objCalType);
				iEndDate = Date.DateToInt((DateTime)objEndDate.Add(1, DateAdd.Year).Add(-1, DateAdd.Day));
			}
			
			string strBudgetFilter = "";
			string strTagFilter = "";
			string strLastYearTagFilter = "";

			// When the preference points at the accounting tag, transactions are filtered by their
			// own iFaTag column inside a subquery on tCore_Data. The inventory tag uses iInvTag
			// the same way. Any other tag needs a join to tCore_Data_Tags on the column named iTag
			// followed by the preference value.
			if (iDocBookId == iFATag)
			{
				if (iBudgetTagId > 0)
				{
					// A tag id of 0 or less adds no filter, so actuals from all tags are counted.
					strTagFilter = string.Format(@" where iFaTag=case {0} when -1 then 0 else {0} end  ",iBudgetTagId);
				}
				// Builds the actual-amount column and the FROM part of the inner query. For each
				// transaction line matched to the account by iBookNo or iCode, it adds mAmount1
				// when the line's iCode is the budget account and mAmount2 otherwise, then takes
				// the absolute value of the sum. The header join supplies bSuspended and iDate,
				// which the WHERE clause added below tests.
				strBudgetFilter = string.Format(@" abs(IsNull(sum(case when Budget.AccountId  = tCore_Data_{0}.iCode
                                                                                     then isnull(mAmount1, 0)  
                                                                                else isnull(mAmount2, 0) end),0)) As ThisYearActualQty
                                                       From mCore_Account left outer join 
                                                       (Select * from tCore_Data_{0} {2}) tCore_Data_{0} on 
                                                       (mCore_Account.iMasterId =tCore_Data_{0}.iBookNo or mCore_Account.iMasterId=tCore_Data_{0}.iCode) left outer join 
                                                       dbo.tCore_Header_{0} on dbo.tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId", iYearId, iBudgetTagId, strTagFilter);
				// The previous-year text differs only in the table suffix iYearId - 1. It keeps
				// the alias ThisYearActualQty because the outer query reads it as
				// LastYear.ThisYearActualQty.
				if (iYearId > 0)
				{
					strLastYearTagFilter = string.Format(@" abs(IsNull(sum(case when Budget.AccountId  = tCore_Data_{0}.iCode
                                                                                     then isnull(mAmount1, 0)  
                                                                                else isnull(mAmount2, 0) end),0)) As ThisYearActualQty
                                                       From mCore_Account left outer join 
                                                       (Select * from tCore_Data_{0} {2}) tCore_Data_{0} on 
                                                       (mCore_Account.iMasterId =tCore_Data_{0}.iBookNo or mCore_Account.iMasterId=tCore_Data_{0}.iCode) left outer join 
                                                       dbo.tCore_Header_{0} on dbo.tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId", iYearId - 1, iBudgetTagId, strTagFilter);
				}
			}
			else
			{
				// The inventory tag preference is read only when the budget preference is not the
				// accounting tag.
				strQuery = string.Format(@"select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.TAGS), Convert.ToInt32(Tags.INVENTORY));
				iINVTag = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQuery));
				if (iINVTag == iDocBookId)
				{
					if (iBudgetTagId > 0)
					{
						strTagFilter = string.Format(@" where iInvTag=case {0} when -1 then 0 else {0} end  ", iBudgetTagId);
					}
					strBudgetFilter = string.Format(@" abs(IsNull(sum(case when Budget.AccountId  = tCore_Data_{0}.iCode
                                                                                     then isnull(mAmount1, 0)  
                                                                                else isnull(mAmount2, 0) end),0)) As ThisYearActualQty
                                                       From mCore_Account left outer join 
                                                       (Select * from tCore_Data_{0} {2}) tCore_Data_{0} on 
                                                       (mCore_Account.iMasterId =tCore_Data_{0}.iBookNo or mCore_Account.iMasterId=tCore_Data_{0}.iCode) left outer join 
                                                       dbo.tCore_Header_{0} on dbo.tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId", iYearId, iBudgetTagId, strTagFilter);
					if (iYearId > 0)
					{
						strLastYearTagFilter = string.Format(@" abs(IsNull(sum(case when Budget.AccountId  = tCore_Data_{0}.iCode
                                                                                     then isnull(mAmount1, 0)  
                                                                                else isnull(mAmount2, 0) end),0)) As ThisYearActualQty
                                                       From mCore_Account left outer join 
                                                       (Select * from tCore_Data_{0} {2}) tCore_Data_{0} on 
                                                       (mCore_Account.iMasterId =tCore_Data_{0}.iBookNo or mCore_Account.iMasterId=tCore_Data_{0}.iCode) left outer join 
                                                       dbo.tCore_Header_{0} on dbo.tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId", iYearId - 1, iBudgetTagId, strTagFilter);
					}
				}
				else
				{
					if (iBudgetTagId > 0)
					{

						// Here the tag filter is an inner join placed after the header join, so
						// only lines whose tag row holds the budget tag id take part.
						strTagFilter = string.Format(@" Inner Join tCore_Data_Tags_{0} on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId 
                                                        and tCore_Data_Tags_{0}.iTag{2} =case {1} when -1 then 0 else {1} end ", iYearId, iBudgetTagId, iDocBookId);
					}
					strBudgetFilter = string.Format(@" abs(IsNull(sum(case when Budget.AccountId  = tCore_Data_{0}.iCode
                                                                                     then isnull(mAmount1, 0)  
                                                                                else isnull(mAmount2, 0) end),0)) As ThisYearActualQty
                                                       From mCore_Account left outer join 
                                                       tCore_Data_{0} on 
                                                       (mCore_Account.iMasterId =tCore_Data_{0}.iBookNo or mCore_Account.iMasterId=tCore_Data_{0}.iCode) left outer join 
                                                       dbo.tCore_Header_{0} on dbo.tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId {2}", iYearId, iBudgetTagId, strTagFilter);
					if (iYearId > 0)
					{
						// The filter is rebuilt because the tags table name carries the year
						// suffix, which differs for the previous year.
						strTagFilter = "";
						if (iBudgetTagId > 0)
						{
							strTagFilter = string.Format(@" Inner Join tCore_Data_Tags_{0} on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId 
                                                                 and tCore_Data_Tags_{0}.iTag{2}=case {1} when -1 then 0 else {1} end ", iYearId - 1, iBudgetTagId, iDocBookId);
						}
						strLastYearTagFilter = string.Format(@" abs(IsNull(sum(case when Budget.AccountId  = tCore_Data_{0}.iCode
                                                                                     then isnull(mAmount1, 0)  
                                                                                else isnull(mAmount2, 0) end),0)) As ThisYearActualQty
                                                       From mCore_Account left outer join 
                                                       tCore_Data_{0} on 
                                                       (mCore_Account.iMasterId =tCore_Data_{0}.iBookNo or mCore_Account.iMasterId=tCore_Data_{0}.iCode) left outer join 
                                                       dbo.tCore_Header_{0} on dbo.tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId {2}", iYearId - 1, iBudgetTagId, strTagFilter);
					}
				}
			}

			// The outer select gives rows for each account in the list, with the saved budget row
			// of the requested revision if there is one. Each row carries its value, the split
			// type label, the tree level and the current-year and previous-year figures. Missing
			// budget rows give 0 ids and values through IsNull.
			sbdata.Append(string.Format(@" Select IsNull(tCore_BPTypeDetails.iBPDetailsId,0) As BDetailsId,vmCore_Account.iMasterId,vmCore_Account.bGroup,
                                                      IsNull(vmCore_Account.iParentId,0) iParentId,vmCore_Account.sName+'( '+ vmCore_Account.sCode +' )' As Account,IsNull(tCore_BPTypeDetails.iRevisionId,0) iRevisionId,
                                                      (Isnull(tCore_BPTypeDetails.mBudgetValue,0)) Value,", new object[0]));
			// Without a previous year, the previous-year columns are constant zeros, so the column
			// list read by GetBudgetRevisionDetail stays the same.
			if (iYearId > 0)
			{
				// The previous-year actual is summed in the outer group while its budget value is
				// grouped. This is why LastYear.ThisYearBudgetQty is added to the GROUP BY at the
				// end.
				sbdata.Append(string.Format(@" iSNULL(LastYear.ThisYearBudgetQty,0) As LastYearBudgetQty,Sum(Isnull(LastYear.ThisYearActualQty,0))As LastYearActualQty,", new object[0]));
			}
			else
			{
				sbdata.Append(string.Format(@" 0 As LastYearBudgetQty,0 As LastYearActualQty,", new object[0]));
			}
			// Actuals are counted only from headers that are not suspended, with iAuthStatus 1 and
			// iDate between iStartDate and iEndDate. Because CurrentYear groups with ALL, accounts
			// with no matching transactions keep their row in CurrentYear, with zero actuals.
			sbdata.Append(string.Format(@" IsNull(CurrentYear.ThisYearBudgetQty,0) As ThisYearBudgetQty,Isnull(CurrentYear.ThisYearActualQty,0) ThisYearActualQty,
                                                           Case When Isnull(tCore_BPTypeDetails.iType,0) =0 then 'Yearly' When Isnull(tCore_BPTypeDetails.iType,0) =1 then 'Monthly' else 'Weekly' end iType,iAccountTypeId, GetSequence.iLevel 
                                                     From  vmCore_Account left outer join 
                                                           ( Select mCore_Account.iMasterId AccountId,Isnull(ThisYearBudgetQty,0) ThisYearBudgetQty,
                                                           Isnull(BPDetailsId,0) BPDetailsId,Isnull(RevisionId,0)RevisionId,Isnull(TypeId,0) TypeId,Isnull(BudgetPlanId,0) BudgetPlanId,
                                                           {6}  left join
                                                            (
                                                            Select Isnull(tCore_BPTypeDetails.iAccountId,0) As  AccountId,Isnull(tCore_BPTypeDetails.mBudgetValue,0) As ThisYearBudgetQty,
                                                                   tCore_BPTypeDetails.iBPDetailsId BPDetailsId,dbo.tCore_BPTypeDetails.iRevisionId RevisionId, dbo.tCore_BPTypeDetails.iType TypeId,
                                                                   dbo.tCore_BudgetRevision.iBudgetPlanId BudgetPlanId,0 As ThisYearActualQty
                                                            from   tCore_BudgetRevision inner join 
                                                                   tCore_BPTypeDetails on tCore_BPTypeDetails.iRevisionId =tCore_BudgetRevision.iRevisionId        
                                                            Where  dbo.tCore_BudgetRevision.bActive =1 and dbo.tCore_BudgetRevision.iYearId={2} and bReport={4} and tCore_BudgetRevision.iBudgetTagId={5}     
                                                            ) Budget on mCore_Account.iMasterId= Budget.AccountId  
                                                            where mCore_Account.iMasterId >0 and mCore_Account.iMasterId in ({0}) 
                                                            and tCore_Header_{2}.bSuspended = 0 and tCore_Data_{2}.iAuthStatus = 1  and tCore_Header_{2}.iDate between {7} and {8}
                                                            Group By ALL mCore_Account.iMasterId,BPDetailsId,RevisionId,TypeId,BudgetPlanId,ThisYearBudgetQty
                                                          )CurrentYear on vmCore_Account.iMasterId =CurrentYear.AccountId left outer join ", new object[]
			{
				strAccountId,
				iRevisionId,
				iYearId,
				iYearId-1,
				(int)iReportType,
				iBudgetTagId,
				strBudgetFilter,
				iStartDate,
				iEndDate
			}));
			if (iYearId > 0)
			{
				// The previous-year block uses the date range one year before the current-year
				// block.
				Date objStart = new Date(iStartDate, this.m_objCalType);
				// For a start date S, the previous-year range runs from S−1 year to S−1 day, so it
				// ends the day before the current range begins.
				int iLastYearStartDate = Date.DateToInt((DateTime)objStart.Add(-1, DateAdd.Year));
				int iLastYearEndDate = Date.DateToInt((DateTime)objStart.Add(-1, DateAdd.Day));
				// Has the same shape as CurrentYear but uses the previous-year tables and budget
				// revisions ({3}). It is not limited to the account list; the outer WHERE on
				// vmCore_Account applies that limit.
				sbdata.Append(string.Format(@" (Select mCore_Account.iMasterId AccountId,Isnull(ThisYearBudgetQty,0) ThisYearBudgetQty,
                                                           Isnull(BPDetailsId,0) BPDetailsId,Isnull(RevisionId,0)RevisionId,Isnull(TypeId,0) TypeId,Isnull(BudgetPlanId,0) BudgetPlanId,
                                                           {6}  left join
                                                            (
                                                            Select Isnull(tCore_BPTypeDetails.iAccountId,0) As  AccountId,Isnull(tCore_BPTypeDetails.mBudgetValue,0) As ThisYearBudgetQty,
                                                                   tCore_BPTypeDetails.iBPDetailsId BPDetailsId,dbo.tCore_BPTypeDetails.iRevisionId RevisionId, dbo.tCore_BPTypeDetails.iType TypeId,
                                                                   dbo.tCore_BudgetRevision.iBudgetPlanId BudgetPlanId,0 As ThisYearActualQty
                                                            from   tCore_BudgetRevision inner join 
                                                                   tCore_BPTypeDetails on tCore_BPTypeDetails.iRevisionId =tCore_BudgetRevision.iRevisionId        
                                                            Where  dbo.tCore_BudgetRevision.bActive =1 and dbo.tCore_BudgetRevision.iYearId={3} and bReport={4} and tCore_BudgetRevision.iBudgetTagId={5}        
                                                            ) Budget on mCore_Account.iMasterId= Budget.AccountId  
                                                            where mCore_Account.iMasterId >0 
                                                            and tCore_Header_{3}.bSuspended = 0 and tCore_Data_{3}.iAuthStatus = 1 and tCore_Header_{3}.iDate between {7} and {8}
                                                            Group By ALL mCore_Account.iMasterId,BPDetailsId,RevisionId,TypeId,BudgetPlanId,ThisYearBudgetQty
                                                          )LastYear on vmCore_Account.iMasterId =LastYear.AccountId left outer join", new object[]
				{
					strAccountId,
					iRevisionId,
					iYearId,
					iYearId-1,
					(int)iReportType,
					iBudgetTagId,
					strLastYearTagFilter,
					iLastYearStartDate,
					iLastYearEndDate
				}));
			}

			// Budget rows are limited to the requested revision or to rows with no revision (null
			// or 0). The inner join to fCore_GetAccountTreeSequence(0,0) supplies iSeq and iLevel,
			// so an account missing from that sequence drops out of the result. Repeated rows from
			// the monthly join collapse in the GROUP BY, which lists the non-aggregated columns of
			// the select.
			sbdata.Append(string.Format(@" (select * from tCore_BPTypeDetails where  IsNull(tCore_BPTypeDetails.iRevisionId,0) in (0,{1}))  as tCore_BPTypeDetails 
                                                           on tCore_BPTypeDetails.iAccountId =vmCore_Account.iMasterId Join
                                                           dbo.fCore_GetAccountTreeSequence(0,0) GetSequence on vmCore_Account.iMasterId = GetSequence.iMasterId
                                                           left join tCore_BPMonthlyDetails on tCore_BPTypeDetails.iBPDetailsId =tCore_BPMonthlyDetails.iBPDetailsId 
                                                   where  iTreeId=0 and vmCore_Account.iMasterId in ({0}) 
                                                   Group by IsNull(tCore_BPTypeDetails.iBPDetailsId,0) ,vmCore_Account.iMasterId,IsNull(vmCore_Account.iParentId,0),vmCore_Account.sName, vmCore_Account.sCode, vmCore_Account.bGroup ,
                                                            IsNull(tCore_BPTypeDetails.iRevisionId,0),iAccountTypeId,
                                                            (Isnull(tCore_BPTypeDetails.mBudgetValue,0)),tCore_BPTypeDetails.iType,CurrentYear.ThisYearActualQty,CurrentYear.ThisYearBudgetQty,iSeq, GetSequence.iLevel ", new object[]
			{
				strAccountId,
				iRevisionId,
				iYearId,
				iYearId-1
			}));
			// LastYear is in the FROM part only when the year id is positive, so its column may be
			// grouped only then.
			if (iYearId > 0)
			{
				sbdata.Append(string.Format(@",LastYear.ThisYearBudgetQty", new object[0]));
			}
			// Orders by tree sequence, then group flag, then level descending. The caller keeps
			// this order when it fills its list.
			sbdata.Append(string.Format(@" order by  iSeq, vmCore_Account.bGroup , GetSequence.iLevel desc", new object[0]));

			return sbdata.ToString();
		}
		#endregion

		#region Private method(s)
		/// <summary>
		/// Keeps only digits, commas and minus signs, so the id list can be placed straight into an
		/// IN clause. For example, "12, 15;x" becomes "12,15". Null or empty input is returned
		/// unchanged.
		/// </summary>
		private static string SanitizeIdList(string strIds)
		{
			if (string.IsNullOrEmpty(strIds))
				return strIds;
			StringBuilder sbIds = new StringBuilder();
			foreach (char c in strIds)
			{
				if (char.IsDigit(c) || c == ',' || c == '-')
					sbIds.Append(c);
			}
			return sbIds.ToString();
		}
		#endregion
	}
}
