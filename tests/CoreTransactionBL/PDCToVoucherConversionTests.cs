using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.BL;
using Xunit;

namespace Focus.Tests.CoreTransactionBL
{
    // No SQL Server runs here: the cheque discounting's bank limits (what the service's
    // getAvailableBankDiscountLimits answers) when the company database can't be opened.
    public class PDCToVoucherConversionTests
    {
        [Fact]
        public void BankDiscountLimitsReportTheFailureAndNoBanks()
        {
            string strError = string.Empty;
            List<IdNamePair> lstBanks = new PDCToVoucherConversion().GetPendingPDCReceiptAmt(72, ref strError);
            Assert.Empty(lstBanks);
            Assert.NotEmpty(strError);
        }

        [Fact]
        public void SavingChequeLinksReportsTheFailure()
        {
            int iErrorNo = 0;
            string strError = string.Empty;
            List<IdNamePair> lstLinks = new List<IdNamePair> { new IdNamePair { Name = "5", Tag = "6" } };
            Assert.False(new PDCToVoucherConversion().SavePDCLins(72, lstLinks, ref iErrorNo, ref strError));
            Assert.NotEmpty(strError);
        }
    }
}
