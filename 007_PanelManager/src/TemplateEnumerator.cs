using System.Collections;
using System.Collections.Generic;
using System.IO;
using UdPluginApi.Data;

/// <summary>
/// The device templates of the family (ConfigSource) as the host's template list (joined from EvteTix 015).
/// </summary>
internal sealed class TemplateEnumerator : IEnumerable<IUdTemplateInfo>
{
    private readonly int language;

    /// <summary>
    /// language: the template language to list; a negative value lists every template.
    /// </summary>
    internal TemplateEnumerator(int language)
    {
        this.language = language;
    }

    public IEnumerator<IUdTemplateInfo> GetEnumerator()
    {
        foreach (var source in ConfigSource.GetAllDeviceFileList())
        {
            if (language < 0 || source.GetLanguage() == language)
                yield return new Template(source);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    private sealed class Template : IUdTemplateInfo
    {
        private readonly ConfigSource source;

        internal Template(ConfigSource source)
        {
            this.source = source;
        }

        public string Name { get { return source.GetFileInfo(); } }

        public string Description { get { return source.ToString(); } }

        public Stream Load()
        {
            return source.LoadDeviceData(null);
        }
    }
}
