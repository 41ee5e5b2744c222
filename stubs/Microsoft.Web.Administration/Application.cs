// Stand-in for IIS's Microsoft.Web.Administration.Application: one <application> element of a <site>.
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public sealed class Application
    {
        internal Application(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; private set; }

        public string Path
        {
            get { return (string)Element.Attribute("path"); }
        }
    }
}
