/*
 * Declares loading of stock details and of stock-reconciliation details for a voucher, filtered by
 * query strings, batch/bin type, user and company, with errors reported through ref error number
 * and message arguments.
 */
using Focus.CoreTransaction.DataStructs;
using System.Collections.Generic;
using Focus.Common.DataStructs;

namespace Focus.CoreTransaction.BL
{
    public interface IStockReconciliation
    {
        /// <summary>
        /// bShowBothSheetAndFocusItems defaults to false; arrProdDet is ref, so product details can
        /// come back beside the returned array.
        /// </summary>
        StockDetails[] GetStockDetails(string strFilterQuery, string strProdFilter, ref StockDetails[] arrProdDet, int iCompId,
                                    int iUserId, BatchBinType BBType, bool bIsProduct, List<string> lstSheetProducts, bool bIsWarehouse, List<string> lstSheetWarehouses,ref int iErrorNo, ref string strErrorMsg, bool bShowBothSheetAndFocusItems = false);

        StockReconciliationDetails[] GetStockReconciliationDet_Voucher(int iVoucherType, int iHeaderId, string strFilterQuery, int iCompId,
                                                        BatchBinType BBType, int iUserId, ref int iErrorNo, ref string strErrorMsg);
    }
}
