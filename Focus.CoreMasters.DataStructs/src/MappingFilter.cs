/*
 * Builds a lookup that pairs each voucher type id with the list of voucher type ids it can be
 * mapped against. The sales and purchase ids all share one combined list. The remaining ids each
 * get their own small list.
 */
using System.Collections.Generic;
using System.Linq;
using Focus.Common.DataStructs;

namespace Focus.CoreMasters.DataStructs
{
    public class MappingFilter
    {
        /// <summary>
        /// These lists are public and can be changed, and GetVoucherTypesList reads lstSales and
        /// lstPurchase at the moment it is called.
        /// </summary>
        public List<int> lstSales = new List<int> { 3328, 1792, 5632, 2560, 7424, 6144 };
        public List<int> lstPurchase = new List<int> { 768, 6400, 8192, 2304, 2560, 1280 };
        public List<int> lstStock = new List<int> { 5376, 2048, 7936, 3072, 512, 1280 };
        public List<IdNamePair> GetVoucherTypesList()
        {
            // Concat keeps duplicates, so lstboth has twelve entries.
            var lstboth = (lstSales.Concat(lstPurchase)).ToList();

            // The first twelve pairs share the same lstboth instance, so a change made through one
            // Tag shows up in all of them. A new list is built on every call.
            List<IdNamePair> lstsesvch = new List<IdNamePair> {

                new IdNamePair{ID = 3328, Tag=lstboth},//sales order
                new IdNamePair{ID = 1792, Tag=lstboth},//Quotation
                new IdNamePair{ID = 5632, Tag=lstboth},//Indent
                new IdNamePair{ID = 2560, Tag=lstboth},//Kitchen
                new IdNamePair{ID = 7424, Tag=lstboth},//Delivery
                new IdNamePair{ID = 6144, Tag=lstboth},//Sales
                
                //mixed vouchers.... purchase indent, Receipt note, MaterialReceipt, Purchase, Debit note
                
                new IdNamePair{ID = 768, Tag=lstboth},//Purchase indent
                new IdNamePair{ID = 6400, Tag=lstboth},//Receipt note
                new IdNamePair{ID = 8192, Tag=lstboth},//Material Receipt
                new IdNamePair{ID = 2304, Tag=lstboth},//Purchase 
                new IdNamePair{ID = 2560, Tag=lstboth},//Kitchen
                new IdNamePair{ID = 1280, Tag=lstboth},//Debit note
                
                #region combination of all
                new IdNamePair{ID = 5376, Tag=new List<int>(new []{ 5376, 2048 })},//units conversion
                new IdNamePair{ID = 2048, Tag=new List<int>(new []{ 5376,2048,7936 })},//Price List
                new IdNamePair{ID = 3072, Tag=new List<int>(new []{ 3072})},//Delivery Death
                new IdNamePair{ID = 512, Tag=new List<int>(new []{ 512})},//receipt, wastage
                new IdNamePair{ID = 7936, Tag=new List<int>(new []{ 7936})},//Stock Journal

                #endregion
            };
            return lstsesvch;
        }
    }
}
