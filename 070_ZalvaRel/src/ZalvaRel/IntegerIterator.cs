using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace ZalvaRel
{
  /// <summary>
  /// A set of integers given as a range, or as text listing numbers and ranges, for example
  /// "0, 3-6, 11". Enumerates its numbers in the order given.
  /// </summary>
  public sealed class IntegerIterator : IEnumerable<int>
  {
    private readonly List<KeyValuePair<int, int>> ranges = new List<KeyValuePair<int, int>>();

    /// <summary>
    /// The numbers from first to last, both included.
    /// </summary>
    public IntegerIterator(int first, int last)
    {
      ranges.Add(new KeyValuePair<int, int>(first, last));
    }

    public IntegerIterator(string text) : this(text, ',')
    {
    }

    /// <summary>
    /// Items are split on the separators; an item "a-b" is a range. Spaces around numbers are
    /// ignored. A number that does not parse throws.
    /// </summary>
    public IntegerIterator(string text, params char[] separators)
    {
      foreach (string item in text.Split(separators, StringSplitOptions.RemoveEmptyEntries))
      {
        string trimmed = item.Trim();
        if (trimmed.Length == 0)
          continue;
        int dash = trimmed.IndexOf('-', 1);
        if (dash > 0)
        {
          ranges.Add(new KeyValuePair<int, int>(Parse(trimmed.Substring(0, dash)), Parse(trimmed.Substring(dash + 1))));
        }
        else
        {
          int value = Parse(trimmed);
          ranges.Add(new KeyValuePair<int, int>(value, value));
        }
      }
    }

    private static int Parse(string text)
    {
      return int.Parse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    public bool Contains(int value)
    {
      foreach (KeyValuePair<int, int> range in ranges)
      {
        if (value >= range.Key && value <= range.Value)
          return true;
      }
      return false;
    }

    /// <summary>
    /// How many numbers the set enumerates.
    /// </summary>
    public int TotalCount
    {
      get
      {
        int count = 0;
        foreach (KeyValuePair<int, int> range in ranges)
          count += range.Value - range.Key + 1;
        return count;
      }
    }

    /// <summary>
    /// Each range of the set as a set of its own, in the order given.
    /// </summary>
    public IEnumerable<IntegerIterator> SplitByRange()
    {
      foreach (KeyValuePair<int, int> range in ranges)
        yield return new IntegerIterator(range.Key, range.Value);
    }

    public IEnumerator<int> GetEnumerator()
    {
      foreach (KeyValuePair<int, int> range in ranges)
      {
        for (long value = range.Key; value <= range.Value; value++)
          yield return (int)value;
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
