using System.IO;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Conn;

namespace Focus.Company.UI
{
    /// <summary>
    /// Sends a settings archive of this machine to the server whose masters service
    /// (strMasterUrl) imports it next (TemplateCompany.ImportSettings).
    /// </summary>
    public class SyncFiles
    {
        /// <summary>
        /// Sends the file strFullPath from the byte iOffset on, kept on the server under the name
        /// of strFileName for the company iCompanyId (bOverwrite: a file of that name is
        /// replaced). True when the service took it; false when there is no such file.
        /// </summary>
        public bool UploadFileToServer(string strFullPath, string strFileName, string strMasterUrl, int iOffset, int iCompanyId, bool bOverwrite)
        {
            if (!File.Exists(strFullPath))
                return false;
            byte[] arrData = File.ReadAllBytes(strFullPath);
            if (iOffset > 0)
                arrData = arrData.Skip(iOffset).ToArray();
            Output objOutput = Connection.CallServeRequest(ServiceType.Company, CompanyMethods.UploadFileToServer, Path.GetFileName(strFileName), arrData, strMasterUrl, iCompanyId, bOverwrite);
            return string.IsNullOrEmpty(objOutput.Message);
        }
    }
}
