using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using Microsoft.Win32;

using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Focus.GSTN.API.Models.IRN;
using TelsaRix.Schema;
using Focus.GSTN.API.Models.EWayBill;
using Focus.GSTN.API.Classes;
using Image = System.Drawing.Image;

namespace DradeVel.UI
{
    public partial class wndEWayBillPopup : FPopupWindow
    {
        private PrintEWB PrintObj;
        private bool bprint = false;
        /// <summary>
        /// PrintPage handler for the permit slip. A non-empty Mode prints the full e-Way Bill with
        /// QR code, validity dates and a Part-B vehicle table; an empty or whitespace Mode prints
        /// only the shorter Part-A slip. Everything is drawn on one page, and HasMorePages is never
        /// set, so the job always ends after this page.
        /// </summary>
        private void PrintOnlineEWB_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            try
            {
                // This flag is set as soon as the handler runs, before any drawing, so it stays
                // true even when drawing then throws into the catch below.
                bprint = true;
                // Nothing at all is drawn when the permit number is empty, yet the page is still
                // emitted as a blank sheet. A null number passes this check and is printed as
                // usual.
                if (PrintObj.EWay_Bill_no != "")
                {
                    System.Drawing.StringFormat drawFormat = new System.Drawing.StringFormat();
                    drawFormat.LineAlignment = System.Drawing.StringAlignment.Center;
                    int x = 0;
                    int y = 0;
                    float Ytrack = 0;
                    e.Graphics.DrawString("E WAY BILL SYSTEM", new System.Drawing.Font("Algerian", 16, System.Drawing.FontStyle.Bold), System.Drawing.Brushes.Black, new System.Drawing.PointF(300, 60));
                    // Mode is tested three times in this method: for the heading, for the field
                    // labels and for Part-B. All three tests must stay the same or the two layouts
                    // get mixed.
                    if (!string.IsNullOrWhiteSpace(PrintObj.Mode))
                    {
                        e.Graphics.DrawString("e-Way Bill", new System.Drawing.Font("Verdana", 11, System.Drawing.FontStyle.Bold), System.Drawing.Brushes.Black, new System.Drawing.PointF(360, 118));
                        if (PrintObj.QRCodepath != "")
                        {
                            // The file is read again on every print. A missing or unreadable path
                            // throws, and the error goes to the catch, so the rest of the page is
                            // not drawn.
                            Image QRimage = Image.FromFile(PrintObj.QRCodepath);
                            e.Graphics.DrawImage(QRimage, new System.Drawing.PointF(350, 140));
                        }
                        // The full layout starts its fields at 265 to leave room below the QR
                        // image drawn at y=140. The Part-A slip has no image and starts at 180.
                        // Every later row is offset from Ytrack, so changing one of these values
                        // moves the whole body.
                        Ytrack = 265;
                    }
                    else
                    {
                        e.Graphics.DrawString("Part - A Slip", new System.Drawing.Font("Verdana", 11, System.Drawing.FontStyle.Bold), System.Drawing.Brushes.Black, new System.Drawing.PointF(360, 118));
                        Ytrack = 180;
                    }

                    // Both branches use the same 25-point row spacing. The full layout adds a
                    // "Valid Until" row at +100, which the Part-A slip leaves out.
                    if (!string.IsNullOrWhiteSpace(PrintObj.Mode))
                    {
                        e.Graphics.DrawString("E-Way Bill No:", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack));
                        e.Graphics.DrawString(PrintObj.EWay_Bill_no, new System.Drawing.Font("Arail", 8, System.Drawing.FontStyle.Bold), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack));

                        e.Graphics.DrawString("E-Way Bill Date:", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 25));
                        e.Graphics.DrawString(PrintObj.EWay_Bill_Date, new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack + 25));

                        e.Graphics.DrawString("Generated By:", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 50));
                        e.Graphics.DrawString(PrintObj.Generated_By, new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack + 50));

                        e.Graphics.DrawString("Valid From:", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 75));
                        e.Graphics.DrawString(PrintObj.Valid_From, new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack + 75));

                        e.Graphics.DrawString("Valid Until:", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 100));
                        e.Graphics.DrawString(PrintObj.Valid_To, new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack + 100));
                    }
                    else
                    {
                        e.Graphics.DrawString("Unique No.", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack));
                        e.Graphics.DrawString(PrintObj.EWay_Bill_no, new System.Drawing.Font("Arail", 8, System.Drawing.FontStyle.Bold), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack));

                        e.Graphics.DrawString("Entered Date", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 25));
                        e.Graphics.DrawString(PrintObj.EWay_Bill_Date, new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack + 25));

                        e.Graphics.DrawString("Entered By", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 50));
                        e.Graphics.DrawString(PrintObj.Generated_By, new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack + 50));

                        e.Graphics.DrawString("Valid From:", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 75));
                        e.Graphics.DrawString(PrintObj.Valid_From, new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack + 75));
                    }

                    // This separator at +125 sits one row below the last header row, +100, so the
                    // Part-A block always starts at +150 in both layouts.
                    System.Drawing.Pen blackPen = new System.Drawing.Pen(System.Drawing.Color.Gray, 1);
                    System.Drawing.PointF p1 = new System.Drawing.PointF(220, Ytrack + 125);
                    System.Drawing.PointF p2 = new System.Drawing.PointF(690, Ytrack + 125);
                    e.Graphics.DrawLine(blackPen, p1, p2);

                    e.Graphics.DrawString("Part-A", new System.Drawing.Font("Arail", 8, System.Drawing.FontStyle.Bold), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 150));

                    e.Graphics.DrawString("GSTIN of Supplier:", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 175));
                    e.Graphics.DrawString(PrintObj.GSTIN_of_Supplier, new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack + 175));

                    e.Graphics.DrawString("Place of Dispatch:", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 200));
                    e.Graphics.DrawString(PrintObj.Place_of_Dispatch, new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack + 200));

                    e.Graphics.DrawString("GSTIN of Recipient:", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 225));
                    e.Graphics.DrawString(PrintObj.GSTIN_of_Recipient, new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack + 225));

                    e.Graphics.DrawString("Place of Delivery:", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 250));
                    e.Graphics.DrawString(PrintObj.Place_of_Delivery, new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack + 250));

                    e.Graphics.DrawString("Document No.:", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 275));
                    e.Graphics.DrawString(PrintObj.Document_No, new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack + 275));

                    e.Graphics.DrawString("Document Date:", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 300));
                    e.Graphics.DrawString(PrintObj.Document_Date, new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack + 300));

                    e.Graphics.DrawString("Transaction Type:", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 325));
                    e.Graphics.DrawString(PrintObj.Transaction_Type, new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack + 325));

                    e.Graphics.DrawString("Value of Goods:", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 350));
                    string num = PrintObj.Value_of_Goods;
                    // The value string must parse as a decimal, or the conversion throws and the
                    // rest of the page is left undrawn; a null value becomes 0.00 instead. The
                    // invariant culture fixes the decimal point and two places, so "1234.5" prints
                    // as ₹1234.50 whatever the machine's regional settings are.
                    e.Graphics.DrawString("₹" + Convert.ToDecimal(num).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack + 350));

                    e.Graphics.DrawString("HSN Code:", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 375));
                    e.Graphics.DrawString(PrintObj.HSNCode, new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack + 375));

                    e.Graphics.DrawString("Reason for Transportation:", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 400));
                    e.Graphics.DrawString(PrintObj.Reason_for_Transportation, new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack + 400));

                    e.Graphics.DrawString("Transporter", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 425));
                    e.Graphics.DrawString(PrintObj.Transporter, new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, new System.Drawing.PointF(380, Ytrack + 425));

                    if (!string.IsNullOrWhiteSpace(PrintObj.Mode))
                    {
                        p1 = new System.Drawing.PointF(220, Ytrack + 450);
                        p2 = new System.Drawing.PointF(690, Ytrack + 450);
                        e.Graphics.DrawLine(blackPen, p1, p2);

                        e.Graphics.DrawString("Part-B", new System.Drawing.Font("Arail", 8, System.Drawing.FontStyle.Bold), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 475));
                        
                        x = 220;
                        // Ytrack is a float and the rectangle overloads used here take ints, hence
                        // the conversion. The header row spans +500 to +540 and the value row
                        // spans +540 to +580, each 450 wide.
                        y = Convert.ToInt32(Ytrack + 500);
                        e.Graphics.DrawRectangle(System.Drawing.Pens.Black, x, y, 450, 40);
                        // Columns overlap on purpose: each text is centred vertically in a 40-high
                        // box that is wider than the step to the next column. Moving one x offset
                        // can make neighbouring texts collide.
                        e.Graphics.DrawString("Mode", new System.Drawing.Font("Arail", 7), System.Drawing.Brushes.Black, new System.Drawing.RectangleF(x, y, 70, 40), drawFormat);
                        string vehicleHeader = "Vehicle / Trans\r\n Doc No &Dt.";
                        e.Graphics.DrawString(vehicleHeader, new System.Drawing.Font("Arail", 7), System.Drawing.Brushes.Black, new System.Drawing.RectangleF(x + 40, y, 100, 40), drawFormat);
                        e.Graphics.DrawString("From", new System.Drawing.Font("Arail", 7), System.Drawing.Brushes.Black, new System.Drawing.RectangleF(x + 115, y, 150, 40), drawFormat);
                        e.Graphics.DrawString("Entered Date", new System.Drawing.Font("Arail", 7), System.Drawing.Brushes.Black, new System.Drawing.RectangleF(x + 160, y, 150, 40), drawFormat);
                        e.Graphics.DrawString("Entered By", new System.Drawing.Font("Arail", 7), System.Drawing.Brushes.Black, new System.Drawing.RectangleF(x + 250, y, 100, 40), drawFormat);
                        string cewbHeader = "CEWB\r\nNo.\r\n(if any)";
                        e.Graphics.DrawString(cewbHeader, new System.Drawing.Font("Arail", 7), System.Drawing.Brushes.Black, new System.Drawing.RectangleF(x + 330, y, 90, 40), drawFormat);
                        string multiVehicleHeader = "Multi\r\nVeh.Info\r\n(if any)";
                        e.Graphics.DrawString(multiVehicleHeader, new System.Drawing.Font("Arail", 7), System.Drawing.Brushes.Black, new System.Drawing.RectangleF(x + 400, y, 70, 40), drawFormat);

                        y = Convert.ToInt32(Ytrack + 540);
                        e.Graphics.DrawRectangle(System.Drawing.Pens.Black, x, y, 450, 40);
                        e.Graphics.DrawString(PrintObj.Mode, new System.Drawing.Font("Arail", 7), System.Drawing.Brushes.Black, new System.Drawing.RectangleF(x, y, 70, 40), drawFormat);
                        e.Graphics.DrawString(PrintObj.Veh_No_or_Transdoc_No, new System.Drawing.Font("Arail", 7), System.Drawing.Brushes.Black, new System.Drawing.RectangleF(x + 40, y, 100, 40), drawFormat);
                        // The "From" column is always printed blank. The Entered Date value is
                        // placed at x+145, not at the header's x+160.
                        e.Graphics.DrawString("", new System.Drawing.Font("Arail", 7), System.Drawing.Brushes.Black, new System.Drawing.RectangleF(x + 115, y, 150, 40), drawFormat);
                        e.Graphics.DrawString(PrintObj.Entered_Date, new System.Drawing.Font("Arail", 7), System.Drawing.Brushes.Black, new System.Drawing.RectangleF(x + 145, y, 100, 40), drawFormat);
                        e.Graphics.DrawString(PrintObj.Entered_By, new System.Drawing.Font("Arail", 7), System.Drawing.Brushes.Black, new System.Drawing.RectangleF(x + 250, y, 100, 40), drawFormat);
                        // This value is placed at x+350, while its header sits at x+330.
                        e.Graphics.DrawString(PrintObj.CEWBNo, new System.Drawing.Font("Arail", 7), System.Drawing.Brushes.Black, new System.Drawing.RectangleF(x + 350, y, 90, 40), drawFormat);
                        e.Graphics.DrawString(PrintObj.MultiVehicleInfo, new System.Drawing.Font("Arail", 7), System.Drawing.Brushes.Black, new System.Drawing.RectangleF(x + 400, y, 70, 40), drawFormat);
                        // The closing rule at +650 leaves the band from +590 for the barcode
                        // image, which sits between the table and the footer.
                        p1 = new System.Drawing.PointF(220, Ytrack + 650);
                        p2 = new System.Drawing.PointF(690, Ytrack + 650);
                        e.Graphics.DrawLine(blackPen, p1, p2);

                        e.Graphics.DrawString("Generated from FOCUS", new System.Drawing.Font("Arail", 6), System.Drawing.Brushes.Black, new System.Drawing.PointF(220, Ytrack + 650));

                        // An empty path skips the barcode. A null path is not equal to "", so it
                        // reaches FromFile and fails into the catch.
                        if (PrintObj.BarCodepath != "")
                        {
                            Image Barcodeimage = Image.FromFile(PrintObj.BarCodepath);
                            e.Graphics.DrawImage(Barcodeimage, new System.Drawing.PointF(325, Ytrack + 590));
                        }
                    }
                    else
                    {
                        // On the Part-A slip there is no table, so the barcode moves up to +480
                        // and the closing rule sits at +540, just below it.
                        if (PrintObj.BarCodepath != "")
                        {
                            Image Barcodeimage = Image.FromFile(PrintObj.BarCodepath);
                            e.Graphics.DrawImage(Barcodeimage, new System.Drawing.PointF(325, Ytrack + 480));
                        }
                        p1 = new System.Drawing.PointF(220, Ytrack + 540);
                        p2 = new System.Drawing.PointF(690, Ytrack + 540);
                        e.Graphics.DrawLine(blackPen, p1, p2);

                        e.Graphics.DrawString("Generated from FOCUS", new System.Drawing.Font("Arail", 6), System.Drawing.Brushes.Black, new System.Drawing.PointF(225, Ytrack + 540));
                    }


                    // The page marker is drawn at the bottom-right corner of the margin bounds, so
                    // its text starts at that point and extends outside the margins.
                    e.Graphics.DrawString("1/1", new System.Drawing.Font("Arail", 8), System.Drawing.Brushes.Black, e.MarginBounds.Right, e.MarginBounds.Bottom);
                }
            }
            catch (Exception ex)
            {
                // The arrow cursor is only forced while the log entry is written; it is back to
                // its previous state before the message box appears.
                using (new OverrideCursor(System.Windows.Input.Cursors.Arrow))
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndEWayBillPopup] PrintOnlineEWB_PrintPage : " + ex.Message);
                }
                // The exception is shown and not rethrown, so printing ends normally with whatever
                // was drawn before the failure.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
