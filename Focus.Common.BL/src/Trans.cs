/*
 * Values a product's inventory as of a given date. GetStock reads the product's valuation method,
 * type and group flag, then either costs stock by a running weighted average inline or hands off
 * to StockOnFifo, StockOnLifo or StockOnFifo2; for a group product it sums those results over
 * every non-group descendant. Quantity, value and alternate quantity come back through ref
 * parameters, and the return value is a unit rate. The movement queries run against year-suffixed
 * tables built by GetTableName and, for user ids other than 1, are narrowed to inventory tags from
 * GetFaInvTagId and COptionbase.CheckRoleMasters. GetProfit adds a summed outgoing stock value to
 * the closing value that GetStock reports.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.DataManagement.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.DataLayer;
using Focus.DatabaseFactory;
using Focus.Pronghorn.BL;

namespace Focus.Common.BL
{
	/// <summary>
	/// Keeps no fields: every method resolves its year-suffixed table names from iCompId and gets
	/// its Database through DatabaseWrapper, so calls share no state.
	/// </summary>
	public class Trans
	{		
		/// <summary>
		/// Returns an IdNamePair whose ID is the iValue preference for category 0, read from the
		/// year-suffixed cCore_PreferenceVal table, and whose Name is built from cCore_MasterDef.
		/// The field id is 0 when bFaTag is true and 1 otherwise. Each query swallows its
		/// exceptions, so a failing query leaves that field unassigned here. The stock methods
		/// below pass false and use only ID, handing it to CheckRoleMasters.
		/// </summary>
		private IdNamePair GetFaInvTagId(ref Database objDB, bool bFaTag, byte iYearId)
		{
			DbCommand dbCmd=null;
			IdNamePair tag=new IdNamePair();

            int iMastertypeIndex = 0;
				
			// ExecuteScalar yields the first column of the first row; when no row comes back the
			// result is null, which Convert.ToInt32 maps to 0.
			string strSql=string.Format("select iValue from {0} where iCategory = {1} and iFieldId = {2}", GetTableName("cCore_PreferenceVal", iYearId), 0, bFaTag ? 0:1);

            try
            {
                dbCmd = objDB.GetSqlStringCommand(strSql);
                tag.ID = Convert.ToInt32(objDB.ExecuteScalar(dbCmd));
            }
            catch { }
            finally { }

            strSql = string.Format("select 'vm'+sModule+'_'+sMasterName from cCore_MasterDef where iMasterTypeId = {0}", (int)iMastertypeIndex);

            try
            {
                dbCmd = objDB.GetSqlStringCommand(strSql);
                tag.Name = objDB.ExecuteScalar(dbCmd).ToString();
            }
            catch { }
            finally { }
			
			return tag;
		}

        /// <summary>
        /// Joins the table name and the year id with an underscore, so ("tCore_Data", 3) gives
        /// "tCore_Data_3"; every query here goes through it, which ties one company year to one set
        /// of tables.
        /// </summary>
        private string GetTableName(string strTable, byte iYearId)
        {
            return string.Format("{0}_{1}", strTable, iYearId);
        }

		#region Derivative Functions
		/// <summary>
		/// Returns the closing stock value from GetStock plus the summed mStockValue of outgoing
		/// rows for iProduct up to iDate. GetStock runs without rate-only mode, transaction id or
		/// previously used quantity. When iInvTag is positive, the outgoing rows are limited to
		/// that inventory tag.
		/// </summary>
		public decimal GetProfit(int iProduct, int iInvTag, int iDate, int iCompId, int iUserId)
		{
			DbCommand dbCmd;
			byte iYearId = FConvert.GetYearId(iCompId);
			string tCore_Data = GetTableName("tCore_Data", iYearId);
			string tCore_Indta = GetTableName("tCore_Indta", iYearId);
			string tCore_Header = GetTableName("tCore_Header", iYearId);

			dbCmd = null;

			// Counts only rows with negative fQuantity on headers that update stock; isnull makes
			// an empty set return 0 rather than DBNull, so Convert.ToDecimal gets a number.
			string strSql=string.Format(@"select isnull(sum(mStockValue), 0) TotalSales from {0} a join {1} b
                                            on a.iBodyId = b.iBodyId
                                            join {2} c 
                                            on b.iHeaderId = c.iHeaderId
                                            where c.bUpdateStocks = 1
                                            and iProduct = {3}
                                            and a.fQuantity < 0 and c.iDate <= {4} {5}", tCore_Indta,tCore_Data,tCore_Header,iProduct,iDate,iInvTag > 0 ? (" and b.iInvTag = " + iInvTag) : "");

			Database db = DatabaseWrapper.GetDatabase(iCompId);
			dbCmd = db.GetSqlStringCommand(strSql);
			decimal val = Convert.ToDecimal(db.ExecuteScalar(dbCmd));
			dbCmd.Connection.Close();

            decimal qty = 0;
            decimal existingbalance = 0;
            decimal altQty = 0;
			// Here iInvTag is passed as the warehouse filter, and the alternate quantity goes
			// into its own variable.
			GetStock(iProduct, iDate, ref qty, ref existingbalance, false, iInvTag, ref altQty, 0, 0, iCompId, iUserId);
			// The two values are simply added; for example, existingbalance 500 and val -300
			// return 200.
			return (existingbalance + val);
		}

		/// <summary>
		/// Entry point for valuation. dQty and dVal are overwritten with closing quantity and
		/// value, except in rate-only FIFO, FIFO2 and LIFO mode, where dQty is first read as the
		/// quantity to cost; dALtQty collects alternate quantity. A positive iTransactionId lets
		/// the weighted and FIFO2 paths stop at or skip that transaction. dPrevUsedQty goes to the
		/// FIFO, FIFO2 and LIFO helpers. For FIFO, FIFO2 and LIFO the return is dVal/dQty; for
		/// weighted average it is the running rate.
		/// </summary>
		public decimal GetStock(int iProduct, int iDate, ref decimal dQty, ref decimal dVal, bool bRateOnly, int iWarehouse, ref decimal dALtQty, long iTransactionId, decimal dPrevUsedQty, int iCompId, int iUserId)
		{
            Database db = null;
			DbCommand dbCmd = null;
			IDataReader dr = null;
			var method = ValuationMethod.CostPrice;
            var prodType = ProductType.Service;
            bool isGroup = false;
			
			// Reads the valuation method, product type and group flag for iProduct. When no row is
			// read, the defaults stand (cost price, service, not a group), so the service check
			// below returns 1 with zero stock.
			string strSql=string.Format("SELECT iValuationMethod, iProductType, bGroup, ISNULL(bDonotUpdateStock, 0) bDonotUpdateStock FROM mCore_Product join mCore_Product_Props on mCore_Product_Props.iMasterId = mCore_Product.iMasterId  WHERE mCore_Product.iMasterId = {0}", iProduct);

			try
			{
                db = DatabaseWrapper.GetDatabase(iCompId);
				dbCmd=db.GetSqlStringCommand(strSql);
				dr = db.ExecuteReader(dbCmd);
				if(dr.Read())
				{
					method=(ValuationMethod)Convert.ToByte(dr[0]);
					prodType=(ProductType)Convert.ToByte(dr[1]);
					isGroup=Convert.ToBoolean(dr[2]);
                    // A product flagged bDonotUpdateStock is handled as a service and reports zero
                    // stock like one.
                    if (Convert.ToBoolean(dr["bDonotUpdateStock"]))
                    {
                        prodType = ProductType.Service;
                    }
				}
				if(dr != null && !dr.IsClosed)
				{
					dr.Close();
				}
			}
			catch{}
			finally
			{
				// The reader is closed inside the try, but the connection is closed here so it is
				// also released when reading throws.
				if(dbCmd.Connection.State == ConnectionState.Open)
				{
					dbCmd.Connection.Close();
				}
			}

            // Services carry no stock: quantity and value are zeroed and 1 is returned as the
            // rate.
            if (prodType == ProductType.Service)
            {
                dQty = dVal = 0;
                return 1;
            }
			
			string strWhere=string.Empty;
			// Once past the service check, a product id of zero or below yields zero quantity,
			// value and rate.
			if(iProduct <= 0)
			{
				dQty = dVal=0;
				return 0;
			}
			int i=0;

            byte iYearId = FConvert.GetYearId(iCompId);
            decimal dNewRate = 0;
			// In rate-only FIFO, FIFO2 and LIFO modes, dQty comes in holding the quantity to be
			// costed, so it must not be cleared here.
			if(!((method == ValuationMethod.Fifo || method == ValuationMethod.Fifo2 || method == ValuationMethod.Lifo) && bRateOnly))
				dQty = dVal=0;
				
			// Non-group products with FIFO, FIFO2 or LIFO valuation are delegated. Their rate is
			// the resulting value divided by quantity, or 0 when no quantity remains.
			if(!isGroup)
			{
                if (method == ValuationMethod.Fifo2)
                {
                    StockOnFifo2(iProduct, iDate, ref dQty, ref dVal, bRateOnly, iWarehouse, ref dALtQty, iTransactionId, dPrevUsedQty, iCompId, iUserId);
                    return ((dQty != 0) ? dVal / dQty : 0);
                }
                else if (method == ValuationMethod.Fifo)
                {
                    StockOnFifo(iProduct, iDate, ref dQty, ref dVal, bRateOnly, iWarehouse, ref dALtQty, dPrevUsedQty, iCompId, iUserId);
                    return ((dQty != 0) ? dVal / dQty : 0);
                }
				else if(method == ValuationMethod.Lifo)
				{
					StockOnLifo(iProduct, iDate, ref dQty, ref dVal, bRateOnly, iWarehouse, ref dALtQty, dPrevUsedQty, iCompId, iUserId);
					return ((dQty != 0) ? dVal/dQty : 0);
				}
	        
				string tCore_Data = GetTableName("tCore_Data", iYearId);
				string tCore_Indta = GetTableName("tCore_Indta", iYearId);
				string tCore_Header = GetTableName("tCore_Header", iYearId);
                
					{
						int nOption=1;
                        long iTempTransactionId = 0;
                        int iDateTemp;
                        decimal dQiss = 0;
                        decimal dQrec = 0;
                        decimal dRateVal = 0;
                        decimal dAltQty;
						
						if(nOption == 1)
						{
							strWhere=string.Empty;
							// The second column is a direction flag: -1 for voucher type 1023 or a
							// positive base quantity, +1 for a negative one, 0 for zero. Rows
							// count when their header updates stock and they either fall on or
							// before iDate or have a voucher type that, masked with 0xff00, equals
							// 0x200. The transaction id column is selected only when
							// iTransactionId is positive, which shifts every later column by one.
							strSql=string.Format(@"select iDate, {0} case when iVoucherType = 1023 then -1  else -Sign(fQuantityInBase) end, fQuantityInBase, mStockValue, 
                                        fAlternateQty from {3} a
                                        join {4} b on a.iBodyId = b.iBodyId
                                        join {5} c on a.iHeaderId = c.iHeaderId
                                        where bUpdateStocks = 1 and iProduct={1} and (iDate <= {2} or ("
                                        + FDataLayer.SQL_BITAND("iVoucherType", "0xff00") 
                                        + ")=0x200)", iTransactionId > 0 ? "iTransactionId," : "", iProduct, iDate, tCore_Data, tCore_Indta, tCore_Header);

							if(strWhere != string.Empty)
							{
								strSql += " and ";
								strSql += strWhere;
							}
							string strWhere1 = string.Empty;
                            string strWhereAddition = string.Empty;
							// A positive iWarehouse limits rows to that inventory tag.
							if(iWarehouse > 0)
							{
								strWhereAddition=string.Format(" and iInvTag = {0} ", iWarehouse);
								strSql += strWhereAddition;
							}
                            // For user ids other than 1, the string returned by CheckRoleMasters
                            // becomes an IN list on iInvTag, or a NOT IN list when bAll comes back
                            // true; an empty string adds no filter.
                            if (iUserId != 1)
                            {
                                IdNamePair role = GetFaInvTagId(ref db, false, iYearId);
                                string strInventoryTag = string.Empty;
                                COptionbase bLL = new COptionbase();
                                bool bAll = false;
                                strInventoryTag = bLL.CheckRoleMasters(iUserId, role.ID.ToString(), false, 1, iCompId, ref bAll);
                                if (strInventoryTag != string.Empty)
                                {
                                    if (bAll)
                                    {
                                        strWhereAddition += " and iInvTag not in (" + strInventoryTag + ")";
                                    }
                                    else
                                    {
                                        strWhereAddition += " and iInvTag in (" + strInventoryTag + ")";
                                    }
                                }
                                strSql += strWhereAddition;
                            }
							// Ordering by date and then by descending quantity sign puts a day's
							// receipts before its issues, so same-day issues are valued at a rate
							// that already includes that day's receipts.
							strSql += " order by iDate ASC, SIGN(fQuantityInBase) DESC";                

							dVal=0;

                            decimal returnqty = 0;
							try
							{
                                db = DatabaseWrapper.GetDatabase(iCompId);
						        dbCmd = db.GetSqlStringCommand(strSql);
						        dr = db.ExecuteReader(dbCmd);
                                int iField;
                                while (dr.Read())
                                {
                                    iField = 0;
                                    iDateTemp = Convert.ToInt32(dr[iField++]);
                                    // With a transaction id given, reading stops at the first row
                                    // dated on or after iDate whose id is not smaller and shares
                                    // the bits under 0x7fffffff00000000 with iTransactionId. For
                                    // 0x500000010, a row with id 0x500000020 on iDate ends the
                                    // loop, while 0x600000001 does not.
                                    if (iTransactionId > 0)
                                    {
                                        iTempTransactionId = Convert.ToInt64(dr[iField++]);

                                        if (iTransactionId != 0 && iDateTemp >= iDate && (iTempTransactionId & 0x7fffffff00000000L) == (iTransactionId & 0x7fffffff00000000L) && iTempTransactionId >= iTransactionId)
                                            break;
                                    }
                                    // dQiss receives the direction flag rather than a quantity,
                                    // dQrec the signed base quantity and dRateVal the row's stock
                                    // value.
                                    dQiss = Convert.ToDecimal(dr[iField++]);
                                    dQrec = Convert.ToDecimal(dr[iField++]);
                                    dRateVal = Convert.ToDecimal(dr[iField++]);
                                    dAltQty = Convert.ToDecimal(dr[iField++]);

                                    // A negative running quantity is moved into returnqty and the
                                    // balance is reset to 0. The next receipt is then averaged
                                    // from zero, and the shortfall is deducted at the new rate.
                                    if (dQty < 0)
                                    {
                                        returnqty += dQty;
										dQty = 0;
                                    }
                                    // Because the flag is ±1, alternate quantity is added for rows
                                    // flagged -1 and subtracted for rows flagged +1.
                                    dALtQty-=dAltQty * dQiss;
                                    // A receipt adds its value and quantity. The running rate
                                    // becomes value over quantity while quantity is positive;
                                    // otherwise the previous rate is kept.
                                    if (dQiss < 0)
                                    {
                                        dVal += dRateVal;
                                        dQty += dQrec;
                                        if (dQty > 0)
                                            dNewRate = dVal / dQty;
                                    }
                                    // Issues, and any receipt that follows a carried shortfall,
                                    // are then deducted at the running rate. An issue's quantity
                                    // absorbs returnqty, while a receipt's own quantity is
                                    // replaced by it because it was already added above.
                                    if (dQiss >= 0 || returnqty < 0)
                                    {
                                        if(dQiss<0)
											dQrec=returnqty;
										else
										dQrec+=returnqty;
                                        returnqty = 0;
                                        // In rate-only mode, deductions are applied only for rows
                                        // before iDate, or rows on iDate with a smaller
                                        // transaction id; receipts up to the stop point still
                                        // enter the average.
                                        if (!bRateOnly || iDateTemp < iDate || (iDateTemp == iDate && iTempTransactionId < iTransactionId))
                                        {
                                            // Only what is on hand is valued. For example, 10
                                            // units worth 100 and an issue of -4 give dVal 60 and
                                            // dQty 6. An issue of -15 against 10 units values only
                                            // -10, leaving dVal 0 and dQty -5. A later receipt of
                                            // 20 worth 300 makes the rate 15, the carried -5 takes
                                            // 75, and the result is 15 units worth 225.
                                            dVal += dNewRate * ((dQty >= -dQrec)?dQrec:(dQty>0)?-dQty:0);
                                            dQty += dQrec;
                                        }
                                    }
                                }
                                if (dr != null && !dr.IsClosed)
                                {
                                    dr.Close();
                                }
							}
							catch{}
							finally
							{
                                if (dbCmd.Connection.State == ConnectionState.Open)
                                {
                                    dbCmd.Connection.Close();
                                }
							}
						
                            // In rate-only mode, an empty or negative balance returns the last
                            // running rate as dVal over a quantity of 1, so callers dividing dVal
                            // by dQty still get that rate.
                            if (bRateOnly)
                            {
                                if ((dVal <= 0) || (dQty <= 0))
                                {
                                    dVal = dNewRate;
                                    dQty = 1;
                                }
                            }	
                            return dNewRate;
						}
						else
						{
							strWhere=string.Empty;
                            string strWhereAddition = string.Empty;
							if(iWarehouse > 0)
							{
								strWhereAddition = string.Format(" and iInvTag = {0}", iWarehouse);
							}
                            else
                            {
                                strWhereAddition=""; 
                            }
							string strWhere1 = string.Empty;
                            if (iUserId != 1)
                            {
                                IdNamePair role = GetFaInvTagId(ref db, false, iYearId);
                                string strInventoryTag = string.Empty;
                                COptionbase bLL = new COptionbase();
                                bool bAll = false;
                                strInventoryTag = bLL.CheckRoleMasters(iUserId, role.ID.ToString(), false, 1, iCompId, ref bAll);
                                if (strInventoryTag != string.Empty)
                                {
                                    if (bAll)
                                    {
                                        strWhereAddition += "and iInvTag not in (" + strInventoryTag + ")";
                                    }
                                    else
                                    {
                                        strWhereAddition += "and iInvTag in (" + strInventoryTag + ")";
                                    }
                                }
                            }
							string vCore_ibals = GetTableName("vCore_ibals", iYearId);

                            bool bRecursive = true;
                            bool bWithoutLock = true;
							if(iWarehouse <= 0 && bRecursive) //ignore location 
                                strSql=string.Format(@"select {5}.iDate, sum(fQiss), sum(fQrec), sum(mVal), sum(fAltQty) from {5} {0} 
				                                        {1} where {5}.iProduct = {2} and {5}.iDate<={3} {4}", 
                                                        bWithoutLock ? "" : "", strWhere1, iProduct, iDate, strWhereAddition, vCore_ibals);
							else
                                strSql=string.Format(@"select {5}.iDate, fQiss, fQrec, mVal, fAltQty from {5} {0}
				                                        {1} where {5}.iProduct = {2} and {5}.iDate <= {3} {4} ",
                                                        bWithoutLock ? " with (ReadUnCommitted)" : "", strWhere1, iProduct, iDate, strWhereAddition, vCore_ibals);
							
							if(strWhere != string.Empty)
							{
								strSql+=" and (";
								strSql+=strWhere;
								strSql+=") ";
							}
                            if (iWarehouse <= 0 && bRecursive)
                                strSql += string.Format(" group by {0}.iDate", vCore_ibals);
                            else
                                strSql += string.Format(" order by {0}.iDate, -fQrec, iInvTag", vCore_ibals);
                            strSql += " ";
							
							db = null;
							dbCmd = null;
							dr = null;

							try
							{
								dQiss=0;
								dQrec=0;
								dRateVal=0;
								i=0;
								dNewRate=0;
								dALtQty=0;
                                db = DatabaseWrapper.GetDatabase(iCompId);
				                dbCmd=db.GetSqlStringCommand(strSql);
				                dr = db.ExecuteReader(dbCmd);
                                int iField;
				                while(dr.Read())
				                {
					                iField = 0;
					                iDateTemp=Convert.ToInt32(dr[iField++]);
					                dQiss=Convert.ToDecimal(dr[iField++]);
					                dQrec=Convert.ToDecimal(dr[iField++]);
					                dRateVal=Convert.ToDecimal(dr[iField++]);
                                    dAltQty = Convert.ToDecimal(dr[iField++]);

                                    dVal += dRateVal;

                                    if (dQty < 0)
                                    {
                                        dQiss += dQty;
										dQty = 0;
                                    }
                                    dQty += dQrec;
                                    dALtQty += dAltQty;
									if (dQty > 0)
	                                    dNewRate = dVal / dQty;
									else if(dQty <= 0 && dVal == 0)
										dNewRate = 0;

                                    if (!bRateOnly || (iDateTemp < iDate))
                                    {
                                        dVal += dNewRate * ((dQty >= -dQiss)?dQiss:(dQty>0)?-dQty:0);
                                        dQty += dQiss;
                                    }
                                }
                                if (dr != null && !dr.IsClosed)
                                {
                                    dr.Close();
                                }
                            }
                            catch { }
                            finally { }

                            if (bRateOnly)
                            {
                                if ((dVal <= 0) || (dQty <= 0))
                                {
                                    dVal = dNewRate;
                                    dQty = 1;
                                }
                            }
                            if (bRateOnly && (dVal <= 0 || dQty <= 0))
                            {
                                dVal = dNewRate;
                                dQty = 1;
                            }
						}

					}
			}
			else
			{
				// For a group, a recursive CTE walks vmCore_Product from the group row with
				// iTreeId 0 down through iParentId links and returns each non-group descendant
				// with its valuation method.
				strSql = string.Format(@"with RecursionCTE (iMasterId, iParentId, bGroup, iValuationMethod)  
                                        as  
                                        (  
	                                        select iMasterId, iParentId, bGroup, iValuationMethod
	                                        from vmCore_Product
	                                        where iMasterId = {0} and iTreeId = 0
	                                        union all  
	                                        select R1.iMasterId, R1.iParentId, R1.bGroup, R1.iValuationMethod
	                                        from vmCore_Product as R1
	                                        join RecursionCTE as R2 on R1.iParentId = R2.iMasterId
                                        )  
                                        select iMasterId, iValuationMethod from RecursionCTE where bGroup = 0 and iMasterId <> {0}", iProduct);

				// Reuses the Database obtained for the product lookup above, so that lookup has to
				// run first.
				dbCmd=db.GetSqlStringCommand(strSql);
				dr = db.ExecuteReader(dbCmd);
                List<IdNamePair> products = new List<IdNamePair>();
                while(dr.Read())
				{
					// The valuation method byte is passed as the pair's second value and read back
					// through Tag to choose the method for each child.
					products.Add(new IdNamePair(Convert.ToInt32(dr[0]), Convert.ToByte(dr[1])));
				}

				if(dr != null && !dr.IsClosed)
				{
					dr.Close();
				}
				// Each child is valued into its own zeroed totals, which are then added to dQty
				// and dVal. Children whose method is not FIFO, FIFO2 or LIFO go back through
				// GetStock. Every child adds into the shared dALtQty.
				for(i=0;i<products.Count;i++)
				{
                    decimal dQuantity = 0;
                    decimal dStockValue = 0;
                    if ((byte)products[i].Tag == (byte)ValuationMethod.Fifo2)
                    {
                        StockOnFifo2(products[i].ID, iDate, ref dQuantity, ref dStockValue, bRateOnly, iWarehouse, ref dALtQty, iTransactionId, dPrevUsedQty, iCompId, iUserId);
                    }
                    else if ((byte)products[i].Tag == (byte)ValuationMethod.Fifo)
                    {
                        StockOnFifo(products[i].ID, iDate, ref dQuantity, ref dStockValue, bRateOnly, iWarehouse, ref dALtQty, dPrevUsedQty, iCompId, iUserId);
                    }
                    else if ((byte)products[i].Tag == (byte)ValuationMethod.Lifo)
                    {
                        StockOnLifo(products[i].ID, iDate, ref dQuantity, ref dStockValue, bRateOnly, iWarehouse, ref dALtQty, dPrevUsedQty, iCompId, iUserId);
                    }
                    else
                    {
                        GetStock(products[i].ID, iDate, ref dQuantity, ref dStockValue, bRateOnly, iWarehouse, ref dALtQty, iTransactionId, dPrevUsedQty, iCompId, iUserId);
                    }
                    dQty += dQuantity;
                    dVal += dStockValue;
				}
			}
			return dNewRate;
		}


        /// <summary>
        /// FIFO valuation from the year-suffixed vCore_ibals view. Each row becomes an InvBalances
        /// record with its date, issue and receipt quantities and value. Issues are matched against
        /// receipts from the first record onward, and the receipts left over are summed into dQty
        /// and dVal at their own unit rates. In rate-only mode the caller's dQty is the quantity to
        /// cost; dAltQty accumulates the view's alternate quantities.
        /// </summary>
        private void StockOnFifo(int iProduct, int iDate, ref decimal dQty, ref decimal dVal, bool bRateOnly, int iWarehouse, ref decimal dAltQty, decimal dPrevUsedQty, int iCompId, int iUserId)
        {
            string strWhereAddition;
            int i;
            int iQuantIn, j;
            // Keeps the caller's requested quantity, because dQty is overwritten with the result
            // further down.
            decimal dCalcQty = dQty;
            int iN = 0;
            var records = new List<InvBalances>();

            byte iYearId = FConvert.GetYearId(iCompId);
            string tCore_Data = GetTableName("tCore_Data", iYearId);
            string tCore_Indta = GetTableName("tCore_Indta", iYearId);
            string tCore_Header = GetTableName("tCore_Header", iYearId);

            string vCore_ibals = GetTableName("vCore_ibals", iYearId);
            if (iWarehouse > 0)
            {
                strWhereAddition = string.Format(" and iInvTag = {0}", iWarehouse);
            }
            else
            {
                strWhereAddition = "";
            }

            string strSql;
            string strWhere1 = string.Empty;
            Database db = null;
            db = DatabaseWrapper.GetDatabase(iCompId);
            string strInventoryTag = string.Empty;
            IdNamePair role = GetFaInvTagId(ref db, false, iYearId);
            if (iUserId != 1)
            {
                COptionbase bLL = new COptionbase();
                bool bAll = false;
                strInventoryTag = bLL.CheckRoleMasters(iUserId, role.ID.ToString(), false, 1, iCompId, ref bAll);
                if (strInventoryTag != string.Empty)
                {
                    if (bAll)
                    {
                        strWhereAddition += "and iInvTag not in (" + strInventoryTag + ")";
                    }
                    else
                    {
                        strWhereAddition += "and iInvTag in (" + strInventoryTag + ")";
                    }
                }
            }
            // With bRecursive false, the per-row query ordered by date, descending receipt and
            // inventory tag is built rather than the per-date sum.
            bool bRecursive = false;
            bool bWithoutLock = true;

            if (iWarehouse <= 0 && bRecursive) //ignore location 
                strSql = string.Format(@"select {5}.iDate, sum(fQiss), sum(fQrec), sum(mVal), sum(fAltQty) from {5} {0} {1}
                                        where {5}.iProduct = {2} and {5}.iDate <= {3} {4}", bWithoutLock ? "" : "", strWhere1, iProduct, iDate, strWhereAddition, vCore_ibals);
            else
                strSql = string.Format(@"select {5}.iDate, fQiss, fQrec, mVal, fAltQty from {5} {0} {1} 
                                        where {5}.iProduct = {2} and {5}.iDate <= {3} {4}", bWithoutLock ? "" : "", strWhere1, iProduct, iDate, strWhereAddition, vCore_ibals);

            if (iWarehouse <= 0 && bRecursive)
                strSql += string.Format(" group by {0}.iDate", vCore_ibals);
            else
                strSql += string.Format(" order by {0}.iDate,-fQrec,iInvTag", vCore_ibals);

            DbCommand dbCmd = null;
            IDataReader dr = null;
            var productVariants = new List<IdNamePair>();

            //Fetch Recordset
            try
            {
                dbCmd = db.GetSqlStringCommand(strSql);
                dr = db.ExecuteReader(dbCmd);
                while (dr.Read())
                {
                    // dRate first holds the row's total value; the next loop turns it into a unit
                    // rate.
                    records.Add(new InvBalances
                    {
                        iDate = Convert.ToInt32(dr[0]),
                        dQiss = Convert.ToDecimal(dr[1]),
                        dQrec = Convert.ToDecimal(dr[2]),
                        dRate = Convert.ToDecimal(dr[3])
                    });
                    dAltQty += Convert.ToDecimal(dr[4]);
                }
                if (dr != null && !dr.IsClosed)
                {
                    dr.Close();
                }
            }
            catch { }
            finally { }
            //Recordset complete

            iN = records.Count;

            //Calculate valuation at fifo
            for (i = 0; i < iN; i++)
            {
                // The unit rate is value divided by receipt quantity, or 0 for rows with no
                // receipt; issue quantities are made positive for the matching below.
                if (records[i].dQrec != 0)
                    records[i].dRate = records[i].dRate / records[i].dQrec;
                else records[i].dRate = 0;

                records[i].dQiss = Math.Abs(records[i].dQiss);
                // In rate-only mode with a negative requested quantity, the first row on iDate
                // whose issue covers that quantity has it taken off its issue. dCalcQty is then
                // zeroed, so this happens at most once.
                if (bRateOnly && records[i].iDate == iDate && dCalcQty < 0 && records[i].dQiss >= Math.Abs(dCalcQty))
                {
                    records[i].dQiss -= Math.Abs(dCalcQty);
                    dCalcQty = 0;
                }
            }

            decimal dRate=0;
            if (bRateOnly)
            {
                // Rate-only fallback: the unit rate of the latest record with a positive receipt,
                // used below when nothing remains on hand.
                for (j = i - 1; j >= 0; j--)
                {
                    if (records[j].dQrec > 0)
                    {
                        dRate = records[j].dRate;
                        break;
                    }
                }
            }

            // Each record's issue draws on receipts starting at the first record, emptying one
            // before moving on. For example, receipts of 10 then 6 and an issue of 12 leave 0 and
            // 4. Issue quantity that no receipt covers stays in dQiss.
            for (iQuantIn = 0; iQuantIn < i; iQuantIn++)
            {
                for (j = 0; (j < i) && (records[iQuantIn].dQiss > 0); j++)
                {
                    if (records[j].dQrec > records[iQuantIn].dQiss)
                    {
                        records[j].dQrec -= records[iQuantIn].dQiss;
                        records[iQuantIn].dQiss = 0;
                    }
                    else
                    {
                        records[iQuantIn].dQiss -= records[j].dQrec;
                        records[j].dQrec = 0;
                    }//Else
                }
            }//For

            // Quantity already used is taken off the issue quantities still unmatched, earliest
            // record first, until it is exhausted.
            if (Math.Abs(dPrevUsedQty) > 0)
            {
                dPrevUsedQty = Math.Abs(dPrevUsedQty);

                for (iQuantIn = 0; iQuantIn < i; iQuantIn++)
                {
                    if (dPrevUsedQty > 0 && records[iQuantIn].dQiss > 0)
                    {
                        if (dPrevUsedQty > records[iQuantIn].dQiss)
                        {
                            dPrevUsedQty -= records[iQuantIn].dQiss;
                            records[iQuantIn].dQiss = 0;
                        }
                        else
                        {
                            records[iQuantIn].dQiss -= dPrevUsedQty;
                            dPrevUsedQty = 0;
                        }
                    }
                }
            }
            // From here dCalcQty is the absolute requested quantity, and the outputs start from
            // zero.
            dCalcQty = Math.Abs(dQty);
            dQty = dVal = 0;

            decimal dQtyIssued = 0;
            // Unmatched issues accumulate in dQtyIssued and are offset against each later receipt
            // before that receipt is counted; a record whose receipt ends at zero contributes
            // nothing.
            for (iQuantIn = 0; iQuantIn < i; iQuantIn++)
            {
                dQtyIssued += records[iQuantIn].dQiss;
                if (records[iQuantIn].dQrec > dQtyIssued)
                {
                    records[iQuantIn].dQrec -= dQtyIssued;
                    dQtyIssued = 0;
                }
                else if (records[iQuantIn].dQrec > 0)
                {
                    dQtyIssued -= records[iQuantIn].dQrec;
                    records[iQuantIn].dQrec = 0;
                }

                if (records[iQuantIn].dQrec == 0)
                    continue;

                // In rate-only mode with a nonzero request, layers are taken oldest first and the
                // last one is trimmed to what is still needed. For example, 6 at 5 and 6 at 7 with
                // a request of 8 give dQty 8 and dVal 44, a rate of 5.5. With a request of 0, the
                // check below stops after the first remaining layer, so that layer's rate is
                // returned.
                if (bRateOnly && dCalcQty != 0)
                {
                    if (records[iQuantIn].dQrec > dCalcQty && dCalcQty > 0)
                        records[iQuantIn].dQrec = dCalcQty;

                    dCalcQty -= records[iQuantIn].dQrec;
                }
                dQty += records[iQuantIn].dQrec;
                dVal += records[iQuantIn].dQrec * records[iQuantIn].dRate;
                if (bRateOnly && dCalcQty <= 0)
                {
                    break;
                }
            }

            // Issues still unmatched after the last receipt reduce the closing quantity, which can
            // turn it negative; no value is deducted for them.
            dQty -= dQtyIssued;
            // In rate-only mode, a nonpositive quantity falls back to the latest receipt rate as
            // dVal over 1, provided that rate is positive.
            if (bRateOnly && dQty <= 0 && dRate > 0)
            {
                dQty = 1;
                dVal = dRate;
            }
        }

        /// <summary>
        /// LIFO valuation taken straight from the transaction tables. Movements are grouped per
        /// date into one InvBalances record holding that date's receipt quantity and value and its
        /// issue quantity. Each issue consumes receipts from its own date backward, and the
        /// receipts left over are summed from the latest layer back. dAltQty is reset and rebuilt;
        /// in rate-only mode dQty is the quantity to cost.
        /// </summary>
        private void StockOnLifo(int iProduct, int iDate, ref decimal dQty, ref decimal dVal, bool bRateOnly, int iWarehouse, ref decimal dAltQty, decimal dPrevUsedQty, int iCompId, int iUserId)
		{
			string strWhereAddition = string.Empty;
			int i=0;
			int iQuantIn = 0, j;
			decimal dCalcQty = dQty;
            int iN = 0;
			var records = new List<InvBalances>();

			byte iYearId = FConvert.GetYearId(iCompId);
			string tCore_Data = GetTableName("tCore_Data", iYearId);
			string tCore_Indta = GetTableName("tCore_Indta", iYearId);
			string tCore_Header = GetTableName("tCore_Header", iYearId);

			string vCore_ibals = GetTableName("vCore_ibals", iYearId);

			// Rows are grouped by date and by direction, the negated sign of the base quantity.
			// Rows on or before iDate count, as do rows whose voucher type masked with 0xff00
			// equals 512. Ordering by date and direction puts a date's receipt group (-1) before
			// its issue group (+1).
			string strSql=string.Format(@"select {3}.iDate, -Sign({4}.fQuantityInBase), sum({4}.fQuantityInBase) ,sum({4}.mStockValue), sum(fAlternateQty)
                                    from {5} join {4} on {5}.iBodyId = {4}.iBodyId
                                    join {3} on {5}.iHeaderId = {3}.iHeaderId
                                    where {3}.bUpdateStocks = 1 and {4}.iProduct = {0} and ({3}.iDate<= {1} or ("+FDataLayer.SQL_BITAND("iVoucherType", "0xff00")+") = {2})", iProduct, iDate, 512, tCore_Header, tCore_Indta, tCore_Data);

			if(iWarehouse > 0)
			{
				strWhereAddition=string.Format(" and iInvTag = {0} ", iWarehouse);
                strSql += strWhereAddition;
			}
            Database db = null;
			db = DatabaseWrapper.GetDatabase(iCompId);

			string strInventoryTag = string.Empty;

            if (iUserId != 1)
            {
                IdNamePair role = GetFaInvTagId(ref db, false, iYearId);
                COptionbase bLL = new COptionbase();
                bool bAll = false;
				strInventoryTag = bLL.CheckRoleMasters(iUserId, role.ID.ToString(), false, 1, iCompId, ref bAll);
                if (strInventoryTag != string.Empty)
                {
                    if (bAll)
                    {
                        strSql += " and iInvTag not in (" + strInventoryTag + ")";
                    }
                    else
                    {
                        strSql += " and iInvTag in (" + strInventoryTag + ")";
                    }
                }
            }
            // The warehouse and role filters have both been appended to strSql above.
            strSql += string.Format("group by {0}.iDate,-Sign({1}.fQuantityInBase) order by iDate,-Sign(fQuantityInBase)", tCore_Header, tCore_Indta);
			DbCommand dbCmd = null;
			IDataReader dr = null;

            var productVariants = new List<IdNamePair>();

			decimal dTot, dAmt, dRQty;
            int iDateTemp = 0, iDateTemp1 = 0;

			//Fetch Recordset
            dAltQty = 0;
			try
			{
				dbCmd=db.GetSqlStringCommand(strSql);
				dr = db.ExecuteReader(dbCmd);
				while(dr.Read())
				{
					// dTot receives the direction, dAmt the summed quantity and dRQty the summed
					// value.
					iDateTemp = Convert.ToInt32(dr[0]);
        			dTot = Convert.ToDecimal(dr[1]);
					dAmt = Convert.ToDecimal(dr[2]);
					dRQty = Convert.ToDecimal(dr[3]);
                    // The summed alternate quantity is multiplied by the negated direction, which
                    // is +1 for receipt groups and -1 for issue groups.
                    dAltQty += Convert.ToDecimal(dr[4]) * dTot * -1;

        			var invBalance = new InvBalances();
                    invBalance.iDate = iDateTemp;

        			// The first group of a new date opens a record, and a second group on the same
        			// date fills the other side of it. Receipt groups set dQrec and put the total
        			// value in dRate. Issue groups, and groups with zero direction, set dQiss,
        			// which is still negative at this point.
        			if(i == 0 || iDateTemp1 != iDateTemp)
					{
						if(dTot < 0)
							{invBalance.dQrec = dAmt; invBalance.dRate = dRQty;}
						else
							invBalance.dQiss = dAmt;
						records.Add(invBalance);
						i++;
					}
					else
					{
						if(dTot < 0)
							{records[i-1].dQrec = dAmt; records[i-1].dRate = dRQty;}
						else
							records[i-1].dQiss = dAmt;
					}
					iDateTemp1 = iDateTemp;
				}
				if(dr != null && !dr.IsClosed)
				{
					dr.Close();
				}
			}
			catch{}
			finally{}
			//Recordset complete

            iN = records.Count;
			i = 0;
			//Calculate valuation at lifo
			for(; i < iN; i++)
			{
                // Turns the total value into a rate per receipt unit, or 0 where there is no
                // receipt.
                if (records[i].dQrec != 0)
                {
                    records[i].dRate = records[i].dRate / records[i].dQrec;
                }
                else records[i].dRate = 0;

                // Issues are made positive, but in rate-only mode issues on or after iDate are
                // dropped, so only earlier issues consume stock.
                if (!bRateOnly || records[i].iDate < iDate)
                    records[i].dQiss = Math.Abs(records[i].dQiss);
                else
                    records[i].dQiss = 0;

				records[i].dAltQty = 0;
			}
			// Quantity already used is removed from the issues, latest record first.
			if(Math.Abs(dPrevUsedQty) > 0)
			{
				dPrevUsedQty = Math.Abs(dPrevUsedQty);

				for(iQuantIn = i - 1; iQuantIn >= 0; iQuantIn--)
				{
					if(dPrevUsedQty > 0 && records[iQuantIn].dQiss > 0)
					{
						if(dPrevUsedQty > records[iQuantIn].dQiss)
						{
							dPrevUsedQty -= records[iQuantIn].dQiss;
							records[iQuantIn].dQiss = 0;
						}
						else
						{
							records[iQuantIn].dQiss-=dPrevUsedQty;
							dPrevUsedQty=0;
						}
					}
				}
			}

			// Each issue draws on receipts from its own date first and then earlier dates, newest
			// first, and never from later dates. For example, receipts of 10 on day 1 and 5 on day
			// 2 with an issue of 7 on day 3 leave 8 and 0.
			for(iQuantIn = 0; iQuantIn < i; iQuantIn++)
			{
				for(j = iQuantIn; j >= 0 && records[iQuantIn].dQiss > 0; j--)
				{
					if(records[j].dQrec > records[iQuantIn].dQiss)
					{
						records[j].dQrec -= records[iQuantIn].dQiss;
						records[iQuantIn].dQiss = 0;
					}
					else
					{
						records[iQuantIn].dQiss -= records[j].dQrec;
						records[j].dQrec = 0;
					}
				}
			}

			dQty=dVal=0;

			// Results are gathered from the latest record back: issue quantity left unmatched
			// lowers dQty, and each remaining receipt adds its quantity and value.
			for(iQuantIn = i-1; iQuantIn >= 0; iQuantIn--)
			{
				dQty -= records[iQuantIn].dQiss;

				if(records[iQuantIn].dQrec == 0)
					continue;

				// In rate-only mode the newest layers are taken first and the last one is trimmed
				// to the request. For example, 8 at 4 (older) and 3 at 6 (newer) with a request of
				// 5 give dQty 5 and dVal 26. A request of zero or less stops after the newest
				// remaining layer.
				if(bRateOnly)
				{
					if(records[iQuantIn].dQrec > dCalcQty && dCalcQty > 0)
						records[iQuantIn].dQrec = dCalcQty;

					dCalcQty -= records[iQuantIn].dQrec;
				}
				dQty+=records[iQuantIn].dQrec;
				dVal+=records[iQuantIn].dQrec * records[iQuantIn].dRate;
				if(bRateOnly && dCalcQty <= 0)
				{
					break;
				}
			}
		}

		/// <summary>
		/// FIFO valuation in a single pass over individual movement rows. Each positive quantity
		/// opens a FifoRec layer at its unit rate, issues consume the oldest layers as they arrive,
		/// and the remaining layers give the final quantity and value. dQtyNeeded is read as the
		/// quantity to cost and overwritten with the resulting quantity. dALtQty is reset and
		/// summed over all rows.
		/// </summary>
		private void StockOnFifo2(int iProduct, int iDate, ref decimal dQtyNeeded, ref decimal dVal, bool bRateOnly, int iWarehouse, ref decimal dALtQty, long iTransactionId, decimal dPrevUsedQty, int iCompId, int iUserId)
		{
			long iTempTransactionId = 0;
			
			string strWhere=string.Empty;
			
			int i = 0;
			var fifoStock = new List<FifoRec>();

			if(iWarehouse > 0)
			{
				string strWhereAddition=string.Format(" and iInvTag = {0}", iWarehouse);
				strWhere+=strWhereAddition;
			}

            string strInventoryTag = string.Empty;
            Database db = null;
            db = DatabaseWrapper.GetDatabase(iCompId);
            
            byte iYearId = FConvert.GetYearId(iCompId);
            string tCore_Data = GetTableName("tCore_Data", iYearId);
            string tCore_Indta = GetTableName("tCore_Indta", iYearId);
            string tCore_Header = GetTableName("tCore_Header", iYearId);

            string vCore_ibals = GetTableName("vCore_ibals", iYearId);
            if (iUserId != 1)
            {
                IdNamePair role = GetFaInvTagId(ref db, false, iYearId);
                COptionbase bLL = new COptionbase();
                bool bAll = false;
                strInventoryTag = bLL.CheckRoleMasters(iUserId, role.ID.ToString(), false, 1, iCompId, ref bAll);
                if (strInventoryTag != string.Empty)
                {
                    if (bAll)
                    {
                        strWhere += "and iInvTag not in (" + strInventoryTag + ")";
                    }
                    else
                    {
                        strWhere += "and iInvTag in (" + strInventoryTag + ")";
                    }
                }
            }

            // Returns one row per movement up to iDate on stock-updating headers, in date and
            // transaction order. When iTransactionId is positive, the transaction id and date are
            // put first, shifting the quantity, value and alternate columns by two.
            string strSql = string.Format(@"select {0} fQuantityInBase, mStockValue, fAlternateQty from {4} a  
                                    join {5} b 
                                    on a.iBodyId = b.iBodyId
                                    join {6} c on a.iHeaderId = c.iHeaderId
                                    where c.bUpdateStocks = 1 and iProduct = {1} and iDate <= {2} {3}
                                    order by iDate, iTransactionId", (iTransactionId > 0 ? "iTransactionId, iDate," : ""), iProduct, iDate, strWhere, tCore_Data, tCore_Indta, tCore_Header);
			
			DbCommand dbCmd = null;
			IDataReader dr = null;
			var productVariants = new List<IdNamePair>();
			
			decimal dRecStock=0;
			decimal dRecValue=0;
			decimal dIssQty=0;
			dALtQty=0;

			int iField=0;
            decimal dRate = 0;

            int iConsumedFifoLayer=0;

			//Fetch Recordset
			try
			{
				dbCmd=db.GetSqlStringCommand(strSql);
				dr = db.ExecuteReader(dbCmd);
				while(dr.Read())
				{
					iField = 0;

					// The date column is read into iConsumedFifoLayer and compared with iDate
					// below.
					if(iTransactionId > 0)
					{
						iTempTransactionId = Convert.ToInt64(dr[iField++]);

						iConsumedFifoLayer = Convert.ToInt32(dr[iField++]);
					}

					dRecStock = Convert.ToDecimal(dr[iField++]);
					dRecValue = Convert.ToDecimal(dr[iField++]);
					decimal decAlternateStock = Convert.ToDecimal(dr[iField++]);
					dALtQty += decAlternateStock;
					// A receipt appends a layer at value over quantity; in rate-only mode dRate
					// tracks the newest receipt's rate for the shortfall fallback.
					if(dRecStock > 0)
					{
						fifoStock.Add(new FifoRec { dQty = dRecStock, dRate = dRecValue / dRecStock });
						if(bRateOnly)
							dRate = fifoStock[i].dRate;
						i++;
					}
					else if(iTransactionId == 0 || iConsumedFifoLayer < iDate || iTempTransactionId < iTransactionId)
						dIssQty -= dRecStock;
			
					// Pending issues consume layers oldest first. Because this runs after every
					// row, anything beyond the stock then on hand stays in dIssQty and is taken
					// from the next receipts. For example, layers of 4 and 6 and an issue of 7
					// leave 0 and 3.
					if(dIssQty > 0)
					{
						for(int p = 0; p < i && dIssQty > 0; p++)
						{
							if(fifoStock[p].dQty > dIssQty)
							{
								fifoStock[p].dQty = fifoStock[p].dQty - dIssQty;
								dIssQty=0;
								break;
							}
							else
							{
								dIssQty -= fifoStock[p].dQty;
								fifoStock[p].dQty = 0;
							}
						}
					}
				}
				if(dr != null && !dr.IsClosed)
				{
					dr.Close();
				}
			}
			catch{}
			finally{}
			//Recordset complete

			if(Math.Abs(dPrevUsedQty) > 0)
			{
				// Already-used quantity is made negative and subtracted, which adds its size to
				// dIssQty; it is then consumed from the remaining layers, oldest first.
				dPrevUsedQty = -Math.Abs(dPrevUsedQty);

				dIssQty -= dPrevUsedQty;
				if(dIssQty > 0)
				{
					for(int p = 0; p < i && dIssQty > 0; p++)
					{
						if(fifoStock[p].dQty > 0)
						{
							if(fifoStock[p].dQty > dIssQty)
							{
								fifoStock[p].dQty = fifoStock[p].dQty - dIssQty;
								dIssQty=0;
								break;
							}
							else
							{
								dIssQty -= fifoStock[p].dQty;
								fifoStock[p].dQty = 0;
							}
						}
					}
				}
			}

			//Calculate valuation at fifo
			dVal=0;

			// When issues outran all receipts, rate-only mode returns the newest receipt rate as
			// dVal over 1. Otherwise dQtyNeeded reports the shortfall as a negative quantity, with
			// dVal 0.
			if(dIssQty > 0)
			{
				if(bRateOnly)
				{
					dVal = dRate;
					dQtyNeeded = 1;
				}
				else
					dQtyNeeded = -dIssQty;

				return;
			}

			// The caller's quantity becomes the amount to cost, and dQtyNeeded restarts at 0 to
			// collect the result.
			dIssQty = Math.Abs(dQtyNeeded);
			dQtyNeeded = 0;

			// In rate-only mode with no quantity requested, every remaining layer is summed,
			// giving the average rate of the stock on hand.
			if(bRateOnly && dIssQty == 0)
			{
				for(int p = 0; p < i; p++)
				{
					if(fifoStock[p].dQty > 0)
					{
						dQtyNeeded+=fifoStock[p].dQty;
						dVal += fifoStock[p].dQty * fifoStock[p].dRate;
					}
				}
			}
			else
			{	
				// Otherwise all remaining layers are summed, except in rate-only mode, where
				// layers are taken oldest first and the last is trimmed to the request. For
				// example, 4 at 10 and 6 at 12 with a request of 5 give dQtyNeeded 5 and dVal 52,
				// a rate of 10.4.
				int p = 0;
				for(; p < i && (!bRateOnly || dIssQty > 0); p++)
				{	
					if(fifoStock[p].dQty > 0)
					{
						if(bRateOnly && dIssQty > 0)
						{
							if(fifoStock[p].dQty > dIssQty)fifoStock[p].dQty = dIssQty;
							
							dIssQty -= fifoStock[p].dQty;
						}
						dQtyNeeded+=fifoStock[p].dQty;
						dVal += fifoStock[p].dQty * fifoStock[p].dRate;
					}
				}
			}
		}

        /// <summary>
        /// One FIFO layer: dQty is what remains of a receipt after issues, and dRate is its unit
        /// value, fixed when the receipt was read.
        /// </summary>
        private class FifoRec
		{
            public decimal dQty;
            public decimal dRate;
		}
		#endregion
		
	}
}
