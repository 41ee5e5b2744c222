/*
 * One directed pair of voucher type ids; VoucherTypesMappingList builds its fixed table from
 * these.
 */
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    public class InterCompanyVoucherTypes
    {
        [DataMember]
        public int CurrVoucherTypeId { get; set; }

        [DataMember]
        public int MapVoucherTypeId { get; set; }
    }
}
