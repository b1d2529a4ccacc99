using Newtonsoft.Json.Linq;
using System.Drawing.Printing;
using System.Windows.Forms;
using System;
using rewrini;
namespace WebPrinter
{
    public static class Program
    {
        public static INIFile INI = new INIFile(AppDomain.CurrentDomain.BaseDirectory + "data\\config.ini");
        public static string weburl = INI.Read("WEBURL", "value");
        public static string printerbill = INI.Read("PRINTER", "bill");
        public static string printersticker = INI.Read("PRINTER", "sticker");
        public static string printerbarcode = INI.Read("PRINTER", "barcode");
        public static int barcodecount = Convert.ToInt16(INI.Read("BARCODE", "count"));

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new Form { Text = "WebPrinter" });
        }
    }

    public enum TextAlign { LEFT, CENTER, RIGHT }
    public enum TextAlignRotated
    {
        TOPLEFT,
        TOPRIGHT,
        BOTTOMLEFT,
        BOTTOMRIGHT
    }
}
