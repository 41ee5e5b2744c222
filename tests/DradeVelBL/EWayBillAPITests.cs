using DradeVel.BL;
using Focus.GSTN.API.Models.EWayBill;
using Xunit;

namespace Focus.Tests.DradeVelBL
{
    public class EWayBillAPITests
    {
        // The e-way bill popup's request: without an access token from the GST access point (none
        // answers here) it fails with the reason and leaves the answer unset.
        [Fact]
        public void RequestWithoutAccessTokenFails()
        {
            EwaybillResponse objResponse = null;
            string sError = string.Empty;

            bool bSent = new BLEWaybill().EWaybillAPI(0, 3328, "INV/1", "010", "27AAACA1234A1Z5", "user", "pwd", "{}", "GENEWAYBILL", "Generate E Way Bill", "", "", "", false, ref objResponse, ref sError);

            Assert.False(bSent);
            Assert.Null(objResponse);
            Assert.StartsWith("AccessToken generation failed", sError);
        }

        // The JSON files are named after the document: characters a file name cannot hold go.
        [Fact]
        public void LegalFileNameFromDocumentNumber()
        {
            string sError = string.Empty;
            BL_General objBLGen = new BL_General();

            Assert.Equal("eWaybill_Cancel_INV_12_140509", objBLGen.GetLegalFileName("eWaybill_Cancel_INV/12_140509", ref sError));
            Assert.Equal(string.Empty, objBLGen.GetLegalFileName("/:*", ref sError));
            Assert.NotEqual(string.Empty, sError);
        }

        // The portal's error list when no portal answers: one try, and an empty list back.
        [Fact]
        public void ErrorListWithoutPortalComesBackEmpty()
        {
            var call = System.Threading.Tasks.Task.Run(() => new BLEWaybill().GetErrorList("27AAACA1234A1Z5", "", ""));

            Assert.True(call.Wait(System.TimeSpan.FromSeconds(30)));
            Assert.Empty(call.Result);
        }
    }
}
