/*
 * Kinds of certificate subject alternative names; CertHelper.GetCertInfos looks up DNS, IP and URL
 * entries by these keys.
 */
namespace Telbezo.Deploy;

public enum AlternativeNameTypes
{
    Unspecified,
    DNSName,
    IPAddress,
    URL
}
