/*
 * Checks business-layer rules of core transactions: deep copying of lists, the printer
 * configuration save's check of deleted ids, the budget product clash check, the loading of a
 * budget transfer and the authorization status update. Private members are reached by reflection.
 * Database-bound paths run over NotedDb, which records each SQL statement in Sql and answers reads
 * from tables set up with Answer and from its Scalar delegate, so the tests assert on the
 * statements issued rather than on a server.
 */
using System.Collections.Generic;
using System.Data;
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
            // Both entries of the source list are one object, so the copy must map that object to
            // a single new one: lstCopy[1] being the same instance as lstCopy[0] shows that shared
            // references stay shared instead of being copied once per slot.
            List<IdNamePair> lstCopy = new List<IdNamePair> { objPair, objPair }.DeepCopy();
            Assert.NotSame(objPair, lstCopy[0]);
            Assert.Same(lstCopy[0], lstCopy[1]);
            Assert.Equal("Cash", lstCopy[1].Name);
        }

        // A deleted-row list that is not all numbers stops the save before any statement runs.
        [Fact]
        public void PrinterConfigurationSaveRejectsANonNumericDeletedId()
        {
            string strError = string.Empty;
            PrinterConfigHeader objHeader = new PrinterConfigHeader { lstPrinterConfig = new List<PrinterConfig>() };
            // The deleted ids arrive as one comma-separated string, where "x" is the entry that is
            // not a number.
            Assert.False(new POSPrinterConfiguration().SavePosPrinterConfiguration(objHeader, "3, x", ref strError, 72));
            Assert.NotEmpty(strError);
        }

        // A budget row without a product clashes only with another row of its tags and account.
        [Fact]
        public void BudgetRowWithoutProductClashesOnlyWithARowOfItsCombination()
        {
            MethodInfo objCheck = typeof(Budget).GetMethod("BudgetRowDetailsProductValidation", BindingFlags.NonPublic | BindingFlags.Instance);
            // The first row has account 4 and tag 2 but no product, and the second has product 3
            // on account 5, so nothing clashes and the check returns null rather than an empty
            // list.
            List<BudgetDetails> lstRows = new List<BudgetDetails> { new BudgetDetails { AccountId = 4, Tag1 = 2 }, new BudgetDetails { AccountId = 5, ProductId = 3 } };
            Assert.Null(objCheck.Invoke(new Budget(), new object[] { lstRows, string.Empty }));
            lstRows.Add(new BudgetDetails { AccountId = 4, Tag1 = 2, ProductId = 3 });
            // The added row has the same account 4 and tag 2 as the productless row, and the check
            // now returns two messages.
            Assert.Equal(2, ((List<string>)objCheck.Invoke(new Budget(), new object[] { lstRows, string.Empty })).Count);
        }

        // A budget's transfer is loaded from the budget's newest transfer (revise 7 here), one
        // body per From and To pair.
        [Fact]
        public void TransferBudgetLoadsTheRowsOfItsNewestTransfer()
        {
            var objDb = new NotedDb();
            // Any Count(*) read answers 1, and the top-1 revise read answers 7, which leads to the
            // rows table set for "where iReviseId=7"; every other scalar read gives null.
            objDb.Scalar = strSql => strSql.Contains("Count(*)") ? 1 : strSql.Contains("top 1 A.iReviseId") ? (object)7 : null;
            DataTable tblRows = objDb.Answer("where iReviseId=7", "iBudgetConfirmId", "iAccountId", "Account", "iProductId", "Product", "iTag1", "Tag1Name", "iTag2", "Tag2Name", "iTag3", "Tag3Name", "fQuantity", "fValue", "iMainBudgetConfirmId");
            // Row 12 points back to row 11 through iMainBudgetConfirmId, so the -500 Rent row and
            // the +500 Travel row form one From and To pair, and Travel is the To side.
            tblRows.Rows.Add(11, 4, "Rent", 0, "", 0, "", 0, "", 0, "", 0m, -500m, 0);
            tblRows.Rows.Add(12, 5, "Travel", 0, "", 0, "", 0, "", 0, "", 0m, 500m, 11);
            string strError = string.Empty;
            ReviseBudget objTransfer = objDb.Into(new Budget(), "m_objDB").LoadTransferBudget(72, 3, ref strError);
            Assert.Equal("Travel", Assert.Single(objTransfer.lstTransferBudgetBody).TransferBudgetTo.Account);
        }

        // A level that needs all its stages: one passed stage does not settle the budget line.
        [Fact]
        public void OneStageOfALevelNeedingAllLeavesTheBudgetLinePending()
        {
            var objDb = new NotedDb();
            // Auth 21 has 1 of 1 authorised, revise 9, node 31 and detail 15; the first argument
            // is the text that selects the query this table answers.
            objDb.Answer("AuthorisedCount", "iAuthId", "AuthorisedCount", "TotalCount", "iUserSelectionTypeId", "fPercentage", "iRevisonReviseId", "iAuthNodeId", "iAuthorizationMode", "iKeepUnpostedFinalStatus", "iDetailId")
                .Rows.Add(21, 1, 1, 0, 0m, 9, 31, 0, 0, 15);
            // Any scalar read whose SQL mentions FlagStatus gives 0, and all other scalar reads
            // give null.
            objDb.Scalar = strSql => strSql.Contains("FlagStatus") ? (object)0 : null;
            Budget objBudget = objDb.Into(new Budget(), "m_objDB");
            // strSeqNos is set to "15", the same detail id as the auth row's iDetailId and the
            // DetailId of the BudgetAuth argument.
            typeof(Budget).GetField("strSeqNos", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(objBudget, "15");
            object[] arrArgs = { 2, objDb.Transaction(), 0, string.Empty, 72, string.Empty, 0, new BudgetAuth { RevisonReviseId = 9, DetailId = 15 } };
            typeof(Budget).GetMethod("UpdateAuthorizationDetailsStatus", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(objBudget, arrArgs);
            // The auth row is marked with status 1, but no update of mCore_Budget_Details is
            // issued.
            Assert.Contains(objDb.Sql, strSql => strSql.Contains("update tCore_BudgetAuth set iStatus=1 where iAuthId=21"));
            Assert.DoesNotContain(objDb.Sql, strSql => strSql.Contains("update mCore_Budget_Details"));
        }
    }
}
