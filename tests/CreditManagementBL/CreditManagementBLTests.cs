using System;
using System.IO;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.CreditManagement.BL;
using Xunit;

namespace Focus.Tests.CreditManagementBL
{
    // No SQL Server runs here: the job's error path when the company database can't be opened.
    public class CreditManagementBLTests
    {
        [Fact]
        public void PdcDocumentNamesReportTheFailureAndNoArray()
        {
            int iErrorNo = 0;
            string strError = string.Empty;
            PDCConversionDetails[] arrDocs = new PDCConversionDetails[0];
            new PDCToVoucherConversion().GetPDCDocNames(72, ref arrDocs, ref iErrorNo, ref strError);
            Assert.Equal(-1, iErrorNo);
            Assert.Null(arrDocs);
            Assert.NotEmpty(strError);
        }

        [Fact]
        public void AFailedLetterOfCreditExportLeavesItsFileFree()
        {
            string strError = string.Empty;
            Assert.Null(new LetterOfCredit().ExportLetterOfCredit_old(new SyncStatus(), 2, 0, 0, 72, ref strError, ""));
            new FileStream(Path.Combine(Path.GetTempPath(), "LetterOfCredit.xml"), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void AgeingAnalysisFailsWhenTheBillsCannotBeLoaded()
        {
            // Not a set of zero bands, which would show an indebted account as owing nothing.
            Assert.ThrowsAny<Exception>(() => new ManageCredit().GetAgeingAnalysis(5, 72, 1));
        }
    }
}
