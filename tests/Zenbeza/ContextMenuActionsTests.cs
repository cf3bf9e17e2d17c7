using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using Xunit;
using ZENBEZA.ConfigurationControl;

namespace Tests.Zenbeza
{
    /// <summary>
    /// 036's context-menu jobs (ContextMenuActions) on the SQL Server stand-in with the family's setup
    /// script (059 Scripts/1.0.sql): the schedule form (ScheduleBuilder, ScheduleForm and the grid joined
    /// from 045) with the schedule tables the builder reads (SCHEDULE, sched_period, which no script
    /// creates), and removing the zones' filters.
    /// </summary>
    public sealed class ContextMenuActionsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ZenbezaContextMenu" + Guid.NewGuid().ToString("N"));
        private readonly DbConnection connection;

        private sealed class FailureLog : IUdFailureLog
        {
            public bool LogOn => false;
            public void Write(string message) { }
        }

        public ContextMenuActionsTests()
        {
            Directory.CreateDirectory(folder);
            string database = Path.Combine(folder, "Zenbeza.db");
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "059_ZENBEZA", "Scripts", "1.0.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
            connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=ZENBEZA";
            connection.Open();
            Execute("CREATE TABLE [SCHEDULE] ([ID] [int], [SCHEDULE_NAME] [nvarchar](255), [GROUP_ID] [int])");
            Execute("CREATE TABLE [sched_period] ([SCHD_ID] [int], [GROUP_ID] [int], [start_Date] [int], [end_Date] [int], [start_time] [int], [end_time] [int], [running] [int])");
        }

        public void Dispose()
        {
            connection.Dispose();
            Directory.Delete(folder, true);
        }

        private void Execute(string sql)
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        private static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        /// <summary>
        /// A panel without schedules: the form lists only "no schedule" and shows its week (Monday first)
        /// and, switched, its month. Once the panel has a schedule, the form's first view reads the
        /// schedule's days from the device definitions (Entities.xml, in no part; null stands for its parser).
        /// </summary>
        [Fact]
        public void ScheduleFormShowsTheWeekAndMonthThenAScheduleStopsAtTheDeviceDefinitions()
        {
            Execute("INSERT INTO [SCHEDULE] (ID, SCHEDULE_NAME, GROUP_ID) VALUES (3, 'Office', 9)");
            using (IDbCommand command = connection.CreateCommand())
            {
                var actions = new ContextMenuActions(new FailureLog(), command, null, 1, null, null, null, false);
                string[] items = null, week = null;
                int monthRows = 0;
                object firstOfMonth = null;
                using (var timer = new Timer { Interval = 50 })
                {
                    timer.Tick += (sender, e) =>
                    {
                        Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                        if (form == null || items != null)
                        {
                            return;
                        }
                        items = Field<ToolStripComboBox>(form, "itemsComboBox").Items.Cast<object>().Select(i => i.ToString()).ToArray();
                        DataGridView grid = Field<DataGridView>(Field<UserControl>(form, "mScheduleGrid"), "dgvCalendar");
                        // The day row is shown as the grid formats it (the cells are blanked, the formatting shows the days from the week's Monday).
                        week = grid.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.FormattedValue)).ToArray();
                        Field<ToolStripComboBox>(form, "contextComboBox").SelectedIndex = 1;
                        monthRows = grid.Rows.Count;
                        firstOfMonth = grid.Rows[0].Cells[((int)DateTime.Today.AddDays(1 - DateTime.Today.Day).DayOfWeek + 6) % 7].Value;
                        form.Close();
                    };
                    timer.Start();
                    actions.ShowCalendar(1);
                }

                Assert.Equal(new[] { "NO_SCHEDULE" }, items);
                DateTime monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
                Assert.Equal(Enumerable.Range(0, 7).Select(d => monday.AddDays(d).Day.ToString()), week);
                Assert.Equal(6, monthRows);
                Assert.Equal(1, firstOfMonth);

                Execute("INSERT INTO [SCHEDULE] (ID, SCHEDULE_NAME, GROUP_ID) VALUES (4, 'Night', 1)");
                Execute("INSERT INTO [sched_period] VALUES (4, 1, 1, 31, 1, 12, 1)");
                Exception stop = Record.Exception(() => actions.ShowCalendar(1));
                Assert.IsType<NullReferenceException>(stop);
                Assert.Contains("PropertyCreator", stop.StackTrace);
                Assert.Empty(Application.OpenForms.Cast<Form>().Where(f => f.Modal));
            }
        }

        /// <summary>
        /// The schedule form's date range (SeasonalDateRange) of a period that is not running, its months
        /// still zero, holds no day.
        /// </summary>
        [Fact]
        public void DisabledScheduleDateRangeHoldsNoDay()
        {
            object range = Activator.CreateInstance(typeof(ContextMenuActions).Assembly.GetType("SeasonalDateRange", true));
            Assert.Equal(false, range.GetType().GetMethod("Contains").Invoke(range, new object[] { new DateTime(2024, 5, 6) }));
        }

        /// <summary>
        /// Removing the zones' filters asks first: Cancel changes nothing and raises no event; OK stops at
        /// the zone table, named by a culture resource (SQL_FireTable) that is in no part.
        /// </summary>
        [Fact]
        public void CleaningFiltersAsksFirstThenStopsAtTheZoneTablesResourceName()
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                int raised = 0;
                var actions = new ContextMenuActions(new FailureLog(), command, null, 1, null, null, changed => raised++, false);

                Answering(DialogResult.Cancel, () => actions.CleanFilters(new[] { 2, 5 }));
                Assert.Equal(0, raised);

                Exception stop = Record.Exception(() => Answering(DialogResult.OK, () => actions.CleanFilters(new[] { 2, 5 })));
                Assert.Contains("SQL_FireTable", stop.Message);
                Assert.Equal(0, raised);
            }
        }

        /// <summary>
        /// Runs an action while a timer answers the message box it opens.
        /// </summary>
        private static void Answering(DialogResult answer, Action action)
        {
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                    if (dialog != null)
                    {
                        dialog.DialogResult = answer;
                    }
                };
                timer.Start();
                action();
            }
        }
    }
}
