// The rest of CdcController (its file holds the door, RAS, DGP, lift and floor commands): written from
// its interface. Each command opens and releases its own door-manager session, so ending the control
// has no session of its own to release.
internal sealed partial class CdcController
{
    void System.IDisposable.Dispose()
    {
    }
}
