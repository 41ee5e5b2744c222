using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Net;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// The member of BLPreferences that 032's GSTController.TagDropDownLogoAndUserLog (PostPremiseUserLog) calls and no piece holds:
    /// the on-premise user log posted to the maker's site, a server that can't be had here.
    /// </summary>
    public partial class BLPreferences
    {
        /// <summary>
        /// Posts the company's user log to the maker's site: the address the caller hands, unless the setting
        /// UserLogServer (appSettings) names another (it points runs and tests at this machine). No source gives
        /// the log's content, so the post carries what the caller hands, the company id (iCompId). 1 when the
        /// site took it, 0 when the post failed (logged).
        /// </summary>
        public int SaveOnPremiseUserLog(int iCompId, string url)
        {
            string sServer = ConfigurationManager.AppSettings["UserLogServer"];
            string sUrl = string.IsNullOrWhiteSpace(sServer) ? url : sServer;
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.UploadValues(sUrl, new NameValueCollection { { "iCompId", iCompId.ToString() } });
                }
                return 1;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveOnPremiseUserLog : " + ex.Message);
                return 0;
            }
        }
    }
}
