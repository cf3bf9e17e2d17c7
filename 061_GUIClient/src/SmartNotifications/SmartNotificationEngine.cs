using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using GUIClient.Api;
using RalroLin.Api;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;

namespace GUIClient.SmartNotifications
{
    /// <summary>
    /// Reads, in the background, the smart notification channels the plug-ins name for this
    /// database, and tells the message reader when any channel has a message. Show lists the
    /// messages.
    /// </summary>
    internal sealed class SmartNotificationEngine : ISmartNotificationEngine
    {
        private readonly IUserSettings settings;
        private readonly IUdDbConnectionFactory dbFactory;
        private readonly IRunningPlugins plugins;
        private readonly IAppType appType;
        private readonly IUdEnvironmentInfo env;
        private readonly List<string> messages = new List<string>();
        private readonly CancellationTokenSource stop = new CancellationTokenSource();

        private ISmartMessageReader reader;

        internal SmartNotificationEngine(IUserSettings settings, IUdDbConnectionFactory dbFactory, IRunningPlugins plugins, IAppType appType, IUdEnvironmentInfo env)
        {
            this.settings = settings;
            this.dbFactory = dbFactory;
            this.plugins = plugins;
            this.appType = appType;
            this.env = env;
        }

        void ISmartNotificationEngine.SetMessageReader(ISmartMessageReader reader)
        {
            this.reader = reader;
        }

        void ISmartNotificationEngine.Start()
        {
            new Thread(this.Run) { IsBackground = true }.Start();
        }

        void ISmartNotificationEngine.Stop()
        {
            this.stop.Cancel();
        }

        void ISmartNotificationEngine.Show()
        {
            string text;
            lock (this.messages)
                text = string.Join(Environment.NewLine + Environment.NewLine, this.messages);

            using (var form = new Form { Text = Properties.Resources.AppNotificationsMenuTitle, Size = new Size(500, 350), StartPosition = FormStartPosition.CenterParent })
            {
                form.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, Text = text });
                form.ShowDialog();
            }
        }

        private void Run()
        {
            foreach (var plugin in this.plugins)
            {
                if (this.stop.IsCancellationRequested)
                    return;

                if (!plugin.TryResolve<IUdSmartNotyficationChannels>(out var channels) || channels == null)
                    continue;

                try
                {
                    foreach (var channel in channels.GetChannels(this.settings.DatabaseConnection))
                    {
                        if (this.stop.IsCancellationRequested)
                            return;

                        string message;
                        using (var client = new WebClient())
                            message = channels.FormatMessage(channel, client.DownloadString(channel));

                        if (!string.IsNullOrEmpty(message))
                            lock (this.messages)
                                this.messages.Add(message);
                    }
                }
                catch (Exception)
                {
                    // A channel that can't be read has no message.
                }
            }

            bool any;
            lock (this.messages)
                any = this.messages.Count > 0;

            if (!any || this.stop.IsCancellationRequested)
                return;

            try
            {
                this.reader?.Notify(this);
            }
            catch (Exception)
            {
                // A reader that can't take the notification yet leaves the messages unshown.
            }
        }
    }
}
