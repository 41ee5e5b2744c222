using System;
using System.Configuration;
using System.Linq;
using System.Net;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// The members of BL_General that the e-way bill screens (the popup, the bulk screen, the web
    /// part's triggers) use and no piece of 013 holds: the file names their JSON files are written
    /// under, and the SMS sent to the transporter.
    /// </summary>
    public partial class BL_General
    {
        /// <summary>The characters a Windows file name cannot hold.</summary>
        private static readonly char[] arrInvalidFileNameChars = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        /// <summary>
        /// The file name with every character a file name cannot hold (\ / : * ? " &lt; &gt; | and
        /// control characters) turned into '_': invoice numbers such as "A/12" go into the names.
        /// Empty, with the reason in sError, when nothing of the name is left.
        /// </summary>
        public string GetLegalFileName(string sFileName, ref string sError)
        {
            try
            {
                string sLegal = new string((sFileName ?? string.Empty).Select(c => (char.IsControl(c) || arrInvalidFileNameChars.Contains(c)) ? '_' : c).ToArray()).Trim();
                if (sLegal.Trim('_', '.', ' ').Length == 0)
                {
                    sError = "The file name '" + sFileName + "' is not valid.";
                    return string.Empty;
                }
                return sLegal;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GetLegalFileName : " + ex.Message);
                sError = ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// The SMS gateway's URL of the program's configuration (appSettings SMSUrl, the key the
        /// updater clears in the web part's config); empty when it is not set. The URL holds
        /// $telephone and $message where the mobile number and the text go.
        /// </summary>
        public string SMSUrl()
        {
            return Convert.ToString(ConfigurationManager.AppSettings["SMSUrl"]) ?? string.Empty;
        }

        /// <summary>
        /// Sends sMessage to sMobileNo through the gateway sUrl: $telephone and $message in the URL
        /// are replaced by them (URL-encoded; a caller may have replaced them already) and the URL
        /// is requested with GET. True when the gateway answered; false (logged) when it could not
        /// be reached or refused.
        /// </summary>
        public bool SendGSTSMS(string sUrl, string sMobileNo, string sMessage)
        {
            try
            {
                string sRequest = sUrl.Replace("$telephone", Uri.EscapeDataString(sMobileNo ?? string.Empty)).Replace("$message", Uri.EscapeDataString(sMessage ?? string.Empty));
                using (WebClient objClient = new WebClient())
                {
                    objClient.DownloadString(sRequest);
                }
                return true;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] SendGSTSMS : " + ex.Message);
                return false;
            }
        }
    }
}
