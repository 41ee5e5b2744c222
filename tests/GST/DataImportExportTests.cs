using DradeVel.IXVEBEX;
using Focus.Tests.Web;
using Xunit;

namespace Focus.Tests.GST
{
    public class DataImportExportTests
    {
        // The web import turns a master field's text into its stored code: case and outer spaces
        // do not count; an unknown text gives -1 and the allowed names.
        [Fact]
        public void MasterFieldTextGivesItsCodeAndUnknownListsTheAllowed()
        {
            var objImpExp = WebSession.Make(() => new DataImportExportW());
            string sAll = "";

            Assert.Equal(6, objImpExp.GetMasterDefaultFieldValue("iAccountType", " VENDOR ", ref sAll));
            Assert.Equal("", sAll);
            Assert.Equal(-1, objImpExp.GetMasterDefaultFieldValue("ClaimRefund", "Maybe", ref sAll));
            Assert.Equal("NA,No,Yes", sAll);
        }
    }
}
