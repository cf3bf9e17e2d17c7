// The other halves of DeviceConfigurator's partial classes, written from their uses in DeviceConfigurator.cs: the
// IConfigurationProcessor members DeviceConfigService calls (answered by the configurator's own ValidateDevices,
// GetExtraReports and ClearCommandRecords) and the members of its nested closure classes (DelegateCache, RowContext,
// EditorContext), as in BraleNix 004's AtsDeviceConfigurator.
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class DeviceConfigurator
{
    string IConfigurationProcessor.VerifyConfiguration()
    {
        return ValidateDevices();
    }

    List<ExtraReportDelegate> IConfigurationProcessor.GetExtraReportDelegates()
    {
        return GetExtraReports();
    }

    void IConfigurationProcessor.CompleteInitialization()
    {
        ClearCommandRecords();
    }

    private sealed partial class DelegateCache
    {
        /// <summary>
        /// A card byte that holds no data: a card of such bytes only is stored as an empty string.
        /// </summary>
        internal bool CheckByte(byte value)
        {
            return value == 0;
        }

        /// <summary>
        /// Address mode 1 keeps a fixed address; an empty mode is 2 (Process(PropertySpec...)), which assigns one.
        /// </summary>
        internal bool CheckInt(int mode)
        {
            return mode == 1;
        }

        // The schedule range selectors ValueConstraint.TryCompute calls with the stored source, the stored target and the
        // edited value.
        internal int FirstValue(Triple<int> values)
        {
            return values.GetFirst();
        }

        internal int SecondValue(Triple<int> values)
        {
            return values.GetSecond();
        }

        internal int ThirdValue(Triple<int> values)
        {
            return values.GetThird();
        }
    }

    private sealed partial class RowContext
    {
        /// <summary>
        /// Run by the device callback when a controller of type 5 becomes 8 or 10: its linked door's data goes.
        /// </summary>
        internal void Apply()
        {
            owner.ResetDeviceTables(itemIndex);
        }
    }

    private sealed partial class EditorContext
    {
        /// <summary>
        /// Refreshes the controller of a saved door page: the statement of ResetDeviceEntry, run on the command the
        /// page was saved with.
        /// </summary>
        internal void Apply(IDbCommand command)
        {
            command.Parameters.Clear();
            command.CommandText = StringTable.GetString2(908915654);
            command.AddParameter(StringTable.GetString2(908915711), DbType.Int32).Value = panelIndex;
            command.ExecuteNonQuery();
            command.Parameters.Clear();
        }
    }
}
