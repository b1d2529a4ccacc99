/*
 * Prints barcode sticker labels for one stock item held in the static objdata JSON, laying several
 * cards side by side on each page and printing pages until count is reached. PrintPOSInvoice
 * attaches print_PrintPage to a shared PrintDocument and then previews or prints it. Each page
 * event recomputes margins from INI settings and calls DrawBill, which steps CurrentX across
 * countinline columns and calls PackMid for each card. PackMid draws text and a Code 128 barcode
 * through helpers that all move the shared static cursors (CurrentX, CurrentY, CurrentBottomY), so
 * objdata and count must be set before printing, and overlapping jobs would share that state.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using System.Net.Sockets;
using ZXing;
using ZXing.Common;

namespace WebPrinter
{
    public static class GRNBarcodeGeneration2x1
    {
        /// <summary>
        /// One document and one preview dialog are reused for every job; the page handler is
        /// attached only while PrintPOSInvoice runs.
        /// </summary>
        static PrintDocument printdoc = new PrintDocument();
        static PrintPreviewDialog printd = new PrintPreviewDialog();
        public static string BillNo;
        /// <summary>
        /// PackMid reads stock_master (Name, ItemCode, ManufactureDate, Expire) and the top-level
        /// ManufactureDate, ExpirDate, Retail and ItemCode from this object.
        /// </summary>
        public static JObject objdata;
        /// <summary>
        /// Number of pages per job. The check runs after a page is drawn, so a count of 0 or less
        /// still yields one page.
        /// </summary>
        public static int count = 0;
        /// <summary>
        /// CurrentY moves down as top-down helpers draw; CurrentBottomY moves up for the
        /// bottom-anchored helpers.
        /// </summary>
        private static int CurrentY, CurrentX, CurrentBottomY;
        private static int leftMargin, rightMargin, topMargin, bottomMargin, InvoiceWidth, InvoiceHeight;
        private static int ccount = 0;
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
        static Graphics graphic;
        static float[] dash = { 5, 2, 5, 4 };
        /// <summary>
        /// Pages drawn so far in the current job; compared with count in DrawBill.
        /// </summary>
        static int i = 0;
        static StringFormat sf = new StringFormat();

        /// <summary>
        /// Extra horizontal offset added by most helpers; nothing in this class assigns it, so it
        /// remains 0.
        /// </summary>
        static int leftaddmar = 0;
        /// <summary>
        /// Read once when the type initialises; a non-numeric value makes Convert.ToInt16 throw,
        /// which surfaces as a type-initialisation failure on first use of the class.
        /// </summary>
        public static int cardleft = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "left")), cardright = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "right")), cardtop = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "top")), cardbottom = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "bottom"));
        /// <summary>
        /// Cards per row and divisor for the column width. With 0 the column loop in DrawBill never
        /// runs, so pages come out blank.
        /// </summary>
        public static int countinline = Convert.ToInt16(Program.INI.Read("BARCODE", "count"));
        public static int barcodeheight = Convert.ToInt16(Program.INI.Read("BARCODE", "height"));
        /// <summary>
        /// p = 1 opens the preview, p = 2 prints directly, and any other value sets everything up
        /// but prints nothing.
        /// </summary>
        public static void PrintPOSInvoice(byte p)
        {
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage); //a print that threw may have left it attached
            printdoc.PrintPage += new PrintPageEventHandler(print_PrintPage);
            printd.PrintPreviewControl.AutoZoom = false;
            printd.WindowState = FormWindowState.Maximized;
            printd.PrintPreviewControl.Zoom = 1;
            printd.Document = printdoc;
            printdoc.PrinterSettings.PrinterName = Program.printersticker;
            // Restart page counting so a job never continues from an earlier one.
            i = 0;
            if (p == 1)
                printd.ShowDialog();
            else if (p == 2)
                printdoc.Print();

            // Detach after the job so the next call adds exactly one subscription.
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage);
        }
        public static void print_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Margins are read from the INI on every page, so edits apply without restarting.
            leftMargin = (int)e.PageSettings.PrintableArea.Left + Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "left"));
            rightMargin = (int)e.PageSettings.PrintableArea.Right - Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "right"));
            topMargin = (int)e.PageSettings.PrintableArea.Top + Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "top"));
            bottomMargin = (int)e.PageSettings.PrintableArea.Bottom - Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "bottom"));
            // Usable width minus the PRINMARGINPACKING offsets; it is split into columns. Example:
            // printable width 400, printleft 10, printright 10 gives 380; with countinline 2 each
            // column is 190.
            InvoiceWidth = (int)e.PageSettings.PrintableArea.Width -(Convert.ToInt16(Program.INI.Read("PRINMARGINPACKING", "printleft")) + Convert.ToInt16(Program.INI.Read("PRINMARGINPACKING", "printright")));
            InvoiceHeight = (int)e.PageSettings.PrintableArea.Height;
            // Bottom-anchored helpers start from the full page height.
            CurrentBottomY = InvoiceHeight;

            DrawBill(e.Graphics, e);
        }
        private static void DrawBill(Graphics g, PrintPageEventArgs e)
        {
            graphic = g;
            // Every page draws a single row of cards, starting at the top margin plus the card's
            // top margin.
            CurrentY = topMargin + cardtop;
            CurrentX = leftMargin;

            // PackMid restores CurrentX and CurrentY after each card, so stepping by the column
            // width places cards at, e.g., x 5 and 195 for leftMargin 5 and the 380/2 example.
            for(int j = 0; j < countinline; j++)
            {
                PackMid();
                CurrentX = CurrentX + (InvoiceWidth / countinline);
            }

            // With count 2, the first page sets i to 1 (2 <= 1 fails, so more pages) and the
            // second sets i to 2, ending the job and resetting i so a print after a preview starts
            // over.
            i++;
            if (count <= i)
            {
                e.HasMorePages = false;
                i = 0;
            }
            else
                e.HasMorePages = true;
        }

        private static void PackMid()
        {
            // Indent into the card; undone before returning.
            CurrentX = CurrentX + cardleft;
            // CENTER places text at CurrentX + (width − textWidth) / 2. Example: width 190 and
            // text width 100 start it 45 units in.
            DrawString("IMPORT AND DESTRIBUTE BY", InvoiceFont4bold, true, TextAlign.CENTER, false, 0, 0, InvoiceWidth / countinline + (cardleft - cardright));
            DrawString(Program.INI.Read("COMPANY", "name"), InvoiceFont2, true, TextAlign.CENTER, false, 0, 0, InvoiceWidth / countinline + (cardleft - cardright));
            // A missing stock_master or key gives a null token, and the following calls then throw
            // NullReferenceException.
            JToken stock = objdata["stock_master"];
            // Name is drawn in a fixed 25-high box, wrapping and centred vertically; CurrentY
            // advances 25.
            DrawInBox(stock["Name"].ToString(), StringAlignment.Center, InvoiceFont4bold, false, 0, 0, InvoiceWidth / countinline - (cardleft + cardright), 25);
            // The barcode is 60 units narrower than the card and does not advance CurrentY, so the
            // date lines print at its top, right-aligned in the strip beside it.
            barcode(stock["ItemCode"].ToString(), (InvoiceWidth / countinline) - (cardleft + cardright) - 60, barcodeheight, 0, false);
            CurrentY = CurrentY + 2;
            // Only the flag "YES" prints a date, parsed with the current culture and shown as
            // year, upper-cased short month and day; otherwise "-" is printed.
            DrawString((stock["ManufactureDate"].ToString() == "YES") ? "M.F.D " + DateTime.Parse(objdata["ManufactureDate"].ToString()).ToString("yyyy MMM dd").ToUpper() : "-", InvoiceFont4bold, true, TextAlign.RIGHT, false, 0, 0, InvoiceWidth / countinline - (cardleft + cardright));
            DrawString((stock["Expire"].ToString() == "YES") ? "E.X.D " + DateTime.Parse(objdata["ExpirDate"].ToString()).ToString("yyyy MMM dd").ToUpper() : "-", InvoiceFont4bold, true, TextAlign.RIGHT, false, 0, 0, InvoiceWidth / countinline - (cardleft + cardright));
            DrawString(objdata["Retail"].ToString(), InvoiceFont4bold, false, TextAlign.RIGHT, true, 0, 0, InvoiceWidth/countinline - (cardleft + cardright));
            // Centred over a span 50 narrower than the card, leaving room for the price on the
            // right.
            DrawString(objdata["ItemCode"].ToString(), InvoiceFont4bold, false, TextAlign.CENTER, false, 0, 0, (InvoiceWidth / countinline) - (cardleft + cardright) - 50);
            // Restore the cursors so DrawBill's column step lands on the next card's start.
            CurrentY = topMargin + cardtop;
            CurrentX = CurrentX - cardleft;
        }

        /// <summary>
        /// Draws a 40×40 QR code with high error correction near the right margin, then a 150×25
        /// Code 128 strip 10 units lower at the cursor.
        /// </summary>
        private static void qrbarcode(string txtcode)
        {
            var barcodeWriter = new BarcodeWriter();
            EncodingOptions encodingOptions = new EncodingOptions() { Width = 40, Height = 40, Margin = 0, PureBarcode = false };
            encodingOptions.Hints.Add(ZXing.EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.H);
            barcodeWriter.Renderer = new ZXing.Rendering.BitmapRenderer();
            barcodeWriter.Options = encodingOptions;
            barcodeWriter.Format = BarcodeFormat.QR_CODE;
            Bitmap barcodeImage = barcodeWriter.Write(txtcode);
            graphic.DrawImage(barcodeImage, rightMargin - 50, CurrentY + 5, 40, 40);
            barcodeWriter = new BarcodeWriter();
            encodingOptions = new EncodingOptions() { Width = 150, Height = 25, Margin = 0, PureBarcode = true };
            barcodeWriter.Options = encodingOptions;
            barcodeWriter.Format = BarcodeFormat.CODE_128;
            barcodeImage = barcodeWriter.Write(txtcode);
            CurrentY = CurrentY + 10;
            graphic.DrawImage(barcodeImage, CurrentX + leftaddmar, CurrentY, 150, 25);
        }

        /// <summary>
        /// Renders Code 128 at exactly w×h with no quiet zone and no human-readable text; cx 0
        /// means use CurrentX, and lineheight moves CurrentY down by h.
        /// </summary>
        private static void barcode(string txtcode, int w, int h, int cx = 0, bool lineheight = true)
        {
            var barcodeWriter = new BarcodeWriter();
            EncodingOptions encodingOptions = new EncodingOptions() { Width = w, Height = h, Margin = 0, PureBarcode = true };
            barcodeWriter.Options = encodingOptions;
            barcodeWriter.Format = BarcodeFormat.CODE_128;
            Bitmap barcodeImage = barcodeWriter.Write(txtcode);
            graphic.DrawImage(barcodeImage, cx == 0 ? CurrentX : cx, CurrentY, w, h);
            barcodeImage.Dispose();
            if (lineheight == true)
                CurrentY = CurrentY + h;
        }

        /// <summary>
        /// Draws two rules upward from the bottom cursor, 4 units apart.
        /// </summary>
        private static void SetInvoiceFooter()
        {
            DrawLine(true);
            DrawLine(true);
        }

        private static void DrawString(string text, Font font)
        {
            DrawString(text, font, true, TextAlign.LEFT, false, 0, 0, 0);
        }

        private static void DrawString(string text, Font font, int leftadd = 0)
        {
            DrawString(text, font, true, TextAlign.LEFT, false, leftadd, 0, 0);
        }

        private static void DrawString(string text, Font font, bool lineheight, int leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, false, leftadd, 0, 0);
        }

        private static void DrawString(string text, Font font, bool lineheight, bool ismoney, int leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, ismoney, leftadd, 0, 0);
        }

        private static void DrawString(string text, Font font, bool lineheight)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, false, 0, 0, 0);
        }

        private static void DrawString(string text, Font font, TextAlign align)
        {
            DrawString(text, font, true, align, false, 0, 0, 0);
        }

        private static void DrawString(string text, Font font, TextAlign align, bool ismoney = false)
        {
            DrawString(text, font, true, align, ismoney, 0, 0, 0);
        }

        private static void DrawString(string text, Font font, TextAlign align, bool ismoney = false, int newwidth = 0)
        {
            DrawString(text, font, true, align, ismoney, 0, 0, newwidth);
        }

        private static void DrawString(string text, Font font, TextAlign align, int leftm, int newwidth = 0)
        {
            DrawString(text, font, true, align, false, 0, leftm, newwidth);
        }

        /// <summary>
        /// LEFT draws at the cursor; RIGHT ends the text at CurrentX + width − leftadd; newwidth 0
        /// means InvoiceWidth − leftaddmar. The advance uses the height of the raw text.
        /// </summary>
        private static void DrawString(string text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false, int leftadd = 0, int leftm = 0, int newwidth = 0)
        {
            switch (align)
            {
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, BlackBrush, CurrentX, CurrentY);
                    break;
                case TextAlign.CENTER:
                    graphic.DrawString(text, font, BlueBrush, CurrentX + leftaddmar + (((newwidth == 0 ? InvoiceWidth - leftaddmar : newwidth) - leftm - (int)graphic.MeasureString(text, font).Width) / 2) + leftm + leftadd, CurrentY);
                    break;
                case TextAlign.RIGHT:
                    graphic.DrawString(ismoney ? "Rs. " + string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font, BlackBrush, CurrentX + (newwidth == 0 ? InvoiceWidth - leftaddmar : newwidth) - leftadd - (int)graphic.MeasureString(ismoney ? "Rs. " + string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font).Width, CurrentY);
                    break;
            }

            if (lineheight == true)
                CurrentY = CurrentY + (int)graphic.MeasureString(text, font).Height;
        }

        /// <summary>
        /// The cursor moves up before drawing, so each call sits above the previous one. LEFT and
        /// RIGHT use the page margins rather than CurrentX.
        /// </summary>
        private static void DrawStringFromBottom(string text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false, int leftadd = 0, int leftm = 0, int newwidth = 0)
        {
            if (lineheight == true)
                CurrentBottomY = CurrentBottomY - (int)graphic.MeasureString(text, font).Height;

            switch (align)
            {
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, BlackBrush, leftMargin + leftadd + leftaddmar, CurrentBottomY);
                    break;
                case TextAlign.CENTER:
                    graphic.DrawString(text, font, BlueBrush, CurrentX + leftaddmar + (((newwidth == 0 ? InvoiceWidth - leftaddmar : newwidth) - leftm - (int)graphic.MeasureString(text, font).Width) / 2) + leftm + leftadd, CurrentBottomY);
                    break;
                case TextAlign.RIGHT:
                    graphic.DrawString(ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font, BlackBrush, rightMargin - leftadd - (int)graphic.MeasureString(ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font).Width, CurrentBottomY);
                    break;
            }
        }

        /// <summary>
        /// Adds 2 units above and below the rule, 4 in all; the rule always runs to rightMargin.
        /// </summary>
        private static void DrawLine(bool frombottom = false)
        {
            if (frombottom == false)
            {
                CurrentY = CurrentY + 2;
                graphic.DrawLine(BlackPen, CurrentX + leftaddmar, CurrentY, rightMargin, CurrentY);
                CurrentY = CurrentY + 2;
            }
            else
            {
                CurrentBottomY = CurrentBottomY - 2;
                graphic.DrawLine(BlackPen, CurrentX + leftaddmar, CurrentBottomY, rightMargin, CurrentBottomY);
                CurrentBottomY = CurrentBottomY - 2;
            }
        }
        private static void DrawLineVertical(int x, int y, int h)
        {
            graphic.DrawLine(BlackPen, x, y, x, y + h);
        }
        /// <summary>
        /// Without newheight, the box height guesses the line count as textWidth / boxWidth + 1.
        /// Example: text width 300, box 150, line height 10 gives (2 + 1) × 10 = 30.
        /// </summary>
        private static void DrawInBox(string text, StringAlignment align, Font font, bool frombottom = false, int leftadd = 0, float hightadd = 0, int newwidth = 0, int newheight = 0)
        {
            SizeF textSize = graphic.MeasureString(text, font);

            RectangleF rect = new RectangleF(CurrentX + leftaddmar + leftadd,
                        frombottom == false ? CurrentY : (float)Math.Ceiling(CurrentBottomY - ((textSize.Width / (InvoiceWidth - (leftaddmar + leftadd)) + 1) * textSize.Height)),
                        newwidth > 0 ? newwidth : (InvoiceWidth - (leftaddmar + leftadd)), (newheight > 0 ? newheight : (float)Math.Ceiling((textSize.Width / ((newwidth > 0 ? newwidth : InvoiceWidth) - (leftaddmar + leftadd)) + 1) * textSize.Height) + hightadd));

            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = align;
            graphic.DrawString(text, font, Brushes.Black, rect, sf);
            graphic.DrawRectangle(Pens.Transparent, Rectangle.Round(rect));
            // The cursor moves by the box height, not the text height, so a fixed newheight sets
            // the spacing.
            if (frombottom == false)
                CurrentY = CurrentY + (int)rect.Height;
            else
                CurrentBottomY = CurrentBottomY - (int)rect.Height;
        }
    }
}
