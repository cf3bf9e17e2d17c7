/*
 * Decides whether a UCF document is supported for a given format number by asking a fixed array of
 * compatibility rules. A check succeeds when any rule accepts both the format and the document, or
 * the format and the template.
 */
using System;
using System.Collections.Generic;

internal static partial class TemplateVersionChecker
{
    static readonly ICompatibilityRule[] ucfVariants = getConventions();

    internal static bool IsSupportedByVersion(System.Xml.XmlDocument ucfFile, int? format)
    {
        Boolean result = false;

        // The loop does not stop at the first match, so every rule is asked even after one has
        // succeeded.
        foreach (var convention in ucfVariants)
        {
            if (convention.MatchesVersion(format) && convention.MatchesDocument(ucfFile))
            {
                result = true;
            }
        }
        return result;
    }

    internal static bool IsSupportedByDocument(System.Xml.XmlDocument ucfFile, int? format)
    {
        Boolean result = false;

        foreach (var convention in ucfVariants)
        {
            if (convention.MatchesVersion(format) && convention.MatchesTemplate(ucfFile))
            {
                result = true;
            }
        }
        return result;
    }

    static ICompatibilityRule[] getConventions()
    {
        // The array holds one rule, a default-valued DefaultCompatibilityRule stored as the
        // interface type; it is built once when the class is first used.
        return new List<ICompatibilityRule>() { default(DefaultCompatibilityRule) }.ToArray();
    }
    /// <summary>
    /// MatchesVersion is always asked first; MatchesDocument and MatchesTemplate are each consulted
    /// by one of the two public checks.
    /// </summary>
    interface ICompatibilityRule
    {
        bool MatchesVersion(int? format);
        bool MatchesDocument(System.Xml.XmlDocument ucfFile);
        bool MatchesTemplate(System.Xml.XmlDocument ucfFile);
    }

    private partial struct DefaultCompatibilityRule : ICompatibilityRule
    {
    }
}
