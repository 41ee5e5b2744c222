/*
 * Holds an access token, its expiry as text, and a long whose unit nothing here defines.
 */
namespace Focus.Pos.BusinessObjects
{
    public class MPesaAuthorizationServiceResponse
    {
        public string access_token { get; set; }

        public string expires_in { get; set; }

        public long accesstokendatetime { get; set; }

    }
}
