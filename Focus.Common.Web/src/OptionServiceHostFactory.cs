namespace Focus.Common.Web
{
    /// <summary>
    /// Opens the OptionService service (OptionService.svc names it as its Factory): …/OptionService.svc/wsHttpCommon, contract IOptionService.
    /// </summary>
    public class OptionServiceHostFactory : ServeRequestHostFactory
    {
        public OptionServiceHostFactory() : base(typeof(IOptionService), "wsHttpCommon") { }
    }
}
