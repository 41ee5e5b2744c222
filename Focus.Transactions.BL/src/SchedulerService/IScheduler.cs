namespace Focus.Transactions.BL.SchedulerService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="SchedulerService.IScheduler")]
    public interface IScheduler {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IScheduler/ServeRequest", ReplyAction="http://tempuri.org/IScheduler/ServeRequestResponse")]
        Focus.Common.DataStructs.Param ServeRequest(Focus.Common.DataStructs.Param Params, string strSessionId);
    }
}
