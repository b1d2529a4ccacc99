/*
 * Draws a POS invoice from the JSON in objdata onto a PrintDocument, either in a maximised preview
 * dialog or straight to the configured bill printer. PrintPOSInvoice attaches print_PrintPage for
 * one call only. Each page event derives margins and hands off to DrawBill, which runs the company
 * head, invoice head, item rows and footer in that order. All drawing shares static state: the
 * Graphics, a CurrentY cursor that each helper advances, and the flags printonce, bodylooppos and
 * footerlooppos, which carry pagination across page events and are reset after the last page.
 */
using System;
using System.Drawing.Printing;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using WebPrinter;
using System.Drawing.Drawing2D;
using ZXing.Common;
using ZXing;

namespace TalteZa.Common {
    public static class POSInvoiceLetter12  {
        /// <summary>
        /// Created once and reused by every call, so PrintPOSInvoice attaches its page handler only
        /// for the length of one print.
        /// </summary>
        private static PrintDocument printdoc = new System.Drawing.Printing.PrintDocument();
        private static PrintPreviewDialog printd = new System.Windows.Forms.PrintPreviewDialog();
        private static Font ComHeadfont = new Font("Calibri", 20, FontStyle.Bold);

        private static Font InvTitleFont = new Font("Calibri", 14, FontStyle.Bold);
        private static Font InvSubTitleFont = new Font("Calibri", 12, FontStyle.Regular);
        private static Font InvSubTitleFont2 = new Font("Calibri", 12, FontStyle.Bold);
        /// <summary>
        /// BlueBrush is black as well, so centred text, which uses it, prints in the same colour as
        /// all other text.
        /// </summary>
        private static SolidBrush BlueBrush = new SolidBrush(Color.Black);
        private static SolidBrush BlackBrush = new SolidBrush(Color.Black);
        private static Pen BlackPen = new Pen(Color.Black);
        private static Font InvoiceHeadFont = new Font("Calibri", 9, FontStyle.Bold);
        private static Font InvoiceFont = new Font("Calibri", 9, FontStyle.Regular);
        private static Font UnivofooterFont = new Font("Calibri", 8, FontStyle.Bold);

        private static float[] dash = new float[] { 5, 2, 5, 4 };
        private static int i = 0;
        private static StringFormat sf = new StringFormat();
        private static int printpos = 0;
        private static PrintPageEventArgs printargs = null;
        private static int stoppos = 0;
        /// <summary>
        /// Count of invoice_body rows already printed on earlier pages; SetInvoiceData skips that
        /// many rows on the next page, and DrawBill resets it to zero after the last page.
        /// </summary>
        private static int bodylooppos = 0;
        /// <summary>
        /// Set to 1 when the footer did not fit and was pushed to its own page; while it is
        /// nonzero, DrawBill skips the item rows, so that page carries only the footer.
        /// </summary>
        private static int footerlooppos = 0;

        public static string BillNo;

        private static int _pad = 2;
        /// <summary>
        /// Invoice JSON read by every section; InvNo, Date and RefInv are read with ToString, so
        /// they must be present before printing.
        /// </summary>
        public static JObject objdata;
       
        private static int CurrentY;
        private static int CurrentX;
        private static int leftMargin;
        private static int rightMargin;
        private static int topMargin;
        private static int bottomMargin;
        private static int InvoiceWidth;
        private static int InvoiceHeight;
        /// <summary>
        /// True while the current page should begin with the company and invoice heads; it is
        /// cleared when a page overflows, so continuation pages start straight at the item table.
        /// </summary>
        static bool printonce = false;
        static Graphics graphic;
        //1=Preview 2=Print
        public static void PrintPOSInvoice( byte p)  {

                printdoc.PrintPage -= new System.Drawing.Printing.PrintPageEventHandler(print_PrintPage); //a print that threw may have left it attached
                printdoc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(print_PrintPage);
                printd.PrintPreviewControl.AutoZoom = false;
                printd.WindowState = System.Windows.Forms.FormWindowState.Maximized;
                printd.PrintPreviewControl.Zoom = 1.0;
                // Each print begins with the heads on its first page.
                printonce = true;

                printd.Document = printdoc;

                // The printer name is set before either branch, so the preview also lays out pages
                // against that printer's settings.
                printdoc.PrinterSettings.PrinterName =Program.printerbill;
              
                // Any value other than 1 or 2 produces no output; the handler is still attached
                // and then detached.
                if (p == 1)
                {
                    printd.ShowDialog();
                }
                else  if (p == 2)  {
                    printdoc.Print();
                }
                // Detached once the dialog closes or Print returns, so the next call ends up with
                // exactly one attached handler.
                printdoc.PrintPage -= new System.Drawing.Printing.PrintPageEventHandler(print_PrintPage);

       }

        public static void print_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e) {
            // Margins come from the printer's printable area plus offsets from the PRINMARGIN
            // section of the INI, e.g. an area from 0 to 280 with printleft 5 and printright 10
            // gives leftMargin 5 and rightMargin 270; a non-numeric offset makes Convert.ToInt16
            // throw.
            leftMargin = (int)e.PageSettings.PrintableArea.Left + Convert.ToInt16((Program.INI.Read("PRINMARGIN", "printleft")));
            rightMargin = (int)e.PageSettings.PrintableArea.Right - Convert.ToInt16((Program.INI.Read("PRINMARGIN", "printright")));
            topMargin = (int)e.PageSettings.PrintableArea.Top + 5;
            bottomMargin = (int)e.PageSettings.PrintableArea.Bottom - 5;
            InvoiceWidth = (int)e.PageSettings.PrintableArea.Width;
            InvoiceHeight = (int)e.PageSettings.PrintableArea.Height;
            printargs = e;
            DrawBill(e.Graphics, e);

        }
      

        static void DrawBill(Graphics g, PrintPageEventArgs e)  {
            // Each page starts out as the last one; SetInvoiceData or SetInvoiceFooter set
            // HasMorePages when content overflows, and the later steps check it.
            e.HasMorePages = false;
            printpos = 0;
          
            graphic = g;
            CurrentY = topMargin; CurrentX = leftMargin;
     
                if (printonce) SetCompanyHead(g);
                if (printonce) SetInvoiceHead();
                // Skipped on a footer-only page, which follows a page where every row fit but the
                // totals did not.
                if (footerlooppos == 0) SetInvoiceData(e);
                SetInvoiceFooter(e);
                // After the final page the state is reset, so the next print starts at the first
                // row with heads.
                if (e.HasMorePages == false)
                {
                    printonce = true;
                    bodylooppos = 0;
                    footerlooppos = 0;
                }
   
        }
        /// <summary>
        /// Renders InvNo as a Code 128 barcode 250 by 30 and draws it at CurrentX, 50 units above
        /// the cursor, without moving the cursor.
        /// </summary>
        private static void qrbarcode()
        {
            BarcodeWriter writer = new BarcodeWriter();
            EncodingOptions options = new EncodingOptions { Width = 250, Height = 30, Margin = 0, PureBarcode = true };
            writer.Options = options;
            writer.Format = BarcodeFormat.CODE_128;
            Bitmap barcode = writer.Write(objdata["InvNo"].ToString());

            graphic.DrawImage(barcode, CurrentX, CurrentY-50,250 , 30);
        }

        static void DrawString(string text,
                Font font) {
            DrawString(text, font,true);
        }
        static void DrawString(string text,
                Font font, int leftadd=0) {
            DrawString(text, font,true,leftadd);
        }
        static void DrawString(string text,
         Font font, bool lineheight, int leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT,false, leftadd);
        }
        static void DrawString(string text,
       Font font, bool lineheight,bool ismoney, int leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, ismoney, leftadd);
        }
        static void DrawString(string text,
             Font font, bool lineheight)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT,false,0);
        }
        static void DrawString(string text,
                Font font, TextAlign align,bool ismoney=false) {
            DrawString(text, font,true, align,ismoney);
        }

        /// <summary>
        /// Every overload ends here. LEFT starts at leftMargin plus leftadd and ignores CurrentX;
        /// CENTER centres the measured width within InvoiceWidth from CurrentX; RIGHT ends the text
        /// leftadd units before rightMargin. The cursor moves down by the measured text height only
        /// when lineheight is true, so passing false lets the next call draw on the same line.
        /// </summary>
        static void DrawString(string text,
                Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false, int leftadd = 0) {

            switch (align) {
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, BlackBrush, (float)(leftMargin + leftadd), CurrentY);
                    break;
                case TextAlign.CENTER:
                    graphic.DrawString(text, font, BlueBrush, CurrentX + ((InvoiceWidth - (int)graphic.MeasureString(text, font).Width) / 2), CurrentY);
                    break;
                case TextAlign.RIGHT:
                    // With ismoney, the text is parsed as a number and shown with two decimals, so
                    // "1500" prints as "1500.00", and non-numeric text throws; e.g. a width of 40
                    // with rightMargin 280 and leftadd 100 puts x at 140.
                    graphic.DrawString(ismoney?string.Format("{0:0.00}", Convert.ToDouble(text)):text, font, BlackBrush,
                        rightMargin - leftadd - (int)graphic.MeasureString(ismoney? string.Format("{0:0.00}", Convert.ToDouble(text)) :text, font).Width, CurrentY);
                    break;
                default:
                    break;
            }
            if (lineheight)CurrentY += (int)graphic.MeasureString(text, font).Height;

        }
        /// <summary>
        /// Draws a vertical rule h units down from (x, y) and leaves the cursor unchanged.
        /// </summary>
        static void DrawLineVertical(int x, int y, int h)
        {
            graphic.DrawLine(BlackPen, x, y,x, y+h);

        }
        /// <summary>
        /// Draws a horizontal rule from CurrentX to rightMargin with 2 units of space above and
        /// below, advancing the cursor by 4 in total.
        /// </summary>
        private static void DrawLine()        {
            CurrentY += 2;
            graphic.DrawLine(BlackPen, CurrentX, CurrentY, rightMargin, CurrentY);
            CurrentY += 2;

        }
        /// <summary>
        /// Draws text into a box width units wide, starting wleft units right of CurrentX, and
        /// returns its height in h. The height comes from the single-line measured width: a
        /// 500-unit text in a 200-unit box needs ceil(2.5) = 3 rows, so h is three line heights.
        /// With Inline set, the cursor stays put and the caller advances it.
        /// </summary>
        static void DrawTextBox(string txt, Font font, int width, Alignment align,out int h, int wleft = 0, int wright = 0,bool Inline=false) {
             SizeF textSize = graphic.MeasureString(txt, font);
          
                StringFormat sf = new StringFormat();

                // Left, Center and Right each set both the horizontal and the vertical alignment;
                // any other value keeps the StringFormat defaults.
                if (align == Alignment.Left)
                { sf.LineAlignment = StringAlignment.Near; sf.Alignment = StringAlignment.Near; }
                else if (align == Alignment.Center)
                { sf.LineAlignment = StringAlignment.Center; sf.Alignment = StringAlignment.Center; }
                else if (align == Alignment.Right)
                { sf.LineAlignment = StringAlignment.Far; sf.Alignment = StringAlignment.Far; }





                var rect = new RectangleF(CurrentX + wleft, CurrentY, width, (int)Math.Ceiling(textSize.Width / width) * textSize.Height);
                graphic.DrawString(txt, font, Brushes.Black, rect, sf);
                h = (int)(Math.Ceiling(textSize.Width / width) * textSize.Height);
                if (!Inline) CurrentY += h;
        }

        static void SetCompanyHead(Graphics g)        {
            g.InterpolationMode = InterpolationMode.High;
            // The logo is loaded from img\logo.jpg beside the executable each time the head is
            // drawn, and is disposed after drawing; it does not move the cursor, so the
            // right-aligned name, address and phone lines sit beside it.
            Image logo = Image.FromFile(AppDomain.CurrentDomain.BaseDirectory + "img\\" + "logo.jpg");
            g.DrawImage(logo, CurrentX, CurrentY+5, 70, 50);
            logo.Dispose();
            DrawString(Program.INI.Read("COMPANY", "name"), InvTitleFont, TextAlign.RIGHT);
            DrawString(Program.INI.Read("COMPANY", "address"), InvoiceFont, TextAlign.RIGHT);
            DrawString(Program.INI.Read("COMPANY", "tp"), InvoiceFont, TextAlign.RIGHT);
        }

        static void SetInvoiceHead()        {
            // A non-empty RefInv marks an exchange, which changes the title here and adds the EX
            // BILL NO line below.
            DrawString((objdata["RefInv"].ToString() != "" ? "EXCHANGE " : "") + "INVOICE", InvTitleFont, TextAlign.CENTER);
            DrawLine();
            // The bill number does not advance the cursor, so the right-aligned date shares its
            // line.
            DrawString("BILL NO : #" + objdata["InvNo"], InvoiceFont, false);
            DrawString(DateTime.Parse(objdata["Date"].ToString()).ToString("yyyy-MMM-dd h:mm:ss tt"), InvoiceFont, true,TextAlign.RIGHT);
            CurrentY += 2;
            if (objdata["RefInv"].ToString() != "")DrawString("EX BILL NO : #" + objdata["RefInv"], InvoiceFont, false);

            DrawLine();

        }

        static void SetInvoiceData(PrintPageEventArgs e) {
            int h=0;
            CurrentY += 2;
            // Column heads are placed by offsets from the left margin (0, 50, 150) and from the
            // right margin (100 for price, 0 for amount); the rows below use the same offsets, and
            // the heads repeat on every page that has rows.
            DrawString("Qty", InvoiceHeadFont, false);
            DrawString("Code", InvoiceHeadFont, false, 50);
            DrawString("DESCRIPTION", InvoiceHeadFont, false, 150);
            DrawString("PRICE", InvoiceHeadFont, false, TextAlign.RIGHT,false,100);
            DrawString("AMOUNT", InvoiceHeadFont, true, TextAlign.RIGHT);
            DrawLine();
            i = 0;

            i = 0;
            int b =0;
            // b counts every row in invoice_body; rows up to bodylooppos were printed on earlier
            // pages and are skipped.
            foreach (dynamic row in objdata["invoice_body"]) {
                b++;
                if ((bodylooppos > 0 && b <= bodylooppos)) continue;
                i++;

                    DrawString(row["Qty"].ToString(), InvoiceFont, false);
                        DrawString(row["stock_master"]["ItemCode"].ToString(), InvoiceHeadFont, false, 50);
                // Name and description wrap in a box InvoiceWidth - 320 wide, running from the
                // code column toward the price column. Inline keeps the cursor at the row top so
                // the other columns line up with it, and h returns the row height.
                DrawTextBox(row["stock_master"]["Name"].ToString() + " " + row["Description"], InvoiceFont, InvoiceWidth - 320, Alignment.Left, out h, 150,0,true);
                CurrentY += 2;
                      // Price and total sit 2 units below the row top and are shown with two
                      // decimals.
                      DrawString(row["Price"].ToString(), InvoiceFont,false,TextAlign.RIGHT,true,100);
                        DrawString(row["Total"].ToString(), InvoiceFont, false, TextAlign.RIGHT,true);

                CurrentY += h;
                // The page counts as full when another row of the same height would pass
                // bottomMargin; e.g. with h 15 and CurrentY 1090, 1105 exceeds a bottomMargin of
                // 1100, so the rows after this one move to a new page.
                bool pageFull = CurrentY + h > bottomMargin;
                        if (pageFull)
                           {
                     // Records the row just drawn, so the next page resumes after it; printonce
                     // false drops the heads on that page.
                     bodylooppos = b;
                            printonce = false;
                            e.HasMorePages = true;

                            break;
                    }
            }
            // The closing rule is drawn only when all the rows fit.
            if (e.HasMorePages == false) DrawLine();

        }
        static void SetInvoiceFooter(PrintPageEventArgs e) {

            // Nothing is drawn while rows remain for a later page.
            if (e.HasMorePages == true) return;

            //the footer needs up to ten lines: five amounts, the note and the system line
            if (InvoiceHeight<CurrentY+(InvoiceHeadFont.Height*10)&&footerlooppos==0)
            {
                // The room check compares against InvoiceHeight rather than bottomMargin and runs
                // only once per invoice. footerlooppos 1 sends the footer to a fresh page with no
                // heads or rows, where the else branch draws it.
                printonce = false;
                e.HasMorePages = true;
                footerlooppos = 1;
            }
            else
            {
                dynamic pay = objdata["invoice_pay"];

                // The cashier name does not advance the cursor, so it shares the first line with
                // the total.
                DrawString("CASHIER-" + objdata["user"]["firstname"], InvoiceFont, false);

                // Labels end 70 units before rightMargin and values end 1 unit before it, giving a
                // label column and a two-decimal amount column.
                DrawString("TOTAL AMOUNT: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
                DrawString("" + Convert.ToDouble(objdata["Total"]), InvoiceHeadFont, true, TextAlign.RIGHT,true,1);

                if (objdata["RefInv"].ToString() != "")
                {
                    if (Convert.ToDouble(objdata["invoice_exchange"]["Total"]) > 0)
                    {
                        DrawString("EXCHANGE TOTAL: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
                        DrawString(objdata["invoice_exchange"]["Total"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);
                    }
                }
                if (Convert.ToDouble(pay["Cash"]) > 0)
                {
                    DrawString("PAID CASH: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
                    DrawString(pay["Cash"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true,1);
                }
                if (Convert.ToDouble(pay["Card"]) > 0)
                {
                    DrawString("PAID CARD: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
                    DrawString(pay["Card"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);
                }
                // Change is printed whenever any cash or card amount was paid.
                if ((Convert.ToDouble(pay["Cash"]) > 0)|| (Convert.ToDouble(pay["Card"]) > 0))
                {
                    DrawString("CHANGE: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
                    DrawString(pay["Change"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true,1);
                }
                DrawLine();
               
                string notetext = Program.INI.Read("NOTE", "shop");
                // The note from the INI gets 10 units of padding above and below, plus a closing
                // rule, only when it is non-empty.
                if(notetext!="")CurrentY += 10;
             
                    SizeF stringSize = graphic.MeasureString(notetext, InvoiceFont);
                    // The note is centred across the full InvoiceWidth, and its box height uses
                    // the unrounded width ratio plus one line, e.g. a 300-unit note in a 250-unit
                    // width with 15-unit lines gives (1.2 + 1) × 15 = 33.
                    System.Drawing.RectangleF rect = new System.Drawing.RectangleF(CurrentX, CurrentY, InvoiceWidth, (stringSize.Width / InvoiceWidth + 1) *stringSize.Height);
                    sf.LineAlignment = StringAlignment.Center;
                    sf.Alignment = StringAlignment.Center;
                    graphic.DrawString(notetext, InvoiceFont, Brushes.Black, rect, sf);
                    CurrentY += (int)rect.Height;
                if (notetext != "") {
                    CurrentY += 10;
                    DrawLine();
                }
                CurrentY += 2;
                // A centred closing line in the small bold footer font.
                DrawString("System By Example Vendor 070 0000000 www.vendor.example", UnivofooterFont, TextAlign.CENTER);


                DrawLine();

            }

        }

    }
}
