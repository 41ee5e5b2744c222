// Stand-in for IIS's Microsoft.Web.Administration.SiteCollection: the <site> elements of applicationHost.config's <sites>.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public sealed class SiteCollection : IEnumerable<Site>
    {
        private readonly XElement _sites;

        internal SiteCollection(XElement sites)
        {
            _sites = sites;
        }

        public Site this[string name]
        {
            get
            {
                XElement site = _sites.Elements("site").FirstOrDefault(s => (string)s.Attribute("name") == name);
                return site == null ? null : new Site(site);
            }
        }

        public IEnumerator<Site> GetEnumerator()
        {
            return _sites.Elements("site").Select(s => new Site(s)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
