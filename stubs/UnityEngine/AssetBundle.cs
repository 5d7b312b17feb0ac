// Stand-in for the engine's asset bundles and their manifest, read from plain text.
// Bundle: the text of a file from the byte offset given to LoadFromFile up to the end of the file or the
// first NUL byte (so several bundles can share one file). One entry per line:
//   <asset name>                     a blank asset of the requested type (an empty prefab for GameObject)
//   <asset name> = <resource path>   the Resources placeholder at that path, read as the requested type
//   bundle <relative file> [: <dependency>, <dependency>...]
//                                    a manifest line: the entry "AssetBundleManifest", loaded as
//                                    AssetBundleManifest, knows each such bundle (valid hash) and its
//                                    direct dependencies
// Asset names match case-insensitively, as written or by file name without folder and extension.
// Blank lines and lines starting with '#' are skipped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        readonly List<string[]> m_entries = new List<string[]>();
        readonly Dictionary<string, string[]> m_bundles = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Object> m_loaded = new Dictionary<string, Object>();
        bool m_unloaded;

        AssetBundle(string text)
        {
            foreach (var raw in text.Split('\n'))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("bundle "))
                {
                    var parts = line.Substring(7).Split(':');
                    var deps = new List<string>();
                    if (parts.Length > 1)
                    {
                        foreach (var d in parts[1].Split(','))
                        {
                            if (d.Trim().Length > 0)
                                deps.Add(d.Trim());
                        }
                    }
                    m_bundles[parts[0].Trim()] = deps.ToArray();
                    continue;
                }
                var eq = line.IndexOf('=');
                m_entries.Add(eq < 0 ? new[] { line, null } : new[] { line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim() });
            }
        }

        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            if (!File.Exists(path))
                return null;
            var bytes = File.ReadAllBytes(path);
            if (offset > (ulong)bytes.Length)
                return null;
            var end = Array.IndexOf(bytes, (byte)0, (int)offset);
            if (end < 0)
                end = bytes.Length;
            return new AssetBundle(Encoding.UTF8.GetString(bytes, (int)offset, end - (int)offset)) { name = Path.GetFileName(path) };
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc, ulong offset)
        {
            return new AssetBundleCreateRequest(() => LoadFromFile(path, crc, offset));
        }

        public Object LoadAsset(string name, Type type)
        {
            if (m_unloaded)
                return null;
            foreach (var e in m_entries)
            {
                if (string.Equals(e[0], name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(e[0]), name, StringComparison.OrdinalIgnoreCase))
                    return Load(e, type);
            }
            return null;
        }

        Object Load(string[] entry, Type type)
        {
            var key = entry[0] + "|" + type.FullName;
            Object obj;
            if (m_loaded.TryGetValue(key, out obj))
                return obj;
            if (type == typeof(AssetBundleManifest))
                obj = new AssetBundleManifest(m_bundles) { name = entry[0] };
            else if (entry[1] == null)
                obj = Resources.Create(Path.GetFileNameWithoutExtension(entry[0]), string.Empty, type);
            else
            {
                var file = Resources.FindFile(entry[1]);
                obj = file == null ? null : Resources.Create(Path.GetFileNameWithoutExtension(file), File.ReadAllText(file), type);
            }
            if (obj != null)
                m_loaded[key] = obj;
            return obj;
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            return new AssetBundleRequest(() => LoadAsset(name, type));
        }

        public Object[] LoadAllAssets()
        {
            var all = new List<Object>();
            foreach (var e in m_entries)
            {
                var obj = m_unloaded ? null : Load(e, typeof(Object));
                if (obj != null)
                    all.Add(obj);
            }
            return all.ToArray();
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            return new AssetBundleRequest(() =>
            {
                var all = LoadAllAssets();
                return all.Length == 0 ? null : all[0];
            });
        }

        // true also destroys the objects loaded from this bundle.
        public void Unload(bool unloadAllLoadedObjects)
        {
            m_unloaded = true;
            if (unloadAllLoadedObjects)
            {
                foreach (var obj in m_loaded.Values)
                    EngineHost.DestroyNow(obj);
            }
            m_loaded.Clear();
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        readonly Func<AssetBundle> m_load;

        internal AssetBundleCreateRequest(Func<AssetBundle> load)
        {
            m_load = load;
        }

        public AssetBundle assetBundle { get; private set; }

        internal override void Advance()
        {
            assetBundle = m_load();
            Finish();
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        readonly Func<Object> m_load;

        internal AssetBundleRequest(Func<Object> load)
        {
            m_load = load;
        }

        public Object asset { get; private set; }

        internal override void Advance()
        {
            asset = m_load();
            Finish();
        }
    }

    public sealed class AssetBundleManifest : Object
    {
        readonly Dictionary<string, string[]> m_bundles;

        internal AssetBundleManifest(Dictionary<string, string[]> bundles)
        {
            m_bundles = bundles;
        }

        public string[] GetDirectDependencies(string assetBundleName)
        {
            string[] deps;
            return m_bundles.TryGetValue(assetBundleName, out deps) ? (string[])deps.Clone() : new string[0];
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            return new Hash128(m_bundles.ContainsKey(assetBundleName));
        }
    }

    public struct Hash128
    {
        readonly bool m_valid;

        internal Hash128(bool valid)
        {
            m_valid = valid;
        }

        public bool isValid
        {
            get { return m_valid; }
        }
    }
}
