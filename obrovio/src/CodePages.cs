using System.Runtime.CompilerServices;
using System.Text;

namespace obrovio
{
    static class CodePages
    {
        // Big5 (code page 950) comes from the code page provider on .NET; it is registered once, when the library loads.
        [ModuleInitializer]
        internal static void register() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }
}
