/*
 * Checks Budget.CheckByBudgetType. It accepts or rejects an import row according to the fields
 * that the budget type needs. When it accepts a row, it zeroes in place the amount that the type
 * does not keep.
 */
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;
using Xunit;
using Budget = Focus.CoreTransaction.BL.Budget;

namespace Focus.Tests.CoreTransactionBL
{
    // A budget row's import check: the fields its kind needs, the amount it does not keep zeroed (no server needed).
    public class BudgetImportTests
    {
        [Fact]
        public void RowsNeedTheirKindsFieldsAndLoseTheAmountTheyDoNotKeep()
        {
            Budget objBudget = new Budget();
            BudgetDetails objAccount = new BudgetDetails { AccountId = 4, Value = 100, Quantity = 7 };
            Assert.True(objBudget.CheckByBudgetType(BudgetType.AccountOnly, objAccount));
            // AccountOnly keeps Value and clears Quantity, so 7 becomes 0.
            Assert.Equal(0, objAccount.Quantity);

            BudgetDetails objQty = new BudgetDetails { ProductId = 2, Value = 50, Quantity = 3 };
            Assert.True(objBudget.CheckByBudgetType(BudgetType.ProductQuantityOnly, objQty));
            // ProductQuantityOnly keeps Quantity and clears Value, so 50 becomes 0.
            Assert.Equal(0, objQty.Value);

            // A row with no Value fails ProductQuantityValue, a row with no product fails
            // ProductValueOnly, and the account-only row, which has no product, fails Both.
            Assert.False(objBudget.CheckByBudgetType(BudgetType.ProductQuantityValue, new BudgetDetails { ProductId = 2, Quantity = 3 }));
            Assert.False(objBudget.CheckByBudgetType(BudgetType.ProductValueOnly, new BudgetDetails { AccountId = 4, Value = 9 }));
            Assert.False(objBudget.CheckByBudgetType(BudgetType.Both, objAccount));
        }
    }
}
