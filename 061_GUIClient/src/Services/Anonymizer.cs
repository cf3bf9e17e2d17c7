/*
 * Runs data anonymization once for each running plugin, on background threads, when an
 * anonymization period is configured. The constructor builds one job per plugin with a cutoff of
 * now minus that many days, and Start launches them. Each job that finishes removes itself from
 * the shared list through a callback under the lock, and Close closes whichever jobs are still
 * listed. Without a configured period no jobs exist, and Start and Close do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GUIClient.Api;
using RalroLin.Api;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;

namespace GUIClient.Services
{
    internal class Anonymizer : IAnonymizer
    {
        private readonly object cs;
        private readonly ICollection<Job> jobs;

        internal Anonymizer(IRunningPlugins plugins, IUdFailureLog failureLog, IApplicationSettings applicationSettings)
        {
            this.cs = new object();
            var days = applicationSettings.GetAnonymizationPeriod();
            if (days.HasValue)
            {
                // For a period of 30 days the cutoff is the current UTC time minus 30 days, fixed
                // at construction rather than at Start.
                var olderThan = DateTime.UtcNow.Subtract(TimeSpan.FromDays(days.Value));
                this.jobs = plugins.Select(p => new Job(failureLog, p, olderThan, this.JobCompleted)).ToList();
            }
        }

        void IAnonymizer.Start()
        {
            if (this.jobs != null)
            {
                // Holding the lock while starting means a job that finishes at once waits in
                // JobCompleted until the loop ends, so the list is not changed while it is being
                // enumerated.
                lock (this.cs)
                {
                    foreach (var job in this.jobs)
                    {
                        job.Start();
                    }
                }
            }
        }

        void IAnonymizer.Close()
        {
            GC.SuppressFinalize(this);
            if (this.jobs != null)
            {
                ICollection<Job> active;
                lock (this.cs)
                {
                    // Copies under the lock, then closes outside it, because a finishing job needs
                    // the lock to remove itself while Close may be waiting on that job.
                    active = new List<Job>(this.jobs);
                }
                foreach (var job in active)
                {
                    job.Close();
                }
            }
        }

        private void JobCompleted(Job job)
        {
            lock (this.cs)
            {
                this.jobs.Remove(job);
            }
        }

        private class Job
        {
            private readonly IUdFailureLog failureLog;
            private readonly PluginData plugin;
            private readonly DateTime olderThan;
            private readonly Thread thread;
            private readonly Action<Job> completed;

            internal Job(IUdFailureLog failureLog, PluginData plugin, DateTime olderThan, Action<Job> completed)
            {
                this.failureLog = failureLog;
                this.plugin = plugin;
                this.olderThan = olderThan;
                this.completed = completed;
                // A background thread, so a running anonymization does not keep the process alive.
                this.thread = new Thread(this.Run)
                {
                    IsBackground = true
                };
            }

            internal void Start()
            {
                try
                {
                    this.thread.Start();
                }
                catch (Exception ex)
                {
                    if (this.failureLog.LogOn)
                    {
                        this.failureLog.Write(String.Format("GUIClient.Anonymizer.Job for {0} failed to start: ERROR {1}",
                            this.plugin.Resolve<IUdPluginInfo>().GetDisplayName(), ex));
                    }
                }
            }

            /// <summary>
            /// Waits up to 200 ms for the thread to end, then aborts it and waits up to 200 ms
            /// more.
            /// </summary>
            internal void Close()
            {
                if (this.thread.IsAlive)
                {
                    this.thread.Join(TimeSpan.FromMilliseconds(200));
                    if (this.thread.IsAlive)
                    {
                        this.thread.Abort();
                        this.thread.Join(TimeSpan.FromMilliseconds(200));
                    }
                }
            }

            /// <summary>
            /// Failures are only logged. The finally block reports completion on every path, so the
            /// job leaves the list even after an error.
            /// </summary>
            private void Run(object notUsed)
            {
                try
                {
                    this.plugin.Resolve<IUdManager>().RunDataAnonymization(this.plugin.PluginContext, this.olderThan);
                }
                catch (Exception ex)
                {
                    if (this.failureLog.LogOn)
                    {
                        this.failureLog.Write(String.Format("GUIClient.Anonymizer.Job.Run failed for {0}: ERROR {1}",
                            this.plugin.Resolve<IUdPluginInfo>().GetDisplayName(), ex));
                    }
                }
                finally
                {
                    this.completed(this);
                }
            }
        }
    }
}
