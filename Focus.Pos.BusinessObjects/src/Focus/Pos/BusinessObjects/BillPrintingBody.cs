/*
 * Describes one line of a printed bill: the product, its quantities, prices, discounts, taxes,
 * batch data and other per-line values, serialized under the same kind of data contract as the
 * header. Some amounts appear twice, once as a double and once as a string (Rate and Rate1, Gross
 * and Gross1). Nothing here keeps such pairs in step, so whoever fills a line must set both. Money
 * and quantity values mix double and decimal, so copying between them needs an explicit
 * conversion.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class BillPrintingBody
    {
        #region ctor
        /// <summary>
        /// The constructor does nothing, and DataContractSerializer creates instances without
        /// running constructors, so setup added here would not happen on deserialized lines.
        /// </summary>
        public BillPrintingBody()
        {
        }
        #endregion
        [DataMember]
        public String SNo { get; set; }
        [DataMember]
        public Int32 ProductId { get; set; }
        [DataMember]
        public String ProductCode { get; set; }
        [DataMember]
        public String ProductName { get; set; }
        [DataMember]
        public string ProductAlias { get; set; }
        /// <summary>
        /// Quantity and IndividualProdQuantity are stored separately; no code here derives one from
        /// the other.
        /// </summary>
        [DataMember]
        public double Quantity { get; set; }
        [DataMember]
        public double IndividualProdQuantity { get; set; }
        [DataMember]
        public double Rate { get; set; }
        /// <summary>
        /// The attribute still applies to Rate1 despite the blank line; Rate1 holds a text form of
        /// the rate kept apart from the numeric Rate.
        /// </summary>
        [DataMember]

        public string Rate1 { get; set; }
        [DataMember]

        public string Gross1 { get; set; }

        [DataMember]
        public string QuantityAlias { get; set; }
        [DataMember]
        public string RateAlias { get; set; }
        [DataMember]
        public string GrossAlias { get; set; }

        /// <summary>
        /// Disc, Tax, Net and Gross are independent stored values with no computed property, so a
        /// line with Gross 100, Disc 10 and Tax 5 only shows Net 95 if the producer stores 95.
        /// </summary>
        [DataMember]
        public double Disc { get; set; }
        [DataMember]
        public double Tax { get; set; }
        [DataMember]
        public double Net { get; set; }
        [DataMember]
        public double Gross { get; set; }
        [DataMember]
        public double DiscPercent { get; set; }
        [DataMember]
        public double TaxPercent { get; set; }
        [DataMember]
        public double Size { get; set; }
        [DataMember]
        public double Mrp { get; set; }
        [DataMember]
        public String Saving { get; set; }
        [DataMember]
        public String RMA { get; set; }
        [DataMember]
        public String Remark { get; set; }
        [DataMember]
        public String SetName { get; set; }
        [DataMember]
        public double SetQTY { get; set; }
        [DataMember]
        public String Batch { get; set; }
        [DataMember]
        public String BManufacturing { get; set; }
        [DataMember]
        public String BExpiry { get; set; }
        [DataMember]
        public String BarCode { get; set; }
        [DataMember]
        public String Product { get; set; }
        [DataMember]
        public String BlankSpace { get; set; }
        [DataMember]
        public String SchemeDiscL { get; set; }
        [DataMember]
        public int SetId { get; set; }

        [DataMember]
        public string Narration { get; set; }

        [DataMember]
        public string CurrencyCode { get; set; }
        [DataMember]
        public string CurrencyName { get; set; }
        [DataMember]
        public string PriceBookType { get; set; }
        [DataMember]
        public string PriceBookTagCode { get; set; }
        [DataMember]
        public string PriceBookTagName { get; set; }

        [DataMember]
        public int UnitId { get; set; }
        [DataMember]
        public string UnitCode { get; set; }
        [DataMember]
        public string UnitName { get; set; }

        [DataMember]
        public string AccountCode { get; set; }
        [DataMember]
        public string AccountName { get; set; }
        [DataMember]
        public string CashInOutCollDebitAccount { get; set; }
        [DataMember]
        public string CashInOutCollCreditAccount { get; set; }

        /// <summary>
        /// MinQty and MaxQty are decimal while Quantity is double, so comparing them needs a
        /// conversion, and no bound is enforced here.
        /// </summary>
        [DataMember]

        public decimal MinQty { get; set; }
        [DataMember]

        public decimal MaxQty { get; set; }
        /// <summary>
        /// DynamicLineFields stays null until assigned, so readers must check for null before
        /// iterating it.
        /// </summary>
        [DataMember]
        public DynamicLineWiseFields[] DynamicLineFields { get; set; }
        [DataMember]
        public string EODWastageProduct { get; set; }
        [DataMember]
        public decimal EODWastageQuantity { get; set; }
        /// <summary>
        /// These four assume-inclusive amounts are independent doubles; nothing here ties them to
        /// Gross or Net.
        /// </summary>
        [DataMember]
        public double GrossBeforeAssumeInclusive { get; set; }
        [DataMember]
        public double NettBeforeAssumeInclusive { get; set; }
        [DataMember]
        public double AssumeInclusiveOfGross { get; set; }
        [DataMember]
        public double AssumeInclusiveOfNett { get; set; }

        [DataMember]
        public Int16 ProductType { get; set; }

        [DataMember]
        public String TaxName { get; set; }
        /// <summary>
        /// CGST and SGST are separate doubles beside TaxName and are not summed into Tax by this
        /// class.
        /// </summary>
        [DataMember]
        public double CGST { get; set; }
        [DataMember]
        public double SGST { get; set; }

        [DataMember]
        public string KitchenRequest { get; set; }
        [DataMember]
        public string GiftVoucherName { get; set; }
        [DataMember]
        public string GiftVoucherStartSeries { get; set; }
        [DataMember]
        public string GiftVoucherEndSeries { get; set; }
        /// <summary>
        /// ItemDiscountedRate is decimal while Rate is double, so moving values between them
        /// requires conversion.
        /// </summary>
        [DataMember]
        public decimal ItemDiscountedRate { get; set; }
        [DataMember]
        public decimal ItemTotalDiscount { get; set; }

        /// <summary>
        /// The per-line salesman and member are plain strings, separate from any header-level
        /// names.
        /// </summary>
        [DataMember]
        public String  LineWiseSalesman { get; set; }
        [DataMember]
        public String LineWiseMember { get; set; }



    }
}
