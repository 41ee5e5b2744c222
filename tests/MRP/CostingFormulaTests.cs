/*
 * Checks CFormula and Utilities.Formula. Variables go in by AddVar, and the result comes back as
 * text at index 1 of the array that Result returns. The cases cover precedence, left-to-right
 * grouping, spaces, a minus before a group, a comparison inside ?: and adding a variable twice.
 */
using DravaTra.BL;
using Xunit;

namespace Focus.Tests.MRP
{
    // The MRP costing/capacity formula evaluator (020's CFormula) that PreSchedulePlan feeds
    // with the stored resource formulas.
    public class CostingFormulaTests
    {
        /// <summary>
        /// vars holds name/value pairs flattened into one array. Each value is unboxed as double,
        /// so callers must pass double literals such as 20.0; a boxed int would throw
        /// InvalidCastException. The result text is parsed with the invariant culture, so the
        /// machine's culture can't change the decimal mark it expects.
        /// </summary>
        static double Eval(string formula, params object[] vars)
        {
            CFormula f = new CFormula();
            for (int i = 0; i < vars.Length; i += 2) f.AddVar((string)vars[i], (double)vars[i + 1]);
            return double.Parse(f.Result(formula)[1], System.Globalization.CultureInfo.InvariantCulture);
        }

        [Fact]
        public void ResourceCostFromQuantityAndRates()
        {
            // 20 × 12 + 10 = 250.
            Assert.Equal(250.0, Eval("qty*sta+bqty", "qty", 20.0, "sta", 12.0, "bqty", 10.0), 6);
        }

        [Fact]
        public void OperatorsGroupLeftToRightAndByPrecedence()
        {
            // Left to right: (10 − 3) − 2 = 5, not 10 − (3 − 2) = 9.
            Assert.Equal(5.0, Eval("sta-stb-stc", "sta", 10.0, "stb", 3.0, "stc", 2.0), 6);
            // (12 / 3) / 2 = 2, not 12 / (3 / 2) = 8.
            Assert.Equal(2.0, Eval("sta/stb/stc", "sta", 12.0, "stb", 3.0, "stc", 2.0), 6);
            // Multiplication binds first: 2 + 12 = 14.
            Assert.Equal(14.0, Eval("sta+stb*stc", "sta", 2.0, "stb", 3.0, "stc", 4.0), 6);
            Assert.Equal(20.0, Eval("(sta+stb)*stc", "sta", 2.0, "stb", 3.0, "stc", 4.0), 6);
        }

        // The capacity formulas of advance scheduling (021's Formula) with spaces around the
        // operators and comparisons, and with a minus before a group.
        [Fact]
        public void CapacityFormulaReadsSpacesAndNegatedGroups()
        {
            DravaTra.DataStructs.Utilities.Formula f = new DravaTra.DataStructs.Utilities.Formula();
            f.AddVar("qty", 20);
            f.AddVar("sta", 12);
            // 20 × 12 + 12 = 252, compared as text with no decimal part.
            Assert.Equal("252", f.Result("qty * sta + 12")[1]);
            Assert.Equal("-32", f.Result("-(qty+sta)")[1]);
            // 20 > 10 holds, so ?: picks 5.
            Assert.Equal("5", f.Result("qty > 10 ? 5 : 7")[1]);
        }

        [Fact]
        public void SpacesAroundNamesAndOperatorsAreIgnored()
        {
            Assert.Equal(250.0, Eval(" qty * sta + bqty ", "qty", 20.0, "sta", 12.0, "bqty", 10.0), 6);
            // −(2 + 3) = −5, with a leading space before the minus.
            Assert.Equal(-5.0, Eval(" -(sta + stb)", "sta", 2.0, "stb", 3.0), 6);
        }

        [Fact]
        public void AddingAVariableAgainOverwritesIt()
        {
            CFormula f = new CFormula();
            f.AddVar("qty", 1);
            f.AddVar("qty", 7);
            // 7 × 3 = 21, because the second AddVar replaced the 1.
            Assert.Equal(21.0, double.Parse(f.Result("qty*3")[1], System.Globalization.CultureInfo.InvariantCulture), 6);
        }
    }
}
