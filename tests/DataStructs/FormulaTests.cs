/*
 * Tests of expression evaluation with caller-supplied variables, and of stepping a trailing number
 * back by one.
 */
using Focus.Common.DataStructs;
using Xunit;

namespace Focus.Tests.DataStructs
{
    // The voucher entry screen's field formulas: unknown variables are asked for through
    // ValueNeeded, a rule's condition is wrapped as "cond?1:0"; batch numbers count back.
    public class FormulaTests
    {
        [Fact]
        public void Result_AsksForUnknownVariablesAndEvaluatesConditions()
        {
            FFormula objFormula = new FFormula(CalendarType.Gregorian);
            // The handler answers only "qty"; every other name gets null.
            objFormula.ValueNeeded += (s, v) => v.Value = v.Var == "qty" ? 4m : (object)null;
            objFormula.AddVar("rate", 2.5);
            // 4 from the handler times the added 2.5 gives "10".
            Assert.Equal("10", objFormula.Result("qty*rate", false));
            Assert.Equal("1", objFormula.Result("(qty>3)&&(rate==2.5)?1:0", false));
            Assert.Equal("0", objFormula.Result("qty<=3||rate!=2.5?1:0", false));
            // The handler gives "gross" null, so Result throws.
            Assert.Throws<System.FormatException>(() => objFormula.Result("qty+gross", false));
            // The repeated "qty" is listed once, in first-seen order.
            Assert.Equal(new[] { "qty", "rate" }, objFormula.GetVariables("qty*rate+qty", true));
        }

        [Fact]
        public void GetPrevNo_CountsTheTrailingDigitsBack()
        {
            // 010 becomes 009, keeping the digit width.
            Assert.Equal("B009", FConvert.GetPrevNo("B010"));
            // A trailing zero cannot count lower, so the number is unchanged.
            Assert.Equal("B0", FConvert.GetPrevNo("B0"));
            Assert.Equal("LOT", FConvert.GetPrevNo("LOT"));
        }
    }
}
