using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.Web.SignalR
{
    /// <summary>
    /// Stand-in for the SignalR hub that pushes the result of a voucher saved in a thread to the
    /// session that saved it: the SignalR server (Microsoft.AspNet.SignalR) is not served here,
    /// so the push is written to the log (SignalR.log) instead.
    /// </summary>
    public class SignalRHub
    {
        public void MethodOfServerPassingObject(string strSessionId, Focus.Transactions.DataStructs.Transaction objTrans, VoucherPostStatus objStatus)
        {
            FConvert.LogFile("SignalR.log", strSessionId + " : " + (objStatus == null ? "" : objStatus.VoucherNo + (objStatus.Posted ? " posted" : " not posted")));
        }
    }
}
