/*
 * Shows a link between the mobile and desktop views. On load it asks the FriendlyUrls resolver
 * which view the current request uses, and it records that view and the other one. It then builds
 * a link to the switch route that carries the other view and a return address. If no route with
 * the switch name is registered, the control hides itself and SwitchUrl stays null.
 */
using System;
using System.Web;
using System.Web.Routing;

namespace galtatix
{
    public partial class ViewSwitcher : System.Web.UI.UserControl
    {
        protected string CurrentView { get; private set; }
        protected string AlternateView { get; private set; }
        protected string SwitchUrl { get; private set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            bool isMobile = Microsoft.AspNet.FriendlyUrls.Resolvers.WebFormsFriendlyUrlResolver.IsMobileView(new HttpContextWrapper(Context));
            CurrentView = isMobile ? "Mobile" : "Desktop";
            AlternateView = isMobile ? "Desktop" : "Mobile";

            string switchRouteName = "AspNet.FriendlyUrls.SwitchView";
            RouteBase switchRoute = RouteTable.Routes[switchRouteName];
            if (switchRoute == null)
            {
                Visible = false;
            }
            else
            {
                string switchUrl = GetRouteUrl(switchRouteName, new { view = AlternateView, __FriendlyUrls_SwitchViews = true });
                // The raw URL is encoded so that its own query string and ampersands stay inside
                // the single ReturnUrl value.
                switchUrl += "?ReturnUrl=" + HttpUtility.UrlEncode(Request.RawUrl);
                SwitchUrl = switchUrl;
            }
        }
    }
}
