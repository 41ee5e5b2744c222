/*
 * Adds no members to FroogalAPIRequest and only gives cancel requests their own type.
 */
using Newtonsoft.Json;

namespace Focus.Pos.BusinessObjects
{
    public class FroogalCancelRedemptionAPIRequest : FroogalAPIRequest
    {
    }
}
