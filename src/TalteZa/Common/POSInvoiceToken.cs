/*
 * Prints a receipt-sized invoice token from the JSON in objdata: a centred company header read
 * from the INI file, the invoice date, number and optional seller, the net total, and a QR code
 * plus Code 128 barcode that both encode the invoice number. PrintPOSInvoice attaches
 * print_PrintPage to a shared PrintDocument and then previews or prints it. print_PrintPage
 * derives the margins from the page's printable area and calls DrawBill. DrawBill runs the
 * sections top to bottom; each one draws at the shared CurrentY cursor and moves it down, so their
 * order decides the layout. objdata must be set before printing, and because all state is static,
 * calls must not overlap.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing;
using Newtonsoft.Json.Linq;
using GenCode128;
using System.Drawing.Drawing2D;
using ZXing;
using WebPrinter;

namespace TalteZa.Common
{
    public static class POSInvoiceToken
    {
        /// <summary>
        /// The process keeps one document and one preview dialog, so the handler is detached after
        /// each job; otherwise the next call would attach it a second time.
        /// </summary>
        static PrintDocument printdoc = new PrintDocument();
        static PrintPreviewDialog printd = new PrintPreviewDialog();

        public static string BillNo;
        public static JObject objdata;
        //paper setngs start
        static int CurrentY;
        /// <summary>
        /// The cursor and page bounds below are in hundredths of an inch, which is the default unit
        /// of the printer Graphics. print_PrintPage refills them on every page, and all the drawing
        /// helpers read them.
        /// </summary>
        static int CurrentX;
        static int leftMargin;
        static int rightMargin;
        static int topMargin;
        static int bottomMargin;
        static int InvoiceWidth;
        static int InvoiceHeight;

        static Font ComHeadfont = new Font("Calibri", 20, FontStyle.Bold);
        static Font ComHeadfont2 = new Font("Calibri", 16, FontStyle.Bold);
        static Font InvTitleFont = new Font("Calibri", 14, FontStyle.Bold);

        static Font InvSubTitleFont = new Font("Calibri", 12, FontStyle.Regular);
        static Font InvSubTitleFont2 = new Font("Calibri", 12, FontStyle.Bold);
        static SolidBrush BlueBrush = new SolidBrush(Color.Black);
        static SolidBrush BlackBrush = new SolidBrush(Color.Black);
        static Pen BlackPen = new Pen(Color.Black);
        static Font InvoiceHeadFont = new Font("Calibri", 9, FontStyle.Bold);
        static Font InvoiceFont = new Font("Calibri", 9, FontStyle.Regular);
        static Font UnivofooterFont = new Font("Calibri", 8, FontStyle.Bold);
        /// <summary>
        /// SetCompanyHead gives these dash lengths to BlackPen, so every rule and vertical line
        /// drawn after it is dashed.
        /// </summary>
        static float[] dash = { 5, 2, 5, 4 };


        static int i = 0;
        static StringFormat sf = new StringFormat();
        static Graphics graphic;

        /// <summary>
        /// p picks the mode: 1 opens a maximized preview at 100% zoom, and 2 prints straight to
        /// Program.printerbill. Any other value shows and prints nothing, but the handler is still
        /// detached.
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
            printdoc.PrinterSettings.PrinterName = Program.printerbill;

            // ShowDialog returns only when the preview is closed, and PrintDocument.Print renders
            // synchronously, so the handler can be removed right after either one.
            if (p == 1) printd.ShowDialog();
            else if (p == 2) printdoc.Print();

            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage);
        }

        public static void print_PrintPage(object sender, PrintPageEventArgs e)
        {
            // The left and right margins are the printable area shrunk by the PRINMARGIN offsets
            // from the INI file, and those values must be numeric for Convert.ToInt16. Top and
            // bottom use a fixed inset of 5.
            leftMargin = (int)e.PageSettings.PrintableArea.Left + Convert.ToInt16(Program.INI.Read("PRINMARGIN", "printleft"));
            rightMargin = (int)e.PageSettings.PrintableArea.Right - Convert.ToInt16(Program.INI.Read("PRINMARGIN", "printright"));
            topMargin = (int)e.PageSettings.PrintableArea.Top + 5;
            bottomMargin = (int)e.PageSettings.PrintableArea.Bottom - 5;
            // InvoiceWidth is the full printable width, not the width between the adjusted
            // margins, and centred text is laid out across it.
            InvoiceWidth = (int)e.PageSettings.PrintableArea.Width;
            InvoiceHeight = (int)e.PageSettings.PrintableArea.Height;

            DrawBill(e.Graphics, e);
        }

        static void DrawBill(Graphics g, PrintPageEventArgs e)
        {
            // Stored in a field so the helpers can draw without being passed the Graphics; it is
            // valid only during the current page event.
            graphic = g;
            SetCompanyHead(g);
            SetInvoiceHead();//bill details
            SetInvoiceData();
            SetInvoiceFooter();
        }

        static void SetCompanyHead(Graphics g)
        {
            // Moves the cursor back to the top-left corner, so this must run first on every page;
            // without it a later render would start where the previous one ended.
            CurrentY = topMargin;
            CurrentX = leftMargin;

            BlackPen.DashPattern = dash;
            g.InterpolationMode = InterpolationMode.High;

            //Print page header
            DrawString(Program.INI.Read("COMPANY", "name"), InvTitleFont, TextAlign.CENTER);
            DrawString(Program.INI.Read("COMPANY", "web"), InvoiceFont, TextAlign.CENTER);
            DrawString(Program.INI.Read("COMPANY", "tp"), InvoiceFont, TextAlign.CENTER);
            CurrentY += 5;
        }


        static void SetInvoiceHead()
        {
            DrawString("INVOICE TOKEN", InvTitleFont, TextAlign.CENTER);
            DrawLine();

            CurrentY += 5;
            // Date must be text that DateTime.Parse accepts under the current culture. It is
            // reprinted as year, abbreviated month name and day, joined by hyphens.
            DrawString(DateTime.Parse(objdata["Date"].ToString()).ToString("yyyy-MMM-dd"), InvoiceFont, leftadd:0 , align: TextAlign.CENTER);

            CurrentY += 5;
            DrawString(objdata["InvNo"].ToString(), ComHeadfont, TextAlign.CENTER);
            // sales_emp may be JSON null, which leaves the seller block out; when it is an object,
            // its Name is shown. The key itself must exist, because a missing key gives a C# null
            // and the Type check would throw.
            string sellemp = (objdata["sales_emp"].Type == JTokenType.Null ? "" : objdata["sales_emp"]["Name"].ToString());
            if (sellemp != "")
            {
                CurrentY += 5;
                DrawString("Seller", InvoiceFont, leftadd: 0, align: TextAlign.CENTER);
                DrawString(sellemp, ComHeadfont2, TextAlign.CENTER);
            }
            DrawLine();
        }

        static void SetInvoiceData()
        {
            CurrentY += 5;
            DrawString("Net Total. LKR", InvoiceFont,leftadd:0,align:TextAlign.CENTER);
            // ismoney reformats the value to two decimals, so 1250.5 prints as 1250.50. NetTotal
            // must therefore convert to a double.
            DrawString(objdata["NetTotal"].ToString(), ComHeadfont, align: TextAlign.CENTER, ismoney: true);

            
            DrawLine();
        }

        static void SetInvoiceFooter()
        {
            qrbarcode();
        }

        /// <summary>
        /// The QR code and the barcode share one band. The QR code sits at the right edge behind a
        /// vertical rule, and the Code 128 barcode fills the left. CurrentY moves only after both
        /// are drawn.
        /// </summary>
        static void qrbarcode()
        {
            BarcodeWriter writer = new BarcodeWriter();


            //Image generating for QR
            ZXing.Common.EncodingOptions options = new ZXing.Common.EncodingOptions{Width = 75, Height = 75, Margin = 0, PureBarcode = false};
            options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.H);
            writer.Renderer = new ZXing.Rendering.BitmapRenderer();

            writer.Options = options;
            writer.Format = ZXing.BarcodeFormat.QR_CODE;
            Bitmap qrBitmap = writer.Write(objdata["InvNo"].ToString());
            
            // The 75-unit square starts 85 in from rightMargin and 5 below the cursor. It
            // therefore ends at CurrentY+80, inside the 10+72 advance made further down.
            graphic.DrawImage(qrBitmap, rightMargin - 85, CurrentY + 5, 75, 75);
            qrBitmap.Dispose();
            // The divider sits 15 units left of the QR code and is 85 tall.
            DrawLineVertical(rightMargin - 100, CurrentY, 85);

            writer = new BarcodeWriter();
            // A width of InvoiceWidth-100 leaves room for the QR column. PureBarcode leaves out
            // the human-readable text under the bars.
            options = new ZXing.Common.EncodingOptions { Width = InvoiceWidth - 100, Height = 75, Margin = 0, PureBarcode = true};
            
            writer.Options = options;
            writer.Format = BarcodeFormat.CODE_128;

            Bitmap barcodeBitmap = writer.Write(objdata["InvNo"].ToString());

            CurrentY += 10;
            // The image is rendered 75 tall but drawn 65 tall, so it is compressed vertically to
            // fit the band.
            graphic.DrawImage(barcodeBitmap, CurrentX, CurrentY, InvoiceWidth - 100, 65);
            barcodeBitmap.Dispose();
            CurrentY += 72;

            DrawLine();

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

        static void DrawString(string text, Font font, TextAlign align, bool ismoney=false)
        {
            DrawString(text, font, true, align, ismoney);
        }

        /// <summary>
        /// All other overloads forward here. LEFT ignores CurrentX and starts at leftMargin plus
        /// leftadd. CENTER centres across InvoiceWidth from CurrentX, or within newwidth from
        /// CurrentX+leftadd when newwidth is positive. RIGHT ends the text leftadd before
        /// rightMargin. Example for CENTER with CurrentX 10, InvoiceWidth 280 and text 100 wide: x
        /// = 10 + (280-100)/2 = 100.
        /// </summary>
        static void DrawString(string text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false, int leftadd = 0, int newwidth = 0)
        {
            switch (align)
            {
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, BlackBrush, leftMargin + leftadd, CurrentY);
                    break;
                case TextAlign.CENTER:
                    graphic.DrawString(ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font, BlueBrush, newwidth > 0 ? (CurrentX + leftadd) + (newwidth / 2 - (int)graphic.MeasureString(ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font).Width / 2) : CurrentX + ((InvoiceWidth - (int)graphic.MeasureString(ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font).Width) / 2), CurrentY);
                    break;
                case TextAlign.RIGHT:
                    graphic.DrawString(ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font, BlackBrush, rightMargin - leftadd - (int)graphic.MeasureString(ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font).Width, CurrentY);
                    break;
            }
            // The advance uses the height of the raw text, not of the money-formatted string. With
            // lineheight false, the next string draws on the same line.
            if (lineheight) CurrentY += (int)graphic.MeasureString(text, font).Height;
        }

        static void DrawLineVertical(int x, int y, int h)
        {
            graphic.DrawLine(BlackPen, x, y, x, y + h);
        }

        static void DrawLine()
        {
            // Leaves 2 units above and below each rule, which runs from CurrentX to rightMargin.
            CurrentY += 2;
            graphic.DrawLine(BlackPen, CurrentX, CurrentY, rightMargin, CurrentY);
            CurrentY += 2;
        }

    }
}
