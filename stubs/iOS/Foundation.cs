// Stand-in for the Foundation types of Xamarin.iOS that the project uses (no iOS here).
using System;
using System.IO;
using System.Threading;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(string selector) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAttribute : Attribute
    {
        public string Name { get; }
        public RegisterAttribute(string name) { Name = name; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OutletAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ActionAttribute : Attribute
    {
        public string Selector { get; }
        public ActionAttribute(string selector) { Selector = selector; }
    }

    public class NSObject : IDisposable
    {
        public virtual void Dispose() { }
    }

    public interface INSStreamDelegate { }

    public enum NSStreamEvent { None = 0, OpenCompleted = 1, HasBytesAvailable = 2, HasSpaceAvailable = 4, ErrorOccurred = 8, EndEncountered = 16 }

    public class NSDate : NSObject
    {
        public DateTime Time;
        public static NSDate FromTimeIntervalSinceNow(double secs) => new NSDate { Time = DateTime.Now.AddSeconds(secs) };
    }

    // No events are queued here, so running the loop is waiting until the date.
    public class NSRunLoop : NSObject
    {
        public const string NSDefaultRunLoopMode = "kCFRunLoopDefaultMode";
        public static NSRunLoop Current { get; } = new NSRunLoop();
        public static NSRunLoop Main => Current;

        public void RunUntil(NSDate date)
        {
            TimeSpan wait = date.Time - DateTime.Now;
            if (wait > TimeSpan.Zero) Thread.Sleep(wait);
        }
    }

    public class NSStream : NSObject
    {
        protected readonly Stream stream;
        public NSStream(Stream stream) { this.stream = stream; }
        /// <summary>
        /// Delegate is only stored, and Schedule, Unschedule and Open do nothing, so no stream
        /// event ever reaches a delegate here, unlike Foundation, which sends events such as
        /// HasBytesAvailable to the delegate on the run loop the stream is scheduled on.
        /// </summary>
        public INSStreamDelegate Delegate { get; set; }
        public void Schedule(NSRunLoop aRunLoop, string mode) { }
        public void Unschedule(NSRunLoop aRunLoop, string mode) { }
        public void Open() { }
        public void Close() => stream.Close();
    }

    public class NSInputStream : NSStream
    {
        readonly System.Net.Sockets.Socket socket;
        public NSInputStream(System.Net.Sockets.TcpClient link) : base(link.GetStream()) { socket = link.Client; }

        public bool HasBytesAvailable() => socket.Available > 0;

        // Waits until some bytes have arrived, as on a device.
        public nint Read(byte[] buffer, uint len) => stream.Read(buffer, 0, (int)len);
    }

    public class NSOutputStream : NSStream
    {
        public NSOutputStream(Stream stream) : base(stream) { }

        // -1 when the link fails, as on a device.
        public nint Write(byte[] buffer, uint len)
        {
            try { stream.Write(buffer, 0, (int)len); }
            catch (System.Exception e) when (e is IOException || e is ObjectDisposedException) { return -1; }
            return (nint)len;
        }
    }
}
