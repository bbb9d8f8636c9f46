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

	public TraefikRoutingBuilder(IDeployConfigurationManager deployConfigurationManager, ILogger logger = null)
	{
		configurationManager = deployConfigurationManager;
		log = logger;
	}

	public async Task<OneOf<bool, ErrorResponse>> IsDelayedShutdown(string productName)
	{
		OneOf<Product, ErrorResponse> oneOf;
		OneOf<Product, ErrorResponse> oneOf2 = await configurationManager.GetProduct(productName);
		oneOf = oneOf2;
		if (oneOf.IsT1)
		{
			return (OneOf<bool, ErrorResponse>)oneOf.AsT1;
		}
		// A product counts as delayed shutdown when at least one of its routing rules has a
		// non-empty path prefix. This is the same condition that makes Build give weight 1.
		return OneOf<bool, ErrorResponse>.FromT0(GetTraefikRuleFromLabels(oneOf.AsT0.Labels).Where(((string Rule, TraefikRoutingType Type, string Host, string PathPrefix) x) => !string.IsNullOrEmpty(x.PathPrefix)).Any());
	}

	private async Task<TraefikRoutingConfigEntry[]> GetServiceUrlsFromLabels(string clientName, IEnumerable<Product> products, Dictionary<string, (string Rule, TraefikRoutingType Type, string Host, string PathPrefix)[]> rules)
	{
		List<TraefikRoutingConfigEntry> result = new List<TraefikRoutingConfigEntry>();
		Dictionary<string, (TraefikRoutingType Type, string Url)[]> serviceUrls = new Dictionary<string, (TraefikRoutingType, string)[]>();
		foreach (Product product in products)
		{
			string labels = await ReplaceVariablesWithValues(clientName, product.Name, product.Labels);
			labels = await ReplaceFunctionsWithValues(clientName, labels);
			(string Name, TraefikRoutingType Type, string Url)[] source = (from x in ExtractTraefikServiceFromLabels(labels)
				select (x.Name, x.Type, x.Url)).ToArray();
			if (source.Length != 0)
			{
				serviceUrls.Add(product.Name, source.Select(((string Name, TraefikRoutingType Type, string Url) x) => (x.Type, x.Url)).ToArray());
			}
		}
		// The counter runs across all products and rules, so entry names stay unique even if
		// products share a rule index.
		int i = 1;
		foreach (var item in serviceUrls)
		{
			if (item.Value.Length == 0)
			{
				continue;
			}
			if (!rules.TryGetValue(item.Key, out (string Rule, TraefikRoutingType Type, string Host, string PathPrefix)[] value))
			{
				continue;
			}
			(string Rule, TraefikRoutingType Type, string Host, string PathPrefix)[] array = value;
			for (int num = 0; num < array.Length; num++)
			{
				(string Rule, TraefikRoutingType Type, string Host, string PathPrefix) tuple = array[num];
				// Only service URLs whose type matches the rule's type are kept. The entry can end
				// up with no servers.
				TraefikRoutingConfigEndpoint[] servers = (from x in item.Value.Where(((TraefikRoutingType Type, string Url) x) => x.Type == tuple.Type)
					select new TraefikRoutingConfigEndpoint(string.Empty, x.Url, 0)).ToArray();
				TraefikRoutingType type = tuple.Type;
				TraefikRoutingConfigEntry item2 = new TraefikRoutingConfigEntry(type, $"{item.Key}-{i++}", tuple.Host, servers, "", null);
				result.Add(item2);
			}
		}
		return result.ToArray();
	}

	public async Task<OneOf<TraefikRoutingConfigEntry[], ErrorResponse>> Build(SetProductsInfoCommand spi)
	{
		// Only running products are fetched, once per distinct name. Any fetch error ends the
		// whole build with the first error found.
		var getProductsTasks = (from x in spi.Entries.Where((Messages.ProductInfo x) => x.State == ServiceState.Running).Select((Messages.ProductInfo x) => x.Name).Distinct()
			select configurationManager.GetProduct(x)).ToArray();
		await Task.WhenAll(getProductsTasks);
		Task<OneOf<Product, ErrorResponse>> task = getProductsTasks.Where((Task<OneOf<Product, ErrorResponse>> x) => x.Result.IsT1).FirstOrDefault();
		if (task != null)
		{
			return (OneOf<TraefikRoutingConfigEntry[], ErrorResponse>)task.Result.AsT1;
		}
		Dictionary<string, (string Rule, TraefikRoutingType Type, string Host, string PathPrefix)[]> rules = new Dictionary<string, (string, TraefikRoutingType, string, string)[]>();
		Dictionary<string, (string Rule, TraefikRoutingType Type, string[] Prefixes)[]> middlewaresStrip = new Dictionary<string, (string, TraefikRoutingType, string[])[]>();
		Dictionary<string, (string Rule, TraefikRoutingType Type, string Regex, string Replacement)[]> middlewaresReplace = new Dictionary<string, (string, TraefikRoutingType, string, string)[]>();
		List<Product> list = getProductsTasks.Select((Task<OneOf<Product, ErrorResponse>> x) => x.Result.AsT0).ToList();
		foreach (Product product in list)
		{
			string labels = await ReplaceVariablesWithValues(spi.ClientName, product.Name, product.Labels);
			labels = await ReplaceFunctionsWithValues(spi.ClientName, labels);
			(string Rule, TraefikRoutingType Type, string, string)[] array = GetTraefikRuleFromLabels(labels).ToArray();
			// Add throws on a duplicate key, but names were made distinct above, so each product
			// appears once here.
			rules.Add(product.Name, array);
			(string Rule, TraefikRoutingType Type, string[] Prefixes)[] array2 = GetTraefikMiddlewareStripPrefixFromLabels(labels).ToArray();
			if (array2.Length != 0)
			{
				middlewaresStrip.Add(product.Name, array2);
			}
			(string Rule, TraefikRoutingType Type, string Regex, string Replacement)[] array3 = GetTraefikMiddlewareReplacePathRegexFromLabels(labels).ToArray();
			if (array3.Length != 0)
			{
				middlewaresReplace.Add(product.Name, array3);
			}
		}
		List<TraefikRoutingConfigEntry> list2 = new List<TraefikRoutingConfigEntry>();
		// The same running filter is applied again. Products whose rules failed to load are
		// excluded by the ContainsKey check.
		IEnumerable<Messages.ProductInfo> products = spi.Entries.OrderBy((Messages.ProductInfo x) => x.Name).ThenByDescending((Messages.ProductInfo x) => x.Version).Where((Messages.ProductInfo x) => x.State == ServiceState.Running)
			.Where((Messages.ProductInfo x) => rules.ContainsKey(x.Name));
		foreach (IGrouping<string, Messages.ProductInfo> item in products.GroupBy((Messages.ProductInfo x) => x.Name))
		{
			// Entries are sorted by name, then version descending, so Last() in each group is the
			// lowest version; its endpoint count and version drive the loop and weights.
			Messages.ProductInfo product2 = item.Last();
			for (int i = 0; i < product2.Endpoints.Count; i++)
			{
				(string Rule, TraefikRoutingType Type, string Host, string PathPrefix) tuple = rules[item.Key].Skip(i).FirstOrDefault();
				if (tuple.Type == TraefikRoutingType.None)
				{
					continue;
				}
				TraefikRoutingConfigEndpoint[] array4 = item.SelectMany((Messages.ProductInfo x) => from xx in x.Endpoints
					select new TraefikRoutingConfigEndpoint(x.Version, xx, (string.IsNullOrEmpty(tuple.PathPrefix) || x.Version != product2.Version) ? 0 : 1)).ToArray();
				// The name has the form "<product>-<index>[-<rule>]". Build drops empty parts, so
				// an empty rule gives "<product>-<index>".
				string rname = Build($"{product2.Name}-{i}", tuple.Rule);
				List<TraefikRoutingConfigMiddleware> list3 = new List<TraefikRoutingConfigMiddleware>();
				if (middlewaresStrip.TryGetValue(item.Key, out (string Rule, TraefikRoutingType Type, string[] Prefixes)[] array5))
				{
					list3.AddRange(from x in array5
						select new TraefikRoutingConfigStripPrefixMiddleware(Build(rname, x.Rule, "mw"), x.Prefixes));
				}
				if (middlewaresReplace.TryGetValue(item.Key, out (string Rule, TraefikRoutingType Type, string Regex, string Replacement)[] array6))
				{
					list3.AddRange(from x in array6
						select new TraefikRoutingConfigReplacePathRegexMiddleware(Build(rname, x.Rule, "mw"), x.Regex, x.Replacement));
				}
				list2.Add(new TraefikRoutingConfigEntry(tuple.Type, rname, tuple.Rule, array4, tuple.PathPrefix, list3.ToArray()));
			}
		}
		return OneOf<TraefikRoutingConfigEntry[], ErrorResponse>.FromT0(list2.ToArray());
	}

	private async Task<string> ReplaceFunctionsWithValues(string clientName, string labels)
	{
		IEnumerable<(string, string, string)> enumerable = FunctionHelper.ExtractFunctions(labels);
		foreach (var (text, parameter, matchValue) in enumerable)
		{
			log?.LogInformation("PreparePipeline {func}", text);
			if (text == "traefik_add_all_hosts_rule")
			{
				OneOf<Client, ErrorResponse> oneOf = await configurationManager.GetClient(clientName);
				if (oneOf.IsError())
				{
					log?.LogError("GetClient {error}", oneOf.AsT1.GetErrorMessage());
					// If the client lookup fails, the labels become an empty string, so this
					// product yields no rules or middlewares.
					return string.Empty;
				}
				Client result = oneOf.AsSuccess();
				string newValue = TraefikAddAllHostsRule(result, parameter);
				// Every occurrence of the matched call text is replaced, including repeats of the
				// same call.
				labels = labels.Replace(matchValue, newValue);
			}
			else
			{
				// An unknown function is left in the labels unchanged.
				log?.LogWarning("function not defined {name}", text);
			}
		}
		return labels;
	}

	/// <summary>
	/// Builds a rule that ORs together all of the client's host names and ANDs the result with the
	/// optional parameter. Example: IpSans "b, a", AltNames "a", parameter "PathPrefix(`/x`)" give
	/// "(Host(`a`) || Host(`b`)) &amp;&amp; PathPrefix(`/x`)". With no hosts and no parameter the
	/// result is "".
	/// </summary>
	internal static string TraefikAddAllHostsRule(Client c, string parameter)
	{
		string[] array = (from x in c.IpSans.Split(',').Union(c.AltNames.Split(',')).Union(c.TdAppDomainName.Split(','))
				.Select((string x) => x.Trim())
				.Where((string x) => !string.IsNullOrEmpty(x))
				.Distinct()
			select x).OrderBy((string x) => x).ToArray();
		List<string> list = new List<string>();
		if (array.Length != 0)
		{
			list.Add("(" + string.Join(" || ", array.Select((string x) => "Host(`" + x + "`)")) + ")");
		}
		if (!string.IsNullOrEmpty(parameter))
		{
			list.Add(parameter.Trim());
		}
		return string.Join(" && ", list);
	}

	private async Task<string> ReplaceVariablesWithValues(string clientName, string productName, string labels)
	{
		Regex vars = VariableHelpers.VariablePattern();
		// Variables are fetched only when the labels contain a variable. This uses AsT0 directly,
		// so an error result throws.
		if (vars.IsMatch(labels))
		{
			OneOf<IDictionary<string, string>, ErrorResponse> oneOf = await configurationManager.GetVariables(clientName, productName);
			VariableDictionary dict = VariableDictionaryHelper.Create(oneOf.AsT0);
			labels = VariableDictionaryHelper.EvaluateAndApplyJson(dict, labels, oneOf.AsT0);
		}
		return labels;
	}

	private static IEnumerable<(string Rule, TraefikRoutingType Type, string Host, string PathPrefix)> GetTraefikRuleFromLabels(string labels)
	{
		// Any type other than "http", compared without case, counts as Tcp, including a missing
		// type.
		return from x in YamlRegexHelpers.ExtractTraefikRuleFromLabels(labels)
			select (x.Rule, "http".Equals(x.Type, StringComparison.OrdinalIgnoreCase) ? TraefikRoutingType.Http : TraefikRoutingType.Tcp, x.Host, x.PathPrefix);
	}

	private static IEnumerable<(string MiddlewareName, TraefikRoutingType Type, string[] Prefixes)> GetTraefikMiddlewareStripPrefixFromLabels(string labels)
	{
		foreach (var item in from x in YamlRegexHelpers.ExtractTraefikMiddlewaresFromLabels(labels)
			where string.Equals(x.Middleware, "stripprefix", StringComparison.OrdinalIgnoreCase)
			select x)
		{
			// This needs a "prefixes" key, otherwise it throws KeyNotFoundException. The value is
			// split on commas with no trimming.
			yield return (item.Name, "http".Equals(item.Type, StringComparison.OrdinalIgnoreCase) ? TraefikRoutingType.Http : TraefikRoutingType.Tcp, item.Config["prefixes"].Split(','));
		}
	}

	private static IEnumerable<(string MiddlewareName, TraefikRoutingType Type, string Regex, string Replacement)> GetTraefikMiddlewareReplacePathRegexFromLabels(string labels)
	{
		var mw = from x in YamlRegexHelpers.ExtractTraefikMiddlewaresFromLabels(labels)
			where string.Equals(x.Middleware, "replacepathregex", StringComparison.OrdinalIgnoreCase)
			group x by new { x.Name, x.Type } into x
			select x;
		foreach (var group in mw)
		{
			TraefikRoutingType type = ("http".Equals(group.Key.Type, StringComparison.OrdinalIgnoreCase) ? TraefikRoutingType.Http : TraefikRoutingType.Tcp);
			string regex = group.Where(((string Name, string Type, string Middleware, Dictionary<string, string> Config) x) => x.Config.ContainsKey("regex")).Select(((string Name, string Type, string Middleware, Dictionary<string, string> Config) x) => x.Config["regex"]).FirstOrDefault();
			string replacement = group.Where(((string Name, string Type, string Middleware, Dictionary<string, string> Config) x) => x.Config.ContainsKey("replacement")).Select(((string Name, string Type, string Middleware, Dictionary<string, string> Config) x) => x.Config["replacement"]).FirstOrDefault();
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

	internal static string Build(params string[] parts)
	{
		// Empty and null parts are skipped, so no doubled or trailing dashes appear.
		return string.Join("-", parts.Where((string x) => !string.IsNullOrEmpty(x)));
	}
}
