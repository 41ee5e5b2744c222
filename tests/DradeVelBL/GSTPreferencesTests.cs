using System.Linq;
using DradeVel.BL;
using DradeVel.IXVEBEX;
using Xunit;

namespace Focus.Tests.DradeVelBL
{
    public class GSTPreferencesTests
    {
        // The preferences' voucher mapping grid shows each mapping's nature of document by its id
        // in the list of the voucher's kind: the ISD entry (id 4) comes first in the inward list
        // (kind 5) and is the only entry of kind 6, which an ISD mapping of any other kind reads.
        [Fact]
        public void NatureOfDocumentNamesAreFoundById()
        {
            string sError = "";
            BLPreferences objPref = new BLPreferences();
            Assert.Equal(new[] { 0, 4, 1, 2 }, objPref.GetNatureOfDocumentListByType(5, ref sError).Select(x => x.ID));
            Assert.Equal("Inward-ISD", objPref.GetNatureOfDocumentListByType(6, ref sError).Single(x => x.ID == 4).Name);
            Assert.Equal("Delivery Notes", objPref.GetNatureOfDocumentListByType(1, ref sError).Single(x => x.ID == 3).Name);
        }

        // A stored nature of document that the voucher's list lacks (3, with the list of type 2)
        // shows no name, and the lookup reports no error.
        [Fact]
        public void NatureOfDocumentMissingFromListGivesEmptyName()
        {
            string sError = "";
            BLPreferences objPref = new BLPreferences();
            Assert.Equal("", objPref.GetNatureOfDocument(0, "B2B", 3, ref sError));
            Assert.Equal("", sError);
        }

        // The web preferences' voucher mapping keeps a tax field's accounts as chosen: the debit
        // account becomes the mapping's debit account and the credit account its credit one.
        [Fact]
        public void WebVoucherMappingKeepsDebitAndCreditAccounts()
        {
            var objMap = new PreferenceVM().FocusFields(0, new[] { "CGST" }, new[] { "CGST" }, new[] { 11 }, new[] { 22 }, 0).Single();
            Assert.Equal(11, objMap.iDrAccount);
            Assert.Equal(22, objMap.iCrAccount);
        }
    }
}
