/*
 * Carries a Part-B vehicle update for one e-way bill. Only the bill number is required; the
 * vehicle, mode, transport document and vehicle type members are checked by pattern or length only
 * when they hold a value.
 */
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.EWaybill
{
    /// <summary>
    /// Vehicle update (Part-B) of an e-way bill. The transport fields carry the same rules as the
    /// e-way bill by IRN.
    /// </summary>
    public class UpdatePartB
    {
        /// <summary>
        /// With no ErrorMessage set, Required reports its default message using the display name
        /// E-Way Bill Number. It rejects empty and whitespace-only text as well as null.
        /// </summary>
        [Required]
        [Display(Name = "E-Way Bill Number")]
        public string ewbNo { get; set; }

        [Display(Name = "Vehicle Number")]
        [MaxLength(20, ErrorMessage = "Vehicle Number length can not exceed 20.")]
        [RegularExpression("^[A-Z|a-z]{2}([A-Z|a-z|0-9]{2,18})$", ErrorMessage = "Vehicle Number is not valid.")]
        public string vehicleNo { get; set; }

        public string fromPlace { get; set; }
        public int fromState { get; set; }
        public string reasonCode { get; set; }
        public string reasonRem { get; set; }

        [Display(Name = "Mode of Transport")]
        [RegularExpression("^(?-i)(1|2|3|4)$", ErrorMessage = "Mode of Transport is not valid.It allows only (1|2|3|4).")]
        public string transMode { get; set; }

        [Display(Name = "Tranport Document Number")]
        [MaxLength(15, ErrorMessage = "Tranport Document Number length can not exceed 15.")]
        public string transDocNo { get; set; }

        public string transDocDate { get; set; }

        /// <summary>
        /// (?-i) keeps the match case-sensitive, so only an uppercase O or R passes.
        /// </summary>
        [Display(Name = "Vehicle Type")]
        [RegularExpression("^(?-i)(O|R)$", ErrorMessage = "Vehicle Type is not valid.It allows only (O|R).")]
        public string vehicleType { get; set; }
    }
}
