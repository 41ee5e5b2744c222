/*
 * A serializable floor record with an id, name, code, colour, an image as a byte array and a
 * security type.
 */
using System;
using System.Runtime.Serialization;
namespace Focus.Pos.BusinessObjects
{
    #region Namespaces

    #endregion

    [Serializable]
    [DataContract]
    public class TblFloor
    {
        #region Properties
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Color { get; set; }

        /// <summary>
        /// A DataContractSerializer writes these bytes as base64 text, which makes the image about
        /// a third larger in the payload.
        /// </summary>
        [DataMember]
        public byte[] Image { get; set; }

        [DataMember]
        public short SecurityType { get; set; }
        #endregion
    }
}
