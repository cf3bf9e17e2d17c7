/*
 * Extension helpers that query the services an IServiceManager enumerates, each item cast to
 * ICommunicationServiceClientData. The async queries start one Task.Run per service and check
 * IsServiceAvailable before awaiting TestServiceParams with a predicate over ServiceParams. The
 * first-match queries finish through a TaskCompletionSource: the first matching task sets the
 * result, and a WhenAll continuation sets the fallback, which TrySetResult ignores if already set.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalroLin.Contract.CommunicationManager;

namespace ServicesManager
{
    public static class ServiceManager_Extensions
    {
        /// <summary>
        /// Returns the first enumerated service with the given ServiceId, skipping null entries, or
        /// null if none matches.
        /// </summary>
        public static ICommunicationService GetCommunicationServiceById(this IServiceManager serviceManager, int serviceId)
        {
            foreach (ICommunicationServiceClientData service in serviceManager)
            {
                if (service == null) continue;
                if (service.ServiceId == serviceId)
                {
                    return service;
                }
            }

            return null;
        }




        /// <summary>
        /// Resolves to the ServiceId of whichever qualifying service answers first, not the first
        /// in enumeration order, or to 0 once every check has finished without a match.
        /// </summary>
        public static Task<int> GetServiceWithPSTNDefinedAsync(this IServiceManager serviceManager, string networkId)
        {
            TaskCompletionSource<int> tcs =
                new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);

            List<Task> tasks = new List<Task>();

            foreach (ICommunicationServiceClientData service in serviceManager)
            {
                tasks.Add(Task.Run(async () =>
                {
                    if (service.IsServiceAvailable() &&
                        await serviceManager.IsServicePSTNReadyAsync(service.ServiceId, networkId))
                    {
                        tcs.TrySetResult(service.ServiceId);
                    }


                }));
            }

            // ContinueWith runs even if a check faulted, so the result still becomes 0 instead of
            // failing; with no services, WhenAll completes at once and gives 0.
            Task.WhenAll(tasks).ContinueWith((o) => { tcs.TrySetResult(0); });

            return tcs.Task;
        }

        /// <summary>
        /// Resolves to false as soon as any available service reports IsSchedulerAvailable, and to
        /// true after all checks finish without one, including when there are no services.
        /// </summary>
        public static Task<bool> IsTaskSchedulerNotRegisteredAsync(this IServiceManager serviceManager)
        {
            TaskCompletionSource<bool> tcs =
                new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            List<Task> tasks = new List<Task>();

            foreach (ICommunicationServiceClientData service in serviceManager)
            {
                tasks.Add(Task.Run(async () =>
                {
                    if (service.IsServiceAvailable() && await serviceManager.TestServiceParams(service.ServiceId, (p) => p.IsSchedulerAvailable))
                    {
                        tcs.TrySetResult(false);
                    }
                }));
            }

            Task.WhenAll(tasks).ContinueWith((o) => { tcs.TrySetResult(true); });

            return tcs.Task;
        }

        /// <summary>
        /// Collects every available service with at least one OH channel; the list order follows
        /// the order the checks finish.
        /// </summary>
        public static Task<IEnumerable<ICommunicationServiceClientData>> GetServicesWithOHDefinedAsync(
            this IServiceManager serviceManager)
        {
            List<ICommunicationServiceClientData> readyServices = new List<ICommunicationServiceClientData>();
            object rsLock = new object();

            List<Task> tasks = new List<Task>();

            foreach (ICommunicationServiceClientData service in serviceManager)
            {
                tasks.Add(Task.Run(async () =>
                {
                    if (service.IsServiceAvailable() && await serviceManager.IsServiceOHReadyAsync(service.ServiceId))
                    {
                        // The tasks run concurrently and List is not thread-safe, so adds are
                        // serialized.
                        lock (rsLock)
                        {
                            readyServices.Add(service);
                        }
                    }
                }));
            }

            TaskCompletionSource<IEnumerable<ICommunicationServiceClientData>> tcs =
                new TaskCompletionSource<IEnumerable<ICommunicationServiceClientData>>(TaskCreationOptions
                    .RunContinuationsAsynchronously);
            // The list is handed out only after all tasks end, so no more adds happen after that.
            Task.WhenAll(tasks).ContinueWith((o) => { tcs.TrySetResult(readyServices); });

            return tcs.Task;
        }

        public static Task<bool> IsServiceOHReadyAsync(this IServiceManager serviceManager, int serviceId) =>
            serviceManager.TestServiceParams(serviceId, (p) => p.OHChannelsDefined > 0);

        /// <summary>
        /// Network keys are matched ignoring case, with null on either side treated as empty.
        /// Example: PSTNChannelsDefined holding ("gsm", 2) and PSTNModemsReady holding ("GSM", 1)
        /// pass for networkId "Gsm", while a missing key or a value of 0 in either array fails.
        /// </summary>
        public static Task<bool> IsServicePSTNReadyAsync(this IServiceManager serviceManager, int serviceId,
            string networkId) =>
            serviceManager.TestServiceParams(serviceId,
                (p) => p.PSTNChannelsDefined != null &&
                       System.Array.FindIndex(p.PSTNChannelsDefined,
                           x => StringComparer.InvariantCultureIgnoreCase.Equals(x.Key ?? string.Empty,
                               networkId ?? string.Empty)) >= 0 &&
                       p.PSTNChannelsDefined[System.Array.FindIndex(p.PSTNChannelsDefined,
                           x => StringComparer.InvariantCultureIgnoreCase.Equals(x.Key ?? string.Empty,
                               networkId ?? string.Empty))].Value > 0 &&
                       p.PSTNModemsReady != null &&
                       System.Array.FindIndex(p.PSTNModemsReady,
                           x => StringComparer.InvariantCultureIgnoreCase.Equals(x.Key ?? string.Empty,
                               networkId ?? string.Empty)) >= 0
                       && p.PSTNModemsReady[System.Array.FindIndex(p.PSTNModemsReady,
                               x => StringComparer.InvariantCultureIgnoreCase.Equals(x.Key ?? string.Empty,
                                   networkId ?? string.Empty))]
                           .Value > 0);
    }
}
