using System;
using System.Drawing;
using Foundation;
using System.Threading;
using System.Text;
using System.IO;
using ExternalAccessory;
using System.Linq;

namespace bribeno
{
	/// <summary>
	/// Wraps one ExternalAccessory session to the printer. Every public call returns a string: "1"
	/// for success, "-1" when there is no session, a write does not take all its bytes or a stream
	/// call throws IOException, and the printer's reply for queries.
	/// </summary>
	public class bluetooth : NSObject, INSStreamDelegate
	{
		EASession _session = null;
		EAAccessory _accessory = null;
		EAAccessory[] accessories;
		bool hasWritten = false;
		/// <summary>
		/// Shared by every instance, because it is static. Each query and each stream event
		/// replaces it with a fresh zeroed 1024-byte array, so a reply only survives until the next
		/// query or event.
		/// </summary>
		private static byte[] readBuf = new byte[1024];

		private static string CRLF = "\r\n";
		/// <summary>
		/// Appended after raw and encoded commands so that each one ends with CR LF, the same
		/// terminator the string builders add through CRLF.
		/// </summary>
		private static byte[] CRLF_byte = {0x0D, 0x0A}; //0x0A => Line feed, enter key
		public bool IsConnected;
		private byte[] buffer = new byte[1024];
		public bluetooth ()
		{

		}

		/// <summary>
		/// Seconds the main run loop is pumped before each write. read_delay_time is the same kind
		/// of pump, done before reading a reply.
		/// </summary>
		double delay_time = 0.3;
		double read_delay_time = 0.6;

		/// <summary>
		/// Open the specified port.
		/// </summary>
		/// <param name="address">Address.</param>
		public string openport (string address)
		{
			EAAccessoryManager manager = EAAccessoryManager.SharedAccessoryManager;
			accessories = manager.ConnectedAccessories;


			this._accessory = null;
			foreach (EAAccessory a in accessories) {
				if (a.ProtocolStrings.Contains ("com.issc.datapath")) {
					this._accessory = a;
				}
			}
			// No session can be made while no accessory with the printer's protocol is connected.
			if (this._accessory == null) {
				return "-1";
			}
			// The streams are scheduled on the current thread's run loop. Stream events for
			// HandleEvent are only delivered while that run loop runs.
			this._session = new EASession (this._accessory, "com.issc.datapath");
			this._session.OutputStream.Delegate = this;
			this._session.InputStream.Delegate= this;
			
			this._session.OutputStream.Schedule (NSRunLoop.Current, NSRunLoop.NSDefaultRunLoopMode);
			this._session.InputStream.Schedule (NSRunLoop.Current, NSRunLoop.NSDefaultRunLoopMode);
			// The output stream is opened before the input stream. Commands sent right after this
			// call depend on the run loop pumping in sendcommand and the other writers.
			this._session.OutputStream.Open ();
			this._session.InputStream.Open ();
			return "1";
		}
		/// <summary>
		/// Closes the port.
		/// </summary>
		public string closeport ()
		{

			this._session.OutputStream.Close ();
			this._session.OutputStream.Unschedule (NSRunLoop.Current, NSRunLoop.NSDefaultRunLoopMode);
			this._session.OutputStream.Delegate = null;
			
			this._session.InputStream.Close ();
			this._session.InputStream.Unschedule (NSRunLoop.Current, NSRunLoop.NSDefaultRunLoopMode);
			this._session.InputStream.Delegate = null;

			this._session.Dispose ();
			this._accessory.Dispose ();
			this._session = null;
			return "1";
		}
		/// <summary>
		/// Closes the port.
		/// </summary>
		/// <param name="delay">Delay time (1000 = 1sec).</param>
		public string closeport (int delay)
		{
			Thread.Sleep (delay);
			this._session.OutputStream.Close ();
			this._session.OutputStream.Unschedule (NSRunLoop.Current, NSRunLoop.NSDefaultRunLoopMode);
			this._session.OutputStream.Delegate = null;
			
			this._session.InputStream.Close ();
			this._session.InputStream.Unschedule (NSRunLoop.Current, NSRunLoop.NSDefaultRunLoopMode);
			this._session.InputStream.Delegate = null;
			
			this._session.Dispose ();
			this._accessory.Dispose ();
			this._session = null;
			return "1";
		}
		/// <summary>
		/// Stream delegate callback. It only pumps the main run loop for delay_time on
		/// space-available or bytes-available events. Reading is done by the query methods, not
		/// here.
		/// </summary>
		[Export ("stream:handleEvent:")]
		public void HandleEvent (NSStream stream, NSStreamEvent streamEvent)
		{
			// This runs on every event, so a reply placed in readBuf can be replaced by an empty
			// buffer if an event fires between a query's read and its decode.
			readBuf = new byte[1024];
			int totalRead = 0;
			if (streamEvent == NSStreamEvent.HasSpaceAvailable && !hasWritten) {
				
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				// totalRead is never changed above, so this branch returns without setting
				// hasWritten.
				if (totalRead > 0) {
					
					hasWritten = true;
					
					return;
				} else {
					
					return;
				}
			} else if (streamEvent == NSStreamEvent.HasBytesAvailable) {

				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));


				return;
			}
		}
		/// <summary>
		/// Writes all of data to the session; false when the stream takes fewer bytes (-1 on a
		/// failed link).
		/// </summary>
		bool write (byte[] data)
		{
			return this._session.OutputStream.Write (data, (uint)data.Length) >= data.Length;
		}
		/// <summary>
		/// Sendcommands the specified message.
		/// </summary>
		/// <returns>The sendcommand.</returns>
		/// <param name="message">Message.</param>
		public string sendcommand (string message)
		{
			if (this._session == null) {
				return "-1";
			} else {
				byte[] buf = Encoding.Default.GetBytes (message);
				try {
					// The run loop is pumped before each of the two writes. Each command therefore
					// costs at least 2 × 0.3 s = 0.6 s.
					NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
					if (!write (buf)) {
						return "-1";
					}
					NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
					if (!write (CRLF_byte)) {
						return "-1";
					}
				} catch (IOException) {
					return "-1";
				}
			}
			return "1";
		}

		/// <summary>
		/// Sendcommand the specified message in big5 code page.
		/// </summary>
		/// <returns>The sendcommand.</returns>
		/// <param name="message">Message.</param>
		public string sendcommandBig5 (string message)
		{
			if (this._session == null) {
				return "-1";
			} else {
				// Code page 950 is Big5. The runtime must provide this encoding; otherwise
				// GetEncoding throws an exception that is not an IOException, so it is not caught
				// here.
				byte[] buf = System.Text.Encoding.GetEncoding (950).GetBytes (message);		//Big5
				try {
					NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
					if (!write (buf)) {
						return "-1";
					}
					NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
					if (!write (CRLF_byte)) {
						return "-1";
					}
				} catch (IOException) {
					return "-1";
				}
			}
			return "1";
		}

		/// <summary>
		/// Sends the commandUTF8.
		/// </summary>
		/// <returns>The commandU.</returns>
		/// <param name="message">Message.</param>
		public string sendcommandUTF8 (string message)
		{
			if (this._session == null) {
				return "-1";
			} else {
				byte[] buf = System.Text.Encoding.UTF8.GetBytes (message);				//UTF-8
				try {
					NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
					if (!write (buf)) {
						return "-1";
					}
					NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
					if (!write (CRLF_byte)) {
						return "-1";
					}
				} catch (IOException) {
					return "-1";
				}
			}
			return "1";
		}


		/// <summary>
		/// Sendcommand the specified message.
		/// </summary>
		/// <returns>The sendcommand.</returns>
		/// <param name="message">Message.</param>
		public string sendcommand (byte[] message)
		{
			if (this._session == null) {
				return "-1";
			} else {
				
					
				try {
					NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
					if (!write (message)) {
						return "-1";
					}
					NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
					if (!write (CRLF_byte)) {
						return "-1";
					}
				} catch (IOException) {
					return "-1";
				}
			}
			return "1";
		}

		/// <summary>
		/// Sets up the label size, speed, density and sensor.
		/// </summary>
		/// <returns>"1" on success; otherwise "-1".</returns>
		/// <param name="width">Width in mm.</param>
		/// <param name="height">Height in mm.</param>
		/// <param name="speed">Speed in ips.</param>
		/// <param name="density">Density in level</param>
		/// <param name="sensor">(0:Gap,1:Black)</param>
		/// <param name="sensor_distance">Sensor distance.</param>
		/// <param name="sensor_offset">Sensor offset.</param>
		public string setup (int width, int height, int speed, int density, int sensor, int sensor_distance, int sensor_offset)
		{
			if (this._session == null) {
				return "-1";
			}
			
			string commandstr_size = "SIZE " + width + " mm, " + height + " mm";
			string commandstr_speed = "SPEED " + speed;
			string commandstr_density = "DENSITY " + density;
			// If sensor is not 0 or 1, this stays empty and only a bare CR LF is sent in its
			// place.
			string commandstr_sensor = string.Empty;
			if (sensor == 0) {//gap
				commandstr_sensor = "GAP " + sensor_distance + " mm, " + sensor_offset + " mm";
			} else if (sensor == 1) { //Black Mark
				commandstr_sensor = "BLINE " + sensor_distance + " mm, " + sensor_offset + " mm";
			} 
			string tmpstr = commandstr_size + CRLF + commandstr_speed + CRLF + commandstr_density + CRLF + commandstr_sensor + CRLF;
			byte[] buf = System.Text.Encoding.UTF8.GetBytes (tmpstr);
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			
			return "1";
		}
		/// <summary>
		/// Clears the image buffer.
		/// </summary>
		public string clearbuffer ()
		{
			if (this._session == null) {
				return "-1";
			}
			
			
			string tmpstr = "CLS" + CRLF;
			

			byte[] buf = System.Text.Encoding.UTF8.GetBytes (tmpstr);
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			
			return "1";
		}
			
		/// <summary>
		/// Barcode the specified x, y, type, height, human_readable, rotation, narrow, wide and word.
		/// </summary>
		/// <param name="x">The x coordinate (in dots).</param>
		/// <param name="y">The y coordinate (in dots).</param>
		/// <param name="type">
		/// Barcode type: 
		/// 1. "128" 
		/// 2. "128M" 
		/// 3."EAN128" 
		/// 4."25" 
		/// 5."25C" 
		/// 6."39" 
		/// 7."39C" 
		/// 8."93"
		/// 9. "EAN13" 
		/// 10. "EAN13+2" 
		/// 11. "EAN13+5" 
		/// 12. "EAN8" 
		/// 13. "EAN8+2" 
		/// 14. "EAN8+5" 
		/// 15. "CODA" 
		/// 16. "POST" 
		/// 17. "UPCA" 
		/// 18. "UPCA+2" 
		/// 19. "UPCA+5" 
		/// 20. "UPCE" 
		/// 21. "UPCE+2" 
		/// 22. "UPCE+5" 
		/// 23. "MSI" 
		/// 24. "MSIC" 
		/// 25. "PLESSEY" 
		/// 26. "ITF14" 
		/// 27. "EAN14"
		/// </param>
		/// <param name="height">The height of the barcode (in dots).</param>
		/// <param name="human_readable">
		/// Human readable:
		///  0: no print. 
		///  1:print
		/// </param>
		/// <param name="rotation">
		/// The rotation of the barcode.
		/// 0:0 degree
		/// 90:90 degree
		/// 180:180 degree
		/// 270:270 degree
		/// </param>
		/// <param name="narrow">Narrow.</param>
		/// <param name="wide">Wide.</param>
		/// <param name="word">Word.</param>
		public string barcode (int x, int y, string type, int height, int human_readable, int rotation, int narrow, int wide, string word)
		{		
			if (this._session == null) {
				return "-1";
			}
			
			string barcode = "BARCODE ";
			string command_x = x + "," + y;
			string command_type = @"""" + type + @"""";
			string command_height = string.Empty + height + string.Empty;
			string command_human_readable = string.Empty + human_readable + string.Empty;
			string command_rotation = string.Empty + rotation + string.Empty;
			string command_narrow = string.Empty + narrow + string.Empty;
			string command_wide = string.Empty + wide + string.Empty;
			// word is wrapped in double quotes but not escaped, so a quote inside word ends the
			// field early.
			string command_word = @"""" + word + @"""";
			
			string tmpstr = barcode + command_x + " ," + command_type + " ," + command_height + " ," + command_human_readable + " ," + command_rotation + " ," + command_narrow + " ," + command_wide + " ," + command_word + CRLF;
			byte[] buf = System.Text.Encoding.UTF8.GetBytes (tmpstr);
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			
			return "1";
		}
		/// <summary>
		/// Prints text with a printer font.
		/// </summary>
		/// <returns>The font.</returns>
		/// <param name="x">The x coordinate (in dots).</param>
		/// <param name="y">The y coordinate (in dots).</param>
		/// <param name="size">Font size.</param>
		/// <param name="rotation">
		/// Font rotation:
		/// 0:0 degree.
		/// 90:90 degree.
		/// 180:180 degree.
		/// 270:270 degree.
		/// </param>
		/// <param name="x_multiplication">X multiplication.</param>
		/// <param name="y_multiplication">Y multiplication.</param>
		/// <param name="word">Word.</param>
		public string printerfont (int x, int y, string size, int rotation, int x_multiplication, int y_multiplication, string word)
		{
			if (this._session == null) {
				return "-1";
			}
			
			string text = "TEXT ";
			string command_x = x + "," + y;
			string command_size = @"""" + size + @"""";
			string command_rotation = string.Empty + rotation + string.Empty;
			string command_x_multiplication = string.Empty + x_multiplication + string.Empty;
			string command_y_multiplication = string.Empty + y_multiplication + string.Empty;
			string command_word = @"""" + word + @"""";
			
			string tmpstr = text + command_x + " ," + command_size + " ," + command_rotation + " ," + command_x_multiplication + " ," + command_y_multiplication + " ," + command_word + CRLF;
			byte[] buf = System.Text.Encoding.UTF8.GetBytes (tmpstr);
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			
			return "1";
		}

		/// <summary>
		/// Print the image buffer.
		/// </summary>
		/// <param name="quantity">Specifies how many labels to be printed.</param>
		/// <param name="copy">Specifies the number of copies for printing.</param>
		public string printlabel (int quantity, int copy)
		{
			if (this._session == null) {
				return "-1";
			}
			
			// Example: (1,2) sends "PRINT 1, 2" followed by CR LF.
			string tmpstr = "PRINT " + quantity + ", " + copy + CRLF;
			byte[] buf = System.Text.Encoding.UTF8.GetBytes (tmpstr);
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			return "1";
		}
		/// <summary>
		/// Feeds out the label.
		/// </summary>
		public string formfeed ()
		{
			if (this._session == null) {
				return "-1";
			}
			
			string tmpstr = "FORMFEED" + CRLF;
			byte[] buf = System.Text.Encoding.UTF8.GetBytes (tmpstr);
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			return "1";
		}

		/// <summary>
		/// Turn off the backfeed after print.
		/// </summary>
		public string nobackfeed ()
		{
			if (this._session == null) {
				return "-1";
			}
			
			string tmpstr = "SET TEAR OFF" + CRLF;
			byte[] buf = System.Text.Encoding.UTF8.GetBytes (tmpstr);
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			return "1";
		}

		/// <summary>
		/// Gets the printer name.
		/// </summary>
		/// <returns>The printer name.</returns>
		public string printername ()
		{
			if (this._session == null) {
				return "-1";
			}
			
			// Query commands are sent without CR LF.
			string tmpstr = "~!T";
			
			byte[] buf = System.Text.Encoding.UTF8.GetBytes (tmpstr);
			readBuf = new Byte[1024];
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			// The calling thread blocks for one second so the printer can answer, then the run
			// loop is pumped for read_delay_time before reading.
			Thread.Sleep (1000);
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (read_delay_time));
				// Only one Read call is made; the break leaves the loop after the first successful
				// read. A reply longer than 1024 bytes, or one that arrives in pieces, is cut off.
				// Read is skipped when no byte has arrived, since it would wait for one.
				while (this._session.InputStream.HasBytesAvailable () && this._session.InputStream.Read (readBuf, (uint)readBuf.Length) > 0) {
					
					break;
				}

				
			} catch (IOException) {
				return "-1";
			}
			
			// Decodes the whole 1024-byte buffer and then removes the NUL padding. If nothing
			// arrived, the result is an empty string, not "-1".
			string result = Encoding.ASCII.GetString (readBuf, 0, readBuf.Length).Replace ("\0", string.Empty);

			return result;
		}

		/// <summary>
		/// Gets the printer name.
		/// </summary>
		/// <returns>The printer name.</returns>
		/// <param name="delay">Delay time (1000 = 1sec).</param>
		public string printername (int delay)
		{
			if (this._session == null) {
				return "-1";
			}
			
			string tmpstr = "~!T";
			
			byte[] buf = System.Text.Encoding.UTF8.GetBytes (tmpstr);
			readBuf = new Byte[1024];
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			Thread.Sleep (delay);
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (read_delay_time));
				while (this._session.InputStream.HasBytesAvailable () && this._session.InputStream.Read (readBuf, (uint)readBuf.Length) > 0) {
					
					break;
				}
				
				
			} catch (IOException) {
				return "-1";
			}

			string result = Encoding.ASCII.GetString (readBuf, 0, readBuf.Length).Replace ("\0", string.Empty);
			
			return result;
		}

		/// <summary>
		/// Gets the remaining SRAM in byte.
		/// </summary>
		/// <returns>The remaining SRAM in byte.</returns>
		public string printermemory ()
		{
			if (this._session == null) {
				return "-1";
			}
			
			string tmpstr = "~!A";
			byte[] buf = System.Text.Encoding.UTF8.GetBytes (tmpstr);
			readBuf = new Byte[1024];
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			Thread.Sleep (1000);
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (read_delay_time));
				while (this._session.InputStream.HasBytesAvailable () && this._session.InputStream.Read (readBuf, (uint)readBuf.Length) > 0) {
					
					break;
				}
				
				
			} catch (IOException) {
				return "-1";
			}
			
			string result = Encoding.ASCII.GetString (readBuf, 0, readBuf.Length).Replace ("\0", string.Empty);
			
			return result;
		}

		/// <summary>
		/// Gets the remaining SRAM in byte.
		/// </summary>
		/// <returns>The remaining SRAM in byte.</returns>
		/// <param name="delay">Delay time (1000 = 1sec).</param>
		public string printermemory (int delay)
		{
			if (this._session == null) {
				return "-1";
			}
			
			string tmpstr = "~!A";
			
			byte[] buf = System.Text.Encoding.UTF8.GetBytes (tmpstr);
			readBuf = new Byte[1024];
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			Thread.Sleep (delay);
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (read_delay_time));
				while (this._session.InputStream.HasBytesAvailable () && this._session.InputStream.Read (readBuf, (uint)readBuf.Length) > 0) {
					
					break;
				}
				
				
			} catch (IOException) {
				return "-1";
			}
			
			string result = Encoding.ASCII.GetString (readBuf, 0, readBuf.Length).Replace ("\0", string.Empty);
			
			return result;
		}

		/// <summary>
		/// Gets the mileage of print head in meter.
		/// </summary>
		/// <returns>The mileage of print head in meter.</returns>
		public string printermileage ()
		{
			if (this._session == null) {
				return "-1";
			}
			
			string tmpstr = "~!@";
			
			byte[] buf = System.Text.Encoding.UTF8.GetBytes (tmpstr);
			readBuf = new Byte[1024];
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			Thread.Sleep (1000);
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (read_delay_time));
				while (this._session.InputStream.HasBytesAvailable () && this._session.InputStream.Read (readBuf, (uint)readBuf.Length) > 0) {
					
					break;
				}
				
				
			} catch (IOException) {
				return "-1";
			}
			
			string result = Encoding.ASCII.GetString (readBuf, 0, readBuf.Length).Replace ("\0", string.Empty);

			return result;
		}

		/// <summary>
		/// Gets the mileage of print head in meter.
		/// </summary>
		/// <returns>The mileage of print head in meter.</returns>
		/// <param name="delay">Delay time (1000 = 1sec).</param>
		public string printermileage (int delay)
		{
			if (this._session == null) {
				return "-1";
			}
			
			string tmpstr = "~!@";
			
			byte[] buf = System.Text.Encoding.UTF8.GetBytes (tmpstr);
			readBuf = new Byte[1024];
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			Thread.Sleep (delay);
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (read_delay_time));
				while (this._session.InputStream.HasBytesAvailable () && this._session.InputStream.Read (readBuf, (uint)readBuf.Length) > 0) {
					
					break;
				}
				
				
			} catch (IOException) {
				return "-1";
			}

			
			string result = Encoding.ASCII.GetString (readBuf, 0, readBuf.Length).Replace ("\0", string.Empty);
			
			return result;
		}

		/// <summary>
		/// Gets the code page.
		/// </summary>
		/// <returns>The code page.</returns>
		public string printercodepage ()
		{
			if (this._session == null) {
				return "-1";
			}
			
			string tmpstr = "~!I";
			
			byte[] buf = System.Text.Encoding.UTF8.GetBytes (tmpstr);
			readBuf = new Byte[1024];
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			Thread.Sleep (1000);
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (read_delay_time));
				while (this._session.InputStream.HasBytesAvailable () && this._session.InputStream.Read (readBuf, (uint)readBuf.Length) > 0) {
					
					break;
				}
				
				
			} catch (IOException) {
				return "-1";
			}

			
			string result = Encoding.ASCII.GetString (readBuf, 0, readBuf.Length).Replace ("\0", string.Empty);
			
			return result;
		}

		/// <summary>
		/// Gets the code page.
		/// </summary>
		/// <returns>The code page.</returns>
		/// <param name="delay">Delay time (1000 = 1sec).</param>
		public string printercodepage (int delay)
		{
			if (this._session == null) {
				return "-1";
			}
			
			string tmpstr = "~!I";
			
			byte[] buf = System.Text.Encoding.UTF8.GetBytes (tmpstr);
			readBuf = new Byte[1024];
			try {
				// This overload pumps read_delay_time before writing, where the other queries use
				// delay_time.
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (read_delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			Thread.Sleep (delay);
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (read_delay_time));
				while (this._session.InputStream.HasBytesAvailable () && this._session.InputStream.Read (readBuf, (uint)readBuf.Length) > 0) {
					
					break;
				}
				
				
			} catch (IOException) {
				return "-1";
			}

			
			string result = Encoding.ASCII.GetString (readBuf, 0, readBuf.Length).Replace ("\0", string.Empty);
			
		
			return result;
		}

		/// <summary>
		/// Gets the file info.
		/// </summary>
		/// <returns>The file info.</returns>
		public string printerfile ()
		{
			if (this._session == null) {
				return "-1";
			}
			
			string tmpstr = "~!F";
			
			byte[] buf = System.Text.Encoding.UTF8.GetBytes (tmpstr);
			readBuf = new Byte[1024];
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			Thread.Sleep (1000);
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (read_delay_time));
				while (this._session.InputStream.HasBytesAvailable () && this._session.InputStream.Read (readBuf, (uint)readBuf.Length) > 0) {
					
					break;
				}
				
				
			} catch (IOException) {
				return "-1";
			}

			
			string result = Encoding.ASCII.GetString (readBuf, 0, readBuf.Length).Replace ("\0", string.Empty);
			
			return result;
		}

		/// <summary>
		/// Gets the file info.
		/// </summary>
		/// <returns>The file info.</returns>
		/// <param name="delay">Delay time (1000=1sec).</param>
		public string printerfile (int delay)
		{
			if (this._session == null) {
				return "-1";
			}
			
			string tmpstr = "~!F";
			
			byte[] buf = System.Text.Encoding.UTF8.GetBytes (tmpstr);
			readBuf = new Byte[1024];
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			Thread.Sleep (delay);
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (read_delay_time));
				while (this._session.InputStream.HasBytesAvailable () && this._session.InputStream.Read (readBuf, (uint)readBuf.Length) > 0) {
					
					break;
				}
				
				
			} catch (IOException) {
				return "-1";
			}
			
			string result = Encoding.ASCII.GetString (readBuf, 0, readBuf.Length).Replace ("\0", string.Empty);
			
			
			return result;
		}

		/// <summary>
		/// Gets the printer status.
		/// </summary>
		/// <returns>The printer status.</returns>
		public string printerstatus ()
		{
			if (this._session == null) {
				return "-1";
			}
			
			byte[] buf = new byte[] {0x1B, 0x21, 0x3F};
			
			string result = string.Empty;
			readBuf = new Byte[1024];
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			Thread.Sleep (1000);
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (read_delay_time));
				while (this._session.InputStream.HasBytesAvailable () && this._session.InputStream.Read (readBuf, (uint)readBuf.Length) > 0) {
					break;
				}
			} catch (IOException) {
				return "-1";
			}
			
			
			// Only the first byte is read. If no reply arrived, the zeroed buffer gives "0".
			if (readBuf [0] == 0x00) {
				result = "0";
			} else if (readBuf [0] == 0x01) {
				result = "1";
			} else if (readBuf [0] == 0x02) {
				result = "2";
			} else if (readBuf [0] == 0x03) {
				result = "3";
			} else if (readBuf [0] == 0x04) {
				result = "4";
			} else if (readBuf [0] == 0x05) {
				result = "5";
			} else if (readBuf [0] == 0x08) {
				result = "8";
			} else if (readBuf [0] == 0x09) {
				result = "9";
			} else if (readBuf [0] == 0x0A) {
				result = "A";
			} else if (readBuf [0] == 0x0B) {
				result = "B";
			} else if (readBuf [0] == 0x0C) {
				result = "C";
			} else if (readBuf [0] == 0x0D) {
				result = "D";
			} else if (readBuf [0] == 0x0E) {
				result = "E";
			} else if (readBuf [0] == 0x10) {
				result = "10";
			} else if (readBuf [0] == 0x20) {
				result = "20";
			} else if (readBuf [0] == 0x80) {
				result = "80";
			}  else {
				return "unknown";
			}
			

			return result;
		}

		/// <summary>
		/// Gets the printer status.
		/// </summary>
		/// <returns>The printer status.</returns>
		/// <param name="delay">Delay time (1000 = 1sec).</param>
		public string printerstatus (int delay)
		{
			if (this._session == null) {
				return "-1";
			}
			
			byte[] buf = new byte[] {0x1B, 0x21, 0x3F};
			
			string result = string.Empty;
			readBuf = new Byte[1024];
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			Thread.Sleep (delay);
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (read_delay_time));
				while (this._session.InputStream.HasBytesAvailable () && this._session.InputStream.Read (readBuf, (uint)readBuf.Length) > 0) {
					
					break;
				}
				
				
			} catch (IOException) {
				return "-1";
			}
			
			
			if (readBuf [0] == 0x00) {
				result = "0";
			} else if (readBuf [0] == 0x01) {
				result = "1";
			} else if (readBuf [0] == 0x02) {
				result = "2";
			} else if (readBuf [0] == 0x03) {
				result = "3";
			} else if (readBuf [0] == 0x04) {
				result = "4";
			} else if (readBuf [0] == 0x05) {
				result = "5";
			} else if (readBuf [0] == 0x08) {
				result = "8";
			} else if (readBuf [0] == 0x09) {
				result = "9";
			} else if (readBuf [0] == 0x0A) {
				result = "A";
			} else if (readBuf [0] == 0x0B) {
				result = "B";
			} else if (readBuf [0] == 0x0C) {
				result = "C";
			} else if (readBuf [0] == 0x0D) {
				result = "D";
			} else if (readBuf [0] == 0x0E) {
				result = "E";
			} else if (readBuf [0] == 0x10) {
				result = "10";
			} else if (readBuf [0] == 0x20) {
				result = "20";
			} else if (readBuf [0] == 0x80) {
				result = "80";
			} else {
				return "unknown";
			}
			return result;
		}

		/// <summary>
		/// Streams a file to the printer as DOWNLOAD F,"name",length, then the raw bytes, then CR
		/// LF. Example: a 1234-byte "a.bmp" gives the header DOWNLOAD F,"a.bmp",1234, followed by
		/// 1234 bytes.
		/// </summary>
		private string downloadbmp (string filename)
		{
			if (this._session == null) {
				return "-1";
			}
			
			byte[] fileArray = File.ReadAllBytes (filename);
			
			long fileLength = fileArray.Length;
			
			// The filename is used both to read the local file and as the name on the printer, so
			// any directory part is sent as well. The length is the byte count of the file.
			string downloadstringHeader = "DOWNLOAD F,\"" + filename + "\"," + fileLength + ",";
			byte[] downloadCommand = System.Text.Encoding.ASCII.GetBytes (downloadstringHeader);
			

			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				// The header, the data and CR LF are written back to back with no run loop pumping
				// between them.
				if (!write (downloadCommand)) {
					return "-1";
				}
				if (!write (fileArray)) {
					return "-1";
				}
				if (!write (CRLF_byte)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			
			return "1";
		}
		private string downloadpcx (string filename)
		{
			if (this._session == null) {
				return "-1";
			}
			
			byte[] fileArray = File.ReadAllBytes (filename);
			
			long fileLength = fileArray.Length;
			
			string downloadstringHeader = "DOWNLOAD F,\"" + filename + "\"," + fileLength + ",";
			byte[] downloadCommand = System.Text.Encoding.ASCII.GetBytes (downloadstringHeader);
			
			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (downloadCommand)) {
					return "-1";
				}
				if (!write (fileArray)) {
					return "-1";
				}
				if (!write (CRLF_byte)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			
			return "1";
		}

		/// <summary>
		/// Restart the printer.
		/// </summary>
		public string restart ()
		{
			if (this._session == null) {
				return "-1";
			}
			// Sends the escape sequence 0x1B 0x21 0x52 without CR LF. The session is left open, so
			// the caller must decide whether to close and reopen it afterwards.
			byte[] buf = new byte[] {0x1B, 0x21, 0x52};

			try {
				NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (delay_time));
				if (!write (buf)) {
					return "-1";
				}
			} catch (IOException) {
				return "-1";
			}
			
			return "1";
		}
	}
}
