/*
 * Helpers that poll until a condition holds, or until the printer has received given lines or
 * bytes. The assembly attribute runs tests one at a time, since they share environment variables
 * and Console.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Printer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Shared test helpers: a printer stand-in per test, and a serial port bridged to it by socat.
static class Rig
{
    public static void waitFor(Func<bool> done)
    {
        // Up to 100 checks 50 ms apart, about 5 s, then one last check that decides the result.
        for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(50);
        Assert.True(done());
    }

    public static void waitForLines(PrinterStandIn p, params string[] lines) =>
        waitFor(() => { lock (p) return lines.All(p.Lines.Contains); });

    public static bool received(PrinterStandIn p, byte[] bytes)
    {
        lock (p)
        {
            var all = p.Received.ToArray();
            return Enumerable.Range(0, all.Length - bytes.Length + 1).Any(i => all.Skip(i).Take(bytes.Length).SequenceEqual(bytes));
        }
    }

    public static Process serial(PrinterStandIn p, out string path)
    {
        path = Path.Combine(Path.GetTempPath(), "ttyPrinter" + p.Port);
        var socat = Process.Start("socat", "pty,link=" + path + ",raw,echo=0 tcp:127.0.0.1:" + p.Port);
        // Copied because an out parameter cannot be used inside a lambda.
        string link = path;
        waitFor(() => File.Exists(link));
        return socat;
    }

    public static void end(Process socat)
    {
        socat.Kill();
        socat.WaitForExit();
    }
}
