using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// An account's budgets.
    /// </summary>
    [Serializable, DataContract]
    public class Budgets
    {

    }
}
