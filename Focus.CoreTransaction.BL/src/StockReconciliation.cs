/*
 * Compares counted stock with the balances recorded in posted transactions and posts the
 * differences as a stock voucher. Each read method picks its SQL by batch/bin mode (MultipleBatch,
 * MultipleBin, BatchWithBin, otherwise current balance) and runs it on the company database in
 * m_objDB. It maps the rows to StockDetails or StockReconciliationDetails, priced through
 * Transactions.GetStock and PriceBook.GetRates. The voucher methods match a count voucher against
 * the system balance by product, tag, bin and batch, and report physical minus system.
 * PostStockReconciliation validates the rows, builds the transaction with FillHeaderDetails,
 * FillBodyDetails and GetUnitConversionValue, posts it, and retries once as suspended.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Focus.CoreTransaction.DataStructs;
using Focus.Transactions.DataStructs;

using Focus.Common.DataStructs;
using Focus.Common.BL;

using Focus.Masters.DataStructs;


using Focus.Masters.BL;

using Focus.RD.DataStructs;
using Focus.RD.BL;
using Focus.CoreMasters.BL;
using Focus.CoreMasters.DataStructs;

using Focus.Transactions.BL;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Common;
using Focus.DatabaseFactory;


namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// Callers set m_objCalType, m_eActionSource, m_iLogId and, before posting, bInfPresent. The
    /// database fields below are shared by all methods and reassigned on each public call, so two
    /// calls running at once on one instance would overwrite each other's database and connection.
    /// </summary>
    public class StockReconciliation : IStockReconciliation
    {
        /// <summary>
        /// Calendar type used for every Date.GetToday call, for batch dates built in
        /// FillBodyDetails and for every audit update. It decides which integer date the "iDate
        /// &lt;= today" filters compare against, so it must be set before any read or post.
        /// </summary>
        public CalendarType m_objCalType;
        /// <summary>
        /// Company database, replaced at the start of each public method by
        /// DatabaseWrapper.GetDatabase. Private helpers such as GetInvTagTableName, and the
        /// GetStock calls that receive it, run against whatever this field holds at that moment.
        /// </summary>
        Database m_objDB;
        /// <summary>
        /// Opened near the start of most public methods and closed at their end. None of the
        /// queries in this class is given this connection; they all go through m_objDB calls.
        /// </summary>
        DbConnection m_Connection;

        /// <summary>
        /// Copied onto the Transactions object just before PostVoucher in PostStockReconciliation.
        /// Nothing else in this class reads it.
        /// </summary>
        public bool bInfPresent;        

        /// <summary>
        /// Written as the Source of every SecurityLog that this class creates.
        /// </summary>
        public ActionSource m_eActionSource;
        /// <summary>
        /// Written as the LogId of every SecurityLog here, and also passed to PostVoucher when
        /// posting.
        /// </summary>
        public int m_iLogId;

        /// <summary>
        /// Returns the name of the master table behind a master type id. It is built in SQL as 'm'
        /// + module + '_' + master name from cCore_MasterDef, and the callers splice it into a JOIN
        /// under the alias InvTag. If no row matches, ExecuteScalar yields null, which
        /// Convert.ToString turns into an empty string. Any exception also returns an empty string.
        /// The company comes from objDb; iCompId is not used.
        /// </summary>
        private string GetInvTagTableName(ref Database objDb, int iInvTag, int iCompId)
        {
            try
            {
                DbCommand dbCmd;
                string strSql = string.Format("Select 'm'+sModule+'_'+sMasterName from cCore_MasterDef where iMasterTypeId= {0}", iInvTag);

                dbCmd = objDb.GetSqlStringCommand(strSql);

                return Convert.ToString(objDb.ExecuteScalar(dbCmd));
            }
            catch (Exception Ex)
            {
                Ex.ToString();
                // The exception text is built and dropped, so the caller sees only an empty name.
                return string.Empty;

            }
        }

        /// <summary>
        /// Builds a quoted list of values for an IN clause
        /// </summary>
        /// <param name="lstValues"></param>
        /// <returns></returns>
        private static string GetSqlInList(List<string> lstValues)
        {
            // Doubles every single quote and wraps each value in quotes, joined by commas: ["A1",
            // "6' pipe"] becomes 'A1','6'' pipe'. A null entry becomes '' because string.Join
            // writes null as empty. An empty list gives just '', which matches only empty names or
            // codes. The list itself must not be null, since Select is called on it.
            return "'" + string.Join("','", lstValues.Select(p => p == null ? null : p.Replace("'", "''"))) + "'";
        }

        /// <summary>
        /// Get Stock Details
        /// </summary>
        /// <param name="strFilterQuery"></param>
        /// <param name="strProdFilter"></param>
        /// <param name="arrProdDet"></param>
        /// <param name="iCompId"></param>
        /// <param name="iUserId"></param>
        /// <param name="BBType"></param>
        /// <param name="bIsProduct"></param>
        /// <param name="lstSheetProducts"></param>
        /// <param name="bIsWareHouse"></param>
        /// <param name="lstSheetWarehouses"></param>
        /// <param name="iErrorNo"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public StockDetails[] GetStockDetails(string strFilterQuery, string strProdFilter, ref StockDetails[] arrProdDet,
            int iCompId, int iUserId, BatchBinType BBType, bool bIsProduct, List<string> lstSheetProducts,
            bool bIsWareHouse, List<string> lstSheetWarehouses, ref int iErrorNo, ref string strErrorMsg,
            bool bShowBothSheetAndFocusItems = false)
        {

            // Opens an audit entry as a Log action before any work. The finally block later
            // updates the same entry to Success.
            SecurityLog objlog = new SecurityLog();
            objlog.ModuleId = MenuTypes.Stock;
            objlog.ScreenId = (int)StockSubScreens.StockReconciliation;
            objlog.RecordId = 0;
            objlog.Source = this.m_eActionSource;
            objlog.LogId = m_iLogId;
            objlog.ActionType = AuditActionType.Log;
            objlog.ActionId = LogActions.GetStockDetails;

            Utilities objUtls = new Utilities();
            // The returned trail id is kept so the final UpdateLog changes this entry instead of
            // passing 0 again.
            Int32 iAuditTrailId = objUtls.UpdateLog(objlog, iCompId, 0, m_objCalType);



            // lstStockDet gathers the stock rows returned to the caller. lstProdDet only feeds
            // arrProdDet when strProdFilter is not null.
            List<StockDetails> lstStockDet = new List<StockDetails>();
            List<StockDetails> lstProdDet = new List<StockDetails>();

            try
            {
                // Create Database
                m_objDB = DatabaseWrapper.GetDatabase(iCompId);

                // The connection is opened here and closed at the end, but every query in this
                // method runs through m_objDB directly.
                m_Connection = m_objDB.CreateConnection();
                m_Connection.Open();

                // tags for finding the bins are configured or Not 
                string strBBSql = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};",
                    FConvert.GetYearId(iCompId), Convert.ToInt32(PreferenceCategories.Rounding), Convert.ToInt32(Tags.BatchBin));
                // The preference value names the master type that serves as the inventory tag for
                // stock. A missing row gives a null scalar, which converts to 0. Zero selects the
                // branches that emit empty InvTagCode and InvTagName columns and add no tag join.
                Int32 iBatchBinDetails = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strBBSql));

                string strSql = string.Empty;
                string strInvTagTableName = string.Empty;
                string strTagIdColumns = string.Empty;
                string strGroupTagColumns = string.Empty;

                List<string> strSelectedProducts = new List<string>();

                // If valid products are there in sheet then do the filter with sheet products
                Common.BL.COptionbase objOptBase = new Common.BL.COptionbase();


                // Resolves the sheet entries in place. An entry containing '^' is treated as a bar
                // code and overwritten with the product's name when bIsProduct is true, otherwise
                // with the product's code. The IN filters below then compare against resolved
                // values. Entries without '^' stay as typed, and a bar code with no match is left
                // unchanged.
                for (int iCount = 0; lstSheetProducts != null && iCount < lstSheetProducts.Count(); iCount++)
                {
                    if (lstSheetProducts[iCount].Contains('^'))
                    {
                        List<IdNamePair> objProductId = new List<IdNamePair>();
                        objProductId.Add(new IdNamePair { ID = 13, Tag = lstSheetProducts[iCount] });
                        IdNamePair[] objProducts = objOptBase.GetBarCodeProductId(objProductId.ToArray(), iCompId);

                        // Only the first product returned for the bar code is used. An empty
                        // result leaves the entry as it was.
                        if (objProducts.Length > 0)
                        {
                            if (bIsProduct)
                            {
                                // When matching by name, the name from the bar-code lookup is used
                                // directly.
                                lstSheetProducts[iCount] = objProducts[0].Name;
                            }
                            else
                            {
                                // The name is bound as a parameter, so quotes in it need no
                                // escaping. LIKE without % or _ in the value behaves as equality.
                                // If no product matches, the scalar is null and the entry becomes
                                // an empty string.
                                DbCommand dbProductCmd = m_objDB.GetSqlStringCommand("select sCode from mCore_Product where sName like @sName");
                                m_objDB.AddInParameter(dbProductCmd, "@sName", DbType.String, objProducts[0].Name);
                                lstSheetProducts[iCount] = Convert.ToString(m_objDB.ExecuteScalar(dbProductCmd));
                            }


                            strSelectedProducts.Add(lstSheetProducts[iCount]);
                        }

                    }

                }

                // Every mode rebuilds strFilterQuery from scratch, so whatever the caller passed
                // in that parameter is replaced. Each branch starts from "and iDate <= today",
                // with today taken in m_objCalType. Sheet, product and warehouse conditions are
                // appended after it.
                if (BBType == BatchBinType.MultipleBatch)
                {
                    // MultipleBatch sums base-unit quantities per product, tag, default unit and
                    // batch, over transaction lines that carry a positive batch id.
                    strFilterQuery = string.Format("and iDate <= {0}", new Date().GetToday(m_objCalType).Value);

                    // Sheet products narrow the query only when bShowBothSheetAndFocusItems is
                    // false. When it is true, every product with stock is read, so items missing
                    // from the sheet can be shown as well. bIsProduct matches on product name,
                    // otherwise on product code.
                    if (lstSheetProducts != null && lstSheetProducts.Count() > 0 && !bShowBothSheetAndFocusItems)
                    {
                        if (bIsProduct)
                        {
                            strFilterQuery = strFilterQuery + string.Format(" and vmCore_Product.sName in ({0})",
                                GetSqlInList(lstSheetProducts));
                        }
                        else
                        {
                            strFilterQuery = strFilterQuery + string.Format(" and vmCore_Product.sCode in ({0})",
                                GetSqlInList(lstSheetProducts));
                        }
                    }


                    // With a tag master configured, the join fragment is built to end in "Join",
                    // so it fits between the template's "JOIN" and "mCore_Units". The group-by
                    // fragment ends in a comma because it sits before the default-unit column.
                    // With no tag both are blank, and the template reads "JOIN mCore_Units".
                    if (iBatchBinDetails > 0)
                    {
                        strInvTagTableName = GetInvTagTableName(ref m_objDB, iBatchBinDetails, iCompId);
                        // For a table named mA_B and year id 3, the fragment becomes "mA_B InvTag
                        // ON InvTag.iMasterId = tCore_Data_3.iInvTag Join".
                        strInvTagTableName = strInvTagTableName + string.Format(" InvTag ON InvTag.iMasterId = tCore_Data_{0}.iInvTag Join",
                            FConvert.GetYearId(iCompId));
                        // These aliases are always produced, so the reader loop can read
                        // InvTagCode and InvTagName in every mode.
                        strTagIdColumns = " , InvTag.sCode As InvTagCode,InvTag.sName As InvTagName ";
                        strGroupTagColumns = "  InvTag.sCode ,InvTag.sName, ";

                        // Warehouse filters apply only when a tag is configured, because they
                        // refer to the InvTag alias, which exists only with that join.
                        // bIsWareHouse matches the tag master's name, otherwise its code.
                        if (lstSheetWarehouses != null && lstSheetWarehouses.Count() > 0)
                        {
                            if (bIsWareHouse)
                            {
                                strFilterQuery = strFilterQuery +
                                string.Format(" and InvTag.sName in ({0})", GetSqlInList(lstSheetWarehouses));
                            }
                            else
                            {
                                strFilterQuery = strFilterQuery +
                                string.Format(" and InvTag.sCode in ({0})", GetSqlInList(lstSheetWarehouses));
                            }
                        }

                    }
                    else
                    {
                        // Without a tag, the same two column names come back as empty strings, and
                        // nothing is added to the GROUP BY.
                        strTagIdColumns = " , '' As InvTagCode, '' As InvTagName ";
                        strGroupTagColumns = " ";
                    }

                    // Placeholders: {0} filter, {1} year suffix of the transaction tables, {2} tag
                    // join, {3} tag columns, {4} tag group-by columns. Lines must be unsuspended,
                    // stock-updating, not cancelled, with a positive batch id and an auth status
                    // below 2. Bin columns are constants, so the row shape matches the bin modes
                    // for the shared reader loop.
                    strSql = string.Format(@"SELECT  tCore_Indta_{1}.iProduct, tCore_Data_{1}.iInvTag,vmCore_Product.sName, vmCore_Product.sCode,
                                                        vmCore_Product.iDefaultBaseUnit Unit,mCore_Units.sName UnitName , tCore_Batch_{1}.sBatchNo, tCore_Batch_{1}.iBatchId, sum(tCore_Indta_{1}.fQuantityInBase) fQuantity, '' as BinCode, 0 as iBin  {3}
                                               FROM    tCore_Data_{1} JOIN  
	                                                    tCore_Indta_{1}  on tCore_Indta_{1}.iBodyId = tCore_Data_{1}.iBodyId 
                                                        join tCore_Header_{1}  on tCore_Header_{1}.iHeaderId = tCore_Data_{1}.iHeaderId And tCore_Header_{1}.bSuspended = 0                                                          
                                                        inner join vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{1}.iProduct and iTreeId = 0 inner join	 
	                                                    tCore_Batch_{1}   on tCore_Batch_{1}.iBodyId = tCore_Indta_{1}.iBodyId JOIN 
                                                        {2} 
                                                        mCore_Units On mCore_Units.iMasterId=vmCore_Product.iDefaultBaseUnit 
                                                        where vmCore_Product.iStatus <> 1 and bUpdateStocks =1 and bSuspendUpdateStocks = 0 and bSuspended=0 and bCancelled=0 and tCore_Batch_{1}.iBatchId > 0 {0}   and tCore_Data_0.iAuthStatus <2
                                               Group By tCore_Indta_{1}.iProduct, tCore_Data_{1}.iInvTag, vmCore_Product.sName, vmCore_Product.sCode,
                                                        {4}  vmCore_Product.iDefaultBaseUnit,mCore_Units.sName , tCore_Batch_{1}.sBatchNo, tCore_Batch_{1}.iBatchId ;"
                , strFilterQuery, FConvert.GetYearId(iCompId), strInvTagTableName, strTagIdColumns, strGroupTagColumns);

                }
                else if (BBType == BatchBinType.MultipleBin)
                {

                    // MultipleBin sums bin quantities per bin, product, tag and transaction unit.
                    // The filter prefix is rebuilt the same way as above, against mCore_Product.
                    strFilterQuery = string.Format("and iDate <= {0}", new Date().GetToday(m_objCalType).Value);

                    if (lstSheetProducts != null && lstSheetProducts.Count() > 0 && !bShowBothSheetAndFocusItems)
                    {
                        if (bIsProduct)
                        {
                            strFilterQuery = strFilterQuery
                        + string.Format(" and mCore_Product.sName in ({0})", GetSqlInList(lstSheetProducts));
                        }
                        else
                        {
                            strFilterQuery = strFilterQuery
                        + string.Format(" and mCore_Product.sCode in ({0})", GetSqlInList(lstSheetProducts));
                        }

                    }


                    // In this mode the tag join begins with "join" and stands alone before the
                    // units join. The group-by fragment starts with a comma because it comes last
                    // in the GROUP BY list.
                    if (iBatchBinDetails > 0)
                    {
                        strInvTagTableName = GetInvTagTableName(ref m_objDB, iBatchBinDetails, iCompId);
                        strInvTagTableName =
                            string.Format("join {1} InvTag ON InvTag.iMasterId = tCore_Data_{0}.iInvTag ", FConvert.GetYearId(iCompId), strInvTagTableName);
                        strTagIdColumns = " , InvTag.sCode As InvTagCode,InvTag.sName As InvTagName ";
                        strGroupTagColumns = "  , InvTag.sCode ,InvTag.sName ";


                        if (lstSheetWarehouses != null && lstSheetWarehouses.Count() > 0)
                        {
                            if (bIsWareHouse)
                            {
                                strFilterQuery = strFilterQuery
                                    + string.Format(" and InvTag.sName in ({0})", GetSqlInList(lstSheetWarehouses));
                            }
                            else
                            {
                                strFilterQuery = strFilterQuery
                                    + string.Format(" and InvTag.sCode in ({0})", GetSqlInList(lstSheetWarehouses));
                            }
                        }
                    }
                    else
                    {
                        strTagIdColumns = " , '' As InvTagCode, '' As InvTagName ";
                        strGroupTagColumns = " ";
                    }

                    // The grouped query is wrapped in a derived table so the outer WHERE can drop
                    // groups whose bin total is zero. Batch columns are constants here.
                    strSql = string.Format(@"
                    select * from (  Select  
                    tCore_Indta_{0}.iProduct,mCore_Product.sCode, mCore_Product.sName, tCore_Data_{0}.iInvTag,isnull(tCore_Indta_{0}.iUnit,0) Unit, mCore_Units.sName UnitName, Sum(tCore_Bins_{0}.fQuantity) fQuantity,
                    0 iBatchId,'' sBatchNo, tCore_Bins_{0}.iBin,mCore_Bins.sName BinName, mCore_Bins.sCode BinCode  {3}
                    From     tCore_Bins_{0}  
                    Join tCore_Data_{0}  on tCore_Data_{0}.iBodyId = tCore_Bins_{0}.iBodyId and tCore_Data_{0}.iAuthStatus=1 
                    Join tCore_Indta_{0}  on tCore_Indta_{0}.iBodyId = tCore_Bins_{0}.iBodyId 
                    join tCore_Header_{0}  on tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId And tCore_Header_{0}.bSuspended = 0 
                    Join mCore_Product ON mCore_Product.iMasterId = tCore_Indta_{0}.iProduct 
                    {2}
                    join mCore_Units on mCore_Units.iMasterId = tCore_Indta_{0}.iUnit
                    join mCore_Bins on mCore_Bins.iMasterId = tCore_Bins_{0}.iBin                    
                    where  mCore_Product.iStatus <> 1 and bUpdateStocks =1 and bSuspendUpdateStocks = 0 and bSuspended=0 and bCancelled=0  {1} and tCore_Data_0.iAuthStatus <2
                    Group by tCore_Bins_0.iBin, mCore_Bins.sName, mCore_Bins.sCode, tCore_Indta_0.iProduct,mCore_Product.sCode, mCore_Product.sName,tCore_Data_0.iInvTag, 
                     tCore_Indta_{0}.iUnit,mCore_Units.sName {4}  ) as aa where aa.fQuantity <> 0", FConvert.GetYearId(iCompId),
                            strFilterQuery, strInvTagTableName, strTagIdColumns, strGroupTagColumns);
                }
                else if (BBType == BatchBinType.BatchWithBin)
                {
                    // BatchWithBin sums bin quantities grouped also by batch and batch expiry
                    // date, over lines with a positive batch id.
                    strFilterQuery = string.Format("and iDate <= {0}", new Date().GetToday(m_objCalType).Value);

                    if (lstSheetProducts != null && lstSheetProducts.Count() > 0 && !bShowBothSheetAndFocusItems)
                    {
                        if (bIsProduct)
                        {
                            strFilterQuery = strFilterQuery +
                        string.Format(" and mCore_Product.sName in ({0})", GetSqlInList(lstSheetProducts));
                        }
                        else
                        {
                            strFilterQuery = strFilterQuery +
                        string.Format(" and mCore_Product.sCode in ({0})", GetSqlInList(lstSheetProducts));
                        }
                    }


                    // Same tag handling as MultipleBin: a standalone join plus comma-led group-by
                    // columns.
                    if (iBatchBinDetails > 0)
                    {
                        strInvTagTableName = GetInvTagTableName(ref m_objDB, iBatchBinDetails, iCompId);
                        strInvTagTableName = string.Format(" Join {1} InvTag ON InvTag.iMasterId = tCore_Data_{0}.iInvTag ",
                            FConvert.GetYearId(iCompId), strInvTagTableName);
                        strTagIdColumns = " , InvTag.sCode As InvTagCode,InvTag.sName As InvTagName ";
                        strGroupTagColumns = "  ,InvTag.sCode ,InvTag.sName ";


                        if (lstSheetWarehouses != null && lstSheetWarehouses.Count() > 0)
                        {
                            if (bIsWareHouse)
                            {
                                strFilterQuery = strFilterQuery +
                                string.Format(" and InvTag.sName in ({0})", GetSqlInList(lstSheetWarehouses));
                            }
                            else
                            {
                                strFilterQuery = strFilterQuery +
                                string.Format(" and InvTag.sCode in ({0})", GetSqlInList(lstSheetWarehouses));
                            }
                        }
                    }
                    else
                    {
                        strTagIdColumns = " , '' As InvTagCode, '' As InvTagName ";
                        strGroupTagColumns = " ";
                    }

                    // The group includes Batch.iExpiryDate, so one batch with different expiry
                    // dates on its lines yields separate rows. Zero totals are dropped by the
                    // outer WHERE, as in MultipleBin.
                    strSql = string.Format(@"
select * from (  Select  
tCore_Indta_{0}.iProduct,mCore_Product.sCode, mCore_Product.sName, tCore_Data_{0}.iInvTag,isnull(tCore_Indta_{0}.iUnit,0) Unit, mCore_Units.sName UnitName, Sum(tCore_Bins_{0}.fQuantity) fQuantity,
iBatchId,sBatchNo, tCore_Bins_{0}.iBin,mCore_Bins.sName BinName, mCore_Bins.sCode BinCode,  Batch.iExpiryDate iExpiryDate  {3}
From     tCore_Bins_{0}  Join 
tCore_Data_{0}  on tCore_Data_{0}.iBodyId = tCore_Bins_{0}.iBodyId and tCore_Data_{0}.iAuthStatus=1 Join 
tCore_Indta_{0}  on tCore_Indta_{0}.iBodyId = tCore_Bins_{0}.iBodyId join
tCore_Header_{0}  on tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId And tCore_Header_{0}.bSuspended = 0 join
tCore_Batch_{0} Batch  on Batch.iBodyId =tCore_Bins_{0}.iBodyId 
Join mCore_Product ON mCore_Product.iMasterId = tCore_Indta_{0}.iProduct 
{2}
join mCore_Units on mCore_Units.iMasterId = tCore_Indta_{0}.iUnit
join mCore_Bins on mCore_Bins.iMasterId = tCore_Bins_{0}.iBin                    
where  mCore_Product.iStatus <> 1 and bUpdateStocks =1 and bSuspendUpdateStocks = 0 and bSuspended=0 and bCancelled=0 and Batch.iBatchId > 0 {1} and tCore_Data_0.iAuthStatus <2
Group by tCore_Bins_0.iBin, mCore_Bins.sName, mCore_Bins.sCode, iBatchId,sBatchNo, tCore_Indta_0.iProduct,mCore_Product.sCode, mCore_Product.sName,tCore_Data_0.iInvTag, 
 tCore_Indta_{0}.iUnit,mCore_Units.sName,  Batch.iExpiryDate {4}  ) as aa where aa.fQuantity <> 0", FConvert.GetYearId(iCompId),
                            strFilterQuery, strInvTagTableName, strTagIdColumns, strGroupTagColumns);
                }
                else
                {
                    // Every other mode, including ShowCurrentBalance, reads the balance view
                    // vCore_ibals. It keeps issue and receipt totals separate per product and tag,
                    // expressed in the product's default base unit.
                    strFilterQuery = string.Format("and iDate <= {0}", new Date().GetToday(m_objCalType).Value);

                    if (lstSheetProducts != null && lstSheetProducts.Count() > 0 && !bShowBothSheetAndFocusItems)
                    {
                        if (bIsProduct)
                        {
                            strFilterQuery = strFilterQuery
                        + string.Format(" and vmCore_Product.sName in ({0})", GetSqlInList(lstSheetProducts));
                        }
                        else
                        {
                            strFilterQuery = strFilterQuery
                        + string.Format(" and vmCore_Product.sCode in ({0})", GetSqlInList(lstSheetProducts));
                        }
                    }


                    if (iBatchBinDetails > 0)
                    {
                        strInvTagTableName = GetInvTagTableName(ref m_objDB, iBatchBinDetails, iCompId);
                        // The tag join here keys on the view's iInvTag rather than on tCore_Data,
                        // and again ends in "Join" to sit before mCore_Units.
                        strInvTagTableName = strInvTagTableName + string.Format(" InvTag ON InvTag.iMasterId = vCore_ibals_{0}.iInvTag Join",
                            FConvert.GetYearId(iCompId));
                        strTagIdColumns = " , InvTag.sCode As InvTagCode,InvTag.sName As InvTagName ";
                        strGroupTagColumns = "  InvTag.sCode ,InvTag.sName, ";

                        if (lstSheetWarehouses != null && lstSheetWarehouses.Count() > 0)
                        {
                            if (bIsWareHouse)
                            {
                                strFilterQuery = strFilterQuery +
                                string.Format(" and InvTag.sName in ({0})", GetSqlInList(lstSheetWarehouses));
                            }
                            else
                            {
                                strFilterQuery = strFilterQuery +
                                string.Format(" and InvTag.sCode in ({0})", GetSqlInList(lstSheetWarehouses));
                            }
                        }
                    }
                    else
                    {
                        strTagIdColumns = " , '' As InvTagCode, '' As InvTagName ";
                        strGroupTagColumns = " ";
                    }
                    // "where 1=1" lets the filter, which always starts with "and", be appended
                    // unchanged. This is the only query that selects fQiss and fQrec; the mapping
                    // below reads them only when BBType is ShowCurrentBalance.
                    strSql = string.Format(@"SELECT  vCore_ibals_{1}.iProduct, vCore_ibals_{1}.iInvTag, Sum(vCore_ibals_{1}.fQiss) fQiss, 
                                                       Sum(vCore_ibals_{1}.fQrec) fQrec,vmCore_Product.sName, vmCore_Product.sCode,
                                                       vmCore_Product.iDefaultBaseUnit Unit,mCore_Units.sName UnitName ,'' as sBatchNo, 0 as iBatchId, '' as BinCode, 0 as iBin {3}
                                               FROM    vCore_ibals_{1} JOIN  
                                                       vmCore_Product ON vmCore_Product.iMasterId = vCore_ibals_{1}.iProduct and iTreeId = 0 JOIN 
                                                       {2} 
                                                        mCore_Units On mCore_Units.iMasterId=vmCore_Product.iDefaultBaseUnit 
                                                        where 1=1 {0}   
                                               Group By vCore_ibals_{1}.iProduct, vCore_ibals_{1}.iInvTag, vmCore_Product.sName, vmCore_Product.sCode,
                                                       {4} vmCore_Product.iDefaultBaseUnit,mCore_Units.sName ;"
                        , strFilterQuery, FConvert.GetYearId(iCompId), strInvTagTableName, strTagIdColumns, strGroupTagColumns);
                }

                // Rows are streamed one at a time. Each row triggers its own GetStock and GetRates
                // calls, so the cost of this loop grows with the number of rows.
                IDataReader reader = m_objDB.ExecuteReader(CommandType.Text, strSql);
                Transactions.BL.Transactions txn = new Transactions.BL.Transactions();

                while (reader.Read())
                {
                    Decimal Issues = 0;
                    Decimal Receipts = 0;
                    Decimal StockInHand = 0;
                    // GetStock is asked for today's figures for this product and tag, reusing
                    // m_objDB. Its return value is what becomes AverageCost and TotalCost below;
                    // the ref arguments are scratch values that are thrown away.
                    StockInHand = txn.GetStock(Convert.ToInt32(reader["iProduct"]), new Date().GetToday(m_objCalType).Value, ref Issues, ref Receipts, false, Convert.ToInt32(reader["iInvTag"]), 0, ref StockInHand, 0, 0, 0, iCompId, iUserId, true, m_objDB, true, false);
                    // Only element 0 of the returned array is used: the purchase price for this
                    // product and tag today. Any message from the lookup lands in strErrorMsg.
                    Decimal[] dblRates = new CoreMasters.BL.PriceBook().GetRates(0, Convert.ToInt32(reader["iProduct"]), Convert.ToInt32(reader["iInvTag"]), new Date().GetToday(m_objCalType).Value, 0, 0, 0, new int[1], false, ref strErrorMsg, iCompId, CoreMasters.DataStructs.RateType.PurchasePrice);

                    // In ShowCurrentBalance mode, Quantity adds the two view totals: fQrec 10 and
                    // fQiss -4 give 6. The other modes take the summed fQuantity directly and
                    // leave the issued and received fields at 0. AverageCost and Rate are rounded
                    // to two places.
                    lstStockDet.Add(new StockDetails
                    {
                        ProductId = Convert.ToInt32(reader["iProduct"]),
                        ProductCode = Convert.ToString(reader["sCode"]),
                        ProductName = Convert.ToString(reader["sName"]),
                        IssuedQuantity = BBType == BatchBinType.ShowCurrentBalance ? Convert.ToDecimal(reader["fQiss"]) : 0,
                        RecievedQuantity = BBType == BatchBinType.ShowCurrentBalance ? Convert.ToDecimal(reader["fQrec"]) : 0,
                        Quantity = BBType == BatchBinType.ShowCurrentBalance ? Convert.ToDecimal(reader["fQrec"]) + Convert.ToDecimal(reader["fQiss"]) : Convert.ToDecimal(reader["fQuantity"]),
                        InvTagId = Convert.ToInt32(reader["iInvTag"]),
                        InvTagCode = Convert.ToString(reader["InvTagCode"]),
                        InvTagName = Convert.ToString(reader["InvTagName"]),
                        AverageCost = Math.Round(StockInHand, 2),
                        TotalCost = StockInHand * 1,
                        Rate = Math.Round(dblRates[0], 2),
                        TotalSalesValuet = dblRates[0],
                        Unit = Convert.ToInt32(reader["Unit"]),
                        UnitName = reader["UnitName"].ToString(),
                        BatchNo = Convert.ToString(reader["sBatchNo"]),
                        Bin = Convert.ToString(reader["BinCode"]),
                        BinId = Convert.ToInt32(reader["iBin"]),
                        BatchId = Convert.ToInt64(reader["iBatchId"])

                    });



                }

                // If Product Filter is not null or "" then Fill the Array of Products 
                if (strProdFilter != null)
                {
                    strSql = string.Format(@"SELECT iMasterId, sName, sCode FROM vmCore_Product {0} AND iMasterId > 0 AND bGroup = 0 AND iTreeId = 0 And
                                                   iMasterId in ({1}) ;", strProdFilter, string.Format(@"SELECT   Distinct iProduct from  vCore_ibals_{0}", FConvert.GetYearId(iCompId)));

                    // The stock reader variable is replaced by the product reader here.
                    reader = m_objDB.ExecuteReader(CommandType.Text, strSql);

                    while (reader.Read())
                    {
                        lstProdDet.Add(new StockDetails
                        {
                            ProductId = Convert.ToInt32(reader["iMasterId"]),
                            ProductCode = Convert.ToString(reader["sCode"]),
                            ProductName = Convert.ToString(reader["sName"]),

                        });
                    }

                    // arrProdDet is replaced only on this path, after all product rows are read.
                    arrProdDet = lstProdDet.ToArray();
                }

                reader.Close();
                m_Connection.Close();

            }
            catch (Exception expExec)
            {
                // Failures are reported through the ref parameters rather than thrown. iErrorNo is
                // -1 and strErrorMsg holds the exception message.
                iErrorNo = -1;
                strErrorMsg = expExec.Message;
            }
            finally
            {
                // The connection is closed here too if an exception skipped the close above.
                if (m_Connection != null && m_Connection.State == ConnectionState.Open)
                    m_Connection.Close();
                // The audit entry is marked Success on every path, including after the catch has
                // run.
                objlog.ActionType = AuditActionType.Success;
                objUtls.UpdateLog(objlog, iCompId, iAuditTrailId, m_objCalType);
            }
            // Rows with zero quantity are dropped. If an exception stopped the read partway, the
            // rows already gathered are still returned alongside iErrorNo -1.
            return lstStockDet.Where(p => p.Quantity != 0).ToArray();
        }


        /// <summary>
        /// Get Stock Reconciliaon Details List Without Paging
        /// </summary>
        /// <param name="iVoucherType"></param>
        /// <param name="iHeaderId"></param>
        /// <param name="strFilterQuery"></param>
        /// <param name="iCompId"></param>
        /// <param name="BBType"></param>
        /// <param name="iUserId"></param>
        /// <param name="iErrorNo"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public StockReconciliationDetails[] GetStockReconciliationDet_Voucher(int iVoucherType, int iHeaderId, string strFilterQuery, int iCompId, BatchBinType BBType,
            int iUserId, ref int iErrorNo, ref string strErrorMsg)
        {

            // Same audit pattern as GetStockDetails, except that RecordId is the voucher header
            // being reconciled.
            SecurityLog objlog = new SecurityLog();
            objlog.ModuleId = MenuTypes.Stock;
            objlog.ScreenId = (int)StockSubScreens.StockReconciliation;
            objlog.RecordId = iHeaderId;
            objlog.Source = this.m_eActionSource;
            objlog.LogId = m_iLogId;
            objlog.ActionType = AuditActionType.Log;
            objlog.ActionId = LogActions.GetStockDetails;

            Utilities objUtls = new Utilities();
            Int32 iAuditTrailId = objUtls.UpdateLog(objlog, iCompId, 0, m_objCalType);

            // The rows for the reconciliation grid. After the final filter, only keys whose count
            // differs from the system balance are left.
            List<StockReconciliationDetails> lstStockReconcDet = new List<StockReconciliationDetails>();

            try
            {
             
                // Create Database
                m_objDB = DatabaseWrapper.GetDatabase(iCompId);

                m_Connection = m_objDB.CreateConnection();
                m_Connection.Open();
                
                string strStockBal= "";
                // With no filter, today is used twice: with a leading AND in strFilterQuery, and
                // without it in strStockBal for the voucher query's WHERE. A caller's filter has
                // its first six characters cut off to form strStockBal, so it must start with a
                // six-character prefix. A filter shorter than six characters throws, and that is
                // reported through the catch.
                if(strFilterQuery == null || (strFilterQuery != null && strFilterQuery.Length == 0) )
                {
                    strFilterQuery = string.Format("AND iDate <= {0}", new Date().GetToday(m_objCalType).Value);
                    strStockBal= string.Format("iDate <= {0}", new Date().GetToday(m_objCalType).Value);
                }
                else
                {
                    strStockBal = strFilterQuery.Substring(6);
                }


                // strStockBal filters the voucher lines (placeholder {2}). strFilterQuery ({3}) is
                // referenced only by the ShowCurrentBalance system query; in the other modes it
                // has no effect.
                string strSql = "";                

                if (BBType == BatchBinType.MultipleBatch)
                {
                    // Two result sets in one batch. The first holds the voucher's lines with
                    // absolute base and entered quantities; iHeaderId -1 takes every header of the
                    // voucher type. The second holds the system stock per batch, product, tag,
                    // batch attributes and unit, with no date condition.
                    strSql=string.Format(@"Select   
                    tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag, abs(tCore_Indta_{4}.fQuantityInBase) BaseQuantity,
                    iBatchId,sBatchNo, 0 AS  iBin,'' AS BinCode
                    , Batch.iMfDate,Batch.iExpiryDate,Batch.fRate,Batch.fValue1,Batch.fValue2, tCore_Indta_{4}.iUnit, abs(tCore_Indta_{4}.fQuantity) Quantity
                    From   tCore_Batch_{4} Batch  Join 
                    tCore_Data_{4}  on tCore_Data_{4}.iBodyId = Batch.iBodyId  and tCore_Data_{4}.iAuthStatus=1 Join 
                    tCore_Indta_{4}  on tCore_Indta_{4}.iBodyId = tCore_Data_{4}.iBodyId join
                    tCore_Header_{4}  on tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId 
                    Join vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{4}.iProduct and iTreeId = 0
                    Where  (tCore_Header_{4}.iVoucherType = {0} AND (tCore_Header_{4}.iHeaderId = {1} OR {1} = -1)) AND {2} and bSuspended=0 and bCancelled=0 and Batch.iBatchId > 0;
                            

                    Select   
                    tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag,Sum(tCore_Indta_{4}.fQuantityInBase) BaseQuantity,
                    iBatchId,sBatchNo,0 AS iBin,'' BinCode,vmCore_Product.sName, vmCore_Product.sCode
                    , Batch.iMfDate,Batch.iExpiryDate,Batch.fRate,Batch.fValue1,Batch.fValue2, tCore_Indta_{4}.iUnit
                    From     tCore_Batch_{4} Batch  Join 
                    tCore_Data_{4}  on tCore_Data_{4}.iBodyId = Batch.iBodyId and tCore_Data_{4}.iAuthStatus=1 Join 
                    tCore_Indta_{4}  on tCore_Indta_{4}.iBodyId = tCore_Data_{4}.iBodyId join
                    tCore_Header_{4}  on tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId And tCore_Header_{4}.bSuspended = 0                     
                    Join vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{4}.iProduct and iTreeId = 0
                    where  bUpdateStocks =1 and bSuspendUpdateStocks = 0 and bSuspended=0 and bCancelled=0 and Batch.iBatchId > 0 
                    Group by iBatchId,sBatchNo, tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag,vmCore_Product.sName, vmCore_Product.sCode 
                    ,Batch.iMfDate,Batch.iExpiryDate,Batch.fRate,Batch.fValue1,Batch.fValue2, tCore_Indta_{4}.iUnit ;"
                        , iVoucherType, iHeaderId, strStockBal, strFilterQuery, FConvert.GetYearId(iCompId));
                }
                else if(BBType == BatchBinType.MultipleBin)
                {
                    // MultipleBin: voucher bin lines with bin codes, then system bin totals per
                    // bin, product, tag, bin code and unit. The batch columns are constants.
                    strSql=string.Format(@"Select   
                    tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag,abs(tCore_Bins_{4}.fQuantity) BaseQuantity,
                    0 as iBatchId,'' as sBatchNo, tCore_Bins_{4}.iBin,mCore_Bins.sCode BinCode, tCore_Indta_{4}.iUnit, abs(tCore_Indta_{4}.fQuantity) Quantity
                    From     tCore_Bins_{4}  Join 
                    tCore_Data_{4}  on tCore_Data_{4}.iBodyId = tCore_Bins_{4}.iBodyId and tCore_Data_{4}.iAuthStatus=1 Join 
                    tCore_Indta_{4}  on tCore_Indta_{4}.iBodyId = tCore_Bins_{4}.iBodyId join
                    tCore_Header_{4}  on tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId  
                    INNER JOIN mCore_Bins on mCore_Bins.iMasterId=tCore_Bins_{4}.iBin Join 
                    vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{4}.iProduct and iTreeId = 0 
                    Where  (tCore_Header_{4}.iVoucherType = {0} AND (tCore_Header_{4}.iHeaderId = {1} OR {1} = -1)) AND {2} and bSuspended=0 and bCancelled=0 ;
                    

                    Select   
                    tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag, Sum(tCore_Bins_{4}.fQuantity) BaseQuantity,
                    0 iBatchId, '' sBatchNo, tCore_Bins_{4}.iBin,mCore_Bins.sCode BinCode,vmCore_Product.sName, vmCore_Product.sCode, tCore_Indta_{4}.iUnit
                    From     tCore_Bins_{4}  Join 
                    tCore_Data_{4}  on tCore_Data_{4}.iBodyId = tCore_Bins_{4}.iBodyId and tCore_Data_{4}.iAuthStatus=1 Join 
                    tCore_Indta_{4}  on tCore_Indta_{4}.iBodyId = tCore_Bins_{4}.iBodyId join
                    tCore_Header_{4}  on tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId And tCore_Header_{4}.bSuspended = 0 
                    INNER JOIN mCore_Bins on mCore_Bins.iMasterId=tCore_Bins_{4}.iBin Join 
                    vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{4}.iProduct and iTreeId = 0
                    where  bUpdateStocks =1 and bSuspendUpdateStocks = 0 and bSuspended=0 and bCancelled=0 
                    Group by tCore_Bins_{4}.iBin,tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag,mCore_Bins.sCode,vmCore_Product.sName, vmCore_Product.sCode, tCore_Indta_{4}.iUnit ;"
                        , iVoucherType, iHeaderId, strStockBal, strFilterQuery, FConvert.GetYearId(iCompId));
                }
                else if (BBType == BatchBinType.BatchWithBin)
                {
                    // BatchWithBin: the same two sets with batch number, batch id and batch
                    // attributes added to the key and columns, limited to positive batch ids.
                    strSql=string.Format(@"Select   
                    tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag, abs(tCore_Bins_{4}.fQuantity) BaseQuantity,
                    iBatchId,sBatchNo, tCore_Bins_{4}.iBin,mCore_Bins.sCode BinCode
                    ,Batch.iMfDate,Batch.iExpiryDate,Batch.fRate,Batch.fValue1,Batch.fValue2 , tCore_Indta_{4}.iUnit, abs(tCore_Indta_{4}.fQuantity) Quantity
                    From     tCore_Bins_{4}  Join 
                    tCore_Data_{4}  on tCore_Data_{4}.iBodyId = tCore_Bins_{4}.iBodyId and tCore_Data_{4}.iAuthStatus=1 Join 
                    tCore_Indta_{4}  on tCore_Indta_{4}.iBodyId = tCore_Bins_{4}.iBodyId join
                    tCore_Header_{4}  on tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId  join
                    tCore_Batch_{4} Batch  on Batch.iBodyId =tCore_Bins_{4}.iBodyId  
                    INNER JOIN mCore_Bins on mCore_Bins.iMasterId=tCore_Bins_{4}.iBin Join 
                    vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{4}.iProduct and iTreeId = 0
                    Where  (tCore_Header_{4}.iVoucherType = {0} AND (tCore_Header_{4}.iHeaderId = {1} OR {1} = -1)) AND {2} and bSuspended=0 and bCancelled=0 and Batch.iBatchId > 0;

                    Select   
                    tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag, Sum(tCore_Bins_{4}.fQuantity) BaseQuantity,
                    iBatchId,sBatchNo, tCore_Bins_{4}.iBin,mCore_Bins.sCode BinCode,vmCore_Product.sName, vmCore_Product.sCode
                    ,Batch.iMfDate,Batch.iExpiryDate,Batch.fRate,Batch.fValue1,Batch.fValue2 , tCore_Indta_{4}.iUnit
                    From     tCore_Bins_{4}  Join 
                    tCore_Data_{4}  on tCore_Data_{4}.iBodyId = tCore_Bins_{4}.iBodyId and tCore_Data_{4}.iAuthStatus=1 Join 
                    tCore_Indta_{4}  on tCore_Indta_{4}.iBodyId = tCore_Bins_{4}.iBodyId join
                    tCore_Header_{4}  on tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId And tCore_Header_{4}.bSuspended = 0 join
                    tCore_Batch_{4} Batch  on Batch.iBodyId =tCore_Bins_{4}.iBodyId  
                    INNER JOIN mCore_Bins on mCore_Bins.iMasterId=tCore_Bins_{4}.iBin right Join 
                    vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{4}.iProduct and iTreeId = 0
                    where  bUpdateStocks =1 and bSuspendUpdateStocks = 0 and bSuspended=0 and bCancelled=0 and Batch.iBatchId > 0 
                    Group by tCore_Bins_{4}.iBin,iBatchId,sBatchNo, tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag,mCore_Bins.sCode,vmCore_Product.sName, vmCore_Product.sCode 
                    ,Batch.iMfDate,Batch.iExpiryDate,Batch.fRate,Batch.fValue1,Batch.fValue2, tCore_Indta_{4}.iUnit ;"
                        , iVoucherType, iHeaderId, strStockBal, strFilterQuery, FConvert.GetYearId(iCompId));
                }
                else if (BBType == BatchBinType.ShowCurrentBalance)
                {
                    // ShowCurrentBalance: voucher lines without batch or bin, then the balance
                    // view's issues plus receipts per product and tag, returned as an absolute
                    // value. strFilterQuery is appended to the product join condition, so it has
                    // to begin with AND.
                    strSql = string.Format(@"Select tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag, abs(tCore_Indta_{4}.fQuantityInBase) BaseQuantity, '' as sBatchNo,'' as BinCode,
                                                        0 as iBin, 0 as iBatchId , tCore_Indta_{4}.iUnit, abs(tCore_Indta_{4}.fQuantity) Quantity
                    From   tCore_Indta_{4} Join 
                    tCore_Data_{4} ON tCore_Data_{4}.iBodyId = tCore_Indta_{4}.iBodyId Join 
                    tCore_Header_{4} ON tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId Join 
                    vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{4}.iProduct and iTreeId = 0
                    Where  (tCore_Header_{4}.iVoucherType = {0} AND (tCore_Header_{4}.iHeaderId = {1} OR {1} = -1)) AND {2} and bSuspended=0 and bCancelled=0 ;

                    Select vCore_ibals_{4}.iProduct,vCore_ibals_{4}.iInvTag, abs(Sum(vCore_ibals_{4}.fQiss) + Sum(vCore_ibals_{4}.fQrec)) BaseQuantity, 
                    vmCore_Product.sName, vmCore_Product.sCode,'' as sBatchNo,'' as BinCode,0 as iBin, 0 as iBatchId, vmCore_Product.iDefaultBaseUnit as iUnit
                    From   vCore_ibals_{4} Join  
                    vmCore_Product ON vmCore_Product.iMasterId = vCore_ibals_{4}.iProduct {3} and iTreeId = 0  
                    Group By vCore_ibals_{4}.iProduct,vCore_ibals_{4}.iInvTag,vmCore_Product.sName, vmCore_Product.sCode, vmCore_Product.iDefaultBaseUnit ;"
                           , iVoucherType, iHeaderId, strStockBal, strFilterQuery, FConvert.GetYearId(iCompId));
                }



                // lstVoucherStockDet holds counted lines, and lstFocusStockDet holds system
                // balances. Both are matched later by product, tag, bin id, batch number and bin
                // code.
                List<StockDetails> lstVoucherStockDet = new List<StockDetails>();
                List<StockDetails> lstFocusStockDet = new List<StockDetails>();
                
                // The first result set lacks product code and name, so counted lines carry only
                // ids and quantities.
                IDataReader reader = m_objDB.ExecuteReader(CommandType.Text, strSql);

                while (reader.Read())
                {
                    lstVoucherStockDet.Add(new StockDetails
                    {
                        ProductId = Convert.ToInt32(reader["iProduct"]),
                       
                        Quantity = Convert.ToDecimal(reader["BaseQuantity"]),
                        InvTagId = Convert.ToInt32(reader["iInvTag"]),
                        BatchNo = Convert.ToString(reader["sBatchNo"]),
                        Bin = Convert.ToString(reader["BinCode"]),
                        BinId = Convert.ToInt32(reader["iBin"]),
                        BatchId = Convert.ToInt64(reader["iBatchId"]),
                        Unit = Convert.ToInt32(reader["iUnit"]),
                        fQuantity=Convert.ToDecimal(reader["Quantity"])
                    });
                }

                // NextResult moves to the system balances. The batch modes also read manufacture
                // date, expiry date, rate and the two batch values from this set.
                if (reader.NextResult())
                {
                    if (BBType == BatchBinType.MultipleBatch || BBType == BatchBinType.BatchWithBin)
                    {
                        while (reader.Read())
                        {
                            lstFocusStockDet.Add(new StockDetails
                            {
                                ProductId = Convert.ToInt32(reader["iProduct"]),
                                ProductCode = Convert.ToString(reader["sCode"]),
                                ProductName = Convert.ToString(reader["sName"]),
                                Quantity = Convert.ToDecimal(reader["BaseQuantity"]),
                                InvTagId = Convert.ToInt32(reader["iInvTag"]),
                                BatchNo = Convert.ToString(reader["sBatchNo"]),
                                Bin = Convert.ToString(reader["BinCode"]),
                                BinId = Convert.ToInt32(reader["iBin"]),
                                BatchId = Convert.ToInt64(reader["iBatchId"]),
                                MfDate = Convert.ToInt32(reader["iMfDate"]),
                                ExpiryDate = Convert.ToInt32(reader["iExpiryDate"]),
                                Rate = Convert.ToDecimal(reader["fRate"]),
                                Value1 = Convert.ToDecimal(reader["fValue1"]),
                                Value2 = Convert.ToDecimal(reader["fValue2"]),
                                Unit = Convert.ToInt32(reader["iUnit"]),
                                fQuantity=Convert.ToDecimal(reader["BaseQuantity"])
                            });

                        }
                    }
                    else
                    {
                        while (reader.Read())
                        {
                            lstFocusStockDet.Add(new StockDetails
                            {
                                ProductId = Convert.ToInt32(reader["iProduct"]),
                                ProductCode = Convert.ToString(reader["sCode"]),
                                ProductName = Convert.ToString(reader["sName"]),
                                Quantity = Convert.ToDecimal(reader["BaseQuantity"]),
                                InvTagId = Convert.ToInt32(reader["iInvTag"]),
                                BatchNo = Convert.ToString(reader["sBatchNo"]),
                                Bin = Convert.ToString(reader["BinCode"]),
                                BinId = Convert.ToInt32(reader["iBin"]),
                                BatchId = Convert.ToInt64(reader["iBatchId"]),
                                Unit = Convert.ToInt32(reader["iUnit"]),
                                fQuantity = Convert.ToDecimal(reader["BaseQuantity"])
                            });

                        }
                    }
                }

                // Both result sets are fully read before any pricing calls are made.
                reader.Close();


                int iSerialNoCount = 0;

                Transactions.BL.Transactions txn = new Transactions.BL.Transactions();

                // First pass: one output row per distinct key among the system balances. The
                // Exists check keeps a repeated key from being added twice, and both sides are
                // summed over the whole key. For example, counted lines of 3 and 5 against a
                // system total of 10 give PhysicalStock 8, FocusQuantity 10 and Difference -2.
                foreach (StockDetails objFocusStock in lstFocusStockDet)
                {
                    // To Show Difference Product's also along with added products
                    if(!lstStockReconcDet.Exists(p=> p.ProductId == objFocusStock.ProductId && 
                                p.InvTagId == objFocusStock.InvTagId && p.BinId == objFocusStock.BinId && p.BatchNo == objFocusStock.BatchNo && p.Bin==objFocusStock.Bin))
                    {
                        decimal dblPhysicalStock = lstVoucherStockDet.Where(p => p.ProductId == objFocusStock.ProductId && p.InvTagId == objFocusStock.InvTagId && p.BinId == objFocusStock.BinId && 
                                        p.BatchNo == objFocusStock.BatchNo && p.Bin==objFocusStock.Bin).Sum(p => p.Quantity);

                        decimal dblFocusQuantity = lstFocusStockDet.Where(p => p.ProductId == objFocusStock.ProductId && p.InvTagId == objFocusStock.InvTagId && p.BinId == objFocusStock.BinId && p.BatchNo == objFocusStock.BatchNo
                                            && p.Bin==objFocusStock.Bin).Sum(p => p.Quantity);

                        decimal dblStockInHand = 0;
                        decimal dblRecieveds = 0;
                        decimal dblIssued = 0;

                        // The value GetStock returns becomes AverageCost. TotalCost and
                        // TotalSalesValue scale the cost and the purchase rate by the difference:
                        // cost 4.50 and difference -2 give TotalCost -9.00.
                        dblStockInHand = txn.GetStock(objFocusStock.ProductId, new Date().GetToday(m_objCalType).Value, ref dblStockInHand, ref dblRecieveds, true, objFocusStock.InvTagId, 0, ref dblIssued, 0, 0, 0, 
                                    iCompId, iUserId, true, m_objDB, true, false);

                        CoreMasters.BL.PriceBook objPrice = new CoreMasters.BL.PriceBook();
                        int[] iOk = new int[1];
                        decimal[] dblRates = objPrice.GetRates(0, objFocusStock.ProductId, objFocusStock.InvTagId, new Date().GetToday(m_objCalType).Value, 0, 0, 0, iOk, false, ref strErrorMsg, iCompId,
                               CoreMasters.DataStructs.RateType.PurchasePrice);

                        lstStockReconcDet.Add(new StockReconciliationDetails
                        {
                            SNo = Convert.ToString(++iSerialNoCount),
                            ProductId = objFocusStock.ProductId,
                            ProductName = objFocusStock.ProductName,
                            ProductCode = objFocusStock.ProductCode,
                            PhysicalStock = dblPhysicalStock,
                            FocusQuantity = dblFocusQuantity,
                            Difference = dblPhysicalStock - dblFocusQuantity,
                            InvTagId = objFocusStock.InvTagId,
                            BinId = objFocusStock.BinId,
                            BatchId = objFocusStock.BatchId,
                            BatchNo = objFocusStock.BatchNo,
                            Bin = objFocusStock.Bin,
                            AverageCost = Math.Round(dblStockInHand, 2),
                            TotalCost = Math.Round(dblStockInHand * (dblPhysicalStock - dblFocusQuantity), 2),
                            Rate = Math.Round(dblRates[0], 2),
                            TotalSalesValue = Math.Round(dblRates[0] * (dblPhysicalStock - dblFocusQuantity), 2),
                            Unit = objFocusStock.Unit,
                            fQuantity=objFocusStock.fQuantity,
                            ExpiryDate=objFocusStock.ExpiryDate

                        });
                    }


                }

                // Second pass: adds keys that appear only in the voucher, meaning counted stock
                // with no system balance. FocusQuantity is then 0, the difference equals the
                // count, and these rows carry no cost, rate or product name.
                foreach (StockDetails objVoucherStock in lstVoucherStockDet)
                {
                    // To Show Difference Product's also along with voucher products
                    if (!lstStockReconcDet.Exists(p => p.ProductId == objVoucherStock.ProductId && 
                                                p.InvTagId == objVoucherStock.InvTagId && p.BinId == objVoucherStock.BinId && p.BatchNo == objVoucherStock.BatchNo && p.Bin == objVoucherStock.Bin))
                    {
                        decimal dblPhysicalStock = lstVoucherStockDet.Where(p => p.ProductId == objVoucherStock.ProductId && p.InvTagId == objVoucherStock.InvTagId && p.BinId == objVoucherStock.BinId &&
                                            p.BatchNo == objVoucherStock.BatchNo && p.Bin == objVoucherStock.Bin).Sum(p => p.Quantity);

                        decimal dblFocusQuantity = lstFocusStockDet.Where(p => p.ProductId == objVoucherStock.ProductId && p.InvTagId == objVoucherStock.InvTagId && p.BinId == objVoucherStock.BinId 
                                            && p.BatchNo == objVoucherStock.BatchNo && p.Bin == objVoucherStock.Bin).Sum(p => p.Quantity);

                        lstStockReconcDet.Add(new StockReconciliationDetails
                        {
                            SNo = Convert.ToString(++iSerialNoCount),
                            ProductId = objVoucherStock.ProductId,
                            ProductName = objVoucherStock.ProductName,
                            ProductCode = objVoucherStock.ProductCode,
                            PhysicalStock = dblPhysicalStock,
                            FocusQuantity = dblFocusQuantity,
                            Difference = dblPhysicalStock - dblFocusQuantity,
                            InvTagId = objVoucherStock.InvTagId,
                            BinId = objVoucherStock.BinId,
                            BatchId = objVoucherStock.BatchId,
                            BatchNo = objVoucherStock.BatchNo,
                            Bin = objVoucherStock.Bin,
                            Unit = objVoucherStock.Unit,
                            fQuantity=objVoucherStock.fQuantity
                        });

                    }
                }

                // Only rows with a nonzero difference remain. SNo was assigned before this filter,
                // so the numbers can have gaps.
                lstStockReconcDet = lstStockReconcDet.Where(p => p.Difference != 0).ToList();
                m_Connection.Close();

            }
            catch (Exception expExec)
            {
                // On failure the rows built before the exception are still returned, together with
                // iErrorNo -1.
                iErrorNo = -1;
                strErrorMsg = expExec.Message;
            }

            // The audit update sits after the try/catch, so it runs whether or not the catch ran.
            objlog.ActionType = AuditActionType.Success;
            objUtls.UpdateLog(objlog, iCompId, iAuditTrailId, m_objCalType);

            return lstStockReconcDet.ToArray();
        }

        /// <summary>
        /// Get Stock Reconciliation Details for the Bin Stock Take
        /// </summary>
        /// <param name="strFilterQuery"></param>
        /// <param name="iCompId"></param>
        /// <param name="iErrorNo"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public StockReconciliationDetails[] GetStockReconciliationDet_BinStockTake(string strFilterQuery, int iCompId,  
            ref int iErrorNo, ref string strErrorMsg)
        {
            // Builds bin-level differences for a bin stock take. Unlike the other reads, it writes
            // no audit entry and does no pricing.
            List<StockReconciliationDetails> lstStockReconcDet = new List<StockReconciliationDetails>(); //value for the Grid

            try
            {

                // Create Database
                m_objDB = DatabaseWrapper.GetDatabase(iCompId);

                m_Connection = m_objDB.CreateConnection();
                m_Connection.Open();

                // tags for finding the bins are configured or Not 
                string strBBSql = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};",
                    FConvert.GetYearId(iCompId), Convert.ToInt32(PreferenceCategories.Rounding), Convert.ToInt32(Tags.BatchBin));
                // Same tag preference lookup as GetStockDetails. Here it only decides whether tag
                // code and name are added to the first query.
                Int32 iBatchBinDetails = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strBBSql));

                string strStockBal = "";

                // Same defaulting as the voucher method. strStockBal becomes the first query's
                // WHERE, and strFilterQuery is appended after the header join condition in the
                // second query, so it must begin with AND.
                if (strFilterQuery == null || (strFilterQuery != null && strFilterQuery.Length == 0))
                {
                    strFilterQuery = string.Format("AND iDate <= {0}", new Date().GetToday(m_objCalType).Value);
                    strStockBal= string.Format("iDate <= {0}", new Date().GetToday(m_objCalType).Value);
                }
                else
                {
                    strStockBal = strFilterQuery.Substring(6);
                }


                string strSql = "";

                // The first result set sums bin quantities under strStockBal per product, tag and
                // bin. The second sums negative and positive bin movements separately, as fQiss
                // and fQrec, and adds the product code and name. The expiry date is a constant 0
                // in both.
                if (iBatchBinDetails > 0)
                {
                    string strInvTagTableName = GetInvTagTableName(ref m_objDB, iBatchBinDetails, iCompId);
                    strSql = string.Format(@" Select   tCore_Indta_{0}.iProduct,tCore_Data_{0}.iInvTag, tCore_Bins_{0}.iBin ,Sum(tCore_Bins_{0}.fQuantity) fQuantity,
                                                         InvTag.sCode As InvTagCode,InvTag.sName As InvTagName,0 iExpiryDate
                                                From     tCore_Bins_{0}  Join
		                                                 tCore_Indta_{0} On  tCore_Indta_{0}.iBodyId = tCore_Bins_{0}.iBodyId join 
														 tCore_Data_{0}  On tCore_Data_{0}.iBodyId = tCore_Indta_{0}.iBodyId join
														 tCore_Header_{0} on  tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId Join
                                                         {3} InvTag ON InvTag.iMasterId = tCore_Data_{0}.iInvTag 
                                                Where    {1}  
                                                Group By tCore_Indta_{0}.iProduct,tCore_Data_{0}.iInvTag,InvTag.sCode,InvTag.sName,tCore_Bins_{0}.iBin ;

                                                Select   tCore_Indta_{0}.iProduct,tCore_Data_{0}.iInvTag, tCore_Bins_{0}.iBin, 
                                                            Sum(Case When tCore_Bins_{0}.fQuantity < 0 then tCore_Bins_{0}.fQuantity else 0 end ) fQiss,
                                                            Sum(Case When tCore_Bins_{0}.fQuantity > 0 then tCore_Bins_{0}.fQuantity else 0 end ) fQrec ,
                                                            vmCore_Product.sName,vmCore_Product.sCode,0 iExpiryDate
                                                From     tCore_Bins_{0}  Join
		                                                    tCore_Indta_{0} On  tCore_Indta_{0}.iBodyId = tCore_Bins_{0}.iBodyId  Join
                                                            vmCore_Product On vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct  Join 
                                                            mCore_Bins On mCore_Bins.iMasterId = tCore_Bins_{0}.iBin join 
															tCore_Data_{0}  On tCore_Data_{0}.iBodyId = tCore_Indta_{0}.iBodyId join
															tCore_Header_{0} on  tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId {2}
                                                Group By tCore_Indta_{0}.iProduct,tCore_Data_{0}.iInvTag, tCore_Bins_{0}.iBin, vmCore_Product.sName, vmCore_Product.sCode;"
                        , FConvert.GetYearId(iCompId), strStockBal, strFilterQuery, strInvTagTableName);
                }
                else
                {
                    strSql = string.Format(@" Select   tCore_Indta_{0}.iProduct,tCore_Data_{0}.iInvTag, tCore_Bins_{0}.iBin ,Sum(tCore_Bins_{0}.fQuantity) fQuantity,0 iExpiryDate
                                                   From     tCore_Bins_{0}  Join
		                                                    tCore_Indta_{0} On  tCore_Indta_{0}.iBodyId = tCore_Bins_{0}.iBodyId join 
														    tCore_Data_{0}  On tCore_Data_{0}.iBodyId = tCore_Indta_{0}.iBodyId join
														    tCore_Header_{0} on  tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId
                                                   Where    {1}  
                                                   Group By tCore_Indta_{0}.iProduct,tCore_Data_{0}.iInvTag,tCore_Bins_{0}.iBin ;

                                                   Select   tCore_Indta_{0}.iProduct,tCore_Data_{0}.iInvTag, tCore_Bins_{0}.iBin, 
                                                            Sum(Case When tCore_Bins_{0}.fQuantity < 0 then tCore_Bins_{0}.fQuantity else 0 end ) fQiss,
                                                            Sum(Case When tCore_Bins_{0}.fQuantity > 0 then tCore_Bins_{0}.fQuantity else 0 end ) fQrec ,
                                                            vmCore_Product.sName,vmCore_Product.sCode,0 iExpiryDate
                                                   From     tCore_Bins_{0}  Join
		                                                    tCore_Indta_{0} On  tCore_Indta_{0}.iBodyId = tCore_Bins_{0}.iBodyId  Join
                                                            vmCore_Product On vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct  Join 
                                                            mCore_Bins On mCore_Bins.iMasterId = tCore_Bins_{0}.iBin join 
															tCore_Data_{0}  On tCore_Data_{0}.iBodyId = tCore_Indta_{0}.iBodyId join
															tCore_Header_{0} on  tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId {2}
                                                   Group By tCore_Indta_{0}.iProduct,tCore_Data_{0}.iInvTag, tCore_Bins_{0}.iBin, vmCore_Product.sName, vmCore_Product.sCode;"
                        , FConvert.GetYearId(iCompId), strStockBal, strFilterQuery);
                }

                List<StockDetails> lstVoucherStockDet = new List<StockDetails>();
                List<StockDetails> lstFocusStockDet = new List<StockDetails>();

                // The first set becomes lstVoucherStockDet and the second lstFocusStockDet, which
                // mirrors the naming in the voucher methods.
                IDataReader reader = m_objDB.ExecuteReader(CommandType.Text, strSql);

                while (reader.Read())
                {
                    lstVoucherStockDet.Add(new StockDetails
                    {
                        ProductId = Convert.ToInt32(reader["iProduct"]),
                      
                        Quantity = Convert.ToDecimal(reader["fQuantity"]),
                        InvTagId = Convert.ToInt32(reader["iInvTag"]),
                      
                        BinId = Convert.ToInt32(reader["iBin"]),
                        
                        ExpiryDate=Convert.ToInt32(reader["iExpiryDate"])

                    });
                }

                if (reader.NextResult())
                {
                    while (reader.Read())
                    {
                        // Only this second set supplies product code and name. Its Quantity is
                        // derived from fQrec and fQiss rather than read directly.
                        lstFocusStockDet.Add(new StockDetails
                        {
                            ProductId = Convert.ToInt32(reader["iProduct"]),
                            ProductCode = Convert.ToString(reader["sCode"]),
                            ProductName = Convert.ToString(reader["sName"]),
                            IssuedQuantity = Convert.ToDecimal(reader["fQiss"]),
                            RecievedQuantity = Convert.ToDecimal(reader["fQrec"]),
                            Quantity = Convert.ToDecimal(reader["fQrec"]) - Convert.ToDecimal(reader["fQiss"]),
                            InvTagId = Convert.ToInt32(reader["iInvTag"]),
                            BinId = Convert.ToInt32(reader["iBin"]),
                            ExpiryDate = Convert.ToInt32(reader["iExpiryDate"])
                        });
                    }
                }

                int iSerialNoCount = 0;

                // Rows are produced only for keys found in the second set. Duplicate detection
                // compares product code, tag and bin, while the sums below match by product id,
                // tag and bin. Zero differences are kept.
                foreach (StockDetails objFocusStock in lstFocusStockDet)
                {
                    // To Show Difference Product's also along with added products
                    if (!lstStockReconcDet.Exists(p => p.ProductCode == objFocusStock.ProductCode &&
                                p.InvTagId == objFocusStock.InvTagId && p.BinId == objFocusStock.BinId))
                    {
                        decimal dblPhysicalStock = lstVoucherStockDet.Where(p => p.ProductId == objFocusStock.ProductId && p.InvTagId == objFocusStock.InvTagId && p.BinId == objFocusStock.BinId).Sum(p => p.Quantity);

                        decimal dblFocusQuantity = lstFocusStockDet.Where(p => p.ProductId == objFocusStock.ProductId && p.InvTagId == objFocusStock.InvTagId && p.BinId == objFocusStock.BinId).Sum(p => p.Quantity);

                        lstStockReconcDet.Add(new StockReconciliationDetails
                        {
                            SNo = Convert.ToString(++iSerialNoCount),
                            ProductId = objFocusStock.ProductId,
                            ProductName = objFocusStock.ProductName,
                            ProductCode = objFocusStock.ProductCode,
                            PhysicalStock = dblPhysicalStock,
                            FocusQuantity = dblFocusQuantity,
                            Difference = dblPhysicalStock - dblFocusQuantity,
                            InvTagId = objFocusStock.InvTagId,
                            BinId = objFocusStock.BinId,
                            ExpiryDate=objFocusStock.ExpiryDate
                        });
                    }


                }


                reader.Close();
                m_Connection.Close();

            }
            catch (Exception expExec)
            {
                iErrorNo = -1;
                // The rows built before the failure are returned, with the exception message in
                // strErrorMsg.
                strErrorMsg = expExec.Message;
            }

            return lstStockReconcDet.ToArray();
        }

      
        
        /// <summary>
        /// Posts reconciliation rows as one voucher. It returns 1 when the voucher posts, either
        /// normally or suspended, and -1 otherwise. Reasons for rows skipped during validation
        /// build up in strErrorMsg, separated by ';', and a successful post clears it. Any
        /// exception is appended to the message, and the connection is closed on every exit.
        /// </summary>
        public int PostStockReconciliation(StockReconciliationDetails[] arrStockDiff, StockPostDetails SPD, int iCompId, ref int iErrorNo, ref string strErrorMsg)
        {
            try
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompId);
                m_Connection = m_objDB.CreateConnection();
                m_Connection.Open();

                // With IsPostAll and a Voucher reconcile type, the caller's rows serve only as
                // edits, and the full unpaged difference list is read again and posted instead.
                // Other reconcile types fall through the switch, and arrStockDiff is posted as
                // given.
                if (SPD.IsPostAll)
                {
                    // condition management based on listview checkbox select all(all pages) and export all event fired

                    switch (SPD.StockReconcileType)
                    {
                        case ReconcileType.Voucher:

                            StockDetails[] arrStock = new StockDetails[0];
                            // With bEnablePaging false, no TOP wrapper is applied and SNo is a
                            // running counter starting at 1. Since m_bSelectAllForExport stays
                            // false, the query closes with no zero filter, and iPageNo 0 plays no
                            // part.
                            StockReconciliationDetails[] arrAllStockDiff = GetStockDetailsWithPaging(SPD.FilterQuery, "", ref arrStock, iCompId, SPD.UserId, SPD.iBatchBinType, 0, ref iErrorNo, ref strErrorMsg, false, SPD.ShowZeroStock, SPD.DateFilter);

                            // The excess filter keeps rows counted above the system balance, and
                            // the shortage filter keeps rows below it. When both flags are set,
                            // the filters run in turn and no row can satisfy both.
                            if (SPD.IsExcessVchr)
                            {
                                arrAllStockDiff = arrAllStockDiff.Where(p => p.Difference > 0).ToArray();
                            }

                            if (SPD.IsShortageVchr)
                            {
                                arrAllStockDiff = arrAllStockDiff.Where(p => p.Difference < 0).ToArray();
                            }

                            // Rows the user unticked are removed by SNo, one pass per removed
                            // number; a number that matches nothing removes nothing.
                            if(SPD.RemovedListFromConvertAll != null && SPD.RemovedListFromConvertAll.Count() > 0)
                            {
                                for (int iIndex = 0; iIndex < SPD.RemovedListFromConvertAll.Count(); iIndex++)
                                {
                                    arrAllStockDiff = arrAllStockDiff.Where(p => p.SNo != SPD.RemovedListFromConvertAll[iIndex]).ToArray();
                                }
                            }


                            // Edits from the caller's rows are copied onto the re-read row with
                            // the same SNo: product, unit and expiry date only, while quantities
                            // and costs stay as re-read. This relies on the caller's SNo values
                            // coming from an unpaged read with the same filters and ordering.
                            for (int iIndex = 0; iIndex < arrStockDiff.Count(); iIndex++)
                            {
                                arrAllStockDiff.Where(p => p.SNo == arrStockDiff[iIndex].SNo).ToList().ForEach(p =>
                                {
                                    p.ProductId = arrStockDiff[iIndex].ProductId;
                                    p.Unit = arrStockDiff[iIndex].Unit;
                                    p.ExpiryDate = arrStockDiff[iIndex].ExpiryDate;
                                });
                            }

                            arrStockDiff = arrAllStockDiff;
                            break;
                    }
                    
                }


                // Nothing to post: the method returns before any audit entry is opened.
                if (arrStockDiff.Length == 0)
                {
                    strErrorMsg = "No stock details";
                    return (-1);
                }

                


                #region LOG INFO

                // The audit entry is opened only once there are rows to post. It is updated on the
                // success and "nothing valid" paths below.
                SecurityLog objlog = new SecurityLog();

                objlog.ModuleId = MenuTypes.Stock;
                objlog.ScreenId = (int)StockSubScreens.StockReconciliation;
                objlog.RecordId = 0;
                objlog.Source = this.m_eActionSource;
                objlog.LogId = m_iLogId;
                objlog.ActionType = AuditActionType.Log;
                objlog.ActionId = LogActions.PostStockReconciliation;

                Utilities objUtils = new Utilities();

                Int32 iAuditTrailId = objUtils.UpdateLog(objlog, iCompId, 0, m_objCalType);

        

                #endregion LOG INFO

                Transaction transaction = new Transaction();


                // The header carries the voucher type, the integer posting date and the user, with
                // Approved and Suspended cleared.
                transaction.Header = FillHeaderDetails(SPD.VoucherId, SPD.PostingDate, SPD.UserId);

                // This preference read uses field id 0 and the ReadUncommitted table hint, which
                // in SQL Server reads without waiting for locks held by other sessions. A missing
                // row gives 0.
                string strBBSql = string.Format("select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} and iFieldId ={2};",
                                    FConvert.GetYearId(iCompId), Convert.ToInt32(PreferenceCategories.Rounding), 0);
                Int32 iBatchBinDetails = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strBBSql));
                              

                // The voucher's document fields drive three lists: mandatory header fields, tag
                // reference fields that FillBodyDetails fills, and mandatory FA-tag fields checked
                // before posting.
                VWVoucherFields[] arrHeaderMandatoryFields = new VoucherWiz().GetDocFields(SPD.VoucherId, iCompId, SPD.UserId, SPD.LanguageId);

                IdNamePair[] headerMndFlds = null;

                if (arrHeaderMandatoryFields != null && arrHeaderMandatoryFields.Count() > 0)
                {
                    // A field counts as a header field when its id has the Header bit set; only
                    // mandatory ones are kept.
                    headerMndFlds = arrHeaderMandatoryFields.Where(p => (p.iFieldId & (int)DocumentHeaderFirstLevel.Header) > 0 && p.bMandatory)
                                   .ToArray().Select(p => new IdNamePair { ID = p.iFieldId, Name = p.sFieldName }).ToArray();
                }

                IdNamePair[] tagFlds = null;
                if (arrHeaderMandatoryFields != null && arrHeaderMandatoryFields.Count() > 0)
                {
                    // These are fields with a negative FormulaBehaviour whose id carries the
                    // HeaderRef or HeaderSecondaryRef bit. Mandatory status is not checked for
                    // them. They are passed to FillBodyDetails as the body field list.
                    tagFlds = arrHeaderMandatoryFields.Where(p => (p.FormulaBehaviour < 0) && ((p.iFieldId & (int)DocumentHeaderFirstLevel.HeaderRef) > 0 || (p.iFieldId & (int)DocumentHeaderFirstLevel.HeaderSecondaryRef) > 0))
                                 .ToArray().Select(p => new IdNamePair { ID = p.iFieldId, Name = p.sFieldName }).ToArray();
                }

                IdNamePair[] tagMknFlds = null;
                if (arrHeaderMandatoryFields != null && arrHeaderMandatoryFields.Count() > 0)
                {
                    // Mandatory fields of the FA-tag data type whose master type lies above
                    // FATagGroup. Tag holds that master type so it can be compared with the
                    // preference value.
                    tagMknFlds = arrHeaderMandatoryFields.Where(p => (p.iDataTypeId == Convert.ToByte(MasterDataType.FATag)) && p.iMasterTypeId > (int)MasterType.FATagGroup && p.bMandatory)
                                .ToArray().Select(p => new IdNamePair { ID = p.iFieldId, Name = p.sFieldName, Tag = p.iMasterTypeId }).ToArray();
                }


                // If one of those fields is for the master type held in the preference, the post
                // needs SPD.FATagId, and 0 stops it with "Select <field name>" and -1. Checking
                // stops at the first matching field. A null list is replaced by an empty array, so
                // the loop then does nothing.
                foreach (IdNamePair item in tagMknFlds ?? new IdNamePair[0])
                {
                    try
                    {
                        if (iBatchBinDetails == (int)item.Tag)
                        {
                            if (SPD.FATagId == 0)
                            {
                                strErrorMsg = "Select " + item.Name;
                                return -1;
                            }

                            break;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                object objTemp = null;
                // Every mandatory header field is sent in HeaderExtra with a null value in Tag.
                // When there are none, HeaderExtra is left unset.
                if (headerMndFlds != null && headerMndFlds.Count() > 0)
                {
                    for (int iIndex = 0; iIndex < headerMndFlds.Count(); iIndex++)
                    {
                        try
                        {
                            objTemp = null;
                        }
                        catch (Exception)
                        {


                        }
                        finally
                        {
                            headerMndFlds[iIndex].Tag = objTemp;
                        }
                    }

                    transaction.HeaderExtra = headerMndFlds;
                }
                
                

                // One body per row that passes validation; rows that fail are skipped, not fatal.
                List<TransBody> lstTransBody = new List<TransBody>();


                // For Body 

                foreach (StockReconciliationDetails item in arrStockDiff)
                {
                    // Rows with product id 0 are skipped without adding any message.
                    if (item.ProductId != 0)
                    {

                        #region Unit validation

                        // A unit name, when present, is resolved to an id by exact name in the
                        // unit master (tree 0) and overrides item.Unit. An unknown name adds a
                        // message and skips only this row, so the remaining rows can still post.
                        if (item.UnitName != "" && item.UnitName != null)
                        {
                            DbCommand dbUnitCmd = m_objDB.GetSqlStringCommand("SELECT iMasterId FROM vmCore_Units WHERE sName=@sName AND iTreeId = 0;");
                            m_objDB.AddInParameter(dbUnitCmd, "@sName", DbType.String, item.UnitName);
                            int iUnit = Convert.ToInt32(m_objDB.ExecuteScalar(dbUnitCmd));

                            if (iUnit == 0)
                            {
                                strErrorMsg = strErrorMsg + string.Format(" Selected unit is not defined for product {0} ;", item.ProductName);
                                continue;

                            }
                            else
                            {
                                item.Unit = iUnit;
                            }
                        }

                        #endregion

                        #region Batch Validation

                        // Batch and bin checks run only for stock-journal vouchers: masking with
                        // 0xFF00 keeps bits 8 to 15 of the voucher id, and the result is compared
                        // with the StockJournal type value. The batch must already appear on some
                        // transaction line of this product. LIKE matches it exactly unless it
                        // contains % or _.
                        if ((SPD.VoucherId & 0xFF00) == Convert.ToInt32(VTTYPE.StockJournal) && item.BatchNo != null && item.BatchNo.Length > 0)
                        {
                            string strBatchQuery = string.Format(@"select top 1 iBatchId from tCore_Batch_{0} B
														                        inner join tCore_Indta_{0} I on I.iBodyId = B.iBodyId  where iProduct = {1} and sBatchNo like @sBatchNo",
                                FConvert.GetYearId(iCompId), item.ProductId);

                            DbCommand dbBatchCmd = m_objDB.GetSqlStringCommand(strBatchQuery);
                            m_objDB.AddInParameter(dbBatchCmd, "@sBatchNo", DbType.String, item.BatchNo);
                            object objBatch = m_objDB.ExecuteScalar(dbBatchCmd);
                            // ExecuteScalar returns null when no row matches, so 0 stands for "not
                            // found".
                            int iRetValue = objBatch == null ? 0 : Convert.ToInt32(objBatch);

                            if (iRetValue == 0)
                            {
                                strErrorMsg = strErrorMsg + string.Format(" Batch Not available-- Product: {0} -- BAtch No : {1} ;", item.ProductName, item.BatchNo);
                                continue;
                            }
                        }
                        #endregion
                        #region Bin Validation

                        // Same existence check for bins, matched by bin name in the bin master
                        // rather than by code.
                        if ((SPD.VoucherId & 0xFF00) == Convert.ToInt32(VTTYPE.StockJournal) && item.Bin != null && item.Bin.Length > 0)
                        {
                            string strBinQuery = string.Format(@"select top 1 iBin from tCore_Bins_{0} B
														inner join tCore_Indta_{0} I on I.iBodyId = B.iBodyId
                                        inner join mCore_Bins Bin on Bin.iMasterId = B.iBin
                                        where iProduct = {1} and Bin.sName like @sBinName",
                                FConvert.GetYearId(iCompId), item.ProductId);

                            DbCommand dbBinCmd = m_objDB.GetSqlStringCommand(strBinQuery);
                            m_objDB.AddInParameter(dbBinCmd, "@sBinName", DbType.String, item.Bin);
                            object objBin = m_objDB.ExecuteScalar(dbBinCmd);
                            int iRetValue = objBin == null ? 0 : Convert.ToInt32(objBin);

                            if (iRetValue == 0)
                            {
                                strErrorMsg = strErrorMsg + string.Format(" Bin Not available-- Product: {0} -- Bin : {1} ;", item.ProductName, item.Bin);
                                continue;
                            }
                        }
                        #endregion

                        // Only rows that passed every check reach FillBodyDetails.
                        lstTransBody.Add(FillBodyDetails(item, SPD, iCompId, tagFlds));
                    }
                }

                // If every row was skipped, the accumulated messages (or a default text when there
                // are none) are written to the audit entry and -1 is returned.
                if(lstTransBody.Count <= 0)
                {
                    strErrorMsg = strErrorMsg.Length > 0 ? strErrorMsg : " Selected products are not present in company. Not able to post the voucher.";

                    objlog.ActionType = AuditActionType.Success;
                    objlog.Message = strErrorMsg;
                    objUtils.UpdateLog(objlog, iCompId, iAuditTrailId, m_objCalType);

                    return -1;
                }

                transaction.BodyData = lstTransBody.ToArray();

                Transactions.BL.Transactions txn = new Transactions.BL.Transactions();
                // The flag is copied over so the posting logic sees the same setting as this
                // instance.
                txn.bInfPresent = bInfPresent;


                Transaction trn = new Focus.Transactions.DataStructs.Transaction();
                // A deep copy is taken before the first PostVoucher call. The suspended retry
                // below therefore starts from the transaction as built here, independent of any
                // change the first call makes to its argument.
                trn = ExtensionMethods.DeepCopy<Transaction>(transaction);

                VoucherPostStatus tres = null;
                // First attempt: a normal post. On success the error text is cleared, the audit
                // entry records the new header id, and 1 is returned.
                tres = txn.PostVoucher(transaction, m_iLogId, iCompId, SPD.UserId, ref strErrorMsg, false, false);

                if (tres.Posted)
                {
                    strErrorMsg = "";
                    // Audit Trail
                    objlog.ActionType = AuditActionType.Success;
                    objlog.RecordId = tres.HeaderId;
                    objlog.Message = "Voucher posted sucessfully";
                    objUtils.UpdateLog(objlog, iCompId, iAuditTrailId, m_objCalType);

                    return 1;
                }

                tres = null;
                // Second attempt: the same content with the Suspended flag set, posted from the
                // untouched copy. Success is handled the same way, with a suspended-mode audit
                // message.
                trn.Header.Flags.Suspended = true;
                tres = txn.PostVoucher(trn, m_iLogId, iCompId, SPD.UserId, ref strErrorMsg, false, false);
                if (tres.Posted)
                {
                    // Audit Trail
                    objlog.ActionType = AuditActionType.Success;
                    objlog.RecordId = tres.HeaderId;
                    objlog.Message = "Voucher posted sucessfully in suspend mode";
                    objUtils.UpdateLog(objlog, iCompId, iAuditTrailId, m_objCalType);
                    strErrorMsg = "";
                    return 1;
                }

                // Neither attempt posted. If PostVoucher left no message, the first entry of
                // tres.Messages becomes the error; -1 is returned either way, and the audit entry
                // is updated only in this case.
                if (strErrorMsg.ToString() == "")
                {
                    strErrorMsg = strErrorMsg + Convert.ToString(tres.Messages[0]);
                    // Audit Trail
                    objlog.ActionType = AuditActionType.Success;
                    objlog.RecordId = tres.HeaderId;
                    objlog.Message = strErrorMsg;
                    objUtils.UpdateLog(objlog, iCompId, iAuditTrailId, m_objCalType);
                    return -1;
                }

                return -1;

            }
            catch (Exception expExec)
            {
                // The exception text is appended to any row messages gathered so far, not
                // substituted for them.
                strErrorMsg = strErrorMsg + expExec.ToString();
                return (-1);
            }
            finally
            {
                // Closes the shared connection on every exit, including the early returns above.
                m_Connection.Close();
            }
        }

        /// <summary>
        /// Fill the Header Details for the Transaction
        /// </summary>
        /// <param name="iVoucherType"></param>
        /// <param name="iDate"></param>
        /// <param name="iUserId"></param>
        /// <returns></returns>
        private TransHeader FillHeaderDetails(int iVoucherType, int iDate, int iUserId)
        {

            // Builds a minimal header. Flags is created and attached first because Approved and
            // Suspended are set through it; the date is the integer date supplied by the caller.
            TransHeader transHeader = new TransHeader();
            VoucherFlags flag = new VoucherFlags();

            transHeader.Flags = flag;
            transHeader.VoucherType = iVoucherType;
            transHeader.Date = iDate;
            transHeader.Flags.Approved = false;
            transHeader.Flags.Suspended = false;
            transHeader.EnteredBy = iUserId;

            return transHeader;

        }

        /// <summary>
        /// Fill the Body Details for the Transaction
        /// </summary>
        /// <param name="SRD"></param>
        /// <param name="SPD"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="arrBodyMandatoryFields"></param>
        /// <returns></returns>
        private TransBody FillBodyDetails(StockReconciliationDetails SRD, StockPostDetails SPD, int iCompanyId, IdNamePair[] arrBodyMandatoryFields)
        {
            TransBody transbody = new TransBody();
            TransSales transSales = new TransSales();
            // IsPhysicalStockPosting posts the counted quantity itself, otherwise the difference.
            // Only the magnitude is used below, so differences of -12 and +12 produce the same
            // quantities.
            decimal dblQty = SPD.IsPhysicalStockPosting ? SRD.PhysicalStock : SRD.Difference;

            #region Bins

            // Bin modes send a single bin entry with the row's bin id, bin name and absolute
            // quantity.
            if (SPD.iBatchBinType == BatchBinType.MultipleBin || SPD.iBatchBinType == BatchBinType.BatchWithBin)
            {
                BinsQuantity[] arrBinDetils = new BinsQuantity[1];

                arrBinDetils[0] = new BinsQuantity(){ 
                                                        BinId = SRD.BinId, 
                                                        BinName = SRD.Bin, 
                                                        Quantity = Math.Abs(dblQty)
                                                    };
                transSales.BinsData = arrBinDetils;
            }

            #endregion


            #region Batch

            // Batch modes send batch data only when BatchNo is not null. An empty string still
            // counts as present.
            if (SPD.iBatchBinType == BatchBinType.MultipleBatch || SPD.iBatchBinType == BatchBinType.BatchWithBin)
            {
                if (SRD.BatchNo != null)
                {
                    BatchData batchData1 = new BatchData();

                    batchData1.BatchNo = SRD.BatchNo;
                    // Expiry and manufacture dates are built from the row's integer dates in
                    // m_objCalType.
                    batchData1.ExpDate = new Date(SRD.ExpiryDate, m_objCalType);
                    batchData1.MfgDate = new Date(SRD.MfDate, m_objCalType);
                    batchData1.BatchId = SRD.BatchId;
                    batchData1.Value1 = SRD.Value1;
                    batchData1.Value2 = SRD.Value2;
                    batchData1.Qty = Math.Abs(dblQty);

                    transSales.BatchNo = batchData1;
                }
            }

            #endregion



            string strErrorMsg = "";
           
            // The conversion factor is fetched before Quantity is set. Its error text goes into a
            // local string that is dropped, so a failed lookup simply returns 0.
            decimal dblUnitConvVal = GetUnitConversionValue(SRD.ProductId, SRD.Unit, ref strErrorMsg, iCompanyId);
            transSales.Product = SRD.ProductId;
            transSales.Unit = SRD.Unit;
            transSales.Rate = SRD.Rate;
            transSales.OrigRate = SRD.Rate;

            // Quantity is expressed in the row's unit: base 12 with factor 6 gives 2. A factor of
            // 1 or less, including 0 from a failed lookup, leaves Quantity equal to the base
            // quantity.
            if (dblUnitConvVal > 1)
            {
                transSales.Quantity = Math.Abs(dblQty) / dblUnitConvVal;
            }
            else
            {
                transSales.Quantity = Math.Abs(dblQty);
            }
            
            // BaseQuantity is always the absolute base quantity, whatever the unit.
            transSales.BaseQuantity = Math.Abs(dblQty);

            transbody.Sales = transSales;
            // The inventory tag comes from the row; the FA tag comes from SPD and is the same for
            // every body.
            transbody.InvTag = SRD.InvTagId;
            transbody.FATag = SPD.FATagId;

            #region Fill Body fields

            object objTemp = null;
            // Each reference field passed in gets a value in BodyExtra: the product name for
            // DESCRIPTION or SDESCRIPTION (compared in any case), null for all others. A null
            // field name makes ToUpper throw, and the catch turns that into a null value; the
            // finally still adds the field.
            if (arrBodyMandatoryFields != null && arrBodyMandatoryFields.Count() > 0)
            {
                List<IdNamePair> lstBodyFields = new List<IdNamePair>();
                for (int iIndex = 0; iIndex < arrBodyMandatoryFields.Count(); iIndex++)
                {
                    IdNamePair bodyFields = new IdNamePair();
                    bodyFields.ID = arrBodyMandatoryFields[iIndex].ID;
                    bodyFields.Name = arrBodyMandatoryFields[iIndex].Name;
                    objTemp = null;

                    try
                    {
                        switch (arrBodyMandatoryFields[iIndex].Name.ToUpper())
                        {
                            case "DESCRIPTION":
                            case "SDESCRIPTION":
                                objTemp = SRD.ProductName;
                                break;

                            default:
                                objTemp = null;
                                break;
                        }

                    }
                    catch
                    {
                        objTemp = null;
                    }
                    finally
                    {
                        bodyFields.Tag = objTemp;
                        lstBodyFields.Add(bodyFields);
                    }
                }
                transbody.BodyExtra = lstBodyFields.ToArray();
            }

            #endregion Fill Body Fields
            // The body's account code is the product's own account, looked up per row.
            int iRecFA1 = new Transactions.BL.Transactions().GetProductAccount(SRD.ProductId, ProdAccountTypes.ProductAccount, iCompanyId);
            transbody.Code = iRecFA1;

            return transbody;
        }

        /// <summary>
        /// Get the Unit conversion value based on the product and unit
        /// </summary>
        /// <param name="iProductId"></param>
        /// <param name="iUnitId"></param>
        /// <param name="strErrorMsg"></param>
        /// <param name="iCompanyId"></param>
        public decimal GetUnitConversionValue(int iProductId, int iUnitId, ref string strErrorMsg, int iCompanyId)
        {
            // Returns how many base units one iUnitId holds for the product. It gives 1 when the
            // unit is the base unit, 0 with a message when the product has no base unit or an
            // error occurs, and otherwise fXFactor + fAdditionalQty. It reassigns the shared
            // m_objDB; during posting it is called with the same company id.
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection objCon = null;

            try
            {
                objCon = m_objDB.CreateConnection();
                objCon.Open();

                int iBaseUnitId = 0;
                string strSqlQuery = string.Format(@"Select iDefaultBaseUnit from muCore_Product_Units  where iMasterId = {0}", iProductId);
                // The product's default base unit. A missing row gives null, which converts to 0.
                iBaseUnitId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strSqlQuery));

                # region Unit Validation
                if (iBaseUnitId == 0)
                {
                    strErrorMsg = string.Format("Default base unit is not defined for product");
                    return 0;
                }
                else
                {
                    if (iBaseUnitId == iUnitId)
                    {
                        return 1;
                    }
                }

                #endregion
                // A conversion row for this product is used when one exists; otherwise the row
                // with iProductId 0 serves as the general conversion between the two units. With
                // neither row, the scalar is null and converts to 0. For example, factor 5 plus
                // additional quantity 1 gives 6.
                strSqlQuery = string.Format(@"if(select count(*) from mCore_UnitConversion  Where iBaseUnitId = {2} and iUnitId = {0} and iProductId = {1})>0
                                                begin
	                                                select fXFactor+fAdditionalQty as XFactor from mCore_UnitConversion
	                                                 Where iBaseUnitId = {2} and iUnitId = {0} and iProductId = {1}
                                                end
                                                else
                                                begin
	                                                select fXFactor+fAdditionalQty as XFactor from mCore_UnitConversion
	                                                Where iBaseUnitId = {2} and iUnitId = {0} and iProductId = 0
                                                end ", iUnitId, iProductId, iBaseUnitId);

                Decimal decXfactor = Convert.ToDecimal(m_objDB.ExecuteScalar(CommandType.Text, strSqlQuery));

                return decXfactor;
            }
            catch (Exception expExec)
            {
                strErrorMsg = expExec.ToString();
                // Any exception returns 0, with the full exception text in strErrorMsg.
                return 0;
            }
            finally
            {
                // objCon is opened only to be closed here; the queries above run through m_objDB.
                if (objCon.State == ConnectionState.Open)
                {
                    objCon.Close();
                }
            }
        }
        /// <summary>
        /// Page size shared by the paging queries and GetPageData. Page n covers rows (n-1)×20+1 to
        /// n×20.
        /// </summary>
        public int m_iRecordsPerPage = 20;
        /// <summary>
        /// Get Stock Details List With Paging
        /// </summary>
        /// <param name="strFilterQuery"></param>
        /// <param name="strProdFilter"></param>
        /// <param name="arrProdDet"></param>
        /// <param name="iCompId"></param>
        /// <param name="iUserId"></param>
        /// <param name="BBType"></param>
        /// <param name="iPageNo"></param>
        /// <param name="iErrorNo"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public StockDetails[] GetStockDetailsWithPaging_old(string strFilterQuery, string strProdFilter, ref StockDetails[] arrProdDet,
                                int iCompId, int iUserId, BatchBinType BBType, int iPageNo, ref int iErrorNo, ref string strErrorMsg)
        {

            List<StockDetails> lstStockDet = new List<StockDetails>();
            List<StockDetails> lstProdDet = new List<StockDetails>();

            try
            {
                // Create Database
                m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompId);

                m_Connection = m_objDB.CreateConnection();
                m_Connection.Open();

                // Numbers every row by code, name and product id (descending on id) and counts all
                // of them with count(*) over(). The outer query keeps rows numbered after the page
                // offset, drops rows whose issues and receipts cancel out, and takes the first
                // page-size rows. The zero filter is applied after numbering, so iRowCount
                // includes zero-balance rows.
                string strQuery = string.Format(@"Select  Top {0} *  from(
                select ROW_NUMBER() OVER(ORDER BY  sCode,sName,iProduct desc) Sequence ,*,count(*) over() iRowCount from ( ", m_iRecordsPerPage);

                // Offset example: page 3 keeps Sequence > 40.
                string strQuery1 = string.Format(@" ) as aa 
                                        ) As InnerTable where Sequence > {0} and (fQiss + fQrec) <> 0  order by Sequence asc  ", (iPageNo - 1) * m_iRecordsPerPage);

                // tags for finding the bins are configured or Not 
                string strBBSql = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};",
                    FConvert.GetYearId(iCompId), Convert.ToInt32(PreferenceCategories.Rounding), Convert.ToInt32(Tags.BatchBin));
                Int32 iBatchBinDetails = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strBBSql));
                                
                // The default filter starts with WHERE because in these templates it follows the
                // last join directly. A caller's filter must do the same.
                if (strFilterQuery == null || (strFilterQuery != null && strFilterQuery.Length == 0))
                {
                    strFilterQuery = string.Format("WHERE iDate <= {0}", new Date().GetToday(m_objCalType).Value);
                }

                
                string strSql = string.Empty;

                // Same tag handling as the other reads, but written inline: a tag join with InvTag
                // columns, or empty tag columns.
                if (iBatchBinDetails > 0)
                {
                    string strInvTagTableName = GetInvTagTableName(ref m_objDB, iBatchBinDetails, iCompId);
                    strSql = string.Format(@"SELECT  vCore_ibals_{1}.iProduct, vCore_ibals_{1}.iInvTag, Sum(vCore_ibals_{1}.fQiss) fQiss, 
                                                       Sum(vCore_ibals_{1}.fQrec) fQrec,vmCore_Product.sName, vmCore_Product.sCode,
                                                       InvTag.sCode As InvTagCode,InvTag.sName As InvTagName, isnull(vmCore_Product.iDefaultBaseUnit,0) Unit,mCore_Units.sName UnitName
                                               FROM    vCore_ibals_{1} JOIN  
                                                       vmCore_Product ON vmCore_Product.iMasterId = vCore_ibals_{1}.iProduct and iTreeId = 0 JOIN 
                                                       {2} InvTag ON InvTag.iMasterId= vCore_ibals_{1}.iInvTag Join
                                                        mCore_Units On mCore_Units.iMasterId=vmCore_Product.iDefaultBaseUnit {0}
                                               Group By vCore_ibals_{1}.iProduct, vCore_ibals_{1}.iInvTag, vmCore_Product.sName, vmCore_Product.sCode,
                                                       InvTag.sCode,InvTag.sName, vmCore_Product.iDefaultBaseUnit,mCore_Units.sName ", strFilterQuery, FConvert.GetYearId(iCompId), strInvTagTableName);
                }
                else
                {
                    strSql = string.Format(@"SELECT   vCore_ibals_{1}.iProduct, vCore_ibals_{1}.iInvTag, Sum(vCore_ibals_{1}.fQiss) fQiss, 
                                                        Sum(vCore_ibals_{1}.fQrec) fQrec,vmCore_Product.sName, vmCore_Product.sCode ,'' As InvTagCode,'' As InvTagName,
                                                        isnull(vmCore_Product.iDefaultBaseUnit,0) Unit,mCore_Units.sName UnitName
                                               FROM     vCore_ibals_{1} JOIN  
                                                        vmCore_Product ON vmCore_Product.iMasterId = vCore_ibals_{1}.iProduct and iTreeId = 0 Join
                                                        mCore_Units On mCore_Units.iMasterId=vmCore_Product.iDefaultBaseUnit {0}
                                               Group By vCore_ibals_{1}.iProduct, vCore_ibals_{1}.iInvTag ,vmCore_Product.sName, vmCore_Product.sCode, 
                                                        vmCore_Product.iDefaultBaseUnit,mCore_Units.sName ", strFilterQuery, FConvert.GetYearId(iCompId));
                }

                // The inner query is placed between the numbering wrapper and the paging tail, so
                // the grouped rows become the derived table aa.
                strSql = string.Format("{0} {1} {2}", strQuery, strSql, strQuery1);


                IDataReader reader = m_objDB.ExecuteReader(CommandType.Text, strSql);
                Transactions.BL.Transactions txn = new Transactions.BL.Transactions();

                while (reader.Read())
                {
                    Decimal Issues = 0;
                    Decimal Receipts = 0;
                    Decimal StockInHand = 0;
                    // Each page row is priced the same way as in GetStockDetails, with GetStock
                    // giving the average cost and GetRates the purchase price.
                    StockInHand = txn.GetStock(Convert.ToInt32(reader["iProduct"]), new Date().GetToday(m_objCalType).Value, ref Issues, ref Receipts, true, Convert.ToInt32(reader["iInvTag"]),  0, ref StockInHand, 0, 0, 0, iCompId, iUserId, true, m_objDB, true, false);
                    Decimal[] dblRates = new CoreMasters.BL.PriceBook().GetRates(0, Convert.ToInt32(reader["iProduct"]), Convert.ToInt32(reader["iInvTag"]), new Date().GetToday(m_objCalType).Value, 0, 0, 0, new int[1], false, ref strErrorMsg, iCompId, CoreMasters.DataStructs.RateType.PurchasePrice);

                    // SNo comes from the SQL row number and RowCount from the window count, so a
                    // grid can show a row's position and the total.
                    lstStockDet.Add(new StockDetails
                    {
                        ProductId = Convert.ToInt32(reader["iProduct"]),
                        ProductCode = Convert.ToString(reader["sCode"]),
                        ProductName = Convert.ToString(reader["sName"]),
                        IssuedQuantity = Convert.ToDecimal(reader["fQiss"]),
                        RecievedQuantity = Convert.ToDecimal(reader["fQrec"]),
                        Quantity = Convert.ToDecimal(reader["fQrec"]) + Convert.ToDecimal(reader["fQiss"]),
                        InvTagId = Convert.ToInt32(reader["iInvTag"]),
                        InvTagCode = Convert.ToString(reader["InvTagCode"]),
                        InvTagName = Convert.ToString(reader["InvTagName"]),
                        AverageCost = Math.Round(StockInHand, 2),
                        TotalCost = StockInHand * 1,
                        Rate = Math.Round(dblRates[0], 2),
                        TotalSalesValuet = dblRates[0],
                        Unit = Convert.ToInt32(reader["Unit"]),
                        RowCount = Convert.ToInt32(reader["iRowCount"]),
                        UnitName = reader["UnitName"].ToString(),
                        SNo=reader["Sequence"].ToString()

                    });
                }

                // If Product Filter is not null or "" then Fill the Array of Products 
                if (strProdFilter != null)
                {
                    strSql = string.Format(@"SELECT iMasterId, sName, sCode FROM vmCore_Product {0} AND iMasterId > 0 AND bGroup = 0 AND iTreeId = 0 And
                                                   iMasterId in ({1}) ;", strProdFilter, string.Format(@"SELECT   Distinct iProduct from  vCore_ibals_{0}", FConvert.GetYearId(iCompId)));

                    reader = m_objDB.ExecuteReader(CommandType.Text, strSql);

                    while (reader.Read())
                    {
                        lstProdDet.Add(new StockDetails
                        {
                            ProductId = Convert.ToInt32(reader["iMasterId"]),
                            ProductCode = Convert.ToString(reader["sCode"]),
                            ProductName = Convert.ToString(reader["sName"]),

                        });
                    }

                    // arrProdDet is replaced only when strProdFilter is not null; the filter must
                    // supply its own WHERE before the appended AND.
                    arrProdDet = lstProdDet.ToArray();
                }

                reader.Close();
                m_Connection.Close();

            }
            catch (Exception expExec)
            {
                iErrorNo = -1;
                strErrorMsg = expExec.Message;
            }
            finally
            {
                if (m_Connection != null && m_Connection.State == ConnectionState.Open)
                    m_Connection.Close();
            }
            return lstStockDet.ToArray();
        }

        /// <summary>
        /// Get Stock Details With Paging
        /// </summary>
        /// <param name="strFilterQuery"></param>
        /// <param name="strProdFilter"></param>
        /// <param name="arrProdDet"></param>
        /// <param name="iCompId"></param>
        /// <param name="iUserId"></param>
        /// <param name="BBType"></param>
        /// <param name="iPageNo"></param>
        /// <param name="iErrorNo"></param>
        /// <param name="strErrorMsg"></param>
        /// <param name="bEnablePaging"></param>
        /// <returns></returns>
        public StockReconciliationDetails[] GetStockDetailsWithPaging(string strFilterQuery, string strProdFilter, ref StockDetails[] arrProdDet,
                                    int iCompId, int iUserId, BatchBinType BBType, int iPageNo, ref int iErrorNo, ref string strErrorMsg, 
                                    bool bEnablePaging = true, bool bShowZeroStock = false, string strDateFilter = "", bool m_bSelectAllForExport = false)
        {

            // Same audit pattern as GetStockDetails; the finally block marks it Success on every
            // path.
            SecurityLog objlog = new SecurityLog();
            objlog.ModuleId = MenuTypes.Stock;
            objlog.ScreenId = (int)StockSubScreens.StockReconciliation;
            objlog.RecordId = 0;
            objlog.Source = this.m_eActionSource;
            objlog.LogId = m_iLogId;
            objlog.ActionType = AuditActionType.Log;
            objlog.ActionId = LogActions.GetStockDetails;

            Utilities objUtls = new Utilities();
            Int32 iAuditTrailId = objUtls.UpdateLog(objlog, iCompId, 0, m_objCalType);


            List<StockReconciliationDetails> lstStockReconcDet = new List<StockReconciliationDetails>();
            List<StockDetails> lstProdDet = new List<StockDetails>();

            try
            {
                // Create Database
                m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompId);

                m_Connection = m_objDB.CreateConnection();
                m_Connection.Open();

                // strQuery numbers rows by code, name and product id and takes one page with TOP;
                // strQueryFullList numbers rows without TOP. strQuery1 closes with no filter,
                // while strQuery2 keeps nonzero BaseQuantity past the page offset. The nonzero
                // filter sits in the middle select, so the numbering and the count cover only
                // nonzero rows: with 45 such rows, page 3 returns Sequence 41 to 45 and iRowCount
                // 45.
                string strQuery = string.Format(@"Select  Top {0} *  from(               
select ROW_NUMBER() OVER(ORDER BY sCode,sName,iProduct asc) Sequence ,*,count(*) over() iRowCount from ( ", m_iRecordsPerPage);

                string strQueryFullList = string.Format(@"Select *  from(               
select ROW_NUMBER() OVER(ORDER BY sCode,sName,iProduct asc) Sequence ,*,count(*) over() iRowCount from ( ");

                string strQuery1 = string.Format(@" ) as aa ) As InnerTable");

                string strQuery2 = string.Format(@" ) as aa where aa.BaseQuantity <> 0
                                        ) As InnerTable where Sequence > {0} order by Sequence asc  ", (iPageNo - 1) * m_iRecordsPerPage);


                // tags for finding the bins are configured or Not 
                string strBBSql = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};",
                    FConvert.GetYearId(iCompId), Convert.ToInt32(PreferenceCategories.Rounding), Convert.ToInt32(Tags.BatchBin));
                Int32 iBatchBinDetails = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strBBSql));


                // An empty filter becomes today's as-of date, except when zero stock is shown,
                // where it stays empty. A caller's filter has every "WHERE" replaced with " And ",
                // so it can follow the template's own conditions: "WHERE iDate <= 5" becomes " And
                // iDate <= 5".
                if (strFilterQuery == null || (strFilterQuery != null && strFilterQuery.Length == 0))
                {
                    if (!bShowZeroStock)
                    {
                        strFilterQuery = string.Format("and iDate <= {0}", new Date().GetToday(m_objCalType).Value);
                    }
                }
                else
                {
                    strFilterQuery = strFilterQuery.Replace("WHERE", " And ");
                }

                // strDateFilter must not be null, because Replace is called on it unconditionally.
                strDateFilter = strDateFilter.Replace("WHERE", " And ");
                string strSql = "";
                string strInvTagTableName = string.Empty;
                string strTagIdColumns = string.Empty;
                string strGroupTagColumns = string.Empty;
                string strJoinTable = string.Empty;

                // With a tag master, the join is a left join when zero stock is shown, so rows
                // without a tag are kept and isnull turns the missing code and name into empty
                // strings; otherwise it is an inner join. Without a tag, the columns are empty
                // literals and nothing is grouped.
                if (iBatchBinDetails > 0)
                {
                    string strInvTagTable = GetInvTagTableName(ref m_objDB, iBatchBinDetails, iCompId);

                    strInvTagTableName = string.Format("{2} Join {1} InvTag ON InvTag.iMasterId= tCore_Data_{0}.iInvTag ", FConvert.GetYearId(iCompId), strInvTagTable, !bShowZeroStock ? "" : " left ");
                    strTagIdColumns = " ,isnull(InvTag.sCode,'') As InvTagCode,isnull(InvTag.sName,'') As InvTagName";
                    strGroupTagColumns = " ,InvTag.sCode, InvTag.sName";
                }
                else
                {
                    strInvTagTableName = "";
                    strTagIdColumns = " ,'' As InvTagCode,'' As InvTagName";
                    strGroupTagColumns = "";
                }

                // The product tree table is joined only when the filter mentions iParentId, which
                // is the only case where the filter refers to one of its columns.
                strJoinTable = strFilterQuery.Contains("iParentId") ? "Join mCore_ProductTreeDetails ON mCore_Product.iMasterId = mCore_ProductTreeDetails.iMasterId" : "";

                if (BBType == BatchBinType.ShowCurrentBalance)
                {
                    // Current balance from transaction lines in base units, per product, tag and
                    // default base unit, with blank batch and bin columns so every mode yields the
                    // same column set.
                    if (!bShowZeroStock)
                    {                        
                        strSql = string.Format(@"
Select tCore_Indta_{0}.iProduct, mCore_Product.sCode, mCore_Product.sName, tCore_Data_{0}.iInvTag, isnull(muCore_Product_Units.iDefaultBaseUnit,0) iUnit, mCore_Units.sName UnitName, Sum(tCore_Indta_{0}.fQuantityInBase) BaseQuantity,
0 iBatchId,'' sBatchNo, 0 AS iBin,'' BinName, 0 iExpiryDate {1}
From tCore_Data_{0}  
join tCore_Indta_{0}  on tCore_Indta_{0}.iBodyId = tCore_Data_0.iBodyId 
join tCore_Header_{0}  on tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId And tCore_Header_{0}.bSuspended = 0  
Join mCore_Product ON mCore_Product.iMasterId = tCore_Indta_{0}.iProduct
join muCore_Product_Units on muCore_Product_Units.iMasterId=mCore_Product.iMasterId
{5}
join mCore_Units on mCore_Units.iMasterId = muCore_Product_Units.iDefaultBaseUnit
{2} 
where mCore_Product.iStatus <> 1 and bUpdateStocks =1 and bSuspendUpdateStocks = 0 and bSuspended=0 and bCancelled=0  {4} and tCore_Data_0.iAuthStatus <2  
Group by tCore_Indta_{0}.iProduct, mCore_Product.sCode, mCore_Product.sName, tCore_Data_{0}.iInvTag,muCore_Product_Units.iDefaultBaseUnit, mCore_Units.sName {3}", FConvert.GetYearId(iCompId),strTagIdColumns, strInvTagTableName, strGroupTagColumns, strFilterQuery, strJoinTable);
                    }
                    else
                    {
                        // Zero-stock listing: strQuery2 is rebuilt without the nonzero condition
                        // so zero rows survive paging, and the product master is right-joined so
                        // product rows are brought into the result even without lines. Missing
                        // quantities, units and tags are turned into 0 or empty by isnull.
                        strQuery2 = string.Format(@" ) as aa
                                        ) As InnerTable where Sequence > {0} order by Sequence asc  ", (iPageNo - 1) * m_iRecordsPerPage);

                        strSql = string.Format(@"
                        Select mCore_Product.iMasterId iProduct, mCore_Product.sCode, mCore_Product.sName, isnull(tCore_Data_{0}.iInvTag,0) iInvTag, 
                        isnull(muCore_Product_Units.iDefaultBaseUnit,0) iUnit, ISNULL(mCore_Units.sName,'') UnitName, ISNULL(Sum(tCore_Indta_0.fQuantityInBase),0) BaseQuantity,
                        0 iBatchId,'' sBatchNo, 0 AS iBin,'' BinName, 0 iExpiryDate {1}
                        From tCore_Data_{0}  
                        join tCore_Indta_{0}  on tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId 
                        join tCore_Header_{0}  on tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId And tCore_Header_{0}.bSuspended = 0 AND bUpdateStocks =1 and bSuspendUpdateStocks = 0 and bCancelled=0 
                        Right Join mCore_Product ON mCore_Product.iMasterId = tCore_Indta_{0}.iProduct
                        join muCore_Product_Units on muCore_Product_Units.iMasterId=mCore_Product.iMasterId
                        join mCore_Units on mCore_Units.iMasterId = muCore_Product_Units.iDefaultBaseUnit
                        {5}  
                        {2} 
                        where mCore_Product.bGroup = 0 and mCore_Product.iStatus <> 5 and mCore_Product.iStatus <> 1 and mCore_Product.iMasterId <> 0 and mCore_Product.iAuthStatus = 1  {4} and tCore_Data_0.iAuthStatus <2 
                        Group by mCore_Product.iMasterId, mCore_Product.sCode, mCore_Product.sName, tCore_Data_{0}.iInvTag,muCore_Product_Units.iDefaultBaseUnit, mCore_Units.sName  {3}", 
                        FConvert.GetYearId(iCompId), strTagIdColumns, strInvTagTableName, strGroupTagColumns, strFilterQuery, strJoinTable, strDateFilter);
  
                    }
                }
                else if (BBType == BatchBinType.MultipleBatch)
                {
                    
                        // MultipleBatch: base quantities per product, tag, unit, batch and batch
                        // expiry date, over positive batch ids.
                        strSql = string.Format(@"
Select tCore_Indta_{0}.iProduct,mCore_Product.sCode, mCore_Product.sName, tCore_Data_{0}.iInvTag,isnull(muCore_Product_Units.iDefaultBaseUnit,0) iUnit, mCore_Units.sName UnitName, Sum(tCore_Indta_{0}.fQuantityInBase) BaseQuantity,
iBatchId,sBatchNo,0 AS iBin, '' BinName, Batch.iExpiryDate iExpiryDate {1}
From tCore_Data_{0}  
join tCore_Indta_{0}  on tCore_Indta_{0}.iBodyId = tCore_Data_0.iBodyId 
join tCore_Header_{0}  on tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId And tCore_Header_{0}.bSuspended = 0  
Join tCore_Batch_{0} Batch   on Batch.iBodyId = tCore_Data_{0}.iBodyId 
Join mCore_Product ON mCore_Product.iMasterId = tCore_Indta_{0}.iProduct  
Join muCore_Product_Units ON muCore_Product_Units.iMasterId = mCore_Product.iMasterId  
{5}
join mCore_Units on mCore_Units.iMasterId = muCore_Product_Units.iDefaultBaseUnit
{2} 
where  mCore_Product.iStatus <> 1 and bUpdateStocks =1 and bSuspendUpdateStocks = 0 and bSuspended=0 and bCancelled=0 and tCore_Data_0.iAuthStatus <2 and Batch.iBatchId > 0 {4} 
Group by tCore_Indta_{0}.iProduct,mCore_Product.sCode, mCore_Product.sName,muCore_Product_Units.iDefaultBaseUnit, tCore_Data_{0}.iInvTag,muCore_Product_Units.iDefaultBaseUnit,mCore_Units.sName, iBatchId,sBatchNo,  Batch.iExpiryDate {3}", FConvert.GetYearId(iCompId),
                            strTagIdColumns, strInvTagTableName, strGroupTagColumns, strFilterQuery, strJoinTable);
                }
                else if (BBType == BatchBinType.MultipleBin)
                {
                    // MultipleBin: bin quantities per bin, product, tag and default unit. The bin
                    // name goes into BinName and later into Bin.
                    strSql = string.Format(@"Select 
tCore_Indta_{0}.iProduct,mCore_Product.sCode, mCore_Product.sName,tCore_Data_{0}.iInvTag, isnull(muCore_Product_Units.iDefaultBaseUnit,0) iUnit, mCore_Units.sName UnitName, Sum(tCore_Bins_{0}.fQuantity) BaseQuantity,
0 iBatchId, '' sBatchNo, tCore_Bins_{0}.iBin, mCore_Bins.sName BinName,0 iExpiryDate {1}
From     tCore_Bins_{0}   
Join tCore_Data_{0}  on tCore_Data_{0}.iBodyId = tCore_Bins_{0}.iBodyId and tCore_Data_{0}.iAuthStatus=1  
Join tCore_Indta_{0}  on tCore_Indta_{0}.iBodyId = tCore_Bins_{0}.iBodyId 
join tCore_Header_{0}  on tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId And tCore_Header_{0}.bSuspended = 0                     
Join mCore_Product ON mCore_Product.iMasterId = tCore_Indta_{0}.iProduct 
join muCore_Product_Units on muCore_Product_Units.iMasterId=mCore_Product.iMasterId 
{5}
join mCore_Units on mCore_Units.iMasterId = muCore_Product_Units.iDefaultBaseUnit
join mCore_Bins on mCore_Bins.iMasterId = tCore_Bins_{0}.iBin
{2}    
where  mCore_Product.iStatus <> 1 and bUpdateStocks =1 and bSuspendUpdateStocks = 0 and bSuspended=0 and bCancelled=0 and tCore_Data_0.iAuthStatus <2 {4} 
Group by tCore_Bins_{0}.iBin, mCore_Bins.sName, tCore_Indta_{0}.iProduct,mCore_Product.sCode, mCore_Product.sName,tCore_Data_{0}.iInvTag,muCore_Product_Units.iDefaultBaseUnit,mCore_Units.sName {3}", FConvert.GetYearId(iCompId),
                            strTagIdColumns, strInvTagTableName, strGroupTagColumns, strFilterQuery, strJoinTable);
                }
                else if (BBType == BatchBinType.BatchWithBin)
                {
                    // BatchWithBin: bin quantities per bin, batch and expiry date, over positive
                    // batch ids.
                    strSql = string.Format(@"Select  
tCore_Indta_{0}.iProduct,mCore_Product.sCode, mCore_Product.sName, tCore_Data_{0}.iInvTag,isnull(muCore_Product_Units.iDefaultBaseUnit,0) iUnit, mCore_Units.sName UnitName, Sum(tCore_Bins_{0}.fQuantity) BaseQuantity,
iBatchId,sBatchNo, tCore_Bins_{0}.iBin,mCore_Bins.sName BinName,  Batch.iExpiryDate iExpiryDate {1}
From     tCore_Bins_{0}  Join 
tCore_Data_{0}  on tCore_Data_{0}.iBodyId = tCore_Bins_{0}.iBodyId and tCore_Data_{0}.iAuthStatus=1 Join 
tCore_Indta_{0}  on tCore_Indta_{0}.iBodyId = tCore_Bins_{0}.iBodyId join
tCore_Header_{0}  on tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId And tCore_Header_{0}.bSuspended = 0 join
tCore_Batch_{0} Batch  on Batch.iBodyId =tCore_Bins_{0}.iBodyId 
Join mCore_Product ON mCore_Product.iMasterId = tCore_Indta_{0}.iProduct 
join muCore_Product_Units on muCore_Product_Units.iMasterId=mCore_Product.iMasterId 
{5}
join mCore_Units on mCore_Units.iMasterId = muCore_Product_Units.iDefaultBaseUnit
join mCore_Bins on mCore_Bins.iMasterId = tCore_Bins_{0}.iBin
{2}                    
where  mCore_Product.iStatus <> 1 and bUpdateStocks =1 and bSuspendUpdateStocks = 0 and bSuspended=0 and bCancelled=0 and tCore_Data_0.iAuthStatus <2 and Batch.iBatchId > 0   {4} 
Group by tCore_Bins_{0}.iBin, mCore_Bins.sName, iBatchId,sBatchNo, tCore_Indta_{0}.iProduct,mCore_Product.sCode, mCore_Product.sName,tCore_Data_{0}.iInvTag, 
 muCore_Product_Units.iDefaultBaseUnit,mCore_Units.sName,  Batch.iExpiryDate {3}", FConvert.GetYearId(iCompId),
                            strTagIdColumns, strInvTagTableName, strGroupTagColumns, strFilterQuery, strJoinTable);
                }

                // Paged reads use strQuery with strQuery2. Unpaged reads use strQueryFullList with
                // strQuery2 only for export-all without zero stock, so the offset still applies
                // (page 1 gives Sequence > 0, keeping every row); otherwise they use strQuery1,
                // which keeps every row, including zero ones.
                if(bEnablePaging)
                {
                    strSql = string.Format("{0} {1} {2}", strQuery, strSql, strQuery2);
                }
                else
                {
                    if (!bEnablePaging && !bShowZeroStock && m_bSelectAllForExport)
                        strSql = string.Format("{0} {1} {2}", strQueryFullList, strSql, strQuery2);
                    else
                        strSql = string.Format("{0} {1} {2}", strQueryFullList, strSql, strQuery1);
                }


                IDataReader reader = m_objDB.ExecuteReader(CommandType.Text, strSql);
                Transactions.BL.Transactions txn = new Transactions.BL.Transactions();

                // Running serial number used as SNo when paging is off. PostStockReconciliation
                // matches the caller's edits against these numbers.
                int i = 1;

                while (reader.Read())
                {
                    Decimal Issues = 0;
                    Decimal Receipts = 0;
                    Decimal StockInHand = 0;
                    StockInHand = txn.GetStock(Convert.ToInt32(reader["iProduct"]), new Date().GetToday(m_objCalType).Value, ref Issues, ref Receipts, true, Convert.ToInt32(reader["iInvTag"]), 0, ref StockInHand, 0, 0, 0, iCompId, iUserId, true, m_objDB, true, false);
                    Decimal[] dblRates = new CoreMasters.BL.PriceBook().GetRates(0, Convert.ToInt32(reader["iProduct"]), Convert.ToInt32(reader["iInvTag"]), new Date().GetToday(m_objCalType).Value, 0, 0, 0, new int[1], false, ref strErrorMsg, iCompId, CoreMasters.DataStructs.RateType.PurchasePrice);

                    // Each row is a system balance with no count yet: FocusQuantity is the balance
                    // and Difference is its negation, as if the physical stock were 0. Costs use
                    // the rounded figures: balance 15 and cost 2.347 give AverageCost 2.35 and
                    // TotalCost round(2.35 × -15, 2) = -35.25.
                    lstStockReconcDet.Add(new StockReconciliationDetails
                    {
                        ProductId = Convert.ToInt32(reader["iProduct"]),
                        ProductCode = Convert.ToString(reader["sCode"]),
                        ProductName = Convert.ToString(reader["sName"]),
                        FocusQuantity = Convert.ToDecimal(reader["BaseQuantity"]),
                        Difference = -Convert.ToDecimal(reader["BaseQuantity"]),
                        InvTagId = Convert.ToInt32(reader["iInvTag"]),
                        InvTagCode = Convert.ToString(reader["InvTagCode"]),
                        InvTagName = Convert.ToString(reader["InvTagName"]),
                        AverageCost = Math.Round(StockInHand, 2),
                        TotalCost = Math.Round(Math.Round(StockInHand, 2) * -Convert.ToDecimal(reader["BaseQuantity"]), 2),
                        Rate = Math.Round(dblRates[0], 2),
                        TotalSalesValue = Math.Round(Math.Round(dblRates[0], 2) * -Convert.ToDecimal(reader["BaseQuantity"]), 2),
                        Unit = Convert.ToInt32(reader["iUnit"]),
                        UnitName = reader["UnitName"].ToString(),
                        SNo = bEnablePaging ? reader["Sequence"].ToString() : i.ToString(),
                        BatchNo = Convert.ToString(reader["sBatchNo"]),
                        Bin = Convert.ToString(reader["BinName"]),
                        BinId = Convert.ToInt32(reader["iBin"]),
                        BatchId = Convert.ToInt64(reader["iBatchId"]),
                        Rowcount = bEnablePaging ? Convert.ToInt32(reader["iRowCount"]) : 0,
                        ExpiryDate = Convert.ToInt32(reader["iExpiryDate"])
                    });

                    i++;
                }

                reader.Close();
                m_Connection.Close();

            }
            catch (Exception expExec)
            {
                // The rows mapped before the failure are still returned, with iErrorNo -1.
                iErrorNo = -1;
                strErrorMsg = expExec.Message;
            }
            finally
            {
                if (m_Connection != null && m_Connection.State == ConnectionState.Open)
                    m_Connection.Close();

                objlog.ActionType = AuditActionType.Success;
                objUtls.UpdateLog(objlog, iCompId, iAuditTrailId, m_objCalType);
            }
            return lstStockReconcDet.ToArray();
        }



        /// <summary>
        /// Get Stock Details List With Paging
        /// </summary>
        /// <param name="iVoucherType"></param>
        /// <param name="iHeaderId"></param>
        /// <param name="strFilterQuery"></param>
        /// <param name="iCompId"></param>
        /// <param name="BBType"></param>
        /// <param name="iUserId"></param>
        /// <param name="iErrorNo"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public StockReconciliationDetails[] GetStockReconciliationDet_VoucherWithPaging(int iVoucherType, int iHeaderId, string strFilterQuery, int iPageNo, int iCompId,
            BatchBinType BBType, int iUserId, ref int iErrorNo, ref string strErrorMsg)
        {

            // RecordId stays 0 here even though a header id is passed in.
            SecurityLog objlog = new SecurityLog();
            objlog.ModuleId = MenuTypes.Stock;
            objlog.ScreenId = (int)StockSubScreens.StockReconciliation;
            objlog.RecordId = 0;
            objlog.Source = this.m_eActionSource;
            objlog.LogId = m_iLogId;
            objlog.ActionType = AuditActionType.Log;
            objlog.ActionId = LogActions.GetStockDetails;

            Utilities objUtls = new Utilities();
            Int32 iAuditTrailId = objUtls.UpdateLog(objlog, iCompId, 0, m_objCalType);


            List<StockReconciliationDetails> lstStockReconcDet = new List<StockReconciliationDetails>(); //value for the Grid

            try
            {

                // Create Database
                m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompId);

                m_Connection = m_objDB.CreateConnection();
                m_Connection.Open();


                string strStockBal = "";
                // Same defaulting as the other voucher reads: strStockBal, the caller's filter
                // minus its first six characters, drives both queries, and strFilterQuery is not
                // referenced by any template in this method.
                if (strFilterQuery == null || (strFilterQuery != null && strFilterQuery.Length == 0))
                {
                    strFilterQuery = string.Format("AND iDate <= {0}", new Date().GetToday(m_objCalType).Value);
                    strStockBal = string.Format("iDate <= {0}", new Date().GetToday(m_objCalType).Value);
                }
                else
                {
                    strStockBal = strFilterQuery.Substring(6);
                }


                string strSql = "";
                string strSqlV = "";

                // Two-step read. strSql fetches the voucher's lines with product code and name;
                // strSqlV holds the balance query with a literal ProductList placeholder, which is
                // filled after the first read. Balances are therefore read only for products that
                // appear on the voucher.
                if (BBType == BatchBinType.MultipleBatch)
                {
                    strSql = string.Format(@"Select   
                    tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag, abs(tCore_Indta_{4}.fQuantityInBase) BaseQuantity,
                    iBatchId,sBatchNo, 0 AS  iBin,'' AS BinCode
                    , Batch.iMfDate,Batch.iExpiryDate,Batch.fRate,Batch.fValue1,Batch.fValue2, isnull(tCore_Indta_{4}.iUnit,0) iUnit, abs(tCore_Indta_{4}.fQuantity) Quantity,
                    mCore_Product.sCode , mCore_Product.sName
                    From   tCore_Batch_{4} Batch  Join 
                    tCore_Data_{4}  on tCore_Data_{4}.iBodyId = Batch.iBodyId  and tCore_Data_{4}.iAuthStatus=1 Join 
                    tCore_Indta_{4}  on tCore_Indta_{4}.iBodyId = tCore_Data_{4}.iBodyId join
                    tCore_Header_{4}  on tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId 
                    Join vmCore_Product mCore_Product ON mCore_Product.iMasterId = tCore_Indta_{4}.iProduct and iTreeId = 0

                    Where  (tCore_Header_{4}.iVoucherType = {0} AND (tCore_Header_{4}.iHeaderId = {1} OR {1} = -1)) AND {2} and bSuspended=0 and bCancelled=0 and Batch.iBatchId > 0; ",
                        iVoucherType, iHeaderId, strStockBal, strFilterQuery, FConvert.GetYearId(iCompId));

                    // System balances per batch, product and tag under strStockBal, for the listed
                    // products only.
                    strSqlV = string.Format(@"Select   
                    tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag,Sum(tCore_Indta_{4}.fQuantityInBase) BaseQuantity,
                    iBatchId,sBatchNo,0 AS iBin
                    From     tCore_Batch_{4} Batch  Join 
                    tCore_Data_{4}  on tCore_Data_{4}.iBodyId = Batch.iBodyId and tCore_Data_{4}.iAuthStatus=1 Join 
                    tCore_Indta_{4}  on tCore_Indta_{4}.iBodyId = tCore_Data_{4}.iBodyId join
                    tCore_Header_{4}  on tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId And tCore_Header_{4}.bSuspended = 0                     
                    where  bUpdateStocks =1 and bSuspendUpdateStocks = 0 and bSuspended=0 and bCancelled=0 and Batch.iBatchId > 0 AND {2} and tCore_Indta_{4}.iProduct in (ProductList)
                    Group by iBatchId,sBatchNo, tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag ;",
                        iVoucherType, iHeaderId, strStockBal, strFilterQuery, FConvert.GetYearId(iCompId));
                }
                else if (BBType == BatchBinType.MultipleBin)
                {
                    // Voucher bin lines ordered by code and name. Expiry is a constant 0 because
                    // there is no batch here.
                    strSql = string.Format(@"Select   
                    tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag,abs(tCore_Bins_{4}.fQuantity) BaseQuantity,
                    0 as iBatchId,'' as sBatchNo, tCore_Bins_{4}.iBin,mCore_Bins.sCode BinCode, isnull(tCore_Indta_{4}.iUnit,0) iUnit, abs(tCore_Indta_{4}.fQuantity) Quantity,
                    mCore_Product.sCode , mCore_Product.sName,0 iExpiryDate
                    From     tCore_Bins_{4}  Join 
                    tCore_Data_{4}  on tCore_Data_{4}.iBodyId = tCore_Bins_{4}.iBodyId and tCore_Data_{4}.iAuthStatus=1 Join 
                    tCore_Indta_{4}  on tCore_Indta_{4}.iBodyId = tCore_Bins_{4}.iBodyId join
                    tCore_Header_{4}   on tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId  
                    INNER JOIN mCore_Bins on mCore_Bins.iMasterId=tCore_Bins_{4}.iBin Join 
                    vmCore_Product mCore_Product ON mCore_Product.iMasterId = tCore_Indta_{4}.iProduct and iTreeId = 0 
                    Where  (tCore_Header_{4}.iVoucherType = {0} AND (tCore_Header_{4}.iHeaderId = {1} OR {1} = -1)) AND {2} and bSuspended=0 and bCancelled=0 order by sCode,sName;",
                        iVoucherType, iHeaderId, strStockBal, strFilterQuery, FConvert.GetYearId(iCompId));

                    // System bin totals per bin, product and tag under strStockBal, for the listed
                    // products.
                    strSqlV = string.Format(@"Select   
                    tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag, Sum(tCore_Bins_{4}.fQuantity) BaseQuantity,
                    0 iBatchId, '' sBatchNo, tCore_Bins_{4}.iBin
                    From     tCore_Bins_{4}  Join 
                    tCore_Data_{4}  on tCore_Data_{4}.iBodyId = tCore_Bins_{4}.iBodyId and tCore_Data_{4}.iAuthStatus=1 Join 
                    tCore_Indta_{4}  on tCore_Indta_{4}.iBodyId = tCore_Bins_{4}.iBodyId join
                    tCore_Header_{4}  on tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId And tCore_Header_{4}.bSuspended = 0                     
                    where  bUpdateStocks =1 and bSuspendUpdateStocks = 0 and bSuspended=0 and bCancelled=0 AND {2} and tCore_Indta_{4}.iProduct in (ProductList)
                    Group by tCore_Bins_{4}.iBin,tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag ;",
                        iVoucherType, iHeaderId, strStockBal, strFilterQuery, FConvert.GetYearId(iCompId));
                }
                else if (BBType == BatchBinType.BatchWithBin)
                {
                    // Voucher bin-and-batch lines, limited to positive batch ids and ordered by
                    // code and name.
                    strSql = string.Format(@"Select   
                    tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag, abs(tCore_Bins_{4}.fQuantity) BaseQuantity,
                    iBatchId,sBatchNo, tCore_Bins_{4}.iBin,mCore_Bins.sCode BinCode
                    ,Batch.iMfDate,Batch.iExpiryDate,Batch.fRate,Batch.fValue1,Batch.fValue2 , isnull(tCore_Indta_{4}.iUnit,0) iUnit, abs(tCore_Indta_{4}.fQuantity) Quantity,
                    mCore_Product.sCode , mCore_Product.sName
                    From     tCore_Bins_{4}  Join 
                    tCore_Data_{4}  on tCore_Data_{4}.iBodyId = tCore_Bins_{4}.iBodyId and tCore_Data_{4}.iAuthStatus=1 Join 
                    tCore_Indta_{4}  on tCore_Indta_{4}.iBodyId = tCore_Bins_{4}.iBodyId join
                    tCore_Header_{4}  on tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId  join
                    tCore_Batch_{4} Batch  on Batch.iBodyId =tCore_Bins_{4}.iBodyId  
                    INNER JOIN mCore_Bins on mCore_Bins.iMasterId=tCore_Bins_{4}.iBin Join 
                    vmCore_Product mCore_Product ON mCore_Product.iMasterId = tCore_Indta_{4}.iProduct and iTreeId = 0
                    Where  (tCore_Header_{4}.iVoucherType = {0} AND (tCore_Header_{4}.iHeaderId = {1} OR {1} = -1)) AND {2} and bSuspended=0 and bCancelled=0 and Batch.iBatchId > 0 order by sCode,sName;",
                        iVoucherType, iHeaderId, strStockBal, strFilterQuery, FConvert.GetYearId(iCompId));

                    // System totals per bin, batch, product and tag, also grouped by batch
                    // attributes and unit, for the listed products.
                    strSqlV = string.Format(@"Select   
                    tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag, Sum(tCore_Bins_{4}.fQuantity) BaseQuantity,
                    iBatchId,sBatchNo, tCore_Bins_{4}.iBin
                    From     tCore_Bins_{4}  Join 
                    tCore_Data_{4}  on tCore_Data_{4}.iBodyId = tCore_Bins_{4}.iBodyId and tCore_Data_{4}.iAuthStatus=1 Join 
                    tCore_Indta_{4}  on tCore_Indta_{4}.iBodyId = tCore_Bins_{4}.iBodyId join
                    tCore_Header_{4}  on tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId And tCore_Header_{4}.bSuspended = 0 join
                    tCore_Batch_{4} Batch  on Batch.iBodyId =tCore_Bins_{4}.iBodyId                   
                    where  bUpdateStocks =1 and bSuspendUpdateStocks = 0 and bSuspended=0 and bCancelled=0 and Batch.iBatchId > 0 AND {2} and tCore_Indta_{4}.iProduct in (ProductList)
                    Group by tCore_Bins_{4}.iBin,iBatchId,sBatchNo, tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag,
                    Batch.iMfDate,Batch.iExpiryDate,Batch.fRate,Batch.fValue1,Batch.fValue2, tCore_Indta_{4}.iUnit ;",
                        iVoucherType, iHeaderId, strStockBal, strFilterQuery, FConvert.GetYearId(iCompId));
                }
                else if (BBType == BatchBinType.ShowCurrentBalance)
                {
                    // Voucher lines without batch or bin, ordered by code and name.
                    strSql = string.Format(@"Select tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag, abs(tCore_Indta_{4}.fQuantityInBase) BaseQuantity, '' as sBatchNo,'' as BinCode,
                                                        0 as iBin, 0 as iBatchId , isnull(tCore_Indta_{4}.iUnit,0) iUnit, abs(tCore_Indta_{4}.fQuantity) Quantity,
                    mCore_Product.sCode , mCore_Product.sName,0 iExpiryDate
                    From   tCore_Indta_{4} Join 
                    tCore_Data_{4} ON tCore_Data_{4}.iBodyId = tCore_Indta_{4}.iBodyId Join 
                    tCore_Header_{4} ON tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId Join 
                    vmCore_Product mCore_Product ON mCore_Product.iMasterId = tCore_Indta_{4}.iProduct and iTreeId = 0
                    Where  (tCore_Header_{4}.iVoucherType = {0} AND (tCore_Header_{4}.iHeaderId = {1} OR {1} = -1)) AND {2} and bSuspended=0 and bCancelled=0 order by sCode,sName",
                        iVoucherType, iHeaderId, strStockBal, strFilterQuery, FConvert.GetYearId(iCompId));

                    // Current balance from the balance view for the listed products, as issues
                    // plus receipts per product and tag, with no date condition.
                    strSqlV = string.Format(@"Select vCore_ibals_{4}.iProduct,vCore_ibals_{4}.iInvTag, (Sum(vCore_ibals_{4}.fQiss) + Sum(vCore_ibals_{4}.fQrec)) BaseQuantity, 
                    '' as sBatchNo,0 as iBin, 0 as iBatchId
                    From   vCore_ibals_{4}   
                    where vCore_ibals_{4}.iProduct in (ProductList)
                    Group By vCore_ibals_{4}.iProduct,vCore_ibals_{4}.iInvTag",
                        iVoucherType, iHeaderId, strStockBal, strFilterQuery, FConvert.GetYearId(iCompId));
                }



                List<StockDetails> lstVoucherStockDet = new List<StockDetails>();
                List<StockDetails> lstFocusStockDet = new List<StockDetails>();


                // The first read also builds the product list for the balance query.
                IDataReader reader = m_objDB.ExecuteReader(CommandType.Text, strSql);
                string strProdInClause = string.Empty;
                while (reader.Read())
                {
                    lstVoucherStockDet.Add(new StockDetails
                    {
                        ProductId = Convert.ToInt32(reader["iProduct"]),
                        ProductCode = Convert.ToString(reader["sCode"]),
                        ProductName = Convert.ToString(reader["sName"]),
                        Quantity = Convert.ToDecimal(reader["BaseQuantity"]),
                        InvTagId = Convert.ToInt32(reader["iInvTag"]),
                        BatchNo = Convert.ToString(reader["sBatchNo"]),
                        Bin = Convert.ToString(reader["BinCode"]),
                        BinId = Convert.ToInt32(reader["iBin"]),
                        BatchId = Convert.ToInt64(reader["iBatchId"]),
                        Unit = Convert.ToInt32(reader["iUnit"]),
                        fQuantity = Convert.ToDecimal(reader["Quantity"]),
                        ExpiryDate = Convert.ToInt32(reader["iExpiryDate"])
                    });

                    // Builds the IN list from the voucher rows: products 7, 7 and 12 give
                    // "7,7,12," and then "7,7,12" after trimming. The repeated id is harmless
                    // inside IN.
                    strProdInClause += Convert.ToInt32(reader["iProduct"]) + ",";
                }
                reader.Close();

                strProdInClause = strProdInClause.TrimEnd(',');
                // No voucher rows means no balance query is run and the result is empty.
                if(strProdInClause.Length > 0)
                {
                    // Plain text replacement of the placeholder; only integer ids are inserted.
                    strSqlV = strSqlV.Replace("ProductList", strProdInClause);
                    reader = m_objDB.ExecuteReader(CommandType.Text, strSqlV);

                    while (reader.Read())
                    {
                        lstFocusStockDet.Add(new StockDetails
                        {
                            ProductId = Convert.ToInt32(reader["iProduct"]),
                            Quantity = Convert.ToDecimal(reader["BaseQuantity"]),
                            InvTagId = Convert.ToInt32(reader["iInvTag"]),
                            BatchNo = Convert.ToString(reader["sBatchNo"]),
                            BinId = Convert.ToInt32(reader["iBin"]),
                            BatchId = Convert.ToInt64(reader["iBatchId"])
                        });
                    }
                    reader.Close();
                }


                int iSerialNoCount = 0;

                Transactions.BL.Transactions txn = new Transactions.BL.Transactions();

                foreach (StockDetails objVoucherStock in lstVoucherStockDet)
                {
                    // Lines whose product code and name are both empty are skipped.
                    // Convert.ToString turns database nulls into empty strings, so null columns
                    // also count as empty here.
                    if (objVoucherStock.ProductCode == string.Empty && objVoucherStock.ProductName == string.Empty)
                        continue;

                    // To Show Difference Product's also along with voucher products
                    if (!lstStockReconcDet.Exists(p => p.ProductId == objVoucherStock.ProductId && 
                                                p.InvTagId == objVoucherStock.InvTagId && p.BinId == objVoucherStock.BinId && p.BatchNo == objVoucherStock.BatchNo && p.Unit == objVoucherStock.Unit))
                    {
                        decimal dblPhysicalStock = lstVoucherStockDet.Where(p => p.ProductId == objVoucherStock.ProductId && p.InvTagId == objVoucherStock.InvTagId && p.BinId == objVoucherStock.BinId &&
                                            p.BatchNo == objVoucherStock.BatchNo && p.Unit == objVoucherStock.Unit).Sum(p => p.Quantity);

                        decimal dblFocusQuantity = lstFocusStockDet.Where(p => p.ProductId == objVoucherStock.ProductId && p.InvTagId == objVoucherStock.InvTagId && p.BinId == objVoucherStock.BinId 
                                            && p.BatchNo == objVoucherStock.BatchNo ).Sum(p => p.Quantity);

                        // dblVoucherQuantity sums the entered-unit quantities (fQuantity), while
                        // dblPhysicalStock sums the base quantities.
                        decimal dblVoucherQuantity = lstVoucherStockDet.Where(p => p.ProductId == objVoucherStock.ProductId && p.InvTagId == objVoucherStock.InvTagId && p.BinId == objVoucherStock.BinId &&
                                            p.BatchNo == objVoucherStock.BatchNo && p.Unit == objVoucherStock.Unit).Sum(p => p.fQuantity);

                        decimal dblStockInHand = 0;
                        decimal dblRecieveds = 0;
                        decimal dblIssued = 0;
                        // Average cost and purchase rate are looked up per output row, as in the
                        // other voucher reads, and scaled by the difference.
                        dblStockInHand = txn.GetStock(objVoucherStock.ProductId, new Date().GetToday(m_objCalType).Value, ref dblStockInHand, ref dblRecieveds, true,
                                            objVoucherStock.InvTagId, 0, ref dblIssued, 0, 0, 0, iCompId, iUserId, true, m_objDB, true, false);
                        CoreMasters.BL.PriceBook objPrice = new CoreMasters.BL.PriceBook();
                        int[] iOk = new int[1];
                        decimal[] dblRates = objPrice.GetRates(0, objVoucherStock.ProductId, objVoucherStock.InvTagId, new Date().GetToday(m_objCalType).Value, 0, 0, 0, iOk, false, ref strErrorMsg, iCompId,
                               CoreMasters.DataStructs.RateType.PurchasePrice);

                        lstStockReconcDet.Add(new StockReconciliationDetails
                        {
                            SNo = Convert.ToString(++iSerialNoCount),
                            ProductId = objVoucherStock.ProductId,
                            ProductName = objVoucherStock.ProductName,
                            ProductCode = objVoucherStock.ProductCode,
                            PhysicalStock = dblPhysicalStock,
                            FocusQuantity = dblFocusQuantity,
                            Difference = dblPhysicalStock - dblFocusQuantity,
                            InvTagId = objVoucherStock.InvTagId,
                            BinId = objVoucherStock.BinId,
                            BatchId = objVoucherStock.BatchId,
                            BatchNo = objVoucherStock.BatchNo,
                            Bin = objVoucherStock.Bin,
                            Unit = objVoucherStock.Unit,
                            AverageCost = Math.Round(dblStockInHand, 2),
                            TotalCost = Math.Round(dblStockInHand * (dblPhysicalStock - dblFocusQuantity), 2),
                            Rate = Math.Round(dblRates[0], 2),
                            TotalSalesValue = Math.Round(dblRates[0] * (dblPhysicalStock - dblFocusQuantity), 2),
                            fQuantity = dblVoucherQuantity,
                            ExpiryDate=objVoucherStock.ExpiryDate
                        });

                    }
                }

                // On success iErrorNo carries the number of rows, including rows whose difference
                // is 0; on failure it is -1.
                iErrorNo = lstStockReconcDet.Count();

                m_Connection.Close();

            }
            catch (Exception expExec)
            {
                iErrorNo = -1;
                strErrorMsg = expExec.Message;
            }

            objlog.ActionType = AuditActionType.Success;
            objUtls.UpdateLog(objlog, iCompId, iAuditTrailId, m_objCalType);

            return lstStockReconcDet.ToArray();
        }



        /// <summary>
        /// Get Stock Details List With Paging
        /// </summary>
        /// <param name="iVoucherType"></param>
        /// <param name="iHeaderId"></param>
        /// <param name="strFilterQuery"></param>
        /// <param name="iCompId"></param>
        /// <param name="BBType"></param>
        /// <param name="iUserId"></param>
        /// <param name="iErrorNo"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public StockReconciliationDetails[] GetStockReconciliationDet_VoucherWithPaging_old(int iVoucherType, int iHeaderId, string strFilterQuery, int iPageNo, int iCompId,
            BatchBinType BBType, int iUserId, ref int iErrorNo, ref string strErrorMsg)
        {

            // Same two-result-set comparison as GetStockReconciliationDet_Voucher, except that the
            // system set is also limited by strStockBal, no audit entry is written, and iErrorNo
            // returns the row count.
            List<StockReconciliationDetails> lstStockReconcDet = new List<StockReconciliationDetails>(); //value for the Grid

            try
            {

                // Create Database
                m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompId);

                m_Connection = m_objDB.CreateConnection();
                m_Connection.Open();


                string strStockBal = "";
                if (strFilterQuery == null || (strFilterQuery != null && strFilterQuery.Length == 0))
                {
                    strFilterQuery = string.Format("AND iDate <= {0}", new Date().GetToday(m_objCalType).Value);
                    strStockBal = string.Format("iDate <= {0}", new Date().GetToday(m_objCalType).Value);
                }
                else
                {
                    strStockBal = strFilterQuery.Substring(6);
                }


                string strSql = "";

                if (BBType == BatchBinType.MultipleBatch)
                {
                    // MultipleBatch: voucher lines with batch attributes, then system balances per
                    // batch, product, tag, batch attributes and unit under strStockBal.
                    strSql = string.Format(@"Select   
                    tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag, abs(tCore_Indta_{4}.fQuantityInBase) BaseQuantity,
                    iBatchId,sBatchNo, 0 AS  iBin,'' AS BinCode
                    , Batch.iMfDate,Batch.iExpiryDate,Batch.fRate,Batch.fValue1,Batch.fValue2, isnull(tCore_Indta_{4}.iUnit,0) iUnit, abs(tCore_Indta_{4}.fQuantity) Quantity
                    From   tCore_Batch_{4} Batch  Join 
                    tCore_Data_{4}  on tCore_Data_{4}.iBodyId = Batch.iBodyId  and tCore_Data_{4}.iAuthStatus=1 Join 
                    tCore_Indta_{4}  on tCore_Indta_{4}.iBodyId = tCore_Data_{4}.iBodyId join
                    tCore_Header_{4}  on tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId 
                    Join vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{4}.iProduct and iTreeId = 0
                    Where  (tCore_Header_{4}.iVoucherType = {0} AND (tCore_Header_{4}.iHeaderId = {1} OR {1} = -1)) AND {2} and bSuspended=0 and bCancelled=0;
                            

                    Select   
                    tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag,Sum(tCore_Indta_{4}.fQuantityInBase) BaseQuantity,
                    iBatchId,sBatchNo,0 AS iBin,'' BinCode,vmCore_Product.sName, vmCore_Product.sCode
                    , Batch.iMfDate,Batch.iExpiryDate,Batch.fRate,Batch.fValue1,Batch.fValue2, isnull(tCore_Indta_{4}.iUnit,0) iUnit
                    From     tCore_Batch_{4} Batch  Join 
                    tCore_Data_{4}  on tCore_Data_{4}.iBodyId = Batch.iBodyId and tCore_Data_{4}.iAuthStatus=1 Join 
                    tCore_Indta_{4}  on tCore_Indta_{4}.iBodyId = tCore_Data_{4}.iBodyId join
                    tCore_Header_{4}  on tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId And tCore_Header_{4}.bSuspended = 0                     
                    Join vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{4}.iProduct and iTreeId = 0
                    where  bUpdateStocks =1 and bSuspendUpdateStocks = 0 and bSuspended=0 and bCancelled=0  AND {2}
                    Group by iBatchId,sBatchNo, tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag,vmCore_Product.sName, vmCore_Product.sCode 
                    ,Batch.iMfDate,Batch.iExpiryDate,Batch.fRate,Batch.fValue1,Batch.fValue2, tCore_Indta_{4}.iUnit ;",
                        iVoucherType, iHeaderId, strStockBal, strFilterQuery, FConvert.GetYearId(iCompId));
                }
                else if (BBType == BatchBinType.MultipleBin)
                {
                    // MultipleBin: voucher bin lines, then system bin totals under strStockBal.
                    strSql = string.Format(@"Select   
                    tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag,abs(tCore_Bins_{4}.fQuantity) BaseQuantity,
                    0 as iBatchId,'' as sBatchNo, tCore_Bins_{4}.iBin,mCore_Bins.sCode BinCode, isnull(tCore_Indta_{4}.iUnit,0) iUnit, abs(tCore_Indta_{4}.fQuantity) Quantity
                    From     tCore_Bins_{4}  Join 
                    tCore_Data_{4}  on tCore_Data_{4}.iBodyId = tCore_Bins_{4}.iBodyId and tCore_Data_{4}.iAuthStatus=1 Join 
                    tCore_Indta_{4}  on tCore_Indta_{4}.iBodyId = tCore_Bins_{4}.iBodyId join
                    tCore_Header_{4}  on tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId  
                    INNER JOIN mCore_Bins on mCore_Bins.iMasterId=tCore_Bins_{4}.iBin Join 
                    vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{4}.iProduct and iTreeId = 0 
                    Where  (tCore_Header_{4}.iVoucherType = {0} AND (tCore_Header_{4}.iHeaderId = {1} OR {1} = -1)) AND {2} and bSuspended=0 and bCancelled=0 ;
                    

                    Select   
                    tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag, Sum(tCore_Bins_{4}.fQuantity) BaseQuantity,
                    0 iBatchId, '' sBatchNo, tCore_Bins_{4}.iBin,mCore_Bins.sCode BinCode,vmCore_Product.sName, vmCore_Product.sCode, isnull(tCore_Indta_{4}.iUnit,0) iUnit
                    From     tCore_Bins_{4}  Join 
                    tCore_Data_{4}  on tCore_Data_{4}.iBodyId = tCore_Bins_{4}.iBodyId and tCore_Data_{4}.iAuthStatus=1 Join 
                    tCore_Indta_{4}  on tCore_Indta_{4}.iBodyId = tCore_Bins_{4}.iBodyId join
                    tCore_Header_{4}  on tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId And tCore_Header_{4}.bSuspended = 0 
                    INNER JOIN mCore_Bins on mCore_Bins.iMasterId=tCore_Bins_{4}.iBin Join 
                    vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{4}.iProduct and iTreeId = 0
                    where  bUpdateStocks =1 and bSuspendUpdateStocks = 0 and bSuspended=0 and bCancelled=0 AND {2}
                    Group by tCore_Bins_{4}.iBin,tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag,mCore_Bins.sCode,vmCore_Product.sName, vmCore_Product.sCode, tCore_Indta_{4}.iUnit ;",
                        iVoucherType, iHeaderId, strStockBal, strFilterQuery, FConvert.GetYearId(iCompId));
                }
                else if (BBType == BatchBinType.BatchWithBin)
                {
                    // BatchWithBin: voucher bin-and-batch lines, then system totals per bin and
                    // batch under strStockBal.
                    strSql = string.Format(@"Select   
                    tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag, abs(tCore_Bins_{4}.fQuantity) BaseQuantity,
                    iBatchId,sBatchNo, tCore_Bins_{4}.iBin,mCore_Bins.sCode BinCode
                    ,Batch.iMfDate,Batch.iExpiryDate,Batch.fRate,Batch.fValue1,Batch.fValue2 , isnull(tCore_Indta_{4}.iUnit,0) iUnit, abs(tCore_Indta_{4}.fQuantity) Quantity
                    From     tCore_Bins_{4}  Join 
                    tCore_Data_{4}  on tCore_Data_{4}.iBodyId = tCore_Bins_{4}.iBodyId and tCore_Data_{4}.iAuthStatus=1 Join 
                    tCore_Indta_{4}  on tCore_Indta_{4}.iBodyId = tCore_Bins_{4}.iBodyId join
                    tCore_Header_{4}  on tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId  join
                    tCore_Batch_{4} Batch  on Batch.iBodyId =tCore_Bins_{4}.iBodyId  
                    INNER JOIN mCore_Bins on mCore_Bins.iMasterId=tCore_Bins_{4}.iBin Join 
                    vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{4}.iProduct and iTreeId = 0
                    Where  (tCore_Header_{4}.iVoucherType = {0} AND (tCore_Header_{4}.iHeaderId = {1} OR {1} = -1)) AND {2} and bSuspended=0 and bCancelled=0 ;

                    Select   
                    tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag, Sum(tCore_Bins_{4}.fQuantity) BaseQuantity,
                    iBatchId,sBatchNo, tCore_Bins_{4}.iBin,mCore_Bins.sCode BinCode,vmCore_Product.sName, vmCore_Product.sCode
                    ,Batch.iMfDate,Batch.iExpiryDate,Batch.fRate,Batch.fValue1,Batch.fValue2 , isnull(tCore_Indta_{4}.iUnit,0) iUnit
                    From     tCore_Bins_{4}  Join 
                    tCore_Data_{4}  on tCore_Data_{4}.iBodyId = tCore_Bins_{4}.iBodyId and tCore_Data_{4}.iAuthStatus=1 Join 
                    tCore_Indta_{4}  on tCore_Indta_{4}.iBodyId = tCore_Bins_{4}.iBodyId join
                    tCore_Header_{4}  on tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId And tCore_Header_{4}.bSuspended = 0 join
                    tCore_Batch_{4} Batch  on Batch.iBodyId =tCore_Bins_{4}.iBodyId  
                    INNER JOIN mCore_Bins on mCore_Bins.iMasterId=tCore_Bins_{4}.iBin right Join 
                    vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{4}.iProduct and iTreeId = 0
                    where  bUpdateStocks =1 and bSuspendUpdateStocks = 0 and bSuspended=0 and bCancelled=0  AND {2}
                    Group by tCore_Bins_{4}.iBin,iBatchId,sBatchNo, tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag,mCore_Bins.sCode,vmCore_Product.sName, vmCore_Product.sCode 
                    ,Batch.iMfDate,Batch.iExpiryDate,Batch.fRate,Batch.fValue1,Batch.fValue2, tCore_Indta_{4}.iUnit ;",
                        iVoucherType, iHeaderId, strStockBal, strFilterQuery, FConvert.GetYearId(iCompId));
                }
                else if (BBType == BatchBinType.ShowCurrentBalance)
                {
                    // ShowCurrentBalance: voucher lines, then the balance view's absolute issues
                    // plus receipts, with strFilterQuery appended to the product join condition.
                    strSql = string.Format(@"Select tCore_Indta_{4}.iProduct,tCore_Data_{4}.iInvTag, abs(tCore_Indta_{4}.fQuantityInBase) BaseQuantity, '' as sBatchNo,'' as BinCode,
                                                        0 as iBin, 0 as iBatchId , isnull(tCore_Indta_{4}.iUnit,0) iUnit, abs(tCore_Indta_{4}.fQuantity) Quantity
                    From   tCore_Indta_{4} Join 
                    tCore_Data_{4} ON tCore_Data_{4}.iBodyId = tCore_Indta_{4}.iBodyId Join 
                    tCore_Header_{4} ON tCore_Header_{4}.iHeaderId = tCore_Data_{4}.iHeaderId Join 
                    vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{4}.iProduct and iTreeId = 0
                    Where  (tCore_Header_{4}.iVoucherType = {0} AND (tCore_Header_{4}.iHeaderId = {1} OR {1} = -1)) AND {2} and bSuspended=0 and bCancelled=0 

                   Select vCore_ibals_{4}.iProduct,vCore_ibals_{4}.iInvTag, abs(Sum(vCore_ibals_{4}.fQiss) + Sum(vCore_ibals_{4}.fQrec)) BaseQuantity, 
                    vmCore_Product.sName, vmCore_Product.sCode,'' as sBatchNo,'' as BinCode,0 as iBin, 0 as iBatchId, isnull(vmCore_Product.iDefaultBaseUnit,0) as iUnit
                    From   vCore_ibals_{4} Join  
                    vmCore_Product ON vmCore_Product.iMasterId = vCore_ibals_{4}.iProduct {3} and iTreeId = 0  
                    Group By vCore_ibals_{4}.iProduct,vCore_ibals_{4}.iInvTag,vmCore_Product.sName, vmCore_Product.sCode, vmCore_Product.iDefaultBaseUnit ",
                        iVoucherType, iHeaderId, strStockBal, strFilterQuery, FConvert.GetYearId(iCompId));
                }

                List<StockDetails> lstVoucherStockDet = new List<StockDetails>();
                List<StockDetails> lstFocusStockDet = new List<StockDetails>();

                IDataReader reader = m_objDB.ExecuteReader(CommandType.Text, strSql);

                while (reader.Read())
                {
                    lstVoucherStockDet.Add(new StockDetails
                    {
                        ProductId = Convert.ToInt32(reader["iProduct"]),

                        Quantity = Convert.ToDecimal(reader["BaseQuantity"]),
                        InvTagId = Convert.ToInt32(reader["iInvTag"]),
                        BatchNo = Convert.ToString(reader["sBatchNo"]),
                        Bin = Convert.ToString(reader["BinCode"]),
                        BinId = Convert.ToInt32(reader["iBin"]),
                        BatchId = Convert.ToInt64(reader["iBatchId"]),
                        Unit = Convert.ToInt32(reader["iUnit"]),
                        fQuantity = Convert.ToDecimal(reader["Quantity"])

                    });
                }

                // As in the non-paged voucher read, the batch modes read the extra batch columns
                // from the second set; the other modes read ids and quantities only.
                if (reader.NextResult())
                {
                    if (BBType == BatchBinType.MultipleBatch || BBType == BatchBinType.BatchWithBin)
                    {
                        while (reader.Read())
                        {
                            lstFocusStockDet.Add(new StockDetails
                            {
                                ProductId = Convert.ToInt32(reader["iProduct"]),
                                ProductCode = Convert.ToString(reader["sCode"]),
                                ProductName = Convert.ToString(reader["sName"]),
                                Quantity = Convert.ToDecimal(reader["BaseQuantity"]),
                                InvTagId = Convert.ToInt32(reader["iInvTag"]),
                                BatchNo = Convert.ToString(reader["sBatchNo"]),
                                Bin = Convert.ToString(reader["BinCode"]),
                                BinId = Convert.ToInt32(reader["iBin"]),
                                BatchId = Convert.ToInt64(reader["iBatchId"]),
                                MfDate = Convert.ToInt32(reader["iMfDate"]),
                                ExpiryDate = Convert.ToInt32(reader["iExpiryDate"]),
                                Rate = Convert.ToDecimal(reader["fRate"]),
                                Value1 = Convert.ToDecimal(reader["fValue1"]),
                                Value2 = Convert.ToDecimal(reader["fValue2"]),
                                Unit = Convert.ToInt32(reader["iUnit"]),
                                fQuantity = Convert.ToDecimal(reader["BaseQuantity"])

                            });

                        }
                    }
                    else
                    {
                        while (reader.Read())
                        {
                            lstFocusStockDet.Add(new StockDetails
                            {
                                ProductId = Convert.ToInt32(reader["iProduct"]),
                                ProductCode = Convert.ToString(reader["sCode"]),
                                ProductName = Convert.ToString(reader["sName"]),
                                Quantity = Convert.ToDecimal(reader["BaseQuantity"]),
                                InvTagId = Convert.ToInt32(reader["iInvTag"]),
                                BatchNo = Convert.ToString(reader["sBatchNo"]),
                                Bin = Convert.ToString(reader["BinCode"]),
                                BinId = Convert.ToInt32(reader["iBin"]),
                                BatchId = Convert.ToInt64(reader["iBatchId"]),
                                Unit = Convert.ToInt32(reader["iUnit"]),
                                fQuantity = Convert.ToDecimal(reader["BaseQuantity"])

                            });

                        }
                    }
                }

                reader.Close();


                int iSerialNoCount = 0;

                Transactions.BL.Transactions txn = new Transactions.BL.Transactions();

                // First pass over system balances, skipping rows with no product code and name.
                // Keys and sums match on product, tag, bin id, batch number and bin code.
                foreach (StockDetails objFocusStock in lstFocusStockDet)
                {
                    if (objFocusStock.ProductCode == string.Empty && objFocusStock.ProductName == string.Empty)
                        continue;

                    // To Show Difference Product's also along with added products
                    if (!lstStockReconcDet.Exists(p => p.ProductId == objFocusStock.ProductId &&
                                p.InvTagId == objFocusStock.InvTagId && p.BinId == objFocusStock.BinId && p.BatchNo == objFocusStock.BatchNo && p.Bin == objFocusStock.Bin))
                    {
                        decimal dblPhysicalStock = lstVoucherStockDet.Where(p => p.ProductId == objFocusStock.ProductId && p.InvTagId == objFocusStock.InvTagId && p.BinId == objFocusStock.BinId &&
                                        p.BatchNo == objFocusStock.BatchNo && p.Bin == objFocusStock.Bin).Sum(p => p.Quantity);

                        decimal dblFocusQuantity = lstFocusStockDet.Where(p => p.ProductId == objFocusStock.ProductId && p.InvTagId == objFocusStock.InvTagId && p.BinId == objFocusStock.BinId
                                            && p.BatchNo == objFocusStock.BatchNo && p.Bin == objFocusStock.Bin).Sum(p => p.Quantity);

                        decimal dblStockInHand = 0;
                        decimal dblRecieveds = 0;
                        decimal dblIssued = 0;
                        dblStockInHand = txn.GetStock(objFocusStock.ProductId, new Date().GetToday(m_objCalType).Value, ref dblStockInHand, ref dblRecieveds, true, objFocusStock.InvTagId,
                                                            0, ref dblIssued, 0, 0, 0, iCompId, iUserId, true, m_objDB, true, false);
                        CoreMasters.BL.PriceBook objPrice = new CoreMasters.BL.PriceBook();
                        int[] iOk = new int[1];
                        decimal[] dblRates = objPrice.GetRates(0, objFocusStock.ProductId, objFocusStock.InvTagId, new Date().GetToday(m_objCalType).Value, 0, 0, 0, iOk, false, ref strErrorMsg, iCompId,
                               CoreMasters.DataStructs.RateType.PurchasePrice);

                        lstStockReconcDet.Add(new StockReconciliationDetails
                        {
                            SNo = Convert.ToString(++iSerialNoCount),
                            ProductId = objFocusStock.ProductId,
                            ProductName = objFocusStock.ProductName,
                            ProductCode = objFocusStock.ProductCode,
                            PhysicalStock = dblPhysicalStock,
                            FocusQuantity = dblFocusQuantity,
                            Difference = dblPhysicalStock - dblFocusQuantity,
                            InvTagId = objFocusStock.InvTagId,
                            BinId = objFocusStock.BinId,
                            BatchId = objFocusStock.BatchId,
                            BatchNo = objFocusStock.BatchNo,
                            Bin = objFocusStock.Bin,
                            AverageCost = Math.Round(dblStockInHand, 2),
                            TotalCost = Math.Round(dblStockInHand * (dblPhysicalStock - dblFocusQuantity), 2),
                            Rate = Math.Round(dblRates[0], 2),
                            TotalSalesValue = Math.Round(dblRates[0] * (dblPhysicalStock - dblFocusQuantity), 2),
                            Unit = objFocusStock.Unit,
                            fQuantity = objFocusStock.fQuantity


                        });
                    }


                }

                // Second pass adds voucher-only keys with a system quantity of 0 and no pricing.
                // The voucher lines here carry no code or name, so all of them meet the
                // empty-code-and-name test and are skipped.
                foreach (StockDetails objVoucherStock in lstVoucherStockDet)
                {
                    if (objVoucherStock.ProductCode == string.Empty && objVoucherStock.ProductName == string.Empty)
                        continue;

                    // To Show Difference Product's also along with voucher products
                    if (!lstStockReconcDet.Exists(p => p.ProductId == objVoucherStock.ProductId &&
                                                p.InvTagId == objVoucherStock.InvTagId && p.BinId == objVoucherStock.BinId && p.BatchNo == objVoucherStock.BatchNo && p.Bin == objVoucherStock.Bin))
                    {
                        decimal dblPhysicalStock = lstVoucherStockDet.Where(p => p.ProductId == objVoucherStock.ProductId && p.InvTagId == objVoucherStock.InvTagId && p.BinId == objVoucherStock.BinId &&
                                            p.BatchNo == objVoucherStock.BatchNo && p.Bin == objVoucherStock.Bin).Sum(p => p.Quantity);

                        decimal dblFocusQuantity = lstFocusStockDet.Where(p => p.ProductId == objVoucherStock.ProductId && p.InvTagId == objVoucherStock.InvTagId && p.BinId == objVoucherStock.BinId
                                            && p.BatchNo == objVoucherStock.BatchNo && p.Bin == objVoucherStock.Bin).Sum(p => p.Quantity);

                        lstStockReconcDet.Add(new StockReconciliationDetails
                        {
                            SNo = Convert.ToString(++iSerialNoCount),
                            ProductId = objVoucherStock.ProductId,
                            ProductName = objVoucherStock.ProductName,
                            ProductCode = objVoucherStock.ProductCode,
                            PhysicalStock = dblPhysicalStock,
                            FocusQuantity = dblFocusQuantity,
                            Difference = dblPhysicalStock - dblFocusQuantity,
                            InvTagId = objVoucherStock.InvTagId,
                            BinId = objVoucherStock.BinId,
                            BatchId = objVoucherStock.BatchId,
                            BatchNo = objVoucherStock.BatchNo,
                            Bin = objVoucherStock.Bin,
                            Unit = objVoucherStock.Unit,
                            fQuantity = objVoucherStock.fQuantity


                        });

                    }
                }

                // Zero differences are removed before the count is written to iErrorNo.
                lstStockReconcDet = lstStockReconcDet.Where(p => p.Difference != 0).ToList();
                iErrorNo = lstStockReconcDet.Count();

                m_Connection.Close();

            }
            catch (Exception expExec)
            {
                iErrorNo = -1;
                strErrorMsg = expExec.Message;
            }

            return lstStockReconcDet.ToArray();
        }


      

        #region GetPageData

        /// <summary>
        /// Get the Stock Reconciliation Details List pagewise
        /// </summary>
        /// <param name="lstStockReconcDet"></param>
        /// <param name="iPageNo"></param>
        /// <returns></returns>
        private List<StockReconciliationDetails> GetPageData(List<StockReconciliationDetails> lstStockReconcDet, Int32 iPageNo)
        {
            List<StockReconciliationDetails> lstPage = new List<StockReconciliationDetails>();

            // Page 2 starts at index 20 and copies 20 items. The list must reach the end of the
            // requested page, because indexing past its end throws ArgumentOutOfRangeException.
            int iStart = (iPageNo - 1) * m_iRecordsPerPage;

            for (Int32 iCount = iStart; iCount < (iStart + m_iRecordsPerPage); iCount++)
            {
                lstPage.Add(lstStockReconcDet[iCount]);
            }

            return lstPage;
        }
        #endregion GetPageData

    }
}
