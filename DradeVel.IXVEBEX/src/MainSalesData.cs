using System.Collections.Generic;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// One sales invoice of the web data export/import with its lines: GenerateExportJSON writes a
    /// list of them as the sales JSON, SetSalDate posts each as a sales voucher.
    /// </summary>
    public class MainSalesData
    {
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public decimal InvValue { get; set; }
        public string PlaceofSupply { get; set; }
        public string GSTIN { get; set; }
        public string IsIGST { get; set; }
        public List<Items> Items { get; set; }
    }
}
