using System;
using System.Collections.Generic;
using SYTELOR.ConfigurationControl.UIEditors;
using SYTELOR.Utilities;
using SYTELOR.Utilities.Cache;
using ZalvaRel.Configuration;

/// <summary>
/// The type editors the configuration definitions may name, by type name: the editors
/// IocExtensions.RegisterConfigurationControl registers, which TypeEditorClass resolves from the
/// container.
/// </summary>
internal sealed class TypeRegistry : LazyWeakReference<IDictionary<string, Type>>
{
    protected override IDictionary<string, Type> CreateInstance()
    {
        var types = new[]
        {
            typeof(TimeEditor), typeof(TrackBarTypeEditor), typeof(PanelPropertyEditor), typeof(RelatedTypeEditor),
            typeof(EmptyTimeConverter2), typeof(EmptyTimeConverter), typeof(NumericTypeEditor), typeof(UIDCNacLocationEditorRas),
            typeof(RegionEditor), typeof(DeviceEditor), typeof(TranslatedValueEditor.BusAddressEditor),
            typeof(TranslatedValueEditor.DeviceAddressEditor), typeof(PanelTypeEditor)
        };
        var registry = new Dictionary<string, Type>(StringComparer.Ordinal);
        foreach (var type in types)
        {
            registry[type.Name] = type;
        }
        return registry;
    }
}

/// <summary>
/// The resource names of the device types: each type's name.
/// </summary>
internal sealed class DeviceTypesProperyName : LazyWeakReference<IDictionary<CDC4Devices, string>>
{
    protected override IDictionary<CDC4Devices, string> CreateInstance()
    {
        var names = new Dictionary<CDC4Devices, string>();
        foreach (CDC4Devices device in Enum.GetValues(typeof(CDC4Devices)))
        {
            names[device] = device.ToString();
        }
        return names;
    }
}
