/*
 * Runs Common.BL jobs with nothing to answer them and checks how each signals failure. Regex rows
 * come back empty and their save returns false, and the ribbon form name starts with '!'. A Drive
 * upload returns an empty string for an empty name and text starting with '!' otherwise.
 * Favourites missing user or voucher type are refused, and the company list is empty with its
 * reason. AddJoins is tested on text alone: where it places the tree joins in a master query.
 */
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Xunit;
using Utilities = Focus.Common.BL.Utilities;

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
            // LoadRegexValues returns packed data; DeConvert unpacks it, and the cast expects an
            // array of string rows, here with none.
            Assert.Empty((string[][])Compression.DeConvert(objRegex.LoadRegexValues(72)));
            // The rows to save go in packed with Compression.Convert, one string array of four
            // values per row.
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
            // The first argument empty gives an empty string rather than a '!' failure, so a
            // skipped upload can be told apart from a failed one.
            Assert.Equal(string.Empty, objDrive.UploadFileToGoogleDrive("", "a.pdf", "user"));
            Assert.StartsWith("!", objDrive.UploadFileToGoogleDrive("a.pdf", "a.pdf", "user"));
        }

        [Fact]
        public void MasterTreeJoinsGoBeforeTheWhereClause()
        {
            string strQuery = new Focus.Common.BL.Utilities().AddJoins("select a.sName from vmCore_Product a where a.iStatus = 0", "vmCore_Product", 75);
            // The pattern wants six left joins to mCore_ProductTreeDetails, l1 to l6, each linking
            // the previous alias's iParentId to the next iMasterId. The last join is also limited
            // to iTreeId 0, and all of them come before the original where clause; (?s:.*) lets
            // the middle joins span lines.
            Assert.Matches(@"^select a\.sName from vmCore_Product a left join mCore_ProductTreeDetails l1 on a\.iParentId = l1\.iMasterId(?s:.*)left join mCore_ProductTreeDetails l6 on l5\.iParentId = l6\.iMasterId and l6\.iTreeId = 0\s*where a\.iStatus = 0$", strQuery);
        }

        [Fact]
        public void FavouritesWithoutUserOrVoucherTypeAreRefused()
        {
            Focus.Common.BL.Utilities objUtilities = new Focus.Common.BL.Utilities();
            // Each favourite lacks one of the two fields: the save has only UserId, the update
            // only VoucherType.
            Assert.Equal("Invalid input data", objUtilities.SaveUserFavorite(new UserVoucherFavorite { UserId = 1 }, UserFavoriteType.View, 75));
            Assert.Equal("Invalid input data", objUtilities.UpdateUserFavorite(new UserVoucherFavorite { VoucherType = 5 }, 75));
        }

        [Fact]
        public void CompanyListIsEmptyWithTheReasonWhenTheServerCannotBeReached()
        {
            string strError = null;
            // The error text is passed by ref and must come back filled when the returned list is
            // empty.
            Assert.Empty(new Focus.Common.BL.Utilities().GetCompanyIdList(ref strError));
            Assert.False(string.IsNullOrEmpty(strError));
        }
    }
}
