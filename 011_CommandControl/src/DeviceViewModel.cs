using System.Linq;
using EvteTix.Utilities;

/// <summary>
/// The commands of one status device, looked up by command id.
/// </summary>
internal sealed class DeviceViewModel : ISensorLookup
{
    private readonly ATSDevices device;
    private readonly StatusDeviceData data;

    internal DeviceViewModel(ATSDevices device, StatusDeviceData data)
    {
        this.device = device;
        this.data = data;
    }

    public IDeviceInfo Lookup(int commandIdOrTag)
    {
        if (data == null || data.CommandList == null)
            return null;
        IdName command = data.CommandList.FirstOrDefault(c => c.Id == commandIdOrTag);
        return command == null ? null : new CommandInfo(command, data);
    }

    private sealed class CommandInfo : IDeviceInfo
    {
        private readonly IdName command;
        private readonly StatusDeviceData data;

        internal CommandInfo(IdName command, StatusDeviceData data)
        {
            this.command = command;
            this.data = data;
        }

        public int Priority() { return command.Id; }
        public string Title() { return command.Name; }
        public string CmdFromQOut() { return data.TableName; }
        public string CmdFromONTable() { return data.IndexField; }
    }
}
