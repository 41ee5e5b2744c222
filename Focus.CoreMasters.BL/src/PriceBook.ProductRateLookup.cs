/*
 * Reads price book detail rows for a product from the buying or selling price book tables of a
 * company's database and returns them in three shapes: rate arrays per account, named rows for
 * integration, or distinct product ids. Each method uses a boolean to pick the header table, the
 * details table and the party column: true selects the buying tables and iVendorTagId, false the
 * selling tables and iAccountId. It then builds SQL text with string.Format, opens a connection
 * and reads the rows through a data reader. The shared field m_objDB is reassigned on every call
 * to the database for the given company id, so it keeps the last company used. Exceptions inside
 * the try blocks are logged to PriceBookLog.txt and their message is placed in strErrorMsg, and
 * the method returns whatever it had collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Focus.CoreMasters.DataStructs;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.CoreMasters.BL
{
    /// <summary>
    /// Price Book Implementation.
    /// </summary>
    public partial class PriceBook : IPriceBook
    {
        #region Method
        /// <summary>
        /// Get the product values of selected/all Tags.
        /// </summary>
        /// <param name="iCustomerId">account of the customer</param>
        /// <param name="iProductId">product Id</param>
        /// <param name="iTag">tagId(if value is 0 or less returna data for all tags else returns data for specific tag.)</param>
        /// <param name="iDate">the date at which the rates of the product are required</param>
        /// <param name="iCurrency">currency Id</param>
        /// <param name="iUnit">unit Id</param>
        /// <param name="dQty">quantity</param>
        /// <param name="iValue">the column which needs to be returned</param>
        /// <param name="bPriceBookType">true for BUying PriceBook or false for Selling PriceBook</param>
        /// <param name="strErrorMsg">Error Message</param>
        /// <param name="iCompanyId">CompanyId</param>        
        /// <returns>returns the list of basic rates of the accouny's for the product</returns>
        public ProductRatesAccountWise[] GetProductRatesAccountWise(int iCustomerId, int iProductId, int iTag, int iDate,
                                            int iCurrency, int iUnit, decimal dQty, int[] iValue, bool bPriceBookType, ref string strErrorMsg,int iCompanyId)
        {
            // The error message is cleared first, so an empty strErrorMsg on return means no
            // exception was caught in this call.
            strErrorMsg = string.Empty;
            List<ProductRatesAccountWise> res = new List<ProductRatesAccountWise>();

            // The connection is declared outside the try so the catch block can close it if it was
            // opened before the failure.
            System.Data.Common.DbConnection cnn = null;

            try
            {
                // This replaces the shared m_objDB with the database of iCompanyId. The -1 and
                // false arguments are passed through unchanged to DatabaseWrapper.GetDatabase.
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId,-1, false);
                cnn = m_objDB.CreateConnection();

                cnn.Open();

                // The three names are spliced straight into the SQL text, so each pair of tables
                // and its party column must change together. Buying books key rows by iVendorTagId
                // and selling books by iAccountId.
                string sBPHeader = bPriceBookType ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader";
                string sBPDetails = bPriceBookType ? "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails";
                string sColName = bPriceBookType ? "iVendorTagId" : "iAccountId";

                // A date of 0 means today, as returned by Date.GetToday for the calendar type held
                // in m_objCalType. Any other value is used as given.
                iDate = iDate == 0 ? new Date().GetToday(m_objCalType).Value : iDate;

                // Each optional detail column uses 0 as a wildcard: a tag, currency or unit of 0
                // matches any request, and an end date, minimum or maximum quantity of 0 means no
                // bound. For example, with dQty 25 a row with fMinQty 10 and fMaxQty 50 matches, a
                // row with fMinQty 30 is excluded, and a row with both set to 0 matches. The
                // account filter on {4} is inside a SQL comment, so iCustomerId is formatted into
                // the text but rows for every account are returned. Only active, undeleted headers
                // and undeleted detail rows are read.
                string strQry = string.Format(@"SELECT Det.iPriceBookId, iProductId, {0}, iTagId, 
                                                iCurrency, iStartDate, iEndDate, fMinQty, fMaxQty, iUnit, ISNULL(fVal0, 0) AS fVal0, 
                                                ISNULL(fVal1, 0) AS fVal1, ISNULL(fVal2, 0) AS  fVal2, ISNULL(fVal3, 0) AS fVal3, 
                                                ISNULL(fVal4, 0) AS fVal4, ISNULL(fVal5, 0) AS fVal5, ISNULL(fVal6, 0) AS fVal6, 
                                                ISNULL(fVal7, 0) AS fVal7, ISNULL(fVal8, 0) AS fVal8, ISNULL(fVal9, 0) AS fVal9, 
                                                ISNULL(fVal10, 0) AS fVal10, ISNULL(fVal11, 0) AS fVal11, ISNULL(fVal12, 0) AS fVal12, ISNULL(fVal13, 0) AS fVal13  
                                                FROM {1} Det With (ReadUncommitted)
                                                JOIN {2} Hea With (ReadUncommitted) ON Hea.iPriceBookId = Det.iPriceBookId 
                                                AND Hea.bActive = 1 AND Hea.bMarkDeleted = 0       
                                                WHERE (Det.iProductId = {3})      
                                                --AND (Det.{0} = {4} or Det.{0} = 0)      
                                                AND (Det.iTagId = {5} or Det.iTagId = 0)      
                                                AND (Det.iStartDate <= {6})
                                                AND (Det.iEndDate >= {6} OR Det.iEndDate = 0)
                                                AND (Det.iCurrency = {7} or Det.iCurrency = 0)
                                                AND (Det.iUnit = {8} or Det.iUnit = 0)
                                                AND (Det.fMinQty <= {9} or Det.fMinQty = 0)
                                                AND (Det.fMaxQty >= {9} or Det.fMaxQty = 0) AND Det.bMarkDeleted = 0 
                                                ORDER BY isnull({0},0) DESC, iStartDate DESC, Hea.iModifiedDate DESC", 
                                                sColName, sBPDetails, sBPHeader, iProductId, iCustomerId, iTag, iDate, iCurrency, iUnit, dQty.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                                              

                // The query text is built with string.Format from the arguments. dQty is formatted
                // with the invariant culture, so the SQL text does not depend on the current
                // culture's decimal separator.
                System.Data.IDataReader objRead = m_objDB.ExecuteReader(System.Data.CommandType.Text, strQry);

                // All rows are buffered into this list first, and rate extraction runs after the
                // reader is exhausted.
                List<PriceBookDetails> pbDet = new List<PriceBookDetails>();

                while (objRead.Read())
                {
                    // The ISNULL wrappers in the query make every fVal column 0 rather than
                    // DBNull, which is what lets Convert.ToDecimal read all fourteen values
                    // without a null check.
                    pbDet.Add(new PriceBookDetails()
                    {
                        PriceBookId = Convert.ToInt32(objRead["iPriceBookId"]),
                        ProductId = Convert.ToInt32(objRead["iProductId"]),
                        AccountId = Convert.ToInt32(objRead[sColName]),
                        CurrencyId = Convert.ToInt32(objRead["iCurrency"]),
                        TagId = Convert.ToInt32(objRead["iTagId"]),
                        StartDate = Convert.ToInt32(objRead["iStartDate"]),
                        EndDate = Convert.ToInt32(objRead["iEndDate"]),
                        MinQty = Convert.ToDecimal(objRead["fMinQty"]),
                        MaxQty = Convert.ToDecimal(objRead["fMaxQty"]),
                        Val0 = Convert.ToDecimal(objRead["fVal0"]),
                        Val1 = Convert.ToDecimal(objRead["fVal1"]),
                        Val2 = Convert.ToDecimal(objRead["fVal2"]),
                        Val3 = Convert.ToDecimal(objRead["fVal3"]),
                        Val4 = Convert.ToDecimal(objRead["fVal4"]),
                        Val5 = Convert.ToDecimal(objRead["fVal5"]),
                        Val6 = Convert.ToDecimal(objRead["fVal6"]),
                        Val7 = Convert.ToDecimal(objRead["fVal7"]),
                        Val8 = Convert.ToDecimal(objRead["fVal8"]),
                        Val9 = Convert.ToDecimal(objRead["fVal9"]),
                        Val10 = Convert.ToDecimal(objRead["fVal10"]),
                        Val11 = Convert.ToDecimal(objRead["fVal11"]),
                        Val12 = Convert.ToDecimal(objRead["fVal12"]),
                        Val13 = Convert.ToDecimal(objRead["fVal13"])
                    });
                }

                // Each row's requested columns become that account's rates, because rows
                // arrive ordered by account id descending, then by latest start date, then by the
                // header's latest modified date. Only the first row per account is kept, so the
                // newest applicable price book wins for each account.
                foreach (PriceBookDetails objPriceBook in pbDet)
                {
                    // Rates for the current row are collected here, one entry for each recognised
                    // code in iValue.
                    List<decimal> pValue = new List<decimal>();

                    // If iValue is null, this access throws once pbDet has at least one row. The
                    // exception is caught below, so the result is empty and strErrorMsg holds the
                    // message. With no rows read, iValue is never touched.
                    for (int ctr = 0; ctr < iValue.Length; ctr++)
                    {
                        // Codes are one-based while the value columns are zero-based: code n
                        // selects Val(n-1). For example, iValue {3, 1, 20} gives the Rate array
                        // {Val2, Val0}, because 20 matches no branch and is dropped.
                        if (iValue[ctr] == 1)
                        {
                            pValue.Add(objPriceBook.Val0);
                        }
                        else if (iValue[ctr] == 2)
                        {
                            pValue.Add(objPriceBook.Val1);
                        }
                        else if (iValue[ctr] == 3)
                        {
                            pValue.Add(objPriceBook.Val2);
                        }
                        else if (iValue[ctr] == 4)
                        {
                            pValue.Add(objPriceBook.Val3);
                        }
                        else if (iValue[ctr] == 5)
                        {
                            pValue.Add(objPriceBook.Val4);
                        }
                        else if (iValue[ctr] == 6)
                        {
                            pValue.Add(objPriceBook.Val5);
                        }
                        else if (iValue[ctr] == 7)
                        {
                            pValue.Add(objPriceBook.Val6);
                        }
                        else if (iValue[ctr] == 8)
                        {
                            pValue.Add(objPriceBook.Val7);
                        }
                        else if (iValue[ctr] == 9)
                        {
                            pValue.Add(objPriceBook.Val8);
                        }
                        else if (iValue[ctr] == 10)
                        {
                            pValue.Add(objPriceBook.Val9);
                        }
                        else if (iValue[ctr] == 11)
                        {
                            pValue.Add(objPriceBook.Val10);
                        }
                        else if (iValue[ctr] == 12)
                        {
                            pValue.Add(objPriceBook.Val11);
                        }
                        else if (iValue[ctr] == 13)
                        {
                            pValue.Add(objPriceBook.Val12);
                        }
                        else if (iValue[ctr] == 14)
                        {
                            pValue.Add(objPriceBook.Val13);
                        }
                    }

                    // An account is added once, after every code of its first row is read. The
                    // Rate array therefore holds one value per code in 1 to 14, in the order of
                    // iValue, and later rows for the same account are not added.
                    if (iValue.Length > 0 && res.Count(p => p.AccountId == objPriceBook.AccountId) <= 0)
                        res.Add(new ProductRatesAccountWise { AccountId = objPriceBook.AccountId, Rate = pValue.ToArray() });
                }

                // The reader and the connection are closed only on the success path. After an
                // exception, the catch block closes just the connection.
                objRead.Close();
                cnn.Close();
            }
            catch (Exception ex)
            {
                // The log line holds the method name, the current local time and the exception
                // message. The last placeholder is always filled with an empty string.
                FConvert.LogFile("PriceBookLog.txt", string.Format("GetProductRatesAccountWise : {0} : {1} : {2}", System.DateTime.Now, ex.Message, ""));

                if (cnn != null && cnn.State == System.Data.ConnectionState.Open)
                {
                    cnn.Close();
                }
                strErrorMsg = ex.Message;
            }

            // After an exception this is normally empty, because accounts are added only after
            // every row has been read into pbDet.
            return res.ToArray();            
        }
        /// <summary>
        /// Used in Integration to Get the product rates 
        /// </summary>
        /// <returns>List of PriceBook</returns>
        public PriceBookDetailsForIntegration[] GetProductRates(int iCustomerId, int iProductId, int iTag, int iDate,
                                            int iInvTag, bool bPriceBookType, ref string strErrorMsg, int iCompanyId)
        {
            // As in GetProductRatesAccountWise, the error text is reset so the caller can test
            // strErrorMsg for emptiness.
            strErrorMsg = string.Empty;
            List<PriceBookDetailsForIntegration> res = new List<PriceBookDetailsForIntegration>();

            System.Data.Common.DbConnection cnn = null;

            try
            {
                // This points the shared m_objDB at the company's database before any query runs.
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId,-1,false);
                cnn = m_objDB.CreateConnection();

                cnn.Open();

                string strActiveTag = string.Empty;                
                string sActiveTag = string.Empty;

                // A positive iInvTag selects the query that also joins the tag master and returns
                // its name and code. A value of 0 or less leaves the tag columns out.
                if (iInvTag>0)
                {
                    // The tag master table name is built from cCore_MasterDef as 'm' + sModule +
                    // '_' + sMasterName for the given master type. If no row matches,
                    // Convert.ToString of the null scalar yields an empty string, the join below
                    // then has no table name, and the query fails into the catch block.
                    strActiveTag = string.Format("Select 'm'+sModule+'_'+sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}",iInvTag);
                    sActiveTag = Convert.ToString(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strActiveTag));
                    
                }

                string sBPHeader = bPriceBookType ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader";
                string sBPDetails = bPriceBookType ? "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails";
                string sColName = bPriceBookType ? "iVendorTagId" : "iAccountId";

                // As in the method above, 0 means today and other values are used unchanged.
                iDate = iDate == 0 ? new Date().GetToday(m_objCalType).Value : iDate;                
                
                                
                string strQry = string.Empty;

                // Party names and codes come from mCore_SubLedger when IsSubLedger reports true
                // for this company, otherwise from mCore_Account. The chosen name is spliced into
                // the MA join.
                string sAccounts = IsSubLedger(iCompanyId, m_objDB) ? "mCore_SubLedger" : "mCore_Account";
                if (iInvTag > 0)
                {
                    // Here a product, party or tag argument of 0 turns its filter off, unlike the
                    // query above, where 0 in the detail row is the wildcard. The date window
                    // still applies, with iEndDate 0 meaning open-ended. Every join is inner, so a
                    // detail row is returned only when product, party, tag, currency and unit each
                    // have a master row. The bActive and bMarkDeleted header checks sit in the ON
                    // clause of the units join, which for inner joins filters the same as a WHERE
                    // clause.
                    strQry = string.Format(@"SELECT Hea.sPriceBookName, Det.iPriceBookId, iProductId, {0}, iTagId, 
                                                iCurrency, iStartDate, iEndDate, fMinQty, fMaxQty, iUnit, ISNULL(fVal0, 0) AS fVal0, 
                                                ISNULL(fVal1, 0) AS fVal1, ISNULL(fVal2, 0) AS  fVal2, ISNULL(fVal3, 0) AS fVal3, 
                                                ISNULL(fVal4, 0) AS fVal4, ISNULL(fVal5, 0) AS fVal5, ISNULL(fVal6, 0) AS fVal6, 
                                                ISNULL(fVal7, 0) AS fVal7, ISNULL(fVal8, 0) AS fVal8, ISNULL(fVal9, 0) AS fVal9, 
                                                ISNULL(fVal10, 0) AS fVal10, ISNULL(fVal11, 0) AS fVal11, ISNULL(fVal12, 0) AS fVal12, ISNULL(fVal13, 0) AS fVal13,
                                                MP.sName [ProductName], MA.sName [AccountName], MC.sName [CurrencyName], MU.sName [UnitName], MI.sName [TagName],
                                                MP.sCode [ProductCode], MA.sCode [AccountCode], MC.sCode [CurrencyCode], MU.sCode [UnitCode], MI.sCode [TagCode]
                                                FROM {1} Det With (ReadUncommitted)
                                                JOIN {2} Hea With (ReadUncommitted) ON Hea.iPriceBookId = Det.iPriceBookId 
                                                INNER JOIN mCore_Product MP  ON MP.iMasterId = Det.iProductId
                                                INNER JOIN {8} MA  ON MA.iMasterId = Det.{0}
                                                INNER JOIN {7} MI With (ReadUncommitted) ON MI.iMasterId = Det.iTagId
                                                INNER JOIN mCore_Currency MC With (ReadUncommitted) ON MC.iCurrencyId = Det.iCurrency
                                                INNER JOIN mCore_Units MU With (ReadUncommitted) ON MU.iMasterId = Det.iUnit
                                                AND Hea.bActive = 1 AND Hea.bMarkDeleted = 0       
                                                WHERE (Det.iProductId = {3} OR {3} = 0)      
                                                AND (Det.{0} = {4} or {4} = 0)      
                                                AND (Det.iTagId = {5} or {5} = 0)
                                                AND (Det.iStartDate <= {6})
                                                AND (Det.iEndDate >= {6} OR Det.iEndDate = 0)
                                                AND Det.bMarkDeleted = 0 
                                                ORDER BY ISNULL({0},0) DESC,iStartDate DESC, Hea.iModifiedDate DESC", sColName, sBPDetails, sBPHeader,
                                                                                                    iProductId, iCustomerId, iTag, iDate, sActiveTag, sAccounts);  
                } else {
                    // This query matches the one above without the tag master join and the TagName
                    // and TagCode columns. Because of that, {7} here is the accounts table rather
                    // than the tag table.
                    strQry = string.Format(@"SELECT Hea.sPriceBookName, Det.iPriceBookId, iProductId, {0}, iTagId, 
                                                iCurrency, iStartDate, iEndDate, fMinQty, fMaxQty, iUnit, ISNULL(fVal0, 0) AS fVal0, 
                                                ISNULL(fVal1, 0) AS fVal1, ISNULL(fVal2, 0) AS  fVal2, ISNULL(fVal3, 0) AS fVal3, 
                                                ISNULL(fVal4, 0) AS fVal4, ISNULL(fVal5, 0) AS fVal5, ISNULL(fVal6, 0) AS fVal6, 
                                                ISNULL(fVal7, 0) AS fVal7, ISNULL(fVal8, 0) AS fVal8, ISNULL(fVal9, 0) AS fVal9, 
                                                ISNULL(fVal10, 0) AS fVal10, ISNULL(fVal11, 0) AS fVal11, ISNULL(fVal12, 0) AS fVal12, ISNULL(fVal13, 0) AS fVal13,
                                                MP.sName [ProductName], MA.sName [AccountName], MC.sName [CurrencyName], MU.sName [UnitName],
                                                MP.sCode [ProductCode], MA.sCode [AccountCode], MC.sCode [CurrencyCode], MU.sCode [UnitCode]
                                                FROM {1} Det With (ReadUncommitted)
                                                JOIN {2} Hea With (ReadUncommitted) ON Hea.iPriceBookId = Det.iPriceBookId 
                                                INNER JOIN mCore_Product MP  ON MP.iMasterId = Det.iProductId
                                                INNER JOIN {7} MA  ON MA.iMasterId = Det.{0}
                                                INNER JOIN mCore_Currency MC With (ReadUncommitted) ON MC.iCurrencyId = Det.iCurrency
                                                INNER JOIN mCore_Units MU With (ReadUncommitted) ON  MU.iMasterId = Det.iUnit
                                                AND Hea.bActive = 1 AND Hea.bMarkDeleted = 0       
                                                WHERE (Det.iProductId = {3} OR {3} = 0)      
                                                AND (Det.{0} = {4} or {4} = 0)      
                                                AND (Det.iTagId = {5} or {5} = 0)
                                                AND (Det.iStartDate <= {6})
                                                AND (Det.iEndDate >= {6} OR Det.iEndDate = 0)
                                                AND Det.bMarkDeleted = 0 
                                                ORDER BY ISNULL({0},0) DESC,iStartDate DESC, Hea.iModifiedDate DESC", sColName, sBPDetails, sBPHeader,
                                                                                                    iProductId, iCustomerId, iTag, iDate, sAccounts);
                }

                // Rows arrive ordered by party id descending, so rows with party 0 come last. Ties
                // are ordered by latest start date and then by the header's latest modified date.
                System.Data.IDataReader objRead = m_objDB.ExecuteReader(System.Data.CommandType.Text, strQry);               

                while (objRead.Read())
                {
                    // A row is skipped when an entry already kept has the same product, and its
                    // tag equals the row's tag or the row's tag is 0, and its party equals the
                    // row's party or the row's party is 0. For example, after keeping product 5,
                    // party 12, tag 3, a later row for product 5, party 12, tag 0 is skipped, and
                    // so is product 5, party 0, tag 3. Each test scans all kept entries.
                    if(res.Count(p=>p.ProductId == Convert.ToInt32(objRead["iProductId"]) && (p.TagId == Convert.ToInt32(objRead["iTagId"]) || Convert.ToInt32(objRead["iTagId"]) == 0) &&
                        (p.AccountId == Convert.ToInt32(objRead[sColName]) || Convert.ToInt32(objRead[sColName])==0))<= 0){
                    // Tag name and code are read only when iInvTag is positive, because only that
                    // query selects those columns. Otherwise both are empty strings.
                    res.Add(new PriceBookDetailsForIntegration()
                    {
                        PriceBookId = Convert.ToInt32(objRead["iPriceBookId"]),
                        PriceBookName = Convert.ToString(objRead["sPriceBookName"]),
                        ProductId = Convert.ToInt32(objRead["iProductId"]),
                        ProductName = Convert.ToString(objRead["ProductName"]),
                        ProductCode = Convert.ToString(objRead["ProductCode"]),
                        AccountId = Convert.ToInt32(objRead[sColName]),
                        AccountName = Convert.ToString(objRead["AccountName"]),
                        AccountCode = Convert.ToString(objRead["AccountCode"]),
                        CurrencyId = Convert.ToInt32(objRead["iCurrency"]),
                        CurrencyName = Convert.ToString(objRead["CurrencyName"]),
                        CurrencyCode = Convert.ToString(objRead["CurrencyCode"]),
                        TagId = Convert.ToInt32(objRead["iTagId"]),
                        TagName = iInvTag > 0 ? Convert.ToString(objRead["TagName"]) : string.Empty,
                        TagCode = iInvTag > 0 ? Convert.ToString(objRead["TagCode"]) : string.Empty,
                        UnitId = Convert.ToInt32(objRead["iUnit"]),
                        UnitName = Convert.ToString(objRead["UnitName"]),
                        UnitCode = Convert.ToString(objRead["UnitCode"]),
                        StartDate = Convert.ToInt32(objRead["iStartDate"]),
                        EndDate = Convert.ToInt32(objRead["iEndDate"]),
                        MinQty = Convert.ToDecimal(objRead["fMinQty"]),
                        MaxQty = Convert.ToDecimal(objRead["fMaxQty"]),
                        Val0 = Convert.ToDecimal(objRead["fVal0"]),
                        Val1 = Convert.ToDecimal(objRead["fVal1"]),
                        Val2 = Convert.ToDecimal(objRead["fVal2"]),
                        Val3 = Convert.ToDecimal(objRead["fVal3"]),
                        Val4 = Convert.ToDecimal(objRead["fVal4"]),
                        Val5 = Convert.ToDecimal(objRead["fVal5"]),
                        Val6 = Convert.ToDecimal(objRead["fVal6"]),
                        Val7 = Convert.ToDecimal(objRead["fVal7"]),
                        Val8 = Convert.ToDecimal(objRead["fVal8"]),
                        Val9 = Convert.ToDecimal(objRead["fVal9"]),
                        Val10 = Convert.ToDecimal(objRead["fVal10"]),
                        Val11 = Convert.ToDecimal(objRead["fVal11"]),
                        Val12 = Convert.ToDecimal(objRead["fVal12"]),
                        Val13 = Convert.ToDecimal(objRead["fVal13"])
                    });
                }
                }

                // Rows are added to res while reading, so an exception partway through leaves the
                // rows kept so far in the returned array.
                objRead.Close();
                cnn.Close();
            }
            catch (Exception ex)
            {
                // The same log format as the other methods is used, with the method name, the time
                // and the message.
                FConvert.LogFile("PriceBookLog.txt", string.Format("GetProductRates : {0} : {1} : {2}", System.DateTime.Now, ex.Message, ""));

                if (cnn != null && cnn.State == System.Data.ConnectionState.Open)
                {
                    cnn.Close();
                }
                strErrorMsg = ex.Message;
            }

            // On failure this holds whatever rows were kept before the exception, and strErrorMsg
            // carries its message.
            return res.ToArray();
        }

        /// <summary>
        /// Used in integration to Get prodcut ids from Pricebook details corresponding to the filter passed
        /// </summary>
        /// <returns>Array of int</returns>
        public Int32[] GetProductsFromPriceBookDetails(Int32 iCompanyId, PriceBookDetails objDet_Filter, bool bFlag, ref string strErrorMsg)
        {
            // This call sits outside the try block, so an exception from GetDatabase reaches the
            // caller instead of being logged.
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId,-1,false);
            System.Data.Common.DbConnection cnn = null;
            List<int> res = new List<int>();

            // bFlag plays the role of bPriceBookType in the other methods: true selects the buying
            // tables and the iVendorTagId column.
            string sBPHeader = bFlag ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader";
            string sBPDetails = bFlag ? "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails";
            string sColName = bFlag ? "iVendorTagId" : "iAccountId";

            string strQry = string.Empty;

            try
            {
                cnn = m_objDB.CreateConnection();

                cnn.Open();

                // A filter value of 0 turns its condition off. For the price book id and the
                // currency, any value of 0 or less does. Unlike the rate queries, dates and
                // quantities are matched as bounds on the row's own range: a row qualifies when
                // its start is at or after StartDate and its end at or before EndDate. For
                // example, with 100 and 200 a row running 120 to 180 matches and one starting at
                // 90 does not. A row whose end date, minimum or maximum quantity is 0 always
                // passes that upper-bound test. The header is joined only by id, so inactive
                // headers are not excluded.
                strQry = string.Format(@"SELECT DISTINCT iProductId FROM {0} Det With (ReadUncommitted), {1} Header With (ReadUncommitted)      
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
                                                  AND Det.iPriceBookId = Header.iPriceBookId AND Det.bMarkDeleted = 0;",
                                                   sBPDetails, sBPHeader, sColName, objDet_Filter.PriceBookId, objDet_Filter.ProductId,
                                                   objDet_Filter.AccountId, objDet_Filter.TagId, objDet_Filter.StartDate, objDet_Filter.EndDate,
                                                   objDet_Filter.CurrencyId, objDet_Filter.UnitId, objDet_Filter.MinQty.ToString(System.Globalization.CultureInfo.InvariantCulture), objDet_Filter.MaxQty.ToString(System.Globalization.CultureInfo.InvariantCulture));     

                System.Data.IDataReader objRead = m_objDB.ExecuteReader(System.Data.CommandType.Text, strQry);
                
                // DISTINCT in the query means each product id appears once, in whatever order the
                // database returns.
                while (objRead.Read())
                {
                    res.Add(Convert.ToInt32(objRead["iProductId"]));                    
                }

                objRead.Close();
                cnn.Close();   
            }
            catch (Exception ex)
            {
                // Unlike the other two methods, strErrorMsg is never cleared at the start, so
                // after a successful call it still holds whatever the caller passed in.
                FConvert.LogFile("PriceBookLog.txt", string.Format("GetProductsFromPriceBookDetails : {0} : {1} : {2}", System.DateTime.Now, ex.Message, ""));
                
                strErrorMsg = ex.Message;
                
                if (cnn.State == System.Data.ConnectionState.Open)
                    cnn.Close();
            }

            // Returns the product ids read before any failure. The array is empty when nothing
            // matched or the read failed at the start.
            return res.ToArray();
        }        

        #endregion
    }
}
