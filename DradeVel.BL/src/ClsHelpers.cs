using System;
using System.Configuration;
using System.IO;
using Focus.Common.DataStructs;
using Renci.SshNet;

namespace DradeVel.BL
{
    /// <summary>
    /// The GST module's file download from the SFTP server (wndCommanPopup's). The server, its
    /// port, login and folder come from the program's settings SFTPServer, SFTPPort (22 when not
    /// set), SFTPUser, SFTPPassword and SFTPFolder; nothing is downloaded while SFTPServer is not
    /// set.
    /// </summary>
    public class ClsHelpers
    {
        /// <summary>
        /// Downloads the server folder's file sFileName into the local folder sPath (made when
        /// missing) under the same name. It returns false, and logs why, when no server is set or
        /// the transfer fails.
        /// </summary>
        public bool Dwonload_FileFromSFTP(string sPath, string sFileName)
        {
            string sServer = ConfigurationManager.AppSettings["SFTPServer"];
            if (string.IsNullOrEmpty(sServer))
            {
                FConvert.LogFile("DradeVelBL", DateTime.Now.ToString() + " Dwonload_FileFromSFTP : no SFTPServer is set");
                return false;
            }
            int iPort;
            if (!int.TryParse(ConfigurationManager.AppSettings["SFTPPort"], out iPort))
                iPort = 22;
            string sFolder = ConfigurationManager.AppSettings["SFTPFolder"] ?? string.Empty;
            try
            {
                using (SftpClient client = new SftpClient(sServer, iPort, ConfigurationManager.AppSettings["SFTPUser"] ?? string.Empty, ConfigurationManager.AppSettings["SFTPPassword"] ?? string.Empty))
                {
                    client.Connect();
                    Directory.CreateDirectory(sPath);
                    using (FileStream fs = File.Create(Path.Combine(sPath, sFileName)))
                    {
                        client.DownloadFile(sFolder.TrimEnd('/') + "/" + sFileName, fs);
                    }
                    client.Disconnect();
                }
                return true;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("DradeVelBL", DateTime.Now.ToString() + " Dwonload_FileFromSFTP : " + ex.Message);
                return false;
            }
        }
    }
}
