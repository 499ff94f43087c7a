using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Net.Sockets;
using Android.Util;

using System.Linq;

namespace wifitest
{
    [Activity(Label = "wifitest", MainLauncher = true, Icon = "@drawable/icon")]
    public class MainActivity : Activity
    {
        Button button;
        bribeno.wifi wf = new bribeno.wifi();

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            

            // Set our view from the "main" layout resource
            SetContentView (Resource.Layout.Main);
            
            button = FindViewById<Button>(Resource.Id.button1);
            // The label is printed synchronously on the UI thread, so the button stays
            // unresponsive until the printer exchange ends.
            // A failed printer exchange shows its message on the button instead of "Success".
            button.Click += (object b, EventArgs c) => { try { button.Text = test(); } catch (Exception e) { button.Text = e.Message; } };

        }
        public String test()
        {
            string printeraddr = Environment.GetEnvironmentVariable("PRINTER_ADDRESS") ?? "192.168.0.105";
            wf.openport(printeraddr, 9100);
            try
            {
                // Printer setup commands must come before clearbuffer and the drawing calls, since
                // they define the label the image is laid out on.
                wf.sendcommand("SIZE 60 mm,35 mm\r\n");
                wf.sendcommand("GAP 0 mm,0 mm\r\n");
                wf.sendcommand("DIRECTION 1\r\n");
                wf.clearbuffer();
                wf.printerfont(100, 50, "3", 0, 1, 1, "TEST Word");
                wf.barcode(100, 130, "128", 50, 1, 0, 3, 2, "123456");
                wf.printlabel(1, 1);
            }
            finally
            {
                // closeport gets the value 500, giving the printer time before the socket closes,
                // also when a send fails.
                wf.closeport(500);
            }
            // "Success" is returned whenever no call throws.
            return "Success";
        }

    }
}
