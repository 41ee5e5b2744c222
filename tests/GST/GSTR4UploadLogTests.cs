using System;
using System.IO;
using DradeVel.IXVEBEX;
using Focus.Tests.Web;
using Xunit;

namespace Focus.Tests.GST
{
    public class GSTR4UploadLogTests
    {
        // The web GSTR-4 upload's error log: an empty transaction log writes no file; each
        // upload's lines are added after the earlier ones, every line stamped.
        [Fact]
        public void ErrorLogAppendsStampedLinesAndEmptyLogWritesNothing()
        {
            var objGSTR4O = WebSession.Make(() => new GSTR4OfflineW());
            string sName = "gstr4_log_test_" + Guid.NewGuid().ToString("N") + ".log";

            Assert.Equal(string.Empty, objGSTR4O.ShowErrorLog(sName, ""));
            objGSTR4O.ShowErrorLog(sName, "B2B saved");
            string sPath = objGSTR4O.ShowErrorLog(sName, "CDNR failed" + Environment.NewLine + "AT failed");
            string[] lines = File.ReadAllLines(sPath);
            File.Delete(sPath);

            Assert.Equal(3, lines.Length);
            Assert.EndsWith(" [GSTR4 Upload] B2B saved", lines[0]);
            Assert.EndsWith(" [GSTR4 Upload] CDNR failed", lines[1]);
            Assert.EndsWith(" [GSTR4 Upload] AT failed", lines[2]);
        }
    }
}
