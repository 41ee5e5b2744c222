/*
 * Draws an e-way bill onto a System.Drawing print page, using the first entry of lstValues, the
 * header object objEWBHeader, the item list lstItemDetails and two text fields that hold the
 * non-advol cess and other charges. Layout runs top to bottom on a running y coordinate. x1 and x2
 * step right across each label/value row. When bPrintMorePages is false, the handler first draws
 * the title, QR code, cancellation stamp, bill details and the two address boxes, and may create a
 * barcode file. The goods note, totals, transporter row, vehicle table and closing line follow on
 * every call that does not throw. A successful pass clears iPrintBreakCount and bPrintMorePages
 * and sets HasMorePages to false. Any exception is logged and shown in a message box, and drawing
 * of the page stops there.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using DradeVel.BL;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndEWayBillPopup.xaml
    /// </summary>

    public partial class wndEWayBillPopup
    {

        #region Event to print the document for window print
        /// <summary>
        /// Print-page handler. All positions are in the Graphics page units. Separator lines run
        /// from x 10 to x 815, and section headings sit at x 15.
        /// </summary>
        private void prntEwaybillDocument_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
       
            try
            {

                // Window-level flag set before any drawing, so it stays true even if a later step
                // throws.
                bprint = true;
                // Temporary folder where the QR and barcode PNG files are written before they are
                // loaded back as images.
                string s_Path = System.IO.Path.GetTempPath();
                // Stays empty unless a barcode file is generated successfully in the first-page
                // branch; the image is drawn near the bottom only when this is non-empty.
                string s_Path_bar = string.Empty;
                // Vertical centring used only for the vehicle table cells, which are drawn into
                // fixed-height rectangles.
                StringFormat stringFormat = new StringFormat();
                stringFormat.LineAlignment = StringAlignment.Center;
                // x and y place the title and QR image. x1 is the column for the address boxes and
                // the later sections. x2 walks across the label/value pairs of section 1. y2 is
                // the value baseline, one or two units below the label's y. nextPageY holds the
                // top of the address area. rightMargin and rowHeight are the width and height of
                // each vehicle table row.
                float x = 0, y = 0, nextPageY = 0, x1 = 25, x2 = 25, y2 = 0,
                      rightMargin = 780, rowHeight = 40;
                string fontFamily = "Arail";
                float fontSize = 9, fontSize1 = 8.5F;
                // Gray 1.5-unit pen shared by every full-width separator line.
                Pen tablePen = new System.Drawing.Pen(System.Drawing.Color.Gray, 1.5F);
                PointF[] points = new PointF[] { new PointF(), new PointF() };
                PointF startpoint;
                PointF endpoint;
                // Header, bill details and addresses are drawn only when bPrintMorePages is false.
                // Otherwise y stays 0, and the goods note below lands at y 30.
                if (!bPrintMorePages)
                {
                    //Left Side
                    x = 350; y = 50;
                    // Title placed near the horizontal middle of the page at y 50.
                    e.Graphics.DrawString("e-Way Bill", new System.Drawing.Font("Verdana", 11F, System.Drawing.FontStyle.Bold), Brushes.Black,
                        new System.Drawing.PointF(x, y));
                    // A filled bill number brings in the QR code, cancel stamp and barcode, and
                    // pushes the first separator down to y 120. Without one the separator sits at
                    // y 80.
                    if (!string.IsNullOrWhiteSpace(lstValues[0].EWayBillNo))
                    {
                        PrintObj = new Focus.GSTN.API.Models.EWayBill.PrintEWB();
                        // The QR code is drawn when a vehicle number is present or when the mode
                        // text lacks "Road". A road bill with no vehicle gets no QR.
                        // Convert.ToString turns a null mode into an empty string, which lacks
                        // "Road", so a null mode also gets a QR.
                        if (!string.IsNullOrWhiteSpace(lstValues[0].VehNo) || !Convert.ToString(lstValues[0].TransMode).Contains("Road"))
                        {
                            // The file name carries the bill number and an HHmmss stamp, so prints
                            // in different seconds write separate files.
                            string s_path_qr = s_Path + "\\QRcode_" + lstValues[0].EWayBillNo + "_" + DateTime.Now.ToString("HHmmss") + ".png";
                            // QR payload is three fields joined by "/": the bill number, the
                            // header's GSTIN and the bill's generation date text.
                            String strQrdata = lstValues[0].EWayBillNo + "/" + objEWBHeader.PrefGSTIN + "/" + lstValues[0].EWBGenDt;
                            // Only a return of exactly 1 counts as success. Any other value skips
                            // the QR image silently.
                            int iRetqr = global::Focus.GSTN.API.Clients.QRcode.GenerateQRCode(strQrdata, s_path_qr, 5);
                            if (iRetqr == 1)
                            {
                                // Loaded from the file just written and drawn at its own size in
                                // the top-right corner (650, 10), beside the title.
                                System.Drawing.Image imageqrcode = System.Drawing.Image.FromFile(s_path_qr);
                                x = 650; y = 10;
                                e.Graphics.DrawImage(imageqrcode, new PointF(x, y));

                            }
                        }

                        // A non-blank cancellation date overlays the cancellation stamp image,
                        // stretched to 300×250 starting at (420, 50) so it covers the right side
                        // of the header.
                        if (!string.IsNullOrWhiteSpace(lstValues[0].EWBCancelDt))
                        {
                            int x_ = 420;
                            int y_ = 50;
                            int width = 300;
                            int height = 250;
                            // The using block disposes the resource image right after it is drawn.
                            using (System.Drawing.Image image = Properties.Resources.cancelewb)
                            {
                                e.Graphics.DrawImage(image, x_, y_, width, height);
                            }
                        }


                        // Barcode file name follows the same pattern as the QR file: temp folder,
                        // bill number, time stamp.
                        s_Path_bar = s_Path + "\\BRcode_" + lstValues[0].EWayBillNo + "_" + DateTime.Now.ToString("HHmmss") + ".png";

                        // Requests a 180×50 barcode of the bill number. A return below 1 clears
                        // the path, so the later barcode step is skipped instead of loading a
                        // missing file.
                        int iRet = Barcode.GenerateBarCode(lstValues[0].EWayBillNo, s_Path_bar, 180, 50);
                        if (iRet < 1)
                        {
                            s_Path_bar = string.Empty;
                        }
                        // Separator at y 120 clears the QR image, and section 1 starts 10 units
                        // lower at 130.
                        y = 120;
                        points = new PointF[] { new PointF(10, y), new PointF(815, y) };
                        startpoint = points[0];
                        endpoint = points[1];
                        e.Graphics.DrawLine(tablePen, startpoint, endpoint);
                        y = 130;
                    }
                    else
                    {
                        // With no bill number there is no QR, so the separator moves up to y 80
                        // and section 1 starts at 90.
                        y = 80;
                        points = new PointF[] { new PointF(10, y), new PointF(815, y) };
                        startpoint = points[0];
                        endpoint = points[1];
                        e.Graphics.DrawLine(tablePen, startpoint, endpoint);
                        y = 90;
                    }
                    e.Graphics.DrawString("1. E-WAY BILL Details", new System.Drawing.Font(fontFamily, 10F, System.Drawing.FontStyle.Bold), Brushes.Black,
                            new System.Drawing.PointF(15, y));
                    // The bill-number row (number, generated date, generated by, valid upto)
                    // appears only when a bill number exists. Otherwise the Mode row is the first
                    // row under the heading.
                    if (!string.IsNullOrWhiteSpace(lstValues[0].EWayBillNo))
                    {
                        // Every row restarts x2 at the left margin 25. Values are drawn at y2 = y
                        // + 1 in bold so they sit level with the gray regular labels.
                        x2 = x1;
                        y += 25;
                        y2 = y + 1;
                        e.Graphics.DrawString("eWay Bill No: ", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                            new System.Drawing.PointF(x2, y));
                        x2 += 80;
                        string strEwaybillno = lstValues[0].EWayBillNo;
                        // Numbers of 12 or more characters are split into groups of 4, 4 and the
                        // rest: "123456789012" becomes "1234 5678 9012". Shorter values print
                        // unchanged.
                        if (!string.IsNullOrWhiteSpace(strEwaybillno)) { if (strEwaybillno.Length >= 12) { strEwaybillno = strEwaybillno.Substring(0, 4) + " " + strEwaybillno.Substring(4, 4) + " " + strEwaybillno.Substring(8); } }
                        e.Graphics.DrawString(strEwaybillno, new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Bold), Brushes.Black,
                            new System.Drawing.PointF(x2, y2));
                        // Column offsets are fixed amounts, not measured from the text. A value
                        // longer than its gap runs into the next label.
                        x2 += 100;

                        e.Graphics.DrawString("Generated Date: ", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                            new System.Drawing.PointF(x2, y));
                        x2 += 100;
                        e.Graphics.DrawString(lstValues[0].EWBGenDt, new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                            new System.Drawing.PointF(x2, y2));

                        x2 += 140;

                        e.Graphics.DrawString("Generated By: ", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                            new System.Drawing.PointF(x2, y));
                        x2 += 90;
                        e.Graphics.DrawString(objEWBHeader.PrefGSTIN, new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                            new System.Drawing.PointF(x2, y2));
                        // Only the text before the first space of the valid-upto value is printed,
                        // so a value shaped like "<date> <time>" shows just the date part. A blank
                        // value prints as empty.
                        string ewbvalidupto = string.Empty;
                        if (!string.IsNullOrWhiteSpace(lstValues[0].EWBValiduptoDt))
                        {
                            string[] validupto = lstValues[0].EWBValiduptoDt.Split(new string[] { " " }, StringSplitOptions.None);
                            ewbvalidupto = validupto[0];
                        }

                        x2 += 130;

                        e.Graphics.DrawString("Valid Upto: ", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                            new System.Drawing.PointF(x2, y));
                        x2 += 70;
                        e.Graphics.DrawString(ewbvalidupto, new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                            new System.Drawing.PointF(x2, y2));

                    }

                    // The Mode / Approx Distance row is printed whether or not a bill number
                    // exists, 26 units below the previous row.
                    x2 = x1;
                    y += 26;
                    y2 = y + 1;

                    e.Graphics.DrawString("Mode: ", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                        new System.Drawing.PointF(x2, y));
                    x2 += 40;
                    e.Graphics.DrawString(lstValues[0].TransMode, new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                        new System.Drawing.PointF(x2, y2));
                    x2 += 140;

                    e.Graphics.DrawString("Approx Distance: ", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                        new System.Drawing.PointF(x2, y));
                    x2 += 100;
                    // Distance is printed with "km" appended directly, for example 150 becomes
                    // "150km".
                    e.Graphics.DrawString(lstValues[0].ApprDist.ToString() + "km", new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                        new System.Drawing.PointF(x2, y2));
                    x2 = x1;
                    y += 26;
                    y2 = y + 1;

                    e.Graphics.DrawString("Type: ", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                        new System.Drawing.PointF(x2, y));
                    x2 += 40;
                    // Records whether the Type value was split over two lines, so the rows after
                    // Document Details can be pushed down one extra step.
                    bool isOthers = false;
                    // For subType "Others" with a description, "supType - subType - " goes on the
                    // current row and the description goes 26 units lower at the left margin. y
                    // then returns to the first row so Document Details and Transaction Type still
                    // line up with Type.
                    if (lstValues[0].subType == "Others" && !string.IsNullOrWhiteSpace(lstValues[0].subSupplyDesc))
                    {
                        e.Graphics.DrawString(lstValues[0].supType + " - " + lstValues[0].subType + " - ", new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                        new System.Drawing.PointF(x2, y2)); x2 = x1;
                        y += 26;
                        y2 = y + 1;
                        e.Graphics.DrawString(lstValues[0].subSupplyDesc, new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                       new System.Drawing.PointF(x2, y2)); x2 = x1;
                        // Returning y restores the Type row. y2 becomes y − 1 here, not y + 1, so
                        // the next values sit two units higher than in the normal branch. x2 ends
                        // at 25 + 40 = 65, the same as the other branch.
                        y -= 26;
                        y2 = y - 1;
                        isOthers = true;
                        x2 += 40;

                    }
                    else
                    {
                        e.Graphics.DrawString(lstValues[0].supType + " - " + lstValues[0].subType, new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                       new System.Drawing.PointF(x2, y2));
                    }

                    // From x2 = 65 this places Document Details at 205. The value starts at 310
                    // and Transaction Type at 575.
                    x2 += 140;
                    e.Graphics.DrawString("Document Details: ", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                        new System.Drawing.PointF(x2, y));
                    x2 += 105;
                    // Document type, number and date are joined with " - " into one bold value.
                    e.Graphics.DrawString(lstValues[0].DocType + " - " + lstValues[0].DocNO + " - " + lstValues[0].DocNODate, new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                        new System.Drawing.PointF(x2, y2));
                    x2 += 265;

                    e.Graphics.DrawString("Transaction Type: ", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                      new System.Drawing.PointF(x2, y));
                    x2 += 105;
                    e.Graphics.DrawString(lstValues[0].TransactionType, new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                        new System.Drawing.PointF(x2, y2));
                    // Moves below the wrapped description line, so the IRN rows or the separator
                    // do not overlap it.
                    if (isOthers)
                    {
                        x2 = x1;
                        y += 25;
                        y2 = y + 1;
                    }

                    // The IRN and acknowledgement rows are added only when an IRN number is
                    // present. Each row is 25 units below the last.
                    if (!string.IsNullOrWhiteSpace(lstValues[0].IRNNumber))
                    {
                        x2 = x1;
                        y += 25;
                        y2 = y + 1;
                        e.Graphics.DrawString("IRN: ", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                   new System.Drawing.PointF(x2, y));
                        x2 += 40;
                        e.Graphics.DrawString(lstValues[0].IRNNumber, new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                     new System.Drawing.PointF(x2, y2));
                        x2 = x1;
                        y += 25;
                        y2 = y + 1;
                        e.Graphics.DrawString("Ack No: ", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                  new System.Drawing.PointF(x2, y));
                        x2 += 50;
                        e.Graphics.DrawString(lstValues[0].AckNo, new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                     new System.Drawing.PointF(x2, y2));
                        string ackDt = string.Empty;
                        // A blank acknowledgement date prints as an empty string.
                        if (!string.IsNullOrWhiteSpace(lstValues[0].AckDt)) { ackDt = lstValues[0].AckDt; }
                        x2 += 130;
                        e.Graphics.DrawString("Ack Date: ", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                  new System.Drawing.PointF(x2, y));
                        x2 += 60;
                        e.Graphics.DrawString(ackDt, new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                     new System.Drawing.PointF(x2, y2));
                    }
                    // Separator 25 units below the last detail row, then the address heading 10
                    // units below it.
                    y += 25;
                    points = new PointF[] { new PointF(10, y), new PointF(815, y) };
                    startpoint = points[0];
                    endpoint = points[1];
                    e.Graphics.DrawLine(tablePen, startpoint, endpoint);
                    y += 10;
                    e.Graphics.DrawString("2. Address Details", new System.Drawing.Font(fontFamily, 10F, System.Drawing.FontStyle.Bold), Brushes.Black,
                           new System.Drawing.PointF(15, y));
                    x1 = 25;
                    y += 25;
                    // Stored top of the From block. The To block resets y to this value so both
                    // boxes start at the same height.
                    nextPageY = y;
                    e.Graphics.DrawString("From", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Bold), Brushes.Black,
                               new System.Drawing.PointF(x1 + 5, y));
                    x1 = 25;
                    y += 15;
                    // Box of 380×180 at x 25. The lines inside it are laid out independently and
                    // are not clipped to the box.
                    RectangleF rect = new RectangleF(x1, y, 380, 180);
                    int radius = 10;
                    System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
                    // Each corner is a quarter arc of a 10×10 ellipse, added clockwise from the
                    // top-left (start angles 180, 270, 0, 90). CloseFigure joins the arcs with
                    // straight edges into a rounded rectangle.
                    path.AddArc(rect.X, rect.Y, radius, radius, 180, 90);
                    path.AddArc(rect.X + rect.Width - radius, rect.Y, radius, radius, 270, 90);
                    path.AddArc(rect.X + rect.Width - radius, rect.Y + rect.Height - radius, radius, radius, 0, 90);
                    path.AddArc(rect.X, rect.Y + rect.Height - radius, radius, radius, 90, 90);
                    path.CloseFigure();
                    e.Graphics.DrawPath(System.Drawing.Pens.Gray, path);
                    x1 = 25;
                    y += 5;
                    e.Graphics.DrawString("GSTIN : ", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                              new System.Drawing.PointF(x1 + 10, y));
                    x1 += 50;
                    string cusgstn = lstValues[0].CusGSTIN;
                    // GSTINs of 15 or more characters are grouped 5, 5 and the rest:
                    // "ABCDEFGHIJKLMNO" becomes "ABCDE FGHIJ KLMNO". Shorter values print
                    // unchanged.
                    if (!string.IsNullOrWhiteSpace(cusgstn)) { if (cusgstn.Length >= 15) { cusgstn = cusgstn.Substring(0, 5) + " " + cusgstn.Substring(5, 5) + " " + cusgstn.Substring(10); } }
                    e.Graphics.DrawString(cusgstn.ToUpper(), new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                              new System.Drawing.PointF(x1 + 10, y));
                    x1 = 25;
                    y += 20;
                    e.Graphics.DrawString(lstValues[0].CustName.ToUpper(), new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                 new System.Drawing.PointF(x1 + 10, y));
                    string cusstate = string.Empty;
                    string custstate1 = string.Empty;
                    string cusaddr1 = string.Empty;
                    string cusaddr2 = string.Empty;
                    // Both state strings keep only the text after the first hyphen: "27-NAME"
                    // becomes "NAME". Text without a hyphen leaves the variable empty, so an empty
                    // line is printed. Cusstate feeds the line under the name, and
                    // actFromStateCode feeds the place/pincode line.
                    if (lstValues[0].Cusstate.Contains("-"))
                        cusstate = lstValues[0].Cusstate.Substring(lstValues[0].Cusstate.IndexOf("-") + 1);
                    if (lstValues[0].actFromStateCode.Contains("-"))
                        custstate1 = lstValues[0].actFromStateCode.Substring(lstValues[0].actFromStateCode.IndexOf("-") + 1);
                    // The address is split on ";". Only the first two parts are printed, as
                    // separate lines, and any further parts are dropped. Without a ";" the whole
                    // text is the first line.
                    if (lstValues[0].CusAddr.Contains(";"))
                    {
                        string[] custaddr = lstValues[0].CusAddr.Split(new string[] { ";" }, StringSplitOptions.None);
                        cusaddr1 = custaddr[0];
                        cusaddr2 = custaddr[1];
                    }
                    else
                        cusaddr1 = lstValues[0].CusAddr;
                    y += 20;
                    e.Graphics.DrawString(cusstate.ToUpper(), new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                 new System.Drawing.PointF(x1 + 10, y));
                    x1 = 25;
                    y += 35;
                    e.Graphics.DrawString(":: Dispatch From :: ", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                 new System.Drawing.PointF(x1 + 10, y));
                    x1 = 25;
                    y += 20;
                    // Line breaks are removed so each address part prints on a single line.
                    e.Graphics.DrawString(cusaddr1.Replace("\n", "").Replace("\r", ""), new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                 new System.Drawing.PointF(x1 + 10, y));
                    // Both branches advance y by 40 in total, so the place/pincode line and the
                    // final y match whether the address had one part or two.
                    if (!string.IsNullOrWhiteSpace(cusaddr2))
                    {
                        y += 20;
                        e.Graphics.DrawString(cusaddr2.Replace("\n", "").Replace("\r", ""), new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                     new System.Drawing.PointF(x1 + 10, y));
                        x1 = 25;
                        y += 20;
                        e.Graphics.DrawString(lstValues[0].CusPlace + "," + custstate1.ToUpper() + "-" + lstValues[0].CusPincode, new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                     new System.Drawing.PointF(x1 + 10, y));
                    }
                    else
                    {
                        x1 = 25;
                        y += 20;
                        e.Graphics.DrawString(lstValues[0].CusPlace + "," + custstate1.ToUpper() + "-" + lstValues[0].CusPincode, new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                     new System.Drawing.PointF(x1 + 10, y));
                        y += 20;

                    }
                    //Right Side 
                    float a = 25 + 397;
                    // The To block sits at x 422, which is 25 + 380 box width + 17 gap, so its box
                    // ends at 802. Its y restarts at the From block's top.
                    x1 = a; y = nextPageY;
                    e.Graphics.DrawString("To", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Bold), Brushes.Black,
                          new System.Drawing.PointF(x1 + 5, y));
                    x1 = a;
                    y += 15;
                    rect = new RectangleF(x1, y, 380, 180);

                    path = new System.Drawing.Drawing2D.GraphicsPath();
                    path.AddArc(rect.X, rect.Y, radius, radius, 180, 90);
                    path.AddArc(rect.X + rect.Width - radius, rect.Y, radius, radius, 270, 90);
                    path.AddArc(rect.X + rect.Width - radius, rect.Y + rect.Height - radius, radius, radius, 0, 90);
                    path.AddArc(rect.X, rect.Y + rect.Height - radius, radius, radius, 90, 90);
                    path.CloseFigure();
                    e.Graphics.DrawPath(System.Drawing.Pens.Gray, path);
                    x1 = a;
                    y += 5;
                    e.Graphics.DrawString("GSTIN : ", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                              new System.Drawing.PointF(x1 + 10, y));
                    x1 += 50;
                    // The ship-to GSTIN gets the same 5/5/rest grouping as the dispatch-from
                    // GSTIN.
                    string shpgstn = lstValues[0].PrfGSTIN;
                    if (!string.IsNullOrWhiteSpace(shpgstn)) { if (shpgstn.Length >= 15) { shpgstn = shpgstn.Substring(0, 5) + " " + shpgstn.Substring(5, 5) + " " + shpgstn.Substring(10); } }
                    e.Graphics.DrawString(shpgstn.ToUpper(), new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                              new System.Drawing.PointF(x1 + 10, y));
                    x1 = a;
                    y += 20;
                    e.Graphics.DrawString(lstValues[0].PrfName.ToUpper(), new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                   new System.Drawing.PointF(x1 + 10, y));
                    string prfstate = string.Empty;
                    string prfstate1 = string.Empty;
                    string prfaddr1 = string.Empty;
                    string prfaddr2 = string.Empty;
                    // Same rules as the From side: the text after the first hyphen, or empty when
                    // there is no hyphen, and an address split on ";" into at most two printed
                    // lines.
                    if (lstValues[0].Prfstate.Contains("-"))
                        prfstate = lstValues[0].Prfstate.Substring(lstValues[0].Prfstate.IndexOf("-") + 1);
                    if (lstValues[0].actToStateCode.Contains("-"))
                        prfstate1 = lstValues[0].actToStateCode.Substring(lstValues[0].actToStateCode.IndexOf("-") + 1);
                    if (lstValues[0].PrfAddr.Contains(";"))
                    {
                        string[] prfaddr = lstValues[0].PrfAddr.Split(new string[] { ";" }, StringSplitOptions.None);
                        prfaddr1 = prfaddr[0];
                        prfaddr2 = prfaddr[1];
                    }
                    else
                        prfaddr1 = lstValues[0].PrfAddr;
                    // The check uses the grouped GSTIN, so a 15-character value has length 17 here
                    // and passes. A shorter or blank GSTIN skips the state lookup entirely.
                    if (shpgstn.Length >= 15)
                    {
                        string shppincd = lstValues[0].PrfPincode;
                        int prfpincode = 0;
                        // The TryParse result is ignored. A pincode that does not parse leaves
                        // prfpincode at 0, and that 0 is what reaches the lookup.
                        if (int.TryParse(shppincd, out prfpincode))
                        { };
                        string prfstate2 = string.Empty;
                        // When the pincode is not 999999 and the state reads "OTHER COUNTRY"
                        // (case-insensitive), the state is replaced by objBLGen.GetState_fromPin's
                        // result, uppercased, if that result is not blank.
                        if (prfpincode != 999999)
                        {
                            if (prfstate.ToUpper() == "OTHER COUNTRY")
                            {
                                prfstate2 = objBLGen.GetState_fromPin(prfpincode);
                                if (!string.IsNullOrWhiteSpace(prfstate2))
                                    prfstate = prfstate2.ToUpper();
                            }
                        }
                    }
                    y += 20;
                    e.Graphics.DrawString(prfstate.ToUpper(), new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                  new System.Drawing.PointF(x1 + 10, y));
                    x1 = a;
                    y += 35;
                    e.Graphics.DrawString(":: Ship To :: ", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                 new System.Drawing.PointF(x1 + 10, y));
                    x1 = a;
                    y += 20;

                    // Ship-to address lines are drawn from the same split and line-break stripping
                    // as the dispatch address.
                    e.Graphics.DrawString(prfaddr1.Replace("\n", "").Replace("\r", ""), new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                 new System.Drawing.PointF(x1 + 10, y));
                    if (!string.IsNullOrWhiteSpace(prfaddr2))
                    {
                        y += 20;
                        e.Graphics.DrawString(prfaddr2.Replace("\n", "").Replace("\r", ""), new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                     new System.Drawing.PointF(x1 + 10, y));
                        x1 = a;
                        y += 20;
                        e.Graphics.DrawString(lstValues[0].PrfPlace + "," + prfstate1.ToUpper() + "-" + lstValues[0].PrfPincode, new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                     new System.Drawing.PointF(x1 + 10, y));
                    }
                    else
                    {
                        x1 = a;
                        y += 20;
                        e.Graphics.DrawString(lstValues[0].PrfPlace + "," + prfstate1.ToUpper() + "-" + lstValues[0].PrfPincode, new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                     new System.Drawing.PointF(x1 + 10, y));
                        y += 20;
                    }
                    // Both blocks advance y by 155 from nextPageY: 15, 5, 20, 20, 35, 20 and 40.
                    // Adding 50 puts the separator at nextPageY + 205, which is 10 units below the
                    // box bottom at nextPageY + 195.
                    y += 50;
                    points = new PointF[] { new PointF(10, y), new PointF(815, y) };
                    startpoint = points[0];
                    endpoint = points[1];
                    e.Graphics.DrawLine(tablePen, startpoint, endpoint);
                    y += 10;
                    e.Graphics.DrawString("3. Goods Details", new System.Drawing.Font(fontFamily, 10F, System.Drawing.FontStyle.Bold), Brushes.Black,
                          new System.Drawing.PointF(15, y));
                }

                // From here on the code runs for both first and continuation pages. On a
                // continuation page y is 0, so this note is drawn at y 30.
                x1 = 25 + 10; y += 30;
                // Goods lines are not itemised on this page. Only the totals below are printed,
                // after a pointer to the IRN print.
                e.Graphics.DrawString("Please Refer IRN Print to view Goods Details.", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Bold), Brushes.Black,
                              new System.Drawing.PointF(x1, y));
                x1 = 25; y += 30;
                y2 = y + 2;

                e.Graphics.DrawString("Tot. Taxable Amt", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                              new System.Drawing.PointF(x1, y));
                x1 += 100;
                // Each total sums one column over lstItemDetails and prints two decimals in
                // invariant culture, for example "₹ 1234.50". An empty list prints "₹ 0.00".
                e.Graphics.DrawString("₹ " + lstItemDetails.Sum(l => l.dTaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                        new System.Drawing.PointF(x1, y2));
                x1 += 85;
                e.Graphics.DrawString("CGST Amt", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                              new System.Drawing.PointF(x1, y));
                x1 += 65;
                e.Graphics.DrawString("₹ " + lstItemDetails.Sum(l => l.dCGSTAmount).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                        new System.Drawing.PointF(x1, y2));
                x1 += 75;
                e.Graphics.DrawString("SGST Amt", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                              new System.Drawing.PointF(x1, y));
                x1 += 65;
                e.Graphics.DrawString("₹ " + lstItemDetails.Sum(l => l.dSGSTAmount).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                        new System.Drawing.PointF(x1, y2));
                x1 += 75;
                e.Graphics.DrawString("IGST Amt", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                              new System.Drawing.PointF(x1, y));
                x1 += 62;
                e.Graphics.DrawString("₹ " + lstItemDetails.Sum(l => l.dIGSTAmount).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                        new System.Drawing.PointF(x1, y2));
                x1 += 75;
                e.Graphics.DrawString("CESS Amt", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                              new System.Drawing.PointF(x1, y));
                x1 += 65;
                e.Graphics.DrawString("₹ " + lstItemDetails.Sum(l => l.dCessAmount).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                        new System.Drawing.PointF(x1, y2));
                x1 = 25; y += 25;
                y2 = y + 2;
                e.Graphics.DrawString("CESS Non.Advol Amt", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                              new System.Drawing.PointF(x1, y));
                x1 += 125;
                // The non-advol cess comes from the text field, parsed by Convert.ToDecimal in the
                // current culture. Text that does not parse throws and ends the page through the
                // catch block.
                e.Graphics.DrawString("₹ " + Convert.ToDecimal(ftxtCessNonAdvolValue.Text).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                        new System.Drawing.PointF(x1, y2));
                x1 += 80;
                e.Graphics.DrawString("Other Amt\r", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                              new System.Drawing.PointF(x1, y + 1));
                x1 += 65;
                // Other charges are read from their text field the same way as the non-advol cess,
                // so the same parsing rule applies.
                e.Graphics.DrawString("₹ " + Convert.ToDecimal(ftxtOtherCharges.Text).ToString("F02", System.Globalization.CultureInfo.InvariantCulture), new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                        new System.Drawing.PointF(x1, y2));
                decimal invvalue = -2, totinvvalue = -2;
                // The invoice total is the five item sums plus other charges plus non-advol cess.
                // Example: taxable 1000, CGST 90, SGST 90, IGST 0, cess 0, other 10, non-advol 0
                // gives "₹ 1190.00".
                invvalue = (lstItemDetails.Sum(l => l.dTaxableValue) + lstItemDetails.Sum(l => l.dCGSTAmount) + lstItemDetails.Sum(l => l.dSGSTAmount) +
                          lstItemDetails.Sum(l => l.dIGSTAmount) + lstItemDetails.Sum(l => l.dCessAmount) + Convert.ToDecimal(ftxtOtherCharges.Text) + Convert.ToDecimal(ftxtCessNonAdvolValue.Text));
                x1 += 80;
                e.Graphics.DrawString("Total Inv Amt\r", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                                 new System.Drawing.PointF(x1, y + 1));
                x1 += 80;
                e.Graphics.DrawString("₹ " + invvalue.ToString("F02", System.Globalization.CultureInfo.InvariantCulture), new System.Drawing.Font(fontFamily, fontSize1, System.Drawing.FontStyle.Bold), Brushes.Black,
                      new System.Drawing.PointF(x1, y2));
                // Separator under the totals, followed by the transporter section.
                y += 25;
                points = new PointF[] { new PointF(10, y), new PointF(815, y) };
                startpoint = points[0];
                endpoint = points[1];
                e.Graphics.DrawLine(tablePen, startpoint, endpoint);
                y += 10;
                x1 = 25 + 10;

                e.Graphics.DrawString("4. Transportation Details", new System.Drawing.Font(fontFamily, 10F, System.Drawing.FontStyle.Bold), Brushes.Black,
                              new System.Drawing.PointF(15, y));
                x1 = 25; ;
                y += 25;
                y2 = y + 2;

                e.Graphics.DrawString("Transporter ID & Name: ", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                              new System.Drawing.PointF(x1, y));
                x1 += 140;
                // Transporter values use a font half a point smaller (8) than the other values,
                // which helps longer ID & name pairs fit the 315-unit gap.
                e.Graphics.DrawString(lstValues[0].TransId + " & " + lstValues[0].TransName, new System.Drawing.Font(fontFamily, fontSize1 - .5F, System.Drawing.FontStyle.Bold), Brushes.Black,
                        new System.Drawing.PointF(x1, y2));
                x1 += 315;
                e.Graphics.DrawString("Transporter Doc. No & Date: ", new System.Drawing.Font(fontFamily, fontSize, System.Drawing.FontStyle.Regular), Brushes.Gray,
                              new System.Drawing.PointF(x1, y));
                x1 += 165;
                // Transporter document number and date are joined with " & ". A blank part leaves
                // a bare " & " showing.
                e.Graphics.DrawString(lstValues[0].TransDoc + " & " + lstValues[0].TransDate, new System.Drawing.Font(fontFamily, fontSize1 - .5F, System.Drawing.FontStyle.Bold), Brushes.Black,
                        new System.Drawing.PointF(x1, y2));
                y += 25;
                points = new PointF[] { new PointF(10, y), new PointF(815, y) };
                startpoint = points[0];
                endpoint = points[1];
                e.Graphics.DrawLine(tablePen, startpoint, endpoint);
                y += 10;
                e.Graphics.DrawString("5. Vehicle Details", new System.Drawing.Font(fontFamily, 10F, System.Drawing.FontStyle.Bold), Brushes.Black,
                      new System.Drawing.PointF(15, y));
                x1 = 25; ;
                y += 25;

                // The vehicle table is two stacked 780×40 rectangles starting at x 25. Cell text
                // is placed in rectangles offset 0, 60, 240, 330, 460, 585 and 685 from x1 and
                // centred vertically by stringFormat. Cell widths are not drawn as separate
                // borders.
                e.Graphics.DrawRectangle(System.Drawing.Pens.Gray, x1, y, rightMargin, rowHeight);
                e.Graphics.DrawString("Mode", new System.Drawing.Font(fontFamily, fontSize), Brushes.Black,
                    new RectangleF(x1, y, 50, rowHeight), stringFormat);
                string header9 = "Vehicle / Trans\r\n Doc No &Dt.";
                e.Graphics.DrawString(header9, new System.Drawing.Font(fontFamily, fontSize), Brushes.Black,
                    new RectangleF(x1 + 60, y, 180, rowHeight), stringFormat);
                e.Graphics.DrawString("From", new System.Drawing.Font(fontFamily, fontSize), Brushes.Black,
                    new RectangleF(x1 + 240, y, 100, rowHeight), stringFormat);
                e.Graphics.DrawString("Entered Date", new System.Drawing.Font(fontFamily, fontSize), Brushes.Black,
                    new RectangleF(x1 + 330, y, 130, rowHeight), stringFormat);
                e.Graphics.DrawString("Entered By", new System.Drawing.Font(fontFamily, fontSize), Brushes.Black,
                    new RectangleF(x1 + 460, y, 130, rowHeight), stringFormat);
                // Multi-line headers use line breaks inside the text so they fit the 40-unit row
                // height.
                string header10 = "CEWB\r\nNo.\r(if any)";

                e.Graphics.DrawString(header10, new System.Drawing.Font(fontFamily, fontSize), Brushes.Black,
                    new RectangleF(x1 + 585, y, 100, rowHeight), stringFormat);

                string header11 = "Multi\r\nVeh.Info\r(if any)";
                e.Graphics.DrawString(header11, new System.Drawing.Font(fontFamily, fontSize), Brushes.Black,
                    new RectangleF(x1 + 685, y, 100, rowHeight), stringFormat);
                // Data row directly under the header row.
                y += rowHeight;
                e.Graphics.DrawRectangle(System.Drawing.Pens.Gray, x1, y, rightMargin, rowHeight);

                e.Graphics.DrawString(lstValues[0].TransMode, new System.Drawing.Font(fontFamily, fontSize), Brushes.Gray,
                    new RectangleF(x1, y, 50, rowHeight), stringFormat);
                // Builds the vehicle/document cell: just the vehicle number; "vehicle & doc &
                // date" when both exist; or "doc & date" when there is no vehicle. Both blank
                // leaves the cell empty.
                string vehicletranno = string.Empty;
                if (!string.IsNullOrWhiteSpace(lstValues[0].VehNo)) { vehicletranno = lstValues[0].VehNo; }
                if (!string.IsNullOrWhiteSpace(lstValues[0].TransDoc))
                {
                    if (string.IsNullOrWhiteSpace(vehicletranno))
                        vehicletranno = lstValues[0].TransDoc + " & " + lstValues[0].TransDate;
                    else
                        vehicletranno += " & " + lstValues[0].TransDoc + " & " + lstValues[0].TransDate;
                }
                e.Graphics.DrawString(vehicletranno, new System.Drawing.Font(fontFamily, fontSize), Brushes.Gray,
                    new RectangleF(x1 + 60, y, 180, rowHeight), stringFormat);
                // The From and Entered Date cells are filled, with the dispatch place and the
                // generation date, only when a bill number exists. Otherwise empty strings are
                // drawn in their place.
                if (!string.IsNullOrWhiteSpace(lstValues[0].EWayBillNo))
                {
                    e.Graphics.DrawString(lstValues[0].CusPlace, new System.Drawing.Font(fontFamily, fontSize), Brushes.Gray,
                        new RectangleF(x1 + 240, y, 100, rowHeight), stringFormat);
                    e.Graphics.DrawString(lstValues[0].EWBGenDt, new System.Drawing.Font(fontFamily, fontSize), Brushes.Gray,
                        new RectangleF(x1 + 330, y, 130, rowHeight), stringFormat);
                }
                else
                {
                    e.Graphics.DrawString("", new System.Drawing.Font(fontFamily, fontSize), Brushes.Gray,
                      new RectangleF(x1 + 240, y, 100, rowHeight), stringFormat);
                    e.Graphics.DrawString("", new System.Drawing.Font(fontFamily, fontSize), Brushes.Gray,
                        new RectangleF(x1 + 330, y, 150, rowHeight), stringFormat);
                }
                // The Entered By cell shows the header's GSTIN, the same value used as "Generated
                // By" in section 1.
                e.Graphics.DrawString(objEWBHeader.PrefGSTIN, new System.Drawing.Font(fontFamily, fontSize), Brushes.Gray,
                    new RectangleF(x1 + 460, y, 130, rowHeight), stringFormat);
                // The CEWB and multi-vehicle columns always show "-".
                e.Graphics.DrawString("-", new System.Drawing.Font(fontFamily, fontSize), Brushes.Gray,
                    new RectangleF(x1 + 585, y, 100, rowHeight), stringFormat);
                e.Graphics.DrawString("-", new System.Drawing.Font(fontFamily, fontSize), Brushes.Gray,
                    new RectangleF(x1 + 685, y, 100, rowHeight), stringFormat);

                // The barcode exists only when the first-page branch generated it. It is drawn at
                // x 300, 65 units below the data row's top, which leaves 25 units under the row.
                if (!string.IsNullOrWhiteSpace(s_Path_bar))
                {
                    y += 65;
                    System.Drawing.Image image = System.Drawing.Image.FromFile(s_Path_bar);
                    e.Graphics.DrawImage(image, new PointF(300, y));
                }
                // The closing separator lies 60 units below the last y. Without a barcode that is
                // 20 below the table; with one it is 125 below the data row's top.
                y += 60;
                points = new PointF[] { new PointF(10, y), new PointF(815, y) };
                startpoint = points[0];
                endpoint = points[1];
                e.Graphics.DrawLine(tablePen, startpoint, endpoint);

                // Clearing the break counter and the continuation flag, and setting HasMorePages
                // false, makes a successful call end the print job after this page.
                iPrintBreakCount = 0;
                bPrintMorePages = false;
                e.HasMorePages = false;
         
            }
            catch (Exception ex)
            {
                // The log write runs inside an OverrideCursor scope with the arrow cursor. The
                // message box below is shown after that scope ends.
                using (new OverrideCursor(Cursors.Arrow))
                {
                    // Log line format: local timestamp, window and handler name, then the
                    // exception message.
                    global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndEWayBillPopup] prntEwaybillDocument_PrintPage : " + ex.Message);
                }
                // The error is shown to the user and the handler returns. Everything after the
                // failing step, including the state reset above, is skipped for this page.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

        }

        #endregion
    }
}
