// Joined from ZENBEZA's PropertyMap (038_Connection/src/PropertyMap.cs) as BraleNix's MessageControl: the
// flags of a status reply (PanelStatusSync.GetStatusFields, CreateDeviceRequest).
using System;
using System.Collections.Generic;

/// <summary>
/// A read-only view of the message properties whose Measure attribute is "Meta" and whose status at
/// index 0 is OK.
/// </summary>
internal sealed class MessageControl : IDictionary<string, bool>
{
    private readonly Ace.IMessage msg;
    private ICollection<string> keys;
    private ICollection<bool> values;
    private int count = -1;
    internal MessageControl(Ace.IMessage msg)
    {
        this.msg = msg;
    }
    #region IDictionary<String, Boolean> Members
    /// <summary>
    /// Keys, Values and Count are worked out once and cached through CompareExchange, so later
    /// property changes in the message are not seen.
    /// </summary>
    ICollection<string> IDictionary<string, bool>.Keys
    {
        get
        {
            if (null == this.keys)
            {
                System.Threading.Interlocked.CompareExchange(ref this.keys, new System.Collections.Generic.List<string>(this.EnumerateKeys()).AsReadOnly(), null);
            }
            return this.keys;
        }
    }
    ICollection<bool> IDictionary<string, bool>.Values
    {
        get
        {
            if (null == this.values)
            {
                List<bool> values = new List<bool>();
                foreach (string key in this.EnumerateKeys())
                {
                    values.Add(this.GetValue(key));
                }
                System.Threading.Interlocked.CompareExchange(ref this.values, values.AsReadOnly(), null);
            }
            return this.values;
        }
    }
    bool IDictionary<string, bool>.this[string key]
    {
        get
        {
            if (!this.ContainsKey(key))
            {
                throw new KeyNotFoundException();
            }
            return this.GetValue(key);
        }
        set
        {
            throw new NotSupportedException();
        }
    }
    void IDictionary<string, bool>.Add(string key, bool value)
    {
        throw new NotSupportedException();
    }
    bool IDictionary<string, bool>.ContainsKey(string key)
    {
        return this.ContainsKey(key);
    }
    bool IDictionary<string, bool>.Remove(string key)
    {
        throw new NotSupportedException();
    }
    bool IDictionary<string, bool>.TryGetValue(string key, out bool value)
    {
        value = false;
        if (!this.ContainsKey(key))
        {
            return false;
        }
        value = this.GetValue(key);
        return true;
    }
    #endregion
    #region ICollection<KeyValuePair<String, Boolean>> Members
    void ICollection<KeyValuePair<string, bool>>.Add(KeyValuePair<string, bool> item)
    {
        throw new NotSupportedException();
    }
    void ICollection<KeyValuePair<string, bool>>.Clear()
    {
        throw new NotSupportedException();
    }
    bool ICollection<KeyValuePair<string, bool>>.Contains(KeyValuePair<string, bool> item)
    {
        if (!this.ContainsKey(item.Key))
        {
            return false;
        }
        return this.GetValue(item.Key) == item.Value;
    }
    void ICollection<KeyValuePair<string, bool>>.CopyTo(KeyValuePair<string, bool>[] array, int arrayIndex)
    {
        if (null == array)
        {
            throw new ArgumentNullException("array");
        }
        // arrayIndex may equal Length only when there are no entries; an entry that would go past
        // the end throws ArgumentException.
        if (arrayIndex < 0 || arrayIndex > array.Length)
        {
            throw new ArgumentOutOfRangeException("arrayIndex");
        }
        using (IEnumerator<string> keys = this.EnumerateKeys().GetEnumerator())
        {
            while (keys.MoveNext())
            {
                if(arrayIndex >= array.Length)
                {
                    throw new ArgumentException("arrayIndex");
                }
                string key = keys.Current;
                array[arrayIndex++] = new KeyValuePair<string, bool>(key, this.GetValue(key));
            }
        }
    }
    int ICollection<KeyValuePair<string, bool>>.Count
    {
        get 
        {
            // -1 means not counted yet. A lost race still returns the count that another thread
            // stored.
            if (-1 == this.count)
            {
                int count = 0;
                using (IEnumerator<string> keys = this.EnumerateKeys().GetEnumerator())
                {
                    while (keys.MoveNext())
                    {
                        ++count;
                    }
                }
                System.Threading.Interlocked.CompareExchange(ref this.count, count, -1);
            }
            return this.count;
        }
    }
    bool ICollection<KeyValuePair<string, bool>>.IsReadOnly
    {
        get 
        {
            return true;
        }
    }
    bool ICollection<KeyValuePair<string, bool>>.Remove(KeyValuePair<string, bool> item)
    {
        throw new NotSupportedException();
    }
    #endregion
    #region IEnumerable<KeyValuePair<String, Boolean>> Members
    IEnumerator<KeyValuePair<string, bool>> IEnumerable<KeyValuePair<string, bool>>.GetEnumerator()
    {
        using (IEnumerator<string> keys = this.EnumerateKeys().GetEnumerator())
        {
            while (keys.MoveNext())
            {
                string key = keys.Current;
                yield return new KeyValuePair<string, bool>(key, this.GetValue(key));
            }
        }
    }
    #endregion
    #region IEnumerable Members
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return ((IEnumerable<KeyValuePair<string, bool>>)this).GetEnumerator();
    }
    #endregion
    private bool GetValue(string key)
    {
        // Values are always read at index 0 and cast to bool.
        return (bool)this.msg.GetProperty(key, 0, typeof(bool));
    }
    private IEnumerable<string> EnumerateKeys()
    {
        using (IEnumerator<Ace.IPropertyInfo> enumerator = this.msg.Info.Properties.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                Ace.IPropertyInfo pi = enumerator.Current;
                if (this.ContainsKey(pi.Id))
                {
                    yield return pi.Id;
                }
            }
        }
    }
    private bool ContainsKey(string key)
    {
        // A null key throws, so TryGetValue and ContainsKey reject null instead of returning
        // false.
        if (null == key)
        {
            throw new ArgumentNullException();
        }
        try
        {
            if (!"Meta".Equals(this.msg.Info.Properties[key].Attributes["Measure"]))
            {
                return false;
            }
            if (this.msg.GetPropertyStatus(key, 0) != Ace.PropertyStatus.Ok)
            {
                return false;
            }
            return true;
        }
        catch (System.ArgumentException)
        {
            return false;
        }
    }
}
