// Written: the other half of FunctionDisplayEditor's EditState (004 src/FunctionDisplayEditor.cs): the lookup it hands to ConfigEditorForm.

internal sealed partial class FunctionDisplayEditor
{
	private sealed partial class EditState
	{
		/// <summary>
		/// The edited property's attribute of that name (the type names of its lists), or null when the property has none.
		/// </summary>
		internal string GetAttribute(string name)
		{
			return AttributeLookup == null ? null : AttributeLookup(name);
		}
	}
}
