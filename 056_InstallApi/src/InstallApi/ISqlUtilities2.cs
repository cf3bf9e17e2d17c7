/*
 * Declares two database operations: installing a devices table under a named schema, and creating
 * commands.
 */
using System;
using System.Data;

namespace InstallApi
{
    interface ISqlUtilities2
    {
        void InstallUdDevicesTable(String schema);
        IDbCommand CreateCommand();
    } // interface ISqlUtilities2
} // namespace InstallApi
