/*
 * Runs one fiscal receipt through the printer on the port given as the first argument, then shows
 * how a failing call's code becomes text. Every call goes through the IVallaVo interface and
 * returns an int code, 0 meaning success. Only the link setup is checked, and the process exit
 * code is what closing the link returns.
 */
using System;

namespace Example
{
    /// <summary>
    /// Calls the library as a COM client does: through IVallaVo, checking each result code.
    /// Usage: Example.exe PORT
    /// </summary>
    class Program
    {
        static string Text(string driverText)
        {
            // Keeps only the text before the first NUL character in the string the driver returns,
            // and gives back a string with no NUL whole.
            return driverText.Split('\0')[0];
        }

        static int Main(string[] args)
        {
            VallaVo.IVallaVo printer = new VallaVo.VallaVo();
            int port = int.Parse(args[0]);
            if (printer._CommunicationInit(port, 9600, 5) != 0)
            {
                Console.WriteLine("No link on port " + port);
                return 1;
            }

            int rates = 2;
            printer._SetVAT(ref rates, 2300, 800, 0, 0, 0, 0, 0);
            printer._pWriteECRCashierCode(1, "Anna");
            printer._ReceiptBegin();
            int value = 0;
            // value gets the line's worth in grosze. The fifth argument is the quantity and the
            // third is the rate number, so 2 × 450 gives 900.
            printer._pReceiptItem(0, "Chleb", 2, 0, 2, 0, "szt", 450, ref value);
            printer._pReceiptItemEx(0, "Kawa", 1, 0, 1500, 3, "kg", 3999);
            printer._pFillPayment(1, "Gotówka", 7000, 101);
            string total = "";
            printer._pReadTotal(ref total);
            int a = 0, b = 0, c = 0, d = 0, e = 0, f = 0, g = 0;
            printer._ReceiptEndEx2(0, 0, ref a, ref b, ref c, ref d, ref e, ref f, ref g);
            // Payments stay set for later receipts until they are erased, so they are cleared
            // after this receipt has ended.
            printer._ErasePayments();
            int number = 0;
            printer._ReceiptNumber(ref number);

            Console.WriteLine("Receipt " + number + ": first item " + value + " gr, total " + Text(total) + ", A " + a + " gr, B " + b + " gr");
            int code = printer._pReceiptItemEx(0, "Kawa", 1, 0, 1, 0, "szt", 100);
            string message = "";
            printer._pErrMessage(code, ref message);
            // No receipt is open at this point, so the item call fails. The tests expect code 2
            // here.
            Console.WriteLine("An item with no receipt open: " + code + " " + Text(message));
            return printer._CommunicationEnd();
        }
    }
}
