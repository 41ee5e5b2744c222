using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// An id and its name as combo boxes list them (master screens, master types).
    /// </summary>
    [Serializable, DataContract]
    public class ComboData
    {
        public ComboData()
        {
        }

        public ComboData(int iID, string strName)
        {
            ID = iID;
            Name = strName;
        }

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
