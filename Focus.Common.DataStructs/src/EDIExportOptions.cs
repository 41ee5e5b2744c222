/*
 * Declares no members, so its only value is the unnamed default 0.
 */
namespace Focus.Common.DataStructs
{
    public enum EDIExportOptions
    {

    }
}
