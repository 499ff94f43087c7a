// PubNub client: publish and subscribe over PubNub's REST interface. The service origin comes from
// the setting PUBNUB_ORIGIN (default https://pubsub.pubnub.com).
using System;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace tsc
{
    /// <summary>
    /// Wraps an Action&lt;string&gt;; Subscribe and Publish call invoke from thread-pool tasks, so
    /// the action never runs on the caller's thread.
    /// </summary>
    public class tscCallback
    {
        readonly Action<string> action;
        public tscCallback(Action<string> action) { this.action = action; }
        internal void invoke(string message) => action(message);
    }

    public class PubnubMessage
    {
        internal readonly string json;
        /// <summary>
        /// The text becomes a JSON string literal: hi"x gives "hi\"x", quotes included. Publish
        /// then URL-escapes it into the request path.
        /// </summary>
        public PubnubMessage(string text) { json = JsonSerializer.Serialize(text); }
    }

    public class PubnubInstance
    {
        /// <summary>
        /// One client is shared by all instances. The six-minute timeout bounds each long-poll GET,
        /// and running out raises TaskCanceledException, which ends a subscription.
        /// </summary>
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromMinutes(6) };
        readonly string publishKey, subscribeKey;
        /// <summary>
        /// Trimming a trailing slash lets the paths below join with exactly one slash.
        /// </summary>
        readonly string origin = (Environment.GetEnvironmentVariable("PUBNUB_ORIGIN") ?? "https://pubsub.pubnub.com").TrimEnd('/');

        public PubnubInstance(string publishKey, string subscribeKey)
        {
            this.publishKey = publishKey;
            this.subscribeKey = subscribeKey;
        }

        // Long-polls the channel: the first answer connects, each later one carries the messages
        // published since the last timetoken. An error ends the subscription.
        public void Subscribe(string channel, tscCallback messageCallback, tscCallback connectCallback, tscCallback presenceCallback, tscCallback errorCallback)
        {
            // Subscribe returns at once, and the polling loop runs on the thread pool until an
            // error ends it.
            Task.Run(async () =>
            {
                // A request with timetoken 0 fetches the current timetoken without messages, and
                // the connect callback fires whenever the token sent was 0.
                string timetoken = "0";
                try
                {
                    while (true)
                    {
                        JsonArray reply = JsonNode.Parse(await http.GetStringAsync(origin + "/subscribe/" + subscribeKey + "/" + Uri.EscapeDataString(channel) + "/0/" + timetoken)).AsArray();
                        if (timetoken == "0") connectCallback.invoke("[1,\"Connected\",\"" + channel + "\"]");
                        // The next poll asks only for messages newer than this token.
                        timetoken = (string)reply[1];
                        // The reply has the shape [[message,...],"timetoken"], and each message
                        // reaches the callback as its own JSON text.
                        foreach (JsonNode message in reply[0].AsArray()) messageCallback.invoke(message.ToJsonString());
                    }
                }
                catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is JsonException)
                {
                    // After this callback the loop has ended, so no later messages arrive.
                    errorCallback.invoke("[0,\"" + e.Message + "\"]");
                }
            });
        }

        // Calls back with the service's answer, [1,"Sent",timetoken], or [0,reason] on failure.
        public void Publish(string channel, PubnubMessage message, tscCallback callback)
        {
            Task.Run(async () =>
            {
                string answer;
                try
                {
                    // The path is /publish/pub/sub/0/channel/0/message, with the JSON message
                    // escaped, so "hi" is sent as %22hi%22.
                    HttpResponseMessage response = await http.GetAsync(origin + "/publish/" + publishKey + "/" + subscribeKey + "/0/" + Uri.EscapeDataString(channel) + "/0/" + Uri.EscapeDataString(message.json));
                    // GetAsync does not throw on an error status, so an error body such as
                    // [0,"Invalid JSON"] is passed on unchanged.
                    answer = await response.Content.ReadAsStringAsync();
                }
                catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
                {
                    // Serializing escapes the message text, so the answer is valid JSON such as
                    // [0,"..."].
                    answer = JsonSerializer.Serialize(new object[] { 0, e.Message });
                }
                callback.invoke(answer);
            });
        }
    }
}
