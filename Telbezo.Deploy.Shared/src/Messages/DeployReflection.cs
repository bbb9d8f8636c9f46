/*
 * Builds the runtime protobuf descriptor for the deploy message schema once and exposes it through
 * a read-only static property. The static constructor decodes an embedded serialized file
 * descriptor and links it to the well-known Timestamp descriptor it imports. It then binds each
 * enum and message declared in those bytes to a CLR type, a parser and the names of its generated
 * properties. The backing field is written only inside the static constructor, so after
 * initialization callers can only read the finished descriptor. Any mismatch between the bytes and
 * the type list surfaces as a failure the first time the class is touched.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Telbezo.Deploy.Messages {

  /// <summary>Holder for reflection information generated from Deploy.proto</summary>
  public static class DeployReflection {

    #region Descriptor
    /// <summary>File descriptor for Deploy.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this property is the first access that triggers the static constructor, so it
      // cannot return before the field is assigned. If construction threw, the runtime rethrows a
      // TypeInitializationException on this and every later access instead of returning null, and
      // the descriptor can never be rebuilt within that process.
      get { return descriptor; }
    }
    /// <summary>
    /// Root of the schema: message and enum descriptors are looked up from it by the position they
    /// hold in the serialized data, which is why that position must match the order of the CLR type
    /// list passed to FromGeneratedCode. The runtime's type-initialization lock keeps concurrent
    /// first readers from seeing it unassigned.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Because the class has an explicit static constructor, the runtime runs it exactly once,
    /// before the first access to any static member. The steps depend on each other in order: the
    /// bytes must be decoded first, and building the descriptor then reads
    /// TimestampReflection.Descriptor. That read forces the Timestamp file's own initialization
    /// before this one finishes, so the imported descriptor is complete when it is linked here.
    /// </summary>
    static DeployReflection() {
      // The Base64 text is split into short literal chunks that string.Concat joins back into one
      // string before decoding. The decoded bytes are a serialized descriptor for the whole schema
      // file. A character that breaks the Base64 format makes FromBase64String throw
      // FormatException, which reaches callers wrapped in a TypeInitializationException. The bytes
      // and the CLR type list below must describe the same declarations in the same order. Adding,
      // removing or reordering a message or enum in one without the other mismatches the
      // positional binding.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgxEZXBsb3kucHJvdG8SBmRlcGxveRofZ29vZ2xlL3Byb3RvYnVmL3RpbWVz",
            "dGFtcC5wcm90byLMAQoLUHJvZHVjdEluZm8SDAoEbmFtZRgBIAEoCRIPCgd2",
            "ZXJzaW9uGAIgASgJEiMKBXN0YXRlGAMgASgOMhQuZGVwbG95LlNlcnZpY2VT",
            "dGF0ZRIRCgllbmRwb2ludHMYBCADKAkSDAoEcGF0aBgFIAEoCRIrCgRpbmZv",
            "GAcgAygLMh0uZGVwbG95LlByb2R1Y3RJbmZvLkluZm9FbnRyeRorCglJbmZv",
            "RW50cnkSCwoDa2V5GAEgASgJEg0KBXZhbHVlGAIgASgJOgI4ASLPAQoIQ2Vy",
            "dEluZm8SDAoEbmFtZRgBIAEoCRINCgV0aHVtYhgCIAEoCRIPCgdpcF9zYW5z",
            "GAMgASgJEhAKCGRuc19zYW5zGAQgASgJEhIKCm90aGVyX3NhbnMYBSABKAkS",
            "EAoIdXJpX3NhbnMYBiABKAkSLgoKbm90X2JlZm9yZRgHIAEoCzIaLmdvb2ds",
            "ZS5wcm90b2J1Zi5UaW1lc3RhbXASLQoJbm90X2FmdGVyGAggASgLMhouZ29v",
            "Z2xlLnByb3RvYnVmLlRpbWVzdGFtcCL1AQoWU2V0UHJvZHVjdHNJbmZvQ29t",
            "bWFuZBITCgtjbGllbnRfbmFtZRgBIAEoCRIkCgdFbnRyaWVzGAIgAygLMhMu",
            "ZGVwbG95LlByb2R1Y3RJbmZvEg8KB3RyYWVmaWsYAyABKAkSRwoNaG9zdHNf",
            "ZW50cmllcxgEIAMoCzIwLmRlcGxveS5TZXRQcm9kdWN0c0luZm9Db21tYW5k",
            "Lkhvc3RzRW50cmllc0VudHJ5EhEKCWVudnNfaGFzaBgFIAEoDBozChFIb3N0",
            "c0VudHJpZXNFbnRyeRILCgNrZXkYASABKAkSDQoFdmFsdWUYAiABKAk6AjgB",
            "IlQKGlNldENlcnRpZmljYXRlc0luZm9Db21tYW5kEhMKC2NsaWVudF9uYW1l",
            "GAEgASgJEiEKB0VudHJpZXMYAiADKAsyEC5kZXBsb3kuQ2VydEluZm8iSwoU",
            "UmVtb3ZlUHJvZHVjdENvbW1hbmQSEwoLY2xpZW50X25hbWUYASABKAkSDAoE",
            "cGF0aBgCIAEoCRIQCghwaXBlbGluZRgDIAEoCSIpChJTdGFydFdvcmtlckNv",
            "bW1hbmQSEwoLY2xpZW50X25hbWUYASABKAkiKAoRU3RvcFdvcmtlckNvbW1h",
            "bmQSEwoLY2xpZW50X25hbWUYASABKAkiOgoVUmVzdGFydFNlcnZpY2VDb21t",
            "YW5kEhMKC2NsaWVudF9uYW1lGAEgASgJEgwKBHBhdGgYAiABKAkiNwoSU3Rv",
            "cFNlcnZpY2VDb21tYW5kEhMKC2NsaWVudF9uYW1lGAEgASgJEgwKBHBhdGgY",
            "AiABKAkiPgoYUmVtb3ZlQ2VydGlmaWNhdGVDb21tYW5kEhMKC2NsaWVudF9u",
            "YW1lGAEgASgJEg0KBXRodW1iGAIgASgJImsKFURlcGxveUFydGlmYWN0Q29t",
            "bWFuZBITCgtjbGllbnRfbmFtZRgBIAEoCRIVCg1hcnRpZmFjdF9uYW1lGAIg",
            "ASgJEhAKCHBpcGVsaW5lGAQgASgJEhQKDGRvd25sb2FkX3VybBgFIAEoCSLB",
            "AQoYRGVwbG95Q2VydGlmaWNhdGVDb21tYW5kEhMKC2NsaWVudF9uYW1lGAEg",
            "ASgJEhAKCHBpcGVsaW5lGAIgASgJEhoKEnNjcmlwdF9iZWZvcmVfY2VydBgD",
            "IAEoCRITCgtjb3B5X2tleV90bxgEIAEoCRIUCgxjb3B5X2NlcnRfdG8YBSAB",
            "KAkSGQoRc2NyaXB0X2FmdGVyX2NlcnQYBiABKAkSEAoIa2V5X3R5cGUYByAB",
            "KAkSCgoCY24YCCABKAkiVwoZRGVwbG95Q2VydGlmaWNhdGUyQ29tbWFuZBIT",
            "CgtjbGllbnRfbmFtZRgBIAEoCRIKCgJjbhgCIAEoCRIMCgRjZXJ0GAMgASgM",
            "EgsKA2tleRgEIAEoDCJqChhUcmFuc2Zvcm1TZXR0aW5nc1JlcXVlc3QSEwoL",
            "Y2xpZW50X25hbWUYASABKAkSFQoNYXJ0aWZhY3RfbmFtZRgCIAEoCRIRCglm",
            "aWxlX25hbWUYAyABKAkSDwoHY29udGVudBgEIAEoCSJrChlUcmFuc2Zvcm1T",
            "ZXR0aW5nc1Jlc3BvbnNlEhMKC2NsaWVudF9uYW1lGAEgASgJEhUKDWFydGlm",
            "YWN0X25hbWUYAiABKAkSEQoJZmlsZV9uYW1lGAMgASgJEg8KB2NvbnRlbnQY",
            "BCABKAkiVAoTR2V0VmFyaWFibGVzUmVxdWVzdBITCgtjbGllbnRfbmFtZRgB",
            "IAEoCRIVCg1hcnRpZmFjdF9uYW1lGAIgASgJEhEKCXZhcmlhYmxlcxgDIAMo",
            "CSK0AQoUR2V0VmFyaWFibGVzUmVzcG9uc2USEwoLY2xpZW50X25hbWUYASAB",
            "KAkSFQoNYXJ0aWZhY3RfbmFtZRgCIAEoCRI+Cgl2YXJpYWJsZXMYAyADKAsy",
            "Ky5kZXBsb3kuR2V0VmFyaWFibGVzUmVzcG9uc2UuVmFyaWFibGVzRW50cnka",
            "MAoOVmFyaWFibGVzRW50cnkSCwoDa2V5GAEgASgJEg0KBXZhbHVlGAIgASgJ",
            "OgI4ASJTChZTaWduQ2VydGlmaWNhdGVSZXF1ZXN0EhMKC2NsaWVudF9uYW1l",
            "GAEgASgJEgoKAmlkGAIgASgJEgwKBGRhdGEYAyABKAwSCgoCY24YBCABKAki",
            "VwoXU2lnbkNlcnRpZmljYXRlUmVzcG9uc2USEwoLY2xpZW50X25hbWUYASAB",
            "KAkSCgoCaWQYAiABKAkSDAoEZGF0YRgDIAEoDBINCgVjaGFpbhgEIAEoCSJC",
            "ChtTZXRDbGllbnRDZXJ0aWZpY2F0ZVJlcXVlc3QSEwoLY2xpZW50X25hbWUY",
            "ASABKAkSDgoGc2VyaWFsGAIgASgJIkMKHFNldENsaWVudENlcnRpZmljYXRl",
            "UmVzcG9uc2USEwoLY2xpZW50X25hbWUYASABKAkSDgoGc2VyaWFsGAIgASgJ",
            "Ij4KF1NldFRyYWVmaWtDb25maWdDb21tYW5kEhMKC2NsaWVudF9uYW1lGAEg",
            "ASgJEg4KBnJvdXRlcxgCIAEoCSJKChRBZGRIb3N0c0VudHJ5Q29tbWFuZBIT",
            "CgtjbGllbnRfbmFtZRgBIAEoCRIRCglob3N0X25hbWUYAiABKAkSCgoCaXAY",
            "AyABKAkiQQoXUmVtb3ZlSG9zdHNFbnRyeUNvbW1hbmQSEwoLY2xpZW50X25h",
            "bWUYASABKAkSEQoJaG9zdF9uYW1lGAIgASgJIlwKClNlcnZlclBpbmcSEwoL",
            "Y2xpZW50X25hbWUYASABKAkSFwoPd2l0aF9ydW5fZGVwbG95GAIgASgIEiAK",
            "GHJ1bl9kZXBsb3lfZGVsYXlfc2Vjb25kcxgDIAEoBSIhCgpTZXJ2ZXJQb25n",
            "EhMKC2NsaWVudF9uYW1lGAEgASgJImAKFlByZXBhcmVBcnRpZmFjdFJlcXVl",
            "c3QSEwoLY2xpZW50X25hbWUYASABKAkSFAoMcHJvZHVjdF9uYW1lGAIgASgJ",
            "Eg8KB3ZlcnNpb24YAyABKAkSCgoCaWQYBCABKAkieQoXUHJlcGFyZUFydGlm",
            "YWN0UmVzcG9uc2USEwoLY2xpZW50X25hbWUYASABKAkSFQoNYXJ0aWZhY3Rf",
            "bmFtZRgCIAEoCRIQCghwaXBlbGluZRgDIAEoCRIUCgxkb3dubG9hZF91cmwY",
            "BCABKAkSCgoCaWQYBSABKAkiiAEKD0xvZ01lc3NhZ2VFbnRyeRITCgtjbGll",
            "bnRfbmFtZRgBIAEoCRIoCgRkYXRlGAIgASgLMhouZ29vZ2xlLnByb3RvYnVm",
            "LlRpbWVzdGFtcBIPCgdtZXNzYWdlGAMgASgJEiUKCHNldmVyaXR5GAQgASgO",
            "MhMuZGVwbG95LkxvZ1NldmVyaXR5IjYKCkxvZ01lc3NhZ2USKAoHRW50cmll",
            "cxgCIAMoCzIXLmRlcGxveS5Mb2dNZXNzYWdlRW50cnkipgEKFkFkZEZlYXR1",
            "cmVDb3VudE1lc3NhZ2USEwoLY2xpZW50X25hbWUYASABKAkSFQoNYXJ0aWZh",
            "Y3RfbmFtZRgCIAEoCRIUCgxmZWF0dXJlX25hbWUYAyABKAkSDwoHY29udGVu",
            "dBgEIAEoCRIPCgd2ZXJzaW9uGAUgASgJEigKBGRhdGUYBiABKAsyGi5nb29n",
            "bGUucHJvdG9idWYuVGltZXN0YW1wInwKFkdldFZlbG9wYWNrRmlsZVJlcXVl",
            "c3QSEwoLY2xpZW50X25hbWUYASABKAkSEQoJZmlsZV9uYW1lGAIgASgJEiMK",
            "B3Byb2R1Y3QYAyABKA4yEi5kZXBsb3kuVnBrUHJvZHVjdBIVCg1hbHdheXNf",
            "YXNfdXJsGAQgASgIIpYBChdHZXRWZWxvcGFja0ZpbGVSZXNwb25zZRITCgtj",
            "bGllbnRfbmFtZRgBIAEoCRIRCglmaWxlX25hbWUYAiABKAkSDgoEZGF0YRgD",
            "IAEoDEgAEhYKDGRvd25sb2FkX3VybBgFIAEoCUgAEiMKB3Byb2R1Y3QYBCAB",
            "KA4yEi5kZXBsb3kuVnBrUHJvZHVjdEIGCgRmaWxlIosBCg5TZXRFbnZzQ29t",
            "bWFuZBITCgtjbGllbnRfbmFtZRgBIAEoCRI0CgdlbnRyaWVzGAIgAygLMiMu",
            "ZGVwbG95LlNldEVudnNDb21tYW5kLkVudHJpZXNFbnRyeRouCgxFbnRyaWVz",
            "RW50cnkSCwoDa2V5GAEgASgJEg0KBXZhbHVlGAIgASgJOgI4ASpSCgxTZXJ2",
            "aWNlU3RhdGUSHAoYU0VSVklDRVNUQVRFX1VOU1BFQ0lGSUVEEAASCwoHUnVu",
            "bmluZxABEgsKB1N0b3BwZWQQAhIKCgZGYWlsZWQQAypZCgtMb2dTZXZlcml0",
            "eRILCgdWZXJib3NlEAASCQoFRGVidWcQARIPCgtJbmZvcm1hdGlvbhACEgsK",
            "B1dhcm5pbmcQAxIJCgVFcnJvchAEEgkKBUZhdGFsEAUqfQoKVnBrUHJvZHVj",
            "dBIbChdWUEtfUFJPRFVDVF9VTlNQRUNJRklFRBAAEhQKEFZQS19QUk9EVUNU",
            "X0NBUkUQARIWChJWUEtfUFJPRFVDVF9JRF9NTkcQAhIRCg1WUEtfUFJPRFVD",
            "VF9WEAMSEQoNVlBLX1BST0RVQ1RfUhAEQhuqAhhUcmFuc2Rvay5EZXBsb3ku",
            "TWVzc2FnZXNiBnByb3RvMw=="));
      // FromGeneratedCode parses the bytes, resolves imported types against the dependency array
      // (only the Timestamp descriptor here), and pairs declarations with CLR types by position.
      // The first array maps the three top-level enums ServiceState, LogSeverity and VpkProduct in
      // declaration order. The nested GeneratedClrTypeInfo array maps the top-level messages, each
      // with its parser and its property names in field order. The later slots hold oneof names,
      // nested enums, extensions and nested messages. GetVelopackFileResponse names one oneof,
      // File, whose members are mutually exclusive on the wire. ProductInfo,
      // SetProductsInfoCommand, GetVariablesResponse and SetEnvsCommand each list a single null
      // nested type: a nested message with no class of its own, the shape protobuf uses for a map
      // field's entry type.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Telbezo.Deploy.Messages.ServiceState), typeof(global::Telbezo.Deploy.Messages.LogSeverity), typeof(global::Telbezo.Deploy.Messages.VpkProduct), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.ProductInfo), global::Telbezo.Deploy.Messages.ProductInfo.Parser, new[]{ "Name", "Version", "State", "Endpoints", "Path", "Info" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.CertInfo), global::Telbezo.Deploy.Messages.CertInfo.Parser, new[]{ "Name", "Thumb", "IpSans", "DnsSans", "OtherSans", "UriSans", "NotBefore", "NotAfter" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.SetProductsInfoCommand), global::Telbezo.Deploy.Messages.SetProductsInfoCommand.Parser, new[]{ "ClientName", "Entries", "Traefik", "HostsEntries", "EnvsHash" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.SetCertificatesInfoCommand), global::Telbezo.Deploy.Messages.SetCertificatesInfoCommand.Parser, new[]{ "ClientName", "Entries" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.RemoveProductCommand), global::Telbezo.Deploy.Messages.RemoveProductCommand.Parser, new[]{ "ClientName", "Path", "Pipeline" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.StartWorkerCommand), global::Telbezo.Deploy.Messages.StartWorkerCommand.Parser, new[]{ "ClientName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.StopWorkerCommand), global::Telbezo.Deploy.Messages.StopWorkerCommand.Parser, new[]{ "ClientName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.RestartServiceCommand), global::Telbezo.Deploy.Messages.RestartServiceCommand.Parser, new[]{ "ClientName", "Path" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.StopServiceCommand), global::Telbezo.Deploy.Messages.StopServiceCommand.Parser, new[]{ "ClientName", "Path" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.RemoveCertificateCommand), global::Telbezo.Deploy.Messages.RemoveCertificateCommand.Parser, new[]{ "ClientName", "Thumb" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.DeployArtifactCommand), global::Telbezo.Deploy.Messages.DeployArtifactCommand.Parser, new[]{ "ClientName", "ArtifactName", "Pipeline", "DownloadUrl" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.DeployCertificateCommand), global::Telbezo.Deploy.Messages.DeployCertificateCommand.Parser, new[]{ "ClientName", "Pipeline", "ScriptBeforeCert", "CopyKeyTo", "CopyCertTo", "ScriptAfterCert", "KeyType", "Cn" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.DeployCertificate2Command), global::Telbezo.Deploy.Messages.DeployCertificate2Command.Parser, new[]{ "ClientName", "Cn", "Cert", "Key" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.TransformSettingsRequest), global::Telbezo.Deploy.Messages.TransformSettingsRequest.Parser, new[]{ "ClientName", "ArtifactName", "FileName", "Content" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.TransformSettingsResponse), global::Telbezo.Deploy.Messages.TransformSettingsResponse.Parser, new[]{ "ClientName", "ArtifactName", "FileName", "Content" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.GetVariablesRequest), global::Telbezo.Deploy.Messages.GetVariablesRequest.Parser, new[]{ "ClientName", "ArtifactName", "Variables" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.GetVariablesResponse), global::Telbezo.Deploy.Messages.GetVariablesResponse.Parser, new[]{ "ClientName", "ArtifactName", "Variables" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.SignCertificateRequest), global::Telbezo.Deploy.Messages.SignCertificateRequest.Parser, new[]{ "ClientName", "Id", "Data", "Cn" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.SignCertificateResponse), global::Telbezo.Deploy.Messages.SignCertificateResponse.Parser, new[]{ "ClientName", "Id", "Data", "Chain" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.SetClientCertificateRequest), global::Telbezo.Deploy.Messages.SetClientCertificateRequest.Parser, new[]{ "ClientName", "Serial" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.SetClientCertificateResponse), global::Telbezo.Deploy.Messages.SetClientCertificateResponse.Parser, new[]{ "ClientName", "Serial" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.SetTraefikConfigCommand), global::Telbezo.Deploy.Messages.SetTraefikConfigCommand.Parser, new[]{ "ClientName", "Routes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.AddHostsEntryCommand), global::Telbezo.Deploy.Messages.AddHostsEntryCommand.Parser, new[]{ "ClientName", "HostName", "Ip" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.RemoveHostsEntryCommand), global::Telbezo.Deploy.Messages.RemoveHostsEntryCommand.Parser, new[]{ "ClientName", "HostName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.ServerPing), global::Telbezo.Deploy.Messages.ServerPing.Parser, new[]{ "ClientName", "WithRunDeploy", "RunDeployDelaySeconds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.ServerPong), global::Telbezo.Deploy.Messages.ServerPong.Parser, new[]{ "ClientName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.PrepareArtifactRequest), global::Telbezo.Deploy.Messages.PrepareArtifactRequest.Parser, new[]{ "ClientName", "ProductName", "Version", "Id" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.PrepareArtifactResponse), global::Telbezo.Deploy.Messages.PrepareArtifactResponse.Parser, new[]{ "ClientName", "ArtifactName", "Pipeline", "DownloadUrl", "Id" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.LogMessageEntry), global::Telbezo.Deploy.Messages.LogMessageEntry.Parser, new[]{ "ClientName", "Date", "Message", "Severity" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.LogMessage), global::Telbezo.Deploy.Messages.LogMessage.Parser, new[]{ "Entries" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.AddFeatureCountMessage), global::Telbezo.Deploy.Messages.AddFeatureCountMessage.Parser, new[]{ "ClientName", "ArtifactName", "FeatureName", "Content", "Version", "Date" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.GetVelopackFileRequest), global::Telbezo.Deploy.Messages.GetVelopackFileRequest.Parser, new[]{ "ClientName", "FileName", "Product", "AlwaysAsUrl" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.GetVelopackFileResponse), global::Telbezo.Deploy.Messages.GetVelopackFileResponse.Parser, new[]{ "ClientName", "FileName", "Data", "DownloadUrl", "Product" }, new[]{ "File" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Telbezo.Deploy.Messages.SetEnvsCommand), global::Telbezo.Deploy.Messages.SetEnvsCommand.Parser, new[]{ "ClientName", "Entries" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, })
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
