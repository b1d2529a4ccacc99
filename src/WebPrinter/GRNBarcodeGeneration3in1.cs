/*
 * Prints pages of identical barcode labels, three cards side by side per page, for the single item
 * held in objdata. A caller sets objdata and count, then calls PrintPOSInvoice, which previews or
 * prints. The PrintPage handler works out margins from the printable area and INI offsets, then
 * calls DrawBill, which draws the three cards and asks for another page until count pages are
 * done. The drawing helpers share static cursor state: CurrentX and CurrentY move down from the
 * top, CurrentBottomY moves up from the page bottom, and graphic holds the current page's
 * Graphics, so they only work inside a PrintPage call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using Newtonsoft.Json.Linq;
using WebPrinter;

namespace WebPrinter
{
    public static class GRNBarcodeGeneration3in1
    {
        private static PrintDocument printdoc = new PrintDocument();
        private static PrintPreviewDialog printd = new PrintPreviewDialog();
        public static string BillNo;
        /// <summary>
        /// Item data read by PackMid: a "stock_master" object with Name, ItemCode and AltItemCode,
        /// plus a top-level "Retail" value.
        /// </summary>
        public static JObject objdata;
        /// <summary>
        /// Number of pages to print, each page being one row of three identical cards; at least one
        /// page prints even when this is 0 or negative.
        /// </summary>
        public static int count = 0;
        private static int ccount = 0;
        private static Font ComHeadfont = new Font("Calibri", 20, FontStyle.Bold);
        private static Font InvTitleFont = new Font("Calibri", 14, FontStyle.Bold);
        private static Font InvTitleFont2 = new Font("Calibri", 12, FontStyle.Bold);
        private static Font InvSubTitleFont = new Font("Calibri", 12, FontStyle.Regular);
        private static Font InvSubTitleFont2 = new Font("Calibri", 12, FontStyle.Bold);
        private static SolidBrush BlueBrush = new SolidBrush(Color.Black);
        private static SolidBrush BlackBrush = new SolidBrush(Color.Black);
        private static Pen BlackPen = new Pen(Color.Black);
        private static Font InvoiceHeadFont = new Font("Calibri", 9, FontStyle.Bold);
        private static Font InvoiceFont = new Font("Calibri", 9, FontStyle.Bold);
        private static Font InvoiceFontr = new Font("Calibri", 9, FontStyle.Regular);
        private static Font InvoiceFont2 = new Font("Calibri", 10, FontStyle.Bold);
        private static Font InvoiceFont3 = new Font("Calibri", 8, FontStyle.Regular);
        private static Font InvoiceFont3bold = new Font("Calibri", 8, FontStyle.Bold);
        private static Font InvoiceFont4 = new Font("Calibri", 6, FontStyle.Regular);
        private static Font InvoiceFont4bold = new Font("Calibri", 6, FontStyle.Bold);
        private static Font InvoiceFont5 = new Font("Calibri", 4, FontStyle.Regular);
        private static Font InvoiceFontHigh = new Font("Calibri", 15, FontStyle.Bold);
        private static Font UnivofooterFont = new Font("Calibri", 8, FontStyle.Bold);
        private static float[] dash = new float[] { 5, 2, 5, 4 };

        private static int CurrentY;
        private static int CurrentX;
        private static int CurrentBottomY;
        private static int leftMargin;
        private static int rightMargin;
        private static int topMargin;
        private static int bottomMargin;
        private static int InvoiceWidth;
        private static int InvoiceHeight;
        /// <summary>
        /// Pages already printed in the current job; reset to 0 before each job and again when the
        /// last page finishes.
        /// </summary>
        private static int i = 0;
        private static Graphics graphic;

        private static StringFormat sf = new StringFormat();

        /// <summary>
        /// Nothing in this class assigns this, so it stays 0 and adds no offset in the helpers that
        /// use it.
        /// </summary>
        private static int leftaddmar = 0;

        /// <summary>
        /// Card margins are read once, when the class is first used; each must be a whole number
        /// within Int16 range, or type initialization throws.
        /// </summary>
        public static int cardleft = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "left"));
        public static int cardright = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "right"));
        public static int cardtop = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "top"));
        public static int cardbottom = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "bottom"));

        /// <summary>
        /// p chooses the mode: 1 opens the preview dialog, 2 prints straight to
        /// Program.printersticker, and any other value only sets up the document. i is reset so
        /// page counting starts fresh.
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
            i = 0;
            if (p == 1) printd.ShowDialog();
            else if (p == 2) printdoc.Print();
            // Detaching here keeps the next call from adding a second handler and drawing every
            // page twice.
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage);
        }

        /// <summary>
        /// Besides sizing the barcode, this value is used in PackMid to step CurrentY below the
        /// barcode and back.
        /// </summary>
        public static int barcodeheight = Convert.ToInt16(Program.INI.Read("BARCODE", "height"));

        public static void print_PrintPage(object sender, PrintPageEventArgs e)
        {
            // PrintableArea is in hundredths of an inch; the INI page margins shrink it on each
            // side.
            leftMargin = (int)e.PageSettings.PrintableArea.Left + Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "left"));
            rightMargin = (int)e.PageSettings.PrintableArea.Right - Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "right"));
            topMargin = (int)e.PageSettings.PrintableArea.Top + Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "top"));
            bottomMargin = (int)e.PageSettings.PrintableArea.Bottom - Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "bottom"));

            // Width split between the three columns comes from its own INI pair, e.g. 400 wide
            // with printleft 10 and printright 10 gives 380, so each column is 126 after integer
            // division.
            InvoiceWidth = (int)e.PageSettings.PrintableArea.Width - (Convert.ToInt16(Program.INI.Read("PRINMARGINPACKING", "printleft")) + Convert.ToInt16(Program.INI.Read("PRINMARGINPACKING", "printright")));
            InvoiceHeight = (int)e.PageSettings.PrintableArea.Height;
            // Bottom-up helpers start from the full printable height.
            CurrentBottomY = InvoiceHeight;
            DrawBill(e.Graphics, e);
        }

        private static void DrawBill(Graphics g, PrintPageEventArgs e)
        {
            graphic = g;
            CurrentY = topMargin + cardtop;
            CurrentX = leftMargin;
            // PackMid returns with CurrentX back at its column's left edge, so adding a third of
            // the width lands on the next column.
            for (int j = 0; j < 3; j++)
            {
                PackMid();
                CurrentX += InvoiceWidth / 3;
            }

            // With count 2, the first page makes i 1, and 2 <= 1 is false, so another page is
            // requested. The second page makes i 2 and ends the job, resetting i for the next
            // print.
            i++;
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
            // Each element below is sized to the card's inner width, InvoiceWidth / 3 - (cardleft
            // + cardright).
            CurrentX += cardleft;
            // The heading font size comes from the INI and the font is disposed right after
            // drawing; Single.Parse throws if the size is missing or not a number.
            using (Font headfont = new Font("Calibri", Single.Parse(Program.INI.Read("BARCODECARD", "headfontsize")), FontStyle.Bold)) DrawString(Program.INI.Read("COMPANY", "name"), headfont, true, TextAlign.CENTER, false, 0, 0, InvoiceWidth / 3 - (cardleft + cardright));
            //string------
            JToken stock = objdata["stock_master"];
            // The item name is centred in a box fixed at 25 high, which moves CurrentY down by 25.
            DrawInBox(stock["Name"].ToString(), StringAlignment.Center, InvoiceFont4bold, false, 0, 0, InvoiceWidth / 3 - (cardleft + cardright), 25);

            // The barcode is 50 narrower than the card, leaving a strip on the right for the code
            // and price. It does not move the cursor, so CurrentY stays at the barcode's top.
            barcode(stock["ItemCode"].ToString(), InvoiceWidth / 3 - (cardleft + cardright) - 50, barcodeheight, 0, false);
            // Jump below the barcode to write AltItemCode without advancing, then come back to 2
            // below the barcode's top.
            CurrentY += barcodeheight + 2;
            DrawString(stock["AltItemCode"].ToString(), InvoiceFont4bold, false, TextAlign.LEFT, false, 0, 0, InvoiceWidth / 3 - (cardleft + cardright));
            CurrentY -= barcodeheight + 2;
            CurrentY += 2;
            DrawString(stock["ItemCode"].ToString(), InvoiceFont4bold, true, TextAlign.RIGHT, false, 0, 0, InvoiceWidth / 3 - (cardleft + cardright));
            DrawString(objdata["Retail"].ToString(), InvoiceFont4bold, true, TextAlign.RIGHT, true, 0, 0, InvoiceWidth / 3 - (cardleft + cardright));
            // Restore the cursor: Y goes back to the card top so the next column starts level, and
            // X loses cardleft so DrawBill's step stays aligned.
            CurrentY = topMargin + cardtop;
            CurrentX -= cardleft;
        }

        /// <summary>
        /// Draws a 40x40 QR code with high error correction, 50 in from rightMargin and 5 below
        /// CurrentY. It then moves CurrentY down 10 and draws a 150x25 Code 128 of the same text,
        /// leaving CurrentY at that barcode's top.
        /// </summary>
        private static void qrbarcode(string txtcode)
        {
            //qrbarcode------
            ZXing.BarcodeWriter barcodewriter = new ZXing.BarcodeWriter();
            ZXing.Common.EncodingOptions options = new ZXing.Common.EncodingOptions() { Width = 40, Height = 40, Margin = 0, PureBarcode = false };
            options.Hints.Add(ZXing.EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.H);
            barcodewriter.Renderer = new ZXing.Rendering.BitmapRenderer();
            barcodewriter.Options = options;
            barcodewriter.Format = ZXing.BarcodeFormat.QR_CODE;
            Bitmap qrbarcode = barcodewriter.Write(txtcode);
            graphic.DrawImage(qrbarcode, rightMargin - 50, CurrentY + 5, 40, 40);
            //barcode------
            barcodewriter = new ZXing.BarcodeWriter();
            options = new ZXing.Common.EncodingOptions() { Width = 150, Height = 25, Margin = 0, PureBarcode = true };
            barcodewriter.Options = options;
            barcodewriter.Format = ZXing.BarcodeFormat.CODE_128;
            Bitmap barcode = barcodewriter.Write(txtcode);
            CurrentY += 10;
            graphic.DrawImage(barcode, CurrentX + leftaddmar, CurrentY, 150, 25);
        }

        /// <summary>
        /// Draws a Code 128 barcode with no human-readable text and no quiet-zone margin, scaled to
        /// w by h. A cx of 0 means CurrentX. If lineheight is set, CurrentY moves down by h.
        /// </summary>
        private static void barcode(string txtcode, int w, int h, int cx = 0, bool lineheight = true)
        {
            ZXing.BarcodeWriter barcodewriter = new ZXing.BarcodeWriter();
            ZXing.Common.EncodingOptions options = new ZXing.Common.EncodingOptions() { Width = w, Height = h, Margin = 0, PureBarcode = true };
            barcodewriter.Options = options;
            barcodewriter.Format = ZXing.BarcodeFormat.CODE_128;
            Bitmap barcode = barcodewriter.Write(txtcode);
            graphic.DrawImage(barcode, cx == 0 ? CurrentX : cx, CurrentY, w, h);
            barcode.Dispose();
            if (lineheight) CurrentY += h;
        }

        /// <summary>
        /// Stacks two rules upward from CurrentBottomY, each taking 4 units.
        /// </summary>
        private static void SetInvoiceFooter()
        {
            DrawLine(true);
            DrawLine(true);
        }

        #region Methods
        /// <summary>
        /// Each shorter overload forwards to the full DrawString, filling the remaining arguments
        /// with fixed defaults.
        /// </summary>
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
        /// With width = newwidth, or InvoiceWidth when 0, CENTER puts x at CurrentX + (width -
        /// leftm - textWidth) / 2 + leftm + leftadd, e.g. width 200 and text 80 gives CurrentX +
        /// 60. RIGHT puts x at CurrentX + width - leftadd - textWidth, e.g. text 50 gives CurrentX
        /// + 150. LEFT ignores every offset. The advance uses the height of the unformatted text.
        /// </summary>
        private static void DrawString(string text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false, int leftadd = 0, int leftm = 0, int newwidth = 0)
        {
            switch (align)
            {
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, BlackBrush, CurrentX, CurrentY);
                    break;
                case TextAlign.CENTER:
                    graphic.DrawString(text, font, BlueBrush, CurrentX + leftaddmar + ((newwidth == 0 ? InvoiceWidth - leftaddmar : newwidth) - leftm - (int)graphic.MeasureString(text, font).Width) / 2 + leftm + leftadd, CurrentY);
                    break;
                case TextAlign.RIGHT:
                    // The money form is measured as well as drawn, so its right edge lines up with
                    // plain text.
                    graphic.DrawString(ismoney ? ("Rs. " + string.Format("{0:0.00}", Convert.ToDouble(text))) : text, font, BlackBrush, CurrentX + (newwidth == 0 ? InvoiceWidth - leftaddmar : newwidth) - leftadd - (int)graphic.MeasureString(ismoney ? ("Rs. " + string.Format("{0:0.00}", Convert.ToDouble(text))) : text, font).Width, CurrentY);
                    break;
            }
            if (lineheight)
                CurrentY += (int)graphic.MeasureString(text, font).Height;
        }

        /// <summary>
        /// CurrentBottomY is raised before drawing, so each line sits above what was drawn earlier.
        /// LEFT and RIGHT use the page margins rather than CurrentX, and money has no "Rs." prefix
        /// here.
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
                    graphic.DrawString(text, font, BlueBrush, CurrentX + leftaddmar + ((newwidth == 0 ? InvoiceWidth - leftaddmar : newwidth) - leftm - (int)graphic.MeasureString(text, font).Width) / 2 + leftm + leftadd, CurrentBottomY);
                    break;
                case TextAlign.RIGHT:
                    graphic.DrawString(ismoney ? (string.Format("{0:0.00}", Convert.ToDouble(text))) : text, font, BlackBrush, rightMargin - leftadd - (int)graphic.MeasureString(ismoney ? (string.Format("{0:0.00}", Convert.ToDouble(text))) : text, font).Width, CurrentBottomY);
                    break;
            }
        }

        /// <summary>
        /// Leaves a gap of 2 on each side of the rule, 4 in all. The rule runs from CurrentX to
        /// rightMargin, the page's right edge, not the column's.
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

        private static void DrawInBox(string text, StringAlignment align, Font font, bool frombottom = false, int leftadd = 0, float hightadd = 0, int newwidth = 0, int newheight = 0)
        {
            SizeF sizef = graphic.MeasureString(text, font);
            // Unless newheight is given, height is estimated as (textWidth / available width + 1)
            // lines times the text height, rounded up, plus hightadd. For example, text 300 wide
            // in 200 at 12 high gives 2.5 × 12 = 30. Given a newheight, hightadd is not added.
            // From the bottom, the box top sits that estimated height above CurrentBottomY.
            RectangleF rectf = new RectangleF(CurrentX + leftaddmar + leftadd, !frombottom ? CurrentY : (float)Math.Ceiling(CurrentBottomY - ((sizef.Width / (InvoiceWidth - (leftaddmar + leftadd)) + 1) * sizef.Height)), newwidth > 0 ? newwidth : InvoiceWidth - (leftaddmar + leftadd), newheight > 0 ? newheight : (float)Math.Ceiling(((sizef.Width / ((newwidth > 0 ? newwidth : InvoiceWidth) - (leftaddmar + leftadd)) + 1) * sizef.Height)) + hightadd);
            // sf is shared by every call, so both alignments are set each time.
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = align;
            graphic.DrawString(text, font, Brushes.Black, rectf, sf);
            // The rectangle uses a transparent pen and does not show.
            graphic.DrawRectangle(Pens.Transparent, Rectangle.Round(rectf));
            if (!frombottom)
                CurrentY += (int)rectf.Height;
            else CurrentBottomY -= (int)rectf.Height;
        }
        #endregion


        /// <summary>
        /// Detaches the page handler, the same step PrintPOSInvoice takes once a job ends.
        /// </summary>
        public static void CloseBill()
        {
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage);
        }
    }
}
