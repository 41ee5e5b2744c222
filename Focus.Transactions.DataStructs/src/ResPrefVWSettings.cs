/*
 * Carries boolean switches and small numeric settings as one serializable object; every one of its
 * nine properties is a DataMember, so data contract serialization writes them all.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Transactions.DataStructs
{
  [Serializable]
  [DataContract]
  public class ResPrefVWSettings
  {
    [DataMember]
    public bool IsWMSEnabled { get; set; }
    [DataMember]
    public bool Is3PLEnabled { get; set; }
    [DataMember]
    public bool IgnoreDayInExp { get; set; }
    [DataMember]
    public bool CanNotSellBatchExpInNext { get; set; }
    [DataMember]
    public int CantSellBatchesExpireInNextNo { get; set; }
    /// <summary>
    /// A byte, so it only holds 0 through 255, while the count beside it is a full int.
    /// </summary>
    [DataMember]
    public byte CantSellBatchesExpireInNextMonth { get; set; }
    [DataMember]
    public byte ReservationPolicy { get; set; }
    [DataMember]
    public short DecimalQuantity { get; set; }
    [DataMember]
    public bool AllowExpBatches { get; set; }
  }

}
