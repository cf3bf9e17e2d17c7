/*
 * Holds device details read once from a custom-reports provider: model, numeric version,
 * description, display model and display version. The constructor asks the provider for each item
 * in turn and stores it through private setters, which only this class can call, so the getters
 * always return what was read at construction. Locale is separate and checks a name against the
 * current UI culture each time it is called.
 */
using System;

internal sealed class DeviceInfo {
    private string model;
    private int version;
    private string description;
    private string displayModel;
    private string displayVersion;

    internal DeviceInfo(ZalvaRel.CustomReports.IUdCustomReportsProvider udCustomReportsProvider) {
        this.SetModel(udCustomReportsProvider.GetDeviceInfo(ZalvaRel.CustomReports.UdCustomReportDeviceInfo.Model));
        // The version text must parse as an integer, or int.Parse throws and no DeviceInfo is
        // built, even though the model has already been requested.
        this.SetVersion(int.Parse(udCustomReportsProvider.GetDeviceInfo(ZalvaRel.CustomReports.UdCustomReportDeviceInfo.Version)));
        this.SetDescription(udCustomReportsProvider.GetDeviceInfo(ZalvaRel.CustomReports.UdCustomReportDeviceInfo.Description));
        this.SetDisplayModel(udCustomReportsProvider.GetDeviceInfo(ZalvaRel.CustomReports.UdCustomReportDeviceInfo.DisplayModel));
        this.SetDisplayVersion(udCustomReportsProvider.GetDeviceInfo(ZalvaRel.CustomReports.UdCustomReportDeviceInfo.DisplayVersion));
    }

    internal string GetModel() {
        return this.model;
    }

    private void SetModel(string model) {
        this.model = model;
    }

    internal int GetVersion() {
        return this.version;
    }

    private void SetVersion(int num) {
        this.version = num;
    }

    internal string GetDescription() {
        return this.description;
    }

    private void SetDescription(string description) {
        this.description = description;
    }

    internal string GetDisplayModel() {
        return this.displayModel;
    }

    private void SetDisplayModel(string displayModel) {
        this.displayModel = displayModel;
    }

    /// <summary>
    /// True when the locale name (for example "de" or "de-DE") is the user's interface language.
    /// </summary>
    internal bool Locale(string name) {
        var culture = System.Globalization.CultureInfo.CurrentUICulture;
        // With UI culture de-DE, both "de-DE" and "de" match, ignoring case; "fr" or null matches
        // neither and gives false.
        return string.Equals(name, culture.Name, StringComparison.OrdinalIgnoreCase)
            || string.Equals(name, culture.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase);
    }

    internal string GetDisplayVersion() {
        return this.displayVersion;
    }

    private void SetDisplayVersion(string displayVersion) {
        this.displayVersion = displayVersion;
    }
}
