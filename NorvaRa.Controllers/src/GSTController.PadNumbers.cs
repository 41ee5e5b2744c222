using System.Text.RegularExpressions;
using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Every run of digits widened to ten places, so that a text sort follows the numbers
        /// (.50 orders the places of supply by it), as 016's GSTR1W.PadNumbers does.
        /// </summary>
        private static string PadNumbers(string input)
        {
            return Regex.Replace(input, "[0-9]+", match => match.Value.PadLeft(10, '0'));
        }
    }
}
