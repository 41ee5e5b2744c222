using Newtonsoft.Json.Linq;
using TelsaRix.Schema.Models.GSTR3B;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR3BW
    {
        /// <summary>
        /// The GSTR-3B of the last FillGSTR3BData (286), which 032's GSTController.ReturnsOTPAndJsonSave files through the
        /// Lyte upload.
        /// </summary>
        public static GSTR3B_Total objSG3b;

        /// <summary>
        /// A copy of the return with every amount as its absolute value (the GSTIN and period kept).
        /// </summary>
        public GSTR3B_Total GetAbsoluteObjectValues(GSTR3B_Total objTotal)
        {
            JToken objJson = JToken.FromObject(objTotal);
            foreach (JToken objToken in System.Linq.Enumerable.ToList(objJson.SelectTokens("$..*")))
            {
                JValue objValue = objToken as JValue;
                if (objValue != null && (objValue.Type == JTokenType.Float || objValue.Type == JTokenType.Integer))
                {
                    objValue.Value = System.Math.Abs(objValue.Value<decimal>());
                }
            }
            return objJson.ToObject<GSTR3B_Total>();
        }
    }
}
