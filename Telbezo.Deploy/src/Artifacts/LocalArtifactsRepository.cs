/*
 * Stores artifacts as files in one directory, which is created on construction if it is absent.
 * Get and Set both resolve names through FileName, which keeps every path inside that directory.
 * Set writes the whole stream to the file and, at most once an hour, runs a sweep that deletes
 * files created more than 14 days ago.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Telbezo.Deploy.Artifacts;

public class LocalArtifactsRepository : IArtifactsRepository
{
    private readonly string _packagePath;
    private readonly ILogger<LocalArtifactsRepository> _logger;
    /// <summary>
    /// Starts at MinValue so the first Set in the process always triggers a cleanup sweep.
    /// </summary>
    private DateTime _lastCleanup = DateTime.MinValue;

    public LocalArtifactsRepository(string packagePath, ILogger<LocalArtifactsRepository> logger)
    {
        _packagePath = packagePath;
        _logger = logger;

        if (!Directory.Exists(_packagePath))
        {
            _logger.LogInformation("Create Directory {Path}", _packagePath);
            Directory.CreateDirectory(_packagePath);
        }
    }

    public Task<Stream?> Get(string name)
    {
        // Returns null when no such file exists; otherwise the caller owns the opened read stream
        // and must dispose it.
        var file = File.Exists(FileName(name)) ? File.OpenRead(FileName(name)) : null;
        return Task.FromResult<Stream?>(file);
    }

    public async Task Set(string name, byte[] data)
    {
        using var ms = new MemoryStream(data);
        await Set(name, ms);
    }

    public async Task Set(string name, Stream stream)
    {
        // FileMode.Create replaces an existing artifact of the same name rather than appending to
        // it.
        using (var file = File.Open(FileName(name), FileMode.Create))
        {
            await stream.CopyToAsync(file);
            await file.FlushAsync();
            await file.DisposeAsync();

            if (DateTime.Now.Subtract(_lastCleanup).TotalMinutes > 60)
            {
                _lastCleanup = DateTime.Now;
                await Task.Run(RemoveOldPackages);
            }
        }
    }

    private string FileName(string name)
    {
        var basePath = Path.GetFullPath(_packagePath);
        var fullPath = Path.GetFullPath(Path.Combine(basePath, name));
        var relative = Path.GetRelativePath(basePath, fullPath);

        // Rejects names that resolve to the directory itself or outside it: "../x.nupkg" stays
        // "../x.nupkg" relative to the base and throws, while "a/../b.nupkg" normalises to
        // "b.nupkg" and is accepted.
        if (relative == "." ||
            relative == ".." ||
            relative.StartsWith(".." + Path.DirectorySeparatorChar, StringComparison.Ordinal) ||
            relative.StartsWith(".." + Path.AltDirectorySeparatorChar, StringComparison.Ordinal) ||
            Path.IsPathRooted(relative))
        {
            throw new ArgumentException("Artifact name '" + name + "' is not a valid package name.", nameof(name));
        }

        return fullPath;
    }

    private void RemoveOldPackages()
    {
        var threshold = DateTime.Now.AddDays(-14);

        // Only top-level files are scanned, and age is judged by creation time, not last write
        // time.
        var files = Directory.GetFiles(_packagePath).Where(x => new FileInfo(x).CreationTime < threshold).ToArray();
        if (files.Any())
        {
            _logger.LogDebug("Removing {count} old packages", files.Length);

            foreach (var file in files)
            {
                // A failed delete is logged and skipped so the remaining files are still
                // processed.
                try
                {
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, nameof(RemoveOldPackages));
                }
            }
            _logger.LogDebug("RemoveOldPackages done");
        }
    }
}
