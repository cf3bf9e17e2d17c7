/*
 * Supplies a fixed, ordered set of nine document styles built from table strings, hiding the base
 * Table version through new static. Each enumeration builds fresh Style objects and yields them in
 * this order. The first four styles share their second and third arguments and differ in the
 * fourth argument and text properties. Three column styles follow, then one row style and one
 * table style.
 */
using System.Collections.Generic;

using ZalvaRel.OO;

/// <summary>
/// Provides access to predefined OpenOffice/LibreOffice styles.
/// </summary>
internal abstract class BankovniVypis : Table
{
    /// <summary>
    /// Gets all styles.
    /// </summary>
    protected new static IEnumerable<Style> GetAllStyles()
    {
        yield return new Style(
            StringTable.Get(-783457814),
            StringTable.Get(-783457828),
            StringTable.Get(-783457841),
            StringTable.Get(-783457859),
            null,
            null);
        yield return new Style(
            StringTable.Get(-783457884),
            StringTable.Get(-783457828),
            StringTable.Get(-783457841),
            StringTable.Get(-783457873),
            null,
            null);
        // The third and fourth styles both pass the fourth style's own name key as the second text
        // property; the third also sets a first property, while the fourth leaves it null.
        yield return new Style(
            StringTable.Get(-783457786),
            StringTable.Get(-783457828),
            StringTable.Get(-783457841),
            StringTable.Get(-783457859),
            null,
            new StyleTextProperties(StringTable.Get(-783457903), StringTable.Get(-783457763)));
        yield return new Style(
            StringTable.Get(-783457763),
            StringTable.Get(-783457828),
            StringTable.Get(-783457841),
            StringTable.Get(-783457859),
            null,
            new StyleTextProperties(null, StringTable.Get(-783457763)));
        // The three column styles share a second-argument key and differ only in the column
        // property value.
        yield return new Style(
            StringTable.Get(-783457894),
            StringTable.Get(-783457908),
            null,
            null,
            null,
            new StyleTableColumnProperties(StringTable.Get(-783457927)));
        yield return new Style(
            StringTable.Get(-783457784),
            StringTable.Get(-783457908),
            null,
            null,
            null,
            new StyleTableColumnProperties(StringTable.Get(-783457939)));
        yield return new Style(
            StringTable.Get(-783457806),
            StringTable.Get(-783457908),
            null,
            null,
            null,
            new StyleTableColumnProperties(StringTable.Get(-783457967)));
        yield return new Style(
            StringTable.Get(-783457979),
            StringTable.Get(-783457969),
            null,
            null,
            null,
            new StyleTableRowProperties(StringTable.Get(-783457985)));
        // Only this last style sets the fifth argument, and it pairs it with empty table
        // properties.
        yield return new Style(
            StringTable.Get(-783458003),
            StringTable.Get(-783458025),
            null,
            null,
            StringTable.Get(-783458021),
            new StyleTableProperties());
    }
}
