using System.Runtime.CompilerServices;
using System.Text;

namespace WinCESDK
{
    static class CodePages
    {
        // gb2312 and big5 come from the code page provider on .NET; it is registered once, when the library loads.
        [ModuleInitializer]
        internal static void register() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }
}
