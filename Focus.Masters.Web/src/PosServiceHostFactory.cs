using Focus.Common.Web;

namespace Focus.Masters.Web
{
    /// <summary>
    /// Opens the POS service (PosService.svc names it as its Factory): …/PosService.svc/wsHttpPos, contract IPosService.
    /// </summary>
    public class PosServiceHostFactory : ServeRequestHostFactory
    {
        public PosServiceHostFactory() : base(typeof(IPosService), "wsHttpPos") { }
    }
}
