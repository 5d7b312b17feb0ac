using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// The platform settings in platform_config.xml under the streaming assets: the root element
/// carries the client id in its client_id attribute, and each setting is a child element named
/// after its key.
/// </summary>
public static class PlatformConfig
{
    static XmlElement Load()
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(Path.Combine(Application.streamingAssetsPath, "platform_config.xml"));
        return doc.DocumentElement;
    }

    /// <summary>
    /// The text of the key's element, or null when there is none.
    /// </summary>
    public static string GetConfig(string key)
    {
        XmlElement element = Load()[key];
        return element == null ? null : element.InnerText;
    }

    public static void GetAllConfig(out XmlNode node)
    {
        node = Load().Attributes["client_id"];
    }
}
