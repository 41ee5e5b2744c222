/*
 * Declares an internal class with no members, usable only within the assembly.
 */
using System.Web;

namespace TelsaRix.Schema.Models.GSTR1
{
    class CDNRA_Outward
    {
    }
}
