/*
 * Prints sample labels, one page for each entry in objdata's sample array. Each label shows the
 * patient's title and name, age with DMY and gender plus a location, then the tube, the test code,
 * and a Code 128 barcode with its value centred beneath. PrintPOSInvoice counts the samples and
 * starts a preview or a print. print_PrintPage reloads the page margins from the INI file and
 * calls DrawBill, which draws sample i, moves i on, and asks for another page until every sample
 * is done. The card and barcode gaps come from INI values read once into static fields. The
 * cursors are shared: CurrentY moves down from the top, and CurrentBottomY moves up from the page
 * height for the bottom-up helpers.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing;
using Newtonsoft.Json.Linq;
using GenCode128;
using System.Drawing.Drawing2D;
using ZXing;

namespace WebPrinter
{
    public static class LabSampleBarcode
    {
        static PrintDocument printdoc = new PrintDocument();
        static PrintPreviewDialog printd = new PrintPreviewDialog();

        public static string BillNo;
        public static JObject objdata;
        /// <summary>
        /// The number of samples in the current job. Like the page index i, it is a shared static,
        /// so only one job can run at a time.
        /// </summary>
        public static int count = 0;
        static int ccount=0;
        //paper setngs start
        static int CurrentY;
        static int CurrentX,CurrentBottomY;
        static int leftMargin;
        static int rightMargin;
        static int topMargin;
        static int bottomMargin;
        static int InvoiceWidth;
        static int InvoiceHeight;
        /// <summary>
        /// No code in this class reassigns this field, so every position that adds leftaddmar is
        /// left unchanged.
        /// </summary>
        static int leftaddmar = 0;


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
        /// Static initializers run once, the first time the class is used, so edits to these INI
        /// values take effect only in a new process. Each value must be numeric for
        /// Convert.ToInt16, or the class cannot initialize.
        /// </summary>
        public static int cardleft = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "left"));
        public static int cardright = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "right"));
        public static int cardtop = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "top"));
        public static int cardbottom = Convert.ToInt16(Program.INI.Read("BARCODECARDMARGIN", "bottom"));
        public static int barcodeheight = Convert.ToInt16(Program.INI.Read("BARCODE", "height"));
        public static int barcodeleft = Convert.ToInt16(Program.INI.Read("BARCODEITEMGAP", "barcodeleft"));
        public static int barcoderight = Convert.ToInt16(Program.INI.Read("BARCODEITEMGAP", "barcoderight"));
        /// <summary>
        /// Index of the sample to draw on the next page. DrawBill moves it on and resets it to 0
        /// after the last page.
        /// </summary>
        static int i = 0;
        static StringFormat sf = new StringFormat();
        static Graphics graphic;

        /// <summary>
        /// p = 1 opens a maximized preview, and p = 2 prints to Program.printerbarcode. count is
        /// set before either so that DrawBill knows when to stop, which requires sample to be a
        /// JSON array.
        /// </summary>
        public static void PrintPOSInvoice(byte p)
        {
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage); //a print that threw may have left it attached
            printdoc.PrintPage += new PrintPageEventHandler(print_PrintPage);

            //Preview settings
            printd.PrintPreviewControl.AutoZoom = false;
            printd.WindowState = FormWindowState.Maximized;
            printd.PrintPreviewControl.Zoom = 1;
            printd.Document = printdoc;
            printdoc.PrinterSettings.PrinterName = Program.printerbarcode;
            count = ((JArray)objdata["sample"]).Count;
            if (p == 1) printd.ShowDialog();
            else if (p == 2) printdoc.Print();

            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage);
        }

        public static void print_PrintPage(object sender, PrintPageEventArgs e)
        {
            // The margins come from the BARCODEPAGEMARGIN offsets. InvoiceWidth is the printable
            // width minus the PRINMARGINPACKING left and right values, which belong to a separate
            // INI section.
            leftMargin = (int)e.PageSettings.PrintableArea.Left + Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "left"));
            rightMargin = (int)e.PageSettings.PrintableArea.Right - Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "right"));
            topMargin = (int)e.PageSettings.PrintableArea.Top + Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "top"));
            bottomMargin = (int)e.PageSettings.PrintableArea.Bottom - Convert.ToInt16(Program.INI.Read("BARCODEPAGEMARGIN", "bottom"));
            InvoiceWidth = (int)e.PageSettings.PrintableArea.Width - (Convert.ToInt16(Program.INI.Read("PRINMARGINPACKING", "printleft")) + Convert.ToInt16(Program.INI.Read("PRINMARGINPACKING", "printright")));
            InvoiceHeight = (int)e.PageSettings.PrintableArea.Height;
            // Restarts the bottom-up cursor at the page height on every page.
            CurrentBottomY = InvoiceHeight;
            DrawBill(e.Graphics, e);
        }

        static void DrawBill(Graphics g, PrintPageEventArgs e)
        {

            graphic = g;

            // Resets the cursor on every page to the top margin plus the card's top gap and to the
            // left margin. PackMid then adds the card's left gap.
            CurrentY = topMargin + cardtop;
            CurrentX = leftMargin;
            // With 3 samples, the pages draw i = 0, 1 and 2. After the third, i becomes 3,
            // HasMorePages stays false, and i returns to 0, so the next preview or print starts at
            // the first sample again. sample needs at least one entry, because index 0 is read
            // before count is checked.
            PackMid((JObject)objdata["sample"][i]);
            i++;
            if (i < count)
            {
                e.HasMorePages = true;
            }
            else { i = 0; }

        }
        static void PackMid(JObject obj)
        {
            CurrentX = CurrentX + cardleft;
            string location = "";
            // Location rule: a BranchID of "main" uses the company Name, and any other BranchID
            // uses the branch ShortName. A CenterID other than "0" then overrides either with the
            // collection center's ShortName. Example: BranchID "main" with CenterID "4" prints the
            // collection center's short name.
            if (obj["lab_request"]["BranchID"].ToString() == "main")
            {
                location = objdata["company"]["Name"].ToString();
            }
            else
            {
                location = obj["lab_request"]["branch"]["ShortName"].ToString();
            }
            if (obj["lab_request"]["CenterID"].ToString() != "0")
            {
                location = obj["lab_request"]["collection_center"]["ShortName"].ToString();
            }
            // These calls match only the full DrawString overload through their named arguments.
            // The text is therefore left-aligned at CurrentX, and each line moves CurrentY down by
            // its height.
            DrawString(obj["lab_request"]["patient"]["Title"].ToString() + " " + obj["lab_request"]["patient"]["Name"].ToString(), InvoiceFont4bold, leftadd: 0, leftm: 0, newwidth: 0);
            DrawString(obj["lab_request"]["patient"]["Age"].ToString() + " " + obj["lab_request"]["patient"]["DMY"].ToString() + " " + obj["lab_request"]["patient"]["Gender"].ToString() + " - " + location, InvoiceFont4bold, leftadd: 0, leftm: 0, newwidth: 0);
            DrawString(obj["Tube"].ToString(), InvoiceFont4bold, leftadd: 0, leftm: 0, newwidth: 0);
            DrawString(obj["TestCode"].ToString(), InvoiceFont4bold, leftadd: 0, leftm: 0, newwidth: 0);
            CurrentY = CurrentY + 3;
            // Barcode width = InvoiceWidth / Program.barcodecount minus the card and barcode gaps
            // on both sides. For example, width 200, barcodecount 1 and gaps 5+5+10+10 give 170.
            // barcodecount must be non-zero. lineheight is false, so CurrentY does not move here.
            barcode(obj["Barcode"].ToString(), InvoiceWidth / Program.barcodecount - (cardleft + cardright + barcodeleft + barcoderight), barcodeheight, CurrentX + barcodeleft, false);
            // This gap comes from BARCODEITEMGAP/barcode and is read for each label. It must also
            // cover the barcode's own height, because drawing the barcode did not move the cursor.
            CurrentY = CurrentY + Convert.ToInt16(Program.INI.Read("BARCODEITEMGAP", "barcode"));
            // With leftaddmar, leftm and leftadd all 0, x = CurrentX + (InvoiceWidth - text
            // width)/2. CurrentX already includes cardleft, so the centring span is shifted right
            // by that gap.
            DrawString(obj["Barcode"].ToString(), InvoiceFont4bold, leftadd: 0, leftm: 0, align: TextAlign.CENTER, newwidth: 0);
            CurrentY = topMargin;
            
        }

        /// <summary>
        /// Draws a 40-unit QR code 50 in from rightMargin and 5 below the cursor. It then moves
        /// CurrentY down 10 and draws a fixed 150×25 Code 128 at CurrentX beside it. The cursor is
        /// not advanced past the barcode.
        /// </summary>
        static void qrbarcode(string txtcode)
        {
            BarcodeWriter writer = new BarcodeWriter();


            //Image generating for QR
            ZXing.Common.EncodingOptions options = new ZXing.Common.EncodingOptions { Width = 40, Height = 40, Margin = 0, PureBarcode = false };
            options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.H);
            writer.Renderer = new ZXing.Rendering.BitmapRenderer();

            writer.Options = options;
            writer.Format = ZXing.BarcodeFormat.QR_CODE;
            Bitmap qrBitmap = writer.Write(txtcode);

            graphic.DrawImage(qrBitmap, rightMargin - 50, CurrentY + 5, 40, 40);
            
            writer = new BarcodeWriter();
            options = new ZXing.Common.EncodingOptions { Width = 150, Height = 25, Margin = 0, PureBarcode = true };

            writer.Options = options;
            writer.Format = BarcodeFormat.CODE_128;

            Bitmap barcodeBitmap = writer.Write(txtcode);

            CurrentY += 10;
            graphic.DrawImage(barcodeBitmap, CurrentX + leftaddmar, CurrentY, 150, 25);
        }
        /// <summary>
        /// Renders the barcode at three times w and h with no margin or padding, and DrawImage then
        /// scales it into w×h. For example, w 170 and h 30 request a 510×90 bitmap drawn into
        /// 170×30. When cx is 0, the barcode is placed at CurrentX. When lineheight is true, the
        /// cursor moves down by h.
        /// </summary>
        static void barcode(string txtcode, int w, int h, int cx = 0, bool lineheight = true)
        {
            //zxing
            BarcodeWriter writer = new BarcodeWriter();
            ZXing.Common.EncodingOptions options = new ZXing.Common.EncodingOptions{Width = w*3, Height = h*3, Margin = 0, PureBarcode = true, NoPadding=true};
            writer.Options = options;
            writer.Format = BarcodeFormat.CODE_128;

            Bitmap bitmap = writer.Write(txtcode);
            

            graphic.DrawImage(bitmap, cx == 0 ? CurrentX : cx, CurrentY, w, h);
            bitmap.Dispose();
            if (lineheight) CurrentY = CurrentY + h;


        }

        /// <summary>
        /// Draws two rules from the bottom, the first at CurrentBottomY-2 and the second 4 units
        /// higher. BlackPen is solid here because this class sets no dash pattern.
        /// </summary>
        static void SetInvoiceFooter()
        {
            DrawLine(true);
            DrawLine(true);
        }


        static void DrawString(string text, Font font)
        {
            DrawString(text, font, true, TextAlign.LEFT);
        }

        static void DrawString(string text, Font font, int leftadd=0)
        {
            DrawString(text, font, true, TextAlign.LEFT, leftadd: leftadd);
        }

        static void DrawString(string text, Font font, bool lineheight, int leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, leftadd: leftadd);
        }
        static void DrawString(string text, Font font, bool lineheight, bool ismoney, int leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, ismoney, leftadd: leftadd);
        }

        static void DrawString(string text, Font font, bool lineheight)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT);
        }

        static void DrawString(string text, Font font, TextAlign align)
        {
            DrawString(text, font, true, align);
        }

        static void DrawString(string text, Font font, TextAlign align, bool ismoney=false)
        {
            DrawString(text, font, true, align, ismoney);
        }
        static void DrawString(string text, Font font, TextAlign align, bool ismoney = false, int newwidth=0)
        {
            DrawString(text, font, true, align, ismoney, 0, 0, newwidth);
        }
        static void DrawString(string text, Font font, TextAlign align, int leftm, int newwidth=0)
        {
            DrawString(text, font, true, align, false, 0, leftm, newwidth);
        }
        

        /// <summary>
        /// All other overloads forward here. LEFT draws at CurrentX and ignores leftadd and leftm.
        /// CENTER centres within newwidth (or within InvoiceWidth minus leftaddmar when newwidth is
        /// 0) after reserving leftm, then shifts by leftm+leftadd; for example, CurrentX 20, width
        /// 180 and text 60 give 20+60 = 80. RIGHT ends leftadd before that same span's right edge.
        /// ismoney prefixes "Rs. " and formats two decimals, so the text must convert to a double.
        /// </summary>
        static void DrawString(string text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false, int leftadd = 0, int leftm = 0, int newwidth = 0)
        {
            switch (align)
            {
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, BlackBrush, CurrentX, CurrentY);
                    break;
                case TextAlign.CENTER:
                    graphic.DrawString(ismoney ? "Rs. " + string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font, BlueBrush, (CurrentX + leftaddmar) + (((newwidth==0? InvoiceWidth - leftaddmar:newwidth) - leftm - (int)graphic.MeasureString(ismoney ? "Rs. " + string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font).Width) / 2)+leftm+leftadd, CurrentY);
                    break;
                case TextAlign.RIGHT:
                    graphic.DrawString(ismoney ? "Rs. " + string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font, BlackBrush, (CurrentX)  + (newwidth == 0 ? InvoiceWidth - leftaddmar : newwidth) - leftadd - (int)graphic.MeasureString(ismoney ? "Rs. " + string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font).Width, CurrentY);
                    break;
            }
            // The advance uses the height of the raw text, not of the money-formatted string.
            if (lineheight) CurrentY += (int)graphic.MeasureString(text, font).Height;
        }

        /// <summary>
        /// Moves CurrentBottomY up by the text height before drawing, so each call stacks above the
        /// previous one; with lineheight false, the text overlaps the last one. LEFT starts at
        /// leftMargin rather than CurrentX. RIGHT aligns to rightMargin and adds no "Rs. " prefix.
        /// </summary>
        static void DrawStringFromBottom(string text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false, int leftadd = 0, int leftm = 0, int newwidth = 0)
        {
            if (lineheight) CurrentBottomY = CurrentBottomY - (int)graphic.MeasureString(text, font).Height;
            switch (align)
            {
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, BlackBrush, leftMargin + leftadd + leftaddmar, CurrentBottomY);
                    break;
                case TextAlign.CENTER:
                    graphic.DrawString(text, font, BlueBrush, (CurrentX + leftaddmar) + (((newwidth == 0 ? InvoiceWidth - leftaddmar : newwidth) - leftm - (int)graphic.MeasureString(text, font).Width) / 2) + leftm + leftadd, CurrentBottomY);
                    break;
                case TextAlign.RIGHT:
                    graphic.DrawString(ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font, BlackBrush, rightMargin - leftadd - (int)graphic.MeasureString(ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font).Width, CurrentBottomY);
                    break;
            }
            
        }

        /// <summary>
        /// By default, moves 2 down, draws from CurrentX to rightMargin, then moves 2 down again.
        /// frombottom does the same upward on CurrentBottomY.
        /// </summary>
        static void DrawLine(bool frombottom=false)
        {
            if (!frombottom)
            {
                CurrentY += 2;
                graphic.DrawLine(BlackPen, CurrentX + leftaddmar, CurrentY, rightMargin, CurrentY);
                CurrentY += 2;
            }
            else
            {
                CurrentBottomY = CurrentBottomY - 2;
                graphic.DrawLine(BlackPen, (CurrentX + leftaddmar), CurrentBottomY, rightMargin, CurrentBottomY);
                CurrentBottomY = CurrentBottomY - 2;
            }
        }
        static void DrawLineVertical(int x, int y, int h)
        {
            graphic.DrawLine(BlackPen, x, y, x, y + h);
        }

        /// <summary>
        /// Box height is estimated as the wrapped-line count times the line height: (text width /
        /// available width + 1) × text height, rounded up. Example: text 300 wide, width 180 and
        /// height 10 give (1.67+1)×10 = 26.67, which becomes 27. newheight replaces the estimate,
        /// and hightadd extends it. From the bottom, the top sits that estimate above
        /// CurrentBottomY.
        /// </summary>
        static void DrawInBox(string text, StringAlignment align, Font font, bool frombottom = false, int leftadd = 0, float hightadd = 0, int newwidth = 0, int newheight = 0)
        {
            SizeF textsize = graphic.MeasureString(text, font);
            RectangleF rect = new RectangleF((CurrentX + leftaddmar + leftadd), !frombottom ? CurrentY : (float)Math.Ceiling(CurrentBottomY - (textsize.Width / (InvoiceWidth - (leftaddmar + leftadd)) + 1) * textsize.Height), (newwidth > 0 ? newwidth : InvoiceWidth - (leftaddmar + leftadd)), (newheight > 0 ? newheight : (float)Math.Ceiling((textsize.Width / ((newwidth > 0 ? newwidth : InvoiceWidth) - (leftaddmar + leftadd)) + 1) * textsize.Height)) + hightadd);
            // sf is one shared StringFormat. Each call overwrites both alignments before drawing,
            // and the text is always centred vertically in the box.
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = align;
            graphic.DrawString(text, font, Brushes.Black, rect, sf);
            // The outline uses a transparent pen, so no border shows.
            graphic.DrawRectangle(Pens.Transparent, Rectangle.Round(rect));
            // Moves the cursor by the full box height, hightadd included: down from the top, or up
            // from the bottom.
            if (!frombottom) CurrentY = CurrentY + (int)rect.Height;
            else CurrentBottomY = CurrentBottomY - (int)rect.Height;
        }

        /// <summary>
        /// Saves the Graphics state, clears any existing transform, and rotates by -90 so the text
        /// reads bottom to top. The translation is appended after the rotation, so the offsets are
        /// in page coordinates. From its origin, the text runs upward for its width and extends
        /// right for its height.
        /// </summary>
        static void DrawRotatedTextAt(string txt, TextAlignRotated align, Font the_font, int leftadd=0)
        {
            GraphicsState state = graphic.Save();
            graphic.ResetTransform();
            graphic.RotateTransform(-90);
            switch (align)
            {
                case TextAlignRotated.TOPLEFT:
                    // TOPLEFT places the origin one text-width below CurrentY, so the text runs up
                    // and ends at CurrentY. BOTTOMLEFT starts at CurrentY and rises above it.
                    graphic.TranslateTransform(CurrentX, CurrentY + (int)graphic.MeasureString(txt, the_font).Width, MatrixOrder.Append);
                    break;
                case TextAlignRotated.TOPRIGHT:
                    // The right cases put the glyphs' right edge at CurrentX+leftadd-cardright.
                    // TOPRIGHT and BOTTOMRIGHT compute the same origin, so they place the text
                    // identically.
                    graphic.TranslateTransform(CurrentX + leftadd - (cardright + (int)graphic.MeasureString(txt, the_font).Height), CurrentY, MatrixOrder.Append);
                    break;
                case TextAlignRotated.BOTTOMLEFT:
                    graphic.TranslateTransform(CurrentX, CurrentY, MatrixOrder.Append);
                    break;
                case TextAlignRotated.BOTTOMRIGHT:
                    graphic.TranslateTransform(CurrentX + leftadd - (cardright + (int)graphic.MeasureString(txt, the_font).Height), CurrentY, MatrixOrder.Append);
                    break;
            }
            graphic.DrawString(txt, the_font, BlackBrush, 0, 0);
            // Restoring the saved state keeps later drawing unrotated.
            graphic.Restore(state);
        }

    }
}
