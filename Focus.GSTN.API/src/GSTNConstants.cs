using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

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

        /// <summary>The taxpayer's address as the requests send it (publicip).</summary>
        public static string Getpublicip()
        {
            return publicip;
        }

        // GST returns (GSTR-1/3B/9/9A save, submit, file; GSTR-1/2A/3B get)
        public static string DradeVel_client_id { get { return Setting("DradeVel_client_id", string.Empty); } }
        public static string DradeVel_client_secret { get { return Setting("DradeVel_client_secret", string.Empty); } }
        public static string DradeVel_client_Accesstokenurl { get { return Server + "/returns/accesstoken"; } }
        public static string DradeVel_client_baseurl { get { return Server + "/returns"; } }
        public static string DradeVel_client_ledgersurl { get { return Server + "/returns/ledgers"; } }
        // the GST network session (OTP request, auth token) the returns filing opens
        public static string GSTN_Authenticationurl { get { return Server + "/returns/authenticate"; } }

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
        public static string Focus_EWB_GSTINDetailsurl { get { return Server + "/ewaybill/gstin-details"; } }

        // Customer checks and e-invoice credits
        public static string Check_TaxpayerURL { get { return Server + "/taxpayer/check"; } }
        public static string TaxpayerValidateURL { get { return Server + "/taxpayer/validate"; } }
        public static string Post_TaxpayerCompanyDetailsURL { get { return Server + "/taxpayer/company"; } }
        public static string PaymentGatewayURL { get { return Server + "/payment/gateway"; } }
        public static string EInvoiceDashboardURL { get { return Server + "/einvoice/dashboard"; } }
        public static string EInvoiceActiveRechargeDetailsURL { get { return Server + "/einvoice/recharge"; } }
        public static string RechargePageURL { get { return Server + "/payment/recharge"; } }

        // The web part's patch (its update check): the published versions (a JSON object, PatchVersions) and the
        // thin client's setup it offers, kept with the access point
        public static string GST_PatchVersionweb { get { return Server + "/patch/versions"; } }
        // The desktop GST module's patch (ClsDradeVel.GetCloudPatchVersionInfo): its published versions (Focus7Below, Focus8)
        public static string GST_PatchVersionFocus7_Focus9 { get { return Server + "/patch/versions/client"; } }
        public static string GST_ThinClient_Setup { get { return Server + "/patch/thinclient"; } }
    
        // Switches of the program's GST features (appSettings "true"/"false"; off when unset)
        /// <summary>The GST returns are filed online through the access point (setting GSTReturnsAPIEnable).</summary>
        public static bool GSTReturnsAPIEnable { get { return Setting("GSTReturnsAPIEnable", "false").ToLower() == "true"; } }
        /// <summary>Each generated return JSON is logged to cGST_JsonGenerationTracking (setting JSONTrackingEnable).</summary>
        public static bool JSONTrackingEnable { get { return Setting("JSONTrackingEnable", "false").ToLower() == "true"; } }

        /// <summary>The session's application key (the 256-bit AES key of the GST network's session), once one is made or read back.</summary>
        public static byte[] appKey;

        /// <summary>The GST network session's application key: the one kept in appKey (the key the OTP and auth-token
        /// requests sent, which BLGSPAPI.SaveSession stores), else a new random one, kept there.</summary>
        public static byte[] GetAppKeyBytes()
        {
            if (appKey != null)
                return appKey;
            byte[] arrKey = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(arrKey);
            }
            appKey = arrKey;
            return arrKey;
        }

        /// <summary>Bytes as hexadecimal text (two digits a byte), as the session's key is stored.</summary>
        public static string ByteArrayToString(byte[] arrBytes)
        {
            StringBuilder sb = new StringBuilder(arrBytes.Length * 2);
            foreach (byte b in arrBytes)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>Hexadecimal text back to its bytes.</summary>
        public static byte[] StringToByteArray(string sHex)
        {
            byte[] arrBytes = new byte[sHex.Length / 2];
            for (int i = 0; i < arrBytes.Length; i++)
            {
                arrBytes[i] = Convert.ToByte(sHex.Substring(i * 2, 2), 16);
            }
            return arrBytes;
        }
}
}
