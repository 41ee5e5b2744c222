using System.Collections.Generic;
using System.IO;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Focus.Tests.DradeVelBL
{
    public class NormalPMTJsonTests
    {
        static DGVGSTNormalForm Row(string sSNO, string sIGST)
        {
            return new DGVGSTNormalForm { SNO = sSNO, Integratedtax = sIGST, Centraltax = "0", StateUTtax = "0", Cess = "1" };
        }

        // The new GST returns screen's PMT JSON (GST PMT-08): rows 1, 2 and 3 are the non-reverse
        // charge, reverse charge and ITC amounts of table 3.
        [Fact]
        public void RowsOneToThreeAreNonReverseReverseAndITC()
        {
            string sFile = Path.GetTempFileName();
            var rows = new List<DGVGSTNormalForm> { Row("3", "30.50"), Row("1", "10"), Row("2", "20") };

            Assert.True(new BLNewGSTReturn().GenerateJsonForNormalPMT(rows, "29AAACA1234A1Z5", sFile, "062020"));

            JObject json = JObject.Parse(File.ReadAllText(sFile));
            Assert.Equal("062020", (string)json["rtnprd"]);
            Assert.Equal(new[] { 10m, 20m, 30.50m }, new[] { (decimal)json["table3"]["nonrev"]["igst"], (decimal)json["table3"]["rev"]["igst"], (decimal)json["table3"]["itc"]["igst"] });
        }

        // The normal form's table 4E holds one capital goods row (SNO 1) and one services row
        // (SNO 2), the rows the main-return JSON reads as itccg and itccs.
        [Fact]
        public void Table4EHasCapitalGoodsAndServicesRows()
        {
            var lstBL = new BLStatuatoryReturns().LoadNormalFormData().lstTbl_4E;
            Assert.Equal(new[] { "1", "2" }, lstBL.Select(x => x.SNO));
            Assert.Equal(new[] { "Input tax credit on capital goods (out of C)", "Input tax credit on services (out of C)" }, lstBL.Select(x => x.Description));

            var lstW = new DradeVel.IXVEBEX.SugamW().LoadNormalFormDataOld().lstTbl_4E;
            Assert.Equal(new[] { "1", "2" }, lstW.Select(x => x.SNO));
            Assert.Equal(lstBL.Select(x => x.Description), lstW.Select(x => x.Description));
        }

        // A return without its ITC row writes nothing and says so.
        [Fact]
        public void MissingRowFails()
        {
            string sFile = Path.GetTempFileName();
            Assert.False(new BLNewGSTReturn().GenerateJsonForNormalPMT(new List<DGVGSTNormalForm> { Row("1", "10"), Row("2", "20") }, "29AAACA1234A1Z5", sFile, "062020"));
        }
    }
}
