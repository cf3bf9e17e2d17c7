using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using UdPluginApi.Framework;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

namespace EvteTix.Log
{
    /// <summary>
    /// The conditions of the event log view, and the ids of the panel's events (gk_evts) that meet
    /// them, newest first.
    /// </summary>
    internal sealed class EventFilter
    {
        private readonly TypeMaker _typeMaker;
        private DateTime? _dateStart;
        private DateTime? _dateFinish;
        private int? _floor;
        private int? _cardNumber;
        private IEnumerable<int> _eventCodes;
        private IEnumerable<int> _eventTypes;

        public EventFilter(TypeMaker typeMaker)
        {
            _typeMaker = typeMaker;
        }

        public void FilterDateStart(DateTime start)
        {
            _dateStart = start;
        }

        public void FilterDateFinish(DateTime finish)
        {
            _dateFinish = finish;
        }

        /// <summary>
        /// Events of one entity (gk_evts.evt_eid, shown as the alias column).
        /// </summary>
        public void FilterFloor(int floor)
        {
            _floor = floor;
        }

        public void FilterCardNumber(int card)
        {
            _cardNumber = card;
        }

        /// <summary>
        /// Events whose name is exactly the given one.
        /// </summary>
        public void FilterEvtName(string name)
        {
            AddEventCodes(Match(DbSelectCommands.DevicetypeCmd, n => string.Equals(n, name, StringComparison.CurrentCultureIgnoreCase)));
        }

        /// <summary>
        /// Events whose name contains the given text.
        /// </summary>
        public void FilterEvent(string text)
        {
            AddEventCodes(Match(DbSelectCommands.DevicetypeCmd, n => n.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0));
        }

        public void FilterEventTypeName(string name)
        {
            _eventTypes = Match(DbSelectCommands.EventtypeCmd, n => string.Equals(n, name, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Events of the given status.
        /// </summary>
        public void FilterEventCode(string status)
        {
            AddEventCodes(EventStatus.GetEventCodes(status).ToList());
        }

        public IEnumerable<int> GetEvents(IUdDbConnectionFactory dbConnectionFactory, int panelId)
        {
            var ids = new List<int>();
            // An empty list of codes or types matches no event.
            if ((_eventCodes != null && !_eventCodes.Any()) || (_eventTypes != null && !_eventTypes.Any()))
                return ids;

            using (var cn = dbConnectionFactory.CreateConnection())
            using (var cmd = cn.CreateCommand())
            {
                var sql = new StringBuilder("SELECT evt_id FROM gk_evts WHERE evt_rid = @rid");
                cmd.AddParameter("rid", DbType.Int32).Value = panelId;
                if (_dateStart.HasValue)
                {
                    sql.Append(" AND evt_date >= @dateStart");
                    cmd.AddParameter("dateStart", DbType.DateTime).Value = _dateStart.Value;
                }
                if (_dateFinish.HasValue)
                {
                    sql.Append(" AND evt_date <= @dateFinish");
                    cmd.AddParameter("dateFinish", DbType.DateTime).Value = _dateFinish.Value;
                }
                if (_floor.HasValue)
                {
                    sql.Append(" AND evt_eid = @floor");
                    cmd.AddParameter("floor", DbType.Int32).Value = _floor.Value;
                }
                if (_cardNumber.HasValue)
                {
                    sql.Append(" AND evt_card = @card");
                    cmd.AddParameter("card", DbType.Int32).Value = _cardNumber.Value;
                }
                AppendIn(cmd, sql, "evt_code", _eventCodes);
                AppendIn(cmd, sql, "evt_d1", _eventTypes);
                sql.Append(" ORDER BY evt_date DESC, evt_id DESC");
                cmd.CommandText = sql.ToString();

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                        ids.Add(Convert.ToInt32(reader.GetValue(0)));
                }
            }
            return ids;
        }

        private void AddEventCodes(IEnumerable<int> codes)
        {
            _eventCodes = _eventCodes == null ? codes : _eventCodes.Intersect(codes).ToList();
        }

        private IEnumerable<int> Match(string typeName, Func<string, bool> test)
        {
            var type = _typeMaker.GetDefType(typeName);
            return Enum.GetNames(type).Where(test).Select(n => Convert.ToInt32(Enum.Parse(type, n))).Distinct().ToList();
        }

        private static void AppendIn(IDbCommand cmd, StringBuilder sql, string column, IEnumerable<int> values)
        {
            if (values == null)
                return;
            var names = new List<string>();
            foreach (var value in values)
            {
                var name = column + names.Count;
                cmd.AddParameter(name, DbType.Int32).Value = value;
                names.Add("@" + name);
            }
            sql.Append(" AND ").Append(column).Append(" IN (").Append(string.Join(", ", names)).Append(')');
        }
    }
}
