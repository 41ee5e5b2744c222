/*
 * Identifies the document being amended by its number and date, both Required.
 */
using System.ComponentModel.DataAnnotations;
namespace TelsaRix.Schema.Models.NewReturns
{
    public class Original_Document_Details
    {
        /// <summary>
        /// Up to 16 letters, digits, hyphens or slashes; spaces or any other punctuation fail.
        /// </summary>
        [Required]
        [Display(Name = "Document Number")]
        [MaxLength(16, ErrorMessage = "Document Number length can not exceed 16.")]
        [RegularExpression(@"^[a-zA-Z0-9-/]+$", ErrorMessage = "Document Number is not valid.")]
        public string num { get; set; }
        /// <summary>
        /// Expects dd-mm-yyyy with real calendar days, so day 31 in April or 29 February in a
        /// non-leap year fails.
        /// </summary>
        [Required]
        [Display(Name = "Document Date")]
        [RegularExpression(@"^(0[1-9]|1[0-9]|2[0-8]|29((?=-([0][13-9]|1[0-2])|(?=-(0[1-9]|1[0-2])-([0-9]{2}(0[48]|[13579][26]|[2468][048])|([02468][048]|[13579][26])00))))|30(?=-(0[13-9]|1[0-2]))|31(?=-(0[13578]|1[02])))-(0[1-9]|1[0-2])-[0-9]{4}$", ErrorMessage = "Invoice Date is not valid.")]
        public string dt { get; set; }
    }
}
