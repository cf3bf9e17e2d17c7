using System;
using System.Collections.Generic;
using System.Data;
using EvteTix.Utilities;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

namespace EvteTix.Log
{
    /// <summary>
    /// Finds the configured names of the devices that events refer to, for the event descriptions.
    /// </summary>
    internal sealed class LogFinder
    {
        private readonly IUdDbConnectionFactory _dbConnectionFactory;
        private readonly int _panelId;
        private readonly Dictionary<KeyValuePair<ATSDevices, int>, string> _names = new Dictionary<KeyValuePair<ATSDevices, int>, string>();

        public LogFinder(IUdDbConnectionFactory dbConnectionFactory, int panelId)
        {
            _dbConnectionFactory = dbConnectionFactory;
            _panelId = panelId;
        }

        /// <summary>
        /// Name of the entity of the given type and id; empty when there is none. Each pair is read once.
        /// </summary>
        public string FindName(ATSDevices device, int index)
        {
            var key = new KeyValuePair<ATSDevices, int>(device, index);
            string name;
            if (_names.TryGetValue(key, out name))
                return name;

            using (var cn = _dbConnectionFactory.CreateConnection())
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandText = "SELECT ent_name FROM gk_ents WHERE ent_def_type = @type AND ent_id = @id";
                cmd.AddParameter("type", DbType.Int32).Value = (int)device;
                cmd.AddParameter("id", DbType.Int32).Value = index;
                var value = cmd.ExecuteScalar();
                name = value == null || value == DBNull.Value ? string.Empty : value.ToString();
            }

            _names.Add(key, name);
            return name;
        }
    }
}
