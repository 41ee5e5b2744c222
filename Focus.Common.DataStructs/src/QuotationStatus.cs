/*
 * Declares no named values; any QuotationStatus is a cast int, defaulting to 0.
 */
namespace Focus.Common.DataStructs
{
    public enum QuotationStatus
    {

    }
}
