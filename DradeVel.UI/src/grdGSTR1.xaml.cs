/*
 * Prints consolidated e-way bills, one per printed page, and checks the order of a From/To date
 * range. The print handler reads the bill at the shared index iPrintDoc from
 * lstGridPrintTripsheetData and advances that index on every call. It then sets HasMorePages so
 * the print job keeps raising the event until the index reaches the list count. For each bill it
 * writes a QR code image to the temp folder, then draws a header, a detail block with the QR
 * image, an item table and a footer at fixed coordinates. The date handler runs when a date
 * control loses almeno, and only the To date control is checked.
 */
using Focus.Common.DataStructs;
using FControls;
using System;
using DradeVel.BL;
using DradeVel.DataStructs;
using System.Windows;
using System.IO;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;
using Merge = Focus.Common.DataStructs;
using Masters = Focus.Masters.DataStructs;
using System.Globalization;
using System.IO.Compression;
using Focus.GSTN.API.Clients;

namespace DradeVel.UI
{
    public partial class grdEWayBill : Grid
    {
        /// <summary>
        /// Handles one page per call. Any exception is logged and shown instead of being thrown to
        /// the print engine.
        /// </summary>
        private void printBulkConsolEwayBill_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            try
            {
                // Raises the shared flag that page printing has started, on every page.
                bPrintPage = true;
                // The bill is read at the current index and the index is advanced before any
                // drawing. If drawing fails later, the next call still moves on to the following
                // bill.
                EWayBillConsolidatePrint fPrintTripsheetData = lstGridPrintTripsheetData[iPrintDoc];
                iPrintDoc += 1;

                string sQrCodePath = string.Empty;

                string sImagePath = System.IO.Path.GetTempPath();

                // Builds a file name from the bill number and the current time. For example, bill
                // "1234" printed at 14:05:09 gives "QRcode_1234_140509.png" under the temp path.
                string sQrCodeText = sImagePath + "\\QRcode_" + fPrintTripsheetData.ConsolidatedEWayBillNo + "_" + System.DateTime.Now.ToString("HHmmss") + ".png";

                // The QR payload is the bill number, transporter ID and date joined by "/", such
                // as "1234/T01/01/04/2024" when the date text itself holds slashes.
                string data = fPrintTripsheetData.ConsolidatedEWayBillNo + "/" + fPrintTripsheetData.TransporterID + "/" + fPrintTripsheetData.Date;

                int i = QRcode.GenerateConsolidateQRCode(data, sQrCodeText, 5);
                // Only a return value of 1 keeps the generated file path. Any other result leaves
                // sQrCodePath empty, and the QR image is skipped further down.
                if (i == 1)
                    sQrCodePath = sQrCodeText;

                // When the bill number is empty nothing is drawn, and printing moves on to the
                // next bill if more remain in the list.
                if (fPrintTripsheetData.ConsolidatedEWayBillNo != "")
                {

                    // This format is passed only to the table cell strings, so their text is
                    // centred vertically inside each rectangle.
                    System.Drawing.StringFormat gstFormat = new System.Drawing.StringFormat();
                    //Centre Align the text vertically
                    gstFormat.LineAlignment = System.Drawing.StringAlignment.Center;
                    // val1 is the table's left edge and val2 the top of the row being drawn. Both
                    // are set before the item loop.
                    int val1 = 0;
                    int val2 = 0;

                    // The title and subtitle are placed at fixed page coordinates, with no
                    // relation to the page margins.
                    e.Graphics.DrawString("E - WAY BILL SYSTEM",
                       new System.Drawing.Font("Algerian", 16, System.Drawing.FontStyle.Bold),
                       System.Drawing.Brushes.Black, new System.Drawing.PointF(302, 60));
                    e.Graphics.DrawString("Consolidated E-Way Bill",
                      new System.Drawing.Font("Verdana", 11, System.Drawing.FontStyle.Bold),
                      System.Drawing.Brushes.Black, new System.Drawing.PointF(311, 117));

                    #region Line sperator

                    // Full-width grey rule under the titles, from x 30 to 800.
                    System.Drawing.PointF start = new System.Drawing.PointF(30, 153);
                    System.Drawing.PointF end = new System.Drawing.PointF(800, 153);
                    e.Graphics.DrawLine(
                        new System.Drawing.Pen(System.Drawing.Color.Gray, 2),
                        start, end);
                    #endregion

                    // Base y of section 1. The label rows below sit 25 apart from it, at y 190,
                    // 215, 240, 265, 290 and 315.
                    float grp1start = 165;
                    #region Group Heading
                    e.Graphics.DrawString("1. Consolidated E-Way Bill Details",
                      new System.Drawing.Font("Arail", 8, System.Drawing.FontStyle.Bold),
                      System.Drawing.Brushes.Black, new System.Drawing.PointF(35, 160));

                    #endregion

                    #region Tripsheet Details
                    // Each row pairs a regular label at x 35 with a bold value at x 220.
                    e.Graphics.DrawString("Consolidated E-Way Bill No",
                   new System.Drawing.Font("Arail", 8, System.Drawing.FontStyle.Regular),
                   System.Drawing.Brushes.Black, new System.Drawing.PointF(35, grp1start + 25));
                    e.Graphics.DrawString(fPrintTripsheetData.ConsolidatedEWayBillNo,
                      new System.Drawing.Font("Arail", 8, System.Drawing.FontStyle.Bold),
                      System.Drawing.Brushes.Black, new System.Drawing.PointF(220, grp1start + 25));
                    e.Graphics.DrawString("Date:",
                 new System.Drawing.Font("Arail", 8, System.Drawing.FontStyle.Regular),
                 System.Drawing.Brushes.Black, new System.Drawing.PointF(35, grp1start + 50));
                    e.Graphics.DrawString(fPrintTripsheetData.Date,
                      new System.Drawing.Font("Arail", 8, System.Drawing.FontStyle.Bold),
                      System.Drawing.Brushes.Black, new System.Drawing.PointF(220, grp1start + 50));
                    e.Graphics.DrawString("Transporter ID",
                 new System.Drawing.Font("Arail", 8, System.Drawing.FontStyle.Regular),
                 System.Drawing.Brushes.Black, new System.Drawing.PointF(35, grp1start + 75));
                    e.Graphics.DrawString(fPrintTripsheetData.TransporterID,
                      new System.Drawing.Font("Arail", 8, System.Drawing.FontStyle.Bold),
                      System.Drawing.Brushes.Black, new System.Drawing.PointF(220, grp1start + 75));
                    e.Graphics.DrawString("Vehicle No",
                 new System.Drawing.Font("Arail", 8, System.Drawing.FontStyle.Regular),
                 System.Drawing.Brushes.Black, new System.Drawing.PointF(35, grp1start + 100));
                    e.Graphics.DrawString(fPrintTripsheetData.VehicleNo,
                      new System.Drawing.Font("Arail", 8, System.Drawing.FontStyle.Bold),
                      System.Drawing.Brushes.Black, new System.Drawing.PointF(220, grp1start + 100));
                    e.Graphics.DrawString("From",
                 new System.Drawing.Font("Arail", 8, System.Drawing.FontStyle.Regular),
                 System.Drawing.Brushes.Black, new System.Drawing.PointF(35, grp1start + 125));
                    e.Graphics.DrawString(fPrintTripsheetData.From,
                      new System.Drawing.Font("Arail", 8, System.Drawing.FontStyle.Bold),
                      System.Drawing.Brushes.Black, new System.Drawing.PointF(220, grp1start + 125));
                    e.Graphics.DrawString("Mode",
                 new System.Drawing.Font("Arail", 8, System.Drawing.FontStyle.Regular),
                 System.Drawing.Brushes.Black, new System.Drawing.PointF(35, grp1start + 150));
                    e.Graphics.DrawString(fPrintTripsheetData.Mode,
                      new System.Drawing.Font("Arail", 8, System.Drawing.FontStyle.Bold),
                      System.Drawing.Brushes.Black, new System.Drawing.PointF(220, grp1start + 150));
                    // The QR image is drawn at x 520 with its top level with grp1start, to the
                    // right of the detail rows.
                    if (sQrCodePath != "")
                    {
                        System.Drawing.Image img = System.Drawing.Image.FromFile(sQrCodePath);
                        e.Graphics.DrawImage(img, new System.Drawing.PointF(520, grp1start));
                    }

                    #endregion

                    #region Line sperator
                    // Grey rule at y 340 (165 + 175), below the last detail row at 315.
                    System.Drawing.PointF start1 = new System.Drawing.PointF(30, grp1start + 175);
                    System.Drawing.PointF end1 = new System.Drawing.PointF(800, grp1start + 175);
                    e.Graphics.DrawLine(
                        new System.Drawing.Pen(System.Drawing.Color.Gray, 2),
                        start1, end1);
                    #endregion

                    #region Group Heading
                    e.Graphics.DrawString("2. Item Details",
                      new System.Drawing.Font("Arail", 8, System.Drawing.FontStyle.Bold),
                      System.Drawing.Brushes.Black, new System.Drawing.PointF(35, grp1start + 185));

                    #endregion

                    #region Item Details

                    // The table starts at x 35 and y 375 (165 + 210).
                    val1 = 35;
                    val2 = Convert.ToInt32(grp1start + 210);
                    // With no items, the loop draws neither a header nor any rows. val2 then stays
                    // at 375 and the closing rule falls at y 395.
                    for (int i1 = 0; i1 < fPrintTripsheetData.ItemDetails.Count; i1++)
                    {
                        // Draws a 760-wide, 30-high box at the current val2. On the first pass
                        // this box frames the header row at y 375.
                        e.Graphics.DrawRectangle(System.Drawing.Pens.Black, val1, val2, 760, 30);

                        // The column headings are drawn only on the first pass. Their x offsets
                        // (5, 50, 200, 300, 430, 500, 670) are reused for the data cells below.
                        if (i1 == 0)
                        {
                            e.Graphics.DrawString("S.No.",
                          new System.Drawing.Font("Arail", 7, System.Drawing.FontStyle.Bold),
                          System.Drawing.Brushes.Black, new System.Drawing.RectangleF(val1 + 5, val2, 70, 30), gstFormat);
                            e.Graphics.DrawString("E-WayBill No. & Date",
                         new System.Drawing.Font("Arail", 7, System.Drawing.FontStyle.Bold),
                         System.Drawing.Brushes.Black, new System.Drawing.RectangleF(val1 + 50, val2, 150, 30), gstFormat);
                            e.Graphics.DrawString("E-WayBill By",
                         new System.Drawing.Font("Arail", 7, System.Drawing.FontStyle.Bold),
                         System.Drawing.Brushes.Black, new System.Drawing.RectangleF(val1 + 200, val2, 150, 30), gstFormat);
                            e.Graphics.DrawString("Document No. & Date",
                      new System.Drawing.Font("Arail", 7, System.Drawing.FontStyle.Bold),
                      System.Drawing.Brushes.Black, new System.Drawing.RectangleF(val1 + 300, val2, 150, 30), gstFormat);
                            e.Graphics.DrawString("Value",
                      new System.Drawing.Font("Arail", 7, System.Drawing.FontStyle.Bold),
                      System.Drawing.Brushes.Black, new System.Drawing.RectangleF(val1 + 430, val2, 100, 30), gstFormat);
                            e.Graphics.DrawString("To",
                      new System.Drawing.Font("Arail", 7, System.Drawing.FontStyle.Bold),
                      System.Drawing.Brushes.Black, new System.Drawing.RectangleF(val1 + 500, val2, 150, 30), gstFormat);
                            e.Graphics.DrawString("Valid Till Date",
                      new System.Drawing.Font("Arail", 7, System.Drawing.FontStyle.Bold),
                      System.Drawing.Brushes.Black, new System.Drawing.RectangleF(val1 + 670, val2, 100, 30), gstFormat);

                            // Moves val2 below the header to y 405, so the first item's text goes
                            // in the row under the headings.
                            val2 = Convert.ToInt32(grp1start + 240);

                            // Vertical lines at x 35 and 795, from y 375 to 435, close the sides
                            // of the header row and of the first item row.
                            e.Graphics.DrawLine(new System.Drawing.Pen(System.Drawing.Color.Black), val1, grp1start + 210, val1, val2 + 30);
                            e.Graphics.DrawLine(new System.Drawing.Pen(System.Drawing.Color.Black), 795, grp1start + 210, 795, val2 + 30);
                        }

                        // Data cells are 28 high and start 2 below the row top, which keeps the
                        // text inside the row's box. The serial number counts from 1.
                        e.Graphics.DrawString((i1 + 1).ToString() + ".",
                      new System.Drawing.Font("Arail", 7, System.Drawing.FontStyle.Regular),
                      System.Drawing.Brushes.Black, new System.Drawing.RectangleF(val1 + 5, val2 + 2, 70, 28), gstFormat);

                        e.Graphics.DrawString(fPrintTripsheetData.ItemDetails[i1].EWaybillNoDate,
                      new System.Drawing.Font("Arail", 7, System.Drawing.FontStyle.Regular),
                      System.Drawing.Brushes.Black, new System.Drawing.RectangleF(val1 + 50, val2 + 2, 150, 28), gstFormat);

                        e.Graphics.DrawString(fPrintTripsheetData.ItemDetails[i1].EWaybillBy,
                     new System.Drawing.Font("Arail", 7, System.Drawing.FontStyle.Regular),
                     System.Drawing.Brushes.Black, new System.Drawing.RectangleF(val1 + 200, val2 + 2, 150, 28), gstFormat);

                        e.Graphics.DrawString(fPrintTripsheetData.ItemDetails[i1].DocumentNoDate,
                    new System.Drawing.Font("Arail", 7, System.Drawing.FontStyle.Regular),
                    System.Drawing.Brushes.Black, new System.Drawing.RectangleF(val1 + 300, val2 + 2, 150, 28), gstFormat);

                        // Value is converted to decimal and shown with two decimals in invariant
                        // culture, so 1500 prints as "1500.00". A value that cannot be converted
                        // throws, and the catch below handles it.
                        e.Graphics.DrawString(Convert.ToDecimal(fPrintTripsheetData.ItemDetails[i1].Value).ToString("F02", CultureInfo.InvariantCulture),
                    new System.Drawing.Font("Arail", 7, System.Drawing.FontStyle.Regular),
                    System.Drawing.Brushes.Black, new System.Drawing.RectangleF(val1 + 430, val2 + 2, 100, 28), gstFormat);

                        e.Graphics.DrawString(fPrintTripsheetData.ItemDetails[i1].To,
                     new System.Drawing.Font("Arail", 7, System.Drawing.FontStyle.Regular),
                     System.Drawing.Brushes.Black, new System.Drawing.RectangleF(val1 + 500, val2 + 2, 150, 28), gstFormat);

                        e.Graphics.DrawString(fPrintTripsheetData.ItemDetails[i1].ValidTillDate,
                     new System.Drawing.Font("Arail", 7, System.Drawing.FontStyle.Regular),
                     System.Drawing.Brushes.Black, new System.Drawing.RectangleF(val1 + 670, val2 + 2, 100, 28), gstFormat);

                        // The next row's top is computed from the index rather than added to val2.
                        // Item k+1 starts at 405 + 30(k+1). For example, with two items val2 ends
                        // at 465.
                        val2 = Convert.ToInt32(grp1start + 240 + ((i1 + 1) * 30));
                    }

                    // Line sperator
                    System.Drawing.PointF start2 = new System.Drawing.PointF(30, val2 + 20);
                    // Grey rule 20 below the position after the last row.
                    System.Drawing.PointF end2 = new System.Drawing.PointF(800, val2 + 20);
                    e.Graphics.DrawLine(
                        new System.Drawing.Pen(System.Drawing.Color.Gray, 2),
                        start2, end2);

                    #region Footer
                    // Footer text 25 below that position, so it follows the table's height.
                    e.Graphics.DrawString("Generated from ALMENO",
                     new System.Drawing.Font("Arail", 6), System.Drawing.Brushes.Black,
                     new System.Drawing.PointF(30, val2 + 25));
                    // **** FOR TOTAL PRINTED PAGES ****
                    e.Graphics.DrawString("1" + "/" + "1",
                         new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black,
                         e.MarginBounds.Right, e.MarginBounds.Bottom);
                    #endregion

                    #endregion
                }

                // A page is used for every entry even when its bill number is empty. The job keeps
                // asking for pages until each entry in the list has been consumed by the index.
                if (iPrintDoc == lstGridPrintTripsheetData.Count)
                {
                    e.HasMorePages = false;
                }
                else
                {
                    e.HasMorePages = true;
                }
            }
            catch (Exception ex)
            {
                // The arrow cursor is forced only while the log entry is written.
                using (new OverrideCursor(Cursors.Arrow))
                {
                    // Each log line holds the current time, the class and method name, and the
                    // exception message.
                    FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [grdEWayBill] printBulkConsolEwayBill_PrintPage : " + ex.Message);
                }

                // HasMorePages is not set on this path, so printing stops after the page that
                // failed.
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// The handler checks the sender's Name, so it can be attached to several controls while
        /// acting only for fdtpToDate.
        /// </summary>
        private void fdtpToDate_LostAlmeno(object sender, RoutedEventArgs e)
        {
            string sname = ((FrameworkElement)sender).Name;
            if (sname.Equals("fdtpToDate"))
            {
                // Both dates are read as integers and compared numerically. The check relies on
                // later dates giving larger values.
                int fromdate = fdtpFromDate.Date;
                int todate = fdtpToDate.Date;
                // Equal dates pass, and only a To date strictly before the From date is rejected.
                if (todate < fromdate)
                {
                    FMessageBox.Show("To Date can't be less than From Date", "Almeno8", MessageBoxButton.OK, MessageBoxImage.Error);
                    // On a bad range the From date is moved back to the To date instead of the To
                    // date being changed, so the two end up equal; almeno is then sent back to
                    // the To date control.
                    fdtpFromDate.Date = todate;
                    fdtpToDate.Focus();
                }
            }
        }
    }
}
