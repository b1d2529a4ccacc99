/*
 * Draws a point-of-sale receipt from the JSON in objdata onto a custom-sized PrintDocument, taking
 * layout, fonts, company details and options from Program.INI. PrintPOSInvoice wires the PrintPage
 * handler, sets paper and printer, resets paging state, and then either opens a preview or prints
 * directly. Each PrintPage event reloads the margins and calls DrawBill. DrawBill draws the
 * company and invoice heads on page 1 only, then the item rows unless skipbody is set, and the
 * totals footer when no further page is pending. All drawing advances the shared cursor CurrentY,
 * and the static page, skip and skipbody fields carry pagination from one PrintPage call to the
 * next.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using WebPrinter;
using Newtonsoft.Json.Linq;
using System.Drawing.Drawing2D;
using ZXing;


namespace TalteZa.Common
{
    public static class POSInvoiceGeneration
    {
        /// <summary>
        /// Static, so one document and one preview dialog are reused for every receipt printed by
        /// the process.
        /// </summary>
        static PrintDocument printdoc = new PrintDocument();
        static PrintPreviewDialog printd = new PrintPreviewDialog();

        public static string BillNo;
        /// <summary>
        /// The invoice to print; it must be set before PrintPOSInvoice, because every section reads
        /// its keys directly.
        /// </summary>
        public static JObject objdata;

        /// <summary>
        /// Read once from the INI when the class is first used; it sets the point size of
        /// ComHeadfont below.
        /// </summary>
        public static int companyfontsize = Convert.ToInt16(Program.INI.Read("INVOICEFONTSIZE", "head"));
        static double totdis = 0;

        #region[Attributes]
        // For invoice Body Printing
        private static int CurrentY;
        /// <summary>
        /// CurrentX stays at leftMargin and is the origin for centred text, rules and boxes;
        /// CurrentY is the running vertical cursor that every draw helper moves down the page.
        /// </summary>
        private static int CurrentX;
        
        // For Printing Page setting
        private static int leftMargin;
        /// <summary>
        /// rightMargin is the page width minus the configured right inset and is the edge for
        /// right-aligned text and horizontal rules.
        /// </summary>
        private static int rightMargin;
        private static int topMargin;
        private static int bottomMargin;
        /// <summary>
        /// InvoiceWidth is the centring width; InvoiceHeight is the limit the body and footer
        /// checks compare CurrentY against when deciding to break the page.
        /// </summary>
        private static int InvoiceWidth;
        private static int InvoiceHeight;

         // Invoice Setting Fonts and Brushes
        static Font ComHeadfont = new Font("Calibri", companyfontsize, FontStyle.Bold);
        static Font InvTitleFont = new Font("Calibri", 14.0f, FontStyle.Bold);
        static Font InvSubTitleFont = new Font("Calibri", 12.0f, FontStyle.Regular);
        static Font InvSubTitleFont2 = new Font("Calibri", 12.0f, FontStyle.Bold);

        /// <summary>
        /// Both brushes paint black; the CENTER branch of DrawString uses BlueBrush and the other
        /// branches use BlackBrush.
        /// </summary>
        static SolidBrush BlueBrush = new SolidBrush(Color.Black);
        static SolidBrush BlackBrush = new SolidBrush(Color.Black);
        static Pen BlackPen = new Pen(Color.Black);

        static Font InvoiceHeadFont = new Font("Calibri", 9.0f, FontStyle.Bold);
        static Font InvoiceFont = new Font("Calibri", 9.0f, FontStyle.Regular);
        static Font UnivofooterFont = new Font("Calibri", 7.0f, FontStyle.Bold);
        /// <summary>
        /// A value of 2 selects the narrow layout in SetInvoiceData, which drops the SN column and
        /// abbreviates the headings.
        /// </summary>
        static int invw = Convert.ToInt16(Program.INI.Read("INVOICE", "width"));
        /// <summary>
        /// Dash and gap lengths applied to BlackPen in SetCompanyHead, so rules are dashed from the
        /// first page onward.
        /// </summary>
        static float[] dash = { 5, 2, 5, 4 };

        /// <summary>
        /// Row counter shared by the return and body loops; the body loop compares it with skip to
        /// resume on a later page.
        /// </summary>
        static int i = 0;

        //Page Print Settings
        static int page = 1;
        /// <summary>
        /// Count of body rows already handled on earlier pages; skipbody marks a page that should
        /// carry only the footer.
        /// </summary>
        static int skip = 0;
        static bool skipbody = false;

        /// <summary>
        /// Names of stock_master fields joined to form an item's printed name; for example a
        /// setting "Name|Size" prints "Shirt L".
        /// </summary>
        static string[] namearr = Program.INI.Read("INVOICEITEM", "name").Split(new char[] { '|' });
        static int showitemcode = Convert.ToInt16(Program.INI.Read("INVOICEITEM", "itemcode"));

        #endregion
        /// <summary>
        /// Shared by every TextInRect call, which sets both of its alignments before each use.
        /// </summary>
        static StringFormat sf = new StringFormat();

        /// <summary>
        /// The Graphics of the page currently being printed, set in DrawBill; the draw helpers use
        /// it, so they can only run inside a PrintPage event.
        /// </summary>
        static Graphics graphic;

        #region[Graphics Printing]
        //Print2Printer
        public static void PrintPOSInvoice(byte p)
        {
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage); //a print that threw may have left it attached
            printdoc.PrintPage += new PrintPageEventHandler(print_PrintPage);

            // Zoom 1 shows the preview at actual size rather than fitted to the window.
            printd.PrintPreviewControl.AutoZoom = false;
            printd.WindowState = FormWindowState.Maximized;
            printd.PrintPreviewControl.Zoom = 1;

            // PaperSize takes width and height in hundredths of an inch, so the INI page values
            // are in those units.
            PaperSize cus = new PaperSize("MyCustomPage", Convert.ToInt16(Program.INI.Read("INVOICEPAGE", "width")), Convert.ToInt32(Program.INI.Read("INVOICEPAGE", "height")));
            printdoc.DefaultPageSettings.PaperSize = cus;

            printd.Document = printdoc;
                        
            printdoc.PrinterSettings.PrinterName = Program.printerbill;
            
            // Paging state is reset here so a new job starts on page 1 even if an earlier job
            // stopped part-way.
            page = 1;
            skip = 0;
            skipbody = false;

            // 1 opens the preview and 2 prints straight to the printer; any other value prints
            // nothing.
            if (p == 1)
                printd.ShowDialog();
            else if (p == 2)
                printdoc.Print();

            // Detaching after the job keeps exactly one subscription across calls.
            printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage);

        }

       public static void print_PrintPage(object sender, PrintPageEventArgs e)
        {
            leftMargin = Convert.ToInt16(Program.INI.Read("PRINMARGIN", "printleft"));
            // The right margin is measured in from the configured page width, not from the
            // printer's printable area.
            rightMargin = Convert.ToInt16(Program.INI.Read("INVOICEPAGE", "width")) - Convert.ToInt16(Program.INI.Read("PRINMARGIN", "printright"));
            topMargin = (int)e.PageSettings.PrintableArea.Top + 5;
            bottomMargin = (int)e.PageSettings.PrintableArea.Bottom - 5;

            InvoiceWidth = Convert.ToInt16(Program.INI.Read("INVOICEPAGE", "width"));
            InvoiceHeight = Convert.ToInt16(Program.INI.Read("INVOICEPAGE", "height"));

            DrawBill(e.Graphics, e);
        }

       private static void DrawBill(Graphics g, PrintPageEventArgs e)
       {
           // Cleared first, so a page ends the job unless the body or the footer asks for another
           // page.
           e.HasMorePages = false;

           graphic = g;
           CurrentY = topMargin;
           CurrentX = leftMargin;

           // The company and invoice heads appear only on the first page; later pages start
           // straight at the item table.
           if (page == 1)
           {
               SetCompanyHead(g);
               SetInvoiceHead();
           }


           // On a page added only for the footer, skipbody keeps the item table from being drawn a
           // second time.
           if (!skipbody)
               SetInvoiceData(e);


           // When the body has already filled the page, the footer waits for the last page.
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

            if (Program.INI.Read("COMPANY", "logo") == "1")
            {
                int height = Convert.ToInt16(Program.INI.Read("INVOICELOGO", "height"));
                int width = Convert.ToInt16(Program.INI.Read("INVOICELOGO", "width"));
                g.InterpolationMode = InterpolationMode.High;
                Image logo = Image.FromFile(AppDomain.CurrentDomain.BaseDirectory + @"img\logo.png");
                // Centres the logo across InvoiceWidth, offset by the left margin; for example
                // InvoiceWidth 280, logo width 100 and CurrentX 10 give x = 10 + 140 - 50 = 100.
                g.DrawImage(logo, CurrentX + ((InvoiceWidth / 2) - (width / 2)), CurrentY, width, height);
                // The image file is opened again on every first page and released right after
                // drawing.
                logo.Dispose();
                CurrentY +=  height;
            }

            DrawString(Program.INI.Read("COMPANY", "name"), ComHeadfont, TextAlign.CENTER);
            string name2 = Program.INI.Read("COMPANY", "name2");
            if (name2 != "")
            {
                DrawString(name2, ComHeadfont, TextAlign.CENTER);
            }
            string sub = Program.INI.Read("COMPANY", "sub");
            if (sub != "") { DrawString(Program.INI.Read("COMPANY", "sub"), InvTitleFont, TextAlign.CENTER); }
            string address = Program.INI.Read("COMPANY", "address");
            if (address != "") { DrawString(address, InvoiceFont, TextAlign.CENTER); }
            DrawString(Program.INI.Read("COMPANY", "web"), InvoiceFont, TextAlign.CENTER);
            DrawString(Program.INI.Read("COMPANY", "tp"), InvoiceFont, TextAlign.CENTER);

            string note = Program.INI.Read("NOTE", "head");
            if (note != "")
            {
                // The header note is wrapped and centred across the full width without
                // indentation.
                TextInRect(note, 0, StringAlignment.Center);
            }
            CurrentY += 5;
        }

        private static void SetInvoiceHead()
        {
            // Builds the title from the optional exchange marker and type; RefInv "12" with Type
            // "ORDER" gives "EXCHANGE ORDER INVOICE".
            DrawString((objdata["RefInv"].ToString()!=""?"EXCHANGE ":"") + (objdata["Type"].ToString()!=""?objdata["Type"].ToString()+" ":"") + "INVOICE", InvTitleFont, TextAlign.CENTER);
            DrawLine();
            // Drawn without advancing, so the date on the next call lands on the same line,
            // aligned right.
            DrawString("BILL NO : #" + objdata["InvNo"], InvoiceFont, false);
            DrawString(DateTime.Parse(objdata["Date"].ToString()).ToString("yyyy-MMM-dd"), InvoiceFont, TextAlign.RIGHT);
            CurrentY += 2;
            // Checks the token type rather than C# null, because a JSON null still comes back as a
            // token.
            if (objdata["user"].Type != JTokenType.Null)
                DrawString("CASHIER-" + objdata["user"]["firstname"], InvoiceFont, false);
            
            // This key may be absent or null, so both cases are tested before the table name is
            // read.
            if (objdata["dining_table_setup"] != null && objdata["dining_table_setup"].Type != JTokenType.Null)
                DrawString("CASHIER-" + objdata["dining_table_setup"]["Name"], InvoiceFont, false);
            
            if (objdata["RefInv"].ToString() != "")
                DrawString("EX BILL NO : #" + objdata["RefInv"], InvoiceFont, false);
            DrawString(DateTime.Parse(objdata["Date"].ToString()).ToString("h:mm:ss tt"), InvoiceFont, TextAlign.RIGHT);

            // A Seller value of "0" means no salesperson, and sales_emp is not read.
            if (objdata["Seller"].ToString() != "0")
            {
                DrawString("Seller-" + objdata["sales_emp"]["Name"], InvoiceFont);
            }

            DrawLine();
            if (objdata["From"].ToString() != "")
            {
                DrawString("TO/REF : " + objdata["From"].ToString(), InvoiceFont);
                DrawLine();
            }
            
            // The customer block is read only when CusID is non-empty, in which case customer must
            // hold Name, Address and Tp.
            if (objdata["CusID"].ToString() != "")
            {
                JToken cus = objdata["customer"];
                DrawString(cus["Name"].ToString(), InvoiceFont);
                if (cus["Address"].ToString() != "") DrawString(cus["Address"].ToString(), InvoiceFont);
                if (cus["Tp"].ToString() != "") DrawString(cus["Tp"].ToString(), InvoiceFont);
                DrawLine();
            }

        }

        private static void SetInvoiceData(PrintPageEventArgs e)
        {
            CurrentY += 2;

            // Left offsets of the columns; in the narrow layout the description and quantity start
            // at 0, and otherwise SN sits at 0, description at 20, quantity at 20, price at 50 and
            // discount at 120.
            int descripw = invw == 2 ? 0 : 20;
            int pricew = invw == 2 ? 20 : 50;
            int qtyw = invw == 2 ? 0 : 20;
            int disw = invw == 2 ? 90 : 120;

            // The header row is redrawn on every page that prints the body, because this method
            // runs once per page.
            if (invw != 2)
                DrawString("SN", InvoiceHeadFont, false);
            DrawString((invw == 2 ? "DES" : "DESCRIPTION"), InvoiceHeadFont, false, descripw);
            DrawString((invw == 2 ? "DIS" : "DISCOUNT"), InvoiceHeadFont, false, disw);
            DrawString((invw == 2 ? "AMT" : "AMOUNT"), InvoiceHeadFont, TextAlign.RIGHT);

            DrawLine();

            i = 0;
            // The discount total is reset only at the start of a job, so discounts from rows on
            // earlier pages still count in the footer.
            if (skip == 0) totdis = 0;

            //return to Exchange Invoice
            if (objdata["RefInv"].ToString() != "" && page == 1)
            {
                CurrentY += 5;
                DrawString("RETURN", InvoiceHeadFont, TextAlign.CENTER);
                DrawLine();

                foreach (JToken row in objdata["invoice_exchange"]["invoice_return"])
                {
                    if (CurrentY > InvoiceHeight)
                    {
                        page = page + 1;
                        e.HasMorePages = true;
                    }
                    else
                    {
                        e.HasMorePages = false;
                    }

                    i = i + 1;
                    // The return row puts its item code and stock name on one line, then quantity,
                    // price, discount and amount on the next.
                    DrawString(row["ItemCode"] + " " + row["stock_master"]["Name"], InvoiceFont, descripw);
                    CurrentY += 2;
                    DrawString(row["Qty"].ToString(), InvoiceFont, false, qtyw);
                    DrawString("X  " + row["Price"].ToString(), InvoiceFont, false, pricew);

                    // Return rows always place the discount at offset 120, whichever layout is
                    // selected.
                    if (Convert.ToDouble(row["Discount"]) > 0)
                        DrawString(row["Discount"].ToString(), InvoiceFont, false, true, 120);

                    DrawString(row["Amount"].ToString(), InvoiceFont, true, TextAlign.RIGHT, true);

                    CurrentY += 2;
                }
                DrawLine();
            }


            i = 0;
            if (objdata["RefInv"].ToString() != "")
            {
                CurrentY += 5;
                DrawString("ADD", InvoiceHeadFont, TextAlign.CENTER);
                DrawLine();
            }


            //Invoice Body
            foreach (JToken row in objdata["invoice_body"])
            {
                // Leaves a 20-unit reserve below the cursor; when the next row would pass the page
                // height, the method ends the page early.
                if (CurrentY + 20 > InvoiceHeight)
                {
                    page = page + 1;
                    e.HasMorePages = true;
                    // i counts rows already processed, including those skipped; for example 10
                    // rows with a break after row 6 sets skip to 6, and the next page passes over
                    // rows 1 to 6 and numbers the rest from 7.
                    skip = i;  //No of row skiping
                    return;
                }
                else
                {
                    e.HasMorePages = false;
                }

                i = i + 1;

                // Skipped rows do not move CurrentY, so the height check above still passes for
                // them on the continuation page.
                if (skip > 0 && i <= skip)
                {
                    continue;
                }

                if (invw != 2)
                    DrawString(i.ToString(), InvoiceFont, false);
                string itname = "";

                for (int j = 0; j < namearr.Length; j++)
                {
                    // Each configured field is appended with a trailing space, which is trimmed
                    // before drawing.
                    itname = itname + row["stock_master"][namearr[j]].ToString() + " ";
                }

                DrawString((showitemcode == 1 ? row["ItemCode"] + " " : "") + itname.TrimEnd(' '), InvoiceFont, descripw);
                CurrentY += 2;
                // Quantity, "X price" and any discount share one line through lineheight false;
                // the total at the right edge then advances the cursor.
                DrawString(row["Qty"].ToString(), InvoiceFont, false, qtyw);
                DrawString("X  " + row["Price"].ToString(), InvoiceFont, false, pricew);

                if (Convert.ToDouble(row["DiscountV"]) > 0)
                {
                    // On a left-aligned call the ismoney flag has no effect, so the discount
                    // prints as it arrived.
                    DrawString(row["DiscountV"].ToString(), InvoiceFont, false, true, disw);
                    // DiscountV is taken per unit: a discount of 10 on quantity 3 adds 30 to
                    // totdis.
                    totdis = totdis + Convert.ToDouble(row["DiscountV"]) * Convert.ToDouble(row["Qty"]);
                }

                DrawString(row["Total"].ToString(), InvoiceFont, true, TextAlign.RIGHT, true);

                CurrentY += 2;

                //Description
                if (row["Description"].ToString() != "")
                {
                    // The description is wrapped and indented 20 units beneath the item.
                    TextInRect(row["Description"].ToString(), 20, StringAlignment.Near);
                    CurrentY += 2;
                }

                //Serial No
                if (row["stock_master"]["SerialNo"].ToString() == "YES")
                {
                    string sno = "";
                    foreach (JToken srow in row["invoice_serial"])
                    {
                        sno = sno + srow["SerialNo"] + ", ";
                    }
                    // Serial numbers are joined as "A1, B2, " and the trailing comma and space are
                    // then trimmed, leaving "A1, B2".
                    TextInRect(sno.TrimEnd(' ').TrimEnd(','), 20, StringAlignment.Near);
                    CurrentY += 2;
                }
            }

            DrawLine();
        }

        private static void SetInvoiceFooter(PrintPageEventArgs e)
        {
            // The footer needs about 205 units; if they do not fit, another page is requested and
            // that page carries only the footer.
            if (CurrentY +205 > InvoiceHeight)
            {
                page = page + 1;
                e.HasMorePages = true;
                skipbody = true; //Footer Print Skip

            }
            else
            {
                e.HasMorePages = false;
                JToken pay = objdata["invoice_pay"];
                // Each footer label is right-aligned to end 70 units before rightMargin on the
                // same line, and its value is then right-aligned to rightMargin - 1 and moves
                // down; with rightMargin 270 the label ends at 200 and the amount at 269.
                DrawString("TOTAL AMOUNT: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
                DrawString(Convert.ToDouble(objdata["Total"]).ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);

                if (Convert.ToDouble(objdata["OtherCharges"]) > 0)
                {
                    DrawString(objdata["Tag"].ToString() + " CHARGES: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
                    DrawString(objdata["OtherCharges"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);
                }

                if (objdata["RefInv"].ToString() != "")
                {
                    if (Convert.ToDouble(objdata["invoice_exchange"]["Total"]) > 0)
                    {
                        DrawString("EXCHANGE TOTAL: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
                        DrawString(objdata["invoice_exchange"]["Total"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);
                    }
                }

                if (Convert.ToDouble(objdata["Discount"]) > 0)
                {
                    DrawString("BILL DISCOUNT: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
                    DrawString(objdata["Discount"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);
                    // The bill discount joins the row discounts, so totdis is the whole saving
                    // shown in the discount summary below.
                    totdis = totdis + Convert.ToDouble(objdata["Discount"]);
                }

                    DrawString("NET TOTAL: Rs.", InvoiceHeadFont, false,TextAlign.RIGHT,false,70);
                 DrawString(pay["NetTotal"].ToString(), InvoiceHeadFont,true, TextAlign.RIGHT, true, 1);

                DrawLine();

                DrawString("PAID: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT,false,70);
                DrawString(pay["Paid"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);

                DrawLine();

                if (Convert.ToDouble(pay["Cash"]) > 0)
                {
                    DrawString("CASH: Rs.",InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
                    DrawString(pay["Cash"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);
                }

                if (Convert.ToDouble(pay["Card"]) > 0)
                {
                    DrawString("CARD: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
                    DrawString(pay["Card"].ToString(), InvoiceHeadFont,true, TextAlign.RIGHT, true, 1);
                }

                // CHANGE is printed only when some cash or card amount was tendered.
                if (Convert.ToDouble(pay["Cash"]) > 0 || Convert.ToDouble(pay["Card"]) > 0)
                {
                    DrawString("CHANGE: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
                    DrawString(pay["Change"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);
                }

                if (Convert.ToDouble(pay["Balance"]) > 0)
                {
                    DrawString("DUE PAYABLE: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
                    DrawString(pay["Balance"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);
                }

                DrawLine();
                
                if (objdata["Type"].ToString() == "ORDER")
                {
                    CurrentY += 5;
                    // The box is half the invoice width and sits centred under the order number;
                    // for example InvoiceWidth 280 and CurrentX 10 give x = 75 and w = 138, and
                    // its height is measured from RefNo in the same font.
                    DrawBox((InvoiceWidth / 2 + CurrentX) / 2, CurrentY, InvoiceWidth / 2 - 2, (int)graphic.MeasureString(objdata["RefNo"].ToString(), InvSubTitleFont2).Height);
                    DrawString(objdata["InvNo"].ToString(), InvSubTitleFont2, true, TextAlign.CENTER);
                    DrawString("Hand Over Date : " +
                        DateTime.Parse(objdata["customer_order"]["HandOverDate"].ToString()).ToString("yyyy-MM-dd hh:mm tt"),
                        InvoiceHeadFont, TextAlign.CENTER);
                    DrawLine();
                }

                string note = Program.INI.Read("NOTE", "billno");
                if (note == "on")
                {
                    DrawString(objdata["InvNo"].ToString(), InvTitleFont, true, TextAlign.CENTER);
                    DrawLine();
                }
                string sinhala = Program.INI.Read("NOTE", "sinhaladisount");
                // This summary appears only when the INI switch is "1" and some discount was
                // given; for example row discounts of 35 plus a bill discount of 15 print "RS .
                // 50.00".
                if (sinhala =="1" && totdis > 0)
                {
                    CurrentY += 5;
                    DrawString("ඔබට ලබාදුන් මුලු වට්ටම", InvoiceHeadFont, false, TextAlign.CENTER,false,70);
                    CurrentY += 20;
                    DrawString("RS . " + string.Format("{0:0.00}", totdis), ComHeadfont, true, TextAlign.CENTER,false,70);
                    CurrentY += 5;
                    DrawLine();
                }

                string note2 = Program.INI.Read("NOTE", "notice");
                if (note2 != "")
                {
                    TextInRect(note2, 0, StringAlignment.Center);
                    DrawLine();
                }

                if (Program.INI.Read("COMPANY", "barcode") == "1")
                {
                    qrbarcode();
                }

                CurrentY += 2;
                // The fixed three-line credit at the bottom is printed in the small footer font.
                DrawString("System By Mivetec Solutions", UnivofooterFont, TextAlign.CENTER);
                DrawString("www.mivetec.example", UnivofooterFont, TextAlign.CENTER);
                DrawString("070 0000000", UnivofooterFont, TextAlign.CENTER);

                DrawLine();
                // The state is reset here as well, because printing from the preview dialog runs
                // the document again without going through PrintPOSInvoice.
                page = 1;
                skip = 0;
                skipbody = false;
            }
        }

        private static void qrbarcode()
        {
            // The QR code encodes the invoice number at high error correction and is drawn 75 by
            // 75 at the right edge.
            BarcodeWriter writer = new BarcodeWriter();
            ZXing.Common.EncodingOptions options = new ZXing.Common.EncodingOptions
            {
                Width = 75,
                Height = 75,
                Margin = 0,
                PureBarcode=false
                
            };
            options.Hints.Add(ZXing.EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.H);

            writer.Renderer = new ZXing.Rendering.BitmapRenderer();
            writer.Options = options;
            writer.Format = BarcodeFormat.QR_CODE;
            Bitmap bitmap1 = writer.Write(objdata["InvNo"].ToString());

            graphic.DrawImage(bitmap1, rightMargin-85, CurrentY+5, 75, 75);
            bitmap1.Dispose();

            // A vertical divider 100 units in from the right margin separates the QR code from the
            // linear barcode.
            DrawLineVertical(rightMargin - 100, CurrentY, 85);

            writer = new BarcodeWriter();
            options = new ZXing.Common.EncodingOptions
            {
                Width = InvoiceWidth -100,
                Height = 75,
                Margin = 0,
                PureBarcode = true
            };
            writer.Options = options;
            writer.Format = ZXing.BarcodeFormat.CODE_128;
            Bitmap bitmap2 = writer.Write(objdata["InvNo"].ToString());

            CurrentY += 10;
            // The Code 128 image is stretched to fill the width left of the divider and is
            // squeezed to 65 units high.
            graphic.DrawImage(bitmap2, CurrentX, CurrentY, InvoiceWidth - 100, 65);
            bitmap2.Dispose();

            // The 10 and 72 added here move the cursor past the 75-unit QR code that began 5 units
            // below the old cursor.
            CurrentY += 72;
            DrawLine();
        }

        private static void DrawString(String text, Font font)
        {
            DrawString(text, font, true, TextAlign.LEFT);
            
        }

        /// <summary>
        /// Advances the cursor and left-aligns text at the given offset from the left margin.
        /// </summary>
        private static void DrawString(String text, Font font, int leftadd=0)
        {
            DrawString(text, font, true, TextAlign.LEFT,false,leftadd);

        }

        private static void DrawString(String text, Font font, bool lineheight,int leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, false,leftadd);

            
        }

        /// <summary>
        /// Left-aligned despite the ismoney flag, which only changes right-aligned output.
        /// </summary>
        private static void DrawString(String text, Font font, bool lineheight, bool ismoney, int leftadd)
        {
            DrawString(text, font, lineheight, TextAlign.LEFT, ismoney, leftadd);


        }

        private static void DrawString(String text, Font font, bool lineheight)
        {
            DrawString(text, font,lineheight,TextAlign.LEFT);

        }

        private static void DrawString(String text, Font font, TextAlign align, bool ismoney = false)
        {

            DrawString(text, font, true, align, ismoney);

        }

        /// <summary>
        /// All the overloads end here; LEFT uses leftMargin plus leftadd, CENTER centres across
        /// InvoiceWidth from CurrentX, and RIGHT ends the text at rightMargin minus leftadd.
        /// </summary>
        private static void DrawString(String text, Font font, 
            bool lineheight=true, TextAlign align=TextAlign.LEFT, bool ismoney=false, int leftadd=0)
        {
            switch (align)
            {
                case TextAlign.LEFT:
                    graphic.DrawString(text, font, BlackBrush, leftMargin + leftadd, CurrentY);
                    break;
                case TextAlign.CENTER:
                    graphic.DrawString(text, font, BlueBrush,
                        CurrentX + (InvoiceWidth - (int)graphic.MeasureString(text, font).Width) / 2, CurrentY);
                    break;
                case TextAlign.RIGHT:
                    graphic.DrawString(ismoney? string.Format("{0:0.00}",Convert.ToDouble(text) ) : text, font, BlackBrush,
                        rightMargin-leftadd - (int)graphic.MeasureString(ismoney ? string.Format("{0:0.00}", Convert.ToDouble(text)) : text, font).Width, CurrentY);
                    break;
            }

            // The cursor advances by the height of the text as passed in, not of the formatted
            // money string.
            if (lineheight)
                CurrentY = CurrentY + (int)graphic.MeasureString(text, font).Height;
        }

        private static void DrawLineVertical(int x, int y, int h)
        {
            graphic.DrawLine(BlackPen, x, y, x, y + h);
        }

        private static void DrawLine()
        {
            // A 2-unit gap above and below keeps the rule clear of the text on either side.
            CurrentY = CurrentY + 2;
            graphic.DrawLine(BlackPen, CurrentX, CurrentY, rightMargin, CurrentY);
            CurrentY = CurrentY + 2;
        }

        private static void TextInRect(string txt,int leftadd=10, StringAlignment align = StringAlignment.Center)
        {
            SizeF size = graphic.MeasureString(txt, InvoiceFont);
            // A too-wide note gets a height of its width over the usable width times the line
            // height plus 10; for example a width of 450 over a usable width of 180 with a line
            // height of 15 gives 2.5 × 25 = 62.5.
            RectangleF rectF = new RectangleF(CurrentX+leftadd, CurrentY, InvoiceWidth, size.Width > (InvoiceWidth-leftadd) ? (size.Width / (InvoiceWidth-leftadd) * (size.Height + 10)) : size.Height);
            // The text is centred vertically in the estimated box, and the horizontal alignment is
            // chosen by the caller.
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = align;
            graphic.DrawString(txt, InvoiceFont, System.Drawing.Brushes.Black, rectF, sf);

            // The cursor moves by the estimated box height, not by the height of the text actually
            // drawn.
            CurrentY = CurrentY + (int)rectF.Height;
        }

        private static void DrawBox(int x, int y, int w, int h)
        {
            graphic.DrawRectangle(System.Drawing.Pens.Black, x, y, w, h);
        }
        #endregion
    }
}
