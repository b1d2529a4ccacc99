/*
 * Prints a one-page day summary: a company header read from the INI file, a "DAY SUMMARY" title,
 * then one section per property of objdata, each listing its entries' Description with Dr and Cr
 * amounts in right-aligned columns. PrintPOSInvoice sets a custom paper size from the INI file and
 * attaches print_PrintPage, then either previews or prints. It detaches the handler afterwards.
 * Each page event reloads the margins and calls DrawBill, which runs the header, title and data
 * steps in order. Every drawing helper writes through the shared static Graphics and moves the
 * shared CurrentY cursor, so objdata must be assigned before printing starts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using ZXing.Rendering;
using ZXing;
using ZXing.Common;
using GenCode128;
using ZXing.QrCode.Internal;
using WebPrinter;

namespace TalteZa.Common
{
    #region "Static Class DaySummaryList"
    public static class DaySummaryList
    {

        #region "Public Variables"
        
           /// <summary>
           /// One PrintDocument serves every call; only its PrintPage subscription changes per
           /// print.
           /// </summary>
           private static PrintDocument printdoc = new PrintDocument();
           private static PrintPreviewDialog printd = new PrintPreviewDialog();
           public static string BillNo;       
      
           /// <summary>
           /// Report data. Each property name becomes a section heading, and its value is
           /// enumerated as entries carrying Description, Dr and Cr.
           /// </summary>
           public static JObject objdata;

           /// <summary>
           /// Read once when the class initializes. A non-numeric INI value throws inside the type
           /// initializer.
           /// </summary>
           public static int companyfontsize = Convert.ToInt16(Program.INI.Read("INVOICEFONTSIZE", "head"));

        #endregion

        #region "Regional Variables"

           
           static double totdis = 0;

           /// <summary>
           /// Vertical drawing cursor. DrawString with lineheight, DrawLine and TextInRect all
           /// advance it, so later output always lands below earlier output.
           /// </summary>
           private static int CurrentY;//Maintains the last Y position so far
           private static int CurrentX; 

           /// <summary>
           /// Margins and page size are recomputed on every PrintPage event, in print_PrintPage.
           /// </summary>
           private static int leftMargin;
           private static int rightMargin;
           private static int topMargin;
           private static int bottomMargin;
           private static int InvoiceWidth;
           private static int InvoiceHeight;

           //Graphics Fonts

           private static Font ComHeadfont = new Font("Calibri", companyfontsize, FontStyle.Bold);
           private static Font InvTitleFont = new Font("Calibri", 14, FontStyle.Bold);
           private static Font InvSubTitleFont = new Font("Calibri", 12, FontStyle.Regular);
           private static Font InvSubTitleFont2 = new Font("Calibri", 12, FontStyle.Bold);
           /// <summary>
           /// Despite its name, this brush paints black; DrawString uses it for centered text.
           /// </summary>
           private static SolidBrush BlueBrush = new SolidBrush(Color.Black);
           private static SolidBrush BlackBrush = new SolidBrush(Color.Black);
           /// <summary>
           /// Its DashPattern is set in SetCompanyHead, so every rule and vertical line drawn with
           /// it is dashed.
           /// </summary>
           private static Pen BlackPen = new Pen(Color.Black);

           private static Font InvoiceHeadFont = new Font("Calibri", 9, FontStyle.Bold);
           private static Font InvoiceFont = new Font("Calibri", 9, FontStyle.Regular);
           private static Font UnivofooterFont = new Font("Calibri", 7, FontStyle.Bold);

           private static int invw = Convert.ToInt16(Program.INI.Read("INVOICE", "width"));

           /// <summary>
           /// Alternating dash and gap lengths in pen widths: 5 drawn, 2 blank, 5 drawn, 4 blank.
           /// </summary>
           private static float[] dash = { 5, 2, 5, 4 };
           private static int i = 0;
           /// <summary>
           /// Reset to their start values by each PrintPOSInvoice call.
           /// </summary>
           private static int page = 1;           
           private static int skip = 0;
           private static bool skipbody = false;
           private static string[] namearr = Program.INI.Read("INVOICEITEM", "name").Split('|');
           private static int showitemcode = Convert.ToInt16(Program.INI.Read("INVOICEITEM", "itemcode"));
           
           
        #endregion
        
        
        #region "Multi Page Printing"


    /// <summary>
    /// p == 1 opens a modal preview and p == 2 prints straight to Program.printerbill. Any other
    /// value only configures the document and detaches the handler again.
    /// </summary>
    public static void PrintPOSInvoice(byte p)
        {
            // Removing with a fresh delegate instance works because delegate equality compares
            // target and method.
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage); //a print that threw may have left it attached
            printdoc.PrintPage += new PrintPageEventHandler(print_PrintPage);
            printd.PrintPreviewControl.AutoZoom = false;
            printd.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            printd.PrintPreviewControl.Zoom = 1.0; 
            // PaperSize dimensions are in hundredths of an inch, so an INI width of 300 gives a
            // 3-inch-wide page.
            System.Drawing.Printing.PaperSize ps = new System.Drawing.Printing.PaperSize("MyCustomPage", Convert.ToInt16(Program.INI.Read("INVOICEPAGE", "width")), Convert.ToInt32(Program.INI.Read("INVOICEPAGE", "height")));
            printdoc.DefaultPageSettings.PaperSize = ps;
            printd.Document = printdoc;
            printdoc.PrinterSettings.PrinterName = Program.printerbill;
            page = 1;
            skip = 0;
            skipbody=false;

            if (p==1)
            printd.ShowDialog();
            else if (p == 2)
            printdoc.Print();

            // Both ShowDialog and Print block until rendering is done, so detaching here cannot
            // cut a print short.
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage);

        }

        public static void print_PrintPage(object sender, PrintPageEventArgs e)
        {

            // The left margin is the raw INI offset rather than an offset from the printable area.
            // The right margin is page width minus the INI offset, e.g. 300 - 10 = 290.
            leftMargin = Convert.ToInt16(Program.INI.Read("PRINMARGIN", "printleft"));
            rightMargin = Convert.ToInt16(Program.INI.Read("INVOICEPAGE", "width")) - Convert.ToInt16(Program.INI.Read("PRINMARGIN", "printright"));
            topMargin = (int)e.PageSettings.PrintableArea.Top + 5;
            bottomMargin = (int)e.PageSettings.PrintableArea.Bottom - 5;
            // InvoiceWidth is the full INI page width and is used for centering and for
            // TextInRect's wrap width.
            InvoiceWidth = Convert.ToInt16(Program.INI.Read("INVOICEPAGE", "width"));
            InvoiceHeight = Convert.ToInt16(Program.INI.Read("INVOICEPAGE", "height"));
            DrawBill(e.Graphics, e);

        }

        #endregion

        #region "Bill Drawing"
        private static void DrawBill(Graphics g,PrintPageEventArgs e)
        {
            // The report is emitted as a single page; content below the page bottom is not carried
            // to another page.
            e.HasMorePages = false;

            // The helpers draw through this static field, so it must be set before any of them
            // runs.
            graphic = g;

           CurrentY = topMargin;
           CurrentX = leftMargin;

           // Each step continues from the CurrentY the previous step left behind.
           SetCompanyHead(g);//Print Company Header   
           SetInvoiceHead(); //Print Invoice Details
           SetInvoiceData(e); //Print Invoice Data
           
        }

        private static void SetCompanyHead(Graphics g)
        {
            CurrentY = topMargin;
            CurrentX = leftMargin;

            BlackPen.DashPattern = dash;
             
                  //Print Company Name,Address, Telephone
            int height, width;
            Image img;
            // The logo is drawn only when the INI flag is "1". It is centered by integer math:
            // left 10, page 300, logo 100 gives x = 10 + 150 - 50 = 110.
            if (Program.INI.Read("COMPANY", "logo") == "1")
            {
                height = Convert.ToInt16(Program.INI.Read("INVOICELOGO", "height"));
                width = Convert.ToInt16(Program.INI.Read("INVOICELOGO", "width"));
                g.InterpolationMode = InterpolationMode.High;
                // Image.FromFile keeps the file open until Dispose, so the image is released right
                // after drawing.
                img = Image.FromFile(AppDomain.CurrentDomain.BaseDirectory + @"img\logo.png");
                g.DrawImage(img, CurrentX + ((InvoiceWidth / 2) - width / 2), CurrentY, width, height);
                img.Dispose();
                CurrentY += height;
            }

             // Name, web and phone are always drawn; name2, sub, address and the note are drawn
             // only when non-empty.
             DrawString(Program.INI.Read("COMPANY", "name"), ComHeadfont, TextAlign.CENTER);
             string cname2 = Program.INI.Read("COMPANY", "name2");
             if (cname2 != "")
             {
                 DrawString(cname2, ComHeadfont, TextAlign.CENTER);
             }
             string sub = Program.INI.Read("COMPANY", "sub");
             if (sub != "")
             {
                 DrawString(Program.INI.Read("COMPANY", "sub"), InvTitleFont, TextAlign.CENTER);
             }
             string address = Program.INI.Read("COMPANY", "address");
             if (address != "")
             {
                 DrawString(address, InvoiceFont, TextAlign.CENTER);
             }
             DrawString(Program.INI.Read("COMPANY", "web"), InvoiceFont, TextAlign.CENTER);
             DrawString(Program.INI.Read("COMPANY", "tp"), InvoiceFont, TextAlign.CENTER);     
             string note = Program.INI.Read("NOTE", "head");
             if (note != "")
             {
                 // The note is wrapped and centered across the full width, with no left indent.
                 TextInRect(note, 0, StringAlignment.Center);
             }
            CurrentY += 5;
            
        }

        private static void SetInvoiceHead()
        {

            DrawString("DAY SUMMARY", InvTitleFont, TextAlign.CENTER);
            DrawLine();
        }

        private static void SetInvoiceData(PrintPageEventArgs e)
        {

            // The first two headers pass lineheight false, so DESCRIPTION, Dr and Cr share one
            // row. Dr ends 80 units left of rightMargin and Cr ends at rightMargin.
            DrawString("DESCRIPTION", InvoiceHeadFont, false, 0);
            DrawString("Dr", InvoiceHeadFont, false, TextAlign.RIGHT, false, 80);
            DrawString("Cr", InvoiceHeadFont, true, TextAlign.RIGHT,false,0);
            DrawLine();            

            
            // Sections print in the JObject's property order, each followed by a dashed rule.
            foreach (KeyValuePair<string, JToken> l in objdata)
            {
                DrawString(l.Key, InvoiceHeadFont, true, 0);
                DrawLine();   
                foreach (var det in objdata[l.Key])
                {
                    // TextInRect advances CurrentY past the description first, so that entry's Dr
                    // and Cr amounts print on the row beneath it.
                    TextInRect(det["Description"].ToString(),0,StringAlignment.Near);
                    DrawString(det["Dr"].ToString(), InvoiceHeadFont, false, TextAlign.RIGHT, true, 80);
                    DrawString(det["Cr"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT,true,0);
                }
                DrawLine();
            }
        }


        private static void SetInvoiceFooter(PrintPageEventArgs e)
        {

        }
        #endregion

        #region "EXTRA FUNCTIONS"


        /// <summary>
        /// Encodes objdata["InvNo"] twice: as a 75×75 QR code at the right edge, and as a Code 128
        /// barcode starting at the left, separated by a vertical rule.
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
            // Level H lets the QR code stay readable with about 30% of it damaged.
            options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H);
            writer.Renderer = new BitmapRenderer();
            writer.Options = options;
            writer.Format = BarcodeFormat.QR_CODE;
            var result = writer.Write(objdata["InvNo"].ToString());
            graphic.DrawImage(result, rightMargin - 85, CurrentY + 5, 75, 75);

            // The separator sits 100 units in from the right margin, just left of the QR image at
            // rightMargin - 85.
            DrawLineVertical(rightMargin - 100, CurrentY, 85);

            //Barcode
            writer = new BarcodeWriter();
            options = new EncodingOptions
            {
                Width = InvoiceWidth-100,
                Height = 75,
                Margin = 0,
                PureBarcode = true
            };
            writer.Options = options;
            writer.Format = BarcodeFormat.CODE_128;
            result = writer.Write(objdata["InvNo"].ToString());

            CurrentY += 10;
            // The barcode is generated 75 high but drawn 65 high, so it is squeezed vertically.
            graphic.DrawImage(result, CurrentX, CurrentY, InvoiceWidth-100, 65);

            // The cursor moves 10 + 72 = 82 in total, clearing the QR code drawn 5 below the start
            // with a height of 75.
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
            DrawString(text, font, true, TextAlign.LEFT, false,leftadd);
        }
        /// <summary>
        /// Calls such as DrawString(text, font, false, 0) bind to this overload rather than the
        /// full form. The int matches exactly here, whereas the literal 0 would otherwise convert
        /// to TextAlign.
        /// </summary>
        private static void DrawString(string text, Font font, bool lineheight, int leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, false,leftadd);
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
        /// <summary>
        /// LEFT starts at leftMargin + leftadd and ignores CurrentX. CENTER centers within
        /// InvoiceWidth from CurrentX. RIGHT ends leftadd units short of rightMargin: rightMargin
        /// 290, leftadd 80 and text width 40 give x = 170. ismoney only affects RIGHT.
        /// </summary>
        private static void DrawString(string text, Font font, bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false,int leftadd=0)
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

            // The height is measured on the unformatted text. Passing false leaves CurrentY alone,
            // so the next call draws on the same row.
            if (lineheight)
                CurrentY += (int)graphic.MeasureString(text, font).Height;
        }

        /// <summary>
        /// Draws a dashed vertical line and does not move the cursor.
        /// </summary>
        private static void DrawLineVertical(int x, int y, int h)
        {
            graphic.DrawLine(BlackPen, x, y, x, y + h);
        }
        #endregion



        /// <summary>
        /// Pads 2 units above and 2 below the rule, so each call advances CurrentY by 4; the rule
        /// spans CurrentX to rightMargin.
        /// </summary>
        private static void DrawLine()
        {
            CurrentY+=2;
            graphic.DrawLine(BlackPen, CurrentX, CurrentY, rightMargin, CurrentY);
            CurrentY+=2;
        }

        /// <summary>
        /// Estimates the box height from a single-line measurement. Text of width 600 with 300
        /// available and a line height of 14 gives 600/300 × (14 + 10) = 48. Shorter text gets one
        /// line's height. The cursor then advances by that height, truncated.
        /// </summary>
        private static void TextInRect(string txt,int leftadd=10,StringAlignment align=StringAlignment.Center)
        {
            SizeF tsize = graphic.MeasureString(txt, InvoiceFont);
            RectangleF textLabel = new RectangleF(CurrentX + leftadd, CurrentY, InvoiceWidth, tsize.Width > InvoiceWidth-leftadd ? ((tsize.Width / (InvoiceWidth-leftadd)) * (tsize.Height + 10)) : tsize.Height);  //set rectangular bounds. 
            // sf is shared, so both alignments are reassigned on every call; the text is
            // vertically centered in the estimated box.
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = align;                
            graphic.DrawString(txt, InvoiceFont, Brushes.Black, textLabel, sf);
            CurrentY += (int)textLabel.Height;
        }

        /// <summary>
        /// Draws a solid, not dashed, outline and does not move the cursor.
        /// </summary>
        private static void DrawBox(int x, int y,int w, int h)
        {
            graphic.DrawRectangle(Pens.Black, x , y, w, h);
        }


        private static Graphics graphic;
        private static StringFormat sf = new StringFormat() ;

        

    }

    #endregion
}
