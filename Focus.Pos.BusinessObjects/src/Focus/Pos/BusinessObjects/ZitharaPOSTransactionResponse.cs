/*
 * Reply holding a numeric status and a message, with no other fields.
 */
using Focus.Common.DataStructs;
namespace Focus.Pos.BusinessObjects
{
    public class ZitharaPOSTransactionResponse
    {

        public int status { get; set; }

        public string message { get; set; }
    }
}
