using System.Reflection;
using System.Runtime.Serialization;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Xunit;

namespace Focus.Tests.TransactionsBL
{
    // A voucher's amount adjusted against an account's pending bills, oldest first (no server needed).
    public class BillAdjustmentTests
    {
        private static void Set(object obj, string strField, object objValue)
        {
            typeof(AutoAdjustBills).GetField(strField, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(obj, objValue);
        }

        private static BillAdjustment Bill(int iTag, decimal dAmount)
        {
            return new BillAdjustment { iTag = iTag, mBAIDInvoiceCurrency = dAmount, OriginalAmount = dAmount, mBAIDConversionRate = 1, mBATDConversionRate = 1 };
        }

        [Fact]
        public void FifoSettlesOlderBillsOfTheTagFirstAndTheLastInPart()
        {
            // The FIFO pass reads only the bills, the breakup and the amount: the object is taken without a voucher.
            AutoAdjustBills objAdjust = (AutoAdjustBills)FormatterServices.GetUninitializedObject(typeof(AutoAdjustBills));
            BillAdjustment[] arrBills = { Bill(1, 1000), Bill(2, 300), Bill(1, 800), Bill(1, 200) };
            Set(objAdjust, "m_arrPendingBills", arrBills);
            Set(objAdjust, "m_arrBreakupByTag", new[] { new BillAdjustment { iTag = 1, mBATDBaseCurrency = -1500 } });
            Set(objAdjust, "tbAmountToAdjustInBaseCurrencyValue", 1500m);
            typeof(AutoAdjustBills).GetMethod("AdjustFIFO", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(objAdjust, null);
            Assert.Equal(1000m, arrBills[0].mAAIDBaseCurrency);
            Assert.Equal(0m, arrBills[1].mAAIDBaseCurrency);
            Assert.Equal(500m, arrBills[2].mAAIDBaseCurrency);
            Assert.Equal(0m, arrBills[3].mAAIDBaseCurrency);
            Assert.Equal(0m, arrBills[0].mExchangeDifference);
        }
    }
}
