/*
 * Calls Filter jobs for company 72 with nothing to answer them and checks how each signals
 * failure: the option text comes back empty, with status 0 and an error message. Unreadable
 * barcode templates come back as one entry whose id is '!'. The grid customization save returns a
 * false status and a message, and the barcode generator save returns non-empty error text.
 */
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Xunit;

namespace Focus.Tests.Common
{
    // No SQL Server runs here: the filter jobs are followed to their error paths.
    public class FilterTests
    {
        [Fact]
        public void OptionTextReportsTheFailureInStatusAndMessage()
        {
            // Status starts at 1 and the error at null, so the asserts show that the job itself
            // set both through the ref parameters.
            int iStatus = 1;
            string strError = null;
            Assert.Equal("", new Filter().getOptionCtrlText(72, "mCore_Product", "iMasterId", "sName", 5, ref iStatus, ref strError));
            Assert.Equal(0, iStatus);
            Assert.False(string.IsNullOrEmpty(strError));
        }

        [Fact]
        public void BarcodeTemplatesThatCannotBeReadComeBackAsOneBangEntry()
        {
            BarCodeTemplate[] arrTemplates = new Filter().LoadBarCode(72);
            Assert.Single(arrTemplates);
            Assert.Equal('!', arrTemplates[0].TemplateId);
            // Loading one template's data fails with the same '!' marker as the template list.
            Assert.Equal('!', new Filter().LoadBarCodeData('0', 72).TemplateId);
        }

        [Fact]
        public void SavesThatCannotOpenTheDatabaseReturnTheirError()
        {
            GridCustomizationRetData objRet = new Filter().saveGridCustomizationHeader(72, new GridCustomizationHeader { ScreenId = 5, ScreenName = "Sales" });
            Assert.False(objRet.bStatus);
            Assert.False(string.IsNullOrEmpty(objRet.strErrorMessage));
            Assert.False(string.IsNullOrEmpty(new Filter().SaveBarCodeGenerator(new BarCodeGenerator { TemplateId = '1', InitialString = "AB" }, 72)));
        }
    }
}
