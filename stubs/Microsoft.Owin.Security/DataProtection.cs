// Stand-in for Microsoft.Owin.Security (not served here): what SignalR names while it maps its hubs.
using Owin;

namespace Microsoft.Owin.Security.DataProtection
{
    /// <summary>
    /// Unlike the library's interface, it declares no Create method.
    /// </summary>
    public interface IDataProtectionProvider
    {
    }

    public interface IDataProtector
    {
    }

    public class DpapiDataProtectionProvider : IDataProtectionProvider
    {
        public DpapiDataProtectionProvider(string appName)
        {
        }
    }

    public static class AppBuilderExtensions
    {
        // This host gives none: SignalR on Mono then protects its tokens itself.
        public static IDataProtectionProvider GetDataProtectionProvider(this IAppBuilder app)
        {
            return null;
        }
    }
}
