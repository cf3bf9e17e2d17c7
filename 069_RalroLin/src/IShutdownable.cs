/// <summary>
/// Single-method contract for components that can be shut down on request.
/// </summary>
internal interface IShutdownable
{
    void Shutdown();
}
