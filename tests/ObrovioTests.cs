/*
 * Tests obrovio.bluetooth against a PrinterStandIn reached through PRINTER_STANDIN.
 * BLUETOOTH_ENABLED=0 turns Bluetooth off, and ANDROID_SDCARD names the folder files are read
 * from. Most methods answer the string 1 on success and -1 when the port is not open or the link
 * fails. Queries return the printer's reply followed by NUL characters, so those checks use
 * StartsWith.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Printer;
using SkiaSharp;
using Xunit;

public class ObrovioTests
{
    const string address = "00:11:22:33:44:55";

    /// <summary>
    /// Points the Bluetooth classes at p and fails the test at once unless openport answers 1.
    /// </summary>
    static obrovio.bluetooth open(PrinterStandIn p)
    {
        Environment.SetEnvironmentVariable("PRINTER_STANDIN", "127.0.0.1:" + p.Port);
        var bt = new obrovio.bluetooth();
        Assert.Equal("1", bt.openport(address));
        return bt;
    }

    [Fact]
    public void connect_and_close()
    {
        var p = new PrinterStandIn(0);
        var bt = open(p);
        Assert.True(bt.IsConnected);
        Assert.Equal("1", bt.closeport());
        Assert.False(bt.IsConnected);
        // A second closeport on a port that is already closed answers -1.
        Assert.Equal("-1", bt.closeport(10));
        Assert.Equal("1", bt.openport_without_security(address));
        Assert.Equal("1", bt.closeport(100));
        // BLUETOOTH_ENABLED=0 makes both kinds of open answer -1 and leaves IsConnected false.
        Environment.SetEnvironmentVariable("BLUETOOTH_ENABLED", "0");
        Assert.Equal("-1", bt.openport(address));
        Assert.Equal("-1", bt.openport_without_security(address));
        Assert.False(bt.IsConnected);
        Environment.SetEnvironmentVariable("BLUETOOTH_ENABLED", null);
        p.stop();
        Assert.Equal("-1", bt.openport(address));
        // Closing a port that no open got as far as creating fails the same way.
        Assert.Equal("-1", new obrovio.bluetooth().closeport(10));
    }

    [Fact]
    public void label_commands_reach_the_printer()
    {
        // clearbuffer with no open port gives -1 rather than throwing.
        Assert.Equal("-1", new obrovio.bluetooth().clearbuffer());
        var p = new PrinterStandIn(0);
        var bt = open(p);
        Assert.Equal("1", bt.sendcommand("DIRECTION 1\r\n"));
        Assert.Equal("1", bt.sendcommand(Encoding.ASCII.GetBytes("REFERENCE 0,0\r\n")));
        Assert.Equal("1", bt.sendcommandBig5("TEXT 1,1,\"TST24.BF2\",0,1,1,\"中文\"\r\n"));
        Assert.Equal("1", bt.sendcommandUTF8("TEXT 2,2,\"0\",0,1,1,\"中文\"\r\n"));
        Assert.Equal("1", bt.setup(40, 30, 4, 8, 0, 2, 0));
        Assert.Equal("1", bt.clearbuffer());
        Assert.Equal("1", bt.barcode(50, 100, "128", 70, 1, 0, 2, 2, "ABC"));
        Assert.Equal("1", bt.printerfont(100, 50, "3", 0, 1, 1, "Hi"));
        Assert.Equal("1", bt.formfeed());
        Assert.Equal("1", bt.nobackfeed());
        Assert.Equal("1", bt.printlabel(2, 1));
        Assert.Equal("1", bt.restart());
        // Unlike bribeno.wifi, this class keeps a space before the commas in BARCODE and TEXT.
        // setup(40, 30, 4, 8, 0, 2, 0) gives SIZE 40 mm, 30 mm and GAP 2 mm, 0 mm.
        Rig.waitForLines(p, "DIRECTION 1", "REFERENCE 0,0", "TEXT 2,2,\"0\",0,1,1,\"中文\"", "SIZE 40 mm, 30 mm", "SPEED 4",
            "DENSITY 8", "GAP 2 mm, 0 mm", "CLS", "BARCODE 50,100 ,\"128\" ,70 ,1 ,0 ,2 ,2 ,\"ABC\"",
            "TEXT 100,50 ,\"3\" ,0 ,1 ,1 ,\"Hi\"", "FORMFEED", "SET TEAR OFF", "PRINT 2, 1", "ESC !R");
        // As in the bribeno tests, the Big5 text is checked as code page 950 bytes.
        Assert.True(Rig.received(p, Encoding.GetEncoding(950).GetBytes("\"中文\"\r\n")));
        Assert.Equal(2, p.Printed);
        bt.closeport(10);
        Assert.Equal("-1", bt.clearbuffer());
    }

    [Fact]
    public void files_from_the_download_folder()
    {
        // ANDROID_SDCARD names a fresh temporary root, and files are looked up in its Download
        // subfolder.
        string sdcard = Path.Combine(Path.GetTempPath(), "sdcard-" + Guid.NewGuid());
        Directory.CreateDirectory(Path.Combine(sdcard, "Download"));
        Environment.SetEnvironmentVariable("ANDROID_SDCARD", sdcard);
        byte[] image = { 0x0A, 0x05, 0x01, 0x0D, 0x0A, 0xFF };
        foreach (string name in new[] { "LOGO.PCX", "LOGO.BMP", "FONT.TTF" }) File.WriteAllBytes(Path.Combine(sdcard, "Download", name), image);
        File.WriteAllText(Path.Combine(sdcard, "Download", "job.txt"), "CLS\r\nPRINT 1\r\n");
        File.WriteAllBytes(Path.Combine(sdcard, "Download", "empty.txt"), new byte[0]);
        var p = new PrinterStandIn(0);
        var bt = open(p);
        Assert.Equal("1", bt.sendfile("job.txt"));
        // The empty file is sent on a task with a 5 s limit, so a send that waits for data that
        // never comes fails the test instead of hanging it.
        var empty = Task.Run(() => bt.sendfile("empty.txt"));
        Assert.True(empty.Wait(5000), "sendfile of an empty file never returned");
        Assert.Equal("1", empty.Result);
        Assert.Equal("1", bt.downloadpcx("LOGO.PCX"));
        Assert.Equal("1", bt.downloadbmp("LOGO.BMP"));
        Assert.Equal("1", bt.downloadttf("FONT.TTF"));
        // A name not present in Download gives -1.
        Assert.Equal("-1", bt.downloadbmp("MISSING.BMP"));
        // Three stored files come from the PCX, BMP and TTF downloads, and one printed label from
        // the PRINT 1 in job.txt; job.txt itself is not stored.
        Rig.waitFor(() => p.Files.Count == 3 && p.Printed == 1);
        // The PCX and TTF downloads reach the printer byte for byte unchanged.
        Assert.Equal(image, p.Files["LOGO.PCX"]);
        Assert.Equal(image, p.Files["FONT.TTF"]);
        bt.closeport(10);
        Environment.SetEnvironmentVariable("ANDROID_SDCARD", null);
    }

    [Fact]
    public void picture_is_sent_as_cpcl_hex()
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
        // A 10 by 2 picture, white except for black at (0,0) and (9,1), a dark colour at (3,0) and
        // a light one at (5,0).
        using (var bitmap = new SKBitmap(10, 2))
        {
            bitmap.Erase(SKColors.White);
            bitmap.SetPixel(0, 0, SKColors.Black);
            bitmap.SetPixel(3, 0, new SKColor(200, 100, 50));
            bitmap.SetPixel(5, 0, new SKColor(200, 200, 150));
            bitmap.SetPixel(9, 1, SKColors.Black);
            using var file = File.Create(path);
            bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
        }
        var p = new PrinterStandIn(0);
        var bt = open(p);
        bt.sendpicture_CPCL(5, 6, path);
        // EG 2 2 5 6 means 2 bytes per row for 10 pixels, 2 rows, and position 5, 6. Row 0 is 90
        // 00, with bits for pixels 0 and 3, so (200,100,50) prints and (200,200,150) does not. Row
        // 1 is 00 40, the bit for pixel 9.
        Rig.waitForLines(p, "EG 2 2 5 6 90000040");
        // byteArrayToHex writes two lowercase digits per byte.
        Assert.Equal("0fa0", obrovio.bluetooth.byteArrayToHex(new byte[] { 0x0F, 0xA0 }));
        bt.closeport(10);
    }

    [Fact]
    public void queries_return_the_printer_replies()
    {
        // Unconnected queries answer -1.
        Assert.Equal("-1", new obrovio.bluetooth().printername());
        Assert.Equal("-1", new obrovio.bluetooth().status());
        var p = new PrinterStandIn(0) { Status = 0x0C, Codepage = "850" };
        p.Files["A.BAS"] = new byte[24];
        var bt = open(p);
        // The read ends with the reply; it does not wait for more.
        var name = Task.Run(() => bt.printername());
        Assert.True(name.Wait(5000), "printername never returned");
        Assert.StartsWith(p.Name + "\r\n\0", name.Result);
        Assert.StartsWith(p.Name + "\r\n\0", bt.printername(300));
        // One 24-byte file is stored, so free memory is Capacity minus 24.
        string free = (PrinterStandIn.Capacity - 24) + "\r\n\0";
        Assert.StartsWith(free, bt.printermemory());
        Assert.StartsWith(free, bt.printermemory(300));
        Assert.StartsWith("0.000\r\n\0", bt.printermileage());
        Assert.StartsWith("0.000\r\n\0", bt.printermileage(300));
        Assert.StartsWith("850\r\n\0", bt.printercodepage());
        Assert.StartsWith("850\r\n\0", bt.printercodepage(300));
        Assert.StartsWith("A.BAS\r\n\x1A\0", bt.printerfile());
        Assert.StartsWith("A.BAS\r\n\x1A\0", bt.printerfile(300));
        // Status 0x0C reads C from both printerstatus and queryprinter, and 0x20 reads 20. Here
        // 0x06 gives an empty string, where bribeno answers unknown.
        Assert.Equal("C", bt.printerstatus());
        Assert.Equal("C", bt.queryprinter());
        p.Status = 0x20;
        Assert.Equal("20", bt.printerstatus(300));
        Assert.Equal("20", bt.queryprinter(300));
        p.Status = 0x06;
        Assert.Equal("", bt.printerstatus(300));
        // status turns the full-status reply into text: the printer's default gives Ready, E@@`
        // gives Head Open and E@@A gives No Paper.
        Assert.Equal("Ready", bt.status());
        p.FullStatus = "E@@`";
        Assert.Equal("Head Open", bt.status(300));
        p.FullStatus = "E@@A";
        Assert.Equal("No Paper", bt.status(300, 300));
        // A reply that is no status frame leaves the last text in place.
        p.FullStatus = "E@";
        Assert.Equal("No Paper", bt.status(300, 300));
        bt.closeport(10);
    }
}
