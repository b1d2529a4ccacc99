/*
 * Tests the item barcode labels and the lab sample labels. The item labels page by count, with
 * several labels across a row. Printing must stop when the count is 0. A failed print to a missing
 * printer must not change how the next print pages. Each lab sample prints on its own page.
 */
using System;
using System.Threading.Tasks;
using Xunit;

namespace WebPrinter.Tests
{
    public class LabelTests : PrintTest
    {
        [Fact]
        public void ItemBarcodePagesByCountAcrossARowWithCutName()
        {
            POSItemBarcode.objdata = Json("labelitem");
            POSItemBarcode.count = 4;
            string[] pages = Pages(() => POSItemBarcode.PrintPOSInvoice(2));
            // 4 labels, 3 across (BARCODEITEM count): 2 pages
            Assert.Equal(2, pages.Length);
            Assert.Contains("Basmati Rice Premium", pages[0]);
            // The name is cut short, so the trailing "5kg" of the fixture name never appears on
            // the label.
            Assert.DoesNotContain("5kg", pages[0]);
            Assert.Contains("B300", pages[0]);
            Assert.Contains("SAMPLE STORE", pages[1]);
        }

        [Fact]
        public void ItemBarcodeWithACountOfZeroStopsAfterOnePage()
        {
            POSItemBarcode.objdata = Json("labelitem");
            POSItemBarcode.count = 0;
            // The task and its 30 s wait fail the test if a count of 0 makes printing loop
            // forever.
            Assert.Single(Pages(() => Assert.True(Task.Run(() => POSItemBarcode.PrintPOSInvoice(2)).Wait(30000))));
        }

        [Fact]
        public void ItemBarcodePagesByCountAfterAPrintToAMissingPrinter()
        {
            POSItemBarcode.objdata = Json("labelitem");
            POSItemBarcode.count = 4;
            // printerbarcode is static, so it is put back in finally. The print that follows must
            // still give 2 pages, which shows that the failed print left no paging state behind.
            string printer = Program.printerbarcode;
            Program.printerbarcode = "NoSuchPrinter";
            try { Assert.ThrowsAny<Exception>(() => POSItemBarcode.PrintPOSInvoice(2)); }
            finally { Program.printerbarcode = printer; }
            Assert.Equal(2, Pages(() => POSItemBarcode.PrintPOSInvoice(2)).Length);
        }

        [Fact]
        public void LabSamplePrintsAPagePerSampleWithItsCollectingPlace()
        {
            LabSampleBarcode.objdata = Json("labelsample");
            string[] pages = Pages(() => LabSampleBarcode.PrintPOSInvoice(2));
            // The fixture's three samples give one page each, in order.
            Assert.Equal(3, pages.Length);
            Assert.Contains("Mr. Ruwan", pages[0]);
            Assert.Contains("41 Y M - MAINLAB", pages[0]);
            Assert.Contains("EDTA", pages[0]);
            Assert.Contains("FBC", pages[0]);
            Assert.Contains("S0001", pages[0]);
            Assert.Contains("7 M F - KDY", pages[1]);
            Assert.Contains("60 Y M - PRD", pages[2]);
            Assert.Contains("S0003", pages[2]);
        }
    }
}
