using System;

using System.Windows.Forms;
using ZENBEZA.Utilities;

using System.Threading;
using ZalvaRel.Configuration;

namespace ZENBEZA.ConfigurationControl
{
    /// <summary>
    /// The Presenter class is a confusing term because it does not conform to the MVP pattern at all.
    /// This class acts as a layer of indirection between the UI and the model to allow for gradual
    /// changes to the system.  The WinForms based UI is tightly coupled to a model that should
    /// be the ViewModel for the UI.  So, the transition is too hard to do all at once.  In lieu of
    /// a rewrite of the UI, this class acts as a barrier to decouple the dependency of the UI controls
    /// and the model.
    /// </summary>
    public partial class ConfigPresenter : IDisposable
    {
        #region Fields
        IConfigService _configData;

        /// <summary>
        /// Exposed so callers reach the model through the presenter. It becomes null after Dispose.
        /// </summary>
        public IConfigService ConfigService
        {
            get
            {
                return _configData;
            }
        }

        private IConfigView _view;
        #endregion

        #region Event handlers

        private void dataGridExtraDetails_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            _configData.ExtraDetailsDataGridValueChanged(s, e);
        }

        private void dataGridMain_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            _configData.DataGridValueChanged(e);
        }

        /// <summary>
        /// The view delegates are copied onto the model on every selection, before
        /// AfterEntitySelect runs, so the model always queries the current view.
        /// </summary>
        private void treeViewEntityList_AfterSelect(object s, TreeViewEventArgs e)
        {
            _configData.GetSelectedEntityData = _view.SelectedEntityData;
            _configData.GetAllEntityData = _view.AllEntityData;
            _configData.GetAllTreeNodeData = _view.AllTreeNodeData;
            _configData.SelectEntityData = _view.SelectEntityData;
            _configData.SelectSettingData = _view.SelectSettingData;            
            _configData.AfterEntitySelect();
        }
        #endregion

        #region IDisposable
        void IDisposable.Dispose()
        {
            // Exchange clears the field atomically, so a second Dispose call, or a concurrent one,
            // will not dispose the model twice.
            var configData = Interlocked.Exchange(ref _configData, null);
            if (configData != null)
                configData.Dispose();
            // No finalizer is declared here; this suppression only affects derived types that add
            // one.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
