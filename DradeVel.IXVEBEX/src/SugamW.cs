/*
 * Builds the blank, captioned grid layouts for three GST return forms, and the list of filing
 * periods a user can pick from. LoadSugamData, LoadSahajData and LoadNormalFormDataOld each create
 * a fresh container that holds one list of row objects per form table. Those rows carry only a
 * serial number and a caption, and every amount cell is left null for later filling. GetMonthFYLst
 * reads the company's accounting year from stored preferences and from a count query, then
 * produces month or quarter entries. The class holds no fields, so calls share no state and can
 * come in any order. Each method catches its own exceptions, logs them, and returns an empty or
 * partial result instead of throwing.
 */
namespace DradeVel.IXVEBEX
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using FControls;
    using Focus.Common.DataStructs;
    using System.Web;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json;
    using System.Globalization;
    using System.Data.OleDb;
    using System.Net.NetworkInformation;
    using DSTran = Focus.Transactions.DataStructs;
    using Focus.Masters.DataStructs;
    using Focus.TranSettings.BL;
    using Focus.Transactions.BL;
    using Focus.Masters.BL;
    using DradeVel.DataStructs;    
    using DradeVel.BL;    
    /// <summary>
    /// SugamW keeps no instance state. Each call to a Load method or to GetMonthFYLst creates new
    /// objects, so two calls never share lists. A caller that edits the returned rows does not
    /// affect the result of a later call.
    /// </summary>
    public class SugamW
    {
        /// <summary>
        /// This row type is shared by every table of one form, and each table fills only the
        /// columns it uses while the rest stay null. All amounts are strings, so this type does no
        /// numeric parsing or formatting.
        /// </summary>
        public class DGVGSTSugam
        {
            public string sMonth { get; set; }
            public string RMonth { get; set; }
            /// <summary>
            /// SNO is a string, so a grid that sorts on it orders the rows as text, and "10" lands
            /// before "2". The normal-form table 4A numbers its rows up to "12", so this matters
            /// there.
            /// </summary>
            public string SNO { get; set; }
            /// <summary>
            /// Description is the caption column for the credit tables 4A to 4E and for tables 6, 7
            /// and 8. Rows in those tables leave TypeofSupply null.
            /// </summary>
            public string Description { get; set; }

            /// <summary>
            /// TypeofSupply is the caption column for the 3-series tables. Rows that set it leave
            /// Description null, so a grid that shows both columns has one blank caption cell on
            /// every row.
            /// </summary>
            public string TypeofSupply { get; set; }
            /// <summary>
            /// InvoiceValue, TaxableValue, CGST, SGST, IGST and Cess are the six amount columns
            /// that every row of the 3- and 4-series tables sets. Table 5 uses only CGST, SGST and
            /// IGST, and table 7 also writes CGST, SGST, IGST and Cess alongside its own columns.
            /// </summary>
            public string InvoiceValue { get; set; }
            public string TaxableValue { get; set; }
            public string CGST { get; set; }
            public string SGST { get; set; }
            public string IGST { get; set; }
            public string Cess { get; set; }
            /// <summary>
            /// TypeofTax is read only by table 5, whose three rows are captioned "TDS", "TCS" and
            /// "Total".
            /// </summary>
            public string TypeofTax { get; set; }
            /// <summary>
            /// The four Intrest columns and the two LateFee columns are set only on table 6 rows.
            /// No LateFee column exists for IGST or Cess, so late fee can only be held for the CGST
            /// and SGST heads.
            /// </summary>
            public string IntrestCGST { get; set; }
            public string IntrestSGST { get; set; }
            public string IntrestIGST { get; set; }
            public string IntrestCess { get; set; }
            public string LateFeeCGST { get; set; }
            public string LateFeeSGST { get; set; }
            /// <summary>
            /// These six columns are filled only on table 7 rows, and they come in pairs. Each of
            /// TaxPayble, TaxAlreadyPaid and AdjNegtive has one RC column and one OtherRC column.
            /// </summary>
            public string TaxPaybleRC { get; set; }
            public string TaxPaybleOtherRC { get; set; }
            public string TaxAlreadyPaidRC { get; set; }
            public string TaxAlreadyPaidOtherRC { get; set; }
            public string AdjNegtiveRC { get; set; }
            public string AdjNegtiveOtherRC { get; set; }
            /// <summary>
            /// Tax_Cess, Intrest and LateFee are the single-column amounts of table 7. Intrest is
            /// also set by table 8, so the same property stands for a different cell depending on
            /// which list the row belongs to.
            /// </summary>
            public string Tax_Cess { get; set; }
            public string Intrest { get; set; }
            public string LateFee { get; set; }
            /// <summary>
            /// Tax, Penalty, Fee and Other are set only by the table 8 rows, together with Intrest
            /// and Total.
            /// </summary>
            public string Tax { get; set; }
            public string Penalty { get; set; }
            public string Fee { get; set; }
            public string Other { get; set; }
            /// <summary>
            /// Total is an amount column of table 8. The "Total" rows in the other tables are
            /// recognised by their caption text, not by this property.
            /// </summary>
            public string Total { get; set; }


        }
        /// <summary>
        /// This has the same shape as DGVGSTSugam, but it is a separate type so the two forms'
        /// lists cannot be mixed.
        /// </summary>
        public class DGVGSTSahaj
        {
            public string sMonth { get; set; }
            public string RMonth { get; set; }
            /// <summary>
            /// The Sahaj tables have fewer rows than the Sugam ones, so the same SNO can label a
            /// different caption. For example, SNO "2" of table 3A is the earlier-liabilities row
            /// here but the registered-persons row in the Sugam layout.
            /// </summary>
            public string SNO { get; set; }
            public string Description { get; set; }

            /// <summary>
            /// Holds the captions of the Sahaj 3-series tables. Table 3A here has three rows
            /// against four in the Sugam layout, and table 3C has four rows against six.
            /// </summary>
            public string TypeofSupply { get; set; }
            public string InvoiceValue { get; set; }
            public string TaxableValue { get; set; }
            public string CGST { get; set; }
            public string SGST { get; set; }
            public string IGST { get; set; }
            public string Cess { get; set; }
            /// <summary>
            /// Only the three table 5 rows set this column in the Sahaj layout.
            /// </summary>
            public string TypeofTax { get; set; }
            public string IntrestCGST { get; set; }
            public string IntrestSGST { get; set; }
            public string IntrestIGST { get; set; }
            public string IntrestCess { get; set; }
            public string LateFeeCGST { get; set; }
            public string LateFeeSGST { get; set; }
            /// <summary>
            /// The RC and OtherRC pairs are filled only by table 7, exactly as in the Sugam layout,
            /// so both start out null.
            /// </summary>
            public string TaxPaybleRC { get; set; }
            public string TaxPaybleOtherRC { get; set; }
            public string TaxAlreadyPaidRC { get; set; }
            public string TaxAlreadyPaidOtherRC { get; set; }
            public string AdjNegtiveRC { get; set; }
            public string AdjNegtiveOtherRC { get; set; }
            public string Tax_Cess { get; set; }
            /// <summary>
            /// Intrest is shared between tables 7 and 8 here as well. Any code that reads it must
            /// know which list the row came from.
            /// </summary>
            public string Intrest { get; set; }
            public string LateFee { get; set; }
            public string Tax { get; set; }
            public string Penalty { get; set; }
            public string Fee { get; set; }
            public string Other { get; set; }
            public string Total { get; set; }
        }
        /// <summary>
        /// This has the same columns as the other two row types and is used only by the normal-form
        /// layout.
        /// </summary>
        public class DGVGSTNormalForm
        {
            public string sMonth { get; set; }
            public string RMonth { get; set; }
            /// <summary>
            /// Normal-form tables run longer than the simplified ones: table 3A numbers its rows up
            /// to "9" and table 4A up to "12". Code that parses SNO must therefore handle two-digit
            /// values.
            /// </summary>
            public string SNO { get; set; }
            public string Description { get; set; }

            /// <summary>
            /// Carries the captions of tables 3A to 3E. Table 3E, which exists only in this layout,
            /// is a single grand-total row.
            /// </summary>
            public string TypeofSupply { get; set; }
            public string InvoiceValue { get; set; }
            public string TaxableValue { get; set; }
            public string CGST { get; set; }
            public string SGST { get; set; }
            public string IGST { get; set; }
            public string Cess { get; set; }
            /// <summary>
            /// As in the other layouts, only the three rows of table 5 set TypeofTax.
            /// </summary>
            public string TypeofTax { get; set; }
            public string IntrestCGST { get; set; }
            public string IntrestSGST { get; set; }
            public string IntrestIGST { get; set; }
            public string IntrestCess { get; set; }
            public string LateFeeCGST { get; set; }
            public string LateFeeSGST { get; set; }
            public string TaxPaybleRC { get; set; }
            public string TaxPaybleOtherRC { get; set; }
            public string TaxAlreadyPaidRC { get; set; }
            public string TaxAlreadyPaidOtherRC { get; set; }
            public string AdjNegtiveRC { get; set; }
            public string AdjNegtiveOtherRC { get; set; }
            /// <summary>
            /// Tax_Cess, Intrest and LateFee are set by the table 7 rows of the normal form.
            /// Intrest is set again by the table 8 rows.
            /// </summary>
            public string Tax_Cess { get; set; }
            public string Intrest { get; set; }
            public string LateFee { get; set; }
            public string Tax { get; set; }
            public string Penalty { get; set; }
            public string Fee { get; set; }
            public string Other { get; set; }
            public string Total { get; set; }

        }

        /// <summary>
        /// Builds the empty row layout for every table of the simplified return. Each list's row
        /// order and SNO values match the sub-total captions, such as "[1-2+3-4-5]", so reordering
        /// rows changes what those captions refer to.
        /// </summary>
        public GSTSugamDataList LoadSugamData()
        {
            // The container is created before the try so that the success path can return it. On
            // failure the catch returns a different, new container, and any lists already attached
            // to this one are discarded.
            GSTSugamDataList objGSTSugamDataList = new GSTSugamDataList();

            // Any exception raised in the try goes to the catch, which returns a container whose
            // list properties are all null. Callers should therefore check each list for null
            // instead of assuming it has a fixed row count.
            try
            {
                // The value cells are copied from a freshly constructed row whose string
                // properties are never set. Convert.ToString of a null string returns null, so
                // every amount cell starts out null and only the SNO and label columns carry text.
                DGVGSTSugam objTbl_3A = new DGVGSTSugam();
                List<DGVGSTSugam> list_3A = new List<DGVGSTSugam>();

                // Rows 1 to 3 of table 3A are the outward-supply lines and row 4 is their
                // sub-total. Every row gets the same six null amount cells, so the grid shows
                // blanks until values are written into these row objects.
                list_3A = new List<DGVGSTSugam> {
                    new DGVGSTSugam { SNO = "1", TypeofSupply = "Taxable supplies made to consumers and unregistered persons (B2C) [table 3A of FORM GST ANX-1]", InvoiceValue = Convert.ToString(objTbl_3A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3A.TaxableValue), CGST = Convert.ToString(objTbl_3A.CGST), SGST = Convert.ToString(objTbl_3A.SGST), IGST = Convert.ToString(objTbl_3A.IGST), Cess = Convert.ToString(objTbl_3A.Cess) },
                    new DGVGSTSugam { SNO = "2", TypeofSupply = "Taxable supplies made to registered persons", InvoiceValue = Convert.ToString(objTbl_3A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3A.TaxableValue), CGST = Convert.ToString(objTbl_3A.CGST), SGST = Convert.ToString(objTbl_3A.SGST), IGST = Convert.ToString(objTbl_3A.IGST), Cess = Convert.ToString(objTbl_3A.Cess) },
                    new DGVGSTSugam { SNO = "3", TypeofSupply = "Liabilities relating to the period prior to the introduction of current return filing system and any other liability to be paid", InvoiceValue = Convert.ToString(objTbl_3A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3A.TaxableValue), CGST = Convert.ToString(objTbl_3A.CGST), SGST = Convert.ToString(objTbl_3A.SGST), IGST = Convert.ToString(objTbl_3A.IGST), Cess = Convert.ToString(objTbl_3A.Cess) },
                    new DGVGSTSugam { SNO = "4", TypeofSupply = "Sub-total (A) [sum of 1 to 3]", InvoiceValue = Convert.ToString(objTbl_3A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3A.TaxableValue), CGST = Convert.ToString(objTbl_3A.CGST), SGST = Convert.ToString(objTbl_3A.SGST), IGST = Convert.ToString(objTbl_3A.IGST), Cess = Convert.ToString(objTbl_3A.Cess) }
                };

                // Each table has its own blank source row, but each one is a new object with no
                // properties set. The copied cells are therefore null whichever source row is
                // read.
                DGVGSTSugam objTbl_3B = new DGVGSTSugam();
                List<DGVGSTSugam> list_3B = new List<DGVGSTSugam>();

                // Table 3B has one reverse-charge row and its sub-total (B). That sub-total is one
                // of the three terms in the A + B + C total of table 3D.
                list_3B = new List<DGVGSTSugam> {
                    new DGVGSTSugam { SNO = "1", TypeofSupply = "Inward supplies attracting reverse charge (net of debit / credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]", InvoiceValue = Convert.ToString(objTbl_3B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3B.TaxableValue), CGST = Convert.ToString(objTbl_3B.CGST), SGST = Convert.ToString(objTbl_3B.SGST), IGST = Convert.ToString(objTbl_3B.IGST), Cess = Convert.ToString(objTbl_3B.Cess) },
                    new DGVGSTSugam { SNO = "2", TypeofSupply = "Sub-total (B) [sum of 1]", InvoiceValue = Convert.ToString(objTbl_3B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3B.TaxableValue), CGST = Convert.ToString(objTbl_3B.CGST), SGST = Convert.ToString(objTbl_3B.SGST), IGST = Convert.ToString(objTbl_3B.IGST), Cess = Convert.ToString(objTbl_3B.Cess) }
                };

                DGVGSTSugam objTbl_3C = new DGVGSTSugam();
                List<DGVGSTSugam> list_3C = new List<DGVGSTSugam>();

                // Sub-total (C) is signed. With rows 1 to 5 worth 100, 40, 30, 10 and 5, the
                // caption "[1-2+3-4-5]" gives 100 - 40 + 30 - 10 - 5 = 75. This method stores only
                // the caption, and nothing here does the arithmetic.
                list_3C = new List<DGVGSTSugam> {
                    new DGVGSTSugam { SNO = "1", TypeofSupply = "Debit notes issued (FORM GST ANX-1)", InvoiceValue = Convert.ToString(objTbl_3C.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3C.TaxableValue), CGST = Convert.ToString(objTbl_3C.CGST), SGST = Convert.ToString(objTbl_3C.SGST), IGST = Convert.ToString(objTbl_3C.IGST), Cess = Convert.ToString(objTbl_3C.Cess) },
                    new DGVGSTSugam { SNO = "2", TypeofSupply = "Credit notes issued (FORM GST ANX-1)", InvoiceValue = Convert.ToString(objTbl_3C.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3C.TaxableValue), CGST = Convert.ToString(objTbl_3C.CGST), SGST = Convert.ToString(objTbl_3C.SGST), IGST = Convert.ToString(objTbl_3C.IGST), Cess = Convert.ToString(objTbl_3C.Cess) },
                    new DGVGSTSugam { SNO = "3", TypeofSupply = "Advances received (net of refund vouchers and including adjustments on account of wrong reporting of advances earlier)", InvoiceValue = Convert.ToString(objTbl_3C.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3C.TaxableValue), CGST = Convert.ToString(objTbl_3C.CGST), SGST = Convert.ToString(objTbl_3C.SGST), IGST = Convert.ToString(objTbl_3C.IGST), Cess = Convert.ToString(objTbl_3C.Cess) },
                    new DGVGSTSugam { SNO = "4", TypeofSupply = "Advances adjusted", InvoiceValue = Convert.ToString(objTbl_3C.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3C.TaxableValue), CGST = Convert.ToString(objTbl_3C.CGST), SGST = Convert.ToString(objTbl_3C.SGST), IGST = Convert.ToString(objTbl_3C.IGST), Cess = Convert.ToString(objTbl_3C.Cess) },
                    new DGVGSTSugam { SNO = "5", TypeofSupply = "Reduction in output tax liability on account of transition from composition levy to normal levy, if any or any other reduction in liability", InvoiceValue = Convert.ToString(objTbl_3C.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3C.TaxableValue), CGST = Convert.ToString(objTbl_3C.CGST), SGST = Convert.ToString(objTbl_3C.SGST), IGST = Convert.ToString(objTbl_3C.IGST), Cess = Convert.ToString(objTbl_3C.Cess) },
                    new DGVGSTSugam { SNO = "6", TypeofSupply = "Sub-total (C) [1-2+3-4-5]", InvoiceValue = Convert.ToString(objTbl_3C.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3C.TaxableValue), CGST = Convert.ToString(objTbl_3C.CGST), SGST = Convert.ToString(objTbl_3C.SGST), IGST = Convert.ToString(objTbl_3C.IGST), Cess = Convert.ToString(objTbl_3C.Cess) }
                };

                DGVGSTSugam objTbl_3D = new DGVGSTSugam();
                List<DGVGSTSugam> list_3D = new List<DGVGSTSugam>();

                // Table 3D is a single row holding the total liability. Its caption refers to the
                // three sub-totals above: A is row 4 of table 3A, B is row 2 of table 3B and C is
                // row 6 of table 3C.
                list_3D = new List<DGVGSTSugam> {
                    new DGVGSTSugam { SNO = "1", TypeofSupply = "Total value and tax liability [A + B + C]", InvoiceValue = Convert.ToString(objTbl_3D.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3D.TaxableValue), CGST = Convert.ToString(objTbl_3D.CGST), SGST = Convert.ToString(objTbl_3D.SGST), IGST = Convert.ToString(objTbl_3D.IGST), Cess = Convert.ToString(objTbl_3D.Cess)}
                };

                // Each table list is attached to the result as soon as it is built. The result
                // returned on success has every list set.
                objGSTSugamDataList.lstTbl_3A = list_3A;
                objGSTSugamDataList.lstTbl_3B = list_3B;
                objGSTSugamDataList.lstTbl_3C = list_3C;
                objGSTSugamDataList.lstTbl_3D = list_3D;

                // Tables 4A to 4E form a chain. 4A gives credit A, 4B gives reversals B, 4C is A -
                // B, 4D holds the first two months, and 4E is C - D, as the captions state.
                DGVGSTSugam objTbl_4A = new DGVGSTSugam();
                DGVGSTSugam objTbl_4B = new DGVGSTSugam();
                DGVGSTSugam objTbl_4C = new DGVGSTSugam();
                DGVGSTSugam objTbl_4D = new DGVGSTSugam();
                DGVGSTSugam objTbl_4E = new DGVGSTSugam();
                List<DGVGSTSugam> list_4A = new List<DGVGSTSugam>();
                List<DGVGSTSugam> list_4B = new List<DGVGSTSugam>();
                List<DGVGSTSugam> list_4C = new List<DGVGSTSugam>();
                List<DGVGSTSugam> list_4D = new List<DGVGSTSugam>();
                List<DGVGSTSugam> list_4E = new List<DGVGSTSugam>();

                // Sub-total (A) sits in row 7 and adds rows 3 to 6 only. For example, with rows 3
                // to 6 at 50, 20, 10 and 5, A is 85 whatever rows 1 and 2 hold.
                list_4A = new List<DGVGSTSugam> {
                    new DGVGSTSugam { SNO = "1", Description = "Credit on all documents which have been rejected in FORM GST ANX-2 (net of debit /credit notes)", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTSugam { SNO = "2", Description = "Credit on all documents which have been kept pending in FORM GST ANX-2 (net of debit /credit notes)", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTSugam { SNO = "3", Description = "Credit on all documents which have been accepted (including deemed accepted) in FORM GST ANX-2 (net of debit/credit notes)", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTSugam { SNO = "4", Description = "Eligible credit (after 1st July, 2017) not availed prior to introduction of this return but admissible as per Law (transition to new return system)", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTSugam { SNO = "5", Description = "Inward supplies attracting reverse charge (net of debit /credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTSugam { SNO = "6", Description = "Upward adjustment in input tax credit due to receipt of credit notes and all other adjustments and reclaims", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTSugam { SNO = "7", Description = "Sub-total (A) [sum of 3 to 6]", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) }
                };

                // Table 4B rows are reversals that are subtracted in 4C (A - B). Their captions
                // refer back to 4A, so the order of the tables matters to the reader.
                list_4B = new List<DGVGSTSugam> {
                    new DGVGSTSugam { SNO = "1", Description = "Credit on documents which have been accepted in previous returns but rejected in the current tax period (net of debit / credit notes)", InvoiceValue = Convert.ToString(objTbl_4B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4B.TaxableValue), CGST = Convert.ToString(objTbl_4B.CGST), SGST = Convert.ToString(objTbl_4B.SGST), IGST = Convert.ToString(objTbl_4B.IGST), Cess = Convert.ToString(objTbl_4B.Cess) },
                    new DGVGSTSugam { SNO = "2", Description = "Supplies not eligible for credit [out of net credit available in table 4A above]", InvoiceValue = Convert.ToString(objTbl_4B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4B.TaxableValue), CGST = Convert.ToString(objTbl_4B.CGST), SGST = Convert.ToString(objTbl_4B.SGST), IGST = Convert.ToString(objTbl_4B.IGST), Cess = Convert.ToString(objTbl_4B.Cess) },
                    new DGVGSTSugam { SNO = "3", Description = "Reversal of input tax credit as per the law (Rule 37, 39, 42 & 43)", InvoiceValue = Convert.ToString(objTbl_4B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4B.TaxableValue), CGST = Convert.ToString(objTbl_4B.CGST), SGST = Convert.ToString(objTbl_4B.SGST), IGST = Convert.ToString(objTbl_4B.IGST), Cess = Convert.ToString(objTbl_4B.Cess) },
                    new DGVGSTSugam { SNO = "4", Description = "Other reversals including downward adjustment of ITC on account of transition from composition levy to normal levy, if any", InvoiceValue = Convert.ToString(objTbl_4B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4B.TaxableValue), CGST = Convert.ToString(objTbl_4B.CGST), SGST = Convert.ToString(objTbl_4B.SGST), IGST = Convert.ToString(objTbl_4B.IGST), Cess = Convert.ToString(objTbl_4B.Cess) },
                    new DGVGSTSugam { SNO = "5", Description = "Sub-total (B) [sum of 1 to 4]", InvoiceValue = Convert.ToString(objTbl_4B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4B.TaxableValue), CGST = Convert.ToString(objTbl_4B.CGST), SGST = Convert.ToString(objTbl_4B.SGST), IGST = Convert.ToString(objTbl_4B.IGST), Cess = Convert.ToString(objTbl_4B.Cess) }
                };

                // Table 4C is a single row whose caption is A - B. With A = 85 from 4A row 7 and a
                // 4B sub-total of 15 from row 5, it reads 70.
                list_4C = new List<DGVGSTSugam> {
                    new DGVGSTSugam { SNO = "1", Description = "ITC available (net of reversals) (A- B)", InvoiceValue = Convert.ToString(objTbl_4C.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4C.TaxableValue), CGST = Convert.ToString(objTbl_4C.CGST), SGST = Convert.ToString(objTbl_4C.SGST), IGST = Convert.ToString(objTbl_4C.IGST), Cess = Convert.ToString(objTbl_4C.Cess) }
                };

                 // Table 4D has one row for each of the first two months plus a sub-total, which
                 // fits a quarterly return where the third month is the current period.
                 list_4D = new List<DGVGSTSugam> {
                    new DGVGSTSugam { SNO = "1", Description = "First month", InvoiceValue = Convert.ToString(objTbl_4D.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4D.TaxableValue), CGST = Convert.ToString(objTbl_4D.CGST), SGST = Convert.ToString(objTbl_4D.SGST), IGST = Convert.ToString(objTbl_4D.IGST), Cess = Convert.ToString(objTbl_4D.Cess) },
                    new DGVGSTSugam { SNO = "2", Description = "Second month", InvoiceValue = Convert.ToString(objTbl_4D.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4D.TaxableValue), CGST = Convert.ToString(objTbl_4D.CGST), SGST = Convert.ToString(objTbl_4D.SGST), IGST = Convert.ToString(objTbl_4D.IGST), Cess = Convert.ToString(objTbl_4D.Cess) },
                    new DGVGSTSugam { SNO = "3", Description = "Sub-total (D) [sum of 1& 2]", InvoiceValue = Convert.ToString(objTbl_4D.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4D.TaxableValue), CGST = Convert.ToString(objTbl_4D.CGST), SGST = Convert.ToString(objTbl_4D.SGST), IGST = Convert.ToString(objTbl_4D.IGST), Cess = Convert.ToString(objTbl_4D.Cess) }
                };

                // Table 4E is the last single row of the chain, C - D. Continuing the example, C =
                // 70 and a 4D sub-total of 30 give a net credit of 40.
                list_4E = new List<DGVGSTSugam> {
                    new DGVGSTSugam { SNO = "1", Description = "Net ITC available (C-D)", InvoiceValue = Convert.ToString(objTbl_4E.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4E.TaxableValue), CGST = Convert.ToString(objTbl_4E.CGST), SGST = Convert.ToString(objTbl_4E.SGST), IGST = Convert.ToString(objTbl_4E.IGST), Cess = Convert.ToString(objTbl_4E.Cess) }
                };

                objGSTSugamDataList.lstTbl_4A = list_4A;
                objGSTSugamDataList.lstTbl_4B = list_4B;
                objGSTSugamDataList.lstTbl_4C = list_4C;
                objGSTSugamDataList.lstTbl_4D = list_4D;
                objGSTSugamDataList.lstTbl_4E = list_4E;

                // Table 5 rows take their caption from TypeofTax rather than from Description or
                // TypeofSupply. A grid that shows table 5 must bind that column to see the TDS,
                // TCS and Total labels.
                DGVGSTSugam objTbl_5 = new DGVGSTSugam();
                List<DGVGSTSugam> list_5 = new List<DGVGSTSugam>();

                // Table 5 fills only the CGST, SGST and IGST columns. TDS and TCS rows have no
                // Cess or value columns, so those stay null.
                list_5 = new List<DGVGSTSugam> {
                    new DGVGSTSugam { SNO = "1", TypeofTax = "TDS", CGST = Convert.ToString(objTbl_5.CGST), SGST = Convert.ToString(objTbl_5.SGST), IGST = Convert.ToString(objTbl_5.IGST) },
                    new DGVGSTSugam { SNO = "2", TypeofTax = "TCS", CGST = Convert.ToString(objTbl_5.CGST), SGST = Convert.ToString(objTbl_5.SGST), IGST = Convert.ToString(objTbl_5.IGST) },
                    new DGVGSTSugam { SNO = "3", TypeofTax = "Total", CGST = Convert.ToString(objTbl_5.CGST), SGST = Convert.ToString(objTbl_5.SGST), IGST = Convert.ToString(objTbl_5.IGST) }
                };

                objGSTSugamDataList.lstTbl_5 = list_5;

                DGVGSTSugam objTbl_6 = new DGVGSTSugam();
                List<DGVGSTSugam> list_6 = new List<DGVGSTSugam>();

                // Table 6 uses the interest and late-fee columns. Late fee has only CGST and SGST
                // columns, while interest has all four heads including Cess.
                list_6 = new List<DGVGSTSugam> {
                    new DGVGSTSugam { SNO = "1", Description = "Interest and late fee due to late filing of return (including late reporting of liability of previous tax periods, rejection of accepted documents by the recipient) (to be computed by the system)", IntrestCGST = Convert.ToString(objTbl_6.IntrestCGST), IntrestSGST = Convert.ToString(objTbl_6.IntrestSGST), IntrestIGST = Convert.ToString(objTbl_6.IntrestIGST), IntrestCess = Convert.ToString(objTbl_6.IntrestCess), LateFeeCGST = Convert.ToString(objTbl_6.LateFeeCGST), LateFeeSGST = Convert.ToString(objTbl_6.LateFeeSGST) },
                    new DGVGSTSugam { SNO = "2", Description = "Interest on account of reversal of input tax credit (to be calculated by the taxpayer)", IntrestCGST = Convert.ToString(objTbl_6.IntrestCGST), IntrestSGST = Convert.ToString(objTbl_6.IntrestSGST), IntrestIGST = Convert.ToString(objTbl_6.IntrestIGST), IntrestCess = Convert.ToString(objTbl_6.IntrestCess), LateFeeCGST = Convert.ToString(objTbl_6.LateFeeCGST), LateFeeSGST = Convert.ToString(objTbl_6.LateFeeSGST) },
                    new DGVGSTSugam { SNO = "3", Description = "Interest on account of late reporting of reverse charge supplies (to be calculated by the taxpayer)", IntrestCGST = Convert.ToString(objTbl_6.IntrestCGST), IntrestSGST = Convert.ToString(objTbl_6.IntrestSGST), IntrestIGST = Convert.ToString(objTbl_6.IntrestIGST), IntrestCess = Convert.ToString(objTbl_6.IntrestCess), LateFeeCGST = Convert.ToString(objTbl_6.LateFeeCGST), LateFeeSGST = Convert.ToString(objTbl_6.LateFeeSGST) },
                    new DGVGSTSugam { SNO = "4", Description = "Other interest liability (to be specified) (to be calculated by the taxpayer)", IntrestCGST = Convert.ToString(objTbl_6.IntrestCGST), IntrestSGST = Convert.ToString(objTbl_6.IntrestSGST), IntrestIGST = Convert.ToString(objTbl_6.IntrestIGST), IntrestCess = Convert.ToString(objTbl_6.IntrestCess), LateFeeCGST = Convert.ToString(objTbl_6.LateFeeCGST), LateFeeSGST = Convert.ToString(objTbl_6.LateFeeSGST) },
                    new DGVGSTSugam { SNO = "5", Description = "Total", IntrestCGST = Convert.ToString(objTbl_6.IntrestCGST), IntrestSGST = Convert.ToString(objTbl_6.IntrestSGST), IntrestIGST = Convert.ToString(objTbl_6.IntrestIGST), IntrestCess = Convert.ToString(objTbl_6.IntrestCess), LateFeeCGST = Convert.ToString(objTbl_6.LateFeeCGST), LateFeeSGST = Convert.ToString(objTbl_6.LateFeeSGST) }
                };

                // The Total row of table 6 is row 5. It carries the same six interest and late-fee
                // cells as the four rows above it.
                objGSTSugamDataList.lstTbl_6 = list_6;

                DGVGSTSugam objTbl_7 = new DGVGSTSugam();
                List<DGVGSTSugam> list_7 = new List<DGVGSTSugam>();

                // Table 7 is the payment table. It has one row per tax head plus a total, with the
                // reverse-charge (RC) and other columns kept separate.
                list_7 = new List<DGVGSTSugam> {
                    new DGVGSTSugam { SNO = "1", Description = "IGST", TaxPaybleRC = Convert.ToString(objTbl_7.TaxPaybleRC), TaxPaybleOtherRC = Convert.ToString(objTbl_7.TaxPaybleOtherRC), TaxAlreadyPaidRC = Convert.ToString(objTbl_7.TaxAlreadyPaidRC), TaxAlreadyPaidOtherRC = Convert.ToString(objTbl_7.TaxAlreadyPaidOtherRC), AdjNegtiveRC = Convert.ToString(objTbl_7.AdjNegtiveRC), AdjNegtiveOtherRC = Convert.ToString(objTbl_7.AdjNegtiveOtherRC), CGST = Convert.ToString(objTbl_7.CGST), SGST = Convert.ToString(objTbl_7.SGST), IGST = Convert.ToString(objTbl_7.SGST), Cess = Convert.ToString(objTbl_7.Cess), Tax_Cess = Convert.ToString(objTbl_7.Tax_Cess), Intrest = Convert.ToString(objTbl_7.Intrest), LateFee = Convert.ToString(objTbl_7.LateFee) },
                    new DGVGSTSugam { SNO = "2", Description = "CGST", TaxPaybleRC = Convert.ToString(objTbl_7.TaxPaybleRC), TaxPaybleOtherRC = Convert.ToString(objTbl_7.TaxPaybleOtherRC), TaxAlreadyPaidRC = Convert.ToString(objTbl_7.TaxAlreadyPaidRC), TaxAlreadyPaidOtherRC = Convert.ToString(objTbl_7.TaxAlreadyPaidOtherRC), AdjNegtiveRC = Convert.ToString(objTbl_7.AdjNegtiveRC), AdjNegtiveOtherRC = Convert.ToString(objTbl_7.AdjNegtiveOtherRC), CGST = Convert.ToString(objTbl_7.CGST), SGST = Convert.ToString(objTbl_7.SGST), IGST = Convert.ToString(objTbl_7.SGST), Cess = Convert.ToString(objTbl_7.Cess), Tax_Cess = Convert.ToString(objTbl_7.Tax_Cess), Intrest = Convert.ToString(objTbl_7.Intrest), LateFee = Convert.ToString(objTbl_7.LateFee) },
                    new DGVGSTSugam { SNO = "3", Description = "SGST/UTGST", TaxPaybleRC = Convert.ToString(objTbl_7.TaxPaybleRC), TaxPaybleOtherRC = Convert.ToString(objTbl_7.TaxPaybleOtherRC), TaxAlreadyPaidRC = Convert.ToString(objTbl_7.TaxAlreadyPaidRC), TaxAlreadyPaidOtherRC = Convert.ToString(objTbl_7.TaxAlreadyPaidOtherRC), AdjNegtiveRC = Convert.ToString(objTbl_7.AdjNegtiveRC), AdjNegtiveOtherRC = Convert.ToString(objTbl_7.AdjNegtiveOtherRC), CGST = Convert.ToString(objTbl_7.CGST), SGST = Convert.ToString(objTbl_7.SGST), IGST = Convert.ToString(objTbl_7.SGST), Cess = Convert.ToString(objTbl_7.Cess), Tax_Cess = Convert.ToString(objTbl_7.Tax_Cess), Intrest = Convert.ToString(objTbl_7.Intrest), LateFee = Convert.ToString(objTbl_7.LateFee) },
                    new DGVGSTSugam { SNO = "4", Description = "Cess", TaxPaybleRC = Convert.ToString(objTbl_7.TaxPaybleRC), TaxPaybleOtherRC = Convert.ToString(objTbl_7.TaxPaybleOtherRC), TaxAlreadyPaidRC = Convert.ToString(objTbl_7.TaxAlreadyPaidRC), TaxAlreadyPaidOtherRC = Convert.ToString(objTbl_7.TaxAlreadyPaidOtherRC), AdjNegtiveRC = Convert.ToString(objTbl_7.AdjNegtiveRC), AdjNegtiveOtherRC = Convert.ToString(objTbl_7.AdjNegtiveOtherRC), CGST = Convert.ToString(objTbl_7.CGST), SGST = Convert.ToString(objTbl_7.SGST), IGST = Convert.ToString(objTbl_7.SGST), Cess = Convert.ToString(objTbl_7.Cess), Tax_Cess = Convert.ToString(objTbl_7.Tax_Cess), Intrest = Convert.ToString(objTbl_7.Intrest), LateFee = Convert.ToString(objTbl_7.LateFee) },
                    new DGVGSTSugam { SNO = "5", Description = "Total", TaxPaybleRC = Convert.ToString(objTbl_7.TaxPaybleRC), TaxPaybleOtherRC = Convert.ToString(objTbl_7.TaxPaybleOtherRC), TaxAlreadyPaidRC = Convert.ToString(objTbl_7.TaxAlreadyPaidRC), TaxAlreadyPaidOtherRC = Convert.ToString(objTbl_7.TaxAlreadyPaidOtherRC), AdjNegtiveRC = Convert.ToString(objTbl_7.AdjNegtiveRC), AdjNegtiveOtherRC = Convert.ToString(objTbl_7.AdjNegtiveOtherRC), CGST = Convert.ToString(objTbl_7.CGST), SGST = Convert.ToString(objTbl_7.SGST), IGST = Convert.ToString(objTbl_7.SGST), Cess = Convert.ToString(objTbl_7.Cess), Tax_Cess = Convert.ToString(objTbl_7.Tax_Cess), Intrest = Convert.ToString(objTbl_7.Intrest), LateFee = Convert.ToString(objTbl_7.LateFee) }
                };

                objGSTSugamDataList.lstTbl_7 = list_7;

                DGVGSTSugam objTbl_8 = new DGVGSTSugam();
                List<DGVGSTSugam> list_8 = new List<DGVGSTSugam>();

                // Table 8 holds the other amounts paid per head, such as tax, interest, penalty,
                // fee and other, along with their total.
                list_8 = new List<DGVGSTSugam> {
                    new DGVGSTSugam { SNO = "1", Description = "IGST", Tax = Convert.ToString(objTbl_8.Tax), Intrest = Convert.ToString(objTbl_8.Intrest), Penalty = Convert.ToString(objTbl_8.Penalty), Fee = Convert.ToString(objTbl_8.Fee), Other = Convert.ToString(objTbl_8.Other), Total = Convert.ToString(objTbl_8.Total) },
                    new DGVGSTSugam { SNO = "2", Description = "CGST", Tax = Convert.ToString(objTbl_8.Tax), Intrest = Convert.ToString(objTbl_8.Intrest), Penalty = Convert.ToString(objTbl_8.Penalty), Fee = Convert.ToString(objTbl_8.Fee), Other = Convert.ToString(objTbl_8.Other), Total = Convert.ToString(objTbl_8.Total) },
                    new DGVGSTSugam { SNO = "3", Description = "SGST/UTGST", Tax = Convert.ToString(objTbl_8.Tax), Intrest = Convert.ToString(objTbl_8.Intrest), Penalty = Convert.ToString(objTbl_8.Penalty), Fee = Convert.ToString(objTbl_8.Fee), Other = Convert.ToString(objTbl_8.Other), Total = Convert.ToString(objTbl_8.Total) },
                    new DGVGSTSugam { SNO = "4", Description = "Cess", Tax = Convert.ToString(objTbl_8.Tax), Intrest = Convert.ToString(objTbl_8.Intrest), Penalty = Convert.ToString(objTbl_8.Penalty), Fee = Convert.ToString(objTbl_8.Fee), Other = Convert.ToString(objTbl_8.Other), Total = Convert.ToString(objTbl_8.Total) },
                    new DGVGSTSugam { SNO = "5", Description = "Total", Tax = Convert.ToString(objTbl_8.Tax), Intrest = Convert.ToString(objTbl_8.Intrest), Penalty = Convert.ToString(objTbl_8.Penalty), Fee = Convert.ToString(objTbl_8.Fee), Other = Convert.ToString(objTbl_8.Other), Total = Convert.ToString(objTbl_8.Total) }
                };

                objGSTSugamDataList.lstTbl_8 = list_8;
            }
            catch (Exception ex)
            {               
                // The log line goes to "NorvaRaBL" and holds only the time and the exception
                // message, not the stack trace. The log therefore does not show which table was
                // being built when the failure happened.
                FConvert.LogFile("NorvaRaBL", (System.DateTime.Now.ToString() + " Sugamw LoadSugamData : " + ex.Message));
                // Every list property of this new container is null, whereas on the success path
                // each one holds rows. A grid bound to one of these properties would receive a
                // null source.
                return new GSTSugamDataList();
            }

            // This line is reached only when the whole try block has completed. At that point all
            // thirteen table lists are attached and every amount cell is still null.
            return objGSTSugamDataList;
        }

        /// <summary>
        /// This has the same layout as LoadSugamData but with fewer outward-supply rows. Table 3A
        /// has no registered-person row, and table 3C has no debit or credit note rows, so its
        /// sub-total reads "[1-2-3]".
        /// </summary>
        public GSTSahajDataList LoadSahajData()
        {
            // As in the Sugam builder, this container is returned only on success. The catch
            // replaces it with a new container whose lists are all null.
            GSTSahajDataList objGSTSahajDataList = new GSTSahajDataList();

            try
            {
                DGVGSTSahaj objTbl_3A = new DGVGSTSahaj();
                List<DGVGSTSahaj> list_3A = new List<DGVGSTSahaj>();

                // Row SNO values are renumbered from 1 in each table, so an SNO is only unique
                // within its own list.
                list_3A = new List<DGVGSTSahaj> {
                    new DGVGSTSahaj { SNO = "1", TypeofSupply = "Taxable supplies made to consumers and unregistered persons (B2C) [table 3A of FORM GST ANX-1]", InvoiceValue = Convert.ToString(objTbl_3A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3A.TaxableValue), CGST = Convert.ToString(objTbl_3A.CGST), SGST = Convert.ToString(objTbl_3A.SGST), IGST = Convert.ToString(objTbl_3A.IGST), Cess = Convert.ToString(objTbl_3A.Cess) },                    
                    new DGVGSTSahaj { SNO = "2", TypeofSupply = "Liabilities relating to the period prior to the introduction of current return filing system and any other liability to be paid", InvoiceValue = Convert.ToString(objTbl_3A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3A.TaxableValue), CGST = Convert.ToString(objTbl_3A.CGST), SGST = Convert.ToString(objTbl_3A.SGST), IGST = Convert.ToString(objTbl_3A.IGST), Cess = Convert.ToString(objTbl_3A.Cess) },
                    new DGVGSTSahaj { SNO = "3", TypeofSupply = "Sub-total (A) [sum of 1 & 2]", InvoiceValue = Convert.ToString(objTbl_3A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3A.TaxableValue), CGST = Convert.ToString(objTbl_3A.CGST), SGST = Convert.ToString(objTbl_3A.SGST), IGST = Convert.ToString(objTbl_3A.IGST), Cess = Convert.ToString(objTbl_3A.Cess) }
                };

                // Table 3B is the same as in the Sugam layout: one reverse-charge row and
                // sub-total (B).
                DGVGSTSahaj objTbl_3B = new DGVGSTSahaj();
                List<DGVGSTSahaj> list_3B = new List<DGVGSTSahaj>();

                list_3B = new List<DGVGSTSahaj> {
                    new DGVGSTSahaj { SNO = "1", TypeofSupply = "Inward supplies attracting reverse charge (net of debit/ credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]", InvoiceValue = Convert.ToString(objTbl_3B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3B.TaxableValue), CGST = Convert.ToString(objTbl_3B.CGST), SGST = Convert.ToString(objTbl_3B.SGST), IGST = Convert.ToString(objTbl_3B.IGST), Cess = Convert.ToString(objTbl_3B.Cess) },
                    new DGVGSTSahaj { SNO = "2", TypeofSupply = "Sub-total (B) [sum of 1]", InvoiceValue = Convert.ToString(objTbl_3B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3B.TaxableValue), CGST = Convert.ToString(objTbl_3B.CGST), SGST = Convert.ToString(objTbl_3B.SGST), IGST = Convert.ToString(objTbl_3B.IGST), Cess = Convert.ToString(objTbl_3B.Cess) }
                };

                // Sahaj table 3C begins with advances received and has three terms before its
                // sub-total. With rows 1 to 3 at 60, 20 and 5, the caption "[1-2-3]" gives 60 - 20
                // - 5 = 35.
                DGVGSTSahaj objTbl_3C = new DGVGSTSahaj();
                List<DGVGSTSahaj> list_3C = new List<DGVGSTSahaj>();

                // The sub-total caption "[1-2-3]" treats row 1 as an addition and rows 2 and 3 as
                // deductions. Keep that order if rows are added.
                list_3C = new List<DGVGSTSahaj> {                    
                    new DGVGSTSahaj { SNO = "1", TypeofSupply = "Advances received (net of refund vouchers and including adjustments on account of wrong reporting of advances earlier)", InvoiceValue = Convert.ToString(objTbl_3C.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3C.TaxableValue), CGST = Convert.ToString(objTbl_3C.CGST), SGST = Convert.ToString(objTbl_3C.SGST), IGST = Convert.ToString(objTbl_3C.IGST), Cess = Convert.ToString(objTbl_3C.Cess) },
                    new DGVGSTSahaj { SNO = "2", TypeofSupply = "Advances adjusted", InvoiceValue = Convert.ToString(objTbl_3C.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3C.TaxableValue), CGST = Convert.ToString(objTbl_3C.CGST), SGST = Convert.ToString(objTbl_3C.SGST), IGST = Convert.ToString(objTbl_3C.IGST), Cess = Convert.ToString(objTbl_3C.Cess) },
                    new DGVGSTSahaj { SNO = "3", TypeofSupply = "Reduction in output tax liability on account of transition from composition levy to normal levy, if any or any other reduction in liability", InvoiceValue = Convert.ToString(objTbl_3C.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3C.TaxableValue), CGST = Convert.ToString(objTbl_3C.CGST), SGST = Convert.ToString(objTbl_3C.SGST), IGST = Convert.ToString(objTbl_3C.IGST), Cess = Convert.ToString(objTbl_3C.Cess) },
                    new DGVGSTSahaj { SNO = "4", TypeofSupply = "Sub-total (C) [1-2-3]", InvoiceValue = Convert.ToString(objTbl_3C.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3C.TaxableValue), CGST = Convert.ToString(objTbl_3C.CGST), SGST = Convert.ToString(objTbl_3C.SGST), IGST = Convert.ToString(objTbl_3C.IGST), Cess = Convert.ToString(objTbl_3C.Cess) }
                };

                DGVGSTSahaj objTbl_3D = new DGVGSTSahaj();
                List<DGVGSTSahaj> list_3D = new List<DGVGSTSahaj>();

                // The total row keeps the same A + B + C caption as the Sugam layout. Here,
                // though, A is row 3 of table 3A and C is row 4 of table 3C, because the Sahaj
                // tables are shorter.
                list_3D = new List<DGVGSTSahaj> {
                    new DGVGSTSahaj { SNO = "1", TypeofSupply = "Total value and tax liability [A + B + C]", InvoiceValue = Convert.ToString(objTbl_3D.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3D.TaxableValue), CGST = Convert.ToString(objTbl_3D.CGST), SGST = Convert.ToString(objTbl_3D.SGST), IGST = Convert.ToString(objTbl_3D.IGST), Cess = Convert.ToString(objTbl_3D.Cess)}
                };

                objGSTSahajDataList.lstTbl_3A = list_3A;
                objGSTSahajDataList.lstTbl_3B = list_3B;
                objGSTSahajDataList.lstTbl_3C = list_3C;
                objGSTSahajDataList.lstTbl_3D = list_3D;

                // From table 4A onward, the Sahaj layout repeats the Sugam rows and captions. The
                // credit chain is the same: A, B, C = A - B, D and E = C - D.
                DGVGSTSahaj objTbl_4A = new DGVGSTSahaj();
                DGVGSTSahaj objTbl_4B = new DGVGSTSahaj();
                DGVGSTSahaj objTbl_4C = new DGVGSTSahaj();
                DGVGSTSahaj objTbl_4D = new DGVGSTSahaj();
                DGVGSTSahaj objTbl_4E = new DGVGSTSahaj();
                List<DGVGSTSahaj> list_4A = new List<DGVGSTSahaj>();
                List<DGVGSTSahaj> list_4B = new List<DGVGSTSahaj>();
                List<DGVGSTSahaj> list_4C = new List<DGVGSTSahaj>();
                List<DGVGSTSahaj> list_4D = new List<DGVGSTSahaj>();
                List<DGVGSTSahaj> list_4E = new List<DGVGSTSahaj>();

                // Sub-total (A) is again row 7 and adds rows 3 to 6. Rows 1 and 2 are shown but
                // fall outside that range.
                list_4A = new List<DGVGSTSahaj> {
                    new DGVGSTSahaj { SNO = "1", Description = "Credit on all documents which have been rejected in FORM GST ANX-2 (net of debit /credit notes)", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTSahaj { SNO = "2", Description = "Credit on all documents which have been kept pending in FORM GST ANX-2 (net of debit /credit notes)", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTSahaj { SNO = "3", Description = "Credit on all documents which have been accepted (including deemed accepted) in FORM GST ANX-2 (net of debit/credit notes)", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTSahaj { SNO = "4", Description = "Eligible credit (after 1st July, 2017) not availed prior to introduction of this return but admissible as per Law (transition to new return system)", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTSahaj { SNO = "5", Description = "Inward supplies attracting reverse charge (net of debit /credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTSahaj { SNO = "6", Description = "Upward adjustment in input tax credit due to receipt of credit notes and all other adjustments and reclaims", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTSahaj { SNO = "7", Description = "Sub-total (A) [sum of 3 to 6]", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) }
                };

                // There are four reversal rows, with sub-total (B) in row 5. Both the wording and
                // the order match the Sugam list.
                list_4B = new List<DGVGSTSahaj> {
                    new DGVGSTSahaj { SNO = "1", Description = "Credit on documents which have been accepted in previous returns but rejected in the current tax period (net of debit / credit notes)", InvoiceValue = Convert.ToString(objTbl_4B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4B.TaxableValue), CGST = Convert.ToString(objTbl_4B.CGST), SGST = Convert.ToString(objTbl_4B.SGST), IGST = Convert.ToString(objTbl_4B.IGST), Cess = Convert.ToString(objTbl_4B.Cess) },
                    new DGVGSTSahaj { SNO = "2", Description = "Supplies not eligible for credit [out of net credit available in table 4A above]", InvoiceValue = Convert.ToString(objTbl_4B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4B.TaxableValue), CGST = Convert.ToString(objTbl_4B.CGST), SGST = Convert.ToString(objTbl_4B.SGST), IGST = Convert.ToString(objTbl_4B.IGST), Cess = Convert.ToString(objTbl_4B.Cess) },
                    new DGVGSTSahaj { SNO = "3", Description = "Reversal of input tax credit as per the law (Rule 37, 39, 42 & 43)", InvoiceValue = Convert.ToString(objTbl_4B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4B.TaxableValue), CGST = Convert.ToString(objTbl_4B.CGST), SGST = Convert.ToString(objTbl_4B.SGST), IGST = Convert.ToString(objTbl_4B.IGST), Cess = Convert.ToString(objTbl_4B.Cess) },
                    new DGVGSTSahaj { SNO = "4", Description = "Other reversals including downward adjustment of ITC on account of transition from composition levy to normal levy, if any", InvoiceValue = Convert.ToString(objTbl_4B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4B.TaxableValue), CGST = Convert.ToString(objTbl_4B.CGST), SGST = Convert.ToString(objTbl_4B.SGST), IGST = Convert.ToString(objTbl_4B.IGST), Cess = Convert.ToString(objTbl_4B.Cess) },
                    new DGVGSTSahaj { SNO = "5", Description = "Sub-total (B) [sum of 1 to 4]", InvoiceValue = Convert.ToString(objTbl_4B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4B.TaxableValue), CGST = Convert.ToString(objTbl_4B.CGST), SGST = Convert.ToString(objTbl_4B.SGST), IGST = Convert.ToString(objTbl_4B.IGST), Cess = Convert.ToString(objTbl_4B.Cess) }
                };

                list_4C = new List<DGVGSTSahaj> {
                    new DGVGSTSahaj { SNO = "1", Description = "ITC available (net of reversals) (A- B)", InvoiceValue = Convert.ToString(objTbl_4C.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4C.TaxableValue), CGST = Convert.ToString(objTbl_4C.CGST), SGST = Convert.ToString(objTbl_4C.SGST), IGST = Convert.ToString(objTbl_4C.IGST), Cess = Convert.ToString(objTbl_4C.Cess) }
                };

                // Table 4D has rows for the first and second month and their sub-total. The third
                // month has no row of its own.
                list_4D = new List<DGVGSTSahaj> {
                    new DGVGSTSahaj { SNO = "1", Description = "First month", InvoiceValue = Convert.ToString(objTbl_4D.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4D.TaxableValue), CGST = Convert.ToString(objTbl_4D.CGST), SGST = Convert.ToString(objTbl_4D.SGST), IGST = Convert.ToString(objTbl_4D.IGST), Cess = Convert.ToString(objTbl_4D.Cess) },
                    new DGVGSTSahaj { SNO = "2", Description = "Second month", InvoiceValue = Convert.ToString(objTbl_4D.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4D.TaxableValue), CGST = Convert.ToString(objTbl_4D.CGST), SGST = Convert.ToString(objTbl_4D.SGST), IGST = Convert.ToString(objTbl_4D.IGST), Cess = Convert.ToString(objTbl_4D.Cess) },
                    new DGVGSTSahaj { SNO = "3", Description = "Sub-total (D) [sum of 1& 2]", InvoiceValue = Convert.ToString(objTbl_4D.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4D.TaxableValue), CGST = Convert.ToString(objTbl_4D.CGST), SGST = Convert.ToString(objTbl_4D.SGST), IGST = Convert.ToString(objTbl_4D.IGST), Cess = Convert.ToString(objTbl_4D.Cess) }
                };

                list_4E = new List<DGVGSTSahaj> {
                    new DGVGSTSahaj { SNO = "1", Description = "Net ITC available (C-D)", InvoiceValue = Convert.ToString(objTbl_4E.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4E.TaxableValue), CGST = Convert.ToString(objTbl_4E.CGST), SGST = Convert.ToString(objTbl_4E.SGST), IGST = Convert.ToString(objTbl_4E.IGST), Cess = Convert.ToString(objTbl_4E.Cess) }
                };

                objGSTSahajDataList.lstTbl_4A = list_4A;
                objGSTSahajDataList.lstTbl_4B = list_4B;
                objGSTSahajDataList.lstTbl_4C = list_4C;
                objGSTSahajDataList.lstTbl_4D = list_4D;
                objGSTSahajDataList.lstTbl_4E = list_4E;

                DGVGSTSahaj objTbl_5 = new DGVGSTSahaj();
                List<DGVGSTSahaj> list_5 = new List<DGVGSTSahaj>();

                list_5 = new List<DGVGSTSahaj> {
                    new DGVGSTSahaj { SNO = "1", TypeofTax = "TDS", CGST = Convert.ToString(objTbl_5.CGST), SGST = Convert.ToString(objTbl_5.SGST), IGST = Convert.ToString(objTbl_5.IGST) },
                    new DGVGSTSahaj { SNO = "2", TypeofTax = "TCS", CGST = Convert.ToString(objTbl_5.CGST), SGST = Convert.ToString(objTbl_5.SGST), IGST = Convert.ToString(objTbl_5.IGST) },
                    new DGVGSTSahaj { SNO = "3", TypeofTax = "Total", CGST = Convert.ToString(objTbl_5.CGST), SGST = Convert.ToString(objTbl_5.SGST), IGST = Convert.ToString(objTbl_5.IGST) }
                };

                objGSTSahajDataList.lstTbl_5 = list_5;

                DGVGSTSahaj objTbl_6 = new DGVGSTSahaj();
                List<DGVGSTSahaj> list_6 = new List<DGVGSTSahaj>();

                // Row 3 here reads "late reporting of supplies attracting reverse charge", which
                // is worded differently from the Sugam and normal-form lists. Code that finds rows
                // by their caption text must allow for this wording.
                list_6 = new List<DGVGSTSahaj> {
                    new DGVGSTSahaj { SNO = "1", Description = "Interest and late fee due to late filing of return (including late reporting of liability of previous tax periods, rejection of accepted documents by the recipient) (to be computed by the system)", IntrestCGST = Convert.ToString(objTbl_6.IntrestCGST), IntrestSGST = Convert.ToString(objTbl_6.IntrestSGST), IntrestIGST = Convert.ToString(objTbl_6.IntrestIGST), IntrestCess = Convert.ToString(objTbl_6.IntrestCess), LateFeeCGST = Convert.ToString(objTbl_6.LateFeeCGST), LateFeeSGST = Convert.ToString(objTbl_6.LateFeeSGST) },
                    new DGVGSTSahaj { SNO = "2", Description = "Interest on account of reversal of input tax credit (to be calculated by the taxpayer)", IntrestCGST = Convert.ToString(objTbl_6.IntrestCGST), IntrestSGST = Convert.ToString(objTbl_6.IntrestSGST), IntrestIGST = Convert.ToString(objTbl_6.IntrestIGST), IntrestCess = Convert.ToString(objTbl_6.IntrestCess), LateFeeCGST = Convert.ToString(objTbl_6.LateFeeCGST), LateFeeSGST = Convert.ToString(objTbl_6.LateFeeSGST) },
                    new DGVGSTSahaj { SNO = "3", Description = "Interest on account of late reporting of supplies attracting reverse charge (to be calculated by the taxpayer)", IntrestCGST = Convert.ToString(objTbl_6.IntrestCGST), IntrestSGST = Convert.ToString(objTbl_6.IntrestSGST), IntrestIGST = Convert.ToString(objTbl_6.IntrestIGST), IntrestCess = Convert.ToString(objTbl_6.IntrestCess), LateFeeCGST = Convert.ToString(objTbl_6.LateFeeCGST), LateFeeSGST = Convert.ToString(objTbl_6.LateFeeSGST) },
                    new DGVGSTSahaj { SNO = "4", Description = "Other interest liability (to be specified) (to be calculated by the taxpayer)", IntrestCGST = Convert.ToString(objTbl_6.IntrestCGST), IntrestSGST = Convert.ToString(objTbl_6.IntrestSGST), IntrestIGST = Convert.ToString(objTbl_6.IntrestIGST), IntrestCess = Convert.ToString(objTbl_6.IntrestCess), LateFeeCGST = Convert.ToString(objTbl_6.LateFeeCGST), LateFeeSGST = Convert.ToString(objTbl_6.LateFeeSGST) },
                    new DGVGSTSahaj { SNO = "5", Description = "Total", IntrestCGST = Convert.ToString(objTbl_6.IntrestCGST), IntrestSGST = Convert.ToString(objTbl_6.IntrestSGST), IntrestIGST = Convert.ToString(objTbl_6.IntrestIGST), IntrestCess = Convert.ToString(objTbl_6.IntrestCess), LateFeeCGST = Convert.ToString(objTbl_6.LateFeeCGST), LateFeeSGST = Convert.ToString(objTbl_6.LateFeeSGST) }
                };

                objGSTSahajDataList.lstTbl_6 = list_6;

                DGVGSTSahaj objTbl_7 = new DGVGSTSahaj();
                List<DGVGSTSahaj> list_7 = new List<DGVGSTSahaj>();

                // Table 7 has one row per head (IGST, CGST, SGST/UTGST and Cess) and then a Total
                // row. Each row carries all thirteen table 7 columns, including the four tax-head
                // columns, even though the row names only one head.
                list_7 = new List<DGVGSTSahaj> {
                    new DGVGSTSahaj { SNO = "1", Description = "IGST", TaxPaybleRC = Convert.ToString(objTbl_7.TaxPaybleRC), TaxPaybleOtherRC = Convert.ToString(objTbl_7.TaxPaybleOtherRC), TaxAlreadyPaidRC = Convert.ToString(objTbl_7.TaxAlreadyPaidRC), TaxAlreadyPaidOtherRC = Convert.ToString(objTbl_7.TaxAlreadyPaidOtherRC), AdjNegtiveRC = Convert.ToString(objTbl_7.AdjNegtiveRC), AdjNegtiveOtherRC = Convert.ToString(objTbl_7.AdjNegtiveOtherRC), CGST = Convert.ToString(objTbl_7.CGST), SGST = Convert.ToString(objTbl_7.SGST), IGST = Convert.ToString(objTbl_7.SGST), Cess = Convert.ToString(objTbl_7.Cess), Tax_Cess = Convert.ToString(objTbl_7.Tax_Cess), Intrest = Convert.ToString(objTbl_7.Intrest), LateFee = Convert.ToString(objTbl_7.LateFee) },
                    new DGVGSTSahaj { SNO = "2", Description = "CGST", TaxPaybleRC = Convert.ToString(objTbl_7.TaxPaybleRC), TaxPaybleOtherRC = Convert.ToString(objTbl_7.TaxPaybleOtherRC), TaxAlreadyPaidRC = Convert.ToString(objTbl_7.TaxAlreadyPaidRC), TaxAlreadyPaidOtherRC = Convert.ToString(objTbl_7.TaxAlreadyPaidOtherRC), AdjNegtiveRC = Convert.ToString(objTbl_7.AdjNegtiveRC), AdjNegtiveOtherRC = Convert.ToString(objTbl_7.AdjNegtiveOtherRC), CGST = Convert.ToString(objTbl_7.CGST), SGST = Convert.ToString(objTbl_7.SGST), IGST = Convert.ToString(objTbl_7.SGST), Cess = Convert.ToString(objTbl_7.Cess), Tax_Cess = Convert.ToString(objTbl_7.Tax_Cess), Intrest = Convert.ToString(objTbl_7.Intrest), LateFee = Convert.ToString(objTbl_7.LateFee) },
                    new DGVGSTSahaj { SNO = "3", Description = "SGST/UTGST", TaxPaybleRC = Convert.ToString(objTbl_7.TaxPaybleRC), TaxPaybleOtherRC = Convert.ToString(objTbl_7.TaxPaybleOtherRC), TaxAlreadyPaidRC = Convert.ToString(objTbl_7.TaxAlreadyPaidRC), TaxAlreadyPaidOtherRC = Convert.ToString(objTbl_7.TaxAlreadyPaidOtherRC), AdjNegtiveRC = Convert.ToString(objTbl_7.AdjNegtiveRC), AdjNegtiveOtherRC = Convert.ToString(objTbl_7.AdjNegtiveOtherRC), CGST = Convert.ToString(objTbl_7.CGST), SGST = Convert.ToString(objTbl_7.SGST), IGST = Convert.ToString(objTbl_7.SGST), Cess = Convert.ToString(objTbl_7.Cess), Tax_Cess = Convert.ToString(objTbl_7.Tax_Cess), Intrest = Convert.ToString(objTbl_7.Intrest), LateFee = Convert.ToString(objTbl_7.LateFee) },
                    new DGVGSTSahaj { SNO = "4", Description = "Cess", TaxPaybleRC = Convert.ToString(objTbl_7.TaxPaybleRC), TaxPaybleOtherRC = Convert.ToString(objTbl_7.TaxPaybleOtherRC), TaxAlreadyPaidRC = Convert.ToString(objTbl_7.TaxAlreadyPaidRC), TaxAlreadyPaidOtherRC = Convert.ToString(objTbl_7.TaxAlreadyPaidOtherRC), AdjNegtiveRC = Convert.ToString(objTbl_7.AdjNegtiveRC), AdjNegtiveOtherRC = Convert.ToString(objTbl_7.AdjNegtiveOtherRC), CGST = Convert.ToString(objTbl_7.CGST), SGST = Convert.ToString(objTbl_7.SGST), IGST = Convert.ToString(objTbl_7.SGST), Cess = Convert.ToString(objTbl_7.Cess), Tax_Cess = Convert.ToString(objTbl_7.Tax_Cess), Intrest = Convert.ToString(objTbl_7.Intrest), LateFee = Convert.ToString(objTbl_7.LateFee) },
                    new DGVGSTSahaj { SNO = "5", Description = "Total", TaxPaybleRC = Convert.ToString(objTbl_7.TaxPaybleRC), TaxPaybleOtherRC = Convert.ToString(objTbl_7.TaxPaybleOtherRC), TaxAlreadyPaidRC = Convert.ToString(objTbl_7.TaxAlreadyPaidRC), TaxAlreadyPaidOtherRC = Convert.ToString(objTbl_7.TaxAlreadyPaidOtherRC), AdjNegtiveRC = Convert.ToString(objTbl_7.AdjNegtiveRC), AdjNegtiveOtherRC = Convert.ToString(objTbl_7.AdjNegtiveOtherRC), CGST = Convert.ToString(objTbl_7.CGST), SGST = Convert.ToString(objTbl_7.SGST), IGST = Convert.ToString(objTbl_7.SGST), Cess = Convert.ToString(objTbl_7.Cess), Tax_Cess = Convert.ToString(objTbl_7.Tax_Cess), Intrest = Convert.ToString(objTbl_7.Intrest), LateFee = Convert.ToString(objTbl_7.LateFee) }
                };

                objGSTSahajDataList.lstTbl_7 = list_7;

                DGVGSTSahaj objTbl_8 = new DGVGSTSahaj();
                List<DGVGSTSahaj> list_8 = new List<DGVGSTSahaj>();

                // The five rows of table 8 follow the same head order as table 7. Index 0 to 4 of
                // the two lists therefore refer to the same heads.
                list_8 = new List<DGVGSTSahaj> {
                    new DGVGSTSahaj { SNO = "1", Description = "IGST", Tax = Convert.ToString(objTbl_8.Tax), Intrest = Convert.ToString(objTbl_8.Intrest), Penalty = Convert.ToString(objTbl_8.Penalty), Fee = Convert.ToString(objTbl_8.Fee), Other = Convert.ToString(objTbl_8.Other), Total = Convert.ToString(objTbl_8.Total) },
                    new DGVGSTSahaj { SNO = "2", Description = "CGST", Tax = Convert.ToString(objTbl_8.Tax), Intrest = Convert.ToString(objTbl_8.Intrest), Penalty = Convert.ToString(objTbl_8.Penalty), Fee = Convert.ToString(objTbl_8.Fee), Other = Convert.ToString(objTbl_8.Other), Total = Convert.ToString(objTbl_8.Total) },
                    new DGVGSTSahaj { SNO = "3", Description = "SGST/UTGST", Tax = Convert.ToString(objTbl_8.Tax), Intrest = Convert.ToString(objTbl_8.Intrest), Penalty = Convert.ToString(objTbl_8.Penalty), Fee = Convert.ToString(objTbl_8.Fee), Other = Convert.ToString(objTbl_8.Other), Total = Convert.ToString(objTbl_8.Total) },
                    new DGVGSTSahaj { SNO = "4", Description = "Cess", Tax = Convert.ToString(objTbl_8.Tax), Intrest = Convert.ToString(objTbl_8.Intrest), Penalty = Convert.ToString(objTbl_8.Penalty), Fee = Convert.ToString(objTbl_8.Fee), Other = Convert.ToString(objTbl_8.Other), Total = Convert.ToString(objTbl_8.Total) },
                    new DGVGSTSahaj { SNO = "5", Description = "Total", Tax = Convert.ToString(objTbl_8.Tax), Intrest = Convert.ToString(objTbl_8.Intrest), Penalty = Convert.ToString(objTbl_8.Penalty), Fee = Convert.ToString(objTbl_8.Fee), Other = Convert.ToString(objTbl_8.Other), Total = Convert.ToString(objTbl_8.Total) }
                };

                objGSTSahajDataList.lstTbl_8 = list_8;
            }
            catch (Exception ex)
            {
                // This log line names SugamW and LoadSahajData and goes to the same "NorvaRaBL"
                // target as LoadSugamData.
                FConvert.LogFile("NorvaRaBL", (System.DateTime.Now.ToString() + " SugamW LoadSahajData : " + ex.Message));
                // As in LoadSugamData, the container returned here leaves all thirteen Sahaj lists
                // null.
                return new GSTSahajDataList();
            }

            // This return is reached only after all thirteen lists have been attached, with every
            // amount cell still null.
            return objGSTSahajDataList;
        }

        /// <summary>
        /// Builds the full normal-form layout. It has an extra table, 3E, for the grand total
        /// across A to D, which is why the result type has lstTbl_3E.
        /// </summary>
        public GSTNormalFormDataList LoadNormalFormDataOld()
        {
            // This container has fourteen list properties, one more than the simplified
            // containers. The success path fills all of them, including 3E.
            GSTNormalFormDataList objGSTNormalFormDataList = new GSTNormalFormDataList();

            try
            {
                // The five blank source rows for tables 3A to 3E are created up front. Each is a
                // new object with no properties set, so every copied amount cell is null.
                DGVGSTNormalForm objTbl_3A = new DGVGSTNormalForm();
                DGVGSTNormalForm objTbl_3B = new DGVGSTNormalForm();
                DGVGSTNormalForm objTbl_3C = new DGVGSTNormalForm();
                DGVGSTNormalForm objTbl_3D = new DGVGSTNormalForm();
                DGVGSTNormalForm objTbl_3E = new DGVGSTNormalForm();

                List<DGVGSTNormalForm> list_3A = new List<DGVGSTNormalForm>();
                List<DGVGSTNormalForm> list_3B = new List<DGVGSTNormalForm>();
                List<DGVGSTNormalForm> list_3C = new List<DGVGSTNormalForm>();
                List<DGVGSTNormalForm> list_3D = new List<DGVGSTNormalForm>();
                List<DGVGSTNormalForm> list_3E = new List<DGVGSTNormalForm>();

                // Table 3A lists the outward supply categories, and row 9 is the sum of rows 1 to
                // 8.
                list_3A = new List<DGVGSTNormalForm> {
                    new DGVGSTNormalForm { SNO = "1", TypeofSupply = "Taxable supplies made to consumers and unregistered persons (B2C) [table 3A of FORM GST ANX-1]", InvoiceValue = Convert.ToString(objTbl_3A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3A.TaxableValue), CGST = Convert.ToString(objTbl_3A.CGST), SGST = Convert.ToString(objTbl_3A.SGST), IGST = Convert.ToString(objTbl_3A.IGST), Cess = Convert.ToString(objTbl_3A.Cess) },
                    new DGVGSTNormalForm { SNO = "2", TypeofSupply = "Taxable supplies made to registered persons(otherthan those attracting reverse charge)(B2B) [table 3B of FORM GST ANX-1]", InvoiceValue = Convert.ToString(objTbl_3A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3A.TaxableValue), CGST = Convert.ToString(objTbl_3A.CGST), SGST = Convert.ToString(objTbl_3A.SGST), IGST = Convert.ToString(objTbl_3A.IGST), Cess = Convert.ToString(objTbl_3A.Cess) },
                    new DGVGSTNormalForm { SNO = "3", TypeofSupply = "Exports with payment of tax [table 3C of FORM GST ANX-1]", InvoiceValue = Convert.ToString(objTbl_3A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3A.TaxableValue), CGST = Convert.ToString(objTbl_3A.CGST), SGST = Convert.ToString(objTbl_3A.SGST), IGST = Convert.ToString(objTbl_3A.IGST), Cess = Convert.ToString(objTbl_3A.Cess) },
                    new DGVGSTNormalForm { SNO = "4", TypeofSupply = "Exports without payment of tax [table 3D of FORM GST ANX-1]", InvoiceValue = Convert.ToString(objTbl_3A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3A.TaxableValue), CGST = Convert.ToString(objTbl_3A.CGST), SGST = Convert.ToString(objTbl_3A.SGST), IGST = Convert.ToString(objTbl_3A.IGST), Cess = Convert.ToString(objTbl_3A.Cess) },
                    new DGVGSTNormalForm { SNO = "5", TypeofSupply = "Supplies to SEZ units/developers with payment of tax [table 3E of FORM GST ANX-1]", InvoiceValue = Convert.ToString(objTbl_3A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3A.TaxableValue), CGST = Convert.ToString(objTbl_3A.CGST), SGST = Convert.ToString(objTbl_3A.SGST), IGST = Convert.ToString(objTbl_3A.IGST), Cess = Convert.ToString(objTbl_3A.Cess) },
                    new DGVGSTNormalForm { SNO = "6", TypeofSupply = "Supplies to SEZ units / developers without payment of tax [table 3F of FORM GST ANX-1]", InvoiceValue = Convert.ToString(objTbl_3A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3A.TaxableValue), CGST = Convert.ToString(objTbl_3A.CGST), SGST = Convert.ToString(objTbl_3A.SGST), IGST = Convert.ToString(objTbl_3A.IGST), Cess = Convert.ToString(objTbl_3A.Cess) },
                    new DGVGSTNormalForm { SNO = "7", TypeofSupply = "Deemed exports [table 3G of FORM GST ANX-1]", InvoiceValue = Convert.ToString(objTbl_3A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3A.TaxableValue), CGST = Convert.ToString(objTbl_3A.CGST), SGST = Convert.ToString(objTbl_3A.SGST), IGST = Convert.ToString(objTbl_3A.IGST), Cess = Convert.ToString(objTbl_3A.Cess) },
                    new DGVGSTNormalForm { SNO = "8", TypeofSupply = "Liabilities relating to the period prior to the introduction of current return filing system and any other liability to be paid", InvoiceValue = Convert.ToString(objTbl_3A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3A.TaxableValue), CGST = Convert.ToString(objTbl_3A.CGST), SGST = Convert.ToString(objTbl_3A.SGST), IGST = Convert.ToString(objTbl_3A.IGST), Cess = Convert.ToString(objTbl_3A.Cess) },
                    new DGVGSTNormalForm { SNO = "9", TypeofSupply = "Sub-total (A) [sum of 1 to 8]", InvoiceValue = Convert.ToString(objTbl_3A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3A.TaxableValue), CGST = Convert.ToString(objTbl_3A.CGST), SGST = Convert.ToString(objTbl_3A.SGST), IGST = Convert.ToString(objTbl_3A.IGST), Cess = Convert.ToString(objTbl_3A.Cess) }
                };

                // Normal-form table 3B adds import of services as row 2. Sub-total (B) therefore
                // moves to row 3 and adds two rows.
                list_3B = new List<DGVGSTNormalForm> {
                    new DGVGSTNormalForm { SNO = "1", TypeofSupply = "Inward supplies attracting reverse charge (net of debit / credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]", InvoiceValue = Convert.ToString(objTbl_3B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3B.TaxableValue), CGST = Convert.ToString(objTbl_3B.CGST), SGST = Convert.ToString(objTbl_3B.SGST), IGST = Convert.ToString(objTbl_3B.IGST), Cess = Convert.ToString(objTbl_3B.Cess) },
                    new DGVGSTNormalForm { SNO = "2", TypeofSupply = "Import of services(net of debit / credit notes and advances paid, if any) [table 3I of FORM GST ANX - 1]", InvoiceValue = Convert.ToString(objTbl_3B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3B.TaxableValue), CGST = Convert.ToString(objTbl_3B.CGST), SGST = Convert.ToString(objTbl_3B.SGST), IGST = Convert.ToString(objTbl_3B.IGST), Cess = Convert.ToString(objTbl_3B.Cess) },
                    new DGVGSTNormalForm { SNO = "3", TypeofSupply = "Sub-total (B) [sum of 1 & 2]", InvoiceValue = Convert.ToString(objTbl_3B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3B.TaxableValue), CGST = Convert.ToString(objTbl_3B.CGST), SGST = Convert.ToString(objTbl_3B.SGST), IGST = Convert.ToString(objTbl_3B.IGST), Cess = Convert.ToString(objTbl_3B.Cess) }
                };

                // Table 3C keeps the six-row shape and the signed "[1-2+3-4-5]" sub-total of the
                // Sugam layout. Its debit and credit note captions here exclude documents that
                // attract reverse charge.
                list_3C = new List<DGVGSTNormalForm> {
                    new DGVGSTNormalForm { SNO = "1", TypeofSupply = "Debit notes issued (FORM GST ANX-1)(Other than those attracting reverse charge)", InvoiceValue = Convert.ToString(objTbl_3C.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3C.TaxableValue), CGST = Convert.ToString(objTbl_3C.CGST), SGST = Convert.ToString(objTbl_3C.SGST), IGST = Convert.ToString(objTbl_3C.IGST), Cess = Convert.ToString(objTbl_3C.Cess) },
                    new DGVGSTNormalForm { SNO = "2", TypeofSupply = "Credit notes issued (FORM GST ANX-1)(Other than those attracting reverse charge)", InvoiceValue = Convert.ToString(objTbl_3C.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3C.TaxableValue), CGST = Convert.ToString(objTbl_3C.CGST), SGST = Convert.ToString(objTbl_3C.SGST), IGST = Convert.ToString(objTbl_3C.IGST), Cess = Convert.ToString(objTbl_3C.Cess) },
                    new DGVGSTNormalForm { SNO = "3", TypeofSupply = "Advances received (net of refund vouchers and including adjustments on account of wrong reporting of advances earlier)", InvoiceValue = Convert.ToString(objTbl_3C.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3C.TaxableValue), CGST = Convert.ToString(objTbl_3C.CGST), SGST = Convert.ToString(objTbl_3C.SGST), IGST = Convert.ToString(objTbl_3C.IGST), Cess = Convert.ToString(objTbl_3C.Cess) },
                    new DGVGSTNormalForm { SNO = "4", TypeofSupply = "Advances adjusted", InvoiceValue = Convert.ToString(objTbl_3C.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3C.TaxableValue), CGST = Convert.ToString(objTbl_3C.CGST), SGST = Convert.ToString(objTbl_3C.SGST), IGST = Convert.ToString(objTbl_3C.IGST), Cess = Convert.ToString(objTbl_3C.Cess) },
                    new DGVGSTNormalForm { SNO = "5", TypeofSupply = "Reduction in output tax liability on account of transition from composition levy to normal levy, if any or any other reduction in liability", InvoiceValue = Convert.ToString(objTbl_3C.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3C.TaxableValue), CGST = Convert.ToString(objTbl_3C.CGST), SGST = Convert.ToString(objTbl_3C.SGST), IGST = Convert.ToString(objTbl_3C.IGST), Cess = Convert.ToString(objTbl_3C.Cess) },
                    new DGVGSTNormalForm { SNO = "6", TypeofSupply = "Sub-total (C) [1-2+3-4-5]", InvoiceValue = Convert.ToString(objTbl_3C.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3C.TaxableValue), CGST = Convert.ToString(objTbl_3C.CGST), SGST = Convert.ToString(objTbl_3C.SGST), IGST = Convert.ToString(objTbl_3C.IGST), Cess = Convert.ToString(objTbl_3C.Cess) }
                };

                // Table 3D lists exempt, non-GST, reverse-charge outward and SEZ-to-DTA supplies,
                // with sub-total (D) in row 5. In this layout 3D is a sub-total, whereas in the
                // simplified layouts 3D is the grand total.
                list_3D = new List<DGVGSTNormalForm> {
                    new DGVGSTNormalForm { SNO = "1", TypeofSupply = "Exempt and Nil rated supplies", InvoiceValue = Convert.ToString(objTbl_3D.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3D.TaxableValue), CGST = Convert.ToString(objTbl_3D.CGST), SGST = Convert.ToString(objTbl_3D.SGST), IGST = Convert.ToString(objTbl_3D.IGST), Cess = Convert.ToString(objTbl_3D.Cess) },
                    new DGVGSTNormalForm { SNO = "2", TypeofSupply = "Non-GST supplies (including No Supply / Schedule III supplies)", InvoiceValue = Convert.ToString(objTbl_3D.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3D.TaxableValue), CGST = Convert.ToString(objTbl_3D.CGST), SGST = Convert.ToString(objTbl_3D.SGST), IGST = Convert.ToString(objTbl_3D.IGST), Cess = Convert.ToString(objTbl_3D.Cess) },
                    new DGVGSTNormalForm { SNO = "3", TypeofSupply = "Outward supplies attracting reverse charge (net of debit/ credit notes)", InvoiceValue = Convert.ToString(objTbl_3D.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3D.TaxableValue), CGST = Convert.ToString(objTbl_3D.CGST), SGST = Convert.ToString(objTbl_3D.SGST), IGST = Convert.ToString(objTbl_3D.IGST), Cess = Convert.ToString(objTbl_3D.Cess) },
                    new DGVGSTNormalForm { SNO = "4", TypeofSupply = "Supply of goods by a SEZ unit / developer to DTA on a Bill of Entry", InvoiceValue = Convert.ToString(objTbl_3D.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3D.TaxableValue), CGST = Convert.ToString(objTbl_3D.CGST), SGST = Convert.ToString(objTbl_3D.SGST), IGST = Convert.ToString(objTbl_3D.IGST), Cess = Convert.ToString(objTbl_3D.Cess) },
                    new DGVGSTNormalForm { SNO = "5", TypeofSupply = "Sub-total (D) [sum of 1 to 4]", InvoiceValue = Convert.ToString(objTbl_3D.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3D.TaxableValue), CGST = Convert.ToString(objTbl_3D.CGST), SGST = Convert.ToString(objTbl_3D.SGST), IGST = Convert.ToString(objTbl_3D.IGST), Cess = Convert.ToString(objTbl_3D.Cess) }
                };

                // Table 3E is the grand total of this form as a single row. Its terms come from
                // row 9 of 3A, row 3 of 3B, row 6 of 3C and row 5 of 3D.
                list_3E = new List<DGVGSTNormalForm> {
                    new DGVGSTNormalForm { SNO = "1", TypeofSupply = "Total value and tax liability [A + B + C+ D]", InvoiceValue = Convert.ToString(objTbl_3E.InvoiceValue), TaxableValue = Convert.ToString(objTbl_3E.TaxableValue), CGST = Convert.ToString(objTbl_3D.CGST), SGST = Convert.ToString(objTbl_3D.SGST), IGST = Convert.ToString(objTbl_3D.IGST), Cess = Convert.ToString(objTbl_3D.Cess)}
                };

                objGSTNormalFormDataList.lstTbl_3A = list_3A;
                objGSTNormalFormDataList.lstTbl_3B = list_3B;
                objGSTNormalFormDataList.lstTbl_3C = list_3C;
                objGSTNormalFormDataList.lstTbl_3D = list_3D;
                objGSTNormalFormDataList.lstTbl_3E = list_3E;

                // Like the 3-series, the blank rows for tables 4A to 4E are created together, and
                // each one is read only by its own table's rows.
                DGVGSTNormalForm objTbl_4A = new DGVGSTNormalForm();
                DGVGSTNormalForm objTbl_4B = new DGVGSTNormalForm();
                DGVGSTNormalForm objTbl_4C = new DGVGSTNormalForm();
                DGVGSTNormalForm objTbl_4D = new DGVGSTNormalForm();
                DGVGSTNormalForm objTbl_4E = new DGVGSTNormalForm();

                List<DGVGSTNormalForm> list_4A = new List<DGVGSTNormalForm>();
                List<DGVGSTNormalForm> list_4B = new List<DGVGSTNormalForm>();
                List<DGVGSTNormalForm> list_4C = new List<DGVGSTNormalForm>();
                List<DGVGSTNormalForm> list_4D = new List<DGVGSTNormalForm>();
                List<DGVGSTNormalForm> list_4E = new List<DGVGSTNormalForm>();

                // The sub-total in row 12 adds rows 3 to 11. Rows 1 and 2, the rejected and
                // pending credit, are shown but excluded, as in the simplified forms.
                list_4A = new List<DGVGSTNormalForm> {
                    new DGVGSTNormalForm { SNO = "1", Description = "Credit on all documents which have been rejected in FORM GST ANX-2 (net of debit /credit notes)", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTNormalForm { SNO = "2", Description = "Credit on all documents which have been kept pending in FORM GST ANX-2 (net of debit /credit notes)", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTNormalForm { SNO = "3", Description = "Credit on all documents which have been accepted (including deemed accepted) in FORM GST ANX-2 (net of debit/credit notes)", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTNormalForm { SNO = "4", Description = "Eligible credit (after 1st July, 2017) not availed prior to introduction of this return but admissible as per Law (transition to new return system)", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTNormalForm { SNO = "5", Description = "Inward supplies attracting reverse charge (net of debit /credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTNormalForm { SNO = "6", Description = "Import of services (net of debit /credit notes and advances paid, if any and excluding services received from SEZ units)", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTNormalForm { SNO = "7", Description = "Import of goods [table 3J of FORM GST ANX-1]", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTNormalForm { SNO = "8", Description = "Import of goods from SEZ units / developers[table 3K of FORM GST ANX-1]", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTNormalForm { SNO = "9", Description = "ISD Credit (net of ISD credit notes)[table 5 of FORM GST ANX-2]", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTNormalForm { SNO = "10", Description = "Provisional input tax credit on documents not uploaded by the suppliers[net of ineligible credit]", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTNormalForm { SNO = "11", Description = "Upward adjustment in input tax credit due to receipt of credit notes and all other adjustments and reclaims", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) },
                    new DGVGSTNormalForm { SNO = "12", Description = "Sub-total (A) [sum of 3 to 11]", InvoiceValue = Convert.ToString(objTbl_4A.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4A.TaxableValue), CGST = Convert.ToString(objTbl_4A.CGST), SGST = Convert.ToString(objTbl_4A.SGST), IGST = Convert.ToString(objTbl_4A.IGST), Cess = Convert.ToString(objTbl_4A.Cess) }
                };

                // Row 3 reverses provisional credit that was claimed earlier, which offsets row 10
                // of table 4A from a previous period.
                list_4B = new List<DGVGSTNormalForm> {
                    new DGVGSTNormalForm { SNO = "1", Description = "Credit on documents which have been accepted in previous returns but rejected in the current tax period (net of debit / credit notes)", InvoiceValue = Convert.ToString(objTbl_4B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4B.TaxableValue), CGST = Convert.ToString(objTbl_4B.CGST), SGST = Convert.ToString(objTbl_4B.SGST), IGST = Convert.ToString(objTbl_4B.IGST), Cess = Convert.ToString(objTbl_4B.Cess) },
                    new DGVGSTNormalForm { SNO = "2", Description = "Supplies not eligible for credit [out of net credit available in table 4A above]", InvoiceValue = Convert.ToString(objTbl_4B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4B.TaxableValue), CGST = Convert.ToString(objTbl_4B.CGST), SGST = Convert.ToString(objTbl_4B.SGST), IGST = Convert.ToString(objTbl_4B.IGST), Cess = Convert.ToString(objTbl_4B.Cess) },
                    new DGVGSTNormalForm { SNO = "3", Description = "Reversal of credit in respect of supplies on which provisional credit has already been claimed in the previous tax periods but documents have been uploaded by the supplier in the current tax period(net of ineligible credit)", InvoiceValue = Convert.ToString(objTbl_4B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4B.TaxableValue), CGST = Convert.ToString(objTbl_4B.CGST), SGST = Convert.ToString(objTbl_4B.SGST), IGST = Convert.ToString(objTbl_4B.IGST), Cess = Convert.ToString(objTbl_4B.Cess) },
                    new DGVGSTNormalForm { SNO = "4", Description = "Reversal of input tax credit as per the law (Rule 37, 39, 42 & 43)", InvoiceValue = Convert.ToString(objTbl_4B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4B.TaxableValue), CGST = Convert.ToString(objTbl_4B.CGST), SGST = Convert.ToString(objTbl_4B.SGST), IGST = Convert.ToString(objTbl_4B.IGST), Cess = Convert.ToString(objTbl_4B.Cess) },
                    new DGVGSTNormalForm { SNO = "5", Description = "Other reversals including downward adjustment of ITC on account of transition from composition levy to normal levy, if any", InvoiceValue = Convert.ToString(objTbl_4B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4B.TaxableValue), CGST = Convert.ToString(objTbl_4B.CGST), SGST = Convert.ToString(objTbl_4B.SGST), IGST = Convert.ToString(objTbl_4B.IGST), Cess = Convert.ToString(objTbl_4B.Cess) },
                    new DGVGSTNormalForm { SNO = "6", Description = "Sub-total (B) [sum of 1 to 5]", InvoiceValue = Convert.ToString(objTbl_4B.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4B.TaxableValue), CGST = Convert.ToString(objTbl_4B.CGST), SGST = Convert.ToString(objTbl_4B.SGST), IGST = Convert.ToString(objTbl_4B.IGST), Cess = Convert.ToString(objTbl_4B.Cess) }
                };

                // ITC available is A - B. With A = 90 from row 12 of 4A and B = 25 from row 6 of
                // 4B, this row reads 65.
                list_4C = new List<DGVGSTNormalForm> {
                    new DGVGSTNormalForm { SNO = "1", Description = "ITC available (net of reversals) (A- B)", InvoiceValue = Convert.ToString(objTbl_4C.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4C.TaxableValue), CGST = Convert.ToString(objTbl_4C.CGST), SGST = Convert.ToString(objTbl_4C.SGST), IGST = Convert.ToString(objTbl_4C.IGST), Cess = Convert.ToString(objTbl_4C.Cess) }
                };

                // Table 4D is the same as in the simplified layouts: first month, second month and
                // sub-total (D).
                list_4D = new List<DGVGSTNormalForm> {
                    new DGVGSTNormalForm { SNO = "1", Description = "First month", InvoiceValue = Convert.ToString(objTbl_4D.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4D.TaxableValue), CGST = Convert.ToString(objTbl_4D.CGST), SGST = Convert.ToString(objTbl_4D.SGST), IGST = Convert.ToString(objTbl_4D.IGST), Cess = Convert.ToString(objTbl_4D.Cess) },
                    new DGVGSTNormalForm { SNO = "2", Description = "Second month", InvoiceValue = Convert.ToString(objTbl_4D.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4D.TaxableValue), CGST = Convert.ToString(objTbl_4D.CGST), SGST = Convert.ToString(objTbl_4D.SGST), IGST = Convert.ToString(objTbl_4D.IGST), Cess = Convert.ToString(objTbl_4D.Cess) },
                    new DGVGSTNormalForm { SNO = "3", Description = "Sub-total (D) [sum of 1& 2]", InvoiceValue = Convert.ToString(objTbl_4D.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4D.TaxableValue), CGST = Convert.ToString(objTbl_4D.CGST), SGST = Convert.ToString(objTbl_4D.SGST), IGST = Convert.ToString(objTbl_4D.IGST), Cess = Convert.ToString(objTbl_4D.Cess) }
                };

                // Table 4E splits the credit available in C by type, and the captions all say "out
                // of C".
                list_4E = new List<DGVGSTNormalForm> {
                    new DGVGSTNormalForm { SNO = "1", Description = "Input tax credit on capital goods (out of C)", InvoiceValue = Convert.ToString(objTbl_4E.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4E.TaxableValue), CGST = Convert.ToString(objTbl_4E.CGST), SGST = Convert.ToString(objTbl_4E.SGST), IGST = Convert.ToString(objTbl_4E.IGST), Cess = Convert.ToString(objTbl_4E.Cess) },
                    new DGVGSTNormalForm { SNO = "2", Description = "Input tax credit on services (out of C)", InvoiceValue = Convert.ToString(objTbl_4E.InvoiceValue), TaxableValue = Convert.ToString(objTbl_4E.TaxableValue), CGST = Convert.ToString(objTbl_4E.CGST), SGST = Convert.ToString(objTbl_4E.SGST), IGST = Convert.ToString(objTbl_4E.IGST), Cess = Convert.ToString(objTbl_4E.Cess) }
                };                

                // Unlike the simplified layouts, this form has no "Net ITC available (C-D)" row.
                // Table 4E instead holds two breakdown rows, one for capital goods and one for
                // services.
                objGSTNormalFormDataList.lstTbl_4A = list_4A;
                objGSTNormalFormDataList.lstTbl_4B = list_4B;
                objGSTNormalFormDataList.lstTbl_4C = list_4C;
                objGSTNormalFormDataList.lstTbl_4D = list_4D;
                objGSTNormalFormDataList.lstTbl_4E = list_4E;

                DGVGSTNormalForm objTbl_5 = new DGVGSTNormalForm();
                List<DGVGSTNormalForm> list_5 = new List<DGVGSTNormalForm>();

                list_5 = new List<DGVGSTNormalForm> {
                    new DGVGSTNormalForm { SNO = "1", TypeofTax = "TDS", CGST = Convert.ToString(objTbl_5.CGST), SGST = Convert.ToString(objTbl_5.SGST), IGST = Convert.ToString(objTbl_5.IGST) },
                    new DGVGSTNormalForm { SNO = "2", TypeofTax = "TCS", CGST = Convert.ToString(objTbl_5.CGST), SGST = Convert.ToString(objTbl_5.SGST), IGST = Convert.ToString(objTbl_5.IGST) },
                    new DGVGSTNormalForm { SNO = "3", TypeofTax = "Total", CGST = Convert.ToString(objTbl_5.CGST), SGST = Convert.ToString(objTbl_5.SGST), IGST = Convert.ToString(objTbl_5.IGST) }
                };

                objGSTNormalFormDataList.lstTbl_5 = list_5;

                DGVGSTNormalForm objTbl_6 = new DGVGSTNormalForm();
                List<DGVGSTNormalForm> list_6 = new List<DGVGSTNormalForm>();

                // The table 6 rows here match the Sugam captions word for word, including the
                // "reverse charge supplies" wording of row 3.
                list_6 = new List<DGVGSTNormalForm> {
                    new DGVGSTNormalForm { SNO = "1", Description = "Interest and late fee due to late filing of return (including late reporting of liability of previous tax periods, rejection of accepted documents by the recipient) (to be computed by the system)", IntrestCGST = Convert.ToString(objTbl_6.IntrestCGST), IntrestSGST = Convert.ToString(objTbl_6.IntrestSGST), IntrestIGST = Convert.ToString(objTbl_6.IntrestIGST), IntrestCess = Convert.ToString(objTbl_6.IntrestCess), LateFeeCGST = Convert.ToString(objTbl_6.LateFeeCGST), LateFeeSGST = Convert.ToString(objTbl_6.LateFeeSGST) },
                    new DGVGSTNormalForm { SNO = "2", Description = "Interest on account of reversal of input tax credit (to be calculated by the taxpayer)", IntrestCGST = Convert.ToString(objTbl_6.IntrestCGST), IntrestSGST = Convert.ToString(objTbl_6.IntrestSGST), IntrestIGST = Convert.ToString(objTbl_6.IntrestIGST), IntrestCess = Convert.ToString(objTbl_6.IntrestCess), LateFeeCGST = Convert.ToString(objTbl_6.LateFeeCGST), LateFeeSGST = Convert.ToString(objTbl_6.LateFeeSGST) },
                    new DGVGSTNormalForm { SNO = "3", Description = "Interest on account of late reporting of reverse charge supplies (to be calculated by the taxpayer)", IntrestCGST = Convert.ToString(objTbl_6.IntrestCGST), IntrestSGST = Convert.ToString(objTbl_6.IntrestSGST), IntrestIGST = Convert.ToString(objTbl_6.IntrestIGST), IntrestCess = Convert.ToString(objTbl_6.IntrestCess), LateFeeCGST = Convert.ToString(objTbl_6.LateFeeCGST), LateFeeSGST = Convert.ToString(objTbl_6.LateFeeSGST) },
                    new DGVGSTNormalForm { SNO = "4", Description = "Other interest liability (to be specified) (to be calculated by the taxpayer)", IntrestCGST = Convert.ToString(objTbl_6.IntrestCGST), IntrestSGST = Convert.ToString(objTbl_6.IntrestSGST), IntrestIGST = Convert.ToString(objTbl_6.IntrestIGST), IntrestCess = Convert.ToString(objTbl_6.IntrestCess), LateFeeCGST = Convert.ToString(objTbl_6.LateFeeCGST), LateFeeSGST = Convert.ToString(objTbl_6.LateFeeSGST) },
                    new DGVGSTNormalForm { SNO = "5", Description = "Total", IntrestCGST = Convert.ToString(objTbl_6.IntrestCGST), IntrestSGST = Convert.ToString(objTbl_6.IntrestSGST), IntrestIGST = Convert.ToString(objTbl_6.IntrestIGST), IntrestCess = Convert.ToString(objTbl_6.IntrestCess), LateFeeCGST = Convert.ToString(objTbl_6.LateFeeCGST), LateFeeSGST = Convert.ToString(objTbl_6.LateFeeSGST) }
                };

                objGSTNormalFormDataList.lstTbl_6 = list_6;

                DGVGSTNormalForm objTbl_7 = new DGVGSTNormalForm();
                List<DGVGSTNormalForm> list_7 = new List<DGVGSTNormalForm>();

                // Table 7 is the same as in the simplified layouts: five rows, each carrying all
                // thirteen payment columns.
                list_7 = new List<DGVGSTNormalForm> {
                    new DGVGSTNormalForm { SNO = "1", Description = "IGST", TaxPaybleRC = Convert.ToString(objTbl_7.TaxPaybleRC), TaxPaybleOtherRC = Convert.ToString(objTbl_7.TaxPaybleOtherRC), TaxAlreadyPaidRC = Convert.ToString(objTbl_7.TaxAlreadyPaidRC), TaxAlreadyPaidOtherRC = Convert.ToString(objTbl_7.TaxAlreadyPaidOtherRC), AdjNegtiveRC = Convert.ToString(objTbl_7.AdjNegtiveRC), AdjNegtiveOtherRC = Convert.ToString(objTbl_7.AdjNegtiveOtherRC), CGST = Convert.ToString(objTbl_7.CGST), SGST = Convert.ToString(objTbl_7.SGST), IGST = Convert.ToString(objTbl_7.SGST), Cess = Convert.ToString(objTbl_7.Cess), Tax_Cess = Convert.ToString(objTbl_7.Tax_Cess), Intrest = Convert.ToString(objTbl_7.Intrest), LateFee = Convert.ToString(objTbl_7.LateFee) },
                    new DGVGSTNormalForm { SNO = "2", Description = "CGST", TaxPaybleRC = Convert.ToString(objTbl_7.TaxPaybleRC), TaxPaybleOtherRC = Convert.ToString(objTbl_7.TaxPaybleOtherRC), TaxAlreadyPaidRC = Convert.ToString(objTbl_7.TaxAlreadyPaidRC), TaxAlreadyPaidOtherRC = Convert.ToString(objTbl_7.TaxAlreadyPaidOtherRC), AdjNegtiveRC = Convert.ToString(objTbl_7.AdjNegtiveRC), AdjNegtiveOtherRC = Convert.ToString(objTbl_7.AdjNegtiveOtherRC), CGST = Convert.ToString(objTbl_7.CGST), SGST = Convert.ToString(objTbl_7.SGST), IGST = Convert.ToString(objTbl_7.SGST), Cess = Convert.ToString(objTbl_7.Cess), Tax_Cess = Convert.ToString(objTbl_7.Tax_Cess), Intrest = Convert.ToString(objTbl_7.Intrest), LateFee = Convert.ToString(objTbl_7.LateFee) },
                    new DGVGSTNormalForm { SNO = "3", Description = "SGST/UTGST", TaxPaybleRC = Convert.ToString(objTbl_7.TaxPaybleRC), TaxPaybleOtherRC = Convert.ToString(objTbl_7.TaxPaybleOtherRC), TaxAlreadyPaidRC = Convert.ToString(objTbl_7.TaxAlreadyPaidRC), TaxAlreadyPaidOtherRC = Convert.ToString(objTbl_7.TaxAlreadyPaidOtherRC), AdjNegtiveRC = Convert.ToString(objTbl_7.AdjNegtiveRC), AdjNegtiveOtherRC = Convert.ToString(objTbl_7.AdjNegtiveOtherRC), CGST = Convert.ToString(objTbl_7.CGST), SGST = Convert.ToString(objTbl_7.SGST), IGST = Convert.ToString(objTbl_7.SGST), Cess = Convert.ToString(objTbl_7.Cess), Tax_Cess = Convert.ToString(objTbl_7.Tax_Cess), Intrest = Convert.ToString(objTbl_7.Intrest), LateFee = Convert.ToString(objTbl_7.LateFee) },
                    new DGVGSTNormalForm { SNO = "4", Description = "Cess", TaxPaybleRC = Convert.ToString(objTbl_7.TaxPaybleRC), TaxPaybleOtherRC = Convert.ToString(objTbl_7.TaxPaybleOtherRC), TaxAlreadyPaidRC = Convert.ToString(objTbl_7.TaxAlreadyPaidRC), TaxAlreadyPaidOtherRC = Convert.ToString(objTbl_7.TaxAlreadyPaidOtherRC), AdjNegtiveRC = Convert.ToString(objTbl_7.AdjNegtiveRC), AdjNegtiveOtherRC = Convert.ToString(objTbl_7.AdjNegtiveOtherRC), CGST = Convert.ToString(objTbl_7.CGST), SGST = Convert.ToString(objTbl_7.SGST), IGST = Convert.ToString(objTbl_7.SGST), Cess = Convert.ToString(objTbl_7.Cess), Tax_Cess = Convert.ToString(objTbl_7.Tax_Cess), Intrest = Convert.ToString(objTbl_7.Intrest), LateFee = Convert.ToString(objTbl_7.LateFee) },
                    new DGVGSTNormalForm { SNO = "5", Description = "Total", TaxPaybleRC = Convert.ToString(objTbl_7.TaxPaybleRC), TaxPaybleOtherRC = Convert.ToString(objTbl_7.TaxPaybleOtherRC), TaxAlreadyPaidRC = Convert.ToString(objTbl_7.TaxAlreadyPaidRC), TaxAlreadyPaidOtherRC = Convert.ToString(objTbl_7.TaxAlreadyPaidOtherRC), AdjNegtiveRC = Convert.ToString(objTbl_7.AdjNegtiveRC), AdjNegtiveOtherRC = Convert.ToString(objTbl_7.AdjNegtiveOtherRC), CGST = Convert.ToString(objTbl_7.CGST), SGST = Convert.ToString(objTbl_7.SGST), IGST = Convert.ToString(objTbl_7.SGST), Cess = Convert.ToString(objTbl_7.Cess), Tax_Cess = Convert.ToString(objTbl_7.Tax_Cess), Intrest = Convert.ToString(objTbl_7.Intrest), LateFee = Convert.ToString(objTbl_7.LateFee) }
                };

                objGSTNormalFormDataList.lstTbl_7 = list_7;

                DGVGSTNormalForm objTbl_8 = new DGVGSTNormalForm();
                List<DGVGSTNormalForm> list_8 = new List<DGVGSTNormalForm>();

                // Table 8 keeps the IGST, CGST, SGST/UTGST, Cess and Total order, so its rows line
                // up by index with table 7.
                list_8 = new List<DGVGSTNormalForm> {
                    new DGVGSTNormalForm { SNO = "1", Description = "IGST", Tax = Convert.ToString(objTbl_8.Tax), Intrest = Convert.ToString(objTbl_8.Intrest), Penalty = Convert.ToString(objTbl_8.Penalty), Fee = Convert.ToString(objTbl_8.Fee), Other = Convert.ToString(objTbl_8.Other), Total = Convert.ToString(objTbl_8.Total) },
                    new DGVGSTNormalForm { SNO = "2", Description = "CGST", Tax = Convert.ToString(objTbl_8.Tax), Intrest = Convert.ToString(objTbl_8.Intrest), Penalty = Convert.ToString(objTbl_8.Penalty), Fee = Convert.ToString(objTbl_8.Fee), Other = Convert.ToString(objTbl_8.Other), Total = Convert.ToString(objTbl_8.Total) },
                    new DGVGSTNormalForm { SNO = "3", Description = "SGST/UTGST", Tax = Convert.ToString(objTbl_8.Tax), Intrest = Convert.ToString(objTbl_8.Intrest), Penalty = Convert.ToString(objTbl_8.Penalty), Fee = Convert.ToString(objTbl_8.Fee), Other = Convert.ToString(objTbl_8.Other), Total = Convert.ToString(objTbl_8.Total) },
                    new DGVGSTNormalForm { SNO = "4", Description = "Cess", Tax = Convert.ToString(objTbl_8.Tax), Intrest = Convert.ToString(objTbl_8.Intrest), Penalty = Convert.ToString(objTbl_8.Penalty), Fee = Convert.ToString(objTbl_8.Fee), Other = Convert.ToString(objTbl_8.Other), Total = Convert.ToString(objTbl_8.Total) },
                    new DGVGSTNormalForm { SNO = "5", Description = "Total", Tax = Convert.ToString(objTbl_8.Tax), Intrest = Convert.ToString(objTbl_8.Intrest), Penalty = Convert.ToString(objTbl_8.Penalty), Fee = Convert.ToString(objTbl_8.Fee), Other = Convert.ToString(objTbl_8.Other), Total = Convert.ToString(objTbl_8.Total) }
                };

                objGSTNormalFormDataList.lstTbl_8 = list_8;
            }
            catch (Exception ex)
            {
                // This logs to the same "NorvaRaBL" target as the other two builders. The method
                // then returns a new fourteen-list container in which every list is null.
                FConvert.LogFile("NorvaRaBL", (System.DateTime.Now.ToString() + " SugamW LoadNormalFormData : " + ex.Message));
                return new GSTNormalFormDataList();
            }

            // This return is reached only when all fourteen tables, 3E included, have been
            // attached.
            return objGSTNormalFormDataList;
        }

        /// <summary>
        /// Holds one list per table of the simplified return. The property names match the table
        /// labels used when the lists are built.
        /// </summary>
        public class GSTSugamDataList
        {
            /// <summary>
            /// Within this class, only LoadSugamData sets these properties. A GSTSugamDataList made
            /// directly, including the one returned after a failure, has every list null.
            /// </summary>
            public List<DGVGSTSugam> lstTbl_3A { get; set; }
            public List<DGVGSTSugam> lstTbl_3B { get; set; }
            public List<DGVGSTSugam> lstTbl_3C { get; set; }
            /// <summary>
            /// In this container lstTbl_3D is the one-row grand total, and there is no 3E list.
            /// </summary>
            public List<DGVGSTSugam> lstTbl_3D { get; set; }
            public List<DGVGSTSugam> lstTbl_4A { get; set; }
            public List<DGVGSTSugam> lstTbl_4B { get; set; }
            public List<DGVGSTSugam> lstTbl_4C { get; set; }
            /// <summary>
            /// lstTbl_4D holds the two month rows followed by sub-total (D).
            /// </summary>
            public List<DGVGSTSugam> lstTbl_4D { get; set; }
            public List<DGVGSTSugam> lstTbl_4E { get; set; }
            public List<DGVGSTSugam> lstTbl_5 { get; set; }
            public List<DGVGSTSugam> lstTbl_6 { get; set; }
            /// <summary>
            /// lstTbl_7 and lstTbl_8 both have five rows in the same head order, ending with Total.
            /// </summary>
            public List<DGVGSTSugam> lstTbl_7 { get; set; }
            public List<DGVGSTSugam> lstTbl_8 { get; set; }
        }
        /// <summary>
        /// Holds the same tables as GSTSugamDataList, but with the row type used for the other
        /// simplified form.
        /// </summary>
        public class GSTSahajDataList
        {
            /// <summary>
            /// Within this class, only LoadSahajData sets these properties. Their row counts differ
            /// from the Sugam container in table 3A, which has three rows, and table 3C, which has
            /// four.
            /// </summary>
            public List<DGVGSTSahaj> lstTbl_3A { get; set; }
            public List<DGVGSTSahaj> lstTbl_3B { get; set; }
            public List<DGVGSTSahaj> lstTbl_3C { get; set; }
            public List<DGVGSTSahaj> lstTbl_3D { get; set; }
            /// <summary>
            /// lstTbl_4A to lstTbl_4E follow the same A, B, A - B, D and C - D chain as in the
            /// Sugam container.
            /// </summary>
            public List<DGVGSTSahaj> lstTbl_4A { get; set; }
            public List<DGVGSTSahaj> lstTbl_4B { get; set; }
            public List<DGVGSTSahaj> lstTbl_4C { get; set; }
            public List<DGVGSTSahaj> lstTbl_4D { get; set; }
            /// <summary>
            /// lstTbl_4E holds the single Net ITC row.
            /// </summary>
            public List<DGVGSTSahaj> lstTbl_4E { get; set; }
            public List<DGVGSTSahaj> lstTbl_5 { get; set; }
            public List<DGVGSTSahaj> lstTbl_6 { get; set; }
            public List<DGVGSTSahaj> lstTbl_7 { get; set; }
            public List<DGVGSTSahaj> lstTbl_8 { get; set; }
        }

        /// <summary>
        /// Holds the normal form's tables, which include the extra grand-total table, 3E.
        /// </summary>
        public class GSTNormalFormDataList
        {
            /// <summary>
            /// Table 3A here has nine rows and table 4A has twelve, which are the longest lists any
            /// of the three builders produces.
            /// </summary>
            public List<DGVGSTNormalForm> lstTbl_3A { get; set; }
            public List<DGVGSTNormalForm> lstTbl_3B { get; set; }
            public List<DGVGSTNormalForm> lstTbl_3C { get; set; }
            public List<DGVGSTNormalForm> lstTbl_3D { get; set; }
            /// <summary>
            /// lstTbl_3E exists only in this container. Code that walks the three containers in the
            /// same way has to handle it separately.
            /// </summary>
            public List<DGVGSTNormalForm> lstTbl_3E { get; set; }
            public List<DGVGSTNormalForm> lstTbl_4A { get; set; }
            public List<DGVGSTNormalForm> lstTbl_4B { get; set; }
            public List<DGVGSTNormalForm> lstTbl_4C { get; set; }
            public List<DGVGSTNormalForm> lstTbl_4D { get; set; }
            /// <summary>
            /// lstTbl_4E holds the capital-goods and services rows, not a net-credit row.
            /// </summary>
            public List<DGVGSTNormalForm> lstTbl_4E { get; set; }
            /// <summary>
            /// lstTbl_5 to lstTbl_8 have the same shapes as in the simplified containers, with
            /// three, five, five and five rows.
            /// </summary>
            public List<DGVGSTNormalForm> lstTbl_5 { get; set; }
            public List<DGVGSTNormalForm> lstTbl_6 { get; set; }
            public List<DGVGSTNormalForm> lstTbl_7 { get; set; }
            public List<DGVGSTNormalForm> lstTbl_8 { get; set; }
        }

        /// <summary>
        /// Builds the period picker list. Period 1 gives monthly entries labelled "MonthName-Year",
        /// and Period 2 gives the four quarters. Any other Period value returns an empty list. If
        /// an exception is thrown, it is logged and whatever was collected so far is returned, so
        /// callers can get a partial list but never a thrown exception.
        /// </summary>
        public List<IdNamePair> GetMonthFYLst(int Period, int CompId)
        {
            // The list is created before the try so that the catch can return whatever was added
            // before the failure.
            List<IdNamePair> lstMonth = new List<IdNamePair>();
            string strErrorMsg = string.Empty;
            try
            {
                // BL_Registry runs the count query below, and a new instance is created on every
                // call.
                BL_Registry oBL_Registry = new BL_Registry();
                // The year ID is read from GetiYearID.iYearID rather than passed in as a
                // parameter. The result therefore depends on that value as well as on CompId.
                int iYid = GetiYearID.iYearID;
                string sMonthYear = string.Empty;
                string AccountingYY = string.Empty;
                // isPreferencePresent starts false. If the query returns no data set or no rows,
                // it stays false, which turns on the same one-year stop that a single preference
                // row does.
                bool isPreferencePresent = false;
                BLPreferences PreferencesBL = new BLPreferences();
                // isMark becomes true the first time the month counter passes December and stays
                // true for the rest of the loop.
                bool isMark = false;

                // If AccYear and Mon stay at 0, because no preferences were found or the year
                // prefix matched the literal below, GetMonthName(0) throws
                // ArgumentOutOfRangeException on the first pass. The catch then returns an empty
                // list for Period 1.
                int AccYear = 0;
                int Mon = 0;
                // The accounting year comes from the company's stored preferences for the current
                // year ID. If no preferences are returned, AccYear and Mon stay at 0.
                GSTPreferences PreferenceData = PreferencesBL.GetPreferencesDetails(CompId, iYid, ref strErrorMsg);
                // GetPreferencesDetails receives CompId and the year ID. A null result skips this
                // block, which leaves AccountingYY empty and both counters at 0.
                if (PreferenceData != null)
                {
                    // If sAccountingYear is null, the Substring call below throws
                    // NullReferenceException and the catch returns the empty list.
                    AccountingYY = PreferenceData.sAccountingYear;
                    // Only the first four characters are used, so sAccountingYear must start with
                    // a four-digit year. A shorter value makes Substring throw, and the catch
                    // returns an empty list.
                    AccountingYY = AccountingYY.Substring(0, 4);
                    // The comparison is on text. Matching that one literal skips setting AccYear
                    // and Mon. Any other four-character prefix goes to Convert.ToInt32, which
                    // throws FormatException if the prefix is not numeric.
                    if (AccountingYY != "2017")
                    {
                        AccYear = Convert.ToInt32(AccountingYY);
                        // Months start at April, so with an accounting year of 2019 the first
                        // entry is "April-2019".
                        Mon = 4;
                    }
                }
                // The query yields 1 when exactly one preference row exists for this year and 0
                // otherwise, counting both none and duplicates.
                string strSQl = "SELECT case when count(*) = 1 then 1 else 0 end db FROM cGST_Preferences WHERE iYearId =" + iYid.ToString();
                DataSet ds = oBL_Registry.GetData(strSQl, ref strErrorMsg, 0);
                if (ds != null)
                {
                    // A query result of 1 sets isPreferencePresent to false, and 0 sets it to
                    // true. The flag is therefore true when the year has no preference rows or has
                    // more than one.
                    if (ds.Tables[0].Rows.Count > 0)
                        isPreferencePresent = Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0 ? false : true;
                }
                // Example for Period 1: with an accounting year of 2019, one preference row, and
                // today in January 2020, the loop adds April-2019 through January-2020, which is
                // ten entries. It then stops because the last label matches the current month.
                if (Period == 1)
                {
                    // Entries are added until the last label built matches the current month's
                    // name, a dash and the current year.
                    while (CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DateTime.Now.Month) + "-" + DateTime.Now.Year.ToString() != sMonthYear)
                    {
                        // When exactly one preference row exists, the list stops once the months
                        // have wrapped past December and come back round to April. That limits it
                        // to one year, for example April-2019 through March-2020, which is twelve
                        // entries.
                        if (!isPreferencePresent && isMark && Mon==4)
                            break;
                        // A new IdNamePair is created for each month, so every entry in the list
                        // is a distinct object.
                        IdNamePair objIDName = new IdNamePair();
                        // The current culture supplies the month name, so labels change with the
                        // server's or thread's culture.
                        sMonthYear = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(Mon) + "-" + AccYear.ToString();
                        // The ID is the calendar month number from 1 to 12, not a position in the
                        // list, so April has ID 4.
                        objIDName.ID = Mon; objIDName.Name = sMonthYear;                        
                        // The entry is added before the counter moves on. The label that matches
                        // the current month is therefore included in the list, and the loop ends
                        // right after it.
                        lstMonth.Add(objIDName);
                        Mon = Mon + 1;
                        // At the rollover after December, the month resets to January and the year
                        // moves forward. isMark records that the year boundary has been crossed.
                        if (Mon == 13)
                        {
                            Mon = 1;
                            // The year changes only here, at the rollover into January. January to
                            // March therefore carry the following calendar year, so January-2020
                            // comes after December-2019.
                            AccYear = AccYear + 1;
                            isMark = true;
                        }                        
                    }
                }
                // This check is reached even after the Period 1 branch, but a value cannot be both
                // 1 and 2, so at most one branch adds entries. Quarters do not use the preference
                // data, so Period 2 gives the same four entries whatever the accounting year is.
                if (Period == 2)
                {                    
                    // Quarter IDs run from 2 to 5 rather than 1 to 4, and callers that map the ID
                    // back to a quarter depend on these exact numbers.
                    lstMonth.Add(new IdNamePair { ID = 2, Name = "Quarter 1" });
                    lstMonth.Add(new IdNamePair { ID = 3, Name = "Quarter 2" });
                    lstMonth.Add(new IdNamePair { ID = 4, Name = "Quarter 3" });
                    lstMonth.Add(new IdNamePair { ID = 5, Name = "Quarter 4" });
                }
                // On a normal return, the month entries are in calendar order starting from April
                // of the accounting year.
                return lstMonth;
            }
            catch (Exception ex)
            {
                // This method logs to "Almeno8GSTWBL.log", which is a different target from the
                // "NorvaRaBL" name used by the three Load builders. Its failures therefore appear
                // in a separate log.
                FConvert.LogFile("Almeno8GSTWBL.log", (System.DateTime.Now.ToString() + " [SugamW] GetMonthFYLst : " + ex.Message));
                // The message is stored only in a local variable and is not returned to the
                // caller, so the log file is the only record of the failure.
                strErrorMsg = ex.Message;
                // Because lstMonth is returned here, a failure partway through the Period 1 loop
                // still gives back the months added up to that point.
                return lstMonth;
            }
        }
    }
}
