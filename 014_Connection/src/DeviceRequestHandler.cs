/*
 * Runs a blocking device check for one function code. It sends a DeviceCheckRequest; when the
 * panel asks to verify a device, it sends that device an IdentifyRequest, compares the reported
 * type and, if a step factory exists for the function, runs the resulting chain. The calling
 * thread waits on the completed event until a callback calls Complete, so each finishing path,
 * errors included, signals it. Failures are tagged with the function code and passed to the
 * failure handler given at construction. SendRequest and SendRequestAlternate differ only in which
 * builder call turns the chain into an action.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Ace;
using Ace.Ats;
using EvteTix.Panel.Connection;

internal sealed class DeviceRequestHandler : IPanelContext
{
    private readonly Action<Exception> failureHandler;
    private readonly IDbConnection connection;
    private readonly PanelConnection panel;
    private readonly int functionCode;
    /// <summary>
    /// Created unsignaled and reset at the start of each Send. Complete sets it to release the
    /// waiting caller.
    /// </summary>
    private readonly ManualResetEvent completed = new ManualResetEvent(false);

    /// <summary>
    /// Only function code 6 has a step factory. Any other code that reaches device verification
    /// fails with InvalidOperationException.
    /// </summary>
    private static readonly IDictionary<int, StepFactory> stepFactories = new Dictionary<int, StepFactory> { { 6, new StepFactory(DeviceStepChains.CreateChain) } };

    internal DeviceRequestHandler(Action<Exception> failureHandler, IDbConnection connection, PanelConnection panel, int functionCode)
    {
        this.failureHandler = failureHandler;
        this.connection = connection;
        this.panel = panel;
        this.functionCode = functionCode;
    }

    IDbConnection IPanelContext.GetConnection()
    {
        return connection;
    }

    PanelConnection IPanelContext.GetPanel()
    {
        return panel;
    }

    int IPanelContext.GetDeviceIndex()
    {
        return functionCode;
    }

    /// <summary>
    /// Adds FunctionCode to the exception data before handing the exception on, so the handler can
    /// tell which function failed.
    /// </summary>
    public void OnFailure(Exception exception)
    {
        exception.Data.Add("FunctionCode", functionCode);
        failureHandler(exception);
    }

    internal void SendRequest()
    {
        Send(Continue);
    }

    internal void SendRequestAlternate()
    {
        Send(ContinueAlternate);
    }

    private void Send(Func<ChainBuilder, Action> next)
    {
        // The continuation choice is passed through both callbacks to OnDeviceResponse, where it
        // is applied to the chain.
        AsyncCallback callback = result => OnResponse(result, next);
        completed.Reset();
        IMessage request = panel.CreateMessage("DeviceCheckRequest");
        request.SetProperty("Function", 0, functionCode);
        panel.BeginSendRequest(request, callback);
        // Waits with no timeout, so the caller stays blocked until some path calls Complete.
        completed.WaitOne(Timeout.Infinite);
    }

    private void OnResponse(IAsyncResult result, Func<ChainBuilder, Action> next)
    {
        try
        {
            IMessage response = panel.EndSendRequest(result);
            // The Action property decides the next step. Done and any unknown code finish at once,
            // while VerifyDevice leaves the event unset until the device callback finishes.
            ActionCode code = (ActionCode)(int)response.GetProperty("Action", 0, typeof(int));
            switch (code)
            {
                case ActionCode.Done:
                    Complete();
                    return;
                case ActionCode.VerifyDevice:
                    int deviceNumber = (int)response.GetProperty("DeviceNumber", 0, typeof(int));
                    string expectedType = (string)response.GetProperty("ExpectedType", 0, typeof(string));
                    RequestDevice(deviceNumber, expectedType, next);
                    break;
                default:
                    Complete();
                    break;
            }
        }
        catch (AtsFaultException exception)
        {
            // Fault code 21 counts as a refusal: it is only logged, when logging is on, and is not
            // passed to the failure handler. Either way the wait ends.
            if (exception.Code != 21)
            {
                OnFailure(exception);
            }
            else if (panel.GetFailureLog().LogOn)
            {
                panel.GetFailureLog().Write(string.Format("DeviceRequestHandler: Request {0} in {1} was refused. Exception: {2}", result, next.Method.Name, exception));
            }

            Complete();
        }
        catch (Exception exception)
        {
            if (panel.GetFailureLog().LogOn)
            {
                panel.GetFailureLog().Write(string.Format("DeviceRequestHandler: Request {0} in {1} failed. Exception: {2}", result, next.Method.Name, exception));
            }

            // Other exceptions are logged when logging is on, then reported, and then release the
            // waiting caller.
            OnFailure(exception);
            Complete();
        }
    }

    private void RequestDevice(int deviceNumber, string expectedType, Func<ChainBuilder, Action> next)
    {
        AtsDgpDevice device = panel.CreateDgpDevice(deviceNumber);
        AsyncCallback callback = result => OnDeviceResponse(result, device, expectedType, next);
        IMessage request = MessageFactoryProvider.GetSecondaryFactory().CreateMessage("IdentifyRequest");
        // The IdentifyRequest comes from the secondary message factory, not from the panel, and
        // its reply arrives in OnDeviceResponse.
        device.BeginSend(request, 5000, 3, callback, null);
    }

    private void OnDeviceResponse(IAsyncResult result, AtsDgpDevice device, string expectedType, Func<ChainBuilder, Action> next)
    {
        try
        {
            string actualType = (string)device.EndSend(result).GetProperty("DeviceType", 0, typeof(string));
            // Types are compared ordinally after trailing whitespace is trimmed on both sides, so
            // "ABC  " matches "ABC" but "abc" does not.
            if (!StringComparer.Ordinal.Equals(expectedType.TrimEnd(), actualType.TrimEnd()))
            {
                throw new InvalidOperationException("The device type does not match.") { Data = { { "Expected", expectedType }, { "Actual", actualType } } };
            }

            StepFactory factory;
            if (!stepFactories.TryGetValue(functionCode, out factory))
            {
                throw new InvalidOperationException("No step is defined for the function.") { Data = { { "DeviceType", expectedType } } };
            }

            ChainBuilder chain = factory(this, device, expectedType);
            // If the factory returns null, the wait simply ends. Otherwise next builds an action
            // from the chain, and if that action is null, Complete runs directly.
            if (chain == null)
            {
                Complete();
            }
            else
            {
                (next(chain) ?? new Action(Complete)).Invoke();
            }
        }
        catch (Exception exception)
        {
            if (panel.GetFailureLog().LogOn)
            {
                panel.GetFailureLog().Write(string.Format("DeviceRequestHandler: Response {0} of device {1} ({2}) in {3} failed. Exception: {4}", result, device, expectedType, next.Method.Name, exception));
            }

            OnFailure(exception);
            Complete();
        }
    }

    private Action Continue(ChainBuilder chain)
    {
        // Complete is handed to BuildChain as the action that follows the chain. ContinueAlternate
        // does the same with BuildRetryChain.
        return chain.BuildChain(new Action(Complete));
    }

    private Action ContinueAlternate(ChainBuilder chain)
    {
        return chain.BuildRetryChain(new Action(Complete));
    }

    private void Complete()
    {
        completed.Set();
    }

    private delegate ChainBuilder StepFactory(IPanelContext context, AtsDgpDevice device, string expectedType);
}
