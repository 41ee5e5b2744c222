/*
 * Sends a request to the remote option service and returns its reply, or null for any other
 * ServiceType or on any exception. The input is converted with Compression.Convert and sent, with
 * the company id, through a WCF client whose endpoint follows the scheme of GlobalPref.Url; the
 * reply is converted back.
 */
using System;
using System.Windows;
using System.ServiceModel;
using FControls.CommonService;
using Focus.Common.DataStructs;

namespace FControls.Conn
{
	public static class Connection
	{
		//Connection Functions
		public static Focus.Common.DataStructs.Output ServeRequest(ServiceType type, Focus.Common.DataStructs.Input Params)
		{
            FControls.CommonService.OptionServiceClient optionclient = null;

			if (type == ServiceType.Option)
			{
				try
				{
                    Focus.Common.DataStructs.Param parm = Focus.Common.DataStructs.Compression.Convert(Params);
                    bool bsec = GlobalPref.Url.ToLower().Contains("https://");
                    string endname = ((bsec) ? "wsHttpsCommon" : "wsHttpCommon");
                    string urlend = GlobalPref.Url;
                    if(!urlend.Contains((bsec) ? "wsHttpsCommon" : "wsHttpCommon"))
                    {
                        urlend += "/" + endname;
                    }
					optionclient = new OptionServiceClient(endname, new EndpointAddress(urlend));
					return (Focus.Common.DataStructs.Output)Focus.Common.DataStructs.Compression.DeConvert(optionclient.ServeRequest(parm, GlobalPref.iCompId.ToString()));
				}
				catch (Focus.Common.DataStructs.InvalidSessionException)
				{
				}
				catch (Exception)
				{
				}
				finally
				{
					// Opened clients are closed and faulted ones aborted; a client in any other
					// state is left as it is.
					if (optionclient != null)
					{
						if (optionclient.State == CommunicationState.Opened)
							optionclient.Close();
						else if (optionclient.State == CommunicationState.Faulted)
							optionclient.Abort();
					}
				}
			}
            
			return null;
		}
	}
}
