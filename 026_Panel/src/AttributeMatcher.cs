/*
 * Reads a key, an operator and an expected hexadecimal value from a node's attributes, then tests
 * them against parallel arrays of names and values. Matches looks up the stored key. MatchesAt
 * appends a number to the key first, and MatchesName takes the name from the caller. Each of the
 * three finds a position by comparing every name's ToString, reads the value at that same position
 * as an int, and compares it with the parsed expected value. An absent name or an unrecognised
 * operator gives false.
 */
using System.Globalization;
using System.Xml;

/// <summary>
/// Parses an element that compares a keyed value against an expected value
/// </summary>
sealed class AttributeMatcher
{
    readonly string myKey;
    readonly string myOperator;
    readonly string myValue;

    public AttributeMatcher(XmlNode node)
    {
        // Attributes whose name matches none of the three resolved names are ignored. A missing
        // one leaves its field null, so a missing value attribute makes the match methods throw
        // from int.Parse once a name is found.
        foreach (XmlAttribute attr in node.Attributes)
        {
            string name = attr.Name;
            if (name == StringResolver.ResolveString(-296959482))
            {
                myKey = attr.Value;
            }
            else if (name == StringResolver.ResolveString(-296965897))
            {
                myOperator = attr.Value;
            }
            else if (name == StringResolver.ResolveString(-296946803))
            {
                myValue = attr.Value;
            }
        }
    }

    public string GetKey()
    {
        return myKey;
    }

    public bool Matches(object[] names, object[] values)
    {
        // The names and values arrays are parallel, and the value for a name sits at the same
        // index. With duplicate names the first occurrence wins.
        int index = IndexOfKey(names);
        if (index == -1)
        {
            return false;
        }
        // The value at that index must be a boxed int, or the cast throws InvalidCastException.
        int actual = (int)values[index];
        // The expected value is read as bare hex digits, so "1A" parses to 26; AllowHexSpecifier
        // does not accept a "0x" prefix.
        int expected = int.Parse(myValue, NumberStyles.AllowHexSpecifier);
        if (myOperator == StringResolver.ResolveString(-296965942))
        {
            return expected != actual;
        }
        if (myOperator == StringResolver.ResolveString(-296965949))
        {
            return expected == actual;
        }
        return false;
    }

    public bool MatchesAt(object[] names, object[] values, int number)
    {
        // The number is appended as plain text: key K with number 3 looks up the name K3.
        string key = myKey + number.ToString();
        int index = IndexOfName(names, key);
        if (index == -1)
        {
            return false;
        }
        int actual = (int)values[index];
        int expected = int.Parse(myValue, NumberStyles.AllowHexSpecifier);
        if (myOperator == StringResolver.ResolveString(-296965942))
        {
            return expected != actual;
        }
        if (myOperator == StringResolver.ResolveString(-296965949))
        {
            return expected == actual;
        }
        return false;
    }

    public bool MatchesName(string name, object[] names, object[] values)
    {
        int index = IndexOfName(names, name);
        if (index == -1)
        {
            return false;
        }
        int actual = (int)values[index];
        int expected = int.Parse(myValue, NumberStyles.AllowHexSpecifier);
        // Only the first operator is honoured here. The result is true just when that operator is
        // set and the values differ; under the other operator this method always returns false.
        if (myOperator == StringResolver.ResolveString(-296965942) && expected != actual)
        {
            return true;
        }
        return false;
    }

    protected int IndexOfKey(object[] names)
    {
        for (int i = 0; i < names.Length; i++)
        {
            if (names[i].ToString() == myKey)
            {
                return i;
            }
        }
        return -1;
    }

    protected int IndexOfName(object[] names, string name)
    {
        for (int i = 0; i < names.Length; i++)
        {
            if (names[i].ToString() == name)
            {
                return i;
            }
        }
        return -1;
    }
}
