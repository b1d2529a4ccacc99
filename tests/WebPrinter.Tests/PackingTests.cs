/*
 * Tests the packing labels. POSPackingGeneration prints one full label per page, count times.
 * PackingGeneration3in1 prints three cards across a row, with AssertRow checking that they line
 * up. POSPackingLabelGeneration prints the shipping fields and payment when they are present and
 * falls back to the customer's details when they are not.
 */
using Xunit;

namespace WebPrinter.Tests
{
    public class PackingTests : PrintTest
    {
        [Fact]
        public void PackingPrintsOnePagePerCountWithDatesAndPrice()
        {
            POSPackingGeneration.objdata = Json("packing");
            POSPackingGeneration.count = 2;
            // With a count of 2, each of the two pages must carry every field, including both
            // dates and the price.
            string[] pages = Pages(() => POSPackingGeneration.PrintPOSInvoice(2));
            Assert.Equal(2, pages.Length);
            foreach (string page in pages)
            {
                Assert.Contains("Chilli Powder", page);
                Assert.Contains("2026 JAN 05", page);
                Assert.Contains("2026 JUL 05", page);
                Assert.Contains("Rs. 450.00", page);
                // The weight is printed followed by a ± sign.
                Assert.Contains("500g ±", page);
                Assert.Contains("Item Code : P100", page);
            }
        }

        [Fact]
        public void Packing3in1PrintsThreeAlignedCardsWithLotAndPrice()
        {
            PackingGeneration3in1.objdata = Json("packing3in1");
            PackingGeneration3in1.count = 1;
            string text = Text(() => PackingGeneration3in1.PrintPOSInvoice(2));
            AssertRow(text, "Curry Powder");
            Assert.Contains("2026-07-05", text);
            // The item code and the lot are joined by " - ".
            Assert.Contains("P200 - 0007", text);
            Assert.Contains("Rs. 150.00", text);
        }

        // each card starts its own margin in from its third of the page
        [Fact]
        public void Packing3in1KeepsAWideCardMarginOnThePage()
        {
            PackingGeneration3in1.objdata = Json("packing3in1");
            PackingGeneration3in1.count = 1;
            // cardleft is static and is restored in finally. Even with a margin of 100, the three
            // cards must still start at one height.
            int margin = PackingGeneration3in1.cardleft;
            PackingGeneration3in1.cardleft = 100;
            try { AssertRow(Text(() => PackingGeneration3in1.PrintPOSInvoice(2)), "Curry Powder"); }
            finally { PackingGeneration3in1.cardleft = margin; }
        }

        [Fact]
        public void PackingLabelShipsToShipFieldsAndShowsOrderTotal()
        {
            POSPackingLabelGeneration.objdata = Json("packinglabel");
            string text = Text(() => POSPackingLabelGeneration.PrintPOSInvoice(2));
            Assert.Contains("Kamal", text);
            Assert.Contains("12 Lake Road", text);
            Assert.Contains("Kandy", text);
            // The address must not print the comma that follows its road part.
            Assert.DoesNotContain("Road,", text);
            Assert.Contains("0771234567", text);
            Assert.Contains("EXCHANGE INVOICE NO", text);
            Assert.Contains("ORD-3001", text);
            Assert.Contains("LKR 1200.00", text);
            Assert.Contains("CASH ON DELIVERY", text);
            // When ship fields are present, they replace the customer's name, so the customer must
            // not appear.
            Assert.DoesNotContain("Sunil", text);
        }

        [Fact]
        public void PackingLabelFallsBackToCustomerWithoutShipFieldsOrPay()
        {
            var data = Json("packinglabel");
            // Blank ship fields make the label use the customer's name, address and phone.
            // Removing invoice_order_pay drops the NET TOTAL line.
            data["ShipName"] = data["ShipAddress"] = data["ShipTel"] = "";
            data.Remove("invoice_order_pay");
            POSPackingLabelGeneration.objdata = data;
            string text = Text(() => POSPackingLabelGeneration.PrintPOSInvoice(2));
            Assert.Contains("Sunil", text);
            Assert.Contains("5 Hill Street", text);
            Assert.Contains("Galle", text);
            Assert.Contains("0719876543", text);
            Assert.DoesNotContain("NET TOTAL", text);
            Assert.DoesNotContain("Kamal", text);
        }
    }
}
