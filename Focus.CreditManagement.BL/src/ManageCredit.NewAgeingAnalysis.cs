/*
 * Runs one of four ageing queries for a single account, chosen by AgeingType, and turns the two
 * result rows into AgeingAnalysisDynamic objects that each hold headers, a due row and an overdue
 * row. GetNewAgeingAnalysis first writes a security-log entry. It then opens or reuses the shared
 * objDB, formats the account id into the SQL batch and reads the rows. Column names from the first
 * row are normalised so that base and local labels match the transaction ones, and the values are
 * cut into nine-column slices per currency. The only class state it reads besides objDB is the
 * m_objCalType member, which is passed to the log call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using System.Data.SqlClient;
using Focus.Common.DataStructs;
using Focus.CreditManagement.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Transactions.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Common;
using Focus.Common.BL;
using Focus.Transactions.BL;
using Focus.TranSettings.DataStructs;
using System.ServiceModel;
using Focus.Synchronization.DataStructs;
using Focus.TranSettings.BL;
using Focus.DatabaseFactory;
using Focus.CoreTransaction.DataStructs;
using Focus.Masters.BL;

namespace Focus.CreditManagement.BL
{
    public partial class ManageCredit : IManageCredit
    {
        /// <summary>
        /// Method to Get to Get New Ageing Analysis For a Ledger
        /// </summary>
        /// <param name="iAccountId">Account Id</param>
        /// <returns>Ageing Analysis Data Structure List</returns>
        public List<AgeingAnalysisDynamic> GetNewAgeingAnalysis(int iAccountId, int LogId, ActionSource ActionSrc, byte AgeingType, int iCompanyId, ref string strErrorMessage)
        {
            // The review is logged before the query runs and outside the try block. An exception
            // from UpdateLog reaches the caller instead of becoming a null result. The return
            // value in success is not checked.
            SecurityLog oSecurityLog= new SecurityLog();
            // Utilities is used here only for UpdateLog. A new instance is made on every call and
            // is not kept after the method returns.
            Utilities oUtilities = new Utilities();
            // Every call is filed under the same module value, whatever AgeingType is requested.
            oSecurityLog.ModuleId = MenuTypes.CreditManagemet;
            // ScreenId is the fixed value 2 for every ageing request. It does not change with
            // AgeingType, so entries for the four query kinds cannot be told apart by screen.
            oSecurityLog.ScreenId = 2;
            // RecordId is the same iAccountId that is formatted into @CustomerId below, so the log
            // entry and the query always name the same account.
            oSecurityLog.RecordId = iAccountId;
            // Source is copied from the caller unchanged and is not validated or defaulted here.
            oSecurityLog.Source = ActionSrc;
            // LogId also comes straight from the caller. No check is made that it is nonzero.
            oSecurityLog.LogId = LogId;
            // ActionType and ActionId are constants, so every call writes the same kind of entry.
            // Only RecordId, Source and LogId vary between calls.
            oSecurityLog.ActionType = AuditActionType.Save;
            // The reviewed action is recorded before any data is read, so the entry exists even
            // when the query below fails and the method returns null.
            oSecurityLog.ActionId = LogActions.AccountWiseOutstandingsReviewed;
            // UpdateLog receives iCompanyId, the literal 0 and the class member m_objCalType, in
            // that order. It runs before the try, so it runs exactly once per call, even for an
            // AgeingType that no query branch handles and for an account with no entries.
            int success = oUtilities.UpdateLog(oSecurityLog, iCompanyId, 0, m_objCalType);
            // Everything from opening the database to slicing the result rows sits inside this
            // try. Any exception, whether from the connection, the SQL text, the reader or an
            // index into lstFields, ends in the single catch. The caller therefore sees the same
            // null for a database error as for a result with too few rows.
            try
            {
                // objDB is created once, for the company passed on first use. Later calls reuse it
                // whatever iCompanyId they pass.
                if (objDB == null)
                    objDB = DatabaseWrapper.GetDatabase(iCompanyId);

                // sqlCmdText holds a whole T-SQL batch rather than a single statement. It declares
                // @CustomerId from the formatted account id, an integer current date and two bit
                // flags, then runs one SELECT built from two halves joined by UNION ALL. Each half
                // groups reference rows per account and reference in an inner query. It then sums
                // those per-reference nets into five age buckets and four totals. The first bucket
                // takes every day difference up to 30, including negative ones. Because the flags
                // are declared as constants, every CASE on them resolves the same way for all rows
                // of one query.
                string sqlCmdText = string.Empty;
                // AgeingType selects the query: 2 is local, 1 is base, 0 is transaction and 3 is
                // all three together. The branches set the same variable independently, so at most
                // one applies. For any other value sqlCmdText stays empty.
                if (AgeingType == 2)
                    sqlCmdText = string.Format(@"
                                                    --local
	                                                declare @CustomerId int = {0}
		                                                declare @Currentdate int = dbo.DateToInt(getdate())
	                                                declare @bIncludePDC bit = 1
	                                                declare @bReceivables bit = 1

	
	                                                Select abs(SUM( CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Currentdate)) <= 30 THEN 
		                                                case when @bIncludePDC=1 then 
			                                                case when @bReceivables=1 then 
				                                                case when WithPDCLocalAdj <0 then WithPDCLocalAdj else 0 end 
			                                                else 
				                                                case when WithPDCLocalAdj >0 then WithPDCLocalAdj else 0 end  
			                                                end 
		                                                else
			                                                case when @bReceivables=1 then 
				                                                case when WithOutPDCLocalAdj <0 then WithOutPDCLocalAdj else 0 end 
			                                                else 
				                                                case when WithOutPDCLocalAdj >0 then WithOutPDCLocalAdj else 0 end  
			                                                end
		                                                end		
	                                                ELSE 0 END)) [0-30 Days In Local]
	                                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Currentdate)) > 30 AND 
	                                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Currentdate)) <= 60 THEN 
		                                                case when @bIncludePDC=1 then 
			                                                case when @bReceivables=1 then 
				                                                case when WithPDCLocalAdj <0 then WithPDCLocalAdj else 0 end 
			                                                else 
				                                                case when WithPDCLocalAdj >0 then WithPDCLocalAdj else 0 end  
			                                                end 
		                                                else
			                                                case when @bReceivables=1 then 
				                                                case when WithOutPDCLocalAdj <0 then WithOutPDCLocalAdj else 0 end 
			                                                else 
				                                                case when WithOutPDCLocalAdj >0 then WithOutPDCLocalAdj else 0 end  
			                                                end
		                                                end		
	                                                ELSE 0 END))[30-60 Days In Local]
	                                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Currentdate)) > 60 AND 
	                                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Currentdate)) <= 180 THEN 
		                                                case when @bIncludePDC=1 then 
			                                                case when @bReceivables=1 then 
				                                                case when WithPDCLocalAdj <0 then WithPDCLocalAdj else 0 end 
			                                                else 
				                                                case when WithPDCLocalAdj >0 then WithPDCLocalAdj else 0 end  
			                                                end 
		                                                else
			                                                case when @bReceivables=1 then 
				                                                case when WithOutPDCLocalAdj <0 then WithOutPDCLocalAdj else 0 end 
			                                                else 
				                                                case when WithOutPDCLocalAdj >0 then WithOutPDCLocalAdj else 0 end  
			                                                end
		                                                end		
	                                                ELSE 0 END))[60-180 Days In Local]
	                                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Currentdate)) > 180 AND 
	                                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Currentdate)) <= 360 THEN 
		                                                case when @bIncludePDC=1 then 
			                                                case when @bReceivables=1 then 
				                                                case when WithPDCLocalAdj <0 then WithPDCLocalAdj else 0 end 
			                                                else 
				                                                case when WithPDCLocalAdj >0 then WithPDCLocalAdj else 0 end  
			                                                end 
		                                                else
			                                                case when @bReceivables=1 then 
				                                                case when WithOutPDCLocalAdj <0 then WithOutPDCLocalAdj else 0 end 
			                                                else 
				                                                case when WithOutPDCLocalAdj >0 then WithOutPDCLocalAdj else 0 end  
			                                                end
		                                                end		
	                                                ELSE 0 END))[180-360 Days In Local]
	                                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Currentdate)) > 360 THEN 
		                                                case when @bIncludePDC=1 then 
			                                                case when @bReceivables=1 then 
				                                                case when WithPDCLocalAdj <0 then WithPDCLocalAdj else 0 end 
			                                                else 
				                                                case when WithPDCLocalAdj >0 then WithPDCLocalAdj else 0 end  
			                                                end 
		                                                else
			                                                case when @bReceivables=1 then 
				                                                case when WithOutPDCLocalAdj <0 then WithOutPDCLocalAdj else 0 end 
			                                                else 
				                                                case when WithOutPDCLocalAdj >0 then WithOutPDCLocalAdj else 0 end  
			                                                end
		                                                end		 
	                                                ELSE 0 END))[>360 Days In Local]
	                                                ,abs(SUM(WithOutPDCLocalAdj ))[Ledger Local Balance]
	                                                , abs(Sum(OnlyPDCLocalAmount)) PDCLocalAmount
	                                                ,	abs(sum(case when @bIncludePDC=1 then 
		                                                case when @bReceivables=1 then 
				                                                case when iRefType=0 and WithPDCLocalAdj >0 then WithPDCLocalAdj else 0 end 
			                                                else 
				                                                case when iRefType=0 and WithPDCLocalAdj <0 then WithPDCLocalAdj else 0 end  
			                                                end 
		                                                else
			                                                case when @bReceivables=1 then 
				                                                case when iRefType=0 and WithOutPDCLocalAdj >0 then WithOutPDCLocalAdj else 0 end 
			                                                else 
				                                                case when iRefType=0 and WithOutPDCLocalAdj <0 then WithOutPDCLocalAdj else 0 end  
			                                                end
		                                                end)		) UnadjsutedLocalAmount

	                                                ,abs(SUM(case when @bIncludePDC=1 then WithOutPDCLocalAdj +OnlyPDCLocalAmount else WithOutPDCLocalAdj end) )[Balance Local Amount]	
	                                                from (
	                                                Select tCore_Refrn_0.iRef,SUM(case when iRefType <= 1 THEN tCore_Refrn_0.iDueDate ELSE 0 END) iDueDate,
	                                                tCore_Refrn_0.iCode,  sum(case when iRefType <= 1 THEN tCore_Refrn_0.iRefType ELSE 0 END)iRefType,
	                                                SUM(case when iRefType <= 1 THEN tCore_Header_0.iVoucherType& 0xff00 ELSE 0 END) iVoucherType,
	                                                -- Transaction Amount
	                                                sum(case when iRefType <= 1 THEN mAmount else 0 end) as NewRefAmt,
	                                                sum(mAmount) as InvAmt,
	                                                sum(mAmount) as WithPDCAdj,
	                                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then mAmount else 0 end) WithOutPDCAdj,
	                                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then mAmount else 0 end) WithOutPDCAdjAgainstRef,
	                                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then mAmount else 0 end) OnlyPDCAdjAgainstRef,
	                                                sum(case when iRefType=2 then mAmount else 0 end) TotalAdjAgainstRef,
	                                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then mAmount else 0 end) OnlyPDCAmount,

	                                                --Base Amount
	                                                sum(case when iRefType <= 1 THEN (case when mBaseAmount<0 then
							                                                (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
							                                                else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) as NewRefBaseAmt,
	                                                sum((case when mBaseAmount<0 then
							                                                (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
							                                                else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end)) as InvBaseAmt,
	                                                sum((case when mBaseAmount<0 then
							                                                (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
							                                                else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end)) as WithPDCBaseAdj,
	                                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then (case when mBaseAmount<0 then
							                                                (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
							                                                else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) WithOutPDCBaseAdj,
	                                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then (case when mBaseAmount<0 then
							                                                (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
							                                                else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) WithOutPDCAdjBaseAgainstRef,
	                                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then (case when mBaseAmount<0 then
							                                                (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
							                                                else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) OnlyPDCAdjBaseAgainstRef,
	                                                sum(case when iRefType=2 then (case when mBaseAmount<0 then
							                                                (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
							                                                else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) TotalAdjBaseAgainstRef,
	                                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then (case when mBaseAmount<0 then
							                                                (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
							                                                else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) OnlyPDCBaseAmount,
	                                                --LocalAmount
	                                                sum(case when iRefType <= 1 THEN (case when mLocalAmount<0 then
							                                                (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
							                                                else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) as NewRefLocalAmt,
	                                                sum((case when mLocalAmount<0 then
							                                                (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
							                                                else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end)) as InvLocalAmt,
	                                                sum((case when mLocalAmount<0 then
							                                                (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
							                                                else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end)) as WithPDCLocalAdj,
	                                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then (case when mLocalAmount<0 then
							                                                (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
							                                                else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) WithOutPDCLocalAdj,
	                                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then (case when mLocalAmount<0 then
							                                                (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
							                                                else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) WithOutPDCAdjLocalAgainstRef,
	                                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then (case when mLocalAmount<0 then
							                                                (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
							                                                else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) OnlyPDCAdjLocalAgainstRef,
	                                                sum(case when iRefType=2 then (case when mLocalAmount<0 then
							                                                (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
							                                                else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) TotalAdjLocalAgainstRef,
	                                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then (case when mLocalAmount<0 then
							                                                (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
							                                                else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) OnlyPDCLocalAmount
	                                                FROM tCore_Refrn_0 WITH (READUNCOMMITTED)
	                                                JOIN tCore_Data_0  ON tCore_Data_0.iBodyId = tCore_Refrn_0.iBodyId
	                                                JOIN tCore_Header_0  ON tCore_Data_0.iHeaderId = tCore_Header_0.iHeaderId
	                                                join cCore_Vouchers_0 WITH (READUNCOMMITTED) ON tCore_Header_0.iVoucherType=cCore_Vouchers_0.iVoucherType
	                                                WHERE tCore_Data_0.bSuspendUpdateFA <> 1 AND tCore_Data_0.iAuthStatus = 1 AND tCore_Header_0.bSuspended = 0 
	                                                --AND tCore_Refrn_0.iDueDate <= @Currentdate  
                                                    AND tCore_Header_0.iDate BETWEEN 0 AND @Currentdate 
                                                    and tCore_Refrn_0.iCode=@CustomerId
	                                                group by tCore_Refrn_0.iCode	,tCore_Refrn_0.iRef

	                                                ) InnerQuery
	                                                union all
	                                                Select 
                                        abs(SUM( CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate),getdate()) <= 30 THEN 
	                                case when @bIncludePDC=1 then 
		                                case when @bReceivables=1 then 
				                                case when WithPDCLocalAdj <0 then WithPDCLocalAdj else 0 end 
			                                else 
				                                case when WithPDCLocalAdj >0 then WithPDCLocalAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCLocalAdj <0 then WithOutPDCLocalAdj else 0 end 
			                                else 
				                                case when WithOutPDCLocalAdj >0 then WithOutPDCLocalAdj else 0 end  
			                                end
		                                end		
	                                ELSE 0 END))[0-30 Days]

                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate),getdate()) > 30 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(dbo.DateToInt(getdate()))) <= 60 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCLocalAdj <0 then WithPDCLocalAdj else 0 end 
			                                else 
				                                case when WithPDCLocalAdj >0 then WithPDCLocalAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCLocalAdj <0 then WithOutPDCLocalAdj else 0 end 
			                                else 
				                                case when WithOutPDCLocalAdj >0 then WithOutPDCLocalAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END))[30-60 Days]
                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate),getdate()) > 60 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(dbo.DateToInt(getdate()))) <= 180 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCLocalAdj <0 then WithPDCLocalAdj else 0 end 
			                                else 
				                                case when WithPDCLocalAdj >0 then WithPDCLocalAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCLocalAdj <0 then WithOutPDCLocalAdj else 0 end 
			                                else 
				                                case when WithOutPDCLocalAdj >0 then WithOutPDCLocalAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END))[60-180 Days]
                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate),getdate()) > 180 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(dbo.DateToInt(getdate()))) <= 360 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCLocalAdj <0 then WithPDCLocalAdj else 0 end 
			                                else 
				                                case when WithPDCLocalAdj >0 then WithPDCLocalAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCLocalAdj <0 then WithOutPDCLocalAdj else 0 end 
			                                else 
				                                case when WithOutPDCLocalAdj >0 then WithOutPDCLocalAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END))[180-360 Days]
                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate),getdate()) > 360 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCLocalAdj <0 then WithPDCLocalAdj else 0 end 
			                                else 
				                                case when WithPDCLocalAdj >0 then WithPDCLocalAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCLocalAdj <0 then WithOutPDCLocalAdj else 0 end 
			                                else 
				                                case when WithOutPDCLocalAdj >0 then WithOutPDCLocalAdj else 0 end  
			                                end
		                                end		 
                                ELSE 0 END))[>360 Days]
                                ,abs(SUM(WithOutPDCLocalAdj) )[Ledger Balance]
                                ,abs(Sum(OnlyPDCLocalAmount)) PDCAmount
                                ,abs(sum(case when @bIncludePDC=1 then 
		                                case when @bReceivables=1 then 
				                                case when iRefType=0 and WithPDCLocalAdj >0 then WithPDCLocalAdj else 0 end 
			                                else 
				                                case when iRefType=0 and WithPDCLocalAdj <0 then WithPDCLocalAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when iRefType=0 and WithOutPDCLocalAdj >0 then WithOutPDCLocalAdj else 0 end 
			                                else 
				                                case when iRefType=0 and WithOutPDCLocalAdj <0 then WithOutPDCLocalAdj else 0 end  
			                                end
		                                end		)) UnadjsutedAmount

                                ,abs(SUM(case when @bIncludePDC=1 then WithOutPDCLocalAdj +OnlyPDCLocalAmount else WithOutPDCLocalAdj end))[Balance Amount]
									   from (
                                Select tCore_Refrn_0.iRef,SUM(case when iRefType <= 1 THEN tCore_Refrn_0.iDueDate ELSE 0 END) iDueDate,
                                tCore_Refrn_0.iCode,  sum(case when iRefType <= 1 THEN tCore_Refrn_0.iRefType ELSE 0 END)iRefType,
                                SUM(case when iRefType <= 1 THEN tCore_Header_0.iVoucherType& 0xff00 ELSE 0 END) iVoucherType,
                                -- Transaction Amount
                                sum(case when iRefType <= 1 THEN mAmount else 0 end) as NewRefAmt,
                                sum(mAmount) as InvAmt,
                                sum(mAmount) as WithPDCAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then mAmount else 0 end) WithOutPDCAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then mAmount else 0 end) WithOutPDCAdjAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then mAmount else 0 end) OnlyPDCAdjAgainstRef,
                                sum(case when iRefType=2 then mAmount else 0 end) TotalAdjAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then mAmount else 0 end) OnlyPDCAmount,

                                --Base Amount
                                sum(case when iRefType <= 1 THEN (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) as NewRefBaseAmt,
                                sum((case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end)) as InvBaseAmt,
                                sum((case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end)) as WithPDCBaseAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) WithOutPDCBaseAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) WithOutPDCAdjBaseAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) OnlyPDCAdjBaseAgainstRef,
                                sum(case when iRefType=2 then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) TotalAdjBaseAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) OnlyPDCBaseAmount,
                                --LocalAmount
                                sum(case when iRefType <= 1 THEN (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) as NewRefLocalAmt,
                                sum((case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end)) as InvLocalAmt,
                                sum((case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end)) as WithPDCLocalAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) WithOutPDCLocalAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) WithOutPDCAdjLocalAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) OnlyPDCAdjLocalAgainstRef,
                                sum(case when iRefType=2 then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) TotalAdjLocalAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) OnlyPDCLocalAmount
                                FROM tCore_Refrn_0 WITH (READUNCOMMITTED)
                                    JOIN tCore_Data_0  ON tCore_Data_0.iBodyId = tCore_Refrn_0.iBodyId
                                    JOIN tCore_Header_0  ON tCore_Data_0.iHeaderId = tCore_Header_0.iHeaderId
	                                join cCore_Vouchers_0 WITH (READUNCOMMITTED) ON tCore_Header_0.iVoucherType=cCore_Vouchers_0.iVoucherType
                                    WHERE tCore_Data_0.bSuspendUpdateFA <> 1 AND tCore_Data_0.iAuthStatus = 1 AND tCore_Header_0.bSuspended = 0 
                                    AND tCore_Refrn_0.iDueDate <= dbo.DateToInt(getdate())  and tCore_Refrn_0.iCode=@CustomerId
                                group by tCore_Refrn_0.iCode	,tCore_Refrn_0.iRef

                                ) InnerQuery

", iAccountId);
                // This is the base-currency query. The first half filters on posting date up to
                // @Currentdate and the second on iDueDate <= @Currentdate.
                // Amounts are base amounts with the exchange difference taken out. For example,
                // mBaseAmount 100 with mExchangeDiff 5 gives 95, and -100 with 5 gives -105; in
                // both cases the amount minus the difference.
                if (AgeingType == 1)
                    sqlCmdText = string.Format(@"declare @CustomerId int = {0}
                            declare @Currentdate int = dbo.DateToInt(getdate())
                            declare @bIncludePDC bit = 1
                            declare @bReceivables bit = 1
                            Select  abs(SUM( CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Currentdate)) <= 30 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCBaseAdj <0 then WithPDCBaseAdj else 0 end 
			                                else 
				                                case when WithPDCBaseAdj >0 then WithPDCBaseAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCBaseAdj <0 then WithOutPDCBaseAdj else 0 end 
			                                else 
				                                case when WithOutPDCBaseAdj >0 then WithOutPDCBaseAdj else 0 end  
			                                end
		                                end		
	                                ELSE 0 END))[0-30 Days In Base]

                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Currentdate)) > 30 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Currentdate)) <= 60 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCBaseAdj <0 then WithPDCBaseAdj else 0 end 
			                                else 
				                                case when WithPDCBaseAdj >0 then WithPDCBaseAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCBaseAdj <0 then WithOutPDCBaseAdj else 0 end 
			                                else 
				                                case when WithOutPDCBaseAdj >0 then WithOutPDCBaseAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END))[30-60 Days In Base]
                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Currentdate)) > 60 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Currentdate)) <= 180 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCBaseAdj <0 then WithPDCBaseAdj else 0 end 
			                                else 
				                                case when WithPDCBaseAdj >0 then WithPDCBaseAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCBaseAdj <0 then WithOutPDCBaseAdj else 0 end 
			                                else 
				                                case when WithOutPDCBaseAdj >0 then WithOutPDCBaseAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END))[60-180 Days In Base]
                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Currentdate)) > 180 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Currentdate)) <= 360 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCBaseAdj <0 then WithPDCBaseAdj else 0 end 
			                                else 
				                                case when WithPDCBaseAdj >0 then WithPDCBaseAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCBaseAdj <0 then WithOutPDCBaseAdj else 0 end 
			                                else 
				                                case when WithOutPDCBaseAdj >0 then WithOutPDCBaseAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END))[180-360 Days In Base]

                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Currentdate)) > 360 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCBaseAdj <0 then WithPDCBaseAdj else 0 end 
			                                else 
				                                case when WithPDCBaseAdj >0 then WithPDCBaseAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCBaseAdj <0 then WithOutPDCBaseAdj else 0 end 
			                                else 
				                                case when WithOutPDCBaseAdj >0 then WithOutPDCBaseAdj else 0 end  
			                                end
		                                end		 
                                ELSE 0 END))[>360 Days In Base]
                                ,abs(SUM(WithOutPDCBaseAdj ))[Ledger Base Balance]
                                , abs(Sum(OnlyPDCBaseAmount)) PDCBaseAmount
                                ,	abs(sum(case when @bIncludePDC=1 then 
		                                case when @bReceivables=1 then 
				                                case when iRefType=0 and WithPDCBaseAdj >0 then WithPDCBaseAdj else 0 end 
			                                else 
				                                case when iRefType=0 and WithPDCBaseAdj <0 then WithPDCBaseAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when iRefType=0 and WithOutPDCBaseAdj >0 then WithOutPDCBaseAdj else 0 end 
			                                else 
				                                case when iRefType=0 and WithOutPDCBaseAdj <0 then WithOutPDCBaseAdj else 0 end  
			                                end
		                                end)) UnadjsutedBaseAmount

                                ,abs(SUM(case when @bIncludePDC=1 then WithOutPDCBaseAdj +OnlyPDCBaseAmount else WithOutPDCBaseAdj end))[Balance Base Amount]	
 from (
                                Select tCore_Refrn_0.iRef,SUM(case when iRefType <= 1 THEN tCore_Refrn_0.iDueDate ELSE 0 END) iDueDate,
                                tCore_Refrn_0.iCode,  sum(case when iRefType <= 1 THEN tCore_Refrn_0.iRefType ELSE 0 END)iRefType,
                                SUM(case when iRefType <= 1 THEN tCore_Header_0.iVoucherType& 0xff00 ELSE 0 END) iVoucherType,
                                -- Transaction Amount
                                sum(case when iRefType <= 1 THEN mAmount else 0 end) as NewRefAmt,
                                sum(mAmount) as InvAmt,
                                sum(mAmount) as WithPDCAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then mAmount else 0 end) WithOutPDCAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then mAmount else 0 end) WithOutPDCAdjAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then mAmount else 0 end) OnlyPDCAdjAgainstRef,
                                sum(case when iRefType=2 then mAmount else 0 end) TotalAdjAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then mAmount else 0 end) OnlyPDCAmount,

                                --Base Amount
                                sum(case when iRefType <= 1 THEN (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) as NewRefBaseAmt,
                                sum((case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end)) as InvBaseAmt,
                                sum((case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end)) as WithPDCBaseAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) WithOutPDCBaseAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) WithOutPDCAdjBaseAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) OnlyPDCAdjBaseAgainstRef,
                                sum(case when iRefType=2 then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) TotalAdjBaseAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) OnlyPDCBaseAmount,
                                --LocalAmount
                                sum(case when iRefType <= 1 THEN (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) as NewRefLocalAmt,
                                sum((case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end)) as InvLocalAmt,
                                sum((case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end)) as WithPDCLocalAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) WithOutPDCLocalAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) WithOutPDCAdjLocalAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) OnlyPDCAdjLocalAgainstRef,
                                sum(case when iRefType=2 then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) TotalAdjLocalAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) OnlyPDCLocalAmount
                                FROM tCore_Refrn_0 WITH (READUNCOMMITTED)
                                    JOIN tCore_Data_0  ON tCore_Data_0.iBodyId = tCore_Refrn_0.iBodyId
                                    JOIN tCore_Header_0  ON tCore_Data_0.iHeaderId = tCore_Header_0.iHeaderId
	                                join cCore_Vouchers_0 WITH (READUNCOMMITTED) ON tCore_Header_0.iVoucherType=cCore_Vouchers_0.iVoucherType
                                    WHERE tCore_Data_0.bSuspendUpdateFA <> 1 AND tCore_Data_0.iAuthStatus = 1 AND tCore_Header_0.bSuspended = 0 
                                    AND tCore_Header_0.iDate BETWEEN 0 AND @Currentdate  and tCore_Refrn_0.iCode=@CustomerId
                                group by tCore_Refrn_0.iCode	,tCore_Refrn_0.iRef

                                ) InnerQuery
								union all
								select abs(SUM( CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate),getdate()) <= 30 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCBaseAdj <0 then WithPDCBaseAdj else 0 end 
			                                else 
				                                case when WithPDCBaseAdj >0 then WithPDCBaseAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCBaseAdj <0 then WithOutPDCBaseAdj else 0 end 
			                                else 
				                                case when WithOutPDCBaseAdj >0 then WithOutPDCBaseAdj else 0 end  
			                                end
		                                end		
	                                ELSE 0 END))[0-30 Days In Base]

                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate),getdate()) > 30 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Currentdate)) <= 60 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCBaseAdj <0 then WithPDCBaseAdj else 0 end 
			                                else 
				                                case when WithPDCBaseAdj >0 then WithPDCBaseAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCBaseAdj <0 then WithOutPDCBaseAdj else 0 end 
			                                else 
				                                case when WithOutPDCBaseAdj >0 then WithOutPDCBaseAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END))[30-60 Days In Base]
                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate),getdate()) > 60 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Currentdate)) <= 180 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCBaseAdj <0 then WithPDCBaseAdj else 0 end 
			                                else 
				                                case when WithPDCBaseAdj >0 then WithPDCBaseAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCBaseAdj <0 then WithOutPDCBaseAdj else 0 end 
			                                else 
				                                case when WithOutPDCBaseAdj >0 then WithOutPDCBaseAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END))[60-180 Days In Base]
                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate),getdate()) > 180 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Currentdate)) <= 360 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCBaseAdj <0 then WithPDCBaseAdj else 0 end 
			                                else 
				                                case when WithPDCBaseAdj >0 then WithPDCBaseAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCBaseAdj <0 then WithOutPDCBaseAdj else 0 end 
			                                else 
				                                case when WithOutPDCBaseAdj >0 then WithOutPDCBaseAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END))[180-360 Days In Base]

                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate),getdate()) > 360 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCBaseAdj <0 then WithPDCBaseAdj else 0 end 
			                                else 
				                                case when WithPDCBaseAdj >0 then WithPDCBaseAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCBaseAdj <0 then WithOutPDCBaseAdj else 0 end 
			                                else 
				                                case when WithOutPDCBaseAdj >0 then WithOutPDCBaseAdj else 0 end  
			                                end
		                                end		 
                                ELSE 0 END))[>360 Days In Base]
                                ,abs(SUM(WithOutPDCBaseAdj))[Ledger Base Balance]
                                , abs(Sum(OnlyPDCBaseAmount)) PDCBaseAmount
                                ,	abs(sum(case when @bIncludePDC=1 then 
		                                case when @bReceivables=1 then 
				                                case when iRefType=0 and WithPDCBaseAdj >0 then WithPDCBaseAdj else 0 end 
			                                else 
				                                case when iRefType=0 and WithPDCBaseAdj <0 then WithPDCBaseAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when iRefType=0 and WithOutPDCBaseAdj >0 then WithOutPDCBaseAdj else 0 end 
			                                else 
				                                case when iRefType=0 and WithOutPDCBaseAdj <0 then WithOutPDCBaseAdj else 0 end  
			                                end
		                                end)) UnadjsutedBaseAmount

                                ,abs(SUM(case when @bIncludePDC=1 then WithOutPDCBaseAdj +OnlyPDCBaseAmount else WithOutPDCBaseAdj end))[Balance Base Amount]
								 from (
                                Select tCore_Refrn_0.iRef,SUM(case when iRefType <= 1 THEN tCore_Refrn_0.iDueDate ELSE 0 END) iDueDate,
                                tCore_Refrn_0.iCode,  sum(case when iRefType <= 1 THEN tCore_Refrn_0.iRefType ELSE 0 END)iRefType,
                                SUM(case when iRefType <= 1 THEN tCore_Header_0.iVoucherType& 0xff00 ELSE 0 END) iVoucherType,
                                -- Transaction Amount
                                sum(case when iRefType <= 1 THEN mAmount else 0 end) as NewRefAmt,
                                sum(mAmount) as InvAmt,
                                sum(mAmount) as WithPDCAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then mAmount else 0 end) WithOutPDCAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then mAmount else 0 end) WithOutPDCAdjAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then mAmount else 0 end) OnlyPDCAdjAgainstRef,
                                sum(case when iRefType=2 then mAmount else 0 end) TotalAdjAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then mAmount else 0 end) OnlyPDCAmount,

                                --Base Amount
                                sum(case when iRefType <= 1 THEN (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) as NewRefBaseAmt,
                                sum((case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end)) as InvBaseAmt,
                                sum((case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end)) as WithPDCBaseAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) WithOutPDCBaseAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) WithOutPDCAdjBaseAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) OnlyPDCAdjBaseAgainstRef,
                                sum(case when iRefType=2 then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) TotalAdjBaseAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) OnlyPDCBaseAmount,
                                --LocalAmount
                                sum(case when iRefType <= 1 THEN (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) as NewRefLocalAmt,
                                sum((case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end)) as InvLocalAmt,
                                sum((case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end)) as WithPDCLocalAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) WithOutPDCLocalAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) WithOutPDCAdjLocalAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) OnlyPDCAdjLocalAgainstRef,
                                sum(case when iRefType=2 then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) TotalAdjLocalAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) OnlyPDCLocalAmount
                                FROM tCore_Refrn_0 WITH (READUNCOMMITTED)
                                    JOIN tCore_Data_0  ON tCore_Data_0.iBodyId = tCore_Refrn_0.iBodyId
                                    JOIN tCore_Header_0  ON tCore_Data_0.iHeaderId = tCore_Header_0.iHeaderId
	                                join cCore_Vouchers_0 WITH (READUNCOMMITTED) ON tCore_Header_0.iVoucherType=cCore_Vouchers_0.iVoucherType
                                    WHERE tCore_Data_0.bSuspendUpdateFA <> 1 AND tCore_Data_0.iAuthStatus = 1 AND tCore_Header_0.bSuspended = 0 
                                    AND tCore_Refrn_0.iDueDate <= @Currentdate  and tCore_Refrn_0.iCode=@CustomerId
                                group by tCore_Refrn_0.iCode	,tCore_Refrn_0.iRef

                                ) InnerQuery", iAccountId);
                // This is the transaction-currency query. Unlike the others, it sets @bIncludePDC
                // and @bReceivables to 0. The buckets therefore use WithOutPDCAdj, which leaves
                // out the masked voucher types 5888 and 7168, and they keep only positive balances
                // per reference. The unadjusted column keeps negative new references.
                if (AgeingType == 0)
                    sqlCmdText = string.Format(@"
--Trans
declare @CustomerId int ={0}
declare @Currentdate int = dbo.DateToInt(getdate())
declare @bIncludePDC bit = 0
                            declare @bReceivables bit = 0
                            Select abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(dbo.DateToInt(getdate()))) <= 30 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCAdj <0 then WithPDCAdj else 0 end 
			                                else 
				                                case when WithPDCAdj >0 then WithPDCAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCAdj <0 then WithOutPDCAdj else 0 end 
			                                else 
				                                case when WithOutPDCAdj >0 then WithOutPDCAdj else 0 end  
			                                end
		                                end		
	                                ELSE 0 END))[0-30 Days]

                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(dbo.DateToInt(getdate()))) > 30 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(dbo.DateToInt(getdate()))) <= 60 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCAdj <0 then WithPDCAdj else 0 end 
			                                else 
				                                case when WithPDCAdj >0 then WithPDCAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCAdj <0 then WithOutPDCAdj else 0 end 
			                                else 
				                                case when WithOutPDCAdj >0 then WithOutPDCAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END))[30-60 Days]
                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(dbo.DateToInt(getdate()))) > 60 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(dbo.DateToInt(getdate()))) <= 180 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCAdj <0 then WithPDCAdj else 0 end 
			                                else 
				                                case when WithPDCAdj >0 then WithPDCAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCAdj <0 then WithOutPDCAdj else 0 end 
			                                else 
				                                case when WithOutPDCAdj >0 then WithOutPDCAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END))[60-180 Days]
                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(dbo.DateToInt(getdate()))) > 180 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(dbo.DateToInt(getdate()))) <= 360 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCAdj <0 then WithPDCAdj else 0 end 
			                                else 
				                                case when WithPDCAdj >0 then WithPDCAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCAdj <0 then WithOutPDCAdj else 0 end 
			                                else 
				                                case when WithOutPDCAdj >0 then WithOutPDCAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END))[180-360 Days]
                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(dbo.DateToInt(getdate()))) > 360 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCAdj <0 then WithPDCAdj else 0 end 
			                                else 
				                                case when WithPDCAdj >0 then WithPDCAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCAdj <0 then WithOutPDCAdj else 0 end 
			                                else 
				                                case when WithOutPDCAdj >0 then WithOutPDCAdj else 0 end  
			                                end
		                                end		 
                                ELSE 0 END))[>360 Days]
                                ,abs(SUM(WithOutPDCAdj ))[Ledger Balance]
                                , abs(Sum(OnlyPDCAmount)) PDCAmount
                                ,	abs(sum(case when @bIncludePDC=1 then 
		                                case when @bReceivables=1 then 
				                                case when iRefType=0 and WithPDCAdj >0 then WithPDCAdj else 0 end 
			                                else 
				                                case when iRefType=0 and WithPDCAdj <0 then WithPDCAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when iRefType=0 and WithOutPDCAdj >0 then WithOutPDCAdj else 0 end 
			                                else 
				                                case when iRefType=0 and WithOutPDCAdj <0 then WithOutPDCAdj else 0 end  
			                                end
		                                end)		) UnadjsutedAmount

                                ,abs(SUM(case when @bIncludePDC=1 then WithOutPDCAdj +OnlyPDCAmount else WithOutPDCAdj end ))[Balance Amount]
 from (
                                Select tCore_Refrn_0.iRef,SUM(case when iRefType <= 1 THEN tCore_Refrn_0.iDueDate ELSE 0 END) iDueDate,
                                tCore_Refrn_0.iCode,  sum(case when iRefType <= 1 THEN tCore_Refrn_0.iRefType ELSE 0 END)iRefType,
                                SUM(case when iRefType <= 1 THEN tCore_Header_0.iVoucherType& 0xff00 ELSE 0 END) iVoucherType,
                                -- Transaction Amount
                                sum(case when iRefType <= 1 THEN mAmount else 0 end) as NewRefAmt,
                                sum(mAmount) as InvAmt,
                                sum(mAmount) as WithPDCAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then mAmount else 0 end) WithOutPDCAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then mAmount else 0 end) WithOutPDCAdjAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then mAmount else 0 end) OnlyPDCAdjAgainstRef,
                                sum(case when iRefType=2 then mAmount else 0 end) TotalAdjAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then mAmount else 0 end) OnlyPDCAmount,

                                --Base Amount
                                sum(case when iRefType <= 1 THEN (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) as NewRefBaseAmt,
                                sum((case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end)) as InvBaseAmt,
                                sum((case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end)) as WithPDCBaseAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) WithOutPDCBaseAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) WithOutPDCAdjBaseAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) OnlyPDCAdjBaseAgainstRef,
                                sum(case when iRefType=2 then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) TotalAdjBaseAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) OnlyPDCBaseAmount,
                                --LocalAmount
                                sum(case when iRefType <= 1 THEN (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) as NewRefLocalAmt,
                                sum((case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end)) as InvLocalAmt,
                                sum((case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end)) as WithPDCLocalAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) WithOutPDCLocalAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) WithOutPDCAdjLocalAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) OnlyPDCAdjLocalAgainstRef,
                                sum(case when iRefType=2 then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) TotalAdjLocalAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) OnlyPDCLocalAmount
                                FROM tCore_Refrn_0 WITH (READUNCOMMITTED)
                                    JOIN tCore_Data_0  ON tCore_Data_0.iBodyId = tCore_Refrn_0.iBodyId
                                    JOIN tCore_Header_0  ON tCore_Data_0.iHeaderId = tCore_Header_0.iHeaderId
	                                join cCore_Vouchers_0 WITH (READUNCOMMITTED) ON tCore_Header_0.iVoucherType=cCore_Vouchers_0.iVoucherType
                                    WHERE tCore_Data_0.bSuspendUpdateFA <> 1 AND tCore_Data_0.iAuthStatus = 1 AND tCore_Header_0.bSuspended = 0 
                                    --AND tCore_Refrn_0.iDueDate <= dbo.DateToInt(getdate())  
                                    AND tCore_Header_0.iDate BETWEEN 0 AND @Currentdate
                                    and tCore_Refrn_0.iCode=@CustomerId
                                group by tCore_Refrn_0.iCode	,tCore_Refrn_0.iRef

                                ) InnerQuery

								union all
								Select 
                                abs(SUM( CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate),getdate()) <= 30 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCAdj <0 then WithPDCAdj else 0 end 
			                                else 
				                                case when WithPDCAdj >0 then WithPDCAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCAdj <0 then WithOutPDCAdj else 0 end 
			                                else 
				                                case when WithOutPDCAdj >0 then WithOutPDCAdj else 0 end  
			                                end
		                                end		
	                                ELSE 0 END))[0-30 Days]

                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate),getdate()) > 30 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(dbo.DateToInt(getdate()))) <= 60 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCAdj <0 then WithPDCAdj else 0 end 
			                                else 
				                                case when WithPDCAdj >0 then WithPDCAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCAdj <0 then WithOutPDCAdj else 0 end 
			                                else 
				                                case when WithOutPDCAdj >0 then WithOutPDCAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END))[30-60 Days]
                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate),getdate()) > 60 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(dbo.DateToInt(getdate()))) <= 180 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCAdj <0 then WithPDCAdj else 0 end 
			                                else 
				                                case when WithPDCAdj >0 then WithPDCAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCAdj <0 then WithOutPDCAdj else 0 end 
			                                else 
				                                case when WithOutPDCAdj >0 then WithOutPDCAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END))[60-180 Days]
                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate),getdate()) > 180 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(dbo.DateToInt(getdate()))) <= 360 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCAdj <0 then WithPDCAdj else 0 end 
			                                else 
				                                case when WithPDCAdj >0 then WithPDCAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCAdj <0 then WithOutPDCAdj else 0 end 
			                                else 
				                                case when WithOutPDCAdj >0 then WithOutPDCAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END))[180-360 Days]
                                ,abs(SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate),getdate()) > 360 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCAdj <0 then WithPDCAdj else 0 end 
			                                else 
				                                case when WithPDCAdj >0 then WithPDCAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCAdj <0 then WithOutPDCAdj else 0 end 
			                                else 
				                                case when WithOutPDCAdj >0 then WithOutPDCAdj else 0 end  
			                                end
		                                end		 
                                ELSE 0 END))[>360 Days]
                                ,abs(SUM(WithOutPDCAdj) )[Ledger Balance]
                                ,abs(Sum(OnlyPDCAmount)) PDCAmount
                                ,abs(sum(case when @bIncludePDC=1 then 
		                                case when @bReceivables=1 then 
				                                case when iRefType=0 and WithPDCAdj >0 then WithPDCAdj else 0 end 
			                                else 
				                                case when iRefType=0 and WithPDCAdj <0 then WithPDCAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when iRefType=0 and WithOutPDCAdj >0 then WithOutPDCAdj else 0 end 
			                                else 
				                                case when iRefType=0 and WithOutPDCAdj <0 then WithOutPDCAdj else 0 end  
			                                end
		                                end		)) UnadjsutedAmount

                                ,abs(SUM(case when @bIncludePDC=1 then WithOutPDCAdj +OnlyPDCAmount else WithOutPDCAdj end))[Balance Amount]
                               
									   from (
                                Select tCore_Refrn_0.iRef,SUM(case when iRefType <= 1 THEN tCore_Refrn_0.iDueDate ELSE 0 END) iDueDate,
                                tCore_Refrn_0.iCode,  sum(case when iRefType <= 1 THEN tCore_Refrn_0.iRefType ELSE 0 END)iRefType,
                                SUM(case when iRefType <= 1 THEN tCore_Header_0.iVoucherType& 0xff00 ELSE 0 END) iVoucherType,
                                -- Transaction Amount
                                sum(case when iRefType <= 1 THEN mAmount else 0 end) as NewRefAmt,
                                sum(mAmount) as InvAmt,
                                sum(mAmount) as WithPDCAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then mAmount else 0 end) WithOutPDCAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then mAmount else 0 end) WithOutPDCAdjAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then mAmount else 0 end) OnlyPDCAdjAgainstRef,
                                sum(case when iRefType=2 then mAmount else 0 end) TotalAdjAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then mAmount else 0 end) OnlyPDCAmount,

                                --Base Amount
                                sum(case when iRefType <= 1 THEN (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) as NewRefBaseAmt,
                                sum((case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end)) as InvBaseAmt,
                                sum((case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end)) as WithPDCBaseAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) WithOutPDCBaseAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) WithOutPDCAdjBaseAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) OnlyPDCAdjBaseAgainstRef,
                                sum(case when iRefType=2 then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) TotalAdjBaseAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) OnlyPDCBaseAmount,
                                --LocalAmount
                                sum(case when iRefType <= 1 THEN (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) as NewRefLocalAmt,
                                sum((case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end)) as InvLocalAmt,
                                sum((case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end)) as WithPDCLocalAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) WithOutPDCLocalAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) WithOutPDCAdjLocalAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) OnlyPDCAdjLocalAgainstRef,
                                sum(case when iRefType=2 then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) TotalAdjLocalAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) OnlyPDCLocalAmount
                                FROM tCore_Refrn_0 WITH (READUNCOMMITTED)
                                    JOIN tCore_Data_0  ON tCore_Data_0.iBodyId = tCore_Refrn_0.iBodyId
                                    JOIN tCore_Header_0  ON tCore_Data_0.iHeaderId = tCore_Header_0.iHeaderId
	                                join cCore_Vouchers_0 WITH (READUNCOMMITTED) ON tCore_Header_0.iVoucherType=cCore_Vouchers_0.iVoucherType
                                    WHERE tCore_Data_0.bSuspendUpdateFA <> 1 AND tCore_Data_0.iAuthStatus = 1 AND tCore_Header_0.bSuspended = 0 
                                    AND tCore_Refrn_0.iDueDate <= dbo.DateToInt(getdate())  and tCore_Refrn_0.iCode=@CustomerId
                                group by tCore_Refrn_0.iCode	,tCore_Refrn_0.iRef

                                ) InnerQuery



                   ", iAccountId);
                // This is the combined query. Its first half returns transaction, base and local
                // blocks without abs(), so signs are kept, unlike the single-currency queries. It
                // also ages by the header date: the inner iDueDate column is filled from
                // tCore_Header_0.iDate.
                if (AgeingType == 3)
                    sqlCmdText = string.Format(@"

declare @CustomerId int = {0}
     declare @Date int=dbo.DateToInt(getdate())
								print  @Date    

declare @bIncludePDC bit = 1
                            declare @bReceivables bit = 1
                            Select 
                                SUM( CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) <= 30 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCAdj <0 then WithPDCAdj else 0 end 
			                                else 
				                                case when WithPDCAdj >0 then WithPDCAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCAdj <0 then WithOutPDCAdj else 0 end 
			                                else 
				                                case when WithOutPDCAdj >0 then WithOutPDCAdj else 0 end  
			                                end
		                                end		
	                                ELSE 0 END)[0-30 Days]

                                ,SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) > 30 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) <= 60 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCAdj <0 then WithPDCAdj else 0 end 
			                                else 
				                                case when WithPDCAdj >0 then WithPDCAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCAdj <0 then WithOutPDCAdj else 0 end 
			                                else 
				                                case when WithOutPDCAdj >0 then WithOutPDCAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END)[30-60 Days]
                                ,SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) > 60 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) <= 180 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCAdj <0 then WithPDCAdj else 0 end 
			                                else 
				                                case when WithPDCAdj >0 then WithPDCAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCAdj <0 then WithOutPDCAdj else 0 end 
			                                else 
				                                case when WithOutPDCAdj >0 then WithOutPDCAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END)[60-180 Days]
                                ,SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) > 180 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) <= 360 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCAdj <0 then WithPDCAdj else 0 end 
			                                else 
				                                case when WithPDCAdj >0 then WithPDCAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCAdj <0 then WithOutPDCAdj else 0 end 
			                                else 
				                                case when WithOutPDCAdj >0 then WithOutPDCAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END)[180-360 Days]
                                ,SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) > 360 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCAdj <0 then WithPDCAdj else 0 end 
			                                else 
				                                case when WithPDCAdj >0 then WithPDCAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCAdj <0 then WithOutPDCAdj else 0 end 
			                                else 
				                                case when WithOutPDCAdj >0 then WithOutPDCAdj else 0 end  
			                                end
		                                end		 
                                ELSE 0 END)[>360 Days]
                                ,SUM(WithOutPDCAdj )[Ledger Balance]
                                , Sum(OnlyPDCAmount) PDCAmount
                                ,	sum(case when @bIncludePDC=1 then 
		                                case when @bReceivables=1 then 
				                                case when iRefType=0 and WithPDCAdj >0 then WithPDCAdj else 0 end 
			                                else 
				                                case when iRefType=0 and WithPDCAdj <0 then WithPDCAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when iRefType=0 and WithOutPDCAdj >0 then WithOutPDCAdj else 0 end 
			                                else 
				                                case when iRefType=0 and WithOutPDCAdj <0 then WithOutPDCAdj else 0 end  
			                                end
		                                end		) UnadjsutedAmount

                                ,SUM(case when @bIncludePDC=1 then WithOutPDCAdj +OnlyPDCAmount else WithOutPDCAdj end )[Balance Amount]	,
                                --Base Currency

                                SUM( CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) <= 30 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCBaseAdj <0 then WithPDCBaseAdj else 0 end 
			                                else 
				                                case when WithPDCBaseAdj >0 then WithPDCBaseAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCBaseAdj <0 then WithOutPDCBaseAdj else 0 end 
			                                else 
				                                case when WithOutPDCBaseAdj >0 then WithOutPDCBaseAdj else 0 end  
			                                end
		                                end		
	                                ELSE 0 END)[0-30 Days In Base]

                                ,SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) > 30 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) <= 60 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCBaseAdj <0 then WithPDCBaseAdj else 0 end 
			                                else 
				                                case when WithPDCBaseAdj >0 then WithPDCBaseAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCBaseAdj <0 then WithOutPDCBaseAdj else 0 end 
			                                else 
				                                case when WithOutPDCBaseAdj >0 then WithOutPDCBaseAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END)[30-60 Days In Base]
                                ,SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) > 60 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) <= 180 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCBaseAdj <0 then WithPDCBaseAdj else 0 end 
			                                else 
				                                case when WithPDCBaseAdj >0 then WithPDCBaseAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCBaseAdj <0 then WithOutPDCBaseAdj else 0 end 
			                                else 
				                                case when WithOutPDCBaseAdj >0 then WithOutPDCBaseAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END)[60-180 Days In Base]
                                ,SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) > 180 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) <= 360 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCBaseAdj <0 then WithPDCBaseAdj else 0 end 
			                                else 
				                                case when WithPDCBaseAdj >0 then WithPDCBaseAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCBaseAdj <0 then WithOutPDCBaseAdj else 0 end 
			                                else 
				                                case when WithOutPDCBaseAdj >0 then WithOutPDCBaseAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END)[180-360 Days In Base]

                                ,SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) > 360 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCBaseAdj <0 then WithPDCBaseAdj else 0 end 
			                                else 
				                                case when WithPDCBaseAdj >0 then WithPDCBaseAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCBaseAdj <0 then WithOutPDCBaseAdj else 0 end 
			                                else 
				                                case when WithOutPDCBaseAdj >0 then WithOutPDCBaseAdj else 0 end  
			                                end
		                                end		 
                                ELSE 0 END)[>360 Days In Base]
                                ,SUM(WithOutPDCBaseAdj )[Ledger Base Balance]
                                , Sum(OnlyPDCBaseAmount) PDCBaseAmount
                                ,	sum(case when @bIncludePDC=1 then 
		                                case when @bReceivables=1 then 
				                                case when iRefType=0 and WithPDCBaseAdj >0 then WithPDCBaseAdj else 0 end 
			                                else 
				                                case when iRefType=0 and WithPDCBaseAdj <0 then WithPDCBaseAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when iRefType=0 and WithOutPDCBaseAdj >0 then WithOutPDCBaseAdj else 0 end 
			                                else 
				                                case when iRefType=0 and WithOutPDCBaseAdj <0 then WithOutPDCBaseAdj else 0 end  
			                                end
		                                end		) UnadjsutedBaseAmount

                                ,SUM(case when @bIncludePDC=1 then WithOutPDCBaseAdj +OnlyPDCBaseAmount else WithOutPDCBaseAdj end )[Balance Base Amount]	

                                --Local Currency
                                ,SUM( CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) <= 30 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCLocalAdj <0 then WithPDCLocalAdj else 0 end 
			                                else 
				                                case when WithPDCLocalAdj >0 then WithPDCLocalAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCLocalAdj <0 then WithOutPDCLocalAdj else 0 end 
			                                else 
				                                case when WithOutPDCLocalAdj >0 then WithOutPDCLocalAdj else 0 end  
			                                end
		                                end		
	                                ELSE 0 END)[0-30 Days In Local]

                                ,SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) > 30 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) <= 60 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCLocalAdj <0 then WithPDCLocalAdj else 0 end 
			                                else 
				                                case when WithPDCLocalAdj >0 then WithPDCLocalAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCLocalAdj <0 then WithOutPDCLocalAdj else 0 end 
			                                else 
				                                case when WithOutPDCLocalAdj >0 then WithOutPDCLocalAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END)[30-60 Days In Local]
                                ,SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) > 60 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) <= 180 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCLocalAdj <0 then WithPDCLocalAdj else 0 end 
			                                else 
				                                case when WithPDCLocalAdj >0 then WithPDCLocalAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCLocalAdj <0 then WithOutPDCLocalAdj else 0 end 
			                                else 
				                                case when WithOutPDCLocalAdj >0 then WithOutPDCLocalAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END)[60-180 Days In Local]
                                ,SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) > 180 AND 
                                DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) <= 360 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCLocalAdj <0 then WithPDCLocalAdj else 0 end 
			                                else 
				                                case when WithPDCLocalAdj >0 then WithPDCLocalAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCLocalAdj <0 then WithOutPDCLocalAdj else 0 end 
			                                else 
				                                case when WithOutPDCLocalAdj >0 then WithOutPDCLocalAdj else 0 end  
			                                end
		                                end		
                                ELSE 0 END)[180-360 Days In Local]
                                ,SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(iDueDate), dbo.IntToGregDate(@Date)) > 360 THEN 
		                                case when @bIncludePDC=1 then 
			                                case when @bReceivables=1 then 
				                                case when WithPDCLocalAdj <0 then WithPDCLocalAdj else 0 end 
			                                else 
				                                case when WithPDCLocalAdj >0 then WithPDCLocalAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when WithOutPDCLocalAdj <0 then WithOutPDCLocalAdj else 0 end 
			                                else 
				                                case when WithOutPDCLocalAdj >0 then WithOutPDCLocalAdj else 0 end  
			                                end
		                                end		 
                                ELSE 0 END)[>360 Days In Local]
                                ,SUM(WithOutPDCLocalAdj )[Ledger Local Balance]
                                , Sum(OnlyPDCLocalAmount) PDCLocalAmount
                                ,	sum(case when @bIncludePDC=1 then 
		                                case when @bReceivables=1 then 
				                                case when iRefType=0 and WithPDCLocalAdj >0 then WithPDCLocalAdj else 0 end 
			                                else 
				                                case when iRefType=0 and WithPDCLocalAdj <0 then WithPDCLocalAdj else 0 end  
			                                end 
		                                else
			                                case when @bReceivables=1 then 
				                                case when iRefType=0 and WithOutPDCLocalAdj >0 then WithOutPDCLocalAdj else 0 end 
			                                else 
				                                case when iRefType=0 and WithOutPDCLocalAdj <0 then WithOutPDCLocalAdj else 0 end  
			                                end
		                                end		) UnadjsutedLocalAmount

                                ,SUM(case when @bIncludePDC=1 then WithOutPDCLocalAdj +OnlyPDCLocalAmount else WithOutPDCLocalAdj end )[Balance Local Amount]	

                                from (
                                Select tCore_Refrn_0.iRef,SUM(case when iRefType <= 1 THEN tCore_Header_0.iDate ELSE 0 END) iDueDate,
                                tCore_Refrn_0.iCode,  sum(case when iRefType <= 1 THEN tCore_Refrn_0.iRefType ELSE 0 END)iRefType,
                                SUM(case when iRefType <= 1 THEN tCore_Header_0.iVoucherType& 0xff00 ELSE 0 END) iVoucherType,
                                -- Transaction Amount
                                sum(case when iRefType <= 1 THEN mAmount else 0 end) as NewRefAmt,
                                sum(mAmount) as InvAmt,
                                sum(mAmount) as WithPDCAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then mAmount else 0 end) WithOutPDCAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then mAmount else 0 end) WithOutPDCAdjAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then mAmount else 0 end) OnlyPDCAdjAgainstRef,
                                sum(case when iRefType=2 then mAmount else 0 end) TotalAdjAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then mAmount else 0 end) OnlyPDCAmount,

                                --Base Amount
                                sum(case when iRefType <= 1 THEN (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) as NewRefBaseAmt,
                                sum((case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end)) as InvBaseAmt,
                                sum((case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end)) as WithPDCBaseAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) WithOutPDCBaseAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) WithOutPDCAdjBaseAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) OnlyPDCAdjBaseAgainstRef,
                                sum(case when iRefType=2 then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) TotalAdjBaseAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then (case when mBaseAmount<0 then
	                                                            (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                                                            else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) else 0 end) OnlyPDCBaseAmount,
                                --LocalAmount
                                sum(case when iRefType <= 1 THEN (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) as NewRefLocalAmt,
                                sum((case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end)) as InvLocalAmt,
                                sum((case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end)) as WithPDCLocalAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168)) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) WithOutPDCLocalAdj,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  not in (5888,7168) and iRefType=2) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) WithOutPDCAdjLocalAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168) and iRefType=2) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) OnlyPDCAdjLocalAgainstRef,
                                sum(case when iRefType=2 then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) TotalAdjLocalAgainstRef,
                                sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then (case when mLocalAmount<0 then
	                                                            (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                                                            else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end) else 0 end) OnlyPDCLocalAmount
                                FROM tCore_Refrn_0 WITH (READUNCOMMITTED)
                                    JOIN tCore_Data_0  ON tCore_Data_0.iBodyId = tCore_Refrn_0.iBodyId
                                    JOIN tCore_Header_0  ON tCore_Data_0.iHeaderId = tCore_Header_0.iHeaderId
	                                join cCore_Vouchers_0 WITH (READUNCOMMITTED) ON tCore_Header_0.iVoucherType=cCore_Vouchers_0.iVoucherType
                                    WHERE tCore_Data_0.bSuspendUpdateFA <> 1 AND tCore_Data_0.iAuthStatus = 1 AND tCore_Header_0.bSuspended = 0 
                                    --AND tCore_Refrn_0.iDueDate <= @Date  
                                    AND tCore_Header_0.iDate BETWEEN 0 AND @Date 
                                    and tCore_Refrn_0.iCode=@CustomerId
                                group by tCore_Refrn_0.iCode	,tCore_Refrn_0.iRef

                                ) InnerQuery
union all

                                            select t.* from (select 1 dummy ) a 
                                                    left join 
                                                    (
                                                    SELECT 
                    
					SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) > 0 AND 
                    DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) <= 30 THEN mTranAmount ELSE 0 END)[0-30 Days],SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) > 30 AND 
                    DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) <= 60 THEN mTranAmount ELSE 0 END)[30-60 Days] ,SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) > 60 AND 
                    DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) <= 180 THEN mTranAmount ELSE 0 END)[60-180 Days] ,SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) > 180 AND 
                    DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) <= 360 THEN mTranAmount ELSE 0 END)[180-360 Days],SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) > 360 THEN mTranAmount ELSE 0 END)[>360 Days],
					 --SUM(mAmount)+avg(isnull(mFBaseAmount,0))+ avg(isnull(ForexExchangeAmount,0)) NetAmount,
					 SUM(mTranAmount)+avg(isnull(mFBaseAmount,0)) [Ledger Balance] ,sum (OnlyPDCTranamount) [PDCAmount],avg(isnull(mFBaseAmount,0)) [Unadjustedamount],SUM(mTranAmount)[Balance Amount],

                    
                    SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) > 0 AND 
                    DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) <= 30 THEN mBaseAmount ELSE 0 END)[0-30 Days In Base],SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) > 30 AND 
                    DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) <= 60 THEN mBaseAmount ELSE 0 END)[30-60 Days In Base] ,SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) > 60 AND 
                    DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) <= 180 THEN mBaseAmount ELSE 0 END)[60-180 Days In Base] ,SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) > 180 AND 
                    DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) <= 360 THEN mBaseAmount ELSE 0 END)[180-360 Days In Base],SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) > 360 THEN mBaseAmount ELSE 0 END)[>360 Days In Base],
					 --SUM(mAmount)+avg(isnull(mFBaseAmount,0))+ avg(isnull(ForexExchangeAmount,0)) NetAmount,
					 SUM(mBaseAmount)+avg(isnull(mFBaseAmount,0))+ avg(isnull(ForexExchangeAmount,0)) [Ledger Base Balance] ,sum (OnlyPDCBaseAmount) [PDCBaseAmount],avg(isnull(mFBaseAmount,0)) [UnAdjustedBaseAmount],SUM(mBaseAmount)[Balance Base Amount],

					  

					  SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) > 0 AND 
                    DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) <= 30 THEN mLocalAmount ELSE 0 END)[0-30 Days In Local],SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) > 30 AND 
                    DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) <= 60 THEN mLocalAmount ELSE 0 END)[30-60 Days In Local] ,SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) > 60 AND 
                    DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) <= 180 THEN mLocalAmount ELSE 0 END)[60-180 Days In Local] ,SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) > 180 AND 
                    DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) <= 360 THEN mLocalAmount ELSE 0 END)[180-360 Days In Local],SUM(CASE WHEN DATEDIFF(dd,dbo.IntToGregDate(tCore_Data_0.iDueDate), dbo.IntToGregDate(@Date)) > 360 THEN mLocalAmount ELSE 0 END)[>360 Days In Local],
					 --SUM(mAmount)+avg(isnull(mFBaseAmount,0))+ avg(isnull(ForexExchangeAmount,0)) NetAmount,
					 SUM(mLocalAmount)+avg(isnull(mFBaseAmount,0)) [Ledger Local Balance] ,sum (OnlyPDCLocalamount) [PDCLocalAmount],avg(isnull(mFBaseAmount,0)) [UnadjustedLocalAmount],SUM(mLocalAmount)[Balance Local Amount]

                    FROM 
                    (
                        SELECT iRef, tCore_Refrn_0.iCode, SUM(CASE WHEN iRefType < 2 THEN tCore_Refrn_0.iBodyId ELSE 0 END)[iBodyId], 
                        --SUM((abs(tCore_Refrn_0.mBaseAmount) - tCore_Refrn_0.mExchangeDiff) * sign(tCore_Refrn_0.mBaseAmount)) [mAmount],
                        SUM(CASE WHEN tCore_Refrn_0.mBaseAmount >= 0 AND tCore_Refrn_0.mExchangeDiff >= 0 THEN tCore_Refrn_0.mBaseAmount - tCore_Refrn_0.mExchangeDiff 
                            WHEN tCore_Refrn_0.mBaseAmount >= 0 AND tCore_Refrn_0.mExchangeDiff <= 0 THEN tCore_Refrn_0.mBaseAmount - tCore_Refrn_0.mExchangeDiff 
					        WHEN tCore_Refrn_0.mBaseAmount < 0 AND tCore_Refrn_0.mExchangeDiff >= 0 THEN tCore_Refrn_0.mBaseAmount - tCore_Refrn_0.mExchangeDiff 
					        WHEN tCore_Refrn_0.mBaseAmount < 0 AND tCore_Refrn_0.mExchangeDiff <= 0 THEN tCore_Refrn_0.mBaseAmount - tCore_Refrn_0.mExchangeDiff END)[mBaseAmount],
                        SUM(CASE WHEN iRefType < 2 THEN iRefType ELSE 0 END) [iRefType],
                      sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then CASE WHEN tCore_Refrn_0.mBaseAmount >= 0 AND tCore_Refrn_0.mExchangeDiff >= 0 THEN tCore_Refrn_0.mBaseAmount - tCore_Refrn_0.mExchangeDiff 
                            WHEN tCore_Refrn_0.mBaseAmount >= 0 AND tCore_Refrn_0.mExchangeDiff <= 0 THEN tCore_Refrn_0.mBaseAmount - tCore_Refrn_0.mExchangeDiff 
					        WHEN tCore_Refrn_0.mBaseAmount < 0 AND tCore_Refrn_0.mExchangeDiff >= 0 THEN tCore_Refrn_0.mBaseAmount - tCore_Refrn_0.mExchangeDiff 
					        WHEN tCore_Refrn_0.mBaseAmount < 0 AND tCore_Refrn_0.mExchangeDiff <= 0 THEN tCore_Refrn_0.mBaseAmount - tCore_Refrn_0.mExchangeDiff END else 0 end) OnlyPDCBaseAmount,



							SUM(CASE WHEN tCore_Refrn_0.mLocalAmount >= 0 AND tCore_Refrn_0.mLocalExchangeDiff >= 0 THEN tCore_Refrn_0.mLocalAmount - tCore_Refrn_0.mLocalExchangeDiff 
                            WHEN tCore_Refrn_0.mLocalAmount >= 0 AND tCore_Refrn_0.mLocalExchangeDiff <= 0 THEN tCore_Refrn_0.mLocalAmount - tCore_Refrn_0.mLocalExchangeDiff 
					        WHEN tCore_Refrn_0.mLocalAmount < 0 AND tCore_Refrn_0.mLocalExchangeDiff >= 0 THEN tCore_Refrn_0.mLocalAmount - tCore_Refrn_0.mLocalExchangeDiff 
					        WHEN tCore_Refrn_0.mLocalAmount < 0 AND tCore_Refrn_0.mLocalExchangeDiff <= 0 THEN tCore_Refrn_0.mLocalAmount - tCore_Refrn_0.mLocalExchangeDiff END)[mLocalAmount],
                      
                  sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then mLocalAmount else 0 end) OnlyPDCLocalamount,

							sum(mAmount) mTranAmount,
							sum(case when (tCore_Header_0.iVoucherType& 0xff00  in (5888,7168)) then mAmount else 0 end) OnlyPDCTranamount



                        FROM tCore_Refrn_0 WITH (READUNCOMMITTED)
                        JOIN tCore_Data_0 ON tCore_Data_0.iBodyId = tCore_Refrn_0.iBodyId
                        JOIN tCore_Header_0 ON tCore_Data_0.iHeaderId = tCore_Header_0.iHeaderId
                        --WHERE tCore_Data_0.bSuspendUpdateFA <> 1 AND tCore_Header_0.bSuspended = 0 
                        --AND tCore_Data_0.iDueDate <= @Date 
                        WHERE tCore_Data_0.bSuspendUpdateFA <> 1 AND tCore_Data_0.iAuthStatus IN(0,1) AND tCore_Header_0.bSuspended = 0 and (tCore_Header_0.iVoucherClass not in (5888,7168) or tCore_Data_0.bPdc=0 or tCore_Data_0.bUpdateFA=1)
                            AND (tCore_Header_0.iDate BETWEEN 0 AND @Date or tCore_Header_0.iVoucherClass = 256)   AND (tCore_Data_0.bUpdateFA = 1 OR tCore_Data_0.bPdc=0) 
                            GROUP BY iRef, tCore_Refrn_0.iCode
                        HAVING SUM(CASE WHEN tCore_Refrn_0.mBaseAmount >= 0 AND tCore_Refrn_0.mExchangeDiff >= 0 THEN tCore_Refrn_0.mBaseAmount - tCore_Refrn_0.mExchangeDiff 
                            WHEN tCore_Refrn_0.mBaseAmount >= 0 AND tCore_Refrn_0.mExchangeDiff <= 0 THEN tCore_Refrn_0.mBaseAmount - tCore_Refrn_0.mExchangeDiff 
					        WHEN tCore_Refrn_0.mBaseAmount < 0 AND tCore_Refrn_0.mExchangeDiff >= 0 THEN tCore_Refrn_0.mBaseAmount - tCore_Refrn_0.mExchangeDiff 
					        WHEN tCore_Refrn_0.mBaseAmount < 0 AND tCore_Refrn_0.mExchangeDiff <= 0 THEN tCore_Refrn_0.mBaseAmount - tCore_Refrn_0.mExchangeDiff END) <> 0
                    ) ParentRef
                    JOIN tCore_Data_0 ParentData ON ParentData.iBodyId = ParentRef.iBodyId
                    JOIN tCore_Header_0 ParentHeader ON ParentData.iHeaderId = ParentHeader.iHeaderId
                    LEFT JOIN tCore_Data_0 tCore_Data_0 ON ParentRef.iBodyId = tCore_Data_0.iBodyId 
                    LEFT JOIN tCore_Header_0 ON tCore_Data_0.iHeaderId = tCore_Header_0.iHeaderId
                    JOIN cCore_Vouchers_0 WITH (READUNCOMMITTED) ON cCore_Vouchers_0.iVoucherType = tCore_Header_0.iVoucherType
                    JOIN vrCore_Account ON vrCore_Account.iMasterId = ParentRef.iCode AND vrCore_Account.iTreeId = 0
                    JOIN mCore_AccountLanguage ON vrCore_Account.iMasterId = mCore_AccountLanguage.iMasterId AND mCore_AccountLanguage.iLanguageId = 0
                    --join #MasterIdTable MasterIdTable on  vrCore_Account.iMasterId=MasterIdTable.iMasterId
                    LEFT JOIN tCore_Indta_0 ON tCore_Data_0.iBodyId = tCore_Indta_0.iBodyId
                    full outer join( Select mCore_Account_Props.iParentId iMasterId, tCore_Refrn_0.iCode, sum(case when mBaseAmount<0 then
	                        (abs(mBaseAmount)+isnull(mExchangeDiff,0)) * sign(mBaseAmount) 
	                        else (abs(mBaseAmount)-isnull(mExchangeDiff,0)) * sign(mBaseAmount)  end) mFBaseAmount, sum(mAmount) mFAmount, 
										sum(case when mLocalAmount<0 then
	                        (abs(mLocalAmount)+isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount) 
	                        else (abs(mLocalAmount)-isnull(mLocalExchangeDiff,0)) * sign(mLocalAmount)  end ) mFLocalAmount 
                                        from tCore_Refrn_0
                                        inner join tCore_Data_0 on tCore_Refrn_0.iBodyId= tCore_Data_0.iBodyId
										inner join tCore_Header_0 on tCore_Data_0.iHeaderId= tCore_Header_0.iHeaderId
                                        LEFT JOIN tCore_Indta_0 ON tCore_Data_0.iBodyId = tCore_Indta_0.iBodyId 
										join dbo.[fCore_GetAccountClubBy]() mCore_Account_Props on isnull(tCore_Refrn_0.iCode,0)=mCore_Account_Props.iMasterId
                    					 inner join 
						 (Select iRef from tCore_Refrn_0 a
                                        inner join tCore_Data_0 b on a.iBodyId= b.iBodyId
										inner join tCore_Header_0 c on b.iHeaderId= c.iHeaderId
                                        
										 where c.iDate>@Date and iRefType=0) FutureRef on tCore_Refrn_0.iRef=FutureRef.iRef
                        inner join mCore_Account on tCore_Refrn_0.iCode=mCore_Account.iMasterId
					    
						 where tCore_Header_0.iDate<=@Date and iRefType=2 
                    group by mCore_Account_Props.iParentId, tCore_Refrn_0.iCode) FutureAdjustments on ParentRef.iCode=FutureAdjustments.iCode
                    full outer join( Select mCore_Account_Props.iParentId iMasterId, mCore_Account.iMasterId iCode, sum(mAmount1) ForexExchangeAmount
                                        from tCore_Data_0 b 
										inner join tCore_Header_0 c on b.iHeaderId= c.iHeaderId
										join dbo.[fCore_GetAccountClubBy]() mCore_Account_Props on isnull(b.iCode,0)=mCore_Account_Props.iMasterId
										join mCore_Account on isnull(b.iCode,0)= mCore_Account.iMasterId and iAccountType in(5,6,7)
                     where c.iDate<=@Date and bForexFlux =1
                     group by mCore_Account_Props.iParentId   ,mCore_Account.iMasterId 
                    having sum(mAmount1)<>0) ForexExchange on ParentRef.iCode=ForexExchange.iCode
                    --Left Join vrCore_Product ON vrCore_Product.iMasterId= tCore_Indta_0.iProduct AND vrCore_Product.iTreeId = 0
                     WHERE ParentRef.iCode=@CustomerId and  tCore_Data_0.bSuspendUpdateFA <> 1 AND tCore_Header_0.bSuspended = 0 AND tCore_Data_0.iAuthStatus < 2 AND (tCore_Header_0.iDate BETWEEN 0 AND @Date or tCore_Header_0.iVoucherClass = 256)
                                             AND (tCore_Data_0.bUpdateFA = 1 OR tCore_Header_0.iVoucherType = 7168 OR tCore_Header_0.iVoucherType = 5888) GROUP BY vrCore_Account.iMasterId,vrCore_Account.sName Having SUM(mBaseAmount)<>0 --ORDER BY vrCore_Account.iMasterId
) t on 1=1
", iAccountId);
                // The batch always yields two rows. The first is the "due" row: amounts posted up
                // to today, bucketed by due date. The second is the "overdue" row, limited to
                // references whose due date is on or before today. Without a GROUP BY, each half
                // of the UNION ALL aggregates to exactly one row, even when the account has no
                // matching entries.
                IDataReader idrAgeingAnalysis = objDB.ExecuteReader(CommandType.Text, sqlCmdText);

                // lstFields collects the arrays in arrival order: index 0 is the normalised header
                // array, index 1 the first data row and index 2 the second data row. The slicing
                // code reads exactly these three indexes. An empty result makes lstFields[0] throw
                // and a one-row result makes lstFields[2] throw; both reach the catch, and the
                // caller gets null.
                List<object[]> lstFields = new List<object[]>();
                // lstHeader is filled only while the first row is read, with one normalised name
                // per column, in the same order as the SELECT list. It is copied to an array once,
                // so later changes to the list would not reach lstFields.
                List<object> lstHeader = new List<object>();
                // lstData holds the first row's values, with DBNull replaced by 0. For every query
                // this row is the half filtered on posting date, which the slicing code stores as
                // AmountDue.
                List<object> lstData = new List<object>();
                // lstMenu is never cleared, so each ToArray call below takes a copy of everything
                // gathered so far. With a third nine-column row, the array added for that row
                // would hold 18 values: the second row's followed by the third's.
                List<object> lstMenu = new List<object>();
                // Tranasction is always filled and always added first. For AgeingType 3 it carries
                // the transaction-currency block. For 0, 1 and 2 it is the only result object and
                // carries whichever currency the query produced, with CurrencyName set to match.
                AgeingAnalysisDynamic Tranasction = new AgeingAnalysisDynamic();
                // Base receives data only in the AgeingType 3 branch, where it takes columns 9 to
                // 17 of each data row.
                AgeingAnalysisDynamic Base = new AgeingAnalysisDynamic();
                // Local receives data only in the AgeingType 3 branch, where it takes columns 18
                // to 26 of each data row.
                AgeingAnalysisDynamic Local = new AgeingAnalysisDynamic();

                // ageingFields is the returned list. The Add calls fix its order: Transaction,
                // Base and then Local for AgeingType 3, or a single entry otherwise. Callers can
                // therefore index it by position as well as by CurrencyName.
                List<AgeingAnalysisDynamic> ageingFields = new List<AgeingAnalysisDynamic>();

                // i counts the header passes already made and only ever goes from 0 to 1, so it
                // works as a flag. The first Read takes the header branch and every later Read
                // takes the else branch.
                int i = 0;
                // Read moves through the batch's single result set one row at a time until it is
                // exhausted. The PRINT in the AgeingType 3 batch sends an informational message,
                // not a result set, so it adds no row here.
                while (idrAgeingAnalysis.Read())
                {
                    // j is the column index within the current row. Both branches set it to 0
                    // again before their column loop, so the value set here is only a starting
                    // point.
                    int j = 0;
                    // Only the first row supplies the column names. lstFields therefore starts
                    // with the header array followed by the first data row, and each later row is
                    // appended after them.
                    if (i == 0)
                    {
                        // The column index is reset before the first row's columns are walked,
                        // which fills the header and value lists in step.
                        j = 0;
                        // FieldCount is fixed for the result set: 9 for AgeingType 0, 1 and 2, and
                        // 27 for AgeingType 3. UNION ALL requires both halves of a query to return
                        // the same number of columns, so the second row always has the same width.
                        while (j < idrAgeingAnalysis.FieldCount)
                        {
                            // Headers are normalised so that one header list fits every currency.
                            // Spaces, hyphens and '>' are removed first. For example, "0-30 Days
                            // In Base" becomes "030DaysInBase" and then "030Days", and "[>360
                            // Days]" becomes "360Days".
                            String sHeader = Convert.ToString(idrAgeingAnalysis.GetName(j)).Trim().Replace(" ", "").Replace("-", "").Replace(">", "");
                            // The "Base" test runs before the "Local" test, so a name containing
                            // both words loses only "Base". "Ledger Base Balance" becomes
                            // "LedgerBalance", and "UnadjsutedBaseAmount" becomes
                            // "UnadjsutedAmount".
                            if (sHeader.Contains("InBase") || sHeader.Contains("Base"))
                            {
                                // "InBase" is stripped before "Base". Stripping "Base" first would
                                // leave a stray "In", so "030DaysInBase" would turn into
                                // "030DaysIn".
                                sHeader = sHeader.Replace("InBase", "");
                                // This removes any remaining "Base". For names already cleaned of
                                // "InBase" it changes nothing. "PDCBaseAmount" becomes "PDCAmount"
                                // and "BalanceBaseAmount" becomes "BalanceAmount", so the
                                // single-currency base query ends up with exactly the nine headers
                                // of the transaction query.
                                sHeader = sHeader.Replace("Base", "");
                            }
                            else if (sHeader.Contains("InLocal") || sHeader.Contains("Local"))
                            {
                                // The same ordering applies here as for Base. "Balance Local
                                // Amount" becomes "BalanceAmount", which matches the
                                // transaction-currency header.
                                sHeader = sHeader.Replace("InLocal", "");
                                // This removes any remaining "Local": "PDCLocalAmount" becomes
                                // "PDCAmount", "LedgerLocalBalance" becomes "LedgerBalance" and
                                // "UnadjsutedLocalAmount" becomes "UnadjsutedAmount". The else
                                // means this runs only for names without "Base".
                                sHeader = sHeader.Replace("Local", "");
                            }

                            // Headers are taken from the result set's column names, and a UNION
                            // ALL takes its names from its first SELECT only. Names spelt
                            // differently in a second half, such as Unadjustedamount or
                            // UnAdjustedBaseAmount in the AgeingType 3 batch, therefore never
                            // appear here. Renaming a column in a first half changes the header
                            // the caller sees.
                            lstHeader.Add(sHeader);
                            // Aggregates over no matching rows come back as DBNull, and so do the
                            // columns from the left join in the AgeingType 3 overdue half. These
                            // are stored as 0 so that every cell holds a value.
                            lstData.Add((idrAgeingAnalysis[j] == System.DBNull.Value) ? 0 : idrAgeingAnalysis[j]);
                            // Moves to the next column. The loop ends when j reaches FieldCount,
                            // so every column of the first row gets both a header and a value, in
                            // matching positions.
                            j++;
                        }
                        // The header array goes in first, at index 0, so the slicing code can take
                        // labels from lstFields[0] for every currency.
                        lstFields.Add(lstHeader.ToArray());
                        // The first data row goes in at index 1 and becomes AmountDue in every
                        // result object. lstData is filled only in this branch, so this array
                        // always has exactly FieldCount entries.
                        lstFields.Add(lstData.ToArray());
                        // Incrementing i only after both arrays are stored is what sends every
                        // later row to the else branch. Headers are therefore never taken from a
                        // second row.
                        i = i + 1;
                    }
                    else
                    {
                        // The column index is reset for a row after the first, so the loop below
                        // starts at column 0 again.
                        j = 0;
                        // The loop runs over the same column count as the first row, because all
                        // rows of one result set share FieldCount.
                        while (j < idrAgeingAnalysis.FieldCount)
                        {
                            // lstMenu is created once, outside the loop, and each later row is
                            // added to it. With the two rows this query returns, it holds exactly
                            // the second row's values.
                            lstMenu.Add((idrAgeingAnalysis[j] == System.DBNull.Value) ? 0 : idrAgeingAnalysis[j]);
                            // The 0 stored for DBNull is a boxed int, while other cells keep
                            // whatever type the reader returned. Code reading these arrays should
                            // therefore convert each value rather than cast it to one fixed type.
                            j++;
                        }
                        // This copy of lstMenu is appended after the header array and the
                        // first-row array, so the second row lands at index 2, which the slicing
                        // code stores as AmountOverDue.
                        lstFields.Add(lstMenu.ToArray());
                    }
                }
                // The reader is closed only on the success path. An exception thrown while reading
                // skips this line.
                idrAgeingAnalysis.Close();

                // With AgeingType 3 each row holds 27 columns, nine per currency, in this order:
                // transaction at 0-8, base at 9-17 and local at 18-26. Each block of nine is five
                // age buckets, then ledger balance, PDC amount, unadjusted amount and balance
                // amount. The slice offsets below depend on this column order in the SQL.
                if (AgeingType == 3)
                {
                    // fields is a scratch list that is made new before each assignment. Each of
                    // the nine properties set below therefore receives its own list object holding
                    // exactly one array.
                    List<object[]> fields = new List<object[]>();
                    // lstFields[0] is the header array, lstFields[1] is the due row and
                    // lstFields[2] is the overdue row. GetRange(0, 9) throws if the query returns
                    // fewer than nine columns, and the catch then turns that into a null result.
                    fields.Add(lstFields[0].ToList<object>().GetRange(0, 9).ToArray());
                    // CurrencyName values are fixed literals. Callers that look up a currency by
                    // name must match "Transaction", "Base" and "Local" exactly.
                    Tranasction.CurrencyName = "Transaction";
                    // Fields holds one array: the first nine normalised headers, which for
                    // AgeingType 3 come from the transaction column names of the first SELECT.
                    Tranasction.Fields = fields;

                    // A new list for AmountDue, so it does not share a list object with Fields.
                    fields = new List<object[]>();
                    // Columns 0 to 8 of the first row are the transaction block of the first half.
                    // That half keeps signs, and because both flags are 1, each bucket sums only
                    // references whose net WithPDCAdj is negative. For example, nets of -200 and
                    // 150, both 20 days after their header date, give -200 in the first bucket.
                    // The 150 shows only in UnadjsutedAmount, and only when that reference's
                    // summed iRefType is 0.
                    fields.Add(lstFields[1].ToList<object>().GetRange(0, 9).ToArray());
                    // AmountDue gets the signed transaction slice of the first row.
                    Tranasction.AmountDue = fields;

                    // Another new list, this one for AmountOverDue.
                    fields = new List<object[]>();
                    // Columns 0 to 8 of the second row come from the left-joined subquery. Its
                    // buckets start at a difference above 0 days, so amounts due today or later
                    // are left out, and they sum mTranAmount with no sign filter. Ledger Balance
                    // there is SUM(mTranAmount) plus the average of mFBaseAmount, so a total of
                    // 500 and an average of -50 give 450. Balance Amount is SUM(mTranAmount)
                    // alone.
                    fields.Add(lstFields[2].ToList<object>().GetRange(0, 9).ToArray());
                    // AmountOverDue gets the transaction slice of the second row.
                    Tranasction.AmountOverDue = fields;

                    // Transaction is added first, so it is always at index 0 of the result.
                    ageingFields.Add(Tranasction);

                    // A new list for Base.Fields.
                    fields = new List<object[]>();
                    // Base and Local reuse the first nine normalised headers. Normalisation makes
                    // them identical to the transaction headers, so the three currency blocks
                    // share one set of labels.
                    fields.Add(lstFields[0].ToList<object>().GetRange(0, 9).ToArray());
                    // The base object is labelled here and is added second.
                    Base.CurrencyName = "Base";
                    // Base.Fields holds the same nine labels as Transaction.Fields. ToList,
                    // GetRange and ToArray each make a new array, so the three objects do not
                    // share one header array.
                    Base.Fields = fields;

                    // A new list for Base.AmountDue.
                    fields = new List<object[]>();
                    // GetRange(9, 9) takes the base-currency block, columns 9 to 17 of the due
                    // row.
                    fields.Add(lstFields[1].ToList<object>().GetRange(9, 9).ToArray());
                    // Base due values are columns 9 to 17 of the first row: buckets of negative
                    // WithPDCBaseAdj per reference, where each row's base amount has its exchange
                    // difference taken off and a null difference counts as 0. PDCBaseAmount sums
                    // only rows whose voucher type, with its low byte cleared by & 0xff00, is 5888
                    // or 7168. For example, 5893 & 0xff00 gives 5888.
                    Base.AmountDue = fields;

                    // A new list for Base.AmountOverDue.
                    fields = new List<object[]>();
                    // Base overdue values are columns 9 to 17 of the second row. Unlike the
                    // transaction and local blocks, Ledger Base Balance there also adds the
                    // average ForexExchangeAmount. That is the nonzero sum of mAmount1 on rows
                    // with bForexFlux set, for accounts whose iAccountType is 5, 6 or 7. In
                    // ParentRef, a row with a null mExchangeDiff matches none of the CASE
                    // branches, so it yields NULL and adds nothing to mBaseAmount.
                    fields.Add(lstFields[2].ToList<object>().GetRange(9, 9).ToArray());
                    // AmountOverDue gets the base slice of the second row.
                    Base.AmountOverDue = fields;

                    // Base is added second, at index 1.
                    ageingFields.Add(Base);

                    // A new list for Local.Fields.
                    fields = new List<object[]>();
                    // Local also reuses the transaction labels, columns 0 to 8 of the header
                    // array, which match the local names once normalised.
                    fields.Add(lstFields[0].ToList<object>().GetRange(0, 9).ToArray());
                    // The local object is labelled here and is added third.
                    Local.CurrencyName = "Local";
                    // Local.Fields gets its own copy of the nine labels.
                    Local.Fields = fields;

                    // A new list for Local.AmountDue.
                    fields = new List<object[]>();
                    // GetRange(18, 9) takes the local-currency block, columns 18 to 26.
                    fields.Add(lstFields[1].ToList<object>().GetRange(18, 9).ToArray());
                    // Local due values are columns 18 to 26 of the first row. They follow the base
                    // block, with mLocalAmount and mLocalExchangeDiff in place of the base
                    // columns. A row with mLocalAmount -80 and mLocalExchangeDiff 5 contributes
                    // (80 + 5) * -1 = -85.
                    Local.AmountDue = fields;

                    // A new list for Local.AmountOverDue.
                    fields = new List<object[]>();
                    // Local overdue values are columns 18 to 26 of the second row. Ledger Local
                    // Balance there is SUM(mLocalAmount) plus the average of mFBaseAmount, the
                    // base-amount total from FutureAdjustments. PDCLocalAmount sums the raw
                    // mLocalAmount of rows whose masked voucher type is 5888 or 7168, without
                    // taking off the exchange difference.
                    fields.Add(lstFields[2].ToList<object>().GetRange(18, 9).ToArray());
                    // AmountOverDue gets the local slice of the second row.
                    Local.AmountOverDue = fields;

                    // Local is added last, at index 2.
                    ageingFields.Add(Local);
                }
                else
                {
                    // For a single-currency query there are exactly nine columns, so each slice
                    // below takes the whole row. The currency label comes from AgeingType: 0 is
                    // Transaction, 1 is Base and 2 is Local.
                    List<object[]> fields = new List<object[]>();
                    // Fields for the single currency are all nine normalised headers, which are
                    // the same for queries 0, 1 and 2 once normalised.
                    fields.Add(lstFields[0].ToList<object>().GetRange(0, 9).ToArray());
                    // Three separate ifs choose the label, and for AgeingType 0, 1 or 2 exactly
                    // one matches. Other values never reach this point with data: their empty
                    // batch either fails at the database call or returns no rows, so lstFields[0]
                    // throws first.
                    if (AgeingType == 0)
                    {
                        // "Transaction" labels the AgeingType 0 query, whose buckets use
                        // WithOutPDCAdj. Rows counted in PDCAmount therefore do not reach its
                        // buckets.
                        Tranasction.CurrencyName = "Transaction";
                    }
                    // AgeingType 1 produced base-currency columns, net of each row's exchange
                    // difference.
                    if (AgeingType == 1)
                    {
                        // The single result object takes the Base label, and its values are base
                        // amounts.
                        Tranasction.CurrencyName = "Base";
                    }
                    // AgeingType 2 produced local-currency columns, net of each row's local
                    // exchange difference.
                    if (AgeingType == 2)
                    {
                        // The single result object takes the Local label, and its values are local
                        // amounts.
                        Tranasction.CurrencyName = "Local";
                    }
                    // Fields gets the header slice for whichever currency was queried.
                    Tranasction.Fields = fields;

                    // A new list for AmountDue.
                    fields = new List<object[]>();
                    // AmountDue is the first half, limited to headers dated from 0 up to the
                    // current date. Its first bucket takes every difference of 30 days or less,
                    // negative ones included. A reference due 10 days from now has a difference of
                    // -10 and lands in 0-30. One due 45 days ago lands in 30-60, and one due
                    // exactly 60 days ago still lands in 30-60.
                    fields.Add(lstFields[1].ToList<object>().GetRange(0, 9).ToArray());
                    // Each reference contributes one row to these sums. Its iDueDate is the sum of
                    // due dates over its rows with iRefType 0 or 1, so a reference with one such
                    // row ages by that row's due date. A reference with only iRefType 2 rows gets
                    // iDueDate 0 and iRefType 0.
                    Tranasction.AmountDue = fields;

                    // A new list for AmountOverDue.
                    fields = new List<object[]>();
                    // AmountOverDue is the second half, where the due-date filter applies to each
                    // reference row's own iDueDate before grouping, adjustment rows included. A
                    // reference with an adjustment row due after today therefore appears here
                    // without that adjustment. Its buckets are still absolute values of the same
                    // sign-filtered sums.
                    fields.Add(lstFields[2].ToList<object>().GetRange(0, 9).ToArray());
                    // AmountOverDue gets the whole nine-column second row.
                    Tranasction.AmountOverDue = fields;

                    // This single entry is the whole result for AgeingType 0, 1 or 2.
                    ageingFields.Add(Tranasction);
                }

                // The result holds one entry for AgeingType 0, 1 or 2, and three entries
                // (Transaction, Base, Local) for AgeingType 3. Each entry carries headers, a due
                // row and an overdue row.
                return ageingFields;
            }
            catch (Exception)
            {
                // Callers must handle a null return for any failure after logging, including a
                // reader fault or a short row.
                return null;
            }
        }

        
    }
}
