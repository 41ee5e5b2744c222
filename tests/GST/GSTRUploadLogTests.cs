using System;
using System.Collections.Generic;
using System.IO;
using DradeVel.BL;
using DradeVel.DataStructs;
using Xunit;

namespace Focus.Tests.GST
{
    public class GSTRUploadLogTests
    {
        // The return upload's log file holds only the last upload: each line of the message is
        // stamped with the time and the title; a second upload replaces the first.
        [Fact]
        public void UploadLogStampsEveryLineAndKeepsOnlyTheLastUpload()
        {
            var bl = new BL_General();
            string path = AppDomain.CurrentDomain.BaseDirectory + "DradeVelLog" + "\\" + "gst_upload_test.txt";

            bl.GSTRUploadLog("GSTR1", "old", "gst_upload_test.txt");
            bl.GSTRUploadLog("GSTR1", "B2B saved" + Environment.NewLine + "HSN failed", "gst_upload_test.txt");
            string[] lines = File.ReadAllLines(path);
            File.Delete(path);

            Assert.Equal(2, lines.Length);
            Assert.EndsWith(" [GSTR1] B2B saved", lines[0]);
            Assert.EndsWith(" [GSTR1] HSN failed", lines[1]);
        }

        // The uploaded vouchers' filing status is saved with one statement on the company's
        // database; with no server behind it the save reports the failure (-1 and its message)
        // instead of the statuses as saved.
        [Fact]
        public void UploadedStatusThatCannotBeSavedIsReportedAsAFailure()
        {
            string strError = string.Empty;
            var lstVouchers = new List<IDNameTag> { new IDNameTag { Id = 3335, Name = "INV/1" } };

            int iResult = new BLReturnsFiling().SaveReturnsFilingStatus(75, 1, lstVouchers, ref strError);

            Assert.Equal(-1, iResult);
            Assert.NotEqual(string.Empty, strError);
        }
    }
}
