using System;
using System.ServiceModel;
using Focus.Common.DataStructs;
using Focus.CoreMasters.BL;
using Focus.CoreMasters.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Session.BL;

namespace Focus.Masters.Web
{
    /// <summary>
    /// The masters services (MasterServices.svc, binding wsHttpMasterServices): the server side of
    /// the client's ServeRequest for the ServiceTypes that share that binding. Params decompresses
    /// to an Input whose Params is an object array: element 0 the method code (its enum tells the
    /// ServiceType), the rest the positional arguments in the order the windows send them. The
    /// company is the session's. The core-masters codes that have their class here are handed to
    /// Focus.CoreMasters.BL, the masters codes of the GST preferences to Focus.Masters.BL's
    /// MasterCustomization; other codes answer null, as the transaction service does.
    /// </summary>
    public class MasterServices : IMasterServices
    {
        public Param ServeRequest(Param Params, string strSessionId)
        {
            Input input = (Input)Compression.DeConvert(Params);
            Object[] arrParams = (Object[])input.Params;
            if (!(arrParams[0] is CoreMastersMethods) && !(arrParams[0] is MastersMethods))
                return null;

            Common.DataStructs.Session objSession = SessionController.GetSession(strSessionId);
            if (objSession == null)
                throw new FaultException<InvalidSessionException>(new InvalidSessionException("Invalid Session"), new FaultReason("Invalid Session"));

            int iErrorNo = 0;
            string strErrorMsg = string.Empty;
            if (arrParams[0] is MastersMethods)
                return ServeMasters((MastersMethods)arrParams[0], arrParams, objSession.CompanyId);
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

        /// <summary>
        /// 013's GST preferences: the master type (or tag) whose GST fields are to be made, or the
        /// extra field to save. An empty Message is success; an extra field answers 1 when saved.
        /// </summary>
        private static Param ServeMasters(MastersMethods eMethod, Object[] arrParams, int iCompanyId)
        {
            string strErrorMsg = string.Empty;
            MasterCustomization objMasterCustomization = new MasterCustomization();
            object objResult;
            switch (eMethod)
            {
                case MastersMethods.GSTFieldCreationShippingAddress:
                    objResult = objMasterCustomization.GSTFieldCreationShippingAddress(Convert.ToInt32(arrParams[1]), ref strErrorMsg, iCompanyId);
                    break;
                case MastersMethods.GSTFieldCreationGSTTag:
                    objResult = objMasterCustomization.GSTFaTagFieldsCreation(Convert.ToInt32(arrParams[1]), ref strErrorMsg, iCompanyId);
                    break;
                case MastersMethods.GSTFieldCreationECom:
                    objResult = objMasterCustomization.GSTFieldCreationECom(Convert.ToInt32(arrParams[1]), ref strErrorMsg, iCompanyId);
                    break;
                case MastersMethods.SaveExtraField:
                    objResult = objMasterCustomization.SaveExtraField((AddField)arrParams[1], ref strErrorMsg, iCompanyId, false);
                    break;
                default:
                    return null;
            }
            return Compression.Convert(new Output { ReturnData = objResult, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });
        }
    }
}
