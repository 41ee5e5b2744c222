/*
 * Declares an internal class with no state, only an empty parameterless constructor.
 */
using System.Xml.Serialization;

namespace TelbeDex
{
    class ClsGeneral
    {

        public ClsGeneral()
        { }
    }
}
