using System;
using System.Net.Sockets;
using Android.App;
using Android.Widget;
using Printer;
using Xunit;

public class WifitestTests
{
    [Fact]
    public void button_prints_the_test_label_and_shows_success()
    {
        Environment.SetEnvironmentVariable("PRINTER_ADDRESS", "127.0.0.1");
        var p = new PrinterStandIn(9100);
        Activity app = Launcher.start(typeof(wifitest.MainActivity).Assembly);
        var button = (Button)Assert.Single(app.Views);
        Assert.Equal("Hello World, Click Me!", button.Text);
        Launcher.click(app, "button1");
        Assert.Equal("Success", button.Text);
        // The seven lines must arrive in this order, from the label size through the single print.
        Rig.waitForLines(p, "SIZE 60 mm,35 mm", "GAP 0 mm,0 mm", "DIRECTION 1", "CLS", "TEXT 100,50,\"3\",0,1,1,\"TEST Word\"",
            "BARCODE 100,130,\"128\",50,1,0,3,2,\"123456\"", "PRINT 1, 1");
        Assert.Equal(1, p.Printed);
        p.stop();
        // With no printer listening the button shows the failure, and the app keeps running.
        app = Launcher.start(typeof(wifitest.MainActivity).Assembly);
        Launcher.click(app, "button1");
        // Only the start is compared, so any text after the refused-connection message does not
        // fail the test.
        Assert.StartsWith(new SocketException((int)SocketError.ConnectionRefused).Message, ((Button)app.Views[0]).Text);
    }
}
