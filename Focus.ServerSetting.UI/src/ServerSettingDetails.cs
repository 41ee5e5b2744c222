using System;
using System.Configuration;
using System.Linq;
using System.Windows;
using Focus.Common.DataStructs;

namespace Focus.ServerSetting.UI
{
    /// <summary>
    /// The program's server settings: the service addresses of its settings ("…Server" keys of
    /// the application properties, as App reads them from the config file), read as servers and
    /// written back.
    /// </summary>
    public class ServerSettingDetails
    {
        /// <summary>
        /// The servers of the master services (MasterServer) and of the organization service
        /// (OrganizationServer); it is also kept as the application property "ServSetting".
        /// </summary>
        public ServSetting GetServerSettingDtls()
        {
            ServSetting objSetting = new ServSetting
            {
                MasterServer = ToServer(Convert.ToString(Application.Current.Properties["MasterServer"])),
                Organization = ToServer(Convert.ToString(Application.Current.Properties["OrganizationServer"]))
            };
            Application.Current.Properties["ServSetting"] = objSetting;
            return objSetting;
        }

        /// <summary>
        /// Points every service address that lay on the old server of the master services at
        /// the new one (and the organization service at its server), in the application
        /// properties and in the program's config file.
        /// </summary>
        public void SaveServerSettingDtls(ServSetting objOld, ServSetting objNew)
        {
            Configuration objConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            foreach (string strKey in Application.Current.Properties.Keys.OfType<string>().Where(p => p.EndsWith("Server")).ToList())
            {
                string strAddress = Convert.ToString(Application.Current.Properties[strKey]);
                ServerDetails objFrom = strKey == "OrganizationServer" ? objOld.Organization : objOld.MasterServer;
                ServerDetails objTo = strKey == "OrganizationServer" ? objNew.Organization : objNew.MasterServer;
                string strOldBase = ToBase(objFrom);
                if (!strAddress.StartsWith(strOldBase, StringComparison.OrdinalIgnoreCase))
                    continue;
                strAddress = ToBase(objTo) + strAddress.Substring(strOldBase.Length);
                Application.Current.Properties[strKey] = strAddress;
                if (objConfig.AppSettings.Settings[strKey] != null)
                    objConfig.AppSettings.Settings[strKey].Value = strAddress;
            }
            objConfig.Save(ConfigurationSaveMode.Modified);
            Application.Current.Properties["ServSetting"] = objNew;
        }

        /// <summary>
        /// A service address {Binding}://{ServerName}/{VirtualDirectory}/X.svc as a server.
        /// </summary>
        public static ServerDetails ToServer(string strAddress)
        {
            Uri objUri;
            if (!Uri.TryCreate(strAddress, UriKind.Absolute, out objUri))
                return new ServerDetails { Binding = "http", ServerName = string.Empty, VirtualDirectory = string.Empty };
            string strPath = objUri.AbsolutePath.Trim('/');
            int iLast = strPath.LastIndexOf('/');
            return new ServerDetails
            {
                Binding = objUri.Scheme,
                ServerName = objUri.Authority,
                VirtualDirectory = iLast < 0 ? string.Empty : strPath.Substring(0, iLast)
            };
        }

        /// <summary>
        /// The part of a service address before the service file ("http://server/dir/").
        /// </summary>
        public static string ToBase(ServerDetails objServer)
        {
            return string.Format("{0}://{1}/{2}", objServer.Binding, objServer.ServerName,
                string.IsNullOrEmpty(objServer.VirtualDirectory) ? string.Empty : objServer.VirtualDirectory + "/");
        }
    }
}
