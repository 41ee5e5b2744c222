/*
 * Describes one return as nested amount sets under a root that carries the taxpayer identifier and
 * the period. The root holds optional table objects, and each table groups named amount sets built
 * from four shapes: TTax with a taxable value and four taxes, Expliab with a taxable value, IGST
 * and cess, T6Tax with the four taxes only, and T3dTax with a bare taxable value. Validation rules
 * sit only on leaf amounts and the two root strings. Running Validator on the root alone does not
 * descend into the tables, so each nested object is checked only when it is validated itself.
 */
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.NewReturns
{
    /// <summary>
    /// The gstin and rtnprd rules match NormalANX2, so change them in both places together.
    /// </summary>
    public class NormalRET1
    {
        /// <summary>
        /// Both alternatives of the pattern consume exactly 15 characters, so the length attributes
        /// and the pattern agree. The first alternative allows mixed case in its letter positions,
        /// while the second requires upper case, with U or O in position 13 and N in position 14.
        /// </summary>
        [Required]
        [Display(Name = "Supplier GSTIN")]
        [MinLength(15, ErrorMessage = "Supplier GSTIN length must be 15.")]
        [MaxLength(15, ErrorMessage = "Supplier GSTIN length can not exceed 15.")]
        [RegularExpression(@"^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))$", ErrorMessage = "Supplier GSTIN is not valid.")]
        public string gstin { get; set; }

        /// <summary>
        /// Required rejects null and empty strings. The pattern then fixes the form to a two-digit
        /// month from 01 to 12 followed by a four-digit year from 1900 to 2099, so "032020" passes
        /// while "132020" and "32020" fail.
        /// </summary>
        [Required]
        [Display(Name = "Financial Period")]
        [MinLength(1, ErrorMessage = "Financial Period length must be atleast 1.")]
        [RegularExpression(@"^((0[1-9]|1[012])((19|20)\d\d))$", ErrorMessage = "Financial Period is not valid.")]
        public string rtnprd { get; set; }

        /// <summary>
        /// isnil and reset are free strings with no validation attributes.
        /// </summary>
        public string isnil { get; set; }

        public string reset { get; set; }

        /// <summary>
        /// None of the table members is Required, so each may be null.
        /// </summary>
        public Tbl3a tbl3a { get; set; }

        public Tbl3c tbl3c { get; set; }

        public Tbl3d tbl3d { get; set; }

        public Tbl4a tbl4a { get; set; }

        public Tbl4b tbl4b { get; set; }

        public Tbl4itc tbl4itc { get; set; }

        public Tbl6 tbl6 { get; set; }
    }

    /// <summary>
    /// These members are decimal, so they hold amounts with paise. txval allows up to 13 integer
    /// digits, while igst and cess allow up to 11.
    /// </summary>
    public class Expliab
    {
        /// <summary>
        /// Range caps txval at 9999999999999.99. Both Range and the pattern, which allows no minus
        /// sign, reject negatives, so -0.01 fails even though its magnitude fits.
        /// </summary>
        [Required]
        [Display(Name = "Tax Value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Tax Value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Tax Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }

        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "IGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal igst { get; set; }

        [Required]
        [Display(Name = "cess Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "Cess Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal cess { get; set; }
    }

    /// <summary>
    /// Pairs an amount set with all four taxes and one with IGST and cess only; either may be null.
    /// </summary>
    public class Tbl3a
    {
        public TTax priorliab { get; set; }

        public Expliab expliab { get; set; }
    }

    /// <summary>
    /// txval has no attributes, unlike the four tax amounts below it.
    /// </summary>
    public class TTax
    {
        public decimal txval { get; set; }

        /// <summary>
        /// The same bounds and pattern repeat on each tax amount here, in T6Tax and in Expliab, so
        /// changing one limit needs matching edits across these classes.
        /// </summary>
        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "IGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal igst { get; set; }

        [Required]
        [Display(Name = "CGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "CGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "CGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal cgst { get; set; }

        [Required]
        [Display(Name = "SGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "SGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "SGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal sgst { get; set; }

        [Required]
        [Display(Name = "cess Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "Cess Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal cess { get; set; }
    }

    /// <summary>
    /// Holds three TTax sets and one Expliab. Since none is Required, a table with every member
    /// null still validates.
    /// </summary>
    public class Tbl3c
    {
        public TTax advrec { get; set; }

        public TTax advadj { get; set; }

        public TTax rdctn { get; set; }

        public Expliab expliab { get; set; }
    }

    /// <summary>
    /// Tbl3d holds taxable values only, with no tax amounts and no range rules.
    /// </summary>
    public class Tbl3d
    {
        public T3dTax expnil { get; set; }

        public T3dTax nongst { get; set; }

        public T3dTax revnet { get; set; }

        public T3dTax impgsez { get; set; }

    }

    /// <summary>
    /// A taxable value with no attributes, so any decimal, negative included, is accepted here.
    /// </summary>
    public class T3dTax
    {
        public decimal txval { get; set; }
    }

    /// <summary>
    /// Tbl4a, Tbl4b and Tbl4itc reuse TTax for each entry, so every tax amount in them carries the
    /// same zero-or-positive bounds.
    /// </summary>
    public class Tbl4a
    {
        public TTax elgcrdt { get; set; }

        public TTax provcrdt { get; set; }

        public TTax itcadj { get; set; }
    }

    public class Tbl4b
    {
        public TTax itcrevinv { get; set; }

        public TTax inelgcredits { get; set; }

        public TTax itcrev { get; set; }

        public TTax itcrevoth { get; set; }

    }

    public class Tbl4itc
    {
        public TTax itccg { get; set; }

        public TTax itccs { get; set; }
    }

    /// <summary>
    /// Only othrliab is a list and may hold several entries; every other member holds a single
    /// amount set.
    /// </summary>
    public class Tbl6
    {
        public T6Tax intrlatefiling { get; set; }

        public T6Tax intrlatereport { get; set; }

        public T6Tax intrreja { get; set; }

        public T6Tax intritcrev { get; set; }

        public T6Tax intrrev { get; set; }

        /// <summary>
        /// A null list and an empty list both pass. Entries are checked only when each T6Tax is
        /// validated itself, and duplicates are kept as separate entries.
        /// </summary>
        public System.Collections.Generic.List<T6Tax> othrliab { get; set; }

    }

    /// <summary>
    /// T6Tax has no txval, unlike TTax.
    /// </summary>
    public class T6Tax
    {               
        /// <summary>
        /// An unset tax holds 0, which passes Required and the lower bound of 0, so an absent
        /// amount and a true zero cannot be told apart.
        /// </summary>
        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "IGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal igst { get; set; }

        [Required]
        [Display(Name = "CGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "CGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "CGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal cgst { get; set; }

        [Required]
        [Display(Name = "SGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "SGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "SGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal sgst { get; set; }

        [Required]
        [Display(Name = "cess Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "Cess Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal cess { get; set; }
    }
}
