/*
 * Quick-create autofill choices, each with a Description caption for display; PleaseSelect at zero
 * is the default, unchosen value.
 */
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    public enum AutoFillQuickCreate
    {
        [Description("Please select...")]
        PleaseSelect = 0,

        [Description("Name")]
        Name = 1,
        [Description("Code")]
        Code = 2,
        [Description("Name & Code")]
        NameAndCode = 3
    }
}
