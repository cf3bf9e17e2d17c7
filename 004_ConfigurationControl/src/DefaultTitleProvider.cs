/*
 * Supplies a fixed identifier string as this component's title.
 */
using ZalvaRel.Configuration;

internal sealed class DefaultTitleProvider : NamedComponentBase
{
	protected override string GetTitle()
	{
		return "{DB929841-AC73-4D6C-96D2-46A9623996D1}";
	}
}
