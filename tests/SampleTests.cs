/*
 * Starts a PubnubStandIn server and points PUBNUB_ORIGIN at it. It then drives the sample app
 * through UIApplication.start and fire, and PubnubInstance directly, checking subscribing,
 * publishing, message order and the error callback once the server stops.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using PubnubServer;
using tsc;
using UIKit;
using Xunit;

public class SampleTests
{
    [Fact]
    public void app_subscribes_publishes_and_shows_the_answers()
    {
        var server = new PubnubStandIn(0);
        Environment.SetEnvironmentVariable("PUBNUB_ORIGIN", server.Origin);
        var console = new StringWriter();
        // Synchronized because callbacks write label text while the test reads the output.
        Console.SetOut(TextWriter.Synchronized(console));
        UIViewController app = UIApplication.start(typeof(sample.ViewController).Assembly);
        Rig.waitFor(() => console.ToString().Contains("label1: <[1,\"Connected\",\"hello\"]>\n"));
        // The output opens with the storyboard text Label, then 0, before the subscribe answer is
        // shown.
        Assert.StartsWith("label1: Label\nlabel1: 0\n", console.ToString());
        UIApplication.fire(app, "UIButton3_TouchUpInside:");
        Rig.waitFor(() => console.ToString().Contains("label1: 6\n") && console.ToString().Contains("label1: <[1,\"Sent\",\"") && console.ToString().Contains("\n\"1\"\n"));
        server.stop();
        // With the service gone the publish callback shows the failure.
        app = UIApplication.start(typeof(sample.ViewController).Assembly);
        // The selector is given without its colon this time; fire accepts both forms.
        UIApplication.fire(app, "UIButton3_TouchUpInside");
        Rig.waitFor(() => console.ToString().Contains("label1: <[0,"));
        // Sends Console back to the real standard output for the tests that follow.
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
    }

    [Fact]
    public void subscriber_gets_each_message_in_order_and_errors_end_it()
    {
        var server = new PubnubStandIn(0);
        Environment.SetEnvironmentVariable("PUBNUB_ORIGIN", server.Origin);
        var got = new ConcurrentQueue<string>();
        var pn = new PubnubInstance("pub", "sub");
        // The callbacks are, in order, for messages, connect, one that ignores its text, and
        // error.
        pn.Subscribe("news", new tscCallback(got.Enqueue), new tscCallback(s => got.Enqueue("connect")), new tscCallback(s => { }), new tscCallback(s => got.Enqueue("error")));
        Rig.waitFor(() => got.Contains("connect"));
        var answers = new ConcurrentQueue<string>();
        pn.Publish("other", new PubnubMessage("elsewhere"), new tscCallback(answers.Enqueue));
        Rig.waitFor(() => answers.Count == 1);
        pn.Publish("news", new PubnubMessage("one \"1\""), new tscCallback(answers.Enqueue));
        Rig.waitFor(() => answers.Count == 2);
        pn.Publish("news", new PubnubMessage("two/2"), new tscCallback(answers.Enqueue));
        Rig.waitFor(() => got.Count == 3);
        Assert.Equal(new[] { "connect", "\"one \\u00221\\u0022\"", "\"two/2\"" }, got);
        server.stop();
        Rig.waitFor(() => got.Contains("error"));
    }
}
