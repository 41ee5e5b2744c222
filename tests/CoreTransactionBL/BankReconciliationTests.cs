using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;
using Xunit;

namespace Focus.Tests.CoreTransactionBL
{
    // No SQL Server runs here: wndBRSImport's cheque number update (what the service's
    // ChequeNumberUpdate answers) when the company database can't be opened.
    public class BankReconciliationTests
    {
        [Fact]
        public void ChequeNumberUpdateReportsTheFailure()
        {
            string strError = new BankReconciliation().UpdateChequeNumber(new ChequeNumber { BodyId = 1, ChequeNo = "000123" }, 72);
            Assert.NotEmpty(strError);
        }
    }
}
