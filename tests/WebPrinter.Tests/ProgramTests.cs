/*
 * Tests the job polling path against a real HTTP server. One test feeds Program.FetchJobs jobs
 * queued on webapp.py and checks the printed text, the job list, the SMS log and the emptied
 * queue. The other answers a running MonoHost.exe from an HttpListener. Both kill their child
 * process in finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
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
                // Retries the first post every 100 ms while the server is still starting. Once
                // wait reaches 50 the filter no longer matches, and the WebException fails the
                // test.
                for (int wait = 0; ; wait++)
                {
                    try { client.UploadString(Program.weburl + "printjobs", invoice.ToString()); break; }
                    catch (WebException) when (wait < 50) { Thread.Sleep(100); }
                }
                // A second job whose type no printer handles, so its error is expected as item 1
                // of the job list, after the invoice.
                client.UploadString(Program.weburl + "printjobs", "{\"type\": \"NoSuchDocument\", \"print\": 2, \"data\": {}}");

                ListBox joblist = new ListBox();
                Assert.Contains("INV-1001", Text(() => Program.FetchJobs(joblist)));
                Assert.Contains("Unknown print type NoSuchDocument", joblist.Items[1].ToString());
                Assert.Contains("Unknown print type NoSuchDocument", File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "data\\smslog.txt"));
                // An empty queue afterwards shows that both jobs, the failing one included, were
                // taken off the server.
                Assert.Equal("[]", client.DownloadString(Program.weburl + "printjobs"));
            }
            finally
            {
                webapp.Kill();
            }
        }

        // WebPrinter, started as the README says, asks again 3 seconds after an answer that is not JSON
        [Fact]
        public void WebPrinterKeepsAskingForJobsAfterAnAnswerThatIsNotJson()
        {
            HttpListener web = new HttpListener();
            web.Prefixes.Add(Program.weburl);
            web.Start();
            Process webprinter = null;
            try
            {
                JObject job = new JObject { ["id"] = 1, ["type"] = "POSInvoiceGeneration", ["print"] = 2, ["data"] = Json("invoice") };
                Assert.Contains("INV-1001", Text(() =>
                {
                    // Started inside the Text call. The variable lives outside the lambda so
                    // finally can kill the process, and it stays null if the call never gets this
                    // far.
                    webprinter = Process.Start(new ProcessStartInfo("mono", AppDomain.CurrentDomain.BaseDirectory + "MonoHost.exe") { UseShellExecute = false });
                    foreach (string answer in new[] { "<html>Service Unavailable</html>", new JArray(job).ToString() })
                    {
                        Task<HttpListenerContext> request = web.GetContextAsync();
                        // Each answer waits up to 20 seconds for the next poll. The HTML answer
                        // goes first, so the invoice prints only if another request follows it.
                        Assert.True(request.Wait(20000));
                        byte[] body = Encoding.UTF8.GetBytes(answer);
                        request.Result.Response.OutputStream.Write(body, 0, body.Length);
                        request.Result.Response.Close();
                    }
                }));
            }
            finally
            {
                webprinter?.Kill();
                web.Stop();
            }
        }
    }
}
