/*
 * Copies price rows from a source buying or selling price book into a target book, pricing each
 * copy from either a supplied product rate or the latest voucher rate and adjusting it by an
 * amount or a percentage. Both update methods read the source rows with one filtered select and,
 * in replace mode, clear matching target rows through DeleteOneRowOfPriceBookDetails. They then
 * read the target's highest sequence number and insert each priced row with the next number, but
 * only if no live row with the same key exists. All writes share the caller's dbTransaction, which
 * the methods roll back themselves on an exception. Each confirmed insert stamps m_iPBModifiedDate
 * and, when enabled, requests authorization for the new row.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.DatabaseFactory;
using Focus.CoreMasters.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common;
using Focus.Common.BL;
using Focus.Security.BL;
using Focus.Transactions.BL;
using Focus.Pos.DataAccessLayer;
using Focus.Pos.BusinessObjects;

namespace Focus.CoreMasters.BL
{
    #region PriceBook Business Logic Layer
    /// <summary>
    /// Class for PriceBook details.
    /// </summary>
    public partial class PriceBook : IPriceBook
    {
        #region Private Methods

        /// <summary>
        /// Update pricebook according to the product cost or profit
        /// </summary>
        private void UpdatePriceBookAccordingToCostOrProfit(DbTransaction dbTransaction, int iPriceBookId,int iUpdateUsingPriceBookId, 
            PriceBookDetails objDet_Filter, PriceBookDetails objDet_FindUpdate, ProductRates[] arrProdRates,
            int iAction, bool bActionType, decimal dAmt, ref int iErrorNo, ref string strErrorMsg, bool bFlag, bool bAppendOrOverride, int iCompanyId)
        {
            // Writes copies of the filtered source rows into iPriceBookId. Each key field is
            // replaced by the matching objDet_FindUpdate value when that value is positive, and
            // fVal0 is set to a formula built from the product's rate in arrProdRates. bFlag picks
            // the buying tables when true and the selling tables when false. bAppendOrOverride
            // false clears the target's filter matches before anything is inserted. Outcomes are
            // reported through iErrorNo and strErrorMsg.
            try
            {
                // The buying and selling books use parallel table pairs, so only the table names
                // and the account column differ between the two modes; everything after this point
                // is shared.
                string strBPSellingHeader = (bFlag ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader");
                string strBPSellingDetails = (bFlag ? "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails");
                // Buying rows key on iVendorTagId where selling rows key on iAccountId. The select
                // aliases either column as iAccountId so one loader maps both, and the insert
                // writes back to the real column name.
                string strAccountCol = (bFlag ? "iVendorTagId" : "iAccountId");
                // Holds the new price as SQL text rather than a number. It is written into fVal0,
                // so the server evaluates it on insert, while dNewUnitPrice only decides whether
                // the row is written at all.
                String strCostOrProfitFormula = string.Empty;

                // A filter value of 0 or null disables its condition, so an all-zero objDet_Filter
                // copies every live row of the source book; the price book id and currency also
                // accept negatives as "any". Filter values are formatted straight into the SQL
                // text.
                String strQuery = String.Format(@"SELECT Det.iPriceBookId, iProductId, {2} AS iAccountId, iTagId, 
                                                  iCurrency, iStartDate, iEndDate, fMinQty, fMaxQty, iUnit, fVal0,
                                                  isnull(fVal1,0)fVal1, isnull(fVal2,0)fVal2, isnull(fVal3,0)fVal3, isnull(fVal4,0)fVal4, isnull(fVal5,0)fVal5, isnull(fVal6,0)fVal6, isnull(fVal7,0)fVal7,
                                                  isnull(fVal8,0)fVal8, isnull(fVal9,0)fVal9, isnull(fVal10,0)fVal10, isnull(fVal11,0)fVal11, isnull(fVal12,0)fVal12, isnull(fVal13,0)fVal13                                                  
                                                  FROM {0} Det With (ReadUncommitted), {1} Header With (ReadUncommitted)      
                                                  WHERE (Det.iPriceBookId= {3} or {3} <= 0 or {3} is null)      
                                                  AND (Det.iProductId = {4} or {4} = 0 or {4} is null )      
                                                  AND (Det.{2} = {5} or {5} = 0 or {5} is null)      
                                                  AND (Det.iTagId = {6} or {6} = 0 or {6} is null)      
                                                  AND (Det.iStartDate >= {7} or {7} = 0 or {7} is null)
                                                  AND (Det.iEndDate <= {8} or {8} = 0 or {8} is null)
                                                  AND (iCurrency = {9} or {9} <= 0 or {9} is null)
                                                  AND (iUnit = {10} or {10} = 0 or {10} is null)
                                                  AND (fMinQty >= {11} or {11} = 0 or {11} is null)
                                                  AND (fMaxQty <= {12} or {12} = 0 or {12} is null)        
                                                  AND Det.iPriceBookId = Header.iPriceBookId 
                                                  AND Det.bMarkDeleted = 0 ORDER BY iSequenceNumber ASC;"
                                                , strBPSellingDetails, strBPSellingHeader, strAccountCol, iUpdateUsingPriceBookId, objDet_Filter.ProductId, objDet_Filter.AccountId
                                                , objDet_Filter.TagId, objDet_Filter.StartDate, objDet_Filter.EndDate, objDet_Filter.CurrencyId
                                                , objDet_Filter.UnitId, objDet_Filter.MinQty, objDet_Filter.MaxQty);

                // The loader receives no transaction, so the source rows are read outside
                // dbTransaction. The join with the header table keeps only rows whose price book
                // has a header, and the select turns null fVal1 to fVal13 into 0 before they are
                // copied.
                List<PriceBookDetails> lstPBDetails = GetPriceBookDetailsFromQuery(strQuery, ref iErrorNo, ref strErrorMsg);

                // A load failure returns before any delete or insert, and nothing is rolled back
                // here.
                if (iErrorNo != 0)
                    return;

                // In replace mode the delete clears target rows that match objDet_Filter, so the
                // NOT EXISTS check below no longer finds them and the new prices take their place.
                // In append mode a live row with the same key blocks the insert, and the old price
                // stays. The delete matches on the filter values, not on the objDet_FindUpdate
                // overrides used for the inserted keys.
                if (!bAppendOrOverride)
                {
                    // The replace path runs before the source rows are re-read, but lstPBDetails
                    // was already loaded above, so marking target rows deleted does not remove
                    // them from the copy list even when source and target are the same price book.
                    DeleteOneRowOfPriceBookDetails(dbTransaction, objDet_Filter, iPriceBookId, bFlag, ref iErrorNo, ref strErrorMsg);    //Delete One Row Of PriceBook Details
                }

                // The maximum is read after the delete, and it is used as the base for every
                // insert in the loop; each successful insert raises it by one.
                int iMaxSequenceNumber = this.GetMaxSequenceNumber(ref dbTransaction, iPriceBookId, bFlag, ref iErrorNo, ref strErrorMsg);

                // Rows are visited in the source's iSequenceNumber order, so new rows receive
                // ascending sequence numbers in the same relative order. For example, source rows
                // 3, 7 and 9 with a target maximum of 40 become 41, 42 and 43 when all three
                // insert.
                foreach (PriceBookDetails objPBDet in lstPBDetails)
                {
                    // First() throws InvalidOperationException when arrProdRates has no entry for
                    // a product in the source rows; the general catch then rolls back the
                    // transaction and sets iErrorNo to 1, so every product copied must be present
                    // in arrProdRates.
                    decimal dCost = arrProdRates.Where(p => p.ProductId == objPBDet.ProductId).Select(p => p.Rate).First();

                    // Products with a zero or negative base rate are skipped entirely, and no row
                    // is written for them.
                    if (dCost > 0)
                    {
                        // Stays 0 unless an action case sets it, and 0 fails the positive-price
                        // check below.
                        decimal dNewUnitPrice = default(decimal);

                        // iAction selects the rule: 1 raises the rate, 2 lowers it, and 3 and 4
                        // keep it. bActionType false means dAmt is an absolute amount, and true
                        // means it is a percentage of the rate.
                        switch (iAction)
                        {
                            case 1:
                                if (!bActionType)//Amount
                                {
                                    // With a cost of 100, an amount of 15 gives 115, and a
                                    // percentage of 15 gives 100 + (100 * 15) / 100 = 115.
                                    dNewUnitPrice = dCost + dAmt;
                                    // The formula puts the rate first, so a rate of 100 and an
                                    // amount of 15 produce the text 100 + 15 for the server to
                                    // evaluate.
                                    strCostOrProfitFormula = string.Format("{1} + {0}", dAmt, dCost);
                                }
                                else
                                {
                                    dNewUnitPrice = dCost + ((dCost * dAmt) / 100);
                                    // The rate appears twice in the text; with a rate of 80 and 25
                                    // percent it reads (80 + ((80 * 25)/100)), which the server
                                    // evaluates to 100.
                                    strCostOrProfitFormula = string.Format("({1} + (({1} * {0})/100))", dAmt, dCost);
                                }
                                break;

                            // Lowers the rate; a percentage above 100, or an amount above the
                            // rate, gives a price that is not positive.
                            case 2:
                                if (!bActionType)//Amount
                                {
                                    // Subtracting can take the price to zero or below; the check
                                    // on dNewUnitPrice further down then drops the row.
                                    dNewUnitPrice = dCost - dAmt;
                                    strCostOrProfitFormula = string.Format("{1} - {0}", dAmt, dCost);
                                }
                                else
                                {
                                    // With a rate of 200 and 10 percent, the price is 200 - (200 *
                                    // 10) / 100 = 180. At exactly 100 percent it is 0, and the row
                                    // is dropped.
                                    dNewUnitPrice = dCost - ((dCost * dAmt) / 100);
                                    strCostOrProfitFormula = string.Format("({1} - (({1} * {0})/100))", dAmt, dCost);
                                }
                                break;

                            case 3://MRP
                                // Cases 3 and 4 take the rate from arrProdRates unchanged; dAmt
                                // and bActionType are ignored.
                                dNewUnitPrice = dCost; //For Buyin Price Book Cost Price is Nothing but the MRP of item
                                // The formula is just the rate's decimal text, so fVal0 receives
                                // the rate itself.
                                strCostOrProfitFormula = dCost.ToString();//For Product List
                                break;

                            // Case 4 repeats case 3 exactly.
                            case 4://MRP
                                dNewUnitPrice = dCost; //For Buyin Price Book Cost Price is Nothing but the MRP of item
                                strCostOrProfitFormula = dCost.ToString();//For Product List
                                break;
                        }

                        // Any iAction outside 1 to 4 leaves the price at its default of 0, so
                        // nothing is inserted for that action.
                        if (dNewUnitPrice > 0)
                        {
                            // The existence check compares every key column with the values
                            // actually inserted (overrides from objDet_FindUpdate or the source
                            // row), so two source rows that collapse to the same key after
                            // overriding produce only one new row.
                            strQuery = string.Format(@"IF NOT EXISTS(SELECT iPriceBookId FROM {0} With (ReadUncommitted)
                                           WHERE  iPriceBookId = {2} AND iProductId = {3} AND {1} = {4} AND iTagId = {5}
                                           AND iCurrency = {6} AND iStartDate = {7} AND iEndDate = {8} AND fMinQty = {9} AND 
                                           fMaxQty = {10} AND iUnit = {11} AND bMarkDeleted = 0)
                                           BEGIN
                                               DECLARE @iSequenceNumber int = 1;
                                               SELECT @iSequenceNumber = {36} + 1;
                                               INSERT INTO {0}(iSequenceNumber, iPriceBookId, iProductId, {1}, iTagId, 
                                               iCurrency, iStartDate, iEndDate, fMinQty, fMaxQty, iUnit, fVal0,
                                               fVal1, fVal2, fVal3, fVal4, fVal5, fVal6, fVal7,
                                               fVal8, fVal9, fVal10, fVal11, fVal12, fVal13, bMarkDeleted) 
                                               VALUES(@iSequenceNumber, {13},{14},{15},{16},{17},{18},{19},{20},{21},{22},{12}, {23},
                                               {24}, {25}, {26}, {27}, {28}, {29}, {30}, {31}, {32}, {33}, {34}, {35}, 0);

                                               Select @iSequenceNumber
                                           END", strBPSellingDetails, strAccountCol
                                           ,iPriceBookId, (objDet_FindUpdate.ProductId > 0 ? objDet_FindUpdate.ProductId : objPBDet.ProductId), (objDet_FindUpdate.AccountId > 0 ? objDet_FindUpdate.AccountId : objPBDet.AccountId)
                                           ,(objDet_FindUpdate.TagId > 0? objDet_FindUpdate.TagId : objPBDet.TagId), (objDet_FindUpdate.CurrencyId > 0? objDet_FindUpdate.CurrencyId : objPBDet.CurrencyId)
                                           ,(objDet_FindUpdate.StartDate > 0 ? objDet_FindUpdate.StartDate : objPBDet.StartDate), (objDet_FindUpdate.EndDate > 0? objDet_FindUpdate.EndDate : objPBDet.EndDate)
                                           ,(objDet_FindUpdate.MinQty > 0? objDet_FindUpdate.MinQty : objPBDet.MinQty), (objDet_FindUpdate.MaxQty > 0? objDet_FindUpdate.MaxQty : objPBDet.MaxQty)
                                           ,(objDet_FindUpdate.UnitId > 0? objDet_FindUpdate.UnitId : objPBDet.UnitId), strCostOrProfitFormula, iPriceBookId
                                           ,(objDet_FindUpdate.ProductId > 0 ? objDet_FindUpdate.ProductId : objPBDet.ProductId), (objDet_FindUpdate.AccountId > 0 ? objDet_FindUpdate.AccountId : objPBDet.AccountId)
                                           ,(objDet_FindUpdate.TagId > 0? objDet_FindUpdate.TagId : objPBDet.TagId), (objDet_FindUpdate.CurrencyId > 0? objDet_FindUpdate.CurrencyId : objPBDet.CurrencyId)
                                           ,(objDet_FindUpdate.StartDate > 0 ? objDet_FindUpdate.StartDate : objPBDet.StartDate), (objDet_FindUpdate.EndDate > 0? objDet_FindUpdate.EndDate : objPBDet.EndDate)
                                           ,(objDet_FindUpdate.MinQty > 0? objDet_FindUpdate.MinQty : objPBDet.MinQty), (objDet_FindUpdate.MaxQty > 0? objDet_FindUpdate.MaxQty : objPBDet.MaxQty)
                                           ,(objDet_FindUpdate.UnitId > 0? objDet_FindUpdate.UnitId : objPBDet.UnitId),objPBDet.Val1,objPBDet.Val2,objPBDet.Val3,objPBDet.Val4,objPBDet.Val5,objPBDet.Val6,objPBDet.Val7,objPBDet.Val8,objPBDet.Val9
                                           ,objPBDet.Val10,objPBDet.Val11, objPBDet.Val12, objPBDet.Val13,iMaxSequenceNumber);

                            // The existence check, the sequence number and the insert all run
                            // inside dbTransaction, so rows inserted earlier in the loop are seen
                            // by later existence checks.
                            int iNewInsertedSeqNo = Convert.ToInt32(m_objDB.ExecuteScalar(dbTransaction, CommandType.Text, strQuery));

                            // The insert batch returns @iSequenceNumber only when no matching live
                            // row exists, so a skipped duplicate yields a null scalar,
                            // Convert.ToInt32 turns it into 0, and neither the counter nor
                            // authorization moves for that row.
                            if (iNewInsertedSeqNo == iMaxSequenceNumber + 1)
                            {
                                // Advancing the local counter keeps the next insert at one past
                                // this row; the counter is never re-read from the table inside the
                                // loop.
                                iMaxSequenceNumber = iNewInsertedSeqNo;
                                // The modified date is stamped only when at least one row was
                                // actually inserted.
                                m_iPBModifiedDate = (int)new Date().GetToday(this.m_objCalType);
                                //START AUTHORIZATION
                                if (this.AuthorizationExists(iCompanyId, (bFlag ? PriceBookType.Buying : PriceBookType.Selling)))
                                {
                                    // The request names the target book, its type and the new
                                    // row's sequence number, so the authorization refers to
                                    // exactly the row just inserted.
                                    PriceBookAuth objPBAuth = new PriceBookAuth();
                                    objPBAuth.PricebookId = iPriceBookId;
                                    objPBAuth.ePbType = (bFlag ? PriceBookType.Buying : PriceBookType.Selling);
                                    objPBAuth.SequenceNo = iNewInsertedSeqNo;
                                    // The name sent for approval comes from objDet_FindUpdate
                                    // here, while the last-rate variant uses the name on the
                                    // source row.
                                    objPBAuth.PricebookName = objDet_FindUpdate.PriceBookName;
                                    // The same transaction and error references are passed on, so
                                    // the authorization work joins the copy's transaction.
                                    this.GetPricebookAuthorization(iCompanyId, objPBAuth, ref dbTransaction, ref iErrorNo, ref strErrorMsg);
                                }
                                //END AUTHORIZATION
                            }
                        }
                    }
                }
            }
            catch (System.Data.SqlClient.SqlException sql)
            {
                // The transaction is rolled back here on failure, so callers must not commit or
                // roll it back again after an error is reported.
                dbTransaction.Rollback();
                // The server's error number and message are returned in place of the exception.
                iErrorNo = sql.Number;
                strErrorMsg = sql.Message;
            }
            catch (Exception ex)
            {
                // The log line records the method name, the current time and the message; its
                // third field is always empty.
                FConvert.LogFile("PriceBookLog.txt", string.Format("UpdatePriceBookAccordingToCostOrProfit : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
                // Any non-SQL failure reports the fixed number 1 rather than a server error
                // number.
                iErrorNo = 1;
                strErrorMsg = ex.Message;
                dbTransaction.Rollback();
            }
        }

        /// <summary>
        /// Update pricebook according to the last purchase or sales rates
        /// </summary>
        private void UpdatePriceBookAccordingLastPurchaseOrSalesPrice(int iCompanyId, DbTransaction dbTransaction, int iPriceBookId, 
            int iUpdateUsingPriceBookId, PriceBookDetails objDet_Filter, PriceBookDetails objDet_FindUpdate,
            int iAction, bool bActionType, decimal dAmt, ref int iErrorNo, ref string strErrorMsg, bool bFlag, int iLastPurchaseOrSalesPrice, bool bAppendOrOverride)
        {
            // Performs the same copy as UpdatePriceBookAccordingToCostOrProfit, except that each
            // product's base rate is the latest purchase or sales voucher rate read from the
            // database rather than a supplied array. iLastPurchaseOrSalesPrice picks the voucher
            // kind, and iCompanyId picks the year's tables. Products without such a rate are
            // skipped without failing the call.
            try
            {
                // Chooses tables and the account column by bFlag, as in the cost variant.
                string strBPSellingHeader = (bFlag ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader");
                string strBPSellingDetails = (bFlag ? "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails");
                string strAccountCol = (bFlag ? "iVendorTagId" : "iAccountId");
                String strFormula = string.Empty;

                // Uses the same source select as the cost variant. The date and quantity filters
                // keep rows whose ranges lie inside the given bounds; for example, a start of 100
                // and an end of 200 keep rows with iStartDate at least 100 and iEndDate at most
                // 200.
                String strQuery = String.Format(@"SELECT Det.iPriceBookId, iProductId, {2} AS iAccountId, iTagId, 
                                                  iCurrency, iStartDate, iEndDate, fMinQty, fMaxQty, iUnit, fVal0,
                                                   isnull(fVal1,0)fVal1, isnull(fVal2,0)fVal2, isnull(fVal3,0)fVal3, isnull(fVal4,0)fVal4, isnull(fVal5,0)fVal5, isnull(fVal6,0)fVal6, isnull(fVal7,0)fVal7,
                                                  isnull(fVal8,0)fVal8, isnull(fVal9,0)fVal9, isnull(fVal10,0)fVal10, isnull(fVal11,0)fVal11, isnull(fVal12,0)fVal12, isnull(fVal13,0)fVal13                                                                                                  
                                                  FROM {0} Det With (ReadUncommitted), {1} Header With (ReadUncommitted)      
                                                  WHERE (Det.iPriceBookId= {3} or {3} <= 0 or {3} is null)      
                                                  AND (Det.iProductId = {4} or {4} = 0 or {4} is null )      
                                                  AND (Det.{2} = {5} or {5} = 0 or {5} is null)      
                                                  AND (Det.iTagId = {6} or {6} = 0 or {6} is null)      
                                                  AND (Det.iStartDate >= {7} or {7} = 0 or {7} is null)
                                                  AND (Det.iEndDate <= {8} or {8} = 0 or {8} is null)
                                                  AND (iCurrency = {9} or {9} <= 0 or {9} is null)
                                                  AND (iUnit = {10} or {10} = 0 or {10} is null)
                                                  AND (fMinQty >= {11} or {11} = 0 or {11} is null)
                                                  AND (fMaxQty <= {12} or {12} = 0 or {12} is null)        
                                                  AND Det.iPriceBookId = Header.iPriceBookId AND 
                                                  Det.bMarkDeleted = 0 ORDER BY iSequenceNumber ASC;"
                                                , strBPSellingDetails, strBPSellingHeader, strAccountCol, iUpdateUsingPriceBookId, objDet_Filter.ProductId, objDet_Filter.AccountId
                                                , objDet_Filter.TagId, objDet_Filter.StartDate, objDet_Filter.EndDate, objDet_Filter.CurrencyId
                                                , objDet_Filter.UnitId, objDet_Filter.MinQty, objDet_Filter.MaxQty);

                // As in the cost variant, the source rows are loaded outside dbTransaction.
                List<PriceBookDetails> lstPBDetails = GetPriceBookDetailsFromQuery(strQuery, ref iErrorNo, ref strErrorMsg);

                if (iErrorNo != 0)
                    return;

                // Replace mode works as in the cost variant: filter-matching target rows are
                // soft-deleted before the loop, so their keys become free for the inserts below.
                if (!bAppendOrOverride)
                {
                    DeleteOneRowOfPriceBookDetails(dbTransaction, objDet_Filter, iPriceBookId, bFlag, ref iErrorNo, ref strErrorMsg);    //Delete One Row Of PriceBook Details
                }

                // Read once; the loop then advances it locally after each confirmed insert.
                int iMaxSequenceNumber = this.GetMaxSequenceNumber(ref dbTransaction, iPriceBookId, bFlag, ref iErrorNo, ref strErrorMsg);

                // For each source row the voucher tables of the year from FConvert.GetYearId are
                // queried, so a year id of 5 reads tCore_Header_5, tCore_Data_5 and tCore_Indta_5.
                // The descending header order makes the scalar the rate from the highest header id
                // on that date, and ISNULL turns a null mRate into 0. A product with lines only on
                // earlier dates also yields 0. The same product appearing in several source rows
                // is looked up each time.
                foreach (PriceBookDetails objPBDet in lstPBDetails)
                {
                    // The last rate is taken from the current year's voucher tables for the
                    // company, only from voucher headers dated on the latest date of that voucher
                    // type; the high byte of iVoucherType selects purchase or sales through
                    // iLastPurchaseOrSalesPrice. When the product has no line on that date the
                    // scalar is null and the cost becomes 0.
                    strQuery = string.Format(@"SELECT ISNULL(tCore_Indta_{2}.mRate, 0) FROM tCore_Header_{2} 
                                            INNER JOIN tCore_Data_{2}  ON tCore_Header_{2}.iHeaderId = tCore_Data_{2}.iHeaderId 
                                            INNER JOIN tCore_Indta_{2}  ON tCore_Indta_{2}.iBodyId= tCore_Data_{2}.iBodyId 
                                            WHERE tCore_Indta_{2}.iProduct={1} AND iVoucherType&0xff00 = {0}  
                                            AND iDate = (SELECT MAX(iDate) FROM tCore_Header_{2}  WHERE iVoucherType&0xff00 = {0})
                                            ORDER BY tCore_Header_{2}.iHeaderId DESC"
                                            , iLastPurchaseOrSalesPrice, objPBDet.ProductId, FConvert.GetYearId(iCompanyId));

                    // This lookup runs outside dbTransaction, so it does not see uncommitted
                    // changes made earlier in the same transaction.
                    decimal dCost = Convert.ToDecimal(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                    // A zero rate, whether missing or recorded as 0, skips the row without any
                    // write.
                    if (dCost > 0)
                    {
                        decimal dNewUnitPrice = default(decimal);

                        // Only actions 1 to 3 are handled in this variant; action 4 leaves the
                        // price at 0, and the row is skipped.
                        switch (iAction)
                        {
                            // Actions 1 and 2 build the same amount and percentage formulas as the
                            // cost variant; for example, a last rate of 50 raised by 10 percent
                            // stores (50 + ((50 * 10)/100)), which evaluates to 55.
                            case 1:
                                if (!bActionType)//Amount
                                {
                                    dNewUnitPrice = dCost + dAmt;
                                    strFormula = string.Format("{1} + {0}", dAmt, dCost);
                                }
                                else
                                {
                                    dNewUnitPrice = dCost + ((dCost * dAmt) / 100);
                                    strFormula = string.Format("({1} + (({1} * {0})/100))", dAmt, dCost);
                                }
                                break;

                            case 2:
                                if (!bActionType)//Amount
                                {
                                    dNewUnitPrice = dCost - dAmt;
                                    strFormula = string.Format("{1} - {0}", dAmt, dCost);
                                }
                                else
                                {
                                    dNewUnitPrice = dCost - ((dCost * dAmt) / 100);
                                    strFormula = string.Format("({1} - (({1} * {0})/100))", dAmt, dCost);
                                }
                                break;

                            // Keeps the last voucher rate unchanged as the new price.
                            case 3:
                                dNewUnitPrice = dCost;
                                strFormula = dCost.ToString();//For Product List
                                break;
                        }

                        // Only a positive price reaches the insert, and the stored fVal0 is the
                        // formula text in strFormula, not dNewUnitPrice.
                        if (dNewUnitPrice > 0)
                        {
                            // In the format arguments, indexes 2 to 11 feed the existence check
                            // and 13 to 22 repeat the same values for the insert. Index 12 is the
                            // formula placed in fVal0, 23 to 35 carry fVal1 to fVal13 from the
                            // source row, and 36 is the current maximum sequence number.
                            strQuery = string.Format(@"IF NOT EXISTS(SELECT iPriceBookId FROM {0} With (ReadUncommitted) 
                                           WHERE  iPriceBookId = {2} AND iProductId = {3} AND {1} = {4} AND iTagId = {5}
                                           AND iCurrency = {6} AND iStartDate = {7} AND iEndDate = {8} AND fMinQty = {9} AND 
                                           fMaxQty = {10} AND iUnit = {11} AND bMarkDeleted = 0)
                                           BEGIN
                                               DECLARE @iSequenceNumber int = 1;
                                               SELECT @iSequenceNumber = {36} + 1 ;
                                               INSERT INTO {0}(iSequenceNumber, iPriceBookId, iProductId, {1}, iTagId, 
                                               iCurrency, iStartDate, iEndDate, fMinQty, fMaxQty, iUnit, fVal0, 
                                               fVal1, fVal2, fVal3, fVal4, fVal5, fVal6, fVal7,
                                               fVal8, fVal9, fVal10, fVal11, fVal12, fVal13, bMarkDeleted) 
                                               VALUES(@iSequenceNumber, {13},{14},{15},{16},{17},{18},{19},{20},{21},{22},{12}, {23},
                                               {24}, {25}, {26}, {27}, {28}, {29}, {30}, {31}, {32}, {33}, {34}, {35}, 0);

                                               Select @iSequenceNumber
                                           END", strBPSellingDetails, strAccountCol
                                            , iPriceBookId, (objDet_FindUpdate.ProductId > 0 ? objDet_FindUpdate.ProductId : objPBDet.ProductId),
                                             (objDet_FindUpdate.AccountId > 0 ? objDet_FindUpdate.AccountId : objPBDet.AccountId)
                                            ,(objDet_FindUpdate.TagId > 0 ? objDet_FindUpdate.TagId : objPBDet.TagId), (objDet_FindUpdate.CurrencyId > 0 ? objDet_FindUpdate.CurrencyId : objPBDet.CurrencyId), (objDet_FindUpdate.StartDate > 0 ? objDet_FindUpdate.StartDate : objPBDet.StartDate)
                                            ,(objDet_FindUpdate.EndDate > 0 ? objDet_FindUpdate.EndDate : objPBDet.EndDate), (objDet_FindUpdate.MinQty > 0 ? objDet_FindUpdate.MinQty : objPBDet.MinQty), (objDet_FindUpdate.MaxQty > 0 ? objDet_FindUpdate.MaxQty : objPBDet.MaxQty)
                                            ,(objDet_FindUpdate.UnitId > 0 ? objDet_FindUpdate.UnitId : objPBDet.UnitId), strFormula, iPriceBookId, (objDet_FindUpdate.ProductId > 0 ? objDet_FindUpdate.ProductId : objPBDet.ProductId),
                                            (objDet_FindUpdate.AccountId > 0 ? objDet_FindUpdate.AccountId : objPBDet.AccountId)
                                            ,(objDet_FindUpdate.TagId > 0 ? objDet_FindUpdate.TagId : objPBDet.TagId), (objDet_FindUpdate.CurrencyId > 0 ? objDet_FindUpdate.CurrencyId : objPBDet.CurrencyId), (objDet_FindUpdate.StartDate > 0 ? objDet_FindUpdate.StartDate : objPBDet.StartDate)
                                            ,(objDet_FindUpdate.EndDate > 0 ? objDet_FindUpdate.EndDate : objPBDet.EndDate), (objDet_FindUpdate.MinQty > 0 ? objDet_FindUpdate.MinQty : objPBDet.MinQty), (objDet_FindUpdate.MaxQty > 0 ? objDet_FindUpdate.MaxQty : objPBDet.MaxQty)
                                            ,(objDet_FindUpdate.UnitId > 0 ? objDet_FindUpdate.UnitId : objPBDet.UnitId), objPBDet.Val1, objPBDet.Val2, objPBDet.Val3, objPBDet.Val4, objPBDet.Val5, objPBDet.Val6, objPBDet.Val7, objPBDet.Val8, objPBDet.Val9
                                            ,objPBDet.Val10,objPBDet.Val11, objPBDet.Val12, objPBDet.Val13, iMaxSequenceNumber);

                            // The insert runs in dbTransaction, while the rate lookup above does
                            // not.
                            int iNewInsertedSeqNo = Convert.ToInt32(m_objDB.ExecuteScalar(dbTransaction,CommandType.Text, strQuery));

                            // As in the cost variant, only a returned number equal to the maximum
                            // plus one counts as an insert.
                            if (iNewInsertedSeqNo == iMaxSequenceNumber + 1)
                            {
                                iMaxSequenceNumber = iNewInsertedSeqNo;
                                // Stores today's date in the calendar held in m_objCalType, as an
                                // int.
                                m_iPBModifiedDate = (int)new Date().GetToday(this.m_objCalType);
                                //START AUTHORIZATION
                                if (this.AuthorizationExists(iCompanyId, (bFlag ? PriceBookType.Buying : PriceBookType.Selling)))
                                {
                                    PriceBookAuth objPBAuth = new PriceBookAuth();
                                    objPBAuth.PricebookId = iPriceBookId;
                                    objPBAuth.ePbType = (bFlag ? PriceBookType.Buying : PriceBookType.Selling);
                                    objPBAuth.SequenceNo = iNewInsertedSeqNo;
                                    objPBAuth.PricebookName = objPBDet.PriceBookName;
                                    this.GetPricebookAuthorization(iCompanyId, objPBAuth, ref dbTransaction, ref iErrorNo, ref strErrorMsg);
                                }
                                //END AUTHORIZATION
                            }
                        }
                    }
                }
            }
            catch (System.Data.SqlClient.SqlException sql)
            {
                dbTransaction.Rollback();
                iErrorNo = sql.Number;
                strErrorMsg = sql.Message;
            }
            catch (Exception ex)
            {
                // Rolls back before logging, the reverse of the cost variant's order, and sets the
                // error fields afterwards.
                dbTransaction.Rollback();
                FConvert.LogFile("PriceBookLog.txt", string.Format("UpdatePriceBookAccordingLastPurchaseOrSalesPrice : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
                iErrorNo = 1;
                strErrorMsg = ex.Message;
            }
        }

        /// <summary>
        /// Delete only one row of pricebook details
        /// </summary>
        private void DeleteOneRowOfPriceBookDetails(DbTransaction dbTransaction, PriceBookDetails objDet, int iPriceBookId, bool bFlag, ref int iErrorNo, ref string strErrorMsg)
        {
            // Clears target rows in iPriceBookId that match objDet, using the same zero-or-null
            // wildcards as the source select. Both update methods call it in replace mode inside
            // their transaction. For example, with ProductId 5 and every other filter field 0, the
            // batch purges already-deleted rows of product 5 in the target book and then marks its
            // live product 5 rows deleted.
            string strQuery = string.Empty;
            // Mirrors the update methods' table choice, so bFlag must match the value used for
            // their select and inserts.
            string strBPSellingDetails = (bFlag ? "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails");
            // The filter uses the target's own account column, so an AccountId filter means a
            // vendor tag in buying mode.
            string strAccountCol = (bFlag ? "iVendorTagId" : "iAccountId");

            // Rows already marked deleted that match the filter are purged first, and then
            // matching live rows are marked deleted; this order keeps one soft-deleted generation
            // per key. Unlike the select, the price book id here is always an exact match, and
            // currency accepts only 0 or null as "any".
            strQuery = string.Format(@"DELETE FROM {0} WHERE (iPriceBookId= {2})      
                                       AND (iProductId = {3} or {3} = 0 or {3} is null)      
                                       AND ({1} = {4} or {4} = 0 or {4} is null)      
                                       AND (iTagId = {5} or {5} = 0 or {5} is null)      
                                       AND (iStartDate >= {6} or {6} = 0 or {6} is null)
                                       AND (iEndDate <= {7} or {7} = 0 or {7} is null)
                                       AND (iCurrency = {8} or {8} = 0 or {8} is null) 
                                       AND (iUnit = {9} or {9} = 0 or {9} is null) 
                                       AND (fMinQty >= {10} or {10} = 0 or {10} is null) 
                                       AND (fMaxQty <= {11} or {11} = 0 or {11} is null) AND bMarkDeleted = 1;

                                       UPDATE {0} SET bMarkDeleted = 1 WHERE (iPriceBookId= {2})      
                                       AND (iProductId = {3} or {3} = 0 or {3} is null)      
                                       AND ({1} = {4} or {4} = 0 or {4} is null)      
                                       AND (iTagId = {5} or {5} = 0 or {5} is null)      
                                       AND (iStartDate >= {6} or {6} = 0 or {6} is null)
                                       AND (iEndDate <= {7} or {7} = 0 or {7} is null)
                                       AND (iCurrency = {8} or {8} = 0 or {8} is null) 
                                       AND (iUnit = {9} or {9} = 0 or {9} is null) 
                                       AND (fMinQty >= {10} or {10} = 0 or {10} is null) 
                                       AND (fMaxQty <= {11} or {11} = 0 or {11} is null);"
                                   , strBPSellingDetails, strAccountCol, iPriceBookId, objDet.ProductId, objDet.AccountId, objDet.TagId, objDet.StartDate, objDet.EndDate, objDet.CurrencyId
                                   , objDet.UnitId, objDet.MinQty, objDet.MaxQty);

            try
            {
                // Both statements run as one batch in dbTransaction. Errors are recorded only in
                // the references, and the caller's transaction is left open.
                m_objDB.ExecuteNonQuery(dbTransaction, CommandType.Text, strQuery);
            }
            catch (System.Data.SqlClient.SqlException sql)
            {
                // This reports ErrorCode, the HRESULT, not the SQL error Number used by the
                // callers, and no rollback happens here.
                iErrorNo = sql.ErrorCode;
                strErrorMsg = sql.Message;
            }
            catch (Exception ex)
            {
                // Logs the method name and the time, then reports the fixed number 1.
                FConvert.LogFile("PriceBookLog.txt", string.Format("DeleteOneRowOfPriceBookDetails : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
                iErrorNo = 1;
                strErrorMsg = ex.Message;
            }
        }
        
        #endregion
    } 
    #endregion    
}
