// Stand-in for Microsoft.Owin.Host.SystemWeb (not served here): runs requests through the pipeline of owin:AppStartup.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Compilation;
using Microsoft.Owin.Builder;

namespace Microsoft.Owin.Host.SystemWeb
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public class OwinHttpModule : IHttpModule
    {
        private static readonly Lazy<AppFunc> Pipeline = new Lazy<AppFunc>(() =>
        {
            var builder = new AppBuilder();
            builder.Properties["builder.DefaultApp"] = (AppFunc)(env => Task.FromResult(env["host.PassedOn"] = true));
            Type startup = BuildManager.GetType(ConfigurationManager.AppSettings["owin:AppStartup"], true);
            startup.GetMethod("Configuration").Invoke(Activator.CreateInstance(startup), new object[] { builder });
            return (AppFunc)builder.Build(typeof(AppFunc));
        });

        public void Init(HttpApplication application)
        {
            var handler = new EventHandlerTaskAsyncHelper(Serve);
            application.AddOnPostAuthorizeRequestAsync(handler.BeginEventHandler, handler.EndEventHandler);
        }

        public void Dispose()
        {
        }

        private static async Task Serve(object sender, EventArgs e)
        {
            HttpContext context = ((HttpApplication)sender).Context;
            HttpRequest request = context.Request;
            var body = new ResponseBody { Response = context.Response };
            var env = body.Env = new Dictionary<string, object>
            {
                { "owin.RequestMethod", request.HttpMethod },
                { "owin.RequestScheme", request.Url.Scheme },
                { "owin.RequestPath", request.Path },
                { "owin.RequestQueryString", request.Url.Query.TrimStart('?') },
                { "owin.RequestHeaders", request.Headers.AllKeys.ToDictionary(name => name, request.Headers.GetValues, StringComparer.OrdinalIgnoreCase) },
                { "owin.RequestBody", request.InputStream },
                { "owin.ResponseHeaders", new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase) },
                { "owin.ResponseBody", body }
            };
            await Pipeline.Value(env);
            if (!env.ContainsKey("host.PassedOn"))
            {
                body.Flush();
                context.ApplicationInstance.CompleteRequest();
            }
        }

        // Sends the OWIN status and headers before the first byte.
        private class ResponseBody : MemoryStream
        {
            public HttpResponse Response;
            public IDictionary<string, object> Env;
            private bool started;

            private void Start()
            {
                if (started)
                    return;
                started = true;
                object status;
                Response.StatusCode = Env.TryGetValue("owin.ResponseStatusCode", out status) ? (int)status : 200;
                foreach (var header in (IDictionary<string, string[]>)Env["owin.ResponseHeaders"])
                    foreach (string value in header.Value)
                        Response.AppendHeader(header.Key, value);
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                Start();
                Response.OutputStream.Write(buffer, offset, count);
            }

            public override void Flush()
            {
                Start();
                Response.Flush();
            }
        }
    }
}
