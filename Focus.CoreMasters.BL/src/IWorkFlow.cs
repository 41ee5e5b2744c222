/*
 * Declares WCF operations to save, load, update and delete a company's WorkFlowInfo. The write
 * calls return a WFReturnMessege instead of using ref error parameters, and updates also take two
 * int id lists.
 */
using System.Collections.Generic;
using Focus.CoreMasters.DataStructs;
using System.ServiceModel;

namespace Focus.CoreMasters.BL
{
    [ServiceContract]
    public interface IWorkFlow
    {
        [OperationContract]
        WFReturnMessege SaveWorkFlow(WorkFlowInfo workflow, int iCompanyId);

        [OperationContract]
        WorkFlowInfo GetWorkFlowData(int iCompanyId, int iWorkFlowId);

        [OperationContract]
        WFReturnMessege UpdateWorkFlow(WorkFlowInfo wf, List<int> lstPreLinkId, List<int> lstPreNodeId, int iCompanyId);

        [OperationContract]
        WFReturnMessege DeleteWorkFlow(int iWorkFlowId, int iCompanyId);
    }
}
