/*
 * Tests the letter-size invoices. PrintHalf runs POSInvoiceLetterHalf against a temporary copy of
 * the INI file with a half-letter INVOICEPAGE, and Print12 runs POSInvoiceLetter12 with the
 * shipped INI. The tests check totals, the Sinhala date header, that nothing carries over from an
 * earlier print, exchange and card payment, and paging. Paging covers items that overflow, items
 * that wrap, and a footer that would run off the page.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using rewrini;
using TalteZa.Common;
using Xunit;

namespace WebPrinter.Tests
{
    public class LetterInvoiceTests : PrintTest
    {
        // LetterHalf fills in a half-letter form: the shop that uses it sets INVOICEPAGE to that size
        static string PrintHalf(JObject data)
        {
            // Program.INI is static, so the shipped file is kept here and put back in finally,
            // whether or not the print throws.
            INIFile shipped = Program.INI;
            string halfletter = Path.GetTempFileName();
            // Replace only changes the copy when the shipped file has those two lines next to each
            // other with '\n' between them; otherwise the copy prints at the shipped size.
            File.WriteAllText(halfletter, File.ReadAllText(shipped.path).Replace("width=300\nheight=1100", "width=850\nheight=550"));
            Program.INI = new INIFile(halfletter);
            try
            {
                POSInvoiceLetterHalf.objdata = data;
                return Text(() => POSInvoiceLetterHalf.PrintPOSInvoice(2));
            }
            finally
            {
                Program.INI = shipped;
            }
        }

        /// <summary>
        /// Unlike PrintHalf, this prints with the shipped INI unchanged.
        /// </summary>
        static string Print12(JObject data)
        {
            POSInvoiceLetter12.objdata = data;
            return Text(() => POSInvoiceLetter12.PrintPOSInvoice(2));
        }

        [Fact]
        public void LetterHalfPrintsItsItemsAndTotals()
        {
            string text = PrintHalf(Json("letterhalf"));
            Assert.Contains("INV-2001", text);
            Assert.Contains("2026-Mar-15 10:20:00 AM", text);
            Assert.Contains("Kamal", text);
            Assert.Contains("Sunil Perera", text);
            Assert.Contains("Rice 5kg", text);
            Assert.Contains("Sugar 1kg", text);
            Assert.Contains("460.00", text);
            Assert.Contains("1,250.00", text);
            Assert.Contains("40.00", text);
            Assert.Contains("1,190.00", text);
        }

        // pdftotext gives only the first letters of each Sinhala word: Medin, Ravi (Sunday); Poson, Shani (Saturday)
        [Fact]
        public void LetterHalfPrintsTheSinhalaMonthDayAndYear()
        {
            JObject data = Json("letterhalf");
            // The date header is the first text line. Three Date values are printed, and the year
            // shown differs between the first two even though they fall in the same Gregorian
            // year.
            string march = PrintHalf(data).Split('\n')[0];
            data["Date"] = "2026-06-20 09:00:00";
            string june = PrintHalf(data).Split('\n')[0];
            data["Date"] = "2027-01-10 09:00:00";
            Assert.Contains("2570", PrintHalf(data).Split('\n')[0]);
            Assert.Contains("2569", march);
            Assert.Contains("\u0db8\u0dd0", march, StringComparison.Ordinal);
            Assert.Contains("\u0dc0\u0db1 \u0dbb", march, StringComparison.Ordinal);
            Assert.Contains("2570", june);
            Assert.Contains("\u0dd9\u0db4\u0dcf", june, StringComparison.Ordinal);
            Assert.Contains("\u0dc0\u0db1 \u0dc1", june, StringComparison.Ordinal);
        }

        [Fact]
        public void LetterHalfStartsEachInvoiceWithoutDiscount()
        {
            JObject data = Json("letterhalf");
            // The first print fills the class's static state. The second print, with no sales
            // employee and no discount, must show neither the employee nor the earlier 40.00
            // discount, only 0.00.
            PrintHalf(data);
            data["sales_emp"] = null;
            data["invoice_body"][0]["DiscountV"] = 0;
            string text = PrintHalf(data);
            Assert.DoesNotContain("Kamal", text);
            Assert.DoesNotContain("40.00", text);
            Assert.Matches(@"\s0\.00\s", text);
        }

        // 21 rows fill the list: the 22nd goes to page 2, and the discount counts both pages
        [Fact]
        public void LetterHalfCarriesItemsAndDiscountToASecondPage()
        {
            JObject data = Json("letterhalf");
            JArray body = (JArray)data["invoice_body"];
            for (int k = 0; k < 30; k++)
            {
                JToken item = body[1].DeepClone();
                item["stock_master"]["Name"] = "Item " + k;
                // Only the last added item has a discount. Its discount still has to reach the
                // total printed after the page break.
                item["DiscountV"] = k == 29 ? 1 : 0;
                body.Add(item);
            }
            string[] pages = PrintHalf(data).Split('\f');
            Assert.Contains("Item 18", pages[0]);
            // Page one still closes its item list with the dashed rule.
            Assert.Contains("-------", pages[0]);
            Assert.DoesNotContain("Item 19", pages[0]);
            Assert.Contains("Item 19", pages[1]);
            Assert.Contains("43.00", pages[1]);
        }

        // Item 18 would be the 21st row, which fits in one line but not in four
        [Fact]
        public void LetterHalfPutsAnItemThatWrapsPastTheListOnTheNextPage()
        {
            JObject data = Json("letterhalf");
            JArray body = (JArray)data["invoice_body"];
            for (int k = 0; k < 30; k++)
            {
                JToken item = body[1].DeepClone();
                // Only item 18 gets a name long enough to wrap over several lines.
                item["stock_master"]["Name"] = "Item " + k + (k == 18 ? " basmati rice of the long grain kind packed in a cloth bag of five kilograms with a handle and a zip and a label in three languages" : "");
                body.Add(item);
            }
            string[] pages = PrintHalf(data).Split('\f');
            Assert.Contains("Item 17", pages[0]);
            Assert.DoesNotContain("Item 18", pages[0]);
            Assert.Contains("Item 18", pages[1]);
        }

        [Fact]
        public void Letter12PrintsItsItemsAndTotals()
        {
            string text = Print12(Json("letter12"));
            Assert.Contains("BILL NO : #INV-3001", text);
            Assert.Contains("2026-Mar-15 10:20:00 AM", text);
            Assert.Contains("Rice 5kg white", text);
            Assert.Contains("Sugar 1kg", text);
            Assert.Contains("275.00", text);
            Assert.Contains("825.00", text);
            Assert.Contains("CASHIER-Nimal", text);
            Assert.Contains("1325.00", text);
            Assert.Contains("PAID CASH: Rs.", text);
            Assert.Contains("1500.00", text);
            Assert.Contains("175.00", text);
        }

        [Fact]
        public void Letter12PrintsAnExchangePaidByCard()
        {
            JObject data = Json("letter12");
            // Setting RefInv and invoice_exchange switches to the exchange layout. With cash at 0
            // and card at 1025, only the card payment line prints.
            data["RefInv"] = "INV-3000";
            data["invoice_exchange"] = new JObject { ["Total"] = 300 };
            data["invoice_pay"]["Cash"] = 0;
            data["invoice_pay"]["Card"] = 1025;
            string text = Print12(data);
            Assert.Contains("EXCHANGE INVOICE", text);
            Assert.Contains("EX BILL NO : #INV-3000", text);
            Assert.Contains("EXCHANGE TOTAL: Rs.", text);
            Assert.Contains("300.00", text);
            Assert.Contains("PAID CARD: Rs.", text);
            Assert.Contains("1025.00", text);
            Assert.DoesNotContain("PAID CASH", text);
        }

        [Fact]
        public void Letter12CarriesItemsToASecondPage()
        {
            JObject data = Json("letter12");
            JArray body = (JArray)data["invoice_body"];
            // Seventy extra items force a second page. BILL NO must be on page one only, and TOTAL
            // AMOUNT on page two only.
            for (int k = 0; k < 70; k++)
            {
                JToken item = body[1].DeepClone();
                item["stock_master"]["Name"] = "Item " + k;
                body.Add(item);
            }
            string[] pages = Print12(data).Split('\f');
            Assert.Contains("BILL NO", pages[0]);
            Assert.Contains("Item 0", pages[0]);
            Assert.DoesNotContain("TOTAL AMOUNT", pages[0]);
            Assert.DoesNotContain("BILL NO", pages[1]);
            Assert.Contains("Item 69", pages[1]);
            Assert.Contains("TOTAL AMOUNT", pages[1]);
        }

        // 61 items leave room at the page end for a few lines, not for the whole footer
        [Fact]
        public void Letter12PutsAFooterThatWouldRunOffThePageOnTheNextPage()
        {
            JObject data = Json("letter12");
            JArray body = (JArray)data["invoice_body"];
            // Together with the fixture's two items, these 59 copies make the 61 items.
            for (int k = 0; k < 59; k++)
                body.Add(body[1].DeepClone());
            string text = Print12(data);
            // The change line and the last footer line must both come out, on whichever page the
            // footer lands.
            Assert.Matches(@"CHANGE: Rs\.\s+175\.00", text);
            Assert.Contains("System By Example Vendor", text);
        }

        [Fact]
        public void Letter12WrapsALongDescriptionBesideItsPrice()
        {
            JObject data = Json("letter12");
            data["invoice_body"][0]["Description"] = "white, of the long grain kind, packed in a cloth bag of five kilograms with a handle and a label in three languages";
            string text = Print12(data);
            // '.' does not match a newline, so the first line of the wrapped description must
            // share its text line with the 250.00 unit price and the 500.00 line total. The rest
            // of the description follows on later lines.
            Assert.Matches(@"Rice 5kg white, of the long grain kind.*\s250\.00\s+500\.00\n", text);
            Assert.Contains("three languages", text);
        }

        [Fact]
        public void Letter12PagesAsBeforeAfterAPrintToAMissingPrinter()
        {
            JObject data = Json("letter12");
            JArray body = (JArray)data["invoice_body"];
            for (int k = 0; k < 70; k++)
                body.Add(body[1].DeepClone());
            POSInvoiceLetter12.objdata = data;
            string printer = Program.printerbill;
            Program.printerbill = "NoSuchPrinter";
            try { Assert.ThrowsAny<Exception>(() => POSInvoiceLetter12.PrintPOSInvoice(2)); }
            finally { Program.printerbill = printer; }
            Assert.Equal(2, Pages(() => POSInvoiceLetter12.PrintPOSInvoice(2)).Length);
        }
    }
}
