/*
 * Gives a checked-list device editor its panel query, which it reads from the string table.
 */
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

namespace IXRIREL.ConfigurationControl
{
	internal sealed class DefaultTitleDialog : DeviceCheckedListEditor
	{
		public DefaultTitleDialog()
		{
		}

		protected override string GetPanelQuery()
		{
			return StringTable.qj(-877443809);
		}
	}
}
