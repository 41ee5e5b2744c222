using System.Collections.Generic;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// One purchase document of the web data export/import with its lines: GenerateExportJSON
    /// writes a list of them as the purchase JSON, SetPurDate posts each as a purchase voucher.
    /// </summary>
    public class MainPurchaseData
    {
        public string PurchaseID { get; set; }
        public string Date { get; set; }
        public string PONo { get; set; }
        public string PODate { get; set; }
        public string BillNo { get; set; }
        public string PlaceofSupply { get; set; }
        public string GSTIN { get; set; }
        public string IsIGST { get; set; }
        public List<PurItems> Items { get; set; }
    }
}
