using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using LicensingModels;
using RalroLin.Api;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

namespace GUIClient.Forms
{
    /// <summary>
    /// The about box: the application and its components with their versions, and the licence
    /// limits.
    /// </summary>
    internal sealed class About : Form
    {
        internal About(IUdEnvironmentInfo environmentInfo, IUdFailureLog failureLog, IAppType appType, IEnumerable<Assembly> pluginComponents, IModelLimits licenseLimits)
        {
            this.Text = Properties.Resources.AppAbout;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ClientSize = new Size(480, 360);

            var application = Assembly.GetExecutingAssembly().GetName();
            var header = new Label
            {
                Dock = DockStyle.Top,
                Height = 90,
                Padding = new Padding(8),
                Text = string.Join(Environment.NewLine,
                    $"{application.Name} {application.Version}",
                    $"{(environmentInfo.IsStandalone ? "Standalone" : "Multiuser")} ({appType.Value})",
                    $"Licence: {licenseLimits.Model}, panels: {licenseLimits.NumOfPanelsInDB}",
                    $"{licenseLimits.CompanyName} {licenseLimits.ProductID}"),
            };

            var components = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            components.Columns.Add("Component", 300);
            components.Columns.Add("Version", 140);
            foreach (var assembly in pluginComponents ?? new Assembly[0])
            {
                try
                {
                    var name = assembly.GetName();
                    components.Items.Add(new ListViewItem(new[] { name.Name, name.Version.ToString() }));
                }
                catch (Exception ex)
                {
                    if (failureLog.LogOn)
                        failureLog.Write($"GUIClient.About( {assembly} ) FAILED. Exception: {ex}");
                }
            }

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(okButton);
            this.AcceptButton = okButton;
            this.CancelButton = okButton;

            this.Controls.Add(components);
            this.Controls.Add(header);
            this.Controls.Add(buttons);
        }
    }
}
