using System;
using System.Collections.Generic;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// The invoice a credit/debit note adjusts (sWhere selects it by voucher type and number),
        /// read as BLGSTR1.GetAdjustedInvoiceData reads it (business type from the account when
        /// iBTFrom is 1, from the header when 0); for an export section (bExport) its export type
        /// ex_tp is named twice: InvType as the GSTR-1 queries name it (0 or none WPAY, 1 WOPAY,
        /// 2 SEZ supplies with payment, 3 SEZ supplies without payment, 4 Deemed Exp) and
        /// ExcelExportType the note's supply type in the GSTR-1 Excel (EXPWP, EXPWOP, or the SEZ /
        /// deemed export type itself). No rows when the query fails (the reason in strError).
        /// </summary>
        public List<AdjustedInvoiceData> GetCNDNAdjustedInvoiceData(int iBTFrom, bool bExport, int iVoucherType, string sWhere, ref string strError, int iCompId)
        {
            List<AdjustedInvoiceData> lstData = new BLGSTR1().GetAdjustedInvoiceData(iCompId, iBTFrom, bExport, iVoucherType, sWhere, ref strError);
            if (lstData == null)
            {
                return new List<AdjustedInvoiceData>();
            }
            if (bExport)
            {
                foreach (AdjustedInvoiceData objData in lstData)
                {
                    objData.InvType = GetExportInvType(objData.ExportType);
                    objData.ExcelExportType = objData.ExportType == 0 ? "EXPWP" : objData.ExportType == 1 ? "EXPWOP" : objData.InvType;
                }
            }
            return lstData;
        }

        private static string GetExportInvType(int iExportType)
        {
            switch (iExportType)
            {
                case 1: return "WOPAY";
                case 2: return "SEZ supplies with payment";
                case 3: return "SEZ supplies without payment";
                case 0: return "WPAY";
                case 4: return "Deemed Exp";
                default: return string.Empty;
            }
        }
    }
}
