/*
 * Draws a sales receipt for the order held in the static objdata JSON, either in a maximized print
 * preview or straight to the configured bill printer. PrintPOSInvoice attaches print_PrintPage,
 * which works out margins from the page's printable area and INI offsets and then calls DrawBill.
 * DrawBill runs the logo and company header, the invoice header, the item rows and the footer in
 * that order. All sections share the static graphic and the vertical cursor CurrentY, which the
 * DrawString and DrawLine helpers advance, so the call order fixes the layout. objdata must be
 * assigned before printing starts.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using WebPrinter;

using ZXing;
using ZXing.QrCode.Internal;
using ZXing.Rendering;

namespace TalteZa.Common
{
    public static class POSInvoiceOrderGeneration
    {
        private static PrintDocument printdoc = new PrintDocument();

        private static PrintPreviewDialog printd = new PrintPreviewDialog();

        private static Font ComHeadfont = new Font("Calibri", 20, FontStyle.Bold);

        private static Font InvTitleFont = new Font("Calibri", 14, FontStyle.Bold);

        private static Font InvSubTitleFont = new Font("Calibri", 12, FontStyle.Regular);

        private static Font InvSubTitleFont2 = new Font("Calibri", 12, FontStyle.Bold);

        private static SolidBrush BlueBrush = new SolidBrush(Color.Black);

        private static SolidBrush BlackBrush = new SolidBrush(Color.Black);

        private static Pen BlackPen = new Pen(Color.Black);

        private static Font InvoiceHeadFont = new Font("Calibri", 9, FontStyle.Bold);

        private static Font InvoiceFont = new Font("Calibri", 9, FontStyle.Regular);

        private static Font UnivofooterFont = new Font("Calibri", 8, FontStyle.Bold);
        /// <summary>
        /// Alternating dash and gap lengths for BlackPen: 5 on, 2 off, 5 on, 4 off, in pen widths.
        /// It is applied in SetCompanyHead, so every separator line on the bill is dashed.
        /// </summary>
        private static float[] dash = new float[] { (float)5, (float)2, (float)5, (float)4 };

        public static string BillNo;

        /// <summary>
        /// Parsed order read by every section: InvNo, Date, RefInv, Total, Discount, user,
        /// invoice_order_body, invoice_order_pay and, for exchanges, invoice_exchange. A missing
        /// key makes the drawing code throw.
        /// </summary>
        public static JObject objdata;

        /// <summary>
        /// Vertical drawing cursor. It is reset to topMargin for each page and only moves down.
        /// </summary>
        private static int CurrentY;

        private static int CurrentX;

        private static int leftMargin;

        private static int rightMargin;

        private static int topMargin;

        private static int bottomMargin;

        private static int InvoiceWidth;

        private static int InvoiceHeight;

        /// <summary>
        /// Set by DrawBill from the page event, so the drawing helpers are only usable while a page
        /// is being printed or previewed.
        /// </summary>
        private static Graphics graphic;

        /// <summary>
        /// Running row number printed in the SN column; it restarts for each item section.
        /// </summary>
        private static int i = 0;       
        private static StringFormat sf=new StringFormat();

        /// <summary>
        /// p selects the output: 1 shows the preview dialog and 2 prints directly. Any other value
        /// only applies the settings and detaches the handler, so nothing is drawn.
        /// </summary>
        public static void PrintPOSInvoice(byte p)
        {
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage); //a print that threw may have left it attached
            printdoc.PrintPage += new PrintPageEventHandler(print_PrintPage);
            printd.PrintPreviewControl.AutoZoom = false;
            printd.WindowState = FormWindowState.Maximized;
            printd.PrintPreviewControl.Zoom = 1.0;
            printd.Document = printdoc;
            printdoc.PrinterSettings.PrinterName = Program.printerbill;
            if (p == 1) printd.ShowDialog();
            else if (p == 2) printdoc.Print();

            // Detaching after use stops a later PrintPage on the shared printdoc from drawing this
            // receipt a second time.
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage);
        }

        /// <summary>
        /// Draws the whole bill on every page event and never sets HasMorePages, so the output is
        /// always a single page.
        /// </summary>
        public static void print_PrintPage(object sender, PrintPageEventArgs e)
        {
            // The INI offsets narrow the usable width. For example, a printable area Left of 0
            // with printleft "10" gives leftMargin 10. Convert.ToInt16 throws if an INI value is
            // not a number.
            leftMargin = (int)e.PageSettings.PrintableArea.Left+Convert.ToInt16(Program.INI.Read("PRINMARGIN","printleft"));
            rightMargin = (int)e.PageSettings.PrintableArea.Right - Convert.ToInt16(Program.INI.Read("PRINMARGIN", "printright"));
            topMargin = (int)e.PageSettings.PrintableArea.Top + 5;
            bottomMargin = (int)e.PageSettings.PrintableArea.Bottom - 5;
            InvoiceWidth = (int)e.PageSettings.PrintableArea.Width;
            InvoiceHeight = (int)e.PageSettings.PrintableArea.Height;

            DrawBill(e.Graphics, e);
        }

        private static void DrawBill(Graphics g, PrintPageEventArgs e)
        {
            // Keeps the page Graphics in a static field so the section helpers can draw without
            // passing it along.
            graphic = g;
            SetCompanyHead(g);
            SetInvoiceHead();
            SetInvoiceData();
            SetInvoiceFooter();

        }

        private static void SetCompanyHead(Graphics g)
        {
            CurrentY = topMargin;
            CurrentX = leftMargin;
            // Applies the dash pattern to the shared pen, which DrawLine and DrawLineVertical then
            // use.
            BlackPen.DashPattern = dash;
            g.InterpolationMode = InterpolationMode.High;
            // Image.FromFile throws if img\logo.png is missing beside the executable. The image is
            // disposed right after drawing so the file is not left locked.
            Image img = Image.FromFile(AppDomain.CurrentDomain.BaseDirectory + "img\\logo.png");            
            // The 120×120 logo is centred by offsetting it half of the leftover width from
            // CurrentX.
            g.DrawImage(img, CurrentX + (InvoiceWidth - 120) / 2, CurrentY + 5, 120, 120);
            img.Dispose();
            CurrentY = CurrentY + 110;
            DrawString(Program.INI.Read("COMPANY", "name"), InvTitleFont, TextAlign.CENTER);
            DrawString(Program.INI.Read("COMPANY", "web"), InvoiceFont, TextAlign.CENTER);
            DrawString(Program.INI.Read("COMPANY", "tp"), InvoiceFont, TextAlign.CENTER);
            CurrentY += 5;
        }

        private static void SetInvoiceHead()
        {
            // A non-empty RefInv marks an exchange. It switches the title and also controls the EX
            // BILL NO line, the RETURN and ADD sections and the exchange total in the footer.
            DrawString((objdata["RefInv"].ToString() != "" ? "EXCHANGE " : "") + "INVOICE", InvTitleFont, TextAlign.CENTER);
            DrawLine();
            // Passing lineheight false keeps the cursor on this line, so the right-aligned date
            // shares it.
            DrawString("BILL NO : #" + objdata["InvNo"], InvoiceFont, false);
            DrawString(DateTime.Parse(objdata["Date"].ToString()).ToString("yyyy-MMM-dd"), InvoiceFont, true, TextAlign.RIGHT);
            CurrentY += 2;
            if (objdata["RefInv"].ToString() != "")
                DrawString("EX BILL NO : #" + objdata["RefInv"], InvoiceFont, false);
            // The time always advances the cursor, ending the second header line whether or not EX
            // BILL NO was printed.
            DrawString(DateTime.Parse(objdata["Date"].ToString()).ToString("h:mm:ss tt"), InvoiceFont, true, TextAlign.RIGHT);
            DrawLine();
        }

        private static void SetInvoiceData()
        {
            CurrentY += 2;
            // The headings share one line at offsets 0, 20 and 120, the same offsets the row cells
            // use below them.
            DrawString("SN", InvoiceHeadFont, false);
            DrawString("DESCRIPTION", InvoiceHeadFont, false, 20);
            DrawString("DISCOUNT", InvoiceHeadFont, false, 120);            
            DrawString("AMOUNT", InvoiceHeadFont, true, TextAlign.RIGHT);
            DrawLine();
            i = 0;

            if (objdata["RefInv"].ToString() != "")
            {
                CurrentY += 5;
                DrawString("RETURN", InvoiceHeadFont, TextAlign.CENTER);
                DrawLine();
                // Return rows take their discount from Discount and their value from Amount. The
                // added rows below use DiscountV and Total instead.
                foreach (JToken row in objdata["invoice_exchange"]["invoice_order_return"])
                {
                    i++;
                    // Each item takes two lines: the number and the code plus name on the first,
                    // then price, quantity, discount and amount on the second.
                    DrawString(i.ToString(), InvoiceFont, false);
                    DrawString(row["ItemCode"]+" "+row["stock_master"]["Name"], InvoiceFont, 20);
                    CurrentY += 2;
                    DrawString(row["Price"].ToString(), InvoiceFont, false, 20);
                    DrawString("X  " + row["Qty"].ToString(), InvoiceFont, false, 80);
                    if (Convert.ToDouble(row["Discount"]) > 0)
                        DrawString(row["Discount"].ToString(), InvoiceFont, false, true, 120);
                    // Right-aligned with ismoney set, so an Amount of "250" prints as "250.00".
                    DrawString(row["Amount"].ToString(), InvoiceFont, true, TextAlign.RIGHT, true);
                    CurrentY += 2;
                }
                DrawLine();
            }

            // Numbering restarts, so the added items count from 1 again after the returned ones.
            i = 0;
            if (objdata["RefInv"].ToString() != "")
            {
                CurrentY += 5;
                DrawString("ADD", InvoiceHeadFont, TextAlign.CENTER);
                DrawLine();
            }

            foreach (JToken row in objdata["invoice_order_body"])
            {
                i++;
                DrawString(i.ToString(), InvoiceFont, false);
                DrawString(row["ItemCode"] + " " + row["stock_master"]["Name"], InvoiceFont,20);
                CurrentY += 2;
                DrawString(row["Price"].ToString(), InvoiceFont, false, 20);
                DrawString("X  " + row["Qty"].ToString(), InvoiceFont, false, 80);
                if (Convert.ToDouble(row["DiscountV"]) > 0)
                    DrawString(row["DiscountV"].ToString(), InvoiceFont, false, true, 120);
                DrawString(row["Total"].ToString(), InvoiceFont, true, TextAlign.RIGHT, true);
                CurrentY += 2;
            }
            DrawLine();

        }

        private static void SetInvoiceFooter()
        {
            var pay = objdata["invoice_order_pay"];
            DrawString("CASHIER-"+ objdata["user"]["firstname"], InvoiceFont, false);
            // Each footer total is a pair: a label ending 70 units left of rightMargin without
            // advancing, then the value formatted to two decimals ending 1 unit left of it. For
            // example, a Total of 1500 prints "1500.00".
            DrawString("TOTAL AMOUNT: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
            DrawString(Convert.ToDouble(objdata["Total"]).ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);
            DrawString("BILL DISCOUNT: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
            DrawString(objdata["Discount"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);
            if (objdata["RefInv"].ToString() != "")
            {
                if (Convert.ToDouble(objdata["invoice_exchange"]["Total"]) > 0)
                {
                    DrawString("EXCHANGE TOTAL: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
                    DrawString(objdata["invoice_exchange"]["Total"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);
                }
            }
            // Delivery, net total, cash and card lines appear only when their value is above zero.
            if (Convert.ToDouble(pay["Delivery"]) > 0)
            {
                DrawString("DELIVERY CHARGE: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
                DrawString(pay["Delivery"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);
            }
            if (Convert.ToDouble(pay["NetTotal"]) > 0)
            {
                DrawString("NET TOTAL: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
                DrawString(pay["NetTotal"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);
            }


            if (Convert.ToDouble(pay["Cash"]) > 0)
            { DrawString("PAID CASH: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70); DrawString(pay["Cash"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1); }
            if (Convert.ToDouble(pay["Card"]) > 0)
            { DrawString("PAID CARD: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70); DrawString(pay["Card"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1); }
            // Change is printed when either payment method was used.
            if (Convert.ToDouble(pay["Cash"]) > 0 || Convert.ToDouble(pay["Card"]) > 0)
            { DrawString("CHANGE: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70); DrawString(pay["Change"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1); }

            DrawLine();
            string notes = Program.INI.Read("NOTE", "shop");            
            SizeF sizef = graphic.MeasureString(notes, InvoiceFont);
            // The box height allows for wrapping. For example, notes 450 wide on a 280-wide
            // invoice at a height of 15 give (1.607 + 1) × 15 ≈ 39, which is room for about two
            // and a half lines. The cursor then moves down by the truncated height.
            RectangleF rectText = new RectangleF(CurrentX, CurrentY, InvoiceWidth, (sizef.Width / InvoiceWidth + 1f) * sizef.Height);                      
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = StringAlignment.Center;
            graphic.DrawString(notes,InvoiceFont, Brushes.Black, rectText, sf);
            CurrentY += (int)rectText.Height;
            DrawLine();
            qrbarcode();            
            CurrentY += 2;
            DrawString("System By Sample Solutions", UnivofooterFont, TextAlign.CENTER);
            DrawString("www.vendor.example", UnivofooterFont, TextAlign.CENTER);
            DrawString("000 0000000", UnivofooterFont, TextAlign.CENTER);
            DrawLine();
        }
        /// <summary>
        /// Puts a 75×75 QR code of InvNo at the right edge, with a vertical divider to its left. A
        /// CODE_128 barcode of the same number fills the width left of the divider. The cursor then
        /// moves 82 units down in total before the closing line.
        /// </summary>
        static void qrbarcode()
        {
            BarcodeWriter writer = new BarcodeWriter();
            ZXing.Common.EncodingOptions optionsqr = new ZXing.Common.EncodingOptions()
            {
                Width = 75,
                Height=75,
                Margin = 0,
                PureBarcode = false
            };
            // The highest QR error correction level, so the code still scans if part of it is
            // smudged.
            optionsqr.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H);
            writer.Renderer = new BitmapRenderer();
            writer.Options = optionsqr;
            writer.Format = BarcodeFormat.QR_CODE;
            Bitmap bitmap = writer.Write(objdata["InvNo"].ToString());
            graphic.DrawImage(bitmap, rightMargin-85, CurrentY+5, 75,75);
            bitmap.Dispose();
            // The divider starts at the current cursor, 15 units left of the QR code, and runs 85
            // units down to clear the QR image drawn at +5.
            DrawLineVertical(rightMargin - 100, CurrentY, 85);
            writer = new BarcodeWriter();
            ZXing.Common.EncodingOptions options = new ZXing.Common.EncodingOptions()
            {
                Width = InvoiceWidth-100,
                Height = 75,
                Margin = 0,
                PureBarcode = true,
            };
            writer.Options = options;
            writer.Format = BarcodeFormat.CODE_128;
            // PureBarcode is true, so the bitmap holds only the bars with no number printed
            // beneath them.
            bitmap = writer.Write(objdata["InvNo"].ToString());
            CurrentY += 10;
            graphic.DrawImage(bitmap, CurrentX, CurrentY, InvoiceWidth-100, 65);
            bitmap.Dispose();
            CurrentY += 72;
            DrawLine();
        }

        private static void DrawString(string text, Font font)
        {
            DrawString(text, font, true);
        }

        private static void DrawString(string text, Font font, int leftadd = 0)
        {
            DrawString(text, font, true,TextAlign.LEFT,false,leftadd);
        }

        private static void DrawString(string text, Font font, bool lineheight, int leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, false,leftadd);
        }

        private static void DrawString(string text, Font font, bool lineheight, bool ismoney, int leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, ismoney,leftadd);
        }

        private static void DrawString(string text, Font font, bool lineheight) { DrawString(text, font, lineheight, TextAlign.LEFT); }

        private static void DrawString(string text, Font font, TextAlign align, bool ismoney = false) { DrawString(text, font, true, align, ismoney); }

        /// <summary>
        /// All the shorter overloads end here. Left text starts at leftMargin plus leftadd. Centred
        /// text is placed half of the leftover width from CurrentX. Right text ends leftadd units
        /// before rightMargin.
        /// </summary>
        private static void DrawString(string text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false, int leftadd = 0)
        {
            switch (align)
            {
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, BlackBrush, leftMargin+leftadd, CurrentY); break;
                case TextAlign.CENTER:
                    graphic.DrawString(text, font, BlueBrush, CurrentX + (InvoiceWidth - (int)graphic.MeasureString(text, font).Width) / 2, CurrentY); break;
                case TextAlign.RIGHT:
                    // With ismoney, the text is parsed as a double and shown with two decimals
                    // before it is measured, so "12.5" aligns as "12.50". Text that does not parse
                    // throws.
                    graphic.DrawString(ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font, BlackBrush, rightMargin-leftadd - (int)graphic.MeasureString(ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font).Width, CurrentY); break;
            }
            // The line height is measured on the unformatted text. lineheight false lets the next
            // call draw on the same line.
            if (lineheight)
                CurrentY += (int)graphic.MeasureString(text, font).Height;
        }

        private static void DrawLineVertical(int x, int y, int h)
        {
            graphic.DrawLine(BlackPen, x, y, x, y + h);
        }

        /// <summary>
        /// Draws a dashed rule across the full width with 2 units of space above and below, moving
        /// the cursor down 4 in total.
        /// </summary>
        private static void DrawLine()
        {
            CurrentY = CurrentY + 2;
            graphic.DrawLine(BlackPen, CurrentX, CurrentY, rightMargin, CurrentY);
            CurrentY = CurrentY + 2;
        }
    }

}
