/*
 * Data-annotation models for outward tax-return sections: credit and debit notes to registered and
 * unregistered receivers, issued-document summaries, and e-invoice invoices and note items. Each
 * validated class nests a list of child classes, such as CDNUR_Outward containing CDNUR_ItmDet
 * containing CDNURItmDet, and the attributes check each level's fields on their own.
 * Validator.TryValidateObject does not descend into a list or a child object, so each level needs
 * its own validation pass. The classes ending in Js hold a note's fields and one set of amounts
 * side by side, and SaveGSTR1Table groups one DataTable per section.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// A receiver's credit/debit notes. ctin is checked and names the receiver, and nt carries the
    /// notes themselves.
    /// </summary>
    public class CDNR_Outward
    {
        /// <summary>
        /// RegularExpressionAttribute only passes when a match covers the whole string. That is why
        /// the alternation still works even though ^ binds only to the first shape and $ only to
        /// the last. The allowed shapes are 2 digits, 5 letters, 4 digits, a letter, 1-9 or a
        /// letter, then Z, 1-9 or A-J in either case, then an alphanumeric character; or 4 digits,
        /// 3 capitals, 5 digits, U or O, N, then a capital or digit; or 2 digits followed by 13
        /// characters from the class. Each shape is 15 characters long, which agrees with the
        /// length limits.
        /// </summary>
        [Required]
        [Display(Name = "GSTIN/UID of the Receiver taxpayer/UN,Govt Bodies")]
        [MinLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length must be 15.")]
        [MaxLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length can not exceed 15.")]
        [RegularExpression(@"^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))|([0-9]{2}[0-9|A-Z]{13})$", ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN is not valid.")]
        public string ctin { get; set; }

        /// <summary>
        /// Carries only a display name, so null or any text passes.
        /// </summary>
        [Display(Name = "GSTR2 filing status of counter party")]
        public string cfs { get; set; }

        /// <summary>
        /// Required fails only on null. An empty list passes, and its CdnInv elements are not
        /// checked by this attribute.
        /// </summary>
        [Required]
        [Display(Name = "Credit/Debit Notes Details")]
        public List<CdnInv> nt { get; set; }

        /// <summary>
        /// Neither error field has validation attributes, so both accept any value.
        /// </summary>
        public string error_cd { get; set; }
        public string error_msg { get; set; }

    }

    public partial class CDNRJs
    {
        /// <summary>
        /// CDNRJs carries no attributes. It puts receiver, note, invoice and tax fields in one flat
        /// object, so a note with several rates takes one instance per rate.
        /// </summary>
        public int VType { get; set; }
        public string ctin { get; set; }
        public string flag { get; set; }
        public string chksum { get; set; }
        public string ntty { get; set; }
        public string nt_num { get; set; }
        public string nt_dt { get; set; }
        public string p_gst { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        /// <summary>
        /// The amount fields are decimals, so they hold 0 when no value is set.
        /// </summary>
        public decimal val { get; set; }
        public decimal rt { get; set; }
        public decimal txval { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }


        public string updby { get; set; }
        public string cflag { get; set; }

        public int opd { get; set; }
        public string cfs { get; set; }
        public string pos { get; set; }

        public string rchrg { get; set; }

        public string inv_typ { get; set; }
        public string irn { get; set; }
        public string irngendate { get; set; }

    }

    /// <summary>
    /// Amounts for one rate line of a note to an unregistered receiver, reached through
    /// CDNUR_ItmDet.itm_det.
    /// </summary>
    public class CDNURItmDet
    {
        /// <summary>
        /// The pattern is matched against the value's string form and allows an optional decimal
        /// point with one or two digits after it. So 18.00m ("18.00") and 18m ("18") both pass.
        /// Required never fails on a decimal.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal rt { get; set; }
        /// <summary>
        /// The range is checked after conversion to double, and the pattern is checked against the
        /// current-culture string. With 1234.5m, the range passes and "1234.5" matches, while
        /// 1234.567m fails the pattern because it has three fraction digits.
        /// </summary>
        [Required]
        [Display(Name = "Taxable value of Goods or Service as per invoice")]
        [Range(0, (99999999999.99), ErrorMessage = "Taxable value must be between 0 to 99999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }

        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(0, (99999999999.99), ErrorMessage = "IGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }
        [Required]
        [Display(Name = "cess Amount as per invoice")]
        [Range(0, (99999999999.99), ErrorMessage = "Cess Amount must be between 0 to 99999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }

    /// <summary>
    /// Pairs a serial number with one CDNURItmDet.
    /// </summary>
    public class CDNUR_ItmDet
    {
        /// <summary>
        /// Required never fails on an int, so an unset num of 0 passes.
        /// </summary>
        [Required]
        [Display(Name = "Serial no")]
        public int num { get; set; }
        /// <summary>
        /// Required fails when itm_det is null. The nested rate and amounts still need their own
        /// validation pass.
        /// </summary>
        [Required]
        [Display(Name = "Item Details")]
        public CDNURItmDet itm_det { get; set; }
    }

    /// <summary>
    /// A credit/debit note issued to an unregistered receiver, with its items in itms.
    /// </summary>
    public class CDNUR_Outward
    {
        /// <summary>
        /// Matching is case-sensitive and must cover the whole value, so "B2CL" passes while "b2cl"
        /// and "B2CLX" fail.
        /// </summary>
        [Required]
        [Display(Name = "Typ of invoice")]
        [RegularExpression("^(?-i)(B2CL|EXPWP|EXPWOP)$", ErrorMessage = "Typ of invoice is not valid.It allows only (B2CL/EXPWP/EXPWOP)'.")]
        public string typ { get; set; }

        /// <summary>
        /// Only the single uppercase letters C, D or R pass.
        /// </summary>
        [Required]
        [Display(Name = "Credit/debit note type")]
        [RegularExpression("^(?-i)(C|D|R)$", ErrorMessage = "Credit/debit note type is not valid.It allows only (C/D/R)'.")]
        public string ntty { get; set; }

        /// <summary>
        /// Allows letters, digits, hyphen and slash, since a hyphen placed after the 0-9 range is
        /// literal. No length limit is set here, unlike inum on EInvoice_B2BInv.
        /// </summary>
        [Required]
        [Display(Name = "Debit Note/Credit Note No.")]
        [RegularExpression(@"^[a-zA-Z0-9-/]+$", ErrorMessage = "Debit Note/Credit Note No is not valid.")]
        public string nt_num { get; set; }

        /// <summary>
        /// The pattern takes dd-mm-yyyy. Day 29 needs a month other than 02, or a leap year:
        /// 29-02-2024 passes because 24 matches [2468][048], and 29-02-2000 passes through the
        /// century branch. 29-02-2023 and 29-02-1900 fail. Day 30 rejects month 02, and day 31
        /// needs month 01, 03, 05, 07, 08, 10 or 12, so 31-04-2024 fails.
        /// </summary>
        [Required]
        [Display(Name = "Credit/Debit date")]
        [RegularExpression(@"^(0[1-9]|1[0-9]|2[0-8]|29((?=-([0][13-9]|1[0-2])|(?=-(0[1-9]|1[0-2])-([0-9]{2}(0[48]|[13579][26]|[2468][048])|([02468][048]|[13579][26])00))))|30(?=-(0[13-9]|1[0-2]))|31(?=-(0[13578]|1[02])))-(0[1-9]|1[0-2])-[0-9]{4}$", ErrorMessage = "Credit/Debit date is not valid.")]
        public string nt_dt { get; set; }

        /// <summary>
        /// This upper bound is two digits wider than the bounds on the item amounts.
        /// </summary>
        [Required]
        [Display(Name = "Total Note Value")]
        [Range(0, (9999999999999.99), ErrorMessage = "Total Note Value must be between 0 to 9999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Total Note Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal val { get; set; }

        /// <summary>
        /// Optional: null passes every attribute here. A given value must be two characters from
        /// 01-38, 97 or 99, so "00", "39" and "98" fail.
        /// </summary>
        [Display(Name = "Maintained in GST System common database POS as provided in law / actual provision of service.")]
        [MinLength(2, ErrorMessage = "GST System common database POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "GST System common database POS length can not exceed 2.")]
        [RegularExpression("^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "GST System common database POS is not valid.")]
        public string pos { get; set; }

        /// <summary>
        /// srctyp, irn and irngendate carry only display names and accept any text or null.
        /// </summary>
        [Display(Name = "Source Type of IRN")]
        public string srctyp { get; set; }

        [Display(Name = "IRN number")]
        public string irn { get; set; }

        [Display(Name = "IRN generation Date")]
        public string irngendate { get; set; }

        /// <summary>
        /// An empty list passes Required, and each CDNUR_ItmDet needs its own validation.
        /// </summary>
        [Required]
        [Display(Name = "Items")]
        public List<CDNUR_ItmDet> itms { get; set; }


    }

    public partial class CDNURJs
    {
        /// <summary>
        /// CDNURJs is the attribute-free flat counterpart of CDNUR_Outward with one rate's amounts.
        /// It has no ctin or cfs, and it adds camt and samt, which CDNURItmDet lacks.
        /// </summary>
        public int VType { get; set; }
        public string flag { get; set; }
        public string chksum { get; set; }
        public string typ { get; set; }
        public string ntty { get; set; }
        public string nt_num { get; set; }
        public string nt_dt { get; set; }
        public string p_gst { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        public decimal val { get; set; }
        public decimal rt { get; set; }
        public decimal txval { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }

        public string pos { get; set; }

        public string irn { get; set; }
        public string irngendate { get; set; }

    }


    /// <summary>
    /// Declares no members and is internal, so it is not visible outside its assembly.
    /// </summary>
    internal class CDNURA
    {
    }

    /// <summary>
    /// One line of a document summary: a serial range from..to and its counts.
    /// </summary>
    public class Doc_linewiseDetails
    {
        [Required]
        [Display(Name = "Serial Number")]
        public int num { get; set; }

        [Required]
        [Display(Name = "From serial number")]
        [MaxLength(16, ErrorMessage = "From serial number length can not exceed 16.")]
        [RegularExpression(@"^[a-zA-Z0-9-/]+$", ErrorMessage = "From serial number is not valid.")]
        public string from { get; set; }

        [Required]
        [Display(Name = "To serial number")]
        [MaxLength(16, ErrorMessage = "To serial number length can not exceed 16.")]
        [RegularExpression(@"^[a-zA-Z0-9-/]+$", ErrorMessage = "To serial number is not valid.")]
        public string to { get; set; }

        /// <summary>
        /// The three counts are range-checked one at a time. No attribute relates net_issue to
        /// totnum and cancel.
        /// </summary>
        [Required]
        [Display(Name = "Total Number")]
        [Range(0, (9999999999.0), ErrorMessage = "Total number must be between 0 to 9999999999")]
        public int totnum { get; set; }

        [Required]
        [Display(Name = "Cancelled")]
        [Range(0, (9999999999.0), ErrorMessage = "Cancelled must be between 0 to 9999999999")]
        public int cancel { get; set; }

        [Required]
        [Display(Name = "Net issued")]
        [Range(0, (9999999999.0), ErrorMessage = "Net issued must be between 0 to 9999999999")]
        public int net_issue { get; set; }
    }

    /// <summary>
    /// Groups the lines for one document number. doc_num must lie from 1 to 12, so 0 or 13 fails.
    /// </summary>
    public class Doc_Details
    {
        [Required]
        [Display(Name = "Document Number")]
        [Range(1, 12, ErrorMessage = "Document Number must be between 1 to 12")]
        public int doc_num { get; set; }

        /// <summary>
        /// Required rejects only null, so a group with an empty docs list passes.
        /// </summary>
        [Required]
        [Display(Name = "Documents List")]
        public List<Doc_linewiseDetails> docs { get; set; }
    }
    /// <summary>
    /// Top level of the issued-documents section. Each Doc_Details and each line inside it needs
    /// its own validation pass.
    /// </summary>
    public class Doc_Issued
    {
        [Required]
        [Display(Name = "Document issued Details")]
        public List<Doc_Details> doc_det { get; set; }
    }
    public partial class DOCsJs
    {
        /// <summary>
        /// DOCsJs flattens Doc_Issued: each instance repeats doc_num beside one line's fields and
        /// adds doc_Name. It carries no attributes.
        /// </summary>
        public string flag { get; set; }
        public string chksum { get; set; }
        public string doc_Name { get; set; }
        public int doc_num { get; set; }
        public int num { get; set; }
        public string from { get; set; }
        public string to { get; set; }
        public int totnum { get; set; }
        public int cancel { get; set; }
        public int net_issue { get; set; }
    }
    /// <summary>
    /// Every table is null until assigned, since no constructor or initializer sets them.
    /// </summary>
    public class SaveGSTR1Table
    {
        public DataTable B2B { get; set; }
        public DataTable B2CL { get; set; }
        public DataTable B2CS { get; set; }
        public DataTable EXP { get; set; }
        public DataTable CDNR { get; set; }
        public DataTable CDNUR { get; set; }
        public DataTable AT { get; set; }
        public DataTable ATADJ { get; set; }
        public DataTable NIL { get; set; }

        public DataTable HSN { get; set; }
        public DataTable DOCS { get; set; }
    }

    /// <summary>
    /// Declares no members and is internal to its assembly.
    /// </summary>
    internal class ECOM_Outward
    {
    }
    /// <summary>
    /// Rate and amounts for one e-invoice item, including CGST and SGST beside IGST and cess.
    /// </summary>
    public class EInvoice_ItmDet
    {
        /// <summary>
        /// Unlike CDNURItmDet, the fraction group in these patterns is not optional. The
        /// current-culture string must have a point followed by one or two digits: 18.00m ("18.00")
        /// matches, but 18m ("18") does not.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal rt { get; set; }
        [Required]
        [Display(Name = "Taxable value of Goods or Service as per invoice")]
        [Range(0, (99999999999.99), ErrorMessage = "Taxable value must be between 0 to 99999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }

        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(0, (99999999999.99), ErrorMessage = "IGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        [Required]
        [Display(Name = "CGST Amount as per invoice")]
        [Range(0, (99999999999.99), ErrorMessage = "CGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})$", ErrorMessage = "CGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }

        [Required]
        [Display(Name = "SGST Amount as per invoice")]
        [Range(0, (99999999999.99), ErrorMessage = "SGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})$", ErrorMessage = "SGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }

        [Required]
        [Display(Name = "cess Amount as per invoice")]
        [Range(0, (99999999999.99), ErrorMessage = "Cess Amount must be between 0 to 99999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }

    /// <summary>
    /// Pairs a serial number, which never fails Required as an int, with one EInvoice_ItmDet.
    /// </summary>
    public class EInvoice_B2Bitem
    {
        [Required]
        [Display(Name = "Serial no")]
        public int num { get; set; }
        [Required]
        [Display(Name = "Item Details")]
        public EInvoice_ItmDet itm_det { get; set; }
    }

    /// <summary>
    /// One invoice to a registered receiver, with its items in itms.
    /// </summary>
    public class EInvoice_B2BInv
    {
        /// <summary>
        /// At most 16 characters from letters, digits, hyphen and slash, so "INV/2024-001" passes
        /// and "INV 001" fails on the space.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Number")]
        [MaxLength(16, ErrorMessage = "Invoice Number length can not exceed 16.")]
        [RegularExpression(@"^[a-zA-Z0-9-/]+$", ErrorMessage = "Invoice Number is not valid.")]
        public string inum { get; set; }

        /// <summary>
        /// Same dd-mm-yyyy rules as nt_dt on CDNUR_Outward, including the leap-year check for day
        /// 29.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Date")]
        [RegularExpression(@"^(0[1-9]|1[0-9]|2[0-8]|29((?=-([0][13-9]|1[0-2])|(?=-(0[1-9]|1[0-2])-([0-9]{2}(0[48]|[13579][26]|[2468][048])|([02468][048]|[13579][26])00))))|30(?=-(0[13-9]|1[0-2]))|31(?=-(0[13578]|1[02])))-(0[1-9]|1[0-2])-[0-9]{4}$", ErrorMessage = "Invoice Date is not valid.")]
        public string idt { get; set; }

        [Required]
        [Display(Name = "Supplier Invoice Value")]
        [Range(0, (9999999999999.99), ErrorMessage = "Invoice value must be between 0 to 9999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})$", ErrorMessage = "Invoice Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal val { get; set; }

        /// <summary>
        /// Unlike CDNUR_Outward.pos, this field is Required, so null, empty or whitespace fails
        /// before the 01-38, 97, 99 pattern is applied.
        /// </summary>
        [Required]
        [Display(Name = "Maintained in GST System common database POS as provided in law / actual provision of service.")]
        [MinLength(2, ErrorMessage = "GST System common database POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "GST System common database POS length can not exceed 2.")]
        [RegularExpression("^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "GST System common database POS is not valid.")]
        public string pos { get; set; }

        /// <summary>
        /// Only uppercase "Y" or "N" passes.
        /// </summary>
        [Required]
        [Display(Name = "Reverse Charge")]
        [RegularExpression(@"^^(?-i)(Y|N)$", ErrorMessage = "Reverse Charge is not valid.It allows only (Y/N).")]
        public string rchrg { get; set; }

        /// <summary>
        /// Optional, because null passes the length and pattern checks. A given value must match
        /// all 15 characters even without anchors, with a C in the fourteenth position.
        /// </summary>
        [Display(Name = "Ecom Tin")]
        [MinLength(15, ErrorMessage = "Ecom Tin length must be 15.")]
        [MaxLength(15, ErrorMessage = "Ecom Tin length can not exceed 15.")]
        [RegularExpression("[0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[C]{1}[0-9a-zA-Z]{1}", ErrorMessage = "Ecom Tin is not valid.")]
        public string etin { get; set; }

        /// <summary>
        /// The longest allowed value, SEWOP, is five characters, so any value that passes the
        /// pattern also passes MaxLength(5).
        /// </summary>
        [Required]
        [Display(Name = "Invoice type")]
        [MaxLength(5, ErrorMessage = "Invoice type length can not exceed 5.")]
        [RegularExpression("^(?-i)(R|DE|SEWP|SEWOP|CBW)$", ErrorMessage = "Invoice type is not valid.It allows only (R/DE/SEWP/SEWOP/CBW).")]
        public string inv_typ { get; set; }

        /// <summary>
        /// None of the IRN, status, auto-draft or error fields below has a check beyond a display
        /// name.
        /// </summary>
        [Display(Name = "Source Type of IRN")]
        public string srctyp { get; set; }

        [Display(Name = "IRN number")]
        public string irn { get; set; }

        [Display(Name = "IRN generation Date")]
        public string irngendate { get; set; }


        [Display(Name = "E-Invoice Status")]
        public string einvstatus { get; set; }


        [Display(Name = "Auto Draft status")]
        public string autodft { get; set; }


        [Display(Name = "Auto Drafted Date")]
        public string autodftdt { get; set; }

        [Display(Name = "Error Code")]
        public string errorCd { get; set; }

        [Display(Name = "Error Message")]
        public string errorMsg { get; set; }

        /// <summary>
        /// Required fails only when itms is null. Each EInvoice_B2Bitem needs its own validation.
        /// </summary>
        [Required]
        [Display(Name = "Items")]
        public List<EInvoice_B2Bitem> itms { get; set; }
    }

    /// <summary>
    /// Groups one receiver's e-invoices, with the same ctin checks as CDNR_Outward.
    /// </summary>
    public class EInvoice_B2B
    {
        [Required]
        [Display(Name = "GSTIN/UID of the Receiver taxpayer/UN,Govt Bodies")]
        [MinLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length must be 15.")]
        [MaxLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length can not exceed 15.")]
        [RegularExpression(@"^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))|([0-9]{2}[0-9|A-Z]{13})$", ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN is not valid.")]
        public string ctin { get; set; }
        [Display(Name = "Receiver Name")]
        public string trdname { get; set; }
        /// <summary>
        /// An empty inv list passes Required.
        /// </summary>
        [Required]
        [Display(Name = "Invoice Details")]
        public List<EInvoice_B2BInv> inv { get; set; }



        [Display(Name = "GSTR2 filing status of counter party")]
        public string cfs { get; set; }

        public string error_cd { get; set; }
        public string error_msg { get; set; }

    }

    /// <summary>
    /// Same fields and rules as EInvoice_ItmDet, including the mandatory one- or two-digit fraction
    /// in each pattern.
    /// </summary>
    public class EInvoice_CDNRItmDet
    {
        [Required]
        [Display(Name = "Rate")]
        [Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal rt { get; set; }
        [Required]
        [Display(Name = "Taxable value of Goods or Service as per invoice")]
        [Range(0, (99999999999.99), ErrorMessage = "Taxable value must be between 0 to 99999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }

        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(0, (99999999999.99), ErrorMessage = "IGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        [Required]
        [Display(Name = "CGST Amount as per invoice")]
        [Range(0, (99999999999.99), ErrorMessage = "CGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})$", ErrorMessage = "CGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }

        [Required]
        [Display(Name = "SGST Amount as per invoice")]
        [Range(0, (99999999999.99), ErrorMessage = "SGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})$", ErrorMessage = "SGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }

        [Required]
        [Display(Name = "cess Amount as per invoice")]
        [Range(0, (99999999999.99), ErrorMessage = "Cess Amount must be between 0 to 99999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }

    /// <summary>
    /// Pairs a serial number with one EInvoice_CDNRItmDet. Only a null itm_det fails Required.
    /// </summary>
    public class EInvoice_CDNR_ItmDet
    {
        [Required]
        [Display(Name = "Serial no")]
        public int num { get; set; }
        [Required]
        [Display(Name = "Item Details")]
        public EInvoice_CDNRItmDet itm_det { get; set; }
    }
}
