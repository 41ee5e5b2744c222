/*
 * Renders a batch of e-way bills onto a print document, one bill per page, from the grid's print
 * list. On each PrintPage callback the handler takes the item at iPrintDoc and advances that
 * index. It then builds a fresh print model in PrintObj, with QR and bar code image files written
 * to the temp folder. Finally it draws either a full e-way bill layout or a shorter Part-A slip,
 * depending on whether a transport mode is left set. lstGridPrintData, iPrintDoc, PrintObj and
 * bPrintPage are fields shared with the rest of the class; iPrintDoc must point inside the list
 * for the page to print. Failures are logged and shown to the user instead of reaching the print
 * engine.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API.Clients;
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdEWayBill.xaml
    /// </summary>
    public partial class grdEWayBill : Grid
    {
        #region  Methods
        // Print callback that renders one e-way bill per page
        private void PrintBulkEwayBill_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Everything that follows, from the list lookup to the drawing, sits in this try, so
            // an out-of-range index, a missing image file or an unparsable value ends up in the
            // catch below.
            try
            {
                // Sets the shared flag that records that the print callback has run.
                bPrintPage = true;
                // The bill is read before the index moves on, so iPrintDoc always names the next
                // bill to print. The HasMorePages test at the end compares that advanced index
                // with the list count.
                EWayBillExcelJSON ewayBill = lstGridPrintData[iPrintDoc];
                iPrintDoc++;
                // A new model per page keeps values from the previous bill, such as the image
                // paths or the transporter, from leaking onto this one.
                PrintObj = new Focus.GSTN.API.Models.EWayBill.PrintEWB();
                // The QR and bar code files are named by bill number plus the current
                // hour-minute-second, so each bill gets its own file under the temp folder.
                string pathQRcode = System.IO.Path.GetTempPath() + "\\" + "QRcode_" + ewayBill.EWayBillNo + "_" + System.DateTime.Now.ToString("HHmmss") + ".png";
                string pathBarcode = System.IO.Path.GetTempPath() + "\\" + "BRcode_" + ewayBill.EWayBillNo + "_" + System.DateTime.Now.ToString("HHmmss") + ".png";
                // The QR payload joins bill number, preferred GSTIN and generation date with
                // slashes.
                string qrcodeEInvoiceDetail = ewayBill.EWayBillNo + "/" + ewayBill.PrefGSTIN + "/" + ewayBill.EWBGenDt;


                // The image path is recorded only when the generator returns 1. Any other result
                // leaves QRCodepath as the new model set it, and the drawing code then checks that
                // path before loading a file.
                var rtnval = QRcode.GenerateQRCode(qrcodeEInvoiceDetail, pathQRcode, 5);

                if (rtnval == 1)
                { PrintObj.QRCodepath = pathQRcode; }

                // The bar code encodes just the bill number at 180 by 50. As with the QR code,
                // only a return of 1 stores the path.
                var intrtnval = Barcode.GenerateBarCode(ewayBill.EWayBillNo, pathBarcode, 180, 50);

                if (intrtnval == 1)
                { PrintObj.BarCodepath = pathBarcode; }

                
                PrintObj.EWay_Bill_no = ewayBill.EWayBillNo;
                PrintObj.EWay_Bill_Date = ewayBill.EWBGenDt;
                PrintObj.IRNNumber = ewayBill.IRNNumber;
                PrintObj.AckNo= ewayBill.AckNo;
                PrintObj.AckDt= ewayBill.AckDt;

                // This branch works out the Valid From text. A road bill with a transporter id but
                // no vehicle number is treated as lacking Part B. A bill with no mode at all gets
                // the same note.
                if (!string.IsNullOrWhiteSpace(ewayBill.TransMode.ToString()))
                {
                    // All three tests must hold: no vehicle, a transporter id present, and a mode
                    // containing "Road".
                    if (string.IsNullOrWhiteSpace(ewayBill.VehicleNo) && !string.IsNullOrWhiteSpace(ewayBill.TransId) && Convert.ToString(ewayBill.TransMode).Contains("Road"))
                    {
                        // Clearing TransMode on the list item means the mode check further down
                        // leaves PrintObj.Mode unset. The bill is then drawn with the shorter
                        // Part-A slip layout instead of the full e-way bill.
                        ewayBill.TransMode = "";
                        // The approximate distance is appended in square brackets even here. A
                        // distance of 120 gives "... Part B is not entered [120Kms]".
                        PrintObj.Valid_From = " Not valid for Movement as Part B is not entered" + " ["+ ewayBill.ApproxKM.ToString() + "Kms]";
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(ewayBill.ApproxKM.ToString()))
                        {
                            // With a mode and either a vehicle or no transporter id, the note is
                            // the generation date followed by the bracketed distance, for example
                            // the date then "[120Kms]".
                            PrintObj.Valid_From = ewayBill.EWBGenDt + "["+ ewayBill.ApproxKM.ToString() + "Kms]";
                        }
                        else
                        {
                            PrintObj.Valid_From = ewayBill.EWBGenDt;

                        }

                    }
                }
                    else
                {
                    PrintObj.Valid_From = " Not valid for Movement as Part B is not entered" + " [" + ewayBill.ApproxKM.ToString() + "Kms]";
                }
               
                PrintObj.Entered_Date = ewayBill.EWBGenDt;
                // Valid Until is filled only when a validity date exists. It is rebuilt as
                // day/month/year with one- and two-digit parts padded to two digits.
                if (!string.IsNullOrWhiteSpace(ewayBill.EWBValiduptoDt))
                {
                    string[] m;
                    string ddV1;
                    string[] StrTime;

                    // Only the part before the first space is used, so any time of day is dropped.
                    StrTime = ewayBill.EWBValiduptoDt.Split(' ');
                    // The date part may use slashes or dashes. The same test picks the separator
                    // here and the field order in the next branch.
                    m = StrTime[0].Contains("/") ? StrTime[0].Split('/') : StrTime[0].Split('-');
                    ddV1 = "";
                    if (StrTime[0].Contains("/"))
                    {
                        // Slash form keeps its order and pads the first two parts. First part 7,
                        // second part 4 and third part Y become "07/04/Y".
                        ddV1 = (m[0].Length == 1 ? "0" + m[0] : m[0]) + "/" + (m[1].Length == 1 ? "0" + m[1] : m[1]) + "/" + m[2];
                    }
                    else
                    {
                        // Dash form is read year first and reversed. "Y-4-7" becomes "07/04/Y", so
                        // both forms print in the same order.
                        ddV1 = (m[2].Length == 1 ? "0" + m[2] : m[2]) + "/" + (m[1].Length == 1 ? "0" + m[1] : m[1]) + "/" + m[0];
                    }
                    PrintObj.Valid_To = ddV1;
                }
                // The preferred company is written both as the generator and, until the Inward
                // check below, as the supplier.
                PrintObj.Generated_By = ewayBill.PrefGSTIN + "," + ewayBill.PrefCompName;
                PrintObj.GSTIN_of_Supplier = PrintObj.Generated_By;
                PrintObj.FromPlace = ewayBill.PrefCity;
                // Dispatch and delivery places are city, state and PIN joined as "city,state-PIN".
                PrintObj.Place_of_Dispatch = ewayBill.PrefCity + "," + ewayBill.PrefStateName + "-" + ewayBill.PrefPIN;
                PrintObj.GSTIN_of_Recipient = ewayBill.CustGSTIN + "," + ewayBill.CustName;
                PrintObj.Place_of_Delivery = ewayBill.CustCity + "," + ewayBill.CustState + "-" + ewayBill.CustPIN;

                // For Inward supplies the customer is the supplier and the preferred company the
                // recipient. All four party and place fields are therefore swapped, while
                // Generated_By stays the preferred company.
                if (ewayBill.SupplyType == "Inward")
                {
                    PrintObj.GSTIN_of_Recipient = ewayBill.PrefGSTIN + "," + ewayBill.PrefCompName;
                    PrintObj.GSTIN_of_Supplier = ewayBill.CustGSTIN + "," + ewayBill.CustName;
                    PrintObj.Place_of_Delivery = ewayBill.PrefCity + "," + ewayBill.PrefStateName + "-" + ewayBill.PrefPIN;
                    PrintObj.Place_of_Dispatch = ewayBill.CustCity + "," + ewayBill.CustState + "-" + ewayBill.CustPIN;
                }

                PrintObj.Document_No = ewayBill.InvNo;
                PrintObj.Document_Date = ewayBill.InvDate;
                PrintObj.Transaction_Type = ewayBill.TransactionType;
                // Stored as text here; the drawing code parses it back to a decimal to print two
                // decimals.
                PrintObj.Value_of_Goods = ewayBill.InvValue.ToString();
                // When the sub type is Others and a description exists, the description is added
                // as a third part. The assignment after this if/else sets the field again to
                // "SupplyType - SubType".
                if (ewayBill.SubType == "Others" && !string.IsNullOrWhiteSpace(ewayBill.SubSupplyDescription))
                {
                    PrintObj.Reason_for_Transportation = ewayBill.SupplyType + " - " + ewayBill.SubType + " - " + ewayBill.SubSupplyDescription;
                }
                else
                {
                    PrintObj.Reason_for_Transportation = ewayBill.SupplyType + " - " + ewayBill.SubType;
                }
                PrintObj.Reason_for_Transportation = ewayBill.SupplyType + " - " + ewayBill.SubType;
                PrintObj.Entered_By = ewayBill.PrefGSTIN;
                // Builds the vehicle/transport document cell. Vehicle only gives "V"; a document
                // only gives "D & T" with its date; both give "V & D & T".
                string sboth = string.Empty;
                if (!string.IsNullOrWhiteSpace(ewayBill.VehicleNo)) {
                    sboth = ewayBill.VehicleNo;
                }
                if (!string.IsNullOrWhiteSpace(ewayBill.TransDocNo))
                {
                    sboth = string.IsNullOrWhiteSpace(sboth)? ewayBill.TransDocNo + " & " + ewayBill.TransDate : sboth + " & " + ewayBill.TransDocNo + " & " + ewayBill.TransDate; 
                }
                PrintObj.Veh_No_or_Transdoc_No = sboth;
                PrintObj.HSNCode = ewayBill.HSN;
                // Mode is copied only when TransMode is not blank. Every later layout choice
                // between the full bill and the Part-A slip tests PrintObj.Mode.
                if (!string.IsNullOrWhiteSpace(ewayBill.TransMode.ToString()))
                {
                    PrintObj.Mode = ewayBill.TransMode;
                }
                // Cancel and multi-vehicle details are always printed as a dash in the Part-B
                // table.
                PrintObj.CEWBNo = "-"; //Cancel EWB No. Info
                PrintObj.MultiVehicleInfo = "-"; //multi veh info
                // The transporter text is "id & name" when both exist, otherwise whichever one is
                // present. With neither, the field is left as the new model set it.
                if (!string.IsNullOrWhiteSpace(ewayBill.TransId) && !string.IsNullOrWhiteSpace(ewayBill.TransName))
                { PrintObj.Transporter = ewayBill.TransId.ToString() + " & " + ewayBill.TransName.ToString(); }
                else if (!string.IsNullOrWhiteSpace(ewayBill.TransId))
                {
                    PrintObj.Transporter = ewayBill.TransId.ToString();
                }
                else if (!string.IsNullOrWhiteSpace(ewayBill.TransName))
                {
                    PrintObj.Transporter = ewayBill.TransName.ToString();
                }

                // The page is drawn only for a bill with a number. A blank number leaves this
                // page empty and the job moves on to the next bill.
                if (PrintObj.EWay_Bill_no != "")
                {
                    // Right edge of the horizontal divider lines. All label text starts at x 220
                    // and all values at x 380.
                    float Width = 690;
                    // Vertical centring used for the text drawn inside the Part-B table cells.
                    StringFormat ast = new StringFormat();
                    ast.LineAlignment = StringAlignment.Center;
                    Pen pen = new Pen(System.Drawing.Color.Gray, 2);
                    int pos = 0;
                    int pos1 = 0;

                    // PlusRow is the vertical base for every row below. It starts at 265 with a
                    // mode, leaving room for the QR image at y 140. Without a mode it starts at
                    // 180, where no QR is drawn.
                    float PlusRow = 0;
                    e.Graphics.DrawString("E - WAY BILL SYSTEM", new System.Drawing.Font("Algerian", 16, System.Drawing.FontStyle.Bold), System.Drawing.Brushes.Black, new System.Drawing.PointF(300, 60));
                    if (!string.IsNullOrWhiteSpace(PrintObj.Mode))
                    {
                        e.Graphics.DrawString("e-Way Bill", new System.Drawing.Font("Verdana", 11, System.Drawing.FontStyle.Bold), System.Drawing.Brushes.Black, new System.Drawing.PointF(360, 118));

                        if (PrintObj.QRCodepath != "")
                        {
                            // The QR image is drawn only in the full layout. The Part-A slip never
                            // shows it, even when the file was generated.
                            System.Drawing.Image qrcodeImage = System.Drawing.Image.FromFile(PrintObj.QRCodepath);
                            e.Graphics.DrawImage(qrcodeImage, new System.Drawing.PointF(350, 140));
                        }

                        PlusRow = 265;
                    }
                    else
                    {
                        e.Graphics.DrawString("Part - A Slip", new System.Drawing.Font("Verdana", 11, System.Drawing.FontStyle.Bold), System.Drawing.Brushes.Black, new System.Drawing.PointF(360, 118));
                        PlusRow = 180;
                    }
                    // A bill with a cancel date gets the cancel image over the header area. The
                    // last two arguments are width and height, so it spans 300 by 250 from
                    // (250,150).
                    if (!string.IsNullOrWhiteSpace(ewayBill.EWBCancelDt))
                    {
                        int x1 = 250;
                        int y1 = 150;
                        int x2 = 300;
                        int y2 = 250;
                        using (System.Drawing.Image img = Properties.Resources.cancelewb)
                        {
                            e.Graphics.DrawImage(img, x1, y1, x2, y2);

                        }

                    }
                    // Header rows are 25 units apart. The full layout has five rows: number, date,
                    // generated by, valid from and valid until. The slip uses other labels and has
                    // no Valid Until row.
                    if (!string.IsNullOrWhiteSpace(PrintObj.Mode))
                    {
                        e.Graphics.DrawString("E-Way Bill No:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow));
                        e.Graphics.DrawString(PrintObj.EWay_Bill_no, new System.Drawing.Font("Arail", 08, System.Drawing.FontStyle.Bold), Brushes.Black, new System.Drawing.PointF(380, PlusRow));

                        e.Graphics.DrawString("E-Way Bill Date:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 25));
                        e.Graphics.DrawString(PrintObj.EWay_Bill_Date, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 25));

                        e.Graphics.DrawString("Generated By:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 50));
                        e.Graphics.DrawString(PrintObj.Generated_By, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 50));

                        e.Graphics.DrawString("Valid From:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 75));
                        e.Graphics.DrawString(PrintObj.Valid_From, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 75));

                        e.Graphics.DrawString("Valid Until:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 100));
                        e.Graphics.DrawString(PrintObj.Valid_To, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 100));
                        // IRN, Ack No and Ack Date add three rows. PlusRow then moves down by 75
                        // so Part A starts below them. With a mode and an IRN, the base goes from
                        // 265 to 340 and the divider lands at 465 instead of 390.
                        if (!string.IsNullOrWhiteSpace(PrintObj.IRNNumber))
                        {
                            e.Graphics.DrawString("IRN:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 125));
                            e.Graphics.DrawString(PrintObj.IRNNumber, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 125));

                            e.Graphics.DrawString("Ack No:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 150));
                            e.Graphics.DrawString(PrintObj.AckNo, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 150));

                            e.Graphics.DrawString("Ack Date:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 175));
                            e.Graphics.DrawString(PrintObj.AckDt, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 175));
                            PlusRow += 75;
                        }
                    }
                    else
                    {
                        // The slip labels the bill number Unique No. and shows Entered Date and
                        // Entered By with the same generation date and generator values as the
                        // full layout.
                        e.Graphics.DrawString("Unique No.", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow));
                        e.Graphics.DrawString(PrintObj.EWay_Bill_no, new System.Drawing.Font("Arail", 08, System.Drawing.FontStyle.Bold), Brushes.Black, new System.Drawing.PointF(380, PlusRow));

                        e.Graphics.DrawString("Entered Date", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 25));
                        e.Graphics.DrawString(PrintObj.EWay_Bill_Date, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 25));

                        e.Graphics.DrawString("Entered By", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 50));
                        e.Graphics.DrawString(PrintObj.Generated_By, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 50));

                        e.Graphics.DrawString("Valid From:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 75));
                        e.Graphics.DrawString(PrintObj.Valid_From, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 75));

                        // The same three IRN rows sit one row higher here, because the slip has no
                        // Valid Until row. The same 75 shift follows.
                        if (!string.IsNullOrWhiteSpace(PrintObj.IRNNumber))
                        {
                            e.Graphics.DrawString("IRN:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 100));
                            e.Graphics.DrawString(PrintObj.IRNNumber, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 100));

                            e.Graphics.DrawString("Ack No:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 125));
                            e.Graphics.DrawString(PrintObj.AckNo, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 125));

                            e.Graphics.DrawString("Ack Date:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 150));
                            e.Graphics.DrawString(PrintObj.AckDt, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 150));
                            PlusRow += 75;
                        }

                    }
                    // The divider sits 125 below the base in both layouts, just under the header
                    // rows. With an IRN it sits under the acknowledgement rows.
                    PointF point1 = new PointF(220, PlusRow + 125);
                    PointF point2 = new PointF(Width, PlusRow + 125);
                    e.Graphics.DrawLine(pen, point1, point2);

                    // Part A rows follow at 25-unit steps, from +150 to +425 below the base.
                    e.Graphics.DrawString("Part-A", new System.Drawing.Font("Arail", 08, System.Drawing.FontStyle.Bold), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 150));
                    e.Graphics.DrawString("GSTIN of Supplier:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 175));
                    e.Graphics.DrawString(PrintObj.GSTIN_of_Supplier, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 175));

                    e.Graphics.DrawString("Place of Dispatch:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 200));
                    e.Graphics.DrawString(PrintObj.Place_of_Dispatch, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 200));

                    e.Graphics.DrawString("GSTIN of Recipient:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 225));
                    e.Graphics.DrawString(PrintObj.GSTIN_of_Recipient, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 225));

                    e.Graphics.DrawString("Place of Delivery:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 250));
                    e.Graphics.DrawString(PrintObj.Place_of_Delivery, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 250));

                    e.Graphics.DrawString("Document No.:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 275));
                    e.Graphics.DrawString(PrintObj.Document_No, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 275));

                    e.Graphics.DrawString("Document Date:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 300));
                    e.Graphics.DrawString(PrintObj.Document_Date, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 300));

                    e.Graphics.DrawString("Transaction Type:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 325));
                    e.Graphics.DrawString(PrintObj.Transaction_Type, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 325));

                    e.Graphics.DrawString("Value of Goods:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 350));
                    string val = PrintObj.Value_of_Goods;
                    // The stored text is parsed back to a decimal and printed with two decimals
                    // and the rupee sign. An InvValue of 1500.5 prints as "₹1500.50".
                    e.Graphics.DrawString("₹" + Convert.ToDecimal(val).ToString("F02", CultureInfo.InvariantCulture), new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 350));

                    e.Graphics.DrawString("HSN Code:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 375));
                    // A code shorter than four characters gets one leading zero: "123" becomes
                    // "0123" and "8" becomes "08". PrintObj.HSNCode must not be null here.
                    string HsnCodeVal = PrintObj.HSNCode.Length < 4 ? "0" + PrintObj.HSNCode : PrintObj.HSNCode;
                    e.Graphics.DrawString(HsnCodeVal, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 375));

                    e.Graphics.DrawString("Reason for Transportation:", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 400));
                    e.Graphics.DrawString(PrintObj.Reason_for_Transportation, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 400));

                    e.Graphics.DrawString("Transporter", new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 425));
                    e.Graphics.DrawString(PrintObj.Transporter, new System.Drawing.Font("Arail", 08), Brushes.Black, new System.Drawing.PointF(380, PlusRow + 425));

                    // Only the full layout gets the Part-B table. The slip skips straight to the
                    // bar code and footer.
                    if (!string.IsNullOrWhiteSpace(PrintObj.Mode))
                    {
                        PointF point11 = new PointF(220, PlusRow + 450);
                        PointF point21 = new PointF(Width, PlusRow + 450);
                        e.Graphics.DrawLine(pen, point11, point21);

                        e.Graphics.DrawString("Part-B", new System.Drawing.Font("Arail", 08, System.Drawing.FontStyle.Bold), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 475));


                        // The closing line's position is taken before PlusRow is moved down by 20
                        // below. It ends up at the same height as the footer text, which is drawn
                        // after that shift.
                        PointF point1a = new PointF(220, PlusRow + 670);
                        PointF point2a = new PointF(Width, PlusRow + 670);
                        // The header row is a 450-wide box, 40 high, at base +500. Each column's
                        // text is centred vertically inside its own rectangle.
                        pos = 220; pos1 = Convert.ToInt32(PlusRow + 500); int rectHeight = 40;
                        e.Graphics.DrawRectangle(System.Drawing.Pens.Black, pos, pos1, 450, rectHeight);
                        e.Graphics.DrawString("Mode", new System.Drawing.Font("Arail", 07), Brushes.Black, new RectangleF(pos, pos1, 70, rectHeight), ast);
                        string vehicleDocHeader = "Vehicle / Trans\r\n Doc No &Dt.";
                        // Offset pos + 30, written as rectHeight - 10, places this header next to
                        // the Mode column.
                        e.Graphics.DrawString(vehicleDocHeader, new System.Drawing.Font("Arail", 07), Brushes.Black, new RectangleF(pos + (rectHeight - 10), pos1, 100, rectHeight), ast);
                        e.Graphics.DrawString("From", new System.Drawing.Font("Arail", 07), Brushes.Black, new RectangleF(pos + 110, pos1, 60, rectHeight), ast);
                        e.Graphics.DrawString("Entered Date", new System.Drawing.Font("Arail", 07), Brushes.Black, new RectangleF(pos + 170, pos1, 130, rectHeight), ast);
                        e.Graphics.DrawString("Entered By", new System.Drawing.Font("Arail", 07), Brushes.Black, new RectangleF(pos + 270, pos1, 100, rectHeight), ast);

                        string cewbNoHeader = "CEWB\r\nNo.\r\n(if any)";
                        e.Graphics.DrawString(cewbNoHeader, new System.Drawing.Font("Arail", 07), Brushes.Black, new RectangleF(pos + 360, pos1, 90, rectHeight), ast);
                        string multiVehHeader = "Multi\r\nVeh.Info\r\n(if any)";
                        e.Graphics.DrawString(multiVehHeader, new System.Drawing.Font("Arail", 07), Brushes.Black, new RectangleF(pos + 405, pos1, 70, rectHeight), ast);
                        // The data row box starts right under the header, at base +540, and is 60
                        // high to fit the wrapped vehicle and document cell.
                        pos1 = Convert.ToInt32(PlusRow + 540);
                        float rectHeight1 = 60;

                        e.Graphics.DrawRectangle(System.Drawing.Pens.Black, pos, pos1, 450, rectHeight1);
                        // Values sit 5 below the box top so they line up inside the taller row.
                        pos1 = pos1 + 5;
                        e.Graphics.DrawString(PrintObj.Mode, new System.Drawing.Font("Arail", 07), Brushes.Black, new RectangleF(pos, pos1, 50, 40), ast);
                        // When a transport document number is present the cell gets 50 height
                        // instead of 40, giving room for the longer "V & D & T" text to wrap.
                        if (!string.IsNullOrWhiteSpace(ewayBill.TransDocNo))
                        {
                            e.Graphics.DrawString(PrintObj.Veh_No_or_Transdoc_No, new System.Drawing.Font("Arail", 07), Brushes.Black, new RectangleF(pos + 30, pos1, 80, 50), ast);
                        }
                        else
                        {
                            e.Graphics.DrawString(PrintObj.Veh_No_or_Transdoc_No, new System.Drawing.Font("Arail", 07), Brushes.Black, new RectangleF(pos + 30, pos1, 80, 40), ast);
                        }
                            
                        e.Graphics.DrawString(PrintObj.FromPlace, new System.Drawing.Font("Arail", 07), Brushes.Black, new RectangleF(pos + 110, pos1, 60, 40), ast);
                        e.Graphics.DrawString(PrintObj.Entered_Date, new System.Drawing.Font("Arail", 07), Brushes.Black, new RectangleF(pos + 170, pos1, 100, 40), ast);
                        e.Graphics.DrawString(PrintObj.Entered_By, new System.Drawing.Font("Arail", 07), Brushes.Black, new RectangleF(pos + 270, pos1, 100, 40), ast);
                        e.Graphics.DrawString(PrintObj.CEWBNo, new System.Drawing.Font("Arail", 07), Brushes.Black, new RectangleF(pos + 360, pos1, 90, 40), ast);
                        e.Graphics.DrawString(PrintObj.MultiVehicleInfo, new System.Drawing.Font("Arail", 07), Brushes.Black, new RectangleF(pos + 405, pos1, 70, 40), ast);
                        // Moving the base down 20 puts the bar code at original base +610 and the
                        // footer at original base +670, below the table.
                        PlusRow = PlusRow + 20;
                        if (PrintObj.BarCodepath != "")
                        {
                            System.Drawing.Image qrcodeImage = System.Drawing.Image.FromFile(PrintObj.BarCodepath);
                            e.Graphics.DrawImage(qrcodeImage, new System.Drawing.PointF(325, PlusRow + 590));
                        }
                        e.Graphics.DrawLine(pen, point1a, point2a);
                        // The footer text is drawn at the same height as the closing line.
                        e.Graphics.DrawString("Generated from FOCUS", new System.Drawing.Font("Arail", 06), Brushes.Black, new System.Drawing.PointF(220, PlusRow + 650));

                    }

                    else
                    {
                        // In the slip, after the same 20 shift, the bar code goes at original base
                        // +500. The closing line and footer both go at original base +560.
                        PlusRow = PlusRow + 20;

                        if (PrintObj.BarCodepath != "")
                        {
                            System.Drawing.Image qrcodeImage = System.Drawing.Image.FromFile(PrintObj.BarCodepath);
                            e.Graphics.DrawImage(qrcodeImage, new System.Drawing.PointF(325, PlusRow + 480));
                        }
                        PointF point1b = new PointF(220, PlusRow + 540);
                        PointF point2b = new PointF(Width, PlusRow + 540);
                        e.Graphics.DrawLine(pen, point1b, point2b);
                        e.Graphics.DrawString("Generated from FOCUS", new System.Drawing.Font("Arail", 06), Brushes.Black, new System.Drawing.PointF(225, PlusRow + 540));
                    }
                    // Each bill fills exactly one page, so the page marker is fixed and drawn at
                    // the bottom-right corner of the margin area.
                    e.Graphics.DrawString("1/1", new System.Drawing.Font("Arail", 08), Brushes.Black, e.MarginBounds.Right, e.MarginBounds.Bottom);
                }
                // iPrintDoc was already advanced, so reaching the list count means this was the
                // last bill. A list of three sets more pages after the first and second calls and
                // stops after the third.
                if (iPrintDoc == lstGridPrintData.Count)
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
                // The cursor is forced to an arrow while the log line is written. The entry is
                // stamped with the current time and the handler name.
                using (new OverrideCursor(Cursors.Arrow)) { FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdEWayBill] PrintBulkEwayBill_PrintPage : " + ex.Message); }
                // The error is shown and not rethrown. HasMorePages is not set on this path.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
    }
}
