/*
 * Prints packing labels from the JSON record in objdata, three cards side by side on each page,
 * either through a maximized preview dialog or directly to the sticker printer. PrintPOSInvoice
 * attaches print_PrintPage to the shared PrintDocument. That handler works out margins and widths
 * from the printable area and INI values, then calls DrawBill, which draws three cards with
 * PackMid and decides from count and the page counter i whether another page follows. All drawing
 * helpers share the static graphic and the CurrentX/CurrentY cursor, advancing CurrentY as each
 * element is drawn. objdata, count and Program.printersticker must therefore be set before
 * PrintPOSInvoice is called.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using GenCode128;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;
using ZXing.QrCode.Internal;
using Newtonsoft.Json.Linq;


namespace WebPrinter
{
    public static class PackingGeneration3in1
    {
        /// <summary>
        /// One PrintDocument and one preview dialog serve every call; only the PrintPage handler is
        /// attached and detached per call.
        /// </summary>
        static PrintDocument printdoc = new PrintDocument();
        static PrintPreviewDialog printd = new PrintPreviewDialog();
        public static string BillNo;
        /// <summary>
        /// Number of pages to print. The check runs after drawing, so a count of 0 or 1 still
        /// prints one page.
        /// </summary>
        public static int count = 0;
        static int ccount = 0;
        /// <summary>
        /// PackMid reads stock_master.Name, stock_master.ItemCode, ManufactureDate, ExpirDate, Lot
        /// and Retail from this object, so each of these must be present.
        /// </summary>
        public static JObject objdata;
        
        static Font ComHeadfont = new Font("Calibri", 20, FontStyle.Bold);
        static Font InvTitleFont = new Font("Calibri", 14, FontStyle.Bold);
        static Font InvTitleFont2 = new Font("Calibri", 12, FontStyle.Bold);
        static Font InvSubTitleFont = new Font("Calibri", 12, FontStyle.Regular);
        static Font InvSubTitleFont2 = new Font("Calibri", 12, FontStyle.Bold);
        static SolidBrush BlueBrush = new SolidBrush(Color.Black);
        static SolidBrush BlackBrush = new SolidBrush(Color.Black);
        static Pen BlackPen = new Pen(Color.Black);
        static Font InvoiceHeadFont = new Font("Calibri", 9, FontStyle.Bold);
        static Font InvoiceFont = new Font("Calibri", 9, FontStyle.Bold);
        static Font InvoiceFontr = new Font("Calibri", 9, FontStyle.Regular);
        static Font InvoiceFont2 = new Font("Calibri", 10, FontStyle.Bold);
        static Font InvoiceFont3 = new Font("Calibri", 8, FontStyle.Regular);
        static Font InvoiceFont3bold = new Font("Calibri", 8, FontStyle.Bold);
        static Font InvoiceFont4 = new Font("Calibri", 6, FontStyle.Regular);
        static Font InvoiceFont4bold = new Font("Calibri", 6, FontStyle.Bold);
        static Font InvoiceFont5 = new Font("Calibri", 4, FontStyle.Regular);
        static Font InvoiceFontHigh = new Font("Calibri", 15, FontStyle.Bold);
        static Font UnivofooterFont = new Font("Calibri", 8, FontStyle.Bold);
        static float[] dash = { 5, 2, 5, 4 };

        /// <summary>
        /// Page bounds are recomputed from the page settings on every PrintPage event.
        /// </summary>
        static int leftMargin;
        static int rightMargin;
        static int topMargin;
        static int bottomMargin;
        static int InvoiceWidth;
        static int InvoiceHeight;

        /// <summary>
        /// CurrentX/CurrentY is the top-down cursor. CurrentBottomY is a second cursor that moves
        /// upward and is used only by the from-bottom helpers.
        /// </summary>
        static int CurrentY;
        static int CurrentX;
        static int CurrentBottomY;

        /// <summary>
        /// Counts the pages drawn in the current job. It is reset when a job starts and when the
        /// last page is reached.
        /// </summary>
        static int i = 0;
        static Graphics graphic;
        /// <summary>
        /// A single StringFormat is shared, and each DrawInBox call overwrites its alignment.
        /// </summary>
        static StringFormat sf = new StringFormat();

        /// <summary>
        /// Stays 0 in the code shown; the helpers add it to their x positions.
        /// </summary>
        static int leftaddmar = 0;
        //margin
        public static int cardleft = Convert.ToInt16(Program.INI.Read("PACKINGCARDMARGIN", "left"));
        /// <summary>
        /// Per-card insets are read once, when the type is first used. If a value is not a number,
        /// Convert.ToInt16 throws and the type initializer fails.
        /// </summary>
        public static int cardright = Convert.ToInt16(Program.INI.Read("PACKINGCARDMARGIN", "right"));
        public static int cardtop = Convert.ToInt16(Program.INI.Read("PACKINGCARDMARGIN", "top"));
        public static int cardbottom = Convert.ToInt16(Program.INI.Read("PACKINGCARDMARGIN", "bottom"));
        /// <summary>
        /// The height of the label barcode, used both for the generated bitmap and for the drawn
        /// size.
        /// </summary>
        public static int barcodeheight = Convert.ToInt16(Program.INI.Read("PACKINGBARCODE", "height"));
        //end
        public static void PrintPOSInvoice(byte p)
        {
            // Removing before adding guarantees a single subscription, so a page is never drawn
            // twice per event.
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage); //a print that threw may have left it attached
            printdoc.PrintPage += new PrintPageEventHandler(print_PrintPage);

            printd.PrintPreviewControl.AutoZoom = false;
            printd.WindowState = FormWindowState.Maximized;
            printd.PrintPreviewControl.Zoom = 1.0; //Percentage change here

            printd.Document = printdoc;
            // The job goes to the printer named in Program.printersticker.
            printdoc.PrinterSettings.PrinterName = Program.printersticker;
            // Restarting the page counter makes each job begin at its first page.
            i = 0;
            // A p of 1 previews (the dialog renders pages by raising PrintPage), and 2 prints
            // directly. Any other value only attaches and detaches the handler.
            if (p == 1)
                printd.ShowDialog();
            else if (p == 2)
                printdoc.Print();
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage);
        }

        public static void print_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Each margin is the printable-area edge moved inward by the PACKINGPAGEMARGIN value,
            // read again for every page.
            leftMargin = (int)e.PageSettings.PrintableArea.Left + Convert.ToInt16(Program.INI.Read("PACKINGPAGEMARGIN", "left"));
            rightMargin = (int)e.PageSettings.PrintableArea.Right - Convert.ToInt16(Program.INI.Read("PACKINGPAGEMARGIN", "right"));
            topMargin = (int)e.PageSettings.PrintableArea.Top + Convert.ToInt16(Program.INI.Read("PACKINGPAGEMARGIN", "top"));
            bottomMargin = (int)e.PageSettings.PrintableArea.Bottom - Convert.ToInt16(Program.INI.Read("PACKINGPAGEMARGIN", "bottom"));
            // Each card gets a third of this width. For example, a printable width of 400 with
            // print margins of 10 and 10 gives 380, so each card is 126 wide.
            InvoiceWidth = (int)e.PageSettings.PrintableArea.Width - (Convert.ToInt16(Program.INI.Read("PRINMARGINPACKING", "printleft")) + Convert.ToInt16(Program.INI.Read("PRINMARGINPACKING", "printright")));
            InvoiceHeight = (int)e.PageSettings.PrintableArea.Height;
            // The bottom cursor starts at the full printable height, not at bottomMargin.
            CurrentBottomY = InvoiceHeight;

            DrawBill(e.Graphics, e);
        }

        private static void DrawBill(Graphics g, PrintPageEventArgs e)
        {
            graphic = g;
            CurrentY = topMargin + cardtop;
            CurrentX = leftMargin;
            // PackMid restores CurrentX and CurrentY, so stepping by InvoiceWidth/3 lines the
            // cards up. With a width of 380 they start at leftMargin, +126 and +252.
            for (int j = 0; j < 3; j++) { PackMid(); CurrentX += (InvoiceWidth / 3); }
            i++;
            // With a count of 3, pages 1 and 2 request more pages. Page 3 resets i so that
            // printing from the preview starts over. Every page draws the same objdata.
            if (count <= i)
            {
                e.HasMorePages = false;
                i = 0;
            }
            else
            {
                e.HasMorePages = true;
            }
        }
      
        private static void PackMid()
        {
            // Content is inset by cardleft. The usable card width is InvoiceWidth/3 minus cardleft
            // and cardright, for example 126 - 10 = 116.
            CurrentX += cardleft;
            JToken stock = objdata["stock_master"];
            // The name box has a fixed height of 25, with text centred both ways.
            DrawInBox(stock["Name"].ToString(), StringAlignment.Center, InvoiceFont4bold, false, 0, 0, InvoiceWidth / 3 - (cardleft + cardright), 25);
            // Each label pair forms two half-width columns. The first call keeps CurrentY, and the
            // second call shifts right by half the card width (leftadd) and then advances the
            // line.
            DrawString("MF DATE", InvoiceFont4, false, TextAlign.CENTER, false, 0, 0, (InvoiceWidth / 3 - (cardright + cardleft))/2);
            DrawString("EXP DATE", InvoiceFont4, true, TextAlign.CENTER, false, (InvoiceWidth / 3 - (cardright + cardleft)) / 2, 0, (InvoiceWidth / 3 - (cardright + cardleft)) / 2);
            DrawString(objdata["ManufactureDate"].ToString(), InvoiceFont4bold, false, TextAlign.CENTER, false, 0, 0, (InvoiceWidth / 3 - (cardleft + cardright)) / 2);
            // The expiry date is parsed with DateTime.Parse and reprinted as yyyy-MM-dd, which
            // throws if the value cannot be parsed. The manufacture date is printed as given.
            DrawString(DateTime.Parse(objdata["ExpirDate"].ToString()).ToString("yyyy-MM-dd"), InvoiceFont4bold, true, TextAlign.CENTER, false, (InvoiceWidth / 3 - (cardright + cardleft)) / 2, 0, (InvoiceWidth / 3 - (cardright + cardleft)) / 2);
            CurrentY += 2;
            // The barcode is 50 narrower than the card and does not advance CurrentY. The
            // right-aligned code/lot and price lines below are placed on the rows beside it, 2 and
            // then further below its top.
            barcode(stock["ItemCode"].ToString(), (InvoiceWidth/3 - (cardleft + cardright)) - 50, barcodeheight, 0, false);
            CurrentY += 2;
            // The lot is left-padded to four digits, so item A12 with lot 7 prints "A12 - 0007".
            DrawString(stock["ItemCode"].ToString() + " - " + objdata["Lot"].ToString().PadLeft(4, '0'), InvoiceFont4bold, true, TextAlign.RIGHT, false, 0, 0, InvoiceWidth / 3 - (cardleft + cardright));
            DrawString(objdata["Retail"].ToString(), InvoiceFont4bold, true, TextAlign.RIGHT, true, 0, 0, InvoiceWidth / 3 - (cardleft + cardright));
            
            // Returning the cursor to the card top lets the next card start on the same row.
            CurrentY = topMargin + cardtop;
            CurrentX -= cardleft;
        }
        /// <summary>
        /// Draws a 40x40 QR code with high error correction 50 left of rightMargin. It then moves
        /// down 10 and draws a 150x25 Code 128 of the same text at the cursor.
        /// </summary>
        private static void qrbarcode(string txtcode)
        {
            ZXing.BarcodeWriter barcode = new ZXing.BarcodeWriter();
            EncodingOptions options = new ZXing.Common.EncodingOptions { Width = 40, Height = 40, Margin = 0, PureBarcode = false };
            options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H);
            barcode.Renderer = new BitmapRenderer();
            barcode.Options = options;
            barcode.Format = BarcodeFormat.QR_CODE;
            Bitmap bitmap = barcode.Write(txtcode);
            graphic.DrawImage(bitmap, rightMargin - 50, CurrentY + 5, 40, 40);

            barcode = new BarcodeWriter();
            options = new ZXing.Common.EncodingOptions { Width = 150, Height = 25, Margin = 0, PureBarcode = true };
            barcode.Options = options;
            barcode.Format = BarcodeFormat.CODE_128;
            bitmap = barcode.Write(txtcode);
            CurrentY += 10;
            graphic.DrawImage(bitmap, CurrentX + leftaddmar, CurrentY, 150, 25);
        }

        /// <summary>
        /// A cx of 0 means "use CurrentX". The bitmap is disposed once it has been drawn onto the
        /// page.
        /// </summary>
        private static void barcode(string txtcode, int w,int h,int cx=0, bool lineheight=true)
        {
            BarcodeWriter barcode = new BarcodeWriter();
            EncodingOptions options = new ZXing.Common.EncodingOptions {Width = w, Height = h, Margin = 0, PureBarcode = true };
            barcode.Options = options;
            barcode.Format = BarcodeFormat.CODE_128;
            Bitmap bitmap = barcode.Write(txtcode);
            graphic.DrawImage(bitmap, cx == 0 ? CurrentX : cx, CurrentY, w, h);
            bitmap.Dispose();
            if (lineheight)
                CurrentY += h;

        }

        /// <summary>
        /// Draws two rules upward from the bottom cursor, each taking 4 units of height.
        /// </summary>
        private static void SetInvoiceFooter()
        {
            DrawLine(true);
            DrawLine(true);
        }

        /// <summary>
        /// Each of these overloads forwards to the full DrawString, filling in defaults.
        /// </summary>
        private static void DrawString(string text, Font font)
        {
            DrawString(text, font, true, TextAlign.LEFT);
        }
        private static void DrawString(string text, Font font,int leftadd=0)
        {
            DrawString(text, font, true, TextAlign.LEFT, false, leftadd);
        }
        private static void DrawString(string text, Font font, bool lineheight,int leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, false, leftadd);
        }
        private static void DrawString(string text, Font font, bool lineheight, bool ismoney,int leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, ismoney, leftadd);
        }
        private static void DrawString(string text, Font font, bool lineheight)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT);
        }
        private static void DrawString(string text, Font font, TextAlign align)
        {
            DrawString(text, font, true, align);
        }
        private static void DrawString(string text, Font font, TextAlign align, bool ismoney = false)
        {
            DrawString(text, font, true, align, ismoney);
        }
        private static void DrawString(string text, Font font, TextAlign align, bool ismoney = false,int newwidth=0)
        {
            DrawString(text, font, true, align, ismoney,0,0,newwidth);
        }
        private static void DrawString(string text, Font font,TextAlign align, int leftm,int newwidth=0)
        {
            DrawString(text, font, true, align, false, 0, leftm,newwidth);
        }
        /// <summary>
        /// CENTER uses x = CurrentX + leftaddmar + (width - leftm - textWidth)/2 + leftm + leftadd,
        /// where width is newwidth or InvoiceWidth - leftaddmar. For a 116 card, EXP DATE with
        /// leftadd 58, width 58 and textWidth 30 lands at CurrentX + 14 + 58. RIGHT ends the text
        /// at CurrentX + width + leftadd.
        /// </summary>
        private static void DrawString(string text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false, int leftadd = 0, int leftm = 0, int newwidth=0)
        {
            switch (align)
            {
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, BlackBrush, CurrentX + leftadd, CurrentY);
                    break;
                case TextAlign.CENTER:
                    graphic.DrawString(text, font, BlueBrush, CurrentX + leftaddmar + (((newwidth == 0 ? InvoiceWidth - leftaddmar : newwidth) - leftm - (int)graphic.MeasureString(text, font).Width) / 2) + leftm + leftadd, CurrentY);
                    break;
                case TextAlign.RIGHT:
                    graphic.DrawString((ismoney) ? ("Rs. " + string.Format("{0:0.00}", Convert.ToDouble(text))) : text, font, BlackBrush, CurrentX + (newwidth == 0 ? InvoiceWidth - leftaddmar : newwidth) + leftadd - (int)graphic.MeasureString(((ismoney) ? ("Rs. " + string.Format("{0:0.00}", Convert.ToDouble(text))) : text), font).Width, CurrentY);
                    break;
            }
            // The line advances by the height of the raw text, not of the "Rs." formatted string.
            if (lineheight)
                CurrentY += (int)graphic.MeasureString(text, font).Height;
        }

        /// <summary>
        /// Moves the bottom cursor up before drawing, so each call stacks above earlier bottom
        /// text. LEFT and RIGHT use the page margins rather than CurrentX, and money mode has no
        /// "Rs." prefix.
        /// </summary>
        private static void DrawStringFromBottom(string text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false, int leftadd = 0, int leftm = 0, int newwidth = 0)
        {
            if (lineheight)
                CurrentBottomY -= (int)graphic.MeasureString(text, font).Height;
            switch (align)
            {
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, BlackBrush, leftMargin + leftadd + leftaddmar, CurrentBottomY);
                    break;
                case TextAlign.CENTER:
                    graphic.DrawString(text, font, BlueBrush, CurrentX + leftaddmar + (((newwidth == 0 ? InvoiceWidth - leftaddmar : newwidth) - leftm - (int)graphic.MeasureString(text, font).Width) / 2) + leftm + leftadd, CurrentBottomY);
                    break;
                case TextAlign.RIGHT:
                    graphic.DrawString((ismoney) ? (string.Format("{0:0.00}", Convert.ToDouble(text))) : text, font, BlackBrush, rightMargin - leftadd - (int)graphic.MeasureString(((ismoney) ? (string.Format("{0:0.00}", Convert.ToDouble(text))) : text), font).Width, CurrentBottomY);
                    break;
            }
        }

        /// <summary>
        /// The rule runs from the cursor to rightMargin, with 2 units of space above and below it.
        /// </summary>
        private static void DrawLine(bool frombottom = false)
        {
            if (!frombottom)
            {
                CurrentY += 2;
                graphic.DrawLine(BlackPen, CurrentX + leftaddmar, CurrentY, rightMargin, CurrentY);
                CurrentY += 2;
            }
            else
            {
                CurrentBottomY -= 2;
                graphic.DrawLine(BlackPen, CurrentX + leftaddmar, CurrentBottomY, rightMargin, CurrentBottomY);
                CurrentBottomY -= 2;
            }
        }
        private static void DrawLineVertical(int x, int y, int h)
        {
            graphic.DrawLine(BlackPen, x, y, x, y + h);
            
        }

        /// <summary>
        /// Unless newheight is given, the box height is estimated as (textWidth / boxWidth + 1)
        /// line heights. For example, text 250 wide in a 116 box with a line height of 10 gives
        /// 31.55, rounded up to 32. PackMid passes 25, so its name box has that height whatever the
        /// name's length.
        /// </summary>
        private static void DrawInBox(string text, StringAlignment align, Font font, bool frombottom = false, int leftadd = 0,float hightadd = 0,int newwidth=0,int newheight=0)
        {
            SizeF textSize = graphic.MeasureString(text, font);
            var rect = new RectangleF(CurrentX + leftaddmar + leftadd, !frombottom ? CurrentY : (int)Math.Ceiling(CurrentBottomY - ((textSize.Width / (InvoiceWidth - (leftaddmar + leftadd)) + 1) * textSize.Height)), (newwidth > 0 ? newwidth : InvoiceWidth - (leftaddmar + leftadd)), newheight>0? (newheight): (float)Math.Ceiling((textSize.Width / ((newwidth>0?newwidth:InvoiceWidth) - (leftaddmar + leftadd)) + 1) * textSize.Height) + hightadd);
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = align;
            graphic.DrawString(text, font, Brushes.Black, rect, sf);
            graphic.DrawRectangle(Pens.Transparent, Rectangle.Round(rect));
            // The cursor moves by the box height truncated to an integer.
            if (!frombottom)
                CurrentY += (int)rect.Height;
            else
                CurrentBottomY -= (int)rect.Height;
        }
    }
}
