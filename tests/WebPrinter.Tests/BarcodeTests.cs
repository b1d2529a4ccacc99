/*
 * Checks that GenBarcode writes Barcode/<data>.jpeg, which ZXing decodes back to the same text,
 * and that data holding a path part throws ArgumentException.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;
using ZXing;

namespace WebPrinter.Tests
{
    public class BarcodeTests : PrintTest
    {
        [Fact]
        public void GenBarcodeWritesAJpegThatReadsBack()
        {
            BarCodeGeneration.GenBarcode("INV-0042");
            using (Bitmap image = new Bitmap(AppDomain.CurrentDomain.BaseDirectory + "Barcode/INV-0042.jpeg"))
                Assert.Equal("INV-0042", new BarcodeReader().Decode(image).Text);
            Assert.Throws<ArgumentException>(() => BarCodeGeneration.GenBarcode("../escape"));
        }
    }
}
