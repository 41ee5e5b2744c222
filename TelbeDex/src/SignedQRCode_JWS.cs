/*
 * Holds a payload typed object, so any shape fits, and an iss string.
 */
namespace TelbeDex
{
    public class SignedQRCode_JWS
    {
        public object data { get; set; }
        public string iss { get; set; }
    }
}
