using System;
using System.IO;
using DradeVel.BL;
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
    }
}
