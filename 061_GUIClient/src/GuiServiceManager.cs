/*
 * Adapts a service manager for GUI callers: it builds one internally and wraps the services it
 * hands out by id, as the preferred service or by enumeration. Each call on a wrapped service is
 * started on a thread-pool thread rather than on the caller's thread. Results come back through a
 * TaskCompletionSource whose continuations run asynchronously, so code awaiting them does not
 * resume inline on the thread that finished the work. The nested wrappers forward every interface
 * member to the wrapped object, with service calls going through the P overloads into
 * PushThroughThreadPool and data properties and events forwarded directly. Enumerating the manager
 * yields wrapped client data, which the TDA75 search uses to query the services in parallel and
 * report the first match.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Threading;
using System.Threading.Tasks;

using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;

using GUIClient.Api;

using ServicesManager;

using UdPluginApi;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.Dbg;
using UdPluginApi.Framework;

using ZalvaRel;

#endregion // Using Directives

namespace GUIClient
{
  /// <summary>
  /// Implements IGuiServiceManager mostly by delegating to one inner IServiceManager, and is itself
  /// enumerable so that a foreach over it walks the wrapped services.
  /// </summary>
  internal class GuiServiceManager : IGuiServiceManager, IEnumerable<ICommunicationServiceClientData>
  {
    #region Private Fields

    /// <summary>
    /// Created in the constructor and used for the object's whole life; the interface members read
    /// from it, and the enumerator walks it as a non-generic IEnumerable.
    /// </summary>
    private readonly IServiceManager serviceManager;

    #endregion // Private Fields

    #region Constructors

    internal GuiServiceManager(
      ITraceFactory traceFactory,
      IApplicationEnvironmentInfo appEnvironment,
      IApplicationSession appSession,
      IUdDbConnectionFactory appDbFactory,
      IUdFailureLog failureLog,
      ILog log,
      ClientType clientType,
      EventHandler<StatusEventArgs> statusChanged,
      ICommunicationClient callback,
      Action<string> resultProgress)
    {
      // Every argument goes on to the ServiceManager; the failure log and session are also kept
      // below because NumOfGUIConncted uses them directly.
      this.serviceManager = new ServiceManager(
        traceFactory,
        appEnvironment,
        appSession,
        appDbFactory,
        failureLog,
        log,
        clientType,
        statusChanged,
        callback,
        resultProgress);

      FailureLog = failureLog;
      AppSession = appSession;
    }

    #endregion // Constructors

    #region Private Properties

    private IUdFailureLog FailureLog { get; }

    private IApplicationSession AppSession { get; }

    #endregion // Private Properties

    #region IGuiServiceManager Members

    /// <summary>
    /// Runs synchronously on the caller's thread, unlike the service calls, and returns the inner
    /// result unchanged.
    /// </summary>
    ServiceinitResult IGuiServiceManager.Init(
      IAppType appType,
      Configuration config,
      EventHandler channelFaultedEvent)
    {
      return serviceManager.Init(
        appType,
        config,
        channelFaultedEvent);
    }

    Task<Tuple<ICommunicationService, int>> IGuiServiceManager.GetPreferedServiceAsync()
    {
      // The inner lookup starts from a pool thread, and the found service is wrapped there so that
      // its later calls also leave the caller's thread.
      return PushThroughThreadPool(async () =>
      {
        var serviceHandle = await serviceManager.GetPreferedServiceAsync();

        // A null tuple, or one with no service, is passed back as it is; only a real service is
        // wrapped, and the id in Item2 is kept, so (service, 4) becomes (wrapper around service,
        // 4).
        if (serviceHandle == null
        ||  serviceHandle.Item1 == null)
          return serviceHandle;

        return new Tuple<ICommunicationService, int>(
          new GuiCommunicationService(serviceHandle.Item1),
          serviceHandle.Item2);
      });
    }

    ICommunicationService IGuiServiceManager.GetCommunicationServiceById(
      int serviceId)
    {
      // An unknown id gives null from the inner manager and null here; a found service gets a new
      // wrapper on each call, so two calls with the same id return different wrapper objects.
      var communicationService = serviceManager.GetCommunicationServiceById(serviceId);

      if (communicationService != null)
        return new GuiCommunicationService(communicationService);

      return null;
    }

    /// <summary>
    /// Pass-through with no thread-pool hop; the same holds for the direct delegations below, whose
    /// results are not wrapped.
    /// </summary>
    int IGuiServiceManager.GetServiceId(object channel)
    {
      return serviceManager.GetServiceId(channel);
    }

    Task<int> IGuiServiceManager.GetServiceWithPSTNDefinedAsync(
      string networkId)
    {
      return serviceManager.GetServiceWithPSTNDefinedAsync(networkId);
    }

    Task<int> IGuiServiceManager.GetServiceWithTDA75DefinedAsync()
    {
      return GetServiceWithTDA75DefinedAsync();
    }

    Task<string[]> IGuiServiceManager.GetAvailableModemNetworkIdentifiersAsync()
    {
      return serviceManager.GetAvailableModemNetworkIdentifiersAsync();
    }

    /// <summary>
    /// The client data in this result come straight from the inner manager, unwrapped, so calls
    /// made on them are not pushed through the thread pool.
    /// </summary>
    Task<IEnumerable<ICommunicationServiceClientData>> IGuiServiceManager.GetServicesWithOHDefinedAsync()
    {
      return serviceManager.GetServicesWithOHDefinedAsync();
    }

    int IGuiServiceManager.NumberOfDefinedServices
    {
      get { return serviceManager.NumberOfDefinedServices; }
    }

    /// <summary>
    /// Yields the ClientsNumber a service reports, or 0 when the id is unknown or the request
    /// fails.
    /// </summary>
    async Task<int> IGuiServiceManager.NumOfGUIConncted(
      int serviceId)
    {
      // The unwrapped service is fetched so that this single call can be routed through
      // PushThroughThreadPool here, with the try/catch running on the pool thread.
      var service = serviceManager.GetCommunicationServiceById(serviceId);

      if (service != null)
      {
        return await PushThroughThreadPool(async () =>
        {
          try
          {
            // The session identifier serves as the client identifier of the request.
            var serviceParams = await service.GetServiceParamsAsync(AppSession.SessionIdentifier);
            return serviceParams.ClientsNumber;
          }
          catch (Exception e)
          {
            // Any exception from the request or from reading its result, including a null
            // serviceParams, is logged only when logging is on and turned into 0, so a failed
            // request reaches the caller as a count of 0 rather than a fault.
            if (FailureLog.LogOn)
              FailureLog.Write($"ServicesManager.ServiceManager.NumOfGUIConncted( {serviceId} ) FAILED. Exception: {e}");
            return 0;
          }
        });
      }
      return 0;
    }

    void IGuiServiceManager.AbortAllServices()
    {
      serviceManager.AbortAllServices();
    }

    #endregion // IGuiServiceManager Members

    #region IEnumerable<ICommunicationServiceClientData> Members

    IEnumerator<ICommunicationServiceClientData> IEnumerable<ICommunicationServiceClientData>.GetEnumerator()
    {
      return GetCommunicationServiceEnumerator();
    }

    /// <summary>
    /// Both enumerators share one iterator, so generic and non-generic foreach yield the same
    /// wrapped items.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetCommunicationServiceEnumerator();
    }

    #endregion

    #region Private Methods and Operators
    /// <summary>
    /// Lazy iterator: the inner manager is walked only as the caller advances, and each pass wraps
    /// every item afresh.
    /// </summary>
    private IEnumerator<ICommunicationServiceClientData> GetCommunicationServiceEnumerator()
    {
      // foreach casts each item to ICommunicationServiceClientData, so an item of any other type
      // throws InvalidCastException; null items come out as null, so the output count matches the
      // inner one.
      foreach (ICommunicationServiceClientData communicationServiceHandle in (IEnumerable)serviceManager)
        yield return communicationServiceHandle != null
          ? new GuiCommunicationServiceClientData(communicationServiceHandle)
          : null;
    }

    /// <summary>
    /// Checks every service at once and completes with the id of the first one reporting TDA75
    /// channel support, or with 0 once all checks have ended without a match.
    /// </summary>
    private Task<int> GetServiceWithTDA75DefinedAsync()
    {
      // Several tasks race to set this; TrySetResult lets the first one stick and turns later
      // calls, the final fallback included, into no-ops, while RunContinuationsAsynchronously
      // keeps awaiting code from running inside the winning task.
      var result = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
      var tasks = new List<Task>();

      // Iterate over services and check each one
      foreach (var communicationService in this)
      {
        // Each iteration captures its own communicationService, so each task checks a different
        // service; an unavailable service ends its task at once without being queried.
        tasks.Add(Task.Run(async () =>
        {
          if (communicationService.IsServiceAvailable())
          {
            // The test returns bool?, and both null and false count as no match; only true sets
            // the result.
            bool? serviceWithTDA75Defined = await serviceManager.TestServiceParams(
              communicationService.ServiceId,
              serviceParams => serviceParams.TDA75ChannelSupported);

            // Example: services 2 and 5 both answer true and 5 answers first, so the result is 5
            // and the TrySetResult from 2 is ignored.
            if (serviceWithTDA75Defined == true)
              result.TrySetResult(communicationService.ServiceId);
          }
        }));
      }

      // ContinueWith with default options runs whether the checks succeed, fault or are cancelled,
      // so a faulted check ends in the 0 fallback rather than a fault; with no services, WhenAll
      // over an empty array is already complete and the result is 0.
      Task.WhenAll(tasks.ToArray()).ContinueWith(t => result.TrySetResult(0));

      return result.Task;
    }

    #region P generic helpers

    /// <summary>
    /// Overloads taking a delegate and its arguments: the arguments are bound when P is called, and
    /// the delegate runs later on a pool thread through PushThroughThreadPool. Method groups such
    /// as communicationService.AssignDeviceAsync convert to the matching Func type, and the number
    /// of arguments selects the overload.
    /// </summary>
    private static Task<T> P<A, T>(
      Func<A, Task<T>> action,
      A a)
    {
      return PushThroughThreadPool(() => action.Invoke(a));
    }

    private static Task<T> P<A, B, T>(
      Func<A, B, Task<T>> action,
      A a, B b)
    {
      return PushThroughThreadPool(() => action.Invoke(a, b));
    }

    private static Task<T> P<A, B, C, T>(
      Func<A, B, C, Task<T>> action,
      A a, B b, C c)
    {
      return PushThroughThreadPool(() => action.Invoke(a, b, c));
    }

    private static Task<T> P<A, B, C, D, T>(
      Func<A, B, C, D, Task<T>> action,
      A a, B b, C c, D d)
    {
      return PushThroughThreadPool(() => action.Invoke(a, b, c, d));
    }

    private static Task<T> P<A, B, C, D, E, T>(
      Func<A, B, C, D, E, Task<T>> action,
      A a, B b, C c, D d, E e)
    {
      return PushThroughThreadPool(() => action.Invoke(a, b, c, d, e));
    }

    private static Task<T> P<A, B, C, D, E, F, T>(
      Func<A, B, C, D, E, F, Task<T>> action,
      A a, B b, C c, D d, E e, F f)
    {
      return PushThroughThreadPool(() => action.Invoke(a, b, c, d, e, f));
    }

    private static Task<T> P<A, B, C, D, E, F, G, T>(
      Func<A, B, C, D, E, F, G, Task<T>> action,
      A a, B b, C c, D d, E e, F f, G g)
    {
      return PushThroughThreadPool(() => action.Invoke(a, b, c, d, e, f, g));
    }

    /// <summary>
    /// Fits a result-less Task to PushThroughThreadPool, which needs a result type, by returning
    /// DBNull.Value after the action finishes; callers see only a plain Task, and a fault in the
    /// action still faults it.
    /// </summary>
    private static Task P(Func<Task> action)
    {
      return PushThroughThreadPool(async () =>
      {
        await action.Invoke();
        return DBNull.Value;
      });
    }

    /// <summary>
    /// Result-less overloads mirror the ones above but route through P(Func&lt;Task&gt;).
    /// </summary>
    private static Task P<A>(Func<A, Task> action, A a)
    {
      return P(() => action.Invoke(a));
    }

    private static Task P<A, B>(Func<A, B, Task> action, A a, B b)
    {
      return P(() => action.Invoke(a, b));
    }

    private static Task P<A, B, C>(Func<A, B, C, Task> action, A a, B b, C c)
    {
      return P(() => action.Invoke(a, b, c));
    }

    private static Task P<A, B, C, D>(Func<A, B, C, D, Task> action, A a, B b, C c, D d)
    {
      return P(() => action.Invoke(a, b, c, d));
    }

    private static Task P<A, B, C, D, E>(Func<A, B, C, D, E, Task> action, A a, B b, C c, D d, E e)
    {
      return P(() => action.Invoke(a, b, c, d, e));
    }

    private static Task P<A, B, C, D, E, F>(Func<A, B, C, D, E, F, Task> action, A a, B b, C c, D d, E e, F f)
    {
      return P(() => action.Invoke(a, b, c, d, e, f));
    }

    private static Task P<A, B, C, D, E, F, G>(Func<A, B, C, D, E, F, G, Task> action, A a, B b, C c, D d, E e, F f, G g)
    {
      return P(() => action.Invoke(a, b, c, d, e, f, g));
    }

    #endregion // P generic helpers

    /// <summary>
    /// Static Task wrapper used by GuiServiceManager.
    /// It will push the code through a ThreadPool thread.
    /// </summary>
    private static Task<T> PushThroughThreadPool<T>(Func<Task<T>> action)
    {
      var currentMethod = new Dbg($"{action}");

      // RunContinuationsAsynchronously keeps code awaiting the returned task from running
      // synchronously inside TrySetResult on the pool thread.
      var tcs = new TaskCompletionSource<T>(
        TaskCreationOptions.RunContinuationsAsynchronously);

      // The action starts on a pool thread, where the caller's synchronization context (such as a
      // GUI thread's) is not current, so the action's own awaits do not resume on the caller's
      // thread.
      ThreadPool.QueueUserWorkItem(async _ =>
      {
        try
        {
          // The async lambda serves as a WaitCallback, so nothing outside sees its exceptions; a
          // synchronous throw from action() and a faulted task are both caught here and moved into
          // tcs.
          var result = await action().ConfigureAwait(false);
          tcs.TrySetResult(result);
        }
        catch (Exception ex)
        {
          tcs.TrySetException(ex);
        }
      });

      // This task is returned without waiting for the queued work to start.
      return tcs.Task;
    }

    #endregion // Private Methods and Operators

    #region Nested Classes
    /// <summary>
    /// Wraps one ICommunicationService; each member forwards through P or PushThroughThreadPool, so
    /// the caller gets back the TaskCompletionSource task, not the inner task.
    /// </summary>
    private class GuiCommunicationService : ICommunicationService
    {
      private readonly ICommunicationService communicationService;

      #region Constructors
      internal GuiCommunicationService(
        ICommunicationService communicationService)
      {
        this.communicationService = communicationService;
      }
      #endregion // Constructors

      #region ICommunicationService Members

      Task<ImportDeviceStatus> ICommunicationService.AssignDeviceAsync(int clientIdentifier, int deviceIdentifier, Guid currentPhysicalIdentifier, Guid oldPhysicalIdentifier, string authorizationParameters, Uri connectionString)
      {
        return P(communicationService.AssignDeviceAsync, clientIdentifier, deviceIdentifier, currentPhysicalIdentifier, oldPhysicalIdentifier, authorizationParameters, connectionString);
      }

      Task ICommunicationService.CancelAsync(int clientIdentifier, int deviceIdentifier)
      {
        return P(communicationService.CancelAsync, clientIdentifier, deviceIdentifier);
      }

      Task ICommunicationService.CancelDiscoverDeviceAsync(int clientIdentifier, Guid deviceIdentifier, Uri connectionString)
      {
        return P(communicationService.CancelDiscoverDeviceAsync, clientIdentifier, deviceIdentifier, connectionString);
      }

      Task<bool> ICommunicationService.ChangeClientTypeAsync(int clientIdentifier, ClientType clientType)
      {
        return P(communicationService.ChangeClientTypeAsync, clientIdentifier, clientType);
      }

      Task ICommunicationService.ClientRegisterAsync(int clientIdentifier, ClientType clientType, string connectionString, string databaseUid)
      {
        return P(communicationService.ClientRegisterAsync, clientIdentifier, clientType, connectionString, databaseUid);
      }

      Task ICommunicationService.ClientUnregisterAsync(int clientIdentifier)
      {
        return P(communicationService.ClientUnregisterAsync, clientIdentifier);
      }

      Task<bool> ICommunicationService.ConnectToDeviceAsync(int clientIdentifier, ServiceDeviceInfo info, UdPluginApi.UdAccVerificationAction action)
      {
        return P(communicationService.ConnectToDeviceAsync, clientIdentifier, info, action);
      }

      Task ICommunicationService.DeviceSelectedAsync(int clientIdentifier, int deviceIdentifier, AccessType accessType, params object[] args)
      {
        // The params array is passed on as one object[] argument, so the inner call receives the
        // same array.
        return P(communicationService.DeviceSelectedAsync, clientIdentifier, deviceIdentifier, accessType, args);
      }

      /// <summary>
      /// Unlike the other members, this one is async and awaits the forwarded call, so the caller
      /// sees the forwarded task's outcome through this method's own task.
      /// </summary>
      async Task ICommunicationService.DeviceUnselectedAsync(int clientIdentifier, int deviceIdentifier)
      {
        new Dbg($"{nameof(clientIdentifier)}={clientIdentifier}, {nameof(deviceIdentifier)}={deviceIdentifier}");
        await P(communicationService.DeviceUnselectedAsync, clientIdentifier, deviceIdentifier);
      }

      Task ICommunicationService.DisconnectAsync(int clientIdentifier, int deviceIdentifier)
      {
        return P(communicationService.DisconnectAsync, clientIdentifier, deviceIdentifier);
      }

      Task ICommunicationService.DiscoverDeviceAsync(int clientIdentifier, Uri connectionString, Guid pluginIdentifier)
      {
        return P(communicationService.DiscoverDeviceAsync, clientIdentifier, connectionString, pluginIdentifier);
      }

      Task<bool> ICommunicationService.ExecuteCommandAsync(int clientIdentifier, int deviceIdentifier, int commandId, params object[] args)
      {
        return P(communicationService.ExecuteCommandAsync, clientIdentifier, deviceIdentifier, commandId, args);
      }

      Task<bool> ICommunicationService.ExecuteFullUploadAsync(int clientIdentifier, int deviceIdentifier) 
      {
        return P(communicationService.ExecuteFullUploadAsync, clientIdentifier, deviceIdentifier);
      }

      Task<ModemStatus[]> ICommunicationService.GetModemStatusAsync()
      {
        // There are no arguments to bind, so the method group goes straight to
        // PushThroughThreadPool.
        return PushThroughThreadPool(communicationService.GetModemStatusAsync);
      }

      Task<ServiceDeviceInfo> ICommunicationService.GetPhysicalDeviceInfoAsync(int clientIdentifier, int deviceIdentifier)
      {
        return P(communicationService.GetPhysicalDeviceInfoAsync, clientIdentifier, deviceIdentifier);
      }

      Task<ServiceParams> ICommunicationService.GetServiceParamsAsync(int clientIdentifier)
      {
        return P(communicationService.GetServiceParamsAsync, clientIdentifier);
      }

      Task<ImportDeviceStatus> ICommunicationService.ImportNewDeviceAsync(int clientIdentifier, int deviceIdentifier, Guid pluginIdentifier, string authorizationParameters, Uri connectionString)
      {
        return P(communicationService.ImportNewDeviceAsync, clientIdentifier, deviceIdentifier, pluginIdentifier, authorizationParameters, connectionString);
      }

      Task<OHRequestResult> ICommunicationService.OHRequestAsync(int clientIdentifier, int deviceIdentifier, string OHRequest)
      {
        return P(communicationService.OHRequestAsync, clientIdentifier, deviceIdentifier, OHRequest);
      }

      Task ICommunicationService.PerformOperationAsync(int clientIdentifier, int deviceIdentifier, int deviceType, int commandId, int[] deviceList, int actionType, params object[] args)
      {
        return P(communicationService.PerformOperationAsync, clientIdentifier, deviceIdentifier, deviceType, commandId, deviceList, actionType, args);
      }

      Task ICommunicationService.ReconnectCommandAndControlAsync(int clientIdentifier, int deviceIdentifier, string login)
      {
        return P(communicationService.ReconnectCommandAndControlAsync, clientIdentifier, deviceIdentifier, login);
      }

      Task ICommunicationService.RequestDeviceFlagsAsync(int clientIdentifier, int deviceIdentifier, int deviceType)
      {
        return P(communicationService.RequestDeviceFlagsAsync, clientIdentifier, deviceIdentifier, deviceType);
      }

      Task ICommunicationService.RequestDeviceInfoAsync(int clientIdentifier)
      {
        return P(communicationService.RequestDeviceInfoAsync, clientIdentifier);
      }

      Task<int> ICommunicationService.RequestEngineerResetCodeAsync(int clientIdentifier, int deviceIdentifier)
      {
        return P(communicationService.RequestEngineerResetCodeAsync, clientIdentifier, deviceIdentifier);
      }

      Task ICommunicationService.RequestReportAsync(int clientIdentifier, int deviceIdentifier, DocumentType documentType, ContentType contentType, params object[] args)
      {
        return P(communicationService.RequestReportAsync, clientIdentifier, deviceIdentifier, documentType, contentType, args);
      }

      Task<ImportDeviceStatus> ICommunicationService.ResolveDeviceAsync(int clientIdentifier, ServiceDeviceInfo deviceInfo, UdPluginApi.UdAccVerificationAction action)
      {
        return P(communicationService.ResolveDeviceAsync, clientIdentifier, deviceInfo, action);
      }

      Task ICommunicationService.ServiceControlAsync(ServiceControlAction serviceControlAcion, params object[] args)
      {
        return P(communicationService.ServiceControlAsync, serviceControlAcion, args);
      }
      Task ICommunicationService.StartCommandAndControlAsync(int clientIdentifier, int deviceIdentifier)
      {
        return P(communicationService.StartCommandAndControlAsync, clientIdentifier, deviceIdentifier);
      }
      Task ICommunicationService.StopCommandAndControlAsync(int clientIdentifier, int deviceIdentifier)
      {
        return P(communicationService.StopCommandAndControlAsync, clientIdentifier, deviceIdentifier);
      }
      Task<ServiceDeviceInfo> ICommunicationService.VerifyAccountCodeAsync(int clientIdentifier, int deviceIdentifier, Uri connectionString)
      {
        return P(communicationService.VerifyAccountCodeAsync, clientIdentifier, deviceIdentifier, connectionString);
      }
      #endregion // ICommunicationService Members
    }

    /// <summary>
    /// Adds the client-data members to the service wrapper: service calls still go through the pool
    /// by way of the base class, while properties, the event and IsServiceAvailable are forwarded
    /// directly on the caller's thread.
    /// </summary>
    private class GuiCommunicationServiceClientData : GuiCommunicationService, ICommunicationServiceClientData
    {
      /// <summary>
      /// The same object the base class holds as ICommunicationService, kept here under its wider
      /// interface.
      /// </summary>
      private readonly ICommunicationServiceClientData communicationServiceClientData;

      #region Constructors

      internal GuiCommunicationServiceClientData(
        ICommunicationServiceClientData communicationServiceClientData)
        : base(communicationServiceClientData)
      {
        this.communicationServiceClientData = communicationServiceClientData;
      }

      #endregion // Constructors

      #region ICommunicationServiceClientData Members

      Uri ICommunicationServiceClientData.Address
      {
        get { return communicationServiceClientData.Address; }
      }

      bool ICommunicationServiceClientData.Alive
      {
        get { return communicationServiceClientData.Alive; }
      }

      int ICommunicationServiceClientData.ServiceId
      {
        get { return communicationServiceClientData.ServiceId; }
        // The setter writes through, so setting the id here changes it on the inner object.
        set { communicationServiceClientData.ServiceId = value;  }
      }

      string ICommunicationServiceClientData.ServiceName
      {
        get { return communicationServiceClientData.ServiceName; }
      }

      ServiceStatus ICommunicationServiceClientData.Status
      {
        get { return communicationServiceClientData.Status; }
      }

      event EventHandler<StatusEventArgs> ICommunicationServiceClientData.StatusChanged
      {
        // Handlers are attached to the inner object, so it raises them on whatever thread it uses,
        // with no hop through the thread pool.
        add { communicationServiceClientData.StatusChanged += value; }
        remove { communicationServiceClientData.StatusChanged -= value; }
      }

      /// <summary>
      /// Runs synchronously; GetServiceWithTDA75DefinedAsync calls it inside each of its tasks.
      /// </summary>
      bool ICommunicationServiceClientData.IsServiceAvailable()
      {
        return communicationServiceClientData.IsServiceAvailable();
      }

      #endregion // ICommunicationServiceClientData Members
    }
    #endregion // Nested Classes
  }
}
