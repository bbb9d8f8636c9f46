/*
 * Runs artifact, removal and certificate commands and replies to each with a DeployDone carrying a
 * success flag. An artifact deploy gets the package from the downloader actor and extracts it into
 * a new versioned product folder. Its appsettings.json is transformed by the server through the
 * worker actor, and values marked tdFreeport get ports from the free-port actor. The package's
 * deploy tool then runs, and the remover actor deletes older folders of the same product. A
 * certificate deploy either creates a key and CSR locally and has it signed through the worker, or
 * stores a certificate and key supplied in the message, under the client's certs folder.
 */
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using Google.Protobuf;
using Proto;
using Telbezo.Deploy.Helper;
using Telbezo.Deploy.Messages;
using Telbezo.Deploy.Worker.Messages;

namespace Telbezo.Deploy.Worker.Actors;

/// <summary>
/// Carries out the server's deploy and certificate commands one at a time and answers each with
/// DeployDone. Everything the server decides (settings transform, signing) is asked through the
/// worker actor.
/// </summary>
public class DeployActor(
    Func<PID> workerPid,
    PID downloaderPid,
    PID freePortPid,
    PID removerPid,
    ClientDeploySystemConfig config,
    Func<DeployExecutionStrategy> deployExecutionStrategyFactory,
    ILogger<DeployActor> logger) : IActor
{
    /// <summary>
    /// Only a zip entry whose full path equals this name, ignoring case, is sent for
    /// transformation; a copy in a subfolder is extracted unchanged.
    /// </summary>
    private const string SettingsName = "appsettings.json";

    // The server's JsonTransformer leaves the marker as a line comment behind the value.
    private static readonly Regex FreePortPattern = new(@"(?<value>""[^""\r\n]*""|-?\d+)(?<rest>\s*,?\s*//\s*tdFreeport)");
    private static readonly Regex PortInText = new(@":\d+(?=[^:]*$)");

    /// <summary>
    /// Resolved on every server request rather than once, so each call goes to whatever PID the
    /// factory returns at that moment.
    /// </summary>
    private readonly Func<PID> _workerPid = workerPid;
    private readonly PID _downloaderPid = downloaderPid;
    private readonly PID _freePortPid = freePortPid;
    private readonly PID _removerPid = removerPid;
    private readonly ClientDeploySystemConfig _config = config;
    /// <summary>
    /// Called once per artifact deploy, so each deploy gets its own strategy instance.
    /// </summary>
    private readonly Func<DeployExecutionStrategy> _deployExecutionStrategyFactory = deployExecutionStrategyFactory;
    private readonly ILogger<DeployActor> _logger = logger;

    public async Task ReceiveAsync(IContext context)
    {
        // Each case awaits its whole job before responding, and a message of any other type gets
        // no reply at all.
        switch (context.Message)
        {
            case DeployArtifact da:
                context.Respond(new DeployDone(da.ClientName, da.ArtifactName, await Run(() => DeployArtifact(context, da))));
                break;

            case RemoveProductCommand rpc:
                // The DeployDone name is the last segment of the path, e.g. /srv/prod/app-1.2
                // gives app-1.2; the removal itself is done by the remover actor.
                context.Respond(new DeployDone(rpc.ClientName, Path.GetFileName(rpc.Path), await Run(async () =>
                    (await context.RequestAsync<RemoveProductResponse>(_removerPid, rpc, Constants.ActorTimeServer_5Mins)).Success)));
                break;

            case DeployCertificateCommand dcc:
                context.Respond(new DeployDone(dcc.ClientName, dcc.Cn, await Run(() => DeployCertificate(context, dcc))));
                break;

            // Unlike the command above, the certificate and key arrive ready-made, so nothing is
            // generated or sent to the server.
            case DeployCertificate2Command dc2:
                context.Respond(new DeployDone(dc2.ClientName, dc2.Cn, await Run(() => DeployCertificate2(dc2))));
                break;
        }
    }

    /// <summary>
    /// Reads and deletes a deploy tool log; an unreadable or missing log yields an empty string.
    /// </summary>
    public static async Task<string> SafelyReadLogFile(string path, ILogger logger)
    {
        // Up to five attempts with 500 ms between them after an IOException, so a locked log
        // delays the caller by roughly 2.5 s at most before an empty string is returned.
        for (var i = 0; i < 5; i++)
        {
            try
            {
                // A missing file is not retried; it returns at once.
                if (!File.Exists(path))
                {
                    logger?.LogWarning("log file not found: {path}", path);
                    return string.Empty;
                }
                string content;
                // ReadWrite and Delete sharing let the file be opened even while the tool still
                // has it open for writing or deleting.
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (var reader = new StreamReader(stream))
                {
                    content = await reader.ReadToEndAsync();
                }
                // Deletion happens only after a full read; an IOException here restarts the whole
                // attempt, so the content is read again.
                File.Delete(path);
                return content;
            }
            catch (IOException ex)
            {
                // The tool may still hold the file for a moment after it exits.
                logger?.LogDebug("SafelyReadLogFile {path}: {msg}", path, ex.Message);
                await Task.Delay(500);
            }
            catch (Exception ex)
            {
                logger?.LogError(ex, "SafelyReadLogFile {path}", path);
                return string.Empty;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Turns any exception, including an actor request timeout, into false so ReceiveAsync always
    /// has a result to send back.
    /// </summary>
    private async Task<bool> Run(Func<Task<bool>> job)
    {
        try
        {
            return await job();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Deploy");
            return false;
        }
    }

    #region DeployArtifact

    private async Task<bool> DeployArtifact(IContext context, DeployArtifact msg)
    {
        _logger?.LogInformation("DeployArtifact {artifact} ({pipeline})", msg.ArtifactName, msg.Pipeline);
        var download = await context.RequestAsync<DownloadProductResponse>(_downloaderPid, new DownloadProduct(msg.DownloadUrl), Constants.ActorTimeServer_5Mins);
        // A failed download returns before any folder is created, so nothing is left on disk.
        if (download.StreamResponse.IsT1)
        {
            _logger?.LogError("Download {artifact} failed: {error}", msg.ArtifactName, download.StreamResponse.AsT1.GetErrorMessage());
            return false;
        }

        var parts = RegexHelpers.ParseArtifactName(msg.ArtifactName);
        // Name and target only, without version or canary; this shorter name is what
        // TransformSettings sends as ArtifactName.
        var productName = RegexHelpers.GetName(parts.productName, parts.target, "", "", "", "", "");
        var productsPath = DeployConstants.GetPathOfProducts(_config.Path, msg.ClientName);
        string GetProductPath(char? detail) => Path.Combine(productsPath,
            RegexHelpers.GetName(parts.productName, parts.target, parts.version, string.Empty, detail.HasValue ? $"{detail}" : string.Empty, parts.canary, ""));

        // A folder of the same version gets a suffix 'a'..'z', as ClientDeploySystem.Download does.
        var productPath = GetProductPath(null);
        // If the base folder and the one with suffix 'a' both exist, the loop settles on 'b'; once
        // 'z' has been tried, nr has moved past 'z' and the loop ends.
        var nr = 'a';
        while (Directory.Exists(productPath) && nr <= 'z')
        {
            productPath = GetProductPath(nr++);
        }
        // Reached only when the base name and all 26 suffixed names are taken.
        if (Directory.Exists(productPath))
        {
            _logger?.LogError("DeployArtifact: Directory {productPath} already exists", productPath);
            return false;
        }
        _logger?.LogInformation("Using {productPath}", productPath);
        Directory.CreateDirectory(productPath);

        // The whole package is buffered in memory, and the position is reset to 0 after the copy
        // so the archive reads from the start.
        using (var memStr = new MemoryStream())
        {
            using (var downloaded = download.StreamResponse.AsT0)
            {
                await downloaded.CopyToAsync(memStr);
            }
            memStr.Position = 0;
            using var zip = new ZipArchive(memStr, ZipArchiveMode.Read);
            foreach (var entry in zip.Entries)
            {
                if (entry.FullName.Equals(SettingsName, StringComparison.OrdinalIgnoreCase))
                {
                    string content;
                    using (var reader = new StreamReader(entry.Open()))
                    {
                        content = await reader.ReadToEndAsync();
                    }
                    var transformed = await TransformSettings(context, msg.ClientName, productName, content);
                    // The package's own copy is never extracted; only the transformed text, with
                    // free ports filled in, reaches disk.
                    await File.WriteAllTextAsync(Path.Combine(productPath, SettingsName), await ReplaceFreePorts(context, transformed));
                    continue;
                }
                // Entries with an empty Name are directory entries; which entries are excluded is
                // decided by NupkgExtractor.
                if (NupkgExtractor.IsExcludeEntry(entry) || string.IsNullOrEmpty(entry.Name))
                {
                    continue;
                }
                // Unlike the flat --download mode, folders are kept, so Deploy/Deploy stays where
                // DeployConstants.GetDeployFileName looks for it.
                var target = Path.Combine(productPath, entry.FullName);
                Directory.CreateDirectory(Path.GetDirectoryName(target)!);
                // Overwrites any existing file at the same path.
                entry.ExtractToFile(target, true);
            }
        }

        // Runs in the new folder with the pipeline as target, e.g. pipeline prod gives "--target
        // prod"; on failure the extracted folder stays and no older version is removed.
        var result = await _deployExecutionStrategyFactory().Execute(productPath, "--target " + msg.Pipeline);
        if (result.IsT1)
        {
            _logger?.LogError("DeployArtifact {artifact} failed: {error}", msg.ArtifactName, result.AsT1.GetErrorMessage());
            return false;
        }

        // Older versions of the same product are removed once the new one is installed.
        var product = RegexHelpers.GetName(parts.productName, parts.target, "", "", "", parts.canary, "");
        // The key keeps name, target and canary part while version and suffix are blanked, so
        // folders that differ only in version or suffix count as the same product.
        foreach (var dir in new DirectoryInfo(productsPath).GetDirectories())
        {
            if (dir.FullName == productPath)
            {
                continue;
            }
            var (longname, name, _, _, _, endpart) = RegexHelpers.ParseDirectory(dir);
            if (RegexHelpers.GetName(longname, name, "", "", "", endpart, "") != product)
            {
                continue;
            }
            var removed = await context.RequestAsync<RemoveProductResponse>(_removerPid, new RemoveProduct(dir.FullName), Constants.ActorTimeServer_5Mins);
            // A failed removal is only logged; the deploy still counts as successful.
            if (!removed.Success)
            {
                _logger?.LogWarning("failed to remove older version {path}", dir.FullName);
            }
        }
        return true;
    }

    private async Task<string> TransformSettings(IContext context, string clientName, string artifactName, string content)
    {
        var request = new ServerRequest<TransformSettingsRequest>(new TransformSettingsRequest
        {
            ClientName = clientName,
            ArtifactName = artifactName,
            FileName = SettingsName,
            Content = content
        });
        // The server's answer replaces the file content as a whole; a timeout throws and Run turns
        // it into a failed deploy.
        var response = await context.RequestAsync<ServerResponse<TransformSettingsResponse>>(_workerPid(), request, Constants.ActorTimeServer_30Sec);
        return response.Response.Content;
    }

    private async Task<string> ReplaceFreePorts(IContext context, string json)
    {
        // FreePortPattern captures a quoted string or an integer as value, followed by an optional
        // comma and a // tdFreeport comment, which stays in the output because only the value's
        // characters are replaced.
        var matches = FreePortPattern.Matches(json);
        // Replaced from the end so earlier match positions stay valid.
        foreach (var m in matches.Reverse())
        {
            // Every marked value asks for its own port, so two markers mean two separate requests.
            var port = (await context.RequestAsync<GetFreePortResponse>(_freePortPid, new GetFreePort(), Constants.ActorTimeServer_30Sec)).Port;
            var value = m.Groups["value"].Value;
            var newValue = !value.StartsWith('"') ? $"{port}"
                : PortInText.IsMatch(value) ? PortInText.Replace(value, $":{port}")
                : $"\"{port}\"";
            _logger?.LogDebug("tdFreeport {old} -> {new}", value, newValue);
            // Since the value group starts the match, m.Index is also the start of the value.
            json = json[..m.Index] + newValue + json[(m.Index + value.Length)..];
        }
        return json;
    }

    #endregion DeployArtifact

    #region Certificates

    private async Task<bool> DeployCertificate(IContext context, DeployCertificateCommand msg)
    {
        _logger?.LogInformation("DeployCertificate {cn} ({keyType})", msg.Cn, msg.KeyType);
        // A failing pre-script stops the command before any key is created.
        if (!await RunScript(msg.ScriptBeforeCert))
        {
            return false;
        }

        using AsymmetricAlgorithm key = msg.KeyType.StartsWith("ec", StringComparison.OrdinalIgnoreCase)
            ? ECDsa.Create(ECCurve.NamedCurves.nistP256)
            : RSA.Create(2048);
        // A key type starting with "ec", in any case, gives an ECDSA P-256 key and anything else
        // RSA 2048; the CSR is signed with SHA-256, with PKCS#1 padding for RSA.
        var subject = new X500DistinguishedName("CN=" + msg.Cn);
        var csr = key is ECDsa ec
            ? new CertificateRequest(subject, ec, HashAlgorithmName.SHA256)
            : new CertificateRequest(subject, (RSA)key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

        // Id is a fresh GUID written as 32 hex digits without hyphens, so every signing request
        // carries a new one.
        var sign = new SignCertificateRequest
        {
            ClientName = msg.ClientName,
            Id = Guid.NewGuid().ToString("N"),
            Cn = msg.Cn,
            Data = ByteString.CopyFrom(csr.CreateSigningRequest())
        };
        var signed = (await context.RequestAsync<ServerResponse<SignCertificateResponse>>(_workerPid(), new ServerRequest<SignCertificateRequest>(sign), Constants.ActorTimeServer_30Sec)).Response;
        // An empty reply means no certificate was issued; the generated key is then dropped
        // without being written.
        if (signed.Data.IsEmpty)
        {
            _logger?.LogError("SignCertificateRequest {cn}: empty certificate", msg.Cn);
            return false;
        }

        using var publicCert = LoadCertificate(signed.Data.ToByteArray());
        // The signed certificate holds only the public key, so it is paired with the local private
        // key before storing.
        using var cert = key is ECDsa ec2 ? publicCert.CopyWithPrivateKey(ec2) : publicCert.CopyWithPrivateKey((RSA)key);
        var keyPem = key.ExportPkcs8PrivateKeyPem();
        StoreCertificate(msg.ClientName, cert, keyPem);

        // The stored .crt has only the leaf certificate; the copy written to CopyCertTo also gets
        // the chain appended after a newline when one was sent.
        var certPem = cert.ExportCertificatePem() + (string.IsNullOrEmpty(signed.Chain) ? string.Empty : "\n" + signed.Chain);
        CopyTo(msg.CopyCertTo, certPem);
        CopyTo(msg.CopyKeyTo, keyPem);

        // If the post-script fails the files are already written, but the server is not told the
        // new serial.
        if (!await RunScript(msg.ScriptAfterCert))
        {
            return false;
        }

        // Runs last, after both scripts succeeded, reporting the new certificate's serial to the
        // server.
        var set = new SetClientCertificateRequest { ClientName = msg.ClientName, Serial = cert.SerialNumber };
        var confirmed = await context.RequestAsync<ServerResponse<SetClientCertificateResponse>>(_workerPid(), new ServerRequest<SetClientCertificateRequest>(set), Constants.ActorTimeServer_30Sec);
        _logger?.LogInformation("SetClientCertificate {serial} confirmed", confirmed.Response.Serial);
        return true;
    }

    private Task<bool> DeployCertificate2(DeployCertificate2Command msg)
    {
        _logger?.LogInformation("DeployCertificate2 {cn}", msg.Cn);
        var keyPem = msg.Key.ToStringUtf8();
        // Both texts arrive as UTF-8 PEM bytes; if they cannot be loaded, the exception reaches
        // Run and the command reports false.
        using var cert = X509Certificate2.CreateFromPem(msg.Cert.ToStringUtf8(), keyPem);
        StoreCertificate(msg.ClientName, cert, keyPem);
        return Task.FromResult(true);
    }

    /// <summary>
    /// The signed certificate comes as PEM text or as DER bytes.
    /// </summary>
    private static X509Certificate2 LoadCertificate(byte[] data)
    {
        var text = Encoding.UTF8.GetString(data);
        // The PEM header decides the loader; anything without it is treated as DER.
        return text.Contains("-----BEGIN CERTIFICATE-----")
            ? X509Certificate2.CreateFromPem(text)
            : X509CertificateLoader.LoadCertificate(data);
    }

    /// <summary>
    /// Written as &lt;name&gt;.crt with the key beside it as &lt;name&gt;.key, where CertHelper.GetCerts
    /// reads them; a renewed certificate replaces the one of the same name.
    /// </summary>
    private void StoreCertificate(string clientName, X509Certificate2 cert, string keyPem)
    {
        var dir = CertHelper.GetCertsPath(_config.Path, clientName);
        Directory.CreateDirectory(dir);
        var file = Path.Combine(dir, CertHelper.GetName(cert) + ".crt");
        File.WriteAllText(file, cert.ExportCertificatePem());
        File.WriteAllText(Path.ChangeExtension(file, ".key"), keyPem);
        _logger?.LogInformation("stored certificate {file}", file);
    }

    /// <summary>
    /// An empty path means no copy was requested; a bare file name has no directory part and is
    /// written relative to the current directory.
    /// </summary>
    private void CopyTo(string path, string content)
    {
        if (string.IsNullOrEmpty(path))
        {
            return;
        }
        var dir = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(dir))
        {
            Directory.CreateDirectory(dir);
        }
        File.WriteAllText(path, content);
        _logger?.LogInformation("wrote {path}", path);
    }

    private async Task<bool> RunScript(string script)
    {
        // No script configured counts as success, so an unset hook never blocks the command.
        if (string.IsNullOrEmpty(script))
        {
            return true;
        }
        _logger?.LogInformation("Run {script}", script);
        // Outside Windows the script runs under sudo, e.g. systemctl restart app becomes
        // "systemctl restart app" with any inner double quotes escaped.
        var config = RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
            ? new RunProcessConfig("cmd", "/c", script)
            // ExecuteStrategy joins the parameters into one command line, so the script is quoted.
            : new RunProcessConfig("/bin/sh", "-c", "\"" + script.Replace("\"", "\\\"") + "\"").WithSudo();
        config.CancelAfter = TimeSpan.FromMinutes(5);
        // On failure the log shows stderr, or stdout when stderr is empty.
        var (success, info, error) = await new ExecuteStrategy(_logger).RunProcess(config);
        if (!success)
        {
            _logger?.LogError("{script} failed: {error}", script, string.IsNullOrEmpty(error) ? info : error);
        }
        return success;
    }

    #endregion Certificates
}
