using System;
using UdPluginApi.Framework;
using ZalvaRel.Configuration;
using ZENBEZA.PanelManager;
using ZENBEZA.Utilities;

/// <summary>
/// The plug-in's settings (039 PluginSettings, a file in the host's environment) as the plug-in's
/// parts read them, and as the host's settings editor loads and applies them (UdManagerAdapter).
/// Applying a new card presentation format tells its listeners (the event log views).
/// </summary>
internal sealed class SettingsAdapter : IZenbezaSettings, IZenbezaSettingsChanged
{
    private readonly IUdEnvironmentInfo environment;
    private PluginSettings current;

    internal SettingsAdapter(IUdEnvironmentInfo environment)
    {
        this.environment = environment;
    }

    public event EventHandler OnCardPresentationFormatChanged;

    private PluginSettings Current => current ?? (current = PluginSettings.Load(environment));

    public int CardPresentationFormat => Current.CardPresentationFormat;

    public int GenerateCardMethod => Current.GenerateCardMethod;

    public int GenerateCardType => Current.GenerateCardType;

    public int MakeStandardDoors => Current.MakeStandardDoors;

    /// <summary>
    /// A fresh copy from the file, for the host to edit.
    /// </summary>
    internal object LoadWithTypeMaker(TypeMaker typeMaker)
    {
        PluginSettings settings = PluginSettings.Load(environment);
        settings.FullTypeMaker = typeMaker;
        return settings;
    }

    internal void ApplySettings(object settings)
    {
        PluginSettings edited = (PluginSettings)settings;
        bool formatChanged = edited.CardPresentationFormat != CardPresentationFormat;
        PluginSettings.Save(environment, edited);
        current = edited;
        if (formatChanged)
        {
            OnCardPresentationFormatChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
