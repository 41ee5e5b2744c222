/*
 * Sends parameter arrays to backend services and returns each Output in one of three ways:
 * synchronously, on a pool thread, or as a batch run in parallel. Each array is wrapped in an
 * Input before it is passed to ServeRequest. GetBindingName maps each ServiceType to the name of
 * its HTTP or HTTPS binding. GlobalPref reads the session, the company and the per-service server
 * addresses out of Application.Current.Properties, where wndLogin writes a new SessionId after a
 * sign-in. Its fixed endpoint names are the plain HTTP names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Windows;
using Focus.Common.DataStructs;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using Focus.CoreMasters.DataStructs;
namespace Focus.Conn
{
    public static partial class Connection
    {
        #region Connection


        /// <summary>
        /// Wraps the arguments unchanged as Input.Params and blocks the caller until ServeRequest
        /// returns; called with no arguments, Params is an empty array.
        /// </summary>
        public static Output CallServeRequest(ServiceType type, params object[] arrParams)
        {
            Input objInput = new Input();
            objInput.Params = arrParams;

            return ServeRequest(type, objInput);
        }

        /// <summary>
        /// Runs one ServeRequest per parameter array, all at once on thread-pool threads, and
        /// returns the Outputs in the same order as arrParams: three arrays give a three-element
        /// result whose index 1 answers arrParams[1]. An empty list yields an empty array.
        /// </summary>
        public async static Task<Output[]> CallServeRequestParallelAsync(ServiceType type, List<object[]> arrParams)
        {
            List<Task<Output>> lstReturn = new List<Task<Output>>();

            for (int i = 0; i < arrParams.Count; i++)
            {
                // Declared inside the loop so each lambda captures its own Input; a single
                // variable declared outside would let tasks that start late read the Input of a
                // later iteration.
                Input objInput = new Input();
                objInput.Params = arrParams[i];

                lstReturn.Add(Task.Run(() => ServeRequest(type, objInput)));
            }

            // Completes only after every task finishes; if any ServeRequest threw, the await
            // rethrows and no array is returned.
            await Task.WhenAll(lstReturn);

            List<Output> lst = new List<Output>();

            foreach (Task<Output> t in lstReturn)
            {
                // Every task has finished at this point, so Result returns at once instead of
                // blocking.
                lst.Add(t.Result);
            }

            return lst.ToArray();
        }


        /// <summary>
        /// Moves the synchronous ServeRequest onto a pool thread so a UI thread can await it
        /// without freezing.
        /// </summary>
        public async static Task<Output> CallServeRequestAsync(ServiceType type, params object[] arrParams)
        {

            Input objInput = new Input();
            objInput.Params = arrParams;
            return await Task.Run(() => ServeRequest(type, objInput));
        }

        /// <summary>
        /// Groups service types that share one binding, and the flag only picks the Https variant
        /// of each name: FixedAssets with true gives wsHttpsMasterServices, with false
        /// wsHttpMasterServices.
        /// </summary>
        public static string GetBindingName(bool isHttpsBinding, ServiceType objServiceType)
        {
            switch (objServiceType)
            {
                case ServiceType.Company:
                case ServiceType.Common:
                case ServiceType.CoreMaster:
                case ServiceType.CoreTransaction:
                case ServiceType.DBMnt:
                case ServiceType.FixedAssets:
                case ServiceType.Master:
                case ServiceType.Synchronization:
                case ServiceType.Home:
                case ServiceType.WMS:
                case ServiceType.TaxSettings:
                case ServiceType.AuditTrails:
                case ServiceType.FocusAuditTrails:
                case ServiceType.Masters:
                case ServiceType.GeneralRequest:
                    if (!isHttpsBinding)
                        return "wsHttpMasterServices";
                    else
                        return "wsHttpsMasterServices";


                case ServiceType.OrgGroup:
                    if (!isHttpsBinding)
                        return "wsHttpOrganization";
                    else
                        return "wsHttpsOrganization";

                case ServiceType.Security:
                    if (!isHttpsBinding)
                        return "wsHttpSecurity";
                    else
                        return "wsHttpsSecurity";

                // 013's voucher-field saves send the transaction service's codes under TranSettings,
                // its self-invoice voucher type and fields under GST
                case ServiceType.TranSettings:
                case ServiceType.GST:
                case ServiceType.Transaction:
                    if (!isHttpsBinding)
                        return "wsHttpTrans";
                    else
                        return "wsHttpsTrans";

                case ServiceType.RDService:
                    if (!isHttpsBinding)
                        return "wsRDHttp";
                    else
                        return "wsRDHttps";

                case ServiceType.Scheduler:
                    if (!isHttpsBinding)
                        return "wsSchedulerHttp";
                    else
                        return "wsSchedulerHttps";
                case ServiceType.Option:
                case ServiceType.CommonService:
                    if (!isHttpsBinding)
                        return "wsHttpCommon";
                    else
                        return "wsHttpsCommon";
                case ServiceType.DataManagement:
                    if (!isHttpsBinding)
                        return "wsDMHttp";
                    else
                        return "wsDMHttps";

                case ServiceType.POS:
                    {
                        if (!isHttpsBinding)
                            return "wsHttpPos";
                        else
                            return "wsHttpsPos";
                    }
             

                // Types not listed above get an empty string rather than an exception, so callers
                // have to check for it.
                default:
                    return "";

            }
        }

        #endregion

        #region ReLogin

        /// <summary>
        /// Blocks until the modal login dialog closes; a successful sign-in has already stored the
        /// new SessionId in the application properties by then.
        /// </summary>
        private static void ReLogin()
        {
            wndLogin objLogin = new wndLogin();
            objLogin.ShowDialog();
        }



        #endregion

    }

    public static partial class GlobalPref
    {
        /// <summary>
        /// Falls back to the internal session constant when no SessionId is stored, or when reading
        /// throws, for instance when Application.Current is null.
        /// </summary>
        public static string SessionId
        {
            get
            {
                try
                {
                    if (Application.Current.Properties["SessionId"] != null)
                        return Application.Current.Properties["SessionId"].ToString();
                    else
                        return "FOCUS_INT_SESSION";
                }
                catch
                {
                    return "FOCUS_INT_SESSION";
                }
            }
        }

        /// <summary>
        /// Convert.ToInt32 turns a missing (null) entry into 0, and the catch maps a non-numeric
        /// value or an absent Application to 0 as well.
        /// </summary>
        public static int CompId
        {
            get
            {
                try
                {
                    return Convert.ToInt32(Application.Current.Properties["CompId"]);
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// The same value that SessionId returns when no session is stored.
        /// </summary>
        public static string InternalSessionId
        {
            get
            {
                return "FOCUS_INT_SESSION";
            }
        }


        /// <summary>
        /// Like the other fixed endpoint names here, this is the plain HTTP binding name and does
        /// not follow the HTTPS choice that GetBindingName can make.
        /// </summary>
        public static string FixedAssetsEndpoint
        {
            get
            {
                return "wsHttpMasterServices";
            }
        }

        /// <summary>
        /// The FixedAssetsServer entry must be set before this is read: a missing entry is null,
        /// and ToString on it throws. The same holds for every server getter below except RDServer.
        /// </summary>
        public static string FixedAssetsServer
        {
            get
            {
                return Application.Current.Properties["FixedAssetsServer"].ToString();
            }
        }


        public static string TranEndPoint
        {
            get
            {
                return "wsHttpTrans";
            }
        }

        public static string TransactionServer
        {
            get
            {
                return Application.Current.Properties["TransactionServer"].ToString();
            }
        }

        public static string POSServer
        {
            get
            {
                return Application.Current.Properties["POSServer"].ToString();
            }
        }

        public static string POSEndPoint
        {
            get
            {
                return "wsHttpPos";
            }
        }

        /// <summary>
        /// Reads the same POSServer entry as POSServer, so both go to one server while using
        /// different endpoint names.
        /// </summary>
        public static string ResPOSServer
        {
            get
            {
                return Application.Current.Properties["POSServer"].ToString();
            }
        }

        /// <summary>
        /// This name is not among those GetBindingName returns.
        /// </summary>
        public static string ResPOSEndPoint
        {
            get
            {
                return "wsRestPosHttp";
            }
        }

        public static string SecurityEndPoint
        {
            get
            {
                return "wsHttpSecurity";
            }
        }

        public static string SecurityServer
        {
            get
            {
                return Application.Current.Properties["SecurityServer"].ToString();
            }
        }

        public static string RDEndPoint
        {
            get
            {
                return "wsRDHttp";
            }
        }

        /// <summary>
        /// The only server getter with a fallback: a missing entry or an absent Application gives
        /// localhost.
        /// </summary>
        public static string RDServer
        {
            get
            {
                try
                {
                    return Application.Current.Properties["RDServer"].ToString();
                }
                catch
                {
                    return "localhost";

                }
            }
        }

        public static string SchedulerEndPoint
        {
            get
            {
                return "wsSchedulerHttp";
            }
        }

        public static string SchedulerServer
        {
            get
            {
                return Application.Current.Properties["SchedulerServer"].ToString();
            }
        }

        public static string CommonServer
        {
            get
            {
                return Application.Current.Properties["CommonServer"].ToString();
            }
        }
        public static string CommonEndPoint
        {
            get
            {
                return "wsHttpCommon";
            }
        }

        /// <summary>
        /// Reads the key DataManagement, without the Server suffix that the other server keys
        /// carry.
        /// </summary>
        public static string DataManagementServer
        {
            get
            {
                return Application.Current.Properties["DataManagement"].ToString();
            }
        }
        public static string DataManagementEndPoint
        {
            get
            {
                return "wsDMHttp";
            }
        }
        public static string DBMntServer
        {
            get
            {
                return Application.Current.Properties["DBMntServer"].ToString();
            }
        }

        /// <summary>
        /// DBMnt shares the master-services binding, as in its GetBindingName case.
        /// </summary>
        public static string DbmntEndPoint
        {
            get
            {
                return "wsHttpMasterServices";
            }
        }

        public static string MasterServer
        {
            get
            {
                return Application.Current.Properties["MasterServer"].ToString();
            }
        }

        public static string MasterServicesEndPoint
        {
            get
            {
                return "wsHttpMasterServices";
            }
        }

            public static string CompanyServer
        {
            get
            {
                return Application.Current.Properties["CompanyServer"].ToString();
            }
        }


        public static string CompanyEndPoint
        {
            get
            {
                return "wsHttpMasterServices";
            }
        }

        public static string CreditManagementServer
        {
            get
            {
                return Application.Current.Properties["CreditManagementServer"].ToString();
            }
        }
        public static string CreditManagementEndpoint
        {
            get { return "wsHttpMasterServices"; }
        }

        

        public static string HomeServer
        {
            get
            {
                return Application.Current.Properties["HomeServer"].ToString();
                
            }
        }
        public static string HomeEndpoint
        {
            get { return "wsHttpMasterServices"; }
        }
        public static string CoreMasterServer
        {
            get
            {
                return Application.Current.Properties["CoreMasterServer"].ToString();
            }
        }
        public static string CoreMasterEndpoint
        {
            get { return "wsHttpMasterServices"; }
        }
        public static string CoreTransactionServer
        {
            get
            {
                return Application.Current.Properties["CoreTransactionServer"].ToString();
            }
        }
        public static string CoreTransactionEndpoint
        {
            get { return "wsHttpMasterServices"; }

        }
        public static string SynchronizationServer
        {
            get
            {
                return Application.Current.Properties["SynchronizationServer"].ToString();
            }
        }
        public static string SynchronizationServerEndpoint
        {
            get { return "wsHttpMasterServices"; }
        }

        public static string OrganizationServer
        {
            get
            {
                return Application.Current.Properties["OrganizationServer"].ToString();
            }
        }

        public static string OrganizationEndPoint
        {
            get { return "wsHttpOrganization"; }
        }

        public static string PayrollServer
        {
            get
            {
                return Application.Current.Properties["PayrollServer"].ToString();
            }
        }


        /// <summary>
        /// Reads the MasterServer entry, so WMS calls go to the master server over the
        /// master-services binding, as GetBindingName also maps WMS.
        /// </summary>
        public static string WMSServer
        {
            get
            {
                return Application.Current.Properties["MasterServer"].ToString();
            }
        }

        public static string WMSEndpoint
        {
            get { return "wsHttpMasterServices"; }
        }
      
    }
}
