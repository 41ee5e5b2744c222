/*
 * Builds the data behind a set of GST statutory return screens: a list of selectable filing
 * periods, and blank row templates for three return forms. GetMonthFYLst reads the accounting year
 * from a preferences object and the year id from shared static state. It counts preference rows
 * for that year in the company database, then either walks month by month to produce labelled
 * entries or returns four fixed quarters. LoadNormalFormData, LoadSahajData and LoadSugamData each
 * build fixed lists of rows, one list per form table, and assign them to a container object for
 * the caller. The class has no fields, so the methods share no state and can be called in any
 * order. Each method catches every exception, logs it and returns an empty, partial or freshly
 * constructed result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// Groups the period-list builder and the three form-template loaders. It holds no fields, so
    /// each call creates its own helper objects and returns a new result. Concurrent calls
    /// interfere only through whatever the shared year id and the database hold.
    /// </summary>
    public class BLStatuatoryReturns
    {
        #region[GetMonthFYLst]

        /// <summary>
        /// Builds the selectable filing periods. Period 1 gives one entry per month, labelled
        /// "&lt;month name&gt;-&lt;year&gt;" in the current culture; Period 2 gives four fixed
        /// quarters; any other value gives an empty list. Every failure is logged and returns
        /// whatever was collected so far.
        /// </summary>
        public List<IdNamePair> GetMonthFYLst(int iCompId, int Period, GSTPreferences objPref)
        {
            // The list is created before the try block so the catch can return it. The caller gets
            // an empty or partial list rather than null.
            List<IdNamePair> IdNamePair = new List<IdNamePair>();
            // Passed by reference to GetData, which can write into it. The catch block then
            // overwrites it with the exception message. The list is the method's only output, so a
            // caller learns of a failure only through a short or empty list.
            string sErrDesc = string.Empty;
            // The whole body, including preference parsing and the database query, sits in one try
            // block. An exception in any of those steps therefore also leaves the list empty when
            // Period is 2, not only when Period is 1, because the quarters are added only at the
            // end.
            try
            {
                //Registry
                BL_Registry objBL_Registration = new BL_Registry();

                // The year id comes from shared state, not from the parameters. It feeds the
                // preference lookup below.
                var iYearId = GetiYearID.iYearID;

                //Month FY Select
                string iCurrentMonthSelValue = string.Empty;
                // Holds the full preference string first, then only its first four characters.
                // Those four characters are compared with "2017" and, if they differ, parsed as
                // the first listed year.
                string sAccountingYear = string.Empty;

                // Starts false and can be changed only by the count query below. The loop reads it
                // on every pass to decide whether the twelve-month cutoff applies.
                bool IsPreferenceAvailable = false;

                BLPreferences objBlPreference = new BLPreferences();

                // Turns true the first time the month counter wraps from December to January and
                // is never reset within the call. It marks that the listing has crossed into the
                // second calendar year, which is half of the cutoff test at the top of the loop.
                bool IsCalYear = false;

                // The year printed in each label. It starts at the parsed accounting year and
                // rises by one at each December-to-January wrap. When the preferences are missing
                // or the year is "2017", it stays 0.
                int iSAccountingYear = 0;
                // Month number, 1 to 12, of the next entry to be labelled. The value 4 also takes
                // part in the twelve-month cutoff test, so changing the first listed month means
                // changing that test as well.
                int iStartFrom = 0;


                // With no preferences object, the year stays 0 and the start month stays 0. The
                // month loop then passes month 0 to GetMonthName, which accepts only 1 to 13. That
                // throws, and the catch returns an empty list.
                if (objPref != null)
                {
                    // If the preference string is null, the Substring call below throws a
                    // NullReferenceException, and the catch turns that into an empty list.
                    sAccountingYear = objPref.sAccountingYear;
                    // Only the first four characters, the starting year, are used. A shorter
                    // string makes Substring throw, and the catch returns an empty list.
                    sAccountingYear = sAccountingYear.Substring(0, 4);
                    // For the year "2017" the start month and year stay 0, which leads to the same
                    // early exit through the catch as a missing preferences object.
                    if (sAccountingYear != "2017")
                    {
                        // Convert.ToInt32 throws a FormatException if the four characters are not
                        // all digits, for example "ABCD". The catch then returns the empty list
                        // before any month is added.
                        iSAccountingYear = Convert.ToInt32(sAccountingYear);
                        // Month 4 is the first month listed. For example, an accounting year of
                        // "2023-24" starts the list at April-2023.
                        iStartFrom = 4;
                    }
                }

                // Yields 1 only when exactly one preferences row exists for the year; zero rows or
                // duplicate rows both yield 0.
                string sQry = "SELECT case when count(*) = 1 then 1 else 0 end db FROM cGST_Preferences WHERE iYearId =" + iYearId;

                // Receives the one-cell result of the count query, or null.
                DataSet lDataSet;

                // A null DataSet or an empty table leaves the flag false.
                lDataSet = objBL_Registration.GetData(sQry, ref sErrDesc, iCompId);

                if (lDataSet != null)
                {
                    // Only the first cell of the first row is read. A value of 1, meaning exactly
                    // one preferences row, sets the flag false, so the loop stops after twelve
                    // months. A value of 0 sets it true, so the loop runs up to the current month.
                    // For example, a year with no preferences row yields 0, the flag becomes true
                    // and the cutoff is skipped. A DataSet with no tables makes Tables[0] throw,
                    // which lands in the catch.
                    if (lDataSet.Tables[0].Rows.Count > 0)
                        IsPreferenceAvailable = (Convert.ToInt32(lDataSet.Tables[0].Rows[0][0]) > 0) ? false : true;
                }

                //1
                if (Period == 1)
                {
                    // Zero-based position of the entry about to be added. It is copied into the
                    // entry's ID before being incremented at the end of the pass.
                    int iCounter = 0;
                    // Declared outside the loop but assigned a fresh instance on every pass, so
                    // each entry in the list is a distinct object.
                    IdNamePair objIDName;

                    // The loop runs until the label just added equals the current month and year.
                    // Both sides use the current culture's month names, so they compare in the
                    // same language.
                    while (System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(System.DateTime.Now.Month) +
                        "-" + System.DateTime.Now.Year.ToString() != iCurrentMonthSelValue)
                    {
                        // When the flag is false, the listing stops after one full year of months
                        // instead of running up to the current month.
                        if (!IsPreferenceAvailable)
                        {
                            // IsCalYear is set only after the month wraps past December. Together
                            // with month 4, this stops the loop after exactly twelve entries. For
                            // example, starting at April-2023 the list ends at March-2024, and the
                            // break comes before April-2024 is added.
                            if (IsCalYear && iStartFrom == 4)
                            {
                                // Leaves the loop with the entries already added and skips the
                                // while condition. For example, with an April start this is the
                                // only exit when the flag is false, since the current-month label
                                // may never be reached inside that twelve-month window.
                                break;
                            }
                        }

                        // A new instance per pass is required because the list stores references.
                        // Reusing a single object would make every entry show the last label and
                        // ID.
                        objIDName = new IdNamePair();

                        // The label is built before the month is advanced, so each entry shows the
                        // month that was current at the start of this pass.
                        iCurrentMonthSelValue = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iStartFrom) + "-" + iSAccountingYear.ToString();

                        // Ids are consecutive from 0 in list order, so an id is the month's offset
                        // from the first listed month, not a calendar month number.
                        objIDName.ID = iCounter;
                        // The display label is the same string the while condition compares
                        // against. So when the cutoff is off, the loop ends right after the entry
                        // for the current month is added, and that month is the last entry in the
                        // list.
                        objIDName.Name = iCurrentMonthSelValue;

                        // Added before the wrap check below, so the December entry is always in
                        // the list even though the wrap it triggers arms the cutoff for a later
                        // pass.
                        IdNamePair.Add(objIDName);

                        // Advances to the next month. The value 13 exists only briefly and is
                        // folded back to 1 below, before GetMonthName is called with it.
                        iStartFrom += 1;

                        // Wraps December to January and moves to the next calendar year. For
                        // example, 13 becomes 1 and 2023 becomes 2024, so the entry after
                        // December-2023 is January-2024.
                        if (iStartFrom == 13)
                        {
                            // Resetting to 1 keeps the next GetMonthName call within the range of
                            // real months.
                            iStartFrom = 1;
                            // The year rises only at the wrap. For example, April to December
                            // carry 2023 and January to March carry 2024, which matches a
                            // financial year running April to March.
                            iSAccountingYear += 1;
                            // Arms the cutoff. On the first later pass where the month is 4 again,
                            // the check at the top of the loop breaks out before adding that
                            // month.
                            IsCalYear = true;
                        }

                        // Incremented after the wrap, so IDs stay consecutive across the year
                        // boundary. For example, from April-2023, December-2023 gets ID 8 and
                        // January-2024 gets ID 9.
                        iCounter += 1;
                    }
                }
                //2
                if (Period == 2)
                {
                    // Quarter ids start at 2, so they cannot be confused with the zero-based ids
                    // of the monthly list.
                    IdNamePair.Add(new IdNamePair() { ID = 2, Name = "Quarter 1" });
                    // The quarter number and the ID differ by one, so Quarter 2 carries ID 3. A
                    // caller mapping an ID back to a quarter subtracts one.
                    IdNamePair.Add(new IdNamePair() { ID = 3, Name = "Quarter 2" });
                    IdNamePair.Add(new IdNamePair() { ID = 4, Name = "Quarter 3" });
                    // Quarter 4, ID 5, is the last entry. The quarter labels carry no year, and
                    // this branch reads neither the accounting year nor the current date.
                    IdNamePair.Add(new IdNamePair() { ID = 5, Name = "Quarter 4" });
                }

                return IdNamePair;
            }
            catch (Exception ex)
            {
                // The log line joins the current local time, the class name and the method name
                // with the exception message, so the entry can be traced to this method.
                FConvert.LogFile("Almeno8GSTWBL.log", System.DateTime.Now.ToString()+" [BLStatuatoryReturns] GetMonthFYLst : " + ex.Message);
                // Overwrites whatever GetData may have written into the error string with this
                // exception's message.
                sErrDesc = ex.Message;
                // Returns the same list object the try block was filling. Any entries added before
                // the exception stay in it, and none are removed.
                return IdNamePair;
            }


        }
        #endregion

        #region[GetNormalFormData]
        /// <summary>
        /// Builds the empty row templates for the normal return form. Each table is a fixed list of
        /// rows whose descriptions and order mirror the printed form. Amount fields are copied as
        /// strings from fresh, unfilled instances, so every row starts with the type's default
        /// values.
        /// </summary>
        public GSTNormalFormDataList LoadNormalFormData()
        {
            // A failure anywhere discards everything built so far and returns a new, empty
            // container instead.
            GSTNormalFormDataList objNormalFormDataList = new GSTNormalFormDataList();
            try
            {
                //table_3
                var objtbl_3A = new DGVGSTNormalForm();
                // Each table has its own template object. Rows in lstTbl_3B read their amounts
                // from this one, so a change to its defaults changes the starting values of every
                // row built from it.
                var objtbl_3B = new DGVGSTNormalForm();
                // Supplies the default amounts for the debit-note, credit-note, advance and
                // reduction rows of table 3C and its signed sub-total.
                var objtbl_3C = new DGVGSTNormalForm();
                // Supplies the default amounts for the exempt, non-GST, reverse-charge outward and
                // SEZ-to-DTA rows of table 3D.
                var objtbl_3D = new DGVGSTNormalForm();
                // Supplies the default invoice and taxable values for the single grand-total row
                // of table 3E.
                var objtbl_3E = new DGVGSTNormalForm();

                // Rows 1 to 8 are the outward-supply lines. Row 9 is the sub-total whose text
                // gives its formula, the sum of rows 1 to 8. Code that fills or totals these rows
                // matches them by position or SNO.
                var lstTbl_3A = new List<DGVGSTNormalForm>
                {
                    new DGVGSTNormalForm
                    {
                        // SNO is a string, so it compares as text: in an ordinal comparison "12"
                        // comes before "2". This row is the first of the eight lines that the
                        // label on row 9 adds together.
                        SNO = "1",
                        TypeofSupply = "Taxable supplies made to consumers and unregistered persons (B2C) [table 3A of FORM GST ANX-1]",
                        InvoiceValue = Convert.ToString(objtbl_3A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3A.TaxableValue),
                        CGST = Convert.ToString(objtbl_3A.CGST) ,
                        SGST = Convert.ToString(objtbl_3A.SGST),
                        IGST = Convert.ToString(objtbl_3A.IGST),
                        Cess = Convert.ToString(objtbl_3A.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="2",
                        TypeofSupply= "Taxable supplies made to registered persons(otherthan those attracting reverse charge)(B2B) [table 3B of FORM GST ANX-1]",
                        InvoiceValue = Convert.ToString(objtbl_3A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3A.TaxableValue),
                        CGST = Convert.ToString(objtbl_3A.CGST) ,
                        SGST = Convert.ToString(objtbl_3A.SGST),
                        IGST = Convert.ToString(objtbl_3A.IGST),
                        Cess = Convert.ToString(objtbl_3A.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="3",
                        TypeofSupply= "Exports with payment of tax [table 3C of FORM GST ANX-1]",
                        InvoiceValue = Convert.ToString(objtbl_3A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3A.TaxableValue),
                        CGST = Convert.ToString(objtbl_3A.CGST) ,
                        SGST = Convert.ToString(objtbl_3A.SGST),
                        IGST = Convert.ToString(objtbl_3A.IGST),
                        Cess = Convert.ToString(objtbl_3A.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="4",
                        TypeofSupply= "Exports without payment of tax [table 3D of FORM GST ANX-1]",
                        InvoiceValue = Convert.ToString(objtbl_3A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3A.TaxableValue),
                        CGST = Convert.ToString(objtbl_3A.CGST) ,
                        SGST = Convert.ToString(objtbl_3A.SGST),
                        IGST = Convert.ToString(objtbl_3A.IGST),
                        Cess = Convert.ToString(objtbl_3A.Cess)},
                    new DGVGSTNormalForm
                    {
                        SNO = "5",
                        TypeofSupply = "Supplies to SEZ units/developers with payment of tax [table 3E of FORM GST ANX-1]",
                        InvoiceValue = Convert.ToString(objtbl_3A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3A.TaxableValue),
                        CGST = Convert.ToString(objtbl_3A.CGST) ,
                        SGST = Convert.ToString(objtbl_3A.SGST),
                        IGST = Convert.ToString(objtbl_3A.IGST),
                        Cess = Convert.ToString(objtbl_3A.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="6",
                        TypeofSupply= "Supplies to SEZ units / developers without payment of tax [table 3F of FORM GST ANX-1]",
                        InvoiceValue = Convert.ToString(objtbl_3A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3A.TaxableValue),
                        CGST = Convert.ToString(objtbl_3A.CGST) ,
                        SGST = Convert.ToString(objtbl_3A.SGST),
                        IGST = Convert.ToString(objtbl_3A.IGST),
                        Cess = Convert.ToString(objtbl_3A.Cess)},
                    new DGVGSTNormalForm
                    {
                        SNO="7",
                        TypeofSupply= "Deemed exports [table 3G of FORM GST ANX-1]",
                        InvoiceValue = Convert.ToString(objtbl_3A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3A.TaxableValue),
                        CGST = Convert.ToString(objtbl_3A.CGST) ,
                        SGST = Convert.ToString(objtbl_3A.SGST),
                        IGST = Convert.ToString(objtbl_3A.IGST),
                        Cess = Convert.ToString(objtbl_3A.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="8",
                        TypeofSupply= "Liabilities relating to the period prior to the introduction of current return filing system and any other liability to be paid",
                        InvoiceValue = Convert.ToString(objtbl_3A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3A.TaxableValue),
                        CGST = Convert.ToString(objtbl_3A.CGST) ,
                        SGST = Convert.ToString(objtbl_3A.SGST),
                        IGST = Convert.ToString(objtbl_3A.IGST),
                        Cess = Convert.ToString(objtbl_3A.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="9",
                        TypeofSupply= "Sub-total (A) [sum of 1 to 8]",
                        InvoiceValue = Convert.ToString(objtbl_3A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3A.TaxableValue),
                        CGST = Convert.ToString(objtbl_3A.CGST) ,
                        SGST = Convert.ToString(objtbl_3A.SGST),
                        IGST = Convert.ToString(objtbl_3A.IGST),
                        Cess = Convert.ToString(objtbl_3A.Cess)
                    }
                };

                // Reverse-charge inward supplies and import of services, with row 3 as their
                // sub-total.
                var lstTbl_3B = new List<DGVGSTNormalForm>
                {
                    new DGVGSTNormalForm
                    {
                        // The same reverse-charge text reappears as row 5 of table 4A, where it
                        // falls inside the rows that 4A's sub-total adds. The liability here and
                        // the credit there are built from separate template objects.
                        SNO = "1",
                        TypeofSupply = "Inward supplies attracting reverse charge (net of debit / credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]",
                        InvoiceValue = Convert.ToString(objtbl_3B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3B.TaxableValue),
                        CGST = Convert.ToString(objtbl_3B.CGST) ,
                        SGST = Convert.ToString(objtbl_3B.SGST),
                        IGST = Convert.ToString(objtbl_3B.IGST),
                        Cess = Convert.ToString(objtbl_3B.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO = "2",
                        TypeofSupply = "Import of services(net of debit / credit notes and advances paid, if any) [table 3I of FORM GST ANX - 1]",
                        InvoiceValue = Convert.ToString(objtbl_3B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3B.TaxableValue),
                        CGST = Convert.ToString(objtbl_3B.CGST) ,
                        SGST = Convert.ToString(objtbl_3B.SGST),
                        IGST = Convert.ToString(objtbl_3B.IGST),
                        Cess = Convert.ToString(objtbl_3B.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO = "3",
                        TypeofSupply = "Sub-total (B) [sum of 1 & 2]",
                        InvoiceValue = Convert.ToString(objtbl_3B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3B.TaxableValue),
                        CGST = Convert.ToString(objtbl_3B.CGST) ,
                        SGST = Convert.ToString(objtbl_3B.SGST),
                        IGST = Convert.ToString(objtbl_3B.IGST),
                        Cess = Convert.ToString(objtbl_3B.Cess)
                    }
                };

                // The sub-total in row 6 is signed, not a plain sum: debit notes and advances
                // received add, while credit notes, advances adjusted and reductions subtract. For
                // example, 100 - 20 + 50 - 30 - 0 = 100.
                var lstTbl_3C = new List<DGVGSTNormalForm>
                {
                    new DGVGSTNormalForm
                    {
                        // Table 3 rows name their line in TypeofSupply, while table 4 rows use
                        // Description and tables 5 use TypeofTax. A grid column bound to one of
                        // these properties shows the default for rows that set another.
                        SNO = "1",
                        TypeofSupply = "Debit notes issued (FORM GST ANX-1)(Other than those attracting reverse charge)",
                        InvoiceValue = Convert.ToString(objtbl_3C.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3C.TaxableValue),
                        CGST = Convert.ToString(objtbl_3C.CGST) ,
                        SGST = Convert.ToString(objtbl_3C.SGST),
                        IGST = Convert.ToString(objtbl_3C.IGST),
                        Cess = Convert.ToString(objtbl_3C.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO = "2",
                        TypeofSupply = "Credit notes issued (FORM GST ANX-1)(Other than those attracting reverse charge)",
                        InvoiceValue = Convert.ToString(objtbl_3C.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3C.TaxableValue),
                        CGST = Convert.ToString(objtbl_3C.CGST) ,
                        SGST = Convert.ToString(objtbl_3C.SGST),
                        IGST = Convert.ToString(objtbl_3C.IGST),
                        Cess = Convert.ToString(objtbl_3C.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="3",
                        TypeofSupply= "Advances received (net of refund vouchers and including adjustments on account of wrong reporting of advances earlier)",
                        InvoiceValue = Convert.ToString(objtbl_3C.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3C.TaxableValue),
                        CGST = Convert.ToString(objtbl_3C.CGST) ,
                        SGST = Convert.ToString(objtbl_3C.SGST),
                        IGST = Convert.ToString(objtbl_3C.IGST),
                        Cess = Convert.ToString(objtbl_3C.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="4",
                        TypeofSupply= "Advances adjusted",
                        InvoiceValue = Convert.ToString(objtbl_3C.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3C.TaxableValue),
                        CGST = Convert.ToString(objtbl_3C.CGST) ,
                        SGST = Convert.ToString(objtbl_3C.SGST),
                        IGST = Convert.ToString(objtbl_3C.IGST),
                        Cess = Convert.ToString(objtbl_3C.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="5",
                        TypeofSupply= "Reduction in output tax liability on account of transition from composition levy to normal levy, if any or any other reduction in liability",
                        InvoiceValue = Convert.ToString(objtbl_3C.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3C.TaxableValue),
                        CGST = Convert.ToString(objtbl_3C.CGST) ,
                        SGST = Convert.ToString(objtbl_3C.SGST),
                        IGST = Convert.ToString(objtbl_3C.IGST),
                        Cess = Convert.ToString(objtbl_3C.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO = "6",
                        TypeofSupply = "Sub-total (C) [1-2+3-4-5]",
                        InvoiceValue = Convert.ToString(objtbl_3C.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3C.TaxableValue),
                        CGST = Convert.ToString(objtbl_3C.CGST) ,
                        SGST = Convert.ToString(objtbl_3C.SGST),
                        IGST = Convert.ToString(objtbl_3C.IGST),
                        Cess = Convert.ToString(objtbl_3C.Cess)
                    }
                };

                // The sub-total in row 5 is the sum of rows 1 to 4.
                var lstTbl_3D = new List<DGVGSTNormalForm>
                {
                    new DGVGSTNormalForm
                    {
                        // Like every other row of table 3, it sets all six amount properties. So
                        // each part of table 3, from 3A to 3E, offers the grid the same column
                        // set, even for exempt and non-GST supplies.
                        SNO = "1",
                        TypeofSupply = "Exempt and Nil rated supplies",
                        InvoiceValue = Convert.ToString(objtbl_3D.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3D.TaxableValue),
                        CGST = Convert.ToString(objtbl_3D.CGST) ,
                        SGST = Convert.ToString(objtbl_3D.SGST),
                        IGST = Convert.ToString(objtbl_3D.IGST),
                        Cess = Convert.ToString(objtbl_3D.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO = "2",
                        TypeofSupply = "Non-GST supplies (including No Supply / Schedule III supplies)",
                        InvoiceValue = Convert.ToString(objtbl_3D.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3D.TaxableValue),
                        CGST = Convert.ToString(objtbl_3D.CGST) ,
                        SGST = Convert.ToString(objtbl_3D.SGST),
                        IGST = Convert.ToString(objtbl_3D.IGST),
                        Cess = Convert.ToString(objtbl_3D.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO= "3",
                        TypeofSupply= "Outward supplies attracting reverse charge (net of debit/ credit notes)",
                        InvoiceValue = Convert.ToString(objtbl_3D.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3D.TaxableValue),
                        CGST = Convert.ToString(objtbl_3D.CGST) ,
                        SGST = Convert.ToString(objtbl_3D.SGST),
                        IGST = Convert.ToString(objtbl_3D.IGST),
                        Cess = Convert.ToString(objtbl_3D.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="4",
                        TypeofSupply= "Supply of goods by a SEZ unit / developer to DTA on a Bill of Entry",
                        InvoiceValue = Convert.ToString(objtbl_3D.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3D.TaxableValue),
                        CGST = Convert.ToString(objtbl_3D.CGST) ,
                        SGST = Convert.ToString(objtbl_3D.SGST),
                        IGST = Convert.ToString(objtbl_3D.IGST),
                        Cess = Convert.ToString(objtbl_3D.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="5",
                        TypeofSupply= "Sub-total (D) [sum of 1 to 4]",
                        InvoiceValue = Convert.ToString(objtbl_3D.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3D.TaxableValue),
                        CGST = Convert.ToString(objtbl_3D.CGST) ,
                        SGST = Convert.ToString(objtbl_3D.SGST),
                        IGST = Convert.ToString(objtbl_3D.IGST),
                        Cess = Convert.ToString(objtbl_3D.Cess)
                    }
                };

                // This single row is the grand total of sub-totals A to D.
                var lstTbl_3E = new List<DGVGSTNormalForm>
                {
                    new DGVGSTNormalForm
                    {
                        // Its label adds the four sub-totals. By position these are row 9 of 3A,
                        // row 3 of 3B, row 6 of 3C and row 5 of 3D, so code that fills this row
                        // reads the last row of each of those lists.
                        SNO="1",
                        TypeofSupply= "Total value and tax liability [A + B + C+ D]",
                        InvoiceValue = Convert.ToString(objtbl_3E.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3E.TaxableValue),
                        CGST = Convert.ToString(objtbl_3D.CGST) ,
                        SGST = Convert.ToString(objtbl_3D.SGST),
                        IGST = Convert.ToString(objtbl_3D.IGST),
                        Cess = Convert.ToString(objtbl_3D.Cess)
                    }
                };

                #region[table_3 IvoiceData]

                // The container receives the list references themselves. A later edit to a row
                // through a grid bound to the container changes the same object held in this list.
                objNormalFormDataList.lstTbl_3A = lstTbl_3A;
                objNormalFormDataList.lstTbl_3B = lstTbl_3B;
                objNormalFormDataList.lstTbl_3C = lstTbl_3C;
                objNormalFormDataList.lstTbl_3D = lstTbl_3D;
                objNormalFormDataList.lstTbl_3E = lstTbl_3E;

                #endregion

                //table_4
                var objtbl_4A = new DGVGSTNormalForm();
                // Supplies the default amounts for the five reversal rows of table 4B and their
                // sub-total.
                var objtbl_4B = new DGVGSTNormalForm();
                // Supplies the default amounts for the single net-credit row of table 4C.
                var objtbl_4C = new DGVGSTNormalForm();
                // Supplies the default amounts for the two month rows of table 4D and their
                // sub-total.
                var objtbl_4D = new DGVGSTNormalForm();
                // Supplies the default amounts for the capital-goods and services rows of table
                // 4E.
                var objtbl_4E = new DGVGSTNormalForm();

                // The sub-total in row 12 adds rows 3 to 11 only. Rejected documents (row 1) and
                // pending documents (row 2) are listed but excluded from it.
                var lstTbl_4A = new List<DGVGSTNormalForm>
                {
                    new DGVGSTNormalForm
                    {
                        // Rows 1 and 2 sit above the sub-total but outside the range its label
                        // adds, so a total over the whole list would overstate sub-total A by both
                        // of them. For example, with 10 rejected, 20 pending and 100 across rows 3
                        // to 11, row 12 should read 100, not 130.
                        SNO="1",
                        Description= "Credit on all documents which have been rejected in FORM GST ANX-2 (net of debit /credit notes)",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST) ,
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="2",
                        Description= "Credit on all documents which have been kept pending in FORM GST ANX-2 (net of debit /credit notes)",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST) ,
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="3",
                        Description= "Credit on all documents which have been accepted (including deemed accepted) in FORM GST ANX-2 (net of debit/credit notes)",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST) ,
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="4",
                        Description= "Eligible credit (after 1st July, 2017) not availed prior to introduction of this return but admissible as per Law (transition to new return system)",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST) ,
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO = "5",
                        Description = "Inward supplies attracting reverse charge (net of debit /credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST) ,
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO = "6",
                        Description = "Import of services (net of debit /credit notes and advances paid, if any and excluding services received from SEZ units)",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST) ,
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO = "7",
                        Description = "Import of goods [table 3J of FORM GST ANX-1]",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST) ,
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO = "8",
                        Description = "Import of goods from SEZ units / developers[table 3K of FORM GST ANX-1]",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST) ,
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="9",
                        Description= "ISD Credit (net of ISD credit notes)[table 5 of FORM GST ANX-2]",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST) ,
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="10",
                        Description= "Provisional input tax credit on documents not uploaded by the suppliers[net of ineligible credit]",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST) ,
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="11",
                        Description= "Upward adjustment in input tax credit due to receipt of credit notes and all other adjustments and reclaims",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST) ,
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="12",
                        Description= "Sub-total (A) [sum of 3 to 11]",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST) ,
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    }
                };

                // Reversals. Row 6 sums rows 1 to 5 and is subtracted from table 4A in table 4C.
                var lstTbl_4B = new List<DGVGSTNormalForm>
                {
                    new DGVGSTNormalForm
                    {
                        // Every data row from 1 to 5 counts toward sub-total B in row 6. Table 4A,
                        // by contrast, leaves out its first two rows.
                        SNO="1",
                        Description= "Credit on documents which have been accepted in previous returns but rejected in the current tax period (net of debit / credit notes)",
                        InvoiceValue = Convert.ToString(objtbl_4B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4B.TaxableValue),
                        CGST = Convert.ToString(objtbl_4B.CGST) ,
                        SGST = Convert.ToString(objtbl_4B.SGST),
                        IGST = Convert.ToString(objtbl_4B.IGST),
                        Cess = Convert.ToString(objtbl_4B.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="2",
                        Description= "Supplies not eligible for credit [out of net credit available in table 4A above]",
                        InvoiceValue = Convert.ToString(objtbl_4B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4B.TaxableValue),
                        CGST = Convert.ToString(objtbl_4B.CGST) ,
                        SGST = Convert.ToString(objtbl_4B.SGST),
                        IGST = Convert.ToString(objtbl_4B.IGST),
                        Cess = Convert.ToString(objtbl_4B.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="3",
                        Description= "Reversal of credit in respect of supplies on which provisional credit has already been claimed in the previous tax periods but documents have been uploaded by the supplier in the current tax period(net of ineligible credit)",
                        InvoiceValue = Convert.ToString(objtbl_4B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4B.TaxableValue),
                        CGST = Convert.ToString(objtbl_4B.CGST) ,
                        SGST = Convert.ToString(objtbl_4B.SGST),
                        IGST = Convert.ToString(objtbl_4B.IGST),
                        Cess = Convert.ToString(objtbl_4B.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="4",
                        Description= "Reversal of input tax credit as per the law (Rule 37, 39, 42 & 43)",
                        InvoiceValue = Convert.ToString(objtbl_4B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4B.TaxableValue),
                        CGST = Convert.ToString(objtbl_4B.CGST) ,
                        SGST = Convert.ToString(objtbl_4B.SGST),
                        IGST = Convert.ToString(objtbl_4B.IGST),
                        Cess = Convert.ToString(objtbl_4B.Cess)},
                    new DGVGSTNormalForm
                    {
                        SNO="5",
                        Description= "Other reversals including downward adjustment of ITC on account of transition from composition levy to normal levy, if any",
                        InvoiceValue = Convert.ToString(objtbl_4B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4B.TaxableValue),
                        CGST = Convert.ToString(objtbl_4B.CGST) ,
                        SGST = Convert.ToString(objtbl_4B.SGST),
                        IGST = Convert.ToString(objtbl_4B.IGST),
                        Cess = Convert.ToString(objtbl_4B.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="6",
                        Description= "Sub-total (B) [sum of 1 to 5]",
                        InvoiceValue = Convert.ToString(objtbl_4B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4B.TaxableValue),
                        CGST = Convert.ToString(objtbl_4B.CGST) ,
                        SGST = Convert.ToString(objtbl_4B.SGST),
                        IGST = Convert.ToString(objtbl_4B.IGST),
                        Cess = Convert.ToString(objtbl_4B.Cess)
                    }
                };

                // Net credit, computed as 4A minus 4B.
                var lstTbl_4C = new List<DGVGSTNormalForm>
                {
                    new DGVGSTNormalForm
                    {
                        // Its label A minus B means row 12 of 4A less row 6 of 4B. For example,
                        // 900 of credit less 150 of reversals gives 750.
                        SNO="1",
                        Description= "ITC available (net of reversals) (A- B)",
                        InvoiceValue = Convert.ToString(objtbl_4C.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4C.TaxableValue),
                        CGST = Convert.ToString(objtbl_4C.CGST) ,
                        SGST = Convert.ToString(objtbl_4C.SGST),
                        IGST = Convert.ToString(objtbl_4C.IGST),
                        Cess = Convert.ToString(objtbl_4C.Cess)
                    }
                };

                // Two month rows plus a sub-total row, sum of 1 and 2, giving three rows.
                var lstTbl_4D = new List<DGVGSTNormalForm>
                {
                    new DGVGSTNormalForm
                    {
                        // The two month rows are labelled only as first and second. They carry no
                        // month name, so they do not depend on the period chosen through
                        // GetMonthFYLst.
                        SNO="1",
                        Description= "First month",
                        InvoiceValue = Convert.ToString(objtbl_4D.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4D.TaxableValue),
                        CGST = Convert.ToString(objtbl_4D.CGST) ,
                        SGST = Convert.ToString(objtbl_4D.SGST),
                        IGST = Convert.ToString(objtbl_4D.IGST),
                        Cess = Convert.ToString(objtbl_4D.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="2",
                        Description= "Second month",
                        InvoiceValue = Convert.ToString(objtbl_4D.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4D.TaxableValue),
                        CGST = Convert.ToString(objtbl_4D.CGST) ,
                        SGST = Convert.ToString(objtbl_4D.SGST),
                        IGST = Convert.ToString(objtbl_4D.IGST),
                        Cess = Convert.ToString(objtbl_4D.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="3",
                        Description= "Sub-total (D) [sum of 1& 2]",
                        InvoiceValue = Convert.ToString(objtbl_4D.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4D.TaxableValue),
                        CGST = Convert.ToString(objtbl_4D.CGST) ,
                        SGST = Convert.ToString(objtbl_4D.SGST),
                        IGST = Convert.ToString(objtbl_4D.IGST),
                        Cess = Convert.ToString(objtbl_4D.Cess)
                    }
                };

                // Both rows are marked as out of C, the single row of table 4C. This table has no
                // total row of its own, unlike tables 4A, 4B and 4D.
                var lstTbl_4E = new List<DGVGSTNormalForm>
                {
                    new DGVGSTNormalForm
                    {
                        // Positions are fixed by this initializer: capital goods at index 0 and
                        // services at index 1.
                        SNO="1",
                        Description= "Input tax credit on capital goods (out of C)",
                        InvoiceValue = Convert.ToString(objtbl_4E.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4E.TaxableValue),
                        CGST = Convert.ToString(objtbl_4E.CGST) ,
                        SGST = Convert.ToString(objtbl_4E.SGST),
                        IGST = Convert.ToString(objtbl_4E.IGST),
                        Cess = Convert.ToString(objtbl_4E.Cess)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="2",
                        Description= "Input tax credit on services (out of C)",
                        InvoiceValue = Convert.ToString(objtbl_4E.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4E.TaxableValue),
                        CGST = Convert.ToString(objtbl_4E.CGST) ,
                        SGST = Convert.ToString(objtbl_4E.SGST),
                        IGST = Convert.ToString(objtbl_4E.IGST),
                        Cess = Convert.ToString(objtbl_4E.Cess)
                    }
                };

                #region[table_4_DataList]

                objNormalFormDataList.lstTbl_4A = lstTbl_4A;
                objNormalFormDataList.lstTbl_4B = lstTbl_4B;
                objNormalFormDataList.lstTbl_4C = lstTbl_4C;
                objNormalFormDataList.lstTbl_4D = lstTbl_4D;
                objNormalFormDataList.lstTbl_4E = lstTbl_4E;
                #endregion

                //table_5
                var objtbl_5 = new DGVGSTNormalForm();

                // Tax deducted or collected at source. Only the CGST, SGST and IGST columns are
                // set; cess and values are left out.
                var lstTbl_5 = new List<DGVGSTNormalForm>
                {
                    new DGVGSTNormalForm
                    {
                        // The TDS and TCS rows name the tax in TypeofTax. Row 3 is labelled Total,
                        // and no other row in this table is summed into anything.
                        SNO="1",
                        TypeofTax= "TDS",
                        CGST = Convert.ToString(objtbl_5.CGST) ,
                        SGST = Convert.ToString(objtbl_5.SGST),
                        IGST = Convert.ToString(objtbl_5.IGST)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="2",
                        TypeofTax= "TCS",
                        CGST = Convert.ToString(objtbl_5.CGST) ,
                        SGST = Convert.ToString(objtbl_5.SGST),
                        IGST = Convert.ToString(objtbl_5.IGST)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO= "3",
                        TypeofTax = "Total",
                        CGST = Convert.ToString(objtbl_5.CGST) ,
                        SGST = Convert.ToString(objtbl_5.SGST),
                        IGST = Convert.ToString(objtbl_5.IGST)
                    }
                };

                objNormalFormDataList.lstTbl_5 = lstTbl_5;

                //table_6
                var objtbl_6 = new DGVGSTNormalForm();

                // Interest and late-fee rows. Late fee is carried only for CGST and SGST.
                var lstTbl_6 = new List<DGVGSTNormalForm>
                {
                    new DGVGSTNormalForm
                    {
                        // Only this row's label says the figures are computed by the system. Rows
                        // 2 to 4 say the taxpayer calculates them, yet the code builds all five
                        // rows in the same way with the same default amounts.
                        SNO="1",
                        Description= "Interest and late fee due to late filing of return (including late reporting of liability of previous tax periods, rejection of accepted documents by the recipient) (to be computed by the system)",
                        IntrestCGST = Convert.ToString(objtbl_6.IntrestCGST),
                        IntrestSGST = Convert.ToString(objtbl_6.IntrestSGST),
                        IntrestIGST = Convert.ToString(objtbl_6.IntrestIGST),
                        IntrestCess = Convert.ToString(objtbl_6.IntrestCess) ,
                        LateFeeCGST = Convert.ToString(objtbl_6.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(objtbl_6.LateFeeSGST)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="2",
                        Description= "Interest on account of reversal of input tax credit (to be calculated by the taxpayer)",
                        IntrestCGST = Convert.ToString(objtbl_6.IntrestCGST),
                        IntrestSGST = Convert.ToString(objtbl_6.IntrestSGST),
                        IntrestIGST = Convert.ToString(objtbl_6.IntrestIGST),
                        IntrestCess = Convert.ToString(objtbl_6.IntrestCess) ,
                        LateFeeCGST = Convert.ToString(objtbl_6.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(objtbl_6.LateFeeSGST)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="3",
                        Description= "Interest on account of late reporting of reverse charge supplies (to be calculated by the taxpayer)",
                        IntrestCGST = Convert.ToString(objtbl_6.IntrestCGST),
                        IntrestSGST = Convert.ToString(objtbl_6.IntrestSGST),
                        IntrestIGST = Convert.ToString(objtbl_6.IntrestIGST),
                        IntrestCess = Convert.ToString(objtbl_6.IntrestCess) ,
                        LateFeeCGST = Convert.ToString(objtbl_6.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(objtbl_6.LateFeeSGST)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="4",
                        Description= "Other interest liability (to be specified) (to be calculated by the taxpayer)",
                        IntrestCGST = Convert.ToString(objtbl_6.IntrestCGST),
                        IntrestSGST = Convert.ToString(objtbl_6.IntrestSGST),
                        IntrestIGST = Convert.ToString(objtbl_6.IntrestIGST),
                        IntrestCess = Convert.ToString(objtbl_6.IntrestCess) ,
                        LateFeeCGST = Convert.ToString(objtbl_6.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(objtbl_6.LateFeeSGST)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="5",
                        Description= "Total",
                        IntrestCGST = Convert.ToString(objtbl_6.IntrestCGST),
                        IntrestSGST = Convert.ToString(objtbl_6.IntrestSGST),
                        IntrestIGST = Convert.ToString(objtbl_6.IntrestIGST),
                        IntrestCess = Convert.ToString(objtbl_6.IntrestCess) ,
                        LateFeeCGST = Convert.ToString(objtbl_6.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(objtbl_6.LateFeeSGST)
                    }
                };

                objNormalFormDataList.lstTbl_6 = lstTbl_6;

                //table_7
                var objtbl_7 = new DGVGSTNormalForm();
                // Table 7 is an empty list in this form variant. A grid bound to it shows no rows.
                var lstTbl_7 = new List<DGVGSTNormalForm>();

                // After this assignment the property holds a non-null list with no rows. Code that
                // iterates it runs zero times rather than facing a null.
                objNormalFormDataList.lstTbl_7 = lstTbl_7;

                //table_8
                var objtbl_8 = new DGVGSTNormalForm();

                // Payment rows, one per tax head plus a total. Each row spreads tax, interest,
                // penalty, fee and other charges across its columns.
                var lstTbl_8 = new List<DGVGSTNormalForm>
                {
                    new DGVGSTNormalForm
                    {
                        // Here the tax head is the row and the charge type is the column. The
                        // CGST, SGST and IGST properties used by tables 3 to 5 are not set on
                        // these rows.
                        SNO="1",
                        Description= "IGST",
                        Tax = Convert.ToString(objtbl_8.Tax),
                        Intrest = Convert.ToString(objtbl_8.Intrest),
                        Penalty = Convert.ToString(objtbl_8.Penalty) ,
                        Fee = Convert.ToString(objtbl_8.Fee),
                        Other = Convert.ToString(objtbl_8.Other),
                        Total = Convert.ToString(objtbl_8.Total)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="2",
                        Description= "CGST",
                        Tax = Convert.ToString(objtbl_8.Tax),
                        Intrest = Convert.ToString(objtbl_8.Intrest),
                        Penalty = Convert.ToString(objtbl_8.Penalty) ,
                        Fee = Convert.ToString(objtbl_8.Fee),
                        Other = Convert.ToString(objtbl_8.Other),
                        Total = Convert.ToString(objtbl_8.Total)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="3",
                        Description= "SGST/UTGST",
                        Tax = Convert.ToString(objtbl_8.Tax),
                        Intrest = Convert.ToString(objtbl_8.Intrest),
                        Penalty = Convert.ToString(objtbl_8.Penalty) ,
                        Fee = Convert.ToString(objtbl_8.Fee),
                        Other = Convert.ToString(objtbl_8.Other),
                        Total = Convert.ToString(objtbl_8.Total)
                    },
                    new DGVGSTNormalForm
                    {
                        SNO="4",
                        Description= "Cess",
                        Tax = Convert.ToString(objtbl_8.Tax),
                        Intrest = Convert.ToString(objtbl_8.Intrest),
                        Penalty = Convert.ToString(objtbl_8.Penalty) ,
                        Fee = Convert.ToString(objtbl_8.Fee),
                        Other = Convert.ToString(objtbl_8.Other),
                        Total = Convert.ToString(objtbl_8.Total)},
                    new DGVGSTNormalForm
                    {
                        SNO="5",
                        Description= "Total",
                        Tax = Convert.ToString(objtbl_8.Tax),
                        Intrest = Convert.ToString(objtbl_8.Intrest),
                        Penalty = Convert.ToString(objtbl_8.Penalty) ,
                        Fee = Convert.ToString(objtbl_8.Fee),
                        Other = Convert.ToString(objtbl_8.Other),
                        Total = Convert.ToString(objtbl_8.Total)
                    }
                };

                objNormalFormDataList.lstTbl_8 = lstTbl_8;



            }
            catch (Exception ex)
            {
                // The message names the method, which sets this entry apart from the Sahaj
                // loader's entries written under the same log name.
                FConvert.LogFile("NorvaRaBL", System.DateTime.Now.ToString()+" SugamW LoadNormalFormData : " + ex.Message);
                return new GSTNormalFormDataList();
            }
            // Reached only when every table was built. Tables 3A to 3E, 4A to 4E, and 5, 6, 7 and
            // 8 have all been assigned by this point.
            return objNormalFormDataList;
        }
        #endregion

        #region[GSTSahajData]
        /// <summary>
        /// Builds the empty row templates for the Sahaj form. It follows the same layout as the
        /// normal form but with fewer supply and credit rows, and it adds a populated table 7. On
        /// any failure it returns a new, empty container.
        /// </summary>
        public GSTSahajDataList LoadSahajData()
        {
            // Filled table by table inside the try block and returned only from the last line of
            // the method.
            GSTSahajDataList objGSTSahajDataList = new GSTSahajDataList();
            try
            {
                //table_3
                var objtbl_3A = new DGVGSTSahaj();
                // Supplies the default amounts for the single reverse-charge row of table 3B and
                // its sub-total.
                var objtbl_3B = new DGVGSTSahaj();
                // Supplies the default amounts for the advance and reduction rows of table 3C and
                // its sub-total.
                var objtbl_3C = new DGVGSTSahaj();
                // Supplies the default amounts for the grand-total row. In this form it is table
                // 3D and plays the part that table 3E plays in the normal form.
                var objtbl_3D = new DGVGSTSahaj();

                // Only B2C and earlier-period liabilities appear here, with row 3 as their
                // sub-total.
                var lstTbl_3A = new List<DGVGSTSahaj>
                {
                    new DGVGSTSahaj
                    {
                        // SNO values restart at 1 in every table of every form, so an SNO
                        // identifies a row only together with its table and form. Row 2 here is
                        // the earlier-liability line that is row 8 in the normal form.
                        SNO = "1",
                        TypeofSupply = "Taxable supplies made to consumers and unregistered persons (B2C) [table 3A of FORM GST ANX-1]",
                        InvoiceValue = Convert.ToString(objtbl_3A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3A.TaxableValue),
                        CGST = Convert.ToString(objtbl_3A.CGST),
                        SGST = Convert.ToString(objtbl_3A.SGST),
                        IGST = Convert.ToString(objtbl_3A.IGST),
                        Cess = Convert.ToString(objtbl_3A.Cess)
                    },
                    new DGVGSTSahaj
                    {
                        SNO = "2",
                        TypeofSupply = "Liabilities relating to the period prior to the introduction of current return filing system and any other liability to be paid",
                        InvoiceValue = Convert.ToString(objtbl_3A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3A.TaxableValue),
                        CGST = Convert.ToString(objtbl_3A.CGST),
                        SGST = Convert.ToString(objtbl_3A.SGST),
                        IGST = Convert.ToString(objtbl_3A.IGST),
                        Cess = Convert.ToString(objtbl_3A.Cess)
                    },
                    new DGVGSTSahaj
                    {
                        SNO = "3",
                        TypeofSupply = "Sub-total (A) [sum of 1 & 2]",
                        InvoiceValue = Convert.ToString(objtbl_3A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3A.TaxableValue),
                        CGST = Convert.ToString(objtbl_3A.CGST),
                        SGST = Convert.ToString(objtbl_3A.SGST),
                        IGST = Convert.ToString(objtbl_3A.IGST),
                        Cess = Convert.ToString(objtbl_3A.Cess)
                    }
                };

                // Table 3B holds one data row, and its sub-total label reads sum of 1, so the
                // sub-total equals row 1. For example, 40 of reverse-charge tax gives a sub-total
                // B of 40.
                var lstTbl_3B = new List<DGVGSTSahaj>
                {
                    new DGVGSTSahaj
                    {
                        // The text differs from the normal form's 3B row 1 only in the spacing of
                        // "debit/ credit". Rows matched across forms by exact label text will not
                        // pair up.
                        SNO = "1",
                        TypeofSupply = "Inward supplies attracting reverse charge (net of debit/ credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]",
                        InvoiceValue = Convert.ToString(objtbl_3B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3B.TaxableValue),
                        CGST = Convert.ToString(objtbl_3B.CGST),
                        SGST = Convert.ToString(objtbl_3B.SGST),
                        IGST = Convert.ToString(objtbl_3B.IGST),
                        Cess = Convert.ToString(objtbl_3B.Cess)
                    },
                    new DGVGSTSahaj
                    {
                        SNO = "2",
                        TypeofSupply = "Sub-total (B) [sum of 1]",
                        InvoiceValue = Convert.ToString(objtbl_3B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3B.TaxableValue),
                        CGST = Convert.ToString(objtbl_3B.CGST),
                        SGST = Convert.ToString(objtbl_3B.SGST),
                        IGST = Convert.ToString(objtbl_3B.IGST),
                        Cess = Convert.ToString(objtbl_3B.Cess)
                    }
                };


                // The sub-total here is 1 - 2 - 3. There are no debit-note or credit-note rows,
                // unlike the normal form.
                var lstTbl_3C = new List<DGVGSTSahaj>
                {
                    new DGVGSTSahaj
                    {
                        // For example, advances of 100, adjustments of 30 and a reduction of 10
                        // give a sub-total C of 60.
                        SNO = "1",
                        TypeofSupply = "Advances received (net of refund vouchers and including adjustments on account of wrong reporting of advances earlier)",
                        InvoiceValue = Convert.ToString(objtbl_3C.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3C.TaxableValue),
                        CGST = Convert.ToString(objtbl_3C.CGST),
                        SGST = Convert.ToString(objtbl_3C.SGST),
                        IGST = Convert.ToString(objtbl_3C.IGST),
                        Cess = Convert.ToString(objtbl_3C.Cess)
                    },
                    new DGVGSTSahaj
                    {
                        SNO = "2",
                        TypeofSupply = "Advances adjusted",
                        InvoiceValue = Convert.ToString(objtbl_3C.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3C.TaxableValue),
                        CGST = Convert.ToString(objtbl_3C.CGST),
                        SGST = Convert.ToString(objtbl_3C.SGST),
                        IGST = Convert.ToString(objtbl_3C.IGST),
                        Cess = Convert.ToString(objtbl_3C.Cess)
                    },
                    new DGVGSTSahaj
                    {
                        SNO = "3",
                        TypeofSupply = "Reduction in output tax liability on account of transition from composition levy to normal levy, if any or any other reduction in liability",
                        InvoiceValue = Convert.ToString(objtbl_3C.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3C.TaxableValue),
                        CGST = Convert.ToString(objtbl_3C.CGST),
                        SGST = Convert.ToString(objtbl_3C.SGST),
                        IGST = Convert.ToString(objtbl_3C.IGST),
                        Cess = Convert.ToString(objtbl_3C.Cess)
                    },
                    new DGVGSTSahaj
                    {
                        SNO = "4",
                        TypeofSupply = "Sub-total (C) [1-2-3]",
                        InvoiceValue = Convert.ToString(objtbl_3C.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3C.TaxableValue),
                        CGST = Convert.ToString(objtbl_3C.CGST),
                        SGST = Convert.ToString(objtbl_3C.SGST),
                        IGST = Convert.ToString(objtbl_3C.IGST),
                        Cess = Convert.ToString(objtbl_3C.Cess)
                    }
                };

                // By position the grand total adds row 3 of 3A, row 2 of 3B and row 4 of 3C. This
                // form has no exempt or non-GST section like the normal form's table 3D.
                var lstTbl_3D = new List<DGVGSTSahaj>
                {
                    new DGVGSTSahaj
                    {
                        SNO = "1",
                        TypeofSupply = "Total value and tax liability [A + B + C]",
                        InvoiceValue = Convert.ToString(objtbl_3D.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3D.TaxableValue),
                        CGST = Convert.ToString(objtbl_3D.CGST),
                        SGST = Convert.ToString(objtbl_3D.SGST),
                        IGST = Convert.ToString(objtbl_3D.IGST),
                        Cess = Convert.ToString(objtbl_3D.Cess)
                    }
                };

                #region[table_3_Datalist]

                // No list is assigned beyond lstTbl_3D here, and the grand total is lstTbl_3D
                // itself.
                objGSTSahajDataList.lstTbl_3A = lstTbl_3A;
                objGSTSahajDataList.lstTbl_3B = lstTbl_3B;
                objGSTSahajDataList.lstTbl_3C = lstTbl_3C;
                objGSTSahajDataList.lstTbl_3D = lstTbl_3D;

                #endregion

                //table_4
                var objtbl_4A = new DGVGSTSahaj();
                // Supplies the default amounts for the four reversal rows of table 4B and their
                // sub-total.
                var objtbl_4B = new DGVGSTSahaj();
                // Supplies the default amounts for the single net-credit row of table 4C.
                var objtbl_4C = new DGVGSTSahaj();
                // Supplies the default amounts for the two month rows of table 4D and their
                // sub-total.
                var objtbl_4D = new DGVGSTSahaj();
                // Supplies the default amounts for the single net ITC row of table 4E.
                var objtbl_4E = new DGVGSTSahaj();

                // The sub-total in row 7 adds rows 3 to 6. Rows 1 and 2 are listed only.
                var lstTbl_4A = new List<DGVGSTSahaj>
                {
                    new DGVGSTSahaj
                    {
                        // Rows 1 to 5 match the normal form's table 4A. The rows for import of
                        // services, import of goods, SEZ imports, ISD credit and provisional
                        // credit are absent, so upward adjustment moves up to row 6, leaving seven
                        // rows.
                        SNO = "1",
                        Description = "Credit on all documents which have been rejected in FORM GST ANX-2 (net of debit /credit notes)",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST),
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTSahaj
                    {
                        SNO = "2",
                        Description = "Credit on all documents which have been kept pending in FORM GST ANX-2 (net of debit /credit notes)",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST),
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTSahaj
                    {
                        SNO = "3",
                        Description = "Credit on all documents which have been accepted (including deemed accepted) in FORM GST ANX-2 (net of debit/credit notes)",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST),
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTSahaj
                    {
                        SNO = "4",
                        Description = "Eligible credit (after 1st July, 2017) not availed prior to introduction of this return but admissible as per Law (transition to new return system)",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST),
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTSahaj
                    {
                        SNO = "5",
                        Description = "Inward supplies attracting reverse charge (net of debit /credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST),
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTSahaj
                    {
                        SNO = "6",
                        Description = "Upward adjustment in input tax credit due to receipt of credit notes and all other adjustments and reclaims",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST),
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTSahaj
                    {
                        SNO = "7",
                        Description = "Sub-total (A) [sum of 3 to 6]",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST),
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    }
                };

                // The normal form's row on reversing earlier provisional credit is absent here.
                // The law-based reversal therefore moves up from row 4 to row 3, and the sub-total
                // from row 6 to row 5.
                var lstTbl_4B = new List<DGVGSTSahaj>
                {
                    new DGVGSTSahaj
                    {
                        SNO = "1",
                        Description = "Credit on documents which have been accepted in previous returns but rejected in the current tax period (net of debit / credit notes)",
                        InvoiceValue = Convert.ToString(objtbl_4B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4B.TaxableValue),
                        CGST = Convert.ToString(objtbl_4B.CGST),
                        SGST = Convert.ToString(objtbl_4B.SGST),
                        IGST = Convert.ToString(objtbl_4B.IGST),
                        Cess = Convert.ToString(objtbl_4B.Cess)
                    },
                    new DGVGSTSahaj
                    {
                        SNO= "2",
                        Description= "Supplies not eligible for credit [out of net credit available in table 4A above]",
                        InvoiceValue = Convert.ToString(objtbl_4B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4B.TaxableValue),
                        CGST = Convert.ToString(objtbl_4B.CGST),
                        SGST = Convert.ToString(objtbl_4B.SGST),
                        IGST = Convert.ToString(objtbl_4B.IGST),
                        Cess = Convert.ToString(objtbl_4B.Cess)
                    },
                    new DGVGSTSahaj
                    {
                        SNO= "3",
                        Description= "Reversal of input tax credit as per the law (Rule 37, 39, 42 & 43)",
                        InvoiceValue = Convert.ToString(objtbl_4B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4B.TaxableValue),
                        CGST = Convert.ToString(objtbl_4B.CGST),
                        SGST = Convert.ToString(objtbl_4B.SGST),
                        IGST = Convert.ToString(objtbl_4B.IGST),
                        Cess = Convert.ToString(objtbl_4B.Cess)
                    },
                    new DGVGSTSahaj
                    {
                        SNO= "4",
                        Description= "Other reversals including downward adjustment of ITC on account of transition from composition levy to normal levy, if any",
                        InvoiceValue = Convert.ToString(objtbl_4B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4B.TaxableValue),
                        CGST = Convert.ToString(objtbl_4B.CGST),
                        SGST = Convert.ToString(objtbl_4B.SGST),
                        IGST = Convert.ToString(objtbl_4B.IGST),
                        Cess = Convert.ToString(objtbl_4B.Cess)
                    },
                    new DGVGSTSahaj
                    {
                        SNO= "5",
                        Description= "Sub-total (B) [sum of 1 to 4]",
                        InvoiceValue = Convert.ToString(objtbl_4B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4B.TaxableValue),
                        CGST = Convert.ToString(objtbl_4B.CGST),
                        SGST = Convert.ToString(objtbl_4B.SGST),
                        IGST = Convert.ToString(objtbl_4B.IGST),
                        Cess = Convert.ToString(objtbl_4B.Cess)
                    }
                };

                // In this form, net credit is row 7 of 4A less row 5 of 4B.
                var lstTbl_4C = new List<DGVGSTSahaj>
                {
                    new DGVGSTSahaj
                    {
                        SNO= "1",
                        Description= "ITC available (net of reversals) (A- B)",
                        InvoiceValue = Convert.ToString(objtbl_4C.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4C.TaxableValue),
                        CGST = Convert.ToString(objtbl_4C.CGST),
                        SGST = Convert.ToString(objtbl_4C.SGST),
                        IGST = Convert.ToString(objtbl_4C.IGST),
                        Cess = Convert.ToString(objtbl_4C.Cess)
                    }
                };

                // Uses the same three-row month layout as the normal form, with the sub-total at
                // index 2.
                var lstTbl_4D = new List<DGVGSTSahaj>
                {
                    new DGVGSTSahaj
                    {
                        SNO="1",
                        Description= "First month",
                        InvoiceValue = Convert.ToString(objtbl_4D.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4D.TaxableValue),
                        CGST = Convert.ToString(objtbl_4D.CGST),
                        SGST = Convert.ToString(objtbl_4D.SGST),
                        IGST = Convert.ToString(objtbl_4D.IGST),
                        Cess = Convert.ToString(objtbl_4D.Cess)
                    },
                    new DGVGSTSahaj
                    {
                        SNO= "2",
                        Description= "Second month",
                        InvoiceValue = Convert.ToString(objtbl_4D.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4D.TaxableValue),
                        CGST = Convert.ToString(objtbl_4D.CGST),
                        SGST = Convert.ToString(objtbl_4D.SGST),
                        IGST = Convert.ToString(objtbl_4D.IGST),
                        Cess = Convert.ToString(objtbl_4D.Cess)
                    },
                    new DGVGSTSahaj
                    {
                        SNO= "3",
                        Description= "Sub-total (D) [sum of 1& 2]",
                        InvoiceValue = Convert.ToString(objtbl_4D.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4D.TaxableValue),
                        CGST = Convert.ToString(objtbl_4D.CGST),
                        SGST = Convert.ToString(objtbl_4D.SGST),
                        IGST = Convert.ToString(objtbl_4D.IGST),
                        Cess = Convert.ToString(objtbl_4D.Cess)
                    }
                };


                // Net ITC in this variant is C minus D, a single row.
                var lstTbl_4E = new List<DGVGSTSahaj>
                {
                    new DGVGSTSahaj
                    {
                        // C minus D means this form's 4C row less the 4D sub-total in row 3. For
                        // example, 500 available less 120 over the two months leaves 380.
                        SNO= "1",
                        Description= "Net ITC available (C-D)",
                        InvoiceValue = Convert.ToString(objtbl_4E.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4E.TaxableValue),
                        CGST = Convert.ToString(objtbl_4E.CGST),
                        SGST = Convert.ToString(objtbl_4E.SGST),
                        IGST = Convert.ToString(objtbl_4E.IGST),
                        Cess = Convert.ToString(objtbl_4E.Cess)
                    }
                };
                #region[table_4_DataList]

                // The property names match the normal form's, but the row counts differ: 4A has 7
                // rows here against 12 there, and 4E has 1 row against 2.
                objGSTSahajDataList.lstTbl_4A = lstTbl_4A;
                objGSTSahajDataList.lstTbl_4B = lstTbl_4B;
                objGSTSahajDataList.lstTbl_4C = lstTbl_4C;
                objGSTSahajDataList.lstTbl_4D = lstTbl_4D;
                objGSTSahajDataList.lstTbl_4E = lstTbl_4E;

                #endregion

                //table_5
                var objtbl_5 = new DGVGSTSahaj();

                // Identical to the normal form's table 5: TDS, TCS and a total, with only the
                // three tax columns set.
                var lstTbl_5 = new List<DGVGSTSahaj>
                {
                    new DGVGSTSahaj
                    {
                        SNO="1",
                        TypeofTax= "TDS",
                        CGST = Convert.ToString(objtbl_5.CGST),
                        SGST = Convert.ToString(objtbl_5.SGST),
                        IGST = Convert.ToString(objtbl_5.IGST)
                    },
                    new DGVGSTSahaj
                    {
                        SNO= "2",
                        TypeofTax= "TCS",
                        CGST = Convert.ToString(objtbl_5.CGST),
                        SGST = Convert.ToString(objtbl_5.SGST),
                        IGST = Convert.ToString(objtbl_5.IGST)
                    },
                    new DGVGSTSahaj
                    {
                        SNO= "3",
                        TypeofTax= "Total",
                        CGST = Convert.ToString(objtbl_5.CGST),
                        SGST = Convert.ToString(objtbl_5.SGST),
                        IGST = Convert.ToString(objtbl_5.IGST)
                    }
                };

                objGSTSahajDataList.lstTbl_5 = lstTbl_5;

                //table_6
                var objtbl_6 = new DGVGSTSahaj();

                // Has the same five interest and late-fee rows as the normal form. Only row 3's
                // wording differs, naming supplies attracting reverse charge.
                var lstTbl_6 = new List<DGVGSTSahaj>
                {
                    new DGVGSTSahaj
                    {
                        SNO="1",
                        Description= "Interest and late fee due to late filing of return (including late reporting of liability of previous tax periods, rejection of accepted documents by the recipient) (to be computed by the system)",
                        IntrestCGST = Convert.ToString(objtbl_6.IntrestCGST),
                        IntrestSGST = Convert.ToString(objtbl_6.IntrestSGST),
                        IntrestIGST = Convert.ToString(objtbl_6.IntrestIGST),
                        IntrestCess = Convert.ToString(objtbl_6.IntrestCess),
                        LateFeeCGST = Convert.ToString(objtbl_6.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(objtbl_6.LateFeeSGST)
                    },
                    new DGVGSTSahaj
                    {
                        SNO= "2",
                        Description= "Interest on account of reversal of input tax credit (to be calculated by the taxpayer)",
                        IntrestCGST = Convert.ToString(objtbl_6.IntrestCGST),
                        IntrestSGST = Convert.ToString(objtbl_6.IntrestSGST),
                        IntrestIGST = Convert.ToString(objtbl_6.IntrestIGST),
                        IntrestCess = Convert.ToString(objtbl_6.IntrestCess),
                        LateFeeCGST = Convert.ToString(objtbl_6.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(objtbl_6.LateFeeSGST)
                    },
                    new DGVGSTSahaj
                    {
                        SNO="3",
                        Description= "Interest on account of late reporting of supplies attracting reverse charge (to be calculated by the taxpayer)",
                        IntrestCGST = Convert.ToString(objtbl_6.IntrestCGST),
                        IntrestSGST = Convert.ToString(objtbl_6.IntrestSGST),
                        IntrestIGST = Convert.ToString(objtbl_6.IntrestIGST),
                        IntrestCess = Convert.ToString(objtbl_6.IntrestCess),
                        LateFeeCGST = Convert.ToString(objtbl_6.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(objtbl_6.LateFeeSGST)
                    },
                    new DGVGSTSahaj
                    {
                        SNO="4",
                        Description= "Other interest liability (to be specified) (to be calculated by the taxpayer)",
                        IntrestCGST = Convert.ToString(objtbl_6.IntrestCGST),
                        IntrestSGST = Convert.ToString(objtbl_6.IntrestSGST),
                        IntrestIGST = Convert.ToString(objtbl_6.IntrestIGST),
                        IntrestCess = Convert.ToString(objtbl_6.IntrestCess),
                        LateFeeCGST = Convert.ToString(objtbl_6.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(objtbl_6.LateFeeSGST)
                    },
                    new DGVGSTSahaj
                    {
                        SNO="5",
                        Description= "Total",
                        IntrestCGST = Convert.ToString(objtbl_6.IntrestCGST),
                        IntrestSGST = Convert.ToString(objtbl_6.IntrestSGST),
                        IntrestIGST = Convert.ToString(objtbl_6.IntrestIGST),
                        IntrestCess = Convert.ToString(objtbl_6.IntrestCess),
                        LateFeeCGST = Convert.ToString(objtbl_6.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(objtbl_6.LateFeeSGST)
                    }
                };

                objGSTSahajDataList.lstTbl_6 = lstTbl_6;

                //table_7
                var objtbl_7 = new DGVGSTSahaj();

                // Tax-payment rows, one per tax head plus a total. Each row carries reverse-charge
                // and other-than-reverse-charge amounts: payable, already paid, and negative
                // adjustments.
                var lstTbl_7 = new List<DGVGSTSahaj>
                {
                    new DGVGSTSahaj
                    {
                        // Each of the five rows sets the same thirteen amount properties, and the
                        // Description names the tax head. A grid bound to this list sees one
                        // column set for every row, including the Total row.
                        SNO="1",
                        Description= "IGST",
                        TaxPayableRC = Convert.ToString(objtbl_7.TaxPayableRC),
                        TaxPayableOtherRC = Convert.ToString(objtbl_7.TaxPayableOtherRC),
                        TaxAlreadyPaidRC = Convert.ToString(objtbl_7.TaxAlreadyPaidRC),
                        TaxAlreadyPaidOtherRC = Convert.ToString(objtbl_7.TaxAlreadyPaidOtherRC),
                        AdjNegtiveRC = Convert.ToString(objtbl_7.AdjNegtiveRC),
                        AdjNegtiveOtherRC = Convert.ToString(objtbl_7.AdjNegtiveOtherRC),
                        CGST = Convert.ToString(objtbl_7.CGST),
                        SGST = Convert.ToString(objtbl_7.SGST),
                        IGST = Convert.ToString(objtbl_7.SGST),
                        Cess = Convert.ToString(objtbl_7.Cess),
                        TaxCess = Convert.ToString(objtbl_7.TaxCess),
                        Intrest = Convert.ToString(objtbl_7.Intrest),
                        LateFee = Convert.ToString(objtbl_7.LateFee)
                    },
                    new DGVGSTSahaj
                    {
                        SNO="2",
                        Description= "CGST",
                        TaxPayableRC = Convert.ToString(objtbl_7.TaxPayableRC),
                        TaxPayableOtherRC = Convert.ToString(objtbl_7.TaxPayableOtherRC),
                        TaxAlreadyPaidRC = Convert.ToString(objtbl_7.TaxAlreadyPaidRC),
                        TaxAlreadyPaidOtherRC = Convert.ToString(objtbl_7.TaxAlreadyPaidOtherRC),
                        AdjNegtiveRC = Convert.ToString(objtbl_7.AdjNegtiveRC),
                        AdjNegtiveOtherRC = Convert.ToString(objtbl_7.AdjNegtiveOtherRC),
                        CGST = Convert.ToString(objtbl_7.CGST),
                        SGST = Convert.ToString(objtbl_7.SGST),
                        IGST = Convert.ToString(objtbl_7.SGST),
                        Cess = Convert.ToString(objtbl_7.Cess),
                        TaxCess = Convert.ToString(objtbl_7.TaxCess),
                        Intrest = Convert.ToString(objtbl_7.Intrest),
                        LateFee = Convert.ToString(objtbl_7.LateFee)
                    },
                    new DGVGSTSahaj
                    {
                        SNO="3",
                        Description= "SGST/UTGST",
                        TaxPayableRC = Convert.ToString(objtbl_7.TaxPayableRC),
                        TaxPayableOtherRC = Convert.ToString(objtbl_7.TaxPayableOtherRC),
                        TaxAlreadyPaidRC = Convert.ToString(objtbl_7.TaxAlreadyPaidRC),
                        TaxAlreadyPaidOtherRC = Convert.ToString(objtbl_7.TaxAlreadyPaidOtherRC),
                        AdjNegtiveRC = Convert.ToString(objtbl_7.AdjNegtiveRC),
                        AdjNegtiveOtherRC = Convert.ToString(objtbl_7.AdjNegtiveOtherRC),
                        CGST = Convert.ToString(objtbl_7.CGST),
                        SGST = Convert.ToString(objtbl_7.SGST),
                        IGST = Convert.ToString(objtbl_7.SGST),
                        Cess = Convert.ToString(objtbl_7.Cess),
                        TaxCess = Convert.ToString(objtbl_7.TaxCess),
                        Intrest = Convert.ToString(objtbl_7.Intrest),
                        LateFee = Convert.ToString(objtbl_7.LateFee)
                    },
                    new DGVGSTSahaj
                    {
                        SNO="4",
                        Description= "Cess",
                        TaxPayableRC = Convert.ToString(objtbl_7.TaxPayableRC),
                        TaxPayableOtherRC = Convert.ToString(objtbl_7.TaxPayableOtherRC),
                        TaxAlreadyPaidRC = Convert.ToString(objtbl_7.TaxAlreadyPaidRC),
                        TaxAlreadyPaidOtherRC = Convert.ToString(objtbl_7.TaxAlreadyPaidOtherRC),
                        AdjNegtiveRC = Convert.ToString(objtbl_7.AdjNegtiveRC),
                        AdjNegtiveOtherRC = Convert.ToString(objtbl_7.AdjNegtiveOtherRC),
                        CGST = Convert.ToString(objtbl_7.CGST),
                        SGST = Convert.ToString(objtbl_7.SGST),
                        IGST = Convert.ToString(objtbl_7.SGST),
                        Cess = Convert.ToString(objtbl_7.Cess),
                        TaxCess = Convert.ToString(objtbl_7.TaxCess),
                        Intrest = Convert.ToString(objtbl_7.Intrest),
                        LateFee = Convert.ToString(objtbl_7.LateFee)},
                    new DGVGSTSahaj
                    {
                        SNO="5",
                        Description= "Total",
                        TaxPayableRC = Convert.ToString(objtbl_7.TaxPayableRC),
                        TaxPayableOtherRC = Convert.ToString(objtbl_7.TaxPayableOtherRC),
                        TaxAlreadyPaidRC = Convert.ToString(objtbl_7.TaxAlreadyPaidRC),
                        TaxAlreadyPaidOtherRC = Convert.ToString(objtbl_7.TaxAlreadyPaidOtherRC),
                        AdjNegtiveRC = Convert.ToString(objtbl_7.AdjNegtiveRC),
                        AdjNegtiveOtherRC = Convert.ToString(objtbl_7.AdjNegtiveOtherRC),
                        CGST = Convert.ToString(objtbl_7.CGST),
                        SGST = Convert.ToString(objtbl_7.SGST),
                        IGST = Convert.ToString(objtbl_7.SGST),
                        Cess = Convert.ToString(objtbl_7.Cess),
                        TaxCess = Convert.ToString(objtbl_7.TaxCess),
                        Intrest = Convert.ToString(objtbl_7.Intrest),
                        LateFee = Convert.ToString(objtbl_7.LateFee)
                    }
                };

                objGSTSahajDataList.lstTbl_7 = lstTbl_7;

                //table_8
                var objtbl_8 = new DGVGSTSahaj();

                // Matches the normal form's payment table row for row and column for column.
                var lstTbl_8 = new List<DGVGSTSahaj>
                {
                    new DGVGSTSahaj
                    {
                        SNO="1",
                        Description= "IGST",
                        Tax = Convert.ToString(objtbl_8.Tax),
                        Intrest = Convert.ToString(objtbl_8.Intrest),
                        Penalty = Convert.ToString(objtbl_8.Penalty),
                        Fee = Convert.ToString(objtbl_8.Fee),
                        Other = Convert.ToString(objtbl_8.Other),
                        Total = Convert.ToString(objtbl_8.Total)
                    },
                    new DGVGSTSahaj
                    {
                        SNO="2",
                        Description= "CGST",
                        Tax = Convert.ToString(objtbl_8.Tax),
                        Intrest = Convert.ToString(objtbl_8.Intrest),
                        Penalty = Convert.ToString(objtbl_8.Penalty),
                        Fee = Convert.ToString(objtbl_8.Fee),
                        Other = Convert.ToString(objtbl_8.Other),
                        Total = Convert.ToString(objtbl_8.Total)
                    },
                    new DGVGSTSahaj
                    {
                        SNO="3",
                        Description= "SGST/UTGST",
                        Tax = Convert.ToString(objtbl_8.Tax),
                        Intrest = Convert.ToString(objtbl_8.Intrest),
                        Penalty = Convert.ToString(objtbl_8.Penalty),
                        Fee = Convert.ToString(objtbl_8.Fee),
                        Other = Convert.ToString(objtbl_8.Other),
                        Total = Convert.ToString(objtbl_8.Total)
                    },
                    new DGVGSTSahaj
                    {
                        SNO="4",
                        Description= "Cess",
                        Tax = Convert.ToString(objtbl_8.Tax),
                        Intrest = Convert.ToString(objtbl_8.Intrest),
                        Penalty = Convert.ToString(objtbl_8.Penalty),
                        Fee = Convert.ToString(objtbl_8.Fee),
                        Other = Convert.ToString(objtbl_8.Other),
                        Total = Convert.ToString(objtbl_8.Total)
                    },
                    new DGVGSTSahaj
                    {
                        SNO="5",
                        Description= "Total",
                        Tax = Convert.ToString(objtbl_8.Tax),
                        Intrest = Convert.ToString(objtbl_8.Intrest),
                        Penalty = Convert.ToString(objtbl_8.Penalty),
                        Fee = Convert.ToString(objtbl_8.Fee),
                        Other = Convert.ToString(objtbl_8.Other),
                        Total = Convert.ToString(objtbl_8.Total)
                    }
                };

                objGSTSahajDataList.lstTbl_8 = lstTbl_8;

            }
            catch (Exception ex)
            {
                // Uses the same log name as the normal-form loader. The class and method names in
                // the message tell the entries apart.
                FConvert.LogFile("NorvaRaBL", System.DateTime.Now.ToString()+" BLStatuatoryReturns LoadSahajData : " + ex.Message);
                return new GSTSahajDataList();
            }
            // Reached only after tables 3A to 3D, 4A to 4E, and 5 to 8 have all been assigned.
            return objGSTSahajDataList;
        }
        #endregion

        #region[GSTSugamData]
        /// <summary>
        /// Builds the empty row templates for the Sugam form. Supplies to registered persons and
        /// debit and credit notes appear here, but not exports or SEZ rows. On any failure it
        /// returns a new, empty container.
        /// </summary>
        public GSTSugamDataList LoadSugamData()
        {
            // Filled in the same order as the other loaders: table 3, then table 4, then tables 5
            // to 8.
            GSTSugamDataList objGSTSugamDataList = new GSTSugamDataList();
            try
            {
                //table_3
                var objtbl_3A = new DGVGSTSugam();
                // Supplies the default amounts for the reverse-charge row of table 3B and its
                // pass-through sub-total.
                var objtbl_3B = new DGVGSTSugam();
                // Supplies the default amounts for the note, advance and reduction rows of table
                // 3C and its signed sub-total.
                var objtbl_3C = new DGVGSTSugam();
                // Supplies the default amounts for the grand-total row, which in this form is
                // lstTbl_3D.
                var objtbl_3D = new DGVGSTSugam();

                // The sub-total in row 4 sums rows 1 to 3.
                var lstTbl_3A = new List<DGVGSTSugam>
                {
                    new DGVGSTSugam
                    {
                        // This form's table 3A adds a row for supplies to registered persons
                        // between the B2C and earlier-liability rows, giving four rows. That added
                        // row carries no annex table reference in its label, unlike the B2C row.
                        SNO = "1",
                        TypeofSupply = "Taxable supplies made to consumers and unregistered persons (B2C) [table 3A of FORM GST ANX-1]",
                        InvoiceValue = Convert.ToString(objtbl_3A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3A.TaxableValue),
                        CGST = Convert.ToString(objtbl_3A.CGST),
                        SGST = Convert.ToString(objtbl_3A.SGST),
                        IGST = Convert.ToString(objtbl_3A.IGST),
                        Cess = Convert.ToString(objtbl_3A.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO="2",
                        TypeofSupply = "Taxable supplies made to registered persons",
                        InvoiceValue = Convert.ToString(objtbl_3A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3A.TaxableValue),
                        CGST = Convert.ToString(objtbl_3A.CGST),
                        SGST = Convert.ToString(objtbl_3A.SGST),
                        IGST = Convert.ToString(objtbl_3A.IGST),
                        Cess = Convert.ToString(objtbl_3A.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO="3",
                        TypeofSupply = "Liabilities relating to the period prior to the introduction of current return filing system and any other liability to be paid",
                        InvoiceValue = Convert.ToString(objtbl_3A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3A.TaxableValue),
                        CGST = Convert.ToString(objtbl_3A.CGST) ,
                        SGST = Convert.ToString(objtbl_3A.SGST),
                        IGST = Convert.ToString(objtbl_3A.IGST),
                        Cess = Convert.ToString(objtbl_3A.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO="4",
                        TypeofSupply= "Sub-total (A) [sum of 1 to 3]",
                        InvoiceValue =Convert.ToString(objtbl_3A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3A.TaxableValue),
                        CGST = Convert.ToString(objtbl_3A.CGST) ,
                        SGST = Convert.ToString(objtbl_3A.SGST),
                        IGST = Convert.ToString(objtbl_3A.IGST),
                        Cess = Convert.ToString(objtbl_3A.Cess)
                    }
                };

                // Has the same single reverse-charge row and pass-through sub-total as the Sahaj
                // form.
                var lstTbl_3B = new List<DGVGSTSugam>
                {
                    new DGVGSTSugam
                    {
                        SNO = "1",
                        TypeofSupply  = "Inward supplies attracting reverse charge (net of debit / credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]",
                        InvoiceValue = Convert.ToString(objtbl_3B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3B.TaxableValue),
                        CGST = Convert.ToString(objtbl_3B.CGST) ,
                        SGST = Convert.ToString(objtbl_3B.SGST),
                        IGST = Convert.ToString(objtbl_3B.IGST),
                        Cess = Convert.ToString(objtbl_3B.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO = "2",
                        TypeofSupply ="Sub-total (B) [sum of 1]",
                        InvoiceValue = Convert.ToString(objtbl_3B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3B.TaxableValue),
                        CGST = Convert.ToString(objtbl_3B.CGST) ,
                        SGST = Convert.ToString(objtbl_3B.SGST),
                        IGST = Convert.ToString(objtbl_3B.IGST),
                        Cess = Convert.ToString(objtbl_3B.Cess)
                    }
                };

                // The sub-total in row 6 is 1 - 2 + 3 - 4 - 5, the same signed pattern as the
                // normal form's table 3C.
                var lstTbl_3C = new List<DGVGSTSugam>
                {
                    new DGVGSTSugam
                    {
                        // The debit-note and credit-note labels here drop the reverse-charge
                        // exclusion text that the normal form carries. Otherwise the six rows and
                        // their order match the normal form's table 3C.
                        SNO = "1",
                        TypeofSupply = "Debit notes issued (FORM GST ANX-1)",
                        InvoiceValue = Convert.ToString(objtbl_3C.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3C.TaxableValue),
                        CGST = Convert.ToString(objtbl_3C.CGST) ,
                        SGST = Convert.ToString(objtbl_3C.SGST),
                        IGST = Convert.ToString(objtbl_3C.IGST),
                        Cess = Convert.ToString(objtbl_3C.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO = "2",
                        TypeofSupply = "Credit notes issued (FORM GST ANX-1)",
                        InvoiceValue = Convert.ToString(objtbl_3C.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3C.TaxableValue),
                        CGST = Convert.ToString(objtbl_3C.CGST) ,
                        SGST = Convert.ToString(objtbl_3C.SGST),
                        IGST = Convert.ToString(objtbl_3C.IGST),
                        Cess = Convert.ToString(objtbl_3C.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO="3",
                        TypeofSupply= "Advances received (net of refund vouchers and including adjustments on account of wrong reporting of advances earlier)",
                        InvoiceValue = Convert.ToString(objtbl_3C.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3C.TaxableValue),
                        CGST = Convert.ToString(objtbl_3C.CGST) ,
                        SGST = Convert.ToString(objtbl_3C.SGST),
                        IGST = Convert.ToString(objtbl_3C.IGST),
                        Cess = Convert.ToString(objtbl_3C.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO="4",
                        TypeofSupply= "Advances adjusted",
                        InvoiceValue = Convert.ToString(objtbl_3C.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3C.TaxableValue),
                        CGST = Convert.ToString(objtbl_3C.CGST) ,
                        SGST = Convert.ToString(objtbl_3C.SGST),
                        IGST = Convert.ToString(objtbl_3C.IGST),
                        Cess = Convert.ToString(objtbl_3C.Cess)},
                    new DGVGSTSugam
                    {
                        SNO="5",
                        TypeofSupply= "Reduction in output tax liability on account of transition from composition levy to normal levy, if any or any other reduction in liability",
                        InvoiceValue = Convert.ToString(objtbl_3C.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3C.TaxableValue),
                        CGST = Convert.ToString(objtbl_3C.CGST) ,
                        SGST = Convert.ToString(objtbl_3C.SGST),
                        IGST = Convert.ToString(objtbl_3C.IGST),
                        Cess = Convert.ToString(objtbl_3C.Cess)},
                    new DGVGSTSugam
                    {
                        SNO="6",
                        TypeofSupply= "Sub-total (C) [1-2+3-4-5]",
                        InvoiceValue = Convert.ToString(objtbl_3C.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3C.TaxableValue),
                        CGST = Convert.ToString(objtbl_3C.CGST) ,
                        SGST = Convert.ToString(objtbl_3C.SGST),
                        IGST = Convert.ToString(objtbl_3C.IGST),
                        Cess = Convert.ToString(objtbl_3C.Cess)
                    }
                };

                // By position it adds row 4 of 3A, row 2 of 3B and row 6 of 3C. For example, 300 +
                // 40 + 60 gives 400.
                var lstTbl_3D = new List<DGVGSTSugam>
                {
                    new DGVGSTSugam
                    {
                        SNO="1",
                        TypeofSupply= "Total value and tax liability [A + B + C]",
                        InvoiceValue = Convert.ToString(objtbl_3D.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_3D.TaxableValue),
                        CGST = Convert.ToString(objtbl_3D.CGST) ,
                        SGST = Convert.ToString(objtbl_3D.SGST),
                        IGST = Convert.ToString(objtbl_3D.IGST),
                        Cess = Convert.ToString(objtbl_3D.Cess)
                    }
                };

                #region[table_3 Data List]
                // As in the Sahaj loader, table 3 ends at lstTbl_3D.
                objGSTSugamDataList.lstTbl_3A = lstTbl_3A;
                objGSTSugamDataList.lstTbl_3B = lstTbl_3B;
                objGSTSugamDataList.lstTbl_3C = lstTbl_3C;
                objGSTSugamDataList.lstTbl_3D = lstTbl_3D;
                #endregion

                

                //table_4
                var objtbl_4A = new DGVGSTSugam();
                // Supplies the default amounts for the four reversal rows of table 4B and their
                // sub-total.
                var objtbl_4B = new DGVGSTSugam();
                // Supplies the default amounts for the single net-credit row of table 4C.
                var objtbl_4C = new DGVGSTSugam();
                // Supplies the default amounts for the two month rows of table 4D and their
                // sub-total.
                var objtbl_4D = new DGVGSTSugam();
                // Supplies the default amounts for the single net ITC row of table 4E.
                var objtbl_4E = new DGVGSTSugam();

                // The sub-total in row 7 adds rows 3 to 6. Rows 1 and 2 are excluded.
                var lstTbl_4A = new List<DGVGSTSugam>
                {
                    new DGVGSTSugam
                    {
                        // Has the same seven rows and wording as the Sahaj form's table 4A, so
                        // sub-total A again sits at index 6 of the list.
                        SNO = "1",
                        Description = "Credit on all documents which have been rejected in FORM GST ANX-2 (net of debit /credit notes)",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST) ,
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO= "2",
                        Description = "Credit on all documents which have been kept pending in FORM GST ANX-2 (net of debit /credit notes)",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST) ,
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO="3",
                        Description = "Credit on all documents which have been accepted (including deemed accepted) in FORM GST ANX-2 (net of debit/credit notes)",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST) ,
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO="4",
                        Description = "Eligible credit (after 1st July, 2017) not availed prior to introduction of this return but admissible as per Law (transition to new return system)",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST) ,
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO="5",
                        Description = "Inward supplies attracting reverse charge (net of debit /credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST) ,
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO="6",
                        Description = "Upward adjustment in input tax credit due to receipt of credit notes and all other adjustments and reclaims",
                        InvoiceValue =Convert.ToString( objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST) ,
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO="7",
                        Description = "Sub-total (A) [sum of 3 to 6]",
                        InvoiceValue = Convert.ToString(objtbl_4A.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4A.TaxableValue),
                        CGST = Convert.ToString(objtbl_4A.CGST) ,
                        SGST = Convert.ToString(objtbl_4A.SGST),
                        IGST = Convert.ToString(objtbl_4A.IGST),
                        Cess = Convert.ToString(objtbl_4A.Cess)
                    }
                };

                // Has the same four reversals and sub-total as the Sahaj form.
                var lstTbl_4B = new List<DGVGSTSugam>
                {
                    new DGVGSTSugam
                    {
                        SNO = "1",
                        Description = "Credit on documents which have been accepted in previous returns but rejected in the current tax period (net of debit / credit notes)",
                        InvoiceValue =Convert.ToString( objtbl_4B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4B.TaxableValue),
                        CGST = Convert.ToString(objtbl_4B.CGST) ,
                        SGST = Convert.ToString(objtbl_4B.SGST),
                        IGST = Convert.ToString(objtbl_4B.IGST),
                        Cess = Convert.ToString(objtbl_4B.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO="2",
                        Description = "Supplies not eligible for credit [out of net credit available in table 4A above]",
                        InvoiceValue =Convert.ToString( objtbl_4B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4B.TaxableValue),
                        CGST = Convert.ToString(objtbl_4B.CGST) ,
                        SGST = Convert.ToString(objtbl_4B.SGST),
                        IGST = Convert.ToString(objtbl_4B.IGST),
                        Cess = Convert.ToString(objtbl_4B.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO="3",
                        Description= "Reversal of input tax credit as per the law (Rule 37, 39, 42 & 43)",
                        InvoiceValue = Convert.ToString(objtbl_4B.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4B.TaxableValue),
                        CGST = Convert.ToString(objtbl_4B.CGST) ,
                        SGST = Convert.ToString(objtbl_4B.SGST),
                        IGST = Convert.ToString(objtbl_4B.IGST),
                        Cess = Convert.ToString(objtbl_4B.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO="4",
                        Description= "Other reversals including downward adjustment of ITC on account of transition from composition levy to normal levy, if any",
                        InvoiceValue = Convert.ToString(objtbl_4B.InvoiceValue),
                        TaxableValue =Convert.ToString( objtbl_4B.TaxableValue),
                        CGST = Convert.ToString(objtbl_4B.CGST) ,
                        SGST = Convert.ToString(objtbl_4B.SGST),
                        IGST = Convert.ToString(objtbl_4B.IGST),
                        Cess = Convert.ToString(objtbl_4B.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO="5",
                        Description= "Sub-total (B) [sum of 1 to 4]",
                        InvoiceValue = Convert.ToString(objtbl_4B.InvoiceValue),
                        TaxableValue =Convert.ToString( objtbl_4B.TaxableValue),
                        CGST = Convert.ToString(objtbl_4B.CGST) ,
                        SGST = Convert.ToString(objtbl_4B.SGST),
                        IGST = Convert.ToString(objtbl_4B.IGST),
                        Cess = Convert.ToString(objtbl_4B.Cess)
                    }
                };

                // Net credit is row 7 of 4A less row 5 of 4B, as in the Sahaj form.
                var lstTbl_4C = new List<DGVGSTSugam>
                {
                    new DGVGSTSugam
                    {
                        SNO="1",
                        Description= "ITC available (net of reversals) (A- B)",
                        InvoiceValue = Convert.ToString(objtbl_4C.InvoiceValue),
                        TaxableValue =Convert.ToString( objtbl_4C.TaxableValue),
                        CGST = Convert.ToString(objtbl_4C.CGST) ,
                        SGST = Convert.ToString(objtbl_4C.SGST),
                        IGST = Convert.ToString(objtbl_4C.IGST),
                        Cess = Convert.ToString(objtbl_4C.Cess)
                    }
                };

                var lstTbl_4D = new List<DGVGSTSugam>
                {
                    new DGVGSTSugam
                    {
                        SNO="1",
                        Description= "First month",
                        InvoiceValue = Convert.ToString(objtbl_4D.InvoiceValue),
                        TaxableValue =Convert.ToString( objtbl_4D.TaxableValue),
                        CGST = Convert.ToString(objtbl_4D.CGST) ,
                        SGST = Convert.ToString(objtbl_4D.SGST),
                        IGST = Convert.ToString(objtbl_4D.IGST),
                        Cess = Convert.ToString(objtbl_4D.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO="2",
                        Description= "Second month",
                        InvoiceValue = Convert.ToString(objtbl_4D.InvoiceValue),
                        TaxableValue =Convert.ToString( objtbl_4D.TaxableValue),
                        CGST = Convert.ToString(objtbl_4D.CGST) ,
                        SGST = Convert.ToString(objtbl_4D.SGST),
                        IGST = Convert.ToString(objtbl_4D.IGST),
                        Cess = Convert.ToString(objtbl_4D.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO="3",
                        Description= "Sub-total (D) [sum of 1& 2]",
                        InvoiceValue = Convert.ToString(objtbl_4D.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4D.TaxableValue),
                        CGST = Convert.ToString(objtbl_4D.CGST) ,
                        SGST = Convert.ToString(objtbl_4D.SGST),
                        IGST = Convert.ToString(objtbl_4D.IGST),
                        Cess = Convert.ToString(objtbl_4D.Cess)
                    }
                };

                // As in the Sahaj form, and unlike the normal form, table 4E is a single row, C
                // less D, rather than a split into capital goods and services.
                var lstTbl_4E = new List<DGVGSTSugam>
                {
                    new DGVGSTSugam
                    {
                        SNO="1",
                        Description= "Net ITC available (C-D)",
                        InvoiceValue = Convert.ToString(objtbl_4E.InvoiceValue),
                        TaxableValue = Convert.ToString(objtbl_4E.TaxableValue),
                        CGST = Convert.ToString(objtbl_4E.CGST) ,
                        SGST = Convert.ToString(objtbl_4E.SGST),
                        IGST = Convert.ToString(objtbl_4E.IGST),
                        Cess = Convert.ToString(objtbl_4E.Cess)}
                };

                #region[table_4_DataList]
                objGSTSugamDataList.lstTbl_4A = lstTbl_4A;
                objGSTSugamDataList.lstTbl_4B = lstTbl_4B;
                objGSTSugamDataList.lstTbl_4C = lstTbl_4C;
                objGSTSugamDataList.lstTbl_4D = lstTbl_4D;
                objGSTSugamDataList.lstTbl_4E = lstTbl_4E;
                #endregion

                //table_5
                var objtbl_5 = new DGVGSTSugam();

                // TDS, TCS and a total, with only the tax columns set, as in the other two forms.
                var lstTbl_5 = new List<DGVGSTSugam>
                {
                    new DGVGSTSugam
                    {
                        SNO="1",
                        TypeofTax= "TDS",
                        CGST = Convert.ToString(objtbl_5.CGST) ,
                        SGST = Convert.ToString(objtbl_5.SGST),
                        IGST = Convert.ToString(objtbl_5.IGST)
                    },
                    new DGVGSTSugam
                    {
                        SNO="2",
                        TypeofTax= "TCS",
                        CGST = Convert.ToString(objtbl_5.CGST) ,
                        SGST = Convert.ToString(objtbl_5.SGST),
                        IGST = Convert.ToString(objtbl_5.IGST)
                    },
                    new DGVGSTSugam
                    {
                        SNO="3",
                        TypeofTax= "Total",
                        CGST = Convert.ToString(objtbl_5.CGST) ,
                        SGST = Convert.ToString(objtbl_5.SGST),
                        IGST = Convert.ToString(objtbl_5.IGST)
                    }
                };

                objGSTSugamDataList.lstTbl_5 = lstTbl_5;

                //table_6
                var objtbl_6 = new DGVGSTSugam();

                // Row 3 uses the normal form's wording, reverse charge supplies, not the Sahaj
                // wording.
                var lstTbl_6 = new List<DGVGSTSugam>
                {
                    new DGVGSTSugam
                    {
                        SNO="1",
                        Description= "Interest and late fee due to late filing of return (including late reporting of liability of previous tax periods, rejection of accepted documents by the recipient) (to be computed by the system)",
                        IntrestCGST = Convert.ToString(objtbl_6.IntrestCGST),
                        IntrestSGST = Convert.ToString(objtbl_6.IntrestSGST),
                        IntrestIGST = Convert.ToString(objtbl_6.IntrestIGST),
                        IntrestCess = Convert.ToString(objtbl_6.IntrestCess) ,
                        LateFeeCGST = Convert.ToString(objtbl_6.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(objtbl_6.LateFeeSGST)
                    },
                    new DGVGSTSugam
                    {
                        SNO="2",
                        Description= "Interest on account of reversal of input tax credit (to be calculated by the taxpayer)",
                        IntrestCGST = Convert.ToString(objtbl_6.IntrestCGST),
                        IntrestSGST = Convert.ToString(objtbl_6.IntrestSGST),
                        IntrestIGST = Convert.ToString(objtbl_6.IntrestIGST),
                        IntrestCess = Convert.ToString(objtbl_6.IntrestCess) ,
                        LateFeeCGST = Convert.ToString(objtbl_6.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(objtbl_6.LateFeeSGST)
                    },
                    new DGVGSTSugam
                    {
                        SNO="3",
                        Description= "Interest on account of late reporting of reverse charge supplies (to be calculated by the taxpayer)",
                        IntrestCGST = Convert.ToString(objtbl_6.IntrestCGST),
                        IntrestSGST = Convert.ToString(objtbl_6.IntrestSGST),
                        IntrestIGST = Convert.ToString(objtbl_6.IntrestIGST),
                        IntrestCess = Convert.ToString(objtbl_6.IntrestCess) ,
                        LateFeeCGST = Convert.ToString(objtbl_6.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(objtbl_6.LateFeeSGST)
                    },
                    new DGVGSTSugam
                    {
                        SNO="4",
                        Description= "Other interest liability (to be specified) (to be calculated by the taxpayer)",
                        IntrestCGST = Convert.ToString(objtbl_6.IntrestCGST),
                        IntrestSGST = Convert.ToString(objtbl_6.IntrestSGST),
                        IntrestIGST = Convert.ToString(objtbl_6.IntrestIGST),
                        IntrestCess = Convert.ToString(objtbl_6.IntrestCess) ,
                        LateFeeCGST = Convert.ToString(objtbl_6.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(objtbl_6.LateFeeSGST)
                    },
                    new DGVGSTSugam
                    {
                        SNO="5",
                        Description= "Total",
                        IntrestCGST = Convert.ToString(objtbl_6.IntrestCGST),
                        IntrestSGST = Convert.ToString(objtbl_6.IntrestSGST),
                        IntrestIGST = Convert.ToString(objtbl_6.IntrestIGST),
                        IntrestCess = Convert.ToString(objtbl_6.IntrestCess) ,
                        LateFeeCGST = Convert.ToString(objtbl_6.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(objtbl_6.LateFeeSGST)
                    }
                };

                objGSTSugamDataList.lstTbl_6 = lstTbl_6;

                //table_7
                var objtbl_7 = new DGVGSTSugam();

                // Table 7 has the same column set as the Sahaj variant: reverse-charge and
                // other-than-reverse-charge amounts for each tax head, plus a total row.
                var lstTbl_7 = new List<DGVGSTSugam>
                {
                    new DGVGSTSugam
                    {
                        // Uses the same thirteen amount properties, in the same order, as the
                        // Sahaj form's table 7.
                        SNO="1",
                        Description= "IGST",
                        TaxPayableRC = Convert.ToString(objtbl_7.TaxPayableRC),
                        TaxPayableOtherRC = Convert.ToString(objtbl_7.TaxPayableOtherRC),
                        TaxAlreadyPaidRC = Convert.ToString(objtbl_7.TaxAlreadyPaidRC),
                        TaxAlreadyPaidOtherRC = Convert.ToString(objtbl_7.TaxAlreadyPaidOtherRC),
                        AdjNegtiveRC = Convert.ToString(objtbl_7.AdjNegtiveRC),
                        AdjNegtiveOtherRC = Convert.ToString(objtbl_7.AdjNegtiveOtherRC),
                        CGST = Convert.ToString(objtbl_7.CGST) ,
                        SGST = Convert.ToString(objtbl_7.SGST),
                        IGST = Convert.ToString(objtbl_7.SGST),
                        Cess = Convert.ToString(objtbl_7.Cess),
                        TaxCess = Convert.ToString(objtbl_7.TaxCess),
                        Intrest = Convert.ToString(objtbl_7.Intrest),
                        LateFee = Convert.ToString(objtbl_7.LateFee)
                    },
                    new DGVGSTSugam
                    {
                        SNO="2",
                        Description= "CGST",
                        TaxPayableRC = Convert.ToString(objtbl_7.TaxPayableRC),
                        TaxPayableOtherRC = Convert.ToString(objtbl_7.TaxPayableOtherRC),
                        TaxAlreadyPaidRC = Convert.ToString(objtbl_7.TaxAlreadyPaidRC),
                        TaxAlreadyPaidOtherRC = Convert.ToString(objtbl_7.TaxAlreadyPaidOtherRC),
                        AdjNegtiveRC = Convert.ToString(objtbl_7.AdjNegtiveRC),
                        AdjNegtiveOtherRC = Convert.ToString(objtbl_7.AdjNegtiveOtherRC),
                        CGST = Convert.ToString(objtbl_7.CGST) ,
                        SGST = Convert.ToString(objtbl_7.SGST),
                        IGST = Convert.ToString(objtbl_7.SGST),
                        Cess = Convert.ToString(objtbl_7.Cess),
                        TaxCess = Convert.ToString(objtbl_7.TaxCess),
                        Intrest = Convert.ToString(objtbl_7.Intrest),
                        LateFee = Convert.ToString(objtbl_7.LateFee)
                    },
                    new DGVGSTSugam
                    {
                        SNO="3",
                        Description= "SGST/UTGST",
                        TaxPayableRC = Convert.ToString(objtbl_7.TaxPayableRC),
                        TaxPayableOtherRC = Convert.ToString(objtbl_7.TaxPayableOtherRC),
                        TaxAlreadyPaidRC = Convert.ToString(objtbl_7.TaxAlreadyPaidRC),
                        TaxAlreadyPaidOtherRC = Convert.ToString(objtbl_7.TaxAlreadyPaidOtherRC),
                        AdjNegtiveRC = Convert.ToString(objtbl_7.AdjNegtiveRC),
                        AdjNegtiveOtherRC = Convert.ToString(objtbl_7.AdjNegtiveOtherRC),
                        CGST = Convert.ToString(objtbl_7.CGST) ,
                        SGST = Convert.ToString(objtbl_7.SGST),
                        IGST = Convert.ToString(objtbl_7.SGST),
                        Cess = Convert.ToString(objtbl_7.Cess),
                        TaxCess = Convert.ToString(objtbl_7.TaxCess),
                        Intrest = Convert.ToString(objtbl_7.Intrest),
                        LateFee = Convert.ToString(objtbl_7.LateFee)
                    },
                    new DGVGSTSugam
                    {
                        SNO="4",
                        Description= "Cess",
                        TaxPayableRC = Convert.ToString(objtbl_7.TaxPayableRC),
                        TaxPayableOtherRC = Convert.ToString(objtbl_7.TaxPayableOtherRC),
                        TaxAlreadyPaidRC = Convert.ToString(objtbl_7.TaxAlreadyPaidRC),
                        TaxAlreadyPaidOtherRC = Convert.ToString(objtbl_7.TaxAlreadyPaidOtherRC),
                        AdjNegtiveRC = Convert.ToString(objtbl_7.AdjNegtiveRC),
                        AdjNegtiveOtherRC = Convert.ToString(objtbl_7.AdjNegtiveOtherRC),
                        CGST = Convert.ToString(objtbl_7.CGST) ,
                        SGST = Convert.ToString(objtbl_7.SGST),
                        IGST = Convert.ToString(objtbl_7.SGST),
                        Cess = Convert.ToString(objtbl_7.Cess),
                        TaxCess = Convert.ToString(objtbl_7.TaxCess),
                        Intrest = Convert.ToString(objtbl_7.Intrest),
                        LateFee = Convert.ToString(objtbl_7.LateFee)},
                    new DGVGSTSugam
                    {
                        SNO="5",
                        Description= "Total",
                        TaxPayableRC = Convert.ToString(objtbl_7.TaxPayableRC),
                        TaxPayableOtherRC = Convert.ToString(objtbl_7.TaxPayableOtherRC),
                        TaxAlreadyPaidRC = Convert.ToString(objtbl_7.TaxAlreadyPaidRC),
                        TaxAlreadyPaidOtherRC = Convert.ToString(objtbl_7.TaxAlreadyPaidOtherRC),
                        AdjNegtiveRC = Convert.ToString(objtbl_7.AdjNegtiveRC),
                        AdjNegtiveOtherRC = Convert.ToString(objtbl_7.AdjNegtiveOtherRC),
                        CGST = Convert.ToString(objtbl_7.CGST) ,
                        SGST = Convert.ToString(objtbl_7.SGST),
                        IGST = Convert.ToString(objtbl_7.SGST),
                        Cess = Convert.ToString(objtbl_7.Cess),
                        TaxCess = Convert.ToString(objtbl_7.TaxCess),
                        Intrest = Convert.ToString(objtbl_7.Intrest),
                        LateFee = Convert.ToString(objtbl_7.LateFee)
                    }
                };

                objGSTSugamDataList.lstTbl_7 = lstTbl_7;

                //table_8
                var objtbl_8 = new DGVGSTSugam();

                // All three loaders build this payment table with the same layout.
                var lstTbl_8 = new List<DGVGSTSugam>
                {
                    new DGVGSTSugam
                    {
                        SNO= "1",
                        Description= "IGST",
                        Tax = Convert.ToString(objtbl_8.Tax),
                        Intrest = Convert.ToString(objtbl_8.Intrest),
                        Penalty = Convert.ToString(objtbl_8.Penalty) ,
                        Fee = Convert.ToString(objtbl_8.Fee),
                        Other = Convert.ToString(objtbl_8.Other),
                        Total = Convert.ToString(objtbl_8.Total)
                    },
                    new DGVGSTSugam
                    {
                        SNO= "2",
                        Description= "CGST",
                        Tax = Convert.ToString(objtbl_8.Tax),
                        Intrest = Convert.ToString(objtbl_8.Intrest),
                        Penalty = Convert.ToString(objtbl_8.Penalty) ,
                        Fee = Convert.ToString(objtbl_8.Fee),
                        Other = Convert.ToString(objtbl_8.Other),
                        Total = Convert.ToString(objtbl_8.Total)
                    },
                    new DGVGSTSugam
                    {
                        SNO="3",
                        Description= "SGST/UTGST",
                        Tax = Convert.ToString(objtbl_8.Tax),
                        Intrest = Convert.ToString(objtbl_8.Intrest),
                        Penalty = Convert.ToString(objtbl_8.Penalty) ,
                        Fee = Convert.ToString(objtbl_8.Fee),
                        Other = Convert.ToString(objtbl_8.Other),
                        Total = Convert.ToString(objtbl_8.Total)
                    },
                    new DGVGSTSugam
                    {
                        SNO="4",
                        Description= "Cess",
                        Tax = Convert.ToString(objtbl_8.Tax),
                        Intrest = Convert.ToString(objtbl_8.Intrest),
                        Penalty = Convert.ToString(objtbl_8.Penalty) ,
                        Fee = Convert.ToString(objtbl_8.Fee),
                        Other = Convert.ToString(objtbl_8.Other),
                        Total = Convert.ToString(objtbl_8.Total)},
                    new DGVGSTSugam
                    {
                        SNO="5",
                        Description= "Total",
                        Tax = Convert.ToString(objtbl_8.Tax),
                        Intrest = Convert.ToString(objtbl_8.Intrest),
                        Penalty = Convert.ToString(objtbl_8.Penalty) ,
                        Fee = Convert.ToString(objtbl_8.Fee),
                        Other = Convert.ToString(objtbl_8.Other),
                        Total = Convert.ToString(objtbl_8.Total)
                    }
                };

                objGSTSugamDataList.lstTbl_8 = lstTbl_8;

            }
            catch (Exception ex)
            {
                // The message names the class but not the method, unlike the other two loaders,
                // whose messages include their method names.
                FConvert.LogFile("NorvaRaBL", System.DateTime.Now.ToString()+" Sugamw BLStatuatoryReturns : " + ex.Message);
                return new GSTSugamDataList();
            }
            // Reached only after tables 3A to 3D, 4A to 4E, and 5 to 8 are assigned, the same set
            // of lists as the Sahaj loader assigns.
            return objGSTSugamDataList;
        }
        #endregion
    }
}
