using System.Linq;
using System.ServiceModel;
using Focus.CoreTransaction.UI;
using Focus.CoreTransaction.UI.PosService;
using Focus.Pos.BusinessObjects;

namespace Focus.Pos.UI
{
    /// <summary>
    /// What the POS screens keep of the server's data for the session: the local currency the
    /// postings go in when the POS posts in the local currency (010's day end takes its id and
    /// its rate to the company's default currency, CompDefCurExceRate).
    /// </summary>
    public static class ProxyLayer
    {
        private static CurrencyDetails m_objLocalCurrency;

        /// <summary>
        /// The local currency: asked of the POS service once (GetCurrencyDetails), the currency
        /// of the list that has a local exchange rate; null when there is none.
        /// </summary>
        public static CurrencyDetails LocalCurrency
        {
            get
            {
                if (m_objLocalCurrency == null)
                {
                    PosServicesClient objService = new PosServicesClient("wsHttpPos", new EndpointAddress(GlobalPref.PosEndPoint));
                    try
                    {
                        RequestBillSettlement objRequest = new RequestBillSettlement();
                        objRequest.AccessToken = string.Empty;
                        objRequest.CompanyID = GlobalPref.CompId;
                        ResponseBillSettlement objResponse = objService.GetCurrencyDetails(objRequest);
                        if (objResponse.Acknowledge == AcknowledgeType.Success && objResponse.CurrencyDets != null)
                            m_objLocalCurrency = objResponse.CurrencyDets.FirstOrDefault(p => p.IsLocCurExchRateExists);
                    }
                    finally
                    {
                        if (objService.State == CommunicationState.Opened)
                            objService.Close();
                        else
                            objService.Abort();
                    }
                }
                return m_objLocalCurrency;
            }
            set { m_objLocalCurrency = value; }
        }
    }
}
