/*
 * Loads pre-production planning data for a product: its MRP settings as one record, its bill of
 * materials exploded into components per lot, and the reorder and routing details for each
 * component. GetExplodedPreProductionPlanningProduct drives the main path: it gets exploded rows
 * from MRPProcess, reads stock through MRPGlobal.GetClearStock, and calls
 * GetPreProductionReplishmentDetails once per component to copy its reorder values, lead time and
 * fallback routing. Each method opens its own company database from iCompanyId, builds SQL over
 * fMRP_product for the given warehouse, and closes its reader before returning, so no state is
 * shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using DravaTra.DataStructs;
using Focus.Common.DataStructs;
using System.Data;
using Focus.DatabaseFactory;
namespace DravaTra.BL
{
    public class PreProduction
    {
        /// <summary>
        /// get Pre Production planning product details
        /// </summary>
        public PreProductionPlanningDetails[] GetPreProductionPlanningProductDetails(int iProductId, int iWareHouseId, int iCompanyId)
        {
            // The company id chooses the database that every query and stock lookup below runs
            // against.
            Database dbReader = DatabaseWrapper.GetDatabase(iCompanyId);
            IDataReader dbReaderResult = null;
            string Cmd;
            List<PreProductionPlanningDetails> list = new List<PreProductionPlanningDetails>();
             // Quantity and AvailableStock come back as the literal 0; AvailableStock is filled
             // from the stock lookup after the reader is closed.
             Cmd = string.Format(@"select ParentId,iMasterId iProductId,szName ProductName,szCode ProductCode,ProductionType,LeadTime,0 Quantity,0 AvailableStock,VariantID,ReorderPolicy,SafetyStock
                                    ,ReorderCycle,MaxOrderQty,MinOrderQty,ReordePoint,MaxInventory,ReorderQty
                                    from fMRP_product({1}) where iMasterId = {0}
                                    ", iProductId, iWareHouseId);
            DbCommand dbCmd = dbReader.GetSqlStringCommand(Cmd);
            // A CommandTimeout of 0 makes ADO.NET wait with no time limit, so a slow fMRP_product
            // call blocks rather than failing.
            dbCmd.CommandTimeout = 0;

            dbReaderResult = dbReader.ExecuteReader(dbCmd);
            while (dbReaderResult.Read())
            {
                PreProductionPlanningDetails PreProduction = new PreProductionPlanningDetails();
                // Only ParentId is checked for DBNull and mapped to 0; a NULL in any other column
                // makes Convert.ToInt32 throw.
                PreProduction.iParentId = dbReaderResult["ParentId"] == DBNull.Value ? 0 : Convert.ToInt32(dbReaderResult["ParentId"]);
                // A top-level product record has no child link, so iChildId is 0 and Quantity
                // starts at 0 for planning.
                PreProduction.iChildId = 0;
                PreProduction.iProductId = Convert.ToInt32(dbReaderResult["iProductId"]);
                PreProduction.LeadTime = Convert.ToInt32(dbReaderResult["LeadTime"]);
                PreProduction.ProductionType = Convert.ToString(dbReaderResult["ProductionType"]);
                PreProduction.ProductCode = Convert.ToString(dbReaderResult["ProductCode"]);
                PreProduction.iVarientId = Convert.ToInt32(dbReaderResult["VariantID"]);
                PreProduction.ProductName = dbReaderResult["ProductName"].ToString();
                PreProduction.ActualQuantity = Convert.ToDecimal(dbReaderResult["Quantity"]);
                PreProduction.Quantity = 0;
                PreProduction.AvailableStock = Convert.ToDecimal(dbReaderResult["AvailableStock"]);
                PreProduction.ReorderPolicy = Convert.ToInt32(dbReaderResult["ReorderPolicy"]);
                PreProduction.SafetyStock = Convert.ToInt32(dbReaderResult["SafetyStock"]);
                PreProduction.ReorderCycle = Convert.ToInt32(dbReaderResult["ReorderCycle"]);
                PreProduction.MaxOrderQty = Convert.ToInt32(dbReaderResult["MaxOrderQty"]);
                PreProduction.MinOrderQty = Convert.ToInt32(dbReaderResult["MinOrderQty"]);
                PreProduction.ReordePoint = Convert.ToInt32(dbReaderResult["ReordePoint"]);
                PreProduction.MaxInventory = Convert.ToInt32(dbReaderResult["MaxInventory"]);
                PreProduction.ReorderQty = Convert.ToInt32(dbReaderResult["ReorderQty"]);
                list.Add(PreProduction);
            }
            // The reader is closed before the stock lookups, so the connection is free when
            // GetClearStock runs.
            dbReaderResult.Close();

            if (list != null && list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    MRPGlobal objMGlobal = new MRPGlobal();
                    // Stock is read as of today's date in MRPGlobal.m_objCalType, unlike the
                    // exploded path, which reads it at the due date.
                    list[i].AvailableStock = objMGlobal.GetClearStock(list[0].iProductId, 0, iWareHouseId, new Date().GetToday(MRPGlobal.m_objCalType).Value, iCompanyId, 0);

                }
            }
            return list.ToArray();
        }
        /// <summary>
        /// Get Exploded MRP for Pre Production
        /// </summary>
        public PreProductionPlanningDetailsAndStocks[] GetExplodedPreProductionPlanningProduct(int iProductId, int iVariantId, decimal[] dQty, int iWareHouseId, DateTime dtDueDate, int iLots, int iCompanyId)
        {
            Database dbReader = DatabaseWrapper.GetDatabase(iCompanyId);
            List<PreProductionPlanningDetailsAndStocks> Data = new List<PreProductionPlanningDetailsAndStocks>();
            List<AvailableStockDetails> lstAvailableStock = new List<AvailableStockDetails>();

            MRPProcess obj = new MRPProcess();
            // iModulesImplemented is read for the company's current year id; bit 65536 decides
            // whether the lots are merged.
            int modules = Convert.ToInt32(dbReader.ExecuteScalar(CommandType.Text, "select iModulesImplemented from tCore_Company_Details where iYearId = " + FConvert.GetYearId(iCompanyId)));
            bool bIsByProducts = (modules & 65536) > 0 ? true : false;
            decimal fQty = new decimal();

            // The iLots argument is always overwritten. With dQty {2, 3}, bIsByProducts gives
            // iLots 1 and one explosion of 5; otherwise iLots is 2 and explosions of 2 and 3 run
            // separately.
            if (bIsByProducts)
            {
                iLots = 1;
                for (int i = 0; i < dQty.Length; i++)
                    fQty = fQty + dQty[i];
            }
            else
                iLots = dQty.Length;
            for (int i = 0; i < iLots; i++)
            {
                List<PreProductionPlanningDetails> lstPreProduction = new List<PreProductionPlanningDetails>();
                // The same quantity is passed as both quantity arguments: the merged total fQty,
                // or this lot's own dQty[i].
                List<MRPExplodeBOM> list = obj.MRPGetBOMExplodedWithAlternative(iProductId, iVariantId, bIsByProducts?(double)fQty:(double)dQty[i], bIsByProducts?(double)fQty:(double)dQty[i], 0, false, 0, 0, 0, false, false,iCompanyId, false);
                
                for (int j = 0; j < list.Count; j++)
                {
                    PreProductionPlanningDetails PreProduction = new PreProductionPlanningDetails();
                    PreProduction.iParentId = list[j].iParentID;
                    PreProduction.iChildId = list[j].iChildID;
                    PreProduction.iProductId = list[j].iProduct;
                    // Lead time starts at 0 here and is replaced from the replenishment details
                    // further down.
                    PreProduction.LeadTime = 0;
                    PreProduction.ProductionType = list[j].sReplenishmentType;
                    PreProduction.ProductCode = list[j].sProductCode;
                    PreProduction.RoutingId = list[j].iRoutingId;
                    PreProduction.ProductName = list[j].sProductName;
                    PreProduction.ActualQuantity = list[j].dTotalQuantity;
                    PreProduction.Quantity = list[j].dTotalQuantity;
                    PreProduction.AvailableStock = 0;
                    PreProduction.iProductlevel = list[j].iBOMLevel;
                    PreProduction.bParentId = list[j].bIsParent;
                    PreProduction.iParentProductId = list[j].iParentProductID;
                    lstPreProduction.Add(PreProduction);
                }
                if (lstPreProduction != null && lstPreProduction.Count > 0)
                {
                    // Every LeadTime is still 0 from the mapping above when this runs, so dt is 0
                    // and stock is read as of dtDueDate itself.
                    int dt = lstPreProduction.Max(p => p.LeadTime);

                    MRPGlobal objMGlobal = new MRPGlobal();
                    for (int ct = 0; ct < lstPreProduction.Count; ct++)
                    {
                        // Index records each row's position in the exploded order for this lot.
                        lstPreProduction[ct].Index = ct;
                        // TotalAvailableStock starts equal to AvailableStock, as read at the due
                        // date plus dt days.
                        lstPreProduction[ct].AvailableStock = objMGlobal.GetClearStock(lstPreProduction[ct].iProductId, 0, iWareHouseId, Date.DateToInt(dtDueDate.AddDays(dt)), iCompanyId, 0);
                        lstPreProduction[ct].TotalAvailableStock = lstPreProduction[ct].AvailableStock;
                        // Stock per product is collected only for the first lot, so a component
                        // appearing at several BOM levels gets one entry for each row.
                        if (i == 0)
                        {
                            AvailableStockDetails stockDetails = new AvailableStockDetails();
                            stockDetails.AvaialableStock = lstPreProduction[ct].AvailableStock;
                            stockDetails.ProductId = lstPreProduction[ct].iProductId;                            
                            lstAvailableStock.Add(stockDetails);
                        }
                        PreProductionPlanningDetails preProduction = new PreProductionPlanningDetails();                       

                        // This runs one replenishment query per component row. It also reads the
                        // module flags again, so each component makes two database round trips.
                        preProduction = GetPreProductionReplishmentDetails(lstPreProduction[ct].iProductId, iWareHouseId, iCompanyId);
                        lstPreProduction[ct].ReorderPolicy = preProduction.ReorderPolicy;
                        lstPreProduction[ct].SafetyStock = preProduction.SafetyStock;
                        lstPreProduction[ct].ReorderCycle = preProduction.ReorderCycle;
                        lstPreProduction[ct].MaxOrderQty = preProduction.MaxOrderQty;
                        lstPreProduction[ct].MinOrderQty = preProduction.MinOrderQty;
                        lstPreProduction[ct].ReordePoint = preProduction.ReordePoint;
                        lstPreProduction[ct].MaxInventory = preProduction.MaxInventory;
                        lstPreProduction[ct].ReorderQty = preProduction.ReorderQty;
                        lstPreProduction[ct].LeadTime = preProduction.LeadTime;
                        // A positive routing from the BOM explosion is kept; when it is zero or
                        // negative, the routing found by the replenishment query is used instead.
                        lstPreProduction[ct].RoutingId = lstPreProduction[ct].RoutingId <= 0 ? preProduction.RoutingId : lstPreProduction[ct].RoutingId;
                    }

                }
                PreProductionPlanningDetailsAndStocks preDetails = new PreProductionPlanningDetailsAndStocks();
                // Each lot becomes one PreProductionPlanningDetailsAndStocks entry, in the same
                // order as dQty when the lots are not merged.
                preDetails.PreProductionPlanningDetails = lstPreProduction.ToList();
                Data.Add(preDetails);
            }
            // Only the first entry carries the stock summary, and later entries leave
            // AvailableStockDetails unset.
            Data[0].AvailableStockDetails = lstAvailableStock.ToArray();
            return Data.ToArray();
        }

        /// <summary>
        /// Get Pre Production Replishment Details
        /// </summary>
        public PreProductionPlanningDetails GetPreProductionReplishmentDetails(int iProductId, int iWareHouseId, int iCompanyId)
        {
            Database dbReader = DatabaseWrapper.GetDatabase(iCompanyId);
            IDataReader dbReaderResult = null;
            PreProductionPlanningDetails objPreProduction = new PreProductionPlanningDetails();
            string Query = string.Empty;
            // Both flags come from the same module bitmask: 131072 gates the routing join and
            // 65536 is bIsByProducts.
            int modules = Convert.ToInt32(dbReader.ExecuteScalar(CommandType.Text, "select iModulesImplemented from tCore_Company_Details where iYearId = " + FConvert.GetYearId(iCompanyId)));
            bool p = (modules & 131072) > 0 ? true : false;
            bool bIsByProducts = (modules & 65536) > 0 ? true : false;

            // When bIsByProducts is set or bit 131072 is clear, the query returns a constant 0
            // routing. Otherwise it joins the routing header whose iBomId matches the product's
            // VariantId.
            if (bIsByProducts || !p)
            {
                Query = string.Format(@"select ReorderPolicy,SafetyStock,ReorderCycle,MaxOrderQty,MinOrderQty,ReordePoint,MaxInventory,ReorderQty,SaftyLeadTime,0 iRoutingId from fMRP_Product({1})
                                       where iMasterId= {0}", iProductId, iWareHouseId);
            }
            else
            {
                Query = string.Format(@"select ReorderPolicy,SafetyStock,ReorderCycle,MaxOrderQty,MinOrderQty,ReordePoint,MaxInventory,ReorderQty,SaftyLeadTime,isnull(RoutingHeader.iRoutingId,0)  iRoutingId  from fMRP_Product({1})
                                       left join mMRP_RoutingHeader RoutingHeader on RoutingHeader.iBomId = VariantId where iMasterId= {0}
                                    ", iProductId, iWareHouseId);
            }
            DbCommand dbCmd = dbReader.GetSqlStringCommand(Query);
            dbCmd.CommandTimeout = 0;
            dbReaderResult = dbReader.ExecuteReader(dbCmd);
            // If no row matches, the returned object keeps its default field values. If the join
            // yields several routing rows, the fields of the last row read win.
            while (dbReaderResult.Read())
            {                
                objPreProduction.ReorderPolicy = Convert.ToInt32(dbReaderResult["ReorderPolicy"]);
                objPreProduction.SafetyStock = Convert.ToInt32(dbReaderResult["SafetyStock"]);
                objPreProduction.ReorderCycle = Convert.ToInt32(dbReaderResult["ReorderCycle"]);
                objPreProduction.MaxOrderQty = Convert.ToInt32(dbReaderResult["MaxOrderQty"]);
                objPreProduction.MinOrderQty = Convert.ToInt32(dbReaderResult["MinOrderQty"]);
                objPreProduction.ReordePoint = Convert.ToInt32(dbReaderResult["ReordePoint"]);
                objPreProduction.MaxInventory = Convert.ToInt32(dbReaderResult["MaxInventory"]);
                objPreProduction.ReorderQty = Convert.ToInt32(dbReaderResult["ReorderQty"]);
                objPreProduction.RoutingId = Convert.ToInt32(dbReaderResult["iRoutingId"]);
                // SaftyLeadTime is stored as LeadTime, which the exploded path copies onto each
                // component row.
                objPreProduction.LeadTime = Convert.ToInt32(dbReaderResult["SaftyLeadTime"]);
            }
            dbReaderResult.Close();

            return objPreProduction; ;

        }
    }
}
