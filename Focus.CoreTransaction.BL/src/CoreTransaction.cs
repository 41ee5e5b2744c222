/*
 * Reads and rewrites stock allocation data for a company, using tables whose names end in the
 * current year id, such as tCore_Data_{year}. SearchReallocation builds a filtered query over
 * inventory voucher lines. For each line it calls GetAllocationData to get allocated and released
 * quantities per tag, then calls GetAllocationType once for all products found. UpdateReallocation
 * takes such rows back and, inside one database transaction, replaces each line's allocation rows
 * that are not linked to an outward transaction. InwardVoucherTypes and CheckReferences are
 * separate readers, and every public method resets the shared objDB field from its company id
 * before running.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Common;
using Focus.Transactions.DataStructs;
using Focus.Transactions.BL;

namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// Holds per-instance state (objDB, m_Trans) that each public method overwrites, so the private
    /// helpers work with whatever the last public call set up.
    /// </summary>
    public class CoreTransaction
    {
         #region Variables

        public CalendarType m_objCalType;
        /// <summary>
        /// Assigned at the start of every public method and passed by ref to GetAllocationData and
        /// GetAllocationType, so the helpers query the same company database as their caller.
        /// </summary>
        Database objDB;
        /// <summary>
        /// Transaction opened by UpdateReallocation; its catch block rolls it back while it still
        /// has a connection.
        /// </summary>
        private DbTransaction m_Trans;
        private DbConnection m_Connection;
        #endregion Variables
        #region Transactions
        #region ReAllocation

        /// <summary>
        /// Search Reallocation
        /// </summary>
        public List<Reallocation> SearchReallocation(int iCompanyId, List<IdNamePair> lstSearchFilter, Int32 TagId,string VoucherFilter, int SearchType,ref string strErrorMsg)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1,false);
            string strCmd = string.Empty;
            int IsProduct = 0;
            // The year id is formatted into every table name below, so all queries read one year's
            // tables.
            Int16 YearId = FConvert.GetYearId(iCompanyId);
            List<int> ProductIds = new List<int>();
            // A first filter with ID 1 is a flag rather than a condition, and its Tag sets
            // IsProduct. A nonzero value opens the where clause with "1=1" further down.
            if (lstSearchFilter != null && lstSearchFilter.Count > 0 && lstSearchFilter[0].ID == 1)
            {
                IsProduct = (int)lstSearchFilter[0].Tag;
            }
            try
            {
                using (DbConnection dbCon = objDB.CreateConnection())
                {          
                    string sMasterName = string.Empty;
                    // Only a positive TagId yields a tag table name, built as 'm' + module + '_' +
                    // master name from cCore_MasterDef. GetAllocationData joins to this name.
                    // Otherwise it stays empty.
                    if (TagId > 0)
                    {
                        strCmd = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", TagId);
                        sMasterName = Convert.ToString(objDB.ExecuteScalar(System.Data.CommandType.Text, strCmd));
                    }  
                    StringBuilder sbCmd = new StringBuilder();
                    Dictionary<string, string> dictParams = new Dictionary<string, string>();
                    // Base query: one row per voucher line whose voucher type has bit 0x4000000
                    // set in iInvFlag, joined to its inward data and product. The LEFT join on
                    // batch gives batch id 0 and an empty batch number when a line has no batch.
                    strCmd = string.Format(@"select td.iTransactionId,I.fQuantity,IsNull(tb.iBatchId,0) iBatchId,Isnull(tb.sBatchNo,'') sBatchNo,th.sVoucherNo,I.iProduct,P.sName Product,cv.sName ,cv.iVoucherType VoucherType from
	                                           tCore_Data_{0} td
                                               join tCore_Header_{0} th on th.iHeaderId=td.iHeaderId
                                               join cCore_Vouchers_{0} cv on cv.iVoucherType=th.iVoucherType and iInvFlag &0x4000000 >0
                                               join tCore_Indta_{0} I on I.iBodyId=td.iBodyId
                                               join mCore_Product P on P.iMasterId=I.iProduct
                                               LEFT join tCore_Batch_{0} tb on tb.iBodyId=td.iBodyId
                                               ", YearId);
                    
                    sbCmd.Append(strCmd);

                    // A null filter list passes the check above but throws here; the catch then
                    // returns null and sets the error message.
                    if (lstSearchFilter.Count > 0)
                    {
                        sbCmd.AppendLine();
                        // With a nonzero product flag the where clause opens with "1=1", so the
                        // following conditions can all be chained with "and".
                        if (IsProduct == 0)
                        {
                            sbCmd.Append("where");
                        }
                        else
                        {
                            sbCmd.Append("where 1=1");
                        }
                        // Filter IDs map to conditions: 2 is product id, 3 is voucher type group,
                        // 4 is voucher number and 5 is batch number. Other IDs add nothing. The
                        // entry at index 0, or the only entry, is written without a leading "and".
                        for (int i = 0; i < lstSearchFilter.Count; i++)
                        {
                            if (lstSearchFilter[i].ID == 2)
                            {
                                sbCmd.AppendLine();
                                if (lstSearchFilter.Count == 1 || i == 0)
                                {
                                    sbCmd.Append(string.Format("P.iMasterId={0}", (int)lstSearchFilter[i].Tag));
                                }
                                else
                                {
                                    sbCmd.Append(string.Format("and P.iMasterId={0}", (int)lstSearchFilter[i].Tag));
                                }
                            }
                            if (lstSearchFilter[i].ID == 3)
                            {
                                sbCmd.AppendLine();
                                if (lstSearchFilter.Count == 1 || i == 0)
                                {
                                    // Masking keeps the high byte of the voucher type, so types
                                    // 0x0201 and 0x02FF both match a Tag of 0x0200 (512).
                                    sbCmd.Append(string.Format("cv.iVoucherType&0xff00={0}", (int)lstSearchFilter[i].Tag));
                                }
                                else
                                {
                                    sbCmd.Append(string.Format("and cv.iVoucherType&0xff00={0}", (int)lstSearchFilter[i].Tag));
                                }
                            }
                            if (lstSearchFilter[i].ID == 4)
                            {
                                sbCmd.AppendLine();
                                // The parameter name includes the filter's index (for example
                                // @VoucherNo2 for entry 2), so several voucher-number filters each
                                // get their own parameter.
                                string strParam = string.Format("@VoucherNo{0}", i);
                                if (lstSearchFilter.Count == 1 || i == 0)
                                {
                                    sbCmd.Append(string.Format("th.sVoucherNo={0}", strParam));
                                }
                                else
                                {
                                    sbCmd.Append(string.Format("and th.sVoucherNo={0}", strParam));
                                }
                                // A null Tag is bound as an empty string, which matches only
                                // voucher numbers that are exactly empty.
                                dictParams[strParam] = (string)lstSearchFilter[i].Tag ?? string.Empty;

                            }
                            if (lstSearchFilter[i].ID == 5)
                            {
                                sbCmd.AppendLine();
                                string strParam = string.Format("@BatchNo{0}", i);
                                if (lstSearchFilter.Count == 1 || i == 0)
                                {
                                    sbCmd.Append(string.Format("tb.sBatchNo={0}", strParam));
                                }
                                else
                                {
                                    sbCmd.Append(string.Format("and tb.sBatchNo={0}", strParam));
                                }
                                dictParams[strParam] = (string)lstSearchFilter[i].Tag ?? string.Empty;

                            }
                        }
                    }
                    // These status conditions keep lines on vouchers that are not cancelled or
                    // suspended and that update stock, where the line itself is not
                    // stock-suspended and has iAuthStatus 1. "where" is needed only when no filter
                    // has already opened the clause.
                    sbCmd.AppendLine();
                    if (lstSearchFilter.Count == 0)
                    {
                        sbCmd.Append("where  th.bCancelled=0 and th.bUpdateStocks = 1 and td.bSuspendUpdateStocks = 0 and th.bSuspended=0 and td.iAuthStatus=1");
                    }
                    else
                    {
                        sbCmd.Append("and  th.bCancelled=0 and th.bUpdateStocks = 1 and td.bSuspendUpdateStocks = 0 and th.bSuspended=0 and td.iAuthStatus=1");
                    }
                    // Without a voucher-type filter (ID 3), results are limited to the
                    // comma-separated groups in VoucherFilter. Each piece is trimmed and parsed
                    // with int.Parse, so " 512, 768" becomes "512,768". A non-numeric piece or a
                    // null VoucherFilter throws and ends in the catch.
                    if (lstSearchFilter.Where(s=> s.ID == 3).Count() == 0)
                    {
                        sbCmd.AppendLine();
                        string strVoucherTypes = string.Join(",", VoucherFilter.Split(',').Select(s => int.Parse(s.Trim())));
                        sbCmd.Append(string.Format("and cv.iVoucherType&0xff00 in ({0})", strVoucherTypes));
                    }
                    dbCon.Open();
                    DbCommand cmdSearch = objDB.GetSqlStringCommand(sbCmd.ToString());
                    foreach (KeyValuePair<string, string> param in dictParams)
                    {
                        // Voucher and batch numbers reach SQL only as string parameters collected
                        // in dictParams, never as formatted text.
                        objDB.AddInParameter(cmdSearch, param.Key, DbType.String, param.Value);
                    }
                    IDataReader dr= objDB.ExecuteReader(cmdSearch);
                    Reallocation Re = null;
                    List<Reallocation> lstRe = new List<Reallocation>();                 
                    while (dr.Read())
                    {
                        Re = new Reallocation();
                        Re.TransactionId = Convert.ToInt64(dr["iTransactionId"] == DBNull.Value ? 0 : dr["iTransactionId"]);
                        Re.Quantity = Convert.ToDecimal(dr["fQuantity"]==DBNull.Value?0:dr["fQuantity"]);
                        Re.BatchNo = Convert.ToString(dr["sBatchNo"] == DBNull.Value ? "" : dr["sBatchNo"]);
                        Re.BatchId = Convert.ToInt32(dr["iBatchId"] == DBNull.Value ? 0 : dr["iBatchId"]);
                        Re.VoucherNo = Convert.ToString(dr["sVoucherNo"] == DBNull.Value ? "" : dr["sVoucherNo"]);
                        Re.ProductName = Convert.ToString(dr["Product"] == DBNull.Value ? "" : dr["Product"]);
                        Re.VoucherName = Convert.ToString(dr["sName"] == DBNull.Value ? "" : dr["sName"]);
                        Re.ProductId = Convert.ToInt32(dr["iProduct"] == DBNull.Value ? 0 : dr["iProduct"]);
                        Re.VoucherTypeId = Convert.ToInt32(dr["VoucherType"] == DBNull.Value ? 0 : dr["VoucherType"]);
                        // Runs one extra allocation query per result row, using the same year and
                        // tag table. If that query fails, the helper returns null instead of a
                        // list.
                        Re.ReleaseAllocation=GetAllocationData(Re.TransactionId, sMasterName, YearId, ref objDB);
                        // Collects each distinct product id once, for the single GetAllocationType
                        // call below.
                        if (!ProductIds.Contains(Re.ProductId))
                        {
                            ProductIds.Add(Re.ProductId);
                        }
                        lstRe.Add(Re);
                    }
                    dr.Close();
                    if (ProductIds != null && ProductIds.Count > 0 && lstRe != null && lstRe.Count > 0)
                    {
                      // The allocation types for all found products are stored only on the first
                      // row of the unfiltered list, as one list keyed by product id.
                      lstRe[0].ProductAllocationType = GetAllocationType(string.Join<int>(",", ProductIds.ToArray()), ref objDB, YearId);
                    }
                    // SearchType 1 keeps rows with at least one allocation and 2 keeps rows with
                    // none. Any other value returns every row, including rows whose allocation
                    // lookup returned null.
                    if (SearchType == 1)
                    {
                        return lstRe.Where(s => s.ReleaseAllocation != null && s.ReleaseAllocation.Count>0).ToList();
                    }
                    if (SearchType == 2)
                    {
                        return lstRe.Where(s=>s.ReleaseAllocation!=null && s.ReleaseAllocation.Count==0).ToList();
                    }
                    return lstRe;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including in query building, returns null and the exception
                // message.
                strErrorMsg = ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Get Inventoty Allocation Type and Inventory Allocated Inventories
        /// </summary>
        private List<IdNamePair> GetAllocationType(string ProductId, ref Database objDB, Int32 YearId)
        {
            // Builds one IdNamePair per product found: ID is the product id, Name is the product
            // name and Tag is its iInventoryAllocation setting (0 when null).
            List<IdNamePair> lstAllocationType = new List<IdNamePair>();
            IdNamePair idNamePair = null;
            string strCmd=string.Empty;
            Int16 AType=-1;
            Int16 Pref = -1;
            try
            {
                // ProductId is a comma-joined id list placed directly into IN(...); master id 0 is
                // excluded.
                strCmd = string.Format(@"select isNull(iInventoryAllocation,0) iInventoryAllocation,sName,mCore_Product.iMasterId ProductId from mCore_Product_Props 
                            inner join mCore_Product on  mCore_Product.iMasterId=mCore_Product_Props.iMasterId
                            where mCore_Product_Props.iMasterId<>0 and mCore_Product_Props.iMasterId in({0})", ProductId);
                IDataReader dr=objDB.ExecuteReader(System.Data.CommandType.Text, strCmd);
                while (dr.Read())
                {
                    idNamePair = new IdNamePair();
                    AType = Convert.ToInt16(dr["iInventoryAllocation"]);
                    idNamePair.ID = Convert.ToInt32(dr["ProductId"]);
                    idNamePair.Name = Convert.ToString(dr["sName"]);
                    idNamePair.Tag = AType;
                    lstAllocationType.Add(idNamePair);
                }
                dr.Close();
                if (lstAllocationType != null && lstAllocationType.Count > 0)
                {
                    for (int i = 0; i < lstAllocationType.Count; i++)
                    {
                        // A product whose setting is 0 falls back to the preference value in
                        // category 6, field 33 of the year's preference table. The same lookup
                        // runs again for each such product.
                        if (Convert.ToInt16(lstAllocationType[i].Tag) == 0)
                        {
                            strCmd = string.Format(" Select iValue from dbo.cCore_PreferenceVal_{0}  with (ReadUncommitted) where iCategory={1} and iFieldId={2}", YearId, 6, 33);
                            // If the preference row is missing, ExecuteScalar returns null and
                            // Convert.ToInt16 turns it into 0.
                            Pref = Convert.ToInt16(objDB.ExecuteScalar(System.Data.CommandType.Text, strCmd));
                            lstAllocationType[i].Tag = Pref;
                        }
                    }
                }
                return lstAllocationType;
            }
            catch (Exception)
            {
                // On any error the caller gets null, which SearchReallocation stores as the first
                // row's allocation types.
                return null;
            }
        }
        /// <summary>
        /// Get Inventory Allocated Inventores
        /// </summary>
        private List<ReleaseAllocation> GetAllocationData(Int64 TransactionId, string strMasterName, Int16 yearid, ref Database objDB)
        {
            List<ReleaseAllocation> lstReleaseAllocation = new List<ReleaseAllocation>();
            ReleaseAllocation RA = null;
            // The first branch lists positive allocation rows for the inward transaction, with a
            // release of 0. The second branch sums, per tag, the negative rows whose outward
            // transaction is on an uncancelled, unsuspended, authorised voucher. The outer
            // grouping gives one row per tag. For example, allocations 10 and 5 and a release of
            // -4 on one tag give dQuantity 15 and ReleaseQty 4. Tags missing from the tag table
            // drop out through the inner join.
            string strCmd= string.Format(@"select iInTransId,sum(dQuantity) dQuantity,iTagId,sName,ABS(SUM(ReleaseQty)) ReleaseQty from 
                                ( select ts.iInTransId, ts.dQuantity dQuantity,ts.iTagId,Tag.sName 
                                ,0 ReleaseQty
                                from tCore_StockAllocation_{2} ts
                                join  {1} Tag on  Tag.iMasterId = ts.iTagId
                                join  tCore_Data_{2} td on td.iTransactionId = ts.iInTransId
                                join tCore_Header_{2} th on th.iHeaderId = td.iHeaderId
                                join tCore_Indta_{2} I on I.iBodyId = td.iBodyId where ts.iInTransId={0}
                                and  ts.dQuantity>0  

                                union all

                                select ts.iInTransId,0 dQuantity,ts.iTagId,Tag.sName 
                                ,SUM(ts.dQuantity) ReleaseQty
                                from tCore_StockAllocation_{2} ts
                                join  {1} Tag on  Tag.iMasterId = ts.iTagId
                                join  tCore_Data_{2} td on td.iTransactionId = ts.iOutTransId
                                join tCore_Header_{2} th on th.iHeaderId = td.iHeaderId
                                join tCore_Indta_{2} I on I.iBodyId = td.iBodyId where ts.iInTransId={0}
                                and  ts.dQuantity<0 and th.bCancelled=0 and th.bSuspended=0 and td.iAuthStatus=1
                                group by ts.iInTransId,ts.iTagId,Tag.sName
                                ) A
                                group by iInTransId,iTagId,sName",TransactionId,strMasterName,yearid);
            try
            {
                // With an empty tag table name (TagId not positive) the statement cannot run, so
                // the catch returns null.
                IDataReader dr= objDB.ExecuteReader(CommandType.Text, strCmd);
                while(dr.Read()){
                    RA=new ReleaseAllocation();
                    RA.TransactionId=Convert.ToInt64(dr["iInTransId"]==DBNull.Value?0:dr["iInTransId"]);
                    RA.FATagRecordId=Convert.ToInt32(dr["iTagId"]==DBNull.Value?0:dr["iTagId"]);
                    RA.Quantity=Convert.ToDecimal(dr["dQuantity"]==DBNull.Value?0:dr["dQuantity"]);
                    RA.FATagRecordId = Convert.ToInt32(dr["iTagId"] == DBNull.Value ? 0 : dr["iTagId"]);
                    // ReleaseQty is already made non-negative by ABS in the query.
                    RA.ReleaseQuantity=Convert.ToDecimal(dr["ReleaseQty"]==DBNull.Value?0:dr["ReleaseQty"]);
                    lstReleaseAllocation.Add(RA);
                }
                dr.Close();
                return lstReleaseAllocation;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Update ReleaseAllocation
        /// </summary>
        public bool UpdateReallocation(int iCompanyId, List<Reallocation> lstReallocation, Int32 FaTagId, ref string strErrorMsg)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1,false);
            Int16 YearId = FConvert.GetYearId(iCompanyId);
            string strCmd = string.Empty;
            StringBuilder sbCmd = new StringBuilder();
            try
            {
                using (DbConnection dbCon = objDB.CreateConnection())
                {
                    dbCon.Open();
                    // All deletes and inserts below run in this one transaction, so a failure
                    // anywhere leaves every line's allocations as they were.
                    m_Trans = dbCon.BeginTransaction();
                    // A single SqlCommand is reused; only its text changes, and each execution is
                    // tied to m_Trans.
                    SqlCommand cmd = new SqlCommand();
                    for (int ir = 0; ir < lstReallocation.Count; ir++)
                    {
                        // Lines with a null or empty allocation list are skipped and keep their
                        // existing rows.
                        if (lstReallocation[ir].ReleaseAllocation != null && lstReallocation[ir].ReleaseAllocation.Count > 0)
                        {
                            // Removes only rows with iOutTransId of 0 or less, which are the
                            // allocations not tied to an outward transaction. Release rows with a
                            // positive outward id survive.
                            strCmd = string.Format("delete from  tCore_StockAllocation_{1} where iInTransId={0} and iOutTransId<=0 ", lstReallocation[ir].TransactionId, YearId);
                            cmd.CommandText = strCmd;
                            objDB.ExecuteNonQuery(cmd, m_Trans);
                            for (int i = 0; i < lstReallocation[ir].ReleaseAllocation.Count; i++)
                            {
                                // Reinserts one row per allocation with its Quantity and
                                // FATagRecordId and iOutTransId 0. A line's inserts are joined
                                // into one command text and run together.
                                sbCmd.Append(string.Format(@"insert into tCore_StockAllocation_{3}(iInTransId,dQuantity,iTagId,iOutTransId) values ({0},{1},{2},0)"
                                    , lstReallocation[ir].TransactionId, lstReallocation[ir].ReleaseAllocation[i].Quantity, lstReallocation[ir].ReleaseAllocation[i].FATagRecordId, YearId));
                                sbCmd.AppendLine();
                            }
                            cmd.CommandText = sbCmd.ToString();
                            objDB.ExecuteNonQuery(cmd, m_Trans);
                            // Clearing the builder keeps the next line's batch from repeating this
                            // line's inserts.
                            sbCmd.Clear();
                        }
                    }
                    // Commits only after every line is processed; any exception before this point
                    // goes to the rollback.
                    m_Trans.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                // Rolls back only while the transaction still has a connection, so nothing is
                // rolled back twice.
                if (m_Trans != null && m_Trans.Connection != null)
                {
                    m_Trans.Rollback();
                }
                // The caller reads the reason from strErrorMsg; false means nothing was committed.
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Get all Inward Vouchers List
        /// </summary>
        public List<int> InwardVoucherTypes(int iCompanyId, ref string strErrorMsg)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1,false);
            string strCmd = string.Empty;
            Int16 YearId = FConvert.GetYearId(iCompanyId);
            List<int> Vouchers=new List<int>();
            try
            {
                using (DbConnection cCon = objDB.CreateConnection())
                {
                    cCon.Open();                    
                    // Reads every voucher type of the current year; selection happens in code, not
                    // in SQL.
                    strCmd = string.Format("select iVoucherType from cCore_Vouchers_{0}", YearId);
                    IDataReader dr = objDB.ExecuteReader(CommandType.Text, strCmd);                    
                    while (dr.Read())
                    {
                        // A voucher type is kept only when FConvert.IsItInwardVoucher accepts it.
                        // A null type is tested as 0.
                        if (FConvert.IsItInwardVoucher(Convert.ToInt32(dr["iVoucherType"] == DBNull.Value ? 0 : dr["iVoucherType"])))
                        {
                            Vouchers.Add(Convert.ToInt32( dr["iVoucherType"]));
                            
                        }
                    }
                    dr.Close();
                    return Vouchers;
                }

            }
            catch (Exception ex)
            {
                // Returns null with the message, so callers can tell a failure from an empty list.
                strErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Check reference data
        /// </summary>
        public IList<CheckReferences> CheckReferences(int CompanyId, ref string strErroMsg)
        {
            // The database is always taken for the given CompanyId.
            objDB = DatabaseWrapper.GetDatabase(CompanyId, -1,false);
            int YearId = FConvert.GetYearId(CompanyId);
            DbCommand cmdSelect = null;
            cmdSelect = objDB.DbProviderFactory.CreateCommand();
            cmdSelect.CommandType = System.Data.CommandType.StoredProcedure;

            // Runs the year-specific stored procedure pCore_CheckReferenceData_{year}. This
            // command replaces the one created above.
            cmdSelect = objDB.GetStoredProcCommand( string.Format("pCore_CheckReferenceData_{0}", YearId));
            
            IList<CheckReferences> crd = new List<CheckReferences>();
            try
            {
                // A CommandTimeout of 0 lets the procedure run without a time limit.
                cmdSelect.CommandTimeout = 0;
                IDataReader dr = objDB.ExecuteReader(cmdSelect);
                CheckReferences dCRef = null;
                while (dr.Read())
                {
                    dCRef = new CheckReferences();
                    // Each column maps to a field, with DBNull becoming 0 for numbers and an empty
                    // string for text.
                    dCRef.BodyId = Convert.ToInt32(dr["iBodyId"] == DBNull.Value ? 0 : dr["iBodyId"]);
                    dCRef.HeaderId = Convert.ToInt32(dr["iHeaderId"] == DBNull.Value ? 0 : dr["iHeaderId"]);
                    dCRef.Query = Convert.ToInt32(dr["iQuery"] == DBNull.Value ? 0 : dr["iQuery"]);
                    dCRef.VoucherTypeId =  Convert.ToInt32(dr["iVoucherTypeId"] == DBNull.Value ? 0 : dr["iVoucherTypeId"]);
                    // iRef is read as a 64-bit value, unlike the other ids, which are 32-bit.
                    dCRef.Ref=Convert.ToInt64(dr["iRef"]==DBNull.Value?0:Convert.ToInt64( dr["iRef"]));
                    dCRef.CustomerId = Convert.ToInt32(dr["iCustomerId"] == DBNull.Value ? 0 : dr["iCustomerId"]);
                    dCRef.VoucherType = Convert.ToString(dr["VoucherType"] == DBNull.Value ? "" : dr["VoucherType"]);
                    dCRef.VoucherNo = Convert.ToString(dr["sVoucherNo"] == DBNull.Value ? "" : dr["sVoucherNo"]);
                    dCRef.CustomerName = Convert.ToString(dr["CustomerName"] == DBNull.Value ? "" : dr["CustomerName"]);
                    // iDate and iCDate are copied as plain integers with no conversion.
                    dCRef.Date = Convert.ToInt32(dr["iDate"] == DBNull.Value ? 0 : dr["iDate"]);
                    dCRef.VoucherAmount = Convert.ToDecimal(dr["VoucherAmount"] == DBNull.Value ? 0 : dr["VoucherAmount"]);
                    dCRef.ReferenceAmount = Convert.ToDecimal(dr["ReferenceAmount"] == DBNull.Value ? 0 : dr["ReferenceAmount"]);
                    dCRef.CDate = Convert.ToInt32(dr["iCDate"] == DBNull.Value ? 0 : dr["iCDate"]);

                    crd.Add(dCRef);
                }
                dr.Close();
                // Successful reads and failures are both logged to CheckRefrence.log with the same
                // prefix.
                FConvert.LogFile("CheckRefrence.log", string.Format("{0} - {1} ", "Check Ref-", "End Reading"));
                return crd;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("CheckRefrence.log", string.Format("{0} - {1} ", "Check Ref-", ex.Message));
                strErroMsg = ex.Message;
                // On failure the message goes both to the log and to strErroMsg, and null is
                // returned.
                return null;
            }
        }

        #endregion
    }
}
