/*
 * Read-only metadata for one user property: id, description, hint, CLR Type, password flag,
 * default value and Ord.
 */
using System;

namespace UdPluginApi.Utilities.CommonUsers
{
    public interface IUdCommonUserProperty
    {
        int Identifier { get; }
        
        string Description { get; }

        string Hint { get; }

        Type Type { get; }

        bool Password { get; }

        object Default { get; }

        int Ord { get; }
    }
}
