/*
 * Renders an order ticket from the static objdata, either into a maximized preview or straight to
 * a printer named in config.ini for the ticket's type. PrintPOSInvoice wires print_PrintPage to a
 * shared PrintDocument. Each page event sets margins from the printable area plus INI offsets,
 * then DrawBill draws the logo and header on page 1 and the item list on every page. All drawing
 * moves the static cursor fields CurrentX and CurrentY through the DrawString, DrawLine and
 * TextInRect helpers. Paging state in page and skip carries across page events, so prints must not
 * overlap.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using rewrini;
using GenCode128;
using WebPrinter;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace TalteZa.Common
{
    public static class POSOrderTicketGeneration
    {
        private static PrintDocument printdoc = new PrintDocument();
        private static PrintPreviewDialog printd = new PrintPreviewDialog();
        public static INIFile INI = new INIFile(AppDomain.CurrentDomain.BaseDirectory + "data\\config.ini");

        public static string BillNo;
        /// <summary>
        /// Must be set before PrintPOSInvoice: its Type picks the printer, and every drawing step
        /// reads from it.
        /// </summary>
        public static OrderTicket objdata;
        
        /// <summary>
        /// 1 shows the preview dialog and 2 prints directly; with any other value PrintPOSInvoice
        /// prints nothing.
        /// </summary>
        public static byte printdirectorder = Convert.ToByte(INI.Read("ORDERTICKET", "directprint"));
        public static string printerbill = "";
        public static int companyfontsize = Convert.ToInt16(WebPrinter.Program.INI.Read("INVOICEFONTSIZE", "head"));
        
        private static int CurrentY; //For the Y Axix in the Page
        private static int CurrentX;
       
        static int leftMargin, rightMargin, topMargin, bottomMargin, InvoiceWidth, InvoiceHeight;
        static double totdis = 0;

        private static Font ComHeadfont = new Font("Calibri", companyfontsize, FontStyle.Bold);
        private static Font InvTitleFont = new Font("Calibri", 14, FontStyle.Bold);
        private static Font InvTitleFontBig = new Font("Calibri", 18, FontStyle.Bold);
        private static Font InvSubTitleFont = new Font("Calibri", 10, FontStyle.Regular);
        private static Font InvSubTitleFontBold = new Font("Calibri", 12, FontStyle.Bold);
        private static SolidBrush BlueBrush = new SolidBrush(Color.Black);
        private static SolidBrush BlackBrush = new SolidBrush(Color.Black);
        private static Pen BlackPen = new Pen(Color.Black);
        private static Pen BlackPen2 = new Pen(Color.Black, 2);
        private static Font InvoiceHeadFont = new Font("Calibri", 9, FontStyle.Bold);
        private static Font InvoiceFont = new Font("Calibri", 10, FontStyle.Bold);
        private static Font UnivofooterFont = new Font("Calibri", 8, FontStyle.Bold);

        private static Graphics graphic;
        private static int invw = Convert.ToInt16(WebPrinter.Program.INI.Read("INVOICE", "width"));

        /// <summary>
        /// Dash and gap lengths for BlackPen, applied in SetCompanyHead, so the separators drawn by
        /// DrawLine are dashed.
        /// </summary>
        static float[] dash = { 5, 2, 5, 4 };
        /// <summary>
        /// skip holds how many items earlier pages already printed. page counts pages within the
        /// current print and decides whether the header is drawn.
        /// </summary>
        static int skip = 0;
        static int page = 1;
        static int i = 0;
        /// <summary>
        /// Height of the last rectangle TextInRect drew without advancing CurrentY, so the caller
        /// can step past it after drawing more on the same row.
        /// </summary>
        static int lineaddheight = 0;
        static bool skipbody=false;
        /// <summary>
        /// Shared by every TextInRect call, which resets its alignments each time.
        /// </summary>
        static StringFormat sf = new StringFormat();
        public static void PrintPOSInvoice()
        {
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage); //a print that threw may have left it attached
            printdoc.PrintPage += new PrintPageEventHandler(print_PrintPage);
            printd.PrintPreviewControl.AutoZoom = false;
            printd.WindowState = FormWindowState.Maximized;
            printd.PrintPreviewControl.Zoom = 1;

            // StandardPrintController prints without the progress dialog the default controller
            // shows.
            PrintController printController = new StandardPrintController();
            printdoc.PrintController = printController;
            printd.Document = printdoc;
            printdoc.PrinterSettings.PrinterName = INI.Read("PRINTER", objdata.Type);
            // Paging state is reset here so each print starts at the first item with the header
            // drawn.
            page = 1; skip = 0; skipbody = false;
            if (printdirectorder == 1) printd.ShowDialog();
            else if (printdirectorder == 2) printdoc.Print();
            // Detaching after the dialog or print returns keeps later prints of the shared
            // document from running this handler twice.
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage);
        }

       
        //Create Content for Pos Invoice
        public static void print_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Margins are the printable area shrunk by INI offsets on the left and right and by a
            // fixed 5 units top and bottom. InvoiceWidth and InvoiceHeight stay the full printable
            // area.
            leftMargin = (int)e.PageSettings.PrintableArea.Left+ Convert.ToInt16(WebPrinter.Program.INI.Read("PRINMARGIN", "printleft")); 
            rightMargin = (int)e.PageSettings.PrintableArea.Right- Convert.ToInt16(WebPrinter.Program.INI.Read("PRINMARGIN", "printright"));
            topMargin = (int)e.PageSettings.PrintableArea.Top+5;
            bottomMargin = (int)e.PageSettings.PrintableArea.Bottom-5;
            InvoiceWidth = (int)e.PageSettings.PrintableArea.Width;
            InvoiceHeight = (int)e.PageSettings.PrintableArea.Height;


            DrawBill(e.Graphics, e);
        }
        private static void DrawBill(Graphics g, PrintPageEventArgs e)
        {
            // Defaults to a last page; SetInvoiceData turns this on when items overflow.
            e.HasMorePages = false;
            graphic = g;
            CurrentY = topMargin;
            CurrentX = leftMargin;
            if (page == 1)
            {
                   SetCompanyHead(g);
                SetInvoiceHead();
            }
            
            if (!skipbody)SetInvoiceData(e);
            // After the final page, page and skip return to their start values for the next print.
            if (!e.HasMorePages) { page = 1; skip = 0; }
        }



        #region "PRINT PRE VIEW"

        //To Print Company Head
        private static void SetCompanyHead(Graphics g)
        {
            CurrentY = topMargin;
            CurrentX = leftMargin;
            BlackPen.DashPattern = dash;
           if(Program.INI.Read("ORDERTICKET", "logo") == "1")
            {
                g.InterpolationMode = InterpolationMode.High;
                Image logo =  Image.FromFile(AppDomain.CurrentDomain.BaseDirectory + "img\\logo.png");
                // The 120 by 120 logo is centred: with an InvoiceWidth of 280 it starts 80 units
                // right of CurrentX. CurrentY then moves 130 past it, plus 5 more.
                g.DrawImage(logo, CurrentX+((InvoiceWidth- 120)/2), CurrentY+5, 120,120);
                logo.Dispose();
                CurrentY += 120+10;
            }
            CurrentY += 5;
        }

        //To Print Invoice Head
        private static void SetInvoiceHead()
        {
            DrawString(objdata.Head +" ORDER TICKET", InvTitleFont, TextAlign.CENTER);


            DrawLine();
            // Two-column rows: the left cell is drawn with lineheight false so the right cell
            // shares its Y. Only the right cell's height advances CurrentY.
            DrawString("Date", InvSubTitleFont, false, TextAlign.CENTER, false, 0, 0, InvoiceWidth/2);
            DrawString("Teller", InvSubTitleFont, true, TextAlign.CENTER, false, InvoiceWidth/2, 0, InvoiceWidth /2);
            DrawString(objdata.Date.ToString("h:mm:ss tt"), InvSubTitleFontBold, false, TextAlign.CENTER, false, 0, 0, InvoiceWidth/2);
            DrawString(objdata.Teller, InvSubTitleFontBold, true, TextAlign.CENTER, false, InvoiceWidth/2, 0, InvoiceWidth/2);
            DrawLine();


            // Without a table number the ticket shows the bill number, with a hand-over date
            // beside it for ORDER tickets. For other categories the label and number stack in the
            // left half.
            if (objdata.TableNo == "")
            {
                if (objdata.Category == "ORDER") {
                    DrawString("BILL NO", InvSubTitleFont, false, TextAlign.CENTER, false, 0, 0, InvoiceWidth/2);
                    DrawString("HAND OVER DATE", InvSubTitleFont, true, TextAlign.CENTER, false, InvoiceWidth/2, 0, InvoiceWidth / 2);
                    DrawString(objdata.ONo, InvSubTitleFontBold, false, TextAlign.CENTER, false, 0, 0, InvoiceWidth/2);
                    DrawString(objdata.HandOverDate.ToString("yyyy-MM-dd h:mm tt"), InvSubTitleFontBold,true, TextAlign.CENTER, false, InvoiceWidth/2, 0, InvoiceWidth / 2);
                }
                else
                {
                    DrawString("BILL NO", InvSubTitleFont,true , TextAlign.CENTER, false, 0, 0, InvoiceWidth / 2);
                    DrawString(objdata.ONo, InvSubTitleFontBold, true, TextAlign.CENTER, false,0, 0, InvoiceWidth / 2);
                }
            }
            else {
                DrawString("TABLE NO", InvSubTitleFont, false, TextAlign.CENTER, false, 0, 0, InvoiceWidth / 2);
                DrawString("ISSUE NO", InvSubTitleFont, true, TextAlign.CENTER, false, InvoiceWidth / 2, 0, InvoiceWidth / 2);
                DrawString(objdata.TableNo, InvSubTitleFontBold, false, TextAlign.CENTER, false,0, 0, InvoiceWidth/2);
                // The box is drawn at the current Y before the text, spanning the right half less
                // 2 units and sized to the issue number's measured height.
                DrawBox(InvoiceWidth / 2 + CurrentX, CurrentY, (InvoiceWidth / 2) - 2, (int)graphic.MeasureString(objdata.ONo, InvSubTitleFontBold).Height);
                DrawString(objdata.ONo, InvSubTitleFontBold, true, TextAlign.CENTER, false, InvoiceWidth / 2, 0, InvoiceWidth / 2);
            }
            DrawLine();
            DrawString("Type", InvSubTitleFont, false, TextAlign.CENTER, false, 0, 0, InvoiceWidth / 2);
            DrawString("NO", InvSubTitleFont, true, TextAlign.CENTER, false, InvoiceWidth / 2, 0, InvoiceWidth / 2);
            DrawString(objdata.TicketType, InvSubTitleFontBold, false, TextAlign.CENTER, false, 0, 0, InvoiceWidth/2);
            DrawString(objdata.ExInvNo, InvSubTitleFontBold, true, TextAlign.CENTER, false, InvoiceWidth/2, 0, InvoiceWidth/2);

            CurrentY += 2;
            DrawLine();
            if (objdata.Name != "")
            {
                // A leftadd and newwidth of 0 centre these lines across the full invoice width.
                DrawString("EMPLOYEE NAME", InvSubTitleFont, true, TextAlign.CENTER, false, 0, 0, 0);
                DrawString(objdata.Name, InvSubTitleFontBold, true, TextAlign.CENTER, false, 0, 0, 0);
                DrawLine();
            }

        }


        //To Print Invoice Data
        private static void SetInvoiceData(PrintPageEventArgs e)
        {

            CurrentY+=2;
         
            // This is drawn at the top of the item list, so the reprint notice appears on every
            // page, not just the first.
            if (objdata.RePrint) {
                DrawString("RE-PRINT", InvTitleFontBig, true, TextAlign.CENTER, false, 0,0,0);
                DrawLine();
            }


                 // i counts items from the start of the list on every pass, including those
                 // skipped as already printed.
                 i = 0;
                totdis = 0;
            foreach (OrderItems x in objdata.Items)
                {
                // Overflow is checked against the printable height before i advances, so skip
                // records the items handled so far. With 10 items and room for 6, the 7th check
                // sets skip to 6. Page 2 then passes over items 1 to 6 and prints 7 to 10.
                if (CurrentY + 20 > InvoiceHeight)
                { page++; e.HasMorePages = true; skip = i; return; } else e.HasMorePages = false;
                    i++;
                    if (skip > 0 && i <=skip) continue;

                // The name leaves 30 units on the right for the quantity and does not advance
                // CurrentY, so the quantity prints on the same row, right-aligned 20 units in from
                // rightMargin.
                TextInRect(x.Name, InvTitleFont, 0, System.Drawing.StringAlignment.Near, false, 30);

                DrawString(x.Qty.ToString(), InvTitleFont, false, TextAlign.RIGHT, false, 20, 0, 0);
                // Removed items are struck through with two thick lines, 10 units inside the top
                // and bottom of the name's rectangle.
                if(x.Status == "REMOVED")
                {
                    DrawLine2(CurrentY+10);
                    DrawLine2((CurrentY+ lineaddheight)-10);
                }
                        // Steps past the name rectangle whose height TextInRect stored in
                        // lineaddheight.
                        CurrentY = CurrentY + lineaddheight + 2;
                        if (x.Description != "")
                        {
                     TextInRect(x.Description, InvSubTitleFontBold, 0, System.Drawing.StringAlignment.Near, false);
                            CurrentY = CurrentY + lineaddheight+2;
                        }
                DrawLine();
                    }
        }

        private static void qrbarcode()
        {
        }

        #endregion

        #region "For Design"

        //Calling the String to Draw and x,y Points from Margin Points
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

        private static void DrawString(string text, Font font, TextAlign align, bool ismoney = false)
        {
            DrawString(text, font, true, align, ismoney,0,0,0);
        }


        //Printing & Checking Print Area (if Width & align=RIGHT then Printing String from Right
        private static void DrawString(string text, Font font,
                                    bool lineheight = true, TextAlign align = TextAlign.LEFT, bool ismoney = false, int leftadd = 0
                                    , int rightadd = 0, int newwidth = 0)
        {
            // leftadd offsets from leftMargin, or from rightMargin for RIGHT. rightadd is used
            // only for RIGHT, and newwidth only for CENTER.
            switch (align)
            {
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, System.Drawing.Brushes.Black, leftMargin + leftadd, CurrentY);
                    break;
                case TextAlign.CENTER:
                    // Centres within newwidth starting at leftadd, or across the rest of the width
                    // when newwidth is 0. For example, InvoiceWidth 280, leftadd 140, newwidth 140
                    // and text 40 wide gives CurrentX + 140 + 50.
                    graphic.DrawString(text, font, BlueBrush, CurrentX+leftadd+((newwidth==0? InvoiceWidth - leftadd:newwidth) - (int)graphic.MeasureString(text, font).Width) / 2 , CurrentY);
                    break;
                case TextAlign.RIGHT:
                    graphic.DrawString(ismoney ? String.Format("{0:0.00}", Convert.ToDouble(text)) : text, font, System.Drawing.Brushes.Black, rightMargin - leftadd -
                        (int)graphic.MeasureString(ismoney ? String.Format("{0:0.00}", Convert.ToDouble(text)) : text, font).Width - rightadd, CurrentY);
                    break;
            }

            // CurrentY advances by the height of the text as passed in, before any money
            // formatting.
            if (lineheight) CurrentY += (int)graphic.MeasureString(text, font).Height;
        }

        //To Print a Line Vertical
        private static void DrawLineVertical(int x, int y, int h)
        {
            // Draws with BlackPen, so the line is dashed once SetCompanyHead has set the pattern.
            graphic.DrawLine(BlackPen, x, y, x, y + h);
        }

        //To Print Line
        private static void DrawLine()
        {
            // Two units of space above and below keep the separator clear of the text around it,
            // four units in all.
            CurrentY += 2;
            graphic.DrawLine(BlackPen, CurrentX, CurrentY, rightMargin, CurrentY);
            CurrentY += 2;
        }

        private static void DrawLine2(int y)
        {
            // Leaves CurrentY unchanged, so callers place the line at an absolute Y.
            graphic.DrawLine(BlackPen2, CurrentX, y, rightMargin, y);
        }

        private static void TextInRect(string txt, Font font, int leftadd = 10, StringAlignment align = StringAlignment.Center, bool lineadd = true,int rightadd=0)
        {
            // A single pass turns each pair of spaces into one, so four spaces become two.
            string gtext = txt.Replace("  ", " ");
            SizeF size = graphic.MeasureString(gtext, font);

            // Text wider than the space between leftadd and rightadd gets a height scaled by how
            // many widths it spans, with each line padded by 15. For example, text 500 wide in 250
            // units at height 20 gives 2 × 35 = 70.
            RectangleF rect = new RectangleF(CurrentX + leftadd, CurrentY, InvoiceWidth - (rightadd + leftadd), size.Width > InvoiceWidth - (leftadd + rightadd) ? (size.Width / (InvoiceWidth - (leftadd + rightadd))) * (size.Height + 15) : size.Height);

                sf.LineAlignment = StringAlignment.Near;
                sf.Alignment = align;

                graphic.DrawString(gtext, font, Brushes.Black, rect, sf);

                // With lineadd false the height goes to lineaddheight instead, letting the caller
                // draw more on the same row first.
                if (lineadd) CurrentY += (int)rect.Height; else lineaddheight = (int)rect.Height;
        }

        private static void DrawBox(int x,int y,int w, int h)
        {
            // Unlike DrawLine, this uses the solid stock black pen, so the outline is never
            // dashed.
            graphic.DrawRectangle(Pens.Black, x, y, w, h);

        }
        #endregion
    }
}
