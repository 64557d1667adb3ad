/*
 * Watches a folder for new semicolon-separated CSV files and prints one label per data row to a
 * USB Zebra printer. Main registers for Created events and then blocks, so all further work
 * happens in OnChanged. OnChanged splits each row into three fields and hands them to
 * SendZplOverUsb, which fills a ZPL template and writes it. The file is deleted only after every
 * row has been sent.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Zebra.Sdk.Comm;
using Zebra.Sdk.Printer.Discovery;

namespace ConsoleApp2
{
    class Program
    {
       static void Main(string[] args)
        {
            FileSystemWatcher watcher = new FileSystemWatcher();

            watcher.Path = "C:\\Users\\Station User\\Desktop\\Blood Lab 1 FTP\\Bloodsuite";
            watcher.Filter = "*.csv";
   
            watcher.Created += OnChanged;

            watcher.EnableRaisingEvents = true;

                     
            // The event is never set, so this blocks the main thread forever and keeps the process
            // alive for watcher callbacks.
            while (true)
            {
                ManualResetEvent waitEvent = new ManualResetEvent(false);
                waitEvent.WaitOne();
            }
        }

        private static void OnChanged(object source, FileSystemEventArgs e)
        {
            Console.WriteLine($"File: {e.FullPath} {e.ChangeType}");


            try
            {
                foreach (string line in File.ReadAllLines(e.FullPath))
                {
                    // The header is skipped only on an exact match. A row with fewer than three
                    // fields throws; the catch below then leaves the file in place, while earlier
                    // rows have already printed.
                    if (line != "Labornummer;Test-ID;Test")
                    {
                        string[] lineParts = line.Split(';');
                        string pNumber = lineParts[0];
                        string testId = lineParts[1];
                        string panel = lineParts[2];

                        SendZplOverUsb(pNumber, testId, panel);
                    }
                }
                // Delete file once zpl has printed
                File.Delete(e.FullPath);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            
        }

        static void SendZplOverUsb(string pNumber, string testId, string panel)
        {
            // A new connection is made for each label, always to the first discovered printer.
            Connection printer = new UsbConnection(UsbDiscoverer.GetZebraUsbPrinters()[0].ToString());

            try
            {
                printer.Open();
                // %Labornummer% appears twice, once as the Code 128 barcode data and once as
                // printed text. Field values are inserted unescaped.
                string zpl = "^XA^PW319^FT29,106^A0N,29,28^FH\\^FD%Test%^FS^FT210,43^A0N,33,33^FH\\^FDHS^FS^BY2,3,30^FT29,77^BCN,,N,N^FD>:%Labornummer%^FS^FT29,43^A0N,33,33^FH\\^FD%Labornummer%^FS^FT177,106^A0N,29,28^FH\\^FD%Test-ID%^FS^PQ1,0,1,Y^XZ";
                zpl = zpl.Replace("%Test%", panel);
                zpl = zpl.Replace("%Test-ID%", testId);
                zpl = zpl.Replace("%Labornummer%", pNumber);
                printer.Write(Encoding.UTF8.GetBytes(zpl));
            }
            catch (ConnectionException e)
            {
                Console.WriteLine(e.ToString());
                // Rethrowing sends the error to OnChanged's catch, so the file is not deleted.
                throw;
            }
            finally
            {
                // Close the connection
                printer.Close();
            }
        }
    }
}
