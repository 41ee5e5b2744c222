using Focus.Common.Web;

namespace Focus.Masters.Web
{
    /// <summary>
    /// Opens the MasterServices service (MasterServices.svc names it as its Factory): …/MasterServices.svc/wsHttpMasterServices, contract IMasterServices.
    /// </summary>
    public class MasterServicesHostFactory : ServeRequestHostFactory
    {
        public MasterServicesHostFactory() : base(typeof(IMasterServices), "wsHttpMasterServices") { }
    }
}
