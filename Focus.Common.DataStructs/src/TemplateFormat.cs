/*
 * Declares no named values; any TemplateFormat is a cast int, defaulting to 0.
 */
namespace Focus.Common.DataStructs
{
    public enum TemplateFormat
    {

    }
}
