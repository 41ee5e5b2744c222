using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The data object of an answer, as read: its members by name, and its JSON as its text, so
    /// a caller may serialize it again or take ToString() as the JSON.
    /// </summary>
    public class JsonData : Dictionary<string, object>
    {
        public JsonData(IDictionary<string, object> values) : base(values)
        {
        }

        public override string ToString()
        {
            return new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Serialize(this);
        }
    }
}
