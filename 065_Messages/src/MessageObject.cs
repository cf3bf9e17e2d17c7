/*
 * A message instance bound to a DataSource and a header record; its property values live in an
 * optional ElementAccessor, which is null when the header names no element. One constructor starts
 * from a header index, one rebuilds a message from bytes produced by ToBytes (key first, then
 * element state), and one wraps an existing accessor for nested messages. GetProperty, SetProperty
 * and GetPropertyStatus all turn the name into a string index and run the same checks before
 * delegating to the accessor. ToBytes writes the header key and then the accessor state, the exact
 * layout the byte constructor reads.
 */
using  System;
using  Ace;

internal sealed class MessageObject : IMessage {
    private readonly DataSource dataSource;
    private readonly int headerIndex;
    private readonly ElementAccessor accessor;
    internal MessageObject(DataSource source, int index) {
        dataSource = source;
        headerIndex = index;
        MessageHeader header = new MessageHeader(source.GetDriver().GetTableView(index));
        int elementIndex = header.GetElement();
        
        // An element index of 0 means the message has no element, so every property call on it
        // throws ArgumentException.
        accessor = elementIndex == 0 ? null : ElementAccessor.Create(source, header.GetElement());
    }
    internal MessageObject(DataSource source, byte[] data) {
        dataSource = source;
        TableProtocolDriver driver = dataSource.GetDriver();
        using (System.IO.MemoryStream stream = new System.IO.MemoryStream(data)) {
            ulong key = ElementAccessor.ReadKey(stream);
            // The key read first selects the header; a negative result means no header has that
            // key and the data is rejected.
            headerIndex = IndexTable.FindByKey(driver, key);
            if (headerIndex < 0) throw new System.ArgumentException(ErrorMessages2.xu());
            MessageHeader header = new MessageHeader(source.GetDriver().GetTableView(headerIndex));
            if (header.GetElement() != 0) accessor = ElementAccessor.Create(source, header.GetElement(), stream);
            // Bytes left after the element state is read make the data invalid, so input must be
            // consumed exactly.
            if (stream.Position < stream.Length) throw new InternalErrorException(12723981);
        }
    }
    internal MessageObject(DataSource source, int index, ElementAccessor elementAccessor) {
        dataSource = source;
        headerIndex = index;
        accessor = elementAccessor;
    }
    IMessageFactory IMessage.Factory {
        get { return dataSource; }
    }
    int IMessage.Count {
        // Count is always 0; setting 0 is accepted and ignored, any other value throws.
        get { return 0; }
        set {
            if (value != 0) throw new System.ArgumentException(ErrorMessages2.xr());
        }
    }
    IMessageInfo IMessage.Info {
        get { return new MessageInfoView(dataSource.GetDriver(), headerIndex); }
    }
    bool IMessage.Valid {
        get { 
            MessageHeader header = new MessageHeader(dataSource.GetDriver().GetTableView(headerIndex));
            // Valid only when the data source matches the header's condition and, if an accessor
            // exists, its element 0 at index 0 passes IsElementValid.
            return dataSource.Matches(header.GetCondition()) && (accessor == null || accessor.IsElementValid(0, 0));
        }
    }
    internal DataSource GetFactory() {
        return dataSource;
    }
    internal bool IsEmpty() {
        MessageHeader header = new MessageHeader(dataSource.GetDriver().GetTableView(headerIndex));
        return header.GetFlags().IsEmpty();
    }
    object IMessage.GetProperty(string name, int index, object type) {
        int nameIndex = dataSource.GetDriver().FindStringIndex(name);
        // FindStringIndex returns 0 for a name it does not know, which is reported as an
        // ArgumentNullException.
        if (nameIndex == 0) throw new System.ArgumentNullException(ErrorMessages2.xc(), StringTable.we(126759647));
        if (accessor == null) throw new System.ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessages2.xp(), name));
        if (!accessor.IsFirst(nameIndex)) throw new System.ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessages2.xp(), name));
        if (!accessor.IsIndexInRange(nameIndex, index)) throw new System.IndexOutOfRangeException(string.Format(ErrorMessages2.xm(), name, index));
        // Checks run in a fixed order: accessor present, IsFirst, index in range, then whether the
        // element accepts the requested type.
        if (!accessor.MatchElement(nameIndex, type)) throw new System.NotSupportedException(ErrorMessages2.xr());
        TableProtocolDriver driver;
        object value = accessor.GetElement(nameIndex, index);
        ElementAccessor nested = value as ElementAccessor;
        // A nested accessor means the property is itself a message: its element header is resolved
        // (an Alias is followed one step through ScalarElement), its count locates the message
        // index, and the result wraps the nested accessor.
        if (nested != null) {
            int messageIndex;
            int elementIndex = accessor.ResolveOffset(nameIndex);
            driver = dataSource.GetDriver();
            ElementHeader element = new ElementHeader(driver.GetTableView(elementIndex));
            if (element.GetKind() == ValueKind.Alias) {
                ScalarElement scalar = new ScalarElement(driver.GetTableView(element.GetOffset()));
                element = new ElementHeader(driver.GetTableView(scalar.GetFirstIndex()));
            }
            if (element.GetCount() == 0) {
                throw new InternalErrorException(12780802);
            }
            messageIndex = IndexTable.FindIndex(driver, element.GetCount());
            if (messageIndex <= 0) {
                throw new InternalErrorException(12780803);
            }
            return new MessageObject(dataSource, messageIndex, nested);
        }
        // Null is returned as is; any other value is converted in place through TryGetElement, and
        // a failed conversion throws InvalidCastException.
        if (value != null && !accessor.TryGetElement(nameIndex, type, ref value)) throw new System.InvalidCastException(ErrorMessages2.xs());
        return value;
    }
    void IMessage.SetProperty(string name, int index, object value) {
        int nameIndex = dataSource.GetDriver().FindStringIndex(name);
        if (nameIndex == 0) throw new System.ArgumentNullException(ErrorMessages2.xc(), StringTable.we(126759647));
        if (accessor == null) throw new System.ArgumentException(string.Format(string.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessages2.xp(), name), name));
        if (!accessor.IsFirst(nameIndex)) throw new System.ArgumentException(string.Format(string.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessages2.xp(), name), name));
        if (!accessor.IsIndexInRange(nameIndex, index)) throw new System.IndexOutOfRangeException(string.Format(ErrorMessages2.xm(), name, index));
        MessageObject other = value as MessageObject;
        if (other != null) {
            // Messages flagged empty cannot be stored; otherwise the message's accessor, not the
            // message object, is what gets passed to SetElement.
            if (other.IsEmpty()) throw new System.ArgumentException(ErrorMessages2.xo(), StringTable.we(126759648));
            value = other.accessor;
            if (value == null) throw new InternalErrorException(12724480);
            if (!accessor.MatchElement(nameIndex, value)) throw new System.ArgumentException(ErrorMessages2.xr(), StringTable.we(126759659));
        } else if (!accessor.TryGetElementValue(nameIndex, ref value)) throw new System.ArgumentException(ErrorMessages2.xr(), StringTable.we(126759678));
        accessor.SetElement(nameIndex, index, value);
    }
    PropertyStatus IMessage.GetPropertyStatus(string name, int index) {
        int nameIndex = dataSource.GetDriver().FindStringIndex(name);
        if (nameIndex == 0) throw new System.ArgumentNullException(ErrorMessages2.xc(), StringTable.we(126759647));
        if (accessor == null) throw new System.ArgumentException(string.Format(string.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessages2.xp(), name), name));
        if (!accessor.IsFirst(nameIndex)) throw new System.ArgumentException(string.Format(string.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessages2.xp(), name), name));
        if (!accessor.IsIndexInRange(nameIndex, index)) throw new System.IndexOutOfRangeException(string.Format(ErrorMessages2.xm(), name, index));
        // Only Invalid or No_error is returned here; the checks above throw for unknown names,
        // missing elements or out-of-range indexes.
        return !accessor.IsElementValid(nameIndex, index) ? PropertyStatus.Invalid : PropertyStatus.No_error;
    }
    internal byte[] ToBytes() {
        MessageHeader header = new MessageHeader(dataSource.GetDriver().GetTableView(headerIndex));
        // A header key of 0 cannot be serialized, and neither can state that fails ValidateAll;
        // both return null rather than throw.
        if (header.GetKey() == 0) return null;
        if (accessor != null && !accessor.ValidateAll()) return null;
        using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) {
            ElementAccessor.WriteKey(stream, header.GetKey());
            if (accessor != null) accessor.Save(stream);
            return stream.ToArray();
        }
    }
}
