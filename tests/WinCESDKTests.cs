using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Printer;
using WinCESDK;
using Xunit;

public class WinCESDKTests
{
    /// <summary>
    /// Sends a complete label: setup, clear, text and barcode, then a raw command given once as a
    /// string and once as ASCII bytes. It ends with formfeed, nobackfeed and a print of 2 sets by 3
    /// copies.
    /// </summary>
    static void label(dynamic sdk)
    {
        sdk.setup(60, 35, 4, 8, 0, 2, 0);
        sdk.clearbuffer();
        sdk.printerfont(100, 50, "3", 0, 1, 1, "TEST Word");
        sdk.barcode(100, 130, "128", 50, 1, 0, 3, 2, "123456");
        sdk.sendcommand("DIRECTION 1\n");
        sdk.sendcommand(Encoding.ASCII.GetBytes("REFERENCE 0,0\n"));
        sdk.formfeed();
        sdk.nobackfeed();
        sdk.printlabel(2, 3);
    }

    /// <summary>
    /// Lines expected from label, in order. The SDK puts a space after commas in SIZE, GAP, TEXT
    /// and BARCODE. setup(60, 35, 4, 8, 0, 2, 0) yields SIZE 60 mm, 35 mm, SPEED 4, DENSITY 8 and
    /// GAP 2 mm, 0 mm, and nobackfeed yields SET TEAR OFF.
    /// </summary>
    static readonly string[] labelLines = { "SIZE 60 mm, 35 mm", "SPEED 4", "DENSITY 8", "GAP 2 mm, 0 mm", "CLS",
        "TEXT 100,50 ,\"3\" ,0 ,1 ,1 ,\"TEST Word\"", "BARCODE 100,130 ,\"128\" ,50 ,1 ,0 ,3 ,2 ,\"123456\"",
        "DIRECTION 1", "REFERENCE 0,0", "FORMFEED", "SET TEAR OFF", "PRINT 2, 3" };

    /// <summary>
    /// Sends text through the gb2312, big5 and UTF-8 variants of printerfont and sendcommand. Each
    /// quoted string must arrive as its raw encoded bytes followed by a newline.
    /// </summary>
    static void encodings(dynamic sdk, PrinterStandIn p)
    {
        int before = p.Lines.Count;
        sdk.printerfont_gb2312(10, 10, "TSS24.BF2", 0, 1, 1, "简体");
        sdk.printerfont_big5(10, 40, "TST24.BF2", 0, 1, 1, "繁體");
        sdk.printerfont_utf8(10, 70, "0", 0, 1, 1, "ÄÖ");
        sdk.sendcommand_gb2312("TEXT 1,1,\"TSS24.BF2\",0,1,1,\"中文\"\n");
        sdk.sendcommand_big5("TEXT 2,2,\"TST24.BF2\",0,1,1,\"中文\"\n");
        sdk.sendcommand_utf8("TEXT 3,3,\"0\",0,1,1,\"中文\"\n");
        // Waits for six new lines, one per call, before the byte checks, so none of them runs
        // against a partial stream.
        Rig.waitFor(() => p.Lines.Count >= before + 6);
        var gb = Encoding.GetEncoding("gb2312");
        var big5 = Encoding.GetEncoding("big5");
        Assert.True(Rig.received(p, gb.GetBytes("\"简体\"\n")));
        Assert.True(Rig.received(p, big5.GetBytes("\"繁體\"\n")));
        Assert.True(Rig.received(p, Encoding.UTF8.GetBytes("\"ÄÖ\"\n")));
        Assert.True(Rig.received(p, gb.GetBytes("\"中文\"\n")));
        Assert.True(Rig.received(p, big5.GetBytes("\"中文\"\n")));
        Assert.True(Rig.received(p, Encoding.UTF8.GetBytes("\"中文\"\n")));
        // Guards the checks above: if both encodings gave the same bytes for this text, the gb2312
        // and big5 assertions could not tell them apart.
        Assert.NotEqual(gb.GetBytes("中文"), big5.GetBytes("中文"));
    }

    /// <summary>
    /// Uploads a small file under a printer name, sends a job file whose lines appear as commands,
    /// and places BMP and PCX images.
    /// </summary>
    static void files(dynamic sdk, PrinterStandIn p)
    {
        string logo = Path.GetTempFileName(), job = Path.GetTempFileName();
        File.WriteAllBytes(logo, new byte[] { 0x42, 0x4D, 0x0A, 0x00, 0x0D, 0xFF });
        File.WriteAllText(job, "CLS\nPUTBMP 0,0,\"LOGO.BMP\"\n");
        sdk.downloadfile(logo, "LOGO.BMP");
        sdk.sendfile(job);
        sdk.putbmp(10, 20, "LOGO.BMP");
        sdk.putpcx(30, 40, "LOGO.PCX");
        Rig.waitForLines(p, "CLS", "PUTBMP 0,0,\"LOGO.BMP\"", "PUTBMP 10,20,\"LOGO.BMP\"", "PUTPCX 30,40,\"LOGO.PCX\"");
        // The stored download must match the written bytes exactly.
        Assert.Equal(File.ReadAllBytes(logo), p.Files["LOGO.BMP"]);
    }

    [Fact]
    public void serial_connect_opens_and_closes_and_fails_on_a_missing_port()
    {
        var p = new PrinterStandIn(0);
        var socat = Rig.serial(p, out string path);
        var bt = new Bluetooth();
        // openport returns 1 on success and 0 when the path does not exist, as the calls below
        // show; the baud rate argument is optional.
        Assert.Equal(1, bt.openport(path, 9600));
        Assert.True(bt.BTIsConnected());
        Assert.Equal(1, bt.closeport());
        Assert.False(bt.BTIsConnected());
        Assert.Equal(1, bt.openport_delay(path, 100));
        Assert.Equal(1, bt.closeport(100));
        Assert.Equal(1, bt.openport(path));
        Assert.Equal(1, bt.closeport());
        Assert.Equal(0, bt.openport("/dev/no-such-port", 9600));
        Assert.Equal(0, bt.openport_delay("/dev/no-such-port", 100));
        Assert.False(bt.BTIsConnected());
        Rig.end(socat);
    }

    [Fact]
    public void serial_label_reaches_the_printer()
    {
        var p = new PrinterStandIn(0);
        var socat = Rig.serial(p, out string path);
        var bt = new Bluetooth();
        bt.openport(path);
        label(bt);
        Rig.waitForLines(p, labelLines);
        // Six prints come from PRINT 2, 3, the product of its two numbers.
        Assert.Equal(6, p.Printed);
        bt.closeport();
        Rig.end(socat);
    }

    [Fact]
    public void serial_text_goes_out_in_each_encoding()
    {
        var p = new PrinterStandIn(0);
        var socat = Rig.serial(p, out string path);
        var bt = new Bluetooth();
        bt.openport(path, 9600);
        encodings(bt, p);
        bt.closeport();
        Rig.end(socat);
    }

    [Fact]
    public void serial_files_and_images()
    {
        var p = new PrinterStandIn(0);
        var socat = Rig.serial(p, out string path);
        var bt = new Bluetooth();
        bt.openport(path, 9600);
        files(bt, p);
        bt.closeport();
        Rig.end(socat);
    }

    [Fact]
    public void serial_status_queries_read_the_printer_reply()
    {
        // Status 0x0A is read back as 10, as the byte 0x0A, and as the string "0A " with a
        // trailing space. The complete status is FullStatus wrapped in the bytes 0x02 and 0x03.
        var p = new PrinterStandIn(0) { Status = 0x0A, FullStatus = "E@@`" };
        var socat = Rig.serial(p, out string path);
        var bt = new Bluetooth();
        bt.openport(path, 9600);
        Assert.Equal(10, bt.GetStatus());
        Assert.Equal(10, bt.Printer_Status());
        Assert.Equal(10, bt.Printer_Status(500));
        Assert.Equal(0x0A, bt.Printer_Status_Byte());
        Assert.Equal(0x0A, bt.Printer_Status_Byte(500));
        Assert.Equal("0A ", bt.Printer_Status_String());
        Assert.Equal("0A ", bt.Printer_Status_String(500));
        Assert.StartsWith("\u0002E@@`\u0003", bt.Printer_CompleteStatus());
        Assert.StartsWith("\u0002E@@`\u0003", bt.Printer_CompleteStatus(500));
        bt.closeport();
        Rig.end(socat);
    }

    /// <summary>
    /// Each open call accepts an optional timeout argument, and closeport accepts an optional
    /// delay.
    /// </summary>
    [Fact]
    public void wifi_connect_opens_and_closes_and_fails_with_no_printer()
    {
        var p = new PrinterStandIn(0);
        var wifi = new WiFi();
        Assert.Equal(1, wifi.openport("127.0.0.1", p.Port));
        Assert.True(wifi.EthernetIsConnected());
        Assert.Equal(1, wifi.closeport());
        Assert.Equal(1, wifi.openport("127.0.0.1", p.Port, 100));
        Assert.Equal(1, wifi.closeport(100));
        Assert.Equal(1, wifi.openportAsyn("127.0.0.1", p.Port, 300));
        Assert.True(wifi.EthernetIsConnected());
        wifi.closeport();
        Assert.Equal(1, wifi.openportAsyn("127.0.0.1", p.Port));
        // Without a timeout, openportAsyn can return before the link is up, so the test polls
        // until it connects.
        Rig.waitFor(() => wifi.EthernetIsConnected());
        wifi.closeport();
        p.stop();
        Assert.Equal(0, wifi.openport("127.0.0.1", p.Port));
        Assert.Equal(0, wifi.openport("127.0.0.1", p.Port, 100));
        // With no printer listening, the plain opens return 0, but openportAsyn still returns 1;
        // only EthernetIsConnected shows the failure.
        Assert.Equal(1, wifi.openportAsyn("127.0.0.1", p.Port, 300));
        Assert.False(wifi.EthernetIsConnected());
    }

    [Fact]
    public void wifi_label_and_encodings_reach_the_printer()
    {
        var p = new PrinterStandIn(0);
        var wifi = new WiFi();
        wifi.openport("127.0.0.1", p.Port);
        label(wifi);
        Rig.waitForLines(p, labelLines);
        Assert.Equal(6, p.Printed);
        // Continuous stock (sensor 3) is a gap of 0 mm.
        wifi.setup(60, 35, 4, 8, 3, 2, 0);
        Rig.waitForLines(p, "GAP 0 mm, 0 mm");
        encodings(wifi, p);
        wifi.closeport();
    }

    [Fact]
    public void wifi_files_and_images()
    {
        var p = new PrinterStandIn(0);
        var wifi = new WiFi();
        wifi.openport("127.0.0.1", p.Port);
        files(wifi, p);
        wifi.closeport();
    }

    [Fact]
    public void wifi_status_and_printer_information()
    {
        var p = new PrinterStandIn(0) { Status = 0x01, Codepage = "950" };
        p.Files["A.BAS"] = new byte[100];
        var wifi = new WiFi();
        wifi.openport("127.0.0.1", p.Port);
        // Three labels of 40 mm plus a 10 mm gap add up to 150 mm, which the mileage below reports
        // as 0.150.
        wifi.sendcommand("SIZE 60 mm, 40 mm\nGAP 10 mm, 0 mm\nPRINT 3\n");
        Assert.Equal(1, wifi.GetStatus());
        Assert.Equal(1, wifi.GetStatus(300));
        Assert.Equal(1, wifi.Printer_Status());
        Assert.Equal(1, wifi.Printer_Status(300));
        Assert.Equal(1, wifi.Printer_Status_Byte());
        Assert.Equal(1, wifi.Printer_Status_Byte(300));
        Assert.Equal("01 ", wifi.Printer_Status_String());
        Assert.Equal("01 ", wifi.Printer_Status_String(300));
        Assert.StartsWith("\x02@@@@\x03", wifi.Printer_CompleteStatus());
        Assert.StartsWith("\x02@@@@\x03", wifi.Printer_CompleteStatus(300));
        Assert.StartsWith("0.150\r\n", wifi.Printer_Mileage());
        Assert.StartsWith("0.150\r\n", wifi.Printer_Mileage(300));
        string free = (PrinterStandIn.Capacity - 100) + "\r\n";
        Assert.StartsWith(free, wifi.Printer_Memory());
        Assert.StartsWith(free, wifi.Printer_Memory(300));
        // The file list ends with the byte 0x1A after the CRLF-terminated names.
        Assert.StartsWith("A.BAS\r\n\x1A", wifi.Printer_Files());
        Assert.StartsWith("A.BAS\r\n\x1A", wifi.Printer_Files(300));
        Assert.StartsWith("950\r\n", wifi.Printer_Codepage());
        Assert.StartsWith("950\r\n", wifi.Printer_Codepage(300));
        Assert.StartsWith(p.Name + "\r\n", wifi.Printer_Name());
        Assert.StartsWith(p.Name + "\r\n", wifi.Printer_Name(300));
        wifi.closeport();
    }
}
