/*
 * Holds account-update settings as one serializable contract: two flags and four integers, all of
 * which stay false or zero until a caller sets them.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [DataContract]
    [Serializable]
    public class FAUpdate
    {
        [DataMember]
        public bool UpdateFA { get; set; }

        [DataMember]
        public bool LineWise { get; set; }

        [DataMember]
        public int DefaultStockAccount { get; set; }

        [DataMember]
        public int DefaultWIPAccount { get; set; }

        [DataMember]
        public int DueDate { get; set; }

        [DataMember]
        public int InvMasterTypeId { get; set; }
    }
}
