using System;
using System.Data;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

namespace GUIClient.CommonUsers
{
    /// <summary>
    /// Reads, on first use, the identifier the plug-ins table gives the application's own plug-in
    /// class (Program.ApplicationPlugin).
    /// </summary>
    internal sealed class ApplicationTypeId : IApplicationTypeId
    {
        private readonly IUdDbConnectionFactory appDbFactory;
        private readonly Lazy<int> value;

        internal ApplicationTypeId(IUdDbConnectionFactory appDbFactory)
        {
            this.appDbFactory = appDbFactory;
            this.value = new Lazy<int>(this.Read);
        }

        int IApplicationTypeId.Value => this.value.Value;

        private int Read()
        {
            using (IDbConnection connection = this.appDbFactory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT [ID] FROM $PLUGINS$ WHERE [CLASS] = @CLASS";
                command.AddParameter("@CLASS", DbType.Guid).Value = Program.ApplicationPlugin;
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }
    }
}
