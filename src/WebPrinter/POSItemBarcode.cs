/*
 * Prints item barcode labels as a grid: each page holds one row of barcodecount identical cards,
 * each showing an item name, a Code 128 barcode, the item code and the company name, all taken
 * from objdata and the INI file. PrintPOSInvoice sets up the shared PrintDocument and either
 * previews or prints it. Each PrintPage event runs print_PrintPage, which works out margins and
 * the page count and then calls DrawBill; DrawBill lays out the cards through PackMid. All drawing
 * helpers share static state: the current Graphics, an X/Y cursor moving down from the top and a
 * second Y cursor moving up from the bottom. Callers must set objdata and count before printing.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using rewrini;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using ZXing.QrCode.Internal;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;
using System.Drawing.Imaging;
using GenCode128;
using System.Drawing.Drawing2D;


namespace WebPrinter
{
    public static class POSItemBarcode
    {
        /// <summary>
        /// One document and one preview dialog are shared by every print job, so the PrintPage
        /// handler is attached and detached around each job instead of being added once.
        /// </summary>
        static PrintDocument printdoc = new PrintDocument();
        static PrintPreviewDialog printd = new PrintPreviewDialog();
        
        public static string BillNo;
        /// <summary>
        /// Number of labels requested; print_PrintPage turns it into a page count of rows.
        /// </summary>
        public static int count = 0;
        /// <summary>
        /// Page count for the current job, recomputed on every PrintPage event as count divided by
        /// barcodecount, rounded up.
        /// </summary>
        static int ccount = 0;

        /// <summary>
        /// These INI values are read once, when the class is first used, and the fonts below are
        /// built from them. Later edits to the INI do not change them, unlike the page margins,
        /// which are re-read on every page.
        /// </summary>
        public static int itemnamefontsize = Convert.ToInt16(Program.INI.Read("BARCODEITEMFONTSIZE", "itemname"));
        public static int itemcodefontsize = Convert.ToInt16(Program.INI.Read("BARCODEITEMFONTSIZE", "itemcode"));
		public static int companyfontsize = Convert.ToInt16(Program.INI.Read("BARCODEITEMFONTSIZE", "company"));
        
        static Font ComHeadfont = new Font("Calibri", 20, FontStyle.Bold);
        static SolidBrush BlackBrush = new SolidBrush(Color.Black);
        static Pen BlackPen = new Pen(Color.Black);

        /* font */
        static Font companyfont = new Font("Calibri", companyfontsize, FontStyle.Bold);
        static Font itemnamefont = new Font("Calibri", itemnamefontsize, FontStyle.Regular);
        static Font itemcodefont = new Font("Calibri", itemcodefontsize, FontStyle.Bold);
        static Font InvoiceFontHigh = new Font("Calibri", 15, FontStyle.Bold);
        static Font UnivofooterFont = new Font("Calibri", 8, FontStyle.Bold);


        static float[] dash = { 5, 2, 5, 4 };

        /* jobject for data */

        public static JObject objdata;

        /// <summary>
        /// Index of the page being drawn in the current job. PrintPOSInvoice resets it to 0, and
        /// DrawBill resets it after the last page.
        /// </summary>
        static int i = 0;

        /// <summary>
        /// CurrentX/CurrentY move right and down as content is drawn. CurrentBottomY starts at the
        /// page height and moves up for bottom-anchored drawing.
        /// </summary>
        static int CurrentY = 0, CurrentX = 0, CurrentBottomY;

        static Graphics graphic;

        /* Margins */
        static int leftMargin;
        static int rightMargin;
        static int topMargin;
        static int bottomMargin;
        static int InvoiceWidth;
        static int InvoiceHeight;
        static StringFormat sf = new StringFormat();
        
        /// <summary>
        /// Extra left offset added to x positions by the drawing helpers. It starts at 0.
        /// </summary>
        static int leftaddmar = 0;
        /*Card*/
        public static int cardleft = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "left"));
        /// <summary>
        /// Card insets: PackMid shifts each card right by cardleft, and centring widens each card's
        /// text area by cardleft minus cardright.
        /// </summary>
        public static int cardright  = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "right"));
        public static int cardtop  = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "top"));
        public static int cardbottom  = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "bottom"));

        /*item*/
        public static int barcodeheight = Convert.ToInt16(Program.INI.Read("BARCODEITEM","height"));
        /// <summary>
        /// Cards per row. It is the divisor for both column width and page count, so a value of 0
        /// makes print_PrintPage throw DivideByZeroException.
        /// </summary>
        public static int barcodecount = Convert.ToInt16(Program.INI.Read("BARCODEITEM","count"));
        public static int namelimit = Convert.ToInt16(Program.INI.Read("BARCODEITEM","namelength"));
        public static int gapcompany = Convert.ToInt16(Program.INI.Read("BARCODEITEMGAP", "company"));
        public static int gapitemname = Convert.ToInt16(Program.INI.Read("BARCODEITEMGAP", "itemname"));
        public static int gapitemcode = Convert.ToInt16(Program.INI.Read("BARCODEITEMGAP", "itemcode"));
        public static int gapbarcode = Convert.ToInt16(Program.INI.Read("BARCODEITEMGAP", "barcode"));
        /// <summary>
        /// When this is 1, the card shows objdata "Name"; any other value shows "NameOptional".
        /// </summary>
        public static int displayitem = Convert.ToInt16(Program.INI.Read("BARCODEITEMDISPLAYNAME", "option"));

        /// <summary>
        /// Runs one print job: p == 1 opens a maximised preview at 100% zoom, p == 2 sends the job
        /// straight to the barcode printer, and any other value does nothing. The page index is
        /// reset first so a new job always starts at page one.
        /// </summary>
        public static void PrintPOSInvoice(byte p)
        {
            printdoc.PrintPage -= new System.Drawing.Printing.PrintPageEventHandler(print_PrintPage); //a print that threw may have left it attached
            printdoc.PrintPage += new PrintPageEventHandler(print_PrintPage);


            printd.PrintPreviewControl.AutoZoom = false;
            printd.WindowState = FormWindowState.Maximized;
            printd.PrintPreviewControl.Zoom = 1.0;
            printd.Document = printdoc;

            printdoc.PrinterSettings.PrinterName = Program.printerbarcode;

            i = 0;
            if (p == 1)
                printd.ShowDialog();
            else if (p == 2)
                printdoc.Print();

            // Detached once the preview closes or Print returns, so the next call does not find a
            // second copy attached.
            printdoc.PrintPage -= new System.Drawing.Printing.PrintPageEventHandler(print_PrintPage);
        }

        /// <summary>
        /// Called once per page. It recomputes the print area from the page's printable area minus
        /// the INI page margins. It also sets the card area's width from the "PRINMARGINPACKING"
        /// values, not from the page margins.
        /// </summary>
        public static void print_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {

            /*Printing area*/
            leftMargin = (int)(e.PageSettings.PrintableArea.Left) + Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "left"));
            rightMargin = (int)e.PageSettings.PrintableArea.Right - Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "right"));
            topMargin = (int)e.PageSettings.PrintableArea.Top + Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "top"));
            bottomMargin = (int)e.PageSettings.PrintableArea.Bottom - Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "bottom"));
            InvoiceWidth = (int)e.PageSettings.PrintableArea.Width - (Convert.ToInt16(Program.INI.Read("PRINMARGINPACKING", "printleft")) + Convert.ToInt16(Program.INI.Read("PRINMARGINPACKING", "printright")));
            InvoiceHeight = (int)e.PageSettings.PrintableArea.Height;
            // The bottom cursor starts at the full printable height for each page.
            CurrentBottomY = InvoiceHeight;

            // Rounds up. For example, count 7 with 3 per row gives 7 % 3 = 1, so 7 / 3 + 1 = 3
            // pages, while count 6 gives 2. Count 0 gives 0, but DrawBill still prints one page
            // before stopping.
            ccount = (count%barcodecount > 0) ? (count/barcodecount)+1 : count/barcodecount;
                                    
            DrawBill(e.Graphics, e); 
 
        }

        /// <summary>
        /// Draws one row of cards and then tells the print system whether another page follows.
        /// Every page holds a full row, so count 7 with 3 per row prints 9 cards over 3 pages.
        /// </summary>
        static void DrawBill(Graphics g, PrintPageEventArgs e)
        {
            graphic = g;
            CurrentY = topMargin;
            CurrentX = leftMargin;

            // Each column starts InvoiceWidth / barcodecount to the right of the last (integer
            // division). With a width of 300 and 3 cards, the columns start at leftMargin, +100
            // and +200.
            for(int itemnocard = 0; itemnocard < barcodecount; itemnocard++)
            {
                PackMid();
                CurrentX = CurrentX + InvoiceWidth / barcodecount;
            }

            // After this page i is the number of pages drawn. Once it reaches ccount, printing
            // stops and i goes back to 0 for the next job.
            i++;
            if (ccount <= i)
            {
                e.HasMorePages = false;
                i = 0;
            }
            else
            {
                e.HasMorePages = true;
            }


        }

        /// <summary>
        /// Draws one card downward from the top margin at the current column. It shifts X by
        /// cardleft first and takes it back at the end, so that DrawBill's column step starts from
        /// the column origin. Y is put back to topMargin so the next card starts at the same
        /// height.
        /// </summary>
        static void PackMid()
        {
            CurrentX += cardleft;
            // The name is cut to namelimit characters and then trimmed. With a limit of 10,
            // "Chocolate Biscuits" becomes "Chocolate". A missing JSON key makes the indexer
            // return null, so ToString throws.
            if(displayitem == 1)
                 DrawString((objdata["Name"].ToString().Length > namelimit) ? objdata["Name"].ToString().Substring(0, namelimit).Trim() : objdata["Name"].ToString().Trim(), itemnamefont, true, TextAlign.CENTER, false, 0, 0, InvoiceWidth/barcodecount + (cardleft - cardright));
            else
                 DrawString((objdata["NameOptional"].ToString().Length > namelimit) ? objdata["NameOptional"].ToString().Substring(0, namelimit).Trim() : objdata["NameOptional"].ToString().Trim(), itemnamefont, true, TextAlign.CENTER, false, 0, 0, InvoiceWidth/barcodecount + (cardleft - cardright));

            // Each DrawString already moved Y down by the text height; the gap values add INI
            // spacing on top of that.
            CurrentY = CurrentY + gapitemname;

            // The barcode fills the full column width, not the cardleft/cardright-adjusted width
            // used to centre the text.
            barcode(objdata["ItemCode"].ToString() ,InvoiceWidth/barcodecount, barcodeheight);

            CurrentY = CurrentY + gapbarcode;

            DrawString(objdata["ItemCode"].ToString(), itemcodefont, true, TextAlign.CENTER, false, 0, 0, InvoiceWidth/barcodecount + (cardleft - cardright));

            CurrentY = CurrentY + gapitemcode;
            
            DrawString(Program.INI.Read("COMPANY", "name"), companyfont, true, TextAlign.CENTER, false, 0, 0, InvoiceWidth/barcodecount + (cardleft - cardright));

            CurrentY = CurrentY + gapcompany;

            // Resets made here undo the card's movement, including the company gap just added.
            CurrentY = topMargin;
            CurrentX -= cardleft;

        }

        /// <summary>
        /// Draws a 40×40 QR code 50 units in from the right margin. Below it, it draws a 150×25
        /// Code 128 of the same text at the cursor. It moves Y down by only 10, so any text drawn
        /// next overlaps the Code 128 image.
        /// </summary>
        static void qrbarcode(string txtcode)
        {
            BarcodeWriter barcode = new BarcodeWriter();
            EncodingOptions optionbarcode = new EncodingOptions
            {
                Width = 40,
                Height = 40,
                Margin = 0,
                PureBarcode = false
            };

            // Level H error correction lets the QR code survive the most damage, at the cost of
            // density.
            optionbarcode.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H);
            barcode.Renderer = new BitmapRenderer();
            barcode.Options = optionbarcode;
            barcode.Format = BarcodeFormat.QR_CODE;
            Bitmap map = barcode.Write(txtcode);
            graphic.DrawImage(map, rightMargin - 50, CurrentY+5, 40, 40);

            barcode = new BarcodeWriter();
            EncodingOptions option = new EncodingOptions
            {
                Width = 150,
                Height = 25,
                Margin = 0,
                PureBarcode = true
            };

            barcode.Options = option;
            barcode.Format = BarcodeFormat.CODE_128;
            map = barcode.Write(txtcode);
            CurrentY += 10;
            graphic.DrawImage(map, CurrentX + leftaddmar, CurrentY, 150, 25);

        }

        /// <summary>
        /// Renders text as a Code 128 bitmap of w×h with no quiet zone and no printed digits
        /// underneath. It draws the bitmap at the cursor and then moves Y below it.
        /// </summary>
        static void barcode(string txtcode, int w, int h)
        {
            BarcodeWriter barcode = new BarcodeWriter();

            EncodingOptions option = new EncodingOptions
            {
                Width = w,
                Height = h,
                Margin = 0,
                PureBarcode = true
            };

            barcode.Options = option;
            barcode.Format = BarcodeFormat.CODE_128;
            Bitmap map = barcode.Write(txtcode);
            graphic.DrawImage(map, CurrentX, CurrentY, w, h);
            // Disposed right after drawing, since a new bitmap is made for every card.
            map.Dispose();

            CurrentY += h;

        }
        /// <summary>
        /// Draws two rules at the bottom of the page, stacked upward, using the bottom cursor.
        /// </summary>
        static void SetInvoiceFooter()
        {
            /*----------Footer-------------*/
            DrawLine(true);
            DrawLine(true);

        }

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
        static void DrawString(string text, Font font, bool lineheight,  int leftadd)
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
        /// Draws text at the cursor in one of three alignments. Unless lineheight is false, it then
        /// moves Y down by the text's measured height. LEFT ignores leftadd and newwidth. A
        /// newwidth of 0 means the full width, InvoiceWidth minus leftaddmar.
        /// </summary>
        static void DrawString(string text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT,
            bool ismoney = false, int leftadd = 0, int leftm = 0, int newwidth = 0)
        {
            switch (align)
            {
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, BlackBrush, CurrentX, CurrentY);
                    break;
                // Centres the text within newwidth, offset by leftm. With leftaddmar and leftm
                // both 0, a 102-wide card and 40-wide text, it draws at CurrentX + 31.
                case TextAlign.CENTER:
                    graphic.DrawString(text, font, BlackBrush, CurrentX + leftaddmar +
                        (((newwidth == 0) ? InvoiceWidth - leftaddmar : newwidth) - leftm - (int)graphic.MeasureString(text, font).Width) / 2 + leftm + leftadd, CurrentY);

                    break;
                case TextAlign.RIGHT:
                    graphic.DrawString(ismoney?"Rs."+string.Format("{0:0.00}", Convert.ToDouble(text)):text, font, BlackBrush, CurrentX + ((newwidth == 0) ? InvoiceWidth - leftaddmar:newwidth) - leftadd- (int)graphic.MeasureString((ismoney ? "Rs." + string.Format("{0:0.00}", Convert.ToDouble(text)) : text), font).Width, CurrentY);
                    break;
            }
            // The height is measured on the raw text, not on the money-formatted string that was
            // drawn.
            if (lineheight)
                CurrentY = CurrentY + (int)graphic.MeasureString(text, font).Height;
        }

        /// <summary>
        /// Bottom-up version of DrawString. It moves CurrentBottomY up by the text height before
        /// drawing, so successive calls stack upward from the page bottom.
        /// </summary>
        static void DrawStringFromBottom(string text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT,
            bool ismoney = false, int leftadd = 0, int leftm = 0, int newwidth = 0)
        {
            if (lineheight)
                CurrentBottomY = CurrentBottomY - (int)graphic.MeasureString(text, font).Height;

            switch (align)
            {
                // LEFT here is anchored to leftMargin, not to CurrentX, and RIGHT to rightMargin.
                // Unlike DrawString, the money format has no "Rs." prefix.
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, BlackBrush, leftMargin + leftadd + leftaddmar, CurrentBottomY);
                    break;
                case TextAlign.CENTER:
                    graphic.DrawString(text, font, BlackBrush, CurrentX + leftaddmar + 
                       (((newwidth == 0) ? InvoiceWidth - leftaddmar : newwidth) - leftm - (int)graphic.MeasureString(text, font).Width)/2 + leftm + leftadd, CurrentBottomY);

                    break;
                case TextAlign.RIGHT:
                    graphic.DrawString(ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font, BlackBrush, rightMargin - leftadd - (int)graphic.MeasureString((ismoney ? string.Format("{0:0.00}" , Convert.ToDouble(text)) : text), font).Width, CurrentBottomY);
                    break;
            }
        }

        /// <summary>
        /// Draws a rule from the cursor to the right margin with 2 units of space on each side,
        /// moving the chosen cursor by 4 in total.
        /// </summary>
        static void DrawLine(bool frombottom = false)
        {
            if (!frombottom)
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

        static void DrawLineVertical(int x, int y, int h)
        {
            graphic.DrawLine(BlackPen, x, y, x, y + h);
        }

        

        /// <summary>
        /// Draws text wrapped in a box as wide as the space left. The box height is estimated as
        /// (single-line width / box width + 1) lines of text height, plus hightadd.
        /// </summary>
        static void DrawInBox(string text, StringAlignment align, Font font, bool frombottom = false, int leftadd = 0, float hightadd = 0.0f)
        {
            SizeF size = graphic.MeasureString(text, font);

            // For example, text 450 wide in a 300-wide box with 20-high lines gives 2.5 lines, so
            // the box is 50 high. From the bottom, its top is CurrentBottomY − 50; hightadd is not
            // included in that offset.
            RectangleF area = new RectangleF(CurrentX + leftaddmar + leftadd,
                (!frombottom) ? (float)CurrentY : (float)Math.Ceiling(CurrentBottomY - ((size.Width) / (InvoiceWidth - (leftaddmar + leftadd)) + 1) * size.Height),
                InvoiceWidth - (leftaddmar + leftadd), (float)Math.Ceiling((size.Width / (InvoiceWidth - (leftaddmar + leftadd))+1) * size.Height) + hightadd);

            // The StringFormat is a shared static, so these settings stay on it after the call.
            // Far line alignment puts the text at the bottom of the box.
            sf.LineAlignment = StringAlignment.Far;

            sf.Alignment = align;

            graphic.DrawString(text, font, Brushes.Black, area, sf);
            graphic.DrawRectangle(Pens.Transparent, Rectangle.Round(area));
            // The cursor moves by the truncated box height, including hightadd.
            if (!frombottom)
                CurrentY = CurrentY + (int)area.Height;
            else
                CurrentBottomY = CurrentBottomY - (int)area.Height;
        }
        
    }
}
