using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.Masters.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// The GSTR-2 "data not available in accounts" lines' masters (015's wndDataNotAvailableInAccts):
    /// the vendors and products a line's GSTIN or HSN/SAC code matches, and the account or product
    /// master created for a line that matches none.
    /// </summary>
    public partial class BLGSTR2
    {
        /// <summary>
        /// The account masters of the GSTIN: id, name and business type (B2B, B2C, EXP, IMP as the
        /// returns queries name BusinessTypes 0–3). No rows when there is none or the query fails
        /// (the reason in strError).
        /// </summary>
        public List<GSTR2DNAVendorDetails> GetVendorData(int iCompId, string sGSTIN, ref string strError)
        {
            List<GSTR2DNAVendorDetails> lstVendors = new List<GSTR2DNAVendorDetails>();
            try
            {
                string sQry = "SELECT iMasterId iVendorId, sName sMasterName, CASE WHEN (ISNULL(BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END sBusinessType"
                    + " FROM vmCore_Account WHERE GSTIN = @GSTIN AND ISNULL(iTreeId, 0) = 0";
                DataSet ds = new BL_Registry().GetData(sQry, ref strError, iCompId, "@GSTIN", sGSTIN ?? string.Empty);
                if (ds != null && ds.Tables.Count > 0)
                {
                    lstVendors = objBLGen.ConvertToList<GSTR2DNAVendorDetails>(ds.Tables[0]);
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR2] GetVendorData : " + ex.Message);
            }
            return lstVendors;
        }

        /// <summary>
        /// The product masters of the HSN/SAC code (the whole code, as BLEInvoice.GetProductByHSN
        /// matches it): id and name. No rows when there is none or the query fails.
        /// </summary>
        public List<GSTR2DNAProductDetails> GetProductData(int iCompId, string sHSNSAC, ref string strError)
        {
            List<GSTR2DNAProductDetails> lstProducts = new List<GSTR2DNAProductDetails>();
            try
            {
                string sQry = "SELECT iMasterId iProductId, sName sMasterName FROM vmCore_Product WHERE HSNSAC = @HSNSAC AND ISNULL(iTreeId, 0) = 0";
                DataSet ds = new BL_Registry().GetData(sQry, ref strError, iCompId, "@HSNSAC", sHSNSAC ?? string.Empty);
                if (ds != null && ds.Tables.Count > 0)
                {
                    lstProducts = objBLGen.ConvertToList<GSTR2DNAProductDetails>(ds.Tables[0]);
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR2] GetProductData : " + ex.Message);
            }
            return lstProducts;
        }

        /// <summary>
        /// Creates a vendor account (the account master, type 1 as BLPreferences.InvoiceNoAndReturnChecks reads it) named
        /// sName, its code the name, with the line's business type (B2B/B2C/EXP/IMP stored as
        /// BusinessTypes 0–3); when the name is the line's GSTIN (the window passes it when the line
        /// has no vendor name) it is also the account's GSTIN. Saved through the masters service;
        /// the new id, 0 when it was not created (the reason in strError).
        /// </summary>
        public int CreateAccountMasterUsingGSTIN(string sName, string sBusinessType, ref string strError)
        {
            try
            {
                MasterAPI objMaster = NewMaster(1, sName);
                objMaster.AccountType = AccountType.Vendor;
                int iBusinessType = Array.IndexOf(new string[] { "B2B", "B2C", "EXP", "IMP" }, sBusinessType ?? string.Empty);
                objMaster.HeaderData.MAPIDataRow.AddField("BusinessTypes", iBusinessType < 0 ? 0 : iBusinessType);
                if (new BussinessEntities().IsValidGSTIN(sName))
                {
                    objMaster.HeaderData.MAPIDataRow.AddField("GSTIN", sName.ToUpper());
                }
                return SaveNewMaster(objMaster, "CreateAccountMasterUsingGSTIN", ref strError);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR2] CreateAccountMasterUsingGSTIN : " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Creates a product (the item master, type 2) named sName, its code the name and, the name
        /// being the line's product or else its HSN/SAC code, that code as its HSNSAC when the line
        /// gave only the code (a name of digits). Saved through the masters service; the new id, 0
        /// when it was not created (the reason in strError).
        /// </summary>
        public int CreateProductMasterUsingHSNSAC(string sName, ref string strError)
        {
            try
            {
                MasterAPI objMaster = NewMaster(2, sName);
                if (!string.IsNullOrEmpty(sName) && sName.Trim().Length > 0 && Array.TrueForAll(sName.Trim().ToCharArray(), char.IsDigit))
                {
                    objMaster.HeaderData.MAPIDataRow.AddField("HSNSAC", sName.Trim());
                }
                return SaveNewMaster(objMaster, "CreateProductMasterUsingHSNSAC", ref strError);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR2] CreateProductMasterUsingHSNSAC : " + ex.Message);
                return 0;
            }
        }

        private MasterAPI NewMaster(int iMasterTypeId, string sName)
        {
            return new MasterAPI()
            {
                MasterTypeId = iMasterTypeId,
                CompanyId = Convert.ToInt32(Application.Current.Properties["CompId"]),
                LanguageId = 0,
                UserId = 1,
                Name = sName,
                Code = sName,
                IsGroup = false,
                HeaderData = new MAPIHeaderData() { MAPIDataRow = new MAPIDataRow() }
            };
        }

        private int SaveNewMaster(MasterAPI objMaster, string sCaller, ref string strError)
        {
            string sError = string.Empty;
            Output oData = Connection.CallServeRequest(ServiceType.GeneralRequest, MastersMethods.SaveMaster, objMaster, sError);
            int iNewId = oData == null ? 0 : Convert.ToInt32(oData.ReturnData);
            if (iNewId <= 0)
            {
                strError = oData == null || string.IsNullOrEmpty(oData.Message) ? "'" + objMaster.Name + "' creation failed." : oData.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR2] " + sCaller + " : " + strError);
                return 0;
            }
            return iNewId;
        }
    }
}
