/*
 * Carries the before and after state of a void or comp change on one voucher. It holds old and new
 * product lists, each split into plain items and combo or set items, a deleted list, and flags for
 * the kind of product and whether the change came from a void. VoidCompProduct is one product line
 * with its transaction, parent links, quantity and modifier transaction ids. Neither class has
 * data contract attributes, and every list is null until assigned.
 */
using System.Collections.Generic;
namespace Focus.Pos.BusinessObjects
{
    public class ProductVoidComp
    {
        public string VoucherNo { get; set; }
        public bool IsFully { get; set; }
        public List<VoidCompProduct> ProductInfoOld { get; set; }
        public List<VoidCompProduct> ProductInfoOldComboOrSet { get; set; }
        
        public List<VoidCompProduct> ProductInfoNew { get; set; }
        public List<VoidCompProduct> ProductInfoNewComboOrSet { get; set; }
        
        public List<VoidCompProduct> ProductInfoDeleted { get; set; }
        public bool IsFromVoid { get; set; }
        public bool IsSetProduct { get; set; }
        public bool IsComboProduct { get; set; }
        public bool IsNormalProduct { get; set; }
    }
    public class VoidCompProduct
    {
        public int ParentId { get; set; }
        public long ParentTransId { get; set; }       
        public int ProductId { get; set; }        
        public string ProductName { get; set; }
        public long TransactionId { get; set; }
        public decimal Quantity { get; set; }
        /// <summary>
        /// Holds the transaction ids of modifiers attached to this line; it is null until assigned.
        /// </summary>
        public List<long> ModifierTransactionId { get; set; }
    }
}
