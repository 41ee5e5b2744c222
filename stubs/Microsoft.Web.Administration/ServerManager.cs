// Stand-in for IIS's Microsoft.Web.Administration.ServerManager (IIS can't be had here): keeps the sites and their applications in IIS's applicationHost.config; no file, no sites.
using System;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public sealed class ServerManager : IDisposable
    {
        private readonly string _configPath;
        private readonly XDocument _config;
        private SiteCollection _sites;

        public ServerManager()
        {
            _configPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), @"inetsrv\config\applicationHost.config");
            _config = File.Exists(_configPath) ? XDocument.Load(_configPath) : new XDocument(new XElement("configuration"));
        }

        public SiteCollection Sites
        {
            get
            {
                if (_sites == null)
                {
                    XElement root = _config.Root;
                    XElement host = root.Element("system.applicationHost");
                    if (host == null) root.Add(host = new XElement("system.applicationHost"));
                    XElement sites = host.Element("sites");
                    if (sites == null) host.Add(sites = new XElement("sites"));
                    _sites = new SiteCollection(sites);
                }
                return _sites;
            }
        }

        public void CommitChanges()
        {
            _config.Save(_configPath);
        }

        public void Dispose()
        {
        }
    }
}
