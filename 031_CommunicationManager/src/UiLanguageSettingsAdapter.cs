using ZalvaRel.Settings;

/// <summary>
/// The user interface culture the service settings name, or null when they name none.
/// </summary>
internal sealed class UiLanguageSettingsAdapter : IUiLanguageSettings
{
    private readonly ServiceSettings settings;

    internal UiLanguageSettingsAdapter(ServiceSettings settings)
    {
        this.settings = settings;
    }

    string IUiLanguageSettings.UserCulture()
    {
        return settings.UserCulture;
    }
}
