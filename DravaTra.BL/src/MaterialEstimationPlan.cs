/*
 * Expands consolidated BOM entries into exploded lines, and resolves imported BOM and product
 * codes to internal ids. GetMaterialEstimationPlan calls MRPGetBOMExplodedWithAlternative once per
 * entry and joins the results in input order. GetEstimationPlanImportDataIds runs one
 * parameterised lookup per import row and fills in that row's variant and product ids in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DravaTra.DataStructs;
using Focus.DatabaseFactory;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace DravaTra.BL
{
    public class MaterialEstimationPlan
    {
        /// <summary>
        /// This function returns the exploded BOM lines, with alternatives, 
        /// for every consolidated BOM entry
        /// </summary>
        /// <returns> A list of exploded BOM lines for all entries </returns>
        public List<MRPExplodeBOM> GetMaterialEstimationPlan(List<BomConsolidated> lstBomConsolidated, bool bMRP1,int iCompanyId)
        {
            List<MRPExplodeBOM> lstMRPExplodeBOMMaster = new List<MRPExplodeBOM>();
            MRPProcess objMRPProcess = new MRPProcess();
            MRPGlobal objMRPGlobal = new MRPGlobal();
            for(int i=0;i<lstBomConsolidated.Count;i++)
            {
                // The entry's iQuantity is passed for both quantity arguments, and the remaining
                // flags and zeros are the same for every entry.
                List<MRPExplodeBOM> lstMRPExplodeBOM = objMRPProcess.MRPGetBOMExplodedWithAlternative(lstBomConsolidated[i].iProductId, lstBomConsolidated[i].iVariantId, 
                                                                    lstBomConsolidated[i].iQuantity, lstBomConsolidated[i].iQuantity, 0, false, 0,0, 0, false, false, iCompanyId,false);
                lstMRPExplodeBOMMaster.AddRange(lstMRPExplodeBOM);
                
            }
            return lstMRPExplodeBOMMaster;
        }

        /// <summary>
        /// Fills ids into the passed rows in place and returns them through ToList. Any exception
        /// returns null, though rows filled before the failure keep their ids.
        /// </summary>
        public List<MaterialEstimationPlanImportData> GetEstimationPlanImportDataIds(List<MaterialEstimationPlanImportData> lstMaterialEstimationPlanImportData, int iCompanyId)
        {
            Database dbase = DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                for (int i = 0; i < lstMaterialEstimationPlanImportData.Count; i++)
                {
                    // Matches only a variant named 'Default', a variant and product whose iStatus
                    // is not 5, a product type of 3 or 4, and a BOM line that is the main output
                    // rather than an input.
                    string strQryFetchEmpId = @"select mMRP_BomVariantHeader.iVariantId,mCore_Product.iMasterId from mMRP_BomHeader   inner join mMRP_BomVariantHeader 
                    on mMRP_BomHeader.iBomId = mMRP_BomVariantHeader.iBomId 
                    inner join mMRP_BOMBody on mMRP_BOMBody.iVariantId=mMRP_BomVariantHeader.iVariantId
                    inner join mCore_Product on mCore_Product.iMasterId=mMRP_BOMBody.iProductId and bInput=0 and bMainOutPut=1
                    and mMRP_BomVariantHeader.iStatus<>5 and mCore_Product.iStatus<>5 and iProductType in (3,4) 
                    and  mMRP_BomVariantHeader.sName = 'Default'
                     and mMRP_BomHeader.sCode =@sBOMCode and mCore_Product.sCode=@sProductCode ";

                    DbCommand sqlCmd = dbase.GetSqlStringCommand(strQryFetchEmpId);
                    // Null codes are sent as empty strings.
                    dbase.AddInParameter(sqlCmd, "@sBOMCode", DbType.String, lstMaterialEstimationPlanImportData[i].sBOMCode ?? string.Empty);
                    dbase.AddInParameter(sqlCmd, "@sProductCode", DbType.String, lstMaterialEstimationPlanImportData[i].sProductCode ?? string.Empty);

                    IDataReader idrFetchEmpId = dbase.ExecuteReader(sqlCmd);

                    // Only the first match is used. With no match, iVarient and iProduct keep
                    // their earlier values.
                    if (idrFetchEmpId.Read())
                    {

                        lstMaterialEstimationPlanImportData[i].iVarient = Convert.ToInt32(idrFetchEmpId["iVariantId"]);
                        lstMaterialEstimationPlanImportData[i].iProduct = Convert.ToInt32(idrFetchEmpId["iMasterId"]);
                    }



                    idrFetchEmpId.Close();

                }



            }
            catch (Exception )
            {
                return null;
            }




            return lstMaterialEstimationPlanImportData.ToList();

        }
    }
}
