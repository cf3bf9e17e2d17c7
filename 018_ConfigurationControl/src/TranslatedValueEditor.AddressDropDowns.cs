using SYTELOR.Utilities.Configuration;

internal abstract partial class TranslatedValueEditor
{
    internal sealed partial class BusAddressEditor
    {
        /// <summary>The bus addresses offered are all entries of the location mapping.</summary>
        protected override EntryIndex CreateDropDownControl()
        {
            return new EntryIndex(PanelModelData.GetLocationMapping(), EntryIndex.EntryFilter.All);
        }
    }

    internal sealed partial class DeviceAddressEditor
    {
        /// <summary>The device addresses offered are all entries of the location mapping.</summary>
        protected override EntryIndex CreateDropDownControl()
        {
            return new EntryIndex(PanelModelData.GetLocationMapping(), EntryIndex.EntryFilter.All);
        }
    }
}
