/*
 * Each test calls a static method of the transactions business class with literal inputs and
 * compares the returned enum, string or decimal; no state is shared between tests.
 */
using System;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Xunit;
using TransBL = Focus.Transactions.BL.Transactions;

namespace Focus.Tests.TransactionsBL
{
    // Rules of skids, batch numbers and exchange rates the voucher service applies (no server needed).
    public class StockRulesTests
    {
        [Fact]
        public void SkidTakesOneProductAndOneBatch()
        {
            // A null first argument gives SkidNotFound, and with the third argument false any
            // product and batch pass. Otherwise the product must match first, then the batch, and
            // "b1" against "B1" shows the batch match ignores case.
            Assert.Equal(SkidAllocationRestriction.SkidNotFound, TransBL.SkidRestriction(null, "", false, 5, "B1"));
            Assert.Equal(SkidAllocationRestriction.Allowed, TransBL.SkidRestriction(9, "B9", false, 5, "B1"));
            Assert.Equal(SkidAllocationRestriction.OtherProduct, TransBL.SkidRestriction(9, "B1", true, 5, "B1"));
            Assert.Equal(SkidAllocationRestriction.OtherBatch, TransBL.SkidRestriction(5, "B2", true, 5, "b1"));
            Assert.Equal(SkidAllocationRestriction.Allowed, TransBL.SkidRestriction(5, "b1", true, 5, "B1"));
        }

        [Fact]
        public void BatchNumberJoinsPartsInSequenceAndCutsThem()
        {
            BatchCodeGeneration[] arrParts =
            {
                new BatchCodeGeneration { Sequence = 2, Type = 0 },
                new BatchCodeGeneration { Sequence = 1, Type = 1, FieldValue = "LOT-" },
                new BatchCodeGeneration { Sequence = 3, Type = 2, StartPosition = 3, NumberOfChars = 6 }
            };
            // Parts are joined by Sequence, not array order: "LOT-", then "010" from "009", then
            // the six characters from position 3 of the date part, "261214".
            Assert.Equal("LOT-010261214", TransBL.BatchNo(arrParts, "009", new DateTime(2026, 12, 14)));
        }

        [Fact]
        public void RateDefinedAsBaseIsInverted()
        {
            Assert.Equal(4m, TransBL.CurrencyValue(true, 4m));
            // With false the rate is inverted: 1 / 4 = 0.25.
            Assert.Equal(0.25m, TransBL.CurrencyValue(false, 4m));
        }
    }
}
