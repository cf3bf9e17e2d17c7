using System.Collections.Generic;
using System.IO;
using UdPluginApi.Utilities.C4;
using ZalvaRel.Templates;

namespace ZENBEZA.PanelManager
{
	/// <summary>
	/// The panel's card users for a C4 export (040's C4UserSource), joined from the BraleNix and
	/// EvteTix panel managers: read from the device's backup.
	/// </summary>
	public partial class PanelManager
	{
		public IEnumerable<UdC4UserData> GetC4Users(UdDeviceTemplateManager templateManager)
		{
			byte[] backup;
			using (MemoryStream buffer = new MemoryStream())
			{
				BackupDevice(templateManager, buffer);
				backup = buffer.ToArray();
			}
			return new C4UserReader(backup).ReadUsers();
		}
	}
}
