/*
 * Decides whether a server manifest is newer than the local install and which files must be
 * fetched. Check compares versions padded to four parts. When the local version is below the
 * manifest's minimum, it falls back to a full update with every listed file. Otherwise it asks
 * NeedUpdate about each file resolved under the local directory. UpdateResult carries the decision
 * to the engine.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace CyriBex.AutoUpdate
{
    public class UpdateResult
    {
        public bool HasUpdate { get; set; }
        public string LatestVersion { get; set; }
        public string CurrentVersion { get; set; }
        public List<ManifestFile> FilesToUpdate { get; set; } = new List<ManifestFile>();
        /// <summary>
        /// Set only when the local version is below the manifest's minimum; the engine then treats
        /// the update as needing the bootstrap process.
        /// </summary>
        public bool ForceFull { get; set; }
        public PackageInfo FullPackage { get; set; }
    }

    public static class UpdateChecker
    {
        public static UpdateResult Check(UpdateManifest server, string localVersion, string localDir)
        {
            var result = new UpdateResult
            {
                CurrentVersion = localVersion,
                LatestVersion = server.Version
            };

            var localV = SafeVersion(localVersion);
            var remoteV = SafeVersion(server.Version);

            // A missing or unparsable version on either side reports no update rather than
            // failing.
            if (remoteV == null || localV == null) return result;
            if (remoteV <= localV) return result; // 已最新

            result.HasUpdate = true;

            // 本地版本太旧 -> 整包更新
            var minV = SafeVersion(server.MinVersion);
            if (minV != null && localV < minV)
            {
                result.ForceFull = true;
                result.FullPackage = server.Package;
                result.FilesToUpdate.AddRange(server.Files);
                return result;
            }

            foreach (var f in server.Files)
            {
                var relative = string.IsNullOrEmpty(f.RelativePath) ? f.Name : f.RelativePath;
                var localPath = Path.Combine(localDir, relative);

                if (NeedUpdate(localPath, f))
                    result.FilesToUpdate.Add(f);
            }

            return result;
        }

        private static bool NeedUpdate(string localPath, ManifestFile f)
        {
            if (!File.Exists(localPath)) return true;

            var fi = new FileInfo(localPath);
            // Checks run in order: missing file, then a size mismatch when Size is positive, then
            // the hash, then the file version; the first decisive check wins.
            if (f.Size > 0 && fi.Length != f.Size) return true;

            if (!string.IsNullOrEmpty(f.Hash))
                return !HashUtil.EqualsHash(HashUtil.Sha256(localPath), f.Hash);

            if (!string.IsNullOrEmpty(f.Version) && f.Version != "0.0.0.0")
            {
                try
                {
                    return FileVersionInfo.GetVersionInfo(localPath).FileVersion != f.Version;
                }
                catch { return true; }
            }

            // Reached only when there is no hash and no usable version, so a manifest Size of 0
            // flags any non-empty local file.
            return fi.Length != f.Size;
        }

        private static Version SafeVersion(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;
            try
            {
                var p = s.Trim().Split('.');
                if (p.Length < 4)
                {
                    var list = new List<string>(p);
                    while (list.Count < 4) list.Add("0");
                    s = string.Join(".", list);
                }
                return new Version(s);
            }
            catch { return null; }
        }
    }
}
