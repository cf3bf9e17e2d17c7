/*
 * Each plug-in control returns a WinForms Control for a panel id and database context; the derived
 * interfaces add Start or RefreshLog.
 */
using System.Windows.Forms;

namespace ZalvaRel.Configuration
{
  public interface IPluginControl
  {
    Control Show(int panelId, string dbContext);
  }

  public interface ICommandControl : IPluginControl
  {
    void Start();
  }

  public interface IPanelLog : IPluginControl
  {
    void RefreshLog();
  }
}
