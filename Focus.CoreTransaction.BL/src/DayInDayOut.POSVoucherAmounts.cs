/*
 * Computes end-of-day POS totals for one counter. Each slot of the incoming VoucherDetails array
 * is handled by position: the index, cast to EODCalculationType, picks a calculation, and the
 * matching SQL is built by string formatting against year-suffixed tables. The scalar amount goes
 * into a new VoucherDetails that keeps the slot's VoucherType and Account. Two settings read first
 * shape most queries: a preference that picks iFaTag or iInvTag as the outlet column, and
 * EnableLocalCurrency, which swaps in local amount columns and an FX join. Most queries sum, as
 * absolute values, lines posted after the opening transaction whose iTransactionId carries the
 * location in its upper 32 bits and whose tag matches the counter. The total change slot also
 * gathers per-currency rows and the cash-in slot also gets a voucher count; the result has one
 * entry per input slot in input order, or null after any exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.BL;
using Focus.DatabaseFactory;

namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// This class intended to Day IN Day OUT.
    /// </summary>
    public partial class DayInDayOut : IDayInDayOut
    {
        /// <summary>
        /// To get voucherAmount of POS
        /// </summary>
        /// <param name="objVoucherDetails">Required:Voucher Details</param>
        /// <param name="bUserWise">Required:UserWise Required True or false</param>
        /// <param name="iUserId">Required:User Id</param>
        /// <param name="iCounterId">Required:CounterId</param>
        /// <param name="lOpeningTransId">Required:Opening TransactionId</param>
        /// <param name="iOutletId">Required:OutletId</param>
        /// <param name="iFirstCashInId">Required:FirstCash In Id</param>
        /// <param name="iPosVoucher">Required:POS Voucher Type</param>
        /// <param name="iCompanyId">Required:CompanyId</param>
        /// <param name="iLocationId">Required:iLocationId</param>
        /// <param name="srtErrorMsg">Required:Error Msg</param>
        /// <returns>Voucher Amount Details</returns>
        public VoucherDetails[] GetPOSVoucherAmount(VoucherDetails[] objVoucherDetails, bool bUserWise,
                                                    int iUserId, int iCounterId, long lOpeningTransId, int iOutletId,
                                                    int iFirstCashInId, int iPosVoucher, int iPreOrderVoucher,bool bCardWiseDtls, int iCompanyId, int iLocationId, ref string srtErrorMsg)
        {
            // iIndex is declared outside the try so the catch block can log which slot failed. It
            // is also the loop counter whose value, cast to EODCalculationType, picks the query.
            int iIndex = 0;
            // strQry sits outside the try so the catch can log the last query text built. Each
            // handled case either overwrites it or sets it to empty.
            string strQry = string.Empty;


            // Opens the company's database into m_Db. Every scalar and reader call below runs
            // through m_Db, not through the dbCon connection created later.
            m_Db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            // Reads the EOD "sales return based on" preference from the year-specific preference
            // table. Like every table name below, the table suffix comes from FConvert.GetYearId.
            string strSettingsQuery = @"select iValue from cCore_PreferenceVal_" + FConvert.GetYearId(iCompanyId) + " with (readUncommitted) where iCategory =" + Convert.ToInt32(PreferenceCategories.EOD) + " and iFieldId =" + Convert.ToInt32(Tags.EOD_Calculate_SalesReturn_based_on) + ";";
            // ExecuteScalar gives null when no preference row exists, and Convert.ToInt32 turns
            // null into 0, so a missing setting falls into the iInvTag branch.
            int iEODPortalTag = Convert.ToInt32(m_Db.ExecuteScalar(CommandType.Text, strSettingsQuery));

            string strEODPortalTag = "";
            // Only a stored value of exactly 1100 selects iFaTag; any other value selects iInvTag.
            // The chosen column name is later compared with iOutletId in most queries, so this
            // decides which tag column identifies the outlet.
            if (iEODPortalTag == 1100)
            {
                strEODPortalTag = " iFaTag ";
            }
            else
            {
                strEODPortalTag = " iInvTag ";
            }

            // By default the sums read mAmount1 and mAmount2 and no extra join is added. These
            // three strings are spliced into most queries as the amount columns and an optional
            // join clause.
            string strAmount1 = "mAmount1", strAmount2 = "mAmount2", strJoinFx = "";
            //If true Local Currency Amounts
            if (EnableLocalCurrency(iCompanyId))
            {
                // When local currency is enabled, the sums read fLocalAmount1 and fLocalAmount2
                // instead, and an FX table keyed by iBodyId is joined in.
                strAmount1 = "fLocalAmount1";
                strAmount2 = "fLocalAmount2";
                // The left join keeps data lines that have no FX row. The surrounding spaces let
                // the clause sit directly between two other join clauses in the query text.
                strJoinFx = " left join tCore_Data_FX_" + FConvert.GetYearId(iCompanyId) + " " +
                   " on tCore_Data_FX_" + FConvert.GetYearId(iCompanyId) + ".iBodyId =tCore_Data_" + FConvert.GetYearId(iCompanyId) + ".iBodyId ";
            }

            // The connection is opened inside the try and closed in finally, but no command below
            // is bound to it; the commands are executed by m_Db.
            using (DbConnection dbCon = m_Db.CreateConnection())
            {
                // decAmt holds the current slot's scalar result and is overwritten for each
                // executed query.
                decimal decAmt = 0;
                try
                {
                    // This is a raw SQL fragment appended to the where clauses. An empty string
                    // means lines from every user on the counter are counted.
                    string strUserCondition = string.Empty; //string To Get With UserWise Or Not
                    string code = string.Empty;
                    int iEODVoucherType = 0;

                    if (bUserWise == false)
                    {
                        strUserCondition = "";
                    }
                    else
                    {
                        // For example, iUserId 12 gives " and iUserId =12", so only that user's
                        // lines count.
                        strUserCondition = string.Format(" and iUserId ={0}", iUserId);
                    }

                    // Collects one result per input slot, in slot order, and becomes the returned
                    // array.
                    List<VoucherDetails> lstVoucherDetails = new List<VoucherDetails>();

                    dbCon.Open();
                    // The array position decides what is calculated, not any field of the element:
                    // slot 0 is cash sales, slot 3 card, slot 17 total change, and so on. Callers
                    // must therefore fill the slots in EODCalculationType order.
                    for (iIndex = 0; iIndex < objVoucherDetails.Length; iIndex++)
                    {
                        switch ((EODCalculationType)iIndex)
                        {
                            // Cash sales, credit sales and manual discount share one query and
                            // differ only in the payment type chosen below.
                            case EODCalculationType.Cash_Sales: //0
                            case EODCalculationType.Credit_Sales: //1
                            case EODCalculationType.Manual_Discount: //6
                                #region Cash Or Chang Query

                                // To find the voucher amount for specific voucher Type
                                code = objVoucherDetails[iIndex].Account.ToString();

                                // Sums two halves. The first half takes lines whose iCode is the
                                // account and whose first amount column is negative; the second
                                // takes lines whose iBookNo is the account and whose second amount
                                // column is negative. Each half is made positive with abs, and the
                                // outer select adds them and turns NULL into 0. Lines must also
                                // follow the opening transaction, match the location, outlet
                                // column, payment type and counter (via iTag1101), have bUpdateFA
                                // set, and have a bill reference starting with the POS voucher's
                                // abbreviation.
                                strQry = @"
                                        select ISNULL(abs(sum(amt)), 0) amt from
                                        (
                                        select  isnull(abs(sum({10})),0) amt 
                                        from    tCore_Data_{0}  join 
                                                tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId join 
                                                tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                                {12} join 
                                                tCore_Data{2}_{0}  on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId join 
                                                tCore_HeaderData{2}_{0}  on tCore_Header_{0}.iHeaderId=tCore_HeaderData{2}_{0}.iHeaderId                           
                                        where   iCode in ({1})  and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {9} and {13} ={3} and 
                                                tCore_Data{2}_{0}.iPaymentType={7} and iVoucherType in ({2})  and 
                                                tCore_Data_Tags_{0}.iTag1101 = {4} {5} and bUpdateFA = 1  and  {10}<0 and 
                                                sBillReferenceNo like (SELECT sAbbr FROM cCore_Vouchers_{0} with (readUncommitted) WHERE iVoucherType = {8}  )+'%'
                                        Union All
                                        Select  isnull(abs(sum({11})),0) amt 
                                        From    tCore_Data_{0}  join 
                                                tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId join 
                                                tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                                {12} join 
                                                tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId join 
                                                tCore_HeaderData{2}_{0} with (readUncommitted) on tCore_Header_{0}.iHeaderId=tCore_HeaderData{2}_{0}.iHeaderId                           
                                        where   iBookNo in ({1}) and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {9} and {13} ={3} and 
                                                tCore_Data{2}_{0}.iPaymentType={7} and iVoucherType in ({2})  and 
                                                tCore_Data_Tags_{0}.iTag1101 = {4} {5} and bUpdateFA = 1   and  {11}<0 and 
                                                sBillReferenceNo like (SELECT sAbbr FROM cCore_Vouchers_{0} with (readUncommitted) WHERE iVoucherType = {8} )+'%'
                                        )a
                                        ";
                                // Maps the slot to the payment type filter: slot 0 gives 1, slot 6
                                // gives 5, and slot 1 (credit sales) falls through to 0.
                                iEODVoucherType = iIndex == 0 ? 1 : iIndex == 6 ? 5 : 0;
                                // Placeholder order matters. {1} is the account text; {2} is the
                                // voucher type, used both as a table-name suffix and in the IN
                                // list; {8} is the POS voucher whose abbreviation prefixes
                                // sBillReferenceNo; {9} is the location; {13} is the outlet column
                                // picked from the preference.
                                strQry = string.Format(strQry, FConvert.GetYearId(iCompanyId), code, objVoucherDetails[iIndex].VoucherType, iOutletId, iCounterId,
                                                       strUserCondition, lOpeningTransId, iEODVoucherType, iPosVoucher, iLocationId, strAmount1, strAmount2, strJoinFx, strEODPortalTag);
                                break;
                            #endregion
                            // Retail coupons sum fCreditSaleAmount directly, so neither the
                            // local-currency columns nor the FX join affect this slot, even though
                            // they are passed to Format.
                            case EODCalculationType.Credit_Coupon: // 2 For Retail Coupons
                                #region Retail Coupons

                                // Here the counter is matched through an iTagId = 1101 row whose
                                // iTagValue equals the counter, not through the iTag1101 column.
                                // No account filter and no sign filter apply, and the payment type
                                // must be 10.
                                strQry = @"
                                    Select  isnull(abs(sum(fCreditSaleAmount)),0) amt 
                                    From    tCore_Data_{0}  join 
                                            tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId join 
                                            tCore_Data_Tags_{0} on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId join 
                                            tCore_HeaderData{1}_{0} ON tCore_HeaderData{1}_{0}.iHeaderId =tCore_Data_{0}.iHeaderId join 
                                            tCore_Data{1}_{0} on tCore_Data_{0}.iBodyId=tCore_Data{1}_{0}.iBodyId
                                    where   iTransactionId >  {5} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {7} and {11} ={2} and 
                                            tCore_Data{1}_{0}.iPaymentType in ({6}) and iVoucherType in ({1}) and tCore_Data_Tags_{0}.iTagId = 1101 and 
                                            tCore_Data_Tags_{0}.iTagValue = {3} {4} and bUpdateFA = 1  ";

                                // The value 10 fills the IN list at placeholder {6}.
                                iEODVoucherType = 10;
                                // In this query {1} is the voucher type, used both for the
                                // per-voucher table names and for the iVoucherType filter; {11} is
                                // the outlet column.
                                strQry = string.Format(strQry, FConvert.GetYearId(iCompanyId), objVoucherDetails[iIndex].VoucherType, iOutletId, iCounterId, strUserCondition,
                                                       lOpeningTransId, iEODVoucherType, iLocationId, strAmount1, strAmount2, strJoinFx, strEODPortalTag);
                                break;
                            #endregion
                            // Card totals use payment type 6 and a single account, matched either
                            // as iCode or as iBookNo.
                            case EODCalculationType.Card: // 3
                                #region Card Query
                                // Each half keeps only negative amounts and flips them positive.
                                // The cast takes the upper 32 bits of the 64-bit transaction id.
                                // For example, 12884901905 is 3 × 4294967296 + 17; masking leaves
                                // 12884901888 and dividing gives 3, so the line matches location
                                // 3.
                                strQry = @"
                                    select ISNULL(abs(sum(amt)), 0) amt from
                                    (
                                    Select  isnull(abs(sum({9})),0) amt 
                                    From    tCore_Data_{0}  join 
                                            tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId join 
                                            tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                            {11} join 
                                            tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId
                                    Where   iCode = {1} {5} and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {8} and {12} ={3} and 
                                            tCore_Data{2}_{0}.iPaymentType={7} and iVoucherType in ({2})  and tCore_Data_Tags_{0}.iTagId = 1101 and 
                                            tCore_Data_Tags_{0}.iTagValue = {4} and bUpdateFA = 1 and  {9}<0 
                                    Union All
                                    Select  isnull(abs(sum({10})),0) amt 
                                    From    tCore_Data_{0}  join 
                                            tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId join 
                                            tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                            {11} join 
                                            tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId                           
                                    Where   iBookNo={1} {5} and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {8} and {12} ={3} and 
                                            tCore_Data{2}_{0}.iPaymentType={7} and iVoucherType in ({2})  and tCore_Data_Tags_{0}.iTagId = 1101 and 
                                            tCore_Data_Tags_{0}.iTagValue = {4} and bUpdateFA = 1 and  {10}<0 
                                    )a ";

                                // 6 fills {7}, the iPaymentType value in both halves.
                                iEODVoucherType = 6;
                                // The account goes into the query as a bare number, and the user
                                // condition at {5} follows the account test in both halves.
                                strQry = string.Format(strQry, FConvert.GetYearId(iCompanyId), objVoucherDetails[iIndex].Account, objVoucherDetails[iIndex].VoucherType,
                                                      iOutletId, iCounterId, strUserCondition, lOpeningTransId, iEODVoucherType, iLocationId, strAmount1, strAmount2, strJoinFx, strEODPortalTag);

                                break;

                            #endregion
                            // Card bank totals cover a set of accounts and count payment types 2
                            // and 3 together.
                            case EODCalculationType.CardBank: // 4
                                #region CardBank Query
                                // GetCardBankIds may return null, which is replaced by an empty
                                // list so the slot's account can still be added.
                                List<string> lstBankCards = GetCardBankIds(iCompanyId) ?? new List<string>();

                                // An Account of 0 is not added, so a slot without an account
                                // relies only on the ids from GetCardBankIds.
                                if (objVoucherDetails[iIndex].Account != 0)
                                {
                                    lstBankCards.Add(Convert.ToString(objVoucherDetails[iIndex].Account));
                                }
                                // Distinct drops the account if it is already among those ids; for
                                // example, "101","102" plus 102 stays two entries.
                                lstBankCards = lstBankCards.Distinct().ToList();

                                string[] cards = new string[lstBankCards.Count];
                                cards = lstBankCards.ToArray();

                                string cardIds = string.Empty;
                                // With ids 101 and 102, cardIds becomes "101,102", which is placed
                                // as-is inside the IN (...) lists.
                                cardIds = string.Join(",", cards);
                                // With no ids at all the IN list would be empty. The query is
                                // therefore cleared, and the code after the switch records this
                                // slot with amount 0.
                                if (cardIds == string.Empty)
                                {
                                    strQry = string.Empty;
                                    break;
                                }

                                // Both halves filter iPaymentType in (2,3) and use cardIds for the
                                // iCode and iBookNo IN clauses, keeping only negative amounts.
                                strQry = @"
                                    select ISNULL(abs(sum(amt)), 0) amt from
                                    (
                                    Select isnull(abs(sum({9})),0) amt 
                                    from   tCore_Data_{0}  join 
                                           tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId join 
                                           tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                           {11} join 
                                           tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId
                                    where  iCode in ({1}) {5}  and iTransactionId > {6} and 
                                           cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {8} and {12} ={3} and tCore_Data{2}_{0}.iPaymentType in (2,3) and 
                                           iVoucherType in ({2})  and tCore_Data_Tags_{0}.iTagId = 1101 and tCore_Data_Tags_{0}.iTagValue = {4} and bUpdateFA = 1  and  {9}<0 
                                    Union All
                                    Select isnull(abs(sum({10})),0) amt 
                                    From   tCore_Data_{0}  join 
                                           tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId join 
                                           tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                           {11} join 
                                           tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId                           
                                    where iBookNo in ({1}) {5} and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {8} and {12} ={3} and tCore_Data{2}_{0}.iPaymentType in (2,3)
                                    and iVoucherType in ({2})  and tCore_Data_Tags_{0}.iTagId = 1101 and tCore_Data_Tags_{0}.iTagValue = {4}
                                    and bUpdateFA = 1   and  {10}<0 
                                    )a
                                    ";
                                iEODVoucherType = 0;
                                strQry = string.Format(strQry, FConvert.GetYearId(iCompanyId), cardIds, objVoucherDetails[iIndex].VoucherType, iOutletId, iCounterId,
                                                       strUserCondition, lOpeningTransId, iEODVoucherType, iLocationId, strAmount1, strAmount2, strJoinFx, strEODPortalTag);
                                break;

                            #endregion CardBank Query
                            // Cheque and gift voucher slots run no query. The empty string makes
                            // the code after the switch add an entry with Amount 0 and the input's
                            // VoucherType and Account.
                            case EODCalculationType.Cheque: // 5
                                strQry = string.Empty;
                                break;
                            case EODCalculationType.Gift_Voucher: // 7
                                strQry = string.Empty;
                                break;
                            // Cash in, cash out and check out share one query that keeps positive
                            // amounts (> 0), unlike the sales queries, which keep negative ones.
                            case EODCalculationType.CashIn: //8
                            case EODCalculationType.CashOut: //9
                            case EODCalculationType.CheckOut: //10
                                #region Cash In/Cash Out/Check Out Query

                                // Slot 8 filters payment type 9, slot 9 type 5 and slot 10 type 6.
                                // Slot 8's value is also passed to the voucher count query after
                                // the switch.
                                if (iIndex == 8)
                                {
                                    iEODVoucherType = 9;
                                }
                                else if (iIndex == 9)
                                {
                                    iEODVoucherType = 5;
                                }
                                else if (iIndex == 10)
                                {
                                    iEODVoucherType = 6;
                                }

                                // Same two-half shape as the card query: the account is matched
                                // once as iCode on the first amount column and once as iBookNo on
                                // the second.
                                strQry = @"
                                    select ISNULL(abs(sum(amt)), 0) amt from
                                    (
                                    select isnull(abs(sum({9})),0) amt 
                                    from tCore_Data_{0}  join 
                                        tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId
                                    join tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                    {11}
                                    inner join tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId
                                    where iCode = {1} {5} and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {8} and {12} ={3} and tCore_Data{2}_{0}.iPaymentType={7}
                                    and iVoucherType in ({2})  and tCore_Data_Tags_{0}.iTagId = 1101 and tCore_Data_Tags_{0}.iTagValue = {4}                            
                                    and bUpdateFA = 1 and  {9}>0 
                                    Union All
                                    select isnull(abs(sum({10})),0) amt from tCore_Data_{0} join tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId
                                    join tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                    {11}
                                    inner join tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId                           
                                    where iBookNo={1} {5} and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {8} and {12} ={3} and tCore_Data{2}_{0}.iPaymentType={7}
                                    and iVoucherType in ({2})  and tCore_Data_Tags_{0}.iTagId = 1101 and tCore_Data_Tags_{0}.iTagValue = {4}                            
                                    and bUpdateFA = 1 and  {10}>0 
                                    )a
                                    ";

                                strQry = string.Format(strQry, FConvert.GetYearId(iCompanyId), objVoucherDetails[iIndex].Account, objVoucherDetails[iIndex].VoucherType,
                                                       iOutletId, iCounterId, strUserCondition, lOpeningTransId, iEODVoucherType, iLocationId, strAmount1, strAmount2, strJoinFx, strEODPortalTag);

                                break;
                            #endregion Cash In/Cash Out/Check Out Query
                            // Non-inventory counter sales combine posted CashIn vouchers with rows
                            // from the POS cash in/out register.
                            case EODCalculationType.NonInventoryCounterSales: //11
                                #region NonInventoryCounterSales

                                // The first half takes the first amount column for lines whose
                                // account is iCode, whose voucher type is exactly {3}, whose
                                // counter tag matches and whose bill reference is exactly
                                // 'CashIn'. It has no outlet or sign filter. The second half takes
                                // mAmount times mExchangeRate from register bodies after
                                // iFirstCashInId that target this counter via iTCounterId and have
                                // no account. The user condition applies to both halves.
                                strQry = @" select ISNULL(abs(sum(CashIn)), 0) amt from
                                    (
                                    select abs(sum({8})) CashIn from tCore_Data_{0}  join 
                                           tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId
                                    join tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId 
                                    {9}
                                    inner join tCore_HeaderData{3}_{0} with (readUncommitted) on  tCore_HeaderData{3}_{0}.iHeaderId =tCore_Header_{0} .iHeaderId 
                                    where iCode = {1}  and iTransactionId > {2} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {7} {4}
                                    and iVoucherType= {3}  --and iUserId={4} 
                                    and tCore_Data_Tags_{0}.iTagId = 1101 and tCore_Data_Tags_{0}.iTagValue={6}
                                    and bUpdateFA = 1 and sBillReferenceNo ='CashIn'
                                    union all
                                    select isnull(SUM(Body.mAmount*Body.mExchangeRate),0) CashIn from mPos_CashInOut  with (readUncommitted)
                                    inner join mPos_CashInOutBody Body with (readUncommitted) on mPos_CashInOut.iId=Body.iCashInOutId
                                    where iId>{5} and iTCounterId ={6} {4}  -- AND iUserId={4} 
                                    and isnull(iAccountId,0)=0
                                    )a ";

                                // Placeholder numbering differs from the sales queries: {2} is the
                                // opening transaction, {5} the first cash-in id, {6} the counter,
                                // {7} the location, and only the first amount column is passed.
                                strQry = string.Format(strQry, FConvert.GetYearId(iCompanyId), objVoucherDetails[iIndex].Account, lOpeningTransId, objVoucherDetails[iIndex].VoucherType, strUserCondition,
                                                       iFirstCashInId, iCounterId, iLocationId, strAmount1, strJoinFx);
                                break;
                            #endregion
                            // Non-inventory returns mirror slot 11, but match the account as
                            // iBookNo, use bill reference 'CashOut', and take register rows
                            // leaving this counter (iFCounterId) with iType 1 or 2.
                            case EODCalculationType.NonInventoryReturn: //12
                                #region NonInventoryReturn
                                // The alias CashOut in the second half has no effect: UNION ALL
                                // takes column names from the first select, so the outer sum reads
                                // CashIn.
                                strQry = @"select ISNULL(abs(sum(CashIn)), 0) amt from
                                    (
                                    select abs(sum({8})) CashIn from tCore_Data_{0}  join tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId
                                    join tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId 
                                    {9}
                                    inner join tCore_HeaderData{3}_{0} with (readUncommitted) on  tCore_HeaderData{3}_{0}.iHeaderId =tCore_Header_{0} .iHeaderId 
                                    where iBookNo = {1}  and iTransactionId > {2} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {7} and tCore_Data_Tags_{0}.iTagId = 1101 and tCore_Data_Tags_{0}.iTagValue = {6}  
                                    and iVoucherType= {3} {4} -- and iUserId={4} 
                                    and bUpdateFA = 1 and sBillReferenceNo in ('CashOut')
                                    union all
                                    select isnull(SUM(Body.mAmount*Body.mExchangeRate),0) CashOut 
                                    from mPos_CashInOut with (readUncommitted)
                                    inner join mPos_CashInOutBody Body on mPos_CashInOut.iId=Body.iCashInOutId
                                    where iId>{5} and iFCounterId ={6} AND iType in (1,2) and isnull(iAccountId,0)=0 {4}
                                    )a";

                                // strAmount2 fills {8}, so the posted half reads the second amount
                                // column.
                                strQry = string.Format(strQry, FConvert.GetYearId(iCompanyId), objVoucherDetails[iIndex].Account, lOpeningTransId, objVoucherDetails[iIndex].VoucherType,
                                                       strUserCondition, iFirstCashInId, iCounterId, iLocationId, strAmount2, strJoinFx);
                                break;
                            #endregion
                            // Slot 14 follows the slot 12 query, but uses bill reference
                            // 'CashCollection' and takes only register rows with iType 3.
                            case EODCalculationType.NonInventoryPatientAdvance: //14
                                #region NonInventoryPatientAdvance
                                strQry = @"select ISNULL(abs(sum(CashIn)), 0) amt from
                                    (
                                    select abs(sum({8})) CashIn from tCore_Data_{0}  join tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId
                                    join tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId 
                                    {9}
                                    inner join tCore_HeaderData{3}_{0} with (readUncommitted) on  tCore_HeaderData{3}_{0}.iHeaderId =tCore_Header_{0} .iHeaderId 
                                    where iBookNo = {1}  and iTransactionId > {2} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {7} and tCore_Data_Tags_{0}.iTagId = 1101 and tCore_Data_Tags_{0}.iTagValue = {6}  
                                    and iVoucherType= {3} {4} -- and iUserId={4} 
                                    and bUpdateFA = 1 and sBillReferenceNo in ('CashCollection')
                                    union all
                                    select isnull(SUM(Body.mAmount*Body.mExchangeRate),0) CashOut 
                                    from mPos_CashInOut  with (readUncommitted)
                                    inner join mPos_CashInOutBody Body on mPos_CashInOut.iId=Body.iCashInOutId
                                    where iId>{5} and iFCounterId ={6} AND iType=3 and isnull(iAccountId,0)=0 {4}
                                    )a";

                                // Same argument order as slot 12, with the second amount column at
                                // {8}.
                                strQry = string.Format(strQry, FConvert.GetYearId(iCompanyId), objVoucherDetails[iIndex].Account, lOpeningTransId,
                                                       objVoucherDetails[iIndex].VoucherType, strUserCondition, iFirstCashInId, iCounterId, iLocationId, strAmount2, strJoinFx);
                                break;
                            #endregion
                            // The credit-note-to-cash query has no iPaymentType condition, so
                            // negative lines of every payment type count as long as they match the
                            // account, voucher type, counter and outlet.
                            case EODCalculationType.CreditToCashSales: //13
                                #region Credit Note To cash sales

                                strQry = @"
                                    select ISNULL(abs(sum(amt)), 0) amt from
                                    (
                                    select isnull(abs(sum({9})),0) amt from tCore_Data_{0}  join tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId
                                    join tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                    {11}
                                    inner join tCore_Data{2}_{0}  on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId                           
                                    where iCode = {1} {5} and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {8} and {12} ={3} 
                                    and iVoucherType in ({2})  and tCore_Data_Tags_{0}.iTagId = 1101 and tCore_Data_Tags_{0}.iTagValue = {4}
                                    and bUpdateFA = 1  and  {9}<0 
                                    Union All
                                    select isnull(abs(sum({10})),0) amt from tCore_Data_{0}  join tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId
                                    join tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                    {11}
                                    inner join tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId                           
                                    where iBookNo={1} {5} and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {8} and {12} ={3} 
                                    and iVoucherType in ({2})  and tCore_Data_Tags_{0}.iTagId = 1101 and tCore_Data_Tags_{0}.iTagValue = {4}
                                    and bUpdateFA = 1   and  {10}<0 
                                    )a
                                    ";

                                iEODVoucherType = iIndex == 0 ? 1 : iIndex == 6 ? 5 : 0;
                                strQry = string.Format(strQry, FConvert.GetYearId(iCompanyId), objVoucherDetails[iIndex].Account, objVoucherDetails[iIndex].VoucherType, iOutletId, iCounterId,
                                                       strUserCondition, lOpeningTransId, iEODVoucherType, iLocationId, strAmount1, strAmount2, strJoinFx, strEODPortalTag);
                                break;
                            #endregion
                            // Patient advance refund reads the tables and voucher type of slot 0,
                            // not those of this slot.
                            case EODCalculationType.PatientAdvanceRefund: //15
                                #region PatientAdvanceRefund

                                // Sums negative cash lines (payment type 1) of that voucher type
                                // whose bill reference starts with the abbreviation of this slot's
                                // own voucher type, looked up in cCore_Vouchers.
                                strQry = @"
                                    select ISNULL(abs(sum(amt)), 0) amt from
                                    (
                                    select isnull(abs(sum({9})),0) amt 
                                    from tCore_Data_{0}  join
                                         tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId
                                    join tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                    {11}
                                    inner join tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId
                                    inner join tCore_HeaderData{2}_{0} with (readUncommitted) on tCore_Header_{0}.iHeaderId=tCore_HeaderData{2}_{0}.iHeaderId                                                      
                                    where iCode = {1} {5} and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {8} and {12} ={3} and tCore_Data{2}_{0}.iPaymentType=1
                                    and iVoucherType in ({2})  and tCore_Data_Tags_{0}.iTagId = 1101 and tCore_Data_Tags_{0}.iTagValue = {4}
                                    and bUpdateFA = 1  and  {9}<0 and sBillReferenceNo like (SELECT sAbbr FROM cCore_Vouchers_{0} WHERE iVoucherType = {7}  )+'%'
                                    Union All
                                    select isnull(abs(sum({10})),0) amt from tCore_Data_{0} join tCore_Header_{0} on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId
                                    join tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                    {11}
                                    inner join tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId 
                                    inner join tCore_HeaderData{2}_{0} with (readUncommitted) on tCore_Header_{0}.iHeaderId=tCore_HeaderData{2}_{0}.iHeaderId                           
                                    where iBookNo={1} {5} and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {8} and {12} ={3} and tCore_Data{2}_{0}.iPaymentType=1
                                    and iVoucherType in ({2})  and tCore_Data_Tags_{0}.iTagId = 1101 and tCore_Data_Tags_{0}.iTagValue = {4}
                                    and bUpdateFA = 1   and  {10}<0 and sBillReferenceNo like (SELECT sAbbr FROM cCore_Vouchers_{0} WHERE iVoucherType = {7}  )+'%'
                                    )a
                                    ";

                                // {2} is objVoucherDetails[0].VoucherType and {7} is this slot's
                                // VoucherType. For example, if slot 0 holds voucher type 3000 and
                                // slot 15 holds 3100, lines of 3000 are summed when their
                                // reference starts with 3100's abbreviation.
                                strQry = string.Format(strQry, FConvert.GetYearId(iCompanyId), objVoucherDetails[iIndex].Account, objVoucherDetails[(0)].VoucherType, iOutletId, iCounterId,
                                                       strUserCondition, lOpeningTransId, objVoucherDetails[iIndex].VoucherType, iLocationId, strAmount1, strAmount2, strJoinFx, strEODPortalTag);
                                break;
                            #endregion
                            // Discount coupons sum payment type 8 lines over a list of accounts.
                            case EODCalculationType.DiscountCoupons://16
                                #region Discount Coupons

                                string strDiscountVouher = string.Empty;
                                // GetDiscVoucherAccIds returns a comma-separated list of accounts
                                // as text, and this slot's own account is appended when it is
                                // nonzero.
                                strDiscountVouher = GetDiscVoucherAccIds(iCompanyId);

                                if (objVoucherDetails[iIndex].Account != 0)
                                {
                                    // The comma is added only when the list already holds ids:
                                    // "41,42" plus account 43 gives "41,42,43", while an empty
                                    // list plus 43 gives "43". Duplicates are not removed here,
                                    // unlike the card bank list.
                                    if (strDiscountVouher == string.Empty)
                                    {
                                        strDiscountVouher = objVoucherDetails[iIndex].Account.ToString();
                                    }
                                    else
                                    {
                                        strDiscountVouher = strDiscountVouher + "," + objVoucherDetails[iIndex].Account.ToString();
                                    }
                                }

                                // Both halves put that list into IN ({1}) and require iPaymentType
                                // in (8), keeping only negative amounts.
                                strQry = @"
                                    select ISNULL(abs(sum(amt)), 0) amt from
                                    (
                                    select isnull(abs(sum({9})),0) amt 
                                    from tCore_Data_{0}  join 
                                    tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId
                                    join tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                    {11}
                                    inner join tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId
                                    where iCode in ({1}) {5}  and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {8} and {12} ={3} and tCore_Data{2}_{0}.iPaymentType in (8)
                                    and iVoucherType in ({2})  and tCore_Data_Tags_{0}.iTagId = 1101 and tCore_Data_Tags_{0}.iTagValue = {4}
                                    and bUpdateFA = 1  and  {9}<0 
                                    Union All
                                    select isnull(abs(sum({10})),0) amt 
                                    from tCore_Data_{0}  join 
                                        tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId
                                    join tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                    {11}
                                    inner join tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId                           
                                    where iBookNo in ({1}) {5} and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {8} and {12} ={3} and tCore_Data{2}_{0}.iPaymentType in (8)
                                    and iVoucherType in ({2})  and tCore_Data_Tags_{0}.iTagId = 1101 and tCore_Data_Tags_{0}.iTagValue = {4}
                                    and bUpdateFA = 1   and  {10}<0 
                                    )a
                                    ";

                                // 0 fills {7}, which the code after the switch also passes on when
                                // it builds the per-currency query for slot 17.
                                iEODVoucherType = 0;
                                strQry = string.Format(strQry, FConvert.GetYearId(iCompanyId), strDiscountVouher, objVoucherDetails[iIndex].VoucherType, iOutletId, iCounterId,
                                                       strUserCondition, lOpeningTransId, iEODVoucherType, iLocationId, strAmount1, strAmount2, strJoinFx, strEODPortalTag);
                                break;
                            #endregion
                            // Total change sums fChange over cash lines. After the main query
                            // runs, it also gathers a per-currency breakdown.
                            case EODCalculationType.TotalChange: //17
                                #region For Total Change

                                //Filter Condition
                                code = objVoucherDetails[iIndex].Account.ToString();

                                // There is no account filter and no local-currency column here.
                                // The sum covers all cash (type 1) lines of the voucher type at
                                // this counter and outlet whose bill reference starts with the POS
                                // voucher's abbreviation.
                                strQry = @" Select isnull(abs(sum(fChange)),0) amt 
                                                                        From  tCore_Data_{0}  join 
                                                                              tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId
                                                                              join tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId
                                                                              join tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId                           
                                                                              join tCore_HeaderData{2}_{0} with (readUncommitted) on tCore_Header_{0}.iHeaderId=tCore_HeaderData{2}_{0}.iHeaderId                           
                                                                        Where iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {8} and 
                                                                              {9} ={3} and tCore_Data{2}_{0}.iPaymentType=1 and iVoucherType in ({2})  and 
                                                                               tCore_Data_Tags_{0}.iTagId = 1101 and tCore_Data_Tags_{0}.iTagValue = {4} {5} and 
                                                                               bUpdateFA = 1  and sBillReferenceNo like 
                                                                               (SELECT sAbbr FROM cCore_Vouchers_{0} with (readUncommitted) WHERE iVoucherType = {7}  )+'%'
                                                                        ";

                                // {7} is iPosVoucher and {9} the outlet column, so the placeholder
                                // positions differ from the other cash queries.
                                strQry = string.Format(strQry, FConvert.GetYearId(iCompanyId), code, objVoucherDetails[iIndex].VoucherType, iOutletId, iCounterId,
                                                       strUserCondition, lOpeningTransId, iPosVoucher, iLocationId, strEODPortalTag);
                                break;
                            #endregion
                            // Sales return uses payment type 6, the same filter as the card slot,
                            // with the account matched as iCode or iBookNo and only negative
                            // amounts kept.
                            case EODCalculationType.SaleReturn: //18
                                #region SalesReturn

                                // To find the Sales Return amount based on Cash Sale and Credit sale

                                //Filter Condition
                                code = objVoucherDetails[iIndex].Account.ToString();

                                strQry = @"
                                    select ISNULL(abs(sum(amt)), 0) amt from
                                    (
                                    select  isnull(abs(sum({9})),0) amt 
                                    from    tCore_Data_{0}  join 
                                            tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId join 
                                            tCore_Data_Tags_{0} on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                            {11} join 
                                            tCore_Data{2}_{0} on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId
                                    where   iCode = {1} {5} and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {8} and 
                                            {12} ={3} and tCore_Data{2}_{0}.iPaymentType={7} and iVoucherType in ({2})  and tCore_Data_Tags_{0}.iTagId = 1101 and 
                                            tCore_Data_Tags_{0}.iTagValue = {4} and bUpdateFA = 1 and  {9}<0 
                                    Union All
                                    select  isnull(abs(sum({10})),0) amt 
                                    from    tCore_Data_{0}  join 
                                            tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId join 
                                            tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                            {11} join 
                                            tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId                           
                                    where   iBookNo={1} {5} and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {8} and 
                                            {12} ={3} and tCore_Data{2}_{0}.iPaymentType={7} and iVoucherType in ({2})  and tCore_Data_Tags_{0}.iTagId = 1101 and 
                                            tCore_Data_Tags_{0}.iTagValue = {4} and bUpdateFA = 1 and  {10}<0 
                                    )a
                                    ";

                                // 6 fills {7}, the iPaymentType value in both halves.
                                iEODVoucherType = 6;
                                strQry = string.Format(strQry, FConvert.GetYearId(iCompanyId), objVoucherDetails[(iIndex)].Account, objVoucherDetails[(iIndex)].VoucherType, iOutletId, iCounterId, 
                                                       strUserCondition, lOpeningTransId, iEODVoucherType, iLocationId, strAmount1, strAmount2, strJoinFx, strEODPortalTag);
                                break;

                            #endregion
                            // Receipt-based patient advance has the same shape as the cash sales
                            // query, but with payment type 7.
                            case EODCalculationType.PatientAdvanceReceiptBased: //19
                                #region PatientAdvanceReceiptBased
                                // To find the amount
                                code = objVoucherDetails[iIndex].Account.ToString();

                                strQry = @"
                                        select ISNULL(abs(sum(amt)), 0) amt from
                                        (
                                        select  isnull(abs(sum({10})),0) amt 
                                        from    tCore_Data_{0}  join 
                                                tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId join 
                                                tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                                {12} join 
                                                tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId join 
                                                tCore_HeaderData{2}_{0} with (readUncommitted) on tCore_Header_{0}.iHeaderId=tCore_HeaderData{2}_{0}.iHeaderId                           
                                        where   iCode in ({1})  and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {9} and 
                                                {13} ={3} and tCore_Data{2}_{0}.iPaymentType={7} and iVoucherType in ({2})  and tCore_Data_Tags_{0}.iTagId = 1101 and 
                                                tCore_Data_Tags_{0}.iTagValue = {4} {5} and bUpdateFA = 1  and  {10}<0 and 
                                                sBillReferenceNo like (SELECT sAbbr FROM cCore_Vouchers_{0} WHERE iVoucherType = {8}  )+'%'
                                        Union All
                                        select  isnull(abs(sum({11})),0) amt 
                                        from    tCore_Data_{0}  join 
                                                tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId join 
                                                tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                                {12} join 
                                                tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId join 
                                                tCore_HeaderData{2}_{0} with (readUncommitted) on tCore_Header_{0}.iHeaderId=tCore_HeaderData{2}_{0}.iHeaderId                           
                                        where iBookNo in ({1}) and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {9} and {13} ={3} and tCore_Data{2}_{0}.iPaymentType={7}
                                        and iVoucherType in ({2})  and tCore_Data_Tags_{0}.iTagId = 1101 and tCore_Data_Tags_{0}.iTagValue = {4} {5}
                                        and bUpdateFA = 1   and  {11}<0 and sBillReferenceNo like (SELECT sAbbr FROM cCore_Vouchers_{0} WHERE iVoucherType = {8} )+'%'
                                        )a
                                        ";

                                // 7 is the payment type; the bill reference prefix comes from
                                // iPosVoucher at {8}.
                                iEODVoucherType = 7;
                                strQry = string.Format(strQry, FConvert.GetYearId(iCompanyId), code, objVoucherDetails[iIndex].VoucherType, iOutletId, iCounterId,
                                                       strUserCondition, lOpeningTransId, iEODVoucherType, iPosVoucher, iLocationId, strAmount1, strAmount2, strJoinFx, strEODPortalTag);
                                break;
                                #endregion
                        }
                        // An empty query marks a slot with nothing to run (cheque, gift voucher,
                        // or no card bank ids); it goes to the else branch with amount 0.
                        if (strQry != string.Empty)
                        {
                            DbCommand dbcmd = m_Db.GetSqlStringCommand(strQry);
                            // In ADO.NET a CommandTimeout of 0 means no time limit, so a long
                            // aggregate is never cut off.
                            dbcmd.CommandTimeout = 0;
                            dbcmd.CommandType = CommandType.Text;

                            IDataReader dr = null;
                            // The queries wrap their sums in ISNULL, so a slot with no matching
                            // lines gives 0 rather than DBNull before the conversion to decimal.
                            decAmt = Convert.ToDecimal(m_Db.ExecuteScalar(dbcmd));
                            // This test holds for every decimal value, so each executed query adds
                            // exactly one entry below.
                            if (decAmt >= 0 || decAmt <= 0)
                            {
                                // voucherType here holds the slot's Account as text and is only
                                // passed to GetStringforMultipleCurrencyAmt.
                                string voucherType = objVoucherDetails[iIndex].Account.ToString();

                                // The result copies VoucherType and Account from the input slot
                                // and carries the computed amount.
                                VoucherDetails objVouDetails = new VoucherDetails()
                                {
                                    VoucherType = objVoucherDetails[iIndex].VoucherType,
                                    Amount = decAmt,
                                    Account = objVoucherDetails[iIndex].Account
                                };
                                // Only the total change slot gets the per-currency breakdown.
                                if ((EODCalculationType)iIndex == EODCalculationType.TotalChange)
                                {
                                    // GetStringforMultipleCurrencyAmt receives the same filters.
                                    // At slot 17 iEODVoucherType still holds 0 from slot 16,
                                    // because case 17 does not set it.
                                    strQry = GetStringforMultipleCurrencyAmt(FConvert.GetYearId(iCompanyId), voucherType, objVoucherDetails[iIndex], iOutletId, iCounterId, strUserCondition,
                                        lOpeningTransId, iEODVoucherType, iPosVoucher, iLocationId, strAmount1, strAmount2, strJoinFx, strEODPortalTag, iIndex);

                                    List<CurrencyWiseStruct> lstChangeDetails = new List<CurrencyWiseStruct>();

                                    dbcmd = m_Db.GetSqlStringCommand(strQry);
                                    dbcmd.CommandTimeout = 0;
                                    dbcmd.CommandType = CommandType.Text;
                                    // Each row must supply amt, iCurrencyId and sCode. A DBNull in
                                    // amt or iCurrencyId would make Convert throw and send the
                                    // method to the catch.
                                    dr = m_Db.ExecuteReader(dbcmd);

                                    while (dr.Read())
                                    {
                                        CurrencyWiseStruct objChangeDetails = new CurrencyWiseStruct();
                                        objChangeDetails.Amount = Convert.ToDecimal(dr["amt"]);
                                        objChangeDetails.CurrencyId = Convert.ToInt32(dr["iCurrencyId"]);
                                        objChangeDetails.CurrencyName = Convert.ToString(dr["sCode"]);

                                        lstChangeDetails.Add(objChangeDetails);
                                    }

                                    // The breakdown is attached to the same entry that holds the
                                    // total fChange amount.
                                    objVouDetails.lstCurrencyWiseStruct = lstChangeDetails;

                                    // The reader is closed before the next slot's commands run.
                                    dr.Close(); dr.Dispose();
                                }
                                else if (iIndex == 8)
                                {
                                    // The cash-in slot also gets VoucherCount from the query that
                                    // GetSalesReturnInvCount builds, called with iEODVoucherType 9
                                    // as set for slot 8.
                                    strQry = GetSalesReturnInvCount(FConvert.GetYearId(iCompanyId), objVoucherDetails[iIndex].Account, objVoucherDetails[iIndex].VoucherType,
                                        iOutletId, iCounterId, lOpeningTransId, iLocationId, iUserId, strUserCondition, strEODPortalTag, iEODVoucherType);

                                    dbcmd = m_Db.GetSqlStringCommand(strQry);
                                    dbcmd.CommandTimeout = 0;
                                    dbcmd.CommandType = CommandType.Text;

                                    // The direct (int) cast unboxes the scalar, so the query must
                                    // return an Int32. A null, a DBNull or a wider integer type
                                    // would throw and end the method in the catch.
                                    objVouDetails.VoucherCount = (int)m_Db.ExecuteScalar(dbcmd);
                                }
                                // The entry is added after any extras, so it stays at the slot's
                                // position.
                                lstVoucherDetails.Add(objVouDetails);
                            }
                        }
                        else
                        {
                            // Skipped slots still produce an entry with Amount 0, so the output
                            // lines up with the input by index.
                            VoucherDetails objVouDetails = new VoucherDetails()
                            {
                                VoucherType = objVoucherDetails[iIndex].VoucherType,
                                Amount = 0,
                                Account = objVoucherDetails[iIndex].Account
                            };

                            lstVoucherDetails.Add(objVouDetails);
                        }
                    }
                    // Returns one entry per input slot in input order; an empty input array yields
                    // an empty result.
                    return lstVoucherDetails.ToArray();
                }
                catch (Exception ex)
                {
                    // The exception message is passed back through the ref parameter, so callers
                    // should check it together with the null return.
                    srtErrorMsg = ex.Message.ToString();
                    // The log line records the time, the message, the failing slot index and the
                    // last query text built, which for slots 8 and 17 may be the follow-up query
                    // rather than the main one.
                    FConvert.LogFile("EODLog.txt", string.Format("EOD-Log:\t{0}\t ERROR:{1}\t Index:{2} Qury:{3},", DateTime.Now,
                                                             ex.Message, Convert.ToString(iIndex), strQry));
                    // null replaces the whole array, even when earlier slots completed.
                    return null;
                }
                finally
                {
                    // The using block also disposes dbCon. This close runs only when the
                    // connection is open, so an exception raised before dbCon.Open skips it.
                    if (dbCon != null && (dbCon.State == ConnectionState.Open))
                    {
                        dbCon.Close();
                    }
                }
            }
        }
    }
}
