/*
 * Holds the event source, context and two menu item arrays for one device, and Clone gives a
 * shallow copy of them.
 */
namespace GUIClient
{
   using System.Windows.Forms;
   using UdPluginApi.Framework;
   using UdPluginApi.Plugin;

   internal class DeviceBin
   {
      #region " Public Properties "

      internal IUdDeviceEvents UdDevice
      {
         get;
         set;
      }
      internal IUdContext UdContext
      {
         get;
         set;
      }
      internal ToolStripItem[] ContextMenu
      {
         get;
         set;
      }
      internal ToolStripItem[] ToolBarMenu
      {
         get;
         set;
      }
      #endregion
      #region " Public Methods "

      /// <summary>
      /// MemberwiseClone copies references, so the clone shares the same menu arrays and
      /// interfaces.
      /// </summary>
      internal DeviceBin Clone()
      {
         return (DeviceBin)this.MemberwiseClone();
      }
      #endregion
   }
}
