internal sealed partial class DeviceReportService
{
	private sealed partial class ConnectionEntry
	{
		internal System.Uri ConnectionUri()
		{
			return uri;
		}

		internal string Description()
		{
			return description;
		}

		internal bool IsDefault()
		{
			return isDefault;
		}

		internal bool IsSuccessful()
		{
			return isSuccessful;
		}
	}
}
