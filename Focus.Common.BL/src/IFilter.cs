/*
 * Declares a WCF service contract for saving and loading screen filters, resolving option and
 * master display text, saving grid customization headers, and handling barcode templates and
 * generator data. Every operation takes a company id. Operations with ref iStatus and strErrorMsg
 * parameters get both values sent back to the caller in the reply.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Focus.Common.DataStructs;
namespace Focus.Common.BL
{
    [ServiceContract]
    public interface IFilter
    {
        [OperationContract]
        List<FilterHeaderStruct> getFilterHeader(int iCompId, int iScreenId, ref int iStatus, ref string strErrorMsg);
        [OperationContract]
        void saveFilter(int iCompId, int iScreenId, ref int iFilterId, string strFilterName, FilterBody[] objFilterBody, FilterQuery[] objFilterQuery, ref int iStatus, ref string strErrorMsg);
        [OperationContract]
        void getFilter(int iCompId, int iFilterId, ref FilterBody[] objLstFilterBody, ref FilterQuery[] objLstFilterQuery, ref int iStatus, ref string strErrorMsg);
        [OperationContract]
        string getOptionCtrlText(int iCompId, string strTableOrViewName, string strPrimaryColumn, string strDisplayColumn, int iId, ref int iStatus, ref string strErrorMsg);
        [OperationContract]
        string GetMasterValue(int iMasterTypeId, int iMasterId, string strFieldName, int iCompanyId);
        [OperationContract]
        GridCustomizationRetData saveGridCustomizationHeader(int iCompId, GridCustomizationHeader objGridCustHeader);
        [OperationContract]
        string SaveBarCodeGenerator(BarCodeGenerator objBarCode, int iComp);
        [OperationContract]
        BarCodeTemplate[] LoadBarCode(int iComp);
        [OperationContract]
        BarCodeGenerator LoadBarCodeData(char sTemplateId, int iComp);
        [OperationContract]
        BarCodePackField LoadPackFieldData(long iTransId, int iComp);
        [OperationContract]
        IdNamePair[] LoadMasters(int iCompanyId);
        [OperationContract]
        IdNamePair[] GetProductNames(int[] arrProductId, int iVoucherType, string sVoucherNos, int iCompId);
        /// <summary>
        /// Returns a char, the same type LoadBarCodeData takes as its template id, and can also
        /// pass a string back through strInitialString.
        /// </summary>
        [OperationContract]
        char LoadDefaultBarcodeTemplate(int iComp, ref string strInitialString);
    }
}
