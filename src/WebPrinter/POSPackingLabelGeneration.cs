/*
 * Prints a courier packing label for one order, held in the static JObject objdata, onto a single
 * page with GDI+. PrintPOSInvoice attaches the page handler, sends the document to a preview or
 * straight to the printer, then detaches the handler. print_PrintPage works out margins from the
 * printable area and INI offsets, then DrawBill draws the sections in order: company head, ship-to
 * block, invoice summary with QR and Code 128 barcodes, and footer notes. Every helper works
 * through shared static state: graphic holds the page's Graphics, CurrentY moves down the page and
 * CurrentBottomY moves up it for the footer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using Newtonsoft.Json.Linq;
using ZXing;
using ZXing.QrCode.Internal;
using ZXing.Common;
using ZXing.Rendering;


namespace WebPrinter
{
    public static class POSPackingLabelGeneration
    {
        static PrintDocument printdoc = new PrintDocument();
        static PrintPreviewDialog printd = new PrintPreviewDialog();
        public static string BillNo;
        /// <summary>
        /// Order JSON read by every section, so it must be assigned before PrintPOSInvoice; fields
        /// such as ShipName, customer, InvNo, Type, RefInv and invoice_order_pay are read directly.
        /// </summary>
        public static JObject objdata;
        public static bool isorder=false;

        static Font ComHeadfont = new Font("Calibri", 20, FontStyle.Bold);
        static Font InvTitleFont = new Font("Calibri", 14, FontStyle.Bold);
        static Font InvSubTitleFont = new Font("Calibri", 12, FontStyle.Regular);
        static Font InvSubTitleFont2 = new Font("Calibri", 12, FontStyle.Bold);
        /// <summary>
        /// Both brushes paint black; BlueBrush is the one used for centred text.
        /// </summary>
        static SolidBrush BlueBrush = new SolidBrush(Color.Black);
        static SolidBrush BlackBrush = new SolidBrush(Color.Black);
        static Pen BlackPen = new Pen(Color.Black);
        static Font InvoiceHeadFont = new Font("Calibri", 9, FontStyle.Bold);
        static Font InvoiceFont = new Font("Calibri", 9, FontStyle.Bold);
        static Font InvoiceFont2 = new Font("Calibri", 10, FontStyle.Bold);
        static Font InvoiceFontHigh = new Font("Calibri", 15, FontStyle.Bold);
        static Font UnivofooterFont = new Font("Calibri", 8, FontStyle.Bold);

        static float[] dash = new float[] { 5, 2, 5, 4 };


        /// <summary>
        /// CurrentY is the top of the next row drawn downward, CurrentX is the origin for centred
        /// text and horizontal rules, and CurrentBottomY is the lower edge of the free space that
        /// the footer fills upward.
        /// </summary>
        static int CurrentY;
        static int CurrentX;
        static int CurrentBottomY;

        static int leftMargin;
        static int rightMargin;
        static int topMargin;
        static int bottomMargin;
        static int InvoiceWidth;
        static int InvoiceHeight;

        static int i = 0;

        /// <summary>
        /// Shared StringFormat; DrawInBox sets both alignments on every call before using it.
        /// </summary>
        static StringFormat sf = new StringFormat();
        static Graphics graphic;



        /// <summary>
        /// p == 1 opens a maximised preview at 100% zoom and blocks until it closes, p == 2 prints
        /// directly, and any other value draws nothing.
        /// </summary>
        public static void PrintPOSInvoice(byte p)
        {
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage); //a print that threw may have left it attached
            printdoc.PrintPage += new PrintPageEventHandler(print_PrintPage);
            printd.PrintPreviewControl.AutoZoom = false;
            printd.WindowState = FormWindowState.Maximized;
            printd.PrintPreviewControl.Zoom = 1;

            printd.Document = printdoc;

            printdoc.PrinterSettings.PrinterName = (Program.printersticker);
            if (p == 1) printd.ShowDialog();
            else if (p == 2) printdoc.Print();
            // Detaching keeps the next call's += from adding a second handler, which would draw
            // every element twice.
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage);
        }

        public static void print_PrintPage(object sender, PrintPageEventArgs e)
        {
            // The INI offsets narrow the left and right edges; for example, PrintableArea.Left 10
            // plus printleft 5 gives leftMargin 15. Convert.ToInt16 throws on non-numeric text.
            leftMargin = (int)e.PageSettings.PrintableArea.Left + Convert.ToInt16(Program.INI.Read("PRINMARGINPACKING", "printleft"));
            rightMargin = (int)e.PageSettings.PrintableArea.Right - Convert.ToInt16(Program.INI.Read("PRINMARGINPACKING", "printright"));
            topMargin = (int)e.PageSettings.PrintableArea.Top + 5;
            bottomMargin = (int)e.PageSettings.PrintableArea.Bottom - 5;
            // The width is the full printable width, not the margin-adjusted one; centred text and
            // footer boxes span this width from CurrentX.
            InvoiceWidth = (int)e.PageSettings.PrintableArea.Width;
            InvoiceHeight = (int)e.PageSettings.PrintableArea.Height;
            // The footer's bottom edge is reset on each page, so a reprint starts from the page
            // bottom again.
            CurrentBottomY = InvoiceHeight;
            DrawBill(e.Graphics, e);
        }

        private static void DrawBill(Graphics g, PrintPageEventArgs e)
        {
            // Must be stored first, because every drawing helper draws through this field rather
            // than through a parameter.
            graphic = g;
            // Each section starts at the CurrentY left by the one before it, so this order fixes
            // the vertical layout.
            SetCompanyHead(g);
            SetShipTo();
            SetInvoiceData();
            SetInvoiceFooter();
        }

        private static void SetCompanyHead(Graphics g)
        {
            CurrentY = topMargin;
            CurrentX = leftMargin;
            // Loaded from img\logo.jpg under the application folder; a missing file throws and
            // aborts the page. It is disposed right after drawing, which releases the file.
            Image logo = Image.FromFile(AppDomain.CurrentDomain.BaseDirectory + "img\\logo.jpg");
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
            CurrentX += 10;
            g.DrawImage(logo, CurrentX, CurrentY + 5, 120, 72);
            logo.Dispose();
            // With leftm 120, each line is centred in the width right of the logo: InvoiceWidth
            // 400 and a text width 100 give (400-120-100)/2+120 = 210 past CurrentX. Only these
            // text heights advance CurrentY, not the 72-pixel logo.
            DrawString(Program.INI.Read("COMPANY", "name"), ComHeadfont, TextAlign.CENTER, 120);
            DrawString(Program.INI.Read("COMPANY", "web"), InvoiceFont, TextAlign.CENTER, 120);
            DrawString(Program.INI.Read("COMPANY", "tp"), InvoiceFont, TextAlign.CENTER, 120);
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            CurrentY += 15;
            // CurrentX goes back to the left margin so the rule and later sections start there.
            CurrentX = leftMargin;
            DrawLine();
        }

        private static void SetShipTo()
        {
            CurrentY += 5;
            // lineheight false keeps the label and the first value on the same row; the values sit
            // 80 pixels in.
            DrawString("SHIP To   : ", InvoiceFont2, false, 10);
            // Each ship field falls back to the customer's value when it is an empty string.
            DrawString(objdata["ShipName"].ToString() == "" ? objdata["customer"]["Name"].ToString() : objdata["ShipName"].ToString(), InvoiceFont2, 80);
            var shipaddress = objdata["ShipAddress"].ToString() == "" ? objdata["customer"]["Address"].ToString() : objdata["ShipAddress"].ToString();
            // One row per comma part, trimmed of spaces: "12 Main St, Town" gives "12 Main St" and
            // "Town".
            var addressLines = shipaddress.Split(',');
            foreach (var addressLine in addressLines)
                DrawString(addressLine.Trim(' '), InvoiceFont2, 80);
            DrawString(objdata["ShipTel"].ToString() == "" ? objdata["customer"]["Tp"].ToString() : objdata["ShipTel"].ToString(), InvoiceFont2, 80);
            CurrentY += 5;
            DrawLine();
        }

        private static void SetInvoiceData()
        {
            // The summary block is drawn only when the payment object exists; the barcodes and
            // remarks always follow.
            JToken pay = objdata["invoice_order_pay"];
            if (pay!=null)
            {

                // Two columns share one row: this header is centred in the left half without
                // advancing, and "NET TOTAL" is centred in the right half via leftm =
                // InvoiceWidth/2. A non-empty RefInv prefixes "EXCHANGE ".
                DrawString((objdata["RefInv"].ToString() != "" ? "EXCHANGE " : "") + "INVOICE NO", InvoiceFont, false, TextAlign.CENTER, false, 0, 0, InvoiceWidth / 2);
                // The divider's height is one InvoiceFont row plus one InvoiceFontHigh row, so it
                // spans both the header row and the value row.
                DrawLineVertical(InvoiceWidth / 2, CurrentY, ((int)graphic.MeasureString("A", InvoiceFont).Height + (int)graphic.MeasureString("A", InvoiceFontHigh).Height));
                DrawString("NET TOTAL", InvoiceFont, true, TextAlign.CENTER, false, 0, InvoiceWidth / 2, 0);
                DrawString(objdata["InvNo"].ToString(), InvoiceFontHigh, false, TextAlign.CENTER, false, 0, 0, InvoiceWidth / 2);
                // A numeric NetTotal of 1250.5 shows as "LKR 1250.50".
                DrawString("LKR " + string.Format("{0:0.00}", pay["NetTotal"]), InvoiceFontHigh, true, TextAlign.CENTER, false, 0, InvoiceWidth / 2, 0);
                DrawLine();
                CurrentY += 3;
                DrawString(objdata["Type"].ToString(), InvoiceFont, TextAlign.CENTER);
                CurrentY += 2;
                DrawLine();

                DrawString("TRACKING NO", InvoiceFont, TextAlign.CENTER);
                DrawString("465658989", InvTitleFont, TextAlign.CENTER);
                DrawLine();
            }
            qrbarcode();
            // lineheight false leaves CurrentY unchanged; the footer is placed from the page
            // bottom, so it does not depend on where this label ends.
            DrawString("Remarks  : ", InvoiceFont2, false, 10);
        }

        private static void qrbarcode()
        {
            //QR for document number
            ZXing.BarcodeWriter writer = new ZXing.BarcodeWriter();
            // A 75x75 QR of InvNo at error-correction level H, drawn 85 pixels in from the right
            // margin and 5 below CurrentY.
            EncodingOptions qrop = new EncodingOptions
            {
                Width = 75,
                Height = 75,
                Margin = 0,
                PureBarcode = false
            };
            qrop.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H);
            writer.Renderer = new BitmapRenderer();
            writer.Options = qrop;
            writer.Format = BarcodeFormat.QR_CODE;
            System.Drawing.Bitmap bitmap = writer.Write(objdata["InvNo"].ToString());
            graphic.DrawImage(bitmap, rightMargin - 85, CurrentY+5, 75, 75);
            bitmap.Dispose();

            // The vertical rule 100 pixels left of the right margin separates the linear barcode
            // from the QR code.
            DrawLineVertical(rightMargin - 100, CurrentY, 85);

            //Barcode for document number
            writer = new ZXing.BarcodeWriter();
            // The same InvNo as Code 128, rendered InvoiceWidth-100 wide; PureBarcode leaves out
            // the human-readable text under the bars.
            EncodingOptions op = new EncodingOptions
            {
                Width = InvoiceWidth-100,
                Height = 75,
                Margin = 0,
                PureBarcode = true
            };
            writer.Options = op;
            writer.Format = BarcodeFormat.CODE_128;
            bitmap = writer.Write(objdata["InvNo"].ToString());
            
            // CurrentY moves 10 + 72 = 82 in total, which clears the QR code's 5 + 75 = 80 pixel
            // band.
            CurrentY += 10;
            graphic.DrawImage(bitmap, CurrentX, CurrentY, InvoiceWidth-100, 65);
            bitmap.Dispose();
            CurrentY += 72;
            DrawLine();
        }

        private static void SetInvoiceFooter()
        {
            // Built upward from the bottom: the courier note sits lowest, then a rule, then the
            // order note, then a rule above it.
            DrawInBox("NOTE TO COURIER : "+Program.INI.Read("NOTE","notice"), StringAlignment.Center, true);
            DrawLine(true);
            DrawInBox(Program.INI.Read("NOTE", "order"), StringAlignment.Center, true);
            DrawLine(true);
        }

        private static void DrawString(string text, Font font) { DrawString(text, font, true, TextAlign.LEFT, false, 0,0,0); }
        private static void DrawString(string text, Font font, int leftadd = 0) { DrawString(text, font, true, TextAlign.LEFT, false, leftadd, 0, 0); }
        private static void DrawString(string text, Font font, bool lineheight, int leftadd) { DrawString(text, font, lineheight, TextAlign.LEFT, false, leftadd, 0, 0); }
        private static void DrawString(string text, Font font, bool lineheight, bool ismoney, int leftadd) { DrawString(text, font, lineheight, TextAlign.LEFT, ismoney, leftadd, 0, 0); }
        private static void DrawString(string text, Font font, bool lineheight) { DrawString(text, font, lineheight, TextAlign.LEFT, false, 0, 0, 0); }
        private static void DrawString(string text, Font font, TextAlign align) { DrawString(text, font, true, align, false, 0, 0, 0); }
        private static void DrawString(string text, Font font, TextAlign align, bool ismoney = false) { DrawString(text, font, true, align, ismoney, 0, 0, 0); }
        private static void DrawString(string text, Font font, TextAlign align, bool ismoney = false, int newwidth = 0) { DrawString(text, font, true, align, ismoney, 0, 0, newwidth); }
        private static void DrawString(string text, Font font, TextAlign align, int leftm, int newwidth = 0) { DrawString(text, font, true, align, false, 0, leftm, newwidth); }
        /// <summary>
        /// LEFT draws leftadd past leftMargin. CENTER centres within the band from leftm up to
        /// newwidth, or up to InvoiceWidth when newwidth is 0, offset from CurrentX. RIGHT ends
        /// leftadd before rightMargin, and with ismoney the text must parse as a double. lineheight
        /// advances CurrentY by the measured height of the original text.
        /// </summary>
        private static void DrawString(string text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false, int leftadd = 0, int leftm = 0, int newwidth = 0)
        {
            switch (align)
            {
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, BlackBrush, leftMargin + leftadd, CurrentY);
                    break;
                case TextAlign.CENTER:
                    graphic.DrawString(text, font, BlueBrush,
                        CurrentX + ((newwidth == 0 ? InvoiceWidth : newwidth) - leftm - (int)graphic.MeasureString(text, font).Width)/2+leftm+leftadd,
                        CurrentY);
                    break;
                case TextAlign.RIGHT:
                    graphic.DrawString(ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font, BlackBrush,
                        rightMargin - leftadd - (int)graphic.MeasureString(ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font).Width,
                        CurrentY);
                    break;
            }

            if (lineheight)
                CurrentY += (int)graphic.MeasureString(text, font).Height;
        }

        /// <summary>
        /// Each rule adds 2 pixels of padding on both sides, 4 in all, and runs from CurrentX to
        /// rightMargin. frombottom moves CurrentBottomY upward instead of CurrentY downward.
        /// </summary>
        private static void DrawLine(bool frombottom = false)
        {
            if (!frombottom)
            {
                CurrentY += 2;
                graphic.DrawLine(BlackPen, CurrentX, CurrentY, rightMargin, CurrentY);
                CurrentY += 2;
            }
            else
            {
                CurrentBottomY -= 2;
                graphic.DrawLine(BlackPen, CurrentX, CurrentBottomY, rightMargin, CurrentBottomY);
                CurrentBottomY -= 2;
            }
        }
        private static void DrawLineVertical(int x, int y, int h) { graphic.DrawLine(BlackPen,x,y,x,y+h);}

        /// <summary>
        /// Height is estimated as (textWidth/InvoiceWidth + 1) rows with no rounding; for example,
        /// width 600 on 400 with row height 14 gives 2.5*14 = 35. Text wraps inside the rectangle
        /// and is centred both ways. frombottom places the box's bottom edge on CurrentBottomY,
        /// then lifts that edge by the truncated height.
        /// </summary>
        private static void DrawInBox(string text, StringAlignment align, bool frombottom = false)
        {
            SizeF textSize = graphic.MeasureString(text, InvoiceFont);
            RectangleF rect = new RectangleF(CurrentX, !frombottom ? CurrentY : (CurrentBottomY - (((textSize.Width / InvoiceWidth)+1)* textSize.Height)),
                InvoiceWidth, ((textSize.Width / InvoiceWidth)+1) * textSize.Height);
            sf.LineAlignment = align;
            sf.Alignment = align;

            graphic.DrawString(text,InvoiceFont,Brushes.Black,rect,sf);
            if (!frombottom)
                CurrentY += (int)rect.Height;
            else
                CurrentBottomY -= (int)rect.Height;
        }
    }
}
