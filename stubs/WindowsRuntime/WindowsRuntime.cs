// Stand-in for the Windows Runtime types the SDK uses (no Windows here): a StreamSocket whose
// Bluetooth link is a TCP connection to the printer stand-in, DataReader/DataWriter over it, and a
// MessageBox that writes its text to the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Windows.Networking
{
    public class HostName
    {
        public HostName(string hostName) { }
    }
}

namespace Windows.Networking.Sockets
{
    public class StreamSocket : IDisposable
    {
        TcpClient link;
        public Stream InputStream => link.GetStream();
        public Stream OutputStream => link.GetStream();

        // The device address and service name pick the radio peer; here it is always the printer stand-in.
        public Task ConnectAsync(HostName remoteHostName, string remoteServiceName) =>
            Task.Run(() => { link = PrinterEndpoint.connect(); });

        public void Dispose() => link?.Close();
    }
}

namespace Windows.Storage.Streams
{
    public enum InputStreamOptions { None, Partial, ReadAhead }

    public class DataWriter
    {
        readonly Stream stream;
        readonly List<byte> buffer = new List<byte>();
        public DataWriter(Stream outputStream) { stream = outputStream; }
        public void WriteBytes(byte[] value) => buffer.AddRange(value);

        Task<uint> storing = Task.FromResult(0u);

        // As on a device, the bytes go out in the background and a second store while one is
        // still running is refused.
        public Task<uint> StoreAsync()
        {
            if (!storing.IsCompleted) throw new InvalidOperationException("A method was called at an unexpected time.");
            byte[] bytes = buffer.ToArray();
            buffer.Clear();
            return storing = Task.Run(() => { stream.Write(bytes, 0, bytes.Length); return (uint)bytes.Length; });
        }
    }

    public class DataReader
    {
        readonly Stream stream;
        readonly List<byte> buffer = new List<byte>();
        public InputStreamOptions InputStreamOptions { get; set; }
        public DataReader(Stream inputStream) { stream = inputStream; }
        public uint UnconsumedBufferLength => (uint)buffer.Count;

        // Partial: done once any bytes arrive; otherwise waits for the whole count.
        public async Task<uint> LoadAsync(uint count)
        {
            var chunk = new byte[count];
            int total = 0, n;
            do
            {
                n = await stream.ReadAsync(chunk, total, (int)count - total);
                total += n;
            } while (n > 0 && total < count && InputStreamOptions != InputStreamOptions.Partial);
            buffer.AddRange(chunk.Take(total));
            return (uint)total;
        }

        public void ReadBytes(byte[] value)
        {
            buffer.CopyTo(0, value, 0, value.Length);
            buffer.RemoveRange(0, value.Length);
        }
    }
}

namespace System.Windows
{
    public static class MessageBox
    {
        public static void Show(string messageBoxText) => Console.WriteLine(messageBoxText);
    }
}
