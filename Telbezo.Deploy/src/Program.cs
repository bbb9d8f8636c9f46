/*
 * Reads JSON configuration, builds the global Serilog logger and runs a web host that starts as a
 * Windows service or systemd unit. Main layers appsettings.json under an optional
 * environment-specific file and builds the logger from it. It adds a Sentry sink when a DSN is set
 * and hands the same logger to Proto.Log. It then splits the Hosting:Deploy URLs and passes them
 * with the configuration to CreateHostBuilder. That method picks LettuceEncrypt, a certificate
 * file from Hosting:Cert, or neither, and Kestrel uses that choice for HTTPS.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Sentry.AspNetCore;
using Sentry.AspNetCore.Grpc;
using Sentry.Extensions.Logging;
using Serilog;
using Serilog.Events;
using System;
using System.IO;
using System.Runtime;
using Telbezo.Deploy.Helper;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Serilog.Extensions.Logging;
using Microsoft.Extensions.Logging;
using IWebHostBuilder = Microsoft.AspNetCore.Hosting.IWebHostBuilder;
using SentryAspNetCoreOptions = Sentry.AspNetCore.SentryAspNetCoreOptions;

namespace Telbezo.Deploy;

public class Program
{
    public static void Main(string[] args)
    {
        // When the variable is unset the optional overlay is appsettings.Production.json; keys in
        // the overlay override those in appsettings.json.
        var environment = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") ?? "Production";

        var configuration = new ConfigurationBuilder()
          .SetBasePath(Directory.GetCurrentDirectory())
          .AddJsonFile("appsettings.json")
          .AddJsonFile($"appsettings.{environment}.json", optional: true)
          .Build();

        var loggerConfiguration = new LoggerConfiguration()
            .Enrich.FromLogContext()
            .ReadFrom.Configuration(configuration);

        var sentrySection = configuration.GetSection("Sentry");
        var dsn = sentrySection?.GetValue<string>("Dsn");
        // The Serilog Sentry sink is added only for a non-empty DSN; otherwise only the sinks
        // named in configuration receive events.
        if (!String.IsNullOrEmpty(dsn))
        {
            loggerConfiguration = loggerConfiguration.WriteTo.Sentry(o =>
            {
                o.Dsn = dsn;
                o.MinimumBreadcrumbLevel = LogEventLevel.Debug;
                o.MinimumEventLevel = LogEventLevel.Warning;
                // Debug and higher are stored as breadcrumbs (default is Information)
            });
        }

        // This must be set before the factory below and before UseSerilog() in CreateHostBuilder,
        // which, given no logger, uses the static Log.Logger.
        Log.Logger = loggerConfiguration.CreateLogger();

        // dispose: false leaves ownership of Log.Logger with the static holder rather than this
        // factory.
        var loggerFactory = new LoggerFactory().AddSerilog(Log.Logger, dispose: false);
        Proto.Log.SetLoggerFactory(loggerFactory);

        var hostingOpts = configuration.GetSection("Hosting");
        string urlsString = hostingOpts.GetValue<string>("Deploy");
        var urls = !String.IsNullOrEmpty(urlsString) ?
            urlsString.Split(",") : Array.Empty<string>();
        
        CreateHostBuilder(args, configuration, urls)
            .Build()
            .Run();
    }

    public static IHostBuilder CreateHostBuilder(
        string[] args,
        IConfiguration configuration,
        params string[] urls)
    {
        // A configured LettuceEncrypt email address takes precedence, so the certificate file
        // below is then never loaded.
        var useLettuceEncrypt = !String.IsNullOrEmpty(configuration.GetValue<string>("LettuceEncrypt:EmailAddress"));
        X509Certificate2 cert = null;
        if (!useLettuceEncrypt)
        {
            var hostingOpts = configuration.GetSection("Hosting");
            var certPath = hostingOpts.GetValue<string>("Cert");
            if (!String.IsNullOrEmpty(certPath))
            {
                // The certificate is loaded once here, outside the Kestrel callback, and the
                // callback captures it.
                var certHelper = new CertHelper(null);
                cert = certHelper.LoadCert(certPath, true);
            }
        }

        var hostBuilder = Host
            .CreateDefaultBuilder(args)
            .UseSerilog()
            .ConfigureWebHostDefaults(webBuilder =>
            {
                var sentrySection = configuration.GetSection("Sentry");
                var dsn = sentrySection?.GetValue<string>("Dsn");
                webBuilder.UseConfiguration(configuration)
                    .UseSentry(builder => builder.AddGrpc().AddSentryOptions(o =>
                    {
                        o.Dsn = dsn;
                        o.MinimumBreadcrumbLevel = LogLevel.Debug;
                        o.MinimumEventLevel = LogLevel.Warning;
                        o.AddExceptionFilterForType<OperationCanceledException>(); // Ignore specific exception types,
                        // The filter matches only when both the event id and the category equal
                        // these strings, so this one EF Core warning is dropped and other warnings
                        // still reach Sentry.
                        o.AddLogEntryFilter((category, level, eventId, exception) =>
                            eventId.ToString() == "Microsoft.EntityFrameworkCore.Infrastructure.SensitiveDataLoggingEnabledWarning" &&
                            // Only suppress for the specific logger
                            string.Equals(category, "Microsoft.EntityFrameworkCore.Model.Validation", StringComparison.Ordinal));
                        o.AddEventProcessor(new DelevelEventsToIgnore());
                        o.SendDefaultPii = true; // Attach PII data onto exceptions

                    }))
                    .UseStartup<Startup>();
                // The pattern needs a non-null, non-empty array; otherwise the host keeps the URLs
                // from its configuration or defaults.
                if (urls is { Length: > 0 })
                    webBuilder.UseUrls(urls);

                webBuilder.ConfigureKestrel(serverOptions =>
                {
                    if (useLettuceEncrypt)
                    {
                        Serilog.Log.Logger.Debug("useLetuceEncrypt");
                        // The service provider is captured so UseLettuceEncrypt can resolve its
                        // services for each HTTPS endpoint; the return skips the certificate
                        // branch.
                        var services = serverOptions.ApplicationServices;
                        serverOptions.ConfigureHttpsDefaults(listenOptions => listenOptions.UseLettuceEncrypt(services));
                        return;
                    }
                    
                    // With neither LettuceEncrypt nor a certificate, HTTPS endpoints keep
                    // Kestrel's default certificate handling.
                    if (cert != null)
                    {
                        Serilog.Log.Logger.Debug("Got ServerCertificate");
                        serverOptions.ConfigureHttpsDefaults(listenOptions =>
                        {
                            listenOptions.ServerCertificate = cert;
                        });
                    }
                    
                });
            });

        // On any other platform the host runs as a plain console process.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            hostBuilder.UseWindowsService();
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            hostBuilder.UseSystemd();

        return hostBuilder;
    }
}
