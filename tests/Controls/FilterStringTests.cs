/*
 * Checks FilterCommon.GetFilterString, which turns AdvanceFilterQuery conditions into a SQL WHERE
 * clause. Condition builds one condition that compares a field with a literal value, with the
 * conjunction and operator passed as raw ints.
 */
using FControls;
using Focus.Common.DataStructs;
using Xunit;

namespace Focus.Tests.Controls
{
    public class FilterStringTests
    {
        private static AdvanceFilterQuery Condition(int iConjunction, string strField, int iOperator, MasterDataType type, string strValue)
        {
            // CompareWith.Value makes CompareValue a literal to compare against, rather than a
            // reference to another field.
            return new AdvanceFilterQuery { Conjunction = iConjunction, Name = strField, Operator = iOperator, iValueType = type, CompareWith = (int)CompareWith.Value, CompareValue = strValue };
        }

        [Fact]
        public void AdvancedFilterBecomesTheWhereClause()
        {
            string strWhere = FilterCommon.GetFilterString(new[]
            {
                Condition(0, "sName", 0, MasterDataType.String, "O'Neil"),
                Condition(2, "fQty", 3, MasterDataType.Numeric, "12"),
                Condition(6, "sCode", 6, MasterDataType.String, null),
            });

            // Trace of the three conditions. Conjunction 0 on the first adds nothing, and operator
            // 0 on a string gives = N'...' with the apostrophe doubled. Conjunction 2 gives AND,
            // and operator 3 gives > with the number left unquoted. Conjunction 6 gives OR, and
            // operator 6 gives the empty-or-blank test, which ignores the value. The clause ends
            // in a space.
            Assert.Equal("WHERE sName = N'O''Neil' AND fQty > 12 OR (ISNULL(sCode, '') = '' OR LEN(LTRIM(RTRIM(sCode))) = 0) ", strWhere);
        }

        [Fact]
        public void NumbersThatDoNotParseAreComparedAsZeroAndNoConditionsGiveNoClause()
        {
            // A numeric value that does not parse is compared as 0, so its text never reaches the
            // clause; operator 4 is <=.
            Assert.Equal("WHERE fQty <= 0 ", FilterCommon.GetFilterString(new[] { Condition(0, "fQty", 4, MasterDataType.Numeric, "1 OR 1=1") }));
            // No conditions give an empty string, not a bare WHERE.
            Assert.Equal(string.Empty, FilterCommon.GetFilterString(new AdvanceFilterQuery[0]));
        }

        [Fact]
        public void AConditionThatCannotBeBuiltGivesNoPartialClause()
        {
            // A string equality with a null value throws, so no half-built clause comes back.
            Assert.ThrowsAny<System.Exception>(() => FilterCommon.GetFilterString(new[] { Condition(0, "sName", 0, MasterDataType.String, null) }));
        }
    }
}
