/*
 * Declares an empty internal class with no fields or attributes.
 */
namespace TelsaRix.Schema.Models.GSTR1
{
    class EXPA_Outward
    {
    }
}
