/*
 * Checks a device's hardware GUID and account code (its custom identifier) against what the helper
 * has stored. One check runs when a known panel connects out, the other when a device connects in.
 * Both read stored state through the helper. Some outcomes write back through AdjustHwID,
 * AdjustAccountCode or HardwareIDToDatabase, so a later call sees the new association. Error
 * outcomes are reported with helper.Error before returning. Two small helpers test the format and
 * emptiness of an account code.
 */
using System;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

internal sealed class AccountCodeValidator : IUdAccountCodeValidation
{
	private readonly IUdAccountValidatorHelper helper;

	internal AccountCodeValidator(IUdAccountValidatorHelper helper)
	{
		this.helper = helper;
	}

	/// <summary>
	/// The result depends on whether the device's code, its GUID, both or neither match the pair
	/// stored for panelId.
	/// </summary>
	UdAccVerificationStatus IUdAccountCodeValidation.VerifyOutPhysicalConnection(int panelId, Guid hardwareID, IUdDeviceInfo deviceInfo)
	{
		var oldref = deviceInfo as IUdCustomDeviceInfo;
		// With no code to compare, only a stored non-empty GUID that differs blocks the
		// connection. Otherwise a GUID the helper does not yet know is bound to the panel.
		if (oldref == null || String.IsNullOrEmpty(oldref.CustomIdentifier)) {
			Guid panelHardwareID;

			if (helper.TryReadPanelCodeAndHardwareID(panelId, out _, out panelHardwareID) && panelHardwareID != Guid.Empty &&
				panelHardwareID != hardwareID) {
				return UdAccVerificationStatus.OldAndNewDifferentFromEachOthrer;
			}

			if (!helper.IsGuidInDB(hardwareID)) {
				helper.AdjustHwID(panelId, hardwareID);
			}

			return UdAccVerificationStatus.Verified;
		}

		if (!helper.TryReadPanelCodeAndHardwareID(panelId, out var panelCode, out var panelHardwareIdInUC)) {
			return UdAccVerificationStatus.NotAvailable;
		}

		var headerInfo = new { Code = oldref.CustomIdentifier, Id = hardwareID };
		var panelInfo = new { Code = panelCode ?? String.Empty, Id = panelHardwareIdInUC };

		// Codes match case-insensitively, so "ab12" equals "AB12". With the same code: the same
		// GUID confirms; a GUID already in the database is a duplicate; a panel with no GUID
		// adopts this one; any other GUID means the physical device changed.
		if (headerInfo.Code.Equals(panelInfo.Code, StringComparison.InvariantCultureIgnoreCase)) {
			var shared = headerInfo.Id;

			if (shared.Equals(panelInfo.Id)) {
				return UdAccVerificationStatus.Confirmed;
			}

			if (helper.IsGuidInDB(headerInfo.Id)) {
				helper.Error(0, 0, Resources.Err_DuplicateHwIdTitle, deviceInfo.DisplayIdentifier);
				return UdAccVerificationStatus.DuplicateHardwareId;
			}

			if (Guid.Empty == panelInfo.Id) {
				helper.AdjustHwID(panelId, headerInfo.Id);
				return UdAccVerificationStatus.Confirmed;
			}

			return UdAccVerificationStatus.ChangePhysicalDevice;
		}

		{
			// The codes differ but the GUIDs match. If the code is already in the database, the
			// result is ChangeAccountCode when the panel has its own code and Verified when it has
			// none. An unknown code is written only into an empty panel code; otherwise the result
			// is Duplicate.
			var shared = headerInfo.Id;
			if (shared.Equals(panelInfo.Id)) {
				if (helper.IsAccountCodeInDB(headerInfo.Code)) {
					if (!(String.IsNullOrEmpty(panelInfo.Code))) {
						return UdAccVerificationStatus.ChangeAccountCode;
					}

					return UdAccVerificationStatus.Verified;
				}

				if (String.IsNullOrEmpty(panelInfo.Code)) {
					helper.AdjustAccountCode(panelId, headerInfo.Code);
					return UdAccVerificationStatus.Verified;
				}

				return UdAccVerificationStatus.Duplicate;
			}
		}

		// Neither value matches. A blank panel (no GUID, no code) takes both values, but only when
		// neither is already in the database.
		if (Guid.Empty == panelInfo.Id && !helper.IsGuidInDB(headerInfo.Id) && String.IsNullOrEmpty(panelInfo.Code) &&
			!helper.IsAccountCodeInDB(headerInfo.Code)) {
			helper.AdjustAccountCode(panelId, headerInfo.Code);
			helper.AdjustHwID(panelId, headerInfo.Id);
			return UdAccVerificationStatus.Verified;
		}

		// The error names both codes when the panel has one, and the device's display identifier
		// when it has none.
		if (!String.IsNullOrEmpty(panelInfo.Code)) {
			helper.Error(panelId, 0, Resources.Err_AssociatedDeviceIDTitle, headerInfo.Code, panelInfo.Code);
			return UdAccVerificationStatus.Error;
		}

		helper.Error(panelId, 0, Resources.Err_PhisicalDeviceIDTitle, deviceInfo.DisplayIdentifier);
		return UdAccVerificationStatus.Error;
	}

	/// <summary>
	/// The panel is looked up by the device's code. A null result means the code is unknown.
	/// Guid.Empty means the code is known but has no GUID yet. A failed CheckPanelFirmware returns
	/// Outdated with panelName set.
	/// </summary>
	UdAccVerificationStatus IUdAccountCodeValidation.VerifyInPhysicalConnection(Guid hardwareId, IUdDeviceInfo deviceInfo, out string panelName)
	{
		panelName = String.Empty;
		var oldref = deviceInfo as IUdCustomDeviceInfo;
		if (oldref == null || String.IsNullOrEmpty(oldref.CustomIdentifier)) {
			return UdAccVerificationStatus.Verified;
		}

		var info = new { Hw = hardwareId, Code = oldref.CustomIdentifier };

		var codeInUc = helper.GetHardwareIDByPanelCode(info.Code);

		// Unknown code: a known GUID is given this code only if its panel has no code yet. An
		// unknown GUID leaves the code unassociated.
		if (!codeInUc.HasValue) {
			if (helper.IsGuidInDB(hardwareId)) {
				var id = helper.GetPanelId(hardwareId);

				if (!id.HasValue || !helper.CheckPanelFirmware(id.Value, deviceInfo)) {
					panelName = helper.GetPanelName(helper.GetPanelId(hardwareId).Value);
					return UdAccVerificationStatus.Outdated;
				}

				if (String.IsNullOrEmpty(helper.GetPanelCodeByHardwareID(hardwareId))) {
					helper.AdjustAccountCode(id.Value, info.Code);
					return UdAccVerificationStatus.Confirmed;
				}

				return UdAccVerificationStatus.Duplicate;
			}

			return UdAccVerificationStatus.UnassociatedAccountCode;
		}

		// The code is stored without a GUID. If this GUID is already in use, the result is
		// ChangeAccountCode. Otherwise the GUID is recorded against the code. Both branches run a
		// firmware check first.
		if (codeInUc == Guid.Empty) {
			var id1 = helper.GetPanelId(info.Code);

			if (helper.IsGuidInDB(hardwareId)) {
				if (!helper.CheckPanelFirmware(id1.Value, deviceInfo)) {
					panelName = helper.GetPanelName(id1.Value);
					return UdAccVerificationStatus.Outdated;
				}

				return UdAccVerificationStatus.ChangeAccountCode;
			}

			if (!helper.CheckPanelFirmware(id1.Value, deviceInfo)) {
				panelName = helper.GetPanelName(id1.Value);
				return UdAccVerificationStatus.Outdated;
			}

			helper.HardwareIDToDatabase(hardwareId, info.Code);
			return UdAccVerificationStatus.Confirmed;
		}

		if (codeInUc.Value == info.Hw) {
			if (!helper.CheckPanelFirmware(helper.GetPanelId(hardwareId).Value, deviceInfo)) {
				panelName = helper.GetPanelName(helper.GetPanelId(codeInUc.Value).Value);
				return UdAccVerificationStatus.Outdated;
			}

			return UdAccVerificationStatus.Confirmed;
		}

		// The code belongs to another GUID. If this GUID is stored as well, the two disagree and
		// the result is an error; otherwise the physical device was replaced.
		if (helper.IsGuidInDB(info.Hw)) {
			helper.Error(0, 0, Resources.Err_PhisicalDeviceIDTitle, deviceInfo.DisplayIdentifier);
			return UdAccVerificationStatus.Error;
		}

		if (!helper.CheckPanelFirmware(helper.GetPanelId(codeInUc.Value).Value, deviceInfo)) {
			panelName = helper.GetPanelName(helper.GetPanelId(codeInUc.Value).Value);
			return UdAccVerificationStatus.Outdated;
		}

		return UdAccVerificationStatus.ChangePhysicalDevice;
	}

	/// <summary>
	/// Accepts up to 16 characters with no space. An empty string passes; null does not.
	/// </summary>
	bool IUdAccountCodeValidation.ValidateAccFormat(string accountCode)
	{
		var error = ' ';

		if (accountCode == null || accountCode.Length > 16) {
			return false;
		}

		if (Array.Exists(accountCode.ToCharArray(), c => c == error)) {
			return false;
		}

		return true;
	}

	bool IUdAccountCodeValidation.AccIsNullOrEmpty(string acc)
	{
		return String.IsNullOrEmpty(acc);
	}
}
