/*
 * Describes one kitchen order line for a display: voucher and user, kitchen transaction and
 * display ids, and the product, quantity and table. It also holds read and served flags, plus
 * combo or set details with a parent transaction id and a member name. Every member is a plain
 * auto-property, so changing MessageRead or Served raises no notification.
 */
using System.Runtime.Serialization;
using System.Windows;
namespace Focus.Pos.BusinessObjects
{
    public class KdsOrdernotification
    {
        [DataMember()]
        public string VoucherNo { get; set; }
        [DataMember()]
        public int UserId { get; set; }
        [DataMember()]
        public long KdsTransId { get; set; }
        [DataMember()]
        public int KdsId { get; set; }
        [DataMember()]
        public int KdsConfigId { get; set; }
        [DataMember()]
        public string ProductName { get; set; }
        [DataMember()]
        public decimal Quantity { get; set; }
        [DataMember()]
        public string TableName { get; set; }
        [DataMember()]
        public bool MessageRead { get; set; }
        [DataMember()]
        public bool Served { get; set; }
        [DataMember()]
        public long ParentTransId { get; set; }
        [DataMember()]
        public string ComboSetFullName { get; set; }
        [DataMember()]
        public int ComboId { get; set; }
        [DataMember()]
        public int SetId { get; set; }
        [DataMember()]
        public string MemberName { get; set; }
    }
}
