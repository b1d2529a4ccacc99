using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

// the print classes hold static state: their tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebPrinter.Tests
{
    // A test of a print class: Mono runs a class's static initializers when it compiles a method that uses it,
    // so the host is prepared when the test class is made, before its test methods are compiled.
    // What a print sends to the cups-pdf queues of stubs/printers.sh is read back as text.
    public abstract class PrintTest
    {
        public const string Folder = "/var/spool/cups-pdf/WebPrinter";

        static PrintTest()
        {
            // xunit's test domain has its base without the trailing separator that WebPrinter's paths expect
            AppDomainSetup setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy",
                BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AppDomain.CurrentDomain);
            // This always leaves exactly one trailing '/': "/tmp/bin" and "/tmp/bin/" both become
            // "/tmp/bin/"
            setup.ApplicationBase = setup.ApplicationBase.TrimEnd('/') + "/";
            // Prepare runs after the base is fixed, so it sees the trailing separator
            MonoHost.Host.Prepare();
        }

        // The test input Data/<name>.json
        public static JObject Json(string name)
        {
            return JObject.Parse(File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "Data/" + name + ".json"));
        }

        // The pages that print makes, each one's text
        public static string[] Pages(Action print)
        {
            // pdftotext ends every page with '\f'. Without the trim, "a\fb\f" would split into
            // three parts with an empty last one; with it, into "a" and "b"
            return Text(print).TrimEnd('\f').Split('\f');
        }

        // The labels across a row start at one height: one text line holds all three copies of label
        public static void AssertRow(string text, string label)
        {
            // Splitting on the label gives n + 1 parts for n copies, so 4 means exactly three.
            // Option 0 keeps empty parts, so a copy at either end of the line still counts
            Assert.Contains(text.Split('\n'), line => line.Split(new[] { label }, 0).Length == 4);
        }

        // The numbers that pattern's first group finds in text, in order
        public static int[] Numbers(string text, string pattern)
        {
            // Multiline lets ^ match at each line start. int.Parse throws if group 1 is not plain
            // digits
            return Regex.Matches(text, pattern, RegexOptions.Multiline).Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        }

        // Runs print, waits (up to 30 s) for the PDF that it makes and answers its text, pages split by '\f'
        public static string Text(Action print)
        {
            // Files already in the folder are ignored, so a PDF left by an earlier test is never
            // read
            HashSet<string> before = new HashSet<string>(Directory.GetFiles(Folder));
            print();
            // 300 tries of at least 100 ms each give the 30 s limit
            for (int wait = 0; wait < 300; wait++)
            {
                Thread.Sleep(100);
                string pdf = Directory.GetFiles(Folder).FirstOrDefault(f => !before.Contains(f));
                if (pdf == null) continue;
                long size = new FileInfo(pdf).Length;
                Thread.Sleep(300);
                // A PDF that is empty or still growing after 300 ms is not finished yet, so it is
                // tried again on the next pass
                if (size == 0 || size != new FileInfo(pdf).Length) continue;
                Process pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + pdf + "\" -")
                    { UseShellExecute = false, RedirectStandardOutput = true });
                string text = pdftotext.StandardOutput.ReadToEnd();
                pdftotext.WaitForExit();
                // A non-zero exit, as from a partly written PDF, is retried on the next pass
                if (pdftotext.ExitCode == 0) return text;
            }
            throw new TimeoutException("No PDF came out in " + Folder);
        }
    }
}
