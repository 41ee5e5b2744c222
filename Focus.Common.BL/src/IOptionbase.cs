/*
 * Declares a WCF service contract behind option controls. It loads table, view, master, BOM and
 * unit structures and values, runs advance searches, and reads preferences, product attributes,
 * layouts and saved option control field settings, each scoped by a company id. Several value
 * lookups pair a Get...Values call with a matching advance-search call taking the same
 * OptionValues argument. The C# default parameter values declared here only help callers compiling
 * against this interface directly.
 */
using System.ServiceModel;
using Focus.Common.DataStructs;

namespace Focus.Common.BL
{
    [ServiceContract]
    public interface IOptionbase
    {
        [OperationContract]
        string JoiningTables(string[] arrstr);

        [OperationContract]
        MasterStruct[] LoadTableViewStructure(string strTableView, int iCoId, bool bIsMaster = true);
        [OperationContract]
        string[] GetTableViewValues(OptionValues optVals, int iCoId, int iSearchBy = -1);
        [OperationContract]
        string[] GetTableViewOptionAdvanceSearch(OptionValues optVals, bool bMaster, int iCoId);

        [OperationContract]
        MasterStruct[] LoadMasterStructure(OptionValues optVals, int iCoId);
        [OperationContract]
        string[] GetMasterValues(OptionValues optVals, int iCoId, int iLanguageId,
            int iAlternateLanguage, int iSearchBy = -1, bool bShowAll = false);
        [OperationContract]
        string[] GetMasterOptionAdvanceSearch(OptionValues optVals, int iCoId, int iLanguageId,
            int iAlternateLanguage);
        [OperationContract]
        int GetProductAttributeId(string strQry, int iCoId);

        [OperationContract]
        string[] GetBomValues(OptionValues optVals, int iCoId); 
        [OperationContract]
        string[] GetBomOptionAdvanceSearch(OptionValues optVals, int iCoId);
        [OperationContract]
        IdNamePair[] GetBarCodeProductId(IdNamePair[] arrProductFields, int iCompanyId); 
        [OperationContract]
        string[] GetMainBomValues(OptionValues optVals, int iCoId);
        [OperationContract]
        string[] GetMainBomOptionAdvanceSearch(OptionValues optVals, int iCoId);
             [OperationContract]
        BomExtra [] LoadExtraFlds(int iCoId);

             [OperationContract]
             string[] GetCalValues(string strFind, int iLimit, int iCoId);
             [OperationContract]
             string[] GetCalSearchValues(string strCond, int iCoId);


             [OperationContract]
             string[] GetUnitValues(OptionValues optVals, int iLanguageId, int iCoId);
             [OperationContract]
             string[] GetUnitSearchValues(OptionValues optVals, int iLanguageId, int iCoId);

             [OperationContract]
             string[] GetNarrationValues(string strFormCaption,int iCoId);

             [OperationContract]
             int GetActualId(string strName, int iLinkMasterId, int iCoId);

             [OperationContract]
             FMasterDataPage GetMasterTreeData(MasterFields objFields, int iCompId);

             [OperationContract]
             FMasterLayout[] GetMasterLayout(int iLayoutId,int iCompId);

            [OperationContract]
             IdNamePair[] GetMasterMaxIds(int iMasterTypeId, string strFilter,int iCompId);

            /// <summary>
            /// Has no [OperationContract] attribute, so WCF does not expose it as a service
            /// operation even though it is part of the interface.
            /// </summary>
            FLinkData[] GetLinkControlData(int iBodyId, string sVoucherNo, int iCompanyId);

            [OperationContract]
            string CheckRoleMasters(int UserId, string strMasterType, bool IsMasterName, int iEntryType, int iCoId, ref bool bExclude);

            /// <summary>
            /// Takes the same category, field and company arguments as GetPreferenceText but
            /// returns an int rather than a string.
            /// </summary>
            [OperationContract]
            int GetPreferenceValue(byte iCategory, int iFieldId, int iComId);

            [OperationContract]
            string GetPreferenceText(byte iCategory, int iFieldId, int iComId);

            [OperationContract]
            IdNamePair[] SetProductAttributes(int iMasterId, int iCompId);

            /// <summary>
            /// Unlike SetProductAttributes and GetAttributesForSelectedProduct, which take a master
            /// id, this takes a product group id plus an array of attribute strings and returns a
            /// single int.
            /// </summary>
            [OperationContract]
            int GetProductAttributes(int iProductGroupId, string[] arrAttributes,int iCompId);


            [OperationContract]
            string[] GetAttributesForSelectedProduct(int iMasterId, int iCompId);

            [OperationContract]
            IdNamePair[] GetExtraVariablesForFormula(int iVoucherType,int iCompId);

            [OperationContract]
            string SaveOptionControlFields(OptionControlFields objColFields, int iCompId);

            /// <summary>
            /// Loads one set of option control fields by option type and view form.
            /// LoadAllOptionControlFields returns an array for the company with no type or form
            /// filter, and SaveOptionControlFields stores one set and returns a string.
            /// </summary>
            [OperationContract]
            OptionControlFields LoadOptionControlFields(OptionControlType eOptionType, string sViewForm, int iCompId);

            [OperationContract]
            OptionControlFields[] LoadAllOptionControlFields(int iCompId);
            
    }
}
