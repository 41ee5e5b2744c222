/*
 * Defines the validation rules for an advance-receipt record and a flat companion shape. AT holds
 * a place of supply, an INTER/INTRA supply type, an A/D flag and a list of ATmDet rows. Each row
 * holds a rate, the advance amount and four tax amounts, all checked by DataAnnotations range and
 * two-decimal patterns. ATG4Js repeats the header and row fields side by side as doubles, adds
 * inum, txval and VType, and has no validation attributes.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;



namespace TelsaRix.Schema.Models.GSTR4
{

    public class ATmDet
    {
        /// <summary>
        /// Required can never fail on a decimal, because the value is never null, so an unset rate
        /// stays 0 and passes; the Range and pattern checks do the real work: 18 and 12.5 pass,
        /// 12.345 fails the pattern and 1000 fails the range.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places")]

        public decimal rt { get; set; }
        /// <summary>
        /// The pattern has no minus sign, so a negative advance fails both the pattern and the zero
        /// lower bound of Range.
        /// </summary>
        [Required]
        [Display(Name = "Amount of Advance received")]
        [Range(0, 9999999999999.99, ErrorMessage = "Amount of Advance received must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Amount of Advance received is not valid.Valid decimal number with maximum 2 decimal places")]
        public decimal ad_amt { get; set; }
        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "IGST Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places")]

        public decimal iamt { get; set; }
        [Required]

        [Display(Name = "CGST Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "CGST Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "CGST Amount is not valid.Valid decimal number with maximum 2 decimal places")]
        public decimal camt { get; set; }
        [Required]

        [Display(Name = "SGST Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "SGST Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "SGST Amount is not valid.Valid decimal number with maximum 2 decimal places")]
        public decimal samt { get; set; }
        [Required]

        [Display(Name = "Cess Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places")]
        public decimal csamt { get; set; }
    }
    public class AT
    {
        /// <summary>
        /// The value must be exactly two characters, and the pattern only admits 01 to 38, 97 and
        /// 99, so "7" fails the length check and "39" fails the pattern.
        /// </summary>
        [Required]
        [Display(Name = "Place of supply")]
        [MinLength(2, ErrorMessage = "Place of supply length must be 2")]
        [MaxLength(2, ErrorMessage = "Place of supply POS length can not exceed 2")]
        [RegularExpression(@"^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "Place of supply is not valid")]
        public string pos { get; set; }

        /// <summary>
        /// Matching is case-sensitive, so "inter" and "Intra" are rejected; the five-character
        /// bounds add nothing beyond what the pattern already forces.
        /// </summary>
        [Required]
        [Display(Name = "Supply Type of invoice")]
        [MinLength(5, ErrorMessage = "Supply Type of invoice length must be 5")]
        [MaxLength(5, ErrorMessage = "Supply Type of invoice length can not exceed 5")]
        [RegularExpression(@"^(?-i)(INTER|INTRA)$", ErrorMessage = "Supply Type of invoice is not valid.It allows only (INTER/INTRA)")]
        public string sply_ty { get; set; }

        //A--Add
        //D---Delete
        [Required]
        [Display(Name = "Flag")]
        [MinLength(1, ErrorMessage = "Flag length must be 1.")]
        [MaxLength(1, ErrorMessage = "Flag length can not exceed 1.")]
        [RegularExpression(@"^(?-i)(D|A)$", ErrorMessage = "Flag is not valid.It allows only (D/A)'.")]
        public string flag { get; set; }

        /// <summary>
        /// Required only rejects a null list; an empty list passes.
        /// </summary>
        [Required]
        [Display(Name = "Item Details")]
        public List<ATmDet> itms { get; set; }
    }

    /// <summary>
    /// Nothing here limits values to two decimal places or to the ranges set on ATmDet, since the
    /// amounts are doubles and carry no attributes.
    /// </summary>
    public class ATG4Js
    {
        public int VType { get; set; }
        public string inum { get; set; }
        public string flag { get; set; }
        public string pos { get; set; }
        public string sply_ty { get; set; }
        public double ad_amt { get; set; }
        public double rt { get; set; }
        public double txval { get; set; }
        public double iamt { get; set; }
        public double camt { get; set; }
        public double samt { get; set; }
        public double csamt { get; set; }
    }
}
