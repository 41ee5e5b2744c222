/*
 * Carries an e-way bill validity extension request. Under DataAnnotations validation the bill
 * number is required and the vehicle number, remaining distance, transport mode and transport
 * document number are limited, while the place, address, reason and status members are unchecked.
 */
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.EWaybill
{
    /// <summary>
    /// Request to extend an e-way bill's validity. The transport fields carry the same rules as the
    /// e-way bill by IRN.
    /// </summary>
    public class ExtendValidity
    {
        [Required]
        [Display(Name = "E-Way Bill Number")]
        public string ewbNo { get; set; }

        /// <summary>
        /// Two letters followed by 2 to 18 letters or digits gives 4 to 20 characters, the same cap
        /// as MaxLength: "AB12" passes and "A123" fails. A null or empty value passes both
        /// attributes.
        /// </summary>
        [Display(Name = "Vehicle Number")]
        [MaxLength(20, ErrorMessage = "Vehicle Number length can not exceed 20.")]
        [RegularExpression("^[A-Z|a-z]{2}([A-Z|a-z|0-9]{2,18})$", ErrorMessage = "Vehicle Number is not valid.")]
        public string vehicleNo { get; set; }

        public string fromPlace { get; set; }
        public int fromState { get; set; }
        public int fromPincode { get; set; }

        /// <summary>
        /// The range is inclusive, so 0 and 4000 pass and 4001 fails. An unset int is 0 and also
        /// passes.
        /// </summary>
        [Display(Name = "Remaining Distance")]
        [Range(0, 4000, ErrorMessage = "Remaining Distance must be between 0 to 4000")]
        public int remainingDistance { get; set; }

        [Display(Name = "Mode of Transport")]
        [RegularExpression("^(?-i)(1|2|3|4)$", ErrorMessage = "Mode of Transport is not valid.It allows only (1|2|3|4).")]
        public string transMode { get; set; }

        [Display(Name = "Tranport Document Number")]
        [MaxLength(15, ErrorMessage = "Tranport Document Number length can not exceed 15.")]
        public string transDocNo { get; set; }

        public string transDocDate { get; set; }
        public string extnRsnCode { get; set; }
        public string extnRemarks { get; set; }
        public string consignmentStatus { get; set; }
        public string transitType { get; set; }
        public string addressLine1 { get; set; }
        public string addressLine2 { get; set; }
        public string addressLine3 { get; set; }
    }
}
