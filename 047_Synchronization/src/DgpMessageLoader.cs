/*
 * Loads a two-slot message for the current device unit from a database view and refuses every read
 * through RejectRead. The constructor only forwards the context, the device, a fixed channel-name
 * constant and the two callbacks to DeviceDataTask. LoadMessage sets the message count, runs one
 * query filtered by the unit number, and copies values from the first returned row into slot 1 and
 * then slot 2. Each slot is filled through the same sequence of named setters.
 */
using System;

using Ace;

internal sealed class DgpMessageLoader : DeviceDataTask
{
    // ----- Constructors ------------------------------------------------

    internal DgpMessageLoader (
        DeviceContext                                  deviceContext,
        Ace.Ats.AtsDgpDevice                           device,
        System.Action                                  anyAction,
        System.Action                                  action)
        : base (deviceContext,
                device,
                CSConstValue.CSDFLT_cSChnlNoMessageName,
                anyAction,
                action)
    {}

    // ----- Protected Methods -------------------------------------------

    protected internal override void LoadMessage (
        IMessage                                       message)
    {
        // The count is set before the query runs, so it is already 2 when the missing-row
        // exception below is thrown.
        message.Count = 2;

        using (System.Data.IDbCommand command = this.PanelConnectionGetCommand ())
        {
            command.CommandText = @"
                select tu,
                       stu
                  from uvu_tu_stu_w_overflow_vw
                 where unit_num = @p2";

            // The helper returns the parameter bound to "@p2", and assigning its Value restricts
            // the view to the current unit's rows.
            this.PanelConnectionAddRootNodeCriteriaGetUnitNum (command, "@p2").Value =
                this.PanelConnectionGetUnitNum ();

            using (System.Data.IDataReader reader = command.ExecuteReader())
            {
                // Only the first row is read. Any further rows for the same unit are ignored, and
                // an empty result stops the load with an exception before any slot is filled.
                if (reader.Read() == false)
                {
                    throw new InvalidOperationException ("Did not find system");
                }

                // Each call pairs a reader column with a setter name and a slot index. The "stu"
                // column feeds three different setters in each slot.
                this.PanelConnectionGetAndSetPIString (
                    reader,
                    "tu",
                    message,
                    "PanelConnectionSetTest",
                    1);
                this.PanelConnectionGetAndSetInt32 (
                    reader,
                    "stu",
                    message,
                    "PanelConnectionSetStu",
                    1);
                this.PanelConnectionGetAndSetInt32 (
                    reader,
                    "stu",
                    message,
                    "PanelConnectionSetDataType",
                    1);
                this.PanelConnectionGetAndSetInt32(
                    reader,
                    "stu",
                    message,
                    "PanelConnectionSetCulture",
                    1);
                this.PanelConnectionGetAndSetAsciiString (
                    reader,
                    "data_point_name",
                    message,
                    "PanelConnectionSetDataPointName",
                    1);
                this.PanelConnectionGetAndSetInt32(
                    reader,
                    null,
                    message,
                    "PanelConnectionSetDataPointNameFmt",
                    1);

                // Slot 2 repeats the slot 1 calls against the same reader row, so both slots are
                // given values from identical columns.
                this.PanelConnectionGetAndSetPIString (
                    reader,
                    "tu",
                    message,
                    "PanelConnectionSetTest",
                    2);
                this.PanelConnectionGetAndSetInt32 (
                    reader,
                    "stu",
                    message,
                    "PanelConnectionSetStu",
                    2);
                this.PanelConnectionGetAndSetInt32 (
                    reader,
                    "stu",
                    message,
                    "PanelConnectionSetDataType",
                    2);
                this.PanelConnectionGetAndSetInt32(
                    reader,
                    "stu",
                    message,
                    "PanelConnectionSetCulture",
                    2);
                this.PanelConnectionGetAndSetAsciiString (
                    reader,
                    "data_point_name",
                    message,
                    "PanelConnectionSetDataPointName",
                    2);
                this.PanelConnectionGetAndSetInt32(
                    reader,
                    null,
                    message,
                    "PanelConnectionSetDataPointNameFmt",
                    2);
            }
        }
    }

    protected internal override void RejectRead (
        IMessage                                       message
        )
    {
        // Reading is never supported for this task. RejectRead always throws, with the message
        // text looked up under the "NotApplicable" resource key.
        throw new InvalidOperationException (IXRIREL.Config.CultureResources.GetString ("NotApplicable"));

    }
}
