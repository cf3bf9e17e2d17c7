/*
 * Keeps a name, an owning ItemContainer and a private copy of the given items; the name is
 * interned, and GetMembers returns a read-only view over that copy.
 */
using System.Collections.Generic;

internal sealed class ItemGroup
{
	private readonly string name;

	private readonly ItemContainer parent;

	private readonly List<Item> members = new List<Item>();

	internal ItemGroup(string name, ItemContainer parent, IList<Item> members)
	{
		this.name = string.Intern(name);
		this.parent = parent;
		this.members.AddRange(members);
	}

	internal string GetName()
	{
		return this.name;
	}

	internal ItemContainer GetParent()
	{
		return this.parent;
	}

	internal IList<Item> GetMembers()
	{
		return this.members.AsReadOnly();
	}
}
