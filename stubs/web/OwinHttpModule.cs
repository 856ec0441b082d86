// Stand-in for Microsoft.Owin.Host.SystemWeb (not served here): runs requests through the pipeline of owin:AppStartup;
// what it passes on goes back to ASP.NET.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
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
            // Only the owin:AppStartup app setting names the startup class here; the library also
            // finds it through an OwinStartup assembly attribute or a class named Startup.
            Type startup = BuildManager.GetType(ConfigurationManager.AppSettings["owin:AppStartup"], true);
            startup.GetMethod("Configuration").Invoke(Activator.CreateInstance(startup), new object[] { builder });
            return (AppFunc)builder.Build(typeof(AppFunc));
        });

        public void Init(HttpApplication application)
        {
            var handler = new EventHandlerTaskAsyncHelper(Serve);
            // The pipeline runs at PostAuthorizeRequest here; the library runs middleware at
            // PreHandlerExecute unless stage markers choose another stage.
            application.AddOnPostAuthorizeRequestAsync(handler.BeginEventHandler, handler.EndEventHandler);
        }

        public void Dispose()
        {
        }

        private static async Task Serve(object sender, EventArgs e)
        {
            HttpContext context = ((HttpApplication)sender).Context;
            HttpRequest request = context.Request;
            var owin = new OwinContext();
            owin.Request.Method = request.HttpMethod;
            owin.Request.Scheme = request.Url.Scheme;
            owin.Request.Path = new PathString(request.Path);
            owin.Request.QueryString = new QueryString(request.Url.Query.TrimStart('?'));
            owin.Request.Body = request.InputStream;
            foreach (string name in request.Headers)
                owin.Request.Headers.SetValues(name, request.Headers.GetValues(name));
            var body = new ResponseBody { Response = context.Response, Owin = owin.Response };
            owin.Response.Body = body;
            await Pipeline.Value(owin.Environment);
            if (!owin.Environment.ContainsKey("host.PassedOn"))
            {
                body.Start();
                context.ApplicationInstance.CompleteRequest();
            }
        }

        // Sends the OWIN status and headers before the first byte.
        private class ResponseBody : MemoryStream
        {
            public HttpResponse Response;
            public IOwinResponse Owin;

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

            public void Start()
            {
                if (Owin == null)
                    return;
                Response.StatusCode = Owin.StatusCode;
                foreach (var header in Owin.Headers)
                    foreach (string value in header.Value)
                        Response.AppendHeader(header.Key, value);
                Owin = null;
            }
        }
    }
}
