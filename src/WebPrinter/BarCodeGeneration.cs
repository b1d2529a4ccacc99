/*
 * Renders the given text as a Code 128 image and saves it as a JPEG named after the text, in a
 * Barcode folder beside the executable, creating that folder first when needed.
 */
using GenCode128;
using System;
using System.IO;

namespace WebPrinter
{
    public static class BarCodeGeneration
    {
        public static void GenBarcode(string txt)
        {
            if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "Barcode")) Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "Barcode");
            string folder = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "Barcode");
            string file = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "Barcode/" + txt + ".jpeg");
            // Text that resolves outside that folder, such as "../x", throws ArgumentException
            // before anything is written.
            if (!file.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Barcode text does not form a file name inside the Barcode folder.", "txt");
            using (System.Drawing.Image image = Code128Rendering.MakeBarcodeImage(txt, 3, true)) image.Save(file, System.Drawing.Imaging.ImageFormat.Jpeg);

        }
    }
}
