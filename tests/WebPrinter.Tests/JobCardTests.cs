/*
 * Tests JobCardReceipt. Print sets its static objdata and returns the PDF text. The tests check
 * the header, customer, description and estimate, that blank parts are left out, and that a long
 * description pushes the total onto a second page.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using TalteZa.Common;
using Xunit;

namespace WebPrinter.Tests
{
    public class JobCardTests : PrintTest
    {
        static string Print(JObject data)
        {
            JobCardReceipt.objdata = data;
            return Text(() => JobCardReceipt.PrintPOSInvoice(2));
        }

        [Fact]
        public void JobCardPrintsItsJobCustomerAndEstimate()
        {
            string text = Print(Json("jobcard"));
            Assert.Contains("BILL NO : #JOB-501", text);
            Assert.Contains("2026-Mar-15", text);
            Assert.Contains("10:20:00 AM", text);
            Assert.Contains("CASHIER-Nimal", text);
            Assert.Contains("Sunil Perera", text);
            Assert.Contains("5 Lake Road", text);
            Assert.Contains("0771234567", text);
            Assert.Contains("Replace screen of phone", text);
            Assert.Contains("4500.00", text);
        }

        [Fact]
        public void JobCardWithoutCashierCustomerOrDescription()
        {
            JObject data = Json("jobcard");
            // A null user and an empty CusID and Description must drop the cashier, customer and
            // description parts, while the estimate still prints.
            data["user"] = null;
            data["CusID"] = "";
            data["Description"] = "";
            string text = Print(data);
            Assert.DoesNotContain("CASHIER", text);
            Assert.DoesNotContain("Sunil Perera", text);
            Assert.DoesNotContain("Replace screen", text);
            Assert.Contains("4500.00", text);
        }

        [Fact]
        public void JobCardPutsTheTotalOnASecondPageAfterALongDescription()
        {
            JObject data = Json("jobcard");
            // 1100 words make a description long enough to run past page one.
            data["Description"] = string.Join(" ", Enumerable.Repeat("word", 1100));
            // Print returns all pages in one string, with '\f' between pages.
            string[] pages = Print(data).Split('\f');
            Assert.Contains("word", pages[0]);
            Assert.DoesNotContain("TOTAL AMOUNT", pages[0]);
            // The header prints on the first page only, and the total follows on page two.
            Assert.DoesNotContain("BILL NO", pages[1]);
            Assert.Contains("4500.00", pages[1]);
        }
    }
}
