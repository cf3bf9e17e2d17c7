/*
 * Decodes one message into labelled status entries, using the loader's definition for the message
 * id to learn each field's title, type, status code and label. Positional accessors walk the
 * entries in dictionary order and count only those with a positive status, stopping at the first
 * entry reported as done. Name lookups compare labels with the upper-cased text of a resolved
 * prefix plus the name. The timestamp is built from named fields and borrows the parent's year
 * when this record lacks one. The key joins a base field with the numbered fields 2 to 7.
 */
using System;
using System.Collections.Generic;

using Ace;

sealed class ParsedRecord
{
    /// <summary>
    /// Keyed by field title. Add throws on a duplicate title, and the catch in Load then drops that
    /// field.
    /// </summary>
    private Dictionary<string, StatusEntry> myEntries;
    private ResourceDefinitionLoader myLoader;
    private int myRank;
    private int myDepth;
    private ParsedRecord myParent;
    private int myFlags;

    public ParsedRecord(ResourceDefinitionLoader loader, IMessage message, int depth, EventOptions options, ParsedRecord parent)
    {
        myLoader = loader;
        Depth(depth);
        SetParent(parent);
        SetMode((int)options);
        myEntries = new Dictionary<string, StatusEntry>();
        // Load runs last so that the loader and the dictionary are already set when it fills
        // entries and rank.
        Load(message);
    }

    public int Rank()
    {
        return myRank;
    }

    public void Rank(int rank)
    {
        myRank = rank;
    }

    public int Depth()
    {
        return myDepth;
    }

    public void Depth(int depth)
    {
        myDepth = depth;
    }

    private ParsedRecord GetParent()
    {
        return myParent;
    }

    private void SetParent(ParsedRecord parent)
    {
        myParent = parent;
    }

    private void Load(IMessage message)
    {
        // An invalid message leaves the record empty, with rank 0 and no entries. The accessors
        // then return 0 or their fallback.
        if (!message.Valid)
        {
            return;
        }
        GroupDefinition group;
        object value;
        string id = message.Info.Id;
        group = null;
        try
        {
            // An unknown id throws from the indexer and ends loading with no entries.
            group = myLoader.definitions[id];
        }
        catch (Exception)
        {
            group = null;
            return;
        }
        Rank(group.Priority);
        if (group == null)
        {
            return;
        }
        foreach (FieldDescriptor field in group.Members.Values)
        {
            try
            {
                // Each property is read with the field's declared type. Bool and byte[] values are
                // kept as they are, and any other type must come back as a boxed int. A field
                // whose read or cast fails is silently left out.
                if (field.ValueType.Equals(typeof(bool)))
                {
                    value = (bool)message.GetProperty(field.Title, 0, field.ValueType);
                }
                else if (field.ValueType.Equals(typeof(byte[])))
                {
                    value = (byte[])message.GetProperty(field.Title, 0, field.ValueType);
                }
                else
                {
                    value = (int)message.GetProperty(field.Title, 0, field.ValueType);
                }
                // The field's Size becomes the status code, and its Name becomes the label that
                // name lookups compare against.
                myEntries.Add(field.Title, new StatusEntry((StatusCode)field.Size, value, field.Name));
            }
            catch (Exception)
            {
            }
        }
    }

    private int ValueAt(int position)
    {
        foreach (StatusEntry entry in myEntries.Values)
        {
            if (entry.IsDone())
            {
                break;
            }
            // Only entries with a positive status count toward the position. Example: statuses 0,
            // 2, 0, 3 and position 2 drop the count to 1 at the second entry and to 0 at the
            // fourth, returning the fourth entry's value.
            if ((int)entry.status > 0)
            {
                position--;
            }
            if (position == 0)
            {
                return (int)entry.payload;
            }
        }
        return 0;
    }

    private int StatusAt(int position)
    {
        foreach (StatusEntry entry in myEntries.Values)
        {
            if (entry.IsDone())
            {
                break;
            }
            if ((int)entry.status > 0)
            {
                position--;
            }
            if (position == 0)
            {
                return (int)entry.status;
            }
        }
        return 0;
    }

    private int ReadValue(string name, int fallback)
    {
        foreach (StatusEntry entry in myEntries.Values)
        {
            if (entry.IsDone())
            {
                break;
            }
            // Unlike FindEntry, this lookup stops at the first done entry, so labels after it fall
            // back to the default.
            if (entry.label.Equals((StringResolver.ResolveString(-296959817) + name).ToUpper()))
            {
                return (int)entry.payload;
            }
        }
        return fallback;
    }

    private StatusEntry FindEntry(string name)
    {
        foreach (StatusEntry entry in myEntries.Values)
        {
            if (entry.label.Equals((StringResolver.ResolveString(-296959817) + name).ToUpper()))
            {
                return entry;
            }
        }
        return null;
    }

    private string BuildKey()
    {
        string key = string.Empty;
        // With no base entry the key is empty. Otherwise suffixes 2 to 7 are always visited, a
        // placeholder is appended for each missing one, and trailing '.' characters are trimmed at
        // the end.
        StatusEntry entry = FindEntry(StringResolver.ResolveString(-296959857));
        if (entry == null)
        {
            return key;
        }
        key = key + entry.payload.ToString() + StringResolver.ResolveString(-296959847);
        for (int i = 2; i <= 7; i++)
        {
            entry = FindEntry(StringResolver.ResolveString(-296959855) + i.ToString());
            if (entry != null)
            {
                key = key + entry.payload.ToString() + StringResolver.ResolveString(-296959847);
            }
            else
            {
                key += StringResolver.ResolveString(-296959750);
            }
        }
        return key.TrimEnd(new char[] { '.' });
    }

    public string GetKey()
    {
        return BuildKey();
    }

    public int FirstValue()
    {
        return ValueAt(1);
    }

    public int SecondValue()
    {
        return ValueAt(2);
    }

    public int ThirdValue()
    {
        return ValueAt(3);
    }

    public int FourthValue()
    {
        return ValueAt(4);
    }

    public int FirstRawValue()
    {
        return StatusAt(1);
    }

    public int SecondRawValue()
    {
        return StatusAt(2);
    }

    public int ThirdRawValue()
    {
        return StatusAt(3);
    }

    public int FourthRawValue()
    {
        return StatusAt(4);
    }

    public int Flags()
    {
        return myFlags;
    }

    public void SetMode(int flags)
    {
        myFlags = flags;
    }

    public DateTime GetTimestamp()
    {
        int year = ReadValue(StringResolver.ResolveString(-296951680), 1900);
        // 1900 is the fallback for a missing year field, so the parent's year is borrowed in that
        // case; a real year of 1900 is treated the same way. Month and day default to 1 so that
        // the DateTime stays valid.
        if (year == 1900 && GetParent() != null)
        {
            year = GetParent().GetTimestamp().Year;
        }
        int month = ReadValue(StringResolver.ResolveString(-296951657), 1);
        int day = ReadValue(StringResolver.ResolveString(-296951573), 1);
        int hour = ReadValue(StringResolver.ResolveString(-296951583), 0);
        int minute = ReadValue(StringResolver.ResolveString(-296951564), 0);
        int second = ReadValue(StringResolver.ResolveString(-296951607), 0);
        return new DateTime(year, month, day, hour, minute, second);
    }
} // ParsedRecord
