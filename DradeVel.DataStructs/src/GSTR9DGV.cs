/*
 * Holds return tables as lists of rows whose amounts are kept as text, plus a numeric shape and a
 * temporary shape of the same figures. A DGVGSTR9 is one table row. GSTR9DGV groups rows under one
 * sMonth value in two parallel lists. GSTR9DataListM and GSTR9ADataListM collect those month
 * groups per numbered table, while LstGSTR9 and LstGSTR9A hold flat row lists per table. No type
 * here computes or validates anything, so callers fill each list and parse the text amounts
 * themselves.
 */
using System.Collections.Generic;

namespace DradeVel.DataStructs
{
    /// <summary>
    /// One row of a return table. Every amount, rate and quantity is a string, so sorting or
    /// summing needs parsing first, and a null or empty string passes through as it is.
    /// </summary>
    public class DGVGSTR9
    {
        public string sMonth { get; set; }
        public string RMonth { get; set; }
        public string SNO { get; set; }
        public string Description { get; set; }
        public string TaxableValue { get; set; }
        public string CGST { get; set; }
        public string SGST { get; set; }
        public string IGST { get; set; }
        public string Cess { get; set; }
        public string Type { get; set; }
        public string TaxPayable { get; set; }
        public string Paidthroughcash { get; set; }
        public string Payable { get; set; }
        public string Paid { get; set; }
        public string Interest { get; set; }
        public string Penalty { get; set; }
        public string latefeeOthers { get; set; }
        public string TotalQuantity { get; set; }
        public string RateofTax { get; set; }
        public string Rate { get; set; }
        public string HSNCode { get; set; }
        public string UQC { get; set; }
        public string Turnover { get; set; }

        /// <summary>
        /// Builds a new row that refers to the same strings as the source for each property set in
        /// the initializer below; strings cannot change, so neither row can alter the other. A
        /// property not assigned there, such as sMonth, Rate or Turnover, starts as null in the
        /// copy.
        /// </summary>
        public DGVGSTR9 Clone()
        {
            return new DGVGSTR9
            {
                SNO = SNO,
                Description = Description,
                TaxableValue = TaxableValue,
                CGST = CGST,
                SGST = SGST,
                IGST = IGST,
                Cess = Cess,
                Type = Type,
                TaxPayable = TaxPayable,
                Paidthroughcash = Paidthroughcash,
                Payable = Payable,
                Paid = Paid,
                Interest = Interest,
                Penalty = Penalty,
                latefeeOthers = latefeeOthers,
                TotalQuantity = TotalQuantity,
                RateofTax = RateofTax,
                HSNCode = HSNCode,
                UQC = UQC,
                RMonth = RMonth
            };
        }
    }

    /// <summary>
    /// Rows for one sMonth value, split into lstG9 and lstG9A; both lists are null until a caller
    /// assigns them.
    /// </summary>
    public class GSTR9DGV
    {
        public string sMonth { get; set; }
        public List<DGVGSTR9> lstG9 { get; set; }
        public List<DGVGSTR9> lstG9A { get; set; }
    }

    /// <summary>
    /// Month groups for each numbered table, where the number in the property name gives the table;
    /// a table number with no property here has nowhere to go.
    /// </summary>
    public class GSTR9DataListM
    {
        public List<GSTR9DGV> lst4 { get; set; }
        public List<GSTR9DGV> lst5 { get; set; }
        public List<GSTR9DGV> lst6 { get; set; }
        public List<GSTR9DGV> lst7 { get; set; }
        public List<GSTR9DGV> lst8 { get; set; }
        public List<GSTR9DGV> lst9 { get; set; }
        public List<GSTR9DGV> lst10 { get; set; }
        public List<GSTR9DGV> lst14 { get; set; }
        public List<GSTR9DGV> lst15 { get; set; }
        public List<GSTR9DGV> lst16 { get; set; }
        public List<GSTR9DGV> lst19 { get; set; }
        public List<GSTR9DGV> lstHSNInward { get; set; }
        public List<GSTR9DGV> lstHSNOutward { get; set; }
    }

    /// <summary>
    /// Flat row lists, one per table, each named by part and table number.
    /// </summary>
    public class LstGSTR9
    {
        public List<DGVGSTR9> gvPTII4 { get; set; }
        public List<DGVGSTR9> gvPTII5 { get; set; }
        public List<DGVGSTR9> gvPTIII6 { get; set; }
        public List<DGVGSTR9> gvPTIII7 { get; set; }
        public List<DGVGSTR9> gvPTIII8 { get; set; }
        public List<DGVGSTR9> gvPTIV9 { get; set; }
        public List<DGVGSTR9> gvPTV10 { get; set; }
        public List<DGVGSTR9> gvPTV14 { get; set; }
        public List<DGVGSTR9> gvPTVI15 { get; set; }
        public List<DGVGSTR9> gvPTVI16 { get; set; }
        public List<DGVGSTR9> gvPTVI17 { get; set; }
        public List<DGVGSTR9> gvPTVI18 { get; set; }
        public List<DGVGSTR9> gvPTVI19 { get; set; }
        /// <summary>
        /// Plain text returned beside the lists; nothing here ties either message to a particular
        /// list.
        /// </summary>
        public string sMessage { get; set; }
        public string sErrorMessage { get; set; }
    }

    /// <summary>
    /// Flat row lists for the second layout; its part and table names differ from those of
    /// LstGSTR9, so lists cannot be matched between the two by name.
    /// </summary>
    public class LstGSTR9A
    {
        public List<DGVGSTR9> gvPTII6 { get; set; }
        public List<DGVGSTR9> gvPTII7 { get; set; }
        public List<DGVGSTR9> gvPTII8 { get; set; }
        public List<DGVGSTR9> gvPTIII9 { get; set; }
        public List<DGVGSTR9> gvPTIV { get; set; }
        public List<DGVGSTR9> gvPT14 { get; set; }
        public List<DGVGSTR9> gvPT15 { get; set; }
        public List<DGVGSTR9> gvPT16 { get; set; }
        public List<DGVGSTR9> gvPT17 { get; set; }
    }

    public class GSTR9ADataListM
    {

        public List<GSTR9DGV> lst6 { get; set; }
        public List<GSTR9DGV> lst7 { get; set; }
        public List<GSTR9DGV> lst8 { get; set; }
        public List<GSTR9DGV> lst9 { get; set; }
        public List<GSTR9DGV> lst10 { get; set; }
        public List<GSTR9DGV> lst14 { get; set; }
        public List<GSTR9DGV> lst15 { get; set; }
        public List<GSTR9DGV> lst16 { get; set; }
        public List<GSTR9DGV> lst17 { get; set; }
    }

    /// <summary>
    /// Numeric counterpart of a row: amounts are decimal so sums keep exact decimal places, and the
    /// period is given by the two long bounds below.
    /// </summary>
    public class GSTR9Data
    {
        public string sYear { get; set; }
        public long iFromDate { get; set; }
        public long iToDate { get; set; }
        public string SNO { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public decimal TaxPayable { get; set; }
        public decimal Paidthroughcash { get; set; }
        public decimal Payable { get; set; }
        public decimal Paid { get; set; }
        public decimal Interest { get; set; }
        public decimal Penalty { get; set; }
        public decimal latefeeOthers { get; set; }
    }
    /// <summary>
    /// Intermediate row with text amounts whose tax columns are named IGSTAmount, SGSTAmount and
    /// CGSTAmount, not the IGST, SGST and CGST of DGVGSTR9, so copying between them must map each
    /// name.
    /// </summary>
    public class GSTR9Temp
    {
        public string Description { get; set; }
        public string sMonth { get; set; }
        public string TaxableValue { get; set; }
        public string IGSTAmount { get; set; }
        public string SGSTAmount { get; set; }
        public string CGSTAmount { get; set; }
        public string Cess { get; set; }
        public string RateofTax { get; set; }
    }
}
