/*
 * Declares the master-data operations behind the master screens: saving and loading master records
 * and their properties, tree and view management, row sequencing, quick create, account budgets
 * and appropriations, alternate products and XML import and export. Every method takes a company
 * id, named iCompanyId or iCompId. Results come back as data-struct objects. Failures come back
 * either inside a returned ReturnMessege or through a ref error string, so a caller must check
 * whichever one the method's signature uses.
 */
using System.ServiceModel;

using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Security.Cryptography;

using Focus.Common.Extensions;
using Focus.DatabaseFactory;

using Focus.Common.DataStructs;


namespace Focus.Masters.BL 
{
    /// <summary>
    /// Interface for the all masters Master screen
    /// This interface provides contract for master screen services that are exposed as REST/SOAP service
    /// </summary>
    public interface IMaster
    {
        #region fixed ServiceConstracts

        /// <summary>
        /// Returns a plain object, so the caller must test and cast the result; the ref string can
        /// carry an error message back.
        /// </summary>
        object CheckbinCapacityforProduct(int iCompanyId, int iProductId, int changedBinCapcity, ref string strErrorMessege);

        /// <summary>
        /// Takes both the main and the alternate language id, plus the saving user's id.
        /// </summary>
        Focus.Masters.DataStructs.UniqueConstraintsReturnMessege SaveMasters(Focus.Masters.DataStructs.MasterDataInfo objMasterDataInfo, int iCompanyId, int iLanguageId, int iAltLanguageId, int UserId);

        /// <summary>
        /// When objExModType is omitted, ExModType.Both is used; C# bakes optional defaults into
        /// each call site, so changing this default only reaches callers after they are rebuilt.
        /// </summary>
        Focus.Masters.DataStructs.Master GetMasterGeneration(int iMasterId, int iLanguageId, int iParentId, int iUserId, int iCompanyId, Focus.Masters.DataStructs.ExModType objExModType = Focus.Masters.DataStructs.ExModType.Both);

        Focus.Masters.DataStructs.ReturnMessege SaveMasterTypeOrProperty(Focus.Masters.DataStructs.MasterSetTypeProperty objMasterSetTypeProperty, int iCompanyId);

        Focus.Masters.DataStructs.MasterViewDetails[] GetMastersViews(int iMasterTypeId, int UserId, int iCompanyId, ref string strErrorMsg);

        /// <summary>
        /// Takes the tree id and table list together with both language ids and the revision id and
        /// bAllowRevision flag.
        /// </summary>
        Focus.Masters.DataStructs.MasterDataInfo GetMasterDataTable(int iMasterId, int iLanguageId, int iAltLang, int iTreeId, Masters.DataStructs.TableInfo[] arrTableInfo, int iCompanyId, Masters.DataStructs.ProdAttributeReturn objProdAttributeReturn, int iRevisionId, bool bAllowRevision);

        /// <summary>
        /// Shares the ExModType.Both default, and its call-site behaviour, with
        /// GetMasterGeneration.
        /// </summary>
        Focus.Masters.DataStructs.MasterScreenStructure GetMasterListData(Focus.Masters.DataStructs.MasterRetrieval objMasterRetrieval, int iCompanyId, Focus.Masters.DataStructs.ExModType objExModType = Focus.Masters.DataStructs.ExModType.Both);

        Focus.Masters.DataStructs.MasterListData GetListData(Focus.Masters.DataStructs.GetListData objGetListData, int iCompanyId);

        /// <summary>
        /// Masters here are named by the strMasterName and strModule pair plus a tree id, as in
        /// ChangeTreeParent, GetCompareTree and DeleteTree; the ids come as an array, with a
        /// separate iDropId and iParentId.
        /// </summary>
        Focus.Masters.DataStructs.ReturnMessege ChangeSelectedRowsSequence(string strMasterName, string strModule, int iTreeId, int[] arrMasterId, int iDropId, int iParentId, int iCompanyId);

        Focus.Masters.DataStructs.ReturnMessege SaveTreeCustomization(Focus.Masters.DataStructs.MasterTreeCustomization objSaveTreeCustomization, int iCompanyId);

        /// <summary>
        /// strViewQuery is passed by ref, so the callee can hand an updated view query back to the
        /// caller.
        /// </summary>
        Focus.Masters.DataStructs.ReturnMessege FilterByView(int iViewId, int iMasterDefId, ref string strViewQuery, string strMasterName, string strModule, int iCompanyId);

        Focus.Masters.DataStructs.ReturnMessege ChangeTreeParent(string strMasterName, string strModule, int iTreeId, int[] arrMasterId, int iParentId, int iCompanyId);

        Focus.Masters.DataStructs.ReturnMessege CreateTree(Focus.Masters.DataStructs.Tree objTree, int iCompanyId);

        Focus.Masters.DataStructs.ReturnMessege CreateView(Focus.Masters.DataStructs.ViewCondition objViewCondition, int iCompanyId);

        Focus.Masters.DataStructs.ViewCondition GetViewCondition(int iTreeId, int iMasterTypeId, int iCompanyId);

        Focus.Masters.DataStructs.ReturnMessege DeleteView(int iTreeId, int iMasterTypeId, int iCompanyId);

        Focus.Masters.DataStructs.CompareTree GetCompareTree(string strMasterName, string strModule, int iTreeId, int iCompanyId);

        /// <summary>
        /// Unlike ChangeTreeParent, the placement arrives as MasterTreeData entries rather than an
        /// id array and one parent id.
        /// </summary>
        Focus.Masters.DataStructs.ReturnMessege ChangeTreeParentCompare(string strMasterName, string strModule, int iTreeId, Focus.Masters.DataStructs.MasterTreeData[] objMasterTreeData, int iCompanyId);

        Focus.Masters.DataStructs.ReturnMessege DeleteTree(int iTreeId, string strMasterName, string strModule, int iMasterTypeId, int iCompanyId);

        Focus.Masters.DataStructs.ReturnMessege GetIncremetalValue(Focus.Masters.DataStructs.SaveFieldIncrement objSaveFieldIncrement, bool bWithTrans, int iCompanyId);

        /// <summary>
        /// Direction comes from bMoveUp, and the neighbouring masters are given through
        /// iPreMasterId and iNextMasterId.
        /// </summary>
        Focus.Masters.DataStructs.ReturnMessege ChangeSequence(bool bMoveUp, string strMasterName, string strModule, int iTreeId, int iPreMasterId, int iNextMasterId, int iParentId, int iCompanyId);

        Focus.Masters.DataStructs.ReturnMessege MassUpdate(Focus.Masters.DataStructs.MassUpdate objMassUpdate, int iCompanyId);

        Focus.Masters.DataStructs.AuditTrial[] GetAuditTrial(Focus.Masters.DataStructs.FieldInfo objFieldInfo, int iCompanyId);

        Focus.Masters.DataStructs.MasterSetTypeProperty GetMasterProperties(int iMasterId, int iMasterTypeId, int iCompanyId);

        Focus.Masters.DataStructs.QuickCreate GetQuickCreate(Focus.Masters.DataStructs.DefaultFields objDefaultFields, int iCompanyId);

        /// <summary>
        /// Takes the same DefaultFields input as GetQuickCreate but returns id/name pairs and
        /// reports errors through the ref string.
        /// </summary>
        Focus.Common.DataStructs.IdNamePair[] GetQuickCreateData(Focus.Masters.DataStructs.DefaultFields objDefaultFields, int iCompanyId, ref string strError);

        Focus.Masters.DataStructs.ReturnMessege SaveQuickCreate(Focus.Masters.DataStructs.QuickCreateSave objQuickCreateSave, int iCompanyId, int UserId);

        Focus.Masters.DataStructs.ReturnMessege SaveTranferAccount(Focus.Masters.DataStructs.AccountTransfer objAccountTransfer, int iCompanyId);

        /// <summary>
        /// SaveDeptAppropriation and LoadDeptAppropriation exchange the same DeptAppropriation
        /// array type keyed by account id, so what one saves has the shape the other returns;
        /// saving reports only a bool.
        /// </summary>
        bool SaveDeptAppropriation(Focus.Transactions.DataStructs.DeptAppropriation[] arrDeptApp, int iAcctId, int iCompId);

        Focus.Transactions.DataStructs.DeptAppropriation[] LoadDeptAppropriation(int iAccountId, int iCompId);

        Focus.Masters.DataStructs.ReturnMessege SaveAcctBudgets(Focus.Masters.DataStructs.Budgets objBudgets, int iCompId);

        /// <summary>
        /// bActType is passed with the master id, and the result is a Budgets object, the same type
        /// SaveAcctBudgets takes.
        /// </summary>
        Focus.Masters.DataStructs.Budgets GetBugdet(int iMasterId, bool bActType, int iCompId);

        Focus.Masters.DataStructs.ReturnMessege GetAcctBackTrack(Focus.Masters.DataStructs.BackTrackLoad objBackTrackSaving, int iCompanyId);

        Focus.Masters.DataStructs.ReturnMessege SaveMasterSorting(Focus.Masters.DataStructs.SortingMaster objSortingMaster, int iAlternateLangId, int iCompId);
        #endregion ServiceConstracts

        #region non fixed ServiceConstracts

        Focus.Masters.DataStructs.ProdAttributeDtls[] GetAttributes(string sName, ref string strErrorMessege, int iCompanyId);

        Focus.Masters.DataStructs.CreditManagementDtls GetCreditManagementDtls(int iMasterId, int iTreeId, int iCompanyId);


        Focus.Masters.DataStructs.ReturnMessege GetMasterVariableValue(string strVariableName, int iMasterId,int iBodyId, int iCompId);

        /// <summary>
        /// Takes an array of master ids together with tree, language and session ids, and returns a
        /// single MasterValues object.
        /// </summary>
        Focus.Masters.DataStructs.MasterValues GetMasterValues(int iMasterTypeId, int[] arrMasterIds, int iTreeId, int iLanguageId, int iCompanyId,string strSessionId);

        Focus.Masters.DataStructs.ReturnMessege GetMasterHirarchy(Focus.Masters.DataStructs.MasterHierarchy objMasterHierarchy, int iCompanyId);



        Focus.Masters.DataStructs.AlternateRelatedProduct GetARProduct(Focus.Masters.DataStructs.ARProduct objARProduct, int iCompanyId);

        Focus.Masters.DataStructs.ReturnMessege SaveARProduct(Focus.Masters.DataStructs.AlternateRelatedProduct objAlternateRelatedProduct, int iCompanyId);

        /// <summary>
        /// Export and import both take a file path from the caller; the import also takes
        /// bIsServer.
        /// </summary>
        Focus.Masters.DataStructs.ReturnMessege ExportMasterDataToXML(Focus.Masters.DataStructs.MDIERetrieve objMDIERetrieve, int iCompanyId, string strExportPath);

        Focus.Masters.DataStructs.ReturnMessege ImportDataFrmXMLToDB(Focus.Masters.DataStructs.ImportDataFrmXMLToDB objImportDataFrmXMLToDB, int iCompanyId, string strImportPath, bool bIsServer);

        /// <summary>
        /// Unlike SaveMasters, this returns an int and reports errors through the ref string,
        /// taking a MasterAPI object and the user id.
        /// </summary>
        int SaveMaster(Focus.Masters.DataStructs.MasterAPI objMasterAPI, ref string strError, int iCompanyId, int iUserId);

        #endregion
    }
}
