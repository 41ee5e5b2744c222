using System.Collections.Generic;
using System.Linq;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;
using Xunit;

namespace Focus.Tests.CoreTransactionBL
{
    // No SQL Server runs here: wndBRSImport's cheque number update (what the service's
    // ChequeNumberUpdate answers) when the company database can't be opened, and the rules the
    // statement (GetBRS/GetBRSDetails) applies to the lines it reads.
    public class BankReconciliationTests
    {
        [Fact]
        public void ChequeNumberUpdateReportsTheFailure()
        {
            string strError = new BankReconciliation().UpdateChequeNumber(new ChequeNumber { BodyId = 1, ChequeNo = "000123" }, 72);
            Assert.NotEmpty(strError);
        }

        // Year opening 1000 Dr; a cleared receipt before the period; in the period a receipt not
        // yet cleared, a payment cleared and a payment cleared only after the end date.
        private static List<BankReconciliationLine> Lines()
        {
            return new List<BankReconciliationLine>
            {
                new BankReconciliationLine { TransactionId = 1, Date = 100, Amount = -200, ClearanceDate = 101, ChequeNo = "A" },
                new BankReconciliationLine { TransactionId = 2, Date = 200, Amount = -500, ChequeNo = "B" },
                new BankReconciliationLine { TransactionId = 3, Date = 210, Amount = 300, ClearanceDate = 215, ChequeNo = "C" },
                new BankReconciliationLine { TransactionId = 4, Date = 220, Amount = 100, ClearanceDate = 400, ChequeNo = "D" }
            };
        }

        [Fact]
        public void BankBalanceIsBookBalanceLessItemsNotCleared()
        {
            BankReconciliationDtls objDtls = new BankReconciliationDtls();
            BankReconciliation.SetBalances(objDtls, Lines(), -1000, 150, 300);
            Assert.Equal(-1200, objDtls.OpeningBalance);
            Assert.Equal(-1300, objDtls.BookBalance);
            Assert.Equal(500, objDtls.OutDebit);
            Assert.Equal(100, objDtls.OutCredit);
            Assert.Equal(-900, objDtls.ClearedBalance);
        }

        [Fact]
        public void ImportGetsEveryLineOfThePeriodInTheChosenColumns()
        {
            GridCustomization[] arrFields =
            {
                new GridCustomization { FieldName = "sChequeNo", Exist = true, ColumnIndex = 1 },
                new GridCustomization { FieldName = "BRSStatus", Exist = true, ColumnIndex = 0 },
                new GridCustomization { FieldName = "Amount", Exist = false }
            };
            // the import sends Status 2 and DebitCredit 2; on the reconciliation screen 2 is
            // credits only
            BRSGet objImport = new BRSGet { ScreenTypeId = (int)ScreenTypeId.BRS, FromDate = 150, ToDate = 300, Status = 2, DebitCredit = 2 };
            BRSGet objScreen = new BRSGet { ScreenTypeId = (int)ScreenTypeId.BankReconciliation, FromDate = 150, ToDate = 300, Status = 2, DebitCredit = 2 };
            Assert.Equal(new[] { "C", "D" }, BankReconciliation.SelectLines(Lines(), objScreen).Select(p => p.ChequeNo));

            BankReconciliationDtls objDtls = new BankReconciliationDtls();
            BankReconciliation.SetRows(objDtls, BankReconciliation.SelectLines(Lines(), objImport), objImport, arrFields);
            Assert.Equal(3, objDtls.TotalRecords);
            Assert.Equal(new object[] { 1, false, "Pending", "B", 0, 0 }, objDtls.DataArray[0]);
            Assert.Equal("Cleared", objDtls.DataArray[1][2]);
        }
    }
}
