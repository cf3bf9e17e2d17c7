using System.Text.RegularExpressions;

internal sealed class VersionParser
{
    private readonly Match nameMatch;
    internal VersionParser(string name)
    {
        if (null == name)
        {
            throw new System.ArgumentNullException("name");
        }
        // The name must be lowercase letters, whitespace, then major.minor. With (\d+) every
        // digit is captured, so "abc 12.34" yields 12 and 34. Any text left over becomes group
        // 4.
        nameMatch = Regex.Match(name, @"^([a-z]+)\s+(\d+)\.(\d+)(.*)$", RegexOptions.Singleline | RegexOptions.CultureInvariant);
        if (!nameMatch.Success)
        {
            throw new System.ArgumentOutOfRangeException("name", name, StringResolver.Lookup(1061118613));
        }
    }
    internal System.Version ToVersion()
    {
        int major = int.Parse(nameMatch.Groups[2].Value, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture);
        int minor = int.Parse(nameMatch.Groups[3].Value, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture);
        int ptch = this.Patch();
        int bld = this.Build();

        // A missing suffix gives major.minor. A one-character suffix such as "C" gives
        // major.minor.0.3. A longer suffix gives major.minor.patch.
        if (0 > bld)
        {
            if (0 > ptch)
            {
                return new System.Version(major, minor); //minimum version constructor is major.minor
            }
            return new System.Version(major, minor, ptch);
        }
        return new System.Version(major, minor, System.Math.Max(0, ptch), bld);
    }
    internal string GetCoreText()
    {
        return nameMatch.Groups[1].Value;
    }
    public override string ToString()
    {
        return nameMatch.Value;
    }
    private int Build()
    {
        string patch = nameMatch.Groups[4].Value;
        // Only a single letter counts as a build, mapped with 'A' as 1, so 'B' gives 2.
        if (patch.Length != 1)
        {
            return -1; //return -1 for empty version component
        }
        return patch[0] - 'A' + 1; //convert enumeration value to number
    }
    private int Patch()
    {
        string patch = nameMatch.Groups[4].Value;
        switch (patch.Length)
        {
            case 0:
                return -1; //return -1 for empty version component
            case 1:
                return 0;
            default:
                // Everything after the first suffix character has to be plain digits, or int.Parse
                // throws.
                return int.Parse(patch.Substring(1), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture); //trim the letter off the front
        }
    }
}
