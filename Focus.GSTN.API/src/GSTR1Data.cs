using System;
using System.Web.Script.Serialization;
using Focus.GSTN.API.Clients;
using Focus.GSTN.API.Models.EWayBill;
using TelsaRix.Schema.Models.GSTR1;

namespace Focus.GSTN.API
{
    /// <summary>
    /// A GSTIN's GSTR-1 of a return period on the GST network, through the session the OTP sign-in
    /// opened (GSTNAuthentication), as 032's GSTR-1 filing page (GSTController.GSTR1FilingSummary) reads it: its
    /// requests go to the access point's GSTR-1 address as BL_General.GSTGETReturnsAPI sends them.
    /// </summary>
    public class GSTR1Data
    {
        private readonly GSTNAuthentication m_Client;
        private readonly string m_sGSTIN;
        private readonly string m_sRetPeriod;

        public GSTR1Data(GSTNAuthentication client, string gstin, string retPeriod)
        {
            m_Client = client;
            m_sGSTIN = gstin;
            m_sRetPeriod = retPeriod;
        }

        /// <summary>
        /// The return's summary (action RETSUM) of the period (MMyyyy); null when the access point
        /// gives none.
        /// </summary>
        public GSTNResult<Summary_Outward> GetSummary(string retPeriod)
        {
            APIResponse objResponse = new EWayBill().FocusASP_GETGSTAPI(GSTNConstants.DradeVel_client_baseurl + "/gstr1", new FASPGSTAPI
            {
                accesstoken = m_Client.AuthToken,
                username = m_Client.userid,
                gstin = m_sGSTIN,
                retperiod = retPeriod ?? m_sRetPeriod,
                ipaddress = GSTNConstants.publicip,
                action = "RETSUM"
            });
            if (objResponse.status != 1 || objResponse.data == null)
            {
                return null;
            }
            JavaScriptSerializer js = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            return new GSTNResult<Summary_Outward> { Data = js.Deserialize<Summary_Outward>(js.Serialize(objResponse.data)), HttpStatusCode = 200, Message = string.Empty };
        }
    }
}
