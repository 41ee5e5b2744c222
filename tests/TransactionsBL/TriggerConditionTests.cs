using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Xunit;

namespace Focus.Tests.TransactionsBL
{
    // Whether a voucher trigger fires: its filter conditions on the voucher's fields (no server needed).
    public class TriggerConditionTests
    {
        private static AdvanceFilterQuery Cond(int iField, int iOperator, string strValue, int iConjunction)
        {
            return new AdvanceFilterQuery { FieldId = iField, Operator = iOperator, CompareValue = strValue, Conjunction = iConjunction };
        }

        [Fact]
        public void ConditionsReadHeaderThenAnyRowAndJoinByConjunction()
        {
            Transaction objTrans = new Transaction();
            objTrans.HeaderExtra = new[] { new IdNamePair(5, "North", "North") };
            TransBody objRow1 = new TransBody { BodyExtra = new[] { new IdNamePair(9, "40", 40m) } };
            TransBody objRow2 = new TransBody { BodyExtra = new[] { new IdNamePair(9, "250", 250m) } };
            objTrans.BodyData = new[] { objRow1, objRow2 };
            Focus.Transactions.BL.Transactions objBL = new Focus.Transactions.BL.Transactions();
            // header equal; a row above 100 (numbers compared as numbers: "40" > "100" as text); no row below 10
            bool[] arrMet = objBL.GetConditions(objTrans, new[] { Cond(5, 0, "north", 0), Cond(9, 2, "100", 0), Cond(9, 3, "10", 0) }, 1, false);
            Assert.Equal(new[] { true, true, false, false }, arrMet);
            // "or" lets the last condition's failure pass
            Assert.Equal(new[] { true }, objBL.GetConditions(objTrans, new[] { Cond(9, 3, "10", 0), Cond(5, 6, "ort", 1) }, 1, true));
        }
    }
}
