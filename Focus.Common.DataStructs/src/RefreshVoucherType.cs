/*
 * Declares no named values; any RefreshVoucherType is a cast int, defaulting to 0.
 */
namespace Focus.Common.DataStructs
{
    public enum RefreshVoucherType
    {

    }
}
