using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Xml;
using BraleNix.Config;

/// <summary>
/// A device template shipped with the family: an XML file embedded in the BraleNix.Config assembly (joined from EvteTix 015)
/// as "Templates.&lt;model&gt;.&lt;name&gt;.xml".
/// </summary>
internal sealed class ConfigSource
{
    private const string Folder = ".Templates.";

    private readonly string _resourceName;
    private readonly string _model;
    private readonly string _name;

    private ConfigSource(string resourceName, string model, string name)
    {
        _resourceName = resourceName;
        _model = model;
        _name = name;
    }

    internal static IEnumerable<ConfigSource> GetAllDeviceFileList()
    {
        foreach (var resource in typeof(LoaderStream).Assembly.GetManifestResourceNames())
        {
            var index = resource.IndexOf(Folder, StringComparison.Ordinal);
            if (index < 0 || !resource.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                continue;
            var parts = resource.Substring(index + Folder.Length).Split('.');
            if (parts.Length < 3)
                continue;
            yield return new ConfigSource(resource, parts[0], string.Join(".", parts, 1, parts.Length - 2));
        }
    }

    internal static ConfigSource[] GetAllDeviceFiles()
    {
        return GetAllDeviceFileList().ToArray();
    }

    internal string GetModel()
    {
        return _model;
    }

    /// <summary>
    /// Name of the template for LoaderStream.
    /// </summary>
    internal string GetFileInfo()
    {
        return _resourceName;
    }

    /// <summary>
    /// The template's language (its root's "language" element); null when it has none.
    /// </summary>
    internal int? GetLanguage()
    {
        using (var stream = new LoaderStream(_resourceName))
        {
            var document = new XmlDocument();
            document.Load(stream);
            var node = document.DocumentElement.SelectSingleNode("language");
            if (node != null && node.InnerText.Length > 0)
                return Convert.ToInt32(node.InnerText, CultureInfo.InvariantCulture);
            return null;
        }
    }

    internal Stream LoadDeviceData(string version)
    {
        return new LoaderStream(_resourceName);
    }

    public override string ToString()
    {
        return _model + " " + _name;
    }
}
