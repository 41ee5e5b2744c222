using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The screens whose authorization flows the settings export takes (ExportSettings hands
    /// (int)AppScreens.Vouchers to Authorization.ExportAuthorizationFlow as the flows' type): the
    /// vouchers' flows are the transaction flows, AuthorizationTypes.Transaction (2).
    /// </summary>
    [Serializable, DataContract]
    public enum AppScreens
    {
        [EnumMember]
        Vouchers = (int)AuthorizationTypes.Transaction
    }
}
