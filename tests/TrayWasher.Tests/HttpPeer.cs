using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace TrayWasher.Tests
{
    /// <summary>
    /// An in-test HTTP and WebSocket peer on a free loopback port. Unless given a handler, it
    /// records each request and answers with Status and Answer.
    /// </summary>
    public sealed class HttpPeer : IAsyncDisposable
    {
        private WebApplication _app;

        /// <summary>
        /// The peer's base address, ending with "/".
        /// </summary>
        public string Url { get; private set; }

        public int Status { get; set; } = 200;
        public string Answer { get; set; } = "";
        public string Method { get; private set; }
        public string Path { get; private set; }
        public string Body { get; private set; }

        public static async Task<HttpPeer> Start(RequestDelegate handler = null)
        {
            var peer = new HttpPeer();
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            builder.Logging.ClearProviders();
            peer._app = builder.Build();
            peer._app.UseWebSockets();
            peer._app.Run(handler ?? peer.Record);
            await peer._app.StartAsync();
            peer.Url = peer._app.Urls.First() + "/";
            return peer;
        }

        private async Task Record(HttpContext context)
        {
            Method = context.Request.Method;
            Path = context.Request.Path;
            Body = await new StreamReader(context.Request.Body).ReadToEndAsync();
            context.Response.StatusCode = Status;
            await context.Response.WriteAsync(Answer);
        }

        /// <summary>
        /// A loopback port that nothing listens on.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public ValueTask DisposeAsync() => _app.DisposeAsync();
    }
}
