/*
 * Defines a fixed catalogue of menu commands as nested MenuCommand subclasses, each also
 * implementing IUdCommandInfo for the host, and serves them from two lazily built static caches.
 * GetAllCommands publishes the array made by CreateCommands once. GetCommand builds a dictionary
 * keyed by Identifier from that same array plus two extra download instances. Each command decides
 * availability from the connection mode and the device state, and Execute forwards to one
 * CommandContext method. Sync and suppressed flags are set while the catalogue is built, and the
 * background transfer also rewrites its suppressed flag whenever its state check runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Classic.Utilities;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

internal abstract partial class MenuCommand
{
    /// <summary>
    /// Null until the first GetAllCommands call and never replaced afterwards, because the
    /// CompareExchange there writes only over null, so every caller gets the same instances.
    /// </summary>
    private static MenuCommand[] commands;

    /// <summary>
    /// Lookup by Identifier. It also holds the extra full and partial download instances that the commands
    /// array lacks.
    /// </summary>
    private static IDictionary<int, MenuCommand> commandsById;

    /// <summary>
    /// Only commands that do not override Identifier read this field, namely FullDownloadCommand and
    /// PartialDownloadCommand.
    /// </summary>
    private int identifier;

    private bool isSync;

    private bool suppressed;

    internal abstract string GetCaption();

    internal abstract void Execute(CommandContext context, object[] args);

    internal abstract bool IsAvailable(UdConnectionMode mode);

    internal abstract bool IsAvailable(UdDeviceState state);

    internal abstract bool IsExecutable();

    /// <summary>
    /// The value is the GetCommand dictionary key, so ids must be unique across the array and the
    /// two extra download instances.
    /// </summary>
    public virtual int Identifier
    {
        get
        {
            return this.identifier;
        }
    }

    /// <summary>
    /// Changes what Identifier returns only for classes that do not override it; both download
    /// classes depend on it for their ids.
    /// </summary>
    private void SetIdentifier(int value)
    {
        this.identifier = value;
    }

    /// <summary>
    /// Reports the value SetSync stored when the caches were built; both copies of each download
    /// report true.
    /// </summary>
    public bool IsSync
    {
        get
        {
            return this.isSync;
        }
    }

    private void SetSync(bool value)
    {
        this.isSync = value;
    }

    /// <summary>
    /// Non-virtual and always true, so a MenuCommand reference reads true for every command.
    /// Subclasses that declare IconEnabled return false only through IUdCommandInfo, or also
    /// through their own type when they use a hiding public member.
    /// </summary>
    public bool IconEnabled
    {
        get
        {
            return true;
        }
    }

    public bool Process
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Example: the configuration view has Process false but id 1, so this returns true; the
    /// command-control view, at id 2, gets true only if its interface Process is true.
    /// </summary>
    public bool DeactivationRequired
    {
        get
        {
            // Process is read through the interface so that an explicit Process in a subclass
            // counts; arm-all, disarm-all, restore point comparison, restore point, full upload, log upload and
            // background transfer return true. The
            // base Process is always false. A subclass without the interface would leave val null
            // and throw here.
            IUdCommandInfo val = this as IUdCommandInfo;
            // Ids 0 and 1 are the diagnostics and configuration view commands, which need deactivation whatever
            // Process says.
            return val.Process || val.Identifier == 0 || val.Identifier == 1;
        }
    }

    /// <summary>
    /// Virtual so a command can ask the host for a broader permission set;
    /// CommandControlViewCommand returns CommandAndControlViewAccess instead.
    /// </summary>
    public virtual UdComplexPermission ComplexPermissions
    {
        get
        {
            return UdComplexPermission.Default;
        }
    }

    /// <summary>
    /// Every command starts false and only BackgroundTransferCommand changes it afterwards. For the background transfer the value
    /// means something only after IsAvailable(UdDeviceState) has run.
    /// </summary>
    public bool IsSuppressed()
    {
        return this.suppressed;
    }

    /// <summary>
    /// Protected so a subclass can flip the flag from inside its own availability checks, as
    /// BackgroundTransferCommand does.
    /// </summary>
    protected void SetSuppressed(bool value)
    {
        this.suppressed = value;
    }

    /// <summary>
    /// Lock-free lazy publication: racing threads may each run CreateCommands, but only the first
    /// array is stored and the others are dropped. Each caller returns the stored array, so command
    /// state such as the suppressed flag is never split across copies.
    /// </summary>
    internal static MenuCommand[] GetAllCommands()
    {
        if (MenuCommand.commands == null)
        {
            Interlocked.CompareExchange<MenuCommand[]>(ref MenuCommand.commands, MenuCommand.CreateCommands(), null);
        }
        return MenuCommand.commands;
    }

    /// <summary>
    /// Resolves an id against every array command plus two extra download copies. Ids 7 and 9 give
    /// the array's downloads, 65543 and 65545 give the extra ones, and an id with no entry, such as
    /// 10, makes the indexer throw KeyNotFoundException.
    /// </summary>
    internal static MenuCommand GetCommand(int identifier)
    {
        // Read once into a local so the lookup below uses a single dictionary even if another
        // thread publishes between the null check and the indexer.
        IDictionary<int, MenuCommand> byId = MenuCommand.commandsById;
        if (byId == null)
        {
            List<MenuCommand> list = new List<MenuCommand>();
            // The dictionary holds the very array instances, not new ones, so a command reached by
            // id and one reached through GetAllCommands share state.
            list.AddRange(MenuCommand.GetAllCommands());

            // These are second full and partial download instances with ids that differ from 7 and 9, and
            // both are synchronous. Overriding Identifier in either class would give its two
            // instances the same id, and ToDictionary would then throw on the duplicate key.
            FullDownloadCommand fullDownload = new FullDownloadCommand();
            fullDownload.SetIdentifier(65543);
            fullDownload.SetSync(true);
            list.Add(fullDownload);

            PartialDownloadCommand partialDownload = new PartialDownloadCommand();
            partialDownload.SetIdentifier(65545);
            partialDownload.SetSync(true);
            list.Add(partialDownload);

            // CompareExchange returns the old field value. That is null when this thread
            // published, so ?? rereads the field and gets the new dictionary; otherwise the
            // winner's dictionary is used and this one is discarded.
            byId = Interlocked.CompareExchange<IDictionary<int, MenuCommand>>(
                ref MenuCommand.commandsById,
                list.ToDictionary((MenuCommand x) => x.Identifier),
                null) ?? MenuCommand.commandsById;
        }

        return byId[identifier];
    }

    /// <summary>
    /// The default accepts every device set, including null, because the argument is never read
    /// here.
    /// </summary>
    internal virtual bool IsAvailable(ATSDevices devices)
    {
        return true;
    }

    /// <summary>
    /// The list order is the order GetAllCommands returns. Ids in use are 0, 1, 2, 4, 5, 7, 9, 6,
    /// 8, 3, 11, 12, 13 and 14. Only the full and partial downloads, the full upload and the background transfer are synchronous.
    /// </summary>
    private static MenuCommand[] CreateCommands()
    {
        // Add order fixes the order GetAllCommands returns. Every command except
        // RestorePointCommand also gets an explicit SetSuppressed(false), which equals the field's
        // default anyway.
        List<MenuCommand> list = new List<MenuCommand>();

        DiagnosticsCommand diagnosticsCommand = new DiagnosticsCommand();
        diagnosticsCommand.SetSync(false);
        diagnosticsCommand.SetSuppressed(false);
        list.Add(diagnosticsCommand);

        ConfigurationViewCommand configurationViewCommand = new ConfigurationViewCommand();
        configurationViewCommand.SetSync(false);
        configurationViewCommand.SetSuppressed(false);
        list.Add(configurationViewCommand);

        CommandControlViewCommand commandControlViewCommand = new CommandControlViewCommand();
        commandControlViewCommand.SetSync(false);
        commandControlViewCommand.SetSuppressed(false);
        list.Add(commandControlViewCommand);

        LogViewCommand logViewCommand = new LogViewCommand();
        logViewCommand.SetSync(false);
        logViewCommand.SetSuppressed(false);
        list.Add(logViewCommand);

        FilteredLogViewCommand filteredLogViewCommand = new FilteredLogViewCommand();
        filteredLogViewCommand.SetSync(false);
        filteredLogViewCommand.SetSuppressed(false);
        list.Add(filteredLogViewCommand);

        // Both array downloads are synchronous too, so the array copy and the dictionary-only copy
        // differ only in id.
        FullDownloadCommand fullDownloadCommand = new FullDownloadCommand();
        // The full and partial downloads take their ids from here because they do not override Identifier.
        fullDownloadCommand.SetIdentifier(7);
        fullDownloadCommand.SetSync(true);
        fullDownloadCommand.SetSuppressed(false);
        list.Add(fullDownloadCommand);

        PartialDownloadCommand partialDownloadCommand = new PartialDownloadCommand();
        partialDownloadCommand.SetIdentifier(9);
        partialDownloadCommand.SetSync(true);
        partialDownloadCommand.SetSuppressed(false);
        list.Add(partialDownloadCommand);

        FullUploadCommand fullUploadCommand = new FullUploadCommand();
        fullUploadCommand.SetSync(true);
        fullUploadCommand.SetSuppressed(false);
        list.Add(fullUploadCommand);

        BackgroundTransferCommand backgroundTransferCommand = new BackgroundTransferCommand();
        backgroundTransferCommand.SetSync(true);
        backgroundTransferCommand.SetSuppressed(false);
        list.Add(backgroundTransferCommand);

        LogUploadCommand logUploadCommand = new LogUploadCommand();
        logUploadCommand.SetSync(false);
        logUploadCommand.SetSuppressed(false);
        list.Add(logUploadCommand);

        ArmAllCommand armAllCommand = new ArmAllCommand();
        armAllCommand.SetSync(false);
        armAllCommand.SetSuppressed(false);
        list.Add(armAllCommand);

        DisarmAllCommand disarmAllCommand = new DisarmAllCommand();
        disarmAllCommand.SetSync(false);
        disarmAllCommand.SetSuppressed(false);
        list.Add(disarmAllCommand);

        RestorePointComparisonCommand restorePointComparisonCommand = new RestorePointComparisonCommand();
        restorePointComparisonCommand.SetSync(false);
        restorePointComparisonCommand.SetSuppressed(false);
        list.Add(restorePointComparisonCommand);

        RestorePointCommand restorePointCommand = new RestorePointCommand();
        restorePointCommand.SetIdentifier(20);
        restorePointCommand.SetSync(false);
        list.Add(restorePointCommand);

        return list.ToArray();
    }

    /// <summary>
    /// Compares the raw enum value, so only modes 1 and 2 pass; any other value, including an
    /// undefined one cast to UdConnectionMode, is rejected.
    /// </summary>
    private static bool IsActiveMode(UdConnectionMode mode)
    {
        int value = (int)mode;
        return value == 1 || value == 2;
    }

    private static bool IsActiveState(UdDeviceState state)
    {
        // Only raw values 2 and 3 count as active. The full upload, log upload and background transfer accept 2 alone,
        // which is a narrower check.
        int value = (int)state;
        return value == 2 || value == 3;
    }

    /// <summary>
    /// Arm-all is offered only when both the connection mode and the device state are active. Its
    /// explicit Process is true, so DeactivationRequired is true for it.
    /// </summary>
    private sealed class ArmAllCommand : MenuCommand, IUdCommandInfo
    {
        public override int Identifier
        {
            get
            {
                return 11;
            }
        }

        /// <summary>
        /// Text and GetCaption read the same resource, so host and menu show the same label.
        /// </summary>
        public string Text
        {
            get
            {
                return LocalizedStrings.GetStringResource05();
            }
        }

        public string Hint
        {
            get
            {
                return LocalizedStrings.GetStringResource04();
            }
        }

        internal override string GetCaption()
        {
            return LocalizedStrings.GetStringResource05();
        }

        /// <summary>
        /// Forwards the caller's args unchanged. IsExecutable always returns true, so only the two
        /// IsAvailable overloads decide whether arm-all is offered.
        /// </summary>
        internal override void Execute(CommandContext context, object[] args)
        {
            context.RunArmAllScript(args);
        }

        internal override bool IsAvailable(UdDeviceState state)
        {
            return MenuCommand.IsActiveState(state);
        }

        internal override bool IsAvailable(UdConnectionMode mode)
        {
            return MenuCommand.IsActiveMode(mode);
        }

        internal override bool IsExecutable()
        {
            return true;
        }

        bool IUdCommandInfo.Process
        {
            get
            {
                return true;
            }
        }

        bool IUdCommandInfo.IconEnabled
        {
            get
            {
                return false;
            }
        }

        bool IUdCommandInfo.SchedulerEnabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Command-and-control action access is required, the same as for disarm-all.
        /// </summary>
        UdPermissionType IUdCommandInfo.Permission
        {
            get
            {
                return UdPermissionType.CommandAndControlActionsAccess;
            }
        }
    }

    /// <summary>
    /// The configuration view is available in every mode and state. Its id of 1 makes DeactivationRequired true even
    /// though its Process is false.
    /// </summary>
    private sealed class ConfigurationViewCommand : MenuCommand, IUdCommandInfo
    {
        public override int Identifier
        {
            get
            {
                return 1;
            }
        }

        public string Text
        {
            get
            {
                return LocalizedStrings.GetStringResource74();
            }
        }

        public string Hint
        {
            get
            {
                return LocalizedStrings.GetStringResource73();
            }
        }

        /// <summary>
        /// A public member that hides the base Process with the same false value; because the class
        /// lists IUdCommandInfo, the interface maps to this member rather than the base one.
        /// </summary>
        public bool Process
        {
            get
            {
                return false;
            }
        }

        bool IUdCommandInfo.SchedulerEnabled
        {
            get
            {
                return false;
            }
        }

        UdPermissionType IUdCommandInfo.Permission
        {
            get
            {
                return UdPermissionType.None;
            }
        }

        internal override string GetCaption()
        {
            return LocalizedStrings.GetStringResource74();
        }

        /// <summary>
        /// Ignores args entirely; ShowConfigurationView receives nothing from the caller.
        /// </summary>
        internal override void Execute(CommandContext context, object[] args)
        {
            context.ShowConfigurationView();
        }

        internal override bool IsAvailable(UdConnectionMode mode)
        {
            return true;
        }

        internal override bool IsAvailable(UdDeviceState state)
        {
            return true;
        }

        internal override bool IsExecutable()
        {
            return true;
        }
    }

    private sealed partial class CommandControlViewCommand : MenuCommand, IUdCommandInfo
    {
        /// <summary>
        /// With id 2, DeactivationRequired stays tied to this command's Process, since only ids 0
        /// and 1 force it true.
        /// </summary>
        public override int Identifier
        {
            get
            {
                return 2;
            }
        }

        public string Text
        {
            get
            {
                return LocalizedStrings.GetStringResource10();
            }
        }

        public string Hint
        {
            get
            {
                return LocalizedStrings.GetStringResource11();
            }
        }

        /// <summary>
        /// A public member is enough for the interface mapping; unlike arm-all's explicit
        /// implementation, it is also readable on the class type.
        /// </summary>
        public bool SchedulerEnabled
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces the base Default, so the host sees a view-access requirement for this command.
        /// </summary>
        public override UdComplexPermission ComplexPermissions
        {
            get
            {
                return UdComplexPermission.CommandAndControlViewAccess;
            }
        }
    }

    private sealed class RestorePointCommand : MenuCommand, IUdCommandInfo
    {
        public override int Identifier
        {
            get
            {
                return 14;
            }
        }

        public string Text
        {
            get
            {
                return LocalizedStrings.GetStringResource14();
            }
        }

        public string Hint
        {
            get
            {
                return LocalizedStrings.GetStringResource13();
            }
        }

        internal override string GetCaption()
        {
            return LocalizedStrings.GetStringResource14();
        }

        /// <summary>
        /// Passes args on unchanged; the command itself checks nothing beyond availability.
        /// </summary>
        internal override void Execute(CommandContext context, object[] args)
        {
            context.CreateRestorePoint(args);
        }

        /// <summary>
        /// Same pair of checks as arm-all, disarm-all and the comparison: the state must be raw 2
        /// or 3 and, through the other overload, the mode must be raw 1 or 2.
        /// </summary>
        internal override bool IsAvailable(UdDeviceState state)
        {
            return MenuCommand.IsActiveState(state);
        }

        internal override bool IsAvailable(UdConnectionMode mode)
        {
            return MenuCommand.IsActiveMode(mode);
        }

        internal override bool IsExecutable()
        {
            return true;
        }

        bool IUdCommandInfo.Process
        {
            get
            {
                return true;
            }
        }

        bool IUdCommandInfo.IconEnabled
        {
            get
            {
                return false;
            }
        }

        bool IUdCommandInfo.SchedulerEnabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Browsing panel data is required here, whereas RestorePointComparisonCommand requires no
        /// permission.
        /// </summary>
        UdPermissionType IUdCommandInfo.Permission
        {
            get
            {
                return UdPermissionType.BrowsePanelDataAccess;
            }
        }
    }

    private sealed partial class LogViewCommand : MenuCommand, IUdCommandInfo
    {
        /// <summary>
        /// Id 4 is the key GetCommand uses to find this view, and it must stay distinct from the
        /// filtered view's 5.
        /// </summary>
        public override int Identifier
        {
            get
            {
                return 4;
            }
        }

        public string Text
        {
            get
            {
                return LocalizedStrings.GetStringResource28();
            }
        }

        public string Hint
        {
            get
            {
                return LocalizedStrings.GetStringResource29();
            }
        }
    }

    private sealed class DisarmAllCommand : MenuCommand, IUdCommandInfo
    {
        /// <summary>
        /// Mirrors ArmAllCommand in availability, Process, IconEnabled, scheduling and permission;
        /// it differs only in id, strings and the script Execute runs.
        /// </summary>
        public override int Identifier
        {
            get
            {
                return 12;
            }
        }

        public string Text
        {
            get
            {
                return LocalizedStrings.GetStringResource32();
            }
        }

        public string Hint
        {
            get
            {
                return LocalizedStrings.GetStringResource31();
            }
        }

        internal override string GetCaption()
        {
            return LocalizedStrings.GetStringResource32();
        }

        internal override void Execute(CommandContext context, object[] args)
        {
            context.RunDisarmAllScript(args);
        }

        internal override bool IsAvailable(UdDeviceState state)
        {
            return MenuCommand.IsActiveState(state);
        }

        internal override bool IsAvailable(UdConnectionMode mode)
        {
            return MenuCommand.IsActiveMode(mode);
        }

        internal override bool IsExecutable()
        {
            return true;
        }

        bool IUdCommandInfo.Process
        {
            get
            {
                return true;
            }
        }

        bool IUdCommandInfo.IconEnabled
        {
            get
            {
                return false;
            }
        }

        bool IUdCommandInfo.SchedulerEnabled
        {
            get
            {
                return true;
            }
        }

        UdPermissionType IUdCommandInfo.Permission
        {
            get
            {
                return UdPermissionType.CommandAndControlActionsAccess;
            }
        }
    }

    private sealed partial class FullDownloadCommand : MenuCommand, IUdCommandInfo
    {
        /// <summary>
        /// With no Identifier override, each instance reports its own stored id: 7 for the array
        /// copy and 65543 for the copy GetCommand adds. Both share this Text and Hint.
        /// </summary>
        public string Text
        {
            get
            {
                return LocalizedStrings.GetStringResource35();
            }
        }

        public string Hint
        {
            get
            {
                return LocalizedStrings.GetStringResource33();
            }
        }
    }

    private sealed class FullUploadCommand : MenuCommand, IUdCommandInfo
    {
        public override int Identifier
        {
            get
            {
                return 6;
            }
        }

        public string Text
        {
            get
            {
                return LocalizedStrings.GetStringResource69();
            }
        }

        public string Hint
        {
            get
            {
                return LocalizedStrings.GetStringResource67();
            }
        }

        /// <summary>
        /// Reads a different resource from Text, so the caption and the host-facing text need not
        /// match.
        /// </summary>
        internal override string GetCaption()
        {
            return LocalizedStrings.GetStringResource68();
        }

        /// <summary>
        /// Ignores args; StartFullUpload takes none.
        /// </summary>
        internal override void Execute(CommandContext context, object[] args)
        {
            context.StartFullUpload();
        }

        internal override bool IsAvailable(UdConnectionMode mode)
        {
            return MenuCommand.IsActiveMode(mode);
        }

        /// <summary>
        /// Accepts the named Online member only; the mode must still pass IsActiveMode through the
        /// other overload.
        /// </summary>
        internal override bool IsAvailable(UdDeviceState state)
        {
            return state == UdDeviceState.Online;
        }

        internal override bool IsExecutable()
        {
            return true;
        }

        /// <summary>
        /// Process true makes DeactivationRequired true. IconEnabled is not declared in this class,
        /// so the host sees the base value, true.
        /// </summary>
        bool IUdCommandInfo.Process
        {
            get
            {
                return true;
            }
        }

        bool IUdCommandInfo.SchedulerEnabled
        {
            get
            {
                return true;
            }
        }

        UdPermissionType IUdCommandInfo.Permission
        {
            get
            {
                return UdPermissionType.ReadFromPanelAccess;
            }
        }
    }

    private sealed partial class FilteredLogViewCommand : MenuCommand, IUdCommandInfo
    {
        public override int Identifier
        {
            get
            {
                return 5;
            }
        }

        /// <summary>
        /// Uses the same resources as LogViewCommand, so both entries show identical text and hint
        /// and are told apart only by id, 4 versus 5.
        /// </summary>
        public string Text
        {
            get
            {
                return LocalizedStrings.GetStringResource28();
            }
        }

        public string Hint
        {
            get
            {
                return LocalizedStrings.GetStringResource29();
            }
        }

        /// <summary>
        /// Hides the base true; because the class lists IUdCommandInfo, the host reads this false.
        /// </summary>
        public bool IconEnabled
        {
            get
            {
                return false;
            }
        }
    }

    private sealed class RestorePointComparisonCommand : MenuCommand, IUdCommandInfo
    {
        public override int Identifier
        {
            get
            {
                return 13;
            }
        }

        public string Text
        {
            get
            {
                return LocalizedStrings.GetStringResource53();
            }
        }

        public string Hint
        {
            get
            {
                return LocalizedStrings.GetStringResource52();
            }
        }

        internal override string GetCaption()
        {
            return LocalizedStrings.GetStringResource53();
        }

        internal override void Execute(CommandContext context, object[] args)
        {
            // Passes args straight through, with no checks beyond the active mode and state tests.
            context.ShowRestorePointComparison(args);
        }

        internal override bool IsAvailable(UdDeviceState state)
        {
            return MenuCommand.IsActiveState(state);
        }

        internal override bool IsAvailable(UdConnectionMode mode)
        {
            return MenuCommand.IsActiveMode(mode);
        }

        internal override bool IsExecutable()
        {
            return true;
        }

        bool IUdCommandInfo.Process
        {
            get
            {
                return true;
            }
        }

        bool IUdCommandInfo.IconEnabled
        {
            get
            {
                return false;
            }
        }

        bool IUdCommandInfo.SchedulerEnabled
        {
            get
            {
                return true;
            }
        }

        UdPermissionType IUdCommandInfo.Permission
        {
            get
            {
                // Needs no permission, unlike RestorePointCommand's BrowsePanelDataAccess, though
                // both share the same availability checks.
                return UdPermissionType.None;
            }
        }
    }

    /// <summary>
    /// Like FullDownloadCommand, its id is set from outside and two instances with different ids exist.
    /// </summary>
    private sealed partial class PartialDownloadCommand : MenuCommand, IUdCommandInfo
    {
        /// <summary>
        /// Both instances, id 9 in the array and 65545 in the dictionary, return these same
        /// strings.
        /// </summary>
        public string Text
        {
            get
            {
                return LocalizedStrings.GetStringResource38();
            }
        }

        public string Hint
        {
            get
            {
                return LocalizedStrings.GetStringResource36();
            }
        }
    }

    private sealed class LogUploadCommand : MenuCommand, IUdCommandInfo
    {
        public override int Identifier
        {
            get
            {
                return 3;
            }
        }

        public string Text
        {
            get
            {
                return LocalizedStrings.GetStringResource66();
            }
        }

        public string Hint
        {
            get
            {
                return LocalizedStrings.GetStringResource65();
            }
        }

        internal override string GetCaption()
        {
            return LocalizedStrings.GetStringResource66();
        }

        /// <summary>
        /// Ignores args; StartLogUpload takes none.
        /// </summary>
        internal override void Execute(CommandContext context, object[] args)
        {
            context.StartLogUpload();
        }

        internal override bool IsAvailable(UdConnectionMode mode)
        {
            return MenuCommand.IsActiveMode(mode);
        }

        internal override bool IsAvailable(UdDeviceState state)
        {
            return state == UdDeviceState.Online;
        }

        internal override bool IsExecutable()
        {
            return true;
        }

        /// <summary>
        /// Matches FullUploadCommand in Process, the online-only state check and the base
        /// IconEnabled. It differs in that CreateCommands makes it not synchronous, and it requires
        /// UploadingEventLogAccess instead of ReadFromPanelAccess.
        /// </summary>
        bool IUdCommandInfo.Process
        {
            get
            {
                return true;
            }
        }

        bool IUdCommandInfo.SchedulerEnabled
        {
            get
            {
                return true;
            }
        }

        UdPermissionType IUdCommandInfo.Permission
        {
            get
            {
                return UdPermissionType.UploadingEventLogAccess;
            }
        }
    }

    private sealed partial class DiagnosticsCommand : MenuCommand, IUdCommandInfo
    {
        /// <summary>
        /// Id 0 forces DeactivationRequired true whatever Process returns, and this command is the
        /// first entry of GetAllCommands.
        /// </summary>
        public override int Identifier
        {
            get
            {
                return 0;
            }
        }

        public string Text
        {
            get
            {
                return LocalizedStrings.GetStringResource57();
            }
        }

        public string Hint
        {
            get
            {
                return LocalizedStrings.GetStringResource56();
            }
        }
    }

    private sealed class BackgroundTransferCommand : MenuCommand, IUdCommandInfo
    {
        public override int Identifier
        {
            get
            {
                return 8;
            }
        }

        public string Text
        {
            get
            {
                return LocalizedStrings.GetStringResource72();
            }
        }

        public string Hint
        {
            get
            {
                return LocalizedStrings.GetStringResource70();
            }
        }

        /// <summary>
        /// Caption, text and hint each come from a different resource.
        /// </summary>
        internal override string GetCaption()
        {
            return LocalizedStrings.GetStringResource71();
        }

        internal override void Execute(CommandContext context, object[] args)
        {
            // Forwards args, unlike the full upload, whose StartFullUpload takes none.
            context.StartBackgroundTransfer(args);
        }

        internal override bool IsAvailable(UdConnectionMode mode)
        {
            return MenuCommand.IsActiveMode(mode);
        }

        /// <summary>
        /// Availability and the suppressed flag move together: Online returns true with the flag
        /// set, and any other state returns false with it cleared. The flag lives on the one shared
        /// instance, so IsSuppressed reflects whichever state the latest call saw, from any caller.
        /// </summary>
        internal override bool IsAvailable(UdDeviceState state)
        {
            if (state == UdDeviceState.Online)
            {
                this.SetSuppressed(true);
                return true;
            }
            this.SetSuppressed(false);
            return false;
        }

        internal override bool IsExecutable()
        {
            return true;
        }

        bool IUdCommandInfo.Process
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns false, whereas the full upload, log upload, arm-all, disarm-all, restore point
        /// and comparison commands return true.
        /// </summary>
        bool IUdCommandInfo.SchedulerEnabled
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Same permission as FullUploadCommand.
        /// </summary>
        UdPermissionType IUdCommandInfo.Permission
        {
            get
            {
                return UdPermissionType.ReadFromPanelAccess;
            }
        }
    }
}
