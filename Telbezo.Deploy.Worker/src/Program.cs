/*
 * Entry point of the deploy worker. It reads configuration from appsettings files and the command
 * line, and sets up Serilog with an optional Sentry sink plus a sink that feeds the client deploy
 * system. It then stops unless the deploy file reports elevation. Without --download it runs the
 * long-lived web host built by CreateHostBuilder and Startup. With --download it builds a plain
 * host, logs in with the first auth that succeeds and downloads one product. In both modes the
 * same sink instance is registered as a singleton, and logs are flushed on exit.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Hosting;
using Sentry.AspNetCore;
using Sentry.AspNetCore.Grpc;
using Sentry.Extensions.Logging;
using Serilog;
using Serilog.Events;
using Microsoft.Extensions.Logging;
using Telbezo.Deploy.Worker.Helper;

namespace Telbezo.Deploy.Worker;

public class Program {
	public static async Task Main(string[] args) {
		// AppContext.BaseDirectory normally ends with a separator, so GetDirectoryName only strips
		// that separator and yields the executable's folder.
		var pathToContentRoot = Path.GetDirectoryName(AppContext.BaseDirectory);
		IConfigurationBuilder configurationBuilder = new ConfigurationBuilder()
			.AddJsonFile("appsettings.json")
			.AddJsonFile($"appsettings.{Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") ?? "Production"}.json", optional: true)
			.AddCommandLine(args);
		// The base path is read when Build runs, so setting it after the AddJsonFile calls still
		// resolves the relative file names against the executable's folder.
		if (!string.IsNullOrEmpty(pathToContentRoot)) {
			configurationBuilder = configurationBuilder.SetBasePath(pathToContentRoot);
		}
		var configuration = configurationBuilder.Build();

		// Serilog logger
		var loggerconfig = new LoggerConfiguration()
			.ReadFrom.Configuration(configuration);

		// The Sentry sink is only added when a DSN is configured.
		string? dsn = configuration.GetSection("Sentry")?.GetValue<string>("Dsn");
		if (!string.IsNullOrEmpty(dsn)) {
			loggerconfig = loggerconfig.WriteTo.Sentry(o => {
				o.Dsn = dsn;
				// Debug and higher are stored as breadcrumbs (default is Information)
				o.MinimumBreadcrumbLevel = LogEventLevel.Debug;
				// Warning and higher is sent as event (default is Error)
				o.MinimumEventLevel = LogEventLevel.Warning;
				// Send structured data
				o.SendDefaultPii = true;
			});
		}

		// The instance is kept so that it can be handed to either host below as a singleton. Only
		// Information and higher reach it.
		var cdsSink = new ClientDeploySystemLoggingAdaptorSink();
		loggerconfig = loggerconfig.WriteTo.Sink(cdsSink, LogEventLevel.Information);
		Log.Logger = loggerconfig.CreateLogger();
		Log.Logger.Information("Path is {path}", pathToContentRoot);

		var loggerFactory = new LoggerFactory().AddSerilog(Log.Logger);
		Proto.Log.SetLoggerFactory(loggerFactory);

		try {
			var isElevated = await CheckIsElevated(loggerFactory.CreateLogger(typeof(Program)));
			if (!isElevated) {
				Log.Logger.Error("Does not pass test deploy --target iselevated");
				return;
			}
			// Switches are matched case-insensitively, and each value is the argument right after
			// its switch.
			var downloadIndex = Array.FindIndex(args, x => x.Equals("--download", StringComparison.OrdinalIgnoreCase));
			if (downloadIndex == -1) {
				await RunService(configuration, cdsSink);
			} else {
				// For example, with args ["--download"] the index is 0 and the length is 1, so the
				// missing product name is reported.
				if (args.Length <= downloadIndex + 1) {
					Log.Logger.Error("--download requires a productname");
					return;
				}

				string productName = args[downloadIndex + 1];
				string execute = string.Empty;
				var executeIndex = Array.FindIndex(args, x => x.Equals("--execute", StringComparison.OrdinalIgnoreCase));
				if (executeIndex != -1) {
					if (args.Length <= executeIndex + 1) {
						Log.Logger.Error("--execute requires a file");
						return;
					}
					execute = args[executeIndex + 1];
				}
				if (string.IsNullOrEmpty(execute))
					Log.Logger.Debug("found --download {name}", productName);
				else
					Log.Logger.Debug("found --download {name} --execute {execute}", productName, execute);

				// By this point, a --execute switch without a value has already returned. So
				// asSudo is true exactly when --execute was given.
				await Download(configuration, cdsSink, productName, execute, Array.FindIndex(args, x => x.Equals("--execute", StringComparison.OrdinalIgnoreCase)) != -1);
			}
		}
		finally {
			Log.CloseAndFlush();
		}
	}

	/// <summary>
	/// Returns true when there is no deploy file. Otherwise it runs the file with --target
	/// IsElevated and is true only if the captured output contains "IsElevated: true". The exit
	/// result and the error output are not checked.
	/// </summary>
	public static async Task<bool> CheckIsElevated(Microsoft.Extensions.Logging.ILogger logger) {
		var file = DeployHelper.GetDeployFile();
		if (string.IsNullOrEmpty(file)) {
			logger.LogInformation("no deployfile to check if elevated!");
			return true;
		}
		var config = new RunProcessConfig(file, ["--target IsElevated"]) { ReturnMessages = true };
		var exec = new ExecuteStrategy(logger);
		var (res, content, error) = await exec.RunProcess(config);
		var elevatedPattern = new System.Text.RegularExpressions.Regex("IsElevated: true");
		return !string.IsNullOrEmpty(content) && elevatedPattern.IsMatch(content);
	}

	static async Task RunService(IConfigurationRoot configuration, ClientDeploySystemLoggingAdaptorSink cdsSink) {
		var workerUrls = configuration.GetSection("Worker").GetValue<string>("Url");
		// Worker:Url may list several comma-separated URLs. When it is empty, the host keeps its
		// default URLs.
		var urls = !string.IsNullOrEmpty(workerUrls) ? workerUrls.Split(",") : [];
		var host = CreateHostBuilder(configuration, urls)
			.ConfigureServices((_, s) => s.AddSingleton(cdsSink))
			.Build();
		await host.RunAsync();
	}

	/// <summary>
	/// Tries each auth for the client in turn and disposes IsT1 auths after their login attempt.
	/// The first login that returns true leads to Initialize and Download, then the loop stops. If
	/// no login succeeds, nothing is downloaded.
	/// </summary>
	static async Task Download(IConfigurationRoot configuration, ClientDeploySystemLoggingAdaptorSink cdsSink, string productName, string execute, bool asSudo)
	{
		var host = Microsoft.Extensions.Hosting.Host
			.CreateDefaultBuilder()
			.UseSerilog()
			.ConfigureServices((_, s) => {
				s.AddSingleton(cdsSink);
				var startup = new Startup(configuration);
				startup.ConfigureServices_Base(s, e => {
					// A one-shot download must not restart itself on failure.
					e.RestartOnFailure = false;
				});
			})
			.Build();
		var finder = host.Services.GetService<AuthFinder>();
		var cds = host.Services.GetService<ClientDeploySystem>();
		foreach (var auth in finder.GetAuths(cds.ClientName)) {
			var loginResult = await cds!.Login(auth, CancellationToken.None);
			if (auth.IsT1)
				auth.AsT1.Dispose();
			if(loginResult.IsT0 && loginResult.AsT0) {
				await cds.Initialize(CancellationToken.None);
				await cds.Download(productName, execute, asSudo, CancellationToken.None);
				break;
			}
		}
	}

	/// <summary>
	/// UseWindowsService and UseSystemd only take effect when the process actually runs under that
	/// service manager, so one builder serves both platforms.
	/// </summary>
	public static IHostBuilder CreateHostBuilder(IConfigurationRoot configuration, params string[] urls) =>
		Host.CreateDefaultBuilder()
			.UseWindowsService()
			.UseSystemd()
			.UseSerilog()
			.ConfigureWebHostDefaults(webBuilder => {
				webBuilder.UseConfiguration(configuration)
					.UseSentry(builder => {
						builder.AddGrpc();

						string? dsn = configuration.GetSection("Sentry")?.GetValue<string>("Dsn");
						builder.AddSentryOptions(o => {
							o.Dsn = dsn;
							// Debug and higher are stored as breadcrumbs (default is Information)
							o.MinimumBreadcrumbLevel = LogLevel.Debug;
							// Warning and higher is sent as event (default is Error)
							o.MinimumEventLevel = LogLevel.Warning;
							// Send structured data
							o.SendDefaultPii = true;
							// Cancellations are not reported to Sentry.
							o.AddExceptionFilterForType<OperationCanceledException>();
							o.AddEventProcessor(new DelevelEventsToIgnore());
							// Returning true drops the entry. Only the EF Core
							// sensitive-data-logging warning from the model validation category is
							// dropped.
							o.AddLogEntryFilter((category, level, eventId, exception) => {
								return eventId.ToString() == "Microsoft.EntityFrameworkCore.Infrastructure.SensitiveDataLoggingEnabledWarning" &&
									string.Equals(category, "Microsoft.EntityFrameworkCore.Model.Validation", StringComparison.Ordinal);
							});
						});
					});
				if (urls != null && urls.Length != 0) {
					webBuilder.UseUrls(urls);
				}
				webBuilder.UseStartup<Startup>();
			});
}
