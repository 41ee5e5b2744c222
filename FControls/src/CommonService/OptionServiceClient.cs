/*
 * A WCF client for the option service contract. Each method passes its arguments unchanged to the
 * channel that ClientBase opens and returns whatever the service returns. The constructors build
 * the endpoint either from a named configuration plus an address, or from an explicit binding and
 * address. Calls that report an outcome take iStatus and strErrorMsg by ref, so the caller reads
 * the status and error text from its own variables after the call returns.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using Focus.Common.DataStructs;

namespace FControls.CommonService
{
    /// <summary>
    /// The client of the option service (IOptionService) over a WCF channel.
    /// </summary>
    public class OptionServiceClient : ClientBase<IOptionService>, IOptionService
    {
        public OptionServiceClient(string endpointConfigurationName, EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public OptionServiceClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        /// <summary>
        /// Needs no configuration entry, because the binding and address fully describe the
        /// endpoint.
        /// </summary>
        public OptionServiceClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public Param ServeRequest(Param Param, string strSessionId)
        {
            return Channel.ServeRequest(Param, strSessionId);
        }

        public FilterHeaderStruct[] getFilterHeader(int iCompId, int iScreenId, ref int iStatus, ref string strErrorMsg)
        {
            return Channel.getFilterHeader(iCompId, iScreenId, ref iStatus, ref strErrorMsg);
        }

        /// <summary>
        /// iFilterId is passed by ref, so the service can write an id back into the caller's
        /// variable.
        /// </summary>
        public void saveFilter(int iCompId, int iScreenId, ref int iFilterId, string strFilterName, FilterBody[] objFilterBody, FilterQuery[] objFilterQuery, ref int iStatus, ref string strErrorMsg)
        {
            Channel.saveFilter(iCompId, iScreenId, ref iFilterId, strFilterName, objFilterBody, objFilterQuery, ref iStatus, ref strErrorMsg);
        }

        /// <summary>
        /// Both arrays are ref: the caller reads the filter body and query from the same variables
        /// after the call.
        /// </summary>
        public void getFilter(int iCompId, int iFilterId, ref FilterBody[] objLstFilterBody, ref FilterQuery[] objLstFilterQuery, ref int iStatus, ref string strErrorMsg)
        {
            Channel.getFilter(iCompId, iFilterId, ref objLstFilterBody, ref objLstFilterQuery, ref iStatus, ref strErrorMsg);
        }

        public string getOptionCtrlText(int iCompId, string strTableOrViewName, string strPrimaryColumn, string strDisplayColumn, int iId, ref int iStatus, ref string strErrorMsg)
        {
            return Channel.getOptionCtrlText(iCompId, strTableOrViewName, strPrimaryColumn, strDisplayColumn, iId, ref iStatus, ref strErrorMsg);
        }

        public IdNamePair[] LoadMasters(int iCompanyId)
        {
            return Channel.LoadMasters(iCompanyId);
        }
    }
}
