/*
 * Reads and writes the product-to-test mappings kept in mQC_ProductTestMapping, using the database
 * that DatabaseWrapper returns for the given company id. The loaders build SQL text with the ids
 * formatted into it and run it through the Enterprise Library Database. They copy each reader row,
 * by column position, into QCMapTestToProduct or QCProductsTestData objects.
 * SaveMapTestToProductMultiple splits a list by product and passes each part to
 * SaveMapTestToProduct, which updates rows that already have a mapping id and inserts the others
 * inside one transaction. CheckMappingProductUsedorNot counts the requisition rows that use a
 * mapping's product and test, and DeleteQCMapProduct removes one mapping by its id.
 */
namespace Focus.QC.BL
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using Focus.QC.DataStructs;
    using System.Linq;
    using Focus.Common.DataStructs;
    using Focus.DatabaseFactory;
    using Microsoft.Practices.EnterpriseLibrary.Data;

    /// <summary>
    /// Class for Quality Control 
    /// </summary>
    public partial class QualityControlBL
    {
        /// <summary>
        /// Method to Load tests based on QC Tag
        /// </summary>
        /// <param name="iSeriesTagValue">Tag Id</param>
        /// <param name="iCompanyId">Company Id</param>
        /// <returns>List of tests</returns>
        public List<int> LoadTestsBasedOnQCTag(int iSeriesTagValue, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);

            DbCommand dbCmd = null;

            List<int> lstQcTests = new List<int>();

            string strQuery = "";
            try
            {
                // The union all gathers header ids from two places: the header's own series tag
                // and the tagwise detail rows. Distinct then removes repeats, so a test that
                // matches both ways is listed once. For example, header 5 with iSeriesTag 7 and
                // also a detail row for tag 7 yields a single 5 for tag 7.
                strQuery = string.Format("select distinct iTestDefHeaderId from (\r\n                select iTestDefHeaderId iTestDefHeaderId from mQC_TestDefinitionHeader where iSeriesTag={0}\r\n                union all\r\n                select iTestDefHeaderId iTestDefHeaderId from mQC_TestDefHeaderTagwiseDetails where iTagValue={0}\r\n                ) A", iSeriesTagValue);

                dbCmd = db.GetSqlStringCommand(strQuery);

                // A timeout of zero lets the query run with no time limit.
                dbCmd.CommandTimeout = 0;

                IDataReader dr = db.ExecuteReader(dbCmd);

                while (dr.Read())
                {
                    // Column 0 is the only column the query returns, the distinct header id.
                    lstQcTests.Add(Convert.ToInt32(dr[0]));
                }

                dr.Close();
            }
            catch (Exception)
            {
                // Any exception returns the ids read before it, which may be none, so an error
                // looks the same to the caller as a short or empty result.
                return lstQcTests;
            }

            return lstQcTests;
        }

        /// <summary>
        /// Method to Load products based on test
        /// </summary>
        /// <param name="id">Test Header Id or Product Id</param>
        /// <param name="iCompanyId">Company Id</param>
        /// <param name="bForProduct">To decide loading products based on test or loading tests based on product</param>
        /// <returns>List of products</returns>
        public List<QCMapTestToProduct> LoadExistingProductsOnTestSelection(int id, int iCompanyId, bool bForProduct = false)
        {
            List<QCMapTestToProduct> lstTestProductMap = new List<QCMapTestToProduct>();
            string sQuery = string.Empty;

            // bForProduct only chooses the filter column: false filters by test header id and true
            // by product id. Both queries return the same five columns, so one read loop serves
            // both.
            if (!bForProduct)
            {
                // isnull turns a missing sequence into 0, so Convert.ToInt32 at column 4 always
                // receives a number.
                sQuery = string.Format("Select iMappingId,iTestDefHeaderId,iProductId,bMandatory,isnull(iSequence,0) iSequence from mQC_ProductTestMapping where iTestDefHeaderId = {0}", id);
            }
            else
            {
                sQuery = string.Format("Select iMappingId,iTestDefHeaderId,iProductId,bMandatory,isnull(iSequence,0) iSequence  from mQC_ProductTestMapping where iProductId = {0}", id);
            }

            Database dbObject = DatabaseWrapper.GetDatabase(iCompanyId);

            IDataReader idr = dbObject.ExecuteReader(CommandType.Text, sQuery);

            while (idr.Read())
            {
                QCMapTestToProduct objQCMapTestToProduct = new QCMapTestToProduct();
                // Rows that already exist are loaded unselected, while LoadGroupProducts marks its
                // rows selected.
                objQCMapTestToProduct.Select = false;
                objQCMapTestToProduct.MappingId = Convert.ToInt32(idr[0]);
                objQCMapTestToProduct.TestDefHeaderId = Convert.ToInt32(idr[1]);
                objQCMapTestToProduct.ProductId = Convert.ToInt32(idr[2]);
                objQCMapTestToProduct.IsMandatory = Convert.ToBoolean(idr[3]);
                objQCMapTestToProduct.iSequence = Convert.ToInt32(idr[4]);
                lstTestProductMap.Add(objQCMapTestToProduct);
            }

            idr.Close();

            return lstTestProductMap;
        }

        /// <summary>
        /// Method to load all products for the corresponding product group
        /// </summary>
        /// <param name="iProductGroupId">Product Group Id</param>
        /// <param name="iCompanyId">Company Id</param>
        /// <param name="bFromProductMap">Flag to decide final query</param>
        /// <returns>List of Products</returns>
        public List<QCMapTestToProduct> LoadGroupProducts(int iProductGroupId, int iCompanyId, bool bFromProductMap = false)
        {
            List<QCMapTestToProduct> lstTestProductMap = new List<QCMapTestToProduct>();
            string sQuery = string.Empty;

            if (!bFromProductMap)
            {
                // Returns the non-group products (bGroup = 0) whose parent is the given group and
                // whose iTreeId is 0. Mapping id, test id and mandatory are all returned as 0, so
                // each row comes back as an unsaved mapping, and SaveMapTestToProduct would insert
                // it because its MappingId is not above 0.
                sQuery = string.Format("select 0 iMappingId,0 iTestDefHeaderId,iMasterId iProductId,0 bMandatory from vmCore_Product where iParentId={0} And vmCore_Product.iTreeId = 0 and bGroup = 0", iProductGroupId);
            }
            else
            {
                // Same as the query above, but also leaves out any product that already appears in
                // a mapping for any test.
                sQuery = string.Format("select  0 iMappingId,0 iTestDefHeaderId,iMasterId iProductId,0 bMandatory from vmCore_Product \r\n                                            where iParentId = {0} And vmCore_Product.iTreeId = 0 and bGroup = 0\r\n                                            and iMasterId not in (select distinct iProductId  from mQC_ProductTestMapping)", iProductGroupId);
            }

            Database dbObject = DatabaseWrapper.GetDatabase(iCompanyId);
            IDataReader idr = dbObject.ExecuteReader(CommandType.Text, sQuery);

            while (idr.Read())
            {
                QCMapTestToProduct objQCMapTestToProduct = new QCMapTestToProduct();
                // These rows come back already selected.
                objQCMapTestToProduct.Select = true;
                objQCMapTestToProduct.MappingId = Convert.ToInt32(idr[0]);
                objQCMapTestToProduct.TestDefHeaderId = Convert.ToInt32(idr[1]);
                objQCMapTestToProduct.ProductId = Convert.ToInt32(idr[2]);
                objQCMapTestToProduct.IsMandatory = Convert.ToBoolean(idr[3]);
                // The query has no sequence column, so iSequence keeps whatever value a new
                // QCMapTestToProduct starts with.
                lstTestProductMap.Add(objQCMapTestToProduct);
            }

            idr.Close();

            return lstTestProductMap;
        }

        /// <summary>
        /// Method to Load Products Test Data
        /// </summary>
        /// <param name="iCompanyId">Company Id</param>
        /// <returns>List of Products Test Details</returns>
        public List<QCProductsTestData> LoadProductsTestData(int iCompanyId)
        {
            List<QCProductsTestData> lstQCProductsTestData = new List<QCProductsTestData>();

            // For each product, the inner FOR XML PATH('') query joins the sDocNo of every mapped
            // test header as ",A,B", and STUFF removes the first character, which is the leading
            // comma, leaving "A,B". A product with no mappings gets a null list, and the outer
            // where drops it, so only mapped products are returned.
            string sQry = string.Format(@"select iMasterId,sName,sCode,sDocList  from (
                                            SELECT t2.iMasterId, t2.sName, t2.sCode, STUFF((SELECT ',' + CAST(t3.sDocNo AS varchar) FROM mQC_ProductTestMapping t1
                                            inner join mQC_TestDefinitionHeader t3 on t3.iTestDefHeaderId = t1.iTestDefHeaderId
                                            where t2.iMasterId = t1.iProductId FOR XML PATH('')), 1, 1, '') AS sDocList
                                            FROM mCore_Product t2
                                            GROUP BY t2.iMasterId,t2.sName,t2.sCode) a where a.sDocList is not null");

            IDataReader idr = DatabaseWrapper.GetDatabase(iCompanyId).ExecuteReader(CommandType.Text, sQry);

            while (idr.Read())
            {
                QCProductsTestData objQCProductsTestData = new QCProductsTestData();

                objQCProductsTestData.ProductId = Convert.ToInt32(idr[0]);
                objQCProductsTestData.sProductName = Convert.ToString(idr[1]);
                objQCProductsTestData.sProductCode = Convert.ToString(idr[2]);
                // sTestNames receives the comma-joined document numbers of the mapped tests.
                objQCProductsTestData.sTestNames = Convert.ToString(idr[3]);
                lstQCProductsTestData.Add(objQCProductsTestData);
            }

            idr.Close();

            return lstQCProductsTestData;
        }

        /// <summary>
        /// Method to Multiple Map Tests To Product
        /// </summary>
        /// <param name="lstQCMapTestToProduct">List of mapping details</param>
        /// <param name="iCompanyId">company Id</param>
        /// <returns>success or failure</returns>
        public bool SaveMapTestToProductMultiple(List<QCMapTestToProduct> lstQCMapTestToProduct, int iCompanyId)
        {
            bool isSuccess = false;
            // Each distinct product gets its own call, and so its own transaction. A failure for
            // one product rolls back only that product's rows. For example, rows for products 3, 3
            // and 8 become the groups {3, 3} and {8}, which means two calls.
            int[] arrProducts = lstQCMapTestToProduct.Select(p => p.ProductId).Distinct().ToArray();

            if (arrProducts != null && arrProducts.Length > 0)
            {
                isSuccess = true;
                for (int iProduct = 0; iProduct < arrProducts.Length; iProduct++)
                {
                    // ToList runs the filter at once, while iProduct still refers to this product.
                    List<QCMapTestToProduct> lstQCMapTestToProductFormapping = lstQCMapTestToProduct.Where(p => p.ProductId == arrProducts[iProduct]).ToList();

                    // Every group is still attempted, because the save runs before the result so
                    // far is looked at; true means every product saved, and an empty list returns
                    // false.
                    isSuccess = SaveMapTestToProduct(lstQCMapTestToProductFormapping, iCompanyId) && isSuccess;
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Method to Save Map Tests To Product
        /// </summary>
        /// <param name="lstQCMapTestToProduct">List of mapping details</param>
        /// <param name="iCompanyId">company Id</param>
        /// <returns>success or failure</returns>
        public bool SaveMapTestToProduct(List<QCMapTestToProduct> lstQCMapTestToProduct, int iCompanyId)
        {
            // The transaction is declared outside the try so that the catch can roll it back.
            DbTransaction tnx = null;
            DbConnection con = null;
            String strQuery;
            DbCommand dbCommand = null;
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);

            using (con = db.CreateConnection())
            {
                try
                {
                    con.Open();
                    // Every statement below runs under this transaction, so the rows in the list
                    // are either all written or none of them are.
                    tnx = con.BeginTransaction(IsolationLevel.ReadUncommitted);

                    #region Insert data
                    strQuery = string.Empty;

                    for (int i = 0; i < lstQCMapTestToProduct.Count; i++)
                    {
                        // A MappingId above zero marks an existing row, which is updated by that
                        // id. Zero or a negative id leads to an insert that leaves iMappingId out.
                        // IsMandatory is written as 1 or 0.
                        if (lstQCMapTestToProduct[i].MappingId > 0)
                        {
                            strQuery = string.Format("Update mQC_ProductTestMapping\tSet iTestDefHeaderId = {0},iProductId={1},bMandatory ={2},iSequence={3} where iMappingId = {4}",
                                                     lstQCMapTestToProduct[i].TestDefHeaderId, lstQCMapTestToProduct[i].ProductId, (lstQCMapTestToProduct[i].IsMandatory ? 1 : 0), lstQCMapTestToProduct[i].iSequence, lstQCMapTestToProduct[i].MappingId);
                        }
                        else
                        {
                            strQuery = string.Format("insert into mQC_ProductTestMapping (iTestDefHeaderId,iProductId,bMandatory,iSequence) values ({0},{1},{2},{3})",
                                                     lstQCMapTestToProduct[i].TestDefHeaderId, lstQCMapTestToProduct[i].ProductId, (lstQCMapTestToProduct[i].IsMandatory ? 1 : 0), lstQCMapTestToProduct[i].iSequence);
                        }

                        // Each row gets its own command, so after the loop dbCommand holds only
                        // the last one, which is the one the finally block checks.
                        dbCommand = db.GetSqlStringCommand(strQuery);
                        dbCommand.CommandTimeout = 0;
                        db.ExecuteNonQuery(dbCommand, tnx);
                    }
                    #endregion

                    // The commit is reached only after the statement for every row has succeeded.
                    tnx.Commit();
                }
                catch (Exception)
                {
                    // tnx is still null if Open or BeginTransaction failed, and then there is
                    // nothing to roll back. Returning here still runs the finally block and
                    // disposes the connection through using.
                    if (tnx != null)
                        tnx.Rollback();
                    return false;
                }
                finally
                {
                    // The connection is closed here before using disposes it.
                    if (con.State == ConnectionState.Open)
                        con.Close();
                    if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == ConnectionState.Open)
                        dbCommand.Connection.Close();
                }
            }

            // Reached only after a commit, so true means every row in the list was written.
            return true;
        }

        /// <summary>
        /// Method to Delete Map To Products
        /// </summary>
        /// <param name="iMapId">Mapping Id</param>
        /// <param name="iCompanyId">Company Id</param>
        /// <returns>Success or failure</returns>
        public bool DeleteQCMapProduct(int iMapId, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);

            DbCommand dbCmd = null;

            string strQuery = "";
            try
            {
                // A mapping id with no matching row deletes nothing and still returns true,
                // because the number of affected rows is never checked.
                strQuery = string.Format("delete from mQC_ProductTestMapping where iMappingId={0}", iMapId);

                dbCmd = db.GetSqlStringCommand(strQuery);

                dbCmd.CommandTimeout = 0;

                db.ExecuteNonQuery(dbCmd);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Method to Check QC Maping Details is already used or not
        /// </summary>
        /// <param name="iMapId">Mapping Id</param>
        /// <param name="iCompanyId">company Id</param>
        /// <returns>Success or Failure</returns>
        public bool CheckMappingProductUsedorNot(int iMapId, int iCompanyId)
        {
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);

                DbCommand dbCmd = null;

                // The batch first copies the mapping's product and test header into variables that
                // start at 0, so an unknown mapping id leaves both at 0. It then counts
                // requisition body rows, joined to their headers, that match both values. Every
                // requisition table name has the suffix from FConvert.GetSuffix for this company
                // appended to it.
                string sQry = string.Format(string.Format(@"declare @iProduct int = 0,@iTestHeaderId int = 0;
                                                select @iProduct = iProductId,@iTestHeaderId = iTestDefHeaderId from mQC_ProductTestMapping where iMappingId = {0}
                                                select count(*) from tQC_RequisitionHeader{1}
                                                inner join tQC_RequisitionBody{2} on tQC_RequisitionBody{3}.iReqHeaderId = tQC_RequisitionHeader{4}.iReqHeaderId
                                                where iProductId = @iProduct and iTestDefHeaderId = @iTestHeaderId", iMapId, FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId)));

                dbCmd = db.GetSqlStringCommand(sQry);

                dbCmd.CommandTimeout = 0;

                // A count above zero returns true, meaning some requisition already uses this
                // product and test pair. A count of zero returns false.
                return Convert.ToInt32(db.ExecuteScalar(dbCmd)) > 0 ? true : false;
            }
            catch (Exception ex)
            {
               // The error is written to the log named by strLogFile. The method then returns
               // false, the same answer it gives for an unused mapping.
               FConvert.LogFile(ex.Message, strLogFile);
                return false;
            }
        }

        /// <summary>
        /// Method to Get Max No for Sample Check
        /// </summary>
        /// <param name="strVoucherNo">Voucher No</param>
        /// <param name="iCompanyId">Company Id</param>
        /// <returns>Doc No</returns>
        public string GetMaxNoForSampleCheck(string strVoucherNo, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);

            DbCommand dbCmd = null;

            try
            {
                string strTableName = string.Empty;

                // An empty voucher number is replaced with "1". A null one is not equal to
                // string.Empty, so it passes through unchanged.
                if (strVoucherNo == string.Empty)
                {
                    strVoucherNo = "1";
                }

                // The testing header table name is formed from the company's suffix.
                // GetNextOrderNo then builds the query text from that table, the voucher number
                // and the columns "iTestHeaderId,sDocNo".
                strTableName = string.Format("tQC_TestingHeader{0}", GetSuffix(iCompanyId));
                string sQry = GetNextOrderNo(strTableName, strVoucherNo, "iTestHeaderId,sDocNo");

                dbCmd = db.GetSqlStringCommand(sQry);

                dbCmd.CommandTimeout = 0;

                // A null or DBNull scalar converts to an empty string, while an exception returns
                // null, so the caller can tell the two cases apart.
                return Convert.ToString(db.ExecuteScalar(dbCmd));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
