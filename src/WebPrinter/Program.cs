/*
 * Polls the POS web application from a small Windows Forms window and prints each pending job with
 * the layout class its type names. A timer calls FetchJobs every three seconds. FetchJobs pulls
 * the job list, hands each job to PrintJob, logs and lists the outcome, and reports the job done.
 * PrintJob copies the job's data and count into the layout class's static fields before calling
 * its print method. The layouts read printer names and page settings from the static INI fields
 * here.
 */
using Newtonsoft.Json.Linq;
using System.Drawing.Printing;
using System.Windows.Forms;
using System;
using rewrini;
using SolneNex;
using TalteZa.Common;
namespace WebPrinter
{
    public static class Program
    {
        /// <summary>
        /// Static initializers run in order, so INI is created before the fields below read it; a
        /// non-numeric barcode count throws when the class initializes.
        /// </summary>
        public static INIFile INI = new INIFile(AppDomain.CurrentDomain.BaseDirectory + "data\\config.ini");
        public static string weburl = INI.Read("WEBURL", "value");
        public static string printerbill = INI.Read("PRINTER", "bill");
        public static string printersticker = INI.Read("PRINTER", "sticker");
        public static string printerbarcode = INI.Read("PRINTER", "barcode");
        public static int barcodecount = Convert.ToInt16(INI.Read("BARCODE", "count"));

        /// <summary>
        /// Windows Forms and its print dialogs need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Form form = new Form { Text = "WebPrinter" };
            ListBox joblist = new ListBox { Dock = DockStyle.Fill };
            form.Controls.Add(joblist);
            // The Windows Forms timer ticks on the UI thread. Stopping it during the tick keeps a
            // second fetch from starting while a modal preview pumps messages, and restarting it
            // afterwards counts the three seconds from the end of the work.
            Timer timer = new Timer { Interval = 3000, Enabled = true };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                try { FetchJobs(joblist); }
                catch (Exception ex) { new WebTask().writetxt(ex.ToString()); }
                timer.Start();
            };
            Application.Run(form);
        }

        //Print the jobs that wait on the POS web application, and report each one done
        public static void FetchJobs(ListBox joblist)
        {
            WebTask web = new WebTask();
            string jobs = web.GetFromWeb("printjobs");
            // An empty response means nothing is waiting.
            if (jobs == "") return;
            foreach (JObject job in JArray.Parse(jobs))
            {
                // Each job is handled on its own: a failure is logged and its message shown in the
                // list, and the job is still reported done.
                string result = "printed";
                try
                {
                    PrintJob(job);
                }
                catch (Exception ex)
                {
                    result = ex.Message;
                    web.writetxt("Print job " + job["id"] + " (" + job["type"] + "): " + ex);
                }
                joblist.Items.Add(DateTime.Now.ToString("HH:mm:ss") + "  " + job["id"] + "  " + job["type"] + "  " + result);
                // The id goes into the JSON body as its token text, so a numeric id stays
                // unquoted.
                web.SendToWeb("printjobs/done", "{\"id\": " + job["id"] + "}");
            }
        }

        static void PrintJob(JObject job)
        {
            byte p = (byte)job["print"];
            // count defaults to 1 when the job has none; only the layouts that print several
            // copies receive it.
            int count = job["count"] == null ? 1 : (int)job["count"];
            JObject data = (JObject)job["data"];
            // An unknown type throws, which FetchJobs records as that job's failure.
            switch ((string)job["type"])
            {
                case "POSInvoiceGeneration": POSInvoiceGeneration.objdata = data; POSInvoiceGeneration.PrintPOSInvoice(p); break;
                case "POSInvoiceToken": POSInvoiceToken.objdata = data; POSInvoiceToken.PrintPOSInvoice(p); break;
                case "POSInvoiceLetterHalf": POSInvoiceLetterHalf.objdata = data; POSInvoiceLetterHalf.PrintPOSInvoice(p); break;
                case "POSInvoiceLetter12": POSInvoiceLetter12.objdata = data; POSInvoiceLetter12.PrintPOSInvoice(p); break;
                case "POSInvoiceOrderGeneration": POSInvoiceOrderGeneration.objdata = data; POSInvoiceOrderGeneration.PrintPOSInvoice(p); break;
                case "POSExchangeGeneration": POSExchangeGeneration.objdata = data; POSExchangeGeneration.PrintPOSInvoice(p); break;
                case "CashierSummarize": CashierSummarize.objdata = data; CashierSummarize.count = count; CashierSummarize.PrintPOSInvoice(p); break;
                case "DaySummaryList": DaySummaryList.objdata = data; DaySummaryList.PrintPOSInvoice(p); break;
                case "JobCardReceipt": JobCardReceipt.objdata = data; JobCardReceipt.PrintPOSInvoice(p); break;
                case "POSLabRequestGeneration": POSLabRequestGeneration.objdata = data; POSLabRequestGeneration.PrintPOSInvoice(p); break;
                case "POSPackingGeneration": POSPackingGeneration.objdata = data; POSPackingGeneration.count = count; POSPackingGeneration.PrintPOSInvoice(p); break;
                case "PackingGeneration3in1": PackingGeneration3in1.objdata = data; PackingGeneration3in1.count = count; PackingGeneration3in1.PrintPOSInvoice(p); break;
                // isorder is false when the job omits it.
                case "POSPackingLabelGeneration": POSPackingLabelGeneration.objdata = data; POSPackingLabelGeneration.isorder = job["isorder"] != null && (bool)job["isorder"]; POSPackingLabelGeneration.PrintPOSInvoice(p); break;
                case "GRNBarcodeGeneration3in1": GRNBarcodeGeneration3in1.objdata = data; GRNBarcodeGeneration3in1.count = count; GRNBarcodeGeneration3in1.PrintPOSInvoice(p); break;
                case "GRNBarcodeGeneration3in12": GRNBarcodeGeneration3in12.objdata = data; GRNBarcodeGeneration3in12.count = count; GRNBarcodeGeneration3in12.PrintPOSInvoice(p); break;
                case "GRNBarcodeGeneration2x1": GRNBarcodeGeneration2x1.objdata = data; GRNBarcodeGeneration2x1.count = count; GRNBarcodeGeneration2x1.PrintPOSInvoice(p); break;
                case "POSBarcodeGeneration3in1": POSBarcodeGeneration3in1.objdata = data; POSBarcodeGeneration3in1.count = count; POSBarcodeGeneration3in1.PrintPOSInvoice(p); break;
                case "POSItemBarcode": POSItemBarcode.objdata = data; POSItemBarcode.count = count; POSItemBarcode.PrintPOSInvoice(p); break;
                case "LabSampleBarcode": LabSampleBarcode.objdata = data; LabSampleBarcode.count = count; LabSampleBarcode.PrintPOSInvoice(p); break;
                // The order ticket layout takes typed data and gets no print mode argument.
                case "POSOrderTicketGeneration": POSOrderTicketGeneration.objdata = data.ToObject<OrderTicket>(); POSOrderTicketGeneration.PrintPOSInvoice(); break;
                default: throw new ArgumentException("Unknown print type " + job["type"]);
            }
        }
    }

    /// <summary>
    /// Alignment chosen by the receipt DrawString helpers.
    /// </summary>
    public enum TextAlign { LEFT, CENTER, RIGHT }
    public enum TextAlignRotated
    {
        TOPLEFT,
        TOPRIGHT,
        BOTTOMLEFT,
        BOTTOMRIGHT
    }
}
