// Stand-in for Microsoft.AspNet.FriendlyUrls (not served here), RedirectMode.Off only: .aspx URLs are served as they are.
using System;
using System.IO;
using System.Web;
using System.Web.Compilation;
using System.Web.Routing;
using System.Web.UI;
using Microsoft.AspNet.FriendlyUrls.Resolvers;
using static System.Web.Hosting.HostingEnvironment;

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
        public static void EnableFriendlyUrls(this RouteCollection routes, FriendlyUrlSettings settings)
        {
            routes.Add("AspNet.FriendlyUrls.SwitchView", new Route("__FriendlyUrls_SwitchView/{view}",
                new RouteValueDictionary { { "__FriendlyUrls_SwitchViews", true } }, new FriendlyUrlRoute()));
            routes.Add(new FriendlyUrlRoute());
            routes.RouteExistingFiles = true;
        }
    }

    // Serves a URL by its .aspx page, X.Mobile.Master for X.Master in mobile view; as SwitchView's handler, stores the view.
    internal class FriendlyUrlRoute : RouteBase, IRouteHandler, IHttpHandler
    {
        public bool IsReusable => true;

        public override RouteData GetRouteData(HttpContextBase context)
        {
            string page = context.Request.AppRelativeCurrentExecutionFilePath;
            page += page.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase) ? "" : ".aspx";
            return VirtualPathProvider.FileExists(page) ? new RouteData(this, this) { DataTokens = { { "page", page } } } : null;
        }

        public override VirtualPathData GetVirtualPath(RequestContext requestContext, RouteValueDictionary values)
        {
            return null;
        }

        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            var path = (string)requestContext.RouteData.DataTokens["page"];
            if (path == null)
                return this;
            var page = (Page)BuildManager.CreateInstanceFromVirtualPath(path, typeof(Page));
            page.PreInit += (sender, e) =>
            {
                string mobile = Path.ChangeExtension(page.MasterPageFile ?? "", ".Mobile.Master");
                if (WebFormsFriendlyUrlResolver.IsMobileView(requestContext.HttpContext) && VirtualPathProvider.FileExists(mobile))
                    page.MasterPageFile = mobile;
            };
            return page;
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.Cookies.Add(new HttpCookie("__FriendlyUrls_View", (string)context.Request.RequestContext.RouteData.Values["view"]));
            context.Response.Redirect(context.Request.QueryString["ReturnUrl"] ?? "~/");
        }
    }
}

namespace Microsoft.AspNet.FriendlyUrls.Resolvers
{
    public static class WebFormsFriendlyUrlResolver
    {
        public static bool IsMobileView(HttpContextBase httpContext)
        {
            HttpCookie view = httpContext.Request.Cookies["__FriendlyUrls_View"];
            return view != null ? view.Value == "Mobile" : httpContext.Request.Browser.IsMobileDevice;
        }
    }
}
