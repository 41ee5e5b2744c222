using System.ComponentModel;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// The languages a company can be kept in, with their culture names as descriptions. The
    /// windows lay out languages 1 and 2 right to left.
    /// </summary>
    public enum SupportedLanguages
    {
        [Description("en-US")]
        English = 0,
        [Description("ar-SA")]
        Arabic = 1,
        [Description("fa-IR")]
        Farsi = 2
    }
}
