using System;
using System.ServiceModel;


namespace Focus.Masters.BL
{
    /// <summary>
    /// Interface for all master cutomization screen
    /// This interface provides contract for master customization screen services that are exposed as REST/SOAP service
    /// </summary>
    public interface IMasterViewCustomization
    {

        #region fixed ServiceConstracts

        Focus.Masters.DataStructs.Master GetMasterViewDetails(int iViewId, int iCompanyId, int LanguageId,int iAltLang, ref string strErrorMsg);

        /// <summary>
        /// The bool and id array decide whether the ids are users or roles.
        /// </summary>
        Int32 CreateMasterView(string strCaption, Boolean bVisible, Int32 iMasterID, int iCompanyId, ref string strErrorMsg, bool IsAvailInMobile, Boolean IsUserOrRole, Int32[] UserOrRoleIds);

        Int32 DeleteMasterView(Int32 iViewId, int iCompanyId, ref string strErrorMsg);

        Focus.Masters.DataStructs.MasterViewDetails[] GetMastersViewList(int iCompanyId, ref string strErrorMsg);

        Focus.Masters.DataStructs.MasterViewDetails[] GetMastersViewOnMasterID(Int32 iMasterID, int iCompanyId, ref string strErrorMsg);
        #endregion

    }
}
