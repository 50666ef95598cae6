// Starts the scanner stand-in (StubScanner) on http://127.0.0.1:<port>/ (default 80) until Enter is pressed
// (with no console input it runs until killed).
using System;

namespace ScannerStub
{
    class Program
    {
        static void Main(string[] args)
        {
            StubScanner scanner = new StubScanner();
            scanner.Start("http://127.0.0.1:" + (args.Length > 0 ? args[0] : "80") + "/");
            Console.WriteLine("Scanner stand-in listening on 127.0.0.1; press Enter to stop.");
            if (Console.ReadLine() == null)
            {
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            scanner.Stop();
        }
    }
}
