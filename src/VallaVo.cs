/*
 * Exposes the native elzabdr.dll functions to COM clients through one class whose public methods
 * each forward to a P/Invoke import of the same name without the leading underscore. Most wrappers
 * pass their arguments straight through and hand back the native integer result unchanged, so a
 * caller judges success only from that value. Wrappers whose native function fills a text buffer
 * allocate a fixed, zero-filled byte array, let the driver write into it, and decode the whole
 * array into the caller's ref string. The invoice wrapper works the other way: it encodes the
 * caller's strings into byte buffers with a code page the caller chooses. The class keeps no
 * fields, so any state that carries from one call to the next lives in the native library.
 */
using System;
using System.Text;
using System.Runtime.Remoting.Lifetime;
using System.Security.Permissions;
using System.Runtime.InteropServices;




namespace VallaVo
{
    /// <summary>
    /// COM-visible wrapper exposing the elzabdr.dll entry points to COM clients.
    /// ClassInterfaceType.None means clients see only IVallaVo, so every public method here
    /// must also be declared on that interface to be callable. The GUID is the COM class identity;
    /// changing it breaks existing registrations and clients that bind to it.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("A9AD5683-5130-4c0c-8B55-25AFBC550F66"), System.Runtime.InteropServices.ComVisibleAttribute(true), System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class VallaVo : IVallaVo
    {
        /// <summary>
        /// Every import below uses this constant, so all of them are called as StdCall. The native
        /// exports must use the same convention. If they do not, the stack is cleaned up by the
        /// wrong side and calls can corrupt it.
        /// </summary>
        private const CallingConvention cc = CallingConvention.StdCall;

        /// <summary>
        /// None of the imports sets CharSet, so every string argument gets the default ANSI
        /// marshaling. The runtime converts it to the system ANSI code page and adds a terminating
        /// zero. Characters that code page cannot represent are replaced during that conversion.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int CommunicationInit(int PortNo, int Speed, int Timeout);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int CommunicationEnd();

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int SetDebugMode();

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int ClearDebugMode();

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int ReceiptConditions();

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int ReceiptBegin();



        /// <summary>
        /// Wartosc is passed as a pointer to an int, so the native call can write a value back into
        /// the caller's variable. _pReceiptItem forwards the same ref, which lets that value reach
        /// the COM client.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pReceiptItem(int Sprzed, string Nazwa, int Stawka, int Komunikat, int Ilosc, int MP, string Jedn, int Cena, ref int Wartosc);

        /// <summary>
        /// A byte[] is marshaled as a pointer to its first element, and its length is not sent.
        /// Because byte is blittable, the array is pinned rather than copied, so whatever the
        /// native side writes is visible in the managed array after the call. How much room it gets
        /// depends only on how the wrapper allocated the array.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pReadClock(byte[] Time);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int ReceiptNumber(ref int Number);

        /// <summary>
        /// Takes the same arguments as pReceiptItem except the trailing ref Wartosc, so only the
        /// integer result comes back.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pReceiptItemEx(int Sprzed, string Nazwa, int Stawka, int Komunikat, int Ilosc, int MP, string Jedn, int Cena);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int ReceiptEnd(int Disc);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int PrintSubtotal();


        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int OpenDrawer(int Number);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int ReceiptCancel();

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int PrintControl(int BeforePrinting);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int PrintResume();

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int DailyReport(int Unconditionally);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int PeriodReport(int Fiscal, int yy1, int mm1, int dd1, int yy2, int mm2, int dd2);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int LockedArticlesReport();

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int MonthlyReport(int Fiscal, int Year, int Month);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int NumberReport(int Fiscal, int FirstNumber, int LastNumber);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int DailyReportNumber(ref int Number);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int WriteLineFeed(int Number);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int PrinterStatusReport();


        /// <summary>
        /// Only Ile is passed by reference, so the native side may read and overwrite it, while A
        /// through G go in by value. ReadVAT below takes all eight by reference so it can receive
        /// every one of them.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int SetVAT(ref int Ile, int A, int B, int C, int D, int E, int F, int G);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int ReadVAT(ref int Ile, ref int A, ref int B, ref int C, ref int D, ref int E, ref int F, ref int G);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int ErasePayments();

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int EraseLines();

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pDeviceName(byte[] Name);

        /// <summary>
        /// Name is marshaled as an ANSI string; Number, Total and Rest are plain ints passed by
        /// value.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pFillPayment(int Number, string Name, int Total, int Rest);

        /// <summary>
        /// FreeLines is a pointer the native call can write to, so _pFillLines hands a value back
        /// to the caller through it as well as the return code.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pFillLines(int Number, string Line, ref int FreeLines);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pDllVersion(byte[] Ver);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pDllAuthor(byte[] Auth);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pErrMessage(int Number, byte[] Message);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pCharsInArticleName(string Name);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pReadUniqueNumber(byte[] Number);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pReadTotal(byte[] Total);

        /// <summary>
        /// Rate goes in as an ANSI string and Total comes back in a buffer the caller allocates.
        /// This is the same pattern as pReadTotal, with one extra input.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pReadSelTotal(string Rate, byte[] Total);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pDisplayFP600(int Number, string Caption);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int ChangeTime(int Hour, int Minute);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int PackageItem(int Param, int Number, int Quantity, int Price);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pControlPrintout(int Oper, string Name, int TaxRate);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int OpenPort(int PortNo, int Speed, int WriteTimeout, int ReadTimeout);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int ClosePort();

        /// <summary>
        /// Both buffers come from the caller of _RSSequence and are passed through as-is. The
        /// wrapper neither allocates them nor checks them against the two byte counts, so keeping
        /// those counts within the array lengths is the caller's job.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int RSSequence(int ControlCode, int QuantityOfBytesToReceive, int QuantityOfBytesToSend, byte[] InputBuffer, byte[] OutputBuffer);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int OptimizeTransmission();

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pWriteECRCashierCode(int ECRCode, string CashierCode);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int ReceiptEndEx(int Disc, int typ);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int DiscountOrSurcharge(int Rabat, int Kwota);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int NonFiscalPrintoutBegin(int numer);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pNonFiscalPrintoutLine(int numer, string text, int if0a);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pAddNonFiscalPrintoutLine(string text);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int NonFiscalPrintoutEnd();

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int IsCodePage1250(ref int Is1250);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int ReadStatus(ref int S1, ref int S2, ref int S3, ref int S4);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int DeviceType(ref int dev, ref int verFirmware);

        /// <summary>
        /// The first two arguments go in by value. The seven by-reference ints a to g can each be
        /// written by the native call and are forwarded unchanged by _ReceiptEndEx2.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int ReceiptEndEx2(int rabat, int typRabatu, ref int a, ref int b, ref int c, ref int d, ref int e, ref int f, ref int g);

        /// <summary>
        /// numer and nip are converted by the runtime as ANSI strings. The six nazwa arguments are
        /// raw byte buffers, so _pInvoiceBegin decides their encoding itself.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pInvoiceBegin(string numer, byte[] nazwa1, byte[] nazwa2, byte[] nazwa3, byte[] nazwa4, byte[] nazwa5, byte[] nazwa6, string nip);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int ReadByte(ref byte buf);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int ReadUser(int line, byte[] text);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pReceiptPurchaserNIP(string NIP);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int EJPrintouts(int type, int reportNo, int beginNo, int endNo);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pReadDailyCounters(ref int receiptCounter, ref int invoiceCounter);

        /// <summary>
        /// Each argument is a pointer to a 64-bit value, so the matching native parameters must be
        /// 64 bits wide, unlike the 32-bit ref int outputs used elsewhere in this list.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int ReadOpenReceiptOrInvoiceTotalizers(ref long A, ref long B, ref long C, ref long D, ref long E, ref long F, ref long G);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pReadUser(int line, byte[] text, ref int x, ref int y, ref int z);

        /// <summary>
        /// Takes an address string and a port number where CommunicationInit takes PortNo and
        /// Speed; Timeout is passed the same way in both.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int CommunicationInit2(string ip, int port, int Timeout);

        [DllImport("elzabdr.dll", CallingConvention = cc)]
        static extern int pReadUserNIPFromHeader(byte[] nip);


        //Constructor
        public VallaVo()
        {

        }

        /// <summary>
        /// From here on, no public wrapper checks, translates or throws on the native result. A COM
        /// client must read the returned code itself, for example by passing it to _pErrMessage for
        /// text.
        /// </summary>
        public int _CommunicationInit(int PortNo, int Speed, int Timeout)
        {
            return CommunicationInit(PortNo, Speed, Timeout);


        }

        public int _CommunicationEnd()
        {
            return CommunicationEnd();
        }



        public int _SetDebugMode()
        {
            return SetDebugMode();
        }

        public int _ClearDebugMode()
        {
            return ClearDebugMode();
        }

        public int _ReceiptConditions()
        {
            return ReceiptConditions();
        }

        public int _ReceiptBegin()
        {
            return ReceiptBegin();

        }



        public int _pReceiptItem(int Sprzed, string Nazwa, int Stawka, int Komunikat, int Ilosc, int MP, string Jedn, int Cena, ref int Wartosc)
        {
            return pReceiptItem(Sprzed, Nazwa, Stawka, Komunikat, Ilosc, MP, Jedn, Cena, ref Wartosc);
        }

        /// <summary>
        /// Reads into a 100-byte buffer and decodes all 100 bytes as ASCII, so Time always has 100
        /// characters: the driver's text, then '\0' characters for the bytes it left at zero. Bytes
        /// above 127 decode to '?'. Time is set even when ret reports an error, in which case it
        /// may be entirely '\0'.
        /// </summary>
        public int _pReadClock(ref string Time)
        {
            byte[] Time2 = new byte[100];
            int ret;
            ret = pReadClock(Time2);
            // ASCIIEncoding.GetString with no count decodes the full array, not just up to the
            // first zero byte.
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
            Time = enc.GetString(Time2);
            return ret;
        }

        public int _pReceiptItemEx(int Sprzed, string Nazwa, int Stawka, int Komunikat, int Ilosc, int MP, string Jedn, int Cena)
        {
            return pReceiptItemEx(Sprzed, Nazwa, Stawka, Komunikat, Ilosc, MP, Jedn, Cena);
        }

        public int _ReceiptEnd(int Disc)
        {
            return ReceiptEnd(Disc);
        }

        public int _ReceiptEndEx(int Disc, int typ)
        {
            return ReceiptEndEx(Disc, typ);
        }

        public int _PrintSubtotal()
        {
            return PrintSubtotal();
        }

        

        public int _OpenDrawer(int Number)
        {
            return OpenDrawer(Number);
        }

        public int _ReceiptCancel()
        {
            return ReceiptCancel();
        }

        public int _PrintControl(int BeforePrinting)
        {
            return PrintControl(BeforePrinting);
        }

        public int _PrintResume()
        {
            return PrintResume();
        }

        public int _DailyReport(int Unconditionally)
        {
            return DailyReport(Unconditionally);
        }

        public int _PeriodReport(int Fiscal, int yy1, int mm1, int dd1, int yy2, int mm2, int dd2)
        {
            return PeriodReport(Fiscal, yy1, mm1, dd1, yy2, mm2, dd2);
        }

        public int _LockedArticlesReport()
        {
            return LockedArticlesReport();
        }

        public int _MonthlyReport(int Fiscal, int Year, int Month)
        {
            return MonthlyReport(Fiscal, Year, Month);
        }

        public int _NumberReport(int Fiscal, int FirstNumber, int LastNumber)
        {
            return NumberReport(Fiscal, FirstNumber, LastNumber);
        }

        public int _ReceiptNumber(ref int Number)
        {
            return ReceiptNumber(ref Number);
        }

        public int _DailyReportNumber(ref int Number)
        {
            return DailyReportNumber(ref Number);
        }

        public int _WriteLineFeed(int Number)
        {
            return WriteLineFeed(Number);
        }

        public int _PrinterStatusReport()
        {
            return PrinterStatusReport();
        }

        public int _SetVAT(ref int Ile, int A, int B, int C, int D, int E, int F, int G)
        {
            return SetVAT(ref Ile, A, B, C, D, E, F, G);
        }

        public int _ReadVAT(ref int Ile, ref int A, ref int B, ref int C, ref int D, ref int E, ref int F, ref int G)
        {
            return ReadVAT(ref Ile, ref A, ref B, ref C, ref D, ref E, ref F, ref G);
        }

        public int _ErasePayments()
        {
            return ErasePayments();
        }

        public int _EraseLines()
        {
            return EraseLines();
        }

        /// <summary>
        /// Follows the _pReadClock pattern: a 100-byte buffer decoded as ASCII into a 100-character
        /// string padded with '\0'.
        /// </summary>
        public int _pDeviceName(ref string Name)
        {
            byte[] Name2 = new byte[100];
            int ret;
            ret = pDeviceName(Name2);
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
            Name = enc.GetString(Name2);
            return ret;
        }

        public int _pFillPayment(int Number, string Name, int Total, int Rest)
        {
            return pFillPayment(Number, Name, Total, Rest);
        }

        public int _pFillLines(int Number, string Line, ref int FreeLines)
        {
            return pFillLines(Number, Line, ref FreeLines);
        }

        /// <summary>
        /// Same fixed 100-byte buffer and ASCII decoding as the other string readers; the result is
        /// assigned whatever ret says.
        /// </summary>
        public int _pDllVersion(ref string Ver)
        {
            byte[] Ver2 = new byte[100];
            int ret;
            ret = pDllVersion(Ver2);
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
            Ver = enc.GetString(Ver2);
            return ret;
        }

        public int _pDllAuthor(ref string Auth)
        {
            byte[] Auth2 = new byte[100];
            int ret;
            ret = pDllAuthor(Auth2);
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
            Auth = enc.GetString(Auth2);
            return ret;
        }

        /// <summary>
        /// Unlike the other string readers, this one uses a 500-byte buffer and reads it as code
        /// page 1250 rather than ASCII. Characters in that code page above 127 therefore keep their
        /// meaning instead of turning into '?'.
        /// </summary>
        public int _pErrMessage(int Number, ref string Message)
        {
            byte[] Message2 = new byte[500];
            int ret;
            ret = pErrMessage(Number, Message2);
            Encoding utf16 = System.Text.Encoding.Unicode;
            // Code page 1250 is fixed here, whatever code page the runtime uses to convert string
            // arguments and whatever value IsCodePage1250 reports.
            Encoding iso = System.Text.Encoding.GetEncoding(1250);
            // Code page 1250 uses one byte per character, so each of the 500 input bytes becomes
            // one UTF-16 code unit, and 500 bytes become 1000. A zero byte becomes 00 00, so the
            // padding survives the conversion.
            byte[] convertedBytes = Encoding.Convert(iso, utf16, Message2);
            // Message gets exactly 500 characters: the driver's text followed by '\0' characters
            // for the unwritten zero bytes.
            Message = utf16.GetString(convertedBytes);
            return ret;
        }

        public int _pCharsInArticleName(string Name)
        {
            return pCharsInArticleName(Name);
        }

        /// <summary>
        /// A 100-byte buffer decoded as ASCII; digits and other ASCII text pass through unchanged,
        /// and the string keeps its '\0' padding.
        /// </summary>
        public int _pReadUniqueNumber(ref string Number)
        {
            byte[] Number2 = new byte[100];
            int ret;
            ret = pReadUniqueNumber(Number2);
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
            Number = enc.GetString(Number2);
            return ret;
        }

        public int _pReadTotal(ref string Total)
        {
            byte[] Total2 = new byte[100];
            int ret;
            ret = pReadTotal(Total2);
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
            Total = enc.GetString(Total2);
            return ret;
        }

        /// <summary>
        /// Rate is passed in as an ANSI string; the total text comes back through the same 100-byte
        /// ASCII buffer pattern as _pReadTotal.
        /// </summary>
        public int _pReadSelTotal(string Rate, ref string Total)
        {
            byte[] Total2 = new byte[100];
            int ret;
            ret = pReadSelTotal(Rate, Total2);
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
            Total = enc.GetString(Total2);
            return ret;
        }

        public int _pDisplayFP600(int Number, string Caption)
        {
            return pDisplayFP600(Number, Caption);
        }

        public int _ChangeTime(int Hour, int Minute)
        {
            return ChangeTime(Hour, Minute);
        }

        public int _PackageItem(int Param, int Number, int Quantity, int Price)
        {
            return PackageItem(Param, Number, Quantity, Price);
        }

        public int _pControlPrintout(int Oper, string Name, int TaxRate)
        {
            return pControlPrintout(Oper, Name, TaxRate);
        }

        public int _OpenPort(int PortNo, int Speed, int WriteTimeout, int ReadTimeout)
        {
            return OpenPort(PortNo, Speed, WriteTimeout, ReadTimeout);
        }

        public int _ClosePort()
        {
            return ClosePort();
        }

        /// <summary>
        /// The caller's arrays go to the native call unchanged. The same array objects hold
        /// whatever the native side wrote, and nothing is copied into new arrays.
        /// </summary>
        public int _RSSequence(int ControlCode, int QuantityOfBytesToReceive, int QuantityOfBytesToSend, byte [] InputBuffer, byte [] OutputBuffer)
        {
            return RSSequence(ControlCode, QuantityOfBytesToReceive, QuantityOfBytesToSend, InputBuffer, OutputBuffer);
        }

        public int _OptimizeTransmission()
        {
            return OptimizeTransmission();
        }

        public int _pWriteECRCashierCode(int ECRCode, string CashierCode)
        {
            return pWriteECRCashierCode(ECRCode, CashierCode);
        }

        public int _DiscountOrSurcharge(int Rabat, int Kwota)
        {
            return DiscountOrSurcharge(Rabat, Kwota);
        }

        public int _NonFiscalPrintoutBegin(int numer)
        {
            return NonFiscalPrintoutBegin(numer);
        }

        public int _pNonFiscalPrintoutLine(int numer, string text, int if0a)
        {
            return pNonFiscalPrintoutLine(numer, text, if0a);
        }

        public int _pAddNonFiscalPrintoutLine(string text)
        {
            return pAddNonFiscalPrintoutLine(text);
        }

        public int _NonFiscalPrintoutEnd()
        {
            return NonFiscalPrintoutEnd();
        }

        public int _IsCodePage1250(ref int Is1250)
        {
            return IsCodePage1250(ref Is1250);
        }

        public int _ReadStatus(ref int S1, ref int S2, ref int S3, ref int S4)
        {
            return ReadStatus(ref S1, ref S2, ref S3, ref S4);
        }

        public int _DeviceType(ref int dev, ref int verFirmware)
        {
            return DeviceType(ref dev, ref verFirmware);
        }

        public int _ReceiptEndEx2(int rabat, int typRabatu, ref int a, ref int b, ref int c, ref int d, ref int e, ref int f, ref int g)
        {
            return ReceiptEndEx2(rabat, typRabatu, ref a, ref b, ref c, ref d, ref e, ref f, ref g);
        }




        /// <summary>
        /// codePage controls the encoding of the six name lines only. numer and nip still pass
        /// through the runtime's ANSI conversion, so they are unaffected by codePage.
        /// </summary>
        public int _pInvoiceBegin(string numer, string nazwa1, string nazwa2, string nazwa3, string nazwa4, string nazwa5, string nazwa6, string nip, int codePage)
        {

            // The encoded text is copied into the start of this zero-filled 1000-byte array, so
            // the driver gets it followed by a terminating zero. For example, "ABC" gives the
            // bytes 41 42 43 00.
            byte[] nazwaByte1 = new byte[1000];
            // GetEncoding throws for an unknown codePage, and GetBytes throws
            // ArgumentNullException for a null name. CopyTo throws ArgumentException if the
            // encoded name is longer than 1000 bytes. Any of these happens before pInvoiceBegin is
            // called, so the driver sees nothing.
            System.Text.Encoding.GetEncoding(codePage).GetBytes(nazwa1).CopyTo(nazwaByte1, 0);

            byte[] nazwaByte2 = new byte[1000];
            // Each line is encoded on its own, in order. If a later line fails, the exception
            // stops the method even though earlier lines were already encoded.
            System.Text.Encoding.GetEncoding(codePage).GetBytes(nazwa2).CopyTo(nazwaByte2, 0);

            byte[] nazwaByte3 = new byte[1000];
            System.Text.Encoding.GetEncoding(codePage).GetBytes(nazwa3).CopyTo(nazwaByte3, 0);

            byte[] nazwaByte4 = new byte[1000];
            System.Text.Encoding.GetEncoding(codePage).GetBytes(nazwa4).CopyTo(nazwaByte4, 0);

            byte[] nazwaByte5 = new byte[1000];
            System.Text.Encoding.GetEncoding(codePage).GetBytes(nazwa5).CopyTo(nazwaByte5, 0);

            byte[] nazwaByte6 = new byte[1000];
            System.Text.Encoding.GetEncoding(codePage).GetBytes(nazwa6).CopyTo(nazwaByte6, 0);

            // The six arrays are pinned and passed as pointers. They are not read back after the
            // call, so anything the native side might write into them is discarded.
            return pInvoiceBegin(numer, nazwaByte1, nazwaByte2, nazwaByte3, nazwaByte4, nazwaByte5, nazwaByte6, nip);
        }




        /// <summary>
        /// ref byte passes a pointer to a single byte, so the native call can store one value
        /// straight into the caller's buf.
        /// </summary>
        public int _ReadByte(ref byte buf)
        {
            return ReadByte(ref buf);
        }

        /// <summary>
        /// Same fixed 100-byte ASCII buffer as the other readers; line is passed by value and
        /// selects nothing on the managed side.
        /// </summary>
        public int _ReadUser(int line, ref string text)
        {
            byte[] text2 = new byte[100];
            int ret;
            ret = ReadUser(line, text2);
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
            text = enc.GetString(text2);
            return ret;
        }

        public int _pReceiptPurchaserNIP(string NIP)
        {
            return pReceiptPurchaserNIP(NIP);
        }

        public int _EJPrintouts(int type, int reportNo, int beginNo, int endNo)
        {
            return EJPrintouts(type, reportNo, beginNo, endNo);
        }

        /// <summary>
        /// Both counters are by-reference ints the native call can fill; the wrapper adds nothing
        /// and returns only the status code.
        /// </summary>
        public int _pReadDailyCounters(ref int receiptCounter, ref int invoiceCounter)
        {
            return pReadDailyCounters(ref receiptCounter, ref invoiceCounter);
        }

        public int _ReadOpenReceiptOrInvoiceTotalizers(ref long A, ref long B, ref long C, ref long D, ref long E, ref long F, ref long G)
        {
            return ReadOpenReceiptOrInvoiceTotalizers(ref A, ref B, ref C, ref D, ref E, ref F, ref G);
        }

        public int _CommunicationInit2(string ip, int port, int Timeout)
        {
            return CommunicationInit2(ip, port, Timeout);
        }

        /// <summary>
        /// Uses the same 100-byte ASCII text buffer as _ReadUser, plus three ints x, y and z passed
        /// by reference so the native call can return them alongside the text.
        /// </summary>
        public int _pReadUser(int line, ref string text, ref int x, ref int y, ref int z)
        {
            byte[] text2 = new byte[100];
            int ret;
            // text2 and the three refs are filled in the same native call, so one return code
            // covers all four outputs.
            ret = pReadUser(line, text2, ref x, ref y , ref z);
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
            text = enc.GetString(text2);
            return ret;            
        }

        /// <summary>
        /// Reads into a 100-byte buffer decoded as ASCII, so nip comes back 100 characters long
        /// with '\0' padding after whatever the driver wrote.
        /// </summary>
        public int _pReadUserNIPFromHeader(ref string nip)
        {
            byte[] nip2 = new byte[100];
            int ret;
            ret = pReadUserNIPFromHeader(nip2);
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
            nip = enc.GetString(nip2);
            return ret;
        }

    }




}
