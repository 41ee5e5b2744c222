using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// The e-way bill fields a transaction type above Regular needs on the voucher type, as
        /// the e-way bill checks read them after this one (016's ClsTriggersW.EWayBillValidation, 015's e-way bill
        /// entry): Bill To-Ship To (2) the ship-to state, city and PIN, Bill From-Ship From (3)
        /// the dispatch-from ones, the combination (4) both; a sales credit note (section
        /// CN-Sales) swaps 2 and 3. Each needed field that the voucher type's GST mapping lacks,
        /// or maps to a header field the voucher does not have, gives a line; empty when all are
        /// there. The callers also pass the account (book), sub-ledger and export type: no
        /// caller, name or piece says what the check reads of them, so they are not read.
        /// </summary>
        public string TransTypeFieldsCheck(int iCompanyId, int iTransType, int iVoucherType, int iBook, int iSubLedger, int iExportType)
        {
            string sMsg = string.Empty;
            try
            {
                if (iTransType < 2 || iTransType > 4)
                {
                    return sMsg;
                }
                string strError = string.Empty;
                DataSet ds = objBLReg.GetData("select sSectionName from cGST_Sections_" + GetiYearID.iYearID + " where iVoucherType = @iVoucherType", ref strError, iCompanyId, "@iVoucherType", iVoucherType);
                bool bCNSales = ds != null && ds.Tables[0].AsEnumerable().Any(r => Convert.ToString(r["sSectionName"]) == "CN-Sales");
                bool bShipTo = iTransType == 4 || iTransType == (bCNSales ? 3 : 2);
                bool bDispatchFrom = iTransType == 4 || iTransType == (bCNSales ? 2 : 3);
                string sType = new[] { "", "Regular", "Bill To-Ship To", "Bill From-Ship From", "Combination of 2 and 3" }[iTransType];
                List<GSTFieldsMapping> lstMapping = GetVoucherMappingDatabyVtBt(iCompanyId, iVoucherType, "", ref strError) ?? new List<GSTFieldsMapping>();
                foreach (IDNameTag fld in GetEWaybillTransactionTypeFields().Where(x => x.Tag.StartsWith("ShipTo") ? bShipTo : bDispatchFrom))
                {
                    GSTFieldsMapping map = lstMapping.FirstOrDefault(x => x.sParameterName == fld.Tag && !string.IsNullOrEmpty(x.sColumn));
                    if (map == null || !objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, map.sColumn, 1, ref strError))
                    {
                        sMsg += " " + fld.Name + " field is not created/mapped for Transaction Type " + sType + "." + Environment.NewLine;
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] TransTypeFieldsCheck : " + ex.Message);
                sMsg = ex.Message;
            }
            return sMsg;
        }
    }
}
