/*
 * Shows one outward-summary object as read-only tables in a popup window, and on submit rebuilds a
 * file-summary object from the same sections and serializes it to JSON. The constructor first lays
 * out the columns of nine grids through FGVCreation. It then picks sections out of sec_sum by name
 * and fills the grids through the two BindSummaryData overloads, which find each column by the
 * header text with spaces and '&' removed. The input replaces the default in _GSTSummary only when
 * its sec_sum list is non-null, and btnSubmit_Click works from that field. After the window
 * closes, the caller reads bSubmit and finaljson; Escape and the close button leave bSubmit false.
 */
using System;
using System.Collections.Generic;
using FControls;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Focus.Common.DataStructs;
using TelsaRix.Schema.Models.GSTR1;
using Newtonsoft.Json;

namespace DradeVel.UI
{
    public partial class wndGSTR1Summary : FPopupWindow
    {
        /// <summary>
        /// Set to true only by btnSubmit_Click, after finaljson has been filled and just before the
        /// window closes. A caller can test it to tell a completed submit from an Escape or a
        /// close-button exit.
        /// </summary>
        public bool bSubmit = false;
        /// <summary>
        /// Holds the constructor argument, but only when that argument has a non-null sec_sum. The
        /// submit handler reads gstin, ret_period, chksum and sec_sum from here. The field starts
        /// as a fresh instance, so it is never null before the constructor runs.
        /// </summary>
        Summary_Outward _GSTSummary = new Summary_Outward();
        /// <summary>
        /// Stays empty unless the submit handler finishes. It then holds single-line JSON in which
        /// null members are left out.
        /// </summary>
        public string finaljson = string.Empty;
        /// <summary>
        /// Columns are created for every grid before any data is read, so each grid has its columns
        /// before rows are added. The grids get rows only when sec_sum is non-null; otherwise they
        /// show headers and no rows.
        /// </summary>
        public wndGSTR1Summary(Summary_Outward objSOtw)
        {
            try
            {
                InitializeComponent();
                // PreviewKeyDown is a tunnelling event, so the window sees Escape before a focused
                // grid can handle the key.
                PreviewKeyDown += new KeyEventHandler(HandleKeys);

                // Each header text also becomes the column name once spaces and '&' are removed,
                // e.g. "B2B Value" becomes "B2BValue". That is the name BindSummaryData later
                // writes the matching GSTR1Sum property into.
                FGVCreation(fgB2B, new List<string> { @"B2B Value",@"B2BA Value", @"CDNR Value", @"CDNRA Value" });
                FGVCreation(fgB2CL, new List<string> { @"B2CL Value", @"CDNUR Value" });
                FGVCreation(fgTXPD, new List<string> { @"TXPDA Value", @"AT Value", @"HSN Value" });
                FGVCreation(fgB2CS, new List<string> { @"B2CS Value", @"B2CSA Value" });
                FGVCreation(fgEXP, new List<string> { @"EXP Value", @"EXPA Value" });
                // fgCP and fgStateCode skip the Parameter Name and Description columns (see
                // FGVCreation). Their columns map to CptySum fields, e.g. "Supplier TIN for B2B &
                // CDN" becomes the column "SupplierTINforB2BCDN".
                FGVCreation(fgCP, new List<string> { "Supplier TIN for B2B & CDN", "Invoice Check sum value", "Total Record Count", "Total records value", "Total IGST", "Total CGST", "Total SGST", "Total Cess", "Total taxable value of records" });
                FGVCreation(fgStateCode, new List<string> { "State Code", "Invoice Check sum value", "Total Record Count", "Total records value", "Total IGST", "Total CGST", "Total SGST", "Total Cess", "Total taxable value of records" });
                // A null list gives these grids one Value column bound to sValue. The NIL and
                // DOC_ISSUE rows below fill only that property.
                FGVCreation(fgNIL, null);
                FGVCreation(fgDOC, null);

                // Without this check the section lookups below would throw on a null list. With
                // it, a summary that has no sections opens with empty grids.
                if (objSOtw.sec_sum != null)
                {
                    // Kept for btnSubmit_Click, which rebuilds the output from this field rather
                    // than from the grids.
                    _GSTSummary = objSOtw;
                    // SingleOrDefault throws when a section name appears more than once, and the
                    // exception ends the whole constructor, leaving the grids after this point
                    // unbound. An absent section is shown as an empty one, with zero totals.
                    SecSum objB2B = objSOtw.sec_sum.Where(x => x.sec_nm == "B2B").SingleOrDefault() ?? new SecSum();
                    SecSum objB2BA = objSOtw.sec_sum.Where(x => x.sec_nm == "B2BA").SingleOrDefault() ?? new SecSum();
                    SecSum objCDNR = objSOtw.sec_sum.Where(x => x.sec_nm == "CDNR").SingleOrDefault() ?? new SecSum();
                    SecSum objCDNRA = objSOtw.sec_sum.Where(x => x.sec_nm == "CDNRA").SingleOrDefault() ?? new SecSum();
                    // The grid is transposed: each row is one field of a section and each column
                    // is one section. sPName holds the field name for the hidden column, and
                    // sDescription holds the visible label. Convert.ToString turns each field into
                    // the string the GSTR1Sum value properties take.
                    List<GSTR1Sum> lstB2BDetails = new List<GSTR1Sum>
                    {
                        new GSTR1Sum{ sPName = "sec_nm", sDescription = "Return Section", B2BValue = Convert.ToString(objB2B.sec_nm),B2BAValue = Convert.ToString(objB2BA.sec_nm), CDNRValue = Convert.ToString(objCDNR.sec_nm), CDNRAValue = Convert.ToString(objCDNRA.sec_nm) },
                        new GSTR1Sum{ sPName = "chksum", sDescription = "Invoice Check sum value", B2BValue = Convert.ToString(objB2B.chksum),B2BAValue = Convert.ToString(objB2BA.chksum), CDNRValue = Convert.ToString(objCDNR.chksum), CDNRAValue = Convert.ToString(objCDNRA.chksum)},
                        new GSTR1Sum{ sPName = "ttl_rec", sDescription = "Total Record Count", B2BValue = Convert.ToString(objB2B.ttl_rec),B2BAValue = Convert.ToString(objB2BA.ttl_rec), CDNRValue = Convert.ToString(objCDNR.ttl_rec), CDNRAValue = Convert.ToString(objCDNRA.ttl_rec)},
                        new GSTR1Sum{ sPName = "ttl_val", sDescription = "Total records value", B2BValue = Convert.ToString(objB2B.ttl_val),B2BAValue = Convert.ToString(objB2BA.ttl_val), CDNRValue = Convert.ToString(objCDNR.ttl_val), CDNRAValue = Convert.ToString(objCDNRA.ttl_val)},
                        new GSTR1Sum{ sPName = "ttl_igst", sDescription = "Total IGST", B2BValue = Convert.ToString(objB2B.ttl_igst),B2BAValue = Convert.ToString(objB2BA.ttl_igst), CDNRValue = Convert.ToString(objCDNR.ttl_igst), CDNRAValue = Convert.ToString(objCDNRA.ttl_igst)},
                        new GSTR1Sum{ sPName = "ttl_cgst", sDescription = "Total CGST", B2BValue = Convert.ToString(objB2B.ttl_cgst),B2BAValue = Convert.ToString(objB2BA.ttl_cgst), CDNRValue = Convert.ToString(objCDNR.ttl_cgst), CDNRAValue = Convert.ToString(objCDNRA.ttl_cgst)},
                        new GSTR1Sum{ sPName = "ttl_sgst", sDescription = "Total SGST", B2BValue = Convert.ToString(objB2B.ttl_sgst),B2BAValue = Convert.ToString(objB2BA.ttl_sgst), CDNRValue = Convert.ToString(objCDNR.ttl_sgst), CDNRAValue = Convert.ToString(objCDNRA.ttl_sgst)  },
                        new GSTR1Sum{ sPName = "ttl_cess", sDescription = "Total Cess", B2BValue = Convert.ToString(objB2B.ttl_cess),B2BAValue = Convert.ToString(objB2BA.ttl_cess), CDNRValue = Convert.ToString(objCDNR.ttl_cess), CDNRAValue = Convert.ToString(objCDNRA.ttl_cess)},
                        new GSTR1Sum{ sPName = "ttl_tax", sDescription = "Total taxable value of records", B2BValue = Convert.ToString(objB2B.ttl_tax),B2BAValue = Convert.ToString(objB2BA.ttl_tax), CDNRValue = Convert.ToString(objCDNR.ttl_tax), CDNRAValue = Convert.ToString(objCDNRA.ttl_tax)}
                    };
                    // The same rule applies here: B2CL and CDNUR must each occur at most once.
                    SecSum objB2CL = objSOtw.sec_sum.Where(x => x.sec_nm == "B2CL").SingleOrDefault() ?? new SecSum();
                    SecSum objCDNUR = objSOtw.sec_sum.Where(x => x.sec_nm == "CDNUR").SingleOrDefault() ?? new SecSum();

                    // The same nine rows as the B2B table, with B2CL and CDNUR as its two columns.
                    List<GSTR1Sum> lstB2CLDetails = new List<GSTR1Sum>
                    {
                        new GSTR1Sum{ sPName = "sec_nm", sDescription = "Return Section", B2CLValue = Convert.ToString(objB2CL.sec_nm),  CDNURValue = Convert.ToString(objCDNUR.sec_nm) },
                        new GSTR1Sum{ sPName = "chksum", sDescription = "Invoice Check sum value", B2CLValue = Convert.ToString(objB2CL.chksum),  CDNURValue = Convert.ToString(objCDNUR.chksum)},
                        new GSTR1Sum{ sPName = "ttl_rec", sDescription = "Total Record Count", B2CLValue = Convert.ToString(objB2CL.ttl_rec),  CDNURValue = Convert.ToString(objCDNUR.ttl_rec)},
                        new GSTR1Sum{ sPName = "ttl_val", sDescription = "Total records value", B2CLValue = Convert.ToString(objB2CL.ttl_val),  CDNURValue = Convert.ToString(objCDNUR.ttl_val)},
                        new GSTR1Sum{ sPName = "ttl_igst", sDescription = "Total IGST", B2CLValue = Convert.ToString(objB2CL.ttl_igst), CDNURValue = Convert.ToString(objCDNUR.ttl_igst)},
                        new GSTR1Sum{ sPName = "ttl_cgst", sDescription = "Total CGST", B2CLValue = Convert.ToString(objB2CL.ttl_cgst),  CDNURValue = Convert.ToString(objCDNUR.ttl_cgst)},
                        new GSTR1Sum{ sPName = "ttl_sgst", sDescription = "Total SGST", B2CLValue = Convert.ToString(objB2CL.ttl_sgst),  CDNURValue = Convert.ToString(objCDNUR.ttl_sgst) },
                        new GSTR1Sum{ sPName = "ttl_cess", sDescription = "Total Cess", B2CLValue = Convert.ToString(objB2CL.ttl_cess),  CDNURValue = Convert.ToString(objCDNUR.ttl_cess)},
                        new GSTR1Sum{ sPName = "ttl_tax", sDescription = "Total taxable value of records", B2CLValue = Convert.ToString(objB2CL.ttl_tax),  CDNURValue = Convert.ToString(objCDNUR.ttl_tax)}
                    };
                    // Only the section named "TXPDA" fills the column headed "TXPDA Value". AT and
                    // HSN fill the other two columns of this grid.
                    SecSum objTXPD = objSOtw.sec_sum.Where(x => x.sec_nm == "TXPDA").SingleOrDefault() ?? new SecSum();
                    SecSum objAT = objSOtw.sec_sum.Where(x => x.sec_nm == "AT").SingleOrDefault() ?? new SecSum();
                    SecSum objHSN = objSOtw.sec_sum.Where(x => x.sec_nm == "HSN").SingleOrDefault() ?? new SecSum();

                    List<GSTR1Sum> lstTXPDDetails = new List<GSTR1Sum>
                    {
                        new GSTR1Sum{ sPName = "sec_nm", sDescription = "Return Section", TXPDAValue = Convert.ToString(objTXPD.sec_nm),  ATValue = Convert.ToString(objAT.sec_nm), HSNValue = Convert.ToString(objHSN.sec_nm) },
                        new GSTR1Sum{ sPName = "chksum", sDescription = "Invoice Check sum value",TXPDAValue = Convert.ToString(objTXPD.chksum),  ATValue = Convert.ToString(objAT.chksum), HSNValue = Convert.ToString(objHSN.chksum) },
                        new GSTR1Sum{ sPName = "ttl_rec", sDescription = "Total Record Count",TXPDAValue = Convert.ToString(objTXPD.ttl_rec),  ATValue = Convert.ToString(objAT.ttl_rec), HSNValue = Convert.ToString(objHSN.ttl_rec) },
                        new GSTR1Sum{ sPName = "ttl_val", sDescription = "Total records value",TXPDAValue = Convert.ToString(objTXPD.ttl_val),  ATValue = Convert.ToString(objAT.ttl_val), HSNValue = Convert.ToString(objHSN.ttl_val) },
                        new GSTR1Sum{ sPName = "ttl_igst", sDescription = "Total IGST",TXPDAValue = Convert.ToString(objTXPD.ttl_igst), ATValue = Convert.ToString(objAT.ttl_igst), HSNValue = Convert.ToString(objHSN.ttl_igst) },
                        new GSTR1Sum{ sPName = "ttl_cgst", sDescription = "Total CGST",TXPDAValue = Convert.ToString(objTXPD.ttl_cgst),  ATValue = Convert.ToString(objAT.ttl_cgst), HSNValue = Convert.ToString(objHSN.ttl_cgst) },
                        new GSTR1Sum{ sPName = "ttl_sgst", sDescription = "Total SGST",TXPDAValue = Convert.ToString(objTXPD.ttl_sgst),  ATValue = Convert.ToString(objAT.ttl_sgst), HSNValue = Convert.ToString(objHSN.ttl_sgst)},
                        new GSTR1Sum{ sPName = "ttl_cess", sDescription = "Total Cess",TXPDAValue = Convert.ToString(objTXPD.ttl_cess),  ATValue = Convert.ToString(objAT.ttl_cess), HSNValue = Convert.ToString(objHSN.ttl_cess) },
                        new GSTR1Sum{ sPName = "ttl_tax", sDescription = "Total taxable value of records",TXPDAValue = Convert.ToString(objTXPD.ttl_tax),  ATValue = Convert.ToString(objAT.ttl_tax), HSNValue = Convert.ToString(objHSN.ttl_tax) }
                    };
                    // This table has eight rows: there is no ttl_val row. sec_nm and chksum are
                    // assigned without Convert.ToString, so they already have the string type the
                    // cells take.
                    SecSum objB2CS = objSOtw.sec_sum.Where(x => x.sec_nm == "B2CS").SingleOrDefault() ?? new SecSum();
                    SecSum objB2CSA = objSOtw.sec_sum.Where(x => x.sec_nm == "B2CSA").SingleOrDefault() ?? new SecSum();

                    List<GSTR1Sum> lstB2CSDetails = new List<GSTR1Sum>
                    {
                        new GSTR1Sum{ sPName = "sec_nm", sDescription = "Return Section", B2CSValue = objB2CS.sec_nm,  B2CSAValue = objB2CSA.sec_nm  },
                        new GSTR1Sum{ sPName = "chksum", sDescription = "Invoice Check sum value", B2CSValue = objB2CS.chksum, B2CSAValue = objB2CSA.chksum},
                        new GSTR1Sum{ sPName = "ttl_rec", sDescription = "Total Record Count", B2CSValue = Convert.ToString(objB2CS.ttl_rec), B2CSAValue = Convert.ToString(objB2CSA.ttl_rec) },
                        new GSTR1Sum{ sPName = "ttl_igst", sDescription = "Total IGST",B2CSValue = Convert.ToString(objB2CS.ttl_igst), B2CSAValue = Convert.ToString(objB2CSA.ttl_igst)},
                        new GSTR1Sum{ sPName = "ttl_cgst", sDescription = "Total CGST", B2CSValue = Convert.ToString(objB2CS.ttl_cgst), B2CSAValue = Convert.ToString(objB2CSA.ttl_cgst)},
                        new GSTR1Sum{ sPName = "ttl_sgst", sDescription = "Total SGST", B2CSValue =Convert.ToString(objB2CS.ttl_sgst), B2CSAValue = Convert.ToString(objB2CSA.ttl_sgst) },
                        new GSTR1Sum{ sPName = "ttl_cess", sDescription = "Total Cess",B2CSValue = Convert.ToString(objB2CS.ttl_cess), B2CSAValue = Convert.ToString(objB2CSA.ttl_cess) },
                        new GSTR1Sum{ sPName = "ttl_tax", sDescription = "Total taxable value of records",B2CSValue = Convert.ToString(objB2CS.ttl_tax),  B2CSAValue = Convert.ToString(objB2CSA.ttl_tax) }
                    };

                    // This table has six rows: no CGST, SGST or Cess rows are built for the two
                    // export sections.
                    SecSum objEXP = objSOtw.sec_sum.Where(x => x.sec_nm == "EXP").SingleOrDefault() ?? new SecSum();
                    SecSum objEXPA = objSOtw.sec_sum.Where(x => x.sec_nm == "EXPA").SingleOrDefault() ?? new SecSum();

                    List<GSTR1Sum> lstEXPDetails = new List<GSTR1Sum>
                    {
                        new GSTR1Sum{ sPName = "sec_nm", sDescription = "Return Section", EXPValue = Convert.ToString(objEXP.sec_nm),  EXPAValue = Convert.ToString(objEXPA.sec_nm)  },
                        new GSTR1Sum{ sPName = "chksum", sDescription = "Invoice Check sum value", EXPValue = Convert.ToString(objEXP.chksum), EXPAValue = Convert.ToString(objEXPA.chksum) },
                        new GSTR1Sum{ sPName = "ttl_rec", sDescription = "Total Record Count", EXPValue = Convert.ToString(objEXP.ttl_rec), EXPAValue = Convert.ToString(objEXPA.ttl_rec) },
                        new GSTR1Sum{ sPName = "ttl_val", sDescription = "Total records value",EXPValue = Convert.ToString(objEXP.ttl_val), EXPAValue = Convert.ToString(objEXPA.ttl_val) },
                        new GSTR1Sum{ sPName = "ttl_igst", sDescription = "Total IGST",EXPValue = Convert.ToString(objEXP.ttl_igst), EXPAValue = Convert.ToString(objEXPA.ttl_igst)},
                        new GSTR1Sum{ sPName = "ttl_tax", sDescription = "Total taxable value of records",EXPValue = Convert.ToString(objEXP.ttl_tax), EXPAValue = Convert.ToString(objEXPA.ttl_tax)  }
                    };
                    // Each CptySum becomes one row of fgCP or fgStateCode. The lists start empty,
                    // so a summary without counterparty data binds no rows to these grids.
                    List<CptySum> lstCODetails = new List<CptySum>();
                    List<CptySum> lstSCDetails = new List<CptySum>();

                    // The counterparty grid takes the names B2B, B2BA, CDNR, CDNRA, AT and ATA. A
                    // section whose cpty_sum is null adds nothing.
                    List<List<CptySum>> sumB2ACount = objSOtw.sec_sum.Where(x => x.sec_nm == "B2B" || x.sec_nm == "B2BA" || x.sec_nm == "CDNR" || x.sec_nm == "CDNRA" || x.sec_nm == "AT" || x.sec_nm == "ATA").Select(y => y.cpty_sum).ToList();
                    // Entries are appended in sec_sum order, and each section's counterparties
                    // keep their own order. For example, a B2B section with 2 counterparties
                    // followed by a CDNR section with 3 gives 5 rows, B2B first.
                    if (sumB2ACount != null)
                    {
                        for (int i = 0; i < sumB2ACount.Count(); i++)
                        {
                            if (sumB2ACount[i] != null)
                                lstCODetails = lstCODetails.Concat(sumB2ACount[i].ToList()).ToList();
                        }
                    }

                    // The same variable is reused for the state-code grid. Here it collects the
                    // counterparty lists of B2CL, B2CLA, B2CS and B2CSA, again skipping null
                    // lists.
                    sumB2ACount = objSOtw.sec_sum.Where(x => x.sec_nm == "B2CL" || x.sec_nm == "B2CLA" || x.sec_nm == "B2CS" || x.sec_nm == "B2CSA").Select(y => y.cpty_sum).ToList();

                    if (sumB2ACount != null)
                    {
                        for (int i = 0; i < sumB2ACount.Count(); i++)
                        {
                            if (sumB2ACount[i] != null)
                                lstSCDetails = lstSCDetails.Concat(sumB2ACount[i].ToList()).ToList();
                        }
                    }

                    // A missing DOC_ISSUE section is replaced by a new SecSum, so the three
                    // document counts show whatever that new instance holds.
                    SecSum objDOC = objSOtw.sec_sum.Where(x => x.sec_nm == "DOC_ISSUE").SingleOrDefault() ?? new SecSum();
                    List<GSTR1Sum> lstDOCDetails = new List<GSTR1Sum>
                    {
                        new GSTR1Sum{ sPName = "sec_nm", sDescription = "Return Section", sValue = objDOC.sec_nm  },
                        new GSTR1Sum{ sPName = "chksum", sDescription = "Invoice Check sum value", sValue = objDOC.chksum },
                        new GSTR1Sum{ sPName = "ttl_doc_issued", sDescription = "Total document Issued", sValue = objDOC.ttl_doc_issued.ToString() },
                        new GSTR1Sum{ sPName = "ttl_doc_cancelled", sDescription = "Total Document Cancelled",sValue = objDOC.ttl_doc_cancelled.ToString()},
                        new GSTR1Sum{ sPName = "net_doc_issued", sDescription = "Net Document Issued", sValue = objDOC.net_doc_issued.ToString()  }
                    };

                    // The NIL table uses the same single Value column. Its three amount rows
                    // replace the tax totals the other tables show.
                    SecSum objNIL = objSOtw.sec_sum.Where(x => x.sec_nm == "NIL").SingleOrDefault() ?? new SecSum();
                    List<GSTR1Sum> lstNILDetails = new List<GSTR1Sum>
                    {
                        new GSTR1Sum{ sPName = "sec_nm", sDescription = "Return Section", sValue = objNIL.sec_nm  },
                        new GSTR1Sum{ sPName = "chksum", sDescription = "Invoice Check sum value",  sValue = objNIL.chksum},
                        new GSTR1Sum{ sPName = "ttl_nilsup_amt", sDescription = "Total Nil rated outward supplies", sValue = objNIL.ttl_nilsup_amt.ToString() },
                        new GSTR1Sum{ sPName = "ttl_expt_amt", sDescription = "Total Exempted outward supplies", sValue = objNIL.ttl_expt_amt.ToString() },
                        new GSTR1Sum{ sPName = "ttl_ngsup_amt", sDescription = "Total Non GST outward supplies",sValue = objNIL.ttl_ngsup_amt.ToString()  }
                    };

                    // Each call writes only to its own grid and numbers rows from 0. That
                    // numbering is correct because every grid was just rebuilt by FGVCreation and
                    // has no rows yet.
                    BindSummaryData(fgB2B, lstB2BDetails);
                    BindSummaryData(fgB2CL, lstB2CLDetails);
                    BindSummaryData(fgTXPD, lstTXPDDetails);
                    BindSummaryData(fgB2CS, lstB2CSDetails);
                    BindSummaryData(fgEXP, lstEXPDetails);
                    BindSummaryData(fgCP, lstCODetails);
                    BindSummaryData(fgStateCode, lstSCDetails);
                    BindSummaryData(fgNIL, lstNILDetails);
                    BindSummaryData(fgDOC, lstDOCDetails);
                }
            }
            catch (Exception EX)
            {
                // The try block covers the whole constructor. After an exception the window still
                // opens, with only the grids bound before the failure filled; the message is also
                // logged with a timestamp and the method name.
                FMessageBox.Show(EX.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR1Summary] wndGSTR1Summary : " + EX.Message.ToString());
            }
        }

        /// <summary>
        /// Escape closes the window without touching bSubmit or finaljson, so the caller sees the
        /// same result as a cancel.
        /// </summary>
        private void HandleKeys(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Rebuilds the output from _GSTSummary, not from the grids. Sections are gathered in seven
        /// fixed groups, and each group copies only the fields listed in its block. Output order
        /// follows the groups, and within a group it follows sec_sum order.
        /// </summary>
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When there are no sections, nothing is built, bSubmit stays false and the window
                // stays open.
                if (_GSTSummary.sec_sum != null)
                {
                    File_Summary gstr1Final = new File_Summary();
                    List<Section_Summary> lstSection_Summary = new List<Section_Summary>();

                    // The return-level header fields are copied unchanged from the input summary.
                    gstr1Final.gstin = _GSTSummary.gstin;
                    gstr1Final.ret_period = _GSTSummary.ret_period;
                    gstr1Final.chksum = _GSTSummary.chksum;

                    List<SecSum> lstSecSum;
                    // First group: every tax total is copied. Counterparty entries are copied
                    // keyed by ctin. When no section matches, the group adds nothing.
                    lstSecSum = _GSTSummary.sec_sum.Where(x => x.sec_nm == "B2B" || x.sec_nm == "B2BA" || x.sec_nm == "CDNR" || x.sec_nm == "CDNRA").ToList();
                    if (lstSecSum != null && lstSecSum.Count > 0)
                    {
                        foreach (SecSum objSecSum1 in lstSecSum)
                        {
                            SecSum objNewSecSum1 = objSecSum1;
                            if (objNewSecSum1 != null)
                            {
                                Section_Summary Invss = new Section_Summary();
                                Invss.sec_nm = objNewSecSum1.sec_nm;
                                Invss.chksum = objNewSecSum1.chksum;
                                Invss.ttl_rec = objNewSecSum1.ttl_rec;
                                Invss.ttl_val = objNewSecSum1.ttl_val;
                                Invss.ttl_igst = objNewSecSum1.ttl_igst;
                                Invss.ttl_cgst = objNewSecSum1.ttl_cgst;
                                Invss.ttl_sgst = objNewSecSum1.ttl_sgst;
                                Invss.ttl_cess = objNewSecSum1.ttl_cess;
                                Invss.ttl_tax = objNewSecSum1.ttl_tax;


                                // When cpty_sum is null the property is not assigned, so it keeps
                                // whatever a new Section_Summary holds. That is the value
                                // serialization sees.
                                if (objNewSecSum1.cpty_sum != null)
                                {
                                    List<CounterParty_Summary> CPass = new List<CounterParty_Summary>();
                                    foreach (var counter in objNewSecSum1.cpty_sum)
                                    {
                                        // Entries in this group carry ctin and never state_cd. The
                                        // second group does the reverse.
                                        CPass.Add(new CounterParty_Summary
                                        {
                                            ctin = counter.ctin,
                                            chksum = counter.chksum,
                                            ttl_rec = counter.ttl_rec,
                                            ttl_val = counter.ttl_val,
                                            ttl_igst = counter.ttl_igst,
                                            ttl_cgst = counter.ttl_cgst,
                                            ttl_sgst = counter.ttl_sgst,
                                            ttl_cess = counter.ttl_cess,
                                            ttl_tax = counter.ttl_tax
                                        });
                                    }
                                    Invss.cpty_sum = CPass;
                                }
                                lstSection_Summary.Add(Invss);
                            }
                        }
                    }
                    // Second group: counterparty entries are copied keyed by state_cd instead of
                    // ctin.
                    lstSecSum = _GSTSummary.sec_sum.Where(x => x.sec_nm == "B2CL" || x.sec_nm == "B2CLA" || x.sec_nm == "CDNUR" || x.sec_nm == "CDNURA").ToList();
                    if (lstSecSum != null && lstSecSum.Count > 0)
                    {

                        foreach (SecSum objSecSum1 in lstSecSum)
                        {
                            SecSum objNewSecSum1 = objSecSum1;
                            if (objNewSecSum1 != null)
                            {


                                Section_Summary Invss = new Section_Summary();
                                Invss.sec_nm = objNewSecSum1.sec_nm;
                                Invss.chksum = objNewSecSum1.chksum;
                                Invss.ttl_rec = objNewSecSum1.ttl_rec;
                                Invss.ttl_val = objNewSecSum1.ttl_val;
                                // Only CDNURA copies CGST and SGST. For B2CL, B2CLA and CDNUR
                                // those two properties keep the values of a new Section_Summary,
                                // and they drop out of the JSON when those values are null.
                                if (objNewSecSum1.sec_nm == "CDNURA")
                                {
                                    Invss.ttl_cgst = objNewSecSum1.ttl_cgst;
                                    Invss.ttl_sgst = objNewSecSum1.ttl_sgst;
                                }
                                Invss.ttl_igst = objNewSecSum1.ttl_igst;
                                Invss.ttl_cess = objNewSecSum1.ttl_cess;
                                Invss.ttl_tax = objNewSecSum1.ttl_tax;
                                if (objNewSecSum1.cpty_sum != null)
                                {
                                    List<CounterParty_Summary> CPass = new List<CounterParty_Summary>();
                                    foreach (var counter in objNewSecSum1.cpty_sum)
                                    {
                                        CPass.Add(new CounterParty_Summary
                                        {
                                            state_cd = counter.state_cd,
                                            chksum = counter.chksum,
                                            ttl_rec = counter.ttl_rec,
                                            ttl_val = counter.ttl_val,
                                            ttl_igst = counter.ttl_igst,
                                            ttl_cgst = counter.ttl_cgst,
                                            ttl_sgst = counter.ttl_sgst,
                                            ttl_cess = counter.ttl_cess,
                                            ttl_tax = counter.ttl_tax
                                        });
                                    }
                                    Invss.cpty_sum = CPass;
                                }
                                lstSection_Summary.Add(Invss);
                            }
                        }
                    }
                    // Third group: the totals are copied, but cpty_sum is never copied here, even
                    // when the input section has one.
                    lstSecSum = _GSTSummary.sec_sum.Where(x => x.sec_nm == "TXPD" || x.sec_nm == "TXPDA" || x.sec_nm == "AT" || x.sec_nm == "ATA" || x.sec_nm == "HSN").ToList();
                    if (lstSecSum != null && lstSecSum.Count > 0)
                    {


                        foreach (SecSum objSecSum1 in lstSecSum)
                        {
                            SecSum objNewSecSum1 = objSecSum1;
                            if (objNewSecSum1 != null)
                            {
                                Section_Summary Invss = new Section_Summary();
                                Invss.sec_nm = objNewSecSum1.sec_nm;
                                Invss.chksum = objNewSecSum1.chksum;
                                Invss.ttl_rec = objNewSecSum1.ttl_rec;
                                Invss.ttl_val = objNewSecSum1.ttl_val;
                                Invss.ttl_igst = objNewSecSum1.ttl_igst;
                                Invss.ttl_cgst = objNewSecSum1.ttl_cgst;
                                Invss.ttl_sgst = objNewSecSum1.ttl_sgst;
                                Invss.ttl_cess = objNewSecSum1.ttl_cess;
                                Invss.ttl_tax = objNewSecSum1.ttl_tax;
                                lstSection_Summary.Add(Invss);
                            }
                        }
                    }
                    
                    // B2CS and B2CSA copy every total but no counterparty data. In the display
                    // above, however, their counterparties are shown in the state-code grid.
                    lstSecSum = _GSTSummary.sec_sum.Where(x => x.sec_nm == "B2CS" || x.sec_nm == "B2CSA").ToList();
                    if (lstSecSum != null && lstSecSum.Count > 0)
                    {


                        foreach (SecSum objSecSum1 in lstSecSum)
                        {
                            SecSum objNewSecSum1 = objSecSum1;
                            if (objNewSecSum1 != null)
                            {
                                Section_Summary Invss = new Section_Summary();
                                Invss.sec_nm = objNewSecSum1.sec_nm;
                                Invss.chksum = objNewSecSum1.chksum;
                                Invss.ttl_rec = objNewSecSum1.ttl_rec;
                                Invss.ttl_val = objNewSecSum1.ttl_val;
                                Invss.ttl_igst = objNewSecSum1.ttl_igst;
                                Invss.ttl_cgst = objNewSecSum1.ttl_cgst;
                                Invss.ttl_sgst = objNewSecSum1.ttl_sgst;
                                Invss.ttl_cess = objNewSecSum1.ttl_cess;
                                Invss.ttl_tax = objNewSecSum1.ttl_tax;

                                lstSection_Summary.Add(Invss);
                            }
                        }
                    }
                    
                    // EXP copies IGST but not CGST or SGST; only EXPA also copies those two. Cess
                    // and the taxable total are copied for both.
                    lstSecSum = _GSTSummary.sec_sum.Where(x => x.sec_nm == "EXP" || x.sec_nm == "EXPA").ToList();
                    if (lstSecSum != null && lstSecSum.Count > 0)
                    {

                        foreach (SecSum objSecSum1 in lstSecSum)
                        {
                            SecSum objNewSecSum1 = objSecSum1;
                            if (objNewSecSum1 != null)
                            {
                                Section_Summary Invss = new Section_Summary();
                                Invss.sec_nm = objNewSecSum1.sec_nm;
                                Invss.chksum = objNewSecSum1.chksum;
                                Invss.ttl_rec = objNewSecSum1.ttl_rec;
                                Invss.ttl_val = objNewSecSum1.ttl_val;
                                Invss.ttl_igst = objNewSecSum1.ttl_igst;
                                if (objNewSecSum1.sec_nm == "EXPA")
                                {
                                    Invss.ttl_cgst = objNewSecSum1.ttl_cgst;
                                    Invss.ttl_sgst = objNewSecSum1.ttl_sgst;
                                }
                                Invss.ttl_cess = objNewSecSum1.ttl_cess;
                                Invss.ttl_tax = objNewSecSum1.ttl_tax;
                                lstSection_Summary.Add(Invss);
                            }

                        }
                    }

                    // NIL copies the name, checksum and record count plus the three supply
                    // amounts. No tax totals are copied.
                    lstSecSum = _GSTSummary.sec_sum.Where(x => x.sec_nm == "NIL").ToList();
                    if (lstSecSum != null && lstSecSum.Count > 0)
                    {

                        foreach (SecSum objSecSum1 in lstSecSum)
                        {
                            SecSum objNewSecSum1 = objSecSum1;
                            if (objNewSecSum1 != null)
                            {
                                Section_Summary Invss = new Section_Summary();
                                Invss.sec_nm = objNewSecSum1.sec_nm;
                                Invss.chksum = objNewSecSum1.chksum;
                                Invss.ttl_rec = objNewSecSum1.ttl_rec;
                                Invss.ttl_nilsup_amt = objNewSecSum1.ttl_nilsup_amt;
                                Invss.ttl_expt_amt = objNewSecSum1.ttl_expt_amt;
                                Invss.ttl_ngsup_amt = objNewSecSum1.ttl_ngsup_amt;

                                lstSection_Summary.Add(Invss);
                            }
                        }
                    }

                    // DOC_ISSUE copies the three document counts in place of the tax totals.
                    lstSecSum = _GSTSummary.sec_sum.Where(x => x.sec_nm == "DOC_ISSUE").ToList();
                    if (lstSecSum != null && lstSecSum.Count > 0)
                    {
                        foreach (SecSum objSecSum1 in lstSecSum)
                        {
                            SecSum objNewSecSum1 = objSecSum1;
                            if (objNewSecSum1 != null)
                            {
                                Section_Summary Invss = new Section_Summary();
                                Invss.sec_nm = objNewSecSum1.sec_nm;
                                Invss.chksum = objNewSecSum1.chksum;
                                Invss.ttl_rec = objNewSecSum1.ttl_rec;
                                Invss.ttl_doc_issued = objNewSecSum1.ttl_doc_issued;
                                Invss.ttl_doc_cancelled = objNewSecSum1.ttl_doc_cancelled;
                                Invss.net_doc_issued = objNewSecSum1.net_doc_issued;

                                lstSection_Summary.Add(Invss);
                            }

                        }
                    }
                    // A section whose name is in none of the seven groups is left out of the
                    // output.
                    gstr1Final.sec_sum = lstSection_Summary;
                    // Formatting.None gives single-line JSON. NullValueHandling.Ignore omits every
                    // member whose value is null, so properties left unassigned above are absent
                    // from the JSON rather than written as null.
                    finaljson = JsonConvert.SerializeObject(gstr1Final, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    // The flag is set only after serialization succeeds. If serialization throws,
                    // the catch runs instead, bSubmit stays false and the window remains open.
                    bSubmit = true;
                    Close();
                }

            }
            catch (Exception EX)
            {
                // The error is shown and logged with a timestamp and a method tag. Nothing is
                // rethrown, so the caller only sees bSubmit still false.
                FMessageBox.Show(EX.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR1Summary] btnSubmit_Click() : " + EX.Message.ToString());
            }

        }
        /// <summary>
        /// Closes the window without setting bSubmit, just as Escape does.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Rebuilds a grid's columns from scratch. Grids other than fgCP and fgStateCode get a
        /// hidden field-name column and a Description column. After that comes either one Value
        /// column (null list) or one column per header text. Every column is read-only text, and
        /// its name is the header with spaces and '&amp;' removed.
        /// </summary>
        private void FGVCreation(FGrid fgv, List<string> lstCol)
        {
            try
            {
                fgv.Columns.Clear();

                if (fgv.GridRows > 0)
                {
                    fgv.Columns.Clear();
                }

                GridColumnDetails gridclmdetails = null;
                // Compares object references with the two counterparty grids. Those grids hold one
                // row per counterparty, so they have no field-name or description columns.
                if (fgv != fgCP && fgv != fgStateCode)
                {
                    // Hidden column holding the GSTR1Sum field key (sPName), next to the visible
                    // Description column.
                    gridclmdetails = new GridColumnDetails
                    {
                        HeaderText = "Parameter Name",
                        DataPropertyname = "sPName",
                        Name = "sPName",
                        ColumnType = GridColumnType.Text,
                        ColumnAlignment = ColumnAlignment.Left,
                        DataType = ColumnDataType.String,
                        ReadOnly = true,
                        Hidden = true,
                        Width = 50

                    };
                    fgv.AddColumnToGrid(gridclmdetails);

                    gridclmdetails = new GridColumnDetails
                    {
                        HeaderText = "Description",
                        DataPropertyname = "sDescription",
                        Name = "sDescription",
                        ColumnType = GridColumnType.Text,
                        ColumnAlignment = ColumnAlignment.Left,
                        DataType = ColumnDataType.String,
                        ReadOnly = true,
                        Width = 220

                    };
                    fgv.AddColumnToGrid(gridclmdetails);
                }
                // A null list means a one-value-per-row table, as used for NIL and DOC_ISSUE.
                if (lstCol == null)
                {
                    gridclmdetails = new GridColumnDetails
                    {
                        HeaderText = "Value",
                        DataPropertyname = "sValue",
                        Name = "sValue",
                        ColumnType = GridColumnType.Text,
                        ColumnAlignment = ColumnAlignment.Left,
                        DataType = ColumnDataType.String,
                        ReadOnly = true,
                        Width = 180

                    };
                    fgv.AddColumnToGrid(gridclmdetails);
                }
                else
                {
                    // The name is derived from the header. For example, "Invoice Check sum value"
                    // becomes "InvoiceChecksumvalue", which is the exact name the CptySum overload
                    // of BindSummaryData writes to.
                    for (int i = 0; i < lstCol.Count(); i++)
                    {
                        gridclmdetails = new GridColumnDetails
                        {
                            HeaderText = lstCol[i],
                            DataPropertyname = lstCol[i].Replace(" ", @"").Replace("&", ""),
                            Name = lstCol[i].Replace(" ", @"").Replace("&", ""),
                            ColumnType = GridColumnType.Text,
                            ColumnAlignment = ColumnAlignment.Left,
                            DataType = ColumnDataType.String,
                            ReadOnly = true,
                            Width = 180

                        };
                        fgv.AddColumnToGrid(gridclmdetails);
                    }
                }
                // Users cannot add, delete or select individual cells, and serial numbers appear
                // in the row header.
                fgv.AllowUserToAddRows = false;
                fgv.AllowUserToDeleteRows = false;
                fgv.CellSelection = false;
                fgv.RowHeaderVisible = true;
                fgv.ShowSerialNumber = true;
                // Called once, after all columns are added and before any row is written.
                fgv.DataBind();
            }
            catch (Exception EX)
            {
                FMessageBox.Show(EX.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR1Summary] FGVCreation1to5 : " + EX.Message.ToString());
            }
        }

        /// <summary>
        /// Appends one row for each GSTR1Sum, in list order, and writes each property into its
        /// column when that column exists. Row i is filled by index right after being added, so the
        /// grid must start with no rows. An empty list adds nothing. A null list throws on Count(),
        /// and the catch below shows and logs that error.
        /// </summary>
        private void BindSummaryData(FGrid fgv, List<GSTR1Sum> lstDetails)
        {
            try
            {
                if (lstDetails.Count() > 0)
                {
                    // The grid's column list is split on commas. Each test below writes a property
                    // only when its text appears in that list, so one method serves grids with
                    // different column sets.
                    List<string> lstClms = fgv.ColumnNames.Split(',').ToList();
                    for (int i = 0; i < lstDetails.Count(); i++)
                    {
                        // The row is added before SetCellText so that row index i exists when its
                        // cells are written.
                        fgv.AddRowToGrid();

                        if (lstClms.Where(x => x == "Parameter Name").Count() > 0)
                            fgv.SetCellText(i, "sPName", lstDetails[i].sPName);
                        if (lstClms.Where(x => x == "Description").Count() > 0)
                            fgv.SetCellText(i, "sDescription", lstDetails[i].sDescription);

                        if (lstClms.Where(x => x == "Value").Count() > 0)
                            fgv.SetCellText(i, "sValue", lstDetails[i].sValue);

                        // The section-value properties come last. A grid fills only the ones whose
                        // header text appears in its column list, e.g. fgB2CS gets B2CSValue and
                        // B2CSAValue.
                        if (lstClms.Where(x => x == "B2B Value").Count() > 0)
                            fgv.SetCellText(i, "B2BValue", lstDetails[i].B2BValue);
                        if (lstClms.Where(x => x == "B2BA Value").Count() > 0)
                            fgv.SetCellText(i, "B2BAValue", lstDetails[i].B2BAValue);
                        if (lstClms.Where(x => x == "CDNR Value").Count() > 0)
                            fgv.SetCellText(i, "CDNRValue", lstDetails[i].CDNRValue);

                        if (lstClms.Where(x => x == "CDNRA Value").Count() > 0)
                            fgv.SetCellText(i, "CDNRAValue", lstDetails[i].CDNRAValue);

                        if (lstClms.Where(x => x == "B2CL Value").Count() > 0)
                            fgv.SetCellText(i, "B2CLValue", lstDetails[i].B2CLValue);
                        if (lstClms.Where(x => x == "CDNUR Value").Count() > 0)
                            fgv.SetCellText(i, "CDNURValue", lstDetails[i].CDNURValue);

                        if (lstClms.Where(x => x == "TXPDA Value").Count() > 0)
                            fgv.SetCellText(i, "TXPDAValue", lstDetails[i].TXPDAValue);
                        if (lstClms.Where(x => x == "AT Value").Count() > 0)
                            fgv.SetCellText(i, "ATValue", lstDetails[i].ATValue);
                        if (lstClms.Where(x => x == "HSN Value").Count() > 0)
                            fgv.SetCellText(i, "HSNValue", lstDetails[i].HSNValue);

                        if (lstClms.Where(x => x == "B2CS Value").Count() > 0)
                            fgv.SetCellText(i, "B2CSValue", lstDetails[i].B2CSValue);
                        if (lstClms.Where(x => x == "B2CSA Value").Count() > 0)
                            fgv.SetCellText(i, "B2CSAValue", lstDetails[i].B2CSAValue);

                        if (lstClms.Where(x => x == "EXP Value").Count() > 0)
                            fgv.SetCellText(i, "EXPValue", lstDetails[i].EXPValue);
                        if (lstClms.Where(x => x == "EXPA Value").Count() > 0)
                            fgv.SetCellText(i, "EXPAValue", lstDetails[i].EXPAValue);
                    }
                }
            }
            catch (Exception EX)
            {
                FMessageBox.Show(EX.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR1Summary] BindSummaryData() : " + EX.Message.ToString());
            }
        }

        /// <summary>
        /// Same row-by-row pattern, for counterparty entries: one row per CptySum, written at index
        /// i from 0. The grid must start with no rows, and a null list is caught and logged.
        /// </summary>
        private void BindSummaryData(FGrid fgv, List<CptySum> lstDetails)
        {
            try
            {
                if (lstDetails.Count() > 0)
                {
                    List<string> lstClms = fgv.ColumnNames.Split(',').ToList();
                    for (int i = 0; i < lstDetails.Count(); i++)
                    {
                        fgv.AddRowToGrid();

                        // fgCP has the TIN column and fgStateCode has the State Code column, so
                        // each grid takes either ctin or state_cd from the same CptySum, not both.
                        if (lstClms.Where(x => x == "Supplier TIN for B2B & CDN").Count() > 0)
                            fgv.SetCellText(i, "SupplierTINforB2BCDN", lstDetails[i].ctin);
                        if (lstClms.Where(x => x == "State Code").Count() > 0)
                            fgv.SetCellText(i, "StateCode", lstDetails[i].state_cd);

                        // Each remaining column name is its header text with the spaces removed,
                        // e.g. "Total IGST" becomes "TotalIGST", as built in FGVCreation.
                        if (lstClms.Where(x => x == "Invoice Check sum value").Count() > 0)
                            fgv.SetCellText(i, "InvoiceChecksumvalue", lstDetails[i].chksum);
                        if (lstClms.Where(x => x == "Total Record Count").Count() > 0)
                            fgv.SetCellText(i, "TotalRecordCount", lstDetails[i].ttl_rec);
                        if (lstClms.Where(x => x == "Total records value").Count() > 0)
                            fgv.SetCellText(i, "Totalrecordsvalue", lstDetails[i].ttl_val);

                        if (lstClms.Where(x => x == "Total IGST").Count() > 0)
                            fgv.SetCellText(i, "TotalIGST", lstDetails[i].ttl_igst);
                        if (lstClms.Where(x => x == "Total CGST").Count() > 0)
                            fgv.SetCellText(i, "TotalCGST", lstDetails[i].ttl_cgst);

                        if (lstClms.Where(x => x == "Total SGST").Count() > 0)
                            fgv.SetCellText(i, "TotalSGST", lstDetails[i].ttl_sgst);
                        if (lstClms.Where(x => x == "Total Cess").Count() > 0)
                            fgv.SetCellText(i, "TotalCess", lstDetails[i].ttl_cess);

                        if (lstClms.Where(x => x == "Total taxable value of records").Count() > 0)
                            fgv.SetCellText(i, "Totaltaxablevalueofrecords", lstDetails[i].ttl_tax);
                    }
                }
            }
            catch (Exception EX)
            {
                FMessageBox.Show(EX.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR1Summary] BindSummaryData() : " + EX.Message.ToString());
            }
        }
    }
}
