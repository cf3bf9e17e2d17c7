using System;
using System.Windows.Forms;
using ZalvaRel.Configuration;

namespace EvteTix.ConfigurationControl
{
    /// <summary>
    /// Passes settings-view events to the config service, which this presenter owns and disposes.
    /// </summary>
    public class ConfigPresenter : IDisposable
    {
        private IConfigService _configService;
        private IConfigView _configView;

        private void CellSelectionChanged(object sender, PropertyValueChangedEventArgs e)
        {
            _configService.ExtraDetailsDataGridValueChanged (sender, e);
        }

        public IConfigService ConfigService
        {
            get { return _configService; }
        }

        private void CellValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            _configService.DataGridValueChanged (e);
        }

        private void TreeViewAfterSelect(object sender, TreeViewEventArgs e)
        {
            // The view's data accessors are given to the service again on every selection, before
            // AfterEntitySelect runs, so the service always reads the current view.
            _configService.GetSelectedEntityData = _configView.SelectedEntityData;
            _configService.GetAllEntityData = _configView.AllEntityData;
            _configService.GetAllTreeNodeData = _configView.AllTreeNodeData;
            _configService.SelectEntityData = _configView.SelectEntityData;
            _configService.SelectSettingData = _configView.SelectSettingData;
            _configService.AfterEntitySelect ();
        }

        void IDisposable.Dispose()
        {
            // Interlocked.Exchange swaps the field to null first, so a second Dispose call finds
            // null and the service is disposed only once.
            var discarded = System.Threading.Interlocked.Exchange (ref _configService, null);
            if (discarded != null) {
                discarded.Dispose ();
            }
            GC.SuppressFinalize (this);
        }
    }
}
