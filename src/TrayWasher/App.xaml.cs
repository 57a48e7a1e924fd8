using System.Configuration;
using System.Windows;
using TrayWasher.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TrayWasher.Services;
using log4net.Config;
using Microsoft.Extensions.Options;
using TrayWasher.Models.Middleware;
using TrayWasher.Models.Configuration;
using Microsoft.Extensions.Configuration.Json;
using System;
using System.IO;
using System.Threading;
using Sentry;
namespace TrayWasher;
/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    IServiceProvider? _serviceProvider;
    IConfiguration? _configuration;
    ServiceCollection services;
    /// <summary>
    /// Asks for initial ownership under a fixed system-wide name. Only the first process gets it.
    /// Being static, it lives as long as the process.
    /// </summary>
    static Mutex singleton = new Mutex(true, "Tray Washer");
    public App()
    {
        // Services are built here, before OnStartup runs, so the main window can be resolved
        // there.
        services = new ServiceCollection();
        ConfigureServices(services);
        _serviceProvider = services.BuildServiceProvider();
    }

    private void ConfigureServices(IServiceCollection services)
    {
        _configuration = GetConfiguration();

        // MockPLC picks which IPLCService is registered. A missing key gives false. Text other
        // than true or false throws FormatException.
        var mockPLC = Convert.ToBoolean(_configuration.GetSection("Scanners")
            .GetSection("MockPLC").Value);

        services.AddSingleton<MainWindow>();
        services.AddScoped<ITrayWasherViewModel, ViewModels.TrayWasherViewModel>();
        services.AddScoped<IBarcodeScannerService, BarcodeScannerService>();
        services.AddScoped<IMiddlewareTrayWasherService, MiddlewareTrayWasherService>();
        services.AddScoped<IAuthenticationViewModel, ViewModels.AuthenticationViewModel>();
        services.AddScoped<IAuthenticationService, AuthenticationService>();
        services.AddSingleton<ILogService, LogService>();
        if (mockPLC)
        {
            services.AddScoped<IPLCService, MockPLCService>();
        }
        else
        {
            services.AddScoped<IPLCService, PLCService>();
        }        
        services.AddScoped<IModBusMasterService, ModBusMasterService>();
        // Binds the Scanners section for consumers of IOptions<ScannerConfiguration>.
        services.Configure<ScannerConfiguration>(_configuration.GetSection("Scanners"));

        // log4net takes its settings from the application config file.
        XmlConfigurator.Configure();
    }

    private IConfiguration GetConfiguration()
    {
        IConfigurationBuilder configurationBuilder = new ConfigurationBuilder();

        var directory = Directory.GetCurrentDirectory();

        // appsettings.json is looked up in the current working directory, which need not be the
        // executable's folder. Startup throws when the file is missing.
        configurationBuilder.SetBasePath(directory)
            .AddJsonFile("appsettings.json", optional: false, reloadOnChange: true);
        var config = configurationBuilder.Build();

        return config;
    }

    private async void OnStartup(object sender, StartupEventArgs e)
    {
        using (SentrySdk.Init(o =>
        {
            // The DSN comes from the environment variable "SENTRY_DSN" when it is set; an empty
            // DSN turns Sentry off.
            o.Dsn = Environment.GetEnvironmentVariable("SENTRY_DSN") ?? "";

            // When debug is enabled, the Sentry client will emit detailed debugging information to the console.
            // This might be helpful, or might interfere with the normal operation of your application.
            // We enable it here for demonstration purposes when first trying Sentry.
            // You shouldn't do this in your applications unless you're troubleshooting issues with Sentry.
            o.Debug = true;

            o.TracesSampleRate = 1.0;
        }))
        {
            // TimeSpan.Zero makes this a non-blocking check. The first process already owns the
            // mutex and re-enters it. Any later copy gets false at once.
            if (!singleton.WaitOne(TimeSpan.Zero, true))
            {
                MessageBox.Show("The Tray Washer application is already running.  To start a new instance, please first close the currently running instance.", "Multiple Instances Running", MessageBoxButton.OK);
                Shutdown();
                return;
            }
        }
        var window = _serviceProvider?.GetService<MainWindow>();
        window?.Show();
    }

    private void App_Exit(object sender, ExitEventArgs e)
    {
        var service = _serviceProvider?.GetService<IMiddlewareTrayWasherService>();
        service?.LogEvent(new LogEvent("AppExit"));
    }
}
