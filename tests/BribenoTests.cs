/*
 * Exercises four printer SDK classes against a PrinterStandIn on the loopback: bribeno.wifi and
 * BRIBENO.Ethernet by address and port, and bribeno.bluetooth and BRIBENO.Bluetooth through the
 * Bluetooth socket classes, which reach the printer named by PRINTER_STANDIN. Each test sends
 * label commands and waits until the expected lines have reached the printer. It then checks query
 * replies, the error strings, and what happens once the printer or the port is gone. Environment
 * variables and Console are process-wide, so these tests rely on Rig turning off parallel runs.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Printer;
using Xunit;

public class BribenoTests
{
    /// <summary>
    /// Sets the status byte that status queries report and points PRINTER_STANDIN at this printer's
    /// port, so the Bluetooth classes, whose connect takes no address, reach it; wifi and Ethernet
    /// are given p.Port directly.
    /// </summary>
    static PrinterStandIn printer(byte status = 0)
    {
        var p = new PrinterStandIn(0) { Status = status };
        Environment.SetEnvironmentVariable("PRINTER_STANDIN", "127.0.0.1:" + p.Port);
        return p;
    }

    /// <summary>
    /// Lines expected from label(). setup(60, 35, 4, 8, 1, 2, 1) gives SIZE 60 mm, 35 mm and, with
    /// 1 as its fifth argument, BLINE 2 mm, 1 mm; the wifi test's setup with 0 there gives GAP 2
    /// mm, 0 mm instead. TEXT and BARCODE keep a space before each comma after the coordinates.
    /// </summary>
    static readonly string[] spacedLabel = { "SIZE 60 mm, 35 mm", "SPEED 4", "DENSITY 8", "BLINE 2 mm, 1 mm", "CLS",
        "TEXT 100,50 ,\"3\" ,0 ,1 ,1 ,\"Hi\"", "BARCODE 100,130 ,\"128\" ,50 ,1 ,0 ,3 ,2 ,\"123456\"", "FORMFEED", "SET TEAR OFF", "PRINT 1, 2" };

    /// <summary>
    /// Declared dynamic so that one call sequence drives any SDK class with these method names;
    /// whatever the calls return is ignored here.
    /// </summary>
    static void label(dynamic sdk)
    {
        sdk.setup(60, 35, 4, 8, 1, 2, 1);
        sdk.clearbuffer();
        sdk.printerfont(100, 50, "3", 0, 1, 1, "Hi");
        sdk.barcode(100, 130, "128", 50, 1, 0, 3, 2, "123456");
        sdk.formfeed();
        sdk.nobackfeed();
        sdk.printlabel(1, 2);
    }

    [Fact]
    public void wifi_connect_and_label()
    {
        var p = printer();
        var wifi = new bribeno.wifi();
        wifi.openport("127.0.0.1", p.Port);
        wifi.sendcommand("DIRECTION 1");
        wifi.sendcommand(Encoding.ASCII.GetBytes("REFERENCE 0,0"));
        wifi.sendcommandNOCRLF("SHIFT 0\r\n");
        wifi.sendcommandNOCRLF(Encoding.ASCII.GetBytes("OFFSET 0 mm\r\n"));
        wifi.setup(60, 35, 4, 8, 0, 2, 0);
        wifi.clearbuffer();
        wifi.barcode(100, 130, "128", 50, 1, 0, 3, 2, "123456");
        wifi.printerfont(100, 50, "3", 0, 1, 1, "Hi");
        wifi.formfeed();
        wifi.nobackfeed();
        wifi.printlabel(2, 1);
        wifi.printerrestart();
        // The wifi class writes TEXT and BARCODE without the spaces of spacedLabel, and
        // printerrestart must arrive as the line ESC !R.
        Rig.waitForLines(p, "DIRECTION 1", "REFERENCE 0,0", "SHIFT 0", "OFFSET 0 mm", "SIZE 60 mm,35 mm", "SPEED 4",
            "DENSITY 8", "GAP 2 mm, 0 mm", "CLS", "BARCODE 100,130,\"128\",50,1,0,3,2,\"123456\"",
            "TEXT 100,50,\"3\",0,1,1,\"Hi\"", "FORMFEED", "SET TEAR OFF", "PRINT 2, 1", "ESC !R");
        // PRINT 2, 1 makes the printer count two printed labels.
        Assert.Equal(2, p.Printed);
        wifi.closeport(100);
        // A query on the closed port gives the code's own answer, and no printer means no connection.
        Assert.Equal("socket error", wifi.printerstatus());
        Assert.Equal("-1", wifi.printername());
        p.stop();
        // With the printer stopped, the three-argument openport must throw SocketException rather
        // than return an error string.
        Assert.Throws<SocketException>(() => wifi.openport("127.0.0.1", p.Port, 100));
    }

    [Fact]
    public void wifi_queries_return_the_printer_replies()
    {
        var p = printer(0x0A);
        p.FullStatus = "E@@`";
        p.Files["DEMO.BAS"] = new byte[10];
        var wifi = new bribeno.wifi();
        wifi.openport("127.0.0.1", p.Port, 100);
        // Status replies come back as hex text with no leading zero: 0x0A gives A and 0x80 gives
        // 80, while 0x06 gives unknown.
        Assert.Equal("A", wifi.printerstatus());
        p.Status = 0x80;
        Assert.Equal("80", wifi.printerstatus(300));
        p.Status = 0x06;
        Assert.Equal("unknown", wifi.printerstatus(300));
        // Each query is checked once with no argument and once with 300, and both forms must
        // return the same reply, its line ending included.
        Assert.Equal("E@@`", wifi.printerfullstatus());
        Assert.Equal("E@@`", wifi.printerfullstatus(300));
        Assert.Equal("437\r\n", wifi.printercodepage());
        Assert.Equal("437\r\n", wifi.printercodepage(300));
        Assert.Equal("0.000\r\n", wifi.printermileage());
        Assert.Equal("0.000\r\n", wifi.printermileage(300));
        Assert.Equal(p.Name + "\r\n", wifi.printername());
        Assert.Equal(p.Name + "\r\n", wifi.printername(300));
        // The file list ends each name with CR LF and closes with 0x1A.
        Assert.Equal("DEMO.BAS\r\n\x1A", wifi.printerfile());
        Assert.Equal("DEMO.BAS\r\n\x1A", wifi.printerfile(300));
        // One stored 10-byte file leaves Capacity minus 10 free; with a capacity of 100, the reply
        // would be 90 followed by CR LF.
        string free = (PrinterStandIn.Capacity - 10) + "\r\n";
        Assert.Equal(free, wifi.printermemory());
        Assert.Equal(free, wifi.printermemory(300));
        Assert.Equal(p.Serial + "\r\n", wifi.printerserial());
        Assert.Equal(p.Serial + "\r\n", wifi.printerserial(300));
        wifi.closeport();
        // A printer that closes the connection after its reply ends the read with that reply.
        var closing = new TcpListener(IPAddress.Loopback, 0);
        closing.Start();
        // The fake printer takes one connection, reads up to 16 bytes of the query, answers X with
        // CR LF, and closes the socket when it leaves the using scope.
        Task.Run(() => { using var s = closing.AcceptSocket(); s.Receive(new byte[16]); s.Send(Encoding.ASCII.GetBytes("X\r\n")); });
        wifi.openport("127.0.0.1", ((IPEndPoint)closing.LocalEndpoint).Port);
        // Runs on a task with a 5 s limit, so a read that keeps waiting after the close fails the
        // test instead of hanging it.
        var name = Task.Run(() => wifi.printername());
        Assert.True(name.Wait(5000), "printername never returned");
        Assert.Equal("X\r\n", name.Result);
        wifi.closeport();
        closing.Stop();
    }

    [Fact]
    public void ios_bluetooth_commands_and_queries()
    {
        var bt = new bribeno.bluetooth();
        // Before any openport, both commands and queries answer -1 rather than throwing.
        Assert.Equal("-1", bt.sendcommand("CLS"));
        Assert.Equal("-1", bt.printername());
        var p = printer(0x04);
        // ACCESSORY_CONNECTED=0 leaves the list of connected accessories empty, so openport
        // answers -1; clearing the variable brings the accessory back.
        Environment.SetEnvironmentVariable("ACCESSORY_CONNECTED", "0");
        Assert.Equal("-1", bt.openport("00:11:22:33:44:55"));
        Environment.SetEnvironmentVariable("ACCESSORY_CONNECTED", null);
        p.Files["DEMO.BAS"] = new byte[10];
        Assert.Equal("1", bt.openport("00:11:22:33:44:55"));
        Assert.Equal("1", bt.sendcommand("DIRECTION 1"));
        Assert.Equal("1", bt.sendcommand(Encoding.ASCII.GetBytes("REFERENCE 0,0")));
        Assert.Equal("1", bt.sendcommandBig5("TEXT 1,1,\"TST24.BF2\",0,1,1,\"中文\""));
        Assert.Equal("1", bt.sendcommandUTF8("TEXT 2,2,\"0\",0,1,1,\"中文\""));
        label(bt);
        Assert.Equal("1", bt.restart());
        Rig.waitForLines(p, spacedLabel);
        Rig.waitForLines(p, "DIRECTION 1", "REFERENCE 0,0", "TEXT 2,2,\"0\",0,1,1,\"中文\"", "ESC !R");
        // The Big5 line is checked as code page 950 bytes, because waitForLines compares only
        // text; the UTF-8 line is found among the lines above.
        Assert.True(Rig.received(p, Encoding.GetEncoding(950).GetBytes("\"中文\"\r\n")));
        Assert.Equal(p.Name + "\r\n", bt.printername());
        Assert.Equal((PrinterStandIn.Capacity - 10) + "\r\n", bt.printermemory(300));
        Assert.Equal("0.074\r\n", bt.printermileage(300));
        Assert.Equal("437\r\n", bt.printercodepage(300));
        Assert.Equal("DEMO.BAS\r\n\x1A", bt.printerfile(300));
        // Status 0x04 reads 4, and 0x06 reads unknown both with and without a wait.
        Assert.Equal("4", bt.printerstatus());
        p.Status = 0x06;
        Assert.Equal("unknown", bt.printerstatus());
        Assert.Equal("unknown", bt.printerstatus(100));
        // A printer that does not answer within the wait leaves the zeroed reply; the read does not block.
        p.ReplyDelay = 10000;
        var late = Task.Run(() => bt.printerstatus(100));
        Assert.True(late.Wait(5000), "printerstatus waited for the reply");
        Assert.Equal("0", late.Result);
        // Once closeport(100) succeeds, a status query is back to -1.
        Assert.Equal("1", bt.closeport(100));
        Assert.Equal("-1", bt.printerstatus(100));
    }

    /// <summary>
    /// Creates the Windows Runtime Bluetooth object and starts its connection to the printer set up
    /// by printer().
    /// </summary>
    static BRIBENO.Bluetooth winrt(PrinterStandIn p)
    {
        var bt = new BRIBENO.Bluetooth();
        // Not awaited: the commands that follow wait for the connection.
        _ = bt.openport("00:11:22:33:44:55");
        return bt;
    }

    [Fact]
    public void windows_runtime_bluetooth()
    {
        var p = printer(0x02);
        // Of the three stored names, the empty one, DEMO.BAS and LOGO.BMP, filelist must return
        // only DEMO.BAS.
        p.Files[""] = new byte[0];
        p.Files["DEMO.BAS"] = new byte[10];
        p.Files["LOGO.BMP"] = new byte[10];
        var bt = winrt(p);
        bt.sendcommand("DIRECTION 1\n");
        bt.sendcommand(Encoding.ASCII.GetBytes("REFERENCE 0,0\n"));
        label(bt);
        bt.putbmp(10, 20, "LOGO.BMP");
        bt.putpcx(30, 40, "LOGO.PCX");
        Rig.waitForLines(p, spacedLabel);
        Rig.waitForLines(p, "DIRECTION 1", "REFERENCE 0,0", "PUTBMP 10,20,\"LOGO.BMP\"", "PUTPCX 30,40,\"LOGO.PCX\"");
        Assert.Equal(p.Name + "\r\n", Encoding.ASCII.GetString(bt.sendcommandandfeedback("~!T").Result));
        Assert.Equal("437\r\n", Encoding.ASCII.GetString(bt.sendcommandandfeedback(Encoding.ASCII.GetBytes("~!I")).Result));
        Assert.Equal(new[] { "DEMO.BAS" }, bt.filelist().Result);
        // PrinterStatus returns the status byte as a number, so 0x02 gives 2, not text.
        Assert.Equal(2, bt.PrinterStatus().Result);
        var console = new StringWriter();
        // about writes to Console, so its output is captured in a StringWriter to check the
        // version line.
        Console.SetOut(console);
        bt.about();
        Assert.Equal("The Version is V1.0", console.ToString().Trim());
        bt.closeport();
        p.stop();
        // No printer: openport fails and leaves the shared socket null; closing it then does nothing.
        bt = new BRIBENO.Bluetooth();
        Assert.ThrowsAny<Exception>(() => bt.openport("00:11:22:33:44:55").GetAwaiter().GetResult());
        // socket is static, so the failed open leaves it null for every instance of the class.
        Assert.Null(BRIBENO.Bluetooth.socket);
        bt.closeport();
    }

    [Fact]
    public void ethernet()
    {
        var p = printer(0x10);
        p.Files["DEMO.BAS"] = new byte[10];
        var eth = new BRIBENO.Ethernet();
        // clearbuffer before openport must not throw.
        eth.clearbuffer();
        eth.openport("127.0.0.1", p.Port);
        eth.sendcommand("DIRECTION 1\n");
        eth.sendcommand(Encoding.ASCII.GetBytes("REFERENCE 0,0\n"));
        foreach (Action send in new Action[] { () => eth.setup(60, 35, 4, 8, 1, 2, 1), eth.clearbuffer,
            () => eth.printerfont(100, 50, "3", 0, 1, 1, "Hi"), () => eth.barcode(100, 130, "128", 50, 1, 0, 3, 2, "123456"),
            eth.formfeed, eth.nobackfeed, () => eth.printlabel(1, 2), () => eth.putbmp(10, 20, "LOGO.BMP"), () => eth.putpcx(30, 40, "LOGO.PCX") })
        {
            send();
            System.Threading.Thread.Sleep(50);
        }
        Rig.waitForLines(p, spacedLabel);
        Rig.waitForLines(p, "DIRECTION 1", "REFERENCE 0,0", "PUTBMP 10,20,\"LOGO.BMP\"", "PUTPCX 30,40,\"LOGO.PCX\"");
        Assert.Equal(p.Name + "\r\n", Encoding.ASCII.GetString(eth.sendcommandandfeedback("~!T").Result));
        Assert.Equal("437\r\n", Encoding.ASCII.GetString(eth.sendcommandandfeedback(Encoding.ASCII.GetBytes("~!I")).Result));
        Assert.Equal(new[] { "DEMO.BAS" }, eth.filelist().Result);
        // Status 0x10 comes back as the number 16.
        Assert.Equal(0x10, eth.PrinterStatus().Result);
        // A reply slower than the fixed wait is still read; one slower than the wait after it is
        // read by the next query, which does not fail on the busy receive.
        p.ReplyDelay = 800;
        Assert.Equal(0x10, eth.PrinterStatus().Result);
        p.ReplyDelay = 2000;
        Assert.Equal(0, eth.PrinterStatus().Result);
        Assert.Equal(0x10, eth.PrinterStatus().Result);
        eth.closeport();
    }
}
