/*
 * Drives a printer over a single TCP connection held in static fields, so every instance shares
 * it. openport connects, and every other method writes to that socket, so openport must run first
 * and closeport last. The command methods build ASCII text lines, such as setup, clearbuffer,
 * barcode, printerfont and printlabel, and send them in call order. The raw senders pass caller
 * text or bytes through as they are. The query methods send a short request, sleep, then read
 * whatever the printer sends back and return it as a string or status code.
 */
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.IO;
using System.Net;

namespace bribeno
{
    public class wifi
    {
        /// <summary>
        /// Null until the first openport. Every other method dereferences it, so calling any of
        /// them before openport throws NullReferenceException.
        /// </summary>
        private static Socket tempSocket = null;
        /// <summary>
        /// Endpoint of the last openport. The printerstatus overloads also pass it by ref to
        /// ReceiveFrom, which may overwrite it with the endpoint the data came from.
        /// </summary>
        private static EndPoint ipe = null;
        /// <summary>
        /// Used only to end the serial query line in printerserial. The other methods either write
        /// "\r\n" into their strings or send CRLF_byte.
        /// </summary>
        private static string CRLF = "\r\n";
        /// <summary>
        /// The two bytes of "\r\n", sent as a separate write after a command to end its line.
        /// </summary>
        private static byte[] CRLF_byte = new byte[] { 13, 10 };
        
        public wifi ()
        {
        }
		/// <summary>
		/// Connects to ipaddress:port, replacing any earlier connection, and returns once the
		/// socket is connected. Connection failures surface as exceptions rather than a return
		/// value.
		/// </summary>
		public void openport(string ipaddress, int port)
        {
			// IPAddress.Parse accepts only a literal IPv4 or IPv6 address and throws
			// FormatException otherwise. Host names are not resolved here.
			ipe = new IPEndPoint(IPAddress.Parse(ipaddress), port);
			// These fields are static, so every wifi instance shares one connection. Opening a
			// port through any instance closes and replaces the socket that all the others use.
			if (tempSocket != null)
				tempSocket.Close();
			// Uses the endpoint's own address family, so the same code serves IPv4 and IPv6
			// addresses.
			tempSocket = new Socket(ipe.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			// Connect blocks until the connection is made or throws SocketException. The timeouts
			// below are set afterwards, so they do not bound this call.
			tempSocket.Connect(ipe);
			// From here on, a Send that cannot finish in 2000 ms, or a Receive that gets nothing
			// in 5000 ms, throws SocketException. The read loops of the query methods rely on that
			// receive limit.
			tempSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 2000);
			tempSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 5000);
			if (tempSocket.Connected) {
			return;
			}
        }
        /// <summary>
        /// Same as openport(ipaddress, port), except that it sleeps delay milliseconds after
        /// connecting before returning, so the caller's next command is not sent at once.
        /// </summary>
        public void openport(string ipaddress, int port, int delay)
        {
			ipe = new IPEndPoint(IPAddress.Parse(ipaddress), port);
			if (tempSocket != null)
				tempSocket.Close();
			tempSocket = new Socket(ipe.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			tempSocket.Connect(ipe);
			tempSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 2000);
			tempSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 5000);

			//also	sleep	for	a	while due to printer status may be unstable	immediately after openport();
			Thread.Sleep(delay);

			if (tempSocket.Connected) {
			return;
			}
        }
        /// <summary>
        /// Closes the shared socket but leaves it in the field. Any later send on it throws
        /// ObjectDisposedException until openport creates a new one.
        /// </summary>
        public void closeport()
        {
            tempSocket.Close();
        }
        /// <summary>
        /// The sleep comes before Close, so the connection stays open for delay milliseconds after
        /// the caller's last send.
        /// </summary>
        public void closeport(int delay)
        {
            Thread.Sleep(delay);
            tempSocket.Close();
        }

        /// <summary>
        /// Sends command as one line. ASCII encoding turns every character above 127 into '?'. For
        /// example, sendcommand("CLS") puts the bytes C, L, S, 13, 10 on the wire.
        /// </summary>
        public void sendcommand(string command)
        {
            byte[] file = Encoding.ASCII.GetBytes(command);
            tempSocket.Send(file, file.Length, SocketFlags.None);
            // The terminator goes in a second Send. On a TCP stream the printer still receives one
            // continuous byte sequence.
            tempSocket.Send(CRLF_byte, CRLF_byte.Length, SocketFlags.None);
        }
        /// <summary>
        /// Sends the text with no line ending. The caller can build one line from several pieces
        /// and end it with sendcommand or its own "\r\n".
        /// </summary>
        public void sendcommandNOCRLF(string command)
        {
            byte[] file = Encoding.ASCII.GetBytes(command);
            tempSocket.Send(file, file.Length, SocketFlags.None);
        }
        /// <summary>
        /// Sends the bytes exactly as given, with no encoding step, then the line ending. A null
        /// array throws when its Length is read.
        /// </summary>
        public void sendcommand(byte[] command)
        {
            tempSocket.Send(command, command.Length, SocketFlags.None);
            tempSocket.Send(CRLF_byte, CRLF_byte.Length, SocketFlags.None);
        }
        /// <summary>
        /// Raw pass-through of the given bytes, with nothing appended.
        /// </summary>
        public void sendcommandNOCRLF(byte[] command)
        {
            tempSocket.Send(command, command.Length, SocketFlags.None);
        }

        /// <summary>
        /// Sends up to four configuration lines. For example, setup(100, 50, 4, 8, 0, 3, 0) sends
        /// "SIZE 100 mm,50 mm", "SPEED 4", "DENSITY 8" and "GAP 3 mm, 0 mm", each ended with
        /// "\r\n". No value is range-checked; each is written out as its decimal text.
        /// </summary>
        public void setup(int width, int height, int speed, int density, int sensor, int vertical, int offset)
        {
            string size = "SIZE " + width + " mm," + height + " mm\r\n";
            string speed_var = "SPEED " + speed + "\r\n";
            string density_var = "DENSITY " + density + "\r\n";
            string sensortype_var = string.Empty;
            // sensor 0 selects a GAP line and 1 a BLINE line. Any other value leaves the string
            // empty, so the fourth Send writes zero bytes and no sensor line reaches the printer.
            if (sensor == 0)
                sensortype_var = "GAP " + vertical + " mm, " + offset + " mm\r\n";
            else if (sensor == 1)
                sensortype_var = "BLINE " + vertical + " mm, " + offset + " mm\r\n";

            byte[] size_byte = Encoding.ASCII.GetBytes(size);
            byte[] speed_byte = Encoding.ASCII.GetBytes(speed_var);
            byte[] density_byte = Encoding.ASCII.GetBytes(density_var);
            byte[] sensortype_byte = Encoding.ASCII.GetBytes(sensortype_var);
            // The lines go out in a fixed order: size, speed, density, then sensor.
            tempSocket.Send(size_byte, size_byte.Length, SocketFlags.None);
            tempSocket.Send(speed_byte, speed_byte.Length, SocketFlags.None);
            tempSocket.Send(density_byte, density_byte.Length, SocketFlags.None);
            tempSocket.Send(sensortype_byte, sensortype_byte.Length, SocketFlags.None);
        }

        public void clearbuffer()
        {
            // A complete command line with its own "\r\n", so no CRLF_byte write follows.
            string clear = "CLS\r\n";

            byte[] clear_byte = Encoding.ASCII.GetBytes(clear);
            tempSocket.Send(clear_byte, clear_byte.Length, SocketFlags.None);
        }
		
        /// <summary>
        /// Builds one BARCODE line with type and code in double quotes. For example, barcode(10,
        /// 20, "128", 50, 1, 0, 2, 2, "ABC") sends BARCODE 10,20,"128",50,1,0,2,2,"ABC" followed by
        /// "\r\n". The quoted text is inserted as is, with no escaping.
        /// </summary>
        public void barcode(int x, int y, string type, int height, int readable, int rotation, int narrow, int wide, string code)
        {
			string barcode = "BARCODE " + x + "," + y + ",\"" + type + "\"," + height + "," + readable + "," + rotation + "," + narrow + "," + wide + ",\"" + code + "\"\r\n";
            byte[] barcode_byte = Encoding.ASCII.GetBytes(barcode);
            tempSocket.Send(barcode_byte, barcode_byte.Length, SocketFlags.None);
        }
		
		/// <summary>
		/// Builds one TEXT line in the same way. For example, printerfont(10, 10, "3", 0, 1, 1,
		/// "Hi") sends TEXT 10,10,"3",0,1,1,"Hi" followed by "\r\n". Non-ASCII characters in text
		/// become '?'.
		/// </summary>
		public void printerfont(int x, int y, string fonttype, int rotation, int xmul, int ymul,string text)
        {
			string printerfont = "TEXT " + x + "," + y + ",\"" + fonttype + "\"," + rotation + "," + xmul + "," + ymul + ",\"" + text + "\"\r\n";
            byte[] printerfont_byte = Encoding.ASCII.GetBytes(printerfont);
            tempSocket.Send(printerfont_byte, printerfont_byte.Length, SocketFlags.None);
        }
        /// <summary>
        /// For example, printlabel(2, 1) sends "PRINT 2, 1\r\n". Both numbers are passed through
        /// unchecked.
        /// </summary>
        public void printlabel(int quantity, int copy)
        {
            string print = "PRINT " + quantity + ", " + copy + "\r\n";

            byte[] print_byte = Encoding.ASCII.GetBytes(print);
            tempSocket.Send(print_byte, print_byte.Length, SocketFlags.None);
        }
        /// <summary>
        /// Sends the single fixed line "FORMFEED".
        /// </summary>
        public void formfeed()
        {
            string cmd = "FORMFEED\r\n";
            byte[] cmdx = Encoding.ASCII.GetBytes(cmd);
            tempSocket.Send(cmdx, cmdx.Length, SocketFlags.None);
        }
        /// <summary>
        /// Sends the single fixed line "SET TEAR OFF".
        /// </summary>
        public void nobackfeed()
        {
            string cmd = "SET TEAR OFF\r\n";
            byte[] cmdx = Encoding.ASCII.GetBytes(cmd);
            tempSocket.Send(cmdx, cmdx.Length, SocketFlags.None);
        }
        /// <summary>
        /// Reads the whole file into memory and sends a DOWNLOAD header giving its byte count, then
        /// the raw bytes, then "\r\n". For example, a 1234-byte file named "LOGO.PCX" goes out as
        /// DOWNLOAD F,"LOGO.PCX",1234, then the 1234 bytes. A missing file throws from
        /// File.ReadAllBytes before anything is sent.
        /// </summary>
        private void downloadpcx(string filename, string imagename)
        {
            byte[] file = File.ReadAllBytes(filename);
            long filesize = file.Length;
            // The header ends with a comma and no line ending, because the byte count tells the
            // receiver how many raw bytes follow directly after it.
            string download = "DOWNLOAD F,\"" + imagename + "\"," + filesize + ",";
            byte[] download_byte = Encoding.ASCII.GetBytes(download);
            tempSocket.Send(download_byte, download_byte.Length, SocketFlags.None);
            tempSocket.Send(file, file.Length, SocketFlags.None);
            tempSocket.Send(CRLF_byte, CRLF_byte.Length, SocketFlags.None);
        }
        /// <summary>
        /// Puts exactly the same bytes on the wire as downloadpcx. The file's format is not
        /// inspected, so the method name alone tells the two apart.
        /// </summary>
        private void downloadbmp(string filename, string imagename)
        {
            byte[] file = File.ReadAllBytes(filename);
            long filesize = file.Length;
            string download = "DOWNLOAD F,\"" + imagename + "\"," + filesize + ",";
            byte[] download_byte = Encoding.ASCII.GetBytes(download);
            tempSocket.Send(download_byte, download_byte.Length, SocketFlags.None);
            tempSocket.Send(file, file.Length, SocketFlags.None);
            tempSocket.Send(CRLF_byte, CRLF_byte.Length, SocketFlags.None);
        }
        public void about()
        {
        }
        /// <summary>
        /// Sends a fixed three-byte sequence with no line ending and returns at once, without
        /// reading any reply.
        /// </summary>
        public void printerrestart()
        {
            byte[] cmdx = new byte[] { 0x1B, 0x21, 0x52 };
            tempSocket.Send(cmdx, cmdx.Length, SocketFlags.None);
        }

        /// <summary>
        /// Sends a fixed three-byte query, waits 200 ms and maps the first byte of the reply to a
        /// short string. It returns "socket error" when the socket does not report itself
        /// connected.
        /// </summary>
        public string printerstatus()
        {
            // A new array starts as all zeros. If no byte is stored into it, buf[0] is still 0
            // when it is mapped below.
            byte[] buf = new byte[256];
            byte[] cmdx = new byte[] { 0x1B, 0x21, 0x3F };


            string status = string.Empty;

            // Socket.Connected reflects the state at the last send or receive. It does not probe
            // the connection, so a dropped link can still pass this test.
            if (tempSocket.Connected)
            {
                tempSocket.Send(cmdx, cmdx.Length, SocketFlags.None);
                Thread.Sleep(200);

                // Each pass writes the new data from index 0 of buf, so only the first byte of the
                // latest chunk is mapped. Poll's timeout is in microseconds: 5000 means the loop
                // continues only if more data is readable within 5 ms. There is no try here, so a
                // SocketException from the 5000 ms receive timeout reaches the caller.
                while (tempSocket.ReceiveFrom(buf, ref ipe) > 0)
                {
                    if (tempSocket.Poll(5000, SelectMode.SelectRead) == false)
                    {
                        break;
                    }
                }
            }
            else
                return "socket error";


            // Each listed byte becomes its hex value as text without leading zeros. For example,
            // 0x0A gives "A", 0x10 gives "10" and 0x80 gives "80". Any byte not listed, such as
            // 0x06, 0x0F or 0x40, returns "unknown".
            if (buf[0] == 0x00)
                status = "0";
            else if (buf[0] == 0x01)
                status = "1";
            else if (buf[0] == 0x02)
                status = "2";
            else if (buf[0] == 0x03)
                status = "3";
            else if (buf[0] == 0x04)
                status = "4";
            else if (buf[0] == 0x05)
                status = "5";
            else if (buf[0] == 0x08)
                status = "8";
            else if (buf[0] == 0x09)
                status = "9";
            else if (buf[0] == 0x0A)
                status = "A";
            else if (buf[0] == 0x0B)
                status = "B";
            else if (buf[0] == 0x0C)
                status = "C";
            else if (buf[0] == 0x0D)
                status = "D";
            else if (buf[0] == 0x0E)
                status = "E";
            else if (buf[0] == 0x10)
                status = "10";
            else if (buf[0] == 0x20)
                status = "20";
            else if (buf[0] == 0x80)
                status = "80";
            else
                return "unknown";

            return status;
        }

        /// <summary>
        /// Same as printerstatus(), but it waits delay milliseconds instead of 200 ms before
        /// reading.
        /// </summary>
        public string printerstatus(int delay)
        {
            byte[] ackMsg = new byte[256];
            byte[] cmdx = new byte[] { 0x1B, 0x21, 0x3F };

            string status = string.Empty;

            if (tempSocket.Connected)
            {
                tempSocket.Send(cmdx, cmdx.Length, SocketFlags.None);
                Thread.Sleep(delay);

                while (tempSocket.ReceiveFrom(ackMsg, ref ipe) > 0)
                {
                    if (tempSocket.Poll(5000, SelectMode.SelectRead) == false)
                    {
                        break;
                    }
                }
            }
            else
                return "socket error";


            // Same mapping as printerstatus(). For example, 0x03 gives "3" and 0x20 gives "20".
            // Any unlisted byte returns "unknown".
            if (ackMsg[0] == 0x00)
                status = "0";
            else if (ackMsg[0] == 0x01)
                status = "1";
            else if (ackMsg[0] == 0x02)
                status = "2";
            else if (ackMsg[0] == 0x03)
                status = "3";
            else if (ackMsg[0] == 0x04)
                status = "4";
            else if (ackMsg[0] == 0x05)
                status = "5";
            else if (ackMsg[0] == 0x08)
                status = "8";
            else if (ackMsg[0] == 0x09)
                status = "9";
            else if (ackMsg[0] == 0x0A)
                status = "A";
            else if (ackMsg[0] == 0x0B)
                status = "B";
            else if (ackMsg[0] == 0x0C)
                status = "C";
            else if (ackMsg[0] == 0x0D)
                status = "D";
            else if (ackMsg[0] == 0x0E)
                status = "E";
            else if (ackMsg[0] == 0x10)
                status = "10";
            else if (ackMsg[0] == 0x20)
                status = "20";
            else if (ackMsg[0] == 0x80)
                status = "80";
            else
                return "unknown";

            return status;
        }

        /// <summary>
        /// Sends a fixed three-byte query, waits one second and returns four characters cut from
        /// the reply. It returns "-1" if the socket is not connected or anything in the read fails.
        /// </summary>
        public string printerfullstatus()
        {
            byte[] buf = new byte[256];
            int msgLen = 0;
            string msgString = string.Empty;
            byte[] cmdx = new byte[] { 0x1B, 0x21, 0x53 };
            if (tempSocket.Connected)
            {
                tempSocket.Send(cmdx, cmdx.Length, SocketFlags.None);
                Thread.Sleep(1000);
                try
                {
                    while (true)
                    {
                        // Each Receive blocks until data arrives or the 5000 ms receive timeout
                        // set in openport runs out. It returns 0 once the printer has closed the
                        // connection, which ends the loop with what has been read.
                        msgLen = tempSocket.Receive(buf, buf.Length, SocketFlags.None);
                        if (msgLen == 0)
                            break;
                        if (msgLen > 0)
                        {
                            msgString += Encoding.ASCII.GetString(buf, 0, msgLen);
                            // Substring(1, 4) keeps the characters at positions 1 to 4. For
                            // example, a reply of "@0000\r" yields "0000". A chunk that leaves
                            // fewer than five characters throws ArgumentOutOfRangeException, which
                            // the catch turns into "-1". A further chunk is appended to the four
                            // kept characters and cut again.
                            msgString = msgString.Substring(1, 4);

                            if (tempSocket.Poll(5000, SelectMode.SelectRead) == false)
                            {
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    // Catches every exception, including receive timeouts, closed sockets and the
                    // Substring failure. All of them give the same "-1", so the caller cannot tell
                    // them apart.
                    return "-1";
                }
                return msgString;
            }
            else
                return "-1";
        }

        /// <summary>
        /// Same as printerfullstatus(), but it waits delay milliseconds after sending instead of
        /// one second.
        /// </summary>
        public string printerfullstatus(int delay)
        {
            byte[] buf = new byte[256];
            int msgLen = 0;
            string msgString = string.Empty;
            byte[] cmdx = new byte[] { 0x1B, 0x21, 0x53 };
            if (tempSocket.Connected)
            {
                tempSocket.Send(cmdx, cmdx.Length, SocketFlags.None);
                Thread.Sleep(delay);
                try
                {
                    while (true)
                    {
                        msgLen = tempSocket.Receive(buf, buf.Length, SocketFlags.None);
                        if (msgLen == 0)
                            break;
                        if (msgLen > 0)
                        {
                            msgString += Encoding.ASCII.GetString(buf, 0, msgLen);
                            msgString = msgString.Substring(1, 4);

                            if (tempSocket.Poll(5000, SelectMode.SelectRead) == false)
                            {
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    return "-1";
                }
                return msgString;
            }
            else
                return "-1";
        }

        /// <summary>
        /// Sends "~!I" with no line ending, waits one second, and returns every received chunk
        /// joined unchanged. It returns "-1" on any failure or when not connected.
        /// </summary>
        public string printercodepage()
        {
            byte[] buf = new byte[256];
            int msgLen = 0;
            string msgString = string.Empty;
            string cmd = "~!I";
            byte[] cmdx = Encoding.ASCII.GetBytes(cmd);
            if (tempSocket.Connected)
            {
                tempSocket.Send(cmdx, cmdx.Length, SocketFlags.None);
                Thread.Sleep(1000);
                try
                {
                    while (true)
                    {
                        msgLen = tempSocket.Receive(buf, buf.Length, SocketFlags.None);
                        if (msgLen == 0)
                            break;
                        if (msgLen > 0)
                        {
                            // Text from all chunks is kept in arrival order. Reading stops when
                            // the peer closes the connection or when nothing more arrives within 5
                            // ms of a chunk.
                            msgString += Encoding.ASCII.GetString(buf, 0, msgLen);
                            if (tempSocket.Poll(5000, SelectMode.SelectRead) == false)
                            {
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    // A receive timeout lands here too, so a printer that sends nothing within
                    // 5000 ms produces "-1" rather than an empty string.
                    return "-1";
                }
                return msgString;
            }
            else
                return "-1";
        }
        /// <summary>
        /// Same exchange as printercodepage(), but with a caller-chosen wait of delay milliseconds
        /// before the first read.
        /// </summary>
        public string printercodepage(int delay)
        {
            byte[] buf = new byte[256];
            int msgLen = 0;
            string msgString = string.Empty;
            string cmd = "~!I";
            byte[] cmdx = Encoding.ASCII.GetBytes(cmd);
            if (tempSocket.Connected)
            {
                tempSocket.Send(cmdx, cmdx.Length, SocketFlags.None);
                Thread.Sleep(delay);
                try
                {
                    while (true)
                    {
                        msgLen = tempSocket.Receive(buf, buf.Length, SocketFlags.None);
                        if (msgLen == 0)
                            break;
                        if (msgLen > 0)
                        {
                            msgString += Encoding.ASCII.GetString(buf, 0, msgLen);
                            if (tempSocket.Poll(5000, SelectMode.SelectRead) == false)
                            {
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    return "-1";
                }
                return msgString;
            }
            else
                return "-1";
        }

        /// <summary>
        /// Sends "~!@" with no line ending and collects the whole reply unchanged, using the same
        /// one-second wait and read loop as printercodepage(). It returns "-1" on failure or when
        /// not connected.
        /// </summary>
        public string printermileage()
        {
            byte[] buf = new byte[256];
            int msgLen = 0;
            string msgString = string.Empty;
            string cmd = "~!@";
            byte[] cmdx = Encoding.ASCII.GetBytes(cmd);
            if (tempSocket.Connected)
            {
                tempSocket.Send(cmdx, cmdx.Length, SocketFlags.None);
                Thread.Sleep(1000);
                try
                {
                    while (true)
                    {
                        msgLen = tempSocket.Receive(buf, buf.Length, SocketFlags.None);
                        if (msgLen == 0)
                            break;
                        if (msgLen > 0)
                        {
                            msgString += Encoding.ASCII.GetString(buf, 0, msgLen);
                            if (tempSocket.Poll(5000, SelectMode.SelectRead) == false)
                            {
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    return "-1";
                }
                return msgString;
            }
            else
                return "-1";
        }
        /// <summary>
        /// Same as printermileage(), but it waits delay milliseconds before reading.
        /// </summary>
        public string printermileage(int delay)
        {
            byte[] buf = new byte[256];
            int msgLen = 0;
            string msgString = string.Empty;
            string cmd = "~!@";
            byte[] cmdx = Encoding.ASCII.GetBytes(cmd);
            if (tempSocket.Connected)
            {
                tempSocket.Send(cmdx, cmdx.Length, SocketFlags.None);
                Thread.Sleep(delay);
                try
                {
                    while (true)
                    {
                        msgLen = tempSocket.Receive(buf, buf.Length, SocketFlags.None);
                        if (msgLen == 0)
                            break;
                        if (msgLen > 0)
                        {
                            msgString += Encoding.ASCII.GetString(buf, 0, msgLen);
                            if (tempSocket.Poll(5000, SelectMode.SelectRead) == false)
                            {
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    return "-1";
                }
                return msgString;
            }
            else
                return "-1";
        }

        /// <summary>
        /// Sends "~!T" with no line ending and returns the full reply text. It returns "-1" on any
        /// exception or when not connected.
        /// </summary>
        public string printername()
        {
            byte[] buf = new byte[256];
            int msgLen = 0;
            string msgString = string.Empty;
            string cmd = "~!T";
            byte[] cmdx = Encoding.ASCII.GetBytes(cmd);
            if (tempSocket.Connected)
            {
                tempSocket.Send(cmdx, cmdx.Length, SocketFlags.None);
                Thread.Sleep(1000);
                try
                {
                    while (true)
                    {
                        msgLen = tempSocket.Receive(buf, buf.Length, SocketFlags.None);
                        if (msgLen == 0)
                            break;
                        if (msgLen > 0)
                        {
                            msgString += Encoding.ASCII.GetString(buf, 0, msgLen);
                            if (tempSocket.Poll(5000, SelectMode.SelectRead) == false)
                            {
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    return "-1";
                }
                return msgString;
            }
            else
                return "-1";
        }
        /// <summary>
        /// Same as printername(), but it waits delay milliseconds before reading.
        /// </summary>
        public string printername(int delay)
        {
            byte[] buf = new byte[256];
            int msgLen = 0;
            string msgString = string.Empty;
            string cmd = "~!T";
            byte[] cmdx = Encoding.ASCII.GetBytes(cmd);
            if (tempSocket.Connected)
            {
                tempSocket.Send(cmdx, cmdx.Length, SocketFlags.None);
                Thread.Sleep(delay);
                try
                {
                    while (true)
                    {
                        msgLen = tempSocket.Receive(buf, buf.Length, SocketFlags.None);
                        if (msgLen == 0)
                            break;
                        if (msgLen > 0)
                        {
                            msgString += Encoding.ASCII.GetString(buf, 0, msgLen);
                            if (tempSocket.Poll(5000, SelectMode.SelectRead) == false)
                            {
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    return "-1";
                }
                return msgString;
            }
            else
                return "-1";
        }

        /// <summary>
        /// Sends "~!F" with no line ending and returns every received chunk concatenated. A reply
        /// larger than 256 bytes arrives over several passes of the loop and is joined in order.
        /// </summary>
        public string printerfile()
        {
            byte[] buf = new byte[256];
            int msgLen = 0;
            string msgString = string.Empty;
            string cmd = "~!F";
            byte[] cmdx = Encoding.ASCII.GetBytes(cmd);
            if (tempSocket.Connected)
            {
                tempSocket.Send(cmdx, cmdx.Length, SocketFlags.None);
                Thread.Sleep(1000);
                try
                {
                    while (true)
                    {
                        msgLen = tempSocket.Receive(buf, buf.Length, SocketFlags.None);
                        if (msgLen == 0)
                            break;
                        if (msgLen > 0)
                        {
                            msgString += Encoding.ASCII.GetString(buf, 0, msgLen);
                            if (tempSocket.Poll(5000, SelectMode.SelectRead) == false)
                            {
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    return "-1";
                }
                return msgString;
            }
            else
                return "-1";
        }
        /// <summary>
        /// Same as printerfile(), but it waits delay milliseconds before reading.
        /// </summary>
        public string printerfile(int delay)
        {
            byte[] buf = new byte[256];
            int msgLen = 0;
            string msgString = string.Empty;
            string cmd = "~!F";
            byte[] cmdx = Encoding.ASCII.GetBytes(cmd);
            if (tempSocket.Connected)
            {
                tempSocket.Send(cmdx, cmdx.Length, SocketFlags.None);
                Thread.Sleep(delay);
                try
                {
                    while (true)
                    {
                        msgLen = tempSocket.Receive(buf, buf.Length, SocketFlags.None);
                        if (msgLen == 0)
                            break;
                        if (msgLen > 0)
                        {
                            msgString += Encoding.ASCII.GetString(buf, 0, msgLen);
                            if (tempSocket.Poll(5000, SelectMode.SelectRead) == false)
                            {
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    return "-1";
                }
                return msgString;
            }
            else
                return "-1";
        }
        /// <summary>
        /// Same request-and-collect pattern as printercodepage(), but with its own query string. It
        /// returns the raw reply text, or "-1" on failure or when not connected.
        /// </summary>
        public string printermemory()
        {
            byte[] buf = new byte[256];
            int msgLen = 0;
            string msgString = string.Empty;
            // "~!A" asks for the free memory.
            string cmd = "~!A";
            byte[] cmdx = Encoding.ASCII.GetBytes(cmd);
            if (tempSocket.Connected)
            {
                tempSocket.Send(cmdx, cmdx.Length, SocketFlags.None);
                Thread.Sleep(1000);
                try
                {
                    while (true)
                    {
                        msgLen = tempSocket.Receive(buf, buf.Length, SocketFlags.None);
                        if (msgLen == 0)
                            break;
                        if (msgLen > 0)
                        {
                            msgString += Encoding.ASCII.GetString(buf, 0, msgLen);
                            if (tempSocket.Poll(5000, SelectMode.SelectRead) == false)
                            {
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    return "-1";
                }
                return msgString;
            }
            else
                return "-1";
        }
        /// <summary>
        /// Same as printermemory(), but it waits delay milliseconds before reading.
        /// </summary>
        public string printermemory(int delay)
        {
            byte[] buf = new byte[256];
            int msgLen = 0;
            string msgString = string.Empty;
            string cmd = "~!A";
            byte[] cmdx = Encoding.ASCII.GetBytes(cmd);
            if (tempSocket.Connected)
            {
                tempSocket.Send(cmdx, cmdx.Length, SocketFlags.None);
                Thread.Sleep(delay);
                try
                {
                    while (true)
                    {
                        msgLen = tempSocket.Receive(buf, buf.Length, SocketFlags.None);
                        if (msgLen == 0)
                            break;
                        if (msgLen > 0)
                        {
                            msgString += Encoding.ASCII.GetString(buf, 0, msgLen);
                            if (tempSocket.Poll(5000, SelectMode.SelectRead) == false)
                            {
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    return "-1";
                }
                return msgString;
            }
            else
                return "-1";
        }

        /// <summary>
        /// Unlike the "~!" queries, this request is a full text line ended with CRLF. The reply is
        /// collected with the same loop and returned unchanged, or "-1" on failure or when not
        /// connected.
        /// </summary>
        public string printerserial()
        {
            byte[] buf = new byte[256];
            int msgLen = 0;
            string msgString = string.Empty;
            string cmd = "OUT _SERIAL$" + CRLF;
            byte[] cmdx = Encoding.ASCII.GetBytes(cmd);
            if (tempSocket.Connected)
            {
                tempSocket.Send(cmdx, cmdx.Length, SocketFlags.None);
                Thread.Sleep(1000);
                try
                {
                    while (true)
                    {
                        msgLen = tempSocket.Receive(buf, buf.Length, SocketFlags.None);
                        if (msgLen == 0)
                            break;
                        if (msgLen > 0)
                        {
                            msgString += Encoding.ASCII.GetString(buf, 0, msgLen);
                            if (tempSocket.Poll(5000, SelectMode.SelectRead) == false)
                            {
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    return "-1";
                }
                return msgString;
            }
            else
                return "-1";
        }
        /// <summary>
        /// Same as printerserial(), but it waits delay milliseconds before reading.
        /// </summary>
        public string printerserial(int delay)
        {
            byte[] buf = new byte[256];
            int msgLen = 0;
            string msgString = string.Empty;
            string cmd = "OUT _SERIAL$" + CRLF;
            byte[] cmdx = Encoding.ASCII.GetBytes(cmd);
            if (tempSocket.Connected)
            {
                tempSocket.Send(cmdx, cmdx.Length, SocketFlags.None);
                Thread.Sleep(delay);
                try
                {
                    while (true)
                    {
                        msgLen = tempSocket.Receive(buf, buf.Length, SocketFlags.None);
                        if (msgLen == 0)
                            break;
                        if (msgLen > 0)
                        {
                            msgString += Encoding.ASCII.GetString(buf, 0, msgLen);
                            if (tempSocket.Poll(5000, SelectMode.SelectRead) == false)
                            {
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    return "-1";
                }
                return msgString;
            }
            else
                return "-1";
        }
    }
}
