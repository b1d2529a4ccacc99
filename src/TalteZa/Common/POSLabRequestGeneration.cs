/*
 * Draws a lab request invoice for a point-of-sale printer using System.Drawing. The data comes
 * from the static objdata JSON object, and the layout (page size, margins, fonts and optional
 * blocks) comes from INI settings. PrintPOSInvoice sets up the PrintDocument and either previews
 * or prints it. Each PrintPage event runs DrawBill, which draws the company and invoice head on
 * page one, then the test rows, then the totals footer. Static fields carry the cursor position
 * and the paging state (page, skip, skipbody) from one page event to the next, so one job must
 * finish before another starts.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using WebPrinter;
using ZXing;
using ZXing.Common;
using System.Drawing.Text;



namespace TalteZa.Common
{
	public static class POSLabRequestGeneration
	{
		/// <summary>
		/// One document and one preview dialog are shared by every call, so the PrintPage handler
		/// has to be attached and detached around each job.
		/// </summary>
		private static PrintDocument printdoc = new PrintDocument();
		private static PrintPreviewDialog printd = new PrintPreviewDialog();
		public static string BillNo;
		public static JObject objdata;

		/// <summary>
		/// Read once, when the type is first used. A missing or non-numeric INI value throws at
		/// that point.
		/// </summary>
		public static int companyfontsize = Convert.ToInt16( Program.INI.Read("INVOICEFONTSIZE", "head"));
		/// <summary>
		/// Running total of row discounts plus the bill discount. The footer shows it when the
		/// discount note is enabled.
		/// </summary>
		private static double totdis = 0;

		/// <summary>
		/// Drawing cursor. Every helper draws at CurrentY and moves it down by what it drew, so the
		/// order of calls decides the layout.
		/// </summary>
		private static int CurrentY = 0, CurrentX = 0;
		private static int leftMargin, rightMargin, topMargin, bottomMargin;
		private static int InvoiceWidth, InvoiceHeight;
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
		/// <summary>
		/// A value of 2 selects the narrow layout: no SN column, short column titles and smaller
		/// column offsets.
		/// </summary>
		private static int invw = Convert.ToInt16(Program.INI.Read("INVOICE", "width"));
		private static float[] dash = { 5, 2, 5, 4 };
		/// <summary>
		/// Paging state between PrintPage events. i counts every body row from the start, skip is
		/// how many rows earlier pages already printed, and page 1 is the only page that draws the
		/// company and invoice head.
		/// </summary>
		private static int i = 0, page = 1, skip = 0;
		private static bool skipbody = false;

		private static String[] namearr = Program.INI.Read("INVOICEITEM", "name").Split('|');
		private static int showitemcode = Convert.ToInt16(Program.INI.Read("INVOICEITEM", "itemcode"));

		private static StringFormat sf = new StringFormat();
		/// <summary>
		/// Set by DrawBill on each page and used by every drawing helper, so the helpers work only
		/// inside a PrintPage event.
		/// </summary>
		private static Graphics graphic;
		/// <summary>
		/// p equal to 1 opens a modal preview and p equal to 2 prints straight to
		/// Program.printerbill. Any other value does nothing. objdata must be set before calling.
		/// </summary>
		public static void PrintPOSInvoice(byte p)
		{
			printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage); //a print that threw may have left it attached
			printdoc.PrintPage += new PrintPageEventHandler(print_PrintPage);
			printd.PrintPreviewControl.AutoZoom = false;
			printd.WindowState = FormWindowState.Maximized;
			printd.PrintPreviewControl.Zoom = 1;

			PaperSize psize = new PaperSize("MyCustomPage", Convert.ToInt16(Program.INI.Read("INVOICEPAGE", "width")), Convert.ToInt32(Program.INI.Read("INVOICEPAGE", "height")));   // custom paper size

			printdoc.DefaultPageSettings.PaperSize = psize;

			printd.Document = printdoc;
			printdoc.PrinterSettings.PrinterName = Program.printerbill;
			// Starts a new job at page one with no rows skipped, in case an earlier job stopped
			// midway.
			page = 1;
			skip = 0;
			skipbody = false;
			if (p == 1) printd.ShowDialog();
			else if (p == 2) printdoc.Print();
			// ShowDialog and Print return only after the job is done, so detaching the handler
			// here does not cut a job short.
			printdoc.PrintPage -= new PrintPageEventHandler(print_PrintPage);

		}


		/// <summary>
		/// Reads the margins and page size from the INI on every page. The right edge is the page
		/// width minus the right margin setting, for example 280 − 10 = 270.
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

		private static void DrawBill(Graphics g, PrintPageEventArgs e)
		{
			// Starts as the last page. SetInvoiceData or SetInvoiceFooter sets it to true when
			// content overflows.
			e.HasMorePages = false;
			graphic = g;
			CurrentY = topMargin;
			CurrentX = leftMargin;

			if (page == 1)
			{
				SetCompanyHead(g);
				SetInvoiceHead();
			}
			// skipbody is set when the rows fit but the footer did not, so the next page draws
			// only the footer.
			if(!skipbody) SetInvoiceData( e);
			// The footer is tried only once every row has been drawn.
			if (!e.HasMorePages)
			{
				SetInvoiceFooter( e);
			}
		}

		private static void SetCompanyHead(Graphics g)
		{
			CurrentY = topMargin;
			CurrentX = leftMargin;
			// The pen is static, so this dash pattern also applies to every later DrawLine and
			// DrawLineVertical call.
			BlackPen.DashPattern = dash;

			if (Program.INI.Read("COMPANY", "logo") == "1")
			{
				int height = Convert.ToInt16(Program.INI.Read("INVOICELOGO", "height"));
				int width = Convert.ToInt16(Program.INI.Read("INVOICELOGO", "width"));
				g.InterpolationMode = InterpolationMode.High;
				Image imgBitmap  = Image.FromFile(AppDomain.CurrentDomain.BaseDirectory + @"img\logo.png");
				// Centres the logo across the invoice width, starting from the left margin.
				g.DrawImage(imgBitmap, CurrentX + ((InvoiceWidth / 2) - (width / 2)), CurrentY, width, height);
				imgBitmap.Dispose();
				CurrentY += height;
			}

			DrawString(Program.INI.Read("COMPANY", "name"), ComHeadfont, TextAlign.CENTER);
			string alttitle = Program.INI.Read("COMPANY", "name2");
			if (alttitle != "") {
				DrawString(alttitle, ComHeadfont, TextAlign.CENTER);
			}
			string comsub = Program.INI.Read("COMPANY", "sub");
			if (comsub != "")
			{
				DrawString(Program.INI.Read("COMPANY", "sub"), InvTitleFont, TextAlign.CENTER);
			}
			string address = Program.INI.Read("COMPANY", "address");
			if (address != "")
			{
				DrawString(address, InvoiceFont, TextAlign.CENTER);
			}
			DrawString(Program.INI.Read("COMPANY", "web"), InvoiceFont, TextAlign.CENTER);
			DrawString(Program.INI.Read("COMPANY", "tp") , InvoiceFont, TextAlign.CENTER);

			string txt = Program.INI.Read("NOTE", "head");
			if (txt != "")
			{
				TextInRect(txt, 0, StringAlignment.Center);
            }

				CurrentY += 5;
		}

		private static void SetInvoiceHead()
		{
			DrawString("INVOICE", InvTitleFont, TextAlign.CENTER);
			DrawLine();

			// Drawn without moving down, so the right-aligned date that follows lands on the same
			// line. The cashier and time pair on the next lines works the same way.
			DrawString("BILL NO : #" + objdata["LabNo"], InvoiceFont, false);
			DrawString(DateTime.Parse(objdata["Date"].ToString()).ToString("yyyy-MMM-dd"), InvoiceFont, true, TextAlign.RIGHT, false, 0);

			CurrentY += 2;
			DrawString("CASHIER-" + objdata["user"]["firstname"], InvoiceFont, false);
			DrawString(DateTime.Parse(objdata["Date"].ToString()).ToString("h:mm:ss tt"), InvoiceFont, true, TextAlign.RIGHT, false, 0);

			DrawLine();

			// The patient block is drawn only when a patient ID is present.
			if (objdata["PID"].ToString() != "")
			{
				JToken patient = objdata["patient"];
				DrawString(patient["Title"] + " " + patient["Name"], InvoiceFont, true);
				if (patient["Address"].ToString() != "") DrawString(patient["Address"].ToString(), InvoiceFont, true);
				if (patient["Tp"].ToString() != "") DrawString(patient["Tp"].ToString(), InvoiceFont, true);
				DrawString(objdata["AgeDMY"] + " " + patient["Gender"], InvoiceFont, true);
				DrawLine();
			}
		}

		private static void SetInvoiceData(PrintPageEventArgs e)
		{
			CurrentY += 2;
			int leftaddint = invw == 2 ? 0 : 20;

			int leftaddsub2 = invw == 2 ? 90 : 120;


			// Header cells use lineheight false so they share one line. Only the right-aligned
			// AMOUNT cell moves the cursor down.
			if (invw != 2) DrawString("SN", InvoiceHeadFont, false);
			DrawString(invw == 2 ? "DES" : "DESCRIPTION", InvoiceHeadFont, false, leftaddint);
			DrawString(invw == 2 ? "DIS" : "DISCOUNT", InvoiceHeadFont, false, leftaddsub2);
			DrawString(invw == 2 ? "AMT" : "AMOUNT", InvoiceHeadFont, true, TextAlign.RIGHT, false, 0);
			DrawLine();

			i = 0;
			// The discount total is cleared only on the first body page, so it keeps adding up
			// across pages.
			if (skip == 0) totdis = 0;
			foreach (JToken row in objdata["lab_request_body"])
			{
				// Needs 20 units of room for a row. When the room runs out, it records how many
				// rows were counted in skip and asks for another page. Row rows then start again
				// after that count.
				if(CurrentY + 20 > InvoiceHeight) {
					page++;
					e.HasMorePages = true;
					skip = i;
					return;
				}

				e.HasMorePages = false;
				i++;
				// Rows that earlier pages already printed are counted but not drawn, so CurrentY
				// does not move for them.
				if (skip > 0  && i <= skip)
				{
					continue;
				}
				if (invw != 2) DrawString(i.ToString(), InvoiceFont, false);
				// This overload moves down a line after the test name, so the discount and amount
				// are drawn on the line below it. Each row therefore takes two lines.
				DrawString((row["lab_test_setup"]["TestName"]).ToString(), InvoiceFont, leftaddint);
				CurrentY += 2;
				// Left aligned, so the discount is printed as the raw string. Only the RIGHT
				// branch formats money.
				DrawString(row["DiscountV"].ToString(), InvoiceFont, false, true, leftaddsub2);
				totdis += Convert.ToDouble(row["DiscountV"]);
				DrawString(row["Amount"].ToString(), InvoiceFont, true, TextAlign.RIGHT, true, 0);
			}
			DrawLine();
	    }

		private static void SetInvoiceFooter(PrintPageEventArgs e)
		{
			// The footer needs 205 units of room. If that is not there, the rest of this page
			// stays empty and the next page draws only the footer.
			if (CurrentY + 205 > InvoiceHeight)
			{
				page++;
				e.HasMorePages = true;
				skipbody = true;
				return;
			}

			e.HasMorePages = false;
			JToken pay = objdata["lab_request_pay"];

			// Labels end 70 units left of the right edge and are drawn without moving down. Each
			// value is then right-aligned on the same line and formatted to two decimals.
			DrawString("TOTAL AMOUNT: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
            DrawString(Convert.ToDouble(objdata["Total"]).ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);
			if (Convert.ToDouble(objdata["Discount"]) > 0)
			{
				DrawString("BILL DISCOUNT: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
				DrawString(objdata["Discount"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);
				// The bill discount is added on top of the row discounts for the savings line
				// below.
				totdis += Convert.ToDouble(objdata["Discount"]);
				DrawString("NET TOTAL: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
				DrawString(pay["NetTotal"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);
			}
			DrawLine();
			DrawString("PAID: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
			DrawString(pay["Paid"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);
			DrawLine();
			if (Convert.ToDouble(pay["Cash"]) > 0)
			{
				DrawString("CASH: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
				DrawString(pay["Cash"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);
			}

			if (Convert.ToDouble(pay["Card"]) > 0)
			{
				DrawString("CARD: Rs.", InvoiceHeadFont, false, TextAlign.RIGHT, false, 70);
				DrawString(pay["Card"].ToString(), InvoiceHeadFont, true, TextAlign.RIGHT, true, 1);
			}

			// The change line appears if either cash or card is above zero.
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

			string note = Program.INI.Read("NOTE", "billno");
			if (note == "on")
			{
				DrawString(objdata["InvNo"].ToString(), InvTitleFont,true, TextAlign.CENTER, false, 0);
				DrawLine();
			}

            string sinhala = Program.INI.Read("NOTE", "sinhaladisount");
            if (sinhala == "1" && totdis > 0)
            {
                CurrentY += 5;
                // Centred like the other text, but lineheight is false, so the cursor is moved
                // down by hand with fixed steps.
                DrawString("ඔබට ලබාදුන් මුලු වට්ටම", InvoiceHeadFont, false, TextAlign.CENTER, false, 70);
                CurrentY += 20;
                DrawString("RS . -" + String.Format("{0:0.00}", totdis), ComHeadfont, false, TextAlign.CENTER, false, 70);
                CurrentY += 30;
                DrawLine();
            }

			string txt = Program.INI.Read("NOTE", "notice");
			if (txt != "")
			{
				TextInRect(txt, 0, StringAlignment.Center);
				DrawLine();
			}

			//QR code
			if (Program.INI.Read("COMPANY", "barcode") == "1"){

				qrbarcode();	
			}

			CurrentY += 2;
			DrawString("System By Mivetec Solutions", UnivofooterFont, TextAlign.CENTER);
			DrawString("www.mivetec.example", UnivofooterFont, TextAlign.CENTER);
			DrawString("000 5550100", UnivofooterFont, TextAlign.CENTER);
			DrawLine();

			// Resets the paging state after the last page so the next job starts clean.
			page = 1;
			skip = 0;
			skipbody = false;
		}

		private static void qrbarcode()
		{
			// Draws a 75×75 QR code of LabNo with high error correction, close to the right edge,
			// with a divider line to its left.
			var writer = new BarcodeWriter();
			EncodingOptions options = new EncodingOptions { Width = 75, Height = 75, Margin = 0, PureBarcode = false };
			options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.H);
			writer.Renderer = new ZXing.Rendering.BitmapRenderer();
			writer.Options = options;
			writer.Format = BarcodeFormat.QR_CODE;

			Bitmap bitmap = writer.Write(objdata["LabNo"].ToString());
			graphic.DrawImage(bitmap, (rightMargin - 85), (CurrentY + 5),  75, 75);
			bitmap.Dispose();
			DrawLineVertical((rightMargin - 100), CurrentY,  85);


			writer = new BarcodeWriter();
			// Then draws a Code 128 barcode of the same LabNo. It spans the invoice width less 100
			// and is 65 high. The cursor then moves past it.
			options = new EncodingOptions { Width = InvoiceWidth - 100, Height = 75, Margin = 0, PureBarcode = true };
			writer.Options = options;
			writer.Format = BarcodeFormat.CODE_128;
			bitmap = writer.Write(objdata["LabNo"].ToString());
			CurrentY += 10;
			graphic.DrawImage(bitmap, CurrentX,(CurrentY), InvoiceWidth - 100, 65);
			bitmap.Dispose();
			CurrentY += 72;

			DrawLine();
		}

		private static void DrawString(string text, Font font)
		{
			DrawString(text, font, true, TextAlign.LEFT, false, 0);
		}

		private static void DrawString(string text, Font font, int leftadd = 0)
		{
			DrawString(text, font, true , TextAlign.LEFT, false, leftadd);
		}
		private static void DrawString(string text, Font font, bool lineheight , int leftadd)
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

		private static void DrawString(string text, Font font, TextAlign align , bool ismoney = false)
		{
			DrawString(text, font, true, align, ismoney, 0);
		}
		/// <summary>
		/// LEFT draws at leftMargin plus leftadd. CENTER draws at CurrentX + (InvoiceWidth − text
		/// width) / 2, so a 100-wide text on a 280-wide invoice starts 90 in. RIGHT ends the text
		/// leftadd units before rightMargin. When ismoney is true, RIGHT first parses the text as a
		/// number and formats it to two decimals.
		/// </summary>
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
					graphic.DrawString(ismoney ? String.Format("{0:0.00}", Convert.ToDouble(text)): text, font, BlackBrush, (rightMargin - (leftadd)) - (int)graphic.MeasureString(ismoney ? String.Format("{0:0.00}", Convert.ToDouble(text)) : text, font).Width, CurrentY);
					break;
			}
			// Moves down by the height of the unformatted text, which is the same font and so the
			// same line height.
			if (lineheight) CurrentY += (int)graphic.MeasureString(text, font).Height;
		}

		private static void DrawLineVertical(int x, int y, int h)
		{
			graphic.DrawLine(BlackPen, x, y, x, y+h);
		}
		/// <summary>
		/// Moves down 2 units on each side of the line, so a line uses 4 units in all.
		/// </summary>
		private static void DrawLine()
		{
			CurrentY += 2;
			graphic.DrawLine(BlackPen, CurrentX, CurrentY, rightMargin, CurrentY);
			CurrentY += 2;
		}

		/// <summary>
		/// Estimates the box height from how many times the text overflows the available width. For
		/// example, text 560 wide in 280 of space, with a 15-high line, gives 2 × (15 + 10) = 50.
		/// Text that fits keeps one line height. The text is centred vertically in that box, and
		/// the cursor moves down by the full box height.
		/// </summary>
		private static void TextInRect(string txt, int leftadd = 10, StringAlignment align = StringAlignment.Center)
		{
			
			SizeF stringSize = graphic.MeasureString(txt, InvoiceFont);
				RectangleF rectF = new RectangleF(CurrentX + leftadd, CurrentY, InvoiceWidth,
				  stringSize.Width > (InvoiceWidth - leftadd) ? stringSize.Width / (InvoiceWidth - leftadd) * (stringSize.Height + 10) : stringSize.Height);

				sf.LineAlignment = StringAlignment.Center;
				sf.Alignment = align;
				graphic.DrawString(txt, InvoiceFont, Brushes.Black, rectF, sf);
				CurrentY += (int)rectF.Height;
		}


	}
}
