using System.Collections.Generic;
using System.ServiceModel;
using Focus.CoreMasters.DataStructs;

namespace Focus.CoreMasters.BL
{
    /// <summary>
    /// Contract for moving exportable settings between server and client by file.
    /// </summary>
    public interface IExportSettings
    {
        /// <summary>
        /// To Get All the Voucher types from the Exisiting tables
        /// </summary>
        List<VoucherTypes> GetVoucherTypes(int iCompanyID);

        /// <summary>
        /// To Import ExportableSettings
        /// </summary>
        bool ImportSettingsDataThroughSync(string strImportPath, int iCompanyId, string strCompressPwd,
                                                        int UserId,int iLanguageId,
                                                        ref string strErrorMessage, ref int iErrorNo,
                                                        ExportSettingScreens eScreen, bool bIsWebCall = false);

        /// <summary>
        /// To Export ExportableSettings from the Server
        /// </summary>
        string PullExportSettingsDataFromServer(ExportSettingTypes objExpTypes,
                                       int iServerCompanyId, string strExportFilePath, ref int iErrNo);
    }
}
