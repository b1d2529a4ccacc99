/*
 * Renders a service job card receipt with GDI+ on a custom paper size read from the INI
 * configuration, either in a maximized preview or straight to the bill printer. A caller sets
 * objdata and then calls PrintPOSInvoice, which attaches print_PrintPage to the shared
 * PrintDocument. Each PrintPage event reloads the margins and page size and hands off to DrawBill.
 * DrawBill puts the company and job headers on page 1, the description body unless an earlier page
 * already drew it, and then the footer, which asks for another page when too little height is
 * left. All drawing helpers share the static graphic and the CurrentY cursor, and each advances
 * the cursor by what it drew, so only one receipt can be in progress at a time.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Drawing.Text;
using Newtonsoft.Json.Linq;
using WebPrinter;

namespace TalteZa.Common
{
    public static class JobCardReceipt
    {
        /// <summary>
        /// One document and one preview dialog serve every receipt; only the PrintPage handler is
        /// attached and removed around each print.
        /// </summary>
        private static PrintDocument printdoc = new PrintDocument();
        private static PrintPreviewDialog printd = new PrintPreviewDialog();

        public static string BillNo;
        /// <summary>
        /// Job JSON that must be set before PrintPOSInvoice; drawing reads JobNo, Date, user,
        /// CusID, customer, Description and EstimateValue from it.
        /// </summary>
        public static Newtonsoft.Json.Linq.JObject objdata;

        /// <summary>
        /// Read once when the class is first used; a missing or non-numeric INI value makes
        /// Convert.ToInt16 throw, and the type then fails to initialize.
        /// </summary>
        public static int companyfontsize = Convert.ToInt16(WebPrinter.Program.INI.Read("INVOICEFONTSIZE", "head"));

        private static double totdis = 0;
        
        /// <summary>
        /// Vertical drawing cursor in page units; every helper that draws a row moves it down, so
        /// the order of helper calls is the layout order.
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
        /// Static initializers run in textual order, so companyfontsize above is already loaded
        /// when this font is created.
        /// </summary>
        private static Font ComHeadfont = new Font("Calibri", companyfontsize, FontStyle.Bold);
        private static Font InvTitleFont = new Font("Calibri", 14, FontStyle.Bold);
        private static Font InvSubTitleFont = new Font("Calibri", 12, FontStyle.Regular);
        private static Font InvSubTitleFont2 = new Font("Calibri", 12, FontStyle.Bold);
        private static SolidBrush BlueBrush = new SolidBrush(Color.Black);
        private static SolidBrush BlackBrush = new SolidBrush(Color.Black);
        private static Pen BlackPen = new Pen(Color.Black);

        private static Font InvoiceHeadFont = new Font("Calibri", 9, FontStyle.Bold);
        private static Font InvoiceFont = new Font("Calibri", 9, FontStyle.Regular);
        private static Font UnivofooterFont = new Font("Calibri", 7, FontStyle.Bold);

        private static int invw = Convert.ToInt16(WebPrinter.Program.INI.Read("INVOICE", "width"));

        /// <summary>
        /// Dash pattern applied to BlackPen in SetCompanyHead, which makes every rule drawn by
        /// DrawLine dashed.
        /// </summary>
        private static float[] dash = { 5, 2, 5, 4 };
        private static int i = 0;

        /// <summary>
        /// Pagination state kept between PrintPage events: page counts pages of the current
        /// receipt, and skipbody tells later pages that the description is already drawn.
        /// </summary>
        private static int page = 1;
        private static int skip = 0;
        private static bool skipbody = false;

        private static string[] namearr = WebPrinter.Program.INI.Read("INVOICEITEM", "name").Split('|');
        private static int showitemcode = Convert.ToInt16(WebPrinter.Program.INI.Read("INVOICEITEM", "itemcode"));
        /// <summary>
        /// Shared by every TextInRect call, which overwrites both alignments before drawing.
        /// </summary>
        private static StringFormat sf = new StringFormat();

        /// <summary>
        /// p selects the output: 1 opens the preview, 2 prints to the configured bill printer, and
        /// any other value only sets up and removes the handler.
        /// </summary>
        public static void PrintPOSInvoice(byte p)
        {
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage); //a print that threw may have left it attached
            printdoc.PrintPage += new PrintPageEventHandler(print_PrintPage);

            printd.PrintPreviewControl.AutoZoom = false;
            printd.WindowState = FormWindowState.Maximized;
            printd.PrintPreviewControl.Zoom = 1.0;
            // PaperSize takes hundredths of an inch, so an INI width of 300 gives a page 3 inches
            // wide.
            PaperSize psize = new PaperSize("MyCustomPage", Convert.ToInt16(WebPrinter.Program.INI.Read("INVOICEPAGE", "width")), Convert.ToInt32(WebPrinter.Program.INI.Read("INVOICEPAGE", "height")));
            printdoc.DefaultPageSettings.PaperSize = psize;

            printd.Document = printdoc;
            printdoc.PrinterSettings.PrinterName = WebPrinter.Program.printerbill;

            // Reset before output so state left by an earlier receipt cannot start this one
            // mid-pagination.
            page = 1;
            skip = 0;
            skipbody = false;

            // ShowDialog blocks until the preview closes and raises PrintPage to render the pages;
            // the footer's reset lets a print started from the preview begin again at page 1.
            if (p == 1) printd.ShowDialog();
            else if (p == 2) printdoc.Print();

            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage);
        }

        /// <summary>
        /// Raised once per page, with the margins re-read from the INI file each time. rightMargin
        /// is the page width minus the right setting, so width 300 and printright 10 put the right
        /// edge at x 290.
        /// </summary>
        public static void print_PrintPage(object sender, PrintPageEventArgs e)
        {
            leftMargin = Convert.ToInt16(WebPrinter.Program.INI.Read("PRINMARGIN", "printleft"));
            rightMargin = Convert.ToInt16(WebPrinter.Program.INI.Read("INVOICEPAGE", "width")) - Convert.ToInt16(WebPrinter.Program.INI.Read("PRINMARGIN", "printright"));
            // PrintableArea comes from the printer in hundredths of an inch; 5 units are kept
            // inside its top and bottom.
            topMargin = (int)e.PageSettings.PrintableArea.Top + 5;
            bottomMargin = (int)e.PageSettings.PrintableArea.Bottom - 5;
            InvoiceWidth = Convert.ToInt16(WebPrinter.Program.INI.Read("INVOICEPAGE", "width"));
            InvoiceHeight = Convert.ToInt16(WebPrinter.Program.INI.Read("INVOICEPAGE", "height"));

            DrawBill(e.Graphics, e);
        }

        private static void DrawBill(Graphics g, PrintPageEventArgs e)
        {
            // Reset first so the page ends unless SetInvoiceFooter asks for more.
            e.HasMorePages = false;
            // Must be assigned before any helper runs, since every helper draws through this
            // static Graphics.
            graphic = g;
            CurrentY = topMargin;
            CurrentX = leftMargin;

            // Headers appear only on the first page; later pages start at the top margin.
            if (page == 1)
            {
                SetCompanyHead(g);
                SetInvoiceHead();
            }
            // skipbody is set when the footer overflowed, so the following page carries only the
            // footer.
            if (!skipbody)
                SetInvoiceData(e);

            if (!e.HasMorePages)
            {
                SetInvoiceFooter(e);
            }
        }

        private static void SetCompanyHead(Graphics g)
        {
            CurrentY = topMargin;
            CurrentX = leftMargin;

            BlackPen.DashPattern = dash;
            // The logo is centered on the page: with leftMargin 10, InvoiceWidth 280 and width 100
            // it is drawn at x 10 + 140 − 50 = 100. Image.FromFile throws when img\logo.png is
            // absent under the base directory, and the image is disposed right after drawing.
            if (WebPrinter.Program.INI.Read("COMPANY", "logo") == "1")
            {
                int height = Convert.ToInt16(WebPrinter.Program.INI.Read("INVOICELOGO", "height"));
                int width = Convert.ToInt16(WebPrinter.Program.INI.Read("INVOICELOGO", "width"));
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                Image logo = Image.FromFile(AppDomain.CurrentDomain.BaseDirectory + "img\\logo.png");
                g.DrawImage(logo, CurrentX + (InvoiceWidth / 2 - width / 2), CurrentY, width, height);
                logo.Dispose();
                CurrentY += height;
            }

            // Company name, web and phone rows are drawn unconditionally; name2, sub and address
            // are drawn only when their INI values are non-empty.
            DrawString(WebPrinter.Program.INI.Read("COMPANY", "name"), ComHeadfont, TextAlign.CENTER);

            string str = WebPrinter.Program.INI.Read("COMPANY", "name2");
            if (str != "")
            {
                DrawString(str, ComHeadfont, TextAlign.CENTER);
            }
            str = WebPrinter.Program.INI.Read("COMPANY", "sub");
            if (str != "")
            {
                DrawString(WebPrinter.Program.INI.Read("COMPANY", "sub"), InvTitleFont, TextAlign.CENTER);
            }
            str = WebPrinter.Program.INI.Read("COMPANY", "address");
            if (str != "")
            {
                DrawString(str, InvoiceFont, TextAlign.CENTER);
            }
            DrawString(WebPrinter.Program.INI.Read("COMPANY", "web"), InvoiceFont, TextAlign.CENTER);
            DrawString(WebPrinter.Program.INI.Read("COMPANY", "tp"), InvoiceFont, TextAlign.CENTER);

            // The header note can be long, so it goes through TextInRect, which wraps it and
            // reserves an estimated height.
            str = WebPrinter.Program.INI.Read("NOTE", "head");
            if (str != "")
            {
                TextInRect(str, 0, System.Drawing.StringAlignment.Center);
            }

            CurrentY += 5;
        }

        private static void SetInvoiceHead()
        {
            DrawString("SERVICE JOB CARD RECEIPT", InvTitleFont, TextAlign.CENTER);
            DrawLine();
            // The job number is drawn with lineheight false so the cursor stays put and the
            // right-aligned date lands on the same row; the right-aligned call then advances the
            // cursor.
            DrawString("BILL NO : #" + objdata["JobNo"], InvoiceFont, false);
            // DateTime.Parse throws on an unparseable Date; the format gives the year, the
            // abbreviated month name and the day.
            DrawString(DateTime.Parse(objdata["Date"].ToString()).ToString("yyyy-MMM-dd"), InvoiceFont, true, TextAlign.RIGHT, false, 0);
            CurrentY += 2;
            // The user key must be present; a JSON null skips the cashier name, while the time
            // still prints on that row.
            if (objdata["user"].Type != JTokenType.Null) DrawString("CASHIER-" + objdata["user"]["firstname"], InvoiceFont, false);
            DrawString(DateTime.Parse(objdata["Date"].ToString()).ToString("h:mm:ss tt"), InvoiceFont, true, TextAlign.RIGHT, false, 0);

            DrawLine();

            // The customer block needs a non-empty CusID. It then reads Name, Address and Tp from
            // the customer object, printing Address and Tp only when they are non-empty.
            if (objdata["CusID"].ToString() != "")
            {
                JToken cus = objdata["customer"];
                DrawString(cus["Name"].ToString(), InvoiceFont, true);
                if (cus["Address"].ToString() != "") DrawString(cus["Address"].ToString(), InvoiceFont, true);
                if (cus["Tp"].ToString() != "") DrawString(cus["Tp"].ToString(), InvoiceFont, true);
                DrawLine();
            }
        }

        /// <summary>
        /// Draws a heading, then the description wrapped by TextInRect between two rules; an empty
        /// description leaves just the heading and the rules.
        /// </summary>
        private static void SetInvoiceData(PrintPageEventArgs e)
        {
            CurrentY += 2;

            DrawString("DESCRIPTION", InvoiceHeadFont, true);
            DrawLine();
            if (objdata["Description"].ToString() != "")
            {
                TextInRect(objdata["Description"].ToString(), 0, StringAlignment.Near);
                CurrentY += 2;
            }

            DrawLine();
        }

        private static void SetInvoiceFooter(PrintPageEventArgs e)
        {
            // 205 units are reserved for the total and credit rows. With InvoiceHeight 1100 and
            // CurrentY 950, 950 + 205 = 1155 exceeds the page, so the footer moves to page 2,
            // whose DrawBill skips the headers and the body.
            if (CurrentY + 205 > InvoiceHeight)
            {
                page++;
                e.HasMorePages = true;
                skipbody = true;
            }
            else
            {
                e.HasMorePages = false;
                DrawString("TOTAL AMOUNT Rs.", InvoiceHeadFont, true, TextAlign.CENTER);
                // ismoney formats the value with two decimals, so 1500 prints as 1500.00; leftadd
                // plays no part in centered text.
                DrawString(Convert.ToDouble(objdata["EstimateValue"]).ToString(), InvTitleFont, true, TextAlign.CENTER, true, 1);

                DrawLine();

                CurrentY += 2;

                DrawString("System By Mivetec Solutions", UnivofooterFont, TextAlign.CENTER);
                DrawString("www.mivetec.example", UnivofooterFont, TextAlign.CENTER);
                DrawString("000 0000000", UnivofooterFont, TextAlign.CENTER);

                DrawLine();

                // Reset so the next receipt, or a second render of this one from the preview,
                // starts at page 1.
                page = 1;
                skip = 0;
                skipbody = false;
            }
        }

        /// <summary>
        /// Draws the InvNo value as a 75-unit QR code near the right edge, with a vertical rule to
        /// its left. It then draws the same value as a Code 128 barcode InvoiceWidth − 100 wide
        /// below it and moves the cursor past both. Error correction level H keeps the QR code
        /// readable when a large share of it is damaged.
        /// </summary>
        private static void qrbarcode()
        {
            var barcodeWriter = new ZXing.BarcodeWriter();
            var options = new ZXing.Common.EncodingOptions
            {
                Width = 75,
                Height = 75,
                Margin = 0,
                PureBarcode = false
            };
            options.Hints.Add(ZXing.EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.H);
            barcodeWriter.Renderer = new ZXing.Rendering.BitmapRenderer();
            barcodeWriter.Options = options;
            barcodeWriter.Format = ZXing.BarcodeFormat.QR_CODE;
            Bitmap bitmap = barcodeWriter.Write(objdata["InvNo"].ToString());
            graphic.DrawImage(bitmap, rightMargin - 85, CurrentY + 5, 75, 75);
            DrawLineVertical(rightMargin - 100, CurrentY, 85);


            barcodeWriter = new ZXing.BarcodeWriter();
            options = new ZXing.Common.EncodingOptions
            {
                Width = InvoiceWidth - 100,
                Height = 75,
                Margin = 0,
                PureBarcode = true
            };
            barcodeWriter.Options = options;
            barcodeWriter.Format = ZXing.BarcodeFormat.CODE_128;
            bitmap = barcodeWriter.Write(objdata["InvNo"].ToString());
            // The barcode is drawn 65 units high after a 10-unit gap, then the cursor moves 72
            // units to clear it before the closing rule.
            CurrentY += 10;
            graphic.DrawImage(bitmap, CurrentX, CurrentY, InvoiceWidth - 100, 65);
            CurrentY += 72;
            DrawLine();
        }

        /// <summary>
        /// These overloads all forward to the six-parameter DrawString and fill in left alignment,
        /// no money formatting and no offset where not given. Calls with only text and font bind
        /// here, since C# prefers an overload that leaves no optional parameter defaulted.
        /// </summary>
        private static void DrawString(String text, Font font)
        {
            DrawString(text, font, true, TextAlign.LEFT, false, 0);
        }
        private static void DrawString(String text, Font font, int leftadd = 0)
        {
            DrawString(text, font, true, TextAlign.LEFT, false, leftadd);
        }
        private static void DrawString(String text, Font font, bool lineheight, int leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, false, leftadd);
        }
        private static void DrawString(String text, Font font, bool lineheight, bool ismoney, int leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, ismoney, leftadd);
        }
        private static void DrawString(String text, Font font, bool lineheight)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, false, 0);
        }
        private static void DrawString(String text, Font font, TextAlign align, bool ismoney = false)
        {
            DrawString(text, font, true, align, ismoney);
        }
        static Graphics graphic;
        private static void DrawString(String text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false, int leftadd = 0)
        {
            switch (align)
            {
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, BlackBrush, leftMargin + leftadd, CurrentY);
                    break;
                case TextAlign.CENTER:
                    graphic.DrawString((ismoney ? string.Format("{0:0.00}", (Convert.ToDouble(text))) : text), font, BlueBrush,
                        CurrentX + (InvoiceWidth - (int)graphic.MeasureString((ismoney ? string.Format("{0:0.00}", (Convert.ToDouble(text))) : text), font).Width) / 2, CurrentY);
                    break;
                case TextAlign.RIGHT:
                    graphic.DrawString((ismoney ? string.Format("{0:0.00}", (Convert.ToDouble(text))) : text), font, BlackBrush,
                        rightMargin - leftadd - (int)graphic.MeasureString(ismoney ? string.Format("{0:0.00}", (Convert.ToDouble(text))) : text, font).Width, CurrentY);
                    break;
            }
            // Advances by the measured height of the raw text, not of the money-formatted string.
            if (lineheight) CurrentY += (int)graphic.MeasureString(text, font).Height;
        }

        private static void DrawLineVertical(int x, int y, int h)
        {
            graphic.DrawLine(BlackPen, x, y, x, y + h);
        }
        /// <summary>
        /// Leaves 2 units above and below the rule, so each call adds 4 to CurrentY.
        /// </summary>
        private static void DrawLine()
        {
            CurrentY += 2;
            graphic.DrawLine(BlackPen, CurrentX, CurrentY, rightMargin, CurrentY);
            CurrentY += 2;
        }
        /// <summary>
        /// When the text is wider than InvoiceWidth − leftadd, the box height is the ratio of the
        /// two widths times one line plus 10 units; a text 560 wide in 280 units with a 20-unit
        /// line reserves 2 × 30 = 60. The text is centered vertically in that box, and the cursor
        /// moves by the whole box height.
        /// </summary>
        private static void TextInRect(string txt, int leftadd = 10, StringAlignment align = StringAlignment.Center)
        {
            SizeF textSize = graphic.MeasureString(txt, InvoiceFont);

            RectangleF rect = new RectangleF(CurrentX + leftadd, CurrentY, InvoiceWidth, (textSize.Width > (InvoiceWidth - leftadd) ? (textSize.Width / (InvoiceWidth - leftadd)) * (textSize.Height + 10) : textSize.Height));
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = align;
            graphic.DrawString(txt, InvoiceFont, System.Drawing.Brushes.Black, rect, sf);
            CurrentY += (int)rect.Height;
        }
        /// <summary>
        /// Uses the stock solid black pen, not the dashed BlackPen.
        /// </summary>
        private static void DrawBox(int x, int y, int w, int h)
        {
            graphic.DrawRectangle(System.Drawing.Pens.Black, x, y, w, h);
        }
    }

    internal enum Alignment { None, Left, Center, Right };
}
