/*
 * Prints a single exchange receipt: the logo, company name, web and phone from the INI file, an
 * "EXCHANGE RECEIPT" title, the date and invoice number from objdata, then a QR code and a Code
 * 128 barcode of the invoice number and an INI note. PrintPOSInvoice attaches print_PrintPage,
 * previews or prints, and detaches it again. Each page event derives margins from the printer's
 * printable area plus INI offsets, then DrawBill runs the header, title and footer steps in order.
 * All helpers share the static Graphics and the CurrentY cursor. objdata must hold Date and InvNo
 * before printing.
 */
using GenCode128;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Windows.Forms;
using WebPrinter;
using ZXing;
using ZXing.Common;
using ZXing.QrCode.Internal;
using ZXing.Rendering;

namespace TalteZa.Common
{
    public static class POSExchangeGeneration
    {

        #region "Public Variables"

        public static string BillNo;
        /// <summary>
        /// Must contain "Date", in a form DateTime.Parse accepts, and "InvNo", which feeds the
        /// large heading and both barcodes.
        /// </summary>
        public static JObject objdata;


        #endregion

        #region "Regional Variables"

        /// <summary>
        /// Reused across calls; only the PrintPage subscription is added and removed per print.
        /// </summary>
        private static PrintDocument printdoc = new PrintDocument();
        private static PrintPreviewDialog printd = new PrintPreviewDialog();


        private static int CurrentY; //Maintains the last Y position so far
        private static int CurrentX;

        private static int leftMargin;
        private static int rightMargin;
        private static int topMargin;
        private static int bottomMargin;
        private static int InvoiceWidth;
        private static int InvoiceHeight;

        //Graphics Fonts

        private static Font ComHeadfont = new Font("Calibri", 20, FontStyle.Bold);
        private static Font InvTitleFont = new Font("Calibri", 14, FontStyle.Bold);
        private static Font InvSubTitleFont = new Font("Calibri", 12, FontStyle.Regular);
        private static Font InvSubTitleFont2 = new Font("Calibri", 12, FontStyle.Bold);
        private static SolidBrush BlueBrush = new SolidBrush(Color.Black);
        private static SolidBrush BlackBrush = new SolidBrush(Color.Black);
        /// <summary>
        /// SetCompanyHead gives this pen a dash pattern, so all rules here are dashed.
        /// </summary>
        private static Pen BlackPen = new Pen(Color.Black);

        private static Font InvoiceHeadFont = new Font("Calibri", 9, FontStyle.Bold);
        private static Font InvoiceFont = new Font("Calibri", 9, FontStyle.Regular);
        private static Font UnivofooterFont = new Font("Calibri", 8, FontStyle.Bold);


        /// <summary>
        /// Dash and gap lengths in pen widths: 5 on, 2 off, 5 on, 4 off.
        /// </summary>
        private static float[] dash = { 5, 2, 5, 4 };
        private static int i = 0;


        #endregion


        #region "Multi Page Printing"


        /// <summary>
        /// No paper size is set, so the printer's default page applies. p == 1 previews, p == 2
        /// prints, and any other value prints nothing.
        /// </summary>
        public static void PrintPOSInvoice(byte p)
        {
            // Delegate equality compares target and method, so this fresh instance removes any
            // earlier subscription.
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage); //a print that threw may have left it attached
            printdoc.PrintPage += new PrintPageEventHandler(print_PrintPage);
            printd.PrintPreviewControl.AutoZoom = false;
            printd.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            printd.PrintPreviewControl.Zoom = 1.0;
            printd.Document = printdoc;
            printdoc.PrinterSettings.PrinterName = Program.printerbill;

            if (p == 1)
                printd.ShowDialog();
            else if (p == 2)
                printdoc.Print();

            // ShowDialog and Print both block until rendering is done, so the handler is not
            // needed after this.
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage);

        }

        public static void print_PrintPage(object sender, PrintPageEventArgs e)
        {

            // Margins are offsets inside the printable area: Left 5 with printleft 10 gives 15,
            // and Right 280 with printright 10 gives 270.
            leftMargin = (int)e.PageSettings.PrintableArea.Left + Convert.ToInt16(Program.INI.Read("PRINMARGIN", "printleft"));
            rightMargin = (int)e.PageSettings.PrintableArea.Right - Convert.ToInt16(Program.INI.Read("PRINMARGIN", "printright"));
            topMargin = (int)e.PageSettings.PrintableArea.Top + 5;
            bottomMargin = (int)e.PageSettings.PrintableArea.Bottom - 5;
            // Width is the printable width, used for centering, the note's wrap width and the
            // barcode size.
            InvoiceWidth = (int)e.PageSettings.PrintableArea.Width;
            InvoiceHeight = (int)e.PageSettings.PrintableArea.Height;
            DrawBill(e.Graphics, e);

        }

        #endregion

        #region "Bill Drawing"
        /// <summary>
        /// HasMorePages is left at its default of false, so the receipt is one page.
        /// </summary>
        private static void DrawBill(Graphics g, PrintPageEventArgs e)
        {
            // Set before any helper runs, because all drawing goes through this field.
            graphic = g;
            SetCompanyHead(g);//Print Company Header   
            SetInvoiceHead(); //Print Invoice Details
            SetInvoiceData(); //Print Invoice Data
            SetInvoiceFooter(); //Footer Printing
        }

        /// <summary>
        /// The cursor is reset here rather than in DrawBill, so this step must run first.
        /// </summary>
        private static void SetCompanyHead(Graphics g)
        {
            //Print Company Logo
            CurrentY = topMargin;
            CurrentX = leftMargin;
            BlackPen.DashPattern = dash;

            g.InterpolationMode = InterpolationMode.High;
            // The logo is drawn unconditionally; Image.FromFile throws if img\logo.png is missing
            // under the application base directory.
            Image img = Image.FromFile(AppDomain.CurrentDomain.BaseDirectory + @"img\logo.png");
            // The 120×120 logo is centered: left 15 and width 270 give x = 15 + 75 = 90. The
            // cursor then advances 110.
            g.DrawImage(img, CurrentX + (InvoiceWidth - 120) / 2, CurrentY + 5, 120, 120);
            img.Dispose();
            CurrentY += 110;

            /* Print Company Name, Web, Telephone */
            DrawString(Program.INI.Read("COMPANY", "name"), InvTitleFont, TextAlign.CENTER);
            DrawString(Program.INI.Read("COMPANY", "web"), InvoiceFont, TextAlign.CENTER);
            DrawString(Program.INI.Read("COMPANY", "tp"), InvoiceFont, TextAlign.CENTER);
            CurrentY += 5;
        }

        private static void SetInvoiceHead()
        {
            DrawString("EXCHANGE RECEIPT", InvTitleFont, TextAlign.CENTER);
            DrawLine();
            CurrentY += 5;

            // Parsed with the current culture and reprinted as year, abbreviated month name and
            // day.
            DrawString(DateTime.Parse(objdata["Date"].ToString()).ToString("yyyy-MMM-dd"), InvoiceFont, true, TextAlign.CENTER, false);
            CurrentY += 5;

            DrawString(objdata["InvNo"].ToString(), ComHeadfont, TextAlign.CENTER);

            DrawLine();
        }

        private static void SetInvoiceData()
        {

        }

        private static void SetInvoiceFooter()
        {

            // Barcodes come first, so the note starts below them at the cursor qrbarcode leaves.
            qrbarcode();

            //Print Note
            string sNote = Program.INI.Read("NOTE", "exchange");

            SizeF tsize = graphic.MeasureString(sNote, InvoiceFont);
            // Estimated height is (width ratio + 1) line heights: a note 540 wide on a 270 width
            // with a line height of 14 gives (2 + 1) × 14 = 42.
            RectangleF textLabel = new RectangleF(CurrentX, CurrentY, InvoiceWidth, ((tsize.Width / InvoiceWidth) + 1) * tsize.Height);  //set rectangular bounds. 
            // sf is shared, so both alignments are set before use; the note is centered both ways
            // in its box.
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = StringAlignment.Center;
            graphic.DrawString(sNote, InvoiceFont, Brushes.Black, textLabel, sf);

            CurrentY += (int)textLabel.Height;
        

            DrawLine();

        }
        #endregion

        #region "EXTRA FUNCTIONS"


        /// <summary>
        /// Encodes InvNo as a 75×75 QR code at the right and a Code 128 barcode at the left, side
        /// by side with a vertical rule between them. Both bitmaps are disposed after drawing.
        /// </summary>
        private static void qrbarcode()
        {

            //QR CODE
            var writer = new BarcodeWriter();
            EncodingOptions options = new EncodingOptions
            {
                Width = 75,
                Height = 75,
                Margin = 0,
                PureBarcode = false
            };
            // Level H allows about 30% of the QR symbol to be damaged and still decode.
            options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H);
            writer.Renderer = new BitmapRenderer();
            writer.Options = options;
            writer.Format = BarcodeFormat.QR_CODE;
            var result = writer.Write(objdata["InvNo"].ToString());
            graphic.DrawImage(result, rightMargin - 85, CurrentY + 5, 75, 75);
            result.Dispose();

            // The rule sits 100 in from the right margin, left of the QR image placed at
            // rightMargin - 85.
            DrawLineVertical(rightMargin - 100, CurrentY, 85);

            //Barcode
            writer = new BarcodeWriter();
            options = new EncodingOptions
            {
                Width = InvoiceWidth - 100,
                Height = 75,
                Margin = 0,
                PureBarcode = true
            };
            writer.Options = options;
            writer.Format = BarcodeFormat.CODE_128;
            result = writer.Write(objdata["InvNo"].ToString());

            CurrentY += 10;
            // Drawn 65 high from a 75-high bitmap, squeezing it vertically.
            graphic.DrawImage(result, CurrentX, CurrentY, InvoiceWidth - 100, 65);
            result.Dispose();

            // The total advance is 10 + 72 = 82, enough to clear the QR code drawn 5 below the
            // start with a height of 75.
            CurrentY += 72;

            DrawLine();

        }
        #endregion

        #region "Draw Functions"
        private static void DrawString(string text, Font font)
        {
            DrawString(text, font, true, TextAlign.LEFT, false, 0);
        }
        private static void DrawString(string text, Font font, int leftadd = 0)
        {
            DrawString(text, font, true, TextAlign.LEFT, false, leftadd);
        }
        /// <summary>
        /// A call like DrawString(text, font, false, 0) binds here because the int matches exactly;
        /// otherwise a literal 0 could convert to TextAlign.
        /// </summary>
        private static void DrawString(string text, Font font, bool lineheight, int leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, false, leftadd);
        }
        private static void DrawString(string text, Font font, bool lineheight, bool ismoney, int leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, ismoney, leftadd);
        }
        private static void DrawString(string text, Font font, bool lineheight)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, false, 0);
        }
        private static void DrawString(string text, Font font, TextAlign align, bool ismoney = false)
        {
            DrawString(text, font, true, align, ismoney, 0);
        }
        private static void DrawString(string text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false, int leftadd = 0)
        {
            switch (align)
            {
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, BlackBrush, leftMargin + leftadd, CurrentY);
                    break;
                case TextAlign.CENTER:
                    graphic.DrawString(text, font, BlueBrush, CurrentX + (InvoiceWidth - (int)graphic.MeasureString(text, font).Width) / 2, CurrentY);
                    break;
                case TextAlign.RIGHT:
                    graphic.DrawString(ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font, BlackBrush, rightMargin - leftadd - (int)graphic.MeasureString(ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font).Width, CurrentY);
                    break;
            }

            // With lineheight false, the cursor stays put and the next call draws on the same row.
            if (lineheight)
                CurrentY += (int)graphic.MeasureString(text, font).Height;
        }

        /// <summary>
        /// Draws a dashed vertical line without moving the cursor.
        /// </summary>
        private static void DrawLineVertical(int x, int y, int h)
        {
            graphic.DrawLine(BlackPen, x, y, x, y + h);
        }
        #endregion



        /// <summary>
        /// Advances CurrentY by 4 in total, with the rule centered in that gap and running from
        /// CurrentX to rightMargin.
        /// </summary>
        private static void DrawLine()
        {
            CurrentY += 2;
            graphic.DrawLine(BlackPen, CurrentX, CurrentY, rightMargin, CurrentY);
            CurrentY += 2;
        }

        /// <summary>
        /// Assigned by DrawBill on each page event; it is only valid during that event.
        /// </summary>
        private static Graphics graphic;
        private static StringFormat sf = new StringFormat();


    }
}
