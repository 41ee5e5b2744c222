using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class AuthorizationDetails
    {
    }
}
