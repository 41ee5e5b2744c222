using System;
using System.Linq;
using System.Web.Script.Serialization;
using Focus.GSTN.API.Models.EWayBill;

namespace Focus.GSTN.API.Clients
{
    /// <summary>
    /// The returns client of the GST access point for the taxpayer's ledgers and liabilities: the
    /// request (ReturnsAPIHeader, its action naming the ledger) goes as the query of a GET to the
    /// returns ledgers address; an answer with status 1 gives the ledger from its data, any other
    /// answer gives an empty ledger and its errors as the message.
    /// </summary>
    public class ReturnsAPI
    {
        private readonly JavaScriptSerializer m_js = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

        /// <summary>The electronic cash ledger (action CASH).</summary>
        public CashLedgerCL APIElectronicCashLedger(ReturnsAPIHeader objHeader, ref string sMessage)
        {
            return Ledger<CashLedgerCL>(objHeader, ref sMessage);
        }

        /// <summary>The electronic credit ledger (action ITC).</summary>
        public CreditLedgerCL APIElectronicCreditLedger(ReturnsAPIHeader objHeader, ref string sMessage)
        {
            return Ledger<CreditLedgerCL>(objHeader, ref sMessage);
        }

        /// <summary>The blocked credit balance (action GETITCBLOCKTRANDETLS).</summary>
        public BlockedbalanceCL APIBlockedCreditBalance(ReturnsAPIHeader objHeader, ref string sMessage)
        {
            return Ledger<BlockedbalanceCL>(objHeader, ref sMessage);
        }

        /// <summary>The return-related liabilities (action TAX).</summary>
        public ReturnliabilitiesCL APIGetReturnrelatedliabilitiesPart1(ReturnsAPIHeader objHeader, ref string sMessage)
        {
            return Ledger<ReturnliabilitiesCL>(objHeader, ref sMessage);
        }

        /// <summary>The other than return-related liabilities (action NRTN).</summary>
        public ReturnOthliabilitiesCL APIGetReturnrelatedliabilitiesPart2(ReturnsAPIHeader objHeader, out string sMessage)
        {
            sMessage = string.Empty;
            return Ledger<ReturnOthliabilitiesCL>(objHeader, ref sMessage);
        }

        private T Ledger<T>(ReturnsAPIHeader objHeader, ref string sMessage) where T : new()
        {
            APIResponse objResponse = new EWayBill().Call("GET", GSTNConstants.DradeVel_client_ledgersurl, objHeader);
            if (objResponse.status == 1)
            {
                return m_js.Deserialize<T>(Convert.ToString(objResponse.data)) ?? new T();
            }
            sMessage = objResponse.error == null || objResponse.error.Count == 0
                ? "The GST access point gave no ledger."
                : string.Join("; ", objResponse.error.Select(x => x.desc));
            return new T();
        }
    }
}
