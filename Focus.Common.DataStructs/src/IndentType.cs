/*
 * Declares no named values; any IndentType is a cast int, defaulting to 0.
 */
namespace Focus.Common.DataStructs
{
    public enum IndentType
    {

    }
}
