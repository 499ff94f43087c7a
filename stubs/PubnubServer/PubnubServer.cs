// Stand-in for the PubNub service (not reachable here): an HTTP publish/subscribe server on
// 127.0.0.1 with PubNub's REST paths. Publish stores a message under a new timetoken; subscribe
// with timetoken 0 answers at once with the current one, later ones wait up to 30 s for newer
// messages. Usage: PubnubServer [port] (default 8090).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace PubnubServer
{
    public class PubnubStandIn
    {
        readonly HttpListener listener = new HttpListener();
        readonly List<(long timetoken, string channel, string json)> messages = new List<(long, string, string)>();
        /// <summary>
        /// Timetokens here start at DateTime ticks and rise by one for each publish. PubNub's
        /// timetokens are 17-digit counts of 10 ns since the Unix epoch.
        /// </summary>
        long timetoken = DateTime.UtcNow.Ticks;
        public readonly string Origin;

        public PubnubStandIn(int port)
        {
            if (port == 0)
            {
                var free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
            }
            Origin = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Origin + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => serve(context));
                }
            });
        }

        public void stop() => listener.Close();

        void serve(HttpListenerContext context)
        {
            string[] parts = context.Request.Url.AbsolutePath.Split('/').Select(Uri.UnescapeDataString).ToArray();
            string reply;
            int status = 200;
            // Keys in the path are never checked here, so any publish or subscribe key is
            // accepted, whereas PubNub rejects keys it does not know.
            if (parts.Length == 8 && parts[1] == "publish")
                reply = publish(parts[5], parts[7], ref status);
            else if (parts.Length == 6 && parts[1] == "subscribe" && long.TryParse(parts[5], out long since))
                reply = subscribe(parts[3], since);
            else
            {
                status = 400;
                reply = "[0,\"Invalid request\"]";
            }
            Console.WriteLine(context.Request.Url.AbsolutePath + " -> " + reply);
            byte[] body = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            try { context.Response.OutputStream.Write(body, 0, body.Length); context.Response.Close(); }
            catch (Exception) { }
        }

        string publish(string channel, string json, ref int status)
        {
            try { JsonDocument.Parse(json).Dispose(); }
            catch (JsonException)
            {
                status = 400;
                return "[0,\"Invalid JSON\"]";
            }
            lock (messages)
            {
                messages.Add((++timetoken, channel, json));
                Monitor.PulseAll(messages);
                return "[1,\"Sent\",\"" + timetoken + "\"]";
            }
        }

        string subscribe(string channel, long since)
        {
            lock (messages)
            {
                if (since != 0)
                {
                    DateTime end = DateTime.UtcNow.AddSeconds(30);
                    while (!messages.Any(m => m.timetoken > since && m.channel == channel) && DateTime.UtcNow < end)
                        Monitor.Wait(messages, end - DateTime.UtcNow);
                }
                var fresh = messages.Where(m => since != 0 && m.timetoken > since && m.channel == channel).Select(m => m.json);
                return "[[" + string.Join(",", fresh) + "],\"" + timetoken + "\"]";
            }
        }

        static void Main(string[] args)
        {
            var server = new PubnubStandIn(args.Length > 0 ? int.Parse(args[0]) : 8090);
            Console.WriteLine("PubNub stand-in listening on " + server.Origin);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
