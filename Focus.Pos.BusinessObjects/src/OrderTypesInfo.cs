/*
 * An empty contract class marked [Serializable] and [DataContract] that holds nothing.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable, DataContract]
    public class OrderTypesInfo
    {
    }
}
