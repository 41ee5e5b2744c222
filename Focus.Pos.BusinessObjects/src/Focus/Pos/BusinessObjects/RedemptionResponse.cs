/*
 * Declares no members, so serializing it yields an empty object.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class RedemptionResponse
    {

    }
}
