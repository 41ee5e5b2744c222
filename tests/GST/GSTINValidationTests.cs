using System;
using DradeVel.BL;
using Xunit;

namespace Focus.Tests.GST
{
    public class GSTINValidationTests
    {
        // A party's GSTIN as the returns check it: the regular 15-character form (any case), the
        // special forms (UN bodies, …); a short regular number fails; no number at all throws.
        [Fact]
        public void RegularAndSpecialFormsPassShortFails()
        {
            var be = new BussinessEntities();

            Assert.True(be.IsValidGSTIN("27abcde1234f1z5"));
            Assert.True(be.IsValidGSTIN("0717USA00001UN5"));
            Assert.False(be.IsValidGSTIN("27ABCDE1234F1Z"));
            Assert.Throws<NullReferenceException>(() => be.IsValidGSTIN(null));
        }

        // A tax amount is a number with at most two decimals; a whole number is one.
        [Fact]
        public void WholeNumberTaxAmountIsValid()
        {
            Assert.True(new BussinessEntities().IsValidTaxRatesAmounts("12"));
        }
    }
}
