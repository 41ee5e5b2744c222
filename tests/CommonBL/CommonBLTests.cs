using Focus.Common.BL;
using Focus.Common.DataStructs;
using Xunit;

namespace Focus.Tests.CommonBL
{
    // No SQL Server runs here: these follow the jobs' error paths when the company database can't
    // be opened.
    public class CommonBLTests
    {
        [Fact]
        public void RegularExpressionsComeBackEmptyAndAreNotSavedWithoutTheDatabase()
        {
            Regex objRegex = new Regex();
            Assert.Empty((string[][])Compression.DeConvert(objRegex.LoadRegexValues(72)));
            Param objRows = Compression.Convert(new[] { new[] { "PAN", "[A-Z]{5}[0-9]{4}[A-Z]", "PAN number", "ABCDE1234F" } });
            Assert.False(objRegex.SaveRegexValues(objRows, 72));
        }

        [Fact]
        public void RibbonLoadReportsTheFailureInTheFormName()
        {
            RibbonStructure objRibbon = new RibbonCustomization().GetRibbonDetails("frmSales", 1, 72);
            Assert.StartsWith("!", objRibbon.FormName);
        }

        [Fact]
        public void DriveUploadSkipsEmptyNamesAndReportsFailuresWithBang()
        {
            GoogleDriveFilesRepository objDrive = new GoogleDriveFilesRepository();
            Assert.Equal(string.Empty, objDrive.UploadFileToGoogleDrive("", "a.pdf", "user"));
            Assert.StartsWith("!", objDrive.UploadFileToGoogleDrive("a.pdf", "a.pdf", "user"));
        }
    }
}
