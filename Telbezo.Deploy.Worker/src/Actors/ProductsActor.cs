/*
 * Answers product queries for a deploy worker as a Proto.Actor actor. On a collect message it runs
 * the deploy executable with "--target List" and parses the "Service:" lines it prints into
 * ProductInfo records. If a Traefik product is listed, it also adds the text of Traefik's
 * routes.yml, and it stores everything in a cache field. Pattern queries read only that cache,
 * while path queries bypass it: they derive name and version from the directory and run the first
 * Deploy executable found under it with "--target Status".
 */
using System.Globalization;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using Proto;
using Serilog;
using Serilog.Extensions.Hosting;
using Telbezo.Deploy.Messages;
using Telbezo.Deploy.Worker.Messages;
using static Telbezo.Deploy.Helper.RegexHelpers;
using CancellationToken = System.Threading.CancellationToken;
using Telbezo.Deploy.Worker.Helper;
using Constants = Telbezo.Deploy.Worker.Constants;

namespace Telbezo.Deploy.Worker.Actors;

public class ProductsActor : IActor
{
    /// <summary>
    /// Used only to build the folder where the Traefik routes.yml file is looked for.
    /// </summary>
    private Config _config;
    private ILogger<ProductsActor> _logger;

    public class Config
    {
        public string BasePath { get; set; } = string.Empty;
        public string ClientName { get; set; } = string.Empty;
    }

    public ProductsActor(Config config, ILogger<ProductsActor> logger)
    {
        _config = config;
        _logger = logger;
    }

    /// <summary>
    /// Any other message type gets no response.
    /// </summary>
    public async Task ReceiveAsync(IContext context)
    {
        switch (context.Message)
        {
            case CollectProductInfoEntries _:
                _logger.LogInformation("Got CollectProductInfoEntries");
                // Every collect replaces the cache, even with null when collecting fails, so a
                // failed refresh drops earlier data and later pattern queries go back to
                // triggering collects.
                _cache = await GetCollectProductInfoEntriesResponse();
                context.Respond(_cache ?? new([], string.Empty));
                break;

            case GetProductInfoByPattern request:
                if (_cache == null)
                {
                    // The collect runs later as a separate message, so this caller gets an empty
                    // ProductInfo and has to ask again. Each pattern query made while the cache is
                    // empty queues one more collect.
                    context.Send(context.Self, new CollectProductInfoEntries());
                    context.Respond(new ProductInfo());
                }
                else
                {
                    // Among matching products, the alphabetically lowest name wins: if the pattern
                    // matches "api-b" and "api-a", "api-a" is returned.
                    var product = _cache.Products.Where(b => request.Pattern.IsMatch(b.Name))
                                         .OrderBy(x => x.Name)
                                         .FirstOrDefault();
                    context.Respond(product ?? new ProductInfo());
                }

                break;

            case GetProductInfoByPath request:
                context.Respond(await GetProductInfo(request.Path));
                break;
        }
    }

    #region Cache

    private CollectProductInfoEntriesResponse? _cache;

    /// <summary>
    /// Returns null when the list command could not be run or parsed, which the message handler
    /// then stores as an empty cache.
    /// </summary>
    private async Task<CollectProductInfoEntriesResponse?> GetCollectProductInfoEntriesResponse()
    {
        CollectProductInfoEntriesResponse? result = null;

        using var tracer = new Tracer("CollectProductInfoEntries");

        var collected = await CollectProductInfoEntries(CancellationToken.None);
        if (collected.IsT0)
        {
            var infos = collected.AsT0;
            var routesConfig = string.Empty;

            #region handle traefik

            // The routes text stays empty when no product is Traefik or when routes.yml does not
            // exist.
            if (infos.Where(x => DeployConstants.IsTraefik(x.Name)).Any())
            {
                var traefikConfigDir =
                    System.IO.Path.Combine(DeployConstants.GetPathOfProducts(_config.BasePath, _config.ClientName), DeployConstants.PathOfTraefikConfig);
                var traefikPath = System.IO.Path.Combine(traefikConfigDir, "routes.yml");
                if (System.IO.File.Exists(traefikPath))
                {
                    routesConfig = System.IO.File.ReadAllText(traefikPath);
                }
            }

            #endregion handle traefik

            result = new(infos?.ToArray() ?? [], routesConfig);
        }
        else if (collected.IsT1)
        {
            _logger.LogError("failed to collect: {error}", collected.AsT1.GetErrorMessage());
        }
        tracer.Stop();
        return result;
    }

    /// <summary>
    /// A blank deploy file path is reported as an error before any process is started.
    /// </summary>
    private async Task<OneOf.OneOf<ProductInfo[], ErrorResponse>> CollectProductInfoEntries(CancellationToken c)
    {
        var deployfile = DeployHelper.GetDeployFile();
        if (string.IsNullOrWhiteSpace(deployfile))
        {
            return new ErrorResponse("deployfile not found");
        }

        return await GetServices(deployfile);
    }

    #endregion Cache

    /// <summary>
    /// A missing deploy file yields an empty product array, not an error, so the cache then holds
    /// zero products rather than null.
    /// </summary>
    private async Task<OneOf.OneOf<ProductInfo[], ErrorResponse>> GetServices(string deployFile)
    {
        if (!File.Exists(deployFile))
        {
            _logger.LogWarning("File not exists '{file}'", deployFile);
            return Array.Empty<ProductInfo>();
        }

        var config = new RunProcessConfig(deployFile, ["--target List"]) { ReturnMessages = true };

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            // To fix [DEP007] ERROR WorkerService: An open, exclusive connection to Eventlog was already active
            config.CancelAfter = TimeSpan.FromMinutes(5);
        }

        var es = new ExecuteStrategy(_logger);
        var pr = await es.RunProcess(config);
        OneOf.OneOf<ProductInfo[], ErrorResponse> result;
        if (pr.success)
        {
            // A successful run can still carry error text, which is checked for the lodctr case
            // before the output is parsed.
            result = AnalyseListResult(pr.info, pr.error);
        }
        else
        {
            var error = pr.error;
            if (!string.IsNullOrEmpty(error))
            {
                // When the run failed but wrote error text, parsing runs with empty output, so the
                // result is either the lodctr error or the "Info is empty" error.
                result = AnalyseListResult(string.Empty, error);
            }
            else

            {
                // In this branch the error text is null or empty, so the message becomes "unknown
                // error".
                var reason = pr.error;
                result = (new ErrorResponse(string.IsNullOrEmpty(reason) ? "unknown error" : reason));
            }
        }

        #region handle lodCtr

        // The lodctr run is only logged; the list result stays an error, so this collect fails and
        // a later collect has to run the list again.
        if (result.IsT1 && result.AsT1 == Constants.NeedToLodctrError)
        {
            _logger.LogInformation("NeedToLodcrtError");

            var config2 = new RunProcessConfig(deployFile, ["--target lodctr"]) { AsSudo = true, ReturnMessages = true };
            var pr2 = await es.RunProcess(config2);
            if (pr2.success)
            {
                _logger.LogInformation("LodCtr: {info}", pr2.info);
            }
            else if (!pr2.success)
            {
                _logger.LogWarning("LodCtr error: {error}", pr2.error);
            }
        }

        #endregion handle lodCtr
        return result;
    }

    private OneOf.OneOf<ProductInfo[], ErrorResponse> AnalyseListResult(string info, string? error)
    {
        _logger.LogDebug("AnalyseListResult");

        if (!string.IsNullOrEmpty(error))
        {
            _logger.LogDebug("Got error: {error}", error);

            // This matches the error the deploy tool writes when the performance counter names are
            // corrupt. Only this error is mapped to NeedToLodctrError, and any other error text
            // goes on to parse info.
            var regexError = new Regex("Cannot load Counter Name data because an invalid index", RegexOptions.IgnoreCase);
            if (regexError.IsMatch(error))
            {
                _logger.LogDebug("return NeedToLodcrtError");
                return Constants.NeedToLodctrError;
            }
        }

        try
        {
            return AnalyseListResult(info);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(AnalyseListResult));
            return new ErrorResponse("failed to analyse: " + ex.Message);
        }
    }

    /// <summary>
    /// Lines before a start marker are skipped, and the marker line itself is consumed. After it,
    /// each line matching the Service pattern becomes one product, and the first line that does not
    /// match ends parsing and has to be the end marker. For example, "Service:
    /// web;1.2;Running;C:\apps\web;h1:80,h2:443;12,4;256" gives name web, version 1.2, path
    /// C:\apps\web, two endpoints, cpu "12%" and memory "256MB".
    /// </summary>
    public static OneOf.OneOf<ProductInfo[], ErrorResponse> AnalyseListResult(string info)
    {
        if (string.IsNullOrEmpty(info))
        {
            return new ErrorResponse("Failed to analyse: Info is empty!");
        }

        var result = new List<ProductInfo>();

        var r = new Regex(
            @"^Service: (?<name>(\w|_|-|\.)+);(?<version>(\w*|\.)+);(?<status>\w+);(?<path>(\w|_|-|\.|:|\\|\/)+);(?<endpoints>(([^;:]+(:\d+)?))*)(;(?<cpu>(\d+([,.]\d*)?)))?(;(?<memory>(\d+([,.]\d*)?)))?$"
        );

        var startFound = false;
        var endFound = false;
        // Splitting on "\n" and trimming also strips any trailing "\r" from lines written with
        // Windows line endings.
        foreach (var s in info.Split("\n").Select(x => x.Trim()))
        {
            if (!startFound)
            {
                startFound = s.Equals(DeployConstants.ListResultStart)
                        || s.Equals(DeployConstants.ListResultStartOld);
                continue;
            }
            var m = r.Match(s);
            if (m.Success)
            {
                var p = new ProductInfo
                {
                    Name = m.Groups["name"].Value,
                    State = ServiceStateParser.Parse(m.Groups["status"].Value),
                    Path = m.Groups["path"].Value,
                    Version = m.Groups["version"].Value
                };
                var endpoints = m.Groups["endpoints"].Value;
                if (!string.IsNullOrEmpty(endpoints))
                {
                    // Endpoints are split on commas; "h1:80,h2:443" becomes "h1:80" and "h2:443".
                    p.Endpoints.AddRange(endpoints.Split(',', StringSplitOptions.RemoveEmptyEntries));
                }

                var cpu = m.Groups["cpu"].Value;
                if (!string.IsNullOrEmpty(cpu))
                {
                    // The value is parsed with the current culture first, then with ',' swapped to
                    // '.', then with '.' swapped to ','. No group separators are allowed, so "12,5"
                    // and "12.5" both parse whatever the server locale is, and an unparseable value
                    // becomes 0.
                    var pcpu = float.TryParse(cpu, NumberStyles.Float, null, out var xcpu)
                        ? xcpu
                        : (float.TryParse(cpu.Replace(",", "."), NumberStyles.Float, null, out var ycpu)
                            ? ycpu
                            : (float.TryParse(cpu.Replace(".", ","), NumberStyles.Float, null, out var zcpu)
                                ? zcpu
                                : 0));
                    // A cpu value of 0, whether real or from a failed parse, is left out of Info.
                    if (pcpu != 0)
                    {
                        p.Info.Add("cpu", $"{pcpu:n0}%");
                    }
                    // Memory is read only inside the cpu branch. Because both groups are optional
                    // and in sequence, a line with a single number fills cpu and leaves memory
                    // empty.
                    var memory = m.Groups["memory"].Value;
                    if (!string.IsNullOrEmpty(memory))
                    {
                        var pmemory = float.TryParse(memory, NumberStyles.Float, null, out var xmemory) ? xmemory
                            : float.TryParse(memory.Replace(",", "."), NumberStyles.Float, null, out var ymemory) ? ymemory
                            : float.TryParse(memory.Replace(".", ","), NumberStyles.Float, null, out var zmemory) ? zmemory
                            : 0;
                        if (pmemory != 0)
                        {
                            p.Info.Add("memory", $"{pmemory:n0}MB");
                        }
                    }
                }
                result.Add(p);
            }
            else
            {
                // The end marker is recognised only as the first non-matching line; any other line
                // there stops parsing and marks the output as broken.
                endFound = s.Equals(DeployConstants.ListResultEnd);
                break;
            }
        }
        // If the output ends right after a service line with no end marker, for example when the
        // last line is a service, the whole output is reported as unparseable.
        if (startFound && !endFound)
        {
            return new ErrorResponse("Failed to analyse '" + info + "'");
        }
        // Output without a start marker, or with no service lines between the markers, ends up
        // here.
        if (result.Count == 0)
        {
            return new ErrorResponse("empty result");
        }
        return result.ToArray();
    }

    #region GetProductInfo

    /// <summary>
    /// Name and version come only from the directory path, and the state stays Unspecified unless a
    /// Deploy executable is found under the path.
    /// </summary>
    private async Task<ProductInfo> GetProductInfo(string path)
    {
        var (longname, name, version, midpart1, midpart2, endpart) = ParseDirectory(new DirectoryInfo(path));

        var productInfo =
            new ProductInfo
            {
                Name = GetName(longname, name, string.Empty, string.Empty, string.Empty, endpart, string.Empty),
                Version = version ?? string.Empty,
                State = ServiceState.Unspecified,
                Path = path
            };

        // The whole tree is searched, and the first executable found is the one used; a missing
        // folder has none.
        var file = !Directory.Exists(path) ? null : Directory.GetFiles(path, RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "Deploy.exe" : "Deploy", SearchOption.AllDirectories)?.FirstOrDefault();

        // Of the three values returned by the status call, only the state is used here.
        if (!string.IsNullOrEmpty(file))
        {
            #region get status

            var (state, _, _) = await GetProductState(file);
            productInfo.State = state;

            #endregion get status
        }

        return productInfo;
    }

    /// <summary>
    /// Runs the executable with "--target Status" and reads the first line that looks like "Status:
    /// Running web-api (h1:80,h2:443)". From that example it returns the state Running, the service
    /// name web-api and the two endpoints. If the file is missing, the run fails or no line
    /// matches, the state stays Unspecified with empty name and endpoints.
    /// </summary>
    private async Task<(ServiceState state, string serviceName, string[] endpoints)> GetProductState(string file)
    {
        var state = ServiceState.Unspecified;
        var serviceName = string.Empty;
        var endpoints = Array.Empty<string>();
        if (!File.Exists(file))
        {
            _logger.LogWarning("File not exists '{file}'", file);
            return (state, serviceName, endpoints);
        }

        var config = new RunProcessConfig(file, ["--target Status"]) { ReturnMessages = true };

        var es = new ExecuteStrategy(_logger);
        var (success, info, error) = await es.RunProcess(config);
        if (success && !string.IsNullOrEmpty(info))
        {
            info = info.Replace("\r", ""); // remove CR

            // Multiline lets the status line appear anywhere in the output, with the name and the
            // bracketed endpoint list both optional.
            var r = new Regex(@"^Status: (?<status>\w+)( (?<name>(\w|_|-|\.)+))?( \((?<endpoints>.+)\))?\s*$", RegexOptions.Multiline);
            var m = r.Match(info);
            if (m.Success)
            {
                state = ServiceStateParser.Parse(m.Groups["status"].Value);
                serviceName = m.Groups["name"].Value;
                var endpointsItem = m.Groups["endpoints"].Value;
                if (!string.IsNullOrEmpty(endpointsItem))
                {
                    endpoints = endpointsItem.Split(',',
                        StringSplitOptions.RemoveEmptyEntries);
                }
            }
            else
            {
                _logger.LogWarning("failed to analyse '{info}'", info);
            }
        }
        // Logged for every case that reaches here, including runs that failed or could not be
        // parsed, where the state is Unspecified.
        _logger.LogDebug("Got status {status} from {file}", state, file);
        return (state, serviceName, endpoints);
    }

    #endregion GetProductInfo
}
