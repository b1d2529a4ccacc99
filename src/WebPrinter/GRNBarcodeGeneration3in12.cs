/*
 * Prints barcode labels for one stock item held in objdata: each page is a row of
 * Program.barcodecount identical labels laid side by side across the printable width, and count
 * sets how many pages are produced. Callers set objdata and count and then call PrintPOSInvoice,
 * which hooks print_PrintPage for the duration of a preview or print. Each page event computes
 * margins and widths from the page settings and INI values, and DrawBill then calls PackMid once
 * per column. The drawing helpers share static state (graphic, CurrentX, CurrentY, CurrentBottomY
 * and the margins), so every helper draws at and advances whatever position the previous step left
 * behind.
 */
using System;
using System.Linq;
using System.Drawing.Printing;
using System.Drawing;
using Newtonsoft.Json.Linq;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using GenCode128;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.QrCode.Internal;
using ZXing.Rendering;


namespace WebPrinter
{
    public static class GRNBarcodeGeneration3in12
    {
        /// <summary>
        /// One document and one preview dialog are shared by every call, which is why the page
        /// handler is detached before it is attached again.
        /// </summary>
        static PrintDocument printdoc = new PrintDocument();
        public static string BillNo;
        static PrintPreviewDialog printd = new PrintPreviewDialog();
        /// <summary>
        /// Must contain stock_master, Retail, CostCode, SupID and ItemCode, plus the stock_master
        /// fields listed under BARCODEITEM name; PackMid calls ToString on each of them.
        /// </summary>
        public static JObject objdata;
        /// <summary>
        /// Number of pages to print. DrawBill stops once its page counter i reaches this value, and
        /// a value of 0 still prints one page.
        /// </summary>
        public static int count = 0;
        static int ccount = 0;


        //Fonts for .. 
        static Font ComHeadfont = new Font("Calibri", 20, FontStyle.Bold);

        static Font InvTitleFont = new Font("Calibri", 14, FontStyle.Bold);
        static Font InvTitleFont2 = new Font("Calibri", 12, FontStyle.Bold);
        static Font InvSubTitleFont = new Font("Calibri", 12, FontStyle.Regular);
        static Font InvSubTitleFont2 = new Font("Calibri", 12, FontStyle.Bold);

        static SolidBrush BlueBrush = new SolidBrush(Color.Black);
        static SolidBrush BlackBrush = new SolidBrush(Color.Black);
        static Pen BlackPen = new Pen(Color.Black);

        //For Invoice Preperation...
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
        /// Running pen position: CurrentY moves down as top-down content is drawn, and
        /// CurrentBottomY moves up from the page bottom for content anchored to the bottom.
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

        static Graphics graphic;

        /// <summary>
        /// i counts pages printed in the current job, and sf is a shared StringFormat whose
        /// alignment DrawInBox overwrites on each call.
        /// </summary>
        static int i = 0; static StringFormat sf = new StringFormat();
        static int leftaddmar = 0;//little margin left

        /// <summary>
        /// These card margins are read once, when the class is first used, so later INI edits have
        /// no effect on them, whereas the page margins are read again on every page.
        /// </summary>
        public static int cardleft = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "left"));
        public static int cardright = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "right"));
        public static int cardtop = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "top"));
        public static int cardbottom = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "bottom"));

        public static int barcodeheight = Convert.ToInt16(Program.INI.Read("BARCODE", "height"));

        /// <summary>
        /// p selects the action: 1 opens a maximized preview at 100% zoom, 2 sends the job straight
        /// to the sticker printer, and any other value does nothing.
        /// </summary>
        public static void PrintPOSInvoice(byte p/*1 preview, 2 print ,else do nothing*/)
        {
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage); //a print that threw may have left it attached
            printdoc.PrintPage += new PrintPageEventHandler(print_PrintPage);
            printd.PrintPreviewControl.AutoZoom = false;
            printd.WindowState = FormWindowState.Maximized;
            printd.PrintPreviewControl.Zoom = 1;
            printd.Document = printdoc;
            printdoc.PrinterSettings.PrinterName = Program.printersticker;
            // Resets the page counter so that a new job starts at page one even if an earlier job
            // was cut short.
            i = 0;
            if (p == 1)
                printd.ShowDialog();
            else if (p == 2)
                printdoc.Print();
            // Detaching afterwards keeps other users of the shared document from triggering this
            // handler.
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage);
        }

        /// <summary>
        /// Runs once per page: it rebuilds the margins and the usable width from the printable area
        /// on every page and then hands off to DrawBill.
        /// </summary>
        public static void print_PrintPage(object sender, PrintPageEventArgs e)
        {
            leftMargin = (int)e.PageSettings.PrintableArea.Left + Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "left"));
            rightMargin = (int)e.PageSettings.PrintableArea.Right - Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "right"));
            topMargin = (int)e.PageSettings.PrintableArea.Top + Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "top"));
            bottomMargin = (int)e.PageSettings.PrintableArea.Bottom - Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "bottom"));

            // Label row width is the printable width minus the PRINMARGINPACKING left and right
            // offsets; for example, 800 − (10 + 10) = 780, which is later divided evenly among the
            // columns.
            InvoiceWidth = (int)e.PageSettings.PrintableArea.Width - (Convert.ToInt16(Program.INI.Read("PRINMARGINPACKING", "printleft")) + Convert.ToInt16(Program.INI.Read("PRINMARGINPACKING", "printright")));
            InvoiceHeight = (int)e.PageSettings.PrintableArea.Height;
            CurrentBottomY = InvoiceHeight;
            DrawBill(e.Graphics, e);
        }

        /// <summary>
        /// Draws one row of labels and decides whether another page follows. Each column starts at
        /// the top card margin, and every column is offset by InvoiceWidth / barcodecount.
        /// </summary>
        static void DrawBill(Graphics g, PrintPageEventArgs e)
        {
            graphic = g;
            CurrentY = topMargin + cardtop;
            CurrentX = leftMargin;

            for (int col = 0; col < Program.barcodecount; col++)
            {
                PackMid();
                // With InvoiceWidth 780 and 3 columns, the columns begin at leftMargin, leftMargin
                // + 260 and leftMargin + 520.
                CurrentX += InvoiceWidth / Program.barcodecount;
            }
            i++;
            // With count = 3, i reaches 1 and 2 and pages continue; at 3 the job ends and i
            // returns to 0 for the next job.
            if (count <= i)
            {
                e.HasMorePages = false; i = 0;
            }
            else
            {
                e.HasMorePages = true;
            }

        }

        /// <summary>
        /// Lays out one label at CurrentX from the top down: company name, item barcode, price and
        /// item name. It then draws rotated codes along the left and right edges and restores
        /// CurrentX and CurrentY, so DrawBill can advance to the next column.
        /// </summary>
        static void PackMid()
        {
            CurrentX += cardleft;

            // Centres the company name within the column width less both card margins.
            using (Font headfont = new Font("Calibri", float.Parse(Program.INI.Read("BARCODECARD", "headfontsize")), FontStyle.Bold)) DrawString(Program.INI.Read("COMPANY", "name"), headfont, true, TextAlign.CENTER, false, 0, 0, InvoiceWidth / Program.barcodecount - (cardleft + cardright));
            CurrentY += Convert.ToInt16(Program.INI.Read("BARCODEITEMGAP", "company"));

            JToken stock = objdata["stock_master"];

            // The barcode is inset 20 on the left and 20 narrower on the right of the card area,
            // and it does not move CurrentY itself; the next line adds its height plus 2.
            barcode(stock["ItemCode"].ToString(), (InvoiceWidth / Program.barcodecount) - (cardleft + cardright) - 40, barcodeheight, CurrentX + 20, false);
            CurrentY += barcodeheight + 2;

            CurrentY += Convert.ToInt16(Program.INI.Read("BARCODEITEMGAP", "barcode"));
            // The ismoney flag formats Retail as "Rs. " with two decimals, for example 45 becomes
            // "Rs. 45.00"; Retail must parse as a number.
            using (Font pricefont = new Font("Calibri", float.Parse(Program.INI.Read("BARCODEITEMFONTSIZE", "price")), FontStyle.Bold)) DrawString(objdata["Retail"].ToString(), pricefont, true, TextAlign.CENTER, true, 0, 0, (InvoiceWidth / Program.barcodecount) - (cardleft + cardright));

            CurrentY += Convert.ToInt16(Program.INI.Read("BARCODEITEMGAP", "price"));

            // Builds the name from the pipe-separated stock_master field names in the INI, joined
            // by single spaces; the TrimEnd below drops the trailing space.
            string[] namearr = Program.INI.Read("BARCODEITEM", "name").Split('|');
            string itemname = "";
            for (int j = 0; j < namearr.Length; j++)
            {
                itemname += stock[namearr[j]].ToString() + " ";
            }

            int width;
            // The height of the cost code text becomes the horizontal inset for the name box,
            // since the rotated edge text occupies a band that wide at each side.
            using (Font costfont = new Font("Calibri", float.Parse(Program.INI.Read("BARCODEITEMFONTSIZE", "costcode")))) width = (int)graphic.MeasureString(objdata["CostCode"].ToString(), costfont).Height;
            // The name box is indented by that inset and narrowed by twice it, so it sits between
            // the left and right rotated texts.
            DrawInBox(itemname.TrimEnd(' '), StringAlignment.Center, InvoiceFont4bold, false, width, 0, ((InvoiceWidth / Program.barcodecount) - (cardleft + cardright + (width * 2)))
                , 0);

            // The supplier text is anchored to the top of the card, so CurrentY is saved here and
            // restored afterwards, letting the cost code sit at the bottom of the content.
            int currenty = CurrentY;
            CurrentY = topMargin + cardtop;
            // SupID is shown without its "SUP" prefix and leading zeros, for example SUP0042
            // becomes 42.
            if (Program.INI.Read("BARCODEITEM", "costcodeadd") == "1")
                using (Font costfont = new Font("Calibri", float.Parse(Program.INI.Read("BARCODEITEMFONTSIZE", "costcode")), FontStyle.Bold)) DrawRotatedTextAt(objdata["SupID"].ToString().Replace("SUP", "").TrimStart('0'), TextAlignRotated.TOPLEFT, costfont, 0);

            CurrentY = currenty;
            // BOTTOMLEFT makes the text run upward from the current Y at the left edge.
            using (Font costfont = new Font("Calibri", float.Parse(Program.INI.Read("BARCODEITEMFONTSIZE", "costcode")), FontStyle.Bold)) DrawRotatedTextAt(objdata["CostCode"].ToString(), TextAlignRotated.BOTTOMLEFT, costfont, 0);

            // leftadd of one column width places this text against the right side of the card.
            using (Font itemcodefont = new Font("Calibri", float.Parse(Program.INI.Read("BARCODEITEMFONTSIZE", "itemcode")), FontStyle.Bold)) DrawRotatedTextAt(objdata["ItemCode"].ToString(), TextAlignRotated.BOTTOMRIGHT, itemcodefont, (InvoiceWidth / Program.barcodecount));
            CurrentY = topMargin + cardtop;
            // Removing the card left margin returns CurrentX to the column start, which DrawBill
            // relies on when it adds the column width.
            CurrentX -= cardleft;
        }

        /// <summary>
        /// Draws a 40×40 QR code with high error correction near the right margin, then a 150×25
        /// Code 128 barcode of the same text 10 below the current line.
        /// </summary>
        static void qrbarcode(string txtcode)
        {
            var writer = new BarcodeWriter();
            var encodingOptions = new EncodingOptions { Width = 40, Height = 40, Margin = 0, PureBarcode = false };
            encodingOptions.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H);
            writer.Renderer = new BitmapRenderer();
            writer.Options = encodingOptions;
            writer.Format = BarcodeFormat.QR_CODE;
            var result = writer.Write(txtcode);
            graphic.DrawImage(result, rightMargin - 50, CurrentY + 5, 40, 40);

            writer = new BarcodeWriter();
            encodingOptions = new EncodingOptions { Width = 150, Height = 25, Margin = 0, PureBarcode = true };
            writer.Options = encodingOptions;
            writer.Format = BarcodeFormat.CODE_128;
            var result1 = writer.Write(txtcode);
            CurrentY += 10;
            graphic.DrawImage(result1, CurrentX + leftaddmar, CurrentY, 150, 25);
        }

        /// <summary>
        /// Draws a Code 128 barcode of txtcode into a w×h box. A cx of 0 means the current X, so 0
        /// cannot be passed as an explicit position.
        /// </summary>
        static void barcode(string txtcode, int w, int h, int cx = 0, bool lineheight = true)
        {
            var writer = new BarcodeWriter();
            // The bitmap is rendered at three times the target size and scaled down into the box,
            // which keeps the bars sharper than a bitmap the same size as the box.
            var encodingOptions1 = new EncodingOptions { Width = w * 3, Height = h * 3, Margin = 0, PureBarcode = true, NoPadding = true };
            writer.Options = encodingOptions1;
            writer.Format = BarcodeFormat.CODE_128;
            var result1 = writer.Write(txtcode);
            graphic.DrawImage(result1, cx == 0 ? CurrentX : cx, CurrentY, w, h);
            result1.Dispose();
            if (lineheight)
                CurrentY += h;
        }

        /// <summary>
        /// Draws two rules stacked upward from the bottom cursor.
        /// </summary>
        static void SetInvoiceFooter()
        {
            DrawLine(true);
            DrawLine(true);
        }
        #region Text Drawing
        /// <summary>
        /// The overloads below only fill in defaults and forward to the full DrawString.
        /// </summary>
        static void DrawString(string text, Font font)
        {
            DrawString(text, font, true, TextAlign.LEFT, false, 0, 0, 0);
        }
        static void DrawString(string text, Font font, int leftadd = 0)
        {
            DrawString(text, font, true, TextAlign.LEFT, false, leftadd, 0, 0);
        }
        static void DrawString(string text, Font font, bool lineheight, int leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, false, leftadd, 0, 0);
        }
        static void DrawString(string text, Font font, bool lineheight, bool ismoney, int leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, ismoney, leftadd, 0, 0);
        }
        static void DrawString(string text, Font font, bool lineheight)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, false, 0, 0, 0);
        }
        static void DrawString(string text, Font font, TextAlign align)
        {
            DrawString(text, font, true, align, false, 0, 0, 0);
        }
        static void DrawString(string text, Font font, TextAlign align, bool ismoney = false)
        {
            DrawString(text, font, true, align, ismoney, 0, 0, 0);
        }
        static void DrawString(string text, Font font, TextAlign align, bool ismoney = false, int newwidth = 0)
        {
            DrawString(text, font, true, align, ismoney, 0, 0, newwidth);
        }
        static void DrawString(string text, Font font, TextAlign align, int leftm, int newwidth = 0)
        {
            DrawString(text, font, true, align, false, 0, leftm, newwidth);
        }
        /// <summary>
        /// Draws text at the current position with left, centre or right alignment inside newwidth,
        /// or inside InvoiceWidth when newwidth is 0, and by default moves CurrentY down by the
        /// text height.
        /// </summary>
        static void DrawString(string text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false, int leftadd = 0, int leftm = 0, int newwidth = 0)
        {
            switch (align)
            {
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, BlackBrush, CurrentX, CurrentY);
                    break;
                case TextAlign.CENTER:
                    // Centre x = CurrentX + leftaddmar + (width − leftm − textWidth) / 2 + leftm +
                    // leftadd; for example CurrentX 100, width 200 and text width 80 give 160.
                    graphic.DrawString(ismoney ? "Rs. " + string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font, BlueBrush, (CurrentX + leftaddmar) + ((newwidth == 0 ? InvoiceWidth - leftaddmar : newwidth) - leftm - (int)graphic.MeasureString(ismoney ? "Rs. " + string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font).Width) / 2 + leftm + leftadd, CurrentY);
                    break;
                case TextAlign.RIGHT:
                    graphic.DrawString(ismoney ? "Rs. " + string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font, BlackBrush, (CurrentX + ((newwidth == 0 ? InvoiceWidth - leftaddmar : newwidth) - leftadd) - (int)graphic.MeasureString(ismoney ? "Rs. " + string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font).Width), CurrentY);
                    break;
            }
            // The advance uses the height of the unformatted text, not of the "Rs." string.
            if (lineheight)
                CurrentY += (int)graphic.MeasureString(text, font).Height;
        }

        /// <summary>
        /// Bottom-anchored counterpart of DrawString: it moves CurrentBottomY up by the text height
        /// before drawing, so each call stacks above the previous one.
        /// </summary>
        static void DrawStringFromBottom(string text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false, int leftadd = 0, int leftm = 0, int newwidth = 0)
        {
            if (lineheight)
                CurrentBottomY -= (int)graphic.MeasureString(text, font).Height;
            switch (align)
            {
                case TextAlign.LEFT:
                    // Left and right alignment use the page margins here, not CurrentX.
                    graphic.DrawString(text, font, BlackBrush, leftMargin + leftadd + leftaddmar, CurrentBottomY);
                    break;
                case TextAlign.CENTER:
                    graphic.DrawString(text, font, BlueBrush, (CurrentX + leftaddmar) + ((newwidth == 0 ? InvoiceWidth - leftaddmar : newwidth) - leftm - (int)graphic.MeasureString(text, font).Width) / 2 + leftm + leftadd, CurrentBottomY);
                    break;
                case TextAlign.RIGHT:
                    // Money text here has two decimals and no "Rs." prefix.
                    graphic.DrawString(ismoney ? String.Format("{0:0.00}", Convert.ToDouble(text)) : text, font, BlackBrush, (rightMargin - leftadd) - (int)graphic.MeasureString(ismoney ? String.Format("{0:0.00}", Convert.ToDouble(text)) : text, font).Width, CurrentBottomY);
                    break;
            }
        }

        #endregion
        #region Line Drawing
        /// <summary>
        /// Draws a horizontal rule from CurrentX to the right margin, with 2 units of spacing on
        /// each side, moving down from CurrentY or up from CurrentBottomY.
        /// </summary>
        static void DrawLine(bool frombottom = false)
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

        static void DrawLineVertical(int x, int y, int h)
        {
            graphic.DrawLine(BlackPen, x, y, x, y + h);
        }
        #endregion

        #region Box Drawing
        /// <summary>
        /// Draws text wrapped and vertically centred in a rectangle and advances the cursor by that
        /// rectangle's height. An explicit newheight overrides the computed height.
        /// </summary>
        static void DrawInBox(string text, StringAlignment align, Font font, bool frombottom = false, int leftadd = 0, float hightadd = 0, int newwidth = 0, int newheight = 0)
        {
            SizeF textSize = graphic.MeasureString(text, font);
            // Height estimate: (text width ÷ available width + 1) × line height; for example 300
            // wide text in 120 gives (2.5 + 1) × 10 = 35. The bottom-anchored Y uses the same
            // estimate against InvoiceWidth.
            RectangleF rect = new RectangleF(CurrentX + leftaddmar + leftadd, !frombottom ? CurrentY : (int)Math.Ceiling(CurrentBottomY - ((((textSize.Width / (InvoiceWidth - (leftaddmar + leftadd))) + 1) * textSize.Height))),
                newwidth > 0 ? newwidth : (InvoiceWidth - (leftaddmar + leftadd)), newheight > 0 ? newheight : ((int)Math.Ceiling(((textSize.Width / ((newwidth > 0 ? newwidth : InvoiceWidth) - (leftaddmar + leftadd))) + 1) * textSize.Height)) + hightadd);

            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = align;

            graphic.DrawString(text, font, Brushes.Black, rect, sf);
            graphic.DrawRectangle(Pens.Transparent, Rectangle.Round(rect));
            if (!frombottom)
                CurrentY += (int)rect.Height;
            else
                CurrentBottomY -= (int)rect.Height;
        }
        #endregion
        #region Rotated Text
        /// <summary>
        /// Draws rotated text at desired coordinates in desired alignments. 
        /// Transformations persist on the graphics object... 
        /// Therefore we must save it's state and restore it each time.
        /// </summary>
        /// <param name="txt">The text to render.</param>
        /// <param name="align">A TextAlignRotated enum specifying position of text 
        /// in reference to the current coordinates.</param>
        /// <param name="the_font">The font to draw with.</param>
        /// <param name="leftadd">Horizontal offset used by the right alignments.</param>
        static void DrawRotatedTextAt(string txt, TextAlignRotated align, Font the_font, int leftadd = 0)
        {
            GraphicsState _gs = graphic.Save();    // save graphics state
            graphic.ResetTransform();              // clear any existing transforms

            graphic.RotateTransform(-90);          // rotate counter clockwise

            switch (align)
            {
                case TextAlignRotated.TOPLEFT:
                    // After the −90° rotation, text drawn at the origin runs upward and extends
                    // rightward by its height; adding the text width places its top end at
                    // CurrentY.
                    graphic.TranslateTransform(CurrentX, CurrentY + (int)graphic.MeasureString(txt, the_font).Width, MatrixOrder.Append);
                    break;
                case TextAlignRotated.TOPRIGHT:
                    graphic.TranslateTransform((CurrentX + leftadd) - (cardright + (int)graphic.MeasureString(txt, the_font).Height), CurrentY, MatrixOrder.Append);
                    break;
                case TextAlignRotated.BOTTOMLEFT:
                    // Without an offset the text ends at CurrentY and rises above it.
                    graphic.TranslateTransform(CurrentX, CurrentY, MatrixOrder.Append);
                    break;
                case TextAlignRotated.BOTTOMRIGHT:
                    // The right edge of the text band lands at CurrentX + leftadd − cardright;
                    // TOPRIGHT uses the same translation.
                    graphic.TranslateTransform((CurrentX + leftadd) - (cardright + (int)graphic.MeasureString(txt, the_font).Height), CurrentY, MatrixOrder.Append);
                    break;
            }
            graphic.DrawString(txt, the_font, BlackBrush, 0, 0);    // draw the text

            graphic.Restore(_gs);                 // restore graphics state
        }
        #endregion
    }
}
