// Stand-in for GenCode128, the Code 128 image library that WebPrinter's BarCodeGeneration calls and
// that no package registry serves: it draws the bars that ZXing.Net's Code128Writer encodes.
using System.Drawing;

namespace GenCode128
{
    public static class Code128Rendering
    {
        public static Image MakeBarcodeImage(string InputData, int BarWeight, bool AddQuietZone)
        {
            bool[] modules = new ZXing.OneD.Code128Writer().encode(InputData);
            int quiet = AddQuietZone ? 10 * BarWeight : 0;
            Bitmap image = new Bitmap(modules.Length * BarWeight + 2 * quiet, 30 * BarWeight);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Color.White);
                for (int m = 0; m < modules.Length; m++)
                    if (modules[m]) g.FillRectangle(Brushes.Black, quiet + m * BarWeight, 0, BarWeight, image.Height);
            }
            return image;
        }
    }
}
