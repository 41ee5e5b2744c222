// Stand-in for IIS's Microsoft.Web.Administration.ApplicationCollection: the <application> elements of one <site>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public sealed class ApplicationCollection : IEnumerable<Application>
    {
        private readonly XElement _site;

        internal ApplicationCollection(XElement site)
        {
            _site = site;
        }

        public Application this[string path]
        {
            get
            {
                XElement application = _site.Elements("application").FirstOrDefault(a => string.Equals((string)a.Attribute("path"), path, StringComparison.OrdinalIgnoreCase));
                return application == null ? null : new Application(application);
            }
        }

        public Application Add(string path, string physicalPath)
        {
            XElement application = new XElement("application", new XAttribute("path", path),
                new XElement("virtualDirectory", new XAttribute("path", "/"), new XAttribute("physicalPath", physicalPath)));
            _site.Add(application);
            return new Application(application);
        }

        public void Remove(Application element)
        {
            element.Element.Remove();
        }

        public IEnumerator<Application> GetEnumerator()
        {
            return _site.Elements("application").Select(a => new Application(a)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
