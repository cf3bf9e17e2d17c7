/*
 * Declares disposable panel-control door commands, each taking a 16-bit door id and returning a
 * bool.
 */
using System;
using ZENBEZA.Utilities;

namespace ZENBEZA.Panel.Connection.Control
{
    public interface ICDCStateCheck : IPanelControl, IDisposable
    {
        bool Open(Int16 doorId);

        bool TimeOpen(Int16 doorId, byte timeOpen);

        bool Lock(Int16 doorId);

        bool Unlock(Int16 doorId);

        bool Disable(Int16 doorId);

        bool Enable(Int16 doorId);
    }
}
