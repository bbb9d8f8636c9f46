/*
 * Registers the worker's services and maps its HTTP endpoints. ConfigureServices_Base binds the
 * Worker section, lets a caller adjust it, requires Path and ServerAddress, and registers the
 * deploy services. Program's download mode calls it directly, while the web host reaches it
 * through ConfigureServices. The endpoints serve health, version and release files fetched through
 * the manager's current client deploy system. They also restart installed products and forward
 * feature usage to the server.
 */
using Google.Protobuf.WellKnownTypes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using Telbezo.Deploy.Helper;
using Telbezo.Deploy.Vpk;

namespace Telbezo.Deploy.Worker;

public class Startup
{
    public Startup(IConfiguration configuration)
    {
        Configuration = configuration;
    }

    public IConfiguration Configuration { get; }

    // This method gets called by the runtime. Use this method to add services to the container.
    public void ConfigureServices(IServiceCollection services)
    {
		ConfigureServices_Base(services);
        // Registered as its own type so the hosted-service factory below can resolve it from the
        // container.
        services.AddTransient<WorkerBackgroundService>();
        services.AddHostedService(sp => sp.GetRequiredService<WorkerBackgroundService>());
	}

	public void ConfigureServices_Base(IServiceCollection services, Action<ClientDeploySystemConfig>? configure = null) {
		var settings = new ClientDeploySystemConfig();
		Configuration.GetSection("Worker").Bind(settings);
		// The caller's changes run after binding, so they override configuration. They also run
		// before the checks, so the checks see the final values.
		configure?.Invoke(settings);
		if (string.IsNullOrEmpty(settings.Path)) {
			Log.Error("Worker.Path is required!");
			throw new Exception("Worker.Path is required!");
		}
		Log.Information("Worker.Path: " + settings.Path);

		if (string.IsNullOrEmpty(settings.ServerAddress)) {
			Log.Error("Worker.ServerAddress is required!");
			throw new Exception("Worker.ServerAddress is required!");
		}
		Log.Information("Worker.ServerAddress: " + settings.ServerAddress);

		// The same settings object is shared by all consumers, including the Restart endpoint,
		// which reads Path.
		services.AddSingleton(settings);
		services.AddTransient<CertHelper>();
		services.AddTransient<ClientDeploySystem>();
		// Because ClientDeploySystem is transient, each call of this factory yields a new
		// instance.
		services.AddTransient<Func<ClientDeploySystem>>(x => () => x.GetRequiredService<ClientDeploySystem>());
		services.AddHttpClient();

		services.AddTransient<AuthFinder>();

		services.AddTransient<DeployExecutionStrategy>();
		services.AddSingleton<ClientDeploySystemManager>();
	}

	// This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
	public void Configure(IApplicationBuilder app)
	{
		// A request to /worker/health is matched as /health.
		app.UsePathBase("/worker");
		app.UseRouting();
		app.UseEndpoints(x => {
			x.MapGet("/health", (HttpContext context) => {
				Log.Debug("health: {path}", context.Request.Path);
				return new { status = "ok" };
			});
			// Routing prefers literal segments. So /vpk/version reaches GetDefaultVersion rather
			// than GetDefaultAsset, and /vpk/2/version reaches GetVersion rather than GetAsset.
			x.MapGet("/vpk/{vpkProduct}/version", GetVersion);
			x.MapGet("/vpk/version", GetDefaultVersion);
			x.MapGet("/vpk/{asset}", GetDefaultAsset);
			x.MapGet("/vpk/{vpkProduct}/{asset}", GetAsset);
			x.MapPost("/restart", Restart);
			x.MapPost("/feature", Feature);
		});

		Log.Information("Startup Deploy.Worker");
	}

	/// <summary>
	/// Product 1 maps to Care in GetVpkProduct.
	/// </summary>
	private static Task<IResult> GetDefaultVersion (ClientDeploySystemManager cdsMgr)
    {
		return GetVersion(1, cdsMgr);
    }

	/// <summary>
	/// Fetches releases.win-x64.json for the client, parses it as a release feed and returns the
	/// first asset's version as plain text. Every failure still answers 200 with an empty body, so
	/// callers only see failure through the missing content.
	/// </summary>
	private static async Task<IResult> GetVersion(int vpkProduct, ClientDeploySystemManager cdsMgr)
	{
        Log.Debug("vpk: version '{product}'", vpkProduct);
		var cds = cdsMgr.GetSystem();
		if(cds == null) {
			Log.Error("no cds");
			return Results.Ok();
		}
		var request = new Deploy.Messages.GetVelopackFileRequest()
		{
			FileName = "releases.win-x64.json",
			ClientName = cds.ClientName,
			Product = GetVpkProduct(vpkProduct),
		};
		var got = await cds.GetVelopackFile(request);
        Log.Debug("vpk: got releases {size}", got?.Data.Length);
        if (got == null || got.Data.Length == 0) {
			Log.Error("no releases");
			return Results.Ok();
		}
		var feed = VelopackAssetFeed.FromJson(got.Data.ToStringUtf8());
		if (feed == null) {
			Log.Error("no feed");
			return Results.Ok();
		}
		var chooseVersion = feed.Assets.Select(x => x.Version).FirstOrDefault();
		if (string.IsNullOrEmpty(chooseVersion)) {
			Log.Error("no version");
			return Results.Ok();
		}
		return Results.Content(chooseVersion, "text/plain", null, null);
	}

    /// <summary>
    /// 2 maps to IdMng and 3 maps to V. Any other number, including 1, maps to Care.
    /// </summary>
    private static Deploy.Messages.VpkProduct GetVpkProduct(int vpkProduct)
    {
		switch (vpkProduct) {
			case 2:
				return Deploy.Messages.VpkProduct.IdMng;
			case 3:
				return Deploy.Messages.VpkProduct.V;
			default:
				return Deploy.Messages.VpkProduct.Care;
		}
    }

    private static Task<IResult> GetDefaultAsset(string asset, ClientDeploySystemManager cdsMgr)
    {
        return GetAsset(1, asset, cdsMgr);
    }

    /// <summary>
    /// An empty asset name or no current system gives 400. A non-empty file is returned with the
    /// asset name as its download name. Otherwise the result is 404.
    /// </summary>
    private static async Task<IResult> GetAsset(int vpkProduct, string asset, ClientDeploySystemManager cdsMgr)
	{
        Log.Debug("vpk: '{product}' {asset}",vpkProduct, asset);
        if (string.IsNullOrEmpty(asset)) {
			return Results.BadRequest("No asset for this path!");
        }

        var cds = cdsMgr.GetSystem();
        if (cds == null) {
			return Results.BadRequest("no cds");
		}
		var request = new Deploy.Messages.GetVelopackFileRequest()
		{
			FileName = asset,
			ClientName = cds.ClientName,
			Product = GetVpkProduct(vpkProduct),
		};
		var got = await cds.GetVelopackFile(request);
		if (got.Data.Length > 0) {
			return Results.File(got.Data.ToByteArray(), null, asset);
		}
		return Results.NotFound();
	}

	/// <summary>
	/// Answers 200 whether or not the path was accepted. The strategy is transient, so setting
	/// WithSudo affects only this request's instance.
	/// </summary>
	private static async Task<IResult> Restart(HttpContext context, DeployExecutionStrategy executionStrategy, ClientDeploySystemConfig settings)
	{
		Log.Debug("restart: {path}", context.Request.Path);
		var path = context.Request.Form["path"].ToString();
		Log.Information("Restarting service '{path}'...", path);
		// Only a product folder below Worker.Path, where the worker installs its products, is restarted.
		if (!string.IsNullOrEmpty(path) && Path.GetFullPath(path).StartsWith(Path.TrimEndingDirectorySeparator(Path.GetFullPath(settings.Path)) + Path.DirectorySeparatorChar, StringComparison.Ordinal)) {
			executionStrategy.WithSudo = true;
			executionStrategy.Execute(path, ["--target restart"]);
		}
		return Results.Ok();
	}

	/// <summary>
	/// Needs both path and name form fields, while content defaults to empty. The path may name a
	/// file, in which case its folder is used, or a folder. That folder is parsed into artifact,
	/// version and client name, and the count message is sent to that client's server. Requests
	/// without both fields are ignored silently.
	/// </summary>
	private static async Task Feature(HttpContext context, ClientDeploySystemManager manager)
	{
		Log.Debug("feature: {path}", context.Request.Path);
		var path = context.Request.Form["path"];
		var name = context.Request.Form["name"];
		if (context.Request.Form.TryGetValue("path", out path) && context.Request.Form.TryGetValue("name", out name)) {
			string content;
			if (context.Request.Form.TryGetValue("content", out var c))
				content = c.ToString();
			else
				content = string.Empty;
			Log.Debug("Got feature '{name}' from '{path}'...", name, path);
			DirectoryInfo? dir = null;
			if (string.IsNullOrEmpty(path)) {
				dir = null;
			}
			else if (File.Exists(path)) {
				dir = new FileInfo(path).Directory;
			}
			else if (Directory.Exists(path)) {
				dir = new DirectoryInfo(path);
			}
			if (dir != null) {
				var (artifactName, _, version, clientName, _, _) = RegexHelpers.ParseDirectory(dir);
				var message = new Deploy.Messages.AddFeatureCountMessage() {
					ClientName = clientName,
					FeatureName = name,
					ArtifactName = artifactName,
					Version = version,
					Date = DateTimeOffset.Now.ToTimestamp(),
					Content = content,
                };
				// The message is routed by the client name parsed from the folder, not by the
				// manager's current system.
				manager.SendToServer(clientName, message);
			}
			else
				Log.Warning("feature: got call from not existing path '{path}'", path);
		}
	}
}
