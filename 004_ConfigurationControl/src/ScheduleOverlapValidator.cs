// Joined from EvteTix 012 (RecurrenceValidator.cs) into the BraleNix family as ScheduleOverlapValidator, the name
// AtsDeviceConfigurator's schedule checks give it (Validate is 012's IsValidSelection); the property names and SQL are 012's.
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BraleNix.Config;
using ZalvaRel.Configuration;

internal sealed class ScheduleOverlapValidator : IDisposable
{
    private IDbCommand command;

    private PropertySpecDescriptor descriptor;

    private int inputId;

    private BraleNix.ConfigurationControl.Schedules.Entities.Schedule schedule;

    public ScheduleOverlapValidator(IDbCommand eCommand, PropertySpecDescriptor propertyDescriptor, int input, BraleNix.ConfigurationControl.Schedules.Entities.Schedule initialSchedule)
    {
        command = eCommand;
        descriptor = propertyDescriptor;
        inputId = input;
        SetSchedule(initialSchedule);
    }

    public BraleNix.ConfigurationControl.Schedules.Entities.Schedule GetSchedule()
    {
        return schedule;
    }

    public void SetSchedule(BraleNix.ConfigurationControl.Schedules.Entities.Schedule value)
    {
        schedule = value;
    }

    /// <summary>
    /// Only HttpCommand_N properties are checked; any other property, or a value of 0, is always
    /// accepted.
    /// </summary>
    public bool Validate(object value)
    {
        string getPropId = descriptor.GetPropId;
        Regex regex = new Regex("HttpCommand_\\d", RegexOptions.IgnoreCase);
        if (!regex.IsMatch(getPropId))
        {
            return true;
        }
        if ((int)value == 0)
        {
            return true;
        }
        int commandIndex;
        // Index comes from the property id text after its twelfth character; on a failed parse it
        // stays 0.
        int.TryParse(getPropId.Substring(12), out commandIndex);
        // Rejected when no ENABLED_COMMANDS row exists for this input and index.
        if (!ExistsInSchedule(command, inputId, commandIndex))
        {
            MessageBox.Show(null, CultureResources.GetString("ThisHttpCommandInUse"), CultureResources.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            return false;
        }
        _ = descriptor.pBag.AdditionlData.keyValuesList[0];
        // A nonzero command also needs the current schedule to be recurrent.
        if (!GetSchedule().IsRecurrent(null))
        {
            MessageBox.Show(null, CultureResources.GetString("ThisFailureStatusRequired"), CultureResources.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            return false;
        }
        return true;
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }

    public static bool ExistsInSchedule(IDbCommand eCommand, int inputId, int commandIndex)
    {
        // Values are formatted into the SQL text, so both must be integers.
        string command = string.Format("SELECT * FROM  ENABLED_COMMANDS WHERE INPUT_ID={0} AND COMMAND_INDEX={1}", 
		    inputId, commandIndex);
        return DBMgr.GetSingleValuesArray(eCommand, command).Count > 0;
    }
}
