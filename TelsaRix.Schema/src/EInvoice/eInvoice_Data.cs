/*
 * Declares the payment, reference, document-period, preceding-invoice, contract,
 * supporting-document, export and e-way bill sections of an e-invoice payload, and the
 * eInvoice_Data root that groups them with the other sections. There is no logic here: every rule
 * is a DataAnnotations attribute that a validator reads from an instance. Free-text strings are
 * capped by MaxLength and a pattern that rejects any double quote. Dates are 10-character
 * dd/mm/yyyy strings, and money fields are decimals limited to two fraction digits. Each nested
 * section is its own object, and Validator.TryValidateObject on a parent does not descend into it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelsaRix.Schema.Models.EInvoice
{
    /// <summary>
    /// Payment section. None of its strings is Required: MaxLength and RegularExpression both
    /// accept null. The quote-free pattern ^([^\"])*$ also accepts an empty string, so Nm = "ABC
    /// Traders" passes and any value containing a double quote fails.
    /// </summary>
    public class PayDtls
    {
        [Display(Name = "Payee Name")]
        [MaxLength(98, ErrorMessage = "Payee Name length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Payee Name is not valid.")]
        public string Nm { get; set; }

        [Display(Name = "Account Details")]
        [MaxLength(18, ErrorMessage = "Bank account number of payee length can not exceed 18.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Bank account number of payee is not valid.")]
        public string AccDet { get; set; }

        /// <summary>
        /// Mode is the only payment string with FMinLength, which gets its own property name as the
        /// second argument, alongside the 18-character upper bound.
        /// </summary>
        [Display(Name = "Mode of Payment")]
        [FMinLength(1, "Mode", ErrorMessage = "Mode of Payment must be a string minimum length of 1 and a maximum length of 18.")]
        [MaxLength(18, ErrorMessage = "Mode of Payment length can not exceed 18.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Mode of Payment is not valid.")]
        public string Mode { get; set; }

        [Display(Name = "Branch or IFSC Code")]
        [MaxLength(11, ErrorMessage = "Branch or IFSC Code length can not exceed 11.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Branch or IFSC Code is not valid.")]
        public string FinInsBr { get; set; }

        [Display(Name = "Terms of Payment")]
        [MaxLength(98, ErrorMessage = "Terms of Payment length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Terms of Payment is not valid.")]
        public string PayTerm { get; set; }

        [Display(Name = "Payment Instruction")]
        [MaxLength(98, ErrorMessage = "Payment Instruction length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Payment Instruction is not valid.")]
        public string PayInstr { get; set; }

        [Display(Name = "Credit Transfer")]
        [MaxLength(98, ErrorMessage = "Credit Transfer length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Credit Transfer is not valid.")]
        public string CrTrn { get; set; }

        [Display(Name = "Direct Debit")]
        [MaxLength(98, ErrorMessage = "Direct Debit length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Direct Debit is not valid.")]
        public string DirDr { get; set; }

        /// <summary>
        /// CrDay is an int, so RegularExpression tests its string form. 45 becomes "45" and matches
        /// ^[0-9]{0,4}$, while a negative value fails both the pattern and Range, which together
        /// cap it at 9999.
        /// </summary>
        [Display(Name = "Credit Days")]
        [Range(0, 9999, ErrorMessage = "Credit Days must be between 0 to 9999")]
        [RegularExpression(@"^[0-9]{0,4}$", ErrorMessage = "Credit Days is not valid,Credit Days length must be 4.")]
        public int CrDay { get; set; }

        /// <summary>
        /// Decimals are checked through their string form. 1500.5m gives "1500.5" and passes, while
        /// 1500.125m gives "1500.125" and fails the two-fraction-digit pattern even though Range
        /// accepts it.
        /// </summary>
        [Display(Name = "The Sum of Amount Paid in Advance")]
        [Range(0, 99999999999999.99, ErrorMessage = "The Sum of Amount Paid in Advance must be between 0 to 99999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "The Sum of Amount Paid in Advance is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal PaidAmt { get; set; }

        [Display(Name = "Outstanding Amount to be Paid")]
        [Range(0, 99999999999999.99, ErrorMessage = "Outstanding Amount to be Paid must be between 0 to 99999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Outstanding Amount to be Paid is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal PaymtDue { get; set; }

    }
    /// <summary>
    /// Reference section: free-text remarks, an optional invoice period and two lists that may be
    /// null. The list elements carry their own attributes.
    /// </summary>
    public class RefDtls
    {
        /// <summary>
        /// InvRm must be 3 to 98 characters when FMinLength applies, with no double quote.
        /// </summary>
        [Display(Name = "Invoice Remarks")]
        [FMinLength(3, "InvRm", ErrorMessage = "Invoice Remarks must be a string minimum length of 3 and a maximum length of 100.")]
        [MaxLength(98, ErrorMessage = "Invoice Remarks length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Invoice Remarks is not valid.")]
        public string InvRm { get; set; }

        public DocPerdDtls DocPerdDtls { get; set; }

        public List<PrecDocDtls> PrecDocDtls { get; set; }
        public List<ContrDtls> ContrDtls { get; set; }
    }
    /// <summary>
    /// Both dates are Required, so a null or empty value fails when this object is validated. The
    /// pattern checks only the shape dd/mm/yyyy with a year from 2010 to 2029, e.g. 01/04/2023.
    /// </summary>
    public class DocPerdDtls {
        [Required]
        [Display(Name = "Invoice Period Start Date")]
        [MinLength(10, ErrorMessage = "Invoice Period Start Date length must be 10.")]
        [MaxLength(10, ErrorMessage = "Invoice Period Start Date length can not exceed 10.")]
        [RegularExpression("^[0-3][0-9]/[0-1][0-9]/[2][0][1-2][0-9]$", ErrorMessage = "Invoice Period Start Date is not valid.")]
        public string InvStDt { get; set; }

        [Required]
        [Display(Name = "Invoice Period End Date")]
        [MinLength(10, ErrorMessage = "Invoice Period End Date length must be 10.")]
        [MaxLength(10, ErrorMessage = "Invoice Period End Date length can not exceed 10.")]
        [RegularExpression("^[0-3][0-9]/[0-1][0-9]/[2][0][1-2][0-9]$", ErrorMessage = "Invoice Period End Date is not valid.")]
        public string InvEndDt { get; set; }
    }
    public class PrecDocDtls {
        /// <summary>
        /// The InvNo pattern needs a first character of 1-9 or a letter, then 1 to 15 letters,
        /// digits, '/' or '-'. A matching value is therefore 2 to 16 characters long, e.g.
        /// "INV/23-001" has 10.
        /// </summary>
        [Required]
        [Display(Name = "Reference of Original Invoice")]
        [MinLength(1, ErrorMessage = "Reference of Original Invoice must be a string with a minimum length of 1.")]
        [MaxLength(16, ErrorMessage = "Reference of Original Invoice length can not exceed 16.")]
        [RegularExpression("^[1-9a-zA-Z]{1}[0-9a-zA-Z/-]{1,15}$", ErrorMessage = "Reference of Original Invoice is not valid.")]
        public string InvNo { get; set; }

        [Required]
        [Display(Name = "Date of Preceding Invoice")]
        [MinLength(10, ErrorMessage = "Preceding Date of Invoice length must be 10.")]
        [MaxLength(10, ErrorMessage = "Preceding Date of Invoice length can not exceed 10.")]
        [RegularExpression("^[0-3][0-9]/[0-1][0-9]/[2][0][1-2][0-9]$", ErrorMessage = "Preceding Date of Invoice is not valid.")]
        public string InvDt { get; set; }

        /// <summary>
        /// OthRefNo is optional and only limited to 20 quote-free characters.
        /// </summary>
        [Display(Name = "Other Reference")]
        [MaxLength(20, ErrorMessage = "Other Reference length can not exceed 20.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Other Reference is not valid.")]
        public string OthRefNo { get; set; }
    }

    /// <summary>
    /// Contract references, all optional. The two dates pair FMinLength 10 with MaxLength 10 and
    /// the dd/mm/yyyy pattern, so a supplied date has exactly 10 characters.
    /// </summary>
    public class ContrDtls {

        [Display(Name = "Receipt Advice No.")]
        [MaxLength(20, ErrorMessage = "Receipt Advice Number length can not exceed 20.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Receipt Advice Number is not valid.")]
        public string RecAdvRefr { get; set; }


        [Display(Name = "Date of Receipt Advice")]
        [FMinLength(10, "RecAdvDt", ErrorMessage = "Date of Receipt Advice length must be 10.")]
        [MaxLength(10, ErrorMessage = "Date of Receipt Advice length can not exceed 10.")]
        [RegularExpression("^[0-3][0-9]/[0-1][0-9]/[2][0][1-2][0-9]$", ErrorMessage = "Date of Receipt Advice is not valid.")]
        public string RecAdvDt { get; set; }


        [Display(Name = "Lot/Batch Reference No.")]
        [MaxLength(20, ErrorMessage = "Lot/Batch Reference Number length can not exceed 20.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Lot/Batch Reference Number is not valid.")]
        public string TendRefr { get; set; }


        [Display(Name = "Contract Reference No.")]
        [MaxLength(20, ErrorMessage = "Contract Reference Number length can not exceed 20.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Contract Reference Number is not valid.")]
        public string ContrRefr { get; set; }


        [Display(Name = "Any Other Reference")]
        [MaxLength(20, ErrorMessage = "Any Other Reference length can not exceed 20.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Any Other Reference is not valid.")]
        public string ExtRefr { get; set; }


        [Display(Name = "Project Reference No.")]
        [MaxLength(20, ErrorMessage = "Project Reference Number length can not exceed 20.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Project Reference Number is not valid.")]
        public string ProjRefr { get; set; }


        [Display(Name = "Vendor PO Reference No.")]
        [MaxLength(16, ErrorMessage = "Vendor PO Reference Number length can not exceed 16.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Vendor PO Reference Number is not valid.")]
        public string PORefr { get; set; }


        [Display(Name = "Vendor PO Reference Date")]
        [FMinLength(10, "PORefDt", ErrorMessage = "Any Other Reference Number length must be 10.")]
        [MaxLength(10, ErrorMessage = "Vendor PO Reference Date length can not exceed 10.")]
        [RegularExpression("^[0-3][0-9]/[0-1][0-9]/[2][0][1-2][0-9]$", ErrorMessage = "Vendor PO Reference Date is not valid.")]
        public string PORefDt { get; set; }

    }
    /// <summary>
    /// Supporting-document entry, held in a list on eInvoice_Data. Url is capped at 98 characters,
    /// while Docs and Info allow up to 1000, and each one with FMinLength starts at 3.
    /// </summary>
    public class AddlDocDtls
    {
        [Display(Name = "Supporting Document URL")]
        [FMinLength(3, "Url", ErrorMessage = "Supporting Document URL must be a string minimum length of 3 and a maximum length of 100.")]
        [MaxLength(98, ErrorMessage = "Supporting Document URL length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Supporting Document URL is not valid.")]
        public string Url { get; set; }

        [Display(Name = "Supporting Document in Base64 Format")]
        [FMinLength(3, "Docs", ErrorMessage = "Supporting Document in Base64 Format must be a string minimum length of 3 and a maximum length of 1000.")]
        [MaxLength(1000, ErrorMessage = "Supporting Document in Base64 Format length can not exceed 1000.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Supporting Document in Base64 Format is not valid.")]
        public string Docs { get; set; }

        [Display(Name = "Any Additional Information")]
        [FMinLength(3, "Info", ErrorMessage = "Any Additional Information must be a string minimum length of 3 and a maximum length of 1000.")]
        [MaxLength(1000, ErrorMessage = "Any Additional Information length can not exceed 1000.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Any Additional Information is not valid.")]
        public string Info { get; set; }
    }
    public class ExpDtls {
        /// <summary>
        /// ShipBNo takes 1 to 20 quote-free characters.
        /// </summary>
        [Display(Name = "Shipping Bill No.")]
        [FMinLength(1, "ShipBNo", ErrorMessage = "Shipping Bill Number must be a string minimum length of 1 and a maximum length of 20.")]
        [MaxLength(20, ErrorMessage = "Shipping Bill Number length can not exceed 20.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Shipping Bill Number is not valid.")]
        public string ShipBNo { get; set; }

        [Display(Name = "Shipping Bill Date")]
        [FMinLength(10, "ShipBDt", ErrorMessage = "Shipping Bill Date length must be 10.")]
        [MaxLength(10, ErrorMessage = "Shipping Bill Date length can not exceed 10.")]
        [RegularExpression("^[0-3][0-9]/[0-1][0-9]/[2][0][1-2][0-9]$", ErrorMessage = "Shipping Bill Date is not valid.")]
        public string ShipBDt { get; set; }

        /// <summary>
        /// Port must be 2 to 10 characters drawn from the pattern's class, which agrees with
        /// FMinLength 2 and MaxLength 10.
        /// </summary>
        [Display(Name = "Port Code")]
        [FMinLength(2, "Port", ErrorMessage = "Port Code must be a string minimum length of 2 and a maximum length of 10.")]
        [MaxLength(10, ErrorMessage = "Port Code length can not exceed 10.")]
        [RegularExpression("^[0-9|A-Z|a-z]{2,10}$", ErrorMessage = "Port Code is not valid.")]
        public string Port { get; set; }

        /// <summary>
        /// (?-i) turns off case-insensitive matching, so only an uppercase "Y" or "N" passes.
        /// MaxLength 1 repeats the single-character limit.
        /// </summary>
        [Display(Name = "Options For Supplier For Refund")]
        [MaxLength(1, ErrorMessage = "Options For Supplier For Refund length can not exceed 1.")]
        [RegularExpression("^(?-i)(Y|N)$", ErrorMessage = "Options For Supplier For Refund is not valid.It allows only (Y|N).")]
        public string RefClm { get; set; }

        /// <summary>
        /// ForCur must be 3 to 16 characters from the pattern's letter class, e.g. "USD".
        /// </summary>
        [Display(Name = "Foreign Currency")]
        [FMinLength(3, "ForCur", ErrorMessage = "Foreign Currency length must be 3.")]
        [MaxLength(16, ErrorMessage = "Foreign Currency length can not exceed 16.")]
        [RegularExpression("^[A-Z|a-z]{3,16}$", ErrorMessage = "Foreign Currency is not valid.")]
        public string ForCur { get; set; }

        /// <summary>
        /// CntCode must be exactly two uppercase letters, e.g. "US". The attribute matches
        /// case-sensitively by default, so "us" fails.
        /// </summary>
        [Display(Name = "Country Code")]
        [FMinLength(2, "CntCode", ErrorMessage = "Country Code length must be 2.")]
        [MaxLength(2, ErrorMessage = "Country Code length can not exceed 2.")]
        [RegularExpression("^([A-Z]{2})$", ErrorMessage = "Country Code is not valid.")]
        public string CntCode { get; set; }

        /// <summary>
        /// ExpDuty follows the same string-form check as the payment amounts: at most two fraction
        /// digits, from 0 up to the Range limit.
        /// </summary>
        [Display(Name = "Export duty")]
        [Range(0, 99999999999999.99, ErrorMessage = "Export duty must be between 0 to 99999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Export duty is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal ExpDuty { get; set; }
    }
    /// <summary>
    /// E-way bill section. eWayBillByIRN_Data repeats these transport members with the same limits.
    /// </summary>
    public class EwbDtls {
        /// <summary>
        /// TransId is two digits followed by 13 uppercase letters or digits, 15 characters in all,
        /// which is also what FMinLength and MaxLength demand.
        /// </summary>
        [Display(Name = "Transin/GSTIN")]
        [FMinLength(15, "TransId", ErrorMessage = "Transin/GSTIN length must be 15.")]
        [MaxLength(15, ErrorMessage = "Transin/GSTIN length can not exceed 15.")]
        [RegularExpression("^([0-9]{2}[0-9A-Z]{13})$", ErrorMessage = "Transin/GSTIN is not valid.")]
        public string TransId { get; set; }

        [Display(Name = "Name of the Transporter")]
        [FMinLength(3, "TransName", ErrorMessage = "Name of the Transporter must be a string minimum length of 3 and a maximum length of 100.")]
        [MaxLength(98, ErrorMessage = "Name of the Transporter length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Name of the Transporter is not valid.")]
        public string TransName { get; set; }

        /// <summary>
        /// TransMode is a one-character string that must be 1, 2, 3 or 4.
        /// </summary>
        [Display(Name = "Mode of Transport")]
        [MaxLength(1, ErrorMessage = "Mode of Transport length can not exceed 1.")]
        [RegularExpression("^(?-i)(1|2|3|4)$", ErrorMessage = "Mode of Transport is not valid.It allows only (1|2|3|4).")]
        public string TransMode { get; set; }

        /// <summary>
        /// Distance is an int, so Required never sees null. The limits that matter are Range 0 to
        /// 4000 and at most four digits: 250 passes, and 4500 fails Range.
        /// </summary>
        [Required]
        [Display(Name = "Distance")]
        [Range(0, 4000, ErrorMessage = "Distance must be between 0 to 4000")]
        [RegularExpression(@"^[0-9]{0,4}$", ErrorMessage = "Distance is not valid.")]
        public int Distance { get; set; }

        /// <summary>
        /// TransDocNo takes 1 to 15 letters, digits, '/' or '-'. Null skips both checks.
        /// </summary>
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
        /// VehNo is two letters followed by 2 to 18 more characters, 4 to 20 in total, e.g.
        /// "AB12CD3456" is 2 + 8 = 10.
        /// </summary>
        [Display(Name = "Vehicle Number")]
        [FMinLength(4, "VehNo", ErrorMessage = "Vehicle Number must be a string minimum length of 4 and a maximum length of 20.")]
        [MaxLength(20, ErrorMessage = "Vehicle Number length can not exceed 20.")]
        [RegularExpression("^[A-Z|a-z]{2}([A-Z|a-z|0-9]{2,18})$", ErrorMessage = "Vehicle Number is not valid.")]
        public string VehNo { get; set; }

        /// <summary>
        /// VehType accepts only an uppercase O or R.
        /// </summary>
        [Display(Name = "Vehicle Type")]
        [MaxLength(1, ErrorMessage = "Vehicle Type length can not exceed 1.")]
        [RegularExpression("^(?-i)(O|R)$", ErrorMessage = "Vehicle Type is not valid.It allows only (O|R).")]
        public string VehType { get; set; }
    }

    /// <summary>
    /// Root of the e-invoice payload. Only Version carries an attribute here, and every section
    /// property is a plain reference that may be null.
    /// </summary>
    public class eInvoice_Data
    {
        /// <summary>
        /// Version is Required, so null or an empty string fails validation of the root.
        /// </summary>
        [Required]
        public string Version { get; set; }
        /// <summary>
        /// Irn, AckNo and AckDt have no validation attributes.
        /// </summary>
        public System.String Irn { get; set; }
        public System.String AckNo { get; set; }
        public System.String AckDt { get; set; }

        public TranDtls TranDtls { get; set; }
        public DocDtls DocDtls { get; set; }

        public SellerDtls SellerDtls { get; set; }
        public BuyerDtls BuyerDtls { get; set; }

        public DispDtls DispDtls { get; set; }
        public ShipDtls ShipDtls { get; set; }

        public ValDtls ValDtls { get; set; }

        /// <summary>
        /// ItemList and AddlDocDtls are lists whose entries are validated only as separate objects.
        /// </summary>
        public List<ItemList> ItemList { get; set; }

        public PayDtls PayDtls { get; set; }
        public RefDtls RefDtls { get; set; }
        public List<AddlDocDtls> AddlDocDtls { get; set; }
        public ExpDtls ExpDtls { get; set; }
        public EwbDtls EwbDtls { get; set; }
    }
}
