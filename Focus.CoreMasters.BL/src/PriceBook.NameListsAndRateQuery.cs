/*
 * Reads price-book master data from one company's database and works out a product's rate from
 * selling price-book lines. Each method first gets a Database for the company through
 * DatabaseWrapper. Several methods store it in the shared m_objDB field, so a later call on the
 * same instance replaces the database an earlier call used. The list methods turn rows into
 * IdNamePair items. GetProductRate walks the product's parent chain, and an optional tag chain, to
 * find the first level that has price-book lines, then asks the database function
 * fCore_GetProductRate for the rate. IsSubLedger keeps a per-company cache that
 * GetProductRatesInPriceBook uses to choose its account table.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Focus.CoreMasters.DataStructs;
using Focus.Common.DataStructs;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;

#endregion Namespaces

namespace Focus.CoreMasters.BL
{
    public partial class PriceBook : IPriceBook
    {
        /// <summary>
        /// Lists every selling price-book header as ID/name pairs, active or not. On success
        /// iErrorNo and strErrorMsg keep the values they were passed with. On any failure they
        /// become -1 and the full exception text, and the method returns null, so callers must test
        /// for null rather than for an empty list.
        /// </summary>
        public List<IdNamePair> GetPriceBooks(ref int iErrorNo, ref string strErrorMsg, int iCompanyId)
        {
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            List<IdNamePair> oListIdNamePair = new List<IdNamePair>();
            string strSQL = string.Empty;

            try
            {
                // The ReadUncommitted hint reads without waiting on shared locks, so rows from
                // transactions that have not committed yet can appear in the list.
                strSQL = "select * from mCore_SellingPriceBookHeader With (ReadUncommitted) ";

                IdNamePair objIdNamePair = new IdNamePair();
                IDataReader dReader = m_objDB.ExecuteReader(CommandType.Text, strSQL);
                while (dReader.Read())
                {
                    objIdNamePair = new IdNamePair();
                    // The value goes through ToString before conversion, so a NULL id becomes an
                    // empty string and Convert.ToInt32 throws a FormatException, which the catch
                    // block reports.
                    objIdNamePair.ID = Convert.ToInt32(dReader["iPriceBookId"].ToString());
                    objIdNamePair.Name = dReader["sPriceBookName"].ToString();
                    oListIdNamePair.Add(objIdNamePair);
                }
                dReader.Close();
                dReader.Dispose();
                return oListIdNamePair;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return null;
            }
        }

        /// <summary>
        /// Lists all products by iMasterId and sName, with the same null-and-error-number contract
        /// as GetPriceBooks; this query has no ReadUncommitted hint.
        /// </summary>
        public List<IdNamePair> GetProducts(ref int iErrorNo, ref string strErrorMsg, int iCompanyId)
        {
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            List<IdNamePair> oListIdNamePair = new List<IdNamePair>();
            string strSQL = string.Empty;

            try
            {
                strSQL = "select * from mCore_Product  ";

                IdNamePair objIdNamePair = new IdNamePair();
                IDataReader dReader = m_objDB.ExecuteReader(CommandType.Text, strSQL);
                while (dReader.Read())
                {
                    objIdNamePair = new IdNamePair();
                    objIdNamePair.ID = Convert.ToInt32(dReader["iMasterId"].ToString());
                    objIdNamePair.Name = dReader["sName"].ToString();
                    oListIdNamePair.Add(objIdNamePair);
                }
                dReader.Close();
                dReader.Dispose();
                return oListIdNamePair;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return null;
            }
        }

        /// <summary>
        /// Lists all units by iMasterId and sName, with the same null-and-error-number contract as
        /// GetPriceBooks.
        /// </summary>
        public List<IdNamePair> GetUnits(ref int iErrorNo, ref string strErrorMsg, int iCompanyId)
        {
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            List<IdNamePair> oListIdNamePair = new List<IdNamePair>();
            string strSQL = string.Empty;

            try
            {
                strSQL = "select * from mCore_Units With (ReadUncommitted) ";

                IdNamePair objIdNamePair = new IdNamePair();
                IDataReader dReader = m_objDB.ExecuteReader(CommandType.Text, strSQL);
                while (dReader.Read())
                {
                    objIdNamePair = new IdNamePair();
                    objIdNamePair.ID = Convert.ToInt32(dReader["iMasterId"].ToString());
                    objIdNamePair.Name = dReader["sName"].ToString();
                    oListIdNamePair.Add(objIdNamePair);
                }
                dReader.Close();
                dReader.Dispose();
                return oListIdNamePair;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return null;
            }
        }

        /// <summary>
        /// Lists all currencies by iMasterId and sName, with the same null-and-error-number
        /// contract as GetPriceBooks.
        /// </summary>
        public List<IdNamePair> GetCurrency(ref int iErrorNo, ref string strErrorMsg, int iCompanyId)
        {
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            List<IdNamePair> oListIdNamePair = new List<IdNamePair>();
            string strSQL = string.Empty;

            try
            {
                strSQL = "select * from mCore_Currency With (ReadUncommitted) ";

                IdNamePair objIdNamePair = new IdNamePair();
                IDataReader dReader = m_objDB.ExecuteReader(CommandType.Text, strSQL);
                while (dReader.Read())
                {
                    objIdNamePair = new IdNamePair();
                    objIdNamePair.ID = Convert.ToInt32(dReader["iMasterId"].ToString());
                    objIdNamePair.Name = dReader["sName"].ToString();
                    oListIdNamePair.Add(objIdNamePair);
                }
                dReader.Close();
                dReader.Dispose();
                return oListIdNamePair;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return null;
            }
        }

        /// <summary>
        /// Lists all accounts by iMasterId and sName, with the same null-and-error-number contract
        /// as GetPriceBooks; like GetProducts, this query has no ReadUncommitted hint.
        /// </summary>
        public List<IdNamePair> GetAccounts(ref int iErrorNo, ref string strErrorMsg, int iCompanyId)
        {
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            List<IdNamePair> oListIdNamePair = new List<IdNamePair>();
            string strSQL = string.Empty;

            try
            {
                strSQL = "select * from mCore_Account  ";
                IdNamePair objIdNamePair = new IdNamePair();
                IDataReader dReader = m_objDB.ExecuteReader(CommandType.Text, strSQL);
                while (dReader.Read())
                {
                    objIdNamePair = new IdNamePair();
                    objIdNamePair.ID = Convert.ToInt32(dReader["iMasterId"].ToString());
                    objIdNamePair.Name = dReader["sName"].ToString();
                    oListIdNamePair.Add(objIdNamePair);
                }
                dReader.Close();
                dReader.Dispose();
                return oListIdNamePair;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return null;
            }
        }

        /// <summary>
        /// Reports whether the company has the sub-ledger module flag set, and caches the answer
        /// per company ID in m_lstSubLedger, so only the first call for a company hits the
        /// database. The objDB argument is used only on a cache miss.
        /// </summary>
        public bool IsSubLedger(int iCompId, Database objDB)
        {
            // A cached entry keeps the company ID in ID and the boolean answer in Tag; the first
            // match wins.
            var lstResults = (m_lstSubLedger
            .Where(p => p.ID == iCompId)).ToArray();
            if (lstResults.Length > 0)
            {
                return Convert.ToBoolean(lstResults[0].Tag);
            }
            else
            {
                // The module bitmask is read from the company-details row for the year that
                // FConvert.GetYearId maps the company to.
                int iStatusLength = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, string.Format("select iModulesImplemented from tCore_Company_Details with(ReadUnCommitted) where iYearId = {0}", FConvert.GetYearId(iCompId))));
                // Math.Pow(2, 19) is 524288, so this tests bit 19. For example, 524289 & 524288 =
                // 524288, which is greater than 0, giving true; 262144 & 524288 = 0, giving false.
                bool IsSubledger = (iStatusLength & Convert.ToInt32(Math.Pow(2, 19))) > 0;
                m_lstSubLedger.Add(new IdNamePair { ID = iCompId, Tag = IsSubledger });
                return IsSubledger;
            }
        }

        /// <summary>
        /// Returns the rate for a product and optional tag, or 0 when no level of either hierarchy
        /// has price-book lines or when any step fails. A failure sets strErrorMsg and writes a
        /// line to PriceBookLog.txt, so callers can tell a missing rate from an error only through
        /// strErrorMsg.
        /// </summary>
        public decimal GetProductRate(int iProductId, int iAccountId, int iTagId, int iStartDate, int iCurrency, int iUnit, short iPriceBookType, decimal dQty, int iIndex, int iCompanyid, ref string strErrorMsg)
        {
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyid);
            decimal retvalue = 0m;
            IDataReader oReader = null;
            try
            {
                string tagMasterName = string.Empty;
                string tagMasterNameQuery = string.Empty;

                m_objDB = DatabaseWrapper.GetDatabase(iCompanyid);
                // Finds the view name of the tag master, built as 'vm' + module + '_' + master
                // name. The master type comes from the preference with category 0 and field 5 when
                // iPriceBookType is greater than 0, and field 4 otherwise.
                tagMasterNameQuery = string.Format("select 'vm'+sModule+'_'+sMasterName from cCore_MasterDef With (ReadUncommitted) " +
                                                   "where iMasterTypeId=(select iValue from cCore_PreferenceVal_{0} With (ReadUncommitted)  where iCategory=0 and iFieldId= case when {1}>0 then 5 else 4 end)",
                                                   FConvert.GetYearId(iCompanyid),
                                                   iPriceBookType
                                                   );
                oReader = m_objDB.ExecuteReader(CommandType.Text, tagMasterNameQuery);
                // If several rows come back, the last one wins; if none do, tagMasterName stays
                // empty.
                while (oReader.Read())
                {
                    tagMasterName = Convert.ToString(oReader[0]);
                }
                oReader.Close();
                StringBuilder sql = new StringBuilder();
                // The recursive CTE starts at iProductId and climbs through iParentId, returning
                // the product and each of its ancestors, sorted by ascending iMasterId.
                sql.Append(string.Format(@"
                    ;With ret As(
				                Select iMasterId ,iParentId,sName 
    			                From	vmCore_Product 
    			                Where	iMasterId = {0}
                                Union All
    				                Select	t.iMasterId,t.iParentId,t.sName
    				                From  vmCore_Product  t INNER JOIN
    				                ret r ON t.iMasterId  = r.iParentId 
				                )				
				                Select  iMasterId ,sName From ret Order By iMasterId",
                                     iProductId
                                     ));
                // The tag query is appended to the same batch, so the one ExecuteReader call below
                // returns the product chain first and the tag chain second. It climbs the tag
                // master view the same way the product query climbs vmCore_Product.
                if (iTagId > 0)
                {
                    sql.Append(string.Format(@"
                        ;With ret As(
			                        Select iMasterId ,iParentId,sName 
			                        From	{1} With (ReadUncommitted) 
			                        Where	iMasterId = {0}
                                    Union All
				                        Select	t.iMasterId,t.iParentId,t.sName
				                        From  {1}  t With (ReadUncommitted) INNER JOIN
				                        ret r ON t.iMasterId  = r.iParentId 
			                        )				
			                        Select  iMasterId ,sName From ret Order By iMasterId",
                                         iTagId, tagMasterName
                                         ));
                }
                string query = string.Empty;
                string query1 = string.Empty;
                TreeHeirarchy hierarchy = null;
                List<TreeHeirarchy> lstProduct = new List<TreeHeirarchy>();
                List<TreeHeirarchy> lstTag = new List<TreeHeirarchy>();
                oReader = m_objDB.ExecuteReader(CommandType.Text, sql.ToString());
                while (oReader.Read())
                {
                    hierarchy = new TreeHeirarchy()
                    {
                        MasterId = Convert.ToInt32(oReader["iMasterId"]),
                        Code = Convert.ToString(oReader["sName"])
                    };
                    lstProduct.Add(hierarchy);
                }
                // The second result set exists only when iTagId > 0 appended the tag query.
                if (oReader.NextResult())
                {
                    while (oReader.Read())
                    {
                        hierarchy = new TreeHeirarchy()
                        {
                            MasterId = Convert.ToInt32(oReader["iMasterId"]),
                            Code = Convert.ToString(oReader["sName"])
                        };
                        lstTag.Add(hierarchy);
                    }
                }
                // With no tag, or when the tag query found nothing, one default entry (MasterId 0)
                // is added so the product walk still runs, checking rate lines with iTagId = 0.
                if (lstTag.Count == 0)
                {
                    lstTag.Add(new TreeHeirarchy());
                }
                oReader.Close();
                // Reversal puts the highest iMasterId first. Rows 3, 45 and 120 are searched in
                // the order 120, 45, 3.
                if (lstProduct != null)
                {
                    lstProduct.Reverse();
                }
                if (lstTag != null)
                {
                    lstTag.Reverse();
                }
                bool finished = false;
                if (lstTag != null && lstProduct != null)
                {
                    // The outer loop walks product levels and the inner loop walks tag levels. For
                    // each product level, every tag level is tried before moving to the next
                    // product level, and the first pair with detail lines decides the rate.
                    for (int prd = 0; prd < lstProduct.Count; prd++)
                    {
                        if (lstTag != null)
                        {
                            iProductId = lstProduct[prd].MasterId;
                            for (int z = 0; z < lstTag.Count; z++)
                            {
                                iTagId = lstTag[z].MasterId;
                                // Only the selling details table is checked for existence,
                                // whatever iPriceBookType is. The pair's own price-book type is
                                // passed on to fCore_GetProductRate.
                                query1 = string.Format(@"if exists(select * from mCore_SellingPriceBookDetails With (ReadUncommitted) where iProductId={0} and iTagId={1})
                                                            select 1
                                                          else 
                                                            select 0", iProductId, iTagId);
                                if (Convert.ToBoolean(m_objDB.ExecuteScalar(CommandType.Text, query1)))
                                {
                                    finished = true;
                                    // dQty is formatted with the invariant culture, so the SQL
                                    // text does not depend on the thread's number format.
                                    query = string.Format("select dbo.fCore_GetProductRate({0},{1},{2},{3},{4},{5},{6},{7},{8})", iProductId, iAccountId, iTagId, iStartDate, iCurrency, iUnit, iPriceBookType, dQty.ToString(System.Globalization.CultureInfo.InvariantCulture), iIndex);
                                    // The rate is asked for with the matched ancestor product and
                                    // tag, not with the IDs the caller passed, while account,
                                    // date, currency, unit, type, quantity and index pass through
                                    // unchanged.
                                    retvalue = Convert.ToDecimal(m_objDB.ExecuteScalar(CommandType.Text, query));
                                    break;
                                }
                            }
                        }
                        // finished lets the first match also end the outer product loop. Without
                        // it, lower product levels would still be searched and could overwrite
                        // retvalue.
                        if (finished)
                        {
                            break;
                        }


                    }
                }
            }
            catch (Exception err)
            {
                // Only the message is returned to the caller, and the log line records the same
                // message with the current time.
                strErrorMsg = err.Message.ToString();
                FConvert.LogFile("PriceBookLog.txt", string.Format("RateFunction : {0} : {1} : {2}", DateTime.Now, err.Message, "RateFunction"));
            }
            finally
            {
                // oReader holds the last reader opened, the one for the hierarchy batch. The first
                // reader was closed before oReader was reassigned.
                if (oReader != null)
                {
                    if (oReader.IsClosed)
                    {
                        oReader.Dispose();
                    }
                    else
                    {

                        oReader.Close();
                        oReader.Dispose();
                    }
                }
            }
            return retvalue;
        }

        /// <summary>
        /// Always returns an empty string, and never sets strErrorMsg; none of its parameters are
        /// read.
        /// </summary>
        public string GetProductRateQuery(int iProductId, int iAccountId, int iTagId, int iStartDate, int iCurrency, int iUnit, short iPriceBookType, decimal dQty, int iIndex, int iCompanyid, ref string strErrorMsg)
        {
            try
            {
                return "";
            }
            catch (Exception err)
            {
                err.Message.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Lists only active price books of the requested kind, most recently modified first.
        /// Unlike the list methods above, a failure returns the rows read so far, not null, with
        /// the exception text in strErrorMsg.
        /// </summary>
        public List<IdNamePair> GetPriceBookNames(int iCompanyId, PriceBookType ePricebook, ref string strErrorMsg)
        {
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);

            List<IdNamePair> oListIdNamePair = new List<IdNamePair>();
            string strSQL = string.Empty;

            try
            {
                // Any value of ePricebook other than Buying reads the selling header table.
                string strTableName = ePricebook == PriceBookType.Buying ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader";
                strSQL = string.Format("select iPriceBookId,sPriceBookName from {0} With (ReadUncommitted) where bActive=1 order by iModifiedDate desc", strTableName);

                IdNamePair objIdNamePair = new IdNamePair();
                IDataReader dReader = m_objDB.ExecuteReader(CommandType.Text, strSQL);
                while (dReader.Read())
                {
                    objIdNamePair = new IdNamePair();
                    objIdNamePair.ID = Convert.ToInt32(dReader["iPriceBookId"].ToString());
                    objIdNamePair.Name = dReader["sPriceBookName"].ToString();
                    oListIdNamePair.Add(objIdNamePair);
                }
                dReader.Close();
                dReader.Dispose();
                return oListIdNamePair;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
                return oListIdNamePair;
            }
        }

        /// <summary>
        /// Returns one page of price-book detail lines whose product name or code matches the
        /// search text, joined to product, unit, default unit and account or sub-ledger names. A
        /// failure returns the rows gathered so far and sets strErrorMsg to the exception message;
        /// a null strSearchText fails at Contains and returns an empty list.
        /// </summary>
        public List<ProductRateInPriceBook> GetProductRatesInPriceBook(int iCompanyId, int iPricebookId, PriceBookType ePriceBookType, int iPageNo, int iRecordsPerPage, string strSearchText, SearchBy eSearchBy, ref string strErrorMsg)
        {
            ProductRateInPriceBook objProdRateInPriceBook = new ProductRateInPriceBook() { lstUnitWiseRate = null };
            List<ProductRateInPriceBook> lstReturnValue = new List<ProductRateInPriceBook>();

            try
            {
                Database objDB = DatabaseWrapper.GetDatabase(iCompanyId);

                string tagMasterName = string.Empty;
                string tagMasterNameQuery = string.Empty;
                string strFromTags = "";
                string strTagColumns = "0 TagId, '' TagName, '' TagCode";
                // The preference with category 0 and field 4 holds the master type of the tag used
                // on price-book lines; if it is missing or 0, lines are not joined to any tag
                // table.
                string preferencequery = string.Format("select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}",
                                                       FConvert.GetYearId(iCompanyId), 0, 4);
                object statevalue = objDB.ExecuteScalar(CommandType.Text, preferencequery);
                int istateval = statevalue != null ? Convert.ToInt32(statevalue) : Convert.ToInt32(0);
                if (istateval > 0)
                {
                    // This name uses the 'm' prefix, a table, where GetProductRate builds a 'vm'
                    // view name from the same definition.
                    tagMasterNameQuery = string.Format("Select 'm'+sModule+'_'+sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}", istateval);
                    tagMasterName = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, tagMasterNameQuery));
                    // The INNER JOIN keeps only lines whose tag has iStatus other than 5, and the
                    // constant tag columns are replaced with the tag's ID, name and code.
                    strFromTags = string.Format("INNER JOIN {0} I ON I.iMasterId = Det.iTagId AND I.iStatus <> 5", tagMasterName);
                    strTagColumns = "I.iMasterId TagId, I.sName TagName,I.sCode TagCode";
                }

                // A '*' anywhere turns every '*' into the SQL wildcard '%', giving a pattern such
                // as 'ab*c' to 'ab%c'. Otherwise '%' is appended, making a prefix search: 'abc'
                // becomes 'abc%'.
                if (strSearchText.Contains("*"))
                    strSearchText = strSearchText.Replace("*", "%");
                else
                    strSearchText += "%";
                // Buying books read buying details, the default purchase unit and iVendorTagId;
                // selling books read selling details, the default sales unit and iAccountId.
                string strTableName = ePriceBookType == PriceBookType.Buying ? "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails";
                string strUnitRow = ePriceBookType == PriceBookType.Buying ? "mu.iDefaultPurchaseUnit" : "mu.iDefaultSalesUnit";
                string strTagColumn = ePriceBookType == PriceBookType.Buying ? "iVendorTagId" : "iAccountId";
                // The column chosen above is joined to mCore_SubLedger when the company has the
                // sub-ledger flag, and to mCore_Account otherwise.
                string strTagTable = IsSubLedger(iCompanyId, objDB) ? "mCore_SubLedger" : "mCore_Account";
                // Paging is by ROW_NUMBER over iSequenceNumber: rows after (iPageNo - 1) *
                // iRecordsPerPage, taking iRecordsPerPage. For page 2 of 10 this starts at RowNo
                // 11.
                preferencequery = string.Format(@"
                        select top {4} * from (
                        select ROW_NUMBER()  over (order by Det.iSequenceNumber) RowNo, Det.iSequenceNumber, P.iMasterId ProductId,  P.sName ProductName, P.sCode ProductCode,U.iMasterId UnitId, U.sName UnitName, 
                        Det.fVal0 Rate, A.iMasterId AccountId, A.sName AccountName,A.sCode AccountCode, {10}, {7} DefaultSalesUnitId
                        from {6} Det
                        inner join mCore_Product P on P.iMasterId = Det.iProductId
                        inner join mCore_Units U on U.iMasterId = Det.iUnit
                        inner join muCore_Product_Units mu on mu.iMasterId = Det.iProductId
                        inner join {9} A on A.iMasterId = Det.{8}
                        {2}
                        where Det.bMarkDeleted =0 and iPriceBookId ={0}  and LOWER({5}) like {1}) A 
                        where A.RowNo>{3}",
                                                        iPricebookId,
                                                        "@SearchText",
                                                        strFromTags,
                                                        (iPageNo - 1) * iRecordsPerPage,
                                                        iRecordsPerPage,
                                                        eSearchBy == SearchBy.ProductName ? "P.sName" : "P.sCode",
                                                        strTableName,
                                                        strUnitRow,
                                                        strTagColumn,
                                                        strTagTable,
                                                        strTagColumns
                                                        );
                DbCommand dbCommand = objDB.GetSqlStringCommand(preferencequery);
                // The search text is passed as a parameter and lowercased to match the LOWER()
                // applied to the product column, which makes the match case-insensitive.
                objDB.AddInParameter(dbCommand, "@SearchText", DbType.String, strSearchText.ToLower());
                IDataReader iDataReader = objDB.ExecuteReader(dbCommand);
                while (iDataReader.Read())
                {
                    objProdRateInPriceBook = new ProductRateInPriceBook();
                    objProdRateInPriceBook.PriceBookId = iPricebookId;
                    objProdRateInPriceBook.ProductId = Convert.ToInt32(iDataReader["ProductId"]);
                    objProdRateInPriceBook.ProductCode = iDataReader["ProductCode"].ToString();
                    objProdRateInPriceBook.ProductName = iDataReader["ProductName"].ToString();
                    // For buying books this column carries the default purchase unit, because the
                    // query aliases whichever unit column was chosen as DefaultSalesUnitId.
                    objProdRateInPriceBook.DefaultSalesUnitId = Convert.ToInt32(iDataReader["DefaultSalesUnitId"].ToString());
                    // The detail line's iSequenceNumber becomes PriceBookDetailedId, the key that
                    // GetProductValues later takes as iPricebookDtlId.
                    objProdRateInPriceBook.PriceBookDetailedId = Convert.ToInt32(iDataReader["iSequenceNumber"]);
                    objProdRateInPriceBook.Rate = Convert.ToDecimal(iDataReader["Rate"]);
                    objProdRateInPriceBook.UnitId = Convert.ToInt32(iDataReader["UnitId"]);
                    objProdRateInPriceBook.UnitName = iDataReader["UnitName"].ToString();
                    objProdRateInPriceBook.AccountId = Convert.ToInt32(iDataReader["AccountId"]);
                    objProdRateInPriceBook.AccountName = iDataReader["AccountName"].ToString();
                    objProdRateInPriceBook.AccountCode = iDataReader["AccountCode"].ToString();
                    objProdRateInPriceBook.TagId = Convert.ToInt32(iDataReader["TagId"]);
                    objProdRateInPriceBook.TagName = iDataReader["TagName"].ToString();
                    objProdRateInPriceBook.TagCode = iDataReader["TagCode"].ToString();
                    lstReturnValue.Add(objProdRateInPriceBook);
                }
                iDataReader.Close();
                return lstReturnValue;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return lstReturnValue;
            }
        }

        /// <summary>
        /// Loads the fourteen value columns, fVal0 to fVal13, of one detail line, found by price
        /// book and sequence number. If no row matches, the result keeps its default values, with
        /// PriceBookId unset; on failure it is null and strErrorMsg holds the message.
        /// </summary>
        public ProductValues GetProductValues(int iCompanyId, int iPriceBookId, int iPricebookDtlId, PriceBookType ePriceBookType, ref string strErrorMsg)
        {
            ProductValues objProductValues = new ProductValues();
            try
            {
                string strTableName = ePriceBookType == PriceBookType.Buying ? "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails";
                Database objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                string strQuery = string.Format(@"select  iSequenceNumber, iPriceBookId, iProductId ProductId, fVal0, fVal1, fVal2, fVal3, fVal4, fVal5, fVal6, fVal7, fVal8, fVal9, fVal10, 
                fVal11, fVal12, fVal13 from {0} where iPriceBookId = {1} and iSequenceNumber = {2}", strTableName, iPriceBookId, iPricebookDtlId);
                IDataReader iDataReader = objDB.ExecuteReader(CommandType.Text, strQuery);
                // Each matching row overwrites every field, so if several rows match, the last one
                // read wins.
                while (iDataReader.Read())
                {
                    objProductValues.PriceBookId = iPriceBookId;
                    objProductValues.ProductId = Convert.ToInt32(iDataReader["ProductId"]);
                    // Convert.ToDecimal throws on a NULL column, so one NULL value sends the whole
                    // call to the catch block and a null result.
                    objProductValues.Val0 = Convert.ToDecimal(iDataReader["fVal0"]);
                    objProductValues.Val1 = Convert.ToDecimal(iDataReader["fVal1"]);
                    objProductValues.Val2 = Convert.ToDecimal(iDataReader["fVal2"]);
                    objProductValues.Val3 = Convert.ToDecimal(iDataReader["fVal3"]);
                    objProductValues.Val4 = Convert.ToDecimal(iDataReader["fVal4"]);
                    objProductValues.Val5 = Convert.ToDecimal(iDataReader["fVal5"]);
                    objProductValues.Val6 = Convert.ToDecimal(iDataReader["fVal6"]);
                    objProductValues.Val7 = Convert.ToDecimal(iDataReader["fVal7"]);
                    objProductValues.Val8 = Convert.ToDecimal(iDataReader["fVal8"]);
                    objProductValues.Val9 = Convert.ToDecimal(iDataReader["fVal9"]);
                    objProductValues.Val10 = Convert.ToDecimal(iDataReader["fVal10"]);
                    objProductValues.Val11 = Convert.ToDecimal(iDataReader["fVal11"]);
                    objProductValues.Val12 = Convert.ToDecimal(iDataReader["fVal12"]);
                    objProductValues.Val13 = Convert.ToDecimal(iDataReader["fVal13"]);

                }
                iDataReader.Close();
                return objProductValues;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Builds display labels for the fourteen price-book values, with index n naming Val n.
        /// Entry 0 is always 'Val 0', followed by labels from preference text category 16, fields 7
        /// and up.
        /// </summary>
        public List<string> GetProductValueNames(int iCompanyId, PriceBookType ePbType, ref string strErrorMsg)
        {
            List<string> values = new List<string>();
            try
            {
                Database objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                string strQuery = string.Format(@"select sValue  from cCore_PreferenceText_{0} where iCategory = {1} and iFieldId >= 7", FConvert.GetYearId(iCompanyId), 16);
                IDataReader dReader = objDB.ExecuteReader(CommandType.Text, strQuery);
                // Rows are counted from 1 and alternate between the two kinds. Selling takes the
                // odd-numbered rows and buying the even ones: for rows A, B, C, D, selling gets
                // Val 0, A, C and buying gets Val 0, B, D.
                int i = 1;
                values.Add("Val 0");
                while (dReader.Read())
                {
                    if (ePbType == PriceBookType.Selling)
                    {
                        if (i % 2 != 0)
                        {
                            values.Add(dReader["sValue"].ToString());
                        }
                    }
                    else
                    {
                        if (i % 2 == 0)
                        {
                            values.Add(dReader["sValue"].ToString());
                        }
                    }
                    i++;
                }
                // A blank label, including a NULL sValue, which ToString turns into an empty
                // string, is replaced by its position, so an empty third entry becomes 'Val 2'.
                for (int l = 0; l < values.Count; l++)
                {
                    if (values[l] == string.Empty)
                    {
                        values[l] = "Val " + l;
                    }
                }
                // When no preference row was added, the list is filled out to 'Val 0' through 'Val
                // 13', fourteen labels in all, one for each fVal column.
                if (values.Count == 1)
                {
                    for (int j = 1; j < 14; j++)
                    {
                        values.Add("Val " + j);
                    }
                }
                dReader.Close();
                return values;
            }
            catch (Exception ex)
            {
                // On failure the labels collected so far are returned, so the list can hold fewer
                // than fourteen entries.
                strErrorMsg = ex.Message;
                return values;
            }
        }
    }
}
