using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

namespace IXRIREL.Log
{
    /// <summary>
    /// The toolbar's event filter: builds the query for the HourCounter ids of a panel's events in
    /// the date range, narrowed by each criterion set; newest first.
    /// </summary>
    internal sealed class FilterEventParams
    {
        private readonly TypeMaker typeMaker;

        private DateTime date1 = DateTime.MinValue;
        private DateTime date2 = DateTime.MaxValue;
        private int? userId;
        private int? cardType;
        private int? cardNumber;
        private ICollection<int> eventIds;
        private ICollection<int> excludedEventIds;

        public FilterEventParams(TypeMaker typeMaker)
        {
            this.typeMaker = typeMaker;
        }

        public void SetDate1(DateTime value)
        {
            date1 = value;
        }

        public void SetDate2(DateTime value)
        {
            date2 = value;
        }

        public void SetUserId(int value)
        {
            userId = value;
        }

        /// <summary>
        /// Events of the named EventId_Tp value only.
        /// </summary>
        public void SetEvent(string name)
        {
            eventIds = new[] { Convert.ToInt32(Enum.Parse(typeMaker.GetDefType("EventId_Tp"), name)) };
        }

        /// <summary>
        /// Events whose EventId_Tp name contains the text, ignoring case.
        /// </summary>
        public void SetEventText(string text)
        {
            var type = typeMaker.GetDefType("EventId_Tp");
            eventIds = Enum.GetNames(type)
                .Where(n => n.IndexOf(text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(n => Convert.ToInt32(Enum.Parse(type, n)))
                .ToList();
        }

        public void SetCardType(string name)
        {
            cardType = Convert.ToInt32(Enum.Parse(typeMaker.GetDefType("CardType_tp"), name));
        }

        public void SetCardNumber(int value)
        {
            cardNumber = value;
        }

        /// <summary>
        /// Events of the given label (user interface) only; the empty label stands for events no
        /// label classifies.
        /// </summary>
        public void SetUserInterface(string label)
        {
            if (string.IsNullOrEmpty(label))
            {
                excludedEventIds = LabelHelper.GetEventIds(null);
                return;
            }
            var ids = LabelHelper.GetEventIds(label);
            eventIds = eventIds == null ? ids : eventIds.Intersect(ids).ToList();
        }

        public IEnumerable<int> Build(IDbConnection connection, int panelId)
        {
            using (var command = connection.CreateCommand())
            {
                var sql = new StringBuilder(
                    @"SELECT DISTINCT [LOGS_DESC1].[HourCounter] FROM [LogsDesc1] AS LOGS_DESC1 " +
                    @"INNER JOIN [LogsDesc2] AS LOGS_DESC2 ON (LOGS_DESC1.panelId_FK = LOGS_DESC2.panelId_FK " +
                    @"AND LOGS_DESC1.eventTime = LOGS_DESC2.eventTime AND LOGS_DESC1.CardCnt = LOGS_DESC2.CardCnt) " +
                    @"WHERE [LOGS_DESC1].[panelId_FK] = @panelId " +
                    @"AND [LOGS_DESC1].[eventTime] >= @date1 AND [LOGS_DESC1].[eventTime] <= @date2");
                command.AddParameter(@"panelId", DbType.Int32).Value = panelId;
                command.AddParameter(@"date1", DbType.DateTime).Value = date1;
                command.AddParameter(@"date2", DbType.DateTime).Value = date2;

                if (userId.HasValue)
                {
                    sql.Append(@" AND [LOGS_DESC2].[userId] = @userId");
                    command.AddParameter(@"userId", DbType.Int32).Value = userId.Value;
                }
                if (cardType.HasValue)
                {
                    sql.Append(@" AND [LOGS_DESC1].[cardtype] = @cardType");
                    command.AddParameter(@"cardType", DbType.Int32).Value = cardType.Value;
                }
                if (cardNumber.HasValue)
                {
                    sql.Append(@" AND [LOGS_DESC1].[cardNumber] = @cardNumber");
                    command.AddParameter(@"cardNumber", DbType.Int32).Value = cardNumber.Value;
                }
                if (eventIds != null)
                    AppendIdList(command, sql, @" AND [LOGS_DESC1].[eventId_FK] IN ({0})", @"event", eventIds);
                if (excludedEventIds != null && excludedEventIds.Count > 0)
                    AppendIdList(command, sql, @" AND [LOGS_DESC1].[eventId_FK] NOT IN ({0})", @"other", excludedEventIds);

                sql.Append(@" ORDER BY [LOGS_DESC1].[HourCounter] DESC");
                command.CommandText = sql.ToString();

                var result = new List<int>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        result.Add(Convert.ToInt32(reader.GetValue(0)));
                }
                return result;
            }
        }

        /// <summary>
        /// One parameter per id; an empty list matches nothing.
        /// </summary>
        private static void AppendIdList(IDbCommand command, StringBuilder sql, string format, string prefix, IEnumerable<int> ids)
        {
            var names = new List<string>();
            foreach (var id in ids)
            {
                var name = prefix + names.Count;
                command.AddParameter(name, DbType.Int32).Value = id;
                names.Add(@"@" + name);
            }
            sql.AppendFormat(format, names.Count > 0 ? string.Join(@", ", names) : @"NULL");
        }
    }
}
