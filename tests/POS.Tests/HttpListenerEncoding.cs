using System;
using System.Runtime.CompilerServices;

namespace POS.Tests
{
    /// <summary>
    /// Under Mono, once the code pages provider is registered (the device libraries and their fakes
    /// register it), HttpListener's request URI builder fails to start: it asks for the system
    /// ANSI code page, which the provider looks up through Windows. It starts here, first, so the
    /// voucher server of stubs/FakeDevices answers in whatever order the tests run.
    /// </summary>
    internal static class HttpListenerEncoding
    {
        [ModuleInitializer]
        internal static void Initialize()
        {
            var builder = Type.GetType("System.Net.HttpListenerRequestUriBuilder, System");
            if (builder != null)
                RuntimeHelpers.RunClassConstructor(builder.TypeHandle);
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>The attribute C# reads for a module initializer, which net48 lacks.</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
