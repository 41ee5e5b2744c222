using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A record saved from the quick-create form.
    /// </summary>
    [Serializable, DataContract]
    public class QuickCreateSave
    {

    }
}
