// Written: the grid editors SensorPropertyEditor names for a DGP controller's pages (assigned inputs, comm paths, assigned
// RAS, door readers, alarm control levels, door-controller macro logic, scheduled actions, region configuration, lift
// control levels, floor outputs and inputs), after 004's own NotifyingValueEditor/DialogValueEditor: each opens its page's
// dialog for the selected item and gives back the item's text read again after the dialog closes. The dialog shows the
// table and key the grid carries (SensorPropertyEditor's TTableData).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal abstract class ItemDialogEditor : UITypeEditorDisplay
{
    private readonly IUdFailureLog mFailLog;

    protected ItemDialogEditor()
    {
    }

    protected ItemDialogEditor(IUdFailureLog pFailLog)
    {
        mFailLog = pFailLog;
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context == null)
            return UITypeEditorEditStyle.None;

        return UITypeEditorEditStyle.Modal;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        PropBag lPb = (PropBag)context.Instance;
        TTableData lTT = lPb.AdditionlData;
        PropertySpecDescriptor lPSD = (PropertySpecDescriptor)context.PropertyDescriptor;
        int codeID = (int)lTT.keyValuesList[0];
        int dataID = Convert.ToInt32(lPSD.GetPropId);

        return Edit(lPb, lTT, codeID, dataID, mFailLog);
    }

    protected abstract string Edit(PropBag bag, TTableData table, int codeID, int dataID, IUdFailureLog failLog);

    /// <summary>
    /// Shows the dialog on the grid's table and key, then reads the item's text with a fresh cache.
    /// </summary>
    protected static string ShowAndRead(BasePropertyForm form, TTableData table, Func<TypeMaker, Dictionary<int, string>, string> read)
    {
        using (form)
        {
            form.SelectProperty(table.tableName, table.selectedFieldName);
            form.ShowDialog();
            return read(form.GetTypeMaker(), new Dictionary<int, string>());
        }
    }
}

internal sealed class AssignedInputData : ItemDialogEditor
{
    internal AssignedInputData() { }
    internal AssignedInputData(IUdFailureLog pFailLog) : base(pFailLog) { }

    protected override string Edit(PropBag bag, TTableData table, int codeID, int dataID, IUdFailureLog failLog)
    {
        return ShowAndRead(new ConfigDialog2(failLog, bag.PanelID, codeID, dataID, bag.DBCommand, bag.TypeEditor), table,
            (tm, cache) => ConfigDialog2.BuildLabelCache(bag.DBCommand, codeID, dataID, tm, cache));
    }
}

internal sealed class CommPathData : ItemDialogEditor
{
    internal CommPathData() { }
    internal CommPathData(IUdFailureLog pFailLog) : base(pFailLog) { }

    protected override string Edit(PropBag bag, TTableData table, int codeID, int dataID, IUdFailureLog failLog)
    {
        return ShowAndRead(new TabbedPropertiesDialog(failLog, bag.PanelID, codeID, dataID, bag.DBCommand, bag.TypeEditor), table,
            (tm, cache) => TabbedPropertiesDialog.LoadDescriptionText(bag.DBCommand, codeID, dataID));
    }
}

internal sealed class AssignedRasData : ItemDialogEditor
{
    internal AssignedRasData() { }
    internal AssignedRasData(IUdFailureLog pFailLog) : base(pFailLog) { }

    protected override string Edit(PropBag bag, TTableData table, int codeID, int dataID, IUdFailureLog failLog)
    {
        return ShowAndRead(new AssignedRasValueReader(failLog, bag.PanelID, codeID, dataID, bag.DBCommand, bag.TypeEditor), table,
            (tm, cache) => AssignedRasValueReader.GetValueText(bag.DBCommand, codeID, dataID, tm, cache));
    }
}

internal sealed class PanelSetupEditor : ItemDialogEditor
{
    internal PanelSetupEditor() { }
    internal PanelSetupEditor(IUdFailureLog pFailLog) : base(pFailLog) { }

    protected override string Edit(PropBag bag, TTableData table, int codeID, int dataID, IUdFailureLog failLog)
    {
        return ShowAndRead(new DoorReaderValueReader(failLog, bag.PanelID, codeID, dataID, bag.DBCommand, bag.TypeEditor), table,
            (tm, cache) => DoorReaderValueReader.GetValueText(bag.DBCommand, codeID, dataID, tm, cache));
    }
}

internal sealed class AlarmControlData : ItemDialogEditor
{
    internal AlarmControlData() { }
    internal AlarmControlData(IUdFailureLog pFailLog) : base(pFailLog) { }

    protected override string Edit(PropBag bag, TTableData table, int codeID, int dataID, IUdFailureLog failLog)
    {
        return ShowAndRead(new ConfigDialog(failLog, bag.PanelID, codeID, dataID, bag.DBCommand, bag.TypeEditor), table,
            (tm, cache) => ConfigDialog.LookupLabel(bag.DBCommand, codeID, dataID, cache));
    }
}

internal sealed class DoorMacroLogicData : ItemDialogEditor
{
    internal DoorMacroLogicData() { }
    internal DoorMacroLogicData(IUdFailureLog pFailLog) : base(pFailLog) { }

    protected override string Edit(PropBag bag, TTableData table, int codeID, int dataID, IUdFailureLog failLog)
    {
        using (var form = new DeviceSettingsForm(codeID, dataID, bag.DBCommand.Connection, bag.TypeMaker))
        {
            form.ShowDialog();
        }
        return DeviceSettingsForm.LookupCachedText(bag.DBCommand, codeID, dataID, bag.TypeMaker, new Dictionary<int, string>());
    }
}

internal sealed class DisplayEditor : ItemDialogEditor
{
    internal DisplayEditor() { }
    internal DisplayEditor(IUdFailureLog pFailLog) : base(pFailLog) { }

    protected override string Edit(PropBag bag, TTableData table, int codeID, int dataID, IUdFailureLog failLog)
    {
        return ShowAndRead(new ScheduledActionValueReader(failLog, bag.PanelID, codeID, dataID, bag.DBCommand, bag.TypeEditor), table,
            (tm, cache) => ScheduledActionValueReader.GetValueText(bag.DBCommand, codeID, dataID, tm, cache));
    }
}

internal sealed class NotifyingEditor : ItemDialogEditor
{
    internal NotifyingEditor() { }
    internal NotifyingEditor(IUdFailureLog pFailLog) : base(pFailLog) { }

    protected override string Edit(PropBag bag, TTableData table, int codeID, int dataID, IUdFailureLog failLog)
    {
        return ShowAndRead(new SelectionDialog(failLog, bag.PanelID, codeID, dataID, bag.DBCommand, bag.TypeEditor), table,
            (tm, cache) => SelectionDialog.GetCachedText(bag.DBCommand, codeID, dataID, tm, cache));
    }
}

internal sealed class LiftControlData : ItemDialogEditor
{
    internal LiftControlData() { }
    internal LiftControlData(IUdFailureLog pFailLog) : base(pFailLog) { }

    protected override string Edit(PropBag bag, TTableData table, int codeID, int dataID, IUdFailureLog failLog)
    {
        return ShowAndRead(new LiftValueReader(failLog, bag.PanelID, codeID, dataID, bag.DBCommand, bag.TypeEditor), table,
            (tm, cache) => LiftValueReader.GetValueText(bag.DBCommand, codeID, dataID, tm, cache));
    }
}

/// <summary>
/// The floor-output page: the floor is the grid's second key (SensorPropertyEditor adds it for floor items).
/// </summary>
internal sealed class AlarmEditor : ItemDialogEditor
{
    internal AlarmEditor() { }
    internal AlarmEditor(IUdFailureLog pFailLog) : base(pFailLog) { }

    protected override string Edit(PropBag bag, TTableData table, int codeID, int dataID, IUdFailureLog failLog)
    {
        int floorId = (int)table.keyValuesList[1];
        return ShowAndRead(new SubPanelForm(failLog, bag.PanelID, codeID, floorId, dataID, bag.DBCommand, bag.TypeEditor), table,
            (tm, cache) => SubPanelForm.LoadPanelLookup(bag.DBCommand, codeID, dataID, tm, cache));
    }
}

internal sealed class FloorInputData : ItemDialogEditor
{
    internal FloorInputData() { }
    internal FloorInputData(IUdFailureLog pFailLog) : base(pFailLog) { }

    protected override string Edit(PropBag bag, TTableData table, int codeID, int dataID, IUdFailureLog failLog)
    {
        return ShowAndRead(new FloorInputValueReader(failLog, bag.PanelID, codeID, dataID, bag.DBCommand, bag.TypeEditor), table,
            (tm, cache) => FloorInputValueReader.GetValueText(bag.DBCommand, codeID, dataID, tm, cache));
    }
}
