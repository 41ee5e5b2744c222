using System.Configuration;

namespace Focus.GSTN.API
{
    /// <summary>
    /// Where the program's GST access point (the ASP that speaks to the GST network, the e-invoice
    /// and the e-way bill portals) is reached, and the identity the program shows it. The server
    /// comes from the setting GSTNServer (appSettings) and is this machine when it is not set;
    /// the client ids and secrets come from the settings of the same names.
    /// </summary>
    public static class GSTNConstants
    {
        private static string Setting(string sKey, string sDefault)
        {
            string sValue = ConfigurationManager.AppSettings[sKey];
            return string.IsNullOrEmpty(sValue) ? sDefault : sValue;
        }

        /// <summary>The access point's address: http://127.0.0.1:8160 unless GSTNServer says otherwise.</summary>
        public static string Server
        {
            get { return Setting("GSTNServer", "http://127.0.0.1:8160").TrimEnd('/'); }
        }

        /// <summary>The address sent as the taxpayer's ip with each request.</summary>
        public static string publicip
        {
            get { return Setting("GSTNPublicIP", "127.0.0.1"); }
        }

        // GST returns (GSTR-1/3B/9/9A save, submit, file; GSTR-1/2A/3B get)
        public static string DradeVel_client_id { get { return Setting("DradeVel_client_id", string.Empty); } }
        public static string DradeVel_client_secret { get { return Setting("DradeVel_client_secret", string.Empty); } }
        public static string DradeVel_client_Accesstokenurl { get { return Server + "/returns/accesstoken"; } }
        public static string DradeVel_client_baseurl { get { return Server + "/returns"; } }

        // E-way bill
        public static string Focusclient_id { get { return Setting("Focusclient_id", string.Empty); } }
        public static string Focusclient_secret { get { return Setting("Focusclient_secret", string.Empty); } }
        public static string Focusclient_Accesstokenurl { get { return Server + "/ewaybill/accesstoken"; } }
        public static string Focusclient_baseurl { get { return Server + "/ewaybill"; } }

        // E-invoice
        public static string Focus_eINV_client_id { get { return Setting("Focus_eINV_client_id", string.Empty); } }
        public static string Focus_eINV_client_secret { get { return Setting("Focus_eINV_client_secret", string.Empty); } }
        public static string Focus_eINV_client_Accesstokenurl { get { return Server + "/einvoice/accesstoken"; } }
        public static string Focus_eINV_client_baseurl { get { return Server + "/einvoice"; } }
        public static string Focus_eINV_GSTINDetailsurl { get { return Server + "/einvoice/gstin-details"; } }

        // Customer checks and e-invoice credits
        public static string Check_TaxpayerURL { get { return Server + "/taxpayer/check"; } }
        public static string PaymentGatewayURL { get { return Server + "/payment/gateway"; } }
        public static string EInvoiceDashboardURL { get { return Server + "/einvoice/dashboard"; } }
        public static string EInvoiceActiveRechargeDetailsURL { get { return Server + "/einvoice/recharge"; } }
    }
}
