/*
 * Exercises the library through the IVallaVo interface and checks result codes, values passed back
 * by reference, and printed lines, which the printer side writes to a temporary file named by an
 * environment variable. There is one printer per process, so tests run one at a time. The
 * constructor, which xUnit runs before each test, brings the printer back to a known state: link
 * open, no document open, printing released, payments and footer lines erased, two VAT rates and
 * no paper file. Paper reads what has been printed since then, Text cuts driver strings at their
 * first NUL, and Status gives the first status value.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

// The driver stand-in keeps one printer for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VallaVo.Tests
{
    /// <summary>
    /// One test for each job of the library, called through IVallaVo as a COM client calls it, against
    /// the driver stand-in; the rules and error paths a job rests on follow its test.
    /// </summary>
    public class VallaVoTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own interface object
        /// and temporary file, while the printer behind them is shared.
        /// </summary>
        readonly IVallaVo printer = new VallaVo();
        readonly string paperFile = Path.GetTempFileName();

        public VallaVoTests()
        {
            // Printed lines go to the file named by this variable, which is set before the link
            // opens.
            Environment.SetEnvironmentVariable("ELZAB_PAPER", paperFile);
            printer._CommunicationInit(1, 9600, 5);
            // Ends whatever an earlier test left open or held back. It also clears payments and
            // footer lines, which would otherwise be printed on later receipts.
            printer._ReceiptCancel();
            printer._NonFiscalPrintoutEnd();
            printer._PrintResume();
            printer._ErasePayments();
            printer._EraseLines();
            int rates = 2;
            // Sets two rates, which later tests rely on: rate 5 is refused in
            // ItemNeedsOpenReceiptAndSetRate.
            printer._SetVAT(ref rates, 2300, 800, 0, 0, 0, 0, 0);
            // Deleting the file after the reset keeps the reset's own printouts out of Paper.
            File.Delete(paperFile);
        }

        public void Dispose()
        {
            File.Delete(paperFile);
        }

        static string Text(string driverText)
        {
            return driverText.Split('\0')[0];
        }

        string[] Paper()
        {
            // A missing file means nothing has been printed, so an empty array is returned. Lines
            // are read in code page 1250 so Polish letters survive.
            return File.Exists(paperFile) ? File.ReadAllLines(paperFile, Encoding.GetEncoding(1250)) : new string[0];
        }

        int Status()
        {
            int s1 = 0, s2 = 0, s3 = 0, s4 = 0;
            printer._ReadStatus(ref s1, ref s2, ref s3, ref s4);
            // Only the first status value is used: the tests expect 2 while an invoice is open, 3
            // during a non-fiscal printout and 0 otherwise.
            return s1;
        }

        // 1. Serial link

        [DllImport("libc")] static extern int dup(int fd);
        /// <summary>
        /// These libc calls point file descriptor 2, standard error, at a file and back again,
        /// which needs a Unix-like system.
        /// </summary>
        [DllImport("libc")] static extern int dup2(int fd, int fd2);
        [DllImport("libc")] static extern int open(string path, int flags, int mode);
        [DllImport("libc")] static extern int close(int fd);

        [Fact]
        public void SerialLinkOpensAndCloses()
        {
            // The driver's debug mode writes to the process's standard error, caught here in a file.
            string debugFile = Path.GetTempFileName();
            // A copy of the real standard error is kept so it can be restored later.
            int savedError = dup(2), file = open(debugFile, 1 | 512, 0);
            dup2(file, 2);
            Assert.Equal(0, printer._SetDebugMode());
            Assert.Equal(0, printer._OptimizeTransmission());
            Assert.Equal(0, printer._ClearDebugMode());
            Assert.Equal(0, printer._CommunicationEnd());
            // Standard error is restored before the file is read, and then both descriptors are
            // closed.
            dup2(savedError, 2);
            close(file);
            close(savedError);
            string debug = File.ReadAllText(debugFile);
            File.Delete(debugFile);
            // Only calls made while debug mode is on are logged, so CommunicationEnd, made after
            // ClearDebugMode, does not appear.
            Assert.Contains("OptimizeTransmission: 0", debug);
            Assert.DoesNotContain("CommunicationEnd", debug);
            // With the link closed, calls return 1. Reopening the link brings back 0.
            Assert.Equal(1, printer._OptimizeTransmission());
            Assert.Equal(0, printer._CommunicationInit(1, 9600, 5));
            Assert.Equal(0, printer._ReceiptConditions());
        }

        // 2. Network link

        [Fact]
        public void NetworkLinkOpens()
        {
            // _ReceiptConditions serves as a link check here: it returns 1 with no link and 0 once
            // the TCP link to local port 9100 is up.
            printer._CommunicationEnd();
            Assert.Equal(1, printer._ReceiptConditions());
            Assert.Equal(0, printer._CommunicationInit2("127.0.0.1", 9100, 5));
            Assert.Equal(0, printer._ReceiptConditions());
        }

        // 3. Raw port exchange

        [Fact]
        public void RawExchangeReturnsQueuedBytes()
        {
            // The usual link is ended so the raw port can be opened by _OpenPort.
            printer._CommunicationEnd();
            Assert.Equal(0, printer._OpenPort(1, 9600, 100, 100));
            byte[] input = new byte[3];
            // The expected results put the byte 0x1B at the start of input with the rest left
            // zero. The two given bytes are queued for _ReadByte.
            Assert.Equal(0, printer._RSSequence(0x1B, 1, 2, input, new byte[] { 0x41, 0x42 }));
            Assert.Equal(new byte[] { 0x1B, 0, 0 }, input);
            byte b = 0;
            Assert.Equal(0, printer._ReadByte(ref b));
            Assert.Equal(0x41, b);
            Assert.Equal(0, printer._ReadByte(ref b));
            Assert.Equal(0x42, b);
            // An empty queue gives code 2. After _ClosePort, _ReadByte returns 1, as it does with
            // no link.
            Assert.Equal(2, printer._ReadByte(ref b));
            Assert.Equal(0, printer._ClosePort());
            Assert.Equal(1, printer._ReadByte(ref b));
        }

        // 4. VAT rates

        [Fact]
        public void VatRatesSetAreReadBack()
        {
            int count = 3, a = 0, b = 0, c = 0, d = 0, e = 0, f = 0, g = 0;
            Assert.Equal(0, printer._SetVAT(ref count, 2300, 800, 500, 0, 0, 0, 0));
            // count is zeroed so the read can be seen to fill it. All seven rate slots come back,
            // the unused ones as 0.
            count = 0;
            Assert.Equal(0, printer._ReadVAT(ref count, ref a, ref b, ref c, ref d, ref e, ref f, ref g));
            Assert.Equal(new[] { 3, 2300, 800, 500, 0, 0, 0, 0 }, new[] { count, a, b, c, d, e, f, g });
        }

        // 5. Fiscal receipt

        [Fact]
        public void ReceiptIsSoldAndEndedWithRateTotals()
        {
            Assert.Equal(0, printer._ReceiptConditions());
            Assert.Equal(0, printer._pWriteECRCashierCode(3, "Ola"));
            Assert.Equal(0, printer._ReceiptBegin());
            Assert.Equal(0, printer._pReceiptPurchaserNIP("525-000-00-00"));
            int value = 0;
            // Rate 2 is B and the quantity is 3, so value gets 3 × 199 = 597.
            Assert.Equal(0, printer._pReceiptItem(0, "Chleb", 2, 0, 3, 0, "szt", 199, ref value));
            Assert.Equal(597, value);
            // A quantity of 1500 with 3 decimal places is 1.5 kg. At a price of 3999 that comes to
            // 59.985, which the expected figures show rounded to 59.99.
            Assert.Equal(0, printer._pReceiptItemEx(0, "Kawa", 1, 0, 1500, 3, "kg", 3999));
            Assert.Equal(0, printer._DiscountOrSurcharge(1, 99));
            // The paper shows deposit 7 sold for 1.00, which is 2 × 0.50.
            Assert.Equal(0, printer._PackageItem(1, 7, 2, 50));
            Assert.Equal(0, printer._PrintSubtotal());
            // Counts characters, not bytes: four letters, three of them Polish, give 4.
            Assert.Equal(4, printer._pCharsInArticleName("Żółw"));
            int a = 0, b = 0, c = 0, d = 0, e = 0, f = 0, g = 0;
            // Rate A is 59.99 less the 0.99 discount, which is 59.00, and rate B is 5.97. Taking
            // 10 percent off gives 5310 and 537, the second rounded from 537.3. The 1.00 deposit
            // appears in the 65.97 subtotal but in neither rate total.
            Assert.Equal(0, printer._ReceiptEndEx2(10, 0, ref a, ref b, ref c, ref d, ref e, ref f, ref g));
            Assert.Equal(new[] { 5310, 537, 0, 0, 0, 0, 0 }, new[] { a, b, c, d, e, f, g });
            string[] paper = Paper();
            Assert.Contains("RECEIPT  ECR 3  CASHIER Ola", paper);
            Assert.Contains("PURCHASER NIP 525-000-00-00", paper);
            Assert.Contains("DISCOUNT 0.99 A", paper);
            Assert.Contains("DEPOSIT 7 SOLD 1.00", paper);
            Assert.Contains("SUBTOTAL 65.97", paper);
        }

        [Fact]
        public void ReceiptEndTakesPercentOrAmountOff()
        {
            printer._ReceiptBegin();
            printer._pReceiptItemEx(0, "Kawa", 1, 0, 1, 0, "szt", 1000);
            // ReceiptEnd takes a percent, so 10 off 10.00 prints SUM 9.00.
            Assert.Equal(0, printer._ReceiptEnd(10));
            printer._ReceiptBegin();
            printer._pReceiptItemEx(0, "Kawa", 1, 0, 1, 0, "szt", 1000);
            // With mode 1 the first argument is an amount in grosze, so 150 off 10.00 prints SUM
            // 8.50.
            Assert.Equal(0, printer._ReceiptEndEx(150, 1));
            string[] sums = Paper().Where(line => line.StartsWith("SUM")).ToArray();
            Assert.Equal(new[] { "SUM 9.00", "SUM 8.50" }, sums);
        }

        [Fact]
        public void CancelledReceiptIsNotCounted()
        {
            int before = 0, after = 0;
            printer._ReceiptNumber(ref before);
            printer._ReceiptBegin();
            printer._pReceiptItemEx(0, "Kawa", 1, 0, 1, 0, "szt", 1000);
            // Cancelling leaves the receipt number unchanged and prints CANCELLED. The test then
            // expects conditions to allow a new receipt.
            Assert.Equal(0, printer._ReceiptCancel());
            printer._ReceiptNumber(ref after);
            Assert.Equal(before, after);
            Assert.Contains("CANCELLED", Paper());
            Assert.Equal(0, printer._ReceiptConditions());
        }

        [Fact]
        public void ItemNeedsOpenReceiptAndSetRate()
        {
            // Code 2 means no receipt is open. Code 3 comes from rate 5 while only two rates are
            // set.
            Assert.Equal(2, printer._pReceiptItemEx(0, "Kawa", 1, 0, 1, 0, "szt", 100));
            printer._ReceiptBegin();
            Assert.Equal(3, printer._pReceiptItemEx(0, "Kawa", 5, 0, 1, 0, "szt", 100));
        }

        // 6. Payments and footer lines

        [Fact]
        public void PaymentsAndLinesArePrintedUntilErased()
        {
            int free = 0;
            // Payments and footer lines are set outside a receipt and printed on each receipt
            // ended while they are set. The second receipt ends after they are erased, so each
            // line appears only once.
            Assert.Equal(0, printer._pFillPayment(2, "Karta", 1000, 0));
            Assert.Equal(0, printer._pFillLines(1, "Dziekujemy", ref free));
            Assert.Equal(2, free);
            printer._ReceiptBegin();
            printer._pReceiptItemEx(0, "Kawa", 1, 0, 1, 0, "szt", 1000);
            printer._ReceiptEnd(0);
            Assert.Equal(0, printer._ErasePayments());
            Assert.Equal(0, printer._EraseLines());
            printer._ReceiptBegin();
            printer._pReceiptItemEx(0, "Kawa", 1, 0, 1, 0, "szt", 1000);
            printer._ReceiptEnd(0);
            string[] paper = Paper();
            Assert.Single(paper, "PAYMENT Karta 10.00 CHANGE 0.00");
            Assert.Single(paper, "Dziekujemy");
        }

        // 7. Running totals of an open receipt or invoice

        [Fact]
        public void RunningTotalsComeBackWhole()
        {
            printer._ReceiptBegin();
            // 30000 units at 1000.00 make 3,000,000,000 grosze, more than an int can hold. The
            // total is therefore read as text and the totalizers as long values.
            printer._pReceiptItemEx(0, "Towar", 1, 0, 30000, 0, "szt", 100000);
            printer._pReceiptItemEx(0, "Chleb", 2, 0, 1, 0, "szt", 100);
            printer._PackageItem(1, 1, 1, 100);
            string total = "", rate = "";
            Assert.Equal(0, printer._pReadTotal(ref total));
            Assert.Equal("30000002.00", Text(total));
            // The overall total of 30000002.00 includes the 1.00 deposit, but the rate B total of
            // 1.00 holds only the bread.
            Assert.Equal(0, printer._pReadSelTotal("B", ref rate));
            Assert.Equal("1.00", Text(rate));
            long a = 0, b = 0, c = 0, d = 0, e = 0, f = 0, g = 0;
            Assert.Equal(0, printer._ReadOpenReceiptOrInvoiceTotalizers(ref a, ref b, ref c, ref d, ref e, ref f, ref g));
            Assert.Equal(new[] { 3000000000L, 100, 0, 0, 0, 0, 0 }, new[] { a, b, c, d, e, f, g });
        }

        // 8. Invoice

        [Fact]
        public void InvoicePrintsNameLinesInCallersCodePage()
        {
            // Code page 1250 sets how the name lines are encoded, and the paper, read back in
            // 1250, shows them unchanged. The empty fifth line is skipped, and the NIP is printed
            // on its own prefixed line.
            Assert.Equal(0, printer._pInvoiceBegin("FV/1", "ABCDEFGH", "ABCDEFGHIJKLMNOP", "Zażółć", "", "X", "1234567", "5250000000", 1250));
            Assert.Equal(2, Status());
            printer._pReceiptItemEx(0, "Kawa", 1, 0, 1, 0, "szt", 1000);
            Assert.Equal(0, printer._ReceiptEnd(0));
            string[] paper = Paper();
            Assert.Equal(new[] { "INVOICE FV/1", "ABCDEFGH", "ABCDEFGHIJKLMNOP", "Zażółć", "X", "1234567", "NIP 5250000000" }, paper.Take(7));
            Assert.Contains(paper, line => line.StartsWith("END OF INVOICE"));
        }

        [Fact]
        public void InvoiceWithUnknownCodePageFailsBeforeTheDriver()
        {
            // An unknown code page throws, and no invoice is opened, so status stays 0.
            Assert.ThrowsAny<Exception>(() => printer._pInvoiceBegin("FV/2", "A", "", "", "", "", "", "5250000000", 99999));
            Assert.Equal(0, Status());
        }

        // 9. Non-fiscal printout

        [Fact]
        public void NonFiscalPrintoutPrintsItsLines()
        {
            Assert.Equal(0, printer._NonFiscalPrintoutBegin(5));
            Assert.Equal(3, Status());
            // The expected paper shows Abc and def joined on one line, with the added line below
            // it.
            Assert.Equal(0, printer._pNonFiscalPrintoutLine(5, "Abc", 0));
            Assert.Equal(0, printer._pNonFiscalPrintoutLine(5, "def", 1));
            Assert.Equal(0, printer._pAddNonFiscalPrintoutLine("Koniec"));
            Assert.Equal(0, printer._NonFiscalPrintoutEnd());
            Assert.Equal(0, Status());
            Assert.Equal(new[] { "NON-FISCAL PRINTOUT 5", "Abcdef", "Koniec" }, Paper().Take(3));
        }

        // 10. Reports

        [Fact]
        public void ReportsPrintTheirHeadings()
        {
            int number = 0;
            // An unconditional report first clears the day's sales, so the report checked next
            // starts from a known state.
            printer._DailyReport(1);
            Assert.Equal(0, printer._DailyReport(1));
            printer._DailyReportNumber(ref number);
            Assert.Equal(0, printer._PeriodReport(1, 2026, 1, 2, 2026, 12, 31));
            Assert.Equal(0, printer._MonthlyReport(0, 2026, 11));
            // Asks for the report of daily reports from the previous number to the current one.
            Assert.Equal(0, printer._NumberReport(0, number - 1, number));
            Assert.Equal(0, printer._EJPrintouts(1, 2, 3, 4));
            Assert.Equal(0, printer._LockedArticlesReport());
            Assert.Equal(0, printer._PrinterStatusReport());
            Assert.Equal(0, printer._pControlPrintout(1, "Kawa", 2));
            string[] paper = Paper();
            Assert.Contains("FISCAL PERIOD REPORT 2026-01-02 - 2026-12-31", paper);
            Assert.Contains("MONTHLY REPORT 2026-11", paper);
            Assert.Contains("REPORT OF DAILY REPORTS " + (number - 1) + " - " + number, paper);
            Assert.Contains("EJ PRINTOUT 1 REPORT 2  3 - 4", paper);
            Assert.Contains("LOCKED ARTICLES REPORT", paper);
            Assert.Contains("PRINTER STATUS REPORT", paper);
            Assert.Contains("CONTROL PRINTOUT 1  Kawa B", paper);
        }

        [Fact]
        public void DailyReportWithNothingSoldNeedsUnconditionally()
        {
            printer._DailyReport(1);
            int before = 0, after = 0;
            printer._DailyReportNumber(ref before);
            // With nothing sold since the last report, a conditional report (0) is refused with
            // code 4 and not counted. Passing 1 forces it, and the report number goes up by one.
            Assert.Equal(4, printer._DailyReport(0));
            Assert.Equal(0, printer._DailyReport(1));
            printer._DailyReportNumber(ref after);
            Assert.Equal(before + 1, after);
        }

        // 11. Counters

        [Fact]
        public void CountersFollowEndedDocuments()
        {
            int number = 0, receipts = 0, invoices = 0, reportNumber = 0, after = 0;
            // The unconditional report resets the day's counters, so they count only the documents
            // ended below.
            printer._DailyReport(1);
            printer._ReceiptNumber(ref number);
            printer._DailyReportNumber(ref reportNumber);
            for (int i = 0; i < 2; i++)
            {
                printer._ReceiptBegin();
                printer._pReceiptItemEx(0, "Kawa", 1, 0, 1, 0, "szt", 1000);
                printer._ReceiptEnd(0);
            }
            printer._pInvoiceBegin("FV/3", "A", "", "", "", "", "", "5250000000", 1250);
            printer._pReceiptItemEx(0, "Kawa", 1, 0, 1, 0, "szt", 1000);
            printer._ReceiptEnd(0);
            Assert.Equal(0, printer._pReadDailyCounters(ref receipts, ref invoices));
            Assert.Equal(new[] { 2, 1 }, new[] { receipts, invoices });
            Assert.Equal(0, printer._ReceiptNumber(ref after));
            // Receipts and invoices share one number, so two receipts and one invoice add 3.
            Assert.Equal(number + 3, after);
            // A conditional report succeeds here because documents were sold since the last
            // report.
            printer._DailyReport(0);
            Assert.Equal(0, printer._DailyReportNumber(ref after));
            Assert.Equal(reportNumber + 1, after);
        }

        // 12. Clock

        [Fact]
        public void ClockReadsTheChangedTime()
        {
            string time = "";
            Assert.Equal(0, printer._ChangeTime(13, 7));
            Assert.Equal(0, printer._pReadClock(ref time));
            // Only the time is set, so the date part is checked just for its form.
            Assert.Matches(@"^\d{4}-\d\d-\d\d 13:07$", Text(time));
        }

        // 13. Identity and status

        [Fact]
        public void IdentityAndStatusAreRead()
        {
            string name = "", version = "", author = "", unique = "";
            Assert.Equal(0, printer._pDeviceName(ref name));
            Assert.Equal(0, printer._pDllVersion(ref version));
            Assert.Equal(0, printer._pDllAuthor(ref author));
            Assert.Equal(0, printer._pReadUniqueNumber(ref unique));
            string[] texts = { Text(name), Text(version), Text(author), Text(unique) };
            // Each identity string must be non-empty and different from the others.
            Assert.DoesNotContain("", texts);
            Assert.Equal(4, texts.Distinct().Count());
            int device = -1, firmware = -1, is1250 = 0;
            Assert.Equal(0, printer._DeviceType(ref device, ref firmware));
            Assert.Equal(new[] { 0, 100 }, new[] { device, firmware });
            Assert.Equal(0, printer._IsCodePage1250(ref is1250));
            Assert.Equal(1, is1250);
            int s1 = 0, s2 = 0, s3 = 0, s4 = 0;
            printer._pFillPayment(1, "Gotówka", 100, 0);
            printer._ReceiptBegin();
            Assert.Equal(0, printer._ReadStatus(ref s1, ref s2, ref s3, ref s4));
            // With a payment set and a receipt open, the first and third status values are 1.
            Assert.Equal(new[] { 1, 0, 1, 0 }, new[] { s1, s2, s3, s4 });
        }

        // 14. Error messages

        [Fact]
        public void ErrorMessageKeepsPolishLetters()
        {
            string message = "";
            Assert.Equal(0, printer._pErrMessage(1, ref message));
            Assert.Equal("Brak połączenia z drukarką", Text(message));
        }

        // 15. Taxpayer header

        [Fact]
        public void HeaderLinesAndNipAreRead()
        {
            // Header lines are taken from this variable, split at '|', and numbered from 1.
            Environment.SetEnvironmentVariable("ELZAB_HEADER", "SKLEP ABC|ul. Polna 1|NIP 525-000-00-00");
            string text = "", nip = "";
            int x = 0, y = 0, z = 0;
            Assert.Equal(0, printer._ReadUser(2, ref text));
            Assert.Equal("ul. Polna 1", Text(text));
            Assert.Equal(0, printer._pReadUser(3, ref text, ref x, ref y, ref z));
            Assert.Equal("NIP 525-000-00-00", Text(text));
            // x is the length of the third line, 17 characters.
            Assert.Equal(new[] { 17, 3, 1 }, new[] { x, y, z });
            Assert.Equal(0, printer._pReadUserNIPFromHeader(ref nip));
            // The NIP is taken from the header without its prefix and dashes.
            Assert.Equal("5250000000", Text(nip));
        }

        // 16. Cash desk

        [Fact]
        public void CashDeskPrintsAndHoldsLines()
        {
            Assert.Equal(0, printer._OpenDrawer(1));
            Assert.Equal(0, printer._pDisplayFP600(2, "Suma 9.99"));
            // Line feeds print as empty lines.
            Assert.Equal(0, printer._WriteLineFeed(2));
            // PrintControl(1) holds printing back: the second drawer line stays unprinted, leaving
            // 4 lines, until PrintResume releases it.
            Assert.Equal(0, printer._PrintControl(1));
            printer._OpenDrawer(2);
            Assert.Equal(4, Paper().Length);
            Assert.Equal(0, printer._PrintResume());
            Assert.Equal(new[] { "DRAWER 1 OPENED", "DISPLAY 2: Suma 9.99", "", "", "DRAWER 2 OPENED" }, Paper());
        }
    }
}
