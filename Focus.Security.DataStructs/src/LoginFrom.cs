using System;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// Where a login comes from; stored as a byte in tSec_UserLog.iLoginFrom.
    /// </summary>
    public enum LoginFrom : byte
    {
        Browser,
        WebBrowser,
        WEB,
        Desktop,
        FocusIntegrated,
        AppSrv,
        OutletLogin,
        Normal,
        Reset
    }
}
