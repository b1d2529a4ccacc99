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
    }
}
