/*
 * Covers three pieces. The DeepCopy list extension must keep shared references shared.
 * POSPrinterConfiguration's save must refuse a deleted-id list that is not all numbers. Budget's
 * private row check, called through reflection, finds clashes among rows.
 */
using System.Collections.Generic;
using System.Reflection;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;
using Xunit;
using Budget = Focus.CoreTransaction.BL.Budget;

namespace Focus.Tests.CoreTransactionBL
{
    public class CoreTransactionBLTests
    {
        [Fact]
        public void DeepCopyMakesNewObjectsAndKeepsSharedOnesShared()
        {
            IdNamePair objPair = new IdNamePair(5, "Cash");
            // Putting the same pair in twice lets the test see whether sharing survives the copy.
            List<IdNamePair> lstCopy = new List<IdNamePair> { objPair, objPair }.DeepCopy();
            Assert.NotSame(objPair, lstCopy[0]);
            // Both slots point to one new copy, so the copy keeps the object graph's shape rather
            // than cloning each slot separately.
            Assert.Same(lstCopy[0], lstCopy[1]);
            Assert.Equal("Cash", lstCopy[1].Name);
        }

        // A deleted-row list that is not all numbers stops the save before any statement runs.
        [Fact]
        public void PrinterConfigurationSaveRejectsANonNumericDeletedId()
        {
            string strError = string.Empty;
            PrinterConfigHeader objHeader = new PrinterConfigHeader { lstPrinterConfig = new List<PrinterConfig>() };
            // The "x" in the list makes the save return false, with the reason written into
            // strError.
            Assert.False(new POSPrinterConfiguration().SavePosPrinterConfiguration(objHeader, "3, x", ref strError, 72));
            Assert.NotEmpty(strError);
        }

        // A budget row without a product clashes only with another row of its tags and account.
        [Fact]
        public void BudgetRowWithoutProductClashesOnlyWithARowOfItsCombination()
        {
            // BudgetRowDetailsProductValidation is a non-public instance method that takes the row
            // list and a string and returns null or a list of messages.
            MethodInfo objCheck = typeof(Budget).GetMethod("BudgetRowDetailsProductValidation", BindingFlags.NonPublic | BindingFlags.Instance);
            List<BudgetDetails> lstRows = new List<BudgetDetails> { new BudgetDetails { AccountId = 4, Tag1 = 2 }, new BudgetDetails { AccountId = 5, ProductId = 3 } };
            // An account-and-tag row and an account-and-product row do not clash, and the result
            // is null rather than an empty list.
            Assert.Null(objCheck.Invoke(new Budget(), new object[] { lstRows, string.Empty }));
            lstRows.Add(new BudgetDetails { AccountId = 4, Tag1 = 2, ProductId = 3 });
            // The added row shares account 4 and Tag1 2 with the first row, and the check then
            // returns two messages.
            Assert.Equal(2, ((List<string>)objCheck.Invoke(new Budget(), new object[] { lstRows, string.Empty })).Count);
        }
    }
}
