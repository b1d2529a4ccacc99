/*
 * Prints packing stickers for a stock item from a JSON object, to a print preview or straight to
 * the sticker printer, with one or more identical pages per job. PrintPOSInvoice attaches
 * print_PrintPage to the shared PrintDocument. For each page, print_PrintPage works out the
 * margins and label area from the printable area plus INI offsets, then DrawBill lays out the
 * page. Layout goes through static cursors: CurrentY moves down as PackMid and the DrawString
 * helpers draw, CurrentBottomY moves up as footer text is stacked from the bottom, and leftaddmar
 * shifts x positions right. objdata and count must be set before printing, and every field is
 * static and shared across calls.
 */
using System;
using System.Drawing.Printing;
using Newtonsoft.Json.Linq;
using System.Drawing;
using System.Windows.Forms;
using ZXing;
using ZXing.QrCode.Internal;

namespace WebPrinter
{
    public static class POSPackingGeneration
    {
        public static string BillNo;
        /// <summary>
        /// Source for every printed field. PackMid and SetCompanyHead index into product_master,
        /// stock_master, ManufactureDate, ExpirDate, Retail and Type, so a missing key ends in an
        /// exception partway through the page.
        /// </summary>
        public static JObject objdata;
        /// <summary>
        /// One document and one preview dialog serve every call.
        /// </summary>
        static PrintDocument printdoc = new PrintDocument();
        static PrintPreviewDialog printd = new PrintPreviewDialog();
        /// <summary>
        /// CurrentY is the next row drawn top-down, and CurrentBottomY is the upper edge of text
        /// stacked upward from the label bottom. CurrentX is set to leftMargin on each page.
        /// </summary>
        static int CurrentY = 0, CurrentX = 0, ccount = 0, CurrentBottomY = 0;
        /// <summary>
        /// Pages to print per job. DrawBill checks it only after drawing, so 0 or 1 still gives one
        /// page.
        /// </summary>
        public static int count = 0;
        /// <summary>
        /// print_PrintPage recomputes these on every page from the printable area and the INI
        /// offsets.
        /// </summary>
        static int leftMargin, rightMargin, topMargin, bottomMargin, InvoiceWidth, InvoiceHeight;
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
        static Font InvoiceFont5 = new Font("Calibri", 4, FontStyle.Regular);
        static Font InvoiceFont6 = new Font("Calibri", 6, FontStyle.Bold);
        static Font InvoiceFont7 = new Font("Calibri", 5, FontStyle.Regular);
        static Font InvoiceFont8bold = new Font("Calibri", 7, FontStyle.Bold);

        static Font InvoiceFontHigh = new Font("Calibri", 15, FontStyle.Bold);
        static Font UnivofooterFont = new Font("Calibri", 8, FontStyle.Bold);
        static Font drawFont = new Font("Nirmala UI", 9, FontStyle.Bold);

        static float[] dash = { 5, 2, 5, 4 };
        /// <summary>
        /// Pages drawn so far in the current job. It is reset by PrintPOSInvoice and again when
        /// DrawBill finishes the last page.
        /// </summary>
        static int i = 0;
        /// <summary>
        /// Shared with DrawInBox, which overwrites its alignments on each call.
        /// </summary>
        static StringFormat sf = new StringFormat();
        /// <summary>
        /// Horizontal indent added to x positions by the draw helpers. It is reset to 80 per page,
        /// and SetCompanyHead and PackMid change it for a while and then restore it.
        /// </summary>
        static int leftaddmar = 80;

        /// <summary>
        /// Loaded once, when the class is first used, from the img folder under the application
        /// base directory. If the file is missing, the type initializer throws and no member of the
        /// class can be used.
        /// </summary>
        static System.Drawing.Image tag1 = System.Drawing.Image.FromFile(AppDomain.CurrentDomain.BaseDirectory + "img\\tag-1.jpg");
        /// <summary>
        /// Extra indent added while the tag image sits at the left, although the image itself is
        /// drawn 60 wide.
        /// </summary>
        static int tagsize = 50;

        /// <summary>
        /// Lays out one page and decides whether another follows. With count = 3, pages 1 and 2 set
        /// HasMorePages, and page 3 stops the job and resets i for the next one.
        /// </summary>
        static void DrawBill(Graphics g, PrintPageEventArgs e)
        {
            // The helpers draw through this static reference, so it must be set before any of them
            // runs.
            graphic = g;
            CurrentY = topMargin - 5;
            CurrentX = leftMargin;
            leftaddmar = 80;
            PackMid(g);
            // SetCompanyHead draws after PackMid, so its logo is painted over anything PackMid
            // placed in the same area.
            SetCompanyHead(g);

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
        /// <summary>
        /// Graphics of the page being printed; it only holds a usable surface during a PrintPage
        /// callback.
        /// </summary>
        static Graphics graphic;

        /// <summary>
        /// Draws the logo down the left edge, the item code under it, and the company lines stacked
        /// upward from the label bottom. The logo size comes from InvoiceHeight: on a label 100
        /// high it is 30 wide and 60 tall, starting at y 20.
        /// </summary>
        static void SetCompanyHead(Graphics g)
        {
            Image logo = Image.FromFile(AppDomain.CurrentDomain.BaseDirectory + "img\\logo-2.jpg");
            g.DrawImage(logo, CurrentX, 20, InvoiceHeight / 2 - 20, InvoiceHeight - 40);
            // The logo is reopened on every page and disposed here, so the image file is not held
            // open between pages.
            logo.Dispose();
            CurrentY = InvoiceHeight - 20;
            // With the indent at 0 and newwidth 90, the item code is centred in the first 90 units
            // from CurrentX, below the logo. The indent goes back to 80 straight after.
            leftaddmar = 0;
            DrawString("Item Code : " + objdata["stock_master"]["ItemCode"].ToString(), InvoiceFont3bold, false, TextAlign.CENTER, false, 0, 0, 90);
            leftaddmar = 80;
            // Each call moves CurrentBottomY up before drawing, so these lines stack upward: tp
            // ends up lowest and the name highest.
            DrawStringFromBottom(Program.INI.Read("COMPANY", "tp"), InvoiceFont4, true, TextAlign.CENTER);
            DrawStringFromBottom(Program.INI.Read("COMPANY", "reg"), InvoiceFont4, true, TextAlign.CENTER);
            DrawStringFromBottom(Program.INI.Read("COMPANY", "web"), InvoiceFont4, true, TextAlign.CENTER);
            DrawStringFromBottom(Program.INI.Read("COMPANY", "name"), InvoiceFont3bold, true, TextAlign.CENTER);
            // Leaves a 10-unit gap above the name for anything drawn from the bottom later on the
            // page.
            CurrentBottomY -= 10;
        }


        /// <summary>
        /// Fills the label body top-down: product name, tag image, a two-column grid of dates,
        /// price and net weight beside the tag, then the item-code barcodes and the ingredients
        /// box. CurrentY is reset here, so the layout does not depend on earlier drawing.
        /// </summary>
        static void PackMid(Graphics g)
        {
            CurrentY = topMargin - 5;
            CurrentY += 15;
            DrawString(objdata["product_master"]["Name"].ToString(), drawFont, TextAlign.CENTER);
            CurrentY += 5;
            g.DrawImage(tag1, leftaddmar, CurrentY, 60, 60);
            // The columns must start right of the tag, so the indent grows by tagsize here and
            // shrinks back afterwards. Each column is (InvoiceWidth - leftaddmar) / 2 wide. For
            // example, with InvoiceWidth 300 and indent 130, each column is 85 wide. A 40-wide
            // text then centres at CurrentX + 152 on the left, and at CurrentX + 237 on the right,
            // where leftadd shifts it by one column.
            leftaddmar += tagsize;
            // The left-column call does not advance CurrentY and the right-column call does, so
            // each pair shares one row.
            DrawString("M.F.D/නි.දි.", InvoiceFont8bold, false, TextAlign.CENTER, false, 0, 0, (InvoiceWidth - leftaddmar) / 2);
            // Raises the right-hand label 2 units above the left one on the same row.
            CurrentY -= 2;
            DrawString("Price/උ.සි.මි", InvoiceFont8bold, true, TextAlign.CENTER, false, (InvoiceWidth - leftaddmar) / 2, 0, (InvoiceWidth - leftaddmar) / 2);
            // The date is parsed with the current culture and printed as year, upper-case
            // abbreviated month and day.
            DrawString(DateTime.Parse(objdata["ManufactureDate"].ToString()).ToString("yyyy MMM dd").ToUpper(), InvoiceFont8bold, false, TextAlign.CENTER, false, 0, 0, (InvoiceWidth - leftaddmar) / 2);
            // Retail is shown with two decimals.
            DrawString("Rs. " + String.Format("{0:0.00}", objdata["Retail"]), InvoiceFont3bold, true, TextAlign.CENTER, false, (InvoiceWidth - leftaddmar) / 2, 0, (InvoiceWidth - leftaddmar) / 2);
            CurrentY += 5;
            DrawString("E.X.D/ක.ඉ.දි", InvoiceFont8bold, false, TextAlign.CENTER, false, 0, 0, (InvoiceWidth - leftaddmar) / 2);
            DrawString("Net.Wt/ශුද්ධ බර", InvoiceFont8bold, true, TextAlign.CENTER, false, (InvoiceWidth - leftaddmar) / 2, 0, (InvoiceWidth - leftaddmar) / 2);
            // Pulls the value row 2 units closer to its labels.
            CurrentY -= 2;
            DrawString(DateTime.Parse(objdata["ExpirDate"].ToString()).ToString("yyyy MMM dd").ToUpper(), InvoiceFont3, false, TextAlign.CENTER, false, 0, 0, (InvoiceWidth - leftaddmar) / 2);
            DrawString(objdata["Type"].ToString() + " ±", InvoiceFont3, true, TextAlign.CENTER, false, (InvoiceWidth - leftaddmar) / 2, 0, (InvoiceWidth - leftaddmar) / 2);
            leftaddmar -= tagsize;
            // qrbarcode draws 10 below this and advances CurrentY by 10. With CurrentY at Y before
            // this line, the 20-high Code 128 spans Y+5 to Y+25, and the 25 added after it puts
            // the ingredients box at Y+30.
            CurrentY -= 5;
            qrbarcode(objdata["stock_master"]["ItemCode"].ToString());
            CurrentY += 25;
            // DrawInBox sizes the box for the wrapped text and moves CurrentY below it.
            DrawInBox(objdata["product_master"]["Ingredients"].ToString(), StringAlignment.Center, InvoiceFont7);

        }
        /// <summary>
        /// p picks the output: 1 opens a maximised preview at 100% zoom, 2 prints straight to the
        /// printer named in Program.printersticker, and any other value prints nothing. i is reset
        /// so DrawBill counts pages from zero.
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
            if (p == 1)
                printd.ShowDialog();
            else if (p == 2)
                printdoc.Print();
            // Detaching after the job means the next call attaches the handler exactly once.
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage);
        }
        public static void print_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Margins come from the printable area plus the PRINMARGINPACKING offsets, and
            // Convert.ToInt16 throws if an offset is not numeric. For example, a printable area
            // from 0 to 300 with printleft 10 and printright 5 gives leftMargin 10, rightMargin
            // 295 and InvoiceWidth 285.
            leftMargin = ((int)e.PageSettings.PrintableArea.Left + Convert.ToInt16(Program.INI.Read("PRINMARGINPACKING", "printleft")));
            rightMargin = ((int)e.PageSettings.PrintableArea.Right - Convert.ToInt16(Program.INI.Read("PRINMARGINPACKING", "printright")));
            // topMargin is 5 below the printable top, but DrawBill and PackMid start CurrentY at
            // topMargin - 5, which is the printable top itself.
            topMargin = ((int)e.PageSettings.PrintableArea.Top) + 5;
            bottomMargin = ((int)e.PageSettings.PrintableArea.Bottom) - 5;
            InvoiceWidth = (int)e.PageSettings.PrintableArea.Width - (Convert.ToInt16(Program.INI.Read("PRINMARGINPACKING", "printleft")) + Convert.ToInt16(Program.INI.Read("PRINMARGINPACKING", "printright")));
            InvoiceHeight = (int)e.PageSettings.PrintableArea.Height;
            // The bottom cursor restarts at the full printable height on each page, so stacked
            // footer text does not carry over between pages.
            CurrentBottomY = InvoiceHeight;
            DrawBill(e.Graphics, e);
        }

        /// <summary>
        /// When invoice_order_pay is present, draws an invoice header. It has the invoice number
        /// and net total in two halves split by a vertical line, then the Type line and the
        /// customer tracking code, with each block closed by a rule. In that case RefInv, InvNo,
        /// Type and customer_order.Barcode must also exist. The Remarks label is drawn in either
        /// case, 10 units in, without advancing CurrentY.
        /// </summary>
        private static void SetInvoiceData()
        {
            var pay = objdata["invoice_order_pay"];
            var cus = objdata["customer_order"];
            if (pay != null)
            {
                // newwidth InvoiceWidth / 2 centres this on the left half. The right-half calls
                // below pass leftm = InvoiceWidth / 2 and newwidth 0 instead, so they centre
                // between the midpoint and the right edge.
                DrawString((objdata["RefInv"].ToString() != "" ? "EXCHANGE " : "") + "INVOICE NO", InvoiceFont, false, TextAlign.CENTER, false, 0, 0, InvoiceWidth / 2);
                // The divider is as tall as one label line plus one number line, so it spans both
                // rows.
                DrawLineVertical(InvoiceWidth / 2, CurrentY, (int)graphic.MeasureString("A", InvoiceFont).Height + (int)graphic.MeasureString("A", InvoiceFontHigh).Height);
                DrawString("NET TOTAL", InvoiceFont, true, TextAlign.CENTER, false, 0, InvoiceWidth / 2, 0);
                DrawString(objdata["InvNo"].ToString(), InvoiceFontHigh, false, TextAlign.CENTER, false, 0, 0, InvoiceWidth / 2);
                DrawString("LKR " + String.Format("{0:0.00}", pay["NetTotal"]), InvoiceFontHigh, true, TextAlign.CENTER, false, 0, InvoiceWidth / 2, 0);
                DrawLine();
                CurrentY += 3;
                DrawString(objdata["Type"].ToString(), InvoiceFont, TextAlign.CENTER);
                CurrentY += 2;
                DrawLine();
                DrawString("TRACKING NO", InvoiceFont, TextAlign.CENTER);
                DrawString(cus["Barcode"].ToString(), InvTitleFont, TextAlign.CENTER);
                DrawLine();
            }
            DrawString("Remarks  : ", InvoiceFont2, false, 10);
        }
        /// <summary>
        /// Draws the code twice. The first is a QR with high error correction, generated at 75 by
        /// 75 and scaled to 20 by 20 near rightMargin. The second is a Code 128 strip without text,
        /// generated at 200 by 20 and drawn 150 by 20 at the indent. Both bitmaps are disposed
        /// after drawing, and CurrentY ends 10 lower.
        /// </summary>
        static void qrbarcode(string txtcode)
        {

            ZXing.BarcodeWriter barcode = new ZXing.BarcodeWriter();
            var options = new ZXing.Common.EncodingOptions()
            {
                Width = 75,
                Height = 75,
                Margin = 0,
                PureBarcode = false
            };
            options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H);
            barcode.Renderer = new ZXing.Rendering.BitmapRenderer();
            barcode.Options = options;
            barcode.Format = ZXing.BarcodeFormat.QR_CODE;

            Bitmap img = barcode.Write(txtcode);

            graphic.DrawImage(img, rightMargin - 40, CurrentY + 10, 20, 20);
            img.Dispose();

            barcode = new ZXing.BarcodeWriter();
            var options2 = new ZXing.Common.EncodingOptions()
            {
                Width = 200,
                Height = 20,
                Margin = 0,
                PureBarcode = true
            };

            barcode.Options = options2;
            barcode.Format = ZXing.BarcodeFormat.CODE_128;

            Bitmap img2 = barcode.Write(txtcode);

            CurrentY += 10;
            graphic.DrawImage(img2, CurrentX + leftaddmar, CurrentY, 150, 20);
            img2.Dispose();

        }
        /// <summary>
        /// Larger layout: a 75-unit QR placed 200 left of rightMargin and a divider at rightMargin
        /// - 100. A Code 128 strip InvoiceWidth - 100 wide is then drawn 65 high from CurrentX.
        /// CurrentY ends 82 lower (10 then 72).
        /// </summary>
        static void barcode(string txtcode)
        {
            ZXing.BarcodeWriter barcode = new ZXing.BarcodeWriter();
            var options = new ZXing.Common.EncodingOptions()
            {
                Width = 75,
                Height = 75,
                Margin = 0,
                PureBarcode = false
            };
            options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H);
            barcode.Renderer = new ZXing.Rendering.BitmapRenderer();
            barcode.Options = options;
            barcode.Format = ZXing.BarcodeFormat.QR_CODE;

            Bitmap img = barcode.Write(txtcode);
            graphic.DrawImage(img, rightMargin - 200, CurrentY + 5, 75, 75);
            DrawLineVertical(rightMargin - 100, CurrentY, 85);

            barcode = new ZXing.BarcodeWriter();
            var options2 = new ZXing.Common.EncodingOptions()
            {
                Width = InvoiceWidth - 100,
                Height = 75,
                Margin = 0,
                PureBarcode = true
            };

            barcode.Options = options2;
            barcode.Format = ZXing.BarcodeFormat.CODE_128;

            Bitmap img2 = barcode.Write(txtcode);
            CurrentY += 10;
            graphic.DrawImage(img2, CurrentX, CurrentY, InvoiceWidth - 100, 65);
            CurrentY += 72;
        }
        /// <summary>
        /// Two rules stacked from the bottom, drawn at CurrentBottomY - 2 and - 6; the cursor ends
        /// 8 higher.
        /// </summary>
        static void SetInvoiceFooter()
        {
            DrawLine(true);
            DrawLine(true);
        }

        /// <summary>
        /// These overloads only fill defaults and forward to the full DrawString. leftadd is an
        /// extra x offset, and newwidth is a column width used for centring.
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
        /// Draws at CurrentY, and when lineheight is true moves CurrentY down by the text's
        /// measured height. LEFT starts at leftMargin + leftadd + leftaddmar. CENTER skips leftm
        /// and centres within newwidth, or within InvoiceWidth - leftaddmar when newwidth is 0,
        /// counting from CurrentX + leftaddmar. RIGHT ends leftadd short of rightMargin and ignores
        /// the indent.
        /// </summary>
        private static void DrawString(string text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false, int leftadd = 0, int leftm = 0, int newwidth = 0)
        {
            switch (align)
            {
                case TextAlign.LEFT:

                    graphic.DrawString(text, font, BlackBrush, leftMargin + leftadd + leftaddmar, CurrentY);

                    break;
                case TextAlign.CENTER:
                    graphic.DrawString(text, font, BlueBrush, CurrentX + leftaddmar + (((newwidth == 0 ? InvoiceWidth - leftaddmar : newwidth) - leftm) - (int)graphic.MeasureString(text, font).Width) / 2 + leftm + leftadd, CurrentY);
                    break;
                case TextAlign.RIGHT:
                    graphic.DrawString(ismoney ? String.Format("{0:0.00}", Convert.ToDouble(text)) : text, font, BlackBrush, rightMargin - leftadd - (int)graphic.MeasureString(ismoney ? String.Format("{0:0.00}", Convert.ToDouble(text)) : text, font).Width, CurrentY);
                    break;
                default:
                    break;
            }
            if (lineheight) CurrentY += (int)graphic.MeasureString(text, font).Height;
        }

        /// <summary>
        /// Bottom-cursor counterpart of DrawString. The line height is subtracted before drawing,
        /// so the text fills the band just above the previous bottom. With lineheight false, the
        /// text is drawn at CurrentBottomY and hangs below it.
        /// </summary>
        private static void DrawStringFromBottom(string text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false, int leftadd = 0, int leftm = 0, int newwidth = 0)
        {
            if (lineheight) CurrentBottomY -= (int)graphic.MeasureString(text, font).Height;
            switch (align)
            {
                case TextAlign.LEFT:

                    graphic.DrawString(text, font, BlackBrush, leftMargin + leftadd + leftaddmar, CurrentBottomY);

                    break;
                case TextAlign.CENTER:
                    graphic.DrawString(text, font, BlueBrush, CurrentX + leftaddmar + (((newwidth == 0 ? InvoiceWidth - leftaddmar : newwidth) - leftm) - (int)graphic.MeasureString(text, font).Width) / 2 + leftm + leftadd, CurrentBottomY);
                    break;
                case TextAlign.RIGHT:
                    graphic.DrawString(ismoney ? String.Format("{0:0.00}", Convert.ToDouble(text)) : text, font, BlackBrush, rightMargin - leftadd - (int)graphic.MeasureString(ismoney ? String.Format("{0:0.00}", Convert.ToDouble(text)) : text, font).Width, CurrentBottomY);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Draws a rule from the indented left edge to rightMargin, with 2 units of padding on each
        /// side, so each rule uses 4 units of its cursor.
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
            SizeF textSize = graphic.MeasureString(text, font);
            RectangleF rect = new RectangleF(CurrentX + leftaddmar + leftadd, frombottom ? (int)Math.Ceiling(CurrentBottomY - ((textSize.Width / (InvoiceWidth - (leftaddmar + leftadd))) + 1) * textSize.Height) : CurrentY,
                InvoiceWidth - (leftaddmar + leftadd), (int)Math.Ceiling(((textSize.Width / (InvoiceWidth - (leftaddmar + leftadd))) + 1) * textSize.Height) + hightadd);

            // Far aligns the text to the bottom of the box, so any extra height from the estimate
            // shows as space above it.
            sf.LineAlignment = StringAlignment.Far;
            sf.Alignment = align;
            graphic.DrawString(text, font, Brushes.Black, rect, sf);
            graphic.DrawRectangle(Pens.Transparent, Rectangle.Round(rect));
            if (!frombottom) CurrentY += (int)rect.Height;
            else CurrentBottomY -= (int)rect.Height;
        }



    }
}
