/*
 * Request model for creating an e-way bill from an existing invoice reference number. Irn
 * identifies the invoice, and the other members carry transport details with the same limits as
 * EwbDtls, plus export-shipping and dispatch sections. All rules are DataAnnotations attributes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelsaRix.Schema.Models.EInvoice
{
    /// <summary>
    /// Generate E-Way Bill by Providing the Invoice Reference No
    /// </summary>
    public class eWayBillByIRN_Data
    {
        /// <summary>
        /// Irn has no character pattern. FMinLength and MaxLength together hold it to exactly 64
        /// characters.
        /// </summary>
        [Display(Name = "Irn Number")]
        [FMinLength(64, "Irn", ErrorMessage = "Irn Number length must be 64.")]
        [MaxLength(64, ErrorMessage = "Irn Number length can not exceed 64.")]
        public string Irn { get; set; }

        /// <summary>
        /// This pattern lacks the ^ and $ anchors used in EwbDtls. RegularExpressionAttribute
        /// accepts a value only when the match covers the whole string, so a full 15 characters of
        /// two digits plus 13 uppercase letters or digits is still required.
        /// </summary>
        [Display(Name = "Transin/GSTIN")]
        [FMinLength(15, "TransId", ErrorMessage = "Transin/GSTIN length must be 15.")]
        [MaxLength(15, ErrorMessage = "Transin/GSTIN length can not exceed 15.")]
        [RegularExpression(@"([0-9]{2}[0-9A-Z]{13})", ErrorMessage = "Transin/GSTIN is not valid.")]
        public string TransId { get; set; }

        [Display(Name = "Name of the Transporter")]
        [FMinLength(3, "TransName", ErrorMessage = "Name of the Transporter must be a string minimum length of 3 and a maximum length of 100.")]
        [MaxLength(98, ErrorMessage = "Name of the Transporter length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Name of the Transporter is not valid.")]
        public string TransName { get; set; }

        [Display(Name = "Mode of Transport")]
        [MaxLength(1, ErrorMessage = "Mode of Transport length can not exceed 1.")]
        [RegularExpression("^(?-i)(1|2|3|4)$", ErrorMessage = "Mode of Transport is not valid.It allows only (1|2|3|4).")]
        public string TransMode { get; set; }

        /// <summary>
        /// Distance keeps Range 0 to 4000 and at most four digits. An unset int is 0 and passes.
        /// </summary>
        [Required]
        [Display(Name = "Distance")]
        [Range(0, 4000, ErrorMessage = "Distance must be between 0 to 4000")]
        [RegularExpression(@"^[0-9]{0,4}$", ErrorMessage = "Distance is not valid.")]
        public int Distance { get; set; }

        [Display(Name = "Tranport Document Number")]
        [MaxLength(15, ErrorMessage = "Tranport Document Number length can not exceed 15.")]
        [RegularExpression("^([a-zA-Z0-9/-]{1,15})$", ErrorMessage = "Tranport Document Number is not valid.")]
        public string TransDocNo { get; set; }

        [Display(Name = "Transport Document Date")]
        [FMinLength(10, "TransDocDt", ErrorMessage = "Tranport Document Date length must be 10.")]
        [MaxLength(10, ErrorMessage = "Transport Document Date length can not exceed 10.")]
        [RegularExpression("^[0-3][0-9]/[0-1][0-9]/[2][0][1-2][0-9]$", ErrorMessage = "Transport Document Date is not valid.")]
        public string TransDocDt { get; set; }

        /// <summary>
        /// VehNo is two letters followed by 2 to 18 characters from the class, 4 to 20 characters
        /// overall.
        /// </summary>
        [Display(Name = "Vehicle Number")]
        [FMinLength(4, "VehNo", ErrorMessage = "Vehicle Number must be a string minimum length of 4 and a maximum length of 20.")]
        [MaxLength(20, ErrorMessage = "Vehicle Number length can not exceed 20.")]
        [RegularExpression("^[A-Z|a-z]{2}([A-Z|a-z|0-9]{2,18})$", ErrorMessage = "Vehicle Number is not valid.")]
        public string VehNo { get; set; }

        [Display(Name = "Vehicle Type")]
        [MaxLength(1, ErrorMessage = "Vehicle Type length can not exceed 1.")]
        [RegularExpression("^(?-i)(O|R)$", ErrorMessage = "Vehicle Type is not valid.It allows only (O|R).")]
        public string VehType { get; set; }

        /// <summary>
        /// ExpShipDtls and DispDtls are separate objects whose own attributes are checked only when
        /// each is validated itself.
        /// </summary>
        public EWBExpShipDtls ExpShipDtls { get; set; }
        public EWBDispDtls DispDtls { get; set; }

    }
}
