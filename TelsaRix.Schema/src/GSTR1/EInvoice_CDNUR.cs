/*
 * Describes credit and debit notes that carry no receiver identifier, as three nested classes.
 * EInvoice_CDNUR holds the note header and a list of numbered items, and each item wraps an
 * EInvoice_CDNURItmDet with the rate and amounts. Every check comes from a DataAnnotations
 * attribute. Validating the header does not descend into itms, so each item and its itm_det must
 * be validated separately. The patterns on decimal amounts are tested against the number's string
 * form under the current culture.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    public class EInvoice_CDNURItmDet
    {
        /// <summary>
        /// Required never fails on a decimal, because a decimal can't be null, so Range and the
        /// pattern do the real checking; 18.5 renders as "18.5" before the pattern is applied.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal rt { get; set; } = 0;

        [Required]
        [Display(Name = "Taxable value of Goods or Service as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "Taxable value must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; } = 0;

        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "IGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; } = 0;

        [Required]
        [Display(Name = "cess Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "Cess Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; } = 0;
    }

    public class EInvoice_CDNUR_ItmDet
    {
        /// <summary>
        /// As a non-nullable int, num always satisfies Required, so a serial number that was never
        /// set stays 0 and still passes.
        /// </summary>
        [Required]
        [Display(Name = "Serial no")]
        public int num { get; set; } = 0;

        [Required]
        [Display(Name = "Item Details")]
        public EInvoice_CDNURItmDet itm_det { get; set; } = null;
    }

    public class EInvoice_CDNUR
    {
        /// <summary>
        /// (?-i) keeps matching case-sensitive, so only the exact uppercase codes pass; "b2cl"
        /// fails.
        /// </summary>
        [Required]
        [Display(Name = "Typ of invoice")]
        [RegularExpression(@"^(?-i)(B2CL|EXPWP|EXPWOP)$", ErrorMessage = "Typ of invoice is not valid.It allows only (B2CL/EXPWP/EXPWOP)'.")]
        public string typ { get; set; } = null;

        [Required]
        [Display(Name = "Credit/debit note type")]
        [RegularExpression(@"^(?-i)(C|D|R)$", ErrorMessage = "Credit/debit note type is not valid.It allows only (C/D/R)'.")]
        public string ntty { get; set; } = null;

        [Required]
        [Display(Name = "Debit Note/Credit Note No.")]
        [RegularExpression(@"^[a-zA-Z0-9-/]+$", ErrorMessage = "Debit Note/Credit Note No is not valid.")]
        public string nt_num { get; set; } = null;

        /// <summary>
        /// Accepts dd-mm-yyyy, and lookaheads tie the day to the month and year. "29-02-2024"
        /// passes because 24 is a leap-year ending. "29-02-2023" fails, and so do "30-02-2024" and
        /// "31-04-2024". For century years, 2000 passes and 1900 fails.
        /// </summary>
        [Required]
        [Display(Name = "Credit/Debit date")]
        [RegularExpression(@"^(0[1-9]|1[0-9]|2[0-8]|29((?=-([0][13-9]|1[0-2])|(?=-(0[1-9]|1[0-2])-([0-9]{2}(0[48]|[13579][26]|[2468][048])|([02468][048]|[13579][26])00))))|30(?=-(0[13-9]|1[0-2]))|31(?=-(0[13578]|1[02])))-(0[1-9]|1[0-2])-[0-9]{4}$", ErrorMessage = "Credit/Debit date is not valid.")]
        public string nt_dt { get; set; } = null;

        [Required]
        [Display(Name = "Total Note Value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Total Note Value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})$", ErrorMessage = "Total Note Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal val { get; set; } = 0;

        /// <summary>
        /// pos has no Required, so null or empty passes all three checks. A value that is set must
        /// be exactly two characters and fall within 01–38, 97 or 99, so "39" fails.
        /// </summary>
        [Display(Name = "Maintained in GST System common database POS as provided in law / actual provision of service.")]
        [MinLength(2, ErrorMessage = "GST System common database POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "GST System common database POS length can not exceed 2.")]
        [RegularExpression(@"^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "GST System common database POS is not valid.")]
        public string pos { get; set; } = null;

        [Display(Name = "Source Type of IRN")]
        public string srctyp { get; set; } = null;

        [Display(Name = "IRN number")]
        public string irn { get; set; } = null;

        [Display(Name = "IRN generation Date")]
        public string irngendate { get; set; } = null;

        [Display(Name = "E-Invoice Status")]
        public string einvstatus { get; set; } = null;

        [Display(Name = "Auto Draft status")]
        public string autodft { get; set; } = null;

        [Display(Name = "Auto Drafted Date")]
        public string autodftdt { get; set; } = null;

        [Display(Name = "Error Code")]
        public string errorCd { get; set; } = null;

        [Display(Name = "Error Message")]
        public string errorMsg { get; set; } = null;

        /// <summary>
        /// Required rejects only a null list; an empty list passes.
        /// </summary>
        [Required]
        [Display(Name = "Items")]
        public List<EInvoice_CDNUR_ItmDet> itms { get; set; } = null;
    }
}
