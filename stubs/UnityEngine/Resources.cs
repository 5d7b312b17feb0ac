// Stand-in for the engine's Resources: assets are placeholder text files under EngineHost.ResourcesPath.
// A load path matches a file case-insensitively, folder by folder, the last part without the file's extension.
// Prefab placeholder (an asset asked for as GameObject), one line per object:
//   <path> : <Type>[, <Type>...]
// "." is the root (named after the file), "a/b" is child b of child a (parents made as needed), and a
// "<path>" line without ':' makes the object only. Component types by full or short name from any loaded
// assembly or one they reference ("Camera", "AudioSource", "CMainCamera", "Game3DAbout.CMainCamera"). Blank
// lines and lines starting with '#' are skipped. An Animation of the prefab at load path p holds, each under
// its name, the clips kept as "assets/resources/<p>/<clip>.anim", where the game loads its clips from.
// Any other asset is a blank object of the requested type named after the file; its lines may set
//   length = <seconds>   (AudioClip, AnimationClip; default 1)
//   wrapMode = <WrapMode> (AnimationClip, e.g. Loop)
//   width = <n>, height = <n> (Texture)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        static Resources()
        {
            EngineHost.Resetting += s_cache.Clear;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        internal static Object Load(string path, Type type)
        {
            var file = FindFile(path);
            if (file == null)
                return null;
            var key = file + "|" + type.FullName;
            Object obj;
            if (s_cache.TryGetValue(key, out obj) && obj != null)
                return obj;
            obj = Create(Path.GetFileNameWithoutExtension(file), File.ReadAllText(file), type, path);
            s_cache[key] = obj;
            return obj;
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            return new ResourceRequest(path, type);
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static void UnloadUnusedAssets()
        {
        }

        internal static string FindFile(string path, bool folder = false)
        {
            var dir = EngineHost.ResourcesPath;
            if (string.IsNullOrEmpty(dir) || string.IsNullOrEmpty(path))
                return null;
            var parts = path.Split('/', '\\');
            for (var i = 0; i < parts.Length; ++i)
            {
                if (!Directory.Exists(dir))
                    return null;
                var last = i == parts.Length - 1 && !folder;
                var entries = last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir);
                Array.Sort(entries, StringComparer.Ordinal);
                dir = null;
                foreach (var e in entries)
                {
                    var n = last ? Path.GetFileNameWithoutExtension(e) : Path.GetFileName(e);
                    if (string.Equals(n, parts[i], StringComparison.OrdinalIgnoreCase))
                    {
                        dir = e;
                        break;
                    }
                }
                if (dir == null)
                    return null;
            }
            return dir;
        }

        // A prefab for GameObject (or plain Object), else a blank object of the type with the text's settings.
        internal static Object Create(string name, string text, Type type, string path = null)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
                return CreatePrefab(name, text, path);
            if (type == typeof(Texture))
                type = typeof(Texture2D);
            var obj = (Object)Activator.CreateInstance(type, true);
            obj.name = name;
            obj.isAsset = true;
            foreach (var raw in text.Split('\n'))
            {
                var line = raw.Trim();
                var eq = line.IndexOf('=');
                if (eq < 0 || line.StartsWith("#"))
                    continue;
                var key = line.Substring(0, eq).Trim();
                var value = line.Substring(eq + 1).Trim();
                if (key == "length" && obj is AudioClip)
                    ((AudioClip)obj).length = float.Parse(value, CultureInfo.InvariantCulture);
                else if (key == "length" && obj is AnimationClip)
                    ((AnimationClip)obj).length = float.Parse(value, CultureInfo.InvariantCulture);
                else if (key == "wrapMode" && obj is AnimationClip)
                    ((AnimationClip)obj).wrapMode = (WrapMode)Enum.Parse(typeof(WrapMode), value, true);
                else if (key == "width" && obj is Texture)
                    ((Texture)obj).width = int.Parse(value, CultureInfo.InvariantCulture);
                else if (key == "height" && obj is Texture)
                    ((Texture)obj).height = int.Parse(value, CultureInfo.InvariantCulture);
            }
            return obj;
        }

        static GameObject CreatePrefab(string name, string text, string path)
        {
            var root = GameObject.CreateAsset(name);
            var objects = new Dictionary<string, GameObject> { { ".", root } };
            foreach (var raw in text.Split('\n'))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                var colon = line.IndexOf(':');
                var go = Child(objects, (colon < 0 ? line : line.Substring(0, colon)).Trim());
                if (colon < 0)
                    continue;
                foreach (var typeName in line.Substring(colon + 1).Split(','))
                {
                    var t = FindType(typeName.Trim());
                    if (t == null)
                    {
                        Debug.LogWarning("Prefab " + name + ": unknown component type " + typeName.Trim());
                        continue;
                    }
                    var c = go.AddComponent(t);
                    if (c is SkinnedMeshRenderer)
                        ((SkinnedMeshRenderer)c).sharedMesh = new Mesh { name = go.name };
                    if (c is Animation && path != null)
                        AddClips((Animation)c, "assets/resources/" + path);
                }
            }
            return root;
        }

        static void AddClips(Animation anim, string folder)
        {
            var dir = FindFile(folder, true);
            if (dir == null)
                return;
            var files = Directory.GetFiles(dir, "*.anim");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var file in files)
            {
                var clip = (AnimationClip)Load(folder + "/" + Path.GetFileNameWithoutExtension(file), typeof(AnimationClip));
                anim.AddClip(clip, clip.name);
            }
        }

        static GameObject Child(Dictionary<string, GameObject> objects, string path)
        {
            GameObject go;
            if (objects.TryGetValue(path, out go))
                return go;
            var slash = path.LastIndexOf('/');
            var parent = slash < 0 ? objects["."] : Child(objects, path.Substring(0, slash));
            go = GameObject.CreateAsset(path.Substring(slash + 1));
            go.transform.SetParent(parent.transform, false);
            objects.Add(path, go);
            return go;
        }

        static Type FindType(string name)
        {
            Type found;
            if (s_types.TryGetValue(name, out found))
                return found;
            found = FindLoadedType(name);
            if (found == null)
            {
                // the type may be in an assembly that nothing has touched yet: load what the loaded ones reference
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (var reference in asm.GetReferencedAssemblies())
                        Assembly.Load(reference);
                }
                found = FindLoadedType(name);
            }
            s_types[name] = found;
            return found;
        }

        static Type FindLoadedType(string name)
        {
            Type found = null;
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var asm in assemblies)
            {
                var t = asm.GetType(name);
                if (t != null && typeof(Component).IsAssignableFrom(t))
                    found = t;
            }
            foreach (var asm in assemblies)
            {
                if (found != null)
                    break;
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (var t in types)
                {
                    if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t))
                    {
                        found = t;
                        break;
                    }
                }
            }
            return found;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        readonly string m_path;
        readonly Type m_type;

        internal ResourceRequest(string path, Type type)
        {
            m_path = path;
            m_type = type;
        }

        public Object asset { get; private set; }

        internal override void Advance()
        {
            asset = Resources.Load(m_path, m_type);
            Finish();
        }
    }
}
