/*
 * Deployment settings holder whose paths, URLs and NuGet sources default to empty values, so an
 * unset setting reads as empty rather than null.
 */
namespace Telbezo.Deploy;

public class DeployConfiguration
{
    public string PackagePath { get; set; } = string.Empty;

    public string LogsPath { get; set; } = string.Empty;

    public string TempPath { get; set; } = string.Empty;
    
    public string GitReposPath { get; set; } = string.Empty;

    public string DeployConfigUrl { get; set; } = string.Empty;

    public DeployNugetSource[] NugetSources { get; set; } = [];

    public string AdvertisedUrl { get; set; } = string.Empty;

    public bool SkipCertValidation { get; set; } = false;
}
