/*
 * Builds the rows shown in an info panel for one master record, picking one of four paths from the
 * panel's Buildfrom value. With value 3 it makes a single row of computed figures: each variable
 * column's code picks either a helper call or a SQL aggregate, built from string templates over
 * tables suffixed with the year id, and numeric results are then formatted with the panel's
 * precision and culture. Values 1 and 4 select columns from a named table for the record, and any
 * other value wraps a query the caller supplies. All paths share the lazily opened m_db handle and
 * the lock-hint string. On any exception the method returns null and puts a message in
 * strErrorMsg.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.DatabaseFactory;
using Focus.Common;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.TranSettings.DataStructs;
using Masters= Focus.Masters.BL;
using Focus.Company.DataStructs;
namespace Focus.Masters.BL
{
	public partial class MasterCustomization
	{
		/// <summary>
		/// Returns the panel rows as an array of object arrays, one inner array per result row. The
		/// Buildfrom 3 path always returns exactly one row, with one cell per variable column. The
		/// table and query paths return one row per reader row, or an empty array when nothing
		/// matches. Callers must treat a null result as failure and read strErrorMsg, which is the
		/// only place the exception text survives.
		/// </summary>
		private object[][] GetIPData(InfoPanelParam objInfoPanel,int iCompanyId,int iUserId, ref string strErrorMsg)
		{
            MasterCustomization objmastercustomization = new MasterCustomization();
            // m_db is an instance field, so the connection wrapper is fetched once per instance
            // and then reused by later calls. GetPreferenceValue and GetCurrencyDecimal below take
            // it by ref and so share the same handle.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1);
            }
            // The year id fills the {2} placeholder in nearly every template below, where it
            // becomes the table-name suffix. For example, a year id of 5 turns tCore_Data_{2} into
            // tCore_Data_5, so each figure reads only that year's transaction tables.
            int iYearId = FConvert.GetYearId(iCompanyId);
            // Declared outside the try block so that the finally block can still reach the
            // command's connection after an exception.
            DbCommand objCmd = null;
            // An empty strQuery means there is no SQL to run for the current column. Cases that
            // fill their cell directly through a helper leave it empty, which skips the reader
            // step. It is also reset after each execution, so one column's query never runs again
            // for the next column.
            string strQuery = string.Empty;
            object[] objArr = null;
            // Holds the caption of the variable column being worked on, so the error message in
            // the catch block can name the figure that failed. It stays empty on the table and
            // query paths.
            string strColumn = "";
            // When m_IsMemory is set no hint is added; otherwise every table name that has
            // lock_hints concatenated after it is read with READUNCOMMITTED. Some templates write
            // WITH (READUNCOMMITTED) literally on the reference tables and pending views, so those
            // keep the hint either way. The table paths further down reassign this variable by
            // their own rule.
            string lock_hints = m_IsMemory ? "" : "WITH(READUNCOMMITTED)";

            try
            {
                // Collects every result row. Only the Buildfrom 3 path and the generic reader at
                // the end ever add to it.
                List<object[]> lstRows = new List<object[]>();
                // Caches a preference value across loop iterations. The first price code that
                // finds it at 0 calls GetPreferenceValue(4, 10, ...), and later price codes in the
                // same panel reuse the result. For instance, a panel showing PSP and PPPV1 makes
                // one preference lookup, not two. If the lookup itself returns 0, the next price
                // code looks it up again.
                int iDPPref = 0;
                // Computed-figure mode: every entry in VariableColumns becomes one cell of a
                // single output row, in the same order.
                if (objInfoPanel.Buildfrom == 3)
                {
                    // The row is sized to the number of variable columns, so cell j always matches
                    // VariableColumns[j]. The values in it are replaced during the loop but the
                    // array itself is never resized.
                    if (objInfoPanel.VariableColumns != null)
                        objArr = new object[objInfoPanel.VariableColumns.Length];
                    // Each pass either sets strQuery for a SQL aggregate or writes the cell
                    // directly. The shared execute-and-format step after the switch then finishes
                    // the cell.
                    for (int j = 0; j < objInfoPanel.VariableColumns.Length; j++)
                    {
                        strColumn = objInfoPanel.VariableColumns[j].Caption.ToString();
                        // The switch is keyed on the column's code string. Codes with no case fall
                        // to default, which asks the database for a master variable by that name.
                        // In C# the position of default among the cases does not change which case
                        // matches.
                        switch (objInfoPanel.VariableColumns[j].Code.ToString())
                        {
                            default:
                                // Calls the stored procedure pCore_GetMasterVariableValue with the
                                // code as the variable name, the record id as @iMasterId and body
                                // id 0, then selects the output parameter as OutputValue. Single
                                // quotes in the code are doubled so the name stays inside the
                                // N'...' literal; for example, a code A'B is sent as N'A''B'.
                                strQuery = string.Format(@"DECLARE @Value nvarchar(4000)
                                                                    EXEC	[dbo].[pCore_GetMasterVariableValue] @sVariableName = N'{0}',@iMasterId = {1},@iBodyId = 0,@Value = @Value OUTPUT
                                                                    SELECT	@Value as N'OutputValue'", objInfoPanel.VariableColumns[j].Code.ToString().Replace("'", "''"), objInfoPanel.RecordId);
                                break;
                            // ACU and ACRD both take their value from GetAmountReceivableDue with
                            // the same record, tag and company. The object created first is
                            // overwritten at once by the helper's result.
                            case "ACU":
                                objArr[j] = new object();
                                // The helper reports its errors through the same strErrorMsg
                                // reference the caller passed in.
                                objArr[j] = GetAmountReceivableDue(objInfoPanel.RecordId, objInfoPanel.TagId, ref strErrorMsg, iCompanyId);
                                break;
                            case "ACRD":
                                objArr[j] = new object();
                                objArr[j] = GetAmountReceivableDue(objInfoPanel.RecordId, objInfoPanel.TagId, ref strErrorMsg, iCompanyId);
                                break;
                            // PendingRef groups the year's reference rows by iRef and iCode and
                            // keeps only groups whose amounts do not net to zero, meaning
                            // references still open. Its iBodyId is the sum of body ids over rows
                            // with iRefType below 2, so when one such row exists per reference it
                            // is that row's body id, and the join then finds the originating data
                            // line. This case keeps negative balances of accounts whose type is 5
                            // or 7 that are due on or before today.
                            case "ATRAOT":
                                // Worked example: reference R1 has rows of -500 and +200, which
                                // net to -300 and are kept. Reference R2 has rows of -100 and
                                // +100, which net to 0 and are dropped by HAVING. The result is
                                // abs(-300) cast to decimal(18,2), giving 300.00. Because abs is
                                // applied after summing, it turns a negative total into a positive
                                // figure.
                                strQuery = string.Format(@"Select abs(cast(sum(PendingRef.mAmount) as decimal(18,2))) as OutputValue
                                    from (SELECT     iRef ,tCore_Refrn.iCode, SUM(CASE WHEN iRefType < 2 THEN iBodyId ELSE 0 END) AS iBodyId, SUM(mAmount) AS mAmount
                                    FROM         dbo.tCore_Refrn_{2} tCore_Refrn  WITH (READUNCOMMITTED) 
                                    GROUP BY  iRef ,iCode
                                    HAVING      (SUM(mAmount) <> 0)) PendingRef 
                                    inner join tCore_Data_{2}  " + lock_hints + @"  on tCore_Data_{2}.iBodyId=PendingRef.iBodyId
                                    where PendingRef.mAmount<0 and PendingRef.iCode IN(Select iMasterId from mCore_Account " + lock_hints + @"  where iAccountType in(5,7)) 
                                    and tCore_Data_{2}.iFaTag= case when {2}>0 then {2} else tCore_Data_{2}.iFaTag end
                                    and tCore_Data_{2}.iDueDate<=dbo.DateToInt(  dbo.fCore_GetDate())
                                    ", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Same open-reference total as ATRAOT, but restricted to the record
                            // itself (iCode equals the record id) instead of every account of
                            // types 5 and 7. It still keeps only negative balances due on or
                            // before today.
                            case "ATRAOTC":
                                strQuery = string.Format(@"Select abs(cast(sum(PendingRef.mAmount) as decimal(18,2))) as OutputValue
                                    from (SELECT     iRef ,tCore_Refrn.iCode, SUM(CASE WHEN iRefType < 2 THEN iBodyId ELSE 0 END) AS iBodyId, SUM(mAmount) AS mAmount
                                    FROM         dbo.tCore_Refrn_{2} tCore_Refrn  WITH (READUNCOMMITTED) 
                                    GROUP BY  iRef ,iCode
                                    HAVING      (SUM(mAmount) <> 0)) PendingRef 
                                    inner join tCore_Data_{2}  " + lock_hints + @"  on tCore_Data_{2}.iBodyId=PendingRef.iBodyId
                                    where PendingRef.mAmount<0 and PendingRef.iCode ={0}
                                    and tCore_Data_{2}.iFaTag= case when {2}>0 then {2} else tCore_Data_{2}.iFaTag end
                                    --and tCore_Data_{2}.iDueDate<=dbo.DateToInt(  CAST( cast(DATEPART(YYYY, dbo.fCore_GetDate()) as varchar(4)) +'-'+ cast(DATEPART(MM, dbo.fCore_GetDate()) as varchar(2))+'-01' as datetime))
                                    and tCore_Data_{2}.iDueDate<=dbo.DateToInt(  dbo.fCore_GetDate())
                                    ", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Open-reference total on the positive side, for accounts of type 6 or
                            // 7 whose due date is today or earlier. Inside the derived table the
                            // pattern "col = case when X>0 then X else col end" filters only when
                            // X is positive. With a record id of 0, iCode = iCode matches every
                            // row whose iCode is not NULL, so no account filter is applied at that
                            // stage.
                            case "ATPAOT":
                                strQuery = string.Format(@"Select abs(cast(sum(PendingRef.mAmount) as decimal(18,2))) as OutputValue
                                    from (SELECT     iRef ,tCore_Refrn.iCode, SUM(CASE WHEN iRefType < 2 THEN iBodyId ELSE 0 END) AS iBodyId, SUM(mAmount) AS mAmount
                                    FROM         dbo.tCore_Refrn_{2} tCore_Refrn  WITH (READUNCOMMITTED) 
	                                where iCode=case when {0}>0 then {0} else iCode end   and iDep = case when {1}>0 then {1} else iDep end  
                                    GROUP BY  iRef ,iCode
                                    HAVING      (SUM(mAmount) <> 0)) PendingRef
                                    inner join tCore_Data_{2}  " + lock_hints + @"  on tCore_Data_{2}.iBodyId=PendingRef.iBodyId
                                    where PendingRef.mAmount>0 and PendingRef.iCode IN( Select iMasterId from mCore_Account " + lock_hints + @" where iAccountType in(6,7))
                                    and tCore_Data_{2}.iFaTag= case when {2}>0 then {2} else tCore_Data_{2}.iFaTag end
                                    --and tCore_Data_{2}.iDueDate<=dbo.DateToInt(  CAST( cast(DATEPART(YYYY, dbo.fCore_GetDate()) as varchar(4)) +'-'+ cast(DATEPART(MM, dbo.fCore_GetDate()) as varchar(2))+'-01' as datetime))
                                    and tCore_Data_{2}.iDueDate<=dbo.DateToInt(  dbo.fCore_GetDate())
                                    ", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Positive open-reference total due by today for the record's own
                            // account (iCode equals the record id). The same id and tag optionally
                            // pre-filter the reference rows on iCode and iDep.
                            case "ATPAOTV":
                                strQuery = string.Format(@"Select abs(cast(sum(PendingRef.mAmount) as decimal(18,2))) as OutputValue
                                    from (SELECT     iRef ,tCore_Refrn.iCode, SUM(CASE WHEN iRefType < 2 THEN iBodyId ELSE 0 END) AS iBodyId, SUM(mAmount) AS mAmount
                                    FROM         dbo.tCore_Refrn_{2} tCore_Refrn  WITH (READUNCOMMITTED) 
	                                where iCode=case when {0}>0 then {0} else iCode end   and iDep = case when {1}>0 then {1} else iDep end  
                                    GROUP BY  iRef ,iCode
                                    HAVING      (SUM(mAmount) <> 0)) PendingRef
                                    inner join tCore_Data_{2} " + lock_hints + @"   on tCore_Data_{2}.iBodyId=PendingRef.iBodyId
                                    where PendingRef.mAmount>0 and PendingRef.iCode ={0}
                                    and tCore_Data_{2}.iFaTag= case when {2}>0 then {2} else tCore_Data_{2}.iFaTag end
                                    --and tCore_Data_{2}.iDueDate<=dbo.DateToInt(  CAST( cast(DATEPART(YYYY, dbo.fCore_GetDate()) as varchar(4)) +'-'+ cast(DATEPART(MM, dbo.fCore_GetDate()) as varchar(2))+'-01' as datetime))
                                    and tCore_Data_{2}.iDueDate<=dbo.DateToInt(  dbo.fCore_GetDate())
                                    ", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Counts distinct voucher headers in the year's pending-sales view
                            // whose lines are due today or earlier. A positive record id filters
                            // on iBookNo and a positive tag id filters on iFaTag; a zero in either
                            // argument turns that filter into a self-comparison that matches every
                            // non-NULL value.
                            case "TPSOAOT":
                                strQuery = string.Format(@"
                                    Select COUNT(distinct tCore_Data_{2}.iHeaderId) as OutputValue from vtCore_PendingSales_{2}  WITH (READUNCOMMITTED) 
                                    inner join tCore_Indta_{2}  " + lock_hints + @"  on vtCore_PendingSales_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    inner join tCore_Data_{2}  " + lock_hints + @"  on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    where  tCore_Data_{2}.iDueDate<=dbo.DateToInt(  dbo.fCore_GetDate())
                                    --tCore_Data_{2}.iDueDate<=dbo.DateToInt(  CAST( cast(DATEPART(YYYY, dbo.fCore_GetDate()) as varchar(4)) +'-'+ cast(DATEPART(MM, dbo.fCore_GetDate()) as varchar(2))+'-01' as datetime)) 
                                    and iBookNo = case when {0}>0 then {0} else iBookNo end  
                                    and iFaTag = case when {1}>0 then {1} else iFaTag end ", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Mirror of TPSOAOT over the pending-purchases view: it counts
                            // distinct headers due by today, with the same optional book and tag
                            // filters.
                            case "TPPOAOT":
                                strQuery = string.Format(@"
                                    Select COUNT(distinct tCore_Data_{2}.iHeaderId) as OutputValue from vtCore_PendingPurchases_{2}   WITH (READUNCOMMITTED) 
                                    inner join tCore_Indta_{2} " + lock_hints + @"   on vtCore_PendingPurchases_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    inner join tCore_Data_{2} " + lock_hints + @"  on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    where tCore_Data_{2}.iDueDate<=dbo.DateToInt(  dbo.fCore_GetDate())
                                    --tCore_Data_{2}.iDueDate<=dbo.DateToInt(  CAST( cast(DATEPART(YYYY, dbo.fCore_GetDate()) as varchar(4)) +'-'+ cast(DATEPART(MM, dbo.fCore_GetDate()) as varchar(2))+'-01' as datetime)) 
                                    and iBookNo= case when {0}>0 then {0} else iBookNo end  
                                    and iFaTag = case when {1}>0 then {1} else iFaTag end ", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Counts distinct vouchers that own an open reference. Those are
                            // reference groups whose amounts do not net to zero, optionally
                            // narrowed by iCode and iDep. The count is limited to voucher types
                            // whose iVoucherType masked with 0xff00, which keeps only bits 8 to
                            // 15, equals 3328.
                            case "TPSIAOT":
                                strQuery = string.Format(@"Select COUNT(distinct tCore_Data_{2}.iHeaderId) as OutputValue from(
			                        Select iRef , SUM(CASE WHEN iRefType < 2 THEN iBodyId ELSE 0 END) AS iBodyId
			                        from tCore_Refrn_{2}   WITH (READUNCOMMITTED) 
			                        where iCode=case when {0}>0 then {0} else iCode end   and iDep = case when {1}>0 then {1} else iDep end  
			                        GROUP BY iRef
			                        having SUM(mAmount) <>0) Ref
			                        inner join tCore_Data_{2} " + lock_hints + @"   on tCore_Data_{2}.iBodyId=Ref.iBodyId
			                        inner join tCore_Header_{2}  " + lock_hints + @"  on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
			                        Where  iVoucherType&0xff00 =3328 --Sale", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Same open-reference voucher count as TPSIAOT, but for voucher types
                            // whose masked value equals 768.
                            case "TPPIAOT":
                                strQuery = string.Format(@" Select COUNT(distinct tCore_Data_{2}.iHeaderId) as OutputValue from(
			                        Select iRef , SUM(CASE WHEN iRefType < 2 THEN iBodyId ELSE 0 END) AS iBodyId
			                        from tCore_Refrn_{2}   WITH (READUNCOMMITTED) 
			                        where iCode=case when {0}>0 then {0} else iCode end   and iDep = case when {1}>0 then {1} else iDep end  
			                        GROUP BY iRef
			                        having SUM(mAmount) <>0) Ref
			                        inner join tCore_Data_{2} " + lock_hints + @"   on tCore_Data_{2}.iBodyId=Ref.iBodyId
			                        inner join tCore_Header_{2} " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
			                        Where  iVoucherType&0xff00 =768 --pruchase", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // The cell takes GetRatingResults' return value for the record. No tag
                            // is passed to this helper.
                            case "ARR":
                                objArr[j] = new object();
                                objArr[j] = GetRatingResults(objInfoPanel.RecordId, ref strErrorMsg,iCompanyId);
                                break;
                            // The cell takes GetAmountPayableDue's result for the record and tag,
                            // and any error text goes into the same strErrorMsg.
                            case "AVPD":
                                objArr[j] = new object();
                                objArr[j] = GetAmountPayableDue(objInfoPanel.RecordId, objInfoPanel.TagId, ref strErrorMsg, iCompanyId);
                                break;
                            // Adds two sets of amounts from authorised (iAuthStatus=1) vouchers
                            // that post to accounts and are not suspended. It takes negative
                            // mAmount2 values on lines where the record is iBookNo and negative
                            // mAmount1 values where it is iCode. UNION, unlike UNION ALL, removes
                            // duplicate rows before SUM, so two lines with an identical amount add
                            // once. With no matching rows SUM returns NULL, and the cell text
                            // becomes empty.
                            case "ADB":
                                strQuery = string.Format(@"Select cast(SUM(Bal) as decimal(18,2)) as OutputValue
                                                                from(
                                                                Select  mAmount2 Bal from tCore_Data_{2} " + lock_hints + @" 
                                                                inner join tCore_Header_{2} " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                                                where iBookNo={0} and iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                                                and tCore_Data_{2}.iFaTag= case when {1}>0 then {1} else tCore_Data_{2}.iFaTag end
                                                                and mAmount2<0
                                                                union
                                                                --Account Credit Total --Credit balance 
                                                                Select mAmount1 Bal from tCore_Data_{2} " + lock_hints + @" 
                                                                inner join tCore_Header_{2} " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                                                where iCode={0} and iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                                                and tCore_Data_{2}.iFaTag= case when {1}>0 then {1} else tCore_Data_{2}.iFaTag end
                                                                and mAmount1<0
                                                                ) as TotalBalance", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Same construction as ADB, but it keeps the positive amounts on each
                            // side, mAmount2 > 0 on the book side and mAmount1 > 0 on the code
                            // side.
                            case "ACB":
                                strQuery = string.Format(@"Select cast(SUM(Bal) as decimal(18,2)) as OutputValue
                                                                from(
                                                                Select  mAmount2 Bal from tCore_Data_{2} " + lock_hints + @" 
                                                                inner join tCore_Header_{2} " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                                                where iBookNo={0} and iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                                                and tCore_Data_{2}.iFaTag= case when {1}>0 then {1} else tCore_Data_{2}.iFaTag end
                                                                and mAmount2>0
                                                                union
                                                                --Account Credit Total --Credit balance 
                                                                Select mAmount1 Bal from tCore_Data_{2} " + lock_hints + @" 
                                                                inner join tCore_Header_{2} " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                                                where iCode={0} and iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                                                and tCore_Data_{2}.iFaTag= case when {1}>0 then {1} else tCore_Data_{2}.iFaTag end
                                                                and mAmount1>0
                                                                ) as TotalBalance", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // The cell takes GetCreditLimitBalance's result for the record and
                            // tag.
                            case "ACLB":
                                objArr[j] = new object();
                                objArr[j] = GetCreditLimitBalance(objInfoPanel.RecordId, objInfoPanel.TagId, ref strErrorMsg, iCompanyId);
                                break;
                            // The net balance uses UNION ALL, so every line counts even when
                            // amounts repeat, and it has no sign filter. Authorisation status
                            // below 2 admits both status 0 and status 1 vouchers. Example:
                            // book-side amounts of 500 and -200 and a code-side amount of -100 sum
                            // to 200.00.
                            case "ABAL":
                                strQuery = string.Format(@"Select cast(SUM(Bal) as decimal(18,2)) as OutputValue
                                                                from(
                                                                Select  mAmount2 Bal from tCore_Data_{2} " + lock_hints + @" 
                                                                inner join tCore_Header_{2} " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                                                where iBookNo={0} and iAuthStatus<2 and bUpdateFA=1 and bSuspendUpdateFA=0
                                                                and tCore_Data_{2}.iFaTag= case when {1}>0 then {1} else tCore_Data_{2}.iFaTag end
                                                                union all
                                                                --Account Credit Total --Credit balance 
                                                                Select mAmount1 Bal from tCore_Data_{2} " + lock_hints + @"
                                                                inner join tCore_Header_{2} " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                                                where iCode={0} and iAuthStatus<2 and bUpdateFA=1 and bSuspendUpdateFA=0
                                                                and tCore_Data_{2}.iFaTag= case when {1}>0 then {1} else tCore_Data_{2}.iFaTag end
                                                                ) as TotalBalance", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Counts distinct vouchers dated today in which the record appears as
                            // account or book. The argument order differs from most templates
                            // here: {1} is today's date from GetToday with the instance's calendar
                            // type, and {3} is the tag id.
                            case "ATET":
                                strQuery = string.Format(@"select COUNT(distinct tCore_Header_{2}.iHeaderId)  as OutputValue from   tCore_Header_{2} " + lock_hints + @"  join tCore_Data_{2} " + lock_hints + @" on tCore_Data_{2}.iHeaderId =tCore_Header_{2}.iHeaderId  
                                                        where  iDate= {1} and (iCode ={0} or iBookNo={0}) 
                                                        and tCore_Data_{2}.iFaTag= case when {3}>0 then {3} else tCore_Data_{2}.iFaTag end", objInfoPanel.RecordId, new Date().GetToday(m_objCalType).Value, iYearId, objInfoPanel.TagId, lock_hints);
                                break;

                            // Same as ATET, except it uses iDate <= today, so it counts every such
                            // voucher up to and including today in the year's tables.
                            case "ATNT":
                                strQuery = string.Format(@"select COUNT(distinct tCore_Header_{2}.iHeaderId)  as OutputValue from   tCore_Header_{2} " + lock_hints + @"  join tCore_Data_{2} " + lock_hints + @" on tCore_Data_{2}.iHeaderId =tCore_Header_{2}.iHeaderId  
                                                        where  iDate<= {1} and (iCode ={0} or iBookNo={0}) 
                                                        and tCore_Data_{2}.iFaTag= case when {3}>0 then {3} else tCore_Data_{2}.iFaTag end", objInfoPanel.RecordId, new Date().GetToday(m_objCalType).Value, iYearId, objInfoPanel.TagId, lock_hints);
                                break;
                            // ATNPI and ATNOB build the same query. Each counts distinct headers
                            // in the pending-purchases view whose lines name the record as book or
                            // account, with the optional tag filter.
                            case "ATNPI":
                                strQuery = string.Format(@"Select COUNT(distinct tCore_Data_{2}.iHeaderId) as OutputValue from vtCore_PendingPurchases_{2}   WITH (READUNCOMMITTED) 
                                    inner join tCore_Data_{2}   " + lock_hints + @"   on vtCore_PendingPurchases_{2}.iBodyId=tCore_Data_{2}.iBodyId
                                    where (iBookNo={0} or iCode={0}) and tCore_Data_{2}.iFaTag= case when {1}>0 then {1} else tCore_Data_{2}.iFaTag end", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            case "ATNOB":
                                strQuery = string.Format(@"Select COUNT(distinct tCore_Data_{2}.iHeaderId) as OutputValue from vtCore_PendingPurchases_{2}   WITH (READUNCOMMITTED) 
                                    inner join tCore_Data_{2} " + lock_hints + @"   on vtCore_PendingPurchases_{2}.iBodyId=tCore_Data_{2}.iBodyId
                                    where (iBookNo={0} or iCode={0}) and tCore_Data_{2}.iFaTag= case when {1}>0 then {1} else tCore_Data_{2}.iFaTag end", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Counts distinct pending-sales vouchers that name the record as book
                            // or account.
                            case "ATNPO":
                                strQuery = string.Format(@"Select COUNT(distinct tCore_Data_{2}.iHeaderId) as OutputValue from vtCore_PendingSales_{2}  WITH (READUNCOMMITTED) 
                                    inner join tCore_Data_{2} " + lock_hints + @"  on vtCore_PendingSales_{2}.iBodyId=tCore_Data_{2}.iBodyId
                                    where (iBookNo={0} or iCode={0}) and tCore_Data_{2}.iFaTag= case when {1}>0 then {1} else tCore_Data_{2}.iFaTag end", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Total of open references for the record, or for every account when
                            // the record id is 0 (through "case {0} when 0"). Groups are netted
                            // before summing, and abs is applied to the grand total, so positive
                            // and negative groups offset each other. For example, groups of -300
                            // and +100 give 200.00.
                            case "ATOSA":
                                strQuery = string.Format(@"Select cast(abs(sum(PendingRef.mAmount)) as decimal(18,2)) as OutputValue
                                    from (SELECT     iRef ,tCore_Refrn.iCode, SUM(CASE WHEN iRefType < 2 THEN tCore_Refrn.iBodyId ELSE 0 END) AS iBodyId, SUM(mAmount) AS mAmount
                                    FROM         dbo.tCore_Refrn_{2} tCore_Refrn  WITH (READUNCOMMITTED) 
                                    inner join tCore_Data_{2} " + lock_hints + @"  on tCore_Refrn.iBodyId=tCore_Data_{2}.iBodyId
                                    where tCore_Refrn.iCode= case {0} when 0  then tCore_Refrn.iCode else {0} end and tCore_Data_{2}.iFaTag= case when {1}>0 then {1} else tCore_Data_{2}.iFaTag end
                                    GROUP BY  tCore_Refrn.iRef ,tCore_Refrn.iCode
                                    HAVING      (SUM(mAmount) <> 0)) PendingRef                                 
                                    ", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Month's sales figure for the record. Each line contributes mAmount1
                            // where the record is the account and mAmount2 where it is the book.
                            // The lower bound is the current year and month joined with '-01', the
                            // first day of the month. The upper bound uses DATEADD(m,
                            // DATEDIFF(m,0,d)+1, 0), the first of the next month, then subtracts
                            // one day to reach the month's last day.
                            case "AMSFSC":
                                strQuery = string.Format(@"Select cast(abs(sum(case when iCode={0} then mAmount1 else mAmount2 end)) as decimal(18,2)) as OutputValue 
                                        from tCore_Data_{2} " + lock_hints + @" 
                                        inner join tCore_Header_{2} " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                        where (iBookNo={0} or iCode={0})  and iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                        and tCore_Data_{2}.iFaTag= case when {1}>0 then {1} else tCore_Data_{2}.iFaTag end
                                        and iVoucherType&0xff00 =3328 --Sale
                                        and iDate>=dbo.DateToInt( CAST( cast(DATEPART(YYYY, dbo.fCore_GetDate()) as varchar(4)) +'-'+ cast(DATEPART(MM, dbo.fCore_GetDate()) as varchar(2))+'-01' as datetime))
                                        and iDate<=dbo.DateToInt( DATEADD(d, -1, DATEADD(m, DATEDIFF(m, 0, dbo.fCore_GetDate()) + 1, 0)))
                                        ", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Purchase counterpart of AMSFSC, using voucher types whose masked
                            // value is 768. It covers the same whole calendar month.
                            case "AMPFSV":
                                strQuery = string.Format(@"Select cast(abs(sum(case when iCode={0} then mAmount1 else mAmount2 end)) as decimal(18,2)) as OutputValue from tCore_Data_{2} " + lock_hints + @" 
                                    inner join tCore_Header_{2} " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                    where (iBookNo={0} or iCode={0}) and iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                    and iVoucherType&0xff00 =768 --pruchase
                                    and tCore_Data_{2}.iFaTag= case when {1}>0 then {1} else tCore_Data_{2}.iFaTag end
                                    and iDate>=dbo.DateToInt( CAST( cast(DATEPART(YYYY, dbo.fCore_GetDate()) as varchar(4)) +'-'+ cast(DATEPART(MM, dbo.fCore_GetDate()) as varchar(2))+'-01' as datetime))
                                    and iDate<=dbo.DateToInt( DATEADD(d, -1, DATEADD(m, DATEDIFF(m, 0, dbo.fCore_GetDate()) + 1, 0)))
                                    ", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Sales for the record from the start of the week, as given by
                            // fCore_GetStartingDateofWeek_0, through today.
                            case "AWSFSC":
                                strQuery = string.Format(@"Select cast(abs(sum(case when iCode={0} then mAmount1 else mAmount2 end)) as decimal(18,2)) as OutputValue from tCore_Data_{2} " + lock_hints + @"  
                                    inner join tCore_Header_{2} " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                    where (iBookNo={0} or iCode={0})  and iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                    and iVoucherType&0xff00 =3328 --Sale
                                    and tCore_Data_{2}.iFaTag= case when {1}>0 then {1} else tCore_Data_{2}.iFaTag end 
                                    and iDate>=dbo.fCore_GetStartingDateofWeek_0() and iDate<=dbo.DateToInt( dbo.fCore_GetDate()) ", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Purchase counterpart of AWSFSC. It also starts at
                            // fCore_GetStartingDateofWeek_0, but its upper bound is the last day
                            // of the current month, not today.
                            case "AWPFSV":
                                strQuery = string.Format(@"Select cast(abs(sum(case when iCode={0} then mAmount1 else mAmount2 end)) as decimal(18,2)) as OutputValue from tCore_Data_{2} " + lock_hints + @" 
                                    inner join tCore_Header_{2} " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                    where (iBookNo={0} or iCode={0}) and iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                    and iVoucherType&0xff00 =768 --pruchase
                                    and tCore_Data_{2}.iFaTag= case when {1}>0 then {1} else tCore_Data_{2}.iFaTag end 
                                    and iDate>=dbo.fCore_GetStartingDateofWeek_0() and iDate<=dbo.DateToInt( DATEADD(d, -1, DATEADD(m, DATEDIFF(m, 0, dbo.fCore_GetDate()) + 1, 0)))  ", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Month-to-date movement, built from two single-row sums joined by
                            // UNION. On book-side lines each row adds mAmount1 when mAmount1 is
                            // negative and otherwise mAmount2. On account-side lines each row adds
                            // mAmount1 when mAmount1 is positive and otherwise mAmount2. The outer
                            // SUM adds the two partial totals.
                            case "AMTDB":
                                strQuery = string.Format(@"Select cast(SUM(Bal) as decimal(18,2)) as OutputValue
                                    from(
                                    Select sum(case when mAmount1<0 then mAmount1 else mAmount2 end ) Bal from tCore_Data_{2} " + lock_hints + @" 
                                    inner join tCore_Header_{2} " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                    where iBookNo={0} and iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                    and tCore_Data_{2}.iFaTag= case when {1}>0 then {1} else tCore_Data_{2}.iFaTag end
                                    and iDate>=dbo.DateToInt( CAST( cast(DATEPART(YYYY, dbo.fCore_GetDate()) as varchar(4)) +'-'+ cast(DATEPART(MM, dbo.fCore_GetDate()) as varchar(2))+'-01' as datetime))
                                    union
                                    --Account Credit Total --Credit balance 
                                    Select sum(case when mAmount1>0 then mAmount1 else mAmount2 end ) Bal from tCore_Data_{2} " + lock_hints + @" 
                                    inner join tCore_Header_{2} " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                    where iCode={0} and iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                    and tCore_Data_{2}.iFaTag= case when {1}>0 then {1} else tCore_Data_{2}.iFaTag end
                                    and iDate>=dbo.DateToInt( CAST( cast(DATEPART(YYYY, dbo.fCore_GetDate()) as varchar(4)) +'-'+ cast(DATEPART(MM, dbo.fCore_GetDate()) as varchar(2))+'-01' as datetime))
                                    ) TotalBalance", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Formatting an empty template yields an empty string, so strQuery
                            // stays empty and the execution step skips this code. The cell keeps
                            // whatever objArr[j] held before.
                            case "ACR":
                                strQuery = string.Format(@"", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId);
                                break;
                            // Counts distinct authorised, stock-updating, unsuspended vouchers
                            // that have a line for the product with negative quantity. A positive
                            // tag filters on iInvTag, not iFaTag.
                            case "PCNOS":
                                strQuery = string.Format(@"Select COUNT(distinct tCore_Data_{2}.iHeaderId) as OutputValue from tCore_Data_{2}   " + lock_hints + @" 
                                    inner join tCore_Header_{2} " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                    inner join tCore_Indta_{2}  " + lock_hints + @"  on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    where iProduct={0} and iAuthStatus=1 and bUpdateStocks=1 and bSuspendUpdateStocks=0
                                    and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end
                                    and fQuantity<0 --Sale", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Same product voucher count as PCNOS, but for lines with positive
                            // quantity.
                            case "PCNOP":
                                strQuery = string.Format(@"Select COUNT(distinct tCore_Data_{2}.iHeaderId) as OutputValue from tCore_Data_{2}   " + lock_hints + @" 
                                    inner join tCore_Header_{2}  " + lock_hints + @"  on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                    inner join tCore_Indta_{2}  " + lock_hints + @"  on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    where iProduct={0} and iAuthStatus=1 and bUpdateStocks=1 and bSuspendUpdateStocks=0
                                    and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end
                                    and fQuantity>0 --pruchase", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Total quantity moved out for the product: absolute quantities of
                            // negative lines, summed. For example, lines of -4 and -6 give 10.
                            case "PTNOS":
                                strQuery = string.Format(@"Select sum(abs(fQuantity)) as OutputValue from tCore_Data_{2}   " + lock_hints + @" 
                                    inner join tCore_Header_{2}  " + lock_hints + @"  on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                    inner join tCore_Indta_{2} " + lock_hints + @"   on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    where iProduct={0} and iAuthStatus=1 and bUpdateStocks=1 and bSuspendUpdateStocks=0
                                    and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end
                                    and fQuantity<0 --Sale", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Total quantity of positive lines for the product, with the same
                            // stock-posting filters as PTNOS.
                            case "PTNOP":
                                strQuery = string.Format(@"Select sum(abs(fQuantity)) as OutputValue from tCore_Data_{2}  " + lock_hints + @"  
                                    inner join tCore_Header_{2}  " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                    inner join tCore_Indta_{2}  " + lock_hints + @"   on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    where iProduct={0} and iAuthStatus=1 and bUpdateStocks=1 and bSuspendUpdateStocks=0
                                    and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end
                                    and fQuantity>0 --pruchase", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Ratio of sales value to purchase value for the product, as a
                            // percentage. For example, sales 1500 and purchases 1200 give
                            // 1500/1200*100 = 125.00, and a purchase total of 0 yields 0 instead
                            // of a divide error. If either side has no rows, its variable becomes
                            // NULL, and the CASE returns NULL. These statements name the _0 tables
                            // and a fixed tag 0 directly, so the year id and tag id are not used.
                            case "PPPOS":
                                strQuery = string.Format(@"
                                    declare @TotalSalesValue decimal(18,4)=0
                                    declare @TotalPurchaseValue decimal(18,4)=0

                                    Select @TotalSalesValue=cast(abs(sum(mAmount2)) as decimal(18,2))  from tCore_Data_0  " + lock_hints + @" 
                                    inner join tCore_Header_0 " + lock_hints + @"   on tCore_Data_0.iHeaderId=tCore_Header_0.iHeaderId
                                    inner join tCore_Indta_0 " + lock_hints + @"   on tCore_Data_0.iBodyId=tCore_Indta_0.iBodyId
                                    where iProduct={0}  and iAuthStatus=1 and bUpdateStocks=1 and bSuspendUpdateStocks=0
                                    and tCore_Data_0.iInvTag= case when 0>0 then 0 else tCore_Data_0.iInvTag end
                                    and fQuantity<0

                                    Select @TotalPurchaseValue=cast(abs(sum(mAmount2)) as decimal(18,2))  from tCore_Data_0  " + lock_hints + @" 
                                    inner join tCore_Header_0  " + lock_hints + @"  on tCore_Data_0.iHeaderId=tCore_Header_0.iHeaderId
                                    inner join tCore_Indta_0 " + lock_hints + @"   on tCore_Data_0.iBodyId=tCore_Indta_0.iBodyId
                                    where iProduct={0} and iAuthStatus=1 and bUpdateStocks=1 and bSuspendUpdateStocks=0
                                    and tCore_Data_0.iInvTag= case when 0>0 then 0 else tCore_Data_0.iInvTag end
                                    and fQuantity>0
                                    Select cast(case  @TotalPurchaseValue when 0 then 0 else (@TotalSalesValue/@TotalPurchaseValue) *100   end  as decimal(18,2)) As OutputValue
                                    ", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Sales value for the record as book or account; a record id of 0
                            // matches every book and code. The iInvTag condition uses a fixed 0,
                            // so the tag id does not filter here. Lines add mAmount1 when the
                            // record is the account, otherwise mAmount2.
                            case "ATVS":
                                strQuery = string.Format(@"Select cast(abs(sum(case when iCode={0} then mAmount1 else mAmount2 end)) as decimal(18,2)) as OutputValue from  tCore_Data_{2} " + lock_hints + @" 
                                    inner join tCore_Header_{2} " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                    inner join tCore_Indta_{2} " + lock_hints + @"  on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    where (iBookNo=case {0} when 0 then iBookNo else {0} end  or iCode=case {0} when 0 then iCode else {0} end) and iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                    and tCore_Data_{2}.iInvTag= case when 0>0 then 0 else tCore_Data_{2}.iInvTag end
                                    and iVoucherType&0xff00 =3328 --Sale", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Purchase value from mAmount2 only. The record matches as book or
                            // account, 0 means all, and the tag id filters iInvTag when positive.
                            case "ATVP":
                                strQuery = string.Format(@"Select cast(abs(sum(mAmount2)) as decimal(18,2)) as OutputValue from tCore_Data_{2} " + lock_hints + @" 
                                    inner join tCore_Header_{2} " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                    inner join tCore_Indta_{2}  " + lock_hints + @" on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    where (iBookNo=case {0} when 0 then iBookNo else {0} end  or iCode=case {0} when 0 then iCode else {0} end) and iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                    and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end
                                    and iVoucherType&0xff00 =768 --pruchase", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Open-reference total for a product. It is the same netting as ATOSA,
                            // but keyed on the reference rows' iProduct, and a product id of 0
                            // means every product.
                            case "PTOSA":
                                strQuery = string.Format(@"Select cast(abs(sum(PendingRef.mAmount)) as decimal(18,2)) as OutputValue
                                    from (SELECT     iRef ,tCore_Refrn.iCode, SUM(CASE WHEN iRefType < 2 THEN tCore_Refrn.iBodyId ELSE 0 END) AS iBodyId, SUM(mAmount) AS mAmount
                                    FROM         dbo.tCore_Refrn_{2} tCore_Refrn  WITH (READUNCOMMITTED) 
                                    inner join tCore_Data_{2}  " + lock_hints + @" on tCore_Refrn.iBodyId=tCore_Data_{2}.iBodyId
                                    where tCore_Refrn.iProduct= case {0} when 0  then tCore_Refrn.iProduct else {0} end and tCore_Data_{2}.iFaTag= case when {1}>0 then {1} else tCore_Data_{2}.iFaTag end
                                    GROUP BY  tCore_Refrn.iRef ,tCore_Refrn.iCode
                                    HAVING      (SUM(mAmount) <> 0)) PendingRef                                 
                                    ", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Counts distinct pending purchase vouchers with a line for the
                            // product. PCOSO does the same over the pending-sales view.
                            case "PCOPO":
                                strQuery = string.Format(@"Select COUNT(distinct tCore_Data_{2}.iHeaderId) as OutputValue from vtCore_PendingPurchases_{2}   WITH (READUNCOMMITTED) 
                                    inner join tCore_Indta_{2}   " + lock_hints + @" on vtCore_PendingPurchases_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    inner join tCore_Data_{2}   " + lock_hints + @" on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    where iProduct={0} and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            case "PCOSO":
                                strQuery = string.Format(@"Select COUNT(distinct tCore_Data_{2}.iHeaderId) as OutputValue from vtCore_PendingSales_{2}  WITH (READUNCOMMITTED) 
                                    inner join tCore_Indta_{2}  " + lock_hints + @"  on vtCore_PendingSales_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    inner join tCore_Data_{2}  " + lock_hints + @" on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    where iProduct={0} and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Issued quantity from the year's item-balance table. isnull turns an
                            // empty result into 0, so a product with no balance rows shows 0 and
                            // not an empty cell.
                            case "PQTYI":
                                strQuery = string.Format(@"Select cast(abs(isnull(SUM(fQiss),0)) as decimal(18,2)) as OutputValue from tCore_ibals_{2} With (ReadUncommitted) 
                                    where iProduct={0} and iInvTag= case when {1}>0 then {1} else iInvTag end", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId);
                                break;
                            // Received quantity from the same balance table, again with 0 when no
                            // rows exist.
                            case "PQTYRC":
                                strQuery = string.Format(@"Select cast(abs(isnull(SUM(fQrec),0)) as decimal(18,2)) as OutputValue from tCore_ibals_{2} With (ReadUncommitted) 
                                    where iProduct={0} and iInvTag= case when {1}>0 then {1} else iInvTag end", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId);
                                break;
                            // Net stock as received plus issued, made absolute. Its decimal places
                            // come from GetPreferenceValue(6, 0, ...) and fill the {3} scale of
                            // the cast. For example, receipts summing to 100 and issues summing to
                            // -30 give 70.
                            case "PQTYB":
                                int iDPPref6 = GetPreferenceValue(6, 0, ref m_db, iYearId);
                                strQuery = string.Format(@"Select cast(abs(isnull(SUM(fQrec),0)+isnull(SUM(fQiss),0)) as decimal(18,{3})) as OutputValue from tCore_ibals_{2} With (ReadUncommitted) 
                                    where iProduct={0} and iInvTag= case when {1}>0 then {1} else iInvTag end", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref6);
                                break;
                            // Pending sales quantity for the product, summed from the view's Qty
                            // column and made absolute. PQTYPPO does the same over pending
                            // purchases.
                            case "PQTYPSO":
                                strQuery = string.Format(@"Select cast(abs(SUM(Qty)) as decimal(18,2)) as OutputValue from vtCore_PendingSales_{2}  WITH (READUNCOMMITTED) 
                                    inner join tCore_Indta_{2}  " + lock_hints + @"  on vtCore_PendingSales_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    inner join tCore_Data_{2} " + lock_hints + @" on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    where iProduct={0} and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            case "PQTYPPO":
                                strQuery = string.Format(@"Select cast(abs(SUM(Qty)) as decimal(18,2)) as OutputValue from vtCore_PendingPurchases_{2}   WITH (READUNCOMMITTED) 
                                    inner join tCore_Indta_{2} " + lock_hints + @"   on vtCore_PendingPurchases_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    inner join tCore_Data_{2} " + lock_hints + @" on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    where iProduct={0} and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            case "PVIPSO":
                                strQuery = string.Format(@"", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId);
                                break;
                            case "PVIPPO":
                                strQuery = string.Format(@"", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId);
                                break;
                            // Absolute sum of quantities on authorised stock-updating lines for
                            // the product in vouchers whose masked type equals 1792. Unlike the
                            // other stock queries, this filter does not test bSuspendUpdateStocks.
                            case "PQTYR":
                                strQuery = string.Format(@"Select cast(abs(sum(fQuantity)) as decimal(18,2)) as OutputValue from tCore_Data_{2} " + lock_hints + @" 
                                    inner join tCore_Header_{2} " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                    inner join tCore_Indta_{2}  " + lock_hints + @"  on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    where iProduct={0} and iAuthStatus=1 and bUpdateStocks=1
                                    and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end
                                    and iVoucherType&0xff00 =1792", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Reserved quantity for the product. The _0 reserved-stock table is
                            // linked to the year's data lines through iReqTransactionId and
                            // iTransactionId, and isnull gives 0 when nothing is reserved.
                            case "PQTYRS":
                                strQuery = string.Format(@"select cast(abs(Isnull(SUM(tCore_ReservedStock_0 .fQuantity),0)) as decimal(18,2)) as OutputValue  from tCore_ReservedStock_0  WITH (READUNCOMMITTED)  inner join 
                                    tCore_Data_{2}  " + lock_hints + @"  on tCore_Data_{2}.iTransactionId =tCore_ReservedStock_0.iReqTransactionId  inner join
                                    tCore_Indta_{2} " + lock_hints + @" on tCore_Data_{2}.iBodyId  =tCore_Indta_{2}.iBodyId
                                    where iProduct ={0} and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Average rate: GetStock fills the stock quantity and its amount
                            // through its ref arguments, and the cell is amount divided by
                            // quantity, rounded by FConvert.RoundOff. For example, an amount of
                            // 1000 over a stock of 40 gives 25.
                            case "PAR":
                                Trans objtrn = new Trans();
                                objArr[j] = new object();
                                decimal decStock = 0;
                                decimal decAmount = 0, decLastPYamount = 0;
                                objtrn.GetStock(objInfoPanel.RecordId, new Date().GetToday(m_objCalType), ref decStock, ref decAmount, false, objInfoPanel.TagId, ref decLastPYamount, 0, 0, iCompanyId, iUserId);
                                // A stock of zero would make the decimal division throw
                                // DivideByZeroException, so the cell is set to 0 in that case.
                                if (decStock == 0)
                                {
                                    objArr[j] = 0;
                                }
                                else
                                {
                                    objArr[j] = FConvert.RoundOff(Convert.ToDouble(decAmount / decStock));
                                }
                                break;
                            // Here the cell is GetStock's return value, rounded. The three ref
                            // decimals only receive output and are then discarded.
                            case "PSV":
                                Trans objtrn1 = new Trans();
                                objArr[j] = new object();
                                decimal dSV = 0, dPV = 0, dPSY = 0;
                                objArr[j] = FConvert.RoundOff(Convert.ToDouble(objtrn1.GetStock(objInfoPanel.RecordId, new Date().GetToday(m_objCalType), ref dSV, ref dPV, false, objInfoPanel.TagId, ref dPSY, 0, 0, iCompanyId, iUserId)));
                                break;
                            // The cell is GetProfit for the product and tag as of today's date in
                            // the instance's calendar, rounded by FConvert.RoundOff.
                            case "PPRO":
                                Trans objtrn2 = new Trans();
                                objArr[j] = new object();
                                objArr[j] = FConvert.RoundOff(Convert.ToDouble(objtrn2.GetProfit(objInfoPanel.RecordId, objInfoPanel.TagId, new Date().GetToday(m_objCalType), iCompanyId, iUserId)));
                                break;
                            // Most recent date of a purchase line (quantity above 0) for the
                            // product, converted by IntToDate and cast to varchar(11). When no
                            // line matches, MAX is NULL, the CASE returns an empty string, and the
                            // cell stays non-numeric, so it is not reformatted.
                            case "PLPD":
                                strQuery = string.Format(@"Select case when MAX(iDate)  is null then '' else  cast( dbo.IntToDate(MAX(iDate)) as varchar(11)) end   as OutputValue from tCore_Data_{2} " + lock_hints + @"
                                    inner join tCore_Header_{2} " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                    inner join tCore_Indta_{2} " + lock_hints + @"   on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    where iProduct={0} and iAuthStatus=1 and bUpdateStocks=1 and bSuspendUpdateStocks=0
                                    and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end
                                    and fQuantity>0 --pruchase", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Most recent date of a sales line (quantity below 0), with the same
                            // empty-string result when there is none.
                            case "PLSD":
                                strQuery = string.Format(@"Select case when MAX(iDate)  is null then '' else  cast( dbo.IntToDate(MAX(iDate)) as varchar(11)) end  as OutputValue from tCore_Data_{2}  " + lock_hints + @" 
                                    inner join tCore_Header_{2}  " + lock_hints + @"  on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                    inner join tCore_Indta_{2} " + lock_hints + @"   on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    where iProduct={0} and iAuthStatus=1 and bUpdateStocks=1 and bSuspendUpdateStocks=0
                                    and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end
                                    and fQuantity<0 --sale", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Product rate through fCore_GetProductRate for the product, tag,
                            // today's date and the cached preference value. The scale of the cast
                            // comes from GetCurrencyDecimal for that preference value. The PSPV1
                            // to PSPV13 cases repeat this exactly, changing only the ninth
                            // function argument from 1 to 13.
                            case "PSP":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                // The currency decimals are fetched on every price code, even when
                                // the preference value is already cached.
                                int iDP = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,0,1,0,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP);
                                break;
                            case "PSPV1":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP1 = GetCurrencyDecimal(iDPPref, ref m_db);

                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,0,1,1,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP1);
                                break;
                            case "PSPV2":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP2 = GetCurrencyDecimal(iDPPref, ref m_db);

                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,0,1,2,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP2);
                                break;
                            case "PSPV3":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP3 = GetCurrencyDecimal(iDPPref, ref m_db);

                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,0,1,3,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP3);
                                break;
                            case "PSPV4":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP4 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,0,1,4,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP4);
                                break;
                            case "PSPV5":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP5 = GetCurrencyDecimal(iDPPref, ref m_db);

                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,0,1,5,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP5);
                                break;
                            case "PSPV6":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP6 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,0,1,6,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP6);
                                break;
                            case "PSPV7":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP7 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,0,1,7,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP7);
                                break;
                            case "PSPV8":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP8 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,0,1,8,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP8);
                                break;
                            case "PSPV9":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP9 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,0,1,9,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP9);
                                break;
                            case "PSPV10":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP10 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,0,1,10,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP10);
                                break;
                            case "PSPV11":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP11 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,0,1,11,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP11);
                                break;
                            case "PSPV12":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP12 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,0,1,12,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP12);
                                break;
                            case "PSPV13":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP13 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,0,1,13,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP13);
                                break;
                            // Same rate call as PSP, but with the seventh argument set to 1 and
                            // the eighth set to 0. The PPPV1 to PPPV13 cases below vary only the
                            // ninth argument, from 1 to 13.
                            case "PPP":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP0 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt(dbo.fCore_GetDate()),{3},0,1,0,0,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP0);
                                break;
                            case "PPPV1":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP01 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,1,0,1,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP01);
                                break;
                            case "PPPV2":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP02 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,1,0,2,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP02);
                                break;
                            case "PPPV3":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP03 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,1,0,3,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP03);
                                break;
                            case "PPPV4":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP04 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,1,0,4,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP04);
                                break;
                            case "PPPV5":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP05 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,1,0,5,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP05);
                                break;
                            case "PPPV6":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP06 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,1,0,6,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP06);
                                break;
                            case "PPPV7":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP07 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,1,0,7,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP07);
                                break;
                            case "PPPV8":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP08 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,1,0,8,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP08);
                                break;
                            case "PPPV9":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP09 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,1,0,9,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP09);
                                break;
                            case "PPPV10":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP010 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,1,0,10,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP010);
                                break;
                            case "PPPV11":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP011 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,1,0,11,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP011);
                                break;
                            case "PPPV12":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP012 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,1,0,12,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP012);
                                break;
                            case "PPPV13":
                                if (iDPPref == 0)
                                {
                                    iDPPref = GetPreferenceValue(4, 10, ref m_db, iYearId);
                                }
                                int iDP013 = GetCurrencyDecimal(iDPPref, ref m_db);
                                strQuery = string.Format(@"select cast(dbo.fCore_GetProductRate({0},0,{1},dbo.DateToInt( dbo.fCore_GetDate()),{3},0,1,0,13,'') as decimal(18,{4}))  as OutputValue", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, iDPPref, iDP013);
                                break;
                            // Sales value for the product from the first day of the current month
                            // onward, with isnull giving 0 when nothing matches. This filter
                            // requires bUpdateFA, not bUpdateStocks.
                            case "PMSFI":
                                strQuery = string.Format(@"Select  isnull(cast(abs(sum(mAmount2)) as decimal(18,2)),0) as OutputValue from tCore_Data_{2}  " + lock_hints + @"
                                    inner join tCore_Header_{2}  " + lock_hints + @"  on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                    inner join tCore_Indta_{2}  " + lock_hints + @"  on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    where iProduct={0} and iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                    and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end
                                    and fQuantity<0--Sale
                                    and iDate>=dbo.DateToInt( CAST( cast(DATEPART(YYYY, dbo.fCore_GetDate()) as varchar(4)) +'-'+ cast(DATEPART(MM, dbo.fCore_GetDate()) as varchar(2))+'-01' as datetime))
                                    ", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Purchase value for the product from the first day of the current
                            // month onward, with the same 0 fallback.
                            case "PMPFI":
                                strQuery = string.Format(@"Select  isnull(cast(abs(sum(mAmount2)) as decimal(18,2)),0)  as OutputValue from tCore_Data_{2} " + lock_hints + @" 
                                    inner join tCore_Header_{2} " + lock_hints + @"  on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                    inner join tCore_Indta_{2} " + lock_hints + @"  on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                    where iProduct={0} and iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                    and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end    
                                    and fQuantity>0 --pruchase
                                    and iDate>=dbo.DateToInt( CAST( cast(DATEPART(YYYY, dbo.fCore_GetDate()) as varchar(4)) +'-'+ cast(DATEPART(MM, dbo.fCore_GetDate()) as varchar(2))+'-01' as datetime))
                                    ", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Product sales value from the week start. Here the week-start
                            // function name carries the year suffix {2}, unlike AWSFSC, which
                            // always calls the _0 function.
                            case "PWSFI":
                                strQuery = string.Format(@"Select cast(abs(sum(mAmount2)) as decimal(18,2)) as OutputValue from tCore_Data_{2} " + lock_hints + @"  
                                        inner join tCore_Header_{2} " + lock_hints + @"   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                        inner join tCore_Indta_{2} " + lock_hints + @"   on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                        where iProduct={0} and iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                        and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end
                                        and fQuantity<0--Sale
                                        and iDate>=dbo.fCore_GetStartingDateofWeek_{2}()", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Same as PWSFI for purchases. The lock hint goes through the {3}
                            // placeholder rather than by concatenation, which gives the same SQL
                            // text.
                            case "PWPFI":
                                strQuery = string.Format(@"Select cast(abs(sum(mAmount2)) as decimal(18,2)) as OutputValue from tCore_Data_{2} {3}  
                                        inner join tCore_Header_{2} {3}   on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                        inner join tCore_Indta_{2} {3}   on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                        where iProduct={0} and iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                        and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end
                                        and fQuantity>0--pruchase
                                        and iDate>= dbo.fCore_GetStartingDateofWeek_{2}()", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Open references due today on a negative balance, limited to data
                            // lines of the product. The reference rows are filtered on due date
                            // before grouping, so only today's rows enter each group's sum.
                            case "PTECC":
                                strQuery = string.Format(@"Select cast(abs(isnull(sum(PendingRef.mAmount),0)) as decimal(18,2)) as OutputValue
                                            from (SELECT     iRef ,iCode, SUM(CASE WHEN iRefType < 2 THEN iBodyId ELSE 0 END) AS iBodyId, SUM(mAmount) AS mAmount
                                            FROM         dbo.tCore_Refrn_{2} tCore_Refrn  WITH (READUNCOMMITTED) 
                                            where iDueDate=dbo.DateToInt( dbo.fCore_GetDate())
                                            GROUP BY  iRef ,iCode
                                            HAVING      (SUM(mAmount) <> 0)) PendingRef
                                            inner join tCore_Data_{2} " + lock_hints + @"   on tCore_Data_{2}.iBodyId=PendingRef.iBodyId
                                            inner join tCore_Indta_{2} " + lock_hints + @"  on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                            where tCore_Indta_{2}.iProduct={0} and PendingRef.mAmount<0 and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end
                                        ", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                            // Sales value of authorised lines dated today or later across all
                            // products. The record id is not part of this filter, only the tag.
                            case "PTSV":
                                strQuery = string.Format(@"Select isnull(cast(abs(sum(mAmount2)) as decimal(18,2)),0) as OutputValue from tCore_Data_{2} " + lock_hints + @"  
                                            inner join tCore_Header_{2} " + lock_hints + @"  on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                            inner join tCore_Indta_{2}  " + lock_hints + @"  on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                            where iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                            and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end
                                            and fQuantity<0--Sale
                                            and iDate>=dbo.DateToInt( dbo.fCore_GetDate())", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;

                            // Purchase-side counterpart of PTSV, also across all products from
                            // today onward.
                            case "PTRV":
                                strQuery = string.Format(@"Select isnull(cast(abs(sum(mAmount2)) as decimal(18,2)),0) as OutputValue from tCore_Data_{2} " + lock_hints + @" 
                                            inner join tCore_Header_{2} " + lock_hints + @"  on tCore_Data_{2}.iHeaderId=tCore_Header_{2}.iHeaderId
                                            inner join tCore_Indta_{2} " + lock_hints + @"  on tCore_Data_{2}.iBodyId=tCore_Indta_{2}.iBodyId
                                            where iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                            and tCore_Data_{2}.iInvTag= case when {1}>0 then {1} else tCore_Data_{2}.iInvTag end
                                            and fQuantity>0 --Purchase
                                            and iDate>=dbo.DateToInt(dbo.fCore_GetDate())", objInfoPanel.RecordId, objInfoPanel.TagId, iYearId, lock_hints);
                                break;
                        }

                        // Runs the query chosen for this column. Every returned row overwrites the
                        // cell, so when a query yields several rows the last OutputValue wins.
                        // ToString turns DBNull into an empty string, so NULL aggregates arrive as
                        // "".
                        if (strQuery != string.Empty)
                        {
                            objCmd = m_db.GetSqlStringCommand(strQuery);
                            using (IDataReader dreader = m_db.ExecuteReader(objCmd))
                            {
                                while (dreader.Read())
                                {
                                    objArr[j] = new object();
                                    objArr[j] = dreader["OutputValue"].ToString();
                                }
                            }
                            // Reset after executing, so a helper-filled column later in the loop
                            // does not run this column's SQL again.
                            strQuery = string.Empty;
                        }
                        decimal dResult = 0;
                        // Cells that parse as a decimal in the current culture are rewritten with
                        // the "N" format at the panel's precision and culture. For example,
                        // "1234.5" with precision 2 and an en-US culture becomes "1,234.50".
                        // Dates, empty strings and other text fail the parse and are left
                        // unchanged.
                        bool isNumeric = decimal.TryParse(objArr[j].ToString(), out dResult);
                        if (isNumeric == true)
                            objArr[j] = Convert.ToDecimal(objArr[j].ToString() == "" ? 0 : objArr[j]).ToString(string.Format("N{0}", objInfoPanel.Precision), objInfoPanel.Culture);
                    }
                    // The single computed row is added and returned at once, so this mode never
                    // reaches the generic reader below.
                    lstRows.Add(objArr);
                    return lstRows.ToArray();
                }
                // Table mode: reads the chosen field columns, or the authorisation history, for
                // the record.
                if (objInfoPanel.Buildfrom == 1)
                {
                    // mcore_product is always read without a hint, and mcore_account is read
                    // without one only when m_IsMemory is set. Every other table gets
                    // ReadUncommitted. ToLower makes the name comparison ignore case.
                    if ((m_IsMemory && objInfoPanel.TableName.ToLower() == "mcore_account") || objInfoPanel.TableName.ToLower() == "mcore_product")
                    {
                        lock_hints = "";
                    }
                    else
                    {
                        lock_hints = "With(ReadUncommitted)";
                    }
                    // The "Authorization" caption switches to the record's authorisation trail.
                    // Each row gives the approver's login name, falling back to the role name and
                    // then to an empty string, plus the date and time. Status 0 reads Pending, 1
                    // Authorised, 3 Stopped, and every other value Rejected. Only active entries
                    // for this master type and record are returned, oldest first.
                    if (objInfoPanel.Caption == "Authorization")
                    {
                        strQuery = string.Format(@"Select isnull(sLoginName,isnull(mSec_RoleHeader.sRoleName,'')) AuthorisedBy , cast(dbo.IntToDate(iAuthDate) as varchar(11)) iAuthDate, dbo.fCore_IntToTime(iAuthTime)iAuthTime , case tCore_MasterAuthUsers.iStatus when 0 then 'Pending' when 1 then  'Authorised' when 3 then 'Stopped' else 'Rejected' end Status from tCore_MasterAuth
                        inner join tCore_MasterAuthUsers on tCore_MasterAuth.iAuthId=tCore_MasterAuthUsers.iAuthId
                        left join mSec_Users on tCore_MasterAuthUsers.iRoleOrUserId=mSec_Users.iUserId and bRole=0
                        left join mSec_RoleHeader on tCore_MasterAuthUsers.iRoleOrUserId=mSec_RoleHeader.iRoleId --and bRole=1
                        where iMasterTypeId={0} and iMasterId={1} and tCore_MasterAuth.bInActive=0
                        order by iMasterTypeId, iMasterId, iAuthDate asc,iAuthTime asc", objInfoPanel.MasterTypeId, objInfoPanel.RecordId);
                    }
                    else
                    {
                        if (objInfoPanel.TableName != null)
                        {
                            // The selected columns are the FieldName values in their given order,
                            // joined by commas. For example, fields sName and sCode produce
                            // "sName,sCode".
                            string strColumns = string.Join(",", objInfoPanel.FieldsColumns.Select(p => p.FieldName).ToArray());
                            // The table name and column names go into the SQL text as they are.
                            // The row is chosen by iMasterId, the record id, and the order by
                            // clause sorts any rows that share that id.
                            strQuery = string.Format(@"select {1} from {0} {3}  where iMasterId={2}", objInfoPanel.TableName, strColumns, objInfoPanel.RecordId, lock_hints);
                            strQuery = strQuery + " order by iMasterId";
                        }
                    }

                }
                else if (objInfoPanel.Buildfrom == 4)
                {
                    // Mode 4 uses the same lock-hint rule as mode 1.
                    if ((m_IsMemory && objInfoPanel.TableName.ToLower() == "mcore_account") || objInfoPanel.TableName.ToLower() == "mcore_product")
                    {
                        lock_hints = "";
                    }
                    else
                    {
                        lock_hints = "With(ReadUncommitted)";
                    }
                    if (objInfoPanel.TableName != null)
                    {
                        // In this mode the panel's Query holds the select list itself, which goes
                        // in front of the table name, and the filter is again iMasterId.
                        strQuery = string.Format("select {0} from {1} {2}  where iMasterId={3}", objInfoPanel.Query, objInfoPanel.TableName, lock_hints, objInfoPanel.RecordId);
                        strQuery = strQuery + " order by iMasterId";
                    }
                }
                else
                {
                    // Any other Buildfrom value treats Query as a full query. When Query is empty,
                    // strQuery stays empty.
                    if (objInfoPanel.Query.Length > 0)
                    {
                        // Every occurrence of @iMasterId in the text is replaced with the record
                        // id, so a Query ending in "where iMasterId=@iMasterId" with record 42
                        // becomes "where iMasterId=42".
                        string strPanelQuery = objInfoPanel.Query.Replace("@iMasterId", objInfoPanel.RecordId.ToString());
                        string strColumns = string.Join(",", objInfoPanel.FieldsColumns.Select(p => p.FieldName).ToArray());
                        // The caller's query, with the hint text appended directly after it,
                        // becomes derived table s, and only the configured field columns are
                        // selected from it.
                        strQuery = string.Format(@"select {1} from ({0} With (ReadUncommitted) ) s", strPanelQuery, strColumns);
                    }
                }
                // Shared execution for the table and query paths. A fresh array is taken for each
                // row because lstRows keeps references; reusing one buffer would leave every
                // stored row showing the last row's values. GetValues puts DBNull.Value, not null,
                // into NULL columns.
                objCmd = m_db.GetSqlStringCommand(strQuery);
                using (IDataReader dr = m_db.ExecuteReader(objCmd))
                {
                    object[] objRowValues = new object[dr.FieldCount];
                    while (dr.Read())
                    {
                        objRowValues = new object[dr.FieldCount];
                        dr.GetValues(objRowValues);
                        lstRows.Add(objRowValues);
                    }
                }
                // With no matching rows this is an empty array, not null, so callers can tell "no
                // data" from a failure.
                return lstRows.ToArray();

            }
            catch (Exception ex)
            {
                // For example, a failure in the column captioned Balance on a panel captioned
                // Summary gives "Error from  [ Balance , Summary ]" followed by a newline and the
                // exception message. Returning null signals the failure to the caller.
                strErrorMsg = "Error from  [ " + strColumn + " , " + objInfoPanel.Caption + " ]" + Environment.NewLine + ex.Message;
                return null;

            }
            finally
            {
                // objCmd holds only the most recently created command. Its connection is closed
                // here, on success and failure alike, when it is still open.
                if (objCmd != null && objCmd.Connection != null && objCmd.Connection.State == ConnectionState.Open)
                    objCmd.Connection.Close();
            }

        }
    }
}
