#region Using Directives

using System;
using System.Collections.Generic;
using UdPluginApi.Framework;

#endregion

namespace UdPluginApi.Utilities.C4
{
    /// <summary>
    /// Each plugin that wants to expose C4 users has to implement this interface.
    /// </summary>
    /// 
    public interface IUdC4UsersProvider
    {
        /// <summary>
        /// Gets master generator identifier.
        /// </summary>
        /// 
        Guid MasterGenerator { get; }

        /// <summary>
        /// Gets name prefix which is added to each C4 user name.
        /// </summary>
        /// 
        string NamePrefix { get; }

        /// <returns>
        /// Enumerable of C4 users, null to indicate device inaccessible.
        /// </returns>
        /// 
        IEnumerable<UdC4UserData> GetC4Users(IUdContext context);
    }
}
