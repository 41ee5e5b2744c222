/*
 * Request carrying only the customer's phone number, as a string.
 */
using Focus.Common.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    public class ZitharaMemberPointRequest
    {

        public string customerPhone { get; set; }

    }
}
