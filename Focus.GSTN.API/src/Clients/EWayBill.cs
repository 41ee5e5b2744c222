using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using Focus.GSTN.API.Models.EWayBill;

namespace Focus.GSTN.API.Clients
{
    /// <summary>
    /// The program's client of its GST access point: it asks for access tokens and sends the
    /// return, e-invoice and e-way bill requests as JSON, and reads the answers. A request that
    /// cannot be sent or an answer that is not JSON comes back as status 0 with the reason as its
    /// error.
    /// </summary>
    public class EWayBill
    {
        private readonly JavaScriptSerializer m_js = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

        /// <summary>Asks for an access token for the returns, e-invoice or e-way bill calls.</summary>
        public FASPAccessTokenResponse FocusASP_AccessToken(string sUrl, FASPAccessToken objRequest)
        {
            try
            {
                return m_js.Deserialize<FASPAccessTokenResponse>(Send("POST", sUrl, m_js.Serialize(objRequest)));
            }
            catch (Exception ex)
            {
                return new FASPAccessTokenResponse { status = 0, error = Errors(ex) };
            }
        }

        /// <summary>Posts a GST return request (save, submit, file, offset, …).</summary>
        public APIResponse FocusASP_GSTAPI(string sUrl, FASPGSTAPI objRequest)
        {
            return Call("POST", sUrl, objRequest);
        }

        /// <summary>Gets a GST return's data or status; the request travels as the query.</summary>
        public APIResponse FocusASP_GETGSTAPI(string sUrl, FASPGSTAPI objRequest)
        {
            return Call("GET", sUrl, objRequest);
        }

        /// <summary>Posts an e-invoice or e-way bill request (generate, cancel, details).</summary>
        public APIResponse FocusASP_EWaybillAPI(string sUrl, FASPEWBAPI objRequest)
        {
            return Call("POST", sUrl, objRequest);
        }

        /// <summary>Asks the e-invoice portal for a customer GSTIN's details.</summary>
        public APIResponse FocusEINVGSTIN_Response(string sUrl, FGSTINREQUEST objRequest)
        {
            return Call("POST", sUrl, objRequest);
        }

        /// <summary>Asks the e-way bill portal for a customer GSTIN's details.</summary>
        public APIResponse DradeVelIN_Response(string sUrl, FGSTINREQUEST objRequest)
        {
            return Call("POST", sUrl, objRequest);
        }

        /// <summary>Asks the e-invoice portal for an e-invoice by its IRN.</summary>
        public APIResponse FocusGetIRNDetails_Response(string sUrl, IRNDetailsREQUEST objRequest)
        {
            return Call("POST", sUrl, objRequest);
        }

        /// <summary>Asks the e-invoice portal for the e-way bill of an IRN.</summary>
        public APIResponse FocusGetEWBDetailsByIRN_Response(string sUrl, IRNDetailsREQUEST objRequest)
        {
            return Call("POST", sUrl, objRequest);
        }

        /// <summary>Asks the e-way bill portal for an e-way bill by its number.</summary>
        public APIResponse FocusGetEWBDetailsByEWB_Response(string sUrl, EWBDetailsREQUEST objRequest)
        {
            return Call("POST", sUrl, objRequest);
        }

        /// <summary>
        /// Gets the e-way bill portal's error list for the GSTIN's session (its token, session key and
        /// application key as hexadecimal text); an empty list when it cannot be had.
        /// </summary>
        public List<ErrorList> GetErrorList(string gstin, string authtoken, string sek, byte[] appkbyte = null)
        {
            try
            {
                string sQuery = "?gstin=" + Uri.EscapeDataString(gstin ?? string.Empty) + "&authtoken=" + Uri.EscapeDataString(authtoken ?? string.Empty)
                    + "&sek=" + Uri.EscapeDataString(sek ?? string.Empty) + "&appkey=" + (appkbyte == null ? string.Empty : GSTNConstants.ByteArrayToString(appkbyte));
                return m_js.Deserialize<List<ErrorList>>(Send("GET", GSTNConstants.Focusclient_baseurl + "/errorlist" + sQuery, null)) ?? new List<ErrorList>();
            }
            catch (Exception)
            {
                return new List<ErrorList>();
            }
        }

        /// <summary>Asks whether the customer may use the service iCheckEnable names for the GSTIN.</summary>
        public FResult Check_Taxpayer(string sUrl, CheckTaxpayer objRequest)
        {
            return Answer("POST", sUrl, objRequest);
        }

        /// <summary>
        /// Asks whether the customer's credits still cover the company's GSTIN before a bulk
        /// e-invoice/e-way bill generation (an error with a message when they run low).
        /// </summary>
        public FResult TaxPayerAPIValidate(TaxpayerValidate objRequest)
        {
            return Answer("POST", GSTNConstants.TaxpayerValidateURL, objRequest);
        }

        /// <summary>
        /// Registers (or updates) the company's or a multi-entity master's details with the access
        /// point for the customer (the preferences' save): status 1 when kept, else the reason.
        /// </summary>
        public FResult Post_CompanyDetails(string sUrl, TaxPayer_Company_Details objRequest)
        {
            return Answer("POST", sUrl, objRequest);
        }

        /// <summary>Asks whether credits can be bought online (status 1: the recharge is offered).</summary>
        public FResult checkpaymentgateway()
        {
            return Answer("GET", GSTNConstants.PaymentGatewayURL, null);
        }

        /// <summary>The access point's page where the customer buys credits for the company, opened in the browser; sSource names the program asking.</summary>
        public string RechargeURLGeneration(long iCDID, string sCompanyCode, string sSource)
        {
            return GSTNConstants.RechargePageURL + "?iCDID=" + iCDID + "&sCompanyCode=" + Uri.EscapeDataString(sCompanyCode ?? string.Empty) + "&sSource=" + Uri.EscapeDataString(sSource ?? string.Empty);
        }

        /// <summary>Gets the e-invoice credits of the customer for the GSTIN (all GSTINs when empty).</summary>
        public FocusDashBoardData GETEInvoiceDashboard(string sUrl, long iCDID, string sGSTIN)
        {
            try
            {
                return m_js.Deserialize<FocusDashBoardData>(Send("GET", sUrl + "?iCDID=" + iCDID + "&sGSTIN=" + Uri.EscapeDataString(sGSTIN ?? string.Empty), null)) ?? new FocusDashBoardData();
            }
            catch (Exception)
            {
                return new FocusDashBoardData();
            }
        }

        private FResult Answer(string sMethod, string sUrl, object objRequest)
        {
            try
            {
                return m_js.Deserialize<FResult>(Send(sMethod, sUrl, objRequest == null ? null : m_js.Serialize(objRequest))) ?? new FResult();
            }
            catch (Exception ex)
            {
                return new FResult { iStatus = 0, sMessage = ex.Message };
            }
        }

        internal APIResponse Call(string sMethod, string sUrl, object objRequest)
        {
            try
            {
                string sAnswer;
                if (sMethod == "GET")
                {
                    sAnswer = Send("GET", sUrl + Query(objRequest), null);
                }
                else
                {
                    sAnswer = Send("POST", sUrl, m_js.Serialize(objRequest));
                }
                Dictionary<string, object> dictAnswer = m_js.Deserialize<Dictionary<string, object>>(sAnswer);
                APIResponse objResponse = m_js.Deserialize<APIResponse>(sAnswer);
                object objData;
                if (dictAnswer != null && dictAnswer.TryGetValue("data", out objData) && objData is IDictionary<string, object>)
                {
                    objResponse.data = new JsonData((IDictionary<string, object>)objData);
                }
                return objResponse;
            }
            catch (Exception ex)
            {
                return new APIResponse { status = 0, error = Errors(ex) };
            }
        }

        private string Query(object objRequest)
        {
            StringBuilder sbQuery = new StringBuilder();
            foreach (var prop in objRequest.GetType().GetProperties())
            {
                object objValue = prop.GetValue(objRequest, null);
                if (objValue == null)
                {
                    continue;
                }
                sbQuery.Append(sbQuery.Length == 0 ? "?" : "&");
                sbQuery.Append(Uri.EscapeDataString(prop.Name)).Append("=").Append(Uri.EscapeDataString(Convert.ToString(objValue)));
            }
            return sbQuery.ToString();
        }

        private static string Send(string sMethod, string sUrl, string sBody)
        {
            int iStatusCode;
            return Send(sMethod, sUrl, sBody, out iStatusCode);
        }

        /// <summary>Sends the request and reads the answer (an error answer too), its HTTP status in iStatusCode.</summary>
        internal static string Send(string sMethod, string sUrl, string sBody, out int iStatusCode)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sUrl);
            request.Method = sMethod;
            request.Accept = "application/json";
            if (sBody != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(sBody);
                request.ContentType = "application/json";
                request.ContentLength = bytes.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }
            iStatusCode = (int)response.StatusCode;
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static List<EWBErrorInfo> Errors(Exception ex)
        {
            return new List<EWBErrorInfo> { new EWBErrorInfo { code = "CLIENT", desc = ex.Message } };
        }
    }
}
