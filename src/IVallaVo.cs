/*
 * Declares the COM contract through which a client calls this component: each operation is a
 * method that returns an int, and any result a caller reads back arrives through a ref parameter.
 * Typical groups cover opening and closing a connection, building and ending a receipt, reports,
 * payments and lines, and reading counters or totals. The interface itself holds no state and
 * imposes no call order.
 */
using System.Runtime.InteropServices;
using System;

namespace VallaVo
{
    /// <summary>
    /// The fixed Guid identifies the interface to registered COM clients, so changing it breaks
    /// existing callers. The IDispatch type lets scripting and late-bound clients invoke members by
    /// name.
    /// </summary>
    [ComVisible(true)]
    [Guid("EF3F69A1-1B0C-4022-B5CE-762A6CB03B70")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IVallaVo
{
	    int _CommunicationInit(int PortNo, int Speed, int Timeout);
       	int _CommunicationEnd ();
        int _SetDebugMode ();
        int _ClearDebugMode ();
        int _ReceiptConditions ();
        int _ReceiptBegin ();
        /// <summary>
        /// Wartosc is a ref output, separate from the int return value. _pReceiptItemEx takes the
        /// same inputs without it.
        /// </summary>
        int _pReceiptItem(int Sprzed, string Nazwa,  int Stawka, int Komunikat, int Ilosc,  int MP, string Jedn, int Cena, ref int Wartosc);
        /// <summary>
        /// Under COM interop, ref string is marshaled as a by-reference BSTR, so a caller must pass
        /// a variable rather than a literal.
        /// </summary>
        int _pReadClock(ref string Time);
         int _pReceiptItemEx(int Sprzed, string Nazwa,  int Stawka, int Komunikat, int Ilosc,  int MP, string Jedn, int Cena) ;
         int _ReceiptEnd (int Disc);
         int _PrintSubtotal ();
         int _OpenDrawer (int Number);
         int _ReceiptCancel ();
        int _PrintControl (int BeforePrinting);
        int _PrintResume ();
        int _DailyReport (int Unconditionally);
        int _PeriodReport(int Fiscal,int yy1, int mm1, int dd1, int yy2, int mm2, int dd2);
        int _LockedArticlesReport ();
        int _MonthlyReport(int Fiscal, int Year,  int Month);
        int _NumberReport(int Fiscal, int FirstNumber,  int LastNumber);
         int _ReceiptNumber(ref int Number);
        int _DailyReportNumber(ref int Number);
        int _WriteLineFeed(int Number);
         int _PrinterStatusReport ();
        /// <summary>
        /// Ile is passed by reference alongside seven input values A to G, which line up with the
        /// seven ref outputs of _ReadVAT.
        /// </summary>
        int _SetVAT(ref int Ile, int A,  int B,  int C,  int D,  int E,  int F,  int G);
        int _ReadVAT(ref int Ile,  ref int A, ref int B, ref int C, ref int D, ref int E, ref int F, ref int G);
         int _ErasePayments ();
        int _EraseLines ();
        int _pDeviceName(ref string Name);
         int _pFillPayment(int Number,  string Name,  int Total,  int Rest) ;
        int _pFillLines(int Number, string Line, ref int FreeLines);
        int _pDllVersion(ref string Ver);
        int _pDllAuthor(ref string Auth) ;
        int _pErrMessage(int Number, ref string Message);
        int _pCharsInArticleName(string Name);
        int _pReadUniqueNumber(ref string Number);
        int _pReadTotal(ref string Total);
        int _pReadSelTotal(string Rate, ref string Total);
        int _pDisplayFP600(int Number, string Caption);
        int _ChangeTime(int Hour, int Minute);
        int _PackageItem(int Param, int Number, int Quantity, int Price);
        int _pControlPrintout(int Oper, string Name, int TaxRate);
        int _OpenPort(int PortNo, int Speed, int WriteTimeout, int ReadTimeout);
        int _ClosePort();
        /// <summary>
        /// The two counts are passed separately from the two byte arrays, so callers must size the
        /// buffers to match them.
        /// </summary>
        int _RSSequence(int ControlCode, int QuantityOfBytesToReceive, int QuantityOfBytesToSend,byte[] InputBuffer, byte[] OutputBuffer);
        int _OptimizeTransmission();
        int _pWriteECRCashierCode(int ECRCode, string CashierCode);
        int _ReceiptEndEx(int Disc, int typ);
        int _DiscountOrSurcharge(int Rabat, int Kwota);
        int _NonFiscalPrintoutBegin(int numer);
        int _pNonFiscalPrintoutLine(int numer, string text, int if0a);
        int _pAddNonFiscalPrintoutLine(string text);
        int _NonFiscalPrintoutEnd();
        int _IsCodePage1250(ref int Is1250);
        int _ReadStatus(ref int S1, ref int S2, ref int S3, ref int S4);
        int _DeviceType(ref int dev, ref int verFirmware);
        int _ReceiptEndEx2(int rabat, int typRabatu, ref int a, ref int b, ref int c, ref int d, ref int e, ref int f, ref int g);
        int _pInvoiceBegin(string numer, string nazwa1, string nazwa2, string nazwa3, string nazwa4, string nazwa5, string nazwa6, string nip, int codePage);
        int _ReadByte (ref byte buf);
        int _ReadUser (int line, ref string text);
        int _pReceiptPurchaserNIP(string NIP);
        int _EJPrintouts (int type, int reportNo,  int beginNo,  int endNo);
        int _pReadDailyCounters (ref int receiptCounter,  ref int invoiceCounter) ;
        /// <summary>
        /// The seven totals use long, a 64-bit integer, unlike the int outputs elsewhere, so COM
        /// callers need matching 64-bit variables.
        /// </summary>
        int _ReadOpenReceiptOrInvoiceTotalizers (ref long A, ref long B, ref long C, ref long D, ref long E, ref long F, ref long G);
        int _pReadUser(int line, ref string text, ref int x, ref int y, ref int z);
        /// <summary>
        /// Takes an ip string and a port number instead of the PortNo and Speed used by
        /// _CommunicationInit.
        /// </summary>
        int _CommunicationInit2 (string ip, int port,  int Timeout);
        int _pReadUserNIPFromHeader (ref string nip);
	}
}
