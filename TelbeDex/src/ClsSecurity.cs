/*
 * Declares a public class with no members beyond an empty parameterless constructor.
 */
using System.Xml.Serialization;

namespace TelbeDex
{
    public class ClsSecurity
    {

        public ClsSecurity()
        { }
    }
}
