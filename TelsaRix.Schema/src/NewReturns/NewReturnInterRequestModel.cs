/*
 * Defines the section entries that NormalANX1 holds in its lists. Some entries carry their fields
 * and items directly, such as B2C, exports and imports of services, while others group
 * per-document classes in docs, mostly under a receiver ctin. Line items differ by section: B2C
 * uses ExcludeHSNItemDetails; exports with payment, SEZ with payment and imports of services use
 * InterItemDetails; exports and SEZ without payment use TaxableItemDetails; and B2B, deemed
 * exports and reverse charge use ItemDetails. Rules live in DataAnnotations attributes repeated
 * field by field, so a change to one rule must be copied to each class that repeats it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.NewReturns
{
    #region B2C
    /// <summary>
    /// Has no document header, receiver or doctyp; each entry is identified only by its POS and
    /// flags, with its amounts held in items.
    /// </summary>
    public class B2C_Data
    {
        /// <summary>
        /// Like the other string fields here that carry only Display, flag has no length or pattern
        /// check, so null or any text passes attribute validation.
        /// </summary>
        [Display(Name = "tax payer action")]
        public string flag { get; set; }


        /// <summary>
        /// Has no Range, so any decimal, negative included, passes attribute validation.
        /// </summary>
        [Display(Name = "Differential Percentage")]
        public decimal diffprcnt { get; set; }


        [Display(Name = "Flag for Supply covered under sec 7 of IGST Act")]
        public string sec7act { get; set; }

        /// <summary>
        /// Exactly two characters from 01 to 38, or 97 or 99: 07 and 38 pass, while 7, 00, 39 and
        /// 98 fail. The same four attributes repeat on every pos field below.
        /// </summary>
        [Required]
        [Display(Name = "Point of Sale.")]
        [MinLength(2, ErrorMessage = "GST System common database POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "GST System common database POS length can not exceed 2.")]
        [RegularExpression(@"^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "GST System common database POS is not valid.")]
        public string pos { get; set; }

        [Display(Name = "Flag indicating whether document to be auto-populated to refunds")]
        public string rfndelg { get; set; }

        /// <summary>
        /// The list itself carries no attributes, so a null or empty list passes.
        /// </summary>
        public List<ExcludeHSNItemDetails> items { get; set; }
    }
    #endregion


    #region B2B
    /// <summary>
    /// Groups documents by receiver: one ctin and that receiver's documents in docs.
    /// </summary>
    public class B2B_Data
    {

        /// <summary>
        /// Fifteen characters in one of two forms. The first is 2 digits, 5 letters, 4 digits, a
        /// letter, a non-zero digit or letter, a Z or non-zero digit or A to J letter, then any
        /// letter or digit, in either case. The second is 4 digits, 3 upper-case letters, 5 digits,
        /// U or O, N, then an upper-case letter or digit.
        /// </summary>
        [Required]
        [Display(Name = "GSTIN/UID of the Receiver taxpayer/UN,Govt Bodies")]
        [MinLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length must be 15.")]
        [MaxLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length can not exceed 15.")]
        [RegularExpression(@"^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))$", ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN is not valid.")]
        public string ctin { get; set; }


        /// <summary>
        /// Has no attributes, so a receiver with a null or empty list passes.
        /// </summary>
        public List<B2B_Document_Data> docs { get; set; }
    }


    /// <summary>
    /// doctyp, flag, diffprcnt, sec7act, pos and rfndelg are set per document, not per receiver, so
    /// two documents under one ctin may differ in them.
    /// </summary>
    public class B2B_Document_Data
    {
        /// <summary>
        /// (?-i) turns off case-insensitive matching, so only upper-case I, C or D pass. Null or
        /// empty also passes, because RegularExpression treats empty input as valid and no Required
        /// is set.
        /// </summary>
        [Display(Name = "Document Type")]
        [RegularExpression(@"^(?-i)(I|C|D)$", ErrorMessage = "Document Type is not valid.It allows only (I|C|D)'.")]
        public string doctyp { get; set; }

        [Display(Name = "tax payer action")]
        public string flag { get; set; }


        [Display(Name = "Differential Percentage")]
        public decimal diffprcnt { get; set; }


        [Display(Name = "Flag for Supply covered under sec 7 of IGST Act")]
        public string sec7act { get; set; }

        [Required]
        [Display(Name = "Point of Sale.")]
        [MinLength(2, ErrorMessage = "GST System common database POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "GST System common database POS length can not exceed 2.")]
        [RegularExpression(@"^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "GST System common database POS is not valid.")]
        public string pos { get; set; }

        [Display(Name = "Flag indicating whether document to be auto-populated to refunds")]
        public string rfndelg { get; set; }

        /// <summary>
        /// Carries no Required, so a null header passes at this level.
        /// </summary>
        public Document_Details doc { get; set; }

        public List<ItemDetails> items { get; set; }
    }


    /// <summary>
    /// Serves as the doc header in the B2B, SEZ and deemed-export document classes and in both
    /// export entries; Rev_Document_Data has none.
    /// </summary>
    public class Document_Details
    {
        /// <summary>
        /// Up to 16 letters, digits, hyphens or slashes: INV-12/001 passes, while a space or
        /// underscore fails.
        /// </summary>
        [Required]
        [Display(Name = "Document Number")]
        [MaxLength(16, ErrorMessage = "Document Number length can not exceed 16.")]
        [RegularExpression(@"^[a-zA-Z0-9-/]+$", ErrorMessage = "Document Number is not valid.")]
        public string num { get; set; }

        /// <summary>
        /// Requires dd-mm-yyyy with the day checked against the month. Days 01 to 28 pass in any
        /// month. Day 30 needs a month other than 02, and day 31 needs month 01, 03, 05, 07, 08, 10
        /// or 12. Day 29 of month 02 passes only when the year is divisible by 4, and for years
        /// ending in 00 only when it is divisible by 400: 2000 passes, 1900 fails. The year is
        /// otherwise any four digits.
        /// </summary>
        [Required]
        [Display(Name = "Document Date")]
        [RegularExpression(@"^(0[1-9]|1[0-9]|2[0-8]|29((?=-([0][13-9]|1[0-2])|(?=-(0[1-9]|1[0-2])-([0-9]{2}(0[48]|[13579][26]|[2468][048])|([02468][048]|[13579][26])00))))|30(?=-(0[13-9]|1[0-2]))|31(?=-(0[13578]|1[02])))-(0[1-9]|1[0-2])-[0-9]{4}$", ErrorMessage = "Invoice Date is not valid.")]
        public string dt { get; set; }

        /// <summary>
        /// Allows thirteen integer digits, two more than the item amounts, with at most two decimal
        /// places.
        /// </summary>
        [Required]
        [Display(Name = "Document Value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Document Value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Document Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal val { get; set; }
    }
    #endregion


    #region Exports with payment
    /// <summary>
    /// Has no POS or receiver field. The document header and the shipping block sit directly on
    /// each entry.
    /// </summary>
    public class Expwp_Data
    {
        [Display(Name = "Document Type")]
        [RegularExpression(@"^(?-i)(I|C|D)$", ErrorMessage = "Document Type is not valid.It allows only (I|C|D)'.")]
        public string doctyp { get; set; }

        [Display(Name = "tax payer action")]
        public string flag { get; set; }


        [Display(Name = "Flag indicating whether document to be auto-populated to refunds")]
        public string rfndelg { get; set; }

        public Document_Details doc { get; set; }

        public Shipping_Details sb { get; set; }

        public List<InterItemDetails> items { get; set; }
    }

    /// <summary>
    /// None of these fields is Required, and MinLength, MaxLength and RegularExpression all treat
    /// null as valid, so a shipping block with all fields null passes.
    /// </summary>
    public class Shipping_Details
    {
        /// <summary>
        /// The alternation splits at the top level, but the attribute accepts only a match spanning
        /// the whole string. The value must therefore be 3 to 7 digits or whitespace only: 123
        /// passes, while 12 and 12a fail.
        /// </summary>
        [Display(Name = "Shipping Bill No. or Bill of Export No.")]
        [MaxLength(7, ErrorMessage = "Shipping/Export Bill No length must be between 3 to 7.")]
        [RegularExpression(@"^[0-9]{3,7}|(^\s*$)$", ErrorMessage = "Shipping/Export Bill No is not valid.")]
        public string num { get; set; }

        [Display(Name = "Shipping Bill Date. or Bill of Export Date")]
        [RegularExpression(@"^(0[1-9]|1[0-9]|2[0-8]|29((?=-([0][13-9]|1[0-2])|(?=-(0[1-9]|1[0-2])-([0-9]{2}(0[48]|[13579][26]|[2468][048])|([02468][048]|[13579][26])00))))|30(?=-(0[13-9]|1[0-2]))|31(?=-(0[13578]|1[02])))-(0[1-9]|1[0-2])-[0-9]{4}$", ErrorMessage = "Shipping/Export Bill Date is not valid.")]
        public string dt { get; set; }

        /// <summary>
        /// One to six letters or digits. Null passes, but an empty string fails MinLength.
        /// </summary>
        [Display(Name = "Port Code")]
        [MinLength(1, ErrorMessage = "Port Code length must be 1.")]
        [MaxLength(6, ErrorMessage = "Port Code length can not exceed 6.")]
        [RegularExpression(@"^[a-zA-Z0-9]+$", ErrorMessage = "Port Code is not valid.")]
        public string pcode { get; set; }
    }
    #endregion


    #region Exports without payment
    /// <summary>
    /// Has the same fields as Expwp_Data apart from the item type; its items carry no tax amounts.
    /// </summary>
    public class Expwop_Data
    {
        [Display(Name = "Document Type")]
        [RegularExpression(@"^(?-i)(I|C|D)$", ErrorMessage = "Document Type is not valid.It allows only (I|C|D)'.")]
        public string doctyp { get; set; }

        [Display(Name = "tax payer action")]
        public string flag { get; set; }


        [Display(Name = "Flag indicating whether document to be auto-populated to refunds")]
        public string rfndelg { get; set; }

        public Document_Details doc { get; set; }

        public Shipping_Details sb { get; set; }

        public List<TaxableItemDetails> items { get; set; }
    }
    #endregion


    #region SEZ with payment
    /// <summary>
    /// Unlike B2B_Data.ctin, this ctin carries no attributes, so any string or null passes.
    /// </summary>
    public class SEZwp_Data
    {
        public string ctin { get; set; }


        public List<SEZwp_Document_Data> docs { get; set; }
    }


    /// <summary>
    /// Carries clmrfnd beside rfndelg and has no sec7act field.
    /// </summary>
    public class SEZwp_Document_Data
    {
        [Display(Name = "Differential Percentage")]
        public decimal diffprcnt { get; set; }

        [Display(Name = "Document Type")]
        [RegularExpression(@"^(?-i)(I|C|D)$", ErrorMessage = "Document Type is not valid.It allows only (I|C|D)'.")]
        public string doctyp { get; set; }

        [Display(Name = "tax payer action")]
        public string flag { get; set; }


        [Display(Name = "Flag indicating whether document to be auto-populated to refunds")]
        public string rfndelg { get; set; }


        [Required]
        [Display(Name = "Point of Sale.")]
        [MinLength(2, ErrorMessage = "GST System common database POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "GST System common database POS length can not exceed 2.")]
        [RegularExpression(@"^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "GST System common database POS is not valid.")]
        public string pos { get; set; }

        [Display(Name = "Supplier claiming refund")]
        public string clmrfnd { get; set; }

        public Document_Details doc { get; set; }


        public List<InterItemDetails> items { get; set; }
    }
    #endregion


    #region SEZ without payment
    /// <summary>
    /// This ctin is also unchecked. Its documents have neither diffprcnt nor clmrfnd.
    /// </summary>
    public class SEZwop_Data
    {
        public string ctin { get; set; }


        public List<SEZwop_Document_Data> docs { get; set; }
    }

    public class SEZwop_Document_Data
    {
        [Display(Name = "Document Type")]
        [RegularExpression(@"^(?-i)(I|C|D)$", ErrorMessage = "Document Type is not valid.It allows only (I|C|D)'.")]
        public string doctyp { get; set; }

        [Display(Name = "tax payer action")]
        public string flag { get; set; }


        [Display(Name = "Flag indicating whether document to be auto-populated to refunds")]
        public string rfndelg { get; set; }

        [Required]
        [Display(Name = "Point of Sale.")]
        [MinLength(2, ErrorMessage = "GST System common database POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "GST System common database POS length can not exceed 2.")]
        [RegularExpression(@"^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "GST System common database POS is not valid.")]
        public string pos { get; set; }

        public Document_Details doc { get; set; }


        public List<TaxableItemDetails> items { get; set; }
    }
    #endregion


    #region Deemed Exports
    /// <summary>
    /// Uses the same ctin rules as B2B_Data. Its documents carry the B2B document fields plus
    /// clmrfnd.
    /// </summary>
    public class DE_Data
    {
        [Required]
        [Display(Name = "GSTIN/UID of the Receiver taxpayer/UN,Govt Bodies")]
        [MinLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length must be 15.")]
        [MaxLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length can not exceed 15.")]
        [RegularExpression(@"^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))$", ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN is not valid.")]
        public string ctin { get; set; }

        public List<DE_Document_Data> docs { get; set; }
    }


    public class DE_Document_Data
    {
        [Display(Name = "Document Type")]
        [RegularExpression(@"^(?-i)(I|C|D)$", ErrorMessage = "Document Type is not valid.It allows only (I|C|D)'.")]
        public string doctyp { get; set; }

        [Display(Name = "tax payer action")]
        public string flag { get; set; }


        [Display(Name = "Differential Percentage")]
        public decimal diffprcnt { get; set; }


        [Display(Name = "Flag for Supply covered under sec 7 of IGST Act")]
        public string sec7act { get; set; }

        [Required]
        [Display(Name = "Point of Sale.")]
        [MinLength(2, ErrorMessage = "GST System common database POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "GST System common database POS length can not exceed 2.")]
        [RegularExpression(@"^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "GST System common database POS is not valid.")]
        public string pos { get; set; }

        [Display(Name = "Flag indicating whether document to be auto-populated to refunds")]
        public string rfndelg { get; set; }

        [Display(Name = "Supplier claiming refund")]
        public string clmrfnd { get; set; }

        public Document_Details doc { get; set; }

        public List<ItemDetails> items { get; set; }
    }
    #endregion


    #region Reverse charge supply
    /// <summary>
    /// type sits beside ctin with no attributes. The documents have no doc header or doctyp, and
    /// add suptyp, which is also unchecked.
    /// </summary>
    public class Rev_Data
    {
        [Required]
        [Display(Name = "GSTIN/UID of the Receiver taxpayer/UN,Govt Bodies")]
        [MinLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length must be 15.")]
        [MaxLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length can not exceed 15.")]
        [RegularExpression(@"^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))$", ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN is not valid.")]
        public string ctin { get; set; }

        public string type { get; set; }

        public List<Rev_Document_Data> docs { get; set; }
    }


    public class Rev_Document_Data
    {
        [Display(Name = "Differential Percentage")]
        public decimal diffprcnt { get; set; }


        [Display(Name = "Flag for Supply covered under sec 7 of IGST Act")]
        public string sec7act { get; set; }

        [Display(Name = "Flag indicating whether document to be auto-populated to refunds")]
        public string rfndelg { get; set; }

        [Display(Name = "tax payer action")]
        public string flag { get; set; }

        [Required]
        [Display(Name = "Point of Sale.")]
        [MinLength(2, ErrorMessage = "GST System common database POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "GST System common database POS length can not exceed 2.")]
        [RegularExpression(@"^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "GST System common database POS is not valid.")]
        public string pos { get; set; }

        public List<ItemDetails> items { get; set; }

        public string suptyp { get; set; }
    }
    #endregion


    #region Import of Services
    /// <summary>
    /// POS is Required here at entry level, while flag and rfndelg stay optional.
    /// </summary>
    public class Imps_Data
    {
        [Display(Name = "tax payer action")]
        public string flag { get; set; }

        [Display(Name = "Flag indicating whether document to be auto-populated to refunds")]
        public string rfndelg { get; set; }

        [Required]
        [Display(Name = "Point of Sale.")]
        [MinLength(2, ErrorMessage = "GST System common database POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "GST System common database POS length can not exceed 2.")]
        [RegularExpression(@"^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "GST System common database POS is not valid.")]
        public string pos { get; set; }

        public List<InterItemDetails> items { get; set; }
    }
    #endregion


    #region Import of Goods
    /// <summary>
    /// POS is checked once per entry, above the documents held in docs.
    /// </summary>
    public class Impg_Data
    {
        [Required]
        [Display(Name = "Point of Sale.")]
        [MinLength(2, ErrorMessage = "GST System common database POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "GST System common database POS length can not exceed 2.")]
        [RegularExpression(@"^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "GST System common database POS is not valid.")]
        public string pos { get; set; }

        public List<Impg_Document_Data> docs { get; set; }
    }
    #endregion
}
