/*
 * Reads the production orders due within a date range for one company and turns each row into a
 * calendar entry object. The method gets the company's database, formats the range and the
 * company's table suffix into a SQL text query, reads the results with a data reader and copies
 * each row into a new entry by column alias. The SQL turns type, status, outsourcing and rollback
 * codes into text labels, and each entry also keeps the numeric status. Any failure inside the try
 * block yields null, and the reader is always released.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;

namespace DravaTra.BL
{
    public class MRPProduction
    {
            /// <summary>
            /// To get list of production calendar orders.
            /// </summary>
            public  List<DataStructs.ProdOrderCalOrders> ProductionCalendarOrders(int iStartDate, int iEndDate, int iCompanyId)
            {
                Database database;
                IDataReader IDataReader = null;
                DbCommand dbCommand = null;
                // The database is fetched before the try block, so an exception from GetDatabase
                // reaches the caller instead of turning into a null result.
                database = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);   

                string strReqBody = string.Empty;
                try
                {
                    List<DataStructs.ProdOrderCalOrders> obj_ProdOrderCalOrders = new List<DataStructs.ProdOrderCalOrders>();
        
                    // Both ends of the due-date range are inclusive, since the filter uses
                    // BETWEEN; {2} is the company-specific table suffix, so each company reads its
                    // own order tables.
                    strReqBody = string.Format(@"select header.iProdOrderId,sProdOrderNo,Product.sName ProductName,Product.sCode ProductCode,Product.iMasterId ProductId,ISNULL(sRefOrderNo,0) sRefOrderNo,iOrderStatus,
	                                    case when isnull(iType,0)=0 then 'Production Order' when isnull(iType,0)=1 then 'Assembly' when isnull(iType,0)=2 then 'Engineering' 
	                                    when isnull(iType,0)=3 then 'Universal' when isnull(iType,0)=4 then ' Plant Maintenance' else '' end [Type] ,
	                                    CONVERT(VARCHAR(8),dbo.IntToDate(iDueDate),1) iDueDate, CONVERT(VARCHAR(8),dbo.IntToDate(iStartDate),1) iStartDate,
	                                    '04:00:00' iEndTime,'06:00:00' iStartTime,
	                                    CONVERT(VARCHAR(8),dbo.IntToDate(iEndDate), 1) iEndDate,
	                                    case when isnull( bCancelled,0)=0 then  case when  isnull(iOrderStatus,0) in (0,1) then 'Not Released Order' when  isnull(iOrderStatus,0)=2 then 'Released order' when  isnull(iOrderStatus,0)=3 then 'Work In Progress' when isnull(iOrderStatus,0)=4 then 'Finished' else 'Closed' end 
	                                    else 'Cancelled' end OrderStatus ,ISNULL(bCancelled,0) bCancelled, case when bOutSource=1 then 'Out Sourced' else 'In House' end OutSourced ,case when  bRollBack=1 then 'Roll Backed order' else '' end RollBackStatus from tMrp_ProdOrder{2} header  
	                                    inner join tMrp_ProdOrderBody{2} Body on header.iProdOrderId=Body.iProdOrderId 
                                        inner join vmCore_Product  Product on  Body.iItem=Product.iMasterId And Product.iTreeId = 0
                                        where header.iDueDate between {0} and {1}
                                        --where iStartDate={0}", iStartDate, iEndDate, FConvert.GetSuffix(iCompanyId));       
                    
                    // The query joins the header to its body rows, so an order yields one entry
                    // per body row whose item is a product with iTreeId 0, and an order with no
                    // such body rows yields none.
                    dbCommand = database.GetSqlStringCommand(strReqBody);
                    dbCommand.CommandType = CommandType.Text;

                    // Rows are mapped by column alias, so each alias in the query must match the
                    // name read below.
                    IDataReader = database.ExecuteReader(dbCommand);
                    while (IDataReader.Read())
                    {
                        DataStructs.ProdOrderCalOrders obj_ProdOrder = new DataStructs.ProdOrderCalOrders();
                        obj_ProdOrder.iProdOrderId = Convert.ToInt64(IDataReader["iProdOrderId"]);
                        obj_ProdOrder.sProdOrderNo = Convert.ToString(IDataReader["sProdOrderNo"]);
                        // The query replaces a null reference number with 0, so this field holds
                        // that value rather than an empty string.
                        obj_ProdOrder.sRefOrderNo = Convert.ToString(IDataReader["sRefOrderNo"]);

                        obj_ProdOrder.sProductName = Convert.ToString(IDataReader["ProductName"]);
                        obj_ProdOrder.sProductCode = Convert.ToString(IDataReader["ProductCode"]);
                        obj_ProdOrder.iProductId = Convert.ToInt32(IDataReader["ProductId"]);                      
                        // The label comes from iType in the query: a null or 0 gives 'Production
                        // Order', 2 gives 'Engineering', and an unlisted value such as 7 gives an
                        // empty string.
                        obj_ProdOrder.sType = Convert.ToString(IDataReader["Type"]);
                        obj_ProdOrder.iOrderStatus = Convert.ToInt32(IDataReader["iOrderStatus"]);

                        // Trimming removes any padding the database leaves around the formatted
                        // date and time text.
                        obj_ProdOrder.sStartDate = Convert.ToString(IDataReader["iStartDate"]).Trim();
                        obj_ProdOrder.sEndDate = Convert.ToString(IDataReader["iEndDate"]).Trim();
                        // The query returns fixed time strings, so every entry gets 06:00:00 as
                        // its start time and 04:00:00 as its end time, whatever the order.
                        obj_ProdOrder.sStratTime = Convert.ToString(IDataReader["iStartTime"]).Trim();
                        obj_ProdOrder.sEndTime = Convert.ToString(IDataReader["iEndTime"]).Trim();

                        // CONVERT style 1 gives the due date as mm/dd/yy text, eight characters
                        // long, and unlike the other dates it is not trimmed.
                        obj_ProdOrder.sDueDate = Convert.ToString(IDataReader["iDueDate"]);
                        // A cancelled order reads 'Cancelled' whatever its status; otherwise
                        // status 0 or 1 gives 'Not Released Order', 2 'Released order', 3 'Work In
                        // Progress', 4 'Finished', and any other value such as 5 gives 'Closed'.
                        obj_ProdOrder.sOrderStatus = Convert.ToString(IDataReader["OrderStatus"]);
                        // ISNULL in the query makes this value never null, so Convert.ToBoolean
                        // receives 0 or 1.
                        obj_ProdOrder.bCancelled = Convert.ToBoolean(IDataReader["bCancelled"]);
                        // Any bOutSource value other than 1, including null, gives 'In House';
                        // RollBackStatus is empty unless bRollBack is 1.
                        obj_ProdOrder.sOutSourced = Convert.ToString(IDataReader["OutSourced"]);
                        obj_ProdOrder.sRollBackStatus = Convert.ToString(IDataReader["RollBackStatus"]);

                       
                        obj_ProdOrderCalOrders.Add(obj_ProdOrder);
                    }

                    // A range with no matching orders returns an empty list, which callers can
                    // tell apart from the null returned on failure.
                    return obj_ProdOrderCalOrders;


                }
                catch (Exception)
                {
                    // Any failure, whether in the connection, the query or the row mapping, yields
                    // null rather than an empty list, so callers must check for null.
                    return null;
                }
                finally
                {
                    // The reader is null here when the failure happened before ExecuteReader ran,
                    // so this check keeps Dispose from being called on null.
                    if (IDataReader != null)
                        IDataReader.Dispose();
                }

            }
        
    }

}
