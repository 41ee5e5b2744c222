/*
 * Declares no named values; any UniqueField is a cast int, defaulting to 0.
 */
namespace Focus.Common.DataStructs
{
    public enum UniqueField
    {

    }
}
