/*
 * Prints the cashier and day summaries from fixture JSON, passed through each class's static
 * objdata, and checks the rendered lines and amounts.
 */
using Newtonsoft.Json.Linq;
using TalteZa.Common;
using Xunit;

namespace WebPrinter.Tests
{
    public class SummaryTests : PrintTest
    {
        [Fact]
        public void CashierSummaryPrintsNoteAmountsAndDifference()
        {
            CashierSummarize.objdata = Json("summary_cashier");
            string text = Text(() => CashierSummarize.PrintPOSInvoice(2));
            Assert.Contains("Branch : Colombo", text);
            Assert.Contains("CASHIER : Nimal", text);
            Assert.Matches(@"5000\s+X\s+1\s+=\s+5000\.00", text);
            Assert.Matches(@"1000\s+X\s+2\s+=\s+2000\.00", text);
            Assert.Matches(@"500\s+X\s+3\s+=\s+1500\.00", text);
            Assert.Matches(@"100\s+X\s+4\s+=\s+400\.00", text);
            Assert.Matches(@"20\s+X\s+5\s+=\s+100\.00", text);
            // The note lines add up as 5000 + 2000 + 1500 + 400 + 100 = 9000. Counting 9000
            // against 8750 cash gives the 250 difference.
            Assert.Matches(@"TOTAL\s+9000\.00", text);
            Assert.Matches(@"CASH\s+8750\.00", text);
            Assert.Matches(@"DIFFERENCE\s+250\.00", text);
            // With no Credit value set by the test, no CREDIT SALE line is expected.
            Assert.DoesNotContain("CREDIT SALE", text);
        }

        [Fact]
        public void CashierSummaryWithoutBranchShowsBranchIdAndCreditSale()
        {
            JObject data = Json("summary_cashier");
            // A null branch makes the header show "main", and a Credit of 1234.5 is printed with
            // two decimals.
            data["branch"] = null;
            data["Credit"] = 1234.5;
            CashierSummarize.objdata = data;
            string text = Text(() => CashierSummarize.PrintPOSInvoice(2));
            Assert.Contains("Branch : main", text);
            Assert.Matches(@"CREDIT SALE\s+1234\.50", text);
        }

        [Fact]
        public void DaySummaryPrintsEachGroupWithDrAndCr()
        {
            DaySummaryList.objdata = Json("summary_day");
            // Only checks that group titles, line names and amounts appear somewhere in the text,
            // not how they line up in the Dr and Cr columns.
            string text = Text(() => DaySummaryList.PrintPOSInvoice(2));
            Assert.Contains("DAY SUMMARY", text);
            Assert.Contains("SALES", text);
            Assert.Contains("EXPENSES", text);
            Assert.Contains("Cash sales", text);
            Assert.Contains("Transport", text);
            Assert.Contains("12500.00", text);
            Assert.Contains("3400.50", text);
            Assert.Contains("750.00", text);
        }
    }
}
