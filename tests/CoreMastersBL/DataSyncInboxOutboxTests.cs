using System.Collections.Generic;
using System.Reflection;
using Focus.CoreMasters.BL;
using Focus.CoreMasters.DataStructs;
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

        [Fact]
        public void ReversingJournalOfItsOwnNumberPostsAsAReversingJournal()
        {
            // A reversing journal type (class 0x5A00, number 1) posted as a credit note: a positive
            // first-row amount makes the first row's account the debit side, in Code.
            Transaction objSrc = new Transaction();
            objSrc.Header.VoucherType = 0x5A01;
            objSrc.BodyData = new[] { new TransBody { Code = 10, Amounts = new decimal[] { 100, -100 } }, new TransBody { Code = 20, Amounts = new decimal[] { -100, 100 } } };
            Transaction objMapped = new Transaction();
            objMapped.Header.VoucherType = 0x1701;
            IOMappingData objMapping = new IOMappingData { objAccountMapping = new[] { new AccProdMapping { MappedMasterId = 10, CurrentMasterId = 1 }, new AccProdMapping { MappedMasterId = 20, CurrentMasterId = 2 } } };
            List<TransBody> lstBody = new List<TransBody>();
            int iErrorNo = 0;
            string strError = "";
            Assert.True(new DataSyncInboxOutbox().FormDebitOrCreditNoteBodyFromJournals(objMapping, objSrc, objMapped, ref lstBody, ref iErrorNo, ref strError));
            Assert.Equal(new[] { 1, 2 }, new[] { lstBody[0].Code, lstBody[0].Book });
        }
    }
}
