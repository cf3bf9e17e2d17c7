/*
 * Pairs an item with a formatter so that lists which show ToString display the formatter's text.
 * The formatter runs on every ToString call, so a null formatter makes ToString throw.
 */
namespace IXRIREL.Utilities
{
    public class Wrapper<T>
    {
        public delegate string Formater(T item);

        readonly T _item;
	    readonly Formater _format;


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
