using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// One stored default filter on an MRP screen. Each entry is a boolean value bound to a screen
    /// and a field id.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MRPScreensFilterSettings
    {
        /// <summary>
        /// Auto indentity id(primary key)
        /// </summary>
        [DataMember]
        public int id { get; set; }

        /// <summary>
        /// Screen id of selected field
        /// </summary>
        [DataMember]
        public MRPScreens iScreenid { get; set; }

        /// <summary>
        /// The field type is sent as a raw int, so its meaning depends on how the screen interprets
        /// it.
        /// </summary>
        [DataMember]
        public int iFieldType { get; set; }

            /// <summary>
        /// field id of adding default fillter
        /// </summary>
        [DataMember]
        public int iFieldId { get; set; }

            /// <summary>
        /// value (it depends on boolean value)
        /// </summary>
        [DataMember]
        public bool bValue { get; set; }
    }
}
