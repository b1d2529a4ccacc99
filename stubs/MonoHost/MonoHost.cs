// Stand-in for what Windows gives WebPrinter and Mono on Linux does not. Built beside WebPrinter.exe,
// it runs WebPrinter after Prepare():
// - the files that WebPrinter opens by Windows paths (data\config.ini, img\logo.png, ...) are copied
//   from data/ and img/ to those names, which on Linux are single files with a backslash in their name;
// - every print class's printdoc gets, for each page, the printable area that a Windows printer driver
//   reports (the page's paper rectangle), where Mono leaves it 0 by 0, and draws in hundredths of an
//   inch as on Windows: libgdiplus's printer graphics places shapes in hundredths but text in points,
//   so both are drawn in points scaled to hundredths;
// - once a preview is over, every print class's printdoc prints to the printer again, as on Windows: Mono's
//   PrintPreviewControl leaves it on the preview's print controller.
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;

namespace MonoHost
{
    public static class Host
    {
        public static void Prepare()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string folder in new[] { "data", "img" })
                foreach (string file in Directory.GetFiles(dir + folder))
                    File.Copy(file, dir + folder + "\\" + Path.GetFileName(file), true);

            foreach (Type type in typeof(WebPrinter.Program).Assembly.GetTypes())
            {
                FieldInfo field = type.GetField("printdoc", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (field == null) continue;
                PrintDocument printdoc = (PrintDocument)field.GetValue(null);
                printdoc.QueryPageSettings += DriverPrintableArea;
                printdoc.PrintPage += HundredthsOfAnInch;
                printdoc.EndPrint += PrinterAfterPreview;
            }
        }

        static void HundredthsOfAnInch(object sender, PrintPageEventArgs e)
        {
            e.Graphics.PageUnit = GraphicsUnit.Point;
            e.Graphics.ResetTransform();
            e.Graphics.ScaleTransform(0.72f, 0.72f);
        }

        static void DriverPrintableArea(object sender, QueryPageSettingsEventArgs e)
        {
            PaperSize paper = e.PageSettings.PaperSize;
            typeof(PageSettings).GetField("printableArea", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(e.PageSettings,
                e.PageSettings.Landscape ? new RectangleF(0, 0, paper.Height, paper.Width) : new RectangleF(0, 0, paper.Width, paper.Height));
        }

        // Mono's Print() raises EndPrint before it calls the controller's OnEndPrint: that call ends the preview
        // through AfterPreview, which then gives printdoc the StandardPrintController that Mono starts it with
        static void PrinterAfterPreview(object sender, PrintEventArgs e)
        {
            PrintDocument printdoc = (PrintDocument)sender;
            if (printdoc.PrintController.IsPreview)
                printdoc.PrintController = new AfterPreview(printdoc.PrintController);
        }

        class AfterPreview : PrintController
        {
            readonly PrintController preview;

            public AfterPreview(PrintController preview)
            {
                this.preview = preview;
            }

            public override void OnEndPrint(PrintDocument document, PrintEventArgs e)
            {
                preview.OnEndPrint(document, e);
                document.PrintController = new StandardPrintController();
            }
        }

        [STAThread]
        static void Main()
        {
            Prepare();
            typeof(WebPrinter.Program).Assembly.EntryPoint.Invoke(null, null);
        }
    }
}
