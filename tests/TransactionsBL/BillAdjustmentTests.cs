/*
 * Drives the private passes of AutoAdjustBills through reflection, on objects made without a
 * constructor, so no voucher or server is involved. Set writes the private fields a pass reads,
 * and Run calls the pass and reads back the field it fills. Bill and Row make pending bills and
 * voucher-row totals with conversion rates of 1, so base, invoice and bill amounts agree. The
 * passes cover FIFO settlement by tag, applying against references, forming per-tag breakup
 * totals, and dropping references on a tag change. They also cover rebuilding instalments,
 * checking a tag's limit and forming the adjusted rows with a discount.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;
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
            // Only non-public instance fields are reached this way; a misspelt name makes GetField
            // return null and the call throw.
            typeof(AutoAdjustBills).GetField(strField, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(obj, objValue);
        }

        private static BillAdjustment Bill(int iTag, decimal dAmount)
        {
            // OriginalAmount equals the invoice amount, and both rates of 1 keep base and invoice
            // figures the same.
            return new BillAdjustment { iTag = iTag, mBAIDInvoiceCurrency = dAmount, OriginalAmount = dAmount, mBAIDConversionRate = 1, mBATDConversionRate = 1 };
        }

        [Fact]
        public void FifoSettlesOlderBillsOfTheTagFirstAndTheLastInPart()
        {
            // The FIFO pass reads only the bills, the breakup and the amount: the object is taken without a voucher.
            AutoAdjustBills objAdjust = (AutoAdjustBills)FormatterServices.GetUninitializedObject(typeof(AutoAdjustBills));
            // Tag 1 holds bills of 1000, 800 and 200 in that order, with a tag 2 bill of 300
            // between them.
            BillAdjustment[] arrBills = { Bill(1, 1000), Bill(2, 300), Bill(1, 800), Bill(1, 200) };
            Set(objAdjust, "m_arrPendingBills", arrBills);
            // Only tag 1 has a breakup total, and its -1500 carries the opposite sign to the 1500
            // to adjust.
            Set(objAdjust, "m_arrBreakupByTag", new[] { new BillAdjustment { iTag = 1, mBATDBaseCurrency = -1500 } });
            Set(objAdjust, "tbAmountToAdjustInBaseCurrencyValue", 1500m);
            typeof(AutoAdjustBills).GetMethod("AdjustFIFO", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(objAdjust, null);
            // Tracing tag 1 in list order: the 1000 is settled in full, leaving 500 of the 1500.
            // The 800 bill then takes that 500 and the 200 bill gets nothing. The tag 2 bill has
            // no breakup total and stays at 0.
            Assert.Equal(1000m, arrBills[0].mAAIDBaseCurrency);
            Assert.Equal(0m, arrBills[1].mAAIDBaseCurrency);
            Assert.Equal(500m, arrBills[2].mAAIDBaseCurrency);
            Assert.Equal(0m, arrBills[3].mAAIDBaseCurrency);
            // With both rates at 1, no exchange difference arises.
            Assert.Equal(0m, arrBills[0].mExchangeDifference);
        }

        // An object with the filter and the currencies the passes read, in plain settings (no
        // round-off, rate 1).
        private static AutoAdjustBills Adjuster()
        {
            // GetUninitializedObject runs no constructor or field initialiser, so any field a pass
            // reads must be set here or by the test.
            AutoAdjustBills objAdjust = (AutoAdjustBills)FormatterServices.GetUninitializedObject(typeof(AutoAdjustBills));
            // Customer 5 and body 3 are repeated as iCode and iBodyId on the against reference in
            // the reference test.
            Set(objAdjust, "m_objBillFilter", new BillFilter { iCustomerId = 5, iBodyId = 3, dRate = 1, DefaultCurrency = new DefaultCurrency() });
            Set(objAdjust, "m_TransactionCurrency", new LocalCurrency());
            Set(objAdjust, "m_LocalCurrency", new LocalCurrency());
            return objAdjust;
        }

        private static BillAdjustment Row(int iTag, decimal dAmount)
        {
            BillAdjustment objRow = Bill(iTag, dAmount);
            // A row also carries its amount as base and bill currency totals, the figures the
            // breakup passes sum.
            objRow.mBATDBaseCurrency = objRow.mBATDBillCurrency = dAmount;
            return objRow;
        }

        private static T Run<T>(AutoAdjustBills objAdjust, string strMethod, string strField, params object[] arrArgs)
        {
            // Any return value of the pass is ignored; the result is taken from the named field
            // after the call.
            typeof(AutoAdjustBills).GetMethod(strMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(objAdjust, arrArgs);
            return (T)typeof(AutoAdjustBills).GetField(strField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(objAdjust);
        }

        [Fact]
        public void AnAgainstReferenceOfTheVoucherRowIsAppliedToItsBillOnce()
        {
            AutoAdjustBills objAdjust = Adjuster();
            BillAdjustment objBill = Row(1, 500);
            objBill.iRef = 7;
            Set(objAdjust, "m_lstPendingBills", new List<BillAdjustment> { objBill });
            // The reference points at the bill through iRef 7 and carries 100 in both base and
            // invoice currency.
            Set(objAdjust, "m_arrAdjustedReferences", new[] { new BillAdjustment { iRef = 7, iRefType = 2, iCode = 5, iBodyId = 3, CurrentRow = true, mAAIDBaseCurrency = 100, mAAIDInvoiceCurrency = 100 } });
            Run<BillAdjustment[]>(objAdjust, "ClaculateNewReferenceAmount", "m_arrPendingBills");
            // Both amounts are 100, not 200, so the reference is counted once even though it is
            // also marked as the current row.
            Assert.Equal(new[] { 100m, 100m }, new[] { objBill.mAAIDBaseCurrency, objBill.mAAIDInvoiceCurrency });
        }

        // Rows merged into a tag's total: outside invoice currency the bill amount is the base
        // amount, a credit and a debit row add up as the base amounts do, and the payment-term
        // amounts of every row are summed.
        [Fact]
        public void BreakupTotalsCarryEveryRowsAmounts()
        {
            BillAdjustment[] arrTotal = Run<BillAdjustment[]>(Adjuster(), "FormBreakupByTagData", "m_arrBreakupByTag",
                new object[] { new[] { new BillAdjustment { iTag = 1, mBATDBaseCurrency = 100, mBATDBillCurrency = 50 } } });
            // The single row's bill amount of 50 is replaced by its base amount of 100.
            Assert.Equal(100m, arrTotal.Single().mBATDBillCurrency);

            AutoAdjustBills objAdjust = Adjuster();
            Set(objAdjust, "m_bAccountNewRef", true);
            Set(objAdjust, "m_bProductNewRef", true);
            arrTotal = Run<BillAdjustment[]>(objAdjust, "FormBreakupByTagData1", "m_arrBreakupByTag",
                new object[] { new[] { Row(1, 100), Row(1, -40) } });
            // The -40 row adds 40 rather than taking it off, so the merged base and bill totals
            // are 100 + 40 = 140.
            Assert.Equal(new[] { 140m, 140m }, new[] { arrTotal.Single().mBATDBaseCurrency, arrTotal.Single().mBATDBillCurrency });

            BillAdjustment[] arrRows = { Row(1, 100), Row(1, 200) };
            arrRows[0].mApplyPTOnAmt = 10;
            arrRows[1].mApplyPTOnAmt = 20;
            arrTotal = Run<BillAdjustment[]>(Adjuster(), "FormBreakupByTagData1", "m_arrBreakupByTag", new object[] { arrRows });
            // The two rows of tag 1 merge into one total whose payment-term amount is 10 + 20 =
            // 30.
            Assert.Equal(30m, arrTotal.Single().mApplyPTOnAmt);
        }

        [Fact]
        public void AReferenceOfNoBreakupTagLeavesTheOtherTotalsAdjustedAmounts()
        {
            AutoAdjustBills objAdjust = Adjuster();
            // Totals exist for tags 1 and 2 only.
            Set(objAdjust, "m_arrBreakupByTag", new[] { Bill(1, 0), Bill(2, 0) });
            Set(objAdjust, "m_arrAdjustedReferences", new[] { new BillAdjustment { iTag = 2, iRefType = 2, mBATDBaseCurrency = 100 }, new BillAdjustment { iTag = 3, iRefType = 2, mBATDBaseCurrency = 40 } });
            BillAdjustment[] arrTotals = Run<BillAdjustment[]>(objAdjust, "AdjustBreakUpByTagAmount", "m_arrBreakupByTag");
            // The tag 2 total takes the 100 of its reference. The 40 of the tag 3 reference has no
            // total to land on and does not alter it.
            Assert.Equal(100m, arrTotals[1].mAAIDBaseCurrency);
        }

        // With no breakup tag left, against references of the filter's master type go; other
        // rows stay.
        [Fact]
        public void TagChangeDropsOnlyTheAgainstReferences()
        {
            AutoAdjustBills objAdjust = Adjuster();
            // This filter replaces the one from Adjuster; both breakup filters hold tag -1, so no
            // tag is selected.
            Set(objAdjust, "m_objBillFilter", new BillFilter { BreakUpFilter = new[] { new BreakUpFilter { iTag = -1 }, new BreakUpFilter { iTag = -1 } } });
            Set(objAdjust, "m_arrAdjustedReferences", new[] { new BillAdjustment { iRefType = 2, iTag = 5 }, new BillAdjustment { iRefType = 0, iTag = 5, iRef = 9 }, new BillAdjustment { iRefType = 2, iTag = 6 } });
            BillAdjustment[] arrLeft = Run<BillAdjustment[]>(objAdjust, "RemoveChangedAgainstRefOnTagChange", "m_arrAdjustedReferences");
            // Both rows with iRefType 2 go whatever their tag, 5 or 6, and only the iRefType 0 row
            // with iRef 9 is left.
            Assert.Equal(9, arrLeft.Single().iRef);
        }

        // A new frequency and a new number of instalments rebuild the schedule from the first
        // due date.
        [Fact]
        public void InstalmentsAreRebuiltWhenFrequencyAndCountChange()
        {
            AutoAdjustBills objAdjust = Adjuster();
            BillAdjustment objTag = Bill(1, 300);
            objTag.dDueDate = new Date(2024, 1, 10, CalendarType.Application).Value;
            Set(objAdjust, "m_arrBreakupByTag", new[] { objTag });
            // 300 over 2 instalments gives 150 each, and the three old monthly instalments of 100
            // are replaced.
            Set(objAdjust, "m_dNewRefAmount", 300m);
            Set(objAdjust, "iTotalInstallments", 2);
            Set(objAdjust, "RecFrequencySelectedIndex", 1);
            Set(objAdjust, "m_arrInstallments", new[] { 1, 2, 3 }.Select(m => new BillAdjustment { dDueDate = new Date(2024, m, 10, CalendarType.Application).Value, mAAIDBaseCurrency = 100 }).ToArray());
            BillAdjustment[] arrInstalments = Run<BillAdjustment[]>(objAdjust, "CalculeteInstalments", "m_arrInstallments");
            Assert.Equal(new[] { 150m, 150m }, arrInstalments.Select(i => i.mBATDBaseCurrency));
            // Frequency index 1 puts the second due date 7 days after the first, 10 January to 17
            // January, not a month later as in the old schedule.
            Assert.Equal(new Date(2024, 1, 17, CalendarType.Application).Value, arrInstalments[1].dDueDate);
        }

        // With only the product splitting a tag, rows of one product merge whatever their account.
        [Fact]
        public void ProductOnlyTotalsMergeAProductAcrossAccounts()
        {
            AutoAdjustBills objAdjust = Adjuster();
            // The account flag stays unset, so account is not a key of the totals.
            Set(objAdjust, "m_bProductNewRef", true);
            BillAdjustment[] arrRows = { Row(1, 100), Row(1, 50), Row(1, 30) };
            arrRows[0].iAccount = arrRows[1].iAccount = 1;
            arrRows[2].iAccount = 2;
            arrRows[0].iProduct = arrRows[2].iProduct = 1;
            arrRows[1].iProduct = 2;
            BillAdjustment[] arrTotal = Run<BillAdjustment[]>(objAdjust, "FormBreakupByTagData", "m_arrBreakupByTag", new object[] { arrRows });
            // Product 1 totals 100 + 30 = 130 across accounts 1 and 2, and product 2 keeps its 50.
            // The totals are listed in the order the products first appear.
            Assert.Equal(new[] { 130m, 50m }, arrTotal.Select(t => t.mBATDBaseCurrency));
        }

        // Over the tag's limit, the tag keeps what all the other bills of the tag hold.
        [Fact]
        public void OverTheTagLimitTheOtherBillsOfTheTagAreSummed()
        {
            AutoAdjustBills objAdjust = Adjuster();
            BillAdjustment[] arrBills = { Bill(1, 50), Bill(1, 40), Bill(1, 30) };
            // Each bill is marked as fully adjusted, 50 + 40 + 30 = 120 in all, against a tag
            // total of 100.
            foreach (BillAdjustment objBill in arrBills)
                objBill.mAAIDBaseCurrency = objBill.mBAIDInvoiceCurrency;
            BillAdjustment[] arrTags = { Row(1, 100) };
            Set(objAdjust, "m_arrPendingBills", arrBills);
            Set(objAdjust, "m_arrBreakupByTag", arrTags);
            // Over the limit the check returns false. The argument 0 marks the first bill, whose
            // 50 is left out of the tag's sum.
            Assert.False((bool)typeof(AutoAdjustBills).GetMethod("CheckAdjustmentAmountWithBreakupAmount", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(objAdjust, new object[] { 0 }));
            // The tag's adjusted amount becomes 40 + 30 = 70.
            Assert.Equal(70m, arrTags[0].mAAIDBaseCurrency);
        }

        // An advance on a bill with a discount gets a discount row of the discount alone.
        [Fact]
        public void TheDiscountRowOfAnAdvanceCarriesTheDiscount()
        {
            AutoAdjustBills objAdjust = Adjuster();
            BillAdjustment objBill = Bill(1, 500);
            // mAAdIDBaseCurrency, a field apart from mAAIDBaseCurrency, holds 480 of the 500 bill,
            // alongside 20 of discount.
            objBill.mAAdIDBaseCurrency = 480;
            objBill.dDiscountAmount = 20;
            Set(objAdjust, "m_arrPendingBills", new[] { objBill });
            Set(objAdjust, "m_arrBreakupByTag", new[] { Row(1, 500) });
            BillAdjustment[] arrOut = Run<BillAdjustment[]>(objAdjust, "OK", "m_arrAdjustedBills");
            // OK fills m_arrAdjustedBills with the bill row at 480 and a second row holding only
            // the 20 of discount.
            Assert.Equal(new[] { 480m, 20m }, arrOut.Select(b => b.mAAdIDBaseCurrency));
        }
    }
}
