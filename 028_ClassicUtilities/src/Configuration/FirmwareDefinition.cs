namespace Classic.Utilities.Configuration
{
using System.Collections.Generic;
using ZalvaRel.Configuration;

public partial class PanelModelData
{
    /// <summary>
    /// The accessors of one firmware entry of XmlPanelAssemblies.Qt.xml.
    /// </summary>
    internal sealed partial class FirmwareDefinition
    {
        internal void SetPanelVersion(PanelVersion version)
        {
            panelVersion = version;
        }

        internal void SetEnumsDefinition(string enums)
        {
            enumsDefinition = enums;
        }

        internal void SetEntitiesDefinition(string entities)
        {
            entitiesDefinition = entities;
        }

        internal void SetControlsDefinition(string controls)
        {
            controlsDefinition = controls;
        }

        internal void SetZoneNamesDefinition(string zoneNames)
        {
            zoneNamesDefinition = zoneNames;
        }

        internal PanelVersion GetPanelVersion()
        {
            return panelVersion;
        }

        internal string GetEntitiesDefinition()
        {
            return entitiesDefinition;
        }

        internal string GetEnumsDefinition()
        {
            return enumsDefinition;
        }

        /// <summary>
        /// The loader context of this firmware: its enum classes, its version and its parser limits.
        /// </summary>
        internal ILoaderContext CreateLoaderContext(bool @explicit)
        {
            return new DefaultLoaderContext(enumsDefinition, panelVersion.Version ?? 0, @explicit, parserLimits);
        }
    }
}
}
