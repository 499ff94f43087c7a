/*
 * Sends newline-terminated text commands and raw bytes to a label printer through one serial port,
 * and reads back short status replies. All command and status methods write to the shared
 * StreamOut field, so a successful openport call must come first. Command methods build a string
 * such as "SIZE 100 mm, 50 mm", encode it, write it, and let write failures reach the caller. File
 * methods load a whole local file into memory and send it, with or without a DOWNLOAD header.
 * Status methods write a three-byte query, sleep for a fixed or caller-given time, then take
 * whatever bytes have arrived in one read.
 */
using System;
using System.IO;
using System.IO.Ports;

namespace WinCESDK
{
    /// <summary>
    /// Keeps a single serial connection in StreamOut, created unconfigured at construction and
    /// replaced by each openport call. Command and status calls made while the port is not open
    /// throw from SerialPort instead of writing.
    /// </summary>
    public class Bluetooth
    {
        // default variable
        public System.IO.Ports.SerialPort   StreamOut = new System.IO.Ports.SerialPort();
        /// <summary>
        /// Byte count of the last command written by clearbuffer, setup, printlabel or barcode. The
        /// other methods use a local variable of the same name, so they leave this field unchanged.
        /// </summary>
        public int                          bufferlength = 0;
        /// <summary>
        /// Cached open state, refreshed only when BTIsConnected runs, so reading the field directly
        /// can be stale after openport or closeport.
        /// </summary>
        public bool                         IsConnected = false;
        // constructor
        public Bluetooth()
        {

        }

        //=========================================== Communication Section ====================================
        // open communication port
        public int openport(string comport, int rate)
        {
            // Each call closes a port left open by an earlier call and replaces StreamOut with a
            // new port object.
            if (this.StreamOut.IsOpen) this.StreamOut.Close();
            // Fixed frame of 8 data bits, no parity and one stop bit. rate is the baud rate, for
            // example 9600 or 115200.
            this.StreamOut = new System.IO.Ports.SerialPort(comport, rate, parity: Parity.None, 8, StopBits.One);
            try
            {
                // Open throws when the port name does not exist or is already in use. The catch
                // turns that into a 0 return and leaves StreamOut holding the new, unopened
                // object.
                this.StreamOut.Open();
                // Timeouts are in milliseconds: a blocking read gives up after 10 s and a write
                // after 20 s, raising TimeoutException to the caller.
                this.StreamOut.ReadTimeout = 10000;
                this.StreamOut.WriteTimeout = 20000;
            }
            catch (Exception E)
            {
                // 0 means the port did not open. Callers must test for it, because no exception
                // escapes from here.
                return 0;
            }
            // 1 means the port is open and commands can be written.
            return 1;
        }

        //overload - openport(string comport, int rate)
        public int openport(string comport)
        {
            if (this.StreamOut.IsOpen) this.StreamOut.Close();
            // Same steps as openport(comport, rate), with the baud rate fixed at 9600.
            this.StreamOut = new System.IO.Ports.SerialPort(comport, 9600, parity: Parity.None, 8, StopBits.One);
            try
            {
                this.StreamOut.Open();
                this.StreamOut.ReadTimeout = 10000;
                this.StreamOut.WriteTimeout = 20000;
            }
            catch (Exception E)
            {
                return 0;
            }
            return 1;
        }

        // open communication port, then wait for the given delay
        public int openport_delay(string comport, int delay)
        {
            if (this.StreamOut.IsOpen) this.StreamOut.Close();
            // The second argument is a wait, not a baud rate; the port always runs at 9600 baud
            // here.
            this.StreamOut = new System.IO.Ports.SerialPort(comport, 9600, parity: Parity.None, 8, StopBits.One);
            try
            {
                this.StreamOut.Open();
                this.StreamOut.ReadTimeout = 10000;
                this.StreamOut.WriteTimeout = 20000;
            }
            catch (Exception E)
            {
                return 0;
            }
            // The wait, in milliseconds, happens only after a successful open; a failed open
            // returns 0 at once without sleeping.
            System.Threading.Thread.Sleep(delay);
            return 1;
        }

        // close communication port
        public int closeport()
        {
            // Returns 1 unconditionally, so the result says nothing about how the close went.
            this.StreamOut.Close();
            return 1;
        }

        // overload - closeport(int delay)
        public int closeport(int delay)
        {
            System.Threading.Thread.Sleep(delay);   // delay function is incorporated here to give printer enough time to read the complete set of command 
            this.StreamOut.Close();         //  before the port close. This delay funstion normally useful to give more time to printer when printing label with higher copies  
            return 1;
        }

        // clear current image buffer
        public void clearbuffer()
        {
            // Like every text command in this class it ends in a newline, so commands written back
            // to back stay on separate lines.
            string printer_command = "CLS\n";
            // Encoding.Default follows the platform: the system ANSI code page on .NET Framework,
            // and UTF-8 on .NET Core and later. For this ASCII-only command both give the same
            // bytes.
            byte[] writeBuffer = System.Text.Encoding.Default.GetBytes(printer_command);
            this.bufferlength = writeBuffer.Length;
            try
            {
                // Any write failure, such as a closed port or a write timeout, is rethrown to the
                // caller.
                this.StreamOut.Write(writeBuffer, 0, this.bufferlength);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // Setup page size, speed, darkness and sensor distance
        public void setup(int width, int height, int speed, int density, int sensor, int sensor_distance, int sensor_offset)
        {
            string printer_command = "";
            // Example: width 100 and height 50 give "SIZE 100 mm, 50 mm"; speed 4 gives "SPEED 4"
            // and density 8 gives "DENSITY 8".
            string pagesize = "SIZE " + width + " mm, " + height + " mm";
            string printer_speed = "SPEED " + speed.ToString();
            string printer_density = "DENSITY " + density.ToString();
            string printer_sensor = "";
            // sensor picks the fourth line: 0 builds a GAP line and 1 a BLINE line. Any other
            // value leaves printer_sensor empty, so a bare newline is sent in its place.
            if (sensor == 0)
            {
                // Example: sensor_distance 3 and sensor_offset 0 give "GAP 3 mm, 0 mm".
                printer_sensor = "GAP " + sensor_distance + " mm, " + sensor_offset + " mm";
            }
            else if (sensor == 1)
            {
                printer_sensor = "BLINE " + sensor_distance + " mm, " + sensor_offset + " mm";
            }
            // Four lines go out in one write. With the example values this is "SIZE 100 mm, 50
            // mm\nSPEED 4\nDENSITY 8\nGAP 3 mm, 0 mm\n".
            printer_command = pagesize + "\n" + printer_speed + "\n" + printer_density + "\n" + printer_sensor + "\n";

            byte[] writeBuffer = System.Text.Encoding.Default.GetBytes(printer_command);
            this.bufferlength = writeBuffer.Length;
            try
            {
                this.StreamOut.Write(writeBuffer, 0, this.bufferlength);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // print out label
        public void printlabel(int quantity, int copy)
        {
            // Example: quantity 1 and copy 2 give "PRINT 1, 2" followed by a newline. Note the
            // space after the comma, which the other builders here do not use.
            string printer_command = "PRINT " + quantity + ", " + copy + "\n";
            byte[] writeBuffer = System.Text.Encoding.Default.GetBytes(printer_command);
            this.bufferlength = writeBuffer.Length;
            try
            {
                // Writes through BaseStream rather than SerialPort.Write as the other methods do;
                // the command bytes are the same either way.
                this.StreamOut.BaseStream.Write(writeBuffer, 0, this.bufferlength);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // barcode function
        public void barcode(int x, int y, string type, int height, int human_readable, int rotation, int narrow, int wide, string stringinput)
        {
            string printer_command = "";
            string printer_msg = "BARCODE ";
            string locate_x_y = x + "," + y;
            // type and stringinput are wrapped in double quotes without escaping, so a value that
            // itself contains a double quote closes the field early.
            string barcode_type = "\"" + type + "\"";
            string barcode_height = height.ToString();
            string barcode_human = human_readable.ToString();
            string barcode_rotation = rotation.ToString();
            string barcode_narrow = narrow.ToString();
            string barcode_wide = wide.ToString();
            string barcode_string = "\"" + stringinput + "\"";

            // Fields after the position are joined with " ," (space, then comma). Example:
            // barcode(10, 20, "128", 50, 1, 0, 2, 2, "ABC") gives BARCODE 10,20 ,"128" ,50 ,1 ,0
            // ,2 ,2 ,"ABC" followed by a newline.
            printer_command = printer_msg + locate_x_y + " ," + barcode_type + " ," + barcode_height + " ," + barcode_human + " ," +
                                barcode_rotation + " ," + barcode_narrow + " ," + barcode_wide + " ," + barcode_string + "\n";

            byte[] writeBuffer = System.Text.Encoding.Default.GetBytes(printer_command);
            // Updates the shared bufferlength field, unlike the text methods that follow.
            this.bufferlength = writeBuffer.Length;
            try
            {
                this.StreamOut.Write(writeBuffer, 0, this.bufferlength);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // printerfont function
        public void printerfont(int x, int y, string size, int rotation, int x_multiplication, int y_multiplication, string stringinput)
        {
            string printer_command = "";
            string printer_msg = "TEXT ";
            string locate_x_y = x + "," + y;
            // size is sent as quoted text, so a font name or number passes through unchanged; for
            // example "3" is sent as "3" including the quotes.
            string text_size = "\"" + size + "\"";
            string text_rotation = rotation.ToString();
            string text_xmul = x_multiplication.ToString();
            string text_ymul = y_multiplication.ToString();
            string text_string = "\"" + stringinput + "\"";

            // Same layout as barcode. Example: printerfont(10, 10, "3", 0, 1, 1, "Hi") gives TEXT
            // 10,10 ,"3" ,0 ,1 ,1 ,"Hi" followed by a newline.
            printer_command = printer_msg + locate_x_y + " ," + text_size + " ," + text_rotation + " ," + text_xmul + " ," +
                            text_ymul + " ," + text_string + "\n";

            // Characters the platform default encoding cannot represent are replaced by the
            // encoder's fallback. The GB2312, BIG5 and UTF-8 variants below encode the same text
            // differently.
            byte[] writeBuffer = System.Text.Encoding.Default.GetBytes(printer_command);
            // This local variable shadows the field, so this.bufferlength keeps the value from the
            // last clearbuffer, setup, printlabel or barcode call.
            int bufferlength = writeBuffer.Length;
            try
            {
                this.StreamOut.Write(writeBuffer, 0, bufferlength);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // printerfont GB2312
        public void printerfont_gb2312(int x, int y, string size, int rotation, int x_multiplication, int y_multiplication, string stringinput)
        {
            string printer_command = "";
            string printer_msg = "TEXT ";
            string locate_x_y = x + "," + y;
            string text_size = "\"" + size + "\"";
            string text_rotation = rotation.ToString();
            string text_xmul = x_multiplication.ToString();
            string text_ymul = y_multiplication.ToString();
            string text_string = "\"" + stringinput + "\"";

            // The command text is identical to printerfont; only the byte encoding differs.
            printer_command = printer_msg + locate_x_y + " ," + text_size + " ," + text_rotation + " ," + text_xmul + " ," +
                            text_ymul + " ," + text_string + "\n";

            // GB2312 keeps ASCII as single bytes and turns each Chinese character into two bytes,
            // so the keyword, quotes and numbers are unchanged. On .NET Core and later the
            // "gb2312" name resolves only after the code-pages encoding provider is registered;
            // otherwise GetEncoding throws.
            byte[] writeBuffer = System.Text.Encoding.GetEncoding("gb2312").GetBytes(printer_command);
            int bufferlength = writeBuffer.Length;
            try
            {
                this.StreamOut.Write(writeBuffer, 0, bufferlength);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // printerfont BIG5
        public void printerfont_big5(int x, int y, string size, int rotation, int x_multiplication, int y_multiplication, string stringinput)
        {
            string printer_command = "";
            string printer_msg = "TEXT ";
            string locate_x_y = x + "," + y;
            string text_size = "\"" + size + "\"";
            string text_rotation = rotation.ToString();
            string text_xmul = x_multiplication.ToString();
            string text_ymul = y_multiplication.ToString();
            string text_string = "\"" + stringinput + "\"";

            printer_command = printer_msg + locate_x_y + " ," + text_size + " ," + text_rotation + " ," + text_xmul + " ," +
                            text_ymul + " ," + text_string + "\n";

            // Big5 also keeps ASCII as single bytes and uses two bytes per Traditional Chinese
            // character. The same provider registration rule applies to "big5" on .NET Core and
            // later.
            byte[] writeBuffer = System.Text.Encoding.GetEncoding("big5").GetBytes(printer_command);
            int bufferlength = writeBuffer.Length;
            try
            {
                this.StreamOut.Write(writeBuffer, 0, bufferlength);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // printerfont UTF8
        public void printerfont_utf8(int x, int y, string size, int rotation, int x_multiplication, int y_multiplication, string stringinput)
        {
            string printer_command = "";
            string printer_msg = "TEXT ";
            string locate_x_y = x + "," + y;
            string text_size = "\"" + size + "\"";
            string text_rotation = rotation.ToString();
            string text_xmul = x_multiplication.ToString();
            string text_ymul = y_multiplication.ToString();
            string text_string = "\"" + stringinput + "\"";

            printer_command = printer_msg + locate_x_y + " ," + text_size + " ," + text_rotation + " ," + text_xmul + " ," +
                            text_ymul + " ," + text_string + "\n";

            // UTF8.GetBytes emits no byte-order mark, so the command starts directly with "TEXT".
            // Non-ASCII characters take two to four bytes each.
            byte[] writeBuffer = System.Text.Encoding.UTF8.GetBytes(printer_command);
            int bufferlength = writeBuffer.Length;
            try
            {
                this.StreamOut.Write(writeBuffer, 0, bufferlength);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        // send one byte command 
        public void sendcommand(byte[] message)
        {
            // The array is sent exactly as given, whatever its length, with nothing appended. A
            // null array fails at message.Length before any write.
            int bufferlength = message.Length;
            try
            {
                this.StreamOut.Write(message, 0, bufferlength);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // send command with \n <printing command>
        public void sendcommand(string message)
        {
            // Nothing is appended, so the caller must end each command with its own "\n". UTF-8 is
            // used, so this sends the same bytes as sendcommand_utf8.
            byte[] writeBuffer = System.Text.Encoding.UTF8.GetBytes(message);
            int bufferlength = writeBuffer.Length;
            try
            {
                this.StreamOut.Write(writeBuffer, 0, bufferlength);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // send UTF8 command
        public void sendcommand_utf8(string message)
        {
            // Produces the same bytes as sendcommand(string message); the caller supplies the
            // newline.
            byte[] writeBuffer = System.Text.Encoding.UTF8.GetBytes(message);
            int bufferlength = writeBuffer.Length;
            try
            {
                this.StreamOut.Write(writeBuffer, 0, bufferlength);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // send GB2312 command
        public void sendcommand_gb2312(string message)
        {
            // Like sendcommand(string) but GB2312-encoded, so Chinese characters in the message go
            // out as two-byte codes; the caller supplies the newline.
            byte[] writeBuffer = System.Text.Encoding.GetEncoding("gb2312").GetBytes(message);
            int bufferlength = writeBuffer.Length;
            try
            {
                this.StreamOut.Write(writeBuffer, 0, bufferlength);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // send BIG5 command
        public void sendcommand_big5(string message)
        {
            // Big5-encoded version of the same send; the caller supplies the newline.
            byte[] writeBuffer = System.Text.Encoding.GetEncoding("big5").GetBytes(message);
            int bufferlength = writeBuffer.Length;
            try
            {
                this.StreamOut.Write(writeBuffer, 0, bufferlength);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // formfeed function
        public void formfeed()
        {
            // Fixed command with its newline; it takes no parameters and sets no state.
            string printer_command = "FORMFEED\n";
            byte[] writeBuffer = System.Text.Encoding.Default.GetBytes(printer_command);
            int bufferlength = writeBuffer.Length;
            try
            {
                this.StreamOut.Write(writeBuffer, 0, bufferlength);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // tear off function
        public void nobackfeed()
        {
            // Sends the fixed line SET TEAR OFF followed by a newline.
            string printer_command = "SET TEAR OFF\n";
            byte[] writeBuffer = System.Text.Encoding.Default.GetBytes(printer_command);
            int bufferlength = writeBuffer.Length;
            try
            {
                this.StreamOut.Write(writeBuffer, 0, bufferlength);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // send file function
        public void downloadfile(string sourceFullFilePathWithFileName, string destinationFileNameInPrinter)
        {
            // Placed right after DOWNLOAD in the header, so every header starts with "DOWNLOAD
            // F,".
            string sCmd = "F,";

            byte[] data = null;     // To store file content
            int length = 0;   // To store buffer length
            string sFileInfo = "";
            byte[] sFileInfoCmd = null;

            // open file
            System.IO.FileStream Stream = System.IO.File.OpenRead(sourceFullFilePathWithFileName);

            // reset file position
            Stream.Seek(0, SeekOrigin.Begin);

            // store file content into data variable
            data = new byte[Stream.Length];
            // The whole file is loaded into one in-memory array. length is the count Read
            // returned, and it becomes the size field of the header.
            length = Stream.Read(data, 0, data.Length);

            // close file
            Stream.Close();

            // set file information
            sFileInfo = string.Format("DOWNLOAD {0}\"{1}\",{2},", sCmd,
                                       destinationFileNameInPrinter,
                                       length.ToString());

            // get file information data
            byte[] byteFileInfo = System.Text.Encoding.Default.GetBytes(sFileInfo);

            // set buffer length
            length += byteFileInfo.Length;
                                                           
            // set sFileInfoCmd
            sFileInfoCmd = new byte[length];
            // The header comes first and the file bytes follow it directly, in one buffer, so a
            // single Write sends both back to back with no separator. Example: destination
            // "LOGO.BMP" and a 1234-byte file give the 27-byte header DOWNLOAD F,"LOGO.BMP",1234,
            // (in a single-byte encoding) plus the 1234 data bytes, 1261 bytes in all.
            Array.Copy(byteFileInfo, 0, sFileInfoCmd, 0, byteFileInfo.Length);
            // Copies data.Length bytes into the buffer, starting at the offset just past the
            // header.
            Array.Copy(data, 0, sFileInfoCmd, byteFileInfo.Length, data.Length);

            // download file
            if (length > 0)
            {
                // The header is never empty, so this write runs even for an empty file, sending a
                // header with size 0. There is no try/catch here, so file and port errors reach
                // the caller unchanged.
                this.StreamOut.Write(sFileInfoCmd, 0, length);
            }
        }

        // send img function
        public void sendfile(string path)
        {
            byte[] data = null;     // To store file content
            int length = 0;   // To store buffer length

            // open file
            System.IO.FileStream Stream = System.IO.File.OpenRead(path);

            // reset file position
            Stream.Seek(0, SeekOrigin.Begin);

            // store file content into data variable
            data = new byte[Stream.Length];
            // length is what Read returned. The file goes out raw, with no header or command in
            // front of it.
            length = Stream.Read(data, 0, data.Length);

            // close file
            Stream.Close();


            // An empty file sends nothing and returns quietly.
            if (length > 0)
            {
                this.StreamOut.Write(data, 0, length);
            }
        }
        // use to put pcx or bmp image  based on current image buffer
        public void putbmp(int x, int y, string filename)
        {
            // PUTBMP x,y,"FILENAME"
            // PUTPCX x,y,"FILENAME"
            string printer_command = "PUTBMP " + x + "," + y + ",\"" + filename + "\"\n";
            // Only the file name is sent, not image data, and it is quoted without escaping.
            // Example: putbmp(100, 50, "LOGO.BMP") sends PUTBMP 100,50,"LOGO.BMP" followed by a
            // newline.
            byte[] writeBuffer = System.Text.Encoding.Default.GetBytes(printer_command);
            int bufferlength = writeBuffer.Length;
            try
            {
                this.StreamOut.Write(writeBuffer, 0, bufferlength);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        // use to put pcx or bmp image  based on current image buffer
        public void putpcx(int x, int y, string filename)
        {
            // PUTBMP x,y,"FILENAME"
            // PUTPCX x,y,"FILENAME"
            string printer_command = "PUTPCX " + x + "," + y + ",\"" + filename + "\"\n";
            // Same as putbmp with the keyword PUTPCX. Example: putpcx(100, 50, "LOGO.PCX") sends
            // PUTPCX 100,50,"LOGO.PCX" followed by a newline.
            byte[] writeBuffer = System.Text.Encoding.Default.GetBytes(printer_command);
            int bufferlength = writeBuffer.Length;
            try
            {
                this.StreamOut.Write(writeBuffer, 0, bufferlength);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

//   =========================================== Status Section ====================================
        public bool BTIsConnected()
        {
            // Reports only whether the local port object is open. It sends nothing and waits for
            // no reply, so it says nothing about whether the far end answers.
            this.IsConnected = this.StreamOut.IsOpen;
            return this.IsConnected;
        }
        // Printer current status
        public int GetStatus()
        {
            // The three-byte query is written as-is; Printer_Status, Printer_Status_Byte and
            // Printer_Status_String send these same bytes.
            byte[] PrnCheckSt = new byte[] { 0x1B, 0x21, 0x3F };
            byte[] Buffer = new byte[1024];
            int read_count = 0;
            int WriteCount = 0;

            WriteCount = PrnCheckSt.Length;

            try
            {
                // A failed write reaches the caller as an exception, as in the command methods.
                this.StreamOut.Write(PrnCheckSt, 0x0, WriteCount);
            }
            catch (Exception e)
            {
                throw e;
            }

            // Instead of a blocking read, the code waits a fixed 500 ms. Only bytes received by
            // then are read; a slower reply stays in the input buffer for the next call.
            System.Threading.Thread.Sleep(500);

            // Snapshot of the bytes waiting. It includes any bytes left unread from an earlier
            // exchange, which then become part of this reply.
            read_count = StreamOut.BytesToRead;

            // The break makes this loop run at most once, so it acts as an if. With zero bytes
            // waiting, the read is skipped and Buffer stays all zero.
            while (read_count > 0)
            {
                StreamOut.Read(Buffer, 0, read_count);
                break;
            }

            // The first four bytes are read as one Int32 in machine byte order. On little-endian
            // hardware a one-byte reply 0x20 gives 32, the two bytes 0x01 0x02 give 513, and no
            // reply gives 0.
            int ResultInt = BitConverter.ToInt32(Buffer, 0);

            return ResultInt;
        }

        // Printer Complete Status
        public string Printer_CompleteStatus()
        {
            // Same send, wait and read sequence as GetStatus, but with a different three-byte
            // query and a text result.
            byte[] StatusCommand = new byte[] { 0x1B, 0x21, 0x53 };
            byte[] Buffer = new byte[1024];
            int ReadCount = 0;
            int WriteCount = 0;

            WriteCount = StatusCommand.Length;

            try
            {
                // A failed write reaches the caller as an exception.
                this.StreamOut.Write(StatusCommand, 0x0, WriteCount);
            }
            catch (Exception e)
            {
                throw e;
            }

            System.Threading.Thread.Sleep(500);

            ReadCount = StreamOut.BytesToRead;

            while (ReadCount > 0)
            {
                StreamOut.Read(Buffer, 0, ReadCount);
                break;
            }

            // All 1024 bytes are decoded, not just ReadCount, so the string ends with NUL
            // characters after the reply. With no reply it is 1024 NULs.
            string ResultString = System.Text.Encoding.UTF8.GetString(Buffer, 0, Buffer.Length);

            return ResultString;
        }

        // overload Printer_CompleteStatus()
        public string Printer_CompleteStatus(int delay)
        {
            byte[] StatusCommand = new byte[] { 0x1B, 0x21, 0x53 };
            byte[] Buffer = new byte[1024];
            int ReadCount = 0;
            int WriteCount = 0;

            WriteCount = StatusCommand.Length;

            try
            {
                this.StreamOut.Write(StatusCommand, 0x0, WriteCount);
            }
            catch (Exception e)
            {
                throw e;
            }

            // delay replaces the fixed 500 ms wait. Too short a value returns a partial or empty
            // reply.
            System.Threading.Thread.Sleep(delay);

            ReadCount = StreamOut.BytesToRead;

            while (ReadCount > 0)
            {
                StreamOut.Read(Buffer, 0, ReadCount);
                break;
            }

            string ResultString = System.Text.Encoding.UTF8.GetString(Buffer, 0, Buffer.Length);

            return ResultString;
        }

        // Printer_Status
        public int Printer_Status()
        {
            // Same query and steps as GetStatus; the int is built from the first four received
            // bytes in the same way.
            byte[] PrnCheckSt = new byte[] { 0x1B, 0x21, 0x3F };
            byte[] Buffer = new byte[1024];
            int read_count = 0;
            int WriteCount = 0;

            WriteCount = PrnCheckSt.Length;

            try
            {
                this.StreamOut.Write(PrnCheckSt, 0x0, WriteCount);
            }
            catch (Exception e)
            {
                throw e;
            }

            System.Threading.Thread.Sleep(500);

            read_count = StreamOut.BytesToRead;

            while (read_count > 0)
            {
                StreamOut.Read(Buffer, 0, read_count);
                break;
            }

            int ResultInt = BitConverter.ToInt32(Buffer, 0);

            return ResultInt;
        }

        // overload Printer_Status(int delay)
        public int Printer_Status(int delay)
        {
            byte[] PrnCheckSt = new byte[] { 0x1B, 0x21, 0x3F };
            byte[] Buffer = new byte[1024];
            int read_count = 0;
            int WriteCount = 0;

            WriteCount = PrnCheckSt.Length;

            try
            {
                this.StreamOut.Write(PrnCheckSt, 0x0, WriteCount);
            }
            catch (Exception e)
            {
                throw e;
            }

            // The caller sets the wait in milliseconds; otherwise this matches Printer_Status().
            System.Threading.Thread.Sleep(delay);

            read_count = StreamOut.BytesToRead;

            while (read_count > 0)
            {
                StreamOut.Read(Buffer, 0, read_count);
                break;
            }

            int ResultInt = BitConverter.ToInt32(Buffer, 0);

            return ResultInt;
        }


        // Printer_Status byte
        public byte Printer_Status_Byte()
        {
            byte[] PrnCheckSt = new byte[] { 0x1B, 0x21, 0x3F };
            byte[] Buffer = new byte[1024];
            int read_count = 0;
            int WriteCount = 0;

            WriteCount = PrnCheckSt.Length;

            try
            {
                this.StreamOut.Write(PrnCheckSt, 0x0, WriteCount);
            }
            catch (Exception e)
            {
                throw e;
            }

            System.Threading.Thread.Sleep(500);

            read_count = StreamOut.BytesToRead;
            while (read_count > 0)
            {
                StreamOut.Read(Buffer, 0, read_count);
                break;
            }

            // Only the first reply byte is returned. No reply also gives 0, so a zero status and a
            // missing reply look the same.
            return Buffer[0];
        }

        // overload Printer_Status_Byte()
        public byte Printer_Status_Byte(int delay)
        {
            byte[] PrnCheckSt = new byte[] { 0x1B, 0x21, 0x3F };
            byte[] Buffer = new byte[1024];
            int read_count = 0;
            int WriteCount = 0;

            WriteCount = PrnCheckSt.Length;

            try
            {
                this.StreamOut.Write(PrnCheckSt, 0x0, WriteCount);
            }
            catch (Exception e)
            {
                throw e;
            }

            // Same as Printer_Status_Byte(), with the wait set by the caller.
            System.Threading.Thread.Sleep(delay);

            read_count = StreamOut.BytesToRead;
            while (read_count > 0)
            {
                StreamOut.Read(Buffer, 0, read_count);
                break;
            }

            return Buffer[0];
        }

        // Printer_Status_String
        public string Printer_Status_String()
        {
            byte[] PrnCheckSt = new byte[] { 0x1B, 0x21, 0x3F };
            byte[] Buffer = new byte[1024];
            int read_count = 0;
            int WriteCount = 0;

            WriteCount = PrnCheckSt.Length;

            try
            {
                this.StreamOut.Write(PrnCheckSt, 0x0, WriteCount);
            }
            catch (Exception e)
            {
                throw e;
            }

            System.Threading.Thread.Sleep(500);

            read_count = StreamOut.BytesToRead;

            while (read_count > 0)
            {
                StreamOut.Read(Buffer, 0, read_count);
                break;
            }

            // Formats the first reply byte as two uppercase hex digits plus a trailing space; 0x2A
            // gives "2A " and no reply gives "00 ".
            string ret = string.Format("{0:X2} ", Buffer[0]);
            return ret;
        }

        // overload Printer_Status_String()
        public string Printer_Status_String(int delay)
        {
            byte[] PrnCheckSt = new byte[] { 0x1B, 0x21, 0x3F };
            byte[] Buffer = new byte[1024];
            int read_count = 0;
            int WriteCount = 0;

            WriteCount = PrnCheckSt.Length;

            try
            {
                this.StreamOut.Write(PrnCheckSt, 0x0, WriteCount);
            }
            catch (Exception e)
            {
                throw e;
            }

            // The caller sets the wait in milliseconds; the formatting matches
            // Printer_Status_String().
            System.Threading.Thread.Sleep(delay);

            read_count = StreamOut.BytesToRead;

            while (read_count > 0)
            {
                StreamOut.Read(Buffer, 0, read_count);
                break;
            }

            string ret = string.Format("{0:X2} ", Buffer[0]);
            return ret;
        }

        // Printer_Mileage
        private string Printer_Mileage()
        {
            // Same send, wait, read and decode steps as Printer_CompleteStatus, with a query that
            // begins 0x7E instead of 0x1B. The result carries trailing NULs in the same way.
            byte[] StatusCommand = new byte[] { 0x7E, 0x21, 0x40 };
            byte[] Buffer = new byte[1024];
            int ReadCount = 0;
            int WriteCount = 0;

            WriteCount = StatusCommand.Length;

            try
            {
                this.StreamOut.Write(StatusCommand, 0x0, WriteCount);
            }
            catch (Exception e)
            {
                throw e;
            }

            System.Threading.Thread.Sleep(500);

            ReadCount = StreamOut.BytesToRead;

            while (ReadCount > 0)
            {
                StreamOut.Read(Buffer, 0, ReadCount);
                break;
            }

            string ResultString = System.Text.Encoding.UTF8.GetString(Buffer, 0, Buffer.Length);

            return ResultString;
        }

        // overload Printer_Mileage()
        private string Printer_Mileage(int delay)
        {
            // Overload with a caller-chosen wait in place of 500 ms.
            byte[] StatusCommand = new byte[] { 0x7E, 0x21, 0x40 };
            byte[] Buffer = new byte[1024];
            int ReadCount = 0;
            int WriteCount = 0;

            WriteCount = StatusCommand.Length;

            try
            {
                this.StreamOut.Write(StatusCommand, 0x0, WriteCount);
            }
            catch (Exception e)
            {
                throw e;
            }

            System.Threading.Thread.Sleep(delay);

            ReadCount = StreamOut.BytesToRead;

            while (ReadCount > 0)
            {
                StreamOut.Read(Buffer, 0, ReadCount);
                break;
            }

            string ResultString = System.Text.Encoding.UTF8.GetString(Buffer, 0, Buffer.Length);

            return ResultString;
        }


        // Printer_Memory
        private string Printer_Memory()
        {
            // Same pattern as Printer_Mileage; the query differs from it only in its last byte.
            byte[] StatusCommand = new byte[] { 0x7E, 0x21, 0x41 };
            byte[] Buffer = new byte[1024];
            int ReadCount = 0;
            int WriteCount = 0;

            WriteCount = StatusCommand.Length;

            try
            {
                this.StreamOut.Write(StatusCommand, 0x0, WriteCount);
            }
            catch (Exception e)
            {
                throw e;
            }

            System.Threading.Thread.Sleep(500);

            ReadCount = StreamOut.BytesToRead;

            while (ReadCount > 0)
            {
                StreamOut.Read(Buffer, 0, ReadCount);
                break;
            }

            string ResultString = System.Text.Encoding.UTF8.GetString(Buffer, 0, Buffer.Length);

            return ResultString;
        }

        // overload Printer_Memory(int delay)
        private string Printer_Memory(int delay)
        {
            // Overload with a caller-chosen wait; a short wait can cut the reply off.
            byte[] StatusCommand = new byte[] { 0x7E, 0x21, 0x41 };
            byte[] Buffer = new byte[1024];
            int ReadCount = 0;
            int WriteCount = 0;

            WriteCount = StatusCommand.Length;

            try
            {
                this.StreamOut.Write(StatusCommand, 0x0, WriteCount);
            }
            catch (Exception e)
            {
                throw e;
            }

            System.Threading.Thread.Sleep(delay);

            ReadCount = StreamOut.BytesToRead;

            while (ReadCount > 0)
            {
                StreamOut.Read(Buffer, 0, ReadCount);
                break;
            }

            string ResultString = System.Text.Encoding.UTF8.GetString(Buffer, 0, Buffer.Length);

            return ResultString;
        }

        // Printer_Files
        private string Printer_Files()
        {
            // Same pattern again with its own last query byte; the reply is decoded as UTF-8 over
            // the full buffer.
            byte[] StatusCommand = new byte[] { 0x7E, 0x21, 0x46 };
            byte[] Buffer = new byte[1024];
            int ReadCount = 0;
            int WriteCount = 0;

            WriteCount = StatusCommand.Length;

            try
            {
                this.StreamOut.Write(StatusCommand, 0x0, WriteCount);
            }
            catch (Exception e)
            {
                throw e;
            }

            System.Threading.Thread.Sleep(500);

            ReadCount = StreamOut.BytesToRead;

            while (ReadCount > 0)
            {
                StreamOut.Read(Buffer, 0, ReadCount);
                break;
            }

            string ResultString = System.Text.Encoding.UTF8.GetString(Buffer, 0, Buffer.Length);

            return ResultString;
        }

        // overload Printer_Files(int delay)
        private string Printer_Files(int delay)
        {
            // Overload with a caller-chosen wait in place of 500 ms.
            byte[] StatusCommand = new byte[] { 0x7E, 0x21, 0x46 };
            byte[] Buffer = new byte[1024];
            int ReadCount = 0;
            int WriteCount = 0;

            WriteCount = StatusCommand.Length;

            try
            {
                this.StreamOut.Write(StatusCommand, 0x0, WriteCount);
            }
            catch (Exception e)
            {
                throw e;
            }

            System.Threading.Thread.Sleep(delay);

            ReadCount = StreamOut.BytesToRead;

            while (ReadCount > 0)
            {
                StreamOut.Read(Buffer, 0, ReadCount);
                break;
            }

            string ResultString = System.Text.Encoding.UTF8.GetString(Buffer, 0, Buffer.Length);

            return ResultString;
        }

        // Printer_Codepage
        private string Printer_Codepage()
        {
            // Same pattern, differing from the other 0x7E queries only in its last byte.
            byte[] StatusCommand = new byte[] { 0x7E, 0x21, 0x49 };
            byte[] Buffer = new byte[1024];
            int ReadCount = 0;
            int WriteCount = 0;

            WriteCount = StatusCommand.Length;

            try
            {
                this.StreamOut.Write(StatusCommand, 0x0, WriteCount);
            }
            catch (Exception e)
            {
                throw e;
            }

            System.Threading.Thread.Sleep(500);

            ReadCount = StreamOut.BytesToRead;

            while (ReadCount > 0)
            {
                StreamOut.Read(Buffer, 0, ReadCount);
                break;
            }

            string ResultString = System.Text.Encoding.UTF8.GetString(Buffer, 0, Buffer.Length);

            return ResultString;
        }

        // overload Printer_Codepage(int delay)
        private string Printer_Codepage(int delay)
        {
            // Overload with a caller-chosen wait in place of 500 ms.
            byte[] StatusCommand = new byte[] { 0x7E, 0x21, 0x49 };
            byte[] Buffer = new byte[1024];
            int ReadCount = 0;
            int WriteCount = 0;

            WriteCount = StatusCommand.Length;

            try
            {
                this.StreamOut.Write(StatusCommand, 0x0, WriteCount);
            }
            catch (Exception e)
            {
                throw e;
            }

            System.Threading.Thread.Sleep(delay);

            ReadCount = StreamOut.BytesToRead;

            while (ReadCount > 0)
            {
                StreamOut.Read(Buffer, 0, ReadCount);
                break;
            }

            string ResultString = System.Text.Encoding.UTF8.GetString(Buffer, 0, Buffer.Length);

            return ResultString;
        }

        // Printer_Name
        private string Printer_Name()
        {
            // Same pattern with its own last query byte; unread bytes from earlier calls can be
            // mixed into this reply.
            byte[] StatusCommand = new byte[] { 0x7E, 0x21, 0x54 };
            byte[] Buffer = new byte[1024];
            int ReadCount = 0;
            int WriteCount = 0;

            WriteCount = StatusCommand.Length;

            try
            {
                this.StreamOut.Write(StatusCommand, 0x0, WriteCount);
            }
            catch (Exception e)
            {
                throw e;
            }

            System.Threading.Thread.Sleep(500);

            ReadCount = StreamOut.BytesToRead;

            while (ReadCount > 0)
            {
                StreamOut.Read(Buffer, 0, ReadCount);
                break;
            }

            string ResultString = System.Text.Encoding.UTF8.GetString(Buffer, 0, Buffer.Length);

            return ResultString;
        }

        // overload Printer_Name(int delay)
        private string Printer_Name(int delay)
        {
            // Overload with a caller-chosen wait in place of 500 ms.
            byte[] StatusCommand = new byte[] { 0x7E, 0x21, 0x54 };
            byte[] Buffer = new byte[1024];
            int ReadCount = 0;
            int WriteCount = 0;

            WriteCount = StatusCommand.Length;

            try
            {
                this.StreamOut.Write(StatusCommand, 0x0, WriteCount);
            }
            catch (Exception e)
            {
                throw e;
            }

            System.Threading.Thread.Sleep(delay);

            ReadCount = StreamOut.BytesToRead;

            while (ReadCount > 0)
            {
                StreamOut.Read(Buffer, 0, ReadCount);
                break;
            }

            // Decodes the whole 1024-byte buffer, so callers that need only the reply text must
            // trim the trailing NUL characters.
            string ResultString = System.Text.Encoding.UTF8.GetString(Buffer, 0, Buffer.Length);

            return ResultString;
        }
    }
}
