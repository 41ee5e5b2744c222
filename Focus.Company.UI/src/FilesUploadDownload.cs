using System.IO;
using Focus.Common.DataStructs;
using Focus.Conn;

namespace Focus.Company.UI
{
    /// <summary>
    /// Sends a file of this machine (a backup or template to restore) to the company service,
    /// which keeps it under its name on the server.
    /// </summary>
    public class FilesUploadDownload
    {
        /// <summary>
        /// True when the service took the file.
        /// </summary>
        public bool UploadFileToServer(string strFullPath, string strFileName)
        {
            Output objOutput = Connection.CallServeRequest(ServiceType.Company, CompanyMethods.UploadFileToServer, Path.GetFileName(strFileName), File.ReadAllBytes(strFullPath));
            return string.IsNullOrEmpty(objOutput.Message);
        }
    }
}
