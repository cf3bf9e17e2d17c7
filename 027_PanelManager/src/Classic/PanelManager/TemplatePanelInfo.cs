/*
 * Holds a template panel's model, version and optional language, fixed at construction because
 * every setter is private.
 */
using Classic.Utilities;
using System;

namespace Classic.PanelManager
{
    public class TemplatePanelInfo
    {
        private string _model;
        private PanelVersion _version;
        /// <summary>
        /// Null means no language was given.
        /// </summary>
        private int? _language;

        public TemplatePanelInfo(string model, PanelVersion version, int? language)
        {
            Model = model;
            Version = version;
            Language = language;
        }

        public string Model { get => _model; private set => _model = value; }
        public PanelVersion Version { get => _version; private set => _version = value; }
        public int? Language { get => _language; private set => _language = value; }
    }
}
