using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WebPrinter.Tests
{
    public class ProgramTests : PrintTest
    {
        [Fact]
        public void FetchJobsPrintsEachJobAndReportsItDone()
        {
            Process webapp = Process.Start(new ProcessStartInfo("python3", AppDomain.CurrentDomain.BaseDirectory + "webapp.py") { UseShellExecute = false });
            try
            {
                WebClient client = new WebClient();
                JObject invoice = new JObject { ["type"] = "POSInvoiceGeneration", ["print"] = 2, ["data"] = Json("invoice") };
                for (int wait = 0; ; wait++)
                {
                    try { client.UploadString(Program.weburl + "printjobs", invoice.ToString()); break; }
                    catch (WebException) when (wait < 50) { Thread.Sleep(100); }
                }
                client.UploadString(Program.weburl + "printjobs", "{\"type\": \"NoSuchDocument\", \"print\": 2, \"data\": {}}");

                ListBox joblist = new ListBox();
                Assert.Contains("INV-1001", Text(() => Program.FetchJobs(joblist)));
                Assert.Contains("Unknown print type NoSuchDocument", joblist.Items[1].ToString());
                Assert.Contains("Unknown print type NoSuchDocument", File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "data\\smslog.txt"));
                Assert.Equal("[]", client.DownloadString(Program.weburl + "printjobs"));
            }
            finally
            {
                webapp.Kill();
            }
        }
    }
}
