/*
 * Drives a label printer over a Bluetooth RFCOMM socket by writing command text or raw bytes and
 * reading short replies. A caller first opens the link with openport or openport_without_security,
 * which store the socket's output and input streams; the command and query methods then write
 * through those streams, and most of them return "-1" when either stream is null. Label and setup
 * methods build CRLF-terminated command text and write it as UTF-8, while the file and image
 * methods read a file or bitmap from the device and send a header followed by raw or hex-encoded
 * data. Query methods write a short request, sleep for a fixed or caller-given delay, drain the
 * reply into the shared static readBuf and turn it into a string. Most command methods report the
 * result as the string "1" or "-1" rather than by throwing.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.Linq;
using Android.Bluetooth;
using Java.IO;
using Java.Util;
using Java.Lang;
using Android.Graphics;
using Boolean = System.Boolean;
using String = System.String;
using Thread = System.Threading.Thread;
using StringBuilder = System.Text.StringBuilder;
using IOException = Java.IO.IOException;

namespace obrovio
{
	/// <summary>
	/// Wraps one Bluetooth socket and its two streams per instance. Nothing here serializes calls,
	/// so a query and a command issued from different threads would share the same streams and the
	/// same static reply buffer.
	/// </summary>
	public class bluetooth
	{
		/// <summary>
		/// Service record UUID handed to both connect methods to select the RFCOMM service on the
		/// remote device; it is static, so every instance connects to the same service.
		/// </summary>
		private static UUID MY_UUID =UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");
		/// <summary>
		/// Assigned by the open methods and closed by closeport; it stays null until an open method
		/// gets as far as creating the socket.
		/// </summary>
		private BluetoothSocket btSocket;
		private BluetoothAdapter mBluetoothAdapter = null;
		/// <summary>
		/// OutStream and InStream are set only after Connect succeeds, and the "== null" checks
		/// throughout the class use them as the test for an open link.
		/// </summary>
		private Stream OutStream = null;
		private Stream InStream = null;
		/// <summary>
		/// Public flag set true by the open methods once the adapter is enabled and set false by
		/// closeport; none of the send or query methods read it.
		/// </summary>
		public Boolean IsConnected = false;
		/// <summary>
		/// Reply buffer used by every query method; it is static, so all instances share it, and
		/// each query replaces it with a fresh zeroed 1024-byte array before reading.
		/// </summary>
		private static byte[] readBuf = new byte[1024];
		/// <summary>
		/// Only its Length (1024) is used, as the byte count passed to each Read into readBuf.
		/// </summary>
		private byte[] buffer =new  byte[1024];
		/// <summary>
		/// Last status text matched by status(); it survives between calls, so a reply that matches
		/// no known frame returns the previous text, or an empty string if nothing has matched yet.
		/// </summary>
		private string printerstatus_string = "";

		/// <summary>
		/// Connects to the device at the given hardware address over a secure RFCOMM socket and
		/// returns "1" on success or "-1" when the adapter is off, the socket cannot be created or
		/// the connect fails.
		/// </summary>
		public String openport (string address)
		{
			BluetoothDevice _device = null;
			BluetoothAdapter adapter = null;
			adapter = BluetoothAdapter.DefaultAdapter;
			if (adapter.IsEnabled)
			{
				// The flag is set as soon as the adapter is enabled, before any socket is created
				// or connected, so it does not by itself show that Connect succeeded.
				IsConnected = true;
			}
			else
			{
				System.Diagnostics.Debug.WriteLine("No Bluetooth adapter found.");
				IsConnected = false;
				return "-1";
			}
			// Only builds a device object from the address string; no radio traffic happens until
			// Connect.
			_device = adapter.GetRemoteDevice(address);
			try
			{
				btSocket = _device.CreateRfcommSocketToServiceRecord(MY_UUID);
			}
			catch(IOException ex)
			{
				return "-1";
			}
			// Discovery is cancelled before connecting because an active device scan slows an
			// RFCOMM connection down.
			adapter.CancelDiscovery();
			try
			{
				// Connect blocks until the link is up or fails, and the streams are stored only
				// after it returns; a failed connect therefore leaves OutStream and InStream as
				// they were (null on a first attempt).
				btSocket.Connect();
				OutStream = btSocket.OutputStream;
				InStream = btSocket.InputStream;
				return "1";
			}
			catch(IOException ex)
			{
				btSocket.Close();
				return "-1";
			}
		}

		/// <summary>
		/// Same sequence as openport, but the socket is created with the insecure variant, which
		/// does not require an authenticated link key with the remote device.
		/// </summary>
		public String openport_without_security (string address)
		{
			BluetoothDevice _device = null;
			BluetoothAdapter adapter = null;
			adapter = BluetoothAdapter.DefaultAdapter;
			if (adapter.IsEnabled)
			{
				IsConnected = true;
			}
			else
			{
				System.Diagnostics.Debug.WriteLine("No Bluetooth adapter found.");
				IsConnected = false;
				return "-1";
			}
			_device = adapter.GetRemoteDevice(address);
			try
			{
				// This is the only line that differs from openport.
				btSocket = _device.CreateInsecureRfcommSocketToServiceRecord(MY_UUID);  
			}
			catch(IOException ex)
			{
				return "-1";
			}
			adapter.CancelDiscovery();
			try
			{
				btSocket.Connect();
				OutStream = btSocket.OutputStream;
				InStream = btSocket.InputStream;
				return "1";
			}
			catch(IOException ex)
			{
				btSocket.Close();
				return "-1";
			}
		}

		/// <summary>
		/// Waits 1500 ms so earlier writes have time to go out, then closes the socket. It returns
		/// "-1" when the socket reports it is not connected or Close throws, and "1" otherwise.
		/// </summary>
		public String closeport ()
		{
			Thread.Sleep (1500);
			if (btSocket != null && btSocket.IsConnected)
			{
				try
				{
					// IsConnected is cleared before Close, so it reads false even when Close then
					// throws and "-1" is returned.
					IsConnected = false;
					btSocket.Close();
				}
				catch (IOException ex)
				{
					return "-1";
				}
				// Short pause after closing before returning to the caller.
				Thread.Sleep (100);
			}
			else
			{
				return "-1";
			}
			return "1";
		}

		/// <summary>
		/// Same as closeport() but waits the caller's delay in milliseconds instead of 1500 before
		/// checking and closing the socket.
		/// </summary>
		public String closeport (int delay)
		{
			Thread.Sleep (delay);
			if (btSocket != null && btSocket.IsConnected)
			{
				try
				{
					IsConnected = false;
					btSocket.Close();
				}
				catch (IOException ex)
				{
					return "-1";
				}
				Thread.Sleep (100);
			}
			else
			{
				return "-1";
			}
			return "1";
		}

		/// <summary>
		/// Sends a string as-is, encoded with Encoding.Default rather than the UTF-8 used by the
		/// label command builders; the caller supplies any CRLF terminators. Returns "1" when the
		/// write completes and "-1" on an IOException.
		/// </summary>
		public String sendcommand (string message)
		{
			byte[] msgBuffer = System.Text.Encoding.Default.GetBytes(message);
			try
			{
				OutStream.Write(msgBuffer, 0, msgBuffer.Length);
				return "1";
			}
			catch (IOException ex)
			{
				return "-1";
			}
		}

		/// <summary>
		/// Sends a string encoded with code page 950. Returns "-1" when either stream is null, when
		/// the encoding step throws the caught exception type, or when the write fails.
		/// </summary>
		public String sendcommandBig5 (string message)
		{
			if(OutStream == null || InStream == null)
			{
				return "-1";
			}
			byte[] msgBuffer =null;
			try
			{
				msgBuffer = System.Text.Encoding.GetEncoding(950).GetBytes(message);
			}
			catch (System.NotSupportedException ex)
			{
				return "-1";
			}
			try
			{
				OutStream.Write(msgBuffer, 0, msgBuffer.Length);
				return "1";
			}
			catch (IOException ex)
			{
				return "-1";
			}
		}

		/// <summary>
		/// Sends a string encoded as UTF-8, for text the printer should receive as multi-byte
		/// characters. Returns "-1" when either stream is null or a caught exception occurs.
		/// </summary>
		public String sendcommandUTF8 (string message)
		{
			if(OutStream == null || InStream == null)
			{
				return "-1";
			}
			byte[] msgBuffer = null;
			try
			{
				msgBuffer = System.Text.Encoding.UTF8.GetBytes(message);
			}
			catch (UnsupportedEncodingException ex)
			{
				return "-1";
			}
			try
			{
				OutStream.Write(msgBuffer, 0, msgBuffer.Length);
				return "1";
			}
			catch (IOException ex)
			{
				return "-1";
			}
		}

		/// <summary>
		/// Writes the bytes unchanged; sendpicture uses this overload for the bitmap data that
		/// follows its BITMAP header.
		/// </summary>
		public String sendcommand (byte[] message)
		{
			if(OutStream == null || InStream == null)
			{
				return "-1";
			}
			try
			{
				OutStream.Write(message, 0, message.Length);
				return "1";
			}
			catch (IOException ex)
			{
				return "-1";
			}
		}

		/// <summary>
		/// Builds four CRLF-terminated lines for label size, speed, density and sensor and writes
		/// them in one UTF-8 write. For example setup(40, 30, 4, 8, 0, 2, 0) sends "SIZE 40 mm, 30
		/// mm", "SPEED 4", "DENSITY 8" and "GAP 2 mm, 0 mm", each followed by CRLF.
		/// </summary>
		public String setup (int width,int height,int speed,int density,int sensor,int sensor_distance,int sensor_offset)
		{
			string config = "";
			string size = string.Concat("SIZE ",width," mm, ",height," mm");
			string Speed = string.Concat("SPEED ",speed);
			string Density = string.Concat("DENSITY ",density);
			string Sensor = "";
			// sensor 0 chooses a GAP line and 1 a BLINE line; any other value leaves Sensor empty,
			// so the fourth line is an empty CRLF.
			if (sensor == 0)
			{
				Sensor = string.Concat("GAP ",sensor_distance," mm, ",sensor_offset," mm");
			}
			else if (sensor == 1)
			{
				Sensor = string.Concat("BLINE ",sensor_distance," mm, ",sensor_offset," mm");
			}
			config = size + "\r\n" + Speed + "\r\n" + Density + "\r\n" + Sensor + "\r\n";
			byte[] msgBuffer = System.Text.Encoding.UTF8.GetBytes(config);
			if (OutStream == null || InStream == null){
				return "-1";
			}
			try
			{
				OutStream.Write(msgBuffer, 0, msgBuffer.Length);
			}
			catch (IOException ex)
			{
				return "-1";
			}
			return "1";
		}

		/// <summary>
		/// Sends the single line "CLS" followed by CRLF; returns "-1" when either stream is null or
		/// the write fails.
		/// </summary>
		public String clearbuffer()
		{
			string cls = "CLS\r\n";
			byte[] msgBuffer = System.Text.Encoding.UTF8.GetBytes(cls);
			if(OutStream == null || InStream == null){
				return "-1";
			}
			try
			{
				OutStream.Write(msgBuffer, 0, msgBuffer.Length);
			}
			catch (IOException ex)
			{
				return "-1";
			}
			return "1";
		}

		/// <summary>
		/// Builds one BARCODE line with the position, quoted type, height, human-readable flag,
		/// rotation, narrow and wide widths, and quoted data. For example barcode(50, 100, "128",
		/// 70, 1, 0, 2, 2, "ABC") sends BARCODE 50,100 ,"128" ,70 ,1 ,0 ,2 ,2 ,"ABC" plus CRLF.
		/// </summary>
		public String barcode (int x,int y,string type,int height,int human_readable,int rotation,int narrow, int wide, string word)
		{
			string config = "";
			string s ="BARCODE ";
			string xy = string.Concat(x,",",y);
			// Only type and word are wrapped in double quotes; the numeric fields are sent as bare
			// decimal text.
			string t = "\"" + type + "\"";
			string h = string.Concat(height);
			string hr = string.Concat(human_readable);
			string r = string.Concat(rotation);
			string n = string.Concat(narrow);
			string w = string.Concat(wide);
			string d = "\"" + word + "\"";
			
			// Fields are joined with a space before each comma, and x and y are joined by a plain
			// comma as one field.
			config = s+xy+" ,"+t+" ,"+h+" ,"+hr+" ,"+r+" ,"+n+" ,"+w+" ,"+d+"\r\n";
			byte[] msgBuffer =System.Text.Encoding.UTF8.GetBytes(config);
			if(OutStream == null || InStream == null){
				return "-1";
			}
			try
			{
				OutStream.Write(msgBuffer, 0, msgBuffer.Length);
			}
			catch (IOException ex)
			{
				return "-1";
			}
			return "1";
		}

		/// <summary>
		/// Builds one TEXT line with the position, quoted font size name, rotation, x and y scale
		/// factors, and quoted text. For example printerfont(100, 50, "3", 0, 1, 1, "Hi") sends
		/// TEXT 100,50 ,"3" ,0 ,1 ,1 ,"Hi" plus CRLF.
		/// </summary>
		public String printerfont (int x,int y, string size,int rotation,int x_multiplication,int y_multiplication,string word)
		{
			string config = "";
			string s ="TEXT ";
			string xy = string.Concat(x,",",y);
			string si = "\"" + size + "\"";
			string r = string.Concat(rotation);
			string xm =string.Concat(x_multiplication);
			string ym = string.Concat(y_multiplication);
			string d = "\"" + word + "\"";
			
			config = s+xy+" ,"+si+" ,"+r+" ,"+xm+" ,"+ym+" ,"+d+"\r\n";
			byte[] msgBuffer = System.Text.Encoding.UTF8.GetBytes(config);
			if(OutStream == null || InStream == null){
				return "-1";
			}
			try
			{
				OutStream.Write(msgBuffer, 0, msgBuffer.Length);
			}
			catch (IOException ex)
			{
				return "-1";
			}
			return "1";
		}

		/// <summary>
		/// Sends a PRINT line with both counts, for example printlabel(2, 1) sends "PRINT 2, 1"
		/// plus CRLF. The command is built and encoded before the stream check, so a null stream
		/// only skips the write.
		/// </summary>
		public String printlabel (int quantity,int copy)
		{
			string p = "";
			p = "PRINT " + quantity + ", " + copy + "\r\n";
			byte[] msgBuffer = System.Text.Encoding.UTF8.GetBytes(p);
			if(OutStream == null || InStream == null){
				return "-1";
			}
			try{
				OutStream.Write(msgBuffer, 0, msgBuffer.Length);
			}
			catch (IOException ex){
				return "-1";
			}
			return "1";
		}

		/// <summary>
		/// Sends the single line "FORMFEED" followed by CRLF.
		/// </summary>
		public String formfeed ()
		{
			string p = "";
			p = "FORMFEED\r\n";
			byte[] msgBuffer = System.Text.Encoding.UTF8.GetBytes(p);
			if(OutStream == null || InStream == null){
				return "-1";
			}
			try{
				OutStream.Write(msgBuffer, 0, msgBuffer.Length);
			}
			catch (IOException ex){
				return "-1";
			}
			return "1";
		}

		/// <summary>
		/// Sends the line "SET TEAR OFF" followed by CRLF.
		/// </summary>
		public String nobackfeed ()
		{
			string p = "";
			p = "SET TEAR OFF\r\n";
			byte[] msgBuffer = System.Text.Encoding.UTF8.GetBytes(p);
			if(OutStream == null || InStream == null){
				return "-1";
			}
			try{
				OutStream.Write(msgBuffer, 0, msgBuffer.Length);
			} catch (IOException ex){
				return "-1";
			}
			return "1";
		}

		/// <summary>
		/// Queries the printer name with the three-character request "~!T", waits a fixed 1000 ms
		/// and returns the reply decoded with Encoding.Default. It returns "-1" when either stream
		/// is null or a write or read throws an IOException.
		/// </summary>
		public String printername ()
		{
			string id = "~!T";
			byte[] msgBuffer = System.Text.Encoding.UTF8.GetBytes(id);
			// A fresh zeroed buffer ensures bytes from an earlier reply cannot appear in this one.
			readBuf = new byte[1024];
			int bytes = 0;
			int begin = 0;
			string return_id;
			if(OutStream == null || InStream == null){
				return_id = "-1"; 
			}
			else{
				try{
					OutStream.Write(msgBuffer, 0, msgBuffer.Length);
				}
				catch (IOException ex1){
					return_id = "-1"; 
					return return_id;
				}
				// The printer gets this long to answer before the read starts; replies arriving
				// later are not collected.
				Thread.Sleep(1000);
				while(true){
					try{
						// One read takes the reply that arrived during the wait; a second read would
						// block, as the stream waits for more data.
						bytes = InStream.Read(readBuf, begin, buffer.Length);
					} 
					catch (IOException ex2){
						return_id = "-1"; 
						break;
					}
					// The whole 1024-byte buffer is decoded, so positions the reply did not fill
					// come through as zero characters at the end of the returned string.
					string k =System.Text.Encoding.Default.GetString(readBuf);
					return_id = k;  
					break;
				}
			}
			return return_id;
		}

		/// <summary>
		/// Reads a whole file from the device's Download folder and writes its bytes straight to
		/// the printer with no header. Any exception, including a missing file or a null stream, is
		/// caught and returns "-1".
		/// </summary>
		public String sendfile (string filename)
		{
			try
			{
				// Only a bare file name is joined to the fixed folder path; a name containing
				// slashes reaches into subfolders.
				FileInputStream read_file = new FileInputStream("/sdcard/Download/"+filename);
				// The buffer is sized from Available(), which gives the number of bytes the file
				// stream reports as readable without blocking.
				byte[] send_filebuffer =new  byte[read_file.Available()];
				// Read fills the buffer from the start on each pass and the loop ends when Read
				// returns -1 at end of file, or 0 for an empty file. The file is closed before the
				// write, so a failed write does not leave it open.
				while ((read_file.Read(send_filebuffer)) > 0)
				{
				}
				read_file.Close();
				OutStream.Write(send_filebuffer, 0, send_filebuffer.Length);
			}
			catch (System.Exception ex)
			{
				return "-1";
			}
			return "1";
		}

		/// <summary>
		/// Sends a stored-file download: a DOWNLOAD header naming the file and its byte count, then
		/// the raw file bytes. For a 1200-byte "logo.pcx" the header is DOWNLOAD F,"logo.pcx",1200,
		/// with no CRLF, and the 1200 bytes follow it directly.
		/// </summary>
		public String downloadpcx (string filename)
		{
			if(OutStream == null || InStream == null){
				return "-1";
			}
			try{
				FileInputStream read_file = new FileInputStream("/sdcard/Download/"+filename);
				byte[] send_filebuffer =new  byte[read_file.Available()];
				// The byte count written into the header comes from the buffer length, so it
				// matches exactly the number of data bytes written next.
				string download = "DOWNLOAD F,\"" + filename + "\"," + send_filebuffer.Length + "," ;
				byte[] msgBuffer =System.Text.Encoding.Default.GetBytes(download);
				while ((read_file.Read(send_filebuffer)) > 0){
				}
				read_file.Close();
				// The header must go out before the data, as the printer reads the count from it
				// to know how many following bytes belong to the file.
				OutStream.Write(msgBuffer, 0, msgBuffer.Length);
				OutStream.Write(send_filebuffer, 0, send_filebuffer.Length);
			}
			catch (System.Exception ex){
				return "-1";
			}
			return "1";
		}

		/// <summary>
		/// Same framing as downloadpcx: a DOWNLOAD F header with the file name and byte count, then
		/// the raw bytes; the file type plays no part in what is sent.
		/// </summary>
		public String downloadbmp (string filename)
		{
			if(OutStream == null || InStream == null){
				return "-1";
			}
			try{
				FileInputStream read_file = new FileInputStream("/sdcard/Download/"+filename);
				byte[] send_filebuffer = new byte[read_file.Available()];
				// Example: a 3000-byte "mark.bmp" produces DOWNLOAD F,"mark.bmp",3000, followed by
				// its 3000 bytes.
				string download = "DOWNLOAD F,\"" + filename + "\"," + send_filebuffer.Length + ",";
				byte[] msgBuffer =System.Text.Encoding.Default.GetBytes(download);
				while((read_file.Read(send_filebuffer)) > 0)
				{
				}
				read_file.Close();
				OutStream.Write(msgBuffer, 0, msgBuffer.Length);
				OutStream.Write(send_filebuffer, 0,send_filebuffer.Length);
			}
			catch (System.Exception ex){
				return "-1";
			}
			return "1";
		}

		/// <summary>
		/// Same framing as downloadpcx and downloadbmp, applied to a font file; the printer stores
		/// it under the given name.
		/// </summary>
		public String downloadttf (string filename)
		{
			if(OutStream == null || InStream == null){
				return "-1";
			}
			try{
				FileInputStream read_file = new FileInputStream("/sdcard/Download/"+filename);
				byte[] send_filebuffer = new byte[read_file.Available()];
				string download = "DOWNLOAD F,\"" + filename + "\"," + send_filebuffer.Length + "," ;
				byte[] msgBuffer =System.Text.Encoding.Default.GetBytes(download);
				while((read_file.Read(send_filebuffer)) > 0)
				{
				}
				read_file.Close();
				OutStream.Write(msgBuffer, 0, msgBuffer.Length);
				OutStream.Write(send_filebuffer, 0, send_filebuffer.Length);
			}
			catch (System.Exception ex)
			{
				return "-1";
			}
			return "1";
		}

		/// <summary>
		/// Converts an image file to a 1-bit raster and sends it as a BITMAP command at (x, y). The
		/// image goes through bitmap2Gray and then gray2Binary, so only pure black and white pixels
		/// reach the packing loop. Exceptions are not caught: a path BitmapFactory cannot decode
		/// yields null, and the grayscale step then throws.
		/// </summary>
		private void sendpicture (int x_coordinates,int y_coordinates,string path)
		{
			Bitmap imagefile = null;
			Bitmap gray = null;
			Bitmap binary = null;
			BitmapFactory.Options options = new BitmapFactory.Options();
			options.InPurgeable = true;
			options.InPreferredConfig = Bitmap.Config.Argb8888;
			imagefile = BitmapFactory.DecodeFile(path, options); 
			gray = bitmap2Gray(imagefile);
			binary =gray2Binary(gray);
			string x = System.Convert.ToString(x_coordinates);
			string y = System.Convert.ToString(y_coordinates);
			// Width in bytes, rounding up to whole bytes: a 10-pixel-wide image needs (10 + 7) / 8
			// = 2 bytes per row.
			string mode = System.Convert.ToString((binary.Width + 7) / 8);
			string h = System.Convert.ToString( binary.Height);
			string c = System.Convert.ToString( 0);
			// Header layout is x, y, width in bytes, height in dots, mode 0, each followed by a
			// comma, with the data bytes appended straight after the last comma.
			string command = "BITMAP "+x+","+y+","+mode+","+h+","+c+",";
			// One bit per pixel with every row padded to whole bytes, e.g. a 10 by 4 image gives 2
			// * 4 = 8 bytes.
			byte[] source_buffer = new byte[((binary.Width + 7) /8) * binary.Height];
			int row_bytes =(binary.Width + 7) / 8;
			int column_bytes = binary.Width;
			int row_length =binary.Height;
			for(int i=0;i<(row_length*row_bytes);i++)
			{
				// Every bit starts at 1, so white and padding bits stay 1 and only black pixels
				// are flipped to 0 below.
				source_buffer[i] = 0xFF;
			}
			for (int j = 0; j < row_length; j++)
			{
				for (int k = 0; k < column_bytes; k++)
				{
					// k walks columns (x) and j walks rows (y); GetPixel takes x first.
					int pixel = binary.GetPixel(k, j);
					int redValue = Android.Graphics.Color.GetRedComponent(pixel);
					int greenValue = Android.Graphics.Color.GetGreenComponent(pixel);
					int blueValue = Android.Graphics.Color.GetBlueComponent(pixel);
					// After gray2Binary each pixel is pure black or white, so the average is 0
					// only for black and 255 for white.
					int grayValue = (redValue + greenValue + blueValue) / 3;
					if(grayValue == 0)
					{
						// Flips the pixel's bit inside its row, most significant bit first. For
						// width 10 and pixel (k = 9, j = 3): row bytes are 2, index 3 * 2 + 9 / 8
						// = 7, mask 0x80 >> 1 = 0x40.
						source_buffer[j * ((column_bytes + 7) / 8) + k/8] ^= (byte)(0x80 >> (k%8)); 
					}
				}
			}
			// Header, raster and closing CRLF go out as three writes, and their "1" or "-1"
			// results are not returned to the caller.
			sendcommand(command);
			sendcommand(source_buffer);
			sendcommand("\r\n");
		}

		/// <summary>
		/// Same image conversion as sendpicture, but the raster is sent as uppercase hex text after
		/// an EG command and bits use the opposite sense: black pixels become 1 and white pixels 0.
		/// Exceptions from decoding or conversion reach the caller.
		/// </summary>
		public void sendpicture_CPCL (int x_coordinates,int y_coordinates,string path)
		{
			Bitmap imagefile = null;
			Bitmap gray = null;
			Bitmap binary = null;
			BitmapFactory.Options options = new BitmapFactory.Options();
			options.InPurgeable = true;
			options.InPreferredConfig = Bitmap.Config.Argb8888;
			imagefile = BitmapFactory.DecodeFile(path, options); 
			gray = bitmap2Gray(imagefile);
			binary =gray2Binary(gray);
			string x = System.Convert.ToString(x_coordinates);
			string y = System.Convert.ToString(y_coordinates);
			string mode =System.Convert.ToString((binary.Width + 7) / 8);
			string h =System.Convert.ToString( binary.Height);
			// Field order here is width in bytes, height, x, y, separated by spaces, with a
			// trailing space before the hex data.
			string command = "EG "+mode+" "+h+" "+x+" "+y+" " ;
			byte[] source_buffer = new byte[((binary.Width + 7) /8) * binary.Height];
			int row_bytes =(binary.Width + 7) / 8;
			int column_bytes = binary.Width;
			int row_length =binary.Height;
			for(int i=0;i<(row_length*row_bytes);i++)
			{
				// Every bit starts at 0, so white and padding bits stay 0 and black pixels are set
				// to 1 by the XOR below.
				source_buffer[i] = 0x00;
			}
			for (int j = 0; j < row_length; j++)
			{
				for (int k = 0; k < column_bytes; k++)
				{
					int pixel =binary.GetPixel(k, j);
					int redValue = Android.Graphics.Color.GetRedComponent(pixel);
					int greenValue = Android.Graphics.Color.GetGreenComponent(pixel);
					int blueValue = Android.Graphics.Color.GetBlueComponent(pixel);
					int grayValue = (redValue + greenValue + blueValue) / 3;
					if(grayValue == 0)
					{
						source_buffer[j * ((column_bytes + 7) / 8) + k/8] ^= (byte) (0x80 >> (k%8)); 
					}
				}
			}
			// Each raster byte becomes two hex digits, so a 16 by 2 image (4 bytes) becomes 8
			// characters, e.g. bytes 0x0F, 0xA0 become "0fa0" and then "0FA0" after ToUpper.
			string str = byteArrayToHex(source_buffer);
			sendcommand(command);
			sendcommand(str.ToUpper());
			sendcommand("\r\n");
		}

		/// <summary>
		/// Renders each byte as two lower-case hex digits in array order; an empty array gives an
		/// empty string. Masking with 0xff keeps the value in 0 to 255 once the byte is widened to
		/// int.
		/// </summary>
		public static string byteArrayToHex(byte[] a)
		{
			StringBuilder sb = new StringBuilder(a.Length * 2);
			foreach(byte b in a)
				sb.Append(String.Format("{0:x2}", b & 0xff));
			return sb.ToString();
		}

		/// <summary>
		/// Draws the source through a zero-saturation color filter onto a new bitmap of the same
		/// size, returning a grayscale copy and leaving the source unchanged.
		/// </summary>
		public Bitmap bitmap2Gray(Bitmap bmSrc)
		{
			int width = bmSrc.Width;
			int height = bmSrc.Height;
			Bitmap bmpGray = null;
			// RGB565 keeps no alpha channel, so transparency is dropped in the gray copy.
			bmpGray = Bitmap.CreateBitmap(width, height, Bitmap.Config.Rgb565);
			Canvas c = new Canvas(bmpGray);
			Paint paint = new Paint();
			ColorMatrix cm = new ColorMatrix();
			// Saturation 0 makes the color matrix map each pixel to a gray level with equal red,
			// green and blue.
			cm.SetSaturation(0);
			ColorMatrixColorFilter f = new ColorMatrixColorFilter(cm);
			paint.SetColorFilter(f);
			c.DrawBitmap(bmSrc, 0, 0, paint);
			return bmpGray;
		}

		/// <summary>
		/// Returns a mutable ARGB copy in which every pixel is set to pure black or pure white by a
		/// weighted gray threshold. The input bitmap is not modified.
		/// </summary>
		public Bitmap gray2Binary(Bitmap graymap)
		{
			int width = graymap.Width;
			int height = graymap.Height;
			Bitmap binarymap = null;
			// Copy with mutable set to true so SetPixel can write into it; the gray source itself
			// may not be mutable.
			binarymap =graymap.Copy(Android.Graphics.Bitmap.Config.Argb8888, true);
			for (int i = 0; i < width; i++)
			{
				for (int j = 0; j < height; j++)
				{
					int col = binarymap.GetPixel(i, j);
					long alpha = col & 0xFF000000;
					int red = (col & 0x00FF0000) >> 16;
					int green = (col & 0x0000FF00) >> 8;
					int blue = (col & 0x000000FF);
					// Weighted luminance with the threshold at 127: for red 200, green 100, blue
					// 50 the value is 60 + 59 + 5.5 = 124.5, truncated to 124, so the pixel
					// becomes black.
					int gray = (int)(red * 0.3 + green * 0.59 + blue * 0.11);
					if (gray <= 127)
					{
						gray = 0;
						binarymap.SetPixel(i, j, Android.Graphics.Color.Black);
					}
					else
					{
						gray = 255;
						binarymap.SetPixel(i, j, Android.Graphics.Color.White);
					}
				}
			}
			return binarymap;
		}

		/// <summary>
		/// Same name query as printername() but waits the caller's delay in milliseconds instead of
		/// 1000 before reading; status calls it with 250 or its own first delay.
		/// </summary>
		public String printername (int delay)
		{
			string id = "~!T";
			byte[] msgBuffer = System.Text.Encoding.UTF8.GetBytes(id);
			readBuf = new byte[1024];
			int bytes = 0;
			int begin = 0;
			string return_id;
			if(OutStream == null || InStream == null){
				return_id = "-1"; 
			}
			else{
				try{
					OutStream.Write(msgBuffer, 0, msgBuffer.Length);
				}
				catch (IOException ex1){
					return_id = "-1"; 
					return return_id;
				}
				Thread.Sleep(delay);
				while(true){
					try{
						bytes = InStream.Read(readBuf, begin, buffer.Length);
					} 
					catch (IOException ex2){
						return_id = "-1"; 
						break;
					}
					string k =System.Text.Encoding.Default.GetString(readBuf);
					return_id = k;  
					break;
				}
			}
			return return_id;
		}

		/// <summary>
		/// Sends the request "~!A", waits 1000 ms and returns the decoded 1024-byte reply buffer,
		/// or "-1" when either stream is null or an IOException occurs.
		/// </summary>
		public String printermemory ()
		{
			string memory = "~!A";
			byte[] msgBuffer =System.Text.Encoding.UTF8.GetBytes(memory);
			readBuf = new byte[1024];
			int bytes = 0;
			int begin = 0;
			string return_memory;
			if(OutStream == null || InStream == null){
				return_memory = "-1"; 
			}
			else{
				try{
					OutStream.Write(msgBuffer, 0, msgBuffer.Length);
				}
				catch (IOException ex1){
					return_memory = "-1"; 
					return return_memory;
				}
				Thread.Sleep(1000);
				while(true){
					try{
						bytes = InStream.Read(readBuf, begin, buffer.Length);
					} 
					catch (IOException ex2){
						return_memory = "-1"; 
						break;
					}
					string k =System.Text.Encoding.Default.GetString(readBuf);
					return_memory = k;  
					break;
				}
			}
			return return_memory;
		}

		/// <summary>
		/// Same memory query with the wait set by the caller in milliseconds.
		/// </summary>
		public String printermemory (int delay)
		{
			string memory = "~!A";
			byte[] msgBuffer = System.Text.Encoding.UTF8.GetBytes(memory);
			readBuf = new byte[1024];
			int bytes = 0;
			int begin = 0;
			string return_memory;
			if(OutStream == null || InStream == null){
				return_memory = "-1"; 
			}
			else{
				try{
					OutStream.Write(msgBuffer, 0, msgBuffer.Length);
				}
				catch (IOException ex1){
					return_memory = "-1"; 
					return return_memory;
				}
				Thread.Sleep(delay);
				while(true){
					try{
						bytes = InStream.Read(readBuf, begin, buffer.Length);
					} 
					catch (IOException ex2){
						return_memory = "-1"; 
						break;
					}
					string k =System.Text.Encoding.Default.GetString(readBuf);
					return_memory = k;  
					break;
				}
			}
			return return_memory;
		}

		/// <summary>
		/// Sends the request "~!@", waits 1000 ms and returns the decoded reply buffer, or "-1" on
		/// a null stream or an IOException.
		/// </summary>
		public String printermileage ()
		{
			string mileage = "~!@";
			byte[] msgBuffer = System.Text.Encoding.UTF8.GetBytes(mileage);
			readBuf = new byte[1024];
			int bytes = 0;
			int begin = 0;
			string return_mileage;
			if(OutStream == null || InStream == null){
				return_mileage = "-1"; 
			}
			else{
				try{
					OutStream.Write(msgBuffer, 0, msgBuffer.Length);
				}
				catch (IOException ex1){
					return_mileage = "-1"; 
					return return_mileage;
				}
				Thread.Sleep(1000);
				while(true){
					try{
						bytes = InStream.Read(readBuf, begin, buffer.Length);
					} 
					catch (IOException ex2){
						return_mileage = "-1"; 
						break;
					}
					string k = System.Text.Encoding.Default.GetString(readBuf);
					return_mileage = k;  
					break;
				}
			}
			return return_mileage;
		}

		/// <summary>
		/// Same mileage query with a caller-chosen wait in milliseconds.
		/// </summary>
		public String printermileage (int delay)
		{
			string mileage = "~!@";
			byte[] msgBuffer = System.Text.Encoding.UTF8.GetBytes(mileage);
			readBuf = new byte[1024];
			int bytes = 0;
			int begin = 0;
			string return_mileage ;
			if(OutStream == null || InStream == null){
				return_mileage = "-1"; 
			}
			else{
				try{
					OutStream.Write(msgBuffer, 0, msgBuffer.Length);
				}
				catch (IOException ex1){
					return_mileage = "-1"; 
					return return_mileage;
				}
				Thread.Sleep(delay);
				while(true){
					try{
						bytes = InStream.Read(readBuf, begin, buffer.Length);
					} 
					catch (IOException ex2){
						return_mileage = "-1"; 
						break;
					}
					string k = System.Text.Encoding.Default.GetString(readBuf);
					return_mileage = k;  
					break;
				}
			}
			return return_mileage;
		}

		/// <summary>
		/// Sends the request "~!I", waits 1000 ms and returns the decoded reply buffer, or "-1" on
		/// a null stream or an IOException.
		/// </summary>
		public String printercodepage ()
		{
			string codepage = "~!I";
			byte[] msgBuffer = System.Text.Encoding.UTF8.GetBytes(codepage);
			readBuf = new byte[1024];
			int bytes = 0;
			int begin = 0;
			string return_codepage;
			if(OutStream == null || InStream == null){
				return_codepage = "-1"; 
			}
			else{
				try{
					OutStream.Write(msgBuffer, 0, msgBuffer.Length);
				}
				catch (IOException ex1){
					return_codepage = "-1"; 
					return return_codepage;
				}
				Thread.Sleep(1000);
				while(true){
					try{
						bytes = InStream.Read(readBuf, begin, buffer.Length);
					} 
					catch (IOException ex2){
						return_codepage = "-1"; 
						break;
					}
					string k =System.Text.Encoding.Default.GetString(readBuf);
					return_codepage = k;  
					break;
				}
			}
			return return_codepage;
		}

		/// <summary>
		/// Same code page query with a caller-chosen wait in milliseconds.
		/// </summary>
		public String printercodepage (int delay)
		{
			string codepage = "~!I";
			byte[] msgBuffer = System.Text.Encoding.UTF8.GetBytes(codepage);
			readBuf = new byte[1024];
			int bytes = 0;
			int begin = 0;
			string return_codepage;
			if(OutStream == null || InStream == null){
				return_codepage = "-1"; 
			}
			else{
				try{
					OutStream.Write(msgBuffer, 0, msgBuffer.Length);
				}
				catch (IOException ex1){
					return_codepage = "-1"; 
					return return_codepage;
				}
				Thread.Sleep(delay);
				while(true){
					try{
						bytes = InStream.Read(readBuf, begin, buffer.Length);
					} 
					catch (IOException ex2){
						return_codepage = "-1"; 
						break;
					}
					string k =System.Text.Encoding.Default.GetString(readBuf);
					return_codepage = k;  
					break;
				}
			}
			return return_codepage;
		}

		/// <summary>
		/// Sends the request "~!F", waits 1000 ms and returns the decoded reply buffer, which holds
		/// whatever file list the printer sent, or "-1" on a null stream or an IOException.
		/// </summary>
		public String printerfile ()
		{
			string file = "~!F";
			byte[] msgBuffer = System.Text.Encoding.UTF8.GetBytes(file);
			readBuf = new byte[1024];
			int bytes = 0;
			int begin = 0;
			string return_file;
			if(OutStream == null || InStream == null){
				return_file = "-1"; 
			}
			else{
				try{
					OutStream.Write(msgBuffer, 0, msgBuffer.Length);
				}
				catch (IOException ex1){
					return_file = "-1"; 
					return return_file;
				}
				Thread.Sleep(1000);
				while(true){
					try{
						bytes = InStream.Read(readBuf, begin, buffer.Length);
					} 
					catch (IOException ex2){
						return_file = "-1"; 
						break;
					}
					string k =System.Text.Encoding.Default.GetString(readBuf);
					return_file = k;  
					break;
				}
			}
			return return_file;
		}

		/// <summary>
		/// Same file list query with a caller-chosen wait in milliseconds.
		/// </summary>
		public String printerfile (int delay)
		{
			string file = "~!F";
			byte[] msgBuffer = System.Text.Encoding.UTF8.GetBytes(file);
			readBuf = new byte[1024];
			int bytes = 0;
			int begin = 0;
			string return_file;
			if(OutStream == null || InStream == null){
				return_file = "-1"; 
			}
			else{
				try{
					OutStream.Write(msgBuffer, 0, msgBuffer.Length);
				}
				catch (IOException ex1){
					return_file = "-1"; 
					return return_file;
				}
				Thread.Sleep(delay);
				while(true){
					try{
						bytes = InStream.Read(readBuf, begin, buffer.Length);
					} 
					catch (IOException ex2){
						return_file = "-1"; 
						break;
					}
					string k =System.Text.Encoding.Default.GetString(readBuf);
					return_file = k;  
					break;
				}
			}
			return return_file;
		}

		/// <summary>
		/// Writes a fixed three-byte sequence and returns "1" once written; no reply is read.
		/// </summary>
		public String restart ()
		{
			byte[] restart = new byte[3]{0x1B, 0x21, 0x52};
			if(OutStream == null || InStream == null){
				return "-1";
			}
			try{
				OutStream.Write(restart, 0, restart.Length);
			}
			catch (IOException ex){
				return "-1";
			}
			return "1";
		}

		/// <summary>
		/// Writes a three-byte status request, waits 1000 ms and maps only the first reply byte to
		/// a short code written as its hex digits without leading zeros, e.g. 0x0A becomes "A" and
		/// 0x10 becomes "10". It returns "-1" on a null stream or an IOException.
		/// </summary>
		public String printerstatus ()
		{
			byte[] status = new byte[3]{0x1B, 0x21, 0x3F};
			string return_status ="";
			readBuf = new byte[1024];
			int bytes = 0;
			int begin = 0;
			if(OutStream == null || InStream == null){
				return_status = "-1"; 
			}
			else{
				try{
					OutStream.Write(status, 0, status.Length);
				}
				catch (IOException ex1){
					return_status = "-1"; 
					return return_status;
				}
				Thread.Sleep(1000);
				while(true){
					try{
						bytes = InStream.Read(readBuf, begin, buffer.Length);
					} 
					catch (IOException ex2){
						return_status = "-1"; 
						break;
					}
					// readBuf was freshly zeroed, so when no bytes arrive the first byte is still
					// 0 and the result is "0".
					if (readBuf[0] == 0x00)
					{
						return_status = "0";
					}
					else if (readBuf[0] == 0x01)
					{
						return_status = "1";
					}
					else if (readBuf[0] == 0x02)
					{
						return_status = "2";
					}
					else if (readBuf[0] == 0x03)
					{
						return_status = "3";
					}
					else if (readBuf[0] == 0x04)
					{
						return_status = "4";
					}
					else if (readBuf[0] == 0x05)
					{
						return_status = "5";
					}
					else if (readBuf[0] == 0x08)
					{
						return_status = "8";
					}
					else if (readBuf[0] == 0x09)
					{
						return_status = "9";
					}
					else if (readBuf[0] == 0x0A)
					{
						return_status = "A";
					}
					else if (readBuf[0] == 0x0B)
					{
						return_status = "B";
					}
					else if (readBuf[0] == 0x0C)
					{
						return_status = "C";
					}
					else if (readBuf[0] == 0x0D)
					{
						return_status = "D";
					}
					else if (readBuf[0] == 0x10)
					{
						return_status = "10";
					}
					else if (readBuf[0] == 0x20)
					{
						return_status = "20";
					}
					else if (readBuf[0] == 0x80)
					{
						return_status = "80";
					}
					// A first byte outside the listed values, such as 0x06, leaves the result as
					// the empty string set at the start.
					break;
				}
			}
			return return_status;
		}

		/// <summary>
		/// Same status request and first-byte mapping as printerstatus(), with the wait before
		/// reading set by the caller in milliseconds.
		/// </summary>
		public String printerstatus (int delay)
		{
			byte[] status = new byte[3]{0x1B, 0x21, 0x3F};
			string return_status = "";
			readBuf = new byte[1024];
			int bytes = 0;
			int begin = 0;
			if(OutStream == null || InStream == null){
				return_status = "-1"; 
			}
			else{
				try{
					OutStream.Write(status, 0, status.Length);
				}
				catch (IOException ex1){
					return_status = "-1"; 
					return return_status;
				}
				Thread.Sleep(delay);
				while(true){
					try{
						bytes = InStream.Read(readBuf, begin, buffer.Length);
					} 
					catch (IOException ex2){
						return_status = "-1"; 
						break;
					}
					if (readBuf[0] == 0x00)
					{
						return_status = "0";
					}
					else if (readBuf[0] == 0x01)
					{
						return_status = "1";
					}
					else if (readBuf[0] == 0x02)
					{
						return_status = "2";
					}
					else if (readBuf[0] == 0x03)
					{
						return_status = "3";
					}
					else if (readBuf[0] == 0x04)
					{
						return_status = "4";
					}
					else if (readBuf[0] == 0x05)
					{
						return_status = "5";
					}
					else if (readBuf[0] == 0x08)
					{
						return_status = "8";
					}
					else if (readBuf[0] == 0x09)
					{
						return_status = "9";
					}
					else if (readBuf[0] == 0x0A)
					{
						return_status = "A";
					}
					else if (readBuf[0] == 0x0B)
					{
						return_status = "B";
					}
					else if (readBuf[0] == 0x0C)
					{
						return_status = "C";
					}
					else if (readBuf[0] == 0x0D)
					{
						return_status = "D";
					}
					else if (readBuf[0] == 0x10)
					{
						return_status = "10";
					}
					else if (readBuf[0] == 0x20)
					{
						return_status = "20";
					}
					else if (readBuf[0] == 0x80)
					{
						return_status = "80";
					}
					break;
				}
			}
			return return_status;
		}

		/// <summary>
		/// Sends the same three bytes as printerstatus and maps the first reply byte in the same
		/// way, including "0" for an empty reply and "" for an unlisted byte.
		/// </summary>
		public String queryprinter ()
		{
			byte[] query = new byte[3]{0x1B, 0x21, 0x3F};
			string return_query = "";
			readBuf = new byte[1024];
			int bytes = 0;
			int begin = 0;
			if(OutStream == null || InStream == null){
				return_query = "-1"; 
			}
			else{
				try{
					OutStream.Write(query, 0, query.Length);
				}
				catch (IOException ex1){
					return_query = "-1"; 
					return return_query;
				}
				Thread.Sleep(1000);
				while(true){
					try{
						bytes = InStream.Read(readBuf, begin, buffer.Length);
					} 
					catch (IOException ex2){
						return_query = "-1"; 
						break;
					}
					if (readBuf[0] == 0x00)
					{
						return_query = "0";
					}
					else if (readBuf[0] == 0x01)
					{
						return_query = "1";
					}
					else if (readBuf[0] == 0x02)
					{
						return_query = "2";
					}
					else if (readBuf[0] == 0x03)
					{
						return_query = "3";
					}
					else if (readBuf[0] == 0x04)
					{
						return_query = "4";
					}
					else if (readBuf[0] == 0x05)
					{
						return_query = "5";
					}
					else if (readBuf[0] == 0x08)
					{
						return_query = "8";
					}
					else if (readBuf[0] == 0x09)
					{
						return_query = "9";
					}
					else if (readBuf[0] == 0x0A)
					{
						return_query = "A";
					}
					else if (readBuf[0] == 0x0B)
					{
						return_query = "B";
					}
					else if (readBuf[0] == 0x0C)
					{
						return_query = "C";
					}
					else if (readBuf[0] == 0x0D)
					{
						return_query = "D";
					}
					else if (readBuf[0] == 0x10)
					{
						return_query = "10";
					}
					else if (readBuf[0] == 0x20)
					{
						return_query = "20";
					}
					else if (readBuf[0] == 0x80)
					{
						return_query = "80";
					}
					break;
				}
			}
			return return_query;
		}

		/// <summary>
		/// Same as queryprinter() with a caller-chosen wait in milliseconds before the read.
		/// </summary>
		public String queryprinter (int delay)
		{
			byte[] query = new byte[3]{0x1B, 0x21, 0x3F};
			string return_query = "";
			readBuf = new byte[1024];
			int bytes = 0;
			int begin = 0;
			if(OutStream == null || InStream == null){
				return_query = "-1"; 
			}
			else{
				try{
					OutStream.Write(query, 0, query.Length);
				}
				catch (IOException ex1){
					return_query = "-1"; 
					return return_query;
				}
				Thread.Sleep(delay);
				while(true){
					try{
						bytes = InStream.Read(readBuf, begin, buffer.Length);
					} 
					catch (IOException ex2){
						return_query = "-1"; 
						break;
					}
					if (readBuf[0] == 0x00)
					{
						return_query = "0";
					}
					else if (readBuf[0] == 0x01)
					{
						return_query = "1";
					}
					else if (readBuf[0] == 0x02)
					{
						return_query = "2";
					}
					else if (readBuf[0] == 0x03)
					{
						return_query = "3";
					}
					else if (readBuf[0] == 0x04)
					{
						return_query = "4";
					}
					else if (readBuf[0] == 0x05)
					{
						return_query = "5";
					}
					else if (readBuf[0] == 0x08)
					{
						return_query = "8";
					}
					else if (readBuf[0] == 0x09)
					{
						return_query = "9";
					}
					else if (readBuf[0] == 0x0A)
					{
						return_query = "A";
					}
					else if (readBuf[0] == 0x0B)
					{
						return_query = "B";
					}
					else if (readBuf[0] == 0x0C)
					{
						return_query = "C";
					}
					else if (readBuf[0] == 0x0D)
					{
						return_query = "D";
					}
					else if (readBuf[0] == 0x10)
					{
						return_query = "10";
					}
					else if (readBuf[0] == 0x20)
					{
						return_query = "20";
					}
					else if (readBuf[0] == 0x80)
					{
						return_query = "80";
					}
					break;
				}
			}
			return return_query;
		}

		/// <summary>
		/// Returns the printer state as readable text. It first runs a name query, then sends a
		/// second three-byte request, waits 300 ms and looks for a known six-byte frame in the
		/// reply, returning the text stored in printerstatus_string. It returns "-1" on a null
		/// stream, an empty name reply or an IOException.
		/// </summary>
		public String status ()
		{
			string returning ;
			if(OutStream == null || InStream == null)
			{ 
				returning="-1";
			}
			else{
				byte[] printing = new byte[3]{0x1B, 0x21, 0x53};
				readBuf = new byte[1024];
				string printername ;
				// Besides checking that the printer answers, this query drains any bytes already
				// waiting on the input stream before the status request goes out, so they cannot
				// be mistaken for the status frame.
				printername = this.printername(delay:250);
				if(printername == ""){
					returning = "-1";
				}
				else{
					try
					{
						// The status request is written only after the name reply has been read,
						// so the two replies do not mix in readBuf.
						OutStream.Write(printing, 0, printing.Length);
					}
					catch (IOException ex)
					{
						returning = "-1" ;
						return returning;
					}
					int bytes = 0;
					int begin = 0;
					System.Threading.Thread.Sleep(300);
					while(true)
					{
						try
						{
							bytes = InStream.Read(readBuf, begin, buffer.Length);
						}
						catch (IOException ex)
						{
							returning = "-1";
							break;
						}
						// Only a reply whose bytes 0 and 5 are the frame start and end values is
						// examined; anything else leaves printerstatus_string unchanged and its
						// previous text is returned.
						if(readBuf[0] == 0x02&&readBuf[5] == 0x03)
						{
							// Tries the known frames at offsets 0 to 7; each frame starts with
							// 0x02, ends with 0x03 five bytes later, and its second and fifth
							// bytes select the text. The first match in the listed order wins.
							// "Head Open" and "Pause" each accept two frames that differ only in
							// the second byte.
							for(int i=0;i<=7;i++)
							{
								if(readBuf[i] == 0x02&&readBuf[i+1] == 0x40&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Ready";
									// Clearing readBuf after a match leaves no reply bytes behind
									// for the next query.
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x60&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Head Open";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x40&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x60&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Head Open";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x48&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Ribbon Jam";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x44&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Ribbon Empty";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x41&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "No Paper";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x42&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Paper Jam";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x41&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Paper Empty";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x43&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Cutting";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x4B&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Waiting to Press Print Key";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x4C&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Waiting to Take Label";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x50&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Printing Batch";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x60&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Pause";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Pause";
									readBuf = new byte[1024];
									break;
								}
							}
						}
						// Returns the field rather than a local value, so a call without a match
						// repeats the last recognised state.
						returning = printerstatus_string;
						break;
					}
				}
			}
			return returning;
		}

		/// <summary>
		/// Same sequence as status(), with the name query still waiting 250 ms and only the wait
		/// after the status request taken from the caller.
		/// </summary>
		public String status (int delay)
		{
			string returning ;
			if(OutStream == null || InStream == null)
			{ 
				returning="-1";
			}
			else{
				byte[] printing = new byte[3]{0x1B, 0x21, 0x53};
				readBuf = new byte[1024];
				string printername ;
				printername = this.printername(delay:250);
				if(printername == ""){
					returning = "-1";
				}
				else{
					try
					{
						OutStream.Write(printing, 0, printing.Length);
					}
					catch (IOException ex)
					{
						returning = "-1" ;
						return returning;
					}
					int bytes = 0;
					int begin = 0;
					System.Threading.Thread.Sleep(delay);
					while(true)
					{
						try
						{
							bytes = InStream.Read(readBuf, begin, buffer.Length);
						}
						catch (IOException ex)
						{
							returning = "-1";
							break;
						}
						if(readBuf[0] == 0x02&&readBuf[5] == 0x03)
						{
							for(int i=0;i<=7;i++)
							{
								if(readBuf[i] == 0x02&&readBuf[i+1] == 0x40&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Ready";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x60&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Head Open";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x40&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x60&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Head Open";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x48&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Ribbon Jam";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x44&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Ribbon Empty";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x41&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "No Paper";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x42&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Paper Jam";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x41&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Paper Empty";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x43&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Cutting";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x4B&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Waiting to Press Print Key";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x4C&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Waiting to Take Label";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x50&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Printing Batch";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x60&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Pause";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Pause";
									readBuf = new byte[1024];
									break;
								}
							}
						}
						returning = printerstatus_string;
						break;
					}
				}
			}
			return returning;
		}

		/// <summary>
		/// Same sequence as status(), with delay1 used as the name query's wait and delay2 as the
		/// wait after the status request, both in milliseconds.
		/// </summary>
		public String status (int delay1, int delay2)
		{
			string returning;
			if(OutStream == null || InStream == null)
			{ 
				returning="-1";
			}
			else{
				byte[] printing = new byte[3]{0x1B, 0x21, 0x53};
				readBuf = new byte[1024];
				string printername ;
				// Unlike the other two overloads, the wait for the name reply here comes from the
				// caller.
				printername = this.printername(delay1);
				if(printername == ""){
					returning = "-1";
				}
				else{
					try
					{
						OutStream.Write(printing, 0, printing.Length);
					}
					catch (IOException ex)
					{
						returning = "-1" ;
						return returning;
					}
					int bytes = 0;
					int begin = 0;
					System.Threading.Thread.Sleep(delay2);
					while(true)
					{
						try
						{
							bytes = InStream.Read(readBuf, begin, buffer.Length);
						}
						catch (IOException ex)
						{
							returning = "-1";
							break;
						}
						if(readBuf[0] == 0x02&&readBuf[5] == 0x03)
						{
							for(int i=0;i<=7;i++)
							{
								if(readBuf[i] == 0x02&&readBuf[i+1] == 0x40&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Ready";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x60&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Head Open";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x40&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x60&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Head Open";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x48&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Ribbon Jam";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x44&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Ribbon Empty";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x41&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "No Paper";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x42&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Paper Jam";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x41&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Paper Empty";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x43&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Cutting";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x4B&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Waiting to Press Print Key";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x4C&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Waiting to Take Label";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x50&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Printing Batch";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x60&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Pause";
									readBuf = new byte[1024];
									break;
								}
								else if(readBuf[i] == 0x02&&readBuf[i+1] == 0x45&&readBuf[i+2] == 0x40&&readBuf[i+3] == 0x40&&readBuf[i+4] == 0x40&&readBuf[i+5] == 0x03)
								{
									printerstatus_string = "Pause";
									readBuf = new byte[1024];
									break;
								}
							}
						}
						returning = printerstatus_string;
						break;
					}
				}
			}
			return returning;
		}
	}
}
