/*
 * Stand-in for elzabdr.dll, the fiscal-printer driver, and for the printer behind it, for machines
 * that have neither. It exports the functions src/VallaVo.cs imports and keeps the printer's state
 * in static variables for the life of the process; what the printer prints goes as text lines to
 * standard output, or to the file named by ELZAB_PAPER. See README.md.
 * Results: 0 done, 1 no link, 2 wrong state, 3 bad argument, 4 nothing to report.
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define R(r) return done(__func__, (r))
#define NEED_LINK if (!connected) R(1)
#define NEED_DOC { int state = document_state(); if (state) R(state); }
#define NEED_IDLE NEED_LINK; if (doc) R(2)

static int connected, debug, held;
static unsigned char queue[4096];
static int queued;
static int vatcount, vat[7];
static int doc, nonfiscal, lastrate = -1; /* doc: 0 none, 1 receipt, 2 invoice, 3 non-fiscal */
static long long total[7], deposit, daytotal[7];
static int ecr;
static char cashier[64], payname[4][64], lines[3][256], partial[1024];
static int paid[4], paytotal[4], payrest[4], docnumber, reportnumber, dayreceipts, dayinvoices;
static time_t clockoffset;
static char heldpaper[65536];

/* 0 with a receipt or invoice open, else 1 (no link) or 2 */
static int document_state(void)
{
    if (!connected)
        return 1;
    return doc == 1 || doc == 2 ? 0 : 2;
}

static int done(const char *name, int r)
{
    if (debug)
        fprintf(stderr, "%s: %d\n", name, r);
    return r;
}

static void write_paper(const char *text)
{
    const char *file = getenv("ELZAB_PAPER");
    FILE *out = file ? fopen(file, "a") : stdout;
    if (!out)
        return;
    fputs(text, out);
    if (file)
        fclose(out);
    else
        fflush(out);
}

static void paper(const char *format, ...)
{
    char line[2048];
    va_list ap;
    va_start(ap, format);
    vsnprintf(line, sizeof line - 1, format, ap);
    va_end(ap);
    strcat(line, "\n");
    if (!held)
        write_paper(line);
    else if (strlen(heldpaper) + strlen(line) < sizeof heldpaper)
        strcat(heldpaper, line);
}

static const char *money(char *text, long long v)
{
    sprintf(text, "%s%lld.%02lld", v < 0 ? "-" : "", llabs(v) / 100, llabs(v) % 100);
    return text;
}

static long long document_sum(void)
{
    long long sum = deposit;
    for (int i = 0; i < 7; i++)
        sum += total[i];
    return sum;
}

static void print_rates(const char *title, const long long *totals)
{
    char text[32];
    paper("%s", title);
    for (int i = 0; i < 7; i++)
        if (totals[i])
            paper("  %c %s", 'A' + i, money(text, totals[i]));
}

static void print_vat(void)
{
    for (int i = 0; i < vatcount; i++)
        paper("VAT %c %d.%02d%%", 'A' + i, vat[i] / 100, vat[i] % 100);
}

static int conditions(void)
{
    if (!connected)
        return 1;
    return vatcount == 0 || doc ? 2 : 0;
}

static void open_document(int kind)
{
    doc = kind;
    memset(total, 0, sizeof total);
    deposit = 0;
    lastrate = -1;
}

/* Link */

static int open_link(int valid)
{
    if (!valid)
        return 3;
    connected = 1;
    return 0;
}

static int close_link(void)
{
    if (!connected)
        return 1;
    connected = 0;
    return 0;
}

int CommunicationInit(int port, int speed, int timeout)
{
    R(open_link(port > 0 && speed > 0));
}

int CommunicationInit2(const char *ip, int port, int timeout)
{
    R(open_link(ip && *ip && port >= 1 && port <= 65535));
}

int OpenPort(int port, int speed, int writeTimeout, int readTimeout)
{
    R(open_link(port > 0 && speed > 0));
}

int CommunicationEnd(void)
{
    R(close_link());
}

int ClosePort(void)
{
    R(close_link());
}

int OptimizeTransmission(void)
{
    NEED_LINK;
    R(0);
}

int SetDebugMode(void)
{
    debug = 1;
    R(0);
}

int ClearDebugMode(void)
{
    debug = 0;
    R(0);
}

/* Raw exchange: a loopback */

int RSSequence(int code, int receive, int send, unsigned char *input, const unsigned char *output)
{
    NEED_LINK;
    if (send < 0 || receive < 0 || queued + 1 + send > (int)sizeof queue)
        R(3);
    queue[queued++] = (unsigned char)code;
    memcpy(queue + queued, output, send);
    queued += send;
    if (queued < receive)
        R(2);
    memcpy(input, queue, receive);
    memmove(queue, queue + receive, queued - receive);
    queued -= receive;
    R(0);
}

int ReadByte(unsigned char *b)
{
    NEED_LINK;
    if (!queued)
        R(2);
    *b = queue[0];
    memmove(queue, queue + 1, --queued);
    R(0);
}

/* VAT */

int SetVAT(int *count, int a, int b, int c, int d, int e, int f, int g)
{
    int rates[7] = {a, b, c, d, e, f, g};
    NEED_LINK;
    if (*count < 1 || *count > 7)
        R(3);
    if (doc)
        R(2);
    vatcount = *count;
    for (int i = 0; i < 7; i++)
        vat[i] = i < vatcount ? rates[i] : 0;
    print_vat();
    R(0);
}

int ReadVAT(int *count, int *a, int *b, int *c, int *d, int *e, int *f, int *g)
{
    NEED_LINK;
    *count = vatcount;
    *a = vat[0]; *b = vat[1]; *c = vat[2]; *d = vat[3]; *e = vat[4]; *f = vat[5]; *g = vat[6];
    R(0);
}

/* Receipts and invoices */

int ReceiptConditions(void)
{
    R(conditions());
}

int pWriteECRCashierCode(int ecrCode, const char *cashierCode)
{
    NEED_LINK;
    ecr = ecrCode;
    snprintf(cashier, sizeof cashier, "%s", cashierCode ? cashierCode : "");
    R(0);
}

int ReceiptBegin(void)
{
    int r = conditions();
    if (r)
        R(r);
    open_document(1);
    paper("RECEIPT  ECR %d  CASHIER %s", ecr, cashier);
    R(0);
}

int pInvoiceBegin(const char *number, const char *name1, const char *name2, const char *name3,
                  const char *name4, const char *name5, const char *name6, const char *nip)
{
    const char *names[6] = {name1, name2, name3, name4, name5, name6};
    int r = conditions();
    if (r)
        R(r);
    if (!nip || !*nip)
        R(3);
    open_document(2);
    paper("INVOICE %s", number ? number : "");
    for (int i = 0; i < 6; i++)
        if (names[i] && *names[i])
            paper("%s", names[i]);
    paper("NIP %s", nip);
    R(0);
}

static int item(int sale, const char *name, int rate, int message, int quantity, int decimals,
                const char *unit, int price, long long *value)
{
    static const long long scale[] = {1, 10, 100, 1000};
    char text[32], each[32];
    int state = document_state();
    if (state)
        return state;
    if (rate < 1 || rate > vatcount || quantity <= 0 || decimals < 0 || decimals > 3)
        return 3;
    *value = ((long long)quantity * price + scale[decimals] / 2) / scale[decimals];
    total[rate - 1] += *value;
    lastrate = rate - 1;
    paper("%s  %.*f %s x %s  %s %c", name ? name : "", decimals, (double)quantity / scale[decimals],
          unit ? unit : "", money(each, price), money(text, *value), 'A' + rate - 1);
    return 0;
}

int pReceiptItem(int sale, const char *name, int rate, int message, int quantity, int decimals,
                 const char *unit, int price, int *value)
{
    long long v;
    int r = item(sale, name, rate, message, quantity, decimals, unit, price, &v);
    if (!r)
        *value = (int)v;
    R(r);
}

int pReceiptItemEx(int sale, const char *name, int rate, int message, int quantity, int decimals,
                   const char *unit, int price)
{
    long long v;
    R(item(sale, name, rate, message, quantity, decimals, unit, price, &v));
}

int PackageItem(int param, int number, int quantity, int price)
{
    char text[32];
    long long v = (long long)quantity * price;
    NEED_DOC;
    deposit += param ? v : -v;
    paper("DEPOSIT %d %s %s", number, param ? "SOLD" : "RETURNED", money(text, v));
    R(0);
}

int DiscountOrSurcharge(int discount, int amount)
{
    char text[32];
    NEED_DOC;
    if (lastrate < 0)
        R(2);
    if (discount && total[lastrate] < amount)
        R(3);
    total[lastrate] += discount ? -amount : amount;
    paper("%s %s %c", discount ? "DISCOUNT" : "SURCHARGE", money(text, amount), 'A' + lastrate);
    R(0);
}

int PrintSubtotal(void)
{
    char text[32];
    NEED_DOC;
    paper("SUBTOTAL %s", money(text, document_sum()));
    R(0);
}

int pReceiptPurchaserNIP(const char *nip)
{
    int digits = 0;
    NEED_LINK;
    for (const char *p = nip; p && *p; p++)
        if (*p >= '0' && *p <= '9')
            digits++;
        else if (*p != '-')
            R(3);
    if (digits != 10)
        R(3);
    paper("PURCHASER NIP %s", nip);
    R(0);
}

int pCharsInArticleName(const char *name)
{
    int count = 0;
    for (const unsigned char *p = (const unsigned char *)name; p && *p; p++)
        if ((*p & 0xC0) != 0x80)
            count++;
    R(count);
}

/* Payments and footer lines */

int pFillPayment(int number, const char *name, int amount, int rest)
{
    NEED_LINK;
    if (number < 1 || number > 4)
        R(3);
    paid[number - 1] = 1;
    snprintf(payname[number - 1], sizeof payname[0], "%s", name ? name : "");
    paytotal[number - 1] = amount;
    payrest[number - 1] = rest;
    R(0);
}

int ErasePayments(void)
{
    NEED_LINK;
    memset(paid, 0, sizeof paid);
    R(0);
}

int pFillLines(int number, const char *line, int *freeLines)
{
    NEED_LINK;
    if (number < 1 || number > 3)
        R(3);
    snprintf(lines[number - 1], sizeof lines[0], "%s", line ? line : "");
    *freeLines = 0;
    for (int i = 0; i < 3; i++)
        *freeLines += !lines[i][0];
    R(0);
}

int EraseLines(void)
{
    NEED_LINK;
    memset(lines, 0, sizeof lines);
    R(0);
}

static void print_footer(void)
{
    char text[32], rest[32];
    for (int i = 0; i < 4; i++)
        if (paid[i])
            paper("PAYMENT %s %s CHANGE %s", payname[i], money(text, paytotal[i]), money(rest, payrest[i]));
    for (int i = 0; i < 3; i++)
        if (lines[i][0])
            paper("%s", lines[i]);
}

/* Ends */

static int end_document(int discount, int type, int *out[7])
{
    char text[32];
    int state = document_state();
    if (state)
        return state;
    if (type == 0 && (discount < 0 || discount > 99))
        return 3;
    for (int i = 0; i < 7; i++) {
        long long off = type == 0 ? (total[i] * discount + 50) / 100
                                  : (discount < total[i] ? discount : total[i]);
        if (off <= 0)
            continue;
        total[i] -= off;
        if (type != 0)
            discount -= off;
    }
    print_rates("TOTALS", total);
    paper("SUM %s", money(text, document_sum()));
    print_footer();
    paper("%s No %d", doc == 1 ? "END OF RECEIPT" : "END OF INVOICE", ++docnumber);
    if (doc == 1)
        dayreceipts++;
    else
        dayinvoices++;
    for (int i = 0; i < 7; i++) {
        daytotal[i] += total[i];
        if (out)
            *out[i] = (int)total[i];
    }
    doc = 0;
    return 0;
}

int ReceiptEndEx(int discount, int type)
{
    R(end_document(discount, type, NULL));
}

int ReceiptEnd(int discount)
{
    R(end_document(discount, 0, NULL));
}

int ReceiptEndEx2(int discount, int type, int *a, int *b, int *c, int *d, int *e, int *f, int *g)
{
    int *out[7] = {a, b, c, d, e, f, g};
    R(end_document(discount, type, out));
}

int ReceiptCancel(void)
{
    NEED_DOC;
    paper("CANCELLED");
    doc = 0;
    R(0);
}

/* Running totals */

int pReadTotal(char *text)
{
    NEED_DOC;
    money(text, document_sum());
    R(0);
}

int pReadSelTotal(const char *rate, char *text)
{
    NEED_DOC;
    if (!rate || rate[0] < 'A' || rate[0] > 'G' || rate[1])
        R(3);
    money(text, total[rate[0] - 'A']);
    R(0);
}

int ReadOpenReceiptOrInvoiceTotalizers(long long *a, long long *b, long long *c, long long *d,
                                       long long *e, long long *f, long long *g)
{
    NEED_DOC;
    *a = total[0]; *b = total[1]; *c = total[2]; *d = total[3]; *e = total[4]; *f = total[5]; *g = total[6];
    R(0);
}

/* Non-fiscal printouts */

int NonFiscalPrintoutBegin(int number)
{
    NEED_IDLE;
    doc = 3;
    nonfiscal = number;
    partial[0] = 0;
    paper("NON-FISCAL PRINTOUT %d", number);
    R(0);
}

int pNonFiscalPrintoutLine(int number, const char *text, int lineFeed)
{
    NEED_LINK;
    if (doc != 3)
        R(2);
    if (number != nonfiscal)
        R(3);
    strncat(partial, text ? text : "", sizeof partial - strlen(partial) - 1);
    if (lineFeed) {
        paper("%s", partial);
        partial[0] = 0;
    }
    R(0);
}

int pAddNonFiscalPrintoutLine(const char *text)
{
    NEED_LINK;
    if (doc != 3)
        R(2);
    paper("%s", text ? text : "");
    R(0);
}

int NonFiscalPrintoutEnd(void)
{
    NEED_LINK;
    if (doc != 3)
        R(2);
    if (partial[0])
        paper("%s", partial);
    print_footer();
    paper("END OF NON-FISCAL PRINTOUT");
    doc = 0;
    R(0);
}

/* Counters */

int ReceiptNumber(int *number)
{
    NEED_LINK;
    *number = docnumber;
    R(0);
}

int DailyReportNumber(int *number)
{
    NEED_LINK;
    *number = reportnumber;
    R(0);
}

int pReadDailyCounters(int *receipts, int *invoices)
{
    NEED_LINK;
    *receipts = dayreceipts;
    *invoices = dayinvoices;
    R(0);
}

/* Reports */

static int bad_date(int year, int month, int day)
{
    return month < 1 || month > 12 || day < 1 || day > 31;
}

int DailyReport(int unconditionally)
{
    NEED_IDLE;
    if (!dayreceipts && !dayinvoices && !unconditionally)
        R(4);
    paper("DAILY REPORT No %d", ++reportnumber);
    print_rates("DAY TOTALS", daytotal);
    paper("RECEIPTS %d  INVOICES %d", dayreceipts, dayinvoices);
    memset(daytotal, 0, sizeof daytotal);
    dayreceipts = dayinvoices = 0;
    R(0);
}

int PeriodReport(int fiscal, int y1, int m1, int d1, int y2, int m2, int d2)
{
    NEED_IDLE;
    if (bad_date(y1, m1, d1) || bad_date(y2, m2, d2)
        || (long)y1 * 10000 + m1 * 100 + d1 > (long)y2 * 10000 + m2 * 100 + d2)
        R(3);
    paper("%sPERIOD REPORT %04d-%02d-%02d - %04d-%02d-%02d", fiscal ? "FISCAL " : "", y1, m1, d1, y2, m2, d2);
    R(0);
}

int MonthlyReport(int fiscal, int year, int month)
{
    NEED_IDLE;
    if (bad_date(year, month, 1))
        R(3);
    paper("%sMONTHLY REPORT %04d-%02d", fiscal ? "FISCAL " : "", year, month);
    R(0);
}

int NumberReport(int fiscal, int first, int last)
{
    NEED_IDLE;
    if (first < 1 || first > last || last > reportnumber)
        R(3);
    paper("%sREPORT OF DAILY REPORTS %d - %d", fiscal ? "FISCAL " : "", first, last);
    R(0);
}

int EJPrintouts(int type, int report, int begin, int end)
{
    NEED_IDLE;
    if (begin > end)
        R(3);
    paper("EJ PRINTOUT %d REPORT %d  %d - %d", type, report, begin, end);
    R(0);
}

int LockedArticlesReport(void)
{
    NEED_IDLE;
    paper("LOCKED ARTICLES REPORT");
    R(0);
}

int PrinterStatusReport(void)
{
    NEED_IDLE;
    paper("PRINTER STATUS REPORT");
    paper("DOCUMENT No %d  DAILY REPORT No %d  RECEIPTS %d  INVOICES %d", docnumber, reportnumber,
          dayreceipts, dayinvoices);
    print_vat();
    R(0);
}

int pControlPrintout(int operation, const char *name, int rate)
{
    NEED_IDLE;
    if (rate < 1 || rate > vatcount)
        R(3);
    paper("CONTROL PRINTOUT %d  %s %c", operation, name ? name : "", 'A' + rate - 1);
    R(0);
}

/* Clock */

int pReadClock(char *text)
{
    time_t now = time(NULL) + clockoffset;
    NEED_LINK;
    strftime(text, 100, "%Y-%m-%d %H:%M", localtime(&now));
    R(0);
}

int ChangeTime(int hour, int minute)
{
    time_t now = time(NULL);
    time_t printer = now + clockoffset;
    struct tm t;
    NEED_LINK;
    if (hour < 0 || hour > 23 || minute < 0 || minute > 59)
        R(3);
    if (doc)
        R(2);
    t = *localtime(&printer);
    t.tm_hour = hour;
    t.tm_min = minute;
    t.tm_sec = 0;
    clockoffset = mktime(&t) - now;
    R(0);
}

/* Identity and status */

int pDeviceName(char *text)
{
    NEED_LINK;
    strcpy(text, "Printer stand-in");
    R(0);
}

int pDllVersion(char *text)
{
    strcpy(text, "stand-in 1.0");
    R(0);
}

int pDllAuthor(char *text)
{
    strcpy(text, "stand-in, stubs/elzabdr.c");
    R(0);
}

int pReadUniqueNumber(char *text)
{
    NEED_LINK;
    strcpy(text, "STANDIN00001");
    R(0);
}

int DeviceType(int *device, int *firmware)
{
    NEED_LINK;
    *device = 0;
    *firmware = 100;
    R(0);
}

int IsCodePage1250(int *is1250)
{
    NEED_LINK;
    *is1250 = 1;
    R(0);
}

int ReadStatus(int *s1, int *s2, int *s3, int *s4)
{
    NEED_LINK;
    *s1 = doc;
    *s2 = held;
    *s3 = paid[0] || paid[1] || paid[2] || paid[3];
    *s4 = lines[0][0] || lines[1][0] || lines[2][0];
    R(0);
}

/* Messages, in code page 1250 */

int pErrMessage(int code, char *text)
{
    static const char *messages[] = {
        "Operacja zako\xf1" "czona pomy\x9c" "lnie",          /* zakończona pomyślnie */
        "Brak po\xb3\xb9" "czenia z drukark\xb9",            /* połączenia, drukarką */
        "Niew\xb3" "a\x9c" "ciwy stan drukarki",             /* Niewłaściwy */
        "B\xb3\xea" "dny argument",                          /* Błędny */
        "Brak sprzeda\xbf" "y do raportu",                   /* sprzedaży */
    };
    strcpy(text, code >= 0 && code <= 4 ? messages[code] : "Nieznany kod b\xb3\xea" "du"); /* błędu */
    R(0);
}

/* Taxpayer header, from ELZAB_HEADER, lines separated by '|' */

static int header_line(int number, char *text)
{
    const char *p = getenv("ELZAB_HEADER");
    int count = 0;
    for (; p && *p; count++) {
        const char *end = strchr(p, '|');
        size_t length = end ? (size_t)(end - p) : strlen(p);
        if (count + 1 == number)
            snprintf(text, 100, "%.*s", (int)length, p);
        if (!end)
            return count + 1;
        p = end + 1;
    }
    return count;
}

int ReadUser(int line, char *text)
{
    NEED_LINK;
    if (line < 1 || line > header_line(line, text))
        R(3);
    R(0);
}

int pReadUser(int line, char *text, int *x, int *y, int *z)
{
    NEED_LINK;
    *y = header_line(line, text);
    if (line < 1 || line > *y)
        R(3);
    *x = (int)strlen(text);
    *z = strncmp(text, "NIP", 3) == 0;
    R(0);
}

int pReadUserNIPFromHeader(char *nip)
{
    char line[100];
    NEED_LINK;
    for (int i = 1; i <= header_line(0, line); i++) {
        header_line(i, line);
        if (strncmp(line, "NIP", 3) == 0) {
            char *out = nip;
            for (char *p = line; *p; p++)
                if (*p >= '0' && *p <= '9')
                    *out++ = *p;
            *out = 0;
            R(0);
        }
    }
    R(3);
}

/* Cash desk */

int OpenDrawer(int number)
{
    NEED_LINK;
    if (number < 1 || number > 2)
        R(3);
    paper("DRAWER %d OPENED", number);
    R(0);
}

int pDisplayFP600(int number, const char *caption)
{
    NEED_LINK;
    if (number < 1 || number > 2)
        R(3);
    paper("DISPLAY %d: %s", number, caption ? caption : "");
    R(0);
}

int WriteLineFeed(int number)
{
    NEED_LINK;
    if (number < 0)
        R(3);
    while (number--)
        paper("%s", "");
    R(0);
}

int PrintControl(int hold)
{
    NEED_LINK;
    held = hold != 0;
    R(0);
}

int PrintResume(void)
{
    NEED_LINK;
    held = 0;
    write_paper(heldpaper);
    heldpaper[0] = 0;
    R(0);
}
