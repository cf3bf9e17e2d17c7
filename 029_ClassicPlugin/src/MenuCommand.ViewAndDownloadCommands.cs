using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

/// <summary>
/// The second half of the diagnostics, command and control view, log view, filtered log view, full download and
/// partial download commands: caption,
/// what they run on the device and when they are offered, in the form of their siblings. Each runs
/// one of the device session's views or transfers no other command runs: diagnostics (0), the
/// command and control view (2, whose complex permission is the C&amp;C view), the event log after
/// its upload completes with command 4 (4) and filtered (5), and the full (7) and partial (9)
/// downloads, with users only when the user may edit them (AdjustCommandIdentifier leaves the id
/// unchanged then; otherwise 65543/65545).
/// </summary>
internal abstract partial class MenuCommand
{
    private sealed partial class DiagnosticsCommand
    {
        internal override string GetCaption()
        {
            return LocalizedStrings.GetStringResource57();
        }

        internal override void Execute(CommandContext context, object[] args)
        {
            context.ShowDiagnostics();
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
                return UdPermissionType.DiagnosticsAccess;
            }
        }
    }

    private sealed partial class CommandControlViewCommand
    {
        internal override string GetCaption()
        {
            return LocalizedStrings.GetStringResource10();
        }

        internal override void Execute(CommandContext context, object[] args)
        {
            context.ShowPluginControl();
        }

        internal override bool IsAvailable(UdConnectionMode mode)
        {
            return MenuCommand.IsActiveMode(mode);
        }

        internal override bool IsAvailable(UdDeviceState state)
        {
            return MenuCommand.IsActiveState(state);
        }

        internal override bool IsExecutable()
        {
            return true;
        }

        UdPermissionType IUdCommandInfo.Permission
        {
            get
            {
                return UdPermissionType.None;
            }
        }
    }

    private sealed partial class LogViewCommand
    {
        internal override string GetCaption()
        {
            return LocalizedStrings.GetStringResource28();
        }

        internal override void Execute(CommandContext context, object[] args)
        {
            context.ShowLogView();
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
    }

    private sealed partial class FilteredLogViewCommand
    {
        internal override string GetCaption()
        {
            return LocalizedStrings.GetStringResource28();
        }

        internal override void Execute(CommandContext context, object[] args)
        {
            context.ShowFilteredLogView(args);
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
    }

    private sealed partial class FullDownloadCommand
    {
        internal override string GetCaption()
        {
            return LocalizedStrings.GetStringResource35();
        }

        internal override void Execute(CommandContext context, object[] args)
        {
            context.StartFullDownload(this.Identifier == 7);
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
                return UdPermissionType.ReadAndWriteToPanelAccess;
            }
        }
    }

    private sealed partial class PartialDownloadCommand
    {
        internal override string GetCaption()
        {
            return LocalizedStrings.GetStringResource38();
        }

        internal override void Execute(CommandContext context, object[] args)
        {
            context.StartAllDownload(this.Identifier == 9, args);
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
                return UdPermissionType.ReadAndWriteToPanelAccess;
            }
        }
    }
}
