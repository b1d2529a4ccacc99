/*
 * Prints the token, order and exchange receipts from fixture JSON and checks the text. Each test
 * assigns the printer class's static objdata before calling PrintPOSInvoice, because the data is
 * handed over through that shared field and not as an argument.
 */
using Newtonsoft.Json.Linq;
using TalteZa.Common;
using Xunit;

namespace WebPrinter.Tests
{
    public class ReceiptTests : PrintTest
    {
        [Fact]
        public void TokenPrintsTheBillNoSellerAndNetTotal()
        {
            POSInvoiceToken.objdata = Json("receipt-token");
            string text = Text(() => POSInvoiceToken.PrintPOSInvoice(2));
            Assert.Contains("INVOICE TOKEN", text);
            Assert.Contains("2026-Dec-10", text);
            Assert.Contains("INV-2001", text);
            Assert.Matches(@"Seller\s+Kamal", text);
            Assert.Contains("1875.50", text);
        }

        [Fact]
        public void TokenWithoutSellerLeavesTheSellerOut()
        {
            JObject data = Json("receipt-token");
            // A JSON null seller, not a missing key, must drop the whole Seller line while the
            // bill number and total still print.
            data["sales_emp"] = JValue.CreateNull();
            POSInvoiceToken.objdata = data;
            string text = Text(() => POSInvoiceToken.PrintPOSInvoice(2));
            Assert.Contains("INV-2001", text);
            Assert.DoesNotContain("Seller", text);
            Assert.Contains("1875.50", text);
        }

        [Fact]
        public void OrderInvoicePrintsItsItemsAndTotals()
        {
            POSInvoiceOrderGeneration.objdata = Json("receipt-order");
            string text = Text(() => POSInvoiceOrderGeneration.PrintPOSInvoice(2));
            Assert.Contains("BILL NO : #ORD-3001", text);
            Assert.Matches(@"1\s+K10 Cake 1kg\s+300\s+X 2\s+25\s+550\.00", text);
            Assert.Matches(@"2\s+K20 Bread\s+550\s+X 1\s+550\.00", text);
            Assert.Contains("CASHIER-Nimal", text);
            // The totals trace as 1100 less the 100 bill discount plus 150 delivery, giving a 1150
            // net total. Paying 1200 in cash then gives 50 change.
            Assert.Matches(@"TOTAL AMOUNT: Rs\.\s+1100\.00", text);
            Assert.Matches(@"BILL DISCOUNT: Rs\.\s+100\.00", text);
            Assert.Matches(@"DELIVERY CHARGE: Rs\.\s+150\.00", text);
            Assert.Matches(@"NET TOTAL: Rs\.\s+1150\.00", text);
            Assert.Matches(@"PAID CASH: Rs\.\s+1200\.00", text);
            // With no card payment, the PAID CARD line is not printed at all.
            Assert.DoesNotContain("PAID CARD", text);
            Assert.Matches(@"CHANGE: Rs\.\s+50\.00", text);
        }

        [Fact]
        public void ExchangeReceiptPrintsTheBillNoDateAndNote()
        {
            POSExchangeGeneration.objdata = Json("receipt-exchange");
            string text = Text(() => POSExchangeGeneration.PrintPOSInvoice(2));
            Assert.Contains("EXCHANGE RECEIPT", text);
            Assert.Contains("2026-Dec-10", text);
            Assert.Contains("EXR-4001", text);
            Assert.Contains("Exchange within 7 days with this receipt", text);
        }
    }
}
