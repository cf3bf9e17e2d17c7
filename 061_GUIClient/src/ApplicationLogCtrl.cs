/*
 * Shows the application log in a virtual-mode list view, newest event first, and lets the user
 * open any event in a message box. LogChanged takes a snapshot of the log sorted by descending
 * timestamp into FilteredLogList and sets the list's virtual size. The list view then asks for
 * each visible row through listView_RetrieveVirtualItem, which builds it with InsertNewEvent.
 * Double-clicking a row, ShowLastError and GetLastErrorMessage all format their text with
 * FormatLogEventMessageBoxText. Column widths are fitted to their content once the window handle
 * exists and again after each log change.
 */
namespace GUIClient
{
   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Drawing;
   using System.Linq;
   using System.Text;
   using System.Windows.Forms;
   using GUIClient.Api;
   using GUIClient.Properties;
   using RalroLin.Api;
   using UdPluginApi;
   using UdPluginApi.Plugin;
   using UdPluginApi.Utilities;
   using ZalvaRel;
   using ZalvaRel.Extensions;
   using ZalvaRel.IoC;
   using static Program;

   internal class ApplicationLogCtrl : UserControl
   {
      #region " Construction "
      /// <summary>
      /// InitializeComponent has to run first, because InitializeLog attaches the image list and
      /// calls LogChanged, which fills FilteredLogList before any row is requested. LogChanged
      /// resizes columns only when a handle exists, so the HandleCreated hook covers the first
      /// resize.
      /// </summary>
      internal ApplicationLogCtrl(IRunningPlugins plugins, IUdFailureLog failureLog, IAppLog appLog, IHelpFile helpFile)
      {
         this.plugins = plugins;
         this.failureLog = failureLog;
         this.appLog = appLog;
         this.helpFile = helpFile;

         this.InitializeComponent();
         this.InitializeLog();
         this.HandleCreated += (s, a) => this.AdjustMessageColumn();
      }
      #endregion
      #region " Supportive Methods "
      /// <summary>
      /// Events whose component is ApplicationPlugin or Guid.Empty get the generic
      /// application-event label. Any other component is looked up among the running plugins for
      /// its display name. The text is the local timestamp, a blank line, the source and object
      /// name, a blank line, then the message.
      /// </summary>
      private static string FormatLogEventMessageBoxText(LogEvent logEvent, IRunningPlugins plugins)
      {
         var reference = logEvent.Component == ApplicationPlugin || logEvent.Component == Guid.Empty ? Resources.ApplicationEvent : plugins.GetPlugin(logEvent.Component).Resolve<IUdPluginInfo>().GetDisplayName();
         var text = new StringBuilder();
         text.Append(logEvent.Timestamp.ToLocalTime()).AppendLine().AppendLine().Append(reference).Append(' ').Append(logEvent.ObjectName ?? string.Empty).AppendLine().AppendLine().Append(logEvent.Message);
         return text.ToString();
      }
      /// <summary>
      /// Index 0 is the newest event because FilteredLogList is sorted newest first; on an empty
      /// list nothing happens.
      /// </summary>
      internal void SelectFirstItem()
      {
         if (this.listViewLog.Items.Count > 0)
         {
            this.listViewLog.Items[0].EnsureVisible();
            this.listViewLog.Items[0].Focused = true;
            this.listViewLog.Items[0].Selected = true;
         }
      }
      /// <summary>
      /// Severity values outside the four listed cases fall back to the same Hand icon as Error.
      /// </summary>
      private static MessageBoxIcon SelectLogEventMessageBoxIcon(LogEvent logEvent)
      {
         switch (logEvent.Severity)
         {
            case UdLogSeverity.None:
               return MessageBoxIcon.None;

            case UdLogSeverity.Info:
               return MessageBoxIcon.Asterisk;

            case UdLogSeverity.Warning:
               return MessageBoxIcon.Exclamation;

            case UdLogSeverity.Error:
               return MessageBoxIcon.Hand;

            default:
               return MessageBoxIcon.Hand;
         }
      }
      /// <summary>
      /// The order of adding sets the indexes: 0 is the warning icon and 1 the error icon, which
      /// InsertNewEvent relies on.
      /// </summary>
      private void InitializeLog()
      {
         var imageList = new ImageList();
         imageList.Images.Add(SystemIcons.Warning);
         imageList.Images.Add(SystemIcons.Error);
         this.listViewLog.SmallImageList = imageList;
         this.LogChanged();
      }
      /// <summary>
      /// Adds the exception as an Error event under ApplicationPlugin, then sizes the list from the
      /// full log count and fits the columns.
      /// </summary>
      public void Exception(Exception ex)
      {
         this.appLog.Append(new LogEvent(983201, ApplicationPlugin, UdLogSeverity.Error, ex));
         this.listViewLog.VirtualListSize = this.appLog.LogList.Count();
         this.listViewLog.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
      }
      /// <summary>
      /// ToList takes a fixed snapshot, so the indexes handed to RetrieveVirtualItem stay stable
      /// until the next change. VirtualListSize is set before Invalidate so the redraw asks only
      /// for rows in range.
      /// </summary>
      internal void LogChanged()
      {
         Action op = () =>
         {
            this.FilteredLogList = this.appLog.LogList.OrderByDescending(x => x.Timestamp).ToList();
            this.listViewLog.VirtualListSize = this.FilteredLogList.Count;
            this.listViewLog.Invalidate();
            if (this.IsHandleCreated)
               this.AdjustMessageColumn();
         };
         this.InvokeIfRequired(op);
      }
      private void AdjustMessageColumn()
      {
         this.listViewLog.BeginUpdate();
         this.columnHeaderMessage.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
         this.columnHeaderTime.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
         this.columnHeaderSource.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
         this.listViewLog.EndUpdate();
      }
      /// <summary>
      /// Builds one row: local time, object name (empty when null) and the message with its
      /// whitespace collapsed. Warnings get image 0 and errors image 1; other severities show no
      /// icon. The LogEvent is kept in Tag for the double-click handler.
      /// </summary>
      private ListViewItem InsertNewEvent(LogEvent logEvent)
      {
         var result = new ListViewItem(Convert.ToString(logEvent.Timestamp.ToLocalTime()));
         result.Tag = logEvent;
         switch (logEvent.Severity)
         {
            case UdLogSeverity.Warning:
               result.ImageIndex = 0;
               break;

            case UdLogSeverity.Error:
               result.ImageIndex = 1;
               break;

            default:
               break;
         }
         result.SubItems.Add(logEvent.ObjectName ?? string.Empty);
         result.SubItems.Add(PrepareLogMessage(logEvent.Message));
         return result;
      }
      /// <summary>
      /// Because FilteredLogList is newest first, the first Error found is the most recent one; if
      /// there is none, nothing is shown.
      /// </summary>
      internal void ShowLastError()
      {
         foreach (var logEvent in this.FilteredLogList)
         {
            if (logEvent.Severity == UdLogSeverity.Error)
            {
               var caption = Resources.ApplicationLogEvent;
               MessageBox.Show(FormatLogEventMessageBoxText(logEvent, this.plugins), caption, MessageBoxButtons.OK, SelectLogEventMessageBoxIcon(logEvent));
               return;
            }
         }
      }
      /// <summary>
      /// Runs the same search as ShowLastError but returns the formatted text, or an empty string
      /// when the list holds no Error.
      /// </summary>
      internal string GetLastErrorMessage()
      {
         foreach (var logEvent in this.FilteredLogList)
         {
            if (logEvent.Severity == UdLogSeverity.Error)
            {
               return FormatLogEventMessageBoxText(logEvent, this.plugins);
            }
         }

         return string.Empty;
      }
      /// <summary>
      /// Replaces each run of whitespace, including line breaks, with one space so a message fits
      /// on a single row; for example "a\r\n  b" becomes "a b". Leading or trailing whitespace is
      /// kept as one space, not trimmed.
      /// </summary>
      private static string PrepareLogMessage(string message)
      {
         var builder = new StringBuilder();
         var isSpace = false;
         foreach (var character in message)
         {
            if (!char.IsWhiteSpace(character))
            {
               isSpace = false;
               builder.Append(character);
            }
            else
            {
               if (!isSpace)
               {
                  builder.Append(' ');
                  isSpace = true;
               }
            }
         }
         return builder.ToString();
      }
      /// <summary>
      /// MultiSelect is off, so at most one row is selected. Items[index] on a virtual list goes
      /// through RetrieveVirtualItem, whose Tag carries the LogEvent.
      /// </summary>
      private void ShowLogEvent(object sender, EventArgs e)
      {
         var control = sender as ListView;
         if (control != null)
         {
            if (control.SelectedIndices.Count == 1)
            {
               var index = control.SelectedIndices[0];
               var logEvent = (LogEvent)control.Items[index].Tag;
               var caption = Resources.ApplicationLogEvent;
               MessageBox.Show(FormatLogEventMessageBoxText(logEvent, this.plugins), caption, MessageBoxButtons.OK, SelectLogEventMessageBoxIcon(logEvent));
            }
         }
      }
      private void ApplicationLogCtrl_Load(object sender, EventArgs e)
      {
         this.helpProvider1.HelpNamespace = this.helpFile.Location;
      }
      #endregion
      #region " Listview Handlers "
      /// <summary>
      /// Rows are requested by index into FilteredLogList, and an index at or past its count leaves
      /// e.Item unassigned. A failure while building the row is written to the failure log only
      /// when its LogOn flag is set.
      /// </summary>
      private void listView_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
      {
         LogEvent logEvent = null;
         var length = 0;
         if (sender == this.listViewLog)
         {
            length = this.FilteredLogList.Count;
            if (e.ItemIndex < length)
               logEvent = this.FilteredLogList[e.ItemIndex];
         }
         if (e.ItemIndex < length && logEvent != null)
         {
            try
            {
               var result = this.InsertNewEvent(logEvent);
               e.Item = result;
            }
            catch (Exception ex)
            {
               if (this.failureLog.LogOn)
                  this.failureLog.Write($"GUIClient.ApplicationLogCtrl.listView_RetrieveVirtualItem( {sender}, {e} ) FAILED. Exception: {ex}");
            }
         }
      }
      #endregion
      #region " Component Designer generated code "

      protected override void Dispose(bool disposing)
      {
         if (disposing && this.components != null)
         {
            this.components.Dispose();
         }
         base.Dispose(disposing);
      }
      private void InitializeComponent()
      {
         var resources = new ComponentResourceManager(typeof(ApplicationLogCtrl));
         this.helpProvider1 = new HelpProvider();
         this.listViewLog = new ListView();
         this.columnHeaderTime = new ColumnHeader();
         this.columnHeaderSource = new ColumnHeader();
         this.columnHeaderMessage = new ColumnHeader();
         this.SuspendLayout();
         //
         // listViewLog
         //
         this.listViewLog.Columns.AddRange(new[] { this.columnHeaderTime, this.columnHeaderSource, this.columnHeaderMessage });
         resources.ApplyResources(this.listViewLog, "listViewLog");
         this.listViewLog.FullRowSelect = true;
         this.listViewLog.HeaderStyle = ColumnHeaderStyle.None;
         this.helpProvider1.SetHelpKeyword(this.listViewLog, resources.GetString("listViewLog.HelpKeyword"));
         this.helpProvider1.SetHelpNavigator(this.listViewLog, (HelpNavigator)resources.GetObject("listViewLog.HelpNavigator"));
         this.listViewLog.MultiSelect = false;
         this.listViewLog.Name = "listViewLog";
         this.helpProvider1.SetShowHelp(this.listViewLog, (bool)resources.GetObject("listViewLog.ShowHelp"));
         this.listViewLog.UseCompatibleStateImageBehavior = false;
         this.listViewLog.View = View.Details;
         this.listViewLog.VirtualMode = true;
         this.listViewLog.RetrieveVirtualItem += this.listView_RetrieveVirtualItem;
         this.listViewLog.DoubleClick += this.ShowLogEvent;
         //
         // columnHeaderTime
         //
         resources.ApplyResources(this.columnHeaderTime, "columnHeaderTime");
         //
         // columnHeaderSource
         //
         resources.ApplyResources(this.columnHeaderSource, "columnHeaderSource");
         //
         // columnHeaderMessage
         //
         resources.ApplyResources(this.columnHeaderMessage, "columnHeaderMessage");
         //
         // ApplicationLogCtrl
         //
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = AutoScaleMode.Font;
         this.BorderStyle = BorderStyle.FixedSingle;
         this.Controls.Add(this.listViewLog);
         this.Name = "ApplicationLogCtrl";
         this.Load += this.ApplicationLogCtrl_Load;
         this.ResumeLayout(false);
      }
      #endregion
      #region " Private Fields "
      private readonly IRunningPlugins plugins;
      private readonly IUdFailureLog failureLog;
      private readonly IAppLog appLog;
      private readonly IHelpFile helpFile;
      /// <summary>
      /// Newest-first snapshot of the log that backs the virtual list; it is replaced, not edited,
      /// on each LogChanged.
      /// </summary>
      private List<LogEvent> FilteredLogList;
      private IContainer components;
      private HelpProvider helpProvider1;
      private ListView listViewLog;
      private ColumnHeader columnHeaderTime;
      private ColumnHeader columnHeaderSource;
      private ColumnHeader columnHeaderMessage;
      #endregion
   }
}
