using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using UdPluginApi;
using UdPluginApi.Events;

using ZalvaRel.Configuration;

namespace SYTELOR.ConfigurationControl.GUI
{
    /// <summary>
    /// This service handle all communication with the configuration view.  The service keeps track of all
    /// selected devices and settings.  The <see cref="ShowApplicationMainScreen"/> callback must be set in order
    /// for this service to show the application's main screen.
    /// In charge of creating the tree structure of Devices and Models and passing any selection events to 
    /// various receivers.
    /// Each <see cref="TreeNode"/> defines a Device that is configured to the system.
    /// </summary>
    public interface IConfigService : IDisposable
    {
        /// <summary>
        /// The Image list for all the Treenode configurations.  Makes use of the ImageKey and root NodeKey to 
        /// define how to display {see cref="TreeView"} and {see cref="UDTreeNode"}'s icons.
        /// </summary>
        System.Windows.Forms.ImageList ImageList { get; }
        /// <summary>
        /// Gets the root node devices configured to the system
        /// </summary>
        TreeNode[] TreeNodes { get; }

        /// <summary>
        /// The device list control containing all the device configuration
        /// </summary>
        ListBox DeviceListControl { set; }

        /// <summary>
        /// Call after Selection change event has occured in the device list control
        /// </summary>
        void AfterEntitySelect();

        /// <summary>
        /// Call-back for when the selected Device's configuration property has been set from the list control.
        /// </summary>
        Action<object, bool> PropertyDataSet { get; set; }

        /// <summary>
        /// Call-back for when a value has changed within the <see cref="PropertyGrid"/>
        /// </summary>
        /// <param name="e"></param>
        void DataGridValueChanged(PropertyValueChangedEventArgs e);
        /// <summary>
        /// Call-back for when a value has changed within the <see cref="PropertyGrid"/> for extra details editing
        /// </summary>
        void ExtraDetailsDataGridValueChanged(Object s, PropertyValueChangedEventArgs e);

        /// <summary>
        /// Call-back for when the data in the property grid has changed and 
        /// the grid should be refreshed.
        /// </summary>
        Action RefreshPropertyEditor { get; set; }

        /// <summary>
        /// Delegate to change the caption of the selected Device
        /// </summary>
        Action<String> OnSelectedDeviceChangeCaption { get; set; }

        /// <summary>
        /// Delegate needed when a new editor needs to be added to the bottom of the property grid
        /// </summary>
        AddPropertyEditorDelegate OnExtraGridEditorNeed { get; set; }

        /// <summary>
        /// See <see cref="OnExtraGridEditorNeed"/>
        /// </summary>
        RefreshPropertyEditorDelegate OnRefreshPropertyGridEditor { get; set; }

        /// <summary>
        /// Call back routine for removing the extra editor added to the property grid.
        /// </summary>
        Action OnRemoveExtraEditor { get; set; }

        /// <summary>
        /// Delegate for adding new toolstrip items.  This toolstrip will be in charge of writing the 
        /// configuraiton data to the selected Device.
        /// </summary>
        ToolStripItemsDelagate AddToolStripItems { get; set; }

        /// <summary>
        /// Delegate for adding a toolstrip item to the property grid itself.
        /// </summary>
        ToolStripItemsDelagate AddToolbarToPropertyGrid { get; set; }

        /// <summary>
        /// Callback routine for getting the selected tree node. This is the selected tree node that
        /// you see in the tree view.  
        /// </summary>
        TTreeDeviceData GetSelectedEntityData { get; set; }

        /// <summary>
        /// callback routine for return all the devices in the system configuration
        /// (configurations in the database)
        /// </summary>
        List<TTreeDeviceData> GetAllEntityData { get; set; }

        /// <summary>
        /// Select a specific entity within the treeview
        /// </summary>
        Action<String> SelectEntityData { get; set;}

        /// <summary>
        /// Select a specific setting 
        /// </summary>
        Action<String> SelectSettingData { get; set; }

        /// <summary>
        /// Must be called before the service is used.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Verify the configuration on the Property Grid can be committed
        /// </summary>
        /// <returns>String message, if null or empty there are no errors</returns>
        String VerifyConfiguration();

        /// <summary>
        /// Select a device within the tree view
        /// </summary>
        /// <param name="args">Variadic list of argument.  Depends on views implementation
        /// of that select device delegate
        /// </param>
        void SelectDevice(params object[] args);

        /// <summary>
        /// Call back routine called when the configuration has changed.
        /// </summary>
        Action<EventUdConfigurationChanged> ConfigurationChanged { get; set; }

        /// <summary>
        /// Callback function to get TreeView.<br />
        /// Note: { This call back function was introduced to get the tree nodes so that
        /// parent nodes can be seen in choices of bit logic bit descriptions during configuration }
        /// </summary>
        List<TreeNode> GetAllTreeNodeData { get; set; }

        /// <summary>
        /// Callback for showing the application's main screen.  Expected to return true if
        /// successful
        /// </summary>
        Func<Boolean> ShowApplicationMainScreen { get; set; }
    }
}
