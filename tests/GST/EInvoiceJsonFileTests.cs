using System.IO;
using DradeVel.BL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Focus.Tests.GST
{
    public class EInvoiceJsonFileTests
    {
        // The signed e-invoice the portal returns (its data a JSON text inside the JSON) is
        // written as the invoice's JSON file: data as an object, the issuer kept, empty members
        // left out. A signed invoice whose data is not JSON writes nothing.
        [Fact]
        public void SignedInvoiceDataIsWrittenAsAnObject()
        {
            string sErr = "";
            var bl = new BLEInvoice();
            string signed = new JObject { ["data"] = "{\"Version\":\"1.1\",\"Irn\":\"abc123\"}", ["iss"] = "NIC" }.ToString();

            string path = bl.CreateEInvoiceJsonFile("gst_einv_test", new[] { "{}", signed }, ref sErr);
            JObject j = JObject.Parse(File.ReadAllText(path));
            File.Delete(path);

            Assert.Equal("abc123", (string)j["data"]["Irn"]);
            Assert.Equal("NIC", (string)j["iss"]);
            Assert.Null(j["data"]["AckNo"]);
            Assert.Equal("", bl.CreateEInvoiceJsonFile("gst_einv_test", new[] { "{}", "{\"data\":\"null\"}" }, ref sErr));
        }
    }
}
