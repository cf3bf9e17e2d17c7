/*
 * Exception whose message is a localized text from the application resources.
 */
using System;
using GUIClient.Properties;

namespace GUIClient.CommonUsers
{
    class CommonUsersLongBusyException : Exception
    {
        internal CommonUsersLongBusyException() : base(Resources.ErrorCommonUsersLongBusy)
        {
        }
    }
}
