/*
 * Declares GSTR3B, an empty class with no members.
 */
using Newtonsoft.Json;

using System.Xml.Serialization;
using System.Windows.Media.TextFormatting;

namespace DradeVel.DataStructs
{
    public class GSTR3B
    {
    }
}
