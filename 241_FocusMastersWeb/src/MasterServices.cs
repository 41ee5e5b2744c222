using System;
using System.ServiceModel;
using Focus.Common.DataStructs;
using Focus.CoreMasters.BL;
using Focus.CoreMasters.DataStructs;
using Focus.Session.BL;

namespace Focus.Masters.Web
{
    /// <summary>
    /// The masters services (MasterServices.svc, binding wsHttpMasterServices): the server side of
    /// the client's ServeRequest for the ServiceTypes that share that binding. Params decompresses
    /// to an Input whose Params is an object array: element 0 the method code (its enum tells the
    /// ServiceType), the rest the positional arguments in the order the windows send them. The
    /// company is the session's. The core-masters codes that have their class here are handed to
    /// Focus.CoreMasters.BL; other codes answer null, as the transaction service does.
    /// </summary>
    public class MasterServices : IMasterServices
    {
        public Param ServeRequest(Param Params, string strSessionId)
        {
            Input input = (Input)Compression.DeConvert(Params);
            Object[] arrParams = (Object[])input.Params;
            if (!(arrParams[0] is CoreMastersMethods))
                return null;

            Common.DataStructs.Session objSession = SessionController.GetSession(strSessionId);
            if (objSession == null)
                throw new FaultException<InvalidSessionException>(new InvalidSessionException("Invalid Session"), new FaultReason("Invalid Session"));

            int iErrorNo = 0;
            string strErrorMsg = string.Empty;
            switch ((CoreMastersMethods)arrParams[0])
            {
                // wndDayIn, wndDayEnd: the base currency and a date (packed date-time); the rates
                // in force then, looked up by currency. An error comes back as the Message.
                case CoreMastersMethods.ExchangeRateGet:
                case CoreMastersMethods.GetExchangeRates:
                    ExchangeRateBody[] arrRates = new ExchangeRateDefinition().GetExchangeRateDetails(objSession.CompanyId, (Int32)arrParams[1],
                        Convert.ToInt64(arrParams[2]), ref iErrorNo, ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = arrRates, Message = strErrorMsg ?? string.Empty, Status = iErrorNo == 0 });

                default:
                    break;
            }
            return null;
        }
    }
}
