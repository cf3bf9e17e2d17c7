using System;
using System.Globalization;
using RalroLin.Api;

/// <summary>
/// The type of the running application, as the application registered itself.
/// </summary>
[Serializable]
internal sealed class AppType : IAppType
{
	private readonly DefaultAppType defaultAppType;

	private readonly SessionType sessionType;

	private readonly Guid component;

	internal AppType(DefaultAppType defaultAppType, SessionType sessionType, Guid component)
	{
		this.defaultAppType = defaultAppType;
		this.sessionType = sessionType;
		this.component = component;
	}

	/// <summary>
	/// The type id as text, the form in which type ids are held (see <see cref="AppTypes"/>).
	/// </summary>
	string IAppType.Value => ((int)defaultAppType).ToString(CultureInfo.InvariantCulture);

	SessionType IAppType.Type => sessionType;

	Guid IAppType.Component => component;
}
