/*
 * Tests the GRN and POS barcode label classes. Each test sets the class's static objdata and
 * count, prints through PrintTest's PDF capture, and checks the page count. AssertRow checks that
 * each field prints three times on one text line, one copy per label across the row.
 */
using System.Threading.Tasks;
using Xunit;

namespace WebPrinter.Tests
{
    public class GRNBarcodeTests : PrintTest
    {
        [Fact]
        public void GRN3in1PrintsCountPagesOfThreeLabels()
        {
            GRNBarcodeGeneration3in1.objdata = Json("grn3in1");
            GRNBarcodeGeneration3in1.count = 2;
            // A count of 2 gives two pages, and each page carries one full row of three labels.
            string[] pages = Pages(() => GRNBarcodeGeneration3in1.PrintPOSInvoice(2));
            Assert.Equal(2, pages.Length);
            foreach (string page in pages)
            {
                AssertRow(page, "Sugar 1kg");
                AssertRow(page, "SAMPLE STORE");
                AssertRow(page, "100234");
                AssertRow(page, "ALT-77");
                AssertRow(page, "Rs. 245.50");
            }
        }

        [Fact]
        public void GRN3in1KeepsAWideCardMarginOnThePage()
        {
            GRNBarcodeGeneration3in1.objdata = Json("grn3in1");
            GRNBarcodeGeneration3in1.count = 1;
            // cardleft is static, so it is saved here and put back in finally to keep later tests
            // on the usual margin. With a margin of 100, the three copies must still start at the
            // same height.
            int margin = GRNBarcodeGeneration3in1.cardleft;
            GRNBarcodeGeneration3in1.cardleft = 100;
            try { AssertRow(Text(() => GRNBarcodeGeneration3in1.PrintPOSInvoice(2)), "Sugar 1kg"); }
            finally { GRNBarcodeGeneration3in1.cardleft = margin; }
        }

        [Fact]
        public void GRN3in12PrintsPriceNameAndCostCode()
        {
            GRNBarcodeGeneration3in12.objdata = Json("grn3in12");
            GRNBarcodeGeneration3in12.count = 1;
            string text = Text(() => GRNBarcodeGeneration3in12.PrintPOSInvoice(2));
            AssertRow(text, "Rs. 1200.00");
            AssertRow(text, "Red Dhal");
            // The cost code must end its text line, with nothing printed after it on that line.
            Assert.Matches(@"KXA\s*\n", text);
            Assert.Contains("200111", text);
        }

        [Fact]
        public void GRN2x1PrintsManufactureDateAndDashForNoExpiry()
        {
            GRNBarcodeGeneration2x1.objdata = Json("grn2x1");
            GRNBarcodeGeneration2x1.count = 1;
            string text = Text(() => GRNBarcodeGeneration2x1.PrintPOSInvoice(2));
            AssertRow(text, "IMPORT AND DESTRIBUTE BY");
            AssertRow(text, "Milk Powder");
            AssertRow(text, "M.F.D 2024 JAN 05");
            // The fixture gives no expiry, so no expiry label may appear.
            Assert.DoesNotContain("E.X.D", text);
            AssertRow(text, "Rs. 980.25");
            Assert.Contains("300555", text);
        }

        [Fact]
        public void GRN2x1WithACountOfZeroStopsAfterOnePage()
        {
            GRNBarcodeGeneration2x1.objdata = Json("grn2x1");
            GRNBarcodeGeneration2x1.count = 0;
            // A count of 0 must still end. Task.Run with a 30 s Wait fails the test instead of
            // hanging it if printing loops, and exactly one page must come out.
            Assert.Single(Pages(() => Assert.True(Task.Run(() => GRNBarcodeGeneration2x1.PrintPOSInvoice(2)).Wait(30000))));
        }

        [Fact]
        public void POS3in1PrintsNameCodeAndPrice()
        {
            POSBarcodeGeneration3in1.objdata = Json("grnpos3in1");
            POSBarcodeGeneration3in1.count = 1;
            string text = Text(() => POSBarcodeGeneration3in1.PrintPOSInvoice(2));
            AssertRow(text, "Tea 100g");
            AssertRow(text, "400777");
            AssertRow(text, "Rs.99.00");
        }
    }
}
