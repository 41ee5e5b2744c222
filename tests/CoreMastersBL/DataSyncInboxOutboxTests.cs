using System.Collections.Generic;
using System.Reflection;
using Focus.CoreMasters.BL;
using Focus.Transactions.DataStructs;
using Xunit;

namespace Focus.Tests.CoreMastersBL
{
    // An inter-company voucher's line amounts are laid out for the target's voucher group before
    // posting (no server needed): a credit memo posted as a sales credit note swaps its sides, a
    // purchase posted as a sale puts the debit's size on the credit side.
    public class DataSyncInboxOutboxTests
    {
        private static decimal[] Fill(int iSrcVoucherType, int iTargetVoucherType, decimal[] arrAmounts)
        {
            int iCode = 0, iBook = 0;
            object[] arrArgs = { iSrcVoucherType, iTargetVoucherType, iCode, iBook, arrAmounts, new TransBody(), new List<TransBody>() };
            typeof(DataSyncInboxOutbox).GetMethod("FillDbCrAcountsForPosting", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(new DataSyncInboxOutbox(), arrArgs);
            return (decimal[])arrArgs[4];
        }

        [Fact]
        public void AmountsAreLaidOutForTheTargetVoucherGroup()
        {
            Assert.Equal(new decimal[] { -100, 100 }, Fill(0x1201, 0x1300, new decimal[] { 100, -100 }));
            Assert.Equal(new decimal[] { -250, 250 }, Fill(0x0F00, 0x1005, new decimal[] { 250, -250 }));
        }
    }
}
