/*
 * Turns reconciliation data into A4 PDF files with iTextSharp. Each public entry point resolves an
 * output path, opens a Document over a new FileStream, hands the open document to a private static
 * content builder, closes it, and only then calls AddPageNumberToPDF, which reloads the finished
 * file and stamps page totals. The builders stack fixed-width PdfPTables in flow order: narrow
 * caption tables, nine-column invoice tables filled through the AddCellTo helpers, and a
 * one-column footer. No state is kept between calls, and failures are caught at several nested
 * levels and logged, so a partly filled file can still be reported as created.
 */
using DradeVel.DataStructs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// Builds two kinds of reconciliation PDF on A4 with 15pt margins: a supplier letter
    /// (GeneratePDF) and a GSTR2B matching report (GenerateGSTR2BPDF). Errors are logged to
    /// Focus8GSTBL.log instead of being thrown to the caller.
    /// </summary>
    public class PDFCreation
    {
        /// <summary>
        /// Generate PDF
        /// </summary>
        public bool GeneratePDF(string sFilePath, string sFileName, List<GSTRFields> lstFocus, List<GSTRFields> lstGST, string sTitle, string sCustomer, string sCompanyName, bool bDetailedView, ref string sPDFError)
        {
            // Stays false only when something outside the content builder throws: building the
            // path, opening the FileStream (for example a missing folder or a file held open
            // elsewhere), Open or Close. AddPageNumberToPDF catches its own errors, so a failed
            // stamp still leaves this true.
            bool functionReturnValue = false;

            try
            {
                // With folder D:\Out and name a.pdf, the else branch gives D:\Out\a.pdf. When both
                // are null or empty, concatenation treats null as empty and the result is a lone
                // backslash, which FileStream cannot open as a file, so the outer catch logs it
                // and false is returned.
                string spath = string.Empty;
                // When no folder is given but a file name is, the file is written under a fixed
                // root on drive C. Otherwise the folder and name are joined with a backslash, even
                // when the folder is empty.
                if (string.IsNullOrEmpty(sFilePath) && !string.IsNullOrEmpty(sFileName))
                {
                    spath = "C:\\\\" + sFileName;
                }
                else 
                {
                    spath = sFilePath + "\\" + sFileName;
                }

                // The FileStream is handed to PdfWriter, which by iText's default closes it when
                // the document is closed. That release is what lets AddPageNumberToPDF read and
                // rewrite the same path afterwards.
                Document doc = new Document(PageSize.A4, 15f, 15f, 15f, 15f);
                // FileMode.Create truncates any existing file at this path.
                PdfWriter.GetInstance(doc, new FileStream(spath, FileMode.Create));
                // GetInstance has to run before Open so the writer is registered to receive the
                // document's elements. Nothing can be added until Open has been called.
                doc.Open();

                Font minorHeadBold = FontFactory.GetFont("Arial", 8, Font.BOLD, BaseColor.Black);
                Font minorHeadNormal = FontFactory.GetFont("Arial", 8, Font.NORMAL, BaseColor.Black);

                try 
                {
                    // Everything PDFContent adds flows onto the pages in call order, and pages
                    // break on their own when a table does not fit. That is why the page total is
                    // unknown until Close.
                    PDFContent(doc, lstFocus, lstGST, sTitle, sCustomer, sCompanyName, bDetailedView);
                }
                catch (Exception ex)
                {
                    // Reached by exceptions that PDFContent does not catch itself, such as one
                    // raised while building the regards footer or its fonts. The document is still
                    // closed and stamped after this.
                    FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " GeneratePDF: [GST Notify] In PDF Content : " + ex.Message.ToString());
                }
                
                // Close runs even when content building failed. Content errors are only logged, so
                // a file with just the header or footer can still be produced and reported as
                // success.
                doc.Close();

                // Page numbers need the total page count, so they are stamped afterwards by
                // reopening the finished file. The document must be closed first so the file is
                // complete on disk.
                AddPageNumberToPDF(spath);

                // True only means no exception escaped to this level. Failures inside the content
                // steps are logged and swallowed, and sPDFError is never set here.
                functionReturnValue = true;
            }
            catch (Exception ex)
            {
                // Path, stream, Open and Close failures land here. The entry carries its own "In
                // PDF Creation" tag, so it can be told apart from content failures in the log.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " GeneratePDF: [GST Notify] In PDF Creation : " + ex.Message.ToString());
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Writes the letter body. It has three sections, each in its own try block so that one
        /// failing section does not stop the others: a salutation and intro, the GST-side rows, and
        /// the own-records rows. The regards footer is drawn outside any try block, so an exception
        /// there reaches GeneratePDF.
        /// </summary>
        private static void PDFContent(Document docbody, List<GSTRFields> lstFocus, List<GSTRFields> lstGST, string sTitle, string sCustomer, string sCompanyName, bool bDetailedView)
        {
            // Every cell in this method is passed to AddCell as a ready-made PdfPCell that carries
            // its own Font. The default-cell phrase given to each table below therefore does not
            // decide how any of them look.
            Font minorHeadBold = FontFactory.GetFont("Arial", 8, Font.BOLD, BaseColor.Black);
            Font minorHeadNormal = FontFactory.GetFont("Arial", 8, Font.NORMAL, BaseColor.Black);

            //Table Header Content 

            string status = sTitle;

            #region "Header"

            // This outer try wraps the salutation and GST-side sections. Their inner tries catch
            // their own errors, so this catch is mainly reached by the Count test below, for
            // example when a null list throws NullReferenceException. The own-records block
            // further down still runs afterwards.
            try
	        {
                bool sGSTList = false;

                // If both lists are empty, no salutation or GST table is written. Only the footer,
                // and the own-records block if that list is non-empty, can appear.
                if (lstGST.Count > 0 || lstFocus.Count > 0)
                {

                    // The header table is added to the document only after all its rows are built.
                    // An exception part way through therefore drops the whole salutation block,
                    // while the GST rows below still print.
                    try
                    {
                        // Three columns of 170, 240 and 140 points let a single row centre a
                        // caption in the middle column. Every other row of this table spans all
                        // three with Colspan.
                        PdfPTable GSTtableHead = new PdfPTable(3);
                        GSTtableHead.LockedWidth = true;
                        // SpacingBefore 5 and SpacingAfter 2 keep the salutation close to the
                        // tables that follow. The nine-column data tables use 5 on both sides.
                        GSTtableHead.SpacingBefore = 5;
                        GSTtableHead.SpacingAfter = 2;
                        GSTtableHead.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                        // LockedWidth with TotalWidth 550 fixes the table at 550pt. The widths
                        // 170/240/140 add up to exactly that.
                        GSTtableHead.TotalWidth = 550;
                        float[] defWidth = new float[] { 170, 240, 140 };
                        GSTtableHead.SetWidths(defWidth);
                        // Alignment 0 places the table against the left margin instead of centring
                        // it between the margins.
                        GSTtableHead.HorizontalAlignment = 0;

                        // Every text row here uses Border 0, so the table draws no lines and reads
                        // as plain letter text. PaddingTop 20 leaves a gap above the greeting.
                        GSTtableHead.AddCell(new PdfPCell(new Phrase("Dear Sir/Madam, ", new Font(FontFactory.GetFont("Arial", 9)))) { Colspan = 3, Border = 0, PaddingTop = 20 });

                        // The customer line is suppressed for the "Not Available in Accounts"
                        // title. In that case the vendor name comes from the GST data below
                        // instead.
                        if (status != "Not Available in Accounts" && !string.IsNullOrWhiteSpace(sCustomer))
                        {
                            // IsNullOrWhiteSpace also skips a name made only of spaces. The
                            // trailing comma continues the greeting line above.
                            GSTtableHead.AddCell(new PdfPCell(new Phrase(sCustomer + ",", new Font(FontFactory.GetFont("Arial", 9)))) { Colspan = 3, Border = 0, PaddingTop = 0 });
                        }

                       
                        if (lstGST.Count > 0)
                        {
                            // The supplier name and GSTIN are printed only when every GST row
                            // shares one GSTIN. With several GSTINs, each one is printed above its
                            // own table instead.
                            List<string> lstGSTINs = lstGST.Select(x => x.GSTIN).Distinct().ToList();
                            // Example: GST rows with GSTINs X, X and Y give two distinct values,
                            // so neither the name nor the GSTIN line is written. X, X and X give
                            // one value, and both lines then use row 0. The list is non-empty here
                            // because of the Count test above, so row 0 exists.
                            if (lstGSTINs.Count() == 1)
                            {
                                // For Mismatched, this name line follows the sCustomer line
                                // written earlier, so both names appear when sCustomer is set. For
                                // the other titles only the bracketed GSTIN line below is added.
                                if (status == "Mismatched" || status == "Not Available in Accounts")
                                {
                                    // Only the first row's name is used, which relies on all rows
                                    // sharing the single GSTIN just checked.
                                    GSTtableHead.AddCell(new PdfPCell(new Phrase(lstGST[0].CustomerVendor + ",", new Font(FontFactory.GetFont("Arial", 9)))) { Colspan = 3, Border = 0, PaddingTop = 0 });
                                }

                                // PaddingBottom 10 separates the GSTIN from the explanatory
                                // sentence that follows it.
                                GSTtableHead.AddCell(new PdfPCell(new Phrase("(" + lstGST[0].GSTIN + ")", new Font(FontFactory.GetFont("Arial", 9)))) { Colspan = 3, Border = 0, PaddingTop = 0, PaddingBottom = 10 });
                            }
                        }



                        // For "Available in Accounts" the addressee comes from our own records,
                        // since that title lists invoices the supplier has not uploaded.
                        if (status == "Available in Accounts")
                        {

                            // An empty own list gives zero distinct values, so the index 0 reads
                            // below are skipped rather than failing. If the GST side also had a
                            // single GSTIN, this adds a second bracketed GSTIN line after the one
                            // written above.
                            List<string> lstDradeVelINs = lstFocus.Select(x => x.GSTIN).Distinct().ToList();

                            if (lstDradeVelINs.Count() == 1)
                            {
                                // sGSTList is never set to true in this method, so this name line
                                // is always written here.
                                if (!sGSTList)
                                {
                                    GSTtableHead.AddCell(new PdfPCell(new Phrase(lstFocus[0].CustomerVendor + ",", new Font(FontFactory.GetFont("Arial", 9)))) { Colspan = 3, Border = 0, PaddingTop = 0 });
                                }

                                GSTtableHead.AddCell(new PdfPCell(new Phrase("(" + lstFocus[0].GSTIN + ")", new Font(FontFactory.GetFont("Arial", 9)))) { Colspan = 3, Border = 0, PaddingTop = 0, PaddingBottom = 10});
                            }
                        }


                        // Titles are compared by exact, case-sensitive equality. Any title other
                        // than these three, or a differently cased one, gets no explanatory
                        // sentence at all.
                        if (status == "Mismatched")
                        {
                            GSTtableHead.AddCell(new PdfPCell(new Phrase("Based on Reconciliation of data uploaded by you to GSTN with our purchase records,  we found the following discrepencies.", new Font(FontFactory.GetFont("Arial", 9)))) { Colspan = 3, Border = 0 });
                        }
                        else if (status == "Not Available in Accounts")
                        {
                            GSTtableHead.AddCell(new PdfPCell(new Phrase("Based on Reconciliation of data uploaded by you to GSTN with our purchase records, we found the following transactions wrongly uploaded with our GSTIN.", new Font(FontFactory.GetFont("Arial", 9)))) { Colspan = 3, Border = 0 });
                        }
                        else if (status == "Available in Accounts")
                        {
                            GSTtableHead.AddCell(new PdfPCell(new Phrase("Based on Reconciliation of data uploaded by you to GSTN with our purchase records, we found the following transactions not been uploaded by you. Please check and confirm.", new Font(FontFactory.GetFont("Arial", 9)))) { Colspan = 3, Border = 0});
                        }

                        // The 3-column row uses empty outer cells to centre the section caption
                        // over the 550pt table.
                        if (lstGST.Count > 0 && status == "Mismatched")
                        {
                            GSTtableHead.AddCell(new PdfPCell(new Phrase("", new Font(FontFactory.GetFont("Arial", 10, 3)))) { HorizontalAlignment = 1, Border = 0 });
                            // Size 11 with style 1 (bold) makes the caption stand out. The 15
                            // point top gap sits only on this middle cell, and the row takes the
                            // height of its tallest cell.
                            GSTtableHead.AddCell(new PdfPCell(new Phrase("Data uploaded as per GSTN ", new Font(FontFactory.GetFont("Arial", 11, 1)))) { HorizontalAlignment = 1, PaddingTop = 15, Border = 0 });
                            GSTtableHead.AddCell(new PdfPCell(new Phrase("", new Font(FontFactory.GetFont("Arial", 10, 3)))) { HorizontalAlignment = 1, Border = 0 });
                        }


                        docbody.Add(GSTtableHead);

                         
                    }
                    catch (Exception ex)
                    {
                        FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " PDFContent: [GST Notify] In PDF GST Header Content : " + ex.Message.ToString());
                    }


                    //GST Records
                    try
                    {
                        // Runs in its own try, so GST rows are still listed when the salutation
                        // block failed. An empty GST list writes nothing here.
                        if (lstGST.Count > 0)
                        {
                            List<string> lstGSTIN = new List<string>();
                            // GST rows are split per GSTIN only for "Not Available in Accounts".
                            // For every other title lstGSTIN stays empty, so the single-table
                            // branch is taken.
                            if (status == "Not Available in Accounts")
                            {
                                lstGSTIN = lstGST.Select(x => x.GSTIN).Distinct().ToList();
                            }




                            // Each GSTIN gets its own caption and table, and serial numbers
                            // restart at 1 for each.
                            if (lstGSTIN.Count() > 1)
                            {
                                // Reached only for "Not Available in Accounts" with at least two
                                // GSTINs. A single GSTIN under that title falls through to the
                                // one-table branch, and its GSTIN was already printed in the
                                // salutation.
                                foreach (string sGSTIN in lstGSTIN)
                                {
                                    List<GSTRFields> lstGSTSplit = new List<GSTRFields>();

                                    // Where keeps the rows in their original order, so within one
                                    // GSTIN the serial numbers follow the caller's list order.
                                    lstGSTSplit = lstGST.Where(x => x.GSTIN == sGSTIN).ToList();

                                    // A three-column caption table, laid out like the salutation
                                    // table, that holds only the GSTIN in one full-width cell.
                                    PdfPTable tableLayout1CHead = new PdfPTable(3);
                                    tableLayout1CHead.LockedWidth = true;
                                    tableLayout1CHead.SpacingBefore = 5;
                                    tableLayout1CHead.SpacingAfter = 2;
                                    tableLayout1CHead.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                                    tableLayout1CHead.TotalWidth = 550;
                                    float[] defWidth = new float[] { 170, 240, 140 };
                                    tableLayout1CHead.SetWidths(defWidth);
                                    tableLayout1CHead.HorizontalAlignment = 0;



                                    // The caption is the bare GSTIN string, with no supplier name.
                                    // PaddingBottom 2 keeps it close to its table.
                                    tableLayout1CHead.AddCell(new PdfPCell(new Phrase(sGSTIN, new Font(FontFactory.GetFont("Arial", 9)))) { Colspan = 3, Border = 0 , PaddingTop = 0, PaddingBottom = 2});
                                    docbody.Add(tableLayout1CHead);

                                    // The nine columns are serial, bill number and bill date, then
                                    // six amounts. The column count, the width array, the nine
                                    // header calls and the nine body cells per row must change
                                    // together, or cells shift into the wrong columns and rows
                                    // wrap early.
                                    PdfPTable detAvaTable = new PdfPTable(9);
                                    detAvaTable.LockedWidth = true;
                                    detAvaTable.SpacingBefore = 5;
                                    detAvaTable.SpacingAfter = 5;
                                    detAvaTable.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                                    // The nine widths sum to 570 (40 + 5×70 + 3×60). LockedWidth
                                    // makes TotalWidth the real width, and it must match that sum
                                    // for the column proportions to hold.
                                    detAvaTable.TotalWidth = 570;
                                    float[] ditAvaWidth = new float[] { 40, 70, 70, 70, 70, 70, 60, 60, 60 };
                                    detAvaTable.SetWidths(ditAvaWidth);
                                    detAvaTable.HorizontalAlignment = 0;


                                    // Header cells go in the same order as the body cells in the
                                    // loop below. iText fills cells left to right and starts a new
                                    // row after the ninth.
                                    AddCellToHeader(detAvaTable, "Sl.No");
                                    AddCellToHeader(detAvaTable, "Bill No");
                                    AddCellToHeader(detAvaTable, "Bill Date");
                                    AddCellToHeader(detAvaTable, "Taxable Value");
                                    AddCellToHeader(detAvaTable, "CGST");
                                    AddCellToHeader(detAvaTable, "SGST");
                                    AddCellToHeader(detAvaTable, "IGST");
                                    AddCellToHeader(detAvaTable, "Cess");
                                    // This ninth header cell completes the first row, which
                                    // HeaderRows below then marks as the repeating header.
                                    AddCellToHeader(detAvaTable, "Inv Value");
                                    // HeaderRows = 1 repeats the column header row on every page
                                    // the table spans.
                                    detAvaTable.HeaderRows = 1;



                                    // Serial numbers start at 1 because the index is zero-based. A
                                    // GSTIN with three rows shows 1, 2 and 3.
                                    for (int i = 0; i < lstGSTSplit.Count; i++)
                                    {
                                        // The serial, bill number and bill date use the
                                        // three-sided border style with a 15 point right padding.
                                        // The six amounts use the four-sided style.
                                        AddCellToBodyLAlign(detAvaTable, (i + 1).ToString());
                                        // BillNo and BillDate are written as given, with no
                                        // conversion or formatting.
                                        AddCellToBodyLAlign(detAvaTable, lstGSTSplit[i].BillNo);
                                        AddCellToBodyLAlign(detAvaTable, lstGSTSplit[i].BillDate);
                                        // Amounts are printed with two decimals in invariant
                                        // culture, so the decimal separator is always a dot
                                        // regardless of machine settings. For example, 1234.5
                                        // prints as 1234.50.
                                        AddCellToBodyRAlign(detAvaTable, Convert.ToDouble(lstGSTSplit[i].TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                        AddCellToBodyRAlign(detAvaTable, Convert.ToDouble(lstGSTSplit[i].CGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                        AddCellToBodyRAlign(detAvaTable, Convert.ToDouble(lstGSTSplit[i].SGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                        AddCellToBodyRAlign(detAvaTable, Convert.ToDouble(lstGSTSplit[i].IGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                        AddCellToBodyRAlign(detAvaTable, Convert.ToDouble(lstGSTSplit[i].Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                        AddCellToBodyRAlign(detAvaTable, Convert.ToDouble(lstGSTSplit[i].InvValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                    }

                                    // A trailing empty cell spanning two of the nine columns. It
                                    // leaves the last row incomplete, and incomplete rows are not
                                    // rendered by PdfPTable unless completed.
                                    detAvaTable.AddCell(new PdfPCell(new Phrase("", new Font(FontFactory.GetFont("Arial", 8, 1)))) { Colspan = 2, HorizontalAlignment = 1, Padding = 3, PaddingRight = 15, Border = 7, BorderWidthBottom = 0.2f, BorderWidthTop = 0.2f, BorderWidthLeft = 0.2f });

                                    docbody.Add(detAvaTable);

                                }
                            }

                            else 
                            {

                                // Used for every title except the split case, including "Not
                                // Available in Accounts" with a single GSTIN. Serial numbers run
                                // over the whole GST list.
                                PdfPTable detAvaTable = new PdfPTable(9);
                                detAvaTable.LockedWidth = true;
                                detAvaTable.SpacingBefore = 5;
                                detAvaTable.SpacingAfter = 5;
                                detAvaTable.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                                detAvaTable.TotalWidth = 570;
                                float[] ditAvaWidth = new float[] { 40, 70, 70, 70, 70, 70, 60, 60, 60 };
                                detAvaTable.SetWidths(ditAvaWidth);
                                detAvaTable.HorizontalAlignment = 0;

                                AddCellToHeader(detAvaTable, "Sl.No");
                                AddCellToHeader(detAvaTable, "Bill No");
                                AddCellToHeader(detAvaTable, "Bill Date");
                                AddCellToHeader(detAvaTable, "Taxable Value");
                                AddCellToHeader(detAvaTable, "CGST");
                                AddCellToHeader(detAvaTable, "SGST");
                                AddCellToHeader(detAvaTable, "IGST");
                                AddCellToHeader(detAvaTable, "Cess");
                                AddCellToHeader(detAvaTable, "Inv Value");
                                detAvaTable.HeaderRows = 1;


                                // Same row filling as the split branch, but over the unsplit list.
                                for (int i = 0; i < lstGST.Count; i++)
                                {
                                    AddCellToBodyLAlign(detAvaTable, (i + 1).ToString());
                                    AddCellToBodyLAlign(detAvaTable, lstGST[i].BillNo);
                                    AddCellToBodyLAlign(detAvaTable, lstGST[i].BillDate);
                                    AddCellToBodyRAlign(detAvaTable, Convert.ToDouble(lstGST[i].TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                    AddCellToBodyRAlign(detAvaTable, Convert.ToDouble(lstGST[i].CGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                    AddCellToBodyRAlign(detAvaTable, Convert.ToDouble(lstGST[i].SGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                    AddCellToBodyRAlign(detAvaTable, Convert.ToDouble(lstGST[i].IGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                    AddCellToBodyRAlign(detAvaTable, Convert.ToDouble(lstGST[i].Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                    AddCellToBodyRAlign(detAvaTable, Convert.ToDouble(lstGST[i].InvValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                }

                                detAvaTable.AddCell(new PdfPCell(new Phrase("", new Font(FontFactory.GetFont("Arial", 8, 1)))) { Colspan = 2, HorizontalAlignment = 1, Padding = 3, PaddingRight = 15, Border = 7, BorderWidthBottom = 0.2f, BorderWidthTop = 0.2f, BorderWidthLeft = 0.2f });

                                // Added only after the loop, so an error in any row drops this
                                // whole table.
                                docbody.Add(detAvaTable);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " PDFContent: [GST Notify] In PDF GST Body Content : " + ex.Message.ToString());
                    }
                }
                
            }
	        catch (Exception ex)
	        {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " PDFContent: [GST Notify] In PDF GST Header Content : " + ex.Message.ToString());
	        }
            
            // Runs whatever happened in the GST sections above, since it has its own try.
            try
            {
                // An empty own list writes no caption and no tables, even for Mismatched.
                if (lstFocus.Count > 0)
                {
                    //Focus Records
                    try
                    {
                        // The "Data as per our records" caption is shown only for "Mismatched",
                        // matching the "Data uploaded as per GSTN" caption above so the two tables
                        // can be compared.
                        if (status == "Mismatched")
                        {
                            // Built only when the title is Mismatched. Its layout mirrors the GST
                            // caption, so the two tables read as a pair.
                            PdfPTable tableLayout1AHead = new PdfPTable(3);
                            tableLayout1AHead.LockedWidth = true;
                            tableLayout1AHead.SpacingBefore = 5;
                            tableLayout1AHead.SpacingAfter = 2;
                            tableLayout1AHead.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                            tableLayout1AHead.TotalWidth = 550;
                            float[] defWidth = new float[] { 170, 240, 140 };
                            tableLayout1AHead.SetWidths(defWidth);
                            tableLayout1AHead.HorizontalAlignment = 0;
                            tableLayout1AHead.AddCell(new PdfPCell(new Phrase("", new Font(FontFactory.GetFont("Arial", 10, 3)))) { HorizontalAlignment = 1, Border = 0 });
                            tableLayout1AHead.AddCell(new PdfPCell(new Phrase("Data as per our records", new Font(FontFactory.GetFont("Arial", 11, 1)))) { HorizontalAlignment = 1, PaddingTop = 15, Border = 0 });
                            tableLayout1AHead.AddCell(new PdfPCell(new Phrase("", new Font(FontFactory.GetFont("Arial", 10, 3)))) { HorizontalAlignment = 1, Border = 0 });

                            docbody.Add(tableLayout1AHead);
                        }
                    }
                    catch (Exception ex)
                    {
                        FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " PDFContent: [GST Notify] In PDF GST Header Content : " + ex.Message.ToString());
                    }

                    // Grouping, summing and table building share this one try. An error in the
                    // summing stops before any own-records table is written. An error while
                    // filling a table loses that table and every one after it, leaving only a log
                    // entry.
                    try
                    {
                        // In the detailed view InvValue is left as it was supplied, one figure per
                        // line.
                        if (!bDetailedView)
                        {
                            // Outside the detailed view, rows are grouped by voucher type and
                            // number and their InvValue amounts summed. The summed figure is then
                            // written back into the original rows below, which changes the
                            // caller's objects in place.
                            List<GSTRFields> lstInvValueSum = lstFocus.GroupBy(y => new { y.VoucherType, y.VNo }).Select(y => new GSTRFields
                            {
                                VoucherType = y.Key.VoucherType,
                                VNo = y.Key.VNo,
                                InvValue = Convert.ToDecimal(y.Sum(z => z.InvValue))
                            }).ToList();
                            // Each group's rows are found again with a full scan of lstFocus, so
                            // the work grows with groups times rows. The anonymous-type key used
                            // by GroupBy compares VoucherType and VNo by value.
                            foreach (GSTRFields item in lstInvValueSum)
                            {
                                List<GSTRFields> getValues = lstFocus.Where(x => x.VoucherType == item.VoucherType && x.VNo == item.VNo).ToList();
                                foreach (GSTRFields row in getValues)
                                {

                                    // Every line of a voucher gets the voucher's total, so each
                                    // row of a multi-line bill shows the whole bill value rather
                                    // than its own share. With two lines of 100 and 50 on one
                                    // voucher, both rows show 150.00.
                                    row.InvValue = Convert.ToDecimal(item.InvValue);
                                }
                            }
                        }
                    // GSTIN is not part of the grouping key above. Outside the detailed view, a
                    // voucher whose lines carry different GSTINs therefore shows its all-lines
                    // total in each GSTIN table.
                    List<string> lstGSTINs = new List<string>();
                    // Own-record rows are split per GSTIN whenever more than one is present,
                    // unlike the GST side, which splits only for one title.
                    lstGSTINs = lstFocus.Select(x => x.GSTIN).Distinct().ToList();
                        // Example: rows with GSTINs X, Y and X produce two tables, X with serials
                        // 1 and 2 and Y with serial 1. A single distinct GSTIN gives one table
                        // with no GSTIN caption.
                        if (lstGSTINs.Count() > 1)
                        {
                            foreach (string sGSTIN in lstGSTINs)
                            {
                                List<GSTRFields> lstFocusSplit = new List<GSTRFields>();

                                lstFocusSplit = lstFocus.Where(x => x.GSTIN == sGSTIN).ToList();
                                PdfPTable tableLayout1CHead = new PdfPTable(3);
                                tableLayout1CHead.LockedWidth = true;
                                tableLayout1CHead.SpacingBefore = 5;
                                tableLayout1CHead.SpacingAfter = 2;
                                tableLayout1CHead.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                                tableLayout1CHead.TotalWidth = 550;
                                float[] defWidth = new float[] { 170, 240, 140 };
                                tableLayout1CHead.SetWidths(defWidth);
                                tableLayout1CHead.HorizontalAlignment = 0;



                                tableLayout1CHead.AddCell(new PdfPCell(new Phrase(sGSTIN, new Font(FontFactory.GetFont("Arial", 9)))) { Colspan = 3, Border = 0, PaddingTop = 0, PaddingBottom = 2 });
                                docbody.Add(tableLayout1CHead);


                                // Same nine-column layout and widths as the GST tables, so the two
                                // sides line up column for column when compared.
                                PdfPTable detMasTable = new PdfPTable(9);
                                detMasTable.LockedWidth = true;
                                detMasTable.SpacingBefore = 5;
                                detMasTable.SpacingAfter = 5;
                                detMasTable.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                                detMasTable.TotalWidth = 570;
                                float[] detMasWidth = new float[] { 40, 70, 70, 70, 70, 70, 60, 60, 60 };
                                detMasTable.SetWidths(detMasWidth);
                                detMasTable.HorizontalAlignment = 0;


                                AddCellToHeader(detMasTable, "Sl.No");
                                AddCellToHeader(detMasTable, "Bill No");
                                AddCellToHeader(detMasTable, "Bill Date");
                                AddCellToHeader(detMasTable, "Taxable Value");
                                AddCellToHeader(detMasTable, "CGST");
                                AddCellToHeader(detMasTable, "SGST");
                                AddCellToHeader(detMasTable, "IGST");
                                AddCellToHeader(detMasTable, "Cess");
                                AddCellToHeader(detMasTable, "Inv Value");
                                detMasTable.HeaderRows = 1;



                                 
                                // Unless the detailed view was requested, the rows here already
                                // carry the voucher totals written above.
                                for (int i = 0; i < lstFocusSplit.Count; i++)
                                {
                                    // Same cell order as the header calls above: serial, the two
                                    // bill fields, then the six amounts.
                                    AddCellToBodyLAlign(detMasTable, (i + 1).ToString());
                                    AddCellToBodyLAlign(detMasTable, lstFocusSplit[i].BillNo);
                                    AddCellToBodyLAlign(detMasTable, lstFocusSplit[i].BillDate);
                                    AddCellToBodyRAlign(detMasTable, Convert.ToDouble(lstFocusSplit[i].TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                    AddCellToBodyRAlign(detMasTable, Convert.ToDouble(lstFocusSplit[i].CGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                    AddCellToBodyRAlign(detMasTable, Convert.ToDouble(lstFocusSplit[i].SGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                    AddCellToBodyRAlign(detMasTable, Convert.ToDouble(lstFocusSplit[i].IGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                    AddCellToBodyRAlign(detMasTable, Convert.ToDouble(lstFocusSplit[i].Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                    AddCellToBodyRAlign(detMasTable, Convert.ToDouble(lstFocusSplit[i].InvValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                }

                                detMasTable.AddCell(new PdfPCell(new Phrase("", new Font(FontFactory.GetFont("Arial", 8, 1)))) { Colspan = 2, HorizontalAlignment = 1, Padding = 3, PaddingRight = 15, Border = 7, BorderWidthBottom = 0.2f, BorderWidthTop = 0.2f, BorderWidthLeft = 0.2f });

                                // Added once its rows are filled and before the next GSTIN's
                                // caption, so each caption sits directly above its own table.
                                docbody.Add(detMasTable);
                            }
                        }
                        else
                        {
                            // Also taken when lstFocus has exactly one GSTIN. The serial then runs
                            // over the whole list in caller order.
                            PdfPTable detMasTable = new PdfPTable(9);
                            detMasTable.LockedWidth = true;
                            detMasTable.SpacingBefore = 5;
                            detMasTable.SpacingAfter = 5;
                            detMasTable.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                            detMasTable.TotalWidth = 570;
                            float[] detMasWidth = new float[] { 40, 70, 70, 70, 70, 70, 60, 60, 60 };
                            detMasTable.SetWidths(detMasWidth);
                            detMasTable.HorizontalAlignment = 0;

                            AddCellToHeader(detMasTable, "Sl.No");
                            AddCellToHeader(detMasTable, "Bill No");
                            AddCellToHeader(detMasTable, "Bill Date");
                            AddCellToHeader(detMasTable, "Taxable Value");
                            AddCellToHeader(detMasTable, "CGST");
                            AddCellToHeader(detMasTable, "SGST");
                            AddCellToHeader(detMasTable, "IGST");
                            AddCellToHeader(detMasTable, "Cess");
                            AddCellToHeader(detMasTable, "Inv Value");
                            detMasTable.HeaderRows = 1;

                            // Serials run from 1 to lstFocus.Count in list order.
                            for (int i = 0; i < lstFocus.Count; i++)
                            {
                                AddCellToBodyLAlign(detMasTable, (i + 1).ToString());
                                AddCellToBodyLAlign(detMasTable, lstFocus[i].BillNo);
                                AddCellToBodyLAlign(detMasTable, lstFocus[i].BillDate);
                                AddCellToBodyRAlign(detMasTable, Convert.ToDouble(lstFocus[i].TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                AddCellToBodyRAlign(detMasTable, Convert.ToDouble(lstFocus[i].CGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                AddCellToBodyRAlign(detMasTable, Convert.ToDouble(lstFocus[i].SGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                AddCellToBodyRAlign(detMasTable, Convert.ToDouble(lstFocus[i].IGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                AddCellToBodyRAlign(detMasTable, Convert.ToDouble(lstFocus[i].Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                AddCellToBodyRAlign(detMasTable, Convert.ToDouble(lstFocus[i].InvValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                            }

                            // Unlike the other tables, the single own-records table gets no
                            // trailing cell.
                            docbody.Add(detMasTable);

                        }
                    }
                    catch (Exception ex)
                    {
                        FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " PDFContent: [GST Notify] In PDF GST Body Content : " + ex.Message.ToString());
                    }

                }
               
                
            }
	        catch (Exception ex)
	        {
                // Reached for errors outside the inner tries, such as lstFocus being null at the
                // Count test.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " PDFContent: [GST Notify] In PDF Focus records : " + ex.Message.ToString());
            	}

            #endregion

                // The footer sits outside every try, so an exception here leaves PDFContent and is
                // logged by GeneratePDF, which still closes the document. tableA is a one-column,
                // 570 point frame that holds the text table.
                PdfPTable tableA = new PdfPTable(1);
                tableA.LockedWidth = true;
                tableA.SpacingBefore = 5;
                tableA.SpacingAfter = 5;
                tableA.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                tableA.TotalWidth = 570;
                // A single width of 570 matches TotalWidth, so the one column fills the whole
                // frame.
                float[] widthA = new float[] { 570 };
                tableA.SetWidths(widthA);
                tableA.HorizontalAlignment = 0;


                PdfPTable tableLay3 = new PdfPTable(1);
                tableLay3.LockedWidth = true;
                tableLay3.SpacingBefore = 20;
                tableLay3.SpacingAfter = 10;
                tableLay3.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                tableLay3.TotalWidth = 570;
                float[] defWidth3 = new float[] { 570 };
                tableLay3.SetWidths(defWidth3);
                tableLay3.HorizontalAlignment = 0;

                // The argument 3 is the font style passed to FontFactory, which sets both the bold
                // and italic bits.
                PDFCellContentFormat(tableLay3, "Regards,", 3, 0, 0, 0, 0, 0);
                // A line of underscores under "Regards," serves as the signature line, followed by
                // the company name.
                PDFCellContentFormat(tableLay3, "________", 0, 0, 0, 0, 0, 0);
                // A null company name prints as an empty line instead of failing.
                PDFCellContentFormat(tableLay3, sCompanyName ?? "", 0, 0, 5, 0, 0, 0);
                

                // The text table is wrapped in a borderless cell, so the footer shows no lines
                // around it.
                tableA.AddCell(new PdfPCell(tableLay3) { Border = 0 });

                // The footer is added to the document flow after the last table, so it starts a
                // new page when the current one has no room left.
                docbody.Add(tableA);

        }
        /// <summary>
        /// Lays out a three-block header from the first record only: voucher number and date, bill
        /// number and date, and GSTIN with vendor name. An empty list throws on index 0, and that
        /// exception is logged here.
        /// </summary>
        private static void FocusHeaderContent(Document docheader, List<GSTRFields> lstFocus)
        {
            // The try wraps the whole method and the header is added only at the end. An empty
            // list therefore fails at the first index 0 read, and no part of this header is added.
            try
            {
                Font minorHeadBold = FontFactory.GetFont("Arial", 8, Font.BOLD, BaseColor.Black);
                Font minorHeadNormal = FontFactory.GetFont("Arial", 8, Font.NORMAL, BaseColor.Black);

                // The outer widths 200, 160 and 220 add up to the 580 point TotalWidth. Each
                // nested table's TotalWidth equals its column: 40+160=200, 70+90=160 and
                // 100+120=220.
                PdfPTable tableLayoutMain = new PdfPTable(3);
                tableLayoutMain.LockedWidth = true;
                tableLayoutMain.SpacingBefore = 5;
                tableLayoutMain.SpacingAfter = 5;
                tableLayoutMain.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                tableLayoutMain.TotalWidth = 580;
                float[] defWidth = new float[] { 200, 160, 220 };
                tableLayoutMain.SetWidths(defWidth);
                tableLayoutMain.HorizontalAlignment = 0;


                PdfPTable tableLayout1 = new PdfPTable(2);
                tableLayout1.LockedWidth = true;
                tableLayout1.SpacingBefore = 5;
                tableLayout1.SpacingAfter = 5;
                tableLayout1.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                // TotalWidth 200 equals the outer first column, so the nested table fills it
                // exactly.
                tableLayout1.TotalWidth = 200;
                float[] defWidth1 = new float[] { 40, 160 };
                tableLayout1.SetWidths(defWidth1);
                tableLayout1.HorizontalAlignment = 0;

                // Label and value calls alternate, so each pair fills one row of the two-column
                // table. Labels get a left padding of 5 and values 2, with a top padding of 5 on
                // both.
                PDFHeaderContentFormat(tableLayout1, "VNo :", false, 0, 5, 0, 5, 0);
                PDFHeaderContentFormat(tableLayout1, lstFocus[0].VNo, false, 0, 5, 0, 2, 0);
                PDFHeaderContentFormat(tableLayout1, "VDate :", false, 0, 5, 0, 5, 0);
                PDFHeaderContentFormat(tableLayout1, lstFocus[0].VDate, false, 0, 5, 0, 2, 0);
                tableLayoutMain.AddCell(new PdfPCell(tableLayout1) { Border = 0 });


                PdfPTable tableLayout2 = new PdfPTable(2);
                tableLayout2.LockedWidth = true;
                tableLayout2.SpacingBefore = 5;
                tableLayout2.SpacingAfter = 5;
                tableLayout2.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                tableLayout2.TotalWidth = 160;
                float[] defWidth2 = new float[] { 70, 90 };
                tableLayout2.SetWidths(defWidth2);
                tableLayout2.HorizontalAlignment = 0;

                // Labels in this block use alignment 2 (right) with a left padding of 10, so each
                // label ends next to its value.
                PDFHeaderContentFormat(tableLayout2, "Bill No :", false, 2, 5, 0, 10, 0);
                PDFHeaderContentFormat(tableLayout2, lstFocus[0].BillNo, false, 0, 5, 0, 5, 0);
                PDFHeaderContentFormat(tableLayout2, "Bill Date :", false, 2, 5, 0, 10, 0);
                PDFHeaderContentFormat(tableLayout2, lstFocus[0].BillDate, false, 0, 5, 0, 2, 0);
                tableLayoutMain.AddCell(new PdfPCell(tableLayout2) { Border = 0 });


                PdfPTable tableLayout3 = new PdfPTable(2);
                tableLayout3.LockedWidth = true;
                tableLayout3.SpacingBefore = 5;
                tableLayout3.SpacingAfter = 5;
                tableLayout3.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                tableLayout3.TotalWidth = 220;
                float[] defWidth3 = new float[] { 100, 120 };
                tableLayout3.SetWidths(defWidth3);
                tableLayout3.HorizontalAlignment = 0;

                PDFHeaderContentFormat(tableLayout3, "GSTIN :", false, 2, 5, 0, 5, 0);
                PDFHeaderContentFormat(tableLayout3, lstFocus[0].GSTIN, false, 0, 5, 0, 5, 0);
                PDFHeaderContentFormat(tableLayout3, "Vendor Name :", false, 2, 5, 0, 5, 0);
                // The vendor name comes from the same first row as every other value in this
                // header.
                PDFHeaderContentFormat(tableLayout3, lstFocus[0].CustomerVendor, false, 0, 5, 0, 5, 0);

                tableLayoutMain.AddCell(new PdfPCell(tableLayout3) { Border = 0 });

                docheader.Add(tableLayoutMain);

                
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " FocusHeaderContent: [GST Notify] FocusHeaderContent : " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Same layout as FocusHeaderContent, but taken from the first GST record. The middle block
        /// is added with no cells.
        /// </summary>
        private static void GSTHeaderContent(Document docheader, List<GSTRFields> lstGST)
        {
            try
            {
                Font minorHeadBold = FontFactory.GetFont("Arial", 8, Font.BOLD, BaseColor.Black);
                Font minorHeadNormal = FontFactory.GetFont("Arial", 8, Font.NORMAL, BaseColor.Black);

                // Same 200/160/220 outer frame as FocusHeaderContent. Only the placement of the
                // fields differs.
                PdfPTable tableLayoutMain = new PdfPTable(3);
                tableLayoutMain.LockedWidth = true;
                tableLayoutMain.SpacingBefore = 5;
                tableLayoutMain.SpacingAfter = 5;
                tableLayoutMain.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                tableLayoutMain.TotalWidth = 580;
                float[] defWidth = new float[] { 200, 160, 220 };
                tableLayoutMain.SetWidths(defWidth);
                tableLayoutMain.HorizontalAlignment = 0;


                PdfPTable tableLayout1 = new PdfPTable(2);
                tableLayout1.LockedWidth = true;
                tableLayout1.SpacingBefore = 5;
                tableLayout1.SpacingAfter = 5;
                tableLayout1.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                tableLayout1.TotalWidth = 200;
                float[] defWidth1 = new float[] { 40, 160 };
                tableLayout1.SetWidths(defWidth1);
                tableLayout1.HorizontalAlignment = 0;

                PDFHeaderContentFormat(tableLayout1, "Bill No :", false, 0, 5, 0, 5, 0);
                // The "Bill No" label is filled from VNo, and the "Bill Date" label below is
                // filled from VDate.
                PDFHeaderContentFormat(tableLayout1, lstGST[0].VNo, false, 0, 5, 0, 2, 0);
                // The left block pairs the bill number with the GSTIN, so here the GSTIN sits on
                // the left rather than in the right block as in FocusHeaderContent.
                PDFHeaderContentFormat(tableLayout1, "GSTIN :", false, 0, 5, 0, 5, 0);
                PDFHeaderContentFormat(tableLayout1, lstGST[0].GSTIN, false, 0, 5, 0, 2, 0);

                tableLayoutMain.AddCell(new PdfPCell(tableLayout1) { Border = 0});


                PdfPTable tableLayout2 = new PdfPTable(2);
                tableLayout2.LockedWidth = true;
                tableLayout2.SpacingBefore = 5;
                tableLayout2.SpacingAfter = 5;
                tableLayout2.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                tableLayout2.TotalWidth = 160;
                float[] defWidth2 = new float[] { 70, 90 };
                tableLayout2.SetWidths(defWidth2);
                tableLayout2.HorizontalAlignment = 0;
                // An empty nested table keeps the middle column of the outer three-column table
                // occupied, so the third block stays in place.
                tableLayoutMain.AddCell(new PdfPCell(tableLayout2) { Border = 0 });


                PdfPTable tableLayout3 = new PdfPTable(2);
                tableLayout3.LockedWidth = true;
                tableLayout3.SpacingBefore = 5;
                tableLayout3.SpacingAfter = 5;
                tableLayout3.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                tableLayout3.TotalWidth = 220;
                float[] defWidth3 = new float[] { 100, 120 };
                tableLayout3.SetWidths(defWidth3);
                tableLayout3.HorizontalAlignment = 0;

                // The right block pairs the date and the vendor name. Its labels are
                // right-aligned, as in the right block of FocusHeaderContent.
                PDFHeaderContentFormat(tableLayout3, "Bill Date :", false, 2, 5, 0, 5, 0);
                PDFHeaderContentFormat(tableLayout3, lstGST[0].VDate, false, 0, 5, 0, 2, 0);
                PDFHeaderContentFormat(tableLayout3, "Vendor Name :", false, 2, 5, 0, 5, 0);
                PDFHeaderContentFormat(tableLayout3, lstGST[0].CustomerVendor, false, 0, 5, 0, 5, 0);

                tableLayoutMain.AddCell(new PdfPCell(tableLayout3) { Border = 0 });

                // The header table is added only once all three blocks exist, so an error in any
                // block drops the whole header.
                docheader.Add(tableLayoutMain);

                
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " [GST Notify] GSTHeaderContent : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Header
        /// </summary>
        private static void PDFHeaderContentFormat(PdfPTable tableLayout, string cellText, bool isBold = false, int elementAlign = 0, float padTop = 0, float padBottom = 0, float padLeft = 0, float padRight = 0)
        {
            // Both branches build a borderless Arial 9 cell with the given alignment and paddings.
            // isBold only switches the style argument from none to 1 (bold). With every default,
            // the result is a plain left-aligned cell with no padding.
            if (isBold)
            {
                tableLayout.AddCell(new PdfPCell(new Phrase(cellText, new Font(FontFactory.GetFont("Arial", 9, 1)))) { HorizontalAlignment = elementAlign, Border = 0 , PaddingTop = padTop, PaddingBottom = padBottom, PaddingLeft = padLeft, PaddingRight = padRight});
            }
            else
            {
                tableLayout.AddCell(new PdfPCell(new Phrase(cellText, new Font(FontFactory.GetFont("Arial", 9)))) { HorizontalAlignment = elementAlign, Border = 0, PaddingTop = padTop, PaddingBottom = padBottom, PaddingLeft = padLeft, PaddingRight = padRight });
            }
        }
        /// <summary>
        /// Bold 8pt header cell, centred, with a full border (15 = all four sides) that is thicker
        /// at the top and bottom.
        /// </summary>
        private static void AddCellToHeader(PdfPTable tableLayout, string cellText)
        {
            tableLayout.AddCell(new PdfPCell(new Phrase(cellText, new Font(FontFactory.GetFont("Arial", 8, Font.BOLD, BaseColor.Black)))) { HorizontalAlignment = 1, Padding = 4, Border = 15, BorderWidthTop = 0.5f, BorderWidthBottom = 0.5f, BorderWidthLeft = 0.2f, BorderWidthRight = 0.2f });
        }
        /// <summary>
        /// Right-aligned body cell. When bcolor is set the text is red; GSTR2B uses this to mark
        /// mismatched fields.
        /// </summary>
        private static void AddCellToBodyRAlign(PdfPTable tableLayout, string cellText, bool bcolor = false)
        {
            // Border 15 draws all four edges, but the top width of 0 leaves only the bottom line
            // of the row above. Stacked rows therefore show a single rule between them.
            if (bcolor)
            {
                // Only the font colour differs between the two branches: pure red here, the
                // default colour otherwise. Size, alignment, padding and borders are the same.
                tableLayout.AddCell(new PdfPCell(new Phrase(cellText, new Font(FontFactory.GetFont("Arial", 8, new BaseColor(255, 0, 0))))) { HorizontalAlignment = 2, Padding = 3, Border = 15, BorderWidthBottom = 0.1f, BorderWidthTop = 0, BorderWidthLeft = 0.1f });
            }
            else
            {
                tableLayout.AddCell(new PdfPCell(new Phrase(cellText, new Font(FontFactory.GetFont("Arial", 8)))) { HorizontalAlignment = 2, Padding = 3, Border = 15, BorderWidthBottom = 0.1f, BorderWidthTop = 0, BorderWidthLeft = 0.1f });
            }
        }

        /// <summary>
        /// Despite the name, this cell is also right-aligned (alignment 2). Border 7 draws the top,
        /// bottom and left edges, and the right padding is 15.
        /// </summary>
        private static void AddCellToBodyLAlign(PdfPTable tableLayout, string cellText, bool bcolor = false)
        {
            // The three leading cells of each row use this helper. The bcolor flag works the same
            // way as in AddCellToBodyRAlign, switching only the text colour.
            if (bcolor)
            {
                tableLayout.AddCell(new PdfPCell(new Phrase(cellText, new Font(FontFactory.GetFont("Arial", 8, new BaseColor(255, 0, 0))))) { HorizontalAlignment = 2, Padding = 3, PaddingRight = 15, Border = 7, BorderWidthBottom = 0.1f, BorderWidthTop = 0, BorderWidthLeft = 0.1f });
            }
            else
            {
                tableLayout.AddCell(new PdfPCell(new Phrase(cellText, new Font(FontFactory.GetFont("Arial", 8)))) { HorizontalAlignment = 2, Padding = 3, PaddingRight = 15, Border = 7, BorderWidthBottom = 0.1f, BorderWidthTop = 0, BorderWidthLeft = 0.1f });
            }
        }

        /// <summary>
        /// fontWeight is passed straight through as the iText font style bits: 0 normal, 1 bold, 2
        /// italic, 3 bold italic.
        /// </summary>
        private static void PDFCellContentFormat(PdfPTable tableLayout, string cellText, int fontWeight = 0, int elementAlign = 0, float padTop = 0, float padBottom = 0, float padLeft = 0, float padRight = 0)
        {
            tableLayout.AddCell(new PdfPCell(new Phrase(cellText, new Font(FontFactory.GetFont("Arial", 9, fontWeight)))) { HorizontalAlignment = elementAlign, Border = 0, PaddingTop = padTop, PaddingBottom = padBottom, PaddingLeft = padLeft, PaddingRight = padRight });
        }

        /// <summary>
        /// Re-reads the whole PDF, writes "Page j/n" at the bottom right of every page (x = 568, y
        /// = 15), and overwrites the same file. Pages are 1-based in PdfReader, so the loop runs
        /// 1..n inclusive. Any failure is only logged, and the unnumbered file is left as it was.
        /// </summary>
        protected void AddPageNumberToPDF(string sPath)
        {
            try
            {
                // A null path becomes an empty string, which ReadAllBytes rejects with an
                // exception. The catch logs it, and nothing is stamped.
                byte[] bytes = System.IO.File.ReadAllBytes(sPath ?? "");
                // A 6 point font keeps the page label small beside the 8 and 9 point body text.
                iTextSharp.text.Font minorHeadNormal1 = iTextSharp.text.FontFactory.GetFont("Arial", 6, iTextSharp.text.BaseColor.Black);
                using (MemoryStream stream = new MemoryStream())
                {
                    // Reading from the byte array keeps no handle on the file, which is why the
                    // same path can be overwritten at the end.
                    iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(bytes);
                    using (iTextSharp.text.pdf.PdfStamper stamper = new iTextSharp.text.pdf.PdfStamper(reader, stream))
                    {
                        // Example: a three-page file is stamped "Page 1/3", "Page 2/3" and "Page
                        // 3/3".
                        int pageCount = reader.NumberOfPages;
                        // With ALIGN_RIGHT, x 568 marks where the text ends. y 15 is the baseline
                        // measured from the bottom of the page, and the final argument is a
                        // rotation of 0 degrees.
                        for (int j = 1; j <= pageCount; j++)
                        {
                            // The text goes on the under-content, so it is painted beneath any
                            // page content at that spot.
                            iTextSharp.text.pdf.ColumnText.ShowTextAligned(stamper.GetUnderContent(j), iTextSharp.text.Element.ALIGN_RIGHT, new iTextSharp.text.Phrase("Page " + j.ToString() + "/" + pageCount.ToString(), minorHeadNormal1), 568f, 15f, 0);
                        }
                    }
                    // The stamper must be disposed before ToArray, because disposing is what
                    // writes the complete stamped PDF into the stream.
                    bytes = stream.ToArray();
                }
                // The same path is overwritten in place. This only works because the source bytes
                // were fully read into memory beforehand.
                System.IO.File.WriteAllBytes(sPath ?? "", bytes);
            }
            catch (Exception ex)
            {
                // The catch does not rethrow, so the entry points do not learn that stamping
                // failed, and the unstamped file stays on disk.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + "  AddPageNumberToPDF : " + ex.Message.ToString());
            }
        }


        /// <summary>
        /// Same pipeline as GeneratePDF, but for one GSTR2BNotify summary instead of two row lists.
        /// UnReconcile picks the layout inside GSTR2BPDFContent, SellerGSTIN and Month are printed
        /// as given, and sPDFError is not written.
        /// </summary>
        public bool GenerateGSTR2BPDF(bool UnReconcile, string sFilePath, string sFileName, GSTR2BNotify lstFocus, string sCompanyName, string SellerGSTIN, string Month, ref string sPDFError)
        {
            // As in GeneratePDF, false is returned only for failures in path building, stream
            // opening, Open or Close.
            bool functionReturnValue = false;

            try
            {
                string spath = string.Empty;
                // Same path rule as GeneratePDF: a fixed C root when no folder is given, otherwise
                // the folder and file name joined with a backslash.
                if (string.IsNullOrEmpty(sFilePath) && !string.IsNullOrEmpty(sFileName))
                {
                    spath = "C:\\\\" + sFileName;
                }
                else 
                {
                    spath = sFilePath + "\\" + sFileName;
                }

                // Same A4 page and 15 point margins as GeneratePDF, so both reports lay out their
                // fixed-width tables the same way.
                Document doc = new Document(PageSize.A4, 15f, 15f, 15f, 15f);
                // FileMode.Create replaces any existing file of the same name.
                PdfWriter.GetInstance(doc, new FileStream(spath, FileMode.Create));
                doc.Open();

                Font minorHeadBold = FontFactory.GetFont("Arial", 8, Font.BOLD, BaseColor.Black);
                Font minorHeadNormal = FontFactory.GetFont("Arial", 8, Font.NORMAL, BaseColor.Black);

                try 
                {
                    GSTR2BPDFContent(UnReconcile, doc, lstFocus, sCompanyName, SellerGSTIN, Month);
                }
                catch (Exception ex)
                {
                    // Log entries here carry the GeneratePDF prefix, so in the log they read the
                    // same as those from the letter report.
                    FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " GeneratePDF: [GST Notify] In PDF Content : " + ex.Message.ToString());
                }
                
                doc.Close();

                // Stamping happens after Close for the same reason as in GeneratePDF: the page
                // total is only known once the document is finished.
                AddPageNumberToPDF(spath);

                // As in GeneratePDF, true is returned even if content building logged an error.
                functionReturnValue = true;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " GeneratePDF: [GST Notify] In PDF Creation : " + ex.Message.ToString());
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Writes the GSTR2B report. Nothing at all is written unless the summary has a GSTIN; the
        /// footer is drawn in every case. The seller GSTIN and month shown are the parameters
        /// passed in, not values from the data.
        /// </summary>
        private static void GSTR2BPDFContent(bool UnReconcile, Document docbody, GSTR2BNotify lstFocus, string sCompanyName, string SellerGSTIN, string Month)
        {
            // minorHeadNormal is set as each table's default-cell phrase, but the cells actually
            // added bring their own fonts, as in PDFContent.
            Font minorHeadBold = FontFactory.GetFont("Arial", 8, Font.BOLD, BaseColor.Black);
            Font minorHeadNormal = FontFactory.GetFont("Arial", 8, Font.NORMAL, BaseColor.Black);

            //Table Header Content 

            #region "Header"

            try
            {
                // A null summary throws at this test and is caught by the outer catch, after which
                // only the footer is written. A GSTIN that is blank or only spaces writes no
                // heading and no tables.
                if (!string.IsNullOrWhiteSpace(lstFocus.sGSTIN))
                {

                    try
                    {
                        // Three full-width rows: a fixed title, the seller GSTIN and the month.
                        // They have 10 point gaps between them and 20 points below, before the
                        // first table.
                        PdfPTable GSTtableHead = new PdfPTable(3);
                        GSTtableHead.LockedWidth = true;
                        GSTtableHead.SpacingBefore = 5;
                        GSTtableHead.SpacingAfter = 2;
                        GSTtableHead.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                        GSTtableHead.TotalWidth = 550;
                        float[] defWidth = new float[] { 170, 240, 140 };
                        GSTtableHead.SetWidths(defWidth);
                        GSTtableHead.HorizontalAlignment = 0;

                        // PaddingTop 20 on the title matches the gap above the greeting in the
                        // letter report.
                        GSTtableHead.AddCell(new PdfPCell(new Phrase("GSTR2B Matching result ", new Font(FontFactory.GetFont("Arial", 9)))) { Colspan = 3, Border = 0, PaddingTop = 20 });

                        GSTtableHead.AddCell(new PdfPCell(new Phrase("GSTIN : " + SellerGSTIN + " ", new Font(FontFactory.GetFont("Arial", 9)))) { Colspan = 3, Border = 0, PaddingTop = 10 });


                        GSTtableHead.AddCell(new PdfPCell(new Phrase("Month : " + Month + " ", new Font(FontFactory.GetFont("Arial", 9)))) { Colspan = 3, Border = 0, PaddingTop = 10, PaddingBottom = 20 });

 

                        docbody.Add(GSTtableHead);
                    }
                    catch (Exception ex)
                    {
                        FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " PDFContent: [GST Notify] In PDF GST Header Content : " + ex.Message.ToString());
                    }
                    //GST Records
                    try
                    {
                        // A null TabData throws here and is caught by the body catch below. An
                        // empty list writes no tables after the heading.
                        if (lstFocus.TabData.Count > 0)
                        {
                            // In unreconciled mode every tab is listed in its own table under the
                            // same "not uploaded" caption, whatever its iTab value.
                            if (UnReconcile)
                            {
                                // Each tab gets its own caption and table, so serial numbers
                                // restart at 1 for every tab. A tab with no rows still gets its
                                // caption.
                                foreach (GSTR2BNotifyData dr in lstFocus.TabData)
                                {
                                    string Info = string.Empty;
                                    Info = "Transactions you have not uploaded to the Common Portal ";


                                    PdfPTable tableA = new PdfPTable(3);
                                    tableA.LockedWidth = true;
                                    tableA.SpacingBefore = 5;
                                    tableA.SpacingAfter = 2;
                                    tableA.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                                    tableA.TotalWidth = 550;
                                    float[] defWidthA = new float[] { 170, 240, 140 };
                                    tableA.SetWidths(defWidthA);
                                    tableA.HorizontalAlignment = 0;

                                    tableA.AddCell(new PdfPCell(new Phrase(Info, new Font(FontFactory.GetFont("Arial", 9)))) { Colspan = 3, Border = 0, PaddingTop = 0, PaddingBottom = 2 });

                                    docbody.Add(tableA);

                                    // Same nine columns and widths as the letter tables, and the
                                    // amounts go through the same two-decimal invariant
                                    // formatting.
                                    PdfPTable tableLayout1BHead = new PdfPTable(9);
                                    tableLayout1BHead.LockedWidth = true;
                                    tableLayout1BHead.SpacingBefore = 5;
                                    tableLayout1BHead.SpacingAfter = 5;
                                    tableLayout1BHead.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                                    tableLayout1BHead.TotalWidth = 570;
                                    float[] defWidth1B = new float[] { 40, 70, 70, 70, 70, 70, 60, 60, 60 };
                                    tableLayout1BHead.SetWidths(defWidth1B);
                                    tableLayout1BHead.HorizontalAlignment = 0;


                                    AddCellToHeader(tableLayout1BHead, "Sl.No");
                                    AddCellToHeader(tableLayout1BHead, "Bill No");
                                    AddCellToHeader(tableLayout1BHead, "Bill Date");
                                    AddCellToHeader(tableLayout1BHead, "Taxable Value");
                                    AddCellToHeader(tableLayout1BHead, "CGST");
                                    AddCellToHeader(tableLayout1BHead, "SGST");
                                    AddCellToHeader(tableLayout1BHead, "IGST");
                                    AddCellToHeader(tableLayout1BHead, "Cess");
                                    AddCellToHeader(tableLayout1BHead, "Inv Value");
                                    tableLayout1BHead.HeaderRows = 1;


                                    // An empty tab's Data list leaves the table with only its
                                    // header row and trailing cell.
                                    for (int iRow = 0; iRow < dr.Data.Count; iRow++)
                                    {
                                        AddCellToBodyLAlign(tableLayout1BHead, (iRow + 1).ToString());
                                        // Each data cell takes the matching colour flag from its
                                        // row, so only the fields flagged in the data turn red.
                                        // The serial cell is never coloured.
                                        AddCellToBodyLAlign(tableLayout1BHead, dr.Data[iRow].BillNo, dr.Data[iRow].bBillNoColor);
                                        AddCellToBodyLAlign(tableLayout1BHead, dr.Data[iRow].BillDate, dr.Data[iRow].bBillDateColor);
                                        AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bTaxableColor);
                                        AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].CGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bCGSTColor);
                                        AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].SGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bSGSTColor);
                                        AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].IGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bIGSTColor);
                                        AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bCessColor);
                                        AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].InvValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bInvValueColor);
                                    }
                                    tableLayout1BHead.AddCell(new PdfPCell(new Phrase("", new Font(FontFactory.GetFont("Arial", 8, 1)))) { Colspan = 2, HorizontalAlignment = 1, Padding = 3, PaddingRight = 15, Border = 7, BorderWidthBottom = 0.2f, BorderWidthTop = 0.2f, BorderWidthLeft = 0.2f });
                                    docbody.Add(tableLayout1BHead);
                                }

                            }
                            else
                            {

                                // Each holder list has exactly one entry, so all matching tabs
                                // merge into a single table with one continuous serial run.
                                List<GSTR2BNotifyData> lstGSTR2BMatch = new List<GSTR2BNotifyData>();
                                // The holder starts with an empty Data list, so the Concat below
                                // has a non-null source on its first pass.
                                lstGSTR2BMatch.Add(new GSTR2BNotifyData { Data = new List<GSTR2Report>() });

                                List<GSTR2BNotifyData> lstGSTR2BMisMatch = new List<GSTR2BNotifyData>();
                                lstGSTR2BMisMatch.Add(new GSTR2BNotifyData { Data = new List<GSTR2Report>() });

                                // Tabs are merged in TabData order. Rows from tab 1 come before
                                // those from tab 2 only when tab 1 comes first in the list.
                                foreach (GSTR2BNotifyData dr in lstFocus.TabData)
                                {
                                    // Tabs 1 and 2 together form Table A, the rows with mismatched
                                    // fields.
                                    if (dr.iTab == 1 || dr.iTab == 2)
                                    {
                                        // Concat plus ToList builds a new list each time, so the
                                        // source tab lists are left unchanged.
                                        lstGSTR2BMatch[0].Data = (lstGSTR2BMatch[0]).Data.Concat(dr.Data).ToList();
                                    }
                                }


                                // Example: tabs 1 (two rows), 2 (one row), 3 (no rows) and 5 (four
                                // rows) produce Table A with serials 1 to 3, an empty Table B,
                                // then Table C with serials 1 to 4. A tab with any iTab outside 1
                                // to 5 appears in no table in this mode.
                                foreach (GSTR2BNotifyData dr in lstFocus.TabData)
                                {
                                    int iTab = dr.iTab;
                                    // Tabs 4 and 5 together form Table C, records uploaded by the
                                    // supplier that have no entry in the accounts.
                                    if (iTab == 4 || iTab == 5)
                                    {
                                        // Same Concat pattern as for Table A, building a new list
                                        // for each tab that is merged.
                                        lstGSTR2BMisMatch[0].Data = (lstGSTR2BMisMatch[0]).Data.Concat(dr.Data).ToList();
                                    }
                                }

                                // The loop runs once because the holder list has one entry. When
                                // present, output always comes in the order Table A, each Table B,
                                // then Table C.
                                foreach (GSTR2BNotifyData dr in lstGSTR2BMatch)
                                {

                                    // An empty merged set skips Table A entirely, caption
                                    // included.
                                    if (dr.Data.Count() > 0)
                                    {
                                        string Info = "Table A :Transactions with mismatched fields. Mismatched fields are highlighted in red color";

                                        PdfPTable tableA = new PdfPTable(3);
                                        tableA.LockedWidth = true;
                                        tableA.SpacingBefore = 5;
                                        tableA.SpacingAfter = 2;
                                        tableA.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                                        tableA.TotalWidth = 550;
                                        float[] defWidthA = new float[] { 170, 240, 140 };
                                        tableA.SetWidths(defWidthA);
                                        tableA.HorizontalAlignment = 0;

                                        tableA.AddCell(new PdfPCell(new Phrase(Info, new Font(FontFactory.GetFont("Arial", 9)))) { Colspan = 3, Border = 0, PaddingTop = 0, PaddingBottom = 2 });

                                        docbody.Add(tableA);

                                        PdfPTable tableLayout1BHead = new PdfPTable(9);
                                        tableLayout1BHead.LockedWidth = true;
                                        tableLayout1BHead.SpacingBefore = 5;
                                        tableLayout1BHead.SpacingAfter = 5;
                                        tableLayout1BHead.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                                        tableLayout1BHead.TotalWidth = 570;
                                        float[] defWidth1B = new float[] { 40, 70, 70, 70, 70, 70, 60, 60, 60 };
                                        tableLayout1BHead.SetWidths(defWidth1B);
                                        tableLayout1BHead.HorizontalAlignment = 0;


                                        AddCellToHeader(tableLayout1BHead, "Sl.No");
                                        AddCellToHeader(tableLayout1BHead, "Bill No");
                                        AddCellToHeader(tableLayout1BHead, "Bill Date");
                                        AddCellToHeader(tableLayout1BHead, "Taxable Value");
                                        AddCellToHeader(tableLayout1BHead, "CGST");
                                        AddCellToHeader(tableLayout1BHead, "SGST");
                                        AddCellToHeader(tableLayout1BHead, "IGST");
                                        AddCellToHeader(tableLayout1BHead, "Cess");
                                        AddCellToHeader(tableLayout1BHead, "Inv Value");
                                        tableLayout1BHead.HeaderRows = 1;


                                        // Serials run continuously over the merged rows, whichever
                                        // tab each row came from.
                                        for (int iRow = 0; iRow < dr.Data.Count; iRow++)
                                        {
                                            AddCellToBodyLAlign(tableLayout1BHead, (iRow + 1).ToString());
                                            AddCellToBodyLAlign(tableLayout1BHead, dr.Data[iRow].BillNo, dr.Data[iRow].bBillNoColor);
                                            AddCellToBodyLAlign(tableLayout1BHead, dr.Data[iRow].BillDate, dr.Data[iRow].bBillDateColor);
                                            AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bTaxableColor);
                                            AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].CGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bCGSTColor);
                                            AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].SGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bSGSTColor);
                                            AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].IGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bIGSTColor);
                                            AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bCessColor);
                                            AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].InvValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bInvValueColor);
                                        }
                                        tableLayout1BHead.AddCell(new PdfPCell(new Phrase("", new Font(FontFactory.GetFont("Arial", 8, 1)))) { Colspan = 2, HorizontalAlignment = 1, Padding = 3, PaddingRight = 15, Border = 7, BorderWidthBottom = 0.2f, BorderWidthTop = 0.2f, BorderWidthLeft = 0.2f });
                                        // Added after its rows, so Table A is complete in the
                                        // document before any Table B caption.
                                        docbody.Add(tableLayout1BHead);
                                    }
                                }



                                // A third pass over TabData, made after Table A is already in the
                                // document. Every Table B therefore follows Table A, whatever
                                // order the tabs arrive in.
                                foreach (GSTR2BNotifyData dr in lstFocus.TabData)
                                {
                                    int iTab = dr.iTab;
                                    string Info = string.Empty;
                                    // Each tab 3 entry becomes its own Table B. Unlike Tables A
                                    // and C, it is printed even when it has no rows.
                                    if (iTab == 3)
                                    {
                                        Info = "Table B :Transactions you have not uploaded to the Common Portal ";

                                        PdfPTable tableA = new PdfPTable(3);
                                        tableA.LockedWidth = true;
                                        tableA.SpacingBefore = 5;
                                        tableA.SpacingAfter = 2;
                                        tableA.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                                        tableA.TotalWidth = 550;
                                        float[] defWidthA = new float[] { 170, 240, 140 };
                                        tableA.SetWidths(defWidthA);
                                        tableA.HorizontalAlignment = 0;

                                        tableA.AddCell(new PdfPCell(new Phrase(Info, new Font(FontFactory.GetFont("Arial", 9)))) { Colspan = 3, Border = 0, PaddingTop = 0, PaddingBottom = 2 });

                                        docbody.Add(tableA);

                                        PdfPTable tableLayout1BHead = new PdfPTable(9);
                                        tableLayout1BHead.LockedWidth = true;
                                        tableLayout1BHead.SpacingBefore = 5;
                                        tableLayout1BHead.SpacingAfter = 5;
                                        tableLayout1BHead.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                                        tableLayout1BHead.TotalWidth = 570;
                                        float[] defWidth1B = new float[] { 40, 70, 70, 70, 70, 70, 60, 60, 60 };
                                        tableLayout1BHead.SetWidths(defWidth1B);
                                        tableLayout1BHead.HorizontalAlignment = 0;


                                        AddCellToHeader(tableLayout1BHead, "Sl.No");
                                        AddCellToHeader(tableLayout1BHead, "Bill No");
                                        AddCellToHeader(tableLayout1BHead, "Bill Date");
                                        AddCellToHeader(tableLayout1BHead, "Taxable Value");
                                        AddCellToHeader(tableLayout1BHead, "CGST");
                                        AddCellToHeader(tableLayout1BHead, "SGST");
                                        AddCellToHeader(tableLayout1BHead, "IGST");
                                        AddCellToHeader(tableLayout1BHead, "Cess");
                                        AddCellToHeader(tableLayout1BHead, "Inv Value");
                                        tableLayout1BHead.HeaderRows = 1;


                                        // Each Table B numbers its own rows from 1.
                                        for (int iRow = 0; iRow < dr.Data.Count; iRow++)
                                        {
                                            AddCellToBodyLAlign(tableLayout1BHead, (iRow + 1).ToString());
                                            AddCellToBodyLAlign(tableLayout1BHead, dr.Data[iRow].BillNo, dr.Data[iRow].bBillNoColor);
                                            AddCellToBodyLAlign(tableLayout1BHead, dr.Data[iRow].BillDate, dr.Data[iRow].bBillDateColor);
                                            AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bTaxableColor);
                                            AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].CGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bCGSTColor);
                                            AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].SGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bSGSTColor);
                                            AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].IGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bIGSTColor);
                                            AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bCessColor);
                                            AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].InvValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bInvValueColor);
                                        }
                                        tableLayout1BHead.AddCell(new PdfPCell(new Phrase("", new Font(FontFactory.GetFont("Arial", 8, 1)))) { Colspan = 2, HorizontalAlignment = 1, Padding = 3, PaddingRight = 15, Border = 7, BorderWidthBottom = 0.2f, BorderWidthTop = 0.2f, BorderWidthLeft = 0.2f });
                                        docbody.Add(tableLayout1BHead);
                                    }
                                }

                                // Written last, after all Table B entries, so Table C always
                                // closes the report body.
                                foreach (GSTR2BNotifyData dr in lstGSTR2BMisMatch)
                                {

                                    // An empty merged set skips Table C entirely.
                                    if (dr.Data.Count() > 0)
                                    {
                                        string Info = "Table C : These records uploaded by you do not exist in our accounts. Recheck these.";

                                        PdfPTable tableA = new PdfPTable(3);
                                        tableA.LockedWidth = true;
                                        tableA.SpacingBefore = 5;
                                        tableA.SpacingAfter = 2;
                                        tableA.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                                        tableA.TotalWidth = 550;
                                        float[] defWidthA = new float[] { 170, 240, 140 };
                                        tableA.SetWidths(defWidthA);
                                        tableA.HorizontalAlignment = 0;

                                        tableA.AddCell(new PdfPCell(new Phrase(Info, new Font(FontFactory.GetFont("Arial", 9)))) { Colspan = 3, Border = 0, PaddingTop = 0, PaddingBottom = 2 });

                                        docbody.Add(tableA);

                                        PdfPTable tableLayout1BHead = new PdfPTable(9);
                                        tableLayout1BHead.LockedWidth = true;
                                        tableLayout1BHead.SpacingBefore = 5;
                                        tableLayout1BHead.SpacingAfter = 5;
                                        tableLayout1BHead.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                                        tableLayout1BHead.TotalWidth = 570;
                                        float[] defWidth1B = new float[] { 40, 70, 70, 70, 70, 70, 60, 60, 60 };
                                        tableLayout1BHead.SetWidths(defWidth1B);
                                        tableLayout1BHead.HorizontalAlignment = 0;


                                        AddCellToHeader(tableLayout1BHead, "Sl.No");
                                        AddCellToHeader(tableLayout1BHead, "Bill No");
                                        AddCellToHeader(tableLayout1BHead, "Bill Date");
                                        AddCellToHeader(tableLayout1BHead, "Taxable Value");
                                        AddCellToHeader(tableLayout1BHead, "CGST");
                                        AddCellToHeader(tableLayout1BHead, "SGST");
                                        AddCellToHeader(tableLayout1BHead, "IGST");
                                        AddCellToHeader(tableLayout1BHead, "Cess");
                                        AddCellToHeader(tableLayout1BHead, "Inv Value");
                                        tableLayout1BHead.HeaderRows = 1;


                                        // Serials run across the merged rows of tabs 4 and 5 in
                                        // merge order.
                                        for (int iRow = 0; iRow < dr.Data.Count; iRow++)
                                        {
                                            AddCellToBodyLAlign(tableLayout1BHead, (iRow + 1).ToString());
                                            AddCellToBodyLAlign(tableLayout1BHead, dr.Data[iRow].BillNo, dr.Data[iRow].bBillNoColor);
                                            AddCellToBodyLAlign(tableLayout1BHead, dr.Data[iRow].BillDate, dr.Data[iRow].bBillDateColor);
                                            AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bTaxableColor);
                                            AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].CGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bCGSTColor);
                                            AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].SGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bSGSTColor);
                                            AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].IGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bIGSTColor);
                                            AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bCessColor);
                                            AddCellToBodyRAlign(tableLayout1BHead, Convert.ToDouble(dr.Data[iRow].InvValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), dr.Data[iRow].bInvValueColor);
                                        }
                                        tableLayout1BHead.AddCell(new PdfPCell(new Phrase("", new Font(FontFactory.GetFont("Arial", 8, 1)))) { Colspan = 2, HorizontalAlignment = 1, Padding = 3, PaddingRight = 15, Border = 7, BorderWidthBottom = 0.2f, BorderWidthTop = 0.2f, BorderWidthLeft = 0.2f });
                                        docbody.Add(tableLayout1BHead);
                                    }

                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        // Any body error, including a failed amount conversion, drops the table
                        // being built and everything after it. Tables already added stay in the
                        // document.
                        FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " PDFContent: [GST Notify] In PDF GST Body Content : " + ex.Message.ToString());
                    }
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " PDFContent: [GST Notify] In PDF GST Header Content : " + ex.Message.ToString());
            }

            #endregion

                // The footer is outside every try, so an exception here reaches the content catch
                // in GenerateGSTR2BPDF. The document is still closed and stamped.
                PdfPTable tableFooterA = new PdfPTable(1);
                tableFooterA.LockedWidth = true;
                tableFooterA.SpacingBefore = 5;
                tableFooterA.SpacingAfter = 5;
                tableFooterA.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                // Same one-column, 570 point frame as the letter footer, holding a nested text
                // table.
                tableFooterA.TotalWidth = 570;
                float[] widthA = new float[] { 570 };
                tableFooterA.SetWidths(widthA);
                tableFooterA.HorizontalAlignment = 0;


                PdfPTable tableLay3 = new PdfPTable(1);
                tableLay3.LockedWidth = true;
                tableLay3.SpacingBefore = 20;
                tableLay3.SpacingAfter = 10;
                tableLay3.DefaultCell.Phrase = new Phrase { Font = minorHeadNormal };
                tableLay3.TotalWidth = 570;
                float[] defWidth3 = new float[] { 570 };
                tableLay3.SetWidths(defWidth3);
                tableLay3.HorizontalAlignment = 0;


                // The footer timestamp is local machine time in day-month-year, 24-hour format.
                PDFCellContentFormat(tableLay3, "Generated by Focus Landatix on " + System.DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss"), 0, 0, 3, 0, 0, 0);


                tableFooterA.AddCell(new PdfPCell(tableLay3) { Border = 0 });

                // As in the letter report, the footer is added to the document flow after the
                // last table.
                docbody.Add(tableFooterA);

        }
    }
}
