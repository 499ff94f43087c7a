/*
 * Drives a label printer over one TCP connection by writing newline-terminated text commands and,
 * for a few queries, reading back a reply. openport must run first, because it creates the static
 * client socket that the sending methods use, and all Ethernet instances share that socket. Each
 * command method turns its parameters into a command string, encodes it as UTF-8 and passes it to
 * SendAsync with a new SocketAsyncEventArgs, then returns without waiting. The query methods
 * instead wait on the static clientDone event, sleep for a fixed time and call receive. receive
 * reads into the per-instance ReceiveEventArg and uses receiving to track whether that read is
 * still outstanding.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace BRIBENO
{
    public class Ethernet
    {
        private byte[] buffer = new byte[1024];
        /// <summary>
        /// Per-instance args reused for every receive. Its Buffer is the array passed to the last
        /// receive that started a new read, so callers read replies from ReceiveEventArg.Buffer
        /// rather than from their own array.
        /// </summary>
        private SocketAsyncEventArgs ReceiveEventArg = new SocketAsyncEventArgs();
        /// <summary>
        /// Set when a receive that went pending completes. receiving stays true while such a
        /// receive is still running after its wait, and the next query then waits on it instead
        /// of starting another one on the busy ReceiveEventArg.
        /// </summary>
        private AutoResetEvent receiveDone = new AutoResetEvent(false);
        /// <summary>
        /// Set only by receive. True means ReceiveEventArg still owns a pending read, so its buffer
        /// must not be replaced yet.
        /// </summary>
        private bool receiving = false;
        /// <summary>
        /// Static, so every Ethernet instance sends on the same connection. A call to openport on
        /// any instance replaces it for all of them.
        /// </summary>
        public static Socket client;
        /// <summary>
        /// Static connect args reused by each openport call. Its Completed handler is attached once
        /// in the static constructor, so repeated connects do not stack handlers.
        /// </summary>
        public static SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
        private static ManualResetEvent connectDone = new ManualResetEvent(false);

        static Ethernet()
        {
            // Runs once per process, before the first Ethernet is used. It wires connect
            // completion to connectDone.
            socketEventArg.Completed += (s, e) => connectDone.Set();
        }

        public Ethernet()
        {
            // Completion only fires for a receive that went pending. A receive that finishes
            // synchronously never sets receiveDone, and receive does not wait for it.
            ReceiveEventArg.Completed += (s, e) => receiveDone.Set();
        }

        /// <summary>
        /// Shared by all instances and set by the Completed handler of every send. Only the query
        /// methods reset it just before their own send and then wait on it.
        /// </summary>
        private static ManualResetEvent clientDone = new ManualResetEvent(false);
        /// <summary>
        /// Static holder of the most recent reply, shared across instances. Until a reply arrives
        /// it is a 100-byte zero array.
        /// </summary>
        public static byte[] promptstring_E = new byte[100];

        /// <summary>
        /// ipaddress must be an IPv4 literal, because IPAddress.Parse is used and the socket is
        /// InterNetwork. openport returns once the connect has ended, so commands sent right after
        /// it go out on the connected socket. A socket from an earlier openport is closed first.
        /// </summary>
        public void openport(string ipaddress, int portnumber)
        {
            // Closing the old socket first keeps only one connection open, since client is
            // replaced on the next line.
            if (client != null)
                client.Close();
            client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socketEventArg.RemoteEndPoint = new IPEndPoint(
                IPAddress.Parse(ipaddress),
                portnumber);
            // Sets a zero-length buffer range so the connect carries no initial data.
            socketEventArg.SetBuffer(0, 0);
            try
            {
                connectDone.Reset();
                // ConnectAsync returns false when it finishes synchronously, and Completed is not
                // raised then. Waiting in that case would block forever. The untimed WaitOne also
                // ends on a failed connect, because Completed fires for failures too; the error in
                // socketEventArg.SocketError is not read here.
                if (client.ConnectAsync(socketEventArg))
                    connectDone.WaitOne();
            }
            catch (Exception error)
            {
                // Exceptions from creating or starting the connect reach the caller. A bad address
                // throws from IPAddress.Parse before this try block is entered.
                throw error;
            }
        }

        /// <summary>
        /// Receives into data, waiting up to wait ms for a receive that goes pending; the reply is
        /// then read from ReceiveEventArg.
        /// </summary>
        private void receive(byte[] data, int wait)
        {
            // A buffer cannot be swapped while a read is pending. When receiving is true, the old
            // array stays in place and the new data array is ignored.
            if (!receiving)
                ReceiveEventArg.SetBuffer(data, 0, data.Length);
            // If a read is still outstanding, no new ReceiveAsync starts, and this call waits
            // again on the old one. ReceiveAsync returning false means the data is already in
            // ReceiveEventArg, so pending is false.
            bool pending = receiving || client.ReceiveAsync(ReceiveEventArg);
            // Example: wait is 1500 and the reply comes after 2000 ms. The wait times out,
            // receiving stays true, and the caller treats the reply as empty. On the next query,
            // that late completion has already set the AutoResetEvent, so the wait returns at once
            // with the older reply.
            receiving = pending && !receiveDone.WaitOne(wait);
        }

        public void closeport()
        {
            // Closes the shared static socket for all instances. openport must have run first, or
            // client is null.
            client.Close();
        }
        /// <summary>
        /// Sends a fixed command that takes no parameters, and only when a connection exists. It
        /// does not wait for the send to finish.
        /// </summary>
        public void clearbuffer()
        {
            string command = "CLS\n";
            string response = "Operation Timeout";
            byte[] byteData = Encoding.UTF8.GetBytes(command);
            int length = byteData.Length;
            if (client != null)
            {
                // A local args object is created per send, because an args object can hold only
                // one operation at a time and this method returns while the send may still be
                // running. It hides the static field of the same name.
                SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                socketEventArg.RemoteEndPoint = client.RemoteEndPoint;
                socketEventArg.UserToken = null;
                socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(
                    delegate(object s, SocketAsyncEventArgs e)
                    {
                        response = e.SocketError.ToString();
                        clientDone.Set();
                    });
                socketEventArg.SetBuffer(byteData, 0, length);
                clientDone.Reset();
                // The return value is not checked. If the send completes synchronously, Completed
                // is not raised and clientDone is not set.
                client.SendAsync(socketEventArg);
            }
        }
        public void setup(int width, int height, int speed, int density, int sensor, int sensor_distance, int sensor_offset)
        {
            string command = "";
            string response = "Operation Timeout";
            // Example: width 100 and height 50 give "SIZE 100 mm, 50 mm".
            string size = "SIZE " + width + " mm, " + height + " mm";
            string speedtemp = "SPEED " + speed;
            string density_temp = "DENSITY " + density;
            string sensor_temp = "";

            // sensor 0 selects a GAP line and 1 a BLINE line. Any other value leaves sensor_temp
            // empty, so the command ends with an empty line. Example: sensor 0 with distance 3 and
            // offset 0 gives "GAP 3 mm, 0 mm".
            if (sensor == 0)
            {
                sensor_temp = "GAP " + (sensor_distance) + " mm, " + (sensor_offset) + " mm";
            }
            else if (sensor == 1)
            {
                sensor_temp = "BLINE " + (sensor_distance) + " mm, " + (sensor_offset) + " mm";
            }
            else
            {
                sensor_temp = "";
            }
            // Four lines are sent in one write, each ending in "\n".
            command = size + "\n" + speedtemp + "\n" + density_temp + "\n" + sensor_temp + "\n";
            byte[] byteData = Encoding.UTF8.GetBytes(command);
            int length = byteData.Length;
            if (client != null)
            {
                SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                socketEventArg.RemoteEndPoint = client.RemoteEndPoint;
                socketEventArg.UserToken = null;
                socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(
                    delegate(object s, SocketAsyncEventArgs e)
                    {
                        response = e.SocketError.ToString();
                        clientDone.Set();
                    });
                socketEventArg.SetBuffer(byteData, 0, length);
                clientDone.Reset();
                client.SendAsync(socketEventArg);
            }
        }
        public void printlabel(int quantity, int copy)
        {
            // Example: quantity 1 and copy 2 give "PRINT 1, 2\n".
            string command = "PRINT " + quantity + ", " + copy + "\n";
            string response = "Operation Timeout";
            byte[] byteData = Encoding.UTF8.GetBytes(command);
            int length = byteData.Length;
            if (client != null)
            {
                SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                socketEventArg.RemoteEndPoint = client.RemoteEndPoint;
                socketEventArg.UserToken = null;
                socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(
                    delegate(object s, SocketAsyncEventArgs e)
                    {
                        response = e.SocketError.ToString();
                        clientDone.Set();
                    });
                socketEventArg.SetBuffer(byteData, 0, length);
                clientDone.Reset();
                client.SendAsync(socketEventArg);
            }
        }

        public void barcode(int x, int y, string type, int height, int human_readable, int rotation, int narrow, int wide, string stringinput)
        {
            string command = "";
            string keyword = "BARCODE ";
            string xyposition = x + "," + y;
            // type and stringinput are put between double quotes as they are, without escaping. A
            // quote character inside either one ends that field early in the command.
            string typecode = "\"" + type + "\"";
            string heightstring = "" + height;
            string human_readablestring = "" + human_readable;
            string rotationstring = "" + rotation;
            string narrowstring = "" + narrow;
            string widestring = "" + wide;
            string contentstring = "\"" + stringinput + "\"";
            string response = "Operation Timeout";

            // Example: x 10, y 20, type "128", height 50, human_readable 1, rotation 0, narrow 2,
            // wide 2 and content "ABC" give BARCODE 10,20 ,"128" ,50 ,1 ,0 ,2 ,2 ,"ABC" followed
            // by "\n".
            command = keyword + xyposition + " ," + typecode + " ," + heightstring + " ," + human_readablestring + " ," + rotationstring + " ," + narrowstring + " ," + widestring + " ," + contentstring + "\n";
            byte[] byteData = Encoding.UTF8.GetBytes(command);
            int length = byteData.Length;
            if (client != null)
            {
                SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                socketEventArg.RemoteEndPoint = client.RemoteEndPoint;
                socketEventArg.UserToken = null;
                socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(
                    delegate(object s, SocketAsyncEventArgs e)
                    {
                        response = e.SocketError.ToString();
                        clientDone.Set();
                    });
                socketEventArg.SetBuffer(byteData, 0, length);
                clientDone.Reset();
                client.SendAsync(socketEventArg);
            }
        }

        public void printerfont(int x, int y, string size, int rotation, int x_multiplication, int y_multiplication, string stringinput)
        {
            string command = "";
            string keyword = "TEXT ";
            string xyposition = x + "," + y;
            string sizestring = "\"" + size + "\"";
            string rotationstring = "" + rotation;
            string x_multiplicationstring = "" + x_multiplication;
            string y_multiplicationstring = "" + y_multiplication;
            string contentstring = "\"" + stringinput + "\"";
            string response = "Operation Timeout";

            // Example: x 10, y 20, size "3", rotation 0, multipliers 1 and 1, and text "Hi" give
            // TEXT 10,20 ,"3" ,0 ,1 ,1 ,"Hi" followed by "\n".
            command = keyword + xyposition + " ," + sizestring + " ," + rotationstring + " ," + x_multiplicationstring + " ," + y_multiplicationstring + " ," + contentstring + "\n";
            byte[] byteData = Encoding.UTF8.GetBytes(command);
            int length = byteData.Length;
            if (client != null)
            {
                SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                socketEventArg.RemoteEndPoint = client.RemoteEndPoint;
                socketEventArg.UserToken = null;
                socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(
                    delegate(object s, SocketAsyncEventArgs e)
                    {
                        response = e.SocketError.ToString();
                        clientDone.Set();
                    });
                socketEventArg.SetBuffer(byteData, 0, length);
                clientDone.Reset();
                client.SendAsync(socketEventArg);
            }
        }
        /// <summary>
        /// Sends the bytes exactly as given, with no terminator added, so the caller must include
        /// any line ending. It does nothing when there is no connection.
        /// </summary>
        public void sendcommand(byte[] message)
        {
            byte[] byteData = message;
            int length = byteData.Length;
            string response = "Operation Timeout";
            if (client != null)
            {
                SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                socketEventArg.RemoteEndPoint = client.RemoteEndPoint;
                socketEventArg.UserToken = null;
                socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(
                    delegate(object s, SocketAsyncEventArgs e)
                    {
                        response = e.SocketError.ToString();
                        clientDone.Set();
                    });
                socketEventArg.SetBuffer(byteData, 0, length);
                clientDone.Reset();
                client.SendAsync(socketEventArg);
            }
        }
        /// <summary>
        /// Encodes the string as UTF-8 and sends it without adding a newline. Like the byte
        /// overload, it does not wait for completion.
        /// </summary>
        public void sendcommand(string message)
        {
            byte[] byteData = Encoding.UTF8.GetBytes(message);
            int length = byteData.Length;
            string response = "Operation Timeout";
            if (client != null)
            {
                SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                socketEventArg.RemoteEndPoint = client.RemoteEndPoint;
                socketEventArg.UserToken = null;
                socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(
                    delegate(object s, SocketAsyncEventArgs e)
                    {
                        response = e.SocketError.ToString();
                        clientDone.Set();
                    });
                socketEventArg.SetBuffer(byteData, 0, length);
                clientDone.Reset();
                client.SendAsync(socketEventArg);
            }
        }
        /// <summary>
        /// The method has no await, so it blocks the caller's thread until it returns a completed
        /// Task. That can take about 1500 ms for the send, 2500 ms of sleep and 1500 ms for the
        /// receive. When client is null it returns the previous reply held in promptstring_E.
        /// </summary>
        public async Task<byte[]> sendcommandandfeedback(byte[] message)
        {
            byte[] byteData = message;
            int length = byteData.Length;
            string response = "Operation Timeout";
            if (client != null)
            {
                SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                socketEventArg.RemoteEndPoint = client.RemoteEndPoint;
                socketEventArg.UserToken = null;

                socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(
                    delegate(object s, SocketAsyncEventArgs e)
                    {
                        response = e.SocketError.ToString();
                        clientDone.Set();
                    });
                socketEventArg.SetBuffer(byteData, 0, length);
                clientDone.Reset();
                client.SendAsync(socketEventArg);
                // The result of WaitOne is ignored. A send that takes longer than 1500 ms still
                // goes on to the sleep and the receive.
                clientDone.WaitOne(1500);
                // The fixed sleep gives the reply time to arrive before the read starts, because
                // receive waits only 1500 ms for a read that goes pending.
                Thread.Sleep(2500);
                byte[] data = new byte[1024];
                receive(data, 1500); // Do operations
                // A read still pending after its wait counts as zero bytes, so the result is an
                // empty array and not partial data.
                int bytesTransferred = receiving ? 0 : ReceiveEventArg.BytesTransferred; // Get data
                byte[] dataFinal = new byte[bytesTransferred];
                // Copies from ReceiveEventArg.Buffer, not from data, because a late read from an
                // earlier call fills that call's array. At most 1024 bytes are taken, and any
                // longer reply stays in the socket for the next receive.
                Array.Copy(ReceiveEventArg.Buffer, dataFinal, bytesTransferred);
                promptstring_E = dataFinal;

            }
            return promptstring_E;
        }
        /// <summary>
        /// Same sequence and timing as the byte overload, but the string is UTF-8 encoded first,
        /// with no newline added.
        /// </summary>
        public async Task<byte[]> sendcommandandfeedback(string message)
        {
            byte[] byteData = Encoding.UTF8.GetBytes(message);
            int length = byteData.Length;
            string response = "Operation Timeout";
            if (client != null)
            {
                SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                socketEventArg.RemoteEndPoint = client.RemoteEndPoint;
                socketEventArg.UserToken = null;

                socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(
                    delegate(object s, SocketAsyncEventArgs e)
                    {
                        response = e.SocketError.ToString();
                        clientDone.Set();
                    });
                socketEventArg.SetBuffer(byteData, 0, length);
                clientDone.Reset();
                client.SendAsync(socketEventArg);
                clientDone.WaitOne(1500);
                Thread.Sleep(2500);
                byte[] data = new byte[1024];
                receive(data, 1500); // Do operations
                int bytesTransferred = receiving ? 0 : ReceiveEventArg.BytesTransferred; // Get data
                byte[] dataFinal = new byte[bytesTransferred];
                Array.Copy(ReceiveEventArg.Buffer, dataFinal, bytesTransferred);
                promptstring_E = dataFinal;
            }
            return promptstring_E;
        }
        /// <summary>
        /// Sends a fixed command that takes no parameters and does not wait for it to finish.
        /// </summary>
        public void formfeed()
        {
            string command = "FORMFEED\n";
            string response = "Operation Timeout";
            byte[] byteData = Encoding.UTF8.GetBytes(command);
            int length = byteData.Length;
            if (client != null)
            {
                SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                socketEventArg.RemoteEndPoint = client.RemoteEndPoint;
                socketEventArg.UserToken = null;
                socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(
                    delegate(object s, SocketAsyncEventArgs e)
                    {
                        response = e.SocketError.ToString();
                        clientDone.Set();
                    });
                socketEventArg.SetBuffer(byteData, 0, length);
                clientDone.Reset();
                client.SendAsync(socketEventArg);
            }
        }

        /// <summary>
        /// Sends a fixed setting command and does not wait for it to finish.
        /// </summary>
        public void nobackfeed()
        {
            string command = "SET TEAR OFF\n";
            string response = "Operation Timeout";
            byte[] byteData = Encoding.UTF8.GetBytes(command);
            int length = byteData.Length;
            if (client != null)
            {
                SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                socketEventArg.RemoteEndPoint = client.RemoteEndPoint;
                socketEventArg.UserToken = null;
                socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(
                    delegate(object s, SocketAsyncEventArgs e)
                    {
                        response = e.SocketError.ToString();
                        clientDone.Set();
                    });
                socketEventArg.SetBuffer(byteData, 0, length);
                clientDone.Reset();
                client.SendAsync(socketEventArg);
            }
        }
        /// <summary>
        /// Shows a fixed message box and sends nothing to the printer.
        /// </summary>
        public void about()//About
        {
            MessageBox.Show("The Version is V1.0");
            return;
        }
        public async void putbmp(int x, int y, string filename)
        {
            // Example: x 0, y 0 and filename "A.BMP" give PUTBMP 0,0,"A.BMP" followed by "\n". The
            // filename is quoted without escaping.
            string command = "PUTBMP " + x + "," + y + ",\"" + filename + "\"\n";
            string response = "Operation Timeout";
            byte[] byteData = Encoding.UTF8.GetBytes(command);
            int length = byteData.Length;
            if (client != null)
            {
                SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                socketEventArg.RemoteEndPoint = client.RemoteEndPoint;
                socketEventArg.UserToken = null;
                socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(
                    delegate(object s, SocketAsyncEventArgs e)
                    {
                        response = e.SocketError.ToString();
                        clientDone.Set();
                    });
                socketEventArg.SetBuffer(byteData, 0, length);
                clientDone.Reset();
                client.SendAsync(socketEventArg);
            }
        }
        /// <summary>
        /// Same pattern as putbmp with a different keyword. It has no await, so all of its work
        /// runs synchronously.
        /// </summary>
        public async void putpcx(int x, int y, string filename)
        {

            string command = "PUTPCX " + x + "," + y + ",\"" + filename + "\"\n";
            string response = "Operation Timeout";
            byte[] byteData = Encoding.UTF8.GetBytes(command);
            int length = byteData.Length;
            if (client != null)
            {
                SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                socketEventArg.RemoteEndPoint = client.RemoteEndPoint;
                socketEventArg.UserToken = null;
                socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(
                    delegate(object s, SocketAsyncEventArgs e)
                    {
                        response = e.SocketError.ToString();
                        clientDone.Set();
                    });
                socketEventArg.SetBuffer(byteData, 0, length);
                clientDone.Reset();
                client.SendAsync(socketEventArg);
            }
        }
        /// <summary>
        /// Requires openport first, because client is used without a null check. Like the other
        /// queries, it blocks the calling thread through the waits and the sleep.
        /// </summary>
        public async Task<string[]> filelist()
        {
            string command = "~!F\n";
            byte[] byteData = Encoding.UTF8.GetBytes(command);
            string response = "Operation Timeout";
            int length = byteData.Length;
            string[] filelist = new string[100];
            byte[] listtemp = new byte[1024];
            int i = 0, j = 0;
            SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
            socketEventArg.RemoteEndPoint = client.RemoteEndPoint;
            socketEventArg.UserToken = null;
            socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(
                delegate(object s, SocketAsyncEventArgs e)
                {
                    response = e.SocketError.ToString();
                    clientDone.Set();
                });
            socketEventArg.SetBuffer(byteData, 0, length);
            clientDone.Reset();
            client.SendAsync(socketEventArg);
            clientDone.WaitOne(1500);
            Thread.Sleep(3000);
            byte[] data = new byte[1024];
            receive(data, 1500); // Do operations
            // The whole 1024-byte buffer is scanned, not just BytesTransferred. Scanning goes on
            // past the reply, through leftover zeros or older bytes, until a 0x1A byte or the end
            // of the buffer.
            byte[] dataFinal = ReceiveEventArg.Buffer; // Get data
            for (int k = 0; k < dataFinal.Length; k++)
            {
                listtemp[i] = dataFinal[k];
                i++;

                // An entry ends at a 0x0D byte whose three preceding bytes are 0x42, 0x41 and 0x53
                // in that order. Example: n bytes ending in those three, then 0x0D, make i equal
                // to n+1. The entry decodes the first n bytes, so the three marker bytes stay in
                // the trimmed name.
                if (k >= 3 && dataFinal[k] == 0x0D && dataFinal[k - 1] == 0x53 && dataFinal[k - 2] == 0x41 && dataFinal[k - 3] == 0x42)
                {
                    // filelist holds 100 entries, and a 101st matching line would index past its
                    // end.
                    filelist[j] = Encoding.UTF8.GetString(listtemp, 0, i - 1).Trim();
                    i = 0;
                    j++;
                    for (int l = 0; l <= k; l++)
                    {
                        listtemp[l] = 0;
                    }
                }
                else if (dataFinal[k] == 0x0D)
                {
                    for (int l = 0; l <= k; l++)
                    {
                        listtemp[l] = 0;
                    }
                    i = 0;
                }
                else if (dataFinal[k] == 0x1A)
                {
                    break;
                }
            }
            // Trims the result to the j entries found. The array is empty when no line matched.
            string[] extractfilelist = new string[j];
            for (int k = 0; k <= j - 1; k++)
            {
                extractfilelist[k] = filelist[k];
            }
            return extractfilelist;
        }
        /// <summary>
        /// Requires openport first. The command bytes are sent as given, and the method uses
        /// shorter 500 ms waits than the other queries.
        /// </summary>
        public async Task<byte> PrinterStatus()
        {
            byte[] command = { 0x1B, 0x21, 0x3F };
            string response = "Operation Timeout";
            int length = command.Length;
            SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
            socketEventArg.RemoteEndPoint = client.RemoteEndPoint;
            socketEventArg.UserToken = null;
            socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(
                delegate(object s, SocketAsyncEventArgs e)
                {
                    response = e.SocketError.ToString();
                    clientDone.Set();
                });
            socketEventArg.SetBuffer(command, 0, length);
            clientDone.Reset();
            client.SendAsync(socketEventArg);
            clientDone.WaitOne(500);
            Thread.Sleep(500);
            byte[] data = new byte[1024];
            receive(data, 500); // Do operations

            // Only the first byte is returned, and BytesTransferred is not checked. If no reply
            // arrived in time, a freshly set buffer yields 0, but when an earlier read was still
            // pending the byte comes from that older array.
            byte[] dataFinal = ReceiveEventArg.Buffer; // Get data
            byte statusValue = dataFinal[0];
            return statusValue;
        }
    }//Ethernet
}
