/*
 * Stores a group name, its owning BatchOptions and its own copy of the given items, and hands the
 * items out only as a read-only view.
 */
using System.Collections.Generic;


internal sealed class NamedGroup
{
	private readonly string m_name;
	private readonly BatchOptions m_owner;
	private readonly List<BatchItem> _items = new();


	internal NamedGroup(string name,
		BatchOptions owner, IList<BatchItem> items)
	{
		// string.Intern throws ArgumentNullException when name is null.
		m_name = string.Intern(name);
		m_owner = owner;
		// Copies the items, so later changes to the caller's list do not reach this group.
		_items.AddRange(items);
	}


	internal string GetName()
	{
		return m_name;
	}


	internal BatchOptions GetOwner()
	{
		return m_owner;
	}


	internal IList<BatchItem> GetItems()
	{
		return _items.AsReadOnly();
	}
}
