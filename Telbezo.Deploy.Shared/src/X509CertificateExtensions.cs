/*
 * Reads a certificate's subject alternative name extension, first as formatted text with one entry
 * per line. GetSubjectAlternativeNamesList then parses that text into value arrays grouped by name
 * type, using ToAlternativeNameType to map each label.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace Telbezo.Deploy;

public static class X509CertificateExtensions
{
    public static string GetSubjectAlternativeNames(this X509Certificate2 cert)
    {
        return ((cert.Extensions
                   .Cast<X509Extension>()
                   .Where(n => n?.Oid?.Value == "2.5.29.17")
                   .Select(n => new AsnEncodedData(n.Oid, n.RawData))
                   .Select(n => n.Format(true)))
               .FirstOrDefault() ?? string.Empty)
                   .Replace(", ", Environment.NewLine);
    }

    public static Dictionary<AlternativeNameTypes, string[]> GetSubjectAlternativeNamesList(this X509Certificate2 cert)
    {
        var rawData = GetSubjectAlternativeNames(cert);

        if (string.IsNullOrEmpty(rawData))
        {
            return [];
        }

        // English and German labels are accepted. For example, "DNS Name=b.com" and
        // "DNS-Name=a.com" both land under DNSName as ["a.com","b.com"], sorted; lines with other
        // labels are dropped.
        return Regex.Matches(rawData, @"^(?<name>(DNS|DNS Name|DNS-Name|IP Address|IP-Adresse|URL))(=|:)(?<value>.+)", RegexOptions.Multiline)
            .Select(x => new { Name = ToAlternativeNameType(x.Groups["name"].Value), Value = x.Groups["value"].Value.TrimEnd() })
            .OrderBy(x => x.Name)
            .GroupBy(x => x.Name)
            .Select(x => new
            {
                Name = x.Key,
                Values = x.Select(n => n.Value).OrderBy(o => o).ToArray()
            })
            .ToDictionary(x => x.Name, x => x.Values);
    }

    /// <summary>
    /// Labels without a case map to Unspecified; each label the regex above accepts has its own
    /// case.
    /// </summary>
    internal static AlternativeNameTypes ToAlternativeNameType(string name)
    {
        return name switch
        {
            "DNS-Name" => AlternativeNameTypes.DNSName,
            "DNS Name" => AlternativeNameTypes.DNSName,
            "DNS" => AlternativeNameTypes.DNSName,
            "IP-Adresse" => AlternativeNameTypes.IPAddress,
            "IP Address" => AlternativeNameTypes.IPAddress,
            "URL" => AlternativeNameTypes.URL,
            _ => AlternativeNameTypes.Unspecified
        };
    }
}
