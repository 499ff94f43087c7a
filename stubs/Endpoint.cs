// Shared by the device stand-ins: where the printer stand-in listens, from the setting
// PRINTER_STANDIN ("host:port", default 127.0.0.1:9100).
using System;
using System.Net.Sockets;

static class PrinterEndpoint
{
    public static TcpClient connect()
    {
        string[] hostPort = (Environment.GetEnvironmentVariable("PRINTER_STANDIN") ?? "127.0.0.1:9100").Split(':');
        return new TcpClient(hostPort[0], int.Parse(hostPort[1]));
    }
}
