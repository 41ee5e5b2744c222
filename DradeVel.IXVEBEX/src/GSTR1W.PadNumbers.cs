using System.Text.RegularExpressions;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR1W
    {
        /// <summary>
        /// Every run of digits widened to ten places, so that a text sort follows the numbers
        /// (GSTR1W.JsonFormats orders the advances, notes and HSN rows by it). GSTR1W.SettingsAndInvoiceSplit holds the same rule but stays
        /// out; when it comes in, this copy goes. A null key (a blank place of supply) comes back as it is, as .7's does.
        /// </summary>
        internal static string PadNumbers(string input)
        {
            return input == null ? input : Regex.Replace(input, "[0-9]+", match => match.Value.PadLeft(10, '0'));
        }
    }
}
