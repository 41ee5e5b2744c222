/*
 * Models a payment payload made of a GSTIN and a return period, which have no validation
 * attributes here, plus a Table3. Table3 holds three amount sets of one shared type. Each set has
 * IGST, CGST, SGST and cess decimals, each limited to 0 through 99999999999.99.
 */
namespace TelsaRix.Schema.Models.NewReturns
{
    public class NormalPMT
    {
        public string gstin { get; set; }
        public string rtnprd { get; set; }
        public Table3 table3 { get; set; }
    }

    public class Table3
    {
        /// <summary>
        /// nonrev, rev and itc all reuse Nonrev, so its rules apply equally to all three sets.
        /// </summary>
        public Nonrev nonrev { get; set; }
        public Nonrev rev { get; set; }
        public Nonrev itc { get; set; }
    }

    public class Nonrev
    {
        /// <summary>
        /// Unlike the pattern in TaxableSemiTaxes, this one has no ? after the fractional group.
        /// The decimal's string form must therefore contain a point followed by one or two digits.
        /// 250.5 and 250.50 pass, while 250 does not. The same holds for cgst, sgst and cess.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "IGST Amount as per invoice")]
        [System.ComponentModel.DataAnnotations.Range(0, 99999999999.99, ErrorMessage = "IGST Amount must be between 0 to 99999999999.99")]
        [System.ComponentModel.DataAnnotations.RegularExpression(@"^[0-9]+(\.[0-9]{1,2})$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal igst { get; set; }

        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "CGST Amount as per invoice")]
        [System.ComponentModel.DataAnnotations.Range(0, 99999999999.99, ErrorMessage = "CGST Amount must be between 0 to 99999999999.99")]
        [System.ComponentModel.DataAnnotations.RegularExpression(@"^[0-9]+(\.[0-9]{1,2})$", ErrorMessage = "CGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal cgst { get; set; }

        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "SGST Amount as per invoice")]
        [System.ComponentModel.DataAnnotations.Range(0, 99999999999.99, ErrorMessage = "SGST Amount must be between 0 to 99999999999.99")]
        [System.ComponentModel.DataAnnotations.RegularExpression(@"^[0-9]+(\.[0-9]{1,2})$", ErrorMessage = "SGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal sgst { get; set; }

        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "cess Amount as per invoice")]
        [System.ComponentModel.DataAnnotations.Range(0, 99999999999.99, ErrorMessage = "Cess Amount must be between 0 to 99999999999.99")]
        [System.ComponentModel.DataAnnotations.RegularExpression(@"^[0-9]+(\.[0-9]{1,2})$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal cess { get; set; }
    }
}
