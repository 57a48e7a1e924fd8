using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace TrayWasher.Stubs
{
    /// <summary>
    /// Starts the stand-ins on 127.0.0.1: the middleware and both scanners on port 5080, the PLC on
    /// port 5020. Each console line "N text" is a read of scanner N.
    /// </summary>
    public static class Program
    {
        public static async Task Main()
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:5080");
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();

            new MiddlewareServer(Path.Combine(AppContext.BaseDirectory, "users.json")).Map(app);
            var scanners = new ScannerServer();
            scanners.Map(app);
            await app.StartAsync();
            _ = new PlcDevice(IPAddress.Loopback, 5020).Run();

            Console.WriteLine("Middleware and scanners on http://127.0.0.1:5080, PLC on 127.0.0.1:5020.");
            Console.WriteLine("Type a scanner read as \"1 123456789\" or \"2 NOREAD\".");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var parts = line.Split(' ', 2);
                if (parts.Length == 2 && (parts[0] == "1" || parts[0] == "2"))
                {
                    await scanners.Read(int.Parse(parts[0]), parts[1]);
                }
            }

            await app.WaitForShutdownAsync();
        }
    }
}
