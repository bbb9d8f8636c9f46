using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Telbezo.Deploy.Shared;

namespace Telbezo.Deploy.Inwx;

/// <summary>
/// Holds the API account credentials and the zone whose records are managed.
/// </summary>
public record InwxConfig(string User, string Password, string DomainName);

public class InwxDNSClient
{
    private InwxConfig _config;
    private ILogger<InwxDNSClient> _logger;

    public InwxDNSClient(InwxConfig config, ILogger<InwxDNSClient> logger)
    {
        _config = config;
        _logger = logger;
    }

    public async Task SetA(IDictionary<string, string> nameWithIps)
    {
        _logger.LogDebug("Inwx: checking {count} dns entries.", nameWithIps.Count);

        // The type of entry we poll
        var type = "A";

        // Each SetA call gets a new client and session, which are disposed when the call returns.
        using var apiClient = new ApiClient("https://api.domrobot.com/jsonrpc/", Language.EN);

        ApiClient.LoginResponse responseLogin;
        try
        {
            responseLogin = await apiClient.AccountLogin(_config.User, _config.Password, false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Inwx: Login");
            return;
        }

        _logger.LogDebug("Inwx: AccountLogin {id}", responseLogin.accountId);

        ApiClient.NameServerInfoResponse domainInfo;
        try
        {
            // The record list is fetched once, so records created or deleted inside the loop are
            // not seen by later lookups.
            domainInfo = await apiClient.NameServerIno(_config.DomainName);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Inwx: NameServerIno");
            await apiClient.AccountLogout();
            return;
        }

        _logger.LogDebug("Inwx: NameServerIno {id}", domainInfo.Records.Length);

        foreach (var (name, ip) in nameWithIps)
        {
            _logger.LogDebug("Inwx: Check {name}:{io}", name, ip);

            // Find record for the name; of several records with this name, one of the type we poll
            // comes first.
            var record = domainInfo.Records.OrderBy(r => r.type != type).FirstOrDefault(r => r.name.Equals(name, StringComparison.Ordinal));
            int recId = record?.id ?? -1;
            if (record != null)
            {
                if (record.type != type || ip == "127.0.0.1")
                {
                    _logger.LogInformation("Inwx: Delete entry {name}:{ip}", record.name, record.content);
                    // We need to delete and create (wrong case and wrong ip for localhost).
                    try
                    {
                        await apiClient.NameServerDeleteRecord(recId);
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Inwx: Delete");
                    }
                    // Clearing record sends control to the create branch below.
                    record = null;
                }
            }

            if (record is not null)
            {
                // We need to update.
                if (record.content != ip)
                {
                    _logger.LogInformation("Inwx: Updated entry {name}:{ip}", record.name, ip);
                    try
                    {
                        await apiClient.NameServerUpdateRecord(record.id, record.type, record.name, ip);
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Inwx: Update");
                    }
                }
            }
            else if (ip != "127.0.0.1")
            {
                var localname = name.Replace("." + _config.DomainName, "", StringComparison.OrdinalIgnoreCase);
                _logger.LogInformation("Inwx: Create entry ('{type}') {name}:{ip}", type, localname, ip);
                try
                {
                    recId = await apiClient.NameServerCreateRecord(domainInfo.roId, type, localname, ip, 3600, 0);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Inwx: Create");
                }
            }
        }

        _logger.LogDebug("Inwx: done");

        // Logout is reached on the normal path and after a failed zone query; a failed login has
        // no session to end.
        await apiClient.AccountLogout();
    }
}
