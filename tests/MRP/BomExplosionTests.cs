using System.Data;
using System.Linq;
using System.Reflection;
using DravaTra.BL;
using Focus.CoreMasters.DataStructs;
using Xunit;

namespace Focus.Tests.MRP
{
    // A BOM's first level for a quantity of its main output (BOMDefinition, which the service's
    // BOM explosion requests run): each input scaled by quantity / main output quantity, a
    // fixed-quantity input kept as it is, and its scrap added as 020's MRP explosion adds it.
    public class BomExplosionTests
    {
        [Fact]
        public void InputsScaleToTheQuantityWithTheirScrap()
        {
            DataSet ds = new DataSet();
            ds.Tables.Add().Columns.Add("fQty", typeof(decimal));
            ds.Tables[0].Rows.Add(2m);                              // the main output's quantity
            DataTable dt = ds.Tables.Add();
            foreach (string c in new[] { "iProductId", "iUnit", "fQty", "fRate", "dScrapPerc", "iScrapType", "iAlternateOf", "iInvTagValue", "iDefaultBaseUnit" })
                dt.Columns.Add(c, typeof(decimal));
            dt.Columns.Add("bFixedQty", typeof(bool));
            dt.Rows.Add(1, 1, 4m, 0m, 5m, 0, 0, 0, 1, false);     // 5 % scrap
            dt.Rows.Add(2, 1, 1m, 0m, 0.5m, 1, 0, 0, 1, false);   // 0.5 scrap per unit of the main output
            dt.Rows.Add(3, 1, 3m, 0m, 10m, 0, 0, 0, 1, true);     // fixed quantity, 10 % scrap
            dt.Rows.Add(4, 1, 3m, 0m, 2m, 1, 0, 0, 1, true);      // fixed quantity, no scrap per unit
            MethodInfo objFirstLevel = typeof(BOMDefinition).GetMethod("FirstLevelFor", BindingFlags.NonPublic | BindingFlags.Static);
            var arrLines = (BOMExplodedDataFirstLevel[])objFirstLevel.Invoke(null, new object[] { ds, 10m });
            Assert.Equal(new[] { 21m, 7.5m, 3.3m, 3m }, arrLines.Select(l => l.Quantity).ToArray());
        }
    }
}
