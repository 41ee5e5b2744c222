/*
 * Declares no named values; any UserType is a cast int, defaulting to 0.
 */
namespace Focus.Common.DataStructs
{
    public enum UserType
    {

    }
}
