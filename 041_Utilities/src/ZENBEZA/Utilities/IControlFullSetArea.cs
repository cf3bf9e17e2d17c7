using System;

namespace ZENBEZA.Utilities
{
	// Written from their callers (035's area controls, 038's ControlResolver table): the full, part and
	// second part set of areas are one set-area control each, told apart by the interface the
	// command and control asks the panel connection for (as BraleNix 006's PanelStatusSync registers them).

	/// <summary>
	/// Sets the areas fully (the panel's FC_ states).
	/// </summary>
	public interface IControlFullSetArea : IControlSetArea, IControlGeneric, IPanelControl, IDisposable
	{
	}

	/// <summary>
	/// Part-sets the areas (the panel's PC_ states).
	/// </summary>
	public interface IControlPartSetArea : IControlSetArea, IControlGeneric, IPanelControl, IDisposable
	{
	}

	/// <summary>
	/// Sets the areas' second part set (the panel's PC2_ states).
	/// </summary>
	public interface IControlSecondPartSetArea : IControlSetArea, IControlGeneric, IPanelControl, IDisposable
	{
	}
}
