/*
 * Declares the operations behind master customization: defining masters, tabs, fields, rules, info
 * panels, group menus and custom templates, and exporting or importing whole master definitions.
 * Every method takes a company id. All but GetFieldsName and GetCompanyColumns hand errors back
 * through a ref strErrorMsg while the return value carries the result. GetMastersExport produces a
 * MasterImportExportData, the same type ImportComplateMasters consumes, so export output can be
 * fed to import.
 */
using System;
using System.ServiceModel;

using Focus.Common.DataStructs;

namespace Focus.Masters.BL
{
    /// <summary>
    /// Interface for all master cutomization screen
    /// This interface provides contract for master customization screen services that are exposed as REST/SOAP service
    /// </summary>
    public interface IMasterCustomization
    {
        #region fixed ServiceConstracts

        /// <summary>
        /// GetRules and SaveRules exchange the same Rules array tied to a link type id; SaveRules
        /// reports success as a bool.
        /// </summary>
        Focus.Masters.DataStructs.Rules[] GetRules(int iLinkType, int iLinkTypeId, ref string strErrorMsg, int iCompanyId);

        bool SaveRules(Focus.Masters.DataStructs.Rules[] objRules, int iLinkTypeId, int iCompanyId, ref string strErrorMsg);

        /// <summary>
        /// Parameters are positional and several share int or string types, so swapped arguments
        /// such as caption and alias still compile; Int32 and int are the same type.
        /// </summary>
        int UpdateMaster(Int32 iMasterTypeId, string strMasterCation, string strMasterAlias,int iDefLanguageID, int iAlternateLanguageID, Boolean bSearchBy, bool bAllowRevision, string strMasterName, ref string strErrorMsg, Int32 iCompanyId, Int32 iParent);

        string[] GetFieldsName(string strMasterName, string strModule, int iCompanyId);

        string[] GetCompanyColumns(int iCompanyId);

        /// <summary>
        /// Takes the old company id beside the target company id, and an IsFromReindex flag.
        /// </summary>
        int ImportComplateMasters(Focus.Masters.DataStructs.MasterImportExportData objMasterImportExportData, int iUserID, int iLanguageId, int iCompanyId, int OldCompanyID, ref string strErrorMsg, bool IsFromReindex);

        Focus.Masters.DataStructs.MasterImportExportData GetMastersExport(int iUserID, Focus.Masters.DataStructs.MasterExport[] arrMasterExport, int iLanguageId, int iCompanyId, ref string strErrorMsg);

        int UpdateTabCaption(int iTabId, string strTabCation, string strTabAlias, int iLanguageId, ref string strErrorMsg, int iCompanyId);

        Focus.Masters.DataStructs.ImportExportMain AllMastersCustomization(ref string strErrorMsg, int iLanguageId, int iCompanyId);

        Focus.Masters.DataStructs.Master[] GetAllMastersCustomization(int iUserID, ref string strErrorMsg, int iLanguageId, int iCompanyId);

        bool UpdateInfoPanel(int iSeq, int iRowSpan, int iUserId, int iPanelID, int iCompanyId, ref string strErrorMsg);

        Int32 AttachInfoPanels(Focus.Masters.DataStructs.InfoPanel[] arrIPanels, int iUserID, int iCompanyId, ref string strErrorMsg);

        Int32 SaveGroupMenuItem(string strCaption, Int32 iMenuIndex, Int32 iMenuUnder, int iLanguageId, int iCompanyId, ref string strErrorMsg);

        /// <summary>
        /// Returns an Int32 and also hands back iIsExist through ref, so the caller has two results
        /// to read.
        /// </summary>
        Int32 SaveMaster(Focus.Masters.DataStructs.MasterDef objMasterDef, Int32 iMenuUnder, Int32 iMenuIndex, ref int iIsExist, int iCompanyId, ref string strErrorMsg);

        /// <summary>
        /// Takes a second company id, iToCompanyID, beside the source company.
        /// </summary>
        Focus.Common.DataStructs.IdNamePair[] GetAllMasters(int iCompanyId, int iToCompanyID, int iLanguageId, ref string strErrorMsg);

        Focus.Masters.DataStructs.SMSTemplates[] GetAllCustomTemplate(int iTemplateScreen, Int32 iCompanyId, ref string strErrorMsg);

        Focus.Common.DataStructs.IdNamePair[] GetAllUsers(int iCompanyId, ref string strErrorMsg);

        Focus.Masters.DataStructs.MasterDetails[] GetMastersList(ref string strErrorMsg, int iLanguageId, int iCompanyId);

        /// <summary>
        /// Takes query text rather than a master id and returns FieldsDtls entries.
        /// </summary>
        Focus.Masters.DataStructs.FieldsDtls[] GetColumnsFromQuery(string strQuery, int iCompanyId, ref string strErrorMsg);

        Focus.Masters.DataStructs.FieldsDtls[] GetMasterFields(int iMasterTypeid, int iCompanyId, ref string strErrorMsg);

        Focus.Common.DataStructs.IdNamePair[] GetViewMasterFields(int iMasterTypeid, int iCompanyId, ref string strErrorMsg);

        Focus.Masters.DataStructs.FieldsDtls[] GetMasterFieldsInfoPanel(int iMasterTypeid, int iCompanyId, ref string strErrorMsg);

        Focus.Masters.DataStructs.MasterTreeData[] GetMastersMenuList(int iLanguage, ref string strErrorMsg, int iCompanyId);

        Focus.Masters.DataStructs.FieldsDtls[] GetExternalMasterFields(string strMasterName, int iCompanyId, ref string strErrorMsg);

        /// <summary>
        /// Takes a source tab id and a target tab id and caption together with the field array,
        /// table id and bTableType flag.
        /// </summary>
        Int32 MoveFieldToOtherTab(Int32 iMasterID, string TabCaption, Focus.Masters.DataStructs.Fields[] arrFieldID, Int32 iTabID, Int32 iTableID,
    bool bTableType, Int32 iFromTabID, ref string strErrorMsg, int iCompanyId);

        /// <summary>
        /// iTabid is passed by ref, so the callee can hand a tab id back to the caller.
        /// </summary>
        Int32 SaveTab(Int32 iFieldMasterID, Int32 iMasterId, string strCaption, string strName, ref Int32 iTabid, Int32 iTabType, string strAlias, string strTabFieldName, string strTabFieldCaption, ref string strErrorMsg, int iCompanyId);

        Focus.Masters.DataStructs.InfoPanel[] GetInfoPanels(int iMasterID, int iUserID, int iCompanyId, ref string strErrorMsg);

        Int32 DeleteGroupMenu(int iMenuId, int iCompanyId, ref string strErrorMsg);

        /// <summary>
        /// Returns id/name pairs instead of the Int32 that the other delete methods return.
        /// </summary>
        Focus.Common.DataStructs.IdNamePair[] DeleteInfoPanel(int iPanelID, int iCompanyId, ref string strErrorMsg);

        Int32 SaveInfoPanel(Focus.Masters.DataStructs.InfoPanel objAddInfoPanel, ref string strErrorMsg, int iCompanyId);

        Int32 SaveCustomTemplate(Focus.Masters.DataStructs.SMSTemplates objSMSTemplates, string[] arrDefaultFields, int iCompanyId, ref string strErrorMsg);

        Int32 DeleteTab(Int32 iTabId, int iCompanyId, ref string strErrorMsg);

        Int32 DeleteTable(Int32 iTableId, int iCompanyId, ref string strErrorMsg);

        Int32 DeleteMaster(Int32 iMasterId, int iCompanyId, ref string strErrorMsg);

        Int32 DeleteRule(Int32 iRuleId, int iCompanyId, ref string strErrorMsg);

        /// <summary>
        /// UpdateField takes a language id while UpdateViewField does not; both take the same
        /// Fields object.
        /// </summary>
        Int32 UpdateField(Focus.Masters.DataStructs.Fields objField, ref string strErrorMsg, int iLanguageId, int iCompanyId);

        Int32 UpdateViewField(Focus.Masters.DataStructs.Fields objField, ref string strErrorMsg, int iCompanyId);

        Int32 SaveExtraField(Focus.Masters.DataStructs.AddField objTables, ref string strErrorMsg, int iCompanyId, bool SavefromIE);

        Int32 DeleteExtraField(Int32 iMasterId, Int32[] iFieldId, int iCompanyId, ref string strErrorMsg);

        Int32 UpdateMasterInfo(Focus.Masters.DataStructs.MasterInfo objMasterInfo, ref string strErrorMsg, bool IsView, int iCompanyId);

        Focus.Masters.DataStructs.MasterDependencies GetShowDependenciesDtls(int iMasterId, int iCompanyId, ref string strErrorMsg);

        /// <summary>
        /// Takes user, master type, company and both language ids and returns a single Master
        /// object.
        /// </summary>
        Focus.Masters.DataStructs.Master GetMasterCustomizationDtls(int iUserID, int iMasterTypeId, int iCompanyId, int iLanguageId, int iAltLanguageId, ref string strErrorMsg);
       
        #endregion fixed ServiceConstracts
    }
}
