using System.Collections.Generic;
using System.IO;
using DradeVel.BL;
using DradeVel.DataStructs;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Focus.Tests.DradeVelBL
{
    public class ANX1JsonTests
    {
        static Annexure1TableSummary B2C(string sDocType, string sTaxable, string sIGST)
        {
            return new Annexure1TableSummary { NRBusinessType = "B2C", DocumentType = sDocType, PlaceofSupply = "27-Maharashtra", IGSTAct = "N", Rate = "18",
                TaxableValue = sTaxable, Integratedtax = sIGST, Centraltax = "0", StateUTtax = "0", Cess = "0" };
        }

        // The ANX-1 JSON from the annexure's rows: B2C lines total per place of supply and rate, a
        // credit note taking off; the position code is the place of supply's number.
        [Fact]
        public void B2CTotalsPerPlaceWithCreditNotesTakenOff()
        {
            string sFile = Path.GetTempFileName();
            var rows = new List<Annexure1TableSummary> { B2C("Invoice", "100.00", "18.00"), B2C("Credit Note", "30.00", "5.40") };

            Assert.True(new BLNewGSTReturn().GenerateJsonForAnx1("Co", rows, 1, 29, "29AAACA1234A1Z5", sFile, "042020"));

            JObject json = JObject.Parse(File.ReadAllText(sFile));
            Assert.Equal("042020", (string)json["rtnprd"]);
            JToken b2c = json["b2c"][0];
            Assert.Equal(new object[] { "27", "N", 70m, 12.6m }, new object[] { (string)b2c["pos"], (string)b2c["sec7act"], (decimal)b2c["items"][0]["txval"], (decimal)b2c["items"][0]["igst"] });
        }
    }
}
