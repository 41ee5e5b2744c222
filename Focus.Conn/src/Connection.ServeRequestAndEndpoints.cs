using System;
using System.ServiceModel;
using Focus.Common.DataStructs;

namespace Focus.Conn
{
    public static partial class Connection
    {
        /// <summary>
        /// Sends the Input to the service of its type and returns the service's Output. The
        /// binding (http or https, after the server's address) names both the endpoint
        /// configuration and the endpoint's address under the service. An expired session is
        /// renewed through the sign-in dialog and the request sent once more.
        /// </summary>
        public static Output ServeRequest(ServiceType type, Input objInput)
        {
            try
            {
                return Send(type, objInput);
            }
            catch (FaultException<InvalidSessionException>)
            {
                ReLogin();
                return Send(type, objInput);
            }
        }

        private static Output Send(ServiceType type, Input objInput)
        {
            string strUrl = GetServer(type);
            bool bHttps = strUrl.ToLower().StartsWith("https://");
            string strBinding = GetBindingName(bHttps, type);
            if (!strUrl.EndsWith("/" + strBinding))
                strUrl += "/" + strBinding;

            ChannelFactory<IServeRequest> objFactory = new ChannelFactory<IServeRequest>(strBinding, new EndpointAddress(strUrl));
            objFactory.Endpoint.EndpointBehaviors.Add(new ContractNameBehavior(GetContractName(type)));
            IServeRequest objChannel = objFactory.CreateChannel();
            try
            {
                return (Output)Compression.DeConvert(objChannel.ServeRequest(Compression.Convert(objInput), GlobalPref.SessionId));
            }
            finally
            {
                // A faulted channel cannot be closed cleanly, so it is aborted instead.
                ICommunicationObject objComm = (ICommunicationObject)objChannel;
                if (objComm.State == CommunicationState.Opened)
                    objComm.Close();
                else
                    objComm.Abort();
                objFactory.Abort();
            }
        }

        /// <summary>
        /// The address of the service (…/X.svc) that serves the type, from the program's settings.
        /// </summary>
        public static string GetServer(ServiceType type)
        {
            switch (type)
            {
                case ServiceType.Company: return GlobalPref.CompanyServer;
                case ServiceType.CoreMaster: return GlobalPref.CoreMasterServer;
                case ServiceType.CoreTransaction: return GlobalPref.CoreTransactionServer;
                case ServiceType.DBMnt: return GlobalPref.DBMntServer;
                case ServiceType.FixedAssets: return GlobalPref.FixedAssetsServer;
                case ServiceType.Synchronization: return GlobalPref.SynchronizationServer;
                case ServiceType.Home: return GlobalPref.HomeServer;
                case ServiceType.WMS: return GlobalPref.WMSServer;
                case ServiceType.OrgGroup: return GlobalPref.OrganizationServer;
                case ServiceType.Security: return GlobalPref.SecurityServer;
                case ServiceType.TranSettings:
                case ServiceType.GST:
                case ServiceType.Transaction: return GlobalPref.TransactionServer;
                case ServiceType.RDService: return GlobalPref.RDServer;
                case ServiceType.Scheduler: return GlobalPref.SchedulerServer;
                case ServiceType.Option:
                case ServiceType.CommonService: return GlobalPref.CommonServer;
                case ServiceType.DataManagement: return GlobalPref.DataManagementServer;
                case ServiceType.POS: return GlobalPref.POSServer;
                default: return GlobalPref.MasterServer;
            }
        }

        /// <summary>
        /// The name of the service contract behind each binding family (the interface the service
        /// implements, as 029's Transaction implements ITransaction).
        /// </summary>
        public static string GetContractName(ServiceType type)
        {
            switch (GetBindingName(false, type))
            {
                case "wsHttpOrganization": return "IOrganization";
                case "wsHttpSecurity": return "ISecurity";
                case "wsHttpTrans": return "ITransaction";
                case "wsRDHttp": return "IRDService";
                case "wsSchedulerHttp": return "IScheduler";
                case "wsHttpCommon": return "IOptionService";
                case "wsDMHttp": return "IDataManagement";
                case "wsHttpPos": return "IPosService";
                default: return "IMasterServices";
            }
        }
    }
}
