/*
 * Prints a one-page cashier cash summary from the JSON in objdata: a header, one row per banknote
 * or coin value with its count and line total, then total, cash, difference, optional credit and a
 * signature line. The caller fills objdata and calls PrintPOSInvoice, which hooks print_PrintPage
 * to the shared PrintDocument. print_PrintPage works out the margins for the page and DrawBill
 * then draws the header and the body. All drawing helpers share the static graphic and the
 * CurrentY cursor: each draw writes at the cursor and most then move it down, so the order of
 * calls is the order on paper.
 */
namespace WebPrinter
{
    using System;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Windows.Forms;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using ZXing;

    public static class CashierSummarize
    {
        public static string BillNo;
        /// <summary>
        /// Read only while a page is drawn, so it must be set before PrintPOSInvoice. The keys used
        /// are Date, branch, BranchID, user.firstname, M plus each denomination, Total, Cash and
        /// Credit.
        /// </summary>
        public static JObject objdata;
        /// <summary>
        /// Top edge of the next row; draws from the top write here and then usually move it down by
        /// the text height.
        /// </summary>
        private static int CurrentY;
        private static int CurrentX;
        /// <summary>
        /// Cursor for drawing upward from the bottom: DrawStringFromBottom, DrawLine(true) and
        /// DrawInBox with frombottom move it up before or after each draw.
        /// </summary>
        private static int CurrentBottomY;
        private static int leftMargin;
        private static int rightMargin;
        private static int topMargin;
        private static int bottomMargin;
        private static int InvoiceWidth;
        private static int InvoiceHeight;
        /// <summary>
        /// Set by DrawBill at the start of every page; every helper below draws through it, so they
        /// only work inside a PrintPage pass.
        /// </summary>
        private static Graphics graphic;

        private static PrintDocument printdoc = new PrintDocument();
        private static PrintPreviewDialog printd = new PrintPreviewDialog();
        public static int count = 0;
        private static int ccount = 0;
        //////////////Fonts////////////////////////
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
        private static Font InvoiceFont5 = new Font("Calibri", 4, FontStyle.Regular);
        private static Font InvoiceFont6 = new Font("Calibri", 6, FontStyle.Bold);
        private static Font InvoiceFont7 = new Font("Calibri", 5, FontStyle.Regular);
        private static Font InvoiceFont8bold = new Font("Calibri", 7, FontStyle.Bold);
        private static Font InvoiceFontHigh = new Font("Calibri", 15, FontStyle.Bold);
        private static Font UnivofooterFont = new Font("Calibri", 8, FontStyle.Bold);
        private static float[] dash = new float[] { 5, 2, 5, 4 };
        private static int i = 0;
        private static StringFormat sf = new StringFormat();
        /// <summary>
        /// Starts at 0. It is added to the x of every left, centered and line draw, and taken off
        /// the width used for centering.
        /// </summary>
        private static int leftaddmar = 0;
        /// <summary>
        /// Each entry is printed, forms the objdata key "M" + value, and is converted to Int16 for
        /// the row total, so entries must be whole numbers within Int16 range.
        /// </summary>
        private static string[] denominations = new string[] {"5000", "1000", "500", "100", "50", "20", "10", "5", "2", "1"};

        /// <summary>
        /// p = 1 opens a maximized preview at 100% zoom and p = 2 sends straight to
        /// Program.printerbill; any other value sets everything up but prints nothing.
        /// </summary>
        public static void PrintPOSInvoice(byte p)
        {
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage); //a print that threw may have left it attached
            printdoc.PrintPage += new PrintPageEventHandler(print_PrintPage);
            printd.PrintPreviewControl.AutoZoom = false;
            printd.WindowState = FormWindowState.Maximized;
            printd.PrintPreviewControl.Zoom = 1.0;
            printd.Document = printdoc;
            printdoc.PrinterSettings.PrinterName = Program.printerbill;
            if (p == 1)
                printd.ShowDialog();
            else if (p == 2)
                printdoc.Print();
            // Removing the handler once ShowDialog or Print returns, after the pages are drawn,
            // stops it from stacking on the next call.
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage);

        }

        public static void print_PrintPage(object sender, PrintPageEventArgs e)
        {
            // The INI offsets must parse as Int16. Example: printable left 10 with printleft "5"
            // gives leftMargin 15; printable right 290 with printright "10" gives rightMargin 280.
            leftMargin = (int)e.PageSettings.PrintableArea.Left + Convert.ToInt16(Program.INI.Read("PRINMARGIN", "printleft"));
            rightMargin = (int)e.PageSettings.PrintableArea.Right - Convert.ToInt16(Program.INI.Read("PRINMARGIN", "printright"));
            topMargin = (int)e.PageSettings.PrintableArea.Top + 5;
            bottomMargin = (int)e.PageSettings.PrintableArea.Bottom - 5;
            // InvoiceWidth is the whole printable width and does not subtract the INI offsets, so
            // centering and the W/2 columns below use it unchanged.
            InvoiceWidth = (int)e.PageSettings.PrintableArea.Width;
            InvoiceHeight = (int)e.PageSettings.PrintableArea.Height;
            DrawBill(e.Graphics, e);
        }

        private static void DrawBill(Graphics g, PrintPageEventArgs e)
        {
            graphic = g;
            // Subtracting 5 undoes the 5 added to topMargin, so the first row starts at the
            // printable top. Resetting here means every page or preview redraw starts at the top.
            CurrentY = topMargin - 5;
            CurrentX = leftMargin;
            SetInvoiceHead();            
            SetInvoiceData(e);
        }

        private static void SetInvoiceHead()
        {
            DrawString("CASHIER CASH SUMMARIZE", InvTitleFont, TextAlign.CENTER);
            DrawLine();
            // When branch is a JSON null, BranchID is printed in place of the branch name.
            JToken branch = objdata["branch"];
            
            // The date text is parsed with the current culture and printed as four-digit year,
            // short month name and two-digit day.
            DrawString("DATE : " + DateTime.Parse(objdata["Date"].ToString()).ToString("yyyy-MMM-dd"), InvSubTitleFont2, true, TextAlign.LEFT);
            DrawString("Branch : " + (branch.Type == JTokenType.Null ? objdata["BranchID"] : branch["Name"]), InvSubTitleFont2);
            DrawString("CASHIER : " + objdata["user"]["firstname"], InvSubTitleFont2);
            DrawLine();
        }

        private static void SetInvoiceData(PrintPageEventArgs e)
        {
            // Each row draws four pieces without moving the cursor, and only the fifth, the row
            // total, moves down a line.
            CurrentY += 2;
            for (int i = 0; i < denominations.Length; i++)
            {
                // Columns for W = InvoiceWidth = 280: the value is at the left margin, "X" is
                // centered in a 20-wide slot at CurrentX + 63, the count in a 40-wide slot at
                // CurrentX + 93, and "=" in a 20-wide slot at CurrentX + 146.
                DrawString(denominations[i], InvTitleFont, false, TextAlign.LEFT, false, 0, 0, InvoiceWidth / 3-40);
                DrawString("X", InvTitleFont, false, TextAlign.CENTER,false, InvoiceWidth / 3-30, 0,20);
                DrawString(objdata["M" + denominations[i]].ToString(), InvTitleFont, false, TextAlign.CENTER, false, InvoiceWidth / 3 , 0, 40);
                DrawString("=", InvTitleFont, false, TextAlign.CENTER, false, InvoiceWidth / 3 * 2-40, 0,20);
                // The two Int16 values multiply as int, so 5000 × 7 = 35000 does not overflow.
                // ismoney prints it as 35000.00, right-aligned at rightMargin.
                DrawString((Convert.ToInt16(denominations[i]) * Convert.ToInt16(objdata["M" + denominations[i]].ToString())).ToString(), InvTitleFont, true, TextAlign.RIGHT, true);
                CurrentY += 2; 
            }
            DrawLine();
            // Label and value pairs split the width at W/2: the label ends at x = W/2, and the
            // value, drawn with a line advance, ends at x = W.
            DrawString("TOTAL", InvTitleFont, false, TextAlign.RIGHT, false, 0, 0, InvoiceWidth / 2);
            DrawString(objdata["Total"].ToString(), InvTitleFont, true, TextAlign.RIGHT, true, InvoiceWidth / 2, 0, InvoiceWidth / 2);
            DrawString("CASH", InvTitleFont, false, TextAlign.RIGHT, false, 0, 0, InvoiceWidth / 2);
            DrawString(objdata["Cash"].ToString(), InvTitleFont, true, TextAlign.RIGHT, true, InvoiceWidth / 2, 0, InvoiceWidth / 2);
            DrawLine();            
            DrawString("DIFFERENCE", InvTitleFont, false, TextAlign.RIGHT, false, 0, 0, InvoiceWidth / 2);
            // Total 1500 and Cash 1450.5 give "49.50", which is parsed again and reformatted by
            // the ismoney path.
            DrawString(string.Format("{0:0.00}",Convert.ToDouble(objdata["Total"].ToString()) - Convert.ToDouble(objdata["Cash"].ToString())), InvTitleFont, true, TextAlign.RIGHT, true, InvoiceWidth / 2, 0, InvoiceWidth / 2);
            DrawLine();
            // The credit row and its rule are drawn only when Credit parses to more than zero.
            if (Convert.ToDouble(objdata["Credit"].ToString())>0)
            {
                DrawString("CREDIT SALE", InvTitleFont, false, TextAlign.RIGHT, false, 0, 0, InvoiceWidth / 2);
                DrawString(string.Format("{0:0.00}", Convert.ToDouble(objdata["Credit"].ToString())), InvTitleFont, true, TextAlign.RIGHT, true, InvoiceWidth / 2, 0, InvoiceWidth / 2);
                DrawLine();
            }
            CurrentY += 15; 
            // The signature label and the print time under it both end at x = W/2 + 20. The
            // 15-unit gaps around them leave room to sign.
            DrawString("SIGNATURE : ", InvSubTitleFont2, true, TextAlign.RIGHT, false, 0, 0, InvoiceWidth / 2 + 20);
            DrawString(DateTime.Now.ToString("yyyy-MMM-dd HH:mm:ss") , InvoiceFontr, true, TextAlign.RIGHT, false, 0, 0, InvoiceWidth / 2 + 20);
            CurrentY += 15;
            DrawLine();
        }
        /// <summary>
        /// Draws a 75×75 QR code at error level H, scaled down to 20×20 near the right margin, then
        /// a 200×20 Code 128 of the same text drawn at 150×20 at the left, 10 below the cursor.
        /// After it CurrentY has moved down only 10.
        /// </summary>
        private static void qrbarcode(string txtcode)
        {
            BarcodeWriter barcode = new BarcodeWriter();
            ZXing.Common.EncodingOptions options = new ZXing.Common.EncodingOptions { Width = 75, Height = 75, Margin = 0, PureBarcode = false };
            options.Hints.Add(ZXing.EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.H);
            barcode.Renderer = new ZXing.Rendering.BitmapRenderer();
            barcode.Options = options;
            barcode.Format = ZXing.BarcodeFormat.QR_CODE;
            Bitmap bitmap = barcode.Write(txtcode);
            graphic.DrawImage(bitmap, rightMargin - 40, CurrentY + 10, 20, 20);

            barcode = new BarcodeWriter();
            options = new ZXing.Common.EncodingOptions { Width = 200, Height = 20, Margin = 0, PureBarcode = true };
            barcode.Options = options;
            barcode.Format = ZXing.BarcodeFormat.CODE_128;
            bitmap = barcode.Write(txtcode);
            CurrentY += 10;
            graphic.DrawImage(bitmap, CurrentX + leftaddmar, CurrentY, 150, 20);
        }

        /// <summary>
        /// Draws a 75×75 QR code 200 in from the right margin, a 85-high vertical rule at
        /// rightMargin - 100, and then a Code 128 of the same text (W - 100 wide, 65 high) at the
        /// left. CurrentY ends 82 lower.
        /// </summary>
        private static void barcode(string txtcode)
        {
            BarcodeWriter barcode = new BarcodeWriter();
            ZXing.Common.EncodingOptions options = new ZXing.Common.EncodingOptions { Width = 75, Height = 75, Margin = 0, PureBarcode = false };
            options.Hints.Add(ZXing.EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.H);
            barcode.Renderer = new ZXing.Rendering.BitmapRenderer();
            barcode.Options = options;
            barcode.Format = ZXing.BarcodeFormat.QR_CODE;
            Bitmap bitmap = barcode.Write(txtcode);
            graphic.DrawImage(bitmap, rightMargin - 200, CurrentY + 5, 75, 75);
            DrawLineVertical(rightMargin - 100, CurrentY, 85);

            barcode = new BarcodeWriter();
            options = new ZXing.Common.EncodingOptions { Width = InvoiceWidth - 100, Height = 75, Margin = 0, PureBarcode = true };
            barcode.Options = options;
            barcode.Format = ZXing.BarcodeFormat.CODE_128;
            bitmap = barcode.Write(txtcode);
            CurrentY += 10;
            graphic.DrawImage(bitmap, CurrentX, CurrentY, InvoiceWidth - 100, 65);
            CurrentY += 72;
        }

        /// <summary>
        /// Draws two rules stacked upward from CurrentBottomY.
        /// </summary>
        private static void SetInvoiceFooter()
        {
            DrawLine(true);
            DrawLine(true);
        }

        /// <summary>
        /// These overloads only fill in defaults and forward to the full DrawString below. Unless
        /// lineheight is given they move to the next line.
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
        /// leftadd shifts left text right, and moves right-aligned text in from the margin. leftm
        /// and newwidth set the slot used for centering, and newwidth also fixes the right edge for
        /// right-aligned text.
        /// </summary>
        private static void DrawString(string text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false, int leftadd = 0, int leftm = 0, int newwidth = 0)
        {
            switch (align)
            {
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, BlackBrush, leftMargin + leftadd + leftaddmar, CurrentY);
                    break;
                case TextAlign.CENTER:
                    // Centers within a slot of newwidth, or InvoiceWidth - leftaddmar when 0.
                    // Example: title 180 wide, W = 280 gives x = CurrentX + (280 - 180) / 2 =
                    // CurrentX + 50.
                    graphic.DrawString(text, font, BlueBrush, CurrentX + leftaddmar + ((newwidth == 0 ? InvoiceWidth - leftaddmar : newwidth) - leftm - (int)graphic.MeasureString(text, font).Width) / 2 + leftm + leftadd, CurrentY);
                    break;
                case TextAlign.RIGHT:
                    // The right edge is rightMargin - leftadd when newwidth is 0, else leftadd +
                    // newwidth. With ismoney the text must parse as a number and is shown with two
                    // decimals.
                    graphic.DrawString(ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font, BlackBrush, (newwidth == 0 ? rightMargin - leftadd : leftadd + newwidth) - (int)graphic.MeasureString((ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text), font).Width, CurrentY);
                    break;
            }
            // The advance uses the measured height of the raw text in this font, so bigger fonts
            // give taller rows.
            if (lineheight)
                CurrentY += (int)graphic.MeasureString(text, font).Height;
        }
        /// <summary>
        /// Moves the bottom cursor up first and then draws, so each later call lands above the one
        /// before. Right-aligned text here ignores newwidth.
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
                    graphic.DrawString(ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font, BlackBrush, rightMargin - leftadd - (int)graphic.MeasureString((ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text), font).Width, CurrentBottomY);
                    break;
            }
        }

        /// <summary>
        /// Leaves a 2-unit gap on each side of the rule, so every line moves the cursor by 4, down
        /// or up.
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

        private static void DrawInBox(string text, StringAlignment align, Font font, bool frombottom = false, int leftadd = 0, float hightadd = 0)
        {
            SizeF strSize = graphic.MeasureString(text, font);
            // The box height is a rough line count times the text height. Example: text 500 wide,
            // available width 280, height 15 gives ceil((500/280 + 1) × 15) = 42. From the bottom,
            // the box is placed about that far above CurrentBottomY.
            RectangleF newRect = new RectangleF(CurrentX + leftaddmar + leftadd, !frombottom ? CurrentY : (float)Math.Ceiling(CurrentBottomY - (strSize.Width / (InvoiceWidth - (leftaddmar + leftadd)) + 1) * strSize.Height), InvoiceWidth - (leftaddmar + leftadd), (float)Math.Ceiling((strSize.Width / (InvoiceWidth - (leftaddmar + leftadd)) + 1) * strSize.Height) + hightadd);
            // Far vertical alignment puts the text at the bottom of the box. The shared
            // StringFormat is changed on every call.
            sf.LineAlignment = StringAlignment.Far;
            sf.Alignment = align;
            graphic.DrawString(text, font, Brushes.Black, newRect, sf);
            graphic.DrawRectangle(Pens.Transparent, Rectangle.Round(newRect));
            // The cursor moves by the whole box height, down from the top or up from the bottom.
            if (!frombottom) CurrentY += (int)newRect.Height; else CurrentBottomY -= (int)newRect.Height;
        }
    }
}
