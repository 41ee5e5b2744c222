using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Focus.Common.DataStructs;
using Focus.Security.BL;
using Focus.Security.DataStructs;

namespace Focus.Security.Web
{
    /// <summary>
    /// The security service (Security.svc, binding wsHttpSecurity): the server side of the
    /// client's ServeRequest(ServiceType.Security, …). Params decompresses to an Input whose Params
    /// is an object array: element 0 is the SecurityMethods code, the rest the positional arguments
    /// in the order the windows send them. Each code is handed to Focus.Security.BL's Users and the
    /// result sent back compressed in an Output's ReturnData. An unknown code returns null, as in
    /// the transaction service.
    /// </summary>
    public class Security : ISecurity
    {
        public Param ServeRequest(Param Params, string strSessionId)
        {
            Input input = (Input)Compression.DeConvert(Params);
            Object[] arrParams = (Object[])input.Params;
            SecurityMethods method = (SecurityMethods)arrParams[0];
            Users objUsers = new Users();

            switch (method)
            {
                // wndNewLogin, wndAdminLogin: user name, password, domain, machine, the client's
                // time, company, outlet, counter. A successful login gets its session (kept under
                // its id, where the services look it up) in the returned LoginStruct.
                case SecurityMethods.CheckLogin:
                    return Compression.Convert(new Output
                    {
                        ReturnData = objUsers.LoginFromAPI((string)arrParams[1], (string)arrParams[2], (string)arrParams[3], (string)arrParams[4],
                            (DateTime)arrParams[5], GetClientAddress(), (Int32)arrParams[6], (Int32)arrParams[7], (Int32)arrParams[8], 99, "", LoginFrom.Desktop)
                    });

                // wndLogin (the session expired): the same sign-in for the current company, with
                // no outlet or counter.
                case SecurityMethods.ChangeCompanySession:
                    return Compression.Convert(new Output
                    {
                        ReturnData = objUsers.LoginFromAPI((string)arrParams[1], (string)arrParams[2], (string)arrParams[3], (string)arrParams[4],
                            (DateTime)arrParams[5], GetClientAddress(), (Int32)arrParams[6], 0, 0, 99, "", LoginFrom.Desktop)
                    });

                // wndNewLogin's OTP panel: user name, one-time password, company.
                case SecurityMethods.IsValidUser_:
                    return Compression.Convert(new Output { ReturnData = objUsers.VerifyOTP((string)arrParams[1], (Int32)arrParams[2], (Int32)arrParams[3], LoginFrom.Desktop) });

                // wndNewLogin, before a new login while a company is open: ends the caller's session.
                case SecurityMethods.Logoff:
                    objUsers.LogoutSession(strSessionId);
                    return Compression.Convert(new Output { Status = true });

                // wndChangePWD: old password (null when set by the administrator), new password,
                // domain, machine, user, company; 1 when changed.
                case SecurityMethods.ChangePassword:
                    return Compression.Convert(new Output
                    {
                        ReturnData = objUsers.ChangePassword((string)arrParams[1], (string)arrParams[2], (string)arrParams[3], (string)arrParams[4],
                            (Int32)arrParams[5], (Int32)arrParams[6])
                    });

                // wndMain: user, language, company; the user's menu rights.
                case SecurityMethods.LoadMenus:
                    return Compression.Convert(new Output { ReturnData = objUsers.LoadMenus((Int32)arrParams[1], (Int32)arrParams[2], (Int32)arrParams[3]) });

                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// The address the request came from (the login's network policy checks it); empty when
        /// the host gives none.
        /// </summary>
        private static string GetClientAddress()
        {
            object objEndpoint = null;
            if (OperationContext.Current != null)
                OperationContext.Current.IncomingMessageProperties.TryGetValue(RemoteEndpointMessageProperty.Name, out objEndpoint);
            return objEndpoint == null ? "" : ((RemoteEndpointMessageProperty)objEndpoint).Address;
        }
    }
}
