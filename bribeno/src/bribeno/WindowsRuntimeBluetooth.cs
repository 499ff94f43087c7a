/*
 * Sends printer commands over a Bluetooth serial socket and reads the printer's replies. openport
 * connects to a MAC address on service "1", and creates a DataReader and DataWriter on that
 * socket. Every sender builds a command line, encodes it as UTF-8 and passes it to store, which
 * shares the sending semaphore with openport. That is how writes wait for the connection and go
 * out one at a time. The reading methods send first, then block for a fixed wait, then make a
 * single partial read of up to 1024 bytes. The socket and promptstring are static, so all
 * instances share them, while each instance keeps its own reader and writer.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Windows.Networking;
using Windows.Storage.Streams;

namespace BRIBENO
{
    public class Bluetooth
    {
        /// <summary>
        /// Static, so a call to openport or closeport on any instance replaces or disposes the
        /// socket that every instance uses.
        /// </summary>
        public static Windows.Networking.Sockets.StreamSocket socket = new Windows.Networking.Sockets.StreamSocket();
        /// <summary>
        /// Null until openport succeeds, and set back to null when a connect fails; store checks it
        /// before writing.
        /// </summary>
        public DataWriter _dataWriter;
        public DataReader _dataReader;
        /// <summary>
        /// Holds the last reply read by either sendcommandandfeedback overload, shared across
        /// instances and replaced by each such read.
        /// </summary>
        public static byte[] promptstring = new byte[100];
        /// <summary>
        /// Held by openport while it connects and by each store, so commands wait for the
        /// connection and go out one at a time, in call order: a DataWriter takes one store at a
        /// time.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim sending = new System.Threading.SemaphoreSlim(1);

        /// <summary>
        /// Commands sent straight after this wait until the connection is made. A failed connect
        /// faults the returned task.
        /// </summary>
        public async Task openport(String macaddress)
        {
            await sending.WaitAsync();
            // Disposes the previous connection before a new socket is made, so a reconnect drops
            // the old streams.
            if (socket != null)
            {
                socket.Dispose();
            }
            try
            {
                socket = new Windows.Networking.Sockets.StreamSocket();
                HostName serverHost = new HostName(macaddress);
                // The remote name is built from the MAC string, so the connect resolves the device
                // rather than an IP host.
                await socket.ConnectAsync(serverHost, "1"); //1 represent Serial Communication(SPP)
                // Reader and writer are created only after the connect succeeds, so a half-open
                // socket never gets a writer.
                this._dataReader = new DataReader(socket.InputStream);
                this._dataWriter = new DataWriter(socket.OutputStream);
            }
            catch (Exception)
            {
                // After a failed connect the socket field is null, and no reader or writer of an
                // earlier connection is left to send on.
                socket.Dispose();
                socket = null;
                this._dataReader = null;
                this._dataWriter = null;
                // Rethrows the original exception unchanged, so the awaiting caller sees why the
                // connect failed.
                throw;
            }
            finally
            {
                // Released in finally, so a failed connect still lets queued stores go ahead; they
                // then find a null writer and return 0.
                sending.Release();
            }
        }
        public void closeport()
        {
            // Does nothing when the last openport failed, because socket is then null.
            if (socket != null)
                socket.Dispose();
        }
        /// <summary>
        /// Writes the bytes and stores them once openport has finished and earlier stores are
        /// done. Nothing is sent when no connection was made.
        /// </summary>
        private async Task<uint> store(byte[] sendingbuffer)
        {
            await sending.WaitAsync();
            try
            {
                // Returns 0 bytes stored instead of throwing, so fire-and-forget senders stay
                // silent when there is no connection.
                if (this._dataWriter == null)
                    return 0;
                this._dataWriter.WriteBytes(sendingbuffer);
                // WriteBytes only buffers the bytes; StoreAsync pushes them to the socket and
                // returns the number of bytes stored.
                return await this._dataWriter.StoreAsync();
            }
            finally
            {
                sending.Release();
            }
        }
        /// <summary>
        /// Each send is async void, so calls made one after another are not awaited and a failure
        /// cannot reach the caller. They are stored in call order.
        /// </summary>
        public async void sendcommand(String message)
        {
            byte[] sendingbuffer;
            sendingbuffer = Encoding.UTF8.GetBytes(message);
            await store(sendingbuffer);
        }

        public async void sendcommand(byte[] message)
        {
            await store(message);
        }
        public async Task<Byte[]> sendcommandandfeedback(String message)
        {
            byte[] sendingbuffer;
            byte[] readingbuffer;
            sendingbuffer = System.Text.Encoding.UTF8.GetBytes(message);
            await store(sendingbuffer);
            // Blocks the calling thread for 1.5 s so that the printer has time to answer before
            // the single read.
            System.Threading.Thread.Sleep(1500);

            this._dataReader.InputStreamOptions = InputStreamOptions.Partial; //Read task is complete when any data is received

            // With Partial set, the load completes as soon as any bytes arrive, up to 1024, so a
            // reply split across packets may be cut short.
            await this._dataReader.LoadAsync(1024);
            // Sized to what actually arrived, so the returned array holds no padding.
            readingbuffer = new byte[this._dataReader.UnconsumedBufferLength];
            this._dataReader.ReadBytes(readingbuffer);
            promptstring = readingbuffer;

            return readingbuffer;
        }
        /// <summary>
        /// Same as the string overload, but the bytes are sent unencoded, which suits binary
        /// commands.
        /// </summary>
        public async Task<Byte[]> sendcommandandfeedback(byte[] message)
        {
            byte[] readingbuffer;
            await store(message);
            System.Threading.Thread.Sleep(1500);

            this._dataReader.InputStreamOptions = InputStreamOptions.Partial; //Read task is complete when any data is received

            await this._dataReader.LoadAsync(1024);
            readingbuffer = new byte[this._dataReader.UnconsumedBufferLength];
            this._dataReader.ReadBytes(readingbuffer);
            promptstring = readingbuffer;
            return readingbuffer;
        }
        public async void clearbuffer()
        {
            string message;
            byte[] sendingbuffer;
            // Sends the clear command through store, so it is queued behind any earlier sends.
            message = "CLS\n";
            sendingbuffer = Encoding.UTF8.GetBytes(message);
            await store(sendingbuffer);
        }

        /// <summary>
        /// Sends size, speed, density and sensor settings in one store as four newline-ended lines.
        /// For example, setup(100, 50, 4, 8, 0, 2, 0) sends "SIZE 100 mm, 50 mm\nSPEED 4\nDENSITY
        /// 8\nGAP 2 mm, 0 mm\n".
        /// </summary>
        public async void setup(int width, int height, int speed, int density, int sensor, int sensor_distance, int sensor_offset)
        {
            String commandline;
            String sizestring;
            String speedstring;
            String densitystring;
            String sensorstring;
            byte[] sendingbuffer;
            commandline = "";
            sizestring = "SIZE " + width + " mm, " + height + " mm";
            speedstring = "SPEED " + speed;
            densitystring = "DENSITY " + density;
            sensorstring = "";
            // A sensor value other than 0 or 1 leaves sensorstring empty, so the fourth line is a
            // bare newline.
            if (sensor == 0)
            {
                sensorstring = "GAP " + sensor_distance + " mm, " + sensor_offset + " mm";
            }
            else if (sensor == 1)
            {
                sensorstring = "BLINE " + sensor_distance + " mm, " + sensor_offset + " mm";
            }

            commandline = sizestring + "\n" + speedstring + "\n" + densitystring + "\n" + sensorstring + "\n";
            sendingbuffer = Encoding.UTF8.GetBytes(commandline);

            await store(sendingbuffer);
        }
        public async void printlabel(int quantity, int copy)
        {
            String commandline;
            byte[] sendingbuffer;
            // For example, printlabel(2, 1) sends "PRINT 2, 1\n".
            commandline = "PRINT " + quantity + ", " + copy + "\n";
            sendingbuffer = Encoding.UTF8.GetBytes(commandline);

            await store(sendingbuffer);
        }

        public async void barcode(int x, int y, String type, int height, int human_readable, int rotation, int narrow, int wide, String stringinput)
        {
            String commandline;
            String xyposition;
            String typecode;
            String heightstring;
            String human_readablestring;
            String rotationstring;
            String narrowstring;
            String widestring;
            String contentstring;
            byte[] sendingbuffer;
            commandline = "";
            // The numbers are turned into decimal text by string concatenation; the type and the
            // content are wrapped in double quotes exactly as given.
            xyposition = x + "," + y;
            typecode = "\"" + type + "\"";
            heightstring = "" + height + "";
            human_readablestring = "" + human_readable + "";
            rotationstring = "" + rotation + "";
            narrowstring = "" + narrow + "";
            widestring = "" + wide + "";
            contentstring = "\"" + stringinput + "\"";
            // For example, barcode(10, 20, "128", 50, 1, 0, 2, 2, "ABC") gives BARCODE 10,20
            // ,"128" ,50 ,1 ,0 ,2 ,2 ,"ABC" followed by a newline.
            commandline = 
                "BARCODE " 
                + xyposition 
                + " ," + typecode 
                + " ," + heightstring 
                + " ," + human_readablestring 
                + " ," + rotationstring 
                + " ," + narrowstring
                + " ," + widestring
                + " ," + contentstring
                + "\n";
            sendingbuffer = Encoding.UTF8.GetBytes(commandline);

            await store(sendingbuffer);
        }

        public async void printerfont(int x, int y, String size, int rotation, int x_multiplication, int y_multiplication, String stringinput)
        {
            String commandline;
            String xyposition;
            String sizestring;
            String rotationstring;
            String x_multiplicationstring;
            String y_multiplicationstring;
            String contentstring;
            byte[] sendingbuffer;
            commandline = "";
            xyposition = x + "," + y;
            sizestring = "\"" + size + "\"";
            rotationstring = "" + rotation + "";
            x_multiplicationstring = "" + x_multiplication + "";
            y_multiplicationstring = "" + y_multiplication + "";
            contentstring = "\"" + stringinput + "\"";
            // For example, printerfont(10, 20, "3", 0, 1, 1, "Hi") gives TEXT 10,20 ,"3" ,0 ,1 ,1
            // ,"Hi" followed by a newline.
            commandline =
                "TEXT "
                + xyposition
                + " ," + sizestring
                + " ," + rotationstring
                + " ," + x_multiplicationstring
                + " ," + y_multiplicationstring
                + " ," + contentstring
                + "\n";
            sendingbuffer = Encoding.UTF8.GetBytes(commandline);

            await store(sendingbuffer);
        }
        public async void formfeed()
        {
            String commandline;
            byte[] sendingbuffer;
            commandline = "FORMFEED\n";
            sendingbuffer = Encoding.UTF8.GetBytes(commandline);

            await store(sendingbuffer);
        }

        public async void nobackfeed()
        {
            String commandline;
            byte[] sendingbuffer;
            commandline = "SET TEAR OFF\n";
            sendingbuffer = Encoding.UTF8.GetBytes(commandline);

            await store(sendingbuffer);
        }

        public void about()
        {
            // Shows a fixed WPF message box; it does not talk to the printer.
            System.Windows.MessageBox.Show("The Version is V1.0");
        }

        public async void putbmp(int x, int y, String filename)
        {
            String commandline;
            byte[] sendingbuffer;
            // For example, putbmp(0, 0, "a.bmp") sends PUTBMP 0,0,"a.bmp" followed by a newline.
            commandline = "PUTBMP " + x + "," + y + ",\"" + filename + "\"\n";
            sendingbuffer = Encoding.UTF8.GetBytes(commandline);

            await store(sendingbuffer);
        }

        public async void putpcx(int x, int y, String filename)
        {
            String commandline;
            byte[] sendingbuffer;
            commandline = "PUTPCX " + x + "," + y + ",\"" + filename + "\"\n";
            sendingbuffer = Encoding.UTF8.GetBytes(commandline);

            await store(sendingbuffer);
        }

        public async Task<string[]> filelist()
        {
            string commandline = "~!F\n";
            // Collects at most 100 names; the result is then copied into an array that holds
            // exactly Fcount names.
            string[] filelist = new string[100];
            // Accumulates the bytes of the current line; i is the number of bytes held so far.
            byte[] DATA = new byte[1024];
            int i = 0, Fcount = 0;
            byte[] sendingbuffer;
            byte[] readingbuffer;
            sendingbuffer = Encoding.UTF8.GetBytes(commandline);
            await store(sendingbuffer);

            System.Threading.Thread.Sleep(1500);
            this._dataReader.InputStreamOptions = InputStreamOptions.Partial;

            //Receive response message from peripheral device
            // Only one read is made, so a listing that arrives in more than one chunk after the
            // wait is cut short.
            await this._dataReader.LoadAsync(1024);
            readingbuffer = new byte[this._dataReader.UnconsumedBufferLength];
            this._dataReader.ReadBytes(readingbuffer);

            //Manage the return data
            for (int consumebuffer = 0; consumebuffer < readingbuffer.Length; consumebuffer++)
            {
                // Each byte is appended before it is tested, so the carriage return itself is
                // counted in i.
                DATA[i] = readingbuffer[consumebuffer];
                i++;
                // A name is taken only when the bytes before the carriage return (13) are 66, 65,
                // 83, so each accepted line ends in those three bytes; any other line is dropped.
                if ((consumebuffer >= 3) && (readingbuffer[consumebuffer] == 13) && (readingbuffer[consumebuffer - 1] == 83) && (readingbuffer[consumebuffer - 2] == 65) && (readingbuffer[consumebuffer - 3] == 66))
                {
                    // i - 1 leaves out the carriage return. Trim removes whitespace, such as a
                    // line feed left at the start by the previous line. For example, five bytes
                    // ending 66, 65, 83 followed by 13 give i = 6 and a five-byte name.
                    filelist[Fcount] = Encoding.UTF8.GetString(DATA, 0, i - 1).Trim();
                    i = 0;
                    Fcount++;
                    // Clears DATA up to the current input index; every byte of the finished line
                    // lies below that index, since i never runs ahead of consumebuffer.
                    for (int j = 0; j <= consumebuffer; j++)
                    {
                        DATA[j] = 0x00;
                    }
                }

                else if (readingbuffer[consumebuffer] == 13)
                {
                    // A line that does not end in the three accepted bytes is discarded by
                    // resetting i, and nothing is added to the list.
                    for (int j = 0; j <= consumebuffer; j++)
                    {
                        DATA[j] = 0x00;
                    }
                    i = 0;

                }
                else if ((readingbuffer[consumebuffer] == 26))
                {
                    // Byte 26 ends the parse early; bytes after it are ignored.
                    break;
                }
            }
            // If no line matched, Fcount is 0 and an empty array is returned.
            string[] extractfilelist = new string[Fcount];
            for (int k = 0; k <= Fcount - 1; k++)
            {
                extractfilelist[k] = filelist[k];
            }

            return extractfilelist;
        }

        public async Task<Byte> PrinterStatus()
        {
            byte[] statusCommand;
            byte[] readingbuffer;
            byte status;
            // A fixed three-byte status query that is stored like any other command.
            statusCommand = new byte[] { 0X1B, 0X21, 0X3F };
            await store(statusCommand);
            // A shorter 500 ms wait than the other reads, since a single status byte is expected.
            System.Threading.Thread.Sleep(500);

            this._dataReader.InputStreamOptions = InputStreamOptions.Partial;


            await this._dataReader.LoadAsync(1024);

            readingbuffer = new byte[this._dataReader.UnconsumedBufferLength];
            this._dataReader.ReadBytes(readingbuffer);
            // Only the first received byte is returned; any further bytes in the reply are
            // dropped.
            status = readingbuffer[0];
            return status;
        }

    }
}
