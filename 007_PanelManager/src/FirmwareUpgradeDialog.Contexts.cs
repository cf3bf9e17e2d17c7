using System.ComponentModel;
using System.Xml.XPath;
using BraleNix.Utilities;

internal sealed partial class FirmwareUpgradeDialog
{
	private sealed partial class ModelFilterContext
	{
		/// <summary> A firmware the model can be upgraded to. </summary>
		internal bool CanUpgradeTo(string firmware) => Owner.IsUpgrade(Model, firmware);
	}

	private sealed partial class FileDialogContext
	{
		/// <summary> Only a device file of this family closes the file dialog. </summary>
		internal void CheckFirmwareFile(object sender, CancelEventArgs e) => e.Cancel = !Owner.IsFirmwareFile(FileDialog.FileName);
	}

	private sealed partial class SelectedPanelContext
	{
		/// <summary> A firmware the selected model can be upgraded to. </summary>
		internal bool CanUpgradeTo(string firmware) => Owner.IsUpgrade(Model, firmware);

		/// <summary> A template of the selected model. </summary>
		internal bool IsModelTemplate(DeviceTemplate template) => template.Model == ModelText;
	}

	private sealed partial class UpgradeContext
	{
		/// <summary> A firmware of the loaded file's model. </summary>
		internal bool CanUpgradeTo(string firmware) => Owner.IsUpgrade(Model, firmware);

		/// <summary> A template of the loaded file's model. </summary>
		internal bool IsModelTemplate(DeviceTemplate template) => template.Model == Model.ToString();

		/// <summary> The firmware of the loaded file's version. </summary>
		internal bool IsLoadedVersion(string firmware) => new PanelVersion(firmware).ToString() == Version.ToString();
	}

	private sealed partial class ComboTemplateItem
	{
		internal XPathDocument GetDocument() => document;
	}
}
