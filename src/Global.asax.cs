/*
 * At application start, RouteConfig registers the site's routes into the shared route table.
 */
using System.Web;
using System.Web.Routing;

namespace galtatix
{
    public class Global : HttpApplication
    {
        protected void Application_Start()
        {
            RouteConfig.RegisterRoutes(RouteTable.Routes);
        }
    }
}
