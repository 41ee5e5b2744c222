/*
 * Describes purchase invoices from unregistered suppliers for GSTR4 as DataAnnotations-checked
 * data. B2BURInv holds invoice-level fields and a Required list of B2BURItm. Each item pairs a
 * serial number with one B2BURItmDet of rate and tax amounts. B2BURItc holds tax totals with an
 * eligibility code. Strings are checked by pattern and length, amounts by a pattern on their text
 * and a numeric range.
 */
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR4
{
    /// <summary>
    /// Tax figures for one item of a purchase from an unregistered supplier. All amounts have at
    /// most two decimals, between 0 and 9999999999999.99.
    /// </summary>
    public class B2BURItmDet
    {
        /// <summary>
        /// As with the other amounts, a whole rate like 12 passes the pattern as does 12.00.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0.0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        public decimal rt { get; set; }
        [Required]
        [Display(Name = "Taxable value of Goods or Service as per invoice")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxable value must be between 0 to 9999999999999.99")]
        public decimal txval { get; set; }
        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "IGST Amount must be between 0 to 9999999999999.99")]
        public decimal iamt { get; set; }
        [Required]
        [Display(Name = "CGST Amount as per invoice")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "CGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "CGST Amount must be between 0 to 9999999999999.99")]
        public decimal camt { get; set; }
        [Required]
        [Display(Name = "SGST Amount as per invoice")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "SGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "SGST Amount must be between 0 to 9999999999999.99")]
        public decimal samt { get; set; }
        [Required]
        [Display(Name = "cess Amount as per invoice")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess Amount must be between 0 to 9999999999999.99")]
        public decimal csamt { get; set; }
    }
    
    /// <summary>
    /// The four totals carry Required alone, so no pattern or range applies to them, and Required
    /// has no effect on a decimal that defaults to 0.
    /// </summary>
    public class B2BURItc
    {
        [Required]
        [Display(Name = "Total Tax available as ITC CGST Amount")]
        public decimal tx_c { get; set; }
        [Required]
        [Display(Name = "Total Tax available as ITC IGST Amount")]
        public decimal tx_i { get; set; }
        [Required]
        [Display(Name = "Total Tax available as ITC SGST Amount")]
        public decimal tx_s { get; set; }
        [Required]
        [Display(Name = "Total Tax available as ITC CESS Amount")]
        public decimal tx_cs { get; set; }
        /// <summary>
        /// MaxLength(2) lets an empty string through but Required rejects it; one or two characters
        /// of any kind pass.
        /// </summary>
        [Required]
        [Display(Name = "Eligiblity of Total Tax available as ITC")]
        [MaxLength(2)]
        public string elg { get; set; }
    }
    
    /// <summary>
    /// num has no range, so 0 or a negative serial passes; itm_det is the one member here that
    /// Required can reject, when it is null.
    /// </summary>
    public class B2BURItm
    {
        [Required]
        [Display(Name = "Serial no")]
        public int num { get; set; }
        [Required]
        [Display(Name = "item Details")]
        public B2BURItmDet itm_det { get; set; }
    }
    
    public class B2BURInv
    {
        /// <summary>
        /// Required rejects null and empty. MaxLength caps the value at 16 characters, so a
        /// 17-character number fails even if every character fits the pattern.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Number")]
        [RegularExpression("^[a-zA-Z0-9-/]+$", ErrorMessage = "Invoice Number is not valid.")]
        [MaxLength(16, ErrorMessage = "Invoice Number length can not exceed 16.")]
        public string inum { get; set; }
        /// <summary>
        /// Day-month-year with hyphens, DD-MM-YYYY: "05-11-2019" passes, while "5-11-2019" and
        /// "05/11/2019" fail.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Date")]
        [RegularExpression("^((0[1-9]|[12][0-9]|3[01])[-](0[1-9]|1[012])[-]((19|20)\\d\\d))$", ErrorMessage = "Invoice Date is not valid.")]
        public string idt { get; set; }
        [Required]
        [Display(Name = "Supplier Invoice Value")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Invoice Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "Invoice value must be between 0 to 9999999999999.99")]
        public decimal val { get; set; }
        /// <summary>
        /// Same code set as the other POS fields: 01 to 38, 97 or 99, always two digits.
        /// </summary>
        [Required]
        [Display(Name = "Place of supply.")]
        [RegularExpression("^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "Place of supply is not valid.")]
        [MinLength(2, ErrorMessage = "Place of supply length must be 2.")]
        [MaxLength(2, ErrorMessage = "Place of supply POS length can not exceed 2.")]
        public string pos { get; set; }
        /// <summary>
        /// Exactly INTER or INTRA in capitals; (?-i) keeps the match case-sensitive, so "inter"
        /// fails. Both words are five letters, which the length limits restate.
        /// </summary>
        [Required]
        [Display(Name = "Supply Type of invoice")]
        [RegularExpression("^(?-i)(INTER|INTRA)$", ErrorMessage = "Supply Type of invoice is not valid.It allows only (INTER/INTRA)'.")]
        [MinLength(5, ErrorMessage = "Supply Type of invoice length must be 5.")]
        [MaxLength(5, ErrorMessage = "Supply Type of invoice length can not exceed 5.")]
        public string sply_ty { get; set; }
        /// <summary>
        /// One capital letter, D or A; a lowercase letter fails the pattern.
        /// </summary>
        [Required]
        [Display(Name = "Flag")]
        [RegularExpression("^(?-i)(D|A)$", ErrorMessage = "Flag is not valid.It allows only (D/A)'.")]
        [MinLength(1, ErrorMessage = "Flag length must be 1.")]
        [MaxLength(1, ErrorMessage = "Flag length can not exceed 1.")]
        public string flag { get; set; }
        /// <summary>
        /// Required rejects a null list, but an empty list passes, so an invoice with no items is
        /// accepted by these attributes.
        /// </summary>
        [Required]
        [Display(Name = "items")]
        public System.Collections.Generic.List<B2BURItm> itms { get; set; }
    }

}
