// Stand-in for ExternalAccessory (no iOS device here): one connected accessory speaking
// "com.issc.datapath" (none when the setting ACCESSORY_CONNECTED is "0"), whose session streams
// are a TCP link to the printer stand-in.
using System.Net.Sockets;
using Foundation;

namespace ExternalAccessory
{
    public class EAAccessory : NSObject
    {
        public string[] ProtocolStrings { get; } = { "com.issc.datapath" };
    }

    public class EAAccessoryManager : NSObject
    {
        public static EAAccessoryManager SharedAccessoryManager { get; } = new EAAccessoryManager();
        public EAAccessory[] ConnectedAccessories =>
            System.Environment.GetEnvironmentVariable("ACCESSORY_CONNECTED") == "0" ? new EAAccessory[0] : new[] { new EAAccessory() };
    }

    public class EASession : NSObject
    {
        readonly TcpClient link;
        public NSInputStream InputStream { get; }
        public NSOutputStream OutputStream { get; }

        public EASession(EAAccessory accessory, string protocol)
        {
            if (accessory == null) throw new System.ArgumentNullException(nameof(accessory));
            link = PrinterEndpoint.connect();
            InputStream = new NSInputStream(link);
            OutputStream = new NSOutputStream(link.GetStream());
        }

        public override void Dispose() => link.Close();
    }
}
