/*
 * Turns the running product versions reported in a SetProductsInfoCommand into Traefik routing
 * entries. Build fetches each running product's configuration and substitutes variables, then the
 * one supported label function, in its labels. It parses Traefik rules and stripprefix and
 * replacepathregex middlewares out of the result. It then emits one entry per endpoint index of
 * each product's lowest version, combining endpoints from every running version. The builder keeps
 * no state beyond the configuration manager and optional logger set in the constructor, so calls
 * are independent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using OneOf;
using System.Text.RegularExpressions;
using Octostache;
using Telbezo.Deploy.Data;
using Telbezo.Deploy.Helper;
using Telbezo.Deploy.Messages;

namespace Telbezo.Deploy.Traefik;

public class TraefikRoutingBuilder
{
	private IDeployConfigurationManager configurationManager;
	private ILogger log;

	/// <summary>
	/// The logger is optional; every log call goes through ?. so a null logger just disables
	/// logging.
	/// </summary>
	public TraefikRoutingBuilder(IDeployConfigurationManager deployConfigurationManager, ILogger logger = null)
	{
		configurationManager = deployConfigurationManager;
		log = logger;
	}

	/// <summary>
	/// Returns true when any Traefik rule in the product's raw labels has a non-empty path prefix;
	/// the labels are parsed without variable or function substitution, and a failed product lookup
	/// is passed through as the error.
	/// </summary>
	public async Task<OneOf<bool, ErrorResponse>> IsDelayedShutdown(string productName)
	{
		OneOf<Product, ErrorResponse> productOrError = await configurationManager.GetProduct(productName);
		if (productOrError.IsT1)
		{
			return productOrError.AsT1;
		}
		return OneOf<bool, ErrorResponse>.FromT0(GetTraefikRuleFromLabels(productOrError.AsT0.Labels).Where(x => !string.IsNullOrEmpty(x.PathPrefix)).Any());
	}

	private async Task<TraefikRoutingConfigEntry[]> GetServiceUrlsFromLabels(string clientName, IEnumerable<Product> products, Dictionary<string, (string Rule, TraefikRoutingType Type, string Host, string PathPrefix)[]> rules)
	{
		List<TraefikRoutingConfigEntry> result = new List<TraefikRoutingConfigEntry>();
		Dictionary<string, (TraefikRoutingType Type, string Url)[]> serviceUrls = new Dictionary<string, (TraefikRoutingType, string)[]>();
		foreach (Product product in products)
		{
			string labels = await ReplaceVariablesWithValues(clientName, product.Name, product.Labels);
			labels = await ReplaceFunctionsWithValues(clientName, labels);
			(string Name, TraefikRoutingType Type, string Url)[] urls = (from x in ExtractTraefikServiceFromLabels(labels)
				select (x.Name, x.Type, x.Url)).ToArray();
			if (urls.Length != 0)
			{
				serviceUrls.Add(product.Name, urls.Select(x => (x.Type, x.Url)).ToArray());
			}
		}
		int i = 1;
		foreach (var productUrls in serviceUrls)
		{
			if (productUrls.Value.Length == 0)
			{
				continue;
			}
			if (!rules.TryGetValue(productUrls.Key, out (string Rule, TraefikRoutingType Type, string Host, string PathPrefix)[] productRules))
			{
				continue;
			}
			for (int index = 0; index < productRules.Length; index++)
			{
				(string Rule, TraefikRoutingType Type, string Host, string PathPrefix) rule = productRules[index];
				TraefikRoutingConfigEndpoint[] servers = (from x in productUrls.Value.Where(x => x.Type == rule.Type)
					select new TraefikRoutingConfigEndpoint(string.Empty, x.Url, 0)).ToArray();
				result.Add(new TraefikRoutingConfigEntry(rule.Type, $"{productUrls.Key}-{i++}", rule.Host, servers, "", null));
			}
		}
		return result.ToArray();
	}

	public async Task<OneOf<TraefikRoutingConfigEntry[], ErrorResponse>> Build(SetProductsInfoCommand spi)
	{
		// Products are fetched concurrently, one lookup per distinct name among running entries;
		// stopped entries are ignored here and again when grouping below.
		var getProductsTasks = (from x in spi.Entries.Where(x => x.State == ServiceState.Running).Select(x => x.Name).Distinct()
			select configurationManager.GetProduct(x)).ToArray();
		await Task.WhenAll(getProductsTasks);
		// The first failed lookup, in the order the names were fetched, aborts the whole build
		// with its error, so no partial entry list is returned.
		Task<OneOf<Product, ErrorResponse>> failed = getProductsTasks.Where(x => x.Result.IsT1).FirstOrDefault();
		if (failed != null)
		{
			return failed.Result.AsT1;
		}
		Dictionary<string, (string Rule, TraefikRoutingType Type, string Host, string PathPrefix)[]> rules = new Dictionary<string, (string, TraefikRoutingType, string, string)[]>();
		Dictionary<string, (string Rule, TraefikRoutingType Type, string[] Prefixes)[]> middlewaresStrip = new Dictionary<string, (string, TraefikRoutingType, string[])[]>();
		Dictionary<string, (string Rule, TraefikRoutingType Type, string Regex, string Replacement)[]> middlewaresReplace = new Dictionary<string, (string, TraefikRoutingType, string, string)[]>();
		List<Product> runningProducts = getProductsTasks.Select(x => x.Result.AsT0).ToList();
		foreach (Product product in runningProducts)
		{
			// Variables are substituted before functions, so variable references inside a
			// function's parameter are already replaced when the function is expanded.
			string labels = await ReplaceVariablesWithValues(spi.ClientName, product.Name, product.Labels);
			labels = await ReplaceFunctionsWithValues(spi.ClientName, labels);
			(string Rule, TraefikRoutingType Type, string, string)[] productRules = GetTraefikRuleFromLabels(labels).ToArray();
			// rules gets an entry for every fetched product, even an empty array, while the
			// middleware dictionaries only receive products that declare some.
			rules.Add(product.Name, productRules);
			(string Rule, TraefikRoutingType Type, string[] Prefixes)[] stripPrefixes = GetTraefikMiddlewareStripPrefixFromLabels(labels).ToArray();
			if (stripPrefixes.Length != 0)
			{
				middlewaresStrip.Add(product.Name, stripPrefixes);
			}
			(string Rule, TraefikRoutingType Type, string Regex, string Replacement)[] replacePathRegexes = GetTraefikMiddlewareReplacePathRegexFromLabels(labels).ToArray();
			if (replacePathRegexes.Length != 0)
			{
				middlewaresReplace.Add(product.Name, replacePathRegexes);
			}
		}
		List<TraefikRoutingConfigEntry> entries = new List<TraefikRoutingConfigEntry>();
		// Sorting by name and then by version descending before filtering and grouping keeps each
		// group's versions in descending order, so Last() below is the lowest version; only
		// products present in rules are kept.
		IEnumerable<Messages.ProductInfo> products = spi.Entries.OrderBy(x => x.Name).ThenByDescending(x => x.Version).Where(x => x.State == ServiceState.Running)
			.Where(x => rules.ContainsKey(x.Name));
		foreach (IGrouping<string, Messages.ProductInfo> versions in products.GroupBy(x => x.Name))
		{
			Messages.ProductInfo lowest = versions.Last();
			// The lowest version's endpoint count decides how many entries a product gets, and
			// entry i uses the product's i-th rule; with fewer rules than endpoints,
			// FirstOrDefault yields a default tuple.
			for (int i = 0; i < lowest.Endpoints.Count; i++)
			{
				(string Rule, TraefikRoutingType Type, string Host, string PathPrefix) rule = rules[versions.Key].Skip(i).FirstOrDefault();
				// Rules whose type is None produce no entry; the label parsers themselves only
				// return Http or Tcp.
				if (rule.Type == TraefikRoutingType.None)
				{
					continue;
				}
				// Each entry takes every endpoint of every running version. An endpoint gets 1
				// only when the rule has a path prefix and the endpoint belongs to the lowest
				// version, otherwise 0. For example, with versions 2 and 1 and prefix /api,
				// version 1 endpoints get 1 and version 2 endpoints get 0.
				TraefikRoutingConfigEndpoint[] endpoints = versions.SelectMany(x => from endpoint in x.Endpoints
					select new TraefikRoutingConfigEndpoint(x.Version, endpoint, (string.IsNullOrEmpty(rule.PathPrefix) || x.Version != lowest.Version) ? 0 : 1)).ToArray();
				// The name joins product name, index and rule text, e.g. shop-0 and Host(`a`) give
				// shop-0-Host(`a`); it also prefixes the middleware names below.
				string entryName = Build($"{lowest.Name}-{i}", rule.Rule);
				List<TraefikRoutingConfigMiddleware> middlewares = new List<TraefikRoutingConfigMiddleware>();
				// Every middleware of the product is attached to each of its entries regardless of
				// its HTTP or TCP type, named entryName-middlewareName-mw, e.g.
				// shop-0-Host(`a`)-strip-mw.
				if (middlewaresStrip.TryGetValue(versions.Key, out (string Rule, TraefikRoutingType Type, string[] Prefixes)[] stripPrefixMiddlewares))
				{
					middlewares.AddRange(from x in stripPrefixMiddlewares
						select new TraefikRoutingConfigStripPrefixMiddleware(Build(entryName, x.Rule, "mw"), x.Prefixes));
				}
				if (middlewaresReplace.TryGetValue(versions.Key, out (string Rule, TraefikRoutingType Type, string Regex, string Replacement)[] replacePathRegexMiddlewares))
				{
					middlewares.AddRange(from x in replacePathRegexMiddlewares
						select new TraefikRoutingConfigReplacePathRegexMiddleware(Build(entryName, x.Rule, "mw"), x.Regex, x.Replacement));
				}
				entries.Add(new TraefikRoutingConfigEntry(rule.Type, entryName, rule.Rule, endpoints, rule.PathPrefix, middlewares.ToArray()));
			}
		}
		return OneOf<TraefikRoutingConfigEntry[], ErrorResponse>.FromT0(entries.ToArray());
	}

	private async Task<string> ReplaceFunctionsWithValues(string clientName, string labels)
	{
		// The function list is taken once from the incoming labels; reassigning labels inside the
		// loop does not change what is enumerated.
		foreach (var (name, parameter, matchValue) in FunctionHelper.ExtractFunctions(labels))
		{
			log?.LogInformation("PreparePipeline {func}", name);
			// Only traefik_add_all_hosts_rule is expanded; any other function is logged and left
			// in the text as written.
			if (name == "traefik_add_all_hosts_rule")
			{
				// The client is fetched for each occurrence; a failed lookup discards all labels
				// by returning an empty string, so the caller parses an empty string for this
				// product.
				OneOf<Client, ErrorResponse> clientOrError = await configurationManager.GetClient(clientName);
				if (clientOrError.IsError())
				{
					log?.LogError("GetClient {error}", clientOrError.AsT1.GetErrorMessage());
					return string.Empty;
				}
				Client client = clientOrError.AsSuccess();
				string newValue = TraefikAddAllHostsRule(client, parameter);
				// Replace swaps every occurrence of the matched text, so identical calls are all
				// expanded on the first pass.
				labels = labels.Replace(matchValue, newValue);
			}
			else
			{
				log?.LogWarning("function not defined {name}", name);
			}
		}
		return labels;
	}

	/// <summary>
	/// Merges the client's comma-separated IP SANs, alt names and app domain names, then trims
	/// them, drops empty and duplicate entries and sorts them. It ANDs an OR of Host matchers with
	/// the trimmed parameter. E.g. IpSans beta, AltNames " alpha, ", an empty domain and parameter
	/// PathPrefix(`/x`) give (Host(`alpha`) || Host(`beta`)) &amp;&amp; PathPrefix(`/x`). No hosts
	/// and no parameter give an empty string.
	/// </summary>
	internal static string TraefikAddAllHostsRule(Client client, string parameter)
	{
		string[] hosts = (from x in client.IpSans.Split(',').Union(client.AltNames.Split(',')).Union(client.TdAppDomainName.Split(','))
				.Select(x => x.Trim())
				.Where(x => !string.IsNullOrEmpty(x))
				.Distinct()
			select x).OrderBy(x => x).ToArray();
		List<string> parts = new List<string>();
		if (hosts.Length != 0)
		{
			parts.Add("(" + string.Join(" || ", hosts.Select(x => "Host(`" + x + "`)")) + ")");
		}
		if (!string.IsNullOrEmpty(parameter))
		{
			parts.Add(parameter.Trim());
		}
		return string.Join(" && ", parts);
	}

	private async Task<string> ReplaceVariablesWithValues(string clientName, string productName, string labels)
	{
		// Variables are only fetched when the labels contain a match of the variable pattern, so
		// labels without references skip the configuration lookup.
		Regex variablePattern = VariableHelpers.VariablePattern();
		if (variablePattern.IsMatch(labels))
		{
			OneOf<IDictionary<string, string>, ErrorResponse> variables = await configurationManager.GetVariables(clientName, productName);
			VariableDictionary dictionary = VariableDictionaryHelper.Create(variables.AsT0);
			labels = VariableDictionaryHelper.EvaluateAndApplyJson(dictionary, labels, variables.AsT0);
		}
		return labels;
	}

	private static IEnumerable<(string Rule, TraefikRoutingType Type, string Host, string PathPrefix)> GetTraefikRuleFromLabels(string labels)
	{
		// A type of http in any letter case maps to Http; every other value, including unknown
		// ones, maps to Tcp.
		return from x in YamlRegexHelpers.ExtractTraefikRuleFromLabels(labels)
			select (x.Rule, "http".Equals(x.Type, StringComparison.OrdinalIgnoreCase) ? TraefikRoutingType.Http : TraefikRoutingType.Tcp, x.Host, x.PathPrefix);
	}

	private static IEnumerable<(string MiddlewareName, TraefikRoutingType Type, string[] Prefixes)> GetTraefikMiddlewareStripPrefixFromLabels(string labels)
	{
		foreach (var middleware in from x in YamlRegexHelpers.ExtractTraefikMiddlewaresFromLabels(labels)
			where string.Equals(x.Middleware, "stripprefix", StringComparison.OrdinalIgnoreCase)
			select x)
		{
			// The prefixes value is split on commas without trimming, so a,b gives a and b, while
			// "a, b" keeps a leading space on the second prefix.
			yield return (middleware.Name, "http".Equals(middleware.Type, StringComparison.OrdinalIgnoreCase) ? TraefikRoutingType.Http : TraefikRoutingType.Tcp, middleware.Config["prefixes"].Split(','));
		}
	}

	private static IEnumerable<(string MiddlewareName, TraefikRoutingType Type, string Regex, string Replacement)> GetTraefikMiddlewareReplacePathRegexFromLabels(string labels)
	{
		// Regex and replacement can come from separate label entries, so entries are grouped by
		// middleware name and type and the first value of each key is taken; a group missing
		// either value is dropped.
		var groups = from x in YamlRegexHelpers.ExtractTraefikMiddlewaresFromLabels(labels)
			where string.Equals(x.Middleware, "replacepathregex", StringComparison.OrdinalIgnoreCase)
			group x by new { x.Name, x.Type } into x
			select x;
		foreach (var group in groups)
		{
			TraefikRoutingType type = ("http".Equals(group.Key.Type, StringComparison.OrdinalIgnoreCase) ? TraefikRoutingType.Http : TraefikRoutingType.Tcp);
			string regex = group.Where(x => x.Config.ContainsKey("regex")).Select(x => x.Config["regex"]).FirstOrDefault();
			string replacement = group.Where(x => x.Config.ContainsKey("replacement")).Select(x => x.Config["replacement"]).FirstOrDefault();
			if (!string.IsNullOrEmpty(regex) && !string.IsNullOrEmpty(replacement))
			{
				yield return (group.Key.Name, type, regex, replacement);
			}
		}
	}

	private static IEnumerable<(string Name, TraefikRoutingType Type, string Url)> ExtractTraefikServiceFromLabels(string labels)
	{
		return from x in YamlRegexHelpers.ExtractTraefikServiceFromLabels(labels)
			select (x.Name, "http".Equals(x.Type, StringComparison.OrdinalIgnoreCase) ? TraefikRoutingType.Http : TraefikRoutingType.Tcp, x.Url);
	}

	/// <summary>
	/// Joins the non-empty parts with hyphens, e.g. (shop-0, "", mw) gives shop-0-mw; string
	/// arguments select this overload rather than the async Build.
	/// </summary>
	internal static string Build(params string[] parts)
	{
		return string.Join("-", parts.Where(x => !string.IsNullOrEmpty(x)));
	}
}
