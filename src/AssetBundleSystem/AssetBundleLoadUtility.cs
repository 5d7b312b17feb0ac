using System;

namespace AssetBundleSystem
{
    /// <summary>
    /// Names of one asset bundle. Asset name: "assets/resources/ui/icon a.png" (a scene:
    /// "assets/art/scene/map/x.unity"); file in pck: the part after "assets/resources/" (or
    /// "assets/art/"), spaces as '_', plus ".unity3d": "ui/icon_a.png.unity3d", whose first folder
    /// is its pack "ui" (a scene's is "scene", the pack CGame opens); relative file (the name in the
    /// manifest): the asset name the same way, "assets/resources/ui/icon_a.png.unity3d".
    /// </summary>
    public static class AssetBundleLoadUtility
    {
        const string ResourcesPrefix = "assets/resources/";
        const string ScenePrefix = "assets/art/";
        const string Ext = ".unity3d";

        public static string manifestInPck = "other/assetbundles" + Ext;

        public static string NormalizePath(string path)
        {
            return path.Replace('\\', '/').ToLowerInvariant();
        }

        public static bool CustomEndsWith(string str, string end)
        {
            return str.EndsWith(end, StringComparison.Ordinal);
        }

        public static string GetPckName(string fileInPck)
        {
            return fileInPck.Substring(0, fileInPck.IndexOf('/'));
        }

        public static string FileInPckToRelativeFile(string fileInPck, bool isScene)
        {
            return (isScene ? ScenePrefix : ResourcesPrefix) + fileInPck;
        }

        public static string RelativeFileToFileInPck(string relativeFile)
        {
            return StripPrefix(relativeFile);
        }

        public static string AssetNameToFileInPck(string assetName)
        {
            string file = StripPrefix(assetName);
            return file == string.Empty ? file : file.Replace(' ', '_') + Ext;
        }

        static string StripPrefix(string path)
        {
            if (path.StartsWith(ResourcesPrefix, StringComparison.Ordinal))
            {
                return path.Substring(ResourcesPrefix.Length);
            }
            if (path.StartsWith(ScenePrefix, StringComparison.Ordinal))
            {
                return path.Substring(ScenePrefix.Length);
            }
            return string.Empty;
        }
    }
}
