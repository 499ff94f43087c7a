// Stand-in for ExternalAccessory (no iOS device here): one connected accessory speaking
// "com.issc.datapath", whose session streams are a TCP link to the printer stand-in.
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
        public EAAccessory[] ConnectedAccessories { get; } = { new EAAccessory() };
    }

    public class EASession : NSObject
    {
        readonly TcpClient link;
        public NSInputStream InputStream { get; }
        public NSOutputStream OutputStream { get; }

        public EASession(EAAccessory accessory, string protocol)
        {
            link = PrinterEndpoint.connect();
            InputStream = new NSInputStream(link);
            OutputStream = new NSOutputStream(link.GetStream());
        }

        public override void Dispose() => link.Close();
    }
}
