/*
 * Lays out the blank rows of every table of a GST return for display, as lists of DGVGSTR9 rows
 * gathered into one LstGSTR9. A single method does all the work. For each table it creates a fresh
 * DGVGSTR9 to copy amounts from. It builds one list of rows by adding new DGVGSTR9 objects through
 * several variables that all point at that same list, then hands the list to one grid property of
 * the result. The fixed SNO and Description text of each row is what the user sees, and the amount
 * columns are converted from objects nothing has filled. The method takes no parameters and keeps
 * no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using System.Web;
using ClosedXML.Excel;
using Excel = ClosedXML.Excel;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.Transactions.Web;
using System.Security;
using System.Web.Hosting;


namespace DradeVel.IXVEBEX
{
    public partial class GSTR9W
    {
        /// <summary>
        /// Builds the fixed row layout of every return table for display before any figures are
        /// loaded. No totals are computed here: sub-total and difference rows such as "Sub-total (A
        /// to G above)" are laid out like the other rows and get their amounts from the same empty
        /// source object. The grids are filled only inside the try block. If any step throws, the
        /// error is logged and the partly filled result is returned. Grids assigned before the
        /// failure keep their rows, and later ones are left as the new LstGSTR9 set them.
        /// </summary>
        public LstGSTR9 DataLoadintoGridsBeforeButtonclick()
        {
            // Declared outside the try so the final return can still use it after the catch runs.
            // Because it is assigned before the try begins, the method cannot return null.
            LstGSTR9 objLstGSTR9 = new LstGSTR9();
            // Everything up to the last grid assignment runs as one unit under this try. A failure
            // in any table therefore stops every table after it, not just the one being built. The
            // assignments to objLstGSTR9 are spread through the block, after each table or group
            // of tables, so the point of failure decides which grids get set.
            try
            {
                // Neither this object nor the one below is ever modified. Every amount column
                // converted from them therefore carries whatever default a newly constructed
                // DGVGSTR9 has, so each row starts out blank in the same way.
                DGVGSTR9 dGVGSTR9 = new DGVGSTR9();
                // This second source object feeds only the table assigned to gvPTII5. dGVGSTR9
                // feeds the table assigned to gvPTII4, and also the Payable and Paid rows of
                // _PTV_14, the three rows of _PTVI_16_1, the two one-row HSN lists and _PTVI_21.
                // Setting a property on one of them before its Adds would change only the tables
                // that read it.
                DGVGSTR9 _dGVGSTR9 = new DGVGSTR9();

                // Every _PTII_n variable below is the same list as _PTII_2, not a new one. All
                // fourteen rows, A to N, therefore end up in a single list, in the order they are
                // added. Grid rows follow this insertion order, so moving an Add moves a row on
                // screen.
                List<DGVGSTR9> _PTII_2 = new List<DGVGSTR9>();
                // Assigning a list variable copies the reference only. Adding through any alias
                // changes the one shared list.
                List<DGVGSTR9> _PTII_3 = _PTII_2;
                // Each row copies five columns, TaxableValue, CGST, SGST, IGST and Cess, through
                // Convert.ToString, and sets SNO and Description to fixed text. Properties the
                // initializer does not name, such as Type, Payable or HSNCode, keep whatever the
                // DGVGSTR9 constructor gives them.
                _PTII_3.Add(new DGVGSTR9 { SNO = "A", Description = ("Supplies made to un-registered persons (B2C)"), TaxableValue = Convert.ToString(dGVGSTR9.TaxableValue), CGST = Convert.ToString(dGVGSTR9.CGST), SGST = Convert.ToString(dGVGSTR9.SGST), IGST = Convert.ToString(dGVGSTR9.IGST), Cess = Convert.ToString(dGVGSTR9.Cess) });
                // Each alias line copies only the reference to _PTII_2 and allocates nothing. The
                // next Add therefore lands in the same list as every other Add of this table.
                List<DGVGSTR9> _PTII_4 = _PTII_2;
                // Every Add builds a new DGVGSTR9, so no two rows share an object. A later edit to
                // one row's cell leaves the other rows as they are, even though all of them were
                // filled from the same dGVGSTR9.
                _PTII_4.Add(new DGVGSTR9 { SNO = "B", Description = ("Supplies made to registered persons (B2B)"), TaxableValue = Convert.ToString(dGVGSTR9.TaxableValue), CGST = Convert.ToString(dGVGSTR9.CGST), SGST = Convert.ToString(dGVGSTR9.SGST), IGST = Convert.ToString(dGVGSTR9.IGST), Cess = Convert.ToString(dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_5 = _PTII_2;
                _PTII_5.Add(new DGVGSTR9 { SNO = "C", Description = ("Zero rated supply (Export) on payment of tax (except supplies to SEZs)"), TaxableValue = Convert.ToString(dGVGSTR9.TaxableValue), CGST = Convert.ToString(dGVGSTR9.CGST), SGST = Convert.ToString(dGVGSTR9.SGST), IGST = Convert.ToString(dGVGSTR9.IGST), Cess = Convert.ToString(dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_6 = _PTII_2;
                // Rows C, D and E are the export, SEZ and deemed-export supplies on which tax is
                // paid. Row C's label leaves out supplies to SEZs because row D carries those.
                _PTII_6.Add(new DGVGSTR9 { SNO = "D", Description = ("Supply to SEZs on payment of tax"), TaxableValue = Convert.ToString(dGVGSTR9.TaxableValue), CGST = Convert.ToString(dGVGSTR9.CGST), SGST = Convert.ToString(dGVGSTR9.SGST), IGST = Convert.ToString(dGVGSTR9.IGST), Cess = Convert.ToString(dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_7 = _PTII_2;
                _PTII_7.Add(new DGVGSTR9 { SNO = "E", Description = ("Deemed Exports"), TaxableValue = Convert.ToString(dGVGSTR9.TaxableValue), CGST = Convert.ToString(dGVGSTR9.CGST), SGST = Convert.ToString(dGVGSTR9.SGST), IGST = Convert.ToString(dGVGSTR9.IGST), Cess = Convert.ToString(dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_8 = _PTII_2;
                // The description of row F names rows A to E by their letters. A new row inserted
                // before F would shift those letters and make the text point at the wrong rows.
                _PTII_8.Add(new DGVGSTR9 { SNO = "F", Description = ("Advances on which tax has been paid but invoice has not been issued (not covered under (A) to (E) above)"), TaxableValue = Convert.ToString(dGVGSTR9.TaxableValue), CGST = Convert.ToString(dGVGSTR9.CGST), SGST = Convert.ToString(dGVGSTR9.SGST), IGST = Convert.ToString(dGVGSTR9.IGST), Cess = Convert.ToString(dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_9 = _PTII_2;
                // Row G is the last row counted into the sub-total H. A row added between G and H
                // would fall outside the range that the label "A to G" names.
                _PTII_9.Add(new DGVGSTR9 { SNO = "G", Description = ("Inward supplies on which tax is to be paid on reverse charge basis"), TaxableValue = Convert.ToString(dGVGSTR9.TaxableValue), CGST = Convert.ToString(dGVGSTR9.CGST), SGST = Convert.ToString(dGVGSTR9.SGST), IGST = Convert.ToString(dGVGSTR9.IGST), Cess = Convert.ToString(dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_10 = _PTII_2;
                // Row H is a sub-total of rows A to G of this same list. Rows A to G must
                // therefore stay ahead of it for the labels to make sense.
                _PTII_10.Add(new DGVGSTR9 { SNO = "H", Description = ("Sub-total (A to G above)"), TaxableValue = Convert.ToString(dGVGSTR9.TaxableValue), CGST = Convert.ToString(dGVGSTR9.CGST), SGST = Convert.ToString(dGVGSTR9.SGST), IGST = Convert.ToString(dGVGSTR9.IGST), Cess = Convert.ToString(dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_11 = _PTII_2;
                _PTII_11.Add(new DGVGSTR9 { SNO = "I", Description = ("Credit Notes issued in respect of transactions specified in (B) to (E) above (-)"), TaxableValue = Convert.ToString(dGVGSTR9.TaxableValue), CGST = Convert.ToString(dGVGSTR9.CGST), SGST = Convert.ToString(dGVGSTR9.SGST), IGST = Convert.ToString(dGVGSTR9.IGST), Cess = Convert.ToString(dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_12 = _PTII_2;
                _PTII_12.Add(new DGVGSTR9 { SNO = "J", Description = ("Debit Notes issued in respect of transactions specified in (B) to (E) above (+)"), TaxableValue = Convert.ToString(dGVGSTR9.TaxableValue), CGST = Convert.ToString(dGVGSTR9.CGST), SGST = Convert.ToString(dGVGSTR9.SGST), IGST = Convert.ToString(dGVGSTR9.IGST), Cess = Convert.ToString(dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_13 = _PTII_2;
                _PTII_13.Add(new DGVGSTR9 { SNO = "K", Description = ("Supplies / tax declared through Amendments (+)"), TaxableValue = Convert.ToString(dGVGSTR9.TaxableValue), CGST = Convert.ToString(dGVGSTR9.CGST), SGST = Convert.ToString(dGVGSTR9.SGST), IGST = Convert.ToString(dGVGSTR9.IGST), Cess = Convert.ToString(dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_14 = _PTII_2;
                _PTII_14.Add(new DGVGSTR9 { SNO = "L", Description = ("Supplies / tax reduced through Amendments (-)"), TaxableValue = Convert.ToString(dGVGSTR9.TaxableValue), CGST = Convert.ToString(dGVGSTR9.CGST), SGST = Convert.ToString(dGVGSTR9.SGST), IGST = Convert.ToString(dGVGSTR9.IGST), Cess = Convert.ToString(dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_15 = _PTII_2;
                _PTII_15.Add(new DGVGSTR9 { SNO = "M", Description = ("Sub-total (I to L above)"), TaxableValue = Convert.ToString(dGVGSTR9.TaxableValue), CGST = Convert.ToString(dGVGSTR9.CGST), SGST = Convert.ToString(dGVGSTR9.SGST), IGST = Convert.ToString(dGVGSTR9.IGST), Cess = Convert.ToString(dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_16 = _PTII_2;
                // Row N combines the two sub-totals H and M. Row N of the next table refers to it
                // as 4N, and to row G here as 4G, so both of these letters must stay as they are.
                _PTII_16.Add(new DGVGSTR9 { SNO = "N", Description = ("Supplies and advances on which tax is to be paid (H + M) above"), TaxableValue = Convert.ToString(dGVGSTR9.TaxableValue), CGST = Convert.ToString(dGVGSTR9.CGST), SGST = Convert.ToString(dGVGSTR9.SGST), IGST = Convert.ToString(dGVGSTR9.IGST), Cess = Convert.ToString(dGVGSTR9.Cess) });

                // As with the table above, every _PTII_4_n variable aliases this one list, which
                // collects rows A to N.
                List<DGVGSTR9> _PTII_4_5 = new List<DGVGSTR9>();
                // This is the first alias of the second list. Its rows repeat the five-column set
                // of the first table but read their values from _dGVGSTR9.
                List<DGVGSTR9> _PTII_4_6 = _PTII_4_5;
                _PTII_4_6.Add(new DGVGSTR9 { SNO = "A", Description = ("Zero rated supply (Export) without payment of tax"), TaxableValue = Convert.ToString(_dGVGSTR9.TaxableValue), CGST = Convert.ToString(_dGVGSTR9.CGST), SGST = Convert.ToString(_dGVGSTR9.SGST), IGST = Convert.ToString(_dGVGSTR9.IGST), Cess = Convert.ToString(_dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_4_7 = _PTII_4_5;
                // Row B is the SEZ counterpart of row A. It mirrors rows C and D of the first
                // table, but without payment of tax.
                _PTII_4_7.Add(new DGVGSTR9 { SNO = "B", Description = ("Supply to SEZs without payment of tax"), TaxableValue = Convert.ToString(_dGVGSTR9.TaxableValue), CGST = Convert.ToString(_dGVGSTR9.CGST), SGST = Convert.ToString(_dGVGSTR9.SGST), IGST = Convert.ToString(_dGVGSTR9.IGST), Cess = Convert.ToString(_dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_4_8 = _PTII_4_5;
                // The description string here ends with three tab escapes, and they stay part of
                // the stored text. Any comparison of Description against this label would have to
                // include them.
                _PTII_4_8.Add(new DGVGSTR9 { SNO = "C", Description = ("Supplies on which tax is to be paid by the recipient on reverse charge basis\t\t\t"), TaxableValue = Convert.ToString(_dGVGSTR9.TaxableValue), CGST = Convert.ToString(_dGVGSTR9.CGST), SGST = Convert.ToString(_dGVGSTR9.SGST), IGST = Convert.ToString(_dGVGSTR9.IGST), Cess = Convert.ToString(_dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_4_9 = _PTII_4_5;
                // Rows D, E and F are the exempt, nil-rated and non-GST supplies. Together with A
                // to C they make up the six rows that sub-total G names.
                _PTII_4_9.Add(new DGVGSTR9 { SNO = "D", Description = ("Exempted"), TaxableValue = Convert.ToString(_dGVGSTR9.TaxableValue), CGST = Convert.ToString(_dGVGSTR9.CGST), SGST = Convert.ToString(_dGVGSTR9.SGST), IGST = Convert.ToString(_dGVGSTR9.IGST), Cess = Convert.ToString(_dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_4_10 = _PTII_4_5;
                _PTII_4_10.Add(new DGVGSTR9 { SNO = "E", Description = ("Nil Rated"), TaxableValue = Convert.ToString(_dGVGSTR9.TaxableValue), CGST = Convert.ToString(_dGVGSTR9.CGST), SGST = Convert.ToString(_dGVGSTR9.SGST), IGST = Convert.ToString(_dGVGSTR9.IGST), Cess = Convert.ToString(_dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_4_11 = _PTII_4_5;
                _PTII_4_11.Add(new DGVGSTR9 { SNO = "F", Description = ("Non-GST supply"), TaxableValue = Convert.ToString(_dGVGSTR9.TaxableValue), CGST = Convert.ToString(_dGVGSTR9.CGST), SGST = Convert.ToString(_dGVGSTR9.SGST), IGST = Convert.ToString(_dGVGSTR9.IGST), Cess = Convert.ToString(_dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_4_12 = _PTII_4_5;
                // Row G totals A to F. Row L totals H to K, and row M adds G and L. These labels
                // depend on the letters staying in this order.
                _PTII_4_12.Add(new DGVGSTR9 { SNO = "G", Description = ("Sub-total (A to F above)"), TaxableValue = Convert.ToString(_dGVGSTR9.TaxableValue), CGST = Convert.ToString(_dGVGSTR9.CGST), SGST = Convert.ToString(_dGVGSTR9.SGST), IGST = Convert.ToString(_dGVGSTR9.IGST), Cess = Convert.ToString(_dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_4_13 = _PTII_4_5;
                _PTII_4_13.Add(new DGVGSTR9 { SNO = "H", Description = ("Credit Notes issued in respect of transactions specified in A to F above (-)"), TaxableValue = Convert.ToString(_dGVGSTR9.TaxableValue), CGST = Convert.ToString(_dGVGSTR9.CGST), SGST = Convert.ToString(_dGVGSTR9.SGST), IGST = Convert.ToString(_dGVGSTR9.IGST), Cess = Convert.ToString(_dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_4_14 = _PTII_4_5;
                _PTII_4_14.Add(new DGVGSTR9 { SNO = "I", Description = ("Debit Notes issued in respect of transactions specified in A to F above (+)"), TaxableValue = Convert.ToString(_dGVGSTR9.TaxableValue), CGST = Convert.ToString(_dGVGSTR9.CGST), SGST = Convert.ToString(_dGVGSTR9.SGST), IGST = Convert.ToString(_dGVGSTR9.IGST), Cess = Convert.ToString(_dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_4_15 = _PTII_4_5;
                // Rows J and K are the amendment adjustments. Together with H and I, they are the
                // rows that sub-total L names.
                _PTII_4_15.Add(new DGVGSTR9 { SNO = "J", Description = ("Supplies declared through Amendments (+)"), TaxableValue = Convert.ToString(_dGVGSTR9.TaxableValue), CGST = Convert.ToString(_dGVGSTR9.CGST), SGST = Convert.ToString(_dGVGSTR9.SGST), IGST = Convert.ToString(_dGVGSTR9.IGST), Cess = Convert.ToString(_dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_4_16 = _PTII_4_5;
                _PTII_4_16.Add(new DGVGSTR9 { SNO = "K", Description = ("Supplies reduced through Amendments (-)"), TaxableValue = Convert.ToString(_dGVGSTR9.TaxableValue), CGST = Convert.ToString(_dGVGSTR9.CGST), SGST = Convert.ToString(_dGVGSTR9.SGST), IGST = Convert.ToString(_dGVGSTR9.IGST), Cess = Convert.ToString(_dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_4_17 = _PTII_4_5;
                _PTII_4_17.Add(new DGVGSTR9 { SNO = "L", Description = ("Sub-Total (H to K above)"), TaxableValue = Convert.ToString(_dGVGSTR9.TaxableValue), CGST = Convert.ToString(_dGVGSTR9.CGST), SGST = Convert.ToString(_dGVGSTR9.SGST), IGST = Convert.ToString(_dGVGSTR9.IGST), Cess = Convert.ToString(_dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_4_18 = _PTII_4_5;
                // Row M adds the two sub-totals G and L. It follows the same pattern as row N of
                // the first table, which adds H and M.
                _PTII_4_18.Add(new DGVGSTR9 { SNO = "M", Description = ("Turnover on which tax is not to be paid (G + L above)"), TaxableValue = Convert.ToString(_dGVGSTR9.TaxableValue), CGST = Convert.ToString(_dGVGSTR9.CGST), SGST = Convert.ToString(_dGVGSTR9.SGST), IGST = Convert.ToString(_dGVGSTR9.IGST), Cess = Convert.ToString(_dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTII_4_19 = _PTII_4_5;
                // This label refers to rows of the previous table (4N, 4G) as well as this one
                // (5M). Changing the lettering in either table would make it wrong.
                _PTII_4_19.Add(new DGVGSTR9 { SNO = "N", Description = ("Total Turnover (including advances) (4N + 5M - 4G above)"), TaxableValue = Convert.ToString(_dGVGSTR9.TaxableValue), CGST = Convert.ToString(_dGVGSTR9.CGST), SGST = Convert.ToString(_dGVGSTR9.SGST), IGST = Convert.ToString(_dGVGSTR9.IGST), Cess = Convert.ToString(_dGVGSTR9.Cess) });

                // ToList copies each list, so these two grids get their own lists rather than the
                // working ones. The row objects inside are still the same instances.
                objLstGSTR9.gvPTII4 = _PTII_3.ToList();
                // After this copy, an Add through _PTII_4_5 or any of its aliases would not reach
                // gvPTII5. For example, a fifteenth row added here would leave the grid at
                // fourteen rows, because the grid holds its own list.
                objLstGSTR9.gvPTII5 = _PTII_4_5.ToList();

                // These are three separate source objects, one for each of the next three tables.
                // _PTIII_6 feeds the table assigned to gvPTIII6, _PTIII_7 the one assigned to
                // gvPTIII7, and _PTIII_8 the one assigned to gvPTIII8. None of them is changed
                // before its rows are built.
                DGVGSTR9 _PTIII_6 = new DGVGSTR9();
                DGVGSTR9 _PTIII_7 = new DGVGSTR9();
                DGVGSTR9 _PTIII_8 = new DGVGSTR9();

                // Unlike the first two tables, no row of this table sets TaxableValue; only CGST,
                // SGST, IGST, Cess and Type are set. The list ends with twenty-two rows: one A
                // row, three each for B, C and D, two for E, and one each for F to O.
                List<DGVGSTR9> _PTIII_6_1 = new List<DGVGSTR9>();
                // Every _PTIII_6_n alias below adds to _PTIII_6_1. Sections B, C and D each appear
                // three times with the same letter, once per Type ("Inputs", "Capital Goods",
                // "Input Services"). Section E appears twice. The SNO value is therefore not
                // unique within this table; the SNO and Type together tell the rows apart.
                List<DGVGSTR9> _PTIII_6_2 = _PTIII_6_1;

                // Row A has an empty Type because it is a single total, not split by category.
                _PTIII_6_2.Add(new DGVGSTR9 { SNO = "A", Description = ("Total amount of input tax credit availed through FORM GSTR-3B (sum total of Table 4A of FORM GSTR-3B)"), Type = "", CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                // The grid shows rows in the order these Adds build them: A, then B three times,
                // and so on. The Type rows of one letter therefore sit next to each other.
                List<DGVGSTR9> _PTIII_6_3 = _PTIII_6_1;
                // The three B rows repeat the same Description word for word. Only Type tells them
                // apart, in the fixed order Inputs, Capital Goods, Input Services, which C and D
                // follow as well.
                _PTIII_6_3.Add(new DGVGSTR9 { SNO = "B", Description = ("Inward supplies (other than imports and inward supplies liable to reverse charge but includes services received from SEZs)"), Type = ("Inputs"), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_4 = _PTIII_6_1;
                _PTIII_6_4.Add(new DGVGSTR9 { SNO = "B", Description = ("Inward supplies (other than imports and inward supplies liable to reverse charge but includes services received from SEZs)"), Type = ("Capital Goods"), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_5 = _PTIII_6_1;
                _PTIII_6_5.Add(new DGVGSTR9 { SNO = "B", Description = ("Inward supplies (other than imports and inward supplies liable to reverse charge but includes services received from SEZs)"), Type = ("Input Services"), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_6 = _PTIII_6_1;
                // Rows C and D split reverse-charge inward supplies by whether the supplier is
                // unregistered (C) or registered (D). Each label excludes row B.
                _PTIII_6_6.Add(new DGVGSTR9 { SNO = "C", Description = ("Inward supplies received from unregistered persons liable to reverse charge (other than B above) on which tax is paid & ITC availed"), Type = ("Inputs"), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_7 = _PTIII_6_1;
                _PTIII_6_7.Add(new DGVGSTR9 { SNO = "C", Description = ("Inward supplies received from unregistered persons liable to reverse charge (other than B above) on which tax is paid & ITC availed"), Type = ("Capital Goods"), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_8 = _PTIII_6_1;
                _PTIII_6_8.Add(new DGVGSTR9 { SNO = "C", Description = ("Inward supplies received from unregistered persons liable to reverse charge (other than B above) on which tax is paid & ITC availed"), Type = ("Input Services"), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_9 = _PTIII_6_1;
                _PTIII_6_9.Add(new DGVGSTR9 { SNO = "D", Description = ("Inward supplies received from registered persons liable to reverse charge (other than B above) on which tax is paid and ITC availed"), Type = ("Inputs"), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_10 = _PTIII_6_1;
                _PTIII_6_10.Add(new DGVGSTR9 { SNO = "D", Description = ("Inward supplies received from registered persons liable to reverse charge (other than B above) on which tax is paid and ITC availed"), Type = ("Capital Goods"), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_11 = _PTIII_6_1;
                _PTIII_6_11.Add(new DGVGSTR9 { SNO = "D", Description = ("Inward supplies received from registered persons liable to reverse charge (other than B above) on which tax is paid and ITC availed"), Type = ("Input Services"), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_12 = _PTIII_6_1;
                // The E rows cover only Inputs and Capital Goods, and there is no Input Services
                // row for E. The three-way Type pattern of B to D stops here.
                _PTIII_6_12.Add(new DGVGSTR9 { SNO = "E", Description = ("Import of goods (including supplies from SEZs)"), Type = ("Inputs"), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_13 = _PTIII_6_1;
                _PTIII_6_13.Add(new DGVGSTR9 { SNO = "E", Description = ("Import of goods (including supplies from SEZs)"), Type = ("Capital Goods"), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_14 = _PTIII_6_1;
                // From row F on, Type comes from the unmodified source object instead of a
                // literal, so these rows show that default rather than a category.
                _PTIII_6_14.Add(new DGVGSTR9 { SNO = "F", Description = ("Import of services (excluding inward supplies from SEZs)"), Type = Convert.ToString(_PTIII_6.Type), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_15 = _PTIII_6_1;
                // Rows F to H take one line each, with no split by Type.
                _PTIII_6_15.Add(new DGVGSTR9 { SNO = "G", Description = ("Input Tax credit received from ISD"), Type = Convert.ToString(_PTIII_6.Type), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_16 = _PTIII_6_1;
                _PTIII_6_16.Add(new DGVGSTR9 { SNO = "H", Description = ("Amount of ITC reclaimed (other than B above) under the provisions of the Act"), Type = Convert.ToString(_PTIII_6.Type), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_17 = _PTIII_6_1;
                _PTIII_6_17.Add(new DGVGSTR9 { SNO = "I", Description = ("Sub-total (B to H above)"), Type = Convert.ToString(_PTIII_6.Type), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_18 = _PTIII_6_1;
                _PTIII_6_18.Add(new DGVGSTR9 { SNO = "J", Description = ("Difference (I - A above)"), Type = Convert.ToString(_PTIII_6.Type), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_19 = _PTIII_6_1;
                // Rows K to M are the further credits counted on top of I. The transition rows K
                // and L are kept apart from M, which takes any other credit.
                _PTIII_6_19.Add(new DGVGSTR9 { SNO = "K", Description = ("Transition Credit through TRAN-I (including revisions if any)"), Type = Convert.ToString(_PTIII_6.Type), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_20 = _PTIII_6_1;
                _PTIII_6_20.Add(new DGVGSTR9 { SNO = "L", Description = ("Transition Credit through TRAN-II"), Type = Convert.ToString(_PTIII_6.Type), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_21 = _PTIII_6_1;
                _PTIII_6_21.Add(new DGVGSTR9 { SNO = "M", Description = ("Any other ITC availed but not specified above"), Type = Convert.ToString(_PTIII_6.Type), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_22 = _PTIII_6_1;
                _PTIII_6_22.Add(new DGVGSTR9 { SNO = "N", Description = ("Sub-total (K to M above)"), Type = Convert.ToString(_PTIII_6.Type), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });
                List<DGVGSTR9> _PTIII_6_23 = _PTIII_6_1;
                _PTIII_6_23.Add(new DGVGSTR9 { SNO = "O", Description = ("Total ITC availed (I + N above)"), Type = Convert.ToString(_PTIII_6.Type), CGST = Convert.ToString(_PTIII_6.CGST), SGST = Convert.ToString(_PTIII_6.SGST), IGST = Convert.ToString(_PTIII_6.IGST), Cess = Convert.ToString(_PTIII_6.Cess) });

                // All eight reversal rows and the two result rows go into this one list through
                // its aliases.
                List<DGVGSTR9> _PTIII_7_13 = new List<DGVGSTR9>();
                // Rows of this table set neither TaxableValue nor Type, only the four tax columns,
                // so the grid shows tax amounts alone.
                List<DGVGSTR9> _PTIII_7_14 = _PTIII_7_13;
                // Rows A to E each name one rule or section under which credit is reversed, and
                // the label text is shown as it stands.
                _PTIII_7_14.Add(new DGVGSTR9 { SNO = "A", Description = ("As per Rule 37"), CGST = Convert.ToString(_PTIII_7.CGST), SGST = Convert.ToString(_PTIII_7.SGST), IGST = Convert.ToString(_PTIII_7.IGST), Cess = Convert.ToString(_PTIII_7.Cess) });
                List<DGVGSTR9> _PTIII_7_15 = _PTIII_7_13;
                _PTIII_7_15.Add(new DGVGSTR9 { SNO = "B", Description = ("As per Rule 39"), CGST = Convert.ToString(_PTIII_7.CGST), SGST = Convert.ToString(_PTIII_7.SGST), IGST = Convert.ToString(_PTIII_7.IGST), Cess = Convert.ToString(_PTIII_7.Cess) });
                List<DGVGSTR9> _PTIII_7_16 = _PTIII_7_13;
                _PTIII_7_16.Add(new DGVGSTR9 { SNO = "C", Description = ("As per Rule 42"), CGST = Convert.ToString(_PTIII_7.CGST), SGST = Convert.ToString(_PTIII_7.SGST), IGST = Convert.ToString(_PTIII_7.IGST), Cess = Convert.ToString(_PTIII_7.Cess) });
                List<DGVGSTR9> _PTIII_7_17 = _PTIII_7_13;
                _PTIII_7_17.Add(new DGVGSTR9 { SNO = "D", Description = ("As per Rule 43"), CGST = Convert.ToString(_PTIII_7.CGST), SGST = Convert.ToString(_PTIII_7.SGST), IGST = Convert.ToString(_PTIII_7.IGST), Cess = Convert.ToString(_PTIII_7.Cess) });
                List<DGVGSTR9> _PTIII_7_18 = _PTIII_7_13;
                _PTIII_7_18.Add(new DGVGSTR9 { SNO = "E", Description = ("As per section 17(5)"), CGST = Convert.ToString(_PTIII_7.CGST), SGST = Convert.ToString(_PTIII_7.SGST), IGST = Convert.ToString(_PTIII_7.IGST), Cess = Convert.ToString(_PTIII_7.Cess) });
                List<DGVGSTR9> _PTIII_7_19 = _PTIII_7_13;
                _PTIII_7_19.Add(new DGVGSTR9 { SNO = "F", Description = ("Reversal of TRAN-I credit"), CGST = Convert.ToString(_PTIII_7.CGST), SGST = Convert.ToString(_PTIII_7.SGST), IGST = Convert.ToString(_PTIII_7.IGST), Cess = Convert.ToString(_PTIII_7.Cess) });
                List<DGVGSTR9> _PTIII_7_20 = _PTIII_7_13;
                _PTIII_7_20.Add(new DGVGSTR9 { SNO = "G", Description = ("Reversal of TRAN-II credit"), CGST = Convert.ToString(_PTIII_7.CGST), SGST = Convert.ToString(_PTIII_7.SGST), IGST = Convert.ToString(_PTIII_7.IGST), Cess = Convert.ToString(_PTIII_7.Cess) });
                List<DGVGSTR9> _PTIII_7_21 = _PTIII_7_13;
                _PTIII_7_21.Add(new DGVGSTR9 { SNO = "H", Description = ("Other reversals (pl. specify)"), CGST = Convert.ToString(_PTIII_7.CGST), SGST = Convert.ToString(_PTIII_7.SGST), IGST = Convert.ToString(_PTIII_7.IGST), Cess = Convert.ToString(_PTIII_7.Cess) });
                List<DGVGSTR9> _PTIII_7_22 = _PTIII_7_13;
                _PTIII_7_22.Add(new DGVGSTR9 { SNO = "I", Description = ("Total ITC Reversed (A to H above)"), CGST = Convert.ToString(_PTIII_7.CGST), SGST = Convert.ToString(_PTIII_7.SGST), IGST = Convert.ToString(_PTIII_7.IGST), Cess = Convert.ToString(_PTIII_7.Cess) });
                List<DGVGSTR9> _PTIII_7_23 = _PTIII_7_13;
                _PTIII_7_23.Add(new DGVGSTR9 { SNO = "J", Description = ("Net ITC Available for Utilization (6O - 7I)"), CGST = Convert.ToString(_PTIII_7.CGST), SGST = Convert.ToString(_PTIII_7.SGST), IGST = Convert.ToString(_PTIII_7.IGST), Cess = Convert.ToString(_PTIII_7.Cess) });

                // Eleven rows, A to K, go into this list through the aliases below. Each row
                // carries only the four tax columns, taken from _PTIII_8.
                List<DGVGSTR9> _PTIII_8_6 = new List<DGVGSTR9>();
                List<DGVGSTR9> _PTIII_8_7 = _PTIII_8_6;
                // Row A is the credit figure taken from another return form. Later rows compare it
                // with figures from table 6.
                _PTIII_8_7.Add(new DGVGSTR9 { SNO = "A", Description = ("ITC as per GSTR-2A (Table 3 & 5 thereof)"), CGST = Convert.ToString(_PTIII_8.CGST), SGST = Convert.ToString(_PTIII_8.SGST), IGST = Convert.ToString(_PTIII_8.IGST), Cess = Convert.ToString(_PTIII_8.Cess) });
                List<DGVGSTR9> _PTIII_8_8 = _PTIII_8_6;
                // In this label, 6(B) covers all three Type rows of B in table 6, since that table
                // repeats the letter B for Inputs, Capital Goods and Input Services.
                _PTIII_8_8.Add(new DGVGSTR9 { SNO = "B", Description = ("ITC as per sum total of 6(B) and 6(H) above"), CGST = Convert.ToString(_PTIII_8.CGST), SGST = Convert.ToString(_PTIII_8.SGST), IGST = Convert.ToString(_PTIII_8.IGST), Cess = Convert.ToString(_PTIII_8.Cess) });
                List<DGVGSTR9> _PTIII_8_9 = _PTIII_8_6;
                _PTIII_8_9.Add(new DGVGSTR9 { SNO = "C", Description = ("ITC on inward supplies (other than imports and inward supplies liable to reverse charge but includes services received from SEZs) received during 2017-18 but availed during April to September, 2018"), CGST = Convert.ToString(_PTIII_8.CGST), SGST = Convert.ToString(_PTIII_8.SGST), IGST = Convert.ToString(_PTIII_8.IGST), Cess = Convert.ToString(_PTIII_8.Cess) });
                List<DGVGSTR9> _PTIII_8_10 = _PTIII_8_6;
                // The label gives the rule D = A - (B + C), but nothing here computes it. With A
                // of 100, B of 60 and C of 30, D would read 10.
                _PTIII_8_10.Add(new DGVGSTR9 { SNO = "D", Description = ("Difference [A-(B+C)]"), CGST = Convert.ToString(_PTIII_8.CGST), SGST = Convert.ToString(_PTIII_8.SGST), IGST = Convert.ToString(_PTIII_8.IGST), Cess = Convert.ToString(_PTIII_8.Cess) });
                List<DGVGSTR9> _PTIII_8_11 = _PTIII_8_6;
                // Rows E and F, together with J, are the three parts that row K adds up.
                _PTIII_8_11.Add(new DGVGSTR9 { SNO = "E", Description = ("ITC available but not availed"), CGST = Convert.ToString(_PTIII_8.CGST), SGST = Convert.ToString(_PTIII_8.SGST), IGST = Convert.ToString(_PTIII_8.IGST), Cess = Convert.ToString(_PTIII_8.Cess) });
                List<DGVGSTR9> _PTIII_8_12 = _PTIII_8_6;
                _PTIII_8_12.Add(new DGVGSTR9 { SNO = "F", Description = ("ITC available but ineligible"), CGST = Convert.ToString(_PTIII_8.CGST), SGST = Convert.ToString(_PTIII_8.SGST), IGST = Convert.ToString(_PTIII_8.IGST), Cess = Convert.ToString(_PTIII_8.Cess) });
                List<DGVGSTR9> _PTIII_8_13 = _PTIII_8_6;
                _PTIII_8_13.Add(new DGVGSTR9 { SNO = "G", Description = ("IGST paid on import of goods (including supplies from SEZ)"), CGST = Convert.ToString(_PTIII_8.CGST), SGST = Convert.ToString(_PTIII_8.SGST), IGST = Convert.ToString(_PTIII_8.IGST), Cess = Convert.ToString(_PTIII_8.Cess) });
                List<DGVGSTR9> _PTIII_8_14 = _PTIII_8_6;
                // 6(E) points at the two E rows of table 6, Inputs and Capital Goods.
                _PTIII_8_14.Add(new DGVGSTR9 { SNO = "H", Description = ("IGST credit availed on import of goods (as per 6(E) above)"), CGST = Convert.ToString(_PTIII_8.CGST), SGST = Convert.ToString(_PTIII_8.SGST), IGST = Convert.ToString(_PTIII_8.IGST), Cess = Convert.ToString(_PTIII_8.Cess) });
                List<DGVGSTR9> _PTIII_8_15 = _PTIII_8_6;
                _PTIII_8_15.Add(new DGVGSTR9 { SNO = "I", Description = ("Difference (G-H)"), CGST = Convert.ToString(_PTIII_8.CGST), SGST = Convert.ToString(_PTIII_8.SGST), IGST = Convert.ToString(_PTIII_8.IGST), Cess = Convert.ToString(_PTIII_8.Cess) });
                List<DGVGSTR9> _PTIII_8_16 = _PTIII_8_6;
                _PTIII_8_16.Add(new DGVGSTR9 { SNO = "J", Description = ("ITC available but not availed on import of goods (Equal to I)"), CGST = Convert.ToString(_PTIII_8.CGST), SGST = Convert.ToString(_PTIII_8.SGST), IGST = Convert.ToString(_PTIII_8.IGST), Cess = Convert.ToString(_PTIII_8.Cess) });
                List<DGVGSTR9> _PTIII_8_17 = _PTIII_8_6;
                // Row K is the last row of this table and sums E, F and J.
                _PTIII_8_17.Add(new DGVGSTR9 { SNO = "K", Description = ("Total ITC to be lapsed in current financial year (E + F + J)"), CGST = Convert.ToString(_PTIII_8.CGST), SGST = Convert.ToString(_PTIII_8.SGST), IGST = Convert.ToString(_PTIII_8.IGST), Cess = Convert.ToString(_PTIII_8.Cess) });

                // These grids are given the working lists themselves, not copies like the first
                // two tables. Anything that later changes one of these lists changes the grid's
                // data too.
                objLstGSTR9.gvPTIII6 = _PTIII_6_1;
                objLstGSTR9.gvPTIII7 = _PTIII_7_13;
                objLstGSTR9.gvPTIII8 = _PTIII_8_6;

                // One source object serves the whole of the next table, and all eight rows read
                // their amounts from it.
                DGVGSTR9 _PTIV_9 = new DGVGSTR9();

                // Eight rows, A to H, go into this list.
                List<DGVGSTR9> _PTIV_9_1 = new List<DGVGSTR9>();
                // This table also has TaxPayable and Paidthroughcash columns alongside the four
                // tax columns. All of them come from one unmodified object.
                List<DGVGSTR9> _PTIV_9_7 = _PTIV_9_1;
                // Each row names one head of tax or one charge, yet every row still carries all
                // four tax columns plus TaxPayable and Paidthroughcash. A single cell is therefore
                // read by its row label and its column together.
                _PTIV_9_7.Add(new DGVGSTR9 { SNO = "A", Description = ("Integrated Tax"), TaxPayable = Convert.ToString(_PTIV_9.TaxPayable), Paidthroughcash = Convert.ToString(_PTIV_9.Paidthroughcash), CGST = Convert.ToString(_PTIV_9.CGST), SGST = Convert.ToString(_PTIV_9.SGST), IGST = Convert.ToString(_PTIV_9.IGST), Cess = Convert.ToString(_PTIV_9.Cess) });
                List<DGVGSTR9> _PTIV_9_8 = _PTIV_9_1;
                _PTIV_9_8.Add(new DGVGSTR9 { SNO = "B", Description = "Central Tax", TaxPayable = Convert.ToString(_PTIV_9.TaxPayable), Paidthroughcash = Convert.ToString(_PTIV_9.Paidthroughcash), CGST = Convert.ToString(_PTIV_9.CGST), SGST = Convert.ToString(_PTIV_9.SGST), IGST = Convert.ToString(_PTIV_9.IGST), Cess = Convert.ToString(_PTIV_9.Cess) });
                List<DGVGSTR9> _PTIV_9_9 = _PTIV_9_1;
                _PTIV_9_9.Add(new DGVGSTR9 { SNO = "C", Description = "State/UT Tax", TaxPayable = Convert.ToString(_PTIV_9.TaxPayable), Paidthroughcash = Convert.ToString(_PTIV_9.Paidthroughcash), CGST = Convert.ToString(_PTIV_9.CGST), SGST = Convert.ToString(_PTIV_9.SGST), IGST = Convert.ToString(_PTIV_9.IGST), Cess = Convert.ToString(_PTIV_9.Cess) });
                List<DGVGSTR9> _PTIV_9_10 = _PTIV_9_1;
                _PTIV_9_10.Add(new DGVGSTR9 { SNO = "D", Description = "Cess", TaxPayable = Convert.ToString(_PTIV_9.TaxPayable), Paidthroughcash = Convert.ToString(_PTIV_9.Paidthroughcash), CGST = Convert.ToString(_PTIV_9.CGST), SGST = Convert.ToString(_PTIV_9.SGST), IGST = Convert.ToString(_PTIV_9.IGST), Cess = Convert.ToString(_PTIV_9.Cess) });
                List<DGVGSTR9> _PTIV_9_11 = _PTIV_9_1;
                // Rows E to H are charges other than tax (interest, late fee, penalty and other),
                // placed in the same grid as the tax heads A to D.
                _PTIV_9_11.Add(new DGVGSTR9 { SNO = "E", Description = ("Interest"), TaxPayable = Convert.ToString(_PTIV_9.TaxPayable), Paidthroughcash = Convert.ToString(_PTIV_9.Paidthroughcash), CGST = Convert.ToString(_PTIV_9.CGST), SGST = Convert.ToString(_PTIV_9.SGST), IGST = Convert.ToString(_PTIV_9.IGST), Cess = Convert.ToString(_PTIV_9.Cess) });
                List<DGVGSTR9> _PTIV_9_12 = _PTIV_9_1;
                _PTIV_9_12.Add(new DGVGSTR9 { SNO = "F", Description = ("Late fee"), TaxPayable = Convert.ToString(_PTIV_9.TaxPayable), Paidthroughcash = Convert.ToString(_PTIV_9.Paidthroughcash), CGST = Convert.ToString(_PTIV_9.CGST), SGST = Convert.ToString(_PTIV_9.SGST), IGST = Convert.ToString(_PTIV_9.IGST), Cess = Convert.ToString(_PTIV_9.Cess) });
                List<DGVGSTR9> _PTIV_9_13 = _PTIV_9_1;
                _PTIV_9_13.Add(new DGVGSTR9 { SNO = "G", Description = ("Penalty"), TaxPayable = Convert.ToString(_PTIV_9.TaxPayable), Paidthroughcash = Convert.ToString(_PTIV_9.Paidthroughcash), CGST = Convert.ToString(_PTIV_9.CGST), SGST = Convert.ToString(_PTIV_9.SGST), IGST = Convert.ToString(_PTIV_9.IGST), Cess = Convert.ToString(_PTIV_9.Cess) });
                List<DGVGSTR9> _PTIV_9_14 = _PTIV_9_1;
                _PTIV_9_14.Add(new DGVGSTR9 { SNO = "H", Description = ("Other"), TaxPayable = Convert.ToString(_PTIV_9.TaxPayable), Paidthroughcash = Convert.ToString(_PTIV_9.Paidthroughcash), CGST = Convert.ToString(_PTIV_9.CGST), SGST = Convert.ToString(_PTIV_9.SGST), IGST = Convert.ToString(_PTIV_9.IGST), Cess = Convert.ToString(_PTIV_9.Cess) });
                // Assigned directly, like the three tables above, so the grid, _PTIV_9_1 and its
                // aliases are all one list of eight rows.
                objLstGSTR9.gvPTIV9 = _PTIV_9_1;

                // This is the source for the four rows of the next table. Rows 10 and 11 read five
                // columns from it, and rows 12 and 13 read four.
                DGVGSTR9 _PTV_10 = new DGVGSTR9();

                // Four rows go into this list. Their SNO values are strings of digits, not
                // numbers.
                List<DGVGSTR9> _PTV_10_1 = new List<DGVGSTR9>();
                // In this table SNO holds the return's table numbers "10" to "13" rather than
                // letters.
                List<DGVGSTR9> _PTV_10_8 = _PTV_10_1;
                // Rows 10 and 11 are the amendment adjustments. Their sign appears as (+) and (-)
                // only in the label, and each label says it is net of debit or credit notes.
                _PTV_10_8.Add(new DGVGSTR9 { SNO = "10", Description = ("Supplies / tax declared through Amendments (+) (net of debit notes)"), TaxableValue = Convert.ToString(_PTV_10.TaxableValue), CGST = Convert.ToString(_PTV_10.CGST), SGST = Convert.ToString(_PTV_10.SGST), IGST = Convert.ToString(_PTV_10.IGST), Cess = Convert.ToString(_PTV_10.Cess) });
                List<DGVGSTR9> _PTV_10_9 = _PTV_10_1;
                _PTV_10_9.Add(new DGVGSTR9 { SNO = "11", Description = ("Supplies / tax reduced through Amendments (-) (net of credit notes)"), TaxableValue = Convert.ToString(_PTV_10.TaxableValue), CGST = Convert.ToString(_PTV_10.CGST), SGST = Convert.ToString(_PTV_10.SGST), IGST = Convert.ToString(_PTV_10.IGST), Cess = Convert.ToString(_PTV_10.Cess) });
                List<DGVGSTR9> _PTV_10_10 = _PTV_10_1;
                // Rows 12 and 13 set no TaxableValue, unlike rows 10 and 11. Those cells stay at
                // the property's own default instead of the converted value.
                _PTV_10_10.Add(new DGVGSTR9 { SNO = "12", Description = ("Reversal of ITC availed during previous financial year"), CGST = Convert.ToString(_PTV_10.CGST), SGST = Convert.ToString(_PTV_10.SGST), IGST = Convert.ToString(_PTV_10.IGST), Cess = Convert.ToString(_PTV_10.Cess) });
                List<DGVGSTR9> _PTV_10_11 = _PTV_10_1;
                _PTV_10_11.Add(new DGVGSTR9 { SNO = "13", Description = ("ITC availed for the previous financial year"), CGST = Convert.ToString(_PTV_10.CGST), SGST = Convert.ToString(_PTV_10.SGST), IGST = Convert.ToString(_PTV_10.IGST), Cess = Convert.ToString(_PTV_10.Cess) });

                // These rows have an empty SNO and only Payable and Paid columns. The five aliases
                // all add to this one list.
                List<DGVGSTR9> _PTV_14 = new List<DGVGSTR9>();
                // This is the first of five aliases of _PTV_14, one for each row added below.
                List<DGVGSTR9> _PTV_14_1 = _PTV_14;
                // These rows read Payable and Paid from dGVGSTR9, the source of the first table,
                // not from _PTV_10, and no other column is set. With SNO empty, Description is the
                // only text that tells the five rows apart.
                _PTV_14_1.Add(new DGVGSTR9 { SNO = "", Description = "Integrated Tax", Payable = Convert.ToString(dGVGSTR9.Payable), Paid = Convert.ToString(dGVGSTR9.Paid) });
                List<DGVGSTR9> _PTV_14_2 = _PTV_14;
                _PTV_14_2.Add(new DGVGSTR9 { SNO = "", Description = "Central Tax", Payable = Convert.ToString(dGVGSTR9.Payable), Paid = Convert.ToString(dGVGSTR9.Paid) });
                List<DGVGSTR9> _PTV_14_3 = _PTV_14;
                _PTV_14_3.Add(new DGVGSTR9 { SNO = "", Description = "State/UT Tax", Payable = Convert.ToString(dGVGSTR9.Payable), Paid = Convert.ToString(dGVGSTR9.Paid) });
                List<DGVGSTR9> _PTV_14_4 = _PTV_14;
                _PTV_14_4.Add(new DGVGSTR9 { SNO = "", Description = "Cess", Payable = Convert.ToString(dGVGSTR9.Payable), Paid = Convert.ToString(dGVGSTR9.Paid) });
                List<DGVGSTR9> _PTV_14_5 = _PTV_14;
                _PTV_14_5.Add(new DGVGSTR9 { SNO = "", Description = "Interest", Payable = Convert.ToString(dGVGSTR9.Payable), Paid = Convert.ToString(dGVGSTR9.Paid) });

                // _PTV_10_8 and _PTV_14_5 are aliases of whole lists, not single rows. Each grid
                // therefore gets all the rows added through any alias of its list.
                objLstGSTR9.gvPTV10 = _PTV_10_8;
                // The grid ends up with the five rows added through _PTV_14 and its aliases, in
                // the order Integrated Tax, Central Tax, State/UT Tax, Cess, Interest.
                objLstGSTR9.gvPTV14 = _PTV_14_5;

                DGVGSTR9 _PTVI_15 = new DGVGSTR9();
                // This is the source for all eight amount columns of the seven rows in the next
                // list.
                DGVGSTR9 __PTVI_15 = new DGVGSTR9();
                DGVGSTR9 _PTVI_16 = new DGVGSTR9();
                DGVGSTR9 _PTVI_15_2 = new DGVGSTR9();
                DGVGSTR9 _PTVI_18 = new DGVGSTR9();

                // Each row in this list carries Interest, Penalty and latefeeOthers columns in
                // addition to the tax columns.
                List<DGVGSTR9> _PTVI_15_1 = new List<DGVGSTR9>();
                // This is the first alias of _PTVI_15_1. Seven rows, A to G, are added through it
                // and the six aliases that follow.
                List<DGVGSTR9> _PTVI_15_3 = _PTVI_15_1;
                // The amounts come from __PTVI_15 (two underscores), which is never modified. They
                // are blank in the same way as the other tables.
                _PTVI_15_3.Add(new DGVGSTR9 { SNO = "A", Description = "Total Refund claimed", TaxableValue = Convert.ToString(__PTVI_15.TaxableValue), CGST = Convert.ToString(__PTVI_15.CGST), SGST = Convert.ToString(__PTVI_15.SGST), IGST = Convert.ToString(__PTVI_15.IGST), Cess = Convert.ToString(__PTVI_15.Cess), Interest = Convert.ToString(__PTVI_15.Interest), Penalty = Convert.ToString(__PTVI_15.Penalty), latefeeOthers = Convert.ToString(__PTVI_15.latefeeOthers) });
                List<DGVGSTR9> _PTVI_15_4 = _PTVI_15_1;
                // Rows A to D follow refunds by stage: claimed, sanctioned, rejected and pending.
                // All seven rows of the list share one column set.
                _PTVI_15_4.Add(new DGVGSTR9 { SNO = "B", Description = "Total Refund sanctioned", TaxableValue = Convert.ToString(__PTVI_15.TaxableValue), CGST = Convert.ToString(__PTVI_15.CGST), SGST = Convert.ToString(__PTVI_15.SGST), IGST = Convert.ToString(__PTVI_15.IGST), Cess = Convert.ToString(__PTVI_15.Cess), Interest = Convert.ToString(__PTVI_15.Interest), Penalty = Convert.ToString(__PTVI_15.Penalty), latefeeOthers = Convert.ToString(__PTVI_15.latefeeOthers) });
                List<DGVGSTR9> _PTVI_15_5 = _PTVI_15_1;
                _PTVI_15_5.Add(new DGVGSTR9 { SNO = "C", Description = "Total Refund Rejected", TaxableValue = Convert.ToString(__PTVI_15.TaxableValue), CGST = Convert.ToString(__PTVI_15.CGST), SGST = Convert.ToString(__PTVI_15.SGST), IGST = Convert.ToString(__PTVI_15.IGST), Cess = Convert.ToString(__PTVI_15.Cess), Interest = Convert.ToString(__PTVI_15.Interest), Penalty = Convert.ToString(__PTVI_15.Penalty), latefeeOthers = Convert.ToString(__PTVI_15.latefeeOthers) });
                List<DGVGSTR9> _PTVI_15_6 = _PTVI_15_1;
                // Row D closes the refund rows. Rows E to G that follow deal with tax demands
                // rather than refunds.
                _PTVI_15_6.Add(new DGVGSTR9 { SNO = "D", Description = "Total Refund Pending", TaxableValue = Convert.ToString(__PTVI_15.TaxableValue), CGST = Convert.ToString(__PTVI_15.CGST), SGST = Convert.ToString(__PTVI_15.SGST), IGST = Convert.ToString(__PTVI_15.IGST), Cess = Convert.ToString(__PTVI_15.Cess), Interest = Convert.ToString(__PTVI_15.Interest), Penalty = Convert.ToString(__PTVI_15.Penalty), latefeeOthers = Convert.ToString(__PTVI_15.latefeeOthers) });
                List<DGVGSTR9> _PTVI_15_7 = _PTVI_15_1;
                // Row F is the tax paid on the demand in row E, and row G is what remains pending
                // of row E. Both depend on E keeping its letter.
                _PTVI_15_7.Add(new DGVGSTR9 { SNO = "E", Description = "Total demand of taxes", TaxableValue = Convert.ToString(__PTVI_15.TaxableValue), CGST = Convert.ToString(__PTVI_15.CGST), SGST = Convert.ToString(__PTVI_15.SGST), IGST = Convert.ToString(__PTVI_15.IGST), Cess = Convert.ToString(__PTVI_15.Cess), Interest = Convert.ToString(__PTVI_15.Interest), Penalty = Convert.ToString(__PTVI_15.Penalty), latefeeOthers = Convert.ToString(__PTVI_15.latefeeOthers) });
                List<DGVGSTR9> _PTVI_15_8 = _PTVI_15_1;
                _PTVI_15_8.Add(new DGVGSTR9 { SNO = "F", Description = "Total taxes paid in respect of E above", TaxableValue = Convert.ToString(__PTVI_15.TaxableValue), CGST = Convert.ToString(__PTVI_15.CGST), SGST = Convert.ToString(__PTVI_15.SGST), IGST = Convert.ToString(__PTVI_15.IGST), Cess = Convert.ToString(__PTVI_15.Cess), Interest = Convert.ToString(__PTVI_15.Interest), Penalty = Convert.ToString(__PTVI_15.Penalty), latefeeOthers = Convert.ToString(__PTVI_15.latefeeOthers) });
                List<DGVGSTR9> _PTVI_15_9 = _PTVI_15_1;
                _PTVI_15_9.Add(new DGVGSTR9 { SNO = "G", Description = "Total demands pending out of E above", TaxableValue = Convert.ToString(__PTVI_15.TaxableValue), CGST = Convert.ToString(__PTVI_15.CGST), SGST = Convert.ToString(__PTVI_15.SGST), IGST = Convert.ToString(__PTVI_15.IGST), Cess = Convert.ToString(__PTVI_15.Cess), Interest = Convert.ToString(__PTVI_15.Interest), Penalty = Convert.ToString(__PTVI_15.Penalty), latefeeOthers = Convert.ToString(__PTVI_15.latefeeOthers) });

                // Three rows, A to C, go into this list. They all read from dGVGSTR9 and carry the
                // same five amount columns as the first table.
                List<DGVGSTR9> _PTVI_16_1 = new List<DGVGSTR9>();
                List<DGVGSTR9> _PTVI_16_17 = _PTVI_16_1;
                _PTVI_16_17.Add(new DGVGSTR9 { SNO = "A", Description = "Supplies received from Composition taxpayers", TaxableValue = Convert.ToString(dGVGSTR9.TaxableValue), CGST = Convert.ToString(dGVGSTR9.CGST), SGST = Convert.ToString(dGVGSTR9.SGST), IGST = Convert.ToString(dGVGSTR9.IGST), Cess = Convert.ToString(dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTVI_16_18 = _PTVI_16_1;
                _PTVI_16_18.Add(new DGVGSTR9 { SNO = "B", Description = "Deemed supply under Section 143", TaxableValue = Convert.ToString(dGVGSTR9.TaxableValue), CGST = Convert.ToString(dGVGSTR9.CGST), SGST = Convert.ToString(dGVGSTR9.SGST), IGST = Convert.ToString(dGVGSTR9.IGST), Cess = Convert.ToString(dGVGSTR9.Cess) });
                List<DGVGSTR9> _PTVI_16_19 = _PTVI_16_1;
                _PTVI_16_19.Add(new DGVGSTR9 { SNO = "C", Description = "Goods sent on approval basis but not returned", TaxableValue = Convert.ToString(dGVGSTR9.TaxableValue), CGST = Convert.ToString(dGVGSTR9.CGST), SGST = Convert.ToString(dGVGSTR9.SGST), IGST = Convert.ToString(dGVGSTR9.IGST), Cess = Convert.ToString(dGVGSTR9.Cess) });

                // This list and the next each hold exactly one row, with empty HSNCode, UQC,
                // TotalQuantity and RateofTax. The grid therefore opens with one blank line to
                // fill in.
                List<DGVGSTR9> _PTVI_17_1 = new List<DGVGSTR9>();
                // Setting the four descriptive columns to "" here, rather than leaving them out,
                // fixes their starting value whatever the DGVGSTR9 constructor assigns. SNO and
                // Description are not set on this row.
                List<DGVGSTR9> _PTVI_17_16 = _PTVI_17_1;
                // The amount columns of this blank line still come from dGVGSTR9 through
                // Convert.ToString, so they hold the same values as the first table's rows.
                _PTVI_17_16.Add(new DGVGSTR9 { HSNCode = "", UQC = "", TotalQuantity = "", RateofTax = "", TaxableValue = Convert.ToString(dGVGSTR9.TaxableValue), CGST = Convert.ToString(dGVGSTR9.CGST), SGST = Convert.ToString(dGVGSTR9.SGST), IGST = Convert.ToString(dGVGSTR9.IGST), Cess = Convert.ToString(dGVGSTR9.Cess) });

                // This list is separate from _PTVI_17_1 and holds its own row object. Filling the
                // grid assigned to gvPTVI17 therefore leaves this one unchanged, although both
                // start alike.
                List<DGVGSTR9> _PTVI_18_1 = new List<DGVGSTR9>();
                List<DGVGSTR9> _PTVI_18_18 = _PTVI_18_1;
                _PTVI_18_18.Add(new DGVGSTR9 { HSNCode = "", UQC = "", TotalQuantity = "", RateofTax = "", TaxableValue = Convert.ToString(dGVGSTR9.TaxableValue), CGST = Convert.ToString(dGVGSTR9.CGST), SGST = Convert.ToString(dGVGSTR9.SGST), IGST = Convert.ToString(dGVGSTR9.IGST), Cess = Convert.ToString(dGVGSTR9.Cess) });

                // Two rows, A and B, with only Payable and Paid, like the list assigned to
                // gvPTV14. Unlike that list, these rows are lettered and limited to Central Tax
                // and State/UT Tax.
                List<DGVGSTR9> _PTVI_21 = new List<DGVGSTR9>();
                List<DGVGSTR9> _PTVI_21_1 = _PTVI_21;
                _PTVI_21_1.Add(new DGVGSTR9 { SNO = "A", Description = "Central Tax", Payable = Convert.ToString(dGVGSTR9.Payable), Paid = Convert.ToString(dGVGSTR9.Paid) });
                List<DGVGSTR9> _PTVI_21_2 = _PTVI_21;
                _PTVI_21_2.Add(new DGVGSTR9 { SNO = "B", Description = "State/UT Tax", Payable = Convert.ToString(dGVGSTR9.Payable), Paid = Convert.ToString(dGVGSTR9.Paid) });

                // Each right-hand variable here is an alias of a whole list, so each grid gets
                // every row of its table. gvPTVI19 is given the two-row list built from _PTVI_21.
                objLstGSTR9.gvPTVI15 = _PTVI_15_9;
                // gvPTVI16 holds the three rows A to C.
                objLstGSTR9.gvPTVI16 = _PTVI_16_17;
                // gvPTVI17 and gvPTVI18 each get a one-row list of their own, so each grid opens
                // with exactly one line.
                objLstGSTR9.gvPTVI17 = _PTVI_17_16;
                objLstGSTR9.gvPTVI18 = _PTVI_18_18;
                objLstGSTR9.gvPTVI19 = _PTVI_21_2;
            }
            catch (Exception ex)
            {
                // The exception is only logged, with a timestamp and method name, and then
                // swallowed. The caller cannot tell a full result from a partial one.
                FConvert.LogFile("VelteLor.log", System.DateTime.Now.ToString() + " [GSTR9W] DataLoadintoGridsBeforeButtonclick :" + ex.Message.ToString());
            }

            // This line is reached both when the try finishes and after the catch has run. On
            // failure, the catch passes FConvert.LogFile the name VelteLor.log and a message built
            // from DateTime.Now in the current culture's format plus ex.Message, without the stack
            // trace. The log therefore shows what failed but not which table. In both cases the
            // object created at the start is returned.
            return objLstGSTR9;
        }

    }
}
