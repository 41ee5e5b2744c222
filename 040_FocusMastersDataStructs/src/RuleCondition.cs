using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    /// <summary>
    /// One condition of a rule branch (RuleBody).
    /// </summary>
    public class RuleCondition
    {
    }
}
