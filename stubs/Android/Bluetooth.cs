// Stand-in for Android.Bluetooth (no radio here): the adapter is on unless the setting
// BLUETOOTH_ENABLED is "0", and an RFCOMM socket's link is a TCP connection to the printer stand-in.
using System;
using System.IO;
using System.Net.Sockets;
using Java.Util;

namespace Android.Bluetooth
{
    public class BluetoothAdapter
    {
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();
        public bool IsEnabled => Environment.GetEnvironmentVariable("BLUETOOTH_ENABLED") != "0";
        public BluetoothDevice GetRemoteDevice(string address) => new BluetoothDevice();
        public bool CancelDiscovery() => true;
    }

    public class BluetoothDevice
    {
        public BluetoothSocket CreateRfcommSocketToServiceRecord(UUID uuid) => new BluetoothSocket();
        /// <summary>
        /// The UUID is ignored here, and secure and insecure sockets give the same TCP link.
        /// </summary>
        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(UUID uuid) => new BluetoothSocket();
    }

    public class BluetoothSocket
    {
        TcpClient link;
        public bool IsConnected => link != null && link.Connected;
        public Stream InputStream { get; private set; }
        public Stream OutputStream { get; private set; }

        public void Connect()
        {
            try { link = PrinterEndpoint.connect(); }
            catch (SocketException e) { throw new Java.IO.IOException(e.Message); }
            InputStream = OutputStream = new LinkStream(link);
        }

        public void Close() => link?.Close();

        // Link failures surface as Java.IO.IOException, and a read waits until data arrives, as on a device.
        class LinkStream : Stream
        {
            readonly TcpClient link;
            public LinkStream(TcpClient link) { this.link = link; }
            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();

            public override int Read(byte[] buffer, int offset, int count)
            {
                try { return link.GetStream().Read(buffer, offset, count); }
                catch (System.Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException) { throw new Java.IO.IOException(e.Message); }
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                try { link.GetStream().Write(buffer, offset, count); }
                catch (System.Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException) { throw new Java.IO.IOException(e.Message); }
            }
        }
    }
}
