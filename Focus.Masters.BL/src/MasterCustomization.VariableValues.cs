/*
 * Computes one decimal figure per ledger master (a quantity, amount, count, day average or ratio)
 * by picking a T-SQL batch for the requested VariableName. It fills in the fiscal-year table
 * suffix, the master id, voucher-type codes and a locking hint with String.Format, then runs the
 * batch as a scalar query. GetVariableValue is the single entry point. It creates the shared m_db
 * handle for the company when none exists yet, and reads m_IsMemory to decide the hint. The
 * averaging cases first ask GetNoOfMonths for a month count and splice that number into the batch.
 * A failure inside the query path comes back as 0 with the exception text in the ref error string,
 * and an open command connection is closed afterwards.
 */
namespace Focus.Masters.BL
{
    using System;
    using System.Data;
    using System.Data.Common;
    using Common.BL;
    using Common.DataStructs;
    using Focus.Masters.DataStructs;
    using Focus.DatabaseFactory;

    public partial class MasterCustomization
    {
        /// <summary>
        /// Returns the figure for objVariable and master iMasterId in company iCompanyId. It
        /// returns 0 when the batch yields NULL or no value, and also when an exception is caught.
        /// In that last case strErrorMsg receives the exception message, so a caller has to check
        /// strErrorMsg to tell a real 0 from a failure. strErrorMsg is not written on success.
        /// IsSubledger only changes the NumberofsalesTransaction case.
        /// </summary>
        public decimal GetVariableValue(VariableName objVariable, int iMasterId, int iTagId, ref string strErrorMsg, int iCompanyId, bool IsSubledger = false)
        {
            // The year id becomes the suffix of every transaction table name (tCore_Data_,
            // tCore_Header_, tCore_Indta_, tCore_Refrn_, tCore_Data_Tags_), so each figure covers
            // only that year's tables. This call and the database lookup below run before the try,
            // so their exceptions are not turned into a 0 result.
            int iYearId = FConvert.GetYearId(iCompanyId);
            // A non-null m_db is used as it stands, whatever iCompanyId this call passes. Only
            // when m_db is null is a database taken for this call's company.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1);
            }

            // Declared outside the try so the finally block can reach its connection, both after a
            // result and after an exception.
            DbCommand cmd = null;
            String strQuery = string.Empty;
            // When m_IsMemory is true the hint is empty and tables are read with default locking.
            // Otherwise WITH(READUNCOMMITTED) is pasted wherever a batch carries the hint
            // placeholder, so those reads do not wait on row locks. The placeholder number differs
            // per case ({2} to {5}), so it must match the hint's position in that case's
            // String.Format call.
            string strNoLock = m_IsMemory ? "" : "WITH(READUNCOMMITTED)";
            try
            {
                // Each case only builds strQuery; the single execution point is after the switch.
                // A VariableName with no case here leaves strQuery as string.Empty, and it is
                // still passed to GetSqlStringCommand.
                switch (objVariable)
                {
                    // Net sold quantity: outgoing sales quantity minus returned quantity, taken as
                    // a magnitude.
                    case VariableName.SalesItemVolume:
                        // The mask 0xff00 keeps bits 8 to 15 of iVoucherType, and that is compared
                        // with the enum code passed in. The first select sums fQuantity of sales
                        // rows booked to this master as iBookNo, only where the quantity is
                        // negative, and takes abs. The second select sums sales-return quantities
                        // through a union of two partial sums, one matching the master as iCode
                        // and one as iBookNo; SUM skips a NULL branch. Example: sales lines -70
                        // and -50 give 120, returns of 15 by iCode give 15, and the result is
                        // abs(120-15)=105.
                        strQuery = @"
                                    declare @SalesQty decimal(10,3)
                                    declare @SalesReturnQty decimal(10,3)
                                    Select  @SalesQty=abs(sum(tCore_Indta_{0}.fQuantity))  from tCore_Data_{0}   {4} 
                                    inner join tCore_Header_{0}  {4}  on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId
                                    inner join tCore_Indta_{0}  {4}   on tCore_Data_{0}.iBodyId=tCore_Indta_{0}.iBodyId
                                    where (iVoucherType & 0xff00)={2} and iAuthStatus<2 and bUpdateFA=1 
                                    and bSuspendUpdateStocks=0 and iBookNo={1}
                                    and fQuantity<0
                                    
                                    Select @SalesReturnQty=abs(sum(aa.fQuantity)) from 
                                                    (
                                                    Select sum(c.fQuantity) fQuantity 
                                                    from tCore_Data_{0} a {4} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                     join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                                    where (iVoucherType & 0xff00)={3} and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 
                                                     and iCode ={1}
                                                    union all
                                                    Select sum(c.fQuantity) Amount 
                                                    from tCore_Data_{0} a {4} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                     join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                                    where (iVoucherType & 0xff00)={3} and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 
                                                    and iBookNo ={1}
                                                    ) aa
									print @SalesReturnQty
									select abs(ISNULL(@SalesQty,0)-ISNULL(@SalesReturnQty,0))";

                        // Placeholders: {0} year, {1} master, {2} Sales code, {3} SalesReturn
                        // code, {4} lock hint. The print line only emits a message and adds no
                        // result set.
                        strQuery = String.Format(strQuery, iYearId, iMasterId, (int)VoucherType.Sales, (int)VoucherType.SalesReturn, strNoLock);
                        break;
                    // Total purchase quantity as a magnitude. It takes only vouchers with
                    // iAuthStatus=1 and bUpdateStocks=1 that are not suspended from stock updates.
                    // The inner isnull makes the result 0 rather than NULL when nothing matches.
                    // Quantities of either sign are summed before abs: -40 and +10 give
                    // abs(-30)=30.
                    case VariableName.PurchaseItemVolume:
                        strQuery = @"Select isnull(abs(sum(tCore_Indta_{0}.fQuantity)),0) fQuantity from tCore_Data_{0}   {3} 
                                    inner join tCore_Header_{0}  {3}  on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId
                                    inner join tCore_Indta_{0}   {3}  on tCore_Data_{0}.iBodyId=tCore_Indta_{0}.iBodyId
                                    where (iVoucherType & 0xff00)={2} and iAuthStatus=1 and bUpdateStocks=1 
                                    and bSuspendUpdateStocks=0 and iBookNo={1}";

                        // Here {3} is the lock hint, and it follows each of the three joined
                        // tables.
                        strQuery = String.Format(strQuery, iYearId, iMasterId, (int)VoucherType.Purchase, strNoLock);
                        break;
                    // Same filter as the purchase volume, but sums mAmount1 of tCore_Data_{0}
                    // instead of quantity. The join to tCore_Indta_{0} is on iBodyId, so a data
                    // row's mAmount1 is added once for each inventory row it matches.
                    case VariableName.PurchaseItemValue:
                        strQuery = @"                  
					   Select isnull(abs(sum(tCore_Data_{0}.mAmount1)),0) mAmount1 from tCore_Data_{0}  {3}  
                                    inner join tCore_Header_{0}   {3}  on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId
                                    inner join tCore_Indta_{0}  {3}  on tCore_Data_{0}.iBodyId=tCore_Indta_{0}.iBodyId
                                    where (iVoucherType & 0xff00)={2} and iAuthStatus=1 and bUpdateStocks=1 
                                    and bSuspendUpdateStocks=0 and iBookNo={1}";

                        strQuery = String.Format(strQuery, iYearId, iMasterId, (int)VoucherType.Purchase, strNoLock);
                        break;
                    // Counts distinct references in tCore_Refrn_{0} opened for this master
                    // (iRefType=0) that have a negative base amount and a due date on or before
                    // today. These are left-joined to type-2 references of the same iRef with a
                    // positive base amount, also due by today, with a further due-date comparison
                    // in the join. The hint is written inline, so m_IsMemory has no effect on this
                    // batch.
                    case VariableName.NoOfTimeCustomerDefaulter:
                        strQuery = @"Select count( distinct NewRef.iRef) NoOfTimeCustomerDefaulter
                        from(
                        Select iRef, iDueDate
                        from tCore_Refrn_{0} WITH(READUNCOMMITTED)
                        where iCode={1} and iRefType=0  and iDueDate<= dbo.DateToInt(dbo.fCore_GetDate()) and mBaseAmount<0 ) NewRef
                        left outer join (
                        Select iRef, iDueDate
                        from tCore_Refrn_{0}  WITH(READUNCOMMITTED)
                        where iCode={1} and iRefType=2 and iDueDate<= dbo.DateToInt(dbo.fCore_GetDate()) and mBaseAmount>0 
				        ) AgainstRef on NewRef.iRef=AgainstRef.iRef  and NewRef.iDueDate> isnull(AgainstRef.iDueDate,NewRef.iDueDate+1)";

                        // Only {0} year and {1} master are used. dbo.fCore_GetDate passed through
                        // dbo.DateToInt gives today in the integer form that iDueDate is compared
                        // with.
                        strQuery = string.Format(strQuery, iYearId, iMasterId);
                        break;
                    // Over the same overdue opening references, averages the day gap from each
                    // reference's due date to the due date of a joined type-2 reference, or to
                    // today when none joined. DATEDIFF returns an int, and AVG over ints stays an
                    // int in T-SQL, so gaps of 10 and 15 days average to 12, not 12.5. A reference
                    // with several joined rows contributes one gap per row. With no rows AVG
                    // yields NULL, and the method returns 0.
                    case VariableName.AverageDueDaysForDefaulters:
                        strQuery = @" Select   Avg(DATEDIFF(d, dbo.IntToDate( NewRef.iDueDate) , dbo.IntToDate(isnull(AgainstRef.iDueDate,dbo.DateToInt(dbo.fCore_GetDate())))))
                        from(
                        Select iRef, iDueDate
                        from tCore_Refrn_{0}  WITH (READUNCOMMITTED)
                        where iCode={1} and iRefType=0  and iDueDate<= dbo.DateToInt(dbo.fCore_GetDate()) and mBaseAmount<0 ) NewRef
                        left outer join (
                        Select iRef, iDueDate
                        from tCore_Refrn_{0}   WITH (READUNCOMMITTED)
                        where iCode={1} and iRefType=2 and iDueDate<= dbo.DateToInt(dbo.fCore_GetDate()) and mBaseAmount>0 
				        ) AgainstRef on NewRef.iRef=AgainstRef.iRef  ";
                        // As with the defaulter count, only year and master are filled in, and the
                        // inline hint applies regardless of m_IsMemory.
                        strQuery = string.Format(strQuery, iYearId, iMasterId);
                        break;
                    // Same average as the defaulters case, except that a type-2 reference joins
                    // only when the opening due date is on or before its own due date. Opening
                    // references with no such partner still appear in the left join, and their gap
                    // is measured up to today.
                    case VariableName.AverageDueDaysForNonDefaulters:
                        strQuery = @" Select   Avg(DATEDIFF(d, dbo.IntToDate( NewRef.iDueDate) , dbo.IntToDate(isnull(AgainstRef.iDueDate,dbo.DateToInt(dbo.fCore_GetDate())))))
                        from(
                        Select iRef, iDueDate
                        from tCore_Refrn_{0}   WITH (READUNCOMMITTED)
                        where iCode={1} and iRefType=0  and iDueDate<= dbo.DateToInt(dbo.fCore_GetDate()) and mBaseAmount<0 ) NewRef
                        left outer join (
                        Select iRef, iDueDate
                        from tCore_Refrn_{0}  WITH (READUNCOMMITTED)
                        where iCode={1} and iRefType=2 and iDueDate<= dbo.DateToInt(dbo.fCore_GetDate()) and mBaseAmount>0 
				        ) AgainstRef on NewRef.iRef=AgainstRef.iRef  and NewRef.iDueDate<= isnull(AgainstRef.iDueDate,dbo.DateToInt(dbo.fCore_GetDate()))";
                        // Same two arguments as the other reference-based cases.
                        strQuery = string.Format(strQuery, iYearId, iMasterId);
                        break;
                    // Sums abs(mAmount2) over every sales data row matched below, with no
                    // authorisation or suspension filter. isnull returns 0 when no row matches.
                    case VariableName.NumberofsalesTransaction:
                        // An ordinary master is matched on iBookNo, and here {3} is the lock hint.
                        if (!IsSubledger)
                        {
                            strQuery = @" Select isnull(sum(abs(mAmount2)),0) NetAmount from tCore_Data_{0} d {3} 
                    inner join tCore_Header_{0} h   {3} on d.iHeaderId= h.iHeaderId
                    where iVoucherType & 0xff00 ={2} and iBookNo={1}";
                            strQuery = string.Format(strQuery, iYearId
                                , iMasterId, (int)VoucherType.Sales, strNoLock);
                        }
                        else
                        {    // IsSubledger
                            // For a subledger the rows are picked by the iTag50 column of
                            // tCore_Data_Tags_{0}, joined on iBodyId, instead of by iBookNo. The
                            // tags table gets no hint.
                            strQuery = @" Select isnull(sum(abs(mAmount2)),0) NetAmount from tCore_Data_{0} d {3} 
                    inner join tCore_Data_Tags_{0} on tCore_Data_Tags_{0}.iBodyId=d.iBodyId
                    inner join tCore_Header_{0} h   {3} on d.iHeaderId= h.iHeaderId
                    where iVoucherType & 0xff00 ={2} and iTag50={1}";
                            strQuery = string.Format(strQuery, iYearId, iMasterId, (int)VoucherType.Sales, strNoLock);
                        }

                        break;
                    // Counts distinct voucher headers flagged bChequeReturn=1 that have a data row
                    // with this master as iCode. Suspended vouchers and those with iAuthStatus 2
                    // or above are left out. Only tCore_Header_{0} carries the hint ({2}).
                    case VariableName.Chequebouncetimes:
                        strQuery = @" Select count(distinct h.iHeaderId) from tCore_Header_{0} h {2}
                                                    inner join tCore_Data_{0} d on h.iHeaderId= d.iHeaderId
                                                    where bChequeReturn=1 and d.iCode={1} and h.bSuspended=0 and iAuthStatus<2";
                        strQuery = string.Format(strQuery
                                                , iYearId, iMasterId, strNoLock);
                        break;
                    // Average sales amount per voucher. The first statement counts distinct
                    // headers of authorised, stock-updating sales vouchers for iBookNo. The second
                    // sums mAmount1 under the same filter and divides by that count. The CASE
                    // turns a zero count into 1, so a master with no vouchers gives 0/1 = 0
                    // instead of a division error. Example: 900 across 3 vouchers gives 300.
                    case VariableName.AverageSalesSize:
                        strQuery = @"declare @VoucherCount int
                        select @VoucherCount=count(count1) from (Select distinct tCore_Data_{0}.iHeaderId count1  from tCore_Data_{0}  {3}  
                            inner join tCore_Header_{0}  {3}   on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId
                            inner join tCore_Indta_{0}   {3}  on tCore_Data_{0}.iBodyId=tCore_Indta_{0}.iBodyId
                            where (iVoucherType & 0xff00)={2} and iAuthStatus=1 and bUpdateStocks=1 
                            and bSuspendUpdateStocks=0 and iBookNo={1}) test

                        Select isnull(abs(sum(tCore_Data_{0}.mAmount1)),0)/case @VoucherCount when 0 then 1 else @VoucherCount end mAmount1 from tCore_Data_{0}   {3}
                            inner join tCore_Header_{0}   {3}  on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId
                            inner join tCore_Indta_{0}  {3}  on tCore_Data_{0}.iBodyId=tCore_Indta_{0}.iBodyId
                            where (iVoucherType & 0xff00)={2} and iAuthStatus=1 and bUpdateStocks=1 
                            and bSuspendUpdateStocks=0 and iBookNo={1}
								";
                        // {2} is the Sales code and {3} the hint used in both statements.
                        strQuery = String.Format(strQuery, iYearId, iMasterId, (int)VoucherType.Sales, strNoLock);
                        break;
                    // Same two-step average as AverageSalesSize, with the Purchase code in {2}.
                    // The two batches stay aligned only if both are edited together.
                    case VariableName.AveragePurchaseSize:
                        strQuery = @"declare @VoucherCount int
                        select @VoucherCount=count(count1) from (Select distinct tCore_Data_{0}.iHeaderId count1  from tCore_Data_{0} {3}
                            inner join tCore_Header_{0}  {3}  on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId
                            inner join tCore_Indta_{0}  {3}   on tCore_Data_{0}.iBodyId=tCore_Indta_{0}.iBodyId
                            where (iVoucherType & 0xff00)={2} and iAuthStatus=1 and bUpdateStocks=1 
                            and bSuspendUpdateStocks=0 and iBookNo={1}) test

                        Select isnull(abs(sum(tCore_Data_{0}.mAmount1)),0)/case @VoucherCount when 0 then 1 else @VoucherCount end mAmount1 from tCore_Data_{0}  {3} 
                            inner join tCore_Header_{0}  {3}  on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId
                            inner join tCore_Indta_{0}  {3}  on tCore_Data_{0}.iBodyId=tCore_Indta_{0}.iBodyId
                            where (iVoucherType & 0xff00)={2} and iAuthStatus=1 and bUpdateStocks=1 
                            and bSuspendUpdateStocks=0 and iBookNo={1}";
                        // {2} gets the Purchase code here; all other positions match
                        // AverageSalesSize.
                        strQuery = String.Format(strQuery, iYearId, iMasterId, (int)VoucherType.Purchase, strNoLock);
                        break;
                    // Net sales value: sales total minus sales-return total, each taken as a
                    // magnitude. Each total is a union of two sums: mAmount1 of rows where the
                    // master is iCode, and mAmount2 of rows where it is iBookNo. isnull turns a
                    // missing total into 0. Example: sales of 5000 by iCode and none by iBookNo,
                    // with returns of 800, give abs(5000-800)=4200.
                    case VariableName.Totalsalereturn:
                        strQuery = @"declare @NetSalesInvoice decimal (10,3)
                                                    declare @NetSalesReturn decimal (10,3)
                                                    declare @NetSales decimal (10,3)
                                                    
                                                    Select @NetSalesInvoice=abs(sum(aa.Amount)) from 
                                                    (
                                                    Select sum(a.mAmount1) Amount 
                                                    from tCore_Data_{0} a {4} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                     join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                                    where (iVoucherType & 0xff00)={2} and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 
                                                     and iCode ={1}
                                                    union all
                                                    Select sum(a.mAmount2) Amount 
                                                    from tCore_Data_{0} a {4} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                     join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                                    where (iVoucherType & 0xff00)={2} and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 
                                                    and iBookNo ={1}
                                                    ) aa
                                                    print @NetSalesInvoice
                                                    ---///--ends
                                                    --sales return 
                                                    Select @NetSalesReturn=abs(sum(aa.Amount)) from 
                                                    (
                                                    Select sum(a.mAmount1) Amount 
                                                    from tCore_Data_{0} a {4} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                     join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                                    where (iVoucherType & 0xff00)={3} and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 
                                                     and iCode ={1}
                                                    union all
                                                    Select sum(a.mAmount2) Amount 
                                                    from tCore_Data_{0} a {4} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                     join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                                    where (iVoucherType & 0xff00)={3} and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 
                                                    and iBookNo ={1}
                                                    ) aa
                                                    select @NetSales=abs(isnull(@NetSalesInvoice,0)-isnull(@NetSalesReturn,0))
                                                    select @NetSales
                                                    print @NetSales";
                        // Placeholders: {2} Sales, {3} SalesReturn, {4} hint. The value comes from
                        // the plain select @NetSales; the print lines add messages only.
                        strQuery = string.Format(strQuery
                                            , iYearId, iMasterId, (int)VoucherType.Sales, (int)VoucherType.SalesReturn, strNoLock);
                        break;
                    // Counts distinct sales headers where the master appears as book or as code,
                    // limited to iAuthStatus=1, bUpdateFA=1 and no FA-update suspension. The
                    // double-dash text inside the string is an SQL comment and filters nothing.
                    // Only tCore_Data_{0} carries the hint {3}.
                    case VariableName.NumberOfinvoices:
                        strQuery = @"Select count(distinct tCore_Header_{0}.iHeaderId)
                                                    from tCore_Data_{0}    {3}
                                                    inner join tCore_Header_{0}    on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId
                                                    where (iBookNo={1} or iCode={1})  and iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                                    --and tCore_Data_0.iFaTag= case when 972>0 then 972 else tCore_Data_0.iFaTag end
                                                    and iVoucherType&0xff00 ={2} --Sale";
                        strQuery = string.Format(strQuery
                                                , iYearId, iMasterId, (int)VoucherType.Sales, strNoLock);
                        break;
                    case VariableName.Averagemonthlysalesreturn:
                        // GetNoOfMonths gets the company, the master and the Sales code, and its
                        // result becomes the divisor {5} in the batch below.
                        int iNoofMonths = GetNoOfMonths(iCompanyId, iMasterId, (int)VoucherType.Sales);
                        // Lines starting with -- are SQL comments and do not run; only
                        // @iNoofMonths is declared and set. The sum unions mAmount1 by iCode and
                        // mAmount2 by iBookNo for sales-return vouchers, then divides the
                        // magnitude by the month count. Example: returns of 1200 over 6 months
                        // give 200. The isnull covers a NULL sum, so a master with no returns
                        // gives 0.
                        strQuery = @"
                                                    --declare @FInvDate int
                                                    --Select top 1 @FInvDate=iDate
                                                    --from tCore_Data_{0} a {4} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                    --where (iBookNo={1} or iCode={1})  and iAuthStatus<2 and bUpdateFA=1 and bSuspendUpdateFA=0 and bSuspended=0
                                                    --and iVoucherType&0xff00 ={2} order by iDate 
                                                    --PRINT dbo.IntToDate(@FInvDate)
                                                    declare @iNoofMonths int={5}
                                                    --SELECT @iNoofMonths=DATEDIFF(MONTH, dbo.IntToDate(@FInvDate), GETDATE())+1  ;
                                                    --print @iNoofMonths
									
                                                    --AVERAGE AMOUNT OF SALES RETURN--
                                                    Select isnull(abs(sum(aa.Amount))/@iNoofMonths,0) from 
                                                    (
                                                    Select sum(a.mAmount1) Amount 
                                                    from tCore_Data_{0} a {4} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                     join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                                    where (iVoucherType & 0xff00)={3} and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 
                                                     and iCode ={1}
                                                    union all
                                                    Select sum(a.mAmount2) Amount 
                                                    from tCore_Data_{0}  a {4} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                     join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                                    where (iVoucherType & 0xff00)={3} and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 
                                                    and iBookNo ={1}
                                                    ) aa";
                        // Arguments: {0} year, {1} master, {2} Sales (it appears only inside the
                        // SQL comments), {3} SalesReturn, {4} hint, {5} months.
                        strQuery = string.Format(strQuery
                                                , iYearId, iMasterId, (int)VoucherType.Sales, (int)VoucherType.SalesReturn, strNoLock, iNoofMonths);
                        break;
                    // Multiplies the outstanding amount by 365, divides by the master's sales,
                    // subtracts iCreditDays from mCore_Account, and returns the magnitude. Sales
                    // here are iType=0 sales rows matched by iCode (mAmount1) or iBookNo
                    // (mAmount2), with no returns subtracted. Every CASE branch computes
                    // mBaseAmount minus mExchangeDiff, so the outstanding figure is that
                    // difference summed over the master's non-suspended reference rows. Example:
                    // outstanding 5000, sales 73000 and 30 credit days give 5000*365/73000=25,
                    // then 25-30=-5, so the result is 5.
                    case VariableName.LatePaymentRatio:
                        strQuery = @"declare @LatePaymentRatio decimal (10,3)
                                                    declare @TotalNetsaleofCust decimal (10,3)
                                                    declare @OutstandingAmount decimal (10,3)
                                                    declare @iCreditdays int
                                                    Select @TotalNetsaleofCust= abs(sum(aa.Amount)) from 
                                                    (
                                                    Select sum(a.mAmount1) Amount 
                                                    from tCore_Data_{0} a {4} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                        join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                                    where ((iVoucherType & 0xff00)={2}  ) and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 and iType =0
                                                        and iCode ={1}
                                                    union all
                                                    Select sum(a.mAmount2) Amount 
                                                    from tCore_Data_{0} a {4} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                        join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                                    where ((iVoucherType & 0xff00)={2}  ) and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 and iType =0
                                                    and iBookNo ={1}
                                                    ) aa


                                                --outstanding amount
                                                 --Select isnull(sum(mAmount),0) mBalanceTranAmount,
                                                 select @OutstandingAmount= isnull(SUM(
								CASE WHEN tCore_Refrn_{0}.mBaseAmount >= 0 AND mExchangeDiff >= 0 THEN tCore_Refrn_{0}.mBaseAmount - mExchangeDiff 
									WHEN tCore_Refrn_{0}.mBaseAmount >= 0 AND mExchangeDiff <= 0 THEN tCore_Refrn_{0}.mBaseAmount - mExchangeDiff 
									WHEN tCore_Refrn_{0}.mBaseAmount < 0 AND mExchangeDiff >= 0 THEN tCore_Refrn_{0}.mBaseAmount - mExchangeDiff 
									WHEN tCore_Refrn_{0}.mBaseAmount < 0 AND mExchangeDiff <= 0 THEN tCore_Refrn_{0}.mBaseAmount - mExchangeDiff END   
								),0) --mBalanceBaseAmount  
                                                 --isnull(SUM(
									--	CASE WHEN tCore_Refrn_{0}.mLocalAmount >= 0 AND mLocalExchangeDiff >= 0 THEN tCore_Refrn_{0}.mLocalAmount - mLocalExchangeDiff 
									--	WHEN tCore_Refrn_{0}.mLocalAmount >= 0 AND mLocalExchangeDiff <= 0 THEN tCore_Refrn_{0}.mLocalAmount - mLocalExchangeDiff 
									--	WHEN tCore_Refrn_{0}.mLocalAmount < 0 AND mLocalExchangeDiff >= 0 THEN tCore_Refrn_{0}.mLocalAmount - mLocalExchangeDiff 
									--	WHEN tCore_Refrn_{0}.mLocalAmount < 0 AND mLocalExchangeDiff <= 0 THEN tCore_Refrn_{0}.mLocalAmount - mLocalExchangeDiff END   
									--),0) mBalanceLocalAmount  
                                                    from tCore_Refrn_{0} WITH(READUNCOMMITTED)
                                                    join tCore_Data_{0} d  on d.iBodyId=tCore_Refrn_{0}.iBodyId
                                                    inner join tCore_Header_{0} h  on h.iHeaderId= d.iHeaderId
                                                    where bSuspended=0 and bSuspendUpdateFA=0 and tCore_Refrn_{0}.iCode={1} 
													and iAuthStatus<2
                                               
                                                select @iCreditdays=iCreditDays from mCore_Account where iMasterId={1}
												select @LatePaymentRatio=abs(isnull((@OutstandingAmount*365/@TotalNetsaleofCust)-@iCreditdays,0))
                                                select   @LatePaymentRatio
												print @LatePaymentRatio";

                        // {4} is the lock hint. The isnull wraps the whole expression, so a NULL
                        // sales total or NULL credit days, for example when mCore_Account has no
                        // row for the master, makes the result 0.
                        strQuery = string.Format(strQuery, iYearId, iMasterId, (int)VoucherType.Sales, (int)VoucherType.ManualJournal, strNoLock, DateTime.Now.DateToInt());
                        break;
                    // Divides sales by the outstanding balance, with both parts computed as in
                    // LatePaymentRatio. nullif turns a zero outstanding amount into NULL, so the
                    // division gives NULL and isnull returns 0 instead of a divide-by-zero error.
                    // Example: sales 60000 and outstanding 15000 give 4; an outstanding balance of
                    // -15000 also gives 4 after abs.
                    case VariableName.AccountReceivableValueofCustomer:
                        strQuery = @"declare @AccountReceivableVal decimal (10,3)
                                                    declare @TotalNetsaleofCust decimal (10,3)
                                                    declare @OutstandingAmount decimal (10,3)

                                                    Select @TotalNetsaleofCust= abs(sum(aa.Amount)) from 
                                                    (
                                                    Select sum(a.mAmount1) Amount 
                                                    from tCore_Data_{0} a {4} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                        join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                                    where ((iVoucherType & 0xff00)={2}  ) and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 and iType =0
                                                        and iCode ={1}
                                                    union all
                                                    Select sum(a.mAmount2) Amount 
                                                    from tCore_Data_{0} a {4} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                        join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                                    where ((iVoucherType & 0xff00)={2}  ) and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 and iType =0
                                                    and iBookNo ={1}
                                                    ) aa


                                                --outstanding amount
                                                --Select isnull(sum(mAmount),0) mBalanceTranAmount,
                                                 select @OutstandingAmount= isnull(SUM(
								CASE WHEN tCore_Refrn_{0}.mBaseAmount >= 0 AND mExchangeDiff >= 0 THEN tCore_Refrn_{0}.mBaseAmount - mExchangeDiff 
									WHEN tCore_Refrn_{0}.mBaseAmount >= 0 AND mExchangeDiff <= 0 THEN tCore_Refrn_{0}.mBaseAmount - mExchangeDiff 
									WHEN tCore_Refrn_{0}.mBaseAmount < 0 AND mExchangeDiff >= 0 THEN tCore_Refrn_{0}.mBaseAmount - mExchangeDiff 
									WHEN tCore_Refrn_{0}.mBaseAmount < 0 AND mExchangeDiff <= 0 THEN tCore_Refrn_{0}.mBaseAmount - mExchangeDiff END   
								),0) --mBalanceBaseAmount  
                                                 --isnull(SUM(
									--	CASE WHEN tCore_Refrn_{0}.mLocalAmount >= 0 AND mLocalExchangeDiff >= 0 THEN tCore_Refrn_{0}.mLocalAmount - mLocalExchangeDiff 
									--	WHEN tCore_Refrn_{0}.mLocalAmount >= 0 AND mLocalExchangeDiff <= 0 THEN tCore_Refrn_{0}.mLocalAmount - mLocalExchangeDiff 
									--	WHEN tCore_Refrn_{0}.mLocalAmount < 0 AND mLocalExchangeDiff >= 0 THEN tCore_Refrn_{0}.mLocalAmount - mLocalExchangeDiff 
									--	WHEN tCore_Refrn_{0}.mLocalAmount < 0 AND mLocalExchangeDiff <= 0 THEN tCore_Refrn_{0}.mLocalAmount - mLocalExchangeDiff END   
									--),0) mBalanceLocalAmount  
                                                    from tCore_Refrn_{0} WITH(READUNCOMMITTED)
                                                    join tCore_Data_{0} d  on d.iBodyId=tCore_Refrn_{0}.iBodyId
                                                    inner join tCore_Header_{0} h  on h.iHeaderId= d.iHeaderId
                                                    where bSuspended=0 and bSuspendUpdateFA=0 and tCore_Refrn_{0}.iCode={1} 
													and iAuthStatus<2

													select @AccountReceivableVal=abs(isnull(@TotalNetsaleofCust/nullif(@OutstandingAmount,0),0)) 
                                                select @AccountReceivableVal
												print @AccountReceivableVal";

                        // Uses the same argument list as LatePaymentRatio, so each placeholder
                        // position means the same value in both batches.
                        strQuery = string.Format(strQuery, iYearId, iMasterId, (int)VoucherType.Sales, (int)VoucherType.ManualJournal, strNoLock, DateTime.Now.DateToInt());
                        break;
                    case VariableName.Averagemonthlycollection:
                        // GetNoOfMonths here gets both the Receipt and ManualJournal codes, and
                        // its result becomes the divisor {5}.
                        int iMonths = GetNoOfMonths(iCompanyId, iMasterId, (int)VoucherType.Receipt, (int)VoucherType.ManualJournal);
                        // The sum unions four partial totals. The first two are receipt or journal
                        // rows with bUpdateFA=1, matched by iCode (mAmount1) and by iBookNo
                        // (mAmount2). The last two are journal rows with bUpdateFA=0, matched the
                        // same two ways. Only iType=0 rows count. The tCore_Indta_{0} joins sit
                        // inside SQL comments, so each data row is summed once. Example: 24000
                        // collected over 8 months gives 3000.
                        strQuery = @"--declare @FInvDate int
                                        --Select top 1 @FInvDate=iDate
                                        --from tCore_Data_{0} a {4} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                        --where (iBookNo={1} or iCode={1})  and iAuthStatus<2 and bUpdateFA=1 and bSuspendUpdateFA=0 and bSuspended=0
                                        --and ((iVoucherType&0xff00 ={2}) or (iVoucherType&0xff00 ={3}))order by iDate 
                                       -- PRINT dbo.IntToDate(@FInvDate)
                                        declare @iNoofMonths int={5}
                                        --SELECT @iNoofMonths=DATEDIFF(MONTH, dbo.IntToDate(@FInvDate), GETDATE())+1  ;
                                       -- print @iNoofMonths
									
                                        --AVERAGE COLLECTION OF THE CUSTOMER--
                                        Select isnull(abs(sum(aa.Amount))/@iNoofMonths,0) from 
                                        (
                                        Select sum(a.mAmount1) Amount 
                                        from tCore_Data_{0} a {4} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                         --join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                        where ((iVoucherType & 0xff00)={2} or (iVoucherType & 0xff00)={3} ) and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 and iType =0
                                         and iCode ={1}
                                        union all
                                        Select sum(a.mAmount2) Amount 
                                        from tCore_Data_{0} a {4} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                         --join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                        where ((iVoucherType & 0xff00)={2} or (iVoucherType & 0xff00)={3} ) and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 and iType =0
                                        and iBookNo ={1}
                                        union all
                                        Select sum(a.mAmount1) Amount 
                                        from tCore_Data_{0} a {4} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                        -- join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                        where (iVoucherType & 0xff00)={3} and iAuthStatus<2 and bUpdateFA=0 and bSuspended=0  and bSuspendUpdateFA=0 and iType =0
                                         and iCode ={1}
                                        union all
                                        Select sum(a.mAmount2) Amount 
                                        from tCore_Data_{0} a {4} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                        -- join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                        where (iVoucherType & 0xff00)={3} and iAuthStatus<2 and bUpdateFA=0 and bSuspended=0  and bSuspendUpdateFA=0 and iType =0
                                        and iBookNo ={1}
                                        ) aa";
                        // Arguments: {2} Receipt, {3} ManualJournal, {4} hint, {5} months.
                        strQuery = string.Format(strQuery
                                                , iYearId, iMasterId, (int)VoucherType.Receipt, (int)VoucherType.ManualJournal, strNoLock, iMonths);
                        break;
                    case VariableName.AveragemonthlySales:
                        // The month count comes from GetNoOfMonths for the Sales code. In this
                        // batch the hint is {3} and the months {4}, unlike the return and
                        // collection cases, so the Format argument order differs.
                        int Months = GetNoOfMonths(iCompanyId, iMasterId, (int)VoucherType.Sales);
                        // Divides iType=0 sales (mAmount1 by iCode plus mAmount2 by iBookNo) by
                        // the month count and returns the magnitude, or 0 for a NULL sum. Example:
                        // 36000 over 12 months gives 3000.
                        strQuery = @" --declare @FInvDate int
                                                        --Select top 1 @FInvDate=iDate
                                                        --from tCore_Data_{0} a {3} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                        --where (iBookNo={1} or iCode={1})  and iAuthStatus<2 and bUpdateFA=1 and bSuspendUpdateFA=0 and bSuspended=0
                                                        --and ((iVoucherType&0xff00 ={2}) )order by iDate 
                                                        --PRINT dbo.IntToDate(@FInvDate)
                                                        declare @iNoofMonths int={4}
                                                        --SELECT @iNoofMonths=DATEDIFF(MONTH, dbo.IntToDate(@FInvDate), GETDATE())+1  ;
                                                        --print @iNoofMonths
									
                                                        --AVERAGE COLLECTION OF THE CUSTOMER--
                                                        Select isnull(abs(sum(aa.Amount))/@iNoofMonths,0) from 
                                                        (
                                                        Select sum(a.mAmount1) Amount 
                                                        from tCore_Data_{0} a {3} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                         join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                                        where ((iVoucherType & 0xff00)={2}  ) and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 and iType =0
                                                         and iCode ={1}
                                                        union all
                                                        Select sum(a.mAmount2) Amount 
                                                        from tCore_Data_{0} a {3} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                         join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                                        where ((iVoucherType & 0xff00)={2}  ) and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 and iType =0
                                                        and iBookNo ={1}
                                                        ) aa
                                                        ---///--ends";
                        strQuery = string.Format(strQuery
                                                , iYearId, iMasterId, (int)VoucherType.Sales, strNoLock, Months);
                        break;
                    // Divides the iType=0 sales total, built from the same union as the monthly
                    // sales case, by the count of distinct sales headers with iAuthStatus=1 where
                    // the master is book or code. Example: 9000 over 3 invoices gives 3000.
                    case VariableName.Averagevaluespersales:
                        strQuery = @"declare @TotalNetsaleofCust decimal (10,3)
                                                      declare @TotalInvoiceRaise int
                                                    Select @TotalNetsaleofCust= abs(sum(aa.Amount)) from 
                                                    (
                                                    Select sum(a.mAmount1) Amount
                                                    from tCore_Data_{0} a {3}
                                                    join tCore_Header_{0} b on a.iHeaderId = b.iHeaderId
                                                    join tCore_Indta_{0} c on a.iBodyId = c.iBodyId
                                                    where((iVoucherType & 0xff00) ={2}  ) and iAuthStatus< 2 and bUpdateFA = 1 and bSuspended = 0  and bSuspendUpdateFA = 0 and iType = 0
                                                    and iCode = {1}
                                                    union all
                                                    Select sum(a.mAmount2)Amount
                                                    from tCore_Data_{0} a {3}
                                                    join tCore_Header_{0} b on a.iHeaderId = b.iHeaderId
                                                    join tCore_Indta_{0} c on a.iBodyId = c.iBodyId
                                                    where((iVoucherType & 0xff00) ={2}) and iAuthStatus< 2 and bUpdateFA = 1 and bSuspended = 0  and bSuspendUpdateFA = 0 and iType = 0
                                                    and iBookNo = {1}
                                                    ) aa

                                                    Select @TotalInvoiceRaise=count(distinct tCore_Header_{0}.iHeaderId)
                                                    from tCore_Data_{0}    {3}
                                                    inner join tCore_Header_{0}    on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId
                                                    where (iBookNo={1} or iCode={1})  and iAuthStatus=1 and bUpdateFA=1 and bSuspendUpdateFA=0
                                                    and iVoucherType&0xff00 ={2} --Sale
                                                    select @TotalNetsaleofCust/@TotalInvoiceRaise";
                        // {2} is the Sales code and {3} the hint; year and master fill {0} and
                        // {1}.
                        strQuery = string.Format(strQuery
                                        , iYearId, iMasterId, (int)VoucherType.Sales, strNoLock);
                        break;
                    // Takes the outstanding balance as in LatePaymentRatio, multiplies it by 365,
                    // and divides by net sales after returns, computed as in Totalsalereturn.
                    // nullif maps zero net sales to NULL, so the result becomes 0. Example:
                    // outstanding 10000 and net sales 73000 give 50.
                    case VariableName.DaySalesOutstanding:
                        strQuery = @" declare @OutstandingAmount decimal (10,3)
                                                --Select isnull(sum(mAmount),0) mBalanceTranAmount,
                                                 select @OutstandingAmount= isnull(SUM(
								CASE WHEN tCore_Refrn_{0}.mBaseAmount >= 0 AND mExchangeDiff >= 0 THEN tCore_Refrn_{0}.mBaseAmount - mExchangeDiff 
									WHEN tCore_Refrn_{0}.mBaseAmount >= 0 AND mExchangeDiff <= 0 THEN tCore_Refrn_{0}.mBaseAmount - mExchangeDiff 
									WHEN tCore_Refrn_{0}.mBaseAmount < 0 AND mExchangeDiff >= 0 THEN tCore_Refrn_{0}.mBaseAmount - mExchangeDiff 
									WHEN tCore_Refrn_{0}.mBaseAmount < 0 AND mExchangeDiff <= 0 THEN tCore_Refrn_{0}.mBaseAmount - mExchangeDiff END   
								),0) --mBalanceBaseAmount  
                                                 --isnull(SUM(
									--	CASE WHEN tCore_Refrn_{0}.mLocalAmount >= 0 AND mLocalExchangeDiff >= 0 THEN tCore_Refrn_{0}.mLocalAmount - mLocalExchangeDiff 
									--	WHEN tCore_Refrn_{0}.mLocalAmount >= 0 AND mLocalExchangeDiff <= 0 THEN tCore_Refrn_{0}.mLocalAmount - mLocalExchangeDiff 
									--	WHEN tCore_Refrn_{0}.mLocalAmount < 0 AND mLocalExchangeDiff >= 0 THEN tCore_Refrn_{0}.mLocalAmount - mLocalExchangeDiff 
									--	WHEN tCore_Refrn_{0}.mLocalAmount < 0 AND mLocalExchangeDiff <= 0 THEN tCore_Refrn_{0}.mLocalAmount - mLocalExchangeDiff END   
									--),0) mBalanceLocalAmount  
                                                    from tCore_Refrn_{0} WITH(READUNCOMMITTED)
                                                    join tCore_Data_{0} d  on d.iBodyId=tCore_Refrn_{0}.iBodyId
                                                    inner join tCore_Header_{0} h  on h.iHeaderId= d.iHeaderId
                                                    where bSuspended=0 and bSuspendUpdateFA=0 and tCore_Refrn_{0}.iCode={1} 
													and iAuthStatus<2

                                                    declare @NetSalesInvoice decimal (10,3)
                                                    declare @NetSalesReturn decimal (10,3)
                                                    declare @NetSales decimal (10,3)
                                                    
                                                    Select @NetSalesInvoice=abs(sum(aa.Amount)) from 
                                                    (
                                                    Select sum(a.mAmount1) Amount 
                                                    from tCore_Data_{0} a {5} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                     join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                                    where (iVoucherType & 0xff00)={2} and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 
                                                     and iCode ={1}
                                                    union all
                                                    Select sum(a.mAmount2) Amount 
                                                    from tCore_Data_{0} a {5} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                     join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                                    where (iVoucherType & 0xff00)={2} and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 
                                                    and iBookNo ={1}
                                                    ) aa

                                                    print @NetSalesInvoice
                                                    ---///--ends
                                                    --sales return 
                                                    Select @NetSalesReturn=abs(sum(aa.Amount)) from 
                                                    (
                                                    Select sum(a.mAmount1) Amount 
                                                    from tCore_Data_{0} a {5} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                     join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                                    where (iVoucherType & 0xff00)={3} and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 
                                                     and iCode ={1}
                                                    union all
                                                    Select sum(a.mAmount2) Amount 
                                                    from tCore_Data_{0} a {5} join tCore_Header_{0} b   on a.iHeaderId = b.iHeaderId
                                                     join tCore_Indta_{0} c    on a.iBodyId=c.iBodyId
                                                    where (iVoucherType & 0xff00)={3} and iAuthStatus<2 and bUpdateFA=1 and bSuspended=0  and bSuspendUpdateFA=0 
                                                    and iBookNo ={1}
                                                    ) aa
                                                    select @NetSales=abs(isnull(@NetSalesInvoice,0)-isnull(@NetSalesReturn,0))
                                                    
                                                    select abs(isnull((@OutstandingAmount*365)/nullif(@NetSales,0),0))";

                        // Here the lock hint is {5}, after {3} SalesReturn and {4} ManualJournal.
                        // The tCore_Refrn_{0} read carries its own inline hint.
                        strQuery = string.Format(strQuery, iYearId, iMasterId, (int)VoucherType.Sales,
                            (int)VoucherType.SalesReturn, (int)VoucherType.ManualJournal, strNoLock, DateTime.Now.DateToInt());
                        break;
                }

                object retValue = new Object();
                cmd = m_db.GetSqlStringCommand(strQuery);
                // ExecuteScalar returns the first column of the first row of the first result set.
                // Statements of the form select @x=... and print messages produce no result set,
                // so in the multi-statement batches the value comes from the first plain select.
                retValue = m_db.ExecuteScalar(cmd);

                // A SQL NULL arrives as DBNull.Value; it and a null reference both map to 0.
                // Convert.ToDecimal accepts both the integer counts and the decimal amounts these
                // batches return.
                return (retValue == DBNull.Value || retValue == null) ? 0 : Convert.ToDecimal(retValue);
            }
            catch (Exception ex)
            {

                // Any exception raised inside the try ends here: query building, GetNoOfMonths,
                // execution, SQL errors from the batch, or conversion. The message goes back
                // through the ref parameter and 0 is returned.
                strErrorMsg = ex.Message;
                return 0;
            }
            finally
            {
                // Closes the command's connection only when one is attached and still open; a
                // connection that is already closed is skipped by the state check.
                if (cmd != null && cmd.Connection != null && cmd.Connection.State == ConnectionState.Open)
                    cmd.Connection.Close();
            }
        }

    }
}
