using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A dashboard item of a user as the home service lists it (HomeMethods.GetDashBoardItemsList)
    /// and the settings export writes it. Its members come with the callers that read them.
    /// </summary>
    [Serializable, DataContract]
    public class DashBoardDtls
    {
    }
}
