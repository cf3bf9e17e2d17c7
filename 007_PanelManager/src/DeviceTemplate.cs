using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BraleNix.Config;

/// <summary>
/// A device template of the family: an XML file embedded in the BraleNix.Config assembly as
/// "Templates.&lt;model&gt;.&lt;name&gt;.xml" (the same layout as EvteTix's ConfigSource).
/// </summary>
internal class DeviceTemplate
{
    private const string Folder = ".Templates.";

    private readonly string name;
    private readonly string content;

    /// <summary> name: the display name; content: the resource (or file) the template loads from; model: its panel model. </summary>
    internal DeviceTemplate(string name, string content, string model)
    {
        this.name = name;
        this.content = content;
        Model = model;
    }

    /// <summary> Every template the family ships. </summary>
    internal static IEnumerable<DeviceTemplate> All
    {
        get
        {
            foreach (string resource in typeof(LoaderStream).Assembly.GetManifestResourceNames())
            {
                int index = resource.IndexOf(Folder, StringComparison.Ordinal);
                if (index < 0 || !resource.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                    continue;
                string[] parts = resource.Substring(index + Folder.Length).Split('.');
                if (parts.Length < 3)
                    continue;
                yield return new DeviceTemplate(string.Join(".", parts, 1, parts.Length - 2), resource, parts[0]);
            }
        }
    }

    internal static DeviceTemplate[] GetAllTemplates() { return All.ToArray(); }

    /// <summary> The panel model the template is for (a PanelModel name). </summary>
    internal string Model { get; private set; }

    /// <summary> The resource name for LoaderStream. </summary>
    internal string Content { get { return content; } }

    internal string GetName() { return name; }

    internal string GetContent() { return content; }

    /// <summary> Opens the template for the given firmware version. </summary>
    internal Stream OpenTemplate(string firmwareVersion)
    {
        return new LoaderStream(content);
    }

    /// <summary> The text shortened with an ellipsis to fit the given size in the given font. </summary>
    internal static string ShortenToFit(string text, Size size, Font font)
    {
        string fitted = string.Copy(text ?? string.Empty);
        TextRenderer.MeasureText(fitted, font, size, TextFormatFlags.PathEllipsis | TextFormatFlags.ModifyString);
        int end = fitted.IndexOf('\0');
        return end < 0 ? fitted : fitted.Substring(0, end);
    }

    public override string ToString()
    {
        return name;
    }
}

/// <summary>
/// The metadata of a loaded panel file (/panel/Metadata): model, firmware, language and numbering modes.
/// </summary>
internal sealed class LoadedPanel
{
    private readonly string model;
    private readonly string firmwareVersion;

    internal LoadedPanel(string model, string firmwareVersion, string language, int? flexibleVersion, int? extendedMode)
    {
        this.model = model;
        this.firmwareVersion = firmwareVersion;
        int value;
        Language = int.TryParse(language, out value) ? value : -1;
        FlexibleVersion = flexibleVersion;
        ExtendedMode = extendedMode;
    }

    internal int Language { get; private set; }

    internal int? FlexibleVersion { get; private set; }

    internal int? ExtendedMode { get; private set; }

    /// <summary> The panel-defaults index of the file (its flexible numbering value). </summary>
    internal int? PanelDefaults { get { return FlexibleVersion; } }

    /// <summary> The model name of the file ("unknown" when it has neither model nor version). </summary>
    internal string Model { get { return model; } }

    /// <summary> The subvariant of the file's firmware and numbering modes. </summary>
    internal string SynchronizationData
    {
        get { return BraleNix.Utilities.PanelModelData.MakeSubvariant(firmwareVersion, FlexibleVersion == 1, ExtendedMode == 1); }
    }

    /// <summary> The model's synchronization definition for the file's subvariant. </summary>
    internal string XmlContents
    {
        get { return BraleNix.Utilities.PanelModelData.ValueOf(model).GetSynchronizationDefinition(SynchronizationData); }
    }

    internal string GetModel() { return model; }

    internal string GetFirmwareVersion() { return firmwareVersion; }
}
