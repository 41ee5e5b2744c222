using System;
using System.Collections.Generic;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;

namespace Focus.Masters.Web
{
    /// <summary>
    /// The core-transaction codes of 010's stock reconciliation (wndStockReconciliation), handed
    /// to 008's StockReconciliation for the session's company.
    /// </summary>
    public partial class MasterServices
    {
        /// <summary>
        /// The parameters follow the code in the order the screen sends them; an error comes back
        /// as the Message, Status true when there is none. Other codes go on to the bank reconciliation's.
        /// </summary>
        private static Param ServeStockReconciliation(Object[] arrParams, Common.DataStructs.Session objSession)
        {
            int iCompanyId = objSession.CompanyId;
            int iErrorNo = 0;
            string strErrorMsg = string.Empty;
            StockReconciliation objReconciliation = new StockReconciliation();
            object objResult;
            switch ((CoreTransactionsMethods)arrParams[0])
            {
                // a page of the stock by batch/bin (filter, product filter, the stock rows, user,
                // batch/bin, page, paged, zero stock shown, date filter, all selected for export)
                case CoreTransactionsMethods.GetStockDetailsBetween:
                case CoreTransactionsMethods.GetPhysicalStockDetailsForExport:
                    StockDetails[] arrPageStock = (StockDetails[])arrParams[3];
                    StockReconciliationDetails[] arrPage = objReconciliation.GetStockDetailsWithPaging((string)arrParams[1], (string)arrParams[2], ref arrPageStock, iCompanyId,
                        Convert.ToInt32(arrParams[4]), (BatchBinType)arrParams[5], Convert.ToInt32(arrParams[6]), ref iErrorNo, ref strErrorMsg, Convert.ToBoolean(arrParams[7]),
                        Convert.ToBoolean(arrParams[8]), (string)arrParams[9], Convert.ToBoolean(arrParams[10]));
                    objResult = arrPage == null ? null : arrPage.ToList();
                    break;

                // the company's stock, or the stock of the products and tags of an imported sheet
                // (filter, product filter, the sheet's rows, user, batch/bin, by name, the sheet's
                // products, tags by name, the sheet's tags): the stock and the sheet's rows back
                case CoreTransactionsMethods.LoadCompanyStock:
                case CoreTransactionsMethods.GetStockDifferenceUsingFile:
                    StockDetails[] arrSheet = (StockDetails[])arrParams[3];
                    StockDetails[] arrStock = objReconciliation.GetStockDetails((string)arrParams[1], (string)arrParams[2], ref arrSheet, iCompanyId, Convert.ToInt32(arrParams[4]),
                        (BatchBinType)arrParams[5], Convert.ToBoolean(arrParams[6]), (List<string>)arrParams[7], Convert.ToBoolean(arrParams[8]), (List<string>)arrParams[9],
                        ref iErrorNo, ref strErrorMsg);
                    objResult = arrStock == null ? null : new List<StockDetails[]> { arrStock, arrSheet };
                    break;

                // the stock against a counted voucher (voucher type, document, filter, batch/bin, user)
                case CoreTransactionsMethods.GetStockDifferenceUsingFocusVoucher:
                    objResult = objReconciliation.GetStockReconciliationDet_Voucher(Convert.ToInt32(arrParams[1]), Convert.ToInt32(arrParams[2]), (string)arrParams[3], iCompanyId,
                        (BatchBinType)arrParams[4], Convert.ToInt32(arrParams[5]), ref iErrorNo, ref strErrorMsg);
                    break;

                // the same a page at a time (voucher type, document, filter, page, batch/bin, user)
                case CoreTransactionsMethods.CalculateStockDiffByFocusPaged:
                    objResult = objReconciliation.GetStockReconciliationDet_VoucherWithPaging(Convert.ToInt32(arrParams[1]), Convert.ToInt32(arrParams[2]), (string)arrParams[3],
                        Convert.ToInt32(arrParams[4]), iCompanyId, (BatchBinType)arrParams[5], Convert.ToInt32(arrParams[6]), ref iErrorNo, ref strErrorMsg);
                    break;

                // the bin-wise stock take (filter)
                case CoreTransactionsMethods.StockDifferenceByBins:
                    objResult = objReconciliation.GetStockReconciliationDet_BinStockTake((string)arrParams[1], iCompanyId, ref iErrorNo, ref strErrorMsg);
                    break;

                // the differences, or the physical stock, posted (rows, posting details): 1 when posted
                case CoreTransactionsMethods.PostReconcileStock:
                case CoreTransactionsMethods.PostPhysicalStock:
                    objResult = objReconciliation.PostStockReconciliation((StockReconciliationDetails[])arrParams[1], (StockPostDetails)arrParams[2], iCompanyId, ref iErrorNo, ref strErrorMsg);
                    break;

                // a product's base units per unit (product, unit)
                case CoreTransactionsMethods.GetFQuantity:
                    objResult = objReconciliation.GetUnitConversionValue(Convert.ToInt32(arrParams[1]), Convert.ToInt32(arrParams[2]), ref strErrorMsg, iCompanyId);
                    break;

                default:
                    return ServeBankReconciliation(arrParams, objSession);
            }
            return Compression.Convert(new Output { ReturnData = objResult, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });
        }
    }
}
