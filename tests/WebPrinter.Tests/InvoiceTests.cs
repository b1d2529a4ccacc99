/*
 * Tests POSInvoiceGeneration receipts: items and totals, exchange invoices, and paging. An
 * exchange invoice is built by merging the invoice-exchange fixture into the invoice fixture. When
 * items overflow, they must go to a second page with continuous row numbers, and the totals must
 * print on the last page only.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using TalteZa.Common;
using Xunit;

namespace WebPrinter.Tests
{
    public class InvoiceTests : PrintTest
    {
        [Fact]
        public void InvoicePrintsItsItemsAndTotals()
        {
            POSInvoiceGeneration.objdata = Json("invoice");
            string text = Text(() => POSInvoiceGeneration.PrintPOSInvoice(2));
            Assert.Contains("INV-1001", text);
            Assert.Contains("Rice 5kg", text);
            Assert.Contains("1200.00", text);
        }

        [Fact]
        public void ExchangeInvoicePrintsTheReturnedItemsAndTheExchangeTotal()
        {
            JObject data = Json("invoice");
            // Merge adds the exchange fields to the base invoice and overwrites any it shares with
            // it.
            data.Merge(Json("invoice-exchange"));
            POSInvoiceGeneration.objdata = data;
            string text = Text(() => POSInvoiceGeneration.PrintPOSInvoice(2));
            Assert.Contains("EXCHANGE INVOICE", text);
            Assert.Contains("EX BILL NO : #INV-0990", text);
            Assert.Matches(@"RETURN\s+C300 Tea 400g\s+1\s+X 450\s+450\.00\s+ADD\s+1\s+A100 Rice 5kg", text);
            Assert.Matches(@"EXCHANGE TOTAL: Rs\.\s+450\.00", text);
        }

        [Fact]
        public void ExchangeInvoicePrintsItsReturnsOnTheFirstPageOnly()
        {
            JObject data = Json("invoice");
            data.Merge(Json("invoice-exchange"));
            JArray body = (JArray)data["invoice_body"];
            // Thirty more copies of the first item force a second page.
            for (int n = 0; n < 30; n++)
                body.Add(body[0].DeepClone());
            POSInvoiceGeneration.objdata = data;
            string[] pages = Pages(() => POSInvoiceGeneration.PrintPOSInvoice(2));
            Assert.Equal(2, pages.Length);
            Assert.Contains("Tea 400g", pages[0]);
            Assert.DoesNotContain("Tea 400g", pages[1]);
            // The item rows, whose codes start with A or B, must be numbered 1 to 32 in order over
            // both pages. The return row (code C300) is left out of that count.
            Assert.Equal(Enumerable.Range(1, 32), Numbers(string.Join("\n", pages), @"^\s*(\d+)\s+[AB]\d00 "));
        }

        [Fact]
        public void ItemsThatOverflowThePageGoOnTheNextPage()
        {
            JObject data = Json("invoice");
            JArray body = (JArray)data["invoice_body"];
            JToken item = body[0];
            // A discount of 5 on each item, multiplied as the existing comment on the 350.00
            // shows, feeds the discount total checked on page two.
            item["DiscountV"] = 5;
            body.Clear();
            for (int n = 1; n <= 30; n++)
            {
                JToken copy = item.DeepClone();
                // Distinct codes C01 to C30 let Numbers tell which items landed on which page.
                copy["ItemCode"] = "C" + n.ToString("00");
                body.Add(copy);
            }
            POSInvoiceGeneration.objdata = data;
            string[] pages = Pages(() => POSInvoiceGeneration.PrintPOSInvoice(2));
            Assert.Equal(2, pages.Length);
            int[] first = Numbers(pages[0], @"C(\d\d) Rice"), second = Numbers(pages[1], @"C(\d\d) Rice");
            Assert.True(first.Length > 0 && second.Length > 0);
            // Taken together, the two pages must hold every item exactly once and in order.
            Assert.Equal(Enumerable.Range(1, 30), first.Concat(second));
            // Row numbers carry on across the page break. For example, if page one holds 17 items,
            // page two starts with "18 C18".
            Assert.Matches(@"\b" + (first.Length + 1) + @"\s+C" + (first.Length + 1).ToString("00"), pages[1]);
            // No total prints on the first page, and the net total prints once, on the last page.
            Assert.DoesNotContain("TOTAL", pages[0]);
            Assert.Single(Regex.Matches(pages[1], @"NET TOTAL: Rs\.\s+1200\.00"));
            // the discounts of every page: 30 x 2 x 5 on the items and 50 on the bill
            Assert.Contains("RS . 350.00", pages[1]);
        }
    }
}
