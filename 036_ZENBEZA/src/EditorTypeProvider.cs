/*
 * Maps string keys, read from the string table, to the editor, converter and helper types a
 * configuration property grid can use. It hands that map to a new TypeEditorClass, together with
 * the given service provider, each time the factory interface asks for an editor. The map is
 * filled once per provider instance by the field initializer. Every TypeEditorClass this provider
 * creates receives that same dictionary, so they all resolve a key to the same type. Apart from
 * building this map and passing it on, the class holds no state and does no work.
 */
using System;
using System.Collections.Generic;
using ZalvaRel.Configuration;
using ZENBEZA.ConfigurationControl.UIEditors;

/// <summary>
/// Implements IEditorFactory explicitly, so CreateEditor can only be called through a reference
/// typed as that interface, not through an EditorTypeProvider variable.
/// </summary>
internal sealed class EditorTypeProvider : IEditorFactory
{
    /// <summary>
    /// The collection initializer calls Add once per pair while the object is being constructed. If
    /// two string-table entries resolve to the same text, construction throws ArgumentException and
    /// no provider is created. Lookups use the default ordinal, case-sensitive string comparer, so
    /// a key must match its entry exactly. The values are Type objects, not instances. Several
    /// types may sit under different keys, and nested types are referenced through their outer
    /// class.
    /// </summary>
    private readonly Dictionary<string, Type> control_editor_types = new Dictionary<string, Type>
    {
       { StringTable.GetString2(908974690), typeof(EventDisplayEditor) },
       { StringTable.GetString2(908974717), typeof(UIDropDownDeviceSelector) },
       { StringTable.GetString2(908974622), typeof(ListValueEditor) },
       { StringTable.GetString2(908974644), typeof(DeviceSelectorEditor2) },
       { StringTable.GetString2(908975058), typeof(FunctionTypeEditor) },
       { StringTable.GetString2(908975073), typeof(TableDataEditor) },
       { StringTable.GetString2(908975099), typeof(TrackBarTypeEditor) },
       { StringTable.GetString2(908974994), typeof(TrackBarTypeEditorClear) },
       { StringTable.GetString2(908975028), typeof(TimeSpanConverter) },
       { StringTable.GetString2(908974922), typeof(MinuteSecondsConverter) },
       { StringTable.GetString2(908974948), typeof(DayMinutesConverter) },
       { StringTable.GetString2(908974851), typeof(EmptyValueConverter) },
       { StringTable.GetString2(908974882), typeof(ValueFormatConverter) },
       { StringTable.GetString2(908974911), typeof(TimeSpanConverter3) },
       { StringTable.GetString2(908969171), typeof(IpAddressConverter) },
       { StringTable.GetString2(908969194), typeof(IpAddressConverter2) },
       { StringTable.GetString2(908969102), typeof(TimeSpanConverter2) },
       { StringTable.GetString2(908969127), typeof(MinutesDurationConverter) },
       { StringTable.GetString2(908969146), typeof(NumericStringConverter) },
       { StringTable.GetString2(908969047), typeof(ByteArrayConverter) },
       { StringTable.GetString2(908969065), typeof(UpperCaseStringConverter) },
       { StringTable.GetString2(908968983), typeof(SecondaryTitle) },
       { StringTable.GetString2(908969003), typeof(ParameterizedNamedProvider) },
       { StringTable.GetString2(908969416), typeof(NamedItemLabel) },
       { StringTable.GetString2(908969449), typeof(DefaultNamedProvider) },
       { StringTable.GetString2(908969355), typeof(DateConverter) },
       { StringTable.GetString2(908969379), typeof(DateEditor) },
       { StringTable.GetString2(908969406), typeof(DescriptionProvider) },
       { StringTable.GetString2(908969308), typeof(DefaultTitle) },
       { StringTable.GetString2(908969341), typeof(PrimaryTitle) },
       { StringTable.GetString2(908969244), typeof(UserTableEntity) },
       { StringTable.GetString2(908969279), typeof(CardDataTypeConverter) },
       { StringTable.GetString2(908969683), typeof(CustomValueEditor) },
       { StringTable.GetString2(908969708), typeof(PassThroughEditor) },
       { StringTable.GetString2(908969602), typeof(ListValueEditor2) },
       { StringTable.GetString2(908969638), typeof(OptionListConverter.DoorOptionConverter) },
       { StringTable.GetString2(908969660), typeof(OptionListConverter.DotlOptionConverter) },
       { StringTable.GetString2(908969554), typeof(OptionListConverter.RteOptionConverter) },
       { StringTable.GetString2(908969577), typeof(OptionListConverter.SecondOptionConverter) },
       { StringTable.GetString2(908969481), typeof(ChoiceConverter.Door3Converter) },
       { StringTable.GetString2(908969517), typeof(ChoiceConverter.Door4Converter) },
       { StringTable.GetString2(908969920), typeof(ChoiceConverter.DotlConverter) },
       { StringTable.GetString2(908969956), typeof(ChoiceConverter.WarningConverter) },
       { StringTable.GetString2(908969857), typeof(ChoiceConverter.ForcedConverter) },
       { StringTable.GetString2(908969903), typeof(ChoiceConverter.AlarmConverter) },
       { StringTable.GetString2(908969806), typeof(ChoiceConverter.SecondConverter) },
       { StringTable.GetString2(908884563), typeof(DeviceDataEditor) },
       { StringTable.GetString2(908969836), typeof(DeviceLinkStore) },
       { StringTable.GetString2(908969734), typeof(DeviceDataLoader) },
       { StringTable.GetString2(908969759), typeof(DeviceFilterEditorBase.ThirdFilterEditor) },
       { StringTable.GetString2(908969777), typeof(DeviceFilterEditorBase.FirstFilterEditor) },
       { StringTable.GetString2(908968136), typeof(DeviceFilterEditorBase.SecondFilterEditor) },
       { StringTable.GetString2(908968160), typeof(FunctionNameProvider) },
       { StringTable.GetString2(908968067), typeof(DeviceSelectionEditor) },
       { StringTable.GetString2(908968097), typeof(UIFourDoorSettingsEditor) },
       { StringTable.GetString2(908968002), typeof(UIFourDoorDgpSettingsEditor) },
       { StringTable.GetString2(908968032), typeof(DropDownValueEditor2) },
       { StringTable.GetString2(908967942), typeof(DropDownValueEditor) },
       { StringTable.GetString2(908967963), typeof(UIDCOnboardEthernet) },
       { StringTable.GetString2(908967985), typeof(TimeEditor) },
       { StringTable.GetString2(908968404), typeof(UIDCTimeZone) },
       { StringTable.GetString2(908968417), typeof(UIDCRegion) },
       { StringTable.GetString2(908968432), typeof(DurationStringConverter) },
       { StringTable.GetString2(908968339), typeof(DropDownEditor) },
       { StringTable.GetString2(908968380), typeof(UIDCFloorGroup) },
       { StringTable.GetString2(908968279), typeof(FlagsEditor) },
       { StringTable.GetString2(908968298), typeof(BitmaskConverter) },
       { StringTable.GetString2(908968200), typeof(DeviceSelectorEditor) },
       { StringTable.GetString2(908968237), typeof(AuthCodeConverter) },
       { StringTable.GetString2(908968645), typeof(ReadOnlyDisplayEditor) },
       { StringTable.GetString2(908968660), typeof(MinSecTypeEditor) },
       { StringTable.GetString2(908968685), typeof(HourMinSecTypeEditor) },
       { StringTable.GetString2(908968578), typeof(RemoteCredentialsEditor) },
       { StringTable.GetString2(908968621), typeof(HourMinTypeEditorTP) },
       { StringTable.GetString2(908968515), typeof(HourMinTypeEditor) }
    };

    /// <summary>
    /// Initializes a new instance of the <see cref="EditorTypeProvider"/> class.
    /// </summary>
    public EditorTypeProvider()
    {
    }

    /// <summary>
    /// Inits the specified service provider.
    /// </summary>
    /// <param name="provider">The provider.</param>
    /// <returns></returns>
    TypeEditorClass IEditorFactory.CreateEditor(IServiceProvider provider)
    {
        // No copy is made here; each returned TypeEditorClass receives this one dictionary
        // instance along with the service provider passed in for that call.
        return new TypeEditorClass(control_editor_types, provider);
    }
}// end EditorTypeProvider
