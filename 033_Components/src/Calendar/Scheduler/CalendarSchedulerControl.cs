/*
 * Wraps a WPF scheduler screen in a Windows Forms control, so a Forms host can show it through an
 * ElementHost. Initialize must be called once before the screen has any data. It builds a
 * dependency container for read-only or editable use and registers the given calendar event and an
 * IntegrationShell in it. The shell then builds the scheduler screen, which becomes the view's
 * DataContext and is activated. When the control is disposed, the screen controller and then the
 * container are released.
 */
namespace Components.Calendar.Scheduler
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.CodeDom.Compiler;
    using Components.Api.Infrastructure;
    using Components.Framework.Infrastructure;
    using Components.Framework.Ioc;
    using Components.Framework.Mvvm;
    using Components.Framework.Mvvm.Implementations;

    public class CalendarSchedulerControl : UserControl, Components.Api.Infrastructure.ICalendarComponent
    {
        /// <summary>
        /// Set only after the screen is wired to the view, and checked by the guard so that
        /// Initialize runs once per instance.
        /// </summary>
        private bool isInitialized;

        public CalendarSchedulerControl()
        {
            this.InitializeComponent();
            // Teardown of the container and screen hangs on the Disposed event, not on the
            // designer's Dispose override, so that the generated region stays untouched.
            this.Disposed += this.CalendarSchedulerControl_Disposed;
        }

        private IIocContainer container;
        private ScreenController screenController;

        public void Initialize(IMINETECCalendarEvent calendarEvent, bool readOnly)
        {
            Guard.Operation.IsValid(!this.isInitialized, "Calendar component already initialized.");
            // The container belongs to this control and is disposed in the Disposed handler.
            container = ModuleBootstrap.BuildShellContainer(readOnly);
            this.container.RegisterInstance(calendarEvent);
            // The shell is a single instance whose window service comes from the same container.
            container.RegisterSingleInstance<IShell>(c =>
                new IntegrationShell(c, c.Resolve<IWindowService>())
            );
            var shell = (IntegrationShell)container.Resolve<IShell>();
            this.screenController = shell.BuildScreen<ICalendarSchedulerScreenViewModel>();

            // The view is bound before activation, so the activated screen already has its view.
            this.calendarSchedulerScreenView.DataContext = this.screenController.Screen;

            this.isInitialized = true;
            this.screenController.Activate();
        }
        
        private void CalendarSchedulerControl_Disposed(object sender, EventArgs e)
        {
            // A null container means Initialize never ran or teardown already happened, so there
            // is nothing to release.
            if(this.container == null)
            {
                return;
            }

            // The controller was built through the container's shell, so it is released before the
            // container.
            this.screenController.Dispose();
            this.screenController = null;
            this.container.Dispose();
            this.container = null;
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost = new System.Windows.Forms.Integration.ElementHost();
            this.calendarSchedulerScreenView = new CalendarSchedulerScreenView();
            this.SuspendLayout();
            // 
            // elementHost
            // 
            this.elementHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost.Location = new System.Drawing.Point(0, 0);
            this.elementHost.Name = "elementHost";
            this.elementHost.Size = new System.Drawing.Size(567, 397);
            this.elementHost.TabIndex = 0;
            this.elementHost.Text = "elementHost1";
            this.elementHost.Child = this.calendarSchedulerScreenView;
            // 
            // CalendarSchedulerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.elementHost);
            this.Name = "CalendarSchedulerControl";
            this.Size = new System.Drawing.Size(567, 397);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Integration.ElementHost elementHost;
        private CalendarSchedulerScreenView calendarSchedulerScreenView;
    }
}
