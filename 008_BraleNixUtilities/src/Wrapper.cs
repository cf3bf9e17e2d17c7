using System;

namespace BraleNix.Utilities
{
    /// <summary>
    /// Pairs an item with a formatter so list controls display the formatter's text; the formatter
    /// must not be null.
    /// </summary>
    public class Wrapper<T>
    {
        public delegate String Formater(T item);

        readonly private T _item;
        readonly private Formater _format;

        public Wrapper(T item, Formater format)
        {
            _item = item;
            _format = format;
        }

        public T Item
        {
            get { return _item; }
        }

        public override string ToString()
        {
            return _format(_item);
        }
    }
}
