/*
 * Declares the WCF service contract behind the voucher wizard: reading the voucher tree and a
 * voucher type's settings, series, fields, views, triggers, info panels and linked vouchers, with
 * the matching save and delete operations. It also covers export and import of wizard data and
 * grid customization per screen. Every operation takes a company id, and those about one voucher
 * also take its voucher type. Some also take a login or language id. Arguments and results are
 * data contracts from the TranSettings DataStructs namespace under the DS alias, or shared id/name
 * and id/value pairs.
 */
using System.ServiceModel;
using Focus.Common.DataStructs;
using DS = Focus.TranSettings.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DataLayer;
using Focus.DatabaseFactory;
using Focus.Common;

namespace Focus.TranSettings.BL
{
    [ServiceContract]
    public interface IVoucherWiz
    {

        [OperationContract]
        DS.VWVoucherTree[] LoadVoucherTree(int iComp);

        [OperationContract]
        IdNamePair[] LoadVouchers(int iCompId);


        [OperationContract]
        IdNamePair[] GetDefaultReportsName(int iCompId);

        /// <summary>
        /// sError is a ref parameter. WCF sends its value to the service and hands the updated
        /// value back to the caller with the result, so an error text can return alongside the
        /// settings object.
        /// </summary>
        [OperationContract]
        DS.VWVoucherSettings LoadVoucherSettings(int iVoucherType, int iComp, ref string sError);

        [OperationContract]
        DS.GeneralVoucherSettings LoadGeneralSettings(int iVoucherType, int iCompId);

        [OperationContract]
        DS.VWVoucherSeries[] LoadVoucherSeries(int iVoucherType, int iCompId);

        [OperationContract]
        IdNamePair[] LoadExtraFields(int iVoucherType, bool bHeader, bool bLayout, int iCompId);

        [OperationContract]
        DS.VWVoucherSettings LoadVoucherFields(IdNamePair[] arrFields, int iVoucherType, bool bHeader, int iComp);

        [OperationContract]
        GridCustomizationHeader[] LoadGridCustomizationOnScreenId(int iScreenId, int iCompanyId);

        [OperationContract]
        IdNamePair[] LoadMaster(int iCompanyId);

        [OperationContract]
        IdNamePair[] LoadLinkedVouchers(int iVoucherType, int iCompId);

        [OperationContract]
        IdNamePair[] GetVoucherFields(int iVoucherType, string strLogin, int iComp);

        [OperationContract]
        DS.VWVoucherFields[] GetDocFields(int iVoucherType, int iCompId, int iLoginId, int iLanguageId);

        [OperationContract]
        string GetExtraFieldName(int FieldId, int iComp);

        [OperationContract]
        string[] GetExtraFieldNames(int[] arrFieldId, int iComp);


        [OperationContract]
        string[] GetFieldNames(int[] arrFldId, int iVoucherType, int iLogin, int iComp);

        [OperationContract]
        IdNamePair[] GetViewsForUser(int iVoucherType, int iUserId, int iCompId);

        [OperationContract]
        DS.VWViewData GetViewFields(int iVoucherType, int iViewId, int iCompId, int iLoginId);

        [OperationContract]
        string DeleteViewMasterField(IdNamePair[] arrMasterFileds, int iCompId);

        [OperationContract]
        ReturnStatus SaveVoucherSettings(DS.VWVoucherSettings voucher, int iVoucherType, int iComp, int iLangId);

        [OperationContract]
        int DeleteVoucherRule(int iRuleId, int iComp);

        /// <summary>
        /// iColMap is ref, so the service can send a changed value back to the caller together with
        /// the int result.
        /// </summary>
        [OperationContract]
        int SaveVoucherScreenFields(DS.VWVoucherFields m_scrFlds, ref int iColMap, int iComp);

        [OperationContract]
        int SaveVoucherFields(DS.VWVoucherFields m_VoucherFlds, int iComp);

        [OperationContract]
        int SaveVoucherTriggers(DS.VWVoucherTriggers m_trigger, int iComp);

        [OperationContract]
        IdNamePair SaveVoucherViewFields(DS.VWViews m_Views, int iVoucherType, int iComp);

        [OperationContract]
        bool SaveGridCustmozation(GridCustomizationHeader[] arrGridCustomizationHeader, int iScreenId, int iCompanyId);


        [OperationContract]
        string CreateNewVoucher(DS.VWVoucherTree vTree, int iComp, bool bImporting);

        /// <summary>
        /// The field kind is passed as a byte (ivfType). DeleteLayoutVoucherFields and
        /// DeleteScreenVoucherFields below take a field id and a bBody flag instead.
        /// </summary>
        [OperationContract]
        string DeleteVoucherField(DS.VWVoucherFields m_VoucherFlds, byte ivfType, int iComp);

        [OperationContract]
        string DeleteVoucherSettings(DS.VWVoucherSettings m_Voucher, int iComp);

        [OperationContract]
        bool DeleteVoucherView(int iViewId, int iComp);

        [OperationContract]
        bool DeleteVoucherTrigger(int iTriggerId, int iComp);

        [OperationContract]
        bool DeleteLayoutVoucherFields(int iFieldId, bool bBody, int iComp);

        [OperationContract]
        string DeleteScreenVoucherFields(int iFieldId, bool bBody, int iComp);

        /// <summary>
        /// Export and import form a pair: the ExportVoucherWizard object returned here is the type
        /// ImportVoucherWizardData accepts. The bFromCloseCompany flag exists only on the export
        /// side.
        /// </summary>
        [OperationContract]
        DS.ExportVoucherWizard ExportVoucherWizardData(DS.ExportVoucherSettings[] arrExportVoucherSettings, int iCompanyId, int iLoginId, bool bFromCloseCompany);

        [OperationContract]
        bool ImportVoucherWizardData(DS.ExportVoucherWizard objExportData, int iCompanyId, int iLoginId);

        [OperationContract]
        DS.VWInfoPanel[] GetInfoPanelDetails(int iVoucherType, int iCompId);

        [OperationContract]
        IdValuePair[] GetDependantMasters(int[] iMasterId, int iCompId);

        [OperationContract]
        DS.VWDocument LoadDocumentMasters(int iVoucherType, int iCompId);

        /// <summary>
        /// Takes the log header and its detail lines, given as id/name pairs, in one call and
        /// returns a string result.
        /// </summary>
        [OperationContract]
        string SettingsAuditLogDetails(DS.SettingAuditLog objLog, IdNamePair[] objLogDetails, int iCompId);

        [OperationContract]
        string MenuIndexUpdate(int iSelectedMenuId, int iReplaceMenuId, int iCompId);

        [OperationContract]
        int LoadDefaultLayoutForVoucher(DS.LayoutFromMasterInput objLayoutFromMasterInput, int iCompId);

        /// <summary>
        /// Takes the fields to reorder as id/name pairs for one voucher type, with the bIsLayout
        /// flag, and returns an int.
        /// </summary>
        [OperationContract]
        int UpdateFieldsOrder(IdNamePair[] m_VoucherFlds, int iVoucherType, bool bIsLayout, int iComp);
    }

}
