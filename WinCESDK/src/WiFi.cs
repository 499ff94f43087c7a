/*
 * Formats label-printer commands as text and writes them over one TCP socket, and queries the
 * printer by sending short byte sequences and reading back what has arrived after a wait. Every
 * method uses the shared client field, which the openport and openportAsyn overloads set and
 * closeport closes. Command methods build one newline-terminated line, encode it (system default
 * code page, Big5, GB2312 or UTF-8 depending on the method) and write it with a single Send, so
 * the printer gets commands in the order the methods are called. Nothing is buffered locally.
 * Query methods send, sleep, read at most one batch into a 1024-byte buffer and return it as an
 * int, a byte, a hex string or a UTF-8 string.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace WinCESDK
{
    /// <summary>
    /// Each instance holds one socket, and every method sends over it, so an openport overload must
    /// run first. A second openport closes the old socket before it replaces it.
    /// </summary>
    public class WiFi
    {
        /**********************************
         *  C#部分 Function List
         * 
         *  openport
         *  clearbuffer
         *  setup
         *  printlabel
         *  barcode
         *  printerfont
         *  sendcommand
         *  formfeed
         *  nobackfeed
         *  downloadfile
         *  sendfile
         *  putbmp
         *  putpcx
         * 
         * 
         * 
         *********************************/

        // 全域Class, 供各方法做連線
        private Socket client;
        /// <summary>
        /// Only EthernetIsConnected writes this field. The openport methods and closeport leave it
        /// unchanged, so it holds whatever the last EthernetIsConnected call found.
        /// </summary>
        public bool IsConnected=false;
        
        /// <summary>
        /// 使用Socket 方式連線
        /// </summary>
        /// <param name="ipaddress">印表機的IP 位址</param>
        /// <param name="portnumber">印表機Wi-Fi的預設Port Number 為9100 </param>
        public int openport(string ipaddress, int portnumber)
        {
            // This close happens before the new connect is tried, so the earlier connection is
            // gone even if the new attempt fails.
            if (client != null) client.Close();
            client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // IPAddress.Parse is outside the try, so a malformed address string throws
            // FormatException to the caller instead of returning 0. By then the new socket has
            // already been created and assigned.
            IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(ipaddress), portnumber);

            try
            {
                // Connect blocks until the connection is made or fails. Any failure gives 0 and
                // success gives 1; no other values are returned.
                client.Connect(remoteEP);
            }
            catch (Exception ex)
            {
                // After a failed connect the field still refers to this closed socket, so later
                // sends throw until a new openport succeeds.
                client.Close();
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// Same as openport(ipaddress, portnumber), except that after a successful connect it waits
        /// delay milliseconds before returning. A failed connect returns 0 at once, without
        /// waiting.
        /// </summary>
        public int openport(string ipaddress, int portnumber, int delay)
        {
            if (client != null) client.Close();
            client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(ipaddress), portnumber);


            try
            {
                client.Connect(remoteEP);
            }
            catch (Exception ex)
            {
                client.Close();
                return 0;
            }
            // Thread.Sleep blocks the calling thread. With 0 there is no wait, -1 waits forever,
            // and other negative values throw ArgumentOutOfRangeException.
            Thread.Sleep(delay);
            return 1;
        }
        /// <summary>
        /// 使用Socket 非同步方式連線
        /// </summary>
        /// <param name="ipaddress">印表機的IP 位址</param>
        /// <param name="portnumber">印表機Wi-Fi的預設Port Number 為9100 </param>
        public int openportAsyn(string ipaddress, int portnumber)
        {
            // Create a TCP/IP socket.
            if (client != null) client.Close();
            client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // Connect to the remote endpoint.
            IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(ipaddress), portnumber);
            // BeginConnect returns at once and ConnectCallback finishes the connect later on a
            // pool thread. The 1 returned only means the attempt has started. Sends made before it
            // completes can fail.
            client.BeginConnect(remoteEP, new AsyncCallback(ConnectCallback), client);

            return 1;
        }
        /// <summary>
        /// Starts the same background connect as the two-argument overload, then blocks the caller
        /// for delay milliseconds. This gives the connect that long to finish before the caller
        /// starts sending.
        /// </summary>
        public int openportAsyn(string ipaddress, int portnumber,int delay)
        {
            if (client != null) client.Close();
            client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // Connect to the remote endpoint.
            IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(ipaddress), portnumber);
            client.BeginConnect(remoteEP, new AsyncCallback(ConnectCallback), client);

            // If the connect takes longer than delay, the method still returns 1 and the socket
            // may not be connected yet.
            Thread.Sleep(delay);
            return 1;
        }
        /// <summary>
        /// Static, so it works only on the socket passed as state and never touches the client
        /// field. Exceptions from EndConnect are caught and dropped here, so a failed background
        /// connect shows up only on later sends or through EthernetIsConnected.
        /// </summary>
        private static void ConnectCallback(IAsyncResult ar)
        {

            try
            {
                // AsyncState is the socket passed as the state argument of BeginConnect. This ends
                // the connect of the socket that started it, even if openport has replaced the
                // field since.
                Socket client = (Socket)ar.AsyncState;

                client.EndConnect(ar);
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// 關閉連線
        /// </summary>
        public int closeport()
        {
            // Before any openport, client is null and this throws NullReferenceException. After it
            // runs, every send method throws until a new openport. The return value is always 1
            // when no exception occurs.
            client.Close();
            return 1;
        }
        public int closeport(int delay)
        {
            // The wait comes before Close, so the socket stays open for delay milliseconds after
            // the last send. With 0 it acts like closeport().
            Thread.Sleep(delay);
            client.Close();
            return 1;
        }
        /// <summary>
        /// 清除印表機
        /// </summary>
        /// <returns>無</returns>
        public void clearbuffer()
        {
            String szbuf;

            // Every text command in this class ends in \n, which separates one command line from
            // the next in the byte stream.
            szbuf = "CLS\n";
            // Encoding.Default follows the system code page. For pure ASCII commands like this one
            // the bytes are the same under any ASCII-compatible code page.
            byte[] message = Encoding.Default.GetBytes(szbuf);
            Int32 bytecount = message.Length;

            try
            {
                // The send blocks until the bytes are handed to the socket. Failures are rethrown
                // with "throw e", so the exception's stack trace starts in this method.
                client.Send(message, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 標籤紙相關設定
        /// </summary>
        /// <param name="width">標籤寬度(mm)</param>
        /// <param name="height">標籤高度(mm)</param>
        /// <param name="speed">印表機速度(1.0~5.0)</param>
        /// <param name="density">印表機深淺(0.0~20.0)</param>
        /// <param name="sensor">標籤紙型態(0:間隙、1:黑標、3:連續)</param>
        /// <param name="sensor_distance">間隙或黑標高度(mm)</param>
        /// <param name="sensor_offset">印表機的起印點與間隙/黑標的距離(mm)</param>
        /// <returns></returns>
        public void setup(int width, int height, int speed, int density, int sensor, int sensor_distance, int sensor_offset)
        {
            String szbuf;
            String pagesize, printer_speed, printer_density, printer_sensor;


            szbuf = "";
            // Example: setup(100, 50, 4, 8, 0, 3, 0) builds "SIZE 100 mm, 50 mm\nSPEED 4\nDENSITY
            // 8\nGAP 3 mm, 0 mm\n". No value is range-checked before it is sent.
            pagesize = "SIZE " + width + " mm, " + height + " mm";
            printer_speed = "SPEED " + speed;
            printer_density = "DENSITY " + density;

            printer_sensor = "";
            // 0 and 1 emit a gap or black-mark line, and 3 (continuous stock) a gap of 0 mm. Any
            // other value leaves printer_sensor empty, and an empty line is sent in its place.
            if (sensor == 0)
            {
                printer_sensor = "GAP " + sensor_distance + " mm, " + sensor_offset + " mm";
            }
            else if (sensor == 1)
            {
                printer_sensor = "BLINE " + sensor_distance + " mm, " + sensor_offset + " mm";
            }
            else if (sensor == 3)
            {
                // For sensor 3, sensor_distance and sensor_offset are ignored.
                printer_sensor = "GAP 0 mm, 0 mm";
            }

            // All four lines go out in one Send, so the printer receives them together and in this
            // order.
            szbuf = pagesize + "\n" + printer_speed + "\n" + printer_density + "\n" + printer_sensor + "\n";



            byte[] message = Encoding.Default.GetBytes(szbuf);
            Int32 bytecount = message.Length;

            try
            {
                client.Send(message, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// 透過此TSPL2 指令，可以決定影像讀入機體記憶體的基底相關緩衝區，並指示印表機「列印」的動作。
        /// 使用的時機為必須「已經設定好版型」、且「（如有需要時）使用者自行傳送影像檔或以其他TSPL2指令寫入能源緩衝區檔案以後」，這個指令才有意義。
        /// 此模組必須在印表機接收完所有需要影像、及列印命令後，接合影像檔案後下載至機體記憶體，並再呼叫TSPL2 –PRINT 指令，本模組將會判定是否有接收完整影像檔，請參見表1,2。 
        /// </summary>
        /// <param name="quantity">指定列印「式樣組數」。這個參數必須由1到65535。</param>
        /// <param name="copy">指定每一個式樣列印「份數」。這個參數必須由1到65535。</param>
        /// <returns></returns>
        public void printlabel(int quantity, int copy)
        {
            String szbuf;

            // Example: printlabel(2, 3) sends "PRINT 2, 3\n". Values outside the documented 1 to
            // 65535 range are sent as given.
            szbuf = "PRINT " + quantity + ", " + copy + "\n";
            byte[] message = Encoding.Default.GetBytes(szbuf);
            Int32 bytecount = message.Length;

            try
            {
                client.Send(message, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 因應 TSPL 規格，而增加的指令 TSPL 指令可接受的條碼種類
        ///Code 128UCC/EAN 128EAN 128
        ///Interleaved 2 of 5EAN-14 (JAN 14)Code 39
        ///Code 93ITF14EAN 128 UCC
        ///UPC-E manufacturer selected EAN 13EAN 8
        ///UPC-EUPC-ACode No. 128
        ///PDF417PLANET 13PLANET 12
        ///PLANET 11PLANET 9POSTNET type-barcode
        ///RSS (Reduced Space Symbol)Maxi Code 
        /// </summary>
        /// <param name="x">X-座標位置(mm)</param>
        /// <param name="y">Y-座標位置(mm)</param>
        /// <param name="type">條碼種類</param>
        /// <param name="height">高度(mm)</param>
        /// <param name="human_readable">0:不印列印文字、1:印條碼文字</param>
        /// <param name="rotation">旋轉角度</param>
        /// <param name="narrow">調整窄條寬度(mm)</param>
        /// <param name="wide">調整寬條寬度(mm)</param>
        /// <param name="stringinput">條碼文字</param>
        public void barcode(int x, int y, string type, int height, int human_readable, int rotation, int narrow, int wide, string stringinput)
        {
            string szbuf = "";
            string printer_msg = "BARCODE ";
            string locate_x_y = x + "," + y;
            // Quotes are added around type and stringinput, but their contents are inserted
            // unchanged. The caller must pass text the printer accepts inside a quoted field.
            string barcode_type = "\"" + type + "\"";
            string barcode_height = "" + height + "";
            string barcode_human = "" + human_readable + "";
            string barcode_rotation = "" + rotation + "";
            string barcode_narrow = "" + narrow + "";
            string barcode_wide = "" + wide + "";
            string barcode_string = "\"" + stringinput + "\"";

            // Fields are joined with " ," (space before comma). Example: barcode(100, 100, "128",
            // 80, 1, 0, 2, 2, "ABC") sends BARCODE 100,100 ,"128" ,80 ,1 ,0 ,2 ,2 ,"ABC" followed
            // by \n.
            szbuf = printer_msg + locate_x_y + " ," + barcode_type + " ," + barcode_height + " ," + barcode_human + " ," + barcode_rotation + " ," + barcode_narrow + " ," + barcode_wide + " ," + barcode_string + "\n";

            byte[] message = Encoding.Default.GetBytes(szbuf);
            Int32 bytecount = message.Length;

            try
            {
                client.Send(message, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Builds a TEXT line with the same " ," layout as barcode. Example: printerfont(10, 20,
        /// "3", 0, 1, 1, "Hi") sends TEXT 10,20 ,"3" ,0 ,1 ,1 ,"Hi" followed by \n. The three
        /// printerfont_ variants build the identical string and differ only in the encoding used
        /// for the bytes.
        /// </summary>
        public void printerfont(int x, int y, string size, int rotation, int x_multiplication, int y_multiplication, string stringinput)
        {
            string szbuf = "";
            string printer_msg = "TEXT ";
            string locate_x_y = x + "," + y;
            string text_size = "\"" + size + "\"";
            string text_rotation = "" + rotation + "";
            string text_xmul = "" + x_multiplication + "";
            string text_ymul = "" + y_multiplication + "";
            string text_string = "\"" + stringinput + "\"";

            szbuf = printer_msg + locate_x_y + " ," + text_size + " ," + text_rotation + " ," + text_xmul + " ," + text_ymul + " ," + text_string + "\n";

            // Under Encoding.Default, characters that the system code page cannot represent are
            // replaced during encoding. Text in other scripts needs one of the variants with an
            // explicit encoding.
            byte[] message = Encoding.Default.GetBytes(szbuf);
            Int32 bytecount = message.Length;

            try
            {
                client.Send(message, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Same command text as printerfont, but encoded as Big5 so that traditional Chinese
        /// characters in stringinput reach the printer as Big5 bytes.
        /// </summary>
        public void printerfont_big5(int x, int y, string size, int rotation, int x_multiplication, int y_multiplication, string stringinput)
        {
            string szbuf = "";
            string printer_msg = "TEXT ";
            string locate_x_y = x + "," + y;
            string text_size = "\"" + size + "\"";
            string text_rotation = "" + rotation + "";
            string text_xmul = "" + x_multiplication + "";
            string text_ymul = "" + y_multiplication + "";
            string text_string = "\"" + stringinput + "\"";

            szbuf = printer_msg + locate_x_y + " ," + text_size + " ," + text_rotation + " ," + text_xmul + " ," + text_ymul + " ," + text_string + "\n";

            // GetEncoding throws if the platform has no Big5 code page installed. This happens
            // before any byte is sent.
            byte[] message = Encoding.GetEncoding("big5").GetBytes(szbuf);
            Int32 bytecount = message.Length;

            try
            {
                client.Send(message, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Same command text as printerfont, but encoded as GB2312 for simplified Chinese
        /// characters.
        /// </summary>
        public void printerfont_gb2312(int x, int y, string size, int rotation, int x_multiplication, int y_multiplication, string stringinput)
        {
            string szbuf = "";
            string printer_msg = "TEXT ";
            string locate_x_y = x + "," + y;
            string text_size = "\"" + size + "\"";
            string text_rotation = "" + rotation + "";
            string text_xmul = "" + x_multiplication + "";
            string text_ymul = "" + y_multiplication + "";
            string text_string = "\"" + stringinput + "\"";

            szbuf = printer_msg + locate_x_y + " ," + text_size + " ," + text_rotation + " ," + text_xmul + " ," + text_ymul + " ," + text_string + "\n";

            // Like the Big5 lookup, this throws before sending if the platform lacks the GB2312
            // code page.
            byte[] message = Encoding.GetEncoding("gb2312").GetBytes(szbuf);
            Int32 bytecount = message.Length;

            try
            {
                client.Send(message, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Same command text as printerfont, but encoded as UTF-8, so any Unicode text can be
        /// expressed. Each non-ASCII character becomes two to four bytes.
        /// </summary>
        public void printerfont_utf8(int x, int y, string size, int rotation, int x_multiplication, int y_multiplication, string stringinput)
        {
            string szbuf = "";
            string printer_msg = "TEXT ";
            string locate_x_y = x + "," + y;
            string text_size = "\"" + size + "\"";
            string text_rotation = "" + rotation + "";
            string text_xmul = "" + x_multiplication + "";
            string text_ymul = "" + y_multiplication + "";
            string text_string = "\"" + stringinput + "\"";

            szbuf = printer_msg + locate_x_y + " ," + text_size + " ," + text_rotation + " ," + text_xmul + " ," + text_ymul + " ," + text_string + "\n";

            // Encoding.UTF8.GetBytes never adds a byte-order mark, so the stream starts directly
            // with the TEXT bytes.
            byte[] message = Encoding.UTF8.GetBytes(szbuf);
            Int32 bytecount = message.Length;

            try
            {
                client.Send(message, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// 可傳送標準TSPL 指令
        /// </summary>
        /// <param name="message">欲傳送的TSPL 指令</param>
        /// <returns></returns>
        public void sendcommand(byte[] message)
        {
            // Sends exactly the bytes given: no encoding and no terminator are added, so the
            // caller supplies the \n. A null array throws NullReferenceException here, before
            // anything is sent.
            Int32 bytecount = message.Length;

            try
            {
                client.Send(message, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Encodes as UTF-8 like sendcommand_utf8 and appends nothing. The string must already
        /// contain its own line terminators.
        /// </summary>
        public void sendcommand(string message)
        {
            byte[] message2 = System.Text.Encoding.UTF8.GetBytes(message);
            Int32 bytecount = message2.Length;

            try
            {
                client.Send(message2, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Encodes the whole command string as Big5 and appends nothing, so Big5 text can be
        /// embedded in any command the caller builds.
        /// </summary>
        public void sendcommand_big5(string message)
        {
            byte[] message2 = System.Text.Encoding.GetEncoding("big5").GetBytes(message);
            Int32 bytecount = message2.Length;

            try
            {
                client.Send(message2, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// GB2312 counterpart of sendcommand_big5. The caller provides the full command, including
        /// terminators.
        /// </summary>
        public void sendcommand_gb2312(string message)
        {
            byte[] message2 = System.Text.Encoding.GetEncoding("gb2312").GetBytes(message);
            Int32 bytecount = message2.Length;

            try
            {
                client.Send(message2, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// UTF-8 counterpart of sendcommand_big5. It produces the same bytes as
        /// sendcommand(string).
        /// </summary>
        public void sendcommand_utf8(string message)
        {
            byte[] message2 = System.Text.Encoding.UTF8.GetBytes(message);
            Int32 bytecount = message2.Length;

            try
            {
                client.Send(message2, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// 列印一張標籤
        /// </summary>
        /// <returns></returns>
        public void formfeed()
        {
            String szbuf;

            // A fixed one-line command. Like clearbuffer, it takes no arguments and sends the same
            // bytes on every call.
            szbuf = "FORMFEED\n";
            byte[] message = Encoding.Default.GetBytes(szbuf);
            Int32 bytecount = message.Length;

            try
            {
                client.Send(message, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 設定為連續列印，下一次列印會接續著列印
        /// </summary>
        /// <returns></returns>
        public void nobackfeed()
        {
            String szbuf;

            // Sends SET TEAR OFF as a single fixed line.
            szbuf = "SET TEAR OFF\n";
            byte[] message = Encoding.Default.GetBytes(szbuf);
            Int32 bytecount = message.Length;

            try
            {
                client.Send(message, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 下載檔案
        /// </summary>
        /// <param name="sourceFullFilePathWithFileName">欲下載檔案的絕對路徑及名稱</param>
        /// <param name="destinationFileNameInPrinter">欲存入機體的名稱</param>
        /// <returns></returns>
        public void downloadfile(String sourceFullFilePathWithFileName, String destinationFileNameInPrinter)
        {
            // "F," is placed right after "DOWNLOAD " in the header. Example: a 1200-byte file
            // stored as "LOGO.BMP" gets the 27-byte header DOWNLOAD F,"LOGO.BMP",1200, followed
            // directly by the 1200 file bytes, so 1227 bytes go out in one Send.
            String szbuf = "F,";
            byte[] message = null;
            int bytecount = 0;
            String tmpCMD = "";
            byte[] tmpHead = null;

            // 讀入檔案
            // The file is read in full into memory before anything is sent. A missing path throws
            // here and nothing reaches the printer.
            System.IO.FileStream fs = System.IO.File.OpenRead(sourceFullFilePathWithFileName);
            fs.Seek(0, System.IO.SeekOrigin.Begin);
            message = new byte[fs.Length];
            // The size field in the header is the count this Read returned.
            bytecount = fs.Read(message, 0, message.Length);
            fs.Close();
            // No newline follows the header or the data. The header's size field marks where the
            // file bytes end.
            tmpCMD = String.Format("DOWNLOAD {0}\"{1}\",{2},", szbuf, destinationFileNameInPrinter, bytecount.ToString());
            byte[] tmp = Encoding.Default.GetBytes(tmpCMD);
            // From here on, bytecount is the header length plus the data length. It is both the
            // size of tmpHead and the count passed to Send.
            bytecount = bytecount + tmp.Length;
            tmpHead = new byte[bytecount];
            Array.Copy(tmp, 0, tmpHead, 0, tmp.Length);
            Array.Copy(message, 0, tmpHead, tmp.Length, message.Length);
            if (bytecount > 0)
            {
                // This send has no try/catch, so socket errors reach the caller directly, with
                // their original stack trace.
                client.Send(tmpHead, 0, bytecount, SocketFlags.None);
            }
        }

        /// <summary>
        /// 傳送標準的檔案內容至印表機
        /// </summary>
        /// <param name="path">欲下載檔案的絕對路徑及名稱</param>
        /// <returns></returns>
        public void sendfile(String path)
        {
            byte[] message = null;
            int bytecount = 0;

            // 讀入檔案
            // Unlike downloadfile, no header is added. The file must already contain valid
            // commands and is sent as is.
            System.IO.FileStream fs = System.IO.File.OpenRead(path);
            fs.Seek(0, System.IO.SeekOrigin.Begin);
            message = new byte[fs.Length];
            bytecount = fs.Read(message, 0, message.Length);
            fs.Close();

            // An empty file reads 0 bytes, so nothing is sent and no exception is raised.
            if (bytecount > 0)
            {
                client.Send(message, 0, bytecount, SocketFlags.None);
            }
        }

        /// <summary>
        /// 此模組將內建BMP 檔之指定，直接於緩衝區中寫下相關的位元影像資料。
        /// </summary>
        /// <param name="x">X-座標位置(mm)</param>
        /// <param name="y">Y-座標位置(mm)</param>
        /// <param name="filename">欲使用來自於機體記憶體的之檔案名稱</param>
        /// <returns></returns>
        public void putbmp(int x, int y, string filename)
        {
            string szbuf = "";
            string printer_msg = "PUTBMP ";
            string locate_x = x + ",";
            string locate_y = y + ",";
            string file_string = "\"" + filename + "\"\n";

            // Unlike barcode and TEXT, no spaces separate the fields. Example: putbmp(50, 60,
            // "LOGO.BMP") sends PUTBMP 50,60,"LOGO.BMP" followed by \n. The name refers to a file
            // in printer memory, such as one stored earlier with downloadfile.
            szbuf = printer_msg + locate_x + locate_y + file_string;

            byte[] message = Encoding.Default.GetBytes(szbuf);
            Int32 bytecount = message.Length;

            try
            {
                client.Send(message, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 此模組將內建PCX 檔之指定，直接於緩衝區中寫下相關的位元影像資料。為一種標準PCX 格式之纏繞，本版為V2.0 版TSPL2 及AP1120 系列機種標準影像模組。
        /// </summary>
        /// <param name="x">X-座標位置(mm)</param>
        /// <param name="y">Y-座標位置(mm)</param>
        /// <param name="filename">欲使用來自於機體記憶體的之檔案名稱</param>
        /// <returns></returns>
        public void putpcx(int x, int y, string filename)
        {
            string szbuf = "";
            string printer_msg = "PUTPCX ";
            string locate_x = x + ",";
            string locate_y = y + ",";
            string file_string = "\"" + filename + "\"\n";

            // Same layout as putbmp. Example: putpcx(0, 0, "A.PCX") sends PUTPCX 0,0,"A.PCX"
            // followed by \n.
            szbuf = printer_msg + locate_x + locate_y + file_string;

            byte[] message = Encoding.Default.GetBytes(szbuf);
            Int32 bytecount = message.Length;

            try
            {
                client.Send(message, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //連線測試
        public bool EthernetIsConnected()
        {
            // Socket.Connected reports the state as of the most recent send, receive or connect,
            // not a fresh check of the link. Before any openport, client is null and this throws.
            IsConnected = client.Connected;
            return IsConnected;
        }

        public int GetStatus()
        {
            // Sends this three-byte query and turns the first four bytes of the reply into an int.
            // Printer_Status uses the same bytes and the same steps.
            byte[] Command = new byte[3] { 0x1B, 0x21, 0x3F };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {

                throw e;
            }
            // The 500 ms wait is fixed. Reply bytes that arrive later stay queued on the socket,
            // and the next query's Receive reads them first.
            Thread.Sleep(500);
            // Available counts bytes already received and not yet read. When it is 0 the loop body
            // does not run and the buffer stays all zero.
            bytecount = client.Available;
            while (bytecount > 0)
            {
                // Runs at most once because of the break. If more than 1024 bytes were available,
                // a Receive size larger than the buffer would throw ArgumentOutOfRangeException.
                client.Receive(recived, 0, bytecount, SocketFlags.None);
                break;
            }

            // ToInt32 reads bytes 0 to 3 in machine byte order. On a little-endian machine, a
            // single reply byte 0x05 gives 05 00 00 00, which is 5. With no reply the result is 0.
            int iStatus = BitConverter.ToInt32(recived, 0);
            return iStatus;
        }

        /// <summary>
        /// Same as GetStatus(), but waits delay milliseconds instead of 500 before reading the
        /// reply.
        /// </summary>
        public int GetStatus(int delay)
        {
            byte[] Command = new byte[3] { 0x1B, 0x21, 0x3F };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {

                throw e;
            }
            Thread.Sleep(delay);
            bytecount = client.Available;
            while (bytecount > 0)
            {
                client.Receive(recived, 0, bytecount, SocketFlags.None);
                break;
            }

            int iStatus = BitConverter.ToInt32(recived, 0);
            return iStatus;
        }

        /// <summary>
        /// 查詢印表機目前傳回的數值
        /// </summary>
        public int Printer_Status()
        {
            // Same query, wait and conversion as GetStatus(). The two methods return the same
            // value for the same reply.
            byte[] Command = new byte[3] { 0x1B, 0x21, 0x3F };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {

                throw e;
            }
            Thread.Sleep(500);
            bytecount = client.Available;
            while (bytecount > 0)
            {
                client.Receive(recived, 0, bytecount, SocketFlags.None);
                break;
            }

            int iStatus = BitConverter.ToInt32(recived, 0);
            return iStatus;
        }
        /// <summary>
        /// 查詢印表機目前傳回的數值
        /// </summary>
        /// <param name="delay">延遲讀取的時間</param>
        public int Printer_Status(int delay)
        {
            // Same as Printer_Status(), with the caller's delay in place of the fixed 500 ms.
            byte[] Command = new byte[3] { 0x1B, 0x21, 0x3F };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {

                throw e;
            }
            Thread.Sleep(delay);
            bytecount = client.Available;
            while (bytecount > 0)
            {
                client.Receive(recived, 0, bytecount, SocketFlags.None);
                break;
            }

            int iStatus = BitConverter.ToInt32(recived, 0);
            return iStatus;
        }
        /// <summary>
        /// 查詢印表機目前傳回的數值
        /// </summary>
        /// <returns>印表機Printer_Status</returns>
        public byte Printer_Status_Byte()
        {
            // Sends the same query as Printer_Status but returns only the first reply byte, not
            // four bytes combined.
            byte[] Command = new byte[3] { 0x1B, 0x21, 0x3F };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {

                throw e;
            }
            Thread.Sleep(500);
            bytecount = client.Available;
            while (bytecount > 0)
            {
                client.Receive(recived, 0, bytecount, SocketFlags.None);
                break;
            }
            // If no byte arrived within the wait, this is 0. Extra bytes in the reply are read
            // from the socket but discarded.
            return recived[0];
        }
        /// <summary>
        /// 查詢印表機目前傳回的數值
        /// </summary>
        /// <returns>印表機Printer_Status</returns>
        public byte Printer_Status_Byte(int delay)
        {
            // Same as Printer_Status_Byte(), with the caller's delay in place of the fixed 500 ms.
            byte[] Command = new byte[3] { 0x1B, 0x21, 0x3F };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {

                throw e;
            }
            Thread.Sleep(delay);
            bytecount = client.Available;
            while (bytecount > 0)
            {
                client.Receive(recived, 0, bytecount, SocketFlags.None);
                break;
            }
            return recived[0];
        }
        /// <summary>
        /// 查詢印表機目前傳回的數值
        /// </summary>
        /// <returns>印表機Printer_Status</returns>
        public string Printer_Status_String()
        {
            // Sends the same query as Printer_Status and formats the first reply byte as text.
            byte[] Command = new byte[3] { 0x1B, 0x21, 0x3F };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {

                throw e;
            }
            Thread.Sleep(500);
            bytecount = client.Available;
            while (bytecount > 0)
            {
                client.Receive(recived, 0, bytecount, SocketFlags.None);

                break;
            }

            // Formats two uppercase hex digits followed by a space. Example: 0x0A becomes "0A ",
            // and no reply gives "00 ".
            return String.Format("{0:X2} ", recived[0]);
        }
        /// <summary>
        /// 查詢印表機目前傳回的數值
        /// </summary>
        /// <param name="delay">延遲讀取的時間</param>
        /// <returns>印表機Printer_Status</returns>
        public string Printer_Status_String(int delay)
        {
            // Same as Printer_Status_String(), with the caller's delay in place of the fixed 500
            // ms.
            byte[] Command = new byte[3] { 0x1B, 0x21, 0x3F };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {

                throw e;
            }
            Thread.Sleep(delay);
            bytecount = client.Available;
            while (bytecount > 0)
            {
                client.Receive(recived, 0, bytecount, SocketFlags.None);
                break;
            }

            return String.Format("{0:X2} ", recived[0]);
        }
        /// <summary>
        /// 查詢印表機目前所有狀態
        /// </summary>
        /// <returns></returns>
        public string Printer_CompleteStatus()
        {
            // Uses a different three-byte query from Printer_Status and waits twice as long (1000
            // ms) for the longer reply.
            byte[] Command = new byte[3] { 0x1B, 0x21, 0x53 };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {

                throw e;
            }
            Thread.Sleep(1000);
            bytecount = client.Available;

            while (bytecount > 0)
            {
                client.Receive(recived, 0, bytecount, SocketFlags.None);

                break;
            }


            // Decodes all 1024 buffer bytes, not just those received, so the string is padded with
            // '\0' characters. Example: a 30-byte ASCII reply gives 30 visible characters followed
            // by 994 '\0'.
            string strRecived = System.Text.Encoding.UTF8.GetString(recived, 0, recived.Length);
            return strRecived;
        }
        /// <summary>
        /// 查詢印表機目前所有狀態
        /// </summary>
        /// <param name="delay">延遲讀取的時間</param>
        /// <returns></returns>
        public string Printer_CompleteStatus(int delay)
        {
            // Same as Printer_CompleteStatus(), with the caller's delay in place of the fixed 1000
            // ms.
            byte[] Command = new byte[3] { 0x1B, 0x21, 0x53 };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {

                throw e;
            }
            Thread.Sleep(delay);
            bytecount = client.Available;

            while (bytecount > 0)
            {
                client.Receive(recived, 0, bytecount, SocketFlags.None);
                break;
            }


            string strRecived = System.Text.Encoding.UTF8.GetString(recived, 0, recived.Length);
            return strRecived;
        }

        // 下指令 ~!@	
        // 傳回字串 ex.  PEND(0x0D 0x0A) Mileage : 11.4" or 28.96cm(0x0D 0x0A)(0x03)
        /// <summary>		
        /// 查詢印表機走紙馬達的行走里程
        /// </summary>
        /// <returns></returns>
        public string Printer_Mileage()
        {
            // Gets the mileage text after a fixed 1000 ms wait. The reply's CR/LF and trailing
            // 0x03 bytes are kept in the returned string.
            byte[] Command = new byte[3] { 0x7E, 0x21, 0x40 };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {

                throw e;
            }
            Thread.Sleep(1000);
            bytecount = client.Available;

            while (bytecount > 0)
            {
                client.Receive(recived, 0, bytecount, SocketFlags.None);
                break;
            }


            // As in Printer_CompleteStatus, the whole buffer is decoded, so the result always has
            // 1024 characters. Unfilled positions are '\0'.
            string strRecived = System.Text.Encoding.UTF8.GetString(recived, 0, recived.Length);
            return strRecived;
        }
        // 下指令 ~!@	
        // 傳回字串 ex.  PEND(0x0D 0x0A) Mileage : 11.4" or 28.96cm(0x0D 0x0A)(0x03)
        /// <summary>		
        /// 查詢印表機走紙馬達的行走里程
        /// </summary>
        /// <param name="delay">延遲讀取的時間</param>
        /// <returns></returns>
        public string Printer_Mileage(int delay)
        {
            // Same as Printer_Mileage(), with the caller's delay in place of the fixed 1000 ms.
            byte[] Command = new byte[3] { 0x7E, 0x21, 0x40 };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {

                throw e;
            }
            Thread.Sleep(delay);
            bytecount = client.Available;

            while (bytecount > 0)
            {
                client.Receive(recived, 0, bytecount, SocketFlags.None);
                break;
            }

            string strRecived = System.Text.Encoding.UTF8.GetString(recived, 0, recived.Length);
            return strRecived;
        }
        /// <summary>
        /// 查詢印表機的記憶體大小、剩餘記憶體空間(含已暫存印表機內的靜態影像所佔用的記憶體大小)
        /// 傳回字串 ex. PEND(0x0D 0x0A) DRAM=5242880 bytes             (0x0D 0x0A)   FREE=1419209 bytes (0x0D 0x0A)(0x03)
        /// </summary>
        /// <returns></returns>
        public string Printer_Memory()
        {
            // Gets the memory report after a fixed 1000 ms wait. A reply longer than what arrived
            // within that time is cut short, and the remainder stays queued on the socket.
            byte[] Command = new byte[3] { 0x7E, 0x21, 0x41 };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {

                throw e;
            }
            Thread.Sleep(1000);
            bytecount = client.Available;

            while (bytecount > 0)
            {
                client.Receive(recived, 0, bytecount, SocketFlags.None);

                break;
            }

            // Values such as DRAM and FREE have to be parsed by the caller from this padded
            // string. No parsing happens here.
            string strRecived = System.Text.Encoding.UTF8.GetString(recived, 0, recived.Length);
            return strRecived;
        }
        // 傳回字串 ex. PEND(0x0D 0x0A) DRAM=5242880 bytes             (0x0D 0x0A)   FREE=1419209 bytes (0x0D 0x0A)(0x03)
        /// <summary>
        /// 查詢印表機的記憶體大小、剩餘記憶體空間(含已暫存印表機內的靜態影像所佔用的記憶體大小)
        /// </summary>
        /// <param name="delay">延遲讀取的時間</param>
        /// <returns></returns>
        public string Printer_Memory(int delay)
        {
            // Same as Printer_Memory(), with the caller's delay in place of the fixed 1000 ms.
            byte[] Command = new byte[3] { 0x7E, 0x21, 0x41 };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {

                throw e;
            }
            Thread.Sleep(delay);
            bytecount = client.Available;

            while (bytecount > 0)
            {
                client.Receive(recived, 0, bytecount, SocketFlags.None);
                break;
            }

            string strRecived = System.Text.Encoding.UTF8.GetString(recived, 0, recived.Length);
            return strRecived;
        }

        // ~!F	
        // 傳回字串 ex. PEND(0x0D 0x0A) Output=116224634 bytes (0x0D 0x0A)(0x03)
        /// <summary>
        /// 查詢印表機目前累積傳回的檔案大小、剩餘記憶體空間(含已暫存印表機內的靜態影像所佔用的記憶體大小)
        /// </summary>
        /// <returns></returns>
        public string Printer_Files()
        {
            // Sends ~!F and returns the reply after a fixed 1000 ms wait.
            byte[] Command = new byte[3] { 0x7E, 0x21, 0x46 };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {

                throw e;
            }
            Thread.Sleep(1000);
            bytecount = client.Available;

            while (bytecount > 0)
            {
                client.Receive(recived, 0, bytecount, SocketFlags.None);
                break;
            }

            // As in the other text queries, the result includes the PEND prefix, the CR/LF pairs,
            // the 0x03 byte and the '\0' padding.
            string strRecived = System.Text.Encoding.UTF8.GetString(recived, 0, recived.Length);
            return strRecived;
        }
        // ~!F	
        // 傳回字串 ex. PEND(0x0D 0x0A) Output=116224634 bytes (0x0D 0x0A)(0x03)
        /// <summary>
        /// 查詢印表機目前累積傳回的檔案大小、剩餘記憶體空間(含已暫存印表機內的靜態影像所佔用的記憶體大小)
        /// </summary>
        /// <param name="delay">延遲讀取的時間</param>
        /// <returns></returns>
        public string Printer_Files(int delay)
        {
            // Same as Printer_Files(), with the caller's delay in place of the fixed 1000 ms.
            byte[] Command = new byte[3] { 0x7E, 0x21, 0x46 };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch (Exception e)
            {

                throw e;
            }
            Thread.Sleep(delay);
            bytecount = client.Available;

            while (bytecount > 0)
            {
                client.Receive(recived, 0, bytecount, SocketFlags.None);
                break;
            }

            string strRecived = System.Text.Encoding.UTF8.GetString(recived, 0, recived.Length);
            return strRecived;
        }
        // ~!I	
        // 傳回字串 ex. PEND(0x0D 0x0A) Code Page 850(0x0D 0x0A)(0x03)
        /// <summary>
        /// 查詢印表機目前的字碼頁設定
        /// </summary>
        /// <returns></returns>
        public string Printer_Codepage()
        {
            // Sends ~!I. As in the queries above, a failed send reaches the caller as an exception.
            byte[] Command = new byte[3] { 0x7E, 0x21, 0x49 };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch
            {
                // A bare throw keeps the exception's original stack trace, unlike the "throw e"
                // used in the methods above.
                throw;
            }
            Thread.Sleep(1000);
            bytecount = client.Available;

            while (bytecount > 0)
            {
                client.Receive(recived, 0, bytecount, SocketFlags.None);
                break;
            }

            // The code page name is embedded in the reply text shown above. The caller extracts it
            // from this padded string.
            string strRecived = System.Text.Encoding.UTF8.GetString(recived, 0, recived.Length);
            return strRecived;
        }
        // ~!I	
        // 傳回字串 ex. PEND(0x0D 0x0A) Code Page 850(0x0D 0x0A)(0x03)
        /// <summary>
        /// 查詢印表機目前的字碼頁設定
        /// </summary>
        /// <param name="delay">延遲讀取的時間</param>
        /// <returns></returns>
        public string Printer_Codepage(int delay)
        {
            // Same as Printer_Codepage(), with the caller's delay in place of the fixed 1000 ms.
            byte[] Command = new byte[3] { 0x7E, 0x21, 0x49 };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch
            {
                throw;
            }
            Thread.Sleep(delay);
            bytecount = client.Available;

            while (bytecount > 0)
            {
                client.Receive(recived, 0, bytecount, SocketFlags.None);
                break;
            }

            string strRecived = System.Text.Encoding.UTF8.GetString(recived, 0, recived.Length);
            return strRecived;
        }
        // ~!T	
        // 傳回字串 ex. PEND(0x0D 0x0A)Printer Model :(0x0D 0x0A)(0x03)
        /// <summary>
        /// 查詢印表機名稱(Default:無）
        /// </summary>
        /// <returns></returns>
        public string Printer_Name()
        {
            // Sends ~!T. Send errors reach the caller as in Printer_Codepage. The example reply above
            // has nothing after "Printer Model :" when no name is set.
            byte[] Command = new byte[3] { 0x7E, 0x21, 0x54 };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch
            {
                throw;
            }
            Thread.Sleep(1000);
            bytecount = client.Available;

            while (bytecount > 0)
            {
                client.Receive(recived, 0, bytecount, SocketFlags.None);
                break;
            }

            // As with the other queries, the string is the full 1024-byte buffer decoded as UTF-8.
            // With no reply it consists only of '\0' characters.
            string strRecived = System.Text.Encoding.UTF8.GetString(recived, 0, recived.Length);
            return strRecived;

        }
        // ~!T	
        // 傳回字串 ex. PEND(0x0D 0x0A)Printer Model :(0x0D 0x0A)(0x03)
        /// <summary>
        /// 查詢印表機名稱(Default:無）
        /// </summary>
        /// <param name="delay">延遲讀取的時間</param>
        /// <returns></returns>
        public string Printer_Name(int delay)
        {
            // Same as Printer_Name(), with the caller's delay in place of the fixed 1000 ms.
            byte[] Command = new byte[3] { 0x7E, 0x21, 0x54 };
            byte[] recived = new byte[1024];
            int bytecount = Command.Length;
            try
            {
                client.Send(Command, 0, bytecount, SocketFlags.None);
            }
            catch
            {
                throw;
            }
            Thread.Sleep(delay);
            bytecount = client.Available;

            while (bytecount > 0)
            {
                client.Receive(recived, 0, bytecount, SocketFlags.None);
                break;
            }

            string strRecived = System.Text.Encoding.UTF8.GetString(recived, 0, recived.Length);
            return strRecived;
        }

    }


}
