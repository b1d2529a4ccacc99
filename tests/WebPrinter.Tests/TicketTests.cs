/*
 * Prints lab requests and kitchen order tickets and checks the text, including rows that overflow
 * one page. Pages are told apart by splitting on form feeds, and Numbers collects captured row
 * numbers so a test can check each row appears once, in order.
 */
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalteZa.Common;
using Xunit;

namespace WebPrinter.Tests
{
    public class TicketTests : PrintTest
    {
        [Fact]
        public void LabRequestPrintsTestsTotalsAndDiscountGiven()
        {
            POSLabRequestGeneration.objdata = Json("ticket_lab");
            string text = Text(() => POSLabRequestGeneration.PrintPOSInvoice(2));
            Assert.Contains("BILL NO : #LAB-2001", text);
            Assert.Contains("Mr. Sunil Perera", text);
            Assert.Contains("45 Y Male", text);
            Assert.Matches(@"1\s+Full Blood Count\s+100\s+1500\.00", text);
            Assert.Matches(@"2\s+Lipid Panel\s+0\s+2500\.00", text);
            Assert.Matches(@"TOTAL AMOUNT: Rs\.\s+4000\.00", text);
            Assert.Matches(@"BILL DISCOUNT: Rs\.\s+200\.00", text);
            // The 4000 total is 1500 + 2500, and taking off the 200 bill discount leaves 3800.
            Assert.Matches(@"NET TOTAL: Rs\.\s+3800\.00", text);
            Assert.Matches(@"CHANGE: Rs\.\s+200\.00", text);
            // The discount given adds the 100 on the Full Blood Count row and the 0 on Lipid Panel
            // to the 200 bill discount, printed as -300.
            Assert.Contains("RS . -300.00", text);
        }

        [Fact]
        public void LabRequestWithoutPatientLeavesOutThePatient()
        {
            JObject lab = Json("ticket_lab");
            // The patient is removed both ways, with an empty PID and no patient object, and
            // neither the name nor the age may print.
            lab["PID"] = "";
            lab.Remove("patient");
            POSLabRequestGeneration.objdata = lab;
            string text = Text(() => POSLabRequestGeneration.PrintPOSInvoice(2));
            Assert.DoesNotContain("Sunil", text);
            Assert.DoesNotContain("45 Y", text);
            Assert.Contains("Full Blood Count", text);
        }

        [Fact]
        public void LabRequestOverflowPagesEachTestOnceAndCountsAllDiscounts()
        {
            JObject lab = Json("ticket_lab");
            JArray body = (JArray)lab["lab_request_body"];
            // Appends copies alternating body[0] and body[1] (n = 2 picks index 0, n = 3 picks
            // index 1). With the two fixture rows this makes 30 rows, 15 of each test.
            for (int n = 2; n < 30; n++)
                body.Add(body[n % 2]);
            POSLabRequestGeneration.objdata = lab;
            string text = Text(() => POSLabRequestGeneration.PrintPOSInvoice(2));
            Assert.True(text.Split('\f').Count(p => p.Trim() != "") >= 2);
            Assert.Equal(Enumerable.Range(1, 30), Numbers(text, @"^\s*(\d+)\s+(Full Blood Count|Lipid Panel)"));
            Assert.Single(Regex.Matches(text, "TOTAL AMOUNT"));
            // The discount must add up over every page: 15 rows at 100 each plus the 200 bill
            // discount gives 1700.
            Assert.Contains("RS . -1700.00", text);
        }

        [Fact]
        public void OrderTicketPrintsTableAndItems()
        {
            // OrderTicket is a typed object, so the fixture JSON is converted with JsonConvert
            // instead of being assigned as a JObject.
            POSOrderTicketGeneration.objdata = JsonConvert.DeserializeObject<OrderTicket>(Json("ticket_order").ToString());
            string text = Text(() => POSOrderTicketGeneration.PrintPOSInvoice());
            Assert.Contains("KITCHEN ORDER TICKET", text);
            Assert.Contains("7:45:00 PM", text);
            Assert.Contains("Ruwan", text);
            Assert.Matches(@"T7\s+ORD-3001", text);
            Assert.Matches(@"DINE IN\s+42", text);
            Assert.Matches(@"Chicken Fried Rice\s+2", text);
            Assert.Contains("No chilli", text);
            Assert.Matches(@"Lime Juice\s+3", text);
        }

        [Fact]
        public void OrderTicketWithoutTableShowsBillNoHandOverDateAndEmployee()
        {
            OrderTicket ticket = JsonConvert.DeserializeObject<OrderTicket>(Json("ticket_order").ToString());
            ticket.TableNo = "";
            // With no table number and category ORDER, the ticket is expected to show the
            // bill-number, hand-over-date and employee layout, with no TABLE NO label.
            ticket.Category = "ORDER";
            ticket.Name = "Saman";
            POSOrderTicketGeneration.objdata = ticket;
            string text = Text(() => POSOrderTicketGeneration.PrintPOSInvoice());
            Assert.Matches(@"BILL NO\s+HAND OVER DATE", text);
            Assert.Matches(@"ORD-3001\s+2026-12-10 8:30 PM", text);
            Assert.Matches(@"EMPLOYEE NAME\s+Saman", text);
            Assert.DoesNotContain("TABLE NO", text);
        }

        [Fact]
        public void OrderTicketOverflowGoesOnToANewPageWithoutRepeats()
        {
            OrderTicket ticket = JsonConvert.DeserializeObject<OrderTicket>(Json("ticket_order").ToString());
            // Forty dishes with two-digit names, so the Dish-(\d\d) pattern reads each number
            // exactly and the rows overflow onto a second page.
            ticket.Items = Enumerable.Range(1, 40).Select(n => new OrderItems { Name = "Dish-" + n.ToString("00"), Description = "", Qty = n, Status = "" }).ToList();
            POSOrderTicketGeneration.objdata = ticket;
            string text = Text(() => POSOrderTicketGeneration.PrintPOSInvoice());
            string[] pages = text.Split('\f');
            Assert.True(pages.Count(p => p.Trim() != "") >= 2);
            // The ORDER TICKET heading prints once only, and the last dish must land on the second
            // page.
            Assert.Single(Regex.Matches(text, "ORDER TICKET"));
            Assert.Contains("Dish-40", pages[1]);
            Assert.Equal(Enumerable.Range(1, 40), Numbers(text, @"Dish-(\d\d)"));
            // the preview's Print button prints the same document once more
            PrintDocument printdoc = (PrintDocument)typeof(POSOrderTicketGeneration).GetField("printdoc", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            printdoc.PrintPage += POSOrderTicketGeneration.print_PrintPage;
            // Equal text shows that the page handler starts again from the first item on a new
            // print, instead of carrying on from where the preview stopped.
            try { Assert.Equal(text, Text(printdoc.Print)); }
            finally { printdoc.PrintPage -= POSOrderTicketGeneration.print_PrintPage; }
        }
    }
}
