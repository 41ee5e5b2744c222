/*
 * Sort keys for date, voucher type and voucher number as data-contract members; Date is zero.
 */
using System.Runtime.Serialization;


namespace Focus.CoreMasters.DataStructs
{
    #region SortColumns enum

    [DataContract]
    public enum SortColumns
    {
        [EnumMember]
        Date,
        
        [EnumMember]
        VoucherType,

        [EnumMember]
        VoucherNo
     }
    #endregion
}
