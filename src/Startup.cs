/*
 * OWIN startup that maps the SignalR endpoints, which makes hubs such as ChatHub reachable.
 */
using System.Web;

namespace galtatix
{
    using Owin;

    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            app.MapSignalR();
        }
    }
}
