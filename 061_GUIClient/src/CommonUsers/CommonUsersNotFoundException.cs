/*
 * Exception carrying the localized "user does not exist" message from the application resources.
 */
using System;
using GUIClient.Properties;

namespace GUIClient.CommonUsers
{
    class CommonUsersNotFoundException : Exception
    {
        internal CommonUsersNotFoundException() : base(Resources.CommonUserServiceErrorUserDoesNotExists)
        {
        }
    }
}
