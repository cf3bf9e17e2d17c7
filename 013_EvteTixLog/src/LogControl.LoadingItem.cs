namespace EvteTix.Log
{
    public partial class LogControl
    {
        private sealed partial class LoadingItem
        {
            /// <summary>
            /// The event status this item stands for.
            /// </summary>
            internal string GetItemCode()
            {
                return _code;
            }
        }
    }
}
