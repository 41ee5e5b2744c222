/*
 * One row of the outstanding purchase order report: a type code, a string reference order number,
 * and integer header, body and customer ids.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
namespace Focus.MRP.DataStructs
{
    #region Structure PONotPostedData

    /// <summary>
    /// Strructure For outstanding Purchase Order Customized Report
    /// </summary>
    [Serializable]
    [DataContract]
    public class POBasicHeader
    {
        [DataMember]
        public Int32 iType { get; set; }
        [DataMember]
        public string sRefOrderNo { get; set; }
        [DataMember]
        public Int32 iHeaderId { get; set; }
        [DataMember]
        public Int32 iBodyId { get; set; }
        [DataMember]
        public Int32 iCustomerId { get; set; }
    }


    #endregion
}
