/*
 * Declares no named values; any VoucherErrors is a cast int, defaulting to 0.
 */
namespace Focus.Common.DataStructs
{
    public enum VoucherErrors
    {

    }
}
