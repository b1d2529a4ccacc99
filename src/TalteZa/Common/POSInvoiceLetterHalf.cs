/*
 * Prints a sales invoice held in the JSON object objdata on a half-letter page layout, either
 * through a maximised preview dialog or straight to the bill printer. PrintPOSInvoice configures
 * the shared PrintDocument and starts printing, and the print framework then calls print_PrintPage
 * once per page. Each page reloads margins from the INI settings and runs DrawBill: a header with
 * a localized date line, then the item table, then totals or placeholder dashes. Every drawing
 * helper writes through the static graphic field and moves the shared CurrentY cursor down. The
 * static page, skip and i fields carry the item position from one page to the next.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Printing;
using Newtonsoft.Json.Linq;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using WebPrinter;

namespace TalteZa.Common
{
    /// <summary>
    /// All state is static and shared, so only one invoice can be printed at a time, and objdata
    /// must be set before PrintPOSInvoice is called.
    /// </summary>
    public static class POSInvoiceLetterHalf
    {

        private static PrintDocument printdoc = new PrintDocument();
        private static PrintPreviewDialog printd = new PrintPreviewDialog();

        public static string BillNo;
        public static JObject objdata;

        /// <summary>
        /// Gives the cutoff date per year for the year shift in SetInvoiceHead; years not listed
        /// fall back to May 31 of that year.
        /// </summary>
        private static Dictionary<int, DateTime> vesakDates = new Dictionary<int, DateTime>
        {
            { 2025, new DateTime(2025, 5, 31) },
            { 2026, new DateTime(2026, 5, 31) }
        };

        /// <summary>
        /// Added to the Gregorian year on or after that year's vesak date; before it, one less is
        /// added.
        /// </summary>
        public static int sinhalayeargap = 544;
        public static string[] sinhalamonths = {
            "දුරුතු","නවම්","මැදින්","බක්","වෙසක්","පොසොන්","ඇසළ",
            "නිකිණි","බිනර","වප්","ඉල්","උඳුවප්"
        };
        public static string[] sinhaladays = { "රවි", "සඳු", "කුජ", "බුද", "ගුරු", "කිවි", "ශනි" };
        /// <summary>
        /// Static initializers run in textual order, so this value is already read when ComHeadfont
        /// is built from it further down.
        /// </summary>
        public static int companyfontsize = Convert.ToInt16(Program.INI.Read("INVOICEFONTSIZE", "head"));

        static double totdis = 0;

        private static int CurrentBottomY;


        private static int leftaddmar = 0;
        private static int CurrentY;
        private static int CurrentX;
        private static int leftMargin;
        private static int rightMargin;
        private static int topMargin;
        private static int bottomMargin;
        private static int InvoiceWidth;
        private static int InvoiceHeight;
        private static Font ComHeadfont = new Font("Calibri", companyfontsize , FontStyle.Bold);
        private static Font InvTitleFont = new Font("Calibri", 14, FontStyle.Bold);
        private static Font InvSubTitleFont = new Font("Calibri", 12, FontStyle.Regular);
        private static Font InvSubTitleFont2 = new Font("Calibri", 12, FontStyle.Bold);
        private static SolidBrush BlueBrush = new SolidBrush(Color.Black);
        private static SolidBrush BlackBrush = new SolidBrush(Color.Black);
        private static Pen BlackPen = new Pen(Color.Black);
        private static Font InvoiceHeadFont = new Font("Calibri", 9, FontStyle.Bold);
        private static Font InvoiceHeadFont2 = new Font("Calibri", 10, FontStyle.Bold);
        private static Font InvoiceFont = new Font("Calibri", 9, FontStyle.Regular);
        private static Font UnivofooterFont = new Font("Calibri", 7, FontStyle.Bold);

        private static Font sinhalaFont = new Font("Nirmala UI", 9, FontStyle.Bold);

        static int invw = Convert.ToInt16(Program.INI.Read("INVOICE", "width"));

        static float[] dash = { 5, 2, 5, 4 };
        /// <summary>
        /// Running 1-based item counter shared by SetInvoiceData; after a page break it keeps
        /// counting, so numbering continues across pages.
        /// </summary>
        static int i = 0;

        static int page = 1;
        /// <summary>
        /// Number of items already printed on earlier pages; SetInvoiceData passes over that many
        /// before drawing.
        /// </summary>
        static int skip = 0;

        /// <summary>
        /// When true, DrawBill leaves out the item table and draws only the header and footer.
        /// </summary>
        static bool skipbody = false;
        /// <summary>
        /// Property names in each item's stock_master that are joined with spaces to form the
        /// printed item name, e.g. "name|size" gives "Shirt L".
        /// </summary>
        static string[] namearr = Program.INI.Read("INVOICEITEM", "name").Split('|');
        static int showitemcode = Convert.ToInt16(Program.INI.Read("INVOICEITEM", "itemcode"));
        static int invoicepagemargintop = Convert.ToInt16(Program.INI.Read("INVOICEPAGEMARGIN", "top"));
        static int invoicelistheight = Convert.ToInt16(Program.INI.Read("INVOICE", "listheight"));

        /// <summary>
        /// Sum of DiscountV times Qty over all items, kept across pages and printed in the footer.
        /// </summary>
        static double totitemdiscount = 0;

        private static StringFormat sf = new StringFormat();


        /// <summary>
        /// p selects the output: 1 opens the preview dialog, 2 prints directly, and any other value
        /// prints nothing.
        /// </summary>
        public static void PrintPOSInvoice(byte p)
        {
            printdoc.PrintPage -= new System.Drawing.Printing.PrintPageEventHandler(print_PrintPage); //a print that threw may have left it attached
            printdoc.PrintPage += new PrintPageEventHandler(print_PrintPage);

            printd.PrintPreviewControl.AutoZoom = false;
            printd.WindowState = FormWindowState.Maximized;
            printd.PrintPreviewControl.Zoom = 1.0;

            // StandardPrintController prints without showing the framework's page-progress dialog.
            PrintController printController = new StandardPrintController();
            printdoc.PrintController = printController;
            // PaperSize takes its width and height in hundredths of an inch.
            PaperSize ps = new PaperSize("MyCustomPage", Convert.ToInt16(Program.INI.Read("INVOICEPAGE", "width")), Convert.ToInt32(Program.INI.Read("INVOICEPAGE", "height")));
            printdoc.DefaultPageSettings.PaperSize = ps;
            printdoc.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
            printd.Document = printdoc;

            printdoc.PrinterSettings.PrinterName = Program.printerbill;

            // Resets the paging state so a run that ended mid-list does not make this invoice
            // start partway through its items.
            page = 1;
            skip = 0;
            skipbody = false;

            if (p == 1)
                printd.ShowDialog();
            else if (p == 2)
                printdoc.Print();

            // Detaches the handler so the next call does not attach it twice and draw every page
            // twice.
            printdoc.PrintPage -= new System.Drawing.Printing.PrintPageEventHandler(print_PrintPage);
        }

        /// <summary>
        /// Runs once per printed page; margins are re-read each time, and rightMargin is the page
        /// width minus the right inset, e.g. 850 - 20 = 830.
        /// </summary>
        public static void print_PrintPage(object sender, PrintPageEventArgs e)
        {
            leftMargin = Convert.ToInt16(Program.INI.Read("PRINMARGIN", "printleft"));
            rightMargin = Convert.ToInt16(Program.INI.Read("INVOICEPAGE", "width")) - Convert.ToInt16(Program.INI.Read("PRINMARGIN", "printright"));
            topMargin = (int)e.PageSettings.PrintableArea.Top + 5;
            bottomMargin = (int)e.PageSettings.PrintableArea.Bottom - 5;
            InvoiceWidth = Convert.ToInt16(Program.INI.Read("INVOICEPAGE", "width"));
            InvoiceHeight = Convert.ToInt16(Program.INI.Read("INVOICEPAGE", "height"));

            DrawBill(e.Graphics, e);
        }

        static Graphics graphic;
        private static void DrawBill(Graphics g, PrintPageEventArgs e)
        {
            // Starts as the last page; SetInvoiceData sets it back to true when items remain, and
            // the framework then calls again for another page.
            e.HasMorePages = false;

            graphic = g;

            CurrentY = topMargin + invoicepagemargintop;
            CurrentX = leftMargin;

            SetInvoiceHead();
            if (!skipbody)
                SetInvoiceData(e);
            SetInvoiceFooter(e);
        }

        /// <summary>
        /// Draws the company block from CurrentY = topMargin. An optional logo is centred as
        /// CurrentX + InvoiceWidth/2 - width/2 (leftMargin 10, page 800, logo 200 gives x = 310)
        /// and pushes the text down by its height. Name2, sub, address and the head note appear
        /// only when set, but web and tp lines are always drawn. It also sets the dash pattern that
        /// DrawLine later uses.
        /// </summary>
        private static void SetCompanyHead(Graphics g)
        {
            CurrentY = topMargin;
            CurrentX = leftMargin;

            BlackPen.DashPattern = dash;

            if (Program.INI.Read("COMPANY", "logo") == "1")
            {
                int height = Convert.ToInt16(Program.INI.Read("INVOICELOGO", "height"));
                int width = Convert.ToInt16(Program.INI.Read("INVOICELOGO", "width"));
                g.InterpolationMode = InterpolationMode.High;
                Image img = Image.FromFile(AppDomain.CurrentDomain.BaseDirectory + "img\\logo.png");
                g.DrawImage(img, CurrentX + ((InvoiceWidth / 2) - (width / 2)), CurrentY, width, height);
                CurrentY += height;
            }

            DrawString(Program.INI.Read("COMPANY", "name"), ComHeadfont, WebPrinter.TextAlign.CENTER);
            string name2 = Program.INI.Read("COMPANY", "name2");
            if (name2 != "")
            {
                DrawString(name2, ComHeadfont, WebPrinter.TextAlign.CENTER);
            }

            string sub = Program.INI.Read("COMPANY", "sub");
            if (sub != "")
            {
                DrawString(Program.INI.Read("COMPANY", "sub"), InvTitleFont, WebPrinter.TextAlign.CENTER);
            }

            string address = Program.INI.Read("COMPANY", "address");
            if (address != "")
            {
                DrawString(address, InvoiceFont, WebPrinter.TextAlign.CENTER);
            }

            DrawString(Program.INI.Read("COMPANY", "web"), InvoiceFont, WebPrinter.TextAlign.CENTER);
            DrawString(Program.INI.Read("COMPANY", "tp"), InvoiceFont, WebPrinter.TextAlign.CENTER);

            string note = Program.INI.Read("NOTE", "head");
            if (note != "")
            {
                TextInRect(note, 0, StringAlignment.Center);
            }
        }

        private static void SetInvoiceHead()
        {

            // Builds a localized date line. Example: 2025-03-10 falls before the 2025-05-31
            // cutoff, so the gap drops to 543 and the year shown is 2568. The month name is
            // indexed by Month - 1, and the day name by DayOfWeek, where Sunday is 0.
            DateTime invoiceDate = DateTime.Parse(objdata["Date"].ToString());

            DateTime vesak;
            if (!vesakDates.TryGetValue(invoiceDate.Year, out vesak)) vesak = new DateTime(invoiceDate.Year, 5, 31);
            int yeargap = sinhalayeargap;
            if (invoiceDate < vesak)
            {
                yeargap--;
            }

            string sinhaladate = "ශ්‍රී බුද්ධ වර්ෂ " + (invoiceDate.Year + yeargap).ToString() + " ක් වූ " + sinhalamonths[invoiceDate.Month - 1] + " මස " + invoiceDate.Day + " වන " + sinhaladays[(int)invoiceDate.DayOfWeek] + " දින";

            DrawString(sinhaladate, sinhalaFont, WebPrinter.TextAlign.CENTER);

            // A JSON null sales_emp prints as an empty string instead of failing on ["Name"].
            string Saleemp = (objdata["sales_emp"].Type == JTokenType.Null ? "" : objdata["sales_emp"]["Name"].ToString());
            
            CurrentY += 10;
            // This overload draws left aligned at leftMargin + 100 without moving the cursor, so
            // the next call shares the row; the call at 665 with true then advances.
            DrawString(Saleemp, InvoiceFont, false,  100);
            DrawString(objdata["InvNo"].ToString(), InvoiceFont, true, 665);
            CurrentY += 10;
            DrawString(objdata["customer"]["Name"].ToString(), InvoiceFont, false,  100);
            DrawString(DateTime.Parse(objdata["Date"].ToString()).ToString("yyyy-MMM-dd h:mm:ss tt"), InvoiceFont, true,  665);
            // Leaves a fixed gap between the header and the top of the item table.
            CurrentY += 42;
        }

        private static void SetInvoiceData(PrintPageEventArgs e)
        {

            int itemNoLeft = 0;

            int itemcodeLeft = 35;

            int nameLeft = 95;
            int namewidth = 295;

            int qtyLeft = 390;
            int qtyWidth = 50;
            int priceLeft = 430;

            int priceWidth = 80;
            int discountPercentLeft = 520;
            int discountPercentWidth = 40;

            int discountLeft = 550;
            int discountWidth = 70;
            int subtotalLeft = 600;
            int subtotalWidth = 90;

            Font nameFont = new Font(Program.INI.Read("BARCODECARD", "sinhalanamefont"), 9, FontStyle.Bold);

            i = 0;

            // Totals are cleared only on the first page, so discounts from earlier pages carry
            // into the footer.
            if (skip == 0) totdis = totitemdiscount = 0;

            int tablepositiontop = CurrentY;

            // Kept as a JArray so the loop can look ahead to the next item by index.
            JArray invoice_body = (JArray)objdata["invoice_body"];
            int bodylength = invoice_body.Count;

            string itname;

            foreach (JToken bodyitem in objdata["invoice_body"])
            {
                // Stops the page when a further row would pass the page height, and records how
                // many items are done so the next page resumes there.
                if (CurrentY + 20 > InvoiceHeight)
                {
                    page++;
                    e.HasMorePages = true;
                    skip = i;
                    nameFont.Dispose();
                    return;
                }
                else
                    e.HasMorePages = false;

                i++;

                // Items printed on earlier pages are passed over but still counted, so with skip =
                // 12 the first row on the next page is numbered 13.
                if (skip > 0 && i <= skip)
                {

                }
                else
                {
                    itname = "";

                    for (int l = 0; l < namearr.Length; l++)
                    {
                        itname += bodyitem["stock_master"][namearr[l]].ToString() + " ";
                    }

                    DrawString(i.ToString(), InvoiceFont, false, itemNoLeft);
                    DrawString(bodyitem["ItemCode"].ToString(), InvoiceFont, false, itemcodeLeft);


                    // The name column wraps within 295 units, and its height decides how far this
                    // row moves the cursor.
                    int nameHeight = DrawWrappedText(itname.TrimEnd(' '), nameFont, namewidth, nameLeft, false);

                    // Draw Item Quantity 
                    DrawString(bodyitem["Qty"].ToString(), InvoiceFont, false, TextAlign.CENTER, false, qtyLeft, qtyWidth);

                    // Draw Item Price
                    DrawString(bodyitem["Price"].ToString(), InvoiceFont, false, TextAlign.RIGHT, true, priceLeft, priceWidth);

                    // Draw Item Discount
                    DrawString((Convert.ToDouble(bodyitem["Price"].ToString()) == 0 ? 0 : ((Convert.ToDouble(bodyitem["DiscountV"].ToString())) / Convert.ToDouble(bodyitem["Price"].ToString())) * 100).ToString("0.0") + "%", InvoiceFont, false, TextAlign.RIGHT, false, discountPercentLeft, discountPercentWidth);


                    DrawString(bodyitem["DiscountV"].ToString(), InvoiceFont, false, TextAlign.RIGHT, true, discountLeft, discountWidth);

                    // Draw Item SubTotal
                    DrawString((Convert.ToDouble(bodyitem["Price"].ToString()) - Convert.ToDouble(bodyitem["DiscountV"].ToString())).ToString(), InvoiceFont, false, TextAlign.RIGHT, true, subtotalLeft, subtotalWidth);

                    if (Convert.ToDouble(bodyitem["DiscountV"]) > 0)
                    {
                        // Discount is per unit, so it is multiplied by quantity, e.g. 25 × 2 adds
                        // 50.
                        totdis += (Convert.ToDouble(bodyitem["DiscountV"]) * Convert.ToDouble(bodyitem["Qty"]));
                        totitemdiscount = totdis;
                    }


                    // Draw Item Total
                    DrawString(bodyitem["Total"].ToString(), InvoiceFont, false, TextAlign.RIGHT, true, 0, 0);

                    CurrentY += nameHeight + 2;

                    itname = "";

                    // Measures the next item's wrapped name without drawing it; if it would
                    // overflow the table's fixed height, the page ends after the current item and
                    // skip = i marks where the next page starts.
                    if (i < bodylength)
                    {
                        for (int l = 0; l < namearr.Length; l++)
                        {
                            itname += invoice_body[i]["stock_master"][namearr[l]].ToString() + " ";
                        }

                        int nextnameheigh = DrawWrappedText(itname.TrimEnd(' '), nameFont, namewidth, nameLeft, true);

                        if (CurrentY + nextnameheigh + 5 > tablepositiontop + invoicelistheight)
                        {
                            page++;

                            e.HasMorePages = true;
                            skip = i;
                            break;
                        }
                    }
                }
            }

            // Moves the cursor to the fixed bottom of the table no matter how many rows were
            // drawn, so the footer sits in the same place on every page, e.g. 200 + 500 + 2 = 702.
            CurrentY = invoicelistheight + tablepositiontop + 2;
            nameFont.Dispose();
        }

        private static void SetInvoiceFooter(PrintPageEventArgs e)
        {

            // Totals print only on the last page, which also resets paging state; other pages show
            // dashes in the total slots.
            if (!e.HasMorePages)
            {
                CurrentY += 4;

                JToken invoicepay = objdata["invoice_pay"];

                DrawString(Convert.ToDouble(objdata["Total"]).ToString(), InvoiceHeadFont2, true, TextAlign.RIGHT, true, 1);
                CurrentY += 2;
                DrawString(totitemdiscount.ToString(), InvoiceHeadFont2, true, TextAlign.RIGHT, true, 1);
                CurrentY += 2;
                DrawString(Convert.ToDouble(objdata["NetTotal"]).ToString(), InvoiceHeadFont2, true, TextAlign.RIGHT, true, 1);

                page = 1;
                skip = 0;
                skipbody = false;
            }
            else
            {
                DrawString("-------", InvoiceHeadFont, true, TextAlign.RIGHT, false, 1);
                DrawString("-------", InvoiceHeadFont, true, TextAlign.RIGHT, false, 1);
                DrawString("-------", InvoiceHeadFont, true, TextAlign.RIGHT, false, 1);

            }
        }


        /// <summary>
        /// Draws a 75×75 QR code of the invoice number at the right edge with a vertical rule to
        /// its left, then a Code 128 barcode of the same number across the remaining width below
        /// it, then a line under both.
        /// </summary>
        private static void qrbarcode()
        {
            BarcodeWriter barcode = new BarcodeWriter();

            EncodingOptions options = new EncodingOptions()
            {
                Width = 75,
                Height = 75,
                Margin = 0,
                PureBarcode = false
            };

            // Level H error correction lets the QR code survive more damage, at the cost of denser
            // modules.
            options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.H);
            barcode.Renderer = new ZXing.Rendering.BitmapRenderer();
            barcode.Options = options;

            barcode.Format = BarcodeFormat.QR_CODE;
            Bitmap bitmap = barcode.Write(objdata["InvNo"].ToString());

            graphic.DrawImage(bitmap, (rightMargin) - 85, CurrentY + 5, 75, 75);

            DrawLineVertical(rightMargin - 100, CurrentY, 85);

            barcode = new BarcodeWriter();
            options = new EncodingOptions()
            {
                Width = InvoiceWidth - 100,
                Height = 75,
                Margin = 0,
                PureBarcode = true
            };

            barcode.Options = options;

            barcode.Format = BarcodeFormat.CODE_128;
            bitmap = barcode.Write(objdata["InvNo"].ToString());
            CurrentY += 10;
            graphic.DrawImage(bitmap, CurrentX, CurrentY, (InvoiceWidth - 100), 65);

            CurrentY += (65 + 7);
            DrawLine();
        }

        private static void DrawString(String text, Font font)
        {
            DrawString(text, font, true, TextAlign.LEFT, false, 0);
        }

        private static void DrawString(String text, Font font, Int32 leftadd = 0)
        {
            DrawString(text, font, true, TextAlign.LEFT, false, leftadd);
        }

        private static void DrawString(String text, Font font, Boolean lineheight, Int32 leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, false, leftadd);
        }


        private static void DrawString(String text, Font font, Boolean lineheight, Boolean ismoney, Int32 leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, ismoney, leftadd);
        }

        private static void DrawString(String text, Font font, Boolean lineheight)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, false, 0);
        }

        private static void DrawString(String text, Font font, TextAlign align, Boolean ismoney = false)
        {
            DrawString(text, font, true, align, ismoney, 0);
        }

        /// <summary>
        /// LEFT places text at leftMargin + leftadd and ignores CurrentX. CENTER centres text in a
        /// newwidth column starting at CurrentX + leftadd, or across InvoiceWidth when newwidth is
        /// 0. RIGHT ends the text at CurrentX + leftadd + newwidth, or at rightMargin - leftadd
        /// when newwidth is 0. ismoney formats with N2, e.g. "1234.5" becomes "1,234.50" under an
        /// English culture.
        /// </summary>
        private static void DrawString(String text, Font font, Boolean lineheight = true, TextAlign align = TextAlign.LEFT, Boolean ismoney = false, Int32 leftadd = 0, Int32 newwidth = 0)
        {
            switch (align)
            {
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, BlackBrush, leftMargin + leftadd, CurrentY);
                    break;
                case TextAlign.CENTER:
                    graphic.DrawString(text, font, BlueBrush, newwidth > 0 ? (CurrentX + leftadd) + ((newwidth / 2) - ((int)graphic.MeasureString((ismoney ? String.Format("{0:N2}", Convert.ToDouble(text)) : text), font).Width / 2)) : CurrentX + ((InvoiceWidth - (int)graphic.MeasureString(text, font).Width) / 2), CurrentY);
                    break;
                case TextAlign.RIGHT:
                    graphic.DrawString((ismoney ? String.Format("{0:N2}", Convert.ToDouble(text)) : text), font, BlackBrush, newwidth > 0 ? CurrentX + leftadd + (newwidth - (int)graphic.MeasureString((ismoney ? String.Format("{0:N2}", Convert.ToDouble(text)) : text), font).Width) : rightMargin - leftadd - (int)graphic.MeasureString((ismoney ? String.Format("{0:N2}", Convert.ToDouble(text)) : text), font).Width, CurrentY);
                    break;
                default:
                    break;
            }

            // The advance uses the height of the unformatted text in the given font.
            if (lineheight)
                CurrentY += (int)graphic.MeasureString(text, font).Height;
        }

        private static void DrawLineVertical(int x, int y, int h)
        {
            graphic.DrawLine(BlackPen, x, y, x, y + (h));
        }

        /// <summary>
        /// Adds 2 units above and below so the line does not touch text on either side.
        /// </summary>
        private static void DrawLine()
        {
            CurrentY += 2;
            graphic.DrawLine(BlackPen, CurrentX, CurrentY, rightMargin, CurrentY);
            CurrentY += 2;
        }

        /// <summary>
        /// Estimates the box height: text that fits takes one line, while wider text scales by how
        /// many widths it needs, e.g. 1200 wide in 600 gives 2 × (height + 10).
        /// </summary>
        private static void TextInRect(string txt, Int32 leftadd = 10, StringAlignment align = StringAlignment.Center)
        {

            SizeF size = graphic.MeasureString(txt, InvoiceFont);

            RectangleF layoutRect = new RectangleF(CurrentX + leftadd, CurrentY, InvoiceWidth,
                                                size.Width > (InvoiceWidth - leftadd) ? (size.Width /
                                                (InvoiceWidth - leftadd)) * (size.Height +
                                                10) : size.Height
                                                );
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = align;
            graphic.DrawString(txt, InvoiceFont, Brushes.Black, layoutRect, sf);


            CurrentY += (int)layoutRect.Height;
        }

        /// <summary>
        /// Draws text in an outlined box and returns its height. With frombottom, the box is placed
        /// above CurrentBottomY and that mark moves up, so blocks stack upward from the bottom. Its
        /// height is estimated from the measured width divided by the usable width unless newheight
        /// is given.
        /// </summary>
        private static int DrawInBox(string text, StringAlignment align, Font font, Boolean frombottom = false, int leftadd = 0, float hightadd = 0, int newwidth = 0, int newheight = 0, Boolean lineheight = true)
        {
            SizeF size = graphic.MeasureString(text, font);

            RectangleF layoutRect = new RectangleF(CurrentX + leftaddmar + leftadd, !frombottom ? CurrentY : (float)Math.Ceiling((CurrentBottomY - (((size.Width / ((InvoiceWidth - (leftaddmar + leftadd))) + 1.0F)) * size.Height))), (newwidth > 0 ? newwidth : InvoiceWidth - (leftaddmar + leftadd)), newheight > 0 ? newheight : (float)Math.Ceiling((size.Width / ((newwidth > 0 ? newwidth : InvoiceWidth) - (leftaddmar + leftadd)) * size.Height)) + hightadd);

            sf.LineAlignment = StringAlignment.Near;

            sf.Alignment = align;

            graphic.DrawString(text, font, Brushes.Black, layoutRect, sf);
            graphic.DrawRectangle(Pens.Blue, Rectangle.Round(layoutRect));

            if (lineheight)
            {
                if (!frombottom)
                    CurrentY += (int)layoutRect.Height;
                else
                    CurrentBottomY -= (int)layoutRect.Height;
            }

            return (int)layoutRect.Height;
        }

        /// <summary>
        /// Measuring with a width limit makes the returned height include every wrapped line; with
        /// mesureonly, nothing is drawn and only that height is returned.
        /// </summary>
        private static int DrawWrappedText(string text, Font font, int width, int lefadd, Boolean mesureonly = false)
        {
            StringFormat format = new StringFormat();

            SizeF size = graphic.MeasureString(text, font, width);

            if (!mesureonly)
            {
                RectangleF layoutRect = new RectangleF(CurrentX + lefadd, CurrentY, width, size.Height);

                graphic.DrawString(text, font, Brushes.Black, layoutRect, format);
                graphic.DrawRectangle(Pens.Transparent, Rectangle.Round(layoutRect));
            }
            format.Dispose();

            return (int)size.Height;
        }

    }
}
