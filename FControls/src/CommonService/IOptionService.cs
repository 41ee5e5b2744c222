namespace FControls.CommonService {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CommonService.IOptionService")]
    public interface IOptionService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOptionService/ServeRequest", ReplyAction="http://tempuri.org/IOptionService/ServeRequestResponse")]
        Focus.Common.DataStructs.Param ServeRequest(Focus.Common.DataStructs.Param Param, string strSessionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOptionService/getFilterHeader", ReplyAction="http://tempuri.org/IOptionService/getFilterHeaderResponse")]
        Focus.Common.DataStructs.FilterHeaderStruct[] getFilterHeader(int iCompId, int iScreenId, ref int iStatus, ref string strErrorMsg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOptionService/saveFilter", ReplyAction="http://tempuri.org/IOptionService/saveFilterResponse")]
        void saveFilter(int iCompId, int iScreenId, ref int iFilterId, string strFilterName, Focus.Common.DataStructs.FilterBody[] objFilterBody, Focus.Common.DataStructs.FilterQuery[] objFilterQuery, ref int iStatus, ref string strErrorMsg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOptionService/getFilter", ReplyAction="http://tempuri.org/IOptionService/getFilterResponse")]
        void getFilter(int iCompId, int iFilterId, ref Focus.Common.DataStructs.FilterBody[] objLstFilterBody, ref Focus.Common.DataStructs.FilterQuery[] objLstFilterQuery, ref int iStatus, ref string strErrorMsg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOptionService/getOptionCtrlText", ReplyAction="http://tempuri.org/IOptionService/getOptionCtrlTextResponse")]
        string getOptionCtrlText(int iCompId, string strTableOrViewName, string strPrimaryColumn, string strDisplayColumn, int iId, ref int iStatus, ref string strErrorMsg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOptionService/LoadMasters", ReplyAction="http://tempuri.org/IOptionService/LoadMastersResponse")]
        Focus.Common.DataStructs.IdNamePair[] LoadMasters(int iCompanyId);
    }
}
