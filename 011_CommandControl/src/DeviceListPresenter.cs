/// <summary>
/// Binds a device control window to its command executor.
/// </summary>
internal sealed class DeviceListPresenter
{
    private readonly ICommandExecutor view;

    internal DeviceListPresenter(ICommandExecutor view)
    {
        this.view = view;
    }
}
