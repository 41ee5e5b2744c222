// Stand-in for IIS's Microsoft.Web.Administration.Site: one <site> element of applicationHost.config.
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public sealed class Site
    {
        private readonly XElement _site;

        internal Site(XElement site)
        {
            _site = site;
        }

        public ApplicationCollection Applications
        {
            get { return new ApplicationCollection(_site); }
        }
    }
}
