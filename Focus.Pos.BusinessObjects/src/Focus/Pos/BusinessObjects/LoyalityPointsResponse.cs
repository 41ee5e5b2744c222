/*
 * Response shape for a member points lookup: status, message, points and redemption amounts, plus
 * a nested customer record.
 */
using Focus.Common.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    public class ZitharaMemberPointResponse
    {
        public int status { get; set; }
        public string message { get; set; }
        public string userenteredotp { get; set; }
        public double pointToRedeem { get; set; }
        public double totalRedemptionValue { get; set; }
        public ZitharaCustomerInfo customer { get; set; }
    }

    public class ZitharaCustomerInfo
    {
        public string name { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        public double points { get; set; }
        /// <summary>
        /// Held as text, unlike the double points, so it must be parsed before any arithmetic.
        /// </summary>
        public string pointsToCashConversionRate { get; set; }

    }
}
