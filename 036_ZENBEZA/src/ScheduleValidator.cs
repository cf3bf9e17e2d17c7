/*
 * Checks a value for a schedule-linked property, showing an error box and returning false when it
 * is rejected. Validate passes properties whose id does not match a pattern and values of zero;
 * otherwise it takes a schedule id from the property id, asks ScheduleExists whether the owner has
 * it, and then requires the held Schedule to be recurrent, so the constructor or SetSchedule must
 * supply one before that check.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZENBEZA.Config;
using ZENBEZA.ConfigurationControl.Schedules.Entities;
using ZalvaRel.Configuration;

internal sealed class ScheduleValidator : IDisposable
{
    private IDbCommand command;

    private PropertySpecDescriptor descriptor;

    private int ownerId;

    private Schedule schedule;

    public ScheduleValidator(IDbCommand command, PropertySpecDescriptor descriptor, int ownerId, Schedule schedule)
    {
        this.command = command;
        this.descriptor = descriptor;
        this.ownerId = ownerId;
        this.SetSchedule(schedule);
    }

    public Schedule GetSchedule()
    {
        return schedule;
    }

    public void SetSchedule(Schedule value)
    {
        schedule = value;
    }

    public bool Validate(object value)
    {
        string propertyId = descriptor.GetPropId;
        Regex pattern = new Regex(StringTable.GetString2(908974127), RegexOptions.IgnoreCase);
        if (!pattern.IsMatch(propertyId))
        {
            return true;
        }

        if ((int)value == 0)
        {
            return true;
        }

        int scheduleId;
        // The text after the first nine characters is the id; if it does not parse, scheduleId
        // stays 0.
        int.TryParse(propertyId.Substring(9), out scheduleId);

        if (!ScheduleExists(command, ownerId, scheduleId))
        {
            MessageBox.Show(CultureResources.GetString(StringTable.GetString2(908974138)), CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return false;
        }

        _ = descriptor.pBag.AdditionlData.keyValuesList[0];

        if (!this.GetSchedule().IsRecurrent(null))
        {
            MessageBox.Show(CultureResources.GetString(StringTable.GetString2(908974556)), CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return false;
        }

        return true;
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// True when the query built from the two ids returns at least one row.
    /// </summary>
    public static bool ScheduleExists(IDbCommand command, int ownerId, int scheduleId)
    {
        string query = string.Format(StringTable.GetString2(908974576), ownerId, scheduleId);
        return DBMgr.GetSingleValuesArray(command, query).Count > 0;
    }
}
