/*
 * Bundles two lists, one of SalesData and one of PurchaseData, from DradeVel.DataStructs.
 */
using System.Collections.Generic;
using System.Web;

namespace DradeVel.IXVEBEX
{
    public class SalesPurchaseData
    {
        public List<DradeVel.DataStructs.SalesData> _lstSalesData { get; set; }
        public List<DradeVel.DataStructs.PurchaseData> _lstPurchaseData { get; set; }
    }
}
