// Stand-in for Microsoft.AspNet.FriendlyUrls (not served here), RedirectMode.Off only: .aspx URLs are served as they are.
using System.Web;
using System.Web.Hosting;
using System.Web.Routing;

namespace Microsoft.AspNet.FriendlyUrls
{
    public enum RedirectMode
    {
        Off
    }

    public class FriendlyUrlSettings
    {
        public RedirectMode AutoRedirectMode { get; set; }
    }

    public static class FriendlyUrlsExtensions
    {
        /// <summary>
        /// Settings are ignored, so .aspx URLs are never redirected; the library redirects them to
        /// extensionless URLs when AutoRedirectMode is Permanent or Temporary.
        /// </summary>
        public static void EnableFriendlyUrls(this RouteCollection routes, FriendlyUrlSettings settings)
        {
            routes.Add(new ExtensionlessRoute());
        }
    }

    // Serves an extensionless URL by its .aspx page.
    internal class ExtensionlessRoute : RouteBase
    {
        public override RouteData GetRouteData(HttpContextBase context)
        {
            string page = context.Request.AppRelativeCurrentExecutionFilePath + ".aspx";
            return HostingEnvironment.VirtualPathProvider.FileExists(page) ? new RouteData(this, new PageRouteHandler(page)) : null;
        }

        public override VirtualPathData GetVirtualPath(RequestContext requestContext, RouteValueDictionary values)
        {
            return null;
        }
    }
}

namespace Microsoft.AspNet.FriendlyUrls.Resolvers
{
    public static class WebFormsFriendlyUrlResolver
    {
        public static bool IsMobileView(HttpContextBase httpContext)
        {
            return httpContext.Request.Browser.IsMobileDevice;
        }
    }
}
