/*
 * Checks that INIFile.Read matches section and key names regardless of case, trims spaces around
 * the value, and returns an empty string for a missing key or section.
 */
using System.IO;
using rewrini;
using Xunit;

namespace WebPrinter.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ReadAnswersTheValueOrEmpty()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "[Printer]\nBill = Counter 1\n\n[COMPANY]\nname=SAMPLE\n");
            INIFile ini = new INIFile(path);
            Assert.Equal("Counter 1", ini.Read("PRINTER", "bill"));
            Assert.Equal("", ini.Read("PRINTER", "sticker"));
            Assert.Equal("", ini.Read("WEBURL", "value"));
        }
    }
}
