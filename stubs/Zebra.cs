// Stand-in for the Zebra Link-OS SDK (Zebra.Sdk.Comm, Zebra.Sdk.Printer.Discovery) and for the USB printer:
// a printer is a node lp0, lp1, ... in /dev/usb or in the folder ZEBRA_USB_DIR names.
using System;
using System.IO;
using System.Linq;

namespace Zebra.Sdk.Comm
{
    public class ConnectionException : Exception
    {
        public ConnectionException(Exception inner) : base(inner.Message, inner) { }
    }

    public interface Connection
    {
        void Open();
        void Write(byte[] data);
        void Close();
    }

    public class UsbConnection : Connection
    {
        private readonly string address;
        private FileStream stream;

        public UsbConnection(string address)
        {
            this.address = address;
        }

        public void Open()
        {
            try { stream = new FileStream(address, FileMode.Append, FileAccess.Write); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { throw new ConnectionException(e); }
        }

        public void Write(byte[] data)
        {
            try { stream.Write(data); stream.Flush(); }
            catch (IOException e) { throw new ConnectionException(e); }
        }

        public void Close()
        {
            stream?.Dispose();
        }
    }
}

namespace Zebra.Sdk.Printer.Discovery
{
    public static class UsbDiscoverer
    {
        /// <summary>
        /// This stub returns file paths of the lp* nodes, sorted by ordinal string order, whereas
        /// the SDK returns discovered USB printer objects rather than strings.
        /// </summary>
        public static string[] GetZebraUsbPrinters()
        {
            string folder = Environment.GetEnvironmentVariable("ZEBRA_USB_DIR") ?? "/dev/usb";
            return Directory.GetFiles(folder, "lp*").OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }
    }
}
