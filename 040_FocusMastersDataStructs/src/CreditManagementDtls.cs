using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// An account's credit-management settings.
    /// </summary>
    [Serializable, DataContract]
    public class CreditManagementDtls
    {

    }
}
