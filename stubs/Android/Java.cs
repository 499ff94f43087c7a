// Stand-in for the Java.* types of Xamarin.Android that the project uses (no Android here).
// Paths under /sdcard/ are read from the folder in the setting ANDROID_SDCARD (default: sdcard in the temp folder).
using System;
using System.IO;

namespace Java.Lang
{
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }

    public class UnsupportedEncodingException : IOException
    {
        public UnsupportedEncodingException(string message) : base(message) { }
    }

    public class FileInputStream
    {
        readonly FileStream file;

        public FileInputStream(string name)
        {
            if (name.StartsWith("/sdcard/"))
                name = Path.Combine(Environment.GetEnvironmentVariable("ANDROID_SDCARD") ?? Path.Combine(Path.GetTempPath(), "sdcard"), name.Substring(8));
            file = File.OpenRead(name);
        }

        public int Available() => (int)(file.Length - file.Position);

        // -1 at the end of the file, as in Java.
        public int Read(byte[] b)
        {
            int n = file.Read(b, 0, b.Length);
            return n == 0 && b.Length > 0 ? -1 : n;
        }

        public void Close() => file.Close();
    }
}

namespace Java.Util
{
    public class UUID
    {
        readonly Guid value;
        UUID(Guid value) { this.value = value; }
        public static UUID FromString(string name) => new UUID(Guid.Parse(name));
        public override string ToString() => value.ToString();
    }
}
