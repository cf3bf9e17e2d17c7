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
        internal void ec(PanelVersion version)
        {
            panelVersion = version;
        }

        internal void ec(string enums)
        {
            enumsDefinition = enums;
        }

        internal void ed(string entities)
        {
            entitiesDefinition = entities;
        }

        internal void ee(string controls)
        {
            controlsDefinition = controls;
        }

        internal void ef(string zoneNames)
        {
            zoneNamesDefinition = zoneNames;
        }

        internal PanelVersion ec()
        {
            return panelVersion;
        }

        internal string ed()
        {
            return entitiesDefinition;
        }

        internal string ee()
        {
            return enumsDefinition;
        }

        /// <summary>
        /// The loader context of this firmware: its enum classes, its version and its parser limits.
        /// </summary>
        internal ILoaderContext ec(bool @explicit)
        {
            return new DefaultLoaderContext(enumsDefinition, panelVersion.Version ?? 0, @explicit, parserLimits);
        }
    }
}
}
