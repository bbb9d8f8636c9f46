/*
 * Computes one digest over a sequence of files by streaming each file's bytes, optionally preceded
 * by its UTF-8 full path, through a CryptoStream whose output is discarded, so only the hash
 * algorithm sees the data.
 */
using System.Security.Cryptography;
using Serilog;

namespace Telbezo.Deploy.GitRepos
{
    public static class HashAlgorithmExtensions
    {
        public static async Task<byte[]> ComputeHashAsync(this HashAlgorithm alg, IEnumerable<FileInfo> files,
            bool includePaths = true)
        {
            using (var cs = new CryptoStream(Stream.Null , alg, CryptoStreamMode.Write))
            {
                foreach (var file in files)
                {
                    // The path bytes and the contents share one stream with no separator, and file
                    // order feeds the digest, so reordering the files changes the result.
                    if (includePaths)
                    {
                        var p = System.Text.Encoding.UTF8.GetBytes(file.FullName);
                        cs.Write(p,0,p.Length);
                    }
                    using (var fs = file.OpenRead())
                        await fs.CopyToAsync(cs);
                }

                cs.FlushFinalBlock();
            }

            return alg.Hash ?? [];
        }
    }
}
