using System.Drawing.Design;

/// <summary>
/// Property-grid editor registered by ConfigServiceExtra under a hidden name; its own code is missing, so it
/// edits the value as plain text (UITypeEditor's defaults).
/// </summary>
internal sealed class TypeEditorGp : UITypeEditor
{
}
