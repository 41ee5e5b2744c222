/*
 * XmlElement on the list makes each IDNameTag a repeated Return element, with no wrapping list
 * element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DradeVel.DataStructs
{
    public class Returns
    {
        [XmlElement(ElementName = "Return")] public List<IDNameTag> Return { get; set; }
    }
}
