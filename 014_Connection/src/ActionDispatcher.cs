/*
 * Runs a function code against a database connection through one of several update or request
 * routines, chosen by the host's dispatch mode. SelectAction must run before Dispatch: it stores a
 * delegate in the action field, and Dispatch invokes whatever is stored. Most routines write to
 * the host's failure log when logging is on, tag the exception with the function code and rethrow
 * it. Dispatch then passes any exception to the host's aol handler and does not rethrow it. All
 * messaging goes through the host's aom member.
 */
using System;
using System.Data;
using Ace;
using Ace.Ats;
using UdPluginApi.Utilities;

internal abstract class ActionDispatcher
{
    /// <summary>
    /// Delegate chosen by SelectAction. It stays null until a mode matching one of the switch cases
    /// is selected, and a mode outside those cases keeps the previous delegate.
    /// </summary>
    private Action<IDbConnection, int> action;

    /// <summary>
    /// The host, which holds the panel connection and the failure handler.
    /// </summary>
    private readonly PanelHost host;

    internal abstract bool __n637db0c10ea3cd0f01b46661();

    internal abstract bool __n637db0c10ea3cd0f01b46661(bool p0);

    internal abstract void __n637db0c10ea3cd0f01b46661(hg p0);

    internal abstract bool __n6455ac7141d5fb429b981845();

    internal abstract void __n6455ac7141d5fb429b981845(hg p0);

    internal abstract void __ne31fc8609af0557413b2d25a();

    /// <summary>
    /// Constructs the dispatcher.
    /// </summary>
    /// <param name="host">The <see cref="PanelHost"/> instance.</param>
    internal ActionDispatcher(PanelHost host)
    {
        this.host = host;
    }

    /// <summary>
    /// Returns the <see cref="PanelHost"/> instance.
    /// </summary>
    /// <returns>The <see cref="PanelHost"/> instance.</returns>
    internal PanelHost GetHost()
    {
        return host;
    }

    /// <summary>
    /// Gets the failure log.
    /// </summary>
    /// <returns>The failure log.</returns>
    protected IUdFailureLog GetFailureLog()
    {
        return GetHost().aom.GetFailureLog();
    }

    /// <summary>
    /// SendMessage, EndMessage and CreateMessage forward to the host's aom. Pairing SendMessage
    /// with EndMessage, as Dispatch does for Close, turns the send into a synchronous call.
    /// </summary>
    protected internal IAsyncResult SendMessage(IMessage message, AsyncCallback callback)
    {
        return GetHost().aom.BeginSendRequest(message, callback);
    }

    protected internal IMessage EndMessage(IAsyncResult result)
    {
        return GetHost().aom.EndSendRequest(result);
    }

    protected internal IMessage CreateMessage(string name)
    {
        return GetHost().aom.CreateMessage(name);
    }

    /// <summary>
    /// Selects the action for the current dispatch mode.
    /// </summary>
    /// <param name="isSubscribed"><c>true</c>, if the subscribed variant of the action is selected; otherwise <c>false</c>.</param>
    protected internal void SelectAction(bool isSubscribed)
    {
        // The host's bgl() picks the routine. Active, ActiveStandby and PassiveStandby each have a
        // subscribed and a plain variant, while Passive ignores isSubscribed.
        switch (GetHost().bgl())
        {
            case DispatchMode.Passive:
                {
                    action = new Action<IDbConnection, int>(UpdatePassive);
                    break;
                }

            case DispatchMode.Active:
                {
                    action = isSubscribed ? new Action<IDbConnection, int>(UpdateActiveSubscribed) : new Action<IDbConnection, int>(UpdateActive);
                    break;
                }

            case DispatchMode.ActiveStandby:
                {
                    action = isSubscribed ? new Action<IDbConnection, int>(SendDeviceRequestAlternate) : new Action<IDbConnection, int>(SendDeviceRequest);
                    break;
                }

            case DispatchMode.PassiveStandby:
                {
                    action = isSubscribed ? new Action<IDbConnection, int>(ExtendedUpdateSubscribed) : new Action<IDbConnection, int>(ExtendedUpdate);
                    break;
                }

            // Unlisted modes leave action as it was, so a later Dispatch repeats the previous
            // routine or, if none was set, does nothing.
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Invokes the action stored in the <see cref="action"/> field.
    /// </summary>
    /// <param name="connection">The connection.</param>
    /// <param name="functionQ">The function code.</param>
    protected internal void Dispatch(IDbConnection connection, int functionQ)
    {
        try
        {
            // The null-conditional call makes Dispatch do nothing until an action has been
            // selected.
            action?.Invoke(connection, functionQ);
        }
        catch (AtsFaultException exception)
        {
            GetHost().aol.Invoke(exception);
            // The fault is reported first. If its inner cause is a timeout, a Close message is
            // then sent and waited for; a failure of that close is reported as well but not
            // thrown.
            if (exception.InnerException is TimeoutException)
            {
                try
                {
                    EndMessage(SendMessage(CreateMessage("Close"), null));
                }
                catch (Exception closeException)
                {
                    GetHost().aol.Invoke(closeException);
                }
            }
        }
        catch (Exception exception)
        {
            // Any other exception is only reported, so the caller of Dispatch carries on.
            GetHost().aol.Invoke(exception);
        }
    }

    private void UpdatePassive(IDbConnection connection, int functionQ)
    {
        try
        {
            fa.afy(GetHost().aol, connection, GetHost().aom, functionQ);
        }
        catch (Exception exception)
        {
            if (GetFailureLog().LogOn)
            {
                GetFailureLog().Write(string.Format("PanelConnection({0}): Query of passive subscriber data failed for function Q {1}. Exception: {2}", connection.Database, functionQ, exception));
            }

            // Tagging with FunctionCode and rethrowing with a bare throw keeps the original stack,
            // so Dispatch reports the exception with the function code attached.
            exception.Data.Add("FunctionCode", functionQ);
            throw;
        }
    }

    private void UpdateActive(IDbConnection connection, int functionQ)
    {
        try
        {
            // The follow-up nq call receives true only when the host's bgo() returns
            // PanelMode.Factory.
            ProcessStep.nq(GetHost().aol, connection, GetHost().aom, functionQ).nq(GetHost().bgo() == PanelMode.Factory);
        }
        catch (Exception exception)
        {
            if (GetFailureLog().LogOn)
            {
                GetFailureLog().Write(string.Format("PanelConnection({0}): Query of active subscriber data failed for function Q {1}. Exception: {2}", connection.Database, functionQ, exception));
            }

            exception.Data.Add("FunctionCode", functionQ);
            throw;
        }
    }

    private void UpdateActiveSubscribed(IDbConnection connection, int functionQ)
    {
        try
        {
            // Same step as UpdateActive, but it finishes with bde() instead of the mode-dependent
            // nq call.
            ProcessStep.nq(GetHost().aol, connection, GetHost().aom, functionQ).bde();
        }
        catch (Exception exception)
        {
            if (GetFailureLog().LogOn)
            {
                GetFailureLog().Write(string.Format("PanelConnection({0}): Update of active subscriber data failed for function Q {1}. Exception: {2}", connection.Database, functionQ, exception));
            }

            exception.Data.Add("FunctionCode", functionQ);
            throw;
        }
    }

    private void SendDeviceRequest(IDbConnection connection, int functionQ)
    {
        try
        {
            // A new handler is made per call, and SendRequest blocks until the handler's device
            // exchange signals completion.
            new DeviceRequestHandler(GetHost().aol, connection, GetHost().aom, functionQ).SendRequest();
        }
        catch (Exception exception)
        {
            if (GetFailureLog().LogOn)
            {
                GetFailureLog().Write(string.Format("PanelConnection({0}): Device request failed for function Q {1}. Exception: {2}", connection.Database, functionQ, exception));
            }

            exception.Data.Add("FunctionCode", functionQ);
            throw;
        }
    }

    private void SendDeviceRequestAlternate(IDbConnection connection, int functionQ)
    {
        try
        {
            new DeviceRequestHandler(GetHost().aol, connection, GetHost().aom, functionQ).SendRequestAlternate();
        }
        catch (Exception exception)
        {
            if (GetFailureLog().LogOn)
            {
                GetFailureLog().Write(string.Format("PanelConnection({0}): Alternate device request failed for function Q {1}. Exception: {2}", connection.Database, functionQ, exception));
            }

            exception.Data.Add("FunctionCode", functionQ);
            throw;
        }
    }

    private void ExtendedUpdate(IDbConnection connection, int functionQ)
    {
        if (IsValidFunction(functionQ))
        {
            // Function codes outside the valid range are skipped with no log entry and no
            // exception.
            new eq(GetHost(), connection, functionQ).aej();
        }
    }

    private void ExtendedUpdateSubscribed(IDbConnection connection, int functionQ)
    {
        if (IsValidFunction(functionQ))
        {
            new eq(GetHost(), connection, functionQ).aek();
        }
    }

    /// <summary>
    /// Valid codes run from 1 up to the value of the host's aom.GetTimeOffset(), both ends
    /// included. If that returns 8, codes 1 through 8 pass, and 0 or 9 are skipped.
    /// </summary>
    private bool IsValidFunction(int functionQ)
    {
        return functionQ >= 1 && functionQ <= GetHost().aom.GetTimeOffset();
    }
}
