/*
 * Groups import documents under one counterparty. ctin is Required and must match the 15-character
 * identifier layouts, and docs holds that party's Impgsez_Document_Data entries.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
namespace TelsaRix.Schema.Models.NewReturns
{
    public class Impgsez_Data 
    {
        [Required]
        [Display(Name = "GSTIN/UID of the Receiver taxpayer/UN,Govt Bodies")]
        [MinLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length must be 15.")]
        [MaxLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length can not exceed 15.")]
        [RegularExpression(@"^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))$", ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN is not valid.")]
        public string ctin { get; set; }
        /// <summary>
        /// No attribute requires docs, so a null or empty list passes this class's checks.
        /// </summary>
        public List<Impgsez_Document_Data> docs { get; set; }
    }
}
