/*
 * XmlSerializer writes Id as element VType, Name as InvNo and Tag as Tag, so renaming the
 * properties keeps the XML unchanged.
 */
using System.Xml.Serialization;

namespace DradeVel.DataStructs
{
    public class IDNameTag
    {
        [XmlElement(ElementName = "VType")]
        public int Id { get; set; }

        [XmlElement(ElementName = "InvNo")]
        public string Name { get; set; }

        [XmlElement(ElementName = "Tag")]
        public string Tag { get; set; }
    }
}
