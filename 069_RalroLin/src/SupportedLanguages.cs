/*
 * Holds a fixed list of UI language names, fetched through StringLookup once in the constructor,
 * and answers membership checks and enumeration from that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RalroLin.Api;

/// <summary>
/// Collection of the UI languages supported by the application.
/// </summary>
internal sealed class SupportedLanguages : ISupportedUILanguages
{
    /// <summary>
    /// Supported language names.
    /// </summary>
    private readonly ReadOnlyCollection<string> languages;

    /// <summary>
    /// Initializes a new instance of the <see cref="SupportedLanguages"/> class.
    /// </summary>
    private SupportedLanguages()
    {
        // Array.AsReadOnly wraps the array, so callers cannot replace entries through the
        // collection. All 22 lookups happen here, once per instance, and their order becomes the
        // enumeration order.
        this.languages = Array.AsReadOnly(new string[]
        {
            StringLookup.Get(-1350917965),
            StringLookup.Get(-1350917976),
            StringLookup.Get(-1350917924),
            StringLookup.Get(-1350917936),
            StringLookup.Get(-1350917948),
            StringLookup.Get(-1350917896),
            StringLookup.Get(-1350917908),
            StringLookup.Get(-1350917920),
            StringLookup.Get(-1350918124),
            StringLookup.Get(-1350918136),
            StringLookup.Get(-1350918143),
            StringLookup.Get(-1350918091),
            StringLookup.Get(-1350918103),
            StringLookup.Get(-1350918051),
            StringLookup.Get(-1350918063),
            StringLookup.Get(-1350918075),
            StringLookup.Get(-1350918023),
            StringLookup.Get(-1350918035),
            StringLookup.Get(-1350918047),
            StringLookup.Get(-1350916203),
            StringLookup.Get(-1350916215),
            StringLookup.Get(-1350916163)
        });
    }

    /// <inheritdoc />
    bool ISupportedUILanguages.Contains(string item)
    {
        // Matching uses the default string equality, which is ordinal and case-sensitive, so a
        // name that differs only in letter case returns false.
        return this.languages.Contains(item);
    }

    /// <inheritdoc />
    IEnumerator<string> IEnumerable<string>.GetEnumerator()
    {
        // Walks the wrapped array in the order the constructor lists the names.
        return this.languages.GetEnumerator();
    }

    /// <inheritdoc />
    IEnumerator IEnumerable.GetEnumerator()
    {
        // The non-generic enumerator walks the same array, so both forms yield the same sequence.
        return this.languages.GetEnumerator();
    }
}
