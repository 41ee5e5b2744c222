using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Actions of a menu that rights are given for.
    /// </summary>
    public enum MenuItems
    {
        Authorize,
        UnAuthorize,
        StopAuthorization
    }
}
