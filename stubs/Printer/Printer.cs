// Stand-in for the label printer (no printer is on this machine): a TCP server on 127.0.0.1 that
// prints every command line it receives, stores the files sent with DOWNLOAD, counts printed
// labels and answers the queries the SDK sends. Usage: Printer [port] (default 9100).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Printer
{
    public class PrinterStandIn
    {
        public const int Capacity = 2 * 1024 * 1024;
        public readonly List<string> Lines = new List<string>();
        public readonly List<byte> Received = new List<byte>();
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public int Printed;
        public byte Status;                 // ESC ! ? reply byte: 0 is ready
        public string FullStatus = "@@@@";  // the four status characters of the ESC ! S reply
        public string Name = "LABEL PRINTER STAND-IN";
        public string Serial = "STANDIN0001";
        public string Codepage = "437";
        public int ReplyDelay;              // ms the printer takes to answer a query
        public readonly int Port;
        double labelMm, gapMm, mileageMm;
        readonly TcpListener listener;

        public PrinterStandIn(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(accept) { IsBackground = true }.Start();
        }

        public void stop() => listener.Stop();

        void accept()
        {
            try
            {
                while (true)
                {
                    Socket s = listener.AcceptSocket();
                    new Thread(() => session(s)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }
        }

        void session(Socket s)
        {
            var pending = new List<byte>();
            var buf = new byte[4096];
            try
            {
                int n;
                while ((n = s.Receive(buf)) > 0)
                {
                    lock (this)
                    {
                        Received.AddRange(buf.Take(n));
                        pending.AddRange(buf.Take(n));
                        while (handle(pending, s)) { }
                    }
                }
            }
            catch (SocketException) { }
            s.Close();
        }

        static readonly Regex download = new Regex("^DOWNLOAD F,\"([^\"]*)\",(\\d+),");

        // Takes one complete command off the front of pending; false when more bytes are needed.
        bool handle(List<byte> pending, Socket s)
        {
            if (pending.Count == 0) return false;
            if (pending[0] == 0x1B || pending[0] == '~')
            {
                if (pending.Count < 2 || (pending.Count < 3 && pending[1] == '!')) return false;
                if (pending[1] == '!')
                {
                    query(pending[0], (char)pending[2], s);
                    pending.RemoveRange(0, 3);
                    return true;
                }
            }
            string head = Encoding.ASCII.GetString(pending.Take(300).ToArray());
            if (head.StartsWith("DOWNLOAD F,"))
            {
                Match m = download.Match(head);
                if (!m.Success) return head.Length == 300 ? line(pending, s) : false;
                int size = int.Parse(m.Groups[2].Value);
                if (pending.Count < m.Length + size) return false;
                Files[m.Groups[1].Value] = pending.Skip(m.Length).Take(size).ToArray();
                pending.RemoveRange(0, m.Length + size);
                log(m.Value.TrimEnd(',') + " (stored)");
                return true;
            }
            return line(pending, s);
        }

        bool line(List<byte> pending, Socket s)
        {
            int end = pending.IndexOf((byte)'\n');
            if (end < 0) return false;
            string cmd = Encoding.UTF8.GetString(pending.Take(end).ToArray()).TrimEnd('\r');
            pending.RemoveRange(0, end + 1);
            if (cmd.Length == 0) return true;
            // Only OUT _SERIAL$ gets an answer here, while a TSPL printer answers other OUT
            // expressions too.
            log(cmd);
            Match m;
            // SIZE written in inches, without mm, leaves the label length unchanged here. GAP and
            // BLINE distances are counted as millimetres even when written in inches, while a TSPL
            // printer takes inches as its default unit.
            if ((m = Regex.Match(cmd, @"^SIZE\s+[\d.]+\s*mm\s*,\s*([\d.]+)")).Success) labelMm = num(m);
            else if ((m = Regex.Match(cmd, @"^(?:GAP|BLINE)\s+([\d.]+)")).Success) gapMm = num(m);
            else if ((m = Regex.Match(cmd, @"^CODEPAGE\s+(\S+)")).Success) Codepage = m.Groups[1].Value;
            else if ((m = Regex.Match(cmd, @"^PRINT\s+(\d+)\s*(?:,\s*(\d+))?")).Success)
            {
                int labels = int.Parse(m.Groups[1].Value) * (m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 1);
                Printed += labels;
                mileageMm += labels * (labelMm + gapMm);
                Console.WriteLine("printed " + labels + " label(s), " + Printed + " in all");
            }
            else if (cmd.Trim() == "OUT _SERIAL$") answer(s, Encoding.ASCII.GetBytes(Serial + "\r\n"));
            return true;
        }

        static double num(Match m) => double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);

        void query(byte lead, char q, Socket s)
        {
            string reply = null;
            if (lead == 0x1B)
            {
                log("ESC !" + q);
                if (q == '?') { answer(s, new byte[] { Status }); return; }
                if (q == 'S') reply = "\x02" + FullStatus + "\x03\r\n";
                if (q == 'R') return;
            }
            else
            {
                log("~!" + q);
                if (q == 'T') reply = Name + "\r\n";
                // Free memory here is a fixed 2 MiB less the bytes of the stored files, while a
                // real printer reports its own free memory.
                if (q == 'A') reply = (Capacity - Files.Values.Sum(f => f.Length)) + "\r\n";
                if (q == '@') reply = (mileageMm / 1000).ToString("0.000", CultureInfo.InvariantCulture) + "\r\n";
                if (q == 'I') reply = Codepage + "\r\n";
                if (q == 'F') reply = string.Concat(Files.Keys.Select(f => f + "\r\n")) + "\x1A";
            }
            if (reply != null) answer(s, Encoding.ASCII.GetBytes(reply));
        }

        void answer(Socket s, byte[] reply)
        {
            if (ReplyDelay == 0) s.Send(reply);
            else System.Threading.Tasks.Task.Delay(ReplyDelay).ContinueWith(_ => { try { s.Send(reply); } catch (Exception) { } });
        }

        void log(string cmd)
        {
            Lines.Add(cmd);
            Console.WriteLine("> " + cmd);
        }

        static void Main(string[] args)
        {
            var p = new PrinterStandIn(args.Length > 0 ? int.Parse(args[0]) : 9100);
            Console.WriteLine("printer stand-in listening on 127.0.0.1:" + p.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
