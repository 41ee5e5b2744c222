/*
 * Carries one kitchen display's id, the configuration id it belongs to, its name, and whether it
 * is the default, as a data contract.
 */
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [DataContract()]
    public class KdsIdDtls
    {
        [DataMember()]
        public int iKdsId { get; set; }
        [DataMember()]
        public int iKdsConfigId { get; set; }
        [DataMember()]
        public string sKdsName { get; set; }
        [DataMember()]
        public bool bIsDefault { get; set; }
    }
}
