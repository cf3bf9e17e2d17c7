using System.Collections.Generic;
using System.Data;
using Components.Api.Infrastructure;
using Components.Api.Models;
using ZENBEZA.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>
/// Calendar event access for one panel that records changed schedules and special days.
/// </summary>
internal sealed class CalendarEventGateway : IMINETECCalendarEvent
{
   /// <summary>
   /// Builds the schedule info, actions and special day entries.
   /// </summary>
   readonly FunctionScheduleBuilder sd;

   /// <summary>
   /// Special day calendar store.
   /// </summary>
   readonly SpecialDayStore sdCal;

   /// <summary>
   /// Schedule store.
   /// </summary>
   readonly ScheduleService sdSchedule;

   /// <summary>
   /// Panel ID.
   /// </summary>
   readonly int panelId;

   /// <summary>
   /// Indexes of changed schedules.
   /// </summary>
   readonly List<int> sc;

   /// <summary>
   /// Indexes of changed special day calendars.
   /// </summary>
   readonly List<int> spc;

   /// <summary>
   /// TypeMaker of the panel.
   /// </summary>
   readonly TypeMaker typeMaker;

   /// <summary>
   /// A shared IDbConnection for executing SQL against the database.
   /// </summary>
   readonly IDbConnection db;

   /// <summary>
   /// When true, no change is accepted.
   /// </summary>
   readonly bool disable;

   /// <summary>
   /// Initializes an instance of the <see cref="CalendarEventGateway"/> class.
   /// </summary>
   public CalendarEventGateway(IUdFailureLog Log, int panelId, TypeMaker typeMaker, IDbConnection db, bool disable)
   {
      this.db = db;
      this.typeMaker = typeMaker;
      this.panelId = panelId;
      sd = new(Log, panelId, typeMaker, db);
      sdCal = new(Log, panelId, db);
      // The schedule store is built from the fields assigned above, so those assignments have to
      // stay before this line.
      sdSchedule = new(Log, PanelId(), GetConnection(), sd);
      sc = new();
      spc = new();
      this.disable = disable;
   }

   /// <summary>
   /// Gets the panel ID.
   /// </summary>
   public int PanelId()
   {
      return panelId;
   }

   /// <summary>
   /// Gets the TypeMaker.
   /// </summary>
   public TypeMaker GetTypeMaker()
   {
      return typeMaker;
   }

   /// <summary>
   /// Gets the database connection.
   /// </summary>
   public IDbConnection GetConnection()
   {
      return db;
   }

   /// <summary>
   /// Gets the indexes of changed schedules.
   /// </summary>
   public List<int> ChangedScheduleIds()
   {
      return sc;
   }

   /// <summary>
   /// Gets the indexes of changed special day calendars.
   /// </summary>
   public List<int> ChangedSpecialDayIds()
   {
      return spc;
   }

   /// <inheritdoc/>
   public Dictionary<int, ActionInfo> GetActionInfo()
   {
      return sd.BuildActions();
   }

   /// <inheritdoc/>
   public ScheduleInfo GetScheduleInfo()
   {
      return sd.BuildScheduleInfo();
   }

   /// <inheritdoc/>
   public Dictionary<int, Schedule> GetSchedules()
   {
      return sdSchedule.LoadSchedules();
   }

   /// <inheritdoc/>
   public bool DeleteSchedule(int index)
   {
      if (disable)
         return false;

      // The index is recorded before the store call, so it is tracked even when the delete fails.
      ChangedScheduleIds().Add(index);
      return sdSchedule.DeleteSchedule(index);
   }

   /// <inheritdoc/>
   public bool InsertSchedule(Schedule item)
   {
      if (disable)
         return false;

      ChangedScheduleIds().Add(item.Index);
      return sdSchedule.Save(item);
   }

   /// <inheritdoc/>
   public bool ModifySchedule(int index, Schedule item)
   {
      if (disable)
         return false;

      // A modify is a delete followed by an insert, and each call records its own index.
      // The insert is only attempted when the delete succeeded, and the outcome is returned.
      if (!DeleteSchedule(index))
         return false;
      return InsertSchedule(item);
   }

   /// <inheritdoc/>
   public bool DeleteSpecialDay(int index)
   {
      if (disable)
         return false;

      ChangedSpecialDayIds().Add(index);
      return sd.DeleteSpecialDay(index);
   }

   /// <inheritdoc/>
   public bool InsertSpecialDay(int index, string v)
   {
      if (disable)
         return false;

      ChangedSpecialDayIds().Add(index);
      return sd.SaveSpecialDay(v, index);
   }

   /// <inheritdoc/>
   public List<SpecialDayCalendar> GetSpecialDayCalendar()
   {
      return sdCal.GetSpecialDayCalendar();
   }

   /// <inheritdoc/>
   public bool ModifySpecialDayCalendar(SpecialDayCalendar item)
   {
      if (disable)
         return false;

      ChangedSpecialDayIds().Add(item.Index);
      return sdCal.ModifySpecialDayCalendar(item);
   }

   /// <summary>
   /// Removes the stored rows of the changed schedules and special days.
   /// </summary>
   public void SaveChanges()
   {
      if (disable)
         return;

      using IDbCommand cmd = GetConnection().CreateCommand();

      // schedule
      if (!ChangedScheduleIds().IsNullOrEmpty())
      {
         // The whole schedule matrix for the panel is cleared once whenever any schedule changed,
         // before the individual rows are deleted.
         DoorScheduleMatrix.ClearSchedule(cmd, PanelId());

         // A repeated index simply repeats the delete for that row.
         foreach (int item in ChangedScheduleIds())
            DeviceSqlHelper.DeleteDeviceRow(PanelId(), ZENBEZADevices.FunctionDefinitionScheduling, item, cmd);
      }

      // special day calendar
      if (!ChangedSpecialDayIds().IsNullOrEmpty())
      {
         foreach (int item in ChangedSpecialDayIds())
            DeviceSqlHelper.DeleteDeviceRow(PanelId(), ZENBEZADevices.FunctionDefinitionSpecialDayCalendar, item, cmd);
      }
   }
}
